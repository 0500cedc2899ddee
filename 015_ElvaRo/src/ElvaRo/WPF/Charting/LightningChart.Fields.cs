using ElvaRo.RenderingEngine;
using ElvaRo.WPF.Charting.Views;
using ElvaRo.WPF.Charting.Views.View3D;

namespace ElvaRo.WPF.Charting
{
	// Fields of the chart that its files read and write.
	public sealed partial class LightningChart
	{
		internal RenderOptionsCommon m_renderOptions;
		internal ChartOptions m_chartOptions;
		internal Fill m_fillBackground;
		internal ActiveView m_chartType;
		internal IRenderingEngine m_OrgEngine;
		internal bool m_bDisposed;
		internal bool m_bDisposing;
		private SharpDX.Matrix m_mtxIdentity = SharpDX.Matrix.Identity;
		internal ScrollBarBase m_activeScrollBar;
		// Frames are rendered but not presented while set (the frame loop reads it).
		internal bool m_bTweakPresentsDisabled;

		// The 3D view being drawn (m_view3D or m_viewPie3D), set when the active view binds its renderers.
		internal View3DBase rbiwc;

		// The active view, set with the chart type.
		internal ViewBase rbiwd;

		// Graph margins: left and top beside the declared right and bottom (rbjez, rbjfa).
		internal int rbjex;
		internal int rbjey;

		// The text measurer that layout code hands on.
		internal MeasureTextHandler rbjbe;

		// The XY legend box layout calculator, created with the chart.
		internal taweo rbjct = new taweo();

		// The colour spectrum that spectrum-coloured lines and dots step through.
		private static readonly ElvaRo.RenderingDefinitions.ColorRD[] ColorSpectrumArray =
			new ElvaRo.RenderingDefinitions.ColorRD[] { ElvaRo.RenderingDefinitions.ColorRD.Red, ElvaRo.RenderingDefinitions.ColorRD.Yellow, ElvaRo.RenderingDefinitions.ColorRD.Green, ElvaRo.RenderingDefinitions.ColorRD.Blue, ElvaRo.RenderingDefinitions.ColorRD.Violet };

		// Stencil clear colour and the blink highlight colour with its counter, which the blink colouring advances.
		internal ElvaRo.RenderingDefinitions.ColorRD rbjad = new ElvaRo.RenderingDefinitions.ColorRD(0, 0, 0, 0);
		internal ElvaRo.RenderingDefinitions.ColorRD rbiwi;
		// The blink colour of XY series lines and bars (half-opaque black/white, set beside the blink gradient;
		// LanneRen.SeriesPerXAxis:718 and LightningChart.PolygonsAndLines:92 draw blinking series with it).
		internal ElvaRo.RenderingDefinitions.ColorRD rbiwn;
		// The blink colour of polar sectors (LightningChart.PolarView:328).
		internal ElvaRo.RenderingDefinitions.ColorRD rbiwl;
		// The hint text's font and colour and the rendering-info font (the colour per instance: the hint pass reads this.rbizl).
		internal global::ElvaRo.RenderingDefinitions.SharedFont rbizk;
		private ElvaRo.RenderingDefinitions.ColorRD rbizl = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(200, (int)247, (int)194, 0);
		internal global::ElvaRo.RenderingDefinitions.SharedFont rbizi;
		// The GDI engine of the round views' vector/print output and the Windows XP flag that both engines' ResetDevice
		// take (set in the constructor).
		internal ElvaRo.RenderingEngines.Gdi.RenderingEngineGDI m_reGDI;
		internal bool m_bIsXP;
		// Whether a bitmap fill was drawn in the frame: the bitmap fills and textured rects store their draw result in it.
		internal bool rbizs;
		// Events raised while drawing with ChartOptions' raise-after-draw on, delivered after the frame (RaiseChartEvent
		// enqueues, the frame loop LanneRen.cs:817 dequeues, LanneRen.WPF.cs:191 locks it for the cursor value).
		internal System.Collections.Generic.Queue<ElvaRo.RenderingDefinitions.DelegateListEntry> rbixr = new System.Collections.Generic.Queue<ElvaRo.RenderingDefinitions.DelegateListEntry>();
		internal int rbixa;

