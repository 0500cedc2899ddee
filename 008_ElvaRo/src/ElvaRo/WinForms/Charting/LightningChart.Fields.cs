// LightningChart's fields (LanneRen.AxisPlacement.cs holds m_rd). Each type is the one its assignments and arguments
// give.
namespace ElvaRo.WinForms.Charting
{
	public sealed partial class LightningChart
	{
		internal int globalTouchFrameCnt;
		internal PointFloat[] globalTouchIntPoints = new PointFloat[2];
		internal bool globalTouchMinDistanceModeSet;
		internal bool globalTouchMinDistanceModeSet2;
		internal bool globalTouchOngoing;
		internal System.Windows.Forms.Label lmtbq;
		internal Views.View3D.View3DBase lmtbs;
		internal Views.ViewBase lmtbt;
		internal bool lmtbu;
		internal bool lmtbv;
		internal bool lmtbw;
		internal bool lmtbx;
		internal ElvaRo.RenderingDefinitions.ColorRD lmtby;
		internal ElvaRo.RenderingDefinitions.ColorRD lmtbz;
		internal ElvaRo.RenderingDefinitions.ColorRD lmtca;
		internal ElvaRo.RenderingDefinitions.ColorRD lmtcb;
		internal ElvaRo.RenderingDefinitions.ColorRD lmtcc;
		internal ElvaRo.RenderingDefinitions.ColorRD lmtcd;
		internal ElvaRo.Common.InternalEnums.Destination lmtcg;
		internal System.Drawing.Graphics lmtch;
		internal System.Diagnostics.Stopwatch lmtcl;
		internal Fill lmtcm;
		internal Fill lmtcn;
		internal Fill lmtco;
		internal int lmtcq;
		internal bool lmtcr;
		internal int lmtcs;
		internal int lmtct;
		internal int lmtcu;
		internal int lmtcv;
		internal int lmtcw;
		internal int lmtda;
		internal int lmtdb;
		internal int lmtdg;
		internal System.IntPtr lmtdk;
		internal ElvaRo.RenderingDefinitions.Double2 lmtdl;
		internal string lmtdp;
		internal int lmteb;
		internal int lmtec;
		internal bool lmtee;
		internal bool lmtef;
		internal int lmteh;
		internal int lmtek;
		internal int lmtel;
		internal ElvaRo.RenderingDefinitions.RectangleRD lmtem;
		internal System.Diagnostics.Stopwatch lmten = new System.Diagnostics.Stopwatch(); // the frame timer RenderFrameCore restarts
		internal long lmtes; // long: LanneRen.RenderFrame:1031 stores lmten.ElapsedTicks (like lmtep/lmteq/lmter)
		internal bool lmtfh;
		internal bool lmtfi;
		internal bool lmtfj;
		internal dgjsy lmtfk;
		internal System.Threading.SpinLock lmtfm;
		internal bool lmtfn;
		internal bool lmtfo;
		internal bool lmtfp;
		internal bool lmtfq;
		internal dgjsz lmtfr;
		internal ElvaRo.RenderingDefinitions.ColorRD lmtfs;
		internal bool lmtft;
		internal bool lmtfu;
		internal PointFloat lmtfv;
		internal bool lmtfw;
		internal bool lmtfx;
		internal float lmtfy;
		internal bool lmtga;
		internal bool lmtgb;
		internal bool lmtge;
		internal ElvaRo.WPF.BindableCharting.MessageSeverity lmtgf;
		internal MessageType lmtgg;
		internal object lmtgh;
		internal string lmtgi;
		internal string lmtgj;
		internal System.DateTime lmtgk;
		internal bool lmtgl;
		internal bool lmtgn;
		internal float lmtgq;
		internal bool lmtgr;
		internal dgjsu lmtgt;
		internal dgjsu lmtgu;
		internal int lmtgv;
		internal CustomMessageOptions lmtgw;
		internal int lmtgx;
		internal gtawn lmtgy;
		internal int lmtgz;
		internal gtawn lmtha;
		internal int lmthb;
		internal static int lmthc; // static: its one reader is the static __embed_get_m_iChartCount (LanneRen.cs:660)
		// m_iCreatedChartsCount / m_iTotalChartCount: static (LanneRen.ViewsAndUpdates ibifk reads lmthd statically).
		internal static int lmthd;
		internal static int lmthe;
		// m_delegateDrawChart / m_onResizeDelegate (LanneRen.ViewsAndUpdates:181-182 sets them; LanneRenWinForms invokes lmtcf).
		internal System.Action lmtcf;
		internal System.Action lmtdj;
		internal System.Action lmthh;
		internal ElvaRo.Licensing.CustomLicense lmthp;
		internal bool lmtib;
		internal bool lmtid;
		internal bool lmtik;
		internal bool lmtim;
		internal bool lmtio;
		internal System.Diagnostics.Stopwatch lmtip;
		internal System.Diagnostics.Stopwatch lmtiq;
		internal System.Threading.ManualResetEvent lmtir;
		internal string lmtis;
		internal bool lmtit;
		internal BitmapAntialiasOptions lmtiu;
		internal System.IO.Stream lmtiv;
		internal TargetImageFormat lmtiw;
		internal ClipboardImageFormat lmtix;
		private dgjtb lmtiy;
		internal bool lmtja;
		internal bool lmtjb;
		internal bool lmtji;
		internal System.Collections.Generic.Dictionary<object, dgjtc> lmtjj;
		internal ElvaRo.RenderingDefinitions.RectangleRD lmtjk;
		internal ElvaRo.RenderingDefinitions.RectangleRD lmtjl;
		internal System.Collections.Generic.List<ElvaRo.RenderingDefinitions.BatchTextDrawItem> lmtjm;
		internal System.Collections.Generic.List<ElvaRo.RenderingDefinitions.BatchTextDrawItem> lmtjn;
		internal ElvaRo.RenderingDefinitions.PointFloat lmtjq;
		internal float lmtjr;
		internal double lmtjs;
		internal double lmtjt;
		internal bool lmtjv;
		// The map-label lists and the city-stamp list (the five lists filled together in LightningChart.MapData and read in
		// LightningChart.MapDrawing) and the whole-area stencil (m_ddFillWholeArea).
		internal System.Collections.Generic.List<ElvaRo.RenderingDefinitions.BatchTextDrawItem> lmtjw = new System.Collections.Generic.List<ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
		internal System.Collections.Generic.List<ElvaRo.RenderingDefinitions.RectangleRD> lmtjx = new System.Collections.Generic.List<ElvaRo.RenderingDefinitions.RectangleRD>();
		internal System.Collections.Generic.List<double> lmtjy = new System.Collections.Generic.List<double>();
		internal System.Collections.Generic.List<TextShadow> lmtjz = new System.Collections.Generic.List<TextShadow>();
		internal System.Collections.Generic.List<int> lmtka = new System.Collections.Generic.List<int>();
		internal System.Collections.Generic.List<ElvaRo.RenderingEngine.DrawData> lmtkb = new System.Collections.Generic.List<ElvaRo.RenderingEngine.DrawData>();
		internal ElvaRo.RenderingEngine.DrawData lmtke;
		internal ElvaRo.RenderingEngine.DrawData lmtkf;
		internal System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<int>> lmtkn;
		internal int lmtkp;
		internal int lmtkq; // top margin: int like lmtkp/lmtkr/lmtks (m_iMarginTop; LanneRen.XGridsAndMargins reads it as int)
		internal int lmtkr;
		internal int lmtks;
		internal System.Collections.Generic.List<Axes.AxisX> lmtkt = new System.Collections.Generic.List<Axes.AxisX>(); // the visible X axes LanneRen.XGridsAndMargins clears and fills each layout pass (m_listVisibleXAxes)
		internal System.Collections.Generic.List<float> lmtku = new System.Collections.Generic.List<float>(); // LanneRen.AxisPlacement does Clear/Add/index
		internal int lmtlb;
		internal float[] lmtlc;
		internal bool lmtld;
		internal float lmtle;
		internal int lmtlh;
		internal float[] lmtli;
		internal bool lmtlj;
		internal float lmtlk;
		internal ElvaRo.RenderingDefinitions.MultiSeriesCommonProperties lmtll;
		internal gtawf lmtlq;
		internal ElvaRo.RenderingDefinitions.RectangleRD lmtlu;
		internal System.Windows.Forms.Cursor lmtlv;
		internal MultiTouchDownEventHandler lmtlx;
		internal MultiTouchMoveEventHandler lmtly;
		internal MultiTouchUpEventHandler lmtlz;
		internal ThemeBasics m_CustomDynamicTheme;
		internal System.IntPtr m_CustomHwnd;
		internal ThemeBasics m_DynamicTheme;
		internal ElvaRo.RenderingEngine.IRenderingEngine m_OrgEngine;
		internal ElvaRo.RenderingDefinitions.RectangleRD m_VisibleRangeRect;
		internal bool m_bChartSizeChanged;
		internal bool m_bContextMenuJustOpeningAfter;
		internal bool m_bControlLoaded;
		internal bool m_bDisposed;
		internal bool m_bDisposing;
		internal bool m_bDpiUpdatePending;
		internal bool m_bHighQualityFontBackgroundAlphaInvalidPropMsgGiven;
		internal bool m_bInDelayedDraw;
		internal int m_bInvalidateNeeded;
		internal bool m_bIsCollectiorTickProps;
		internal bool m_bIsRenderPending;
		internal bool m_bIsUpdateForced;
		internal bool m_bIsUpdateRenderLoggedForLater;
		// The resize step (BeforeTransformAnnotationPointCoordinates, InitializeResize) names the resize state under these names; the
		// frame reads it as lmtbw (pending), lmtcu/lmtcv (requested size) and lmtct/lmtcs (client size).
		internal bool m_bIsUpdateRenderRequired { get { return lmtbw; } set { lmtbw = value; } }
		internal bool m_bMapsChanged;
		internal bool m_bRecreateRT;
		internal bool m_bTimeredErrorPending;
		internal bool m_bTriggerGDIRender;
		internal bool m_bTweakPresentsDisabled;
		internal bool m_bUpdateRenderSkipIfInprogress;
		internal bool m_bWaitingForFrame;
		internal bool m_bWasCorrectOnLastRun;
		internal bool m_bWasPanEnabledOnGestureGegin;
		internal bool m_bWasZoomEnabledOnGestureGegin;
		internal ChartManager.ChartManager m_chartManager;
		internal ChartOptions m_chartOptions;
		internal ActiveView m_chartType;
		internal int m_clientHeight { get { return lmtcs; } set { lmtcs = value; } }
		internal int m_clientWidth { get { return lmtct; } set { lmtct = value; } }
		internal ColorTheme m_colorTheme;
		internal ElvaRo.RenderingDefinitions.Double2 m_currentMouseDownPosition;
		internal double m_dLastZoomFactor3DView;
		internal double m_dV_height;
		internal double m_dV_width;
		internal uint m_dwLastArguments;
		internal System.Windows.Forms.Timer m_effectControllerTimer;
		internal float m_fMultiTouchStartingDistance;
		internal float m_fMultiTouchStartingZoomScale;
		internal float m_fMultiTouch_FirstModValue;
		internal float m_fMultiTouch_FirstModValueOldValue;
		internal Fill m_fillBackground;
		// The chart's size under the name its readers use: the client size lmtcs/lmtct that the frame keeps.
		internal int m_iChartHeight { get { return lmtcs; } }
		internal int m_iChartWidth { get { return lmtct; } }
		internal int m_iEnabledDirectionalLightCount;
		internal int m_iEnabledPointLightCount;
		internal int m_iLastError;
		internal int m_iLastFrameTime;
		internal int m_iRenderHandle;
		internal int m_iRenderTargetId;
		internal int m_id;
		internal int m_isStartDispose;
		internal int m_lClientHeight { get { return lmtcv; } set { lmtcv = value; } }
		internal int m_lClientWidth { get { return lmtcu; } set { lmtcu = value; } }
		internal ushort m_lastArguments;
		internal MessageType m_lastMessageType;
		internal ElvaRo.WPF.BindableCharting.PixelFormat m_lastOutputStreamFormat;
		internal System.Windows.Forms.Control m_parentKeeper;
		internal ElvaRo.RenderingEngine.IRenderingEngine m_rd;
		internal ElvaRo.RenderingDefinitions.RectangleRD m_rectGraph;
		internal Views.RenderOptionsCommon m_renderOptions;
		internal bool m_renderingRequiredChangeState;
		internal string m_strHint;
		internal System.IO.Stream m_streamOutput;
		internal Titles.ChartTitle m_title;
		internal Views.View3D.View3D m_view3D;
		internal Views.ViewPie3D.ViewPie3D m_viewPie3D;
		internal Views.ViewPolar.ViewPolar m_viewPolar;
		internal Views.ViewSmith.ViewSmith m_viewSmith;
		internal Views.ViewXY.ViewXY m_viewXY;
		internal global::gtawh m_reGDI;
		internal byte[] _featureNumbers;
		internal int lmtde;
		internal ElvaRo.RenderingDefinitions.Double2 lmtfd;
		internal ScrollBarBase m_currentlyInteractingScrollBar;
		internal int lmtdf;
		internal int lmtds;
		internal int lmtcx;
		internal ElvaRo.RenderingDefinitions.RectangleRD lmtlo;
		internal int m_iChartHeightPx;
		internal int m_iChartWidthPx;
		internal int m_iIndendedNextTick;
		internal bool isPrinting;
		// Print state PrintProvider sets: the printer settings handed to the print document (null keeps the document's own) and the
		// page being printed as vector output. The static-render flag of a print pass is lmtbu, so the drawn frame raises
		// ImageDrawnOnChart and the page is completed.
		internal System.Drawing.Printing.PrinterSettings PrinterSettings_;
		internal System.Drawing.Printing.PageSettings PrintPageSettings_AmIPrinting;
		// The page settings the public Print takes a copy of and PrintWithPageSetup stores (m_pageSettings).
		internal System.Drawing.Printing.PageSettings m_pageSettings;
		// The mouse buttons held when the pointer left the control (m_mouseStateAtLeave; LightningChart.cs Chart_MouseLeave/ResetAfterMouseLeave/Chart_MouseEnter).
		internal global::gtayt lmtiz;
		// PointLineSeries.AddPoints reads it; Off, set by nothing.
		internal SeriesXY.StatisticsAutoCalculationLevel m_enumStatAutoCalcLevel;
		// PrintProvider's two size steps: the render target back at the control's size, drawn again when render is true; and the
		// stored render-target size made unknown, so the next resize sees a change (as PrintProvider sets the last resize size to
		// -1 beside it).
		internal void restoreSizeAxis(bool render) { ResizeOnDrawChartMain(ClientSize.Width, ClientSize.Height); if (render) CheckNonActivatedHandling(); }
		internal void invalidateRenderSize() { m_clientWidth = -1; m_clientHeight = -1; }
		// The last press and release (m_eventArgsForPointerPressed/Released), set by OnMouseDown/OnMouseUp.
		internal System.Windows.Forms.MouseEventArgs LastMouseDown, LastMouseUp;
		// The licence notices (created and drawn by the code in Nags/).
		internal Nags.EvaluationNag _evaluationNag;
		internal Nags.AcademicNag _academicNag;
		internal Nags.LicensingNag _licensingNag;
		internal Nags.TrialTimeAllmostOverNag _trialTimeAllmostOverNag;
		internal Nags.SubscriptionEndedNag _subscriptionExpiredNag;
		// RefreshAnnotations' three per-render lists: the back list, the behind-axis list, the front list.
		internal System.Collections.Generic.List<Annotations.AnnotationXY> m_listAnnotationsBack = new System.Collections.Generic.List<Annotations.AnnotationXY>();
		internal System.Collections.Generic.List<Annotations.AnnotationXY> m_listAnnotationsBehindAxis = new System.Collections.Generic.List<Annotations.AnnotationXY>();
		internal System.Collections.Generic.List<Annotations.AnnotationXY> m_listAnnotationsFront = new System.Collections.Generic.List<Annotations.AnnotationXY>();
		// ThemeChanged's backing field (LightningChart.ColorsAndClipBounds).
		internal ColorTheme _ThemeChanged;
		// The designer container Dispose(bool) frees (LightningChart.ControlOverrides; InitializeComponent's pair in LightningChart.ColorsAndClipBounds).
		private System.ComponentModel.IContainer components = null;
		// The custom-message timer LightningChart.ScrollBarsAndMessages creates through SetupTimer(ref System.Windows.Forms.Timer, ...) and starts.
		internal System.Windows.Forms.Timer m_SetChartMessageAsCustomMessageTimer;
		// The constructor's 1000 ms timer, the frame-delay timer and the scaling timer (LanneRen.ViewsAndUpdates/RenderFrame create them through
		// SetupTimer(ref System.Windows.Forms.Timer, ...) = SetupTimer; LightningChart.ControlOverrides frees them).
		internal System.Windows.Forms.Timer lmtbl, lmtbp, m_scalingTimer;
		// Dispose(bool) counts disposed charts here (m_iDisposedChartsCount, static).
		internal static int m_IsReparentedCustomChart;
	}
}
