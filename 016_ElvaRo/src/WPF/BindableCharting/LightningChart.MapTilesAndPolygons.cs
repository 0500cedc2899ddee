using AxisXScrollMode = ElvaRo.WPF.BindableCharting.XAxisScrollMode; // AxisX.m_enumScrollMode's type
using AntiAliasing = ElvaRo.WPF.BindableCharting.LineAntialias; // LineStyle.m_enumAntiAliasing's type
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using Microsoft.Win32;
using ElvaRo.WPF.BindableCharting.Annotations;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.Maps;
using ElvaRo.WPF.BindableCharting.SeriesXY;
using ElvaRo.WPF.BindableCharting.Titles;
using ElvaRo.WPF.BindableCharting.Views.ViewXY;
using ElvaRo.Common;
using ElvaRo.Common.InternalEnums;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using UserInteractiveDeviceEventArgs = ElvaRo.WPF.BindableCharting.UserInteractiveDeviceEventArgs;
#if !ULTIMATE_LC
#endif
using WinForms = System.Windows.Forms;
using System.Windows.Threading;
using static ElvaRo.WPF.BindableCharting.Views.View2D; // nested ZoomPanState2D

namespace ElvaRo.WPF.BindableCharting
{
    #region LightningChart

    /// <summary>Chart control.</summary>
    public sealed partial class LightningChart :

