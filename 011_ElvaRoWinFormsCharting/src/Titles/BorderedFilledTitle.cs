/*
 * Adds an owned Border and Fill to the TitleBase title, and both start with style None. The
 * constructor creates the fill, then the border. SetBorder and SetFill dispose the replaced object
 * and fall back to fresh defaults on null. ysrit forwards to both parts, and rebuilds them when
 * the border is missing. After deserialization, the render-form colors are rebuilt from the
 * serialized UI colors. At drag start, the offset from the pointer to the title center is
 * recorded.
 */
namespace ElvaRo.WinForms.Charting.Titles
{
	using System;
	using System.ComponentModel;
	using System.Drawing.Drawing2D;
	using ElvaRo.RenderingDefinitions;
	using ElvaRo.WinForms.Charting.AxisDrawingData;
	using ElvaRo.WinForms.Charting.Axes;
	using ElvaRo.WinForms.Charting.ChartDrawingData;
	using ElvaRo.WinForms.Charting.Collections;
	using ElvaRo.WinForms.Charting.Events;
	using ElvaRo.WinForms.Charting.ModuleDrawingData;
	using ElvaRo.WinForms.Charting.PlotModules;
	using ElvaRo.WinForms.Charting.SeriesDrawingData;
	using ElvaRo.WinForms.Charting.SeriesFormats;
	using ElvaRo.WinForms.Charting.TypeConverters;
    using System.Windows.Forms;
    using System.Runtime.Serialization;
	
	/// <summary>
	/// Bordered, filled title. Used for creating titles with borders and fill.
	/// </summary>
	[TypeConverter(typeof(GeneralTypeConverter))]
	[DescriptionAttribute("Bordered, filled title. Used for creating titles with borders and fill.")]
	[Serializable]
	public class BorderedFilledTitle : TitleBase
	{
		internal Border m_border;
		internal Fill m_fill;

		/// <summary>
		/// These hold the offset from the drag start point to the center of nvjub and are set in
		/// SetItemDragStartPosition. They are not serialized, so they are 0 after loading.
		/// </summary>
		[System.NonSerialized]
		internal int nvjts = 0;
		[System.NonSerialized]
		internal int nvjtt = 0;

		// object uses deserialization - to be able to create UI items
        [System.Runtime.Serialization.OnDeserialized]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
			// nvjtu is NonSerialized and its initializer does not run during deserialization, so
			// it is reset to the NaN point here. The border and fill render colors are then
			// derived again from their UI colors, which requires m_border and m_fill to have been
			// serialized non-null.
			nvjtu = new PointD(double.NaN, double.NaN);
			m_border.nvjel = ChartTools.hqdsx(m_border.m_color1UI);
			m_border.nvjem = ChartTools.hqdsx(m_border.m_color2UI);
			m_fill.nvjes = ChartTools.hqdsx(m_fill.m_colorUI);
			m_fill.nvjew = ChartTools.hqdsx(m_fill.m_colorGradientUI);
			
		}

		public BorderedFilledTitle() : this(null)
		{}

		public BorderedFilledTitle(IChartNode owner) : this(owner, ClassFactory.IFactory)
		{}

		/// <summary>
		/// Starts as the point with both coordinates Double.NaN; OnDeserialized restores that value
		/// after loading.
		/// </summary>
		[NonSerialized]
		internal PointD nvjtu = new PointD(Double.NaN, Double.NaN);

