/*
 * Describes the title drawn beside an event marker, with vertical and horizontal alignment and a
 * distance from the symbol. The internal constructor, reached by both short public constructors,
 * rebuilds the font from nvjet and derives the color from the current one through hqdnc. The long
 * public constructor goes straight to the base class and sets every value from its arguments,
 * including a font, a color and a shadow object that it takes over. Shadows made by CreateShadow
 * have their style set to Off.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using ElvaRo.WinForms.Charting.AxisDrawingData;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.ChartDrawingData;
using ElvaRo.WinForms.Charting.Collections;
using ElvaRo.WinForms.Charting.Events;
using ElvaRo.WinForms.Charting.ModuleDrawingData;
using ElvaRo.WinForms.Charting.PlotModules;
using ElvaRo.WinForms.Charting.SeriesDrawingData;
using ElvaRo.WinForms.Charting.TypeConverters;
using ElvaRo.WinForms.Charting.SeriesFormats;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting.Titles
{
	/// <summary>
	/// Event marker title. Shows text near an event marker.
	/// </summary>
	[TypeConverter(typeof(GeneralTypeConverter))]
	[DescriptionAttribute("Event marker title. Shows text near an event marker.")]
	[Serializable]
	public class EventMarkerTitle : BorderedFilledTitle
	{
		internal AlignmentVertical m_enumVertAlign = AlignmentVertical.Bottom;
		internal AlignmentHorizontal m_enumHorizAlign = AlignmentHorizontal.Center;
		//Angle is in TitleBase
		internal int m_iDistance = 2; 

		public EventMarkerTitle() : this(null, ClassFactory.IFactory)
		{}

		public EventMarkerTitle(IChartNode owner) : this(owner, ClassFactory.IFactory)
		{}

		internal EventMarkerTitle(IChartNode o, IClassFactory f) : base(o, f)
		{
			// The old font object is disposed before a new one is built from nvjet as it stands
			// after the base constructor.
			if (m_fontRef != null) m_fontRef.Dispose();
			m_fontRef = ChartTools.hqdst(nvjet, this);
			ChartTools.cyjfg(ref nvjes, ChartTools.hqdnc(nvjes), ref m_colorUI);
		}

		protected override void CreateShadow()
		{
			base.CreateShadow();
            m_shadow.m_style = TextShadowStyle.Off;
		}

		/// <summary>
		/// Chains to base(owner), not to the internal constructor, so the hqdnc color step does not
		/// run here. The final color comes from the color argument, and nvjet from the font
		/// argument through hqdsr.
		/// </summary>
		public EventMarkerTitle(IChartNode owner, string text, AlignmentHorizontal horizAlign,
			AlignmentVertical vertAlign, Font font, Color color, 
			double angle, int distance, TextShadow shadow)
			: base(owner)
		{
			m_strTitleText = text;
			m_enumVertAlign = vertAlign;
			m_enumHorizAlign = horizAlign;
			nvjet = ChartTools.hqdsr(font);
			if (m_fontRef != null) m_fontRef.Dispose();
			m_fontRef = ChartTools.hqdst(nvjet, this);
			m_dAngle = angle;
			// The passed shadow replaces the current one, which is disposed only when it is a
			// different object.
			if(m_shadow != null && m_shadow != shadow)
				m_shadow.Dispose();
			m_shadow = shadow;
			m_iDistance = distance;
			ChartTools.cyjfg(ref nvjes, ChartTools.hqdsx(color), ref m_colorUI);
		}
		
		/// <summary>
		/// Vertical alignment.
		/// </summary>
		[DescriptionAttribute("Vertical alignment.")]
		[DefaultValue(AlignmentVertical.Bottom)]
		public AlignmentVertical VerticalAlign
		{
			get {return m_enumVertAlign;}
			set
			{
				m_enumVertAlign = value;
                ysris(this, this, 0, "");
			}
		}
		/// <summary>
		/// Horizontal alignment.
		/// </summary>
		[DescriptionAttribute("Horizontal alignment.")]
		[DefaultValue(AlignmentHorizontal.Center)]
		public AlignmentHorizontal HorizontalAlign
		{
			get {return m_enumHorizAlign;}
			set
			{
				m_enumHorizAlign = value;
                ysris(this, this, 0, "");
			}
		}
		/// <summary>
		/// Text distance from symbol.
		/// </summary>
		[DescriptionAttribute("Text distance from symbol.")]
		[DefaultValue(2)]
		public int Distance
		{
			get {return m_iDistance;}
			set
			{
				m_iDistance = value;
                ysris(this, this, 0, "");
			}
		}
	}
}
