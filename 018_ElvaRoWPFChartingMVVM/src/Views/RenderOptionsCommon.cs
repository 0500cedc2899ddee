#pragma warning disable CS1591
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.ChartingMVVM.Views;

[Serializable]
[TypeConverter(typeof(WPF.ChartingMVVM.TypeConverters.GeneralTypeConverter))]
[Description("View rendering options.")]
public class RenderOptionsCommon : ChartNode
{
    #region Default property values

    /// <summary>The default value for <see cref="FontsQuality"/>.</summary>
    internal const FontsRenderingQuality m_DefaultFontsRenderQuality = FontsRenderingQuality.Mid;

    /// <summary>The default value for <see cref="D2DEnabled"/>.</summary>
    internal const bool m_DefaultD2DEnabled = true;

    internal LineAntiAliasingType m_LineAAType3D;

    #endregion


    #region Dependency properties

    #region AntiAliasLevel

    /// <summary>Identifies the <see cref="AntiAliasLevel"/> dependency property.</summary>
    /// <remarks>Property value class is <see cref="int"/>.</remarks>
    public static readonly DependencyProperty AntiAliasLevelProperty = DependencyProperty.Register(nameof(AntiAliasLevel),
        typeof(int), typeof(RenderOptionsCommon), new PropertyMetadata(4, AntiAliasLevelChanged));

    /// <summary>
    /// Anti-aliasing factor.
    /// 0 and 1 = No anti-aliasing.
    /// This is a dependency property.
    /// </summary>
    [Description("Anti-aliasing factor. 0 and 1 = No anti-aliasing. This is a dependency property.")]
    [DefaultValue(4)]
    public int AntiAliasLevel
    {
        get => (int)GetValue(AntiAliasLevelProperty);
        set => SetValue(AntiAliasLevelProperty, value);
    }

    /// <summary>Determines if the D2D system is used or not. Text rendering does not work on DX11 without D2D. This is intended only as Debug measure at this time, and the property will be removed later.</summary>
    [Description("Determines if the D2D system is used or not. Text rendering does not work on DX11 without D2D. This is intended only as Debug measure at this time, and the property will be removed later.")]
    [DefaultValue(false)]
    public bool D2DEnabled => m_bD2DEnabled;
    #endregion

    #region LineAAType2D

    /// <summary>Identifies the <see cref="LineAAType2D"/> dependency property.</summary>
    public static readonly DependencyProperty LineAAType2DProperty = DependencyProperty.Register(nameof(LineAAType2D),
        typeof(LineAntiAliasingType), typeof(RenderOptionsCommon),
        new PropertyMetadata(LineAntiAliasingType.ALAA, LineAAType2DChanged));

    /// <summary>
    /// Anti-aliasing type.
    /// </summary>
    [Description("Anti-aliasing type.")]
    [DefaultValue(LineAntiAliasingType.ALAA)]
    public LineAntiAliasingType LineAAType2D
    {
        get => (LineAntiAliasingType)GetValue(LineAAType2DProperty);
        set => SetValue(LineAAType2DProperty, value);
    }
    #endregion

    #region LineAAType3D

    /// <summary>Identifies the <see cref="LineAAType3D"/> dependency property.</summary>
    public static readonly DependencyProperty LineAAType3DProperty = DependencyProperty.Register(nameof(LineAAType3D),
        typeof(LineAntiAliasingType), typeof(RenderOptionsCommon),
        new PropertyMetadata(LineAntiAliasingType.QLAA, LineAAType3DChanged));

    /// <summary>
    /// Anti-aliasing type.
    /// </summary>
    [Description("Anti-aliasing type.")]
    [DefaultValue(LineAntiAliasingType.QLAA)]
    public LineAntiAliasingType LineAAType3D
    {
        get => (LineAntiAliasingType)GetValue(LineAAType3DProperty);
        set => SetValue(LineAAType3DProperty, value);
    }
    #endregion

    #region LineOffset

    /// <summary>Identifies the <see cref="LineOffset"/> dependency property.</summary>
    public static readonly DependencyProperty LineOffsetProperty = DependencyProperty.Register(nameof(LineOffset),
        typeof(PointDouble), typeof(RenderOptionsCommon), new PropertyMetadata(new PointDouble(0.5,0.5),
        LineOffsetChanged));

    /// <summary>Gets or sets line offset .
    /// </summary>
    [Description("Line offset")]
    public PointDouble LineOffset
    {
        get => (PointDouble)GetValue(LineOffsetProperty);
        set => SetValue(LineOffsetProperty, value);
    }
    #endregion

    #region WaitForVSync

    /// <summary>Identifies the <see cref="WaitForVSync"/> dependency property.</summary>
    /// <remarks>Property value class is <see cref="bool"/>.</remarks>
    public static readonly DependencyProperty WaitForVSyncProperty = DependencyProperty.Register(nameof(WaitForVSync),
        typeof(bool), typeof(RenderOptionsCommon), new PropertyMetadata(false, WaitForVSyncChanged));

    /// <summary>
    /// Gets or sets if wait for next refresh, V-Sync.
    /// This is a dependency property.
    /// </summary>
    [Description("Gets or sets if wait for next refresh, V-Sync. This is a dependency property.")]
    [DefaultValue(false)]
    public bool WaitForVSync
    {
        get => (bool)GetValue(WaitForVSyncProperty);
        set => SetValue(WaitForVSyncProperty, value);
    }
    #endregion

    #region FontsQuality

    /// <summary>Identifies the <see cref="FontsQuality"/> dependency property.</summary>
    /// <remarks>Property value class is <see cref="FontsRenderingQuality"/>.</remarks>
    public static readonly DependencyProperty FontsQualityProperty = DependencyProperty.Register(nameof(FontsQuality),
        typeof(FontsRenderingQuality), typeof(RenderOptionsCommon), new PropertyMetadata(FontsRenderingQuality.Mid, FontsQualityChanged));

