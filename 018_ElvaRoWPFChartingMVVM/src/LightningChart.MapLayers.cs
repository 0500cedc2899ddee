// UpdateAspectRatioAxisRanges and DrawMapTileLayers, under the names the Direct3D frame calls them (LightningChart.XYRendering amxuv,
// LightningChart.RenderFrame: `UpdateAspectRatioAxisRanges()` returning whether an axis range changed, `DrawMapTileLayers(bool above)`).
using System;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Maps;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using static ElvaRo.WPF.ChartingMVVM.Views.View2D;

namespace ElvaRo.WPF.ChartingMVVM
{
    public sealed partial class LightningChart
    {
        private bool UpdateAspectRatioAxisRanges()
        {
            if (m_viewXY != null && m_viewXY.m_zoomPanOptions != null && m_viewXY.m_zoomPanOptions.m_aspectRatio != null)
            {
                AspectRatioOptions aspectRatioOptions = m_viewXY.m_zoomPanOptions.m_aspectRatio;
                if (aspectRatioOptions.m_aspectRatio != ViewAspectRatio.Off &&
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
                        xWPerPixel = Map.NormalizeByLatitude(xWPerPixel, dYMidLatitude);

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
                    if (tileLayer.m_bVisible && tileLayer.m_bAboveVectorMap == bAbove && tileLayer.IsValidRef())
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
        // DrawMapPoweredByText: draws the map credit text, called right after the tile layers at LightningChart.XYRendering's statement. The texts, tile
        // attribution (Map.GetTileAttributions) and annotation members are those of its GDI twin WriteLicenseString
        // (LanneRen_Internal); the annotation is drawn with the Direct3D pass DrawAnnotationXY. The credit annotation is made on
        // the first frame that shows tiles, and the credit links are collected for amxvq.
        private void DrawMapPoweredByText()
        {
            bool bSatelliteTilesFound = false;
            bool bOSMTilesFound = false;
            if (m_viewXY != null && m_viewXY.m_map != null && 0 < m_viewXY.m_map.m_listTileLayers.Count)
            {
                foreach (TileLayer layer in m_viewXY.m_map.m_listTileLayers)
                {
                    if (layer.m_bVisible)
                    {
                        if (layer.m_layerType == TileLayer.LayerType.Satellite)
                            bSatelliteTilesFound = true;
                        else if (layer.m_layerType == TileLayer.LayerType.Street)
                            bOSMTilesFound = true;
                    }
                }
            }
            if (bSatelliteTilesFound || bOSMTilesFound)
            {
                string strContent = "";
                Tuple<string, string, string> attributions = m_viewXY.m_map.GetTileAttributions();
                string strLicense = attributions.Item1;
                if (bSatelliteTilesFound && !bOSMTilesFound)
                    strContent = "SATELLITE MAP TILES " + strLicense;
                if (bOSMTilesFound)
                {
                    if (bSatelliteTilesFound)
                        strContent = "MAP TILES " + strLicense;
                    else
                        strContent = "OSM TILES " + strLicense;
                }
                m_listMapPoweredLinks.Clear();
                if (!string.IsNullOrEmpty(attributions.Item3))
                    m_listMapPoweredLinks.AddRange(attributions.Item3.Split('\n'));
                if (m_annotationMapPowered == null)
                    m_annotationMapPowered = new Annotations.AnnotationXY(m_viewXY, m_viewXY.m_listXAxes != null && m_viewXY.m_listXAxes.Count > 0 ? m_viewXY.m_listXAxes[0] : null, m_viewXY.m_listYAxes != null && m_viewXY.m_listYAxes.Count > 0 ? m_viewXY.m_listYAxes[0] : null);
                m_annotationMapPowered.m_strText = strContent;
                if (m_annotationMapPowered.m_textStyle.FontRef != null)
                    m_annotationMapPowered.m_textStyle.FontRef.Dispose();
                m_annotationMapPowered.m_textStyle.m_fontIndexer = DefaultFonts.Create(FontUsage.AnnotationMapPowered);
                m_annotationMapPowered.m_textStyle.FontRef = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatFont(m_annotationMapPowered.m_textStyle.m_fontIndexer, null);
                m_annotationMapPowered.m_locationCoordSystem = CoordinateSystem.ScreenCoordinates;
                m_annotationMapPowered.m_sizing = AnnotationXYSizing.ScreenCoordinates;
                m_annotationMapPowered.m_shadow.m_bVisible = false;
                m_annotationMapPowered.m_textStyle.m_colorRD = ColorRD.Black;
                m_annotationMapPowered.m_textStyle.m_shadow.m_style = TextShadowStyle.HighContrast;
                m_annotationMapPowered.m_textStyle.m_shadow.m_color = ColorRD.FromArgb(100, 255, 255, 255);
                m_annotationMapPowered.m_bAllowDragging = false;
                m_annotationMapPowered.m_fill.m_enumStyle = RectFillStyle.None;
                m_annotationMapPowered.m_bBorderVisible = false;
                m_annotationMapPowered.m_lineStyleArrow.m_color = ColorRD.Transparent;
                m_annotationMapPowered.SetSubNodeOwners(m_viewXY);

                RectangleRD recTextBounds = amxcp(m_annotationMapPowered.m_strText, m_annotationMapPowered.m_textStyle.m_fontIndexer);
                m_annotationMapPowered.m_sizeScreenCoords = new SizeDoubleXY(m_annotationMapPowered, (double)(recTextBounds.Width + 5), (double)(recTextBounds.Height + 5));
                float fPixelCoordLeft = (float)(m_iClientSizeW - m_viewXY.m_iMarginRight - m_annotationMapPowered.m_sizeScreenCoords.m_dWidth / 2 - 5);
                float fPixelCoordBottom = (float)(m_iClientSizeH - m_viewXY.m_iMarginBottom - (recTextBounds.Height) / 2 - 5);
                m_annotationMapPowered.m_pnLocationScreenCoords = new PointDoubleXY(m_annotationMapPowered, (double)fPixelCoordLeft, (double)fPixelCoordBottom);
                m_annotationMapPowered.m_aIsDrawDataDirty[0] = true;
                DrawAnnotationXY(m_annotationMapPowered.m_axisX.m_dMinimum, m_annotationMapPowered.m_axisX.m_dMaximum, 0, 1, RectangleRD.Empty, m_annotationMapPowered, null);
            }
        }
        // amxvq: the credit annotation's click handler that ViewXY.ButtonClicked calls; it opens the link collected by DrawMapPoweredByText
        // (m_listMapPoweredLinks) in the default browser.
        internal System.Collections.Generic.List<string> m_listMapPoweredLinks = new System.Collections.Generic.List<string>();

        internal void amxvq(object sender, UserInteractiveDeviceEventArgs e)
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
                var startInfo = new System.Diagnostics.ProcessStartInfo()
                {
                    FileName = target,
                    UseShellExecute = true
                };
                System.Diagnostics.Process.Start(startInfo);
            }
            catch (System.ComponentModel.Win32Exception win32ex)
            {
                if (win32ex.ErrorCode == -2147467259)
                    System.Windows.MessageBox.Show(win32ex.Message);
            }
            catch (Exception other_ex) // For anything else, at least show error to the user so that
            {                           // the issue can be reported to the customer service
                System.Windows.MessageBox.Show(other_ex.Message);
            }
        }
    }
}
