// StockSeries, the drawing state that the chart keeps on the series, used by LightningChart.StockLinesAndBands.cs
// (UpdateStockSeriesGeometry builds the geometry of each pass, DrawStockSeriesGeometry draws it: per X-axis area the stick geometry of
// rising and falling items and the body geometry, the item coordinates, and the per-item widths and
// colours of bars), LanneRen.SeriesGdi.cs (the vector and GDI drawing, which asks evlxa for the
// coordinates of a range with naulj and naull overridden), LanneRen.PersistentLayers.cs (the scroll offset
// rounding remainder nauja), LightningChart.LineSeriesDrawData.cs, the views (z-order, behind line series),
// AxisX/AxisY (statistics, X range, scrolling drops) and DataCursorXY (closest item). Pass 0 is the
// axis's main page, pass 1 the sweeping page.
using System;
using System.Collections.Generic;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WinForms.Charting.Axes;

namespace ElvaRo.WinForms.Charting.SeriesXY
{
	using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
	using LinePattern = ElvaRo.RenderingDefinitions.LinePattern;
	using LineAntialias = ElvaRo.RenderingDefinitions.LineAntialias;

	public partial class StockSeries
	{
		#region draw state

		/// <summary>Stick geometry of rising items, one group per X-axis area (pass 0).</summary>
		[NonSerialized] internal List<gtayy> naukx = new List<gtayy>();

		/// <summary>Stick geometry of falling items, one group per X-axis area (pass 0).</summary>
		[NonSerialized] internal List<gtayy> nauky = new List<gtayy>();

		/// <summary>Body geometry, one group per X-axis area (pass 0).</summary>
		[NonSerialized] internal List<gtayy> naukz = new List<gtayy>();

		/// <summary>Item coordinates, one list per X-axis area (pass 0).</summary>
		[NonSerialized] internal List<List<StockSeriesPointCoordinates[]>> nauld = new List<List<StockSeriesPointCoordinates[]>>();

		/// <summary>Stick geometry of rising and falling items, and body geometry (pass 1).</summary>
		[NonSerialized] internal List<DrawData> naula = new List<DrawData>();
		[NonSerialized] internal List<DrawData> naulb = new List<DrawData>();
		[NonSerialized] internal List<DrawData> naulc = new List<DrawData>();

		/// <summary>Item coordinates (pass 1).</summary>
		[NonSerialized] internal List<StockSeriesPointCoordinates[]> naule = new List<StockSeriesPointCoordinates[]>();

		/// <summary>Set per pass when the geometry must be rebuilt.</summary>
		[NonSerialized] internal bool[] naucn = new bool[] { true, true };

		/// <summary>X up to which the geometry of pass 0 and pass 1 was built.</summary>
		[NonSerialized] internal double naulj = double.MinValue;
		[NonSerialized] internal double naulk = double.MinValue;

		/// <summary>X from which the last rebuild started.</summary>
		[NonSerialized] internal double naulo = double.MinValue;

		/// <summary>Axis maximum that the geometry was last built for.</summary>
		[NonSerialized] internal double nauig = double.MinValue;

		/// <summary>Remainder of the rounded scroll offsets.</summary>
		[NonSerialized] internal float nauja;

		/// <summary>Index of the first item of the last coordinate pass; -1 searches from the start.</summary>
		[NonSerialized] internal int naull = -1;

		/// <summary>Body colours as built: rising (colour, gradient) and falling (colour, gradient).</summary>
		[NonSerialized] internal ColorRD naulf;
		[NonSerialized] internal ColorRD naulg;
		[NonSerialized] internal ColorRD naulh;
		[NonSerialized] internal ColorRD nauli;

		/// <summary>Per item of the last built coordinates: bar width, and the ARGB of the rising
		/// colour, rising gradient, falling colour and falling gradient.</summary>
		[NonSerialized] internal float[] naulp = new float[0];
		[NonSerialized] internal int[] nauls = new int[0];
		[NonSerialized] internal int[] nault = new int[0];
		[NonSerialized] internal int[] naulu = new int[0];
		[NonSerialized] internal int[] naulv = new int[0];

