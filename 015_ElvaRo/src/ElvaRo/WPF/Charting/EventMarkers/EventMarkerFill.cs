/*
 * Describes how an event marker area is filled: a fill style, a fill color and a gradient color
 * with gradient type and direction, and a bitmap fill held as a child node. Each color is kept
 * twice, a serialized WPF Color and a non-serialized rendering ColorRD. The constructor, the color
 * setters and the deserialization callback keep each pair in step. Public setters store their
 * value and then raise a property change with zero flags so the owner redraws. rbikj builds a
 * separate copy from another fill.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using ElvaRo.RenderingDefinitions;
using System.Windows.Media;


namespace ElvaRo.WPF.Charting.EventMarkers
{
    /// <summary>
    /// Fill class that can be applied to a rectangle.
    /// </summary>
    [Serializable]
	[Description("Fill class that can be applied to a rectangle.")]
    public class EventMarkerFill : ChartNode
    {
        internal Direction m_enumGradientDirection;

        internal RectFillStyle m_enumStyle = RectFillStyle.ColorOnly;

        internal GradientFill m_enumGradientFillType = GradientFill.Linear;

        internal BitmapFill m_bitmapFill;

        /// <summary>
        /// Rendering form of the fill color. It is not serialized, so OnFillDeserialized rebuilds
        /// it from m_colorUI.
        /// </summary>
        [NonSerialized]
        internal ColorRD m_color = ColorRD.White;

        private Color m_colorUI;

        /// <summary>
        /// Rendering form of the gradient color, opaque gray (140, 140, 140) by default. It is
        /// rebuilt from m_colorGradientUI after deserialization.
        /// </summary>
        [NonSerialized]
        internal ColorRD m_colorGradient = ColorRD.FromArgb(255, 140, 140, 140);

        private Color m_colorGradientUI;
        public EventMarkerFill() : this(null) { }

        public EventMarkerFill(IChartNode owner) : base(owner)
        {
            Construct();
        }

        /// <summary>
        /// Creates the bitmap fill first. Then it passes the field-initializer defaults through
        /// SetColorAndUpdateColorWPF, so the serialized WPF colors start out matching the rendering
        /// colors.
        /// </summary>
        protected virtual void Construct()
        {   
            CreateBitmapFill();

            ChartTools.SetColorAndUpdateColorWPF(ref m_color, m_color, ref m_colorUI);
            ChartTools.SetColorAndUpdateColorWPF(ref m_colorGradient, m_colorGradient, ref m_colorGradientUI);
        }

        /// <summary>
        /// The bitmap fill is disposed only on an explicit dispose. The reference is dropped in
        /// both cases before the base node is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_bitmapFill != null)
                    m_bitmapFill.Dispose();
            }

            m_bitmapFill = null;
            base.Dispose(disposing);
        }

        protected virtual void CreateBitmapFill()
        {
            // Disposes any existing bitmap fill before replacing it with a fresh one owned by this
            // fill.
            if (m_bitmapFill != null)
                m_bitmapFill.Dispose();

            m_bitmapFill = new BitmapFill(this);

        }

        /// <summary>
        /// Returns null for a null source. Otherwise it returns a new fill under the source's
        /// parent, with the source's bitmap fill passed through HandleBitmapFill together with
        /// flag, and with the style, gradient type and gradient direction copied. The fill color is
        /// taken from the source's rendering color, while the gradient color is rebuilt from the
        /// source's WPF gradient color.
        /// </summary>
        internal static EventMarkerFill rbikj(EventMarkerFill source, bool flag)
        {
            if (source == null)
                return null;

            var copy = new EventMarkerFill(source.m_Parent as IChartNode);

            if (source.m_bitmapFill != null)
            {
                copy.m_bitmapFill = BitmapFill.HandleBitmapFill(source.m_bitmapFill, flag);
            }

            ChartTools.SetColorAndUpdateColorWPF(ref copy.m_color, source.m_color, ref copy.m_colorUI);
            ChartTools.SetColorAndUpdateColorWPF(ref copy.m_colorGradient, global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(source.m_colorGradientUI), ref copy.m_colorGradientUI);
            copy.m_enumGradientFillType = source.m_enumGradientFillType;
            copy.m_enumGradientDirection = source.m_enumGradientDirection;
            copy.m_enumStyle = source.m_enumStyle;
            return copy;
        }

        /// <summary>
        /// Passing the current instance keeps it without disposing it. A different instance
        /// replaces the old one, which is disposed. Null creates a default bitmap fill, so this
        /// method never leaves m_bitmapFill null. A kept or new instance is re-parented to this
        /// fill.
        /// </summary>
        private void SetBitmapFill(BitmapFill bitmapFill)
        {
            if (m_bitmapFill != null && m_bitmapFill != bitmapFill)
                m_bitmapFill.Dispose();

            m_bitmapFill = bitmapFill;

            if (m_bitmapFill != null)
                m_bitmapFill.SetNewParent(this);
            else
                CreateBitmapFill();
        }

        private void SetColor(System.Windows.Media.Color color)
        {
            m_colorUI = color;
            m_color = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_colorUI);
        }

        private void SetGradientColor(System.Windows.Media.Color color)
        {
            m_colorGradientUI = color;
            m_colorGradient = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_colorGradientUI);
        }

        /// <summary>
        /// Also re-parents the bitmap fill to this node. It reports a change if either re-parenting
        /// did.
        /// </summary>
        internal override bool SetNewParent(IChartNodeInt owner)
        {
            bool changed = base.SetNewParent(owner);
            if (m_bitmapFill != null)
                changed |= m_bitmapFill.SetNewParent(this);
            return changed;
        }

        [OnDeserialized]
        private void OnFillDeserialized(StreamingContext context)
        {
            m_color = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_colorUI);
            m_colorGradient = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_colorGradientUI);
        }



        /////// ITEMS //////////
        /// <summary>
        /// Fill style.
        /// </summary>
        [Description("Fill style.")]
        public RectFillStyle Style
        {
            get { return m_enumStyle; }
            // This setter, like the others below, raises the change even when the new value equals
            // the old one.
            set
            {
                m_enumStyle = value;
                OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Fill color.
        /// </summary>
        [Description("Fill color.")]
        public System.Windows.Media.Color Color
        {
            // The getter converts the rendering color, whereas GradientColor returns its stored
            // WPF copy.
            get { return (System.Windows.Media.Color)m_color; }
            set
            {
                SetColor(value);
                OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Gradient color.
        /// </summary>
        [Description("Gradient color.")]
        public System.Windows.Media.Color GradientColor
        {
            get { return m_colorGradientUI; }
            set
            {
                SetGradientColor(value);
                OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Gradient direction.
        /// </summary>
        [Description("Gradient direction.")]
        public Direction GradientDirection
        {
            get { return m_enumGradientDirection; }
            set
            {
                m_enumGradientDirection = value;
                OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Gradient fill type.
        /// </summary>
        [Description("Gradient fill type.")]
        public GradientFill GradientFill
        {
            get { return m_enumGradientFillType; }
            set
            {
                m_enumGradientFillType = value;
                OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Bitmap fill options.
        /// </summary>
        [Description("Bitmap fill options.")]
        public BitmapFill Bitmap
        {
            get { return m_bitmapFill; }
            set
            {
                SetBitmapFill(value);
                OnPropertyChanged(this, this, 0u, "");
            }
        }

    }
}
