using AxisScaleType = ElvaRo.WPF.BindableCharting.ScaleType; // m_scaleType's enum under another name
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingDefinitions.InternalExtensions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.SeriesXY;

namespace ElvaRo.WPF.BindableCharting
{
    partial class LightningChart
    {
        /// <summary>
        /// Picks which prepared geometry of an intensity series to draw. sweepPageIndex 0 or 1
        /// selects the buffers ending in 0 or 1, and any other value draws nothing. iDirection 0
        /// draws the main surface, while any other value draws the cross index buffer over the same
        /// page vertex buffer. With isPixelMap set, only an IntensityGridSeries draws, using its
        /// pixel-map draw data; other series types draw nothing on that path.
        /// </summary>
        void DrawIntensitySeriesFill(IntensitySeriesBase isb, int sweepPageIndex, int iDirection, bool isPixelMap)
        {
            if (sweepPageIndex == 0)   //1st
            {
                if (iDirection == 0) //X
                {
                    if (isPixelMap)
                    {
                        if (isb is IntensityGridSeries)
                        {
                            IntensityGridSeries igs = (IntensityGridSeries)isb;
                            // Wrap is the value restored afterwards when the device cannot report
                            // its current addressing modes; the border color then falls back to 0.
                            const TextureAddress defaultTextureAddress = TextureAddress.Wrap;
                            TextureAddress t1 = defaultTextureAddress;
                            TextureAddress t2 = defaultTextureAddress;
                            int iBorderColor = 0;
                            // The current sampler-0 state is read first so that it can be put back
                            // after the pixel map is drawn.
                            if (m_rd.SupportGettingSamplerState())
                            {
                                t1 = (TextureAddress)m_rd.GetSamplerState(0, SamplerState.AddressU);
                                t2 = (TextureAddress)m_rd.GetSamplerState(0, SamplerState.AddressV);
                                iBorderColor = m_rd.GetSamplerState(0, SamplerState.BorderColor);
                            }
                            
                            // Border addressing with a fully transparent border color makes
                            // texture lookups outside the 0..1 range come back transparent instead
                            // of repeating the map's edge texels.
                            m_rd.SetSamplerState(0, SamplerState.AddressU, TextureAddress.Border);
                            m_rd.SetSamplerState(0, SamplerState.AddressV, TextureAddress.Border);
                            m_rd.SetSamplerState(0, SamplerState.BorderColor, 0x00000000);
                            m_rd.DrawWithDrawData(igs.m_ddPixelMap0);

                            // Restoring sampler 0 keeps the border addressing from leaking into
                            // later draws that use the same sampler.
                            m_rd.SetSamplerState(0, SamplerState.AddressU, t1);
                            m_rd.SetSamplerState(0, SamplerState.AddressV, t2);
                            m_rd.SetSamplerState(0, SamplerState.BorderColor, iBorderColor);
                        }
                    }
                    else if (isb.m_vbStaticSurface0 != null)
                    {
                        // A prepared static surface, with its own vertex and index buffers, takes
                        // precedence over the per-page draw data when it exists.
                        m_rd.DrawWithVertexAndIndexBufferData(isb.m_vbStaticSurface0, isb.m_ibStaticSurface0, isb.m_staticSurfaceDrawDataType, isb.m_iVertexStrideSize);
                    }
                    else
                    {
                        // The page index picks one entry of m_ddIntensity0. That entry's list can
                        // be empty, so only its first draw data is drawn, and only when it is
                        // present.
                        int iActivePageIndex = isb.GetAndAddActivePageIndex();
                        if (0 < isb.m_ddIntensity0[iActivePageIndex].ListDrawData.Count)
                            m_rd.DrawWithDrawData(isb.m_ddIntensity0[iActivePageIndex].ListDrawData[0]);
                    }
                }
                else if (isb.m_ibStaticSurfaceCross0 != null)
                {
                    // The cross direction reuses the page-0 vertex buffer with a separate cross
                    // index buffer.
                    m_rd.DrawWithVertexAndIndexBufferData(isb.m_vbStaticSurface0, isb.m_ibStaticSurfaceCross0, isb.m_staticSurfaceDrawDataType, isb.m_iVertexStrideSize);
                }
                else
                {
                    int iActivePageIndex = isb.GetAndAddActivePageIndex();
                    if (isb.m_ddIntensityCross0[iActivePageIndex].ListDrawData.Count > 0)
                        m_rd.DrawWithDrawData(isb.m_ddIntensityCross0[iActivePageIndex].ListDrawData[0]);
                }
            }
            else if (sweepPageIndex == 1)
            {
                // On sweep page 1 the intensity and cross draw data are single objects, not
                // per-page lists, so no active page lookup is made here.
                if (iDirection == 0)
                {
                    if (isPixelMap)
                    {
                        if (isb is IntensityGridSeries)
                        {
                            IntensityGridSeries igs = (IntensityGridSeries)isb;
                            const TextureAddress defaultTextureAddress = TextureAddress.Wrap;
                            TextureAddress t1 = defaultTextureAddress;
                            TextureAddress t2 = defaultTextureAddress;
                            int iBorderColor = 0;
                            if (m_rd.SupportGettingSamplerState())
                            {
                                t1 = (TextureAddress)m_rd.GetSamplerState(0, SamplerState.AddressU);
                                t2 = (TextureAddress)m_rd.GetSamplerState(0, SamplerState.AddressV);
                                iBorderColor = m_rd.GetSamplerState(0, SamplerState.BorderColor);
                            }

                            m_rd.SetSamplerState(0, SamplerState.AddressU, TextureAddress.Border);
                            m_rd.SetSamplerState(0, SamplerState.AddressV, TextureAddress.Border);
                            m_rd.SetSamplerState(0, SamplerState.BorderColor, 0x00000000);
                            m_rd.DrawWithDrawData(igs.m_ddPixelMap1);

                            m_rd.SetSamplerState(0, SamplerState.AddressU, t1);
                            m_rd.SetSamplerState(0, SamplerState.AddressV, t2);
                            m_rd.SetSamplerState(0, SamplerState.BorderColor, iBorderColor);
                        }
                    }
                    else if (isb.m_vbStaticSurface1 != null)
                    {
                        m_rd.DrawWithVertexAndIndexBufferData(isb.m_vbStaticSurface1, isb.m_ibStaticSurface1, isb.m_staticSurfaceDrawDataType, isb.m_iVertexStrideSize);
                    }
                    else
                    {
                        m_rd.DrawWithDrawData(isb.m_ddIntensity1);
                    }
                }
                else if (isb.m_ibStaticSurfaceCross1 != null)
                {
                    m_rd.DrawWithVertexAndIndexBufferData(isb.m_vbStaticSurface1, isb.m_ibStaticSurfaceCross1, isb.m_staticSurfaceDrawDataType, isb.m_iVertexStrideSize);
                }
                else
                {
                    m_rd.DrawWithDrawData(isb.m_ddIntensityCross1);
                }
            }
        }


