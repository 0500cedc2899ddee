// ThreadStartParams: the ImageLayer's conversion-thread argument.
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
