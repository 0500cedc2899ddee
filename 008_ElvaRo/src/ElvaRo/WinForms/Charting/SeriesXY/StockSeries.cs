// StockSeries, used by ViewXY, ZoomBar and the stock drawing in LightningChart.StockLinesAndBands/EventMarkers, LanneRen.LineSeriesLists/PersistentLayers,
// and by the trader's TradingChart, SecondarySymbol, the Fibonacci tools and DataCursor; on the pattern of
// PolygonSeries. The drawing state that the engine keeps on the series (naukx.., evlxa..) is in
// StockSeries.Rendering.cs.
using System;
using System.ComponentModel;
using System.Drawing;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Titles;

namespace ElvaRo.WinForms.Charting.SeriesXY
{
	/// <summary>
	/// Stock series
	/// </summary>
	[Serializable]
	[Description("Stock series. Open, high, low and close values as candle sticks or bars.")]
	public partial class StockSeries : SeriesBaseXY
	{
		#region fields

		internal SeriesTitle m_title;
		/// <summary>
		/// Data points; naukq is their count.
		/// </summary>
		internal StockSeriesData[] m_aDataPoints = new StockSeriesData[0];
		internal int naukq = 0;
		internal Fill m_fillUp;
		internal Fill m_fillDown;
		internal Border m_border;
		internal StockStyle m_style = StockStyle.CandleStick;
		internal StockSeriesPacking m_packing = StockSeriesPacking.On;
		internal Color m_colorStickUpUI = Color.Black;
		internal Color m_colorStickDownUI = Color.Black;
		[NonSerialized]
		internal ColorRD m_colorStickUp = ColorRD.Black;
		[NonSerialized]
		internal ColorRD m_colorStickDown = ColorRD.Black;
		internal int m_iItemWidth = 9;
		internal int m_iStickWidth = 1;
		internal bool m_bBehind;
		internal bool m_bEnableCursorTracking = true;
		internal SeriesEventMarkerList m_listSeriesEventMarkers = new SeriesEventMarkerList();

		#endregion
		#region constructors

		/// <summary>
		/// Constructor.
		/// </summary>
		public StockSeries()
		{
			Construct();
		}

		internal override void ImplDispose(ChartNode parentNode)
		{
			Views.ViewXY.ViewXY view = m_Parent as Views.ViewXY.ViewXY;
			if (m_bDisposeCompleted && view != null)
			{
				if (view.m_listStockStickSeries != null)
				{
					view.m_listStockStickSeries.Remove((StockSeries)parentNode);
				}
			}
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="owner">Owner object.</param>
		/// <param name="axisX">X axis.</param>
		/// <param name="axisY">Y axis.</param>
		public StockSeries(Views.ViewXY.ViewXY owner, Axes.AxisX axisX, Axes.AxisY axisY)
			:
			base(owner)
		{
			this.natkq = axisY; this.natkp = axisX;

			AssignHighlightingToProperAxis(owner);
			Construct();
		}

		protected override void Construct()
		{
			base.Construct();

			CreateFills();
			CreateTitle();
		}

		/// <summary>
		/// Destructor.
		/// </summary>
		/// <param name="disposing">to dispose.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (m_title != null)
				{
					m_title.Dispose();
				}
				if (m_fillUp != null)
				{
					m_fillUp.Dispose();
				}
				if (m_fillDown != null)
				{
					m_fillDown.Dispose();
				}
				if (m_border != null)
				{
					m_border.Dispose();
				}
				if (m_listSeriesEventMarkers != null)
				{
					m_listSeriesEventMarkers.DisposeAllAndClear();
				}
			}

			m_title = null;
			m_fillUp = null;
			m_fillDown = null;
			m_border = null;
			m_aDataPoints = null;

			base.Dispose(disposing);
		}

		/// <summary>
		/// Create title.
		/// </summary>
		protected override void CreateTitle()
		{
			base.CreateTitle();

			if (m_title != null)
			{
				m_title.Dispose();
			}
			m_title = new SeriesTitle(this);
		}

