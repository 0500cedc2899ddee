// SeriesBaseXY: members that nothing in any part calls, on names declared nowhere, moved verbatim from SeriesBaseXY.cs
// (nothing in any part calls them by these names or by a scrambled name in their declaration-order slot; they read names declared nowhere). Kept out of the build; the README lists this file.
// UpdateXAxisIndex/UpdateYAxisIndex: first-commit bodies (they call ViewXY.FindXAxis/FindYAxis, declared nowhere); SeriesBaseXY.cs runs 016 SeriesBaseXY.UpdateAxisIndex in their place.
using MessageSeverity = ElvaRo.WPF.BindableCharting.MessageSeverity;
namespace ElvaRo.WinForms.Charting.SeriesXY
{
abstract public partial class SeriesBaseXY : HighlightingItemBase, ILegendBoxObjectContainer, IVisible, ILegendBoxItem
{
        /// <summary>
        /// Checks is the render call ok to be started.
        /// </summary>
        /// <param name="x">X pixel coordinate.</param>
        /// <param name="dataCount">Amount of data points.</param>
        /// <param name="advise">Warnings to the user about bad values.</param>
        /// <returns>False if rendering has not met the correct conditions.</returns>
        internal bool CheckXAxisRenderingRequirements(float x, int dataCount, DataBreakingOptions advise, bool Disregarding_requirements = false)
        {
            if (chart == null)
            {
                return false;
            }

            if (Disregarding_requirements == false && ChartTools.IsNaN(x))
            {
                chart.CatchReport(MessageSeverity.Warning, MessageType.RequirementsNotMet, this, "", "", false, null);
                return false;
            }

            if (xAxis == null || yAxis == null)
            {
                chart.CatchReport(MessageSeverity.Warning, MessageType.NullReference, this, "Not assigned axis x or y or both.", "", false, null);
                return false;
            }

            if (dataCount < 1)
            {
                chart.CatchReport(MessageSeverity.Information, MessageType.RequirementsNotMet, this, "", "", false, null);
                return false;
            }

            // On a scale break, rendering stops unless the series draws continuously over breaks.
            if (Disregarding_requirements == false && xAxis.HasScaleBreaks())
            {
                double memory1 = xAxis.GetDataCoordinate(MathRoutines.RoundToInt(x));

                // Checks results.
                if (xAxis.GetScaleBreakAt(memory1) != null && m_bContinuousOverScaleBreak == false)
                {
                    return false;
                }
            }

            return true;
        }
// --- moved members end ---
        private bool UpdateXAxisIndex(AxisX axisX, ref int index)
        {
            int temp = index;
            var view = this.ownerViewBase as ViewXY;

            if (view != null)
            {
                // FindXAxis may reassign xAxis, so the index is taken afterwards. An axis no
                // longer in the list gives -1.
                view.FindXAxis(this);
                index = view.m_listXAxes.IndexOf(this.xAxis);
            }

            return temp != index;
        }

        private bool UpdateYAxisIndex(AxisY axisY, ref int index)
        {
            int temp = index;
            var view = this.ownerViewBase as ViewXY;

            if (view != null)
            {
                view.FindYAxis(this);
                index = view.m_listYAxes.IndexOf(this.yAxis);
            }

            return temp != index;
        }

}
}
