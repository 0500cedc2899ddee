// More members of the chart class.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Series3D;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting.Views.View3D;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using System.ComponentModel;
using ElvaRo.Common.InternalEnums;
using ElvaRo.RenderingEngines.Gdi;
using MessageSeverity = ElvaRo.WPF.BindableCharting.MessageSeverity;
using RDLight3DList = ElvaRo.WPF.BindableCharting.RDLight3DList;
using Vector3 = SharpDX.Vector3;
using StackTrace = System.Diagnostics.StackTrace;
using StringBuilder = System.Text.StringBuilder;
using GraphicsPath = System.Drawing.Drawing2D.GraphicsPath;
using ElvaRo.WinForms.Charting.Maps;
using Map = ElvaRo.WinForms.Charting.Maps.Map;
using Region = ElvaRo.WinForms.Charting.Maps.Region;
using TileLayer = ElvaRo.WinForms.Charting.Maps.TileLayer;
using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;

namespace ElvaRo.WinForms.Charting
{
    public sealed partial class LightningChart
    {
        // The parameterless constructor the designer, the zoom bar's inner chart, HalfDonut and the programs use; LanneRen.cs's constructor takes
        // null settings as defaults.
        public LightningChart()
            : this(null)
        {
        }

        internal LegendBoxLayoutCalculator m_legendBoxLayoutCalculator;

        internal global::gtawb m_dcGDI;

        /// <summary>
        /// The draw order here is the color fill, then the bitmap, then the color for
        /// ColorOverBitmap, and the border last so it lies on top. With useExternalStencil set,
        /// DrawColoredFill is told not to manage the stencil itself. fill must not be null.
        /// </summary>
        internal void DrawRectFillRotatedBordered(
            ElvaRo.RenderingDefinitions.RectangleRD rect,
             ElvaRo.RenderingDefinitions.PointFloat anchor, Fill fill,
            bool clip, ElvaRo.RenderingDefinitions.RectangleRD clipRect, double angle,
            BorderType borderType, float borderWidth, ElvaRo.RenderingDefinitions.ColorRD colorBorderStart, ElvaRo.RenderingDefinitions.ColorRD colorBorderStop,
            bool useExternalStencil)
        {
            if (m_rd == null)
            {
                return;
            }

            // With no fill, a call returns early only when it has no border to draw either.
            if (fill.m_enumStyle == RectFillStyle.None)
            {
                if (borderType == BorderType.None || borderWidth <= 0)
                {
                    return;
                }
            }

            ElvaRo.RenderingDefinitions.RectangleRD rectClipSave = ElvaRo.RenderingDefinitions.RectangleRD.Empty;

            if (clip)
            {
                rectClipSave = m_rd.GetClipRect();
                m_rd.SetClipRect(clipRect);
            }

            if ((fill.m_enumStyle != RectFillStyle.None) && (fill.m_enumStyle != RectFillStyle.ColorOverBitmap))
            {
                DrawColoredFill(rect, anchor, angle, fill, true, !useExternalStencil);
            }

            ElvaRo.RenderingDefinitions.SizeFloat dSize = new ElvaRo.RenderingDefinitions.SizeFloat(rect.Width, rect.Height);

            if (borderType != BorderType.None && 0 < borderWidth)
            {
                // An inner border needs at least a 1-pixel size for the bitmap area. For example,
                // a 0.5 by 20 rectangle becomes 1 by 20.
                if (borderType == BorderType.Inner)
                {
                    if (rect.Width < 1.0f && rect.Height < 1.0f)
                    {
                        dSize = new ElvaRo.RenderingDefinitions.SizeFloat(1.0f, 1.0f);
                    }
                    else if (rect.Width < 1.0f)
                    {
                        dSize = new ElvaRo.RenderingDefinitions.SizeFloat(1.0f, rect.Height);
                    }
                    else if (rect.Height < 1.0f)
                    {
                        dSize = new ElvaRo.RenderingDefinitions.SizeFloat(rect.Width, 1.0f);
                    }
                }
            }

            if (clip)
            {
                m_rd.SetClipRect(rectClipSave);
            }

            if (fill.m_enumStyle == RectFillStyle.Bitmap || fill.m_enumStyle == RectFillStyle.ColorOverBitmap)
            {
                if (fill.m_bitmapFill != null)
                {
                    ElvaRo.RenderingDefinitions.RectangleRD rectBitmapClipSave = ElvaRo.RenderingDefinitions.RectangleRD.Empty;
                    if (clip)
                    {
                        rectBitmapClipSave = m_rd.GetClipRect();
                        m_rd.SetClipRect(clipRect);
                    }

                    if (fill.m_bitmapFill.m_iImageSurfaceIx < 0 || m_rd.IsTextureDisposed(fill.m_bitmapFill.m_iImageSurfaceIx))
                    {
                        fill.m_bitmapFill.m_iImageSurfaceIx = m_rd.CreateTexture(fill.m_bitmapFill.m_IImageFileRef, fill.m_bitmapFill.m_iImageAlpha);
                    }


                    // Unlike DrawRectFill, the filter falls back to Point sampling when smoothing
                    // is off. After the draw it is reset only when smoothing was applied.
                    if (fill.m_bitmapSmoothingFilter != BitmapSmoothing.None && m_renderOptions.m_uiAntiAliasLevel !=0)
                    {
                        m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MinFilter, (ElvaRo.RenderingDefinitions.TextureFilter) fill.m_bitmapSmoothingFilter);
                        m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MagFilter, (ElvaRo.RenderingDefinitions.TextureFilter) fill.m_bitmapSmoothingFilter);
                    }
                    else
                    {
                        m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MinFilter, ElvaRo.RenderingDefinitions.TextureFilter.Point);
                        m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MagFilter, ElvaRo.RenderingDefinitions.TextureFilter.Point);
                    }

                    float fBitmapOverBorderInset = 0.0f;
                    // With an inner border, the bitmap is inset by the border width so the border
                    // does not hide it.
                    if (borderType == BorderType.Inner)
                    {
                        fBitmapOverBorderInset = borderWidth;
                    }

                    // Tiled-original bitmaps are centered on the anchor point, turned by the
                    // angle, and moved by whole pixels so tiles stay pixel-aligned. With anchor
                    // (0, 0), dir is (0.5 × width, -0.5 × height) before rotation.
                    if (fill.m_bitmapFill.m_enumLayout == BitmapFillLayout.Tile)
                    {
                        ElvaRo.RenderingDefinitions.PointFloat cs = new ElvaRo.RenderingDefinitions.PointFloat(rect.X + rect.Width / 2.0f, rect.Y + rect.Height / 2.0f);
                        ElvaRo.RenderingDefinitions.PointFloat dir = new ElvaRo.RenderingDefinitions.PointFloat((0.5f - anchor.X) * rect.Width, (anchor.Y - 0.5f) * rect.Height);
                        ElvaRo.RenderingDefinitions.PointFloat rotPt = MathRoutines.Rotate(new ElvaRo.RenderingDefinitions.PointFloat(dir.X, dir.Y), MathRoutines.DegreesAsRadians(angle));
                        cs.X += (int)rotPt.X;
                        cs.Y -= (int)rotPt.Y;

                        lmtfh = m_rd.DrawRotatedTexturedRect(new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f), cs, dSize, fill.m_bitmapFill.m_iImageSurfaceIx, (ElvaRo.RenderingDefinitions.BitmapFillLayout)fill.m_bitmapFill.m_enumLayout, fill.m_bitmapFill.m_iImageWidth, fill.m_bitmapFill.m_iImageHeight,  fill.m_bitmapFill.m_imageTintColor, angle, fBitmapOverBorderInset);

                    }
                    else
                    {
                        ElvaRo.RenderingDefinitions.PointFloat cs = new ElvaRo.RenderingDefinitions.PointFloat(rect.X + rect.Width / 2.0f, rect.Y + rect.Height / 2.0f);
                        lmtfh = m_rd.DrawRotatedTexturedRect(new ElvaRo.RenderingDefinitions.PointFloat(anchor.X, anchor.Y), cs, dSize, fill.m_bitmapFill.m_iImageSurfaceIx, 
                            (ElvaRo.RenderingDefinitions.BitmapFillLayout)fill.m_bitmapFill.m_enumLayout, fill.m_bitmapFill.m_iImageWidth, fill.m_bitmapFill.m_iImageHeight, fill.m_bitmapFill.m_imageTintColor, angle, fBitmapOverBorderInset);
                    }



                    if (fill.m_bitmapSmoothingFilter != BitmapSmoothing.None && m_renderOptions.m_uiAntiAliasLevel !=0)
                    {
                        m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MinFilter, ElvaRo.RenderingDefinitions.TextureFilter.None);
                        m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MagFilter, ElvaRo.RenderingDefinitions.TextureFilter.None);
                    }
                    if (clip)
                    {
                        m_rd.SetClipRect(rectBitmapClipSave);
                    }
                }

            }
            if ((fill.m_enumStyle == RectFillStyle.ColorOverBitmap))
            {
                DrawColoredFill(rect, anchor, angle, fill, true, !useExternalStencil);
            }

            if (borderType != BorderType.None && 0 < borderWidth)
            {
                m_rd.DrawRotatedBorder(rect, new ElvaRo.RenderingDefinitions.PointFloat(anchor.X, anchor.Y), angle, (ElvaRo.RenderingDefinitions.BorderType)borderType, borderWidth, colorBorderStart, colorBorderStop);
            }



        }

        // cached color spectrum
        private static readonly ColorRD[] ColorSpectrumArray =
            new ColorRD[] { ColorRD.Red, ColorRD.Yellow, ColorRD.Green, ColorRD.Blue, ColorRD.Violet };

        internal ChartTitlePosition m_titlePosition;

		/// <summary>
		/// Called when chart, view, device or something similar needs DD updates.
		/// </summary>
		/// <param name="engineChanging">Used to tell, if Reset() or Flip() is called from SwitchRenderingEngine() </param>
		internal void FreeAllDrawData(bool engineChanging = false)
		{
			// Each notice holds its own draw data, which must be freed with the rest so it is
			// rebuilt after a device or size change.
			if (_licensingNag != null)
			{
				((IDDContainer)_licensingNag).FreeDrawData();
			}
			if (_evaluationNag != null)
			{
				((IDDContainer)_evaluationNag).FreeDrawData();
			}
			if (_academicNag != null)
			{
				((IDDContainer)_academicNag).FreeDrawData();
			}
			if (_subscriptionExpiredNag != null)
			{
				((IDDContainer)_subscriptionExpiredNag).FreeDrawData();
			}
			if (_trialTimeAllmostOverNag != null)
			{
				((IDDContainer)_trialTimeAllmostOverNag).FreeDrawData();
			}
			if (m_view3D != null)
			{
				// The reason tells the view whether the rendering engine itself is being replaced,
				// in which case engine-bound resources must go too.
				m_view3D.FreeDrawData();
			}
			if (m_viewXY != null)
			{
				m_viewXY.FreeDrawData();
				m_viewXY.FreeStaticXGridDrawData();
				
				m_viewXY.FreeAllLegendBoxIconData();
				m_viewXY.PendingFreeLegendBoxIconData();
				m_viewXY.ClearAllPersistencyAreas();
				m_viewXY.pjpjq();
				if (m_viewXY.m_map != null)
				{
					m_viewXY.m_map.sqrzv(true);
				}
				// Marks map data for rebuilding on the next draw.
				lmtjv = true;
                if (m_viewXY.natre != null)
                {
                    foreach (ElvaRo.WinForms.Charting.Views.ViewXY.PersistentSeriesRenderingLayerBase persistentDrawLayer in m_viewXY.natre ?? Enumerable.Empty<ElvaRo.WinForms.Charting.Views.ViewXY.PersistentSeriesRenderingLayerBase>())
                    {
                        // Layers are disposed without being removed from the list, so they stay
                        // registered and are recreated on the next draw.
                        persistentDrawLayer.DisposeAllResources();
                    }
                }
			}
			if (m_viewPolar != null)
			{
				m_viewPolar.FreeDrawData();
				m_viewPolar.FreeAllLegendBoxIconData();
				m_viewPolar.PendingFreeLegendBoxIconData();
			}
			if (m_viewSmith != null)
			{
				m_viewSmith.FreeDrawData();
				m_viewSmith.FreeAllLegendBoxIconData();
				m_viewSmith.PendingFreeLegendBoxIconData();
			}
			if (m_viewPie3D != null)
			{
				m_viewPie3D.FreeDrawData();
				m_viewPie3D.FreeAllLegendBoxIconData();
				m_viewPie3D.PendingFreeLegendBoxIconData();
			}
			ClearMarkerData();
			FreeScrollBarDrawData();
			FreeAllFillDrawData();
			ibigv();

			if (m_title != null)
			{
				m_title.FreeDrawData();
			}
			if (0 <= lmtds)
			{
				ChartExtensions.ReleaseRendererObject(this, ref lmtds);
			}
			// Fill, stencil and test pattern survive an ordinary free and are released only when
			// the engine changes.
			if (engineChanging)
			{
				ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref lmtkf);
				ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref lmtke);
			}
			ElvaRo.RenderingEngine.DrawData.Dispose(lmtkb);

			if (_academicNag != null && _academicNag._label != null && _academicNag._label.m_fill != null)
			{
				_academicNag._label.m_fill.DisposeBrushes();
			}

			if (m_annotationMapPowered != null)
			{
				m_annotationMapPowered.FreeDrawData(engineChanging ? FreeDrawDataReason.EngineChanged : FreeDrawDataReason.None);
			}

			// Needs to be done when 3D is using a Pie device.
			// Pie text can persist only if it is removed from both vector and bitmap devices.
			if (m_rd != null)
			{
				if (m_rd.GetDirectX() == FeatureNumberViewPie3D)
				{
					(m_rd as ElvaRo.RenderingEngine11.RenderingEngine11).ClearAllTextBuffers();
				}
			}
		}

        private const int FeatureNumberViewPie3D = 11;

        // The scroll bar's draw-data free is ScrollBarBase.Reset here.
        internal void FreeScrollBarDrawData()
        {
            if (m_listHorizontalScrollBars != null)
            {
                foreach (HorizontalScrollBar s in m_listHorizontalScrollBars)
                {
                    s.Reset();
                }
            }
            if (m_listVerticalScrollBars != null)
            {
                foreach (VerticalScrollBar s in m_listVerticalScrollBars)
                {
                    s.Reset();
                }
            }
        }

        // FreeAllFillDrawData: the blink fills on map, polar sector and polygon are lmtcm/lmtcn/lmtco, Fill.FreeDrawData is
        // Fill.DisposeBrushes here.
        internal void FreeAllFillDrawData()
        {
            Fill[] fills = { m_fillBackground, lmtcm, lmtcn, lmtco };
            foreach (Fill fill in fills)
            {
                if (fill != null)
                {
                    fill.DisposeBrushes();
                }
            }
        }

        internal readonly object m_renderingStateLock = new object();

        /// <summary>
        /// Initiates DeviceState to 'DeviceState.DeviceNotAvailableWaitingCreationOnTimer', initialize & enables privately owned m_timerRenderDeviceRecreater of LanneRen instance.
        /// </summary>
        /// <remarks>
        /// Info :
        ///  1) Gives opportunity to LC's inner Engine(_rd) objects to be flushed for next possible render device creation if available
        ///  (For example, in the case of connecting remote station due to RDP; creation might be attempted till the connection of same remote station's connection(credentials, etc) is finalized.)
        ///  2) 'DrawingStateCheck' method & 'm_timerRenderDeviceRecreater' handlers uses/resets its functionality according to the updated states.
        /// </remarks>
        internal void RecreateRenderDeviceWithTimer()
        {
            if (m_bDisposed)
            {
                return;
            }

            // A recreate attempt is already waiting on the timer, so calling again would restart
            // it.
            if (ChartTools.IsTimerEnabled(m_timerRenderDeviceRecreater))
            {
                // Wait until timer is ready
                return;
            }

            // The original engine is the same object as the current one, so it must not be swapped
            // in and disposed below.
            if (m_OrgEngine == m_rd && m_rd != null)
            {
                m_OrgEngine = null; // Another control may be using same engine
            }

            {
                // Flush resources here since they are probably lost already
                if (m_OrgEngine != null)
                {
                    // Flush resources
                    FreeAllDrawData(false);

                    // The current engine is swapped back to the original one. The replaced engine
                    // is disposed only after the delegates have been updated, so nothing still
                    // points at it.
                    IRenderingEngine TmpRD = m_rd;
                    m_rd = m_OrgEngine;
                    m_OrgEngine = null;

                    CreateMeasureDelegates(null);

                    TmpRD.Dispose();
                }
            }

            lock (m_renderingStateLock)
            {
                // A frame caught mid-draw is put back to enabled, so that drawing is not stuck in
                // the drawing state.
                if (lmtfk == dgjsy.exlvc)
                {
                    lmtfk = dgjsy.exluz;
                }
            }

            CheckVisualErrorReport();

            // The timer is started only once per wait. The state change below stops repeated calls
            // from queuing more starts.
            if (lmtfr != dgjsz.phltn)
            {
                // The timer is started through the dispatcher, so it starts on the control's UI
                // thread. The state is set straight away, before that start has happened.
                if (IsHandleCreated)
                    BeginInvoke((Action)(() =>
                    {
                        if (m_timerRenderDeviceRecreater != null)
                        {
                            m_timerRenderDeviceRecreater.Start();
                        }
                    }));
                lmtfr = dgjsz.phltn;
            }
        }

		internal void DrawRectFillRotatedBorderedGDI(RenderingDefinitions.RectangleRD rect, RenderingDefinitions.PointFloat anchor, Fill fill, 
			bool clip, RenderingDefinitions.RectangleRD rectClip, double angle, ElvaRo.RenderingDefinitions.BorderType borderType, float borderWidth, 
			RenderingDefinitions.ColorRD colorBorderStart, RenderingDefinitions.ColorRD colorBorderStop)
		{
			if(lmtlq == null)
				return;

            // Nothing is drawn when there is no fill and the border is either absent or has no
            // width.
            if((fill.m_enumStyle == RectFillStyle.None) && ((borderType == ElvaRo.RenderingDefinitions.BorderType.None) || (borderWidth <= 0.0f)))
				return;

			// The existing clip rectangle is saved only when clipping is requested, and it is
			// restored after the fill and border are drawn.
			RenderingDefinitions.RectangleRD rectClipPrev = lmtlu;

			//Set clipping
			if(clip)
			{
				rectClipPrev = this.lmtlq.dyckz();
				this.lmtlq.dycla(rectClip);
			}

			//Fill
			if(fill.m_enumStyle != RectFillStyle.None)
			{
				this.DrawColoredFillGDI(rect, anchor, (int)angle, fill, true);
			}
				
			//Border
			RenderingDefinitions.SizeFloat sizeRotatedBitmap = new RenderingDefinitions.SizeFloat(rect.Width , rect.Height);
			if(borderType != ElvaRo.RenderingDefinitions.BorderType.None && 0 < borderWidth)
			{
				this.lmtlq.dyclc(rect, anchor, angle, borderType, borderWidth, colorBorderStart, colorBorderStop);
				if(borderType == ElvaRo.RenderingDefinitions.BorderType.Inner)
				{
					// An Inner border needs a bitmap size of at least 1 in each dimension, so any
					// size below 1 is raised to 1.
					if(rect.Width < 1 && rect.Height < 1)
						sizeRotatedBitmap = new RenderingDefinitions.SizeFloat(1, 1);
					else if(rect.Width < 1)
						sizeRotatedBitmap = new RenderingDefinitions.SizeFloat(1, rect.Height);
					else if(rect.Height < 1)
						sizeRotatedBitmap = new RenderingDefinitions.SizeFloat(rect.Width, 1);
				}
			}

			// Clipping is restored before the bitmap pass. That pass sets the clip again, using
			// the restored previous clip rather than rectClip.
			if(clip)	//Restore clipping
				this.lmtlq.dycla(rectClipPrev);

			if(fill.m_enumStyle == RectFillStyle.Bitmap)
			{
				RenderingDefinitions.RectangleRD rectClipPrev_b = RenderingDefinitions.RectangleRD.Empty;

				//Set clipping
				if(clip)
				{
					rectClipPrev_b = this.lmtlq.dyckz();
					this.lmtlq.dycla(rectClipPrev);
				}

				float offsetDist = 0;
				// With an Inner border, the bitmap is inset by the border width so it does not
				// cover the border.
				if(borderType == ElvaRo.RenderingDefinitions.BorderType.Inner)
					offsetDist = borderWidth; //Bitmap fill doesn't overlay border

                if (fill.m_bitmapFill.m_enumLayout == BitmapFillLayout.Stretch)
				{
					RenderingDefinitions.PointFloat pointFRotationCenter = new RenderingDefinitions.PointFloat(rect.X + rect.Width / 2, rect.Y + rect.Height / 2);
                    //First make rotation center point so that negative rotation is positive in C# y-axis space
					RenderingDefinitions.PointFloat pointFMoveBecauseOfNegativeRotation = new RenderingDefinitions.PointFloat((0.5f - anchor.X) * rect.Width, (anchor.Y - 0.5f) * rect.Height);
					//Rotate
					RenderingDefinitions.PointFloat pointFRotMove = MathRoutines.Rotate(new RenderingDefinitions.PointFloat(pointFMoveBecauseOfNegativeRotation.X, pointFMoveBecauseOfNegativeRotation.Y), MathRoutines.DegreesAsRadians(angle));
					pointFRotationCenter.X += (int)pointFRotMove.X;
					pointFRotationCenter.Y -= (int)pointFRotMove.Y;
					this.lmtlq.dyclt(new RenderingDefinitions.PointFloat(0.5f, 0.5f), pointFRotationCenter, 
						sizeRotatedBitmap, fill.m_bitmapFill, angle, offsetDist);
				}
				else
				{
					RenderingDefinitions.PointFloat pointRotationCenter = new RenderingDefinitions.PointFloat(rect.X + rect.Width / 2, rect.Y + rect.Height / 2);
					this.lmtlq.dyclt(anchor, pointRotationCenter, sizeRotatedBitmap, fill.m_bitmapFill, angle, offsetDist);
				}
				if(clip)	//Restore again
					this.lmtlq.dycla(rectClipPrev_b);
			}

		}

        internal DrawDataGdi m_ddFillChartStencilGDI;

        // The whole-client stencil rectangle DrawXYChartGDI remakes each frame, beside m_ddFillChartStencilGDI.
        internal DrawDataGdi m_ddFillWholeAreaGDI;

        internal int m_iRenderEngine;

        private System.Windows.Forms.Timer m_timerRenderDeviceRecreater;

        // SetCursor; the WinForms control's cursor type.
		internal void SetCursor(System.Windows.Forms.Cursor cursor)
		{
			// Assigning only when the value differs avoids needless cursor updates.
			if (Cursor != cursor)
				Cursor = cursor;
		}

        private bool CheckDrawingReady()
        {
            if (m_renderOptions == null)
            {
                ReportChartMessage(MessageSeverity.Warning, MessageType.MissingRenderDevice, this, "Trying to render image without proper rendering options defined. This is not allowed. Please define RenderingOptions variable properly.", new StackTrace().ToString(), false);
                return false;
            }

            if (m_renderOptions.m_deviceType == RendererDeviceType.None)
            {
                ReportChartMessage(MessageSeverity.Warning, MessageType.MissingRenderDevice, this, "Trying to explicitly render image (printing, copying image to clipboard etc.) with device type selection set to \"None\". As no device is selected to be used, no rendering can be done. Please select proper engine type from RenderingOptions.", new StackTrace().ToString(), false);
                return false;
            }

            if (m_rd == null)
            {
                ReportChartMessage(MessageSeverity.Warning, MessageType.MissingRenderDevice, this, "Trying to explicitly render image (printing, copying image to clipboard etc.) without valid device. Without valid device no rendering can be done. Device could be currently reinitializing so the problem might subside by retrying later. ChartMessage event should contain other warnings about not being able to initialize the engine or GetLastEngineInitResults() method can be used to find out why engine initialization failed.", new StackTrace().ToString(), false);
                return false;
            }
            return true;
        }

        /// <summary> Raised when a captured frame has been drawn; the save, copy and print paths take the image then. </summary>
        internal delegate void ImageDrawnHandler();
        internal event ImageDrawnHandler ImageDrawnOnChart;

        /// <summary> Event calls made after the frame is drawn, when RaiseEventsAfterDraw is on. </summary>
        internal System.Collections.Generic.Queue<DelegateListEntry> m_qDelegateEventsAfterDraw = new System.Collections.Generic.Queue<DelegateListEntry>();

		/// <summary>
		/// Builds the renderer light list from the enabled lights and recounts them on the chart:
		/// SunLight counts as directional, every other type as a point light. Both counters are
		/// zeroed first, so each call reflects only the current list.
		/// </summary>
		internal static RDLight3DList CreateRELightsList(View3DBase view)
		{
			var list = new RDLight3DList();
			view.m_Chart.m_iEnabledDirectionalLightCount = view.m_Chart.m_iEnabledPointLightCount = 0;
			if (view.m_listLights != null)
			{
				foreach (var light in view.m_listLights)
				{
					if (light.m_bEnabled)
					{
						var pt3D_target = new ElvaRo.RenderingDefinitions.PointDouble3D(light.m_target.X, light.m_target.Y, light.m_target.Z);
						var pt3D_loc = new ElvaRo.RenderingDefinitions.PointDouble3D(light.m_location.X, light.m_location.Y, light.m_location.Z);
						
						list.Add(new ElvaRo.RenderingDefinitions.Light3D(light.m_bEnabled, (ElvaRo.RenderingDefinitions.LightType)light.m_type, light.m_ambientColorRD, light.m_diffuseColorRD, light.m_specularColorRD, pt3D_target, light.m_bLocationFromCamera, pt3D_loc, light.m_dSpotlightDistribution, light.m_dSpotlightConeAngle, light.m_dAttn0, light.m_dAttn1, light.m_dAttn2));

						if (light.m_type == LightType.Directional)
							view.m_Chart.m_iEnabledDirectionalLightCount++;
						else
							view.m_Chart.m_iEnabledPointLightCount++;
					}
				}
			}

			return list;
		}

        internal System.Collections.Generic.List<RectangleRD> m_listGridFillRectsX = new System.Collections.Generic.List<RectangleRD>();

        internal RectangleRD m_rectForVectorPrint;

        internal ElvaRo.Common.InternalEnums.ModKeys GetModifierKeys()
        {
            return Control.ModifierKeys.KeysToModifiers();
        }

        private void Export(ElvaRo.Common.InternalEnums.Destination destination, string fileName)
        {
            if (!CheckDrawingReady())
                return;

            // Export swaps the rendering state, update counter and destination filename under the
            // rendering lock, so a concurrent render cannot see the half-switched state;
            // everything changed here is restored before the lock is released.
            lock (m_renderingStateLock)
            {
                //Temporarily switch to main-thread external rendering target without threading.
                dgjsy stateBackup = lmtfk;
                // The BeginUpdate/EndUpdate nesting count is saved and zeroed so the forced render
                // below is not suppressed by an update block the caller still has open; it is put
                // back unchanged afterwards.
                int iCount = lmtgx;
                lmtfk = dgjsy.exluz;
                lmtgx=0;
                lmtfo = true;
                //Save export destination.
                lmtcg = destination;
                string fileNameBackup = lmtdp;
                lmtdp = fileName;
                // The GDI render trigger plus the export flag make the next property-change driven
                // render go to the export destination instead of the screen.
                m_bTriggerGDIRender = true;
                
                // This call performs the render synchronously on the calling thread, which is why
                // the state can be restored immediately after it returns. If it throws, the
                // restore lines below are skipped and the chart keeps the export state.
                ExecPropertyChanged(this, this, 1024u, "");

                //Restore state and end update.
                lmtfo = false;
                // m_destinationGDI and m_bTriggerGDIRender are not restored here; only the
                // rendering state, update count, filename and export flag are.
                lmtfk = stateBackup;
                lmtgx = iCount;
                lmtdp = fileNameBackup;
            }
        }

        internal System.Collections.Generic.List<RenderingDefinitions.BatchTextDrawItem> m_listTextsDrawAnnotationsXY;

        internal System.Collections.Generic.List<Annotations.AnnotationXY> m_listDrawedAnnotations = new System.Collections.Generic.List<Annotations.AnnotationXY>();

        /// <summary>
        /// Chart message: information, warnings and errors that the chart handles itself.
        /// </summary>
        [Description("Chart message: information, warnings and errors that the chart handles itself.")]
        public event ChartMessageHandler ChartMessage;

        // RestoreYAxisProperties (m_listVisibleYAxes / m_iVisibleYAxisCount / RestoreStoredPositioningSettings = lmtlf / lmtlh / AxisY.RestoreOriginalParameters, filled and backed
        // up in LanneRen.MainRender).
        /// <summary>
        /// Runs only once per request: the flag is cleared before the visible Y axes restore their
        /// stored positioning settings.
        /// </summary>
        private void RestoreYAxisProperties()
        {
	        if(lmtlj)
	        {
		        lmtlj = false;

		        for(int nAxisIndex = 0; nAxisIndex < lmtlh; nAxisIndex++)
						lmtlf[nAxisIndex].RestoreOriginalParameters();
	        }
        }

        void RenderDataCursor(ElvaRo.WinForms.Charting.DataCursor.DataCursor cursor,  ElvaRo.RenderingDefinitions.PointFloat refLocation, bool isViewXY = false)
        {
            // The data cursors record no label sizes on the view, so no running maxima of the cursor label sizes are kept
            // here.
            
            if (cursor == null || !cursor.isVisible())
                return;
            // A cursor with no owner is adopted by this chart before its sub-nodes take the same
            // owner.
            if (cursor.m_Parent == null)
                cursor.m_Parent = this;
            cursor.ChangeParentChartNode(cursor.m_Parent);
            cursor.UpdateShowState(m_rd, refLocation);
            cursor.DrawCursor(m_rd);
        }

        /// <summary>
        /// Resets the frame state flags and releases the rendering lock at the end of a frame.
        /// </summary>
        private void FinishDrawChartMain()
        {
            // Runs on every exit path that reaches it. It may release a lock taken by another
            // call, which the device-unavailable path above relies on.
            lmtbw = false;
            m_bWaitingForFrame = false;
            if (lmtfk == dgjsy.exlvc)
                lmtfk = dgjsy.exluz;
            if (lmtfm.IsHeld)
            {
                lmtfm.Exit();
            }
            // Refreshes the auto-fit timer for ViewXY after every frame, including skipped ones.
            if (m_chartType == ActiveView.ViewXY)
                RefreshAutoFitTimerStatusForViewXY();
        }

        // RefreshAutoFitTimerStatusForViewXY; the auto-fit timer is AutoYFit.a_pTimerAutoYFit here.
        private void RefreshAutoFitTimerStatusForViewXY()
        {
            if (m_chartType == ActiveView.ViewXY && m_viewXY != null
                && m_viewXY.m_zoomPanOptions != null && m_viewXY.m_zoomPanOptions.m_autoYFit != null)
            {
                bool bAutoFitEnabled = m_viewXY.m_zoomPanOptions.m_autoYFit.m_bEnabled;
                bool bTimerEnabled = ChartTools.IsTimerEnabled(m_viewXY.m_zoomPanOptions.m_autoYFit.a_pTimerAutoYFit);
                if (!bAutoFitEnabled && bTimerEnabled)
                    m_viewXY.m_zoomPanOptions.m_autoYFit.a_pTimerAutoYFit.Stop();
                else if (!bTimerEnabled && bAutoFitEnabled)
                    m_viewXY.m_zoomPanOptions.m_autoYFit.Enabled = true;
            }
        }

        /// <summary>
        /// DeploymentKey starts empty and HasDeploymentKeyChanged starts false. Every chart shares
        /// these two fields, so reads and writes of them should hold DeploymentKeyLock.
        /// </summary>
        private static string DeploymentKey = string.Empty;
        // m_iSetDeploymentKeyCount (static; SetDeploymentKey counts real key changes, HasDeploymentKeyBeenSet reads it)
        private static int nChangeDeploymentKeyCntr;

        internal int m_iLicenseWaitStarted;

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
                    double xWPerPixel = ((double)(lmtct - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight - 2.0)) /
                        ((double)(lmtcs - m_viewXY.m_iMarginTop - m_viewXY.m_iMarginBottom - 2.0));

                    // calculate aspect ratio
                    if (aspectRatioOptions.m_aspectRatio == ViewAspectRatio.Manual)
                        xWPerPixel = aspectRatioOptions.m_dManualAspectRatioWH * xWPerPixel;
                    else if (aspectRatioOptions.m_aspectRatio == ViewAspectRatio.AutoLatitude)
                        xWPerPixel = Map.sqrzc(xWPerPixel, dYMidLatitude);

                    // calculate new axis ranges
                    double dLenX = axisX.m_dMaximum - axisX.m_dMinimum;
                    double dLenY = axisY.m_dMaximum - axisY.m_dMinimum;
                    double dXMid = (axisX.m_dMaximum + axisX.m_dMinimum) / 2.0;
                    double dYLenIfXWasAdjusted = dLenX;
                    double dXLenIfYWasAdjusted = dLenY;

                    Map map = m_viewXY.m_map;

                    bool bMapZoomOutForce = (map != null && map.m_mapType != Map.MapType.Off && map.m_bZoomOut);

                    if ((m_viewXY.anabi == View2D.trkou.anabo || axisY.m_enumMouseActionState == AxisXYBase.AxisAction.DraggingAxis) || bMapZoomOutForce)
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
                        if (Math.Abs(m_iLastWidthOnAspectRatio - lmtct) < Math.Abs(m_iLastHeightOnAspectRatio - lmtcs))
                            dXLenIfYWasAdjusted = dLenX / xWPerPixel;
                        else
                            dYLenIfXWasAdjusted = dLenY * xWPerPixel;
                    m_iLastWidthOnAspectRatio = lmtct;
                    m_iLastHeightOnAspectRatio = lmtcs;

                    bool bXToBeChanged = axisX.m_dMaximum != dXMid + dYLenIfXWasAdjusted / 2.0 || axisX.m_dMinimum != dXMid - dYLenIfXWasAdjusted / 2.0;
                    bool bYToBeChanged = axisY.m_dMaximum != dYMidLatitude + dXLenIfYWasAdjusted / 2.0 || axisY.m_dMinimum != dYMidLatitude - dXLenIfYWasAdjusted / 2.0;

                    // assign new values to axis ranges
                    if (bXToBeChanged)
                    {
                        axisX.FreeDrawData();
                        axisX.m_dMaximum = dXMid + dYLenIfXWasAdjusted / 2.0;
                        axisX.m_dMinimum = dXMid - dYLenIfXWasAdjusted / 2.0;
                        axisX.Maximum = axisX.m_dMaximum;
                        axisX.Minimum = axisX.m_dMinimum;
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

        private static bool HasDeploymentKeyChanged = false;

        internal int m_iLastHeightOnAspectRatio;

        internal int m_iLastWidthOnAspectRatio;


        /// <summary>
        /// Draws only the grid lines by calling the axis drawer with the label lists left null.
        /// Nothing is drawn when the major grid is hidden or missing.
        /// </summary>
        private void DrawXGrid(AxisX axisX, int pageIndex, int pageCount, double xAxisMin, double xAxisMax, int axisIndex, Lcal axisRange)
        {
            if (axisX.m_majorGrid == null || !axisX.m_majorGrid.m_bVisible) return;

            bool applyStencilMinor = false, drawLines = true;
            List<BatchTextDrawItem> batchListLabels = null, batchListGuideText = null, batchListScaleBreakText = null;

            // Anti-aliasing is toggled on then off, leaving it off for the grid lines. The first
            // call still runs any side effect it has in the renderer.
            m_rd.EnableAntiAlias(true);
            m_rd.EnableAntiAlias(false);
            RenderXAxis(axisX, pageIndex, pageCount, m_viewXY.m_iMarginTop, m_viewXY.natrb.Height,
                axisIndex, xAxisMin, xAxisMax, false, false, applyStencilMinor, drawLines,
                false, ref batchListLabels, ref batchListGuideText, ref batchListScaleBreakText, true, axisRange);

            // With a scale break, the grid draw data built here is thrown away. The grids are
            // drawn elsewhere, but the text uses the full-page scale break calculation.
            if (axisRange != null && 0 <= axisRange.oqois)
            {
                //grids have been drawn outherwise but text must be drawn using scale break full page calculation
                if (axisX.m_ddMajorGrid0 != null)
                {
                    RenderingEngine.DrawData.DisposeAndNull(ref axisX.m_ddMajorGrid0);
                }
                if (axisX.m_ddMajorGrid1 != null)
                {
                    RenderingEngine.DrawData.DisposeAndNull(ref axisX.m_ddMajorGrid1);
                }
            }
        }

        private void CheckMapDDFreeingStatus()
        {
            // With no view yet, the map is only marked dirty so it gets handled once the view
            // exists.
            if (m_viewXY == null) // before MoveAndSizeChanged has been called
            {
                lmtjv = true;
                return;
            }
            var map = m_viewXY.m_map;
            if (map != null)
            {
                // Freeing that was requested earlier is carried out here, and the flag is reset so
                // the freeing happens only once per request.
                if (map.nvkjl)
                {
                    map.sqrzw();
                    map.nvkjl = false;
                }
            }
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

                m_rd.SetClipRect(m_viewXY.natrc);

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

        private void RenderPages(bool bDrawIntensitySeries, bool bDrawAllXGridsInBackgroundOrFront, int iXIndex, AxisX axisX, bool bSweep, bool justRenderAnnotationsOnFront = false)
        {
	        int nSweepingPages = 1;
	        if(bSweep == true)
	        {
		        double axisintervallength = (axisX.m_dMaximum - axisX.m_dMinimum);
		        double intervalgap        = (axisX.m_dSweepingGapPercents*axisintervallength)/100.0;
		        // Two pages are needed once the scroll position passes the maximum minus the gap.
		        // For example, minimum 0, maximum 100 and a 10% gap give a gap of 10, so a scroll
		        // position of 95 (> 90) splits the display into page 0 (new data) and page 1 (old
		        // data).
		        if(axisX.m_dScrollPos > ((axisX.m_dMaximum - intervalgap)))
		        {
			        nSweepingPages = 2;
		        }

		        if(nSweepingPages == 1)
		        {
			        axisX.navbl = m_viewXY.natrc;

			        if(m_viewXY.m_tbMarginBorder.IsRenderedBehindSeries())
			        {
				        axisX.navbl.X -= 1;
				        axisX.navbl.Y -= 1;
				        axisX.navbl.Width  += 2;
				        axisX.navbl.Height += 2;
			        }

			        int nsp = 0;

			        int nXSegActive = axisX.m_iGridSegmentIndex;
			        if(0 <= nXSegActive && nXSegActive < m_viewXY.natqy.SegmentCount)
			        {
				        RectangleRD rect = new RectangleRD(axisX.navbl.Left, m_viewXY.natqy.SegmentTops[nXSegActive],
                            axisX.navbl.Width, m_viewXY.natqy.SegmentBottoms[nXSegActive] - m_viewXY.natqy.SegmentTops[nXSegActive]);
                        m_rd.SetClipRect(rect);
			        }
			        else
                        m_rd.SetClipRect(axisX.navbl);
                    if(justRenderAnnotationsOnFront)
                        RenderAnnotations(axisX, 0, 1, axisX.navbq.vumsz, false, false);
                    else
			            RenderSweepPages(nsp, 1, bDrawIntensitySeries, bDrawAllXGridsInBackgroundOrFront, iXIndex, axisX, axisX.navbq.vumsz);
                }
		        else
		        {
			        // Axis value where page 0 starts: scroll position minus one interval plus the
			        // gap. With the numbers above, 95 - 100 + 10 = 5.
			        double pos = axisX.m_dScrollPos - axisintervallength + intervalgap;

			        axisX.navbl.X = MathRoutines.RoundToInt(axisX.ValueToCoordF(pos, false));
			        axisX.navbl.Y = m_viewXY.natrc.Y;
			        axisX.navbl.Height = m_viewXY.natrc.Height;
			        // The width runs to the right edge of the client area, less the right margin
			        // and one pixel, so page 0 never extends past the client area.
			        axisX.navbl.Width  = lmtct - m_viewXY.m_iMarginRight - axisX.navbl.X - 1; //Don't ever go out of client area


			        // On a reversed axis, page 0 lies on the left side instead. It starts at the
			        // graph's left edge and ends one pixel before the coordinate of pos.
			        if(axisX.m_bReversed)
			        {
				        float X = m_viewXY.natrc.X;
				        axisX.navbl.X = X;
				        float right = MathRoutines.RoundToInt(axisX.ValueToCoordF(pos, false)) - 1;
				        axisX.navbl.Width = right - X;
			        }

			        axisX.navbl.Y = m_viewXY.natrc.Y;
			        axisX.navbl.Height = m_viewXY.natrc.Height;

			        if(m_viewXY.m_tbMarginBorder.IsRenderedBehindSeries())
			        {
				        axisX.navbl.Y -= 1;
				        axisX.navbl.Height += 2;
				        axisX.navbl.Width += 1;
			        }

			        RectangleRD graphRectInside = m_viewXY.natrc;
			        
			        // The gap in pixels comes from the client width between the margins. For
			        // example, a client width of 1000, margins of 60 and 40, and a 10% gap give
			        // RoundToInt(900 * 10 / 100) = 90.
			        int nGap = MathRoutines.RoundToInt( ((lmtct - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight)*axisX.m_dSweepingGapPercents)/100.0);
			        
			        if(axisX.m_bReversed)
			        {		
				        // nP is the coordinate of the value one full interval behind the scroll
				        // position. That is where page 1 (the older data) begins or ends.
				        int nP = MathRoutines.RoundToInt(axisX.ValueToCoordF(axisX.m_dScrollPos - axisintervallength, false));
				        axisX.navbm.X = nP;
				        // If page 1 would start within one gap of the left edge, its width is
				        // capped at the graph width minus the gap. Otherwise it runs from nP to
				        // the graph's right edge.
				        if(nP - nGap < graphRectInside.Left )
				        {
					        axisX.navbm.Width = (graphRectInside.Right - graphRectInside.Left) - nGap;
				        }
				        else
				        {
					        axisX.navbm.Width = graphRectInside.Right - nP;
				        }
			        }
			        else
			        {
				        
				        int nP = MathRoutines.RoundToInt(axisX.ValueToCoordF(axisX.m_dScrollPos - axisintervallength, false));
				        axisX.navbm.X = graphRectInside.X;
				        // If the gap after nP would reach past the right margin, page 1's start is
				        // pushed right by the overflow. This keeps the gap between the pages
				        // visible. For example, nP 900, gap 90 and a limit of 960 shift the start
				        // right by 30.
				        if(nP + nGap > lmtct - m_viewXY.m_iMarginRight)
				        {
					        axisX.navbm.X += (nP + nGap) - (lmtct - m_viewXY.m_iMarginRight);
				        }
				        // The width can become zero or negative when the shift reaches nP. Later
				        // steps treat a width of zero or less as nothing to draw.
				        axisX.navbm.Width = nP - axisX.navbm.X;
			        }

			        axisX.navbm.Y = graphRectInside.Y;
			        axisX.navbm.Height = graphRectInside.Height;

			        // When the margin border renders behind series, page 1 grows by one pixel on
			        // the left, top and bottom so the border line is not clipped away.
			        if(m_viewXY.m_tbMarginBorder.IsRenderedBehindSeries())
			        {
				        axisX.navbm.X -= 1;
				        axisX.navbm.Y -= 1;
				        axisX.navbm.Height += 2;
				        axisX.navbm.Width += 1;
			        }

			        int nXSegActive = axisX.m_iGridSegmentIndex;
			        if(0 <= nXSegActive && nXSegActive < m_viewXY.natqy.SegmentCount)
			        {
				        RectangleRD rect = new RectangleRD(axisX.navbl.Left, m_viewXY.natqy.SegmentTops[nXSegActive],
                            axisX.navbl.Width, m_viewXY.natqy.SegmentBottoms[nXSegActive] - m_viewXY.natqy.SegmentTops[nXSegActive]);
				        m_rd.SetClipRect(rect);
			        }
			        else
				        m_rd.SetClipRect(axisX.navbl);

			        // The visible range index for page 0 is reset before page 0 is rendered.
			        // RenderSweepPages and RenderAnnotations set it again for each range.
			        axisX.navbn = 0;
                        

			        // An empty page 0 still gets its annotations. When this is not the front-only
			        // pass, the last argument asks for the annotations drawn behind the axes.
			        if(justRenderAnnotationsOnFront || axisX.navbl.Width <= 0)
			        {
				        RenderAnnotations(axisX, 0, 2, axisX.navbq.vumsz, false, !justRenderAnnotationsOnFront);
			        }
			        else
			        {
				        RenderSweepPages(0, 2, bDrawIntensitySeries, bDrawAllXGridsInBackgroundOrFront, iXIndex, axisX, axisX.navbq.vumsz);
			        }

			        // After page 0 is drawn, its stored clip rectangle is stretched to the full
			        // client height. Page 1 is then drawn, and the rectangle is left in this state
			        // after the method returns.
			        axisX.navbl.Y = 0;
			        axisX.navbl.Height = lmtcs;

			        // The clip is cleared between the pages so page 1 does not inherit page 0's
			        // clip rectangle.
			        m_rd.SetClipRect(RectangleRD.Empty);

			        int nSeg2 = axisX.m_iGridSegmentIndex;
			        if(0 <= nSeg2 && nSeg2 < m_viewXY.natqy.SegmentCount)
			        {
				        RectangleRD rect = new RectangleRD(axisX.navbm.Left, m_viewXY.natqy.SegmentTops[nSeg2],
                            axisX.navbm.Width, m_viewXY.natqy.SegmentBottoms[nSeg2] - m_viewXY.natqy.SegmentTops[nSeg2]);
				        m_rd.SetClipRect(rect);
			        }
			        else if(0 < axisX.navbm.Width)
			        {
				        m_rd.SetClipRect(axisX.navbm);
			        }

			        if (justRenderAnnotationsOnFront || axisX.navbm.Width <= 0)
			        {
				        RenderAnnotations(axisX, 1, 2, axisX.navbq.vumta, false, !justRenderAnnotationsOnFront);
			        }
			        else if (0 < axisX.navbm.Width)
			        {
				        RenderSweepPages(1, 2, bDrawIntensitySeries, bDrawAllXGridsInBackgroundOrFront, iXIndex, axisX, axisX.navbq.vumta);
			        }

			        // As with page 0, page 1's stored clip rectangle is left at full client height
			        // after drawing.
			        axisX.navbm.Height = lmtcs;

			        m_rd.SetClipRect(RectangleRD.Empty);
		        }
	        }
	        else
	        {
		        // Without sweeping there is one page, and its clip rectangle comes from the axis's
		        // initial clipping rectangle.
		        axisX.navbl = GetXGridRectangle(axisX);

		        int nSegInd = axisX.m_iGridSegmentIndex;
		        // With a valid grid segment index, the clip is narrowed vertically to that
		        // segment's top and bottom while keeping the page's horizontal extent.
		        if(0 <= nSegInd && nSegInd < m_viewXY.natqy.SegmentCount)
		        {
			        RectangleRD rect = new RectangleRD(axisX.navbl.Left, m_viewXY.natqy.SegmentTops[nSegInd],
                        axisX.navbl.Width, m_viewXY.natqy.SegmentBottoms[nSegInd] - m_viewXY.natqy.SegmentTops[nSegInd]);
			        m_rd.SetClipRect(rect);
		        }
		        else
			        m_rd.SetClipRect(axisX.navbl);

				if (axisX.navbq.vumsz != null && 0 < axisX.navbq.vumsz.Count)
				{
					// The rendering calls overwrite the chart and view margins with each visible
					// range's bounds, so the margins are saved here and restored afterwards.
					int nSaved0 = lmtkp, nSaved1 = lmtkr, nSaved2 = m_viewXY.m_iMarginLeft, nSaved3 = m_viewXY.m_iMarginRight;

					if(justRenderAnnotationsOnFront)
					{
						RenderAnnotations(axisX, 0, 1, axisX.navbq.vumsz, false, false);
					}
					else
					{
						RenderSweepPages(0, 1, bDrawIntensitySeries, bDrawAllXGridsInBackgroundOrFront, iXIndex, axisX, axisX.navbq.vumsz);
					}

					lmtkp = nSaved0; lmtkr = nSaved1; m_viewXY.m_iMarginLeft = nSaved2; m_viewXY.m_iMarginRight = nSaved3;
				}
	        }

	        // The clip is always cleared on exit so later drawing is not limited to the last page.
	        m_rd.SetClipRect(RectangleRD.Empty);
        }

        // DrawMapTileLayersGDI: m_rdGDI = lmtlq (GetClipRect / SetClipRect = dyckz / dycla, m_graphicsSVG / m_graphics = hjsza /
        // hjsyz), m_dcGDI.m_destination = m_dcGDI.botgm, the view's m_drawRoundGraphRectInside = natrc.
        private void DrawMapTileLayersGDI(bool bAbove)
        {
            if (m_viewXY != null && m_viewXY.m_map != null && m_viewXY.m_map.m_listTileLayers != null)
            {
                // The caller's clip rectangle is saved and restored around the tile drawing, which
                // clips to the inner graph area.
                RectangleRD clipRect = lmtlq.dyckz();
                lmtlq.dycla(m_viewXY.natrc);

                // Tiles are drawn with the transform reset, because tiles are positioned in device
                // pixels. When printing, the transform is kept so print scaling still applies.
                System.Drawing.Drawing2D.Matrix transform;
                if (m_dcGDI.botgm == Destination.FileSVG)
                {
                    transform = lmtlq.hjsza.Transform;
                }
                else
                {
                    transform = lmtlq.hjsyz.Transform;
                }

                if (m_dcGDI.botgm != Destination.Print)
                {
                    if (m_dcGDI.botgm == Destination.FileSVG)
                    {
                        lmtlq.hjsza.ResetTransform();
                    }
                    else
                    {
                        lmtlq.hjsyz.ResetTransform();
                    }
                }
                // Called once for the layers below the vector map and once for those above it.
                foreach (TileLayer tileLayer in m_viewXY.m_map.m_listTileLayers)
                {
                    if (tileLayer.m_bVisible && tileLayer.m_bAboveVectorMap == bAbove)
                    {
                        tileLayer.Draw(false);
                    }
                }
                if (m_dcGDI.botgm == Destination.FileSVG)
                {
                    lmtlq.hjsza.Transform = transform;
                }
                else
                {
                    lmtlq.hjsyz.Transform = transform;
                }
                lmtlq.dycla(clipRect);
            }
        }

        // DrawStaticXGridMajorGDI, DrawStaticXGridMinorGDI: empty; the triggering static grids are drawn by the engine passes (LanneRen.MainRender
        // DrawStaticXGridMinor/DrawStaticXGridMajor), not on the GDI export surface.
        private void DrawStaticXGridMajorGDI(AxisX axisX)
        {
        }

        private void DrawStaticXGridMinorGDI(AxisX axisX)
        {
        }

        // DrawXAxisGridsInBatchGDI and DrawXGridGDI: the GDI counterparts of LanneRen.XGridsAndMargins RenderXGrids and DrawXGrid. m_rdGDI.SetClipRect = lmtlq.dycla,
        // GDIRectFEmpty = RectangleRD.Empty (set so each GDI frame), MakeInitialClippingRectangleForXAxis = GetXGridRectangle, m_drawRoundGsdi = natqy,
        // m_rectClipSweepPage0 = navbl, m_drawingSettings.ListVisibleRangePage0 = navbq.yxkhn, m_iVisibleRangeIndex0 = navbn, AxisRange
        // Minimum/Maximum = Lcal oqoio/oqoip (the names RenderXGrids uses at the same steps); DrawXAxisGDI = RenderXAxis with hardwareRendering false (the X-axis
        // drawer's device flag), m_drawRoundGraphRect = natrb.
        private void DrawXAxisGridsInBatchGDI(int axisCount)
        {
            for (int xAxisIndex = 0; xAxisIndex < axisCount; xAxisIndex++)
            {
                AxisX axisX = m_viewXY.m_listXAxes[xAxisIndex];

                int gridSegmentIndex = axisX.m_iGridSegmentIndex;
                bool bDrewSegment = false;

                lmtlq.dycla(RectangleRD.Empty);

                if (0 <= gridSegmentIndex && gridSegmentIndex < m_viewXY.natqy.SegmentCount)
                {
                    axisX.navbl = GetXGridRectangle(axisX);
                    RectangleRD rectGridSegmentClip = new RectangleRD(
                                                                axisX.navbl.Left,
                                                                m_viewXY.natqy.SegmentTops[gridSegmentIndex],
                                                                axisX.navbl.Width,
                                                                m_viewXY.natqy.SegmentBottoms[gridSegmentIndex] - m_viewXY.natqy.SegmentTops[gridSegmentIndex]);
                    lmtlq.dycla(rectGridSegmentClip);
                    bDrewSegment = true;
                }
                if (axisX.navbq.yxkhn != null && 0 < axisX.navbq.yxkhn.Count)
                {
                    for (int i = 0; i < axisX.navbq.yxkhn.Count; i++)
                    {
                        axisX.navbn = i;
                        var page0 = axisX.navbq.yxkhn;
                        DrawXGridGDI(axisX, 0, 1, page0[i].oqoio, page0[i].oqoip, xAxisIndex, page0[i]);
                    }
                }
                else
                {
                    axisX.navbn = 0;
                    DrawXGridGDI(axisX, 0, 1, axisX.m_dMinimum, axisX.m_dMaximum, xAxisIndex, null);
                }
                if (bDrewSegment)
                {
                    lmtlq.dycla(RectangleRD.Empty);
                }
            }
        }

        // GetRenderDeviceInfoFromEngine, GetRenderDeviceInfo and GetLicenceNagTexts; ChartExceptions and LanneRen.HintsAndNotices call them. m_maxAntiAliasLevel
        // = the engine's MaxAntiAliasLevel(), m_deviceTypeCurrent = m_rendererDeviceType (the chart's current device type LanneRen.BarGroups and
        // RenderOptionsCommon read), m_bIsDPIAware = lmtfw (handed to DpiHelper.DpiAware).
        private RenderDeviceInfo GetRenderDeviceInfoFromEngine()
        {
            ElvaRo.RenderingDefinitions.RenderDeviceInfo info = m_rd.GetRenderDeviceInfo();
            return new RenderDeviceInfo()
            {
                AntiAliasingSupported = info.AntiAliasingSupported,
                Created = info.Created,
                Description = info.Description,
                FastVertexFormat = info.FastVertexFormat,
                HardwareVertexProcessing = info.HardwareVertexProcessing,
                IndexBufferMaxSize = info.IndexBufferMaxSize,
                IndexBuffers32Bit = info.IndexBuffers32Bit,
                PureDevice = info.PureDevice,
                ShaderModel3 = info.ShaderModel3,
                TextureMaxHeight = info.TextureMaxHeight,
                TextureMaxWidth = info.TextureMaxWidth,
                TexturesSizesNonPowerOf2 = info.TexturesSizesNonPowerOf2,
                VendorID = info.VendorID,
                RenderDeviceFeatureLevel = (DXFeatureLevel)info.RenderDeviceFeatureLevel,
                D2Dv11Supported = info.D2Dv11Supported,
                D3DImageUsed = info.D3DImageUsed,
                Memory = info.Memory,
                AllGPUs = info.AllGPUs,
                ActiveObjects = info.ActiveObjects
            };
        }

        /// <summary>
        /// Gets the render device info: the engine's device details while an engine exists, and the chart's
        /// anti-aliasing level, device type and DPI settings.
        /// </summary>
        public RenderDeviceInfo GetRenderDeviceInfo()
        {
            RenderDeviceInfo info = new RenderDeviceInfo();

            if (m_rd != null)
            {
                info = GetRenderDeviceInfoFromEngine();
            }

            info.MaxAntiAliasLevel = m_rd != null ? m_rd.MaxAntiAliasLevel() : null;
            info.RendererDeviceType = m_rendererDeviceType;
            info.EngineName = info.RendererDeviceType.ToLongString();
            info.EngineNameShort = info.RendererDeviceType.ToShortString();
            info.DpiAware = lmtfw;
            info.DpiXFactor = DpiHelper.DpiXFactor;
            info.DpiYFactor = DpiHelper.DpiYFactor;
            info.DpiX = (int)(DpiHelper.SystemDPIReal.X);
            info.DpiY = (int)(DpiHelper.SystemDPIReal.Y);

            return info;
        }

        internal string GetLicenceNagTexts()
        {
            return ""
                +(_evaluationNag != null ? _evaluationNag._label.m_strText.ToString() : "")
                +(_academicNag != null ? _academicNag._label.m_strText.ToString() : "")
                +(_subscriptionExpiredNag != null ? _subscriptionExpiredNag._label.m_strText.ToString() : "")
                +(_licensingNag != null ? _licensingNag._label.m_strText.ToString() : "")
                +(_trialTimeAllmostOverNag != null ? _trialTimeAllmostOverNag._label.m_strText.ToString() : "");
        }

        // CalculateAutomaticMarginsForViewXY under the name LanneRen.MainRender calls (CalculateAutomaticMarginsForViewXY, six ints). Its seventh argument is the bool the margin pass CalculateMarginsAndAxisPositions
        // (LanneRen.XGridsAndMargins:442, StoreAndUpdateViewXYMarginsFromAxes: checks, margin snapshot and 5 px gap default) takes (CalculateMarginsAndAxisPositions reads the Y-axes layout itself). Names:
        // m_iVisibleXAxisCount / m_iVisibleYAxisCount = lmtlb / lmtlh, ViewXY.FreeAxesDrawData = ClearAllPersistencyAreas, UpdateYAxisTopAndHeight = PreUpdateMargins,
        // FreeAllSeriesDrawData(false) = InvalidateDrawData(false), m_bAutoSpaceLegendBoxes = m_bAutoSizeMargins (ViewXY.Properties), CalculateMarginsAndGaps =
        // UpdateLegendMargins(view), m_bUpdateAutomaticMargins = lmtbx, m_drawRoundGsdi = natqy.
        private void CalculateAutomaticMarginsForViewXY(int iVisibleXAxisPrevCount, int iVisibleYAxisPrevCount, int iMarginL, int iMarginR, int iMarginT, int iMarginB, bool recalculate)
        {
            CalculateMarginsAndAxisPositions(recalculate);

            if ((lmtlb != iVisibleXAxisPrevCount) || (lmtlh != iVisibleYAxisPrevCount) ||
                (iMarginL != m_viewXY.m_iMarginLeft) ||
                (iMarginT != m_viewXY.m_iMarginTop) ||
                (iMarginR != m_viewXY.m_iMarginRight) ||
                (iMarginB != m_viewXY.m_iMarginBottom))
            {
                m_viewXY.ClearAllPersistencyAreas();
                bool freeDrawDataForSeries = m_viewXY.PreUpdateMargins();
                if (freeDrawDataForSeries)
                {
                    m_viewXY.InvalidateDrawData(false);
                    lmtbx = true;
                }

                if (m_viewXY.m_bAutoSizeMargins)
                {
                    m_legendBoxLayoutCalculator.UpdateLegendMargins(m_viewXY);
                    lmtbx = true;
                }
            }

            if (lmtbx)
            {
                m_viewXY.ClearAllPersistencyAreas();
                m_viewXY.natqy = m_viewXY.GetGraphSegmentInfo();

                CalculateMarginsAndAxisPositions(recalculate);

                m_viewXY.natqy = m_viewXY.GetGraphSegmentInfo();

                lmtbx = false;
            }
        }

        // DrawMapGeometryGDI, DrawMapBackgroundGDI, DrawMapToCurrentSurfaceGDI (under the name LightningChart.MapAxesAndTitle calls, DrawMapToCurrentSurfaceGdi: (map, first, last layer)), DrawRegionGDI,
        // GetLayerLineStyle (= LightningChart.MapStyles AssignDrawingStyles, which it calls), MakePolygonAreaGDI and OptimizePolygon: the GDI counterparts of LightningChart.MapDrawing
        // DrawMapBackground/DrawMapToCurrentSurface/DrawRegion. The GDI device m_rdGDI = lmtlq with gtawh's member map (SetClipRect dycla, DrawWithDrawData dyckj, MakeLineDrawData dyckn, ClearStencil
        // dyckd, AddDrawDataToStencil dyckc, ApplyStencil dycke, ExcludeDrawDataFromStencil dyckf, MakeRectangle dyckt, DrawRotatedTexturedRect dyclt); Map m_aLayers /
        // m_xAxis / m_yAxis = naupq / natwa / natwb, the view's m_aaDrawMapAreas / m_aaLines / m_drawRoundGraphRectInside = natrm / natrn / natrc (the names DrawMapToCurrentSurface and
        // UpdateMapData use), Line m_aaLinePoints = naupi, ViewXY.ValuesToCoordsNonDPI = LocationToValueCoord (same seven parameters, value to pixel), m_iClientSizeW/H =
        // lmtct/lmtcs, m_pageSettingsForVectorPrint = PrintPageSettings_AmIPrinting (PrintProvider sets it), m_dcGDI.m_destination = botgm, DrawRectFillGDI(rect, fill,
        // false) = ibivn(rect, fill, false, default, false, true) (its GDI branch), ToWinFormsColor = ToDrawingColor, the border coordinates and the engine points
        // converted with ToRenderPoints; the background image goes into the bitmap fill as the WinForms Image.
        private void DrawMapGeometryGDI()
        {
            // Nothing is drawn when there is no view or no active GDI renderer.
            if (m_viewXY == null || lmtlq == null)
            {
                return;
            }
            Map map = m_viewXY.m_map;
            if (map.naupq == null)
            {
                return;
            }

            DrawMapBackgroundGDI(map);

            lmtlq.dycla(m_viewXY.natrc);

            // All layers are drawn from index 0 to the last, after the background images, so the
            // vector map sits over them.
            DrawMapToCurrentSurfaceGdi(map, 0, map.naupq.Length - 1);

            DrawMapPointsToCurrentSurfaceGDI(map);
        }

        private void DrawMapBackgroundGDI(Map map)
        {
            AxisX xAxis = map.natwa;

            int count2 = map.m_listBackground.Count;
            for (int i = 0; i < count2; i++)
            {
                MapBackground background = map.m_listBackground[i];
                if (background != null && background.m_bVisible && background.m_image != null)
                {
                    // Longitude is converted through the X axis and latitude through the map's Y
                    // axis.
                    float left = xAxis.ValueToCoord(background.m_dLongitudeMin, true);
                    float right = xAxis.ValueToCoord(background.m_dLongitudeMax, true);
                    float top = map.natwb.ValueToCoordNonDPI(background.m_dLatitudeMin);
                    float bottom = map.natwb.ValueToCoordNonDPI(background.m_dLatitudeMax);
                    // Screen Y grows downward, so top and bottom are swapped when needed, leaving
                    // top as the larger value and a height of top - bottom that is never negative.
                    if (top < bottom)
                    {
                        float temp = top;
                        top = bottom;
                        bottom = temp;
                    }
                    // The anchor at (0.5, 0.5) places the image by its center, which is why the
                    // location below is the center of the rectangle.
                    RenderingDefinitions.PointFloat location = new RenderingDefinitions.PointFloat(0.5f, 0.5f);

                    RenderingDefinitions.PointFloat pnLocation = new RenderingDefinitions.PointFloat((left + right) / 2, (top + bottom) / 2);

                    RenderingDefinitions.SizeFloat dims = new RenderingDefinitions.SizeFloat(right - left, top - bottom);
                    // A new bitmap fill and image conversion are built for each background on
                    // every render, and the fill is disposed right after it is drawn.
                    BitmapFill bitmapFill = new BitmapFill(null);
                    Bitmap bmp = BitmapDataWinForms.GetImage(background.m_imageData);

                    bitmapFill.m_enumLayout = BitmapFillLayout.Stretch;
                    bitmapFill.m_imageTintColor = ColorRD.White;
                    bitmapFill.m_img = bmp;
                    lmtlq.dycla(m_viewXY.natrc);
                    lmtlq.dyclt(location, pnLocation, dims, bitmapFill, 0, 0f);
                    bitmapFill.Dispose();
                }
            }
        }

		private void DrawMapToCurrentSurfaceGdi(Map map, int startLayer, int endLayer)
			{
			if (endLayer < startLayer)
				return;
			if (m_viewXY == null)
				return;
			if (m_viewXY.natrm == null)
				return;

			#region Clip

			lmtlq.dycla(this.m_viewXY.natrc);

			#endregion Clip

			#region Order

			int iLayerCount = map.naupq.Length;

			// Sort layers by priority
			List<int> listPriorities = new List<int>(iLayerCount);
			for (int i = 0; i < iLayerCount; i++)
				if (map.naupq[i] != null)
					listPriorities.Add(map.naupq[i].m_iPriority);
			// The sort fills the array from the end, so the lowest priority goes to the last slot
			// and index 0 holds the highest priority. Layers with equal priority are placed in the
			// same pass, the later layer index going to the earlier slot.
			int iArrayIndex = iLayerCount - 1;
			int[] aLayersSortedByPriority = new int[iLayerCount];

			// Each pass takes the smallest remaining priority, places every layer with that
			// priority, and keeps only the larger priorities for the next pass. The loop ends when
			// no larger priority is left. For example, priorities {5, 1, 5} give the sorted
			// indices [2, 0, 1].
			while (listPriorities.Count > 0)
				{
				int iMinPrio = Int32.MaxValue;
				for (int a = 0; a < listPriorities.Count; a++)
					if (listPriorities[a] < iMinPrio)
						iMinPrio = listPriorities[a];

				// ReSharper disable once UnusedVariable
				List<int> listReducePriorities = new List<int>(listPriorities.Count - 1);
				// The list is rebuilt in the loop below, so it must be cleared before that loop
				// runs.
				listPriorities.Clear();

				for (int i = 0; i < map.naupq.Length; i++)
					if (map.naupq[i] != null)
						{
						int iLayerPriority = map.naupq[i].m_iPriority;
						if (iLayerPriority == iMinPrio)
							aLayersSortedByPriority[iArrayIndex--] = i;
						else if (iMinPrio < iLayerPriority)
							listPriorities.Add(iLayerPriority);
						}
				}

			#endregion Order
			#region Draw

			// Positions startLayer..endLayer index the priority-sorted order, not map.naupq,
			// so a caller can split drawing at a sorted position and draw intensity data between
			// the two halves.
			for (int iIteratedLayer = startLayer; iIteratedLayer <= endLayer; iIteratedLayer++)
				{
				int iLayer = aLayersSortedByPriority[iIteratedLayer];

				// Slots up to iArrayIndex belong to no layer (a null layer takes no slot).
				if (iArrayIndex < iIteratedLayer && map.naupq[iLayer] != null && map.naupq[iLayer].m_bVisible)
					{
					MapLayer layer = map.naupq[iLayer];

					bool bLayerFillVisible = false;
					bool bLayerLineVisible = false;
					LineStyle layerLineStyle = null;

					switch (layer.m_layerType)
						{
						case MapLayer.LayerType.Lake:
							bLayerFillVisible = map.m_lakeOptions.m_bFillVisible;
							bLayerLineVisible = map.m_lakeOptions.m_bShowLine;
							layerLineStyle = map.m_lakeOptions.m_lineStyle;
							break;
						case MapLayer.LayerType.Land:
							bLayerFillVisible = map.m_landOptions.m_bFillVisible;
							bLayerLineVisible = map.m_landOptions.m_bShowLine;
							layerLineStyle = map.m_landOptions.m_lineStyle;
							break;
						case MapLayer.LayerType.River:
							bLayerLineVisible = (layer as LineLayer).m_lineDrawStyle != Map.DrawStyle.Off;
							layerLineStyle = map.m_riverOptions.m_lineStyle;
							break;
						case MapLayer.LayerType.Road:
							bLayerLineVisible = (layer as LineLayer).m_lineDrawStyle != Map.DrawStyle.Off;
							layerLineStyle = map.m_roadOptions.m_lineStyle;
							break;
						case MapLayer.LayerType.Other:
							bLayerFillVisible = map.m_otherOptions.m_bFillVisible;
							bLayerLineVisible = map.m_otherOptions.m_bShowLine;
							layerLineStyle = map.m_otherOptions.m_lineStyle;
							break;
						}

					// With the Individual draw style the line is always drawn. The shared style is
					// dropped because each item supplies its own style.
					if (layer is RegionLayer)
						if ((layer as RegionLayer).m_lineDrawStyle == Map.DrawStyle.Individual)
							{
							layerLineStyle = null;
							bLayerLineVisible = true;
							}

					if (layer is LineLayer)
						if ((layer as LineLayer).m_lineDrawStyle == Map.DrawStyle.Individual)
							{
							layerLineStyle = null;
							bLayerLineVisible = true;
							}

					MapItem[] aMapItems = m_viewXY.natrm[iLayer];

					// The first item decides the item type for the whole layer. Region layers are
					// drawn as filled polygons, and all other layers are drawn from the line
					// arrays.
					if (aMapItems != null && aMapItems.Length > 0 && aMapItems[0] is Region)
						for (int i = aMapItems.Length, j = 0; j < i; j++)
							DrawRegionGDI(map, layer, bLayerFillVisible, bLayerLineVisible, false, aMapItems[j] as Region);
					else // Draw lines
						if (bLayerLineVisible && m_viewXY.natrn != null && m_viewXY.natrn[iLayer] != null)
							{
							Line[] lines = m_viewXY.natrn[iLayer];

							LineLayer lineLayer = layer as LineLayer;

							if (lines != null)
								for (int k = lines.Length, l = 0; l < k; l++)
									{
									Line line = lines[l];

									// Individual lines
									if (lineLayer.m_lineDrawStyle == Map.DrawStyle.Individual)
										layerLineStyle = line.m_lineStyle;

									float fAdjustedWidth = (float)lineLayer.m_dLineWidthCoeff;

									// Auto adjust line width
									if (lineLayer.m_bAutoAdjustLineWidth)
										{
										double dXRange = map.natwb.m_dMaximum;
										double dYRange = map.natwb.m_dMinimum;

										double dRangeMax = map.natwa.m_dMaximum
															 - map.natwa.m_dMinimum;

										if (dRangeMax < dXRange - dYRange)
											dRangeMax = dXRange - dYRange;

										// The width is scaled inversely to the largest visible
										// axis span and then clamped to 0.5..10. For example, a
										// span of 3.6 gives 18 / 3.6 = 5, and a span of 36 gives
										// 0.5.
										fAdjustedWidth = 18f / (float)dRangeMax;

										if (fAdjustedWidth < 0.5f)
											fAdjustedWidth = 0.5f;
										else if (fAdjustedWidth > 10.0f)
											fAdjustedWidth = 10.0f;


										}

									// layerLineStyle can be the map-wide options object that other
									// lines and layers also use. Its width is changed only for
									// this line and is restored after the line's point runs are
									// drawn.
									float fTempWidthBackup = (float)layerLineStyle.m_dWidth;
									float fLineWidth = (float)(line.m_lineStyle.m_dWidth * fAdjustedWidth);
									// A line with zero width still gets the layer coefficient as
									// its width, so it never disappears. Any width over 10 is
									// capped, even after scaling.
									if (fLineWidth == 0)
										fLineWidth = fAdjustedWidth;
									if (fLineWidth > 10f)
										fLineWidth = 10f;
									layerLineStyle.m_dWidth = fLineWidth;

									float top = 0;
									float h = 0;
									map.natwb.GetGraphSegmentTopAndHeight(out top, out h);

									// A line can have several separate point runs. Each run is
									// converted to screen coordinates and drawn on its own.
									for (int i = line.naupi.Length, j = 0; j < i; j++)
										{
										RenderingDefinitions.PointFloat[] acp = m_viewXY.LocationToValueCoord(line.naupi[j], top, h, map.natwa.m_dMinimum, map.natwa.m_dMaximum, map.natwa, map.natwb);

										lmtlq.dyckj(lmtlq.dyckn(acp, false, layerLineStyle, true), true);

										}
									layerLineStyle.m_dWidth = fTempWidthBackup;
									}
							}
					}
				}

			#endregion Draw
			}

		private void DrawRegionGDI(Map map, MapLayer layer, bool bLayerFillVisible, bool bLayerLineVisible, bool enableHighLight, Region region)
			{
			if (region.m_listADrawBorderCoords == null || region.m_listADrawBorderCoords.Count == 0)
				return;

			lmtlq.dycla(m_viewXY.natrc);

			float top = 0;
			float h = 0;
			map.natwb.GetGraphSegmentTopAndHeight(out top, out h);

			if (bLayerFillVisible)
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

				// The fill is done with a stencil. Outer polygons are added, then the four margin
				// strips and the holes are excluded, and finally only the region's bounding
				// rectangle is filled. The fill is therefore clipped to the polygon, stays out of
				// the holes, and does not spill into the chart margins.
				lmtlq.dyckd();

				// Erase the surroundings of the graph

				float left = -m_rectForVectorPrint.Left;
				float top2 = -m_rectForVectorPrint.Top;

				// For printing
				float right = lmtct;
				float bottom = lmtcs;
				
				// When printing, the erased strips must cover the whole paper, so the page size is
				// used as the far edge. In landscape the width and height are swapped.
				if (PrintPageSettings_AmIPrinting != null)
					{
					right = PrintPageSettings_AmIPrinting.PaperSize.Width;
					bottom = PrintPageSettings_AmIPrinting.PaperSize.Height;

					if (PrintPageSettings_AmIPrinting.Landscape)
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

				// These four strips cover everything outside the graph margins, one pixel into the
				// margin, and they are excluded from the stencil together with the holes.
				RectangleRD rectTopBackground = new RectangleRD(left, top2, right, -top2 + m_viewXY.m_iMarginTop + 1);
				RectangleRD rectBottomBackground = new RectangleRD(left, lmtcs - m_viewXY.m_iMarginBottom - 1, right, bottom + top2 - m_viewXY.m_iMarginBottom + 1);
				RectangleRD rectLeftBackground = new RectangleRD(left, top2, -left + m_viewXY.m_iMarginLeft + 1, bottom);
				RectangleRD rectRightBackground = new RectangleRD(lmtct - m_viewXY.m_iMarginRight - 1, top2, right + left - m_viewXY.m_iMarginRight + 1, bottom);

				List<DrawDataGdi> ddgListToStencil = new List<DrawDataGdi>();

				ddgListToStencil.Add(lmtlq.dyckt(rectTopBackground, 0, ColorRD.White, ColorRD.White, 0));
				ddgListToStencil.Add(lmtlq.dyckt(rectBottomBackground, 0, ColorRD.White, ColorRD.White, 0));
				ddgListToStencil.Add(lmtlq.dyckt(rectLeftBackground, 0, ColorRD.White, ColorRD.White, 0));
				ddgListToStencil.Add(lmtlq.dyckt(rectRightBackground, 0, ColorRD.White, ColorRD.White, 0));

				Fill fillWhite = new Fill(null);
				fillWhite.m_color = ColorRD.White;
				fillWhite.m_enumStyle = RectFillStyle.ColorOnly;

				int iDrawDataCount = region.m_listADrawBorderCoords.Count;
				DrawDataGdi wireFrameDrawData = null;
				List<DrawDataGdi> forVectorDestinationUse = new List<DrawDataGdi>(iDrawDataCount);

				for (int i = 0; i < iDrawDataCount; i++)
					{

					wireFrameDrawData = MakePolygonAreaGDI(region.m_listADrawBorderCoords[i].ToRenderPoints(), fillWhite);
					// SVG output does not use the stencil exclusion. The polygons are kept here
					// and filled directly with the region color, and holes are not cut out.
					if (m_dcGDI.botgm == Destination.FileSVG) 
						{
						forVectorDestinationUse.Add(wireFrameDrawData); // Store for later
						}
					// Non-hole polygons widen the drawable area. Holes are queued to be excluded
					// after all the outer polygons are added.
					if (!region.m_drawDataAreaIsHole[i])
						lmtlq.dyckc(wireFrameDrawData);
					else
						{
						ddgListToStencil.Add(wireFrameDrawData); // Exlucde holes
						}
					}

				// For vector destinations exclude holes from drawing area
				if (m_dcGDI.botgm == Destination.FileSVG)
					{
					// Apply polygon area to filter
					lmtlq.dycke();
					// Draw polygon area
					System.Drawing.Brush stencilPattern = wireFrameDrawData.m_brush = new SolidBrush(region.m_fillArea.m_color.ToDrawingColor());
					foreach (DrawDataGdi ddgExt in forVectorDestinationUse)
						{
						ddgExt.m_brush = stencilPattern;
						lmtlq.dyckj(ddgExt, true);
						} 
					}
				else
					{	
						
					// Exclude holes
					int iExclude = ddgListToStencil.Count;
					for (int i = 0; i < iExclude; i++)
					
					{
						lmtlq.dyckf(ddgListToStencil[i]);
					}
				

				// Filled area
				lmtlq.dycke();
				// The filter should be applied to this area
				RectangleRD rd = new RectangleRD(region.DrawMinX,
												(float)region.DrawMinY,
												(float)(region.DrawMaxX - region.DrawMinX),
												(float)(region.DrawMaxY - region.DrawMinY));
				// A region with zero width or height has nothing to fill. In that case the fill is
				// skipped and the stencil is not cleared here.
				if (rd.Width > 0 && rd.Height > 0)
					{
					ibivn(rd, layerFill, false, default(RectangleRD), false, true);

					// Clear
					lmtlq.dyckd();
					}
				}

				fillWhite.Dispose();
				// The clip is reset because the stencil work above can leave a different clip in
				// place.
				lmtlq.dycla(m_viewXY.natrc);
				}
			bool bIndividualLineStyle = false;
			LineStyle lineStyle = null;

			AssignDrawingStyles(map, region, layer, ref bIndividualLineStyle, ref lineStyle);

			// Border lines are drawn here only when the layer shows them (AssignDrawingStyles), and only
			// for region layers.
			if (bIndividualLineStyle)
				{
				if (!(layer is RegionLayer))
					return;
				for (int i = region.m_listADrawBorderCoords.Count, j = 0; j < i; j++)
					lmtlq.dyckj(
						lmtlq.dyckn(region.m_listADrawBorderCoords[j].ToRenderPoints(), false, lineStyle, true), true);
				}
			}

        /////////////////////////////////////////////////////////////////////
        // Method	:	DrawDataGdi MakePolygonAreaGDI(ElvaRo.RenderingDefinitions.PointFloat[] pointFloat, Fill fill)
        // Purpose	:	Make a to draw.
        // Parameters:	ElvaRo.RenderingDefinitions.PointFloat[] pointFloat	= Convert from points.
        //				Fill fill												= Fill. 
        // Returns	:	DrawData.
        /////////////////////////////////////////////////////////////////////
        private DrawDataGdi MakePolygonAreaGDI(ElvaRo.RenderingDefinitions.PointFloat[] pointFloat, Fill fill)
        {
            // A null or empty point array gives null, so callers must check the result before
            // drawing.
            if ((pointFloat == null) || (pointFloat.Length < 1))
                return (null);

            DrawDataGdi dDataGDI = new DrawDataGdi(DrawDataGdi.DDType.Polygon);
            // Points outside the plot area are reduced before the polygon is stored.
            ElvaRo.RenderingDefinitions.PointFloat[] fpts = OptimizePolygon(pointFloat);

            dDataGDI.AddPoints(fpts);
            // The brush is solid with the fill's color only.
            dDataGDI.m_brush = new System.Drawing.SolidBrush(fill.m_color.ToDrawingColor());
            return (dDataGDI);
        }

        /// <summary>
        /// Optimize polygon
        /// </summary>
        private ElvaRo.RenderingDefinitions.PointFloat[] OptimizePolygon(ElvaRo.RenderingDefinitions.PointFloat[] points)
        {
            // len is the last index. The last point is the starting "previous" point, so the
            // polygon is treated as closed. The main loop reads points up to len, but only indices
            // below len are taken as the current point.
            int len = points.Length - 1;

            ElvaRo.RenderingDefinitions.PointFloat prevPoint = points[len];
            List<ElvaRo.RenderingDefinitions.PointFloat> points2 = new List<ElvaRo.RenderingDefinitions.PointFloat>(len + 1);
            
            int iAddedPointCount = 0;
            // Plot area limits are in pixels, taken from the client size minus the view margins.
            float iClipLeft = m_viewXY.m_iMarginLeft;
            float iClipTop = m_viewXY.m_iMarginTop;
            float iClipRight = lmtct - m_viewXY.m_iMarginRight;
            float iClipBottom = lmtcs - m_viewXY.m_iMarginBottom;
            bool previousXisValid = true;
            ElvaRo.RenderingDefinitions.PointFloat point, nextPoint;
            for (int ii = 0; ii < len; ii++)
            {
                bool noAdd = false;
                point = points[ii];
                int jj = ii + 1;
                nextPoint = points[jj];

                if (point.X < iClipLeft)
                {
                    noAdd = false;
                    // Advance jj past a run of neighbours that lie outside on the same side. jj
                    // stops at the first point back inside, or at len.
                    while (nextPoint.X < iClipLeft && jj < len)
                    {
                        jj++;
                        nextPoint = points[jj];
                        noAdd = true;
                    }
                    if (previousXisValid)
                    {
                        bool prevChanged = false;
                        // A run outside the same edge can wrap past the end of the array. Walk len
                        // back over those trailing points so they are not visited again.
                        while ((prevPoint.X < iClipLeft) && (0 < len))
                        {
                            prevPoint = points[len--];
                            prevChanged = true;
                        }
                        if (prevChanged)
                        {
                            // After walking back, len is moved forward by three and then capped at
                            // the last index. For example, with 10 points and len walked from 9 to
                            // 6, len returns to 9.
                            len += 3;
                        }
                        if (points.Length <= len)
                            len = points.Length - 1;

                        previousXisValid = false;
                    }
                }
                else if (point.Y < iClipTop)
                {
                    noAdd = false;
                    while (nextPoint.Y < iClipTop && jj < len)
                    {
                        jj++;
                        nextPoint = points[jj];
                        noAdd = true;
                    }
                    if (previousXisValid)
                    {
                        bool prevChanged = false;
                        while ((prevPoint.Y < iClipTop) && (0 < len))
                        {
                            prevPoint = points[len--];
                            prevChanged = true;
                        }
                        if (prevChanged)
                        {
                            len += 3;
                        }
                        if (points.Length <= len)
                            len = points.Length - 1;

                        previousXisValid = false;
                    }
                }
                else if (point.X > iClipRight)
                {
                    noAdd = false;
                    while (nextPoint.X > iClipRight && jj < len)
                    {
                        jj++;
                        nextPoint = points[jj];
                        noAdd = true;
                    }
                    if (previousXisValid)
                    {
                        bool prevChanged = false;
                        while ((prevPoint.X > iClipRight) && (0 < len))
                        {
                            prevPoint = points[len--];
                            prevChanged = true;
                        }
                        if (prevChanged)
                        {
                            len += 3;
                        }
                        if (points.Length <= len)
                            len = points.Length - 1;

                        previousXisValid = false;
                    }
                }
                else if (point.Y > iClipBottom)
                {
                    noAdd = false;
                    while (nextPoint.Y > iClipBottom && jj < len)
                    {
                        jj++;
                        nextPoint = points[jj];
                        noAdd = true;
                    }
                    if (previousXisValid)
                    {
                        bool prevChanged = false;
                        while ((prevPoint.Y > iClipBottom) && (0 < len))
                        {
                            prevPoint = points[len--];
                            prevChanged = true;
                        }
                        if (prevChanged)
                        {
                            len += 3;
                        }
                        if (points.Length <= len)
                            len = points.Length - 1;

                        previousXisValid = false;
                    }
                }
                else
                {
                    // A point inside the area is kept as it is.
                    if ((iAddedPointCount == 0) ||
                        ((0 < iAddedPointCount) && ((points2[iAddedPointCount - 1].X != point.X) || (points2[iAddedPointCount - 1].Y != point.Y))))
                    {
                        points2.Add(point);
                        iAddedPointCount++;
                    }
                    previousXisValid = false;
                    continue;
                }

                if (noAdd)
                {
                    // Step back to the last point of the outside run, so that point is kept as the
                    // edge of the skipped stretch.
                    jj--;
                }
                // When points were skipped, keep the first and last outside points of the run.
                // This lets the polygon edge cross the plot border instead of jumping.
                if (ii != jj)
                {
                    if ((iAddedPointCount == 0) || ((0 < iAddedPointCount) && ((points2[iAddedPointCount - 1].X != point.X) || (points2[iAddedPointCount - 1].Y != point.Y))))
                    {
                        points2.Add(point);
                        iAddedPointCount++;
                    }
                    if ((0 < iAddedPointCount) && ((points2[iAddedPointCount - 1].X != points[jj].X) || (points2[iAddedPointCount - 1].Y != points[jj].Y)))
                    {
                        points2.Add(points[jj]);
                        iAddedPointCount++;
                    }
                    // Set ii so that the loop increment continues from jj.
                    ii = jj - 1;
                }
            }
            
            // The result holds only the points kept by the rules above, and can be empty.
            return (points2.ToArray());
        }

        // RefreshRegionDrawData under the name UpdateMapData (LightningChart.MapData) calls, HEREmapMeat98t2 (twelve parameters); its path-in-range test IsMapPathInsideRange is LightningChart.MapStyles
        // UpdatePathGeometry_GeometryIntersectsWithRectangle (six parameters), which LightningChart.MapData's line pass calls too. The region's draw-data fields are in Region.cs; ValuesToCoordsNonDPI =
        // ViewXY.LocationToValueCoord (value to pixel, engine points; region border/triangle points converted with ToRenderPoints and back with ToChartPoint into m_listADrawBorderCoords), Map m_xAxis /
        // m_aLayers / m_iPanningAmountX/Y / m_bRefreshDrawData = natwa / naupq / nvkjv/nvkjw (LightningChart.MapData pans the lines by them) / nvkjh, the map's owner view = m_viewXY (UpdateMapData parents the map
        // to it and reads its zoom options so), ZoomPanState Zooming/Panning = anabi trkou.anabk/anabo, the view's m_drawRoundGraphRectInside = natrc, the chart's map-name lists =
        // lmtjw/lmtjx/lmtjy/lmtka/lmtjz, m_measureString = lmtgt, LineStyle m_color / m_enumJointMitering = natja / natjn.
        /// <summary>
        /// Prepares the title, border lines and fill of a map region for drawing.
        /// </summary>
        /// <param name="iLayerIndex">Index of the layer the region belongs to.</param>
        /// <param name="map">Used map.</param>
        /// <param name="axisY">Y axis of the map.</param>
        /// <param name="renderDimensionX">Horizontal rendering dimension used in coordinate conversion.</param>
        /// <param name="renderDimensionY">Vertical rendering dimension used in coordinate conversion.</param>
        /// <param name="dX1">Visible X minimum value.</param>
        /// <param name="dX2">Visible X maximum value.</param>
        /// <param name="dY1">Visible Y minimum value.</param>
        /// <param name="dY2">Visible Y maximum value.</param>
        /// <param name="drawnRegions">List of drawn regions. The region is added when it is drawn.</param>
        /// <param name="bTitlesChanged">Have the titles changed? When true, the title area is measured again.</param>
        /// <param name="region">Region to be handled.</param>
        private void HEREmapMeat98t2(int iLayerIndex, Maps.Map map, Axes.AxisY axisY, global::System.Single renderDimensionX, global::System.Single renderDimensionY, global::System.Double dX1, global::System.Double dX2, global::System.Double dY1, global::System.Double dY2, System.Collections.Generic.List<Maps.Region> drawnRegions, ref global::System.Boolean bTitlesChanged, Maps.Region region)
        {
            System.Collections.Generic.List<global::ElvaRo.RenderingEngine.DrawData> lineRenderables = new System.Collections.Generic.List<global::ElvaRo.RenderingEngine.DrawData>(200);
            global::System.Single minX = global::System.Single.MaxValue;
            global::System.Single minY = global::System.Single.MaxValue;
            global::System.Single maxX = global::System.Single.MinValue;
            global::System.Single maxY = global::System.Single.MinValue;
            Maps.MapLayer layer = map.naupq[iLayerIndex];
            Axes.AxisX axisX = map.natwa;
            ViewAspectRatio aspectRatio = ViewAspectRatio.Off;
            if (m_viewXY.m_zoomPanOptions != null)
            {
                aspectRatio = m_viewXY.m_zoomPanOptions.m_aspectRatio.m_aspectRatio;
            }
            // The cached line and fill renderables are rebuilt when the view state asks for it,
            // while resizing, with GDI rendering, when the region was partly hidden last time or
            // has no cached lines, with AutoLatitude aspect, or when the map sets its flag.
            // Otherwise the cached renderables are only shifted by the map's offset.
            var bUpdateRegion = ((m_viewXY.anabi == Views.View2D.trkou.anabk) || (m_viewXY.anabi == Views.View2D.trkou.anabo) || (m_viewXY.m_bResizing) || (m_renderOptions.m_renderOptionsViewXY.m_bGDIRendering) || (m_bTriggerGDIRender) || (region.m_bBecameVisible) || (region.m_ddDrawDataBorders == null) || (aspectRatio == ViewAspectRatio.AutoLatitude) || (map.nvkjh));
            global::System.Boolean bChanges = false;
            if (bUpdateRegion)
            {
                // Cached renderables are disposed before the references are cleared so their
                // resources are released. The cached bounds are dropped too, which forces the fill
                // to be rebuilt later.
                global::ElvaRo.RenderingEngine.DrawData.Dispose(region.m_ddDrawDataArea);
                global::ElvaRo.RenderingEngine.DrawData.Dispose(region.m_ddDrawDataAreaCombined);
                global::ElvaRo.RenderingEngine.DrawData.Dispose(region.m_ddDrawDataBorders);
                region.m_ddDrawDataArea = null;
                region.m_ddDrawDataAreaCombined = null;
                region.m_ddDrawDataBorders = null;
                region.m_rectVisualBoundingBox = null;
            }
            global::ElvaRo.RenderingDefinitions.SharedFont titleFont = null;
            global::ElvaRo.RenderingDefinitions.ColorRD titleColor = global::ElvaRo.RenderingDefinitions.ColorRD.Black;
            global::System.Double titleAngle = 0.0f;
            Maps.MapItemTitle titleStyle = null;
            global::System.Boolean bShowTitle = true;
            if (layer.m_layerType == Maps.MapLayer.LayerType.Lake)
            {
                titleStyle = map.m_lakeOptions.m_itemNameTextStyle;
                bShowTitle = titleStyle.m_bVisible;
                titleFont = titleStyle.m_font;
                titleColor = titleStyle.m_color;
                titleAngle = titleStyle.m_dAngle;
            }
            else if (layer.m_layerType == Maps.MapLayer.LayerType.Land)
            {
                titleStyle = map.m_landOptions.m_itemNameTextStyle;
                bShowTitle = titleStyle.m_bVisible;
                titleFont = titleStyle.m_font;
                titleColor = titleStyle.m_color;
                titleAngle = titleStyle.m_dAngle;
            }
            else if (layer.m_layerType == Maps.MapLayer.LayerType.Other)
            {
                if (layer is Maps.RegionLayer)
                {
                    titleStyle = map.m_otherOptions.m_itemNameTextStyle;
                    bShowTitle = titleStyle.m_bVisible;
                    titleFont = titleStyle.m_font;
                    titleColor = titleStyle.m_color;
                    titleAngle = titleStyle.m_dAngle;
                }
                else
                {
                    bShowTitle = false;
                }
            }
            else
            {
                bShowTitle = false;
            }
            if (bShowTitle)
            {
                global::ElvaRo.RenderingDefinitions.PointFloat[] centerPoints = new global::ElvaRo.RenderingDefinitions.PointFloat[1] { global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPointFloatRD(region.m_center) };
                global::ElvaRo.RenderingDefinitions.PointFloat titlePosition = m_viewXY.LocationToValueCoord(centerPoints, renderDimensionX, renderDimensionY, dX1, dX2, map.natwa, axisY)[0];
                global::ElvaRo.RenderingDefinitions.BatchTextDrawItem titleItem = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(region, null, region.m_strName, titlePosition, titleFont, titleColor, global::ElvaRo.RenderingDefinitions.Alignment.Center, global::ElvaRo.RenderingDefinitions.Alignment.Center, titleAngle, ref region.m_rectText);
                // A title flagged by its region forces a new measurement even when the caller
                // passed false. The flag is passed back through the ref parameter, so later
                // regions are measured again as well.
                bTitlesChanged |= region.m_bInvalidateNameTextRectangle;
                if (bTitlesChanged)
                {
                    region.m_bInvalidateNameTextRectangle = false;
                    region.m_rectText = lmtgt(titleItem.m_strText, titleItem.m_font);
                    titleItem.m_rectFTextMeasured = region.m_rectText;
                }
                // The location is reset first so that the shift below is measured from the origin.
                // The title rectangle ends up centered on the title position: with a 40 by 10 size
                // at (100, 50), the corner lands at (80, 45).
                region.m_rectText.Location = new global::ElvaRo.RenderingDefinitions.PointFloat(0, 0);
                region.m_rectText.Translate(titlePosition.X - (region.m_rectText.Width / 2f), titlePosition.Y - (region.m_rectText.Height / 2f));
                // These five lists are filled in step, one entry per drawn title. They must stay
                // the same length.
                lmtjw.Add(titleItem);
                lmtjx.Add(region.m_rectText);
                lmtjy.Add(titleAngle);
                lmtjz.Add(titleStyle.m_shadow);
                lmtka.Add(iLayerIndex);
                bChanges |= true;
            }
            var bShowLine = false;
            LineStyle lineStyle = null;
            // lineStyle stays null when the layer's draw style is neither Options nor Individual.
            // In that case no border lines are built even if bShowLine is true.
            AssignDrawingStyles(map, region, layer, ref bShowLine, ref lineStyle);
            Maps.RegionLayer regionLayer = layer as Maps.RegionLayer;
            // The list of screen paths is rebuilt on every call. It is cleared again below when
            // the fill is rebuilt.
            region.m_listADrawBorderCoords.Clear();
            if (bUpdateRegion)
            {
                if (bShowLine)
                {
                    if (lineStyle != null)
                    {
                        var lineCount = region.m_borderPoints.Length;
                        global::ElvaRo.RenderingDefinitions.PointFloat[] linePoints = null;
                        minX = global::System.Single.MaxValue;
                        minY = global::System.Single.MaxValue;
                        maxX = global::System.Single.MinValue;
                        maxY = global::System.Single.MinValue;
                        for (var lineIndex = 0; lineIndex < lineCount; lineIndex++)
                        {
                            linePoints = region.m_borderPoints[lineIndex].ToRenderPoints();
                            // A path needs two points to form a segment. Empty or single-point
                            // paths are skipped.
                            if ((linePoints == null) || (linePoints.Length < 2))
                            {
                                continue;
                            }
                            var xMin = (global::System.Single)dX1;
                            var yMax = (global::System.Single)dY2;
                            var xMax = (global::System.Single)dX2;
                            var yMin = (global::System.Single)dY1;
                            global::ElvaRo.RenderingDefinitions.PointFloat firstPoint = linePoints[0];
                            // A path is kept when its first point is inside the visible range or
                            // any of its segments reaches the range.
                            if (xMin <= firstPoint.X && firstPoint.X <= xMax && yMin <= firstPoint.Y && firstPoint.Y <= yMax || UpdatePathGeometry_GeometryIntersectsWithRectangle(linePoints, firstPoint, xMin, yMax, xMax, yMin))
                            {
                                global::ElvaRo.RenderingDefinitions.PointFloat[] screenPoints = null;
                                // Screen points are computed only when no cached lines exist.
                                // Otherwise screenPoints stays null, and the path only sets
                                // bChanges without adding a renderable.
                                if (region.m_ddDrawDataBorders == null)
                                {
                                    screenPoints = m_viewXY.LocationToValueCoord(linePoints, renderDimensionX, renderDimensionY, dX1, dX2, map.natwa, axisY);
                                    // The bounds are taken after the renderer adjusts the points,
                                    // so they match what is drawn.
                                    screenPoints = m_rd.RemoveSubsequentDuplicatePoints(screenPoints);
                                    var pointCount = screenPoints.Length;
                                    for (var pointIndex = 0; pointIndex < pointCount; pointIndex++)
                                    {
                                        if (screenPoints[pointIndex].X < minX)
                                        {
                                            minX = screenPoints[pointIndex].X;
                                        }
                                        if (screenPoints[pointIndex].X > maxX)
                                        {
                                            maxX = screenPoints[pointIndex].X;
                                        }
                                        if (screenPoints[pointIndex].Y < minY)
                                        {
                                            minY = screenPoints[pointIndex].Y;
                                        }
                                        if (screenPoints[pointIndex].Y > maxY)
                                        {
                                            maxY = screenPoints[pointIndex].Y;
                                        }
                                    }
                                }
                                // The min and max values gather over all paths of the region, not
                                // just the current one. This test therefore checks the union of
                                // the paths so far against the graph area.
                                if (!(maxX < m_viewXY.natrc.Left || m_viewXY.natrc.Right < minX || maxY < m_viewXY.natrc.Top || m_viewXY.natrc.Bottom < minY))
                                {
                                    if (screenPoints != null)
                                    {
                                        lineRenderables.Add(m_rd.MakeLineDrawData(screenPoints, false, (global::System.Single)lineStyle.m_dWidth, global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDLinePattern(lineStyle.m_enumPattern), lineStyle.m_iPatternScale, (global::ElvaRo.RenderingDefinitions.LineAntialias)lineStyle.m_enumAntiAliasing, lineStyle.natja.ToArgb(), lineStyle.natjn, true, false));
                                        region.m_listADrawBorderCoords.Add(Array.ConvertAll(screenPoints, point => point.ToChartPoint()));
                                    }
                                    bChanges |= true;
                                }
                            }
                        }
                    }
                }
            }
            // The condition reduces to "no cache, or rebuild requested", because lineRenderables
            // is never null. The array may be empty, and an empty array still counts as cached.
            if ((region.m_ddDrawDataBorders == null && lineRenderables != null) || (bUpdateRegion && lineRenderables != null))
            {
                global::ElvaRo.RenderingEngine.DrawData.Dispose(region.m_ddDrawDataBorders);
                region.m_ddDrawDataBorders = lineRenderables.ToArray();
            }
            else
            {
                // When the cache is reused, the cached lines are moved by the map's pixel shift
                // instead of being converted again.
                global::System.Single shiftX = map.nvkjv;
                global::System.Single shiftY = map.nvkjw;
                var lineRenderableCount = region.m_ddDrawDataBorders.Length;
                for (var index = 0; index < lineRenderableCount; index++)
                {
                    if (region.m_ddDrawDataBorders[index] != null) m_rd.PanDrawData(region.m_ddDrawDataBorders[index], shiftX, shiftY);
                }
            }
            // A missing fill, combined fill or bounds array forces the fill to be rebuilt, even
            // when nothing else changed.
            bUpdateRegion |= (((region.m_ddDrawDataArea == null) || (region.m_ddDrawDataAreaCombined == null)) || (region.m_rectVisualBoundingBox == null));
            var bShowFill = (regionLayer != null && (regionLayer.m_drawStyleRegion != Maps.Map.DrawStyle.Off) && (bUpdateRegion));
            if (bShowFill)
            {
                var polygonCount = region.m_aTrianglePoints.Length;
                global::ElvaRo.RenderingDefinitions.PointFloat[][] polygons = Array.ConvertAll(region.m_aTrianglePoints, p => p.ToRenderPoints());
                region.m_listADrawBorderCoords.Clear();
                // int.MaxValue and int.MinValue act as sentinels. If no polygon is visible, they
                // are left in place.
                region.DrawMinX = int.MaxValue;
                region.DrawMinY = int.MaxValue;
                region.DrawMaxX = int.MinValue;
                region.DrawMaxY = int.MinValue;
                System.Collections.Generic.List<global::ElvaRo.RenderingEngine.DrawData> fillRenderables = new System.Collections.Generic.List<global::ElvaRo.RenderingEngine.DrawData>(polygonCount);
                System.Collections.Generic.List<global::System.Boolean> holeFlags = new System.Collections.Generic.List<global::System.Boolean>(polygonCount);
                System.Collections.Generic.List<global::ElvaRo.RenderingDefinitions.RectangleRD> bounds = new System.Collections.Generic.List<global::ElvaRo.RenderingDefinitions.RectangleRD>(polygonCount);
                global::System.Boolean bPartlyHidden = false;
                for (var polygonIndex = 0; polygonIndex < polygonCount; polygonIndex++)
                {
                    global::ElvaRo.RenderingDefinitions.PointFloat[] polygon = polygons[polygonIndex];
                    // Polygons with fewer than three points cannot be filled and are skipped
                    // without marking the region partly hidden.
                    if (polygon.Length >= 3)
                    {
                        var xMin = (global::System.Single)dX1;
                        var yMax = (global::System.Single)dY2;
                        var xMax = (global::System.Single)dX2;
                        var yMin = (global::System.Single)dY1;
                        global::ElvaRo.RenderingDefinitions.PointFloat firstPoint = polygon[0];
                        if (!(xMin <= firstPoint.X && firstPoint.X <= xMax && yMin <= firstPoint.Y && firstPoint.Y <= yMax))
                        {
                            if (!UpdatePathGeometry_GeometryIntersectsWithRectangle(polygon, firstPoint, xMin, yMax, xMax, yMin))
                            {
                                // The polygon is outside the visible range. The region is marked
                                // so the next call rebuilds it, because the polygon may come into
                                // view.
                                bPartlyHidden = true;
                                continue;
                            }
                        }
                        minX = global::System.Single.MaxValue;
                        minY = global::System.Single.MaxValue;
                        maxX = global::System.Single.MinValue;
                        maxY = global::System.Single.MinValue;
                        global::ElvaRo.RenderingDefinitions.PointFloat[] screenPolygon = m_viewXY.LocationToValueCoord(polygon, renderDimensionX, renderDimensionY, dX1, dX2, axisX, axisY);
                        var screenPolygonLength = screenPolygon.Length;
                        for (var pointIndex = 0; pointIndex < screenPolygonLength; pointIndex++)
                        {
                            var pointX = screenPolygon[pointIndex].X;
                            var pointY = screenPolygon[pointIndex].Y;
                            if (pointX < minX)
                            {
                                minX = pointX;
                            }
                            if (pointX > maxX)
                            {
                                maxX = pointX;
                            }
                            if (pointY < minY)
                            {
                                minY = pointY;
                            }
                            if (pointY > maxY)
                            {
                                maxY = pointY;
                            }
                        }
                        if (maxX < m_viewXY.natrc.Left || m_viewXY.natrc.Right < minX || maxY < m_viewXY.natrc.Top || m_viewXY.natrc.Bottom < minY)
                        {
                            // The polygon lies off the graph area in screen pixels. It is treated
                            // like a polygon outside the visible range.
                            bPartlyHidden = true;
                        }
                        else
                        {
                            var bIsHole = false;
                            if (region.m_aHoleIndexes != null)
                            {
                                // The scan does not stop at the first match. Duplicate entries in
                                // the hole list give the same result.
                                for (var holeIndex = 0; holeIndex < region.m_aHoleIndexes.Length; holeIndex++)
                                {
                                    if (region.m_aHoleIndexes[holeIndex] == polygonIndex)
                                    {
                                        bIsHole = true;
                                    }
                                }
                            }
                            // The bounds, fills and hole flags grow in step, one entry per visible
                            // polygon, so equal indexes refer to the same polygon.
                            bounds.Add(new global::ElvaRo.RenderingDefinitions.RectangleRD(minX, minY, maxX - minX, maxY - minY));
                            if (region.DrawMaxX < maxX)
                            {
                                // The float bounds are truncated toward zero when stored as int.
                                // For example, 12.7 becomes 12.
                                region.DrawMaxX = (int)maxX;
                            }
                            if (region.DrawMaxY < maxY)
                            {
                                region.DrawMaxY = (int)maxY;
                            }
                            if (minX < region.DrawMinX)
                            {
                                region.DrawMinX = (int)minX;
                            }
                            if (minY < region.DrawMinY)
                            {
                                region.DrawMinY = (int)minY;
                            }
                            global::ElvaRo.RenderingEngine.DrawData fillRenderable = null;
                            // When exactly one of the two axes is reversed, the winding order is
                            // flipped. With two reversed axes the flips cancel out.
                            m_rd.MakeTriangleDrawData(ref fillRenderable, screenPolygon, global::ElvaRo.RenderingDefinitions.ColorRD.Beige, axisX.m_bReversed ^ axisY.m_bReversed);
                            fillRenderables.Add(fillRenderable);
                            holeFlags.Add(bIsHole);
                            // The border path is taken from the line array with the same index as
                            // the polygon. The two arrays are expected to be parallel.
                            global::ElvaRo.RenderingDefinitions.PointFloat[] screenBorder = m_viewXY.LocationToValueCoord(region.m_borderPoints[polygonIndex].ToRenderPoints(), renderDimensionX, renderDimensionY, dX1, dX2, axisX, axisY);
                            region.m_listADrawBorderCoords.Add(Array.ConvertAll(screenBorder, point => point.ToChartPoint()));
                        }
                    }
                }
                region.m_bBecameVisible = bPartlyHidden;
                // When no polygon is visible, the previous fill arrays are left unchanged. They
                // were nulled above only if bUpdateRegion was set at the start.
                if (0 < fillRenderables.Count)
                {
                    bChanges |= true;
                    region.m_ddDrawDataArea = fillRenderables.ToArray();
                    region.m_drawDataAreaIsHole = holeFlags.ToArray();
                    if (region.m_ddDrawDataAreaCombined != null)
                    {
                        // The old combined fill is released before it is replaced.
                        global::ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(region.m_ddDrawDataAreaCombined);
                    }
                    region.m_ddDrawDataAreaCombined = m_rd.CombineDrawData(fillRenderables, false, false);
                    region.m_rectVisualBoundingBox = bounds.ToArray();
                }
                if (bChanges)
                {
                    drawnRegions.Add(region);
                }
            }
            else
            {
                // In the shift path, the fills, their bounds and the draw extents are all moved by
                // the same offset. The combined fill is rebuilt from the moved fills, and the
                // region is always reported as drawn.
                PanMapDrawData(region.m_ddDrawDataArea, map.nvkjv, map.nvkjw);
                if (region.m_ddDrawDataArea != null)
                {
                    System.Collections.Generic.List<global::ElvaRo.RenderingEngine.DrawData> fillList = new System.Collections.Generic.List<global::ElvaRo.RenderingEngine.DrawData>(region.m_ddDrawDataArea);
                    global::ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(region.m_ddDrawDataAreaCombined);
                    region.m_ddDrawDataAreaCombined = m_rd.CombineDrawData(fillList, false, false);
                    fillList.Clear();
                }
                if (region.m_rectVisualBoundingBox != null)
                {
                    var boundsLength = region.m_rectVisualBoundingBox.Length;
                    for (var index = 0; index < boundsLength; index++)
                    {
                        region.m_rectVisualBoundingBox[index].Translate(map.nvkjv, map.nvkjw);
                    }
                }
                region.DrawMaxX = region.DrawMaxX + map.nvkjv;
                region.DrawMaxY = region.DrawMaxY + map.nvkjw;
                region.DrawMinX = region.DrawMinX + map.nvkjv;
                region.DrawMinY = region.DrawMinY + map.nvkjw;
                drawnRegions.Add(region);
            }
        }

        // DrawMapPointsGDI, DrawMapPointsToCurrentSurfaceGDI: the GDI counterpart of LightningChart.MapDrawing DrawMapPointsToCurrentSurface. m_rdGDI = lmtlq: SetClipRect /
        // MakeShapeListDrawData / DrawWithDrawData(dd, true) / DrawRotatedStringBatch = dycla / dycld / dyckj / dyckv; the map's m_xAxis / m_aLayers /
        // m_listCityShapeLocations / m_listNonOverlapping(Shadow) = natwa / naupq / nvkji / nauql (nauqm); the chart's map-name lists m_listMapItemNames /
        // ...Rectangles / ...RectangleAngles / ...RectangleLayers / m_listMapItemNameShadows = lmtjw / lmtjx / lmtjy / lmtka / lmtjz and m_bMapDataDirty =
        // lmtjv (DrawMapPointsToCurrentSurface's names at the same steps); ToMarkerSymbolData = ChartExtensions.ToShapeStyleData, MakeShadowBatchTextDrawItems =
        // CreateShadowStackItems; m_drawRoundGraphRectInside = natrc.
        private void DrawMapPointsGDI(AxisX axisX)
        {
            Map map = m_viewXY.m_map;
            if (map.m_mapType == Map.MapType.Off || map.m_drawOptimization != Map.RenderingOptimization.None)
            {
                if (map.m_iRenderIntensitySeriesBeforeLayerIndex == -1)
                    return;
            }

            if (map.natwa == axisX)
                DrawMapPointsToCurrentSurfaceGDI(map);
        }

        private void DrawMapPointsToCurrentSurfaceGDI(Map map)
        {
            lmtlq.dycla(this.m_viewXY.natrc);

            int iFlags = m_viewXY.m_map.m_cityOptions.m_listPopulationCategories.Count;
            if (m_viewXY.m_map.nvkji == null)
                iFlags = 0;

            for (int i = 0; i < iFlags; i++)
            {
                DrawDataGdi ddg = lmtlq.dycld(m_viewXY.m_map.nvkji[i].ToArray(),
                    ChartExtensions.ToShapeStyleData(m_viewXY.m_map.m_cityOptions.m_listPopulationCategories[i].m_pointStyle),
                    ElvaRo.WPF.BindableCharting.PointColoringTarget.Off, null);
                lmtlq.dyckj(ddg, true);
            }

            int iLabelCount = lmtjw.Count;

            if (!map.m_bOverlapLabels)
            {
                if (lmtjv)
                {
                    map.nauql = new List<BatchTextDrawItem>(iLabelCount);
                    map.nauqm = new List<BatchTextDrawItem>(iLabelCount * 8);

                    List<RectangleRD> listRectsToBeDrawn = new List<RectangleRD>(iLabelCount);
                    List<double> listAnglesToBeDrawn = new List<double>(iLabelCount);
                    int iCount = 0;

                    for (int i = 0; i < iLabelCount; i++)
                    {
                        BatchTextDrawItem textToDraw = lmtjw[i];
                        RectangleRD rectMeasured = lmtjx[i];
                        double dAngle = lmtjy[i];

                        bool bIntersect = false;
                        for (int j = 0; j < iCount; j++)
                        {
                            RectangleRD rt2 = listRectsToBeDrawn[j];
                            double dA2 = listAnglesToBeDrawn[j];
                            if (MathRoutines.RectangleIntersect(rt2, dA2, rectMeasured, dAngle))
                            {
                                bIntersect = true;
                                break;
                            }
                        }

                        if (!bIntersect)
                        {
                            map.nauql.Add(textToDraw);
                            listRectsToBeDrawn.Add(rectMeasured);
                            listAnglesToBeDrawn.Add(dAngle);
                            map.nauqm.AddRange(lmtjz[i].CreateShadowStackItems(textToDraw));
                            iCount++;
                        }
                    }
                }

                if (map.nauqm != null && map.nauqm.Count > 0)
                    lmtlq.dyckv(map.nauqm);
                if (map.nauql != null)
                    lmtlq.dyckv(map.nauql);
            }
            else
            {
                List<BatchTextDrawItem> listAll = new List<BatchTextDrawItem>(iLabelCount * 8);
                for (int i = 0; i < iLabelCount; i++)
                {
                    listAll.AddRange(lmtjz[i].CreateShadowStackItems(lmtjw[i]));
                }

                if (0 < listAll.Count)
                    lmtlq.dyckv(listAll);
                lmtlq.dyckv(lmtjw);
            }
        }

        private void DrawXGridGDI(AxisX axisX, int sweepPageIndex, int sweepPageCount, double xAxisMin, double xAxisMax,
            int axisIndex, Lcal axisRange)
        {
            if (axisX.m_majorGrid == null || !axisX.m_majorGrid.m_bVisible)
            {
                return;
            }

            List<BatchTextDrawItem> arrThin = new List<BatchTextDrawItem>();
            List<BatchTextDrawItem> arrLabel = new List<BatchTextDrawItem>();
            List<BatchTextDrawItem> arrBorder = new List<BatchTextDrawItem>();
            RenderXAxis(axisX, sweepPageIndex, sweepPageCount, m_viewXY.m_iMarginTop, m_viewXY.natrb.Height,
                0, xAxisMin, xAxisMax, false, false, false, true, false,
                ref arrThin, ref arrLabel, ref arrBorder, false, axisRange);
        }

        // DrawChartGdiNagAndFinalization, ResetTitlePosition, ClearMarginSourceObjectData: DrawLicensingNagGdi = ibiio (LanneRen.AnnotationsAndExport),
        // UpdateEngineDelegates = CreateMeasureDelegates, RenderDeviceGDIPlus.Flush = gtawf.dycjw, m_destinationGDI = lmtcg,
        // ViewXY.FreeAllSeriesDrawData(false) = InvalidateDrawData(false) (the view call ClearMarkerData makes), a title's m_rectTextMeasured
        // / m_fAxisTitleSize = m_rectText / natzw ((-1, -1) = not measured).
        private void DrawChartGdiNagAndFinalization(Destination destination, bool nag)
        {
            if (nag)
            {
                ibiio("The current license does not allow ViewXY.");
            }

            // The engine delegates are cleared before the renderer reference is dropped, so no
            // callback can still reach the released renderer.
            CreateMeasureDelegates(null);

            // finalization
            lmtlq.dycjw();
            // Flush must come before the renderer reference is cleared.
            lmtlq = null;
            lmtcg = destination;

            // Series draw data is released only after output has been flushed.
            this.m_viewXY.InvalidateDrawData(false);
            ResetTitlePosition();
            // Titles positioned from their source objects are measured again on the next render.
            ClearMarginSourceObjectData();
        }

        internal void ResetTitlePosition()
        {
            // Clearing the cached position and measurement forces the title to be measured again
            // on the next draw.
            this.m_titlePosition = null;
            if (this.m_title != null)
            {
                this.m_title.m_rectText = RectangleRD.Empty;
                this.m_title.natzw = new ElvaRo.RenderingDefinitions.SizeFloat(-1, -1);
            }
        }

        private void ClearMarginSourceObjectData()
        {
            if (m_viewXY != null)
            {
                if (m_viewXY.m_listXAxes != null)
                {
                    foreach (AxisX axisX in m_viewXY.m_listXAxes)
                    {
                        if (axisX.m_bVisible)
                        {
                            // A size of (-1, -1) marks the title as not yet measured. Only visible
                            // axes are reset.
                            axisX.m_title.natzw = new ElvaRo.RenderingDefinitions.SizeFloat(-1, -1);
                        }
                    }
                }
                if (m_viewXY.m_listYAxes != null)
                {
                    foreach (AxisY axisY in m_viewXY.m_listYAxes)
                    {
                        if (axisY.m_bVisible)
                        {
                            axisY.m_title.natzw = new ElvaRo.RenderingDefinitions.SizeFloat(-1, -1);
                        }
                    }
                }
            }
        }

        // DrawPolygonSeriesTitle; the view's m_mousedObject.Item = m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem,
        // Highlight.Off = None, MouseTitleHighlightColor = ibivs, DrawRectFillRotatedBordered as here,
        // AutoLabelLocator.AddNonMovableTitle(list) = AddNonMovableItems(list) (same body), m_iClientSizeH = lmtcs.
        private void DrawPolygonSeriesTitle(RectangleRD clipRect, BatchTextDrawItem btdiText)
        {
            var batch = new List<BatchTextDrawItem>(9);
            var series = btdiText.m_objectRelated as PolygonSeries;
            var loc = btdiText.m_pnLocation;
            var title = series.m_title;
            var vAlign = btdiText.m_enumVerticalAlign;
            var hAlign = btdiText.m_enumHorizontalAlign;
            var rectangleRD = title.m_rectDraw;
            var offsetXFloat = loc.X;
            var offsetYFloat = loc.Y;
            var origClipRect = m_rd.GetClipRect();

            // When the series is limited to its stack segment, only the Y range is narrowed to
            // that segment while X keeps the given clip width.
            if (series.m_bLimitYToStackSegment)
            {
                RectangleRD limitClipRect = new RectangleRD();
                float segmentTop = m_viewXY.m_iMarginTop;
                float segmentHeight = lmtcs - segmentTop - m_viewXY.m_iMarginBottom;
                if (series.m_axisY != null)
                {
                    series.m_axisY.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
                }
                limitClipRect.X = clipRect.X;
                limitClipRect.Y = (float)segmentTop;
                limitClipRect.Width = clipRect.Width;
                limitClipRect.Height = (float)segmentHeight;

                m_rd.SetClipRect(limitClipRect);
            }
            else
            {
                m_rd.SetClipRect(clipRect);
            }

            // The title background and border are drawn before the text batch, so the text is
            // painted over the fill.
            DrawRectFillRotatedBordered(rectangleRD, new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f), title.m_fill, false, clipRect,
                           title.m_dAngle, title.m_border.m_style, (float)title.m_border.m_dWidth,
                           title.m_border.m_color1, title.m_border.m_color2, false);


            var font = title.m_font;

            // shadow:
            if (title.m_shadow.m_style == TextShadowStyle.DropShadow)
            {
                // Drop shadow is a single copy of the text moved by the shadow offset.
                var offset = new ElvaRo.RenderingDefinitions.PointFloat(offsetXFloat + title.m_shadow.m_offset.m_iX, offsetYFloat + title.m_shadow.m_offset.m_iY);
                var rect = new RectangleRD();
                batch.Add(new BatchTextDrawItem(series, title, title.m_strTitleText, offset, font, title.m_shadow.m_color, hAlign, vAlign, title.m_dAngle, ref rect));
            }
            else if (title.m_shadow.m_style == TextShadowStyle.HighContrast)
            {
                var rect = new RectangleRD();
                // Eight offsets, one per neighbouring pixel around the text, so the contrast
                // colour forms a one-pixel outline on every side.
                int[] xOffsets = new int[] { 1, 1, 1, 0, -1, -1, -1, 0 };
                int[] yOffsets = new int[] { -1, 0, 1, 1, 1, 0, -1, -1 };
                for (int i = 0; i < 8; ++i)
                {
                    var offset = new ElvaRo.RenderingDefinitions.PointFloat(offsetXFloat + xOffsets[i], offsetYFloat + yOffsets[i]);
                    batch.Add(new BatchTextDrawItem(series, title, title.m_strTitleText, offset, font, title.m_shadow.m_contrastColor, hAlign, vAlign, title.m_dAngle, ref rect));
                }
            }

            // A mouse highlight only recolours the main text item, never the shadow items already
            // queued.
            if ((m_viewXY.m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem == title) &&
                (title.m_mouseHighlight != Highlight.None))
            {
                btdiText.m_color = ibivs(title);
            }

            // The real title text is added last so it is drawn over the shadow copies.
            batch.Add(btdiText);
            m_rd.DrawRotatedStringBatch(batch, false);

            // The original clip rectangle is restored only in the limited case, because only that
            // branch changed it to something other than clipRect.
            if (series.m_bLimitYToStackSegment)
            {
                m_rd.SetClipRect(origClipRect);
            }
            // Polygon series titles are drawn after the polygon series themselves, after the
            // locator's non-movable list was cleared, so they are added to it here.
            m_viewXY.m_autoLabelLocator.AddNonMovableItems(batch);
        }

        // FreeAxesDrawData; the views' FreeAxesDrawData = ViewXY.ClearAllPersistencyAreas (ViewXY.DrawDataAndDispose:248), View3D.wsnvw
        // (View3D.ScreenCoords:896, the six 3D axes and the move point) and ViewRoundBase.UnscreenAxes (ViewPolar:261, the polar axes and
        // sectors).
        private void FreeAxesDrawData()
        {
            if (m_viewXY != null)
            {
                m_viewXY.ClearAllPersistencyAreas();
            }

            if (m_view3D != null)
            {
                m_view3D.wsnvw();
            }

            if (m_viewPolar != null)
            {
                m_viewPolar.UnscreenAxes();
            }

            if (m_viewSmith != null)
            {
                m_viewSmith.UnscreenAxes();
            }
        }

        // RenderSweepPages, RenderPage. Names as in RenderAnnotations below; FreeAllSeriesDrawData = ClearMarkerData (LanneRen.HintsAndNotices:99), ViewXY FreeAllBarSeriesDrawData
        // = FreeDrawDataBarViewPortionsX (ViewXY.DrawDataAndDispose:362, same body), UpdateYAxisTopAndHeight = PreUpdateMargins (ViewXY.ParentAndMargins, same body), m_ddMultiSeries* =
        // natqk/natql/natqm (ViewXY.cs, disposed in ViewXY.DrawDataAndDispose's Dispose). RenderPage's passes (same parameters): RenderAnnotations(9) = RenderAnnotationsXY,
        // ComposeLineSeriesDrawData = DrawLineSeriesOfAxisX (LanneRen.IntensitySeries, 7 parameters), ComposeHighLowSeriesDrawData = RenderHighLowAndAreaSeries, DrawHighLowSeries
        // = RenderHighLowSeriesOfAxis (LanneRen.CursorTrackAndHighLow), DrawCursors = RenderCursors (LightningChart.GridLinesAndCursors), DrawBarSeries = DrawBarSeriesOfAxis (LightningChartNET4), DrawIntensitySeries
        // = DrawIntensitySeriesOfAxisX (LanneRen.IntensitySeries), DrawMapPoints = DrawMapPoints, DrawPersistentLineSeriesLayers = DrawPersistentLineSeriesLayers, DrawStockSeries = DrawStockSeriesOfAxis (LanneRen.PersistentLayers),
        // DrawLineSeries = DrawLineSeriesOfAxisX (LanneRen.LineSeriesLists, 5 parameters), DrawChartEventMarkers = RenderChartEventMarkers (LightningChart.EventMarkers), DrawLicensingNag =
        // AddPointValueTipToCollection (LanneRen.HintsAndNotices:185, same body); ToBlockSeriesList = ChartExtensions SampleDataToBlockSeries / LiteLineToBlockSeries /
        // LiteFreeformToBlockSeries. DrawBands / DrawConstantLines / DrawDigitalLineSeries are called as DrawBands / DrawConstantLines (LightningChart.StockLinesAndBands) / RenderDigitalLines (LanneRen.XGridsAndMargins);
        // DrawPolygonSeries, DrawLineCollections, DrawPolygonSeriesTitle and DrawBlockSeries keep their names (README open list).
        private void RenderSweepPages(int sweepPageIndex, int sweepPageCount, bool bDrawIntensitySeries, bool bDrawAllXGridsInBackgroundOrFront, int iXIndex, AxisX axisX,
	        List<Lcal> listVisibleRange)
        {
            if(listVisibleRange != null && 0 < listVisibleRange.Count)
            {
	            int nSaved0 = lmtkp, nSaved1 = lmtkr, nSaved2 = m_viewXY.m_iMarginLeft, nSaved3 = m_viewXY.m_iMarginRight;

                bool recalculateSeriesDrawdata = false;
                // With overlapping scale breaks, every range needs different axis and series draw
                // data, so all of it is freed. Otherwise only the bar series draw data is rebuilt.
                if (axisX.IsBrokenScale(sweepPageIndex))
                {
                    FreeAxesDrawData();
                    ClearMarkerData();
                    recalculateSeriesDrawdata = true;
                }
                else
                {
                    m_viewXY.FreeDrawDataBarViewPortionsX();
                }

                m_viewXY.PreUpdateMargins();

                for(int r = 0; r < listVisibleRange.Count; r++)
                {
	                Lcal axisRange = listVisibleRange[r];

                    lmtkp = m_viewXY.m_iMarginLeft = (int)axisRange.oqoit.Left;
	                lmtkr = m_viewXY.m_iMarginRight = (int)(lmtct - axisRange.oqoit.Right);

	                RectangleRD rect;
	                if(sweepPageIndex == 0)
	                {
		                axisX.navbn = r;

                        if (recalculateSeriesDrawdata)
                            rect = new RectangleRD((float)(int)axisRange.oqoit.X, (float)(int)axisX.navbl.Y, (float)(int)axisRange.oqoit.Width, (float)(int)axisX.navbl.Height);
                        else
                            rect = axisX.navbl;
	                }
                    else
	                {
		                axisX.navbo = r;

                        if (recalculateSeriesDrawdata)
                            rect = new RectangleRD((float)(int)axisRange.oqoit.X, (float)(int)axisX.navbl.Y, (float)(int)axisRange.oqoit.Width, (float)(int)axisX.navbl.Height);
                        else
                            rect = axisX.navbm;
	                }

	                // Each range is drawn from its own minimum to its maximum, and the minimum is
	                // also passed as the first value to draw.
	                RenderPage(sweepPageIndex, sweepPageCount, bDrawIntensitySeries, bDrawAllXGridsInBackgroundOrFront, iXIndex, axisRange.oqoio, axisRange.oqoip, axisRange.oqoio,
                        rect, axisX, r);
                }

	            lmtkp = nSaved0; lmtkr = nSaved1; m_viewXY.m_iMarginLeft = nSaved2; m_viewXY.m_iMarginRight = nSaved3;
            }
        }

        /// <summary>
        /// Render one page of data.
        /// </summary>
        /// <param name="rectClipPage">Rectangle on which the series need to be clipped.</param>
        private void RenderPage(int sweepPageIndex, int sweepPageCount, bool drawIntensitySeries, bool drawAllXGridsInBackgroundOrFront, int xAxisIndex, double minimum, double maximum, double firstValueToDraw,
            RectangleRD rectClipPage, AxisX axisX, int rangeIndex)
        {
	        // Client width and margins are saved here and restored at both exits, because the
	        // drawing routines below may change them.
	        int iSaved0 = lmtct;
	        int iSaved1 = lmtkp;
	        int iSaved2 = lmtkr;

            bool scaleBreakEnabled = axisX.IsBrokenScale(sweepPageIndex);


            Lcal activeAxisRange = UpdateAxisSettingsAndActiveAxisRange(sweepPageIndex, axisX, rangeIndex);

            // When X grids are not drawn together in the background or front, this page draws its
            // own grid before the clip is set, so the grid is not limited to the page.
            if (drawAllXGridsInBackgroundOrFront == false)
            {
                DrawXGrid(axisX, sweepPageIndex, sweepPageCount, minimum, maximum, xAxisIndex, activeAxisRange);

                //Clip every render inside graph rectangle.
                m_rd.SetClipRect(rectClipPage);
            }

            // Annotations marked behind series and behind axes are drawn first. This happens even
            // when the page turns out to be empty.
            RenderAnnotationsXY(axisX, minimum, maximum, sweepPageIndex, sweepPageCount, rectClipPage, true, true, activeAxisRange);

            //If we have nothing to show with this scale break page, then return without drawing anything
            if (rectClipPage.Width < 1)
            {
                // The early exit restores the same state as the normal exit, including the view
                // margins.
                lmtct = iSaved0; lmtkp = iSaved1; lmtkr = iSaved2;
                m_viewXY.m_iMarginLeft = lmtkp;
                m_viewXY.m_iMarginRight = lmtkr;
                return;
            }

            // Next come annotations that render behind the axes but in front of series.
            // Annotations in front of both are drawn at the very end, after the cursors.
            RenderAnnotationsXY(axisX, minimum, maximum, sweepPageIndex, sweepPageCount, rectClipPage, false, true, activeAxisRange);

            if (_featureNumbers[8] > 0)
            {
                //These create drawing context from list of visible points etc...
		        DrawLineSeriesOfAxisX(axisX, minimum, maximum, sweepPageIndex, firstValueToDraw, sweepPageCount, scaleBreakEnabled);
		        // The draw data is composed before the clip is set, and before any series using it
		        // are drawn.
		        RenderHighLowAndAreaSeries(axisX, minimum, maximum, sweepPageIndex, firstValueToDraw, sweepPageCount);

                m_rd.SetClipRect(rectClipPage);

                RenderCursors(axisX, minimum, maximum, true, sweepPageIndex);

                //Cursors will reset our clip rect, set it again
                m_rd.SetClipRect(rectClipPage);

                DrawPolygonSeries(axisX, SeriesDrawingOrderFilter.Behind, minimum, maximum, sweepPageIndex, rectClipPage, scaleBreakEnabled);
                DrawBands(true, axisX, SeriesDrawingOrderFilter.Behind, minimum, maximum, sweepPageIndex, rectClipPage, rangeIndex);
                DrawConstantLines(axisX, SeriesDrawingOrderFilter.Behind, sweepPageIndex, rectClipPage);
                DrawLineCollections(axisX, minimum, maximum, sweepPageIndex, rectClipPage, true, scaleBreakEnabled);

                //This series are overlapping which does not make sense to draw it too many times
                if (sweepPageIndex != 1 && sweepPageCount != 2)
                    DrawBarSeriesOfAxis(axisX, rectClipPage, scaleBreakEnabled, activeAxisRange);
            }

	        m_rd.SetClipRect(rectClipPage);

	        if(drawIntensitySeries)
            {
                //Intensity series
                if (_featureNumbers[8] > 0)
                    DrawIntensitySeriesOfAxisX(axisX, minimum, maximum, sweepPageIndex, firstValueToDraw, sweepPageCount, scaleBreakEnabled);

                if(_featureNumbers[9] > 0)
                    DrawMapPoints(axisX);

                if(sweepPageIndex != 1 && sweepPageCount != 2)
                    m_rd.SetClipRect(rectClipPage);
	        }

            // Stays empty unless a stock series exists without the feature enabled. Either stock
            // pass can set the notice.
            string licenseNag = "";
            if (_featureNumbers[8] > 0)
            {
                if(sweepPageIndex != 1 && sweepPageCount != 2)
                {
                    DrawPersistentLineSeriesLayers(axisX);
                }

                RenderHighLowSeriesOfAxis(axisX, minimum, maximum, sweepPageIndex, firstValueToDraw, sweepPageCount);

                // Stock series are drawn in two passes, before and after the normal series; the
                // last argument tells them apart.
                if (m_viewXY.m_listStockStickSeries.Count > 0)
                {
                    // Proper license for StockSeries.
                    if (_featureNumbers[22] > 0)
                        DrawStockSeriesOfAxis(axisX, minimum, maximum, sweepPageIndex, firstValueToDraw, sweepPageCount, true);
                    else
                        licenseNag = "StockSeries is not allowed to use in this License. Please contact to sales to buy proper license";
                }

                // Normal series
                DrawLineSeriesOfAxisX(axisX, minimum, maximum, sweepPageIndex, sweepPageCount);

                // The block pass (LanneRen.SeriesGdi DrawBlockSeries: its own caches, no draw-data argument; drawIndex/rangeMode = the page
                // index/count it hands to the view's preparation).
                DrawBlockSeries(m_viewXY.m_listSampleDataBlockSeries.SampleDataToBlockSeries(),
                     axisX, minimum, maximum, sweepPageIndex, sweepPageCount);
                DrawBlockSeries(m_viewXY.m_listLiteLineSeries.LiteLineToBlockSeries(),
                     axisX, minimum, maximum, sweepPageIndex, sweepPageCount);
                DrawBlockSeries(m_viewXY.m_listLiteFreeformLineSeries.LiteFreeformToBlockSeries(),
                     axisX, minimum, maximum, sweepPageIndex, sweepPageCount);
                RenderDigitalLines(axisX, minimum, maximum, sweepPageIndex, sweepPageCount, false);



                if (m_viewXY.m_listStockStickSeries.Count > 0)
                {
                    //Proper license for StockSeries.
                    if (_featureNumbers[22] > 0)
                        DrawStockSeriesOfAxis(axisX, minimum, maximum, sweepPageIndex, firstValueToDraw, sweepPageCount, false);
                    else
                        licenseNag = "StockSeries is not allowed to use in this License. Please contact to sales to buy proper license";
                }



                //Render curves
                    DrawLineCollections(axisX, minimum, maximum,sweepPageIndex, rectClipPage, false, scaleBreakEnabled);

                    //Constant lines render
                    DrawConstantLines(axisX, SeriesDrawingOrderFilter.OnFront, sweepPageIndex, rectClipPage);

                    // Event markers and cursors are clipped to the page's horizontal extent but
                    // the full client height, so they can extend above and below the graph area.
                    RectangleRD rectFullHeight = new RectangleRD(rectClipPage.X, 0, rectClipPage.Width, lmtcs);
                    m_rd.SetClipRect(rectClipPage);

                    DrawBands(true, axisX, SeriesDrawingOrderFilter.OnFront, minimum, maximum, sweepPageIndex, rectClipPage, rangeIndex);

                    DrawPolygonSeries(axisX, SeriesDrawingOrderFilter.OnFront, minimum, maximum, sweepPageIndex, rectClipPage, scaleBreakEnabled);
                    foreach(BatchTextDrawItem item in m_viewXY.m_listPolygonSeriesTitles)
                    {
                        DrawPolygonSeriesTitle(rectClipPage, item);
                    }

                    m_rd.SetClipRect(rectFullHeight);

                    RenderChartEventMarkers(axisX, minimum, maximum, sweepPageIndex, activeAxisRange);

                    m_rd.SetClipRect(rectFullHeight);

                    RenderCursors(axisX, minimum, maximum, false, sweepPageIndex);

                    RenderAnnotationsXY(axisX, minimum, maximum, sweepPageIndex, sweepPageCount, rectClipPage, true, false, activeAxisRange);
            }
            // The notice is drawn after all series so that nothing covers it.
            if (licenseNag != "")
            {
                StringBuilder message = new StringBuilder();
                message.Append(licenseNag);
                AddPointValueTipToCollection(message.ToString());
            }

            m_rd.SetClipRect(RectangleRD.Empty);


            lmtct = iSaved0;
            lmtkp  = iSaved1;
            lmtkr = iSaved2;
            m_viewXY.m_iMarginLeft = lmtkp;
            m_viewXY.m_iMarginRight = lmtkr;
        }

        // RenderAnnotations over the visible ranges of a sweep page (its per-range overload is RenderAnnotationsXY). m_iMarginLeft/Right /
        // m_iClientSizeW = lmtkp/lmtkr/lmtct; AxisX HasOverlappingEnabledScaleBreaks = IsBrokenScale (AxisX:839, the same per-page
        // test), m_rectClipSweepPage0/1 = navbl/navbm, m_iVisibleRangeIndex0/1 = navbn/navbo; annotation m_axisX = natkp;
        // DrawAnnotation = DrawAnnotationXY.
        private void RenderAnnotations(AxisX axisX, int sweepPageIndex, int sweepPageCount, List<Lcal> listVisibleRange,
            bool renderBehindSeries, bool renderBehindAxes)
        {
            if(listVisibleRange != null && 0 < listVisibleRange.Count)
            {
                int nSaved0 = lmtkp, nSaved1 = lmtkr, nSaved2 = m_viewXY.m_iMarginLeft, nSaved3 = m_viewXY.m_iMarginRight;

                RectangleRD nSaved4 = m_rd.GetClipRect();

                bool scaleBreakEnabled = axisX.IsBrokenScale(sweepPageIndex);

                for(int r = 0; r < listVisibleRange.Count; r++)
                {
                    Lcal axisRange = listVisibleRange[r];

                    // Margins are set from the range's draw rectangle so coordinate conversion
                    // maps into this range.
                    lmtkp = m_viewXY.m_iMarginLeft = (int)axisRange.oqoit.Left;
                    lmtkr = m_viewXY.m_iMarginRight = (int)(lmtct - axisRange.oqoit.Right);

                    RectangleRD rect;
                    if(sweepPageIndex == 0)
                    {
                        axisX.navbn = r;

                        if(scaleBreakEnabled)
                            rect = new RectangleRD((float)(int)axisRange.oqoit.X, (float)(int)axisX.navbl.Y, (float)(int)axisRange.oqoit.Width, (float)(int)axisX.navbl.Height);
                        else
                            rect = axisX.navbl;
                    }
                    else
                    {
                        axisX.navbo = r;

                        if(scaleBreakEnabled)
                            rect = new RectangleRD((float)(int)axisRange.oqoit.X, (float)(int)axisX.navbl.Y, (float)(int)axisRange.oqoit.Width, (float)(int)axisX.navbl.Height);
                        else
                            rect = axisX.navbm;
                    }

                    Lcal activeAxisRange = UpdateAxisSettingsAndActiveAxisRange(sweepPageIndex, axisX, r);

                    IEnumerable<AnnotationXY> list = m_viewXY.m_listAnnotations;

                    if(list != null)
                    {
                        foreach(AnnotationXY ann in list)
                        {
                            if(ann.m_bVisible && ann.m_bBehind == renderBehindSeries && ann.m_bRenderBehindAxes == renderBehindAxes)
                            {
                                // Annotations bound to an X axis are drawn only in the pass for
                                // that same axis; unbound ones use the first X axis's range.
                                if(ann.natkp != null)
                                {
                                    if(ann.natkp == axisX)
                                        this.DrawAnnotationXY(ann.natkp.m_dMinimum, ann.natkp.m_dMaximum, sweepPageIndex, sweepPageCount, rect, ann, activeAxisRange);
                                }
                                else
                                    this.DrawAnnotationXY(m_viewXY.m_listXAxes[0].m_dMinimum, m_viewXY.m_listXAxes[0].m_dMaximum, sweepPageIndex, sweepPageCount, rect, ann, null);

                                if(!m_listDrawedAnnotations.Contains(ann))
                                {
                                    m_listDrawedAnnotations.Add(ann);
                                }
                            }
                        }
                    }
                }

                lmtkp = nSaved0; lmtkr = nSaved1; m_viewXY.m_iMarginLeft = nSaved2; m_viewXY.m_iMarginRight = nSaved3;

                m_rd.SetClipRect(nSaved4);
            }
        }

        // UpdateAxisSettingsAndActiveAxisRange; page settings / visible range lists / m_activePageSettings / m_activeAxisRange =
        // navbq.vumtb/vumtc, navbq.vumsz/vumta, m_activeFormatInfo, navbu (AxisX).
        private static Lcal UpdateAxisSettingsAndActiveAxisRange(int sweepPageIndex, AxisX axisX, int rangeIndex)
        {
            Lcal activeAxisRange = null;

            if(sweepPageIndex == 0)
            {
                axisX.m_activeFormatInfo = axisX.navbq.vumtb;
            }
            else
            {
                axisX.m_activeFormatInfo = axisX.navbq.vumtc;
            }

            if(0 <= rangeIndex)
            {
                if(sweepPageIndex == 0)
                {
                    activeAxisRange = axisX.navbq.vumsz[rangeIndex];
                }
                else
                {
                    activeAxisRange = axisX.navbq.vumta[rangeIndex];
                }
            }

            axisX.navbu = activeAxisRange;
            return activeAxisRange;
        }

        internal static void GetSeriesXAxisProperties(
            ElvaRo.WinForms.Charting.SeriesXY.SeriesBaseXY ls,
            double xAxisMin, double xAxisMax,
            int sweepPageIndex,
            ref int iGraphWidth, ref float fLeftEdge, ref float fRightEdge,
            out ElvaRo.WinForms.Charting.Axes.AxisX axisX,
            ref double dLogMin, ref double dLogMax, out double dXFactor)
        {
            axisX = ls.m_axisX;
            if (axisX.m_scaleType == ScaleType.Logarithmic)
            {
                // Logarithmic axes clamp the limits through LogClamp, so later log calculations
                // get usable values.
                dLogMin = axisX.LogClamp(xAxisMin);
                dLogMax = axisX.LogClamp(xAxisMax);
            }

            // (AxisPageSettings / XFactor = the per-page measure group / wpasf, pixels per axis value)
            TextMeasureInfo.MeasGroupFormatInfo ps;
            if (sweepPageIndex == 0)
                ps = axisX.navbq.vumtb;
            else
                ps = axisX.navbq.vumtc;
            if (axisX.navbu != null)
            {
                // The left edge comes from the active range. The right edge keeps the caller's
                // value only if it is already left of the range's right edge. Otherwise it uses
                // the range edge plus 0.5, and the width is truncated to whole pixels.
                fLeftEdge = (int)axisX.navbu.oqoit.Left;
                fRightEdge = (int)((fRightEdge < axisX.navbu.oqoit.Right) ?
                    fRightEdge : axisX.navbu.oqoit.Right + 0.5f);
                iGraphWidth = (int)(fRightEdge - fLeftEdge);
            }

            dXFactor = ps.wpasf;
        }

        // GetCursorDrawDataLinesPoints; AxisY CalculateTickMajor / CalculateLabelTextFormatAndMajorGridValues / m_aMinorTickPoints =
        // GetCustomTickValues / CalculateMajorAxisLabels (same parameters) / customTickSymbol (the point array after the created
        // formats, cleared in FreeDrawData)
        ElvaRo.RenderingDefinitions.PointFloat[] GetCursorDrawDataLinesPoints(MarkerSymbolData symbolData, ElvaRo.WinForms.Charting.Axes.AxisY axisY, int x, out float fTopY, out float fSegmentHeight, out int[] aColor)
        {
            axisY.GetGraphSegmentTopAndHeight(out fTopY, out fSegmentHeight);
            int iColorData = symbolData.m_color1.ToArgb();
            aColor = null;
            double[] dMajorValues = null;
            bool[] abLabelsToBeDrawn = null; double[] adLabelValues = null; int[] aiColors = null;
            double dTickUnit = 0.0;
                
            bool bHaveMinor;
            ElvaRo.RenderingDefinitions.PointFloat[] pts;
            int j;
            if (axisY.m_bCustomTicksEnabled)
                dMajorValues = axisY.GetCustomTickValues(ref abLabelsToBeDrawn, ref adLabelValues, ref aiColors, false, true, ref dTickUnit);
            else
            {
                string strFormat = "";
                string strFormatComment = "";
                string iUnderScript = "";
                dMajorValues = axisY.CalculateMajorAxisLabels(fSegmentHeight,
                    ref strFormat, ref strFormatComment, ref iUnderScript, lmtgt);
            }

            bHaveMinor = ((axisY.m_minorGrid != null && axisY.m_minorGrid.m_bVisible) ||
                (axisY.m_minorTickStyle != null && axisY.m_minorTickStyle.m_bVisible)) && !axisY.m_bCustomTicksEnabled && axisY.customTickSymbol != null;

            pts = null;

            bool bTopAndBottomTickAdded = false;
            j = 0;
            if (dMajorValues != null && dMajorValues.Length > 0)
            {
                // The array holds two points for the full-height top/bottom line, two points per
                // major tick (left and right ends), and one point per minor tick point. Five major
                // values and no minor ticks give 5*2+2 = 12 points.
                pts = new ElvaRo.RenderingDefinitions.PointFloat[dMajorValues.Length * 2 + 2 + (axisY.customTickSymbol != null? axisY.customTickSymbol.Length : 0)];
                int iMajorTickSmallHalf = axisY.m_majorTickStyle.m_iLineLength / 2;
                // Every major tick extends at least one pixel to each side of x, even when the
                // tick length is 0 or 1.
                if (iMajorTickSmallHalf < 1) iMajorTickSmallHalf = 1;

                // With custom ticks there is one colour per point. Otherwise a single colour is
                // used for the whole line batch.
                if (axisY.m_bCustomTicksEnabled)
                {
                    aColor = new int[pts.Length];
                }
                else
                {
                    aColor = new int[1] { iColorData };
                }

                if (axisY.m_bCustomTicksEnabled)
                    aColor[j] = iColorData;
                pts[j].X = x;
                pts[j++].Y = fTopY;
                if (axisY.m_bCustomTicksEnabled)
                    aColor[j] = iColorData;
                pts[j].X = x;
                pts[j++].Y = (float)(fTopY + fSegmentHeight);
                bTopAndBottomTickAdded = true;
                for (int i = 0; i < dMajorValues.Length; i++)
                {
                    pts[j].X = (float)x - iMajorTickSmallHalf;
                    pts[j].Y = MathRoutines.RoundToInt(axisY.GetValueToCoordinatesConversionResult(dMajorValues[i], fTopY, fSegmentHeight));
                    j++;
                    pts[j].X = x + iMajorTickSmallHalf;
                    pts[j].Y = pts[j-1].Y;
                    j++;
                    if (axisY.m_bCustomTicksEnabled)
                    {
                        // Per-tick colours are copied only when there are exactly two colours per
                        // major value. Otherwise the slots keep the default value of 0.
                        if (aiColors != null && dMajorValues.Length * 2 == aiColors.Length)
                        {
                            aColor[2 + i*2] = aiColors[i*2];
                            aColor[2 + i*2+1] = aiColors[i*2+1];
                        }
                    }

                }
            }
            else
            {
                pts = new ElvaRo.RenderingDefinitions.PointFloat[2  + (axisY.customTickSymbol != null ? axisY.customTickSymbol.Length : 0)];
                if (axisY.m_bCustomTicksEnabled)
                {
                    aColor = new int[pts.Length];
                }
                else
                {
                    aColor = new int[1] { iColorData };
                }
            }
                
            if (bHaveMinor)
            {
                // The top and bottom vertical line is added only once. It is emitted here when
                // there were no major values but minor ticks exist.
                if (!bTopAndBottomTickAdded)
                {
                    if (axisY.m_bCustomTicksEnabled)
                        aColor[j] = iColorData;
                    pts[j].X = x;
                    pts[j++].Y = fTopY;
                    if (axisY.m_bCustomTicksEnabled)
                        aColor[j] = iColorData;
                    pts[j].X = x;
                    pts[j++].Y = (float)(fTopY + fSegmentHeight);
                    bTopAndBottomTickAdded = true;
                }
                int iMinLeft = x - axisY.m_minorTickStyle.m_iLineLength/2;
                int iMinRight = x + axisY.m_minorTickStyle.m_iLineLength/2;
                // Minor tick points come in left/right pairs, so one tick is emitted for each
                // pair.
                for (int i = 0; i < axisY.customTickSymbol.Length / 2; i++)
                {
                    pts[j].X = iMinLeft;
                    pts[j].Y = axisY.customTickSymbol[i*2].Y;
                    if (axisY.m_bCustomTicksEnabled)
                        aColor[2 + j] = iColorData;
                    j++;
                    pts[j].X = iMinRight;
                    pts[j].Y = axisY.customTickSymbol[i*2+1].Y;
                    if (axisY.m_bCustomTicksEnabled)
                        aColor[2 + j] = iColorData;
                    j++;
                }
            }

            // This guarantees the vertical line even when there are no major values and no minor
            // ticks, so pts always contains at least two points.
            if (!bTopAndBottomTickAdded)
            {
                if (axisY.m_bCustomTicksEnabled)
                    aColor[j] = iColorData;
                pts[j].X = x;
                pts[j++].Y = fTopY;
                if (axisY.m_bCustomTicksEnabled)
                    aColor[j] = iColorData;
                pts[j].X = x;
                pts[j++].Y = (float)(fTopY + fSegmentHeight);
                bTopAndBottomTickAdded = true;
            }

            return pts;
        }

		internal bool ResizeOnDrawChartMain(int width, int height)
		{
			FreeAllDrawData(
                engineChanging: false);
			//remember resized width and height
			lmtct = width;
			lmtcs = height;

			// (A WinForms control draws into its own window; there is no WPF image content to recreate
			// here.)

			// The client size and the image are updated even while disposing or constructing, but
			// the device is not touched in those states.
			if (m_bDisposing)
			{
				return false;
			}

            bool bResizeFailed = false;
            // A swap chain cannot be resized to zero width or height, so when either dimension is
            // zero every device and view reset is skipped and only the remembered client size and
            // the image content change.
            bool bNonEmptyArea = width != 0 && height != 0; //fix for SharpDX.SharpDXException: HRESULT: [0x887A0001], Module: [Unknown], ApiCode: [DXGI_ERROR_INVALID_CALL/InvalidCall], Message: Unknown , when other dimension is 0 with D3D11
            if (bNonEmptyArea)
            {
                // Persistent layer textures are saved before the device reset so their content can
                // outlive the new back buffer.
                ibixt();

                // Full-area fill, stencil and enhanced anti-aliasing target depend on the client
                // size, so they are released before the reset recreates them.
                ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref lmtkf);
                ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref lmtke);
                ChartExtensions.ReleaseRendererObject(this, ref lmtds);

                if (m_rd != null)		//if device exists
                {
                    Dispose3DSeriesGpuResources(FreeDrawDataReason.Resize);

                    try
                    {
                        // A false return means the device could not take the new size; it is
                        // dropped and creation is deferred through the pending flag rather than
                        // retried here.
                        if (!m_rd.ResetDevice(width, height, lmtft)) //resetDevice
                        {
                            DisposeInstanciatedObjectsForRendering(true);
                            lmtfq = true;
                        }
                        else
                        {
                            if (m_rd != null)
                            {
                                m_rd.SetSizeChanged(true);
                            }
                            UpdateDPI();
                        }
                    }
                    catch (SharpDX.SharpDXException ex)
                    {
                        // Out-of-memory is reported as a recoverable error before the device is
                        // rebuilt; every other DirectX failure is recovered silently the same way.
                        if (ex.ResultCode == SharpDX.Result.OutOfMemory)
                        {
                            ReportChartMessage(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, ex.Source, ex.Message, ex.StackTrace, false, ex);
                        }
                        DisposeInstanciatedObjectsForRendering(true);
                        RecreateRenderDeviceWithTimer();
                        bResizeFailed = true;
                    }
                    catch
                    {
                        //Free devices and create them again
                        DisposeInstanciatedObjectsForRendering(true);
                        RecreateRenderDeviceWithTimer();
                        bResizeFailed = true;
                    }
                }
                if (m_reGDI != null)
                {
                    m_reGDI.ResetDevice(width, height, lmtft);
                }
                ibigv();
                if (m_viewXY != null)
                {
                    // Automatic margins are recalculated because they depend on the new client
                    // size.
                    lmtbx = true;
                    m_viewXY.amwle();
                }

                SizeChangedInt(); // reset other views
            }

            // A failed reset leaves the resize pending so it is attempted again; a successful one
            // clears the flag even if it was set earlier.
            lmtbw = bResizeFailed;
			// The caller is told to finish the flip only when the reset succeeded and the device
			// is fully available, not merely available while occluded.
			bool bResizePerformedCallFlipFinishedWhenCompleted = !bResizeFailed && lmtfr == dgjsz.phltk;

			return bResizePerformedCallFlipFinishedWhenCompleted;

		}

        /// <summary>
        /// Draws the fill.
        /// </summary>
        internal void DrawColoredFill(ElvaRo.RenderingDefinitions.RectangleRD rect, ElvaRo.RenderingDefinitions.PointFloat anchor, double objectAngle, Fill fill, bool bRectangle, bool enableStencil)
        {
            // A missing fill, or one with style None, draws nothing. In that case no draw data is
            // built and no stencil state is touched.
            if (fill == null || fill.m_enumStyle == RectFillStyle.None)
            {
                return;
            }

            float w = rect.Width;
            float h = rect.Height;
            ElvaRo.RenderingDefinitions.PointFloat anchorStencil = anchor;

            // With a stencil, the shape (a rectangle, or an ellipse or circle when bRectangle is
            // false) is drawn into the stencil buffer first. The fill drawn afterwards is then
            // clipped to that shape.
            if (enableStencil)
            {
                // The stencil shape's centre is moved by the rotated anchor offset so that it
                // matches the rotated object. The offset is truncated to whole pixels.
                ElvaRo.RenderingDefinitions.PointFloat ctrStencil =
                    new ElvaRo.RenderingDefinitions.PointFloat((rect.X + rect.Width / 2.0f), (rect.Y + rect.Height / 2.0f));

                //Anchor point considering state of the art angle.
                ElvaRo.RenderingDefinitions.PointFloat relPointStencil =
                    new ElvaRo.RenderingDefinitions.PointFloat((0.5f - anchor.X) * w, (anchor.Y - 0.5f) * h);

                ElvaRo.RenderingDefinitions.PointFloat relPointStencilRotated =
                    MathRoutines.Rotate(new ElvaRo.RenderingDefinitions.PointFloat(relPointStencil.X, relPointStencil.Y), MathRoutines.DegreesAsRadians(objectAngle));

                ctrStencil.X = ctrStencil.X + (int)relPointStencilRotated.X;
                ctrStencil.Y = ctrStencil.Y - (int)relPointStencilRotated.Y;
                ElvaRo.RenderingDefinitions.PointFloat anchorComponentStencil =
                    new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f);

                if (bRectangle)
                {
                    // An axis-aligned, centre-anchored rectangle can use the simpler rectangle
                    // overload. Every other case needs the centre, size and angle overload.
                    if ((objectAngle % 90 == 0) && anchor.X == 0.5 && anchor.Y == 0.5)
                    {
                        ElvaRo.RenderingDefinitions.RectangleRD rectStencil = rect;

                        m_rd.MakeRectangle(rectStencil, objectAngle, ColorRD.White, ColorRD.White, ref fill.m_brushGradient);
                    }
                    else
                    {

                        m_rd.MakeRectangle(anchorComponentStencil, ctrStencil, w, h, (float)objectAngle, ColorRD.White, ColorRD.White,
                            ref fill.m_brushGradient);
                    }
                }
                else
                {
                    // A non-rectangular stencil is a full circle sized to the smaller side, so it
                    // fits inside the rectangle.
                    float minDimension = w < h ? w : h;

                    if (fill.m_enumGradientFillType == GradientFill.RadialStretched)
                    {
                        // Scaling both axes by √2 makes the ellipse pass through the rectangle's
                        // corners, so the stretched radial shape covers it. For example, w = 100
                        // gives 142.
                        w = (float)(w * Math.Sqrt(2)) + 1;
                        h = (float)(h * Math.Sqrt(2)) + 1;
                        m_rd.MakeEllipseSectorDrawData(ctrStencil, 0, Math.PI * 2, MathRoutines.DegreesAsRadians(objectAngle),
                             w, h, fill.m_color, fill.m_colorGradient, minDimension, ref fill.m_brushGradient);
                    }
                    else
                    {
                        ElvaRo.RenderingDefinitions.PointFloat[] texCoords = null;
                        ElvaRo.RenderingDefinitions.RectangleRD texRect = new ElvaRo.RenderingDefinitions.RectangleRD(0, 0, 0, 0);


                        m_rd.MakeCircleSectorDrawData(ctrStencil, 0, Math.PI * 2, 0, 0, minDimension / 2.0f,
                                 fill.m_color, fill.m_colorGradient, minDimension / 2 + 1f, ref texCoords, ref texRect, ref fill.m_brushGradient);
                    }
                }
                // The stencil is cleared before the new shape is written, so a shape left from an
                // earlier fill cannot affect this clip.
                m_rd.ClearStencil(lmtfs, 0);
                m_rd.DrawDataAsStencil(fill.m_brushGradient);
            }
            // The stencil step may have enlarged w and h for RadialStretched.
            w = rect.Width;
            h = rect.Height;
            // The fill centre starts at the rectangle centre. Gradient types then shift it by the
            // anchor, just as the stencil was shifted.
            ElvaRo.RenderingDefinitions.PointFloat ctr =
                new ElvaRo.RenderingDefinitions.PointFloat(rect.X + rect.Width / 2.0f, rect.Y + rect.Height / 2.0f);
            float fillW = rect.Width;
            float fillH = rect.Height;

            switch (fill.m_enumGradientFillType)
            {
                case GradientFill.Solid:
                    break;
                case GradientFill.Linear:
                case GradientFill.Cylindrical:
                case GradientFill.RadialStretched:
                    {
                        ElvaRo.RenderingDefinitions.PointFloat ctrComponent =
                            new ElvaRo.RenderingDefinitions.PointFloat((0.5f - anchor.X) * w, (anchor.Y - 0.5f) * h);

                        ElvaRo.RenderingDefinitions.PointFloat ctrPointRotated =
                            MathRoutines.Rotate(new ElvaRo.RenderingDefinitions.PointFloat(ctrComponent.X, ctrComponent.Y), MathRoutines.DegreesAsRadians(objectAngle));

                        ctr.X = ctr.X + (int)ctrPointRotated.X;
                        ctr.Y = ctr.Y - (int)ctrPointRotated.Y;
                        // After the centre has been moved to the anchored position, the shape is
                        // built centre-anchored. Keeping the original anchor would apply the
                        // offset twice.
                        anchor.X = 0.5f;
                        anchor.Y = 0.5f;
                        double angConvUsed = fill.m_dGradientDirection % 360;
                        double gradWithAngle = (objectAngle % 360 + angConvUsed) % 360;
                        if (fill.m_enumGradientFillType == GradientFill.Cylindrical || fill.m_enumGradientFillType == GradientFill.Linear)
                        { // Cylindrical support for vertical. 
                            // A square non-rectangular shape skips the enlargement and keeps the
                            // rectangle size, so fillW and fillH stay at rect.Width and
                            // rect.Height.
                            if (bRectangle == true || (rect.Width != rect.Height))
                            {

                                float width = rect.Width;
                                float height = rect.Height;
                                angConvUsed = fill.m_dGradientDirection % 360;
                                gradWithAngle = (objectAngle % 360 + angConvUsed) % 360;
                                w = rect.Width;
                                h = rect.Height;

                                // The % operator keeps the sign in C#, so a negative direction is
                                // brought into 0–360. For example, −30 becomes 330.
                                if (angConvUsed < 0)
                                {
                                    angConvUsed = angConvUsed + 360;
                                }

                                // The angle is folded into 0–90, and width and height are swapped
                                // for quadrants rotated a quarter turn. This lets one sin/cos
                                // formula give the bounding box. For example, 120 becomes 30 with
                                // the sides swapped.
                                if (angConvUsed > 90 && angConvUsed <= 180)
                                {
                                    float h2 = height;
                                    height = width;
                                    width = h2;
                                    angConvUsed = angConvUsed - 90;
                                }
                                else if (angConvUsed > 180 && angConvUsed <= 270)
                                {
                                    angConvUsed = angConvUsed - 180;
                                }
                                else if (angConvUsed > 270 && angConvUsed <= 360)
                                {
                                    float h2 = height;
                                    height = width;
                                    width = h2;
                                    angConvUsed = angConvUsed - 270;
                                }

                                angConvUsed = MathRoutines.DegreesAsRadians(angConvUsed);
                                double sin = Math.Sin(angConvUsed);
                                double cos = Math.Cos(angConvUsed);
                                // This is the bounding box of the rectangle rotated by the folded
                                // angle, so the gradient quad covers it completely. For example, w
                                // = 100, h = 50 at 30° gives fillW = ceil(86.6 + 25) = 112 and
                                // fillH = ceil(50 + 43.3) = 94.
                                fillW = (int)Math.Ceiling(width * cos + height * sin);
                                fillH = (int)Math.Ceiling(width * sin + height * cos);

                            }
                        }
                        if (fill.m_enumGradientFillType == GradientFill.Cylindrical)
                        {
                            // The cylinder gets the gradient colour at both edges and the main
                            // colour in the middle.
                            m_rd.MakeCylinder(new ElvaRo.RenderingDefinitions.PointFloat(anchor.X, anchor.Y), ctr, fillW, fillH,
                               (float)gradWithAngle, fill.m_colorGradient, fill.m_color, fill.m_colorGradient, ref fill.m_brush);
                        }
                        else if (fill.m_enumGradientFillType == GradientFill.Linear)
                        {
                            m_rd.MakeRectangle(new ElvaRo.RenderingDefinitions.PointFloat(anchor.X, anchor.Y), ctr, fillW, fillH, (float)gradWithAngle, fill.m_color, fill.m_colorGradient, ref fill.m_brush);
                        }
                        else
                        {
                            float minRectDimension = w < h ? w : h;

                            // For a rectangle, the radial fill uses the diagonal plus 2 px so that
                            // the circle reaches every corner. For example, w = 30, h = 40 gives
                            // 50 + 2 = 52.
                            if (bRectangle)
                            { // ... pie. calculate diagonal lenght for rectangle
                                minRectDimension = (int)Math.Sqrt(w * w + h * h) // take the diagonal lenght 
                                    + 2;                                         // fill "1"px bigger area than rectangle diagonal
                            }

                            if (fill.m_enumGradientFillType == GradientFill.RadialStretched)
                            {
                                w = (int)(w * Math.Sqrt(2)) + 1;
                                h = (int)(h * Math.Sqrt(2)) + 1;
                                m_rd.MakeEllipseSectorDrawData(ctr, 0, Math.PI * 2, MathRoutines.DegreesAsRadians(objectAngle),
                                     w, h, fill.m_color, fill.m_colorGradient, minRectDimension, ref fill.m_brush);
                            }
                            else
                            {
                                ElvaRo.RenderingDefinitions.PointFloat[] texCoords = null;
                                ElvaRo.RenderingDefinitions.RectangleRD texRect = new ElvaRo.RenderingDefinitions.RectangleRD(0, 0, 0, 0);


                                // The radius is half the chosen dimension. The extra pixel in the
                                // outer value extends the gradient slightly past the edge.
                                m_rd.MakeCircleSectorDrawData(ctr, 0, Math.PI * 2, 0, 0, minRectDimension / 2,
                                         fill.m_color, fill.m_colorGradient, (minRectDimension / 2) + 1, ref texCoords, ref texRect,
                                        ref fill.m_brush);
                            }
                        }
                        break;
                    }
            }
            // A fill without a gradient is a solid rectangle in the main colour, using the same
            // overload choice as the stencil.
            if (fill.m_enumGradientFillType == GradientFill.Solid)
            {
                if (objectAngle % 90 == 0 && anchor.X == 0.5 && anchor.Y == 0.5)
                {
                    m_rd.MakeRectangle(rect, objectAngle, fill.m_color, fill.m_color, ref fill.m_brush);
                }
                else
                {
                    m_rd.MakeRectangle(new ElvaRo.RenderingDefinitions.PointFloat(anchor.X, anchor.Y), ctr, w, h, (float)objectAngle, fill.m_color, fill.m_color,
                       ref fill.m_brush);
                }
            }
            // Draw data may stay null if no branch built it, so drawing is skipped in that case.
            if (fill.m_brush != null)
            {
                m_rd.DrawWithDrawData(fill.m_brush);
            }

            // The stencil is disabled after drawing so that later primitives are not clipped to
            // this fill's shape.
            if (enableStencil)
            {
                m_rd.DisableStencil();
            }
        }

        /// <summary>
        /// Draws the fill.
        /// </summary>
        internal void DrawColoredFill(ElvaRo.RenderingDefinitions.RectangleRD rect, double objectAngle, Fill fill, bool bRectangle, bool enableStencil)
        {
            if (fill == null || fill.m_enumStyle == RectFillStyle.None)
            {
                return;
            }

            float w = rect.Width;
            float h = rect.Height;

            if (enableStencil)
            {
                ElvaRo.RenderingDefinitions.PointFloat ctrStencil =
                    new ElvaRo.RenderingDefinitions.PointFloat((rect.X + rect.Width / 2.0f), (rect.Y + rect.Height / 2.0f));

                ElvaRo.RenderingDefinitions.PointFloat anchorStencil =
                    new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f);

                if (bRectangle)
                {
                    // With no anchor, only the angle decides whether the simple axis-aligned
                    // rectangle overload can be used.
                    if ((objectAngle % 90 == 0))
                    {
                        ElvaRo.RenderingDefinitions.RectangleRD rectStencil = rect;

                        m_rd.MakeRectangle(rectStencil, objectAngle, ColorRD.White, ColorRD.White, ref fill.m_brushGradient);
                    }
                    else
                    {

                        m_rd.MakeRectangle(anchorStencil, ctrStencil, w, h, (float)objectAngle, ColorRD.White, ColorRD.White,
                            ref fill.m_brushGradient);
                    }
                }
                else
                {
                    float minDimension = w < h ? w : h;

                    if (fill.m_enumGradientFillType == GradientFill.RadialStretched)
                    {
                        w = (float)(w * Math.Sqrt(2)) + 1;
                        h = (float)(h * Math.Sqrt(2)) + 1;
                        m_rd.MakeEllipseSectorDrawData(ctrStencil, 0, Math.PI * 2, MathRoutines.DegreesAsRadians(objectAngle),
                             w, h, fill.m_color, fill.m_colorGradient, minDimension, ref fill.m_brushGradient);
                    }
                    else
                    {
                        ElvaRo.RenderingDefinitions.PointFloat[] texCoords = null;
                        ElvaRo.RenderingDefinitions.RectangleRD texRect = new ElvaRo.RenderingDefinitions.RectangleRD(0, 0, 0, 0);


                        m_rd.MakeCircleSectorDrawData(ctrStencil, 0, Math.PI * 2, 0, 0, minDimension / 2.0f,
                                 fill.m_color, fill.m_colorGradient, minDimension / 2 + 1f, ref texCoords, ref texRect, ref fill.m_brushGradient);
                    }
                }
                m_rd.ClearStencil(lmtfs, 0);
                m_rd.DrawDataAsStencil(fill.m_brushGradient);
            }

            ElvaRo.RenderingDefinitions.PointFloat ctr =
                    new ElvaRo.RenderingDefinitions.PointFloat(rect.X + rect.Width / 2.0f, rect.Y + rect.Height / 2.0f);

            // w and h are reset because the RadialStretched stencil branch may have enlarged them
            // by √2.
            w = rect.Width;
            h = rect.Height;

            float width2 = rect.Width;
            float height2 = rect.Height;
            // Despite their names, scaledH starts as the width and scaledW as the height. They are
            // used as the width and height arguments below, and imgCtr is built from them.
            float scaledH = width2;
            float scaledW = height2;
            ElvaRo.RenderingDefinitions.PointFloat imgCtr =
                new ElvaRo.RenderingDefinitions.PointFloat(rect.X + scaledH / 2.0f, rect.Y + scaledW / 2.0f);

            // The direction is taken modulo 360 before adding the object angle, so their sum is
            // reduced again. For example, an object at 350° with a 20° direction gives 10°.
            double gradientAngle = fill.m_dGradientDirection % 360;
            double gradWithAngle = (objectAngle % 360 + gradientAngle) % 360;

            // The same folding and bounding-box rule as the anchored overload applies. For
            // example, 100 × 50 at 30° gives 112 × 94.
            if (bRectangle == true || (rect.Width != rect.Height))
            {
                if (gradientAngle < 0)
                {
                    gradientAngle = gradientAngle + 360;
                }

                if (gradientAngle > 90 && gradientAngle <= 180)
                {
                    float h2 = height2;
                    height2 = width2;
                    width2 = h2;
                    gradientAngle = gradientAngle - 90;
                }
                else if (gradientAngle > 180 && gradientAngle <= 270)
                {
                    gradientAngle = gradientAngle - 180;
                }
                else if (gradientAngle > 270 && gradientAngle <= 360)
                {
                    float h2 = height2;
                    height2 = width2;
                    width2 = h2;
                    gradientAngle = gradientAngle - 270;
                }

                gradientAngle = MathRoutines.DegreesAsRadians(gradientAngle);
                double sin = Math.Sin(gradientAngle);
                double cos = Math.Cos(gradientAngle);
                scaledH = (int)Math.Ceiling(width2 * cos + height2 * sin);
                scaledW = (int)Math.Ceiling(width2 * sin + height2 * cos);
            }
            else
            { // rectangle is a circle
                // For a circle, the bounding box does not change with angle, so only the unit
                // conversion is done.
                gradientAngle = MathRoutines.DegreesAsRadians(gradientAngle);
            }

            switch (fill.m_enumGradientFillType)
            {
                case GradientFill.Solid:
                    break;
                case GradientFill.Linear:
                case GradientFill.Cylindrical:
                case GradientFill.RadialStretched:
                    {
                        ElvaRo.RenderingDefinitions.PointFloat anchorComponent = new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f);
                        if (fill.m_enumGradientFillType == GradientFill.Cylindrical)
                        {
                            // The cylinder and linear fills are centred on imgCtr, the rectangle's
                            // own centre, with the enlarged bounding size.
                            m_rd.MakeCylinder(anchorComponent, imgCtr, scaledH, scaledW, (float)gradWithAngle, fill.m_colorGradient, fill.m_color, fill.m_colorGradient, ref fill.m_brush);
                        }
                        else if (fill.m_enumGradientFillType == GradientFill.Linear)
                        {
                            m_rd.MakeRectangle(anchorComponent, imgCtr, scaledH, scaledW, (float)gradWithAngle, fill.m_color, fill.m_colorGradient, ref fill.m_brush);
                        }
                        else
                        {
                            // The radial types use the original size, or the diagonal plus 2 for
                            // rectangles, just as in the anchored overload.
                            float minRectDimension = w < h ? w : h;

                            if (bRectangle)
                            { // ... pie. calculate diagonal lenght for rectangle
                                minRectDimension = (int)Math.Sqrt(w * w + h * h) // take the diagonal lenght 
                                    + 2;                                         // fill "1"px bigger area than rectangle diagonal
                            }

                            if (fill.m_enumGradientFillType == GradientFill.RadialStretched)
                            {
                                w = (int)(w * Math.Sqrt(2)) + 1;
                                h = (int)(h * Math.Sqrt(2)) + 1;
                                m_rd.MakeEllipseSectorDrawData(ctr, 0, Math.PI * 2, MathRoutines.DegreesAsRadians(objectAngle),
                                     w, h, fill.m_color, fill.m_colorGradient, minRectDimension, ref fill.m_brush);
                            }
                            else
                            {
                                ElvaRo.RenderingDefinitions.PointFloat[] texCoords = null;
                                ElvaRo.RenderingDefinitions.RectangleRD texRect = new ElvaRo.RenderingDefinitions.RectangleRD(0, 0, 0, 0);


                                m_rd.MakeCircleSectorDrawData(ctr, 0, Math.PI * 2, 0, 0, minRectDimension / 2,
                                         fill.m_color, fill.m_colorGradient, (minRectDimension / 2) + 1, ref texCoords, ref texRect,
                                        ref fill.m_brush);
                            }
                        }
                        break;
                    }
            }
            if (fill.m_enumGradientFillType == GradientFill.Solid)
            {
                if (objectAngle % 90 == 0)
                {
                    m_rd.MakeRectangle(rect, objectAngle, fill.m_color, fill.m_color, ref fill.m_brush);
                }
                else
                {
                    ElvaRo.RenderingDefinitions.PointFloat anchorComponent = new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f);
                    m_rd.MakeRectangle(anchorComponent, ctr, w, h, (float)objectAngle, fill.m_color, fill.m_color, ref fill.m_brush);
                }
            }
            if (fill.m_brush != null)
            {
                m_rd.DrawWithDrawData(fill.m_brush);
            }
            if (enableStencil)
            {
                m_rd.DisableStencil();
            }
        }

        // m_formPadding: the core rectangle holds the left, top, right and bottom margins as X/Y/Width/Height, and
        // RestoreRenderingProperties reads them back so.
        internal RectangleRD m_formPadding;

        /// <summary>
        /// Stores the current margins as a rectangle so RestoreRenderingProperties can put them
        /// back after printing changes the layout.
        /// </summary>
        private void SaveRenderingProperties()
        {
            m_formPadding.X = m_viewXY.m_iMarginLeft;
            m_formPadding.Y = m_viewXY.m_iMarginTop;
            m_formPadding.Width = m_viewXY.m_iMarginRight;
            m_formPadding.Height = m_viewXY.m_iMarginBottom;
        }

        /// <summary>
        /// Printing uses the vector print rectangle as the client size. The resize target is set to
        /// the same values so that SizeChangedInt lays out for the print area.
        /// </summary>
        private void SetPrintRenderingProperties()
        {
            lmtct = (int)m_rectForVectorPrint.Width;
            lmtcs = (int)m_rectForVectorPrint.Height;
            lmtcu = lmtct;
            lmtcv = lmtcs;
            SizeChangedInt();
        }

        internal void UpdateDPI()
        {
            // Awareness must be set before reading the system DPI, because the factors depend on
            // it.
            DpiHelper.DpiAware = lmtfw;
            DpiHelper.UpdateDpiFromSystem();

            m_fDPIXCoeff = DpiHelper.DpiXFactor;
            m_fDPIYCoeff = DpiHelper.DpiYFactor;
            // With no rendering device yet, the factors cannot be pushed. The flag records that
            // the device must be told once it exists.
            if (m_rd != null)
            {
                m_rd.SetDpiFactor(m_fDPIXCoeff, m_fDPIYCoeff, lmtfw);
            }
            else
            {
                lmtfx = true;
            }
        }

        private static readonly string m_strLimitedFrameRate =
            "Framerate is seriously limited due to lack of development license. To run with full performance, run it outside Visual Studio and without debugger.";

        internal int m_iLastTickCountForEvalLicense;
        internal int m_iLastRemainingUsageDaysForEvalLicense;

        // GetLicenseStatus, under the name ChartExceptions.GatherChartInfo reads (chart.LicenseStatus): 0 without a licence object.
        internal int LicenseStatus { get { return lmthp == null ? 0 : lmthp.Status; } }

        // CheckRectangleAgainstLegendBoxClientArea, under the name and static form HighLowSeriesBase calls
        // (LightningChart.IsSeriesLegendVisible); CalculateLegendBoxClientAreaRectangle is ibiqr here (static).
        internal static bool IsSeriesLegendVisible(LegendBoxBase legendBoxBase, ref RectangleRD rectangle, bool relativeToLegendBoxStart = false)
        {
            RectangleRD legendBoxClientRectangle = ibiqr(legendBoxBase, relativeToLegendBoxStart);
            if (rectangle.X < legendBoxClientRectangle.X)
            {
                if (rectangle.X + rectangle.Width - 1f <= legendBoxClientRectangle.X)
                    return false;
                rectangle.Width -= legendBoxClientRectangle.X - rectangle.X;
                rectangle.X = legendBoxClientRectangle.X;
            }
            if (rectangle.X + rectangle.Width - 1f > legendBoxClientRectangle.X + legendBoxClientRectangle.Width - 1f)
            {
                if (rectangle.X >= legendBoxClientRectangle.X + legendBoxClientRectangle.Width - 1f)
                    return false;
                rectangle.Width = legendBoxClientRectangle.X + legendBoxClientRectangle.Width - rectangle.X;
            }
            if (rectangle.Y < legendBoxClientRectangle.Y)
            {
                if (rectangle.Y + rectangle.Height - 1f <= legendBoxClientRectangle.Y)
                    return false;
                rectangle.Height -= legendBoxClientRectangle.Y - rectangle.Y;
                rectangle.Y = legendBoxClientRectangle.Y;
            }
            if (rectangle.Y + rectangle.Height - 1f > legendBoxClientRectangle.Y + legendBoxClientRectangle.Height - 1f)
            {
                if (rectangle.Y >= legendBoxClientRectangle.Y + legendBoxClientRectangle.Height - 1f)
                    return false;
                rectangle.Height = legendBoxClientRectangle.Y + legendBoxClientRectangle.Height - rectangle.Y;
            }
            if (rectangle.Height > 0f && rectangle.Width > 0f)
                return true;
            else
                return false;
        }

        // RenderingEngineChanged (its delegate is declared in LightningChart.NestedTypes:225).
        public event RenderingEngineChangedHandler RenderingEngineChanged;

        // RecreateRenderDevice (called by the constructor, LanneRen.RenderFrame:170 "rebuilds the engine", LanneRen.RenderFrame:748 `if (m_rd == null)`, LanneRen.BarGroups:1046
        // InitializeRenderingDevice) creates the chart's engine: RecreateRenderDevice + GetDeviceCandidates on the core engine API. After the
        // per-device loop the device state becomes available with an engine and the recreate-pending flag stays set only without one. Names:
        // m_deviceTypeCurrent = m_rendererDeviceType, m_listEngineInitResults = lmtho, GenEngineInitSettings = CreateEngineInitSettings, UpdateEngineDelegates = CreateMeasureDelegates,
        // m_iEngineInitFailCount = lmtbm, HandleChartMessage = ReportChartMessage, m_deviceState/DeviceState.DeviceAvailable = lmtfr/dgjsz.phltk,
        // m_bDeviceCreatePending = lmtfq; the maximum anti-alias level is not cached (GetRenderDeviceInfo asks the engine).
        // DrawPolygonSeries (RenderPage calls it at two statements). Names: PolygonSeries' page lists and page-1 data pair alphabetically
        // (m_ddFillStencil0/1 = naujr/naujs "triangles", m_ddBorder0/1 = naujt/nauju "border", m_ddBorder0FillWidth1/m_ddBorder1FillWidth1 =
        // naujv/naujw, m_rectFill0/1 = naujx/naujy), m_iActualPointCount = natwq, m_bDataVisible = naujz, m_pnCenterOfGravity = nauka,
        // m_colorSimpleHighlight = naudu, RebuildDrawData = oswrq (same six parameters), GetActivePageIndex = oswsa, OwnerAndChartValidAndAxesNotNull
        // = opjyo (LanneRen.LineSeriesLists's same statement); m_fillBlinkOnPolygon / m_colorBlinkOnSeriesXY / m_iActiveEffectCount = lmtco / lmtcd / lmtcq;
        // DrawRectFill = ibivn; CalculateDraggedTitleLocation = LanneRen.AxisTitlesAndTicks GetDataPositionedTitleLocation (same steps);
        // CalcCenterPointOfBatchTextDrawItem = ibimb; AutoLabelLocator AddItem(new AutoLabelItem(t)) / RemoveTitle = AddSeriesTitle(new
        // SeriesTitleLocation(t)) / HandleBorderedFilledTitleRemove (same body); title m_rectTextMeasured = m_rectText; the rest as
        // DrawLineCollections below.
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
                if (polygonSeries.natwq == 0)
                    continue;
                if (polygonSeries.m_iAssignXAxisIndex < 0 || polygonSeries.m_iAssignYAxisIndex < 0)
                    continue;

                // ensure polygon series has proper axis references
                if (!polygonSeries.opjyo(m_viewXY))
                    polygonSeries.ChangeParentChartNode(m_viewXY);

                if (!m_viewXY.ContainsXAxisIndex(polygonSeries))
                    throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "Invalid x-axis or index for polygon in when trying to draw.", false);
                if (!m_viewXY.ContainsYAxisIndex(polygonSeries))
                    throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "Invalid y-axis or index for polygon in when trying to draw.", false);

                if (polygonSeries.m_axisX != null && polygonSeries.m_axisY != null)
                {
                    if (filter == SeriesDrawingOrderFilter.Default && polygonSeries.m_bBehind == false)
                        continue;
                    else if (filter != SeriesDrawingOrderFilter.Default && polygonSeries.m_bBehind != false)
                        continue;
                    if (!polygonSeries.m_bVisible)
                    {
                        m_viewXY.m_autoLabelLocator.HandleBorderedFilledTitleRemove(polygonSeries.m_title);
                        continue;
                    }

                    bool bCustomOrDefault = false;
                    polygonSeries.opjyy(ref bCustomOrDefault);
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
                    if (polygonSeries.IsHighlighted() && lmtco != null)
                    {
                        if (polygonSeries.m_mouseHighlight == Highlight.Blink)
                        {
                            polygonSeries.natjj = true;
                            lmtco.m_color = lmtcd;
                            lmtcq++;
                            bPolygonBlinked = true;
                        }
                        else
                        {
                            polygonSeries.natjj = true;
                            lmtco.m_color = polygonSeries.naudu;
                        }
                    }
                    else
                        polygonSeries.natjj = false;

                    // Rebuild data buffers if necessary
                    bool bRebuild = bPolygonBlinked || polygonSeries.m_bFireUserInteractiveEvent || axisX.m_enumScrollMode != XAxisScrollMode.None
                        || (sweepPageIndex == 0 && polygonSeries.naujr.Count < 1)
                        || (sweepPageIndex == 1 && polygonSeries.naujs == null);

                    if (!bRebuild && hasOverlappingScaleBreak && sweepPageIndex == 0 && 0 <= axisX.navbn)
                        //When VisibleRange0 is used and there is overlapping Scalebreak all renderings are split in two parts and
                        //must be rebuild on both passes. Otherwise DrawData may overlap causing rendering error on some graphic cards in 3D mode
                        bRebuild = true;

                    if (bRebuild)
                        polygonSeries.oswrq(fTopY, fSegmentHeightY, xMinimum, xMaximum, sweepPageIndex, clipRect);

                    if (polygonSeries.naujz)
                    {
                        int index = polygonSeries.oswsa();

                        m_rd.ClearStencil(lmtfs, 0);
                        bool bThisSeriesIsHighlighted = polygonSeries.IsHighlighted();
                        DrawData dd = null;
                        if (polygonSeries.m_aClipAreas != null)
                        {
                            dd = GetClipAreaForSeriesCache(polygonSeries, xMinimum, xMaximum, fTopY, fSegmentHeightY);
                        }
                        else
                            polygonSeries.naukf = null;

                        {
                            if (sweepPageIndex == 0)
                            {
                                if (0 <= index)
                                {
                                    if (polygonSeries.naujr != null && polygonSeries.naujr.Count > 0 && polygonSeries.naujr[index].paodn.Count > 0)
                                        m_rd.DrawDataAsStencil(polygonSeries.naujr[index].paodn[0]);
                                    if (polygonSeries.naujv != null && polygonSeries.naujv.Count > 0 && polygonSeries.naujv[index].paodn.Count > 0)
                                        m_rd.DrawDataAsStencil(polygonSeries.naujv[index].paodn[0]);

                                    if (dd != null)
                                        m_rd.ClearDataFromStencil(dd);
                                    

                                    ibivn(polygonSeries.naujx[index], polygonSeries.m_fill, false, clipRect);
                                    // Blink on?
                                    if (bThisSeriesIsHighlighted == true)
                                        ibivn(polygonSeries.naujx[index], lmtco, false, clipRect);
                                }
                            }
                            else
                                if (polygonSeries.naujs != null)
                            {
                                m_rd.DrawDataAsStencil(polygonSeries.naujs);
                                m_rd.DrawDataAsStencil(polygonSeries.naujw);

                                // Cut holes in stencil on areas defined by clip areas
                                if (dd != null)
                                    m_rd.ClearDataFromStencil(dd);

                                ibivn(polygonSeries.naujy, polygonSeries.m_fill, false, clipRect);
                                // Blink on?
                                if (bThisSeriesIsHighlighted)
                                    ibivn(polygonSeries.naujy, lmtco, false, clipRect);
                            }
                        }
                        DrawData.DisposeAndNull(ref dd);

                        polygonSeries.natjj = bThisSeriesIsHighlighted;
                        {
                            DrawData dataBorder = null;
                            if (sweepPageIndex == 0)
                            {
                                if (polygonSeries.naujt != null && polygonSeries.naujt.Count > 0 && polygonSeries.naujt[index].paodn.Count > 0)
                                    dataBorder = polygonSeries.naujt[index].paodn[0];
                            }
                            else
                                if (sweepPageIndex == 1 && polygonSeries.nauju != null)
                                dataBorder = polygonSeries.nauju;

                            if (dataBorder != null)
                            {
                                m_rd.EnableAntiAlias(polygonSeries.m_lineStyle.m_enumAntiAliasing != LineAntialias.None);
                                m_rd.DrawWithDrawData(dataBorder);
                            }
                            m_rd.DisableStencil();
                        }

                        {
                            if (polygonSeries.naujz && polygonSeries.m_title.m_bVisible)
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

                                if (polyTitle.m_rectText == RectangleRD.Empty)
                                    polyTitle.m_rectText = lmtgt(polyTitle.m_strTitleText, font);

                                float fX = 0, fY = 0;
                                RectangleRD rectFill = polygonSeries.naujx[index];

                                if (sweepPageIndex == 1)
                                    rectFill = polygonSeries.naujy;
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
                                    fX = polygonSeries.nauka.X;
                                    alignHorNew = Alignment.Center;
                                }

                                if (polygonSeries.m_title.m_enumVertAlign == PolygonTitleAlignmentVertical.Top)
                                {
                                    fY = rectFill.Top;
                                    if (bInsetForBorderWidth)
                                        fY += fInsetWidth;

                                    if (polygonSeries.m_bLimitYToStackSegment && fY < fTopY) //Check that title isn't drawn outside of the stack segment 
                                        fY = fTopY + polyTitle.m_rectText.Height / 2f;

                                    alignVertNew = Alignment.Far;
                                }
                                else if (polygonSeries.m_title.m_enumVertAlign == PolygonTitleAlignmentVertical.Bottom)
                                {
                                    fY = rectFill.Top + rectFill.Height;
                                    if (bInsetForBorderWidth)
                                        fY -= fInsetWidth;

                                    if (polygonSeries.m_bLimitYToStackSegment && fTopY + fSegmentHeightY < fY) //Check that title isn't drawn outside of the stack segment 
                                        fY = fTopY + fSegmentHeightY - polyTitle.m_rectText.Height / 2f;

                                    alignVertNew = Alignment.Near;
                                }
                                else if (polygonSeries.m_title.m_enumVertAlign == PolygonTitleAlignmentVertical.Center)
                                {
                                    fY = rectFill.Top + rectFill.Height / 2;
                                    if (polygonSeries.m_bLimitYToStackSegment)
                                    {
                                        //Check that title isn't drawn outside of the stack segment
                                        float s = polyTitle.m_rectText.Height / 2f;
                                        if (fY < fTopY + s)
                                            fY = fTopY + s;
                                        else if (fTopY + fSegmentHeightY - s < fY)
                                            fY = fTopY + fSegmentHeightY - s;
                                    }
                                    alignVertNew = Alignment.Center;
                                }
                                else if (polygonSeries.m_title.m_enumVertAlign == PolygonTitleAlignmentVertical.CenterOfGravity)
                                {
                                    fY = polygonSeries.nauka.Y;
                                    alignVertNew = Alignment.Center;
                                }

                                fX += polyTitle.m_offset.m_iX;
                                fY += polyTitle.m_offset.m_iY;

                                ElvaRo.RenderingDefinitions.PointFloat pnTitleCenter = new ElvaRo.RenderingDefinitions.PointFloat(fX, fY);

                                if (polyTitle.m_bDraggedByUser)
                                {
                                    pnTitleCenter = GetDataPositionedTitleLocation(polyTitle,
                                            ref alignVertNew, ref alignHorNew).ToRenderPoint();
                                }

                                #endregion Get pointscreen coordinates and assign values to variables

                                BatchTextDrawItem bti_Temp = new BatchTextDrawItem(
                         polygonSeries,
                         polyTitle,
                         polyTitle.m_strTitleText,
                         pnTitleCenter,
                         font,
                         polyTitle.m_color,
                         (ElvaRo.RenderingDefinitions.Alignment)alignHorNew,
                         (ElvaRo.RenderingDefinitions.Alignment)alignVertNew,
                         polyTitle.m_dAngle,
                         ref polyTitle.m_rectText
                         );

                                ElvaRo.RenderingDefinitions.PointFloat pnTitleCenter2 = ibimb(bti_Temp, lmtgt);

                                RectangleRD rectTitle = new RectangleRD(
                         pnTitleCenter2.X - polyTitle.m_rectText.Width / 2, pnTitleCenter2.Y - polyTitle.m_rectText.Height / 2,
                         polyTitle.m_rectText.Width, polyTitle.m_rectText.Height);

                                polyTitle.m_rectDraw = new RectangleRD((float)(int)rectTitle.Left, (float)(int)rectTitle.Top,
                                    (float)(int)rectTitle.Width, (float)(int)rectTitle.Height);
                                polyTitle.m_rectDrawDX = polyTitle.m_rectDraw;
                                polyTitle.UpdateDrawRectWPF();
                                if (bTitleAddedToAL0 && (polyTitle.m_bDraggedByUser == false))
                                    m_viewXY.m_autoLabelLocator.AddSeriesTitle(new SeriesTitleLocation(bti_Temp));
                                else	// Not drawn using the autoplacement, renders always near design time position:
                                {
                                    m_viewXY.m_listPolygonSeriesTitles.Add(bti_Temp);
                                }
                            }
                            else
                                m_viewXY.m_autoLabelLocator.HandleBorderedFilledTitleRemove(polygonSeries.m_title);
                        }
                    }
                    else
                        m_viewXY.m_autoLabelLocator.HandleBorderedFilledTitleRemove(polygonSeries.m_title);
                }
            }
            m_rd.EnableAntiAlias(bAntialiasEnabled);
        }

        // DrawLineCollections (RenderPage calls it at two statements), seven parameters. LineCollection's fields, in the same order and types:
        // m_ddLines0 / m_ddLines1 = muafu / m_bsMarkerData (the same dispose and hit-test statements), m_bDrawDataDirty0/1 = muaga/muagb,
        // RebuildDrawData = mtyqa, FreeDrawData(int) = mtuov, PagedDrawData = gtayy (Contains = jdtso, ListDrawData = paodn), SetSubNodeOwners =
        // ChangeParentChartNode, CheckAndUpdateSeriesX/YAxis = ContainsX/YAxisIndex, RaiseBeforeSeriesRenderingEvent = opjyy, m_bIsDrawnHighlighted =
        // natjj, m_iActiveEffectCount = lmtcq (the blink count), AxisX m_iVisibleRangeIndex0 / m_activeAxisRange = navbn / navbu, m_colorStencilClear
        // / m_ddFillChartStencil = lmtfs / lmtke, MakeClipAreasDrawData = GetClipAreaForSeriesCache (LanneRen.XGridsAndMargins), m_aCombinedClipAreas = naukf.
        private void DrawLineCollections(AxisX axisX,
                    double xMinimum, double xMaximum, int sweepPageIndex, ElvaRo.RenderingDefinitions.RectangleRD clipRect,
                    bool behind, bool hasOverlappingScaleBreak)
        {
            var listCount = m_viewXY.m_listLineCollections != null ? m_viewXY.m_listLineCollections.Count : 0;
            if (listCount < 1)
            {
                return;
            }
            bool skipThisAxisX = false;
            RectangleRD origClipRect = new RectangleRD(clipRect.X, clipRect.Y, clipRect.Width, clipRect.Height);

            YAxesLayout yAxesLayout = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null)
            {
                yAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
            }

            for (int j = 0; j < listCount; ++j)
            {
                var lineCollections = m_viewXY.m_listLineCollections[j];
                if (lineCollections == null || lineCollections.m_bBehind != behind)
                {
                    continue;
                }
                if (!lineCollections.m_bVisible)
                {
                    continue;
                }
                lineCollections.ChangeParentChartNode(m_viewXY);

                // A negative axis index marks a collection that is not assigned to an axis. It is
                // skipped silently, whereas an index that fails the check below throws.
                if ((lineCollections.m_iAssignXAxisIndex < 0) || (lineCollections.m_iAssignYAxisIndex < 0))
                {
                    continue;
                }

                if (!m_viewXY.ContainsXAxisIndex(lineCollections))
                {
                    throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "Invalid x-axis or index for LineCollection in when trying to draw.");
                }

                if (!m_viewXY.ContainsYAxisIndex(lineCollections))
                {
                    throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "Invalid y-axis or index for LineCollection in when trying to draw.");
                }

                if (lineCollections.m_axisX == null || lineCollections.m_axisY == null)
                {
                    lineCollections.ChangeParentChartNode(m_viewXY);
                }

                if (lineCollections.m_axisX != axisX) // draw only those lineCollections that are already assigned with current axisX
                {
                    continue;
                }

                // Once a handler has set skipThisAxisX, every later collection on this axis is
                // skipped as well, not only the one that raised the event.
                if (skipThisAxisX)
                {
                    continue;
                }

                AxisY axisY = lineCollections.m_axisY;
                if (axisY == null)
                {
                    continue;
                }
                lineCollections.opjyy(ref skipThisAxisX);
                // The before-rendering event may change the clip, so every collection starts again
                // from the saved original rectangle. Without this, one collection's segment clip
                // would carry over to the next one.
                clipRect = origClipRect; //It is necessary here because before event getting changed this clip can too

                float segmentTop, segmentHeight;
                axisY.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
                if (lineCollections.m_bLimitYToStackSegment)
                {
                    if ((yAxesLayout == YAxesLayout.Stacked) || (yAxesLayout == YAxesLayout.Segmented))
                    {
                        // The segment band is intersected with the original clip so the result
                        // never reaches outside the area the caller allowed. This narrowing
                        // applies only to stacked and segmented layouts. In a layered layout every
                        // axis shares the full height.
                        clipRect = new RectangleRD(origClipRect.Left, segmentTop, origClipRect.Width, segmentHeight);
                        clipRect.Intersect(origClipRect);
                    }
                }
                m_rd.SetClipRect(clipRect);

                if (lineCollections.IsHighlighted())
                {
                    if (lineCollections.m_mouseHighlight == Highlight.Blink)
                    {
                        // Blinking highlight frees the draw data so it is rebuilt on every frame.
                        // The active effect count keeps frames coming while the effect runs.
                        lineCollections.mtuov(sweepPageIndex);
                        ++lmtcq;
                    }
                    lineCollections.natjj = true;
                }
                else
                {
                    lineCollections.natjj = false;
                }

                bool rebuildDD = false;
                if (hasOverlappingScaleBreak && sweepPageIndex == 0 &&
                    0 <= axisX.navbn) // use DD0 if there is new DD0 coming or we should draw from the scaleBreak
                {
                    rebuildDD = true;
                }

                // produce new DrawData if necessary
                if (sweepPageIndex == 0 && lineCollections.muaga || rebuildDD)
                {
                    lineCollections.mtyqa(xMinimum, xMaximum, sweepPageIndex);
                }
                else if (sweepPageIndex == 1 && lineCollections.muagb)
                {
                    lineCollections.mtyqa(xMinimum, xMaximum, sweepPageIndex);
                }

                if (lineCollections.m_stat.StatDataValid)
                {
                    // The visible-range statistics are used only when valid. A collection is
                    // skipped when it lies fully left or right of the X range, or, when limited to
                    // its segment, fully above or below the Y axis range.
                    if (lineCollections.m_stat.VisibleXMax < xMinimum
                    || lineCollections.m_stat.VisibleXMin > xMaximum
                    || (lineCollections.m_bLimitYToStackSegment &&
                        (lineCollections.m_stat.VisibleYMax < axisY.m_dMinimum
                        || lineCollections.m_stat.VisibleYMin > axisY.m_dMaximum)))
                    {
                        continue;
                    }
                }

                ElvaRo.RenderingEngine.DrawData ddList = null;
                if (sweepPageIndex == 0)
                {
                    if (lineCollections.muafu != null)
                    {
                        // With overlapping scale breaks, only the page that contains the axis's
                        // active range is drawn. Otherwise the first page is used.
                        foreach (global::gtayy drawData in lineCollections.muafu)
                        {
                            if (hasOverlappingScaleBreak && !drawData.jdtso(lineCollections.m_axisX.navbu))
                            {
                                continue;
                            }
                            ddList = drawData.paodn[0];
                            break;
                        }
                    }
                }
                else if (sweepPageIndex == 1)
                {
                    if (lineCollections.m_bsMarkerData != null)
                    {
                        ddList = lineCollections.m_bsMarkerData;
                    }
                }

                if (ddList == null)
                {
                    continue;
                }
                // draw lineCollection

                m_rd.EnableAntiAlias(lineCollections.m_lineStyle.m_enumAntiAliasing != LineAntialias.None);

                // Stencil sequence: clear it, mark the whole chart area, then erase everything
                // outside the clip areas so that lines are drawn only inside them. The stencil is
                // disabled again after drawing so later drawing is not masked.
                if (lineCollections.m_aClipAreas != null)
                {
                    // prepare stencil buffer: clear stencil
                    m_rd.ClearStencil(lmtfs);

                    // fill the viewRectangle into stencil
                    m_rd.DrawDataAsStencil(lmtke);

                    // remove the outside of the clip area
                    DrawData ddClipArea = this.GetClipAreaForSeriesCache(lineCollections, xMinimum, xMaximum, segmentTop, segmentHeight);
                    m_rd.ClearDataFromStencil(ddClipArea);
                    DrawData.Dispose(ddClipArea);
                }
                else
                {
                    // The combined clip areas are cleared here because draw data that is not dirty
                    // can still carry the clip areas from an earlier call.
                    lineCollections.naukf = null; // it may be not null if last call we get clip areaas and now we do not have any byt draw data is not dirty
                }

                // DRAW!
                m_rd.DrawWithDrawData(ddList);

                if (lineCollections.m_aClipAreas != null)
                {
                    m_rd.DisableStencil();
                }
            }
        }

        // The legend-box pass of the GDI XY frame: size every box, margins, place every box, margins again. The calculator has no such
        // orchestrator; LanneRen.MainRender runs the same steps itself (PrepareAxesAndCheckLayout's LayoutLegendBox per box with the scaled padding, UpdateLegendMargins,
        // UpdatePosition + SetPositionRelativeToGraph per box), here with LayoutLegendBox's secondary-renderer flag, as this frame draws on the GDI
        // device lmtlq.
        private void CalculateLegendBoxesLayoutsGDI()
        {
            int padding = GetScaledPadding();
            for (int i = 0; i < m_viewXY.m_listLegendBoxes.Count; i++)
            {
                LayoutLegendBox(m_viewXY.m_listLegendBoxes[i], m_viewXY, padding, i, true);
            }
            m_legendBoxLayoutCalculator.UpdateLegendMargins(m_viewXY);
            for (int i = 0; i < m_viewXY.m_listLegendBoxes.Count; i++)
            {
                LegendBoxXY legendBox = m_viewXY.m_listLegendBoxes[i];
                m_legendBoxLayoutCalculator.UpdatePosition(this, legendBox, padding);
                legendBox.SetPositionRelativeToGraph(padding);
            }
            m_legendBoxLayoutCalculator.UpdateLegendMargins(m_viewXY);
        }

        private static RendererDeviceType[] GetDeviceCandidates(RendererDeviceType requested)
        {
            switch (requested)
            {
                case RendererDeviceType.Auto:
                case RendererDeviceType.AutoPreferD11:
                    return new[] { RendererDeviceType.HardwareOnlyD11, RendererDeviceType.SoftwareOnlyD11, RendererDeviceType.HardwareOnlyD9, RendererDeviceType.SoftwareOnlyD9 };
                case RendererDeviceType.AutoPreferD9:
                    return new[] { RendererDeviceType.HardwareOnlyD9, RendererDeviceType.SoftwareOnlyD9, RendererDeviceType.HardwareOnlyD11, RendererDeviceType.SoftwareOnlyD11 };
                case RendererDeviceType.None:
                    return new RendererDeviceType[0];
                default:
                    return new[] { requested };
            }
        }

        private void RecreateRenderDevice()
        {
            if (m_renderOptions == null)
            {
                return;
            }
            if (m_rd != null)
            {
                IRenderingEngine previous = m_rd;
                m_rd = null;
                m_OrgEngine = null;
                previous.Dispose();
            }
            m_rendererDeviceType = RendererDeviceType.None;
            m_iRenderEngine = -1;
            lmtho = new List<EngineInitResult>();

            ElvaRo.RenderingDefinitions.EngineInitSettings settings = CreateEngineInitSettings();

            RendererDeviceType[] candidates = GetDeviceCandidates(m_renderOptions.m_deviceType);
            foreach (RendererDeviceType candidate in candidates)
            {
                bool d11 = candidate == RendererDeviceType.HardwareOnlyD11 || candidate == RendererDeviceType.SoftwareOnlyD11;
                bool hardware = candidate == RendererDeviceType.HardwareOnlyD11 || candidate == RendererDeviceType.HardwareOnlyD9;
                IRenderingEngine engine = null;
                bool inited = false;
                List<Exception> exceptions = new List<Exception>();
                try
                {
                    engine = d11 ? new global::ElvaRo.RenderingEngine11.RenderingEngine11() : new global::ElvaRo.RenderingEngine9.RenderingEngine9();
                    settings.deviceType = hardware ? ElvaRo.RenderingDefinitions.DeviceType.Hardware : ElvaRo.RenderingDefinitions.DeviceType.Software;
                    inited = engine.Initialize(this, settings);
                }
                catch (Exception ex)
                {
                    exceptions.Add(ex);
                    inited = false;
                }
                if (engine != null && engine.GetInitException() != null)
                {
                    exceptions.AddRange(engine.GetInitException());
                }
                lmtho.Add(new EngineInitResult(candidate, inited, exceptions, new List<ElvaRo.WPF.BindableCharting.EngineWarning>()));
                if (inited)
                {
                    m_rd = engine;
                    m_rendererDeviceType = candidate;
                    m_iRenderEngine = d11 ? 11 : 9;
                    // The string measurer is bound to one engine instance (LanneRen.ViewsAndUpdates's engine swap rebinds it too).
                    CreateMeasureDelegates(null);
                    break;
                }
                if (engine != null)
                {
                    engine.Dispose();
                }
            }

            if (m_rd != null && RenderingEngineChanged != null)
            {
                RenderingEngineChanged(m_rendererDeviceType, GetRenderDeviceInfo(), this, DateTime.Now);
            }
            // The failed-start count CheckVisualErrorReport compares with its limit before it shows the engine error text; a started engine clears it.
            lmtbm = m_rd == null ? lmtbm + 1 : 0;
            if (m_rd == null && candidates.Length > 0)
            {
                ReportChartMessage(MessageSeverity.RecoverableError, MessageType.RenderDeviceCreateFailed, this, EngineInitResultsToString(lmtho), "");
            }
            if (m_rd != null)
            {
                lmtfr = dgjsz.phltk;
            }
            lmtfq = m_rd == null;
        }

        // LanneRen.ViewsAndUpdates raises it (its delegate is declared in LightningChart.NestedTypes:80).
        public event DPIChangedHandler OnDPIChanged;

        // MeasureText(string, Font): the WinForms public form, which the trader calls. HasRenderDevice = CheckDrawingReady,
        // GetTextSize(text, SDFontConvert(font)) = m_rd.MeasureString(text, font.ToFontInfo()).
        /// <summary>
        /// Used to measure text string.
        /// </summary>
        public PointInt MeasureText(string text, System.Drawing.Font font)
        {
            if (m_rd == null || !CheckDrawingReady())
                return new PointInt(0, 0);

            ElvaRo.RenderingDefinitions.RectangleRD size = m_rd.MeasureString(text, font.ToFontInfo());
            return new PointInt((int)size.Width, (int)size.Height);
        }

        /// <summary>
        /// Because this lock object is static, one lock guards the key for all chart instances in
        /// the process.
        /// </summary>
        private static object DeploymentKeyLock = new object();

        /// <summary>
        /// Engine initialisation stops being retried after 10 failed attempts.
        /// </summary>
        private static readonly int m_iEngineInitFailCountLimit = 10;

        internal float m_fDPIYCoeff;

        /// <summary>
        /// X DPI coefficient to compensate scaling, e.g. 150px font should be 112px font in 96 DPI system.
        /// Interop cache.
        /// Updated based on DpiScale const.
        /// </summary>
        [NonSerialized]
        internal float m_fDPIXCoeff = 1f;

        /// <summary>
        /// The Alt key is the default modifier for debug zoom, and it is shared by all instances.
        /// </summary>
        internal static ModKeys m_KeyDebugZoom = ModKeys.Alt;

        internal int m_iID;

        internal Annotations.AnnotationXY m_annotationMapPowered;

        // m_touchPointContainer; its TouchPointContainer is TouchPointCollection.
        internal TouchPointCollection m_touchPointContainer;

        internal System.Windows.Forms.Timer m_timerResizeUpdate;

		private void DrawColoredFillGDI(RectangleRD rect, RenderingDefinitions.PointFloat anchor, double objectAngle, Fill fill, bool bRectangle)
		{
			RenderingDefinitions.PointFloat pointRectCenter = new RenderingDefinitions.PointFloat(rect.X + rect.Width / 2.0f, rect.Y + rect.Height / 2.0f);
			float width = rect.Width;
			float height = rect.Height;

			// Pointoffset from the rectangle's center
			RenderingDefinitions.PointFloat pointFAnchorCenterOffset = anchor;
			// Example: anchor (0.5,0.5) gives offset (0,0). Anchor (0,1) on a 100x40 rect gives
			// (50,20), with X measured rightwards and Y upwards, which is why Y is subtracted
			// below.
			RenderingDefinitions.PointFloat pointFFillOffset = new RenderingDefinitions.PointFloat(( 0.50f - anchor.X)*width, (anchor.Y - 0.50f)*height);
			// The offset of the anchor from the centre is rotated by the object angle, so a
			// non-centre anchor still moves the fill along the rotated axes. The casts below
			// truncate it to whole pixels.
			RenderingDefinitions.PointFloat pointFTrueFillOffset = MathRoutines.Rotate(new RenderingDefinitions.PointFloat(pointFFillOffset.X, pointFFillOffset.Y), -MathRoutines.DegreesAsRadians(-objectAngle));
			pointRectCenter.X += (int)pointFTrueFillOffset.X;
			pointRectCenter.Y -= (int)pointFTrueFillOffset.Y;

			RenderingDefinitions.PointFloat a = new RenderingDefinitions.PointFloat(0.5f, 0.5f);
			DrawDataGdi dataGdi = null;
			// The gradient angle is reduced modulo 360 and added to the object's own rotation. C#
			// % keeps the sign, so negative angles stay negative, for example -30.
			double dAngle = fill.m_dGradientDirection % 360.0;

			// Total rectangle rotation angle
			double dAnglePlusFill = (objectAngle % 360.0 + dAngle) % 360.0;

		    if(bRectangle)
			{
				// The axis-aligned overload takes the gradient angle but no anchor. It is used
				// only when the rotation is a multiple of 90 degrees and the anchor is the exact
				// centre. Every other case goes through the centre-point overload, which takes no
				// gradient angle.
				if(objectAngle % 90.0 == 0 && pointFAnchorCenterOffset.X == 0.5 && pointFAnchorCenterOffset.Y == 0.5)
					dataGdi = lmtlq.dyckt(rect, 
						objectAngle, 
						fill.m_color, 
						fill.m_enumGradientFillType == GradientFill.Solid ? fill.m_color : fill.m_colorGradient, 
						dAnglePlusFill);
				else
					dataGdi = lmtlq.dycku(a, pointRectCenter, width, height, (float)objectAngle, fill.m_color, fill.m_enumGradientFillType == GradientFill.Solid ? fill.m_color : fill.m_colorGradient);
		    }
			else
				dataGdi = lmtlq.dyckt(rect, 0, 
					fill.m_color, 
					fill.m_enumGradientFillType == GradientFill.Solid ? fill.m_color : fill.m_colorGradient, 
					dAnglePlusFill);

			lmtlq.dyckj(dataGdi, true);
		}

        private RenderingDefinitions.PointFloat[] MakeMinorTicksFromMajorTickCoordsLog(RenderingDefinitions.PointFloat[] majorTickCoords, double[] majorTickValues, bool isXAxis, int minorDivCount,
            float edge1, float edge2, float segmentLimit1, float segmentLimit2, bool axisReversed, double logBase, Axes.AxisBase axis,
            out double[] minorTickValues)
        {
            // Each major tick is a line of two points, so the tick count is half the coordinate
            // count.
            int majorTickCount = majorTickCoords.Length / 2;
            if (majorTickCount == 0)
            {
                minorTickValues = null;
                return null;
            }

            // Same capacity rule as the linear case: (majors - 1) gaps plus two edge spans of
            // minorDivCount. Here k runs from 0, so every loop can write minorDivCount ticks, and
            // the major tick positions themselves are emitted again as minor ticks.
            int minorTicksMax = (majorTickCount - 1) * minorDivCount + 2 * minorDivCount;
            RenderingDefinitions.PointFloat[] points = new RenderingDefinitions.PointFloat[2 * minorTicksMax]; //2 points per line
            minorTickValues = new double[minorTicksMax];
            int index = 0;

            float tickCoord;
            double tickDiff, tickValue;

            Axes.AxisX x_axis = null; Axes.AxisY y_axis = null;
            if(isXAxis)
                x_axis = axis as Axes.AxisX;
            else
                y_axis = axis as Axes.AxisY;

            //minor tick maker
            for (int i = 0; i < majorTickCount - 1; i++)
            {
                // On a log axis the step is linear inside one decade. From 10 to 100 with 9
                // divisions the step is 10, giving 10, 20 ... 90.
                tickDiff = (majorTickValues[i + 1] - majorTickValues[i]) / minorDivCount;
                tickValue = majorTickValues[i];

                if (isXAxis)
                {
                    for (int k = 0; k < minorDivCount; k++)
                    {
                        tickCoord = x_axis.ValueToCoordF(tickValue, false, null);

                        if (segmentLimit1 <= tickCoord && tickCoord <= segmentLimit2)
                        {
                            points[index].X = tickCoord;
                            points[index].Y = edge1;
                            points[index + 1].X = tickCoord;
                            points[index + 1].Y = edge2;

                            // index advances two points per tick, so index / 2 keeps
                            // minorTickValues aligned with the point pairs.
                            minorTickValues[index / 2] = tickValue;

                            index += 2;
                        }

                        tickValue += tickDiff;
                    }
                }
                else //Y axis
                {
                    for (int k = 0; k < minorDivCount; k++)
                    {
                        // The Y conversion receives the segment start and its length, so the Y
                        // test below uses the same segment as the conversion.
                        tickCoord = y_axis.GetValueToCoordinatesConversionResult(tickValue, segmentLimit1, segmentLimit2 - segmentLimit1);

                        if (segmentLimit1 <= tickCoord && tickCoord <= segmentLimit2)
                        {
                            points[index].X = edge1;
                            points[index].Y = tickCoord;
                            points[index + 1].X = edge2;
                            points[index + 1].Y = tickCoord;

                            minorTickValues[index / 2] = tickValue;

                            index += 2;
                        }

                        tickValue += tickDiff;
                    }
                }
            }

            //low end case
            tickValue = majorTickValues[0];
            // Below the first major the span runs down to major / logBase. With major 10, base 10
            // and 9 divisions the step is (10 - 1) / 9 = 1, giving 10, 9, 8 ... 2.
            tickDiff = (majorTickValues[0] - majorTickValues[0] / logBase) / minorDivCount;

            for (int k = 0; k < minorDivCount; k++)
            {
                if (isXAxis)
                {
                    tickCoord = x_axis.ValueToCoordF(tickValue, false, null);
                    if (segmentLimit1 <= tickCoord && tickCoord <= segmentLimit2)
                    {
                        points[index].X = tickCoord;
                        points[index].Y = edge1;
                        points[index + 1].X = tickCoord;
                        points[index + 1].Y = edge2;
                        minorTickValues[index / 2] = tickValue;

                        index += 2;
                    }
                }
                else //Y axis
                {
                    tickCoord = y_axis.GetValueToCoordinatesConversionResult(tickValue, segmentLimit1, segmentLimit2 - segmentLimit1);
                    if (segmentLimit1 <= tickCoord && tickCoord <= segmentLimit2)
                    {
                        points[index].X = edge1;
                        points[index].Y = tickCoord;
                        points[index + 1].X = edge2;
                        points[index + 1].Y = tickCoord;
                        minorTickValues[index / 2] = tickValue;

                        index += 2;
                    }
                }

                tickValue -= tickDiff;
            }

            //high end case
            int last_major = majorTickCount - 1;
            tickValue = majorTickValues[last_major];
            // Above the last major the span runs up to major * logBase. With major 100, base 10
            // and 9 divisions the step is 100, giving 100, 200 ... 900.
            tickDiff = (majorTickValues[last_major] * logBase - majorTickValues[last_major]) / minorDivCount;

            for (int k = 0; k < minorDivCount; k++)
            {
                if (isXAxis)
                {
                    tickCoord = x_axis.ValueToCoordF(tickValue, false, null);
                    if (segmentLimit1 <= tickCoord && tickCoord <= segmentLimit2)
                    {
                        points[index].X = tickCoord;
                        points[index].Y = edge1;
                        points[index + 1].X = tickCoord;
                        points[index + 1].Y = edge2;
                        minorTickValues[index / 2] = tickValue;

                        index += 2;
                    }
                }
                else //Y axis
                {
                    tickCoord = y_axis.GetValueToCoordinatesConversionResult(tickValue, segmentLimit1, segmentLimit2 - segmentLimit1);
                    if (segmentLimit1 <= tickCoord && tickCoord <= segmentLimit2)
                    {
                        points[index].X = edge1;
                        points[index].Y = tickCoord;
                        points[index + 1].X = edge2;
                        points[index + 1].Y = tickCoord;
                        minorTickValues[index / 2] = tickValue;

                        index += 2;
                    }
                }

                tickValue += tickDiff;
            }

            // Both arrays are trimmed together so the values stay paired one to one with the point
            // pairs.
            if (index < minorTicksMax * 2)
            {
                Array.Resize<ElvaRo.RenderingDefinitions.PointFloat>(ref points, index);
                Array.Resize<double>(ref minorTickValues, index / 2);
            }

            return points;
        }

        /// <summary>
        /// A null marker list counts as no visible markers.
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
		/// Builds, clips and draws the titles of every visible series, grouped per Y axis. It also
		/// keeps the auto label locator in step: placed titles are registered as fixed obstacles,
		/// and free auto-placed titles are handed over as movable items.
		/// </summary>
		private void DrawSeriesTitles()
		{
			float num;
			float num2;
			PointFloat pointFloat2 = new PointFloat(0f, 0f);
			// Titles are sorted into three lists by clipping mode. Titles that are not clipped,
			// titles clipped to the graph area and titles clipped to their own stacked Y segment
			// are each drawn in a separate pass after the loop.
			List<BatchTextDrawItem> lbtitemsNone = new List<BatchTextDrawItem>();
			List<BatchTextDrawItem> lbtitemsClipped = new List<BatchTextDrawItem>();
			List<BatchTextDrawItem> lbtitemsYed = new List<BatchTextDrawItem>();
			List<BatchTextDrawItem> list = lbtitemsNone;
			Alignment stringAlignmentBasedVert = Alignment.Center;
			Alignment stringAlignmentBasedHor = Alignment.Center;
			// The list of titles drawn in the previous pass is emptied first, so titles of series
			// that are now hidden or skipped do not stay in it.
			this.m_viewXY.m_listSeriesTitles.DisposeAllAndClear<BatchTextDrawItem>();
			if (this.m_viewXY.m_listYAxes != null)
			{
				foreach (AxisY axisY in this.m_viewXY.m_listYAxes ?? Enumerable.Empty<AxisY>())
				{
					IList<SeriesBaseXY> seriesOfAxisY = this.m_viewXY.GetSeriesOfAxisY(axisY);
					float num3;
					float num4;
					// num3 and num4 are the top and height of this axis' graph segment. They are
					// used for vertical alignment, for the value-to-coordinate conversion and for
					// stack segment clipping.
					axisY.GetGraphSegmentTopAndHeight(out num3, out num4);
					foreach (SeriesBaseXY seriesBaseXY in seriesOfAxisY)
					{
						BorderedFilledTitle borderedFilledTitle = null;
						bool limitTitleToinsideGraphMargins = true;
						if (seriesBaseXY.m_bVisible)
						{
							// A series whose owner, chart or axes are not set gets them reassigned
							// before its axes are used below.
							if (!seriesBaseXY.opjyo(this.m_viewXY))
							{
								seriesBaseXY.ChangeParentChartNode(this.m_viewXY);
							}
							// A series without an assigned X or Y axis index is skipped without
							// drawing its title.
							if (seriesBaseXY.m_iAssignXAxisIndex < 0 || seriesBaseXY.m_iAssignYAxisIndex < 0)
							{
								continue;
							}
							if (!this.m_viewXY.ContainsXAxisIndex(seriesBaseXY))
							{
								throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "Invalid x-axis or index for series when trying to draw titles.", false);
							}
							if (!this.m_viewXY.ContainsYAxisIndex(seriesBaseXY))
							{
								throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "Invalid y-axis or index for series when trying to draw titles.", false);
							}
							bool flag = false;
							_AutoPlacementStatus renderTitleState = _AutoPlacementStatus.NORM;
							// Series kinds that share the SeriesTitle layout: the position comes
							// from alignment within the margins and the axis segment.
							if (seriesBaseXY is PointLineSeriesBase || seriesBaseXY is BarSeries || seriesBaseXY is StockSeries || seriesBaseXY is IntensitySeriesBase || seriesBaseXY is LineCollection || seriesBaseXY is BlockSeriesBase)
							{
								SeriesTitle seriesTitle = null;
								if (seriesBaseXY is PointLineSeriesBase)
								{
									seriesTitle = ((PointLineSeriesBase)seriesBaseXY).m_title;
								}
								else if (seriesBaseXY is BarSeries)
								{
									seriesTitle = ((BarSeries)seriesBaseXY).m_title;
								}
								else if (seriesBaseXY is StockSeries)
								{
									seriesTitle = ((StockSeries)seriesBaseXY).m_title;
								}
								else if (seriesBaseXY is IntensitySeriesBase)
								{
									seriesTitle = ((IntensitySeriesBase)seriesBaseXY).m_title;
								}
								else if (seriesBaseXY is LineCollection)
								{
									seriesTitle = ((LineCollection)seriesBaseXY).m_title;
								}
								else if (seriesBaseXY is BlockSeriesBase)
								{
									seriesTitle = ((BlockSeriesBase)seriesBaseXY).m_title;
								}
								// Stack segment clipping takes priority over the title's own
								// graph-margin clipping when the list is chosen.
								if (seriesBaseXY.m_bLimitYToStackSegment)
								{
									list = lbtitemsYed;
								}
								else if (seriesTitle.m_bLimitInsideGraphMargins)
								{
									list = lbtitemsClipped;
								}
								else
								{
									list = lbtitemsNone;
								}
								// A hidden title still feeds the series' points to the auto label
								// locator when auto placement is on. Auto-placed titles of other
								// series then avoid these points. Bar, stock and intensity series
								// add nothing here.
								if (!seriesTitle.m_bVisible)
								{
									if (!this.m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
									{
										continue;
									}
									if (seriesBaseXY is PointLineSeriesBase)
									{
										this.m_viewXY.m_autoLabelLocator.AddSeriesPoints(seriesBaseXY as PointLineSeriesBase);
										continue;
									}
									if (seriesBaseXY is LineCollection)
									{
										this.m_viewXY.m_autoLabelLocator.AddSeriesPoints(seriesBaseXY as LineCollection);
										continue;
									}
									if (!(seriesBaseXY is BlockSeriesBase))
									{
										continue;
									}
									this.m_viewXY.m_autoLabelLocator.AddSeriesPoints(seriesBaseXY as BlockSeriesBase);
									continue;
								}
								else
								{
									borderedFilledTitle = seriesTitle;
									limitTitleToinsideGraphMargins = seriesTitle.m_bLimitInsideGraphMargins;
									// Priority order: a user drag overrides auto placement, and
									// auto placement applies only when it is enabled both on the
									// chart and on the title.
									if (seriesTitle.m_bDraggedByUser)
									{
										renderTitleState = _AutoPlacementStatus.NORMAUTO;
									}
									else if (this.m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
									{
										if (seriesTitle.m_bAutoPlacement)
										{
											if (seriesTitle.m_bLockAutoPosition)
											{
												renderTitleState = _AutoPlacementStatus.LOCKED;
											}
											else
											{
												renderTitleState = _AutoPlacementStatus.ON;
											}
										}
										else
										{
											renderTitleState = _AutoPlacementStatus.OFF;
										}
									}
									else
									{
										renderTitleState = _AutoPlacementStatus.OFF;
									}
								}
								if (renderTitleState == _AutoPlacementStatus.OFF)
								{
									// With an outer border, the anchor is moved inward by the
									// border width, so the border stays inside the margin or
									// segment edge.
									bool flag2 = seriesTitle.m_border.m_style == BorderType.Outer;
									float num5 = (float)seriesTitle.m_border.m_dWidth;
									limitTitleToinsideGraphMargins = seriesTitle.m_bLimitInsideGraphMargins;
									num2 = 0f;
									num = 0f;
									if (seriesTitle.m_enumHorizAlign == AlignmentHorizontal.Left)
									{
										// The one-pixel inset keeps the title off the left margin
										// line. Far alignment makes the text extend to the right
										// of the anchor.
										num2 = (float)(this.m_viewXY.m_iMarginLeft + 1);
										if (flag2)
										{
											num2 += num5;
										}
										stringAlignmentBasedHor = Alignment.Far;
									}
									else if (seriesTitle.m_enumHorizAlign == AlignmentHorizontal.Center)
									{
										// This is integer division, so the center is truncated.
										// For example, margins of 50 and 30 on a client width of
										// 801 give (50 + 801 - 30) / 2 = 410.
										num2 = (float)((this.m_viewXY.m_iMarginLeft + this.lmtct - this.m_viewXY.m_iMarginRight) / 2);
										stringAlignmentBasedHor = Alignment.Center;
									}
									else
									{
										num2 = (float)(this.lmtct - this.m_viewXY.m_iMarginRight - 1);
										if (flag2)
										{
											num2 -= num5;
										}
										stringAlignmentBasedHor = Alignment.Near;
									}
									if (seriesTitle.m_enumVertAlign == AlignmentVertical.Top)
									{
										num = num3;
										if (flag2)
										{
											num += num5;
										}
										stringAlignmentBasedVert = Alignment.Far;
									}
									else if (seriesTitle.m_enumVertAlign == AlignmentVertical.Center)
									{
										// For a polygon series centred horizontally, num is left
										// unchanged, so it keeps whatever value it had before.
										if (!(seriesBaseXY is PolygonSeries) || seriesTitle.m_enumHorizAlign != AlignmentHorizontal.Center)
										{
											// This is the vertical middle of the segment. For
											// example, a top of 100 and a height of 200 give 200.
											num = (num3 + num3 + num4) / 2f;
										}
										stringAlignmentBasedVert = Alignment.Center;
									}
									else
									{
										num = num3 + num4;
										if (flag2)
										{
											num -= num5;
										}
										stringAlignmentBasedVert = Alignment.Near;
									}
									// The user offset is applied after alignment, so it shifts the
									// aligned anchor point rather than replacing it.
									num2 += seriesTitle.m_offset.m_iX;
									num += seriesTitle.m_offset.m_iY;
									if (seriesTitle.m_shadow.m_style == TextShadowStyle.DropShadow)
									{
										new PointFloat(num2 + seriesTitle.m_shadow.m_offset.m_iX, num + seriesTitle.m_shadow.m_offset.m_iY);
									}
									else if (seriesTitle.m_shadow.m_style == TextShadowStyle.HighContrast)
									{
										new PointFloat(num2, num);
									}
									pointFloat2 = new PointFloat(num2, num);
								}
							}
							else if (seriesBaseXY is PolygonSeries)
							{
								// flag marks polygon and band titles. For these, the draw
								// rectangle is not recomputed here and nothing is drawn or queued
								// in this method. Only the locator bookkeeping below runs.
								flag = true;
								renderTitleState = _AutoPlacementStatus.NORM;
								PolygonSeriesTitle title = (seriesBaseXY as PolygonSeries).m_title;
								if (!title.m_bVisible)
								{
									continue;
								}
								borderedFilledTitle = title;
								if (title.m_bDraggedByUser)
								{
									renderTitleState = _AutoPlacementStatus.NORMAUTO;
								}
								else if (this.m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
								{
									if (title.m_bAutoPlacement)
									{
										if (title.m_bLockAutoPosition)
										{
											renderTitleState = _AutoPlacementStatus.LOCKED;
										}
										else
										{
											renderTitleState = _AutoPlacementStatus.ON;
										}
									}
									else
									{
										renderTitleState = _AutoPlacementStatus.OFF;
									}
								}
								else
								{
									renderTitleState = _AutoPlacementStatus.OFF;
								}
							}
							else if (seriesBaseXY is ConstantLine)
							{
								ConstantLine constantLine = seriesBaseXY as ConstantLine;
								SeriesTitle title2 = constantLine.m_title;
								if (!title2.m_bVisible)
								{
									continue;
								}
								if (seriesBaseXY.m_bLimitYToStackSegment)
								{
									list = lbtitemsYed;
								}
								else if (title2.m_bLimitInsideGraphMargins)
								{
									list = lbtitemsClipped;
								}
								else
								{
									list = lbtitemsNone;
								}
								borderedFilledTitle = title2;
								limitTitleToinsideGraphMargins = title2.m_bLimitInsideGraphMargins;
								if (title2.m_bDraggedByUser)
								{
									renderTitleState = _AutoPlacementStatus.NORMAUTO;
								}
								else if (this.m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
								{
									if (title2.m_bAutoPlacement)
									{
										if (title2.m_bLockAutoPosition)
										{
											renderTitleState = _AutoPlacementStatus.LOCKED;
										}
										else
										{
											renderTitleState = _AutoPlacementStatus.ON;
										}
									}
									else
									{
										renderTitleState = _AutoPlacementStatus.OFF;
									}
								}
								else
								{
									renderTitleState = _AutoPlacementStatus.OFF;
								}
								if (renderTitleState == _AutoPlacementStatus.OFF)
								{
									if (title2.m_enumHorizAlign == AlignmentHorizontal.Left)
									{
										num2 = (float)(this.m_viewXY.m_iMarginLeft + 1);
										if (title2.m_border.m_style == BorderType.Outer)
										{
											num2 += (float)title2.m_border.m_dWidth;
										}
										stringAlignmentBasedHor = Alignment.Far;
									}
									else if (title2.m_enumHorizAlign == AlignmentHorizontal.Center)
									{
										num2 = (float)((this.m_viewXY.m_iMarginLeft + this.lmtct - this.m_viewXY.m_iMarginRight) / 2);
										stringAlignmentBasedHor = Alignment.Center;
									}
									else
									{
										num2 = (float)(this.lmtct - this.m_viewXY.m_iMarginRight - 1);
										if (title2.m_border.m_style == BorderType.Outer)
										{
											num2 -= (float)title2.m_border.m_dWidth;
										}
										stringAlignmentBasedHor = Alignment.Near;
									}
									// The vertical anchor is the line's Y value converted to a
									// pixel row within the segment, rounded to a whole pixel.
									num = MathRoutines.RoundToInt(constantLine.m_axisY.GetValueToCoordinatesConversionResult(constantLine.m_dValue, num3, num4));
									if (title2.m_enumVertAlign == AlignmentVertical.Top)
									{
										// Near and Far are used the opposite way from the series
										// titles above. A Top title therefore sits on the line
										// rather than above the segment top.
										stringAlignmentBasedVert = Alignment.Near;
										if (title2.m_border.m_style == BorderType.Outer)
										{
											num += (float)title2.m_border.m_dWidth;
										}
									}
									else if (title2.m_enumVertAlign == AlignmentVertical.Center)
									{
										stringAlignmentBasedVert = Alignment.Center;
									}
									else
									{
										stringAlignmentBasedVert = Alignment.Far;
										if (title2.m_border.m_style == BorderType.Outer)
										{
											num -= (float)title2.m_border.m_dWidth;
										}
									}
									// A title whose line lies more than half the text height
									// outside its stacked segment is skipped. Without this check
									// it would be drawn in a segment it does not belong to.
									if (constantLine.m_bLimitYToStackSegment)
									{
										SharedFont font = borderedFilledTitle.m_font;
										// An empty measured rectangle means the text has not been
										// measured yet. The measurement is cached on the title.
										if (borderedFilledTitle.m_rectText == RectangleRD.Empty)
										{
											borderedFilledTitle.m_rectText = this.lmtgt(borderedFilledTitle.m_strTitleText, font);
										}
										float x = borderedFilledTitle.m_rectText.Height / 2f;
										if (num < num3 - x || num3 + num4 + x < num)
										{
											continue;
										}
									}
									num2 += title2.m_offset.m_iX;
									num += title2.m_offset.m_iY;
									if (title2.m_shadow.m_style == TextShadowStyle.DropShadow)
									{
										new PointFloat(num2 + title2.m_shadow.m_offset.m_iX, num + title2.m_shadow.m_offset.m_iY);
									}
									else if (title2.m_shadow.m_style == TextShadowStyle.HighContrast)
									{
										new PointFloat(num2, num);
									}
									pointFloat2 = new PointFloat(num2, num);
								}
							}
							else if (seriesBaseXY is Band)
							{
								flag = true;
								SeriesTitle title3 = (seriesBaseXY as Band).m_title;
								if (!title3.m_bVisible)
								{
									continue;
								}
								borderedFilledTitle = title3;
								if (title3.m_bDraggedByUser)
								{
									renderTitleState = _AutoPlacementStatus.NORMAUTO;
								}
								else if (this.m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
								{
									if (title3.m_bAutoPlacement)
									{
										if (title3.m_bLockAutoPosition)
										{
											renderTitleState = _AutoPlacementStatus.LOCKED;
										}
										else
										{
											renderTitleState = _AutoPlacementStatus.ON;
										}
									}
									else
									{
										renderTitleState = _AutoPlacementStatus.OFF;
									}
								}
								else
								{
									renderTitleState = _AutoPlacementStatus.OFF;
								}
							}
							if (borderedFilledTitle != null && borderedFilledTitle.m_bVisible)
							{
								// A dragged title no longer takes part in auto placement. Its
								// series points are registered instead, so other titles avoid
								// them.
								if (renderTitleState == _AutoPlacementStatus.NORMAUTO && this.m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
								{
									this.m_viewXY.m_autoLabelLocator.HandleBorderedFilledTitleRemove(borderedFilledTitle);
									if (seriesBaseXY is PointLineSeriesBase)
									{
										this.m_viewXY.m_autoLabelLocator.AddSeriesPoints(seriesBaseXY as PointLineSeriesBase);
									}
									else if (seriesBaseXY is LineCollection)
									{
										this.m_viewXY.m_autoLabelLocator.AddSeriesPoints(seriesBaseXY as LineCollection);
									}
									else if (seriesBaseXY is BlockSeriesBase)
									{
										this.m_viewXY.m_autoLabelLocator.AddSeriesPoints(seriesBaseXY as BlockSeriesBase);
									}
								}
								SharedFont font = borderedFilledTitle.m_font;
								if (borderedFilledTitle.m_rectText == RectangleRD.Empty)
								{
									borderedFilledTitle.m_rectText = this.lmtgt(borderedFilledTitle.m_strTitleText, font);
								}
								// The DirectX-space rectangle saved from the last pass is restored
								// into m_rectDraw before position calculations that may read it.
								if (borderedFilledTitle.m_rectDrawDX != RectangleRD.Empty)
								{
									borderedFilledTitle.m_rectDraw = borderedFilledTitle.m_rectDrawDX;
								}
								if (renderTitleState == _AutoPlacementStatus.NORMAUTO)
								{
									pointFloat2 = this.GetDataPositionedTitleLocation(borderedFilledTitle, ref stringAlignmentBasedVert, ref stringAlignmentBasedHor);
									new PointFloat(pointFloat2.X + borderedFilledTitle.m_shadow.m_offset.m_iX, pointFloat2.Y + borderedFilledTitle.m_shadow.m_offset.m_iY);
								}
								else if (renderTitleState == _AutoPlacementStatus.LOCKED)
								{
									// A locked auto label keeps its stored data-value position.
									// The position is converted to pixels on every pass and
									// truncated to whole pixels, so the title follows zoom and
									// pan.
									pointFloat2.X = (float)((int)seriesBaseXY.m_axisX.ValueToCoordF(borderedFilledTitle.natzo.X, false, null));
									pointFloat2.Y = (float)((int)seriesBaseXY.m_axisY.GetValueToCoordinatesConversionResult(borderedFilledTitle.natzo.Y, num3, num4));
									stringAlignmentBasedHor = Alignment.Center;
									stringAlignmentBasedVert = Alignment.Center;
								}
								BatchTextDrawItem batchTextDrawItem = new BatchTextDrawItem(seriesBaseXY, borderedFilledTitle, borderedFilledTitle.m_strTitleText, (new ElvaRo.RenderingDefinitions.PointFloat(pointFloat2.X, pointFloat2.Y)), font, borderedFilledTitle.m_color, (RenderingDefinitions.Alignment)stringAlignmentBasedHor, (RenderingDefinitions.Alignment)stringAlignmentBasedVert, borderedFilledTitle.m_dAngle, ref borderedFilledTitle.m_rectText);
								RenderingDefinitions.PointFloat pointFloat3 = this.ibimb(batchTextDrawItem, this.lmtgt);
								// The title rectangle is centred on the point computed from the
								// alignments and has the measured text size.
								RectangleRD rectangleRD = new RectangleRD(pointFloat3.X - borderedFilledTitle.m_rectText.Width / 2f, pointFloat3.Y - borderedFilledTitle.m_rectText.Height / 2f, borderedFilledTitle.m_rectText.Width, borderedFilledTitle.m_rectText.Height);
								if (!flag)
								{
									// The draw rectangle is truncated to whole pixels. A copy is
									// kept in m_rectDrawDX for the next pass.
									borderedFilledTitle.m_rectDraw = new RectangleRD((float)((int)rectangleRD.Left), (float)((int)rectangleRD.Top), (float)((int)rectangleRD.Width), (float)((int)rectangleRD.Height));
									borderedFilledTitle.UpdateDrawRectWPF();
									borderedFilledTitle.m_rectDrawDX = borderedFilledTitle.m_rectDraw;
								}
								// Free auto labels are not drawn here, because the locator places
								// them later. Only their queue item is set to null.
								if (!flag && renderTitleState != _AutoPlacementStatus.ON)
								{
									this.m_rd.GetClipRect();
									// The clip rectangle spans the graph width and only this axis'
									// segment. It is used only for titles limited to the stack
									// segment.
									RectangleRD clipRect = new RectangleRD(this.m_viewXY.natrc.X, num3, this.m_viewXY.natrc.Width, num4);
									if (seriesBaseXY.m_bLimitYToStackSegment)
									{
										DrawRectFillRotatedBordered(rectangleRD, (new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f)), borderedFilledTitle.m_fill, true, clipRect, borderedFilledTitle.m_dAngle, borderedFilledTitle.m_border.m_style, (float)borderedFilledTitle.m_border.m_dWidth, borderedFilledTitle.m_border.m_color1, borderedFilledTitle.m_border.m_color2, false);
									}
									else
									{
										DrawRectFillRotatedBordered(rectangleRD, (new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f)), borderedFilledTitle.m_fill, limitTitleToinsideGraphMargins, this.m_viewXY.natrc, borderedFilledTitle.m_dAngle, borderedFilledTitle.m_border.m_style, (float)borderedFilledTitle.m_border.m_dWidth, borderedFilledTitle.m_border.m_color1, borderedFilledTitle.m_border.m_color2, false);
									}
									if (borderedFilledTitle == this.m_viewXY.m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem && borderedFilledTitle.m_mouseHighlight != Highlight.None)
									{
										batchTextDrawItem.m_color = this.ibivs(borderedFilledTitle);
									}
									// Shadow items are added before the text item, so they are
									// drawn underneath it.
									list.AddRange(borderedFilledTitle.m_shadow.CreateShadowStackItems(batchTextDrawItem));
									list.Add(batchTextDrawItem);
								}
								else
								{
									batchTextDrawItem = null;
								}
								SeriesTitleLocation autoLabelItem = null;
								RectangleRD aRect = new RectangleRD(borderedFilledTitle.m_rectDraw.X, borderedFilledTitle.m_rectDraw.Y, borderedFilledTitle.m_rectDraw.Width, borderedFilledTitle.m_rectDraw.Height);
								if (seriesBaseXY is PointLineSeriesBase || seriesBaseXY is BarSeries || seriesBaseXY is StockSeries || seriesBaseXY is IntensitySeriesBase || seriesBaseXY is LineCollection || seriesBaseXY is BlockSeriesBase)
								{
									SeriesTitle seriesTitle2 = null;
									if (seriesBaseXY is PointLineSeriesBase)
									{
										seriesTitle2 = ((PointLineSeriesBase)seriesBaseXY).m_title;
									}
									else if (seriesBaseXY is BarSeries)
									{
										seriesTitle2 = ((BarSeries)seriesBaseXY).m_title;
									}
									else if (seriesBaseXY is StockSeries)
									{
										seriesTitle2 = ((StockSeries)seriesBaseXY).m_title;
									}
									else if (seriesBaseXY is IntensitySeriesBase)
									{
										seriesTitle2 = ((IntensitySeriesBase)seriesBaseXY).m_title;
									}
									else if (seriesBaseXY is LineCollection)
									{
										seriesTitle2 = ((LineCollection)seriesBaseXY).m_title;
									}
									else if (seriesBaseXY is BlockSeriesBase)
									{
										seriesTitle2 = ((BlockSeriesBase)seriesBaseXY).m_title;
									}
									if (renderTitleState == _AutoPlacementStatus.ON || renderTitleState == _AutoPlacementStatus.LOCKED)
									{
										// The auto label item is created once per title and
										// reused. Afterwards only its style fields are refreshed.
										if (seriesTitle2.m_autoLabelItem == null)
										{
											seriesTitle2.m_autoLabelItem = new SeriesTitleLocation(new BatchTextDrawItem(seriesBaseXY, seriesTitle2, seriesTitle2.m_strTitleText, (default(RenderingDefinitions.PointFloat)), font, seriesTitle2.m_color, RenderingDefinitions.Alignment.Center, RenderingDefinitions.Alignment.Center, seriesTitle2.m_dAngle, ref aRect));
										}
										else
										{
											seriesTitle2.m_autoLabelItem.m_titleBorderedFilled.m_color = seriesTitle2.m_color;
											seriesTitle2.m_autoLabelItem.m_titleBorderedFilled.m_dAngle = seriesTitle2.m_dAngle;
											seriesTitle2.m_autoLabelItem.m_titleBorderedFilled.m_font = font;
											seriesTitle2.m_autoLabelItem.m_titleBorderedFilled.m_objectRelated = seriesBaseXY;
											seriesTitle2.m_autoLabelItem.m_titleBorderedFilled.m_strText = seriesTitle2.m_strTitleText;
											seriesTitle2.m_autoLabelItem.m_titleBorderedFilled.m_titleRelated = seriesTitle2;
											// An unlocked item has its solved position and
											// candidate list reset, so the locator places it again
											// from scratch. A locked item keeps its values.
											if (!seriesTitle2.m_bLockAutoPosition)
											{
												seriesTitle2.m_autoLabelItem.m_pointfAnchorCoord = new PointDouble2D(double.NaN, double.NaN, null);
												seriesTitle2.m_autoLabelItem.m_pfLocationCandidates = null;
											}
										}
										autoLabelItem = seriesTitle2.m_autoLabelItem;
									}
								}
								else if (seriesBaseXY is ConstantLine)
								{
									ConstantLine constantLine2 = seriesBaseXY as ConstantLine;
									SeriesTitle seriesTitle3 = constantLine2.m_title;
									if (renderTitleState == _AutoPlacementStatus.ON || renderTitleState == _AutoPlacementStatus.LOCKED)
									{
										if (seriesTitle3.m_autoLabelItem == null)
										{
											seriesTitle3.m_autoLabelItem = new SeriesTitleLocation(new BatchTextDrawItem(seriesBaseXY, seriesTitle3, seriesTitle3.m_strTitleText, (default(RenderingDefinitions.PointFloat)), font, seriesTitle3.m_color, RenderingDefinitions.Alignment.Center, RenderingDefinitions.Alignment.Center, seriesTitle3.m_dAngle, ref aRect));
										}
										else
										{
											seriesTitle3.m_autoLabelItem.m_titleBorderedFilled.m_color = seriesTitle3.m_color;
											seriesTitle3.m_autoLabelItem.m_titleBorderedFilled.m_dAngle = seriesTitle3.m_dAngle;
											seriesTitle3.m_autoLabelItem.m_titleBorderedFilled.m_font = font;
											seriesTitle3.m_autoLabelItem.m_titleBorderedFilled.m_objectRelated = seriesBaseXY;
											seriesTitle3.m_autoLabelItem.m_titleBorderedFilled.m_strText = seriesTitle3.m_strTitleText;
											seriesTitle3.m_autoLabelItem.m_titleBorderedFilled.m_titleRelated = seriesTitle3;
											if (!seriesTitle3.m_bLockAutoPosition)
											{
												seriesTitle3.m_autoLabelItem.m_pointfAnchorCoord = new PointDouble2D(double.NaN, double.NaN, null);
												seriesTitle3.m_autoLabelItem.m_pfLocationCandidates = null;
											}
										}
										autoLabelItem = seriesTitle3.m_autoLabelItem;
									}
								}
								if (renderTitleState == _AutoPlacementStatus.ON)
								{
									if (autoLabelItem != null)
									{
										this.m_viewXY.m_autoLabelLocator.AddSeriesTitle(autoLabelItem);
									}
								}
								else if (batchTextDrawItem != null)
								{
									// Titles placed in this pass become fixed obstacles for the
									// locator. They are also recorded as the drawn titles of this
									// pass.
									this.m_viewXY.m_autoLabelLocator.AddNonMovableItems(batchTextDrawItem);
									this.m_viewXY.m_listSeriesTitles.Add(batchTextDrawItem);
								}
							}
						}
						else
						{
							// For a hidden series, its title is taken out of auto placement so it
							// no longer blocks other labels.
							BorderedFilledTitle borderedFilledTitle2 = null;
							if (seriesBaseXY is PointLineSeriesBase)
							{
								borderedFilledTitle2 = ((PointLineSeriesBase)seriesBaseXY).m_title;
							}
							else if (seriesBaseXY is BarSeries)
							{
								borderedFilledTitle2 = ((BarSeries)seriesBaseXY).m_title;
							}
							else if (seriesBaseXY is StockSeries)
							{
								borderedFilledTitle2 = ((StockSeries)seriesBaseXY).m_title;
							}
							else if (seriesBaseXY is IntensitySeriesBase)
							{
								borderedFilledTitle2 = ((IntensitySeriesBase)seriesBaseXY).m_title;
							}
							else if (seriesBaseXY is ConstantLine)
							{
								borderedFilledTitle2 = (seriesBaseXY as ConstantLine).m_title;
							}
							else if (seriesBaseXY is Band)
							{
								borderedFilledTitle2 = (seriesBaseXY as Band).m_title;
							}
							else if (seriesBaseXY is PolygonSeries)
							{
								borderedFilledTitle2 = (seriesBaseXY as PolygonSeries).m_title;
							}
							else if (seriesBaseXY is LineCollection)
							{
								borderedFilledTitle2 = (seriesBaseXY as LineCollection).m_title;
							}
							else if (seriesBaseXY is BlockSeriesBase)
							{
								borderedFilledTitle2 = (seriesBaseXY as BlockSeriesBase).m_title;
							}
							if (borderedFilledTitle2 != null)
							{
								this.m_viewXY.m_autoLabelLocator.HandleBorderedFilledTitleRemove(borderedFilledTitle2);
							}
						}
					}
				}
			}
			if (lbtitemsNone.Count > 0)
			{
				this.m_rd.DrawRotatedStringBatch(lbtitemsNone, false);
				lbtitemsNone.DisposeAllAndClear<BatchTextDrawItem>();
			}
			if (lbtitemsYed.Count > 0)
			{
				// Each stacked title gets the clip rectangle of its own Y segment. The previous
				// clip rectangle is restored after the loop.
				RectangleRD clipRect = this.m_rd.GetClipRect();
				foreach (BatchTextDrawItem batchTextDrawItem2 in lbtitemsYed)
				{
					SeriesTitle seriesTitle4 = batchTextDrawItem2.m_titleRelated as SeriesTitle;
					SeriesBaseXY seriesBaseXY2 = seriesTitle4.m_Parent as SeriesBaseXY;
					if (seriesBaseXY2 != null)
					{
						// If the series has no Y axis, the fallback clip height is the full area
						// between the top and bottom margins.
						float num7 = (float)this.m_viewXY.m_iMarginTop;
						float num8 = (float)(this.lmtcs - this.m_viewXY.m_iMarginTop - this.m_viewXY.m_iMarginBottom);
						if (seriesBaseXY2.m_axisY != null)
						{
							seriesBaseXY2.m_axisY.GetGraphSegmentTopAndHeight(out num7, out num8);
						}
						this.m_rd.SetClipRect(new RectangleRD(this.m_viewXY.natrc.X, num7, this.m_viewXY.natrc.Width, num8));
						this.m_rd.DrawRotatedString(batchTextDrawItem2);
					}
				}
				this.m_rd.SetClipRect(clipRect);
				lbtitemsYed.DisposeAllAndClear<BatchTextDrawItem>();
			}
			if (lbtitemsClipped.Count > 0)
			{
				// The previous clip rectangle is saved and restored around this batch, so later
				// drawing is not limited to the graph area.
				RectangleRD clipRect2 = this.m_rd.GetClipRect();
				this.m_rd.SetClipRect(this.m_viewXY.natrc);
				this.m_rd.DrawRotatedStringBatch(lbtitemsClipped, false);
				this.m_rd.SetClipRect(clipRect2);
				lbtitemsClipped.DisposeAllAndClear<BatchTextDrawItem>();
			}
		}

        private void DrawMapGeometryWithIntensitySeries(bool hasOverlappingScaleBreak)
        {
            if (m_viewXY == null)
            {
                lmtjv = true;
                return;
            }

            if (m_rd == null
                || !m_rd.IsValidDevice())
            {
                lmtjv = true;
                return;
            }

            if (m_viewXY.m_listXAxes == null)
            {
                lmtjv = true;
                return;
            }

            if (m_viewXY.m_listYAxes == null)
            {
                lmtjv = true;
                return;
            }

            Map map = m_viewXY.m_map;

            if (map == null)
            {
                lmtjv = true;
                return;
            }

            if (map.m_mapType == Map.MapType.Off)
            {
                return;
            }

            if (map.naupq == null)
            {
                lmtjv = true;
                UpdateMapData();
            }

            if (map.naupq == null)
            {
                lmtjv = true;
                return;
            }

            if (map.natwa == null)
            {
                lmtjv = true;
                return;
            }

            if (map.natwb == null)
            {
                lmtjv = true;
                return;
            }

            // Layers at order positions below this index are drawn into the cached image under the
            // intensity series, and the rest are drawn straight over it afterwards. With -1 the
            // cached part is empty and every layer goes on top.
            int intensitySeriesBeforeLayer = map.m_iRenderIntensitySeriesBeforeLayerIndex;
            bool drawMap = map.m_mapType != Map.MapType.Off && map.naupq != null;

            if (drawMap)
            {
                m_rd.SetClipRect(m_viewXY.natrc);

                // When exactly one axis is reversed the mirrored triangles change winding, so
                // culling is switched off or they would disappear; with both or neither reversed
                // the winding is kept.
                if (map.natwb.m_bReversed ^ map.natwa.m_bReversed)
                {
                    m_rd.SetRenderState(RenderState.CullMode, ElvaRo.RenderingDefinitions.Cull.None);
                }
                else
                {
                    m_rd.SetRenderState(RenderState.CullMode, ElvaRo.RenderingDefinitions.Cull.Counterclockwise);
                }

                DrawMapAsCached(map, 0, intensitySeriesBeforeLayer - 1);

                m_rd.SetRenderState(RenderState.CullMode, ElvaRo.RenderingDefinitions.Cull.Counterclockwise);
            }

            if (m_viewXY.m_listXAxes != null)
            {
                foreach (AxisX axisX in m_viewXY.m_listXAxes ?? Enumerable.Empty<AxisX>())
                {
                    if (axisX.m_enumScrollMode == XAxisScrollMode.Sweeping)
                    {
                        int iSweepPages = 1;

                        double dRange = axisX.m_dMaximum - axisX.m_dMinimum;
                        double dGap = axisX.m_dSweepingGapPercents * dRange / 100.0;
                        // When the scroll position is within the gap of the maximum, the sweep
                        // wraps and two pages are drawn. For range 100 and a 10 % gap, any scroll
                        // position past maximum − 10 gives two pages.
                        if (axisX.m_dScrollPos > axisX.m_dMaximum - dGap)
                        {
                            iSweepPages = 2;
                        }

                        if (iSweepPages == 1)
                        {
                            //Draw one time only
                            axisX.navbl = m_viewXY.natrc;
                            m_rd.SetClipRect(axisX.navbl);

                            DrawIntensitySeriesOfAxisX(axisX, axisX.m_dMinimum, axisX.m_dMaximum, 0, axisX.m_dMinimum, iSweepPages, hasOverlappingScaleBreak);

                            m_rd.SetClipRect(RectangleRD.Empty);
                        }
                        else
                        {
                            //Draw twice: here 0 is the left page
                            double dScrollPosLeft = axisX.m_dScrollPos - dRange + dGap;
                            axisX.navbl.X = MathRoutines.RoundToInt(axisX.ValueToCoordF(dScrollPosLeft, false, null));
                            axisX.navbl.Y = m_viewXY.natrc.Y;
                            axisX.navbl.Height = m_viewXY.natrc.Height;
                            axisX.navbl.Width = lmtct - m_viewXY.m_iMarginRight - axisX.navbl.X;

                            // A width of zero or less means the page is off screen, so it is
                            // skipped with its clip left unset.
                            if (axisX.navbl.Width > 0)
                            {
                                m_rd.SetClipRect(axisX.navbl);

                                DrawIntensitySeriesOfAxisX(axisX, axisX.m_dMinimum, axisX.m_dMaximum, 0, dScrollPosLeft, iSweepPages, hasOverlappingScaleBreak);

                                // After drawing, the page 0 clip is widened to the full client
                                // height and right edge; other code may read this rectangle later.
                                axisX.navbl.Y = 0;
                                axisX.navbl.Height = lmtcs;
                                axisX.navbl.Width = lmtct - axisX.navbl.X;

                                m_rd.SetClipRect(RectangleRD.Empty);
                            }

                            //Draw twice: here 1 is the right page
                            RectangleRD rectangleRD = m_viewXY.natrc;
                            axisX.navbm.X = rectangleRD.X;
                            axisX.navbm.Y = rectangleRD.Y;
                            axisX.navbm.Height = rectangleRD.Height;

                            // The right page ends at the pixel for scrollPos − range; if that plus
                            // the gap width runs past the right margin, the page's left edge is
                            // pushed right by the overflow so the gap stays clear.
                            int tempScrollLeft = MathRoutines.RoundToInt(axisX.ValueToCoordF(axisX.m_dScrollPos - dRange, false, null));
                            int tempGapWidth = MathRoutines.RoundToInt(((lmtct - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight) * axisX.m_dSweepingGapPercents) / 100);
                            if (tempScrollLeft + tempGapWidth > (lmtct - m_viewXY.m_iMarginRight))
                            {
                                axisX.navbm.X = axisX.navbm.X + (tempScrollLeft + tempGapWidth - (lmtct - m_viewXY.m_iMarginRight));
                            }

                            axisX.navbm.Width = tempScrollLeft - axisX.navbm.X;

                            if (axisX.navbm.Width > 0)
                            {
                                m_rd.SetClipRect(axisX.navbm);

                                // The right page shows values one range later, so its minimum and
                                // maximum are moved by dRange.
                                DrawIntensitySeriesOfAxisX(axisX, axisX.m_dMinimum + dRange, axisX.m_dMaximum + dRange, 1, axisX.m_dMinimum + dRange, iSweepPages, hasOverlappingScaleBreak);

                                axisX.navbm.Height = lmtcs;

                                m_rd.SetClipRect(RectangleRD.Empty);
                            }
                        }
                    }
                    else
                    {
                        axisX.navbl = m_viewXY.natrc;
                        m_rd.SetClipRect(axisX.navbl);

                        DrawIntensitySeriesOfAxisX(axisX, axisX.m_dMinimum, axisX.m_dMaximum, 0, axisX.m_dMinimum, 1, hasOverlappingScaleBreak);

                        m_rd.SetClipRect(RectangleRD.Empty);
                    }
                }
            }

            if (drawMap)
            {
                m_rd.SetClipRect(m_viewXY.natrc);

                if (map.natwb.m_bReversed ^ map.natwa.m_bReversed)
                {
                    m_rd.SetRenderState(RenderState.CullMode, ElvaRo.RenderingDefinitions.Cull.None);
                }
                else
                {
                    m_rd.SetRenderState(RenderState.CullMode, ElvaRo.RenderingDefinitions.Cull.Counterclockwise);
                }

                DrawMapToCurrentSurface(map, intensitySeriesBeforeLayer, map.naupq.Length - 1);
                DrawHighlightedMapItem(map);
            }
        }

        private void DrawMapGeometry()
        {
            // Each early return sets the dirty flag so the map is built again once the missing
            // part exists.
            if (m_viewXY == null)
            {
                lmtjv = true;
                return;
            }

            if (m_rd == null
                || !m_rd.IsValidDevice())
            {
                lmtjv = true;
                return;
            }

            if (m_viewXY.m_listXAxes == null)
            {
                lmtjv = true;
                return;
            }

            if (m_viewXY.m_listYAxes == null)
            {
                lmtjv = true;
                return;
            }

            Map map = m_viewXY.m_map;

            if (map == null)
            {
                lmtjv = true;
                return;
            }

            // A map of type None is not a failure, so the dirty flag is left as it is.
            if (map.m_mapType == Map.MapType.Off)
            {
                return;
            }

            // Layers are missing, so the map is rebuilt once; the second check stops if that still
            // gave no layers.
            if (map.naupq == null)
            {
                lmtjv = true;
                UpdateMapData();
            }

            if (map.naupq == null)
            {
                lmtjv = true;
                return;
            }

            if (map.natwa == null)
            {
                lmtjv = true;
                return;
            }

            if (map.natwb == null)
            {
                lmtjv = true;
                return;
            }

            // Here only the Y axis decides culling, unlike the intensity path, which looks at both
            // axes.
            if (map.natwb.m_bReversed)
            {
                m_rd.SetRenderState(RenderState.CullMode, ElvaRo.RenderingDefinitions.Cull.None);
            }
            else
            {
                m_rd.SetRenderState(RenderState.CullMode, ElvaRo.RenderingDefinitions.Cull.Counterclockwise);
            }

            if (map.m_drawOptimization == Map.RenderingOptimization.CombinedLayers)
            {
                m_rd.SetClipRect(m_viewXY.natrb);
                DrawMapAsCached(map, 0, map.naupq.Length - 1);
            }
            else
            {
                m_rd.SetClipRect(m_viewXY.natrc);
                DrawMapAsNonOptimized(map);
            }

            // Culling is set back to counterclockwise so later drawing starts from the default
            // state.
            m_rd.SetRenderState(RenderState.CullMode, ElvaRo.RenderingDefinitions.Cull.Counterclockwise);
        }

        // DrawMapAsNonOptimized, DrawMapAsCached, DrawHighlightedMapItem; DrawMapBackground / DrawMapToCurrentSurface / DrawMapPointsToCurrentSurface /
        // DrawGraphBackground / DrawRegion = DrawMapBackground / DrawMapToCurrentSurface / DrawMapPointsToCurrentSurface / DrawGraphBackground / DrawRegion (LightningChart.MapDrawing, same parameters and steps); m_iClientSizeW/H =
        // lmtct/lmtcs; the view's m_drawRoundGraphRect(Inside) = natrb/natrc; Map m_surfaceGeometry / m_aLayers / m_mouseOverMapItem / m_mouseOverLayer = naupo
        // / naupq / nvkjn / nvkjo, m_bLayerLineVisible = nvkjq; Line m_ddDrawData = naupl; m_fillBlinkOnMap / m_colorFillBlinkOnMap / m_iActiveEffectCount =
        // lmtcm / lmtca / lmtcq; DisposeTexture(ref id) = ChartExtensions.ReleaseRendererObject(ref id).
        private void DrawMapAsNonOptimized(Map map)
        {
            if (m_viewXY == null)
            {
                return;
            }

            if (m_rd == null
                || !m_rd.IsValidDevice())
            {
                return;
            }

            if (map == null)
            {
                return;
            }

            DrawMapBackground(map);
            DrawMapToCurrentSurface(map, 0, map.naupq.Length - 1);
            DrawHighlightedMapItem(map);
        }

        private void DrawMapAsCached(Map map, int startLayer, int endLayer)
        {
            if (map == null)
            {
                return;
            }

            if (lmtct == 0
                || lmtcs == 0)
            {
                return;
            }

            var destinationRect = new RectangleRD(m_viewXY.natrc.Location, m_viewXY.natrc.Size);

            // A non-negative handle means a cached combined image exists and is reused. If the
            // copy fails, the texture is freed so the next frame builds it again.
            if (0 <= map.naupo)
            {
                if (m_rd.DrawMapTexture(map.naupo, 0, 0, lmtct, lmtcs, ref destinationRect))
                {
                    DrawHighlightedMapItem(map);
                }
                else
                {
                    this.ReleaseRendererObject(ref map.naupo);
                }
            }
            else
            {
                map.naupo = m_rd.CreateNewRenderTarget(lmtct, lmtcs);
                int iOldRenderTarget = m_rd.GetRenderTarget();
                m_rd.SetRenderTarget(0, ref map.naupo, false);

                m_rd.Clear(ColorRD.Transparent, 0.0f, 0);

                RectangleRD rectTemp = new RectangleRD(m_viewXY.natrb.Location, m_viewXY.natrb.Size);

                // The graph rectangle is moved by one pixel up and left only while drawing the
                // background into the target, then put back, so the background lines up when the
                // texture is copied back.
                m_viewXY.natrb = new RectangleRD(m_viewXY.natrb.X - 1,
                    m_viewXY.natrb.Y - 1,
                    m_viewXY.natrb.Width,
                    m_viewXY.natrb.Height);

                DrawGraphBackground();

                m_viewXY.natrb = rectTemp;

                DrawMapBackground(map);

                m_rd.SetClipRect(m_viewXY.natrb);

                DrawMapToCurrentSurface(map, startLayer, endLayer);

                // Map points go into the cache only when the whole map is cached with nothing
                // drawn between layers.
                if (map.m_drawOptimization == Map.RenderingOptimization.CombinedLayers && (map.m_iRenderIntensitySeriesBeforeLayerIndex == -1))
                {
                    DrawMapPointsToCurrentSurface(map);
                }

                m_rd.EnableAntiAlias(false);

                // The old render target is restored before the cached texture is drawn to the
                // screen; the local is then set to -1 to mark it as given back.
                m_rd.SetRenderTarget(0, ref iOldRenderTarget, true);
                iOldRenderTarget = -1;

                if (m_rd.DrawMapTexture(map.naupo, 0, 0, lmtct, lmtcs, ref destinationRect))
                {
                    DrawHighlightedMapItem(map);
                }
                else
                {
                    this.ReleaseRendererObject(ref map.naupo);
                }
            }
        }

        private void DrawHighlightedMapItem(Map map)
        {
            if (map.nvkjn != null)
            {
                m_rd.SetClipRect(m_viewXY.natrc);

                if (map.nvkjn is ElvaRo.WinForms.Charting.Maps.Region)
                {
                    if (map.m_mouseOverHighLight == Highlight.Blink)
                    {
                        // Blink highlighting raises the active effect count each frame so
                        // redrawing keeps going while the blink lasts.
                        lmtcm.m_color = lmtca;
                        lmtcq++;
                    }
                    else if (map.m_mouseOverHighLight == Highlight.Simple)
                    {
                        lmtcm.m_color = map.m_colorSimpleHighlight;
                    }

                    DrawRegion(map, map.nvkjo, false, map.nvkjq, true, map.nvkjn as ElvaRo.WinForms.Charting.Maps.Region);
                }
                else if (map.nvkjn is ElvaRo.WinForms.Charting.Maps.Line)
                {
                    if (map.m_mouseOverHighLight == Highlight.Blink)
                    {
                        lmtcq++;
                    }
                    ElvaRo.WinForms.Charting.Maps.Line highLightedLine = map.nvkjn as ElvaRo.WinForms.Charting.Maps.Line;

                    int iNewColor = lmtcm.m_color.ToArgb();
                    int iDdCount = highLightedLine.naupl.Length;
                    for (int i = 0; i < iDdCount; i++)
                    {
                        // Vertex colors are changed to the highlight color only for this draw,
                        // then the returned old color is put back so the line's stored data stays
                        // as it was.
                        int tempOldColor = m_rd.ChangeVerticeColors2D(highLightedLine.naupl[i], iNewColor);
                        m_rd.DrawWithDrawData(highLightedLine.naupl[i]);
                        m_rd.ChangeVerticeColors2D(highLightedLine.naupl[i], tempOldColor);
                    }
                }
            }
        }

        // PanMapDrawData: LightningChart.MapData's map-line refresh moves the kept line stamps by the map's pan step (Map nvkjv/nvkjw =
        // m_iPanningAmountX/Y, set by the drag statements).
        private void PanMapDrawData(ElvaRo.RenderingEngine.DrawData[] renderables, float dX, float dY)
        {
            if (renderables == null || m_rd == null)
            {
                return;
            }
            for (var index = 0; index < renderables.Length; index++)
            {
                if (renderables[index] != null)
                    m_rd.PanDrawData(renderables[index], dX, dY);
            }
        }

        // MakeClipAreasDrawDataGDI, under the name the GDI passes call (MakeClipAreasDrawDataGdi: LightningChart.VerticalBarsGdi bars, LightningChartWin bands; its engine counterpart is
        // LanneRen.XGridsAndMargins GetClipAreaForSeriesCache). CombineClipAreas / m_aCombinedClipAreas = DetermineClipAreas / naukf, the series' m_axisX / m_axisY = natkp / natkq,
        // AxisX.ValuesToCoordsNonDPI = ValuesToCoordsPx (AxisX:1296), AxisY.ValuesToCoords = CreateCoordinates (AxisY:888, same four parameters),
        // VerifyCoord = ClampPixelRange (LanneRen.XGridsAndMargins:270), the view's m_drawRoundGraphRect = natrb.
        private ElvaRo.RenderingEngines.Gdi.DrawDataGdi MakeClipAreasDrawDataGdi(SeriesBaseXY series,
            double xMin, double xMax, float graphSegmentTop, float graphSegmentHeight)
        {
            series.DetermineClipAreas();
            if (series.naukf == null ||
                series.natkp == null ||
                series.natkq == null)
            {
                return null;
            }
            ClipArea[] aClipAreas = series.naukf.ToArray();

            int iCount = aClipAreas.Length;
            if (iCount == 0)
            {
                return null;
            }

            double yMin = series.natkq.m_dMinimum;
            double yMax = series.natkq.m_dMaximum;

            ElvaRo.RenderingEngines.Gdi.DrawDataGdi dd = new ElvaRo.RenderingEngines.Gdi.DrawDataGdi(ElvaRo.RenderingEngines.Gdi.DrawDataGdi.DDType.RectList);

            double[] aValuesX = new double[iCount * 2];
            double[] aValuesY = new double[iCount * 2];
            int iValueX = 0;
            int iValueY = 0;
            for (int i = 0; i < iCount; i++)
            {
                double dBegin = aClipAreas[i].m_Begin;
                double dEnd = aClipAreas[i].m_End;
                ClipDirection enClipDir = aClipAreas[i].m_ClipDirection;

                if (enClipDir == ClipDirection.X)
                {
                    // An area lying entirely beyond one end of the visible range is left out.
                    if (dBegin < xMin && dEnd < xMin)
                    {
                        continue;
                    }
                    if (dBegin > xMax && dEnd > xMax)
                    {
                        continue;
                    }
                    aValuesX[iValueX++] = dBegin;
                    aValuesX[iValueX++] = dEnd;
                }
                else if (enClipDir == ClipDirection.Y)
                {
                    if (dBegin < yMin && dEnd < yMin)
                    {
                        continue;
                    }
                    if (dBegin > yMax && dEnd > yMax)
                    {
                        continue;
                    }
                    aValuesY[iValueY++] = dBegin;
                    aValuesY[iValueY++] = dEnd;
                }
            }

            float[] aCoordsX = null;
            float[] aCoordsY = null;

            // Each kept area gives two corner points, so the counts are always even.
            ElvaRo.RenderingDefinitions.PointFloat[] v = new ElvaRo.RenderingDefinitions.PointFloat[(iValueX + iValueY) / 2 * 2];
            int vi = 0;

            if (iValueX > 0)
            {
                if (iValueX != iCount * 2)
                {
                    Array.Resize(ref aValuesX, iValueX);
                }
                aCoordsX = series.natkp.ValuesToCoordsPx(aValuesX, xMin, xMax);

                float left, right;
                for (int xi = 0; xi < iValueX; xi += 2)
                {
                    // Begin and end may come in either order, so the smaller coordinate is the near edge.
                    if (aCoordsX[xi] < aCoordsX[xi + 1])
                    {
                        left = aCoordsX[xi];
                        right = aCoordsX[xi + 1];
                    }
                    else
                    {
                        left = aCoordsX[xi + 1];
                        right = aCoordsX[xi];
                    }
                    ClampPixelRange(ref left, ref right);
                    v[vi].X = left;
                    // X areas reach one pixel past the top and bottom so no edge row is left uncovered.
                    v[vi++].Y = m_viewXY.natrb.Top - 1;
                    v[vi].X = right;
                    v[vi++].Y = m_viewXY.natrb.Bottom + 1;
                }
            }

            if (iValueY > 0)
            {
                if (iValueY != iCount * 2)
                {
                    Array.Resize(ref aValuesY, iValueY);
                }
                // Y values are mapped inside the series' own segment.
                aCoordsY = series.natkq.CreateCoordinates(aValuesY, graphSegmentTop, graphSegmentHeight, false);

                float top, bottom;
                for (int yi = 0; yi < iValueY; yi += 2)
                {
                    if (aCoordsY[yi] < aCoordsY[yi + 1])
                    {
                        top = aCoordsY[yi];
                        bottom = aCoordsY[yi + 1];
                    }
                    else
                    {
                        top = aCoordsY[yi + 1];
                        bottom = aCoordsY[yi];
                    }
                    ClampPixelRange(ref top, ref bottom);
                    v[vi].X = m_viewXY.natrb.Left - 1;
                    v[vi++].Y = top;
                    v[vi].X = m_viewXY.natrb.Right + 1;
                    v[vi++].Y = bottom;
                }
            }

            dd.m_points = new List<ElvaRo.RenderingDefinitions.PointFloat>(v);
            dd.m_brush = new System.Drawing.SolidBrush(System.Drawing.Color.White);

            return dd;
        }

        // m_fTriangleEdgeInc; IntensityGridSeries reads it.
        internal static float m_fTriangleEdgeInc = 1.0f;

        // The tile layers' copyright links, filled below (LanneRen.AttributionLink's ClickOnAttributionText opens them when the map credit is clicked).
        internal List<string> lmtln = new List<string>();

        // DrawMapPoweredByText; text style m_fontRef / m_color = FontReference / m_colorRD, SharedFont.ToPlatFont =
        // ChartExtensions.ToFont, annotation m_aIsDrawDataDirty = navfi (per sweep page), DrawAnnotation = DrawAnnotationXY
        // (same seven parameters)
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

                var copyrightInformation = m_viewXY.m_map.sqsaa();

                if (bSatelliteData && !bStreetData)
                    strMapPowered = global::tcxcn.pwimw(43122) + copyrightInformation.Item1;
                if (bStreetData)
                {
                    if (bSatelliteData)
                        strMapPowered = global::tcxcn.pwimw(43106) + copyrightInformation.Item1;
                    else
                        strMapPowered = global::tcxcn.pwimw(43093) + copyrightInformation.Item1;
                }

                lmtln.Clear();
                if (!string.IsNullOrEmpty(copyrightInformation.Item3))
                    lmtln.AddRange(copyrightInformation.Item3.Split('\n'));

                // Nothing else creates the credit annotation: it is made on the first frame that shows licensed tiles.
                if (m_annotationMapPowered == null)
                    m_annotationMapPowered = new Annotations.AnnotationXY(m_viewXY, m_viewXY.m_listXAxes != null && m_viewXY.m_listXAxes.Count > 0 ? m_viewXY.m_listXAxes[0] : null, m_viewXY.m_listYAxes != null && m_viewXY.m_listYAxes.Count > 0 ? m_viewXY.m_listYAxes[0] : null);
                m_annotationMapPowered.m_strText = strMapPowered;

                if (m_annotationMapPowered != null)
                {
                    if (m_annotationMapPowered.m_textStyle.FontReference != null)
                        m_annotationMapPowered.m_textStyle.FontReference.Dispose();

                    m_annotationMapPowered.m_textStyle.m_font = DefaultFonts.Create(FontUsage.AnnotationMapPowered);
                    m_annotationMapPowered.m_textStyle.FontReference = m_annotationMapPowered.m_textStyle.m_font.ToFont(null);
                    m_annotationMapPowered.m_locationCoordSystem = CoordinateSystem.ScreenCoordinates;
                    m_annotationMapPowered.m_sizing = AnnotationXYSizing.ScreenCoordinates;
                    m_annotationMapPowered.m_shadow.m_bVisible = false;
                    m_annotationMapPowered.m_textStyle.m_colorRD = ColorRD.Black;
                    m_annotationMapPowered.m_textStyle.m_shadow.m_style = TextShadowStyle.HighContrast;
                    m_annotationMapPowered.m_textStyle.m_shadow.m_contrastColor = ColorRD.FromArgb(100, 255, 255, 255);
                    m_annotationMapPowered.m_bAllowDragging = false;
                    m_annotationMapPowered.m_bUserInteraction = false;
                    m_annotationMapPowered.m_fill.m_enumStyle = RectFillStyle.None;
                    m_annotationMapPowered.m_bBorderVisible = false;
                    m_annotationMapPowered.m_lineStyleArrow.natja = ColorRD.Transparent;
                    m_annotationMapPowered.m_axisX = (m_viewXY.m_listXAxes != null ? m_viewXY.m_listXAxes[0] : null);
                    this.m_annotationMapPowered.ChangeParentChartNode(m_viewXY);
                }

                RectangleRD textRect = lmtgt(m_annotationMapPowered.m_strText, m_annotationMapPowered.m_textStyle.m_font);

                m_annotationMapPowered.m_sizeScreenCoords = new SizeDoubleXY(m_annotationMapPowered,
                                                                             (textRect.Width + 5),
                                                                             (textRect.Height + 5));

                float fMapPoweredX =
                    (float)(this.lmtct - this.m_viewXY.m_iMarginRight - this.m_annotationMapPowered.m_sizeScreenCoords.m_dWidth / 2.0 - 5);

                float fMapPoweredY = this.lmtcs - this.m_viewXY.m_iMarginBottom - textRect.Height / 2.0f - 5;

                m_annotationMapPowered.m_pnLocationScreenCoords = new PointDoubleXY(m_annotationMapPowered, fMapPoweredX, fMapPoweredY);
                m_annotationMapPowered.navfi[0] = true;
                DrawAnnotationXY(m_annotationMapPowered.m_axisX.m_dMinimum,
                               m_annotationMapPowered.m_axisX.m_dMaximum,
                               0, 1, RectangleRD.Empty, m_annotationMapPowered, null);
            }
        }

        /// <summary>
        /// Narrows the axis clip to the Y axis's segment when the series is limited to its segment
        /// and the layout is stacked or segmented. The segment spans either the inner graph width
        /// or the visible range's width, depending on whether the border renders behind series. On
        /// sweep page 0 with a valid visible-range index, the result is also intersected with that
        /// range's rectangle. A width of zero or less means there is nothing to draw.
        /// </summary>
        private RectangleRD CreateClipRectForBlockSeries(AxisX axisX, int sweepPageIndex, RectangleRD rectClipOrig, YAxesLayout yAxesLayout, BlockSeriesBase ls,
                                                         Lcal axisRange, int iVisibleRangeCount, float fSegmentTop, float fSegmentHeight)
        {
            RectangleRD rectClip = rectClipOrig;

            if (ls.m_eLimitYToSegment == LimitYToSegment.Clip || ls.m_bLimitYToStackSegment)
            {
                if (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented)
                {
                    RectangleRD rectClipInter;

                    if (!m_viewXY.Border.m_RenderBehindSeries)
                    {
                        rectClipInter = new RectangleRD(
                            m_viewXY.natrc.Left, fSegmentTop,
                            m_viewXY.natrc.Width, fSegmentHeight);
                    }
                    else
                    {
                        rectClipInter = new RectangleRD(axisRange.oqoit.X, fSegmentTop,
                            axisRange.oqoit.Width, fSegmentHeight);
                    }

                    rectClipInter.Intersect(rectClipOrig);
                    rectClip = rectClipInter;
                }
            }

            if (sweepPageIndex == 0 && 0 <= axisX.navbn && axisX.navbn < iVisibleRangeCount)
            {
                RectangleRD rectClipWithVisibleRange = axisRange.oqoit;
                rectClipWithVisibleRange.Intersect(rectClip);
                rectClip = rectClipWithVisibleRange;
            }

            return rectClip;
        }

        // MeasureTextInternal, under the name LightningChart.ScrollBarsAndMessages's RenderCustomMessage calls (ibilq).
        internal PointInt ibilq(string text, ElvaRo.RenderingDefinitions.SharedFont font)
        {
            if (lmtgt == null)
                return new PointInt(0, 0);
            ElvaRo.RenderingDefinitions.RectangleRD rRes = lmtgt(text, font);
            // This path uses the measure delegate directly, without the device or readiness checks
            // and without DPI scaling.
            return new PointInt((int)rRes.Width, (int)rRes.Height);
        }

        internal bool IsDesignMode()
        {
            // Any call from a thread other than the control's is treated as design mode as well
            // (Dispatcher.CheckAccess / DesignerProperties in WinForms terms).
            return InvokeRequired || DesignMode;
        }

		void SizeChangedInt()
		{
			lmtbw = true;
			if (lmtbt != null)
				lmtbt.SetControlSize(lmtcu, lmtcv);
		}

        // DrawXYChartGDI; RenderDeviceGDIPlus = gtawf (its ctor takes the context and the chart), UpdateEngineDelegates(dev) = CreateMeasureDelegates (LanneRen.ViewsAndUpdates:909), m_bExportBitmapsWithSVG = gtawf.hjszj
        // (the bool after the destination field). ViewXY CalculateXAxisHeights(w, measure) / CalculateYAxisWidths(w, measure) / YAxisSegmentCheckAndUpdate =
        // StartBuildingRectAnglesYOffsetsScaleFactors(w, measure, true) (sums the visible X axes' heights into natra = m_fTotalXAxisHeight, resetting their cached sizes first) /
        // StartBuildingRectAnglesYOffsetsScaleFactorsY(measure) / FindLastUnsegmentedYAxis (same body), the calls LanneRen.MainRender's D3D layout makes at the same steps; m_iVisibleXAxisCount /
        // m_iVisibleYAxisCount = lmtlb / lmtlh.
        // DrawLegendBoxViewXYGDI = ibiqt(true) (LightningChart.LegendBoxLayout:171, the XY legend pass; its export flag selects the GDI device as LanneRen.MainRender's ibiqt(false) calls select the engine).
        // DrawGraphBorderGDI = DrawMarginBorder (LightningChart.TitlesAndBackground:548, the GDI outline of the graph rectangle in the margin border's colour, solid, mitered, no antialiasing).
        // DrawXAxesGDI() = RenderXAxes(false) (LanneRen.XAxes:23, the X-axis pass with the GDI device when its flag is false; LanneRen.MainRender calls it with true for the engine); DrawYAxesGDI(axes,
        // grid) = RenderYAxes(axes, grid, false) (the Y-axis pass LanneRen.MainRender calls as RenderYAxes(..., true) for the engine).
        // The GDI notices DrawEvaluationNagGdi / DrawAcademicNagGdi / DrawSubscriptionEndedNagGdi = LanneRen.AnnotationsAndExport ibiin / ibiip / ibiir (on DrawOverlayLabelGdi = DrawOverlayLabelGDI).
        /// <summary>
        /// Draws the XY view through the GDI+ render device for print, SVG export or bitmap
        /// targets. The order matters: layout (margins, axis sizes, legends), then clearing or
        /// transform, then background, maps, grids behind series, series pages, grids in front,
        /// axes, titles, legends and notices. The finally block always runs the finalization step,
        /// including on every early return.
        /// </summary>
        private void DrawXYChartGDI(global::gtawb context)
        {
            if (m_viewXY == null)
                return;

            // Sub-node owners are set before the axis lists are read, so the nodes created or
            // replaced since the last frame point back to this chart.
            m_viewXY.ChangeParentChartNode(this);

            // Nothing can be laid out without at least one X axis and one Y axis.
            if (m_viewXY.m_listXAxes == null || m_viewXY.m_listXAxes.Count < 1 ||
                m_viewXY.m_listYAxes == null || m_viewXY.m_listYAxes.Count < 1)
                return;

            ChartUpdateTypes enumUpdateType;
            ibijb(out enumUpdateType);

            if (m_renderOptions != null)
                m_renderOptions.UpdateType = enumUpdateType;

            ibigv();

            // The previous destination is kept so the finalization step can use it, while
            // m_destinationGDI takes the new context's destination for this frame.
            Destination destinationGDI = lmtcg;
            try
            {
                lmtlq = new gtawf(context, this);
                CreateMeasureDelegates(lmtlq);
                lmtcg = context.botgm;

                if (m_viewXY.m_autoLabelLocator != null)
                    m_viewXY.m_autoLabelLocator.m_bRecalculate = true;

                // Bitmaps are not embedded in SVG output on this path.
                lmtlq.hjszj = false;

                lmtlu = RectangleRD.Empty;

                ClearMarginSourceObjectData();

                // The title height is measured once and cached. A negative value means it has not been measured yet. A title dragged by
                // the user keeps its own placement. (m_fAxisTitleSize = the title's measured size natzw, (-1, -1) until measured;
                // LanneRen.MainRender:623 makes the same test)
                if (m_title != null && m_title.m_bVisible && !m_title.m_bDraggedByUser && m_title.natzw.Height < 0.0f)
                    m_title.natzw = AxisBase.CalculateSizeOfString(m_title.m_strTitleText, m_title.m_font, m_title.m_dAngle, lmtgt);


                // The margins are truncated to whole pixels and written to both the locals and the
                // view, because the axis and margin code reads them from the view.
                int iMarginLeft = m_viewXY.m_iMarginLeft = m_viewXY.m_margins.Left;
                int iMarginRight = m_viewXY.m_iMarginRight = m_viewXY.m_margins.Right;
                int iMarginTop = m_viewXY.m_iMarginTop = m_viewXY.m_margins.Top;
                int iMarginBottom = m_viewXY.m_iMarginBottom = m_viewXY.m_margins.Bottom;

                m_viewXY.StartBuildingRectAnglesYOffsetsScaleFactors(lmtct - lmtkp - lmtkr, lmtgt, true);
                // Y axis widths are computed here and again after the Y axis caches are reset
                // below. The second pass runs after automatic margins are known.
                m_viewXY.StartBuildingRectAnglesYOffsetsScaleFactorsY(lmtgt);

                CalculateLegendBoxesLayoutsGDI();


                m_viewXY.natqy = m_viewXY.GetGraphSegmentInfo();


                // A non-negative return is the index of a Y axis with an invalid segment, which
                // aborts the frame.
                int iSegIndex = m_viewXY.FindLastUnsegmentedYAxis();
                if (iSegIndex >= 0)
                    throw new ChartException(this, MessageType.InvalidSegmentForYAxis, "Y-axis index: " + iSegIndex.ToString(), false);

                YAxesLayout enumYAxesLayout = YAxesLayout.Layered;
                if (m_viewXY.m_axisLayout != null)
                    enumYAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;

                m_viewXY.natqy = m_viewXY.GetGraphSegmentInfo();
                CalculateAutomaticMarginsForViewXY(lmtlb, lmtlh, iMarginLeft, iMarginRight, iMarginTop, iMarginBottom, true); // CalculateAutomaticMarginsForViewXY (its layout argument is the margin pass's flag, as LanneRen.MainRender passes)

                this.lmtbx = true;

                // For print, the drawing is shifted to the print rectangle, truncated to whole
                // pixels. On other targets the device is cleared and any old transform is removed.
                if (lmtcg == Destination.Print)
                {
                    if (lmtlq.hjsyz != null)
                        lmtlq.hjsyz.TranslateTransform(m_rectForVectorPrint.X, (float)((int)m_rectForVectorPrint.Y));
                    if (lmtlq.hjsza != null)
                        lmtlq.hjsza.TranslateTransform((float)(int)m_rectForVectorPrint.X, (float)((int)m_rectForVectorPrint.Y));
                }
                else
                {
                    lmtlq.dycla(lmtlu);

                    lmtlq.dyckr(m_iColorRenderDeviceClear);

                    if (lmtlq.hjsyz != null)
                        lmtlq.hjsyz.ResetTransform();

                    if (lmtlq.hjsza != null)
                        lmtlq.hjsza.ResetTransform();
                }


                if (m_viewXY.m_listYAxes != null)
                {
                    foreach (AxisY obj in m_viewXY.m_listYAxes ?? Enumerable.Empty<AxisY>())
                    {
                        // Cached Y axis layout values are dropped so they are recomputed with the
                        // margins of this frame. Custom ticks keep their grid.
                        obj.navdt = false;
                        obj.m_iLabelsDimensionsOnAxis = -1;
						if (!obj.m_bCustomTicksEnabled)
							obj.nauya = null; // m_aCreatedMajorGrid: the major values AxisY.CalculateMajorAxisLabels caches
					}
				}

				m_viewXY.StartBuildingRectAnglesYOffsetsScaleFactorsY(lmtgt);

                m_viewXY.PreUpdateMargins();

                m_viewXY.natrb = m_viewXY.anabg();


                // The stencil rectangles are remade every frame, because the graph and client
                // sizes can change. The old ones are disposed first.
                if (m_ddFillChartStencilGDI != null)
                    m_ddFillChartStencilGDI.Dispose();

                m_ddFillChartStencilGDI = lmtlq.dyckt(m_viewXY.natrb, 0.0, ColorRD.White, ColorRD.White, 0.0);

                if (m_ddFillWholeAreaGDI != null)
                    m_ddFillWholeAreaGDI.Dispose();

                m_ddFillWholeAreaGDI = lmtlq.dyckt(new RectangleRD(0.0f, 0.0f, (float)lmtct, (float)lmtcs), 0.0, ColorRD.White, ColorRD.White, 0.0);

                // A zero or negative graph area cannot be drawn. The legend can still be drawn,
                // and the message is shown only when margins are not automatic and the control has
                // a real size.
                if (m_viewXY.natrb.Width <= 0.0f || m_viewXY.natrb.Height <= 0.0f)
                {
                    if (this._featureNumbers[8] > 0)
                        ibiqt(true);

                    m_viewXY.natrb = m_viewXY.anabg();

                    if (!m_viewXY.m_axisLayout.m_bAutoAdjustMargins && 1 < lmtct && 1 < lmtcs)
                        ReportChartMessage(MessageSeverity.Information, MessageType.InvalidPropertySetting, this, "The margins rectangle size is negative. Can't render ViewXY. Check margins.", "", false, null);

                    RestoreYAxisProperties();
                    return;
                }

                m_viewXY.natqy = m_viewXY.GetGraphSegmentInfo();
                m_viewXY.m_iPreviousTimerRoundYAxisCount = m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes.Count : 0;
                m_viewXY.m_iPreviousTimerRoundXAxisCount = m_viewXY.m_listXAxes != null ? m_viewXY.m_listXAxes.Count : 0;

                m_viewXY.natrc.X = m_viewXY.natrb.X;
                m_viewXY.natrc.Y = m_viewXY.natrb.Y;
                m_viewXY.natrc.Width = m_viewXY.natrb.Width;
                m_viewXY.natrc.Height = m_viewXY.natrb.Height;

                byte[] aFeatureNumbers = this._featureNumbers;
                FillChartBackground();

                // If neither feature is enabled, only the background and the notice are drawn.
                if (aFeatureNumbers[8] <= 0 && aFeatureNumbers[9] <= 0)
                {
                    DrawChartGdiNagAndFinalization(destinationGDI, true);
                    RestoreYAxisProperties();
                    return;
                }

                FillGraphBackground();

                RectangleRD rectRoundGraphRectFrame = m_viewXY.natrb;

                if (lmtbt.m_tbMarginBorder.anglw())
                    DrawMarginBorder();

                // The inside rectangle is inset by one pixel on each side, so series do not cover
                // the thin frame. The graph rectangle moves by one pixel but shrinks by only one.
                // The frame copy saved above is put back for print.
                m_viewXY.natrc.X = m_viewXY.natrb.X + 1.0f;
                m_viewXY.natrc.Y = m_viewXY.natrb.Y + 1.0f;
                m_viewXY.natrc.Width = m_viewXY.natrb.Width - 2.0f;
                m_viewXY.natrc.Height = m_viewXY.natrb.Height - 2.0f;
                m_viewXY.natrb.X = m_viewXY.natrb.X + 1.0f;
                m_viewXY.natrb.Y = m_viewXY.natrb.Y + 1.0f;
                m_viewXY.natrb.Width = m_viewXY.natrb.Width - 1.0f;
                m_viewXY.natrb.Height = m_viewXY.natrb.Height - 1.0f;

                lmtlq.dycla(m_viewXY.natrc);

                // The transform is saved before the map drawing, which may change it, and is
                // restored afterwards.
                System.Drawing.Drawing2D.Matrix matrixGDIOrig = null;
                if (m_dcGDI.botgm == Destination.FileSVG)
                    matrixGDIOrig = lmtlq.hjsza.Transform;
                else
                    matrixGDIOrig = lmtlq.hjsyz.Transform;


                // A true result ends this frame early, after restoring the Y axis settings.
                if (UpdateAspectRatioAxisRanges())
                {
                    RestoreYAxisProperties();
                    return;
                }


                bool bVisibleDrawingData = false;
                if (m_viewXY.m_listXAxes != null)
                {
                    foreach (AxisX axisX in m_viewXY.m_listXAxes ?? Enumerable.Empty<AxisX>())
                    {
                        axisX.CalculateAreas(lmtct, lmtcs, lmtkp, lmtkq, lmtkr, lmtks);
                        if (axisX.navbq.vumsz != null && 0 < axisX.navbq.vumsz.Count)
                            bVisibleDrawingData = true;
                    }
                }

                // If no X axis has a visible range on page 0, there is nothing to draw.
                if (!bVisibleDrawingData)
                {
                    RestoreYAxisProperties();
                    return;
                }


                bool bDrawIntensitySeries = true;

                if (m_viewXY.m_map != null && this._featureNumbers[9] > 0)
                {
                    CheckMapDDFreeingStatus();
                    this.lmtjv = true;
                    UpdateMapData();
                    DrawMapTileLayersGDI(false);

                    // A non-negative index means intensity series are drawn between map layers, so
                    // the normal intensity pass is switched off.
                    if (m_viewXY.m_map.m_iRenderIntensitySeriesBeforeLayerIndex < 0)
                    {
                        DrawMapGeometryGDI();
                    }
                    else
                    {
                        bDrawIntensitySeries = false;
                        // DrawMapGeometryWithIntensitySeriesGDI = RenderMapAndXAxes (LightningChart.MapAxesAndTitle, same bool and steps on the GDI device)
                        RenderMapAndXAxes(true);
                    }

                    DrawMapTileLayersGDI(true);
                    DrawMapPoweredByTextGDI();
                    this.lmtjv = true;
                }

                if (m_dcGDI.botgm == Destination.FileSVG)
                    lmtlq.hjsza.Transform = matrixGDIOrig;
                else
                    lmtlq.hjsyz.Transform = matrixGDIOrig;

                lmtlq.dycla(m_viewXY.natrc);

                if (m_viewXY.m_listXAxes != null)
                {
                    foreach (AxisX axisX in m_viewXY.m_listXAxes ?? Enumerable.Empty<AxisX>())
                    {
                        if (axisX.m_enumScrollMode == XAxisScrollMode.Triggering && axisX.m_triggering.m_staticXGridMajorOptions.m_bVisible)
                        {
                            if (axisX.m_triggering.m_staticXGridMinorOptions.m_bVisible && axisX.m_triggering.m_staticXGridMinorOptions.m_bBehind)
                                DrawStaticXGridMinorGDI(axisX);

                            if (axisX.m_triggering.m_staticXGridMajorOptions.m_bBehind)
                                DrawStaticXGridMajorGDI(axisX);
                        }

                        if (bDrawIntensitySeries == false && this._featureNumbers[9] > 0)
                            DrawMapPointsGDI(axisX);
                    }
                }



                // Sweeping axes draw their own grids per page, so the batch X grid drawing is used
                // only when no axis sweeps.
                bool bDrawAllXGridsInBackgroundOrFront = true;
                int iXCount = m_viewXY.m_listXAxes != null ? m_viewXY.m_listXAxes.Count : 0;
                for (int i = 0; i < iXCount; i++)
                {
                    if (m_viewXY.m_listXAxes[i].m_enumScrollMode == XAxisScrollMode.Sweeping)
                        bDrawAllXGridsInBackgroundOrFront = false;
                }

                if (m_viewXY.m_axisLayout.m_gridVisibilityOrder == GridVisibilityOrder.BackOfSeries)
                {
                    if (bDrawAllXGridsInBackgroundOrFront)
                        DrawXAxisGridsInBatchGDI(iXCount);

                    RenderYAxes(false, true, false);
                }

                // Bands and constant lines are marked as first-rendered again, because they may be
                // drawn once per page.
                if (m_viewXY.m_listBands != null)
                {
                    foreach (Band band in m_viewXY.m_listBands ?? Enumerable.Empty<Band>())
                        band.nauag = true;
                }

                if (m_viewXY.m_listConstantLineSeries != null)
                {
                    foreach (ConstantLine constantLine in m_viewXY.m_listConstantLineSeries ?? Enumerable.Empty<ConstantLine>())
                        constantLine.nauag = true;
                }

                RefreshAnnotations();

                lmtde = lmtkp;
                lmtdf = lmtkr;


                // First pass: series and grids per axis, then static trigger grids drawn in front
                // of series.
                for (int iXIndex = 0; iXIndex < iXCount; iXIndex++)
                {
                    AxisX axisX = m_viewXY.m_listXAxes[iXIndex];

                    if (axisX != null)
                        axisX.ChangeParentChartNode(m_viewXY);

                    bool bSweep = axisX.m_enumScrollMode == XAxisScrollMode.Sweeping;
                    RenderPagesGDI(bDrawIntensitySeries, bDrawAllXGridsInBackgroundOrFront, iXIndex, axisX, bSweep);

                    if (axisX.m_triggering != null && axisX.m_triggering.m_staticXGridMajorOptions != null && axisX.m_triggering.m_staticXGridMajorOptions.m_bVisible)
                    {
                        if (axisX.m_triggering.m_staticXGridMinorOptions.m_bVisible && !axisX.m_triggering.m_staticXGridMinorOptions.m_bBehind)
                            DrawStaticXGridMinorGDI(axisX);

                        if (!axisX.m_triggering.m_staticXGridMajorOptions.m_bBehind)
                            DrawStaticXGridMajorGDI(axisX);
                    }
                }

                if (m_viewXY.m_axisLayout.m_gridVisibilityOrder == GridVisibilityOrder.FrontOfSeries)
                {
                    if (bDrawAllXGridsInBackgroundOrFront)
                        DrawXAxisGridsInBatchGDI(iXCount);
                    RenderYAxes(false, true, false);
                }

                RenderXAxes(false);
                RenderYAxes(true, false, false);

                // Y axis positions that were changed temporarily for layout are restored once per
                // frame.
                if (lmtlj)
                {
                    lmtlj = false;
                    for (int i = 0; i < lmtlh; i++)
                    {
                        AxisY axisY = lmtlf[i];
                        axisY.RestoreOriginalParameters();
                    }
                }


                RectangleRD curClip = lmtlq.dyckz();

                if (lmtcg == Destination.Print)
                {
                    m_viewXY.natrb = rectRoundGraphRectFrame;
                    if (lmtbt.m_tbMarginBorder.anglw())
                        DrawMarginBorder();
                }

                lmtlq.dycla(lmtlu);

                if (aFeatureNumbers[8] > 0)
                {
                    DrawSeriesTitlesGDI();
                    RenderAutoPlacedLabels();
                }

                // Second pass: only front annotations, drawn after the axes and titles so they sit
                // on top.
                for (int iXIndex = 0; iXIndex < iXCount; iXIndex++)
                {
                    AxisX axisX = m_viewXY.m_listXAxes[iXIndex];
                    RenderPagesGDI(bDrawIntensitySeries, bDrawAllXGridsInBackgroundOrFront, iXIndex, axisX, axisX.m_enumScrollMode == XAxisScrollMode.Sweeping, true);
                }

                if (m_viewXY.m_listPolygonSeries != null)
                {
                    foreach (PolygonSeries polygonSeries in m_viewXY.m_listPolygonSeries ?? Enumerable.Empty<PolygonSeries>())
                        polygonSeries.FreeDrawData(false);
                }

                if (aFeatureNumbers[8] > 0)
                {
                    // The legend layout is computed again, because the series drawing may have
                    // changed legend content.
                    CalculateLegendBoxesLayoutsGDI();
                    ibiqt(true);

                    RenderChartTitle(m_viewXY);
                }

                if (this.lmthp.Status == 1)
                {
                    if (lmtgr)
                        ibiir();
                    else if (lmthp.IsAcademic)
                        ibiip();
                }
                else if (this.lmthp.Status == 2)
                    ibiin();
            }
            finally
            {
                DrawChartGdiNagAndFinalization(destinationGDI, false);
            }
        }

        // LC_NAME
        // Internal field


        internal static string LC_NAME = "LanneRen® .NET";

        // AddAlpha, AddAlphaRD, under the name the chart calls (LanneRen.ApplyTheme.cs ApplyTheme ...);
        // ThemeBasics holds the same pair for the theme itself.
        internal Color WithAlpha(Color color, int Alpha)
        {
            return Color.FromArgb((byte)Alpha, color.R, color.G, color.B);
        }

        internal ElvaRo.RenderingDefinitions.ColorRD WithAlpha(ElvaRo.RenderingDefinitions.ColorRD color, int alpha)
        {
            return new ElvaRo.RenderingDefinitions.ColorRD((byte)alpha, color.R, color.G, color.B);
        }

        // RenderTitleState, under the name and member names that LanneRen.SeriesTitles.Uncalled.cs gives it.
        private enum _AutoPlacementStatus
        {
            NORM,               // Title state is set off
            NORMAUTO,           // Title has been dragged
            OFF,                // Using Index/Span settings
            LOCKED,             // Auto label locked over axis and graph
            ON,                 // AutoLabel free
        }

        public ThemeBasics CustomDynamicTheme
        {
            set 
            {
                m_CustomDynamicTheme = value;
                // The assigned theme and the dynamic theme are both tagged as custom, so a null
                // value throws here.
                m_CustomDynamicTheme.m_colorTheme = ColorTheme.CustomDynamicTheme;
                m_DynamicTheme.m_colorTheme = ColorTheme.CustomDynamicTheme;
            }
            get
            {
                return m_CustomDynamicTheme;
            }
        }

        // DrawLineCollectionsGDI, the GDI counterpart of DrawLineCollections (names as there). m_rdGDI = lmtlq with gtawf's member order
        // (SetClipRect dycla, ExcludeDrawDataFromStencil dyckf, ApplyStencil dycke, DrawWithDrawData dyckj, DisableStencil dyckg:
        // ClearStencil/ApplyStencil/ExcludeDrawDataFromStencil/DisableStencil = dyckd..dyckg), GDIRectFEmpty = RectangleRD.Empty,
        // m_dcGDI.m_destination = botgm, LineCollection FreeDrawData(int, bool) = mtuov, RebuildDrawDataGDI = muagh, m_ddLines0GDI/m_ddLines1GDI =
        // muafx/muafy, m_iActiveEffectCount = lmtcq, MakeClipAreasDrawDataGDI = MakeClipAreasDrawDataGdi.
        private void DrawLineCollectionsGDI(AxisX axisX, double xMinimum,
			double xMaximum, int sweepPageIndex, ElvaRo.RenderingDefinitions.RectangleRD clipRect, 
			bool behind, bool hasOverlappingScaleBreak)
		{
            // With no collection list or an empty one, there is nothing to draw.
            int n = (m_viewXY.m_listLineCollections != null) ? (m_viewXY.m_listLineCollections.Count) : (0);
            if (n < 1)
                return;

			bool bOverlappingScaleBreak = false;

            // Keep an unchanged copy of the incoming clip, because clipRect is reassigned per
            // collection.
            ElvaRo.RenderingDefinitions.RectangleRD clipRect0 = new ElvaRo.RenderingDefinitions.RectangleRD(clipRect.Location, clipRect.Size);
            YAxesLayout layout = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null)
                layout = m_viewXY.m_axisLayout.m_YAxesLayout;

            //draw directly to image file if chart destination is image
            bool drawToImage = (m_dcGDI.botgm != Destination.FileSVG) ? true : false;

            // Clear any clip left from earlier drawing so only the per-collection rectangle set
            // below limits these lines.
            lmtlq.dycla(RectangleRD.Empty);
            for (int i = 0; i < n; i++)
			{
                LineCollection lines = (LineCollection)(m_viewXY.m_listLineCollections[i]);
                if (lines != null)
                    lines.ChangeParentChartNode(m_viewXY);
				
				// Collections drawn behind and in front of other objects are handled in separate
				// calls. This keeps only the ones for the requested side.
				if (lines.m_bBehind == behind)
				{
					// Set X axis for LineCollection and check if the x axis index is OK.
					if (!m_viewXY.ContainsXAxisIndex(lines))
						throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "Invalid x-axis or index for LineCollection in when trying to draw.", false);

					// Set Y axis for LineCollection and check if the y axis index is OK.
					if (!m_viewXY.ContainsYAxisIndex(lines))
						throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "Invalid y-axis or index for LineCollection in when trying to draw.", false);

					if (lines.m_bVisible  && lines.m_iAssignXAxisIndex >= 0 && lines.m_iAssignYAxisIndex >= 0)
					{
                        if (lines.m_axisX == null || lines.m_axisY == null)
                            lines.ChangeParentChartNode(m_viewXY);

                        // Only collections bound to the X axis being drawn are handled in this
                        // pass.
                        if ((lines.m_axisX == axisX) && (bOverlappingScaleBreak == false))
                        {
                            AxisY axisY = lines.m_axisY;
                            if (axisY != null)
                            {
                                // Start again from the full clip for each collection, because an
                                // earlier one may have narrowed clipRect to its own segment.
                                clipRect = clipRect0;
                                float yTop, yHeight;
                                axisY.GetGraphSegmentTopAndHeight(out yTop, out yHeight);
                                if (lines.m_bLimitYToStackSegment)
                                {
                                    if (layout == YAxesLayout.Stacked || layout == YAxesLayout.Segmented)
                                    {
                                        // In stacked or segmented layouts, limit Y to this axis
                                        // segment. For example, a plot clip from 0 to 400 with a
                                        // segment at top 100, height 150 gives a clip band from
                                        // 100 to 250.
                                        clipRect = new ElvaRo.RenderingDefinitions.RectangleRD(clipRect0.Left, yTop, clipRect0.Width, yHeight);
                                        // Intersect so the segment band never reaches past the
                                        // plot clip.
                                        clipRect.Intersect(clipRect0);
                                    }
                                }

                                // A blinking highlight frees the draw data so it is rebuilt this
                                // frame. The effect counter records that an animation is still
                                // running.
                                if (lines.IsHighlighted() && lines.m_mouseHighlight == Highlight.Blink)
                                {
                                    lines.mtuov(sweepPageIndex, false);
                                    lmtcq++;
                                }

                                // Only page 0 (double buffering) and page 1 (sweeping) rebuild
                                // draw data. Any other index draws nothing.
                                if (sweepPageIndex == 0)		// DoubleBuffering.
                                    lines.muagh(xMinimum, xMaximum, 0);
                                else if (sweepPageIndex == 1)	// SweepingBuffering.
                                    lines.muagh(xMinimum, xMaximum, 1);

                                //SpeedLine data visibility check
                                bool notVisible = false;
                                // When the statistics are not valid, the collection is always
                                // drawn.
                                if (lines.m_stat.StatDataValid)
                                {
                                    // Skip the collection when its cached data bounds lie fully
                                    // outside the X range or the Y axis range. For example,
                                    // VisibleXMax 5 with xMinimum 10 means nothing would show, so
                                    // the draw is skipped.
                                    if ((lines.m_stat.VisibleXMax < xMinimum || lines.m_stat.VisibleXMin > xMaximum) ||
                                        (lines.m_stat.VisibleYMax < axisY.m_dMinimum || lines.m_stat.VisibleYMin > axisY.m_dMaximum))
                                        notVisible = true;
                                }
                                if (!notVisible)
                                {

                                    ElvaRo.RenderingEngines.Gdi.DrawDataGdi dDataGDI = null;
                                    // Use the draw data that matches the page just rebuilt. When
                                    // it is null, nothing is drawn.
                                    if (sweepPageIndex == 0 && lines.muafx != null)             // Drawing with buffering
                                        dDataGDI = lines.muafx;
                                    else if (sweepPageIndex == 1 && lines.muafy != null)        // Drawing to the SweepingSurface and to the normal surface
                                        dDataGDI = lines.muafy;
                                    if (dDataGDI != null)
                                    {
                                        // Order matters: for raster output the clip rectangle is
                                        // set before the exclusion stencil is built, and for SVG
                                        // only after it. The same clip then applies to the draw
                                        // call in both cases.
                                        if (drawToImage)
                                            lmtlq.dycla(clipRect);
                                        // Exclusion areas are cut out of the stencil in pixels of
                                        // this Y axis segment, so lines never appear inside them.
                                        if (lines.m_aClipAreas != null)
                                        {
                                            float yTop2, yHeight2;
                                            lines.m_axisY.GetGraphSegmentTopAndHeight(out yTop2, out yHeight2);
                                            ElvaRo.RenderingEngines.Gdi.DrawDataGdi clipDData = MakeClipAreasDrawDataGdi(lines, xMinimum, xMaximum, yTop2, yHeight2);
                                            lmtlq.dyckf(clipDData);
                                            lmtlq.dycke();
                                        }
                                        // SVG output gets its clip rectangle here, after the
                                        // stencil has been applied.
                                        if (!drawToImage)
                                            lmtlq.dycla(clipRect);
                                        lmtlq.dyckj(dDataGDI,true);
                                        if (lines.m_aClipAreas != null)
                                        {
                                            // Turn the stencil off right after drawing so its
                                            // exclusion areas do not mask the next collection or
                                            // later chart objects.
                                            lmtlq.dyckg();
                                        }
                                    }
                                }
                            }
						}
					}
				}
			}
		}

        // DrawConstantLinesGDI, the GDI counterpart of the engine pass DrawConstantLines (LightningChart.StockLinesAndBands), whose names it takes at the same statements:
        // OwnerAndChartValidAndAxesNotNull = opjyo, SetSubNodeOwners = ChangeParentChartNode, CheckAndUpdateSeriesX/YAxis = ContainsX/YAxisIndex,
        // RaiseBeforeSeriesRenderingEvent = opjyy, AxisX m_activeAxisRange (.ScaleBreakIndex, .DrawRectangle) = navbu (.oqois, .oqoit),
        // m_listScaleBreaks = navcc, m_rectClipSweepPage0/1 = navbl/navbm, HasOverlappingEnabledScaleBreaks = IsBrokenScale, AxisY ValueToCoord =
        // GetValueToCoordinatesConversionResult, ConstantLine m_bFirstRender / m_fLastRenderRectEndX / m_rectDraw / m_bIsDrawnHighlighted / m_ddLine
        // = nauag / nauah / m_lineRect / natjj / m_lineDrawData, LineStyle m_color / m_enumJointMitering = natja / natjn, pattern and anti-alias as
        // DrawConstantLines converts them, m_colorBlinkGradient / m_iActiveEffectCount = lmtby / lmtcq, m_iOrigMarginLeft/Right = lmtde/lmtdf,
        // m_iMarginLeft/Right / m_iClientSizeW = lmtkp/lmtkr/lmtct; GDI device m_rdGDI = lmtlq: MakeLineDrawData (10 parameters) = dycko,
        // ClearStencil dyckd, DrawDataAsStencil(rect) dyckb, ExcludeDrawDataFromStencil dyckf, ApplyStencil dycke, SetClipRect dycla,
        // DrawWithDrawData dyckj, DisableStencil dyckg; MakeClipAreasDrawDataGDI = MakeClipAreasDrawDataGdi.
        void DrawConstantLinesGDI(Axes.AxisX axisX, SeriesDrawingOrderFilter seriesDrawingOrderFilter, int sweepPageIndex, RectangleRD clipRect)
        {
            if (m_viewXY.m_listConstantLineSeries == null || m_viewXY.m_listConstantLineSeries.Count <= 0)
                return;
            // These stay at zero if no line is drawn. They also carry the last line's segment into
            // the clip-area call.
            float yGraphTop = 0.0f, yGraphHeight = 0.0f;
            float yValueCoord;
            // This flag is shared by all lines in the loop. Once a handler cancels one line, every
            // later line in the same call is skipped as well.
            bool bIsCancelled = false;
            YAxesLayout enumSecondaryYAxisLayout = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null)
            {
                enumSecondaryYAxisLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
            }
            foreach (ConstantLine constantLineSeries in m_viewXY.m_listConstantLineSeries)
            {
                if (constantLineSeries.m_iAssignXAxisIndex >= 0 && constantLineSeries.m_iAssignYAxisIndex >= 0 && constantLineSeries.m_bVisible)
                {
                    // A line with a lost owner or null axes is re-attached before its axes are
                    // checked.
                    if (!constantLineSeries.opjyo(m_viewXY))
                    {
                        constantLineSeries.ChangeParentChartNode(m_viewXY);
                    }
                    if (!m_viewXY.ContainsXAxisIndex(constantLineSeries))
                    {
                        throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "Invalid x-axis or index for ConstantLine when trying to draw.", false);
                    }
                    if (constantLineSeries.m_axisX == axisX)
                    {
                        if (!m_viewXY.ContainsYAxisIndex(constantLineSeries))
                        {
                            throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "Invalid y-axis or index for ConstantLine when trying to draw.", false);
                        }

                        AxisY axisYuse = constantLineSeries.m_axisY;

                        if (constantLineSeries.m_bIsBehind && seriesDrawingOrderFilter == SeriesDrawingOrderFilter.Behind ||
                            (!constantLineSeries.m_bIsBehind) && seriesDrawingOrderFilter == SeriesDrawingOrderFilter.OnFront)
                        {
                            AxisY axisY = constantLineSeries.m_axisY;
                            axisY.GetGraphSegmentTopAndHeight(out yGraphTop, out yGraphHeight);



                            constantLineSeries.opjyy(ref bIsCancelled);
                            if (!bIsCancelled)
                            {
                                float? ndClipLeft = null;
                                float? ndClipRight = null;

                                // The value -1 stands for "no scale break". A line is drawn across
                                // one range, and when breaks overlap each range continues where
                                // the previous one ended.
                                float scaleBreakWidth = -1f;
                                bool reversed = axisX.m_bReversed;
                                if (0 <= axisX.navbu.oqois)
                                {
                                    scaleBreakWidth = (float)axisX.navcc[axisX.navbu.oqois].m_dGap;
                                }

                                // By default the horizontal clip is the sweep page's own clip for
                                // the line's x-axis.
                                ndClipLeft = sweepPageIndex == 0 ? constantLineSeries.m_axisX.navbl.Left : constantLineSeries.m_axisX.navbm.Left;
                                ndClipRight = sweepPageIndex == 0 ? constantLineSeries.m_axisX.navbl.Right : constantLineSeries.m_axisX.navbm.Right;

                                bool bItHasScaleBreaksOverlap = axisX.IsBrokenScale(sweepPageIndex);


                                ElvaRo.RenderingEngines.Gdi.DrawDataGdi DD = null;

                                yValueCoord = (float)axisYuse.GetValueToCoordinatesConversionResult(constantLineSeries.m_dValue, yGraphTop, yGraphHeight);

                                if (axisX.navbu != null)
                                {
                                    // With overlapping breaks, each range's clip starts at the end
                                    // X stored by the previous range's draw (skipped on the very
                                    // first render). It then stores its own far edge for the next
                                    // range. On a reversed axis, left and right swap roles.
                                    if (bItHasScaleBreaksOverlap)
                                    {
                                        if (reversed)
                                        {
                                            if (!constantLineSeries.nauag)
                                                ndClipRight = constantLineSeries.nauah;
                                            ndClipLeft = (int)(axisX.navbu.oqoit.Left - scaleBreakWidth);
                                            constantLineSeries.nauah = (float)ndClipLeft;
                                        }
                                        else
                                        {
                                            if (!constantLineSeries.nauag)
                                                ndClipLeft = constantLineSeries.nauah;

                                            ndClipRight = axisX.navbu.oqoit.Right + scaleBreakWidth;
                                            constantLineSeries.nauah = (int)ndClipRight;
                                        }
                                    }
                                }





                                // Both branches build the same rectangle. Its height is the
                                // truncated line width, centred on the value: width 3 at y 50
                                // gives top 48 and height 3.
                                if (sweepPageIndex == 0)
                                {
                                    constantLineSeries.m_lineRect = new RectangleRD(lmtde, (int)(yValueCoord - constantLineSeries.m_lineStyle.m_dWidth / 2),
                                         lmtct - lmtde - lmtdf,
                                         (int)constantLineSeries.m_lineStyle.m_dWidth);
                                }
                                else
                                {
                                    constantLineSeries.m_lineRect = new RectangleRD(lmtde, (int)(yValueCoord - constantLineSeries.m_lineStyle.m_dWidth / 2),
                                         (lmtct - lmtde - lmtdf),
                                         (int)constantLineSeries.m_lineStyle.m_dWidth);
                                }

                                // Highlighted lines are drawn 2 px wider, in a colour halfway
                                // (50%) between the line colour and the highlight gradient colour.
                                if (constantLineSeries.IsHighlighted())
                                {
                                    float fHighlightWidthExtra = 0.0f;
                                    ColorRD colorRDHighlightEnd = (DefaultColors.SimpleHighlightGradient).ToColorRD();

                                    if (constantLineSeries.m_mouseHighlight == Highlight.Blink)
                                    {
                                        constantLineSeries.natjj = true;
                                        colorRDHighlightEnd = lmtby;
                                        // Every blinking line drawn adds to the active-effect
                                        // count, so the view knows effects are running.
                                        lmtcq++;
                                        fHighlightWidthExtra = 2.0f;
                                    }
                                    else
                                    {
                                        constantLineSeries.natjj = true;
                                        colorRDHighlightEnd = (DefaultColors.SimpleHighlightGradient).ToColorRD();
                                        fHighlightWidthExtra = 2.0f;
                                    }

                                    DD = lmtlq.dycko(new ElvaRo.RenderingDefinitions.PointFloat[] { new ElvaRo.RenderingDefinitions.PointFloat(lmtkp, yValueCoord), 
                                                           new ElvaRo.RenderingDefinitions.PointFloat(lmtct-lmtkr, yValueCoord) },
                                            false, (float)(constantLineSeries.m_lineStyle.m_dWidth + fHighlightWidthExtra),
                                            ChartExtensions.ToLineDash(constantLineSeries.m_lineStyle.m_enumPattern),
                                            constantLineSeries.m_lineStyle.m_iPatternScale,
                                            (ElvaRo.RenderingDefinitions.LineAntialias)constantLineSeries.m_lineStyle.m_enumAntiAliasing,
                                            constantLineSeries.m_lineStyle.natja.CalculateGradient(colorRDHighlightEnd, (50.0)).ToArgb(),
                                            constantLineSeries.m_lineStyle.natjn,
                                            true, false);
                                }
                                else
                                {
                                    constantLineSeries.natjj = false;
                                    DD = lmtlq.dycko(new ElvaRo.RenderingDefinitions.PointFloat[] { new ElvaRo.RenderingDefinitions.PointFloat(lmtkp, yValueCoord), 
                                                           new ElvaRo.RenderingDefinitions.PointFloat(lmtct-lmtkr, yValueCoord) },
                                            false, (float)constantLineSeries.m_lineStyle.m_dWidth,
                                            ChartExtensions.ToLineDash(constantLineSeries.m_lineStyle.m_enumPattern),
                                            constantLineSeries.m_lineStyle.m_iPatternScale,
                                            (ElvaRo.RenderingDefinitions.LineAntialias)constantLineSeries.m_lineStyle.m_enumAntiAliasing,
                                            constantLineSeries.m_lineStyle.natja.ToArgb(),
                                            constantLineSeries.m_lineStyle.natjn,
                                            true, false);
                                }

                                RectangleRD drawClip = clipRect;
                                // The page clip's vertical extent is kept, and only its horizontal
                                // span is replaced by the computed left and right.
                                drawClip.X = ndClipLeft.GetValueOrDefault();
                                drawClip.Width = (ndClipRight.GetValueOrDefault()) - (ndClipLeft.GetValueOrDefault());
                                // Cleared only after the clip was computed, so the first render
                                // still uses the page clip's left or right edge.
                                constantLineSeries.nauag = false;

                                RectangleRD finalClipRect;

                                if (constantLineSeries.m_bLimitYToStackSegment)
                                {
                                    // In Stacked or Segmented layout, the line is also limited to
                                    // its y-axis segment when it asks for it.
                                    if (enumSecondaryYAxisLayout == YAxesLayout.Stacked || enumSecondaryYAxisLayout == YAxesLayout.Segmented)
                                    {
                                        RectangleRD rectToTest = new RectangleRD(drawClip.Left, yGraphTop,
                                                                              drawClip.Width, yGraphHeight);
                                        rectToTest.Intersect(clipRect);
                                        finalClipRect = rectToTest;
                                    }
                                    else
                                        finalClipRect = drawClip;
                                }
                                else
                                    finalClipRect = drawClip;


                                // Clip areas are cut out of the horizontal clip by the stencil.
                                // The stencil is disabled again right after the line is drawn.
                                if (constantLineSeries.m_aClipAreas != null)
                                {
                                    lmtlq.dyckd();
                                    lmtlq.dyckb(drawClip);
                                    ElvaRo.RenderingEngines.Gdi.DrawDataGdi DDClipArea = MakeClipAreasDrawDataGdi(constantLineSeries, axisX.m_dMinimum, axisX.m_dMaximum, yGraphTop, yGraphHeight);
                                    lmtlq.dyckf(DDClipArea);
                                    lmtlq.dycke();
                                    DrawData.Dispose(DDClipArea);
                                }
                                lmtlq.dycla(finalClipRect);
                                lmtlq.dyckj(DD, true);
                                if (constantLineSeries.m_aClipAreas != null)
                                {
                                    lmtlq.dyckg();
                                }


                                // The line draw data is created on every frame and released here.
                                // Any cached line data is dropped as well.
                                DD.Dispose();
                                DrawData.DisposeAndNull(ref constantLineSeries.m_lineDrawData);
                            }

                        }
                    }
                }
            }

        }
    

        // DrawPolygonSeriesGDI, the GDI counterpart of DrawPolygonSeries (names as there: opjyo, ChangeParentChartNode, ContainsX/YAxisIndex,
        // HandleBorderedFilledTitleRemove, opjyy, oswrq, natrc, oswsa, naujz, naujx, nauka, naukc = m_aCoordsEdges, MakeClipAreasDrawDataGdi, ibimb);
        // CalculateDraggedTitleLocationGDI = LightningChart.TitlesAndBackground CalculateTitlePosition (same steps); GDI device MakeRectangle dyckt,
        // ClearStencil dyckd, AddDrawDataToStencil dyckc, MakeLineDrawData dyckn; m_fontGDIModified = PolygonSeriesTitle.m_scaledFont.
        private void DrawPolygonSeriesGDI(AxisX axisX, SeriesDrawingOrderFilter filter,
            double xMinimum, double xMaximum, int sweepPageIndex, RectangleRD clipRect)
        {
            // The background pass runs first in each frame, so clearing here resets the titles
            // queued in the previous frame exactly once per frame.
            if (filter == SeriesDrawingOrderFilter.OnlyBackgroundObjects)
            {
                // Only on the first time.
                m_viewXY.m_listPolygonSeriesTitles.Clear();
            }

            int iCount = m_viewXY.m_listPolygonSeries == null ? 0 : m_viewXY.m_listPolygonSeries.Count;
            if (iCount < 1)
            {
                return;
            }

            // A copy of the incoming clip is kept, because clipRect is reassigned for each series
            // and each one has to start from the full area.
            RectangleRD rdSeriesSegment = new RectangleRD(clipRect.Location, clipRect.Size);

            YAxesLayout enumYAxesLayout = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null)
            {
                enumYAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
            }

            for (int axisIndex = 0; axisIndex < iCount; axisIndex++)
            {
                PolygonSeries polygonSeries = m_viewXY.m_listPolygonSeries[axisIndex];

                // Series with a negative axis index are skipped without raising an error.
                if (polygonSeries.m_iAssignXAxisIndex >= 0 && polygonSeries.m_iAssignYAxisIndex >= 0)
                {

                    // Owners are re-linked before the axis check, so a series that was detached or
                    // moved between charts can still resolve its axes.
                    if (!polygonSeries.opjyo(m_viewXY))
                    {
                        polygonSeries.ChangeParentChartNode(m_viewXY);
                    }


                    if (!m_viewXY.ContainsXAxisIndex(polygonSeries))
                    {
                        throw new ChartException(this, MessageType.InvalidAxisIndexForSeries,
                            "Invalid x-axis or index for PolygonSeries in when trying to draw.", false);
                    }

                    if (!m_viewXY.ContainsYAxisIndex(polygonSeries))
                    {
                        throw new ChartException(this, MessageType.InvalidAxisIndexForSeries,
                            "Invalid y-axis or index for PolygonSeries in when trying to draw.", false);
                    }

                    if (polygonSeries.m_axisX != null && polygonSeries.m_axisY != null)
                    {
                        // This series was already drawn with filter (User's doing).
                        if (filter == SeriesDrawingOrderFilter.OnlyBackgroundObjects && polygonSeries.m_bBehind == false
                            || filter != SeriesDrawingOrderFilter.OnlyBackgroundObjects && polygonSeries.m_bBehind)
                        {
                            continue;
                        }

                        if (polygonSeries.m_bVisible == false)
                        {
                            // The title of a hidden series is taken off the locator, so its old
                            // slot is not kept during overlap placement.
                            m_viewXY.m_autoLabelLocator.HandleBorderedFilledTitleRemove(polygonSeries.m_title);
                            continue;
                        }
                        bool bUserCanceled = false;
                        polygonSeries.opjyy(ref bUserCanceled);
                        // The event is raised before the axis test, so handlers are called even
                        // for series that are drawn on another x-axis.
                        if (polygonSeries.m_axisX != axisX || bUserCanceled == true)
                        {
                            // This series is not assigned to the given axis.
                            continue;
                        }

                        float graphSegmentTop, graphSegmentHeight;
                        AxisY ayG = polygonSeries.m_axisY;

                        clipRect = rdSeriesSegment;
                        ayG.GetGraphSegmentTopAndHeight(out graphSegmentTop, out graphSegmentHeight);
                        // Stacked and segmented layouts give each y-axis its own band, and this
                        // option keeps the series inside that band. It is intersected with the
                        // full area so the band never goes outside it.
                        if (polygonSeries.m_bLimitYToStackSegment)
                        {
                            if (enumYAxesLayout == YAxesLayout.Stacked ||
                                enumYAxesLayout == YAxesLayout.Segmented)
                            {
                                // Position and size of the current YAxis segment.
                                clipRect = new RectangleRD(rdSeriesSegment.Left,
                                    (int)graphSegmentTop,
                                    rdSeriesSegment.Width,
                                    (int)graphSegmentHeight);
                                clipRect.Intersect(rdSeriesSegment);
                            }
                        }

                        // The draw data is rebuilt every frame from the current segment and
                        // x-range, because the coordinates depend on both.
                        polygonSeries.oswrq(graphSegmentTop, graphSegmentHeight, xMinimum, xMaximum, 0,
                            m_viewXY.natrc);
                        polygonSeries.m_bFireUserInteractiveEvent = true;

                        int iPageIndex = polygonSeries.oswsa();

                        if (polygonSeries.naujz)
                        {

                            // Without SVG output the clip is set before the stencil work. For SVG
                            // it is set only after the stencil has been applied.
                            bool bClipIsSet = m_dcGDI.botgm != Destination.FileSVG;

                            if (bClipIsSet)
                            {
                                lmtlq.dycla(clipRect);
                            }
                            if (polygonSeries.m_aClipAreas != null)
                            {
                                ElvaRo.RenderingEngines.Gdi.DrawDataGdi ddClipContent = MakeClipAreasDrawDataGdi(polygonSeries,
                                    xMinimum, xMaximum,
                                    graphSegmentTop, graphSegmentHeight);

                                // The stencil starts as the whole client area, and the clip-area
                                // rectangles are cut out of it, so the fill and border are hidden
                                // inside the clip areas.
                                ElvaRo.RenderingEngines.Gdi.DrawDataGdi ddStencil = lmtlq.dyckt(
                                    new RectangleRD(0, 0, lmtct, lmtcs), 0,
                                    ColorRD.White, ColorRD.White, 0);
                                lmtlq.dyckd();
                                lmtlq.dyckc(ddStencil);
                                lmtlq.dyckf(ddClipContent);
                                lmtlq.dycke();
                            }

                            if (!bClipIsSet)
                            {
                                lmtlq.dycla(clipRect);
                            }

                            // A series with no edge coordinates draws nothing, although its title
                            // is still placed.
                            if (polygonSeries.naukc != null && polygonSeries.naukc.Length != 0)
                            {
                                ElvaRo.RenderingEngines.Gdi.DrawDataGdi ddFill = new ElvaRo.RenderingEngines.Gdi.DrawDataGdi(ElvaRo.RenderingEngines.Gdi.DrawDataGdi.DDType.Polygon);
                                ddFill.AddPoints(polygonSeries.naukc);
                                ddFill.m_brush = new System.Drawing.SolidBrush(
                                    polygonSeries.m_fill.m_color.ToDrawingColor());
                                lmtlq.dyckj(ddFill);
                                if (polygonSeries.m_bBorderVisible)
                                {
                                    ElvaRo.RenderingEngines.Gdi.DrawDataGdi ddBorder = lmtlq.dyckn(polygonSeries.naukc,
                                        false, polygonSeries.m_lineStyle, true);
                                    lmtlq.dyckj(ddBorder);
                                    ddBorder.Dispose();
                                }
                                ddFill.Dispose();
                            }

                            // The stencil is cleared only when it was set, so the next series or
                            // the title is not masked.
                            if (polygonSeries.m_aClipAreas != null)
                            {
                                lmtlq.dyckd();
                            }

                            if (polygonSeries.m_title.m_bVisible)
                            {
                                // Overlap prevention needs both the title setting and the
                                // locator's global switch. A dragged title never goes through the
                                // locator.
                                bool bOverlapPrevention = polygonSeries.m_title.m_bAutoPlacement &&
                                                          m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement;

                                PolygonSeriesTitle polySeriesTitle = polygonSeries.m_title;
                                Alignment enumLoVertAlign = Alignment.Center;
                                Alignment enumLoHorizAlign = Alignment.Center;
                                ElvaRo.RenderingDefinitions.PointFloat pnLocation = new ElvaRo.RenderingDefinitions.PointFloat(0, 0);

                                bool bSeriesBorder = polySeriesTitle.m_border.m_style == BorderType.Outer;
                                float fBorderOffset = (float)polySeriesTitle.m_border.m_dWidth;
                                float fX = 0;
                                float fY = 0;
                                // Positions come from the fill bounds of the active page. An outer
                                // border pulls an edge-aligned title inward by the border width so
                                // it stays inside the frame.
                                if (polygonSeries.m_title.m_enumHorizAlign == PolygonTitleAlignmentHorizontal.Left)
                                {
                                    fX = polygonSeries.naujx[iPageIndex].Left;
                                    if (bSeriesBorder)
                                    {
                                        fX += fBorderOffset;
                                    }
                                }
                                else if (polygonSeries.m_title.m_enumHorizAlign == PolygonTitleAlignmentHorizontal.Right)
                                {
                                    fX = polygonSeries.naujx[iPageIndex].Left +
                                         polygonSeries.naujx[iPageIndex].Width;
                                    if (bSeriesBorder)
                                    {
                                        fX -= fBorderOffset;
                                    }
                                }
                                else if (polygonSeries.m_title.m_enumHorizAlign == PolygonTitleAlignmentHorizontal.Center)
                                {
                                    fX = polygonSeries.naujx[iPageIndex].Left +
                                         polygonSeries.naujx[iPageIndex].Width / 2;
                                    enumLoHorizAlign = Alignment.Center;
                                }
                                else if (polygonSeries.m_title.m_enumHorizAlign ==
                                         PolygonTitleAlignmentHorizontal.CenterOfGravity)
                                {
                                    fX = polygonSeries.nauka.X;
                                    enumLoHorizAlign = Alignment.Center;
                                }

                                if (polygonSeries.m_title.m_enumVertAlign == PolygonTitleAlignmentVertical.Top)
                                {
                                    fY = polygonSeries.naujx[iPageIndex].Top;
                                    enumLoVertAlign = Alignment.Far;
                                    if (bSeriesBorder)
                                    {
                                        fY += fBorderOffset;
                                    }
                                }
                                else if (polygonSeries.m_title.m_enumVertAlign == PolygonTitleAlignmentVertical.Bottom)
                                {
                                    fY = polygonSeries.naujx[iPageIndex].Top +
                                         polygonSeries.naujx[iPageIndex].Height;
                                    enumLoVertAlign = Alignment.Near;
                                    if (bSeriesBorder)
                                    {
                                        fY -= fBorderOffset;
                                    }
                                }
                                else if (polygonSeries.m_title.m_enumVertAlign == PolygonTitleAlignmentVertical.Center)
                                {
                                    fY = polygonSeries.naujx[iPageIndex].Top +
                                         polygonSeries.naujx[iPageIndex].Height / 2;
                                    enumLoVertAlign = Alignment.Center;
                                }
                                else if (polygonSeries.m_title.m_enumVertAlign ==
                                         PolygonTitleAlignmentVertical.CenterOfGravity)
                                {
                                    fY = polygonSeries.nauka.Y;
                                    enumLoVertAlign = Alignment.Center;
                                }
                                fX += polySeriesTitle.m_offset.m_iX;
                                fY += polySeriesTitle.m_offset.m_iY;
                                pnLocation = new ElvaRo.RenderingDefinitions.PointFloat(fX,
                                    fY);


                                SharedFont textFont = polySeriesTitle.m_font;
                                // The text is measured only when no measurement is cached. The
                                // result is overwritten a few lines later with the reduced font in
                                // any case.
                                if (polySeriesTitle.m_rectText == RectangleRD.Empty)
                                {
                                    polySeriesTitle.m_rectText = lmtgt(
                                        polySeriesTitle.m_strTitleText, textFont);
                                }

                                if (polySeriesTitle.m_bDraggedByUser)
                                {
                                    pnLocation = CalculateTitlePosition(polySeriesTitle, ref enumLoVertAlign, ref enumLoHorizAlign);
                                }

                                // Titles are drawn at 90% of the set font size. The reduced font
                                // is stored on the title so the later title drawing uses the same
                                // size.
                                SharedFont modifiedFont = new SharedFont(textFont, textFont.Size * 0.9f);
                                polySeriesTitle.m_scaledFont = modifiedFont;
                                polySeriesTitle.m_rectText = lmtgt(polySeriesTitle.m_strTitleText, modifiedFont);
                                BatchTextDrawItem batchTextDrawItem = new BatchTextDrawItem(
                                    polygonSeries,
                                    polySeriesTitle, polySeriesTitle.m_strTitleText,
                                    pnLocation,
                                    modifiedFont,
                                    polySeriesTitle.m_color,
                                    (ElvaRo.RenderingDefinitions.Alignment)enumLoHorizAlign,
                                    (ElvaRo.RenderingDefinitions.Alignment)enumLoVertAlign,
                                    polySeriesTitle.m_dAngle, ref polySeriesTitle.m_rectText);

                                batchTextDrawItem.m_rectFTextMeasured = lmtgt(
                                    polySeriesTitle.m_strTitleText, modifiedFont);

                                ElvaRo.RenderingDefinitions.PointFloat pnCenterOfMeasure = ibimb(batchTextDrawItem, lmtgt);
                                // The screen rectangle is centred on the computed centre of the
                                // text item, whatever the alignment, and then truncated to
                                // integers for hit testing and the locator.
                                RectangleRD rdTitleRectScreen = new RectangleRD(pnCenterOfMeasure.X - polySeriesTitle.m_rectText.Width / 2,
                                                                                pnCenterOfMeasure.Y - polySeriesTitle.m_rectText.Height / 2,
                                                                                polySeriesTitle.m_rectText.Width,
                                                                                polySeriesTitle.m_rectText.Height);
                                polySeriesTitle.m_rectDraw = new RectangleRD((int)rdTitleRectScreen.Left, (int)rdTitleRectScreen.Top, (int)rdTitleRectScreen.Width, (int)rdTitleRectScreen.Height);

                                if (bOverlapPrevention && polySeriesTitle.m_bDraggedByUser == false)
                                {
                                    m_viewXY.m_autoLabelLocator.AddSeriesTitle(new SeriesTitleLocation(batchTextDrawItem));
                                }
                                else
                                {
                                    m_viewXY.m_listPolygonSeriesTitles.Add(batchTextDrawItem);
                                }
                            }
                            else
                            {
                                m_viewXY.m_autoLabelLocator.HandleBorderedFilledTitleRemove(polygonSeries.m_title);
                            }
                        }
                        else
                        {
                            // Data invisible.
                            m_viewXY.m_autoLabelLocator.HandleBorderedFilledTitleRemove(polygonSeries.m_title);
                        }
                    }
                }
                
            }
        }

        // DrawPolygonSeriesTitleGDI: draws the titles queued by DrawPolygonSeriesGDI with their GDI font
        // (PolygonSeriesTitle.m_scaledFont), names as in DrawPolygonSeriesGDI above.
        private void DrawPolygonSeriesTitleGDI(RectangleRD clipRect,
            BatchTextDrawItem btdiText)
        {

            List<BatchTextDrawItem> titlesAndUnits = new List<BatchTextDrawItem>(9);

            PolygonSeries polygonSeries = btdiText.m_objectRelated as PolygonSeries;
            RenderingDefinitions.PointFloat pnLocation = btdiText.m_pnLocation;
            PolygonSeriesTitle title = polygonSeries.m_title;
            ElvaRo.RenderingDefinitions.Alignment enumLoVertAlign = btdiText.m_enumVerticalAlign;
            ElvaRo.RenderingDefinitions.Alignment enumLoHorizAlign = btdiText.m_enumHorizontalAlign;

            // m_rectDraw was worked out when the title was placed, so the fill box matches the
            // measured area of the reduced font.
            RectangleRD rectTextMeasured = title.m_rectDraw;
            // Center of text to draw.
            float fX = pnLocation.X;
            float fY = pnLocation.Y;
            SharedFont fontModified = title.m_scaledFont;
            
            DrawRectFillRotatedBorderedGDI(rectTextMeasured, new RenderingDefinitions.PointFloat(0.5f, 0.5f), title.m_fill, false, clipRect,
                title.m_dAngle, title.m_border.m_style.ToBorderKind(),
                (float)title.m_border.m_dWidth, title.m_border.m_color1, title.m_border.m_color2);

            if (title.m_shadow.m_style == TextShadowStyle.DropShadow)
            {
                RenderingDefinitions.PointFloat pnShadow = new RenderingDefinitions.PointFloat(fX + title.m_shadow.m_offset.m_iX,
                    fY + title.m_shadow.m_offset.m_iY);
                // The drop-shadow position is built from pnLocation both here and above, so a
                // dragged title gives the same result.
                if (title.m_bDraggedByUser)
                {
                    pnShadow = new RenderingDefinitions.PointFloat(pnLocation.X + title.m_shadow.m_offset.m_iX, pnLocation.Y + title.m_shadow.m_offset.m_iY);
                }

                RectangleRD rectTmeasured = RectangleRD.Empty;
                BatchTextDrawItem batchShadow = new BatchTextDrawItem(
                    polygonSeries,
                    title, title.m_strTitleText,
                    pnShadow, fontModified, title.m_color,
                    enumLoHorizAlign, enumLoVertAlign, title.m_dAngle, ref rectTmeasured);
                batchShadow.m_rectFTextMeasured = lmtgt(title.m_strTitleText, fontModified);
                titlesAndUnits.Add(batchShadow);
            }
            else if (title.m_shadow.m_style == TextShadowStyle.HighContrast)
            {
                RectangleRD rectTmeasured = new RectangleRD();
                if (title.m_bDraggedByUser)
                {
                    fX = pnLocation.X;
                    fY = pnLocation.Y;
                }
                // The eight neighbouring pixel offsets go round the text clockwise starting at the
                // upper right. Drawing the contrast colour at each gives a one-pixel outline.
                int[] aDx = new int[] { 1, 1, 1, 0, -1, -1, -1, 0 };
                int[] aDy = new int[] { -1, 0, 1, 1, 1, 0, -1, -1 };
                for (int sh = 0; sh < 8; sh++)
                {
                    RenderingDefinitions.PointFloat pnShadow = new RenderingDefinitions.PointFloat(fX + aDx[sh], fY + aDy[sh]);
                    BatchTextDrawItem batchShadow = new BatchTextDrawItem(
                        polygonSeries,
                        title, title.m_strTitleText,
                        pnShadow, fontModified, title.m_shadow.m_contrastColor,
                        enumLoHorizAlign, enumLoVertAlign, title.m_dAngle, ref rectTmeasured);
                    batchShadow.m_rectFTextMeasured = lmtgt(title.m_strTitleText, fontModified);
                    titlesAndUnits.Add(batchShadow);
                }
            }

            titlesAndUnits.Add(btdiText);

            lmtlq.dyckv(titlesAndUnits);
            // The cached measurement is reset so the next frame measures the text again with the
            // current text and font.
            title.m_rectText = RectangleRD.Empty;
        }

        // DrawAnnotationGdi/DrawAnnotationBorderGdi/DisableAnnotationStencilGdi/ApplyStencilOnAnnotationGdi/DrawAnnotationTitleAndShadowGdi: the GDI annotation pass (DrawAnnotationGDI, DrawAnnotationBorderGDI, DisableAnnotationStencilGDI, ApplyStencilOnAnnotationGDI,
        // DrawAnnotationTitleAndShadowGDI, in this order). Names as the engine pass DrawAnnotationXY reads them: OwnerAndChartValid / SetSubNodeOwners / SetXAxisIndex / SetYAxisIndex /
        // IsInsideGraph = pabli / ChangeParentChartNode / ancwu / ancwt / anfxm; RebuildDrawData(ar, page, true) / RebuildDrawDataGDI = anbbk / pablz; m_aIsDrawDataDirty = navfi; m_axisX =
        // natkp; AxisRange Minimum/Maximum = Lcal oqoio/oqoip; HasOverlappingEnabledScaleBreaks = IsBrokenScale; m_rectClipSweepPage0 = navbl; PrepareAnnotationXYClipping = PrepareAnnotationXYClipping;
        // m_pnRenderLocationCoord0/1, m_renderFillSize0/1, m_pnTextLocation0/1, m_pnTextAnchor0/1, m_pnRenderFillAnchor = navgj/navgk, navgl/navgm, navfy/navfz, navga/navgb, navgn;
        // m_ddGDIArrowLineDrawData/ArrowBeginTip/ArrowEndTip/Border/FillStencil/ShadowFillStencil = navfb/navfc/navfd/navfe/navff/navfg (AnnotationBase); IsFilledStyle = pablr;
        // m_bLocationInsideXRange = anfxe; m_rectTextMeasured = natzp; m_rectBorder0/1 = navge/navgf; MeasureAnnotation = pablk; m_listBatchTexts = navgu; RotateAround =
        // AxisRoundBase.RotatePoint; text colour m_color = m_colorRD; m_iClientSizeW/H = lmtct/lmtcs; LineStyle m_color = natja; TextShadowStyle.None = Off; m_colorStencilClear = lmtfs;
        // m_rdGDI = lmtlq (gtawf): GetClipRect/SetClipRect dyckz/dycla, ClearStencil()/(color) dyckd/dycmc, AddDrawDataToStencil(dd) dyckc, ClearDataFromStencil dycmd, ApplyStencil dycke,
        // DisableStencil dyckg, DrawDataAsStencil(dd) dycka, DrawWithDrawData(list)/(dd, disposeAfter) dycjx/dyckj, DrawRotatedString dyckx.
        private RectangleRD DrawAnnotationGdi(
            double xAxisMin, double xAxisMax, int sweepPageIndex, int sweepPageCount,
            RectangleRD rectClip, AnnotationXY annotation, Lcal ar = null)
        {
            // Owner links and axis assignments are restored before IsInsideGraph and the rebuild
            // below, because both read the annotation's axes.
            if (!annotation.pabli(m_viewXY)) { annotation.ChangeParentChartNode(m_viewXY); }
            if (annotation.m_textStyle != null) { annotation.m_textStyle.ChangeParentChartNode(annotation); }
            if (annotation.natkp == null) { annotation.ancwu(annotation.m_iAssignXAxisIndex); }
            if (annotation.natkq == null) { annotation.ancwt(annotation.m_iAssignYAxisIndex); }
            // An annotation outside the graph for this sweep page draws nothing and returns Empty
            // instead of the incoming clip rectangle.
            if (!annotation.anfxm(sweepPageIndex, sweepPageCount, ar)) { return RectangleRD.Empty; }

            if (ar != null)
            {
                // With AxisValuesBoundaries sizing, the draw data is rebuilt from the whole
                // AxisRange. Other sizings need only its minimum and maximum.
                if (annotation.m_sizing == AnnotationXYSizing.AxisValuesBoundaries)
                { annotation.anbbk(ar, sweepPageIndex, true); }
                else
                { annotation.pablz(ar.oqoio, ar.oqoip, sweepPageIndex); }
            }
            else
            {
                annotation.pablz(xAxisMin, xAxisMax, sweepPageIndex);
            }
            // The data just built is GDI specific, so the page's draw data is flagged dirty and
            // gets rebuilt before any other use.
            annotation.navfi[sweepPageIndex] = true;

            AxisX ax = null;     // AxisX spacing index
            Boolean bClipOnX = false;   // Clip border anntoation by X
            XAxisScrollMode eScrolling = XAxisScrollMode.None;
            if (annotation.natkp != null)
            {
                ax = annotation.natkp;
                eScrolling = ax.m_enumScrollMode;
                // Clipping on X applies only when all four hold: the axis has overlapping enabled
                // scale breaks, the annotation asks for it, this is the first sweep page, and the
                // axis does not scroll.
                bClipOnX = ax.IsBrokenScale(sweepPageIndex) &&
                           annotation.m_bClipOnScaleBreak &&
                           (sweepPageIndex == 0) &&
                           annotation.natkp.m_enumScrollMode == XAxisScrollMode.None;
            }

            RectangleRD rectClipVisible = new RectangleRD(0f, 0f, lmtct, lmtcs);
            RectangleRD rectClipOver = rectClipVisible;

            ElvaRo.RenderingEngine.DrawData ddClear = null;
            if (ax != null)
            {
                if (  eScrolling == XAxisScrollMode.None
                    || eScrolling == XAxisScrollMode.Scrolling)
                {
                    // This path uses the first page's clip rectangle and leaves ddClear null, so
                    // none of the stencil steps below remove scale-break areas.
                    if (!bClipOnX && annotation.m_bLimitInsideGraphMargins) { rectClipVisible = ax.navbl; rectClipOver = rectClipVisible; }
                    else
                    {
                        ddClear = PrepareAnnotationXYClipping(
                            sweepPageIndex, sweepPageCount, annotation, ar,
                            bClipOnX, ref rectClipVisible, ref rectClipOver, false);
                    }
                }
                else
                {
                    ddClear = PrepareAnnotationXYClipping(
                        sweepPageIndex, sweepPageCount, annotation, ar,
                        bClipOnX, ref rectClipVisible, ref rectClipOver, false);
                }
            }
            else
            {
                ddClear = PrepareAnnotationXYClipping(
                    sweepPageIndex, sweepPageCount, annotation, ar,
                    bClipOnX, ref rectClipVisible, ref rectClipOver, false);
            }

            RenderingDefinitions.PointFloat pnLocatCoord;
            RenderingDefinitions.SizeFloat SizeFill;
            RenderingDefinitions.PointFloat pnTextLoc;
            RenderingDefinitions.PointFloat pnTextAnchor;
            // The current clip is saved here and restored just before returning, so callers keep
            // their own clip.
            RectangleRD rectClipPrev = lmtlq.dyckz();
            // Sweep page 0 uses the first set of cached geometry. Every other page index uses the
            // second set.
            if (sweepPageIndex == 0)
            {
                pnLocatCoord = annotation.navgj;
                SizeFill = annotation.navgl;
                pnTextLoc = annotation.navfy;
                pnTextAnchor = annotation.navga;
            }
            else
            {
                pnLocatCoord = annotation.navgk;
                SizeFill = annotation.navgm;
                pnTextLoc = annotation.navfz;
                pnTextAnchor = annotation.navgb;
            }

            if (annotation.m_style != AnnotationStyle.Arrow)
            {
                if (annotation.m_shadow.m_bVisible && annotation.navfg != null)
                {
                    // The shadow rectangle is the fill rectangle centred on the location, moved by
                    // the shadow offset. For example, centre (100, 50), size 40x20 and offset (3,
                    // 3) give (83, 43, 40, 20).
                    RectangleRD rectShadow = new RectangleRD(
                        pnLocatCoord.X - SizeFill.Width / 2f + annotation.m_shadow.m_offset.m_iX,
                        pnLocatCoord.Y - SizeFill.Height / 2f + annotation.m_shadow.m_offset.m_iY,
                        SizeFill.Width, SizeFill.Height);
                    lmtlq.dycla(rectClipVisible);
                    lmtlq.dyckd();
                    lmtlq.dyckc(annotation.navfg);
                    // Areas in ddClear are cut out of the stencil, so the shadow is not painted
                    // over them.
                    lmtlq.dycmd(ddClear);
                    lmtlq.dycke();
                    Fill fShadow = new Fill(null);
                    fShadow.m_color = annotation.m_shadow.color;
                    fShadow.m_enumGradientFillType = GradientFill.Solid;

                    DrawRectFillRotatedBorderedGDI(rectShadow,
                        annotation.navgn, fShadow,
                        false, RectangleRD.Empty,
                        annotation.m_dAngle, RenderingDefinitions.BorderType.None, 0f,
                        ColorRD.Transparent, ColorRD.Transparent);
                    // The stencil is switched off right after the shadow, otherwise it would also
                    // clip the arrow, fill and text drawn next.
                    lmtlq.dyckg();
                    fShadow.Dispose();
                }
            }

            if (annotation.navfb != null)
            {
                lmtlq.dycla(rectClipOver);
                if (annotation.pablr()
                    && annotation.navff != null)
                {
                    // For filled styles, the stencil is the chart or whole area minus the
                    // annotation's fill shape and minus ddClear. The arrow line is then drawn only
                    // outside the fill body.
                    lmtlq.dycmc(lmtfs);

                    if (annotation.m_bLimitInsideGraphMargins)
                    { lmtlq.dycka(m_ddFillChartStencilGDI); }
                    else
                    { lmtlq.dycka(m_ddFillWholeAreaGDI); }

                    lmtlq.dycmd(annotation.navff);
                    lmtlq.dycmd(ddClear);
                    lmtlq.dycke();
                }
                else
                {
                    ApplyStencilOnAnnotationGdi(annotation, ddClear);
                }
                lmtlq.dycjx(annotation.navfb);
                if (annotation.navfc != null)
                    lmtlq.dycjx(annotation.navfc);
                if (annotation.navfd != null)
                    lmtlq.dycjx(annotation.navfd);
                // This disables the stencil whenever either branch above could have enabled it.
                DisableAnnotationStencilGdi(annotation.navff, ddClear);
            }
            lmtlq.dycla(rectClipVisible);
            // When clipping on X, the fill, border and text are drawn only if the annotation's
            // location lies inside the X range.
            if (!bClipOnX || annotation.anfxe)
            {
                if (annotation.navff != null &&
                        annotation.m_fill.m_enumStyle != RectFillStyle.None && annotation.pablr())
                {

                    lmtlq.dyckd();
                    lmtlq.dyckc(annotation.navff);
                    lmtlq.dycmd(ddClear);
                    lmtlq.dycke();
                    RectangleRD rectFill = new RectangleRD(pnLocatCoord.X - SizeFill.Width / 2f, pnLocatCoord.Y - SizeFill.Height / 2f, SizeFill.Width, SizeFill.Height);

                    DrawRectFillRotatedBorderedGDI(rectFill,
                        annotation.navgn, annotation.m_fill,
                        false, rectClipVisible,
                        annotation.m_dAngle, RenderingDefinitions.BorderType.None, 0f, ColorRD.Transparent, ColorRD.Transparent);
                    lmtlq.dyckg();
                }
                
                if (annotation.m_bBorderVisible && 
                    annotation.m_style != AnnotationStyle.Arrow && 
                    annotation.navfe != null)
                {
                    DrawAnnotationBorderGdi(sweepPageIndex, annotation, annotation.navfe, ddClear);
                }

                if (annotation.m_textStyle.m_bVisible)
                {
                    bool bStencilting = ApplyStencilOnAnnotationGdi(annotation, ddClear);
                    DrawAnnotationTitleAndShadowGdi(annotation, pnTextLoc, pnTextAnchor);
                    if (bStencilting)
                    {
                        lmtlq.dyckg();
                    }
                }
            }
            // The measured text rectangle is cleared after drawing. MeasureAnnotation fills it
            // again on the next text draw.
            annotation.natzp = RectangleRD.Empty;

            if (ddClear != null)
            {
                // This method created ddClear, so it disposes it here.
                ddClear.Dispose();
            }
            lmtlq.dycla(rectClipPrev);
            // The incoming clip rectangle is passed back unchanged.
            return rectClip;
        }
        private void DrawAnnotationBorderGdi(int sweepPageIndex, AnnotationXY annotation, ElvaRo.RenderingEngines.Gdi.DrawDataGdi ddBorder, ElvaRo.RenderingEngine.DrawData ddCleared)
        {
            // An opaque border is drawn directly from its draw data. A translucent one takes the
            // else branch, where the border shape becomes a stencil and its rectangle is filled
            // once in the line colour.
            if (annotation.m_lineStyleBorder.natja.A == 255)
            {
                if (ddCleared != null)
                {
                    lmtlq.dycmc(lmtfs);
                    lmtlq.dycka(ddBorder);
                    lmtlq.dycmd(ddCleared);
                    lmtlq.dycke();
                }
                lmtlq.dyckj(ddBorder, true);
                if (ddCleared != null)
                {
                    lmtlq.dyckg();
                }
            }
            else
            {
                lmtlq.dycmc(lmtfs);
                lmtlq.dycka(ddBorder);
                if (ddCleared != null)
                {
                    lmtlq.dycmd(ddCleared);
                }
                lmtlq.dycke();
                RectangleRD rectBorder;
                if (sweepPageIndex == 0)
                {
                    rectBorder = annotation.navge;
                }
                else
                {
                    rectBorder = annotation.navgf;
                }
                // The shared border fill takes the border line's colour before each draw.
                annotation.m_fillBorder.m_color = annotation.m_lineStyleBorder.natja;

                DrawRectFillRotatedBorderedGDI(rectBorder,
                    new RenderingDefinitions.PointFloat(0.5f, 0.5f), annotation.m_fillBorder, false, RectangleRD.Empty,
                    0, RenderingDefinitions.BorderType.None, 0f, ColorRD.Transparent, ColorRD.Transparent);
                
                lmtlq.dyckg();
            }
        }

        private void DisableAnnotationStencilGdi(ElvaRo.RenderingEngine.DrawData ddFillStencil, ElvaRo.RenderingEngine.DrawData ddCleared)
        {
            // The stencil was enabled if either a fill stencil or clear data was present.
            if (ddFillStencil != null ||
                ddCleared != null)
            {
                lmtlq.dyckg();
            }
        }

        /// <summary>
        /// Returns true only when a stencil was applied. The caller must then call DisableStencil.
        /// </summary>
        private bool ApplyStencilOnAnnotationGdi(AnnotationXY annotation, ElvaRo.RenderingEngine.DrawData ddCleared)
        {
            if (ddCleared != null)
            {
                lmtlq.dycmc(lmtfs);
                if (annotation.m_bLimitInsideGraphMargins)
                { lmtlq.dycka(m_ddFillChartStencilGDI); }
                else
                { lmtlq.dycka(m_ddFillWholeAreaGDI); }
                lmtlq.dycmd(ddCleared);
                lmtlq.dycke();
                return true;
            }
            return false;
        }

        private void DrawAnnotationTitleAndShadowGdi(AnnotationXY annotation, RenderingDefinitions.PointFloat pnTextLoc, RenderingDefinitions.PointFloat pnTextAnchor)
        {
            // The text location is truncated to whole pixels, and rows rotate around this
            // truncated point.
            RenderingDefinitions.PointFloat pnCenter = new RenderingDefinitions.PointFloat(
                (int)(pnTextLoc.X),
                (int)(pnTextLoc.Y));
            SharedFont font = annotation.m_textStyle.m_font;
            
            annotation.pablk(true);
            RenderingDefinitions.PointFloat pnTL;
            BatchTextDrawItem batch;
            // Measure
            RectangleRD rectnf = annotation.natzp;
            // The text is moved from its anchor to its centre. For example, width 80 and anchor X
            // 0 give +40, so the left edge sits at the location. Height 20 and anchor Y 0.5 give
            // 0.
            RenderingDefinitions.PointFloat anchorCompensation = new RenderingDefinitions.PointFloat(rectnf.Width * (0.5f - pnTextAnchor.X), rectnf.Height * (0.5f - pnTextAnchor.Y));
            float x = pnCenter.X + MathRoutines.RoundToInt(anchorCompensation.X);
            float y = pnCenter.Y + MathRoutines.RoundToInt(anchorCompensation.Y);
            float halfWidth = rectnf.Width / 2f;
            // Left and right limits bound the whole text block and are used to align rows of
            // different widths.
            float limitLeft = x - halfWidth;
            float limitRight = x + halfWidth;
            RenderingDefinitions.PointFloat pnAnchor_RotatedTextAnchor = new RenderingDefinitions.PointFloat(0.5f, 0.5f);
            float dAngle = SharpDX.MathUtil.DegreesToRadians((float)(annotation.m_dAngle));
            RectangleRD rectRow = default(RectangleRD);

            // y2 starts at the top edge of the block. The first row then adds half a row height to
            // reach that row's centre. For example, y = 100, block height 60 and three rows of 20
            // give row centres 80, 100 and 120.
            var y2 = y - rectnf.Height / 2f;

            // With no rows, neither shadows nor text are drawn.
            if (0 < annotation.m_iRowCount)
            {
                rectRow.Height = annotation.m_fRowHeight;
                TextShadow shadowText = annotation.m_textStyle.m_shadow;
                if (annotation.m_textStyle.m_shadow.m_style != TextShadowStyle.Off)
                {
                    for (int r = 0; r < annotation.m_iRowCount; r++)
                    {
                        string sRow = annotation.m_sRowStrings[r];
                        rectRow.Width = annotation.m_fRowWidths[r];

                        if (r == 0)
                        {
                            y2 += rectRow.Height / 2f;
                        }

                        float xR;
                        if (annotation.m_textStyle.m_textAlignmentMultiLine == AlignmentHorizontal.Left)
                        {
                            // A left-aligned row's centre is half its own width right of the
                            // block's left limit. Right alignment mirrors this.
                            xR = limitLeft + rectRow.Width / 2f;
                        }
                        else if (annotation.m_textStyle.m_textAlignmentMultiLine == AlignmentHorizontal.Right)
                        {
                            xR = limitRight - rectRow.Width / 2f;
                        }
                        else
                        {
                            xR = x;
                        }

                        pnTL = new RenderingDefinitions.PointFloat(xR, y2);
                        y2 += rectRow.Height;

                        // Rotation is skipped for whole turns. Otherwise each row centre turns
                        // around the text centre, so the rows turn as one block.
                        if (annotation.m_dAngle % 360 != 0)
                        {
                            AxisRoundBase.RotatePoint(pnCenter, ref pnTL, dAngle);
                        }
                        if (annotation.m_textStyle.m_shadow.m_style == TextShadowStyle.DropShadow)
                        {
                            RenderingDefinitions.PointFloat pnTL2 = new RenderingDefinitions.PointFloat(pnTL.X + shadowText.m_offset.m_iX, pnTL.Y + shadowText.m_offset.m_iY);
                            RectangleRD rectRow2 = new RectangleRD(rectRow.Location, rectRow.Size);
                            if (annotation.m_bLayerGrouping)
                            {
                                batch = new BatchTextDrawItem(annotation, null, sRow, pnTL2, font, annotation.m_textStyle.m_colorRD, ElvaRo.RenderingDefinitions.Alignment.Center, ElvaRo.RenderingDefinitions.Alignment.Center, annotation.m_dAngle, ref rectRow2);
                                batch.m_pnAnchor = pnAnchor_RotatedTextAnchor;
                                annotation.navgu.Add(batch);
                            }
                            else
                            { lmtlq.dyckx(sRow, pnTL2, pnAnchor_RotatedTextAnchor, font, annotation.m_textStyle.m_shadow.m_color, annotation.m_dAngle, ref rectRow2); }

                        }
                        else if (annotation.m_textStyle.m_shadow.m_style == TextShadowStyle.HighContrast)
                        {
                            // These are the eight neighbouring one-pixel offsets around each row.
                            // Drawing the row at each of them outlines the text in the contrast
                            // colour.
                            int[] pnBlurY = { -1, 0, 1, 1, 1, 0, -1, -1 };
                            int[] pnBlurX = { 1, 1, 1, 0, -1, -1, -1, 0 };
                            for (int i = 0; i < 8; i++)
                            {
                                RectangleRD rectRowNew = new RectangleRD(rectRow.Location, rectRow.Size);
                                RenderingDefinitions.PointFloat pnTL2 = new RenderingDefinitions.PointFloat(pnTL.X + pnBlurX[i], pnTL.Y + pnBlurY[i]);
                                if (annotation.m_bLayerGrouping)
                                {
                                    batch = new BatchTextDrawItem(annotation, null, sRow, pnTL2, font, annotation.m_textStyle.m_colorRD, ElvaRo.RenderingDefinitions.Alignment.Center, ElvaRo.RenderingDefinitions.Alignment.Center, annotation.m_dAngle, ref rectRowNew);
                                    batch.m_pnAnchor = pnAnchor_RotatedTextAnchor;
                                    annotation.navgu.Add(batch);
                                }
                                else
                                {
                                    lmtlq.dyckx(sRow, pnTL2, pnAnchor_RotatedTextAnchor, font, annotation.m_textStyle.m_shadow.m_contrastColor, annotation.m_dAngle, ref rectRowNew);
                                }
                            }
                        }
                    }
                    // y2 is reset to the block top so the main text pass places its rows the same
                    // way as the shadow pass.
                    y2 = y - rectnf.Height / 2f;
                }

                for (int r = 0; r < annotation.m_iRowCount; r++)
                {
                    string sRow = annotation.m_sRowStrings[r];
                    rectRow.Width = annotation.m_fRowWidths[r];
                    if (r == 0)
                    {
                        y2 += rectRow.Height / 2f;
                    }

                    float xR;
                    if (annotation.m_textStyle.m_textAlignmentMultiLine == AlignmentHorizontal.Left)
                    {
                        xR = limitLeft + rectRow.Width / 2f;
                    }
                    else if (annotation.m_textStyle.m_textAlignmentMultiLine == AlignmentHorizontal.Right)
                    {
                        xR = limitRight - rectRow.Width / 2f;
                    }
                    else
                    {
                        xR = x;
                    }
                    pnTL = new RenderingDefinitions.PointFloat(xR, y2);
                    
                    y2 += rectRow.Height;
                    
                    // Blank or whitespace-only rows are not drawn but still move y2 down by a row
                    // height, so blank lines keep their space.
                    if (!string.IsNullOrWhiteSpace(sRow))
                    {
                        if (annotation.m_dAngle % 360 != 0)
                        {
                            AxisRoundBase.RotatePoint(pnCenter, ref pnTL, dAngle);
                        }

                        if (annotation.m_bLayerGrouping)
                        {
                            batch = new BatchTextDrawItem(annotation, null, sRow, pnTL, font, annotation.m_textStyle.m_colorRD, ElvaRo.RenderingDefinitions.Alignment.Center, ElvaRo.RenderingDefinitions.Alignment.Center, annotation.m_dAngle, ref rectRow);
                            batch.m_pnAnchor = pnAnchor_RotatedTextAnchor;
                            annotation.navgu.Add(batch);

                        }
                        else
                        { lmtlq.dyckx(sRow, pnTL, pnAnchor_RotatedTextAnchor, font, annotation.m_textStyle.m_colorRD, annotation.m_dAngle, ref rectRow); }
                    }
                }
            }
        }

        // RenderAnnotationsGDI, per visible range: names as RenderAnnotations (lmtkp/lmtkr = the chart's m_iMarginLeft/Right, Lcal oqoit = DrawRectangle,
        // navbn/navbo = m_iVisibleRangeIndex0/1, navbl/navbm = m_rectClipSweepPage0/1, natkp = m_axisX), HasOverlappingEnabledScaleBreaks =
        // IsBrokenScale, m_rdGDI.GetClipRect/SetClipRect = lmtlq.dyckz/dycla, DrawAnnotationGDI = DrawAnnotationGdi.
        private void RenderAnnotationsGDI(AxisX axisX,
                                          int sweepPageIndex,
                                          int sweepPageCount,
                                          List<global::Lcal> listVisibleRange,
                                          bool renderBehindSeries,
                                          bool renderBehindAxes)
        {
            // Annotations are drawn once per visible axis range; with no ranges nothing is drawn
            // and the margins and clip rectangle are left untouched.
            if (listVisibleRange != null && 0 < listVisibleRange.Count)
            {
                // back up margins
                int marginLeft = lmtkp;
                int marginRight = lmtkr;

                // viewXY
                int iViewXYMarginLeft = m_viewXY.m_iMarginLeft;
                int iViewXYMarginRight = m_viewXY.m_iMarginRight;

                // The clip rectangle in effect on entry is kept so it can be put back after the
                // per-range clips below have replaced it.
                RectangleRD rectDrawArea = lmtlq.dyckz();

                bool hasOverlappingScaleBreaks = axisX.IsBrokenScale(sweepPageIndex);

                for (int i = 0; i < listVisibleRange.Count; i++)
                {
                    Lcal VisibleRange = listVisibleRange[i];

                    // The chart and view margins are temporarily pointed at this range's draw
                    // rectangle so coordinate conversion inside the annotation drawing maps onto
                    // this range only. For example, a range drawn from x=120 to x=480 in a 600
                    // pixel wide client gives a left margin of 120 and a right margin of 120.
                    lmtkp = m_viewXY.m_iMarginLeft = (int)VisibleRange.oqoit.Left;
                    lmtkr = m_viewXY.m_iMarginRight = (int)(lmtct - VisibleRange.oqoit.Right);

                    RectangleRD rectDrawArea2;
                    // Page 0 and page 1 keep separate visible-range indices and separate clip
                    // rectangles, so the index written here must match the page being drawn.
                    if (sweepPageIndex == 0)
                    {
                        axisX.navbn = i;

                        if (hasOverlappingScaleBreaks)
                        {
                            // create proper clip rect according to scale breaks.
                            rectDrawArea2 = new RectangleRD((int)VisibleRange.oqoit.X, 
                                                              (int)axisX.navbl.Y,
                                                              (int)VisibleRange.oqoit.Width,
                                                              (int)axisX.navbl.Height);
                        }
                        else
                        {
                            // Without overlapping scale breaks the precomputed page-0 clip
                            // rectangle for the whole axis is used as is; with them, each visible
                            // range gets its own rectangle so drawing stays inside that range's
                            // horizontal span.
                            rectDrawArea2 = axisX.navbl;
                        }
                    }
                    else
                    {
                        axisX.navbo = i;

                        // When scale breaks overlap, the vertical extent is taken from the page-0
                        // clip rectangle on page 1 as well, not from the page-1 one.
                        if (hasOverlappingScaleBreaks)
                        {
                            // create proper clip rect according to scale breaks.
                            rectDrawArea2 = new RectangleRD((int)VisibleRange.oqoit.X,
                                                              (int)axisX.navbl.Y,
                                                              (int)VisibleRange.oqoit.Width,
                                                              (int)axisX.navbl.Height);
                        }
                        else
                        {
                            rectDrawArea2 = axisX.navbm;
                        }
                    }

                    // The range returned here replaces the one read from the list, and that
                    // returned range is what gets passed to annotations bound to this X axis.
                    VisibleRange = UpdateAxisSettingsAndActiveAxisRange(
                                                                        sweepPageIndex,
                                                                        axisX,
                                                                        i
                                                                        );

                    var annotations = m_viewXY.m_listAnnotations;
                    if (annotations != null)
                    {
                        foreach (AnnotationXY annotation in annotations)
                        {
                            if (annotation.m_bVisible && annotation.m_bBehind == renderBehindSeries && annotation.m_bRenderBehindAxes == renderBehindAxes)
                            {
                                // Annotations bound to another X axis are skipped here; they are
                                // drawn when that axis is rendered.
                                if (annotation.natkp != null)
                                {
                                    if (annotation.natkp == axisX)
                                    {
                                        DrawAnnotationGdi(annotation.natkp.m_dMinimum,
                                                        annotation.natkp.m_dMaximum,
                                                        sweepPageIndex,
                                                        sweepPageCount,
                                                        rectDrawArea2,
                                                        annotation,
                                                        VisibleRange);
                                    }
                                }
                                else
                                {
                                    // An annotation with no X axis is positioned against the first
                                    // X axis, so this assumes at least one X axis exists. It is
                                    // drawn once per visible range and receives no axis range.
                                    DrawAnnotationGdi(m_viewXY.m_listXAxes[0].m_dMinimum,
                                                        m_viewXY.m_listXAxes[0].m_dMaximum,
                                                        sweepPageIndex,
                                                        sweepPageCount,
                                                        rectDrawArea2,
                                                        annotation);
                                }
                            }
                        }
                    }
                }


                // restore back.
                lmtkp = marginLeft;
                // Margins are put back only after all ranges, since each iteration overwrites
                // them.
                lmtkr = marginRight;
                m_viewXY.m_iMarginLeft = iViewXYMarginLeft;
                m_viewXY.m_iMarginRight = iViewXYMarginRight;

                // The clip rectangle captured before the loop is restored, so callers see the same
                // clip they had on entry.
                lmtlq.dycla(rectDrawArea);
            }
        }

        // RenderAnnotationsGDI, one range; the GDI counterpart of the engine pass RenderAnnotationsXY (LanneRen.XGridsAndMargins): SetSubNodeOwners = ChangeParentChartNode,
        // m_axisX = natkp, m_listBatchTexts = navgu, DrawAnnotationGDI = DrawAnnotationGdi, m_rdGDI.DrawRotatedStringBatch = lmtlq.dyckv.
        private void RenderAnnotationsGDI(
            AxisX axisX,
            double xMin,
            double xMax,
            int sweepPageIndex,
            int sweepPageCount,
            RectangleRD clipRectangle,
            bool behindAxes,
            bool behindSeries,
            global::Lcal ar = null
            )
        {
            // Text from annotations that use layer grouping is gathered here and drawn in one
            // batch after all the annotation bodies, so that text lands on top of every body in
            // this layer.
            List<BatchTextDrawItem> unifiedBatchDrawList = new List<BatchTextDrawItem>();
            foreach (AnnotationXY annotation in m_viewXY.m_listAnnotations)
            {
                // A null entry in the list is skipped.
                if (annotation != null)
                {
                    annotation.ChangeParentChartNode(m_viewXY);
                }
                // The parameter named behindSeries is compared with the behind flag, and
                // behindAxes with the render-behind-axes flag.
                if (annotation != null && annotation.m_bVisible && annotation.natkp == axisX && annotation.m_bBehind == behindSeries && annotation.m_bRenderBehindAxes == behindAxes)
                {
                    // Batch texts are cleared before drawing so that only text from this pass is
                    // collected.
                    annotation.navgu.Clear();
                    // Batch text is collected only when the annotation reported a non-empty drawn
                    // rectangle.
                    if (DrawAnnotationGdi(xMin,
                                            xMax,
                                            sweepPageIndex,
                                            sweepPageCount,
                                            clipRectangle,
                                            annotation,
                                            ar) != RectangleRD.Empty && annotation.m_bLayerGrouping)
                    {
                        unifiedBatchDrawList.AddRange(annotation.navgu);
                    }
                }
            }

            lmtlq.dyckv(unifiedBatchDrawList);
        }

        // DrawMapPoweredByTextGDI: the map credit on the GDI export surface, as the engine DrawMapPoweredByText with the device
        // transform saved and restored around it. m_dcGDI.m_destination = m_dcGDI.botgm, m_rdGDI.m_graphicsSVG / m_graphics =
        // lmtlq.hjsza / hjsyz, GetCopyrightForAllLayers = Map.sqsaa, text style m_fontRef / m_color = FontReference / m_colorRD,
        // SharedFont.ToPlatFont = ChartExtensions.ToFont, arrow line m_color = natja, SetSubNodeOwners = ChangeParentChartNode,
        // m_measureString = lmtgt, m_iClientSizeW/H = lmtct/lmtcs, m_aIsDrawDataDirty = navfi, DrawAnnotationGDI = DrawAnnotationGdi.
        private void DrawMapPoweredByTextGDI()
        {
            // The transform is saved here because annotation drawing may change it; it is restored
            // at the end whether or not any credit text is drawn.
            System.Drawing.Drawing2D.Matrix transform = null;
            if (m_dcGDI.botgm == Destination.FileSVG)
            {
                transform = lmtlq.hjsza.Transform;
            }
            else
            {
                transform = lmtlq.hjsyz.Transform;
            }

            bool bSatelliteTileLayer = false;
            bool bStreetEtcTileLayer = false;
            // Only visible layers count. Satellite layers and street-map layers each set their own
            // flag, which selects the credit wording below.
            if (m_viewXY != null && m_viewXY.m_map != null && 0 < m_viewXY.m_map.m_listTileLayers.Count)
            {
                foreach (TileLayer tileLayer in m_viewXY.m_map.m_listTileLayers)
                {
                    if (tileLayer.m_bVisible)
                    {
                        if (tileLayer.m_layerType == TileLayer.LayerType.Satellite)
                        {
                            bSatelliteTileLayer = true;
                        }
                        else if (tileLayer.m_layerType == TileLayer.LayerType.Street)
                        {
                            bStreetEtcTileLayer = true;
                        }
                    }
                }
            }
            if (bSatelliteTileLayer | bStreetEtcTileLayer)
            {
                // draw wrapping rectangle and copyright

                string strPoweredBy = "";

                // The credit text uses only the first item of the returned pair.
                var walyer_copyrights = m_viewXY.m_map.sqsaa();

                string copyrights = walyer_copyrights.Item1;
                if (bSatelliteTileLayer && !bStreetEtcTileLayer)
                {
                    strPoweredBy = global::tcxcn.pwimw(43122) + copyrights;
                }
                if (bStreetEtcTileLayer)
                {
                    if (bSatelliteTileLayer)
                    {
                        strPoweredBy = global::tcxcn.pwimw(43106) + copyrights;
                    }
                    else
                    {
                        strPoweredBy = global::tcxcn.pwimw(43093) + copyrights;
                    }
                }

                // The credit annotation is made on first use, as in DrawMapPoweredByText (nothing else creates it).
                if (m_annotationMapPowered == null)
                    m_annotationMapPowered = new Annotations.AnnotationXY(m_viewXY, m_viewXY.m_listXAxes != null && m_viewXY.m_listXAxes.Count > 0 ? m_viewXY.m_listXAxes[0] : null, m_viewXY.m_listYAxes != null && m_viewXY.m_listYAxes.Count > 0 ? m_viewXY.m_listYAxes[0] : null);
                m_annotationMapPowered.m_strText = strPoweredBy;

                // init
                if (m_annotationMapPowered != null)
                {

                    // The previous platform font is disposed before a new one is created, so each
                    // render does not leave a font handle behind.
                    if (m_annotationMapPowered.m_textStyle.FontReference != null)
                    {
                        // delete old
                        m_annotationMapPowered.m_textStyle.FontReference.Dispose();
                    }

                    m_annotationMapPowered.m_textStyle.m_font = DefaultFonts.Create(FontUsage.AnnotationMapPowered);
                    m_annotationMapPowered.m_textStyle.FontReference = m_annotationMapPowered.m_textStyle.m_font.ToFont(m_annotationMapPowered.m_textStyle);
                    m_annotationMapPowered.m_locationCoordSystem = CoordinateSystem.ScreenCoordinates;
                    m_annotationMapPowered.m_sizing = AnnotationXYSizing.ScreenCoordinates;
                    m_annotationMapPowered.m_shadow.m_bVisible = false;
                    m_annotationMapPowered.m_textStyle.m_colorRD = ElvaRo.RenderingDefinitions.ColorRD.Black;
                    m_annotationMapPowered.m_textStyle.m_shadow.m_style = TextShadowStyle.HighContrast;
                    m_annotationMapPowered.m_textStyle.m_shadow.m_contrastColor = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(100, 255, 255, 255);
                    m_annotationMapPowered.m_bAllowDragging = false;
                    m_annotationMapPowered.m_fill.m_enumStyle = RectFillStyle.None;
                    m_annotationMapPowered.m_bBorderVisible = false;
                    m_annotationMapPowered.m_lineStyleArrow.natja = ElvaRo.RenderingDefinitions.ColorRD.Transparent;
                    m_annotationMapPowered.ChangeParentChartNode(m_viewXY);
                }

                // set size
                RectangleRD textSize = lmtgt(m_annotationMapPowered.m_strText, m_annotationMapPowered.m_textStyle.m_font);
                // Five pixels of padding are added to the measured text size in each direction.
                m_annotationMapPowered.m_sizeScreenCoords = new SizeDoubleXY(m_annotationMapPowered, textSize.Width + 5, textSize.Height + 5);

                // set location
                float fLocationX = (float)(lmtct - m_viewXY.m_iMarginRight - (m_annotationMapPowered.m_sizeScreenCoords.m_dWidth / 2) - 5);
                float fLocationY = (float)(lmtcs - m_viewXY.m_iMarginBottom - (textSize.Height / 2) - 5);
                m_annotationMapPowered.m_pnLocationScreenCoords = new PointDoubleXY(m_annotationMapPowered, fLocationX, fLocationY);

                // The draw data is marked dirty so the new text, size and location are applied on
                // this draw.
                m_annotationMapPowered.navfi[0] = true;

                // draw
                DrawAnnotationGdi(m_annotationMapPowered.m_axisX.m_dMinimum,
                                  m_annotationMapPowered.m_axisX.m_dMaximum,
                                  0,
                                  1,
                                  RectangleRD.Empty,
                                  m_annotationMapPowered);

            }
            // set transform back
            if (m_dcGDI.botgm == Destination.FileSVG)
            {
                lmtlq.hjsza.Transform = transform;
            }
            else
            {
                lmtlq.hjsyz.Transform = transform;
            }
        }

        // RenderPagesGDI (6 parameters): m_rectClipSweepPage0/1 = navbl/navbm, m_drawRoundGraphRectInside / m_drawRoundGsdi = natrc / natqy,
        // m_iClientSizeW/H = lmtct/lmtcs, RenderBehindSeriesEnabled = IsRenderedBehindSeries, ValueToCoordNonDPI(v, byScale, range) =
        // ValueToCoordF, m_drawingSettings ListVisibleRangePage0/1 = navbq.vumsz/vumta, m_iVisibleRangeIndex0 = navbn,
        // MakeInitialClippingRectangleForXAxis = GetXGridRectangle, the chart's m_iMarginLeft/Right = lmtkp/lmtkr, FreeAllSeriesDrawData = ClearMarkerData,
        // m_rdGDI.SetClipRect = lmtlq.dycla.
        private void RenderPagesGDI(
            bool bDrawIntensitySeries,
            bool bDrawAllXGridsInBackgroundOrFront,
            int iXIndex,
            AxisX axisX,
            bool bSweep,
            bool justRenderAnnotationsOnFront = false)
        {
            int iPages = 1;
            if (bSweep)
            {
                double width = axisX.m_dMaximum - axisX.m_dMinimum;
                double gap = axisX.m_dSweepingGapPercents * width / 100.0;

                // Example of the sweep test: with min 0, max 100 and a 10 % gap, gap = 10. A
                // scroll position of 95 is past 90, so the view splits into page 0 (new data) and
                // page 1 (old data beyond the gap).
                if (axisX.m_dScrollPos > axisX.m_dMaximum - gap)
                    iPages = 2;

                if (iPages == 1)
                {
                    // A single page fills the inside graph area. This is a struct copy, so the
                    // inflation below does not change natrc.
                    axisX.navbl = m_viewXY.natrc;

                    // With the margin border drawn behind series, the clip grows by one pixel on
                    // each side, so series can cover the border line.
                    if (m_viewXY.m_tbMarginBorder.IsRenderedBehindSeries())
                    {
                        axisX.navbl.X -= 1.0f;
                        axisX.navbl.Y -= 1.0f;
                        axisX.navbl.Width += 2.0f;
                        axisX.navbl.Height += 2.0f;
                    }

                    int iGridSegmentIndex = axisX.m_iGridSegmentIndex;
                    // If the axis is bound to a valid graph segment, the clip is narrowed
                    // vertically to that segment's top and bottom. Otherwise the whole page
                    // rectangle is used.
                    if (iGridSegmentIndex >= 0 && iGridSegmentIndex < m_viewXY.natqy.SegmentCount)
                    {
                        RectangleRD newClipRect = new RectangleRD(axisX.navbl.Left, m_viewXY.natqy.SegmentTops[iGridSegmentIndex], axisX.navbl.Width, m_viewXY.natqy.SegmentBottoms[iGridSegmentIndex] - m_viewXY.natqy.SegmentTops[iGridSegmentIndex]);
                        lmtlq.dycla(newClipRect);
                    }
                    else
                    {
                        lmtlq.dycla(axisX.navbl);
                    }

                    if (justRenderAnnotationsOnFront)
                        RenderAnnotationsGDI(axisX, 0, 1, axisX.navbq.vumsz, false, false);
                    else
                        RenderSweepPagesGDI(0, 1, bDrawIntensitySeries, bDrawAllXGridsInBackgroundOrFront, iXIndex, axisX, axisX.navbq.vumsz);
                }
                else
                {
                    // chartMin is the value at the left edge of page 0. Example: scroll 95, width
                    // 100, gap 10 gives 5, so page 0 runs from the coordinate of 5 to the right
                    // margin.
                    double chartMin = axisX.m_dScrollPos - width + gap;
                    axisX.navbl.X = MathRoutines.RoundToInt(axisX.ValueToCoord(chartMin, false));
                    axisX.navbl.Y = m_viewXY.natrc.Y;
                    axisX.navbl.Height = m_viewXY.natrc.Height;
                    // The width ends one pixel before the right margin edge, so page 0 does not
                    // draw over the frame.
                    axisX.navbl.Width = lmtct - m_viewXY.m_iMarginRight - axisX.navbl.X - 1.0f;

                    // On a reversed axis, page 0 lies to the left instead, from the graph's left
                    // edge up to the coordinate of chartMin, again minus one pixel.
                    if (axisX.m_bReversed)
                    {
                        int iLeft = (int)m_viewXY.natrc.X;
                        axisX.navbl.X = iLeft;
                        axisX.navbl.Width = MathRoutines.RoundToInt(axisX.ValueToCoord(chartMin, false)) - iLeft - 1;
                    }

                    axisX.navbl.Y = m_viewXY.natrc.Y;
                    axisX.navbl.Height = m_viewXY.natrc.Height;

                    if (m_viewXY.m_tbMarginBorder.IsRenderedBehindSeries())
                    {
                        axisX.navbl.Y -= 1.0f;
                        axisX.navbl.Height += 2.0f;
                        axisX.navbl.Width += 1.0f;
                    }

                    RectangleRD rectInterPageGap = m_viewXY.natrc;
                    // The gap in pixels is taken from the full plot width between the margins, not
                    // from the axis values. Example: width 600 with a 10 % gap gives 60 px.
                    int iGap = MathRoutines.RoundToInt((lmtct - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight) * axisX.m_dSweepingGapPercents / 100.0);

                    if (axisX.m_bReversed)
                    {
                        // Reversed case: page 1 starts at the coordinate of (scroll - width). If
                        // that would leave less than the gap to the left edge, the width is
                        // reduced by the gap instead.
                        int iLeft = MathRoutines.RoundToInt(axisX.ValueToCoordF(axisX.m_dScrollPos - width, false, null));
                        axisX.navbm.X = iLeft;
                        if (iLeft - iGap < rectInterPageGap.Left)
                            axisX.navbm.Width = rectInterPageGap.Right - rectInterPageGap.Left - iGap;
                        else
                            axisX.navbm.Width = rectInterPageGap.Right - iLeft;
                    }
                    else
                    {
                        // Normal case: page 1 ends at the coordinate of (scroll - width). If that
                        // end plus the gap would pass the right margin, the start moves right by
                        // the overflow, so the gap stays visible.
                        int iRight = MathRoutines.RoundToInt(axisX.ValueToCoordF(axisX.m_dScrollPos - width, false, null));
                        axisX.navbm.X = rectInterPageGap.X;
                        if (iRight + iGap > lmtct - m_viewXY.m_iMarginRight)
                            axisX.navbm.X += iRight + iGap - (lmtct - m_viewXY.m_iMarginRight);
                        // The width can come out zero or negative here. Page 1 is then skipped by
                        // the width check below.
                        axisX.navbm.Width = iRight - axisX.navbm.X;
                    }

                    axisX.navbm.Y = rectInterPageGap.Y;
                    axisX.navbm.Height = rectInterPageGap.Height;

                    if (m_viewXY.m_tbMarginBorder.IsRenderedBehindSeries())
                    {
                        axisX.navbm.X -= 1.0f;
                        axisX.navbm.Y -= 1.0f;
                        axisX.navbm.Height += 2.0f;
                        axisX.navbm.Width += 1.0f;
                    }

                    int iGridSegmentIndex = axisX.m_iGridSegmentIndex;
                    if (iGridSegmentIndex >= 0 && iGridSegmentIndex < m_viewXY.natqy.SegmentCount)
                    {
                        RectangleRD newClipRect = new RectangleRD(axisX.navbl.Left, m_viewXY.natqy.SegmentTops[iGridSegmentIndex], axisX.navbl.Width, m_viewXY.natqy.SegmentBottoms[iGridSegmentIndex] - m_viewXY.natqy.SegmentTops[iGridSegmentIndex]);
                        lmtlq.dycla(newClipRect);
                    }
                    else
                    {
                        lmtlq.dycla(axisX.navbl);
                    }

                    // Drawing restarts from the first visible range entry for each frame.
                    axisX.navbn = 0;
                    // If page 0 has no width, only annotations are passed through. The final
                    // argument tells the annotation pass whether it runs in place of the series
                    // pass.
                    if (justRenderAnnotationsOnFront || axisX.navbl.Width <= 0.0f)
                        RenderAnnotationsGDI(axisX, 0, 2, axisX.navbq.vumsz, false, !justRenderAnnotationsOnFront);
                    else
                        RenderSweepPagesGDI(0, 2, bDrawIntensitySeries, bDrawAllXGridsInBackgroundOrFront, iXIndex, axisX, axisX.navbq.vumsz);

                    // After page 0 is drawn, its stored clip is stretched to the full client
                    // height, and the device clip is cleared before page 1 sets its own clip.
                    axisX.navbl.Y = 0.0f;
                    axisX.navbl.Height = lmtcs;
                    lmtlq.dycla(RectangleRD.Empty);

                    if (axisX.navbm.Width > 0.0f)
                    {
                        int iGridSegIndex = axisX.m_iGridSegmentIndex;
                        if (iGridSegIndex >= 0 && iGridSegIndex < m_viewXY.natqy.SegmentCount)
                        {
                            RectangleRD newClipRect = new RectangleRD(axisX.navbm.Left, m_viewXY.natqy.SegmentTops[iGridSegIndex], axisX.navbm.Width, m_viewXY.natqy.SegmentBottoms[iGridSegIndex] - m_viewXY.natqy.SegmentTops[iGridSegIndex]);
                            lmtlq.dycla(newClipRect);
                        }
                        else
                        {
                            lmtlq.dycla(axisX.navbm);
                        }

                        // Because of the width check above, this branch is reached here only for
                        // annotation-only passes.
                        if (justRenderAnnotationsOnFront || axisX.navbm.Width <= 0.0f)
                            RenderAnnotationsGDI(axisX, 1, 2, axisX.navbq.vumta, false, !justRenderAnnotationsOnFront);
                        else
                            RenderSweepPagesGDI(1, 2, bDrawIntensitySeries, bDrawAllXGridsInBackgroundOrFront, iXIndex, axisX, axisX.navbq.vumta);

                        axisX.navbm.Height = lmtcs;
                        lmtlq.dycla(RectangleRD.Empty);
                    }
                }
            }
            else
            {
                // Non-sweeping axes use a clip rectangle derived from the axis itself.
                axisX.navbl = GetXGridRectangle(axisX);

                int iGridSegmentIndex = axisX.m_iGridSegmentIndex;
                if (iGridSegmentIndex >= 0 && iGridSegmentIndex < m_viewXY.natqy.SegmentCount)
                {
                    RectangleRD newClipRect = new RectangleRD(axisX.navbl.Left, m_viewXY.natqy.SegmentTops[iGridSegmentIndex], axisX.navbl.Width, m_viewXY.natqy.SegmentBottoms[iGridSegmentIndex] - m_viewXY.natqy.SegmentTops[iGridSegmentIndex]);
                    lmtlq.dycla(newClipRect);
                }
                else
                {
                    lmtlq.dycla(axisX.navbl);
                }

                if (axisX.navbq.vumsz != null && 0 < axisX.navbq.vumsz.Count)
                {
                    // Drawing the pages may change the margin fields, so they are saved and
                    // restored afterwards. That keeps later axes and passes in this frame working
                    // from the same margins.
                    int iOrigLeft = lmtkp;
                    int iOrigRight = lmtkr;
                    int iOrigLeftAll = m_viewXY.m_iMarginLeft;
                    int iOrigRightAll = m_viewXY.m_iMarginRight;

                    // Cached draw data for series and axes is freed before each axis is drawn, so
                    // it is rebuilt against this axis's clip and range.
                    ClearMarkerData();
                    FreeAxesDrawData();

                    if (justRenderAnnotationsOnFront)
                        RenderAnnotationsGDI(axisX, 0, 1, axisX.navbq.vumsz, false, false);
                    else
                        RenderSweepPagesGDI(0, 1, bDrawIntensitySeries, bDrawAllXGridsInBackgroundOrFront, iXIndex, axisX, axisX.navbq.vumsz);

                    lmtkp = iOrigLeft;
                    lmtkr = iOrigRight;
                    m_viewXY.m_iMarginLeft = iOrigLeftAll;
                    m_viewXY.m_iMarginRight = iOrigRightAll;
                }
            }
        }

        // RenderSweepPagesGDI; names as RenderSweepPages (HasOverlappingEnabledScaleBreaks = IsBrokenScale, FreeAllSeriesDrawData = ClearMarkerData,
        // UpdateYAxisTopAndHeight = PreUpdateMargins, Lcal oqoit/oqoio/oqoip = DrawRectangle/Minimum/Maximum, m_rectClipSweepPage0/1 = navbl/navbm,
        // m_iVisibleRangeIndex0/1 = navbn/navbo, m_iMarginLeft/Right/m_iClientSizeW = lmtkp/lmtkr/lmtct).
        private void RenderSweepPagesGDI(int sweepPageIndex, int sweepPageCount, bool bDrawIntensitySeries, bool bDrawAllXGridsInBackgroundOrFront, int iXIndex, AxisX axisX,
            List<Lcal> listVisibleRange)
        {
            if (listVisibleRange != null && 0 < listVisibleRange.Count)
            {
                int marginLeftBackup = lmtkp;
                int marginRightBackup = lmtkr;
                int iViewXYMarginLeftBackup = m_viewXY.m_iMarginLeft;
                int iViewXYMarginRightBackup = m_viewXY.m_iMarginRight;

                bool hasOverlappingEnabledScaleBreaks = axisX.IsBrokenScale(sweepPageIndex);

                FreeAxesDrawData();
                ClearMarkerData();
                m_viewXY.PreUpdateMargins();

                for (int i = 0; i < listVisibleRange.Count; i++)
                {
                    Lcal VisibleRange = listVisibleRange[i];

                    lmtkp = m_viewXY.m_iMarginLeft = (int)VisibleRange.oqoit.Left;
                    lmtkr = m_viewXY.m_iMarginRight = (int)(lmtct - VisibleRange.oqoit.Right);

                    RectangleRD rectClipPage;
                    if (sweepPageIndex == 0)
                    {
                        axisX.navbn = i;
                        if (hasOverlappingEnabledScaleBreaks)
                            rectClipPage = new RectangleRD((int)VisibleRange.oqoit.X, (int)axisX.navbl.Y, (int)VisibleRange.oqoit.Width, (int)axisX.navbl.Height);
                        else
                            rectClipPage = axisX.navbl;
                    }
                    else
                    {
                        axisX.navbo = i;
                        if (hasOverlappingEnabledScaleBreaks)
                            rectClipPage = new RectangleRD((int)VisibleRange.oqoit.X, (int)axisX.navbl.Y, (int)VisibleRange.oqoit.Width, (int)axisX.navbl.Height);
                        else
                            rectClipPage = axisX.navbm;
                    }

                    RenderPageGDI(sweepPageIndex, sweepPageCount, bDrawIntensitySeries, bDrawAllXGridsInBackgroundOrFront, iXIndex, VisibleRange.oqoio, VisibleRange.oqoip, VisibleRange.oqoio, rectClipPage, axisX, i);
                }

                lmtkp = marginLeftBackup;
                lmtkr = marginRightBackup;
                m_viewXY.m_iMarginLeft = iViewXYMarginLeftBackup;
                m_viewXY.m_iMarginRight = iViewXYMarginRightBackup;
            }
        }

        // RenderPageGDI. GDI passes (device per body): DrawCursorsGDI = DrawCursorsGdi (LanneRen.CursorsAndMarkersGdi, GDI device only), DrawBands(false, ...) = DrawBands(false, ...),
        // DrawLineSeriesGDI / DrawStockSeriesGDI / DrawBlockSeriesGDI = LanneRen.SeriesGdi DrawLineSeries / DrawStockSeries / DrawBlockSeries (GDI device only),
        // DrawDigitalLineSeries(..., true) = RenderDigitalLines(..., true), DrawMapPointsGDI, ToBlockSeriesList = the ChartExtensions converters the engine page uses,
        // DrawBarSeriesGDI = LanneRen.MarkersAndHighLowGdi DrawBarSeries, DrawChartEventMarkersGDI = LanneRen.CursorsAndMarkersGdi DrawChartEventMarkersGdi, DrawIntensitySeriesGDI = LanneRen.WindowMessages DrawIntensitySeriesGdi; DrawPolygonSeriesGDI
        // / DrawPolygonSeriesTitleGDI / DrawLineCollectionsGDI / DrawConstantLinesGDI as here; DrawHighLowSeriesGDI = LanneRen.MarkersAndHighLowGdi DrawHighLowSeries (the GDI high-low
        // pass, same 7 parameters).
        private void RenderPageGDI(int sweepPageIndex, int sweepPageCount, bool drawIntensitySeries, bool drawAllXGridsInBackgroundOrFront, int xAxisIndex,
            double minimum, double maximum, double firstValueToDraw, RectangleRD rectClipPage, AxisX axisX, int rangeIndex)
        {
            int iClientSizeWCache = lmtct;
            int marginLeftBackup = lmtkp;
            int marginRightBackup = lmtkr;

            bool hasOverlappingEnabledScaleBreaks = axisX.IsBrokenScale(sweepPageIndex);

            Lcal axisRange = UpdateAxisSettingsAndActiveAxisRange(sweepPageIndex, axisX, rangeIndex);

            if (!drawAllXGridsInBackgroundOrFront)
            {
                DrawXGridGDI(axisX, sweepPageIndex, sweepPageCount, minimum, maximum, xAxisIndex, axisRange);
                lmtlq.dycla(rectClipPage);
            }

            RenderAnnotationsGDI(axisX, minimum, maximum, sweepPageIndex, sweepPageCount, rectClipPage, true, true, axisRange);

            if (rectClipPage.Width < 1)
            {
                lmtct = iClientSizeWCache;
                lmtkp = marginLeftBackup;
                lmtkr = marginRightBackup;
                m_viewXY.m_iMarginLeft = lmtkp;
                m_viewXY.m_iMarginRight = lmtkr;
                return;
            }

            RenderAnnotationsGDI(axisX, minimum, maximum, sweepPageIndex, sweepPageCount, rectClipPage, false, true, axisRange);

            if (_featureNumbers[8] > 0)
            {
                lmtlq.dycla(rectClipPage);
                DrawCursorsGdi(axisX, minimum, maximum, true, sweepPageIndex);

                lmtlq.dycla(rectClipPage);
                DrawPolygonSeriesGDI(axisX, SeriesDrawingOrderFilter.Behind, minimum, maximum, sweepPageIndex, rectClipPage);
                DrawBands(false, axisX, SeriesDrawingOrderFilter.Behind, minimum, maximum, sweepPageIndex, rectClipPage, rangeIndex);
                DrawConstantLinesGDI(axisX, SeriesDrawingOrderFilter.Behind, sweepPageIndex, rectClipPage);
                DrawLineCollectionsGDI(axisX, minimum, maximum, sweepPageIndex, rectClipPage, true, hasOverlappingEnabledScaleBreaks);

                if (sweepPageIndex != 1 && sweepPageCount != 2)
                    DrawBarSeries(axisX, rectClipPage, axisRange);
            }

            lmtlq.dycla(rectClipPage);
            if (drawIntensitySeries)
            {
                if (_featureNumbers[8] > 0)
                    DrawIntensitySeriesGdi(axisX, minimum, maximum, sweepPageIndex, firstValueToDraw, sweepPageCount, hasOverlappingEnabledScaleBreaks);
                if (_featureNumbers[9] > 0)
                    DrawMapPointsGDI(axisX);
                if (sweepPageIndex != 1 && sweepPageCount != 2)
                    lmtlq.dycla(rectClipPage);
            }

            if (_featureNumbers[8] > 0)
            {
                DrawHighLowSeries(axisX, minimum, maximum, sweepPageIndex, firstValueToDraw, sweepPageCount, false);

                DrawStockSeries(axisX, minimum, maximum, sweepPageIndex, firstValueToDraw, sweepPageCount, true);
                DrawLineSeries(axisX, minimum, maximum, sweepPageIndex, firstValueToDraw, sweepPageCount);
                DrawBlockSeries(m_viewXY.m_listSampleDataBlockSeries.SampleDataToBlockSeries(), axisX, minimum, maximum, sweepPageIndex, sweepPageCount);
                DrawBlockSeries(m_viewXY.m_listLiteLineSeries.LiteLineToBlockSeries(), axisX, minimum, maximum, sweepPageIndex, sweepPageCount);
                DrawBlockSeries(m_viewXY.m_listLiteFreeformLineSeries.LiteFreeformToBlockSeries(), axisX, minimum, maximum, sweepPageIndex, sweepPageCount);
                RenderDigitalLines(axisX, minimum, maximum, sweepPageIndex, sweepPageCount, true);
                DrawStockSeries(axisX, minimum, maximum, sweepPageIndex, firstValueToDraw, sweepPageCount, false);
                DrawLineCollectionsGDI(axisX, minimum, maximum, sweepPageIndex, rectClipPage, false, hasOverlappingEnabledScaleBreaks);
                DrawConstantLinesGDI(axisX, SeriesDrawingOrderFilter.OnFront, sweepPageIndex, rectClipPage);

                RectangleRD rectClipPageNoSegmentHeight = new RectangleRD(rectClipPage.X, 0, rectClipPage.Width, lmtcs);

                lmtlq.dycla(rectClipPage);
                DrawBands(false, axisX, SeriesDrawingOrderFilter.OnFront, minimum, maximum, sweepPageIndex, rectClipPage, rangeIndex);
                DrawPolygonSeriesGDI(axisX, SeriesDrawingOrderFilter.OnFront, minimum, maximum, sweepPageIndex, rectClipPage);

                foreach (BatchTextDrawItem p in m_viewXY.m_listPolygonSeriesTitles)
                    DrawPolygonSeriesTitleGDI(rectClipPage, p);
                lmtlq.dycla(rectClipPageNoSegmentHeight);
                DrawChartEventMarkersGdi(axisX, minimum, maximum, sweepPageIndex);
                lmtlq.dycla(rectClipPageNoSegmentHeight);
                DrawCursorsGdi(axisX, minimum, maximum, false, sweepPageIndex);

                RenderAnnotationsGDI(axisX, minimum, maximum, sweepPageIndex, sweepPageCount, rectClipPage, true, false, axisRange);
            }

            lmtlq.dycla(RectangleRD.Empty);

            lmtct = iClientSizeWCache;
            lmtkp = marginLeftBackup;
            lmtkr = marginRightBackup;
            m_viewXY.m_iMarginLeft = lmtkp;
            m_viewXY.m_iMarginRight = lmtkr;
        }
    }
}

// DrawSeriesTitlesGDI: the GDI series-title pass DrawXYChartGDI calls (three lists, per-type branches, 90 % font, stack-segment/graph-margin clipping and auto-label
// bookkeeping).
// Names as the engine pass DrawSeriesTitles maps them: OwnerAndChartValidAndAxesNotNull / SetSubNodeOwners / CheckAndUpdateSeriesX/YAxis = opjyo /
// ChangeParentChartNode / ContainsX/YAxisIndex; RenderTitleState DoNotRender/MovedByUser/AutolabelLocked/AutolabelFree/Location = _AutoPlacementStatus
// NORM/NORMAUTO/LOCKED/ON/OFF; m_iClientSizeW/H = lmtct/lmtcs; AxisY.ValueToCoord = GetValueToCoordinatesConversionResult, AxisX.ValueToCoordNonDPI = ValueToCoordF;
// m_rectTextMeasured = m_rectText, m_measureString = lmtgt; RemoveTitle = HandleBorderedFilledTitleRemove; m_pointLockedValuePosition = natzo;
// CalcCenterPointOfBatchTextDrawItem = ibimb; m_mousedObject.Item = m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem, MouseOverEffect.None =
// Highlight.None, MouseTitleHighlightColor = ibivs; MakeShadowBatchTextDrawItems = CreateShadowStackItems; AutoLabelItem = SeriesTitleLocation (m_drawItem /
// m_locationFormAsValues / m_aAvailableLocations = m_titleBorderedFilled / m_pointfAnchorCoord / m_pfLocationCandidates), AddItem = AddSeriesTitle, AddNonMovableTitle
// = AddNonMovableItems; the view's m_drawRoundGraphRect(Inside) = natrb (natrc).
// CalculateDraggedTitleLocationGDI = LightningChart.TitlesAndBackground CalculateTitlePosition (same steps; returns the engine point).
// GDI device m_rdGDI = lmtlq (gtawf): GetClipRect dyckz, SetClipRect dycla, DrawRotatedStringBatch dyckv, DrawRotatedString(text, location, anchor, font, color, angle,
// ref rect) dyckx; the title border style goes through ChartExtensions.ToBorderKind (as LanneRen.SeriesGdi/HorizontalBarsGdi).
namespace ElvaRo.WinForms.Charting
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;
    using ElvaRo.RenderingDefinitions;
    using ElvaRo.WinForms.Charting.Axes;
    using ElvaRo.WinForms.Charting.SeriesXY;
    using ElvaRo.WinForms.Charting.Titles;
    using ElvaRo.WinForms.Charting.Views.ViewXY;

    public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt
    {
        /// <summary>
        /// Draws the titles of all visible series of the XY view with the GDI engine. Titles go
        /// into three lists. Plain titles are drawn in one batch. Titles limited to the stack
        /// segment are clipped one at a time to their own Y-axis segment. Titles limited to the
        /// graph are clipped to the rounded graph rectangle. Titles under free auto placement are
        /// not drawn here; they are only handed to the auto label locator.
        /// </summary>
        private void DrawSeriesTitlesGDI()
        {
            // Filled per Y axis by GetGraphSegmentTopAndHeight and shared by every series of that
            // axis when it computes alignment positions and segment clipping.
            float _yTop = 0, _ySegHeight = 0;
            // The anchors carry over from one series to the next. A branch that does not set them,
            // such as a dragged title before CalculateDraggedTitleLocationGDI or a polygon with a
            // Location state, keeps the values left by the previous title.
            Alignment anchorY = Alignment.Center, anchorX = Alignment.Center;

            // Like the anchors, this location is kept across series. Only the Location, dragged
            // and locked branches overwrite it.
            RenderingDefinitions.PointFloat pnLocation = new RenderingDefinitions.PointFloat();

            List<RenderingDefinitions.BatchTextDrawItem> list = new List<RenderingDefinitions.BatchTextDrawItem>();
            List<RenderingDefinitions.BatchTextDrawItem> markedInsideGraph = new List<RenderingDefinitions.BatchTextDrawItem>();
            List<RenderingDefinitions.BatchTextDrawItem> segmentLimited = new List<RenderingDefinitions.BatchTextDrawItem>();
            // Points to whichever list the current series chose. Polygon and Band series never set
            // it, so their items would go to the last list chosen; they are never drawn here,
            // though, because isPolygon skips the draw path.
            List<RenderingDefinitions.BatchTextDrawItem> targetList = list;

            {
                if (m_viewXY.m_listYAxes != null)
                {
                    foreach (AxisY axisY in m_viewXY.m_listYAxes ?? Enumerable.Empty<AxisY>())
                    {


                        IList<SeriesBaseXY> serieses = m_viewXY.GetSeriesOfAxisY(axisY);

                        // The segment bounds belong to the axis and not to each series, so they
                        // are read once per axis before its series are walked.
                        axisY.GetGraphSegmentTopAndHeight(out _yTop, out _ySegHeight);

                        foreach (SeriesBaseXY series in serieses)
                        {
                            BorderedFilledTitle title = null;

                            // The default is true. The border fill is therefore limited to the
                            // graph unless a Location-placed title or a constant line title turns
                            // it off.
                            bool limitToGraph = true;

                            if (series.m_bVisible)
                            {

                                #region should update subnodes or not
                                // Owners and axes are repaired before any axis lookup below.
                                // Without this, the axis checks could see a series that is
                                // detached from the view.
                                if (!series.opjyo(this.m_viewXY))
                                {
                                    series.ChangeParentChartNode(m_viewXY);
                                }
                                // A series whose X or Y axis can't be resolved aborts the whole
                                // title pass with an exception, rather than drawing titles at a
                                // wrong position.
                                if (!this.m_viewXY.ContainsXAxisIndex(series))
                                {
                                    throw new ChartException(
                                        this, 
                                        MessageType.InvalidAxisIndexForSeries,
                                        "Invalid x-axis or index for series when trying to draw titles.",
                                        false
                                        );
                                }
                                if (!this.m_viewXY.ContainsYAxisIndex(series))
                                {
                                    throw new ChartException(
                                        this,
                                        MessageType.InvalidAxisIndexForSeries,
                                        "Invalid y-axis or index for series when trying to draw titles.",
                                        false
                                        );
                                }
                                #endregion

                                bool isPolygon = false;
                                // Stays DoNotRender for series types that none of the branches
                                // below handle. Those have no title, so they skip drawing.
                                _AutoPlacementStatus renderTitleState = _AutoPlacementStatus.NORM;

                                if (series is PointLineSeriesBase
                                    || series is BarSeries
                                    || series is StockSeries
                                    || series is IntensitySeriesBase
                                    || series is LineCollection
                                    || series is BlockSeriesBase
                                    )
                                {
                                    SeriesTitle seriesTitle = null;

                                    if (series is PointLineSeriesBase)
                                    {
                                        seriesTitle = ((PointLineSeriesBase)series).m_title;
                                    }
                                    else if (series is BarSeries)
                                    {
                                        seriesTitle = ((BarSeries)series).m_title;
                                    }
                                    else if (series is StockSeries)
                                    {
                                        seriesTitle = ((StockSeries)series).m_title;
                                    }
                                    else if (series is IntensitySeriesBase)
                                    {
                                        seriesTitle = ((IntensitySeriesBase)series).m_title;
                                    }
                                    else if (series is LineCollection)
                                    {
                                        seriesTitle = ((LineCollection)series).m_title;
                                    }
                                    else if (series is BlockSeriesBase)
                                    {
                                        seriesTitle = ((BlockSeriesBase)series).m_title;
                                    }


                                    // Stack-segment limiting takes precedence over
                                    // LimitInsideGraphMargins. A series with both set is clipped
                                    // only to its segment.
                                    if (series.m_bLimitYToStackSegment)
                                    {
                                        targetList = segmentLimited;
                                    }
                                    else if (seriesTitle.m_bLimitInsideGraphMargins)
                                    {
                                        targetList = markedInsideGraph;
                                    }
                                    else
                                    {
                                        targetList = list;
                                    }

                                    // A hidden title still donates its series' points to the auto
                                    // label locator when auto placement is on. This lets other
                                    // titles be placed so they avoid this series' data.
                                    if (seriesTitle.m_bVisible == false)
                                    {
                                        if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
                                        {
                                            if (series is PointLineSeriesBase)
                                            {
                                                m_viewXY.m_autoLabelLocator.AddSeriesPoints(series as PointLineSeriesBase);
                                            }
                                            else if (series is LineCollection)
                                            {
                                                m_viewXY.m_autoLabelLocator.AddSeriesPoints(series as LineCollection);
                                            }
                                            else if (series is BlockSeriesBase)
                                            {
                                                m_viewXY.m_autoLabelLocator.AddSeriesPoints(series as BlockSeriesBase);
                                            }
                                        }
                                        continue;
                                    }

                                    title = seriesTitle;

                                    // Priority is: a drag by the user overrides auto placement,
                                    // and auto placement only applies when the view-wide switch
                                    // and the title's own flag are both on. In every other case
                                    // the title uses its alignment and offset.
                                    if (seriesTitle.m_bDraggedByUser)
                                    {
                                        renderTitleState = _AutoPlacementStatus.NORMAUTO;
                                    }
                                    else
                                        if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
                                    {
                                        if (seriesTitle.m_bAutoPlacement)
                                        {
                                            if (seriesTitle.m_bLockAutoPosition)
                                            {
                                                renderTitleState = _AutoPlacementStatus.LOCKED;
                                            }
                                            else
                                            {
                                                renderTitleState = _AutoPlacementStatus.ON;
                                            }
                                        }
                                        else
                                        {
                                            renderTitleState = _AutoPlacementStatus.OFF;
                                        }
                                    }
                                    else
                                    {
                                        renderTitleState = _AutoPlacementStatus.OFF;
                                    }

                                    if (renderTitleState == _AutoPlacementStatus.OFF)
                                    {

                                     
                                        // An outer border is drawn outside the text rectangle. The
                                        // anchor point is pushed inward by the border width so the
                                        // border is not cut off at the graph edge. For example,
                                        // with a left margin of 50 and a border of 2, x = 51 + 2 =
                                        // 53.
                                        bool titleOutside = seriesTitle.m_border.m_style == BorderType.Outer;

                                        float borderWidth = (float)seriesTitle.m_border.m_dWidth;

                                        limitToGraph = seriesTitle.m_bLimitInsideGraphMargins;

                                        float x = 0, y = 0;
                                        // The anchor is the side of the text that touches the
                                        // point. A left-aligned title anchors Far, so its text
                                        // grows rightward into the graph. A right-aligned title
                                        // anchors Near, so its text grows leftward.
                                        if (seriesTitle.m_enumHorizAlign == AlignmentHorizontal.Left)
                                        {
                                            // The +1 and -1 keep the title one pixel inside the
                                            // graph margins. The cast to int snaps the position to
                                            // whole pixels.
                                            x = (int)(m_viewXY.m_iMarginLeft + 1);
                                            if (titleOutside)
                                            {
                                                x += borderWidth;
                                            }
                                            anchorX = Alignment.Far;
                                        }
                                        else if (seriesTitle.m_enumHorizAlign == AlignmentHorizontal.Center)
                                        {
                                            // Horizontal center of the graph area. For example,
                                            // with margins of 50 and 30 and a client width of 800,
                                            // x = (50 + 800 - 30) / 2 = 410.
                                            x = (int)((m_viewXY.m_iMarginLeft + lmtct - m_viewXY.m_iMarginRight) / 2);
                                            anchorX = Alignment.Center;
                                        }
                                        else
                                        {
                                            x = (int)(lmtct - m_viewXY.m_iMarginRight - 1);
                                            if (titleOutside)
                                            {
                                                x -= borderWidth;
                                            }
                                            anchorX = Alignment.Near;
                                        }

                                        if (seriesTitle.m_enumVertAlign == AlignmentVertical.Top)
                                        {
                                            y = _yTop;
                                            if (titleOutside)
                                            {
                                                y += borderWidth;
                                            }
                                            anchorY = Alignment.Far;
                                        }
                                        else if (seriesTitle.m_enumVertAlign == AlignmentVertical.Center)
                                        {
                                            // A polygon series with centered horizontal alignment
                                            // leaves y at 0 here. This branch is only reached for
                                            // the series types listed above, so the condition
                                            // always holds in this branch.
                                            if (!(series is PolygonSeries) || seriesTitle.m_enumHorizAlign != AlignmentHorizontal.Center)
                                            {
                                                // Middle of this axis' segment. For example, with
                                                // top = 40 and height = 200, y = 140.
                                                y = (_yTop + _yTop + _ySegHeight) / 2;
                                            }
                                            anchorY = Alignment.Center;
                                        }
                                        else
                                        {
                                            y = _yTop + _ySegHeight;
                                            if (titleOutside)
                                            {
                                                y -= borderWidth;
                                            }
                                            anchorY = Alignment.Near;
                                        }

                                        // The user offset is added after alignment and border
                                        // adjustment, so it moves the title relative to the
                                        // aligned point.
                                        x += seriesTitle.m_offset.m_iX;
                                        y += seriesTitle.m_offset.m_iY;

                                        pnLocation = new RenderingDefinitions.PointFloat(x, y);
                                    }
                                }

                                else if (series is PolygonSeries)
                                {
                                    // isPolygon makes the drawing step below skip these titles.
                                    // Only their auto label bookkeeping runs.
                                    isPolygon = true;

                                    renderTitleState = _AutoPlacementStatus.NORM;

                                    // A Location state here computes no location. pnLocation keeps
                                    // its value from an earlier series.
                                    PolygonSeriesTitle polygonTitle = (series as PolygonSeries).m_title;

                                    if (polygonTitle.m_bVisible == false)
                                    {
                                        continue;
                                    }

                                    title = polygonTitle;

                                    if (polygonTitle.m_bDraggedByUser)
                                    {
                                        renderTitleState = _AutoPlacementStatus.NORMAUTO;
                                    }
                                    else
                                        if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
                                    {
                                        if (polygonTitle.m_bAutoPlacement)
                                        {
                                            if (polygonTitle.m_bLockAutoPosition)
                                            {
                                                renderTitleState = _AutoPlacementStatus.LOCKED;
                                            }
                                            else
                                            {
                                                renderTitleState = _AutoPlacementStatus.ON;
                                            }
                                        }
                                        else
                                        {
                                            renderTitleState = _AutoPlacementStatus.OFF;
                                        }
                                    }
                                    else
                                    {
                                        renderTitleState = _AutoPlacementStatus.OFF;
                                    }
                                }
                                else if (series is ConstantLine)
                                {
                                    ConstantLine constantLine = series as ConstantLine;
                                    SeriesTitle seriesTitle = constantLine.m_title;


                                    if (seriesTitle.m_bVisible == false)
                                    {
                                        continue;
                                    }
                                    // Unlike the series types above, a constant line checks target
                                    // list selection only after its visibility test. A hidden
                                    // constant line title therefore never feeds the auto label
                                    // locator.
                                    if (series.m_bLimitYToStackSegment)
                                    {
                                        targetList = segmentLimited;
                                    }
                                    else if (seriesTitle.m_bLimitInsideGraphMargins)
                                    {
                                        targetList = markedInsideGraph;
                                    }
                                    else
                                    {
                                        targetList = list;
                                    }

                                    title = seriesTitle;

                                    limitToGraph = seriesTitle.m_bLimitInsideGraphMargins;

                                    if (seriesTitle.m_bDraggedByUser)
                                    {
                                        renderTitleState = _AutoPlacementStatus.NORMAUTO;
                                    }
                                    else
                                        if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
                                    {
                                        if (seriesTitle.m_bAutoPlacement)
                                        {
                                            if (seriesTitle.m_bLockAutoPosition)
                                            {
                                                renderTitleState = _AutoPlacementStatus.LOCKED;
                                            }
                                            else
                                            {
                                                renderTitleState = _AutoPlacementStatus.ON;
                                            }
                                        }
                                        else
                                        {
                                            renderTitleState = _AutoPlacementStatus.OFF;
                                        }
                                    }
                                    else
                                    {
                                        renderTitleState = _AutoPlacementStatus.OFF;
                                    }

                                    if (renderTitleState == _AutoPlacementStatus.OFF)
                                    {

                                        float x = 0, y = 0;

                                        if (seriesTitle.m_enumHorizAlign == AlignmentHorizontal.Left)
                                        {
                                            x = (int)(m_viewXY.m_iMarginLeft + 1);
                                            if (seriesTitle.m_border.m_style == BorderType.Outer)
                                            {
                                                x += (float)seriesTitle.m_border.m_dWidth;
                                            }
                                            anchorX = Alignment.Far;
                                        }
                                        else if (seriesTitle.m_enumHorizAlign == AlignmentHorizontal.Center)
                                        {
                                            x = (int)((m_viewXY.m_iMarginLeft + lmtct - m_viewXY.m_iMarginRight) / 2);
                                            anchorX = Alignment.Center;
                                        }
                                        else
                                        {
                                            x = (int)(lmtct - m_viewXY.m_iMarginRight - 1);
                                            if (seriesTitle.m_border.m_style == BorderType.Outer)
                                            {
                                                x -= (float)seriesTitle.m_border.m_dWidth;
                                            }
                                            anchorX = Alignment.Near;
                                        }

                                        {
                                            // The title follows the constant line's value on its Y
                                            // axis, rounded to whole pixels. The vertical
                                            // alignment only picks which side of the line the text
                                            // sits on.
                                            y = MathRoutines.RoundToInt(constantLine.m_axisY.GetValueToCoordinatesConversionResult(constantLine.m_dValue, _yTop, _ySegHeight));
                                            if (seriesTitle.m_enumVertAlign == AlignmentVertical.Top)
                                            {
                                                // The anchors are the reverse of plot-edge
                                                // alignment. Top anchors Near, so the text sits
                                                // above the line. Bottom anchors Far, so the text
                                                // sits below it.
                                                anchorY = Alignment.Near;
                                                if (seriesTitle.m_border.m_style == BorderType.Outer)
                                                {
                                                    // The doubled semicolon is an empty statement and
                                                    // does nothing.
                                                    y += (float)seriesTitle.m_border.m_dWidth; ;
                                                }
                                            }
                                            else if (seriesTitle.m_enumVertAlign == AlignmentVertical.Center)
                                            {
                                                anchorY = Alignment.Center;
                                            }
                                            else
                                            {
                                                anchorY = Alignment.Far;
                                                if (seriesTitle.m_border.m_style == BorderType.Outer)
                                                {
                                                    y -= (float)seriesTitle.m_border.m_dWidth;
                                                }
                                            }

                                            // When the line is limited to its stack segment, its
                                            // title is dropped once the line lies more than half a
                                            // text height outside the segment. For example, with
                                            // top = 40, height = 200 and a text height of 16, only
                                            // y values from 32 to 248 are drawn.
                                            if (constantLine.m_bLimitYToStackSegment)
                                            {
                                                SharedFont sharedFont = title.m_font;

                                                // Measurement is cached in m_rectText. Only
                                                // an empty rectangle triggers a new measure with the
                                                // full-size font.
                                                if (title.m_rectText == RenderingDefinitions.RectangleRD.Empty)
                                                {
                                                    title.m_rectText = this.lmtgt(title.m_strTitleText, sharedFont);
                                                }

                                                float halfHeight = title.m_rectText.Height / 2;

                                                if (y < _yTop - halfHeight || _yTop + _ySegHeight + halfHeight < y)
                                                {
                                                    // Skips the title completely. No drawing and no auto
                                                    // label registration happen for this series.
                                                    continue;
                                                }
                                            }

                                            x += seriesTitle.m_offset.m_iX;
                                            y += seriesTitle.m_offset.m_iY;

                                            pnLocation = new RenderingDefinitions.PointFloat(x, y);
                                        }
                                    }
                                }

                                else if (series is Band)
                                {
                                    // A Band is treated like a polygon. Its title is never drawn
                                    // by this method, and no Location is computed for it.
                                    isPolygon = true;
                                    
                                    SeriesTitle seriesTitle = ((series as Band).m_title);

                                    if (seriesTitle.m_bVisible == false)
                                    {
                                        continue;
                                    }

                                    title = seriesTitle;

                                    if(seriesTitle.m_bDraggedByUser)
                                    {
                                        renderTitleState = _AutoPlacementStatus.NORMAUTO;
                                    }
                                    else
                                        if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
                                    {
                                        if (seriesTitle.m_bAutoPlacement)
                                        {
                                            if (seriesTitle.m_bLockAutoPosition)
                                            {
                                                renderTitleState = _AutoPlacementStatus.LOCKED;
                                            }
                                            else
                                            {
                                                renderTitleState = _AutoPlacementStatus.ON;
                                            }
                                        }
                                        else
                                        {
                                            renderTitleState = _AutoPlacementStatus.OFF;
                                        }
                                    }
                                    else
                                    {
                                        renderTitleState = _AutoPlacementStatus.OFF;
                                    }
                                }

                                // title is null for series types that no branch handles, and for
                                // Polygon, ConstantLine and Band titles whose visibility check
                                // failed.
                                if (title != null)
                                {
                                    if (title.m_bVisible == true)
                                    {

                                        // A dragged title leaves auto placement. It is removed
                                        // from the locator, and its series' points are added so
                                        // the titles still placed automatically avoid its data.
                                        if (renderTitleState == _AutoPlacementStatus.NORMAUTO && m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
                                        {
                                            m_viewXY.m_autoLabelLocator.HandleBorderedFilledTitleRemove(title);
                                            if (series is PointLineSeriesBase)
                                            {
                                                m_viewXY.m_autoLabelLocator.AddSeriesPoints(series as PointLineSeriesBase);
                                            }
                                            else if (series is LineCollection)
                                            {
                                                m_viewXY.m_autoLabelLocator.AddSeriesPoints(series as LineCollection);
                                            }
                                            else if (series is BlockSeriesBase)
                                            {
                                                m_viewXY.m_autoLabelLocator.AddSeriesPoints(series as BlockSeriesBase);
                                            }
                                        }
                                        // Titles are drawn at 90 % of the configured font size.
                                        // For example, a 10 pt font is drawn at 9 pt.
                                        SharedFont sharedFont = new SharedFont(title.m_font, title.m_font.Size * 0.9f);

                                        // The cached measurement is swapped out for the
                                        // reduced-font size only while this title is being drawn.
                                        // It is restored below, so the constant line segment test
                                        // above keeps using its own cache.
                                        RectangleRD prevRect = title.m_rectText;
                                        title.m_rectText = lmtgt(title.m_strTitleText, sharedFont);


                                        if (renderTitleState == _AutoPlacementStatus.NORMAUTO)
                                        {
                                            // The dragged branch sets both the anchors and the
                                            // location itself, replacing whatever the alignment
                                            // code produced.
                                            pnLocation = CalculateTitlePosition(title, ref anchorY, ref anchorX);
                                        }
                                        else if (renderTitleState == _AutoPlacementStatus.LOCKED)
                                        {
                                            // A locked auto label keeps its position in axis
                                            // values and is converted back to pixels on each pass.
                                            // It therefore follows zooming and panning, centered
                                            // on that point.
                                            pnLocation.X = (int)series.m_axisX.ValueToCoordF(title.natzo.X, false, null);
                                            pnLocation.Y = (int)series.m_axisY.GetValueToCoordinatesConversionResult(title.natzo.Y, _yTop, _ySegHeight);
                                            anchorX = Alignment.Center;
                                            anchorY = Alignment.Center;
                                        }

                                        ElvaRo.RenderingDefinitions.BatchTextDrawItem titleDrawItem = new ElvaRo.RenderingDefinitions.BatchTextDrawItem(series, title, title.m_strTitleText, pnLocation, sharedFont, title.m_color, (ElvaRo.RenderingDefinitions.Alignment)anchorX, (ElvaRo.RenderingDefinitions.Alignment)anchorY, title.m_dAngle, ref title.m_rectText);

                                        // The text size is measured again into the draw item,
                                        // because the constructor receives m_rectText by
                                        // reference and may use it differently.
                                        titleDrawItem.m_rectFTextMeasured = lmtgt(title.m_strTitleText, sharedFont);

                                        // The anchor-based location is turned into the text
                                        // center, so the rectangle below can be centered on it
                                        // whatever the anchors are.
                                        RenderingDefinitions.PointFloat dNewLocation = ibimb(titleDrawItem, lmtgt);

                                        RenderingDefinitions.RectangleRD drawRect = new RenderingDefinitions.RectangleRD(dNewLocation.X - title.m_rectText.Width / 2, dNewLocation.Y - title.m_rectText.Height / 2, title.m_rectText.Width, title.m_rectText.Height);
                                        // The draw rectangle is kept on the title in whole pixels.
                                        // It is used for hit testing and is also the size handed
                                        // to the auto label item.
                                        title.m_rectDraw = new RenderingDefinitions.RectangleRD((int)drawRect.Left, (int)drawRect.Top, (int)drawRect.Width, (int)drawRect.Height);

                                        RectangleRD rectClip;
                                        // Polygon and Band titles, and titles that are free for
                                        // auto placement, are not drawn here. The locator places
                                        // and draws those later.
                                        if (!isPolygon && renderTitleState != _AutoPlacementStatus.ON)
                                        {
                                            // The clip is narrowed to the segment only while the
                                            // border fill is drawn, then restored. Text clipping
                                            // for these titles happens later, in the
                                            // segmentLimited loop.
                                            rectClip = lmtlq.dyckz();
                                            if (series.m_bLimitYToStackSegment == true)
                                            {
                                                lmtlq.dycla(new RenderingDefinitions.RectangleRD(rectClip.X, _yTop, rectClip.Width, _ySegHeight));
                                            }

                                            // The border and fill are drawn right away. The text
                                            // is only queued, so every fill lies under every title
                                            // text drawn in the batches below.
                                            DrawRectFillRotatedBorderedGDI(drawRect, new RenderingDefinitions.PointFloat(0.5f, 0.5f), title.m_fill, limitToGraph, m_viewXY.natrc, title.m_dAngle, ChartExtensions.ToBorderKind(title.m_border.m_style), (float)title.m_border.m_dWidth, title.m_border.m_color1, title.m_border.m_color2);

                                            // The highlight color is set on the draw item and not
                                            // on the title. Shadow items are created after this,
                                            // so they copy the highlighted color.
                                            if (title == m_viewXY.m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem && title.m_mouseHighlight != Highlight.None)
                                            {
                                                titleDrawItem.m_color = ibivs(title);
                                            }

                                            if (series.m_bLimitYToStackSegment == true)
                                            {
                                                lmtlq.dycla(rectClip);
                                            }

                                            // Shadows are added before the text so that the text
                                            // draws on top of them in the same list.
                                            targetList.AddRange(title.m_shadow.CreateShadowStackItems(titleDrawItem));
                                            targetList.Add(titleDrawItem);
                                        }
                                        else
                                        {
                                            // A null draw item means the auto label branch below
                                            // registers no non-movable title for this series.
                                            titleDrawItem = null;
                                        }
                                    
                                        title.m_rectText = prevRect;
                                        {
                                            SeriesTitleLocation autoLabelItem = null;
                                            RectangleRD titleMeasureRect = new RectangleRD(title.m_rectDraw.Location, title.m_rectDraw.Size);

                                            if (series is PointLineSeriesBase
                                            || series is BarSeries
                                            || series is StockSeries
                                            || series is IntensitySeriesBase
                                            || series is LineCollection
                                            || series is BlockSeriesBase
                                            )
                                            {
                                                SeriesTitle seriesTitle = null;

                                                if (series is PointLineSeriesBase)
                                                {
                                                    seriesTitle = ((PointLineSeriesBase)series).m_title;
                                                }
                                                else if (series is BarSeries)
                                                {
                                                    seriesTitle = ((BarSeries)series).m_title;
                                                }
                                                else if (series is StockSeries)
                                                {
                                                    seriesTitle = ((StockSeries)series).m_title;
                                                }
                                                else if (series is IntensitySeriesBase)
                                                {
                                                    seriesTitle = ((IntensitySeriesBase)series).m_title;
                                                }
                                                else if (series is LineCollection)
                                                {
                                                    seriesTitle = ((LineCollection)series).m_title;
                                                }
                                                else if (series is BlockSeriesBase)
                                                {
                                                    seriesTitle = ((BlockSeriesBase)series).m_title;
                                                }

                                                if (renderTitleState == _AutoPlacementStatus.ON || renderTitleState == _AutoPlacementStatus.LOCKED)
                                                {
                                                    // The auto label item is created once and kept on
                                                    // the title, then refreshed on later passes. A free,
                                                    // unlocked title has its solved position and
                                                    // candidate locations cleared, so the locator places
                                                    // it again. A locked one keeps its stored value
                                                    // position.
                                                    if (seriesTitle.m_autoLabelItem == null)
                                                    {
                                                        seriesTitle.m_autoLabelItem = new SeriesTitleLocation(
                                                                 new RenderingDefinitions.BatchTextDrawItem(
                                                                  series, seriesTitle,
                                                                  seriesTitle.m_strTitleText,
                                                                  new RenderingDefinitions.PointFloat(),
                                                                  sharedFont,
                                                                  seriesTitle.m_color,
                                                                  RenderingDefinitions.Alignment.Center,
                                                                  RenderingDefinitions.Alignment.Center,
                                                                  seriesTitle.m_dAngle, ref titleMeasureRect)
                                                               );
                                                    }
                                                    else
                                                    {
                                                        seriesTitle.m_autoLabelItem.m_titleBorderedFilled.m_color = seriesTitle.m_color;
                                                        seriesTitle.m_autoLabelItem.m_titleBorderedFilled.m_dAngle = seriesTitle.m_dAngle;
                                                        seriesTitle.m_autoLabelItem.m_titleBorderedFilled.m_font = sharedFont;
                                                        seriesTitle.m_autoLabelItem.m_titleBorderedFilled.m_objectRelated = series;
                                                        seriesTitle.m_autoLabelItem.m_titleBorderedFilled.m_strText = seriesTitle.m_strTitleText;
                                                        seriesTitle.m_autoLabelItem.m_titleBorderedFilled.m_titleRelated = seriesTitle;

                                                        if (!seriesTitle.m_bLockAutoPosition)
                                                        {
                                                            seriesTitle.m_autoLabelItem.m_pointfAnchorCoord = new PointDouble2D(double.NaN, double.NaN, null);
                                                            seriesTitle.m_autoLabelItem.m_pfLocationCandidates = null;
                                                        }
                                                    }

                                                    autoLabelItem = seriesTitle.m_autoLabelItem;
                                                }
                                            }
                                            else if (series is ConstantLine)
                                            {
                                                SeriesTitle seriesTitle = (series as ConstantLine).m_title;

                                                if (renderTitleState == _AutoPlacementStatus.ON || renderTitleState == _AutoPlacementStatus.LOCKED)
                                                {
                                                    if (seriesTitle.m_autoLabelItem == null)
                                                    {
                                                        seriesTitle.m_autoLabelItem = new SeriesTitleLocation(
                                                                 new RenderingDefinitions.BatchTextDrawItem(
                                                                  series, seriesTitle,
                                                                  seriesTitle.m_strTitleText,
                                                                  new RenderingDefinitions.PointFloat(),
                                                                  sharedFont,
                                                                  seriesTitle.m_color,
                                                                  RenderingDefinitions.Alignment.Center,
                                                                  RenderingDefinitions.Alignment.Center,
                                                                  seriesTitle.m_dAngle, ref titleMeasureRect)
                                                               );
                                                    }
                                                    else
                                                    {
                                                        seriesTitle.m_autoLabelItem.m_titleBorderedFilled.m_color = seriesTitle.m_color;
                                                        seriesTitle.m_autoLabelItem.m_titleBorderedFilled.m_dAngle = seriesTitle.m_dAngle;
                                                        seriesTitle.m_autoLabelItem.m_titleBorderedFilled.m_font = sharedFont;
                                                        seriesTitle.m_autoLabelItem.m_titleBorderedFilled.m_objectRelated = series;
                                                        seriesTitle.m_autoLabelItem.m_titleBorderedFilled.m_strText = seriesTitle.m_strTitleText;
                                                        seriesTitle.m_autoLabelItem.m_titleBorderedFilled.m_titleRelated = seriesTitle;

                                                        if (!seriesTitle.m_bLockAutoPosition)
                                                        {
                                                            seriesTitle.m_autoLabelItem.m_pointfAnchorCoord = new PointDouble2D(double.NaN, double.NaN, null);
                                                            seriesTitle.m_autoLabelItem.m_pfLocationCandidates = null;
                                                        }
                                                    }

                                                    autoLabelItem = seriesTitle.m_autoLabelItem;
                                                }
                                            }

                                            // Free titles are given to the locator to be placed.
                                            // Every title drawn here is registered as a fixed
                                            // obstacle that the free titles must avoid.
                                            if (renderTitleState == _AutoPlacementStatus.ON)
                                            {
                                                if (autoLabelItem != null)
                                                {
                                                    m_viewXY.m_autoLabelLocator.AddSeriesTitle(autoLabelItem);
                                                }
                                            }
                                            else
                                            {
                                                if (titleDrawItem != null)
                                                {
                                                    m_viewXY.m_autoLabelLocator.AddNonMovableItems(titleDrawItem);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // An invisible series takes its title out of the auto label
                                // locator, so it neither takes a place nor blocks other titles.
                                BorderedFilledTitle titleAdv = null;

                                if (series is PointLineSeriesBase)
                                {
                                    titleAdv = ((PointLineSeriesBase)series).m_title;
                                }
                                else if (series is BarSeries)
                                {
                                    titleAdv = ((BarSeries)series).m_title;
                                }
                                else if (series is StockSeries)
                                {
                                    titleAdv = ((StockSeries)series).m_title;
                                }
                                else if (series is IntensitySeriesBase)
                                {
                                    titleAdv = ((IntensitySeriesBase)series).m_title;
                                }
                                else if (series is ConstantLine)
                                {
                                    titleAdv = (series as ConstantLine).m_title;
                                }
                                else if (series is Band)
                                {
                                    titleAdv = (series as Band).m_title;
                                }
                                else if (series is PolygonSeries)
                                {
                                    titleAdv = (series as PolygonSeries).m_title;
                                }
                                else if (series is LineCollection)
                                {
                                    titleAdv = (series as LineCollection).m_title;
                                }
                                else if (series is BlockSeriesBase)
                                {
                                    titleAdv = (series as BlockSeriesBase).m_title;
                                }

                                if (titleAdv != null)
                                {
                                    m_viewXY.m_autoLabelLocator.HandleBorderedFilledTitleRemove(titleAdv);
                                }
                            }
                        }
                    }
                }
            }

            // Titles with no clipping need are drawn together under the current clip.
            if (list.Count > 0)
            {
                lmtlq.dyckv(list);
            }

            if (segmentLimited.Count > 0)
            {
                RenderingDefinitions.RectangleRD rectClip = lmtlq.dyckz();

                // Each item is clipped to the graph's horizontal extent and to its own series' Y
                // segment. A series with no Y axis falls back to the full height between the top
                // and bottom margins.
                foreach (BatchTextDrawItem bti in segmentLimited)
                {
                    SeriesBaseXY concSeries = bti.m_objectRelated as SeriesBaseXY;
                    if (concSeries != null)
                    {
                        float yTop = m_viewXY.m_iMarginTop;
                        float ySegHeight = (lmtcs - yTop - m_viewXY.m_iMarginBottom);

                        if (concSeries.m_axisY != null)
                        {
                            concSeries.m_axisY.GetGraphSegmentTopAndHeight(out yTop, out ySegHeight);
                        }

                        lmtlq.dycla(new RenderingDefinitions.RectangleRD(m_viewXY.natrc.X, yTop, m_viewXY.natrc.Width, ySegHeight));
                        lmtlq.dyckx(bti.m_strText, bti.m_pnLocation, bti.m_pnAnchor, bti.m_font, bti.m_color, bti.m_dAngle, ref bti.m_rectFTextMeasured);
                    }
                }

                // Restores the caller's clip so later drawing is not limited to the last segment.
                lmtlq.dycla(rectClip);
            }

            if (markedInsideGraph.Count > 0)
            {
                RenderingDefinitions.RectangleRD rectClip = lmtlq.dyckz();
                // Titles marked to stay inside the graph margins are clipped to the rounded graph
                // rectangle, and then the previous clip is restored.
                lmtlq.dycla(m_viewXY.natrb);

                lmtlq.dyckv(markedInsideGraph);

                lmtlq.dycla(rectClip);
            }
        }
    }
}

// The chart's public print members: PrintPreview(), PrintPreview(header, footer, autoCloseAfterPrint), Print(),
// PrintWithPageSetup, PrintWithPrinterSelection, ResetPageSettings, Print(8 arguments). HasRenderDevice = CheckDrawingReady
// (the same three checks), GetUpdateType = UpdateChartUpdateType, IsRenderingRunning() = the draw timer's state
// ChartTools.IsTimerEnabled(lmtbp) (the flag PrintProvider hands to ibiiy's timer restart),
// PrintPreviewDialogWithHeaderAndFooter = Printing.Preview (the constructor takes chart, header, footer, close-after-print,
// update type, timer state), PrintingService = PrintProvider (its 6th argument is the settings store the preview also reads;
// DoPrint sets the texts), PrintWithSelectedMethod = DoPrint, PrintRequest/PrintRequestHandler =
// ImageDrawnOnChart/ImageDrawnHandler (raised when a captured frame is drawn), OnPrintRequest of the print service =
// PrintProvider.CompletePrint, m_printerSettings = PrinterSettings_.
namespace ElvaRo.WinForms.Charting
{
    using System.Drawing.Printing;
    using System.Windows.Forms;

    public sealed partial class LightningChart
    {
		/// <summary>
		/// Show pringint dialog and print chart.
		/// </summary>
		public void PrintPreview()
		{
			if (!CheckDrawingReady())
			{
				return;
			}

			Charting.Printing.Preview dialog =
				new Charting.Printing.Preview(this, null, null, false, UpdateChartUpdateType(), ChartTools.IsTimerEnabled(lmtbp));

			// Subscribed only for the life of the modal dialog. Removing a new delegate instance
			// works because delegates with the same target and method compare equal.
			ImageDrawnOnChart += new ImageDrawnHandler(dialog.OnPrintRequest);
			dialog.ShowDialog();
			ImageDrawnOnChart -= new ImageDrawnHandler(dialog.OnPrintRequest);

			dialog.Dispose();
		}

		public void PrintPreview(string header, string footer, bool autoCloseAfterPrint)
		{
			if (!CheckDrawingReady())
			{
				return;
			}

			Charting.Printing.Preview dialog = new Charting.Printing.Preview(this, header, footer, autoCloseAfterPrint, UpdateChartUpdateType(), ChartTools.IsTimerEnabled(lmtbp));

			ImageDrawnOnChart += new ImageDrawnHandler(dialog.OnPrintRequest);
			dialog.ShowDialog();
			ImageDrawnOnChart -= new ImageDrawnHandler(dialog.OnPrintRequest);

			dialog.Dispose();
		}

		/// <summary>
		/// Print chart
		/// </summary>
		public void Print()
		{
			// Padding(-1) makes every margin negative, so the page settings keep their own
			// margins.
			Print(ImageType.Raster, false, false, false, null, null, true, new Padding(-1));
		}

		/// <summary>
		/// Print with printer settings dialog.
		/// </summary>
		public void PrintWithPageSetup(bool reset, bool print)
		{
			if (!CheckDrawingReady())
			{
				return;
			}

			PageSetupDialog pageSetupDialog = new PageSetupDialog();

			if (reset)
				pageSetupDialog.Reset();

			PrintDocument pDoc = new PrintDocument();
			// Stored printer settings are passed as they are; without them, a clone of a new
			// document's settings is used.
			pageSetupDialog.PrinterSettings = PrinterSettings_ != null ? PrinterSettings_ : (PrinterSettings)pDoc.PrinterSettings.Clone();

			// A reset, or the absence of stored settings, starts from a fresh PageSettings.
			if (reset || m_pageSettings == null)
				pageSetupDialog.PageSettings = new PageSettings();
			else
				pageSetupDialog.PageSettings = (PageSettings)m_pageSettings.Clone();

			pageSetupDialog.AllowPrinter = true;
			pageSetupDialog.EnableMetric = true;
			pageSetupDialog.ShowNetwork = true;

			if (DialogResult.OK == pageSetupDialog.ShowDialog())
			{
				// On OK only the page settings are kept, and the optional Print uses them. Printer
				// settings chosen in this dialog are not stored.
				m_pageSettings = (PageSettings)pageSetupDialog.PageSettings.Clone();
				if (print)
					Print();
			}
		}

		/// <summary>
		/// Print with printer selection dialog ONLY.
		/// </summary>
		public void PrintWithPrinterSelection()
		{
			if (!CheckDrawingReady())
			{
				return;
			}

			PrintDialog printDialog = new PrintDialog();
			printDialog.Document = new PrintDocument();
			printDialog.PrinterSettings = PrinterSettings_ != null ? PrinterSettings_ : new PrinterSettings();

			printDialog.UseEXDialog = true;
			printDialog.AllowCurrentPage = true;
			printDialog.AllowPrintToFile = true;
			printDialog.AllowSelection = true;
			printDialog.AllowSomePages = true;
			printDialog.ShowHelp = true;
			printDialog.ShowNetwork = true;


			if (DialogResult.OK == printDialog.ShowDialog())
			{
				// Stored as a clone so that later dialog changes do not alter it.
				PrinterSettings_ = (PrinterSettings)printDialog.PrinterSettings.Clone();
				Print();
			}
		}

		/// <summary>
		/// Reset page settings to orginal printing.
		/// </summary>
		public void ResetPageSettings()
		{
			// The next Print starts from a new PageSettings.
			m_pageSettings = null;
		}

		/// <summary>
		/// Print with printing margins.
		/// </summary>
		/// <param name="type">type of print</param>
		/// <param name="backgroundFill">is background drawn</param>
		/// <param name="graphFill">is graph drawn background as well</param>
		/// <param name="doubleRasterResolution">in raster type</param>
		public void Print(ImageType type, bool backgroundFill, bool graphFill, bool doubleRasterResolution, string header, string footer, bool keepAspectRatio, Padding margins)
		{
			if (!CheckDrawingReady())
			{
				return;
			}

			// Make new page settings for print operation.
			PageSettings pageSettings = null;
			// Works on a clone, so the margin overrides below never change the stored page
			// settings.
			if (m_pageSettings != null)
				pageSettings = (PageSettings)m_pageSettings.Clone();
			else
				pageSettings = new PageSettings();

			PrintProvider printingService = new PrintProvider(null, null, this, pageSettings, new PrintDocument(), new Charting.Printing.PrintSettingsStore(), UpdateChartUpdateType(), ChartTools.IsTimerEnabled(lmtbp));

			// Subscribed only for the duration of this print call.
			this.ImageDrawnOnChart += new ImageDrawnHandler(printingService.CompletePrint);

			// A negative side keeps the margin from the page settings, while zero or more replaces
			// it. PageSettings margins are in hundredths of an inch, so 50 is half an inch.
			if (0 <= margins.Bottom)
				pageSettings.Margins.Bottom = margins.Bottom;
			if (0 <= margins.Left)
				pageSettings.Margins.Left = margins.Left;
			if (0 <= margins.Right)
				pageSettings.Margins.Right = margins.Right;
			if (0 <= margins.Top)
				pageSettings.Margins.Top = margins.Top;

			printingService.DoPrint(type, backgroundFill, graphFill, doubleRasterResolution, header, footer, keepAspectRatio, pageSettings);

			this.ImageDrawnOnChart -= new ImageDrawnHandler(printingService.CompletePrint);
		}
    }
}
