// ImageLayer (series): the members the chart calls (ViewXY.SeriesQueries/DrawDataAndDispose/Properties list, dispose and re-parent it as a SeriesBaseXY; AxisY calls
// GetMinMaxValues; LanneRen.MainRender reads m_renderingOrder and calls rssno/rssnp = RebuildDrawData/Render). The image list ImageLayerImages is
// ImageLayerDataManager (m_imageData/AveragePixelSize/Left..Bottom = m_images/m_unitsPerPixel/m_minX..m_maxY; State
// LoadingImages/ConvertingImagesToTextures/TexturesConverted = ImagesAdded/Converting/Ready); LayerImageData m_bitmapData/m_texture =
// m_texture/m_textureIndex; chart client size/active effect count = lmtct/lmtcs/lmtcq, margins on the view. Image adding/conversion
// (StartAddingImages, AddImageData, EndAddingImages), title, legend icon and WPF properties are left out: nothing calls them.
using System;
using System.Collections.Generic;
using ElvaRo.WinForms.Charting.Axes;
using LRD = ElvaRo.RenderingDefinitions;
using LRE = ElvaRo.RenderingEngine;

namespace ElvaRo.WinForms.Charting.SeriesXY
{
    /// <summary>
    /// Image layer series.
    /// </summary>
    [Serializable]
    public class ImageLayer : SeriesBaseXY
    {
        internal int m_iRenderingLayer = -1;
        [NonSerialized]
        internal List<ImageLayerDataManager> m_listLayerInfo;

        internal ImageLayerRenderingOrder m_renderingOrder;

        /// <summary>
        /// Constructor
        /// </summary>
        public ImageLayer()
            : this(null, null, null)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public ImageLayer(IChartNode owner, AxisX axisX, AxisY axisY)
            : base(owner)
        {
            m_axisX = axisX;
            m_axisY = axisY;
            Construct();
        }

        /// <summary>
        /// Get minimum and maximum values.
        /// </summary>
        /// <returns>True if got value(s), false if no data to calculate values from.</returns>
        public bool GetMinMaxValues(out double xMin, out double xMax, out double yMin, out double yMax)
        {
            if (0 < m_listLayerInfo.Count)
            {
                xMin = m_listLayerInfo[0].m_minX;
                xMax = m_listLayerInfo[0].m_maxX;
                yMax = m_listLayerInfo[0].m_maxY;
                yMin = m_listLayerInfo[0].m_minY;
                return true;
            }
            xMin = 0d;
            xMax = 0d;
            yMin = 0d;
            yMax = 0d;
            return false;
        }

        private int GetRenderingLayer(bool ignoreState = true)
        {
            if (0 <= m_iRenderingLayer && 0 < m_listLayerInfo.Count)
            {
                if (m_iRenderingLayer < m_listLayerInfo.Count)
                {
                    return m_iRenderingLayer;
                }
                return m_iRenderingLayer - 1;
            }

            // Y-axis units per plot pixel; the layer whose pixel size is closest wins, the first one on ties.
            double dVisualResolution = (m_axisY.m_dMaximum - m_axisY.m_dMinimum) /
                                       (m_Chart.lmtcs - m_Chart.m_viewXY.m_iMarginBottom - m_Chart.m_viewXY.m_iMarginTop);

            int iRenderingLayer = 0;
            double dClosestResolutionDeltaY = double.MaxValue;
            for (int i = 0; i < m_listLayerInfo.Count; i++)
            {
                double dResolutionDeltaY = Math.Abs(m_listLayerInfo[i].m_unitsPerPixel - dVisualResolution);
                if (dResolutionDeltaY < dClosestResolutionDeltaY)
                {
                    if (ignoreState || m_listLayerInfo[i].m_state == ImageLayerDataManager.ImageLayerState.Ready)
                    {
                        dClosestResolutionDeltaY = dResolutionDeltaY;
                        iRenderingLayer = i;
                    }
                }
            }
            return iRenderingLayer;
        }

