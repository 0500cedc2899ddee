/*
 * Draws the per-series entries of a chart legend box: a small icon that imitates how the series
 * looks, the series title, and an optional visibility check box. DrawLegendBoxSeriesItem picks an
 * icon routine by the series' runtime type. It then clips the title and check box to the legend
 * box and records their pixel bounds on the series. Most icon routines cache render objects on the
 * series and rebuild them only when the cache is missing, the legend box marks its icons dirty, or
 * a scroll bar is active. Every routine that changes the renderer's clip rectangle or antialiasing
 * saves the previous value first and restores it after drawing.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ColorRD = ElvaRo.RenderingDefinitions.ColorRD;
using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
using RectangleRD = ElvaRo.RenderingDefinitions.RectangleRD;

namespace ElvaRo.WinForms.Charting
{
  public sealed partial class LanneRen : UserControl, IChartNode, IChartNodeInt, IDisposable
  {
    /// <summary>
    /// Draws a single series entry of a legend box: the series icon, its title and the optional check box.
    /// </summary>
    private void DrawLegendBoxSeriesItem(LegendBoxBase legendBox, SeriesBaseXY series, string title, ColorRD titleColor, FontRD titleFont,
                                         int checkBoxX, int itemY, int itemSize, int iconX, int iconCenterY, int iconWidth, int iconHeight,
                                         int titleX, int titleY, bool showCheckBox, ref List<TextItem> textItems)
    {
      // Icons are optional; the title and check box below are handled whether or not icons are
      // shown.
      if (legendBox.m_bShowIcons)
      {
        // The cached icon geometry holds absolute coordinates, so while either scroll bar is in a
        // non-default state the icons are rebuilt at their current positions instead of reused.
        bool scrolled = false;
        if (legendBox.m_horizontalScrollBar != null && legendBox.m_horizontalScrollBar.m_scrollState != default)
          scrolled = true;
        if (legendBox.m_verticalScrollBar != null && legendBox.m_verticalScrollBar.m_scrollState != default)
          scrolled = true;

        // The first matching branch wins, so the order matters. AreaSeries and HighLowSeries are
        // kept out of the point-line icon so they can reach a later branch. A series matching no
        // branch gets no icon but still gets its title and check box.
        if (series is PointLineSeriesBase pointLineSeries && !(series is AreaSeries) && !(series is HighLowSeries))
          DrawPointLineSeriesIcon(legendBox, pointLineSeries, scrolled, iconX, iconCenterY, iconWidth, iconHeight);
        else if (series is BlockSeriesBase blockSeries)
          DrawBlockSeriesIcon(legendBox, blockSeries, scrolled, iconX, iconCenterY, iconWidth);
        else if (series is LineCollection lineCollection)
          DrawLineCollectionIcon(legendBox, lineCollection, scrolled, iconX, iconCenterY, iconWidth);
        else if (series is ConstantLine constantLine)
          DrawConstantLineIcon(legendBox, constantLine, scrolled, iconX, iconCenterY, iconWidth, iconHeight);
        else if (series is BarSeries barSeries)
          DrawBarSeriesIcon(legendBox, barSeries, itemY, itemSize, iconX, iconCenterY, iconWidth, iconHeight);
        else if (series is Band band)
          DrawBandIcon(legendBox, band, itemY, itemSize, iconX, iconCenterY, iconWidth, iconHeight);
        else if (series is StockSeries stockSeries)
          DrawStockSeriesIcon(legendBox, stockSeries, itemY, iconX, iconCenterY, iconWidth, iconHeight);
        else if (series is HighLowSeriesBase highLowSeries)
          DrawHighLowSeriesIcon(legendBox, highLowSeries, scrolled, iconX, iconCenterY, iconWidth, iconHeight);
        else if (series is PolygonSeries polygonSeries)
          DrawPolygonSeriesIcon(legendBox, polygonSeries, iconX, iconCenterY, iconWidth, iconHeight);
      }

      // Receives the bounds of the added text item by reference; the value is not read again in
      // this method.
      RectangleRD textBounds = RectangleRD.Empty;
      LegendBoxXY legendBoxXY = legendBox as LegendBoxXY;
      // && binds tighter than ||, so the highlight colour is used either when the mouse is over
      // the title and highlighting on hover is enabled, or when the series reports itself
      // highlighted.
      if (series.m_interactionState == UserInteractiveObject.InteractionState.IdleOver && legendBoxXY.m_bHighlightSeriesWhenMouseOverTitle || series.IsHighlighted())
        titleColor = legendBoxXY.m_highlightedTitleColor;

      // The title's natural size is measured first, so that a narrowing by the clip can be
      // detected afterwards.
      RectangleRD titleSize = m_measureText(title, titleFont);
      RectangleRD titleRect = new RectangleRD((float)titleX, (float)titleY, titleSize.Width, titleSize.Height);
      // ClipToLegendBox shrinks the rectangle to the legend box and returns false when nothing
      // remains. In that case no text is queued and the stored bounds are cleared.
      if (ClipToLegendBox(legendBox, ref titleRect, false))
      {
        // A clipped width below the measured width means the title runs past the legend box, so
        // the text and rectangle are shortened to fit.
        if (titleRect.Width < titleSize.Width)
          TruncateTitle(ref title, titleFont, m_measureText, ref titleRect, titleX);
        // The title is not drawn here; it is queued in textItems and drawn later with the other
        // legend texts.
        textItems.Add(new TextItem(legendBox, null, title, new PointFloat(titleX, titleY), titleFont, titleColor, TextAlignmentRD.Near, TextAlignmentRD.Near, 0d, ref textBounds));
        // The stored bounds are the clipped rectangle with coordinates truncated to whole pixels,
        // not the full measured title size.
        series.m_legendItemBounds.TitleBounds = ToPixelRectangle(titleRect);
      }
      else
      {
        // Clearing the bounds keeps a hidden title from keeping an area from an earlier layout.
        series.m_legendItemBounds.TitleBounds = RectangleRD.Empty;
      }

      if (showCheckBox)
      {
        // The check box is a square of itemSize at the left of the item row.
        RectangleRD checkBoxRect = new RectangleRD((float)checkBoxX, (float)itemY, (float)itemSize, (float)itemSize);
        if (ClipToLegendBox(legendBox, ref checkBoxRect, false))
        {
          // The renderer clip is narrowed to the visible part of the box so a partly scrolled-out
          // box is cut off. The previous clip is put back right after drawing.
          RectangleRD previousClip = m_rd.GetClipRectangle();
          m_rd.SetClipRectangle(checkBoxRect);
          // The check mark reflects the series' m_bVisible flag.
          m_rd.DrawCheckBox(checkBoxX, itemY, itemSize, legendBox.m_checkBoxColor, series.m_bVisible, legendBox.m_checkMarkColor, legendBox.m_checkBoxBackgroundColor);
          m_rd.SetClipRectangle(previousClip);
          series.m_legendItemBounds.CheckBoxBounds = ToPixelRectangle(checkBoxRect);
        }
        else
        {
          // An empty rectangle records that no part of the check box is visible.
          series.m_legendItemBounds.CheckBoxBounds = RectangleRD.Empty;
        }
      }
    }

    /// <summary>
    /// Converts to whole pixels by truncating each component toward zero. For example, X 12.7 and
    /// Width 30.9 become 12 and 30, and -0.5 becomes 0.
    /// </summary>
    private static RectangleRD ToPixelRectangle(RectangleRD rect)
    {
      return new RectangleRD((float)(int)rect.X, (float)(int)rect.Y, (float)(int)rect.Width, (float)(int)rect.Height);
    }

    /// <summary>
    /// Returns a two-point horizontal segment across the full icon width at the icon's vertical
    /// centre. It is used for all straight line icons.
    /// </summary>
    private static PointFloat[] CreateIconLinePoints(int iconX, int iconCenterY, int iconWidth)
    {
      return new PointFloat[] { new PointFloat(iconX, iconCenterY), new PointFloat(iconX + iconWidth, iconCenterY) };
    }

    /// <summary>
    /// Rotates the vector (0, iconHeight) about Z by the point angle and returns a quarter of the
    /// result. At angle 0 with iconHeight 16 the rotated vector is (0, 16), so the offset is (0,
    /// 4). Callers use it to shift flag-shaped points so the flag sits inside the icon.
    /// </summary>
    private static SharpDX.Vector2 GetFlagIconOffset(double angleDegrees, int iconHeight)
    {
      float radians = (float)MathRoutines.DegreesAsRadians(angleDegrees);
      SharpDX.Vector4 rotated = SharpDX.Vector2.Transform(new SharpDX.Vector2(0f, (float)iconHeight), SharpDX.Matrix.RotationZ(radians));
      return new SharpDX.Vector2(rotated.X / 4f, rotated.Y / 4f);
    }

    /// <summary>
    /// Draws a cached render object clipped to the legend area. Nothing is drawn when that area has
    /// no positive width and height, for example when the legend is scrolled fully out of view.
    /// </summary>
    private void DrawClippedToLegendBox(LegendBoxBase legendBox, RenderObjectRD renderObject)
    {
      RectangleRD clip = GetLegendClipRectangle(legendBox, false);
      if (clip.Width > 0f && clip.Height > 0f)
      {
        RectangleRD previousClip = m_rd.GetClipRectangle();
        m_rd.SetClipRectangle(clip);
        m_rd.Draw(renderObject);
        m_rd.SetClipRectangle(previousClip);
      }
    }

    /// <summary>
    /// Draws a line segment and/or one marker, depending on which parts of the series are visible.
    /// Both are cached in m_legendIconLine and m_legendIconPoints.
    /// </summary>
    private void DrawPointLineSeriesIcon(LegendBoxBase legendBox, PointLineSeriesBase series, bool scrolled, int iconX, int iconCenterY, int iconWidth, int iconHeight)
    {
      if (series.m_bLineVisible)
      {
        // The non-short-circuit | only combines booleans here; the cache is rebuilt when missing,
        // when the legend box marks icons dirty, or while scrolled.
        if ((series.m_legendIconLine == null || legendBox.m_bIconsDirty) | scrolled)
        {
          // The series' own line ending is swapped for Flat only while the icon is created, then
          // restored, so the icon gets flat ends and the series setting is unchanged.
          LineEndingRD savedEnding = series.m_lineStyle.m_lineEnding;
          series.m_lineStyle.m_lineEnding = LineEndingRD.Flat;
          // The old render object is disposed and the field cleared before a replacement is
          // created, so the previous object is not left undisposed.
          RenderObjectRD.DisposeAndClear(ref series.m_legendIconLine);
          series.m_legendIconLine = m_rd.CreateLine(iconWidth, CreateIconLinePoints(iconX, iconCenterY, iconWidth), false, (float)series.m_lineStyle.m_dWidth,
            (LinePatternRD)series.m_lineStyle.m_enumPattern, (AntialiasingRD)series.m_lineStyle.m_enumAntiAliasing,
            series.m_lineStyle.m_color.ToColorRD(), series.m_lineStyle.m_lineEnding, true, false);
          series.m_lineStyle.m_lineEnding = savedEnding;
        }
        DrawClippedToLegendBox(legendBox, series.m_legendIconLine);
      }

      if (series.m_bPointsVisible)
      {
        // Bitmap markers use a separate legend bitmap id. It is reloaded when it was never loaded
        // (negative) or when the renderer reports it invalid.
        if (series.m_pointStyle.m_enumShape == Shape.Bitmap)
        {
          if (series.m_pointStyle.m_iLegendBitmapId < 0 || m_rd.IsBitmapInvalid(series.m_pointStyle.m_iLegendBitmapId))
            series.m_pointStyle.m_iLegendBitmapId = m_rd.LoadBitmap(series.m_pointStyle.m_bitmap, series.m_pointStyle.m_iBitmapAlphaLevel);
        }

        if ((series.m_legendIconPoints == null || legendBox.m_bIconsDirty) | scrolled)
        {
          // The marker size and border are changed on the series style only to build the icon.
          // They are put back after CreatePoints, so the plotted series keeps its real size.
          float savedWidth = (float)series.m_pointStyle.m_dWidth;
          float savedHeight = (float)series.m_pointStyle.m_dHeight;
          float savedBorderWidth = (float)series.m_pointStyle.m_dBorderWidth;
          // The marker is fitted into half of the icon while its aspect ratio is kept. Example
          // with iconWidth 20 and iconHeight 16: a 10x20 marker (ratio 0.5) becomes 5x8, and a
          // 20x10 marker (ratio 2) becomes 10x4.
          float aspectRatio = savedWidth / savedHeight;
          if (aspectRatio < 1f)
          {
            series.m_pointStyle.m_dWidth = 0.5f * iconWidth * aspectRatio;
            series.m_pointStyle.m_dHeight = 0.5f * iconHeight;
          }
          else
          {
            series.m_pointStyle.m_dWidth = 0.5f * iconWidth;
            series.m_pointStyle.m_dHeight = 0.5f * iconHeight / aspectRatio;
          }
          // A positive border is set to 2 so it stays visible at icon size; a zero border stays
          // zero.
          if (0d < series.m_pointStyle.m_dBorderWidth)
            series.m_pointStyle.m_dBorderWidth = 2d;

          int x = iconX;
          int y = iconCenterY;
          // Flag shapes are moved by the rotated quarter-height offset so that the flag drawn at
          // its angle stays within the icon.
          if (series.m_pointStyle.m_enumShape == Shape.Flag || series.m_pointStyle.m_enumShape == Shape.FlagLightning)
          {
            SharpDX.Vector2 offset = GetFlagIconOffset(series.m_pointStyle.m_dAngle, iconHeight);
            x -= (int)offset.X;
            y += (int)offset.Y;
          }
          // Loads the bitmap when the id is still negative at build time.
          if (series.m_pointStyle.m_enumShape == Shape.Bitmap && series.m_pointStyle.m_iLegendBitmapId < 0)
            series.m_pointStyle.m_iLegendBitmapId = m_rd.LoadBitmap(series.m_pointStyle.m_bitmap, series.m_pointStyle.m_iBitmapAlphaLevel);

          // One point at the horizontal centre of the icon; x + iconWidth / 2 uses integer
          // division.
          m_rd.CreatePoints(ref series.m_legendIconPoints, new PointFloat[] { new PointFloat(x + iconWidth / 2, y) },
            PointStyleConverter.ToRenderingStyle(series.m_pointStyle), true, false, null, PointColoringTarget.Off);

          series.m_pointStyle.m_dWidth = savedWidth;
          series.m_pointStyle.m_dHeight = savedHeight;
          series.m_pointStyle.m_dBorderWidth = savedBorderWidth;
        }

        // Points are drawn with antialiasing forced on. The caller's antialiasing setting and clip
        // are both restored afterwards.
        RectangleRD clip = GetLegendClipRectangle(legendBox, false);
        if (clip.Width > 0f && clip.Height > 0f)
        {
          RectangleRD previousClip = m_rd.GetClipRectangle();
          bool antialiasing = m_rd.GetAntialiasing();
          m_rd.SetAntialiasing(true);
          m_rd.SetClipRectangle(clip);
          m_rd.Draw(series.m_legendIconPoints);
          m_rd.SetClipRectangle(previousClip);
          m_rd.SetAntialiasing(antialiasing);
        }
      }
    }

    /// <summary>
    /// Block series get a plain solid line icon in the series colour and line width. Nothing is
    /// drawn for a hidden series, and the cache is not refreshed for it.
    /// </summary>
    private void DrawBlockSeriesIcon(LegendBoxBase legendBox, BlockSeriesBase series, bool scrolled, int iconX, int iconCenterY, int iconWidth)
    {
      if (!series.m_bVisible)
        return;

      if ((series.m_legendIconLine == null || legendBox.m_bIconsDirty) | scrolled)
      {
        RenderObjectRD.DisposeAndClear(ref series.m_legendIconLine);
        series.m_legendIconLine = m_rd.CreateLine(iconWidth, CreateIconLinePoints(iconX, iconCenterY, iconWidth), false, (float)series.m_dLineWidth,
          LinePatternRD.Solid, AntialiasingRD.Normal, series.m_color.ToColorRD(), LineEndingRD.Flat, true, false);
      }
      DrawClippedToLegendBox(legendBox, series.m_legendIconLine);
    }

    private void DrawLineCollectionIcon(LegendBoxBase legendBox, LineCollection series, bool scrolled, int iconX, int iconCenterY, int iconWidth)
    {
      // Same rebuild rule as the other line icons, but the old object is disposed with
      // DisposeObject and then replaced by assignment, without clearing the field first.
      if ((series.m_legendIconLines == null || legendBox.m_bIconsDirty) | scrolled)
      {
        LineEndingRD savedEnding = series.m_lineStyle.m_lineEnding;
        series.m_lineStyle.m_lineEnding = LineEndingRD.Flat;
        RenderObjectRD.DisposeObject(series.m_legendIconLines);
        series.m_legendIconLines = m_rd.CreateLine(iconWidth, CreateIconLinePoints(iconX, iconCenterY, iconWidth), false, (float)series.m_lineStyle.m_dWidth,
          (LinePatternRD)series.m_lineStyle.m_enumPattern, (AntialiasingRD)series.m_lineStyle.m_enumAntiAliasing,
          series.m_lineStyle.m_color.ToColorRD(), series.m_lineStyle.m_lineEnding, true, false);
        series.m_lineStyle.m_lineEnding = savedEnding;
      }
      DrawClippedToLegendBox(legendBox, series.m_legendIconLines);
    }

    private void DrawConstantLineIcon(LegendBoxBase legendBox, ConstantLine series, bool scrolled, int iconX, int iconCenterY, int iconWidth, int iconHeight)
    {
      if ((series.m_legendIconLine == null || legendBox.m_bIconsDirty) | scrolled)
      {
        LineEndingRD savedEnding = series.m_lineStyle.m_lineEnding;
        float savedWidth = (float)series.m_lineStyle.m_dWidth;
        // The icon line thickness is a quarter of the icon height with integer division; for
        // example iconHeight 14 gives 3. Both this width and the line ending are restored after
        // creation.
        series.m_lineStyle.m_dWidth = iconHeight / 4;
        series.m_lineStyle.m_lineEnding = LineEndingRD.Flat;
        RenderObjectRD.DisposeAndClear(ref series.m_legendIconLine);
        series.m_legendIconLine = m_rd.CreateLine(iconWidth, CreateIconLinePoints(iconX, iconCenterY, iconWidth), false, (float)series.m_lineStyle.m_dWidth,
          (LinePatternRD)series.m_lineStyle.m_enumPattern, (AntialiasingRD)series.m_lineStyle.m_enumAntiAliasing,
          series.m_lineStyle.m_color.ToColorRD(), series.m_lineStyle.m_lineEnding, true, false);
        series.m_lineStyle.m_lineEnding = savedEnding;
        series.m_lineStyle.m_dWidth = savedWidth;
      }
      DrawClippedToLegendBox(legendBox, series.m_legendIconLine);
    }

    /// <summary>
    /// Draws a filled bar from a private copy of the series fill, with a 2-pixel black base line
    /// that follows the bar orientation of the view.
    /// </summary>
    private void DrawBarSeriesIcon(LegendBoxBase legendBox, BarSeries series, int itemY, int itemSize, int iconX, int iconCenterY, int iconWidth, int iconHeight)
    {
      // The fill copy is rebuilt only when missing or when icons are dirty; scrolling does not
      // rebuild it because the fill carries no coordinates.
      if (series.m_fillLegendIcon == null || legendBox.m_bIconsDirty)
      {
        if (series.m_fillLegendIcon != null)
          series.m_fillLegendIcon.Dispose();
        series.m_fillLegendIcon = new Fill((IChartNode)series);
        if (series.m_fillLegendIcon.m_bitmapFill != null)
          series.m_fillLegendIcon.m_bitmapFill.Dispose();
        // The bitmap fill is copied rather than shared, so changing its layout to Stretch below
        // does not affect the series' own fill.
        series.m_fillLegendIcon.m_bitmapFill = BitmapFill.CreateCopy(series.m_fill.m_bitmapFill, true);
        series.m_fillLegendIcon.m_bitmapSmoothingFilter = series.m_fill.m_bitmapSmoothingFilter;
        series.m_fillLegendIcon.m_color = series.m_fill.m_color;
        series.m_fillLegendIcon.m_gradientColor = series.m_fill.m_gradientColor;
        series.m_fillLegendIcon.m_dGradientDirection = series.m_fill.m_dGradientDirection;
        series.m_fillLegendIcon.m_enumGradientFillType = series.m_fill.m_enumGradientFillType;
        series.m_fillLegendIcon.m_enumStyle = series.m_fill.m_enumStyle;
        if (series.m_fillLegendIcon.m_enumStyle == RectFillStyle.Bitmap)
          series.m_fillLegendIcon.m_bitmapFill.m_enumLayout = BitmapFillLayout.Stretch;
      }

      // The clip is the icon box centred on iconCenterY. When no part of it lies inside the legend
      // box, nothing is drawn.
      RectangleRD clip = new RectangleRD((float)iconX, (float)(iconCenterY - iconHeight / 2), (float)iconWidth, (float)iconHeight);
      if (!ClipToLegendBox(legendBox, ref clip, false))
        return;

      // The bar body is inset 3 pixels on each side, so its width is iconWidth - 6.
      DrawFillRectangle(new RectangleRD((float)(iconX + 3), (float)itemY, (float)(iconWidth - 6), (float)itemSize), series.m_fillLegendIcon, true, clip);

      RectangleRD previousClip = m_rd.GetClipRectangle();
      RectangleRD legendClip = GetLegendClipRectangle(legendBox, false);
      m_rd.SetClipRectangle(legendClip);
      // For horizontal bars the base is a 2-pixel vertical strip iconWidth tall, centred on the
      // item. With iconWidth 20 and itemSize 12 it starts 4 pixels above itemY and ends 4 pixels
      // below the item.
      if (m_viewXY.BarViewOptions.Orientation == BarsOrientation.Vertical)
        m_rd.FillRectangle(new RectangleRD((float)iconX, (float)(itemY + itemSize - 2), (float)iconWidth, 2f), ColorRD.Black);
      else
        m_rd.FillRectangle(new RectangleRD((float)(iconX + 1), (float)(itemY - (iconWidth - itemSize) / 2), 2f, (float)iconWidth), ColorRD.Black);
      m_rd.SetClipRectangle(previousClip);
    }

    private void DrawBandIcon(LegendBoxBase legendBox, Band series, int itemY, int itemSize, int iconX, int iconCenterY, int iconWidth, int iconHeight)
    {
      // The band's fill copy is created only when none exists; the legend's dirty flag does not
      // rebuild it.
      if (series.m_fillLegendIcon == null)
      {
        series.m_fillLegendIcon = Fill.CreateCopy(series.m_fill, true);
        if (series.m_fillLegendIcon.m_enumStyle == RectFillStyle.Bitmap)
          series.m_fillLegendIcon.m_bitmapFill.m_enumLayout = BitmapFillLayout.Stretch;
      }

      RectangleRD clip = new RectangleRD((float)iconX, (float)(iconCenterY - iconHeight / 2), (float)iconWidth, (float)iconHeight);
      if (ClipToLegendBox(legendBox, ref clip, false))
        DrawFillRectangle(new RectangleRD((float)(iconX + 3), (float)itemY, (float)(iconWidth - 6), (float)itemSize), series.m_fillLegendIcon, true, clip);
    }

    /// <summary>
    /// Splits the icon into an up half on the left and a down half on the right. Each half uses its
    /// own fill copy and stick colour.
    /// </summary>
    private void DrawStockSeriesIcon(LegendBoxBase legendBox, StockSeries series, int itemY, int iconX, int iconCenterY, int iconWidth, int iconHeight)
    {
      if (series.m_fillLegendIconUp == null)
      {
        series.m_fillLegendIconUp = Fill.CreateCopy(series.m_fillUp, true);
        if (series.m_fillLegendIconUp.m_enumStyle == RectFillStyle.Bitmap)
          series.m_fillLegendIconUp.m_bitmapFill.m_enumLayout = BitmapFillLayout.Stretch;
      }
      if (series.m_fillLegendIconDown == null)
      {
        series.m_fillLegendIconDown = Fill.CreateCopy(series.m_fillDown, true);
        if (series.m_fillLegendIconDown.m_enumStyle == RectFillStyle.Bitmap)
          series.m_fillLegendIconDown.m_bitmapFill.m_enumLayout = BitmapFillLayout.Stretch;
      }

      RectangleRD clip = new RectangleRD((float)iconX, (float)(iconCenterY - iconHeight / 2), (float)iconWidth, (float)iconHeight);
      if (!ClipToLegendBox(legendBox, ref clip, false))
        return;

      // Each body is just under half the icon wide; for example iconWidth 20 gives (20 - 2) / 2 =
      // 9.
      int bodyWidth = (iconWidth - 2) / 2;
      // Candlestick styles draw a vertical stick behind a filled body in each half. Every other
      // style takes the else branch and draws open and close ticks instead.
      if (series.m_style == StockStyle.CandleStick || series.m_style == StockStyle.OptimizedCandleStick)
      {
        // The stick is centred near the quarter point of the icon. With iconWidth 20 and a stick
        // width of 2, X is iconX + 5 - 1 - 1 = iconX + 3.
        RectangleRD stick = new RectangleRD((float)(iconX + iconWidth / 4 - series.m_iStickWidth / 2 - 1), (float)(itemY - 2), (float)series.m_iStickWidth, (float)(iconHeight - 1));
        if (ClipToLegendBox(legendBox, ref stick, false))
          m_rd.FillRectangle(stick, series.m_stickColorUp);
        // The body is 3/4 of the icon height and starts a third of the height above the icon
        // centre, less one pixel.
        DrawFillRectangle(new RectangleRD((float)iconX, (float)(iconCenterY - iconHeight / 3 - 1), (float)bodyWidth, (float)(3 * iconHeight / 4)), series.m_fillLegendIconUp, true, clip);

        stick = new RectangleRD((float)(iconX + iconWidth - iconWidth / 4 - series.m_iStickWidth / 2 - 1), (float)(itemY - 2), (float)series.m_iStickWidth, (float)(iconHeight - 1));
        if (ClipToLegendBox(legendBox, ref stick, false))
          m_rd.FillRectangle(stick, series.m_stickColorDown);
        DrawFillRectangle(new RectangleRD((float)(iconX + iconWidth / 2), (float)(iconCenterY - iconHeight / 3 - 1), (float)bodyWidth, (float)(3 * iconHeight / 4)), series.m_fillLegendIconDown, true, clip);
      }
      else
      {
        // The left tick is at the lower position and the right tick at the upper position, a
        // rising bar. The down half below uses the opposite order.
        int stickX = iconX + iconWidth / 4 - 2;
        RectangleRD stick = new RectangleRD((float)stickX, (float)(itemY - 2), 2f, (float)(iconHeight - 1));
        if (ClipToLegendBox(legendBox, ref stick, false))
          m_rd.FillRectangle(stick, series.m_stickColorUp);
        // The tick polylines are created for each draw and disposed right after; unlike the line
        // icons they are not cached on the series.
        RenderObjectRD ticks = m_rd.CreatePolyline(new PointFloat[]
          {
            new PointFloat(stickX - 3, itemY + iconHeight - 6),
            new PointFloat(stickX, itemY + iconHeight - 6),
            new PointFloat(stickX + 1, itemY + 9),
            new PointFloat(stickX + 5, itemY + 9)
          }, true, 2f, LinePatternRD.Solid, 1, AntialiasingRD.None, series.m_stickColorUp.ToColorRD(), LineEndingRD.Round, false, false);
        RectangleRD previousClip = m_rd.GetClipRectangle();
        m_rd.SetClipRectangle(clip);
        m_rd.Draw(ticks);
        RenderObjectRD.DisposeObject(ticks);
        m_rd.SetClipRectangle(previousClip);

        stickX = iconX + iconWidth - iconWidth / 4 - 2;
        stick = new RectangleRD((float)stickX, (float)(itemY - 2), 2f, (float)(iconHeight - 1));
        if (ClipToLegendBox(legendBox, ref stick, false))
          m_rd.FillRectangle(stick, series.m_stickColorDown);
        ticks = m_rd.CreatePolyline(new PointFloat[]
          {
            new PointFloat(stickX - 3, itemY + 3),
            new PointFloat(stickX, itemY + 3),
            new PointFloat(stickX + 1, itemY + iconHeight - 6),
            new PointFloat(stickX + 5, itemY + iconHeight - 6)
          }, true, 2f, LinePatternRD.Solid, 1, AntialiasingRD.None, series.m_stickColorDown.ToColorRD(), LineEndingRD.Round, false, false);
        previousClip = m_rd.GetClipRectangle();
        m_rd.SetClipRectangle(clip);
        m_rd.Draw(ticks);
        RenderObjectRD.DisposeObject(ticks);
        m_rd.SetClipRectangle(previousClip);
      }
    }

    /// <summary>
    /// Draws a gradient-filled shape with optional high and low lines and points. The geometry uses
    /// a grid of quarter positions of the icon box.
    /// </summary>
    private void DrawHighLowSeriesIcon(LegendBoxBase legendBox, HighLowSeriesBase series, bool scrolled, int iconX, int iconCenterY, int iconWidth, int iconHeight)
    {
      // With iconCenterY 20 and iconHeight 16 the grid rows are top 12, upperQuarter 16, center
      // 20, lowerQuarter 24 and bottom 28; the columns are left, middle and right.
      int left = iconX;
      int middle = left + iconWidth / 2;
      int right = left + iconWidth;
      int top = iconCenterY - iconHeight / 2;
      int upperQuarter = top + iconHeight / 4;
      int center = top + iconHeight / 2;
      int bottom = top + iconHeight;
      int lowerQuarter = bottom - iconHeight / 4;

      // The clip is 2 pixels larger than the icon in each direction, so lines and points at the
      // right and bottom edges are not cut off.
      RectangleRD clip = new RectangleRD((float)left, (float)top, (float)(iconWidth + 2), (float)(iconHeight + 2));
      if (!ClipToLegendBox(legendBox, ref clip, false))
        return;

      RectangleRD previousClip = m_rd.GetClipRectangle();
      m_rd.SetClipRectangle(clip);

      PointFloat[] triangles;
      // For HighLowSeries the four triangles fill the band between the high outline (upperQuarter,
      // top, center) and the low outline (bottom, lowerQuarter, lowerQuarter). Other types fill
      // from the high outline down to the bottom edge.
      if (series is HighLowSeries)
      {
        triangles = new PointFloat[]
        {
          new PointFloat(left, upperQuarter), new PointFloat(left, bottom), new PointFloat(middle, lowerQuarter),
          new PointFloat(left, upperQuarter), new PointFloat(middle, lowerQuarter), new PointFloat(middle, top),
          new PointFloat(middle, lowerQuarter), new PointFloat(right, center), new PointFloat(middle, top),
          new PointFloat(middle, lowerQuarter), new PointFloat(right, lowerQuarter), new PointFloat(right, center)
        };
      }
      else
      {
        triangles = new PointFloat[]
        {
          new PointFloat(left, upperQuarter), new PointFloat(left, bottom), new PointFloat(middle, bottom),
          new PointFloat(left, upperQuarter), new PointFloat(middle, bottom), new PointFloat(middle, top),
          new PointFloat(middle, bottom), new PointFloat(right, bottom), new PointFloat(middle, top),
          new PointFloat(middle, top), new PointFloat(right, bottom), new PointFloat(right, center)
        };
      }

      // Each vertex gets a colour by its height in the icon. A vertex on the bottom row gets 0
      // percent (the fill colour) and one on the top row gets 100 percent (the gradient colour).
      ColorRD[] colors = new ColorRD[triangles.Length];
      for (int i = 0; i < triangles.Length; i++)
      {
        double percent = 100f * ((bottom - triangles[i].Y) / iconHeight);
        colors[i] = series.m_fill.m_color.InterpolateTo(series.m_fill.m_gradientColor, percent);
      }

      bool antialiasing = m_rd.GetAntialiasing();
      m_rd.SetAntialiasing(true);
      RenderObjectRD fillObject = null;
      // The filled triangles are created, drawn and disposed on every call; only the lines and
      // points are cached.
      m_rd.CreateTriangles(ref fillObject, triangles, colors, false);
      m_rd.Draw(fillObject);
      RenderObjectRD.DisposeObject(fillObject);

      // The low line is drawn only for HighLowSeries, along the same low outline that bounds the
      // fill.
      if (series.m_bLineVisibleLow && series is HighLowSeries)
      {
        if ((series.m_legendIconLineLow == null || legendBox.m_bIconsDirty) | scrolled)
        {
          LineEndingRD savedEnding = series.m_lineStyleLow.m_lineEnding;
          series.m_lineStyleLow.m_lineEnding = LineEndingRD.Flat;
          float savedWidth = (float)series.m_lineStyleLow.m_dWidth;
          // Lines wider than 2 are drawn at 2 in the icon. The series' real width and line ending
          // are restored after creation.
          if (savedWidth > 2f)
            series.m_lineStyleLow.m_dWidth = 2d;
          RenderObjectRD.DisposeObject(series.m_legendIconLineLow);
          series.m_legendIconLineLow = m_rd.CreatePolyline(new PointFloat[]
            {
              new PointFloat(left, bottom), new PointFloat(middle, lowerQuarter), new PointFloat(right, lowerQuarter)
            }, false, (float)series.m_lineStyleLow.m_dWidth, (LinePatternRD)series.m_lineStyleLow.m_enumPattern, series.m_lineStyleLow.m_iPatternScale,
            (AntialiasingRD)series.m_lineStyleLow.m_enumAntiAliasing, series.m_lineStyleLow.m_color.ToColorRD(), series.m_lineStyleLow.m_lineEnding, true, false);
          series.m_lineStyleLow.m_lineEnding = savedEnding;
          series.m_lineStyleLow.m_dWidth = savedWidth;
        }
        m_rd.Draw(series.m_legendIconLineLow);
      }

      if (series.m_bLineVisible)
      {
        if ((series.m_legendIconLine == null || legendBox.m_bIconsDirty) | scrolled)
        {
          LineEndingRD savedEnding = series.m_lineStyle.m_lineEnding;
          float savedWidth = (float)series.m_lineStyle.m_dWidth;
          if (2f < savedWidth)
            series.m_lineStyle.m_dWidth = 2d;
          series.m_lineStyle.m_lineEnding = LineEndingRD.Flat;
          RenderObjectRD.DisposeObject(series.m_legendIconLine);
          series.m_legendIconLine = m_rd.CreatePolyline(new PointFloat[]
            {
              new PointFloat(left, upperQuarter), new PointFloat(middle, top), new PointFloat(right, center)
            }, false, (float)series.m_lineStyle.m_dWidth, (LinePatternRD)series.m_lineStyle.m_enumPattern, series.m_lineStyle.m_iPatternScale,
            (AntialiasingRD)series.m_lineStyle.m_enumAntiAliasing, series.m_lineStyle.m_color.ToColorRD(), series.m_lineStyle.m_lineEnding, true, false);
          series.m_lineStyle.m_lineEnding = savedEnding;
          series.m_lineStyle.m_dWidth = savedWidth;
        }
        m_rd.Draw(series.m_legendIconLine);
      }

      // Markers here are fitted into half the icon width, so they come out at half the size used
      // by the point-line icon.
      float pointArea = iconWidth / 2f;

      if (series.m_bPointsVisibleLow)
      {
        if (series.m_pointStyleLow.m_enumShape == Shape.Bitmap)
        {
          if (series.m_pointStyleLow.m_iBitmapId < 0 || m_rd.IsBitmapInvalid(series.m_pointStyleLow.m_iBitmapId))
            series.m_pointStyleLow.m_iBitmapId = m_rd.LoadBitmap(series.m_pointStyleLow.m_bitmap, series.m_pointStyleLow.m_iBitmapAlphaLevel);
        }

        if ((series.m_legendIconPointsLow == null || legendBox.m_bIconsDirty) | scrolled)
        {
          float savedWidth = (float)series.m_pointStyleLow.m_dWidth;
          float savedHeight = (float)series.m_pointStyleLow.m_dHeight;
          float savedBorderWidth = (float)series.m_pointStyleLow.m_dBorderWidth;
          float aspectRatio = savedWidth / savedHeight;
          if (aspectRatio < 1f)
          {
            series.m_pointStyleLow.m_dWidth = 0.5f * pointArea * aspectRatio;
            series.m_pointStyleLow.m_dHeight = 0.5f * pointArea;
          }
          else
          {
            series.m_pointStyleLow.m_dWidth = 0.5f * pointArea;
            series.m_pointStyleLow.m_dHeight = 0.5f * pointArea / aspectRatio;
          }
          // Unlike the point-line icon, this test uses the saved border width; both read the same
          // style value.
          if (0f < savedBorderWidth)
            series.m_pointStyleLow.m_dBorderWidth = 2d;

          int x = iconX;
          int y = iconCenterY;
          if (series.m_pointStyleLow.m_enumShape == Shape.Flag || series.m_pointStyleLow.m_enumShape == Shape.FlagLightning)
          {
            SharpDX.Vector2 offset = GetFlagIconOffset(series.m_pointStyleLow.m_dAngle, iconHeight);
            x -= (int)offset.X;
            // Low flags are moved 4 pixels further up than high flags before the half-height shift
            // to the bottom row.
            y += (int)offset.Y - 4;
          }
          if (series.m_pointStyleLow.m_enumShape == Shape.Bitmap && series.m_pointStyleLow.m_iBitmapId < 0)
            series.m_pointStyleLow.m_iBitmapId = m_rd.LoadBitmap(series.m_pointStyleLow.m_bitmap, series.m_pointStyleLow.m_iBitmapAlphaLevel);

          // The low marker sits on the bottom edge of the icon (y + iconHeight / 2). The high
          // marker below sits on the top edge (y - iconHeight / 2).
          m_rd.CreatePoints(ref series.m_legendIconPointsLow, new PointFloat[] { new PointFloat(x + iconWidth / 2, y + iconHeight / 2) },
            PointStyleConverter.ToRenderingStyle(series.m_pointStyleLow), true, false, null, PointColoringTarget.Off);

          series.m_pointStyleLow.m_dWidth = savedWidth;
          series.m_pointStyleLow.m_dHeight = savedHeight;
          series.m_pointStyleLow.m_dBorderWidth = savedBorderWidth;
        }
        m_rd.Draw(series.m_legendIconPointsLow);
      }

      if (series.m_bPointsVisibleHigh)
      {
        if (series.m_pointStyleHigh.m_enumShape == Shape.Bitmap)
        {
          if (series.m_pointStyleHigh.m_iBitmapId < 0 || m_rd.IsBitmapInvalid(series.m_pointStyleHigh.m_iBitmapId))
            series.m_pointStyleHigh.m_iBitmapId = m_rd.LoadBitmap(series.m_pointStyleHigh.m_bitmap, series.m_pointStyleHigh.m_iBitmapAlphaLevel);
        }

        // High markers are cached in m_legendIconPoints, the same field the point-line icon uses.
        // Low markers have their own m_legendIconPointsLow field.
        if ((series.m_legendIconPoints == null || legendBox.m_bIconsDirty) | scrolled)
        {
          float savedWidth = (float)series.m_pointStyleHigh.m_dWidth;
          float savedHeight = (float)series.m_pointStyleHigh.m_dHeight;
          float savedBorderWidth = (float)series.m_pointStyleHigh.m_dBorderWidth;
          float aspectRatio = savedWidth / savedHeight;
          if (aspectRatio < 1f)
          {
            series.m_pointStyleHigh.m_dWidth = 0.5f * pointArea * aspectRatio;
            series.m_pointStyleHigh.m_dHeight = 0.5f * pointArea;
          }
          else
          {
            series.m_pointStyleHigh.m_dWidth = 0.5f * pointArea;
            series.m_pointStyleHigh.m_dHeight = 0.5f * pointArea / aspectRatio;
          }
          if (0f < savedBorderWidth)
            series.m_pointStyleHigh.m_dBorderWidth = 2d;

          int x = iconX;
          int y = iconCenterY;
          if (series.m_pointStyleHigh.m_enumShape == Shape.Flag || series.m_pointStyleHigh.m_enumShape == Shape.FlagLightning)
          {
            SharpDX.Vector2 offset = GetFlagIconOffset(series.m_pointStyleHigh.m_dAngle, iconHeight);
            x -= (int)offset.X;
            y += (int)offset.Y;
          }
          if (series.m_pointStyleHigh.m_enumShape == Shape.Bitmap && series.m_pointStyleHigh.m_iBitmapId < 0)
            series.m_pointStyleHigh.m_iBitmapId = m_rd.LoadBitmap(series.m_pointStyleHigh.m_bitmap, series.m_pointStyleHigh.m_iBitmapAlphaLevel);

          m_rd.CreatePoints(ref series.m_legendIconPoints, new PointFloat[] { new PointFloat(x + iconWidth / 2, y - iconHeight / 2) },
            PointStyleConverter.ToRenderingStyle(series.m_pointStyleHigh), true, false, null, PointColoringTarget.Off);

          series.m_pointStyleHigh.m_dWidth = savedWidth;
          series.m_pointStyleHigh.m_dHeight = savedHeight;
          series.m_pointStyleHigh.m_dBorderWidth = savedBorderWidth;
        }
        m_rd.Draw(series.m_legendIconPoints);
      }

      // Restores the antialiasing setting saved before the fill and the clip set at the start of
      // this method.
      m_rd.SetAntialiasing(antialiasing);
      m_rd.SetClipRectangle(previousClip);
    }

    /// <summary>
    /// Draws a gradient-filled six-sided shape with an optional cached border polyline, using the
    /// same quarter grid as the high-low icon.
    /// </summary>
    private void DrawPolygonSeriesIcon(LegendBoxBase legendBox, PolygonSeries series, int iconX, int iconCenterY, int iconWidth, int iconHeight)
    {
      int left = iconX;
      int middle = left + iconWidth / 2;
      int right = left + iconWidth;
      int top = iconCenterY - iconHeight / 2;
      int upperQuarter = top + iconHeight / 4;
      int center = top + iconHeight / 2;
      int bottom = top + iconHeight;
      int lowerQuarter = bottom - iconHeight / 4;

      RectangleRD clip = new RectangleRD((float)left, (float)top, (float)(iconWidth + 2), (float)(iconHeight + 2));
      if (!ClipToLegendBox(legendBox, ref clip, false))
        return;

      RectangleRD previousClip = m_rd.GetClipRectangle();
      m_rd.SetClipRectangle(clip);

      // Four fan triangles cover the shape with corners at (left, upperQuarter), (middle, top),
      // (right, center), (right, lowerQuarter), (middle, bottom) and (left, bottom).
      PointFloat[] triangles = new PointFloat[]
      {
        new PointFloat(left, upperQuarter), new PointFloat(left, bottom), new PointFloat(middle, bottom),
        new PointFloat(left, upperQuarter), new PointFloat(middle, bottom), new PointFloat(middle, top),
        new PointFloat(middle, bottom), new PointFloat(right, center), new PointFloat(middle, top),
        new PointFloat(middle, bottom), new PointFloat(right, lowerQuarter), new PointFloat(right, center)
      };

      // Vertex colours blend from the fill colour at the bottom row to the gradient colour at the
      // top row, as in the high-low icon.
      ColorRD[] colors = new ColorRD[triangles.Length];
      for (int i = 0; i < triangles.Length; i++)
      {
        double percent = 100f * ((bottom - triangles[i].Y) / iconHeight);
        colors[i] = series.m_fill.m_color.InterpolateTo(series.m_fill.m_gradientColor, percent);
      }

      bool antialiasing = m_rd.GetAntialiasing();
      m_rd.SetAntialiasing(true);
      RenderObjectRD fillObject = null;
      m_rd.CreateTriangles(ref fillObject, triangles, colors, false);
      m_rd.Draw(fillObject);
      RenderObjectRD.DisposeObject(fillObject);

      if (series.m_bBorderVisible)
      {
        if (series.m_legendIconBorder == null || legendBox.m_bIconsDirty
            || (legendBox.m_horizontalScrollBar != null && legendBox.m_horizontalScrollBar.m_scrollState != default)
            || (legendBox.m_verticalScrollBar != null && legendBox.m_verticalScrollBar.m_scrollState != default))
        {
          RenderObjectRD.DisposeObject(series.m_legendIconBorder);
          LineEndingRD savedEnding = series.m_lineStyle.m_lineEnding;
          series.m_lineStyle.m_lineEnding = LineEndingRD.Flat;
          float savedWidth = (float)series.m_lineStyle.m_dWidth;
          // Border lines wider than 2 are drawn at 2 in the icon. Width and ending are put back
          // once the polyline exists.
          if (savedWidth > 2f)
            series.m_lineStyle.m_dWidth = 2d;
          // The outline returns to its first point to close the shape. It is rebuilt when
          // missing, when dirty, or while either scroll bar is in a non-default state.
          series.m_legendIconBorder = m_rd.CreatePolyline(new PointFloat[]
            {
              new PointFloat(left, bottom), new PointFloat(left, upperQuarter), new PointFloat(middle, top),
              new PointFloat(right, center), new PointFloat(right, lowerQuarter), new PointFloat(middle, bottom),
              new PointFloat(left, bottom)
            }, false, (float)series.m_lineStyle.m_dWidth, (LinePatternRD)series.m_lineStyle.m_enumPattern, series.m_lineStyle.m_iPatternScale,
            (AntialiasingRD)series.m_lineStyle.m_enumAntiAliasing, series.m_lineStyle.m_color.ToColorRD(), series.m_lineStyle.m_lineEnding, true, false);
          series.m_lineStyle.m_lineEnding = savedEnding;
          series.m_lineStyle.m_dWidth = savedWidth;
        }

        if (series.m_lineStyle.m_enumAntiAliasing == LineAntialias.None)
        {
          m_rd.Draw(series.m_legendIconBorder);
        }
        else
        {
          m_rd.SetAntialiasing(true);
          m_rd.Draw(series.m_legendIconBorder);
        }
      }

      // Antialiasing was forced on for the fill, so the caller's saved setting and clip are
      // restored here whichever border branch ran.
      m_rd.SetAntialiasing(antialiasing);
      m_rd.SetClipRectangle(previousClip);
    }
  }
}
