using System;
using System.ComponentModel;
using System.Windows;
using ElvaRo.WPF.Charting.TypeConverters;

namespace ElvaRo.WPF.Charting.Titles
{
	/// <summary>
	/// Y-axis title.
	/// </summary>
	[Serializable, TypeConverter(typeof(GeneralTypeConverter))]
	[Description("Y-axis title.")]
	public class AxisYTitle : AxisTitle
	{
		// Fields that this class reads and writes and that none of its files declared.
		internal float anbzh;

		/// <summary>
		/// Inherited from base class.
		/// </summary>
		public AxisYTitle()
			: this(null, FontUsage.AxisYTitle)
        {
		}
		/// <summary>
		/// Inherited from base class.
		/// </summary>
		public AxisYTitle(IChartNode owner)
			: this(owner, FontUsage.AxisYTitle)
        {
		}

		internal YAxisTitleAlignmentVertical m_enumVertAlign = YAxisTitleAlignmentVertical.Center;
		internal YAxisTitleAlignmentHorizontal m_enumHorizAlign = YAxisTitleAlignmentHorizontal.Center;

		/// <summary>
		/// Inherited from base class.
		/// <para>Only constructor is public, rest are internal.</para>
		/// </summary>
		internal AxisYTitle(IChartNode owner, FontUsage defaults)
			: base(owner, defaults)
        {
			anbyj();
		}
		/// <summary>
		/// This method sets the fields first and then pushes them to the properties, as the X title
		/// does. Callbacks that see an equal field return without calling amxoy.
		/// </summary>
		internal void anbyj()
		{
			m_strTitleText = global::tawgm.rbqwg(57735);
			// An angle of 90 turns the Y title sideways; the X title uses 0.
			m_dAngle = 90;

			// The existing font is disposed before a new one is built from the amyvl defaults.
			if (m_fontRef != null)
			{
				m_fontRef.Dispose();
			}

			m_font = DefaultFonts.Create(FontUsage.AxisYTitle);
			m_fontRef = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatFont(m_font, this);

			// This is the same shadow colour derivation as the X title: black with alpha 200,
			// passed through amvqe with 90.
			ChartTools.SetColorAndUpdateColorRD(ref m_shadow.m_colorUI, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_color.CalculateGradient(RenderingDefinitions.ColorRD.FromArgb(200, 0, 0, 0), 90)), ref m_shadow.m_color);
			m_shadow.m_style = TextShadowStyle.DropShadow;
			m_shadow.m_offset.m_iX = 1;
			m_shadow.m_offset.m_iY = 1;

			// The horizontal default becomes Left here, although the registered default and the
			// field initialiser are Center.
			m_iDistanceFromAxis = 40;
			m_enumHorizAlign = YAxisTitleAlignmentHorizontal.Left;
			m_enumVertAlign = YAxisTitleAlignmentVertical.Center;

			// The fields above must be final before this point, because the callbacks compare
			// against them.
			base.SetCurrentValue(TitleBase.TextProperty, m_strTitleText);
			base.SetCurrentValue(AngleProperty, m_dAngle);
			base.SetCurrentValue(TitleBase.FontProperty, m_fontRef);
			base.SetCurrentValue(TitleBase.ColorProperty, m_colorUI);
			m_shadow.SetCurrentValue(TextShadow.DropColorProperty, m_shadow.m_colorUI);
			m_shadow.SetCurrentValue(TextShadow.StyleProperty, m_shadow.m_style);
			m_shadow.m_offset.updatePropertyValues();
			DistanceToAxis = m_iDistanceFromAxis;
			base.SetCurrentValue(HorizontalAlignProperty, m_enumHorizAlign);
			base.SetCurrentValue(VerticalAlignProperty, m_enumVertAlign);
		}

		/// <summary>
		/// The method returns early when the field already holds the new value, which skips amxoy.
		/// </summary>
		internal static void OnVerticalAlignChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
            AxisYTitle it = (AxisYTitle)d;
			var newValue = (YAxisTitleAlignmentVertical)e.NewValue;
			if (it.m_enumVertAlign == newValue)
			{
				return;
			}

			it.m_enumVertAlign = newValue;

			it.SetProperty(0);
		}
		internal static void OnHorizontalAlignChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AxisYTitle it = (AxisYTitle)d;
			var newValue = (YAxisTitleAlignmentHorizontal)e.NewValue;
			if (it.m_enumHorizAlign == newValue)
			{
				return;
			}

			it.m_enumHorizAlign = newValue;

			it.SetProperty(0);
		}

		/// <summary>
		/// Gets or sets vertical alignment. This is a dependency property.
		/// </summary>
		[Description("Gets or sets vertical alignment. This is a dependency property."), DefaultValue(YAxisTitleAlignmentVertical.Center)]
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
		/// Gets or sets horizontal alignment. Value is ignored, if YAxisTitleAutoPlacement is enabled. This is a dependency property.
		/// </summary>
		[Description("Gets or sets horizontal alignment. Value is ignored, if YAxisTitleAutoPlacement is enabled. This is a dependency property."), DefaultValue(YAxisTitleAlignmentHorizontal.Center)]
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

		#region Dependency properties

		public static readonly DependencyProperty VerticalAlignProperty = DependencyProperty.Register(global::tawgm.rbqwg(57780), typeof(YAxisTitleAlignmentVertical), typeof(AxisYTitle), new PropertyMetadata(YAxisTitleAlignmentVertical.Center, OnVerticalAlignChanged));
		public static readonly DependencyProperty HorizontalAlignProperty = DependencyProperty.Register(global::tawgm.rbqwg(57786), typeof(YAxisTitleAlignmentHorizontal), typeof(AxisYTitle), new PropertyMetadata(YAxisTitleAlignmentHorizontal.Center, OnHorizontalAlignChanged));

		#endregion

		/// <summary>
		/// Clones start from the Y-axis defaults through the parameterless constructor.
		/// </summary>
		protected override Freezable CreateInstanceCore()
		{
			return new AxisYTitle();
		}
	}
}
