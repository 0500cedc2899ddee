#pragma warning disable 0108
namespace ElvaRo.WPF.Charting.SeriesXY
{
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using ElvaRo.RenderingDefinitions;
  using ElvaRo.WPF.Charting.Axes;
  using ElvaRo.WPF.Charting.Views.ViewXY;
  using ElvaRo.WPF.Charting.Titles;
  using ElvaRo.WPF.Charting.DataCursor;
  using ElvaRo.Common.InternalExtensions;
  using PointDouble2D = global::ElvaRo.WPF.Charting.PointDouble2D;

  /// <summary>
  /// Polygon series
  /// </summary>
  [Description("Polygon series. Points must be in clockwise order.")]
  [Serializable]
  public class PolygonSeries : SeriesBaseXY, IDataCursor<PointDouble2D>
  {
    /// <summary>
    /// How triangulation conversion is progressing?
    /// </summary>
    [Description("Triangulation conversion progress indication.")]
    public enum ConversionProgress
    {
      [Description("Conversion is running.")]
      Running = 0,

      [Description("Conversion is done.")]
      Done
    }

    [NonSerialized]
    private static float s_fEpsilon = Math.Abs(0.000000001f);

    #region Internal members

    internal bool m_bAntialias = false;

    /// <summary>
    /// Series title
    /// </summary>
    internal PolygonSeriesTitle m_title;

    /// <summary>
    /// Polygon fill
    /// </summary>
    internal Fill m_fill;

    /// <summary>
    /// Polygon border style
    /// </summary>
    internal LineStyle m_lineStyle;

    /// <summary>
    /// Flag if polygon border is visible
    /// </summary>
    internal bool m_bBorderVisible = true;

    /// <summary>
    /// Flag if this series is behind other series
    /// </summary>
    internal bool m_bBehind = false;

		/// <summary>
		/// Are intersections of polygon lines allowed?
		/// </summary>
		internal bool m_intersectionsAllowed = false;

    #region Highlight members

    /// <summary>
    /// Color for simple highlighting
    /// </summary>
    [NonSerialized]
    internal ColorRD rbnjt = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(128, ElvaRo.RenderingDefinitions.ColorRD.White);
		internal System.Windows.Media.Color m_colorSimpleHighlightUI;
    #endregion

    #region DataCursorTemp

    internal PointDouble2D[] m_aPoints = new PointDouble2D[0];

    [NonSerialized]
    internal LineSeriesStat m_stat;
    #endregion

    #region Runtime calculated members

    [NonSerialized]
    internal PointDouble2D[] rbnwh;

    [NonSerialized]
    internal List<PagedDrawData> rbnwi = new List<PagedDrawData>();

    /// <summary>
    /// Border polyline strip. No fill.
    /// </summary>
    [NonSerialized]
    internal List<PagedDrawData> rbnwk = new List<PagedDrawData>();

    /// <summary>
    /// Highlight backing polyline strip. No fill.
    /// </summary>
    [NonSerialized]
    internal List<PagedDrawData> rbnwm = new List<PagedDrawData>();

    [NonSerialized]
    internal List<RectangleRD> rbnwo = new List<RectangleRD>();

    [NonSerialized]
    internal global::ElvaRo.RenderingEngine.DrawData rbnwj;

    [NonSerialized]
    internal global::ElvaRo.RenderingEngine.DrawData rbnwl;

    [NonSerialized]
    internal global::ElvaRo.RenderingEngine.DrawData rbnwn;

    [NonSerialized]
    internal global::ElvaRo.RenderingEngine.DrawData rbnga;

    [NonSerialized]
    internal global::ElvaRo.RenderingEngine.DrawData rbnqw;

    [NonSerialized]
    internal RectangleRD rbnwp;

    [NonSerialized]
    internal int m_iPointCount = 0;

    [NonSerialized]
    internal bool rbnwq = true;

    [NonSerialized]
    internal PointFloat rbnwr;

    [NonSerialized]
    internal PointFloat[] rbnws;

    [NonSerialized]
    internal PointFloat[] rbnwt;
    #endregion

    [NonSerialized]
    private bool m_bPointsChanged = true;

    /// <summary>
    /// Flags if point values have been created by designer randomizer
    /// </summary>
    internal bool m_bPointsCreatedByDesignerRandomizer = false;
    #endregion

    #region Constructors

    /// <summary>
    /// Constructor
    /// </summary>
    public PolygonSeries()
    {
      Construct();
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="owner">Owner view</param>
    /// <param name="axisX">X axis</param>
    /// <param name="axisY">Y axis</param>
    public PolygonSeries(ViewXY owner, AxisX axisX, AxisY axisY)
      : base(owner)
    {
      m_axisY = axisY;
      m_axisX = axisX;
      AssignHighlightingToProperAxis(owner);
      Construct();
    }

    /// <summary>
    /// Remove this series from owner's polygon series list.
    /// </summary>
    /// <param name="node"></param>
    internal override void rbriy(ChartNode node)
    {
      if (IsDisposed && m_Parent != null && m_Parent.Chart != null && m_Parent.Chart.m_viewXY.m_listPolygonSeries != null)
      {
        m_Parent.Chart.m_viewXY.m_listPolygonSeries.Remove((PolygonSeries)node);
      }
    }
    #endregion

    #region Public methods
    #region DataCursorTemp

    /// <summary>
    /// Get minimum and maximum values of series
    /// </summary>
    /// <param name="xMin"></param>
    /// <param name="xMax"></param>
    /// <param name="yMin"></param>
    /// <param name="yMax"></param>
    /// <returns>True if successful</returns>
    public bool GetMinMaxValues(out double xMin, out double xMax, out double yMin, out double yMax)
    {
      xMin = 0;
      xMax = 0;
      yMin = 0;
      yMax = 0;
      int count = this.m_aPoints.Length;

      // An empty series reports zeros and false, so callers must check the return value before
      // using the bounds.
      if (count < 1)
      {
        return false;
      }

      // The starting values are set so that the first point always replaces them.
      xMin = Double.MaxValue;
      xMax = Double.MinValue;
      yMin = Double.MaxValue;
      yMax = Double.MinValue;
      for (int i = 0; i < count; i++)
      {
        if (m_aPoints[i].X < xMin)
          xMin = m_aPoints[i].X;
        if (m_aPoints[i].X > xMax)
          xMax = m_aPoints[i].X;
        if (m_aPoints[i].Y < yMin)
          yMin = m_aPoints[i].Y;
        if (m_aPoints[i].Y > yMax)
          yMax = m_aPoints[i].Y;
      }
      return true;
    }

    /// <summary>
    /// Clean series internal data structure. Call this function before adding new points to series.
    /// </summary>
    public override void Clear()
    {
      // The point count must be reset as well. rbmkd iterates up to m_iPointCount, not up to the array
      // length.
      lock (m_lockPointsChanged)
      {
        m_aPoints = new PointDouble2D[0];
        this.m_iPointCount = 0;
      }

      this.FreeDrawData(false);
    }

	#endregion

	#endregion

	#region Public methods

	protected override void Construct()
	{
		base.Construct();

		ConstructFill();
		ConstructBorder();
		CreateTitle();
		m_stat.StatDataValid = false;

		SetStartColor(ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(rbnjt));
	}

	void SetStartColor(System.Windows.Media.Color color)
	{
		m_colorSimpleHighlightUI = color;
		rbnjt = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_colorSimpleHighlightUI);
	}