		/// <summary>Statistics of the data and of the last drawn range.</summary>
		[NonSerialized] internal LineSeriesStat m_stat;

		/// <summary>Index of the item that the data cursor found; -1 when none.</summary>
		[NonSerialized] internal int m_iClosestIndex = -1;

		/// <summary>Keeps this many axis ranges of old data (in tenths) before scrolling drops it.</summary>
		internal int m_iScrollModePointsKeepLevel = 5;

		/// <summary>True when bodies are drawn (candle sticks); bars draw their items as rectangles.</summary>
		internal bool nauln
		{
			get { return m_style != StockStyle.Bars; }
		}

		/// <summary>Stick colours of rising and falling items.</summary>
		internal ColorRD naukn
		{
			get { return m_colorStickUp; }
		}

		internal ColorRD nauko
		{
			get { return m_colorStickDown; }
		}

		/// <summary>The views' name for Behind.</summary>
		internal bool m_bBehindLineSeries
		{
			get { return m_bBehind; }
			set { m_bBehind = value; }
		}

		/// <summary>X-axis values of the items.</summary>
		internal double[] nvkef
		{
			get
			{
				double[] values = new double[naukq];
				for (int i = 0; i < naukq; i++)
					values[i] = ItemX(i);
				return values;
			}
		}

		#endregion

		#region draw state methods

		private double ItemX(int index)
		{
			AxisX axisX = natkp;
			return axisX != null ? axisX.DateTimeToAxisValue(m_aDataPoints[index].Date) : m_aDataPoints[index].Date.ToOADate();
		}

		/// <summary>
		/// Index of the geometry buffer of the X-axis area being drawn; makes sure that the
		/// buffers reach it.
		/// </summary>
		internal int evlxh()
		{
			int index = natkp != null ? Math.Max(0, natkp.navbn) : 0;
			while (naukx.Count <= index)
				naukx.Add(new gtayy(naukx.Count));
			while (nauky.Count <= index)
				nauky.Add(new gtayy(nauky.Count));
			while (naukz.Count <= index)
				naukz.Add(new gtayy(naukz.Count));
			while (nauld.Count <= index)
				nauld.Add(new List<StockSeriesPointCoordinates[]>());
			return index;
		}