        /// <summary>
        /// Returns true at the first visible event marker, and false for a null or empty marker
        /// list. This lets a series whose line is hidden or empty still pass the filters below, so
        /// that its markers get drawn.
        /// </summary>
        bool IsAtLeastOneSeriesMarkerVisible(PointLineSeriesBase series)
        {
            int cnt = series.m_listSeriesEventMarkers != null ? series.m_listSeriesEventMarkers.Count : 0;
            for (int i = 0; i < cnt; i++)
                if (series.m_listSeriesEventMarkers[i].m_bVisible)
                    return true;
            return false;
        }



        /// <summary>
        /// Builds line draw data for every line series bound to axisX. It returns without work when
        /// there is no render device or when sweepPageIndex is outside 0..1, and it only calls the
        /// list overload when at least one series passes the filter.
        /// </summary>
        void ComposeLineSeriesDrawData(AxisX axisX, double xAxisMin, double xAxisMax,
            int sweepPageIndex, double firstValueToDraw, int pageCount, bool hasOverlappingScaleBreak)
        {
            if (m_rd == null)
                return;
            if (sweepPageIndex < 0 || 1 < sweepPageIndex)
                return;

            var lLineSeries = m_viewXY.GetLineSeriesOfAxisX(axisX);
            var lLineSeriesFiltered = new System.Collections.Generic.List<PointLineSeriesBase>();
            foreach (var ls in lLineSeries)
            {
                //filter out all invisible series
                if ((ls.m_bVisible && ls.HasPoints()) || IsAtLeastOneSeriesMarkerVisible(ls))
                    lLineSeriesFiltered.Add(ls);

                // Owners are refreshed for every series on the axis, including those the filter
                // drops.
                ls?.SetSubNodeOwners(m_viewXY);
            }

            // The filtered list is handed to the overload that composes each series in turn.
            if (0 < lLineSeriesFiltered.Count)
                ComposeLineSeriesDrawData(lLineSeriesFiltered, pageCount, firstValueToDraw, sweepPageIndex, xAxisMin, xAxisMax, hasOverlappingScaleBreak);
        }


