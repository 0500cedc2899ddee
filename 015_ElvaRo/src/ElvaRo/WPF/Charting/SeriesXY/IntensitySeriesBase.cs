using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Titles;
using ElvaRo.WPF.Charting.Views.ViewXY;

namespace ElvaRo.WPF.Charting.SeriesXY
{
	/// <summary>
	/// Base class of the intensity series (grid and mesh): their data, palette, fill, wireframe,
	/// contour and stencil settings, and the draw data that the chart renders for them.
	/// </summary>
	[Serializable]
	[Description("Base class of the intensity series.")]
	public abstract class IntensitySeriesBase : SeriesBaseXY
	{
		#region Dependency properties

		/// <summary>
		/// Value-range palette. This is a dependency property.
		/// </summary>
		public static readonly DependencyProperty ValueRangePaletteProperty =
			DependencyProperty.Register("ValueRangePalette", typeof(ValueRangePalette), typeof(IntensitySeriesBase), new PropertyMetadata(null, ValueRangePaletteChanged));

		/// <summary>
		/// Gets or sets the value-range palette. This is a dependency property.
		/// </summary>
		public ValueRangePalette ValueRangePalette
		{
			get => (ValueRangePalette)GetValue(ValueRangePaletteProperty);
			set => SetValue(ValueRangePaletteProperty, value);
		}

		internal static void ValueRangePaletteChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var series = (IntensitySeriesBase)d;
			var newValue = (ValueRangePalette)e.NewValue;
			if (series.m_palette == newValue || newValue == null)
				return;
			series.m_palette = newValue;
			series.m_palette.SetNewParent(series);
			series.OnPropertyChanged(series, series, 0, "");
		}

		#endregion

		#region Settings

		internal SeriesTitle m_title;
		internal ValueRangePalette m_palette;
		internal IntensityFillStyle m_fillStyle = IntensityFillStyle.Paletted;
		internal SurfaceWireframeType m_wireframeType = SurfaceWireframeType.None;
		internal LineStyle m_lineStyleWireframe;
		internal ContourLineTypeXY m_contourLineType = ContourLineTypeXY.None;
		internal LineStyle m_contourLineStyle;
		internal ContourLineLabels m_contourLabelsOptions;
		internal double m_dFastContourZoneRange = 5;
		internal bool m_bUseCrossTriangulating;
		internal IntensitySeriesStencil m_intensitySeriesStencil;
		internal string m_strUnitsText = "Units";
		internal string m_strLegendBoxValuesFormat = "0.0";
		internal AxisValueType m_valueType = AxisValueType.Number;
		internal bool m_bFullInterpolation; // set by ZoomBar; nothing reads it
		internal bool m_bShowNodes; // set by ZoomBar; nothing reads it
		internal IntensitySeriesOptimization m_optimization; // set by ZoomBar; nothing reads it

		#endregion

		#region Data

		/// <summary>
		/// Data points, indexed [column, row].
		/// </summary>
		internal IntensityPoint[,] m_data;
		/// <summary>
		/// Fast data of the pixel rendering: values, and ARGB colours, one array a column or row.
		/// </summary>
		internal double[][] m_aFastValuesData;
		internal int[][] m_aFastColorsData;
		internal int m_iSizeX;
		internal int m_iSizeY;

		#endregion

		#region Cursor and rendering state

		[NonSerialized]
		internal PointFloat[][] m_renderingPoints;
		internal int m_iCursoredCol = -1;
		internal int m_iCursoredRow = -1;
		internal double m_dCursoredValue;
		internal ColorRD m_colorCursored;
		// Which values the data cursor lists for this series (DataCursorXY's result rows test its flags). Nothing sets it:
		// an internal field with no public property, as for the axes' m_colorGrid; it holds the enum's own Default (X, Y,
		// value and colour). Serialized, so a loaded series keeps it.
		internal IntensitySeriesCursorData m_IntensitySeriesCursorData = IntensitySeriesCursorData.Default;
		internal bool m_bColorInterpolation;
		internal bool m_intensityGridIsTooBig;