		/// <summary>
		/// Screen coordinates of the items from rangeMin to rangeMax: the body rectangle (open to
		/// close, ItemWidth wide, or narrower when packing keeps neighbours apart), the high and low
		/// ends of the stick, and whether close is above open. The X up to which the items were
		/// taken is kept in naulj (pass 0) or naulk (pass 1), the first index in naull. Null when
		/// there are no items in the range or no axes.
		/// </summary>
		internal StockSeriesPointCoordinates[] evlxa(double rangeMin, double rangeMax, int width, int marginLeft, int marginRight,
			int pass, double changeStart, int indexInChangeRange, double prevPointOffset)
		{
			AxisX axisX = natkp;
			AxisY axisY = natkq;
			if (axisX == null || axisY == null || naukq < 1)
				return null;

			int first = 0;
			if (0 <= naull && naull < naukq && ItemX(naull) <= rangeMin)
				first = naull;
			while (first < naukq && ItemX(first) < rangeMin)
				first++;
			if (naukq <= first)
				return null;

			List<StockSeriesPointCoordinates> coordinates = new List<StockSeriesPointCoordinates>();
			double lastX = double.MinValue;
			for (int i = first; i < naukq; i++)
			{
				double x = ItemX(i);
				if (rangeMax < x)
					break;
				StockSeriesData data = m_aDataPoints[i];
				float xCoord = axisX.ValueToCoord(x, false);
				float openCoord = axisY.ValueToCoord(data.Open, false);
				float closeCoord = axisY.ValueToCoord(data.Close, false);
				StockSeriesPointCoordinates c = new StockSeriesPointCoordinates();
				c.Index = i;
				c.LastIndex = i;
				c.CloseAboveOpen = data.Open < data.Close;
				c.High = new PointFloat(xCoord, axisY.ValueToCoord(data.High, false));
				c.Low = new PointFloat(xCoord, axisY.ValueToCoord(data.Low, false));
				c.Range = new RectangleRD(xCoord, Math.Min(openCoord, closeCoord), 0f, Math.Max(1f, Math.Abs(openCoord - closeCoord)));
				c.Transaction = data.Transaction;
				c.Volume = data.Volume;
				coordinates.Add(c);
				lastX = x;
			}
			if (coordinates.Count < 1)
				return null;

			// Item width: ItemWidth, and with packing on no wider than the narrowest gap between
			// neighbouring items less one pixel, but at least one pixel.
			float itemWidth = m_iItemWidth;
			if (m_packing != StockSeriesPacking.Off)
			{
				for (int i = 1; i < coordinates.Count; i++)
				{
					float gap = Math.Abs(coordinates[i].High.X - coordinates[i - 1].High.X) - 1f;
					if (gap < itemWidth)
						itemWidth = gap;
				}
				if (itemWidth < 1f)
					itemWidth = 1f;
			}
			StockSeriesPointCoordinates[] result = coordinates.ToArray();
			for (int i = 0; i < result.Length; i++)
			{
				result[i].Range.X = result[i].High.X - itemWidth / 2f;
				result[i].Range.Width = itemWidth;
			}

			naull = first;
			if (pass == 0)
				naulj = lastX;
			else
				naulk = lastX;
			return result;
		}

		/// <summary>
		/// Builds the geometry of a pass from its coordinates: the sticks of rising and falling
		/// items (through the engine), the body colours (highlighted when the series is), and the
		/// per-item bar widths and colours. The coordinates are kept for the bodies and bars.
		/// </summary>
		internal void evlxf(int pass, ref StockSeriesPointCoordinates[] coordinates)
		{
			if (coordinates == null)
				return;
			int count = coordinates.Length;
			bool highlighted = IsHighlighted();
			ColorRD highlight = ChartExtensions.ColorToRD(DefaultColors.SimpleHighlightGradient);
			naulf = highlighted ? m_fillUp.m_color.CalculateGradient(highlight, 50.0) : m_fillUp.m_color;
			naulg = highlighted ? m_fillUp.m_colorGradient.CalculateGradient(highlight, 50.0) : m_fillUp.m_colorGradient;
			naulh = highlighted ? m_fillDown.m_color.CalculateGradient(highlight, 50.0) : m_fillDown.m_color;
			nauli = highlighted ? m_fillDown.m_colorGradient.CalculateGradient(highlight, 50.0) : m_fillDown.m_colorGradient;

			naulp = new float[count];
			nauls = new int[count];
			nault = new int[count];
			naulu = new int[count];
			naulv = new int[count];
			List<PointFloat> up = new List<PointFloat>();
			List<PointFloat> down = new List<PointFloat>();
			for (int i = 0; i < count; i++)
			{
				naulp[i] = coordinates[i].Range.Width;
				nauls[i] = naulf.ToArgb();
				nault[i] = naulg.ToArgb();
				naulu[i] = naulh.ToArgb();
				naulv[i] = nauli.ToArgb();
				List<PointFloat> sticks = coordinates[i].CloseAboveOpen ? up : down;
				sticks.Add(coordinates[i].High);
				sticks.Add(coordinates[i].Low);
			}

			IRenderingEngine rd = m_Chart != null ? m_Chart.m_rd : null;
			DrawData upSticks = null;
			DrawData downSticks = null;
			if (rd != null)
			{
				if (0 < up.Count)
					upSticks = rd.MakeLineDrawData(up.ToArray(), true, m_iStickWidth, LinePattern.Solid, 1, LineAntialias.Normal, m_colorStickUp.ToArgb(), LineJointMitering.Mitered, true, false);
				if (0 < down.Count)
					downSticks = rd.MakeLineDrawData(down.ToArray(), true, m_iStickWidth, LinePattern.Solid, 1, LineAntialias.Normal, m_colorStickDown.ToArgb(), LineJointMitering.Mitered, true, false);
			}

			if (pass == 0)
			{
				int index = evlxh();
				naukx[index].jdtsl();
				nauky[index].jdtsl();
				naukx[index].jdtsm(upSticks);
				nauky[index].jdtsm(downSticks);
				nauld[index].Clear();
				nauld[index].Add(coordinates);
			}
			else
			{
				naula.DisposeAllAndClear();
				naulb.DisposeAllAndClear();
				if (upSticks != null)
					naula.Add(upSticks);
				if (downSticks != null)
					naulb.Add(downSticks);
				naule.Clear();
				naule.Add(coordinates);
			}
		}

