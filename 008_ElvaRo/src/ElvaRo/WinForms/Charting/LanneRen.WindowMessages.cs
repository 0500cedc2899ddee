/*
 * Draws overlay labels and intensity series onto a GDI or SVG output surface, and handles the
 * window messages the chart control cares about: non-client paint, DPI change, gesture and touch
 * input. Touch messages go through ProcessTouchInput, which keeps finger positions, a frame
 * counter, pinch start values and a stopwatch in instance fields between messages. A touch-down
 * resets that state, later moves turn finger spread into zoom and average finger motion into pan
 * for the active view type, and a touch-up ends the gesture. Intensity series are rendered into an
 * off-screen texture, captured as a bitmap and copied onto the output graphics, after which the
 * client size and render target are put back.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Runtime.Serialization.Json;

using Microsoft.Win32;
using System.Xml.Serialization;
using System.Linq;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting
{
    [DefaultProperty("Background")]
    [Description("Chart control.")]
    [ToolboxBitmap(typeof(LightningChart), "LanneRen")]
    public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Measures the label text and stores that size back into the label. It then draws, in
        /// order, an optional offset shadow box, the rotated bordered box, and the text. The text
        /// can have a drop shadow or a one-pixel outline. When the label is limited to the graph
        /// margins or cut on its edges, the clip is changed while drawing and set back at the end.
        /// </summary>
        private void DrawOverlayLabelGdi(Charting.OverlayElements.OverlayLabel label)
        {
            if (!label.m_bVisible)
                return;

            // The rectangle lmtgt returns for the text and font sets the box size used by the
            // shadow, the box and the alignment call below.
            RectangleRD LabelSize = lmtgt(label.m_strText, label.m_textStyle.m_font);

            float X = (float)label.m_pnLocation.X;
            float Y = (float)label.m_pnLocation.Y;

            // The measured size is written into the label before ComputeAlignedPosition reads
            // label.m_size, so the text is aligned against this frame's box and not a stale one.
            label.m_size.m_dWidth = LabelSize.Width;
            label.m_size.m_dHeight = LabelSize.Height;

            float LabelWidth = LabelSize.Width;
            float LabelHeight = LabelSize.Height;

            // Stays Empty unless the label is limited to the graph margins; the final restore
            // hands back whatever this holds.
            RectangleRD rdOrigClip = RectangleRD.Empty;
            if (label.m_bLimitInsideGraphMargins)
            {
                // The clip from dyckz is saved before dycla narrows it to m_viewXY.natrb, so the
                // restore at the end can put it back.
                rdOrigClip = lmtlq.dyckz();
                lmtlq.dycla(m_viewXY.natrb);
            }

            ElvaRo.RenderingDefinitions.PointFloat AnchorPoint = new ElvaRo.RenderingDefinitions.PointFloat((float)label.m_pnAnchor.m_dX, (float)label.m_pnAnchor.m_dY);

            if (label.m_shadow.m_bVisible)
            {
                Charting.Fill ShadowFill = new Charting.Fill(null);
                ShadowFill.m_color = label.m_shadow.color;
                ShadowFill.m_enumGradientFillType = Charting.GradientFill.Solid;

                // The box is centred on m_pnLocation and moved by the shadow offset. For example,
                // location (100,50), size 40x20 and offset (3,3) give a rectangle at (83,43) sized
                // 40x20.
                RectangleRD LabelRectangle = new RectangleRD((float)(label.m_pnLocation.m_dX - LabelWidth / 2.0 
                                                                     + label.m_shadow.m_offset.m_iX),
                                                             (float)(label.m_pnLocation.m_dY - LabelHeight / 2.0 
                                                                     + label.m_shadow.m_offset.m_iY),
                                                             LabelWidth, LabelHeight);
                // The shadow is drawn before the main box so the box paints over the part they
                // share.
                DrawColoredFillGDI(LabelRectangle, AnchorPoint, label.m_dAngle, ShadowFill, true);

                // The temporary Fill is disposed here because it is only used for this one shadow
                // draw.
                ShadowFill.Dispose();
            }

            RectangleRD rdLabel = new RectangleRD((float)(label.m_pnLocation.m_dX - LabelWidth / 2.0),
                                                  (float)(label.m_pnLocation.m_dY - LabelHeight / 2.0),
                                                  LabelWidth, LabelHeight);

            // Same centring as the shadow without the offset: location (100,50) and size 40x20
            // give (80,40,40,20).
            DrawRectFillRotatedBorderedGDI(rdLabel, AnchorPoint, label.m_fill, label.m_bLimitInsideGraphMargins, m_viewXY.natrc, label.m_dAngle,
                     label.m_border.m_style.ToBorderKind(), (float)label.m_border.m_dWidth, label.m_border.m_color1, label.m_border.m_color2);

            //Rotation 
            Tools2D.ComputeAlignedPosition(new ElvaRo.RenderingDefinitions.SizeFloat((float)label.m_size.m_dWidth, (float)label.m_size.m_dHeight),
                               new ElvaRo.RenderingDefinitions.PointFloat((float)(label.m_pnLocation.m_dX), (float)(label.m_pnLocation.m_dY)),
                               AnchorPoint, label.m_textStyle.m_enumHorizAlign, label.m_textStyle.m_enumVertAlign,
                               label.m_dAngle, label.m_textStyle.m_iDistance, out ElvaRo.RenderingDefinitions.PointFloat pnStartposRot, out ElvaRo.RenderingDefinitions.PointFloat pnAnchorRot);

            // ComputeAlignedPosition outputs pnStartposRot, the text start after alignment and
            // rotation, and pnAnchorRot, the rotated anchor. Every text draw below rotates around
            // that anchor.
            ElvaRo.RenderingDefinitions.PointFloat pointAnchorRot = new ElvaRo.RenderingDefinitions.PointFloat(pnAnchorRot.X, pnAnchorRot.Y);

            // Cutting applies only when the label angle is a whole multiple of 90, for example 0,
            // 90, 180 or -270. At 45 the remainder is 45, so no cut clip is set.
            bool bCutFlag = label.m_textStyle.m_bCutOnEdges && (label.m_dAngle % 90 == 0);

            if (label.m_textStyle.m_bVisible)
            {
                if (bCutFlag)
                {
                    RectangleRD rdTextRectRot = m_rd.CalcRotatedRectBoundsRect(new ElvaRo.RenderingDefinitions.SizeFloat(LabelWidth, LabelHeight), label.m_dAngle, 
                                                                 new ElvaRo.RenderingDefinitions.PointFloat(AnchorPoint.X, AnchorPoint.Y),
                                                                 new ElvaRo.RenderingDefinitions.PointFloat((float)label.m_pnLocation.m_dX, (float)label.m_pnLocation.m_dY));
                    // The rotated bounds are moved down by half the text height less 2 and made 4
                    // taller. For a 20 px high text that moves Y by 8 and gives a height 4 more
                    // than before.
                    rdTextRectRot.Y += LabelSize.Height / 2.0f - 2.0f;
                    rdTextRectRot.Height += 4.0f;

                    if (label.m_bLimitInsideGraphMargins)
                    {
                        // When the label is limited, the clip set above is still the graph
                        // margins. Intersecting with it keeps the cut inside the graph area.
                        lmtlq.dycla(RectangleRD.Intersect(lmtlq.dyckz(), rdTextRectRot));
                    }
                    else
                    {
                        lmtlq.dycla(rdTextRectRot);
                    }
                }

                if (label.m_textStyle.m_shadow.m_style == TextShadowStyle.DropShadow)
                {
                    // Only a scratch value for the ref parameter; it is not read afterwards.
                    RectangleRD rClipping = new RectangleRD();

                    ElvaRo.RenderingDefinitions.PointFloat pStart = new ElvaRo.RenderingDefinitions.PointFloat(pnStartposRot.X + label.m_textStyle.m_offset.m_iX + label.m_textStyle.m_shadow.m_offset.m_iX,
                                                       pnStartposRot.Y + label.m_textStyle.m_offset.m_iY + label.m_textStyle.m_shadow.m_offset.m_iY);

                    lmtlq.dyckx(label.m_strText, pStart, pointAnchorRot, label.m_textStyle.m_font, 
                                        label.m_textStyle.m_shadow.m_color, label.m_textStyle.m_dAngle + label.m_dAngle,
                                        ref rClipping);
                }
                else if (label.m_textStyle.m_shadow.m_style == TextShadowStyle.HighContrast)
                {
                    RectangleRD rClipping = new RectangleRD();

                    // Paired index by index, the arrays give the eight neighbours of the start
                    // point: (1,-1), (1,0), (1,1), (0,1), (-1,1), (-1,0), (-1,-1), (0,-1). Drawing
                    // the text at each one in the contrast colour builds a one-pixel ring under
                    // the main text.
                    int[] iOffsetX = new int[] { 1, 1, 1, 0, -1, -1, -1, 0 };
                    int[] iOffsetY = new int[] { -1, 0, 1, 1, 1, 0, -1, -1 };

                    //Outline text
                    for (int i = 0; i < 8; i++)
                    {
                        ElvaRo.RenderingDefinitions.PointFloat pStart = new ElvaRo.RenderingDefinitions.PointFloat(pnStartposRot.X + label.m_textStyle.m_offset.m_iX + iOffsetX[i],
                                                           pnStartposRot.Y + label.m_textStyle.m_offset.m_iY + iOffsetY[i]);

                        lmtlq.dyckx(label.m_strText, pStart, pointAnchorRot, label.m_textStyle.m_font,
                                        label.m_textStyle.m_shadow.m_contrastColor, label.m_textStyle.m_dAngle + label.m_dAngle,
                                        ref rClipping);
                    }
                }

                // The main text is drawn last with the text angle added to the label angle. Its
                // ref argument writes the resulting rectangle into label.m_textStyle.m_rectText.
                lmtlq.dyckx(label.m_strText, new ElvaRo.RenderingDefinitions.PointFloat(pnStartposRot.X + label.m_textStyle.m_offset.m_iX, pnStartposRot.Y + label.m_textStyle.m_offset.m_iY),
                                pointAnchorRot, label.m_textStyle.m_font, label.m_textStyle.m_color, label.m_textStyle.m_dAngle + label.m_dAngle, ref label.m_textStyle.m_rectText);
            }

            // The clip is restored when either flag changed it. The non-short-circuit | evaluates
            // both bools, which gives the same result here as ||.
            if (label.m_bLimitInsideGraphMargins | bCutFlag) //restore original clipping rectangle
                lmtlq.dycla(rdOrigClip);
        }

        // DrawIntensitySeriesGDI (sweep page, first value, page count, overlapping-exclude flag): the intensity series of one X axis are drawn by the engine
        // into a cleared render target and that image is copied onto the GDI/SVG export surface. Names: m_iClientSizeW/H -> lmtct/lmtcs, DrawIntensitySeries
        // -> DrawIntensitySeriesOfAxisX (LanneRen.IntensitySeries), m_dcGDI.m_destination -> m_dcGDI.botgm, m_rdGDI.m_graphicsSVG/m_graphics -> lmtlq.hjsza/hjsyz.
        private void DrawIntensitySeriesGdi(Charting.Axes.AxisX axisX, double dX, double dY, int iIntensityPoint, double dIntensity, int iIValueIndex,
                                     bool bDrawIntensityMarker)
        {
            // Nothing is drawn without a rendering engine and an XY view.
            if (m_rd == null || m_viewXY == null)
                return;

            // Only 0 and 1 are accepted for iIntensityPoint; any other value draws nothing.
            if (iIntensityPoint < 0 || iIntensityPoint > 1)
                return;

            // When the X axis has no intensity series, or none of them is visible, the method
            // returns before any render target is created.
            System.Collections.Generic.IList<Charting.SeriesXY.IntensitySeriesBase> listIntensitySelection = m_viewXY.GetIntensitySeriesOfAxisX(axisX);
            if (listIntensitySelection.Count < 1)
                return;

            bool bHasVisibleSeries = false;
            foreach (Charting.SeriesXY.IntensitySeriesBase intensitySeries in listIntensitySelection)
            {
                if (intensitySeries.m_bVisible == true)
                {
                    bHasVisibleSeries = true;
                    break;
                }
            }
            if (bHasVisibleSeries == false)
                return;

            // The current render target and its surface size are saved. The surface size becomes
            // the drawing size below, and the target is set back at the end of the method.
            int iCurrentRenderTarget = m_rd.GetRenderTarget();
            ElvaRo.RenderingDefinitions.PointInt pnSizeSavedRenderingBounds = m_rd.GetSurfaceSize(iCurrentRenderTarget);

            int rtid = m_rd.CreateRenderTargetTexture(lmtct, lmtcs);

            // With RenderingEngine11, drawing is wrapped in BeginRenderWPF/StartDrawingFrame, and
            // the matching EndDrawingFrame/EndRenderWPF calls close it after drawing.
            bool bIsRD11 = m_rd is ElvaRo.RenderingEngine11.RenderingEngine11;
            if (bIsRD11)
            {
                m_rd.BeginRenderWPF(pnSizeSavedRenderingBounds.X, pnSizeSavedRenderingBounds.Y);
                m_rd.StartDrawingFrame(false);
            }

            m_rd.SetRenderTarget(0, ref rtid, true);
            ElvaRo.RenderingDefinitions.ColorRD transparentColor = ElvaRo.RenderingDefinitions.ColorRD.Transparent;
            m_rd.Clear(transparentColor, 0, 0);

            foreach (Charting.SeriesXY.IntensitySeriesBase intensitySeries in listIntensitySelection)
            {
                // FreeDrawData(false) is called for every series in the list, visible or not,
                // before they are drawn again.
                intensitySeries.FreeDrawData(false);
            }

            // The client size fields are switched to the saved surface size while drawing and
            // restored after the copy, so the series lay out for the surface they are rendered to.
            int iSavedClientSizeW = lmtct;
            int iSavedClientSizeH = lmtcs;
            lmtct = pnSizeSavedRenderingBounds.X;
            lmtcs = pnSizeSavedRenderingBounds.Y;

            int iSeriesCount = listIntensitySelection.Count;
            // Each series' mouse highlight is saved and set to None, so the output shows no
            // highlight. The saved values are written back right after drawing.
            Highlight[] highlights = new Highlight[iSeriesCount];
            for (int i = 0; i < iSeriesCount; i++)
            {
                Charting.SeriesXY.IntensitySeriesBase intensitySeries = listIntensitySelection[i];
                highlights[i] = intensitySeries.m_mouseHighlight;
                intensitySeries.m_mouseHighlight = Highlight.None;
                intensitySeries.m_axisY.m_bCachedGraphSegmentTopHeight = false;
            }

            DrawIntensitySeriesOfAxisX(axisX, dX, dY, iIntensityPoint, dIntensity, iIValueIndex, bDrawIntensityMarker);

            for (int i = 0; i < iSeriesCount; i++)
            {
                listIntensitySelection[i].m_mouseHighlight = highlights[i];
            }

            if (bIsRD11)
            {
                m_rd.EndDrawingFrame(true, false);
                m_rd.EndRenderWPF();
            }

            // The captured bitmap is made transparent for the RGB part of the transparent colour.
            // The three-argument FromArgb gives an opaque colour with those components.
            Bitmap drawingBitmap = ElvaRo.RenderingEngine.BitmapDataWinForms.GetImage(m_rd.CaptureRenderTargetToBitmap(rtid));
            drawingBitmap.MakeTransparent(System.Drawing.Color.FromArgb(transparentColor.R, transparentColor.G, transparentColor.B));

            // Both rectangles cover the plot area inside the margins, inset by one pixel. The
            // source uses the drawing size and the destination uses the saved client size. For
            // example, with a size of 800x600 and margins left 50, top 20, right 30, bottom 40,
            // the source is (51,21) sized 718x538.
            RectangleRD rdSource = new RectangleRD(m_viewXY.m_iMarginLeft + 1, m_viewXY.m_iMarginTop + 1,
                lmtct - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight - 2, lmtcs - m_viewXY.m_iMarginTop - m_viewXY.m_iMarginBottom - 2);
            RectangleRD rdDest = new RectangleRD(m_viewXY.m_iMarginLeft + 1, m_viewXY.m_iMarginTop + 1,
                iSavedClientSizeW - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight - 2, iSavedClientSizeH - m_viewXY.m_iMarginTop - m_viewXY.m_iMarginBottom - 2);

            // For printing, the source grows by one pixel around the margins. The destination
            // starts one pixel left but at the top margin itself.
            if (m_dcGDI.botgm == global::ElvaRo.Common.InternalEnums.Destination.Print)
            {
                rdSource = new RectangleRD(m_viewXY.m_iMarginLeft - 1, m_viewXY.m_iMarginTop - 1,
                    lmtct - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight + 1, lmtcs - m_viewXY.m_iMarginTop - m_viewXY.m_iMarginBottom + 1);
                rdDest = new RectangleRD(m_viewXY.m_iMarginLeft - 1, m_viewXY.m_iMarginTop,
                    iSavedClientSizeW - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight, iSavedClientSizeH - m_viewXY.m_iMarginTop - m_viewXY.m_iMarginBottom);
            }

            // SVG output takes the bitmap through hjsza.DrawBitmap. Every other destination draws
            // it with hjsyz.DrawImage in pixel units.
            if (m_dcGDI.botgm == global::ElvaRo.Common.InternalEnums.Destination.FileSVG)
                lmtlq.hjsza.DrawBitmap(drawingBitmap, rdDest.ToRectangle(), rdSource.ToRectangle());
            else
                lmtlq.hjsyz.DrawImage(drawingBitmap, rdDest.ToRectangle(), rdSource.ToRectangle(), GraphicsUnit.Pixel);

            drawingBitmap.Dispose();

            lmtct = iSavedClientSizeW;
            lmtcs = iSavedClientSizeH;

            m_rd.SetRenderTarget(0, ref iCurrentRenderTarget, bIsRD11);
        }


        private void ibjby()
        {

        }
        /// <summary>
        /// The Conditional attribute removes every call to this method, including evaluation of its
        /// argument, unless DEBUG_LOG_PIX_ALIGN_OPERATIONS is defined.
        /// </summary>
        [Conditional("DEBUG_LOG_PIX_ALIGN_OPERATIONS")]
        private void ibjbz(string text)
        {

        }

        protected override void OnLoad(EventArgs eventArgs)
        {
            base.OnLoad(eventArgs);

            try
            {
                // MessageSize is the marshalled size of gtayp. ProcessTouchInput passes it to
                // GetTouchInputInfo as the size of each element.
                MessageSize = Marshal.SizeOf<global::gtayp>();

                // natrb, which DrawOverlayLabelGdi uses as the graph-margin clip, is filled from
                // anabg here once the control loads.
                if (m_viewXY != null)
                {
                    m_viewXY.natrb = m_viewXY.anabg();
                    m_viewXY.natqy = m_viewXY.GetGraphSegmentInfo();
                }

                ActiveView = this.m_chartType;
            }
            catch (Exception) { }
            // m_bControlLoaded is set even when the block above throws, because the catch discards
            // the exception.
            m_bControlLoaded = true;
        }

        /// <summary>
        /// Replaces the base Refresh: only CheckNonActivatedHandling runs, and base.Refresh is not
        /// called.
        /// </summary>
        public override void Refresh()
        {
            CheckNonActivatedHandling();
        }

        /// <summary>
        /// The gesture and touch branches return without calling base.WndProc. The other branches,
        /// and all other messages, fall through to the base handler.
        /// </summary>
        protected override void WndProc(ref Message message)
        {
            if (message.Msg == WM_NCPAINT)
            {
                RequestDeviceRecreation();
            }
            else if (message.Msg == WM_DPICHANGED)
            {
                bool _handled = false;
                HandleDpiChanged(message.HWnd, message.WParam, message.LParam, ref _handled);
                // Result is 1 when HandleDpiChanged reports the message handled, otherwise 0.
                message.Result = _handled ? new IntPtr(1) : new IntPtr(0);
            }
            else if (message.Msg == WM_GESTURE)
            {
                // message.LParam contains the IntPtr for the specific gesture

                global::gtayn _info = new global::gtayn() { ietse = (uint)Marshal.SizeOf(typeof(global::gtayn)) };

                // The gesture data is read through the handle in LParam. The first field of the
                // struct is set to the struct's own marshalled size before the call.
                Boolean _retVal = GetGestureInfo(message.LParam, ref _info);

                // message.LParam contains the IntPtr for the specific gesture
                this.CloseGestureInfoHandle(message.LParam);

                if (!_retVal)
                {
                    int _hresult = Marshal.GetLastWin32Error();

                    // A failed read throws, so no gesture with stale data reaches HandleGesture.
                    throw new Exception(global::gtbbp.ljpln(89699));
                }
                else
                {
                    HandleGesture(_info);
                }

                return;
            }
            else if (message.Msg == WM_GESTURENOTIFY)
            {
                // A single configuration entry with GC_ALLGESTURES is applied to the window from
                // HWnd in reply to the gesture notification.
                global::gtayo[] _configs = new global::gtayo[] { new global::gtayo() { pnsin = GC_ALLGESTURES } };

                uint _configCount = (uint)_configs.Length;

                Boolean _retVal = SetGestureConfig(message.HWnd, 0, _configCount, _configs, (uint)Marshal.SizeOf(typeof(global::gtayo)));
                this.CloseGestureInfoHandle(message.LParam);

                if (!_retVal)
                {
                    int _hresult = Marshal.GetLastWin32Error();
                }

                return;
            }
            else if (message.Msg == WM_TOUCHDOWN || message.Msg == WM_TOUCHMOVE || message.Msg == WM_TOUCHUP)
            {
                // Every touch message is marked handled with Result 1, whatever ProcessTouchInput
                // returns.
                ProcessTouchInput(ref message);

                try
                {
                    message.Result = new IntPtr(1);
                }
                catch (Exception) { }

                return;
            }

            else if (message.Msg == WM_UNKNOWN1 || message.Msg == WM_UNKNOWN2)
            {
                // These two messages also request device recreation, like WM_NCPAINT, and still
                // reach the base handler.
                RequestDeviceRecreation();
            }

            int _msg = message.Msg;

            base.WndProc(ref message);
        }

        private Boolean ProcessTouchInput(ref Message message)
        {
            // The number of touch points is the low word of WParam. The handle in LParam is closed
            // on every path once the array has been read or has failed.
            int _inputCount = LoWord(message.WParam.ToInt32());
            global::gtayp[] _inputs;
            try
            {
                _inputs = new global::gtayp[_inputCount];
            }
            catch (Exception)
            {
                CloseTouchInputHandle(message.LParam);
                return false;
            }
            if (!GetTouchInputInfo(message.LParam, _inputCount, _inputs, MessageSize))
            {
                CloseTouchInputHandle(message.LParam);
                return false;
            }

            CloseTouchInputHandle(message.LParam);

            int _msg = message.Msg;


            Boolean _isRealTouch = false;

            if (0 < _inputCount)
            {
                global::gtayp _input = _inputs[0];

                if (_inputCount == 1) //for single TOUCHINPUT passed by HP device
                {
                    globalTouchIntPoints[0].X = _input.aocrc / 100.0f;
                    globalTouchIntPoints[0].Y = _input.aocrd / 100.0f;
                    globalTouchIntPointsPrev[0] = globalTouchIntPoints[0];
                    globalTouchIntPointsPrev[1] = globalTouchIntPoints[1];
                    _isRealTouch = true;
                }

                // The first point's flags choose the event: bit value 2 means down, 4 means up, 1
                // means move, checked in that order. Flags 3 therefore count as down.
                if ((_input.aocrg & 2) != 0)
                {
                    _msg = WM_TOUCHDOWN;
                }
                else if ((_input.aocrg & 4) != 0)
                {
                    _msg = WM_TOUCHUP;
                }
                else if ((_input.aocrg & 1) != 0)
                {
                    _msg = WM_TOUCHMOVE;
                }

                // When the first point only moved, the second point's down or up bit decides. A
                // second finger landing therefore starts the gesture again.
                if (_msg == WM_TOUCHMOVE && 1 < _inputCount)
                {
                    _input = _inputs[1];
                    if ((_input.aocrg & 2) != 0)
                    {
                        _msg = WM_TOUCHDOWN;
                    }
                    else if ((_input.aocrg & 4) != 0)
                    {
                        _msg = WM_TOUCHUP;
                    }
                }
            }

            // On down with several points, the pinch start values and the accumulated pan offsets
            // are reset. The points are stored, and the stopwatch restarts, so the first move
            // after a down waits for the rate limit.
            if (_msg == WM_TOUCHDOWN)
            {
                if (!_isRealTouch)
                {
                    globalTouchMinDistanceModeSet = true;
                    globalTouchOngoing = false;
                    globalTouchMinDistanceModeSet2 = true;
                    m_fMultiTouchStartingDistance = 0;
                    m_fMultiTouchStartingZoomScale = 1;
                    m_fMultiTouch_FirstModValue = 0;
                    m_fMultiTouch_FirstModValueOldValue = 0;
                }
                if (m_chartType == ActiveView.ViewXY)
                {
                    m_viewXY.ResetAnchorsXY();
                    m_viewXY.StopUserInteraction();
                }

                StoreTouchPoints(_inputs);


                m_touchMoveRefreshTimer.Stop();
                m_touchMoveRefreshTimer.Reset();
                m_touchMoveRefreshTimer.Start();


                //if user has handler
                if (!_isRealTouch && lmtlx != null)
                {
                    MultiTouchEventArgs multiTouchStartedEventArgs = new MultiTouchEventArgs();
                    multiTouchStartedEventArgs.Chart = this;
                    lmtlx(this, multiTouchStartedEventArgs);
                }

                return !_isRealTouch;
            }
            // On up, the gesture and stopwatch stop. With several points, interaction is also
            // reset on the active view, on lmtbs when set, and on the XY view before lmtlz is
            // raised.
            if (_msg == WM_TOUCHUP)
            {
                globalTouchOngoing = false;
                m_touchMoveRefreshTimer.Stop();

                if (!_isRealTouch)
                {
                    ResetActiveViewInteraction();
                    if (lmtbs != null)
                        lmtbs.StopUserInteraction();

                    if (m_chartType == ActiveView.ViewXY)
                    {
                        m_viewXY.ResetAnchorsXY();
                        m_viewXY.StopUserInteraction();
                    }
                }

                //if user has handler
                if (!_isRealTouch && lmtlz != null)
                {
                    MultiTouchEventArgs multiTouchStartedEventArgs = new MultiTouchEventArgs();
                    multiTouchStartedEventArgs.Chart = this;
                    lmtlz(this, multiTouchStartedEventArgs);
                }
                return !_isRealTouch;
            }
            if (_isRealTouch)
            {
                return false;
            }

            // Panning averages exactly the first two stored points, because this count is fixed at
            // 2.
            int _inputsCnt = 2;
            bool _dataUpdated = false;

            bool _newFrame = StoreTouchPoints(_inputs);

            // Moves are limited to about 60 per second: 1000 / 60 is 16 ms in integer maths. A
            // skipped move still updates the points in StoreTouchPoints.
            if (m_touchMoveRefreshTimer.ElapsedMilliseconds < 1000 / 60)
            {
                return true;
            }

            if (_newFrame)
            {

                bool paint_enabled = false;

                // The angle of the line between the two fingers, in degrees. When it is NaN, the
                // current points only become the previous points and the frame ends.
                Double _angle = MathRoutines.RadiansAsDegrees(MathRoutines.CalcAngleOfLineVectorDouble(
                                                                    globalTouchIntPoints[0],
                                                                    globalTouchIntPoints[1]));

                if (double.IsNaN(_angle))
                {
                    globalTouchIntPointsPrev[0] = globalTouchIntPoints[0];
                    globalTouchIntPointsPrev[1] = globalTouchIntPoints[1];
                    return true;
                }

                List<Charting.Axes.AxisX> _axesX = new List<Charting.Axes.AxisX>(1);
                List<Charting.Axes.AxisY> _axesY = new List<Charting.Axes.AxisY>(1);

                bool _zoomPanEnabledAndImplemented = m_chartType == ActiveView.ViewXY
                                                    && m_viewXY.m_zoomPanOptions.m_bMultiTouchPanEnabled;

                // The first move of a gesture seeds the previous and start points with the current
                // ones. It records the centre and picks the pan axes at that centre. Points
                // (100,200) and (300,400) give centre (200,300); the cast applies to the sum
                // before the integer halving.
                if (!globalTouchOngoing)
                {
                    globalTouchOngoing = true;
                    globalTouchIntPointsPrev[0] = globalTouchIntPoints[0];
                    globalTouchIntPointsPrev[1] = globalTouchIntPoints[1];
                    globalTouchIntPoints_NEW[0] = globalTouchIntPoints[0];
                    globalTouchIntPoints_NEW[1] = globalTouchIntPoints[1];
                    globalTouchCenterXPrev = (int)(globalTouchIntPoints[0].X + globalTouchIntPoints[1].X) / 2;
                    globalTouchCenterYPrev = (int)(globalTouchIntPoints[0].Y + globalTouchIntPoints[1].Y) / 2;
                    if (_zoomPanEnabledAndImplemented)
                    {
                        m_viewXY.GetPanAxes(_axesX, _axesY, true, globalTouchCenterXPrev, globalTouchCenterYPrev);
                    }
                }
                else
                {
                    if (_zoomPanEnabledAndImplemented)
                    {
                        m_viewXY.GetPanAxes(_axesX, _axesY);
                    }
                }

                globalTouchCenterXNew = (int)(globalTouchIntPoints[0].X + globalTouchIntPoints[1].X) / 2;
                globalTouchCenterYNew = (int)(globalTouchIntPoints[0].Y + globalTouchIntPoints[1].Y) / 2;

                // Views other than XY keep a sensitivity of 2.
                double _sensitivity = 2;
                if (m_chartType == ActiveView.ViewXY)
                    _sensitivity = m_viewXY.m_zoomPanOptions.m_dMultiTouchSensitivity;

                // When both fingers together moved less than globalTouchMinDistance times the
                // sensitivity, the frame is ignored. Because the previous points are not updated,
                // small moves add up until they pass the threshold.
                if (MathRoutines.DistanceOfPoints(globalTouchIntPoints[0], globalTouchIntPointsPrev[0]) +
                    MathRoutines.DistanceOfPoints(globalTouchIntPoints[1], globalTouchIntPointsPrev[1]) <
                    globalTouchMinDistance * _sensitivity)
                {
                    return true;
                }

                // Average finger motion since the last handled frame, with opposite signs on the
                // two axes: X is previous minus current and Y is current minus previous. When both
                // fingers move 10 right and 6 down, _forgetMe1 is -10 and _forgetMe2 is 6.
                float _forgetMe1 = (globalTouchIntPointsPrev[0].X - globalTouchIntPoints[0].X + globalTouchIntPointsPrev[1].X - globalTouchIntPoints[1].X) / 2.0f;
                float _forgetMe2 = (globalTouchIntPoints[0].Y - globalTouchIntPointsPrev[0].Y + globalTouchIntPoints[1].Y - globalTouchIntPointsPrev[1].Y) / 2.0f;

                globalTouchIntPointsPrev[0] = globalTouchIntPoints[0];
                globalTouchIntPointsPrev[1] = globalTouchIntPoints[1];
                bool _handleZoom = false;
                bool _handlePan = false;
                // The frame counter is raised only for the zoom step. It is set back to this saved
                // value under the lock once the frame is done, on both the paint and no-paint
                // paths.
                int _mtFrameCountOld = globalTouchFrameCnt;

                if (!GetTouchZoomPanEnabled(ref _handleZoom, ref _handlePan))
                {
                    return true;
                }

                uint _flags = 0;

                if (_handleZoom)
                {
                    lock (m_multiTouchLockObj)
                    {
                        globalTouchFrameCnt++;
                    }

                    // Finger distance at the gesture start divided by the current distance.
                    // Spreading from 100 to 150 gives 0.667, which is below 1, so the 3D views
                    // zoom in direction -1.
                    float _rate = MathRoutines.DistanceOfPoints(globalTouchIntPoints_NEW[0],
                        globalTouchIntPoints_NEW[1]) /
                        MathRoutines.DistanceOfPoints(globalTouchIntPoints[0],
                        globalTouchIntPoints[1]);

                    if (m_chartType == ActiveView.ViewXY)
                    {
                        TouchZoomViewXY(ref paint_enabled, _angle, ref _handlePan);
                    }
                    else if (m_chartType == ActiveView.View3D)
                    {
                        // The configured zoom factor is damped by the power 0.7 for each touch
                        // step; a factor of 2 becomes about 1.62.
                        m_view3D.ZoomCameraDistance(Math.Pow(m_view3D.m_zoomPanOptions.m_dZoomFactor, 0.7), _rate < 1 ? -1 : 1);
                        paint_enabled = true;
                    }
                    else if (m_chartType == ActiveView.ViewPie3D)
                    {
                        m_viewPie3D.ZoomCameraDistance(Math.Pow(m_viewPie3D.m_zoomPanOptions.m_dZoomFactor, 0.7), _rate < 1 ? -1 : 1);
                        paint_enabled = true;
                    }
                    else if (m_chartType == ActiveView.ViewPolar || m_chartType == ActiveView.ViewSmith)
                    {
                        // Polar and Smith views scale against the finger distance and zoom scale
                        // captured on the first zoom frame after a down. With a start distance of
                        // 100, a start scale of 1 and a current distance of 150, the new scale is
                        // 1.5.
                        Charting.Views.ViewRound.ViewRoundBase _view = m_chartType == ActiveView.ViewPolar ?
                                                                            m_viewPolar : m_viewSmith;

                        float _newScale = Single.NaN;
                        PointInt _newScalingRefferencePoint = new PointInt();

                        PointFloat[] pVector = this.globalTouchIntPoints;

                        if (2 <= pVector.Length)
                        {
                            globalTouchIntPoints_NEW[0] = pVector[0];
                            globalTouchIntPoints_NEW[1] = pVector[1];

                            if (globalTouchMinDistanceModeSet2)
                            {
                                globalTouchMinDistanceModeSet2 = false;
                                m_fMultiTouchStartingDistance = (float)Math.Sqrt(pVector[0].DistanceSquareTo(
                                                    pVector[1]));
                                m_fMultiTouchStartingZoomScale = (float)_view.m_dZoomScale;
                            }
                            else
                            {
                                float fMultiTouchDistance = (float)Math.Sqrt(pVector[0].DistanceSquareTo(
                                                                pVector[1]));

                                // Distance changes of 2 px or less leave _newScale as NaN, so no
                                // zoom is applied.
                                var threshold = 2;
                                if(Math.Abs(fMultiTouchDistance - m_fMultiTouchStartingDistance) > threshold)
                                {
                                    _newScalingRefferencePoint = new PointInt((int)((pVector[0].X + pVector[1].X) / 2),
                                                                            (int)((pVector[0].Y + pVector[1].Y) / 2));
                                    _newScale = (float)(fMultiTouchDistance / m_fMultiTouchStartingDistance * m_fMultiTouchStartingZoomScale);
                                }
                            }
                        }

                        if (!Single.IsNaN(_newScale) && _view != null)
                        {
                            _view.HandleZoomToScale(_newScalingRefferencePoint, _newScale);
                            _view.anabi = Views.View2D.trkou.anabm;
                            paint_enabled = true;
                        }
                    }
                }

                if (_handlePan)
                {
                    // Pan runs only when the average motion is non-zero on at least one axis.
                    if (_forgetMe1 != 0 || _forgetMe2 != 0)
                    {
                        // translate in x and y-axis
                        if (m_chartType == ActiveView.ViewXY)
                        {
                            TouchPanViewXY(_inputsCnt, ref paint_enabled, _forgetMe1, _forgetMe2);
                        }
                        else if (m_chartType == ActiveView.View3D || m_chartType == ActiveView.ViewPie3D)
                        {

                            PointInt pMiddlePoint;
                            bool bMakeTest = true;

                            // The middle point is the plain average of the two touch points. With
                            // _inputsCnt fixed at 2, dWeightnr ends at 2 and bMakeTest stays true.
                            double dAvgPointOfPanX = 0;
                            double dAvgPointOfPanY = 0;
                            double dWeightnr = 0;
                            for (int i = 0; i < _inputsCnt; ++i)
                            {
                                PointFloat pActualLocation = globalTouchIntPoints[i];

                                dAvgPointOfPanX += pActualLocation.X;
                                dAvgPointOfPanY += pActualLocation.Y;
                                dWeightnr += 1;
                            }

                            pMiddlePoint = new PointInt((int)(dAvgPointOfPanX / dWeightnr), (int)(dAvgPointOfPanY / dWeightnr));

                            if (dWeightnr < 2)
                                bMakeTest = false;

                            TouchPanView3D(ref paint_enabled, pMiddlePoint, bMakeTest);

                        }
                        else 
                        {
                            // Round views receive offsets added up since the last down, which
                            // resets both sums to 0.
                            m_fMultiTouch_FirstModValue += _forgetMe1;
                            m_fMultiTouch_FirstModValueOldValue += _forgetMe2;
                            TouchPanViewRound(ref paint_enabled, m_fMultiTouch_FirstModValue, m_fMultiTouch_FirstModValueOldValue);
                        }
                    }

                }

                // After a zoom or pan changed the view: property change, then the counter restore,
                // then the lmtly handler, then ibihh.
                if (paint_enabled)
                {
                    ExecPropertyChanged(this, this, _flags, "");

                    lock (m_multiTouchLockObj)
                    {
                        globalTouchFrameCnt = _mtFrameCountOld;
                    }


                    //if user has handler
                    if (lmtly != null)
                    {
                        MultiTouchEventArgs multiTouchStartedEventArgs = new MultiTouchEventArgs();
                        multiTouchStartedEventArgs.Chart = this;
                        lmtly(this, multiTouchStartedEventArgs);
                    }


                    ibihh();
                }
                else
                {
                    lock (m_multiTouchLockObj)
                    {
                        globalTouchFrameCnt = _mtFrameCountOld;
                    }
                }

                // The stopwatch restarts after every frame that reaches this point, so the 16 ms
                // limit counts from the last handled frame.
                m_touchMoveRefreshTimer.Stop();
                m_touchMoveRefreshTimer.Reset();
                m_touchMoveRefreshTimer.Start();
            }
            return _dataUpdated;
        }

    }
}
