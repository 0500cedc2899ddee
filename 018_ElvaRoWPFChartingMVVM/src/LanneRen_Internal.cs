/*
 * Renders the XY view of the chart through a GDI/vector renderer: X-axis major grids clipped to
 * their graph segments, annotations filtered per X axis, map backgrounds, vector map layers, tile
 * layers, city markers and labels, and a tile attribution annotation. All drawing goes through the
 * renderer `m_rdGDI`, and the output kind is read from `m_dcGDI.Item`, which switches between the
 * vector writer (for SVG) and the `System.Drawing` graphics object. `WriteMap` calls backgrounds,
 * then layers, then cities, and most steps re-clip to `m_viewXY.m_drawRoundGraphRectInside` before
 * drawing. `AdjustPositionAndForceTransformToCurrent` ends and disposes the renderer, so drawing
 * methods that check `m_rdGDI` return early after it has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using ElvaRo;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using ElvaRo.WPF.ChartingMVVM.Maps;
using System.Drawing.Imaging;
using ElvaRo.RenderingDefinitions;
using ElvaRo.Common.InternalEnums;


namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : ContentControl, System.Windows.IWeakEventListener, ElvaRo.WPF.ChartingMVVM.IChartNode, ElvaRo.WPF.ChartingMVVM.IChartNodeInt
    {
        #region xy render

        /// <summary>
        /// Draws the major grid of each of the first iNumOfActiveXAxes X axes in
        /// `m_viewXY.m_listXAxes`. The caller must keep that count within the list's length.
        /// </summary>
        void AdjustTransform(int iNumOfActiveXAxes)
        {
            for (int iXIndex = 0; iXIndex < iNumOfActiveXAxes; iXIndex++)
            {
                AxisX axisX = m_viewXY.m_listXAxes[iXIndex];
                // The axis's graph segment index. An index outside 0..SegmentCount-1 means no
                // segment clip is applied, and the grid is drawn under the empty clip set just
                // below.
                int iIndex = axisX.m_iGridSegmentIndex;
                bool bTransformReset = false;
                m_rdGDI.SetClipRect(GDIRectFEmpty);
                // Example: with SegmentTops [10, 200], SegmentBottoms [190, 400] and iIndex 1, the
                // clip runs from y 200 with height 200, horizontally matching the axis outline
                // stored in mudcp.
                if (0 <= iIndex && iIndex < m_viewXY.m_drawRoundGsdi.SegmentCount)
                {
                    axisX.mudcp = CalculateXAxisGridOutLine(axisX);
                    RectangleRD rectangle = new RectangleRD( 
                        axisX.mudcp.Left,
                        m_viewXY.m_drawRoundGsdi.SegmentTops[iIndex],
                        axisX.mudcp.Width,
                        m_viewXY.m_drawRoundGsdi.SegmentBottoms[iIndex] - m_viewXY.m_drawRoundGsdi.SegmentTops[iIndex]);

                    m_rdGDI.SetClipRect(rectangle);
                    // Records that a segment clip was set, so it is cleared again after this
                    // axis's grid is drawn.
                    bTransformReset = true;
                }
                
                // When the axis has a list of visible ranges, the grid is drawn once per range
                // with that range's own minimum and maximum. Otherwise it is drawn once across the
                // axis's full minimum to maximum.
                if (axisX.m_drawingSettings.ListVisibleRangePage0 != null)
                {
                    for (int iBreak = 0; iBreak < axisX.m_drawingSettings.ListVisibleRangePage0.Count; iBreak++)
                    {
                        // mudcr carries the index of the range being drawn, and it is set before
                        // each DrawXMajorGridGDI call.
                        axisX.mudcr = iBreak;
                        DrawXMajorGridGDI(axisX, 0, 1, axisX.m_drawingSettings.ListVisibleRangePage0[iBreak].Minimum, axisX.m_drawingSettings.ListVisibleRangePage0[iBreak].Maximum, iXIndex, axisX.m_drawingSettings.ListVisibleRangePage0[iBreak]);
                    }
                }
                else
                {
                    // With no range list, mudcr is set to 0 and null is passed as the range.
                    axisX.mudcr = 0;
                    DrawXMajorGridGDI(axisX, 0, 1, axisX.m_dMinimum, axisX.m_dMaximum, iXIndex, null);
                }

                // Clears only a clip this loop set, so the next axis starts without this segment's
                // bounds.
                if (bTransformReset)
                {
                    m_rdGDI.SetClipRect(RectangleRD.Empty);
                }
            }
        }

        /// <summary>
        /// Order matters here. With bStopCaching the centred licence nag is painted first, then amxhg
        /// ends its drawing (the file target is written) and is disposed and left null; WriteMap returns
        /// early while it is null. The graph is recalculated for the new render state before proportions
        /// and title rotations are reset.
        /// </summary>
        private void AdjustPositionAndForceTransformToCurrent(Destination renderState, bool bStopCaching)
        {
            if (bStopCaching)
            {
                PaintCenterText("");
            }
            // The font measurer is cleared before the renderer is ended and disposed.
            setFontMeasurer(null);
            m_rdGDI.EndDrawing(); // flushes the GDI device: a file target's image, EMF/WMF or SVG is written before release
            m_rdGDI.Dispose();

            m_rdGDI = null;
            // The new destination is stored only after the old renderer is released.
            m_destinationGDI = renderState;
            // Cached series draw data is freed and the title layout is invalidated, so sizes
            // measured for the previous destination are not reused.
            m_viewXY.FreeAllSeriesDrawData(false);
            InvalidateTitleLayout();
            // Resets the stored title sizes of every visible axis.
            ClearPositionOfTitles();
        }

        /// <summary>
        /// Returns the rectangle unchanged unless the chart is DPI-aware. In that case width is
        /// multiplied by amxbu and height by `m_fDPIYCoeff`, each truncated to int. Left and top
        /// are never scaled.
        /// </summary>
        RectangleRD ApplyPrintingScaling(RectangleRD a_rdRect)
        {
            RectangleRD rdRect = a_rdRect;
            if (m_bIsDPIAware == true)
            {
                rdRect.Width = (int)(a_rdRect.Width * amxbu);
                // Example: height 200 with `m_fDPIYCoeff` 1.5 becomes 300, and 201 × 1.5 = 301.5
                // truncates to 301.
                rdRect.Height = (int)(a_rdRect.Height * m_fDPIYCoeff);
            }
            return rdRect;
        }

        /// <summary>
        /// Draws the annotations bound to axisX whose behind flags match both arguments, passing
        /// the value range, segment, clip and optional break range through to DrawAnnotationGDI.
        /// </summary>
        private void WriteAnnotationsOfAxis(AxisX axisX, double dMin, double dMax, int iSegmentIndex, int iXIndex, RectangleRD rdClip, bool bBehindAxes, bool bBehind, global::tasqq breakRange = null)
        {
            // Collects the batch texts of layer-grouped annotations, so they are drawn together in
            // one call after every matching annotation has been drawn.
            List<BatchTextDrawItem> listGrouped = new List<BatchTextDrawItem>();
            foreach (AnnotationXY annotation in m_viewXY.m_listAnnotations)
            {
                if (annotation != null)
                {
                    // Owners are set on every non-null annotation, including those that the filter
                    // below then skips.
                    annotation.SetSubNodeOwners(m_viewXY);
                }
                if (annotation != null && annotation.Visible && annotation.m_axisX == axisX && annotation.m_bBehind == bBehind && annotation.m_bRenderBehindAxes == bBehindAxes)
                {
                    // Batch texts from a previous pass are cleared, so only texts produced by this
                    // draw are grouped.
                    annotation.m_listBatchTexts.Clear();
                    // An annotation's texts are grouped only when its draw returns a non-empty
                    // rectangle and it has layer grouping enabled.
                    if (DrawAnnotationGDI(dMin, dMax, iSegmentIndex, iXIndex, rdClip, annotation, breakRange) != RectangleRD.Empty && annotation.m_bLayerGrouping)
                    {
                        listGrouped.AddRange(annotation.m_listBatchTexts);
                    }
                }
            }
            // Called even when nothing was grouped, in which case it receives an empty list.
            m_rdGDI.DrawTexts(listGrouped);
        }


        /// <summary>
        /// Sets the stored title size to -1 on every visible X and Y axis. Hidden axes keep their
        /// value, and a missing view or axis list is skipped.
        /// </summary>
        void ClearPositionOfTitles()
        {
            if (m_viewXY == null)
            {
                return;
            }
            if (m_viewXY.m_listXAxes != null)
            {
                foreach (AxisX axis in (IEnumerable<AxisX>)m_viewXY.m_listXAxes ?? (IEnumerable<AxisX>)new AxisX[0])
                {
                    if (axis.m_bVisible)
                    {
                        axis.m_title.m_fAxisTitleSize = -1f;
                    }
                }
            }
            if (m_viewXY.m_listYAxes != null)
            {
                foreach (AxisY axis in (IEnumerable<AxisY>)m_viewXY.m_listYAxes ?? (IEnumerable<AxisY>)new AxisY[0])
                {
                    if (axis.m_bVisible)
                    {
                        axis.m_title.m_fAxisTitleSize = -1f;
                    }
                }
            }
        }

        /// <summary>
        /// Draws the visible tile layers whose `m_bAboveVectorMap` equals aboveMapLayers. A call
        /// with false draws the layers marked below the vector map, and true draws those above it.
        /// </summary>
        private void WriteMapTiles(bool aboveMapLayers)
        {
            if (m_viewXY == null || m_viewXY.m_map == null || m_viewXY.m_map.m_listTileLayers == null)
            {
                return;
            }
            // The current clip is saved here and restored at the end, so tile drawing does not
            // change the caller's clip.
            RectangleRD rect = m_rdGDI.GetClipRect();
            m_rdGDI.SetClipRect(m_viewXY.m_drawRoundGraphRectInside);

            // The transform is saved from the target in use (the vector writer for SVG, the
            // graphics object otherwise), so it can be written back after the tiles are drawn.
            System.Drawing.Drawing2D.Matrix matrix;
            if (m_dcGDI.Item == Destination.FileSVG)
            {
                matrix = m_rdGDI.m_vectorWriter.Transform;
            }
            else
            {
                matrix = m_rdGDI.m_graphics.Transform;
            }

            // For every destination except Print, the transform is reset to identity while tiles
            // are drawn. For Print it is left in place.
            if (m_dcGDI.Item != Destination.Print)
            {
                if (m_dcGDI.Item == Destination.FileSVG)
                {
                    m_rdGDI.m_vectorWriter.ResetTransform();
                }
                else
                {
                    m_rdGDI.m_graphics.ResetTransform();
                }
            }

            foreach (TileLayer layer in m_viewXY.m_map.m_listTileLayers)
            {
                if (layer.m_bVisible && layer.m_bAboveVectorMap == aboveMapLayers)
                {
                    layer.Draw(false);
                }
            }

            // Writes back the transform saved at entry on the same target it came from.
            if (m_dcGDI.Item == Destination.FileSVG)
            {
                m_rdGDI.m_vectorWriter.Transform = matrix;
            }
            else
            {
                m_rdGDI.m_graphics.Transform = matrix;
            }


            m_rdGDI.SetClipRect(rect);
        }

        /// <summary>
        /// Builds and draws the tile attribution annotation near the bottom-right of the graph
        /// whenever a visible satellite or street tile layer exists.
        /// </summary>
        private void WriteLicenseString()
        {

            // The transform at entry is saved and written back at the end.
            System.Drawing.Drawing2D.Matrix matrix = null;
            if (m_dcGDI.Item == Destination.FileSVG)
            {
                matrix = m_rdGDI.m_vectorWriter.Transform;
            }
            else
            {
                matrix = m_rdGDI.m_graphics.Transform;
            }

            bool bSatelliteTilesFound = false;
            bool bOSMTilesFound = false;
            // Scans only visible tile layers. Layer types other than Satellite and Street set
            // neither flag, so they add no text.
            if (m_viewXY != null && m_viewXY.m_map != null && 0 < m_viewXY.m_map.m_listTileLayers.Count)
            {
                foreach (TileLayer layer in m_viewXY.m_map.m_listTileLayers)
                {
                    if (layer.m_bVisible)
                    {
                        if (layer.m_layerType == TileLayer.LayerType.Satellite)
                        {
                            bSatelliteTilesFound = true;
                        }
                        else if (layer.m_layerType == TileLayer.LayerType.Street)
                        {
                            bOSMTilesFound = true;
                        }
                    }
                }
            }
            if (bSatelliteTilesFound || bOSMTilesFound)
            {
                // license text
                string strContent = "";
                string strLicense = m_viewXY.m_map.GetTileAttributions().Item1;
                // Prefix choice: satellite only gives "SATELLITE MAP TILES", street only gives
                // "OSM TILES", and both give "MAP TILES". Each is followed by the first item of
                // the map's tile attributions.
                if (bSatelliteTilesFound && !bOSMTilesFound)
                {
                    strContent = "SATELLITE MAP TILES " + strLicense;
                }
                if (bOSMTilesFound)
                {
                    if (bSatelliteTilesFound)
                    {
                        strContent = "MAP TILES " + strLicense;
                    }
                    else
                    {
                        strContent = "OSM TILES " + strLicense;
                    }
                }
                m_annotationMapPowered.m_strText = strContent;
                if (m_annotationMapPowered != null)
                {
                    // The previous font is disposed before a new one is created, because this
                    // styling is re-applied on every call.
                    if (m_annotationMapPowered.m_textStyle.FontRef != null)
                    {
                        m_annotationMapPowered.m_textStyle.FontRef.Dispose();
                    }
                    System.Drawing.FontStyle fs = System.Drawing.FontStyle.Italic;
                    m_annotationMapPowered.m_textStyle.m_fontIndexer = DefaultFonts.Create(FontUsage.AnnotationMapPowered);
                    m_annotationMapPowered.m_textStyle.FontRef = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatFont(m_annotationMapPowered.m_textStyle.m_fontIndexer, null);
                    // Location and size are in screen coordinates, so the pixel values computed
                    // below place the annotation directly.
                    m_annotationMapPowered.m_locationCoordSystem = CoordinateSystem.ScreenCoordinates;
                    m_annotationMapPowered.m_sizing = AnnotationXYSizing.ScreenCoordinates;

                    m_annotationMapPowered.m_shadow.m_bVisible = false;
                    m_annotationMapPowered.m_textStyle.m_colorRD = ColorRD.Black;
                    m_annotationMapPowered.m_textStyle.m_shadow.m_style = TextShadowStyle.HighContrast;
                    // The text is black with a high-contrast shadow in semi-transparent white. The
                    // annotation's own shadow, fill, border and arrow are hidden, and dragging is
                    // disabled.
                    m_annotationMapPowered.m_textStyle.m_shadow.m_color = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(100, 255, 255, 255);

                    m_annotationMapPowered.m_bAllowDragging = false;
                    m_annotationMapPowered.m_fill.m_enumStyle = ElvaRo.WPF.ChartingMVVM.RectFillStyle.None;

                    m_annotationMapPowered.m_bBorderVisible = false;
                    m_annotationMapPowered.m_lineStyleArrow.m_color = ColorRD.Transparent;
                    m_annotationMapPowered.SetSubNodeOwners(m_viewXY);
                }
                // The annotation size is the measured text bounds plus 5 pixels in each direction.
                ElvaRo.RenderingDefinitions.RectangleRD recTextBounds = amxcp(m_annotationMapPowered.m_strText, m_annotationMapPowered.m_textStyle.m_fontIndexer);
                m_annotationMapPowered.m_sizeScreenCoords = new SizeDoubleXY(m_annotationMapPowered, (double)(recTextBounds.Width + 5), (double)(recTextBounds.Height + 5));
                // The position is the annotation's centre, kept 5 pixels inside the right and
                // bottom margins. Example: client width 800, right margin 10, text width 95 gives
                // size 100 and x = 800 − 10 − 50 − 5 = 735.
                float fPixelCoordLeft = (float)(m_iClientSizeW - m_viewXY.m_iMarginRight - m_annotationMapPowered.m_sizeScreenCoords.m_dWidth / 2 - 5);
                float fPixelCoordBottom = (float)(m_iClientSizeH - m_viewXY.m_iMarginBottom - (recTextBounds.Height) / 2 - 5);
                m_annotationMapPowered.m_pnLocationScreenCoords = new PointDoubleXY(m_annotationMapPowered, (double)fPixelCoordLeft, (double)fPixelCoordBottom);

                // Marking draw data index 0 dirty makes DrawAnnotationGDI recompute the annotation
                // with the new text, size and location.
                m_annotationMapPowered.m_aIsDrawDataDirty[0] = true;

                // Drawn with the map X axis range, segment 0, X index 1, an empty clip rectangle
                // and no break range.
                DrawAnnotationGDI(
                    m_annotationMapPowered.m_axisX.m_dMinimum, m_annotationMapPowered.m_axisX.m_dMaximum,
                    0, 1,
                    RectangleRD.Empty, m_annotationMapPowered, null);
            }

            if (m_dcGDI.Item == Destination.FileSVG)
            {
                m_rdGDI.m_vectorWriter.Transform = matrix;
            }
            else
            {
                m_rdGDI.m_graphics.Transform = matrix;
            }
        }

        /// <summary>
        /// Draws the vector map in three passes: backgrounds, then every layer from index 0 to the
        /// last, then city markers and labels. Nothing is drawn if the renderer has been released
        /// or the map has no layer array.
        /// </summary>
        private void WriteMap()
        {
            if (m_viewXY == null || m_rdGDI == null)
            {
                return;
            }
            ElvaRo.WPF.ChartingMVVM.Maps.Map map = m_viewXY.m_map;

            if (map.m_aLayers == null)
            {
                return;
            }
            WriteMapBackgrounds(map);

            // Backgrounds set their own clip. This call restores the graph-interior clip before
            // layers are drawn.
            m_rdGDI.SetClipRect(m_viewXY.m_drawRoundGraphRectInside);
            WriteMapLayers(map, 0, map.m_aLayers.Length - 1);
            WriteMapCities(map);
        }

        /// <summary>
        /// Draws each visible background image that has an image set, stretched over the screen
        /// rectangle given by its longitude and latitude bounds.
        /// </summary>
        private void WriteMapBackgrounds(ElvaRo.WPF.ChartingMVVM.Maps.Map map)
        {
            AxisX mapAxisX = map.m_axisX;
            for (int backgroundIndex = map.m_listBackground.Count, i = 0; i < backgroundIndex; i++)
            {
                MapBackground mapBackground = map.m_listBackground[i];

                if (mapBackground != null && mapBackground.m_bVisible && mapBackground.m_image != null)
                {
                    // Longitude bounds map to x through the map X axis, and latitude bounds map to
                    // y through the map Y axis.
                    float left = mapAxisX.ValueToCoord(mapBackground.m_dLongitudeMin, true);
                    float right = mapAxisX.ValueToCoord(mapBackground.m_dLongitudeMax, true);
                    float top = map.m_axisY.ValueToCoordNonDPI(mapBackground.m_dLatitudeMin);
                    float bottom = map.m_axisY.ValueToCoordNonDPI(mapBackground.m_dLatitudeMax);

                    // Orders the two y values so that top holds the larger one, which keeps the
                    // height (top − bottom) non-negative whichever way the Y axis maps latitude.
                    if (top < bottom)
                    {
                        //swap 
                        float temp = top;
                        top = bottom;
                        bottom = temp;
                    }

                    ElvaRo.RenderingDefinitions.PointFloat pnScale = new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f);
                    // The position is the rectangle's centre, and the size is its width and
                    // height.
                    ElvaRo.RenderingDefinitions.PointFloat pnPosition = new ElvaRo.RenderingDefinitions.PointFloat((left + right) / 2, (top + bottom) / 2);
                    ElvaRo.RenderingDefinitions.SizeFloat size = new ElvaRo.RenderingDefinitions.SizeFloat(right - left, top - bottom);
                    ElvaRo.WPF.ChartingMVVM.BitmapFill fill = new ElvaRo.WPF.ChartingMVVM.BitmapFill(null);

                    // The image data goes through a `System.Drawing` bitmap and both bitmap-data
                    // wrappers into a WPF BitmapFrame, which is the form the bitmap fill holds.
                    System.Drawing.Bitmap drawingBitmapFill = ElvaRo.RenderingEngine.BitmapDataWinForms.GetImage(mapBackground.m_imageData);
                    fill.m_enumLayout = ElvaRo.WPF.ChartingMVVM.BitmapFillLayout.Stretch;
                    fill.m_imageTintColor = ElvaRo.RenderingDefinitions.ColorRD.White;
                    ElvaRo.RenderingDefinitions.IBitmapData gb = new ElvaRo.RenderingEngine.BitmapDataWinForms(drawingBitmapFill, false);
                    fill.m_image = System.Windows.Media.Imaging.BitmapFrame.Create(new ElvaRo.RenderingEngine.BitmapDataWpf(gb).GetImage(gb));

                    m_rdGDI.SetClipRect(m_viewXY.m_drawRoundGraphRectInside);
                    m_rdGDI.DrawBitmapFill(
                        pnScale,
                        pnPosition,
                        size,
                        fill,
                        0,
                        0.0f);
                    // A new fill is created for each background and disposed right after drawing.
                    fill.Dispose();
                }
            }
        }

        /// <summary>
        /// Draws map layers in priority order, limited to slots iFirst..iLast of that ordering. The
        /// view's area arrays must be indexed like `map.m_aLayers`.
        /// </summary>
        private void WriteMapLayers(ElvaRo.WPF.ChartingMVVM.Maps.Map map, int iFirst, int iLast)
        {
            if (iLast < iFirst || m_viewXY == null)
            {
                return;
            }

            if (m_viewXY.m_aaDrawMapAreas == null)
            {
                return;
            }

            m_rdGDI.SetClipRect(m_viewXY.m_drawRoundGraphRectInside);
            int iConut = map.m_aLayers.Length;
            // Holds the priorities still to be placed. Each round finds the smallest one, places
            // every layer with that priority, and keeps only the larger ones for the next round.
            List<int> priorities = new System.Collections.Generic.List<int>(iConut);
            for (int i = 0; i < iConut; i++)
            {
                if (map.m_aLayers[i] != null)
                {
                    priorities.Add(map.m_aLayers[i].m_iPriority);
                }
            }
            // Slots are filled from the end downwards. The lowest priority value gets the highest
            // slot and is drawn last.
            int iIndex = iConut - 1;
            int[] orderedIndexes = new int[iConut];
            while (0 < priorities.Count)
            {
                int iVal = int.MaxValue;
                for (int ii = 0; ii < priorities.Count; ii++)
                {
                    if (priorities[ii] < iVal)
                    {
                        iVal = priorities[ii];
                    }
                }
                // The list is rebuilt on every round, so repeated priority values among layers do
                // not cause extra rounds.
                priorities.Clear();
                for (int ii = 0; ii < map.m_aLayers.Length; ii++)
                {
                    if (map.m_aLayers[ii] != null)
                    {
                        int iVal1 = map.m_aLayers[ii].m_iPriority;
                        // Example: priorities [2, 0, 1] for layers 0, 1, 2 give orderedIndexes [0,
                        // 2, 1]. Layer 0 (priority 2) is drawn first and layer 1 (priority 0)
                        // last. When priorities are equal, the higher layer index gets the lower
                        // slot and is drawn earlier.
                        if (iVal1 == iVal)
                        {
                            orderedIndexes[iIndex--] = ii;
                        }
                        else if (iVal < iVal1)
                        {
                            priorities.Add(iVal1);
                        }
                    }
                }
            }

            for (int i = iFirst; i <= iLast; i++)
            {
                // Maps the drawing slot back to the layer index in `m_aLayers`.
                int iIx = orderedIndexes[i];
                // Slots up to iIndex belong to no layer (a null layer takes no slot).
                if (iIndex < i && map.m_aLayers[iIx] != null && map.m_aLayers[iIx].m_bVisible)
                {
                    ElvaRo.WPF.ChartingMVVM.Maps.MapLayer layer = map.m_aLayers[iIx];
                    bool bFilled = false;
                    bool bDrawHatching = false;
                    ElvaRo.WPF.ChartingMVVM.LineStyle lineStyle = null;
                    // Lake, Land and Other layers take fill visibility, line visibility and line
                    // style from the map options. River and Road never fill, and they draw lines
                    // whenever their line draw style is not Options.
                    switch (layer.m_layerType)
                    {
                        case ElvaRo.WPF.ChartingMVVM.Maps.MapLayer.LayerType.Lake:
                            bFilled = map.m_lakeOptions.m_bFillVisible;
                            bDrawHatching = map.m_lakeOptions.m_bShowLine;
                            lineStyle = map.m_lakeOptions.m_lineStyle;
                            break;
                        case ElvaRo.WPF.ChartingMVVM.Maps.MapLayer.LayerType.Land:
                            bFilled = map.m_landOptions.m_bFillVisible;
                            bDrawHatching = map.m_landOptions.m_bShowLine;
                            lineStyle = map.m_landOptions.m_lineStyle;
                            break;
                        case ElvaRo.WPF.ChartingMVVM.Maps.MapLayer.LayerType.River:
                            bDrawHatching = (((ElvaRo.WPF.ChartingMVVM.Maps.LineLayer)layer).m_lineDrawStyle != ElvaRo.WPF.ChartingMVVM.Maps.Map.DrawStyle.Options);
                            lineStyle = map.m_riverOptions.m_lineStyle;
                            break;
                        case ElvaRo.WPF.ChartingMVVM.Maps.MapLayer.LayerType.Road:
                            bDrawHatching = (((ElvaRo.WPF.ChartingMVVM.Maps.LineLayer)layer).m_lineDrawStyle != ElvaRo.WPF.ChartingMVVM.Maps.Map.DrawStyle.Options);
                            lineStyle = map.m_roadOptions.m_lineStyle;
                            break;
                        case ElvaRo.WPF.ChartingMVVM.Maps.MapLayer.LayerType.Other:
                            bFilled = map.m_otherOptions.m_bFillVisible;
                            bDrawHatching = map.m_otherOptions.m_bShowLine;
                            lineStyle = map.m_otherOptions.m_lineStyle;
                            break;
                    }
                    // With the Individual line draw style, lines are always drawn and the shared
                    // style is dropped. Line layers then take each line's own style in the loop
                    // below.
                    if (layer is ElvaRo.WPF.ChartingMVVM.Maps.RegionLayer)
                    {
                        if (((ElvaRo.WPF.ChartingMVVM.Maps.RegionLayer)layer).m_lineDrawStyle == ElvaRo.WPF.ChartingMVVM.Maps.Map.DrawStyle.Individual)
                        {
                            lineStyle = null;
                            bDrawHatching = true;
                        }
                    }
                    else if (layer is ElvaRo.WPF.ChartingMVVM.Maps.LineLayer && ((ElvaRo.WPF.ChartingMVVM.Maps.LineLayer)layer).m_lineDrawStyle == ElvaRo.WPF.ChartingMVVM.Maps.Map.DrawStyle.Individual)
                    {
                        lineStyle = null;
                        bDrawHatching = true;
                    }
                    ElvaRo.WPF.ChartingMVVM.Maps.MapItem[] regions = m_viewXY.m_aaDrawMapAreas[iIx];
                    // If the first item of a layer's area array is a Region, the whole array is
                    // drawn as regions. Otherwise the layer's polylines are drawn, but only when
                    // line drawing is on.
                    if (regions != null && 0 < regions.Length && (regions[0] is ElvaRo.WPF.ChartingMVVM.Maps.Region))
                    {
                        for (int regionIndex = regions.Length, iIndex1 = 0; iIndex1 < regionIndex; iIndex1++)
                        {
                            DrawRegionGDI(map, layer, bFilled, bDrawHatching, false, (regions[iIndex1] as ElvaRo.WPF.ChartingMVVM.Maps.Region));
                        }
                    }
                    else if (bDrawHatching && m_viewXY.m_aMapLines != null && m_viewXY.m_aMapLines[iIx] != null)
                    {
                        ElvaRo.WPF.ChartingMVVM.Maps.Line[] lines = m_viewXY.m_aMapLines[iIx];
                        ElvaRo.WPF.ChartingMVVM.Maps.LineLayer lineLayer = layer as ElvaRo.WPF.ChartingMVVM.Maps.LineLayer;
                        if (lines != null)
                        {
                            for (int lineIndex = lines.Length, iLine = 0; iLine < lineIndex; iLine++)
                            {
                                ElvaRo.WPF.ChartingMVVM.Maps.Line line = lines[iLine];
                                if (lineLayer.m_lineDrawStyle == ElvaRo.WPF.ChartingMVVM.Maps.Map.DrawStyle.Individual)
                                {
                                    lineStyle = line.m_lineStyle;
                                }
                                // The line width coefficient comes from the layer unless
                                // auto-adjust is on. In that case it is 18 divided by the larger
                                // of the longitude span and the latitude span, clamped to 0.5..10.
                                float fCoeff = (float)lineLayer.m_dLineWidthCoeff;
                                if (lineLayer.m_bAutoAdjustLineWidth)
                                {
                                    double dLatSize = map.m_axisY.m_dMaximum;
                                    double dLatMin = map.m_axisY.m_dMinimum;
                                    double dLongSize = map.m_axisX.m_dMaximum - map.m_axisX.m_dMinimum;
                                    if (dLongSize < dLatSize - dLatMin)
                                    {
                                        dLongSize = dLatSize - dLatMin;
                                    }
                                    // Example: a 360° span gives 0.05, which clamps to 0.5; a 9°
                                    // span gives 2; a 1° span gives 18, which clamps to 10.
                                    fCoeff = 18f / (float)dLongSize;
                                    if (fCoeff < 0.5f)
                                    {
                                        fCoeff = 0.5f;
                                    }
                                    else if (10f < fCoeff)
                                    {
                                        fCoeff = 10f;
                                    }
                                }

                                // The style object may be shared by every line of the layer, so
                                // its width is overwritten only for this line and restored after
                                // the polylines are drawn.
                                float fOriginalWidth = (float)lineStyle.m_dWidth;
                                // A zero line width is replaced by the coefficient itself, and the
                                // result is capped at 10. Example: width 2 × coefficient 2 gives
                                // 4, and width 0 with coefficient 2 gives 2.
                                float fNewWidth = (float)(line.m_lineStyle.m_dWidth * fCoeff);
                                if (fNewWidth == 0f)
                                {
                                    fNewWidth = fCoeff;
                                }
                                if (10f < fNewWidth)
                                {
                                    fNewWidth = 10f;
                                }
                                lineStyle.m_dWidth = fNewWidth;
                                float fTop = 0;
                                float fHeight = 0;
                                // The Y axis graph segment top and height are passed to the point
                                // conversion of each polyline.
                                map.m_axisY.GetGraphSegmentTopAndHeight(out fTop, out fHeight);
                                for (int pointArrayIndex = line.m_polylines.Length, i2 = 0; i2 < pointArrayIndex; i2++)
                                {
                                    ElvaRo.RenderingDefinitions.PointFloat [] points = 
                                        m_viewXY.anapd(line.m_polylines[i2], fTop, fHeight, 
                                                            map.m_axisX.m_dMinimum, map.m_axisX.m_dMaximum,
                                                            map.m_axisX, map.m_axisY).ToRenderingType();
                                    m_rdGDI.DrawPrimitive(
                                        m_rdGDI.CreateLine(points, false, lineStyle, true), true);
                                }

                                // Restores the width saved above, so the next line or layer starts
                                // from the style's own width.
                                lineStyle.m_dWidth = fOriginalWidth;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills a map region through clip paths and then draws its border lines. A region with no
        /// border coordinates is skipped entirely.
        /// </summary>
        private void DrawRegionGDI(ElvaRo.WPF.ChartingMVVM.Maps.Map map, ElvaRo.WPF.ChartingMVVM.Maps.MapLayer layer,
             bool bFilled, bool bPaintHatching, bool bBorderVisible,
             ElvaRo.WPF.ChartingMVVM.Maps.Region region)
        {
			if (region.m_listADrawBorderCoords == null || region.m_listADrawBorderCoords.Count == 0)
				return;

			m_rdGDI.SetClipRect(m_viewXY.m_drawRoundGraphRectInside);

			float top = 0;
			float h = 0;
			map.m_axisY.GetGraphSegmentTopAndHeight(out top, out h);

			// Fill source: for region layers whose region draw style is Options, the lake, land or
			// other options fill is used. Otherwise the region's own fill area is used.
			if (bFilled)
				{
				Fill layerFill = null;

				switch (layer.m_layerType)
					{
					case MapLayer.LayerType.Lake:
						if ((layer as RegionLayer).m_drawStyleRegion == Map.DrawStyle.Options)
							layerFill = map.m_lakeOptions.m_fill;
						break;
					case MapLayer.LayerType.Land:
						if ((layer as RegionLayer).m_drawStyleRegion == Map.DrawStyle.Options)
							layerFill = map.m_landOptions.m_fill;
						break;
					case MapLayer.LayerType.Other:
						if ((layer as RegionLayer).m_drawStyleRegion == Map.DrawStyle.Options)
							layerFill = map.m_otherOptions.m_fill;
						break;
					}

				if (layerFill == null)
					layerFill = region.m_fillArea;

				// Clip paths from earlier regions are cleared before this region's paths are
				// added.
				m_rdGDI.ResetClipPaths();

				// Erase the surroundings of the graph

				float left = -m_rectForVectorPrint.Left;
				// When printing with page settings, the offset of `m_rectForVectorPrint` is
				// negated and the paper size (swapped for landscape) bounds the margin bands.
				// Otherwise the bands start at the left and top margins and the client size bounds
				// them.
				float top2 = -m_rectForVectorPrint.Top;

				// For printing
				float right = m_iClientSizeW;
				float bottom = m_iClientSizeH;
				
				if (m_pageSettingsForVectorPrint != null)
					{
					right = m_pageSettingsForVectorPrint.PaperSize.Width;
					bottom = m_pageSettingsForVectorPrint.PaperSize.Height;

					if (m_pageSettingsForVectorPrint.Landscape)
						{
						// Swap
						float fTemp = right;
						right = bottom;
						bottom = fTemp;
						}
					}
				else
					{
					left = m_viewXY.m_iMarginLeft;
					top2 = m_viewXY.m_iMarginTop;
					}

				// Four bands along the graph edges are later excluded from the fill area on
				// non-SVG outputs. Example without page settings: the top band is (marginLeft,
				// marginTop, clientWidth, 1), a single-pixel row at the top margin.
				RectangleRD rectTopBackground = new RectangleRD(left, top2, right, -top2 + m_viewXY.m_iMarginTop + 1);
				RectangleRD rectBottomBackground = new RectangleRD(left, m_iClientSizeH - m_viewXY.m_iMarginBottom - 1, right, bottom + top2 - m_viewXY.m_iMarginBottom + 1);
				RectangleRD rectLeftBackground = new RectangleRD(left, top2, -left + m_viewXY.m_iMarginLeft + 1, bottom);
				RectangleRD rectRightBackground = new RectangleRD(m_iClientSizeW - m_viewXY.m_iMarginRight - 1, top2, right + left - m_viewXY.m_iMarginRight + 1, bottom);

				List<RenderPrimitive> ddgListToStencil = new List<RenderPrimitive>();

				ddgListToStencil.Add(m_rdGDI.CreateRectangle(rectTopBackground, 0, ColorRD.White, ColorRD.White, 0));
				ddgListToStencil.Add(m_rdGDI.CreateRectangle(rectBottomBackground, 0, ColorRD.White, ColorRD.White, 0));
				ddgListToStencil.Add(m_rdGDI.CreateRectangle(rectLeftBackground, 0, ColorRD.White, ColorRD.White, 0));
				ddgListToStencil.Add(m_rdGDI.CreateRectangle(rectRightBackground, 0, ColorRD.White, ColorRD.White, 0));

				Fill fillWhite = new Fill(null);
				fillWhite.m_color = ColorRD.White;
				fillWhite.m_enumStyle = RectFillStyle.ColorOnly;

				// Each border coordinate array becomes a white polygon. Outer polygons are added
				// as clip regions, and polygons flagged in `m_drawDataAreaIsHole` join the
				// exclusion list.
				int iDrawDataCount = region.m_listADrawBorderCoords.Count;
				RenderPrimitive wireFrameDrawData = null;
				List<RenderPrimitive> forVectorDestinationUse = new List<RenderPrimitive>(iDrawDataCount);

				for (int i = 0; i < iDrawDataCount; i++)
					{

					wireFrameDrawData = CreatePolygonFillGeometry(region.m_listADrawBorderCoords[i].ToRenderingType(), fillWhite);
					if (m_dcGDI.Item == Destination.FileSVG) 
						{
						forVectorDestinationUse.Add(wireFrameDrawData); // Store for later
						}
					if (!region.m_drawDataAreaIsHole[i])
						m_rdGDI.AddClipRegion(wireFrameDrawData);
					else
						{
						ddgListToStencil.Add(wireFrameDrawData); // Exlucde holes
						}
					}

				// For vector destinations exclude holes from drawing area
				if (m_dcGDI.Item == Destination.FileSVG)
					{
					// Apply polygon area to filter
					m_rdGDI.ApplyClipPaths();
					// Draw polygon area
					System.Drawing.Brush stencilPattern = wireFrameDrawData.FillBrush = new SolidBrush(ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(region.m_fillArea.m_color));
					// For SVG, the clip paths are applied and every polygon of the region, holes
					// included, is drawn with a solid brush in the color of the region's own fill
					// area. The margin bands are not used on this path.
					foreach (RenderPrimitive ddgExt in forVectorDestinationUse)
						{
						ddgExt.FillBrush = stencilPattern;
						m_rdGDI.DrawPrimitive(ddgExt, true);
						} 
					}
				else
					{	
						
					// Exclude holes
					int iExclude = ddgListToStencil.Count;
					// For other outputs, the margin bands and hole polygons are excluded. The
					// region's bounding rectangle is then filled with the chosen fill, so only the
					// clipped polygon area shows.
					for (int i = 0; i < iExclude; i++)
					
					{
						m_rdGDI.AddExcludedRegion(ddgListToStencil[i]);
					}
				

				// Filled area
				m_rdGDI.ApplyClipPaths();
				// The filter should be applied to this area
				RectangleRD rd = new RectangleRD(region.DrawMinX,
												(float)region.DrawMinY,
												(float)(region.DrawMaxX - region.DrawMinX),
												(float)(region.DrawMaxY - region.DrawMinY));
				// The fill and the following clip-path reset happen only when the bounding
				// rectangle has positive width and height.
				if (rd.Width > 0 && rd.Height > 0)
					{
					FillRectangle(rd, layerFill, false);

					// Clear
					m_rdGDI.ResetClipPaths();
					}
				}

				// The temporary white fill is disposed, and the clip is reset to the graph
				// interior for the border lines.
				fillWhite.Dispose();
				m_rdGDI.SetClipRect(m_viewXY.m_drawRoundGraphRectInside);
				}
			bool bIndividualLineStyle = false;
			LineStyle lineStyle = null;

			// Fills in whether an individual line style applies and, if so, which style to use.
			GetLineDrawingSettings(map, region, layer, ref bIndividualLineStyle, ref lineStyle);

			// Border lines are drawn here only when the layer shows them (GetLayerLineStyle), and only
			// for region layers.
			if (bIndividualLineStyle)
				{
				// Non-region layers return here without drawing border lines.
				if (!(layer is RegionLayer))
					return;
				// Each border coordinate array is drawn as a separate line with the style chosen
				// above.
				for (int i = region.m_listADrawBorderCoords.Count, j = 0; j < i; j++)
					m_rdGDI.DrawPrimitive(
						m_rdGDI.CreateLine(region.m_listADrawBorderCoords[j].ToRenderingType(), false, lineStyle, true), true);
				}
			}

        /// <summary>
        /// Draws the map's cities only when axisX is the map's X axis.
        /// </summary>
        private void WriteMapCitiesForAxis(AxisX axisX)
        {
            ElvaRo.WPF.ChartingMVVM.Maps.Map map = m_viewXY.m_map;
            // With the map off or a rendering optimization other than None, this returns only when
            // `m_iRenderIntensitySeriesBeforeLayerIndex` is -1. Otherwise drawing continues.
            if (map.m_mapType == ElvaRo.WPF.ChartingMVVM.Maps.Map.MapType.Off || map.m_drawOptimization != ElvaRo.WPF.ChartingMVVM.Maps.Map.RenderingOptimization.None)
            {
                if (map.m_iRenderIntensitySeriesBeforeLayerIndex == -1)
                {
                    return;
                }
            }
            if (map.m_axisX == axisX)
            {
                WriteMapCities(map);
            }
        }

        /// <summary>
        /// Draws city markers per population category, then city labels, either all of them or a
        /// set filtered so that no two overlap.
        /// </summary>
        private void WriteMapCities(ElvaRo.WPF.ChartingMVVM.Maps.Map map)
        {
            m_rdGDI.SetClipRect(m_viewXY.m_drawRoundGraphRectInside);
            // One marker set is drawn per population category, so the city location list must have
            // at least as many entries as there are categories. With no location list, no markers
            // are drawn.
            int iIndex = m_viewXY.m_map.m_cityOptions.m_listPopulationCategories.Count;
            if (m_viewXY.m_map.m_listCityShapeLocations == null)
            {
                iIndex = 0;
            }
            for (int i = 0; i < iIndex; i++)
            {
                global::RenderPrimitive geCities = m_rdGDI.CreatePoints(m_viewXY.m_map.m_listCityShapeLocations[i].ToArray().ToRenderingType(), ElvaRo.Common.InternalExtensions.InternalExtensions.ToMarkerSymbolData(m_viewXY.m_map.m_cityOptions.m_listPopulationCategories[i].m_pointStyle), PointColoringTarget.Off, null);
                m_rdGDI.DrawPrimitive(geCities, true);
            }

            // `m_listMapItemNames`, `m_listMapItemNameRectangles`,
            // `m_listMapItemNameRectangleAngles` and `m_listMapItemNameShadows` are parallel lists
            // that share one index.
            int iAnnotationCount = m_listMapItemNames.Count;
            if (!map.m_bOverlapLabels)
            {
                // The non-overlapping label and shadow lists are kept on the map, rebuilt only
                // while map data is dirty, and redrawn from the cache otherwise.
                if (m_bMapDataDirty)
                {
                    map.m_listNonOverlapping = new List<BatchTextDrawItem>(iAnnotationCount);
                    map.m_listNonOverlappingShadow = new List<BatchTextDrawItem>(iAnnotationCount * 8);
                    List<ElvaRo.RenderingDefinitions.RectangleRD> listBounds = new List<ElvaRo.RenderingDefinitions.RectangleRD>(iAnnotationCount);
                    List<double> listAzimut = new List<double>(iAnnotationCount);
                    int iGenerated = 0;
                    // Greedy filter: a label is kept if its rotated bounds intersect none of the
                    // labels already kept, so earlier labels win. Example: if B overlaps A and C
                    // overlaps only B, then A and C are kept, because B was never added.
                    for (int i = 0; i < iAnnotationCount; i++)
                    {
                        BatchTextDrawItem element = m_listMapItemNames[i];
                        ElvaRo.RenderingDefinitions.RectangleRD rdBounds = m_listMapItemNameRectangles[i];
                        double dAzimut = m_listMapItemNameRectangleAngles[i];

                        bool bIntersects = false;
                        for (int j = 0; j < iGenerated; j++)
                        {
                            ElvaRo.RenderingDefinitions.RectangleRD rdBoundsOther = listBounds[j];
                            double dAzimutOther = listAzimut[j];
                            if (MathRoutines.RectangleIntersect(rdBoundsOther, dAzimutOther, rdBounds, dAzimut))
                            {
                                bIntersects = true;
                                break;
                            }
                        }

                        if (!bIntersects)
                        {
                            map.m_listNonOverlapping.Add(element);
                            listBounds.Add(rdBounds);
                            listAzimut.Add(dAzimut);
                            // Shadows are collected only for kept labels. The capacity of eight
                            // per label is a preallocation only.
                            map.m_listNonOverlappingShadow.AddRange(m_listMapItemNameShadows[i].CreateShadowTexts(element));
                            iGenerated++;
                        }
                    }
                }

                // Shadows are drawn before the labels, so they lie beneath them. If the cache has
                // never been built, no labels are drawn here.
                if (map.m_listNonOverlappingShadow != null)
                {
                    if (map.m_listNonOverlappingShadow.Count > 0)
                    {
                        m_rdGDI.DrawTexts(map.m_listNonOverlappingShadow);
                    }
                    m_rdGDI.DrawTexts(map.m_listNonOverlapping);
                }

            }
            else
            {
                // When overlap is allowed, every label and its shadows are drawn, shadows first,
                // with no intersection test.
                List<BatchTextDrawItem> listOverlap = new List<BatchTextDrawItem>(iAnnotationCount * 8);

                for (int i = 0; i < iAnnotationCount; i++)
                {
                    BatchTextDrawItem element = m_listMapItemNames[i];
                    listOverlap.AddRange(m_listMapItemNameShadows[i].CreateShadowTexts(element));
                }

                if (0 < listOverlap.Count)
                {
                    m_rdGDI.DrawTexts(listOverlap);
                }
                m_rdGDI.DrawTexts(m_listMapItemNames);
            }
        }

        #endregion
    }
}
