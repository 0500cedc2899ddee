using System;
using System.ComponentModel;
using System.Windows;
using ElvaRo.RenderingDefinitions;
using ElvaRo.Common.InternalExtensions;

namespace ElvaRo.WPF.BindableCharting.Titles
{
    /// <summary>
    /// X-axis title.
    /// </summary>
    [Serializable]
    [Description("X-axis title.")]
    public class AxisXTitle : AxisTitle
    {
        # region Dependency property definitions

        /// <summary> Vertical alignment dependency property. </summary>
        public static readonly DependencyProperty VerticalAlignProperty = DependencyProperty.Register(
            "VerticalAlign", typeof(XAxisTitleAlignmentVertical),
            typeof(AxisXTitle), new PropertyMetadata(XAxisTitleAlignmentVertical.Center, OnVerticalAlignChanged)
        );

        /// <summary> Horizontal alighnment dependency property. </summary>        
        public static readonly DependencyProperty HorizontalAlignProperty = DependencyProperty.Register(
            "HorizontalAlign", typeof(XAxisTitleAlignmentHorizontal),
            typeof(AxisXTitle), new PropertyMetadata(XAxisTitleAlignmentHorizontal.Center, OnHorizontalAlignChanged)
        );

        # endregion

        # region Public constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AxisXTitle" /> class.
        /// </summary>
        public AxisXTitle()
            : this(null, FontUsage.AxisXTitle)
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AxisXTitle"/> class.
        /// </summary>
        /// <param name="owner">The owner chart component.</param>
        public AxisXTitle(IChartNode owner)
            : this(owner, FontUsage.AxisXTitle)
        {

        }

        # endregion

        # region Internal constructors

        /// <summary>
        /// Both public constructors route here with the same axis value. The default constructor
        /// passes no owner.
        /// </summary>
        internal AxisXTitle(IChartNode owner, FontUsage axis)
            : base(owner, axis)
        {
            SetDefaults();
        }

        # endregion

        // Vertical align
        internal XAxisTitleAlignmentVertical m_enumVertAlign = XAxisTitleAlignmentVertical.Center;

        // Horizontal align
        internal XAxisTitleAlignmentHorizontal m_enumHorizAlign = XAxisTitleAlignmentHorizontal.Center;

        /// <summary>Sets the default values.</summary>
        internal void SetDefaults()
        {
            //Text, angle, font
            m_strTitleText = "X-Axis";
            // Zero angle keeps the X title horizontal. The Y title uses 90.
            m_dAngle = 0.0;
            // Dispose existing font reference.
            if (m_fontRef != null)
            {
                // SetDefaults may run when a font already exists, so the old font is released
                // before it is replaced.
                m_fontRef.Dispose();
            }

            // The font is derived from the axis value that the constructors pass in, so the X and
            // Y titles get their own default font.
            m_font = DefaultFonts.Create(FontUsage.AxisXTitle);
            m_fontRef = m_font.ToPlatFont(this);

            //Shadow
            ChartTools.SetColor(ref m_shadow.m_colorUI, (m_color.CalculateGradient(ColorRD.FromArgb(200, 0, 0, 0), (double)90.0)).ToPlatColor(), ref m_shadow.m_color);
            // The drop shadow is offset one pixel right and one pixel down.
            m_shadow.m_style = TextShadowStyle.DropShadow;
            m_shadow.m_offset.m_iX = 1;
            m_shadow.m_offset.m_iY = 1;

            //Other propertis            
            m_bVisible = true;
            // These assignments to fields happen before the SetCurrentValue calls below. Because
            // each change callback sees an equal field, it returns early, so setting defaults does
            // not trigger a redraw.
            m_enumVertAlign = XAxisTitleAlignmentVertical.Bottom;
            m_enumHorizAlign = XAxisTitleAlignmentHorizontal.Center;
            // The integer distance is passed to a dependency property declared in the base class.
            // The 2D default is 25 for X and 40 for Y.
            m_iDistanceFromAxis = 25;

            // Dependency properties
            SetCurrentValue(TextProperty, m_strTitleText);
            // SetCurrentValue is used so existing bindings and styles are kept, while the property
            // values now match the fields.
            SetCurrentValue(AngleProperty, m_dAngle);
            SetCurrentValue(FontProperty, m_fontRef);
            SetCurrentValue(ColorProperty, m_colorUI);
            m_shadow.SetCurrentValue(TextShadow.DropColorProperty, m_shadow.m_colorUI);
            m_shadow.SetCurrentValue(TextShadow.StyleProperty, m_shadow.m_style);
            // The shadow offset's own method pushes the field offsets into its properties. It must
            // run after the offsets are set above.
            m_shadow.m_offset.UpdateDPValues();
            SetCurrentValue(VisibleProperty, m_bVisible);
            SetCurrentValue(VerticalAlignProperty, m_enumVertAlign);
            SetCurrentValue(HorizontalAlignProperty, m_enumHorizAlign);
            SetCurrentValue(DistanceToAxisProperty, m_iDistanceFromAxis);
        }

        /// <summary> On vertical align changed callback. </summary>
        internal static void OnVerticalAlignChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            // The sender is cast without a check. These callbacks are registered only on this
            // type's properties, so the cast holds.
            AxisXTitle titleRef = (AxisXTitle)sender;
            XAxisTitleAlignmentVertical newAlignment = (XAxisTitleAlignmentVertical)args.NewValue;
            if (titleRef.m_enumVertAlign == newAlignment)
            {
                return;
            }
            titleRef.m_enumVertAlign = newAlignment;
            // Unlike the 3D title, an alignment change here sets no layout flag and only calls the
            // refresh.
            titleRef.InvalidateChart(0);
        }

        /// <summary> On horizontal align changed callback. </summary>
        internal static void OnHorizontalAlignChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            AxisXTitle titleRef = (AxisXTitle)sender;
            XAxisTitleAlignmentHorizontal newAlignment = (XAxisTitleAlignmentHorizontal)args.NewValue;
            if (titleRef.m_enumHorizAlign == newAlignment)
            {
                return;
            }
            titleRef.m_enumHorizAlign = newAlignment;
            titleRef.InvalidateChart(0);
        }

        # region Dependency properties

        /// <summary>
        /// Gets or sets vertical alignment. 
        /// Value is ignored, if XAxisTitleAutoPlacement is enabled.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets vertical alignment. Value is ignored, if XAxisTitleAutoPlacement is enabled. This is a dependency property.")]
        public XAxisTitleAlignmentVertical VerticalAlign
        {
            get
            {
                return (XAxisTitleAlignmentVertical)GetValue(VerticalAlignProperty);
            }
            set
            {
                SetValue(VerticalAlignProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets horizontal alignment. 
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets horizontal alignment. This is a dependency property.")]
        public XAxisTitleAlignmentHorizontal HorizontalAlign
        {
            get
            {
                return (XAxisTitleAlignmentHorizontal)GetValue(HorizontalAlignProperty);
            }
            set
            {
                SetValue(HorizontalAlignProperty, value);
            }
        }

        # endregion

        /// <summary>
        /// Required when Freezable derived class' DependencyProperty is also Freezable
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            // Freezable cloning calls this, and the result starts with the X-axis defaults.
            return new AxisXTitle();
        }
    }
}
