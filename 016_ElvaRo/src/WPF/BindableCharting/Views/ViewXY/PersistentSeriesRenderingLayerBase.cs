/*
 * Provides the shared GPU-texture layer that persistent series are drawn onto. A layer built with
 * an owner view adds itself to that view's persistent layer list and accepts only series whose X
 * axis is the same instance as its own. Drawing goes through RenderSeriesList, which places the
 * chart's PersistentLayerRenderSeries between PersistentLayerUpdateBegin and
 * PersistentLayerUpdateEnd and then redraws. Clearing sets m_bClearPending and runs an empty batch
 * through the same path. Texture handles are integers where -1 means none; DisposeWithoutRemoving
 * releases them, and Dispose also takes the layer out of the owner's list.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.BindableCharting;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.SeriesXY;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows;
using ElvaRo.Common.InternalExtensions;

namespace ElvaRo.WPF.BindableCharting.Views.ViewXY
{
    /// <summary>
    /// Persistent layer for high speed visualization through persistent layer.    
    /// </summary>
    [Serializable]
    public class PersistentSeriesRenderingLayerBase : ChartNode
    {
        #region Attributes
        #region Fields

        /// <summary>
        /// Owner view and X axis are NonSerialized and are null after deserialization.
        /// </summary>
        [NonSerialized]
        internal ViewXY m_ownerView = null;
        [NonSerialized]
        internal AxisX m_axisX = null;
        [NonSerialized]
        internal ElvaRo.RenderingDefinitions.IBitmapData m_lastLayerAsBitmap = null;
        /// <summary>
        /// Client size, captured when CreateClearedTexture allocates the texture.
        /// </summary>
        internal int m_iWidth;
        internal int m_iHeight;

        /// <summary>
        /// Flags read by RenderSeriesList to decide whether the texture may be recreated before
        /// drawing. DoClear sets m_bClearPending, and MultiplyAlpha sets m_bAlphaMultiplyPending.
        /// </summary>
        internal bool m_bClearPending = false;
        internal bool m_bAlphaMultiplyPending = false;
        internal bool m_bTextureRecreatingCloneFromOldTexture = false;
        internal bool m_bTexturePresentedOnBackbufferAtLeastOnce = false;

        internal bool m_bAntiAliasing = true;
        /// <summary>
        /// GPU handle of the layer texture, where -1 means none. Because it is NonSerialized,
        /// OnDeserialized restores -1 in place of the default 0.
        /// </summary>
        [NonSerialized]
        internal int m_texture = -1;
        [NonSerialized]
        internal ColorRD m_clearColor = ColorRD.Transparent;
        /// <summary>
        /// Alpha multiplier, where 1.0 leaves the texture unchanged.
        /// </summary>
        internal float m_fAlphaFactor = 1.0f;
        [NonSerialized]
        internal int m_backBufferSurface = -1;
        /// <summary>
        /// Resets the NonSerialized handles and the clear color, which deserialization would
        /// otherwise leave at their defaults (0 for the handles, not -1).
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            m_texture = -1;
            m_clearColor = ColorRD.Transparent;
            m_backBufferSurface = -1;
        }
        public static readonly DependencyProperty AntiAliasingProperty =
            DependencyProperty.Register("AntiAliasing", typeof(bool), typeof(PersistentSeriesRenderingLayerBase), new PropertyMetadata(true, AntiAliasingChanged));
        #endregion
        #endregion

        #region Constructors

        /// <summary>
        /// Works as dummy constructor only for serialization.This layer cannot be instancied without parameters!
        /// </summary>        
        public PersistentSeriesRenderingLayerBase()
        {
        }
        /// <summary>
        /// A null owner view leaves the layer unregistered and without an X axis, so rendering past
        /// the device check reports InvalidOwnerView.
        /// </summary>
        public PersistentSeriesRenderingLayerBase(ViewXY ownerView, AxisX xAxis) : base(ownerView)
        {
            if (ownerView != null)
            {
                m_ownerView = ownerView;
                m_ownerView.m_listPersistentRenderingLayers.Add(this);
                m_axisX = xAxis;
            }
        }
        /// <summary>
        /// With disposing true, frees GPU resources through the virtual DisposeWithoutRemoving, so
        /// derived overrides also run, and removes the layer from the owner's list. References and
        /// handles are reset in both modes.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                DisposeWithoutRemoving();
                if (m_ownerView != null && m_ownerView.m_listPersistentRenderingLayers != null)
                {
                    m_ownerView.m_listPersistentRenderingLayers.Remove(this);
                }
            }
            m_axisX = null;
            m_backBufferSurface = -1;
            m_lastLayerAsBitmap = null;
            m_ownerView = null;
            m_texture = -1;
            base.Dispose(disposing);
        }
        #endregion
        #region Internal implementation
        #region Methods
        /// <summary>
        /// Stores the clear color, marks a clear as pending and pushes an empty batch through
        /// RenderSeriesList. That method redraws only when an owner view exists, so for a non-Ok
        /// result such as InvalidOwnerView the redraw happens here instead.
        /// </summary>
        internal virtual void DoClear(ColorRD color)
        {
            m_clearColor = color;
            m_bClearPending = true;
            PersistentRenderingResult result = RenderSeriesList(new List<PointLineSeriesBase>());
            if (result != PersistentRenderingResult.Ok)
            {
                UpdateView();
            }

        }
        /// <summary>
        /// Releases any current texture, then allocates a new one at the chart's client size and
        /// marks it as not yet presented. DoClear runs even when no chart or engine exists, so the
        /// clear color is always recorded.
        /// </summary>
        internal void CreateClearedTexture()
        {
            if (0 <= m_texture)
            {
                m_chart.DisposeTexture(ref m_texture);
            }

            if (m_chart.IsValidRef())
            {
                m_iWidth = m_chart.m_iClientSizeW;
                m_iHeight = m_chart.m_iClientSizeH;

                IRenderingEngine engine = GetEngine();

                if (engine != null)
                {
                    m_texture = engine.CreateRenderTargetTexture(m_iWidth, m_iHeight);
                    m_bTexturePresentedOnBackbufferAtLeastOnce = false;
                }
            }
            DoClear(m_clearColor);
        }
        /// <summary>
        /// Copies the texture into m_lastLayerAsBitmap only when both a texture and a rendering
        /// engine exist; otherwise the earlier bitmap is kept.
        /// </summary>
        internal void StoreLastLayerAsBitmap()
        {
            if (0 <= m_texture)
            {
                if (m_chart.IsValidRef() && m_chart.m_rd != null)
                {
                    m_lastLayerAsBitmap = m_chart.m_rd.CaptureRenderTargetToBitmap(m_texture);
                }
            }
        }
        /// <summary>
        /// Renders the series list over this layer.
        /// </summary>
        /// <param name="series">Series to be painted over the persistent layer</param>        
        /// <returns>PersistentRenderingResult</returns>
        public PersistentRenderingResult RenderSeries(PointLineSeriesBase series)
        {
            return RenderSeriesList(new List<PointLineSeriesBase>() { series });
        }
        /// <summary>
        /// Renders the series list over this layer.
        /// </summary>
        /// <param name="seriesList">List of series to be painted (batch) over the persistent layer</param>        
        /// <returns>PersistentRenderingResult</returns>
        internal PersistentRenderingResult RenderSeriesList(List<PointLineSeriesBase> seriesList)
        {
            // When the chart's device is not available, nothing is drawn and Ok is returned.
            if (m_chart != null && m_chart.m_deviceState != LightningChart.DeviceState.DeviceAvailable)
            {
                return PersistentRenderingResult.Ok;
            }

            PersistentRenderingResult result = PersistentRenderingResult.Ok;
            try
            {
                if (m_ownerView != null && m_ownerView.m_owner != null)
                {
                    // For the plain layer, the texture is swapped for a freshly cleared one and
                    // the old handle freed when several conditions all hold: the texture has been
                    // presented at least once, nothing else is pending, and the engine uses
                    // anti-aliasing with a non-zero factor but cannot reuse the anti-aliasing
                    // texture as a render target. CreateClearedTexture re-enters this method
                    // through DoClear, and the recreating and clear flags, now set, keep that
                    // nested call out of this branch.
                    if (this is PersistentSeriesRenderingLayer)
                    {
                        PersistentSeriesRenderingLayer clBase = (PersistentSeriesRenderingLayer)this;
                        if (m_bAlphaMultiplyPending == false &&
                            m_bTexturePresentedOnBackbufferAtLeastOnce &&
                            m_bTextureRecreatingCloneFromOldTexture == false &&
                            m_bClearPending == false &&
                            m_ownerView.m_chart.m_rd != null &&
                            0 <= m_texture &&
                            (!m_ownerView.m_chart.m_rd.ReusingAATextureAsRenderTargetSupported() &&
                            m_ownerView.m_chart.m_rd.IsAntiAliasSupported() && m_ownerView.m_chart.m_rd.AntiAliasFactor() != 0)
                            )
                        {
                            clBase.m_oldTexture = m_texture;
                            m_texture = -1;

                            m_bTextureRecreatingCloneFromOldTexture = true;
                            CreateClearedTexture();
                            m_chart.DisposeTexture(ref clBase.m_oldTexture);
                        }
                    }

                    m_ownerView.m_chart.PersistentLayerUpdateBegin(this);
                    List<PointLineSeriesBase> seriesListOK = new List<PointLineSeriesBase>();
                    // Only series whose m_axisX is the same instance as the layer's are drawn; any
                    // other series is skipped and makes the result InvalidXAxis. A fully
                    // transparent line color is replaced with white on the series itself, so a
                    // color with alpha 0 becomes opaque white.
                    foreach (PointLineSeriesBase seri in seriesList)
                    {
                        if (seri.m_axisX == this.m_axisX)
                        {
                            seriesListOK.Add(seri);
                        }
                        else
                        {
                            result = (PersistentRenderingResult.InvalidXAxis);
                        }
                        if (seri.m_lineStyle.m_color.A == 0)
                        {
                            seri.m_lineStyle.m_color = ColorRD.White;
                        }
                    }
                    // Drawing must stay between PersistentLayerUpdateBegin and
                    // PersistentLayerUpdateEnd, and the view is redrawn after End.
                    m_ownerView.m_chart.PersistentLayerRenderSeries(seriesListOK, this.m_axisX);
                    m_ownerView.m_chart.PersistentLayerUpdateEnd(this);
                    UpdateView();

                    return result;
                }
                else
                {
                    result = PersistentRenderingResult.InvalidOwnerView;
                }
                return result;
            }
            catch (Exception ex)
            {
            }
            // Reached only when an exception was thrown, and that case is reported as
            // InvalidOwnerView.
            return PersistentRenderingResult.InvalidOwnerView;
        }
        /// <summary>
        /// Requests a full chart redraw when the chart reference is valid.
        /// </summary>
        internal void UpdateView()
        {
            if (m_chart.IsValidRef())
            {
                m_chart.DrawChart();
            }
        }
        #endregion
        /// <summary>
        /// Frees the texture and the back buffer surface but keeps the layer in the owner's list;
        /// Dispose does the removal.
        /// </summary>
        internal virtual void DisposeWithoutRemoving()
        {
            if (0 <= m_texture)
            {
                m_chart.DisposeTexture(ref m_texture);
            }
            if (0 <= m_backBufferSurface)
            {
                m_chart.DisposeTexture(ref m_backBufferSurface);
            }
            m_lastLayerAsBitmap = null;
        }
        internal override bool SetSubNodeOwners(IChartNodeInt ownerNode)
        {
            base.SetSubNodeOwners(ownerNode);
            return false;
        }
        /// <summary>
        /// Ignores child notifications; the intensity layer overrides this to relay them.
        /// </summary>
        internal override void ChildPropertyChanged(object relayer, object source, uint flags, string param)
        {
        }
        internal static void AntiAliasingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as PersistentSeriesRenderingLayerBase).AntiAliasingChanged((bool)e.NewValue);
        }
        /// <summary>
        /// Does nothing when the value is unchanged; otherwise stores the flag and redraws.
        /// </summary>
        void AntiAliasingChanged(bool antiAliasing)
        {
            if (m_bAntiAliasing == antiAliasing)
                return;
            m_bAntiAliasing = antiAliasing;
            if (m_chart.IsValidRef())
            {
                m_chart.DrawChart();
            }
        }

        #endregion
        #region Properties
        /// <summary>
        /// Gets or sets anti-aliasing. Works also if the GPU doesn't support anti-aliasing in hardware. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets anti-aliasing. Works also if the GPU doesn't support anti-aliasing in hardware. This is a dependency property.")]
        public bool AntiAliasing
        {
            get { return (bool)GetValue(AntiAliasingProperty); }
            set { SetValue(AntiAliasingProperty, value); }
        }

        /// <summary>
        /// Freezable cloning creates a base-class instance, which ClonePrivates then fills.
        /// </summary>
        protected override System.Windows.Freezable CreateInstanceCore()
        {
            return new PersistentSeriesRenderingLayerBase();
        }

        /// <summary>
        /// Copies the owner, axis, flags, sizes, clear color and alpha factor, but no GPU handles:
        /// m_texture keeps its -1 initializer and m_backBufferSurface is set to -1, so the clone
        /// owns no texture. The clone shares the owner view and the last bitmap but is not added to
        /// the owner's layer list.
        /// </summary>
        protected override void ClonePrivates(System.Windows.Freezable sourceFreezable)
        {
            base.ClonePrivates(sourceFreezable);
            PersistentSeriesRenderingLayerBase fe = sourceFreezable as PersistentSeriesRenderingLayerBase;
            this.m_axisX = fe.m_axisX;
            this.m_backBufferSurface = -1;
            this.m_bAlphaMultiplyPending = fe.m_bAlphaMultiplyPending;
            this.m_bAntiAliasing = fe.m_bAntiAliasing;
            this.m_bClearPending = fe.m_bClearPending;
            this.m_bTexturePresentedOnBackbufferAtLeastOnce = fe.m_bTexturePresentedOnBackbufferAtLeastOnce;
            this.m_bTextureRecreatingCloneFromOldTexture = fe.m_bTextureRecreatingCloneFromOldTexture;

            this.m_clearColor = fe.m_clearColor;
            this.m_fAlphaFactor = fe.m_fAlphaFactor;

            this.m_iHeight = fe.m_iHeight;
            this.m_iWidth = fe.m_iWidth;

            this.m_lastLayerAsBitmap = fe.m_lastLayerAsBitmap;

            this.m_ownerView = fe.m_ownerView;
        }
        #endregion
    }
}