        /// <summary>
        /// Draws the line series of axisX for one sweep page. It returns early for a missing
        /// device, a page index outside 0..1, or no series left after filtering.
        /// </summary>
        void DrawLineSeries(AxisX axisX, double xAxisMin, double xAxisMax, int sweepPageIndex, int pageCount)
        {
            if (m_rd == null)
                return;
            if (sweepPageIndex < 0 || 1 < sweepPageIndex)
                return;

            var lLineSeries = m_viewXY.GetLineSeriesOfAxisX(axisX);
            if (lLineSeries.Count < 1)
                return;

            var lLineSeriesFiltered = new System.Collections.Generic.List<PointLineSeriesBase>();
            foreach (var ls in lLineSeries)
            {
                //filter out all invisible series
                if ((ls.m_bVisible && ls.HasPoints()) || IsAtLeastOneSeriesMarkerVisible(ls))
                    lLineSeriesFiltered.Add(ls);

                ls?.SetSubNodeOwners(m_viewXY);
            }
            if (lLineSeriesFiltered.Count < 1)
                return;



            // The enhanced path is taken when the option is On, or when it is
            // IfNotSupportedByHardware and the device reports no antialias support; any other
            // setting draws the series directly.
            if (!((m_renderOptions.m_renderOptionsViewXY.m_enhancedAA == EnhancedAntiAliasing.On) ||
                 (m_renderOptions.m_renderOptionsViewXY.m_enhancedAA == EnhancedAntiAliasing.IfNotSupportedByHardware && !m_rd.IsAntiAliasSupported())))
            {
                DoDrawLineSeries(lLineSeriesFiltered, sweepPageIndex, axisX, xAxisMin, xAxisMax, false, pageCount);
            }
            else
            {
                // The off-screen texture has the client size, so series drawn into it map pixel
                // for pixel when it is drawn back.
                int iTextureWidth = m_iClientSizeW;
                int iTextureHeight = m_iClientSizeH;

                int iBackupRenderTarget = m_rd.GetRenderTarget();
                // A negative handle means no texture. The cached texture is kept across calls and
                // is only disposed and recreated when its size no longer matches the client size.
                if (0 <= m_renderTargetTextureEnhancedAA && !m_rd.TextureSizeMatch(m_renderTargetTextureEnhancedAA, iTextureWidth, iTextureHeight))
                    ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(this, ref m_renderTargetTextureEnhancedAA);

                if (m_renderTargetTextureEnhancedAA < 0)
                    m_renderTargetTextureEnhancedAA = m_rd.CreateRenderTargetTexture(iTextureWidth, iTextureHeight);
                // Drawing is redirected into the texture; iBackupRenderTarget holds the previous
                // target so it can be restored for the second pass.
                m_rd.SetRenderTarget(0, ref m_renderTargetTextureEnhancedAA, false);

                // The texture is cleared to the graph fill color with alpha 0, or to white when
                // there is no fill, so that pixels with no series on them stay transparent.
                if (m_viewXY.m_fillGraph != null)
                {
                    ColorRD cBackTransparent = ColorRD.FromArgb(0, m_viewXY.m_fillGraph.m_color);
                    m_rd.Clear(cBackTransparent, 0f, 0);
                }
                else
                {
                    m_rd.Clear(ColorRD.White, 0f, 0);
                }

                //1st pass rendering - render to texture
                DoDrawLineSeries(lLineSeriesFiltered, sweepPageIndex, axisX, xAxisMin, xAxisMax, false, pageCount);

                // The current clip rectangle is saved, and the second pass is limited to this
                // axis's clip rectangle for the sweep page.
                RectangleRD rectBackup = m_rd.GetClipRect();
                if (sweepPageIndex == 1)
                    m_rd.SetClipRect(axisX.m_rectClipSweepPage1);
                else
                    m_rd.SetClipRect(axisX.m_rectClipSweepPage0);


                m_rd.CurrentEffectSet(m_rd.LoadEffect(ElvaRo.RenderingDefinitions.EffectFlags.BlurEffect, null));
                
                //Make sure BlurEffect was found
                if (!m_rd.CurrentEffectLoaded())
                {
                    m_rd.SetRenderTarget(0, ref iBackupRenderTarget, true);
                    // The backup handle is set to -1 once it has been passed back to the device.
                    iBackupRenderTarget = -1;
                    m_rd.SetClipRect(rectBackup);
                    DoDrawLineSeries(lLineSeriesFiltered, sweepPageIndex, axisX, xAxisMin, xAxisMax, false, pageCount);
                    m_rd.SetClipRect(rectBackup);
                    m_rd.EnableAntiAlias(false);    //disable antialias
                    return;
                }

                //2nd pass rendering - render texture to graph area with pixel shader
                m_rd.SetRenderTarget(0, ref iBackupRenderTarget, true);
                iBackupRenderTarget = -1;

                // The per-pixel step given to the effect is 1/(size-1); for example, a client
                // width of 801 gives PixelSizeX = 1/800 = 0.00125.
                m_rd.CurrentEffectSetTechnique("EdgeDetect");
                m_rd.CurrentEffectBegin();
                m_rd.CurrentEffectSetValue("PixelSizeX", 1.0f / (iTextureWidth - 1));
                m_rd.CurrentEffectSetValue("PixelSizeY", 1.0f / (iTextureHeight - 1));
                m_rd.CurrentEffectCommitChanges();
                m_rd.CurrentEffectBeginPass(0);

                // The two engine paths differ by one pixel in drawn size: for an 800x600 client,
                // engine 9 draws 799x599, and the other path draws 800x600.
                if (m_iRenderEngine == 9)   //9 = hardware
                {
                    //draw texture to graph area with Directx 9 renderer
                    m_rd.DrawTexture(m_renderTargetTextureEnhancedAA, 0, 0, iTextureWidth - 1, iTextureHeight - 1);
                }
                else
                {
                    //draw texture to graph area with Directx 10/11 renderer
                    m_rd.DrawTexture(m_renderTargetTextureEnhancedAA, 0, 0, iTextureWidth, iTextureHeight);
                }

                // The pass and the effect are ended in the reverse order to how they were begun,
                // before the saved clip rectangle is restored.
                m_rd.CurrentEffectEndPass();
                m_rd.CurrentEffectEnd();

                m_rd.SetClipRect(rectBackup);
            }

            // Antialiasing is switched off after the line series on both paths, so that later
            // drawing starts with it disabled.
            m_rd.EnableAntiAlias(false);    //disable antialias
        }

