// StockSeries, with WPF colours. The drawing state that the chart keeps on the series (LightningChart.StockAndConstantLines) is in
// StockSeries.DrawState.cs.
using System;
using System.ComponentModel;
using System.Windows.Media;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.BindableCharting.Titles;

namespace ElvaRo.WPF.BindableCharting.SeriesXY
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
		/// Data points; m_iActualDataCount is their count.
		/// </summary>
		internal StockSeriesData[] m_aDataPoints = new StockSeriesData[0];
		internal int m_iActualDataCount = 0;
		internal Fill m_fillUp;
		internal Fill m_fillDown;
		internal Border m_border;
		internal StockStyle m_style = StockStyle.CandleStick;
		internal StockSeriesPacking m_packing = StockSeriesPacking.On;
		internal Color m_colorStickUpUI = Colors.Black;
		internal Color m_colorStickDownUI = Colors.Black;
		[NonSerialized]
		internal ColorRD m_colorStickUp = ColorRD.Black;
		[NonSerialized]
		internal ColorRD m_colorStickDown = ColorRD.Black;
		internal int m_iItemWidth = 9;
		internal int m_iStickWidth = 1;
		internal bool m_bBehindLineSeries;
		internal SeriesEventMarkerList m_listSeriesEventMarkers = new SeriesEventMarkerList();
		internal int m_iScrollModePointsKeepLevel = 5;
		/// <summary>
		/// Statistics that the axes' fitting reads; StatDataValid stays false, so they scan the data.
		/// </summary>
		[NonSerialized]
		internal LineSeriesStat m_stat;
		/// <summary>
		/// Index of the item nearest to the data cursor; -1 for none.
		/// </summary>
		[NonSerialized]
		internal int m_iClosestIndex = -1;
		/// <summary>
		/// Rounding remainder carried from item to item by the chart's marker size correction.
		/// </summary>
		[NonSerialized]
		internal float m_fMarkerErrorSummary;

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
			Views.ViewXY.ViewXY view = OwnerView;
			if (view != null && view.m_listStockStickSeries != null)
			{
				view.m_listStockStickSeries.Remove((StockSeries)parentNode);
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
			m_axisY = axisY;
			m_axisX = axisX;
			SetSubNodeOwners(owner);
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
			ChartTools.SetColorRD(ref m_fillUp.m_color, ColorRD.White, ref m_fillUp.m_colorUI);
			if (m_fillDown != null)
			{
				m_fillDown.Dispose();
			}
			m_fillDown = new Fill(this);
			ChartTools.SetColorRD(ref m_fillDown.m_color, ColorRD.Black, ref m_fillDown.m_colorUI);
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
				m_iActualDataCount = m_aDataPoints.Length;
				InvalidateChart(0x20, "");
			}
		}

		/// <summary>
		/// Count of data points.
		/// </summary>
		[Browsable(false)]
		public int DataCount
		{
			get { return m_iActualDataCount; }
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
				InvalidateChart(0x20, "");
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
				InvalidateChart(0x20, "");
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
				InvalidateChart(0x20, "");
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
				InvalidateChart(0x20, "");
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
				InvalidateChart(0x20, "");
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
				ChartTools.SetColorAndUpdateColorRD(ref m_colorStickUpUI, value, ref m_colorStickUp);
				InvalidateChart(0x20, "");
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
				ChartTools.SetColorAndUpdateColorRD(ref m_colorStickDownUI, value, ref m_colorStickDown);
				InvalidateChart(0x20, "");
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
				InvalidateChart(0x20, "");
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
				InvalidateChart(0x20, "");
			}
		}

		/// <summary>
		/// Draw behind the line series.
		/// </summary>
		[Description("Draw behind the line series.")]
		public bool Behind
		{
			get { return m_bBehindLineSeries; }
			set
			{
				m_bBehindLineSeries = value;
				InvalidateChart(0x20, "");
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
				InvalidateChart(0, "");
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
				InvalidateChart(0, "");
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
			StockSeriesData[] grown = new StockSeriesData[m_iActualDataCount + points.Length];
			Array.Copy(m_aDataPoints, grown, m_iActualDataCount);
			m_aDataPoints = grown;
			Array.Copy(points, 0, m_aDataPoints, m_iActualDataCount, points.Length);
			m_iActualDataCount += points.Length;
			if (invalidateChart)
			{
				InvalidateChart(0x20, "");
			}
		}

		public override void Clear()
		{
			m_aDataPoints = new StockSeriesData[0];
			m_iActualDataCount = 0;
			FreeDrawData(false);
		}

		/// <summary>
		/// X range of the data: the first and last item's date on the series' X axis.
		/// </summary>
		public bool GetXMinMax(out double xMin, out double xMax)
		{
			xMin = 0;
			xMax = 0;
			if (m_iActualDataCount == 0 || m_axisX == null)
			{
				return false;
			}
			xMin = m_axisX.DateTimeToAxisValue(m_aDataPoints[0].Date);
			xMax = m_axisX.DateTimeToAxisValue(m_aDataPoints[m_iActualDataCount - 1].Date);
			return true;
		}

		/// <summary>
		/// Lowest Low and highest High of the items whose date lies in [xRangeMin, xRangeMax] on
		/// the X axis; false when no item is found there.
		/// </summary>
		public bool GetMinMaxFromXRange(out double yMin, out double yMax, double xRangeMin, double xRangeMax, bool ignoreZeros)
		{
			yMin = double.MaxValue;
			yMax = double.MinValue;
			if (m_axisX == null)
			{
				return false;
			}
			bool bFound = false;
			for (int i = 0; i < m_iActualDataCount; i++)
			{
				double x = m_axisX.DateTimeToAxisValue(m_aDataPoints[i].Date);
				if (x < xRangeMin || x > xRangeMax)
				{
					continue;
				}
				double low = m_aDataPoints[i].Low;
				double high = m_aDataPoints[i].High;
				if (ignoreZeros && low == 0 && high == 0)
				{
					continue;
				}
				yMin = Math.Min(yMin, low);
				yMax = Math.Max(yMax, high);
				bFound = true;
			}
			return bFound;
		}

		/// <summary>
		/// Gets the item under the last position of the user interactive device (the mouse): the
		/// item whose stick spans that position from low to high, within half the item width of
		/// the item's date on the X axis.
		/// </summary>
		/// <param name="item">The item found, or an empty item.</param>
		/// <returns>True when an item is under the position.</returns>
		public bool GetItemOnUserInteractiveDeviceLocation(out StockSeriesData item)
		{
			item = new StockSeriesData();
			if (m_axisX == null || m_axisY == null)
			{
				return false;
			}
			float halfWidth = Math.Max(m_iItemWidth, m_iStickWidth) / 2f;
			for (int i = 0; i < m_iActualDataCount; i++)
			{
				float x = m_axisX.ValueToCoord(m_axisX.DateTimeToAxisValue(m_aDataPoints[i].Date), false);
				if (Math.Abs(x - m_iMouseX) > halfWidth)
				{
					continue;
				}
				float yHigh = m_axisY.ValueToCoord(m_aDataPoints[i].High, false);
				float yLow = m_axisY.ValueToCoord(m_aDataPoints[i].Low, false);
				if (Math.Min(yHigh, yLow) <= m_iMouseY && m_iMouseY <= Math.Max(yHigh, yLow))
				{
					item = m_aDataPoints[i];
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Drops the items whose date lies before xLimit on the given X axis (the scrolling X axis
		/// drops old data so).
		/// </summary>
		/// <param name="xLimit">X value before which items are dropped.</param>
		/// <param name="axisX">X axis that converts the dates.</param>
		/// <param name="compactMemory">Kept for the callers; the array always holds exactly the data.</param>
		public void DeletePointsBeforeX(double xLimit, Axes.AxisX axisX, bool compactMemory)
		{
			int iDelete = 0;
			while (iDelete < m_iActualDataCount && axisX.DateTimeToAxisValue(m_aDataPoints[iDelete].Date) < xLimit)
			{
				iDelete++;
			}
			if (iDelete == 0)
			{
				return;
			}
			StockSeriesData[] kept = new StockSeriesData[m_iActualDataCount - iDelete];
			Array.Copy(m_aDataPoints, iDelete, kept, 0, kept.Length);
			m_aDataPoints = kept;
			m_iActualDataCount = kept.Length;
			m_iClosestIndex = -1;
			InvalidateChart(0x20, "");
		}

		internal override SeriesTitle GetTitle()
		{
			return m_title;
		}

		#endregion

		// The old-data-dropped members, for AxisX's scroll handling.
		#region Old data dropped

		/// <summary>The delegate to use for handlers that receive the OldDataDropped event.</summary>
		[Description("The delegate to use for handlers that receive the OldDataDropped event.")]
		public delegate void OldDataDroppedEventHandler(Object sender, OldDataDroppedStockSeriesEventArgs e);
		/// <summary>Occurs when old data has been dropped by the X axis scrolling.</summary>
		[Description("Occurs when old data has been dropped by the X axis scrolling.")]
		[field: NonSerialized]
		public event OldDataDroppedEventHandler OldDataDropped;

		/// <summary>
		/// Raises OldDataDropped (AxisX calls it after deleting the data before droppedBeforeX).
		/// </summary>
		internal void RaiseOldDataDroppedEvent(double existingMinX, double droppedBeforeX)
		{
			if (OldDataDropped != null)
			{
				var args = new OldDataDroppedStockSeriesEventArgs();
				args.DroppedBeforeX = droppedBeforeX;
				args.ExistingDataPointMinX = existingMinX;
				args.Series = this;
				OldDataDropped(this, args);
			}
		}

		#endregion
	}
}
