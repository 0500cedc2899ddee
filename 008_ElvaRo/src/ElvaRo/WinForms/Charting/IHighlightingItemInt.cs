// IHighlightingItemInt, used by UserInteractiveObject, UserInteractiveObjectInt and ViewBase,
// implemented by HighlightingItemBase.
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
        /// The mouse is over the item (true) or has left it (false).
        /// </summary>
        void iuxwk(bool mouseHighlighted);

        /// <summary>
        /// The item's legend box entry is highlighted (true) or not (false).
        /// </summary>
        void SetHighlighted(bool legendBoxHighlighted);
    }
}
