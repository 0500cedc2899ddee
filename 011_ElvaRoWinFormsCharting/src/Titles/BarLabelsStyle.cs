/*
 * Holds the style of labels drawn on bar series: alignment against the bar, a distance from the
 * bar edge, an inside or outside choice and an integer offset point. The constructor sets a white
 * color, an angle of 90 and a (0,0) offset. The font and shadow overrides pick the bar-label font
 * and a drop shadow. The offset is owned here: it is disposed when replaced or when the style is
 * disposed, recreated when set to null, and passed through ysrit so its result joins the base
 * result.
 */
using System;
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
	/// Bar series bars title style.
	/// </summary>
	[TypeConverter(typeof(GeneralTypeConverter))]
	[DescriptionAttribute("Bar series bars title style.")]
	[Serializable]
	public class BarLabelsStyle : BorderedFilledTitle
	{	
		internal BarsTitleVerticalAlign m_enumVertAlign = BarsTitleVerticalAlign.BarCenter;
		internal BarsTitleHorizontalAlign m_enumHorizAlign = BarsTitleHorizontalAlign.BarCenter;
		internal int m_iDistance = 2; 
		internal bool m_bOutside = false;
		internal PointIntXY m_offset;

		public BarLabelsStyle() : this(null)
		{}

		public BarLabelsStyle(IChartNode owner) : base(owner)
		{InitBarLabelsStyle();
		}

		void InitBarLabelsStyle()
		{
			ChartTools.cyjfg(ref this.nvjes, ColorRD.White, ref m_colorUI);
			m_dAngle = 90.0F;
			CreateOffset();
		}

		/// <summary>
		/// The offset is disposed only on an explicit dispose, but the reference is always dropped
		/// before the base class disposes the fill, the border and the rest.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing && m_offset != null)
			{
				m_offset.Dispose();
			}
			m_offset = null;
			base.Dispose(disposing);
		}

		private void CreateOffset()
		{
			if(m_offset != null)
			{
				m_offset.Dispose();
			}
			m_offset = new PointIntXY(this, 0, 0);
		}

		/// <summary>
		/// Disposes the current font before building one from the bar-label entry of the owner's
		/// font collection, so m_owner.Interface is dereferenced here.
		/// </summary>
		protected override void CreateFont()
		{
			if(m_fontRef != null)
			{
				m_fontRef.Dispose();
			}
            nvjet = m_owner.Interface.FontCollection.bnqlm(ChartFontCollection.ChartFontUsage.BarLabel);
			m_fontRef = ChartTools.hqdst(nvjet, this);
		}

		protected override void CreateShadow()
		{
			base.CreateShadow();
            m_shadow.m_style = TextShadowStyle.DropShadow;
		}

		/// <summary>
		/// The old offset is disposed only when a different object is passed, so assigning the
		/// current offset again keeps it alive. A non-null value gets ysrit(this). Null is replaced
		/// by a new (0,0) offset, so Offset never reads back null after a set.
		/// </summary>
		private void SetOffset(PointIntXY value)
		{
			if(m_offset != null && m_offset != value)
				m_offset.Dispose();
			m_offset = value;
			if(m_offset != null)
			{
				m_offset.ysrit(this);
			}
			else
				CreateOffset();
		}
	
		/// <summary>
		/// Title text.
		/// </summary>
		[DescriptionAttribute("Title text.")]
		[Browsable(false)]
		public string Text
		{
			get {return m_strTitleText;}
		}

		/// <summary>
		/// Returns true when either the base or the offset reports true. A null offset, as after
		/// Dispose, is skipped.
		/// </summary>
		internal override bool ysrit(IChartNodeInt o)
		{
			bool bUpdate = base.ysrit(o);
			if(m_offset != null)
				bUpdate |= m_offset.ysrit(this);
			return bUpdate;
		}

		/// <summary>
		/// Vertical alignment.
		/// </summary>
		[DescriptionAttribute("Vertical alignment.")]
		[DefaultValue(BarsTitleVerticalAlign.BarCenter)]
		public BarsTitleVerticalAlign VerticalAlign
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
		[DefaultValue(BarsTitleHorizontalAlign.BarCenter)]
		public BarsTitleHorizontalAlign HorizAlign
		{
			get {return m_enumHorizAlign;}
			set
			{
				m_enumHorizAlign = value;
                ysris(this, this, 0, "");
			}
		}
		/// <summary>
		/// Set true if you want to draw text outside the bar / graph segment.
		/// </summary>
		[DescriptionAttribute("Set true if you want to draw text outside the bar / graph segment.")]
		[DefaultValue(false)]
		public bool Outside
		{
			get {return m_bOutside;}
			set
			{
				m_bOutside = value;
                ysris(this, this, 0, "");
			}
		}
		/// <summary>
		/// Label shift from it's align origin.
		/// </summary>
		[DescriptionAttribute("Label shift from it's align origin.")]			
		public PointIntXY Offset
		{
			get {return m_offset;}
			set
			{
				SetOffset(value);
                ysris(this, this, 0, "");
			}
		}
		/// <summary>
		/// Label distance from bar edge.
		/// </summary>
		[DescriptionAttribute("Label distance from bar edge.")]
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