		/// <summary>Moves the coordinates by the scroll offset.</summary>
		internal void evlxm(ref StockSeriesPointCoordinates[] coordinates, float offset)
		{
			if (coordinates == null || offset == 0f)
				return;
			for (int i = 0; i < coordinates.Length; i++)
			{
				coordinates[i].Range.X += offset;
				coordinates[i].High.X += offset;
				coordinates[i].Low.X += offset;
			}
		}

		/// <summary>Joins the coordinate lists into one array, moved by the scroll offset; the list is emptied.</summary>
		internal StockSeriesPointCoordinates[] evlxn(List<StockSeriesPointCoordinates[]> lists, float offset)
		{
			if (lists == null || lists.Count < 1)
				return null;
			List<StockSeriesPointCoordinates> all = new List<StockSeriesPointCoordinates>();
			foreach (StockSeriesPointCoordinates[] part in lists)
			{
				if (part != null)
					all.AddRange(part);
			}
			lists.Clear();
			StockSeriesPointCoordinates[] result = all.ToArray();
			evlxm(ref result, offset);
			return result;
		}

		/// <summary>Keeps the built range in step with a scroll: the last built maximum is kept as is, the change start moves with it.</summary>
		internal void evlxl(float offset)
		{
			if (offset != 0f && natkp != null && naulo != double.MinValue)
				naulo = natkp.m_dMinimum;
		}

		/// <summary>
		/// The chart's cursor resolver: the item nearest to the X coordinate, with its stick's top
		/// and bottom.
		/// </summary>
		internal LineSeriesCoordinateSolveResult evlxd(float coordinate, int seriesIndex, int pointIndex = -1)
		{
			LineSeriesCoordinateSolveResult result = new LineSeriesCoordinateSolveResult();
			result.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
			StockSeriesPointCoordinates[] coordinates = null;
			if (0 < nauld.Count && 0 < nauld[0].Count)
				coordinates = nauld[0][0];
			if (coordinates == null || coordinates.Length < 1)
				return result;
			int nearest = 0;
			for (int i = 1; i < coordinates.Length; i++)
			{
				if (Math.Abs(coordinates[i].High.X - coordinate) < Math.Abs(coordinates[nearest].High.X - coordinate))
					nearest = i;
			}
			result.NearestX = coordinates[nearest].High.X;
			result.CoordTop = Math.Min(coordinates[nearest].High.Y, coordinates[nearest].Low.Y);
			result.CoordBottom = Math.Max(coordinates[nearest].High.Y, coordinates[nearest].Low.Y);
			result.MinIndex = coordinates[nearest].Index;
			result.PointCount = 1;
			result.SolveStatus = LineSeriesSolveStatus.OK;
			m_iClosestIndex = coordinates[nearest].Index;
			return result;
		}