		/// <summary>
		/// Create the fills of rising (white) and falling (black) items and their border.
		/// </summary>
		private void CreateFills()
		{
			if (m_fillUp != null)
			{
				m_fillUp.Dispose();
			}
			m_fillUp = new Fill(this);
			ChartTools.AssignColor(ref m_fillUp.m_color, ColorRD.White, ref m_fillUp.m_colorUI);
			if (m_fillDown != null)
			{
				m_fillDown.Dispose();
			}
			m_fillDown = new Fill(this);
			ChartTools.AssignColor(ref m_fillDown.m_color, ColorRD.Black, ref m_fillDown.m_colorUI);
			if (m_border != null)
			{
				m_border.Dispose();
			}
			m_border = new Border(this);
		}

		#endregion
		#region public properties

		/// <summary>
		/// Title object.
		/// </summary>
		[Description("Series title.")]
		public SeriesTitle Title
		{
			get { return m_title; }
		}

		/// <summary>
		/// Data points. Setting replaces all the data.
		/// </summary>
		[Description("Data points.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public StockSeriesData[] DataPoints
		{
			get { return m_aDataPoints; }
			set
			{
				m_aDataPoints = value ?? new StockSeriesData[0];
				naukq = m_aDataPoints.Length;
				ExecPropertyChanged(this, this, 0x20, "");
			}
		}

		/// <summary>
		/// Count of data points.
		/// </summary>
		[Browsable(false)]
		public int DataCount
		{
			get { return naukq; }
		}

		/// <summary>
		/// Item style: candle sticks or bars.
		/// </summary>
		[Description("Item style.")]
		public StockStyle Style
		{
			get { return m_style; }
			set
			{
				m_style = value;
				ExecPropertyChanged(this, this, 0x20, "");
			}
		}

		/// <summary>
		/// Packing of the items.
		/// </summary>
		[Description("Packing of the items.")]
		public StockSeriesPacking Packing
		{
			get { return m_packing; }
			set
			{
				m_packing = value;
				ExecPropertyChanged(this, this, 0x20, "");
			}
		}

		/// <summary>
		/// Fill of the items whose close is above the open.
		/// </summary>
		[Description("Fill of rising items.")]
		public Fill FillUp
		{
			get { return m_fillUp; }
			set
			{
				m_fillUp = value;
				ExecPropertyChanged(this, this, 0x20, "");
			}
		}

		/// <summary>
		/// Fill of the items whose close is below the open.
		/// </summary>
		[Description("Fill of falling items.")]
		public Fill FillDown
		{
			get { return m_fillDown; }
			set
			{
				m_fillDown = value;
				ExecPropertyChanged(this, this, 0x20, "");
			}
		}

		/// <summary>
		/// Border of the candle bodies.
		/// </summary>
		[Description("Border of the candle bodies.")]
		public Border FillBorder
		{
			get { return m_border; }
			set
			{
				m_border = value;
				ExecPropertyChanged(this, this, 0x20, "");
			}
		}

		/// <summary>
		/// Stick color of rising items.
		/// </summary>
		[Description("Stick color of rising items.")]
		public Color ColorStickUp
		{
			get { return m_colorStickUpUI; }
			set
			{
				m_colorStickUpUI = value;
				m_colorStickUp = ChartExtensions.ColorToRD(m_colorStickUpUI);
				ExecPropertyChanged(this, this, 0x20, "");
			}
		}

		/// <summary>
		/// Stick color of falling items.
		/// </summary>
		[Description("Stick color of falling items.")]
		public Color ColorStickDown
		{
			get { return m_colorStickDownUI; }
			set
			{
				m_colorStickDownUI = value;
				m_colorStickDown = ChartExtensions.ColorToRD(m_colorStickDownUI);
				ExecPropertyChanged(this, this, 0x20, "");
			}
		}

		/// <summary>
		/// Item width in pixels.
		/// </summary>
		[Description("Item width in pixels.")]
		public int ItemWidth
		{
			get { return m_iItemWidth; }
			set
			{
				m_iItemWidth = value;
				ExecPropertyChanged(this, this, 0x20, "");
			}
		}

		/// <summary>
		/// Stick width in pixels.
		/// </summary>
		[Description("Stick width in pixels.")]
		public int StickWidth
		{
			get { return m_iStickWidth; }
			set
			{
				m_iStickWidth = value;
				ExecPropertyChanged(this, this, 0x20, "");
			}
		}

		/// <summary>
		/// Draw behind the line series.
		/// </summary>
		[Description("Draw behind the line series.")]
		public bool Behind
		{
			get { return m_bBehind; }
			set
			{
				m_bBehind = value;
				ExecPropertyChanged(this, this, 0x20, "");
			}
		}

		/// <summary>
		/// Cursor tracking enabled.
		/// </summary>
		[Description("Cursor tracking enabled.")]
		public bool CursorTrackEnabled
		{
			get { return m_bEnableCursorTracking; }
			set
			{
				m_bEnableCursorTracking = value;
				ExecPropertyChanged(this, this, 0, "");
			}
		}

		/// <summary>
		/// Series event markers.
		/// </summary>
		[Description("Series event markers.")]
		public SeriesEventMarkerList SeriesEventMarkers
		{
			get { return m_listSeriesEventMarkers; }
			set
			{
				m_listSeriesEventMarkers = value;
				ExecPropertyChanged(this, this, 0, "");
			}
		}

		#endregion
		#region data

		/// <summary>
		/// Add data points at the end.
		/// </summary>
		/// <param name="points">Points to add.</param>
		/// <param name="invalidateChart">Refresh the chart.</param>
		public void AddPoints(StockSeriesData[] points, bool invalidateChart)
		{
			if (points == null || points.Length == 0)
			{
				return;
			}
			// The array holds exactly the data, so DataPoints returns no unused entries; callers
			// write into it in place (the last bar's update) and then call InvalidateData.
			StockSeriesData[] grown = new StockSeriesData[naukq + points.Length];
			Array.Copy(m_aDataPoints, grown, naukq);
			m_aDataPoints = grown;
			Array.Copy(points, 0, m_aDataPoints, naukq, points.Length);
			naukq += points.Length;
			if (invalidateChart)
			{
				ExecPropertyChanged(this, this, 0x20, "");
			}
		}

		/// <summary>
		/// The item under the mouse position the series last received (within half the wider of ItemWidth and StickWidth of its X,
		/// and between its low and high), as the trader's data cursors ask for it.
		/// </summary>
		/// <param name="item">The item found, or an empty item.</param>
		/// <returns>True when an item is under the position.</returns>
		public bool GetItemOnUserInteractiveDeviceLocation(out StockSeriesData item)
		{
			item = new StockSeriesData();
			Axes.AxisX axisX = natkp;
			Axes.AxisY axisY = natkq;
			if (axisX == null || axisY == null)
			{
				return false;
			}
			float halfWidth = Math.Max(m_iItemWidth, m_iStickWidth) / 2f;
			for (int i = 0; i < naukq; i++)
			{
				float x = axisX.ValueToCoord(ItemX(i), false);
				if (Math.Abs(x - m_iMouseX) > halfWidth)
				{
					continue;
				}
				float yHigh = axisY.ValueToCoord(m_aDataPoints[i].High, false);
				float yLow = axisY.ValueToCoord(m_aDataPoints[i].Low, false);
				if (Math.Min(yHigh, yLow) <= m_iMouseY && m_iMouseY <= Math.Max(yHigh, yLow))
				{
					item = m_aDataPoints[i];
					return true;
				}
			}
			return false;
		}

		public override void Clear()
		{
			m_aDataPoints = new StockSeriesData[0];
			naukq = 0;
			FreeDrawData(false);
		}

		internal override SeriesTitle GetSeriesTitle()
		{
			return m_title;
		}

		internal override bool GetSeriesName(out string title)
		{
			title = m_title.m_strTitleText;
			return m_bShowInLegendBox;
		}

		public override string GetTitleText()
		{
			if (m_title == null) return string.Empty;
			return m_title.m_strTitleText;
		}

		#endregion
	}
}