        // RebuildDrawData: creates the textures of the chosen layer's images.
        internal void rssno(LRE.IRenderingEngine engine)
        {
            int iRenderingLayer = GetRenderingLayer();
            if (0 <= iRenderingLayer && iRenderingLayer < m_listLayerInfo.Count)
            {
                if (m_listLayerInfo[iRenderingLayer].m_state == ImageLayerDataManager.ImageLayerState.Converting ||
                    m_listLayerInfo[iRenderingLayer].m_state == ImageLayerDataManager.ImageLayerState.ImagesAdded)
                {
                    m_bFireUserInteractiveEvent = false;
                    ImageLayerDataManager ili = m_listLayerInfo[iRenderingLayer];
                    List<LayerImageData> litd = ili.m_images;
                    int iCountLeft = litd.Count;
                    for (int i = 0; i < litd.Count; i++)
                    {
                        if (litd[i] != null)
                        {
                            if (litd[i].m_textureIndex < 0)
                            {
                                if (litd[i].m_texture != null)
                                {
                                    if (litd[i].m_texture.GetData(false) != null &&
                                        0 < litd[i].m_texture.GetSize().Width)
                                    {
                                        ili.m_images[i].m_textureIndex = engine.CreateTexture(
                                            ili.m_images[i].m_texture, 255);
                                    }
                                    iCountLeft--;
                                }
                            }
                            else
                            {
                                iCountLeft--;
                            }
                        }
                    }

                    if (iCountLeft == 0)
                    {
                        if (ili.m_state == ImageLayerDataManager.ImageLayerState.Converting)
                        {
                            ili.m_state = ImageLayerDataManager.ImageLayerState.Ready;
                        }
                    }
                }
            }
        }

