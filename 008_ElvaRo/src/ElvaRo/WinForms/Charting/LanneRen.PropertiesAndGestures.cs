/*
 * Exposes the chart control's top-level settings, turns touch and gesture input into zoom and pan
 * on the active view, and captures the rendered frame as a bitmap. Most property setters store the
 * value or pass it to a Set helper, reattach child nodes to this chart through
 * ChangeParentChartNode, and then request a redraw with RefreshCallback or report a change through
 * ExecPropertyChanged. Gesture handling keeps state between calls. The begin case records whether
 * multi-touch zoom and pan were enabled on the active view and marks the last location with the
 * value -1000, -1000. Later zoom and pan cases compare against the stored arguments and location
 * to get per-step changes.
 */
namespace ElvaRo.WinForms.Charting
{
    using System;
    using System.IO;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.Windows.Forms;
    using ElvaRo.RenderingEngine;
    using ElvaRo.RenderingDefinitions;
    using ElvaRo.WinForms.Charting.Views;
    using ElvaRo.WinForms.Charting.Views.View3D;
    using ElvaRo.WinForms.Charting.Titles;
    using ElvaRo.WinForms.Charting.Axes;
    using ElvaRo.WinForms.Charting.Views.ViewXY;
    using ElvaRo.WinForms.Charting.Views.ViewPolar;
    using ElvaRo.WinForms.Charting.Views.ViewSmith;
    using ElvaRo.WinForms.Charting.Views.ViewPie3D;
    using ElvaRo.WinForms.Charting.SeriesXY;

    public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Color theme.
        /// </summary>
        [Category("Chart"), Description("Color theme.")]
        public ColorTheme ColorTheme
        {
            get
            {
                return m_colorTheme;
            }
            set
            {
                // The field is stored first and the theme is then applied through ApplyColorTheme.
                // The change is reported with the flag value 1024, while the other setters in this
                // file that report changes pass 0.
                m_colorTheme = value;
                ApplyColorTheme(value);
                ExecPropertyChanged(this, this, 1024u, "");
            }
        }

