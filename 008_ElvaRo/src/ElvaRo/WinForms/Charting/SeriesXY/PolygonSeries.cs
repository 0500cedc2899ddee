using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Design;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.IO;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.RenderingEngine;

#pragma warning disable CS0618 // Type or member is obsolete
#pragma warning disable CS4014
namespace ElvaRo.WinForms.Charting.SeriesXY
{
	/// <summary>
	/// Polygon series
	/// </summary>
	[Serializable]
	[Description("Polygon series. Points must be in clockwise order.")]
	public class PolygonSeries : SeriesBaseXY, DataCursor.IDataCursor<PointDouble2D>, ILegendBoxItem
	{
		#region enumerations
		/// <summary>
		/// triangulation convertion progress indication
		/// </summary>
		[Description("Triangulation conversion progress indication.")]
		public enum ConversionProgress
		{
			/// <summary>
			/// conversion is running
			/// </summary>
			[Description("Conversion is running.")]
			Running = 0,
			/// <summary>
			/// conversion is done
			/// </summary>
			[Description("Conversion is done.")]
			Done = 1
		}
		#endregion
		#region fields

		internal bool m_bAntialias;
		internal Titles.PolygonSeriesTitle m_title;
		internal PointDouble2D[] m_aPoints = new PointDouble2D[0];
		internal Fill m_fill;
		internal LineStyle m_lineStyle;
		internal bool m_bBehind;
		internal bool m_bBorderVisible = true;
		internal bool m_intersectionsAllowed;

		[NonSerialized]
		internal LineSeriesStat nauck;
		
		internal Color m_colorSimpleHighlightUI;

		[NonSerialized]
		internal ColorRD naudu = ColorRD.FromArgb(128, ColorRD.White);
		[NonSerialized]
		internal DrawData naudc = null;
		[NonSerialized]
		internal PointDouble2D[] naujq;
		/// <summary>
		/// triangles converted from polygon
		/// </summary>
		[NonSerialized]
		internal DrawData naujs = null;
		/// <summary>
		/// border
		/// </summary>
		[NonSerialized]
		internal DrawData nauju = null;
		[NonSerialized]
		internal DrawData naujw = null;

		[NonSerialized]
		internal DrawData nauhk;

		[NonSerialized]
		internal List<global::gtayy> naujr = new List<global::gtayy>();
		[NonSerialized]
		internal List<global::gtayy> naujt = new List<global::gtayy>();
		[NonSerialized]
		internal List<global::gtayy> naujv = new List<global::gtayy>();

		[NonSerialized]
		internal RectangleRD naujy;
		[NonSerialized]
		internal List<RectangleRD> naujx = new List<RectangleRD>();

		[NonSerialized]
		internal int natwq = 0;

		internal bool m_bPointsCreatedByDesignerRandomizer;

		[NonSerialized]
		internal bool naujz = true;

		[NonSerialized]
		internal RenderingDefinitions.PointFloat nauka;
		[NonSerialized]
		private bool m_bTriangulationPending = true;

		[NonSerialized]
		internal RenderingDefinitions.PointFloat[] naukb;

		[NonSerialized]
		internal RenderingDefinitions.PointFloat[] naukc;

		[NonSerialized]
		private static float s_fClockwiseTolerance = 1e-09f;
		#endregion
		#region public properties

		/// <summary>
		/// Antialias area.
		/// </summary>
		[Description("Antialias area draw.")]
		public bool Antialias
		{
			get { return m_bAntialias; }
			set
			{
				m_bAntialias = value;
				ExecPropertyChanged(this, this, 0x20, "");
			}
		}

		/// <summary>
		/// Title object.
		/// </summary>
		[Description("Series title.")]
		public Titles.PolygonSeriesTitle Title
		{
			set
			{
				SetTitle(value);
				ExecPropertyChanged(this, this, 0, "");
			}
			get { return m_title; }
		}

		/// <summary>
		/// Fill.
		/// </summary>
		[Description("Polygon fill.")]
		public Fill Fill
		{
			get { return m_fill; }
			set
			{
				SetFill(value);
				ExecPropertyChanged(this, this, 0x20, "");
			}
		}

		/// <summary>
		/// Line attributes.
		/// </summary>
		[Description("Border style.")]
		public LineStyle Border
		{
			get { return m_lineStyle; }
			set
			{
				SetBorder(value);
				ExecPropertyChanged(this, this, 0x20, "");
			}
		}

		/// <summary>
		/// Show border.
		/// </summary>
		[Description("Show border.")]
		public bool BorderVisible
		{
			get { return m_bBorderVisible; }
			set
			{
				m_bBorderVisible = value;
				ExecPropertyChanged(this, this, 0x20, "");
			}
		}

