/*
 * Stores a chart's rendering settings and pushes them to the rendering device reached through
 * m_Chart.m_rd. Setters write the field first. When the chart or device is missing, they clear
 * m_bRenderOptionsAlreadySetToDevice and return. ChangeParentChartNode later compares the stored
 * values with the device: it flags lmtfq when the device type, anti-alias factor, font quality or
 * forced device creation differ, and otherwise applies V-Sync and re-sends the line anti-aliasing
 * and line offset. The frame rate limit and update type together yield a timer interval in
 * milliseconds. A RenderOptionsViewXY child node is created in the constructor and disposed with
 * this node.
 */
using ElvaRo.WinForms.Charting.Views.ViewXY;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.BindableCharting;

namespace ElvaRo.WinForms.Charting.Views
{
    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [Description("View rendering options.")]
    public class RenderOptionsCommon : ChartNode
    {
        #region private Fields
        /// <summary>
        /// The default factor is 4. The setter raises 0 to 1, but values copied from
        /// RenderingSettings in the constructor are taken as they are.
        /// </summary>
        internal uint m_uiAntiAliasLevel = 4;
        internal LineAntiAliasingType m_LineAAType2D = LineAntiAliasingType.ALAA;
        internal LineAntiAliasingType m_LineAAType3D;
        internal FontsRenderingQuality m_fontsQuality = FontsRenderingQuality.Mid;
        internal bool m_bThreadSafeUpdates = false;
        /// <summary>
        /// Sent only to a RenderingEngine11 device, converted to a PointRD.
        /// </summary>
        internal PointDouble m_LineOffset = new PointDouble(0.5, 0.5);
        internal bool m_bUpdateOnResize = true;
        internal int m_iUpdateOnResizeTimeInterval = 1000;
        internal int m_iRemoteDesktopVendorId = 0;
        internal RenderOptionsViewXY m_renderOptionsViewXY;
        internal bool m_bDesigning = false; // a designer flag that RenderOptionsCommon never tests (no designer runs here)
        internal RendererDeviceType m_deviceType;
        private bool m_bHeadlessMode = false;
        /// <summary>
        /// True when the process runs in Windows session 0, the session services use. In that case
        /// HeadlessMode reads true whatever was set.
        /// </summary>
        private bool m_bInService;
        internal const FontsRenderingQuality m_DefaultFontsRenderQuality = FontsRenderingQuality.Mid;
        internal const bool m_DefaultD2DEnabled = true;
        internal bool m_bD2DEnabled = m_DefaultD2DEnabled;
        internal bool m_bForceDeviceCreateOnResize = false;
        internal GPUPreference m_gpuPreference = GPUPreference.PreferHighPerformanceGraphics;
        #region Render Options Common
        // Frame rendering logic.
        [NonSerialized]
        private int m_iFrameRateLimitTimerInterval;
        /// <summary>
        /// Interval in ms derived by OnFrameRateLimit_changed. It is not serialized and starts at
        /// 0, so it stays 0 until FrameRateLimit or UpdateType changes, even though the limit
        /// defaults to 60.
        /// </summary>
        internal int m_iFrameRateLimitTimerInterval_UI
        {
            get { return m_iFrameRateLimitTimerInterval; }
        }
        private ChartUpdateTypes m_eChartUpdateStyle;
        [NonSerialized]
        private const double m_dFrameRateLimitDefault_UI = 60.0;
        private double m_dFrameRateLimitUI = m_dFrameRateLimitDefault_UI;
        [NonSerialized]
        internal const ChartUpdateTypes m_eChartUpdateStyle_default_UI = ChartUpdateTypes.Sync;
        #endregion
        /// <summary>
        /// False whenever a setter could not reach the device. ChangeParentChartNode reconciles the
        /// stored values and sets it back to true.
        /// </summary>
        internal bool m_bRenderOptionsAlreadySetToDevice = false;
        internal bool m_bVSync = false;
        internal bool m_bUseShaderForLinePattern = true;
        internal bool m_bUseStencilForLineRendering = false;
        #endregion

        #region Internal Calculated Fields

