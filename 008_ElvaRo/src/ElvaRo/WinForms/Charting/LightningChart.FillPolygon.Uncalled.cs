// First-commit members of LightningChart.FillPolygon.cs, moved here verbatim (kept out of the build): they run on names no part declares
// (PolygonSeries.ros_validGeomList/m_aFillPolygone, gtawf.SetScissorRectangle/CreateRectanglePrimitive/FillStencil, gtawb.m_eRenderer, ...).
// Nothing calls CreateClipPolygon or CreateAxisYTitleInstance. DrawPolygonSeries, DrawPolygonSeriesTitle and DrawLineCollections are called
// by the joined page pass (016 LanneRen.RenderPages RenderPage) and built in LightningChart.Joined.cs with 016's bodies (method-level joins; the GDI
// export frame uses 016's DrawPolygonSeriesGDI/DrawPolygonSeriesTitleGDI/DrawLineCollectionsGDI there); their first-commit bodies stay here.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Collections;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.Views.ViewPolar;
using ElvaRo.WinForms.Charting.Views.ViewSmith;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using ElvaRo.WinForms.Charting.Views.View3D;
using PolygonSeriesTitleInstance = ElvaRo.RenderingDefinitions.BatchTextDrawItem;

namespace ElvaRo.WinForms.Charting {
public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt, IDisposable
    {

        void DrawPolygonSeries(AxisX axis, DrawMethod method, double minValue, double maxValue, int axisIndex, RectangleRD axisRD)
        {
            // Only the Internal pass clears the collected titles. Titles gathered in the other
            // pass are added to those from the Internal pass.
            if (method == DrawMethod.Internal)
            {
                m_viewXY.m_polygonSeriesHighlighted.Clear();
            }
            if ((m_viewXY.m_listPolygonSeries != null ? m_viewXY.m_listPolygonSeries.Count : 0) < 1)
            {
                return;
            }
            RectangleRD rectangle = new RectangleRD(axisRD.Location, axisRD.Size);
            YAxesLayout layout = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null)
            {
                layout = m_viewXY.m_axisLayout.m_YAxesLayout;
            }
            // With Z-indexing, series are drawn in ascending m_iZPosition, so higher values are
            // drawn later. OrderBy is stable, so equal values keep their list order.
            foreach (PolygonSeries ps in m_viewXY.m_bApplyZIndex ? m_viewXY.m_listPolygonSeries.OrderBy(x => x.m_iZPosition).ToList() : m_viewXY.m_listPolygonSeries)
            {
                // Series with a negative axis index are skipped without touching their title
                // label.
                if (ps.m_iAssignXAxisIndex >= 0 && ps.m_iAssignYAxisIndex >= 0)
                {
                    if (!ps.HasAxesAssigned(m_viewXY))
                    {
                        ps.AssignAxes(m_viewXY);
                    }
                    if (!m_viewXY.IsXAxisIndexValid(ps))
                    {
                        throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, MessageStrings.Get(90103), false);
                    }
                    if (!m_viewXY.IsYAxisIndexValid(ps))
                    {
                        throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, MessageStrings.Get(89909), false);
                    }
                    if (ps.m_assignedAxisX != null && ps.m_assignedAxisY != null)
                    {
                        // Internal draws only series marked behind, and any other method draws
                        // only those not behind, so each series is drawn in exactly one kind of
                        // pass.
                        if (method == DrawMethod.Internal)
                        {
                            if (ps.m_bBehind == false)
                            {
                                continue;
                            }
                        }
                        else
                        {
                            if (ps.m_bBehind)
                            {
                                continue;
                            }
                        }
                        // A hidden series also has its title withdrawn from auto placement, so no
                        // stale label remains.
                        if (!ps.m_bVisible)
                        {
                            m_viewXY.m_autoLabelLocator.RemoveLabel(ps.m_title);
                            continue;
                        }
                        bool skipDrawing = false;
                        ps.CheckSkipDrawing(ref skipDrawing);
                        if (!(ps.m_assignedAxisX != axis || skipDrawing))
                        {
                            AxisY ay = ps.m_assignedAxisY;
                            // Reset to the full axis rectangle for each series, so one series'
                            // stack segment does not narrow the next.
                            rectangle = axisRD;
                            ay.GetGraphSegmentTopAndHeight(out float top, out float height);
                            // Narrowed to the Y axis segment only in Stacked or Segmented layout.
                            // Intersecting keeps it inside the axis rectangle, and the values are
                            // truncated to whole pixels.
                            if (ps.m_bLimitYToStackSegment)
                            {
                                if (layout == YAxesLayout.Stacked || layout == YAxesLayout.Segmented)
                                {
                                    rectangle = new RectangleRD(rectangle.Left, (int)top, rectangle.Width, (int)height);
                                    rectangle.Intersect(axisRD);
                                }
                            }
                            // Drawing data is refreshed before m_bDrawingValid is read.
                            ps.UpdateDrawingData(top, height, minValue, maxValue, 0, m_viewXY.m_bDoTransformations);
                            ps.m_bDrawnForLastTime = true;
                            int dataGroupIndex = ps.GetDataGroupIndex();
                            if (ps.m_bDrawingValid)
                            {
                                // For every renderer except OpenGL_3_0, the scissor is set before
                                // the stencil is prepared; for OpenGL_3_0 it is set after. Keep
                                // this order when changing the stencil steps.
                                bool performScissorTest = !(m_dcGDI.m_eRenderer == Renderer.OpenGL_3_0);
                                if (performScissorTest)
                                {
                                    lmtlq.SetScissorRectangle(rectangle);
                                }
                                if (ps.m_aClipAreas != null)
                                {
                                    // The stencil is filled over a rectangle from the origin, and
                                    // then the clip quads are cut out of it. The fill and border
                                    // drawn below are masked by that stencil.
                                    RenderPrimitive polygon = CreateClipPolygon(ps, minValue, maxValue, top, height);
                                    RenderPrimitive fullArea = lmtlq.CreateRectanglePrimitive(new RectangleRD(0f, 0f, lmtct, lmtcs), 0.0, ColorRD.White, ColorRD.White, 0.0);
                                    lmtlq.ResetStencil();
                                    lmtlq.FillStencil(fullArea);
                                    lmtlq.CutStencil(polygon);
                                    lmtlq.EnableStencilTest();
                                }
                                if (!performScissorTest)
                                {
                                    lmtlq.SetScissorRectangle(rectangle);
                                }
                                // Fill and border need at least one polygon point. The border is
                                // drawn after the fill so it lies on top.
                                if (ps.m_aFillPolygone != null && ps.m_aFillPolygone.Length != 0)
                                {
                                    if (ps.m_fill.Style != RectFillStyle.None)
                                    {
                                        RenderPrimitive polygonInstance = new RenderPrimitive(RenderPrimitive.PrimitiveKind.Polygon);
                                        polygonInstance.SetPoints(ps.m_aFillPolygone);
                                        polygonInstance.SolidBrush = new SolidBrush(ChartExtensions.ToColor(ps.m_fill.m_color));
                                        lmtlq.DrawPrimitive(polygonInstance, true);
                                        polygonInstance.Dispose();
                                    }
                                    if (ps.m_bBorderVisible)
                                    {
                                        RenderPrimitive polygonInstance = lmtlq.CreateLinePrimitive(ps.m_aFillPolygone, false, ps.m_lineStyle, true);
                                        lmtlq.DrawPrimitive(polygonInstance, true);
                                        polygonInstance.Dispose();
                                    }
                                }
                                // Reset after each series so that its clip areas do not mask the
                                // next series.
                                if (ps.m_aClipAreas != null)
                                {
                                    lmtlq.ResetStencil();
                                }
                                if (ps.m_title.m_bVisible)
                                {
                                    // Auto placement needs both the title's own flag and the
                                    // locator-wide switch.
                                    bool autoPlacement = ps.m_title.m_bAutoPlacement && m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement;
                                    PolygonSeriesTitle title = ps.m_title;
                                    Alignment va = Alignment.Center;
                                    Alignment ha = Alignment.Center;
                                    PointFloat offsetPoint = new PointFloat(0, 0);

                                    // Only an Outer border insets the title: Left and Top add the
                                    // border width, while Right and Bottom subtract it. With Left
                                    // = 100 and a border width of 2, offsetX is 102.
                                    bool drawBorder = title.m_border.m_style == BorderType.Outer;
                                    float borderThickness = (float)title.m_border.m_dWidth;
                                    float offsetX = 0;
                                    float offsetY = 0;

                                    if (ps.m_title.m_enumHorizAlign == PolygonTitleAlignmentHorizontal.Left)
                                    {
                                        // The bounds come from the valid geometry entry of the
                                        // series' current data group.
                                        offsetX = ps.ros_validGeomList[dataGroupIndex].Left;
                                        if (drawBorder)
                                        {
                                            offsetX += borderThickness;
                                        }
                                    }
                                    else if (ps.m_title.m_enumHorizAlign == PolygonTitleAlignmentHorizontal.Right)
                                    {
                                        offsetX = ps.ros_validGeomList[dataGroupIndex].Left + ps.ros_validGeomList[dataGroupIndex].Width;
                                        if (drawBorder)
                                        {
                                            offsetX -= borderThickness;
                                        }
                                    }
                                    else if (ps.m_title.m_enumHorizAlign == PolygonTitleAlignmentHorizontal.Center)
                                    {
                                        // With Left = 100 and Width = 50, the title X is 125.
                                        offsetX = ps.ros_validGeomList[dataGroupIndex].Left + ps.ros_validGeomList[dataGroupIndex].Width / 2;
                                        ha = Alignment.Center;
                                    }
                                    else if (ps.m_title.m_enumHorizAlign == PolygonTitleAlignmentHorizontal.CenterOfGravity)
                                    {
                                        offsetX = ps.m_pointfCenterOfGravity.X;
                                        ha = Alignment.Center;
                                    }

                                    if (ps.m_title.m_enumVertAlign == PolygonTitleAlignmentVertical.Top)
                                    {
                                        offsetY = ps.ros_validGeomList[dataGroupIndex].Top;
                                        if (drawBorder)
                                        {
                                            offsetY += borderThickness;
                                        }
                                    }
                                    else if (ps.m_title.m_enumVertAlign == PolygonTitleAlignmentVertical.Bottom)
                                    {
                                        offsetY = ps.ros_validGeomList[dataGroupIndex].Top + ps.ros_validGeomList[dataGroupIndex].Height;
                                        if (drawBorder)
                                        {
                                            offsetY -= borderThickness;
                                        }
                                    }
                                    else if (ps.m_title.m_enumVertAlign == PolygonTitleAlignmentVertical.Center)
                                    {
                                        offsetY = ps.ros_validGeomList[dataGroupIndex].Top + ps.ros_validGeomList[dataGroupIndex].Height / 2;
                                        va = Alignment.Center;
                                    }
                                    else if (ps.m_title.m_enumVertAlign == PolygonTitleAlignmentVertical.CenterOfGravity)
                                    {
                                        offsetY = ps.m_pointfCenterOfGravity.Y;
                                        va = Alignment.Center;
                                    }

                                    // The user offset is added after alignment and the border
                                    // inset.
                                    offsetX += title.m_offset.m_iX;
                                    offsetY += title.m_offset.m_iY;
                                    offsetPoint = new PointFloat(offsetX, offsetY);

                                    XFont f = title.m_font;
                                    // Measured only when empty. DrawPolygonSeriesTitle resets it
                                    // to empty after drawing, so each draw measures afresh.
                                    if (title.m_measuredRect == RectangleRD.Empty)
                                    {
                                        title.m_measuredRect = lmtgt.Invoke(title.m_strTitleText, f);
                                    }
                                    // Clamping replaces the aligned position and may change both
                                    // alignments. It runs on the size measured with the unscaled
                                    // font.
                                    if (title.m_bClampToGraph)
                                    {
                                        offsetPoint = GetLimitedTitlePosition(title, ref va, ref ha);
                                    }
                                    // Titles are drawn at 90 percent of the font size, so 10 pt
                                    // becomes 9 pt. The text is measured again with this font, and
                                    // the scaled font is kept for DrawPolygonSeriesTitle.
                                    XFont f2 = new XFont(f, f.Size * 0.9f);
                                    title.m_scaledFont = f2;
                                    title.m_measuredRect = lmtgt.Invoke(title.m_strTitleText, f2);
                                    PolygonSeriesTitleInstance key = new PolygonSeriesTitleInstance(ps, title, title.m_strTitleText, offsetPoint, f2, title.m_color, (TextAlignOption)ha, (TextAlignOption)va, title.m_dAngle, ref title.m_measuredRect, false);
                                    key.m_widthInData = lmtgt.Invoke(title.m_strTitleText, f2);
                                    // The bounds are centred on this point with the measured size
                                    // and truncated to whole pixels. A centre of (120, 80) with a
                                    // size of 40 by 12 gives Left 100 and Top 74.
                                    PointFloat p1 = GetTitleCenter(key, lmtgt);
                                    //Arrange new rect
                                    RectangleRD r = new RectangleRD(p1.X - title.m_measuredRect.Width / 2, p1.Y - title.m_measuredRect.Height / 2, title.m_measuredRect.Width, title.m_measuredRect.Height);
                                    title.m_boundsRect = new RectangleRD((int)r.Left, (int)r.Top, (int)r.Width, (int)r.Height);
                                    // Clamped titles bypass the auto-placement locator and go to
                                    // m_polygonSeriesHighlighted instead.
                                    if (autoPlacement && !title.m_bClampToGraph)
                                    {
                                        m_viewXY.m_autoLabelLocator.AddLabel(new AutoPlacementLabel(key));
                                    }
                                    else
                                    {
                                        m_viewXY.m_polygonSeriesHighlighted.Add(key);
                                    }
                                }
                                else
                                {
                                    m_viewXY.m_autoLabelLocator.RemoveLabel(ps.m_title);
                                }
                            }
                            else
                            {
                                m_viewXY.m_autoLabelLocator.RemoveLabel(ps.m_title);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds one quad per clip area, stored as two opposite corners. X areas span the full
        /// height of the inner layout area and Y areas its full width. Returns null when the clip
        /// list or an assigned axis is missing, or the list is empty. If every area lies out of
        /// range, the quad list is empty.
        /// </summary>
        RenderPrimitive CreateClipPolygon(SeriesBaseXY baseXY, double minimum, double maximum, float graphTop, float graphBottom)
        {
            baseXY.RefreshClipAreas();
            if (baseXY.m_clipAreaList == null || baseXY.m_assignedAxisX == null || baseXY.m_assignedAxisY == null)
            {
                return null;
            }
            ClipArea[] clipAreaArray = baseXY.m_clipAreaList.ToArray();
            if (clipAreaArray == null || baseXY.m_assignedAxisX == null || baseXY.m_assignedAxisY == null)
            {
                return null;
            }
            int size = clipAreaArray.Length;
            if (size == 0)
            {
                return null;
            }
            // X areas are tested against the minimum and maximum passed in. Y areas are tested
            // against the assigned Y axis's own range.
            double min = baseXY.m_assignedAxisY.m_dMinimum;
            double max = baseXY.m_assignedAxisY.m_dMaximum;

            RenderPrimitive clipper = new RenderPrimitive(RenderPrimitive.PrimitiveKind.Quads);
            double[] xValues = new double[size * 2];
            double[] yValues = new double[size * 2];
            // yIndex counts the values written to xValues, and xIndex counts those in yValues.
            int yIndex = 0;
            int xIndex = 0;
            double lowerValue;
            double higherValue;

            // Each edge sits one pixel beyond the inner layout area, so a clip band reaches fully
            // across the plot edge.
            float top = m_viewXY.m_rdInnerLayoutArea.Top - 1;
            float bottom = m_viewXY.m_rdInnerLayoutArea.Bottom + 1;
            float left = m_viewXY.m_rdInnerLayoutArea.Left - 1;
            float right = m_viewXY.m_rdInnerLayoutArea.Right + 1;
            ClipDirection direction;
            float[] xList = null;
            float[] yList = null;
            PointFloat[] segmentBackBrushPoints;
            int backPointsInx;

            for (int i = 0; i < size; i++)
            {
                lowerValue = clipAreaArray[i].m_Begin;
                higherValue = clipAreaArray[i].m_End;
                direction = clipAreaArray[i].m_ClipDirection;
                if (direction == ClipDirection.X)
                {
                    // Only areas wholly below or wholly above the range are skipped. An area that
                    // partly overlaps is kept at full extent. With a range of 0 to 10, an area
                    // from 12 to 15 is dropped and one from 8 to 15 is kept.
                    if (lowerValue < minimum && higherValue < minimum ||
                      lowerValue > maximum && higherValue > maximum)
                    {
                        continue;
                    }
                    xValues[yIndex++] = lowerValue;
                    xValues[yIndex++] = higherValue;
                }
                else if (direction == ClipDirection.Y)
                {
                    if ((lowerValue < min && higherValue < min) ||
                      (lowerValue > max && higherValue > max))
                    {
                        continue;
                    }
                    yValues[xIndex++] = lowerValue;
                    yValues[xIndex++] = higherValue;
                }
            }
            // Each kept area adds two values and two corner points, so both counters are even and
            // this length equals their sum. X areas fill the front of the array and Y areas the
            // rest.
            segmentBackBrushPoints = new PointFloat[(yIndex + xIndex) / 2 * 2];
            backPointsInx = 0;
            if (yIndex > 0)
            {
                // The value array is trimmed to the kept entries, so only those are converted to
                // pixels.
                if (yIndex != (size * 2))
                {
                    Array.Resize<double>(ref xValues, yIndex);
                }
                xList = baseXY.m_assignedAxisX.ConvertManyToPixel(xValues, minimum, maximum);
                float smallX, bigX;
                for (int i = 0; i < yIndex; i += 2)
                {
                    // Begin may exceed End, or the axis may run reversed, so the two pixel values
                    // are put in order first.
                    if (xList[i] < xList[i + 1])
                    {
                        smallX = xList[i];
                        bigX = xList[i + 1];
                    }
                    else
                    {
                        smallX = xList[i + 1];
                        bigX = xList[i];
                    }
                    EnsureNonZeroSpan(ref smallX, ref bigX);
                    segmentBackBrushPoints[backPointsInx].X = smallX;
                    segmentBackBrushPoints[backPointsInx++].Y = top;
                    segmentBackBrushPoints[backPointsInx].X = bigX;
                    segmentBackBrushPoints[backPointsInx++].Y = bottom;
                  
                }
            }
            if (xIndex > 0)
            {
                if (xIndex != (size * 2))
                {
                    Array.Resize<double>(ref yValues, xIndex);
                }
                yList = baseXY.m_assignedAxisY.ConvertManyToPixel(yValues, graphTop, graphBottom, false);
                float smallY, bigY;
                for (int i = 0; i < (xIndex); i += 2)
                {
                    if (yList[i] < yList[i + 1])
                    {
                        smallY = yList[i];
                        bigY = yList[i + 1];
                    }
                    else
                    {
                        smallY = yList[i + 1];
                        bigY = yList[i];
                    }
                    EnsureNonZeroSpan(ref smallY, ref bigY);
                    segmentBackBrushPoints[backPointsInx].X = left;
                    segmentBackBrushPoints[backPointsInx++].Y = smallY;
                    segmentBackBrushPoints[backPointsInx].X = right;
                    segmentBackBrushPoints[backPointsInx++].Y = bigY;
                }
            }
            clipper.Points = new List<PointFloat>(segmentBackBrushPoints);
            clipper.SolidBrush = new SolidBrush(Color.White);

            return clipper;
        }

        /// <summary>
        /// Draws the background from the bounds computed in DrawPolygonSeries, then the text
        /// together with its shadow copies.
        /// </summary>
        void DrawPolygonSeriesTitle(RectangleRD clipRect, PolygonSeriesTitleInstance instance)
        {
            // A capacity of 9 covers the eight high-contrast copies plus the title itself.
            List<PolygonSeriesTitleInstance> titleInstances = new List<PolygonSeriesTitleInstance>(9);
            PolygonSeries series = instance.m_owner as PolygonSeries;
            PointFloat location = instance.m_location;
            PolygonSeriesTitle title = series.m_title;
            TextAlignOption verticalAlign = instance.m_verticalAlign;
            TextAlignOption horizontalAlign = instance.m_horizontalAlign;
            RectangleRD bounds = title.m_boundsRect;
            float x = location.X;
            float y = location.Y;
            XFont font = title.m_scaledFont;
            DrawTitleBackground(bounds, new PointFloat(0.5f, 0.5f), title.m_fill, false, clipRect, title.m_dAngle, RenderUtils.ToBorderType(title.m_border.m_style), (float)title.m_border.m_dWidth, title.m_border.m_outerColor, title.m_border.m_innerColor);
            if (title.m_shadow.m_style == TextShadowStyle.DropShadow)
            {
                PointFloat shadowLocation = new PointFloat(x + title.m_shadow.m_offset.m_iX, y + title.m_shadow.m_offset.m_iY);
                if (title.m_bClampToGraph)
                {
                    shadowLocation = new PointFloat(location.X + title.m_shadow.m_offset.m_iX, location.Y + title.m_shadow.m_offset.m_iY);
                }
                RectangleRD measured = RectangleRD.Empty;
                PolygonSeriesTitleInstance shadow = new PolygonSeriesTitleInstance(series, title, title.m_strTitleText, shadowLocation, font, title.m_color, horizontalAlign, verticalAlign, title.m_dAngle, ref measured, false);
                shadow.m_widthInData = lmtgt.Invoke(title.m_strTitleText, font);
                titleInstances.Add(shadow);
            }
            else if (title.m_shadow.m_style == TextShadowStyle.HighContrast)
            {
                RectangleRD measured = default(RectangleRD);
                if (title.m_bClampToGraph)
                {
                    x = location.X;
                    y = location.Y;
                }
                // Eight copies, one pixel away in every direction and in the contrast colour,
                // outline the text.
                int[] offsetsX = new int[] { 1, 1, 1, 0, -1, -1, -1, 0 };
                int[] offsetsY = new int[] { -1, 0, 1, 1, 1, 0, -1, -1 };
                for (int i = 0; i < 8; i++)
                {
                    PointFloat shadowLocation = new PointFloat(x + offsetsX[i], y + offsetsY[i]);
                    PolygonSeriesTitleInstance shadow = new PolygonSeriesTitleInstance(series, title, title.m_strTitleText, shadowLocation, font, title.m_shadow.m_contrastColor, horizontalAlign, verticalAlign, title.m_dAngle, ref measured, false);
                    shadow.m_widthInData = lmtgt.Invoke(title.m_strTitleText, font);
                    titleInstances.Add(shadow);
                }
            }
            // The title goes in after its shadows, so when drawn in list order it lies over them.
            titleInstances.Add(instance);
            lmtlq.DrawTitles(titleInstances);
            // Clearing the measured size makes the next DrawPolygonSeries measure the text again.
            title.m_measuredRect = RectangleRD.Empty;
        }

        /// <summary>
        /// Draws the line collections on the given X axis whose behind flag matches drawBehindAxis.
        /// renderPass 0 uses the internal primitive and renderPass 1 the external one.
        /// </summary>
        void DrawLineCollections(ElvaRo.WinForms.Charting.Axes.AxisX axis, double minValue, double maxValue, int renderPass, RectangleRD axisRD, bool drawBehindAxis, bool considerZPosition)
        {
            if ((m_viewXY.m_listLineCollections != null ? m_viewXY.m_listLineCollections.Count : 0) < 1)
            {
                return;
            }
            bool yAxisStencilSet = false;
            RectangleRD axisRect = new RectangleRD(axisRD.Location, axisRD.Size);
            YAxesLayout layout = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null)
            {
                layout = m_viewXY.m_axisLayout.m_YAxesLayout;
            }

            // As for polygon series, the scissor is set before the stencil step for every renderer
            // except OpenGL_3_0.
            bool useStencil = !(m_dcGDI.m_eRenderer == Renderer.OpenGL_3_0);
            lmtlq.SetScissorRectangle(lmtlu);
            foreach (LineCollection lc in m_viewXY.m_bApplyZIndex ? m_viewXY.m_listLineCollections.OrderBy(line => line.m_iZPosition).ToList() : m_viewXY.m_listLineCollections)
            {
                if (lc != null)
                {
                    lc.AssignAxes(m_viewXY);
                }
                if (lc.m_bBehind == drawBehindAxis)
                {
                    if (!m_viewXY.IsXAxisIndexValid(lc))
                    {
                        throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, MessageStrings.Get(89979), false);
                    }
                    if (!m_viewXY.IsYAxisIndexValid(lc))
                    {
                        throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, MessageStrings.Get(89790), false);
                    }

                    if (lc.m_bVisible && lc.m_iAssignXAxisIndex >= 0 && lc.m_iAssignYAxisIndex >= 0)
                    {
                        if (lc.m_assignedAxisX == null || lc.m_assignedAxisY == null)
                        {
                            lc.AssignAxes(m_viewXY);
                        }
                        if (lc.m_assignedAxisX == axis && yAxisStencilSet == false)
                        {
                            AxisY ay = lc.m_assignedAxisY;
                            if (ay != null)
                            {
                                axisRect = axisRD;
                                ay.GetGraphSegmentTopAndHeight(out float top, out float height);
                                if (lc.m_bLimitYToStackSegment)
                                {
                                    if (layout == YAxesLayout.Stacked || layout == YAxesLayout.Segmented)
                                    {
                                        axisRect = new RectangleRD(axisRect.Left, top, axisRect.Width, height);
                                        axisRect.Intersect(axisRD);
                                    }
                                }
                                if (lc.IsHighlighted() && lc.m_mouseHighlight == Highlight.Blink)
                                {
                                    lc.UpdateBlinking(renderPass, false);
                                    lmtcq++;
                                }
                                // Any renderPass other than 0 or 1 updates nothing, and plot stays
                                // null, so nothing is drawn.
                                if (renderPass == 0)
                                {
                                    lc.UpdatePrimitives(minValue, maxValue, 0);
                                }
                                else if (renderPass == 1)
                                {
                                    lc.UpdatePrimitives(minValue, maxValue, 1);
                                }
                                // Set when the visible data lies wholly outside the X range or the
                                // Y axis range; the collection is then skipped. Without valid
                                // statistics, it is always drawn.
                                bool seriesSegmentBelowYLimit = false;
                                if (lc.m_stat.StatDataValid)
                                {
                                    if (lc.m_stat.VisibleXMax < minValue || lc.m_stat.VisibleXMin > maxValue ||
                                        lc.m_stat.VisibleYMax < ay.m_dMinimum || lc.m_stat.VisibleYMin > ay.m_dMaximum)
                                    {
                                        seriesSegmentBelowYLimit = true;
                                    }
                                }
                                if (seriesSegmentBelowYLimit == false)
                                {
                                    RenderPrimitive plot = null;
                                    if (renderPass == 0 && lc.m_primitiveInternal != null)
                                    {
                                        plot = lc.m_primitiveInternal;
                                    }
                                    else if (renderPass == 1 && lc.m_primitiveExternal != null)
                                    {
                                        plot = lc.m_primitiveExternal;
                                    }
                                    if (plot != null)
                                    {
                                        if (useStencil)
                                        {
                                            lmtlq.SetScissorRectangle(axisRect);
                                        }
                                        if (lc.m_aClipAreas != null)
                                        {
                                            ElvaRo.WinForms.Charting.Axes.AxisY y = lc.m_assignedAxisY;
                                            y.GetGraphSegmentTopAndHeight(out top, out height);
                                            RenderPrimitive polygon = CreateClipPolygon(lc, minValue, maxValue, top, height);
                                            lmtlq.CutStencil(polygon);
                                            lmtlq.EnableStencilTest();
                                        }
                                        if (!useStencil)
                                        {
                                            lmtlq.SetScissorRectangle(axisRect);
                                        }
                                        lmtlq.DrawPrimitive(plot, true);
                                        // The stencil test is turned off after each clipped
                                        // collection, so later primitives are not masked.
                                        if (lc.m_aClipAreas != null)
                                        {
                                            lmtlq.DisableStencilTest();
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Places a Y axis title, adds its shadow instances and then the title to
        /// polygonSerieTitles, and returns the title instance.
        /// </summary>
        PolygonSeriesTitleInstance CreateAxisYTitleInstance(AxisY axisY, ElvaRo.WinForms.Charting.Titles.AxisYTitle title, int axisIndex, float axisGraphTop, float axisGraphBottom, ref List<PolygonSeriesTitleInstance> polygonSerieTitles)
        {
            float verticalOffset;
            int horizontalOffset;
            Alignment va;
            // Top anchors at the segment top with Far alignment, and Bottom at the segment bottom
            // with Near. Any other value places the title at m_dAlignToValue converted to pixels.
            if (title.m_enumVertAlign == YAxisTitleAlignmentVertical.Top)
            {
                verticalOffset = axisGraphTop;
                va = Alignment.Far;
            }
            else if (title.m_enumVertAlign == YAxisTitleAlignmentVertical.Center)
            {
                verticalOffset = (axisGraphTop + axisGraphBottom) / 2;
                va = Alignment.Center;
            }
            else if (title.m_enumVertAlign == YAxisTitleAlignmentVertical.Bottom)
            {
                verticalOffset = axisGraphBottom;
                va = Alignment.Near;
            }
            else
            {
                verticalOffset = axisY.ConvertToPixel(title.m_dAlignToValue);
                va = Alignment.Center;
            }
            Alignment ha;
            if (title.m_enumHorizAlign == YAxisTitleAlignmentHorizontal.Left)
            {
                // axisIndex is used as the X coordinate. With axisIndex 80 and a distance of 10,
                // Left gives 70 and Right gives 90.
                horizontalOffset = axisIndex - title.m_iDistanceFromAxis;
                ha = Alignment.Near;
            }
            else if (title.m_enumHorizAlign == YAxisTitleAlignmentHorizontal.Center)
            {
                horizontalOffset = axisIndex;
                ha = Alignment.Center;
            }
            else
            {
                horizontalOffset = axisIndex + title.m_iDistanceFromAxis;
                ha = Alignment.Far;
            }
            // Y is rounded to the nearest whole pixel, so 99.6 becomes 100.
            PointFloat offsetPoint = new PointFloat(horizontalOffset, (int)(verticalOffset + 0.5f));

            // The text is measured right before clamping. Without clamping, the stored measured
            // size is passed on as it is.
            if (title.m_bClampToGraph)
            { 
                title.m_measuredRect = lmtgt.Invoke(title.m_strTitleText, title.m_font); 
                offsetPoint = GetLimitedTitlePosition(title, ref va, ref ha);
            }

            PolygonSeriesTitleInstance instance = new PolygonSeriesTitleInstance(axisY, title, title.m_strTitleText, offsetPoint, title.m_font, title.m_color, (TextAlignOption)ha, (TextAlignOption)va, title.m_dAngle, ref title.m_measuredRect, false);
            instance.m_widthInData = lmtgt.Invoke(title.m_strTitleText, title.m_font); 
            // Shadow instances go into the list ahead of the title.
            polygonSerieTitles.AddRange(title.m_shadow.GetPolygonTitleInstance(instance));
            polygonSerieTitles.Add(instance);
            return instance;
        }
    }
}
