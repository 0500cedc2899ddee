using System.ComponentModel;

namespace ElvaRo.WPF.ChartingMVVM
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


        // The legend box's highlight calls, which HighlightingItemBase implements on this interface and the views call.
        void SetLegendBoxHighlight(bool highlight);
        void SetLegendBoxPermanentHighlight(bool highlight);
    }
}
