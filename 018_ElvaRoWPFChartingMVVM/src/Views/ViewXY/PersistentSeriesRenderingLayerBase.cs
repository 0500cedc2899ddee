/*
 * A base layer that keeps series drawings in an offscreen render-target texture, so they
 * accumulate from call to call instead of being redrawn each frame. The constructor adds the layer
 * to the owner view's persistent-layer list, and Dispose removes it and frees textures through
 * HandleDeviceClosing. RenderSeries_Internal is the shared drawing path: it does nothing while the
 * device is unavailable, may rebuild the texture for PersistentSeriesRenderingLayer, wraps amxym
 * between the chart's begin and end calls, and then requests rendering. Clearing works by storing
 * a color, setting m_bClearPending and running an empty render pass. Texture handles and owner
 * references are not serialized.
 */
using System;
using ElvaRo.Common.InternalExtensions;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.Serialization;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
	/// <summary>
	/// Represents base rendering layer for persisted series data rendering.
	/// </summary>
	[Serializable]
    public class PersistentSeriesRenderingLayerBase : ChartNode
    {
        /// <summary>
		/// Initializes new instance of PersistentSeriesRenderingLayerBase class.
		/// </summary>
		public PersistentSeriesRenderingLayerBase()
            : base()
        {
        }
        /// <summary>
		/// Initializes new instance of PersistentSeriesRenderingLayerBase class
		/// </summary>
		/// <param name="xAxis">Bounded X axis</param>
		/// <param name="ownerView">ViewXY that instance of PersistentSeriesRenderingLayerBase is assigned to.</param>
        public PersistentSeriesRenderingLayerBase(ViewXY ownerView, AxisX xAxis)
            : base(ownerView)
		{
            // With a null owner, the layer gets no view and no X axis, so RenderSeries_Internal
            // reports InvalidOwnerView.
            if(ownerView != null)
            {
		    m_ownerViewXY = ownerView;
		    m_ownerViewXY.m_listPersistentRenderingLayers.Add(this);

		    m_xAxis = xAxis;
            }

		}
		/// <summary>
		/// Disposes PersistentSeriesRenderingLayerBase.
		/// </summary>
		/// <param name="disposing">Whether disposing</param>
		protected override void Dispose(bool disposing)
		{
            if (disposing)
            {
                // Textures are released before the chart and owner references are dropped.
                HandleDeviceClosing();
                if (m_ownerViewXY != null && m_ownerViewXY.m_listPersistentRenderingLayers != null)
                {
                    m_ownerViewXY.m_listPersistentRenderingLayers.Remove(this);
                }
            }

            // These references and handles are cleared even when disposing is false.
            m_xAxis = null;
			m_iOffscreenTextureRow = -1; 
            m_renderTextureHandleCreatedByDriver = null;
			m_ownerViewXY = null;
            m_iOffscreenTexture = -1;
            base.Dispose(disposing);
		}

        [NonSerialized]
        internal int m_iOffscreenTexture = -1;

        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            // Deserialized handles are meaningless on the current device, so they are reset to -1
            // and the clear color goes back to transparent.
            m_iOffscreenTexture = -1;
            m_clearColorRD = ColorRD.Transparent;
            m_iOffscreenTextureRow = -1;
        }

        #region Rendering
		/// <summary>
		/// Passes an empty series list, so with a valid owner the pass returns Ok and draws nothing
		/// beyond what the begin and end calls do. Any other result still triggers a rendering
		/// request.
		/// </summary>
		internal virtual void UpdateRenderInfoWithClearcolor(ColorRD clearColor)
		{
            m_clearColorRD = clearColor;

			m_bClearPending = true;
            if (RenderSeries_Internal(new List<PointLineSeriesBase>()) != PersistentRenderingResult.Ok)
            {
                RequestRendering();
            }
		}
		
		/// <summary>
		/// Replaces the offscreen texture with a new one at the chart's current client size. The
		/// presented flag is reset so the resimulation branch in RenderSeries_Internal stays off
		/// until the new texture has been shown. The method ends by scheduling a clear with the
		/// current clear color, which runs a nested render pass.
		/// </summary>
		internal void _CreateLowLevelData()
		{
            if (0 <= m_iOffscreenTexture)
            {
                m_chart.DisposeTexture(ref m_iOffscreenTexture);
            }

			if(m_chart.IsValidRef(false))
			{
				m_iWidth = m_chart.m_iClientSizeW;
				m_iHeight = m_chart.m_iClientSizeH;

                

                IRenderingEngine re = (m_chart != null) ? m_chart.m_rd : null;
                if (re != null)
                {
                    m_iOffscreenTexture = re.CreateRenderTargetTexture(m_iWidth, m_iHeight);
                    m_bTexturePresentedOnBackbufferAtLeastOnce = false;
                }

			}


            UpdateRenderInfoWithClearcolor(m_clearColorRD);
		}

        /// <summary>
        /// Captures the current offscreen texture into bitmap data, held until HandleDeviceClosing
        /// or Dispose drops it.
        /// </summary>
        internal void CreateNonserializableData()
        {
            if (0 <= m_iOffscreenTexture && m_chart.IsValidRef(false) && null != m_chart.m_rd)
            {
                m_renderTextureHandleCreatedByDriver = m_chart.m_rd.CaptureRenderTargetToBitmap(m_iOffscreenTexture);
            }
        }
		#endregion

		#region Series rendering
		/// <summary>
        /// Renders series and/or ends existing rendering row if maximum size over persisted.
		/// </summary>
		/// <param name="series">The series to be rendered</param>
        /// <returns></returns>
        public PersistentRenderingResult RenderSeries(PointLineSeriesBase series)
		{
			// Wraps the single series in a list; the same X-axis and owner checks apply.
			return this.RenderSeries_Internal(new List<PointLineSeriesBase>(){ series});
        }

        internal PersistentRenderingResult RenderSeries_Internal(List<PointLineSeriesBase> seriesList)
		{
			#region Operation mode check
			// While the rendering device is not available, calls return Ok without
			// rendering. The data is dropped, not queued.
			if(null != m_chart && m_chart.m_deviceState != LightningChart.DeviceState.DeviceAvailable)
			{
				return PersistentRenderingResult.Ok;
			}
			#endregion

			PersistentRenderingResult ret = PersistentRenderingResult.Ok;
			try
			{
				if(m_ownerViewXY != null && m_ownerViewXY.m_owner != null)
				{
                    if(this is PersistentSeriesRenderingLayer)
                    {
                        PersistentSeriesRenderingLayer psrl = (PersistentSeriesRenderingLayer) this;
                        // The texture is rebuilt only for PersistentSeriesRenderingLayer, and only
                        // when no clear, alpha multiply or rebuild is pending, a texture exists,
                        // and it has been presented at least once.
                        if (!m_bAlphaMultiplyPending && m_bTexturePresentedOnBackbufferAtLeastOnce && !m_bTextureRecreatingCloneFromOldTexture && !m_bClearPending && null != m_ownerViewXY.m_chart.m_rd && 0 <= m_iOffscreenTexture)
                        {
                            // True when the engine cannot reuse its anti-aliased texture as a
                            // render target, yet anti-aliasing is supported with a nonzero factor.
                            bool normalTextureResimulation = (!m_ownerViewXY.m_chart.m_rd.ReusingAATextureAsRenderTargetSupported() && m_ownerViewXY.m_chart.m_rd.IsAntiAliasSupported() && m_ownerViewXY.m_chart.m_rd.AntiAliasFactor() != 0);

							if (normalTextureResimulation)
							{
								// The old handle is parked in m_oldTexture before the rebuild. The
								// rebuild flag and the reset presented flag keep the nested clear
								// pass from entering this branch again, and the old texture is
								// disposed only after the new one exists.
								psrl.m_oldTexture = m_iOffscreenTexture;
								m_iOffscreenTexture = -1;
								m_bTextureRecreatingCloneFromOldTexture = true;
								_CreateLowLevelData();
							
								m_chart.DisposeTexture(ref psrl.m_oldTexture);
							}
                        }
                    }

					// mBeginPersistentLayerRendering, amxym and mEndPersistentLayerRendering run in this order, even when no
					// series matched the X axis.
					m_ownerViewXY.m_chart.mBeginPersistentLayerRendering(this);
					List<PointLineSeriesBase> rendered = new List<PointLineSeriesBase>();

					// A series on another X axis is skipped but does not stop the rest: with three
					// series where only the second uses another axis, the first and third are
					// drawn and InvalidXAxis is returned. Every listed series with a fully
					// transparent line color is switched to white, skipped ones included, and the
					// change stays on the series.
					foreach(PointLineSeriesBase pl in seriesList)
					{
						if(pl.m_axisX == m_xAxis)
						{
							rendered.Add(pl);
						}
						else
						{
							ret = PersistentRenderingResult.InvalidXAxis;
						}
                        if (pl.m_lineStyle.m_color.A == 0)
                        {
                            pl.m_lineStyle.m_color = ColorRD.White;
                        }
                    }

                    m_ownerViewXY.m_chart.amxym(rendered, m_xAxis);
					m_ownerViewXY.m_chart.mEndPersistentLayerRendering(this);
                    RequestRendering();
					return ret;
				}

				// Without an owner view, or without that view's owner, nothing is drawn and the
				// begin and end calls are not made.
				ret = PersistentRenderingResult.InvalidOwnerView;


				return ret;
			}
			catch(Exception)
			{
			}

			// Any exception thrown during the pass is caught and reported as InvalidOwnerView.
			return PersistentRenderingResult.InvalidOwnerView;
        }

		/// <summary>
		/// Requests the chart to render.
		/// </summary>
        internal void RequestRendering()
        {
            // Does nothing unless the chart reference is valid; otherwise it calls
            // _MessageCountDeploymentKeyUpdate.
            if (m_chart.IsValidRef(false))
            {
                m_chart._MessageCountDeploymentKeyUpdate();
            }
        }
		#endregion

        /// <summary>
        /// Disposes whichever of the two textures currently holds a handle, and drops the captured
        /// bitmap data.
        /// </summary>
        internal virtual void HandleDeviceClosing()
        {
            if (0 <= m_iOffscreenTexture)
            {
                m_chart.DisposeTexture(ref m_iOffscreenTexture);
            }
            if (0 <= m_iOffscreenTextureRow)
            {
                m_chart.DisposeTexture(ref m_iOffscreenTextureRow);
            }
            m_renderTextureHandleCreatedByDriver = null;
        }

        internal override bool SetSubNodeOwners(IChartNodeInt newOwner)
        {
            base.SetSubNodeOwners(newOwner);
            return false;
        }

        /// <summary>
        /// Empty at this level, so child changes stop here unless a derived layer overrides this,
        /// as the intensity layer does.
        /// </summary>
        internal override void ChildPropertyChanged(object source, object e, uint flags, string position)
        {
                
        }

        #region Rendering and related
        [NonSerialized]
        internal ViewXY m_ownerViewXY;
        [NonSerialized]
        internal AxisX m_xAxis;
        [NonSerialized]
        internal ElvaRo.RenderingDefinitions.IBitmapData m_renderTextureHandleCreatedByDriver;
        internal new bool m_bAntiAliasing = false;
        [NonSerialized]
        internal ColorRD m_clearColorRD = ColorRD.Transparent;
        /// <summary>
        /// MultiplyAlpha on PersistentSeriesRenderingLayer sets this factor and puts it back to 1
        /// after rebuilding the texture.
        /// </summary>
        internal float m_fAlphaFactor = 1f;
        [NonSerialized]
        internal int m_iOffscreenTextureRow = -1;
        /// <summary>
        /// Width and height of the client area when the offscreen texture was last created.
        /// </summary>
        internal int m_iWidth;
        internal int m_iHeight;
        internal bool m_bClearPending;
        internal bool m_bAlphaMultiplyPending;
        internal bool m_bTextureRecreatingCloneFromOldTexture;
        internal bool m_bTexturePresentedOnBackbufferAtLeastOnce;
        #endregion
        #region AntiAliasing
		/// <summary>
		/// Gets or sets anti-aliasing. Works also if the GPU doesn't support anti-aliasing in hardware. This is a dependency property.
		/// </summary>
		[Description("Gets or sets anti-aliasing. Works also if the GPU doesn't support anti-aliasing in hardware. This is a dependency property.")]
		[DefaultValue(false)]
		public bool AntiAliasing
		{
			get
			{
				return (bool)GetValue(AntiAliasingProperty);
			}
			set
			{
				SetValue(AntiAliasingProperty, value);
			}
		}

		public static readonly DependencyProperty AntiAliasingProperty = DependencyProperty.Register("AntiAliasing", typeof(bool), typeof(PersistentSeriesRenderingLayerBase), new PropertyMetadata(false, new PropertyChangedCallback(OnAntiAliasingChanged)));
		/// <summary>
		/// Unlike most chart settings, an anti-aliasing change only requests a redraw through the
		/// chart and does not invalidate the chart.
		/// </summary>
		internal static void OnAntiAliasingChanged(DependencyObject owner, DependencyPropertyChangedEventArgs args)
		{
            PersistentSeriesRenderingLayerBase view = (PersistentSeriesRenderingLayerBase)owner;
			bool newValue = (bool)args.NewValue;
			if (view.m_bAntiAliasing == newValue)
			{
				return;
			}
			view.m_bAntiAliasing = newValue;

            if (view.m_chart.IsValidRef(false))
            {
                view.m_chart._MessageCountDeploymentKeyUpdate();
            }

        }
        #endregion

		#region Clone and copy
		/// <summary>
		/// Creates a new instance of the PersistentSeriesRenderingLayerBase class. 
		/// </summary>
		/// <returns>The new PersistentSeriesRenderingLayerBase.</returns>
		protected override System.Windows.Freezable CreateInstanceCore()
		{
            // Uses the parameterless constructor, so the new instance is not added to any view's
            // layer list.
            return new PersistentSeriesRenderingLayerBase();
		}

		/// <summary>
		/// Copies private fields from the source object.
		/// </summary>
		/// <param name="sourceFreezable">The PersistentSeriesRenderingLayerBase object from which to copy.</param>
		protected override void ClonePrivates(System.Windows.Freezable sourceFreezable)
		{
			// The offscreen texture handle is not copied and the row handle is set to -1, so the
			// clone starts without GPU textures. The owner view, axis and captured bitmap data are
			// shared as references with the source.
			base.ClonePrivates(sourceFreezable);

            PersistentSeriesRenderingLayerBase source = sourceFreezable as PersistentSeriesRenderingLayerBase;

            m_xAxis = source.m_xAxis;
            m_iOffscreenTextureRow = -1;
            m_bAlphaMultiplyPending = source.m_bAlphaMultiplyPending;
            m_bAntiAliasing = source.m_bAntiAliasing;
            m_bClearPending = source.m_bClearPending;
            m_bTexturePresentedOnBackbufferAtLeastOnce = source.m_bTexturePresentedOnBackbufferAtLeastOnce;
            m_bTextureRecreatingCloneFromOldTexture = source.m_bTextureRecreatingCloneFromOldTexture;
            m_clearColorRD = source.m_clearColorRD;
            m_fAlphaFactor = source.m_fAlphaFactor;
            m_iHeight = source.m_iHeight;
            m_iWidth = source.m_iWidth;
            m_renderTextureHandleCreatedByDriver = source.m_renderTextureHandleCreatedByDriver;
            m_ownerViewXY = source.m_ownerViewXY;
            }
		#endregion

    }
}
