/*
 * Reports whether the chart has more than one Y axis; a null chart or view gives false.
 */
namespace ElvaRo.WinForms.Charting.CustomControls.LiteZoomBar
{
    public partial class LiteZoomBar
    {
        #region Private Methods

        private static bool HasMultipleYAxes(LightningChart chart)
        {
            return chart != null && chart.ViewXY != null && chart.ViewXY.YAxes.Count > 1;
        }

        #endregion Private Methods
    }
}
