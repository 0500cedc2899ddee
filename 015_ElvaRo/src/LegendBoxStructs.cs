/*
 * Layout state used while measuring and placing legend boxes. The base LegendBoxLayout holds pixel
 * geometry, fonts and offsets, and each subclass adds the flags for one view kind (XY, 3D, Pie3D,
 * Polar). The base constructor takes fonts from the legend box and gets the text height, either by
 * measuring or as passed in. It sets the row height to text height plus 8, grows it for
 * checkboxes, and writes the scaled checkbox size back into the legend box. Subclass constructors
 * run after it and may raise RowHeight to fit the category title.
 */
using ElvaRo.WPF.Charting.Views;
using ElvaRo.WPF.Charting.Views.View3D;
using ElvaRo.WPF.Charting.Views.ViewPie3D;
using ElvaRo.WPF.Charting.Views.ViewPolar;
using ElvaRo.WPF.Charting.Views.ViewXY;
using System;
using System.Collections.Generic;
using System.Linq;

#region LegendBox structs
internal class LegendBoxLayout
{
	// Top-left corner of the box in pixels, set when the box is placed.
	public int X;
	public int Y;
	public int Width;
	public int Height;
	public int ContentWidth;
	public int ContentHeight;
	public int Padding;
	public int ColumnCount;
	public int RowHeight;
	public int RowCount;
	public int GroupCount;
	public int TextHeight;
	public int TextWidth;
	public int IconWidth;
	public int IconHeight;
	public int ItemWidth;
	public int ItemHeight;
	public int ColumnWidth;
	public int ItemSpacing;
	public float Scale;
	public int TitleHeight;
	public int CategoryTitleHeight;
	public int ScrollOffset;
	[NonSerialized]
	public global::ElvaRo.RenderingDefinitions.SharedFont CategoryFont;
	[NonSerialized]
	public global::ElvaRo.RenderingDefinitions.SharedFont TitleFont;
	[NonSerialized]
	public global::ElvaRo.RenderingDefinitions.SharedFont ValueFont;
	[NonSerialized]
	public global::ElvaRo.RenderingDefinitions.SharedFont UnitsFont;
	public ElvaRo.WPF.Charting.PointInt Origin;
	public ElvaRo.WPF.Charting.PointInt ContentOrigin;
	public ElvaRo.WPF.Charting.PointInt ItemOrigin;
	public int OffsetX;
	public int OffsetY;
	/// <summary>
	/// Being private, this constructor cannot be called outside the class, not even by subclasses.
	/// They must go through the constructor that takes a legend box.
	/// </summary>
	private LegendBoxLayout( )
	{
	}
	public LegendBoxLayout( ElvaRo.WPF.Charting.Views.LegendBoxBase legendBox , global::ElvaRo.WPF.Charting.LightningChart.MeasureTextHandler measureText , float scale , int textHeight )
	{
		TitleFont = legendBox.m_fontSeriesTitle;
		ValueFont = legendBox.m_fontUnitsText;
		UnitsFont = legendBox.m_fontValueText;
		// A negative textHeight means "measure it"; zero or more is used as given. For example, 14
		// gives TextHeight 14 and RowHeight 22 before the checkbox check.
		if( textHeight < 0 )
		{
			TextHeight = MeasureTextHeight( TitleFont , measureText );
		}
		else
		{
			TextHeight = textHeight;
		}
		RowHeight = TextHeight + 8;
		// This writes into the legend box even when checkboxes are hidden. The cast truncates:
		// base 13 at scale 1.25 gives 16.25, stored as 16.
		legendBox.m_iCheckBoxSize = (int)( legendBox.m_iLegendBoxCheckBoxSizeBase * scale );
		if( legendBox.m_bShowCheckboxes )
		{
			// Example: RowHeight 22 and checkbox size 18 give max(22, 18 + 8) = 26.
			RowHeight = System.Math.Max( RowHeight , legendBox.m_iCheckBoxSize + 8 );
		}
		OffsetX = legendBox.m_iIconWidth;
		OffsetY = legendBox.m_iIconHeight;
		// Example: a border width of 1 gives Padding 6.
		Padding = legendBox.m_iBorderWidth + 5;
	}
	/// <summary>
	/// Measures a fixed tawgm string in the given font and truncates its height to an int.
	/// </summary>
	internal static int MeasureTextHeight( global::ElvaRo.RenderingDefinitions.SharedFont font , global::ElvaRo.WPF.Charting.LightningChart.MeasureTextHandler measureText )
	{
		return (int)( measureText( tawgm.rbqwg( 17915 ) , font ).Height );
	}
}
internal class LegendBoxXYLayout : LegendBoxLayout
{
	/// <summary>
	/// Series and Items start null; nothing in this constructor fills them.
	/// </summary>
	public System.Collections.Generic.IList<ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY> Series;
	public System.Collections.Generic.List<object> Items;
	public bool HasPointLineSeries;
	public bool HasFreeformPointLineSeries;
	public bool HasSampleDataSeries;
	public bool HasHighLowSeries;
	public bool HasAreaSeries;
	public bool HasBarSeries;
	public bool HasStockSeries;
	public bool HasPolygonSeries;
	public bool HasLineCollections;
	public bool HasIntensityGridSeries;
	public bool HasIntensityMeshSeries;
	public bool HasBands;
	public bool HasConstantLines;
	public bool HasDigitalLineSeries;
	public bool HasSeriesTitles;
	public bool HasRectangles;
	public bool HasLineSeriesCursors;
	public bool HasAnnotations;
	public bool HasHeatMaps;
	public bool HasCategories;
	// Header flags of the series kinds the XY legend measure (taweo) and item pass (LanneRen.LegendItemsXY) head with a category
	// title, named as the flags above.
	public bool HasSampleDataBlockSeries;
	public bool HasImageLayers;
	public bool HasLiteLineSeries;
	public bool HasLiteFreeformLineSeries;
	/// <summary>
	/// The base constructor runs first, so RowHeight already holds any checkbox adjustment before
	/// the category check.
	/// </summary>
	public LegendBoxXYLayout( ElvaRo.WPF.Charting.Views.ViewXY.LegendBoxXY legendBox , global::ElvaRo.WPF.Charting.LightningChart.MeasureTextHandler measureText , float scale , int textHeight ) : base( (ElvaRo.WPF.Charting.Views.LegendBoxBase)legendBox , measureText , scale , textHeight )
	{
		CategoryFont = legendBox.m_fontCategory;
		// With categorization None, CategoryTitleHeight stays 0 and RowHeight is unchanged.
		// Otherwise, RowHeight 22 with a category title of 24 becomes 24.
		if( legendBox.m_enumCategorization != ElvaRo.WPF.Charting.LegendBoxCategorization.None )
		{
			CategoryTitleHeight = MeasureTextHeight( CategoryFont , measureText );
			RowHeight = System.Math.Max( RowHeight , CategoryTitleHeight );
		}
	}
}
internal class LegendBox3DLayout : LegendBoxLayout
{
	public bool HasPointSeries;
	public bool HasBarSeries;
	public bool HasSurfaceSeries;
	public bool HasMeshModels;
	public bool HasWaterfallSeries;
	public bool HasPolygons;
	public bool HasSeriesTitles;
	// All series shown in the legend are surface series (View3D.LayoutAndProperties sets it).
	public bool rbkyi;
	public LegendBox3DLayout( ElvaRo.WPF.Charting.Views.View3D.LegendBox3D legendBox , global::ElvaRo.WPF.Charting.LightningChart.MeasureTextHandler measureText , float scale , int textHeight ) : base(legendBox, measureText , scale , textHeight )
	{
		CategoryFont = legendBox.m_fontCategory;
		if( legendBox.m_enumCategorization != ElvaRo.WPF.Charting.LegendBox3DCategorization.None )
		{
			CategoryTitleHeight = MeasureTextHeight( CategoryFont , measureText );
			RowHeight = System.Math.Max( RowHeight , CategoryTitleHeight );
		}
		// Starting values: series titles on and a single row.
		HasSeriesTitles = true;
		RowCount = 1;
	}
}
internal class LegendBoxPie3DLayout : LegendBoxLayout
{
	public LegendBoxPie3DLayout( ElvaRo.WPF.Charting.Views.ViewPie3D.LegendBoxPie3D legendBox , global::ElvaRo.WPF.Charting.LightningChart.MeasureTextHandler measureText , float scale , int textHeight ) : base(legendBox, measureText , scale , textHeight )
	{
		// Counts are fixed at 1. CategoryFont is not set here, so it stays null.
		RowCount = 1;
		ColumnCount = 1;
		GroupCount = 1;
	}
}
internal class LegendBoxPolarLayout : LegendBoxLayout
{
	public bool HasPointSeries;
	public bool HasAreaSeries;
	public bool HasSectors;
	public bool HasMarkers;
	/// <summary>
	/// The only field in these layouts with an initializer; series titles show unless they are
	/// turned off.
	/// </summary>
	public bool ShowSeriesTitles = true;
	public bool HasAxes;
	public LegendBoxPolarLayout( ElvaRo.WPF.Charting.Views.ViewPolar.LegendBoxPolar legendBox , global::ElvaRo.WPF.Charting.LightningChart.MeasureTextHandler measureText , float scale , int textHeight ) : base(legendBox, measureText , scale , textHeight )
	{
		// The polar category font is read from rblru.
		CategoryFont = legendBox.rblru;
		if( legendBox.m_enumCategorization != ElvaRo.WPF.Charting.PolarLegendBoxCategorization.None )
		{
			CategoryTitleHeight = MeasureTextHeight( CategoryFont , measureText );
			RowHeight = System.Math.Max( RowHeight , CategoryTitleHeight );
		}
		RowCount = 1;
		ColumnCount = 1;
		GroupCount = 1;
	}
}
#endregion
