/*
 * Holds a chart's rendering settings: anti-aliasing, line offset, font quality, V-Sync, device
 * type, headless mode, resize behaviour and frame rate. Each setter stores its value first. When
 * the chart or its m_rd is not there yet, the setter clears m_bRenderOptionsAlreadySetToDevice,
 * and SetNewParent later pushes the stored values to the device. Changes that the device can take
 * directly go through m_rd. For other changes, the chart's m_bUpdateRenderOptions is set so the
 * chart deals with them at its next update. A nested RenderOptionsViewXY is owned here and is
 * re-parented and disposed along with this object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;

using ElvaRo.WPF.Charting.Titles;
using ElvaRo.WPF.Charting.Views.ViewXY;
using ElvaRo.RenderingDefinitions;
namespace ElvaRo.WPF.Charting.Views
{
	/// <summary>
	/// View rendering options.
	/// </summary>
	[Serializable]
	[Description("View rendering options.")]
	public class RenderOptionsCommon: ChartNode
	{
		#region Constants
		/// <summary>
		/// The object's own defaults come from the field initialisers below.
		/// </summary>
		internal const FontsRenderingQuality m_DefaultFontsRenderQuality = FontsRenderingQuality.Mid;
		internal const bool m_DefaultD2DEnabled = true;
		private const double DefaultFrameRateLimit = 60d;
		internal const ChartUpdateTypes DefaultUpdateType = ChartUpdateTypes.Sync;
		#endregion

		#region Constructor / Destructor
		public RenderOptionsCommon()
			: this(null)
		{ }

		public RenderOptionsCommon(IChartNode chart)
			: this(chart, null)
		{ }

		internal RenderOptionsCommon(IChartNode _chart, RenderingSettings _renderingSettings)
			: base(_chart)
		{
			// Must run before any code reads HeadlessMode, because the getter ORs the session flag
			// into the result.
			CheckIfRunningInService();

			CreateViewXYOptions();

			// When given, these settings overwrite the field defaults. Anti-alias level and V-Sync
			// are stored raw here, without the setters' device calls or the 0-to-1 clamp.
			if (_renderingSettings != null)
			{
				// RenderingSettings is obsolete. Copy settings to this class.
				this.m_uiAntiAliasLevel = _renderingSettings.AntiAliasLevel;
				this.m_bVSync = _renderingSettings.WaitforVSync;
				this.m_bD2DEnabled = _renderingSettings.D2DEnabled;
				this.m_deviceType = _renderingSettings.DeviceType;
				this.m_bHeadlessMode = _renderingSettings.HeadlessMode;
			}
		}

		/// <summary>
		/// Windows runs services in session 0, so a process in that session counts as headless.
		/// </summary>
		private void CheckIfRunningInService()
		{
			using (Process process = Process.GetCurrentProcess())
			{
				this.m_bInService = process.SessionId == 0;
			}
		}

		private void CreateViewXYOptions()
		{
			this.m_renderOptionsViewXY = new RenderOptionsViewXY(this);
		}

		/// <summary>
		/// The XY options are disposed only on an explicit dispose, but the reference is dropped in
		/// both cases.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (m_renderOptionsViewXY != null)
					m_renderOptionsViewXY.Dispose();
			}
			m_renderOptionsViewXY = null;
			base.Dispose(disposing);
		}

		/// <summary>
		/// Creates a device only in headless mode, with a chart attached and a device type other
		/// than None. In every other case it returns false without calling the chart.
		/// </summary>
		private bool TryInitializeDevice()
		{
			return m_bHeadlessMode == true && m_Chart != null && m_deviceType != RendererDeviceType.None ? m_Chart.InitializeRenderingDevice(false) : false;
		}
		#endregion

		#region Other Methods
		/// <summary>
		/// Stores the level with no clamp and no device call. Compare SetAntiAliasLevel.
		/// </summary>
		internal void SetAntiAliasLevelInternal(uint level)
		{
			m_uiAntiAliasLevel = level;
		}

		/// <summary>
		/// The level is unsigned, so the "&lt;= 0" test only catches 0, which becomes 1. Without a
		/// chart, view or device, the value is just stored and flagged for SetNewParent to apply.
		/// </summary>
		private void SetAntiAliasLevel(uint level)
		{
			uint oldLevel = m_uiAntiAliasLevel;
			if (level <= 0)
				level = 1;

			if (m_Chart == null || m_Chart.m_viewXY == null || m_Chart.m_rd == null)
			{
				m_uiAntiAliasLevel = level;
				m_bRenderOptionsAlreadySetToDevice = false;
				return;
			}

			m_uiAntiAliasLevel = level;
			// Only a real change on a valid chart reaches the device. The draw data and resources
			// are released first because they depend on the old anti-alias factor.
			if (oldLevel != m_uiAntiAliasLevel && ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false) && m_Chart.m_rd != null)
			{
				m_Chart.FreeDrawData(false);
				m_Chart.ReleaseDrawResources(ElvaRo.Common.InternalEnums.FreeDrawDataReason.EngineChanged);
				// The field is passed by ref, so whatever the device writes back becomes the
				// stored level.
				m_Chart.m_rd.SetAntiAliasFactor(ref m_uiAntiAliasLevel);
				m_Chart.InvalidateVisual();
			}
		}

		/// <summary>
		/// force re-applies an unchanged value; SetNewParent uses it. The device flag is touched
		/// only while a View2D is active and GetDirectX reports 11. QLAA is switched on only for
		/// the QLAA type.
		/// </summary>
		private void SetLineAAType2D(LineAntiAliasingType type, bool force = false)
		{
			if (m_LineAAType2D != type || force)
			{
				m_LineAAType2D = type;
				if (m_Chart == null || m_Chart.m_rd == null)
				{
					m_bRenderOptionsAlreadySetToDevice = false;
					return;
				}
				if (m_Chart.ActiveView is View2D && m_Chart.m_rd != null && m_Chart.m_rd.GetDirectX() == 11)
				{
					(m_Chart.m_rd as global::ElvaRo.RenderingEngine11.RenderingEngine11).QLAA = m_LineAAType2D == LineAntiAliasingType.QLAA;
					m_Chart.RequestInvalidate();
				}
			}
		}

		/// <summary>
		/// Mirrors SetLineAAType2D, but acts only when the active view is not a View2D.
		/// </summary>
		private void SetLineAAType3D(LineAntiAliasingType type, bool force = false)
		{
			if (m_LineAAType3D != type || force)
			{
				m_LineAAType3D = type;
				if (m_Chart == null || m_Chart.m_rd == null)
				{
					m_bRenderOptionsAlreadySetToDevice = false;
					return;
				}
				if (!(m_Chart.ActiveView is View2D) && m_Chart.m_rd != null && m_Chart.m_rd.GetDirectX() == 11)
				{
					(m_Chart.m_rd as global::ElvaRo.RenderingEngine11.RenderingEngine11).QLAA = m_LineAAType3D == LineAntiAliasingType.QLAA;
					m_Chart.RequestInvalidate();
				}
			}
		}

		/// <summary>
		/// Sends the offset (default 0.5, 0.5) to the device after converting it with ToRD. Only a
		/// RenderingEngine11 instance receives it.
		/// </summary>
		private void SetLineOffset(PointDouble offset, bool force = false)
		{
			if (m_LineOffset != offset || force)
			{
				m_LineOffset = offset;
				if (m_Chart == null || m_Chart.m_rd == null)
				{
					m_bRenderOptionsAlreadySetToDevice = false;
					return;
				}
				if (m_Chart.m_rd is global::ElvaRo.RenderingEngine11.RenderingEngine11)
				{
					(m_Chart.m_rd as global::ElvaRo.RenderingEngine11.RenderingEngine11).LineOffset = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToRD(m_LineOffset);
					m_Chart.RequestInvalidate();
				}
			}
		}

		/// <summary>
		/// When the value changes, the views' draw data is freed before the device switches V-Sync.
		/// </summary>
		private void SetVSync(bool vsync)
		{
			bool oldVSync = m_bVSync;
			m_bVSync = vsync;
			if (m_Chart == null || m_Chart.m_viewXY == null || m_Chart.m_rd == null)
			{
				m_bRenderOptionsAlreadySetToDevice = false;
				return;
			}
			if (oldVSync != m_bVSync)
			{
				m_Chart.FreeViewsDrawData();
				m_Chart.m_rd.SetVSync(m_bVSync);
				m_Chart.RequestInvalidate();
			}
		}

		/// <summary>
		/// When quality changes, the chart first checks for a font conflict. The enum is then cast
		/// to the rendering-definitions type for the device. Last, every title's measured rectangle
		/// is cleared so that text is measured again on the full repaint.
		/// </summary>
		private void SetFontsQuality(FontsRenderingQuality quality)
		{
			FontsRenderingQuality oldQuality = m_fontsQuality;
			m_fontsQuality = quality;
			if (m_Chart == null || m_Chart.m_viewXY == null || m_Chart.m_rd == null)
			{
				m_bRenderOptionsAlreadySetToDevice = false;
				return;
			}
			if (oldQuality != m_fontsQuality)
			{
				m_Chart.HighqualityFontConflictCheck();
				m_Chart.m_rd.SetFontsQuality((global::ElvaRo.RenderingDefinitions.FontsRenderingQuality)m_fontsQuality);
				// The visited list is pre-sized and serves only to stop this single walk from
				// visiting the same object twice.
				List<object> visited = new List<object>(100000);
				ResetTitleRectangles(m_Chart, visited);
				visited.Clear();
				m_Chart.FullRepaint();
			}
		}

		/// <summary>
		/// Assigning null makes a fresh default RenderOptionsViewXY. A non-null instance is
		/// re-parented to this object.
		/// </summary>
		private void SetViewXYOptions(RenderOptionsViewXY options)
		{
			m_renderOptionsViewXY = options;
			if (m_renderOptionsViewXY != null)
			{
				m_renderOptionsViewXY.SetNewParent(this);
				return;
			}
			CreateViewXYOptions();
		}

		/// <summary>
		/// An update is requested if the new value differs from the old one or from what the device
		/// reports through ForceRecreateDeviceOnResize. The options count as applied afterwards
		/// either way.
		/// </summary>
		private void SetForceDeviceCreateOnResize(bool force)
		{
			bool oldForce = m_bForceDeviceCreateOnResize;
			m_bForceDeviceCreateOnResize = force;
			if (m_Chart == null || m_Chart.m_viewXY == null || m_Chart.m_rd == null)
			{
				m_bRenderOptionsAlreadySetToDevice = false;
				return;
			}

			bool requireUpdate = false;
			if (m_bForceDeviceCreateOnResize != m_Chart.m_rd.ForceRecreateDeviceOnResize() || oldForce != m_bForceDeviceCreateOnResize)
			{
				m_Chart.m_bUpdateRenderOptions = true;
				requireUpdate = true;
			}
			if (requireUpdate)
				m_Chart.RequestInvalidate();

			m_bRenderOptionsAlreadySetToDevice = true;
		}

		/// <summary>
		/// Clears the cached rectangles of titles found under the given node.
		/// </summary>
		private void ResetTitleRectangles(object node, List<object> visited)
		{
			// Walks every readable public instance property by reflection. Strings are skipped
			// because they are not nodes.
			if (node == null || node is string)
				return;

			foreach (PropertyInfo property in node.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
			{
				if (!property.CanRead)
					continue;

				object value;
				try
				{
					// Indexed properties and getters that throw end up in this catch and are
					// skipped.
					value = property.GetValue(node, null);
				}
				catch
				{
					continue;
				}
				if (value == null)
					continue;

				try
				{
					// A title's rectangle is cleared even when the title was reached before. Only
					// the recursion is guarded by visited, which stops cycles from looping.
					TitleBase title = value as TitleBase;
					if (title != null)
						title.m_rectTextMeasured = ElvaRo.RenderingDefinitions.RectangleRD.Empty;

					if (visited.Contains(value))
						continue;
					visited.Add(value);

					// Arrays and properties declared as List<T> are walked item by item, but only
					// IChartNode items are descended into. Any exception further down is swallowed
					// so the walk can go on.
					if (value.GetType().IsArray)
					{
						foreach (object item in (Array)value)
						{
							if (item is IChartNode)
								ResetTitleRectangles(item, visited);
						}
					}
					else if (property.PropertyType.IsGenericType && property.PropertyType.GetGenericTypeDefinition() == typeof(List<>))
					{
						foreach (object item in (IEnumerable)value)
						{
							if (item is IChartNode)
								ResetTitleRectangles(item, visited);
						}
					}
					else if (value is IChartNode)
					{
						ResetTitleRectangles(value, visited);
					}
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Set subnode owners.
		/// </summary>
		[Description("Set subnode owners.")]
		internal override bool SetNewParent(IChartNodeInt _owner)
		{
			// If the base reports a parent change, the session check runs again, since the node
			// may now be used in a different process context.
			bool result = base.SetNewParent(_owner);

			// Check if running as a service
			if (result)
				CheckIfRunningInService();

			// ViewXY rendering options...
			if (m_renderOptionsViewXY != null)
				result |= m_renderOptionsViewXY.SetNewParent(this);

			// Check if settings should be applied to active rendering device...
			if (!m_bRenderOptionsAlreadySetToDevice)
			{
				// When a device exists, a change in device type, anti-alias factor, font quality
				// or force-recreate flag cannot be applied directly. It is handed to the chart
				// through m_bUpdateRenderOptions. Otherwise V-Sync is set directly, and the line
				// settings are forced through their setters.
				if (m_Chart != null && m_Chart.m_rd != null)
				{
					bool requireDeviceRebuild = false;
					bool dx11SharedDeviceEnabled = m_Chart.m_rd.ForceRecreateDeviceOnResize();

					// Check cases where device requires re-construct...
					if (!LightningChart.IsDeviceTypeIncluded(m_deviceType, m_Chart.ActiveDeviceType))
						requireDeviceRebuild = true;
					else if (m_Chart.m_rd.AntiAliasFactor() != m_uiAntiAliasLevel)
						requireDeviceRebuild = true;
					else if ((int)m_Chart.m_rd.FontsQuality() != (int)m_fontsQuality)
						requireDeviceRebuild = true;
					else if (m_bForceDeviceCreateOnResize != dx11SharedDeviceEnabled)
						requireDeviceRebuild = true;

					if (requireDeviceRebuild)
					{
						m_Chart.m_bUpdateRenderOptions = true;
						result = true;
					}
					else
					{
						#region Apply New Settings
						// Check settings that does not require device re-construct...
						if (m_Chart.m_rd.VSync() != m_bVSync)
						{
							m_Chart.m_rd.SetVSync(m_bVSync);
							if (!requireDeviceRebuild)
								result = true;
						}
						SetLineAAType2D(m_LineAAType2D, true);
						SetLineAAType3D(m_LineAAType3D, true);
						SetLineOffset(m_LineOffset, true);
						#endregion
					}
					// Marked as applied even after a rebuild request, so the comparison does not
					// run again on the next re-parent.
					m_bRenderOptionsAlreadySetToDevice = true;
				}
				else if (m_Chart != null)
					TryInitializeDevice();	// Try to create device from scratch, if possible...
			}
			return result;
		}
		/// <summary>
		/// Backs FrameRateLimit. NaN is the only value that is not equal to itself, so it is
		/// rejected. Setting the current value again does nothing.
		/// </summary>
		double FrameRateLimitValue
		{
			get
			{
				return m_dFrameRateLimitUI;
			}
			set
			{
				if (value != value)
					throw new ArgumentException("NaN is not allowed"); 

				if (m_dFrameRateLimitUI == value)
					return; 

				m_dFrameRateLimitUI = value;

				UpdateFrameInterval();
			}
		}

		/// <summary>
		/// A frame interval is kept only for LimitedFrameRate with a positive limit; otherwise it
		/// is 0. Example: 60 gives 1000/60 = 16.67, truncated to 16 ms. 2000 gives 0.5, truncated
		/// to 0, then raised to 1 ms.
		/// </summary>
		private void UpdateFrameInterval()
		{
			if (m_dFrameRateLimitUI > 0.0 && m_eChartUpdateStyle == ChartUpdateTypes.LimitedFrameRate)
			{
				m_iTimerMillisecondsBetweenFrame = (int)(1000.0 / m_dFrameRateLimitUI);
				if (m_iTimerMillisecondsBetweenFrame == 0)
					m_iTimerMillisecondsBetweenFrame = 1;
			}
			else
				m_iTimerMillisecondsBetweenFrame = 0;
		}
		#endregion

		public override string ToString()
		{
			return "";
		}

		#region Public Properties

		/// <summary>
		/// Set through SetAntiAliasLevel, which turns 0 into 1 and rebuilds the draw resources when
		/// the level changes.
		/// </summary>
		[Description("Anti-aliasing factor. 0 and 1 = No anti-aliasing.")]
		public uint AntiAliasLevel
		{
			get
			{
				return m_uiAntiAliasLevel;
			}
			set
			{
				SetAntiAliasLevel(value);
			}
		}
		[Description("Anti-aliasing type.")]
		public LineAntiAliasingType LineAAType2D
		{
			get
			{
				return m_LineAAType2D;
			}
			set
			{
				SetLineAAType2D(value, false);
			}
		}
		[Description("Anti-aliasing type.")]
		public LineAntiAliasingType LineAAType3D
		{
			get
			{
				return m_LineAAType3D;
			}
			set
			{
				SetLineAAType3D(value, false);
			}
		}
		[Description("Line offset.")]
		public PointDouble LineOffset
		{
			get
			{
				return m_LineOffset;
			}
			set
			{
				SetLineOffset(value, false);
			}
		}
		[Description("Fonts rendering quality.")]
		public FontsRenderingQuality FontsQuality
		{
			get
			{
				return m_fontsQuality;
			}
			set
			{
				SetFontsQuality(value);
			}
		}
		/// <summary>
		/// Read-only. It is set only from RenderingSettings in the constructor.
		/// </summary>
		[Description("Determines if the D2D system is used or not. Text rendering does not work on DX11 without D2D. This is intended only as Debug measure at this time, and the property will be removed later.")]
		public bool D2DEnabled
		{
			get
			{
				return m_bD2DEnabled;
			}
		}
		[Description("Wait for next refresh, V-Sync.")]
		public bool WaitForVSync
		{
			get
			{
				return m_bVSync;
			}
			set
			{
				SetVSync(value);
			}
		}
		/// <summary>
		/// Stored only; this class does not read it.
		/// </summary>
		[Category("Chart")]
		[Description("Thread-safe rendering through parent control Invoke call.")]
		public bool InvokeRenderingInUIThread
		{
			get
			{
				return m_bThreadSafeUpdates;
			}
			set
			{
				m_bThreadSafeUpdates = value;
			}
		}
		[Description("Update chart always when resizing control.")]
		public bool UpdateOnResize
		{
			get
			{
				return m_bUpdateOnResize;
			}
			set
			{
				m_bUpdateOnResize = value;
			}
		}
		[Description("Update chart after this interval (ms) after resizing ends, if UpdateAlwaysOnResize is false.")]
		public int UpdateOnResizeTimeInterval
		{
			get
			{
				return m_iUpdateOnResizeTimeInterval;
			}
			set
			{
				m_iUpdateOnResizeTimeInterval = value;
			}
		}
		[Description("RemoteDeskTop graphics card ID.")]
		public int RemoteDesktopVendorId
		{
			get
			{
				return m_iRemoteDesktopVendorId;
			}
			set
			{
				m_iRemoteDesktopVendorId = value;
				OnPropertyChanged(this, this, 0u, "");
			}
		}

		[Description("Rendering options for ViewXY.")]
		public RenderOptionsViewXY ViewXY
		{
			get
			{
				return m_renderOptionsViewXY;
			}
			set
			{
				SetViewXYOptions(value);

				OnPropertyChanged(this, this, 0u, "");
			}
		}

		/// <summary>
		/// Reads true when set by the caller or when the process runs in session 0. A value of
		/// false may therefore still read as true.
		/// </summary>
		[Description("Defines if the LightningChart expects to have a graphical interface or not. ")]
		public bool HeadlessMode
		{
			get
			{
				return this.m_bHeadlessMode || this.m_bInService;
			}
			set
			{
				this.m_bHeadlessMode = value;
				if (this.m_Chart != null)
					this.m_Chart.SetHeadlessMode(value);

				// Called after the chart is told, so a device can be created right away in
				// headless mode.
				TryInitializeDevice();

				OnPropertyChanged(this, this, 0u, "");
			}
		}

		[Description("Requested rendering device type.")]
		public RendererDeviceType DeviceType
		{
			get
			{
				return m_deviceType;
			}
			// Only a real change with a valid chart and device flags the chart's render options
			// for update and forces a full repaint.
			set
			{
				if (m_deviceType != value)
				{
					m_deviceType = value;
					if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false) && this.m_Chart.m_rd != null)
					{
						this.m_Chart.m_bUpdateRenderOptions = true;
						this.m_Chart.FullRepaint();
					}
				}
			}
		}
		[Description("Force device create on control resize. Some virtual machine environment require this to be set to true.")]
		public bool ForceDeviceCreateOnResize
		{
			get
			{
				return this.m_bForceDeviceCreateOnResize;
			}
			set
			{
				SetForceDeviceCreateOnResize(value);
			}
		}
		/// <summary>
		/// Same change handling as DeviceType.
		/// </summary>
		[Description("GPU preference setting.")]
		public GPUPreference GPUPreference
		{
			get
			{
				return this.m_gpuPreference;
			}
			set
			{
				if (m_gpuPreference != value)
				{
					m_gpuPreference = value;
					if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false) && this.m_Chart.m_rd != null)
					{
						this.m_Chart.m_bUpdateRenderOptions = true;
						this.m_Chart.FullRepaint();
					}
				}
			}
		}
		[Description("Maximum frames to present in second.")]
		public double FrameRateLimit
		{
			get
			{
				return FrameRateLimitValue;
			}
			set
			{
				FrameRateLimitValue = value;
			}
		}

		[Description("Defines how / when chart is updated and new frames are rendered.")]
		public ChartUpdateTypes UpdateType
		{
			get
			{
				return m_eChartUpdateStyle;
			}
			set
			{
				// Changing the style recomputes the frame interval, because it is nonzero only for
				// LimitedFrameRate.
				if (m_eChartUpdateStyle != value)
				{
					m_eChartUpdateStyle = value;
					UpdateFrameInterval();
				}
			}
		}

		[Description("Use shader to render patterned lines.")]
		public bool UseShaderForLinePattern
		{
			get
			{
				return m_bUseShaderForLinePattern;
			}
			set
			{
				if (this.m_bUseShaderForLinePattern != value)
				{
					this.m_bUseShaderForLinePattern = value;
					OnPropertyChanged(this, this, 1024u, "");
				}
			}
		}
		#endregion

		#region Internal Properties
		
		/// <summary>
		/// Milliseconds between frames as worked out by UpdateFrameInterval; 0 means no
		/// limited-rate timing.
		/// </summary>
		internal int TimerMillisecondsBetweenFrame { get { return m_iTimerMillisecondsBetweenFrame; } }
		#endregion

		#region Internal Members
		internal LineAntiAliasingType m_LineAAType3D;
		internal bool m_bThreadSafeUpdates;
		internal int m_iRemoteDesktopVendorId;
		internal RenderOptionsViewXY m_renderOptionsViewXY;
		internal RendererDeviceType m_deviceType;
		internal bool m_bForceDeviceCreateOnResize;
		private bool m_bHeadlessMode;
		private bool m_bInService;
		[NonSerialized]
		private int m_iTimerMillisecondsBetweenFrame;
		private ChartUpdateTypes m_eChartUpdateStyle;
		/// <summary>
		/// False means the values stored here have not reached the device yet, so SetNewParent will
		/// compare and apply them.
		/// </summary>
		internal bool m_bRenderOptionsAlreadySetToDevice;
		internal bool m_bVSync;
		/// <summary>
		/// Default anti-alias level of 4. AntiAliasLevel never sets a level below 1.
		/// </summary>
		internal uint m_uiAntiAliasLevel = 4u;
		internal LineAntiAliasingType m_LineAAType2D = LineAntiAliasingType.ALAA;
		internal FontsRenderingQuality m_fontsQuality = FontsRenderingQuality.Mid;
		internal PointDouble m_LineOffset = new PointDouble(0.5, 0.5);
		internal bool m_bUpdateOnResize = true;
		internal int m_iUpdateOnResizeTimeInterval = 1000;
		internal bool m_bD2DEnabled = true;
		internal GPUPreference m_gpuPreference = ElvaRo.WPF.Charting.GPUPreference.PreferHighPerformanceGraphics;
		internal bool m_bUseShaderForLinePattern = true;
		private double m_dFrameRateLimitUI = 60d;
		#endregion
	}
}