    /// <summary>
    /// Fonts rendering quality.
    /// This is a dependency property.
    /// </summary>
    [Description("Fonts rendering quality. This is a dependency property.")]
    [DefaultValue(FontsRenderingQuality.Mid)]
    public FontsRenderingQuality FontsQuality
    {
        get => (FontsRenderingQuality)GetValue(FontsQualityProperty);
        set => SetValue(FontsQualityProperty, value);
    }
    #endregion

    #region InvokeRenderingInUIThread

    /// <summary>Identifies the <see cref="InvokeRenderingInUIThread"/> dependency property.</summary>
    /// <remarks>Property value class is <see cref="bool"/></remarks>
    public static readonly DependencyProperty InvokeRenderingInUIThreadProperty = DependencyProperty.Register(nameof(InvokeRenderingInUIThread),
        typeof(bool), typeof(RenderOptionsCommon), new PropertyMetadata(false, InvokeRenderingInUIThreadChanged));

    /// <summary>
    /// Gets or sets if use thread safe updates to force the control draw itself though Invoke.
    /// This is a dependency property.
    /// </summary>
    [Category("Chart")]
    [Description("Gets or sets if use thread safe updates to force the control draw itself though Invoke. This is a dependency property.")]
    [DefaultValue(false)]
    public bool InvokeRenderingInUIThread
    {
        get => (bool)GetValue(InvokeRenderingInUIThreadProperty);
        set => SetValue(InvokeRenderingInUIThreadProperty, value);
    }
    #endregion

    #region UpdateOnResize

    /// <summary>Identifies the <see cref="UpdateOnResize"/> dependency property.</summary>
    /// <remarks>Property value class is <see cref="bool"/>.</remarks>
    public static readonly DependencyProperty UpdateOnResizeProperty = DependencyProperty.Register(nameof(UpdateOnResize),
        typeof(bool), typeof(RenderOptionsCommon), new PropertyMetadata(true, UpdateOnResizeChanged));

    /// <summary>
    /// Gets or sets if update chart always when resizing control.
    /// This is a dependency property.
    /// </summary>
    [Description("Gets or sets if update chart always when resizing control. This is a dependency property.")]
    [DefaultValue(true)]
    public bool UpdateOnResize
    {
        get => (bool)GetValue(UpdateOnResizeProperty);
        set => SetValue(UpdateOnResizeProperty, value);
    }

    /// <summary>Identifies the <see cref="UpdateOnResizeTimeInterval"/> dependency property.</summary>
    /// <remarks>Property value class is <see cref="int"/>.</remarks>
    public static readonly DependencyProperty UpdateOnResizeTimeIntervalProperty = DependencyProperty.Register(nameof(UpdateOnResizeTimeInterval),
        typeof(int), typeof(RenderOptionsCommon), new PropertyMetadata(1000, UpdateOnResizeTimeIntervalChanged));

    /// <summary>
    /// Gets or sets chart update interval (ms) after resizing ends, if UpdateAlwaysOnResize is false.
    /// This is a dependency property.
    /// </summary>
    [Description("Gets or sets chart update interval (ms) after resizing ends, if UpdateAlwaysOnResize is false. This is a dependency property.")]
    [DefaultValue(1000)]
    public int UpdateOnResizeTimeInterval
    {
        get => (int)GetValue(UpdateOnResizeTimeIntervalProperty);
        set => SetValue(UpdateOnResizeTimeIntervalProperty, value);
    }
    #endregion

    #region RemoteDesktopVendorId

    /// <summary>Identifies the <see cref="RemoteDesktopVendorId"/> dependency property.</summary>
    public static readonly DependencyProperty RemoteDesktopVendorIdProperty = DependencyProperty.Register(nameof(RemoteDesktopVendorId), typeof(int),
        typeof(RenderOptionsCommon), new PropertyMetadata(0, RemoteDesktopVendorIdChanged));

    /// <summary>
    /// Gets or sets RemoteDeskTop graphics card id.
    /// This is a dependency property..
    /// </summary>
    [Description("Gets or sets RemoteDeskTop graphics card id. This is a dependency property..")]
    [DefaultValue(0)]
    public int RemoteDesktopVendorId
    {
        get => (int)GetValue(RemoteDesktopVendorIdProperty);
        set => SetValue(RemoteDesktopVendorIdProperty, value);
    }
    #endregion

    #region ViewXY

    /// <summary>Identifies the <see cref="ViewXY"/> dependency property.</summary>
    public static readonly DependencyProperty ViewXYProperty = DependencyProperty.Register(nameof(ViewXY),
        typeof(ViewXY.RenderOptionsViewXY), typeof(RenderOptionsCommon), new PropertyMetadata(null, ViewXYChanged));

    /// <summary>
    /// Gets or sets rendering options for ViewXY.
    /// This is a dependency property.
    /// </summary>
    [Description("Gets or sets rendering options for ViewXY. This is a dependency property.")]
    public ViewXY.RenderOptionsViewXY ViewXY
    {
        get => (ViewXY.RenderOptionsViewXY)GetValue(ViewXYProperty);
        set => SetValue(ViewXYProperty, value);
    }
    #endregion

    #region DeviceType

