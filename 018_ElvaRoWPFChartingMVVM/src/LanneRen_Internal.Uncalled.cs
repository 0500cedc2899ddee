// Out of the build: first-commit method bodies of LanneRen_Internal.cs replaced by 016's (method-level join), kept verbatim.
// Each is a rewrite on members declared nowhere; the built method of the same name takes 016's body.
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
	public sealed partial class LightningChart
	{
			// WriteMapRegion (first commit)
        private void WriteMapRegion(ElvaRo.WPF.ChartingMVVM.Maps.Map map, ElvaRo.WPF.ChartingMVVM.Maps.MapLayer layer,
             bool bFilled, bool bPaintHatching, bool bBorderVisible,
             ElvaRo.WPF.ChartingMVVM.Maps.Region region)
        {
            // A region with no point rings draws nothing; the ring loops below rely on there being
            // at least one ring.
            if (region.m_listADrawBorderCoords == null || region.m_listADrawBorderCoords.Count == 0)
            {
                return;
            }
            m_rdGDI.SetClipRect(m_viewXY.m_drawRoundGraphRectInside);
            float fTop = 0;
            float fHeight = 0;
            map.m_axisY.GetGraphSegmentTopAndHeight(out fTop, out fHeight);
            ElvaRo.WPF.ChartingMVVM.Fill fillRegion;

            if (bFilled)
            {
                fillRegion = null;
                switch (layer.m_layerType)
                {
                    case ElvaRo.WPF.ChartingMVVM.Maps.MapLayer.LayerType.Lake:
                        if ((layer as ElvaRo.WPF.ChartingMVVM.Maps.RegionLayer).m_drawStyleRegion == ElvaRo.WPF.ChartingMVVM.Maps.Map.DrawStyle.Options)
                        {
                            fillRegion = map.m_lakeOptions.m_fill;
                        }
                        break;
                    case ElvaRo.WPF.ChartingMVVM.Maps.MapLayer.LayerType.Land:
                        if ((layer as ElvaRo.WPF.ChartingMVVM.Maps.RegionLayer).m_drawStyleRegion == ElvaRo.WPF.ChartingMVVM.Maps.Map.DrawStyle.Options)
                        {
                            fillRegion = map.m_landOptions.m_fill;
                        }
                        break;
                    case ElvaRo.WPF.ChartingMVVM.Maps.MapLayer.LayerType.Other:
                        if ((layer as ElvaRo.WPF.ChartingMVVM.Maps.RegionLayer).m_drawStyleRegion == ElvaRo.WPF.ChartingMVVM.Maps.Map.DrawStyle.Options)
                        {
                            fillRegion = map.m_otherOptions.m_fill;
                        }
                        break;
                }


                // The layer options fill is used only when the region layer's draw style is
                // Options; in every other case the region's own fill applies.
                if (fillRegion == null)
                {
                    fillRegion = region.m_fillArea;
                }
                m_rdGDI.ResetClipPaths();

                float fMarginX = -m_rectForVectorPrint.Left;
                float fMarginY = -m_rectForVectorPrint.Top;
                float width = m_iClientSizeW;
                float height = m_iClientSizeH;

                // When printing, the band size comes from the paper, with width and height swapped
                // for landscape, and the origin is offset by amwzs. On screen the chart margins
                // are the origin.
                if (m_pageSettingsForVectorPrint != (System.Drawing.Printing.PageSettings)null)
                {
                    width = (float)m_pageSettingsForVectorPrint.PaperSize.Width;
                    height = (float)m_pageSettingsForVectorPrint.PaperSize.Height;
                    if (m_pageSettingsForVectorPrint.Landscape)
                    {
                        float fVal = width;
                        width = height;
                        height = fVal;
                    }
                }
                else
                {
                    fMarginX = m_viewXY.m_iMarginLeft;
                    fMarginY = m_viewXY.m_iMarginTop;
                }

                // These are four white bands over the top, bottom, left and right margins, each
                // reaching 1 pixel into the plot edge. Without page settings the top band starts
                // at the top margin, so with m_iMarginTop 40 it covers only y 40..41.
                RectangleRD rectangleTop = new RectangleRD(fMarginX, fMarginY, width, -fMarginY + (float)m_viewXY.m_iMarginTop + (float)1);
                RectangleRD rectangleBottom = new RectangleRD(fMarginX, (float)(m_iClientSizeH - m_viewXY.m_iMarginBottom - 1), width, height + fMarginY - (float)m_viewXY.m_iMarginBottom + (float)1);
                RectangleRD rectangleLeft = new RectangleRD(fMarginX, fMarginY, -fMarginX + (float)m_viewXY.m_iMarginLeft + (float)1, height);
                RectangleRD rectangleRight = new RectangleRD((float)(m_iClientSizeW - m_viewXY.m_iMarginRight - 1), fMarginY, width + fMarginX - (float)m_viewXY.m_iMarginRight + (float)1, height);
                List<GraphicElement> listOut = new List<GraphicElement>();

                listOut.Add(m_rdGDI.CreateRectangle(rectangleTop, 0, ColorRD.White, ColorRD.White, 0));
                listOut.Add(m_rdGDI.CreateRectangle(rectangleBottom, 0, ColorRD.White, ColorRD.White, 0));
                listOut.Add(m_rdGDI.CreateRectangle(rectangleLeft, 0, ColorRD.White, ColorRD.White, 0));
                listOut.Add(m_rdGDI.CreateRectangle(rectangleRight, 0, ColorRD.White, ColorRD.White, 0));

                Fill fillHelper = new Fill(null);
                fillHelper.m_color = ColorRD.White;
                fillHelper.m_enumStyle = ElvaRo.WPF.ChartingMVVM.RectFillStyle.ColorOnly;
                int numGrups = region.m_listADrawBorderCoords.Count;
                GraphicElement tempHole = null;
                List<GraphicElement> listHolesTmp = new List<GraphicElement>(numGrups);
                for (int iHoleIndex = 0; iHoleIndex < numGrups; iHoleIndex++)
                {
                    tempHole = MakeHoleForRegion(region.m_listADrawBorderCoords[iHoleIndex], fillHelper);

                    if (m_dcGDI.m_renderState == Destination.FileSVG)
                    {
                        listHolesTmp.Add(tempHole);
                    }

                    // Rings flagged false in m_aboveOrBelow are rendered at once. Rings flagged
                    // true join the margin bands and are rendered with the group.
                    if (!region.m_drawDataAreaIsHole[iHoleIndex])
                    {
                        m_rdGDI.RenderGraphicElement(tempHole);
                    }
                    else
                    {
                        listOut.Add(tempHole);
                    }
                }
                // In buffer rendering mode every ring is drawn again as a line with one solid
                // brush in the region fill colour. The brush is created once and shared by all
                // rings. In other modes the grouped margin bands and flagged rings are rendered,
                // the group is closed, and a gradient fill is applied over the region bounds.
                if (m_dcGDI.m_renderState == Destination.FileSVG)
                {
                    m_rdGDI.EndGroup();
                    System.Drawing.Brush sb = tempHole.m_solidBrush = new SolidBrush(GraphicsConverter.ColorRDToDrawingColor(region.m_fillArea.m_color));
                    foreach (GraphicElement ge in listHolesTmp)
                    {
                        ge.m_solidBrush = sb;
                        m_rdGDI.DrawWithDrawData(ge, true);
                    }
                }
                else
                {
                    int iLength = listOut.Count;
                    for (int iIx = 0; iIx < iLength; iIx++)
                    {
                        m_rdGDI.RenderGroupElement(listOut[iIx]);
                    }
                    m_rdGDI.EndGroup();

                    ElvaRo.RenderingDefinitions.RectangleRD regionBounds = new RectangleRD(
                         (float)region.DrawMinX, (float)region.DrawMinY,
                         (float)(region.DrawMaxX - region.DrawMinX), (float)(region.DrawMaxY - region.DrawMinY));
                    // A region with zero width or height gets no gradient fill.
                    if (0 < regionBounds.Width && 0 < regionBounds.Height)
                    {
                        FillRectangle(regionBounds, fillRegion, false);
                        m_rdGDI.ResetClipPaths();
                    }
                }
                fillHelper.Dispose();

                m_rdGDI.SetClipRect(m_viewXY.m_drawRoundGraphRectInside);
            }

            bool bHatching = false;
            ElvaRo.WPF.ChartingMVVM.LineStyle lineHatching = null;
            GetLineDrawingSettings(map, region, layer, ref bHatching, ref lineHatching);            

            if (bHatching)
            {
                // Hatching is drawn only for region layers; other layers return without outlines.
                if (!(layer is ElvaRo.WPF.ChartingMVVM.Maps.RegionLayer))
                {
                    return;
                }
                for (int iIndex = region.m_listADrawBorderCoords.Count, ii = 0; ii < iIndex; ii++)
                {
                    m_rdGDI.DrawWithDrawData(
                        m_rdGDI.MakeLineDrawData(region.m_listADrawBorderCoords[ii], false, lineHatching, true), true);
                }
            }
        }
}
}