		internal BorderedFilledTitle(IChartNode o, IClassFactory f) : base(o,f)
		{CreateFillAndBorder();}

		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(m_fill != null)
				{
					m_fill.Dispose();
				}
				if(m_border != null)
				{
					m_border.Dispose();
				}
			}
			m_border = null;
			m_fill = null;
			base.Dispose(disposing);
		}

		private void CreateFillAndBorder()
		{
			CreateFill();
			CreateBorder();
		}
        /// <summary>
        /// Override to create specific fill properties
        /// </summary>
		protected virtual void CreateFill()
		{
			if(m_fill != null)
			{
				m_fill.Dispose();
			}
			// The earlier fill is disposed first. The defaults are white and gray at alpha 120,
			// gradient direction 270 and style None.
			m_fill = new Fill(this);
			ChartTools.cyjfg(ref m_fill.nvjes, ColorRD.FromArgb(
				120, ColorRD.White), ref m_fill.m_colorUI);
			ChartTools.cyjfg(ref m_fill.nvjew, ColorRD.FromArgb(
				120, ColorRD.Gray), ref m_fill.m_colorGradientUI);
			m_fill.m_dGradientDirection = 270.0F;
			m_fill.m_enumStyle = RectFillStyle.None;
		}
        /// <summary>
        /// Override to create specific border properties
        /// </summary>
		protected virtual void CreateBorder()
		{
			if(m_border != null)
			{
				m_border.Dispose();
			}
			// Default border: style None, width 3, and silver and black at alpha 180.
			m_border = new Border(this);
			m_border.m_style = BorderType.None;
			m_border.m_dWidth = 3F;
			ChartTools.cyjfg(ref m_border.nvjel, ColorRD.FromArgb(
				180, ColorRD.Silver), ref m_border.m_color1UI);
			ChartTools.cyjfg(ref m_border.nvjem, ColorRD.FromArgb(
				180, ColorRD.Black), ref m_border.m_color2UI);
		}

		/// <summary>
		/// Unlike SetFill, passing the current border does not return early: the border is kept,
		/// not disposed, and gets ysrit again. Null is replaced by a default border from
		/// CreateBorder.
		/// </summary>
		private void SetBorder(Border value)
		{
			if(m_border != null && m_border != value)
			{
				m_border.Dispose();
			}
			m_border = value;
			if(m_border != null)
			{
				m_border.ysrit(this);
			}
			else
				CreateBorder();
		}

		/// <summary>
		/// Passing the same object returns at once. Otherwise the old fill is disposed, the new one
		/// gets ysrit(this), and null falls back to the CreateFill defaults.
		/// </summary>
		private void SetFill(Fill value)
		{
			if(m_fill == value)
				return;

			if(m_fill != null)
			{
				m_fill.Dispose();
			}
			m_fill = value;
			if(m_fill != null)
			{
				m_fill.ysrit(this);
			}
			else
				CreateFill();
		}

		internal override void FreeDrawData()
		{
			if(m_fill != null)
				m_fill.twymq();
			base.FreeDrawData ();
		}

		protected override void SetItemDragStartPosition()
		{
			base.SetItemDragStartPosition();
			nvjfm = nvjfk;
			nvjfn = nvjfl;
			// Example: nvjub at X 100 with width 50 gives a center of 125; with nvjfk at 110,
			// nvjts becomes 15. The cast truncates the center before the subtraction.
			nvjts = (int)(nvjub.X + nvjub.Width / 2f) - nvjfk;
			nvjtt = (int)(nvjub.Y + nvjub.Height / 2f) - nvjfl;
		}

		internal override bool ysrit(IChartNodeInt o)
		{
			bool bUpdate = base.ysrit(o);
			// A null border makes CreateFillAndBorder rebuild both parts, disposing any fill still
			// present, and forces the result to true. Otherwise each part's result is OR'd in, and
			// a null fill is skipped.
			if(m_border == null)
			{
				CreateFillAndBorder();
				bUpdate = true;
			}
			else
			{
				bUpdate |= m_border.ysrit(this);
				if(m_fill != null)
				{
					bUpdate |= m_fill.ysrit(this);
				}
			}
			
			return bUpdate;
		}

		/// <summary>
		/// Border around the object.
		/// </summary>
		[DescriptionAttribute("Border around the object.")]
		public Border Border
		{
			get {return m_border;}
			set
			{
				SetBorder(value);
                ysris(this, this, 0, "");
			}
		}

	    /// <summary>
	    /// Fill.
	    /// </summary>
	    [DescriptionAttribute("Fill.")]
	    public Fill Fill
	    {
		    get {return m_fill;}
		    set
		    {
				SetFill(value);
                ysris(this, this, 0, "");
		    }
	    }
	}
}