        #endregion

        #region Internal setter methods. UI setter counterparts.
        /// <summary>
        /// Writes the level without raising 0 to 1, and without touching the device or the flag.
        /// </summary>
        internal void Set_AALevel_internal(uint uiAALevel)
        {
            this.m_uiAntiAliasLevel = uiAALevel;
        }

        /// <summary>
        /// A level of 0 becomes 1. Without a chart, view or device, the value is only stored and
        /// the flag cleared. With all three present, the device is updated only when the level
        /// changed and the chart is valid: draw data is freed, 3D GPU resources are released, and
        /// the level is passed by ref, so the device can write a different factor back into this
        /// field. The chart is then invalidated.
        /// </summary>
        private void SetAALevel(uint uiAALevel)
        {
            uint uiOldLevel = this.m_uiAntiAliasLevel;
            if (uiAALevel <= 0) uiAALevel = 1;
            if (this.m_Chart == null || this.m_Chart.m_viewXY == null || this.m_Chart.m_rd == null)
            {
                this.m_uiAntiAliasLevel = uiAALevel;
                this.m_bRenderOptionsAlreadySetToDevice = false;
            }
            else
            {
                this.m_uiAntiAliasLevel = uiAALevel;
				
				if (uiOldLevel != this.m_uiAntiAliasLevel && ChartExtensions.IsValid(this.m_Chart, false) && this.m_Chart.m_rd != null)
				{
					this.m_Chart.FreeAllDrawData(false);
					this.m_Chart.Dispose3DSeriesGpuResources(ElvaRo.Common.InternalEnums.FreeDrawDataReason.EngineChanged); // ResetChart(Full) = FreeDeviceRecreateDirectXObjects(EngineChanged)
					this.m_Chart.m_rd.SetAntiAliasFactor(ref this.m_uiAntiAliasLevel);
					this.m_Chart.Invalidate();
				}
            }
        }

        /// <summary>
        /// Skips all work when the value is unchanged, unless bForce is set. The device is touched
        /// only while the chart's lmtbt is a View2D on a DirectX 11 device; there the QLAA flag is
        /// set true only for the QLAA type.
        /// </summary>
        private void Set_LineAAType2D_internal(LineAntiAliasingType lineAAType, bool bForce = false)
        {
            if (this.m_LineAAType2D != lineAAType || bForce)
            {
                this.m_LineAAType2D = lineAAType;
                if (this.m_Chart == null || this.m_Chart.m_rd == null)
                {
                    this.m_bRenderOptionsAlreadySetToDevice = false;
                    return;
                }
                if (this.m_Chart.lmtbt is View2D && this.m_Chart.m_rd != null && this.m_Chart.m_rd.GetDirectX() == 11)
                {
                    (this.m_Chart.m_rd as ElvaRo.RenderingEngine11.RenderingEngine11).QLAA = this.m_LineAAType2D == LineAntiAliasingType.QLAA;
                    this.m_Chart.CheckNonActivatedHandling();
                }
            }
        }

        /// <summary>
        /// Mirrors the 2D setter for any lmtbt that is not a View2D. Both setters write the same
        /// QLAA property, so when ChangeParentChartNode forces both, only the one matching the
        /// current view type writes it.
        /// </summary>
        private void Set_LineAAType3D_internal(LineAntiAliasingType lineAAType, bool bForce = false)
        {
            if (this.m_LineAAType3D != lineAAType || bForce)
            {
                this.m_LineAAType3D = lineAAType;
                if (this.m_Chart == null || this.m_Chart.m_rd == null)
                {
                    this.m_bRenderOptionsAlreadySetToDevice = false;
                    return;
                }
                if (!(this.m_Chart.lmtbt is View2D) && this.m_Chart.m_rd != null && this.m_Chart.m_rd.GetDirectX() == 11)
                {
                    (this.m_Chart.m_rd as ElvaRo.RenderingEngine11.RenderingEngine11).QLAA = this.m_LineAAType3D == LineAntiAliasingType.QLAA;
                    this.m_Chart.CheckNonActivatedHandling();
                }
            }
        }