        ContentControl,
        IWeakEventListener,
        IChartNode,
        IChartNodeInt,
        IDisposable
    {
        private void UpdateAxisAlignSettings(AxisY axisY, AxisLayout axisLayout, bool bRightLoc)
        {
            Alignment alignment = Alignment.Center;
            bool bAssignAlignmentForParts = axisY.m_majorTickStyle != null;

            if (axisLayout.m_YAxisAutoPlacement != YAxisAutoPlacement.Off)
            {
                alignment = bRightLoc ? Alignment.Far : Alignment.Near;
                if (bAssignAlignmentForParts)
                {
                    axisY.m_majorTickStyle.m_enumAlignment = alignment;
                }
                if (axisY.m_minorTickStyle != null)
                    axisY.m_minorTickStyle.m_enumAlignment = alignment;

                axisY.m_dPositionInPercents = (1.0 - alignment.ToDiv()) * 100.0;
                axisY.m_enumAlignment = (AlignmentHorizontal)alignment;
                bAssignAlignmentForParts = true;
            }
            else if (bAssignAlignmentForParts)
                alignment = axisY.m_majorTickStyle.m_enumAlignment;

            if (bAssignAlignmentForParts)
            {
                if (axisLayout.m_bYAxisTitleAutoplacement)
                {
                    if (axisY.m_title != null)
                        axisY.m_title.m_enumHorizAlign = alignment.ToYAxisTitleAlignmentHorizontal();
                    if (axisY.m_units != null)
                        axisY.m_units.m_enumHorizAlign = alignment.ToYAxisTitleAlignmentHorizontal();
                }
            }
        }

        private static int CheckAxisSegmentIndex(AxisLayout axisLayout, int iIndex)
        {
            if (axisLayout.m_listYAxisSegments.Count <= iIndex)
                iIndex = axisLayout.m_listYAxisSegments.Count - 1;
            if (iIndex < 0)
                iIndex = 0;
            return iIndex;
        }

        #region Draw tile layers and UpdateAspectRatioAxisRanges

        private bool UpdateAspectRatioAxisRanges()
        {
            if (m_viewXY != null && m_viewXY.m_zoomPanOptions != null && m_viewXY.m_zoomPanOptions.m_aspectRatio != null)
            {
                AspectRatioOptions aspectRatioOptions = m_viewXY.m_zoomPanOptions.m_aspectRatio;
                if (aspectRatioOptions.m_aspectRatio != ViewAspectRatio.Unconstrained &&
                    0 <= aspectRatioOptions.m_iXAxisIndex && aspectRatioOptions.m_iXAxisIndex < (m_viewXY.m_listXAxes != null ? m_viewXY.m_listXAxes.Count : 0) &&
                    0 <= aspectRatioOptions.m_iYAxisIndex && aspectRatioOptions.m_iYAxisIndex < (m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes.Count : 0))
                {
                    AxisX axisX = m_viewXY.m_listXAxes[aspectRatioOptions.m_iXAxisIndex];
                    AxisY axisY = m_viewXY.m_listYAxes[aspectRatioOptions.m_iYAxisIndex];
                    double dYMidLatitude = (axisY.m_dMaximum + axisY.m_dMinimum) / 2.0;

                    // calculate one pixel aspect ratio of the client
                    double xWPerPixel = ((double)(m_iClientSizeW - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight - 2.0)) /
                        ((double)(m_iClientSizeH - m_viewXY.m_iMarginTop - m_viewXY.m_iMarginBottom - 2.0));

                    // calculate aspect ratio
                    if (aspectRatioOptions.m_aspectRatio == ViewAspectRatio.Manual)
                        xWPerPixel = aspectRatioOptions.m_dManualAspectRatioWH * xWPerPixel;
                    else if (aspectRatioOptions.m_aspectRatio == ViewAspectRatio.AutoLatitude)
                        xWPerPixel = Map.CalcAutolatitudeAspectRatio(xWPerPixel, dYMidLatitude);

                    // calculate new axis ranges
                    double dLenX = axisX.m_dMaximum - axisX.m_dMinimum;
                    double dLenY = axisY.m_dMaximum - axisY.m_dMinimum;
                    double dXMid = (axisX.m_dMaximum + axisX.m_dMinimum) / 2.0;
                    double dYLenIfXWasAdjusted = dLenX;
                    double dXLenIfYWasAdjusted = dLenY;

                    Map map = m_viewXY.m_map;

                    bool bMapZoomOutForce = (map != null && map.m_mapType != Map.MapType.Off && map.m_bZoomOut);

                    if ((m_viewXY.ZoomPanState == ZoomPanState2D.Panning || axisY.m_enumMouseActionState == AxisXYBase.AxisAction.DraggingAxis) || bMapZoomOutForce)
                    {
                        // zoom or pan w/handle : apply aspect ratio to the biggest limit so that the 
                        // view always kind of stays inside the proposed range.
                        if (map != null)
                        {
                            if (bMapZoomOutForce)
                            {
                                dYLenIfXWasAdjusted = dLenX;
                                dXLenIfYWasAdjusted = dLenY;
                                map.m_bZoomOut = false;
                            }
                            else if (xWPerPixel < 1.0)
                                dXLenIfYWasAdjusted = dLenX / xWPerPixel;
                            else
                                dYLenIfXWasAdjusted = dLenY * xWPerPixel;
                        }
                    }
                    else // between above 2 special cases, adjust smaller limit
                        if (Math.Abs(m_iLastWidthOnAspectRatio - m_iClientSizeW) < Math.Abs(m_iLastHeightOnAspectRatio - m_iClientSizeH))
                            dXLenIfYWasAdjusted = dLenX / xWPerPixel;
                        else
                            dYLenIfXWasAdjusted = dLenY * xWPerPixel;
                    m_iLastWidthOnAspectRatio = m_iClientSizeW;
                    m_iLastHeightOnAspectRatio = m_iClientSizeH;

                    bool bXToBeChanged = axisX.m_dMaximum != dXMid + dYLenIfXWasAdjusted / 2.0 || axisX.m_dMinimum != dXMid - dYLenIfXWasAdjusted / 2.0;
                    bool bYToBeChanged = axisY.m_dMaximum != dYMidLatitude + dXLenIfYWasAdjusted / 2.0 || axisY.m_dMinimum != dYMidLatitude - dXLenIfYWasAdjusted / 2.0;

                    // assign new values to axis ranges
                    if (bXToBeChanged)
                    {
                        axisX.FreeDrawData();
                        axisX.m_dMaximum = dXMid + dYLenIfXWasAdjusted / 2.0;
                        axisX.m_dMinimum = dXMid - dYLenIfXWasAdjusted / 2.0;
                        axisX.SetCurrentValue(AxisX.MaximumProperty, axisX.m_dMaximum);
                        axisX.SetCurrentValue(AxisX.MinimumProperty, axisX.m_dMinimum);
                    }

                    if (bYToBeChanged)
                    {
                        axisY.FreeDrawData();
                        axisY.m_dMaximum = dYMidLatitude + dXLenIfYWasAdjusted / 2.0;
                        axisY.m_dMinimum = dYMidLatitude - dXLenIfYWasAdjusted / 2.0;
                    }

                    bool bEventResultX = false;
                    if (bXToBeChanged)
                        axisX.RaiseRangeChangedEvent(ref bEventResultX);
                    bool bEventResultY = false;
                    if (bYToBeChanged)
                        axisY.RaiseRangeChangedEvent(ref bEventResultY);
                    return bEventResultX | bEventResultY;
                }
            }
            return false;
        }

        private void DrawMapTileLayers(bool bAbove)
        {
            if (m_viewXY != null && m_viewXY.m_map != null && m_viewXY.m_map.m_listTileLayers != null && m_viewXY.m_map.m_listTileLayers.Count > 0)
            {
                TextureAddress addrU = TextureAddress.Wrap;
                TextureAddress addrV = TextureAddress.Wrap;

                bool bSamplerChanged = false;
                if (m_rd.SupportGettingSamplerState())
                {
                    addrU = (TextureAddress)m_rd.GetSamplerState(0, SamplerState.AddressU);
                    addrV = (TextureAddress)m_rd.GetSamplerState(0, SamplerState.AddressV);
                    bSamplerChanged = true;
                }
                m_rd.SetSamplerState(0, SamplerState.AddressU, TextureAddress.Clamp);
                m_rd.SetSamplerState(0, SamplerState.AddressV, TextureAddress.Clamp);

                m_rd.SetClipRect(m_viewXY.m_drawRoundGraphRectInside);

                object handle = m_rd.LoadEffect(EffectFlags.BlurEffect, null);

                m_rd.CurrentEffectSet(handle);
                m_rd.CurrentEffectSetTechnique("MultiplyAlpha");
                foreach (TileLayer tileLayer in m_viewXY.m_map.m_listTileLayers)
                {
                    if (tileLayer.m_bVisible && tileLayer.m_bAboveVectorMap == bAbove && tileLayer.HasLicenseData())
                    {
                        bool bUseAlpha = tileLayer.m_iAlphaLevel < 255;
                        if (bUseAlpha)
                        {
                            m_rd.CurrentEffectBegin();
                            m_rd.CurrentEffectSetValue("AlphaFactor", tileLayer.m_iAlphaLevel / 255f);
                            m_rd.CurrentEffectCommitChanges();
                            m_rd.CurrentEffectBeginPass(0);
                        }

                        tileLayer.Draw(true);

                        if (bUseAlpha)
                        {
                            m_rd.CurrentEffectEndPass();
                            m_rd.CurrentEffectEnd();
                        }
                    }
                }

                if (bSamplerChanged)
                {
                    m_rd.SetSamplerState(0, SamplerState.AddressU, addrU);
                    m_rd.SetSamplerState(0, SamplerState.AddressV, addrV);
                }
            }
        }

        #endregion


        #region Draw annotations MapPowered

        private void DrawMapPoweredByText()
        {
            bool bSatelliteData = false, bStreetData = false;
            if (m_viewXY != null && m_viewXY.m_map != null && m_viewXY.m_map.m_listTileLayers.Count > 0)
            {
                foreach (TileLayer tileLayer in m_viewXY.m_map.m_listTileLayers)
                {
                    if (tileLayer.m_bVisible && tileLayer.HasLicenseData())
                    {
                        if (tileLayer.m_layerType == TileLayer.LayerType.Satellite)
                            bSatelliteData = true;
                        else if (tileLayer.m_layerType == TileLayer.LayerType.Street)
                            bStreetData = true;
                    }
                }
            }
            if (bSatelliteData || bStreetData)
            {
                string strMapPowered = "";

                var copyrightInformation = m_viewXY.m_map.GetCopyrightForAllLayers();

                if (bSatelliteData && !bStreetData)
                    strMapPowered = "Satellite data " + copyrightInformation.Item1;
                if (bStreetData)
                {
                    if (bSatelliteData)
                        strMapPowered = "Street/Satellite data " + copyrightInformation.Item1;
                    else
                        strMapPowered = "Street data " + copyrightInformation.Item1;
                }

                m_listMapPoweredLinks.Clear();
                if (!string.IsNullOrEmpty(copyrightInformation.Item3))
                    m_listMapPoweredLinks.AddRange(copyrightInformation.Item3.Split('\n'));

                // Nothing else creates the credit annotation: it is made on the first frame that shows licensed tiles.
                if (m_annotationMapPowered == null)
                    m_annotationMapPowered = new Annotations.AnnotationXY(m_viewXY, m_viewXY.m_listXAxes != null && m_viewXY.m_listXAxes.Count > 0 ? m_viewXY.m_listXAxes[0] : null, m_viewXY.m_listYAxes != null && m_viewXY.m_listYAxes.Count > 0 ? m_viewXY.m_listYAxes[0] : null);
                m_annotationMapPowered.m_strText = strMapPowered;

                if (m_annotationMapPowered != null)
                {
                    if (m_annotationMapPowered.m_textStyle.m_fontRef != null)
                        m_annotationMapPowered.m_textStyle.m_fontRef.Dispose();

                    m_annotationMapPowered.m_textStyle.m_font = DefaultFonts.Create(FontUsage.AnnotationMapPowered);
                    m_annotationMapPowered.m_textStyle.m_fontRef = m_annotationMapPowered.m_textStyle.m_font.ToPlatFont(null);
                    m_annotationMapPowered.m_locationCoordSystem = CoordinateSystem.ScreenCoordinates;
                    m_annotationMapPowered.m_sizing = AnnotationXYSizing.ScreenCoordinates;
                    m_annotationMapPowered.m_shadow.m_bVisible = false;
                    m_annotationMapPowered.m_textStyle.m_color = ColorRD.Black;
                    m_annotationMapPowered.m_textStyle.m_shadow.m_style = TextShadowStyle.HighContrast;
                    m_annotationMapPowered.m_textStyle.m_shadow.m_contrastColor = ColorRD.FromArgb(100, 255, 255, 255);
                    m_annotationMapPowered.m_bAllowDragging = false;
                    m_annotationMapPowered.m_bUserInteraction = false;
                    m_annotationMapPowered.m_fill.m_enumStyle = RectFillStyle.None;
                    m_annotationMapPowered.m_bBorderVisible = false;
                    m_annotationMapPowered.m_lineStyleArrow.m_color = ColorRD.Transparent;
                    m_annotationMapPowered.m_axisX = (m_viewXY.m_listXAxes != null ? m_viewXY.m_listXAxes[0] : null);
                    this.m_annotationMapPowered.SetSubNodeOwners(m_viewXY);
                }

                RectangleRD textRect = m_measureString(m_annotationMapPowered.m_strText, m_annotationMapPowered.m_textStyle.m_font);

                m_annotationMapPowered.m_sizeScreenCoords = new SizeDoubleXY(m_annotationMapPowered,
                                                                             (textRect.Width + 5),
                                                                             (textRect.Height + 5));

                float fMapPoweredX =
                    (float)(this.m_iClientSizeW - this.m_viewXY.m_iMarginRight - this.m_annotationMapPowered.m_sizeScreenCoords.m_dWidth / 2.0 - 5);

                float fMapPoweredY = this.m_iClientSizeH - this.m_viewXY.m_iMarginBottom - textRect.Height / 2.0f - 5;

                m_annotationMapPowered.m_pnLocationScreenCoords = new PointDoubleXY(m_annotationMapPowered, fMapPoweredX, fMapPoweredY);
                m_annotationMapPowered.m_aIsDrawDataDirty[0] = true;
                DrawAnnotation(m_annotationMapPowered.m_axisX.m_dMinimum,
                               m_annotationMapPowered.m_axisX.m_dMaximum,
                               0, 1, RectangleRD.Empty, m_annotationMapPowered, null);
            }
        }

        internal void m_annotationMapPowered_MouseClick(object sender, UserInteractiveDeviceEventArgs e)
        {
            foreach (string link in m_listMapPoweredLinks)
            {
                if (!string.IsNullOrEmpty(link))
                    OpenDefaultBrowser(link);
            }
        }

        private static void OpenDefaultBrowser(string target)
        {
            try
            {
                var startInfo = new ProcessStartInfo()
                {
                    FileName = target,
                    UseShellExecute = true
                };
                Process.Start(startInfo);
            }
            catch (System.ComponentModel.Win32Exception win32ex)
            {
                if (win32ex.ErrorCode == -2147467259)
                    MessageBox.Show(win32ex.Message);
            }
            catch (Exception other_ex) // For anything else, at least show error to the user so that 
            {                           // the issue can be reported to the customer service
                MessageBox.Show(other_ex.Message);
            }
        }

        #endregion

        private void DrawPolygonSeries(AxisX axisX,
            SeriesDrawingOrderFilter filter,
    double xMinimum,
    double xMaximum,
    int sweepPageIndex,
    RectangleRD clipRect,
    bool hasOverlappingScaleBreak)
        {
            if (filter == SeriesDrawingOrderFilter.Default)
                m_viewXY.m_listPolygonSeriesTitles.Clear();
            int iCount = (m_viewXY.m_listPolygonSeries != null ? m_viewXY.m_listPolygonSeries.Count : 0);
            if (iCount < 1)
                return;

            m_rd.SetClipRect(clipRect);
            bool bAntialiasEnabled = m_rd.AntiAliasActive();

            RectangleRD rectWithoutScaleBreak = new RectangleRD(clipRect.X, clipRect.Y, clipRect.Width, clipRect.Height);

            YAxesLayout yAxesLayout = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null)
                yAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
            m_rd.SetRenderState(RenderState.CullMode, Cull.None);

            for (int i = 0; i < iCount; i++)
            {
                // Draw polygon
                PolygonSeries polygonSeries = m_viewXY.m_listPolygonSeries[i];
                if (polygonSeries.m_iActualPointCount == 0)
                    continue;
                if (polygonSeries.m_iAssignXAxisIndex < 0 || polygonSeries.m_iAssignYAxisIndex < 0)
                    continue;

                // ensure polygon series has proper axis references
                if (!polygonSeries.OwnerAndChartValidAndAxesNotNull(m_viewXY))
                    polygonSeries.SetSubNodeOwners(m_viewXY);

                if (!m_viewXY.CheckAndUpdateSeriesXAxis(polygonSeries))
                    throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "Invalid x-axis or index for polygon in when trying to draw.", false);
                if (!m_viewXY.CheckAndUpdateSeriesYAxis(polygonSeries))
                    throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "Invalid y-axis or index for polygon in when trying to draw.", false);

