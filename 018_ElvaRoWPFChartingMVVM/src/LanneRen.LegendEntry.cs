/*
 * Renders one series' row in a chart legend box as part of the partial LightningChart class.
 * DrawLegendEntry tests the series type in a fixed order, and the first test that matches decides
 * how the icon is drawn, so a type matching two tests gets only the earlier one. Icon geometry is
 * kept as draw data or fills on the series and reused across calls. It is rebuilt when absent and,
 * in several branches, while the legend box is dragged or a scroll bar's m_changedByUser is set.
 * Style fields on the series are overwritten while a shape is built and restored right after.
 * Every temporary clip or anti-alias change is put back before moving on, and the title label is
 * then queued and the title and check box hit rectangles are stored on series.mtyio.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Concurrent;
using System.ComponentModel.Design.Serialization;
using System.Timers;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Xml.Serialization;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Views;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using SharpDX;
using SharpDX.Direct2D1;
using SharpDX.DirectWrite;
using SharpDX.Mathematics.Interop;
using Factory = SharpDX.DirectWrite.Factory;

namespace ElvaRo.WPF.ChartingMVVM
{
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Draws one legend entry: the series icon (when AltLegendBoxXY_CalcIntersectedRect and the clip allow it), the title
        /// label (added to labels and drawn by the caller) and an optional check box. It also
        /// stores the title and check box areas on series.anbaz. It may rebuild and replace cached
        /// icon shapes and fills on the series.
        /// </summary>
        private void DrawLegendEntry(ElvaRo.WPF.ChartingMVVM.Views.LegendBoxBase legendBox, ElvaRo.WPF.ChartingMVVM.SeriesXY.SeriesBaseXY series, string title, ElvaRo.RenderingDefinitions.ColorRD titleColor, global::ElvaRo.RenderingDefinitions.SharedFont font, int checkBoxX, int checkBoxY, int checkBoxSize, int iconX, int iconCenterY, int iconWidth, int iconHeight, int titleX, int titleY, bool showCheckBox, ref global::System.Collections.Generic.List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> labels)
        {
            // Icons are drawn only when the legend box's m_bShowIcons is set. The title and check
            // box handling after this block runs either way, so turning icons off does not skip
            // them.
            if (legendBox.m_bShowIcons)
            {
                // Set when either scroll bar exists and its m_changedByUser differs from its
                // default value. Any such bar forces the cached line, block, constant line,
                // high-low and point draw data to be rebuilt at this call's icon position.
                bool scrollBarVisible = false;
                if (legendBox.m_horizontalScrollBar != null && legendBox.m_horizontalScrollBar.m_changedByUser != default)
                {
                    scrollBarVisible = true;
                }
                if (legendBox.m_verticalScrollBar != null && legendBox.m_verticalScrollBar.m_changedByUser != default)
                {
                    scrollBarVisible = true;
                }
                // The order of these type tests matters. AreaSeries and HighLowSeries are kept out
                // of this branch so they fall through to the later tests. A series matching none
                // of the tests gets no icon but still gets its title and check box.
                if (series is ElvaRo.WPF.ChartingMVVM.SeriesXY.PointLineSeriesBase && !(series is ElvaRo.WPF.ChartingMVVM.SeriesXY.AreaSeries) && !(series is ElvaRo.WPF.ChartingMVVM.SeriesXY.HighLowSeries))
                {
                    ElvaRo.WPF.ChartingMVVM.SeriesXY.PointLineSeriesBase pointLineSeriesBase = series as ElvaRo.WPF.ChartingMVVM.SeriesXY.PointLineSeriesBase;
                    // The line part and the point part are independent, so a point-line icon can
                    // show a line, a marker, both or neither.
                    if (pointLineSeriesBase.m_bLineVisible)
                    {
                        // The cached segment is reused while it exists, the box is not dragged and
                        // the scroll flag is clear. Otherwise it is rebuilt, because its
                        // coordinates come from this call's iconX and iconCenterY.
                        if (pointLineSeriesBase.m_ddLegendIconLine == null || legendBox.m_bDraggedByUser || scrollBarVisible)
                        {
                            // The joint mode is forced to Mitered only while the icon segment is
                            // built, and it is restored right after the call, so the series'
                            // m_lineStyle keeps its own setting.
                            global::ElvaRo.RenderingDefinitions.LineJointMitering savedMode = pointLineSeriesBase.m_lineStyle.m_lineState;
                            pointLineSeriesBase.m_lineStyle.m_lineState = global::ElvaRo.RenderingDefinitions.LineJointMitering.Mitered;
                            // The old shape is passed to global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull by ref before the assignment,
                            // since the assignment overwrites the only reference held here.
                            global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref pointLineSeriesBase.m_ddLegendIconLine);
                            // A horizontal two-point segment from iconX to iconX + iconWidth at
                            // iconCenterY. With iconX 100 and iconWidth 20 it spans x 100 to 120.
                            // Width, pattern, anti-aliasing and colour come from the series style
                            // unchanged.
                            pointLineSeriesBase.m_ddLegendIconLine = m_rd.MakeLegendIconLineDrawData(iconWidth, new ElvaRo.RenderingDefinitions.PointFloat[]
                            {
                                new ElvaRo.RenderingDefinitions.PointFloat(iconX, iconCenterY),
                                new ElvaRo.RenderingDefinitions.PointFloat(iconX + iconWidth, iconCenterY)
                            }, false, (float)pointLineSeriesBase.m_lineStyle.m_dWidth, (global::ElvaRo.RenderingDefinitions.LinePattern)pointLineSeriesBase.m_lineStyle.m_enumPattern, (global::ElvaRo.RenderingDefinitions.LineAntialias)pointLineSeriesBase.m_lineStyle.m_enumAntiAliasing, pointLineSeriesBase.m_lineStyle.m_color.ToArgb(), pointLineSeriesBase.m_lineStyle.m_lineState, true, false);
                            pointLineSeriesBase.m_lineStyle.m_lineState = savedMode;
                        }
                        // Drawing is confined to the legend box content rectangle, so an icon
                        // partly scrolled out of view is cut at the box edge. A content rectangle
                        // with width or height of 0 or less skips the draw, but the cached data is
                        // kept.
                        ElvaRo.RenderingDefinitions.RectangleRD clipRect = GetLegendBoxContentRect(legendBox, false);
                        if (clipRect.Width > 0f && clipRect.Height > 0f)
                        {
                            // The previous clip is read first and put back after the draw. Without
                            // that, later drawing in the frame would stay confined to the legend
                            // content area.
                            ElvaRo.RenderingDefinitions.RectangleRD previousClip = m_rd.GetClipRect();
                            m_rd.SetClipRect(clipRect);
                            m_rd.DrawWithDrawData(pointLineSeriesBase.m_ddLegendIconLine);
                            m_rd.SetClipRect(previousClip);
                        }
                    }
                    if (pointLineSeriesBase.m_bPointsVisible)
                    {
                        // A Bitmap point shape needs a texture index. A negative index or a
                        // texture that IsTextureDisposed reports as gone gets a new one from
                        // CreateTexture, made from the style's rendering bitmap and alpha level,
                        // and the index is written back to the point style.
                        if (pointLineSeriesBase.m_pointStyle.m_enumShape == ElvaRo.WPF.ChartingMVVM.Shape.Bitmap && (pointLineSeriesBase.m_pointStyle.m_iBitmapResourceIndex < 0 || m_rd.IsTextureDisposed(pointLineSeriesBase.m_pointStyle.m_iBitmapResourceIndex)))
                        {
                            pointLineSeriesBase.m_pointStyle.m_iBitmapResourceIndex = m_rd.CreateTexture(pointLineSeriesBase.m_pointStyle.m_renderingBitmap, pointLineSeriesBase.m_pointStyle.m_iBitmapAlphaLevel);
                        }
                        // Same rebuild rule as the line: the marker is rebuilt when missing, while
                        // the box is dragged, or when the scroll flag is set.
                        if (pointLineSeriesBase.m_ddLegendIconPoint == null || legendBox.m_bDraggedByUser || scrollBarVisible)
                        {
                            // Width, height and border width are saved because the style fields
                            // are overwritten below to fit the marker into the icon, and all three
                            // are restored once the shape list is made.
                            float savedWidth = (float)pointLineSeriesBase.m_pointStyle.m_dWidth;
                            float savedHeight = (float)pointLineSeriesBase.m_pointStyle.m_dHeight;
                            float savedBorderWidth = (float)pointLineSeriesBase.m_pointStyle.m_dBorderWidth;
                            // The ratio picks which side gets the full half of the icon's matching
                            // side. For a 20 by 16 icon, a 10 by 20 marker gives ratio 0.5 and
                            // becomes 5 by 8, and a 20 by 10 marker gives ratio 2 and becomes 10
                            // by 4. A saved height of 0 makes the float ratio infinite, or NaN
                            // when the width is also 0, and both of those take the else branch.
                            float aspectRatio = savedWidth / savedHeight;
                            if (aspectRatio < 1f)
                            {
                                pointLineSeriesBase.m_pointStyle.m_dWidth = 0.5f * iconWidth * aspectRatio;
                                pointLineSeriesBase.m_pointStyle.m_dHeight = 0.5f * iconHeight;
                            }
                            else
                            {
                                pointLineSeriesBase.m_pointStyle.m_dWidth = 0.5f * iconWidth;
                                pointLineSeriesBase.m_pointStyle.m_dHeight = 0.5f * iconHeight / aspectRatio;
                            }
                            // Any positive border width becomes exactly 2 for the icon. A border
                            // width of zero or below is left as it is.
                            if (0.0 < pointLineSeriesBase.m_pointStyle.m_dBorderWidth)
                            {
                                pointLineSeriesBase.m_pointStyle.m_dBorderWidth = 2.0;
                            }
                            // The marker position starts at the icon's left edge and vertical
                            // centre. Half the icon width is added when the shape list is built,
                            // so without a flag offset the marker lands at the icon centre.
                            int pointX = iconX;
                            int pointY = iconCenterY;
                            // Flag shapes are shifted by a quarter of the vector (0, iconHeight)
                            // rotated by the style's angle. At angle 0 the vector stays (0,
                            // iconHeight), so with iconHeight 16 the offset is (0, 4): pointX is
                            // unchanged and pointY grows by 4. The int casts truncate toward zero.
                            if (pointLineSeriesBase.m_pointStyle.m_enumShape == ElvaRo.WPF.ChartingMVVM.Shape.Flag || pointLineSeriesBase.m_pointStyle.m_enumShape == ElvaRo.WPF.ChartingMVVM.Shape.FlagLightning)
                            {
                                float angle = (float)MathRoutines.DegreesAsRadians(pointLineSeriesBase.m_pointStyle.m_dAngle);
                                SharpDX.Vector2 offset = new SharpDX.Vector2(0f, iconHeight);
                                SharpDX.Vector4 rotated = SharpDX.Vector2.Transform(offset, SharpDX.Matrix.RotationZ(angle));
                                offset.X = rotated.X / 4f;
                                offset.Y = rotated.Y / 4f;
                                pointX -= (int)offset.X;
                                pointY += (int)offset.Y;
                            }
                            if (pointLineSeriesBase.m_pointStyle.m_enumShape == ElvaRo.WPF.ChartingMVVM.Shape.Bitmap && pointLineSeriesBase.m_pointStyle.m_iBitmapResourceIndex < 0)
                            {
                                pointLineSeriesBase.m_pointStyle.m_iBitmapResourceIndex = m_rd.CreateTexture(pointLineSeriesBase.m_pointStyle.m_renderingBitmap, pointLineSeriesBase.m_pointStyle.m_iBitmapAlphaLevel);
                            }
                            // MakeShapeListDrawData gets the cached field by ref and a single
                            // marker at (pointX + iconWidth / 2, pointY). The marker is converted
                            // by ToPointShapeData from the point style while it still holds the
                            // temporary icon sizes.
                            m_rd.MakeShapeListDrawData(ref pointLineSeriesBase.m_ddLegendIconPoint, new ElvaRo.RenderingDefinitions.PointFloat[]
                            {
                                new ElvaRo.RenderingDefinitions.PointFloat(pointX + iconWidth / 2, pointY)
                            }, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPointShapeData(pointLineSeriesBase.m_pointStyle), true, false, null, ElvaRo.WPF.BindableCharting.PointColoringTarget.Off);
                            // The saved sizes are restored only after the shape data is made, so
                            // the resizing does not stay on the series' point style.
                            pointLineSeriesBase.m_pointStyle.m_dWidth = savedWidth;
                            pointLineSeriesBase.m_pointStyle.m_dHeight = savedHeight;
                            pointLineSeriesBase.m_pointStyle.m_dBorderWidth = savedBorderWidth;
                        }
                        // The content rectangle is fetched again here, so the marker is clipped
                        // exactly like the line, with the same skip when the rectangle is empty.
                        ElvaRo.RenderingDefinitions.RectangleRD clipRect = GetLegendBoxContentRect(legendBox, false);
                        if (clipRect.Width > 0f && clipRect.Height > 0f)
                        {
                            ElvaRo.RenderingDefinitions.RectangleRD previousClip = m_rd.GetClipRect();
                            // Anti-aliasing is turned on only for the marker. The earlier state is
                            // read first and restored after the clip is put back.
                            bool previousState = m_rd.AntiAliasActive();
                            m_rd.EnableAntiAlias(true);
                            m_rd.SetClipRect(clipRect);
                            m_rd.DrawWithDrawData(pointLineSeriesBase.m_ddLegendIconPoint);
                            m_rd.SetClipRect(previousClip);
                            m_rd.EnableAntiAlias(previousState);
                        }
                    }
                }
                else if (series is ElvaRo.WPF.ChartingMVVM.SeriesXY.BlockSeriesBase)
                {
                    ElvaRo.WPF.ChartingMVVM.SeriesXY.BlockSeriesBase blockSeriesBase = series as ElvaRo.WPF.ChartingMVVM.SeriesXY.BlockSeriesBase;
                    // A block series draws its line icon only while m_bVisible is set. That is the
                    // same flag the check box shows, so an unchecked block series leaves the icon
                    // slot empty but still has its title and check box.
                    if (blockSeriesBase.m_bVisible)
                    {
                        if (blockSeriesBase.m_ddLegendIconLine == null || legendBox.m_bDraggedByUser || scrollBarVisible)
                        {
                            global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref blockSeriesBase.m_ddLegendIconLine);
                            // Pattern, anti-aliasing and joint mode are fixed here (Solid, Normal,
                            // Mitered), and only m_dLineWidth and m_color come from the series, so
                            // no style fields need to be saved and restored.
                            blockSeriesBase.m_ddLegendIconLine = m_rd.MakeLegendIconLineDrawData(iconWidth, new ElvaRo.RenderingDefinitions.PointFloat[]
                            {
                                new ElvaRo.RenderingDefinitions.PointFloat(iconX, iconCenterY),
                                new ElvaRo.RenderingDefinitions.PointFloat(iconX + iconWidth, iconCenterY)
                            }, false, (float)blockSeriesBase.m_dLineWidth, global::ElvaRo.RenderingDefinitions.LinePattern.Solid, global::ElvaRo.RenderingDefinitions.LineAntialias.Normal, blockSeriesBase.m_color.ToArgb(), global::ElvaRo.RenderingDefinitions.LineJointMitering.Mitered, true, false);
                        }
                        ElvaRo.RenderingDefinitions.RectangleRD clipRect = GetLegendBoxContentRect(legendBox, false);
                        if (clipRect.Width > 0f && clipRect.Height > 0f)
                        {
                            ElvaRo.RenderingDefinitions.RectangleRD previousClip = m_rd.GetClipRect();
                            m_rd.SetClipRect(clipRect);
                            m_rd.DrawWithDrawData(blockSeriesBase.m_ddLegendIconLine);
                            m_rd.SetClipRect(previousClip);
                        }
                    }
                }
                else if (series is ElvaRo.WPF.ChartingMVVM.SeriesXY.LineCollection)
                {
                    ElvaRo.WPF.ChartingMVVM.SeriesXY.LineCollection lineCollection = series as ElvaRo.WPF.ChartingMVVM.SeriesXY.LineCollection;
                    // A line collection's icon is drawn without any visibility test, using the
                    // same segment geometry as the point-line branch but cached in
                    // m_ddLegendBoxIcon.
                    if (lineCollection.m_ddLegendBoxIcon == null || legendBox.m_bDraggedByUser || scrollBarVisible)
                    {
                        global::ElvaRo.RenderingDefinitions.LineJointMitering savedMode = lineCollection.m_lineStyle.m_lineState;
                        lineCollection.m_lineStyle.m_lineState = global::ElvaRo.RenderingDefinitions.LineJointMitering.Mitered;
                        // The old icon data is released with Dispose before the field is
                        // reassigned on the next statement.
                        global::ElvaRo.RenderingEngine.DrawData.Dispose(lineCollection.m_ddLegendBoxIcon);
                        lineCollection.m_ddLegendBoxIcon = m_rd.MakeLegendIconLineDrawData(iconWidth, new ElvaRo.RenderingDefinitions.PointFloat[]
                        {
                            new ElvaRo.RenderingDefinitions.PointFloat(iconX, iconCenterY),
                            new ElvaRo.RenderingDefinitions.PointFloat(iconX + iconWidth, iconCenterY)
                        }, false, (float)lineCollection.m_lineStyle.m_dWidth, (global::ElvaRo.RenderingDefinitions.LinePattern)lineCollection.m_lineStyle.m_enumPattern, (global::ElvaRo.RenderingDefinitions.LineAntialias)lineCollection.m_lineStyle.m_enumAntiAliasing, lineCollection.m_lineStyle.m_color.ToArgb(), lineCollection.m_lineStyle.m_lineState, true, false);
                        lineCollection.m_lineStyle.m_lineState = savedMode;
                    }
                    ElvaRo.RenderingDefinitions.RectangleRD clipRect = GetLegendBoxContentRect(legendBox, false);
                    if (clipRect.Width > 0f && clipRect.Height > 0f)
                    {
                        ElvaRo.RenderingDefinitions.RectangleRD previousClip = m_rd.GetClipRect();
                        m_rd.SetClipRect(clipRect);
                        m_rd.DrawWithDrawData(lineCollection.m_ddLegendBoxIcon);
                        m_rd.SetClipRect(previousClip);
                    }
                }
                else if (series is ElvaRo.WPF.ChartingMVVM.SeriesXY.ConstantLine)
                {
                    ElvaRo.WPF.ChartingMVVM.SeriesXY.ConstantLine constantLine = series as ElvaRo.WPF.ChartingMVVM.SeriesXY.ConstantLine;
                    if (constantLine.m_ddLegendIconLine == null || legendBox.m_bDraggedByUser || scrollBarVisible)
                    {
                        global::ElvaRo.RenderingDefinitions.LineJointMitering savedMode = constantLine.m_lineStyle.m_lineState;
                        float savedWidth = (float)constantLine.m_lineStyle.m_dWidth;
                        // The constant line's own width is replaced by a quarter of the icon
                        // height, using integer division: iconHeight 16 gives 4 and iconHeight 15
                        // gives 3. Both the width and the joint mode are restored once the draw
                        // data is made.
                        constantLine.m_lineStyle.m_dWidth = iconHeight / 4;
                        constantLine.m_lineStyle.m_lineState = global::ElvaRo.RenderingDefinitions.LineJointMitering.Mitered;
                        global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref constantLine.m_ddLegendIconLine);
                        constantLine.m_ddLegendIconLine = m_rd.MakeLegendIconLineDrawData(iconWidth, new ElvaRo.RenderingDefinitions.PointFloat[]
                        {
                            new ElvaRo.RenderingDefinitions.PointFloat(iconX, iconCenterY),
                            new ElvaRo.RenderingDefinitions.PointFloat(iconX + iconWidth, iconCenterY)
                        }, false, (float)constantLine.m_lineStyle.m_dWidth, (global::ElvaRo.RenderingDefinitions.LinePattern)constantLine.m_lineStyle.m_enumPattern, (global::ElvaRo.RenderingDefinitions.LineAntialias)constantLine.m_lineStyle.m_enumAntiAliasing, constantLine.m_lineStyle.m_color.ToArgb(), constantLine.m_lineStyle.m_lineState, true, false);
                        constantLine.m_lineStyle.m_lineState = savedMode;
                        constantLine.m_lineStyle.m_dWidth = savedWidth;
                    }
                    // Clipped to the legend content rectangle and skipped when that rectangle is
                    // empty, as in the other line branches.
                    ElvaRo.RenderingDefinitions.RectangleRD clipRect = GetLegendBoxContentRect(legendBox, false);
                    if (clipRect.Width > 0f && clipRect.Height > 0f)
                    {
                        ElvaRo.RenderingDefinitions.RectangleRD previousClip = m_rd.GetClipRect();
                        m_rd.SetClipRect(clipRect);
                        m_rd.DrawWithDrawData(constantLine.m_ddLegendIconLine);
                        m_rd.SetClipRect(previousClip);
                    }
                }
                else if (series is ElvaRo.WPF.ChartingMVVM.SeriesXY.BarSeries)
                {
                    ElvaRo.WPF.ChartingMVVM.SeriesXY.BarSeries barSeries = series as ElvaRo.WPF.ChartingMVVM.SeriesXY.BarSeries;
                    // The bar icon fill is rebuilt only when it is missing or while the box is
                    // dragged; the scroll flag is not part of this test. The fill carries no
                    // position, because its rectangle is passed to FillRectangleClipped on each
                    // call.
                    if (barSeries.m_fillLegendIcon == null || legendBox.m_bDraggedByUser)
                    {
                        // Any earlier icon fill is disposed before a new Fill takes its place.
                        if (barSeries.m_fillLegendIcon != null)
                        {
                            barSeries.m_fillLegendIcon.Dispose();
                        }
                        barSeries.m_fillLegendIcon = new Fill(barSeries);
                        // A bitmap fill that the new Fill already holds is disposed and replaced
                        // by BitmapFill.Copy of the series fill's bitmap. The remaining fill
                        // properties are then set one by one from barSeries.m_fill.
                        if (barSeries.m_fillLegendIcon.m_bitmapFill != null)
                        {
                            barSeries.m_fillLegendIcon.m_bitmapFill.Dispose();
                        }
                        barSeries.m_fillLegendIcon.m_bitmapFill = BitmapFill.Copy(barSeries.m_fill.m_bitmapFill, true);
                        barSeries.m_fillLegendIcon.m_bitmapSmoothingFilter = barSeries.m_fill.m_bitmapSmoothingFilter;
                        barSeries.m_fillLegendIcon.m_color = barSeries.m_fill.m_color;
                        barSeries.m_fillLegendIcon.m_colorGradient = barSeries.m_fill.m_colorGradient;
                        barSeries.m_fillLegendIcon.m_dGradientDirection = barSeries.m_fill.m_dGradientDirection;
                        barSeries.m_fillLegendIcon.m_enumGradientFillType = barSeries.m_fill.m_enumGradientFillType;
                        barSeries.m_fillLegendIcon.m_enumStyle = barSeries.m_fill.m_enumStyle;
                        // For bitmap fills the icon fill's layout is set to Stretch, so the
                        // picture is fitted to the small icon rectangle.
                        if (barSeries.m_fillLegendIcon.m_enumStyle == ElvaRo.WPF.ChartingMVVM.RectFillStyle.Bitmap)
                        {
                            barSeries.m_fillLegendIcon.m_bitmapFill.m_enumLayout = ElvaRo.WPF.ChartingMVVM.BitmapFillLayout.Stretch;
                        }
                    }
                    // The icon is centred vertically on iconCenterY. AltLegendBoxXY_CalcIntersectedRect may change iconRect,
                    // and the icon is drawn only when AltLegendBoxXY_CalcIntersectedRect returns true.
                    ElvaRo.RenderingDefinitions.RectangleRD iconRect = new ElvaRo.RenderingDefinitions.RectangleRD((float)iconX, (float)(iconCenterY - iconHeight / 2), (float)iconWidth, (float)iconHeight);
                    if (AltLegendBoxXY_CalcIntersectedRect(legendBox, ref iconRect, false))
                    {
                        // The fill is inset 3 pixels on each side and spans the checkbox row, not
                        // the icon height. Example: iconWidth 20 gives 14 pixels, from iconX + 3
                        // to iconX + 17. The iconRect passed last is the one returned through
                        // AltLegendBoxXY_CalcIntersectedRect.
                        FillRectangleClipped(new ElvaRo.RenderingDefinitions.RectangleRD((float)(iconX + 3), (float)checkBoxY, (float)(iconWidth - 6), (float)checkBoxSize), barSeries.m_fillLegendIcon, true, iconRect);
                        // A 2-pixel black strip marks the bar orientation. Vertical bars get a
                        // horizontal strip across the icon width at y = checkBoxY + checkBoxSize -
                        // 2, the bottom of the check box row.
                        if (m_viewXY.BarViewOptions.Orientation == BarsOrientation.Vertical)
                        {
                            ElvaRo.RenderingDefinitions.RectangleRD previousClip = m_rd.GetClipRect();
                            ElvaRo.RenderingDefinitions.RectangleRD clipRect = GetLegendBoxContentRect(legendBox, false);
                            m_rd.SetClipRect(clipRect);
                            m_rd.DrawRect(new ElvaRo.RenderingDefinitions.RectangleRD((float)iconX, (float)(checkBoxY + checkBoxSize - 2), (float)iconWidth, 2f), ElvaRo.RenderingDefinitions.ColorRD.Black);
                            m_rd.SetClipRect(previousClip);
                        }
                        else
                        {
                            // Horizontal bars get a vertical 2-pixel strip at iconX + 1, iconWidth
                            // tall and centred on the check box row. With iconWidth 20 and
                            // checkBoxSize 14 it runs from checkBoxY - 3 to checkBoxY + 17.
                            ElvaRo.RenderingDefinitions.RectangleRD previousClip = m_rd.GetClipRect();
                            ElvaRo.RenderingDefinitions.RectangleRD clipRect = GetLegendBoxContentRect(legendBox, false);
                            m_rd.SetClipRect(clipRect);
                            m_rd.DrawRect(new ElvaRo.RenderingDefinitions.RectangleRD((float)(iconX + 1), (float)(checkBoxY - (iconWidth - checkBoxSize) / 2), 2f, (float)iconWidth), ElvaRo.RenderingDefinitions.ColorRD.Black);
                            m_rd.SetClipRect(previousClip);
                        }
                    }
                }
                else if (series is ElvaRo.WPF.ChartingMVVM.SeriesXY.Band)
                {
                    ElvaRo.WPF.ChartingMVVM.SeriesXY.Band band = series as ElvaRo.WPF.ChartingMVVM.SeriesXY.Band;
                    // The band icon fill is cloned from m_fill only when m_fillLegendIcon is null.
                    // This method does not rebuild an existing one, not even while dragging.
                    if (band.m_fillLegendIcon == null)
                    {
                        band.m_fillLegendIcon = ElvaRo.WPF.ChartingMVVM.Fill.Clone(band.m_fill, true);
                        if (band.m_fillLegendIcon.m_enumStyle == ElvaRo.WPF.ChartingMVVM.RectFillStyle.Bitmap)
                        {
                            band.m_fillLegendIcon.m_bitmapFill.m_enumLayout = ElvaRo.WPF.ChartingMVVM.BitmapFillLayout.Stretch;
                        }
                    }
                    ElvaRo.RenderingDefinitions.RectangleRD iconRect = new ElvaRo.RenderingDefinitions.RectangleRD((float)iconX, (float)(iconCenterY - iconHeight / 2), (float)iconWidth, (float)iconHeight);
                    if (AltLegendBoxXY_CalcIntersectedRect(legendBox, ref iconRect, false))
                    {
                        // Same inset rectangle as the bar icon: 3 pixels in from each side,
                        // spanning the check box row, clipped to the intersected iconRect.
                        FillRectangleClipped(new ElvaRo.RenderingDefinitions.RectangleRD((float)(iconX + 3), (float)checkBoxY, (float)(iconWidth - 6), (float)checkBoxSize), band.m_fillLegendIcon, true, iconRect);
                    }
                }
                else if (series is ElvaRo.WPF.ChartingMVVM.SeriesXY.StockSeries)
                {
                    ElvaRo.WPF.ChartingMVVM.SeriesXY.StockSeries stockSeries = series as ElvaRo.WPF.ChartingMVVM.SeriesXY.StockSeries;
                    // The up and down fills are cloned separately, each only when its own field is
                    // null. A bitmap layout is set to Stretch, as for bars and bands.
                    if (stockSeries.m_fillLegendIconUp == null)
                    {
                        stockSeries.m_fillLegendIconUp = ElvaRo.WPF.ChartingMVVM.Fill.Clone(stockSeries.m_fillUp, true);
                        if (stockSeries.m_fillLegendIconUp.m_enumStyle == ElvaRo.WPF.ChartingMVVM.RectFillStyle.Bitmap)
                        {
                            stockSeries.m_fillLegendIconUp.m_bitmapFill.m_enumLayout = ElvaRo.WPF.ChartingMVVM.BitmapFillLayout.Stretch;
                        }
                    }
                    if (stockSeries.m_fillLegendIconDown == null)
                    {
                        stockSeries.m_fillLegendIconDown = ElvaRo.WPF.ChartingMVVM.Fill.Clone(stockSeries.m_fillDown, true);
                        if (stockSeries.m_fillLegendIconDown.m_enumStyle == ElvaRo.WPF.ChartingMVVM.RectFillStyle.Bitmap)
                        {
                            stockSeries.m_fillLegendIconDown.m_bitmapFill.m_enumLayout = ElvaRo.WPF.ChartingMVVM.BitmapFillLayout.Stretch;
                        }
                    }
                    ElvaRo.RenderingDefinitions.RectangleRD iconRect = new ElvaRo.RenderingDefinitions.RectangleRD((float)iconX, (float)(iconCenterY - iconHeight / 2), (float)iconWidth, (float)iconHeight);
                    if (AltLegendBoxXY_CalcIntersectedRect(legendBox, ref iconRect, false))
                    {
                        // bodyWidth splits the icon into two bodies. With iconWidth 20 it is (20 -
                        // 2) / 2 = 9, and the up body starts at iconX while the down body starts
                        // at iconX + 10.
                        int bodyWidth = (iconWidth - 2) / 2;
                        // The default style and OptimizedCandleStick draw two candles. Every other
                        // style takes the else branch and draws two sticks with side ticks.
                        if (stockSeries.m_style == default || stockSeries.m_style == StockStyle.OptimizedCandleStick)
                        {
                            // The up stick is centred near a quarter of the icon width. With
                            // iconWidth 20 and m_iStickWidth 3, x is iconX + 5 - 1 - 1 = iconX +
                            // 3. It starts 2 pixels above the check box row and is iconHeight - 1
                            // tall, and it is drawn only if its own intersection succeeds.
                            ElvaRo.RenderingDefinitions.RectangleRD stickRect = new ElvaRo.RenderingDefinitions.RectangleRD((float)(iconX + iconWidth / 4 - stockSeries.m_iStickWidth / 2 - 1), (float)(checkBoxY - 2), (float)stockSeries.m_iStickWidth, (float)(iconHeight - 1));
                            if (AltLegendBoxXY_CalcIntersectedRect(legendBox, ref stickRect, false))
                            {
                                m_rd.DrawRect(stickRect, stockSeries.m_colorStickUp);
                            }
                            // The body is drawn after its stick, so it covers the middle of the
                            // stick. With iconHeight 16 it starts at iconCenterY - 6 and is 12
                            // tall (3 * 16 / 4), clipped to iconRect.
                            FillRectangleClipped(new ElvaRo.RenderingDefinitions.RectangleRD((float)iconX, (float)(iconCenterY - iconHeight / 3 - 1), (float)bodyWidth, (float)(3 * iconHeight / 4)), stockSeries.m_fillLegendIconUp, true, iconRect);
                            // The down stick mirrors the up one around the icon centre, at iconX +
                            // iconWidth - iconWidth / 4 - m_iStickWidth / 2 - 1, and uses
                            // m_colorStickDown.
                            stickRect = new ElvaRo.RenderingDefinitions.RectangleRD((float)(iconX + iconWidth - iconWidth / 4 - stockSeries.m_iStickWidth / 2 - 1), (float)(checkBoxY - 2), (float)stockSeries.m_iStickWidth, (float)(iconHeight - 1));
                            if (AltLegendBoxXY_CalcIntersectedRect(legendBox, ref stickRect, false))
                            {
                                m_rd.DrawRect(stickRect, stockSeries.m_colorStickDown);
                            }
                            FillRectangleClipped(new ElvaRo.RenderingDefinitions.RectangleRD((float)(iconX + iconWidth / 2), (float)(iconCenterY - iconHeight / 3 - 1), (float)bodyWidth, (float)(3 * iconHeight / 4)), stockSeries.m_fillLegendIconDown, true, iconRect);
                        }
                        else
                        {
                            // Here the stick is a fixed 2 pixels wide, not m_iStickWidth. With
                            // iconWidth 20 the up stick sits at iconX + 5 - 2 = iconX + 3.
                            int stickX = iconX + iconWidth / 4 - 2;
                            ElvaRo.RenderingDefinitions.RectangleRD stickRect = new ElvaRo.RenderingDefinitions.RectangleRD((float)stickX, (float)(checkBoxY - 2), 2f, (float)(iconHeight - 1));
                            if (AltLegendBoxXY_CalcIntersectedRect(legendBox, ref stickRect, false))
                            {
                                m_rd.DrawRect(stickRect, stockSeries.m_colorStickUp);
                            }
                            // The tick shape is built for this draw only and is released by
                            // global::ElvaRo.RenderingEngine.DrawData.Dispose right after it is drawn, so nothing is cached for this
                            // style.
                            global::ElvaRo.RenderingEngine.DrawData tick = m_rd.MakeLineDrawData(new ElvaRo.RenderingDefinitions.PointFloat[]
                            {
                                new ElvaRo.RenderingDefinitions.PointFloat(stickX - 3, checkBoxY + iconHeight - 6),
                                new ElvaRo.RenderingDefinitions.PointFloat(stickX, checkBoxY + iconHeight - 6),
                                new ElvaRo.RenderingDefinitions.PointFloat(stickX + 1, checkBoxY + 9),
                                new ElvaRo.RenderingDefinitions.PointFloat(stickX + 5, checkBoxY + 9)
                            }, true, 2f, global::ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, global::ElvaRo.RenderingDefinitions.LineAntialias.None, stockSeries.m_colorStickUp.ToArgb(), global::ElvaRo.RenderingDefinitions.LineJointMitering.Rounded, false, false);
                            // The tick is clipped to the intersected iconRect, not the content
                            // rectangle. The earlier clip is restored after the temporary draw
                            // data is released.
                            ElvaRo.RenderingDefinitions.RectangleRD previousClip = m_rd.GetClipRect();
                            m_rd.SetClipRect(iconRect);
                            m_rd.DrawWithDrawData(tick);
                            global::ElvaRo.RenderingEngine.DrawData.Dispose(tick);
                            m_rd.SetClipRect(previousClip);
                            // The down stick mirrors the up one. The up stick's left stub is low
                            // (checkBoxY + iconHeight - 6) and its right stub high (checkBoxY +
                            // 9), and the down tick below swaps them, with the left at checkBoxY +
                            // 3 and the right at checkBoxY + iconHeight - 6. With iconHeight 16
                            // these are checkBoxY + 10 and checkBoxY + 9, or + 3.
                            stickX = iconX + iconWidth - iconWidth / 4 - 2;
                            stickRect = new ElvaRo.RenderingDefinitions.RectangleRD((float)stickX, (float)(checkBoxY - 2), 2f, (float)(iconHeight - 1));
                            if (AltLegendBoxXY_CalcIntersectedRect(legendBox, ref stickRect, false))
                            {
                                m_rd.DrawRect(stickRect, stockSeries.m_colorStickDown);
                            }
                            // Four points: a 3-pixel stub left of the stick, a step from stickX to
                            // stickX + 1, then a 4-pixel stub to the right. It is drawn 2 wide
                            // with rounded joints and no anti-aliasing, in the down colour.
                            tick = m_rd.MakeLineDrawData(new ElvaRo.RenderingDefinitions.PointFloat[]
                            {
                                new ElvaRo.RenderingDefinitions.PointFloat(stickX - 3, checkBoxY + 3),
                                new ElvaRo.RenderingDefinitions.PointFloat(stickX, checkBoxY + 3),
                                new ElvaRo.RenderingDefinitions.PointFloat(stickX + 1, checkBoxY + iconHeight - 6),
                                new ElvaRo.RenderingDefinitions.PointFloat(stickX + 5, checkBoxY + iconHeight - 6)
                            }, true, 2f, global::ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, global::ElvaRo.RenderingDefinitions.LineAntialias.None, stockSeries.m_colorStickDown.ToArgb(), global::ElvaRo.RenderingDefinitions.LineJointMitering.Rounded, false, false);
                            previousClip = m_rd.GetClipRect();
                            m_rd.SetClipRect(iconRect);
                            m_rd.DrawWithDrawData(tick);
                            global::ElvaRo.RenderingEngine.DrawData.Dispose(tick);
                            m_rd.SetClipRect(previousClip);
                        }
                    }
                }
                else if (series is ElvaRo.WPF.ChartingMVVM.SeriesXY.HighLowSeriesBase)
                {
                    ElvaRo.WPF.ChartingMVVM.SeriesXY.HighLowSeriesBase highLowSeriesBase = series as ElvaRo.WPF.ChartingMVVM.SeriesXY.HighLowSeriesBase;
                    // The icon is laid out on integer quarters. With iconCenterY 50 and iconHeight
                    // 16 the values are top 42, upperQuarter 46, center 50, lowerQuarter 54 and
                    // bottom 58.
                    int left = iconX;
                    int middle = left + iconWidth / 2;
                    int right = left + iconWidth;
                    int top = iconCenterY - iconHeight / 2;
                    int upperQuarter = top + iconHeight / 4;
                    int center = top + iconHeight / 2;
                    int bottom = top + iconHeight;
                    int lowerQuarter = bottom - iconHeight / 4;
                    // iconRect is 2 pixels wider and taller than the icon, so lines along the
                    // right and bottom edges at right and bottom fall inside the clip.
                    ElvaRo.RenderingDefinitions.RectangleRD iconRect = new ElvaRo.RenderingDefinitions.RectangleRD((float)left, (float)top, (float)(iconWidth + 2), (float)(iconHeight + 2));
                    if (AltLegendBoxXY_CalcIntersectedRect(legendBox, ref iconRect, false))
                    {
                        ElvaRo.RenderingDefinitions.RectangleRD previousClip = m_rd.GetClipRect();
                        // Everything in this branch is clipped to the intersected iconRect. Clip
                        // and anti-alias state are both restored at the end of the branch.
                        m_rd.SetClipRect(iconRect);
                        ElvaRo.RenderingDefinitions.PointFloat[] points = new ElvaRo.RenderingDefinitions.PointFloat[0];
                        // HighLowSeries gets a lower edge that runs from bottom at the left up to
                        // lowerQuarter. Other high-low series get a flat bottom edge. Both arrays
                        // hold twelve points, which MakeTriangleDrawData receives as four triples.
                        if (series is ElvaRo.WPF.ChartingMVVM.SeriesXY.HighLowSeries)
                        {
                            points = new ElvaRo.RenderingDefinitions.PointFloat[]
                            {
                                new ElvaRo.RenderingDefinitions.PointFloat(left, upperQuarter),
                                new ElvaRo.RenderingDefinitions.PointFloat(left, bottom),
                                new ElvaRo.RenderingDefinitions.PointFloat(middle, lowerQuarter),
                                new ElvaRo.RenderingDefinitions.PointFloat(left, upperQuarter),
                                new ElvaRo.RenderingDefinitions.PointFloat(middle, lowerQuarter),
                                new ElvaRo.RenderingDefinitions.PointFloat(middle, top),
                                new ElvaRo.RenderingDefinitions.PointFloat(middle, lowerQuarter),
                                new ElvaRo.RenderingDefinitions.PointFloat(right, center),
                                new ElvaRo.RenderingDefinitions.PointFloat(middle, top),
                                new ElvaRo.RenderingDefinitions.PointFloat(middle, lowerQuarter),
                                new ElvaRo.RenderingDefinitions.PointFloat(right, lowerQuarter),
                                new ElvaRo.RenderingDefinitions.PointFloat(right, center)
                            };
                        }
                        else
                        {
                            points = new ElvaRo.RenderingDefinitions.PointFloat[]
                            {
                                new ElvaRo.RenderingDefinitions.PointFloat(left, upperQuarter),
                                new ElvaRo.RenderingDefinitions.PointFloat(left, bottom),
                                new ElvaRo.RenderingDefinitions.PointFloat(middle, bottom),
                                new ElvaRo.RenderingDefinitions.PointFloat(left, upperQuarter),
                                new ElvaRo.RenderingDefinitions.PointFloat(middle, bottom),
                                new ElvaRo.RenderingDefinitions.PointFloat(middle, top),
                                new ElvaRo.RenderingDefinitions.PointFloat(middle, bottom),
                                new ElvaRo.RenderingDefinitions.PointFloat(right, bottom),
                                new ElvaRo.RenderingDefinitions.PointFloat(middle, top),
                                new ElvaRo.RenderingDefinitions.PointFloat(middle, top),
                                new ElvaRo.RenderingDefinitions.PointFloat(right, bottom),
                                new ElvaRo.RenderingDefinitions.PointFloat(right, center)
                            };
                        }
                        int count = points.Length;
                        ElvaRo.RenderingDefinitions.ColorRD[] colors = new ElvaRo.RenderingDefinitions.ColorRD[count];
                        for (int i = 0; i < count; i++)
                        {
                            // Each vertex gets a percent from its height in the icon, 0 at bottom
                            // and 100 at top. With the numbers above, upperQuarter 46 gives 100 *
                            // (58 - 46) / 16 = 75 and lowerQuarter gives 25. That percent and
                            // m_colorGradient are passed to CalculateGradient on m_fill.m_color.
                            double percent = (double)(100f * ((float)(bottom - (int)points[i].Y) / (float)iconHeight));
                            colors[i] = highLowSeriesBase.m_fill.m_color.CalculateGradient(highLowSeriesBase.m_fill.m_colorGradient, percent);
                        }
                        bool previousState = m_rd.AntiAliasActive();
                        m_rd.EnableAntiAlias(true);
                        global::ElvaRo.RenderingEngine.DrawData fillShape = null;
                        // The triangle data is local: it is made, drawn and disposed in turn, so
                        // only the line and point parts of this icon are cached on the series.
                        m_rd.MakeTriangleDrawData(ref fillShape, points, colors, false);
                        m_rd.DrawWithDrawData(fillShape);
                        global::ElvaRo.RenderingEngine.DrawData.Dispose(fillShape);
                        // The low line is drawn only for HighLowSeries. It follows the lower edge
                        // from left,bottom to middle,lowerQuarter to right,lowerQuarter, and its
                        // cache is the field mtzyq.
                        if (highLowSeriesBase.m_bLineVisibleLow && series is ElvaRo.WPF.ChartingMVVM.SeriesXY.HighLowSeries)
                        {
                            if (highLowSeriesBase.mtzyq == null || legendBox.m_bDraggedByUser || scrollBarVisible)
                            {
                                global::ElvaRo.RenderingDefinitions.LineJointMitering savedMode = highLowSeriesBase.m_lineStyleLow.m_lineState;
                                highLowSeriesBase.m_lineStyleLow.m_lineState = global::ElvaRo.RenderingDefinitions.LineJointMitering.Mitered;
                                float savedWidth = (float)highLowSeriesBase.m_lineStyleLow.m_dWidth;
                                // Widths above 2 are capped at 2 for the icon and restored
                                // afterward. Thinner lines keep their width.
                                if (savedWidth > 2f)
                                {
                                    highLowSeriesBase.m_lineStyleLow.m_dWidth = 2.0;
                                }
                                global::ElvaRo.RenderingEngine.DrawData.Dispose(highLowSeriesBase.mtzyq);
                                highLowSeriesBase.mtzyq = m_rd.MakeLineDrawData(new ElvaRo.RenderingDefinitions.PointFloat[]
                                {
                                    new ElvaRo.RenderingDefinitions.PointFloat(left, bottom),
                                    new ElvaRo.RenderingDefinitions.PointFloat(middle, lowerQuarter),
                                    new ElvaRo.RenderingDefinitions.PointFloat(right, lowerQuarter)
                                }, false, (float)highLowSeriesBase.m_lineStyleLow.m_dWidth, (global::ElvaRo.RenderingDefinitions.LinePattern)highLowSeriesBase.m_lineStyleLow.m_enumPattern, highLowSeriesBase.m_lineStyleLow.m_iPatternScale, (global::ElvaRo.RenderingDefinitions.LineAntialias)highLowSeriesBase.m_lineStyleLow.m_enumAntiAliasing, highLowSeriesBase.m_lineStyleLow.m_color.ToArgb(), highLowSeriesBase.m_lineStyleLow.m_lineState, true, false);
                                highLowSeriesBase.m_lineStyleLow.m_lineState = savedMode;
                                highLowSeriesBase.m_lineStyleLow.m_dWidth = savedWidth;
                            }
                            m_rd.DrawWithDrawData(highLowSeriesBase.mtzyq);
                        }
                        if (highLowSeriesBase.m_bLineVisible)
                        {
                            // The upper line goes through left,upperQuarter, middle,top and
                            // right,center, with the same 2-pixel cap, mitered joints and rebuild
                            // rule as the low line.
                            if (highLowSeriesBase.m_ddLegendIconLine == null || legendBox.m_bDraggedByUser || scrollBarVisible)
                            {
                                global::ElvaRo.RenderingDefinitions.LineJointMitering savedMode = highLowSeriesBase.m_lineStyle.m_lineState;
                                float savedWidth = (float)highLowSeriesBase.m_lineStyle.m_dWidth;
                                if (2f < savedWidth)
                                {
                                    highLowSeriesBase.m_lineStyle.m_dWidth = 2.0;
                                }
                                highLowSeriesBase.m_lineStyle.m_lineState = global::ElvaRo.RenderingDefinitions.LineJointMitering.Mitered;
                                global::ElvaRo.RenderingEngine.DrawData.Dispose(highLowSeriesBase.m_ddLegendIconLine);
                                highLowSeriesBase.m_ddLegendIconLine = m_rd.MakeLineDrawData(new ElvaRo.RenderingDefinitions.PointFloat[]
                                {
                                    new ElvaRo.RenderingDefinitions.PointFloat(left, upperQuarter),
                                    new ElvaRo.RenderingDefinitions.PointFloat(middle, top),
                                    new ElvaRo.RenderingDefinitions.PointFloat(right, center)
                                }, false, (float)highLowSeriesBase.m_lineStyle.m_dWidth, (global::ElvaRo.RenderingDefinitions.LinePattern)highLowSeriesBase.m_lineStyle.m_enumPattern, highLowSeriesBase.m_lineStyle.m_iPatternScale, (global::ElvaRo.RenderingDefinitions.LineAntialias)highLowSeriesBase.m_lineStyle.m_enumAntiAliasing, highLowSeriesBase.m_lineStyle.m_color.ToArgb(), highLowSeriesBase.m_lineStyle.m_lineState, true, false);
                                highLowSeriesBase.m_lineStyle.m_lineState = savedMode;
                                highLowSeriesBase.m_lineStyle.m_dWidth = savedWidth;
                            }
                            m_rd.DrawWithDrawData(highLowSeriesBase.m_ddLegendIconLine);
                        }
                        // Markers here are sized from half the icon width. iconWidth 20 gives
                        // pointSize 10, so a square marker (ratio 1) becomes 5 by 5.
                        float pointSize = iconWidth / 2f;
                        if (highLowSeriesBase.m_bPointsVisibleLow)
                        {
                            if (highLowSeriesBase.m_pointStyleLow.m_enumShape == ElvaRo.WPF.ChartingMVVM.Shape.Bitmap && (highLowSeriesBase.m_pointStyleLow.m_iBitmapResourceIndex < 0 || m_rd.IsTextureDisposed(highLowSeriesBase.m_pointStyleLow.m_iBitmapResourceIndex)))
                            {
                                highLowSeriesBase.m_pointStyleLow.m_iBitmapResourceIndex = m_rd.CreateTexture(highLowSeriesBase.m_pointStyleLow.m_renderingBitmap, highLowSeriesBase.m_pointStyleLow.m_iBitmapAlphaLevel);
                            }
                            // The low marker is cached in mtzyr under the same rebuild rule as the
                            // lines, after the same texture check as the point-line branch.
                            if (highLowSeriesBase.mtzyr == null || legendBox.m_bDraggedByUser || scrollBarVisible)
                            {
                                float savedWidth = (float)highLowSeriesBase.m_pointStyleLow.m_dWidth;
                                float savedHeight = (float)highLowSeriesBase.m_pointStyleLow.m_dHeight;
                                float savedBorderWidth = (float)highLowSeriesBase.m_pointStyle.m_dBorderWidth;
                                float aspectRatio = savedWidth / savedHeight;
                                if (aspectRatio < 1f)
                                {
                                    highLowSeriesBase.m_pointStyleLow.m_dWidth = 0.5f * pointSize * aspectRatio;
                                    highLowSeriesBase.m_pointStyleLow.m_dHeight = 0.5f * pointSize;
                                }
                                else
                                {
                                    highLowSeriesBase.m_pointStyleLow.m_dWidth = 0.5f * pointSize;
                                    highLowSeriesBase.m_pointStyleLow.m_dHeight = 0.5f * pointSize / aspectRatio;
                                }
                                if (0f < savedBorderWidth)
                                {
                                    highLowSeriesBase.m_pointStyle.m_dBorderWidth = 2.0;
                                }
                                int pointX = iconX;
                                int pointY = iconCenterY;
                                if (highLowSeriesBase.m_pointStyleLow.m_enumShape == ElvaRo.WPF.ChartingMVVM.Shape.Flag || highLowSeriesBase.m_pointStyleLow.m_enumShape == ElvaRo.WPF.ChartingMVVM.Shape.FlagLightning)
                                {
                                    float angle = (float)MathRoutines.DegreesAsRadians(highLowSeriesBase.m_pointStyleLow.m_dAngle);
                                    SharpDX.Vector2 offset = new SharpDX.Vector2(0f, iconHeight);
                                    SharpDX.Vector4 rotated = SharpDX.Vector2.Transform(offset, SharpDX.Matrix.RotationZ(angle));
                                    offset.X = rotated.X / 4f;
                                    offset.Y = rotated.Y / 4f;
                                    pointX -= (int)offset.X;
                                    // The low marker's flag offset carries an extra -4. At angle 0
                                    // with iconHeight 16 the +4 offset and the -4 cancel, so
                                    // pointY stays at iconCenterY.
                                    pointY += (int)offset.Y - 4;
                                }
                                if (highLowSeriesBase.m_pointStyleLow.m_enumShape == ElvaRo.WPF.ChartingMVVM.Shape.Bitmap && highLowSeriesBase.m_pointStyleLow.m_iBitmapResourceIndex < 0)
                                {
                                    highLowSeriesBase.m_pointStyleLow.m_iBitmapResourceIndex = m_rd.CreateTexture(highLowSeriesBase.m_pointStyleLow.m_renderingBitmap, highLowSeriesBase.m_pointStyleLow.m_iBitmapAlphaLevel);
                                }
                                // The low marker is placed at the bottom centre of the icon
                                // (pointY + iconHeight / 2). The high marker below goes at the top
                                // centre (pointY - iconHeight / 2).
                                m_rd.MakeShapeListDrawData(ref highLowSeriesBase.mtzyr, new ElvaRo.RenderingDefinitions.PointFloat[]
                                {
                                    new ElvaRo.RenderingDefinitions.PointFloat(pointX + iconWidth / 2, pointY + iconHeight / 2)
                                }, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPointShapeData(highLowSeriesBase.m_pointStyleLow), true, false, null, ElvaRo.WPF.BindableCharting.PointColoringTarget.Off);
                                highLowSeriesBase.m_pointStyleLow.m_dWidth = savedWidth;
                                highLowSeriesBase.m_pointStyleLow.m_dHeight = savedHeight;
                                highLowSeriesBase.m_pointStyle.m_dBorderWidth = savedBorderWidth;
                            }
                            m_rd.DrawWithDrawData(highLowSeriesBase.mtzyr);
                        }
                        if (highLowSeriesBase.m_bPointsVisibleHigh)
                        {
                            if (highLowSeriesBase.m_pointStyleHigh.m_enumShape == ElvaRo.WPF.ChartingMVVM.Shape.Bitmap && (highLowSeriesBase.m_pointStyleHigh.m_iBitmapResourceIndex < 0 || m_rd.IsTextureDisposed(highLowSeriesBase.m_pointStyleHigh.m_iBitmapResourceIndex)))
                            {
                                highLowSeriesBase.m_pointStyleHigh.m_iBitmapResourceIndex = m_rd.CreateTexture(highLowSeriesBase.m_pointStyleHigh.m_renderingBitmap, highLowSeriesBase.m_pointStyleHigh.m_iBitmapAlphaLevel);
                            }
                            // The high marker is cached in m_ddLegendIconPoint, with its own
                            // texture check, resizing from pointSize and border cap of 2.
                            if (highLowSeriesBase.m_ddLegendIconPoint == null || legendBox.m_bDraggedByUser || scrollBarVisible)
                            {
                                float savedWidth = (float)highLowSeriesBase.m_pointStyleHigh.m_dWidth;
                                float savedHeight = (float)highLowSeriesBase.m_pointStyleHigh.m_dHeight;
                                float savedBorderWidth = (float)highLowSeriesBase.m_pointStyleHigh.m_dBorderWidth;
                                float aspectRatio = savedWidth / savedHeight;
                                if (aspectRatio < 1f)
                                {
                                    highLowSeriesBase.m_pointStyleHigh.m_dWidth = 0.5f * pointSize * aspectRatio;
                                    highLowSeriesBase.m_pointStyleHigh.m_dHeight = 0.5f * pointSize;
                                }
                                else
                                {
                                    highLowSeriesBase.m_pointStyleHigh.m_dWidth = 0.5f * pointSize;
                                    highLowSeriesBase.m_pointStyleHigh.m_dHeight = 0.5f * pointSize / aspectRatio;
                                }
                                if (0f < savedBorderWidth)
                                {
                                    highLowSeriesBase.m_pointStyleHigh.m_dBorderWidth = 2.0;
                                }
                                int pointX = iconX;
                                int pointY = iconCenterY;
                                if (highLowSeriesBase.m_pointStyleHigh.m_enumShape == ElvaRo.WPF.ChartingMVVM.Shape.Flag || highLowSeriesBase.m_pointStyleHigh.m_enumShape == ElvaRo.WPF.ChartingMVVM.Shape.FlagLightning)
                                {
                                    float angle = (float)MathRoutines.DegreesAsRadians(highLowSeriesBase.m_pointStyleHigh.m_dAngle);
                                    SharpDX.Vector2 offset = new SharpDX.Vector2(0f, iconHeight);
                                    SharpDX.Vector4 rotated = SharpDX.Vector2.Transform(offset, SharpDX.Matrix.RotationZ(angle));
                                    offset.X = rotated.X / 4f;
                                    offset.Y = rotated.Y / 4f;
                                    pointX -= (int)offset.X;
                                    pointY += (int)offset.Y;
                                }
                                if (highLowSeriesBase.m_pointStyleHigh.m_enumShape == ElvaRo.WPF.ChartingMVVM.Shape.Bitmap && highLowSeriesBase.m_pointStyleHigh.m_iBitmapResourceIndex < 0)
                                {
                                    highLowSeriesBase.m_pointStyleHigh.m_iBitmapResourceIndex = m_rd.CreateTexture(highLowSeriesBase.m_pointStyleHigh.m_renderingBitmap, highLowSeriesBase.m_pointStyleHigh.m_iBitmapAlphaLevel);
                                }
                                m_rd.MakeShapeListDrawData(ref highLowSeriesBase.m_ddLegendIconPoint, new ElvaRo.RenderingDefinitions.PointFloat[]
                                {
                                    new ElvaRo.RenderingDefinitions.PointFloat(pointX + iconWidth / 2, pointY - iconHeight / 2)
                                }, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPointShapeData(highLowSeriesBase.m_pointStyleHigh), true, false, null, ElvaRo.WPF.BindableCharting.PointColoringTarget.Off);
                                highLowSeriesBase.m_pointStyleHigh.m_dWidth = savedWidth;
                                highLowSeriesBase.m_pointStyleHigh.m_dHeight = savedHeight;
                                highLowSeriesBase.m_pointStyleHigh.m_dBorderWidth = savedBorderWidth;
                            }
                            m_rd.DrawWithDrawData(highLowSeriesBase.m_ddLegendIconPoint);
                        }
                        // These restores close the state opened at the start of the branch. They
                        // are skipped when the intersection fails, because neither state was
                        // changed in that case.
                        m_rd.EnableAntiAlias(previousState);
                        m_rd.SetClipRect(previousClip);
                    }
                }
                else if (series is ElvaRo.WPF.ChartingMVVM.SeriesXY.PolygonSeries)
                {
                    ElvaRo.WPF.ChartingMVVM.SeriesXY.PolygonSeries polygonSeries = series as ElvaRo.WPF.ChartingMVVM.SeriesXY.PolygonSeries;
                    int left = iconX;
                    int middle = left + iconWidth / 2;
                    int right = left + iconWidth;
                    int top = iconCenterY - iconHeight / 2;
                    int upperQuarter = top + iconHeight / 4;
                    int center = top + iconHeight / 2;
                    int bottom = top + iconHeight;
                    int lowerQuarter = bottom - iconHeight / 4;
                    // The polygon icon uses the same quarter grid and the enlarged iconRect as the
                    // high-low branch.
                    ElvaRo.RenderingDefinitions.RectangleRD iconRect = new ElvaRo.RenderingDefinitions.RectangleRD((float)left, (float)top, (float)(iconWidth + 2), (float)(iconHeight + 2));
                    if (AltLegendBoxXY_CalcIntersectedRect(legendBox, ref iconRect, false))
                    {
                        ElvaRo.RenderingDefinitions.RectangleRD previousClip = m_rd.GetClipRect();
                        m_rd.SetClipRect(iconRect);
                        // The fill triangles follow the high-low shape, except that the third
                        // triple ends at right,center and the fourth is middle,bottom,
                        // right,lowerQuarter, right,center.
                        ElvaRo.RenderingDefinitions.PointFloat[] points = new ElvaRo.RenderingDefinitions.PointFloat[]
                        {
                            new ElvaRo.RenderingDefinitions.PointFloat(left, upperQuarter),
                            new ElvaRo.RenderingDefinitions.PointFloat(left, bottom),
                            new ElvaRo.RenderingDefinitions.PointFloat(middle, bottom),
                            new ElvaRo.RenderingDefinitions.PointFloat(left, upperQuarter),
                            new ElvaRo.RenderingDefinitions.PointFloat(middle, bottom),
                            new ElvaRo.RenderingDefinitions.PointFloat(middle, top),
                            new ElvaRo.RenderingDefinitions.PointFloat(middle, bottom),
                            new ElvaRo.RenderingDefinitions.PointFloat(right, center),
                            new ElvaRo.RenderingDefinitions.PointFloat(middle, top),
                            new ElvaRo.RenderingDefinitions.PointFloat(middle, bottom),
                            new ElvaRo.RenderingDefinitions.PointFloat(right, lowerQuarter),
                            new ElvaRo.RenderingDefinitions.PointFloat(right, center)
                        };
                        int count = points.Length;
                        ElvaRo.RenderingDefinitions.ColorRD[] colors = new ElvaRo.RenderingDefinitions.ColorRD[count];
                        for (int j = 0; j < count; j++)
                        {
                            // Vertex colours use the same height percent as in the high-low
                            // branch, taken from polygonSeries.m_fill.
                            double percent = (double)(100f * ((float)(bottom - (int)points[j].Y) / (float)iconHeight));
                            colors[j] = polygonSeries.m_fill.m_color.CalculateGradient(polygonSeries.m_fill.m_colorGradient, percent);
                        }
                        bool previousState = m_rd.AntiAliasActive();
                        m_rd.EnableAntiAlias(true);
                        global::ElvaRo.RenderingEngine.DrawData fillShape = null;
                        m_rd.MakeTriangleDrawData(ref fillShape, points, colors, false);
                        m_rd.DrawWithDrawData(fillShape);
                        global::ElvaRo.RenderingEngine.DrawData.Dispose(fillShape);
                        if (polygonSeries.m_bBorderVisible)
                        {
                            // The border cache is rebuilt only when it is missing or while the box
                            // is dragged; the scroll flag is not part of this test.
                            if (polygonSeries.m_ddLegendBoxIconBorder == null || legendBox.m_bDraggedByUser)
                            {
                                global::ElvaRo.RenderingEngine.DrawData.Dispose(polygonSeries.m_ddLegendBoxIconBorder);
                                global::ElvaRo.RenderingDefinitions.LineJointMitering savedMode = polygonSeries.m_lineStyle.m_lineState;
                                polygonSeries.m_lineStyle.m_lineState = global::ElvaRo.RenderingDefinitions.LineJointMitering.Mitered;
                                float savedWidth = (float)polygonSeries.m_lineStyle.m_dWidth;
                                if (savedWidth > 2f)
                                {
                                    polygonSeries.m_lineStyle.m_dWidth = 2.0;
                                }
                                // A seven-point outline that starts and ends at left,bottom, going
                                // up the left side, over the peak at middle,top and down the right
                                // side.
                                polygonSeries.m_ddLegendBoxIconBorder = m_rd.MakeLineDrawData(new ElvaRo.RenderingDefinitions.PointFloat[]
                                {
                                    new ElvaRo.RenderingDefinitions.PointFloat(left, bottom),
                                    new ElvaRo.RenderingDefinitions.PointFloat(left, upperQuarter),
                                    new ElvaRo.RenderingDefinitions.PointFloat(middle, top),
                                    new ElvaRo.RenderingDefinitions.PointFloat(right, center),
                                    new ElvaRo.RenderingDefinitions.PointFloat(right, lowerQuarter),
                                    new ElvaRo.RenderingDefinitions.PointFloat(middle, bottom),
                                    new ElvaRo.RenderingDefinitions.PointFloat(left, bottom)
                                }, false, (float)polygonSeries.m_lineStyle.m_dWidth, (global::ElvaRo.RenderingDefinitions.LinePattern)polygonSeries.m_lineStyle.m_enumPattern, polygonSeries.m_lineStyle.m_iPatternScale, (global::ElvaRo.RenderingDefinitions.LineAntialias)polygonSeries.m_lineStyle.m_enumAntiAliasing, polygonSeries.m_lineStyle.m_color.ToArgb(), polygonSeries.m_lineStyle.m_lineState, true, false);
                                polygonSeries.m_lineStyle.m_lineState = savedMode;
                                polygonSeries.m_lineStyle.m_dWidth = savedWidth;
                            }
                            // When the border's anti-aliasing setting equals its default value,
                            // the border is drawn with the current state. Any other value turns
                            // anti-aliasing on first. The state saved before the fill is restored
                            // after this block either way.
                            if (polygonSeries.m_lineStyle.m_enumAntiAliasing == default)
                            {
                                m_rd.DrawWithDrawData(polygonSeries.m_ddLegendBoxIconBorder);
                            }
                            else
                            {
                                m_rd.EnableAntiAlias(true);
                                m_rd.DrawWithDrawData(polygonSeries.m_ddLegendBoxIconBorder);
                            }
                        }
                        m_rd.EnableAntiAlias(previousState);
                        m_rd.SetClipRect(previousClip);
                    }
                }
            }
            // empty is passed by ref to the BatchTextDrawItem constructor below.
            ElvaRo.RenderingDefinitions.RectangleRD empty = ElvaRo.RenderingDefinitions.RectangleRD.Empty;
            ElvaRo.WPF.ChartingMVVM.Views.ViewXY.LegendBoxXY legendBoxXY = legendBox as ElvaRo.WPF.ChartingMVVM.Views.ViewXY.LegendBoxXY;
            // The title takes the highlight colour when the mouse is idle over the series and the
            // box's highlight option is on, or when IsHighlighted returns true. Both options are
            // read through the LegendBoxXY cast. titleColor is a value parameter, so the change
            // stays inside this call.
            if ((series.m_interactionState == UserInteractiveObject.InteractionState.IdleOver && legendBoxXY.m_bHighlightSeriesWhenMouseOverTitle) || series.IsHighlighted())
            {
                titleColor = legendBoxXY.m_colorHighlightSeriesTitle;
            }
            // The rectangle returned by amxcp for the title and font gives the measured width and
            // height. The title rectangle is that size at titleX, titleY, before it is intersected
            // with the legend content.
            ElvaRo.RenderingDefinitions.RectangleRD titleSize = amxcp(title, font);
            ElvaRo.RenderingDefinitions.RectangleRD titleRect = new ElvaRo.RenderingDefinitions.RectangleRD(titleX, titleY, titleSize.Width, titleSize.Height);
            if (AltLegendBoxXY_CalcIntersectedRect(legendBox, ref titleRect, false))
            {
                // When AltLegendBoxXY_CalcIntersectedRect returns a rect narrower than the measured text, amxzr gets the title
                // by ref, so the label added below may carry a changed string.
                if (titleRect.Width < titleSize.Width)
                {
                    // The narrowed titleRect and titleX go in as well, so the text is fitted to
                    // the space left after intersection.
                    AppendCategIfTextLength(ref title, font, amxcp, ref titleRect, titleX);
                }
                // The label uses Far alignment on both axes and angle 0.0. It stays at the
                // unclipped titleX, titleY even when the rectangle was narrowed.
                labels.Add(new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(legendBox, null, title, new ElvaRo.RenderingDefinitions.PointFloat(titleX, titleY), font, titleColor, global::ElvaRo.RenderingDefinitions.Alignment.Far, global::ElvaRo.RenderingDefinitions.Alignment.Far, 0.0, ref empty));
                // The stored title rectangle is the intersected one, with each coordinate cast to
                // int, so an X of 12.8 is stored as 12.
                series.mtyio.m_rectLegendBoxTitleText = new ElvaRo.RenderingDefinitions.RectangleRD((float)((int)titleRect.X), (float)((int)titleRect.Y), (float)((int)titleRect.Width), (float)((int)titleRect.Height));
            }
            else
            {
                // A title fully outside the visible content gets RectangleRD.Empty, so a rectangle
                // from an earlier draw does not stay stored.
                series.mtyio.m_rectLegendBoxTitleText = ElvaRo.RenderingDefinitions.RectangleRD.Empty;
            }
            // When showCheckBox is false, m_rectLegendCheckBox is left as it was.
            if (showCheckBox)
            {
                ElvaRo.RenderingDefinitions.RectangleRD checkBoxRect = new ElvaRo.RenderingDefinitions.RectangleRD(checkBoxX, checkBoxY, checkBoxSize, checkBoxSize);
                if (AltLegendBoxXY_CalcIntersectedRect(legendBox, ref checkBoxRect, false))
                {
                    ElvaRo.RenderingDefinitions.RectangleRD previousClip = m_rd.GetClipRect();
                    m_rd.SetClipRect(checkBoxRect);
                    // The check box is clipped to its intersected rectangle and drawn checked from
                    // series.m_bVisible, using the legend box's border width, box colour and mark
                    // colour.
                    m_rd.DrawCheckBox(checkBoxX, checkBoxY, checkBoxSize, legendBox.m_iLegendBoxCheckBoxBorderWidth, series.m_bVisible, legendBox.m_colorCheckBox, legendBox.m_colorCheckMark);
                    m_rd.SetClipRect(previousClip);
                    // Stored like the title rectangle: the intersected area with each coordinate
                    // truncated to int.
                    series.mtyio.m_rectLegendCheckBox = new ElvaRo.RenderingDefinitions.RectangleRD((float)((int)checkBoxRect.X), (float)((int)checkBoxRect.Y), (float)((int)checkBoxRect.Width), (float)((int)checkBoxRect.Height));
                    // The return only skips the Empty assignment that follows.
                    return;
                }
                // A check box fully outside the visible content gets an Empty rectangle, so a
                // rectangle from an earlier draw does not stay stored.
                series.mtyio.m_rectLegendCheckBox = ElvaRo.RenderingDefinitions.RectangleRD.Empty;
            }
        }
    }
}
