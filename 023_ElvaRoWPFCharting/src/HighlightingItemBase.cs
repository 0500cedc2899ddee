#region Using directives

using System;
using System.ComponentModel;

#endregion

namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// Base class for items that can be highlighted.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
    [Description("Base class for all LC objects that can be highlighted.")]
    public abstract class HighlightingItemBase : UserInteractiveObject, IHighlightingItem, IHighlightingItemInt
    {
        // Fields that this class reads and writes and that none of its files declared.
        internal bool m_bIsHighlightedByMouse;

        /// <summary>
        /// Not serialized: highlight state is runtime only and starts false after deserialization.
        /// </summary>
        [NonSerialized]
        internal bool m_bIsHighlightedByUser;

        [NonSerialized]
        internal bool m_bIsHighlightedByCode;

        [NonSerialized]
        private bool m_bByLegendBox;

        /// <summary>
        /// Item highlighted state is changed.
        /// </summary>
        [Description("Item highlighted state is changed.")]
        [Browsable(false)]
        public event HighlightedStateEventHandler HighlightedStateChanged;

        /// <summary>
        /// Create new instance.
        /// </summary>
        public HighlightingItemBase()
            : this(null)
        {
        }

        
#region Highlighting
        /// <summary>
        /// <para> Indicates how the <see cref="ChartValue"/> should be highlighted when the mouse cursor is laid over it.
        /// </para>
        /// </summary>
        internal Highlight m_mouseHighlight = Highlight.Simple;
#endregion Highlighting

        /// <summary>
        /// Create new instance.
        /// </summary>
        /// <param name="owner"></param>
        public HighlightingItemBase(IChartNode owner)
            : base(owner)
        {
            
        }
#region Highlighting methods
        /// <summary>
        /// Indicates that the <see cref="ChartValue"/> should be highlighted in ways defined by <see cref="Highlight"/> until <see cref="RemoveHighlight"/> method is called.
        /// </summary>
        public void SetHighlight()
        {
            // Setting twice is a no-op and raises no second event.
            if (m_bIsHighlightedByCode)
                return;
            // The state is sampled before and after so the event fires only when the visible
            // result changes, e.g. not when the item was already hovered.
            bool tmprev = IsHighlighted();
            m_bIsHighlightedByCode = true;
            if (IsHighlighted() != tmprev)
            {
                // Code-driven changes are reported with the UserSet source.
                InvokeHighlightedStateChangedEvent(HighlightStateSource.UserSet);
                OnPropertyChanged(this, this, 32u, "");
            }
        }

        /// <summary>
        /// Removes the highlight set by <see cref="SetHighlight"/>.
        /// </summary>
        public void RemoveHighlight()
        {
            if (!m_bIsHighlightedByCode)
                return;
            // Removing the code highlight may leave the item highlighted by hover or legend, in
            // which case no event is raised.
            bool tmprev = IsHighlighted();
            m_bIsHighlightedByCode = false;
            if (IsHighlighted() != tmprev)
            {
                InvokeHighlightedStateChangedEvent(HighlightStateSource.UserSet);
                OnPropertyChanged(this, this, 32u, "");
            }
        }

        /// <summary>
        /// Indicates if the <see cref="ChartValue"/> is currently highlighted.
        /// </summary>
        /// <returns>"true" if the ChartValue is "IsVisible" property and either mouse is hovering over it and its "Highlight" property has enumeration other than Highlight.None or it has been set to be permanently highlighted using "SetHighlight" method.</returns>
        public virtual bool IsHighlighted()
        {
            // Visibility gates everything; hover and legend highlight need a style other than
            // None, while the code highlight ignores the style.
            return
                m_bVisible && (((m_mouseHighlight != Highlight.None && (m_bIsHighlightedByMouse || m_bByLegendBox)) || m_bIsHighlightedByCode));
        } 
#endregion

        bool IHighlightingItemInt.InvokeHighlightedStateChangedEvent(HighlightStateSource source)
        {
            return InvokeHighlightedStateChangedEvent(source);
        }

        /// <summary>
        /// Raises the highlighted state changed event.
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        protected virtual bool InvokeHighlightedStateChangedEvent(HighlightStateSource source)
        {
            // When chart events are disabled nothing is raised and false is returned.
            if (global::ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false))
            {
                HighlightedStateEventArgs ea = new HighlightedStateEventArgs(this, source, IsHighlighted());
                return m_Chart.RaiseChartEvent(HighlightedStateChanged, new object[] { this, ea });
            }
            return false;
        }

        void IHighlightingItemInt.SetHover(bool hover)
        {
            // Hover changes set the flag only, raising no event and no change notification.
            m_bIsHighlightedByMouse = hover;
        }

        void IHighlightingItemInt.SetLegendbox(bool legendbox)
        {
            // Repeated calls with the same value do nothing.
            if (m_bByLegendBox == legendbox)
                return;
            // Same before-and-after check as SetHighlight, reported with the LegendBox source.
            bool wasHighlighted = IsHighlighted();
            m_bByLegendBox = legendbox;
            if (IsHighlighted() != wasHighlighted)
            {
                InvokeHighlightedStateChangedEvent(HighlightStateSource.LegendBox);
                OnPropertyChanged(this, this, 32u, "");
            }
        }

        /// <summary>
        /// Returns an empty string.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Indicates how the <see cref="ChartValue"/> should be highlighted when the mouse cursor is laid over it.
        /// </summary>
        [Description("Highlight style. Item can be highlighted by user interactive device or by code.")]
        public Highlight Highlight
        {
            get { return m_mouseHighlight; }
            set
            {
                // Changing the style can change IsHighlighted without raising
                // HighlightedStateChanged.
                m_mouseHighlight = value;
                OnPropertyChanged(this, this, 0, "");
            }
        }
    }
}
