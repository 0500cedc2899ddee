/*
 * Holds the chart-wide rendering options as WPF dependency properties and mirrors each one into an
 * internal field that the chart and rendering engine read. Each property's change callback
 * compares the new value with its mirror field and returns early on a match. Otherwise it calls a
 * private setter. If a chart, ViewXY and device exist, the setter applies the value at once by
 * recreating device resources, freeing draw data or redrawing. If not, it only stores the value
 * and clears m_bRenderOptionsAlreadySetToDevice. SetSubNodeOwners later uses that flag to push
 * pending values to the device, or to request device recreation when device type, anti-aliasing,
 * font quality or resize behaviour differ from what the device reports. FrameRateLimit and
 * UpdateType together produce FrameInterval.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using ElvaRo.WPF.BindableCharting.TypeConverters;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.WPF.BindableCharting.Titles;
using ElvaRo.RenderingDefinitions;
using ElvaRo.Common.InternalEnums;

namespace ElvaRo.WPF.BindableCharting.Views
{
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("View rendering options.")]
    public class RenderOptionsCommon : ChartNode
    {
        #region DEFAULT VALUE CONSTANTS
        internal const FontsRenderingQuality m_DefaultFontsRenderQuality = FontsRenderingQuality.Mid;

        /// <summary>
        /// Starting value of m_bD2DEnabled. The internal constructor replaces it when
        /// RenderingSettings are supplied.
        /// </summary>
        internal const bool m_DefaultD2DEnabled = true;
        #endregion

        #region DEPENDENCY PROPERTY REGISTRATIONS

        /// <summary>
        /// Default 4 matches the m_uiAntiAliasLevel initializer, so the property and its mirror
        /// field agree before any change. The callback routes changes through SetAntiAliasLevel,
        /// which raises values below 1 to 1 and recreates device objects.
        /// </summary>
        public static readonly DependencyProperty AntiAliasLevelProperty =
            DependencyProperty.Register("AntiAliasLevel",
            typeof(int),
            typeof(RenderOptionsCommon),
            new PropertyMetadata(4
                , new PropertyChangedCallback(AntiAliasLevelChanged)));

        /// <summary>
        /// Default ALAA matches the m_LineAAType2D initializer. The value reaches the engine only
        /// for a DirectX 11 device while the active view is a View2D.
        /// </summary>
        public static readonly DependencyProperty LineAAType2DProperty =
            DependencyProperty.Register("LineAAType2D",
            typeof(LineAntiAliasingType),
            typeof(RenderOptionsCommon),
            new PropertyMetadata(LineAntiAliasingType.ALAA
                , new PropertyChangedCallback(LineAAType2DChanged)));

        /// <summary>
        /// Reaches the DirectX 11 engine only while the active view is not a View2D. It drives the
        /// same engine QLAA flag as LineAAType2D.
        /// </summary>
        public static readonly DependencyProperty LineAAType3DProperty =
            DependencyProperty.Register("LineAAType3D",
            typeof(LineAntiAliasingType),
            typeof(RenderOptionsCommon),
            new PropertyMetadata(LineAntiAliasingType.QLAA
                , new PropertyChangedCallback(LineAAType3DChanged)));

        /// <summary>
        /// Default (0.5, 0.5) matches m_LineOffset. The value is converted with ToRD and assigned
        /// to RenderingEngine11.LineOffset only when the engine is a RenderingEngine11.
        /// </summary>
        public static readonly DependencyProperty LineOffsetProperty =
            DependencyProperty.Register("LineOffset",
            typeof(PointDouble),
            typeof(RenderOptionsCommon),
            new PropertyMetadata(new PointDouble(0.5, 0.5),
                new PropertyChangedCallback(LineOffsetChanged)));

        /// <summary>
        /// Mirrored in m_bVSync, which the internal constructor may seed from RenderingSettings.
        /// Changing it frees series draw data before the device's VSync is set.
        /// </summary>
        public static readonly DependencyProperty WaitForVSyncProperty =
            DependencyProperty.Register("WaitForVSync"
            , typeof(bool)
            , typeof(RenderOptionsCommon)
            , new PropertyMetadata(false
                , new PropertyChangedCallback(WaitForVSyncChanged)));

        /// <summary>
        /// Mirrored in m_fontsQuality. A change invalidates every measured title rectangle, because
        /// text sizes depend on quality.
        /// </summary>
        public static readonly DependencyProperty FontsQualityProperty =
            DependencyProperty.Register("FontsQuality"
            , typeof(FontsRenderingQuality)
            , typeof(RenderOptionsCommon)
            , new PropertyMetadata(FontsRenderingQuality.Mid
                , new PropertyChangedCallback(FontsQualityChanged)));

        /// <summary>
        /// Its callback only copies the value into m_bThreadSafeUpdates. No device or redraw work
        /// happens here.
        /// </summary>
        public static readonly DependencyProperty InvokeRenderingInUIThreadProperty =
            DependencyProperty.Register("InvokeRenderingInUIThread"
            , typeof(bool)
            , typeof(RenderOptionsCommon)
            , new PropertyMetadata(false
                , new PropertyChangedCallback(InvokeRenderingInUIThreadChanged)));


        /// <summary>
        /// Copied straight into m_bUpdateOnResize by its callback, with no redraw.
        /// </summary>
        public static readonly DependencyProperty UpdateOnResizeProperty =
            DependencyProperty.Register("UpdateOnResize"
            , typeof(bool)
            , typeof(RenderOptionsCommon)
            , new PropertyMetadata(true
                , new PropertyChangedCallback(UpdateOnResizeChanged)));

        /// <summary>
        /// Time in milliseconds, default 1000, copied into m_iUpdateOnResizeTimeInterval without
        /// any redraw.
        /// </summary>
        public static readonly DependencyProperty UpdateOnResizeTimeIntervalProperty =
            DependencyProperty.Register("UpdateOnResizeTimeInterval"
            , typeof(int)
            , typeof(RenderOptionsCommon)
            , new PropertyMetadata(1000
                , new PropertyChangedCallback(UpdateOnResizeTimeIntervalChanged)));

        /// <summary>
        /// A change stores the id and invalidates the chart. Setting the same value again does
        /// nothing.
        /// </summary>
        public static readonly DependencyProperty RemoteDesktopVendorIdProperty =
            DependencyProperty.Register("RemoteDesktopVendorId"
            , typeof(int)
            , typeof(RenderOptionsCommon)
            , new PropertyMetadata(0
                , new PropertyChangedCallback(RemoteDesktopVendorIdChanged)));

        /// <summary>
        /// The registered default is null, but the constructor always creates a RenderOptionsViewXY
        /// and stores it with SetCurrentValue, so the effective value starts non-null. Assigning
        /// null makes SetViewXYRenderOptions build a fresh instance.
        /// </summary>
        public static readonly DependencyProperty ViewXYProperty =
            DependencyProperty.Register("ViewXY"
            , typeof(ElvaRo.WPF.BindableCharting.Views.ViewXY.RenderOptionsViewXY)
            , typeof(RenderOptionsCommon)
            , new PropertyMetadata(null
                , new PropertyChangedCallback(ViewXYChanged)));

        /// <summary>
        /// Mirrored in m_deviceType. A change marks the chart's device creation as pending and
        /// forces a full repaint. SetSubNodeOwners compares it against the chart's current device
        /// type.
        /// </summary>
        public static readonly DependencyProperty DeviceTypeProperty =
            DependencyProperty.Register("DeviceType"
            , typeof(RendererDeviceType)
            , typeof(RenderOptionsCommon)
            , new PropertyMetadata(RendererDeviceType.Auto, new PropertyChangedCallback(DeviceTypeChanged)));

        /// <summary>
        /// Mirrored in m_bForceDeviceCreateOnResize. A change schedules device recreation through
        /// SetForceDeviceCreateOnResize.
        /// </summary>
        public static readonly DependencyProperty ForceDeviceCreateOnResizeProperty =
            DependencyProperty.Register("ForceDeviceCreateOnResize"
            , typeof(bool)
            , typeof(RenderOptionsCommon)
            , new PropertyMetadata(false
                , new PropertyChangedCallback(ForceDeviceCreateOnResizeChanged)));

        /// <summary>
        /// Mirrored in m_gpuPreference. A change forces device recreation the same way as
        /// DeviceType.
        /// </summary>
        public static readonly DependencyProperty GPUPreferenceProperty =
            DependencyProperty.Register("GPUPreference"
            , typeof(GPUPreference)
            , typeof(RenderOptionsCommon)
            , new PropertyMetadata(GPUPreference.PreferHighPerformanceGraphics
                , new PropertyChangedCallback(GPUPreferenceChanged)));

        /// <summary>
        /// The coerce callback forces the value to true whenever m_bInService is set, so a process
        /// in session 0 always runs headless whatever value is assigned.
        /// </summary>
        public static readonly DependencyProperty HeadlessModeProperty =
            DependencyProperty.Register("HeadlessMode"
            , typeof(bool)
            , typeof(RenderOptionsCommon)
            , new PropertyMetadata(false
                , new PropertyChangedCallback(HeadlessModeChanged)
                , new CoerceValueCallback(HeadlessModeCoerce)));

        /// <summary>
        /// Default Sync. Stored in m_eChartUpdateStyle, and only LimitedFrameRate makes
        /// FrameRateLimit produce a non-zero FrameInterval.
        /// </summary>
        public static readonly DependencyProperty UpdateTypeProperty =
            DependencyProperty.Register("UpdateType"
            , typeof(ChartUpdateTypes)
            , typeof(RenderOptionsCommon)
            , new PropertyMetadata(m_eChartUpdateStyleDefault
                , new PropertyChangedCallback(UpdateTypeChanged)));

        /// <summary>
        /// Default 60 frames per second. The callback forwards the value to FrameRateLimitUI, which
        /// rejects NaN and recomputes FrameInterval.
        /// </summary>
        public static readonly DependencyProperty FrameRateLimitProperty =
            DependencyProperty.Register("FrameRateLimit"
            , typeof(double)
            , typeof(RenderOptionsCommon)
            , new PropertyMetadata(m_dFrameRateLimitUIDefault
                , new PropertyChangedCallback(FrameRateLimithanged)));

        #endregion
        
        #region INTERNAL FIELDS
        internal uint m_uiAntiAliasLevel = 4; // public properties should not use m_uiAntiAliasLevel. They should use AntiAliasLevel dependency property
        internal LineAntiAliasingType m_LineAAType2D = LineAntiAliasingType.ALAA; // public properties should not use m_LineAAType2D. They should use LineAAType2D dependency property
        internal LineAntiAliasingType m_LineAAType3D;
        internal FontsRenderingQuality m_fontsQuality = FontsRenderingQuality.Mid;
        internal PointDouble m_LineOffset = new PointDouble(0.5, 0.5);
        internal bool m_bUpdateOnResize = true;
        internal int m_iUpdateOnResizeTimeInterval = 1000;
        /// <summary>
        /// Mirror of InvokeRenderingInUIThread.
        /// </summary>
        internal bool m_bThreadSafeUpdates;
        internal int m_iRemoteDesktopVendorId;
        internal Views.ViewXY.RenderOptionsViewXY m_renderOptionsViewXY; // must use ViewXY dependency property when changing this.
        internal RendererDeviceType m_deviceType; // must use DeviceType dependency property when changing this.
        internal bool m_bD2DEnabled = m_DefaultD2DEnabled;
        internal bool m_bForceDeviceCreateOnResize;
        internal GPUPreference m_gpuPreference = GPUPreference.PreferHighPerformanceGraphics;
        bool m_bHeadlessMode; // must use HeadlessMode dependency property when changing this.
        /// <summary>
        /// True when the process runs in session 0, as detected by DetermineEnvironment. It feeds
        /// HeadlessModeCoerce and the HeadlessMode getter.
        /// </summary>
        bool m_bInService;
        /// <summary>
        /// Milliseconds between frames, computed by CalculateFrameLimitInterval. 0 means frames are
        /// not rate-limited.
        /// </summary>
        [NonSerialized] int m_iFrameInterval = 0;
        /// <summary>
        /// Mirror of UpdateType. The UpdateType getter returns this field rather than the
        /// dependency property.
        /// </summary>
        ChartUpdateTypes m_eChartUpdateStyle;
        [NonSerialized] const double m_dFrameRateLimitUIDefault = 60d;
        /// <summary>
        /// Backing value for FrameRateLimitUI in frames per second. The FrameRateLimit getter reads
        /// it.
        /// </summary>
        double m_dFrameRateLimitUI = m_dFrameRateLimitUIDefault;

        [NonSerialized] internal const ChartUpdateTypes m_eChartUpdateStyleDefault = ChartUpdateTypes.Sync;
        #endregion

        #region INTERNAL PROPERTIES
        /// <summary>
        /// False means at least one option was stored while no device was available.
        /// SetSubNodeOwners then pushes the pending values, or requests recreation, and sets the
        /// flag back to true.
        /// </summary>
        internal bool m_bRenderOptionsAlreadySetToDevice = false;
        /// <summary>
        /// Current VSync setting that the device should use. SetSubNodeOwners compares it with the
        /// device's VSync() and pushes it when they differ.
        /// </summary>
        internal bool m_bVSync;

        /// <summary>
        /// Read-only view of m_iFrameInterval. It is non-zero only under LimitedFrameRate with a
        /// positive frame rate.
        /// </summary>
        internal int FrameInterval
        {
            get { return m_iFrameInterval; }
        }
        #endregion

        #region INTERNAL SETTERS
        /// <summary>
        /// Some optimizations might change internal setting. This function is for changing m_uiAntiAliasLevel so DependencyProperty value
        /// is not changed.
        /// 
        /// Normally changes to AntiAliasLevel dependency property should happen only from the UI / It translates into re-creation of device resources (which is expensive and undesirable unless initiated by the user).
        /// </summary>
        /// <param name="value"></param>
        internal void SetActualAntiAliasLevel(uint value)
        {
            // The field is written before SetCurrentValue, so AntiAliasLevelChanged finds equal
            // values and returns without calling SetAntiAliasLevel. This keeps the update from
            // recreating device resources.
            m_uiAntiAliasLevel = value;
            SetCurrentValue(AntiAliasLevelProperty, (int)m_uiAntiAliasLevel);
        }

        /// <summary>
        /// Applies a user-driven anti-alias change. Without a chart, ViewXY and device, it only
        /// stores the value and marks it pending. With a live device and a changed value, it frees
        /// draw data, recreates DirectX objects, lets the device adjust the factor, writes the
        /// adjusted value back to the property and invalidates the visual.
        /// </summary>
        private void SetAntiAliasLevel(uint value)
        {
            uint uiOldAntiAliasLevel = m_uiAntiAliasLevel;
            // Values 0 and 1 both mean no anti-aliasing, so 0 is stored as 1. For example, if the
            // old level is 1 and 0 is requested, the stored level stays 1 and no recreation
            // happens.
            if (value < 1) value = 1;

            if (m_chart == null || m_chart.m_viewXY == null || m_chart.m_rd == null)
            {
                m_uiAntiAliasLevel = value;
                m_bRenderOptionsAlreadySetToDevice = false;
                return;
            }

            m_uiAntiAliasLevel = value;
            // The comparison uses the clamped value, so a request that clamps to the current level
            // skips the costly recreation.
            if (uiOldAntiAliasLevel != m_uiAntiAliasLevel && m_chart.IsValidRef() && m_chart.m_rd != null)
            {
                // anti-alias value has changed. Need re-create all direct x objects and free draw data.
                m_chart.FreeAllDrawData(false);
                // Draw data is freed before the DirectX objects are recreated, so nothing stays
                // tied to resources built for the old sample count.
                m_chart.FreeDeviceRecreateDirectXObjects(FreeDrawDataReason.EngineChanged);

                // Passed by ref so the device can write back the factor it actually accepted. The
                // next call copies that value into the dependency property.
                m_chart.m_rd.SetAntiAliasFactor(ref m_uiAntiAliasLevel);

                // If the value was coerced, set rounded value here. (This will not trigger recursion)
                SetCurrentValue(AntiAliasLevelProperty, (int)(m_uiAntiAliasLevel));

                // Requests a WPF redraw so the new anti-aliasing becomes visible.
                m_chart.InvalidateVisual();
            }
        }

        /// <summary>
        /// Force lets SetSubNodeOwners push the stored value even when it has not changed. The
        /// non-short-circuit | keeps that check a plain Boolean OR.
        /// </summary>
        private void SetLineAAType2D(LineAntiAliasingType value, bool Force = false)
        {
            if ((m_LineAAType2D != value) | Force)
            {
                m_LineAAType2D = value;
                if (m_chart == null || m_chart.m_rd == null)
                {
                    m_bRenderOptionsAlreadySetToDevice = false;
                    return;
                }
                // Only a DirectX 11 engine has the QLAA flag, and the 2D setting is applied only
                // while a View2D is active. Otherwise the value just waits in m_LineAAType2D until
                // the next forced apply.
                if (m_chart.m_activeView is View2D && m_chart.m_rd != null && m_chart.m_rd.GetDirectX() == 11)
                {
                    ((RenderingEngine11.RenderingEngine11)m_chart.m_rd).QLAA = m_LineAAType2D == LineAntiAliasingType.QLAA;
                    m_chart.DoDrawChart();
                }
            }
        }
        /// <summary>
        /// Mirrors SetLineAAType2D for non-2D views. Both setters write the same engine QLAA flag,
        /// and the active view decides which setting wins.
        /// </summary>
        private void SetLineAAType3D(LineAntiAliasingType value, bool Force = false)
        {
            if ((m_LineAAType3D != value) | Force)
            {
                m_LineAAType3D = value;
                if (m_chart == null || m_chart.m_rd == null)
                {
                    m_bRenderOptionsAlreadySetToDevice = false;
                    return;
                }
                if (!(m_chart.m_activeView is View2D) && m_chart.m_rd != null && m_chart.m_rd.GetDirectX() == 11)
                {
                    ((RenderingEngine11.RenderingEngine11)m_chart.m_rd).QLAA = m_LineAAType3D == LineAntiAliasingType.QLAA;
                    m_chart.DoDrawChart();
                }
            }
        }
        /// <summary>
        /// != binds tighter than |, so this reads as (offset changed) or Force. Unlike the line-AA
        /// setters, it checks the engine's type rather than GetDirectX().
        /// </summary>
        private void SetLineOffset(PointDouble value, bool Force = false)
        {
            if (m_LineOffset != value | Force)
            {
                m_LineOffset = value;

                if (m_chart == null || m_chart.m_rd == null)
                {
                    m_bRenderOptionsAlreadySetToDevice = false;
                    return;
                }

                if (m_chart.m_rd is RenderingEngine11.RenderingEngine11)
                {
                    ((RenderingEngine11.RenderingEngine11)m_chart.m_rd).LineOffset = m_LineOffset.ToRD();
                    m_chart.DoDrawChart();
                }
            }
        }
        /// <summary>
        /// The value is stored even when the chart or device is missing, so it is kept as pending.
        /// The device is touched only when the value actually changed.
        /// </summary>
        private void SetWaitForVSync(bool value)
        {
            bool bOldVSync = m_bVSync;
            m_bVSync = value;

            if (m_chart == null || m_chart.m_viewXY == null || m_chart.m_rd == null)
            {
                m_bRenderOptionsAlreadySetToDevice = false;
                return;
            }

            if (bOldVSync != m_bVSync)
            {
                // Series draw data is freed before VSync is switched and the chart redrawn, so
                // series are rebuilt on the next draw.
                m_chart.FreeAllSeriesDrawData();

                m_chart.m_rd.SetVSync(m_bVSync);

                m_chart.DoDrawChart();
            }
        }
        /// <summary>
        /// Stores the new quality. With a live device and a changed value, it runs the chart's
        /// high-quality font conflict check, passes the quality to the renderer, clears every
        /// measured title rectangle and fully repaints.
        /// </summary>
        private void SetFontsQuality(FontsRenderingQuality value)
        {
            FontsRenderingQuality oldQuality = m_fontsQuality;
            m_fontsQuality = value;

            if (m_chart == null || m_chart.m_viewXY == null || m_chart.m_rd == null)
            {
                m_bRenderOptionsAlreadySetToDevice = false;
                return;
            }

            if (oldQuality != m_fontsQuality)
            {
                m_chart.HighqualityFontConflictCheck();
                // maybe enabling highquality fonts not possible.
                m_chart.m_rd.SetFontsQuality((RenderingDefinitions.FontsRenderingQuality)m_fontsQuality);

                // Now previously measured text rectangles are not valid, and
                // need to be re-measured.
                List<object> visited = new List<object>(100000);
                InvalidateAllMeasuredTextRectangles(m_chart, visited);
                visited.Clear();

                m_chart.FullRepaint();
            }
        }
        /// <summary>
        /// A non-null value is adopted and given this object as owner. Null is replaced by a new
        /// instance through CreateRenderOptionsViewXY, so the property never stays null.
        /// </summary>
        private void SetViewXYRenderOptions(ElvaRo.WPF.BindableCharting.Views.ViewXY.RenderOptionsViewXY value)
        {
            m_renderOptionsViewXY = value;
            if (m_renderOptionsViewXY != null) m_renderOptionsViewXY.SetSubNodeOwners(this);
            else CreateRenderOptionsViewXY();
        }
        /// <summary>
        /// Recreation is requested when the new value differs from the old one or from the device's
        /// current ForceRecreateDeviceOnResize() setting. Setting the pending flag and redrawing
        /// lets the chart rebuild the device. The method then marks the options as applied.
        /// </summary>
        private void SetForceDeviceCreateOnResize(bool value)
        {
            bool oldValue = m_bForceDeviceCreateOnResize;
            m_bForceDeviceCreateOnResize = value;

            if (m_chart == null || m_chart.m_viewXY == null || m_chart.m_rd == null)
            {
                m_bRenderOptionsAlreadySetToDevice = false;
                return;
            }

            bool reinit = false;
            if (m_bForceDeviceCreateOnResize != m_chart.m_rd.ForceRecreateDeviceOnResize() || oldValue != m_bForceDeviceCreateOnResize)
            {
                m_chart.m_bDeviceCreatePending = true;
                reinit = true;
            }

            if (reinit)
            {
                m_chart.DoDrawChart();
            }

            m_bRenderOptionsAlreadySetToDevice = true;
        }
        #endregion

        #region PUBLIC PROPERTIES
        /// <summary>
        /// Read-only. Its value comes from m_DefaultD2DEnabled or from RenderingSettings passed to
        /// the internal constructor.
        /// </summary>
        [Description("Determines if the D2D system is used or not. Text rendering does not work on DX11 without D2D. This is intended only as Debug measure at this time, and the property will be removed later.")]
        public bool D2DEnabled
        {
            get { return m_bD2DEnabled; }
        }
        #endregion

        #region CONSTRUCTORS
        /// <summary>
        /// Creates options with no owning chart. Values are stored locally and applied later
        /// through SetSubNodeOwners.
        /// </summary>
        public RenderOptionsCommon() : this(null) { }
        public RenderOptionsCommon(IChartNode chart) : this(chart, null) { }
        #endregion

        #region INTERNAL CONSTRUCTORS

        /// <summary>
        /// DetermineEnvironment runs first, so m_bInService is known before HeadlessMode is set and
        /// HeadlessModeCoerce can read it. Settings are copied into the fields before
        /// SetCurrentValue, so the anti-alias and VSync callbacks see equal values and skip device
        /// work.
        /// </summary>
        internal RenderOptionsCommon(IChartNode chart, RenderingSettings renderingSettings)
            : base(chart)
        {
            DetermineEnvironment();

            CreateRenderOptionsViewXY();

            if (renderingSettings != null)
            {
                m_uiAntiAliasLevel = renderingSettings.AntiAliasLevel;
                m_bVSync = renderingSettings.WaitforVSync;
                m_bD2DEnabled = renderingSettings.D2DEnabled;
                m_deviceType = renderingSettings.DeviceType;
                m_bHeadlessMode = renderingSettings.HeadlessMode;

                SetCurrentValue(AntiAliasLevelProperty, (int)m_uiAntiAliasLevel);
                SetCurrentValue(WaitForVSyncProperty, m_bVSync);
                // HeadlessModeChanged does not compare against the field. This call still notifies
                // the chart, if any, and runs CheckEngineRecreate.
                SetCurrentValue(HeadlessModeProperty, m_bHeadlessMode);
            }
        }
        #endregion

        #region INTERNAL METHODS
        /// <summary>
        /// Session 0 is the non-interactive session that Windows services run in. The Process is
        /// disposed straight after its session id is read.
        /// </summary>
        void DetermineEnvironment()
        {
            using (Process p = Process.GetCurrentProcess())
            {
                m_bInService = p.SessionId == 0;
            }
        }

        /// <summary>
        /// Recursively walks the public instance properties of item by reflection and clears the
        /// measured text rectangle of every TitleBase it reaches. Strings and nulls are skipped,
        /// and getters that throw are ignored. The walk descends only into IChartNode values and
        /// IChartNode items of arrays or properties declared as List&lt;T&gt;.
        /// </summary>
        void InvalidateAllMeasuredTextRectangles(object item, List<object> visited)
        {
            if (item == null || item is String)
                return;

            PropertyInfo[] properties = item.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public);
            foreach (PropertyInfo info in properties)
            {
                if (!info.CanRead)
                {
                    continue;
                }
                Object value;
                try
                {
                    value = info.GetValue(item, null);
                }
                catch
                {
                    continue;
                }
                if (value == null)
                {
                    continue;
                }
                try
                {
                    // Set the visible rect to empty.
                    if (value is TitleBase)
                    {
                        ((TitleBase)value).m_rectTextMeasured = RectangleRD.Empty;
                    }

                    // Contains does a linear Equals search, so the cost grows with the number of
                    // nodes visited.
                    if (visited.Contains(value))
                    {
                        // Prevent forever loops
                        continue;
                    }
                    visited.Add(value);

                    if (value.GetType().IsArray)
                    {
                        // Check array items.
                        foreach (Object o in (Array)value)
                        {
                            if (o is IChartNode)
                            {
                                InvalidateAllMeasuredTextRectangles(o, visited);
                            }
                        }
                        continue;
                    }
                    // The test uses the property's declared type, so only properties declared
                    // exactly as List<T> are scanned item by item. Other collections are followed
                    // only if the collection itself is an IChartNode.
                    if (info.PropertyType.IsGenericType && info.PropertyType.GetGenericTypeDefinition() == typeof(List<>))
                    {
                        // Check list items.
                        foreach (Object o in (IEnumerable)value)
                        {
                            if (o is IChartNode)
                            {
                                InvalidateAllMeasuredTextRectangles(o, visited);
                            }
                        }
                        continue;
                    }
                    IChartNode node = value as IChartNode;
                    if (node != null)
                    {
                        InvalidateAllMeasuredTextRectangles(value, visited);
                        continue;
                    }
                }
                catch { }
            }
        }
        /// <summary>
        /// The field is set before SetCurrentValue, so ViewXYChanged finds the same instance and
        /// returns without recursing into SetViewXYRenderOptions.
        /// </summary>
        void CreateRenderOptionsViewXY()
        {
            m_renderOptionsViewXY = new ElvaRo.WPF.BindableCharting.Views.ViewXY.RenderOptionsViewXY(this);

            SetCurrentValue(ViewXYProperty, m_renderOptionsViewXY);
        }
        /// <summary>
        /// The child options are disposed only on the disposing path, but the reference is cleared
        /// on both paths before the base class disposes.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && m_renderOptionsViewXY != null)
            {
                m_renderOptionsViewXY.Dispose();
            }

            m_renderOptionsViewXY = null;

            base.Dispose(disposing);
        }
        /// <summary>
        /// Only in headless mode, with an owning chart and a device type other than None, does this
        /// ask the chart to initialize its rendering device. It returns the result of that call,
        /// and the &amp;&amp; chain skips the call otherwise.
        /// </summary>
        bool CheckEngineRecreate()
        {
            return m_bHeadlessMode && m_chart != null && m_deviceType != RendererDeviceType.None && m_chart.InitializeRenderingDevice(false);
        }
        #endregion
        #region INTERNAL INTERFACE
        /// <summary>
        /// Returns true when ownership or device state changed. After the base assigns the owner,
        /// it refreshes the service detection, propagates ownership to the ViewXY options and, if
        /// options are pending, applies them to the chart's device.
        /// </summary>
        [Description("Set subnode owners.")]
        internal override bool SetSubNodeOwners(IChartNodeInt ownerNode)
        {
            bool ret = base.SetSubNodeOwners(ownerNode);
            if (ret)
                DetermineEnvironment();

            if (m_renderOptionsViewXY  != null)
                ret |= m_renderOptionsViewXY.SetSubNodeOwners(this);

            // Runs only while values are pending, so repeated ownership calls do not touch the
            // device again.
            if (!m_bRenderOptionsAlreadySetToDevice)
            {
                if (m_chart != null && m_chart.m_rd != null)
                {
                    bool bNeedsDeviceRecreation = false;
                    bool bRetForceDeviceCreateOnResize = m_chart.m_rd.ForceRecreateDeviceOnResize();

                    // The first mismatch found (device type, anti-alias factor, font quality, then
                    // force-recreate-on-resize) triggers recreation. All four lead to the same
                    // result, so the order only decides which comparisons are skipped.
                    if (!m_deviceType.IsIncluded(m_chart.m_deviceTypeCurrent))
                    {
                        bNeedsDeviceRecreation = true;
                    }
                    else if (m_chart.m_rd.AntiAliasFactor() != m_uiAntiAliasLevel)
                    {
                        bNeedsDeviceRecreation = true;
                    }
                    else if (m_chart.m_rd.FontsQuality() != (RenderingDefinitions.FontsRenderingQuality)m_fontsQuality)
                    {
                        bNeedsDeviceRecreation = true;
                    }
                    else if (m_bForceDeviceCreateOnResize != bRetForceDeviceCreateOnResize)
                    {
                        bNeedsDeviceRecreation = true;
                    }

                    // When recreation is requested, the VSync, line-AA and line-offset pushes
                    // below are skipped and only the pending creation flag is set.
                    if (bNeedsDeviceRecreation)
                    {
                        m_chart.m_bDeviceCreatePending = true;
                        ret = true;
                    }
                    else
                    {
                        if (m_chart.m_rd.VSync() != m_bVSync)
                        {
                            m_chart.m_rd.SetVSync(m_bVSync);
                            if (!bNeedsDeviceRecreation)
                            {
                                ret = true;
                            }
                        }
                        // Force is true, so the stored line settings are written to the engine
                        // even when the local fields did not change.
                        SetLineAAType2D(m_LineAAType2D, true);
                        SetLineAAType3D(m_LineAAType3D, true);
                        SetLineOffset(m_LineOffset, true);
                    }
                    m_bRenderOptionsAlreadySetToDevice = true;
                }
                else if (m_chart != null)
                {
                    CheckEngineRecreate();
                }
            }
            return ret;
        }
        /// <summary>
        /// Frame rate limit in frames per second. The setter rejects NaN, ignores an unchanged
        /// value and recomputes FrameInterval.
        /// </summary>
        double FrameRateLimitUI
        {
            get { return m_dFrameRateLimitUI; }
            set
            {
                // Only NaN is unequal to itself, so this line rejects NaN and nothing else.
                if (value != value)
                {
                    throw new ArgumentException("Value must be valid number.");
                }
                if (m_dFrameRateLimitUI == value)
                {
                    return;
                }
                m_dFrameRateLimitUI = value;
                CalculateFrameLimitInterval();
            }
        }
        /// <summary>
        /// Only LimitedFrameRate with a positive rate gives a non-zero interval. Any other update
        /// type, or a rate of 0 or less, sets the interval to 0.
        /// </summary>
        void CalculateFrameLimitInterval()
        {
            if ((m_dFrameRateLimitUI > 0) && (m_eChartUpdateStyle == ChartUpdateTypes.LimitedFrameRate))
            {
                // Integer milliseconds per frame. For example, 60 gives 1000/60 = 16.67, truncated
                // to 16, and 30 gives 33.
                m_iFrameInterval = (int)(1000 / m_dFrameRateLimitUI);
                // Rates above 1000 truncate to 0 (for example, 2000 gives 0.5, which becomes 0),
                // so the interval is raised to 1 to keep the limiting mode distinct from the
                // unlimited value 0.
                if (m_iFrameInterval == 0)
                {
                    m_iFrameInterval = 1;
                }
            }
            else
            {
                m_iFrameInterval = 0;
            }
        }
        #endregion

        public override string ToString()
        {
            return "";
        }

        #region CHANGE HANDLERS
        /// <summary>
        /// The early return also absorbs the callback that SetCurrentValue raises from
        /// SetActualAntiAliasLevel and SetAntiAliasLevel, since those update the field first.
        /// </summary>
        static internal void AntiAliasLevelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RenderOptionsCommon item = (RenderOptionsCommon)d;
            // The int property value is converted to the uint field type before the comparison.
            uint newValue = (uint)((int)e.NewValue);

            if (item.m_uiAntiAliasLevel == newValue)
            {
                return;
            }
            item.SetAntiAliasLevel(newValue);
        }
        static internal void LineAAType2DChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RenderOptionsCommon item = (RenderOptionsCommon)d;
            LineAntiAliasingType newValue = (LineAntiAliasingType)e.NewValue;

            if (item.m_LineAAType2D == newValue)
            {
                return;
            }
            item.SetLineAAType2D(newValue);
        }
        static internal void LineAAType3DChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RenderOptionsCommon item = (RenderOptionsCommon)d;
            LineAntiAliasingType newValue = (LineAntiAliasingType)e.NewValue;

            if (item.m_LineAAType3D == newValue)
            {
                return;
            }
            item.SetLineAAType3D(newValue);
        }
        static internal void LineOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RenderOptionsCommon item = (RenderOptionsCommon)d;
            PointDouble newValue = (PointDouble)e.NewValue;

            if (item.m_LineOffset == newValue)
            {
                return;
            }
            item.SetLineOffset(newValue);
        }
        static internal void WaitForVSyncChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RenderOptionsCommon item = (RenderOptionsCommon)d;
            bool newValue = (bool)e.NewValue;

            if (item.m_bVSync == newValue)
            {
                return;
            }
            item.SetWaitForVSync(newValue);
        }
        static internal void FontsQualityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RenderOptionsCommon item = (RenderOptionsCommon)d;
            FontsRenderingQuality newValue = (FontsRenderingQuality)e.NewValue;

            if (item.m_fontsQuality == newValue)
            {
                return;
            }
            item.SetFontsQuality(newValue);
        }
        static internal void InvokeRenderingInUIThreadChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RenderOptionsCommon item = (RenderOptionsCommon)d;
            item.m_bThreadSafeUpdates = (bool)(e.NewValue);
        }
        static internal void UpdateOnResizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RenderOptionsCommon item = (RenderOptionsCommon)d;
            item.m_bUpdateOnResize = (bool)(e.NewValue);
        }
        static internal void UpdateOnResizeTimeIntervalChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RenderOptionsCommon item = (RenderOptionsCommon)d;
            item.m_iUpdateOnResizeTimeInterval = (int)(e.NewValue);
        }
        static internal void RemoteDesktopVendorIdChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RenderOptionsCommon item = (RenderOptionsCommon)d;
            int newValue = (int)((int)e.NewValue);

            if (item.m_iRemoteDesktopVendorId == newValue)
            {
                return;
            }
            item.m_iRemoteDesktopVendorId = newValue;
            item.InvalidateChart();
        }
        /// <summary>
        /// Changes the ViewXY options and invalidates the chart. If the new value is null,
        /// SetViewXYRenderOptions installs a fresh instance, which re-enters this callback and
        /// returns early there.
        /// </summary>
        static internal void ViewXYChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RenderOptionsCommon item = (RenderOptionsCommon)d;
            ElvaRo.WPF.BindableCharting.Views.ViewXY.RenderOptionsViewXY newValue = (ElvaRo.WPF.BindableCharting.Views.ViewXY.RenderOptionsViewXY)(e.NewValue);

            if (item.m_renderOptionsViewXY == newValue)
            {
                return;
            }
            item.SetViewXYRenderOptions(newValue);
            item.InvalidateChart();
        }
        /// <summary>
        /// With a chart, this marks device creation as pending and forces a full repaint. Without
        /// one, it leaves the value pending for SetSubNodeOwners.
        /// </summary>
        static internal void DeviceTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RenderOptionsCommon item = d as RenderOptionsCommon;
            RendererDeviceType newValue = (RendererDeviceType)e.NewValue;

            if (item.m_deviceType == newValue)
            {
                return;
            }
            item.m_deviceType = newValue;
            if (item.m_chart != null)
            {
                item.m_chart.m_bDeviceCreatePending = true;
                item.m_chart.FullRepaint();
            }
            else
            {
                item.m_bRenderOptionsAlreadySetToDevice = false;
            }
        }
        static internal void ForceDeviceCreateOnResizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RenderOptionsCommon item = (RenderOptionsCommon)d;
            bool newValue = (bool)(e.NewValue);

            if (item.m_bForceDeviceCreateOnResize == newValue)
            {
                return;
            }
            item.SetForceDeviceCreateOnResize(newValue);
        }
        /// <summary>
        /// Same recreation pattern as DeviceTypeChanged, applied to the GPU preference.
        /// </summary>
        static internal void GPUPreferenceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RenderOptionsCommon item = (RenderOptionsCommon)d;
            GPUPreference newValue = (GPUPreference)(e.NewValue);

            if (item.m_gpuPreference == newValue)
            {
                return;
            }
            item.m_gpuPreference = newValue;
            if (item.m_chart != null)
            {
                item.m_chart.m_bDeviceCreatePending = true;
                item.m_chart.FullRepaint();
            }
            else
            {
                item.m_bRenderOptionsAlreadySetToDevice = false;
            }
        }
        /// <summary>
        /// Returns true whenever the process runs in session 0. Otherwise the requested value
        /// passes through unchanged.
        /// </summary>
        static private object HeadlessModeCoerce(DependencyObject d, object baseValue)
        {
            RenderOptionsCommon item = (RenderOptionsCommon)d;
            return item.m_bInService ? item.m_bInService : baseValue;
        }
        /// <summary>
        /// The chart is informed before m_bHeadlessMode is updated. CheckEngineRecreate then runs
        /// with the new field value and may initialize a device for headless use.
        /// </summary>
        static private void HeadlessModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RenderOptionsCommon item = (RenderOptionsCommon)d;
            bool newValue = (bool)(e.NewValue);

            if (item.m_chart != null)
            {
                item.m_chart.HeadlessModeChanged(newValue);
            }
            item.m_bHeadlessMode = newValue;
            item.CheckEngineRecreate();
        }
        /// <summary>
        /// Forwards the new rate to FrameRateLimitUI, whose setter throws on NaN and recomputes
        /// FrameInterval.
        /// </summary>
        static private void FrameRateLimithanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue)
            {
                return;
            }
            RenderOptionsCommon item = (RenderOptionsCommon)d;
            double dFrameRate = (double)(e.NewValue);
            item.FrameRateLimitUI = dFrameRate;
        }
        /// <summary>
        /// Stores the new update type and recomputes FrameInterval, since the interval depends on
        /// both the update type and the frame rate.
        /// </summary>
        static private void UpdateTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue)
            {
                return;
            }
            RenderOptionsCommon item = (RenderOptionsCommon)d;
            ChartUpdateTypes eChartUpdateStyle = (ChartUpdateTypes)e.NewValue;
            item.m_eChartUpdateStyle = eChartUpdateStyle;
            item.CalculateFrameLimitInterval();
        }
        #endregion

        #region PROPERTIES DERIVED FROM DEPENDENCY PROPERTIES

        /// <summary>
        /// Reads the dependency property, which SetAntiAliasLevel updates with the device-adjusted
        /// factor after a change.
        /// </summary>
        [Description("Anti-aliasing factor. 0 and 1 = No anti-aliasing. This is a dependency property.")]
        public int AntiAliasLevel
        {
            get { return (int)(GetValue(AntiAliasLevelProperty)); }
            set { SetValue(AntiAliasLevelProperty, value); }
        }
        [Description("Anti-aliasing type.")]
        public LineAntiAliasingType LineAAType2D
        {
            get { return (LineAntiAliasingType)(GetValue(LineAAType2DProperty)); }
            set { SetValue(LineAAType2DProperty, value); }
        }
        [Description("Anti-aliasing type.")]
        public LineAntiAliasingType LineAAType3D
        {
            get { return (LineAntiAliasingType)(GetValue(LineAAType3DProperty)); }
            set { SetValue(LineAAType3DProperty, value); }
        }
        [Description("Line offset")]
        public PointDouble LineOffset
        {
            get { return (PointDouble)(GetValue(LineOffsetProperty)); }
            set { SetValue(LineOffsetProperty, value); }
        }
        [Description("Gets or sets if wait for next refresh, V-Sync. This is a dependency property.")]
        public bool WaitForVSync
        {
            get { return (bool)GetValue(WaitForVSyncProperty); }
            set { SetValue(WaitForVSyncProperty, value); }
        }
        [Description("Fonts rendering quality. This is a dependency property.")]
        public FontsRenderingQuality FontsQuality
        {
            get { return (FontsRenderingQuality)GetValue(FontsQualityProperty); }
            set { SetValue(FontsQualityProperty, value); }
        }
        [System.ComponentModel.Category("Chart")]
        [Description("Gets or sets if use thread safe updates to force the control draw itself though Invoke. This is a dependency property.")]
        public bool InvokeRenderingInUIThread
        {
            get { return (bool)GetValue(InvokeRenderingInUIThreadProperty); }
            set { SetValue(InvokeRenderingInUIThreadProperty, value); }
        }
        [Description("Gets or sets if update chart always when resizing control. This is a dependency property.")]
        public bool UpdateOnResize
        {
            get { return (bool)GetValue(UpdateOnResizeProperty); }
            set { SetValue(UpdateOnResizeProperty, value); }
        }
        [Description("Gets or sets chart update interval (ms) after resizing ends, if UpdateAlwaysOnResize is false. This is a dependency property.")]
        public int UpdateOnResizeTimeInterval
        {
            get { return (int)GetValue(UpdateOnResizeTimeIntervalProperty); }
            set { SetValue(UpdateOnResizeTimeIntervalProperty, value); }
        }
        [Description("Gets or sets RemoteDeskTop graphics card id. This is a dependency property..")]
        public int RemoteDesktopVendorId
        {
            get { return (int)GetValue(RemoteDesktopVendorIdProperty); }
            set { SetValue(RemoteDesktopVendorIdProperty, value); }
        }
        [Description("Gets or sets rendering options for ViewXY. This is a dependency property.")]
        public ElvaRo.WPF.BindableCharting.Views.ViewXY.RenderOptionsViewXY ViewXY
        {
            get { return (ElvaRo.WPF.BindableCharting.Views.ViewXY.RenderOptionsViewXY)(GetValue(ViewXYProperty)); }
            set { SetValue(ViewXYProperty, value); }
        }
        [Description("Gets or sets rendering device type. This is a dependency property.")]
        public RendererDeviceType DeviceType
        {
            get { return (RendererDeviceType)(GetValue(DeviceTypeProperty)); }
            set { SetValue(DeviceTypeProperty, value); }
        }
        [Description("Gets or sets if force device create on control resize. Some virtual machine environment require this to be set to true. This is a dependency property.")]
        public bool ForceDeviceCreateOnResize
        {
            get { return (bool)(GetValue(ForceDeviceCreateOnResizeProperty)); ; }
            set { SetValue(ForceDeviceCreateOnResizeProperty, value); }
        }
        [Description("Gets or sets GPU preference setting. This is a dependency property.")]
        public GPUPreference GPUPreference
        {
            get { return (GPUPreference)(GetValue(GPUPreferenceProperty)); ; }
            set { SetValue(GPUPreferenceProperty, value); }
        }
        [Description("Defines if the LanneRen expects to have a graphical interface or not. ")]
        public bool HeadlessMode
        {
            // Returns true in session 0 even if the stored value is false, matching the coercion
            // applied when the property is set.
            get { return m_bHeadlessMode || m_bInService;  }
            set
            {
                SetValue(HeadlessModeProperty, value);
                // Raised after SetValue, so the owner is notified once the coerced value and its
                // change callback have been applied.
                ChildPropertyChanged(this, this);
            }
        }
        [Description("Defines how / when chart is updated and new frames are rendered.")]
        public ChartUpdateTypes UpdateType
        {
            // Returns the mirror field, which UpdateTypeChanged updates on every change.
            get { return m_eChartUpdateStyle; }
            set { SetValue(UpdateTypeProperty, value); }
        }
        [Description("Maximum frames to present in second.")]
        public double FrameRateLimit
        {
            get
            {
                // Returns the validated backing value rather than the dependency property.
                return FrameRateLimitUI;
            }
            set
            {
                SetValue(FrameRateLimitProperty, value);
            }
        }
        #endregion

        /// <summary>
        /// Freezable cloning needs a fresh instance. It is built without a chart, so its options
        /// are pending until an owner is set.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new RenderOptionsCommon();
        }
    }
}
