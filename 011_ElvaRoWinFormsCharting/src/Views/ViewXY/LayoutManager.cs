/*
 * Holds measured layout values for legend boxes: a base class with sizes, counts, fonts and
 * positions, plus one subclass per view type. The base constructor reads fonts and sizes from the
 * legend box and measures the title font through the measurer delegate. From those it derives the
 * row height and the margin. The XY, 3D and polar subclasses also read a category font and, when
 * categorization is on, raise the row height to at least the category title height. The 3D, pie
 * and polar subclasses set some counts to 1.
 */
using System;
using System.Collections.Generic;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.WinForms.Charting.Views.ViewPie3D;
using ElvaRo.WinForms.Charting.Views.View3D;
using ElvaRo.WinForms.Charting.Views.ViewPolar;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.SeriesPolar;
using ElvaRo.WinForms.Charting.Internal;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
  class LegendBoxLayoutInfo
  {
    public int Left;
    public int Top;
    public int Width;
    public int Height;
    public int Margin;
    public int ColumnCount;
    public int RowHeight;
    public int RowCount;
    public int GroupCount;
    public int TitleHeight;
    public int ItemWidth;
    public int ItemHeight;
    public int SymbolWidth;
    public int SymbolHeight;
    public int TextWidth;
    public int TextHeight;
    public int Spacing;
    public float TextScale;
    public int MaxTextWidth;
    public int CategoryTitleHeight;
    public int CategoryIndent;

    [NonSerialized]
    public SharedFont CategoryFont;

    [NonSerialized]
    public SharedFont TitleFont;

    [NonSerialized]
    public SharedFont SeriesTitleFont;

    [NonSerialized]
    public SharedFont ValueFont;

    public PointInt Offset;

    public PointInt TitlePosition;

    public PointInt ContentPosition;

    public int BaseWidth;

    public int BaseHeight;

    /// <summary>
    /// Private, so neither subclasses nor outside code can skip the measuring constructor.
    /// </summary>
    LegendBoxLayoutInfo()
    {
    }
     
    public LegendBoxLayoutInfo(LegendBoxBase legendBox, LightningChart.dgjsu measurer, float scale)
    {
      TitleFont = legendBox.nvjip;
      SeriesTitleFont = legendBox.nvjir;
      ValueFont = legendBox.nvjiq;
      TitleHeight = GetFontHeight(TitleFont, measurer);
      // Row height starts as the title font height plus 8; for example, a 15-pixel title font
      // gives 23.
      RowHeight = TitleHeight + 8;

      if (legendBox.m_bShowCheckboxes)
      {
        // With checkboxes shown, the row grows to fit the checkbox size plus 8. For example, a
        // checkbox size of 20 against a 23-pixel row gives 28. The value of nvjij read here is the
        // one held on entry, before the assignment below.
        RowHeight = Math.Max(RowHeight, legendBox.nvjij + 8);
      }

      // Overwrites nvjij with the base checkbox size times scale, truncated toward zero; for
      // example, base 14 at scale 1.25 gives 17.
      legendBox.nvjij = (int)(legendBox.m_iLegendBoxCheckBoxSizeBase * scale);
      BaseWidth = legendBox.nvjhu;
      BaseHeight = legendBox.nvjhv;
      // For example, a border width of 1 gives a margin of 6.
      Margin = legendBox.m_iBorderWidth + 5;
    }

    internal static int GetFontHeight(SharedFont font, LightningChart.dgjsu measurer)
    {
      // Measures a fixed sample string in the given font and casts the height to int, which drops
      // any fraction.
      return (int)measurer.Invoke("M_g", font).Height;
    }

    internal static int GetTextHeight(SharedFont font, LightningChart.dgjsu measurer, string text)
    {
      // Null or empty text is measured with a fixed sample string instead, so blank text still
      // gets a height from the font.
      if (string.IsNullOrEmpty(text))
      {
        return (int)measurer.Invoke("Qx", font).Height;
      }

      return (int)measurer.Invoke(text, font).Height;
    }
  }
  internal class LegendBoxXYLayoutInfo : LegendBoxLayoutInfo
  {
    public System.Collections.Generic.IList<SeriesXY.SeriesBaseXY> Series;

    public List<object> Items;

    public bool ShowLineSeries;

    public bool ShowPointLineSeries;

    public bool ShowFreeformSeries;

    public bool ShowSampleDataSeries;

    public bool ShowHighLowSeries;

    public bool ShowMeshes;

    public bool ShowAreaSeries;

    public bool ShowBarSeries;

    public bool ShowStockSeries;

    public bool ShowBands;

    public bool ShowConstantLines;

    public bool ShowLineCollections;

    public bool ShowIntensityGrids;

    public bool ShowPolygons;

    public bool ShowIcons;

    public bool ShowDigitalSeries;

    public LegendBoxXYLayoutInfo(LegendBoxXY legendBox, LightningChart.dgjsu measurer, float scale)
      : base(legendBox, measurer, scale)
    {
      CategoryFont = legendBox.nvjkb;

      // Without categorization, CategoryTitleHeight stays at its default of 0 and the row height
      // is unchanged.
      if (legendBox.m_enumCategorization != LegendBoxCategorization.None)
      {
        CategoryTitleHeight = GetFontHeight(CategoryFont, measurer);
        RowHeight = Math.Max(RowHeight, CategoryTitleHeight);
      }
    }
  }
}

