// IntensitySeriesBase: the base of IntensityGridSeries and IntensityMeshSeries, with the members that they and the
// intensity drawing, legend box and stencil code use; it keeps paged draw data as PolygonSeries does.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;

using AxisRange = global::tasqq;
namespace ElvaRo.WPF.ChartingMVVM.SeriesXY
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

		// The public settings and data surface that the ZoomBar (CustomControls/ZoomBar.xaml.cs :1793-1848) copies from the
		// master chart's intensity series to its own; a change rebuilds the draw data (CachedDataMustBeRecalculated = 32).
		// FullInterpolation, ShowNodes and Optimization are only kept (nothing reads them).
		internal bool m_bFullInterpolation;
		internal bool m_bShowNodes;
		internal IntensitySeriesOptimization m_optimization;

		/// <summary>Number of data columns (X).</summary>
		public int SizeX
		{
			get { return m_iSizeX; }
			set { m_iSizeX = value; }
		}

		/// <summary>Number of data rows (Y).</summary>
		public int SizeY
		{
			get { return m_iSizeY; }
			set { m_iSizeY = value; }
		}

		/// <summary>The data, indexed [column (X), row (Y)]. InvalidateData makes the chart take new values.</summary>
		public IntensityPoint[,] Data
		{
			get { return m_data; }
			set
			{
				m_data = value;
				if (value != null)
				{
					m_iSizeX = value.GetLength(0);
					m_iSizeY = value.GetLength(1);
				}
			}
		}

		/// <summary>Fill style.</summary>
		public IntensityFillStyle Fill
		{
			get { return m_fillStyle; }
			set { m_fillStyle = value; InvalidateChart((uint)ChartNodeRenderFlag.CachedDataMustBeRecalculated, null); }
		}

		/// <summary>Wireframe type.</summary>
		public SurfaceWireframeType WireframeType
		{
			get { return m_wireframeType; }
			set { m_wireframeType = value; InvalidateChart((uint)ChartNodeRenderFlag.CachedDataMustBeRecalculated, null); }
		}

		/// <summary>Contour line type.</summary>
		public ContourLineTypeXY ContourLineType
		{
			get { return m_contourLineType; }
			set { m_contourLineType = value; InvalidateChart((uint)ChartNodeRenderFlag.CachedDataMustBeRecalculated, null); }
		}

		/// <summary>Full interpolation.</summary>
		public bool FullInterpolation
		{
			get { return m_bFullInterpolation; }
			set { m_bFullInterpolation = value; InvalidateChart((uint)ChartNodeRenderFlag.CachedDataMustBeRecalculated, null); }
		}

		/// <summary>Show nodes.</summary>
		public bool ShowNodes
		{
			get { return m_bShowNodes; }
			set { m_bShowNodes = value; InvalidateChart((uint)ChartNodeRenderFlag.CachedDataMustBeRecalculated, null); }
		}

		/// <summary>Performance optimization.</summary>
		public IntensitySeriesOptimization Optimization
		{
			get { return m_optimization; }
			set { m_optimization = value; InvalidateChart((uint)ChartNodeRenderFlag.CachedDataMustBeRecalculated, null); }
		}

		internal static void ValueRangePaletteChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var series = (IntensitySeriesBase)d;
			var newValue = (ValueRangePalette)e.NewValue;
			if (series.m_palette == newValue || newValue == null)
				return;
			series.m_palette = newValue;
			series.m_palette.SetSubNodeOwners(series);
			series.InvalidateChart((uint)ChartNodeRenderFlag.CachedDataMustBeRecalculated, null); // the palette is baked into the cached draw data
		}

		#endregion

		#region Settings

		internal SeriesTitle m_title;
		internal ValueRangePalette m_palette;
		internal IntensityFillStyle m_fillStyle = IntensityFillStyle.Paletted;
		internal ColorRD m_toneColor = ColorRD.Green;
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

		#endregion

		#region Data

		/// <summary>
		/// Data points, indexed [column, row].
		/// </summary>
		internal IntensityPoint[,] m_data;
		/// <summary>
		/// Fast data of the pixel rendering: values, and ARGB colours, one list or array a column or row.
		/// </summary>
		internal double[][] m_aFastValuesData; // IntensityGridSeries reads values as [col][row] doubles
		internal int[][] m_aFastColorsData;
		internal IntensityGridValuesDataOrder m_fastDataOrder = IntensityGridValuesDataOrder.ColumnsRows;
		internal int m_iSizeX;
		internal int m_iSizeY;

		#endregion

		#region Cursor and rendering state

		[NonSerialized]
		internal PointFloat[][] m_renderingPoints;
		internal int m_iCursoredCol = -1;
		internal int m_iCursoredRow = -1;
		internal float m_fCursoredCellWidth;
		internal float m_fCursoredCellHeight;
		internal double m_dCursoredValue;
		internal ColorRD m_colorCursored;
		// Which values the data cursor lists for this series (DataCursorXY's result rows test its flags): an internal field
		// with no public property, holding the enum's own Default (X, Y, value and colour).
		internal IntensitySeriesCursorData m_IntensitySeriesCursorData = IntensitySeriesCursorData.Default;
		internal bool m_bColorInterpolation;
		internal float m_fColorInterpolationOffsetX;
		internal float m_fColorInterpolationOffsetY;
		internal int m_iLastTexture = -1;
		internal bool m_bLastTransponedBitmapData;
		internal bool m_bPixelDDNeedUpdate = true;
		internal bool m_intensityGridIsTooBig;
		internal bool[] m_aHasPointsChangedSinceLastDrawdataUpdate = new bool[] { true, true };

		#endregion

		#region Draw data (sweep page 0 keeps one entry a page, page 1 one set)

		[NonSerialized]
		internal List<PagedDrawData> m_ddIntensity0 = new List<PagedDrawData>();
		[NonSerialized]
		internal DrawData m_ddIntensity1;
		[NonSerialized]
		internal List<PagedDrawData> m_ddIntensityCross0 = new List<PagedDrawData>();
		[NonSerialized]
		internal DrawData m_ddIntensityCross1;
		[NonSerialized]
		internal List<PagedDrawData> m_ddWireframe0 = new List<PagedDrawData>();
		[NonSerialized]
		internal DrawData m_ddWireframe1;
		[NonSerialized]
		internal List<PagedDrawData> m_ddNodes0 = new List<PagedDrawData>();
		[NonSerialized]
		internal DrawData m_ddNodes1;
		[NonSerialized]
		internal List<PagedDrawData> m_aDDContourLines0 = new List<PagedDrawData>();
		[NonSerialized]
		internal List<DrawData> m_aDDContourLines1;
		[NonSerialized]
		internal List<BatchTextDrawItem> m_aDDContourLabels0;
		[NonSerialized]
		internal List<BatchTextDrawItem> m_aDDContourLabels1;
		[NonSerialized]
		internal object m_vbStaticSurface0;
		[NonSerialized]
		internal object m_vbStaticSurface1;
		[NonSerialized]
		internal object m_ibStaticSurface0;
		[NonSerialized]
		internal object m_ibStaticSurface1;
		[NonSerialized]
		internal object m_ibStaticSurfaceCross0;
		[NonSerialized]
		internal object m_ibStaticSurfaceCross1;
		internal int m_staticSurfaceDrawDataType;
		internal int m_iVertexStrideSize;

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
		/// Gets the X, Y and value ranges of the data; false when the series holds no data.
		/// </summary>
		public virtual bool GetMinimumsAndMaximums(out double minX, out double maxX, out double minY, out double maxY,
			out double minValue, out double maxValue)
		{
			minX = maxX = minY = maxY = minValue = maxValue = 0;
			return false;
		}

		/// <summary>
		/// Rebuilds the draw data of the sweep page for the X range and the Y axis segment.
		/// </summary>
		internal virtual void RebuildDrawData(double xAxisMin, double xAxisMax, int sweepPageIndex, float graphSegmentTop, float graphSegmentHeight)
		{
		}

		/// <summary>
		/// Returns the page whose axis range holds the active X range; if none does, a page is
		/// appended to every page list, so one index is valid in each.
		/// </summary>
		internal int GetAndAddActivePageIndex()
		{
			for (int i = 0; i < m_ddIntensity0.Count; ++i)
			{
				if (m_ddIntensity0[i].Contains(m_axisX.m_activeAxisRange))
					return i;
			}
			m_ddIntensity0.Add(new PagedDrawData(m_axisX.m_activeAxisRange));
			m_ddIntensityCross0.Add(new PagedDrawData(m_axisX.m_activeAxisRange));
			m_ddWireframe0.Add(new PagedDrawData(m_axisX.m_activeAxisRange));
			m_ddNodes0.Add(new PagedDrawData(m_axisX.m_activeAxisRange));
			m_aDDContourLines0.Add(new PagedDrawData(m_axisX.m_activeAxisRange));
			return m_ddIntensity0.Count - 1;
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
			if (m_intensitySeriesStencil == null)
				return;
			foreach (var area in m_intensitySeriesStencil.m_listAdditiveStencilData)
				area.ProcessStencil();
			foreach (var area in m_intensitySeriesStencil.m_listSubtractiveStencilData)
				area.ProcessStencil();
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
