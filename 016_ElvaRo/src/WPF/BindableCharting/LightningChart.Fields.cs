// Fields of the chart class that its partial files read and write and that none of them declares.
// Each type is taken from the files' own "field = new T(...)" assignments or, failing that, from the
// field's Hungarian prefix (m_b bool, m_i int, m_f float, m_d double, m_str string).
using System.Diagnostics;
using System.Threading;
using ElvaRo.RenderingDefinitions;
using InternalEnums = ElvaRo.Common.InternalEnums;
using ElvaRo.RenderingEngines.Gdi;
using ElvaRo.WPF.BindableCharting.Nags;

namespace ElvaRo.WPF.BindableCharting
{
    public sealed partial class LightningChart
    {
        internal RenderDeviceGDIPlus m_rdGDI;
        internal Views.ViewPolar.ViewPolar m_viewPolar;
        internal Views.ViewPie3D.ViewPie3D m_viewPie3D;
        internal Fill m_fillBackground;
        internal bool m_bMapDataDirty;
        internal MultiSeriesCommonProperties m_multiSeriesCommonProperties;
        internal ElvaRo.WPF.BindableCharting.Views.LegendBoxLayoutCalculator m_legendBoxLayoutCalculator;
        /// <summary> The chart size when the dragged legend boxes were last placed (LegendBoxLayoutCalculator; double.MinValue until then). </summary>
        internal double m_dChartPreviousHeight = double.MinValue;
        internal double m_dChartPreviousWidth = double.MinValue;
        /// <summary> Zero threshold of the label-angle test (CalculateLabelEllipseAlignedCenter); the axes keep the same value as m_cdDIT. </summary>
        private const double cdDIT = 1e-301;
        /// <summary> sqrt(2), the scale of the manipulation-delta threshold (LanneRen.ManipulationAndCapture). </summary>
        private static readonly double Sqrt2 = System.Math.Sqrt(2d);
        /// <summary> The theme, name and background brush the ColorTheme/ChartName/Background property callbacks store (ColorTheme's property default is Dark). </summary>
        internal ColorTheme m_colorTheme = ColorTheme.Dark;
        internal string m_strChartName = "";
        internal System.Windows.Media.Brush m_backgroundBrush = System.Windows.Media.Brushes.Black;
        internal DeviceContext m_dcGDI;
        internal EvaluationNag _evaluationNag;
        private ChangedSizeRenderingOldValues m_changedSizeCaptureRestoreValues;
        internal float m_fTotalHeightOfXAxesOnTop;
        internal ChartOptions m_chartOptions;
        internal Fill m_fillBlinkOnMap;
        internal int m_iBeginEndUpdateCount;
        internal SubscriptionEndedNag _subscriptionExpiredNag;
        internal TrialTimeAllmostOverNag _trialTimeAllmostOverNag;
        internal string m_strDestinationGDIFilename;
        internal LicensingNag _licensingNag;
        internal AcademicNag _academicNag;
        internal RenderingEngineGDI m_reGDI;
        internal int m_iVisibleXAxisCount;
        internal int m_iResizeWidth;
        internal int m_iResizeHeight;
        internal bool m_bDisposed;
        internal ManualResetEvent m_eventWaitForRenderToFinish;
        internal bool m_bTriggerGDIRender;
        internal bool m_bSaveFileSuccess;
        internal System.Windows.Threading.DispatcherTimer m_timerResizeUpdate;
        internal System.Windows.Controls.TextBlock m_tbEngineError;
        internal float[] m_aXAxisPosition;
        internal float m_fDPIYCoeff;
        internal int m_iVisibleYAxisCount;
        internal bool m_bContainsBitmaps;
        internal bool m_bCaptureImage;
        internal Fill m_fillBlinkOnPolarSector;
        internal Fill m_fillBlinkOnPolygon;
        internal bool m_bDisposing;
        internal bool m_bResizePending;
        internal string m_strHint;
        internal ThemeBasics m_CustomDynamicTheme;
        internal float m_fTotalWidthOfYAxesOnLeft;
        internal bool m_bDeviceCreatePending;
        internal bool m_bExporting;
        internal Stopwatch m_stopWatchSaveFrameTimeLimiter;
        internal bool m_bAskedSVGBitmapSaveByRenderFinish;
        internal bool m_bMouseCaptureChanging;
        internal bool m_bRestoreYAxisProperties;
        internal bool m_bUpdateAutomaticMargins;
        internal bool m_bWaitingForRefresh;
        internal bool m_bPixelOffsetRequired;
        internal int m_iLastError;
        internal System.Diagnostics.Stopwatch m_effectStopWatch;
        internal bool m_bHeadlessMode;
        internal Stopwatch m_swRenderingGap;
        internal bool m_bWaitingForFrame;
        internal bool m_bIsDPIAware;
        internal bool m_bConstructorRunning;
        internal int m_iColorRenderDeviceClear;
        internal ThemeBasics m_DynamicTheme;
        internal float m_fDPIFromMonitor;
        internal System.Collections.Generic.List<RenderingDefinitions.BatchTextDrawItem> m_listTextsDrawAnnotationsXY;
        internal float[] m_aYAxisPosition;
        internal bool m_bWaitingForLicenseUpdate;
        internal bool m_bIsDPIAwarenessHasChanged;
        internal bool m_bCheckLicenseDelayed;
        internal int m_iIndendedNextTick;
        internal bool m_bTweakPresentsDisabled;
        internal bool m_bManipulationHandled;
        internal bool m_bIsMouseDown;
        internal bool m_bMouseDoubleClicked;
        internal int m_iRenderEngine;
        internal RectangleRD m_resizeEventArgs;
        internal bool m_bFirstPanOnManipulation;
        internal bool m_bRestoreXAxisProperties;
        internal bool m_bIsRenderGapWarningEmitted;
        internal int m_iLicenseWaitStarted;
        internal DrawChartDelegate m_delegateDrawChart;
        internal bool m_bRenderingPending;
        internal bool m_bManipulationInertia;
        internal bool m_bStartPanning;
        internal float m_fTouchMoveX;
        internal float m_fTouchMoveY;
        internal float m_fFirstZoomOnManipulationViewRoundDistance;
        internal string m_strRenderType;
        internal Double2 m_d2LastUserInteractiveObjectMovePos;
        internal bool m_bFireMouseLeaveEvent;
        internal ElvaRo.RenderingDefinitions.RectangleRD m_rectEvalNag;
        internal bool m_bIsXP;
        internal int m_iCoreCount;
        internal bool m_bAllowBitmapSaveOnSVG;
        internal bool m_bWarningCheckCounter;
        internal float m_fTouchDownX;
        internal float m_fTouchDownY;
        internal int m_iBeginEndUpdateCountPublic;
        internal int m_iLastRemainingUsageDaysForEvalLicense;
        internal int m_iLicenseDelayedRenderingStarted;
        internal int m_iLastFrameTick;
        internal int m_iLastFrameTime;
        internal bool m_bRenderingDX;
        internal bool m_bTimeredErrorPending;
        internal bool m_bManipulationRunning;
        internal bool m_bFirstZoomOnManipulationViewRound;
        internal float m_fFirstZoomOnManipulationViewRoundScale;
        internal string m_strFileNameOnSave;
        internal TouchPointContainer m_touchPointContainer;
        private OnResizeDelegate m_onResizeDelegate;
        internal bool m_bRequestRenderingPending;
        internal SizeInt m_lastOutputStreamSize;
        internal int m_iLastWidthOnAspectRatio;
        internal int m_iLastHeightOnAspectRatio;
        internal bool m_bWasCorrectOnLastRun;
        internal bool m_bEnableBeginUpdateCountOnResizeTimer;
        internal double m_dSetWidthAtResize;
        internal double m_dSetHeightAtResize;
        internal string m_strTimeredErrorMsg;
        internal int m_iEnabledDirectionalLightCount;
        internal int m_iEnabledPointLightCount;
        internal double m_dPolarAvailableDiameterPx;
        internal bool m_bInDelayedDraw;
        internal bool m_bLastErrorHandled;
        internal string m_strLastErrorDetails;
        internal string m_strLastErrorStackTrace;
        internal bool m_bDebugHelpReq;
        internal Double2 m_d2UserInteractiveDeviceDownEventCoord;
        // This chart is a WPF control: GenEngineInitSettings (LanneRen.HardwareAndColors) hands it to the engines as wpfControl, which picks their WPF
        // presentation (hidden HwndSource, shared surface, D3DImage). Nothing else sets it.
        internal bool m_bIsWpfControl = true;
        internal int m_iID;
        internal bool m_bDrawingFirstTime;
        internal bool m_bThrowTimeredError;
        internal int m_iEngineInitFailCount;
        internal ActiveView m_chartType;
        internal Annotations.AnnotationXY m_annotationMapPowered;
        internal System.Collections.Generic.List<Axes.AxisX> m_listVisibleXAxes = new System.Collections.Generic.List<Axes.AxisX>();
        internal System.Collections.Generic.List<Axes.AxisY> m_listVisibleYAxes = new System.Collections.Generic.List<Axes.AxisY>();
        internal System.Collections.Generic.List<float> m_listXAxisHeight = new System.Collections.Generic.List<float>();
        internal DeviceState m_deviceState = DeviceState.DeviceNotCreated;
        internal RenderingState m_renderingState = RenderingState.DrawingEnabled;
        internal object m_renderingStateLock = new object();
        internal SpinLock m_spinLockAllowRendering = new SpinLock(false);
        internal ChartTitlePosition m_titlePosition;
        private System.Windows.Threading.DispatcherTimer m_timerRenderDeviceRecreater;
        internal System.Collections.Generic.List<RectangleRD> m_listGridFillRectsX = new System.Collections.Generic.List<RectangleRD>();
        internal System.Collections.Generic.List<RectangleRD> m_listGridFillRectsY = new System.Collections.Generic.List<RectangleRD>();
        internal int m_renderTargetTextureEnhancedAA = -1;
        internal DrawDataGdi m_ddFillChartStencilGDI;
        internal ElvaRo.RenderingEngine.DrawData m_ddFillWholeArea;
        internal HorizontalScrollBarCollection m_listHorizontalScrollBars;
        internal VerticalScrollBarCollection m_listVerticalScrollBars;
        internal ScrollBarBase m_scrollBarUnderDragging;
        internal System.Windows.Controls.Canvas m_canvas;
        internal RectangleRD m_rectForVectorPrint;
        internal System.Collections.Generic.List<Annotations.AnnotationXY> m_listDrawedAnnotations = new System.Collections.Generic.List<Annotations.AnnotationXY>();
        internal ElvaRo.RenderingEngine.IRenderingEngine m_OrgEngine;
        internal ChartManager.ChartManager m_chartManager;
        internal System.Drawing.Graphics m_destinationGraphicsPrintGDI;
        internal PointFloat[] m_aCurrentPoints;
        internal PointFloat[] m_aLastPoints;
        internal PointFloat[] m_aLastZoomPoints;
        /// <summary> Event calls made after the frame is drawn, when RaiseEventsAfterDraw is on. </summary>
        internal System.Collections.Generic.Queue<DelegateListEntry> m_qDelegateEventsAfterDraw = new System.Collections.Generic.Queue<DelegateListEntry>();
        /// <summary> Where the GDI engine draws: screen, print or a vector file. </summary>
        internal InternalEnums.Destination m_destinationGDI;
        /// <summary> The empty rectangle that turns the GDI clip off. </summary>
        internal RectangleRD GDIRectFEmpty = RectangleRD.Empty;
        internal delegate void ImageDrawnHandler();
        /// <summary> Raised when a captured frame has been drawn; the save, copy and print paths take the image then. </summary>
        internal event ImageDrawnHandler ImageDrawnOnChart;
            // Further fields that the partial files use and none declares (types from the
        // files' own assignments, the methods that take them by ref, and the values stored in them).
        /// <summary> Timer callback form that SetupTimer takes (sender, arguments). </summary>
        internal delegate void EventHandlerDelegate(object sender, System.EventArgs e);
        internal ElvaRo.Licensing.CustomLicense m_license;
        internal bool _drawSubscriptionEndedNag;
        internal int _iAlfErrorLevel;
        internal int _iAlfUpdateErrorLevel;
        private readonly object _alfErrorLevelLock = new object();
        internal System.Collections.Generic.List<BatchTextDrawItem> m_listMapItemNames = new System.Collections.Generic.List<BatchTextDrawItem>();
        internal System.Collections.Generic.List<TextShadow> m_listMapItemNameShadows = new System.Collections.Generic.List<TextShadow>();
        internal System.Collections.Generic.List<RectangleRD> m_listMapItemNameRectangles = new System.Collections.Generic.List<RectangleRD>();
        internal System.Collections.Generic.List<int> m_listMapItemNameRectangleLayers = new System.Collections.Generic.List<int>();
        internal System.Collections.Generic.List<double> m_listMapItemNameRectangleAngles = new System.Collections.Generic.List<double>();
        internal System.Collections.Generic.List<ElvaRo.RenderingEngine.DrawData> m_listCityShapeDrawData = new System.Collections.Generic.List<ElvaRo.RenderingEngine.DrawData>();
        internal System.Collections.Generic.List<Maps.MapItemTitle> m_listMapItemTitles = new System.Collections.Generic.List<Maps.MapItemTitle>();
        internal System.Collections.Generic.List<string> m_listMapPoweredLinks = new System.Collections.Generic.List<string>();
        private SharpDX.Matrix m_mtxIdentity = SharpDX.Matrix.Identity;
        private SharpDX.Matrix m_oldView = SharpDX.Matrix.Identity;
        private SharpDX.Matrix m_oldProjection = SharpDX.Matrix.Identity;
        internal System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<int>> m_dictAxisSegments = new System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<int>>();
        internal System.Collections.Generic.List<float> m_listYAxisWidth = new System.Collections.Generic.List<float>();
        internal System.Collections.Generic.List<Alignment> m_listXAxisOriginalLabelPos = new System.Collections.Generic.List<Alignment>();
        internal System.Collections.Generic.List<AlignmentVertical> m_listXAxisOriginalVerticalAligns = new System.Collections.Generic.List<AlignmentVertical>();
        internal System.Collections.Generic.List<XAxisTitleAlignmentVertical> m_listXAxisOriginalTitleVerticalAligns = new System.Collections.Generic.List<XAxisTitleAlignmentVertical>();
        internal System.Collections.Generic.List<XAxisTitleAlignmentVertical> m_listXAxisOriginalUnitsVerticalAligns = new System.Collections.Generic.List<XAxisTitleAlignmentVertical>();
        internal System.Collections.Generic.List<Alignment> m_listXAxisOriginalMajorTickStyleAlingments = new System.Collections.Generic.List<Alignment>();
        internal System.Collections.Generic.List<Alignment> m_listXAxisOriginalMinorTickStyleAlingments = new System.Collections.Generic.List<Alignment>();
        internal System.Collections.Generic.List<Annotations.AnnotationXY> m_listAnnotationBehindSeries = new System.Collections.Generic.List<Annotations.AnnotationXY>();
        internal System.Collections.Generic.List<Annotations.AnnotationXY> m_listAnnotationFrontSeries = new System.Collections.Generic.List<Annotations.AnnotationXY>();
        internal System.Collections.Generic.List<BatchTextDrawItem> m_listAnnotationBehindSeriesStrings = new System.Collections.Generic.List<BatchTextDrawItem>();
        internal System.Collections.Generic.List<BatchTextDrawItem> m_listAnnotationFrontSeriesStrings = new System.Collections.Generic.List<BatchTextDrawItem>();
        internal System.Collections.Generic.List<EngineInitResult> m_listEngineInitResults = new System.Collections.Generic.List<EngineInitResult>();
        internal System.Windows.Vector m_translationSum;
        internal System.Windows.Vector m_scaleProduct = new System.Windows.Vector(1, 1);
        internal System.Diagnostics.Stopwatch m_stopWatchUpdateManipulationDeltaInterval = new System.Diagnostics.Stopwatch();
        internal ElvaRo.RenderingEngine.DrawData m_ddBGRoundStencil;
        internal PointFloat m_BGLastCenter;
        internal float m_BGLastRadius;
        internal double m_BGLastStartAngle;
        internal double m_BGLastEndAngle;
        internal ElvaRo.RenderingEngines.Gdi.DrawDataGdi m_ddFillWholeAreaGDI;
        internal ElvaRo.RenderingEngine.DrawData m_ddDrawTestPattern;
        internal System.Windows.Threading.DispatcherTimer m_tDrawTimer;
        internal System.Windows.Threading.DispatcherTimer m_effectControllerTimer;
        internal System.Windows.Threading.DispatcherTimer m_timerErrorPending;
        internal System.Windows.Threading.DispatcherTimer m_scalingTimer;
        internal System.Windows.Threading.DispatcherPriority m_priorityTimer = System.Windows.Threading.DispatcherPriority.Normal;
        internal System.Action m_ActionDrawChart;
        internal System.Windows.Rect m_formPadding;
        internal System.Windows.Interop.HwndSource m_hWndSource;
        internal System.Windows.Interop.HwndSourceHook m_hookToWndProc;
        internal System.IntPtr m_parentHwnd;
        internal System.Windows.Interop.D3DImage m_d3dImageWPF;
        internal System.Windows.Controls.Image m_imageWPF;
        internal System.Drawing.Printing.PageSettings m_pageSettings;
        internal System.Drawing.Printing.PageSettings m_pageSettingsForVectorPrint;
        internal System.Drawing.Printing.PrinterSettings m_printerSettings;
        internal ColorRD m_colorFillBlinkOnMap;
        internal ColorRD m_colorFillBlinkOnHighLowSeries;
        internal ColorRD m_colorFillBlinkOnPolygonSeries;
        internal ColorRD m_colorBlinkOnSeriesXY;
        internal ColorRD m_colorFillBlinkOnPolarSector;
        internal System.Windows.Input.Cursor m_cursorStoredByEffectTimer;
        internal System.IO.Stream m_streamOutput;
        internal System.IO.Stream m_streamOnSave;
        internal TargetImageFormat m_imageFormatOnSave;
        internal ClipboardImageFormat m_clipboardImageformat;
        internal BitmapAntialiasOptions m_antialiasOptionsOnSave;
        internal PixelFormat m_lastOutputStreamFormat;
        internal SharedFont m_fontHintText;
        internal SharedFont m_fontRenderType;
        internal object m_objTimeredErrorSender;
        internal ColorTheme _ThemeChanged;
        internal RectangleRD m_rectOldClipForPersistence;
        internal ElvaRo.RenderingDefinitions.PointFloat m_pfPixelAlignmentOffset;
        internal PointFloat m_pfGdiLocationFactor = new PointFloat(1f, 1f);
        internal bool m_mouseEventArgsAtLeave;
        internal InteractiveDeviceButtonState m_mouseStateAtLeave;
        internal InternalEnums.EnumLastMouseEvent m_eLastMouseEvent;
        internal System.Windows.Input.MouseButtonEventArgs m_eventArgsForPointerPressed;
        internal System.Windows.Input.MouseButtonEventArgs m_eventArgsForPointerReleased;
        internal InternalEnums.FRLimitTypesInt m_eFpsLimitType;
        internal long m_lFrameCount;
        internal System.Random m_randomizer = new System.Random();
        internal System.Lazy<uint> m_maxAntiAliasLevel;
        internal RendererDeviceType m_deviceTypeCurrent;
        /// <summary> Root of the visual tree that holds the chart, cached by the pixel-alignment walk (LanneRen.DrawChart). </summary>
        internal System.Windows.Media.Visual m_VisualRoot;
        /// <summary> Tick count when the evaluation notice was last shown (LanneRen.DrawChart shows it again after 12 hours). </summary>
        internal int m_iLastTickCountForEvalLicense;
        /// <summary> Raised when the monitor DPI changes (LanneRen.cs); a handler may refuse the window resize. </summary>
        public event DPIChangedHandler OnDPIChanged;
        // Win32 constants that the partial files name (window messages and SetWindowPos flags; values per the Windows SDK).
        private const int WM_PAINT = 0x000F;
        private const int WM_DISPLAYCHANGE = 0x007E;
        private const int WM_NCMOUSEMOVE = 0x00A0;
        private const int WM_DPICHANGED = 0x02E0;
        private const int SWP_SHOWWINDOW = 0x0040;
        // The clamp range for line end coordinates before they go to the engine; the same values as the
        // GDI device's (RenderDeviceGDIPlus MIN_/MAX_COORDINATE_ON_CLIP).
        private const float MIN_COORDINATE_ON_CLIP = -1000000.0f;
        private const float MAX_COORDINATE_ON_CLIP = 1000000.0f;
        // Feature numbers that the partial files compare and return; LightningChart.SaveAndClipboard's function-key
        // mapping gives their values (F11 -> FeatureNumberViewPie3D, F12 -> FeatureNumberViewSmith),
        // and LightningChart.DisposeAndResize compares the first with the engine's DirectX version (11).
        private const int FeatureNumberViewPie3D = 11;
        private const int FeatureNumberViewSmith = 12;
        // FeatureNumberTraderPro: the licence result the frame loop waits 4000 ms on.
        private const int FeatureNumberTraderPro = 21;
        /// <summary> True when the current engine is the Direct3D 11 one (GetDirectX() gives 11). </summary>
        internal bool IsDirect3D11Rendering
        {
            get { return m_rd != null && m_rd.GetDirectX() == 11; }
        }
    }
}
