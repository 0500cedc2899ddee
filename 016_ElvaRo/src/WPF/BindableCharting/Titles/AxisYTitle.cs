using System;
using System.ComponentModel;
using System.Windows;
using ElvaRo.RenderingDefinitions;
using ElvaRo.Common.InternalExtensions;

namespace ElvaRo.WPF.BindableCharting.Titles
{
    /// <summary>
    /// Y-axis title.
    /// </summary>
    [Serializable]
    [Description("Y-axis title.")]
    public class AxisYTitle : AxisTitle
    {
        # region Dependency property definitions

        /// <summary> Vertical align dependency property. </summary>
        public static readonly DependencyProperty VerticalAlignProperty = DependencyProperty.Register(
            "VerticalAlign", typeof(YAxisTitleAlignmentVertical),
            typeof(AxisYTitle), new PropertyMetadata(YAxisTitleAlignmentVertical.Center, OnVerticalAlignChanged)
        );

        /// <summary> Horizontal align dependency property. </summary>        
        public static readonly DependencyProperty HorizontalAlignProperty = DependencyProperty.Register(
            "HorizontalAlign", typeof(YAxisTitleAlignmentHorizontal),
            typeof(AxisYTitle), new PropertyMetadata(YAxisTitleAlignmentHorizontal.Center, OnHorizontalAlignChanged)
        );

        # endregion

        # region Public constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AxisYTitle" /> class.
        /// </summary>
        public AxisYTitle()
            : this(null, FontUsage.AxisYTitle)
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AxisYTitle"/> class.
        /// </summary>
        /// <param name="owner">The owner chart component.</param>
        public AxisYTitle(IChartNode owner)
            : this(owner, FontUsage.AxisYTitle)
        {

        }

        # endregion

        # region Internal constructors

        /// <summary>
        /// Both public constructors route here with the Y axis value. The default constructor
        /// passes no owner.
        /// </summary>
        internal AxisYTitle(IChartNode owner, FontUsage axis)
            : base(owner, axis)
        {
            SetDefaults();
        }

        # endregion

        // Vertical align
        internal YAxisTitleAlignmentVertical m_enumVertAlign = YAxisTitleAlignmentVertical.Center;

        // Horizontal align
        internal YAxisTitleAlignmentHorizontal m_enumHorizAlign = YAxisTitleAlignmentHorizontal.Center;

        /// <summary>
        /// Sets the default values.
        /// </summary>
        internal void SetDefaults()
        {
            //Text, angle, font
            m_strTitleText = "Y-Axis";
            // A 90 degree angle turns the Y title to run along the vertical axis.
            m_dAngle = 90.0;
            // Dispose existing font reference.
            if (m_fontRef != null)
            {
                // The previous font, if any, is disposed before a new one is made for the Y axis.
                m_fontRef.Dispose();
            }

            // The font is derived from the axis value, so it differs from the X title's font.
            m_font = DefaultFonts.Create(FontUsage.AxisYTitle);
            m_fontRef = m_font.ToPlatFont(this);

            //Shadow
            ChartTools.SetColor(ref m_shadow.m_colorUI, (m_color.CalculateGradient(ColorRD.FromArgb(200, 0, 0, 0), (double)90.0)).ToPlatColor(), ref m_shadow.m_color);
            // The drop shadow is offset one pixel right and one pixel down, the same as the X
            // title.
            m_shadow.m_style = TextShadowStyle.DropShadow;
            m_shadow.m_offset.m_iX = 1;
            m_shadow.m_offset.m_iY = 1;

            //Other propertis            
            m_iDistanceFromAxis = 40;
            // The fields are assigned before the SetCurrentValue calls below, so the change
            // callbacks return early without a redraw. Unlike the X title, visibility is not set
            // here.
            m_enumHorizAlign = YAxisTitleAlignmentHorizontal.Left;
            m_enumVertAlign = YAxisTitleAlignmentVertical.Center;

            // Dependency properties
            SetCurrentValue(TextProperty, m_strTitleText);
            // SetCurrentValue keeps existing bindings and brings the properties in line with the
            // fields.
            SetCurrentValue(AngleProperty, m_dAngle);
            SetCurrentValue(FontProperty, m_fontRef);
            SetCurrentValue(ColorProperty, m_colorUI);
            m_shadow.SetCurrentValue(TextShadow.DropColorProperty, m_shadow.m_colorUI);
            m_shadow.SetCurrentValue(TextShadow.StyleProperty, m_shadow.m_style);
            // The shadow offset is pushed into its properties after its fields are set.
            m_shadow.m_offset.UpdateDPValues();
            SetCurrentValue(DistanceToAxisProperty, m_iDistanceFromAxis);
            SetCurrentValue(HorizontalAlignProperty, m_enumHorizAlign);
            SetCurrentValue(VerticalAlignProperty, m_enumVertAlign);
        }

        /// <summary> On vertical align changed callback. </summary>
        internal static void OnVerticalAlignChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            AxisYTitle titleRef = (AxisYTitle)sender;
            YAxisTitleAlignmentVertical newAlignment = (YAxisTitleAlignmentVertical)args.NewValue;
            if (titleRef.m_enumVertAlign == newAlignment)
            {
                return;
            }
            titleRef.m_enumVertAlign = newAlignment;
            // An alignment change here calls only the refresh, with no layout flag.
            titleRef.InvalidateChart(0);
        }

        /// <summary> On horizontal align changed callback. </summary>
        internal static void OnHorizontalAlignChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            AxisYTitle titleRef = (AxisYTitle)sender;
            YAxisTitleAlignmentHorizontal newAlignment = (YAxisTitleAlignmentHorizontal)args.NewValue;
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
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets vertical alignment. This is a dependency property.")]
        public YAxisTitleAlignmentVertical VerticalAlign
        {
            get
            {
                return (YAxisTitleAlignmentVertical)GetValue(VerticalAlignProperty);
            }
            set
            {
                SetValue(VerticalAlignProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets horizontal alignment. 
        /// Value is ignored, if YAxisTitleAutoPlacement is enabled.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets horizontal alignment. Value is ignored, if YAxisTitleAutoPlacement is enabled. This is a dependency property.")]
        public YAxisTitleAlignmentHorizontal HorizontalAlign
        {
            get
            {
                return (YAxisTitleAlignmentHorizontal)GetValue(HorizontalAlignProperty);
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
            // Freezable cloning calls this, and the result starts with the Y-axis defaults.
            return new AxisYTitle();
        }
    }
}
