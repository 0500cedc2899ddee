using ElvaRo.WPF.BindableCharting.Axes;
using System.Windows;

namespace ElvaRo.WPF.BindableCharting
{
    /// <summary>
    /// Item highlighted state change event arguments.
    /// </summary>
    public class HighlightedStateEventArgs : ChartEventArgs
    {
        /// <summary>
        /// Item whose highlighted state changed.
        /// </summary>
        private IHighlightingItem m_cObject = null;
        /// <summary>
        /// Is item highlighted.
        /// </summary>
        public bool IsHighlighted; // UI

        /// <summary>
        /// Highlight state source.
        /// </summary>
        public HighlightStateSource SourceType;

        #region Constructor
        /// <summary>
        /// Leaves the item null and IsHighlighted false.
        /// </summary>
        public HighlightedStateEventArgs() : base()
        {
            // NOP
        }
        /// <summary>
        /// Only callable inside this assembly. bIsHighlighted is the item's state after the change.
        /// </summary>
        internal HighlightedStateEventArgs(IHighlightingItem cObject, HighlightStateSource enSourceType, bool bIsHighlighted) : base()
        {
            this.m_cObject = cObject;
            this.SourceType = enSourceType;
            this.IsHighlighted = bIsHighlighted;
        }
        #endregion


    }
}
