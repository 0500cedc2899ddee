// IHighlightingItemInt: joined from 018_ElvaRoWPFChartingMVVM/src/IHighlightingItem.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 008 and 011 hold none.
using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Highlighting item that reports to user when highlight on/off.
    /// </summary>
    interface IHighlightingItemInt
    {
        /// <summary>
        /// Call user's event HighlightStateChanged.
        /// </summary>
        /// <param name="reason">Reason for changing highlight state.</param>
        bool InvokeHighlightedStateChangedEvent(HighlightStateSource reason);

        /// <summary>
        /// forceUnhighlight asks for the highlight to be cleared unconditionally rather than left
        /// to the normal reset rules.
        /// </summary>
        void ResetHighlight(bool forceUnhighlight);
        /// <summary>
        /// Turns highlighting permission on or off for the item, which is separate from its
        /// Highlight style and from its current highlighted state.
        /// </summary>
        void SetHighlightingAllowed(bool allowHighlighting);
    }
}