		// Feature numbers the partial files compare: the function-key mapping
		// gives F11 -> FeatureNumberViewPie3D, F12 -> FeatureNumberViewSmith, and the 3D passes compare
		// the first with the engine's DirectX version (11).
		private const int FeatureNumberViewPie3D = 11;
		private const int FeatureNumberViewSmith = 12;
		// FeatureNumberTraderPro: the licence result the frame loop waits 4000 ms on; ThemeBasics uses the same literal.
		private const int FeatureNumberTraderPro = 21;
		// The error level that the frame loop forces when a licence check fails, which draws the watermark (the Win32
		// WM_PAINT value).
		private const int WM_PAINT = 0x000F;
		// The frame interval used while a licence problem is found. It only slows frames; the licence check stays as it is.
		private static readonly int m_iRestrictedFrameInterval = 800;
		// Frame pacing modes (the FPS limit is set by nothing: Off) and the engine-failure notice limit.
		internal ElvaRo.Common.InternalEnums.FRLimitTypesInt m_frameWaitMode;
		private static readonly ElvaRo.Common.InternalEnums.FRLimitTypesInt m_restrictedFrameWaitMode = ElvaRo.Common.InternalEnums.FRLimitTypesInt.AsyncTimer;
		private static readonly int m_iEngineInitFailCountLimit = 10;
		// Statistics auto-calculation level the point line series read: Off, no property sets it.
		internal StatisticsAutoCalculationLevel m_enumStatAutoCalcLevel;
		// Keyboard-shortcut help wanted in the debug overlay (LanneRen_Legacy DrawDebugInfo): set by nothing, so the
		// overlay shows the render data.
		internal bool rbjcu;

		// Starts the device-recreate timer; queued on the dispatcher by RestoreOriginalEngine (LanneRen_Legacy) so it starts
		// on the UI thread.
		private void StartDeviceRecreateTimer()
		{
			if (m_deviceRecreateTimer != null)
			{
				m_deviceRecreateTimer.Start();
			}
		}
		// Win32 constants that LanneRen.ColorThemes/LanneRen.ThemeBasics/LightningChart.MapsAndFills name (window messages and a SetWindowPos
		// flag; values per the Windows SDK).
		private const int WM_DISPLAYCHANGE = 0x007E;
		private const int WM_NCMOUSEMOVE = 0x00A0;
		private const int SWP_HIDEWINDOW = 0x0080;

		// The blink fill of map regions and its colour.
		internal Fill rbiww;
		// The highlight fills of polygon series and polar sectors (LightningChart.PolygonsAndLines:83-178, and LightningChart.PolarView:328-372 the
		// polar sector pass).
		internal Fill rbiwy;
		internal Fill rbiwx;
		internal ElvaRo.RenderingDefinitions.ColorRD rbiwk;

		// The visible Y axes, collected anew in list order for each layout.
		internal AxisYList rbjfn = new AxisYList();

		// Left edge of the graph area, set from the left margin (rbjex).
		internal int rbixo;

		// Stencil of the graph area that series clip to.
		internal DrawData rbjem;
		// The white client-area rectangle the frame loop builds, the round views' background sector stencil (rebuilt by
		// RenderCachedShape) and the test pattern; the chart's Dispose frees them.
		internal DrawData m_ddFillWholeArea;
		internal DrawData rbjdx;
		internal DrawData rbiwo;

		// The rendering device state and the frame state with its lock.
		internal enum RenderingState { DrawingEnabled, DrawingDisabled, DrawingDisabledByResize, Drawing };
		internal enum DeviceState { DeviceNotCreated, DeviceAvailable, DeviceAvailableOccluded, DeviceNotAvailableDrawError, DeviceNotAvailableWaitingCreationOnTimer, DeviceNotAvailableSessionValid, DeviceNotAvailableSessionInvalid }
		internal DeviceState rbjac = DeviceState.DeviceNotCreated;
		internal RenderingState rbizv = RenderingState.DrawingEnabled;
		internal readonly object rbizw = new object();
		// The cached title position (null when it must be worked out again) and the page settings of a vector print.
		internal ChartTitlePosition rbiyg;
		internal System.Drawing.Printing.PageSettings rbiwt;

		// The GDI render target being drawn (set with the GDI engine m_rdGDI) and its destination.
		internal global::ElvaRo.RenderingEngines.Gdi.DeviceContext rbjfw;
		internal ElvaRo.Common.InternalEnums.Destination rbiwq;
		// Annotations drawn in the current frame, their batched texts, and the engine in use: 9 (RenderingEngine9), 11 (RenderingEngine11), -1 none.
		internal System.Collections.Generic.List<Annotations.AnnotationXY> m_listDrawedAnnotations = new System.Collections.Generic.List<Annotations.AnnotationXY>();
		internal System.Collections.Generic.List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> m_listTextsDrawAnnotationsXY = new System.Collections.Generic.List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
		internal int m_iRenderEngine = -1;