        /// <summary>
        /// Uploads the palette steps to the current effect as indexed arrays: for each step, the Y
        /// pixel coordinate of its maximum value and its color, followed by the step count. The
        /// sorted scaled list is rebuilt when its count differs from m_listSteps, where a null step
        /// list counts as 0. With divideAlpha set, each color's alpha is halved by integer
        /// division, so 255 becomes 127.
        /// </summary>
        void SetMultiColorPaletteToShader(AxisY axisY, ValueRangePalette palette, bool divideAlpha)
        {
            int c1 = palette.m_listSteps != null ? palette.m_listSteps.Count : 0;
            if (palette.m_listSortedScaledPaletteSteps.Count != c1)
                palette.UpdateSortedScaledPalette();
            int cntPaletteSteps = palette.m_listSortedScaledPaletteSteps.Count;
            for (int i = 0; i < cntPaletteSteps; i++)
            {
                // The parameter names are built per step, for example "PaletteEntryColor[2]" for
                // step index 2.
                string strIdx = i.ToString();
                float yTop = axisY.ValueToCoordNonDPI(palette.m_listSortedScaledPaletteSteps[i].m_dMaxValue);   //drawing here is in NonDPI space
                this.m_rd.CurrentEffectSetValue("PaletteEntryEndYCoordinate[" + strIdx + "]", yTop);
                RenderingDefinitions.ColorRD clr = palette.m_listSortedScaledPaletteSteps[i].m_color;
                if (divideAlpha)
                    clr = RenderingDefinitions.ColorRD.FromArgb(clr.A / 2, clr.R, clr.G, clr.B);
                this.m_rd.CurrentEffectSetValue("PaletteEntryColor[" + strIdx + "]", clr.ToRawColor4());
            }
            // The count tells the effect how many of the array entries above are valid.
            m_rd.CurrentEffectSetValue("MultiColorLinePaletteEntryCount", cntPaletteSteps);
        }

        /// <summary>
        /// Composes draw data for each series in the list in order, with the same page, range and
        /// scale-break arguments for all of them. An empty list does nothing.
        /// </summary>
        void ComposeLineSeriesDrawData( System.Collections.Generic.List<PointLineSeriesBase> listSeries,
            int pageCount, double firstValueToDraw,
            int sweepPageIndex, double xAxisMin, double xAxisMax, bool hasOverlappingScaleBreak)
        {
            int cnt = listSeries.Count;

            if (cnt == 0)
                return;

            for (int i=0; i<cnt; i++)
                DoComposeLineSeriesDD(listSeries[i], sweepPageIndex, xAxisMin, xAxisMax, firstValueToDraw, pageCount, hasOverlappingScaleBreak);
        }

