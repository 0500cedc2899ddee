/*
 * Base for layers that keep series drawings in a chart-owned render-target texture, so drawn
 * content persists between updates. A layer registers itself in its view's
 * m_listPersistentRenderingLayers when constructed and removes itself on Dispose. rbltg recreates
 * the texture at the chart size and clears it, and DoClear flags a pending clear and runs an empty
 * rblti pass. rblti draws the series that use the layer's X axis and then refreshes the chart.
 * Texture handles are ints where -1 means none, and the NonSerialized handles are reset to -1
 * after deserialization.
 */
using System;
using System.ComponentModel;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using System.Collections.Generic;
using System.Linq;

namespace ElvaRo.WPF.Charting.Views.ViewXY
{
    /// <summary>
    /// Persistent series rendering layer base class.
    /// </summary>
    [System.Serializable]
    public class PersistentSeriesRenderingLayerBase : ChartNode
    {

        /// <summary>
        /// The view, X axis and captured bitmap are NonSerialized and are set only by the
        /// constructor and rblth, so they are null after deserialization.
        /// </summary>
        [System.NonSerialized]
        internal ViewXY rbltd;
        [System.NonSerialized]
        internal AxisX rbkqe;
        [System.NonSerialized]
        internal ElvaRo.RenderingDefinitions.IBitmapData rblte;

        internal int m_iWidth;
        internal int m_iHeight;
        /// <summary>
        /// Layer texture handle. Every release checks 0 &lt;= rbfbk first, so -1 stands for no
        /// texture.
        /// </summary>
        [System.NonSerialized]
        internal int rbfbk = -1;
        [System.NonSerialized]
        internal ColorRD rbltf = ColorRD.Transparent;
        /// <summary>
        /// Flags read by the render pass in rblti. m_bTexturePresentedOnBackbufferAtLeastOnce is
        /// reset to false each time rbltg creates a new texture.
        /// </summary>
        internal bool m_bClearPending;
        internal bool m_bAlphaMultiplyPending;
        internal float m_fAlphaFactor = 1;
        internal bool m_bTextureRecreatingCloneFromOldTexture;
        internal bool m_bTexturePresentedOnBackbufferAtLeastOnce;
        internal bool m_bAntiAliasing;
        [System.NonSerialized]
        internal int rbeqa = -1;

        /// <summary>
        /// Restores the -1 handles and the transparent clear color. Deserialization would otherwise
        /// leave these fields at their default values, and a handle of 0 would count as a valid
        /// texture.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized()]
        private void ResetAfterDeserialization(System.Runtime.Serialization.StreamingContext stream)
        {
            rbfbk = -1;
            rbltf = ColorRD.Transparent;
            rbeqa = -1;

        }

        public PersistentSeriesRenderingLayerBase()
            : base()
        {
            // THIS CONSTRUCTOR IS NEEDED FOR DESERIALIZATION!!
        }
        /// <summary>
        /// With a null view, nothing is registered and the X axis is not stored either, so rblti
        /// later returns InvalidOwnerView.
        /// </summary>
        public PersistentSeriesRenderingLayerBase(ViewXY ownerView, WPF.Charting.Axes.AxisX xAxis)
            : base(ownerView)
        {
            if (ownerView != null)
            {
                rbltd = ownerView;
                rbltd.m_listPersistentRenderingLayers.Add(this);
                rbkqe = xAxis;
            }



        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Releases textures before leaving the view, while m_Chart can still be reached.
                DisposeWithoutRemoving();
                if (rbltd != null && rbltd.m_listPersistentRenderingLayers != null)
                {
                    rbltd.m_listPersistentRenderingLayers.Remove(this);
                }
            }
            // Fields are cleared whether or not disposing is true, and the handles go back to -1.
            rbkqe = null;
            rbeqa = -1;

            rblte = null;
            rbltd = null;
            rbfbk = -1;

