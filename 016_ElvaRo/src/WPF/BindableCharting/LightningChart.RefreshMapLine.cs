// RefreshMapLineDrawData (LanneRen.LineCollectionsAndMap: the line layers' pass of the map draw-data rebuild, returning the layer's drawn
// lines). Names as in LightningChart.RefreshRegion.cs; the line's polylines, label points and label angles are
// Line.m_aaLinePoints/m_polylineLabelPoints/m_polylineLengths (filled by Line's reader in the same order), its cached
// draw data Line.m_ddDrawData (Map.ClearMapItem frees it), its label rectangle and re-measure flag
// Line.m_boundingRect/m_dataChanged (set again on deserialization).
using System;
using System.Collections.Generic;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.Maps;

namespace ElvaRo.WPF.BindableCharting
{
    public sealed partial class LightningChart
    {
        /// <summary>
        /// Builds label nodes and geometry for the lines of one layer and returns them, or null
        /// when the layer is a point layer, has no lines, or draws its lines Off.
        /// </summary>
        private Line[] RefreshMapLineDrawData(int layerIndex, Map map, AxisY axisY, float y0, float height, double min_longitude_abs, double max_longitude_abs, double min_latitude_abs, double max_latitude_abs, List<Line> filledLines, ref bool valid)
        {
            if (filledLines == null || filledLines.Count == 0 || map.m_aLayers[layerIndex] is PointLayer)
            {
                return null;
            }
            LineLayer layer = map.m_aLayers[layerIndex] as LineLayer;
            RegionLayer layer2 = map.m_aLayers[layerIndex] as RegionLayer;
            AxisX axisX = map.m_xAxis;
            ViewAspectRatio aspectRatio = this.m_viewXY.m_zoomPanOptions.m_aspectRatio.m_aspectRatio;
            // layer is taken as a LineLayer here even though region layers are also handled below.
            if (layer.m_lineDrawStyle == Map.DrawStyle.Off)
            {
                return null;
            }
            bool flag1 = ((this.m_viewXY.ZoomPanState == Views.View2D.ZoomPanState2D.Zooming) || (this.m_viewXY.ZoomPanState == Views.View2D.ZoomPanState2D.Panning) || (this.m_viewXY.m_bResizing) || (this.m_renderOptions.m_renderOptionsViewXY.m_bGDIRendering) || (this.m_bTriggerGDIRender) || (aspectRatio == ViewAspectRatio.AutoLatitude) || (map.m_bRefreshDrawData));
            // Ratio of axis span over pixel span; label angles stored in map degrees are skewed by
            // it so they follow the line as drawn. For example a 2:1 degree span on a 1:1 viewport
            // gives ratio 2.
            double xAxisDeltaOverThickness = (axisX.m_dMaximum - ((double)axisX.m_dMinimum)) / (axisY.m_dMaximum - axisY.m_dMinimum);
            double renderingAspectRatio = this.m_viewXY.m_drawRoundGraphRectInside.Width / (double)this.m_viewXY.m_drawRoundGraphRectInside.Height;
            double ratio = xAxisDeltaOverThickness / renderingAspectRatio;
            float min_longitude = (float)min_longitude_abs;
            float max_latitude = (float)max_latitude_abs;
            float max_longitude = (float)max_longitude_abs;
            float min_latitude = (float)min_latitude_abs;
            int count = filledLines.Count;
            for (int i = 0; i < count; i++)
            {
                Line line = filledLines[i];
                // Geometry is rebuilt when the view changes as a whole, when the line has no
                // cached geometry yet, or when the previous pass left parts of it outside the
                // area; otherwise the cached geometry is only shifted.
                bool mayDraw = (flag1) || (line.m_ddDrawData == null) || line.m_bBecameVisible;
                if (mayDraw)
                {
                    line.m_ddDrawData = null;
                }
                int pointGroupCount = line.m_aaLinePoints.Length;
                List<PointFloat[]> list = new List<PointFloat[]>(pointGroupCount);
                bool outsideArea = false;

                for (int j = 0; j < pointGroupCount; j++)
                {
                    MapItemTitle title;
                    if (mayDraw)
                    {
                        PointFloat[] mapPoints = line.m_aaLinePoints[j];
                        if (mapPoints == null || mapPoints.Length < 1)
                            continue;

                        PointFloat mapPoint0 = mapPoints[0];

                        // Protection against calculations for fills which are not within the
                        // rendering area.
                        if ((min_longitude <= mapPoint0.X && mapPoint0.X <= max_longitude && min_latitude <= mapPoint0.Y && mapPoint0.Y <= max_latitude) ||
                            IsMapPathInsideRange(mapPoints.ToRenderingType(), mapPoint0.ToRenderingType(), min_longitude, max_latitude, max_longitude, min_latitude))
                        {
                            PointFloat[] drawingPoints = this.m_viewXY.ValuesToCoordsNonDPI(line.m_aaLinePoints[j], y0, height, min_longitude_abs, max_longitude_abs, axisX, axisY).ToChartType();
                            list.Add(drawingPoints);
                        }
                        else
                        {
                            // Recording that something was skipped forces a rebuild next pass,
                            // when panning may bring the skipped group into view.
                            outsideArea = true;
                            continue;
                        }
                    }
                    global::ElvaRo.RenderingDefinitions.SharedFont itemText = null;
                    ColorRD black = ColorRD.Black;
                    title = null;
                    switch (layer.m_layerType)
                    {
                        case MapLayer.LayerType.River:
                            title = map.m_riverOptions.m_itemNameTextStyle;
                            break;

                        case MapLayer.LayerType.Road:
                            title = map.m_roadOptions.m_itemNameTextStyle;
                            break;

                        case MapLayer.LayerType.Other:
                            title = map.m_otherOptions.m_itemNameTextStyle;
                            break;

                        default:
                            continue;
                    }

                    bool flag4 = true;
                    if (title != null)
                    {
                        flag4 = title.m_bVisible;
                        itemText = title.m_font;
                        black = title.m_color;
                    }
                    if ((flag4 && line.Name != null) && (0 < line.Name.Length))
                    {
                        PointFloat[] pts = new PointFloat[] { line.m_polylineLabelPoints[j] };
                        PointFloat nodeAbsPosition = this.m_viewXY.ValuesToCoordsNonDPI(pts, y0, height, min_longitude_abs, max_longitude_abs, axisX, axisY)[0].ToChartType();
                        // Truncated to whole pixels so labels land on pixel boundaries.
                        nodeAbsPosition.X = (int)nodeAbsPosition.X;
                        nodeAbsPosition.Y = (int)nodeAbsPosition.Y;
                        double labelAngle = line.m_polylineLengths[j];
                        // Angles of exactly 0 or odd multiples of 90 are left alone, since tan is
                        // zero or undefined there and scaling cannot change the direction.
                        if (((0.0 < labelAngle) && ((labelAngle % 180.0) != 90.0)) || ((labelAngle < 0.0) && ((labelAngle % -180.0) != -90.0)))
                        {
                            labelAngle = MathRoutines.RadiansAsDegrees(Math.Atan(Math.Tan(MathRoutines.DegreesAsRadians(labelAngle)) * ratio));
                            // With a reversed Y axis the label is mirrored vertically by negating
                            // the sine.
                            if (map.m_yAxis.m_bReversed)
                            {
                                double d = MathRoutines.DegreesAsRadians(labelAngle);
                                double x = Math.Cos(d);
                                labelAngle = MathRoutines.RadiansAsDegrees(Math.Atan2(-Math.Sin(d), x));
                            }
                        }

                        global::ElvaRo.RenderingDefinitions.BatchTextDrawItem viewNodeText = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(line, null, line.m_strName, nodeAbsPosition.ToRenderingType(), itemText, black, global::ElvaRo.RenderingDefinitions.Alignment.Center, global::ElvaRo.RenderingDefinitions.Alignment.Center, labelAngle, ref line.m_boundingRect);
                        // Once any line in the layer needs a new label measurement, valid stays
                        // true and every later label in the layer is remeasured too.
                        valid |= line.m_dataChanged;
                        if (valid)
                        {
                            line.m_dataChanged = false;
                            line.m_boundingRect = this.m_measureString(viewNodeText.m_strText, viewNodeText.m_font);
                            viewNodeText.m_rectFTextMeasured = line.m_boundingRect;
                        }

                        line.m_boundingRect.Location = new ElvaRo.RenderingDefinitions.PointFloat(0f, 0f);
                        // Line labels are centred on their anchor point, unlike city labels.
                        line.m_boundingRect.Translate(((int)(nodeAbsPosition.X - (line.m_boundingRect.Width / 2f))), ((int)(nodeAbsPosition.Y - (line.m_boundingRect.Height / 2f))));
                        this.m_listMapItemNames.Add(viewNodeText);
                        this.m_listMapItemNameRectangles.Add(line.m_boundingRect);
                        this.m_listMapItemNameRectangleAngles.Add(labelAngle);
                        this.m_listMapItemNameShadows.Add(title.m_shadow);
                        this.m_listMapItemNameRectangleLayers.Add(layerIndex);
                    }
                }

                // Set after all groups are seen so one skipped group is enough to mark the whole
                // line.
                line.m_bBecameVisible = outsideArea;
                if (mayDraw && 0 < list.Count)
                {
                    line.m_ddDrawData = new global::ElvaRo.RenderingEngine.DrawData[list.Count];
                    LineStyle style = null;
                    switch (layer.m_layerType)
                    {
                        case MapLayer.LayerType.Lake:
                            if (layer2.m_lineDrawStyle == Map.DrawStyle.Options)
                            {
                                style = map.m_lakeOptions.m_lineStyle;
                            }
                            break;

                        case MapLayer.LayerType.Land:
                            if (layer2.m_lineDrawStyle == Map.DrawStyle.Options)
                            {
                                style = map.m_landOptions.m_lineStyle;
                            }
                            break;

                        case MapLayer.LayerType.River:
                            if (layer.m_lineDrawStyle == Map.DrawStyle.Options)
                            {
                                style = map.m_riverOptions.m_lineStyle;
                            }
                            break;

                        case MapLayer.LayerType.Road:
                            if (layer.m_lineDrawStyle == Map.DrawStyle.Options)
                            {
                                style = map.m_roadOptions.m_lineStyle;
                            }
                            break;

                        case MapLayer.LayerType.Other:
                            if ((layer != null) && (layer.m_lineDrawStyle == Map.DrawStyle.Options))
                            {
                                style = map.m_otherOptions.m_lineStyle;
                            }
                            else if ((layer2 != null) && (layer2.m_lineDrawStyle == Map.DrawStyle.Options))
                            {
                                style = map.m_otherOptions.m_lineStyle;
                            }
                            break;

                        default:
                            continue;
                    }

                    // Fixed coefficient unless auto-adjust is set; auto width then depends on the
                    // larger of the two visible spans.
                    float num5 = (float)layer.m_dLineWidthCoeff;
                    if (layer.m_bAutoAdjustLineWidth)
                    {
                        double num6 = max_latitude_abs - min_latitude_abs;
                        if (num6 < (max_longitude_abs - min_longitude_abs))
                        {
                            num6 = max_longitude_abs - min_longitude_abs;
                        }

                        // Auto width shrinks as the view widens: a 36-degree span gives 18 / 36 =
                        // 0.5, a 3.6-degree span gives 5, and anything under 1.8 degrees is capped
                        // at 10.
                        num5 = 18f / (float)num6;
                        if (num5 < 0.5f)
                        {
                            num5 = 0.5f;
                        }
                        else if (10f < num5)
                        {
                            num5 = 10f;
                        }
                    }

                    if (layer.m_lineDrawStyle == Map.DrawStyle.Individual)
                    {
                        style = line.m_lineStyle;
                    }

                    // The style's width is saved here and restored after the loop, because the
                    // shared options style is overwritten temporarily with the scaled width for
                    // this line only.
                    float num7 = (float)style.m_dWidth;
                    // A line with zero width in its own style falls back to the layer coefficient,
                    // so it still draws; the result is then capped at 10 pixels.
                    float f = (float)(line.m_lineStyle.m_dWidth * num5);
                    if (f == 0f)
                    {
                        f = num5;
                    }
                    if (10f < f)
                    {
                        f = 10f;
                    }

                    style.m_dWidth = f;
                    int num9 = list.Count;
                    for (int k = 0; k < num9; k++)
                    {
                        line.m_ddDrawData[k] = this.m_rd.MakeLineDrawData(list[k].ToRenderingType(), false, (float)style.m_dWidth, ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDLinePattern(style.m_enumPattern), 
                            style.m_iPatternScale, (ElvaRo.RenderingDefinitions.LineAntialias)style.m_enumAntiAliasing, style.m_color.ToArgb(), style.m_enumJointMitering, true, false);
                    }

                    // Restores the saved width so the next line, and later passes, scale from the
                    // unmodified value rather than compounding.
                    style.m_dWidth = num7;
                }
                else if (line.m_ddDrawData != null)
                {
                    // Cached geometry is reused and only moved by the map's stored offsets.
                    this.PanMapDrawData(line.m_ddDrawData, map.m_iPanningAmountX, map.m_iPanningAmountY);
                }
            }

            return filledLines.ToArray();
        }
    }
}
