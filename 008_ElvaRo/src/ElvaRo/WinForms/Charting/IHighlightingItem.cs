using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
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
}
