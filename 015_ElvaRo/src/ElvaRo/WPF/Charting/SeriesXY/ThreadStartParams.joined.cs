// ThreadStartParams: joined from 016_ElvaRo/src/WPF/BindableCharting/SeriesXY/ThreadStartParams.cs (the joined ImageLayer's conversion-thread argument; 015/023 hold none).
namespace ElvaRo.WPF.Charting.SeriesXY
{
    internal struct ThreadStartParams
    {
        /// <summary>
        /// A struct, so copying it copies the array reference, not the array.
        /// </summary>
        public LayerImageData[] Data;
        public int SubLevelCount;
    }
}
