using System.ComponentModel;

namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// Highlighting item that reports to user when highlight on/off.
    /// </summary>
    public interface IHighlightingItem
    {
        /// <summary>
        /// User sets item highlighting to on.
        /// </summary>
        void SetHighlight();

        /// <summary>
        /// User sets item highlighting to off.
        /// </summary>
        void RemoveHighlight();

        /// <summary>
        /// Return true if item is highlighted.
        /// </summary>
        bool IsHighlighted();

        /// <summary>
        /// Highlight behavior (None, Light, Blink...).
        /// </summary>
        Highlight Highlight { get; set; }

        /// <summary>
        /// Item highlighted state is changed.
        /// </summary>
        [Description("Item highlighted state is changed.")]
        event HighlightedStateEventHandler HighlightedStateChanged;
    }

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
        /// Sets or clears the hover highlight (the user interactive device is over the item).
        /// </summary>
        void SetHover(bool hover);
        /// <summary>
        /// Sets or clears the highlight that comes from the item's legend box entry.
        /// </summary>
        void SetLegendbox(bool legendbox);
    }
}
