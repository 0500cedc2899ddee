// Out of the build: first-commit members of IHighlightingItemInt (IHighlightingItem.cs), kept verbatim. No part calls them and
// nothing implements them (017 HighlightingItemBase implements the interface's other members).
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
