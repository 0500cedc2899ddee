/*
 * Handles multi-touch gestures for the chart, captures the rendered chart to a bitmap or an image
 * file, hooks window DPI and display messages, and defines default theme, 3D wall colour and
 * render request types. OnManipulationDelta adds up scale and translation from every delta but
 * applies them to the active view at most once per 20 ms. It does this through shared fields for
 * the last and current touch points, an update counter guarded by m_renderingStateLock, and a
 * throttle stopwatch. CaptureToBitmap feeds SaveBmpToFile, which picks an encoder from the file
 * name, and ThemeBasics builds a whole colour theme in its constructor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ElvaRo.WPF.ChartingMVVM.Views.ViewRound;
using BitmapAntialiasOptions = ElvaRo.WPF.BindableCharting.BitmapAntialiasOptions;

namespace ElvaRo.WPF.ChartingMVVM
{
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Turns touch deltas into zoom and pan on the active view. Deltas are gathered into
        /// m_scaleProduct and m_translationSum, then applied only once the throttle interval, the
        /// movement threshold and the zoom/pan settings all allow it. Every exit path still calls
        /// the base handler.
        /// </summary>
        protected override void OnManipulationDelta(ManipulationDeltaEventArgs e)
        {
            // If any part of the event data is null, an informational message is raised and the
            // delta goes to the base handler with no chart change.
            if (e == null || e.DeltaManipulation == null || e.Device == null || e.Manipulators == null)
            {
                HandleChartMessage(MessageSeverity.Information, MessageType.InvalidPropertySetting, global::tastd.anfys(72877), global::tastd.anfys(72909), null, false, null);
                base.OnManipulationDelta(e);
                return;
            }

            // The manipulators are counted by enumeration because the collection is only walked
            // here, not indexed.
            int manipulatorCount = 0;
            foreach (IManipulator manipulator in e.Manipulators)
            {
                manipulatorCount++;
            }

            // More than two fingers raises an informational message and is then treated as exactly
            // two, so later branches only ever see 0, 1 or 2.
            if (manipulatorCount > 2)
            {
                HandleChartMessage(MessageSeverity.Information, MessageType.InvalidPropertySetting, global::tastd.anfys(72825), global::tastd.anfys(73100), null, false, null);
                manipulatorCount = 2;
            }

            // Single-touch deltas are dropped unless amxhq is set or a manipulation has already
            // been handled. Cancelling a non-inertial manipulation in WPF lets the touch be
            // promoted to mouse input instead.
            if (manipulatorCount < 2 && !amxhq && !m_bManipulationHandled)
            {
                if (!e.IsInertial)
                {
                    e.Cancel();
                }
                base.OnManipulationDelta(e);
                return;
            }

            // Scale is gathered by multiplication until a handled update resets it to 1. For
            // example, deltas of 1.1 and then 0.9 leave a product of 0.99.
            m_scaleProduct.X *= e.DeltaManipulation.Scale.X;
            m_scaleProduct.Y *= e.DeltaManipulation.Scale.Y;

            Vector translation = e.DeltaManipulation.Translation;
            // In right-to-left layout the X translation is subtracted, so a finger moving right
            // always pans the same way on screen. Each axis is scaled by its own coefficient.
            if (FlowDirection == FlowDirection.LeftToRight)
            {
                m_translationSum.X += (float)(translation.X * amxbu);
            }
            else
            {
                m_translationSum.X -= (float)(translation.X * amxbu);
            }
            m_translationSum.Y += (float)(translation.Y * m_fDPIYCoeff);

            // Deltas that arrive within 20 ms of the last applied update are only gathered. The
            // stopwatch restarts only when a change is applied, so the gathered values carry over
            // to the next delta.
            if (m_stopWatchUpdateManipulationDeltaInterval.ElapsedMilliseconds < 20L)
            {
                base.OnManipulationDelta(e);
                return;
            }

            // Once set, this flag stops later single-touch deltas from being cancelled at the
            // earlier check.
            m_bManipulationHandled = true;
            bool changed = false;
            // The counter is saved here so that the increment made for zoom can be undone exactly
            // when the change is applied.
            int previousUpdateCounter = m_iBeginEndUpdateCount;
            bool zoom = false;
            bool pan = false;

            double distance = GetTouchRotationAngle(e);
            // A NaN angle means the two points can't be used. The last points are resynchronised
            // so the next delta doesn't measure movement from stale positions.
            if (double.IsNaN(distance))
            {
                m_aLastPoints[0] = m_aCurrentPoints[0];
                m_aLastPoints[1] = m_aCurrentPoints[1];
                base.OnManipulationDelta(e);
                return;
            }

            // On the first applied delta of a gesture, both the pan and zoom reference points
            // start at the current touch points, and the gesture centre is set from them.
            if (!m_bManipulationRunning)
            {
                m_bManipulationRunning = true;
                m_bStartPanning = true;
                m_aLastPoints[0] = m_aCurrentPoints[0];
                m_aLastPoints[1] = m_aCurrentPoints[1];
                m_aLastZoomPoints[0] = m_aCurrentPoints[0];
                m_aLastZoomPoints[1] = m_aCurrentPoints[1];
                UpdateGestureCenter(m_aCurrentPoints);
            }

            // The default sensitivity of 2 applies to views without their own multi-touch setting,
            // such as polar and Smith.
            double sensitivity = 2d;
            if (m_chartType == ActiveView.ViewXY)
            {
                sensitivity = m_viewXY.m_zoomPanOptions.m_dMultiTouchSensitivity;
            }
            else if (m_chartType == ActiveView.View3D)
            {
                sensitivity = m_view3D.m_zoomPanOptions.m_dMultiTouchSensitivity;
            }
            else if (m_chartType == ActiveView.ViewPie3D)
            {
                sensitivity = m_viewPie3D.m_zoomPanOptions.m_dMultiTouchSensitivity;
            }

            // The two points' combined movement must reach Sqrt2 times the sensitivity, about 2.83
            // px at the default. The last points are not updated on this return, so small moves
            // add up until they pass the threshold. For example, 1 px per point twice gives 4 px,
            // which passes.
            if (MathRoutines.DistanceOfPoints(m_aCurrentPoints[0], m_aLastPoints[0]) + MathRoutines.DistanceOfPoints(m_aCurrentPoints[1], m_aLastPoints[1]) < Sqrt2 * sensitivity)
            {
                base.OnManipulationDelta(e);
                return;
            }

            // Pan is the mean movement of the two points. X is last minus current and Y is current
            // minus last, so moving both fingers from x=100 to x=110 gives panX = -10.
            float panX = (m_aLastPoints[0].X - m_aCurrentPoints[0].X + m_aLastPoints[1].X - m_aCurrentPoints[1].X) / 2f;
            float panY = (m_aCurrentPoints[0].Y - m_aLastPoints[0].Y + m_aCurrentPoints[1].Y - m_aLastPoints[1].Y) / 2f;
            m_aLastPoints[0] = m_aCurrentPoints[0];
            m_aLastPoints[1] = m_aCurrentPoints[1];
            // The midpoint of the new touch points is stored as the current touch move position.
            m_fTouchMoveX = (m_aLastPoints[0].X + m_aLastPoints[1].X) / 2f;
            m_fTouchMoveY = (m_aLastPoints[0].Y + m_aLastPoints[1].Y) / 2f;

            // This call decides whether zoom, pan or both are active. When it returns false the
            // delta is ignored, but the last points have already advanced.
            if (!evaluateMultiTouchZoomAndPanSettings(ref zoom, ref pan))
            {
                base.OnManipulationDelta(e);
                return;
            }

            if (zoom)
            {
                // The update counter is raised under the rendering lock while the view is being
                // changed. The saved value is restored after the change is applied.
                lock (m_renderingStateLock)
                {
                    m_iBeginEndUpdateCount++;
                }

                // The combined scale only gives a direction for 3D zoom: below 1 (pinch in) gives
                // -1, otherwise +1. The zoom factor is raised to 0.7 to make each step smaller; a
                // factor of 2 gives about 1.62.
                double scale = m_scaleProduct.X * m_scaleProduct.Y;
                if (m_chartType == ActiveView.ViewXY)
                {
                    // In the XY view, zoom is handled only with two fingers. The pan flag is
                    // passed by reference, so that call can change whether the pan step below
                    // runs.
                    if (manipulatorCount > 1)
                    {
                        multiTouchSingleTouchInTwoTouches(ref changed, distance, ref pan);
                    }
                }
                else if (m_chartType == ActiveView.View3D)
                {
                    m_view3D.ZoomCameraDistance(Math.Pow(m_view3D.m_zoomPanOptions.m_dZoomFactor, 0.7), scale < 1d ? -1 : 1);
                }
                else if (m_chartType == ActiveView.ViewPie3D)
                {
                    m_viewPie3D.ZoomCameraDistance(Math.Pow(m_viewPie3D.m_zoomPanOptions.m_dZoomFactor, 0.7), scale < 1d ? -1 : 1);
                }
                else if (m_chartType == ActiveView.ViewPolar || m_chartType == ActiveView.ViewSmith)
                {
                    // Polar and Smith views zoom relative to the gesture start. The first
                    // two-finger delta records the finger distance and the view's zoom scale, and
                    // later deltas scale that start value by the ratio of the distances.
                    ViewRoundBase roundView = m_chartType == ActiveView.ViewPolar ? m_viewPolar : m_viewSmith;
                    float zoomScale = float.NaN;
                    PointInt zoomCenter = default(PointInt);

                    if (manipulatorCount > 1)
                    {
                        m_aLastZoomPoints[0] = m_aCurrentPoints[0];
                        m_aLastZoomPoints[1] = m_aCurrentPoints[1];
                        if (m_bFirstZoomOnManipulationViewRound)
                        {
                            m_bFirstZoomOnManipulationViewRound = false;
                            m_fFirstZoomOnManipulationViewRoundDistance = (float)Math.Sqrt(ElvaRo.Common.InternalExtensions.InternalExtensions.DistanceSquareTo(m_aLastZoomPoints[0], m_aLastZoomPoints[1].ToRenderingType()));
                            m_fFirstZoomOnManipulationViewRoundScale = (float)roundView.m_dZoomScale;
                        }
                        else
                        {
                            float span = (float)Math.Sqrt(ElvaRo.Common.InternalExtensions.InternalExtensions.DistanceSquareTo(m_aLastZoomPoints[0], m_aLastZoomPoints[1].ToRenderingType()));
                            // Distance changes of 2 px or less are ignored to stop jitter.
                            // Example: start distance 100 at scale 1.5, current span 150, so
                            // zoomScale = 150 / 100 * 1.5 = 2.25, centred between the fingers.
                            if (Math.Abs(span - m_fFirstZoomOnManipulationViewRoundDistance) > 2f)
                            {
                                zoomCenter = new PointInt((int)((m_aCurrentPoints[0].X + m_aCurrentPoints[1].X) / 2f), (int)((m_aCurrentPoints[0].Y + m_aCurrentPoints[1].Y) / 2f));
                                zoomScale = span / m_fFirstZoomOnManipulationViewRoundDistance * m_fFirstZoomOnManipulationViewRoundScale;
                            }
                        }
                    }

                    // zoomScale stays NaN with fewer than two fingers, on the recording delta, or
                    // below the 2 px threshold. In those cases the round view is left as it is.
                    if (!float.IsNaN(zoomScale) && roundView != null)
                    {
                        roundView.mtyjn(zoomCenter, zoomScale);
                        roundView.ZoomPanState = ElvaRo.WPF.ChartingMVVM.Views.View2D.ZoomPanState2D.Idle;
                    }
                }
                // Any zoom branch marks the delta as changed, even when the round view applied
                // nothing. This makes sure the update counter is restored below.
                changed = true;
            }

            // Pan only runs when there is actual movement on at least one axis.
            if (pan && (panX != 0f || panY != 0f))
            {
                if (m_chartType == ActiveView.ViewXY)
                {
                    multiTouchZoomView(manipulatorCount, ref changed, panX, panY);
                }
                else if (m_chartType == ActiveView.View3D || m_chartType == ActiveView.ViewPie3D)
                {
                    PointInt origin;
                    bool multiTouch = true;
                    // For 3D views the pan origin is the mean of each touch's location, truncated
                    // to integers. With a single touch the pan is flagged as not multi-touch, and
                    // with no touches the manipulation origin is used.
                    List<IManipulator> manipulators = new List<IManipulator>(e.Manipulators);

                    if (manipulators.Count > 0)
                    {
                        double sumX = 0d;
                        double sumY = 0d;
                        double count = 0d;
                        foreach (IManipulator manipulator in manipulators)
                        {
                            TouchPoint touchPoint = ((TouchDevice)manipulator).GetTouchPoint(this);
                            PointDouble point = getLocationAxisDataFromMousePoint(touchPoint);
                            sumX += point.X;
                            sumY += point.Y;
                            count++;
                        }
                        origin = new PointInt((int)(sumX / count), (int)(sumY / count));
                        if (count < 2d)
                        {
                            multiTouch = false;
                        }
                    }
                    else
                    {
                        origin = new PointInt((int)e.ManipulationOrigin.X, (int)e.ManipulationOrigin.Y);
                    }
                    multiTouchPanView(ref changed, origin, multiTouch);
                }
                else
                {
                    // The remaining views pan by the gathered translation sum. That sum is not
                    // reset for polar and Smith views after an update, so it keeps growing for the
                    // whole gesture.
                    multiTouchZoomAtTouchPoint(ref changed, (float)m_translationSum.X, (float)m_translationSum.Y);
                }
            }

            // A change is followed by amxpc, restoring the update counter, and resetting scale to
            // 1 and (except for polar and Smith views) translation to 0. It ends with a redraw and
            // a restart of the 20 ms throttle.
            if (changed)
            {
                amxpc(this, this, 0u, "");
                lock (m_renderingStateLock)
                {
                    m_iBeginEndUpdateCount = previousUpdateCounter;
                }
                m_scaleProduct.X = 1d;
                m_scaleProduct.Y = 1d;
                if (m_chartType != ActiveView.ViewPolar && m_chartType != ActiveView.ViewSmith)
                {
                    m_translationSum.X = 0f;
                    m_translationSum.Y = 0f;
                }
                InvalidateVisual();
                m_stopWatchUpdateManipulationDeltaInterval.Restart();
            }

            base.OnManipulationDelta(e);
        }

        /// <summary>
        /// A DPI change is delegated to HandleWMDPIChangedEvent, which may set handled. A display change sets amxbm
        /// and calls amxqt. The hook always returns zero.
        /// </summary>
        private nint WndProcHook(nint hwnd, int msg, nint wParam, nint lParam, ref bool handled)
        {
            // Messages other than DPI change and display change pass through without any action.
            if (msg == WM_DPICHANGED)
            {
                HandleWMDPIChangedEvent(hwnd, wParam, lParam, ref handled);
            }
            else if (msg == WM_DISPLAYCHANGE)
            {
                // After a display change, device re-creation is flagged as pending and an update
                // is requested so the next render can act on the flag.
                m_bDeviceCreatePending = true;
                requestUpdate();
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Captures the current chart image as a WPF BitmapFrame. Returns null when m_rd is null.
        /// </summary>
        public BitmapFrame CaptureToBitmap(BitmapAntialiasOptions aaOptions = null)
        {
            if (m_rd == null)
            {
                return null;
            }

            // Only the three antialias settings are copied into a new options object before the
            // capture. A null argument stays null.
            BitmapAntialiasOptions options = null;
            if (aaOptions != null)
            {
                options = new BitmapAntialiasOptions();
                options.ActualPixelWeight = aaOptions.ActualPixelWeight;
                options.BlurRadius = aaOptions.BlurRadius;
                options.ResolutionDivider = aaOptions.ResolutionDivider;
            }
            ElvaRo.RenderingDefinitions.IBitmapData bitmapData = m_rd.CaptureToBitmap(options);
            return BitmapFrame.Create(new ElvaRo.RenderingEngine.BitmapDataWpf(bitmapData).GetImage(bitmapData));
        }

        /// <summary>
        /// Writes the captured chart to fileName in a format chosen from the name, defaulting to
        /// BMP. FileMode.Create overwrites an existing file, and the method returns true whenever
        /// the save completes without throwing.
        /// </summary>
        private bool SaveBmpToFile(string fileName, BitmapAntialiasOptions aaOptions)
        {
            BitmapFrame frame = CaptureToBitmap(aaOptions);
            BitmapEncoder encoder;
            switch (imageFileNameToImageFormat(fileName))
            {
                case TargetImageFormat.Gif:
                    encoder = new GifBitmapEncoder();
                    break;
                case TargetImageFormat.Bmp:
                    encoder = new BmpBitmapEncoder();
                    break;
                case TargetImageFormat.Jpg:
                    encoder = new JpegBitmapEncoder();
                    break;
                case TargetImageFormat.Png:
                    encoder = new PngBitmapEncoder();
                    break;
                case TargetImageFormat.Tif:
                    encoder = new TiffBitmapEncoder();
                    break;
                case TargetImageFormat.Emf:
                // Emf and Wmf names share the Wmp encoder.
                case TargetImageFormat.Wmf:
                    encoder = new WmpBitmapEncoder();
                    break;
                default:
                    encoder = new BmpBitmapEncoder();
                    break;
            }

            encoder.Frames.Add(frame);
            using (FileStream stream = new FileStream(fileName, FileMode.Create))
            {
                encoder.Save(stream);
            }
            return true;
        }

        /// <summary>
        /// The _contentLoaded guard makes repeated calls load the component only once.
        /// </summary>
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            Application.LoadComponent(this, new Uri(global::tastd.anfys(72972), UriKind.Relative));
        }

        /// <summary>
        /// Starts the render device recreation timer only if it has been created. Otherwise the
        /// call does nothing.
        /// </summary>
        private void StartRefreshTimer()
        {
            if (m_timerRenderDeviceRecreater != null)
            {
                m_timerRenderDeviceRecreater.Start();
            }
        }

        /// <summary>
        /// Holds one complete set of theme colours, palette and background settings. Every property
        /// gets a value in the constructor, so a new instance is usable as it is.
        /// </summary>
        public class ThemeBasics : IDisposable
        {
            internal Color[] _customPaletteSteps;
            /// <summary>
            /// Becomes true whenever customPaletteSteps is assigned, and can be cleared by code
            /// inside the assembly.
            /// </summary>
            private bool _customPaletteStepsChanged;

            public ThemeBasics()
            {
                CustomDynamicBackgroundImage = null;
                DynamicBackgroundLayout = BitmapFillLayout.Tile;
                MultiColorAxis = true;
                MultiColorSeries = true;
                View3DWallsColoring = new LightningChart.Wall3DColors();
                this.DynamicBackgroundImage = ElvaRo.WPF.ChartingMVVM.DynamicBackgroundImage.BrickWall;
                DynamicBackgroundFillStyle = RectFillStyle.ColorOverBitmap;
                // The slice hue step is 23 and the alpha level is 127, halfway through the 0–255
                // range.
                SliceHueStep = 23;
                AlphaLevel = 127;
                BorderColor = LightningChart.amxhy(127, 127, 127, 1d);
                MarkerSingleColor = LightningChart.amxhy(30, 255, 30, 1d);
                GridColor = LightningChart.amxhy(200, 200, 200, 0.18);
                ColorStrength = 1d;
                SectorSingleColor = ChartTools.ColorHSVA(80d, 1d, 1d, 0.5);
                AxisColor = LightningChart.amxhy(254, 231, FeatureNumberTraderPro, 1d);
                ColorSaturation = 1d;
                ZoomRectcolor = LightningChart.amxhy(255, 255, 255, 1d);
                ForceLabelsWhite = false;
                ColorToGradient = LightningChart.amxhy(100, 100, 100, 1d);
                GradientStrength = 35d;
                BackgroundColor = LightningChart.amxhy(0, 0, 0, 0.8196078431372549);
                BackgroundGradientColor = LightningChart.amxhy(0, 0, 0, 0.7058823529411765);
                GraphBackgroundColor = LightningChart.amxhy(20, 20, 20, 0.8196078431372549);
                GraphBackgroundGradientColor = LightningChart.amxhy(0, 0, 0, 0.8196078431372549);
                LegendFillColor = LightningChart.amxhy(80, 80, 80, 130d / 255);
                LegendFillGradientColor = LightningChart.amxhy(30, 30, 30, 130d / 255);

                // The default palette is rebuilt from scratch. It starts at 0 and has ten steps
                // with upper bounds 1, 20, 30 and so on up to 100. The hue falls from 283° to 9°,
                // then wraps to 353° and 326°.
                CustomPalette = new ValueRangePalette();
                CustomPalette.Steps.Clear();
                CustomPalette.MinValue = 0d;
                CustomPalette.Steps.Add(new PaletteStep { MaxValue = 1d, Color = ChartTools.ColorHSVA(283d, 1d, 1d, 1d) });
                CustomPalette.Steps.Add(new PaletteStep { MaxValue = 20d, Color = ChartTools.ColorHSVA(253d, 1d, 1d, 1d) });
                CustomPalette.Steps.Add(new PaletteStep { MaxValue = 30d, Color = ChartTools.ColorHSVA(219d, 1d, 1d, 1d) });
                CustomPalette.Steps.Add(new PaletteStep { MaxValue = 40d, Color = ChartTools.ColorHSVA(181d, 1d, 1d, 1d) });
                CustomPalette.Steps.Add(new PaletteStep { MaxValue = 50d, Color = ChartTools.ColorHSVA(130d, 1d, 1d, 1d) });
                CustomPalette.Steps.Add(new PaletteStep { MaxValue = 60d, Color = ChartTools.ColorHSVA(77d, 1d, 1d, 1d) });
                CustomPalette.Steps.Add(new PaletteStep { MaxValue = 70d, Color = ChartTools.ColorHSVA(43d, 1d, 1d, 1d) });
                CustomPalette.Steps.Add(new PaletteStep { MaxValue = 80d, Color = ChartTools.ColorHSVA(9d, 1d, 1d, 1d) });
                CustomPalette.Steps.Add(new PaletteStep { MaxValue = 90d, Color = ChartTools.ColorHSVA(353d, 1d, 1d, 1d) });
                CustomPalette.Steps.Add(new PaletteStep { MaxValue = 100d, Color = ChartTools.ColorHSVA(326d, 1d, 1d, 1d) });

                MasterHueDeg = 30d;
                AxisTitleColor = LightningChart.amxhy(254, 231, FeatureNumberTraderPro, 1d);
                AxisLabelColor = LightningChart.amxhy(254, 231, FeatureNumberTraderPro, 1d);
                ChartTitleColor = LightningChart.amxhy(255, 165, 0, 1d);
                // Some colours mix a base grey with a pure hue through amxid, using the last
                // argument as the weight.
                LegendTextColor = LightningChart.amxid(LightningChart.amxhy(255, 255, 255, 1d), ChartTools.ColorHSVA(0d, 1d, 1d, 1d), 0.3);
                AnnotationBorderColor = LightningChart.amxid(LightningChart.amxhy(0, 0, 0, 1d), ChartTools.ColorHSVA(0d, 1d, 1d, 1d), 0.5);
                ScrollBarBackgroundFillColor = LightningChart.amxid(LightningChart.amxhy(0, 0, 0, 1d), ChartTools.ColorHSVA(45d, 1d, 1d, 1d), 0.5);
                ScrollBarFrontFillColor = LightningChart.amxid(LightningChart.amxhy(0, 0, 0, 1d), ChartTools.ColorHSVA(330d, 1d, 1d, 1d), 0.5);
                AnnotationTextColor = LightningChart.amxhy(255, 255, 255, 1d);
                darkLightBlendColor = LightningChart.amxhy(255, 255, 255, 1d);
                // Assigning through the property sets CustomPaletteStepsChanged to true. The flag
                // is cleared straight after, so a new theme does not report its default steps as
                // changed.
                customPaletteSteps = new Color[]
                {
                    ChartTools.ColorHSVA(-10d, 1d, 1d, 1d),
                    ChartTools.ColorHSVA(45d, 0d, 1d, 1d),
                    ChartTools.ColorHSVA(-45d, 1d, 1d, 1d)
                };
                CustomPaletteStepsChanged = false;
                DataCursorResultTableTextColor = ChartTools.ConvertFromString(global::tastd.anfys(13378));
            }

            public double MasterHueDeg { get; set; }

            public int SliceHueStep { get; set; }

            public double ColorStrength { get; set; }

            public double ColorSaturation { get; set; }

            public bool MultiColorAxis { get; set; }

            public bool MultiColorSeries { get; set; }

            public Color SectorSingleColor { get; set; }

            public int AlphaLevel { get; set; }

            /// <summary>
            /// Computed on each read from the hue, saturation and strength, always fully opaque.
            /// With the defaults it is the colour at hue 30° with full saturation and value.
            /// </summary>
            public Color masterColor
            {
                get { return ChartTools.ColorHSVA(MasterHueDeg, ColorSaturation, ColorStrength, 1d); }
            }

            public Color darkLightBlendColor { get; set; }

            public Color[] customPaletteSteps
            {
                get { return _customPaletteSteps; }
                // Replacing the array marks the steps as changed. Changing elements inside the
                // existing array does not set the flag.
                set
                {
                    _customPaletteSteps = value;
                    CustomPaletteStepsChanged = true;
                }
            }

            internal bool CustomPaletteStepsChanged
            {
                get { return _customPaletteStepsChanged; }
                set { _customPaletteStepsChanged = value; }
            }

            public BitmapFillLayout DynamicBackgroundLayout { get; set; }

            public BitmapFrame CustomDynamicBackgroundImage { get; set; }

            public DynamicBackgroundImage DynamicBackgroundImage { get; set; }

            public RectFillStyle DynamicBackgroundFillStyle { get; set; }

            public Color GridColor { get; set; }

            public bool ForceLabelsWhite { get; set; }

            public Color ZoomRectcolor { get; set; }

            public Color ColorToGradient { get; set; }

            public double GradientStrength { get; set; }

            public Color BorderColor { get; set; }

            public Color BackgroundColor { get; set; }

            public Color BackgroundGradientColor { get; set; }

            public Color GraphBackgroundColor { get; set; }

            public Color GraphBackgroundGradientColor { get; set; }

            public Color LegendFillColor { get; set; }

            public Color LegendFillGradientColor { get; set; }

            public Color AxisTitleColor { get; set; }

            public Color AxisLabelColor { get; set; }

            public Color AxisColor { get; set; }

            public Color ChartTitleColor { get; set; }

            public Color LegendTextColor { get; set; }

            public Color AnnotationTextColor { get; set; }

            public Color AnnotationBorderColor { get; set; }

            public Color ScrollBarFrontFillColor { get; set; }

            public Color ScrollBarBackgroundFillColor { get; set; }

            public Color MarkerSingleColor { get; set; }

            public LightningChart.Wall3DColors View3DWallsColoring { get; set; }

            public ValueRangePalette CustomPalette { get; set; }

            public Color DataCursorResultTableTextColor { get; set; }

            /// <summary>
            /// Disposes the palette and drops the palette and background image references. A second
            /// call finds them null and does nothing further.
            /// </summary>
            public void Dispose()
            {
                if (CustomPalette != null)
                {
                    CustomPalette.Dispose();
                }
                CustomPalette = null;
                CustomDynamicBackgroundImage = null;
            }
        }

        /// <summary>
        /// Material and grid-strip colours for the walls of a 3D view. The constructor gives them
        /// fixed defaults: dark translucent grey strips, black ambient and emissive, light grey
        /// diffuse and specular, and specular power 5.
        /// </summary>
        public class Wall3DColors
        {
            public Color GridStrip1 { get; set; }

            public Color GridStrip2 { get; set; }

            public Color Ambient { get; set; }

            public Color Specular { get; set; }

            public Color Diffuse { get; set; }

            public Color Emissive { get; set; }

            public double SpecularPower { get; set; }

            public Wall3DColors()
            {
                GridStrip1 = Color.FromArgb(226, 80, 80, 80);
                GridStrip2 = Color.FromArgb(226, 30, 30, 30);
                Ambient = Color.FromArgb(255, 0, 0, 0);
                Emissive = Color.FromArgb(255, 0, 0, 0);
                Specular = Color.FromArgb(255, 169, 169, 169);
                Diffuse = Color.FromArgb(255, 220, 220, 220);
                SpecularPower = 5d;
            }
        }

        /// <summary>
        /// Groups the parameters of one render: optimisation mode, pixel size, margin, update type,
        /// three flags, a file name and antialias options.
        /// </summary>
        private class RenderRequest
        {
            public ElvaRo.WPF.ChartingMVVM.Maps.Map.RenderingOptimization Optimization;
            public int Width;
            public int Height;
            public Thickness Margin;
            public ChartUpdateTypes UpdateType;
            public bool Flag1;
            public bool Flag2;
            public bool Flag3;
            public string FileName;
            public BitmapAntialiasOptions AntialiasOptions;
        }
    }
}
