// ConvertThreadFuncParams: joined from 016_ElvaRo/src/WPF/BindableCharting/SeriesXY/ThreadStartParams.cs (the argument of the
// sublayer conversion thread that ImageLayer.EndAddingImages starts; no 017/018 part holds it), under its callers' names
// (Data -> dataArray, SubLevelCount -> subLayerCount).
namespace ElvaRo.WPF.ChartingMVVM.SeriesXY
{
    internal struct ConvertThreadFuncParams
    {
        /// <summary>
        /// A struct, so copying it copies the array reference, not the array.
        /// </summary>
        public LayerImageData[] dataArray;
        public int subLayerCount;
    }
}