        /// <summary>
        /// Applied to any RenderingEngine11 device regardless of view type; other device types
        /// receive nothing.
        /// </summary>
        private void Set_LineOffset_internal(PointDouble lineOffset, bool bForce = false)
        {
            if (this.m_LineOffset != lineOffset || bForce)
            {
                this.m_LineOffset = lineOffset;
                if (this.m_Chart == null || this.m_Chart.m_rd == null)
                {
                    this.m_bRenderOptionsAlreadySetToDevice = false;
                    return;
                }
                if (this.m_Chart.m_rd is ElvaRo.RenderingEngine11.RenderingEngine11)
                {
                    (this.m_Chart.m_rd as ElvaRo.RenderingEngine11.RenderingEngine11).LineOffset = this.m_LineOffset.PointDoubleToPointRD();
                    this.m_Chart.CheckNonActivatedHandling();
                }
            }
        }

        /// <summary>
        /// The new value is stored before the chart check, so it is kept for ChangeParentChartNode.
        /// The device is updated only when the value actually changed.
        /// </summary>
        private void SetVSync(bool bVSync)
        {
            bool bOldVSync = this.m_bVSync;
            this.m_bVSync = bVSync;
            if (this.m_Chart == null || this.m_Chart.m_viewXY == null || this.m_Chart.m_rd == null)
            {
                this.m_bRenderOptionsAlreadySetToDevice = false;
                return;
            }
            if (bOldVSync != this.m_bVSync)
            {
                this.m_Chart.ClearMarkerData(); // FreeAllSeriesDrawData() (ClearMarkerData, LanneRen.HintsAndNotices:99)
                this.m_Chart.m_rd.SetVSync(this.m_bVSync);
                this.m_Chart.CheckNonActivatedHandling();
            }
        }

        /// <summary>
        /// After the device gets the new quality, the reflective walk resets the text rectangle of
        /// every TitleBase reachable from the chart's public properties. The collected list only
        /// serves as the walk's visited set and is cleared straight away. A full repaint follows.
        /// </summary>
        private void SetTextRenderingQuality(FontsRenderingQuality fontsQuality)
        {
            FontsRenderingQuality oldQuality = this.m_fontsQuality;
            this.m_fontsQuality = fontsQuality;
            if (this.m_Chart == null || this.m_Chart.m_viewXY == null || this.m_Chart.m_rd == null)
            {
                this.m_bRenderOptionsAlreadySetToDevice = false;
                return;
            }
            if (oldQuality != this.m_fontsQuality)
            {
                this.m_Chart.HighqualityFontConflictCheck();
                this.m_Chart.m_rd.SetFontsQuality((ElvaRo.RenderingDefinitions.FontsRenderingQuality)this.m_fontsQuality);
                List<object> container = new List<object>(100000);
                GetDisposableObjects(this.m_Chart, container);
                container.Clear();
                this.m_Chart.FullRepaint();
            }
        }

        /// <summary>
        /// A supplied node is re-parented to this one. Null stays null unless m_bDesigning is set,
        /// in which case a fresh node is created.
        /// </summary>
        private void SetViewXYOptions(RenderOptionsViewXY renderOptionsViewXY)
        {
            this.m_renderOptionsViewXY = renderOptionsViewXY;
            if (this.m_renderOptionsViewXY != null)
                this.m_renderOptionsViewXY.ChangeParentChartNode(this);
            else if (m_bDesigning)
                InitRenderOptionsViewXY();
        }