                if (polygonSeries.m_axisX != null && polygonSeries.m_axisY != null)
                {
                    if (filter == SeriesDrawingOrderFilter.Default && polygonSeries.m_bBehind == false)
                        continue;
                    else if (filter != SeriesDrawingOrderFilter.Default && polygonSeries.m_bBehind != false)
                        continue;
                    if (!polygonSeries.m_bVisible)
                    {
                        m_viewXY.m_autoLabelLocator.RemoveTitle(polygonSeries.m_title);
                        continue;
                    }

                    bool bCustomOrDefault = false;
                    polygonSeries.RaiseBeforeSeriesRenderingEvent(ref bCustomOrDefault);
                    if (polygonSeries.m_axisX != axisX || bCustomOrDefault)
                        continue;

                    // get pixel coordinates of current y-axis
                    float fTopY, fSegmentHeightY;
                    polygonSeries.m_axisY.GetGraphSegmentTopAndHeight(out fTopY, out fSegmentHeightY);

                    // do not use full graph area, but graph segment of the current y-axis
                    clipRect = rectWithoutScaleBreak;
                    if (polygonSeries.m_bLimitYToStackSegment)
                    {
                        if (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented)
                        {
                            // clip stacked axis so that it doesn't render outside stacked axis area
                            clipRect = new RectangleRD(rectWithoutScaleBreak.Left, fTopY, rectWithoutScaleBreak.Width, fSegmentHeightY);
                            clipRect.Intersect(rectWithoutScaleBreak);
                        }
                    }

                    m_rd.SetClipRect(clipRect);
                    m_rd.EnableAntiAlias(polygonSeries.m_bAntialias);

                    bool bPolygonBlinked = false;
                    if (polygonSeries.IsHighlighted() && m_fillBlinkOnPolygon != null)
                    {
                        if (polygonSeries.m_mouseHighlight == Highlight.Blink)
                        {
                            polygonSeries.m_bIsDrawnHighlighted = true;
                            m_fillBlinkOnPolygon.m_color = m_colorBlinkOnSeriesXY;
                            m_iActiveEffectCount++;
                            bPolygonBlinked = true;
                        }
                        else
                        {
                            polygonSeries.m_bIsDrawnHighlighted = true;
                            m_fillBlinkOnPolygon.m_color = polygonSeries.m_colorSimpleHighlight;
                        }
                    }
                    else
                        polygonSeries.m_bIsDrawnHighlighted = false;

                    // Rebuild data buffers if necessary
                    bool bRebuild = bPolygonBlinked || polygonSeries.m_bRefreshDraw || axisX.m_enumScrollMode != AxisXScrollMode.None
                        || (sweepPageIndex == 0 && polygonSeries.m_ddFillStencil0.Count < 1)
                        || (sweepPageIndex == 1 && polygonSeries.m_ddFillStencil1 == null);

                    if (!bRebuild && hasOverlappingScaleBreak && sweepPageIndex == 0 && 0 <= axisX.m_iVisibleRangeIndex0)
                        //When VisibleRange0 is used and there is overlapping Scalebreak all renderings are split in two parts and
                        //must be rebuild on both passes. Otherwise DrawData may overlap causing rendering error on some graphic cards in 3D mode
                        bRebuild = true;

                    if (bRebuild)
                        polygonSeries.RebuildDrawData(fTopY, fSegmentHeightY, xMinimum, xMaximum, sweepPageIndex, clipRect);

                    if (polygonSeries.m_bDataVisible)
                    {
                        int index = polygonSeries.GetActivePageIndex();

                        m_rd.ClearStencil(m_colorStencilClear, 0);
                        bool bThisSeriesIsHighlighted = polygonSeries.IsHighlighted();
                        DrawData dd = null;
                        if (polygonSeries.m_aClipAreas != null)
                        {
                            dd = MakeClipAreasDrawData(polygonSeries, xMinimum, xMaximum, fTopY, fSegmentHeightY);
                        }
                        else
                            polygonSeries.m_aCombinedClipAreas = null;

                        {
                            if (sweepPageIndex == 0)
                            {
                                if (0 <= index)
                                {
                                    if (polygonSeries.m_ddFillStencil0 != null && polygonSeries.m_ddFillStencil0.Count > 0 && polygonSeries.m_ddFillStencil0[index].ListDrawData.Count > 0)
                                        m_rd.DrawDataAsStencil(polygonSeries.m_ddFillStencil0[index].ListDrawData[0]);
                                    if (polygonSeries.m_ddBorder0FillWidth1 != null && polygonSeries.m_ddBorder0FillWidth1.Count > 0 && polygonSeries.m_ddBorder0FillWidth1[index].ListDrawData.Count > 0)
                                        m_rd.DrawDataAsStencil(polygonSeries.m_ddBorder0FillWidth1[index].ListDrawData[0]);

                                    if (dd != null)
                                        m_rd.ClearDataFromStencil(dd);
                                    

                                    DrawRectFill(polygonSeries.m_rectFill0[index], polygonSeries.m_fill, false, clipRect);
                                    // Blink on?
                                    if (bThisSeriesIsHighlighted == true)
                                        DrawRectFill(polygonSeries.m_rectFill0[index], m_fillBlinkOnPolygon, false, clipRect);
                                }
                            }
                            else
                                if (polygonSeries.m_ddFillStencil1 != null)
                            {
                                m_rd.DrawDataAsStencil(polygonSeries.m_ddFillStencil1);
                                m_rd.DrawDataAsStencil(polygonSeries.m_ddBorder1FillWidth1);

                                // Cut holes in stencil on areas defined by clip areas
                                if (dd != null)
                                    m_rd.ClearDataFromStencil(dd);

                                DrawRectFill(polygonSeries.m_rectFill1, polygonSeries.m_fill, false, clipRect);
                                // Blink on?
                                if (bThisSeriesIsHighlighted)
                                    DrawRectFill(polygonSeries.m_rectFill1, m_fillBlinkOnPolygon, false, clipRect);
                            }
                        }
                        DrawData.DisposeAndNull(ref dd);

                        polygonSeries.m_bIsDrawnHighlighted = bThisSeriesIsHighlighted;
                        {
                            DrawData dataBorder = null;
                            if (sweepPageIndex == 0)
                            {
                                if (polygonSeries.m_ddBorder0 != null && polygonSeries.m_ddBorder0.Count > 0 && polygonSeries.m_ddBorder0[index].ListDrawData.Count > 0)
                                    dataBorder = polygonSeries.m_ddBorder0[index].ListDrawData[0];
                            }
                            else
                                if (sweepPageIndex == 1 && polygonSeries.m_ddBorder1 != null)
                                dataBorder = polygonSeries.m_ddBorder1;

                            if (dataBorder != null)
                            {
                                m_rd.EnableAntiAlias(polygonSeries.m_lineStyle.m_enumAntiAliasing != AntiAliasing.None);
                                m_rd.DrawWithDrawData(dataBorder);
                            }
                            m_rd.DisableStencil();
                        }

                        {
                            if (polygonSeries.m_bDataVisible && polygonSeries.m_title.m_bVisible)
                            {
                                bool bTitleAddedToAL0 = polygonSeries.m_title.m_bAutoPlacement &&
                                    m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement;

                                #region Get pointscreen coordinates and assign values to variables

                                PolygonSeriesTitle polyTitle = polygonSeries.m_title;
                                Alignment alignVertNew = Alignment.Center;
                                Alignment alignHorNew = Alignment.Center;

                                bool bInsetForBorderWidth = polyTitle.m_border.m_style == BorderType.Outer;
                                float fInsetWidth = (float)polyTitle.m_border.m_dWidth;
                                SharedFont font = polyTitle.m_font;

                                if (polyTitle.m_rectTextMeasured == RectangleRD.Empty)
                                    polyTitle.m_rectTextMeasured = m_measureString(polyTitle.m_strTitleText, font);

                                float fX = 0, fY = 0;
                                RectangleRD rectFill = polygonSeries.m_rectFill0[index];

                                if (sweepPageIndex == 1)
                                    rectFill = polygonSeries.m_rectFill1;
                                if (polygonSeries.m_title.m_enumHorizAlign == PolygonTitleAlignmentHorizontal.Left)
                                {
                                    fX = rectFill.Left;
                                    if (bInsetForBorderWidth)
                                        fX += fInsetWidth;
                                }
                                else
                                    if (polygonSeries.m_title.m_enumHorizAlign == PolygonTitleAlignmentHorizontal.Right)
                                {
                                    fX = rectFill.Left + rectFill.Width;
                                    if (bInsetForBorderWidth)
                                        fX -= fInsetWidth;
                                }
                                else if (polygonSeries.m_title.m_enumHorizAlign == PolygonTitleAlignmentHorizontal.Center)
                                {
                                    fX = rectFill.Left + rectFill.Width / 2;
                                    alignHorNew = Alignment.Center;
                                }
                                else if (polygonSeries.m_title.m_enumHorizAlign == PolygonTitleAlignmentHorizontal.CenterOfGravity)
                                {
                                    fX = polygonSeries.m_pnCenterOfGravity.X;
                                    alignHorNew = Alignment.Center;
                                }

                                if (polygonSeries.m_title.m_enumVertAlign == PolygonTitleAlignmentVertical.Top)
                                {
                                    fY = rectFill.Top;
                                    if (bInsetForBorderWidth)
                                        fY += fInsetWidth;

                                    if (polygonSeries.m_bLimitYToStackSegment && fY < fTopY) //Check that title isn't drawn outside of the stack segment 
                                        fY = fTopY + polyTitle.m_rectTextMeasured.Height / 2f;

                                    alignVertNew = Alignment.Far;
                                }
                                else if (polygonSeries.m_title.m_enumVertAlign == PolygonTitleAlignmentVertical.Bottom)
                                {
                                    fY = rectFill.Top + rectFill.Height;
                                    if (bInsetForBorderWidth)
                                        fY -= fInsetWidth;

                                    if (polygonSeries.m_bLimitYToStackSegment && fTopY + fSegmentHeightY < fY) //Check that title isn't drawn outside of the stack segment 
                                        fY = fTopY + fSegmentHeightY - polyTitle.m_rectTextMeasured.Height / 2f;

                                    alignVertNew = Alignment.Near;
                                }
                                else if (polygonSeries.m_title.m_enumVertAlign == PolygonTitleAlignmentVertical.Center)
                                {
                                    fY = rectFill.Top + rectFill.Height / 2;
                                    if (polygonSeries.m_bLimitYToStackSegment)
                                    {
                                        //Check that title isn't drawn outside of the stack segment
                                        float s = polyTitle.m_rectTextMeasured.Height / 2f;
                                        if (fY < fTopY + s)
                                            fY = fTopY + s;
                                        else if (fTopY + fSegmentHeightY - s < fY)
                                            fY = fTopY + fSegmentHeightY - s;
                                    }
                                    alignVertNew = Alignment.Center;
                                }
                                else if (polygonSeries.m_title.m_enumVertAlign == PolygonTitleAlignmentVertical.CenterOfGravity)
                                {
                                    fY = polygonSeries.m_pnCenterOfGravity.Y;
                                    alignVertNew = Alignment.Center;
                                }

                                fX += polyTitle.m_offset.m_iX;
                                fY += polyTitle.m_offset.m_iY;

                                PointFloat pnTitleCenter = new PointFloat(fX, fY);

                                if (polyTitle.m_bDraggedByUser)
                                {
                                    pnTitleCenter = CalculateDraggedTitleLocation(polyTitle,
                                            ref alignVertNew, ref alignHorNew);
                                }

                                #endregion Get pointscreen coordinates and assign values to variables

                                BatchTextDrawItem bti_Temp = new BatchTextDrawItem(
                         polygonSeries,
                         polyTitle,
                         polyTitle.m_strTitleText,
                         (new PointFloat(pnTitleCenter.X, pnTitleCenter.Y)).ToRenderingType(),
                         font,
                         polyTitle.m_color,
                         (ElvaRo.RenderingDefinitions.Alignment)alignHorNew,
                         (ElvaRo.RenderingDefinitions.Alignment)alignVertNew,
                         polyTitle.m_dAngle,
                         ref polyTitle.m_rectTextMeasured
                         );

                                PointFloat pnTitleCenter2 = CalcCenterPointOfBatchTextDrawItem(bti_Temp, m_measureString).ToChartType();

                                RectangleRD rectTitle = new RectangleRD(
                         pnTitleCenter2.X - polyTitle.m_rectTextMeasured.Width / 2, pnTitleCenter2.Y - polyTitle.m_rectTextMeasured.Height / 2,
                         polyTitle.m_rectTextMeasured.Width, polyTitle.m_rectTextMeasured.Height);

                                polyTitle.m_rectDraw = new RectangleRD((float)(int)rectTitle.Left, (float)(int)rectTitle.Top,
                                    (float)(int)rectTitle.Width, (float)(int)rectTitle.Height);
                                polyTitle.m_rectDrawDX = polyTitle.m_rectDraw;
                                polyTitle.UpdateDrawRectWPF();
                                if (bTitleAddedToAL0 && (polyTitle.m_bDraggedByUser == false))
                                    m_viewXY.m_autoLabelLocator.AddItem(new AutoLabelItem(bti_Temp));
                                else	// Not drawn using the autoplacement, renders always near design time position:
                                {
                                    m_viewXY.m_listPolygonSeriesTitles.Add(bti_Temp);
                                }
                            }
                            else
                                m_viewXY.m_autoLabelLocator.RemoveTitle(polygonSeries.m_title);
                        }
                    }
                    else
                        m_viewXY.m_autoLabelLocator.RemoveTitle(polygonSeries.m_title);
                }
            }
            m_rd.EnableAntiAlias(bAntialiasEnabled);
        }
    }
}
#endregion
