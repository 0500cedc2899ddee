using System;
using System.ComponentModel;
using System.Windows;
using ElvaRo.WPF.Charting.TypeConverters;

namespace ElvaRo.WPF.Charting.Titles
{
	/// <summary>
	/// X-axis title.
	/// </summary>
	[Serializable, TypeConverter(typeof(GeneralTypeConverter))]
	[Description("X-axis title.")]
	public class AxisXTitle : AxisTitle
	{
		/// <summary>
		/// Inherited from base class.
		/// </summary>
		public AxisXTitle()
			: this(null, FontUsage.AxisXTitle)
		{
		}


		/// <summary>
		/// Inherited from base class.
		/// </summary>
		public AxisXTitle(IChartNode owner)
			: this(owner, FontUsage.AxisXTitle)
        {
		}

		/// <summary>
		/// These initialisers match the registered defaults, but amwbd then sets the vertical
		/// alignment to Bottom.
		/// </summary>
		internal XAxisTitleAlignmentVertical m_enumVertAlign = XAxisTitleAlignmentVertical.Center;
		internal XAxisTitleAlignmentHorizontal m_enumHorizAlign = XAxisTitleAlignmentHorizontal.Center;

		/// <summary>
		/// Inherited from base class.
		/// <para>Only constructor is public, rest are internal.</para>
		/// </summary>
		internal AxisXTitle(IChartNode owner, FontUsage defaults)
			: base(owner, defaults)
        {
			amwbd();
		}
		/// <summary>
		/// This method sets every default in the fields first, then pushes them to the dependency
		/// properties. Each change callback then finds its field already equal and returns without
		/// calling amxoy.
		/// </summary>
		internal void amwbd()
		{
			m_strTitleText = global::tawgm.rbqwg(57468);
			m_dAngle = 0.0;

			// The current font is disposed before it is replaced, so calling amwbd again does not
			// leave the old font alive.
			if (m_fontRef != null)
			{
				m_fontRef.Dispose();
			}

			m_font = DefaultFonts.Create(FontUsage.AxisXTitle);
			m_fontRef = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatFont(m_font, this);

			// The shadow colour is derived from black with alpha 200 through amvqe and amwjl.
			// amypp stores it in both m_shadow.m_colorUI and m_shadow.amvlw.
			ChartTools.SetColorAndUpdateColorRD(ref m_shadow.m_colorUI, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_color.CalculateGradient(RenderingDefinitions.ColorRD.FromArgb(200, 0, 0, 0), 90)), ref m_shadow.m_color);
			m_shadow.m_style = TextShadowStyle.DropShadow;
			// The offset fields are set directly here, and amymx is called later after the other
			// shadow values have been pushed.
			m_shadow.m_offset.m_iX = 1;
			m_shadow.m_offset.m_iY = 1;

			m_bVisible = true;

			m_enumVertAlign = XAxisTitleAlignmentVertical.Bottom;
			m_enumHorizAlign = XAxisTitleAlignmentHorizontal.Center;

			// The X title sits 25 from its axis; the Y title uses 40.
			m_iDistanceFromAxis = 25;

			// The properties are pushed in this order only after all the fields above are final.
			base.SetCurrentValue(TitleBase.TextProperty, m_strTitleText);
			base.SetCurrentValue(AngleProperty, m_dAngle);
			base.SetCurrentValue(TitleBase.FontProperty, m_fontRef);
			base.SetCurrentValue(TitleBase.ColorProperty, m_colorUI);
			m_shadow.SetCurrentValue(TextShadow.DropColorProperty, m_shadow.m_colorUI);
			m_shadow.SetCurrentValue(TextShadow.StyleProperty, m_shadow.m_style);
			m_shadow.m_offset.updatePropertyValues();
			base.SetCurrentValue(TitleBase.VisibleProperty, m_bVisible);
			base.SetCurrentValue(VerticalAlignProperty, m_enumVertAlign);
			base.SetCurrentValue(HorizontalAlignProperty, m_enumHorizAlign);
			DistanceToAxis = m_iDistanceFromAxis;
		}

		/// <summary>
		/// The cached field is compared first, so a repeated value does not trigger a redraw
		/// through amxoy.
		/// </summary>
		internal static void OnVerticalAlignChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
            AxisXTitle it = (AxisXTitle)d;
			var newValue = (XAxisTitleAlignmentVertical)e.NewValue;
			if (it.m_enumVertAlign == newValue)
			{
				return;
			}

			it.m_enumVertAlign = newValue;

			it.SetProperty(0);
		}
		internal static void OnHorizontalAlignChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
            AxisXTitle it = (AxisXTitle)d;
			var newValue = (XAxisTitleAlignmentHorizontal)e.NewValue;
			if (it.m_enumHorizAlign == newValue)
			{
				return;
			}

			it.m_enumHorizAlign = newValue;

			it.SetProperty(0);
		}

		/// <summary>
		/// Gets or sets vertical alignment. Value is ignored, if XAxisTitleAutoPlacement is enabled. This is a dependency property.
		/// </summary>
		[Description("Gets or sets vertical alignment. Value is ignored, if XAxisTitleAutoPlacement is enabled. This is a dependency property."), DefaultValue(XAxisTitleAlignmentVertical.Center)]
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
		/// Gets or sets horizontal alignment. This is a dependency property.
        /// </summary>
        [Description("Gets or sets horizontal alignment. This is a dependency property."), DefaultValue(AlignmentHorizontal.Center)]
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

        #region Dependency properties

        public static readonly DependencyProperty VerticalAlignProperty = DependencyProperty.Register(global::tawgm.rbqwg(57441), typeof(XAxisTitleAlignmentVertical), typeof(AxisXTitle), new PropertyMetadata(XAxisTitleAlignmentVertical.Center, OnVerticalAlignChanged));
        public static readonly DependencyProperty HorizontalAlignProperty = DependencyProperty.Register(global::tawgm.rbqwg(57751), typeof(XAxisTitleAlignmentHorizontal), typeof(AxisXTitle), new PropertyMetadata(XAxisTitleAlignmentHorizontal.Center, OnHorizontalAlignChanged));

		#endregion

		/// <summary>
		/// Clones start from the X-axis defaults through the parameterless constructor.
		/// </summary>
		protected override Freezable CreateInstanceCore()
		{
			return new AxisXTitle();
		}
	}
}
