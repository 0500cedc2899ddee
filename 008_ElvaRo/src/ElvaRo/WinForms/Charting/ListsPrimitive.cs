using System;
using System.Collections.Generic;

using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting
{	
	#region HorizontalScrollBarList

	/// <summary>
	/// Enumeration of horizontal scroll bars contained in a horizontal scroll bar list.
	/// </summary>
	[Serializable()]
	public class HorizontalScrollBarList : List<HorizontalScrollBar>
    {
	}

	#endregion

    #region VerticalScrollBarList

    /// <summary>
	/// Enumeration of vertical scroll bars contained in a vertical scroll bar list.
	/// </summary>
	[Serializable()]
    public class VerticalScrollBarList : List<VerticalScrollBar>
    {
	}

	#endregion

	#region CustomAxisTickList

	/// <summary>
	/// Enumeration of custom axis ticks contained in a custom axis tick list.
	/// </summary>
	[Serializable()]
    public class CustomAxisTickList : List<Axes.CustomAxisTick>
    {
	}

	#endregion

	#region SurfaceMeshSeries3DList

	/// <summary>
	/// Enumeration of surface mesh series 3D objects contained in a surface mesh series 3D list.
	/// </summary>
	[Serializable()]
	public class SurfaceMeshSeries3DList : List<Series3D.SurfaceMeshSeries3D>
    {
		#region SurfaceMeshSeries3DList ================ 



		#endregion SurfaceMeshSeries3DList ================ 
	}

	#endregion

	#region SurfaceGridSeries3DList

	/// <summary>
	/// Enumeration of surface grid series 3D objects contained in a surface grid series 3D list.
	/// </summary>
	[Serializable()]
	public class SurfaceGridSeries3DList : List<Series3D.SurfaceGridSeries3D>
    {
		#region SurfaceGridSeries3DList ================ 



		#endregion SurfaceGridSeries3DList ================ 
	}

	#endregion

	#region WaterfallSeries3DList

	/// <summary>
	/// Enumeration of waterfall series 3D objects contained in a waterfall series 3D list.
	/// </summary>
	[Serializable()]
	public class WaterfallSeries3DList : List<Series3D.WaterfallSeries3D>
    {
		#region WaterfallSeries3DList ================ 



		#endregion WaterfallSeries3DList ================ 
	}

	#endregion

	#region PointLineSeries3DList

	/// <summary>
	/// Enumeration of point line series 3D objects contained in a point line series 3D list.
	/// </summary>
	[Serializable()]
	public class PointLineSeries3DList : List<Series3D.PointLineSeries3D>
    {
		#region PointLineSeries3DList ================ 



		#endregion PointLineSeries3DList ================ 
	}

	#endregion

	#region BarSeries3DList

	/// <summary>
	/// Enumeration of bar series 3D objects contained in a bar series 3D list.
	/// </summary>
	[Serializable()]
	public class BarSeries3DList : List<Series3D.BarSeries3D>
    {
		#region BarSeries3DList ================ 



		#endregion BarSeries3DList ================ 
	}

	#endregion

	#region MeshModelList

	/// <summary>
	/// Enumeration of MeshModel 3D objects contained in a mesh model list.
	/// </summary>
	[Serializable()]
	public class MeshModelList : List<Views.View3D.MeshModel>
    {
		#region MeshModelList ================ 



		#endregion MeshModelList ================ 
	}

	#endregion

	#region Rectangle3DList

	/// <summary>
	/// Enumeration of Rectangle 3D objects contained in a Rectangle 3D list.
	/// </summary>
	[Serializable()]
	public class Rectangle3DList : List<Views.View3D.Rectangle3D>
    {
		#region Rectangle3DList ================ 



		#endregion Rectangle3DList ================ 
	}

	#endregion

	#region Annotation3DList

	/// <summary>
	/// Enumeration of Annotation 3D objects contained in a Annotation 3D list.
	/// </summary>
	[Serializable()]
	public class Annotation3DList : List<Annotations.Annotation3D>
    {
		#region Annotation3DList ================ 



		#endregion Annotation3DList ================ 
	}

	#endregion

	#region Polygon3DList

	/// <summary>
	/// Enumeration of Polygon3D objects contained in a Polygon3D list.
	/// </summary>
	[Serializable()]
	public class Polygon3DList : List<Views.View3D.Polygon3D>
    {
		#region Polygon3DList ================ 



		#endregion Polygon3DList ================ 
	}

	#endregion
	
	#region VolumeModelList

	/// <summary>
	/// Enumeration of VolumeModel 3D objects contained in a volume model list.
	/// </summary>
	[Serializable()]
	public class VolumeModelList : List<Views.View3D.VolumeModel>
    {
		#region VolumeModelList ================ 



		#endregion VolumeModelList ================ 
	}
	#endregion
		
	#region Light3DList

	/// <summary>
	/// Enumeration of light 3D objects contained in a light 3D list.
	/// </summary>
	[Serializable()]
	public class Light3DList : List<Views.View3D.Light3D>
    {
		#region Light3DList ================ 



		#endregion Light3DList ================ 
    }
    #endregion

	#region AxisXList 

	/// <summary>
	/// Enumeration of AxisX objects contained in a AxisX list.
	/// </summary>
	[Serializable()]
	public class AxisXList : List<Axes.AxisX>
    {
		#region AxisXList ================ 



		#endregion AxisXList ================ 
	}
	#endregion

	#region AxisYList 

	/// <summary>
	/// Enumeration of AxisY objects contained in a AxisY list.
	/// </summary>
	[Serializable()]
	public class AxisYList : List<Axes.AxisY>
    {
		#region AxisYList ================ 



		#endregion AxisYList ================ 
	}
	#endregion

	#region ScaleBreakList 

	/// <summary>
	/// Enumeration of ScaleBreak objects contained in a ScaleBreak list.
	/// </summary>
	[Serializable()]
	public class ScaleBreakList : List<Axes.ScaleBreak>
    {
		#region ScaleBreakList ================ 



		#endregion ScaleBreakList ================ 
	}
	#endregion

	#region AnnotationXYList

	/// <summary>
	/// Enumeration of AnnotationXY objects contained in a AnnotationXY list.
	/// </summary>
	[Serializable()]
	public class AnnotationXYList : List<Annotations.AnnotationXY>
    {
		#region AnnotationXYList ================ 



		#endregion AnnotationXYList ================ 
	}	
	#endregion

	#region YAxisSegmentList

	/// <summary>
	/// Enumeration of YAxisSegment objects contained in a YAxisSegment list.
	/// </summary>
	[Serializable()]
	public class YAxisSegmentList : List<Views.ViewXY.YAxisSegment>
    {
		#region YAxisSegmentList ================ 



		#endregion YAxisSegmentList ================ 
	}	
	#endregion
	
	#region PointLineSeriesList

	/// <summary>
	/// Enumeration of point line series objects contained in a point line series list.
	/// </summary>
	[Serializable()]
	public class PointLineSeriesList : List<SeriesXY.PointLineSeries>
	{
		#region PointLineSeriesList ================ 



		#endregion PointLineSeriesList ================ 
	}	
	#endregion

	#region FreeformPointLineSeriesList

	/// <summary>
	/// Enumeration of freeform point line series objects contained in a freeform point line series list.
	/// </summary>
	[Serializable()]
	public class FreeformPointLineSeriesList : List<SeriesXY.FreeformPointLineSeries>
	{
		#region FreeformPointLineSeriesList ================ 



		#endregion FreeformPointLineSeriesList ================ 
	}	
	#endregion

	#region StockSeriesList

	/// <summary>
	/// Enumeration of stock price series bars contained in a stock price series list.
	/// </summary>
	[Serializable()]
	public class StockSeriesList : List<SeriesXY.StockSeries>
	{
		#region StockSeriesList ================ 



		#endregion StockSeriesList ================ 
	}	
	#endregion
	
	#region LineCollectionList

	/// <summary>
	/// Enumeration of line collections contained in a line collection list.
	/// </summary>
	[Serializable()]
	public class LineCollectionList : List<SeriesXY.LineCollection>
	{
		#region LineCollectionList ================ 



		#endregion LineCollectionList ================ 
	}	
	#endregion

	#region IntensityGridSeriesList

	/// <summary>
	/// Enumeration of rectangular intensity mesh series objects contained in a rectangular intensity mesh series list.
	/// </summary>
	[Serializable()]
	public class IntensityGridSeriesList : List<SeriesXY.IntensityGridSeries>
    {
		#region IntensityGridSeriesList ================ 



		#endregion IntensityGridSeriesList ================ 
	}	
	#endregion
	
	#region IntensityMeshSeriesList

	/// <summary>
	/// Enumeration of irregular intensity mesh series objects contained in a irregular intensity mesh series list.
	/// </summary>
	[Serializable()]
	public class IntensityMeshSeriesList : List<SeriesXY.IntensityMeshSeries>
    {
		#region IntensityMeshSeriesList ---------------------------------------

		

		#endregion IntensityMeshSeriesList -------------------------------------
    }	
	#endregion

	#region HighLowSeriesList

	/// <summary>
	/// Enumeration of high-low series objects contained in a high-low series list.
	/// </summary>
	[Serializable()]
	public class HighLowSeriesList : List<SeriesXY.HighLowSeries>
	{
		#region HighLowSeriesList ================ 



		#endregion HighLowSeriesList ================ 
	}	
	#endregion
	
	#region AreaSeriesList

	/// <summary>
	/// Enumeration of area series objects contained in an area series list.
	/// </summary>
	[Serializable()]
	public class AreaSeriesList : List<SeriesXY.AreaSeries>
	{
		#region AreaSeriesList ================ 



		#endregion AreaSeriesList ================ 
	}	
	#endregion

	#region ConstantLineList

	/// <summary>
	/// Enumeration of constant lines contained in a constant lines list.
	/// </summary>
	[Serializable()]
	public class ConstantLineList : List<SeriesXY.ConstantLine>
	{
		#region ConstantLineList ================ 



		#endregion ConstantLineList ================ 
	}	
	#endregion
		
	#region BandList

	/// <summary>
	/// Enumeration of bands contained in a bands list.
	/// </summary>
	[Serializable()]
	public class BandList : List<SeriesXY.Band>
	{
		#region BandList ================ 



		#endregion BandList ================ 
	}	
	#endregion

	#region BarSeriesList 

	/// <summary>
	/// Enumeration of bar series objects contained in a bar series list.
	/// </summary>
	[Serializable()]
	public class BarSeriesList : List<SeriesXY.BarSeries>
	{
		#region BarSeriesList ================ 



		#endregion BarSeriesList ================ 
    }
    #endregion

    #region PolygonSeriesList

    /// <summary>
    /// Enumeration of polygon series objects contained in a polygon series list.
    /// </summary>
	[Serializable()]
	public class PolygonSeriesList : List<SeriesXY.PolygonSeries>
    {
        #region PolygonSeriesList ================ 



        #endregion PolygonSeriesList ================ 
    }
    #endregion

    #region LineSeriesCursorList 

	/// <summary>
	/// Enumeration of line series cursors objects contained in a line series cursor  list.
	/// </summary>
	[Serializable()]
	public class LineSeriesCursorList : List<Views.ViewXY.LineSeriesCursor>
	{
		#region LineSeriesCursorList ================ 



		#endregion LineSeriesCursorList ================ 
	}	
	#endregion

	#region ChartEventMarkerList

	/// <summary>
	/// Enumeration of chart event markers contained in a chart event marker list.
	/// </summary>
	[Serializable()]
	public class ChartEventMarkerList : List<EventMarkers.ChartEventMarker>
	{
		#region ChartEventMarkerList ================ 



		#endregion ChartEventMarkerList ================ 
	}	
	#endregion
		
	#region LegendBoxXYList

	/// <summary>
	/// Enumeration of legend boxes contained in a legend box list.
	/// </summary>
	[Serializable()]
	public class LegendBoxXYList : List<Views.ViewXY.LegendBoxXY>
	{
		#region LegendBoxXYList ================ 



		#endregion LegendBoxXYList ================ 
	}	
	#endregion 		

	#region SampleDataSeriesList 



	/// <summary>
	/// Enumeration of sample data series objects contained in a sample data series list.
	/// </summary>
	[Serializable()]
	public class SampleDataSeriesList : List<SeriesXY.SampleDataSeries>
    {
		#region SampleDataSeriesList ================ 



		#endregion SampleDataSeriesList ================ 
	}
	#endregion  	

	#region SampleDataBlockSeriesList 



	/// <summary>
	/// Enumeration of sample data block series objects contained in a sample data block series list.
	/// </summary>
	[Serializable()]
	public class SampleDataBlockSeriesList : List<SeriesXY.SampleDataBlockSeries>
    {
		#region SampleDataBlockSeriesList ================ 



		#endregion SampleDataBlockSeriesList ================ 
	}
	#endregion  
	
	#region LiteLineSeriesList



	/// <summary>
	/// Enumeration of lite line series objects contained in a lite line series list.
	/// </summary>
	[Serializable()]
	public class LiteLineSeriesList : List<SeriesXY.LiteLineSeries>
    {
		#region LiteLineSeriesList ================ 



		#endregion LiteLineSeriesList ================ 
	}
	#endregion  

	#region LiteFreeformLineSeriesList



	/// <summary>
	/// Enumeration of lite freeform line series objects contained in a lite freeform line series list.
	/// </summary>
	[Serializable()]
	public class LiteFreeformLineSeriesList : List<SeriesXY.LiteFreeformLineSeries>
    {
		#region LiteFreeformLineSeriesList ================ 



		#endregion LiteFreeformLineSeriesList ================ 
	}
	#endregion

    #region DigitalLineSeriesList

	/// <summary>
	/// Enumeration of digital line series objects contained in a digital line series list.
	/// </summary>
	[Serializable()]
	public class DigitalLineSeriesList : List<SeriesXY.DigitalLineSeries>
    {
		#region DigitalLineSeriesList ================ 

		
		 
		#endregion DigitalLineSeriesList ================ 
    }
    #endregion	
				
	#region MapBackgroundList 

	/// <summary>
	/// Enumeration of MapBackground objects contained in a MapBackground list.
	/// </summary>
	[Serializable()]
	public class MapBackgroundList : List<Maps.MapBackground>
	{
		#region MapBackgroundList ================ 



		#endregion MapBackgroundList ================ 
	}	
	#endregion

	#region TileLayerList 

	/// <summary>
	/// Enumeration of tile layer objects contained in a tile layer list.
	/// </summary>
	[Serializable()]
	public class TileLayerList : List<Maps.TileLayer>
	{
		#region TileLayerList ================ 



		#endregion TileLayerList ================ 
	}	
	#endregion
	
	#region PopulationCategoryList 

	/// <summary>
	/// Enumeration of population category objects contained in a population category list.
	/// </summary>
	[Serializable()]
	public class PopulationCategoryList : List<Maps.PopulationCategory>
	{
		#region PopulationCategoryList ================ 



		#endregion PopulationCategoryList ================ 
	}	
	#endregion

	#region AxisPolarList 

	/// <summary>
	/// Enumeration of axes polar objects contained in a axes polar list.
	/// </summary>
	[Serializable()]
	public class AxisPolarList : List<Axes.AxisPolar>
	{
		#region AxisPolarList ================ 


		#endregion AxisPolarList ================ 
	}	
	#endregion

	#region PointLineSeriesPolarList

	/// <summary>
	/// Enumeration of point line series polar objects contained in a point line series polar list.
	/// </summary>
	[Serializable()]
	public class PointLineSeriesPolarList : List<SeriesPolar.PointLineSeriesPolar>
	{
		#region PointLineSeriesPolarList ================ 



		#endregion PointLineSeriesPolarList ================ 
	}	
	#endregion
	
	#region AreaSeriesPolarList

	/// <summary>
	/// Enumeration of area series polar objects contained in an area series polar list.
	/// </summary>
	[Serializable()]
	public class AreaSeriesPolarList : List<SeriesPolar.AreaSeriesPolar>
	{
		#region AreaSeriesPolarList ================ 



		#endregion AreaSeriesPolarList ================ 
	}	
	#endregion

	#region IntensityGridSeriesPolarList

	/// <summary>
	/// Enumeration of intensity grid series polar objects contained in an intensity grid series polar list.
	/// </summary>
	[Serializable()]
	public class IntensityGridSeriesPolarList : List<SeriesPolar.IntensityGridSeriesPolar>
    {
		#region IntensityGridSeriesPolarList ================ 



		#endregion IntensityGridSeriesPolarList ================ 
	}
	#endregion

    #region PolarEventMarkerList

	/// <summary>
	/// Enumeration of polar event markers contained in a polar event marker List.
	/// </summary>
	[Serializable()]
	public class PolarEventMarkerList : List<EventMarkers.PolarEventMarker>
    {
		#region PolarEventMarkerList ================ 



		#endregion PolarEventMarkerList ================ 
	}
	#endregion		

	#region AnnotationPolarList

	/// <summary>
	/// Enumeration of polar annotations contained in a polar annotation list.
	/// </summary>
	[Serializable()]
	public class AnnotationPolarList : List<Annotations.AnnotationPolar>
    {
		#region AnnotationPolarList ================ 



		#endregion AnnotationPolarList ================ 
	}
	#endregion
	
	#region SectorList

	/// <summary>
	/// Enumeration of sectors contained in a sector list.
	/// </summary>
	[Serializable()]
	public class SectorList : List<SeriesPolar.Sector>
	{
		#region SectorList ================ 


		#endregion SectorList ================ 
	}	
	#endregion

	#region PointLineSeriesSmithList

	/// <summary>
	/// Enumeration of point line series objects contained in a point line series list.
	/// </summary>
	[Serializable()]
	public class PointLineSeriesSmithList : List<SeriesSmith.PointLineSeriesSmith>
	{
		#region PointLineSeriesSmithList ================ 


		#endregion PointLineSeriesSmithList ================ 
	}	
	#endregion	

	#region SmithEventMarkerList

	/// <summary>
	/// Enumeration of smith event markers contained in a smith event marker list.
	/// </summary>
	[Serializable()]
	public class SmithEventMarkerList : List<EventMarkers.SmithEventMarker>
	{
		#region SmithEventMarkerList ================ 



		#endregion SmithEventMarkerList ================ 
	}	
	#endregion

	#region AnnotationSmithList

	/// <summary>
	/// Enumeration of smith annotations contained in smith annotations list.
	/// </summary>
	[Serializable()]
	public class AnnotationSmithList : List<Annotations.AnnotationSmith>
	{
		#region AnnotationSmithList ================ 


		#endregion AnnotationSmithList ================ 
	}	
	#endregion

	#region GridOptionsSmithExtraLineList

	/// <summary>
	/// List of extra lines applied to a Smith grid.
	/// </summary>
	[Serializable()]
	public class GridOptionsSmithExtraLineList : List<GridOptionsSmithExtraLine>
    {
		#region GridOptionsSmithExtraLineList ================ 


		#endregion GridOptionsSmithExtraLineList ================ 
	}	
	#endregion	

	#region PieSliceList

	/// <summary>
	/// Enumeration of pie slices contained in a pie slice list.
	/// </summary>
	[Serializable()]
	public class PieSliceList : List<Views.ViewPie3D.PieSlice>
	{
		#region PieSliceList ================ 


		#endregion PieSliceList ================ 
	}	
	#endregion
	
	#region Annotation3DPieList

	/// <summary>
	/// Enumeration of pie annotations contained in a pie annotation list.
	/// </summary>
	[Serializable()]
	public class Annotation3DPieList : List<Annotations.Annotation3DPie>
	{
		#region Annotation3DPieList ================ 

		
		#endregion Annotation3DPieList ================ 
	}	
	#endregion

    #region SeriesEventMarkerList

	/// <summary>
	/// Enumeration of series event markers contained in a series event marker list.
	/// </summary>
	[Serializable()]
	public class SeriesEventMarkerList : List<EventMarkers.SeriesEventMarker>
    {
		#region SeriesEventMarkerList ================ 
		
	
		#endregion SeriesEventMarkerList ================ 
	}
	#endregion

	#region PaletteStepList

	/// <summary>
	/// Enumeration of palette steps contained in a palette step list.
	/// </summary>
	[Serializable()]
	public class PaletteStepList : List<PaletteStep>
	{
		#region PaletteStepList ================ 


		#endregion PaletteStepList ================ 
	}	
	#endregion

	#region StencilAreaList

	/// <summary>
	/// Enumeration of stencil areas contained in a stencil area list.
	/// </summary>
	[Serializable()]
	public class StencilAreaList : List<Maps.StencilArea>
	{
		#region StencilAreaList ================ 


		#endregion StencilAreaList ================ 
	}

	#endregion

	#region MapHeaderList

	/// <summary>
	/// List of MapHeader objects.
	/// </summary>
	[Serializable()]
	public class MapHeaderList : List<Maps.MapHeader>
	{

		#region MapHeaderList ================ 


		#endregion MapHeaderList ================ 
	}

	#endregion

}