        /// <summary>
        /// Composes draw data for each high-low series in order. An empty list does nothing.
        /// </summary>
        void ComposeHighLowSeriesDrawData(System.Collections.Generic.IList<HighLowSeriesBase> listSeries,
            int pageCount, double firstValueToDraw, int sweepPageIndex, double xAxisMin, double xAxisMax)
        {
            int cnt = listSeries.Count;
            if (cnt == 0)
                return;

            for (int i = 0; i < cnt; i++)
                DoComposeHighLowSeriesDD(listSeries[i], sweepPageIndex, xAxisMin, xAxisMax, firstValueToDraw, pageCount);
        }

        /// <summary>
        /// Composes draw data for each stock series in order, passing axisX through to each one. An
        /// empty list does nothing.
        /// </summary>
        void ComposeStockSeriesDrawData(System.Collections.Generic.IList<StockSeries> listSeries,
            int pageCount, double firstValueToDraw, int sweepPageIndex, AxisX axisX, double xAxisMin, double xAxisMax)
        {
            int cnt = listSeries.Count;
            if (cnt == 0)
                return;

            for (int i = 0; i < cnt; i++)
                DoComposeStockSeriesDD(listSeries[i], sweepPageIndex, axisX, xAxisMin, xAxisMax, firstValueToDraw, pageCount);
        }
        /// <summary>
        /// Draws already composed line series for one sweep page. Any nonzero sweepPageIndex uses
        /// the page-1 clip rectangle and buffers. renderingAtPersistentLayer draws series even when
        /// their m_bVisible is false. Each series that passes the axis and clip checks gets its
        /// stencil set up, then error bars, line, points and event markers drawn in that order.
        /// </summary>
        void DoDrawLineSeries(System.Collections.Generic.List<PointLineSeriesBase> listVisibleSeries, int sweepPageIndex, AxisX axisX, double xAxisMin, double xAxisMax, bool renderingAtPersistentLayer, int pageCount, int visiblePageIndex=-1)
        {

            RectangleRD rectClipAxisSweep;

            if (sweepPageIndex == 0)
                rectClipAxisSweep = axisX.m_rectClipSweepPage0;
            else
                rectClipAxisSweep = axisX.m_rectClipSweepPage1;

            // A first pass over all series brings the sorted palettes up to date and finds the
            // largest step count. A single palette effect is then loaded large enough for every
            // series. If any series needs that effect and it fails to load, nothing at all is
            // drawn.
            int iAllSeriesMaxPaletteSteps = 0;
            bool usePalettedShader = false;
            foreach (PointLineSeriesBase s in listVisibleSeries)
            {
                int c1 = s.m_palette.m_listSteps != null ? s.m_palette.m_listSteps.Count : 0;
                if (s.m_palette.m_listSortedScaledPaletteSteps == null || c1 != s.m_palette.m_listSortedScaledPaletteSteps.Count)
                    s.m_palette.UpdateSortedScaledPalette();
                if (iAllSeriesMaxPaletteSteps < s.m_palette.m_listSortedScaledPaletteSteps.Count)
                    iAllSeriesMaxPaletteSteps = s.m_palette.m_listSortedScaledPaletteSteps.Count;
                usePalettedShader |= s.m_bUsePalette && s.m_palette != null && 0 < c1;
            }
            if (usePalettedShader)
            {
                m_rd.CurrentEffectSet(m_rd.LoadEffect(ElvaRo.RenderingDefinitions.EffectFlags.MultiColorLineEffect, new[] { iAllSeriesMaxPaletteSteps }));
                
                //Make sure effect was found
                if (!m_rd.CurrentEffectLoaded())
                    return;

                m_rd.CurrentEffectSetTechnique("MultiColorLine");
            }

            // Layered is the layout used when the view has no axis layout object.
            YAxesLayout yAxesLayout = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null)
                yAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;


            m_rd.EnableAntiAlias(!m_rd.AntiAliasActive());

