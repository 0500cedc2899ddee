using System.Diagnostics.CodeAnalysis;
using System.Collections.Specialized;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;


namespace ElvaRo.WPF.ChartingMVVM.Axes
{
    public class AxisXCollection : ChildObjectCollection<AxisX>
    {
        public AxisXCollection()
        {
            // Removed axes keep their resources for up to 1024 frames.
            m_updateType = 1024;
        }
        internal override void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Read the owning view before the base call, so the layout can still be refreshed once
            // the axis is closed. A view that is gone has no layout to refresh, as in the base.
            var viewXY = Owner.Target as ViewXY;
            base.OnCollectionChanged(sender, e);
            viewXY?.CheckAndUpdateSeriesXAxis();
        }
    }
}
