using ElvaRo.WPF.ChartingMVVM.Axes;

namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary>
    /// Typed list of horizontal scroll bars; all behaviour comes from ChildObjectCollection.
    /// </summary>
    public class HorizontalScrollBarCollection : ChildObjectCollection<HorizontalScrollBar>
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the HorizontalScrollBarCollection class.
        /// </summary>
        public HorizontalScrollBarCollection() : base()
        {
        }
        #endregion
    }
}
