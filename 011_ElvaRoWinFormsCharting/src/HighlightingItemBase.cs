/*
 * Tracks three highlight sources for a chart item: a user or code flag, a mouse-hover flag and a
 * legend-box flag. IsHighlighted combines them with the item's visibility and Highlight style.
 * SetHighlight, RemoveHighlight and the legend setter each record IsHighlighted, change their
 * flag, and raise HighlightedStateChanged and invalidate the item only when that combined result
 * flips. Dispatch goes through the owner chart and is skipped when the chart is not alive.
 */
using System;
using System.Security;
using System.Windows.Forms;
using System.Xml.Serialization;
using ElvaRo.WinForms.Charting.TypeConverters;
using System.ComponentModel;
using System.Drawing.Design;
using ElvaRo.Rendering.Shapes;

namespace ElvaRo.WinForms.Charting
{
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Base class for all LC objects that can be highlighted.")]
    public abstract class HighlightingItemBase : UserInteractiveObject,
        IHighlightingItem,
        IHighlightingItemInt
    {

        [NonSerialized]
        internal bool m_bMouseHovering;

        [NonSerialized]
        internal bool m_bHighlightedByUser;

        [NonSerialized]
        bool m_bHighlightedFromLegend;


        [Description("Item highlighted state is changed.")]
        public event HighlightedStateEventHandler HighlightedStateChanged;

        public HighlightingItemBase() : this(null) { }

        /// <summary>
        /// Defaults to Simple, matching the DefaultValue declared on the Highlight property.
        /// </summary>
        internal Highlight m_mouseHighlight = Highlight.Simple;
        public HighlightingItemBase(IChartNode owner)
            : base(owner)
        {
        }
        /// <summary>
        /// Returns at once if the user flag is already set. Otherwise the flag is stored, but the
        /// event fires only if the combined state changes. For a hidden item, or one already lit by
        /// hover under a non-None style, IsHighlighted is the same before and after, so nothing is
        /// raised.
        /// </summary>
        public void SetHighlight()
        {
            if (m_bHighlightedByUser) return;
            bool isHL_old = this.IsHighlighted();
            m_bHighlightedByUser = true;
            if (this.IsHighlighted() != isHL_old)
            {
                this.InvokeHighlightedStateChangedEvent(HighlightStateSource.UserSet);
                InvalidateObject(this, this, 32u, "");
            }
        }
        public void RemoveHighlight()
        {
            if (!m_bHighlightedByUser) return;
            bool isHL_old = this.IsHighlighted();
            m_bHighlightedByUser = false;
            if (this.IsHighlighted() != isHL_old)
            {
                this.InvokeHighlightedStateChangedEvent(HighlightStateSource.UserSet);
                InvalidateObject(this, this, 32u, "");
            }
        }
        public virtual bool IsHighlighted()
        {
            // Visibility gates everything. Within that, the user flag alone is enough, while hover
            // or legend highlighting counts only when the style is not None. Example: visible,
            // style None, hovering and no user flag gives false; setting the user flag makes it
            // true.
            return m_bVisible && (m_mouseHighlight != Highlight.None && (m_bMouseHover || m_bHighlightedFromLegend) || m_bHighlightedByUser);
        }
        bool IHighlightingItemInt.InvokeHighlightedStateChangedEvent(HighlightStateSource source)
        {
            return InvokeHighlightedStateChangedEvent(source);
        }
        /// <summary>
        /// The args are built after the caller has changed its flag, so they carry the new state.
        /// Returns the chart's InvokeEvent result, or false when the owner chart is not alive.
        /// </summary>
        protected virtual bool InvokeHighlightedStateChangedEvent(HighlightStateSource source)
        {
            if (OwnerChart.IsAlive(false))
            {
                HighlightedStateEventArgs ea = new HighlightedStateEventArgs(this, source, this.IsHighlighted());

                return OwnerChart.InvokeEvent(this.HighlightedStateChanged, new object[] { this, ea });
            }
            return false;
        }

        /// <summary>
        /// Unlike the legend setter, this only writes the flag; no event or invalidation follows
        /// here.
        /// </summary>
        void IHighlightingItemInt.SetHighlightMouseHoveringFlag(bool bHighlight)
        {
            m_bMouseHover = bHighlight;
        }

        void IHighlightingItemInt.SetHighlightMouseHoveringFlagFromLegend(bool bHighlight)
        {
            if (m_bHighlightedFromLegend == bHighlight) return;
            bool isHL_old = this.IsHighlighted();
            m_bHighlightedFromLegend = bHighlight;
            if (this.IsHighlighted() != isHL_old)
            {
                this.InvokeHighlightedStateChangedEvent(HighlightStateSource.LegendBox);
                InvalidateObject(this, this, 32u, "");
            }
        }


        public override string ToString()
        {
            return "";
        }

        [Description("Highlight style. Item can be highlighted by user interactive device or by code.")]
        [DefaultValue(typeof(Highlight), "Simple")]
        public Highlight Highlight
        {
            get
            {
                return m_mouseHighlight;
            }
            // Invalidates the item but does not raise HighlightedStateChanged, even when switching
            // to or from None changes IsHighlighted.
            set
            {
                m_mouseHighlight = value;
                InvalidateObject(this, this, 0u, "");
            }
        }

    }
}
