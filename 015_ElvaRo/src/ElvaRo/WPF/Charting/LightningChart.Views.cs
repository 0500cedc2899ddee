// The chart's views, its public view properties and BeginUpdate/EndUpdate: the programs, the custom
// controls and the chart's own files call them.
using ElvaRo.Common.InternalExtensions;
using ElvaRo.WPF.Charting.Views.View3D;
using ElvaRo.WPF.Charting.Views.ViewPie3D;
using ElvaRo.WPF.Charting.Views.ViewPolar;
using ElvaRo.WPF.Charting.Views.ViewSmith;

namespace ElvaRo.WPF.Charting
{
	public sealed partial class LightningChart
	{
		internal View3D m_view3D;
		internal ViewPolar m_viewPolar;
		internal ViewSmith m_viewSmith;
		internal ViewPie3D m_viewPie3D;

		// BeginUpdate/EndUpdate nesting; RequestInvalidate, the touch handlers and the views read it.
		internal int m_iUpdateCount;
		internal readonly object m_updateLock = new object();
		internal bool m_bInvalidatePending;

		/// <summary>
		/// Creates the chart with its XY, 3D, polar, Smith and 3D pie views.
		/// </summary>
		public LightningChart()
		{
			// Frames asked for while the constructor runs are skipped.
			m_bConstructorRunning = true;
			// Whether the process is DPI aware (LanneRen.LayoutAndGradients hands it to DpiHelper and the engine).
			rbjah = ElvaRo.WPF.BindableCharting.DpiHelper.CheckIsProcessDPIAware();
			// Windows XP (5.1) or Server 2003 (5.2).
			System.OperatingSystem os = System.Environment.OSVersion;
			m_bIsXP = os.Version.Major == 5 && (os.Version.Minor == 1 || os.Version.Minor == 2);
			m_viewXY = new Views.ViewXY.ViewXY(this);
			m_view3D = new View3D(this);
			m_viewPolar = new ViewPolar(this);
			m_viewSmith = new ViewSmith(this);
			m_viewPie3D = new ViewPie3D(this);
			m_renderOptions = new Views.RenderOptionsCommon(this);
			m_chartOptions = new ChartOptions(this);
			m_fillBackground = new Fill(this);
			// The blink fill of map regions, solid.
			rbiww = new Fill(null);
			rbiww.m_enumGradientFillType = GradientFill.Solid;
			// The polygon and polar sector highlight fills.
			rbiwy = new Fill(null);
			rbiwx = new Fill(null);
			rbiwx.m_enumGradientFillType = GradientFill.Solid;
			m_title = new Titles.ChartTitle(this);
			// The X-axis layout lists that ApplyXAxisAutoPlacement clears each XY frame.
			rbjfb = new AxisXList();
			rbjfd = new System.Collections.Generic.List<Alignment>();
			rbjfe = new System.Collections.Generic.List<XAxisTitleAlignmentVertical>();
			rbjff = new System.Collections.Generic.List<XAxisTitleAlignmentVertical>();
			rbjfg = new System.Collections.Generic.List<AlignmentVertical>();
			rbjfh = new System.Collections.Generic.List<Alignment>();
			rbjfi = new System.Collections.Generic.List<Alignment>();
			// The custom message options, parented to the chart.
			m_customMessageOptions.SetNewParent(this);
			// The blink effect clock and its timer.
			m_effectStopWatch = new System.Diagnostics.Stopwatch();
			m_effectStopWatch.Start();
			CreateEffectControllerTimer();
			// The chart count and the control's lifecycle handlers.
			SubscribeLifecycleHandlers();
			SetActiveView(m_chartType);
			m_bConstructorRunning = false;
		}

		/// <summary>
		/// Custom message options: the options RenderCustomMessage draws the views' custom messages with.
		/// </summary>
		[System.ComponentModel.Category("Chart"), System.ComponentModel.Description("Custom message options.")]
		public CustomMessageOptions CustomMessageOptions
		{
			get { return m_customMessageOptions; }
			set
			{
				m_customMessageOptions = value;
				InvalidateChart(0u, "");
			}
		}

