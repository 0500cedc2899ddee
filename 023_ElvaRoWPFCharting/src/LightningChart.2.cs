/*
 * Declares the base event argument type for chart events, one derived argument type carrying point
 * coordinates and colours, and a long set of named list types. Every list is a [Serializable]
 * subclass of List<T> for one item type and adds no members, so all of its behaviour comes from
 * List<T>. The names give each collection of axes, series, annotations, markers, lights and map
 * layers its own concrete type. RDLight3DList is the only internal one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ElvaRo.WPF.Charting.Series3D;
using ElvaRo.WPF.Charting.Maps;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.SeriesPolar;
using ElvaRo.WPF.Charting.SeriesSmith;
using ElvaRo.WPF.Charting.Views.ViewXY;
using ElvaRo.WPF.Charting.Views.View3D;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Annotations;
using ElvaRo.WPF.Charting.EventMarkers;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.Charting
{
	#region EventHandler
	/// <summary>
	/// Carries no data of its own; CustomLinePointColoringAndShapingBaseEventArgs derives from it.
	/// </summary>
	public class ChartEventArgs : EventArgs
	{
		#region Constructor
		public ChartEventArgs()
		{
		}
		#endregion
	}

	/// <summary>
	/// All members are public fields with no logic, so whoever fills or reads these args must keep
	/// the arrays and flags consistent.
	/// </summary>
	public class CustomLinePointColoringAndShapingBaseEventArgs : ChartEventArgs
	{
		public PointFloat[] Coords;
		public int[] Colors;
		/// <summary>
		/// The two CanModify flags are plain fields next to the arrays; nothing in this class stops
		/// a handler from writing to an array whose flag is false.
		/// </summary>
		public bool CanModifyCoords;
		public bool CanModifyColors;
		public int SweepPageIndex;
		/// <summary>
		/// HasDataPointIndices is separate from DataPointIndices and nothing here ties the two, so
		/// test the flag rather than relying on the array being null.
		/// </summary>
		public bool HasDataPointIndices;
		public int[] DataPointIndices;
	}
	#endregion
	#region Lists.
	/// <summary>
	/// The attribute only marks the list type; serializing a list with a formatter still needs each
	/// of its items to be serializable.
	/// </summary>
	[Serializable]
	public class HorizontalScrollBarList : List<HorizontalScrollBar>
	{
	}
	[Serializable]
	public class VerticalScrollBarList : List<VerticalScrollBar>
	{
	}
	[Serializable]
    public class CustomAxisTickList : List<CustomAxisTick>
	{
	}
	[Serializable]
	public class SurfaceMeshSeries3DList : List<SurfaceMeshSeries3D>
	{
	}
	[Serializable]
	public class SurfaceGridSeries3DList : List<SurfaceGridSeries3D>
	{
	}
	[Serializable]
	public class WaterfallSeries3DList : List<WaterfallSeries3D>
	{
	}
	[Serializable]
	public class PointLineSeries3DList : List<PointLineSeries3D>
	{
	}
	[Serializable]
	public class BarSeries3DList : List<BarSeries3D>
	{
	}
	[Serializable]
	public class MeshModelList : List<MeshModel>
	{
	}

	[Serializable]
	public class Rectangle3DList : List<Rectangle3D>
	{
	}

	[Serializable]
	public class Annotation3DList : List<Annotation3D>
	{
	}
	[Serializable]
	public class Polygon3DList : List<Polygon3D>
	{
	}
	[Serializable]
	public class VolumeModelList : List<VolumeModel>
	{
	}
	[Serializable]
	public class Light3DList : List<Light3D>
	{
        /// <summary>
        /// An explicit empty constructor, equivalent to the implicit default one.
        /// </summary>
        public Light3DList() {
        }
	}
	/// <summary>
	/// Internal, unlike every other list here, so it is not part of the public surface.
	/// </summary>
	[Serializable]
	internal class RDLight3DList : List<xtovp>
	{
	}
	/// <summary>
	/// Lists of AxisX, AxisY, ScaleBreak, AnnotationXY and YAxisSegment items; like the rest, these
	/// add nothing to List&lt;T&gt;.
	/// </summary>
	[Serializable]
	public class AxisXList : List<AxisX>
	{
	}
	[Serializable]
	public class AxisYList : List<AxisY>
	{
	}
	[Serializable]
	public class ScaleBreakList : List<ScaleBreak>
	{
	}
	[Serializable]
	public class AnnotationXYList : List<AnnotationXY>
	{
	}
	[Serializable]
	public class YAxisSegmentList : List<YAxisSegment>
	{
	}

	[Serializable]
	public class PointLineSeriesList : List<PointLineSeries>
	{
	}
	[Serializable]
	public class FreeformPointLineSeriesList : List<FreeformPointLineSeries>
	{
	}
	[Serializable]
	public class StockSeriesList : List<StockSeries>
	{
	}
	[Serializable]
	public class LineCollectionList : List<LineCollection>
	{
	}
	[Serializable]
	public class IntensityGridSeriesList : List<IntensityGridSeries>
	{
	}
	[Serializable]
	public class IntensityMeshSeriesList : List<IntensityMeshSeries>
	{
	}
	[Serializable]
	public class HighLowSeriesList : List<HighLowSeries>
	{
	}
	[Serializable]
	public class AreaSeriesList : List<AreaSeries>
	{
	}
	[Serializable]
	public class ConstantLineList : List<ConstantLine>
	{
	}
	[Serializable]
	public class BandList : List<Band>
	{
	}

	[Serializable]
	public class BarSeriesList : List<BarSeries>
	{
	}
	[Serializable]
	public class PolygonSeriesList : List<PolygonSeries>
	{
	}
	[Serializable]
	public class LineSeriesCursorList : List<LineSeriesCursor>
	{
	}
	[Serializable]
	public class ChartEventMarkerList : List<ChartEventMarker>
	{
	}
	[Serializable]
	public class LegendBoxXYList : List<LegendBoxXY>
	{
	}
	[Serializable]
	public class SampleDataSeriesList : List<SampleDataSeries>
	{
	}
	[Serializable]
	public class SampleDataBlockSeriesList : List<SampleDataBlockSeries>
	{
	}
	[Serializable]
	public class LiteLineSeriesList : List<LiteLineSeries>
	{
	}
	[Serializable]
	public class LiteFreeformLineSeriesList : List<LiteFreeformLineSeries>
	{
	}
	[Serializable]
	public class DigitalLineSeriesList : List<DigitalLineSeries>
	{
	}
	[Serializable]
	public class MapBackgroundList : List<MapBackground>
	{
	}
	[Serializable]
	public class TileLayerList : List<TileLayer>
	{
	}
	[Serializable]
	public class PopulationCategoryList : List<PopulationCategory>
	{
	}
	/// <summary>
	/// The remaining lists hold the polar and Smith item types and likewise add nothing to
	/// List&lt;T&gt;.
	/// </summary>
	[Serializable]
	public class AxisPolarList : List<AxisPolar>
	{
	}
	[Serializable]
	public class PointLineSeriesPolarList : List<PointLineSeriesPolar>
	{
	}
	[Serializable]
	public class AreaSeriesPolarList : List<AreaSeriesPolar>
	{
	}

	[Serializable]
	public class IntensityGridSeriesPolarList : List<IntensityGridSeriesPolar>
	{
	}
	[Serializable]
	public class PolarEventMarkerList : List<PolarEventMarker>
	{
	}
	[Serializable]
	public class AnnotationPolarList : List<AnnotationPolar>
	{
	}
	[Serializable]
	public class SectorList : List<Sector>
	{
	}
	[Serializable]
	public class PointLineSeriesSmithList : List<PointLineSeriesSmith>
	{
	}
	[Serializable]
	public class SmithEventMarkerList : List<SmithEventMarker>
	{
	}
	[Serializable]
	public class AnnotationSmithList : List<AnnotationSmith>
	{
	}
	[Serializable]
	public class GridOptionsSmithExtraLineList : List<GridOptionsSmithExtraLine>
	{
	}
	#endregion
}