            foreach (PointLineSeriesBase series in listVisibleSeries)
            {
                if (series.m_bVisible || renderingAtPersistentLayer)
                {
                    // Series with a negative X or Y axis index are skipped without drawing.
                    if (0 <= series.m_iAssignXAxisIndex && 0 <= series.m_iAssignYAxisIndex)
                    {
                        if (!series.OwnerAndChartValidAndAxesNotNull(m_viewXY))
                            series.SetSubNodeOwners(m_viewXY);

                        // Throws ChartException when the series' X or Y axis cannot be resolved
                        // from its index.
                        if (!m_viewXY.CheckAndUpdateSeriesXAxis(series))
                            throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "Invalid x-axis or index for line series in when making draw data.", false);
                        if (!m_viewXY.CheckAndUpdateSeriesYAxis(series))
                            throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "Invalid y-axis or index for line series in when making draw data.", false);

                        AxisY axisY = series.m_axisY;

                        // When the series has no Y axis reference, the axis is looked up by index
                        // in the view's Y axis list, and the series is skipped when the index is
                        // past the end of that list.
                        if (axisY == null) 
                        {
                            int cntYAxes = m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes.Count : 0;
                            if (cntYAxes <= series.m_iAssignYAxisIndex)
                                continue;

                            axisY = m_viewXY.m_listYAxes[series.m_iAssignYAxisIndex];
                        }

                        if (series.m_axisX != null && !series.m_bCancelRendering) 
                        {
                            // The palette flag is recomputed for each series, so only series that
                            // have palette steps begin the effect. Once begun, the effect is ended
                            // on each path that leaves this block, including the empty-clip skip
                            // below.
                            usePalettedShader = series.m_bUsePalette && series.m_palette != null && (series.m_palette.m_listSteps != null ? series.m_palette.m_listSteps.Count : 0) > 0;
                            if (usePalettedShader)
                            {
                                InitializeMultiColorPaletteShader(axisY, series.m_palette);
                                m_rd.CurrentEffectBegin();
                            }

                            m_rd.EnableAntiAlias(series.m_lineStyle.m_enumAntiAliasing == LineAntialias.Normal);

                            RectangleRD rectClip = rectClipAxisSweep;

                            float topCoord, heightCoord;
                            axisY.GetGraphSegmentTopAndHeight(out topCoord, out heightCoord);

                            // The stack-segment limit applies only in Stacked or Segmented
                            // layouts. The segment rectangle takes its vertical extent from the Y
                            // axis segment and its horizontal extent from the inner graph
                            // rectangle, or from the current page-0 visible X range when the
                            // border is rendered behind series. It is then intersected with the
                            // sweep clip.
                            if (series.m_bLimitYToStackSegment)
                            {
                                if (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented)
                                {
                                    RectangleRD rectSegment = new RectangleRD();
                                    if (m_viewXY.Border.m_RenderBehindSeries == false)
                                        rectSegment = new RectangleRD(m_viewXY.m_drawRoundGraphRectInside.Left, topCoord, m_viewXY.m_drawRoundGraphRectInside.Width, heightCoord);
                                    else
                                    {
                                        AxisRange ar = axisX.m_drawingSettings.ListVisibleRangePage0[axisX.m_iVisibleRangeIndex0];
                                        rectSegment = new RectangleRD(ar.DrawRectangle.X, topCoord, ar.DrawRectangle.Width, heightCoord);
                                    }
                                    rectSegment.Intersect(rectClipAxisSweep);
                                    rectClip = rectSegment;
                                }
                            }

                            // On page 0 the clip is further narrowed to the current visible X
                            // range, when the range index is valid. With
                            // m_bContinuousOverScaleBreak set and a scale break on that range, the
                            // clip is widened by the break gap so the line continues into the gap.
                            // For example, a range at X 100 with width 300 and a gap of 20 clips
                            // to 100..420, or to 80..400 on a reversed axis.
                            if (sweepPageIndex == 0)
                            {
                                int cntXRanges = axisX.m_drawingSettings.ListVisibleRangePage0.Count;
                                if (0<= axisX.m_iVisibleRangeIndex0 && axisX.m_iVisibleRangeIndex0 < cntXRanges)
                                {
                                    AxisRange ar = axisX.m_drawingSettings.ListVisibleRangePage0[axisX.m_iVisibleRangeIndex0];
                                    RectangleRD newClip = ar.DrawRectangle;
                                    if (series.m_bContinuousOverScaleBreak && 0 <= ar.ScaleBreakIndex)
                                    {
                                        float diffToGap = (float)axisX.m_listScaleBreaks[ar.ScaleBreakIndex].m_dGap;
                                        newClip.Width += diffToGap;
                                        if (axisX.m_bReversed)
                                            newClip.X -= diffToGap;
                                    }
                                    newClip.Intersect(rectClip);
                                    rectClip = newClip;
                                }
                            }

                            // A clip of zero or negative width means nothing of the series is
                            // visible; a palette effect begun above is ended before the series is
                            // skipped.
                            if (rectClip.Width <= 0)
                            {
                                if (usePalettedShader)
                                    m_rd.CurrentEffectEnd();
                                continue;
                            }

                            m_rd.SetClipRect(rectClip);


                            //--------2019_05_10---Stencil draw---------------
                            if (series.m_aClipAreas != null && 0 < series.m_aClipAreas.Count) //clip area support
                            {
                                m_rd.ClearStencil(m_colorStencilClear, 0);
                                //draw to stencil
                                m_rd.DrawDataAsStencil(m_ddFillChartStencil);

                                ElvaRo.RenderingEngine.DrawData dd = MakeClipAreasDrawData(series, xAxisMin, xAxisMax, topCoord, heightCoord);
                                m_rd.ClearDataFromStencil(dd);
                                ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref dd);
                            }
                            else
                                series.m_aCombinedClipAreas = null;
                            //---end---2019_05_10---Stencil draw---------------


                            bool hasErrorBars = false;
                            // Only PointLineSeries and FreeformPointLineSeries can have error
                            // bars, and only when X or Y error display is on.
                            if (series is PointLineSeries)
                            {
                                PointLineSeries pls = series as PointLineSeries;
                                hasErrorBars = pls.m_errorBarSettings.m_bShowXError || pls.m_errorBarSettings.m_bShowYError;
                            }
                            else if (series is FreeformPointLineSeries)
                            {
                                FreeformPointLineSeries fpls = series as FreeformPointLineSeries;
                                hasErrorBars = fpls.m_errorBarSettings.m_bShowXError || fpls.m_errorBarSettings.m_bShowYError;
                            }



                            // The palette pass begins before the error bars, so they are drawn
                            // while that pass is active, and they are drawn before the line so the
                            // line lies on top.
                            if (usePalettedShader)
                                m_rd.CurrentEffectBeginPass(0);

                            if (hasErrorBars)
                                DrawPointLineSeriesErrorBars(series, sweepPageIndex, 0.0f, false);

                            m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.AlphaBlendEnable, true);

