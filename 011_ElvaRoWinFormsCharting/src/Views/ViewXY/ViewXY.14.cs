/*
 * Fills rows of intensity-grid vertices for ViewXY and defines two option nodes: a Y-axis segment
 * with a height factor, and the zoom and pan settings. Both row fillers share one pattern: ensure
 * the row array exists with the expected column count, then write each vertex's value, a computed
 * coordinate and, optionally, a color. They differ only in how a point's X becomes a coordinate:
 * one goes through an axis transform (grid.ayqfm.rimyb), the other uses a plain offset and scale.
 * ZoomPanOptions owns two child nodes, AutoYFit and AspectRatioOptions, and re-creates either one
 * whenever it is found or set to null. It also checks that a constrained aspect ratio is not
 * combined with single-axis rectangle zooming.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using ElvaRo.RenderingDefinitions;
using System.Windows.Forms;

namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
	/// <summary>
	/// XY graph view containing XY axes, ColorBands, SeriesXY's etc. graph features.
	/// </summary>
	public partial class ViewXY : View2D
	{
		/// <summary>
		/// Three named indices with the explicit values 0, 1 and 2.
		/// </summary>
		internal enum ETileVertex
		{
			LT = 0,
			RT = 1,
			RB = 2
		}

		/// <summary>
		/// Fills one row of intensity grid vertices using the axis value transformation.
		/// </summary>
		private sealed partial class whnor
		{
			internal void fillRowTransformed(int row)
			{
				// Unlike LinearRowFiller, which holds the grid object directly, this filler
				// reaches the grid and its scaling values through bylgf on every call.
				var grid = bylgf.wbdft;

				// The row array is reused when it already has grid.ayqfc entries. It is
				// reallocated only when it is missing or the column count has changed, so a
				// resized grid gets correctly sized rows.
				if (grid.ayqfb[row] == null || grid.ayqfb[row].Length != grid.ayqfc)
				{
					grid.ayqfb[row] = new tcwun[grid.ayqfc];
				}

				tcwun[] vertices = grid.ayqfb[row];
				for (int col = 0; col < grid.ayqfc; col++)
				{
					// grid.ayqfd is indexed [row, col], and the same indices address the color
					// table, so the source points and the colors must have matching dimensions.
					IntensityPoint point = grid.ayqfd[row, col];
					double x = point.X;
					vertices[col].ohasx = (float)point.Value;
					// rimyb maps X into axis space, then the result is shifted by wbdfq, scaled by
					// wbdfr / wbdfs and subtracted from bylge. Example: rimyb(x)=30, wbdfq=10,
					// wbdfr=200, wbdfs=100 gives 20*2=40, so bylge 500 becomes 460. Only wbdfr is
					// cast to float before the division.
					vertices[col].ohasv = bylge - (float)((grid.ayqfm.rimyb(x) - bylgf.wbdfq) * (float)bylgf.wbdfr / bylgf.wbdfs);

					// The color choice is ordered: a per-point color from ayqfj wins; otherwise
					// the single color ayqfl is used if ayqfk is set. If neither flag is set,
					// ohasy keeps whatever value the vertex already held.
					if (grid.ayqfi)
						vertices[col].ohasy = grid.ayqfj.m_data[row, col].Color.ToArgb();
					else if (grid.ayqfk)
						vertices[col].ohasy = grid.ayqfl;
				}
			}
		}

		/// <summary>
		/// Fills one row of intensity grid vertices using a linear scale.
		/// </summary>
		private sealed class LinearRowFiller
		{
			/// <summary>
			/// Coordinate that every vertex in the row is offset from. The caller sets it together
			/// with grid before calling fillRow.
			/// </summary>
			public float baseCoord;
			/// <summary>
			/// Must be assigned before fillRow runs, because the method dereferences it
			/// immediately.
			/// </summary>
			public whnoo grid;

			public LinearRowFiller()
			{
			}

			internal void fillRow(int row)
			{
				// Same reuse rule as the transformed filler: a row is reallocated only when it is
				// null or its length differs from grid.ayqfc.
				if (grid.ayqfb[row] == null || grid.ayqfb[row].Length != grid.ayqfc)
				{
					grid.ayqfb[row] = new tcwun[grid.ayqfc];
				}

				tcwun[] vertices = grid.ayqfb[row];
				for (int col = 0; col < grid.ayqfc; col++)
				{
					IntensityPoint point = grid.ayqfd[row, col];
					// Linear mapping: subtract the origin ayqfe from X, multiply by ayqff and
					// subtract from baseCoord. Example: baseCoord=500, X=12, ayqfe=2, ayqff=3
					// gives 500-30=470. The product is computed in double and narrowed to float.
					vertices[col].ohasv = baseCoord - (float)((point.X - grid.ayqfe) * grid.ayqff);
					vertices[col].ohasx = (float)point.Value;

					// Same color precedence as fillRowTransformed: per-point color first, then the
					// uniform color, else ohasy is left untouched.
					if (grid.ayqfi)
						vertices[col].ohasy = grid.ayqfj.m_data[row, col].Color.ToArgb();
					else if (grid.ayqfk)
						vertices[col].ohasy = grid.ayqfl;
				}
			}
		}

		#region Delegates
		/// <summary>
		/// The delegate to use for handlers that receive the BeforePanning event.
		/// </summary>
		[Description("The delegate to use for handlers that receive the BeforePanning event.")]
		public delegate void BeforePanningEventHandler(object sender, BeforePanningXYEventArgs e);
		/// <summary>
		/// The delegate to use for handlers that receive the BeforeZooming event.
		/// </summary>
		[Description("The delegate to use for handlers that receive the BeforeZooming event.")]
		public delegate void BeforeZoomingEventHandler(object sender, BeforeZoomingXYEventArgs e);
		/// <summary>
		/// The delegate to use for handlers that receive the Panned event.
		/// </summary>
		[Description("The delegate to use for handlers that receive the Panned event.")]
		public delegate void PannedEventHandler(object sender, PannedXYEventArgs e);
		/// <summary>
		/// The delegate to use for handlers that receive the YAxisGapChanged event.
		/// </summary>
		[Description("The delegate to use for handlers that receive the YAxisGapChanged event.")]
		public delegate void YAxisGapChangedEventHandler(object sender, YAxisGapChangedEventArgs e);
		/// <summary>
		/// The delegate to use for handlers that receive the Zoomed event.
		/// </summary>
		[Description("The delegate to use for handlers that receive the Zoomed event.")]
		public delegate void ZoomedEventHandler(object sender, ZoomedXYEventArgs e);
		#endregion
	}


	// ***********************************************************************
	//
	//
    // YAxisSegment
	//
	//
	// ***********************************************************************

	/// <summary>
	/// YAxisSegment provides mechanism for creating YAxisSegment:s that can be associated to SeriesXY's. This provides multible Y axsis in the same view.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
	[Description("Y-axis segment.")]
	public class YAxisSegment : ChartNode
	{
		// for rendering
		[NonSerialized] internal int minAxisY;
		/// <summary>
		/// Like minAxisY, this field is NonSerialized, so after binary deserialization it starts at
		/// zero until rendering assigns it again.
		/// </summary>
		[NonSerialized] internal int maxAxisY;

		/// <summary>
		/// Default factor 1, matching the DefaultValue on Height.
		/// </summary>
		internal double m_dHeight = 1;

		/// <summary>
		/// Constructor.
		/// </summary>
		public YAxisSegment()
		{
			init();
		}
		/// <summary>
		/// Constructor.
		/// </summary>
		public YAxisSegment(IChartNode owner) : base(owner)
		{
			init();
		}
		/// <summary>
		/// Both constructors route through this so setup is shared. It currently sets nothing.
		/// </summary>
		private void init()
		{
		}

		/// <summary>
		/// Height (device coordinates)
		/// This is just a factor that determines the "absolute" height of the bar.
		/// </summary>
		[DefaultValue(1.0)]
		public double Height
		{
			get
			{
				return this.m_dHeight;
			}
			set
			{
				m_dHeight = value;
				// Apart from AspectRatioOptions, this is the only setter in the file that raises a
				// change notification through ysris; the plain ZoomPanOptions flags only store
				// their value.
				ysris(this, this, Peks.PropertyChangedEvents.PropertyChanged, "");
			}
		}
	}

	// ***********************************************************************
	//
	//
    // ZoomPanOptions
	//
	//
	// ***********************************************************************

	/// <summary>
	/// Zoom, pan options for ViewXY.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
	[Description("Zoom, pan options for ViewXY.")]
	public class ZoomPanOptions : ZoomPanOptionsBase
	{
		/// <summary>
		/// These initializers set the starting zoom, pan and touch values the properties below
		/// expose. The two child nodes, m_autoYFit and m_aspectRatio, are not created here but in
		/// init.
		/// </summary>
		internal AutoYFit m_autoYFit;
		internal AspectRatioOptions m_aspectRatio;
		internal bool m_bIgnoreZerosInLogFit;
		internal WheelZooming m_mouseWheelZooming = WheelZooming.HorizontalAndVertical;
		internal RectangleZoomMode m_rectangleZoomMode = RectangleZoomMode.HorizontalAndVertical;
		internal bool m_bAltEnabled = true;
		internal bool m_bShiftEnabled = true;
		internal bool m_bCtrlEnabled = true;
		internal bool m_bMultiTouchZoomEnabled = true;
		internal bool m_bMultiTouchPanEnabled = true;
		internal double m_dMultiTouchSensitivity = 2;
		internal MultiTouchZoomDirection m_multiTouchZoomDirection;
		internal bool m_bRectangleZoomUnitsLinkYAxes;
		internal int m_iViewFitYMarginPixels = 0;
		internal bool m_bRectangleZoomLimitInsideGraph;
		internal PanDirection m_panDirection = PanDirection.Both;
		internal RightToLeftZoomActionXY m_rightToLeftZoomAction = RightToLeftZoomActionXY.ZoomToFit;
		internal AxisWheelAction m_mouseWheelAction = AxisWheelAction.Pan;

		/// <summary>
		/// Constructor.
		/// </summary>
		public ZoomPanOptions() : this(null) { }

		/// <summary>
		/// Constructor.
		/// </summary>
		[Description("Constructor.")]
		public ZoomPanOptions(ViewXY owner) : base(owner)
		{
			// Runs even when owner is null, so a parameterless instance still gets both child
			// nodes, each owned by this object.
			init();
		}
		private void init()
		{
			initAspectRatio();
			initAutoYFit();
		}

		/// <summary>
		/// Set subnode owners.
		/// </summary>
		[Description("Set subnode owners.")]
		internal override bool ysrit(IChartNodeInt node)
		{
			// bRet becomes true if the base class, either child's own ysrit, or the re-creation of
			// a missing child reports a change.
			bool bRet = base.ysrit(node);

			// A null child is rebuilt with defaults instead of being skipped, so after this call
			// both children are set again.
			if (m_autoYFit != null)
				bRet |= m_autoYFit.ysrit(this);
			else
			{
				initAutoYFit();
				bRet = true;
			}

			if (m_aspectRatio != null)
				bRet |= m_aspectRatio.ysrit(this);
			else
			{
				initAspectRatio();
				bRet = true;
			}

			return bRet;
		}

		protected override void Dispose(bool disposing)
		{
			// Children are disposed only on the disposing path, but the references are cleared in
			// both cases so this object no longer holds them.
			if (disposing)
			{
				if (m_autoYFit != null) m_autoYFit.Dispose();
				if (m_aspectRatio != null) m_aspectRatio.Dispose();
			}

			m_autoYFit = null;
			m_aspectRatio = null;

			base.Dispose(disposing);
		}

		private void initAutoYFit()
		{
			// Disposes any previous instance first, so re-initializing does not leave an
			// undisposed child behind.
			if (m_autoYFit != null)
				m_autoYFit.Dispose();

			m_autoYFit = new AutoYFit(this);
			// New AutoYFit starts disabled, fits only its default Y axes, and uses a 100 ms update
			// interval.
			m_autoYFit.m_bEnabled = false;
			m_autoYFit.m_bTargetAllYAxes = false;
			m_autoYFit.m_uiUpdateIntervalMs = 100;
		}
		private void initAspectRatio()
		{
			if (m_aspectRatio != null)
				m_aspectRatio.Dispose();

			m_aspectRatio = new AspectRatioOptions(this);
		}
		private void setAutoYFit(ElvaRo.WinForms.Charting.Views.ViewXY.AutoYFit value)
		{
			// The old child is disposed only when it is a different instance. Assigning the same
			// object again must not dispose the object being kept.
			if (m_autoYFit != null && m_autoYFit != value) m_autoYFit.Dispose();

			m_autoYFit = value;

			// A non-null value is re-owned by this node. A null value is replaced by a fresh
			// default, so after the setter runs, AutoYFit reads back non-null.
			if (m_autoYFit != null)
				m_autoYFit.ysrit(this);
			else initAutoYFit();
		}
		private void setAspectRatio(ElvaRo.WinForms.Charting.Views.ViewXY.AspectRatioOptions value)
		{
			// Same ownership rule as setAutoYFit: dispose a replaced instance, re-own the new one,
			// and rebuild defaults on null.
			if (m_aspectRatio != null && m_aspectRatio != value) m_aspectRatio.Dispose();

			m_aspectRatio = value;

			if (m_aspectRatio != null)
				m_aspectRatio.ysrit(this);
			else
				initAspectRatio();
		}
		/// <summary>
		/// True only for the three About…ZoomOrigin modes. Horizontal, Vertical,
		/// HorizontalAndVertical and any value not listed return false.
		/// </summary>
		internal bool rectZoomMayCauseAspectRatioVariation()
		{
			switch (m_rectangleZoomMode)
			{
				case ElvaRo.WinForms.Charting.RectangleZoomMode.AboutXYZoomOrigin:
				case ElvaRo.WinForms.Charting.RectangleZoomMode.AboutXAxisZoomOrigin:
				case ElvaRo.WinForms.Charting.RectangleZoomMode.AboutYAxisZoomOrigin:
					return true;
				case ElvaRo.WinForms.Charting.RectangleZoomMode.HorizontalAndVertical:
				case ElvaRo.WinForms.Charting.RectangleZoomMode.Horizontal:
				case ElvaRo.WinForms.Charting.RectangleZoomMode.Vertical:
					break;
			}
			return false;
		}
		internal bool zoomModeIsX()
		{
			// Only plain Horizontal counts here. AboutXAxisZoomOrigin returns false even though it
			// also zooms along X.
			return (m_rectangleZoomMode == RectangleZoomMode.Horizontal);
		}

		/// <summary>
		/// Returns only X and Y zoom modes.
		/// </summary>
		private RectangleZoomMode getXYRectangleZoomMode()
		{
			// Removes the zoom-origin variant and keeps only the axis part. For example,
			// AboutYAxisZoomOrigin maps to Vertical, and an unknown value maps to
			// HorizontalAndVertical.
			RectangleZoomMode zoomMode;
			switch(m_rectangleZoomMode)
			{
				case RectangleZoomMode.Horizontal:
					zoomMode = RectangleZoomMode.Horizontal;
					break;
				case RectangleZoomMode.Vertical:
					zoomMode = RectangleZoomMode.Vertical;
					break;
				case RectangleZoomMode.HorizontalAndVertical:
					zoomMode = RectangleZoomMode.HorizontalAndVertical;
					break;
				case RectangleZoomMode.AboutXYZoomOrigin:
					zoomMode = RectangleZoomMode.HorizontalAndVertical;
					break;
				case RectangleZoomMode.AboutXAxisZoomOrigin:
					zoomMode = RectangleZoomMode.Horizontal;
					break;
				case RectangleZoomMode.AboutYAxisZoomOrigin:
					zoomMode = RectangleZoomMode.Vertical;
					break;
				default:
					zoomMode = RectangleZoomMode.HorizontalAndVertical;
					break;
			}
			return zoomMode;
		}
		/// <summary>
		/// The inverse of getXYRectangleZoomMode. For example, (Horizontal, true) stores
		/// AboutXAxisZoomOrigin and (Horizontal, false) stores Horizontal.
		/// </summary>
		private void setXYRectangleZoomMode(RectangleZoomMode zoomMode, bool addZoomOrigin)
		{
			switch(zoomMode)
			{
				case RectangleZoomMode.HorizontalAndVertical:
					if(addZoomOrigin)
						m_rectangleZoomMode = RectangleZoomMode.AboutXYZoomOrigin;
					else
						m_rectangleZoomMode = RectangleZoomMode.HorizontalAndVertical;
					break;
				case RectangleZoomMode.Horizontal:
				if(addZoomOrigin)
						m_rectangleZoomMode = RectangleZoomMode.AboutXAxisZoomOrigin;
					else
						m_rectangleZoomMode = RectangleZoomMode.Horizontal;
					break;
				case RectangleZoomMode.Vertical:
				if(addZoomOrigin)
						m_rectangleZoomMode = RectangleZoomMode.AboutYAxisZoomOrigin;
					else
						m_rectangleZoomMode = RectangleZoomMode.Vertical;
					break;
				// Any other input, including an About… value, leaves m_rectangleZoomMode
				// unchanged. The aspect-ratio check below still runs.
				default:
					break;
			}

			checkForMixedAspectRatioSetting();

		}
		/// <summary>
		/// Only reports, and changes no setting. A message goes out only when aspect ratio is
		/// constrained, the mode is exactly Horizontal or Vertical, and nvjeq is non-null.
		/// </summary>
		internal void checkForMixedAspectRatioSetting()
		{
			if (m_aspectRatio != null)
			{
				// With NotConstrained, every zoom mode is compatible, so nothing is checked.
				if (m_aspectRatio.m_aspectRatio != ElvaRo.WinForms.Charting.AspectRatio.NotConstrained)
				{
					switch (m_rectangleZoomMode)
					{
						case RectangleZoomMode.Horizontal:
						case RectangleZoomMode.Vertical:
							if (nvjeq != null)
							{
								nvjeq.qbtwo(
									MessageSeverity.Information,
									MessageType.InvalidPropertySetting,
									this,
									"Aspect Ratio settings are not applicable to 'X' and 'Y' rectangle zooming!",
									null,
									false,
									null);
							}
							break;
					}
				}
			}
		}

		#region ZoomPanOptions properties
		/// <summary>
		/// Auto Y fit options.
		/// </summary>
		[Description("Auto Y fit options.")]
		public AutoYFit AutoYFit
		{
			get
			{
				return m_autoYFit;
			}
			set
			{
				setAutoYFit(value);
			}
		}
		/// <summary>
		/// Aspect ratio options.
		/// </summary>
		[Description("Aspect ratio options.")]
		public AspectRatioOptions AspectRatioOptions
		{
			get
			{
				return m_aspectRatio;
			}
			set
			{
				setAspectRatio(value);
				// Unlike AutoYFit, replacing the aspect-ratio options also raises a change
				// notification.
				ysris(this, this, Peks.PropertyChangedEvents.PropertyChanged, "");
			}
		}
		/// <summary>
		/// Device wheel zooming.
		/// </summary>
		[Description("Device wheel zooming.")]
		[DefaultValue(WheelZooming.HorizontalAndVertical)]
		public WheelZooming WheelZooming
		{
			get
			{
				return m_mouseWheelZooming;
			}
			set
			{
				m_mouseWheelZooming = value;
			}
		}
		/// <summary>
		/// Alt-key enabled.
		/// </summary>
		[Description("Alt-key enabled.")]
		[DefaultValue(true)]
		public virtual bool AltEnabled
		{
			get
			{
				return m_bAltEnabled;
			}
			set
			{
				m_bAltEnabled = value;
			}
		}
		/// <summary>
		/// Shift-key enabled.
		/// </summary>
		[Description("Shift-key enabled.")]
		[DefaultValue(true)]
		public bool ShiftEnabled
		{
			get
			{
				return m_bShiftEnabled;
			}
			set
			{
				m_bShiftEnabled = value;
			}
		}
		/// <summary>
		/// Ctrl-key enabled.
		/// </summary>
		[Description("Ctrl-key enabled.")]
		[DefaultValue(true)]
		public bool CtrlEnabled
		{
			get
			{
				return m_bCtrlEnabled;
			}
			set
			{
				m_bCtrlEnabled = value;
			}
		}
		/// <summary>
		/// Ignore zeros in AutoYFit on Log axis. AutoYFit only fits to the smallest positive number. Negative numbers are ignored.
		/// </summary>
		[DefaultValue(false)]
		public bool IgnoreZerosInLogFit
		{
			get
			{
				return m_bIgnoreZerosInLogFit;
			}
			set
			{
				m_bIgnoreZerosInLogFit = value;
			}
		}
		/// <summary>
		/// Enable multi-touch zooming.
		/// </summary>
		[Description("Enable multi-touch zooming.")]
		[DefaultValue(true)]
		public bool MultiTouchZoomEnabled
		{
			get
			{
				return m_bMultiTouchZoomEnabled;
			}
			set
			{
				m_bMultiTouchZoomEnabled = value;
			}
		}
		/// <summary>
		/// Enable multi-touch panning.
		/// </summary>
		[Description("Enable multi-touch panning.")]
		[DefaultValue(true)]
		public bool MultiTouchPanEnabled
		{
			get
			{
				return m_bMultiTouchPanEnabled;
			}
			set
			{
				m_bMultiTouchPanEnabled = value;
			}
		}
		/// <summary>
		/// Multi-touch zoom direction.
		/// </summary>
		[Description("Multi-touch zoom direction.")]
		[DefaultValue(MultiTouchZoomDirection.Rails)]
		public MultiTouchZoomDirection MultiTouchZoomDirection
		{
			get
			{
				return m_multiTouchZoomDirection;
			}
			set
			{
				m_multiTouchZoomDirection = value;
			}
		}
		/// <summary>
		/// Gets or sets touch sensitivity.
		/// </summary>
		[Description("Gets or sets touch sensitivity.")]
		[DefaultValue(2.0)]
		public double MultiTouchSensitivity
		{
			get
			{
				return m_dMultiTouchSensitivity;
			}
			set
			{
				m_dMultiTouchSensitivity = value;
			}
		}
		/// <summary>
		/// Link zooming if possible based on Units texts.
		/// </summary>
		[Category("Chart")]
		[Description("Link zooming if possible based on Units texts.")]
		[DefaultValue(false)]
		public bool RectangleZoomUnitsLinkYAxes
		{
			get
			{
				return m_bRectangleZoomUnitsLinkYAxes;
			}
			set
			{
				m_bRectangleZoomUnitsLinkYAxes = value;
			}
		}
		/// <summary>
		/// Margin in pixels.
		/// </summary>
		[Description("Margin in pixels.")]
		[DefaultValue(0)]
		public int ViewFitYMarginPixels
		{
			get
			{
				return m_iViewFitYMarginPixels;
			}
			set
			{
				// Clamped to the range 0 to 200 instead of being rejected. For example, -5 is
				// stored as 0 and 350 is stored as 200.
				if (value < 0)
					value = 0;
				if (value > 200)
					value = 200;

				this.m_iViewFitYMarginPixels = value;
			}
		}

		/// <summary>
		/// Zoom mode.
		/// </summary>
		[Description("Zoom mode.")]
		[DefaultValue(RectangleZoomMode.HorizontalAndVertical)]
		public RectangleZoomMode RectangleZoomMode
		{
			get
			{
				return m_rectangleZoomMode;
			}
			set
			{
				m_rectangleZoomMode = value;
				// The check runs after the store so it sees the new mode. Setting Horizontal while
				// aspect ratio is constrained produces an information message, but the value is
				// still kept.
				checkForMixedAspectRatioSetting();
			}
		}
		/// <summary>
		/// Limit rectangle zoom inside graph.
		/// </summary>
		[Category("Chart")]
		[Description("Limit rectangle zoom inside graph.")]
		[DefaultValue(false)]
		public bool RectangleZoomLimitInsideGraph
		{
			get
			{
				return m_bRectangleZoomLimitInsideGraph;
			}
			set
			{
				m_bRectangleZoomLimitInsideGraph = value;
			}
		}
		/// <summary>
		/// Pan direction.
		/// </summary>
		[Description("Pan direction.")]
		[DefaultValue(PanDirection.Both)]
		public PanDirection PanDirection
		{
			get
			{
				return m_panDirection;
			}
			set
			{
				m_panDirection = value;
			}
		}
		/// <summary>
		/// Right-to-left zoom action.
		/// </summary>
		[Description("Right-to-left zoom action.")]
		[DefaultValue(RightToLeftZoomActionXY.ZoomToFit)]
		public RightToLeftZoomActionXY RightToLeftZoomAction
		{
			get
			{
				return m_rightToLeftZoomAction;
			}
			set
			{
				m_rightToLeftZoomAction = value;
			}
		}
		/// <summary>
		/// User interactive device wheel action on axis.
		/// </summary>
		[Description("User interactive device wheel action on axis.")]
		[DefaultValue(AxisWheelAction.Pan)]
		public AxisWheelAction AxisWheelAction
		{
			get { return m_mouseWheelAction; }
			set { m_mouseWheelAction = value; }
		}
		#endregion
	}
}