        // Render: draws the chosen layer's textures that fall inside the plot area.
        internal void rssnp(LRE.IRenderingEngine engine)
        {
            if (m_listLayerInfo == null || m_listLayerInfo.Count < 1)
            {
                return;
            }

            int iRenderingLayer = GetRenderingLayer();

            if (m_listLayerInfo[iRenderingLayer].m_state != ImageLayerDataManager.ImageLayerState.Ready)
            {
                rssno(engine);
            }
            iRenderingLayer = GetRenderingLayer(false);

            if (iRenderingLayer == 0 && m_listLayerInfo[0].m_state != ImageLayerDataManager.ImageLayerState.Ready)
            {
                //!! Redraw this until layer is ready.
                m_Chart.lmtcq = 1;
            }

            ImageLayerDataManager ili = m_listLayerInfo[iRenderingLayer];

            int iClipLeft = m_Chart.m_viewXY.m_iMarginLeft;
            int iClipRight = m_Chart.lmtct - m_Chart.m_viewXY.m_iMarginRight;
            int iClipTop = m_Chart.m_viewXY.m_iMarginTop;
            int iClipBottom = m_Chart.lmtcs - m_Chart.m_viewXY.m_iMarginBottom;

            bool dx9 = engine.GetDirectX() == 9;
            if (dx9)
            {
                engine.CurrentEffectSet(engine.LoadEffect(LRD.EffectFlags.BasicEffect, new[] {1, 0, 0, 0}));
                if (engine.CurrentEffectLoaded())
                {
                    engine.CurrentEffectSetTechnique("BasicEffect");
                    engine.CurrentEffectBegin();
                    engine.CurrentEffectSetValue("WorldViewProjection",
                                                 SharpDX.Matrix.OrthoOffCenterLH(0, m_Chart.lmtct, m_Chart.lmtcs, 0, 0, 1));
                    engine.CurrentEffectSetValue("ShaderIndex", 23);
                    engine.CurrentEffectSetValue("VSShaderIndex", 8);
                }
            }
            else
            {
                engine.SetSamplerState(0, LRD.SamplerState.MinFilter, LRD.TextureFilter.Linear);
                engine.SetSamplerState(0, LRD.SamplerState.MagFilter, LRD.TextureFilter.Linear);
                engine.SetSamplerState(1, LRD.SamplerState.MinFilter, LRD.TextureFilter.Linear);
                engine.SetSamplerState(1, LRD.SamplerState.MagFilter, LRD.TextureFilter.Linear);
                engine.SetSamplerState(0, LRD.SamplerState.AddressU, LRD.TextureAddress.Clamp);
                engine.SetSamplerState(1, LRD.SamplerState.AddressU, LRD.TextureAddress.Clamp);
            }

            int iCount = ili.m_images.Count;
            for (int i = 0; i < iCount; i++)
            {
                if (ili.m_images[i].m_textureIndex < 0)
                {
                    if (ili.m_images[i].m_texture == null || 0 < ili.m_images[i].m_texture.GetSize().Width)
                    {
                        //!! Redraw this until layer is ready.
                        m_Chart.lmtcq = 1;
                    }
                    continue;
                }

                int iX;
                int iY;
                int iWidth;
                int iHeight;
                // Layer 0 images are positioned by centre, sublayer images by top-left corner.
                if (iRenderingLayer == 0)
                {
                    iX = MathRoutines.RoundToInt(m_axisX.ValueToCoordNonDPI(
                        ili.m_images[i].PositionX - ili.m_images[i].SizeX / 2));
                    iWidth = MathRoutines.RoundToInt(m_axisX.ValueToCoordNonDPI(
                        ili.m_images[i].PositionX + ili.m_images[i].SizeX / 2)) - iX;
                    iY = MathRoutines.RoundToInt(m_axisY.ValueToCoordNonDPI(
                        ili.m_images[i].PositionY + ili.m_images[i].SizeY / 2));
                    iHeight = MathRoutines.RoundToInt(m_axisY.ValueToCoordNonDPI(
                        ili.m_images[i].PositionY - ili.m_images[i].SizeY / 2)) - iY;
                }
                else
                {
                    iX = MathRoutines.RoundToInt(m_axisX.ValueToCoordNonDPI(ili.m_images[i].PositionX));
                    iWidth = MathRoutines.RoundToInt(m_axisX.ValueToCoordNonDPI(
                        ili.m_images[i].PositionX + ili.m_images[i].SizeX)) - iX;
                    iY = MathRoutines.RoundToInt(m_axisY.ValueToCoordNonDPI(ili.m_images[i].PositionY));
                    iHeight = MathRoutines.RoundToInt(m_axisY.ValueToCoordNonDPI(
                        ili.m_images[i].PositionY - ili.m_images[i].SizeY)) - iY;
                }

                if (iClipLeft <= iX + iWidth && iX <= iClipRight &&
                    iClipTop <= iY + iHeight && iY <= iClipBottom)
                {
                    if (dx9)
                    {
                        LRD.SizeFloat size = ili.m_images[i].m_texture.GetSize();
                        engine.CurrentEffectSetValue("Size", new LRD.PointFloat(size.Width, size.Height));
                    }
                    engine.DrawTexture(ili.m_images[i].m_textureIndex, iX, iY, iWidth, iHeight);
                }
            }

            if (dx9)
            {
                engine.CurrentEffectEnd();
            }
        }

        protected override void Construct()
        {
            base.Construct();
            m_bVisible = true;
            m_renderingOrder = ImageLayerRenderingOrder.AfterAxisGrid;
            m_bFireUserInteractiveEvent = true;
            m_listLayerInfo = new List<ImageLayerDataManager>();
        }

        internal override void FreeDrawData(bool engineChanged = false)
        {
            base.FreeDrawData(engineChanged);
            if (engineChanged && m_listLayerInfo != null)
            {
                // After an engine change the textures belong to the old engine: dispose them, rebuild on the next draw.
                for (int i = 0; i < m_listLayerInfo.Count; i++)
                {
                    if (m_listLayerInfo[i].m_state == ImageLayerDataManager.ImageLayerState.Ready)
                    {
                        m_listLayerInfo[i].m_state = ImageLayerDataManager.ImageLayerState.Converting;
                    }
                    for (int j = 0; j < m_listLayerInfo[i].m_images.Count; j++)
                    {
                        int iTexture = m_listLayerInfo[i].m_images[j].m_textureIndex;
                        if (0 <= iTexture)
                        {
                            m_Chart?.ReleaseRendererObject(ref iTexture);
                            m_listLayerInfo[i].m_images[j].m_textureIndex = -1;
                        }
                    }
                }
            }
        }

        public override void Clear()
        {
            FreeDrawData(true);
            m_listLayerInfo.Clear();
        }
    }
}