	/// <summary>
	/// Dispose this series
	/// </summary>
	/// <param name="disposing"></param>
	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			if (m_title != null) m_title.Dispose();
			if (m_fill != null) m_fill.Dispose();
			if (m_lineStyle != null) m_lineStyle.Dispose();
		}

		// Marks the points as changed, so a later build would triangulate again instead of reusing
		// stale screen points.
		m_bPointsChanged = true;
		m_title = null;
		m_fill = null;
		m_lineStyle = null;
		m_aPoints = null;

		base.Dispose(disposing);
	}

	/// <summary>
	/// This method must create title object for this class hierarchy level
	/// </summary>
	protected override void CreateTitle()
	{
		base.CreateTitle();

		if (m_title != null) m_title.Dispose();

		m_title = new PolygonSeriesTitle(this);

		m_title.m_shadow.SetNewParent(m_title);
		m_title.m_bLimitInsideGraphMargins = true;
	}

	/// <summary>
	/// Construct polygon fill
	/// </summary>
	private void ConstructFill()
	{
		if (m_fill != null) m_fill.Dispose();

		m_fill = new Fill(this);
	}

	/// <summary>
	/// Construct polygon border
	/// </summary>
	private void ConstructBorder()
	{
		if (m_lineStyle != null) m_lineStyle.Dispose();

		m_lineStyle = new LineStyle(this);
		ChartTools.SetColorAndUpdateColorWPF(ref m_lineStyle.m_color, ElvaRo.RenderingDefinitions.ColorRD.Black, ref m_lineStyle.m_colorUI);
		m_lineStyle.m_dWidth = 2;
		m_lineStyle.m_enumAntiAliasing = LineAntialias.Normal.ToChartType();
	}

	/// <summary>
	/// Get series title and visibility in legend box
	/// </summary>
	/// <param name="out_title"></param>
	/// <returns>True if series has to appear in legend box</returns>
	internal override bool GetXAxisUnitScaleExtension(out string out_title)
	{
		out_title = m_title.m_strTitleText;
		return m_bShowInLegendBox;
	}

	/// <summary>
	/// Get series title color
	/// </summary>
	/// <returns>Series title color</returns>
	internal override ColorRD GetLegendBoxColor()
	{
		return m_title.m_color;
	}

	/// <summary>
	/// Set series title object
	/// </summary>
	/// <param name="title"></param>
	private void SetTitle(PolygonSeriesTitle title)
	{
		// The previous title is disposed only when it is a different object, so assigning the same
		// instance again keeps it alive.
		if ((m_title != null) && (m_title != title)) m_title.Dispose();
		m_title = title;

		if (m_title != null)
		{
			m_title.SetNewParent(this);
		}
		else
		{
			// A null assignment is replaced by a new default title, so m_title is never left null.
			CreateTitle();
		}
	}

	/// <summary>
	/// Set polygon fill
	/// </summary>
	/// <param name="fill"></param>
	private void SetFill(Fill fill)
	{
		if ((m_fill != null) && (m_fill != fill)) m_fill.Dispose();
		m_fill = fill;

		if (m_fill != null)
		{
			m_fill.SetNewParent(this);
		}
		else
		{
			ConstructFill();
		}
	}

	/// <summary>
	/// Set polygon border
	/// </summary>
	/// <param name="border"></param>
	private void SetBorder(LineStyle border)
	{
		if ((m_lineStyle != null) && (m_lineStyle != border)) m_lineStyle.Dispose();
		m_lineStyle = border;

		if (m_lineStyle != null)
		{
			m_lineStyle.SetNewParent(this);
		}
		else
		{
			ConstructBorder();
		}
	}

	/// <summary>
	/// Change content of aPoints-member - Must call rebuild()-method after this to show new data on screen.
	/// </summary>
	/// <param name="points"></param>
	void SetPoints(PointDouble2D[] points)
	{
		// A null array gives a count of zero, which makes rbmkd skip drawing. GetMinMaxValues,
		// however, reads Length directly.
		int iNewPointCount = (points != null ? points.Length : 0);

		// The points, their count and the statistics are swapped under the same lock as the shape
		// build, so rbmkd never sees a new array together with an old count.
		lock (m_lockPointsChanged)
		{
			m_aPoints = points;
			m_bPointsChanged = true;
			m_iPointCount = iNewPointCount;
			m_bPointsCreatedByDesignerRandomizer = false;
			m_stat.PointCount = m_iPointCount;
		}
	}

	/// <summary>
	/// Build polygon line shape
	/// </summary>
	/// <param name="plotRectLeftDIP"></param>
	/// <param name="plotRectTopDIP"></param>
	/// <param name="xCoordSegmentStart"></param>
	/// <param name="xCoordSegmentEnd"></param>
	/// <param name="iGraphSegmentIndex"></param>
	/// <param name="viewClientRect"></param>
	internal void rbmkd(float plotRectLeftDIP, float plotRectTopDIP,
		double xCoordSegmentStart, double xCoordSegmentEnd, int iGraphSegmentIndex, RectangleRD viewClientRect)
	{
		#region check if this series is visible on this circumstances
		if (m_axisY == null || m_axisX == null || m_Chart == null || m_Chart.m_viewXY == null || m_iPointCount < 1 || m_bVisible == false)
			return;

		double yAxisMin = m_axisY.m_dMinimum;
		double yAxisMax = m_axisY.m_dMaximum;
		#endregion
		lock (m_lockPointsChanged)
		{
			m_stat.StatDataValid = false;
			double pxvalX, pxvalY;
			double pxmin = Double.MaxValue;
			double pxmax = Double.MinValue;
			double pymin = Double.MaxValue;
			double pymax = Double.MinValue;

			int iPointCount = m_iPointCount;
			this.m_stat.PointCount = iPointCount;
			#region create this series point value triangle - for highlight hit test
			// The bounding box of all data points doubles as series statistics and as the rough
			// highlight hit rectangle.
			for (int i = 0; i < iPointCount; i++)
			{
				pxvalX = m_aPoints[i].X;
				pxvalY = m_aPoints[i].Y;
				if (pxvalY < pymin) pymin = pxvalY;
				if (pxvalY > pymax) pymax = pxvalY;
				if (pxvalX < pxmin) pxmin = pxvalX;
				if (pxvalX > pxmax) pxmax = pxvalX;
			}
			this.m_stat.XMin = pxmin;
			this.m_stat.XMax = pxmax;
			this.m_stat.VisibleYMax = pymax;
			this.m_stat.VisibleYMin = pymin;

			this.m_stat.VisibleXMin = pxmin;
			this.m_stat.VisibleXMax = pxmax;

			this.m_stat.StatDataValid = true;
			#endregion
			this.rbnwq = false;

			// Only when limited to a stack segment can a polygon that falls completely outside the
			// X segment or the Y axis range skip building shapes. rbnwq records whether it was
			// drawn.
			if (this.m_bLimitYToStackSegment)
			{
				if (pxmax < xCoordSegmentStart || xCoordSegmentEnd < pxmin ||
					pymax < yAxisMin || yAxisMax < pymin)
				{
					return;	// does not intersect screen segment.
				}
			}
			this.rbnwq = true; // draw data

			#region calc fill shape
			#region close the polygon point set
			PointDouble2D[] alast;
			// The outline used for the border is closed by appending the first point when it
			// differs from the last. The screen points used for the fill keep the original open
			// order.
			if (m_aPoints[0].X != m_aPoints[iPointCount - 1].X || m_aPoints[0].Y != m_aPoints[iPointCount - 1].Y)
			{
				alast = new PointDouble2D[iPointCount + 1];
				System.Array.Copy(m_aPoints, alast, iPointCount);
				alast[iPointCount].X = m_aPoints[0].X;
				alast[iPointCount].Y = m_aPoints[0].Y;
			}
			else
			{
				alast = m_aPoints;
			}
			#endregion

			m_Chart.m_viewXY.rjsih(iGraphSegmentIndex, alast,
				plotRectLeftDIP, plotRectTopDIP, xCoordSegmentStart, xCoordSegmentEnd, m_axisX, m_axisY, ref this.rbnwt);

			// Shapes are kept per X axis state. The same index selects the fill, border, highlight
			// strip and hit rectangle entries, so these four lists must stay the same length.
			int iWhichRect = this.rbnlp();
			#endregion
			// Draw this polygon

			#region calculate border shapes
			if (this.m_bBorderVisible)
			{
				#region
				int iDrawColor = this.m_lineStyle.m_color.ToArgb();
				if (this.m_mouseHighlight != ElvaRo.WPF.Charting.Highlight.None && this.m_interactionState != 0)
				{
					if (this.m_mouseHighlight == ElvaRo.WPF.Charting.Highlight.Simple)
					{
						iDrawColor = this.m_lineStyle.m_color.CalculateGradient(global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient), 50).ToArgb();
					}
					else
					{
						// Advanced highlight counts each highlighted series in the owner before
						// blending with its highlight color.
						m_Chart.rbixa++;
						iDrawColor = this.m_lineStyle.m_color.CalculateGradient(m_Chart.rbiwi, 50).ToArgb();
					}
				}

				// Segment 0 stores shapes in the per-state lists. Any other segment index uses the
				// single rbnwl, rbnwn and rbnwj fields, which are overwritten on each build.
				if (iGraphSegmentIndex == 0)	// main graph
				{
					#region
					global::ElvaRo.RenderingEngine.DrawData strip = m_Chart.m_rd.MakeLineDrawData(this.rbnwt, false,
						(float)this.m_lineStyle.m_dWidth,
						ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDLinePattern(this.m_lineStyle.m_enumPattern),
						this.m_lineStyle.m_iPatternScale,
						(ElvaRo.RenderingDefinitions.LineAntialias)this.m_lineStyle.m_enumAntiAliasing,
						iDrawColor,
						this.m_lineStyle.m_dashStyle, true, false);
					this.rbnwk[iWhichRect].AddDrawData(strip);

					// highlight strip: same shape as the border, 1 px wide
					strip = m_Chart.m_rd.MakeLineDrawData(this.rbnwt, false,
						1f,
						ElvaRo.RenderingDefinitions.LinePattern.Solid,
						this.m_lineStyle.m_iPatternScale,
						(ElvaRo.RenderingDefinitions.LineAntialias)this.m_lineStyle.m_enumAntiAliasing,
						iDrawColor,
						this.m_lineStyle.m_dashStyle, true, false);
					this.rbnwm[iWhichRect].AddDrawData(strip);
					#endregion
				}
				else
				{
					#region
					this.rbnwl = m_Chart.m_rd.MakeLineDrawData(this.rbnwt, false,
						(float)this.m_lineStyle.m_dWidth,
						ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDLinePattern(this.m_lineStyle.m_enumPattern),
						this.m_lineStyle.m_iPatternScale,
						(ElvaRo.RenderingDefinitions.LineAntialias)this.m_lineStyle.m_enumAntiAliasing,
						iDrawColor,
						this.m_lineStyle.m_dashStyle, true, false);
					this.rbnwn = m_Chart.m_rd.MakeLineDrawData(this.rbnwt, false,
						1f,
						ElvaRo.RenderingDefinitions.LinePattern.Solid,
						this.m_lineStyle.m_iPatternScale,
						(ElvaRo.RenderingDefinitions.LineAntialias)this.m_lineStyle.m_enumAntiAliasing,
						iDrawColor,
						this.m_lineStyle.m_dashStyle, true, false);
					#endregion
				}
				#endregion
			}
			#endregion

			#region calculate highlight hit test shape
			// Two opposite corners of the data bounding box are converted to screen coordinates.
			// Min and Abs then normalise the rectangle when an axis is reversed.
			PointDouble2D[] aShapeHighlight = new PointDouble2D[2]{
																new PointDouble2D(pxmin, pymin),
																new PointDouble2D(pxmax, pymax)
															};
			PointFloat[] aDummy = null;
			m_Chart.m_viewXY.rjsih(iGraphSegmentIndex, aShapeHighlight,
				plotRectLeftDIP, plotRectTopDIP,
				xCoordSegmentStart, xCoordSegmentEnd, m_axisX, m_axisY, ref aDummy);
			if (iGraphSegmentIndex == 0)	// main graph
			{
				#region
				RectangleRD hitrect = new RectangleRD(Math.Min(aDummy[0].X, aDummy[1].X),
																	Math.Min(aDummy[0].Y, aDummy[1].Y),
																	Math.Abs(aDummy[1].X - aDummy[0].X),
																	Math.Abs(aDummy[1].Y - aDummy[0].Y));
				// The hit rectangle is limited to the view client area.
				hitrect.Intersect(viewClientRect);
				this.rbnwo[iWhichRect] = hitrect;
				#endregion
			}
			else
			{
				#region
				rbnwp = new RectangleRD(Math.Min(aDummy[0].X, aDummy[1].X),
										Math.Min(aDummy[0].Y, aDummy[1].Y),
										Math.Abs(aDummy[1].X - aDummy[0].X),
										Math.Abs(aDummy[1].Y - aDummy[0].Y));
				rbnwp.Intersect(viewClientRect);
				#endregion
			}
			#endregion
			#region calculate title position
			// Calculate DIP-coordinates for polygon points. They are used when creating title position and fill shape.
			m_Chart.m_viewXY.rjsih(iGraphSegmentIndex, this.m_aPoints,
				plotRectLeftDIP, plotRectTopDIP,
				xCoordSegmentStart, xCoordSegmentEnd, m_axisX, m_axisY, ref this.rbnws);
			// Consecutive duplicates must be removed before triangulating, because a zero-length
			// edge fails the ear area test and can stall clipping.
			this.RemoveDuplicatePoints(ref this.rbnws);

			if (this.m_title.m_enumHorizAlign == PolygonTitleAlignmentHorizontal.CenterOfGravity)
			{
				// The centre of gravity helper expects a closed ring, so the first point is
				// repeated at the end.
				PointFloat[] aTemp = new PointFloat[this.rbnws.Length + 1];
				System.Array.Copy(this.rbnws, aTemp, this.rbnws.Length);
				// last point = first point
				aTemp[this.rbnws.Length] = aTemp[0];
				PointFloat centerGrav = ChartTools.CalcPolygonCenterOfGravity(aTemp);
				this.rbnwr = new PointFloat(centerGrav.X,
					centerGrav.Y);
			}
			this.TriangulateScreenPoints();
			#endregion
			#region create fill shape
			if (iGraphSegmentIndex == 0)	// main graph
			{
				#region
				global::ElvaRo.RenderingEngine.DrawData fillShape = null;
				// The fill winding depends on whether exactly one axis is reversed. XOR is used
				// because reversing both axes keeps the original orientation.
				m_Chart.m_rd.MakeTriangleDrawData(ref fillShape, this.rbnws,
					ElvaRo.RenderingDefinitions.ColorRD.White, m_axisY.m_bReversed ^ m_axisX.m_bReversed);

				this.rbnwi[iWhichRect].AddDrawData(fillShape);
				// The main graph returns here, so the segment fill below is only built for the
				// other segment.
				return;
				#endregion
			}

			m_Chart.m_rd.MakeTriangleDrawData(ref this.rbnwj, this.rbnws,
				ElvaRo.RenderingDefinitions.ColorRD.White, m_axisY.m_bReversed ^ m_axisX.m_bReversed);
			#endregion
			// Series has been drawn
		}
	}

	/// <summary>
	/// Get Y value range of the points that are within given X range.
	/// </summary>
	/// <param name="yMax">Receives smallest Y value</param>
	/// <param name="yMin">Receives largest Y value</param>
	/// <param name="xValMin">X minimum</param>
	/// <param name="xValMax">X maximum</param>
	/// <param name="xScaleMissingYValues">Are zero Y values skipped.</param>
	/// <returns>True if successful</returns>
	internal bool rbnrc(out double yMax, out double yMin,
		double xValMin, double xValMax, bool xScaleMissingYValues)
	{
		int pointCount = m_aPoints.Length;

		// The names are swapped: yMax collects the smallest Y and yMin the largest, matching the
		// parameter docs. With no matching point they stay at MaxValue and MinValue, yet the
		// method still returns true.
		yMax = double.MaxValue;
		yMin = double.MinValue;

		for (int i = 0; i < pointCount; i++)
		{
			if (xValMin <= m_aPoints[i].X && m_aPoints[i].X <= xValMax)
			{
				// When xScaleMissingYValues is set, a Y of exactly zero is treated as missing and
				// skipped.
				if (!xScaleMissingYValues || m_aPoints[i].Y != 0)
				{
					if (m_aPoints[i].Y < yMax) yMax = m_aPoints[i].Y;
					if (yMin < m_aPoints[i].Y) yMin = m_aPoints[i].Y;
				}
			}
		}

		return true;
	}

	/// <summary>
	/// Free temporary (re-creatable) draw data.
	/// </summary>
	/// <param name="bPreventUIdeviceEventProcessing">If this is true then m_iOccupIndex is not reset to zero when ChartSyncObject is exit.</param>
	internal override void FreeDrawData(bool bPreventUIdeviceEventProcessing = false)
	{
		base.FreeDrawData(bPreventUIdeviceEventProcessing);

		if (m_title != null)
			m_title.FreeDrawData();

		this.FreeSegmentDrawData(0);
		this.FreeSegmentDrawData(1);

		if (this.m_fill != null)
			this.m_fill.FreeDrawData();
	}

	/// <summary>
	/// Free objects in given segment drawobjectlist
	/// </summary>
	/// <param name="iIndexOfGraphSegment"></param>
	private void FreeSegmentDrawData(int iIndexOfGraphSegment)
	{
		if (iIndexOfGraphSegment == 0)	// main graph
		{
			global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeAllAndClear(this.rbnwk);
			global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeAllAndClear(this.rbnwm);
			global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeAllAndClear(this.rbnwi);
			this.rbnwo.Clear();
		}
		else
		{
			global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref this.rbnwl);
			global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref this.rbnwn);
			global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref this.rbnwj);
			this.rbnwp = RectangleRD.Empty;
		}
		if (this.m_fill != null)
		{
			this.m_fill.FreeDrawData();
		}
	}

	internal override void FreeLegendBoxIconData()
	{
		base.FreeLegendBoxIconData();

		global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref this.rbnga);
		global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref this.rbnqw);
	}

	/// <summary>
	/// Pass image handle to engine
	/// </summary>
	internal void rbnlg()
	{
		// A negative bitmap handle means there is no fill image to pass to the engine.
		if (0 <= this.m_fill.m_bitmapFill.m_texture)
		{
			ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(m_Chart, ref this.m_fill.m_bitmapFill.m_texture);
		}
	}

	/// <summary>
	/// Propagate changes: Needed for data change event and widget updating.
	/// </summary>
	/// <param name="modifiedNode">Object that was changed</param>
	/// <param name="baseNode">Object that is used to deliver event</param>
	/// <param name="flags">Bitmap of flags</param>
	/// <param name="memberName"></param>
	[Description("Child object property has changed.")]
	internal override void OnPropertyChanged(object modifiedNode, object baseNode, uint flags, string memberName)
	{
		if (baseNode == this.m_lineStyle)
		{
			// Border and title changes raise the same 32 flag as data changes, so the shapes are
			// rebuilt.
			flags |= 32u;
		}

		if (modifiedNode == this.m_title)
		{
			flags |= 32u;
		}

		base.OnPropertyChanged(this, baseNode, flags, memberName);
	}

	/// <summary>
	/// Set subnode owners.
	/// </summary>
	/// <param name="indicator"></param>
	/// <returns></returns>
	[Description("Set subnode owners.")]
	internal override bool SetNewParent(IChartNodeInt indicator)
	{
		bool changed = base.SetNewParent(indicator);

		// A series without a title has not been constructed yet, so the full construction runs and
		// reports that a change happened.
		if (this.m_title == null)
		{
			this.Construct();
			changed = true;
		}
		else
		{
			changed |= this.m_title.SetNewParent(this);
		}

		if (this.m_fill != null)
		{
			changed |= this.m_fill.SetNewParent(this);
		}
		if (this.m_lineStyle != null)
		{
			changed |= this.m_lineStyle.SetNewParent(this);
		}

		return changed;
	}

	#endregion

	#region Public methods
	#region DataCursorTemp
	/// <summary>
	/// Trigger new drawing of the series.
	/// </summary>
	public override void InvalidateData()
	{
		m_bPointsChanged = true;

		OnPropertyChanged(this, this, 32u, "");
	}
	#endregion

	/// <summary>
	/// Check for user input events.
	/// </summary>
	/// <param name="uidEvent"></param>
	/// <param name="eventType"></param>
	/// <param name="positionDIP"></param>
	/// <param name="resetGraph"></param>
	/// <param name="bInsideView3D"></param>
	/// <param name="isCheckMode"></param>
	/// <returns>Returns true if event was eaten inside series.</returns>
	internal override bool InteractiveDeviceStateChanged(
					UserInteractiveDeviceEventArgs uidEvent,
					UserInteractiveDeviceEventType eventType,
					global::ElvaRo.Common.InternalEnums.PositionOverStatus positionDIP,
					bool resetGraph,
					bool bInsideView3D,
					bool isCheckMode)
	{
		bool flag = base.InteractiveDeviceStateChanged(uidEvent, eventType, positionDIP, resetGraph, bInsideView3D, isCheckMode);

		// When the highlight state changes, cached shapes are dropped so they are rebuilt with the
		// highlight or normal border color.
		if (this.m_enumPrevState != this.m_interactionState)
		{
			this.FreeDrawData(false);
		}
		return flag;
	}

	/// <summary>
	/// Is position in DIP-coords within this polygon.
	/// Used when cursortracking. Called from MouseMove.
	/// </summary>
	/// <param name="x">Coord x in DIP - on screen coordinates</param>
	/// <param name="y">Coord y in DIP - on screen coordinates</param>
	/// <param name="useDIP">if true then x and y is recalculated to be in DIP-coords</param>
	/// <returns>True if position is over the polygon</returns>
	public override bool IsPositionOver(int x, int y, bool useDIP = false)
	{
		if (this.m_Chart == null || this.m_Chart.m_rd == null)
			return false;

		if (useDIP)
		{
			UserInteractiveObject.ConvertIntPairToPx(ref x, ref y);
		}

		// Check if this polygon is limited to a single graph segment.
		if (this.m_bLimitYToStackSegment && this.m_axisY != null)
		{
			float yTopCoordDIP, heightCoordDIP;
			this.m_axisY.GetGraphSegmentTopAndHeight(out yTopCoordDIP, out heightCoordDIP);
			if (y < yTopCoordDIP || yTopCoordDIP + heightCoordDIP < y)
				return false;
		}

		// first check if user clicked inside of the rectangle of the polygon. This way some of the next checks can be avoided.
		bool outsideHitRectangles = true;
		if (this.rbnwo != null)
		{
			foreach (var hitrect in this.rbnwo)
			{
				if (hitrect.X <= x && x <= hitrect.Right &&
						hitrect.Y <= y && y <= hitrect.Bottom)
				{
					outsideHitRectangles = false;
					break;
				}
			}
		}
		// When no main graph rectangle matches, the segment rectangle rbnwp is the last rough
		// check before the exact fill and border tests.
		if (outsideHitRectangles)
		{
				if (x < this.rbnwp.Left || this.rbnwp.Right < x || 
						y < this.rbnwp.Top || this.rbnwp.Bottom < y)
				{
					return false;
				}
		}

		// Fill shapes are tested before borders. Either one counts as being over the polygon.
		foreach (PagedDrawData polyFill in this.rbnwi)
		{
			if (polyFill.IsPointInside(x, y, this.m_Chart.m_rd))
				return true;
		}

		if (this.m_Chart.m_rd.IsMouseOverDrawData(this.rbnwj, x, y))
			return true;

		foreach (PagedDrawData polyStrip in this.rbnwk)
		{
			if (polyStrip.IsPointInside(x, y, this.m_Chart.m_rd))
				return true;
		}

		if (this.m_Chart.m_rd.IsMouseOverDrawData(this.rbnwl, x, y))
			return true;

		return false;
	}
	/// <summary>
	/// Load points from CSV file(thisSeries.Points).
	/// </summary>
	/// <param name="file">CSV file path</param>
	/// <param name="separator">Separator used in the file</param>
	/// <returns>True if successful</returns>
	public override bool LoadFromCSV(string file, SeparatorCSV separator)
	{
		var worker = new CsvLineParser();
		worker.m_series = this;

		// Check if we can operate: find cols etc.
		if (ChartTools.FileExists(file) == false)
		{
			return false;
		}
		char cola, cold;
		ChartTools.SeparatorCSV_GetValuesForSeries(separator, out cola, out cold);

		worker.m_separator = cola;
		worker.m_points = new List<PointDouble2D>();
		ChartTools.CsvLineReader lineProcessingFunc = new ChartTools.CsvLineReader(worker.ParseLine);

		var result_load = ChartTools.ReadCsvFile(file, separator, lineProcessingFunc);

		if (result_load.Item1)
		{
			// Now new points loaded from a file...
			this.Points = worker.m_points.ToArray();

			return true;
		}

		return false;
	}

	/// <summary>
	/// Save points to CSV file(thisSeries.Points).
	/// </summary>
	/// <param name="file">CSV file path</param>
	/// <param name="separator">Separator used in the file</param>
	/// <returns></returns>
	public override bool SaveToCSV(string file, SeparatorCSV separator)
	{
		bool rval = false;
		ChartTools.TryDelete(file);

		using (System.IO.StreamWriter outputFile = System.IO.File.CreateText(file))
		{
			if (m_aPoints != null)
			{
				PointDouble2D pointdata;
				char cola, cold;
				ChartTools.SeparatorCSV_GetValuesForSeries(separator, out cola, out cold);

				// The header line starts with "//" and lists x and y. Each point is then written
				// on its own line as x, separator, y, with the decimal character chosen by the
				// separator setting.
				string lineText = "//x" + cola.ToString() + "y" + cola.ToString();
				outputFile.WriteLine(lineText);

				int pointcount = m_aPoints.Length;
				for (int i = 0; i < pointcount; i++)
				{
					pointdata = m_aPoints[i];

					string xf = ChartTools.DoubleValueToLineCSV(pointdata.X, cold);
					string yf = ChartTools.DoubleValueToLineCSV(pointdata.Y, cold);

					string objWriteText = String.Format("{0}" + cola.ToString() + "{1}", xf, yf);

					outputFile.WriteLine(objWriteText);
				}
			}

			// Succeeds even when there are no points, in which case only the header is written.
			rval = true;
		}

		return rval;
	}
	#endregion

	#region Internal methods

	/// <summary>
	/// Triangulate polygon screen points when points have changed.
	/// </summary>
	private void TriangulateScreenPoints()
	{
		// Triangles are rebuilt only when the points have changed. Otherwise rbnws keeps the
		// already triangulated array.
		if (!m_bPointsChanged) return;
		if (this.rbnws == null) return;

		List<PointFloat> results = new List<PointFloat>();
		bool bClockwise = false;
		rbnwy(this.rbnws, results, out bClockwise, this.m_intersectionsAllowed);
		// Afterwards rbnws holds triangle vertices, three per triangle, not the outline. The
		// containment test in rbrkj and the fill shape both rely on this form.
		this.rbnws = results.ToArray();
	}

	/// <summary>
	/// Filter out duplicate points
	/// </summary>
	/// <param name="pfPoints"></param>
	private void RemoveDuplicatePoints(ref PointFloat[] pfPoints)
	{
		if (pfPoints == null)
			return;

		int iPointCount = pfPoints.Length;

		// Inputs with fewer than three points are returned unchanged, since they cannot form a
		// triangle anyway.
		if (iPointCount < 3)
			return;

		PointFloat[] pfPointsNew = new PointFloat[iPointCount];
		pfPointsNew[0] = pfPoints[0];
		int iPointActual = 0;
		for (int p = 1; p < iPointCount; p++)
		{
			// Only runs of consecutive equal points are collapsed. Example:
			// (0,0),(0,0),(5,0),(0,5) becomes (0,0),(5,0),(0,5). Equal points that are not next to
			// each other are kept.
			if (pfPointsNew[iPointActual].X != pfPoints[p].X ||
				pfPointsNew[iPointActual].Y != pfPoints[p].Y)
			{
				iPointActual++;
				pfPointsNew[iPointActual] = pfPoints[p];
			}
		}

		// When nothing was dropped, the caller's array is left untouched and no new array is
		// assigned.
		if (iPointActual == pfPointsNew.Length - 1)
		{
			// No Duplicate points detected... no need to do much
			return;
		}

		Array.Resize(ref pfPointsNew, (iPointActual + 1));
		pfPoints = pfPointsNew;
	}

	/// <summary>
	/// Returns true if P is in triangle ABC.
	/// </summary>
	/// <param name="Ax"></param>
	/// <param name="Ay"></param>
	/// <param name="Bx"></param>
	/// <param name="By"></param>
	/// <param name="Cx"></param>
	/// <param name="Cy"></param>
	/// <param name="Px"></param>
	/// <param name="Py"></param>
	/// <returns></returns>
	static private bool IsPointInTriangle(double Ax, double Ay,
										double Bx, double By,
										double Cx, double Cy,
										double Px, double Py)
	{
		double ax = Cx - Bx; double ay = Cy - By;
		double bx = Ax - Cx; double by = Ay - Cy;
		double cx = Bx - Ax; double cy = By - Ay;
		double apx = Px - Ax; double apy = Py - Ay;
		double bpx = Px - Bx; double bpy = Py - By;
		double cpx = Px - Cx; double cpy = Py - Cy;

		double aCROSSbp = ax * bpy - ay * bpx;
		double cCROSSap = cx * apy - cy * apx;
		double bCROSScp = bx * cpy - by * cpx;

		// P counts as inside when all three edge cross products are non-negative. Points exactly
		// on an edge therefore count as inside, which makes ear tests reject triangles that touch
		// another vertex.
		return ((aCROSSbp >= 0.0d) && (bCROSScp >= 0.0d) && (cCROSSap >= 0.0d));
	}

	/// <summary>
	/// Help function for Triangulate routine.
	/// Checks if the three indices (i0, i1, i2) make a triangle that can be cut off.
	/// </summary>
	/// <param name="points"></param>
	/// <param name="i0"></param>
	/// <param name="i1"></param>
	/// <param name="i2"></param>
	/// <param name="n"></param>
	/// <param name="V"></param>
	/// <returns>True - if triangle didnt contain any points from inside</returns>
	static private bool IsEar(PointFloat[] points,
		int i0, int i1, int i2, int n, int[] V)
	{
		float Ax = points[V[i0]].X;
		float Ay = points[V[i0]].Y;
		float Bx = points[V[i1]].X;
		float By = points[V[i1]].Y;
		float Cx = points[V[i2]].X;
		float Cy = points[V[i2]].Y;

		// Rejects corners whose signed cross product is below the epsilon, so collinear or wrongly
		// wound corners are never cut off as ears. Example: A(0,0), B(1,0), C(0,1) gives 1*1 - 0*0
		// = 1, which passes.
		if (s_fEpsilon > (((Bx - Ax) * (Cy - Ay)) - ((By - Ay) * (Cx - Ax))))
			return false;

		for (int q = 0; q < n; q++)
		{
			float Px = points[V[q]].X;
			float Py = points[V[q]].Y;
			// Vertices that coincide with a corner of the candidate triangle are skipped, so
			// repeated coordinates left over from intersection splitting do not block an ear.
			if ((Px == Ax) && (Py == Ay))
				continue;
			if ((Px == Bx) && (Py == By))
				continue;
			if ((Px == Cx) && (Py == Cy))
				continue;
			if (IsPointInTriangle(Ax, Ay, Bx, By, Cx, Cy, Px, Py))
				return false;
		}

		return true;
	}

	/// <summary>
	/// Triangulate a plane shape
	/// </summary>
	/// <param name="points"></param>
	/// <param name="result"></param>
	/// <param name="bClockwise"></param>
	/// <param name="bCalcIntersections"></param>
	/// <returns>True if conversion was made properly</returns>
	static internal bool rbnwy(PointFloat[] points, List<PointFloat> result, out bool bClockwise,
		bool bCalcIntersections)
	{
		if (bCalcIntersections == true)
		{
			LinkedList<LinkedList<PointFloat>> allLines = new LinkedList<LinkedList<PointFloat>>();
			LinkedList<PointFloat> inputLines = new LinkedList<PointFloat>(points);

			allLines.AddLast(inputLines);
			// The start point is appended so the closing edge is also tested for crossings.
			inputLines.AddLast(inputLines.First.Value);

			LinkedListNode<PointFloat> lineStart = inputLines.First;
			LinkedListNode<PointFloat> lineEnd = lineStart.Next;
			while (lineEnd != null)
			{
				// Only non-adjacent edges are compared. The branch starts one node past lineEnd,
				// so edges sharing a vertex are never tested against each other.
				LinkedListNode<PointFloat> branchStart = lineEnd.Next;
				LinkedListNode<PointFloat> branchEnd = (branchStart != null ? branchStart.Next : null);
				PointFloat intersection;
				while (branchEnd != null)
				{
					if (MathRoutines.LineIntersection(lineStart.Value, lineEnd.Value,
						branchStart.Value, branchEnd.Value, out intersection))
					{
						var p = lineStart.Value;
						if (!p.EqualPosition(intersection))
						{
							p = lineEnd.Value;
							if (!p.EqualPosition(intersection))
							{
								// An intersection is inserted only if it is not already an
								// endpoint, so touching at a vertex does not add duplicates.
								// lineEnd is re-read so the shortened first part is tested against
								// the remaining edges.
								inputLines.AddAfter(lineStart, intersection);
								lineEnd = lineStart.Next;
							}
						}

						p = branchStart.Value;
						if (!p.EqualPosition(intersection))
						{
							p = branchEnd.Value;
							if (!p.EqualPosition(intersection))
							{
								inputLines.AddAfter(branchStart, intersection);
							}
						}
					}

					branchStart = branchEnd;
					branchEnd = branchStart.Next;
				}

				lineStart = lineEnd;
				lineEnd = lineStart.Next;
			}

			// The split outline is cut into separate loops wherever a point repeats. Each loop
			// between two equal points is moved to allLines and processed again, so each resulting
			// loop is a simple polygon.
			LinkedList<LinkedList<PointFloat>> collapsedLines = new LinkedList<LinkedList<PointFloat>>();
			do
			{
				LinkedList<PointFloat> collapsedLine = new LinkedList<PointFloat>();
				collapsedLines.AddLast(collapsedLine);

				LinkedListNode<PointFloat> point = allLines.First.Value.First;
				allLines.RemoveFirst();
				for (; point != null; point = point.Next)
				{
					LinkedListNode<PointFloat> branchPoint = point.Next;
					for (; branchPoint != null; branchPoint = branchPoint.Next)
					{
						if (point.Value.Equals(branchPoint.Value))
						{
							LinkedList<PointFloat> branch = new LinkedList<PointFloat>();
							allLines.AddLast(branch);
							do
							{
								branch.AddLast(point.Value);
								// This assumes branchPoint is reachable forward from point. The
								// inner walk advances point past the loop, and the outer
								// collapsedLine keeps only the repeated point once.
								point = point.Next;
							} while (!point.Value.Equals(branchPoint.Value));
						}
					}

					collapsedLine.AddLast(point.Value);
				}
			} while (allLines.Count > 0);

			bool bSuccess = true;
			bClockwise = true;
			foreach (LinkedList<PointFloat> collapsedLine in collapsedLines)
			{
				PointFloat[] nodes = new PointFloat[collapsedLine.Count];
				collapsedLine.CopyTo(nodes, 0);
				List<PointFloat> results = new List<PointFloat>();
				bool temp = false;

				// Each loop is triangulated on its own. The result succeeds only if every loop
				// succeeds, and clockwise is reported only if every loop is clockwise.
				bSuccess &= rbnwy(nodes, results, out temp);
				bClockwise &= temp;

				result.AddRange(results);
			}
			return bSuccess;
		}
		else
		{
			return rbnwy(points, result, out bClockwise);
		}
	}

	/// <summary>
	/// Triangulate a simple polygon. Each three consecutive points of the result form a triangle.
	/// </summary>
	/// <param name="points"></param>
	/// <param name="result"></param>
	/// <param name="bClockwise"></param>
	/// <returns>True - if conversion was made successfully</returns>
	static internal bool rbnwy(PointFloat[] points, List<PointFloat> result, out bool bClockwise)
	{
		int n = points.Length;

		bClockwise = false;
		if (n < 3) return false;

		int[] V = new int[n];

		// The vertex order is reversed for counter-clockwise input, so IsEar always sees the
		// winding its positive cross product test expects.
		bool bInitClockwise = ChartTools.CalcPolygonArea(points) > 0;
		if (bInitClockwise)
		{
			bClockwise = true;
			for (int v = 0; v < n; v++)
				V[v] = v;
		}
		else
		{
			bClockwise = false;
			for (int v = 0; v < n; v++)
				V[v] = (n - 1) - v;
		}

		int nv = n;

		// Each full pass without finding an ear uses up the counter. Once it reaches zero the
		// remaining vertices cannot be clipped, and the loop stops instead of spinning forever.
		int count = 2 * nv;   /* error detection */

		for (int v = nv - 1; nv > 2; )
		{
			/* if we loop, it is probably a non-simple polygon */
			if (0 >= (count--))
			{
				int v0 = V[0];
				int v2 = V[2];

				/* special case for non-simple polygons like the '7' number */
				if (nv == 3)
				{
					if (points[v0].X == points[v2].X && points[v0].Y == points[v2].Y)
						return true;
				}
				return false;    /* bail out on error */
			}

			int u = v;
			if (nv <= u)
				u = 0; /* previous */

			v = u + 1;
			if (nv <= v)
				v = 0; /* new v    */

			int w = v + 1;
			if (nv <= w)
				w = 0; /* next     */

			if (IsEar(points, u, v, w, nv, V))
			{
				int a = V[u];
				int b = V[v];
				int c = V[w];

				result.Add(points[a]);
				result.Add(points[b]);
				result.Add(points[c]);

				// Removes the clipped ear tip by shifting the later indices down one place. Then
				// u, v and w continue from the same position in the shrunk index list.
				int s = v;
				for (int t = v + 1; t < nv; t++)
				{
					V[s] = V[t]; /* remove v from remaining polygon */
					s++;
				}
				nv--;

				/* reset error detection counter */
				count = 2 * nv;
			}
		}

		return true;
	}

	/// <summary>
	/// Find first polyline strip, fill polyline shape, shape highlight area structure from lists,
	/// matching current X axis state. Creates new entries if none matches.
	/// </summary>
	/// <returns>Index into the lists.</returns>
	internal int rbnlp()
	{
		int iCurrent = -1;

		if (rbnwi.Count > 0)
		{
			for (int p = 0; p < rbnwi.Count; p++)
			{
				if (rbnwi[p].Contains(this.m_axisX.m_activeAxisRange))
				{
					iCurrent = p;
					break;
				}
			}
		}

		if (iCurrent < 0)
		{
			for (int p = 0; p < rbnwk.Count; p++)
			{
				if (rbnwk[p].Contains(this.m_axisX.m_activeAxisRange))
				{
					iCurrent = p;
					break;
				}
			}
		}

		if (iCurrent < 0)
		{
			for (int p = 0; p < rbnwm.Count; p++)
			{
				if (rbnwm[p].Contains(this.m_axisX.m_activeAxisRange))
				{
					iCurrent = p;
					break;
				}
			}
		}

		// All four lists grow together here, which keeps the shared index valid.
		if (iCurrent < 0)
		{
			rbnwi.Add(new PagedDrawData(this.m_axisX.m_activeAxisRange));
			rbnwm.Add(new PagedDrawData(this.m_axisX.m_activeAxisRange));
			rbnwk.Add(new PagedDrawData(this.m_axisX.m_activeAxisRange));
			rbnwo.Add(new RectangleRD());
			iCurrent = rbnwi.Count - 1;
		}

		return iCurrent;
	}

	[System.Runtime.Serialization.OnDeserialized]
	protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
	{
		// The highlight color is restored from its serialized UI value, because the render color
		// field is not serialized.
		this.SetStartColor(m_colorSimpleHighlightUI);
		// The hit rectangles are non-serialized and come back null after deserialization, so they
		// are recreated empty. IsPositionOver and rbnlp rely on them.
		rbnwo = new List<RectangleRD>();
		rbnwp = default(RectangleRD);
	}

	/// <summary>
	/// Get series title text
	/// </summary>
	/// <returns>Title text</returns>
	internal override string GetTitleTextParameters()
	{
		if (m_title == null)
		{
			return "";
		}
		return m_title.m_strTitleText;
	}

	/// <summary>
	/// Get series fill color
	/// </summary>
	/// <returns>Fill color</returns>
	internal override ColorRD GetTitleColor()
	{
		return m_fill.m_color;
	}

	/// <summary>
	/// Find series value nearest to given screen position for data cursor.
	/// </summary>
	/// <param name="position">Screen position</param>
	/// <param name="cursor">Data cursor</param>
	/// <param name="nearestPosition">Screen position of found value</param>
	/// <param name="distance">Distance to found value</param>
	/// <returns>Found value, or NaN values if not found</returns>
	// IDataCursor takes the public PointFloat; the search (rbrkjRD) works in the engine's.
	PointDouble2D IDataCursor<PointDouble2D>.rbrkj(global::ElvaRo.WPF.Charting.PointFloat pos, DataCursor cursor, out global::ElvaRo.WPF.Charting.PointFloat nearestPos, out float distance)
	{
		PointDouble2D value = rbrkjRD(pos.ToRenderingType(), cursor, out PointFloat coord, out distance);
		nearestPos = coord.ToChartType();
		return value;
	}

	private PointDouble2D rbrkjRD(PointFloat position, DataCursor cursor, out PointFloat nearestPosition, out float distance)
	{
		distance = float.MaxValue;
		PointFloat nearest = new PointFloat(float.NaN, float.NaN);
		PointDouble2D value = new PointDouble2D(double.NaN, double.NaN);
		nearestPosition = nearest;

		if (rbnws == null || !m_bVisible || m_iPointCount < 1)
		{
			return value;
		}

		int iSegmentIndex = m_axisX.GetRangeIndexAt(position.X);
		AxisRange segment = m_axisX.FindSegment((int)position.X, 0, iSegmentIndex, true);
		if (segment == null)
		{
			return value;
		}

		float minDistance = float.MaxValue;
		int iPointIndex = -1;
		RectangleRD segmentRect = segment.DrawRectangle;
		if (m_bLimitYToStackSegment)
		{
			float yTopCoordDIP, heightCoordDIP;
			m_axisY.GetGraphSegmentTopAndHeight(out yTopCoordDIP, out heightCoordDIP);
			segmentRect.Y = yTopCoordDIP;
			segmentRect.Height = heightCoordDIP;
		}

		// Snapping searches only the closed border vertices in screen space. The chosen index is
		// later mapped back to m_aPoints.
		if (cursor.m_bSnapToNearestDataPoint)
		{
			if (rbnwt != null)
			{
				for (int i = 0; i < rbnwt.Length; i++)
				{
					PointFloat point = rbnwt[i];
					if (!m_bLimitYToStackSegment || segmentRect.Contains(point))
					{
						float pointDistance = MathRoutines.RelativeDistanceOfPoints(position, point);
						if (pointDistance < minDistance)
						{
							minDistance = pointDistance;
							nearest.X = point.X;
							nearest.Y = point.Y;
							iPointIndex = i;
						}
					}
				}
			}
		}
		else if (MathRoutines.PointInsidePolygon(position, rbnws))
		{
			// Position is inside the polygon
			double xValue;
			m_axisX.CoordToValuePx((int)position.X, out xValue, false);
			double yValue;
			float yCoord = position.Y;
			if (m_bLimitYToStackSegment)
			{
				if (yCoord < segmentRect.Y)
				{
					yCoord = segmentRect.Y;
				}
				else if (segmentRect.Bottom < yCoord)
				{
					yCoord = segmentRect.Bottom;
				}
				m_axisY.CoordToValueNonDPI(yCoord, out yValue);
			}
			else
			{
				m_axisY.CoordToValueNonDPI(position.Y, out yValue);
			}
			value.X = xValue;
			value.Y = yValue;
			nearest.X = position.X;
			nearest.Y = yCoord;
			minDistance = 0f;
		}
		else if (rbnwt != null)
		{
			// Search nearest position on the border lines
			PointFloat[] line = new PointFloat[2];
			PointFloat previous = rbnwt[0];
			int iFoundIndex = 0;
			for (int i = 1; i < rbnwt.Length; i++)
			{
				PointFloat current = rbnwt[i];
				// The border search helpers of SeriesBaseXY take the public PointFloat.
				var clippedPoints = ClipLineToVisibleAreas(previous.ToChartType(), current.ToChartType(), segmentRect, segment, iSegmentIndex);
				var candidates = new List<global::ElvaRo.WPF.Charting.PointFloat>(rbnwt.Length);
				if (clippedPoints != null && 0 < clippedPoints.Count)
				{
					candidates.AddRange(clippedPoints);
				}
				line[0] = previous;
				line[1] = current;
				List<bool> onLine = MarkOriginalPoints(candidates, line.ToChartType());
				long lFoundIndex = -1L;
				var nearestChart = nearest.ToChartType();
				SolveNearestPointOnSegments(candidates, onLine, previous.X, i - 1, 1, current.X, i, 1, position.ToChartType(), ref nearestChart, ref lFoundIndex, ref iFoundIndex, ref minDistance);
				nearest = nearestChart.ToRenderingType();
				previous = current;
			}
		}

		// minDistance stays at MaxValue only when nothing was found, and then NaN values are
		// returned.
		if (minDistance < float.MaxValue)
		{
			double xValue, yValue;
			if (0 <= iPointIndex)
			{
				// rbnwt has one extra closing vertex when the polygon was auto-closed. That index
				// wraps to 0, which is the same point.
				if (m_aPoints.Length <= iPointIndex)
				{
					iPointIndex = 0;
				}
				xValue = m_aPoints[iPointIndex].X;
				yValue = m_aPoints[iPointIndex].Y;
			}
			else
			{
				m_axisX.CoordToValuePx((int)nearest.X, out xValue, false);
				m_axisY.CoordToValueNonDPI(nearest.Y, out yValue);
			}
			value.X = xValue;
			value.Y = yValue;
			nearestPosition = nearest;
		}

		return value;
	}

	public override string ToString()
	{
		return "";
	}
	#endregion

	#region Public properties

	/// <summary>
	/// Antialias area draw
	/// </summary>
	[System.ComponentModel.Description("Antialias area draw.")]
	public bool Antialias
	{
		get { return m_bAntialias; }
		set
		{
			m_bAntialias = value;
			OnPropertyChanged(this, this, 32u, "");
		}
	}

	/// <summary>
	/// Series title
	/// </summary>
	[Description("Series title.")]
	public PolygonSeriesTitle Title
	{
		get { return m_title; }
		set
		{
			SetTitle(value);
			OnPropertyChanged(this, this, 0u, "");
		}
	}

	/// <summary>
	/// Polygon fill
	/// </summary>
	[Description("Polygon fill.")]
	public Fill Fill
	{
		get { return m_fill; }
		set
		{
			SetFill(value);
			OnPropertyChanged(this, this, 32u, "");
		}
	}

	/// <summary>
	/// Border style
	/// </summary>
	[Description("Border style.")]
	public LineStyle Border
	{
		get { return m_lineStyle; }
		set
		{
			SetBorder(value);
			OnPropertyChanged(this, this, 32u, "");
		}
	}

	/// <summary>
	/// Show border
	/// </summary>
	[Description("Show border.")]
	public bool BorderVisible
	{
		get { return m_bBorderVisible; }
		set
		{
			m_bBorderVisible = value;
			OnPropertyChanged(this, this, 32u, "");
		}
	}

	/// <summary>
	/// Series points
	/// </summary>
	[Description("Series points.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public PointDouble2D[] Points
	{
		get { return m_aPoints; }
		set
		{
			SetPoints(value);
			OnPropertyChanged(this, this, 32u, "");
		}
	}

	/// <summary>
	/// Simple highlight color
	/// </summary>
	[Description("Simple highlight color when user interactive device is over.")]
	public System.Windows.Media.Color SimpleHighlightColor
	{
		get { return m_colorSimpleHighlightUI; }
		set
		{
			SetStartColor(value);
			OnPropertyChanged(this, this, 32u, "");
		}
	}

	/// <summary>
	/// Behind series
	/// </summary>
	[Description("Draw behind series.")]
	public bool Behind
	{
		get { return m_bBehind; }
		set { m_bBehind = value; OnPropertyChanged(this, this, 0u, ""); }
	}

	/// <summary>
	/// Series statistics
	/// </summary>
	[System.ComponentModel.Description("Statistics of the line series.")]
	public LineSeriesStat Statistics
	{
		get { return this.m_stat; }
	}

	/// <summary>
	/// Intersections of polygon lines is allowed?
	/// </summary>
	[Description("Intersections of polygon lines is allowed.")]
	public bool IntersectionsAllowed
	{
		get { return this.m_intersectionsAllowed; }
		set
		{
			this.m_intersectionsAllowed = value;
			this.OnPropertyChanged(this, this, 32u, "");
		}
	}

	/// <summary>
	/// Is cursor tracking enabled?
	/// </summary>
	[Description("Cursor tracking enabled.")]
	public bool CursorTrackEnabled
	{
		get { return m_bEnableCursorTracking; }
		set { m_bEnableCursorTracking = value; OnPropertyChanged(this, this, 0u, ""); }
	}
	#endregion

	/// <summary>
	/// Parses CSV lines into series points.
	/// </summary>
	private sealed class CsvLineParser
	{
		public char m_separator;
		public PolygonSeries m_series;
		public List<PointDouble2D> m_points;

		internal bool ParseLine(string line)
		{
			string[] values = line.Split(new char[] { m_separator });
			// A line must hold exactly two fields. Any other shape is rejected and reported back
			// to the loader.
			if (values.Length != 2)
			{
				return false;
			}

			PointDouble2D point = default(PointDouble2D);
			point.X = m_series.ConvertStringToDouble(values[0]);
			point.Y = m_series.ConvertStringToDouble(values[1]);
			m_points.Add(point);
			return true;
		}
	}
}
}