		/// <summary>Smallest and largest X of the data; false when there is none.</summary>
		public bool GetXMinMax(out double xMin, out double xMax)
		{
			xMin = 0;
			xMax = 0;
			if (naukq < 1)
				return false;
			xMin = ItemX(0);
			xMax = ItemX(naukq - 1);
			if (xMax < xMin)
			{
				double t = xMin;
				xMin = xMax;
				xMax = t;
			}
			return true;
		}

		/// <summary>Lowest low and highest high of the items from xRangeMin to xRangeMax; false when none.</summary>
		public bool GetMinMaxFromXRange(out double yMin, out double yMax, double xRangeMin, double xRangeMax, bool ignoreZeros)
		{
			yMin = double.MaxValue;
			yMax = double.MinValue;
			bool found = false;
			for (int i = 0; i < naukq; i++)
			{
				double x = ItemX(i);
				if (x < xRangeMin || xRangeMax < x)
					continue;
				StockSeriesData data = m_aDataPoints[i];
				if (ignoreZeros && data.Low == 0 && data.High == 0)
					continue;
				if (data.Low < yMin)
					yMin = data.Low;
				if (yMax < data.High)
					yMax = data.High;
				found = true;
			}
			if (!found)
			{
				yMin = 0;
				yMax = 0;
			}
			return found;
		}

		/// <summary>Drops the items up to xValue (as HighLowSeriesBase does) and rebuilds the geometry.</summary>
		public void DeletePointsBeforeX(double xValue, AxisX axisX, bool invalidate)
		{
			if (naukq < 1 || xValue <= ItemX(0))
				return;
			int keepFrom = 0;
			while (keepFrom < naukq && ItemX(keepFrom) <= xValue)
				keepFrom++;
			StockSeriesData[] kept = new StockSeriesData[naukq - keepFrom];
			Array.Copy(m_aDataPoints, keepFrom, kept, 0, kept.Length);
			m_aDataPoints = kept;
			naukq = kept.Length;
			naull = -1;
			FreeDrawData(false);
			if (invalidate)
				ExecPropertyChanged(this, this, 0x20, "");
		}

		/// <summary>Frees the geometry and coordinates; every pass is rebuilt.</summary>
		internal override void FreeDrawData(bool full = false)
		{
			foreach (gtayy group in naukx)
				group.Dispose();
			foreach (gtayy group in nauky)
				group.Dispose();
			foreach (gtayy group in naukz)
				group.Dispose();
			naukx.Clear();
			nauky.Clear();
			naukz.Clear();
			nauld.Clear();
			naula.DisposeAllAndClear();
			naulb.DisposeAllAndClear();
			naulc.DisposeAllAndClear();
			naule.Clear();
			naucn[0] = true;
			naucn[1] = true;
			naulj = double.MinValue;
			naulk = double.MinValue;
			nauig = double.MinValue;
			naull = -1;
			base.FreeDrawData(full);
		}

		internal override void ExecPropertyChanged(object sender, object origin, uint changes, string membername)
		{
			// Any change of the series rebuilds its geometry on the next frame.
			naucn[0] = true;
			naucn[1] = true;
			base.ExecPropertyChanged(sender, origin, changes, membername);
		}

		#endregion

		#region old data dropped

		/// <summary>
		/// The delegate to use for handlers that receive the OldDataDropped event.
		/// </summary>
		public delegate void OldDataDroppedEventHandler(object sender, OldDataDroppedStockSeriesEventArgs e);

		/// <summary>
		/// Occurs when the X axis's scrolling has dropped old data points (AxisX calls RaiseOldDataDropped).
		/// </summary>
		public event OldDataDroppedEventHandler OldDataDropped;

		internal void RaiseOldDataDropped(double existingMinX, double droppedBeforeX)
		{
			if (OldDataDropped != null)
			{
				OldDataDroppedStockSeriesEventArgs args = new OldDataDroppedStockSeriesEventArgs();
				args.DroppedBeforeX = droppedBeforeX;
				args.ExistingDataPointMinX = existingMinX;
				args.Series = this;
				OldDataDropped(this, args);
			}
		}

		#endregion
	}
}