		/// <summary>
		/// Series points.
		/// </summary>
		[Description("Series points.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public PointDouble2D[] Points
		{
			get { return m_aPoints; }
			set
			{
				SetPoints(value);
				ExecPropertyChanged(this, this, 0x20, "");
			}
		}

		/// <summary>
		/// Simple highlight color when user interactive device is over.
		/// </summary>
		[Description("Simple highlight color when user interactive device is over.")]
		public Color SimpleHighlightColor
		{
			get
			{
				return m_colorSimpleHighlightUI;
			}
			set
			{
				SetSimpleHighlightColor(value);
				ExecPropertyChanged(this, this, 0x20, "");
			}
		}

		/// <summary>
		/// Draw behind series.
		/// </summary>
		[Description("Draw behind series.")]
		public bool Behind
		{
			get
			{
				return m_bBehind;
			}
			set
			{
				m_bBehind = value;
				ExecPropertyChanged(this, this, 0, "");
			}
		}

		/// <summary>
		/// Statistical values compute from the series points
		/// </summary>
		[Description("Statistics of the line series.")]
		public LineSeriesStat Statistics
		{ get { return nauck; } }
		/// <summary>
		/// Used to create TriangleD structs from PointF list without calculating intersections and creating new Points if allowed.
		/// </summary>
		[Description("Intersections of polygon lines is allowed.")]
		public bool IntersectionsAllowed
		{
			get { return m_intersectionsAllowed; }
			set
			{
				m_intersectionsAllowed = value;
				ExecPropertyChanged(this, this, 0x20, "");
			}
		}
		/// <summary>
		/// Enable Tracking cursor from UI.
		/// </summary>
		[Description("Cursor tracking enabled.")]
		public bool CursorTrackEnabled
		{
			get
			{
				return m_bEnableCursorTracking;
			}
			set
			{
				m_bEnableCursorTracking = value;
				ExecPropertyChanged(this, this, 0, "");
			}
		}

		#endregion

		#region public methods

		/// <summary>
		/// Constructor
		/// </summary>
		public PolygonSeries()
		{
			Construct();
		}

		internal override void ImplDispose(ChartNode parentNode)
		{
			Views.ViewXY.ViewXY view = m_Parent as Views.ViewXY.ViewXY;
			if (m_bDisposeCompleted && view != null)
			{
				if (view.m_listPolygonSeries != null)
				{
					view.m_listPolygonSeries.Remove((PolygonSeries)parentNode);
				}
			}
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="owner">Owner object.</param>
		/// <param name="axisX">X axis.</param>
		/// <param name="axisY">Y axis.</param>
		public PolygonSeries(Views.ViewXY.ViewXY owner, Axes.AxisX axisX, Axes.AxisY axisY)
			:
			base(owner)
		{
			this.natkq = axisY; this.natkp = axisX;

			AssignHighlightingToProperAxis(owner);
			Construct();
		}

		#endregion

		#region protected methods

		/// <summary>
		/// Constructor.
		/// </summary>
		protected override void Construct()
		{
			base.Construct();

			CreateFill();
			CreateBorder();
			CreateTitle();
			nauck.StatDataValid = false;
			SetSimpleHighlightColor(ChartExtensions.ToColor(naudu));
		}

		private void SetSimpleHighlightColor(Color value)
		{
			m_colorSimpleHighlightUI = value;
			naudu = ChartExtensions.ColorToRD(m_colorSimpleHighlightUI);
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
				if (m_fill != null)
				{
					m_fill.Dispose();
				}
				if (m_lineStyle != null)
				{
					m_lineStyle.Dispose();
				}
			}

			m_bTriangulationPending = true;
			m_title = null;
			m_fill = null;
			m_lineStyle = null;
			m_aPoints = null;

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
			m_title = new PolygonSeriesTitle(this);
			m_title.m_shadow.ChangeParentChartNode(m_title);
			m_title.m_bLimitInsideGraphMargins = true;
		}

		/// <summary>
		/// Create fill.
		/// </summary>
		private void CreateFill()
		{
			if (m_fill != null)
			{
				m_fill.Dispose();
			}
			m_fill = new Fill(this);
		}

		/// <summary>
		/// Create border line style.
		/// </summary>
		private void CreateBorder()
		{
			if (m_lineStyle != null)
			{
				m_lineStyle.Dispose();
			}
			m_lineStyle = new LineStyle(this);
			ChartTools.AssignColor(ref m_lineStyle.natja, ColorRD.Black, ref m_lineStyle.m_colorUI);
			m_lineStyle.m_dWidth = 2.0;
			m_lineStyle.m_enumAntiAliasing = LineAntialias.Normal;
		}

		#endregion

		#region implementation of ILegendBoxItem

		internal override bool GetSeriesName(out string title)
		{
			title = m_title.m_strTitleText;
			return m_bShowInLegendBox;
		}

		internal override ColorRD GetToneColor()
		{
			return m_title.m_color;
		}

		#endregion

		#region match

		/// <summary>
		/// Assign title, changing owner, if necessary.
		/// </summary>
		/// <param name="title"><see cref="PolygonSeriesTitle"/> object.</param>
		private void SetTitle(PolygonSeriesTitle title)
		{
			// The old subobject is disposed only when it is replaced by a different instance; a
			// null value creates a new default only when m_bReferenceValidOpenForUse is set.
			if (m_title != null && m_title != title)
			{ m_title.Dispose(); } m_title = title;
			if (m_title != null)
			{
				m_title.ChangeParentChartNode(this);
			}
			else if (m_bReferenceValidOpenForUse)
			{
				CreateTitle();
			}
		}

		/// <summary>
		/// Set fill.
		/// </summary>
		/// <param name="value">
		/// <see cref="Fill"/> object.
		/// </param>
		private void SetFill(Fill value)
		{
			if (m_fill != null && m_fill != value)
			{ m_fill.Dispose(); } m_fill = value;
			if (m_fill != null)
			{
				m_fill.ChangeParentChartNode(this);
			}
			else if (m_bReferenceValidOpenForUse)
			{
				CreateFill();
			}
		}

		/// <summary>
		/// Assign Line style, changing owner, if necessary.
		/// </summary>
		/// <param name="value">
		/// <see cref="LineStyle"/> object.
		/// </param>
		private void SetBorder(LineStyle value)
		{
			if (m_lineStyle != null && m_lineStyle != value)
			{ m_lineStyle.Dispose(); } m_lineStyle = value;
			if (m_lineStyle != null)
			{
				m_lineStyle.ChangeParentChartNode(this);
			}
			else if (m_bReferenceValidOpenForUse)
			{
				CreateBorder();
			}
		}

		/// <summary>
		/// Assign points, changing owner, if necessary.
		/// </summary>
		/// <param name="points">Points list.</param>
		private void SetPoints(PointDouble2D[] points)
		{
			int n = (points != null) ? points.Length : 0;

			// The lock keeps the draw pass from seeing a new array paired with an old count.
			lock (m_lockPointsChanged)
			{
				m_aPoints = points;
				m_bTriangulationPending = true;

				natwq = n;
				m_bPointsCreatedByDesignerRandomizer = false;
				nauck.PointCount = natwq;
			}
		}
		#endregion
		#region draw

		/// <summary>
		/// Draw.
		/// </summary>
		/// <param name="nGraphLeftPx">Left graph boundary.</param>
		/// <param name="nGraphTopPx">Top graph boundary.</param>
		/// <param name="dVisibleCrossingMinX">the minimum x value of data if some of data lies within the visible area.</param>
		/// <param name="dVisibleCrossingMaxX">the maximum x value of data if some of data lies within the visible area.</param>
		/// <param name="nPanelIndex">the index of the drawing panel.</param>
		/// <param name="graphMarginsRectF">Rectangle within panel without margins.</param>
		internal void oswrq(float nGraphLeftPx, float nGraphTopPx,
			double dVisibleCrossingMinX, double dVisibleCrossingMaxX,
			int nPanelIndex,
			RectangleRD graphMarginsRectF)
		{
			// Nothing is drawn without both axes, a view, at least one point, or visibility.
			if (natkq == null || natkp == null || m_Chart.m_viewXY == null || natwq < 1 || !m_bVisible || m_Chart == null) { return; }
			double StackYMin = natkq.m_dMinimum, StackYMax = natkq.m_dMaximum;

			lock (m_lockPointsChanged)
			{
				//STAT

				nauck.StatDataValid = false;

				double x, y;
				double XMin = double.MaxValue;
				double XMax = double.MinValue;
				double YMin = double.MaxValue;
				double YMax = double.MinValue;

				int n = natwq;
				nauck.PointCount = n;

				for (int i = 0; i < n; i++)
				{
					x = m_aPoints[i].m_X;
					y = m_aPoints[i].m_Y;
					if (y < YMin) { YMin = y; }
					if (YMax < y) { YMax = y; }
					if (x < XMin) { XMin = x; }
					if (XMax < x) { XMax = x; }
				}
				nauck.XMin = XMin;
				nauck.XMax = XMax;
				nauck.VisibleYMax = YMax;
				nauck.VisibleYMin = YMin;
				nauck.VisibleXMin = XMin;
				nauck.VisibleXMax = XMax;
				nauck.StatDataValid = true;

				naujz = false;
				// With stacked Y segments, a series whose bounds miss the visible X range or its
				// own Y segment is not built this pass.
				if (m_bLimitYToStackSegment)
				{
					if (XMax < dVisibleCrossingMinX || dVisibleCrossingMaxX < XMin || YMax < StackYMin || StackYMax < YMin) { return; }
				}

				this.naujz = true;

				PointDouble2D[] points;
				// The outline is closed by copying the first point to the end when the first and
				// last points differ; an already closed point list is used without copying.
				if (m_aPoints[0].m_X != m_aPoints[n - 1].m_X ||
					 m_aPoints[0].m_Y != m_aPoints[n - 1].m_Y)
				{
					points = new PointDouble2D[n + 1];
					Array.Copy(m_aPoints, points, n);
					points[n].m_X = m_aPoints[0].m_X;
					points[n].m_Y = m_aPoints[0].m_Y;
				}
				else { points = m_aPoints; }

				m_Chart.m_viewXY.LocationToValueCoord(nPanelIndex, points, 
					nGraphLeftPx, nGraphTopPx, dVisibleCrossingMinX, dVisibleCrossingMaxX, 
					natkp, natkq, ref naukc);

				// The layer index is shared by the fill, border and bounds lists of panel 0, so
				// all of them must be read and written at the same index.
				int idrc = oswsa();

				if (m_bBorderVisible)
				{
					int borderARGB = m_lineStyle.natja.ToArgb();

					// The highlighted border color is a 50 percent blend of the normal color
					// toward the highlight color.
					if (m_mouseHighlight != Highlight.Off && m_eInteraction != 0)
					{
						// change color on highlight
						if (m_mouseHighlight == Highlight.Simple)
						{ borderARGB = m_lineStyle.natja.CalculateGradient(ChartExtensions.ColorToRD(DefaultColors.SimpleHighlightGradient), 50.0).ToArgb(); }
						else
						{ m_Chart.lmtcq++; borderARGB = m_lineStyle.natja.CalculateGradient(m_Chart.lmtby, 50.0).ToArgb(); }
					}
					if (nPanelIndex == 0)
					{
						global::ElvaRo.RenderingEngine.DrawData borderLine = m_Chart.m_rd.MakeLineDrawData(naukc, false,
							(float)m_lineStyle.m_dWidth,
							ChartExtensions.ToLineDash(m_lineStyle.m_enumPattern),
							m_lineStyle.m_iPatternScale,
							(ElvaRo.RenderingDefinitions.LineAntialias)m_lineStyle.m_enumAntiAliasing,
							borderARGB,
							m_lineStyle.natjn,
							true,
							false, false);
						naujt[idrc].jdtsm(borderLine);

						
						// A second one-pixel solid copy of the border is kept next to the styled
						// one in its own list.
						borderLine = m_Chart.m_rd.MakeLineDrawData(naukc, false,
							1f,
							ElvaRo.RenderingDefinitions.LinePattern.Solid,
							m_lineStyle.m_iPatternScale,
							(ElvaRo.RenderingDefinitions.LineAntialias)m_lineStyle.m_enumAntiAliasing,
							borderARGB, 
							m_lineStyle.natjn,
							true,
							false, false);
						naujv[idrc].jdtsm(borderLine);
					}
					else
					{
						nauju = m_Chart.m_rd.MakeLineDrawData(naukc, false,
							(float)m_lineStyle.m_dWidth,
							ChartExtensions.ToLineDash(m_lineStyle.m_enumPattern),
							m_lineStyle.m_iPatternScale,
							(ElvaRo.RenderingDefinitions.LineAntialias)m_lineStyle.m_enumAntiAliasing, borderARGB, m_lineStyle.natjn, true, false, false);

						naujw = m_Chart.m_rd.MakeLineDrawData(naukc, false,
							1f,
							ElvaRo.RenderingDefinitions.LinePattern.Solid,
							m_lineStyle.m_iPatternScale,
							(ElvaRo.RenderingDefinitions.LineAntialias)m_lineStyle.m_enumAntiAliasing,
							borderARGB, m_lineStyle.natjn,
							true, false, false);
					}
				}

				// The two data corners are turned into pixels to give a bounding box for quick hit
				// testing; Min and Abs cover axes that are reversed.
				PointDouble2D[] polyPointsDbl = new PointDouble2D[]{ new PointDouble2D(XMin, YMin),
					new PointDouble2D(XMax, YMax)};
				RenderingDefinitions.PointFloat[] polyPointsF = null;
				m_Chart.m_viewXY.LocationToValueCoord(nPanelIndex, polyPointsDbl,
					nGraphLeftPx, nGraphTopPx, dVisibleCrossingMinX, dVisibleCrossingMaxX, natkp, natkq, ref polyPointsF);

				if (nPanelIndex == 0)
				{
					RectangleRD rc = new RectangleRD(Math.Min(polyPointsF[0].X, polyPointsF[1].X), Math.Min(polyPointsF[0].Y, polyPointsF[1].Y),
						Math.Abs(polyPointsF[1].X - polyPointsF[0].X), Math.Abs(polyPointsF[1].Y - polyPointsF[0].Y));
					// The box is limited to the graph area so that points outside the margins do
					// not count as hits.
					rc.Intersect(graphMarginsRectF);
					naujx[idrc] = rc;
				}
				else
				{ naujy = new RectangleRD(Math.Min(polyPointsF[0].X, polyPointsF[1].X), Math.Min(polyPointsF[0].Y, polyPointsF[1].Y),
						Math.Abs(polyPointsF[1].X - polyPointsF[0].X), Math.Abs(polyPointsF[1].Y - polyPointsF[0].Y));
					naujy.Intersect(graphMarginsRectF);
				}

				//---
				m_Chart.m_viewXY.LocationToValueCoord(nPanelIndex, m_aPoints,
					nGraphLeftPx, nGraphTopPx, dVisibleCrossingMinX, dVisibleCrossingMaxX,
					natkp, natkq, ref naukb);
				// Duplicates are removed before triangulation because a zero-length edge turns the
				// ear test degenerate.
				RemoveDuplicatePoints(ref naukb);

				// The centroid is worked out only when the title is placed at the center of
				// gravity; the ring is closed first because the helper expects a closed
				// outline.
				if (naukb != null && naukb.Length > 0 && m_title.m_enumHorizAlign == PolygonTitleAlignmentHorizontal.CenterOfGravity)
				{
					// calculate centroid only if needed.
					RenderingDefinitions.PointFloat[] pointsF = new RenderingDefinitions.PointFloat[naukb.Length + 1];
					Array.Copy(naukb, pointsF, naukb.Length);
					pointsF[naukb.Length] = pointsF[0];
					RenderingDefinitions.PointFloat center = ChartTools.CalcPolygonCenterOfGravity(pointsF);
					nauka = new RenderingDefinitions.PointFloat(center.X, center.Y);
				}
				TriangulatePolygon();

				if (naukb != null && naukb.Length > 0)
				{
					if (nPanelIndex == 0)
					{
						DrawData tempJ = null;
						// Triangle winding is flipped when exactly one axis is reversed, which is
						// why the XOR is used.
						m_Chart.m_rd.MakeTriangleDrawData(ref tempJ, naukb, ColorRD.White, (natkq.m_bReversed ^ natkp.m_bReversed));
						naujr[idrc].jdtsm(tempJ);
						return;
					}
					else
					{
						m_Chart.m_rd.MakeTriangleDrawData(ref naujs, naukb, ColorRD.White, (natkq.m_bReversed ^ natkp.m_bReversed));
						return;
					}
				}
				else
				{
					// With no triangles, this layer's stored fill and border items are cleared so
					// that an old shape is not drawn.
					if (nPanelIndex == 0)
					{
						if (naujr != null) { naujr[idrc].jdtsl(); }
						if (naujt != null) { naujt[idrc].jdtsl(); }
						if (naujv != null) { naujv[idrc].jdtsl(); }
					}
					else
					{
						if (naujs != null)
						{ global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref naujs); }
						if (nauju != null)
						{ global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref nauju); }
						if (naujw != null)
						{ global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref naujw); }
					}
				}

				naujz = false;
			}
		}

