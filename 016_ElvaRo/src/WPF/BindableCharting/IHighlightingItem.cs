// IHighlightingItemInt lists what HighlightingItemBase implements and its views call (SetHover, SetInternalHL).
using System.ComponentModel;

namespace ElvaRo.WPF.BindableCharting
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
        /// Pointer over the item (legend box entry) or not; set by the views' mouse handling.
        /// </summary>
        void SetHover(bool isOver);

        /// <summary>
        /// Highlight switched on or off from inside the chart (legend box hover), raising
        /// HighlightedStateChanged with the LegendBox source when the state changes.
        /// </summary>
        void SetInternalHL(bool highlighted);
    }
}