                            m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.AntialiasedLineEnable, series.m_lineStyle.m_enumAntiAliasing == LineAntialias.Normal);

                            
                            int iActivePageIndex = series.GetActivePageIndex();

                            if ((series.m_bVisible || renderingAtPersistentLayer) && series.m_bLineVisible)
                            {
                                if (sweepPageIndex == 0)
                                {
                                    // In Scrolling mode, the first draw data of the active page is
                                    // drawn as it is. Other modes draw that same data through the
                                    // prepared page-0 vertex buffer when there is one, falling
                                    // back to plain draw data otherwise.
                                    if (axisX.m_enumScrollMode == XAxisScrollMode.Scrolling)
                                    {
                                        if (series.m_ddLineList0[iActivePageIndex].ListDrawData.Count > 0)
                                            m_rd.DrawWithDrawData(series.m_ddLineList0[iActivePageIndex].ListDrawData[0]);
                                    }
                                    else
                                    {
                                        DrawData dd = null;
                                        if (series.m_ddLineList0[iActivePageIndex].ListDrawData.Count > 0)  
                                            dd = series.m_ddLineList0[iActivePageIndex].ListDrawData[0]; 

                                        if (dd != null)
                                        {
                                            if (series.m_vbPage0 != null)
                                                m_rd.DrawWithVertexBufferData(series.m_vbPage0, dd, series.m_iVertexStrideSize);  //assume vertex buffer is filled already
                                            else
                                                m_rd.DrawWithDrawData(dd);   
                                        }
                                    }
                                }
                                else
                                {
                                    // Page 1 keeps a single draw data list, and only its first
                                    // entry is drawn.
                                    if (series.m_ddLineList1.Count > 0)
                                        m_rd.DrawWithDrawData(series.m_ddLineList1[0]);
                                }
                            }

                            // The palette effect is ended before the points are drawn, so points
                            // never use the palette shader.
                            if (usePalettedShader)
                            {
                                m_rd.CurrentEffectEndPass();
                                m_rd.CurrentEffectEnd();
                            }