		#endregion

		#region public methods

		/// <summary>
		/// Get minimum and maximum Y values of the points within the given X range.
		/// </summary>
		/// <param name="yMin">Minimum Y value.</param>
		/// <param name="yMax">Maximum Y value.</param>
		/// <param name="xMin">Start of the X range.</param>
		/// <param name="xMax">End of the X range.</param>
		/// <param name="ignoreZeros">Skip points whose Y value is zero.</param>
		internal bool oswrr(out double yMin, out double yMax, double xMin, double xMax, bool ignoreZeros)
		{
			// With no point in the X range, yMin stays at double.MaxValue and yMax at
			// double.MinValue, yet true is still returned; callers must check for this.
			int n = m_aPoints.Length;
			yMin = double.MaxValue;
			yMax = double.MinValue;

			for (int i = 0; i < n; i++)
			{
				if (xMin <= m_aPoints[i].m_X && m_aPoints[i].m_X <= xMax)
				{
					if (!ignoreZeros || m_aPoints[i].m_Y != 0.0)
					{
						if (m_aPoints[i].m_Y < yMin) { yMin = m_aPoints[i].m_Y; }
						if (yMax < m_aPoints[i].m_Y) { yMax = m_aPoints[i].m_Y; }
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Get minimum and maximum value limits of the object
		/// </summary>
		/// <param name="xMin">Minimum value on the X-axis.</param>
		/// <param name="xMax">Maximum value on the X-axis.</param>
		/// <param name="yMin">Minimum value on the Y-axis.</param>
		/// <param name="yMax">Maximum value on the Y-axis.</param>
		public bool GetMinMaxValues(out double xMin, out double xMax, out double yMin, out double yMax)
		{
			xMin = xMax = yMin = yMax = 0.0;

			int n = m_aPoints.Length;
			// For an empty series all four outputs are zero and the result is false.
			if (n < 1) { return false; }

			xMin = double.MaxValue;
			xMax = double.MinValue;
			yMin = double.MaxValue;
			yMax = double.MinValue;

			for (int i = 0; i < n; i++)
			{
				if (m_aPoints[i].m_X < xMin) { xMin = m_aPoints[i].m_X; }
				if (m_aPoints[i].m_X > xMax) { xMax = m_aPoints[i].m_X; }
				if (m_aPoints[i].m_Y < yMin) { yMin = m_aPoints[i].m_Y; }
				if (m_aPoints[i].m_Y > yMax) { yMax = m_aPoints[i].m_Y; }
			}
			return true;
		}

		public override void Clear()
		{
			lock (m_lockPointsChanged)
			{
				m_aPoints = new PointDouble2D[0];
				natwq = 0;
			}
			FreeDrawData(false);
		}

		private void FreePanelDrawData(int panelIndex)
		{
			if (panelIndex == 0)
			{
				ExtensionsClass.DisposeAllAndClear(naujt);
				ExtensionsClass.DisposeAllAndClear(naujv);
				ExtensionsClass.DisposeAllAndClear(naujr);
				naujx.Clear();
			}
			else
			{
				global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref nauju);
				global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref naujw);
				global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref naujs);
				naujy = RectangleRD.Empty;
			}

			if (m_fill != null) { m_fill.DisposeBrushes(); }
		}

		/// <summary>
		/// free saved drawdata
		/// </summary>
		/// <param name="updateOnly">do not dispose drawdata, only set null to variables</param>
		internal override void FreeDrawData(bool updateOnly = false)
		{
			base.FreeDrawData(updateOnly);
			if (m_title != null)
			{ m_title.FreeDrawData(); }

			FreePanelDrawData(0); FreePanelDrawData(1);

			if (m_fill != null) { m_fill.DisposeBrushes(); }
		}

		internal override void whdfa()
		{ base.whdfa(); global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref naudc); global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref nauhk); }

		/// <summary>
		/// Generate new render item for bitmap style fill pattern.
		/// </summary>
		internal void oswrt()
		{
			if (0 <= m_fill.m_bitmapFill.m_iImageSurfaceIx)
			{ ChartExtensions.ReleaseRendererObject(m_Chart, ref m_fill.m_bitmapFill.m_iImageSurfaceIx); }
		}

		#endregion

		#region events

		/// <summary>
		/// Intercepts child object property changed event and sets the 
		/// owner object's dirty flag.
		/// </summary>
		/// <param name="sender">Object sending the event.</param>
		/// <param name="whatObject">Object which has changed.</param>
		/// <param name="eInvalidateFlags">Level of changes.</param>
		/// <param name="sPropertyName">Name of the changed property, if available.</param>
		[Description("Child object property has changed.")]
		internal override void ExecPropertyChanged(object sender, object whatObject, uint eInvalidateFlags, string sPropertyName)
		{
			if (whatObject == m_lineStyle)
			{
				// Border and title changes also invalidate the data, because both are drawn from
				// cached render items.
				eInvalidateFlags |= 0x20 /*invalidateData*/;
			}
			if (sender == m_title)
			{
				eInvalidateFlags |= 0x20 /*invalidateData*/;
			}
			base.ExecPropertyChanged(this, whatObject, eInvalidateFlags, sPropertyName);
		}
		#endregion
		#region owner
		/// <summary>
		/// Set subnode owners.
		/// </summary>
		/// <param name="owner">ISubnodeOwner interface.</param>
		[Description("Set subnode owners.")]
		internal override bool ChangeParentChartNode(IChartNodeInt owner)
		{
			bool bSubnodeReplaced = base.ChangeParentChartNode(owner);

			if (m_title == null) { Construct(); bSubnodeReplaced = true; }
			else { bSubnodeReplaced |= m_title.ChangeParentChartNode(this); }
			if (m_fill != null) { bSubnodeReplaced |= m_fill.ChangeParentChartNode(this); }
			if (m_lineStyle != null) { bSubnodeReplaced |= m_lineStyle.ChangeParentChartNode(this); }

			return bSubnodeReplaced;
		}
		#endregion

		public override void InvalidateData()
		{
			m_bTriangulationPending = true;
			ExecPropertyChanged(this, this, 0x20, "");
		}

		#region mousehighlight events
		internal override bool ProcessUserInteraction(UserInteractiveDeviceEventArgs e, UserInteractiveDeviceEventType userEventType, ElvaRo.Common.InternalEnums.PositionOverStatus getClosest,
			bool mouseIsOverSeries, bool optimiseDimming, bool onlyIfDrawing)
		{
			bool bRet = base.ProcessUserInteraction(e, userEventType, getClosest, mouseIsOverSeries, optimiseDimming, onlyIfDrawing);
			// Cached draw data depends on the highlight state, so it is rebuilt when that state
			// changes.
			if (m_eInteractionPrev != m_eInteraction) { FreeDrawData(false); }
			return bRet;
		}

		/// <summary>
		/// Test whether point X or Y coordinate is over element.
		/// </summary>
		/// <param name="x">X coordinate.</param>
		/// <param name="y">Y coordinate.</param>
		/// <param name="useDIP">indicates whether DIP values should be used</param>
		/// <returns>Whether point is over element.</returns>
		public override bool IsPositionOver(int x, int y, bool useDIP = false)
		{
			if (m_Chart == null || m_Chart.m_rd == null) { return false; }
			if (useDIP)
			{
				UserInteractiveObject.DipToPixels(ref x, ref y);
			}

			bool doOriginalChecking;

			if (m_bLimitYToStackSegment && natkq != null)
			{
				float top, height;
				natkq.GetGraphSegmentTopAndHeight(out top, out height);
				// With stacked segments, positions outside this series' Y segment never count as
				// hits.
				if (y < top || top + height < y) { return false; }
			}
			doOriginalChecking = true;

			// The whole-shape bounds are checked only when no stored panel-0 layer box already
			// contains the point.
			if (naujx != null)
			{
				foreach (RectangleRD bb in naujx)
				{
					if (bb.X <= x && x <= bb.Right &&
						bb.Y <= y && y <= bb.Bottom)
					{
						doOriginalChecking = false;
						break;
					}
				}
			}

			// bounds checking
			if (doOriginalChecking)
			{
				if (x < naujy.Left || naujy.Right < x ||
					y < naujy.Top || naujy.Bottom < y) { return false; }
			}

			foreach (gtayy bbt in naujr)
			{
				if (bbt.jdtsp(x, y, m_Chart.m_rd))
				{
					return true;
				}
			}

			if (m_Chart.m_rd.IsMouseOverDrawData(naujs, x, y))
			{
				return true;
			}
			foreach (gtayy bbt in naujt)
			{
				if (bbt.jdtsp(x, y, m_Chart.m_rd))
				{
					return true;
				}
			}
			if (m_Chart.m_rd.IsMouseOverDrawData(nauju, x, y))
			{
				return true;
			}
			return false;
		}

		#endregion
		#region serialization
		/// <summary>
		/// Load points from CSV format.
		/// </summary>
		/// <param name="file">Full path to file to load.</param>
		/// <param name="separator">Data separator.</param>
		/// <returns>Function successful.</returns>
		public override bool LoadFromCSV(string file, SeparatorCSV separator)
		{
			if (!ChartTools.FileExists(file))
			{
				return false;
			}

			char sep, decSep;
			ChartTools.SeparatorCSV_GetValuesForSeries(separator, out sep, out decSep);

			List<PointDouble2D> loadedPoints = new List<PointDouble2D>();
			ChartTools.CsvLineReader parseLine = line =>
			{
				string[] parts = line.Split(new char[] { sep });
				// Only lines with exactly two fields are accepted; any other line counts as a
				// parse failure for that line.
				if (parts.Length != 2) { return false; }

				PointDouble2D p = default(PointDouble2D);
				p.m_X = SafeParse(parts[0]);
				p.m_Y = SafeParse(parts[1]);
				loadedPoints.Add(p);
				return true;
			};

			if (ChartTools.ReadCsvFile(file, separator, parseLine).Item1)
			{
				// The setter is used so the triangulation and statistics reset take place.
				Points = loadedPoints.ToArray();
				return true;
			}
			return false;
		}

		/// <summary>
		/// Save structure to CSV format.
		/// </summary>
		/// <param name="file">Full path to file to save.</param>
		/// <param name="separator">Data separator.</param>
		/// <returns>Function successful.</returns>
		public override bool SaveToCSV(string file, SeparatorCSV separator)
		{
			bool bAllOK = false;
			ChartTools.DeleteFile(file);
			using (StreamWriter sw = File.CreateText(file))
			{
				if (m_aPoints != null)
				{
					char sep, decSep;
					ChartTools.SeparatorCSV_GetValuesForSeries(separator, out sep, out decSep);

					// The header line ends with a separator, while data lines do not.
					sw.WriteLine("X" + sep.ToString() + "Y" + sep.ToString());
					{
						int nPts = m_aPoints.Length;
						for (int i = 0; i < nPts; i++)
						{
							PointDouble2D p = m_aPoints[i];
							string buf = string.Format("{0}" + sep.ToString() + "{1}",
								ChartTools.DoubleValueToLineCSV(p.m_X, decSep), ChartTools.DoubleValueToLineCSV(p.m_Y, decSep));
							sw.WriteLine(buf);
						}
					}
				}
				bAllOK = true;
			}

			return bAllOK;
		}
		#endregion
		#region polygon vertex coordinates

		private void TriangulatePolygon()
		{
			// Triangulation runs only after points or data were invalidated; once it has run,
			// naukb holds triangle corners three at a time and not polygon corners.
			if (!m_bTriangulationPending)
			{ return; }
			if (naukb == null)
			{ return; }

			List<RenderingDefinitions.PointFloat> tris1 = new List<RenderingDefinitions.PointFloat>();
			bool reversed1 = false;

			oswry(naukb, tris1, out reversed1, m_intersectionsAllowed);

			// naukb now holds triangle vertices; the data cursor tests the mouse against these
			// triangles and not against the outline.
			naukb = tris1.ToArray();
		}

		/// <summary>
		/// Deletes consecutive points that are exactly the same.
		/// </summary>
		private void RemoveDuplicatePoints(ref RenderingDefinitions.PointFloat[] polygon)
		{
			if (polygon == null) { return; }

			int tPts = polygon.Length;
			// Fewer than three points cannot form a polygon, so they are left as they are.
			if (tPts < 3) { return; }

			RenderingDefinitions.PointFloat[] tm = new RenderingDefinitions.PointFloat[tPts]; tm[0] = polygon[0];
			int pm = 0;
			for (int i = 1; i < tPts; i++)
			{
				// Only neighbouring repeats are dropped; for A, A, B, A the result is A, B, A,
				// because the last point is compared only with B.
				if (tm[pm].X != polygon[i].X || tm[pm].Y != polygon[i].Y)
				{
					pm++; tm[pm] = polygon[i];
				}
			}
			// No point was dropped, so the input array is kept and nothing is allocated.
			if (pm == tm.Length - 1) { return; }

			Array.Resize(ref tm, pm + 1);
			polygon = tm;
		}

		#region triangulation combination

		/// <summary>
		/// Calculates whether a point belongs triangle.
		/// </summary>
		static private bool IsPointInTriangle(double Ax, double Ay, double Bx, double By, double Cx, double Cy, double Px, double Py)
		{
			double aCB_x = Cx - Bx;
			double aCB_y = Cy - By;
			double bAC_x = Ax - Cx;
			double bAC_y = Ay - Cy;
			double cBA_x = Bx - Ax;
			double cBA_y = By - Ay;

			double aPA_x = Px - Ax;
			double aPA_y = Py - Ay;
			double aPB_x = Px - Bx;
			double aPB_y = Py - By;
			double aPC_x = Px - Cx;
			double aPC_y = Py - Cy;

			// Each value is the cross product of one edge with the vector from that edge to P; the
			// point counts as inside, edges included, only when all three are non-negative.
			double a1 = aCB_x * aPB_y - aCB_y * aPB_x;
			double c1 = cBA_x * aPA_y - cBA_y * aPA_x;
			double b1 = bAC_x * aPC_y - bAC_y * aPC_x;
			return a1 >= 0.0 && b1 >= 0.0 && c1 >= 0.0;
		}

		/// <summary>
		/// Calculate whether the indexed point is within a triangle.
		/// </summary>
		/// <param name="FromIndex">Reference to'from' vertex coordinates in 'PointsP'.</param>
		/// <param name="ToIndex">Reference to'to' vertex coordinates in 'PointsP'.</param>
		/// <param name="PointIndex">New vertex.</param>
		/// <param name="PolygonPointCount">Number of remaining polygon vertices.</param>
		static private bool IsEar(RenderingDefinitions.PointFloat[] PointsP, int FromIndex, int ToIndex, int PointIndex, int PolygonPointCount, int[] triangleIndicesP)
		{
			// A is the first vertex
			// B is the second vertex
			// C is the newclockwise vertex

			float Ax = PointsP[triangleIndicesP[FromIndex]].X, Ay = PointsP[triangleIndicesP[FromIndex]].Y;
			float Bx = PointsP[triangleIndicesP[ToIndex]].X, By = PointsP[triangleIndicesP[ToIndex]].Y;
			float Cx = PointsP[triangleIndicesP[PointIndex]].X, Cy = PointsP[triangleIndicesP[PointIndex]].Y;

			// The cross product of AB and AC must be at least the tolerance, so collinear or
			// opposite-turning corners are never cut as ears; with A(0,0), B(1,0), C(0,1) it is
			// 1*1 - 0*0 = 1, which passes.
			if (s_fClockwiseTolerance > (Bx - Ax) * (Cy - Ay) - (By - Ay) * (Cx - Ax))
			{ return false; }
			// Clockwise check passed, now: no other vertex may lie within the triangle A B C

			for (int i = 0; i < PolygonPointCount; i++)
			{
				float Px = PointsP[triangleIndicesP[i]].X, Py = PointsP[triangleIndicesP[i]].Y;
				// Points lying exactly on a triangle corner are skipped, because closed rings and
				// split subpolygons repeat vertices that would otherwise always block the ear.
				if (Px != Ax || Py != Ay)
				{
					if (Px != Bx || Py != By)
					{
						if (Px != Cx || Py != Cy)
						{
							if (IsPointInTriangle(Ax, Ay, Bx, By, Cx, Cy, Px, Py))
							{ return false; }
						}
						else { continue; }
					}
					else { continue; }
				}
				else { continue; }
			}
			return true;
		}

		/// <summary>
		/// Converts polygon to triangles, each of which declared by three consecutive points of the output list.
		/// </summary>
		/// <param name="polygon">
		/// Input polygon points. Each of the elements indicates a vertex coordinates.
		/// </param>
		/// <param name="trianglesP">
		/// Output. array of triangles of input polygon.
		/// Length of array must be divisible by 3. Unit triangle vertex points declared to indexes 0, 1, and 2.
		/// </param>
		/// <param name="intersectionsAllowed">Used to create TriangleD structs from PointF list without calculating intersections and creating new Points if allowed.</param>
		/// <returns>Triangulation success.</returns>
		static internal bool oswry(RenderingDefinitions.PointFloat[] polygon, List<RenderingDefinitions.PointFloat> trianglesP, out bool reversed, bool intersectionsAllowed)
		{
			if (intersectionsAllowed)
			{
				// create intersections in all polygon segments
				LinkedList<LinkedList<RenderingDefinitions.PointFloat>> polygons = new LinkedList<LinkedList<RenderingDefinitions.PointFloat>>();
				LinkedList<RenderingDefinitions.PointFloat> poly1 = new LinkedList<RenderingDefinitions.PointFloat>(polygon);
				polygons.AddLast(poly1);
				{
					// The ring is closed by appending the first point again, so the last edge back
					// to the start is also tested for crossings.
					poly1.AddLast(poly1.First.Value);
					LinkedListNode<RenderingDefinitions.PointFloat> omp = poly1.First;
					LinkedListNode<RenderingDefinitions.PointFloat> omc = omp.Next;
					while (omc != null)
					{
						LinkedListNode<RenderingDefinitions.PointFloat> onc = omc.Next;
						LinkedListNode<RenderingDefinitions.PointFloat> onn = (onc != null) ? onc.Next : null;
						while (onn != null)
						{
							RenderingDefinitions.PointFloat inc;
							if (MathRoutines.LineIntersection(omp.Value, omc.Value, onc.Value, onn.Value, out inc))
							{
								// if intersection n is somewhere within(not an end) the two lines, arrange it to lists
								if (!omp.Value.EqualPosition(inc) && !omc.Value.EqualPosition(inc))
								{ poly1.AddAfter(omp, inc);/* place it after old item pointer p as intersection */ omc = omp.Next; }
								if (!onc.Value.EqualPosition(inc) && !onn.Value.EqualPosition(inc))
								{ poly1.AddAfter(onc, inc); }
							}
							onc = onn; onn = onc.Next;
						}
						omp = omc; omc = omp.Next;
					}
				}

				// make subpolygons from single intersected polygon
				LinkedList<LinkedList<RenderingDefinitions.PointFloat>> subpolygons = new LinkedList<LinkedList<RenderingDefinitions.PointFloat>>();
				do
				{
					LinkedList<RenderingDefinitions.PointFloat> subpolygon = new LinkedList<RenderingDefinitions.PointFloat>();
					subpolygons.AddLast(subpolygon);
					{
						// extract single polygon, that is partly separated
						LinkedListNode<RenderingDefinitions.PointFloat> sin = polygons.First.Value.First; polygons.RemoveFirst();
						for (; sin != null; sin = sin.Next)
						{
							for (LinkedListNode<RenderingDefinitions.PointFloat> sout = sin.Next; sout != null; sout = sout.Next)
							{
								// A repeated point marks a self-crossing; the loop between the two
								// copies is moved out as its own polygon and is split further on a
								// later pass of the outer do loop.
								if (sin.Value.Equals(sout.Value))
								{
									// found a place where the polygon segments crosses itself
									// make two polygons now, and find others if has it
									LinkedList<RenderingDefinitions.PointFloat> newPoly = new LinkedList<RenderingDefinitions.PointFloat>();
									polygons.AddLast(newPoly);
									do
									{
										newPoly.AddLast(sin.Value); sin = sin.Next;
									}
									while (!sin.Value.Equals(sout.Value));
								}
							}
							subpolygon.AddLast(sin.Value); // add normal item to q as last
						}
					}
				}
				while (polygons.Count > 0);

				// triangulate the subpolygons
				bool success = true;
				reversed = true;
				foreach (LinkedList<RenderingDefinitions.PointFloat> polyg in subpolygons)
				{
					RenderingDefinitions.PointFloat[] polyArr = new RenderingDefinitions.PointFloat[polyg.Count];
					polyg.CopyTo(polyArr, 0);
					List<RenderingDefinitions.PointFloat> trisT = new List<RenderingDefinitions.PointFloat>();
					bool reverse2 = false;
					success = success & oswrz(polyArr, trisT, out reverse2);
					// reversed stays true only when every subpolygon was reversed, and success
					// stays true only when every subpolygon triangulated.
					reversed = reversed & reverse2;
					trianglesP.AddRange(trisT);
				}
				return success;
			} // if user says that intersections are allowed in polygons
			return oswrz(polygon, trianglesP, out reversed);
		}

		/// <summary>
		/// Converts polygon to triangles, each of which declared by three consecutive points of the output list.
		/// </summary>
		/// <param name="polygon">
		/// Input polygon points. Each of the elements indicates a vertex coordinates.
		/// </param>
		/// <param name="trianglesP">
		/// Output. array of triangles of input polygon.
		/// Length of array must be divisible by 3. Unit triangle vertex points declared to indexes 0, 1, and 2.
		/// </param>
		static internal bool oswrz(RenderingDefinitions.PointFloat[] polygon, List<RenderingDefinitions.PointFloat> trianglesP, out bool reversed)
		{
			int npts = polygon.Length;
			reversed = false;
			if (npts < 3) { return false; }

			int[] trianglesind = new int[npts];

			// get new list of vertices (indices to input polygon) which define all unit triangles
			int PMAX, npts_index, m, v;
			double area;

			area = ChartTools.CalcPolygonArea(polygon);

			// The index order is picked from the sign of the area so that IsEar always sees the
			// same turning direction; a positive area keeps the input order and reports reversed
			// as true.
			if (0.0 < area)
			{
				reversed = true;
				for (m = 0; m < npts; m++)
				{
					trianglesind[m] = m;
				}
			}
			else
			{
				reversed = false;
				for (v = 0; v < npts; v++)
				{
					trianglesind[v] = npts - 1 - v;
				}
			}

			// count of vertices
			npts_index = npts;
			PMAX = 2 * npts_index; // error detection
			int Eix = npts_index - 1; //Start from the last element

			while (npts_index > 2)
			{
				int Sinc, Nix;
				// PMAX allows two full passes over the remaining vertices without finding an ear;
				// after that the input is treated as degenerate and the loop stops instead of
				// spinning forever.
				if (0 >= PMAX--)
				{ //Suspect Input Polygon! (self intersected maybe?)
					int pV, nV;
					pV = trianglesind[0];
					nV = trianglesind[2];

					// A last triangle whose first and third indexed points coincide is empty, so
					// this still counts as success; any other stall returns false with the
					// triangles found so far left in the output.
					if (npts_index == 3 && polygon[pV].X == polygon[nV].X && polygon[pV].Y == polygon[nV].Y)
						return true;
					else
						return false;
				}

				//Rotate the index of the (pred,curr,next) points
				Sinc = Eix;
				// Sinc, Eix and Nix wrap to zero at the current vertex count, so the window of
				// three corners moves around the shrinking ring.
				if (npts_index <= Sinc) Sinc = 0;
				Eix = Sinc + 1;
				if (npts_index <= Eix) Eix = 0;
				Nix = Eix + 1;
				if (npts_index <= Nix) Nix = 0;

				//// try to find triangle with no intersections inside
				if (IsEar(polygon, Sinc, Eix, Nix, npts_index, trianglesind))
				{
					// form triangle of 3 points
					int pIV, cIV, nIV;
					pIV = trianglesind[Sinc];
					cIV = trianglesind[Eix];
					nIV = trianglesind[Nix];
					trianglesP.Add(polygon[pIV]);
					trianglesP.Add(polygon[cIV]);
					trianglesP.Add(polygon[nIV]);

					// shift list data to left
					int fwd = Eix;
					// Removing the ear tip shifts the later indices left by one, so the next
					// triangle search works on a list with one fewer vertex.
					for (int i = Eix + 1; i < npts_index;) { trianglesind[fwd] = trianglesind[i]; fwd++; i++; }
					npts_index--;
					// The stall budget is reset after each cut because a new ear may only appear
					// once the polygon has shrunk.
					PMAX = 2 * npts_index;
				}
			}
			return true;
		}
		#endregion
		#endregion
		#region indices to arrays stuff
		internal int oswsa()
		{
			int useLayer = -1;

			// A layer is reused when any of the three lists already holds an entry for the current
			// X axis key; otherwise one entry is added to every list together so the indices stay
			// aligned.
			if (0 < naujr.Count)
			{
				for (int i = 0; i < naujr.Count; i++)
				{
					if (naujr[i].jdtso(natkp.navbu))
					{
						useLayer = i;
						break;
					}
				}
			}

			if (useLayer < 0)
			{
				for (int i = 0; i < naujt.Count; i++)
				{
					if (naujt[i].jdtso(natkp.navbu))
					{
						useLayer = i;
						break;
					}
				}
			}

			if (useLayer < 0)
			{
				for (int i = 0; i < naujv.Count; i++)
				{
					if (naujv[i].jdtso(natkp.navbu))
					{
						useLayer = i;
						break;
					}
				}
			}

			if (useLayer < 0)
			{
				naujr.Add(new gtayy(natkp.navbu));
				naujv.Add(new gtayy(natkp.navbu));
				naujt.Add(new gtayy(natkp.navbu));
				naujx.Add(default(RectangleRD));
				useLayer = naujr.Count - 1;
			}
			return useLayer;
		}
		#endregion
		#region serialization
		/// <summary>
		/// Deserialize the class.
		/// </summary>
		/// <param name="context">Streaming context.</param>
		[OnDeserialized]
		protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
		{
			// The runtime highlight color is derived from the stored UI color again, since the
			// derived field is not serialized.
			SetSimpleHighlightColor(m_colorSimpleHighlightUI);
			// The bounds are not serialized, so they are rebuilt empty; the list must exist before
			// oswsa indexes it.
			naujx = new List<RectangleRD>();
			naujr = new List<global::gtayy>();
			naujt = new List<global::gtayy>();
			naujv = new List<global::gtayy>();
			naujy = default(RectangleRD);
		}
		#endregion

		#region ILegendBoxItem

		public override string GetTitleText()
		{
			if (m_title == null) return string.Empty;
			return m_title.m_strTitleText;
		}

		internal override ColorRD GetSeriesColor()
		{
			return m_fill.m_color;
		}
		#endregion

		#region data cursor
		PointDouble2D DataCursor.IDataCursor<PointDouble2D>.ycqvk(PointFloat dataPointPx, DataCursor.DataCursor owner, out PointFloat closestGraphValueInPx, out float closestGraphValueDistanceZero2Inf)
		{
			closestGraphValueDistanceZero2Inf = Single.MaxValue;
			RenderingDefinitions.PointFloat sirg = new RenderingDefinitions.PointFloat(float.NaN, float.NaN);

			PointDouble2D rt = new PointDouble2D(double.NaN, double.NaN);
			closestGraphValueInPx = sirg.PointRDToPoint();
			if (naukb == null || !m_bVisible || natwq < 1) return rt;

			int focusedGridKey = natkp.xqrmz(dataPointPx.X);
			global::Lcal xa = natkp.xqrnz((int)dataPointPx.X, 0, focusedGridKey, true);
			if (xa == null) return rt;

			float nClosestDist = float.MaxValue;
			int nClosestIndex = -1;
			RectangleRD focusRect = xa.oqoit;
			if (m_bLimitYToStackSegment)
			{
				// stacked custom series layering
				float stackingChannelTop, stackingChannelHeight;
				natkq.GetGraphSegmentTopAndHeight(out stackingChannelTop, out stackingChannelHeight);
				focusRect.Y = stackingChannelTop;
				focusRect.Height = stackingChannelHeight;
			}

			// Snapping goes to the nearest outline vertex in pixels; with stacked segments,
			// vertices outside the segment are ignored.
			if (owner.m_bSnapToNearestDataPoint)
			{
				if (naukc != null)
				for (int i = 0; i < naukc.Length; i++)
				{
					RenderingDefinitions.PointFloat at = naukc[i];
					bool allow = true;
					if (m_bLimitYToStackSegment)
					{
						if (!focusRect.Contains(at))
						{ allow = false; }
					}
					if (allow)
					{
						float len = MathRoutines.DistanceOfPoints(dataPointPx.PointToPointRD(), at);
						if (len < nClosestDist)
						{
							nClosestDist = len;
							sirg.X = at.X;
							sirg.Y = at.Y;
							nClosestIndex = i;
						}
					}
				}
			}
			else if (MathRoutines.PointInsidePolygon(dataPointPx.PointToPointRD(), naukb))
			{
				// stay at the mouse x'y
				double dataCursorPointX;
				natkp.xqrnh((int)dataPointPx.X, out dataCursorPointX, false);
				double dataCursorPointY;
				float retainedMouseCoordY = dataPointPx.Y;
				if (m_bLimitYToStackSegment)
				{
					// stacked custom series layering
					if (retainedMouseCoordY < focusRect.Y) { retainedMouseCoordY = focusRect.Y; }
					else if (focusRect.Bottom < retainedMouseCoordY) { retainedMouseCoordY = focusRect.Bottom; }
					natkq.faoyy(retainedMouseCoordY, out dataCursorPointY);
				}
				else
				natkq.faoyy(dataPointPx.Y, out dataCursorPointY);

				rt.m_X = dataCursorPointX;
				rt.m_Y = dataCursorPointY;

				sirg.X = dataPointPx.X;
				sirg.Y = retainedMouseCoordY;

				nClosestDist = 0;
			}
			else if (naukc != null)
			{
				RenderingDefinitions.PointFloat[] edges = new RenderingDefinitions.PointFloat[2];
				RenderingDefinitions.PointFloat previousP = naukc[0];
				int nn = 0;
				for (int j = 1; j < naukc.Length; j++)
				{
					RenderingDefinitions.PointFloat nextq = naukc[j];
					List<RenderingDefinitions.PointFloat> intersections = DetermineUsableLineSegments(previousP, nextq, 
						focusRect, xa, focusedGridKey);

					List<RenderingDefinitions.PointFloat> clipped = new List<RenderingDefinitions.PointFloat>(naukc.Length);
					if (intersections != null && intersections.Count > 0)
					{
						clipped.AddRange(intersections);
					}
					edges[0] = previousP; edges[1] = nextq;
					List<bool> pointWithInRectangle = MatchPointsToSegments(clipped, edges);
					long mTick = -1;
					NearestObject(clipped, pointWithInRectangle, 
						previousP.X, j - 1, 1, 
						nextq.X, j, 1, 
						dataPointPx.PointToPointRD(), ref sirg, ref mTick, ref nn, ref nClosestDist);
					previousP = nextq;
				}
			}

			if (nClosestDist < float.MaxValue)
			{
				double intValX, intValY;

				if (0 <= nClosestIndex)
				{
					// naukc may carry the extra closing point, whose index is one past m_aPoints;
					// it maps back to point 0, which is the same point.
					if (m_aPoints.Length <= nClosestIndex)
					{ nClosestIndex = 0; }
					// snap to nearest data point
					intValX = m_aPoints[nClosestIndex].m_X;
					intValY = m_aPoints[nClosestIndex].m_Y;
				}
				else
				{
					// use interpolated intersection mouse tracking point
					natkp.xqrnh((int)sirg.X, out intValX, false);
					natkq.faoyy(sirg.Y, out intValY);
				} 
				rt.m_X = intValX;
				rt.m_Y = intValY;
				closestGraphValueInPx = sirg.PointRDToPoint();
			}

			return rt;
		}

		Titles.BorderedFilledTitle ILegendBoxItem.Title => m_title;
		Titles.BorderedFilledTitle ILegendBoxItem.YAxisUnits => natkq.m_units;
		#endregion
		#region render legend box custom

		/// <summary>
		/// Get coordinates for graphics path
		/// </summary>
		private RenderingDefinitions.PointFloat[] GetLegendFillTriangles(int x, int y, int w, int h)
		{
			// midH is y minus half of h, so the icon spans midH up to midH plus h; with y = 20 and
			// h = 10 that is 15 to 25.
			int startX = x,
					midW = w / 2,
					endX = x + w,
					midH = y - h / 2,
					baseH1 = midH + h / 4,
					topH = midH + h / 2,
					baseH2 = midH + h,
					zeroLine = baseH2 - h / 4;

			RenderingDefinitions.PointFloat[] p = new RenderingDefinitions.PointFloat[]
			{
				new RenderingDefinitions.PointFloat(startX,baseH1),
				new RenderingDefinitions.PointFloat(startX,baseH2),
				new RenderingDefinitions.PointFloat(startX + midW,baseH2),

				new RenderingDefinitions.PointFloat(startX,baseH1),
				new RenderingDefinitions.PointFloat(startX + midW,baseH2),
				new RenderingDefinitions.PointFloat(startX + midW,midH),

				new RenderingDefinitions.PointFloat(startX + midW,baseH2),
				new RenderingDefinitions.PointFloat(endX,topH),
				new RenderingDefinitions.PointFloat(startX + midW,midH),

				new RenderingDefinitions.PointFloat(startX + midW,baseH2),
				new RenderingDefinitions.PointFloat(endX,zeroLine),
				new RenderingDefinitions.PointFloat(endX,topH),
			};
			return p;
		}
		private RenderingDefinitions.PointFloat[] GetLegendBorderPoints(int x, int y, int w, int h)
		{
			int startX = x,
					midW = w / 2,
					endX = x + w,
					midH = y - h / 2,
					baseH1 = midH + h / 4,
					topH = midH + h / 2,
					baseH2 = midH + h,
					zeroLine = baseH2 - h / 4;

			RenderingDefinitions.PointFloat[] p = new RenderingDefinitions.PointFloat[]
			{
				new RenderingDefinitions.PointFloat(startX,baseH2),
				new RenderingDefinitions.PointFloat(startX,baseH1),
				new RenderingDefinitions.PointFloat(startX + midW,midH),
				new RenderingDefinitions.PointFloat(endX,topH),
				new RenderingDefinitions.PointFloat(endX,zeroLine),
				new RenderingDefinitions.PointFloat(startX + midW,baseH2),
				new RenderingDefinitions.PointFloat(startX,baseH2),
			};
			return p;
		}

		void ILegendBoxItem.whdex(int x, int y, int w, int h, bool devDpiScaled, ElvaRo.RenderingEngine.IRenderingEngine rd, Views.LegendBoxBase lbbParent)
		{
			int topH = y - h / 2,
					zeroLine = topH + h;

			RectangleRD rcArea = new RectangleRD(x, topH, w + 2, h + 2);
			if (LightningChart.ibiqq(lbbParent, ref rcArea, false))
			{
				RectangleRD pb = rd.GetClipRect();
				rd.SetClipRect(rcArea);

				// render filling
				RenderingDefinitions.PointFloat[] pts = GetLegendFillTriangles(x, y, w, h);
				int nPts = pts.Length;
				ColorRD[] c = new ColorRD[nPts];

				for (int i = 0; i < nPts; i++)
				{
					// The gradient percentage grows with height above the lower base line: a
					// corner at zeroLine gives 0 and one a full h higher gives 100.
					double fGrossPercentDown = 100f * ((zeroLine - pts[i].Y) / h);
					c[i] = this.m_fill.m_color.CalculateGradient(this.m_fill.m_colorGradient, fGrossPercentDown);
				}

				// fill
				bool zprv2 = rd.AntiAliasActive();
				rd.EnableAntiAlias(true);
				global::ElvaRo.RenderingEngine.DrawData bb = null;
				rd.MakeTriangleDrawData(ref bb, pts, c, false);
				rd.DrawWithDrawData(bb);
				global::ElvaRo.RenderingEngine.DrawData.Dispose(bb);

				if (m_bBorderVisible)
				{
					// The cached legend border is rebuilt when it is missing or the legend box
					// asks for it (dragged or scrolled).
					if (nauhk == null || devDpiScaled)
					{
						global::ElvaRo.RenderingEngine.DrawData.Dispose(nauhk);
						ElvaRo.RenderingDefinitions.LineJointMitering zod3 = m_lineStyle.natjn;
						m_lineStyle.natjn = ElvaRo.RenderingDefinitions.LineJointMitering.Mitered;
						float lineS = (float)m_lineStyle.m_dWidth;
						// The legend border is capped at two pixels wide, and the style is
						// restored after the cached item is built.
						if (lineS > 2f)
						{ m_lineStyle.m_dWidth = 2.0; }
						nauhk = rd.MakeLineDrawData(GetLegendBorderPoints(x, y, w, h), false,
							(float)m_lineStyle.m_dWidth,
							ChartExtensions.ToLineDash(m_lineStyle.m_enumPattern),
							m_lineStyle.m_iPatternScale,
							(ElvaRo.RenderingDefinitions.LineAntialias)m_lineStyle.m_enumAntiAliasing,
							m_lineStyle.natja.ToArgb(),
							m_lineStyle.natjn,
							true,
							false, true);
						m_lineStyle.natjn = zod3;
						m_lineStyle.m_dWidth = lineS;
					}
					if (m_lineStyle.m_enumAntiAliasing == LineAntialias.None)
					{
						rd.DrawWithDrawData(nauhk);
					}
					else
					{
						rd.EnableAntiAlias(true);
						rd.DrawWithDrawData(nauhk);
					}
				}
				rd.EnableAntiAlias(zprv2);
				rd.SetClipRect(pb);
			}
		}

		void ILegendBoxItem.whdey(int x, int y, int w, int h, global::ElvaRo.WinForms.Charting.gtawf ece, Views.LegendBoxBase parent)
		{
			int topH = y - h / 2;

			RectangleRD area = new RectangleRD(x, topH, w + 2, h + 2);
			if (LightningChart.ibiqq(parent, ref area, true))
			{
				RenderingDefinitions.PointFloat[] pts = GetLegendFillTriangles(x, y, w, h);

				// fill
				ece.dyckj(ece.dyclm(pts, m_fill.m_color, false), true);

				if (m_bBorderVisible)
				{
					ElvaRo.RenderingDefinitions.LineJointMitering zod3 = m_lineStyle.natjn;
					m_lineStyle.natjn = ElvaRo.RenderingDefinitions.LineJointMitering.Mitered;
					float lineS = (float)m_lineStyle.m_dWidth;
					if (lineS > 2f)
					{ m_lineStyle.m_dWidth = 2.0; }
					global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi borderP = ece.dyckn(GetLegendBorderPoints(x, y, w, h), false, m_lineStyle, false);
					m_lineStyle.natjn = zod3;
					m_lineStyle.m_dWidth = lineS;
					ece.dyckj(borderP, true);
				}
			}
		}
		#endregion

		public override string ToString()
		{
			return "";
		}
	}
}
#pragma warning restore CS0618 // Type or member is obsolete
#pragma warning restore CS4014