            base.Dispose(disposing);
        }
        /// <summary>
        /// Records the clear color, flags a pending clear, then runs rblti with an empty list so no
        /// series are drawn. If that pass does not return Ok, for example when there is no
        /// rendering device, rbltj still asks the chart to update.
        /// </summary>
        internal virtual void DoClear(ColorRD color)
        {
            rbltf = color;
            m_bClearPending = true;
            if (rblti(new List<ElvaRo.WPF.Charting.SeriesXY.PointLineSeriesBase>()) != PersistentRenderingResult.Ok)
            {
                rbltj();
            }
        }
        /// <summary>
        /// Releases any existing texture, then creates a new one at the chart's current rbixd by
        /// rbixc size when the chart and a rendering engine are available. DoClear runs in every
        /// case, so a recreated texture starts cleared to rbltf.
        /// </summary>
        internal void rbltg()
        {
            if (0 <= rbfbk)
            {
                ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(m_Chart, ref rbfbk);
            }


            if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false))
            {
                m_iWidth = m_Chart.rbixd;
                m_iHeight = m_Chart.rbixc;


                IRenderingEngine re = GetRenderingEngine();
                if (re != null)
                {
                    rbfbk = re.CreateRenderTargetTexture(m_iWidth, m_iHeight);
                    m_bTexturePresentedOnBackbufferAtLeastOnce = false;
                }
            }
            DoClear(rbltf);
        }
        /// <summary>
        /// Stores a bitmap capture of the layer texture in rblte. Nothing happens when there is no
        /// texture or no engine.
        /// </summary>
        internal void rblth()
        {
            if (0 <= rbfbk && ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false) && m_Chart.m_rd != null)
            {
                rblte = m_Chart.m_rd.CaptureRenderTargetToBitmap(rbfbk);
            }
        }

        /// <summary>
        /// Render series to this persistant layer.
        /// </summary>
        /// <param name="series">Series to be rendered to the layer.</param>
        public PersistentRenderingResult RenderSeries(ElvaRo.WPF.Charting.SeriesXY.PointLineSeriesBase series)
        {
            return rblti(( new List<ElvaRo.WPF.Charting.SeriesXY.PointLineSeriesBase> { series } ));
        }


        /// <summary>
        /// Returns NoRenderingDevice when a chart exists but has no available device. Returns
        /// InvalidOwnerView when the view or its parent is missing, or when any exception is
        /// thrown, since exceptions are caught here. Series on another X axis are skipped and set
        /// the result to InvalidXAxis, but the rest are still drawn: with three series, one on a
        /// different axis, two are drawn and InvalidXAxis is returned.
        /// </summary>
        internal PersistentRenderingResult rblti(List<ElvaRo.WPF.Charting.SeriesXY.PointLineSeriesBase> seriesList)
        {
            if (m_Chart != null && m_Chart.rbjac != LightningChart.DeviceState.DeviceAvailable)
                return PersistentRenderingResult.NoRenderingDevice;

            PersistentRenderingResult returnValue = PersistentRenderingResult.Ok;

            try
            {
                if (rbltd != null && rbltd.m_Parent != null)
                {
                    
                    if (this is PersistentSeriesRenderingLayer)
                    {
                        PersistentSeriesRenderingLayer layer = (PersistentSeriesRenderingLayer)this;

                        // This branch is taken only for a PersistentSeriesRenderingLayer whose
                        // texture has been shown at least once, with no alpha, clone or clear
                        // pending, and only when the engine anti-aliases but cannot reuse that
                        // texture as a target. rbltg ends in DoClear, which re-enters rblti, but
                        // the pending clear and the reset presented flag make the nested call skip
                        // this branch.
                        if (!m_bAlphaMultiplyPending && m_bTexturePresentedOnBackbufferAtLeastOnce && !m_bTextureRecreatingCloneFromOldTexture && !m_bClearPending && rbltd.m_Chart.m_rd != null && 0 <= rbfbk)
                        {
                            if (!rbltd.m_Chart.m_rd.ReusingAATextureAsRenderTargetSupported() && rbltd.m_Chart.m_rd.IsAntiAliasSupported() && rbltd.m_Chart.m_rd.AntiAliasFactor() != 0)
                            {
                                layer.m_oldTexture = rbfbk;
                                rbfbk = -1;

                                m_bTextureRecreatingCloneFromOldTexture = true;
                                rbltg();

                                ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(m_Chart, ref layer.m_oldTexture);
                            }
                        }

                    }

                    rbltd.m_Chart.rbjxq(this);

                    List<ElvaRo.WPF.Charting.SeriesXY.PointLineSeriesBase> originalPlsOrder = new List<ElvaRo.WPF.Charting.SeriesXY.PointLineSeriesBase>();
                    // When the view's Z-index option is on, series are sorted by m_iZIndex, and
                    // equal values keep their list order.
                    foreach (ElvaRo.WPF.Charting.SeriesXY.PointLineSeriesBase seriesItem in m_Chart.m_viewXY.m_bApplyZIndex ? seriesList.OrderBy(plsb => plsb.m_iZIndex).ToList() : seriesList)
                    {
                        if (seriesItem.m_axisX == rbkqe) originalPlsOrder.Add(seriesItem);
                        else returnValue = PersistentRenderingResult.InvalidXAxis;

                        // A line color with alpha 0 is replaced by white on the series itself, so
                        // the change remains after this call.
                        if (seriesItem.m_lineStyle.m_color.A == 0)
                            seriesItem.m_lineStyle.m_color = ElvaRo.RenderingDefinitions.ColorRD.White;
                    }

                    // DrawClippedSeries runs only when at least one series matched.
                    // AddPersistentIntensity and the refresh run even for an empty list, so an
                    // empty pass from DoClear still reaches the chart.
                    if ( 0 < originalPlsOrder.Count ) rbltd.m_Chart.DrawClippedSeries(originalPlsOrder, rbkqe);

                    rbltd.m_Chart.AddPersistentIntensity(this);

                    rbltj();
                }
                else returnValue = PersistentRenderingResult.InvalidOwnerView;
                return returnValue;
            }
            catch (Exception)
            {
            }
            return PersistentRenderingResult.InvalidOwnerView;
        }

        /// <summary>
        /// Forces an immediate chart update when the chart can be reached; otherwise it does
        /// nothing.
        /// </summary>
        internal void rbltj()
        {
            if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false))
            {
                m_Chart.UpdateChartNow();
            }
        }

        /// <summary>
        /// Releases the layer's textures and drops the captured bitmap, but leaves the layer in the
        /// view's list. Subclasses add their own textures.
        /// </summary>
        internal virtual void DisposeWithoutRemoving()
        {
            if (0 <= rbfbk)
            {
                ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(m_Chart, ref rbfbk);
            }
            if (0 <= rbeqa)
            {
                ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(m_Chart, ref rbeqa);
            }
           
            rblte = null;
        }

        /// <summary>
        /// Always returns false, whatever the base call reports.
        /// </summary>
        internal override bool SetNewParent(IChartNodeInt owner)
        {
            base.SetNewParent(owner);

            return false;
        }
        /// <summary>
        /// This class passes on no changes; the intensity layer overrides this method.
        /// </summary>
        internal override void OnPropertyChanged(object sender, object origin, uint referenceLayerLevel, string changedPropertyName)
        {
        }

        /// <summary>
        /// Anti-aliasing. Works also if the GPU doesn't support anti-aliasing in hardware.
        /// </summary>
        [Description("Anti-aliasing. Works also if the GPU doesn't support anti-aliasing in hardware.")]
        public bool AntiAliasing
        {
            get { return m_bAntiAliasing; }
            set { 
                // Instead of sending a change notification, the setter asks the chart to update at
                // once when the view's chart can be reached.
                m_bAntiAliasing = value; 
                if (rbltd != null && ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(rbltd.m_Chart, false))
                {
                    rbltd.m_Chart.UpdateChartNow();
                }
            }
        }
    }
}
