using System;
using ElvaRo.RenderingDefinitions;
using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// EventArgs class for <see cref="ElvaRo.WinForms.Charting.IHighlightingItem.HighlightedStateChanged"/>
	/// </summary>
	public class HighlightedStateEventArgs : ChartEventArgs
	{
        IHighlightingItem m_item;
        /// <summary>
        /// Declares that the highlight state has been changed from light to dark or vice versa.
        /// </summary>
        public bool IsHighlighted;
        /// <summary>
        /// This member returns source types: Cursor, User, LegendBox.
        /// </summary>
        public HighlightStateSource SourceType;
       

		/// <summary>
		/// Constructs a new instance of this class.
		/// </summary>
		public HighlightedStateEventArgs()
        { 
        }


        /// <summary>
        /// Captures the item, the source and the state at the moment the event is raised.
        /// </summary>
        internal HighlightedStateEventArgs(IHighlightingItem item, HighlightStateSource source, bool bHighlight)
        {
            m_item = item;
            SourceType = source;
            IsHighlighted = bHighlight;
        }
    }



	/// <summary>
	/// Base class for all LC objects that can be highlighted.
	/// </summary>
    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [Description("Base class for all LC objects that can be highlighted.")]
    public abstract class HighlightingItemBase : UserInteractiveObject, IHighlightingItem, IHighlightingItemInt
    {
        // Hooks that the subclasses override; the base does nothing.
        internal virtual bool xycid() { return false; }
        internal virtual void whdfa() { }


        /// <summary>
        /// If true, then possible highlight when mouse passes on top of item.
        /// </summary>
        [NonSerialized]
        internal bool m_mouseHighlightBool = false;
        /// <summary>
        /// True while the item is drawn highlighted in the current frame; the chart's
        /// draw passes set and clear it.
        /// </summary>
        [NonSerialized]
        internal bool natjj;
        /// <summary>
        /// If true, then highlight state set to "true" unless ResetHighlight is executed.
        /// </summary>
        [NonSerialized]
        internal bool m_functionHighlightBool = false;
        /// <summary>
        /// If true, then highlight state set to "true" because series was highlighted from legend box.
        /// </summary>
        [NonSerialized]
        private bool m_legendBoxHighlightBool = false;
        
        
        /// <summary>
        /// Item highlighted state is changed.
        /// </summary>
        [Description("Item highlighted state is changed.")]
        [Browsable(false)]
        public event HighlightedStateEventHandler HighlightedStateChanged;



		/// <summary>
		/// Constructs a new instance of this class.
		/// </summary>
		public HighlightingItemBase()
			: this(null)
		{ }
        
        
        /// <summary>
		/// Private mouse highlight type.
		/// </summary>
        internal Highlight m_mouseHighlight = Highlight.Simple;


        /// <summary>
        /// LegendBoxItem.
        /// </summary>
        /// <param name="owner">Owner.</param>
        public HighlightingItemBase(IChartNode owner)
            : base(owner)
        {
        }



       
        /// <summary>
        /// Set highlighted bool to TRUE.
        /// </summary>
        public void SetHighlight()
        {
            //return if already highlighted
            if (this.m_functionHighlightBool == true) return;

            
            //go highlight state
            bool currBool = IsHighlighted();
            // The state is compared before and after the flag changes, so the events fire only
            // when the combined result of IsHighlighted really flips. For example, if the mouse
            // already highlights the item, setting this flag raises nothing.
            this.m_functionHighlightBool = true;
            if (IsHighlighted() != currBool)
            {
                // The highlight event is raised before the chart-changed notification, so handlers
                // see the new state before any redraw.
                InvokeHighlightedStateChangedEvent(HighlightStateSource.UserSet);
                this.ExecPropertyChanged(this, this, (uint)ChartChangeFlags.HighlightState, ""); 
            }

        }
        /// <summary>
        /// Set highlighted bool to FALSE.
        /// </summary>
        public void RemoveHighlight()
        {
            //return if already removed
            if (this.m_functionHighlightBool == false) return;
            
            
            //go dark
            bool currBool = IsHighlighted();
            // If the mouse or legend box still highlights the item, clearing this flag leaves
            // IsHighlighted true and no event is raised.
            this.m_functionHighlightBool = false;
            if (IsHighlighted() != currBool) 
            {
                InvokeHighlightedStateChangedEvent(HighlightStateSource.UserSet);
                this.ExecPropertyChanged(this, this, (uint)ChartChangeFlags.HighlightState, "");
            }
        }



        /// <summary>
		/// Check if is highlighted at the current moment
		/// </summary>
		/// <returns>Curretn state of the highlight</returns>
		public virtual bool IsHighlighted()
        {
            //return if object visible with these criterias
               
            return  m_bVisible
                    // either value of pointer or point of series is set (mouse or function)
                    && 
                    ((m_mouseHighlight != Highlight.Disabled &&(this.m_mouseHighlightBool || this.m_legendBoxHighlightBool)) || this.m_functionHighlightBool);
        }
        
        /// <summary>
        /// Explicit interface entry point, so internal callers can raise the event without making
        /// the protected method public.
        /// </summary>
        bool IHighlightingItemInt.InvokeHighlightedStateChangedEvent(HighlightStateSource source)
        {
            return InvokeHighlightedStateChangedEvent(source);
        }
        protected virtual bool InvokeHighlightedStateChangedEvent(HighlightStateSource source)
        {
            // With no chart attached, nothing is raised and false is returned.
            if (ChartExtensions.IsValid(m_Chart, false))
            {
                // Carries IsHighlighted() as it is after the change that caused this call.
                HighlightedStateEventArgs e = new HighlightedStateEventArgs(this, source, this.IsHighlighted());
                return m_Chart.RaiseChartEvent(HighlightedStateChanged, new object[] { this, e });
            }
            return false;
        }
        /// <summary>
        /// Unlike the legend-box setter, this raises no event; the caller is left to compare state
        /// and notify.
        /// </summary>
        void IHighlightingItemInt.iuxwk(bool bMouseHighlightedBool)
        {
            m_mouseHighlightBool = bMouseHighlightedBool;
        }
        void IHighlightingItemInt.SetHighlighted(bool bLegendBoxHighlightBool)
        {
            // The early return for an unchanged value avoids extra comparisons and events.
            if (m_legendBoxHighlightBool == bLegendBoxHighlightBool) return;
            bool currBool = IsHighlighted();
            m_legendBoxHighlightBool = bLegendBoxHighlightBool;
            if (IsHighlighted() != currBool) 
            {
                InvokeHighlightedStateChangedEvent(HighlightStateSource.LegendBox);
                this.ExecPropertyChanged(this, this, (uint)ChartChangeFlags.HighlightState, "");
            }
        }




        /// <summary>
		/// String presentation.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
        {
            return "";
        }




        /// <summary>
        /// Highlight style. Item can be highlighted by user interactive device or by code.
        /// </summary>
        [Description("Highlight style. Item can be highlighted by user interactive device or by code.")]
        public Highlight Highlight
        {
            get { return m_mouseHighlight; }
            // Setting Disabled masks only the mouse and legend-box sources; a highlight set
            // through SetHighlight stays on.
            set { m_mouseHighlight = value; this.ExecPropertyChanged(this, this, 0, ""); }
        }

       
    }
}
