using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Collections;
using ElvaRo.WinForms.Charting.TypeConverters;
using System.ComponentModel;
using System;

namespace ElvaRo.WinForms.Charting.Titles
{
	/// <summary>
	/// X-axis title.
	/// </summary>
	[TypeConverter(typeof(GeneralTypeConverter))]
	[DescriptionAttribute("X-axis title.")]
	[Serializable]
	public class AxisXTitle : AxisTitle
	{
		/// <summary>
		/// These initializers are overwritten by InitAxisXTitle, which sets vertical alignment to
		/// Bottom. The runtime default is therefore Bottom, as named in DefaultValue.
		/// </summary>
		internal XAxisTitleAlignmentVertical m_enumVertAlign = XAxisTitleAlignmentVertical.Center;
		internal XAxisTitleAlignmentHorizontal m_enumHorizAlign = XAxisTitleAlignmentHorizontal.Center;

		/// <summary>
		/// Both public constructors pass through to the factory constructor. A null owner would
		/// fail in Init, which reads m_owner.Interface.
		/// </summary>
		public AxisXTitle() : this(null, global::gtaxp.mytnx)
		{}

		public AxisXTitle(IChartNode owner) : this(owner, global::gtaxp.mytnx)
		{}

		internal AxisXTitle(IChartNode o, global::gtaxp f) : base(o, f)
		{InitAxisXTitle();}

		internal void InitAxisXTitle()
		{
			m_strTitleText = Localization.Strings.AxisX_DefaultTitle;
			// X titles are horizontal; Y titles use 90 degrees.
			m_dAngle = 0.0F;
			// Any font from the base construction is disposed before the axis font replaces it, so
			// the earlier handle is not leaked.
			if(m_fontRef != null)
			{
				m_fontRef.Dispose();
			}

            m_font = global::gtaxq.uwaha(m_fontUsage);
			m_fontRef = ChartExtensions.ToFont(m_font, this);

			// Shadow color is black at alpha 200, adjusted by the text color, with a 1,1 pixel
			// drop offset.
			ChartTools.AssignColorUI(ref m_shadow.m_colorUI, 
				ChartExtensions.ToColor(this.m_color.CalculateGradient(ColorRD.FromArgb(200, 0, 0, 0),
					90.0)), ref m_shadow.m_color);
            m_shadow.m_style = TextShadowStyle.DropShadow;
			m_shadow.m_offset.m_iX = 1;
			m_shadow.m_offset.m_iY = 1;

			m_bVisible = true;
            m_enumVertAlign = XAxisTitleAlignmentVertical.Bottom;
			m_enumHorizAlign = XAxisTitleAlignmentHorizontal.Center;
			// Gap from the axis: 25 pixels for X, 40 for Y, since Y titles sit beside the tick
			// labels.
			m_iDistanceFromAxis = 25;
		}
		
		/// <summary>
		/// Vertical alignment. Value is ignored, if XAxisTitleAutoPlacement is enabled.
		/// </summary>
		[DescriptionAttribute("Vertical alignment. Value is ignored, if XAxisTitleAutoPlacement is enabled.")]
		[DefaultValue(XAxisTitleAlignmentVertical.Bottom)]
		public XAxisTitleAlignmentVertical VerticalAlign
		{
			get {return m_enumVertAlign;}
			set
			{
				m_enumVertAlign = value;
                ExecPropertyChanged(this, this, 0, "");
			}
		}
		/// <summary>
		/// Horizontal alignment.
		/// </summary>
		[DescriptionAttribute("Horizontal alignment.")]
		[DefaultValue(XAxisTitleAlignmentHorizontal.Center)]
		public XAxisTitleAlignmentHorizontal HorizontalAlign
		{
			get {return m_enumHorizAlign;}
			set
			{
				m_enumHorizAlign = value;
                ExecPropertyChanged(this, this, 0, "");
			}
		}
	}
}