        /// <summary>
        /// Flags lmtfq when the wanted value differs from what the device reports or from the
        /// previous value. With a device present, the flag is set to true afterwards even when
        /// nothing changed.
        /// </summary>
        private void SetForcedDeviceCreate(bool bForceDeviceCreate)
        {
            bool bOldValue = this.m_bForceDeviceCreateOnResize;
            this.m_bForceDeviceCreateOnResize = bForceDeviceCreate;
            if (this.m_Chart == null || this.m_Chart.m_viewXY == null || this.m_Chart.m_rd == null)
            {
                this.m_bRenderOptionsAlreadySetToDevice = false;
                return;
            }
            bool bUpdate = false;
            if (this.m_bForceDeviceCreateOnResize != this.m_Chart.m_rd.ForceRecreateDeviceOnResize() || bOldValue != this.m_bForceDeviceCreateOnResize)
            {
                this.m_Chart.lmtfq = true;
                bUpdate = true;
            }
            if (bUpdate)
                this.m_Chart.CheckNonActivatedHandling();
            this.m_bRenderOptionsAlreadySetToDevice = true;
        }
        #endregion


        #region Constructors
        public RenderOptionsCommon() :
            this(null) { }

        public RenderOptionsCommon(IChartNode chart) :
            this(chart, null) { }

        /// <summary>
        /// Session info is read first, then the ViewXY child is created. A non-null rdOptions then
        /// overrides the anti-alias level, V-Sync, D2D, device type and headless mode directly in
        /// the fields, bypassing the setters, so the device is not touched here.
        /// </summary>
        internal RenderOptionsCommon(IChartNode chart, RenderingSettings rdOptions)
            : base(chart)
        {
            GetCurrentSessionInfo();
            InitRenderOptionsViewXY();

            if (rdOptions != null)
            {
                this.m_uiAntiAliasLevel = rdOptions.AntiAliasLevel;
                this.m_bVSync = rdOptions.WaitforVSync;
                this.m_bD2DEnabled = rdOptions.D2DEnabled;
                this.m_deviceType = rdOptions.DeviceType;
                this.m_bHeadlessMode = rdOptions.HeadlessMode;
            }
        }

        /// <summary>
        /// The Process object is disposed right after its session id is read.
        /// </summary>
        private void GetCurrentSessionInfo()
        {
            using (Process currentProcess = Process.GetCurrentProcess())
            {
                m_bInService = currentProcess.SessionId == 0;
            }
        }

        /// <summary>
        /// Reflective walk over readable public instance properties. Getters that throw are
        /// skipped, strings are not walked, and every non-null value is recorded once, so shared or
        /// cyclic references are visited only once. Recursion goes only into IChartNode values, and
        /// into IChartNode elements of arrays and List&lt;T&gt; properties. Any error while
        /// handling a value is swallowed, so one failing property does not stop the walk.
        /// </summary>
        private void GetDisposableObjects(object owner, List<object> container)
        {
            if (owner == null || owner is string)
                return;

            PropertyInfo[] properties = owner.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public);
            foreach (PropertyInfo propInfo in properties)
            {
                if (propInfo.CanRead)
                {
                    object objValue;
                    try
                    {
                        objValue = propInfo.GetValue(owner, null);
                    }
                    catch
                    {
                        continue;
                    }
                    if (objValue != null)
                    {
                        try
                        {
                            Titles.TitleBase titleBase = objValue as Titles.TitleBase;
                            if (titleBase != null)
                                titleBase.m_rectText = RenderingDefinitions.RectangleRD.Empty;
                            if (container.Contains(objValue)) continue;
                            container.Add(objValue);

                            if (objValue.GetType().IsArray)
                            {
                                var objArray = objValue as Array;
                                foreach (var element in objArray)
                                {
                                    if (element is IChartNode)
                                        GetDisposableObjects(element, container);
                                }
                            }
                            else if (propInfo.PropertyType.IsGenericType && propInfo.PropertyType.GetGenericTypeDefinition() == typeof(List<>))
                            {
                                // Only the property's declared type is tested here. A List<T> held
                                // in a property typed as an interface or base type falls through
                                // to the IChartNode test instead.
                                var objList = objValue as System.Collections.IEnumerable;
                                foreach (var element in objList)
                                {
                                    if (element is IChartNode)
                                        GetDisposableObjects(element, container);
                                }
                            }
                            else if (objValue is IChartNode)
                                GetDisposableObjects(objValue, container);
                        }
                        catch
                        {
                            // Ignore
                        }
                    }
                }
            }
        }

