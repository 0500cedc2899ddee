using System.Windows;

namespace ElvaRo.WPF.BindableCharting.SeriesXY
{
    /// <summary>
    /// Represents collection of SegmentLine items.
    /// </summary>
    public class SegmentLineCollection : ChildObjectCollection<SegmentLine>
    {
        #region Constructors
        /// <summary>
        /// Initializes a collection of SegmentLine data points.
        /// </summary>
        public SegmentLineCollection()
        {
            // This sets the base class change flag for this collection type. It is set once at
            // construction.
            m_uiFlagsForCollectionChange = 32u;
        }
        #endregion

        #region internals
        /// <summary>
        /// This is the same as Count, so an empty collection reports 0.
        /// </summary>
        internal int Length //convenience property to query the number of underlying SegmentLines.
        {
            get { return this.Count; }
        }
        #endregion
    }
}
