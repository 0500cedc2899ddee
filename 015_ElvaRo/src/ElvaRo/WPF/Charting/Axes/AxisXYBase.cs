// AxisXYBase: the base that AxisX and AxisY name; declared nowhere in the repository. It sits on
// AxisBase and holds the members that the views reach through it.
namespace ElvaRo.WPF.Charting.Axes
{
    /// <summary>
    /// Base class of the XY view's X and Y axes.
    /// </summary>
    public abstract class AxisXYBase : AxisBase
    {
        // Fields that this class reads and writes and that none of its files declared.
        internal bool rjvww;

        /// <summary>
        /// Drag-and-drop state of a series being dragged onto the axis.
        /// </summary>
        internal enum DragDropState
        {
            Normal,
            SeriesOver
        }

        /// <summary>
        /// Part of the axis that the mouse is over.
        /// </summary>
        internal enum MouseOverArea
        {
            None
        }

        internal DragDropState m_eDragDropState = DragDropState.Normal;
        internal MouseOverArea m_eMouseOverArea = MouseOverArea.None;
        internal bool m_bMouseDragSnapToDiv;
        internal bool m_bReversed;

        protected AxisXYBase() { }

        protected AxisXYBase(IChartNode owner) : base(owner) { }

        internal AxisDragNib m_scaleNib;

        protected override void Construct()
        {
            base.Construct();
            CreateScaleNib();
        }

        /// <summary>
        /// Creates the scale nib; the X and Y axes set its size after this (as 016's AxisXYBase does).
        /// </summary>
        protected virtual void CreateScaleNib()
        {
            m_scaleNib = new AxisDragNib(this);
        }
    }
}
