// SeriesBaseXY: members that nothing in any part calls, on names declared nowhere, moved verbatim from SeriesBaseXY.cs
// (nothing in any part calls them by these names or by a scrambled name in their declaration-order slot; they read names declared nowhere). Kept out of the build; the README lists this file.
// (CheckXAxisRenderingRequirements went back to SeriesBaseXY.cs: FreeformPointLineSeries calls it.)
// UpdateXAxisIndex/UpdateYAxisIndex: first-commit bodies (they call ViewXY.FindXAxis/FindYAxis, declared nowhere); SeriesBaseXY.cs runs 016 SeriesBaseXY.UpdateAxisIndex in their place.
using MessageSeverity = ElvaRo.WPF.BindableCharting.MessageSeverity;
namespace ElvaRo.WinForms.Charting.SeriesXY
{
abstract public partial class SeriesBaseXY : HighlightingItemBase, ILegendBoxObjectContainer, IVisible, ILegendBoxItem
{
// --- moved members end ---
// ExecPropertyChanged, branch `else if (origin == this)`: the first-commit body below tests PointLineSeriesBase.pointShapesDirty and IsPointShapeDirty(),
// declared in no part and set by nothing; SeriesBaseXY.cs runs 016 SeriesBaseXY.ChildPropertyChanged's statement for that branch in its place.
        private void ExecPropertyChanged_OriginIsThis(ref uint changes)
        {
                    bool shapeDirty = false;
                    var plss = this as PointLineSeriesBase;

                    if (plss != null)
                    {
                        // The dirty flag is consumed here so the same shape change is not reported
                        // twice.
                        shapeDirty = plss.pointShapesDirty || plss.IsPointShapeDirty();
                        plss.pointShapesDirty = false;
                    }

                    if (shapeDirty)
                    {
                        changes |= (uint)NotifyPropertyFlags.InvalidateData;
                    }
        }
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