		// The chart's draw state on the series (LightningChart.IntensitySeries, LanneRen.LegendBoxXY), with the plain names in the comments.
		// Page 0 lists hold one PagedDrawData per X-axis range.
		internal ColorRD rbnnx = ColorRD.Green;	// m_toneColor
		[NonSerialized] internal bool[] rbnem = new bool[] { true, true };	// m_aHasPointsChangedSinceLastDrawdataUpdate
		[NonSerialized] internal List<PagedDrawData> rbnny = new List<PagedDrawData>();	// m_ddIntensity0
		[NonSerialized] internal DrawData rbnnz;	// m_ddIntensity1
		[NonSerialized] internal List<PagedDrawData> rbnoa = new List<PagedDrawData>();	// m_ddIntensityCross0
		[NonSerialized] internal DrawData rbnob;	// m_ddIntensityCross1
		[NonSerialized] internal List<PagedDrawData> rbnoc = new List<PagedDrawData>();	// m_ddWireframe0
		[NonSerialized] internal DrawData rbnod;	// m_ddWireframe1
		[NonSerialized] internal List<PagedDrawData> rbnoe = new List<PagedDrawData>();	// m_aDDContourLines0
		[NonSerialized] internal List<DrawData> rbnof;	// m_aDDContourLines1
		[NonSerialized] internal List<PagedDrawData> rbnog = new List<PagedDrawData>();	// m_ddNodes0
		[NonSerialized] internal DrawData rbnoh;	// m_ddNodes1
		[NonSerialized] internal object rbnoi, rbnoj;	// m_vbStaticSurface0/1
		[NonSerialized] internal object rbnok, rbnol;	// m_ibStaticSurface0/1
		[NonSerialized] internal object rbnom, rbnon;	// m_ibStaticSurfaceCross0/1
		[NonSerialized] internal int rbnop;	// m_iVertexStrideSize
		internal IntensityGridValuesDataOrder rbnow = IntensityGridValuesDataOrder.ColumnsRows;	// m_fastDataOrder (order of the fast data arrays)
		[NonSerialized] internal int m_staticSurfaceDrawDataType;
		[NonSerialized] internal List<BatchTextDrawItem> rbnox, rbnoy;	// m_aDDContourLabels0/1

		/// <summary>
		/// Page whose axis range holds the active X range; if none does, a
		/// page is appended to every page list, so one index is valid in each.
		/// </summary>
		internal int rbnps()
		{
			for (int i = 0; i < rbnny.Count; ++i)
			{
				if (rbnny[i].Contains(m_axisX.m_activeAxisRange))
					return i;
			}
			rbnny.Add(new PagedDrawData(m_axisX.m_activeAxisRange));
			rbnoa.Add(new PagedDrawData(m_axisX.m_activeAxisRange));
			rbnoc.Add(new PagedDrawData(m_axisX.m_activeAxisRange));
			rbnog.Add(new PagedDrawData(m_axisX.m_activeAxisRange));
			rbnoe.Add(new PagedDrawData(m_axisX.m_activeAxisRange));
			return rbnny.Count - 1;
		}

		#endregion

		/// <summary>
		/// Constructor.
		/// </summary>
		protected IntensitySeriesBase()
			: base()
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="owner">The ViewXY object that owns the series.</param>
		protected IntensitySeriesBase(ViewXY owner)
			: base(owner)
		{
		}

		protected override void Construct()
		{
			base.Construct();
			m_palette = new ValueRangePalette(this);
			m_lineStyleWireframe = new LineStyle(this);
			m_contourLineStyle = new LineStyle(this);
			m_contourLabelsOptions = new ContourLineLabels(this);
			m_intensitySeriesStencil = new IntensitySeriesStencil(this);
		}

		protected override void CreateTitle()
		{
			base.CreateTitle();
			if (m_title != null)
				m_title.Dispose();
			m_title = new SeriesTitle(this);
		}

		/// <summary>
		/// Clears the intensity data.
		/// </summary>
		public override void Clear()
		{
			m_data = null;
			m_aFastValuesData = null;
			m_aFastColorsData = null;
			FreeDrawData(false);
		}

		/// <summary>
		/// Creates a new, empty data array of the given size. IntensityGridSeries overrides it;
		/// SurfaceSeries3DBase.CreateNewDataArray does the same for the surfaces.
		/// </summary>
		public virtual void CreateNewDataArray(int sizeX, int sizeY)
		{
			m_data = new IntensityPoint[sizeX, sizeY];
			m_iSizeX = sizeX;
			m_iSizeY = sizeY;
			FreeDrawData(false);
		}

		// The public data surface that the ZoomBar (copies Data, SizeX, SizeY and Fill from series to series, then calls
		// InvalidateData) and the trading Heatmap (SetSize with the array's dimensions, Data, InvalidateData) use, over the
		// fields above, keeping size and data in step as CreateNewDataArray does.

		/// <summary>Number of data columns (X).</summary>
		[Description("Number of data columns (X).")]
		public int SizeX
		{
			get { return m_iSizeX; }
			set { m_iSizeX = value; }
		}

		/// <summary>Number of data rows (Y).</summary>
		[Description("Number of data rows (Y).")]
		public int SizeY
		{
			get { return m_iSizeY; }
			set { m_iSizeY = value; }
		}

		/// <summary>
		/// Sets the data size (columns, rows); Data is then assigned with an array of that size.
		/// </summary>
		public void SetSize(int sizeX, int sizeY)
		{
			m_iSizeX = sizeX;
			m_iSizeY = sizeY;
		}

