/*
 * Draws the chart's overlay pieces (legend box frames, notice labels, hint text and debug text)
 * and the background fill, and releases rendering resources when a device is lost or the engine
 * changes. Drawing goes through m_rd, or through m_rdGDI when the gdi flag is set. The legend box
 * frame code changes the legend's shared Fill colours for highlighting and puts them back after
 * drawing. Release works view by view: each free method null-checks every view field and calls the
 * matching method on the views that exist. RecreateRenderDeviceWithTimer swaps back a saved engine
 * if one is held, resets the rendering state and starts the recreation timer on the dispatcher
 * once per loss.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Text;

using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using ElvaRo.Common.InternalEnums;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.Licensing;
using ElvaRo.WPF.BindableCharting.EventMarkers;
using ElvaRo.WPF.BindableCharting.Nags;
using ElvaRo.WPF.BindableCharting.Series3D;
using ElvaRo.WPF.BindableCharting.SeriesXY;
using ElvaRo.WPF.BindableCharting.Views;
using ElvaRo.WPF.BindableCharting.Views.ViewPolar;
using ElvaRo.WPF.BindableCharting.Views.ViewXY;
using LineJointMitering = ElvaRo.RenderingDefinitions.LineJointMitering;

namespace ElvaRo.WPF.BindableCharting
{
    public sealed partial class LightningChart
    {
        /// <summary>
        /// Gets the title color of the given series.
        /// </summary>
        /// <param name="series">Series</param>
        /// <param name="colorText">Color used when the series type has no title color</param>
        /// <returns>Title color</returns>
        private ColorRD GetSeriesTitleColor(object series, ColorRD colorText)
        {
            // The checks run in order and the first match returns. XY series give their colour
            // through a method, while the 3D and intensity-layer types read their title field. Any
            // other object gets colorText, and so does null, because 'is' is false for null.
            if (series is SeriesBaseXY)
            {
                return (series as SeriesBaseXY).GetTitleTextColor();
            }

            if (series is BarSeries3D)
            {
                return (series as BarSeries3D).m_title.m_color;
            }

            if (series is PointLineSeries3D)
            {
                return (series as PointLineSeries3D).m_title.m_color;
            }

            if (series is SurfaceSeries3DBase)
            {
                return (series as SurfaceSeries3DBase).m_title.m_color;
            }

            if (series is PersistentSeriesRenderingIntensityLayer)
            {
                return (series as PersistentSeriesRenderingIntensityLayer).m_titleItem.m_color;
            }

            return colorText;
        }

        /// <summary>
        /// Draw legendbox's frame
        /// </summary>
        /// <param name="legendBox">Legendbox to draw</param>
        /// <param name="x">X position</param>
        /// <param name="y">Y position</param>
        /// <param name="width">Width</param>
        /// <param name="height">Height</param>
        /// <param name="bounds">Bounds</param>
        /// <param name="gdi">True if GDI+ drawing, DirectX otherwise.</param>
        private void DrawLegendBoxFrame(LegendBoxBase legendBox, int x, int y, int width, int height, int bounds, bool gdi = false)
        {
            // GDI+ if elementwise drawn, otherwise DirectX is used because it's fastest.

            // Change the fill
            ColorRD colorGradientOld = legendBox.m_fill.m_colorGradient;
            // Both fill colours are saved before any highlight is applied. The Fill object belongs
            // to the legend box, so without the restore below the highlight would stay in the
            // legend's own settings.
            ColorRD backColorHLOld = legendBox.m_fill.m_color;

            // Highlighting applies only while the legend is in a non-idle interaction state. An
            // idle legend is drawn with its stored colours.
            if (legendBox.m_interactionState != UserInteractiveObject.InteractionState.Idle)
            {
                if (legendBox.m_mouseHighlight == Highlight.Blink)
                {
                    // Each blinking frame increments the shared m_iActiveEffectCount. Blink then
                    // blends only the main colour 50 percent toward m_colorBlinkGradient, and the
                    // gradient colour is left as it is.
                    m_iActiveEffectCount++;
                    legendBox.m_fill.m_color = legendBox.m_fill.m_color.CalculateGradient(m_colorBlinkGradient, 50d);
                }
                else if (legendBox.m_mouseHighlight == Highlight.Simple)
                {
                    // Simple highlight recomputes both the main and the gradient colour, unlike
                    // blink, which changes only the main colour.
                    legendBox.m_fill.m_color = LegendBoxBase.CalcLegendBoxSimpleHighlightColor(legendBox.m_fill.m_color);
                    legendBox.m_fill.m_colorGradient = LegendBoxBase.CalcLegendBoxSimpleHighlightColor(legendBox.m_fill.m_colorGradient);
                }
            }

            // Both branches pass the same arguments and by-ref border rectangle, so the box
            // geometry matches between GDI+ and engine drawing.
            if (gdi)
            {
                DrawBoxOfLegendBoxGDI(x, y, width, height, bounds, ref legendBox.m_borderRect, legendBox.m_shadow, legendBox.m_iBorderWidth, legendBox.m_colorBorder, legendBox.m_fill);
            }
            else
            {
                DrawBoxOfLegendBox(x, y, width, height, bounds, ref legendBox.m_borderRect, legendBox.m_shadow, legendBox.m_iBorderWidth, legendBox.m_colorBorder, legendBox.m_fill);
            }

            // This records the caller's width and height. DrawBoxOfLegendBox may raise the size to
            // the legend minimums for drawing and for m_borderRect, so the two rectangles can
            // differ in size.
            legendBox.SetRenderedRect(x, y, width, height); // Update the rendered rect

            // Restore old colors
            legendBox.m_fill.m_color = backColorHLOld;
            // The colours are restored only after the draw call has used the highlighted values.
            legendBox.m_fill.m_colorGradient = colorGradientOld;

            // The clip is narrowed to the box at the given size, on whichever device drew it, so
            // content drawn after this call stays inside the legend area.
            if (gdi)
            {
                m_rdGDI.SetClipRect(new RectangleRD(x, y, width, height));
            }
            else
            {
                m_rd.SetClipRect(new RectangleRD(x, y, width, height));
            }

            // Scroll bars are drawn only for fixed-size legends in engine mode, and always through
            // m_rd. In GDI+ mode no scroll bars are drawn.
            if (!legendBox.m_bAutoSize && !gdi)
            {
                legendBox.DrawHorizontalScrollBar(m_rd);
                legendBox.DrawVerticalScrollBar(m_rd);
            }

        }

        /// <summary>
        /// Draws an optional solid shadow and then a bordered, filled box through m_rd. It leaves
        /// the clip set to the box and returns that box in borderRect. Worked example: iX=10,
        /// iY=20, iW=100, iH=50, iBounds=2, shadow offset (-4, 3). The printable size becomes 104+4
        /// = 108 by 54+3 = 57. The printable origin becomes (6, 20), so clipRect is (4, 18, 108,
        /// 57) and the shadow rectangle is (6, 23, 100, 50).
        /// </summary>
        internal void DrawBoxOfLegendBox(int iX, int iY, int iW, int iH, int iBounds, ref RectangleRD borderRect, Shadow shadow, int borderWidth, ColorRD colorBorder, Fill fill)
        {
            // Fix size constraints if they are set too low
            if (iW < LegendBoxBase.MinWidth) iW = LegendBoxBase.MinWidth;
            // The minimums apply only inside this method, because the size parameters are passed
            // by value. The raised size is used for the drawing and for borderRect, but the
            // caller's variables keep their values.
            if (iH < LegendBoxBase.MinHeight) iH = LegendBoxBase.MinHeight;

            // iBounds is a margin added on both sides, so it counts twice in the size. It is
            // subtracted once from the origin when clipRect is built.
            int iPrintableW = iW + iBounds * 2;
            int iPrintableH = iH + iBounds * 2;
            int iPrintableX = iX;
            int iPrintableY = iY;

            RectangleRD clipRect;

            // A visible shadow widens the printable area by the absolute offset. A negative offset
            // also moves the origin left or up, so a shadow that lies before the box is not
            // clipped away.
            if (shadow.m_bVisible)
            {
                iPrintableW += Math.Abs(shadow.m_offset.m_iX);
                iPrintableH += Math.Abs(shadow.m_offset.m_iY);

                if (shadow.m_offset.m_iX < 0)
                {
                    iPrintableX += shadow.m_offset.m_iX;
                }

                if (shadow.m_offset.m_iY < 0)
                {
                    iPrintableY += shadow.m_offset.m_iY;
                }
            }

            // The origin steps back by iBounds so that the margin wraps the box and shadow on all
            // four sides.
            clipRect = new RectangleRD(iPrintableX - iBounds, iPrintableY - iBounds, iPrintableW, iPrintableH);

            // The shadow rectangle is the box size moved by the offset. It is drawn before the
            // box, so the box covers the overlapping part.
            if (shadow.m_bVisible)
            {
                // Constant colored for shadow
                Fill fillShadow = new Fill(null)
                {
                    m_color = shadow.m_color,
                    m_enumStyle = RectFillStyle.ColorOnly,
                    m_enumGradientFillType = GradientFill.Solid,
                };

                DrawRectFill(
                    new RectangleRD(iX + shadow.m_offset.m_iX, iY + shadow.m_offset.m_iY, iW, iH),
                    fillShadow,
                    true,
                    clipRect);

                // The shadow Fill is created per call and disposed right after its single use.
                fillShadow.Dispose();
            }

            // The printable clip is set before the box is drawn, so the border and fill are
            // clipped to box, margin and shadow area.
            m_rd.SetClipRect(clipRect);

            // Rotation center, if automatic rotation is performed
            PointFloat rotCenter = new PointFloat(.5f, .5f);
            RectangleRD rectDest = new RectangleRD(iX, iY, iW, iH);

            // The border type is Inner with borderWidth, and colorBorder is passed for both border
            // colour arguments.
            DrawRectFillRotatedBordered(
                rectDest,
                rotCenter.ToRenderingType(),
                fill,
                true,
                RectangleRD.Empty,
                0,
                BorderType.Inner,
                borderWidth,
                colorBorder,
                colorBorder, false);

            // borderRect keeps the possibly raised size. The final clip limits whatever the caller
            // draws next to the box itself, without the margin or shadow.
            borderRect = new RectangleRD(iX, iY, iW, iH);
            m_rd.SetClipRect(borderRect);

        }

        /// <summary>
        /// Frees all teh axes draw data.
        /// </summary>
        private void FreeAxesDrawData()
        {
            // Each view is checked on its own because any mix of views may exist. m_viewPie3D is
            // not handled in this method.
            if (m_viewXY != null)
            {
                m_viewXY.FreeAxesDrawData();
            }

            if (m_view3D != null)
            {
                m_view3D.FreeAxesDrawData();
            }

            if (m_viewPolar != null)
            {
                m_viewPolar.FreeAxesDrawData();
            }

            if (m_viewSmith != null)
            {
                m_viewSmith.FreeAxesDrawData();
            }
        }

        /// <summary>
        /// Frees all series draw data
        /// </summary>
        internal void FreeAllSeriesDrawData()
        {
            // Every view call here passes false. FreeDeviceRecreateDirectXObjects passes true when
            // the engine changes or the chart is disposing. The pie view uses FreeAllDrawData,
            // which takes no flag.
            if (m_view3D != null)
            {
                m_view3D.FreeAllSeriesDrawData(false);
            }

            if (m_viewPie3D != null)
            {
                m_viewPie3D.FreeAllDrawData();
            }

            if (m_viewXY != null)
            {
                m_viewXY.FreeAllSeriesDrawData(false);
            }

            if (m_viewPolar != null)
            {
                m_viewPolar.FreeAllSeriesDrawData(false);
            }

            if (m_viewSmith != null)
            {
                m_viewSmith.FreeAllSeriesDrawData(false);
            }
        }

        /// <summary>
        /// Releases device-bound resources before a device or engine is recreated. The reason
        /// decides whether draw data is disposed or only marked for rebuilding. All view work runs
        /// only when m_rd exists, while the background resources at the end are released either
        /// way.
        /// </summary>
        internal void FreeDeviceRecreateDirectXObjects(FreeDrawDataReason reason)
        {
            if (m_rd != null)
            {
                // The enhanced antialiasing render target is disposed first for every reason.
                this.DisposeTexture(ref m_renderTargetTextureEnhancedAA);

                // bDisposed is true only for EngineChanged or Disposing. In that case draw objects
                // are disposed and set to null. For other reasons they are kept and marked dirty,
                // so their vertex data is rebuilt on the next draw.
                bool bDisposed = (reason == FreeDrawDataReason.EngineChanged) || (reason == FreeDrawDataReason.Disposing);


                if (m_viewXY != null)
                {

                    m_viewXY.FreeAllBitmapFillTextures();
                    m_viewXY.FreeAllSeriesDrawData(bDisposed);
                    m_viewXY.FreeDrawData(reason);

                    if (m_viewXY.m_listChartEventMarkers != null)
                    {
                        foreach (ChartEventMarker cem in m_viewXY.m_listChartEventMarkers ?? EmptyList<ChartEventMarker>.Value)
                        {

                            // Example: on EngineChanged each marker's m_dd is disposed and set to
                            // null. On any other reason a non-null m_dd only has its vertex data
                            // marked dirty and stays attached to the marker.
                            if (bDisposed)
                            {
                                DrawData.DisposeAndNull(ref cem.m_dd);
                            }
                            else
                            {
                                if (cem.m_dd != null)
                                {
                                    cem.m_dd.MarkVertexDataDirty();
                                }
                            }
                        }
                    }
                }

                if (m_view3D != null)
                {
                    m_view3D.FreeVolumeModelsDrawData();
                    m_view3D.FreeAllDeviceRelatedTextures();

                    // Mesh models are reset only when the engine changes or the chart is
                    // disposing. A device loss keeps them.
                    if (bDisposed)
                    {
                        m_view3D.ResetMeshModels();
                    }

                }

                if (m_viewPie3D != null)
                {
                    m_viewPie3D.FreeAllBitmapFillTextures();
                }

                if (m_viewPolar != null)
                {
                    m_viewPolar.FreeAllBitmapFillTextures();
                    m_viewPolar.FreeAllSeriesDrawData(bDisposed);
                }

                if (m_viewSmith != null)
                {
                    m_viewSmith.FreeAllBitmapFillTextures();
                    m_viewSmith.FreeAllSeriesDrawData(bDisposed);
                    m_viewSmith.FreeMarkersDrawData(bDisposed);
                }

                // Each DisposeAndNull call sets the field to null, so a later call to this method
                // skips these blocks.
                if (m_ddFillChartStencil != null)
                {
                    DrawData.DisposeAndNull(ref m_ddFillChartStencil);
                }

                if (m_ddFillWholeArea != null)
                {
                    DrawData.DisposeAndNull(ref m_ddFillWholeArea);
                }
            }

            // This cleanup is outside the m_rd check, so the background fill and stencil draw data
            // are released even without an engine.
            if (m_fillBackground != null)
            {
                DrawData.DisposeAndNull(ref m_fillBackground.m_ddFill);
                DrawData.DisposeAndNull(ref m_fillBackground.m_ddStencil);
            }
            if (m_ddBGRoundStencil != null)
            {
                DrawData.DisposeAndNull(ref m_ddBGRoundStencil);
            }
        }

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
            // After disposal nothing is freed or scheduled.
            if (m_bDisposed)
            {
                return;
            }

            // A running timer means a recreation is already pending. A second call returns without
            // changing any state.
            if (ChartTools.IsTimerEnabled(m_timerRenderDeviceRecreater))
            {
                // Wait until timer is ready
                return;
            }

            // If the saved engine is the same object as the current one, the saved reference is
            // cleared. The swap-back below then does not run, and the shared engine is not
            // disposed.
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

                    // With a different saved engine, all draw data has already been freed while
                    // the old engine was still in m_rd. The saved engine then becomes current and
                    // the delegates are updated. The old engine is disposed last, so it is no
                    // longer in use when it is released.
                    IRenderingEngine TmpRD = m_rd;
                    m_rd = m_OrgEngine;
                    m_OrgEngine = null;

                    UpdateEngineDelegates(null);

                    TmpRD.Dispose();
                }
            }

            lock (m_renderingStateLock)
            {
                // The state is changed under m_renderingStateLock. A Drawing state left by the
                // failed device goes back to DrawingEnabled, and other states are left as they
                // are.
                if (m_renderingState == RenderingState.Drawing)
                {
                    m_renderingState = RenderingState.DrawingEnabled;
                }
            }

            CheckVisualErrorReport();

            // This check makes the timer start once per loss. The start is posted to the
            // dispatcher, but the state is set right away on the calling thread. A second call
            // made before the posted action runs therefore already sees the waiting state.
            if (m_deviceState != DeviceState.DeviceNotAvailableWaitingCreationOnTimer)
            {
                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    // The timer field is checked again when the posted action runs, not when it
                    // was queued.
                    if (m_timerRenderDeviceRecreater != null)
                    {
                        m_timerRenderDeviceRecreater.Start();
                    }
                }));
                m_deviceState = DeviceState.DeviceNotAvailableWaitingCreationOnTimer;
            }
        }

        /// <summary>
        /// Internal function that raises a event with parameters in a delegate array (from a Delegate event)
        /// This is a helper function to easily call multiple event handlers
        /// </summary>
        /// <param name="eventDelegate">Delegate event </param>
        /// <param name="paramsArray">array of object parameters like : new object[] {sender, e}</param>
        internal bool RaiseEvent(Delegate eventDelegate, params object[] paramsArray)
        {
            // Returns false only when there is no delegate or no active view. Otherwise it returns
            // true, whether the handlers ran, failed or were queued.
            if (eventDelegate == null || m_activeView == null)
                return false;

            // With the after-draw option on and a queue present, the delegate and its arguments
            // are queued under a lock on the queue, and nothing is invoked here. If the queue is
            // null, the handlers run at once even when the option is on.
            if (m_chartOptions != null && m_chartOptions.m_bRaiseEventsAfterDraw && m_qDelegateEventsAfterDraw != null)
            {
                lock (m_qDelegateEventsAfterDraw)
                {
                    m_qDelegateEventsAfterDraw.Enqueue(new DelegateListEntry(eventDelegate, paramsArray));
                }
            }
            else
            {
                // Each handler in the multicast delegate is taken out separately, so one failing
                // handler does not stop the ones after it.
                Delegate[] invokeList = eventDelegate.GetInvocationList();
                int invokeListLength = 0;

                if (invokeList != null)
                {
                    invokeListLength = invokeList.Length;
                }


                for (int i = 0; i < invokeListLength; i++)
                {
                    try
                    {
                        MethodInfo m = invokeList[i].Method;
                        object t = invokeList[i].Target;

                        // Static methods are invoked with a null target. An instance method with
                        // no target is reported and skipped, and the loop goes on to the next
                        // handler.
                        if (m != null && m.IsStatic)
                        {
                            m.Invoke(null, paramsArray);
                        }
                        else if (m == null || t == null)
                        {
                            // Possibly null target
                            HandleChartMessage(MessageSeverity.RecoverableError, MessageType.EventSystemError, "Problem with calling an event", "Event delegate did not contain all the necessary information. Skipped handling of the given event", new StackTrace().ToString());
                            continue;
                        }
                        else
                        {
                            m.Invoke(t, paramsArray);
                        }
                    }
                    catch (System.Reflection.TargetInvocationException)
                    {
                        // MethodInfo.Invoke wraps an exception thrown inside a handler in
                        // TargetInvocationException. It is reported as a recoverable message and
                        // the loop goes on. Other exception types are not caught here.
                        HandleChartMessage(MessageSeverity.RecoverableError, MessageType.EventSystemError, "Problem with catching an exception on event handler", "An exception was thrown by LanneRen but it was not caught or handled correctly.", new StackTrace().ToString(), false);
                    }
                }
            }
            return true;
        }

        void DrawLineTest()
        {
            // Do not draw if the rendering device is not ready
            if (m_rd == null)
                return;

            // The three points make a small right angle: (200,200) to (202,200) to (202,202). It
            // is drawn black, 1 pixel wide, solid, with no antialiasing and rounded joints.
            PointFloat[] points = new PointFloat[3];
            points[0].X = 200f;
            points[0].Y = 200f;
            points[1].X = 202f;
            points[1].Y = 200f;
            points[2].X = 202f;
            points[2].Y = 202f;

            m_rd.DrawPolyLine(points.ToRenderingType(), 1f, LinePattern.Solid.ToRenderingType(), 1, LineAntialias.None.ToRenderingType(), ColorRD.Black.ToArgb(), LineJointMitering.Rounded);
        }

        void DrawLicensingNag(String text)
        {
            // The notice object is created once and reused. Later calls only replace the text and
            // the position.
            if (_licensingNag == null)
            {
                _licensingNag = new LicensingNag();
            }

            _licensingNag._label.m_strText = text;

            // The label location is the centre of the client area. For example, an 800x600 client
            // gives (400, 300).
            _licensingNag._label.m_pnLocation.m_dX = m_iClientSizeW / 2.0;
            _licensingNag._label.m_pnLocation.m_dY = m_iClientSizeH / 2.0;

            DrawOverlayLabel(_licensingNag._label);
        }

        void DrawEvaluationNag()
        {
            if (_evaluationNag == null)
                _evaluationNag = new EvaluationNag(this);

            _evaluationNag._label.m_pnLocation.m_dX = m_iClientSizeW / 2.0;
            _evaluationNag._label.m_pnLocation.m_dY = m_iClientSizeH / 2.0;

            if (IsDesignMode())
            {
                _evaluationNag._label.m_fill.Bitmap.m_iImageHeight = _evaluationNag._label.m_fill.Bitmap.m_iImageHeight / 2;
                _evaluationNag._label.m_fill.Bitmap.m_iImageWidth = _evaluationNag._label.m_fill.Bitmap.m_iImageWidth / 2;
            }

            DrawOverlayLabel(_evaluationNag._label);
        }

        void DrawTrialAllmostOverNag(String trialText, bool lessthan5)
        {
            if (_trialTimeAllmostOverNag == null)
            {
                _trialTimeAllmostOverNag = new TrialTimeAllmostOverNag(this, trialText, lessthan5);
            }

            // The label is placed near the bottom-right corner, inside the active view's margins.
            // Its centre is the client size minus the margin, minus half the label size, minus 10,
            // converted from pixels to DIPs and then scaled by the DPI factor. Example: width 800,
            // right margin 20, label width 200 gives 800-20-100-10 = 670 before conversion.
            _trialTimeAllmostOverNag._label.m_pnLocation.m_dX = DpiHelper.DpiXFactor * DpiHelper.PxToDip(m_iClientSizeW - m_activeView.m_iMarginRight - _trialTimeAllmostOverNag._label.m_size.m_dWidth / 2.0 - 10.0, true);
            _trialTimeAllmostOverNag._label.m_pnLocation.m_dY = DpiHelper.DpiYFactor * DpiHelper.PxToDip(m_iClientSizeH - m_activeView.m_iMarginBottom - _trialTimeAllmostOverNag._label.m_size.m_dHeight / 2.0 - 10.0, true);

            DrawOverlayLabel(_trialTimeAllmostOverNag._label);
        }

        void DrawAcademicNag()
        {
            if (_academicNag == null)
                _academicNag = new AcademicNag(this);

            _academicNag._label.m_pnLocation.m_dX = m_iClientSizeW / 2.0;
            _academicNag._label.m_pnLocation.m_dY = m_iClientSizeH / 2.0;

            DrawOverlayLabel(_academicNag._label);
        }

        void DrawSubscriptionEndedNag()
        {
            if (_subscriptionExpiredNag == null)
                _subscriptionExpiredNag = new SubscriptionEndedNag(this);

            // The centre sits half the label size in from the right and bottom edges, so the label
            // fills the bottom-right corner. Example: an 800x600 client with a 200x40 label gives
            // the centre (700, 580).
            _subscriptionExpiredNag._label.m_pnLocation.m_dX = m_iClientSizeW - _subscriptionExpiredNag._label.m_size.m_dWidth / 2;
            _subscriptionExpiredNag._label.m_pnLocation.m_dY = m_iClientSizeH - _subscriptionExpiredNag._label.m_size.m_dHeight / 2;

            DrawOverlayLabel(_subscriptionExpiredNag._label);
        }

        void UpdateRenderTypeString()
        {
            RenderDeviceInfo info = GetRenderDeviceInfo();
            // The result is built as description, engine name and feature level, for example
            // "<device> using <engine> engine with FL <level>". A suffix is added when Direct2D
            // 1.1 is not supported.
            m_strRenderType = info.Description + " using " + info.EngineName + " engine with FL " + info.RenderDeviceFeatureLevel.ToString();

            if (!info.D2Dv11Supported)
            {
                m_strRenderType += " (D2D v1.1 Unavailable)";
            }
        }

        internal void UpdateHintText()
        {
            // With null options m_strHint keeps its previous value. Otherwise it is cleared first,
            // so it stays empty when hints are hidden or the view setup needs no hint.
            if (m_chartOptions != null)
            {
                m_strHint = "";

                if (m_chartOptions.m_ShowHints == HintsVisible.Always ||
                    (m_chartOptions.m_ShowHints == HintsVisible.DesignTime && IsDesignMode()))
                {
                    // A polar active view gets one of two hints: one when m_viewPolar is null, and
                    // one when the view has no polar axes. A null axis list counts as zero axes.
                    if (m_activeView is ViewPolar)
                    {
                        if (m_viewPolar == null)
                        {
                            m_strHint = "Add ViewPolar.";
                            return;
                        }

                        ViewPolar vp = (ViewPolar)m_activeView;
                        if ((vp.m_listAxesPolar != null ? vp.m_listAxesPolar.Count : 0) == 0)
                        {
                            m_strHint = "Add an axis to Axes property to use ViewPolar.";
                            return;
                        }
                    }
                    else if (m_activeView is ViewXY)
                    {
                        if (m_viewXY == null)
                        {
                            m_strHint = "Add ViewXY.";
                            return;
                        }

                        ViewXY vx = (ViewXY)m_activeView;
                        {
                            // A null axis list counts as zero axes. Both flags are worked out
                            // before any hint is chosen, so a single message can name both missing
                            // axis kinds.
                            bool xerror = (vx.m_listXAxes != null ? vx.m_listXAxes.Count : 0) == 0;
                            bool yerror = (vx.m_listYAxes != null ? vx.m_listYAxes.Count : 0) == 0;

                            if (xerror || yerror)
                            {
                                if (xerror && yerror)
                                    m_strHint = "Add X and Y axes (XAxes and YAxes properties) to use ViewXY.";
                                else
                                {
                                    // Example: X axes present and no Y axes gives "Add Y axis
                                    // (YAxes property) to use ViewXY."
                                    string errHint = xerror ? "X" : "Y";
                                    m_strHint = "Add " + errHint + " axis (" + errHint + "Axes property) to use ViewXY.";
                                }
                                return;
                            }
                        }
                    }
                }
            }
        }

        void DrawHintTexts()
        {
            // Hints are skipped when there is no license or the license status is commercial. They
            // also need an m_rd that is a RenderingEngineBase.
            if (m_license == null || m_license.Status == RegStatus.LC_COMMERCIAL)
                return;

            // Do not draw if the rendering device is not ready
            if (m_rd == null)
                return;

            if (!(m_rd is ElvaRo.RenderingEngine.RenderingEngineBase))
                return;

            // The hint text is rebuilt on every draw, so it follows changes to views and axes
            // without any separate update call.
            UpdateHintText();

            if (String.IsNullOrEmpty(m_strHint))
                return;

            if (m_fontHintText == null)
            {
                m_fontHintText = DefaultFonts.Create(FontUsage.ChartHint);
            }

            PointFloat ptHintText;

            // Without an evaluation label the hint is centred in the client area. With one, it
            // goes at the label's centre X, and its Y is the label's centre plus half the label
            // height, so the text lines up with that label.
            if (_evaluationNag == null)
            {
                ptHintText = new PointFloat((float)(m_iClientSizeW / 2.0f), (float)(m_iClientSizeH / 2.0f));
            }
            else
            {
                ptHintText = new PointFloat((float)_evaluationNag._label.m_pnLocation.m_dX, (float)(_evaluationNag._label.m_pnLocation.m_dY + _evaluationNag._label.Size.Height / 2.0f));
            }
            m_rd.DrawString(m_strHint, ptHintText.ToRenderingType(), m_fontHintText, m_colorHintText, Alignment.Center.ToRenderingType(), Alignment.Far.ToRenderingType());
        }

        void DrawDebugData()
        {
            // Do not draw if the rendering device is not ready
            if ((m_rd == null) || (!m_chartOptions.m_bShowDebugData))
                return;

            // The debug font is created the first time it is needed and reused after that.
            if (m_fontRenderType == null)
            {
                m_fontRenderType = DefaultFonts.Create(FontUsage.RenderingDebugInfo);
            }

            // The format puts the key left-aligned in a 20-character column, then two tabs and the
            // description. For example, "F5" gives "* F5" padded to 20 characters, then the tabs
            // and "Set to Low font quality".
            String strTemp = "* {0,-20}\t\t{1}\n";
            String str = "";
            // While help is requested, the keyboard shortcut list replaces the status text
            // completely.
            if (m_bDebugHelpReq)
            {
                StringBuilder sb = new StringBuilder();

                sb.AppendLine("Keyboard shortcuts:\n");

                {
                    sb.AppendLine("* ?                        \tShow keyboard shortcuts");
                    sb.AppendLine("");

                    sb.AppendLine("* Shift-F1                 \tChange to use RE9 HW in rendering");
                    sb.AppendLine("[* Shift-F2                \tChange to use RE9 SW in rendering - Currently disabled, code as comments]");

                    sb.AppendLine("* Shift-F3                 \tChange to use RE11 HW in rendering");
                    sb.AppendLine("* Shift-F4                 \tChange to use RE11 SW (WARP) in rendering");
                    sb.AppendLine("");

                    sb.AppendLine("* F2 \t\t         \t Toggle Normal / GDI drawing. Not supported by all views.");
                    sb.AppendLine("");

                    sb.AppendLine("* F4                       \t Toggle between QLAA / ALAA 1px width line rendering type toggle. Applicable only on RE11. ");
                    sb.AppendLine("");

                    sb.AppendFormat(strTemp, "F5", "Set to Low font quality");
                    sb.AppendFormat(strTemp, "F6", "Set to Medium font quality");
                    sb.AppendFormat(strTemp, "F7", "Set to High font quality");
                    sb.AppendLine("");
                    sb.AppendLine("* F8 \t\t         \t Toggle visibility of the green debugging message");
                    sb.AppendLine("");


                    sb.AppendLine("* F9 \t\t         \t Select next GPU");
                    sb.AppendLine("");

                    sb.AppendLine("* Ctrl + F12 \t \t Update pixel offset & Draw chart");
                    sb.AppendLine("* Shift + F12 \t \t Call internal method that can debug stuff can be placed");
                    sb.AppendLine("");

                    sb.AppendLine("* Arrow keys \t \t Modify 1px line offset on RE11 by 0.1 to arrow direction ");
                    sb.AppendLine("* Ctrl + Arrow keys  \t Modify 1px line offset on RE11 by 0.01 to arrow direction ");
                    sb.AppendLine("");

                    sb.AppendLine("* Shift + 'x' \t \t Reverse on/off all xAxis in ViewXY");
                    sb.AppendLine("* Shift + 'y' \t \t Reverse on/off all yAxis in ViewXY");
                }

                str = sb.ToString();
            }
            else
            {
                String first = "";
                // The status line begins with the font quality. Several of the pieces below stay
                // empty and only keep their place in the concatenation.
                string QualityStr = m_renderOptions.m_fontsQuality.ToString();
                first = " - Font quality: " + QualityStr;
                String second = "";
                String third = "";
                String forth = "";
                String fifth = "";
                String sixth = "";
                String seventh = "";
                if (m_rd != null)
                {
                    second = "\n";
                    seventh = ", Frame#" + m_rd.FrameCount.ToString();
                }
                String eigth = "";

                String fps = "";
                if (m_rd != null)
                {
                    double temp = m_rd.FPS;

                    // A negative FPS value leaves the FPS text out.
                    if (temp >= 0)
                        fps = " FPS: " + temp.ToString("F2");
                }

                third = "";
                forth = "";
                fifth = "";

                sixth += "\n";

                // The version comes from the executing assembly, so it shows the version of this
                // library, not of the host application.
                System.Version LCVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                sixth += "LC Version: " + LCVersion.ToString();

                if (Version.Length > 1)
                {
                    sixth += "   ";
                }

                sixth += "\n";
                // The order is: render type, font quality, frame number and FPS, the version line,
                // then line breaks and the active view's own debug string. m_activeView is not
                // null-checked here.
                str = m_strRenderType
                   + first + seventh
                      + fps + forth + sixth
                       + second + third + fifth + second
                    + eigth + "\n"
                    + second + m_activeView.m_DebugString;
            }


            // The text starts at (2, 0) in light green with alpha 220, so it shows over the chart
            // while the content beneath stays partly visible.
            PointFloat ptInfoLine = new PointFloat(2, 0);
            ColorRD colorInfoLine = ColorRD.FromArgb(220, ColorRD.LightGreen);

            m_rd.DrawString(str, ptInfoLine.ToRenderingType(), m_fontRenderType, colorInfoLine, Alignment.Far.ToRenderingType(), Alignment.Far.ToRenderingType());
        }


        void DrawEvaluationNagGdi()
        {
            // The GDI+ notice methods reuse the same label objects as the engine versions and only
            // draw them through DrawOverlayLabelGDI.
            if (_evaluationNag == null)
                _evaluationNag = new EvaluationNag(this);

            _evaluationNag._label.m_pnLocation.m_dX = m_iClientSizeW / 2.0;
            _evaluationNag._label.m_pnLocation.m_dY = m_iClientSizeH / 2.0;

            DrawOverlayLabelGDI(_evaluationNag._label);
        }
        void DrawLicensingNagGdi(String text)
        {
            if (_licensingNag == null)
            {
                _licensingNag = new LicensingNag();
            }

            _licensingNag._label.m_strText = text;

            _licensingNag._label.m_pnLocation.m_dX = m_iClientSizeW / 2.0;
            _licensingNag._label.m_pnLocation.m_dY = m_iClientSizeH / 2.0;

            DrawOverlayLabelGDI(_licensingNag._label);
        }

        void DrawAcademicNagGdi()
        {

            if (_academicNag == null)
                _academicNag = new AcademicNag(this);

            _academicNag._label.m_pnLocation.m_dX = m_iClientSizeW / 2.0;
            _academicNag._label.m_pnLocation.m_dY = m_iClientSizeH / 2.0;

            DrawOverlayLabelGDI(_academicNag._label);
        }

        void DrawTrialTimeAllmostOverNagGdi(String text, bool lessthan5)
        {
            if (_trialTimeAllmostOverNag == null)
            {
                _trialTimeAllmostOverNag = new TrialTimeAllmostOverNag(this, text, lessthan5);
            }

            // Unlike the engine version, which places this label near the bottom-right corner, the
            // GDI+ version centres it in the client area.
            _trialTimeAllmostOverNag._label.m_pnLocation.m_dX = m_iClientSizeW / 2.0;
            _trialTimeAllmostOverNag._label.m_pnLocation.m_dY = m_iClientSizeH / 2.0;

            DrawOverlayLabelGDI(_trialTimeAllmostOverNag._label);
        }

        void DrawSubscriptionEndedNagGdi()
        {
            if (_subscriptionExpiredNag == null)
                _subscriptionExpiredNag = new SubscriptionEndedNag(this);

            // Same corner placement as the engine version: the centre is half the label size in
            // from the right and bottom edges.
            _subscriptionExpiredNag._label.m_pnLocation.m_dX = m_iClientSizeW - _subscriptionExpiredNag._label.m_size.m_dWidth / 2;
            _subscriptionExpiredNag._label.m_pnLocation.m_dY = m_iClientSizeH - _subscriptionExpiredNag._label.m_size.m_dHeight / 2;

            DrawOverlayLabelGDI(_subscriptionExpiredNag._label);
        }

        internal RectangleRD ClientRectangle
        {
            // The rectangle starts at the origin, and a new value is built on every read from the
            // current client size.
            get { return new RectangleRD(0, 0, m_iClientSizeW, m_iClientSizeH); }
        }

        private void DrawBackground()
        {
            // Only if shown
            if (m_fillBackground != null)
            {
                // The fill runs from -1 to the client size on each axis. For example, an 800-wide
                // client is filled from x = -1 to x = 800, one pixel past each edge.
                // RectangleRD.Empty is passed as the clip argument.
                RectangleRD rect = new RectangleRD(-1, -1, m_iClientSizeW + 1, m_iClientSizeH + 1);

                DrawRectFill(rect, m_fillBackground, false, RectangleRD.Empty);
            }
        }
    }
}
