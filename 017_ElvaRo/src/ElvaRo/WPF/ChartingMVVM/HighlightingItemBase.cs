using System;
using System.ComponentModel;
using System.Windows;

namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary>
    /// Base class for all LC objects that can be highlighted.
    /// </summary>
    [Serializable]
    [Description("Base class for all LC objects that can be highlighted.")]
    public abstract class HighlightingItemBase : UserInteractiveObject, IHighlightingItem, IHighlightingItemInt
    {

        #region data
        /// <summary>
        /// None turns off mouse and legend-box highlighting, but a highlight set by code still
        /// applies.
        /// </summary>
        internal Highlight m_mouseHighlight = Highlight.Simple;
        /// <summary>
        /// Was last translation verified?
        /// </summary>
        [NonSerialized] internal bool m_bLastTranslation = false;
        /// <summary>
        /// Is item highlighted by user set?
        /// </summary>
        [NonSerialized] internal bool m_bUserSetHighlight = false;
        /// <summary>
        /// Highlighted state from legend box?
        /// </summary>
        [NonSerialized] private bool m_bLegendBoxHighlight = false;
        #endregion
        #region public events
        /// <summary>
        /// Fires when item highlighted state is changed.
        /// </summary>
        [Description("Item highlighted state is changed.")]
        [Browsable(false)]
        public event HighlightedStateEventHandler HighlightedStateChanged = null;
        #endregion

        #region Constructor
        public HighlightingItemBase() : this(null)
        {
            // NOP
        }
        public HighlightingItemBase(IChartNode owner) : base(owner)
        {
            // NOP
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Set object highlighted.
        /// </summary>
        public void SetHighlight()
        {
            // The state is compared before and after because mouse or legend-box highlighting, or
            // invisibility, may already decide it. For example, an item under the mouse is already
            // highlighted, so setting the flag raises no event.
            if (this.m_bUserSetHighlight) // already same, no need to refresh though.
                return;

            bool bHighlighted = IsHighlighted();
            m_bUserSetHighlight = true;
            if (IsHighlighted() != bHighlighted)
            {
                this.InvokeHighlightedStateChangedEvent(HighlightStateSource.UserSet);
                this.ChildPropertyChanged(this, this, 32u, "");
            }
        }

        /// <summary>
        /// Remove object highlighted.
        /// </summary>
        public void RemoveHighlight()
        {
            if (!m_bUserSetHighlight) // already same, no need to do anything.
                return;
            // The item can stay highlighted through mouse or legend box after the flag is cleared,
            // and then no event is raised.
            bool bHighlighted = IsHighlighted();
            m_bUserSetHighlight = false;
            if (IsHighlighted() != bHighlighted)
            {
                InvokeHighlightedStateChangedEvent(HighlightStateSource.UserSet);
                this.ChildPropertyChanged(this, this, 32u, "");
            }
        }
        /// <summary>
        /// Gets if item highlighted or not.
        /// </summary>
        /// <returns>True if item is highlighted, false if not.</returns>
        public virtual bool IsHighlighted()
        {
            // An invisible item is never highlighted. Otherwise it is highlighted when set by
            // code, or when hovered or legend-box highlighted while Highlight is not None.
            return this.m_bVisible && (((m_mouseHighlight != (Highlight.None) && (this.m_bMouseIsOver || this.m_bLegendBoxHighlight))) || this.m_bUserSetHighlight);
        }
        #endregion
        #region Public Dependency Properties

        #region IsHighlighted property

        /// <summary>
        /// Changing the style raises Change only, never HighlightedStateChanged, even if the
        /// effective state flips.
        /// </summary>
        static void HighlightPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HighlightingItemBase item = (HighlightingItemBase)d;
            Highlight highlight = (Highlight)e.NewValue;
            if (item.m_mouseHighlight == highlight)
                return;
            item.m_mouseHighlight = highlight;
            item.InvalidateChart(0u, null);
        }

        /// <summary>
        /// Gets or sets highlight style. Item can be highlighted by user interactive device or by code. This is a dependency property.
        /// </summary>
        [Description("Gets or sets highlight style. Item can be highlighted by user interactive device or by code. This is a dependency property.")]
        public Highlight Highlight
        {
            get { return (Highlight)GetValue(HighlightingItemBase.HighlightProperty); }
            set { SetValue(HighlightingItemBase.HighlightProperty, value); }
        }
        /// <summary>
        /// Highlight dependency property
        /// </summary>
        public static readonly DependencyProperty HighlightProperty = DependencyProperty.Register(
            "Highlight",
                typeof(Highlight),
                typeof(HighlightingItemBase), new PropertyMetadata(Highlight.Simple, HighlightingItemBase.HighlightPropertyChanged));
        #endregion
        #endregion

        #region IHighlightingItemInt Members

        /// <summary>
        /// Forwards to the protected virtual so derived classes can override how the event is
        /// raised.
        /// </summary>
        bool IHighlightingItemInt.InvokeHighlightedStateChangedEvent(HighlightStateSource source)
        {
            return this.InvokeHighlightedStateChangedEvent(source);
        }

        protected virtual bool InvokeHighlightedStateChangedEvent(HighlightStateSource source)
        {
            // Returns false without raising the event when the chart reference is not valid.
            if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_chart, false))
            {
                HighlightedStateEventArgs newArgs = new HighlightedStateEventArgs(this, source, IsHighlighted());
                return m_chart.RaiseEvent(HighlightedStateChanged, new object[] { this, newArgs });
            }
            else
                return false;
        }

        /// <summary>
        /// Sets the hover flag directly and raises no event or change notification.
        /// </summary>
        void IHighlightingItemInt.SetLegendBoxHighlight(bool highlight)
        {
            this.m_bMouseIsOver = highlight;
        }

        /// <summary>
        /// Set legend box highlight flag
        /// </summary>
        /// <param name="highlight"></param>
        void IHighlightingItemInt.SetLegendBoxPermanentHighlight(bool highlight)
        {
            // Note, sets legend box highlight flag without removing hoverhighlight
            if (m_bLegendBoxHighlight == highlight)
                return;

            // The event with LegendBox as source fires only when the combined state actually
            // changes.
            bool bHighlighted = IsHighlighted();
            m_bLegendBoxHighlight = highlight;
            if (IsHighlighted() != bHighlighted)
            {
                this.InvokeHighlightedStateChangedEvent(HighlightStateSource.LegendBox);
                this.ChildPropertyChanged(this, this, 32u, "");
            }
        }
        #endregion
        #region ToString
        /// <summary>
        /// Gets a string that represents the current object.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            return "";
        }
        #endregion
    }
}