		/// <summary>Fill style.</summary>
		[Description("Fill style.")]
		public IntensityFillStyle Fill
		{
			get { return m_fillStyle; }
			set
			{
				m_fillStyle = value;
				OnPropertyChanged(this, this, 32U, "");
			}
		}

		// Set by the ZoomBar (copies them from series to series) and the trading Heatmap, over the fields above (the
		// public enums), in the form of Fill.

		/// <summary>Wireframe type.</summary>
		[Description("Wireframe type.")]
		public SurfaceWireframeType WireframeType
		{
			get { return m_wireframeType; }
			set
			{
				m_wireframeType = value;
				OnPropertyChanged(this, this, 32U, "");
			}
		}

		/// <summary>Contour line type.</summary>
		[Description("Contour line type.")]
		public ContourLineTypeXY ContourLineType
		{
			get { return m_contourLineType; }
			set
			{
				m_contourLineType = value;
				OnPropertyChanged(this, this, 32U, "");
			}
		}

		/// <summary>Full interpolation.</summary>
		[Description("Full interpolation.")]
		public bool FullInterpolation
		{
			get { return m_bFullInterpolation; }
			set
			{
				m_bFullInterpolation = value;
				OnPropertyChanged(this, this, 32U, "");
			}
		}

		/// <summary>Show nodes.</summary>
		[Description("Show nodes.")]
		public bool ShowNodes
		{
			get { return m_bShowNodes; }
			set
			{
				m_bShowNodes = value;
				OnPropertyChanged(this, this, 32U, "");
			}
		}

		/// <summary>Performance optimization.</summary>
		[Description("Intensity series performance optimization.")]
		public IntensitySeriesOptimization Optimization
		{
			get { return m_optimization; }
			set
			{
				m_optimization = value;
				OnPropertyChanged(this, this, 32U, "");
			}
		}

		/// <summary>
		/// The data, indexed [column (X), row (Y)]. InvalidateData makes the chart take new values.
		/// </summary>
		[Description("The data, indexed [column (X), row (Y)].")]
		public IntensityPoint[,] Data
		{
			get { return m_data; }
			set { SetData(value); }
		}

		/// <summary>
		/// Value of the data point at column (X) i, row (Y) j. Read by the trading data cursor.
		/// </summary>
		public double GetDataValue(int i, int j)
		{
			return m_data[i, j].Value;
		}

		/// <summary>
		/// Series title. Read by the trading Heatmap (the field is created by CreateTitle).
		/// </summary>
		[Description("Series title.")]
		public SeriesTitle Title
		{
			get { return m_title; }
		}

		/// <summary>
		/// Stores a data array given as a whole; the size follows its dimensions.
		/// </summary>
		internal virtual void SetData(IntensityPoint[,] data)
		{
			m_data = data;
			if (data != null)
			{
				m_iSizeX = data.GetLength(0);
				m_iSizeY = data.GetLength(1);
			}
		}

		/// <summary>
		/// Gets the X, Y and value ranges of the data; false when the series holds no data.
		public virtual bool GetMinimumsAndMaximums(out double minX, out double maxX, out double minY, out double maxY,
			out double minValue, out double maxValue)
		{
			minX = maxX = minY = maxY = minValue = maxValue = 0;
			return false;
		}

		/// <summary>
		/// Rebuilds the draw data of the sweep page for the X range and the Y axis segment.
		/// </summary>
		internal virtual void rbmkd(double xAxisMin, double xAxisMax, int sweepPageIndex, float graphSegmentTop, float graphSegmentHeight)
		{
		}

		/// <summary>
		/// A reference point may lie between the segments of stacked Y axes: limits its Y
		/// coordinate to the segment of the series' own Y axis.
		/// </summary>
		internal void GetGrapAreaAndLimitPosOnYStackSegmentIfNecessary(AxisRange axisRange, ref PointFloat refPos)
		{
			float segmentTop, segmentHeight;
			if (m_axisY == null || !m_axisY.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight))
				return;
			if (refPos.Y < segmentTop)
				refPos.Y = segmentTop;
			else if (refPos.Y > segmentTop + segmentHeight)
				refPos.Y = segmentTop + segmentHeight;
		}

		/// <summary>
		/// Rebuilds the draw data of the additive and subtractive stencil areas.
		/// </summary>
		internal void InvalidateStencil()
		{
			if (m_intensitySeriesStencil != null)
				m_intensitySeriesStencil.Invalidate();
		}

		/// <summary>
		/// True when the fill or the contour lines are drawn by the intensity effect: paletted or
		/// toned fill, or the fast contour zones.
		/// </summary>
		internal bool NeedsAnEffect()
		{
			return m_fillStyle == IntensityFillStyle.Paletted || m_fillStyle == IntensityFillStyle.Toned
				|| m_contourLineType == ContourLineTypeXY.FastColorZones || m_contourLineType == ContourLineTypeXY.FastPalettedZones;
		}
	}
}
