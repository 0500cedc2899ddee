/*
 * Bundles a LayerImageData array and an integer SubLevelCount into a single struct.
 */
namespace ElvaRo.WPF.BindableCharting.SeriesXY
{
    internal struct ThreadStartParams
    {
        public LayerImageData[] Data;
        public int SubLevelCount;
    }
}