        private void InitRenderOptionsViewXY()
        {
            this.m_renderOptionsViewXY = new RenderOptionsViewXY(this);
        }
        #endregion

        /// <summary>
        /// The child is disposed only on explicit disposal, but the reference is cleared in both
        /// cases.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.m_renderOptionsViewXY != null)
                this.m_renderOptionsViewXY.Dispose();
            this.m_renderOptionsViewXY = null;
            base.Dispose(disposing);
        }

        #region Internal methods
        /// <summary>
        /// True only when headless mode was requested, a chart exists, the device type is not None
        /// and device initialization succeeds. The checks short-circuit, so initialization is
        /// attempted only when the first three hold.
        /// </summary>
        bool EnableHeadlessMode()
        {
            return m_bHeadlessMode && m_Chart != null && m_deviceType != RendererDeviceType.None && m_Chart.InitializeRenderingDevice(false);
        }
        #endregion

        #region public methods
        /// <summary>
        /// Set subnode owners.
        /// </summary>
        [Description("Set subnode owners.")]
        internal override bool ChangeParentChartNode(IChartNodeInt newOwner)
        {
            // When the base call returns true, the session id is read again. The child's result is
            // ORed in, so true from either side is returned.
            bool bNewFields = base.ChangeParentChartNode(newOwner);
            if (bNewFields)
                GetCurrentSessionInfo();

            if (this.m_renderOptionsViewXY != null)
                bNewFields |= this.m_renderOptionsViewXY.ChangeParentChartNode(this);

            // Runs only while a change is pending. Stored values are compared with the device, and
            // the flag is then set so that later calls skip this block until a setter clears it
            // again.
            if (this.m_bRenderOptionsAlreadySetToDevice == false)
            {
                if (m_Chart != null && m_Chart.m_rd != null)
                {
                    bool deviceResetRequired = false;

                    #region Important: Set only values that are different.
                    // Changing or rechecking some of these makes the device to be reset, which is slow.
                    bool forceDeviceCreateOnResize = m_Chart.m_rd.ForceRecreateDeviceOnResize();

                    // The first mismatch decides. A reset only sets lmtfq and returns true,
                    // without re-sending V-Sync or line settings. For example, a device factor of
                    // 2 against a stored 4 gives a reset.
                    if (!m_deviceType.IsCompatibleDevice(m_Chart.m_rendererDeviceType))
                        deviceResetRequired = true;
                    else if (m_Chart.m_rd.AntiAliasFactor() != m_uiAntiAliasLevel)
                        deviceResetRequired = true;
                    else if ((int)m_Chart.m_rd.FontsQuality() != (int)m_fontsQuality)
                        deviceResetRequired = true;
                    else if (this.m_bForceDeviceCreateOnResize != forceDeviceCreateOnResize)
                        deviceResetRequired = true;

                    if (deviceResetRequired)
                    {
                        m_Chart.lmtfq = true;
                        bNewFields = true;
                    }
                    else
                    {
                        if (m_Chart.m_rd.VSync() != m_bVSync)
                        {
                            m_Chart.m_rd.SetVSync(m_bVSync);
                            if (!deviceResetRequired)
                                bNewFields = true;
                        }

                        #region renew some values
                        // Forced because each call passes the field's own value, which the
                        // unchanged check would otherwise skip.
                        Set_LineAAType2D_internal(m_LineAAType2D, true);
                        Set_LineAAType3D_internal(m_LineAAType3D, true);
                        Set_LineOffset_internal(m_LineOffset, true);
                        #endregion
                    }
                    #endregion

                    this.m_bRenderOptionsAlreadySetToDevice = true;
                }
                else if (m_Chart != null)
                    EnableHeadlessMode();
            }
            return bNewFields;
        }

        public override string ToString()
        {
            return "";
        }
        #endregion

        #region Public Properties

        [Description("Anti-aliasing factor. 0 and 1 = No anti-aliasing.")]
        public uint AntiAliasLevel
        {
            get { return this.m_uiAntiAliasLevel; }
            set
            {
                SetAALevel(value);
            }
        }

        [Description("Anti-aliasing type.")]
        public LineAntiAliasingType LineAAType2D
        {
            get { return this.m_LineAAType2D; }
            set
            {
                Set_LineAAType2D_internal(value, false);
            }
        }

        [Description("Anti-aliasing type.")]
        public LineAntiAliasingType LineAAType3D
        {
            get { return this.m_LineAAType3D; }
            set
            {
                Set_LineAAType3D_internal(value, false);
            }
        }

        [Description("Line offset.")]
        public PointDouble LineOffset
        {
            get { return this.m_LineOffset; }
            set
            {
                Set_LineOffset_internal(value, false);
            }
        }

        [Description("Determines if the D2D system is used or not. Text rendering does not work on DX11 without D2D. " +
            "This is intended only as Debug measure at this time, and the property will be removed later.")]
        public bool D2DEnabled
        {
            get { return m_bD2DEnabled; }
        }

        [Description("Fonts rendering quality.")]
        public FontsRenderingQuality FontsQuality
        {
            get { return this.m_fontsQuality; }
            set
            {
                SetTextRenderingQuality(value);
            }
        }

        [Description("Wait for next refresh, V-Sync.")]
        public bool WaitForVSync
        {
            get { return this.m_bVSync; }
            set
            {
                SetVSync(value);
            }
        }

        /// <summary>
        /// This setting and the two resize settings below only store the value, with no
        /// property-change notice and no device update.
        /// </summary>
        [Category("Chart")]
        [Description("Thread-safe rendering through parent control Invoke call.")]
        public bool InvokeRenderingInUIThread
        {
            get { return this.m_bThreadSafeUpdates; }
            set
            {
                this.m_bThreadSafeUpdates = value;
            }
        }

        [Description("Update chart always when resizing control.")]
        public bool UpdateOnResize
        {
            get { return this.m_bUpdateOnResize; }
            set
            {
                this.m_bUpdateOnResize = value;
            }
        }

        [Description("Update chart after this interval (ms) after resizing ends, if UpdateAlwaysOnResize is false.")]
        public int UpdateOnResizeTimeInterval
        {
            get { return this.m_iUpdateOnResizeTimeInterval; }
            set
            {
                this.m_iUpdateOnResizeTimeInterval = value;
            }
        }

        [Description("RemoteDeskTop graphics card ID.")]
        public int RemoteDesktopVendorId
        {
            get { return this.m_iRemoteDesktopVendorId; }
            set
            {
                this.m_iRemoteDesktopVendorId = value;
                ExecPropertyChanged(this, this, 0u, "");
            }
        }

        [Description("Rendering options for ViewXY.")]
        public RenderOptionsViewXY ViewXY
        {
            get { return this.m_renderOptionsViewXY; }
            set
            {
                SetViewXYOptions(value);
                ExecPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Reading can give true after setting false, because in session 0 the getter ORs in
        /// m_bInService. The setter stores the value, tells the chart through ibims, tries to bring
        /// up the device headless, then raises the change notice.
        /// </summary>
        [Description("Defines if the LanneRen expects to have a graphical interface or not. ")]
        public bool HeadlessMode
        {
            get { return m_bHeadlessMode || m_bInService; }
            set
            {
                this.m_bHeadlessMode = value;
                this.m_Chart?.ibims(value);
                EnableHeadlessMode();
                ExecPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Acts only when the value differs: lmtfq is flagged and the chart is fully repainted.
        /// </summary>
        [Description("Requested rendering device type.")]
        public RendererDeviceType DeviceType
        {
            get { return m_deviceType; }
            set
            {
                if (m_deviceType != value)
                {
                    m_deviceType = value;
                    if (m_Chart != null)
                    {
                        m_Chart.lmtfq = true;
                        m_Chart.FullRepaint();
                    }
                }
            }
        }

        [Description("Force device create on control resize. Some virtual machine environment require this to be set to true.")]
        public bool ForceDeviceCreateOnResize
        {
            get { return this.m_bForceDeviceCreateOnResize; }
            set
            {
                this.SetForcedDeviceCreate(value);
            }
        }

        /// <summary>
        /// Follows the same pattern as DeviceType: acts only on a change, then flags lmtfq and
        /// repaints.
        /// </summary>
        [Description("GPU preference setting.")]
        public GPUPreference GPUPreference
        {
            get { return m_gpuPreference; }
            set
            {
				if (this.m_gpuPreference != value)
				{
					this.m_gpuPreference = value;
					if (this.m_Chart != null)
					{
						this.m_Chart.lmtfq = true;
						this.m_Chart.FullRepaint();
					}
				}
            }
        }


        #region Common interface
        /// <summary>
        /// NaN throws ArgumentException. An equal value returns before recomputing, so the interval
        /// is refreshed only on real changes. Infinity is accepted and ends up as a 1 ms interval.
        /// </summary>
        private double FrameRateLimitValue
        {
            get { return this.m_dFrameRateLimitUI; }
            set
            {
                if (double.IsNaN(value))
                    throw new ArgumentException("Invalid frame rate limit.");
                if (this.m_dFrameRateLimitUI == value)
                    return;
                this.m_dFrameRateLimitUI = value;
                OnFrameRateLimit_changed();
            }
        }

        [Description("Maximum frames to present in second.")]
        public double FrameRateLimit
        {
            get { return this.FrameRateLimitValue; }
            set
            {
                this.FrameRateLimitValue = value;
            }
        }

        /// <summary>
        /// Changing it recomputes the interval, because the interval is non-zero only in
        /// LimitedFrameRate mode.
        /// </summary>
        [Description("Defines how / when chart is updated and new frames are rendered.")]
        public ChartUpdateTypes UpdateType
        {
            get { return this.m_eChartUpdateStyle; }
            set
            {
                if (this.m_eChartUpdateStyle != value)
                {
                    this.m_eChartUpdateStyle = value;
                    OnFrameRateLimit_changed();
                }
            }
        }

        /// <summary>
        /// With a positive limit in LimitedFrameRate mode, the interval is 1000 divided by the
        /// limit, truncated and kept at least 1: a limit of 60 gives 16, and 2000 gives 0.5, which
        /// becomes 1. A limit of 0 or below, or any other update type, gives 0.
        /// </summary>
        void OnFrameRateLimit_changed()
        {
            if (this.m_dFrameRateLimitUI > 0 && this.m_eChartUpdateStyle == ChartUpdateTypes.LimitedFrameRate)
            {
                // Convert to interval.
                this.m_iFrameRateLimitTimerInterval = (int)((double)1000.0 / this.m_dFrameRateLimitUI);
                if (this.m_iFrameRateLimitTimerInterval == 0)
                    this.m_iFrameRateLimitTimerInterval = 1;
            }
            else
            {
                // Disable.
                this.m_iFrameRateLimitTimerInterval = 0;
            }
        }

        #endregion


        #region XYRender Options

        /// <summary>
        /// Raises change flag 1024u, unlike the 0u used by RemoveOverlapBetweenLineSegments, and
        /// only when the value changes.
        /// </summary>
        [Obsolete("Not applicable.")]
        [Description("Use shader to render patterned lines.")]
        public bool UseShaderForLinePattern
        {
            get { return this.m_bUseShaderForLinePattern; }
            set
            {
                if (this.m_bUseShaderForLinePattern != value)
                {
                    this.m_bUseShaderForLinePattern = value;
                    ExecPropertyChanged(this, this, 1024u, "");
                }
            }
        }


        /// <summary>
        /// Backed by m_bUseStencilForLineRendering; the change notice is raised only when the value
        /// differs.
        /// </summary>
        [Description("Render line wide with single layer. Causes slowdown, but line overlapping itself does not cause color intensity increase on crossing section.")]
        public bool RemoveOverlapBetweenLineSegments
        {
            get { return this.m_bUseStencilForLineRendering; }
            set
            {
                if (this.m_bUseStencilForLineRendering != value)
                {
                    this.m_bUseStencilForLineRendering = value;
                    ExecPropertyChanged(this, this, 0u, "");
                }
            }
        }

        #endregion

        #endregion
    }
}