                            if ((series.m_bVisible || renderingAtPersistentLayer) && series.m_bPointsVisible)
                            {
                                // A non-negative texture handle means the points were rendered to
                                // a bitmap. That bitmap is drawn over the intersection of the
                                // sweep clip and the inner graph rectangle, and the rectangle's
                                // top-left corner is stored on the series. m_bContainsBitmaps
                                // follows whether that texture is still alive.
                                if (0 <= series.m_texturePointsPixels)
                                {
                                    RectangleRD texRect;
                                    if (sweepPageIndex == 0)
                                        texRect = RectangleRD.Intersect(axisX.m_rectClipSweepPage0, m_viewXY.m_drawRoundGraphRectInside);
                                    else
                                        texRect = RectangleRD.Intersect(axisX.m_rectClipSweepPage1, m_viewXY.m_drawRoundGraphRectInside);
                                    series.m_pointTextureTopLeft = new PointFloat(texRect.X, texRect.Y);

                                    m_bContainsBitmaps = !m_rd.IsTextureDisposed(series.m_texturePointsPixels);
                                    // The engine paths differ by one pixel here as well: a 400x300
                                    // rectangle is drawn at 400x300 by engine 9 and at 401x301 by
                                    // the other engines.
                                    if (m_iRenderEngine == 9)   //9 = hardware
                                        m_rd.DrawTexture(series.m_texturePointsPixels, (int)texRect.Left, (int)texRect.Top, (int)texRect.Width, (int)texRect.Height);
                                    else
                                        m_rd.DrawTexture(series.m_texturePointsPixels, (int)texRect.Left, (int)texRect.Top, (int)texRect.Width + 1, (int)texRect.Height + 1);
                                }
                                else
                                {
                                    // Without a point bitmap, the points are drawn from vector
                                    // draw data, with antialiasing taken from the point style.
                                    m_rd.EnableAntiAlias(series.m_pointStyle.m_bAntialiasing);
                                    if (sweepPageIndex == 0)
                                    {
                                        if (series.m_ddPointsList0[iActivePageIndex].ListDrawData.Count > 0)
                                            m_rd.DrawWithDrawData(series.m_ddPointsList0[iActivePageIndex].ListDrawData[0]);
                                    }
                                    else
                                    {
                                        if (series.m_ddPointsList1.Count > 0)
                                            m_rd.DrawWithDrawData(series.m_ddPointsList1[0]);
                                    }
                                }
                            }

                            //-----2014-08-06-Series Event Marker Rendering-----
                            DrawSeriesEventMarkers(xAxisMin, xAxisMax, series, sweepPageIndex, pageCount);

                            //---2019_05_10--Stencil draw--------
                            if (series.m_aClipAreas != null) //clip area support
                                m_rd.DisableStencil();
                            //---end--2019_05_10--Stencil draw---
                        }
                    }
                }
            }


        }

        /// <summary>
        /// Selects a shader variant from the Y axis scale type, its reversal and the palette type,
        /// then uploads the palette steps, the variant index and the palette's Y pixel range to the
        /// current effect, and commits the values. When the palette has no sorted steps, it returns
        /// after choosing the variant and uploads nothing.
        /// </summary>
        private void InitializeMultiColorPaletteShader(AxisY axisY, ValueRangePalette palette)
        {
            // A logarithmic axis with a non-gradient palette uses the linear axis' step-palette shaders.
            // Only gradients have logarithmic variants.
            LineSeriesShaderIndex lineSeriesShaderIndex = LineSeriesShaderIndex.LinearPalettedShaderYAxisNonReversed;
            // Any scale type other than Linear takes the logarithmic branch.
            if (axisY.m_scaleType == AxisScaleType.Linear)
            {
                if (palette.m_type == PaletteType.Gradient)
                    lineSeriesShaderIndex = axisY.m_bReversed ? LineSeriesShaderIndex.LinearGradientShaderYAxisReversed : LineSeriesShaderIndex.LinearGradientShaderYAxisNonReversed;
                else
                    lineSeriesShaderIndex = axisY.m_bReversed ? LineSeriesShaderIndex.StepPalettedShaderYAxisReversed : LineSeriesShaderIndex.StepPalettedShaderYAxisNonReversed;
            }
            else //if logarithmic
            {
                if (palette.m_type == PaletteType.Gradient)
                    lineSeriesShaderIndex = axisY.m_bReversed ? LineSeriesShaderIndex.LogGradientShaderYAxisReversed : LineSeriesShaderIndex.LogGradientShaderYAxisNonReversed;
                else
                    lineSeriesShaderIndex = axisY.m_bReversed ? LineSeriesShaderIndex.StepPalettedShaderYAxisReversed : LineSeriesShaderIndex.StepPalettedShaderYAxisNonReversed;
            }

            if (palette.m_listSortedScaledPaletteSteps.Count < 1)
                return;

            SetMultiColorPaletteToShader(axisY, palette, false);

            m_rd.CurrentEffectSetValue("ShaderIndex", (int)lineSeriesShaderIndex);
            // The minimum coordinate comes from the palette's minimum value, and the maximum from
            // the last entry of the sorted step list; both are converted on axisY in non-DPI pixel
            // space.
            float minCoord = axisY.ValueToCoordNonDPI(palette.m_dMinValue);
            float maxCoord = axisY.ValueToCoordNonDPI(palette.m_listSortedScaledPaletteSteps[palette.m_listSortedScaledPaletteSteps.Count - 1].m_dMaxValue);
            m_rd.CurrentEffectSetValue("PaletteMinYCoordinate", minCoord);
            m_rd.CurrentEffectSetValue("PaletteMaxYCoordinate", maxCoord);
            // The values are committed here, before the caller calls CurrentEffectBegin for the
            // series.
            m_rd.CurrentEffectCommitChanges();
        }
    }
}