        /// <summary>
        /// Horizontal scroll bars.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
        Category("Chart"), Description("Horizontal scroll bars.")]
        public HorizontalScrollBarList HorizontalScrollBars
        {
            get
            {
                return m_listHorizontalScrollBars;
            }
            set
            {
                // Each non-null item in the assigned list is re-parented to this chart, and null
                // entries are skipped. A null list is replaced by a new empty one, so after any
                // assignment the getter does not return null.
                m_listHorizontalScrollBars = value;

                if (m_listHorizontalScrollBars != null)
                {
                    foreach(HorizontalScrollBar item in m_listHorizontalScrollBars)
                    {
                        if (item != null)
                        {
                            item.ChangeParentChartNode(this);
                        }
                    }
                }
                else
                {
                    m_listHorizontalScrollBars = new HorizontalScrollBarList();
                }

                RefreshCallback(this);
            }
        }

        [Category("Chart"), Description("Custom message options.")]
        public CustomMessageOptions CustomMessageOptions
        {
            // The setter reports the change through ExecPropertyChanged but does not call
            // RefreshCallback.
            get { return lmtgw; }

            set
            {
                lmtgw = value;
                ExecPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Vertical scroll bars.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
        Category("Chart"), Description("Vertical scroll bars.")]
        public VerticalScrollBarList VerticalScrollBars
        {
            get
            {
                return m_listVerticalScrollBars;
            }
            set
            {
                // This follows the same rules as HorizontalScrollBars: non-null items are
                // re-parented, and a null list becomes a new empty list before the refresh.
                m_listVerticalScrollBars = value;

                if (m_listVerticalScrollBars != null)
                {
                    foreach (VerticalScrollBar item in m_listVerticalScrollBars)
                    {
                        if (item != null)
                        {
                            item.ChangeParentChartNode(this);
                        }
                    }
                }
                else
                {
                    m_listVerticalScrollBars = new VerticalScrollBarList();
                }

                RefreshCallback(this);
            }
        }
        
        /// <summary>
        /// Background image. It has no meaning in this control.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("Background image. It has no meaning in this control.")]
        public override Image BackgroundImage
        {
            // Only the getter is overridden, and it passes the base value through. The attributes
            // hide the property from the property grid and from designer serialization.
            get
            {
                return base.BackgroundImage;
            }
        }

        /// <summary>
        /// BackColor image. It has no meaning in this control. Use Background property.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("BackColor image. It has no meaning in this control. Use Background property.")]
        public override Color BackColor
        {
            get
            {
                // Like BackgroundImage, this only passes the base value through and is hidden from
                // the designer.
                return base.BackColor;
            }
        }

        /// <summary>
        /// Manages charts cooperation and memory freeing
        /// </summary>
        [Category("Chart"), Description("Manages charts cooperation and memory freeing")]
        public global::ElvaRo.WinForms.Charting.ChartManager.ChartManager ChartManager
        {
            get 
            {
                return m_chartManager;
            }
            set
            {
                // A non-null value is stored and registered with AddChart. Null first unregisters
                // this chart from the current manager, if there is one, and then clears the field.
                if (value != null)
                {
                    m_chartManager = value;
                    if (m_chartManager != null)
                    {
                        m_chartManager.AddChart(this);
                    }
                }
                else 
                {
                    if (m_chartManager != null)
                    {
                        m_chartManager.RemoveChart(this);
                    }
                    m_chartManager = null;
                }
            }
        }

        /// <summary>
        /// Hide BackgroundImageLayout from VS property editor, because it has no meaning
        /// </summary>
        [Browsable(false)]
        [Description("Hide BackgroundImageLayout from VS property editor, because it has no meaning")]
        public override ImageLayout BackgroundImageLayout
        {
            get
            {
                return base.BackgroundImageLayout;
            }
            set
            {
                // The value passes straight through to the base control; the override exists only
                // so the attribute can hide it from the designer.
                base.BackgroundImageLayout = value;
            }
        }

        /// <summary>
        /// Background fill
        /// </summary>
        [Category("Chart"), Description("Background fill")]
        public global::ElvaRo.WinForms.Charting.Fill Background
        {
            get
            {
                return m_fillBackground;
            }
            set
            {
                // SetBackgroundFill stores the fill, and the getter then returns m_fillBackground.
                SetBackgroundFill(value);
                RefreshCallback(this);
                
            }
        }

        /// <summary>
        /// Title of the chart
        /// </summary>
        [Category("Chart"), Description("Title of the chart")]
        public ChartTitle Title
        {
            get
            {
                return m_title;
            }
            set
            {
                // A non-null title is re-parented to this chart. A null assignment calls
                // CreateTitle, so the property is filled again before ibigv and the refresh run.
                m_title = value;
                if (m_title != null)
                {
                    m_title.ChangeParentChartNode(this);
                }
                else
                {                    
                    CreateTitle();                    
                }
                ibigv();
                RefreshCallback(this);
            }
        }

        /// <summary>
        /// 3D chart view
        /// </summary>
        [Category("Chart"), Description("3D chart view")]
        public View3D View3D
        {
            get
            {
                return m_view3D;
            }
            set
            {
                // Each view setter below passes the value to its own Set helper and then requests
                // a redraw.
                SetView3D(value);
                RefreshCallback(this);
            }
        }

        /// <summary>
        /// XY graph view
        /// </summary>
        [Category("Chart"), Description("XY graph view")]
        public ViewXY ViewXY
        {
            get
            {
                return m_viewXY;
            }
            set
            {
                SetViewXY(value);                
                RefreshCallback(this);
            }
        }

        /// <summary>
        /// Polar chart view
        /// </summary>
        [Category("Chart"), Description("Polar chart view")]
        public ViewPolar ViewPolar
        {
            get
            {
                return m_viewPolar;
            }
            set
            {
                SetViewPolar(value);
                RefreshCallback(this);

            }

        }

        /// <summary>
        /// Smith chart view
        /// </summary>
        [Category("Chart"), Description("Smith chart view")]
        public ViewSmith ViewSmith
        {
            [DebuggerStepThrough]
            get
            {
                return m_viewSmith;
            }
            set
            {
                SetViewSmith(value as ViewSmith);
                RefreshCallback(this);

            }
        }

        /// <summary>
        /// 3D pie chart view
        /// </summary>
        [Category("Chart"), Description("3D pie chart view")]
        public ViewPie3D ViewPie3D
        {
            get
            {
                return m_viewPie3D;
            }
            set
            {
                SetViewPie3D(value);
                RefreshCallback(this);

            }
        }

        /// <summary>
        /// The active view selection
        /// </summary>
        [Category("Chart"), Description("The active view selection")]
        public ActiveView ActiveView
        {
            get
            {
                return m_chartType;
            }
            set
            {
                // The value is held in m_chartType, which HandleGesture reads to decide which view
                // receives zoom and pan.
                SetActiveView(value);
                RefreshCallback(this);

            }
        }

        [Category("Chart"), Description("Effect animation controller")]
        public Timer EffectAnimator
        {
            get { return m_effectControllerTimer; }
            set
            {
                // The timer is stored as given, and only a null assignment calls StartEffectTimer.
                m_effectControllerTimer = value;
                if (m_effectControllerTimer == null)
                {
                    StartEffectTimer();
                }
            }
        }

        /// <summary>
        /// Rendering options.
        /// </summary>
        [Category("Chart"), Description("Rendering options.")]
        public RenderOptionsCommon RenderOptions
        {
            get { return m_renderOptions; }

            set
            {
                // Options and RenderOptions go through their Set helpers and then report a change,
                // without calling RefreshCallback.
                SetRenderOptions(value);
                ExecPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Generic chart options.
        /// </summary>
        [Category("Chart"), Description("Generic chart options.")]
        public ChartOptions Options
        {
            get { return m_chartOptions; }

            set
            {
                SetChartOptions(value);
                ExecPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Stream to write the rendered frame bitmaps to.
        /// </summary>
        [Category("Chart"), Description("Stream to write the rendered frame bitmaps to.")]
        public Stream OutputStream
        {
            get { return m_streamOutput; }

            set
            {
                // The assignment is left entirely to SetOutputStream; this setter reports no
                // change and requests no refresh.
                SetOutputStream(value);
            }
        }
        
        /// <summary>
        /// Confirm that chart can process user input.
        /// </summary>
        internal bool ufqnc
        {
            // This is true only while the control has keyboard focus.
            get { return Focused; }
        }

        internal void ibjcn()
        {
            // Invalidate queues a repaint of the whole control instead of drawing immediately.
            Invalidate();
        }

        #region  Public events

        /// <summary>
        /// Occurs when multi-touch is starting.
        /// </summary>
        [Category("Chart"), Description("Occurs when multi-touch is starting.")]
        public event MultiTouchDownEventHandler MultiTouchDown
        {
            // The three public events keep their handlers in private delegate fields, lmtlx, lmtly
            // and lmtlz, one per event.
            add { lmtlx += value; }
            remove { lmtlx -= value; }
        }

        /// <summary>
        /// Occurs during multi-touch moving.
        /// </summary>
        [Category("Chart"), Description("Occurs during multi-touch moving.")]
        public event MultiTouchMoveEventHandler MultiTouchMove
        {
            add { lmtly += value; }
            remove { lmtly -= value; }
        }

        /// <summary>
        /// Occurs when multi-touch ends.
        /// </summary>
        [Category("Chart"), Description("Occurs when multi-touch ends.")]
        public event MultiTouchUpEventHandler MultiTouchUp
        {
            add { lmtlz += value; }
            remove { lmtlz -= value; }
        }


        #endregion Public events

        /// <summary>
        /// Converts the given touch points to client coordinates and stores them to the touch location array.
        /// </summary>
        /// <param name="touchPoints"></param>
        /// <returns></returns>
        private bool StoreTouchPoints(global::gtayp[] touchPoints)
        {
            // The count is clipped to the capacity of globalTouchIntPoints, so any points beyond
            // it are dropped. Slots past the stored count keep their earlier values.
            Int32 nbre = touchPoints.Length;

            if (globalTouchIntPoints.Length < nbre)
            {
                nbre = globalTouchIntPoints.Length;
            }

            for (int i = 0; i < nbre; ++i)
            {
                // Both raw coordinates are divided by 100 with integer division before the
                // conversion to client coordinates, so 12345 becomes 123.
                Point pt = PointToClient(new Point(touchPoints[i].aocrc / 100, touchPoints[i].aocrd / 100));
                globalTouchIntPoints[i] = new PointFloat(pt.X, pt.Y);
            }

            // An empty input array stores nothing and returns false.
            return 0 < nbre;
        }

        /// <summary>
        /// Determines whether the given key or modifier is pressed.
        /// </summary>
        /// <param name="keyArgs"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        private bool IsKeyPressed(KeyEventArgs keyArgs, ElvaRo.Common.InternalEnums.CommonKey key)
        {
            // Alt, Control and Shift are tested as modifier flags, so they count as pressed
            // whenever they are held, whatever the main key is. For example, with Ctrl+A, Control
            // returns true. Any other key is compared with the event's KeyCode after
            // ChartExtensions converts it.
            switch (key)
            {
                case ElvaRo.Common.InternalEnums.CommonKey.Alt:
                    return keyArgs.Modifiers.HasFlag(Keys.Alt);
                case ElvaRo.Common.InternalEnums.CommonKey.Control:
                    return keyArgs.Modifiers.HasFlag(Keys.Control);
                case ElvaRo.Common.InternalEnums.CommonKey.Shift:
                    return keyArgs.Modifiers.HasFlag(Keys.Shift);
                default:
                    return key == ChartExtensions.KeysToKeyCode(keyArgs.KeyCode);
            }
        }

        /// <summary>
        /// Picks the lower part of the gesture arguments.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        internal static uint ibjcf(ulong value)
        {
            // For example, 0x0000000500000003 gives 3 here, and ibjcg gives 5.
            return (uint)(value & 4294967295);
        }

        /// <summary>
        /// Picks the higher part of the gesture arguments.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        internal static uint ibjcg(ulong value)
        {
            // The value is shifted right by 32 bits so the upper half becomes the result.
            return (uint)(value >> 32 & 4294967295);

        }

        /// <summary>
        /// Picks the higher word from the given int.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        internal static short ibjch(int value)
        {
            // The shift keeps the sign, so the high word comes back as a signed value. For
            // example, 0xFFFE0001 (as int -131071) gives -2.
            return (short)(value >> 16);
        }

        /// <summary>
        /// Converts an angle to gesture argument.
        /// </summary>
        /// <param name="angle"></param>
        /// <returns></returns>
        internal static ushort ibjci(ushort angle)
        {
            // This maps the range -2π to 2π linearly onto 0 to ushort.MaxValue. An angle of 0
            // gives (2π / 4π) × 65535 = 32767.5, which truncates to 32767.
            return (ushort)((angle + Math.PI * 2) / (4 * Math.PI) * ushort.MaxValue);
        }
        
        internal static double ibjcj(ushort value)
        {
            // This is the inverse of ibjci: 0 maps to -2π, 65535 maps to 2π, and 32767 maps to
            // just under 0.
            return (value / (double)ushort.MaxValue) * 4 * Math.PI - 2 * Math.PI;
        }

        /// <summary>
        /// Handles zoom and pan gestures.
        /// </summary>
        /// <param name="gestureInfo"></param>
        private void HandleGesture(global::gtayn gestureInfo)
        {
            // The gesture location is converted from screen to client coordinates before any case
            // uses it.
            Point pt = PointToClient(new System.Drawing.Point(gestureInfo.ietsi.ahcqf, gestureInfo.ietsi.ahcqg));
            
            switch (gestureInfo.ietsg)
            {
                case 1:

                    // GID_BEGIN, start of the sequence
                    if (m_chartType == ActiveView.ViewXY)
                    {
                        // The enabled flags are captured only for the XY, 3D and 3D pie views.
                        // With any other active view they keep the values from an earlier gesture.
                        // Later zoom and pan steps in the same sequence read these captured flags,
                        // not the live options.
                        m_bWasZoomEnabledOnGestureGegin = m_viewXY.m_zoomPanOptions.m_bMultiTouchZoomEnabled;
                        m_bWasPanEnabledOnGestureGegin = m_viewXY.m_zoomPanOptions.m_bMultiTouchPanEnabled;
                    }
                    else if (m_chartType == ActiveView.View3D)
                    {
                        m_bWasZoomEnabledOnGestureGegin = m_view3D.m_zoomPanOptions.m_bMultiTouchZoomEnabled;
                        m_bWasPanEnabledOnGestureGegin = m_view3D.m_zoomPanOptions.m_bMultiTouchPanEnabled;
                    }
                    else if (m_chartType == ActiveView.ViewPie3D)
                    {
                        m_bWasZoomEnabledOnGestureGegin = m_viewPie3D.m_zoomPanOptions.m_bMultiTouchZoomEnabled;
                        m_bWasPanEnabledOnGestureGegin = m_viewPie3D.m_zoomPanOptions.m_bMultiTouchPanEnabled;
                    }
                    // The start location is kept for the zoom midpoint. The last location is set
                    // to -1000, -1000 so the first zoom or pan step can tell that no earlier step
                    // exists.
                    m_pointGestureLastLocation = new Point(pt.X, pt.Y);
                    m_pointGestureStartLocation = new Point(pt.X, pt.Y);
                    m_pointIntGestureStartLocation = new PointInt(pt.X, pt.Y);
                    m_dwLastArguments = ibjcf(gestureInfo.ietsl);
                    m_pointGestureLastLocation.X = -1000;
                    m_pointGestureLastLocation.Y = -1000;
                    // The full low 32 bits of the arguments are kept for zoom ratios, and a 16-bit
                    // truncation is kept separately in m_lastArguments.
                    m_lastArguments = (ushort)gestureInfo.ietsl;
                    break;
                case 2:
                    // GID_END, end of the sequence
                    ResetActiveViewInteraction();
                    break;
                case 3:
                    // GID_ZOOM, zoom in or out
                    if (m_bWasZoomEnabledOnGestureGegin)
                    {
                        Point b = new Point(pt.X, pt.Y);
                        // The zoom centre is the midpoint between the current point and the
                        // gesture start. For example, a start of (100, 100) and a current point of
                        // (200, 300) gives (150, 200).
                        PointInt measuringPoint = new PointInt((b.X + m_pointGestureStartLocation.X) / 2, (b.Y + m_pointGestureStartLocation.Y) / 2);
                        bool bFirstZoom = m_pointGestureLastLocation.X == -1000 && m_pointGestureLastLocation.Y == -1000;
                        if (bFirstZoom)
                        {
                            // On the first zoom step the current point itself is used as the
                            // centre.
                            measuringPoint = new PointInt(b.X, b.Y);
                        }

                        // The first step after begin, or any step after the default case has set
                        // the last arguments to zero, only records state and applies no zoom. This
                        // also avoids dividing by zero.
                        if (m_dwLastArguments == 0 || bFirstZoom)
                        {
                            // First zoom.
                        }
                        else
                        {
                            // The zoom ratio is the current low dword divided by the previous one.
                            // For example, 220 / 200 = 1.1.
                            double zoom = ibjcf(gestureInfo.ietsl) / (double)m_dwLastArguments;
                            if (global::ElvaRo.WinForms.Charting.ActiveView.ViewXY == m_chartType)
                            {
                                // The XY view receives the ratio directly, with the measuring
                                // point as its centre.
                                m_viewXY.Zoom(measuringPoint, zoom, true, true, false, false);
                            }
                            else if (global::ElvaRo.WinForms.Charting.ActiveView.View3D == m_chartType)
                            {
                                // zoom > 1.0 zoom out
                                if (zoom < 0.99)
                                    m_view3D.ZoomCameraDistance(Math.Sqrt(m_view3D.m_zoomPanOptions.m_dZoomFactor), -1);
                                else if (zoom > 1.01)
                                    m_view3D.ZoomCameraDistance(Math.Sqrt(m_view3D.m_zoomPanOptions.m_dZoomFactor), 1);
                            }
                            else if (global::ElvaRo.WinForms.Charting.ActiveView.ViewPie3D == m_chartType)
                            {
                                // zoom > 1.0 zoom out
                                if (zoom < 0.99)
                                    m_viewPie3D.ZoomCameraDistance(Math.Sqrt(m_viewPie3D.m_zoomPanOptions.m_dZoomFactor), -1);
                                else if (zoom > 1.01)
                                    m_viewPie3D.ZoomCameraDistance(Math.Sqrt(m_viewPie3D.m_zoomPanOptions.m_dZoomFactor), 1);
                            }
                            // The raw ratio is stored even when the dead band suppressed the
                            // camera move.
                            m_dLastZoomFactor3DView = zoom;

                            ExecPropertyChanged(this, this, 0, "");
                        }
                    }
                    // The arguments and location are updated even when zoom is disabled, so each
                    // ratio is measured against the step just before it.
                    m_dwLastArguments = ibjcf(gestureInfo.ietsl);
                    m_pointGestureLastLocation = new Point(pt.X, pt.Y);
                    break;
                case 4:
                    // GID_PAN, start , pan action
                    // http://msdn.microsoft.com/en-us/library/windows/desktop/dd353235(v=vs.85).aspx
                    if (m_bWasPanEnabledOnGestureGegin)
                    {
                        bool bFirstZoom = m_pointGestureLastLocation.X == -1000 && m_pointGestureLastLocation.Y == -1000;
                        // The pan delta is the movement since the previous step; the first step
                        // after begin uses a zero size.
                        Size size = bFirstZoom ? new Size(0, 0) : new Size(pt.X - m_pointGestureLastLocation.X, pt.Y - m_pointGestureLastLocation.Y);
                        var panning = ibjcg(gestureInfo.ietsl);
                        // The high dword of the arguments is split into a velocity: its low word
                        // gives the width, and its high word, read signed through ibjch, gives the
                        // height.
                        m_panVelocity = new Size(LoWord((int)panning), ibjch((int)panning));

                        if (global::ElvaRo.WinForms.Charting.ActiveView.ViewXY == m_chartType)
                        {
                            // The horizontal delta is negated and the vertical delta is passed as
                            // is.
                            m_viewXY.Pan(-size.Width, size.Height);
                            ExecPropertyChanged(this, this, 0, "");
                        }
                        else if (m_chartType == global::ElvaRo.WinForms.Charting.ActiveView.View3D || m_chartType == global::ElvaRo.WinForms.Charting.ActiveView.ViewPie3D)
                        {
                            // In the 3D views, the first step starts a pan interaction at the
                            // touch point through lmtbs, and later steps move it.
                            if (bFirstZoom)
                            {
                                // First pan.
                                lmtbs.StartPanZoom(pt.X, pt.Y, UserInteractiveDeviceButtonAction3D.Pan);
                            }
                            else
                            {
                                lmtbs.HandlePanZoomMove(pt.X, pt.Y);
                            }
                            ExecPropertyChanged(this, this, 0, "");
                        }
                    }
                    m_pointGestureLastLocation = new Point(pt.X, pt.Y);
                    break;
                // Cases 6 and 7 only record the current location.
                case 6: this.m_pointGestureLastLocation = new Point(pt.X, pt.Y); break;
                case 7: this.m_pointGestureLastLocation = new Point(pt.X, pt.Y); break;
                default:
                    // A gesture was not recognized
                    m_dwLastArguments = 0;
                    m_pointGestureLastLocation = new Point(pt.X, pt.Y);
                    break;
            }
        }

        private void RequestDeviceRecreation()
        {
            // The state changes only when lmtfr equals phltp; the flag is then set and a repaint
            // is queued. Calls made in any other state do nothing.
            if (lmtfr == LightningChart.dgjsz.phltp)
            {
                lmtfr = LightningChart.dgjsz.phlto;
                lmtfq = true;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Returns current view as bitmap.
        /// </summary>
        /// <returns>Current view as bitmap.</returns>
        public Bitmap CaptureToBitmap(BitmapAntialiasOptions aaOptions = null)
        {
            // Null is returned when drawing is not ready or when no rendering engine is set.
            if (!CheckDrawingReady())
            {
                return null;
            }
            // m_rd is read once, so the null check and the capture use the same engine reference.
            var m_currentRenderingEngine = m_rd;

            if(m_currentRenderingEngine != null)
            {
                if(aaOptions != null)
                {
                    // The options are copied field by field into the engine's own
                    // BitmapAntialiasOptions type. When no options are given, null is passed to
                    // the engine.
                    var localantialias = new ElvaRo.WPF.BindableCharting.BitmapAntialiasOptions();
                    localantialias.ActualPixelWeight = aaOptions.ActualPixelWeight;
                    localantialias.BlurRadius = aaOptions.BlurRadius;
                    localantialias.ResolutionDivider = aaOptions.ResolutionDivider;
                    Bitmap result = ChartExtensions.ToBitmap(m_currentRenderingEngine.CaptureToBitmap(localantialias));
                    return result;
                }
                else
                {
                    Bitmap result = ChartExtensions.ToBitmap(m_currentRenderingEngine.CaptureToBitmap(null));
                    return result;
                }
            }

            return null;
        }

        /// <summary>
        /// Captures the current view to the file given in the first argument.
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="aaOptions"></param>
        /// <param name="imageType"></param>
        /// <returns></returns>
        private bool SaveCaptureToFile(string filePath, BitmapAntialiasOptions aaOptions, TargetImageFormat imageType)
        {
            // This returns false without writing a file when the capture yields null. Exceptions
            // from Save reach the caller.
            Bitmap image = CaptureToBitmap(aaOptions);
            if (image == null)
            {
                return false;
            }
            image.Save(filePath, ChartExtensions.ToImageFormat(imageType));
            // The bitmap is disposed here because it is created only for the save.
            image.Dispose();
            return true;
        }

        private void ibjco()
        {
            CheckNonActivatedHandling();
        }

        private void StartRenderDeviceRecreaterTimer()
        {
            // The timer starts only while the chart is neither disposed nor disposing and a timer
            // exists.
            if (!m_bDisposed && !m_bDisposing && m_timerRenderDeviceRecreater != null)
            {
                m_timerRenderDeviceRecreater.Start();
            }
        }

        /// <summary>
        /// Handles mouse move.
        /// </summary>
        /// <param name="e"></param>
        [DebuggerHidden]
        private void BaseOnMouseMove(MouseEventArgs e)
        {
            // These wrappers call the UserControl implementations directly, which raise the
            // standard mouse events. DebuggerHidden keeps the debugger from stepping into them.
            base.OnMouseMove(e);
        }

        /// <summary>
        /// Handles mouse down.
        /// </summary>
        /// <param name="e"></param>
        [DebuggerHidden]
        private void BaseOnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
        }

        /// <summary>
        /// Handles mouse up. Raises event 'MouseUp'.
        /// </summary>
        /// <param name="e"></param>
        [DebuggerHidden]
        private void BaseOnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
        }

        /// <summary>
        /// Handles mouse click.
        /// </summary>
        /// <param name="e"></param>
        [DebuggerHidden]
        private void BaseOnMouseClick(MouseEventArgs e)
        {

            base.OnMouseClick(e);
        }

        /// <summary>
        /// Handles mouse double click.
        /// </summary>
        /// <param name="e"></param>
        [DebuggerHidden]
        private void BaseOnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
        }
        
        /// <summary>
        /// Return values of band top Y and band height. Map band to 
        /// proper view and axis.
        /// </summary>
        /// <param name="band"></param>
        /// <param name="bandTopY"></param>
        /// <param name="bandHeight"></param>
        private void GetBandVerticalExtent(global::ElvaRo.WinForms.Charting.SeriesXY.Band band, ref float bandTopY, ref float bandHeight)
        {
            // An index of zero is the fallback when the band's assigned Y axis index is negative
            // or past the end of YAxes.
            int yAxisIndex = 0;
           
            if (band.m_iAssignYAxisIndex >= 0 && band.m_iAssignYAxisIndex < this.m_viewXY.YAxes.Count)
            {
                yAxisIndex = band.m_iAssignYAxisIndex;
            }

            global::ElvaRo.WinForms.Charting.Axes.AxisY m_assignYAxis = m_viewXY.YAxes[yAxisIndex];

            int index = -1;
            // Stacked layout uses the axis index as the segment, and Segmented layout uses the
            // axis's SegmentIndex. Any other layout leaves the index at -1, so the bounds check
            // below fails.
            if (m_viewXY.AxisLayout.YAxesLayout == global::ElvaRo.WinForms.Charting.YAxesLayout.Stacked)
            {
                index = yAxisIndex;
            }
            else if (m_viewXY.AxisLayout.YAxesLayout == global::ElvaRo.WinForms.Charting.YAxesLayout.Segmented)
            {
                index = m_assignYAxis.SegmentIndex;
            }

            //get position info about the graph
            GraphSegmentInfo graphInfo = this.m_viewXY.GetGraphSegmentInfo();
            // When the segment data is missing or the index is out of range, bandTopY and
            // bandHeight keep the values the caller passed in.
            if (graphInfo != null && graphInfo.SegmentTops != null
                && index >= 0 && index < graphInfo.SegmentTops.Length
                && graphInfo.SegmentBottoms != null && index < graphInfo.SegmentBottoms.Length)
            {
                float band_top = graphInfo.SegmentTops[index];
                float band_bottom = graphInfo.SegmentBottoms[index];

                bandTopY = band_top;
                // For example, a top of 40 and a bottom of 140 give a band top of 40 and a height
                // of 100. A bottom above the top is clamped to zero height.
                bandHeight = band_bottom - band_top;

                if (bandHeight < 0)
                {
                    bandHeight = 0;
                }
            }
        }

        /// <summary>
        /// This pairs a dgjsx value with a flag: apmgu turns the value into a number, and qbwgj
        /// turns the pair into a RendererDeviceType.
        /// </summary>
        private struct dgjta
        {
            public LightningChart.dgjsx tqafn;
            public bool tqafo;

            public int apmgu
            {
                get
                {
                    // Only xhkuy and xhkux are handled, giving 9 and 11, which match the D9 and
                    // D11 device types qbwgj returns for them. Any other value throws.
                    if (tqafn == LightningChart.dgjsx.xhkuy)
                    {
                        return 9;
                    }
                    if (tqafn == LightningChart.dgjsx.xhkux)
                    {
                        return 11;
                    }
                    throw new NotImplementedException("riuh9bw");
                }
            }

            /// <summary>
            /// Converts settings in this object to RendererDeviceType.
            /// </summary>
            /// <returns>The settings as RendererDeviceType.</returns>
            public RendererDeviceType qbwgj()
            {
                // tqafo chooses the hardware variant when true and the software variant when
                // false. For example, xhkux with tqafo false gives SoftwareOnlyD11.
                switch (tqafn)
                {
                    case LightningChart.dgjsx.xhkuy:
                        if (tqafo)
                        {
                            return RendererDeviceType.HardwareOnlyD9;
                        }
                        return RendererDeviceType.SoftwareOnlyD9;
                    case LightningChart.dgjsx.xhkux:
                        if (tqafo)
                        {
                            return RendererDeviceType.HardwareOnlyD11;
                        }
                        return RendererDeviceType.SoftwareOnlyD11;
                    default:
                        throw new NotImplementedException("riul4by");
                }
            }
        }

        /// <summary>
        /// This holds a map rendering optimization, two integers, padding, update types, three
        /// flags, a string and antialias options. The empty constructor leaves each field at its
        /// default value.
        /// </summary>
        private class dgjtb
        {
            public ElvaRo.WinForms.Charting.Maps.Map.RenderingOptimization ydfvx;
            public Int32 ydfvy;
            public Int32 ydfvz;
            public System.Windows.Forms.Padding ydfwa;
            public ChartUpdateTypes ydfwb;
            public bool ydfwc;
            public bool ydfwd;
            public bool ydfwe;
            public string ydfwf;
            public BitmapAntialiasOptions ydfwg;

            public dgjtb()
            {
            }
        }

        /// <summary>
        /// This holds one flag, six floats and six doubles; the empty constructor leaves each one
        /// at its default value.
        /// </summary>
        internal sealed class dgjtc
        {
            internal bool dpult;
            internal float dpulu;
            internal float dpulv;
            internal float dpulw;
            internal float dpulx;
            internal float dpuly;
            internal float dpulz;
            internal double dpuma;
            internal double dpumb;
            internal double dpumc;
            internal double dpumd;
            internal double dpume;
            internal double dpumf;

            public dgjtc()
            {
            }
        }

        /// <summary>
        /// Event is sent when color theme is changed.
        /// </summary>
        public class ColorThemeChangedEvent : EventArgs
        {
            ColorTheme m_theme;
            /// <summary>
            /// Constructor.
            /// </summary>
            /// <param name="theme"></param>
            public ColorThemeChangedEvent(ColorTheme theme)
            {
                // The constructor sets the theme through the Theme property, which only wraps
                // m_theme.
                this.Theme = theme;
            }

            /// <summary>
            /// Color theme
            /// </summary>
            public ColorTheme Theme
            {
                get { return m_theme; }
                set { m_theme = value; }
            }
        }
    }
}