namespace ElvaRo.WinForms.Charting.Views.View3D
{
  internal class LegendBox3DLayoutInfo : Views.ViewXY.LegendBoxLayoutInfo
  {
    public bool ShowPointLines;

    public bool ShowMeshes;

    public bool ShowSurfaces;

    public bool ShowBars;

    public bool ShowVolumes;

    public bool ShowMeshModels;

    public bool ShowIcons;

    public LegendBox3DLayoutInfo(LegendBox3D legendBox, LightningChart.dgjsu measurer, float scale) : base(legendBox, measurer, scale)
    {
      CategoryFont = legendBox.nvjkb;

      if (legendBox.m_enumCategorization != LegendBoxCategorization.None)
      {
        CategoryTitleHeight = GetFontHeight(CategoryFont, measurer);
        RowHeight = Math.Max(RowHeight, CategoryTitleHeight);
      }

      // These values are set after the base constructor has run, so every 3D legend starts with
      // icons shown and one row.
      ShowIcons = true;
      RowCount = 1;
    }
  }
}

namespace ElvaRo.WinForms.Charting.Views.ViewPie3D
{
  internal class LegendBoxPie3DLayoutInfo : ViewXY.LegendBoxLayoutInfo
  {
    /// <summary>
    /// Sets no CategoryFont, so for pie legends that field stays null.
    /// </summary>
    public LegendBoxPie3DLayoutInfo(LegendBoxPie3D legendBox, LightningChart.dgjsu measurer, float scale) : base(legendBox, measurer, scale)
    {
      // Pie legends start as a single row, column and group.
      RowCount = 1;
      ColumnCount = 1;
      GroupCount = 1;
    }
  }
}

namespace ElvaRo.WinForms.Charting.Views.ViewPolar
{
  internal class LegendBoxPolarLayoutInfo : ViewXY.LegendBoxLayoutInfo
  {
    public bool ShowPointLines;

    public bool ShowAreas;

    public bool ShowSectors;

    public bool ShowMarkers;

    /// <summary>
    /// The only display flag here that starts true; the others default to false.
    /// </summary>
    public bool ShowValues = true;

    public LegendBoxPolarLayoutInfo(LegendBoxPolar legendBox, LightningChart.dgjsu measurer, float scale) : base(legendBox, measurer, scale)
    {
      CategoryFont = legendBox.nvjkb;

      if (legendBox.m_enumCategorization != LegendBoxCategorization.None)
      {
        CategoryTitleHeight = GetFontHeight(CategoryFont, measurer);
        RowHeight = Math.Max(RowHeight, CategoryTitleHeight);
      }

      // Counts are fixed after the category check, so categorization changes only the row height
      // and not these counts.
      RowCount = 1;
      ColumnCount = 1;
      GroupCount = 1;
    }
  }
}
