/*
 * Declares named, serializable subclasses of List<T> for the element types used by the XY, polar,
 * Smith, 3D pie, 3D series and map parts of the chart, plus a few for plain values. Each list
 * class has only a parameterless constructor that calls the base constructor, so it adds no
 * behavior: items are added, removed and ordered exactly as in List<T>. The file ends with three
 * Range<T> subclasses that fix the element type and offer constructors with or without an owner
 * node.
 */
using System;
using System.Collections.Generic;

using ElvaRo.WPF.Charting.EventMarkers;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Views.ViewXY;
using ElvaRo.WPF.Charting.SeriesPolar;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Maps;
using ElvaRo.WPF.Charting.Views.ViewPie3D;
using System.Windows.Media;
using ElvaRo.WPF.Charting.Annotations;
using ElvaRo.WPF.Charting.SeriesSmith;
using ElvaRo.WPF.Charting.Series3D;

namespace ElvaRo.WPF.Charting {
	#region Lists
	#region XY

	/// <summary>
	/// The attribute is repeated on every subclass because SerializableAttribute is not inherited;
	/// List&lt;T&gt; is itself serializable, so each subclass needs only its own mark.
	/// </summary>
	[Serializable]
	public class StockSeriesList : List<StockSeries> {
		public StockSeriesList() : base() {; }
	}

	[Serializable]
	public class LineCollectionList : List<LineCollection> {
		public LineCollectionList() : base() {; }
	}
	[Serializable]
	public class IntensityGridSeriesList : List<IntensityGridSeries> {
		public IntensityGridSeriesList() : base() {; }
	}
	[Serializable]
	public class IntensityMeshSeriesList : List<IntensityMeshSeries> {
		public IntensityMeshSeriesList() : base() {; }
	}
	[Serializable]
	public class HighLowSeriesList : List<HighLowSeries> {
		public HighLowSeriesList() : base() {; }
	}
	[Serializable]
	public class AreaSeriesList : List<AreaSeries> {
		public AreaSeriesList() : base() {; }
	}
	[Serializable]
	public class ConstantLineList : List<ConstantLine> {
		public ConstantLineList() : base() {; }
	}
	[Serializable]
	public class BandList : List<Band> {
		public BandList() : base() {; }
	}
	[Serializable]
	public class BarSeriesList : List<BarSeries> {
		public BarSeriesList() : base() {; }
	}
	[Serializable]
	public class PolygonSeriesList : List<PolygonSeries> {
		public PolygonSeriesList() : base() {; }
	}
	[Serializable]
	public class LineSeriesCursorList : List<LineSeriesCursor> {
		public LineSeriesCursorList() : base() {; }
	}
	[Serializable]
	public class ChartEventMarkerList : List<ChartEventMarker> {
		public ChartEventMarkerList() : base() {; }
	}
	[Serializable]
	public class LegendBoxXYList : List<LegendBoxXY> {
		public LegendBoxXYList() : base() {; }
	}

	[Serializable]
	public class SampleDataSeriesList : List<SampleDataSeries> {
		public SampleDataSeriesList() : base() {; }
	}
	[Serializable]
	public class SampleDataBlockSeriesList : List<SampleDataBlockSeries> {
		public SampleDataBlockSeriesList() : base() {; }
	}

	[Serializable]
	public class LiteLineSeriesList : List<LiteLineSeries> {
		public LiteLineSeriesList() : base() {; }
	}

	[Serializable]
	public class LiteFreeformLineSeriesList : List<LiteFreeformLineSeries> {
		public LiteFreeformLineSeriesList() : base() {; }
	}

	[Serializable]
	public class DigitalLineSeriesList : List<DigitalLineSeries> {
		public DigitalLineSeriesList() : base() {; }
	}
    /// <summary>
    /// Like every list here, it starts empty because it calls List&lt;T&gt;'s parameterless
    /// constructor; no capacity is preset.
    /// </summary>
    [Serializable]
    public class MapBackgroundList : List<MapBackground>
    {
        public MapBackgroundList()
            : base()
        {; }
    }
    [Serializable]
    public class TileLayerList : List<TileLayer>
    {
        public TileLayerList()
            : base()
        {; }
    }
    [Serializable]
    public class PopulationCategoryList : List<PopulationCategory>
    {
        public PopulationCategoryList()
            : base()
        {; }
    }
    #endregion
	#region Polar

	/// <summary>
	/// The list does not link its items to an owner node, so adding an item here changes nothing on
	/// the item itself.
	/// </summary>
	[Serializable]
	public class AxisPolarList : List<AxisPolar> {
		public AxisPolarList() : base() { ;}
	}
	[Serializable]
	public class PointLineSeriesPolarList : List<PointLineSeriesPolar> {
		public PointLineSeriesPolarList() : base() {; }
	}
	[Serializable]
	public class AreaSeriesPolarList : List<AreaSeriesPolar> {
		public AreaSeriesPolarList() : base() {; }
	}
	[Serializable]
	public class IntensityGridSeriesPolarList : List<IntensityGridSeriesPolar> {
		public IntensityGridSeriesPolarList() : base() {; }
	}
	[Serializable]
	public class PolarEventMarkerList : List<PolarEventMarker> {
		public PolarEventMarkerList() : base() {; }
	}

