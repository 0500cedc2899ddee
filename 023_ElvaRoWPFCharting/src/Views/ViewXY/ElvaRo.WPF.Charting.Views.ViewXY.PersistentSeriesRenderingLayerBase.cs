/*
 * Base for layers that keep an off-screen texture of series drawings, sized to the chart's data
 * rectangle and tied to one owner view and one X axis. A constructor given a view adds the layer
 * to that view's persistent-layer list. Dispose releases the textures through Removed and removes
 * the layer from that list. All drawing goes through RenderSeriesList, which draws only when the
 * chart's rendering mode is the GDIPlus value. It keeps series whose X axis matches the bound
 * axis, hands them to the chart, and then requests a repaint. Clearing reuses the same path, by
 * setting a pending flag and rendering an empty list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using ElvaRo.WPF.Charting.Views.ViewXY;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.TypeConverters;
using ElvaRo.WPF.Charting.Titles;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

namespace ElvaRo.WPF.Charting.Views.ViewXY
{
    /// <summary>
    /// Persistent rendering layer base allows user to store persistent images to chart's back buffer.
    /// Typically used for trails and frequency spectrograms that use color encoding to depict value information.
    /// </summary>
    [Serializable()]
    public class PersistentSeriesRenderingLayerBase : ChartNode
    {
        // Fields that this class reads and writes and that none of its files declared.
        internal int rjlia;

        /// <summary>
        /// Not serialized, so it is null after deserialization. While it is null, RenderSeriesList
        /// returns InvalidOwnerView.
        /// </summary>
        [NonSerialized]
        internal ViewXY m_ownerView;
        /// <summary>
        /// Only series whose m_boundXAxis is this same axis instance get drawn into the layer.
        /// </summary>
        [NonSerialized]
        internal AxisX m_boundXAxis;
        /// <summary>
        /// Bounds of the clip texture, filled in by CalcOldSizeAndPosition and cleared by Removed.
        /// </summary>
        [NonSerialized]
        internal RectangleAABB m_oldAABB;
        
        // Texture size
        internal int m_iWidth;
        /// <summary>
        /// Copied from the chart's data rectangle each time the texture is created.
        /// </summary>
        internal int m_iHeight;

        /// <summary>
        /// Set by DoClear. While this or m_bAlphaMultiplyPending is true, RenderSeriesList skips
        /// the texture-cloning step.
        /// </summary>
        internal bool m_bClearPending;
        internal bool m_bAlphaMultiplyPending;
        internal bool m_bTextureRecreatingCloneFromOldTexture = false;
        /// <summary>
        /// Reset to false whenever a new texture is created. While it is false, the cloning step is
        /// also skipped.
        /// </summary>
        internal bool m_bTexturePresentedOnBackbufferAtLeastOnce = false;
        internal bool m_bAntiAliasing = false;

        /// <summary>
        /// Field initializers do not run on binary deserialization, so the texture handles return
        /// to -1 here and the colour returns to transparent.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            
                m_oldDataClipRect = -1;
                m_color = ColorRD.Transparent;
                m_oldLinearGradientEffect = -1;
            
        }
        /// <summary>
        /// Handle of the layer texture, or -1 when none exists. Every use checks for 0 or greater
        /// first.
        /// </summary>
        [NonSerialized]
        internal int m_oldDataClipRect = -1;
        [NonSerialized]
        internal ColorRD m_color = ColorRD.Transparent;
        /// <summary>
        /// The float factor is stored here by the MultiplyAlpha method of
        /// PersistentSeriesRenderingLayer.
        /// </summary>
        internal float m_fAlphaFactor = 1f; // Allows fading out
        [NonSerialized]
        internal int m_oldLinearGradientEffect = -1;

        public PersistentSeriesRenderingLayerBase()
        {
        }

        /// <summary>
        /// With a null view, the layer is neither registered nor bound to an axis.
        /// </summary>
        public PersistentSeriesRenderingLayerBase(ViewXY ownerView, AxisX xAxis)
            : base(ownerView)
        {
            if (ownerView != null)
            {
                m_ownerView = ownerView;
                m_ownerView.m_listPersistentRenderingLayers.Add(this);
                m_boundXAxis = xAxis;
            }
        }

        /// <summary>
        /// Textures are released before the layer leaves the view's list. The fields are cleared
        /// whatever the value of disposing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Member releases
                this.Removed();

                if (this.m_ownerView != null && this.m_ownerView.m_listPersistentRenderingLayers != null)
                {
                    this.m_ownerView.m_listPersistentRenderingLayers.Remove(this);
                }
            }

            
                this.m_boundXAxis = null;
                this.m_oldLinearGradientEffect = -1;
                this.m_oldAABB = null;
                this.m_ownerView = null;
                this.m_oldDataClipRect = -1;
            
            base.Dispose(disposing);
        }



        /// <summary>
        /// Records the clear colour, marks a clear as pending, and runs an empty render through
        /// RenderSeriesList. A repaint is requested here only when that render fails, because the
        /// success path already requests one.
        /// </summary>
        internal virtual void DoClear(ColorRD color)
        {
            this.m_color = color;
            this.m_bClearPending = true;
            bool renderFailed = (RenderSeriesList(new List<PointLineSeriesBase>()) != PersistentRenderingResult.Ok);
            if (renderFailed)
            {
                NotifyActiveViewDataChange();
            }
        }

        /// <summary>
        /// Releases any existing texture and creates a new one at the current data-rectangle size.
        /// It then clears the texture to the layer colour. The clear runs even if the chart is not
        /// valid.
        /// </summary>
        internal void CreateRenderingDataClip()
        {
            if (this.m_oldDataClipRect >= 0)
            {
                global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(m_Chart, ref m_oldDataClipRect);
            }
            if (global::ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false))
            {
                m_iWidth = m_Chart.m_iDataRectWidth;
                m_iHeight = m_Chart.m_iDataRectHeight;
                var rd = GetRenderingEngine();
                if (rd != null)
                {
                    // The new texture has not been presented yet, so the next renders will not try
                    // to clone it.
                    this.m_oldDataClipRect = rd.CreateRectangle(m_iWidth, m_iHeight);
                    m_bTexturePresentedOnBackbufferAtLeastOnce = false;
                }
            }
            DoClear(m_color);
        }

        internal void CalcOldSizeAndPosition()
        {
            // If the handle, chart or engine is missing, m_oldAABB keeps its previous value.
            if (0 <= m_oldDataClipRect && global::ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false) && m_Chart.m_rd != null)
            {
                m_oldAABB = m_Chart.m_rd.GetRectangleAABB(m_oldDataClipRect);
            }
        }

        ///<summary>
        /// Render a new live line to this persistent layer
        /// </summary>
        public PersistentRenderingResult RenderSeries(PointLineSeriesBase series)
        {
            return RenderSeriesList(new List<PointLineSeriesBase> { series });
        }

        internal PersistentRenderingResult RenderSeriesList(List<PointLineSeriesBase> seriesList)
        {
            // When the mode is not GDIPlus, this returns Ok without drawing. A null chart skips
            // this check.
            if (this.m_Chart != null && this.m_Chart.m_useGDI != LightningChart.WelveLio.GDIPlus) {
                return PersistentRenderingResult.Ok;
            }
            PersistentRenderingResult result = PersistentRenderingResult.Ok;
            try {
                if (m_ownerView != null && m_ownerView.m_chartDataTool != null)
                {
                    // Cloning applies only to PersistentSeriesRenderingLayer, with no clear, alpha
                    // multiply or clone pending, and with an existing texture that has been
                    // presented. The engine must also lack advanced functionality, support texture
                    // dumping, and have a resource manager.
                    if (this is PersistentSeriesRenderingLayer) {
                        var layer = (PersistentSeriesRenderingLayer)this;
                        if (m_bAlphaMultiplyPending == false
                        && m_bTexturePresentedOnBackbufferAtLeastOnce == true
                        && m_bTextureRecreatingCloneFromOldTexture == false
                        && m_bClearPending == false
                        && m_ownerView.m_Chart.m_rd != null
                        && 0 <= this.m_oldDataClipRect
                            ) {
                            if (!m_ownerView.m_Chart.m_rd.UseAdvancedFunctionality() && m_ownerView.m_Chart.m_rd.SupportsTextureDumping() && m_ownerView.m_Chart.m_rd.GetResourceManager() != 0u)
                            {
                                // The current handle moves to m_oldTexture and a new texture is
                                // created; afterwards one reference to the old texture is dropped.
                                // CreateRenderingDataClip calls DoClear, which enters this method
                                // again. Because the clear and clone flags are now set, that
                                // nested call skips this block.
                                layer.m_oldTexture = this.m_oldDataClipRect;
                                this.m_oldDataClipRect = -1;
                                this.m_bTextureRecreatingCloneFromOldTexture = true;
                                this.CreateRenderingDataClip();
                                // Remove texture reference count by 1.
                                global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(m_Chart, ref layer.m_oldTexture);
                            }
                        }
                    }
                    // Drawing is bracketed by the two notifications about render targets changing.
                    m_ownerView.m_Chart.OnRenderTargetsMayChange(this);
                    var myList = new List<PointLineSeriesBase>();
                    foreach (var item in seriesList) {
                        // Series bound to a different X axis are left out of the drawn list.
                        if (item.m_boundXAxis == m_boundXAxis) {
                            myList.Add(item);
                        } else {
                            result = PersistentRenderingResult.InvalidXAxis;
                        }
                        // Series with alpha = 0 cannot be rendered
                        if (item.m_lineStyle.m_color.A == 0)
                        {
                            // This changes the caller's series: its line colour stays opaque white
                            // after this render.
                            item.m_lineStyle.m_color = ColorRD.White;
                        }
                    }
                    this.m_ownerView.m_Chart.RenderToPersistentLayer(myList, m_boundXAxis);
                    this.m_ownerView.m_Chart.OnRenderTargetsMayHaveChanged(this);
                    this.NotifyActiveViewDataChange();
                    return PersistentRenderingResult.Ok;
                }
                else
                {
                    // Returned when there is no owner view or the view has no data tool.
                    result = PersistentRenderingResult.InvalidOwnerView;
                    return result;
                }
            } catch (System.Exception) {
            }
            // Reached only when an exception was thrown above. It is caught and reported as
            // InvalidOwnerView.
            return PersistentRenderingResult.InvalidOwnerView;
        }

        internal void NotifyActiveViewDataChange()
        {
            // A repaint is requested only when the chart reference is valid.
            if (global::ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false)) {
                m_Chart.PerformRender();
            }
        }

        /// <summary>
        /// Releases the layer texture and the gradient effect handle, each only if it is 0 or
        /// greater, and clears the stored bounds.
        /// </summary>
        internal virtual void Removed()
        {
            if (0 <= m_oldDataClipRect)
            {
                global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(m_Chart, ref m_oldDataClipRect);
            }
            if (0 <= m_oldLinearGradientEffect)
            {
                global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(m_Chart, ref m_oldLinearGradientEffect);
            }
            m_oldAABB = null;
        }

        #region internal methods

        /// <summary>
        /// Set subnode owners.
        /// </summary>
        internal override bool SetNewParent(IChartNodeInt owner)
        {
            // The owner is updated, but the method always reports no change.
            base.SetNewParent(owner);
            return false;
        }

        /// <summary>
        /// Property changes on the base layer are not passed on. The intensity layer overrides this
        /// method to forward them to its view.
        /// </summary>
        internal override void OnPropertyChanged(object sender, object source, uint type, string propertyName)
        {
        }
        #endregion


        #region public properties

        /// <summary>
        /// Anti-aliasing. Works also if the GPU doesn't support anti-aliasing in hardware.
        /// </summary>
        [Description("Anti-aliasing. Works also if the GPU doesn't support anti-aliasing in hardware.")]
        public bool AntiAliasing
        {
            get { return (this.m_bAntiAliasing); }
            set
            {
                // This setter repaints the chart directly instead of raising OnPropertyChanged.
                this.m_bAntiAliasing = value;
                if (this.m_ownerView != null && global::ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_ownerView.m_Chart, false))
                {
                    this.m_ownerView.m_Chart.PerformRender();
                }
            }
        }

        #endregion
    }

}
