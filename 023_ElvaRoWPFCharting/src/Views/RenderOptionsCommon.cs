/*
 * Holds a chart's rendering options and applies each change to the live rendering device when
 * there is one. Most setters store the new value and, if the chart and its device are present,
 * push it to the device and request a re-setup, a repaint or a device redraw; with no device they
 * clear m_bRenderOptionsAlreadySetToDevice instead. ChangeOwner later compares the pending values
 * against the device, then either flags a screen-device redraw or reapplies them, and marks the
 * options as applied. Frame-rate limit and update type together derive the frame interval in
 * milliseconds, and the process session can force headless mode on.
 */
namespace ElvaRo.WPF.Charting.Views
{
    using System;
    using System.Reflection;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Windows;
    using ElvaRo.WPF.Charting;
    using ElvaRo.WPF.Charting.Charts;
    using ElvaRo.WPF.Charting.TypeConverters;
    using ElvaRo.WPF.Charting.Views.ViewXY;
    using TypeInterfaces = ElvaRo.TypeInterfaces;
    using ElvaRo.WPF.Charting.Titles;
    using ElvaRo.RenderingDefinitions;

    [Serializable, TypeConverter(typeof(GeneralTypeConverter)), Description("View rendering options.")]
    public class RenderOptionsCommon : ChartNode
    {
        internal const FontsRenderingQuality m_DefaultFontsRenderQuality = FontsRenderingQuality.Mid;
        internal const bool m_DefaultD2DEnabled = true;
        internal LineAntiAliasingType m_LineAAType3D;
        internal bool m_bThreadSafeUpdates;
        /// <summary>
        /// Default level is 4; ApplyAntiAliasLevel lifts 0 to 1, while SetAntiAliasLevel stores the
        /// value without that clamp.
        /// </summary>
        internal uint m_uiAntiAliasLevel = 4;
        internal LineAntiAliasingType m_LineAAType2D = LineAntiAliasingType.ALAA;
        internal FontsRenderingQuality m_fontsQuality = FontsRenderingQuality.Mid;
        /// <summary>
        /// SetLineOffset converts this to a float point and hands it to the Direct3D 11 renderer as
        /// its line screen offset.
        /// </summary>
        internal PointDouble m_LineOffset = new PointDouble(0.5, 0.5);
        internal bool m_bUpdateOnResize = true;
        /// <summary>
        /// Milliseconds, per the UpdateOnResizeTimeInterval description; it is stored as given and
        /// not validated.
        /// </summary>
        internal int m_iUpdateOnResizeTimeInterval = 1000;
        internal int m_iRemoteDesktopVendorId;
        internal bool m_bD2DEnabled = m_DefaultD2DEnabled;
        internal RenderOptionsViewXY m_renderOptionsViewXY;
        internal RendererDeviceType m_deviceType;
        internal bool m_bForceDeviceCreateOnResize;
        internal GPUPreference m_gpuPreference = GPUPreference.PreferHighPerformanceGraphics;
        private bool m_bHeadlessMode;
        /// <summary>
        /// True when the process runs in session 0; the HeadlessMode getter ORs it in.
        /// </summary>
        private bool m_bInService;
        /// <summary>
        /// Milliseconds between frames, derived by UpdateFramerateTime; 0 when no limit is in
        /// effect.
        /// </summary>
        [NonSerialized]
        private int m_iFrameLimitUI;
        internal int m_iFrameLimit
        {
            get { return m_iFrameLimitUI; }
        }
        private ChartUpdateTypes m_eChartUpdateStyle;
        [NonSerialized]
        private const double m_dDefFrameRateLimitUI = 60;
        [NonSerialized]
        internal const ChartUpdateTypes DefaultUpdateType = ChartUpdateTypes.Sync;
        /// <summary>
        /// Starts at 60 fps, but m_iFrameLimitUI stays 0 until the FrameRateLimit or UpdateType
        /// setter changes a value and runs UpdateFramerateTime.
        /// </summary>
        private double m_dFrameRateLimitUI = m_dDefFrameRateLimitUI;
        /// <summary>
        /// False means the stored options have not yet been pushed to a device. Setters clear it
        /// when no chart or device is present; ChangeOwner and SetForceDeviceCreate set it after
        /// syncing.
        /// </summary>
        internal bool m_bRenderOptionsAlreadySetToDevice;
        internal bool m_bVSync;
        /// <summary>
        /// Stores the level as given, with neither the 0-to-1 clamp nor the device update that the
        /// AntiAliasLevel setter performs.
        /// </summary>
        internal void SetAntiAliasLevel(uint value)
        {
            m_uiAntiAliasLevel = value;
        }
        private void ApplyAntiAliasLevel(uint uiLevel)
        {
            UInt32 prev = this.m_uiAntiAliasLevel;
            // The value is unsigned, so this catches only 0, which is raised to 1.
            if (uiLevel <= 0) { uiLevel = 1; }
            // Without a chart, XY view or device, the level is only kept; ChangeOwner later
            // compares it with the device's level and flags a redraw when they differ.
            if (m_chart == null || m_chart.m_viewXY == null || m_chart.m_rd == null)
            {
                m_uiAntiAliasLevel = uiLevel;
                m_bRenderOptionsAlreadySetToDevice = false;
            }
            else
            {
                this.m_uiAntiAliasLevel = uiLevel;
                // Device work happens only when the level actually changed and the device is
                // alive, so setting the same value again does nothing further.
                if (prev != this.m_uiAntiAliasLevel && DevAlive(m_chart))
                {
                    if (m_chart.m_rd != null)
                    {
                        // Steps in order: run the chart's device-create handler, request a full
                        // repaint, set the multisample level on the depth-stencil description, and
                        // invalidate the WPF visual. The field is passed by reference, so the
                        // device call can write a different level back into it.
                        m_chart.OnRenderingDeviceCreate(false);
                        m_chart.AssignSignaling(SignalingActions.SignalingAction.ForceFullRepaint);
                        m_chart.m_rd.DepthStencilDescSetMSAA(ref this.m_uiAntiAliasLevel);
                        m_chart.InvalidateVisual();
                    }
                }
            }
        }
        private void SetLineAAType2D(LineAntiAliasingType value, bool force = false)
        {
            // Unchanged values are skipped unless force is set; ChangeOwner passes force to
            // reapply the stored type to a device.
            if (this.m_LineAAType2D != value || force)
            {
                this.m_LineAAType2D = value;
                if (m_chart == null || m_chart.m_rd == null)
                {
                    m_bRenderOptionsAlreadySetToDevice = false;
                }
                else
                {
                    // Only a chart owned by a View2D with renderer code 11 receives the 2D type.
                    // The flag is true only for QLAA, so any other type turns it off. With any
                    // other owner or renderer, the value is just stored.
                    if (m_chart.m_baseOwner is View2D && m_chart.m_rd != null && m_chart.m_rd.GetRendererCode() == 11)
                    {
                        ((m_chart.m_rd as LanneRen11.RendererD3D11).QLAA) = this.m_LineAAType2D == LineAntiAliasingType.QLAA ? true : false;
                        m_chart.RequestDeviceReSetup();
                    }
                }
            }
        }
        private void SetLineAAType3D(LineAntiAliasingType value, bool force = false)
        {
            if (this.m_LineAAType3D != value || force)
            {
                this.m_LineAAType3D = value;
                if (m_chart == null || m_chart.m_rd == null)
                {
                    m_bRenderOptionsAlreadySetToDevice = false;
                }
                else
                {
                    // Mirrors SetLineAAType2D, but applies only when the owner is not a View2D, so
                    // for a given owner only one of the two settings reaches the renderer flag.
                    if (!(m_chart.m_baseOwner is View2D) && m_chart.m_rd != null && m_chart.m_rd.GetRendererCode() == 11)
                    {
                        ((m_chart.m_rd as LanneRen11.RendererD3D11).QLAA) = this.m_LineAAType3D == LineAntiAliasingType.QLAA ? true : false;
                        m_chart.RequestDeviceReSetup();
                    }
                }
            }
        }
        private void SetLineOffset(PointDouble value, bool force = false)
        {
            // Only a changed offset, or force from ChangeOwner, goes on to the device.
            if (this.m_LineOffset != value || force)
            {
                this.m_LineOffset = value;
                if (m_chart == null || m_chart.m_rd == null)
                {
                    m_bRenderOptionsAlreadySetToDevice = false;
                }
                else
                {
                    // Applied only when the device is the Direct3D 11 renderer; with any other
                    // device, just the stored value changes.
                    if (m_chart.m_rd is LanneRen11.RendererD3D11)
                    {
                        ((m_chart.m_rd as LanneRen11.RendererD3D11).lineScreenOffsetNDC) = ChartTools.PointDoubleToPointFloat(this.m_LineOffset);
                        m_chart.RequestDeviceReSetup();
                    }
                }
            }
        }
        private void SetVSync(bool value)
        {
            bool prev = this.m_bVSync;
            this.m_bVSync = value;
            // With no chart, view or device, the pending flag is cleared even if the value did not
            // change.
            if (m_chart == null || m_chart.m_viewXY == null || m_chart.m_rd == null)
            {
                m_bRenderOptionsAlreadySetToDevice = false;
            }
            else
            {
                // With a device present, an unchanged value does nothing. A change closes the
                // chart's form, then sets V-Sync on the device and requests a re-setup.
                if (prev != this.m_bVSync)
                {
                    m_chart.CloseForm();
                    m_chart.m_rd.SetVSync(this.m_bVSync);
                    m_chart.RequestDeviceReSetup();
                }
            }
        }
        private void SetFontsQuality(FontsRenderingQuality value)
        {
            FontsRenderingQuality prev = this.m_fontsQuality;
            this.m_fontsQuality = value;
            if (m_chart == null || m_chart.m_viewXY == null || m_chart.m_rd == null)
            {
                m_bRenderOptionsAlreadySetToDevice = false;
            }
            else
            {
                if (prev != this.m_fontsQuality)
                {
                    // The cast to the Direct2D font quality enum depends on both enums sharing
                    // numeric values.
                    m_chart.HighqualityFontConflictCheck();
                    m_chart.m_rd.SetFontRenderingQuality((TypeInterfaces.Direct2DFontRenderingQuality)this.m_fontsQuality);
                    // After the device gets the new quality, FixAll walks every node reachable
                    // through public properties and clears each title's last rectangle before the
                    // full repaint. The list, presized to 100000 entries, records visited objects
                    // so that cycles end.
                    List<object> loopCheck = new List<object>(100000);
                    FixAll(m_chart, loopCheck);
                    loopCheck.Clear();
                    m_chart.FullRepaint();
                }
            }
        }
        private void SetViewXY(RenderOptionsViewXY value)
        {
            m_renderOptionsViewXY = value;
            // A null value is replaced by a fresh default set owned by this node; a non-null one
            // is re-parented here.
            if (m_renderOptionsViewXY != null) { m_renderOptionsViewXY.ChangeOwner(this); }
            else { SetDefaultViewXY(); }
        }
        private void SetForceDeviceCreate(bool value)
        {
            bool prev = m_bForceDeviceCreateOnResize;
            m_bForceDeviceCreateOnResize = value;
            if (m_chart == null || m_chart.m_viewXY == null || m_chart.m_rd == null)
            {
                m_bRenderOptionsAlreadySetToDevice = false;
            }
            else
            {
                bool changedOptions = false;
                // Compares the new value against both the device's current setting and the
                // previous field, so a device that differs from the stored value is also
                // corrected. A difference flags the screen device for redraw and requests a
                // re-setup; the options count as applied either way.
                bool prevDevOnResizeSetting = m_chart.m_rd.GetForceDeviceCreate();
                if (m_bForceDeviceCreateOnResize != prevDevOnResizeSetting || prev != this.m_bForceDeviceCreateOnResize)
                {
                    m_chart.m_bRedrawScreenDevice = true;
                    changedOptions = true;
                }
                if (changedOptions)
                { m_chart.RequestDeviceReSetup(); }
                m_bRenderOptionsAlreadySetToDevice = true;
            }
        }
        /// <summary>
        /// Determines if the D2D system is used or not. Text rendering does not work on DX11 without D2D. This is intended only as Debug measure at this time, and the property will be removed later.
        /// </summary>
        [Description("Determines if the D2D system is used or not. Text rendering does not work on DX11 without D2D. This is intended only as Debug measure at this time, and the property will be removed later.")]
        public bool D2DEnabled { get { return m_bD2DEnabled; } }
        public RenderOptionsCommon() : this(null) { }
        public RenderOptionsCommon(IChartNode chart) : this(chart, null)
        { }
        /// <summary>
        /// Only anti-aliasing level, V-Sync, D2D, device type and headless mode are taken from
        /// external settings; every other option keeps its field default.
        /// </summary>
        internal RenderOptionsCommon(IChartNode owner, RenderingSettings renderOptionsExternal) : base(owner)
        {
            // The session check and the default XY options are set up before any external values
            // are copied in.
            SetServiceStateIndicator();
            SetDefaultViewXY();
            if (renderOptionsExternal != null)
            {
                m_uiAntiAliasLevel = renderOptionsExternal.AntiAliasLevel;
                m_bVSync = renderOptionsExternal.WaitforVSync;
                m_bD2DEnabled = renderOptionsExternal.D2DEnabled;
                m_deviceType = renderOptionsExternal.DeviceType;
                m_bHeadlessMode = renderOptionsExternal.HeadlessMode;
            }
        }
        private void SetServiceStateIndicator()
        {
            // Process is disposable; the using block releases it after its session id is read.
            using (var p = Process.GetCurrentProcess())
            {
                // 0 == System (aka. service).
                m_bInService = p.SessionId == 0;
            }
        }
        /// <summary>
        /// Recursively walks the public, readable instance properties of node. For each non-null
        /// value it clears a TitleBase's last rectangle. If the value was not visited yet, it
        /// records it and descends into IChartNode items of arrays, IChartNode items of properties
        /// declared as List&lt;T&gt;, or the value itself when it is an IChartNode. A getter that
        /// throws skips its property, and any exception while handling a value is swallowed, so one
        /// failing property does not stop the walk.
        /// </summary>
        private void FixAll(object node, List<object> loopCheck)
        {
            if (node == null || node is string) { return; }
            var propList = node.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public);
            foreach (PropertyInfo propInfo in propList)
            {
                if (propInfo.CanRead)
                {
                    object val;
                    try { val = propInfo.GetValue(node, null); }
                    catch { continue; }
                    if (val != null)
                    {
                        try
                        {
                            // The title reset comes before the visited check, so a title reached
                            // through several properties is reset each time but walked only once.
                            if (val is TitleBase) { ((TitleBase)val).m_lastTitleRect = RectangleRD.Empty; }
                            // Contains compares with Equals. Every non-null value is added, not
                            // only chart nodes, including boxed numbers and flags.
                            if (loopCheck.Contains(val)) { continue; }
                            loopCheck.Add(val);
                            if (val.GetType().IsArray)
                            {
                                foreach (var item in val as Array)
                                {
                                    if (item is IChartNode) { FixAll(item, loopCheck); }
                                }
                            }
                            else if (propInfo.PropertyType.IsGenericType && (
                                    propInfo.PropertyType.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>)
                                    ))
                            {
                                // The List<T> test uses the declared property type, so a list
                                // exposed through an interface or base type falls through to the
                                // IChartNode test.
                                foreach (var item in (val as System.Collections.IEnumerable))
                                {
                                    if (item is IChartNode) { FixAll(item, loopCheck); }
                                }
                            }
                            else if (val is IChartNode)
                            {
                                FixAll(val, loopCheck);
                            }
                        }
                        catch { }
                    }
                }
            }
        }
        /// <summary>
        /// Create default ViewXY rendering options.
        /// </summary>
        private void SetDefaultViewXY()
        {
            m_renderOptionsViewXY = new RenderOptionsViewXY(this);
        }
        protected override void Dispose(bool disposing)
        {
            // The owned XY options are disposed only on explicit disposal; the reference is
            // cleared on both paths.
            if (disposing && m_renderOptionsViewXY != null) { m_renderOptionsViewXY.Dispose(); }
            m_renderOptionsViewXY = null;
            base.Dispose(disposing);
        }
        private bool DeviceInitializationTest()
        {
            // Tries device initialization only in headless mode, with a chart and a device type
            // other than None. It reads the field, not the HeadlessMode getter, so running in
            // session 0 alone does not trigger it. ChangeOwner and the HeadlessMode setter discard
            // the result.
            if (m_bHeadlessMode && m_chart != null && m_deviceType != RendererDeviceType.None && m_chart.InitializeRenderingDevice(false))
            { return true; }
            return false;
        }
        /// <summary>
        /// Set subnode owners.
        /// </summary>
        [Description("Set subnode owners.")]
        internal override bool ChangeOwner(IChartNodeInt newOwner)
        {
            var ret = base.ChangeOwner(newOwner);
            // The session is re-read only when the base call returns true.
            if (ret) { SetServiceStateIndicator(); }
            if (m_renderOptionsViewXY != null) { ret |= m_renderOptionsViewXY.ChangeOwner(this); }
            // Must only apply if device exists - otherwise create directly with new parameters
            if (!m_bRenderOptionsAlreadySetToDevice)
            {
                // Pending options are reconciled only when the chart already has a device;
                // otherwise the device is created later with the stored values.
                if (m_chart != null && m_chart.m_rd != null)
                {
                    bool changedOptions = false;
                    bool prevDevOnResizeSetting = m_chart.m_rd.GetForceDeviceCreate();
                    // The checks stop at the first mismatch among device type, anti-alias level,
                    // font quality and force-create-on-resize. Any mismatch flags the screen
                    // device for redraw and makes the method return true.
                    if (!TypeInterfaces.DeviceConversionHelper.IsEqual(m_deviceType, m_chart.m_prevDeviceType)) { changedOptions = true; }
                    else if (m_chart.m_rd.GetAntialiasLevel() != m_uiAntiAliasLevel) { changedOptions = true; }
                    else if (m_chart.m_rd.GetFontQuality() != (TypeInterfaces.Direct2DFontRenderingQuality)m_fontsQuality) { changedOptions = true; }
                    else if (m_bForceDeviceCreateOnResize != prevDevOnResizeSetting) { changedOptions = true; }

                    if (changedOptions) 
                    { 
                        m_chart.m_bRedrawScreenDevice = true; 
                        ret = true; 
                    }
                    else
                    {
                        // When nothing needs a redraw, V-Sync is synced directly, and the line
                        // anti-aliasing types and offset are reapplied with force, which bypasses
                        // the unchanged-value check in their setters.
                        if (m_chart.m_rd.GetVSync() != m_bVSync)
                        {
                            m_chart.m_rd.SetVSync(m_bVSync);
                            if (!changedOptions) { ret = true; }
                        }
                        SetLineAAType2D(m_LineAAType2D, true);
                        SetLineAAType3D(m_LineAAType3D, true);
                        SetLineOffset(m_LineOffset, true);
                    }
                    // Marked as applied on both branches, so later ChangeOwner calls skip this
                    // block until a setter clears the flag again.
                    m_bRenderOptionsAlreadySetToDevice = true;
                }
                else if (m_chart != null)
                { DeviceInitializationTest(); }
            }
            return ret;
        }
        private double m_dFrameRateLimit
        {
            get { return m_dFrameRateLimitUI; }
            set
            {
                // NaN throws. Zero and negative values are accepted and give no frame limit.
                if (double.IsNaN(value)) { throw new ArgumentException("Frame rate can not be NaN"); }
                // An equal value returns early without recomputing the interval.
                if (m_dFrameRateLimitUI == value) { return; }
                m_dFrameRateLimitUI = value;
                UpdateFramerateTime();
            }
        }
        private void UpdateFramerateTime()
        {
            // Example with LimitedFrameRate: 60 fps gives 1000/60 = 16.67, truncated to 16 ms;
            // 2000 fps gives 0.5, truncated to 0 and then raised to 1 ms. Any other update type,
            // or a limit of zero or less, yields 0.
            if (m_dFrameRateLimitUI > 0 && m_eChartUpdateStyle == ChartUpdateTypes.LimitedFrameRate)
            {
                m_iFrameLimitUI = (int)(1000 / m_dFrameRateLimitUI);
                if (m_iFrameLimitUI == 0) { m_iFrameLimitUI = 1; }
            }
            else { m_iFrameLimitUI = 0; }
        }
        /// <summary>
        /// Returns empty string.
        /// </summary>
        /// <returns>Empty string.</returns>
        public override String ToString()
        {
            return "";
        }
        /// <summary>
        /// Anti-aliasing factor. 0 and 1 = No anti-aliasing.
        /// </summary>
        [Description("Anti-aliasing factor. 0 and 1 = No anti-aliasing.")]
        public UInt32 AntiAliasLevel
        {
            get { return m_uiAntiAliasLevel; }
            // Goes through ApplyAntiAliasLevel, so 0 becomes 1 and a change can trigger the device
            // steps there.
            set { ApplyAntiAliasLevel(value); }
        }
        /// <summary>
        /// Anti-aliasing type.
        /// </summary>
        [Description("Anti-aliasing type.")]
        public LineAntiAliasingType LineAAType2D
        {
            get { return m_LineAAType2D; }
            set { SetLineAAType2D(value); }
        }
        /// <summary>
        /// Anti-aliasing type.
        /// </summary>
        [Description("Anti-aliasing type.")]
        public LineAntiAliasingType LineAAType3D
        {
            get { return m_LineAAType3D; }
            set { SetLineAAType3D(value); }
        }
        /// <summary>
        /// Line offset.
        /// </summary>
        [Description("Line offset.")]
        public PointDouble LineOffset
        {
            get { return m_LineOffset; }
            set { SetLineOffset(value); }
        }
        /// <summary>
        /// Fonts rendering quality.
        /// </summary>
        [Description("Fonts rendering quality.")]
        public FontsRenderingQuality FontsQuality
        {
            get { return m_fontsQuality; }
            set { SetFontsQuality(value); }
        }
        /// <summary>
        /// Wait for next refresh, V-Sync.
        /// </summary>
        [Description("Wait for next refresh, V-Sync.")]
        public bool WaitForVSync
        {
            get { return m_bVSync; }
            set { SetVSync(value); }
        }
        /// <summary>
        /// Thread-safe rendering through parent control Invoke call.
        /// </summary>
        [Category("Chart")]
        [Description("Thread-safe rendering through parent control Invoke call.")]
        public bool InvokeRenderingInUIThread
        {
            get { return m_bThreadSafeUpdates; }
            // Plain store: unlike RemoteDesktopVendorId, this raises no Changed notification and
            // makes no device update.
            set { m_bThreadSafeUpdates = value; }
        }
        /// <summary>
        /// Update chart always when resizing control.
        /// </summary>
        [Description("Update chart always when resizing control.")]
        public bool UpdateOnResize
        {
            get { return m_bUpdateOnResize; }
            set { m_bUpdateOnResize = value; }
        }
        /// <summary>
        /// Update chart after this interval (ms) after resizing ends, if UpdateAlwaysOnResize is false.
        /// </summary>
        [Description("Update chart after this interval (ms) after resizing ends, if UpdateAlwaysOnResize is false.")]
        public Int32 UpdateOnResizeTimeInterval
        {
            get { return m_iUpdateOnResizeTimeInterval; }
            set { m_iUpdateOnResizeTimeInterval = value; }
        }
        /// <summary>
        /// RemoteDeskTop graphics card ID.
        /// </summary>
        [Description("RemoteDeskTop graphics card ID.")]
        public int RemoteDesktopVendorId
        {
            get { return m_iRemoteDesktopVendorId; }
            set
            {
                m_iRemoteDesktopVendorId = value;
                // Raises Changed after storing; no device call is made here.
                Changed(this, this, 0, "");
            }
        }
        /// <summary>
        /// Rendering options for ViewXY.
        /// </summary>
        [Description("Rendering options for ViewXY.")]
        public RenderOptionsViewXY ViewXY
        {
            get { return m_renderOptionsViewXY; }
            set
            {
                // A null value installs a new default set before Changed is raised.
                SetViewXY(value);
                Changed(this, this, 0, "");
            }
        }
        /// <summary>
        /// Defines if the LanneRen expects to have a graphical interface or not.
        /// 
        /// </summary>
        [Description("Defines if the LanneRen expects to have a graphical interface or not. ")]
        public bool HeadlessMode
        {
            // Reads true in session 0 even after being set false, because the service flag is ORed
            // in.
            get { return m_bHeadlessMode || m_bInService; }
            set
            {
                // Order: store the field, pass the given value (not the ORed getter) to the chart,
                // try device initialization, then raise Changed.
                m_bHeadlessMode = value;

                if(m_chart != null)
                {
                    m_chart.DetermineAndSetAsHeadlessMode(value);
                }

                DeviceInitializationTest();

                Changed(this, this, 0, "");
            }
        }
        /// <summary>
        /// Requested rendering device type.
        /// </summary>
        [Description("Requested rendering device type.")]
        public RendererDeviceType DeviceType
        {
            get { return m_deviceType; }
            set
            {
                // Only a change matters. With a live device, it flags the screen device for redraw
                // and repaints fully; otherwise the value waits for ChangeOwner, which compares it
                // with the chart's previous device type.
                if (m_deviceType != value)
                {
                    m_deviceType = value;
                    if (DevAlive(m_chart) && m_chart.m_rd != null)
                    {
                        m_chart.m_bRedrawScreenDevice = true;
                        m_chart.FullRepaint();
                    }
                }
            }
        }
        /// <summary>
        /// Force device create on control resize. Some virtual machine environment require this to be set to true.
        /// </summary>
        [Description("Force device create on control resize. Some virtual machine environment require this to be set to true.")]
        public bool ForceDeviceCreateOnResize
        {
            get { return m_bForceDeviceCreateOnResize; }
            set { SetForceDeviceCreate(value); }
        }

        /// <summary>
        /// GPU preference setting.
        /// </summary>
        [Description("GPU preference setting.")]
        public GPUPreference GPUPreference
        {
            get { return m_gpuPreference; }
            set
            {
                // Works like DeviceType, but ChangeOwner does not compare this value, so that
                // method does not flag a change made while no device was alive.
                if (m_gpuPreference != value)
                {
                    m_gpuPreference = value;
                    if (DevAlive(m_chart) && m_chart.m_rd != null)
                    {
                        m_chart.m_bRedrawScreenDevice = true;
                        m_chart.FullRepaint();
                    }
                }
            }
        }
        /// <summary>
        /// Maximum frames to present in second.
        /// </summary>
        [Description("Maximum frames to present in second.")]
        public double FrameRateLimit
        {
            get { return m_dFrameRateLimit; }
            // Passes through the private property, which rejects NaN and recomputes the frame
            // interval.
            set { m_dFrameRateLimit = value; }
        }
        /// <summary>
        /// Defines how / when chart is updated and new frames are rendered.
        /// </summary>
        [Description("Defines how / when chart is updated and new frames are rendered.")]
        public ChartUpdateTypes UpdateType
        {
            get { return m_eChartUpdateStyle; }
            set
            {
                // An unchanged type returns early; a change recomputes the interval, since only
                // LimitedFrameRate gives a nonzero one.
                if (m_eChartUpdateStyle == value) { return; }
                m_eChartUpdateStyle = value;
                UpdateFramerateTime();
            }
        }
    }
}