	[Serializable]
	public class AnnotationPolarList : List<AnnotationPolar> {
		public AnnotationPolarList() : base() {; }
	}
	[Serializable]
	public class SectorList : List<Sector> {
		public SectorList() : base() {; }
	}
	#endregion
	#region Smith
	/// <summary>
	/// Smith lists follow the same pattern. As in List&lt;T&gt;, duplicate entries are accepted,
	/// and so are nulls for reference element types.
	/// </summary>
	[Serializable]
	public class PointLineSeriesSmithList : List<PointLineSeriesSmith> {
		public PointLineSeriesSmithList()
			: base() {; }
	}

	[Serializable]
	public class SmithEventMarkerList : List<SmithEventMarker> {
		public SmithEventMarkerList()
			: base() {; }
	}

	[Serializable]
	public class AnnotationSmithList : List<AnnotationSmith> {
		public AnnotationSmithList()
			: base() {; }
	}

	[Serializable]
	public class GridOptionsSmithExtraLineList : List<GridOptionsSmithExtraLine> {
		public GridOptionsSmithExtraLineList()
			: base() {; }
	}
	#endregion
	#region ViewPie3D
	[Serializable]
	public class PieSliceList : List<PieSlice> {
		public PieSliceList() : base() { ;}
	}
	[Serializable]
	public class Annotation3DPieList : List<Annotation3DPie> {
		public Annotation3DPieList() : base() {; }
	}
	#endregion
	#region Series3D
	[Serializable]
	public class SeriesEventMarkerList : List<SeriesEventMarker>
	{
		public SeriesEventMarkerList() : base() { ;}
	}
	#endregion
	#region Map
	/// <summary>
	/// Steps are kept in insertion order; this class sorts nothing.
	/// </summary>
	[Serializable]
	public class PaletteStepList : List<PaletteStep>
	{
		public PaletteStepList() : base() { ;}
	}
	[Serializable]
	public class StencilAreaList : List<StencilArea>
	{
		public StencilAreaList() : base() { ;}
	}
	[Serializable]
	public class MapHeaderList : List<MapHeader>
	{
		public MapHeaderList() : base() { ;}
	}
	#endregion
    #region Other
    [Serializable]
    public class ClipAreaList : List<ClipArea>
    {
        public ClipAreaList() : base() { ;}
    }
    /// <summary>
    /// Color is a value type, so ColorList stores copies. Changing a Color read from the list
    /// leaves the stored element as it was until the new value is written back.
    /// </summary>
    [Serializable]
	public class ColorList : List<Color>
	{
		public ColorList() : base() { ;}
	}

	[Serializable]
	public class IntList : List<int>
	{
        public IntList() : base() { ;}
	}

	/// <summary>
	/// Holds a list of lists: each element is a separate PointDouble2DList, so inner lists can
	/// differ in length or be null. For example, one inner list can hold 3 points while another
	/// holds 0.
	/// </summary>
	[Serializable]
	public class PointDouble2DArrayList :List< PointDouble2DList>
	{
        public PointDouble2DArrayList() : base() { ;}
	}

	[Serializable]
	public class PointDouble2DList : List<PointDouble2D>
	{
        public PointDouble2DList() : base() { ;}
	}

	[Serializable]
	public class boolList : List<bool>
	{
        public boolList() : base() { ;}
	}
    [Serializable]
    public class ImageLayerList : List<ImageLayer>
	{
        public ImageLayerList() : base() { ;}
	}
    #endregion
	#endregion

	#region IntRange

	/// <summary>
	/// Range&lt;int&gt; with the element type fixed. The two-argument constructor passes a null
	/// owner, and the parameterless one defers wholly to the base.
	/// </summary>
	[Serializable]
	public class IntRange : Range<int> {
		/// <summary>
		/// Min and max pass through unchanged: new IntRange(owner, 5, 2) reaches the base with min
		/// 5 and max 2, and any ordering rule is left to Range&lt;T&gt;.
		/// </summary>
		public IntRange(IChartNode owner, int min, int max)
			: base(owner, min, max) {;}
		public IntRange(int min, int max)
			: base(null, min, max) { ;}
		public IntRange():
			base() { ;}
	}
	#endregion

	#region PointRGBRange

	/// <summary>
	/// Same three constructors as IntRange, for PointRGB bounds.
	/// </summary>
	[Serializable]
	public class PointRGBRange : Range<PointRGB> {
		public PointRGBRange(IChartNode owner, PointRGB min, PointRGB max)
			: base(owner, min, max) {;}
		public PointRGBRange(PointRGB min, PointRGB max)
			: base(null, min, max) { ;}
		public PointRGBRange():
			base() { ;}
	}
	#endregion

	#region PointDoubleXYZRange

	/// <summary>
	/// PointDoubleXYZ bounds are passed as given. The two-argument form creates an ownerless range,
	/// and the parameterless form leaves the bounds to the base.
	/// </summary>
	[Serializable]
	public class PointDoubleXYZRange : Range<PointDoubleXYZ> {
		public PointDoubleXYZRange(IChartNode owner, PointDoubleXYZ min, PointDoubleXYZ max)
			: base(owner, min, max) {;}
		public PointDoubleXYZRange(PointDoubleXYZ min, PointDoubleXYZ max)
			: base(null, min, max) { ;}
		public PointDoubleXYZRange():
			base() { ;}
	}
	#endregion
}
