/*
 * Builds the legend-box entry for a series with a value-range palette: a title, a color scale bar
 * with value labels, units text and a checkbox. The two entry methods share one flow. They pick
 * the title color, with highlight when hovered or highlighted, and place the title either
 * horizontally or rotated 90 degrees. They then store the title's rectangle on the series' legend
 * object and draw the scale: a vertical bar through DrawValueRangeBar or a horizontal one through
 * DrawHorizontalPaletteScale. Text is queued rather than drawn: each text line adds a
 * TextWithDimensions to textParts and a BatchTextDrawItem to renderers that gets a reference to
 * that entry's measured rectangle, so the two lists grow in step. Fills and the scale border are
 * drawn at once through m_rd, with the previous clip rectangle restored after each use.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Animation;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.ChartingMVVM {
  public sealed partial class LightningChart : System.Windows.Controls.ContentControl, System.Windows.IWeakEventListener, ElvaRo.WPF.ChartingMVVM.IChartNode, ElvaRo.WPF.ChartingMVVM.IChartNodeInt, System.IDisposable, System.Windows.Markup.IComponentConnector {
    /// <summary>
    /// Returns at once for an invisible entry. Otherwise it lays out the title, then the vertical
    /// bar and units when the scale is visible, and finally the checkbox when the legend shows
    /// checkboxes.
    /// </summary>
    private void DrawScaleLegendEntry(int left, int top, object series, global::ElvaRo.RenderingDefinitions.SharedFont titleFont, int requiredScaleLength, bool topToBottom, int checkboxX, int checkboxY, bool unusedFlag, bool visible, double contourLineWidth, ColorRD baseColor, SurfaceFillStyle fillStyle, ElvaRo.WPF.ChartingMVVM.Titles.BorderedFilledTitle title, ValueRangePalette palette, string unitsText, int gap, int maxLineCount, ref PointInt titleOffset, ref PointInt scaleOffset, ref PointInt unitsOffset, List<TextWithDimensions> textParts, System.Collections.Generic.List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> renderers, ElvaRo.WPF.ChartingMVVM.Views.LegendBoxBase legend) {
      if (!visible) return;
      // GetSurfaceScaleLegend picks the scale settings that match the legend's type (3D, XY or
      // polar).
      ElvaRo.WPF.ChartingMVVM.Views.LegendBoxSurfaces scale = GetSurfaceScaleLegend(legend);
      // Split always returns at least one element, so titleLines[0] exists even for an empty
      // title, and the line-height measurement below always has a line to measure.
      string[] titleLines = title.m_strTitleText.Split('\n');
      global::ElvaRo.RenderingDefinitions.SharedFont unitsFont = legend.m_fontUnitsText;
      int valueTextHeight;
      RectangleRD lineRect;
      int lineHeight;
      int lineOffset;
      ColorRD titleColor;
      int titleX;
      int titleY;
      int titleWidth;
      int titleHeight;
      // Height of a fixed sample text in the value font. It shifts the units text down by half of
      // it, and it is zeroed below when the palette shows no value texts.
      RectangleRD measureRect = amxcp.Invoke(global::tastd.anfys(56951), legend.m_fontValueText);
      valueTextHeight = (int)(measureRect.Height);
      // All title lines are spaced by the height of the first line, measured with amxcp.
      lineRect = amxcp.Invoke(titleLines[0], titleFont);
      lineHeight = (int)(lineRect.Height);
      // Number of empty line slots in front of this title, so that titles with fewer lines line up
      // with the entry that has the most. For example, with maxLineCount 3 and a one-line title
      // the offset is 2, and the line is drawn two line heights further along. A title with more
      // lines than maxLineCount gives a negative offset.
      lineOffset = (int)(maxLineCount - titleLines.Length);
      // With m_bUseSeriesTitlesColors the color comes from the series, and m_colorSeriesTitle is
      // passed as the fallback; otherwise the legend's fixed title color is used.
      titleColor = legend.m_bUseSeriesTitlesColors ? this.GetColorFromSeries(series, legend.m_colorSeriesTitle) : legend.m_colorSeriesTitle;
      if (series is ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensitySeriesBase) {
        ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensitySeriesBase intensity = series as ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensitySeriesBase;
        // Because && binds tighter than ||, hovering (IdleOver) highlights the title only when the
        // legend enables hover highlighting. A series that reports IsHighlighted is highlighted
        // regardless of that option.
        if (intensity.m_interactionState == UserInteractiveObject.InteractionState.IdleOver && legend.m_bHighlightSeriesWhenMouseOverTitle || intensity.IsHighlighted()) {
          titleColor = legend.m_colorHighlightSeriesTitle;
        }
        // With no value texts or values to show, the units text gets no half-label shift.
        if (!ElvaRo.WPF.ChartingMVVM.Views.LegendBoxLayoutUtils.HaveDimColorPaletteLegendBoxTextOrValues(intensity.m_palette)) valueTextHeight = 0;
      } else if (series is ElvaRo.WPF.ChartingMVVM.Series3D.SurfaceSeries3DBase) {
        ElvaRo.WPF.ChartingMVVM.Series3D.SurfaceSeries3DBase surface = series as ElvaRo.WPF.ChartingMVVM.Series3D.SurfaceSeries3DBase;
        if (surface.m_interactionState == UserInteractiveObject.InteractionState.IdleOver && legend.m_bHighlightSeriesWhenMouseOverTitle || surface.IsHighlighted()) {
          titleColor = legend.m_colorHighlightSeriesTitle;
        }
        if (!ElvaRo.WPF.ChartingMVVM.Views.LegendBoxLayoutUtils.HaveDimColorPaletteLegendBoxTextOrValues(surface.m_palette)) valueTextHeight = 0;
      } else if (series is ElvaRo.WPF.ChartingMVVM.SeriesPolar.PointLineSeriesPolar) {
        ElvaRo.WPF.ChartingMVVM.SeriesPolar.PointLineSeriesPolar polar = series as ElvaRo.WPF.ChartingMVVM.SeriesPolar.PointLineSeriesPolar;
        if (polar.m_interactionState == UserInteractiveObject.InteractionState.IdleOver && legend.m_bHighlightSeriesWhenMouseOverTitle || polar.IsHighlighted()) {
          titleColor = legend.m_colorHighlightSeriesTitle;
        }
        if (!ElvaRo.WPF.ChartingMVVM.Views.LegendBoxLayoutUtils.HaveDimColorPaletteLegendBoxTextOrValues(polar.m_palette)) valueTextHeight = 0;
      }
      titleX = 0;
      titleY = 0;
      titleWidth = 0;
      titleHeight = 0;
      // This reduces to "scale hidden or title on top". Both cases place the title as horizontal
      // lines; otherwise the title is rotated beside the scale.
      if (!scale.m_bVisible || scale.m_bVisible && scale.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top) {
        titleX = left + (int)titleOffset.X;
        // The title block starts lineOffset lines down from the entry's top, so multi-line and
        // single-line titles end on the same baseline row.
        titleY = top + lineOffset * lineHeight + (int)titleOffset.Y;
        for (int lineIndex = 0; lineIndex < titleLines.Length; lineIndex++) {
          string line = titleLines[lineIndex];
          RectangleRD lineSize = amxcp.Invoke(line, titleFont);
          // The clip test uses the title's origin together with this line's measured size, before
          // any shortening.
          RectangleRD clipRect = new RectangleRD((float)(titleX), (float)(titleY), lineSize.Width, lineSize.Height);
          // Lines that AltLegendBoxXY_CalcIntersectedRect rejects are skipped and add nothing to the title size. Lines cut
          // short on the right are shortened by amxzr first.
          if (AltLegendBoxXY_CalcIntersectedRect(legend, ref clipRect, false)) {
            // When the legend clips the line's right side, the line text is shortened to fit the
            // clipped width before it is queued.
            if (clipRect.Width < lineSize.Width) {
              AppendCategIfTextLength(ref line, titleFont, amxcp, ref clipRect, titleX);
            }
            // The entry starts with an empty rectangle; the batch item receives a reference to
            // m_rectTextMeasured so it can fill in the measured rectangle for that entry.
            textParts.Add(new TextWithDimensions(line, RectangleRD.Empty, false));
            // Each line sits one lineHeight below the previous one, counted from the offset slot:
            // y = top + (lineIndex + lineOffset) * lineHeight + titleOffset.Y, unrotated.
            renderers.Add(new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(scale, null, line, new global::ElvaRo.RenderingDefinitions.PointFloat(left + titleOffset.X, top + (lineIndex + lineOffset) * lineHeight + titleOffset.Y), titleFont, titleColor, global::ElvaRo.RenderingDefinitions.Alignment.Far, global::ElvaRo.RenderingDefinitions.Alignment.Far, 0.0, ref textParts[textParts.Count - 1].m_rectTextMeasured));
            // Only lines that passed the clip test add to the stored title height, and the width
            // is the widest kept line as re-measured after any shortening.
            titleHeight += lineHeight;
            measureRect = amxcp.Invoke(line, titleFont);
            int width = (int)(measureRect.Width);
            if (titleWidth < width) {
              titleWidth = width;
            }
          }
        }
      } else {
        // When the scale is shorter than the length the caller requires, the checkbox moves down
        // by the difference. For example, required 200 and scale length 150 move it 50 pixels
        // lower.
        if (scale.m_iScaleSizeDim1 < requiredScaleLength) {
          checkboxY += (int)(requiredScaleLength - scale.m_iScaleSizeDim1);
        }
        // Rotated lines are stacked horizontally, one line height apart, starting at the offset
        // slot and pulled back by half a line. For example, left 10, lineOffset 1, lineHeight 16
        // and titleOffset.X 4 give 10 + 16 + 4 - 8 = 22.
        titleX = left + lineOffset * lineHeight + titleOffset.X - lineHeight / 2;
        titleY = top + titleOffset.Y;
        for (int lineIndex = 0; lineIndex < titleLines.Length; lineIndex++) {
          string line = titleLines[lineIndex];
          textParts.Add(new TextWithDimensions(line, RectangleRD.Empty, false));
          // Drawn at 90 degrees with Far/Near alignment. No clip test or shortening is applied in
          // the rotated layout.
          renderers.Add(new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(scale, null, line, new global::ElvaRo.RenderingDefinitions.PointFloat(left + (lineIndex + lineOffset) * lineHeight + titleOffset.X - lineHeight / 2, top + titleOffset.Y), titleFont, titleColor, global::ElvaRo.RenderingDefinitions.Alignment.Far, global::ElvaRo.RenderingDefinitions.Alignment.Near, 90.0, ref textParts[textParts.Count - 1].m_rectTextMeasured));
          RectangleRD lineSize = amxcp.Invoke(line, titleFont);
          // Because the text is rotated, each line's height adds to the title's width, and the
          // longest line's width becomes the title's height.
          titleWidth += (int)(lineSize.Height);
          int width = (int)(lineSize.Width);
          if (titleHeight < width) {
            titleHeight = width;
          }
        }
        // The stored rectangle's top is set titleHeight above the anchor, so it spans the rotated
        // text's length above titleY.
        titleY -= titleHeight;
      }
      // The title rectangle is stored on the legend object of the matching series family; any
      // other series type gets no stored rectangle.
      if (series is ElvaRo.WPF.ChartingMVVM.SeriesXY.SeriesBaseXY) {
        (series as ElvaRo.WPF.ChartingMVVM.SeriesXY.SeriesBaseXY).mtyio.m_rectLegendBoxTitleText = new RectangleRD(titleX, titleY, titleWidth, titleHeight);
      } else if (series is ElvaRo.WPF.ChartingMVVM.Series3D.SeriesBase3D) {
        (series as ElvaRo.WPF.ChartingMVVM.Series3D.SeriesBase3D).m_legendBoxObject.m_rectLegendBoxTitleText = new RectangleRD(titleX, titleY, titleWidth, titleHeight);
      } else if (series is ElvaRo.WPF.ChartingMVVM.SeriesPolar.PointLineSeriesPolar) {
        (series as ElvaRo.WPF.ChartingMVVM.SeriesPolar.PointLineSeriesPolar).m_legendBoxObject.m_rectLegendBoxTitleText = new RectangleRD(titleX, titleY, titleWidth, titleHeight);
      }
      // The bar and units are drawn only for a visible scale. The title layout above runs in
      // either case.
      if ((scale != null) && scale.m_bVisible) {
        this.DrawValueRangeBar(left, top, gap, series, topToBottom, contourLineWidth, baseColor, fillStyle, palette, legend, scaleOffset, textParts, renderers);
        if (!string.IsNullOrEmpty(unitsText)) {
          // Units lines are split on newlines and spaced by the height of the first line in the
          // units font.
          string[] unitLines = unitsText.Split('\n');
          RectangleRD unitRect = amxcp.Invoke(unitLines[0], unitsFont);
          int unitLineHeight = (int)(unitRect.Height);
          // The first units line starts below unitsOffset by the gap plus half a value label. For
          // example, unitsOffset.Y 100, gap 4 and valueTextHeight 14 give unitY 111; each
          // following line moves one unitLineHeight lower.
          int unitX = unitsOffset.X;
          int unitY = unitsOffset.Y + gap + valueTextHeight / 2;
          for (int index = 0; index < unitLines.Length; index++) {
            string unitLine = unitLines[index];
            textParts.Add(new TextWithDimensions(unitLine, RectangleRD.Empty, false));
            renderers.Add(new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(scale, null, unitLine, new global::ElvaRo.RenderingDefinitions.PointFloat(left + unitX, top + unitY), unitsFont, legend.m_colorUnits, global::ElvaRo.RenderingDefinitions.Alignment.Far, global::ElvaRo.RenderingDefinitions.Alignment.Far, 0.0, ref textParts[textParts.Count - 1].m_rectTextMeasured));
            unitY += unitLineHeight;
          }
        }
      }
      // The checkbox uses checkboxY, which has already been moved down when the rotated title's
      // scale was shorter than required.
      if (legend.m_bShowCheckboxes) {
        DrawLegendCheckbox(series, checkboxX, checkboxY, gap, legend);
      }
    }
    /// <summary>
    /// The title and units layout matches DrawScaleLegendEntry, with these differences: the bar comes from amxll,
    /// the units get no value-label offset, rotated titles get no half-line shift, and checkboxes
    /// are always placed.
    /// </summary>
    private void DrawScaleLegendEntryRowSpan(int left, int top, int checkboxX, int checkboxY, object series, global::ElvaRo.RenderingDefinitions.SharedFont titleFont, bool unusedFlag, bool visible, double contourLineWidth, ColorRD baseColor, SurfaceFillStyle fillStyle, ElvaRo.WPF.ChartingMVVM.Titles.BorderedFilledTitle title, ValueRangePalette palette, string unitsText, int gap, int maxLineCount, ref PointInt titleOffset, ref PointInt scaleOffset, ref PointInt unitsOffset, List<TextWithDimensions> textParts, System.Collections.Generic.List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> renderers, ElvaRo.WPF.ChartingMVVM.Views.LegendBoxBase legend) {
      // Returns at once for an invisible entry. Unlike DrawScaleLegendEntry, this method does not
      // zero a value-text height for palettes without labels, because the units here get no such
      // offset.
      if (!visible) return;
      ElvaRo.WPF.ChartingMVVM.Views.LegendBoxSurfaces scale = GetSurfaceScaleLegend(legend);
      string[] titleLines = title.m_strTitleText.Split('\n');
      global::ElvaRo.RenderingDefinitions.SharedFont unitsFont = legend.m_fontUnitsText;
      // Title lines are spaced by the measured height of the first line, as in
      // DrawScaleLegendEntry.
      int lineHeight = (int)(amxcp.Invoke(titleLines[0], titleFont).Height);
      // Bottom-aligns shorter titles against maxLineCount in the same way: a two-line title with
      // maxLineCount 4 gets an offset of 2 lines.
      int lineOffset = (int)(maxLineCount - titleLines.Length);
      ColorRD titleColor = legend.m_bUseSeriesTitlesColors ? this.GetColorFromSeries(series, legend.m_colorSeriesTitle) : legend.m_colorSeriesTitle;
      int titleX;
      int titleY;
      int titleWidth;
      int titleHeight;
      if (series is ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensitySeriesBase) {
        ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensitySeriesBase intensity = series as ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensitySeriesBase;
        // The same highlight rule applies: a hover highlight needs the legend option, while
        // IsHighlighted always highlights.
        if (intensity.m_interactionState == UserInteractiveObject.InteractionState.IdleOver && legend.m_bHighlightSeriesWhenMouseOverTitle || intensity.IsHighlighted()) {
          titleColor = legend.m_colorHighlightSeriesTitle;
        }
      } else if (series is ElvaRo.WPF.ChartingMVVM.Series3D.SurfaceSeries3DBase) {
        ElvaRo.WPF.ChartingMVVM.Series3D.SurfaceSeries3DBase surface = series as ElvaRo.WPF.ChartingMVVM.Series3D.SurfaceSeries3DBase;
        if (surface.m_interactionState == UserInteractiveObject.InteractionState.IdleOver && legend.m_bHighlightSeriesWhenMouseOverTitle || surface.IsHighlighted()) {
          titleColor = legend.m_colorHighlightSeriesTitle;
        }
      } else if (series is ElvaRo.WPF.ChartingMVVM.SeriesPolar.PointLineSeriesPolar) {
        ElvaRo.WPF.ChartingMVVM.SeriesPolar.PointLineSeriesPolar polar = series as ElvaRo.WPF.ChartingMVVM.SeriesPolar.PointLineSeriesPolar;
        if (polar.m_interactionState == UserInteractiveObject.InteractionState.IdleOver && legend.m_bHighlightSeriesWhenMouseOverTitle || polar.IsHighlighted()) {
          titleColor = legend.m_colorHighlightSeriesTitle;
        }
      }
      titleX = 0;
      titleY = 0;
      titleWidth = 0;
      titleHeight = 0;
      // Holds for a hidden scale or a top title position; otherwise the title is rotated.
      if (!scale.m_bVisible || scale.m_bVisible && scale.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top) {
        titleX = left + titleOffset.X;
        titleY = top + lineOffset * lineHeight + titleOffset.Y;
        for (int lineIndex = 0; lineIndex < titleLines.Length; lineIndex++) {
          string line = titleLines[lineIndex];
          RectangleRD lineSize = amxcp.Invoke(line, titleFont);
          RectangleRD clipRect = new RectangleRD((float)(titleX), (float)(titleY), lineSize.Width, lineSize.Height);
          // Lines rejected by the legend clip are skipped; lines clipped on the right are
          // shortened before they are queued.
          if (AltLegendBoxXY_CalcIntersectedRect(legend, ref clipRect, false)) {
            if (clipRect.Width < lineSize.Width) {
              AppendCategIfTextLength(ref line, titleFont, amxcp, ref clipRect, titleX);
            }
            textParts.Add(new TextWithDimensions(line, RectangleRD.Empty, false));
            renderers.Add(new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(scale, null, line, new global::ElvaRo.RenderingDefinitions.PointFloat(left + titleOffset.X, top + (lineIndex + lineOffset) * lineHeight + titleOffset.Y), titleFont, titleColor, global::ElvaRo.RenderingDefinitions.Alignment.Far, global::ElvaRo.RenderingDefinitions.Alignment.Far, 0.0, ref textParts[textParts.Count - 1].m_rectTextMeasured));
            // The width here is taken from the clipped rectangle, not by measuring the line again,
            // so a clipped title reports at most the visible width.
            int width = (int)(clipRect.Width);
            titleHeight += lineHeight;
            if (titleWidth < width) {
              titleWidth = width;
            }
          }
        }
      } else {
        // Rotated lines start at the offset slot without the half-line shift used in
        // DrawScaleLegendEntry.
        titleX = left + lineOffset * lineHeight + titleOffset.X;
        titleY = top + titleOffset.Y;
        for (int lineIndex = 0; lineIndex < titleLines.Length; lineIndex++) {
          string line = titleLines[lineIndex];
          textParts.Add(new TextWithDimensions(line, RectangleRD.Empty, false));
          renderers.Add(new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(scale, null, line, new global::ElvaRo.RenderingDefinitions.PointFloat(left + (lineIndex + lineOffset) * lineHeight + titleOffset.X, top + titleOffset.Y), titleFont, titleColor, global::ElvaRo.RenderingDefinitions.Alignment.Far, global::ElvaRo.RenderingDefinitions.Alignment.Near, 90.0, ref textParts[textParts.Count - 1].m_rectTextMeasured));
          RectangleRD lineSize = amxcp.Invoke(line, titleFont);
          // Line heights add to the rotated title's width; the longest line's width becomes its
          // height.
          titleWidth += (int)(lineSize.Height);
          int width = (int)(lineSize.Width);
          if (titleHeight < width) {
            titleHeight = width;
          }
        }
        // The stored rectangle extends titleHeight above the anchor point.
        titleY -= titleHeight;
      }
      if (series is ElvaRo.WPF.ChartingMVVM.SeriesXY.SeriesBaseXY) {
        (series as ElvaRo.WPF.ChartingMVVM.SeriesXY.SeriesBaseXY).mtyio.m_rectLegendBoxTitleText = new RectangleRD(titleX, titleY, titleWidth, titleHeight);
      } else if (series is ElvaRo.WPF.ChartingMVVM.Series3D.SeriesBase3D) {
        (series as ElvaRo.WPF.ChartingMVVM.Series3D.SeriesBase3D).m_legendBoxObject.m_rectLegendBoxTitleText = new RectangleRD(titleX, titleY, titleWidth, titleHeight);
      } else if (series is ElvaRo.WPF.ChartingMVVM.SeriesPolar.SeriesBasePolar) {
        (series as ElvaRo.WPF.ChartingMVVM.SeriesPolar.SeriesBasePolar).m_legendBoxObject.m_rectLegendBoxTitleText = new RectangleRD(titleX, titleY, titleWidth, titleHeight);
      }
      if ((scale != null) && scale.m_bVisible) {
        // For a visible scale, the palette bar is drawn horizontally by DrawHorizontalPaletteScale
        // before the units text.
        this.DrawHorizontalPaletteScale(left, top, gap, series, contourLineWidth, baseColor, fillStyle, palette, legend, scaleOffset, textParts, renderers);
        if (!string.IsNullOrEmpty(unitsText)) {
          string[] unitLines = unitsText.Split('\n');
          int unitX = (int)(unitsOffset.X);
          // All units lines use the height of the first line measured in the units font.
          int unitLineHeight = (int)(amxcp.Invoke(unitLines[0], unitsFont).Height);
          int unitY = (int)(unitsOffset.Y);
          for (int index = 0; index < unitLines.Length; index++) {
            string unitLine = unitLines[unitLines.Length - index - 1];
            textParts.Add(new TextWithDimensions(unitLine, RectangleRD.Empty, false));
            renderers.Add(new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(scale, null, unitLine, new global::ElvaRo.RenderingDefinitions.PointFloat(left + unitX, top + unitY), unitsFont, legend.m_colorUnits, global::ElvaRo.RenderingDefinitions.Alignment.Far, global::ElvaRo.RenderingDefinitions.Alignment.Far, 0.0, ref textParts[textParts.Count - 1].m_rectTextMeasured));
            unitY -= unitLineHeight;
          }
        }
      }
      // Unlike DrawScaleLegendEntry, the checkbox is drawn without checking m_bShowCheckboxes.
      DrawLegendCheckbox(series, checkboxX, checkboxY, gap, legend);
    }
    /// <summary>
    /// Draws a vertical bar with one cell per palette step, sized in proportion to the step's value
    /// span, and optional separator strips between cells. Value labels are queued to the right of
    /// the bar, and a border is drawn around it. With topToBottom the cells run downward from the
    /// scale top; otherwise they start at the bottom edge and go upward. Cell fills are disposed as
    /// they are replaced.
    /// </summary>
    private void DrawValueRangeBar(int left, int top, int gap, object series, bool topToBottom, double contourLineWidth, ColorRD baseColor, SurfaceFillStyle fillStyle, ValueRangePalette palette, ElvaRo.WPF.ChartingMVVM.Views.LegendBoxBase legend, PointInt scaleOffset, List<TextWithDimensions> textParts, System.Collections.Generic.List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> renderers) {
      ElvaRo.WPF.ChartingMVVM.Views.LegendBoxSurfaces scale = GetSurfaceScaleLegend(legend);
      ColorRD valueColor = legend.mtxfv;
      global::ElvaRo.RenderingDefinitions.SharedFont valueFont = legend.m_fontValueText;
      SizeDoubleXY gridSize = scale.m_sizeGrid;
      // scaleTop and the offsets below are relative to top, which is added back whenever an
      // absolute coordinate is built.
      float scaleTop = scaleOffset.Y + gap;
      float separatorHeight = 0f;
      float borderWidth = scale.m_iScaleBorderWidth;
      float scaleWidth = scale.m_iScaleSizeDim2;
      float scaleLength = scale.m_iScaleSizeDim1;
      float scaleLeft = scaleOffset.X + borderWidth;
      float offsetY = scaleTop + borderWidth;
      if (series is ElvaRo.WPF.ChartingMVVM.Series3D.WaterfallSeries3D) {
        // Separators are as thick as contourLineWidth only when the series' contour style or type
        // is nonzero; polar series never get separators.
        separatorHeight = (float)(((int)(series as ElvaRo.WPF.ChartingMVVM.Series3D.WaterfallSeries3D).m_contourLineStyle == 0) ? 0 : contourLineWidth);
      } else if (series is ElvaRo.WPF.ChartingMVVM.Series3D.SurfaceGridSeries3D) {
        separatorHeight = (float)(((int)(series as ElvaRo.WPF.ChartingMVVM.Series3D.SurfaceGridSeries3D).m_contourLineType == 0) ? 0 : contourLineWidth);
      } else if (series is ElvaRo.WPF.ChartingMVVM.Series3D.SurfaceMeshSeries3D) {
        separatorHeight = (float)(((int)(series as ElvaRo.WPF.ChartingMVVM.Series3D.SurfaceMeshSeries3D).m_contourLineType == 0) ? 0 : contourLineWidth);
      } else if (series is ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensitySeriesBase) {
        separatorHeight = (float)(((int)(series as ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensitySeriesBase).m_contourLineType == 0) ? 0 : contourLineWidth);
      } else if (series is ElvaRo.WPF.ChartingMVVM.SeriesPolar.PointLineSeriesPolar) {
        separatorHeight = 0f;
      }
      // The separator thickness is rounded to a whole pixel, so 1.6 becomes 2 and 1.4 becomes 1.
      separatorHeight = (int)(separatorHeight + 0.5f);
      if (!topToBottom) {
        // For bottom-up drawing the cursor starts at the bar's bottom edge, and each cell is
        // placed by moving up from there.
        offsetY += scaleLength;
      }
      float scaleX = left + scaleLeft;
      int stepCount = (palette.m_listSteps != null) ? palette.m_listSteps.Count : 0;
      // When either of the lists rblhf and rblhg is missing or has a count that differs from
      // m_listSteps, palette.rblhk() is called first, and the steps are then read from rblhg.
      if (palette.rblhf == null || palette.rblhf.Count != stepCount || palette.rblhg == null || palette.rblhg.Count != stepCount) {
        palette.rblhk();
      }
      List<ElvaRo.WPF.ChartingMVVM.PaletteStep> steps = palette.rblhg;
      int count = steps.Count;
      // With no steps nothing is drawn, not even the border or the value labels.
      if (count < 1) return;
      double availableLength = scaleLength;
      if (0 < count) {
        // Separators between cells use up part of the bar's length. For example, length 200 with 5
        // steps and 2-pixel separators leaves 200 - 4 * 2 = 192 for the cells; if nothing is left,
        // the method returns.
        availableLength -= ((count - 1) * separatorHeight);
      }
      string label = "";
      RectangleRD labelRect = RectangleRD.Empty;
      if (availableLength <= 0.0) {
        return;
      }
      double remainder = 0.0;
      double totalRange = 1.0;
      double range = 1.0;
      if (0 < count) {
        // totalRange runs from the palette minimum to the last step's maximum. The first cell's
        // span runs from that minimum to the first step's maximum.
        totalRange = steps[count - 1].m_dMaxValue - palette.m_dMinValue;
        range = Math.Abs(steps[0].m_dMaxValue - palette.m_dMinValue);
      }
      // The first cell's height is truncated to whole pixels, and the fractional part is kept in
      // remainder for the later cells. For example, 100 pixels with a span of 10 out of 30 gives
      // 33, with 0.33 carried.
      remainder = availableLength * range / totalRange;
      float segmentHeight = (int)(availableLength * range / totalRange);
      remainder -= segmentHeight;
      if (!topToBottom) {
        // Bottom-up, the cursor moves up by the cell height so that offsetY is the cell's top
        // edge.
        offsetY -= segmentHeight;
      }
      // These starting edges feed the border drawn at the end; borderBottomY stays the bottom of
      // the first cell.
      float borderBottomY = top + offsetY + segmentHeight;
      float borderTopY = top + scaleTop;
      RectangleRD segmentRect = new RectangleRD(scaleX, top + offsetY, scaleWidth, segmentHeight);
      // The integer-truncated rectangle of each cell is written to
      // m_viewXY.m_drawRoundGraphRectInside before that cell is filled.
      m_viewXY.m_drawRoundGraphRectInside = new RectangleRD((float)(int)segmentRect.X, (float)(int)segmentRect.Y, (float)(int)segmentRect.Width, (float)(int)segmentRect.Height);
      // This fill is reused for the first separator, then disposed and recreated for each
      // following step.
      Fill fill = CreateScaleCellFill(fillStyle, palette, steps, baseColor, 0, false, topToBottom);
      float gridWidth = (float)(gridSize.Width);
      float gridHeight = (float)(gridSize.Height);
      ElvaRo.RenderingDefinitions.RectangleRD clipRect = segmentRect;
      float labelX, posY, borderTop, borderLeft, borderRight, borderBottom;
      // Cells outside the legend's clip area are skipped. The renderer clip is narrowed only for
      // the wireframe sample and then restored, so later drawing is not clipped to this cell.
      if (AltLegendBoxXY_CalcIntersectedRect(legend, ref clipRect, false)) {
        FillScaleCell(fillStyle, segmentRect, fill, clipRect);
        ElvaRo.RenderingDefinitions.RectangleRD savedClip = this.m_rd.GetClipRect();
        m_rd.SetClipRect(clipRect);
        this.DrawVerticalWireframeSample(series, scaleX, top + offsetY + segmentHeight, gridWidth, gridHeight, scaleWidth, segmentHeight - 1f, steps, 0, topToBottom);
        m_rd.SetClipRect(savedClip);
      }
      if (0f < separatorHeight) {
        // Bottom-up, the cursor moves above the first cell by the separator thickness; top-down,
        // it moves past the cell, and after drawing it also moves past the separator.
        if (!topToBottom) {
          offsetY -= separatorHeight;
        } else {
          offsetY += segmentHeight;
        }
        segmentRect = new ElvaRo.RenderingDefinitions.RectangleRD((float)(int)scaleX, (float)(int)(top + offsetY), scaleWidth, separatorHeight);
        // Separators are solid strips in the nominal color of the step they follow.
        fill.m_color = GetNominalColor(series, steps, 0);
        fill.m_enumGradientFillType = GradientFill.Solid;
        fill.m_enumStyle = RectFillStyle.ColorOnly;
        ElvaRo.RenderingDefinitions.RectangleRD separatorClip = new ElvaRo.RenderingDefinitions.RectangleRD(segmentRect.X, segmentRect.Y, segmentRect.Width, segmentRect.Height);
        if (AltLegendBoxXY_CalcIntersectedRect(legend, ref separatorClip, false)) {
          FillRectangleClipped(segmentRect, fill, true, separatorClip);
        }
        if (topToBottom) {
          offsetY += separatorHeight;
        }
      } else if (topToBottom) {
        offsetY += segmentHeight;
      }
      // Index -1 asks for the palette's minimum-value label. It is placed at the bar's starting
      // edge: the bottom when drawing bottom-up, the top when drawing top-down.
      label = ElvaRo.WPF.ChartingMVVM.Views.LegendBoxLayoutUtils.DimColorPaletteValueToLegendBoxString(series, palette, -1);
      labelX = scaleX + scaleWidth + gap + borderWidth;
      posY = 0f;
      if (!string.IsNullOrEmpty(label)) {
        labelRect = amxcp.Invoke(label, valueFont);
        posY = top + scaleTop + (float)(scaleLength) + borderWidth;
        if (topToBottom) {
          posY = top + scaleTop + borderWidth;
        }
        labelRect.Location = new global::ElvaRo.RenderingDefinitions.PointFloat((int)labelX, (int)posY);
        // The minimum label is queued with its real rectangle, so the overlap checks for later
        // labels take it into account.
        if (palette.m_bShowMinValueLegendLabel) {
          textParts.Add(new TextWithDimensions(label, labelRect, false));
          renderers.Add(new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(scale, null, label, new global::ElvaRo.RenderingDefinitions.PointFloat(labelX, posY), valueFont, valueColor, global::ElvaRo.RenderingDefinitions.Alignment.Far, global::ElvaRo.RenderingDefinitions.Alignment.Center, 0.0, ref textParts[textParts.Count - 1].m_rectTextMeasured));
        }
      }
      for (int stepIndex = 1; stepIndex < count; stepIndex++) {
        // Each cell's exact height is truncated, and the fractions carry forward; once they reach
        // a whole pixel, that cell gets one extra pixel. With three equal steps over 100 pixels
        // the heights are 33, 33 and 34, which sum to exactly 100.
        range = steps[stepIndex].m_dMaxValue - steps[stepIndex - 1].m_dMaxValue;
        double exactHeight = range * availableLength / totalRange;
        segmentHeight = (int)(exactHeight);
        exactHeight -= segmentHeight;
        remainder += exactHeight;
        if (1.0 <= remainder) {
          segmentHeight++;
          remainder--;
        }
        if (!topToBottom) {
          offsetY -= segmentHeight;
        }
        posY = top + offsetY;
        segmentRect = new ElvaRo.RenderingDefinitions.RectangleRD(scaleX, posY, scaleWidth, segmentHeight);
        // The previous step's fill is disposed before the next one is created.
        if ((object)(fill) != null) {
          fill.Dispose();
        }
        fill = CreateScaleCellFill(fillStyle, palette, steps, baseColor, stepIndex, false, topToBottom);
        m_viewXY.m_drawRoundGraphRectInside = new RectangleRD((float)(int)segmentRect.X, (float)(int)segmentRect.Y, (float)(int)segmentRect.Width, (float)(int)segmentRect.Height);
        clipRect = segmentRect;
        if (AltLegendBoxXY_CalcIntersectedRect(legend, ref clipRect, false)) {
          FillScaleCell(fillStyle, segmentRect, fill, clipRect);
          RectangleRD savedStepClip = this.m_rd.GetClipRect();
          m_rd.SetClipRect(clipRect);
          this.DrawVerticalWireframeSample(series, scaleX, posY + segmentHeight, gridWidth, gridHeight, scaleWidth, (segmentHeight), steps, stepIndex, topToBottom);
          m_rd.SetClipRect(savedStepClip);
        }
        // After the cell, the cursor moves to where the next separator goes: up by the separator
        // height when drawing bottom-up, down past the cell when drawing top-down.
        if (!topToBottom) {
          offsetY -= separatorHeight;
        } else {
          offsetY += segmentHeight;
        }
        posY = top + offsetY;
        // Separators are drawn only between cells. The strip after the last cell is drawn after
        // the loop, at the bar's far end.
        if (separatorHeight > 0f && stepIndex < count - 1) {
          segmentRect = new ElvaRo.RenderingDefinitions.RectangleRD((float)(int)scaleX, (float)(int)posY, scaleWidth, separatorHeight);
          fill.m_color = GetNominalColor(series, steps, stepIndex);
          fill.m_enumStyle = RectFillStyle.ColorOnly;
          fill.m_enumGradientFillType = GradientFill.Solid;
          ElvaRo.RenderingDefinitions.RectangleRD stepSeparatorClip = new ElvaRo.RenderingDefinitions.RectangleRD(segmentRect.X, segmentRect.Y, segmentRect.Width, segmentRect.Height);
          if (AltLegendBoxXY_CalcIntersectedRect(legend, ref stepSeparatorClip, false)) {
            FillRectangleClipped(segmentRect, fill, true, stepSeparatorClip);
          }
        }
        posY = top + offsetY;
        // The label shows the upper value of the previous step and is placed at the boundary
        // shared with the previous cell, offset by half a separator.
        label = ElvaRo.WPF.ChartingMVVM.Views.LegendBoxLayoutUtils.DimColorPaletteValueToLegendBoxString(series, palette, stepIndex - 1);
        labelRect = amxcp.Invoke(label, valueFont);
        if (!topToBottom) {
          posY += separatorHeight + segmentHeight + separatorHeight / 2f;
        } else {
          posY += (-segmentHeight) + separatorHeight / 2f;
        }
        labelRect.Location = new global::ElvaRo.RenderingDefinitions.PointFloat((int)labelX, (int)posY);
        // Boundary labels are queued only when the previous step allows a label and the label does
        // not overlap any text already queued.
        if (stepIndex < count - 1 && !AnyLabelIntersects(textParts, labelRect)) {
          if (steps[stepIndex - 1].m_bShowLegendLabel) {
            textParts.Add(new TextWithDimensions(label, labelRect, false));
            renderers.Add(new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(scale, null, label, new global::ElvaRo.RenderingDefinitions.PointFloat(labelX, posY), valueFont, valueColor, global::ElvaRo.RenderingDefinitions.Alignment.Far, global::ElvaRo.RenderingDefinitions.Alignment.Center, 0.0, ref textParts[textParts.Count - 1].m_rectTextMeasured));
          }
        } else if (stepIndex == count - 1) {
          string lastLabel = ElvaRo.WPF.ChartingMVVM.Views.LegendBoxLayoutUtils.DimColorPaletteValueToLegendBoxString(series, palette, count - 1);
          RectangleRD lastLabelRect = amxcp.Invoke(lastLabel, valueFont);
          float lastLabelY = top + scaleTop + gap;
          if (topToBottom) {
            lastLabelY += (lastLabelRect.Height / 2f);
          } else {
            lastLabelY -= (lastLabelRect.Height / 2f);
          }
          lastLabelRect.Location = new global::ElvaRo.RenderingDefinitions.PointFloat((int)labelX, (int)lastLabelY);
          if (steps[stepIndex - 1].m_bShowLegendLabel && !AnyLabelIntersects(textParts, labelRect)) {
            if (!AnyLabelIntersects(new List<TextWithDimensions> { new TextWithDimensions(label, labelRect, false) }, lastLabelRect)) {
              textParts.Add(new TextWithDimensions(label, labelRect, false));
              renderers.Add(new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(scale, null, label, new global::ElvaRo.RenderingDefinitions.PointFloat(labelX, posY), valueFont, valueColor, global::ElvaRo.RenderingDefinitions.Alignment.Far, global::ElvaRo.RenderingDefinitions.Alignment.Center, 0.0, ref textParts[textParts.Count - 1].m_rectTextMeasured));
            }
          }
        }
        // Top-down, the cursor skips the separator so that the next cell starts right after it.
        if (topToBottom) {
          offsetY += separatorHeight;
        }
      }
      // A closing strip in the last step's color is drawn at the far end of the bar: at the scale
      // top when drawing bottom-up, and at scaleTop + scaleLength when drawing top-down.
      if (separatorHeight > 0f && 0 < count) {
        if (!topToBottom) {
          segmentRect = new ElvaRo.RenderingDefinitions.RectangleRD((float)(int)scaleX, top + scaleTop, scaleWidth, separatorHeight);
        } else {
          segmentRect = new ElvaRo.RenderingDefinitions.RectangleRD((float)(int)scaleX, top + scaleTop + scaleLength, scaleWidth, separatorHeight);
        }
        fill.m_color = GetNominalColor(series, steps, count - 1);
        fill.m_enumStyle = RectFillStyle.ColorOnly;
        fill.m_enumGradientFillType = GradientFill.Solid;
        ElvaRo.RenderingDefinitions.RectangleRD lastSeparatorClip = new ElvaRo.RenderingDefinitions.RectangleRD(segmentRect.X, segmentRect.Y, segmentRect.Width, segmentRect.Height);
        if (AltLegendBoxXY_CalcIntersectedRect(legend, ref lastSeparatorClip, false)) {
          FillRectangleClipped(segmentRect, fill, true, lastSeparatorClip);
        }
      }
      if ((object)(fill) != null) {
        fill.Dispose();
        fill = null;
      }
      // The border's far edge comes from the last rectangle drawn. That is the closing strip when
      // separators exist, or otherwise the last cell. The final label is placed on that edge.
      if (!topToBottom) {
        borderTopY = segmentRect.Y;
        posY = borderTopY;
      } else {
        borderTopY += borderWidth;
        borderBottomY = segmentRect.Y + segmentRect.Height;
        posY = borderBottomY;
      }
      // The maximum-value label is queued with an empty rectangle and is not checked for overlap.
      if (steps[count - 1].m_bShowLegendLabel) {
        label = ElvaRo.WPF.ChartingMVVM.Views.LegendBoxLayoutUtils.DimColorPaletteValueToLegendBoxString(series, palette, count - 1);
        labelRect = amxcp.Invoke(label, valueFont);
        textParts.Add(new TextWithDimensions(label, RectangleRD.Empty, false));
        renderers.Add(new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(scale, null, label, new global::ElvaRo.RenderingDefinitions.PointFloat(labelX, posY), valueFont, valueColor, global::ElvaRo.RenderingDefinitions.Alignment.Far, global::ElvaRo.RenderingDefinitions.Alignment.Center, 0.0, ref textParts[textParts.Count - 1].m_rectTextMeasured));
      }
      // The border rectangle is widened by half the border width on each side, and its clip is one
      // pixel larger, so the stroke centered on the edges is not cut off.
      borderTop = borderTopY - borderWidth / 2f;
      borderLeft = scaleX - borderWidth / 2f;
      borderRight = scaleX + scaleWidth + borderWidth / 2f;
      borderBottom = borderBottomY + borderWidth / 2f;
      clipRect = new ElvaRo.RenderingDefinitions.RectangleRD(borderLeft, borderTop, borderRight - borderLeft + 1f, borderBottom - borderTop + 1f);
      if (AltLegendBoxXY_CalcIntersectedRect(legend, ref clipRect, false)) {
        ElvaRo.RenderingDefinitions.RectangleRD savedBorderClip = this.m_rd.GetClipRect();
        m_rd.SetClipRect(clipRect);
        // The points cover the top, right, bottom and left edges; the top and bottom edges reach
        // half a border width past each side so the corners are filled.
        global::ElvaRo.RenderingEngine.DrawData border = m_rd.MakeLineDrawData(new global::ElvaRo.RenderingDefinitions.PointFloat[] { new global::ElvaRo.RenderingDefinitions.PointFloat(borderLeft - borderWidth / 2f, borderTop), new global::ElvaRo.RenderingDefinitions.PointFloat(borderRight + borderWidth / 2f, borderTop), new global::ElvaRo.RenderingDefinitions.PointFloat(borderRight, borderTop), new global::ElvaRo.RenderingDefinitions.PointFloat(borderRight, borderBottom), new global::ElvaRo.RenderingDefinitions.PointFloat(borderLeft - borderWidth / 2f, borderBottom), new global::ElvaRo.RenderingDefinitions.PointFloat(borderRight + borderWidth / 2f, borderBottom), new global::ElvaRo.RenderingDefinitions.PointFloat(borderLeft, borderBottom), new global::ElvaRo.RenderingDefinitions.PointFloat(borderLeft, borderTop) }, true, borderWidth, global::ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, global::ElvaRo.RenderingDefinitions.LineAntialias.None, scale.m_scaleBorderColor.ToArgb(), global::ElvaRo.RenderingDefinitions.LineJointMitering.Mitered, true, false);
        this.m_rd.DrawWithDrawData(border);
        // The draw data is released right after drawing, and the previous clip is then restored.
        global::ElvaRo.RenderingEngine.DrawData.Dispose(border);
        m_rd.SetClipRect(savedBorderClip);
      }
    }
    /// <summary>
    /// Returns the surface scale settings held by a 3D, XY or polar legend box, and null for any
    /// other legend type.
    /// </summary>
    private ElvaRo.WPF.ChartingMVVM.Views.LegendBoxSurfaces GetSurfaceScaleLegend(ElvaRo.WPF.ChartingMVVM.Views.LegendBoxBase legend) {
      ElvaRo.WPF.ChartingMVVM.Views.LegendBoxSurfaces scale = null;
      if (legend is ElvaRo.WPF.ChartingMVVM.Views.View3D.LegendBox3D) {
        scale = ((object)legend as ElvaRo.WPF.ChartingMVVM.Views.View3D.LegendBox3D).m_legendBoxSurfaceScale;
      } else if (legend is ElvaRo.WPF.ChartingMVVM.Views.ViewXY.LegendBoxXY) {
        scale = ((object)legend as ElvaRo.WPF.ChartingMVVM.Views.ViewXY.LegendBoxXY).m_legendBoxIntensityScale;
      } else if (legend is ElvaRo.WPF.ChartingMVVM.Views.ViewPolar.LegendBoxPolar) {
        scale = ((object)legend as ElvaRo.WPF.ChartingMVVM.Views.ViewPolar.LegendBoxPolar).m_scale;
      }
      return scale;
    }
    private void FillScaleCell(SurfaceFillStyle fillStyle, RectangleRD rect, Fill fill, RectangleRD clip) {
      // For FromSurfacePoints the cell is cut into equal vertical strips, one for each pair of
      // neighboring ColorSpectrumArray colors, and each strip is a gradient between the two
      // colors. For example, 5 colors over a 20-pixel cell give 4 strips 5 pixels wide. Other
      // styles fill the whole cell with the given fill.
      if (fillStyle == SurfaceFillStyle.FromSurfacePoints) {
        float segmentWidth = (rect.Width / (ColorSpectrumArray.Length - 1));
        float x = rect.X;
        for (int index = 0; index < (ColorSpectrumArray.Length - 1); index++) {
          RectangleRD segment = new RectangleRD(x, rect.Y, segmentWidth, rect.Height);
          fill.m_color = ColorSpectrumArray[index];
          fill.m_colorGradient = ColorSpectrumArray[index + 1];
          FillRectangleClipped(segment, fill, true, clip);
          x += segmentWidth;
        }
      } else {
        FillRectangleClipped(rect, fill, true, clip);
      }
    }
  }
}