		// The clamp range for line end coordinates before they go to the engine: the GDI device's values
		// (RenderDeviceGDIPlus MIN_/MAX_COORDINATE_ON_CLIP).
		private const float MIN_COORDINATE_ON_CLIP = -1000000.0f;
		private const float MAX_COORDINATE_ON_CLIP = 1000000.0f;

		// The map's "powered by" footer annotation and the links that a click on it opens (the footer draw fills both, and
		// stays away while the annotation is null).
		internal Annotations.AnnotationXY m_annotationMapPowered;
		internal System.Collections.Generic.List<string> m_listMapPoweredLinks = new System.Collections.Generic.List<string>();

		// The map's labels and city shapes of the current frame, parallel lists filled and cleared together.
		internal System.Collections.Generic.List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> rbjee = new System.Collections.Generic.List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
		internal System.Collections.Generic.List<global::ElvaRo.RenderingDefinitions.RectangleRD> rbjef = new System.Collections.Generic.List<global::ElvaRo.RenderingDefinitions.RectangleRD>();
		internal System.Collections.Generic.List<double> rbjeg = new System.Collections.Generic.List<double>();
		internal System.Collections.Generic.List<TextShadow> rbjeh = new System.Collections.Generic.List<TextShadow>();
		internal System.Collections.Generic.List<int> rbjei = new System.Collections.Generic.List<int>();
		internal System.Collections.Generic.List<DrawData> rbjej = new System.Collections.Generic.List<DrawData>();
		internal System.Collections.Generic.List<Maps.MapItemTitle> rbjek = new System.Collections.Generic.List<Maps.MapItemTitle>();

		// The common properties of the multi-series (block) rendering, rebuilt when the series count changes.
		internal ElvaRo.RenderingDefinitions.MultiSeriesCommonProperties rbjft;

		// The chart's scroll bars, and the axis indices of each segment, rebuilt with the axis layout.
		internal HorizontalScrollBarList m_listHorizontalScrollBars = new HorizontalScrollBarList();
		internal VerticalScrollBarList m_listVerticalScrollBars = new VerticalScrollBarList();
		internal System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<int>> rbjev = new System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<int>>();

		// Heights of the visible X axes in layout order and the extra bottom margin that the axis layout collects from them.
		internal System.Collections.Generic.List<float> rbjfc = new System.Collections.Generic.List<float>();
		internal float rbjfm;

		// The frame loop's starts: the timer of a frame put off to its interval, the queued-frame guard and
		// priority, and the delegate that thread-safe updates invoke on the dispatcher.
		private System.Windows.Threading.DispatcherTimer rbiwa;
		internal bool m_bInDelayedDraw;
		private System.Windows.Threading.DispatcherPriority m_priorityTimer = System.Windows.Threading.DispatcherPriority.Normal;
		private System.Action UpdateChartNowAction => UpdateChartNow;

		internal delegate void NoArgumentEventHandler(object sender, System.EventArgs e);

		// The paged Y solver the cursor tracking and marker passes take from a series.
		internal delegate LineSeriesCoordinateSolveResult SolveYCoordAtXCoordDelegate(float x, int pageIndex, int resolvePage = -1);

		// The frame loop's state (UpdateChartNow): the device state of the chart, the XY view's render
		// state, the render lock, the lock of the state, the frame timing. The begin/end-update count and
		// the export flag are m_iUpdateCount / m_bRenderingViaDC.
		internal enum ChartStatus { Null, Running, DeviceLost, DeviceResetPending, DeviceReset, RecreatePending, Disposed }
		internal enum ViewXYRenderState { Idle, Rendering, Suspended, Stopped }
		internal ChartStatus m_status = ChartStatus.Null;
		internal ViewXYRenderState m_viewXYRenderState = ViewXYRenderState.Idle;
		internal System.Threading.SpinLock m_lockRender = new System.Threading.SpinLock(false);
		internal readonly object m_renderStateLock = new object();
		internal System.Diagnostics.Stopwatch m_swMeasureRenderTime = new System.Diagnostics.Stopwatch();
		// The XY GDI pass's device context, rebuilt when the destination or file changes.
		internal global::ElvaRo.RenderingEngines.Gdi.DeviceContext m_viewXYGDIRenderer;

		// The update type of the render options; Sync without them.
		private ChartUpdateTypes GetUpdateType()
		{
			if (m_renderOptions == null)
				return ChartUpdateTypes.Sync;
			return m_renderOptions.UpdateType;
		}

