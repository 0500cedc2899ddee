using System;
using System.ComponentModel;
using ElvaRo.WPF.Charting.TypeConverters;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.Charting.Views.ViewXY
{
	/// <summary>
	/// Contains zoom, pan related options for ViewXY.
	/// </summary>
	[
	Serializable,
	TypeConverter(typeof(GeneralTypeConverter)), 
	Description("Zoom, pan options for ViewXY.")
	]
	public class ZoomPanOptions : ZoomPanOptionsBase
	{
		#region --- Private fields ---
 
		// Auto Y fit options.
		internal AutoYFit m_autoYFit;
		// Aspect ratio options.
		internal AspectRatioOptions m_aspectRatio;
		// Ignore zeros in logarithmic view fit?
		internal bool m_bIgnoreZerosInLogFit;
		// Device wheel zooming.
		internal WheelZooming m_mouseWheelZooming = WheelZooming.HorizontalAndVertical;
		// Rectangle zoom mode.
		internal RectangleZoomMode m_rectangleZoomMode = RectangleZoomMode.HorizontalAndVertical;
		// Alt key enable?
		internal bool m_bAltEnabled = true;
		// Shift key enable?
		internal bool m_bShiftEnabled = true;
		// Ctrl key enable?
		internal bool m_bCtrlEnabled = true;
		// Multi-touch zoom enabled.
		internal bool m_bMultiTouchZoomEnabled = true;
		// Multi-touch pan enabled.
		internal bool m_bMultiTouchPanEnabled = true;
		// Multi-touch zoom direction.
		internal MultiTouchZoomDirection m_multiTouchZoomDirection;
		// Touch sensitivity.
		internal double m_dMultiTouchSensitivity = 2.0;
		// Link rectangle zooming of Y axes?
		internal bool m_bRectangleZoomUnitsLinkYAxes;
		// Rectangle zoom limit inside graph?
		internal bool m_bRectangleZoomLimitInsideGraph;
		// Pan direction.
		internal PanDirection m_panDirection = PanDirection.Both;
		// Behaviour when other point is right or top of the other point.
		internal RightToLeftZoomActionXY m_rightToLeftZoomAction = RightToLeftZoomActionXY.ZoomToFit;
		// View fit margin.
		internal int m_iViewFitYMarginPixels;
		// User interactive device wheel action on axis.
		internal AxisWheelAction m_mouseWheelAction = AxisWheelAction.Pan;
		
		#endregion


		#region --- Public constructor ---

		/// <summary>
		/// Constructor.
		/// </summary>
		public ZoomPanOptions() : this(null)
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		[Description("Constructor.")]
		public ZoomPanOptions(ViewXY owner) : base(owner)
		{
			// Both sub-option objects exist once construction finishes, so the AutoYFit and
			// AspectRatioOptions getters return non-null before any setter runs.
			this.Initialize();
		}
		
		#endregion


		#region --- Private constructor methods ---

		// Constructor.
		private void Initialize()
		{
			this.CreateDefaultAspectRatio();
			this.CreateDefaultAutoYFit();
		}
		
		#endregion


		#region --- Internal methods ---

		/// <summary>
		/// Set subnode owners.
		/// </summary>
		[Description("Set subnode owners.")]
		internal override bool SetNewParent(IChartNodeInt owner)
		{
			// The result is true if the base owner, either sub-node's owner, or a replaced default
			// changed. A null sub-node is rebuilt here rather than left null.
			bool flag = base.SetNewParent(owner);
			if (this.m_autoYFit != null)
			{
				flag |= this.m_autoYFit.SetNewParent(this);
			}
			else
			{
				this.CreateDefaultAutoYFit();
				// A newly created default counts as a change even though its own SetOwner was
				// never called.
				flag = true;
			}
			if (this.m_aspectRatio != null)
			{
				flag |= this.m_aspectRatio.SetNewParent(this);
			}
			else
			{
				this.CreateDefaultAspectRatio();
				flag = true;
			}
			return flag;
		}
		
		#endregion


		#region --- Protected methods ---

		// Called when object is disposed.
		protected override void Dispose(bool disposing)
		{
			// Children are disposed only on the managed path, but both references are cleared on
			// either path so this object stops referring to them.
			if (disposing)
			{
				if (this.m_autoYFit != null)
				{
					this.m_autoYFit.Dispose();
				}
				if (this.m_aspectRatio != null)
				{
					this.m_aspectRatio.Dispose();
				}
			}
			this.m_autoYFit = null;
			this.m_aspectRatio = null;
			base.Dispose(disposing);
		}
		
		#endregion


		#region --- Private methods ---

		// Create and add default autofit.
		private void CreateDefaultAutoYFit()
		{
			// The previous instance is disposed before it is replaced, so repeated calls do not
			// keep earlier ones alive.
			if (this.m_autoYFit != null)
			{
				this.m_autoYFit.Dispose();
			}
			this.m_autoYFit = new AutoYFit(this);
			// Defaults are: disabled, applied to selected Y axes rather than all of them, and an
			// update interval of 100.
			this.m_autoYFit.m_bEnabled = false;
			this.m_autoYFit.m_bTargetAllYAxes = false;
			this.m_autoYFit.m_uiUpdateIntervalMs = 100u;
		}

		// Create and add default aspect ratio options.
		private void CreateDefaultAspectRatio()
		{
			if (this.m_aspectRatio != null)
			{
				this.m_aspectRatio.Dispose();
			}
			this.m_aspectRatio = new AspectRatioOptions(this);
		}

		// Auto Y fit.
		private void SetAutoYFit(AutoYFit autoYFit)
		{
			// Setting the same instance again does not dispose it. Only a different, previously
			// held instance is disposed.
			if (this.m_autoYFit != null && this.m_autoYFit != autoYFit)
			{
				this.m_autoYFit.Dispose();
			}
			this.m_autoYFit = autoYFit;
			if (this.m_autoYFit != null)
			{
				this.m_autoYFit.SetNewParent(this);
				return;
			}
			// A null value becomes a fresh default, so the property never stays null after a set.
			this.CreateDefaultAutoYFit();
		}

		// Aspect ratio options.
		private void SetAspectRatioOptions(AspectRatioOptions aspectRatio)
		{
			// This follows the same rule as SetAutoYFit: a reassigned same instance survives, and
			// null falls back to a default.
			if (this.m_aspectRatio != null && this.m_aspectRatio != aspectRatio)
			{
				this.m_aspectRatio.Dispose();
			}
			this.m_aspectRatio = aspectRatio;
			if (this.m_aspectRatio != null)
			{
				this.m_aspectRatio.SetNewParent(this);
				return;
			}
			this.CreateDefaultAspectRatio();
		}

		// Is rectangle zoom about zoom origin?
		internal bool IsRectangleZoomAboutOrigin()
		{
			// Only the three About...ZoomOrigin modes count. Plain Horizontal, Vertical and
			// HorizontalAndVertical return false.
			switch (this.m_rectangleZoomMode)
			{
			case RectangleZoomMode.AboutXYZoomOrigin:
			case RectangleZoomMode.AboutXAxisZoomOrigin:
			case RectangleZoomMode.AboutYAxisZoomOrigin:
				return true;
			default:
				return false;
			}
		}

		// Is rectange zoom horizontal?
		internal bool IsRectangleZoomHorizontal()
		{
			// This is true only for plain Horizontal. AboutXAxisZoomOrigin also zooms horizontally
			// but returns false here.
			return this.m_rectangleZoomMode == RectangleZoomMode.Horizontal;
		}

		// Get rid of origin related modes.
		private RectangleZoomMode GetRectangleZoomModeWithoutOrigin()
		{
			// Each mode maps to its axis family without the origin flag. For example,
			// AboutYAxisZoomOrigin becomes Vertical. Unknown values fall back to
			// HorizontalAndVertical.
			switch (this.m_rectangleZoomMode)
			{
			case RectangleZoomMode.Horizontal:
			case RectangleZoomMode.AboutXAxisZoomOrigin:
				return RectangleZoomMode.Horizontal;
			case RectangleZoomMode.Vertical:
			case RectangleZoomMode.AboutYAxisZoomOrigin:
				return RectangleZoomMode.Vertical;
			case RectangleZoomMode.HorizontalAndVertical:
			case RectangleZoomMode.AboutXYZoomOrigin:
				return RectangleZoomMode.HorizontalAndVertical;
			default:
				return RectangleZoomMode.HorizontalAndVertical;
			}
		}

		// Set addition of about origin to current value.
		private void SetRectangleZoomModeAboutOrigin(RectangleZoomMode mode, bool aboutOrigin)
		{
			// The mode is expected to be one of the three plain modes. Any other value leaves
			// m_rectangleZoomMode unchanged, but the check below still runs. For example,
			// (Vertical, true) gives AboutYAxisZoomOrigin.
			switch (mode)
			{
			case RectangleZoomMode.Horizontal:
				if (aboutOrigin)
				{
					this.m_rectangleZoomMode = RectangleZoomMode.AboutXAxisZoomOrigin;
				}
				else
				{
					this.m_rectangleZoomMode = RectangleZoomMode.Horizontal;
				}
				break;
			case RectangleZoomMode.Vertical:
				if (aboutOrigin)
				{
					this.m_rectangleZoomMode = RectangleZoomMode.AboutYAxisZoomOrigin;
				}
				else
				{
					this.m_rectangleZoomMode = RectangleZoomMode.Vertical;
				}
				break;
			case RectangleZoomMode.HorizontalAndVertical:
				if (aboutOrigin)
				{
					this.m_rectangleZoomMode = RectangleZoomMode.AboutXYZoomOrigin;
				}
				else
				{
					this.m_rectangleZoomMode = RectangleZoomMode.HorizontalAndVertical;
				}
				break;
			}
			this.CheckRectangleZoomMode();
		}

		// Rectangle zoom mode related checks.
		internal void CheckRectangleZoomMode()
		{
			// Active aspect ratio combined with single-axis rectangle zoom only produces an
			// information message; the mode itself is kept. The About-origin single-axis modes are
			// not reported.
			if (this.m_aspectRatio != null && this.m_aspectRatio.m_aspectRatio != ViewAspectRatio.Off)
			{
				switch (this.m_rectangleZoomMode)
				{
				case RectangleZoomMode.Horizontal:
				case RectangleZoomMode.Vertical:
					// Without a parent chart, the mismatch passes silently.
					if (this.m_Chart != null)
					{
						this.m_Chart.OnChartMessage(MessageSeverity.Information, MessageType.InvalidPropertySetting, this, StringTable.Get(291), null, false, null);
					}
					break;
				}
			}
		}
		
		#endregion


		#region --- Public properties ---

		/// <summary>
		/// Auto Y fit options.
		/// </summary>
		[
		Description("Auto Y fit options.")
		]
		public AutoYFit AutoYFit
		{
			get
			{
				return this.m_autoYFit;
			}
			set
			{
				this.SetAutoYFit(value);
			}
		}

		/// <summary>
		/// Aspect ratio options.
		/// </summary>
		[
		Description("Aspect ratio options.")
		]
		public AspectRatioOptions AspectRatioOptions
		{
			get
			{
				return this.m_aspectRatio;
			}
			set
			{
				this.SetAspectRatioOptions(value);
				// Unlike the AutoYFit setter, this one raises a change notification after the new
				// options are attached.
				this.OnPropertyChanged(this, this, 0U, "");
			}
		}

		/// <summary>
		/// Device wheel zooming.
		/// </summary>
		[Description("Device wheel zooming.")]
		public WheelZooming WheelZooming
		{
			get
			{
				return this.m_mouseWheelZooming;
			}
			set
			{
				this.m_mouseWheelZooming = value;
			}
		}

		/// <summary>
		/// Alt-key enabled.
		/// </summary>
		[Description("Alt-key enabled.")]
		public virtual bool AltEnabled
		{
			get
			{
				return this.m_bAltEnabled;
			}
			set
			{
				this.m_bAltEnabled = value;
			}
		}

		/// <summary>
		/// Shift-key enabled.
		/// </summary>
		[Description("Shift-key enabled.")]
		public bool ShiftEnabled
		{
			get
			{
				return this.m_bShiftEnabled;
			}
			set
			{
				this.m_bShiftEnabled = value;
			}
		}

		/// <summary>
		/// Ctrl-key enabled.
		/// </summary>
		[Description("Ctrl-key enabled.")]
		public bool CtrlEnabled
		{
			get
			{
				return this.m_bCtrlEnabled;
			}
			set
			{
				this.m_bCtrlEnabled = value;
			}
		}

		/// <summary>
		/// Ignore zeros in logarithmic view fit?
		/// </summary>
		public bool IgnoreZerosInLogFit
		{
			get
			{
				return this.m_bIgnoreZerosInLogFit;
			}
			set
			{
				this.m_bIgnoreZerosInLogFit = value;
			}
		}

		/// <summary>
		/// Enable multi-touch zooming.
		/// </summary>
		[Description("Enable multi-touch zooming.")]
		public bool MultiTouchZoomEnabled
		{
			get
			{
				return this.m_bMultiTouchZoomEnabled;
			}
			set
			{
				this.m_bMultiTouchZoomEnabled = value;
			}
		}

		/// <summary>
		/// Enable multi-touch panning.
		/// </summary>
		[Description("Enable multi-touch panning.")]
		public bool MultiTouchPanEnabled
		{
			get
			{
				return this.m_bMultiTouchPanEnabled;
			}
			set
			{
				this.m_bMultiTouchPanEnabled = value;
			}
		}

		/// <summary>
		/// Multi-touch zoom direction.
		/// </summary>
		[Description("Multi-touch zoom direction.")]
		public MultiTouchZoomDirection MultiTouchZoomDirection
		{
			get
			{
				return this.m_multiTouchZoomDirection;
			}
			set
			{
				this.m_multiTouchZoomDirection = value;
			}
		}

		/// <summary>
		/// Gets or sets touch sensitivity.
		/// </summary>
		[Description("Gets or sets touch sensitivity.")]
		public double MultiTouchSensitivity
		{
			get
			{
				return this.m_dMultiTouchSensitivity;
			}
			set
			{
				this.m_dMultiTouchSensitivity = value;
			}
		}

		/// <summary>
		/// Link zooming of axes based on measuring units related to displayed texts.
		/// </summary>
		[
		Category("Chart"),
		Description("Link zooming if possible based on Units texts.")
		]
		public bool RectangleZoomUnitsLinkYAxes
		{
			get
			{
				return this.m_bRectangleZoomUnitsLinkYAxes;
			}
			set
			{
				this.m_bRectangleZoomUnitsLinkYAxes = value;
			}
		}

		/// <summary>
		/// Margin in pixels.
		/// </summary>
		[Description("Margin in pixels.")]
		public int ViewFitYMarginPixels
		{
			get
			{
				return this.m_iViewFitYMarginPixels;
			}
			set
			{
				// The value is clamped to 0..200 pixels. For example, -5 is stored as 0 and 250 is
				// stored as 200.
				if (value < 0)
				{
					value = 0;
				}
				if (value > 200)
				{
					value = 200;
				}
				this.m_iViewFitYMarginPixels = value;
			}
		}

		/// <summary>
		/// Zoom mode.
		/// </summary>
		[Description("Zoom mode.")]
		public RectangleZoomMode RectangleZoomMode
		{
			get
			{
				return this.m_rectangleZoomMode;
			}
			set
			{
				// The check runs after assignment so that it sees the new mode.
				this.m_rectangleZoomMode = value;
				this.CheckRectangleZoomMode();
			}
		}

		/// <summary>
		/// Limit rectangle zoom inside graph.
		/// </summary>
		[
		Category("Chart"),
		Description("Limit rectangle zoom inside graph.")
		]
		public bool RectangleZoomLimitInsideGraph
		{
			get
			{
				return this.m_bRectangleZoomLimitInsideGraph;
			}
			set
			{
				this.m_bRectangleZoomLimitInsideGraph = value;
			}
		}

		/// <summary>
		/// Pan direction.
		/// </summary>
		[Description("Pan direction.")]
		public PanDirection PanDirection
		{
			get
			{
				return this.m_panDirection;
			}
			set
			{
				this.m_panDirection = value;
			}
		}

		/// <summary>
		/// Right-to-left zoom action.
		/// </summary>
		[Description("Right-to-left zoom action.")]
		public RightToLeftZoomActionXY RightToLeftZoomAction
		{
			get
			{
				return this.m_rightToLeftZoomAction;
			}
			set
			{
				this.m_rightToLeftZoomAction = value;
			}
		}
		
		/// <summary>
		/// User interactive device wheel action on axis.
		/// </summary>
		[
		Description("User interactive device wheel action on axis.")
		]
		public AxisWheelAction AxisWheelAction
		{
			get
			{
				return this.m_mouseWheelAction;
			}
			set
			{
				this.m_mouseWheelAction = value;
			}
		}
		#endregion
	}
}
