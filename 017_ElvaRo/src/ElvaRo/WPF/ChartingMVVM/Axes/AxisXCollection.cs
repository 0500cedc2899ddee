namespace ElvaRo.WPF.ChartingMVVM.Axes
{
    using System.Collections.Specialized;
    using System.Windows;
    using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;

    /// <summary>
    /// X-axis collection.
    /// </summary>
    public class AxisXCollection: ChildObjectCollection<AxisX>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public AxisXCollection()
        {
            Flags = 1024u;
        }

        internal override void OnCollectionChangedCompleted(object s, NotifyCollectionChangedEventArgs args)
        {
            // The owner is read before the base call; a view that is gone has no render flags.
            ViewXY owner = Owner.Target as ViewXY;
            base.OnCollectionChangedCompleted(s, args);
            // Render flags are recalculated only after the base handler has finished, so the added
            // or removed axes are included.
            owner?.RecalcRenderFlags();
        }
    }
}