		/// <summary>
		/// A chart position in screen coordinates, truncated to whole pixels (the chart manager's drag between charts).
		/// </summary>
		internal PointFloatXY PositionToScreen(PointFloatXY position)
		{
			System.Windows.Point scr = PointToScreen(new System.Windows.Point(position.X, position.Y));
			return new PointFloatXY((float)((int)scr.X), (float)((int)scr.Y));
		}

		/// <summary>
		/// A screen position in chart pixels (the inverse of PositionToScreen; WPF gives device-independent units).
		/// </summary>
		internal PointFloatXY PositionFromScreen(PointFloatXY position)
		{
			System.Windows.Point scr = PointFromScreen(new System.Windows.Point(position.X, position.Y));
			return new PointFloatXY((float)ElvaRo.WPF.BindableCharting.DpiHelper.DipToPx(scr.X, true), (float)ElvaRo.WPF.BindableCharting.DpiHelper.DipToPx(scr.Y, false));
		}

		/// <summary>
		/// Sets the control's cursor when it differs from the current one.
		/// </summary>
		internal void SetCursor(System.Windows.Input.Cursor cursor)
		{
			if (Cursor != cursor)
				Cursor = cursor;
		}

		/// <summary>
		/// The Alt key is the default modifier for debug zoom, and it is shared by all instances.
		/// </summary>
		internal static ElvaRo.Common.InternalEnums.ModKeys m_KeyDebugZoom = ElvaRo.Common.InternalEnums.ModKeys.Alt;

		/// <summary>
		/// Widening of the intensity grid's triangle edges in pixels; static, shared by all charts.
		/// </summary>
		internal static float m_fTriangleEdgeInc = 1.0f;

		/// <summary>
		/// The chart's rectangle on the print page for vector (GDI/SVG) printing; drawing is offset by its position
		/// (the printer sets it, the client size is taken from it).
		/// </summary>
		internal global::ElvaRo.RenderingDefinitions.RectangleRD m_rectForVectorPrint;

		/// <summary> The canvas the engine-error notice is put on (nothing sets it). </summary>
		internal System.Windows.Controls.Canvas m_canvas;

		// CollectVisibleAnnotations (LightningChart.EventsAndThemeColors) sorts the visible XY annotations into these two lists: behind the axes, and
		// all others; it clears and refills them each frame and reads them nowhere else.
		internal System.Collections.Generic.List<Annotations.AnnotationXY> rbjeq = new System.Collections.Generic.List<Annotations.AnnotationXY>();
		internal System.Collections.Generic.List<Annotations.AnnotationXY> rbjes = new System.Collections.Generic.List<Annotations.AnnotationXY>();

		// The X axis alternating-strip rectangles (LightningChartDefinitions fills them per axis and hands them to MakeRectListDrawData).
		internal System.Collections.Generic.List<global::ElvaRo.RenderingDefinitions.RectangleRD> rbjeo = new System.Collections.Generic.List<global::ElvaRo.RenderingDefinitions.RectangleRD>();

		/// <summary>
		/// The keyboard modifiers held now, as the chart's own flags.
		/// </summary>
		internal ElvaRo.Common.InternalEnums.ModKeys GetModifierKeys()
		{
			return global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToModKeys(System.Windows.Input.Keyboard.Modifiers);
		}

		/// <summary>
		/// Replaces the timer with a new dispatcher timer that calls the handler every intervalInMs;
		/// the old one is stopped. The caller starts it.
		/// </summary>
		private void CreateTimer(ref System.Windows.Threading.DispatcherTimer timer, NoArgumentEventHandler handler, int intervalInMs, bool runOnce)
		{
			if (timer != null)
				timer.Stop();
			timer = new System.Windows.Threading.DispatcherTimer();
			timer.Tick += new System.EventHandler(handler);
			timer.Interval = new System.TimeSpan(intervalInMs * System.TimeSpan.TicksPerMillisecond);
		}

		/// <summary>
		/// Points the text measurer at the active engine, or at the GDI engine when one is given; with
		/// neither, the measurer is cleared.
		/// </summary>
		internal void rbjid(global::ElvaRo.RenderingEngines.Gdi.RenderDeviceGDIPlus gdi)
		{
			if (gdi == null && m_rd != null)
			{
				rbjbe = new MeasureTextHandler(m_rd.MeasureString);
			}
			else if (gdi != null)
			{
				rbjbe = new MeasureTextHandler(gdi.MeasureString);
			}
			else
			{
				rbjbe = null;
			}
		}
	}
}
