// ConvertThreadFuncParams: the argument of the sublayer conversion thread that ImageLayer.EndAddingImages starts.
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
