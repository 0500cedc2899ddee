using System;
using System.ComponentModel;
using ElvaRo.Common.InternalExtensions;

namespace ElvaRo.WPF.BindableCharting {
    [Serializable]
    [System.ComponentModel.TypeConverter(typeof(ElvaRo.WPF.BindableCharting.TypeConverters.GeneralTypeConverter))]
    [Description("Base class for all LC objects that can be highlighted.")]
    public abstract class HighlightingItemBase : UserInteractiveObject, IHighlightingItem, IHighlightingItemInt
    {
        #region Members

        [NonSerialized]
        internal bool m_bIsDrawnHighlighted = false;
        [NonSerialized]
        internal bool m_bForceHighlight = false;
        [NonSerialized]
        private bool m_bInternalHL = false;

        #endregion Members


        #region Events

        /// <summary>Event fires when highlighted state changes via user mouse interaction with the legend box or the chart, or by calling SetHighlight() or RemoveHighlight() methods through code.</summary>
        [Description("Item highlighted state is changed.")]
        [System.ComponentModel.Browsable(false)]
        public event HighlightedStateEventHandler HighlightedStateChanged;

        #endregion Events

        #region Variables

        #region Constructors

        /// <summary>Constructor</summary>
        public HighlightingItemBase() : this(null) {}
        /// <summary>Constructor</summary>
        /// <param name="owner">the owner</param>
        public HighlightingItemBase(IChartNode owner) : base ( owner )             
        {			
        }

        #endregion Constructors

        #region Public methods

        /// <summary>This method sets highlight state to the same that can be set by mouse. It supports changes of highlight by the gui or programcode at the same time</summary>
        public void SetHighlight() {
            // Already forced, so nothing can change and no event is raised.
            if (m_bForceHighlight) {
                return;
            }
            // Holds the state before the change, not a change flag. If hover already highlights
            // the item, forcing it changes nothing and raises no event.
            bool bChanged = this.IsHighlighted();
            this.m_bForceHighlight = true;
            if (this.IsHighlighted() != bChanged) {
                this.InvokeHighlightedStateChangedEvent(HighlightStateSource.UserSet);
                this.ChildPropertyChanged(this, this, 32u, "");
            }
        }
        /// <summary>This method sets highlight state to the same that can be set by mouse. It supports changes of highlight by the gui or programcode at the same time</summary>
        public void RemoveHighlight() {
            // Not forced, so nothing can change and no event is raised.
            if (!m_bForceHighlight) {
                return;
            }
            // Holds the state before the change. If hover still highlights the item, the state
            // does not flip and no event is raised.
            bool bChanged = this.IsHighlighted();
            this.m_bForceHighlight = false;
            if (this.IsHighlighted() != bChanged) {
                this.InvokeHighlightedStateChangedEvent(HighlightStateSource.UserSet);
                this.ChildPropertyChanged(this, this, 32u, "");
            }
        }

        /// <summary>Determines whether the specified element is highlighted_</summary>
        /// <returns><c>true</c> if highlighted; otherwise, <c>false</c>.</returns>
        public virtual bool IsHighlighted() {
            // Always false while hidden, even when forced. Otherwise true when forced by code, or
            // when the style is not None and the item is hovered or legend-highlighted. For
            // example, with style None, hovering gives false but SetHighlight gives true.
            return ((m_bVisible) && ((((m_mouseHighlight != Highlight.None) && (m_bSelected || m_bInternalHL))) || m_bForceHighlight));
        }

        #endregion Public methods


        #region Private methods
        /// <summary>
        /// Forwards to the overridable method so that subclasses customise a single place.
        /// </summary>
        bool IHighlightingItemInt.InvokeHighlightedStateChangedEvent(HighlightStateSource source) {
            return this.InvokeHighlightedStateChangedEvent(source);
        }
        /// <summary>Invokes the highlighted state changed event_</summary>
        /// <param name="source">The source.</param>
        protected virtual bool InvokeHighlightedStateChangedEvent(HighlightStateSource source) {
            // Without a valid chart reference no event is raised and false is returned. The
            // arguments carry the state after the change.
            if (this.m_chart.IsValidRef(false)) {
                HighlightedStateEventArgs args = new HighlightedStateEventArgs(this, source, this.IsHighlighted());
                return this.m_chart.RaiseEvent(this.HighlightedStateChanged, this, args);
            }
            return false;
        }

        /// <summary>
        /// Only stores the flag. It raises no event and does not compare the old and new state.
        /// </summary>
        void IHighlightingItemInt.SetHover(bool isOver) {
            m_bSelected = isOver;
        }
        /// <summary>
        /// Same change detection as SetHighlight, but reports LegendBox as the source.
        /// </summary>
        void IHighlightingItemInt.SetInternalHL(bool highlighted){
            if (m_bInternalHL == highlighted) {
                return;
            }
            bool bChanged = this.IsHighlighted();
            m_bInternalHL = highlighted;
            if (this.IsHighlighted() != bChanged) {
                this.InvokeHighlightedStateChangedEvent(HighlightStateSource.LegendBox);
                this.ChildPropertyChanged(this, this, 32u, "");
            }
        }
        #endregion Private methods
        #endregion Variables

        public override string ToString()
        {
            return "";
        }


        /// <summary>
        /// Implementation of dependency properties
        /// </summary>

        public static readonly System.Windows.DependencyProperty HighlightProperty = System.Windows.DependencyProperty.Register("Highlight", typeof(ElvaRo.WPF.BindableCharting.Highlight), typeof(ElvaRo.WPF.BindableCharting.HighlightingItemBase), new System.Windows.PropertyMetadata((ElvaRo.WPF.BindableCharting.Highlight)(ElvaRo.WPF.BindableCharting.Highlight.Simple), new System.Windows.PropertyChangedCallback(ElvaRo.WPF.BindableCharting.HighlightingItemBase.MouseHighlightChanged)));
        [Description("Gets or sets highlight style. Item can be highlighted by user interactive device or by code. This is a dependency property.")]
        public ElvaRo.WPF.BindableCharting.Highlight Highlight{
            get{
                return m_mouseHighlight;
            }
            set{
                this.SetValue(ElvaRo.WPF.BindableCharting.HighlightingItemBase.HighlightProperty, value);
            }
        }

        /// <summary>
        /// The getter reads this field rather than GetValue. Its default matches the property
        /// default, Simple, so both agree before any set.
        /// </summary>
        internal ElvaRo.WPF.BindableCharting.Highlight m_mouseHighlight = Highlight.Simple;


        /// <summary>
        /// Keeps the cached field in sync with the dependency property and redraws only when the
        /// value differs.
        /// </summary>
        internal static void MouseHighlightChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            HighlightingItemBase o = ((HighlightingItemBase)(d));
            ElvaRo.WPF.BindableCharting.Highlight newValue = ((ElvaRo.WPF.BindableCharting.Highlight)(e.NewValue));
            if (o.m_mouseHighlight == newValue) {
                return;
            }
		    o.m_mouseHighlight = newValue;
	

		    o.InvalidateChart(0, null);
        }
    }
}