		/// <summary>
		/// The chart's horizontal scroll bars.
		/// </summary>
		public HorizontalScrollBarList HorizontalScrollBars
		{
			get { return m_listHorizontalScrollBars; }
		}

		/// <summary>
		/// The chart's vertical scroll bars.
		/// </summary>
		public VerticalScrollBarList VerticalScrollBars
		{
			get { return m_listVerticalScrollBars; }
		}

		// Makes the chart title be placed and measured again on the next frame (the resize, free-all and full-repaint paths
		// call it as rjpmt): rbiyg is the cached position.
		internal void ResetTitlePosition()
		{
			rbiyg = null;
			if (m_title != null)
			{
				m_title.m_rectTextMeasured = ElvaRo.RenderingDefinitions.RectangleRD.Empty;
				m_title.m_fAxisTitleSize = -1f;
			}
		}

		// The view objects of the chart type: rbiwd the active view, rbiwc the 3D view
		// that 3D drawing uses (the 3D view itself for the 2D views).
		private void SetActiveView(ActiveView value)
		{
			m_chartType = value;
			switch (value)
			{
				case ActiveView.View3D:
					rbiwc = m_view3D;
					rbiwd = m_view3D;
					break;
				case ActiveView.ViewPie3D:
					rbiwc = m_viewPie3D;
					rbiwd = m_viewPie3D;
					break;
				case ActiveView.ViewXY:
					rbiwc = m_view3D;
					rbiwd = m_viewXY;
					break;
				case ActiveView.ViewPolar:
					rbiwc = m_view3D;
					rbiwd = m_viewPolar;
					break;
				case ActiveView.ViewSmith:
					rbiwc = m_view3D;
					rbiwd = m_viewSmith;
					break;
				default:
					rbiwc = m_view3D;
					rbiwd = null;
					break;
			}
		}

		/// <summary>XY view.</summary>
		public Views.ViewXY.ViewXY ViewXY { get { return m_viewXY; } }

		/// <summary>3D view.</summary>
		public View3D View3D { get { return m_view3D; } }

		/// <summary>Polar view.</summary>
		public ViewPolar ViewPolar { get { return m_viewPolar; } }

		/// <summary>Smith view.</summary>
		public ViewSmith ViewSmith { get { return m_viewSmith; } }

		/// <summary>3D pie view.</summary>
		public ViewPie3D ViewPie3D { get { return m_viewPie3D; } }

		/// <summary>The view that is shown.</summary>
		public ActiveView ActiveView
		{
			get { return m_chartType; }
			set
			{
				if (m_chartType != value)
				{
					SetActiveView(value);
					RequestInvalidate();
				}
			}
		}

		/// <summary>Rendering options: device type, anti-aliasing, fonts.</summary>
		public Views.RenderOptionsCommon ChartRenderOptions { get { return m_renderOptions; } }

		/// <summary>Chart options.</summary>
		public ChartOptions Options { get { return m_chartOptions; } }

		/// <summary>The fill behind the views.</summary>
		public Fill ChartBackground { get { return m_fillBackground; } }

		/// <summary>The chart title.</summary>
		public Titles.ChartTitle Title { get { return m_title; } }

		/// <summary>The chart's name.</summary>
		public string ChartName { get; set; }

		/// <summary>
		/// The colour theme; a new theme is applied to every view (setting the same theme again keeps colours
		/// set by hand).
		/// </summary>
		public ColorTheme ColorTheme
		{
			get { return rbked; }
			set
			{
				if (rbked != value)
				{
					rbked = value;
					SetTheme(value);
					RequestInvalidate();
				}
			}
		}

		/// <summary>
		/// Starts a batch of changes: the chart is not redrawn until the matching EndUpdate.
		/// </summary>
		public void BeginUpdate()
		{
			lock (m_updateLock)
			{
				this.BeginUpdateInternal();
			}
		}

		/// <summary>
		/// Ends a batch of changes; the outermost EndUpdate redraws the chart.
		/// </summary>
		public void EndUpdate()
		{
			lock (m_updateLock)
			{
				this.EndUpdateInternal();
			}
			if (m_iUpdateCount == 0)
			{
				RequestInvalidate();
			}
		}
	}
}
