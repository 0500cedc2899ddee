#region Using directives


#endregion

namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// Arguments of the highlighted state changed event.
    /// </summary>
    public class HighlightedStateEventArgs : ChartEventArgs
    {
        /// <summary>
        /// Is the item highlighted.
        /// </summary>
        public bool IsHighlighted;
        /// <summary>
        /// Source of the highlighted state change.
        /// </summary>
        public HighlightStateSource SourceType;
        /// <summary>
        /// Stored by the internal constructor but not exposed by any member here.
        /// </summary>
        private IHighlightingItem m_item;
        /// <summary>
        /// Create new instance.
        /// </summary>
        public HighlightedStateEventArgs()
        {

        }

        /// <summary>
        /// Only the library builds populated arguments; the public constructor leaves the item null
        /// and the flags at defaults.
        /// </summary>
        internal HighlightedStateEventArgs(IHighlightingItem Item, HighlightStateSource sourceType, bool isHighlighted)
        {
            m_item = Item;
            SourceType = sourceType;
            IsHighlighted = isHighlighted;
        }
    }
}
