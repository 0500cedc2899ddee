/*
 * Describes how an event marker rectangle is filled: style, main and gradient colors, gradient
 * direction and type, and an owned bitmap-fill child node. Each color is held twice, as a WPF
 * Color for property binding and as a ColorRD for rendering. SetColor, SetGradientColor and
 * OnDeserialized keep the two forms in step, because the rendering forms are not serialized. Every
 * dependency-property callback compares the new value with its mirror field, updates the field and
 * calls NotifyDirty. CreateCopy builds a new fill under the same owner, copies the fields and then
 * writes them into the dependency properties so both views match.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;
using System.Runtime.Serialization;

using RectangleD = ElvaRo.RenderingDefinitions.RectangleRD;
using PointFR = ElvaRo.RenderingDefinitions.PointRDF;
using ColorRD = ElvaRo.RenderingDefinitions.ColorRD;
using ElvaRo.RenderingDefinitions;

using static StringTable;

namespace ElvaRo.WPF.ChartingMVVM.EventMarkers
{
    /// <summary>
    /// Fill class that can be applied to a rectangle.
    /// </summary>
    [Serializable()]
    [Description("Fill class that can be applied to a rectangle.")]
    public class EventMarkerFill : ChartNode
    {
        #region Properties
        /// <summary>
        /// Gets or sets fill style. This is a dependency property.
        /// </summary>
        [Description("Gets or sets fill style. This is a dependency property.")]
        public RectFillStyle Style
        {
            get { return (RectFillStyle)this.GetValue(StyleProperty); }
            set { SetValue(StyleProperty, value); }
        }

        /// <summary>
        /// Gets or sets fill color. This is a dependency property.
        /// </summary>
        [Description("Gets or sets fill color. This is a dependency property.")]
        public Color Color
        {
            get { return (Color)this.GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets gradient color. This is a dependency property.
        /// </summary>
        [Description("Gets or sets gradient color. This is a dependency property.")]
        public Color GradientColor
        {
            get { return (Color)this.GetValue(GradientColorProperty); }
            set { SetValue(GradientColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets gradient direction. This is a dependency property.
        /// </summary>
        [Description("Gets or sets gradient direction. This is a dependency property.")]
        public Direction GradientDirection
        {
            get { return (Direction)this.GetValue(GradientDirectionProperty); }
            set { SetValue(GradientDirectionProperty, value); }
        }

        /// <summary>
        /// Gets or sets gradient type. This is a dependency property.
        /// </summary>
        [Description("Gets or sets gradient type. This is a dependency property.")]
        public GradientFill GradientFill
        {
            get { return (GradientFill)this.GetValue(GradientFillProperty); }
            set { SetValue(GradientFillProperty, value); }
        }

        /// <summary>
        /// Gets or sets bitmap fill options. This is a dependency property.
        /// </summary>
        [Description("Gets or sets bitmap fill options. This is a dependency property.")]
        public BitmapFill Bitmap
        {
            get { return (BitmapFill)this.GetValue(BitmapProperty); }
            set { SetValue(BitmapProperty, value); }
        }
        #endregion

        #region DependencyProperties
        /// <summary>
        /// You can use this dependency property to bind any object property to <seealso cref="Style"/> property.
        /// </summary>
        public static readonly DependencyProperty StyleProperty = DependencyProperty.Register(__DEF(80291),
            typeof(RectFillStyle),
            typeof(EventMarkerFill),
            new PropertyMetadata(RectFillStyle.ColorOnly, Style_PropertyChanged));

        /// <summary>
        /// Stores the new style and notifies only when it differs from the mirrored field.
        /// </summary>
        internal static void Style_PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var EventMarkerFill = (EventMarkerFill)d;
            RectFillStyle newValue = (RectFillStyle)e.NewValue;
            if (EventMarkerFill.m_enumStyle == newValue)
                return;

            EventMarkerFill.m_enumStyle = newValue;
            EventMarkerFill.NotifyDirty(0, null);
        }


        /// <summary>
        /// You can use this dependency property to bind any object property to Color property.
        /// </summary>
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register(__DEF(80281),
            typeof(Color),
            typeof(EventMarkerFill),
            new PropertyMetadata(Colors.White, Color_PropertyChanged));

        /// <summary>
        /// SetColor updates both the UI and rendering colors before the change is reported.
        /// </summary>
        internal static void Color_PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var EventMarkerFill = (EventMarkerFill)d;
            Color newValue = (Color)e.NewValue;
            if (EventMarkerFill.m_colorUI == newValue)
                return;

            EventMarkerFill.SetColor(newValue);
            EventMarkerFill.NotifyDirty(0, null);
        }


        /// <summary>
        /// You can use this dependency property to bind any object property to GradientColor property.
        /// </summary>
        public static readonly DependencyProperty GradientColorProperty = DependencyProperty.Register(__DEF(80287),
            typeof(Color),
            typeof(EventMarkerFill),
            new PropertyMetadata(Color.FromArgb(255, 140, 140, 140), GradientColor_PropertyChanged));

        /// <summary>
        /// The metadata default (255,140,140,140) matches the initial m_colorGradientRD, so a fresh
        /// fill starts with consistent gradient values.
        /// </summary>
        internal static void GradientColor_PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var EventMarkerFill = (EventMarkerFill)d;
            Color newValue = (Color)e.NewValue;
            if (EventMarkerFill.m_colorGradientUI == newValue)
                return;

            EventMarkerFill.SetGradientColor(newValue);
            EventMarkerFill.NotifyDirty(0, null);
        }

        /// <summary>
        /// You can use this dependency property to bind any object property to GradientDirection property.
        /// </summary>
        public static readonly DependencyProperty GradientDirectionProperty = DependencyProperty.Register(__DEF(80365),
            typeof(Direction),
            typeof(EventMarkerFill),
            new PropertyMetadata(Direction.None, GradientDirection_PropertyChanged));

        /// <summary>
        /// Like the style callback, this only stores the enum value and notifies.
        /// </summary>
        internal static void GradientDirection_PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var EventMarkerFill = (EventMarkerFill)d;
            Direction newValue = (Direction)e.NewValue;
            if (EventMarkerFill.m_enumGradientDirection == newValue)
                return;

            EventMarkerFill.m_enumGradientDirection = newValue;
            EventMarkerFill.NotifyDirty(0, null);
        }

        /// <summary>
        /// You can use this dependency property to bind any object property to GradientFill property.
        /// </summary>
        public static readonly DependencyProperty GradientFillProperty = DependencyProperty.Register(__DEF(80383),
            typeof(GradientFill),
            typeof(EventMarkerFill),
            new PropertyMetadata(GradientFill.Linear, GradientFill_PropertyChanged));

        /// <summary>
        /// Stores the new gradient fill type and notifies only on a real change.
        /// </summary>
        internal static void GradientFill_PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var EventMarkerFill = (EventMarkerFill)d;
            GradientFill newValue = (GradientFill)e.NewValue;
            if (EventMarkerFill.m_enumGradientFillType == newValue)
                return;

            EventMarkerFill.m_enumGradientFillType = newValue;
            EventMarkerFill.NotifyDirty(0, null);
        }

        /// <summary>
        /// You can use this dependency property to bind any object property to BitmapFill property.
        /// </summary>
        public static readonly DependencyProperty BitmapProperty = DependencyProperty.Register(__DEF(80332),
            typeof(BitmapFill),
            typeof(EventMarkerFill),
            new PropertyMetadata(null, Bitmap_PropertyChanged));

        /// <summary>
        /// SetBitmapFill disposes the old fill unless it is the same instance; a null value is
        /// replaced by a new default bitmap fill.
        /// </summary>
        internal static void Bitmap_PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var HistoricalObjectFill = (EventMarkerFill)d;
            BitmapFill newValue = (BitmapFill)e.NewValue;
            if (HistoricalObjectFill.m_bitmapFill == newValue)
                return;

            HistoricalObjectFill.SetBitmapFill(newValue);
            HistoricalObjectFill.NotifyDirty(0, null);
        }

        #endregion

        internal Direction m_enumGradientDirection;
        internal GradientFill m_enumGradientFillType = GradientFill.Linear;
        internal BitmapFill m_bitmapFill = null;
        /// <summary>
        /// Kept private so they change only through SetColor, SetGradientColor or SetColorFromRD,
        /// which also update the rendering color.
        /// </summary>
        private Color m_colorUI;
        private Color m_colorGradientUI;
        internal RectFillStyle m_enumStyle = RectFillStyle.ColorOnly;

        /// <summary>
        /// Not serialized; OnDeserialized rebuilds these from the serialized UI colors.
        /// </summary>
        [NonSerialized]
        internal ColorRD m_colorRD = ColorRD.White;

        [NonSerialized]
        internal ColorRD m_colorGradientRD = ColorRD.FromArgb(255, 140, 140, 140);

        /// <summary>
        /// Create a new instance of EventMarkerFill with default setup.
        /// </summary>
        public EventMarkerFill()
            : this(null)
        { }

        /// <summary>
        /// Create a new instance of EventMarkerFill with owner specified.
        /// </summary>
        /// <param name="owner">Owner object.</param>
        public EventMarkerFill(IChartNode owner)
            : base(owner)
        {
            Construct();
        }

        /// <summary>
        /// Creates the bitmap fill, derives both UI colors from the initial rendering colors, and
        /// writes all three into their dependency properties so the getters agree with the fields.
        /// </summary>
        protected virtual void Construct()
        {
            CreateBitmapFill();

            // Passes the same rendering color as both target and source, which leaves it unchanged
            // and fills the matching UI color from it.
            ChartTools.SetColorFromRD(ref m_colorRD, m_colorRD, ref m_colorUI);
            ChartTools.SetColorFromRD(ref m_colorGradientRD, m_colorGradientRD, ref m_colorGradientUI);

            SetCurrentValue(BitmapProperty, m_bitmapFill);
            SetCurrentValue(ColorProperty, m_colorUI);
            SetCurrentValue(GradientColorProperty, m_colorGradientUI);
        }

        /// <summary>
        /// Disposes the bitmap fill only when disposing is true, but clears the reference either
        /// way.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && m_bitmapFill != null)
                m_bitmapFill.Dispose();

            m_bitmapFill = null;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Replaces any existing bitmap fill with a new one owned by this node and publishes it
        /// through BitmapProperty.
        /// </summary>
        protected virtual void CreateBitmapFill()
        {
            if (m_bitmapFill != null)
            {
                m_bitmapFill.Dispose();
            }

            m_bitmapFill = new BitmapFill((IChartNode)this);
            SetCurrentValue(BitmapProperty, m_bitmapFill);
        }

        /// <summary>
        /// Returns null for a null source. The copy gets the source's owner and its enums;
        /// Recursive is passed only to BitmapFill.CreateCopy.
        /// </summary>
        internal static EventMarkerFill CreateCopy(EventMarkerFill ThatFill, bool Recursive)
        {
            if (ThatFill == null)
            {
                return null;
            }

            var result = new EventMarkerFill((object)ThatFill.m_owner as IChartNode);

            // When the source has no bitmap fill, the copy keeps the default one its constructor
            // created.
            if (ThatFill.m_bitmapFill != null)
                result.m_bitmapFill = BitmapFill.CreateCopy(ThatFill.m_bitmapFill, Recursive);

            // The main color is copied from the source's rendering value, while the gradient color
            // is rebuilt from the source's UI value.
            ChartTools.SetColorFromRD(ref result.m_colorRD, ThatFill.m_colorRD, ref result.m_colorUI);
            ChartTools.SetColorFromRD(ref result.m_colorGradientRD, ColorRD.FromArgb(ThatFill.m_colorGradientUI.A, ThatFill.m_colorGradientUI.R, ThatFill.m_colorGradientUI.G, ThatFill.m_colorGradientUI.B), ref result.m_colorGradientUI);
            result.m_enumGradientDirection = ThatFill.m_enumGradientDirection;
            result.m_enumGradientFillType = ThatFill.m_enumGradientFillType;
            result.m_enumStyle = ThatFill.m_enumStyle;
            // Each callback finds its field already equal to the new value and returns early, so
            // these writes only sync the properties and raise no NotifyDirty.
            result.SetCurrentValue(BitmapProperty, result.m_bitmapFill);
            result.SetCurrentValue(ColorProperty, result.m_colorUI);
            result.SetCurrentValue(GradientColorProperty, result.m_colorGradientUI);
            result.SetCurrentValue(GradientDirectionProperty, result.m_enumGradientDirection);
            result.SetCurrentValue(GradientFillProperty, result.m_enumGradientFillType);
            result.SetCurrentValue(StyleProperty, result.m_enumStyle);
            return result;
        }


        /// <summary>
        /// Attaches a non-null fill to this node; a null argument falls back to CreateBitmapFill,
        /// so the field does not stay null through this path.
        /// </summary>
        private void SetBitmapFill(BitmapFill bitmapFill)
        {
            if (m_bitmapFill != null && m_bitmapFill != bitmapFill)
            {
                m_bitmapFill.Dispose();
            }

            m_bitmapFill = bitmapFill;
            if (m_bitmapFill != null)
            {
                m_bitmapFill.ConstructChildrenNodes(this);
            }
            else
            {
                CreateBitmapFill();
            }
        }


        /// <summary>
        /// Converts the UI color channel by channel, so alpha is kept; for example (128,255,0,0)
        /// becomes rendering color (128,255,0,0).
        /// </summary>
        private void SetColor(Color col)
        {
            m_colorUI = col;
            m_colorRD = ColorRD.FromArgb(m_colorUI.A, m_colorUI.R, m_colorUI.G, m_colorUI.B);
        }

        private void SetGradientColor(Color col)
        {
            m_colorGradientUI = col;
            m_colorGradientRD = ColorRD.FromArgb(m_colorGradientUI.A, m_colorGradientUI.R, m_colorGradientUI.G, m_colorGradientUI.B);
        }

        /// <summary>
        /// Lets the base attach this node, then attaches the bitmap fill and combines both results
        /// with OR.
        /// </summary>
        internal override bool ConstructChildrenNodes(IChartNodeInt? owner)
        {
            bool result = base.ConstructChildrenNodes(owner);

            if (m_bitmapFill != null)
                result |= m_bitmapFill.ConstructChildrenNodes(this);

            return result;
        }

        /// <summary>
        /// Rebuilds the unserialized rendering colors from the serialized UI colors after
        /// deserialization.
        /// </summary>
        [OnDeserialized]
        void OnDeserialized(StreamingContext context)
        {
            m_colorRD = ColorRD.FromArgb(m_colorUI.A, m_colorUI.R, m_colorUI.G, m_colorUI.B);
            m_colorGradientRD = ColorRD.FromArgb(m_colorGradientUI.A, m_colorGradientUI.R, m_colorGradientUI.G, m_colorGradientUI.B);
        }

        /// <summary>
        /// Freezable requires this factory; it returns a default fill and copies no state from this
        /// instance.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new EventMarkerFill();
        }
    }
}
