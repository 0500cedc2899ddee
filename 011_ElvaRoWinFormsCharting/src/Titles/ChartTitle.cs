/*
 * The main chart title is a bordered, filled title placed by one ChartTitleAlignment value plus an
 * owned integer offset. The constructor sets the color from the default title color, angle 0 and a
 * (0,0) offset. The overrides pick the chart-title font and a drop shadow in the default
 * title-shadow color with a 1,1 offset. The offset follows the same rules as in BarLabelsStyle: it
 * is disposed when replaced or disposed, recreated when set to null, and updated through ysrit.
 */
using System;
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
	/// Chart title. Shows title text for the chart.
	/// </summary>
	[TypeConverter(typeof(GeneralTypeConverter))]
	[DescriptionAttribute("Chart title. Shows title text for the chart.")]
	[Serializable]
	public class ChartTitle : BorderedFilledTitle
	{
		internal ChartTitleAlignment m_enumAlign = ChartTitleAlignment.TopCenter;
		internal PointIntXY m_offset;

		public ChartTitle() : this(null)
		{}

		public ChartTitle(IChartNode owner) : base(owner)
		{InitChartTitle();}

		void InitChartTitle()
		{
			ChartTools.cyjfg(ref nvjes, ChartTools.hqdsx(this.DefaultColors.Title), ref m_colorUI);
			m_dAngle = 0.0F;
			CreateOffset();
		}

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

		protected override void CreateFont()
		{
			if(m_fontRef != null)
			{
				m_fontRef.Dispose();
			}
            nvjet = m_owner.Interface.FontCollection.bnqlm(ChartFontCollection.ChartFontUsage.ChartTitle);
			m_fontRef = ChartTools.hqdst(nvjet, this);
		}

		protected override void CreateShadow()
		{
			base.CreateShadow();
			ChartTools.cyjfg(ref m_shadow.nvjes, ChartTools.hqdsx(this.DefaultColors.TitleShadow), ref m_shadow.m_colorUI);
            m_shadow.m_style = TextShadowStyle.DropShadow;
			m_shadow.m_offset.m_iX = 1;
			m_shadow.m_offset.m_iY = 1;
		}

		/// <summary>
		/// The old offset is disposed only when a different object replaces it. Null yields a fresh
		/// (0,0) offset, so Offset never reads back null after a set.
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
		/// Returns an empty string instead of the default type name.
		/// </summary>
		public override string ToString()
		{
			return "";
		}

		/// <summary>
		/// ORs the offset's result into the base result, so a change reported by either makes this
		/// return true.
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
		[DefaultValue(ChartTitleAlignment.TopCenter)]
		public ChartTitleAlignment Align
		{
			get {return m_enumAlign;}
			set
			{
				m_enumAlign = value;
                ysris(this, this, 0, "");
			}
		}
		/// <summary>
		/// Title shift from it's align origin.
		/// </summary>
		[DescriptionAttribute("Title shift from it's align origin.")]			
		public PointIntXY Offset
		{
			get {return m_offset;}
			set
			{
				SetOffset(value);
                ysris(this, this, 0, "");
			}
		}
	}
}
