/*
 * Renders the map of the XY view, either through a cached render target the size of the client
 * area or straight onto the current surface. When the map asks for it, intensity series are drawn
 * between the map layers. DrawMapGeometry and DrawMapGeometryWithIntensitySeries are the entry
 * points: each checks the view, render device, axes and map, sets face culling from the axis
 * reversal, and hands off to DrawMapAsCached or DrawMapAsNonOptimized. Those in turn call
 * DrawMapBackground, DrawMapToCurrentSurface and DrawHighlightedMapItem. A missing prerequisite
 * sets m_bMapDataDirty, which DrawMapBackground reads to rebuild its background textures, and the
 * cached surface is kept in map.m_surfaceGeometry between calls.
 */
namespace ElvaRo.WPF.BindableCharting
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;

    using ElvaRo.Common;
    using ElvaRo.RenderingEngine;
    using ElvaRo.RenderingDefinitions;
    using ElvaRo.WPF.BindableCharting.Axes;
    using ElvaRo.WPF.BindableCharting.Maps;
    using ElvaRo.WPF.BindableCharting.Views;

    using ElvaRo.Common.InternalExtensions;

    using Line = ElvaRo.WPF.BindableCharting.Maps.Line;
    using Region = ElvaRo.WPF.BindableCharting.Maps.Region;

    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, System.IDisposable
    {
        /// <summary>
        /// Returns true when the polyline that starts at p1 and continues through aBorder[1..] has
        /// a vertex inside the rectangle or a segment crossing one of its four edges. Y grows
        /// upward here: the rectangle spans fBottom to fTop. aBorder[0] is never read; p1 serves as
        /// the first vertex and is moved to each p2 as the walk goes on.
        /// </summary>
        private static bool CheckPolylineInclusion(PointFloat[] aBorder, PointFloat p1, float fLeft, float fTop, float fRight, float fBottom)
        {
            bool intersection = false;
            PointFloat pTopLeft = new PointFloat(fLeft, fTop);
            PointFloat pTopRight = new PointFloat(fRight, fTop);
            PointFloat pBottomLeft = new PointFloat(fLeft, fBottom);
            PointFloat pBottomRight = new PointFloat(fRight, fBottom);
            PointFloat res = new PointFloat();

            // The loop stops at the first vertex inside the rectangle or the first edge crossing;
            // with fewer than two elements in aBorder it runs zero times and false is returned.
            for (int j = 1; j < aBorder.Length && !intersection; j++)
            {
                PointFloat p2 = aBorder[j];

                // non clipped point in the rectangle
                if (fLeft <= p2.X && p2.X <= fRight
                    && fBottom <= p2.Y && p2.Y <= fTop)
                {
                    return true;
                }

                // Quick rejection: when both ends lie on the outer side of the same edge line, the
                // segment can't cross the rectangle, so the four intersection tests are skipped.
                // Example with left 0 and right 10: p1.X = -3 and p2.X = -1 are both <= 0, so the
                // segment is skipped.
                if (p1.X <= fLeft && p2.X <= fLeft
                    || fRight <= p1.X && fRight <= p2.X
                    || p1.Y <= fBottom && p2.Y <= fBottom
                    || fTop <= p1.Y && fTop <= p2.Y)
                {
                    p1 = p2;
                    continue;
                }

                // The edges are tested in turn (top, right, bottom, left); only the returned flag
                // is used, not the point written to res.
                intersection = MathRoutines.CalcTwoLinesIntersection(p1, p2, pTopLeft, pTopRight, out res);

                if (intersection)
                {
                    break;
                }

                intersection = MathRoutines.CalcTwoLinesIntersection(p1, p2, pTopRight, pBottomRight, out res);

                if (intersection)
                {
                    break;
                }

                intersection = MathRoutines.CalcTwoLinesIntersection(p1, p2, pBottomLeft, pBottomRight, out res);

                if (intersection)
                {
                    break;
                }

                intersection = MathRoutines.CalcTwoLinesIntersection(p1, p2, pTopLeft, pBottomLeft, out res);

                if (intersection)
                {
                    break;
                }

                p1 = p2;
            }

            // False when no vertex after p1 fell inside and no tested segment crossed an edge.
            return intersection;
        }

        /// <summary>
        /// Builds a separate LineStyle with the color, anti-aliasing, joint mitering, pattern,
        /// width and pattern scale copied from the given style, so changes to the copy leave the
        /// source untouched. A null argument throws on the first field read.
        /// </summary>
        private LineStyle CopyLineStyle(LineStyle lineStyle)
        {
            return new LineStyle(null)
                {
                    m_color = lineStyle.m_color,
                    m_enumAntiAliasing = lineStyle.m_enumAntiAliasing,
                    m_enumJointMitering = lineStyle.m_enumJointMitering,
                    m_enumPattern = lineStyle.m_enumPattern,
                    m_dWidth = lineStyle.m_dWidth,
                    m_iPatternScale = lineStyle.m_iPatternScale
                };
        }

        /// <summary>
        /// Draws the whole map for frames that have no intensity series between layers. Each failed
        /// precondition sets m_bMapDataDirty and returns, except MapType.Off, which returns without
        /// marking anything. CombinedLayers goes through the cached render target; every other
        /// optimization redraws all layers directly.
        /// </summary>
        private void DrawMapGeometry()
        {
            if (m_viewXY == null)
            {
                m_bMapDataDirty = true;
                return;
            }

            if (m_rd == null
                || !m_rd.IsValidDevice())
            {
                m_bMapDataDirty = true;
                return;
            }

            if (m_viewXY.m_listXAxes == null)
            {
                m_bMapDataDirty = true;
                return;
            }

            if (m_viewXY.m_listYAxes == null)
            {
                m_bMapDataDirty = true;
                return;
            }

            Map map = m_viewXY.m_map;

            if (map == null)
            {
                m_bMapDataDirty = true;
                return;
            }

            if (map.m_mapType == Map.MapType.Off)
            {
                return;
            }

            // A missing layer array triggers RefreshMap once; the second check below stops drawing
            // if the array is still null afterwards.
            if (map.m_aLayers == null)
            {
                m_bMapDataDirty = true;
                RefreshMap();
            }

            if (map.m_aLayers == null)
            {
                m_bMapDataDirty = true;
                return;
            }

            if (map.m_xAxis == null)
            {
                m_bMapDataDirty = true;
                return;
            }

            if (map.m_yAxis == null)
            {
                m_bMapDataDirty = true;
                return;
            }

            // Culling is switched off when exactly one axis is reversed, as in the intensity path.
            if (map.m_yAxis.m_bReversed ^ map.m_xAxis.m_bReversed)
            {
                // Mirroring geometry along one axis flips the triangle winding, so
                // counterclockwise culling would drop the visible faces; two reversed axes cancel
                // out and keep normal culling.
                m_rd.SetRenderState(RenderState.CullMode, Cull.None);
            }
            else
            {
                m_rd.SetRenderState(RenderState.CullMode, Cull.Counterclockwise);
            }

            // The cached path clips to the outer graph rectangle, the direct path to the inner
            // one.
            if (map.m_drawOptimization == Map.RenderingOptimization.CombinedLayers)
            {
                m_rd.SetClipRect(m_viewXY.m_drawRoundGraphRect);
                DrawMapAsCached(map, 0, map.m_aLayers.Length - 1);
            }
            else
            {
                m_rd.SetClipRect(m_viewXY.m_drawRoundGraphRectInside);
                DrawMapAsNonOptimized(map);
            }

            // Culling is reset so later drawing in the frame sees the default mode, whichever
            // branch ran.
            m_rd.SetRenderState(RenderState.CullMode, Cull.Counterclockwise);
        }

        /// <summary>
        /// Draws the map in two passes with the intensity series between them. Layers at order
        /// positions below m_iRenderIntensitySeriesBeforeLayerIndex go into the cached surface
        /// first, then every X axis draws its intensity series, then the remaining positions and
        /// the highlight are drawn directly. Example with 6 layers and index 3: positions 0 to 2
        /// are cached, the series are drawn, then positions 3 to 5 follow. With index -1 the cached
        /// pass draws no layers, and Math.Max below starts the second pass at position 0, so all
        /// layers end up above the series.
        /// </summary>
        private void DrawMapGeometryWithIntensitySeries(bool hasOverlappingScaleBreak)
        {
            if (m_viewXY == null)
            {
                m_bMapDataDirty = true;
                return;
            }

            if (m_rd == null
                || !m_rd.IsValidDevice())
            {
                m_bMapDataDirty = true;
                return;
            }

            if (m_viewXY.m_listXAxes == null)
            {
                m_bMapDataDirty = true;
                return;
            }

            if (m_viewXY.m_listYAxes == null)
            {
                m_bMapDataDirty = true;
                return;
            }

            Map map = m_viewXY.m_map;

            if (map == null)
            {
                m_bMapDataDirty = true;
                return;
            }

            if (map.m_mapType == Map.MapType.Off)
            {
                return;
            }

            if (map.m_aLayers == null)
            {
                m_bMapDataDirty = true;
                RefreshMap();
            }

            if (map.m_aLayers == null)
            {
                m_bMapDataDirty = true;
                return;
            }

            if (map.m_xAxis == null)
            {
                m_bMapDataDirty = true;
                return;
            }

            if (map.m_yAxis == null)
            {
                m_bMapDataDirty = true;
                return;
            }

            int intensitySeriesBeforeLayer = map.m_iRenderIntensitySeriesBeforeLayerIndex;
            bool drawMap = map.m_mapType != Map.MapType.Off && map.m_aLayers != null;

            if (drawMap)
            {
                m_rd.SetClipRect(m_viewXY.m_drawRoundGraphRectInside);

                if (map.m_yAxis.m_bReversed ^ map.m_xAxis.m_bReversed)
                {
                    m_rd.SetRenderState(RenderState.CullMode, Cull.None);
                }
                else
                {
                    m_rd.SetRenderState(RenderState.CullMode, Cull.Counterclockwise);
                }

                DrawMapAsCached(map, 0, intensitySeriesBeforeLayer - 1);

                m_rd.SetRenderState(RenderState.CullMode, Cull.Counterclockwise);
            }

            if (m_viewXY.m_listXAxes != null)
            {
                foreach (AxisX axisX in m_viewXY.m_listXAxes ?? EmptyList<AxisX>.Value)
                {
                    // A sweeping axis is drawn as one page while the scroll position stays left of
                    // the gap, and as two pages once the scroll position enters the gap.
                    if (axisX.m_enumScrollMode == XAxisScrollMode.Sweeping)
                    {
                        int iSweepPages = 1;

                        // dGap is the sweeping gap in axis units. Example: minimum 0, maximum 100
                        // and a 10 percent gap give dRange 100 and dGap 10, so a scroll position
                        // of 95 exceeds 90 and selects two pages.
                        double dRange = axisX.m_dMaximum - axisX.m_dMinimum;
                        double dGap = axisX.m_dSweepingGapPercents * dRange / 100.0;
                        if (axisX.m_dScrollPos > axisX.m_dMaximum - dGap)
                        {
                            iSweepPages = 2;
                        }

                        if (iSweepPages == 1)
                        {
                            //Draw one time only
                            axisX.m_rectClipSweepPage0 = m_viewXY.m_drawRoundGraphRectInside;
                            m_rd.SetClipRect(axisX.m_rectClipSweepPage0);

                            DrawIntensitySeries(axisX, axisX.m_dMinimum, axisX.m_dMaximum, 0, axisX.m_dMinimum, iSweepPages, hasOverlappingScaleBreak);

                            m_rd.SetClipRect(RectangleRD.Empty);
                        }
                        else
                        {
                            //Draw twice: here 0 is the left page
                            double dScrollPosLeft = axisX.m_dScrollPos - dRange + dGap;
                            // The left page starts at the value one range minus the gap behind the
                            // scroll position (95 - 100 + 10 = 5 in the example above) and runs to
                            // the right margin. It draws with the unshifted axis range and passes
                            // dScrollPosLeft where the one-page case passes the axis minimum.
                            axisX.m_rectClipSweepPage0.X = MathRoutines.RoundToInt(axisX.ValueToCoordNonDPI(dScrollPosLeft, false, null));
                            axisX.m_rectClipSweepPage0.Y = m_viewXY.m_drawRoundGraphRectInside.Y;
                            axisX.m_rectClipSweepPage0.Height = m_viewXY.m_drawRoundGraphRectInside.Height;
                            axisX.m_rectClipSweepPage0.Width = m_iClientSizeW - m_viewXY.m_iMarginRight - axisX.m_rectClipSweepPage0.X;

                            if (axisX.m_rectClipSweepPage0.Width > 0)
                            {
                                m_rd.SetClipRect(axisX.m_rectClipSweepPage0);

                                DrawIntensitySeries(axisX, axisX.m_dMinimum, axisX.m_dMaximum, 0, dScrollPosLeft, iSweepPages, hasOverlappingScaleBreak);

                                // The clip is already applied, so these edits only widen the
                                // rectangle stored on the axis to the full client height and to
                                // the client's right edge.
                                axisX.m_rectClipSweepPage0.Y = 0;
                                axisX.m_rectClipSweepPage0.Height = m_iClientSizeH;
                                axisX.m_rectClipSweepPage0.Width = m_iClientSizeW - axisX.m_rectClipSweepPage0.X;

                                m_rd.SetClipRect(RectangleRD.Empty);
                            }

                            //Draw twice: here 1 is the right page
                            RectangleRD rectangleRD = m_viewXY.m_drawRoundGraphRectInside;
                            // The right page starts at the inner left edge of the graph with the
                            // inner height; its width comes from the pixel coordinate of the
                            // scroll position one range back.
                            axisX.m_rectClipSweepPage1.X = rectangleRD.X;
                            axisX.m_rectClipSweepPage1.Y = rectangleRD.Y;
                            axisX.m_rectClipSweepPage1.Height = rectangleRD.Height;

                            int tempScrollLeft = MathRoutines.RoundToInt(axisX.ValueToCoordNonDPI(axisX.m_dScrollPos - dRange, false, null));
                            // Gap width in pixels is the graph width between the margins times the
                            // gap percentage. Example: client width 1000, margins 50 and 50 and a
                            // 10 percent gap give 900 * 10 / 100 = 90.
                            int tempGapWidth = MathRoutines.RoundToInt(((m_iClientSizeW - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight) * axisX.m_dSweepingGapPercents) / 100);
                            // If the gap beyond that coordinate would run past the right margin,
                            // the page start moves right by the overflow.
                            if (tempScrollLeft + tempGapWidth > (m_iClientSizeW - m_viewXY.m_iMarginRight))
                            {
                                axisX.m_rectClipSweepPage1.X = axisX.m_rectClipSweepPage1.X + (tempScrollLeft + tempGapWidth - (m_iClientSizeW - m_viewXY.m_iMarginRight));
                            }

                            // A zero or negative width means the right page has nothing visible,
                            // so its drawing is skipped.
                            axisX.m_rectClipSweepPage1.Width = tempScrollLeft - axisX.m_rectClipSweepPage1.X;

                            if (axisX.m_rectClipSweepPage1.Width > 0)
                            {
                                m_rd.SetClipRect(axisX.m_rectClipSweepPage1);

                                // Page 1 draws with the axis range shifted up by one dRange and
                                // page index 1.
                                DrawIntensitySeries(axisX, axisX.m_dMinimum + dRange, axisX.m_dMaximum + dRange, 1, axisX.m_dMinimum + dRange, iSweepPages, hasOverlappingScaleBreak);

                                axisX.m_rectClipSweepPage1.Height = m_iClientSizeH;

                                m_rd.SetClipRect(RectangleRD.Empty);
                            }
                        }
                    }
                    else
                    {
                        // A non-sweeping axis draws once, as a single page over the inner graph
                        // rectangle.
                        axisX.m_rectClipSweepPage0 = m_viewXY.m_drawRoundGraphRectInside;
                        m_rd.SetClipRect(axisX.m_rectClipSweepPage0);

                        DrawIntensitySeries(axisX, axisX.m_dMinimum, axisX.m_dMaximum, 0, axisX.m_dMinimum, 1, hasOverlappingScaleBreak);

                        m_rd.SetClipRect(RectangleRD.Empty);
                    }
                }
            }

            if (drawMap)
            {
                // This second map pass draws on top of the intensity series.
                m_rd.SetClipRect(m_viewXY.m_drawRoundGraphRectInside);

                if (map.m_yAxis.m_bReversed ^ map.m_xAxis.m_bReversed)
                {
                    m_rd.SetRenderState(RenderState.CullMode, Cull.None);
                }
                else
                {
                    m_rd.SetRenderState(RenderState.CullMode, Cull.Counterclockwise);
                }

                // Math.Max clamps a negative before-index to 0, so the upper pass never starts at
                // a negative position.
                DrawMapToCurrentSurface(map, Math.Max(0, intensitySeriesBeforeLayer), map.m_aLayers.Length - 1);
                DrawHighlightedMapItem(map);
            }
        }

        /// <summary>
        /// Draws the background, every layer in priority order and the highlight onto the current
        /// surface, with no cached texture. It reads map.m_aLayers without a null check and relies
        /// on DrawMapGeometry having checked it.
        /// </summary>
        private void DrawMapAsNonOptimized(Map map)
        {
            if (m_viewXY == null)
            {
                return;
            }

            if (m_rd == null
                || !m_rd.IsValidDevice())
            {
                return;
            }

            if (map == null)
            {
                return;
            }

            DrawMapBackground(map);
            DrawMapToCurrentSurface(map, 0, map.m_aLayers.Length - 1);
            DrawHighlightedMapItem(map);
        }

        /// <summary>
        /// Draws order positions startLayer to endLayer through a render target the size of the
        /// client area, kept in map.m_surfaceGeometry. A non-negative handle means the texture
        /// already exists and is only drawn into the inner graph rectangle; otherwise the texture
        /// is created and filled first. The highlight is drawn over the result, so it is never
        /// stored in the cached texture.
        /// </summary>
        private void DrawMapAsCached(Map map, int startLayer, int endLayer)
        {
            if (map == null)
            {
                return;
            }

            // A zero-width or zero-height client would give an empty render target, so nothing is
            // drawn.
            if (m_iClientSizeW == 0
                || m_iClientSizeH == 0)
            {
                return;
            }

            var destinationRect = new RectangleRD(m_viewXY.m_drawRoundGraphRectInside.Location, m_viewXY.m_drawRoundGraphRectInside.Size);

            // If drawing the texture fails, the handle is disposed instead of drawing the
            // highlight.
            if (0 <= map.m_surfaceGeometry)
            {
                if (m_rd.DrawMapTexture(map.m_surfaceGeometry, 0, 0, m_iClientSizeW, m_iClientSizeH, ref destinationRect))
                {
                    DrawHighlightedMapItem(map);
                }
                else
                {
                    this.DisposeTexture(ref map.m_surfaceGeometry);
                }
            }
            else
            {
                map.m_surfaceGeometry = m_rd.CreateNewRenderTarget(m_iClientSizeW, m_iClientSizeH);
                // The current render target is saved so drawing can return to it once the map is
                // rendered into the new one.
                int iOldRenderTarget = m_rd.GetRenderTarget();
                m_rd.SetRenderTarget(0, ref map.m_surfaceGeometry, false);

                // Cleared to transparent so areas left unpainted don't hide what lies under the
                // texture when it is drawn.
                m_rd.Clear(ColorRD.Transparent, 0.0f, 0);

                // m_drawRoundGraphRect is shifted up and left by one pixel only for
                // DrawGraphBackground and restored right after, so the clip set below and later
                // drawing use the unshifted rectangle.
                RectangleRD rectTemp = new RectangleRD(m_viewXY.m_drawRoundGraphRect.Location, m_viewXY.m_drawRoundGraphRect.Size);

                m_viewXY.m_drawRoundGraphRect = new RectangleRD(m_viewXY.m_drawRoundGraphRect.X - 1,
                    m_viewXY.m_drawRoundGraphRect.Y - 1,
                    m_viewXY.m_drawRoundGraphRect.Width,
                    m_viewXY.m_drawRoundGraphRect.Height);

                DrawGraphBackground();

                m_viewXY.m_drawRoundGraphRect = rectTemp;

                // The map background is painted into the texture after the graph background and
                // before the layers.
                DrawMapBackground(map);

                m_rd.SetClipRect(m_viewXY.m_drawRoundGraphRect);

                DrawMapToCurrentSurface(map, startLayer, endLayer);

                // Map points go into the cache only in CombinedLayers mode with no intensity split
                // (index -1).
                if (map.m_drawOptimization == Map.RenderingOptimization.CombinedLayers && (map.m_iRenderIntensitySeriesBeforeLayerIndex == -1))
                {
                    DrawMapPointsToCurrentSurface(map);
                }

                // Anti-aliasing is turned off before leaving the offscreen target, and the saved
                // handle is cleared after switching back to it.
                m_rd.EnableAntiAlias(false);

                m_rd.SetRenderTarget(0, ref iOldRenderTarget, true);
                iOldRenderTarget = -1;

                if (m_rd.DrawMapTexture(map.m_surfaceGeometry, 0, 0, m_iClientSizeW, m_iClientSizeH, ref destinationRect))
                {
                    DrawHighlightedMapItem(map);
                }
                else
                {
                    this.DisposeTexture(ref map.m_surfaceGeometry);
                }
            }
        }

        /// <summary>
        /// Draws the item under the mouse over the map that is already drawn. Regions are redrawn
        /// through DrawRegion with a fill color chosen by the highlight mode; lines are redrawn
        /// with their vertex colors swapped for the color of m_fillBlinkOnMap. Blink mode
        /// increments m_iActiveEffectCount on each call while the item is highlighted.
        /// </summary>
        private void DrawHighlightedMapItem(Map map)
        {
            if (map.m_mouseOverMapItem != null)
            {
                m_rd.SetClipRect(m_viewXY.m_drawRoundGraphRectInside);

                if (map.m_mouseOverMapItem is Region)
                {
                    // Blink uses the chart's blink color and Simple the map's highlight color; any
                    // other mode leaves the color of m_fillBlinkOnMap as it was.
                    if (map.m_mouseOverHighLight == Highlight.Blink)
                    {
                        m_fillBlinkOnMap.m_color = m_colorFillBlinkOnMap;
                        m_iActiveEffectCount++;
                    }
                    else if (map.m_mouseOverHighLight == Highlight.Simple)
                    {
                        m_fillBlinkOnMap.m_color = map.m_colorSimpleHighlight;
                    }

                    DrawRegion(map, map.m_mouseOverLayer, false, map.m_bLayerLineVisible, true, map.m_mouseOverMapItem as Region);
                }
                else if (map.m_mouseOverMapItem is Line)
                {
                    if (map.m_mouseOverHighLight == Highlight.Blink)
                    {
                        m_iActiveEffectCount++;
                    }
                    Line highLightedLine = map.m_mouseOverMapItem as Line;

                    // Lines take the current color of m_fillBlinkOnMap as ARGB, whatever it was
                    // last set to.
                    int iNewColor = m_fillBlinkOnMap.m_color.ToArgb();
                    int iDdCount = highLightedLine.m_ddDrawData.Length;
                    for (int i = 0; i < iDdCount; i++)
                    {
                        // The vertex colors of the shared draw data change only for this draw and
                        // are restored from the returned previous color, so the normal map pass
                        // keeps its own colors.
                        int tempOldColor = m_rd.ChangeVerticeColors2D(highLightedLine.m_ddDrawData[i], iNewColor);
                        m_rd.DrawWithDrawData(highLightedLine.m_ddDrawData[i]);
                        m_rd.ChangeVerticeColors2D(highLightedLine.m_ddDrawData[i], tempOldColor);
                    }
                }
            }
        }

        /// <summary>
        /// Draws the layers at order positions startLayer to endLayer, where the order sorts layers
        /// by m_iPriority. The lowest priority value lands at the highest positions and so draws
        /// last, on top; among equal priorities the lower array index lands higher. Example:
        /// priorities 2, 1, 2 for layers 0, 1, 2 give layerOrder 2, 0, 1, so layer 1 is drawn last.
        /// </summary>
        private void DrawMapToCurrentSurface(Map map, int startLayer, int endLayer)
        {
            if (endLayer < startLayer)
            {
                return;
            }

            if (m_viewXY == null)
            {
                return;
            }

            if (m_viewXY.m_aaDrawMapAreas == null)
            {
                return;
            }

            // Only the priorities of non-null layers seed the selection; null layers take no slot.
            int layers = map.m_aLayers.Length;
            List<int> priorities = new List<int>(layers);
            for (int i = 0; i < layers; i++)
            {
                if (map.m_aLayers[i] != null)
                {
                    priorities.Add(map.m_aLayers[i].m_iPriority);
                }
            }

            int orderIndex = layers - 1;
            // If some layers are null, fewer slots are filled; the untouched low slots up to
            // orderIndex are skipped below.
            int[] layerOrder = new int[layers];

            // Each round picks the smallest remaining priority, writes every layer with that
            // priority into layerOrder from the back, and keeps only strictly larger priorities
            // for the next round. Each non-null layer is placed exactly once, and the loop ends
            // when no priorities are left.
            while (0 < priorities.Count)
            {
                int priority = int.MaxValue;
                for (int i = 0; i < priorities.Count; i++)
                {
                    if (priorities[i] < priority)
                    {
                        priority = priorities[i];
                    }
                }

                priorities.Clear();
                for (int i = 0; i < map.m_aLayers.Length; i++)
                {
                    if (map.m_aLayers[i] != null)
                    {
                        int curPriority = map.m_aLayers[i].m_iPriority;
                        if (curPriority == priority)
                        {
                            layerOrder[orderIndex--] = i;
                        }
                        else if (priority < curPriority)
                        {
                            priorities.Add(curPriority);
                        }
                    }
                }
            }

            for (int i = startLayer; i <= endLayer; i++)
            {
                int layerIndex = layerOrder[i];

                // orderIndex < i skips positions that no layer filled. Both start and end are
                // positions in layerOrder, not array indices.
                if (orderIndex < i && map.m_aLayers[layerIndex] != null
                    && map.m_aLayers[layerIndex].m_bVisible)
                {
                    MapLayer currentLayer = map.m_aLayers[layerIndex];
                    bool bFillVisible = false;
                    bool bShowLine = false;
                    LineStyle lineStyle = null;

                    // Fill, line visibility and the shared line style come from the map's options
                    // for each layer type. River and Road layers have no fill and show lines
                    // unless their LineLayer draw style is Off.
                    switch (currentLayer.m_layerType)
                    {
                        case MapLayer.LayerType.Lake:
                            {
                                bFillVisible = map.m_lakeOptions.m_bFillVisible;
                                bShowLine = map.m_lakeOptions.m_bShowLine;
                                lineStyle = map.m_lakeOptions.m_lineStyle;
                                break;
                            }
                        case MapLayer.LayerType.Land:
                            {
                                bFillVisible = map.m_landOptions.m_bFillVisible;
                                bShowLine = map.m_landOptions.m_bShowLine;
                                lineStyle = map.m_landOptions.m_lineStyle;
                                break;
                            }
                        case MapLayer.LayerType.River:
                            {
                                bShowLine = (((currentLayer as LineLayer).m_lineDrawStyle) != Map.DrawStyle.Off);
                                lineStyle = map.m_riverOptions.m_lineStyle;
                                break;
                            }
                        case MapLayer.LayerType.Road:
                            {
                                bShowLine = (((currentLayer as LineLayer).m_lineDrawStyle) != Map.DrawStyle.Off);
                                lineStyle = map.m_roadOptions.m_lineStyle;
                                break;
                            }
                        case MapLayer.LayerType.Other:
                            {
                                bFillVisible = map.m_otherOptions.m_bFillVisible;
                                bShowLine = map.m_otherOptions.m_bShowLine;
                                lineStyle = map.m_otherOptions.m_lineStyle;
                                break;
                            }
                    }

                    // Individual draw style drops the shared style and forces lines on, so each
                    // item is drawn with its own style.
                    if (currentLayer as RegionLayer != null)
                    {
                        if ((currentLayer as RegionLayer).m_lineDrawStyle == Map.DrawStyle.Individual)
                        {
                            lineStyle = null;
                            bShowLine = true;
                        }
                    }
                    else if (currentLayer as LineLayer != null)
                    {
                        if ((currentLayer as LineLayer).m_lineDrawStyle == Map.DrawStyle.Individual)
                        {
                            lineStyle = null;
                            bShowLine = true;
                        }
                    }

                    // m_aaDrawMapAreas and m_aaLines are indexed by layer array index, not by
                    // order position. A layer whose first drawing item is a Region draws all its
                    // items as regions; otherwise its lines are drawn when shown.
                    MapItem[] aDrawingData = m_viewXY.m_aaDrawMapAreas[layerIndex];
                    if (aDrawingData != null
                        && aDrawingData.Length > 0
                        && aDrawingData[0] as Region != null)
                    {
                        int drawingCount = aDrawingData.Length;
                        for (int j = 0; j < drawingCount; j++)
                        {
                            DrawRegion(map, currentLayer, bFillVisible, bShowLine, false, aDrawingData[j] as Region);
                        }
                    }
                    else
                    {
                        if (bShowLine
                            && m_viewXY.m_aaLines != null
                            && m_viewXY.m_aaLines[layerIndex] != null)
                        {
                            Line[] aLines = m_viewXY.m_aaLines[layerIndex];
                            var lineLayer = currentLayer as LineLayer;

                            if (aLines != null)
                            {
                                // The device's anti-alias state is saved here and restored after
                                // the layer, because the shared or per-line style switches it.
                                bool bAntiAliasActiveSaved = m_rd.AntiAliasActive();

                                if (lineStyle != null)
                                {
                                    m_rd.EnableAntiAlias(lineStyle.m_enumAntiAliasing == LineAntialias.Normal);
                                }

                                int iLinesCount = aLines.Length;

                                for (int lineIndex = 0; lineIndex < iLinesCount; lineIndex++)
                                {
                                    Line line = aLines[lineIndex];
                                    if (line.m_ddDrawData != null)
                                    {
                                        // With Individual style each line sets its own style and
                                        // anti-aliasing before its draw data is drawn.
                                        if (lineLayer.m_lineDrawStyle == Map.DrawStyle.Individual)
                                        {
                                            lineStyle = line.m_lineStyle;
                                            m_rd.EnableAntiAlias(lineStyle.m_enumAntiAliasing == LineAntialias.Normal);
                                        }

                                        int iDdCount = line.m_ddDrawData.Length;
                                        for (int j = 0; j < iDdCount; j++)
                                        {
                                            m_rd.DrawWithDrawData(line.m_ddDrawData[j]);
                                        }
                                    }
                                }

                                m_rd.EnableAntiAlias(bAntiAliasActiveSaved);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Draws every visible background image between its longitude and latitude bounds, mapped
        /// to pixels through the map's X and Y axes. Textures are created on first use from
        /// m_imageData and rebuilt while m_bMapDataDirty is set. Returns at once when the axes or
        /// the background entries are missing.
        /// </summary>
        private void DrawMapBackground(Map map)
        {
            if (map == null || map.m_xAxis == null || map.m_yAxis == null || map.m_listBackground == null || map.m_listBackground.Count < 1)
            {
                return;
            }

            AxisX xAxis = map.m_xAxis;

            int itemCount = map.m_listBackground.Count;
            for (int i = 0; i < itemCount; i++)
            {
                MapBackground background = map.m_listBackground[i];
                if (background != null
                    && background.m_bVisible
                    && background.m_imageData != null)
                {
                    // A dirty map disposes the existing texture so the code below recreates it
                    // from the current image data and alpha.
                    if (m_bMapDataDirty)
                    {
                        this.DisposeTexture(ref background.m_texture);
                    }

                    if (background.m_texture < 0
                        || m_rd.IsTextureDisposed(background.m_texture))
                    {
                        background.m_texture = m_rd.CreateTexture(background.m_imageData, background.m_iImageAlpha);
                    }

                    RectangleRD rect = new RectangleRD();

                    // Longitude maps through the X axis and latitude through the Y axis.
                    float left = xAxis.ValueToCoordNonDPI(background.m_dLongitudeMin, false, null);
                    float right = xAxis.ValueToCoordNonDPI(background.m_dLongitudeMax, false, null);
                    float bottom = map.m_yAxis.ValueToCoordNonDPI(background.m_dLatitudeMin);
                    float top = map.m_yAxis.ValueToCoordNonDPI(background.m_dLatitudeMax);

                    // The swaps make left smaller than right and top smaller than bottom in
                    // pixels, whatever direction the axes run. Example: if latitude min maps to
                    // 100 and max to 400, bottom 100 is less than top 400, so they swap to top 100
                    // and bottom 400.
                    if (right < left)
                    {
                        float tempValue = left;
                        left = right;
                        right = tempValue;
                    }
                    if (bottom < top)
                    {
                        float tempValue = bottom;
                        bottom = top;
                        top = tempValue;
                    }

                    rect.Size = (new SizeFloat(right - left, bottom - top)).ToRenderingType();
                    rect.Location = (new PointFloat(left, top)).ToRenderingType();

                    // The float rectangle is truncated to whole pixels for DrawTexture.
                    RectangleRD tempRect = new RectangleRD((int)rect.Location.X, (int)rect.Location.Y, (int)rect.Width, (int)rect.Height);

                    // Linear filtering for minification and magnification is set only when chart
                    // anti-aliasing is on; otherwise the sampler state is left as it was found.
                    if (m_renderOptions.m_uiAntiAliasLevel != 0)
                    {
                        m_rd.SetSamplerState(0, SamplerState.MinFilter, TextureFilter.Linear);
                        m_rd.SetSamplerState(0, SamplerState.MagFilter, TextureFilter.Linear);
                    }

                    // Set for each drawn background, so after the loop it reflects the last one.
                    m_bContainsBitmaps = !m_rd.IsTextureDisposed(background.m_texture);

                    // The axis reversal flags are passed with the rectangle because the swaps
                    // above removed the direction from the rectangle itself.
                    m_rd.DrawTexture(background.m_texture, (int)tempRect.Left, (int)tempRect.Top,
                        (int)tempRect.Width, (int)tempRect.Height, map.m_xAxis.m_bReversed, map.m_yAxis.m_bReversed);
                }
            }
        }
    }
}