    /// <summary>
    /// Identifies the <see cref="DeviceType"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty DeviceTypeProperty = DependencyProperty.Register(
        nameof(DeviceType), typeof(RendererDeviceType), typeof(RenderOptionsCommon),
        new PropertyMetadata(RendererDeviceType.Auto, DeviceTypeChanged));

    /// <summary>
    /// Gets or sets rendering device type.
    /// This is a dependency property.
    /// </summary>
    [Description("Gets or sets rendering device type. This is a dependency property.")]
    [DefaultValue(RendererDeviceType.Auto)]
    public RendererDeviceType DeviceType
    {
        get => (RendererDeviceType)GetValue(DeviceTypeProperty);
        set => SetValue(DeviceTypeProperty, value);
    }
    #endregion

    #region ForceDeviceCreateOnResize

    /// <summary>
    /// Identifies the <see cref="ForceDeviceCreateOnResize"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty ForceDeviceCreateOnResizeProperty =
        DependencyProperty.Register(nameof(ForceDeviceCreateOnResize), typeof(bool), typeof(RenderOptionsCommon),
        new PropertyMetadata(false, ForceDeviceCreateOnResizeChanged));

    /// <summary>
    /// Gets or sets if force device create on control resize.
    /// Some virtual machine environment require this to be set to true.
    /// This is a dependency property.
    /// </summary>
    [Description("Gets or sets if force device create on control resize. Some virtual machine environment require this to be set to true. This is a dependency property.")]
    [DefaultValue(false)]
    public bool ForceDeviceCreateOnResize
    {
        get => (bool)GetValue(ForceDeviceCreateOnResizeProperty);
        set => SetValue(ForceDeviceCreateOnResizeProperty, value);
    }
    #endregion

    #region GPUPreference

    /// <summary>
    /// Identifies the <see cref="GPUPreference"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty GPUPreferenceProperty = DependencyProperty.Register(
        nameof(GPUPreference), typeof(GPUPreference), typeof(RenderOptionsCommon),
        new PropertyMetadata(GPUPreference.PreferHighPerformanceGraphics, GPUPreferenceChanged));

    /// <summary>
    /// Gets or sets GPU preference setting.
    /// This is a dependency property.
    /// </summary>
    [Description("Gets or sets GPU preference setting. This is a dependency property.")]
    [DefaultValue(GPUPreference.PreferHighPerformanceGraphics)]
    public GPUPreference GPUPreference
    {
        get => (GPUPreference)GetValue(GPUPreferenceProperty);
        set => SetValue(GPUPreferenceProperty, value);
    }

    /// <summary>
    /// Identifies the <see cref="HeadlessMode"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty HeadlessModeProperty = DependencyProperty.Register(
        nameof(HeadlessMode), typeof(bool), typeof(RenderOptionsCommon),
        new PropertyMetadata(false, HeadlessModeChanged, HeadlessModeCoerceValue));

    private bool m_bHeadlessMode;
    private bool m_bInService;

    /// <summary>
    /// Defines if the LightningChart expects to have a graphical interface or not.
    /// It is author's responsibility to take care of the Z-thread synchronization
    /// for rendering tasks in headless mode.
    /// </summary>
    [Description("Defines if the LightningChart expects to have a graphical interface or not. ")]
    public bool HeadlessMode
    {
        // A process in session 0 is always reported as headless, whatever value was stored.
        get => m_bHeadlessMode || m_bInService;
        set
        {
            // SetValue goes through coercion and HeadlessModeChanged. SetDirty then marks this
            // node so the change is picked up on the next pass.
            SetValue(HeadlessModeProperty, value);
            ChildPropertyChanged(this, this, 0, "");
        }
    }
    #endregion

    #region Chart update mechanics. LimitedFrameRate feature.

    /// <summary>
    /// Identifies the <see cref="UpdateType"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty UpdateTypeProperty = DependencyProperty.Register(
        nameof(UpdateType), typeof(ChartUpdateTypes), typeof(RenderOptionsCommon),
        new PropertyMetadata(ChartUpdateTypes.Sync, UpdateTypeChanged));


    /// <summary>
    /// Identifies the <see cref="FrameRateLimit"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty FrameRateLimitProperty = DependencyProperty.Register(
        nameof(FrameRateLimit), typeof(double), typeof(RenderOptionsCommon),
        new PropertyMetadata(40.0, FrameRateCapChanged));

    /// <summary>
    /// Gets or sets how / when chart is updated and new frames are rendered.
    /// This is a dependency property.
    /// </summary>
    [Description("Defines how / when chart is updated and new frames are rendered.")]
    [DefaultValue(ChartUpdateTypes.Sync)]
    public ChartUpdateTypes UpdateType
    {
        // The getter reads the field that UpdateTypeChanged keeps in step. It does not read the
        // dependency property, so the getter only reflects values that passed through that
        // handler.
        get => m_eChartUpdateStyle;
        set => SetValue(UpdateTypeProperty, value);
    }

    private ChartUpdateTypes m_eChartUpdateStyle = ChartUpdateTypes.Sync;

    /// <summary>
    /// Gets or sets limit for chart maximum refresh rate in LimitedFrameRate mode.
    /// This is a dependency property.
    /// </summary>
    [Description("Maximum frames to present in second.")]
    [DefaultValue(40d)]
    public double FrameRateLimit
    {
        // The getter returns the cached field that the change handler fills. A value set on the
        // dependency property shows up here only after FrameRateCapChanged has run.
        get => FrameRateLimitPrivate;
        set => SetValue(FrameRateLimitProperty, value);
    }
    #endregion
    [NonSerialized]
    private double m_dFrameRateLimitUI = 40;

    /// <summary>The default value for <see cref="FrameRateLimit"/>.</summary>
    [NonSerialized]
    private const double m_DefaultFrameRateLimit = 40d;

    #endregion
    [NonSerialized]
    private int m_iChartCheckIntervalMinMs;

    [NonSerialized]
    internal const ChartUpdateTypes m_DefaultChartUpdateType = ChartUpdateTypes.Sync;
    internal int m_iChartCheckIntervalMs { get { return m_iChartCheckIntervalMinMs; } }
    #region Internal variables

    internal uint m_uiAntiAliasLevel = 4;

    internal LineAntiAliasingType m_LineAAType2D = LineAntiAliasingType.ALAA;
    internal FontsRenderingQuality m_fontsQuality = m_DefaultFontsRenderQuality;
    internal PointDouble m_LineOffset = new PointDouble(0.5,0.5);
    internal bool m_bVSync;
    internal bool m_bThreadSafeUpdates;
    internal bool m_bUpdateOnResize = true;
    internal int m_iUpdateOnResizeTimeInterval = 1000;

    internal int m_iRemoteDesktopVendorId;
    internal ViewXY.RenderOptionsViewXY m_renderOptionsViewXY;
    internal bool m_bD2DEnabled = m_DefaultD2DEnabled;
    internal RendererDeviceType m_deviceType = RendererDeviceType.Auto;
    internal bool m_bForceDeviceCreateOnResize = false;
    internal GPUPreference m_gpuPreference = GPUPreference.PreferHighPerformanceGraphics;


    /// <summary>
    /// This flag is for knowing when render options should be re-loaded to device.
    /// </summary>
    internal bool m_bRenderOptionsAlreadySetToDevice;


    #endregion




    #region Constructors

    /// <summary>
    /// Constructor.
    /// </summary>
    public RenderOptionsCommon() : this(null)
    {
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="chart"></param>
    public RenderOptionsCommon(IChartNode chart) : this(chart, null)
    {
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="chart"></param>
    /// <param name="rs">Old rendering contructor.</param>
    internal RenderOptionsCommon(IChartNode chart, RenderingSettings rs) : base(chart)
    {
        CheckIsInService();
        InitSubcomponents();

        if (rs != null)
        {
            m_uiAntiAliasLevel = rs.AntiAliasLevel;
            m_bVSync = rs.WaitforVSync;
            m_bD2DEnabled = rs.D2DEnabled;
            m_deviceType = rs.DeviceType;
            m_bHeadlessMode = rs.HeadlessMode;

            // SetCurrentValue keeps any local value or binding. The change handlers find the
            // fields already equal and do not reapply anything to the device.
            SetCurrentValue(AntiAliasLevelProperty, (int)m_uiAntiAliasLevel);
            SetCurrentValue(WaitForVSyncProperty, m_bVSync);
            SetCurrentValue(HeadlessModeProperty, m_bHeadlessMode);
        }

    }
    #endregion

    /// <summary>
    /// Check if we are running in a service.
    /// </summary>
    private void CheckIsInService()
    {
        // Session 0 is the non-interactive session that Windows services run in. The Process
        // object is disposed straight away because only SessionId is needed from it.
        using (var p = System.Diagnostics.Process.GetCurrentProcess())
            m_bInService = p.SessionId == 0;
    }

    #region Internal functions

    /// <summary>
    /// Sets anti-alias level without applying it to the rendering device.
    /// </summary>
    /// <param name="antiAliasLevel"></param>
    internal void SetAntiAliasLevel(uint antiAliasLevel)
    {
        // Only the field and the property are updated. The property-changed handler sees the field
        // already equal to the new value and returns without touching the device.
        m_uiAntiAliasLevel = antiAliasLevel;
        SetCurrentValue(AntiAliasLevelProperty, (int)m_uiAntiAliasLevel);
    }

    /// <summary>
    /// Applies anti-alias level to the rendering device.
    /// </summary>
    /// <param name="antiAliasLevel"></param>
    private void ApplyAntiAliasLevel(uint antiAliasLevel)
    {
        uint oldAntiAliasLevel = m_uiAntiAliasLevel;
        // The value is unsigned, so this only catches 0, which is mapped to 1. Both 0 and 1 mean
        // no anti-aliasing.
        if (antiAliasLevel <= 0)
        {
            antiAliasLevel = 1;
        }

        // Without a chart, a view or a device, the value is only stored. The cleared flag makes
        // ApplyToNode compare it against the device later.
        if (m_chart == null || m_chart.m_viewXY == null || m_chart.m_rd == null)
        {
            m_uiAntiAliasLevel = antiAliasLevel;
            m_bRenderOptionsAlreadySetToDevice = false;
            return;
        }

        m_uiAntiAliasLevel = antiAliasLevel;
        // Anti-aliasing needs the device to be reset. This happens only when the level really
        // changed and the device is allowed to be recreated. Otherwise the new level stays stored
        // and ApplyToNode later finds the mismatch.
        if (oldAntiAliasLevel != m_uiAntiAliasLevel && ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_chart, false) && m_chart.m_rd != null)
        {
            // Rendering is suspended before the device reset so that no frame is drawn against the
            // device while it is being replaced.
            m_chart.ReleaseAssets(false);
            m_chart.FreeUnmanagedResources(ElvaRo.Common.InternalEnums.FreeDrawDataReason.EngineChanged);
            // The level is passed by reference, so the device may adjust it to a value it
            // supports. The property is then written back so it shows the level actually in use.
            m_chart.m_rd.SetAntiAliasFactor(ref m_uiAntiAliasLevel);
            SetCurrentValue(AntiAliasLevelProperty, (int)m_uiAntiAliasLevel);
            m_chart.InvalidateVisual();
        }
    }

    /// <summary>
    /// Applies 2D line anti-aliasing type to the rendering device.
    /// </summary>
    /// <param name="lineAAType"></param>
    /// <param name="force">Apply even if the value didn't change.</param>
    private void ApplyLineAAType2D(LineAntiAliasingType lineAAType, bool force = false)
    {
        if (m_LineAAType2D != lineAAType || force)
        {
            m_LineAAType2D = lineAAType;
            if (m_chart == null || m_chart.m_rd == null)
            {
                m_bRenderOptionsAlreadySetToDevice = false;
                return;
            }

            // The QLAA flag on the DX11 renderer is shared by 2D and 3D. The 2D setting is only
            // pushed while a 2D view is active, so it does not overwrite the 3D choice.
            if (m_chart.ActiveView is View2D && m_chart.m_rd != null && m_chart.m_rd.GetDirectX() == 11)
            {
                (m_chart.m_rd as ElvaRo.RenderingEngine11.RenderingEngine11).QLAA = m_LineAAType2D == LineAntiAliasingType.QLAA;
                m_chart._MessageCountDeploymentKeyUpdate();
            }
        }
    }

    /// <summary>
    /// Applies 3D line anti-aliasing type to the rendering device.
    /// </summary>
    /// <param name="lineAAType"></param>
    /// <param name="force">Apply even if the value didn't change.</param>
    private void ApplyLineAAType3D(LineAntiAliasingType lineAAType, bool force = false)
    {
        if (m_LineAAType3D != lineAAType || force)
        {
            m_LineAAType3D = lineAAType;
            if (m_chart == null || m_chart.m_rd == null)
            {
                m_bRenderOptionsAlreadySetToDevice = false;
                return;
            }

            // This mirrors the 2D case. The 3D setting is only pushed while the active view is not
            // 2D.
            if (!(m_chart.ActiveView is View2D) && m_chart.m_rd != null && m_chart.m_rd.GetDirectX() == 11)
            {
                (m_chart.m_rd as ElvaRo.RenderingEngine11.RenderingEngine11).QLAA = m_LineAAType3D == LineAntiAliasingType.QLAA;
                m_chart._MessageCountDeploymentKeyUpdate();
            }
        }
    }

    /// <summary>
    /// Applies line offset to the rendering device.
    /// </summary>
    /// <param name="lineOffset"></param>
    /// <param name="force">Apply even if the value didn't change.</param>
    private void ApplyLineOffset(PointDouble lineOffset, bool force = false)
    {
        if (!m_LineOffset.Equals(lineOffset) || force)
        {
            m_LineOffset = lineOffset;
            if (m_chart == null || m_chart.m_rd == null)
            {
                m_bRenderOptionsAlreadySetToDevice = false;
                return;
            }

            if (m_chart.m_rd is ElvaRo.RenderingEngine11.RenderingEngine11 renderer)
            {
                // The offset is converted into the renderer's vector form before use. The default
                // of (0.5, 0.5) is a half-pixel offset on each axis.
                renderer.LineOffset = ElvaRo.Common.InternalExtensions.InternalExtensions.ToRD(m_LineOffset);
                m_chart._MessageCountDeploymentKeyUpdate();
            }
        }
    }

    /// <summary>
    /// Applies V-Sync setting to the rendering device.
    /// </summary>
    /// <param name="waitForVSync"></param>
    private void ApplyWaitForVSync(bool waitForVSync)
    {
        bool oldVSync = m_bVSync;
        m_bVSync = waitForVSync;

        if (m_chart == null || m_chart.m_viewXY == null || m_chart.m_rd == null)
        {
            m_bRenderOptionsAlreadySetToDevice = false;
            return;
        }

        if (oldVSync != m_bVSync)
        {
            // Pending rendering is flushed before VSync is switched, so no frame in flight is
            // presented under a mix of the old and new settings.
            m_chart.InitInteract();
            m_chart.m_rd.SetVSync(m_bVSync);
            m_chart._MessageCountDeploymentKeyUpdate();
        }
    }

    /// <summary>
    /// Applies fonts quality to the rendering device.
    /// </summary>
    /// <param name="fontsQuality"></param>
    private void ApplyFontsQuality(FontsRenderingQuality fontsQuality)
    {
        FontsRenderingQuality oldFontsQuality = m_fontsQuality;
        m_fontsQuality = fontsQuality;

        if (m_chart == null || m_chart.m_viewXY == null || m_chart.m_rd == null)
        {
            m_bRenderOptionsAlreadySetToDevice = false;
            return;
        }

        if (oldFontsQuality != m_fontsQuality)
        {
            // The conflict check runs before the new quality is set on the device.
            m_chart.HighqualityFontConflictCheck();
            m_chart.m_rd.SetFontsQuality((ElvaRo.RenderingDefinitions.FontsRenderingQuality)m_fontsQuality);

            // Force all properties to materialize so that texts are recalculated.
            var processedObjs = new List<object>(100000);
            CollectAllProperties(m_chart, processedObjs);
            processedObjs.Clear();

            m_chart.FullRepaint();
        }
    }

    /// <summary>
    /// Applies new ViewXY rendering options.
    /// </summary>
    /// <param name="renderOptionsViewXY"></param>
    private void ApplyViewXY(ViewXY.RenderOptionsViewXY renderOptionsViewXY)
    {
        m_renderOptionsViewXY = renderOptionsViewXY;
        // A new options object is attached to this node. A null value is replaced with fresh
        // defaults, so the ViewXY property is never left null.
        if (m_renderOptionsViewXY != null)
        {
            m_renderOptionsViewXY.SetSubNodeOwners(this);
        }
        else
        {
            InitSubcomponents();
        }
    }

    /// <summary>
    /// Applies force device create on resize setting.
    /// </summary>
    /// <param name="forceDeviceCreateOnResize"></param>
    private void ApplyForceDeviceCreateOnResize(bool forceDeviceCreateOnResize)
    {
        bool oldForceDeviceCreateOnResize = m_bForceDeviceCreateOnResize;
        m_bForceDeviceCreateOnResize = forceDeviceCreateOnResize;

        if (m_chart == null || m_chart.m_viewXY == null || m_chart.m_rd == null)
        {
            m_bRenderOptionsAlreadySetToDevice = false;
            return;
        }

        bool mustRedraw = false;
        // A rebuild is requested when the value differs from what the live device reports, not
        // only when the stored value changed.
        if (m_bForceDeviceCreateOnResize != m_chart.m_rd.ForceRecreateDeviceOnResize() || oldForceDeviceCreateOnResize != m_bForceDeviceCreateOnResize)
        {
            m_chart.m_bDeviceCreatePending = true;
            mustRedraw = true;
        }

        if (mustRedraw)
        {
            m_chart._MessageCountDeploymentKeyUpdate();
        }

        // Unlike the other apply methods, this one marks settings as applied. ApplyToNode will
        // then skip its comparison until something else clears the flag.
        m_bRenderOptionsAlreadySetToDevice = true;
    }

    /// <summary>
    /// Get all property values to display in debug.
    /// The objective is to force all dependency properties of the chart to materialize
    /// </summary>
    /// <param name="obj"></param>
    private void CollectAllProperties(object obj, List<object> processedObjs)
    {
        if (obj == null || obj is string)
            return;

        PropertyInfo[] properties = obj.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public);

        foreach (PropertyInfo prop in properties)
        {
            if (prop.CanRead)
            {
                object pv;
                try { pv = prop.GetValue(obj, null); }
                catch { continue; }
                if (pv != null)
                {
                    try
                    {
                        // Make sure titles are all recalculated, not all of them will be updated otherwise
                        // and get or are empty
                        if(pv is WPF.ChartingMVVM.Titles.TitleBase t)
                            t.m_rectTextMeasured = RectangleRD.Empty;

                        // Making sure we have not already processed this item yet
                        if (processedObjs.Contains(pv))
                            continue;
                        else
                            processedObjs.Add(pv);


                        // In case of a collection, most likely they are new data structures.
                        // Enumerate them.
                        if (pv.GetType().IsArray)
                        {
                            foreach (object item in (Array)pv)
                            {
                                if (item is IChartNode)
                                    CollectAllProperties(item, processedObjs);
                            }
                        }
                        else if (prop.PropertyType.IsGenericType && prop.PropertyType.GetGenericTypeDefinition() == typeof(List<>))
                        {
                            foreach (object item in (IEnumerable)pv)
                            {
                                if (item is IChartNode)
                                    CollectAllProperties(item, processedObjs);
                            }
                        }
                        else if (pv is IChartNode)
                            CollectAllProperties(pv, processedObjs);
                    }
                    catch
                    {
                        // This is for debugging only. No need to have severe error checking.
                    }
                }
            }
        }
    }

    /// <summary>
    /// Init all subcomponents.
    /// </summary>
    private void InitSubcomponents()
    {
        m_renderOptionsViewXY = new ViewXY.RenderOptionsViewXY(this);
        SetCurrentValue(ViewXYProperty, m_renderOptionsViewXY);
    }

    protected override void Dispose(bool disposing)
    {
        // The child options are disposed only when disposing. The reference is dropped in both
        // cases.
        if (disposing && m_renderOptionsViewXY != null)
        {
            m_renderOptionsViewXY.Dispose();
        }

        m_renderOptionsViewXY = null;

        base.Dispose(disposing);
    }

    /// <summary>
    /// Initializes rendering device if is okay to do so.
    /// </summary>
    /// <returns>true if device was created, otherwise false.</returns>
    private bool TryInitRenderingDevice()
    {
        // Headless mode doesn't precreate graphics device because it is typically chart-only for exporting purposes.
        if (m_bHeadlessMode && m_chart != null && m_deviceType != RendererDeviceType.None)
            return m_chart.InitializeRenderingDevice(false);
        return false;
    }

    /// <inheritdoc />
    [Description("Set subnode owners.")]
    internal override bool SetSubNodeOwners(IChartNodeInt parent)
    {
        var CheckedAnySubNodeChanged = base.SetSubNodeOwners(parent);
        // A true result from the base means the owner or other subnodes changed. The
        // service-session check is then repeated for the new context.
        if (CheckedAnySubNodeChanged)
        {
            CheckIsInService();
        }

        if (m_renderOptionsViewXY != null)
        {
            CheckedAnySubNodeChanged |= m_renderOptionsViewXY.SetSubNodeOwners(this);
        }

        // Update render options to device instance, if engine already exists.
        if (!m_bRenderOptionsAlreadySetToDevice)
        {
            if (m_chart != null && m_chart.m_rd != null)
            {
                bool MustRebuild = false;

                // Checking if device reload is required
                var IsForcedForResize = m_chart.m_rd.ForceRecreateDeviceOnResize();
                {
                    // Didn't have this kind of renderer.
                    if (!LightningChart.DeviceTypeIsForcingCreation(m_deviceType, m_chart.m_rendererDeviceType))
                    {
                        MustRebuild = true;
                    }
                    else if (m_chart.m_rd.AntiAliasFactor() != m_uiAntiAliasLevel)
                    { // Anti-alias level is different. Recreate
                        MustRebuild = true;
                    }
                    else if ((int)m_chart.m_rd.FontsQuality() != (int)m_fontsQuality)
                    { // Fonts quality is different. Recreate.
                        MustRebuild = true;
                    }
                    // Force device create on resize doesn't match.
                    else if (m_bForceDeviceCreateOnResize != IsForcedForResize)
                    {
                        MustRebuild = true;
                    }
                }
                
                // A rebuilt device is created from the stored fields, so VSync and line settings
                // are not pushed separately on that path.
                if (MustRebuild == true)
                {
                    m_chart.m_bDeviceCreatePending = true;
                    CheckedAnySubNodeChanged = true;
                }
                else
                {
                    var isVSyncEnabled = m_chart.m_rd.VSync();

                    // Vsync settings may have changed
                    if (isVSyncEnabled != m_bVSync)
                    {
                        m_chart.m_rd.SetVSync(m_bVSync);

                        // If not recreating graphics device, must redraw the UI manually here.
                        if (MustRebuild == false)
                        {
                            // Can't just redraw chart, because the VideoMemory target is now in different size.
                            CheckedAnySubNodeChanged = true;
                        }
                    }

                    // Update the line AA type.
                    ApplyLineAAType2D(m_LineAAType2D, force: true);
                    ApplyLineAAType3D(m_LineAAType3D, force: true);
                    ApplyLineOffset(m_LineOffset, force: true);
                }

                // The flag is set even when a rebuild is only requested. Later calls then skip
                // this comparison until another setting clears the flag.
                m_bRenderOptionsAlreadySetToDevice = true;
            }
            // Attempt to initialize rendering device.
            else if (m_chart != null)
            {
                // With no device yet, this only creates one in headless mode. Otherwise the flag
                // stays false so the settings are applied once a device exists.
                TryInitRenderingDevice();
            }
        }

        return CheckedAnySubNodeChanged;
    }

    /// <summary>
    /// Gets and sets how often a chart is checked for change.
    /// </summary>
    private double FrameRateLimitPrivate
    {
        get => m_dFrameRateLimitUI;
        set
        {
            // NaN is rejected because it compares unequal to everything. It would always count as
            // a change, and in the interval division it would turn into an undefined int value.
            if (double.IsNaN(value))
            {
                throw new ArgumentException("Frame rate cap cannot be NaN");
            }

            if (m_dFrameRateLimitUI != value)
            {
                m_dFrameRateLimitUI = value;
                AdjustCheckChartChartInterval();
            }
        }
    }

    private void AdjustCheckChartChartInterval()
    {
        // An interval is only set in LimitedFrameRate mode with a positive limit. Every other
        // update type, and a limit of zero or below, stores 0. A value of 0 means no minimum check
        // interval is applied.
        if (m_dFrameRateLimitUI > 0 && m_eChartUpdateStyle == ChartUpdateTypes.LimitedFrameRate)
        {
            // The interval is whole milliseconds, truncated. At the default limit of 40 it is 1000
            // / 40 = 25 ms. At 60 it is 16 ms, because 16.67 is cut down. Any limit above 1000
            // gives 0 after the cast, so it is raised to 1 ms to keep a non-zero minimum.
            m_iChartCheckIntervalMinMs = (int)(1000 / m_dFrameRateLimitUI);
            if (m_iChartCheckIntervalMinMs == 0)
                m_iChartCheckIntervalMinMs = 1;
        }
        else
        {
            m_iChartCheckIntervalMinMs = 0;
        }
    }

    #endregion

    public override string ToString()
    {
        return "";
    }

    #region Dependency property handlers

    /// <summary>Processes changes to the <see cref="AntiAliasLevel"/> dependency property.</summary>
    /// <param name="d"></param>
    /// <param name="e"></param>
    internal static void AntiAliasLevelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        RenderOptionsCommon ro = (RenderOptionsCommon)d;
        int newVal = (int)e.NewValue;

        // This compares against the stored field, so a value set through SetAntiAliasLevel does
        // not trigger a device reset later.
        if (ro.m_uiAntiAliasLevel == newVal)
        {
            return;
        }

        ro.ApplyAntiAliasLevel((uint)newVal);
    }

    /// <summary>Processes changes to the <see cref="LineAAType2D"/> dependency property.</summary>
    /// <param name="d"></param>
    /// <param name="e"></param>
    internal static void LineAAType2DChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        RenderOptionsCommon ro = (RenderOptionsCommon)d;
        LineAntiAliasingType newVal = (LineAntiAliasingType)e.NewValue;

        if (ro.m_LineAAType2D == newVal)
        {
            return;
        }

        ro.ApplyLineAAType2D(newVal);
    }

    /// <summary>Processes changes to the <see cref="LineAAType3D"/> dependency property.</summary>
    /// <param name="d"></param>
    /// <param name="e"></param>
    internal static void LineAAType3DChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        RenderOptionsCommon ro = (RenderOptionsCommon)d;
        LineAntiAliasingType newVal = (LineAntiAliasingType)e.NewValue;

        if (ro.m_LineAAType3D == newVal)
        {
            return;
        }

        ro.ApplyLineAAType3D(newVal);
    }

    /// <summary>Processes changes to the <see cref="LineOffset"/> dependency property.</summary>
    /// <param name="d"></param>
    /// <param name="e"></param>
    internal static void LineOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        RenderOptionsCommon ro = (RenderOptionsCommon)d;
        var newVal = (PointDouble)e.NewValue;

        if (ro.m_LineOffset.Equals(newVal))
        {
            return;
        }

        ro.ApplyLineOffset(newVal);
    }

    /// <summary>Processes changes to the <see cref="WaitForVSync"/> dependency property.</summary>
    /// <param name="d"></param>
    /// <param name="e"></param>
    internal static void WaitForVSyncChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        RenderOptionsCommon ro = (RenderOptionsCommon)d;
        bool newVal = (bool)e.NewValue;

        if (ro.m_bVSync == newVal)
        {
            return;
        }

        ro.ApplyWaitForVSync(newVal);
    }

    /// <summary>Processes changes to the <see cref="FontsQuality"/> dependency property.</summary>
    /// <param name="d"></param>
    /// <param name="e"></param>
    internal static void FontsQualityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        RenderOptionsCommon ro = (RenderOptionsCommon)d;
        FontsRenderingQuality newVal = (FontsRenderingQuality)e.NewValue;

        if (ro.m_fontsQuality == newVal)
        {
            return;
        }

        ro.ApplyFontsQuality(newVal);
    }

    /// <summary>Processes changes to the <see cref="InvokeRenderingInUIThread"/> dependency property.</summary>
    /// <param name="d"></param>
    /// <param name="e"></param>
    internal static void InvokeRenderingInUIThreadChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((RenderOptionsCommon)d).m_bThreadSafeUpdates = (bool)e.NewValue;
    }

    /// <summary>Processes changes to the <see cref="UpdateOnResize"/> dependency property.</summary>
    /// <param name="d"></param>
    /// <param name="e"></param>
    internal static void UpdateOnResizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((RenderOptionsCommon)d).m_bUpdateOnResize = (bool)e.NewValue;
    }

    /// <summary>Processes changes to the <see cref="UpdateOnResizeTimeInterval"/> dependency property.</summary>
    /// <param name="d"></param>
    /// <param name="e"></param>
    internal static void UpdateOnResizeTimeIntervalChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((RenderOptionsCommon)d).m_iUpdateOnResizeTimeInterval = (int)e.NewValue;
    }

    /// <summary>Processes changes to the <see cref="RemoteDesktopVendorId"/> dependency property.</summary>
    /// <param name="d"></param>
    /// <param name="e"></param>
    internal static void RemoteDesktopVendorIdChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        RenderOptionsCommon ro = (RenderOptionsCommon)d;
        int newVal = (int)e.NewValue;

        if (ro.m_iRemoteDesktopVendorId == newVal)
        {
            return;
        }

        ro.m_iRemoteDesktopVendorId = newVal;
        // The vendor id is only stored and announced here. It is not checked in ApplyToNode and
        // does not trigger a device rebuild.
        ro.InvalidateChart(0u, null);
    }

    /// <summary>Processes changes to the <see cref="ViewXY"/> dependency property.</summary>
    /// <param name="d"></param>
    /// <param name="e"></param>
    internal static void ViewXYChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        RenderOptionsCommon ro = (RenderOptionsCommon)d;
        ViewXY.RenderOptionsViewXY newVal = (ViewXY.RenderOptionsViewXY)e.NewValue;

        if (ro.m_renderOptionsViewXY == newVal)
        {
            return;
        }
        ro.ApplyViewXY(newVal);
        ro.InvalidateChart(0u, null);
    }

    /// <summary>Processes changes to the <see cref="DeviceType"/> dependency property.</summary>
    /// <param name="d"></param>
    /// <param name="e"></param>
    internal static void DeviceTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // The "as" cast is followed by an unguarded use, so a non-matching d throws a
        // NullReferenceException.
        var ro = d as RenderOptionsCommon;
        RendererDeviceType newVal = (RendererDeviceType)e.NewValue;

        if (ro.m_deviceType == newVal)
        {
            return;
        }

        ro.m_deviceType = newVal;

        // Device type can only change by building a new device. Without a chart, the cleared flag
        // defers the check to ApplyToNode.
        if (ro.m_chart != null)
        {
            ro.m_chart.m_bDeviceCreatePending = true;
            ro.m_chart.FullRepaint();
        }
        else
        {
            ro.m_bRenderOptionsAlreadySetToDevice = false;
        }
    }

    /// <summary>Processes changes to the <see cref="ForceDeviceCreateOnResize"/> dependency property.</summary>
    /// <param name="d"></param>
    /// <param name="e"></param>
    internal static void ForceDeviceCreateOnResizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        RenderOptionsCommon ro = (RenderOptionsCommon)d;
        bool newVal = (bool)e.NewValue;

        if (ro.m_bForceDeviceCreateOnResize == newVal)
        {
            return;
        }

        ro.ApplyForceDeviceCreateOnResize(newVal);
    }

    /// <summary>Processes changes to the <see cref="GPUPreference"/> dependency property.</summary>
    /// <param name="d"></param>
    /// <param name="e"></param>
    internal static void GPUPreferenceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var ro = d as RenderOptionsCommon;
        GPUPreference newVal = (GPUPreference)e.NewValue;

        if (ro.m_gpuPreference == newVal)
        {
            return;
        }

        ro.m_gpuPreference = newVal;

        // GPU preference only takes effect on a newly built device. Without a chart, the change is
        // deferred through the flag.
        if (ro.m_chart != null)
        {
            ro.m_chart.m_bDeviceCreatePending = true;
            ro.m_chart.FullRepaint();
        }
        else
        {
            ro.m_bRenderOptionsAlreadySetToDevice = false;
        }
    }

    /// <summary>
    /// Forces service mode.
    /// </summary>
    /// <param name="d"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    private static object HeadlessModeCoerceValue(DependencyObject d, object value)
    {
        var node = (RenderOptionsCommon)d;
        // When running in session 0, headless mode is forced on. A request to turn it off is
        // coerced back to true.
        if (node.m_bInService) return node.m_bInService;
        return value;
    }

    /// <summary>
    /// Updates HeadlessMode rendering.
    /// </summary>
    /// <param name="d"></param>
    /// <param name="e"></param>
    private static void HeadlessModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var node = (RenderOptionsCommon)d;
        bool headlessMode = (bool)e.NewValue;
        if (node.m_chart != null)
        {
            node.m_chart.onHeadlessModeChange(headlessMode);
        }
        // The field is stored after the chart is told. TryInitRenderingDevice then reads this new
        // value when it decides whether to create a device.
        node.m_bHeadlessMode = headlessMode;
        node.TryInitRenderingDevice();
    }


    /// <summary>Processes changes to the <see cref="FrameRateLimit"/> dependency property.</summary>
    /// <param name="d"></param>
    /// <param name="e"></param>
    private static void FrameRateCapChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // NewValue and OldValue are boxed, so == compares references, not values. This early
        // return therefore does not catch equal doubles. FrameRateLimitPrivate performs the real
        // equality check.
        if (e.NewValue == e.OldValue)
        {
            return;
        }

        RenderOptionsCommon node = (RenderOptionsCommon)d;
        double value = (double)e.NewValue;
        node.FrameRateLimitPrivate = value;
    }

    /// <summary>Processes changes to the <see cref="UpdateType"/> dependency property. </summary>
    /// <param name="d"></param>
    /// <param name="e"></param>
    private static void UpdateTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // As above, this is a reference comparison of boxed values. The assignment and recompute
        // below still run when the value is the same.
        if (e.NewValue == e.OldValue)
        {
            return;
        }

        RenderOptionsCommon node = (RenderOptionsCommon)d;
        ChartUpdateTypes updateType = (ChartUpdateTypes)e.NewValue;
        node.m_eChartUpdateStyle = updateType;
        // The interval depends on both the update type and the frame-rate limit. So it must be
        // recomputed here as well as when the limit changes. Otherwise switching into
        // LimitedFrameRate would keep a stale 0.
        node.AdjustCheckChartChartInterval();
    }

    #endregion

    #region Freezable

    protected override Freezable CreateInstanceCore()
    {
        // Freezable cloning builds a plain instance with no owner chart. The property values are
        // then copied onto it by the WPF clone machinery.
        return new RenderOptionsCommon();
    }

    #endregion Freezable
}
