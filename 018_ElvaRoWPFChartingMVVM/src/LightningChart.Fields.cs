// Fields of the chart that its partial files read.
using System;
using System.Collections.Generic;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Nags;

namespace ElvaRo.WPF.ChartingMVVM
{
    public sealed partial class LightningChart
    {
        internal RectangleRD GDIRectFEmpty = RectangleRD.Empty;
        internal static readonly double Sqrt2 = System.Math.Sqrt(2d);
        internal OverLayImageBrush _academicNag;
        internal bool _drawSubscriptionEndedNag;
        internal OverLayImageGame _evaluationNag;
        internal OverlayToolSlot _licensingNag;
        internal SubscriptionEndedNag _subscriptionExpiredNag;
        internal TrialTimeAllmostOverNag _trialTimeAllmostOverNag;
        internal System.Windows.Media.Visual m_VisualRoot;
        internal PointFloat[] m_aCurrentPoints;
        internal PointFloat[] m_aLastPoints;
        internal PointFloat[] m_aLastZoomPoints;
        internal float[] m_aXAxisPosition;
        internal float[] m_aYAxisPosition;
        internal Annotations.AnnotationXY m_annotationMapPowered;
        internal bool m_bAskedSVGBitmapSaveByRenderFinish;
        internal bool m_bCaptureImage;
        internal bool m_bConstructorRunning;
        internal bool m_bContainsBitmaps;
        internal bool m_bDeviceCreatePending;
        internal bool m_bDrawingFirstTime;
        internal bool m_bEnableBeginUpdateCountOnResizeTimer;
        internal bool m_bExporting;
        internal bool m_bFirstZoomOnManipulationViewRound;
        internal bool m_bIsDPIAware;
        internal bool m_bIsRenderGapWarningEmitted;
        internal bool m_bIsXP;
        internal bool m_bManipulationHandled;
        internal bool m_bManipulationRunning;
        internal bool m_bMapDataDirty;
        internal bool m_bPixelOffsetRequired;
        internal bool m_bRenderingPending;
        internal bool m_bResizePending;
        internal bool m_bRestoreXAxisProperties;
        internal bool m_bRestoreYAxisProperties;
        internal bool m_bStartPanning;
        internal bool m_bUpdateAutomaticMargins;
        internal bool m_bWaitingForRefresh;
        internal bool m_bWarningCheckCounter;
        internal System.Windows.Controls.Canvas m_canvas;
        internal ChangedSizeRenderingOldValues m_changedSizeCaptureRestoreValues;
        internal ColorRD m_colorBlinkGradient;
        internal ColorRD m_colorFillBlinkOnMap;
        internal ColorRD m_colorStencilClear = new ColorRD(0, 0, 0, 0);
        internal Double2 m_d2LastUserInteractiveObjectMovePos;
        internal Double2 m_d2UserInteractiveDeviceDownEventCoord;
        internal Double2 m_d2UserInteractiveDeviceEventCoord;
        internal ChartItemBinding m_dcGDI;
        internal ElvaRo.RenderingEngine.DrawData m_ddBGRoundStencil;
        internal ElvaRo.RenderingEngine.DrawData m_ddDrawTestPattern;
        internal ElvaRo.RenderingEngine.DrawData m_ddFillChartStencil = null;
        internal global::RenderPrimitive m_ddFillChartStencilGDI;
        internal ElvaRo.RenderingEngine.DrawData m_ddFillWholeArea;
        internal global::RenderPrimitive m_ddFillWholeAreaGDI;
        internal ElvaRo.Common.InternalEnums.Destination m_destinationGDI;
        internal System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<int>> m_dictAxisSegments = new System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<int>>();
        internal System.Threading.ManualResetEvent m_eventWaitForRenderToFinish;
        internal float m_fFirstZoomOnManipulationViewRoundDistance;
        internal float m_fFirstZoomOnManipulationViewRoundScale;
        internal float m_fTotalHeightOfXAxesOnTop;
        internal float m_fTotalWidthOfYAxesOnLeft;
        internal float m_fTouchMoveX;
        internal float m_fTouchMoveY;
        internal Fill m_fillBlinkOnMap;
        internal int m_iBeginEndUpdateCount;
        internal int m_iBeginEndUpdateCountPublic;
        internal static int m_iCreatedChartsCount = 0;
        internal static int m_iDisposedChartsCount = 0;
        internal int m_iEngineInitFailCount;
        internal int m_iLastRemainingUsageDaysForEvalLicense;
        internal int m_iLastTickCountForEvalLicense;
        internal static readonly int m_iMaxRenderingGap = 4000;
        internal int m_iOrigMarginLeft;
        internal int m_iOrigMarginRight;
        internal int m_iRenderEngine;
        internal int m_iResizeHeight;
        internal int m_iResizeWidth;
        internal static int m_iTotalChartCount = 0;
        internal int m_iVisibleXAxisCount;
        internal int m_iVisibleYAxisCount;
        internal System.Windows.Controls.Image m_imageWPF;
        internal ElvaRo.WPF.ChartingMVVM.Views.LegendBoxLayoutCalculator m_legendBoxLayoutCalculator;
        // The client size at the last aspect-ratio pass (LightningChart.MapLayers UpdateAspectRatioAxisRanges keeps it).
        internal int m_iLastWidthOnAspectRatio;
        internal int m_iLastHeightOnAspectRatio;
        internal global::tasqk m_legendBoxRenderingSpecsForView3D;
        /// <summary> The chart size when the dragged legend boxes were last placed (LegendBoxLayoutUtils.UpdateMouseActivePosition): double.MinValue until then. </summary>
        internal double m_dLastActualHeight = double.MinValue;
        internal double m_dLastActualWidth = double.MinValue;
        internal ElvaRo.Licensing.CustomLicense m_license;
        internal List<RenderingDefinitions.BatchTextDrawItem> m_listAxisBtdisForView3D;
        internal System.Collections.Generic.List<ElvaRo.RenderingEngine.DrawData> m_listCityShapeDrawData = new System.Collections.Generic.List<ElvaRo.RenderingEngine.DrawData>();
        internal System.Collections.Generic.List<Annotations.AnnotationXY> m_listDrawedAnnotations = new System.Collections.Generic.List<Annotations.AnnotationXY>();
        internal System.Collections.Generic.List<EngineInitResult> m_listEngineInitResults = new System.Collections.Generic.List<EngineInitResult>();
        internal System.Collections.Generic.List<double> m_listMapItemNameRectangleAngles = new System.Collections.Generic.List<double>();
        internal System.Collections.Generic.List<RectangleRD> m_listMapItemNameRectangles = new System.Collections.Generic.List<RectangleRD>();
        internal System.Collections.Generic.List<TextShadow> m_listMapItemNameShadows = new System.Collections.Generic.List<TextShadow>();
        internal System.Collections.Generic.List<BatchTextDrawItem> m_listMapItemNames = new System.Collections.Generic.List<BatchTextDrawItem>();
        internal List<RenderingDefinitions.BatchTextDrawItem> m_listSeriesTitlesForView3D;
        internal System.Collections.Generic.List<float> m_listXAxisHeight = new System.Collections.Generic.List<float>();
        internal System.Collections.Generic.List<Alignment> m_listXAxisOriginalLabelPos = new System.Collections.Generic.List<Alignment>();
        internal System.Collections.Generic.List<Alignment> m_listXAxisOriginalMajorTickStyleAlingments = new System.Collections.Generic.List<Alignment>();
        internal System.Collections.Generic.List<Alignment> m_listXAxisOriginalMinorTickStyleAlingments = new System.Collections.Generic.List<Alignment>();
        internal System.Collections.Generic.List<XAxisTitleAlignmentVertical> m_listXAxisOriginalTitleVerticalAligns = new System.Collections.Generic.List<XAxisTitleAlignmentVertical>();
        internal System.Collections.Generic.List<XAxisTitleAlignmentVertical> m_listXAxisOriginalUnitsVerticalAligns = new System.Collections.Generic.List<XAxisTitleAlignmentVertical>();
        internal System.Collections.Generic.List<AlignmentVertical> m_listXAxisOriginalVerticalAligns = new System.Collections.Generic.List<AlignmentVertical>();
        internal System.Collections.Generic.List<float> m_listYAxisWidth = new System.Collections.Generic.List<float>();
        internal System.Lazy<uint> m_maxAntiAliasLevel;
        internal bool m_mouseEventArgsAtLeave;
        internal MouseEventIdentifier m_mouseStateAtLeave;
        internal object m_objTimeredErrorSender;
        internal System.Drawing.Printing.PageSettings m_pageSettings;
        internal System.IntPtr m_parentHwnd;
        internal System.Drawing.Printing.PrinterSettings m_printerSettings;
        internal System.Collections.Generic.Queue<DelegateListEntry> m_qDelegateEventsAfterDraw = new System.Collections.Generic.Queue<DelegateListEntry>();
        internal RectangleRD m_rectClipWithMarginsForView3D;
        internal RectangleRD m_rectForVectorPrint;
        internal RectangleRD m_rectOldClipForPersistence;
        internal RectangleRD m_rectOrigViewPortForView3D;
        internal int m_renderTargetTextureEnhancedAA = -1;
        internal RenderingState m_renderingState = RenderingState.DrawingEnabled;
        internal object m_renderingStateLock = new object();
        internal RectangleRD m_resizeEventArgs;
        internal System.Windows.Vector m_scaleProduct = new System.Windows.Vector(1, 1);
        internal System.Threading.SpinLock m_spinLockAllowRendering = new System.Threading.SpinLock(false);
        internal System.Diagnostics.Stopwatch m_stopWatchSaveFrameTimeLimiter;
        internal System.Diagnostics.Stopwatch m_stopWatchUpdateManipulationDeltaInterval = new System.Diagnostics.Stopwatch();
        internal static readonly string m_strEngineErrorMsg = "LanneRen(tm) could not initialize any of the requested rendering devices.";
        internal string m_strFileNameOnSave;
        internal string m_strHint;
        internal string m_strRenderType;
        internal string m_strTimeredErrorMsg;
        internal System.Diagnostics.Stopwatch m_swRenderingGap;
        internal System.Windows.Threading.DispatcherTimer m_tDrawTimer;
        internal System.Windows.Threading.DispatcherTimer m_timerErrorPending;
        internal System.Windows.Threading.DispatcherTimer m_timerResizeUpdate;
        internal ChartTitlePosition m_titlePosition;
        internal System.Windows.Vector m_translationSum;
        internal bool m_bUseGDI;
        // amxec is set around the Direct3D frame and amxdn counts the frames drawn (LightningChart.RenderFrame and LanneRen.ThemesAndPrinting use them).
        internal bool amxec;
        internal long amxdn;
        internal ClipboardImageFormat m_clipboardImageformat;
        internal double m_dSetHeightAtResize;
        internal double m_dSetWidthAtResize;
        internal TargetImageFormat m_imageFormatOnSave;
        internal System.Drawing.Printing.PageSettings m_pageSettingsForVectorPrint;
        internal int m_iActiveEffectCount = 0;
        internal System.Collections.Generic.List<RectangleRD> m_listGridFillRectsX = new System.Collections.Generic.List<RectangleRD>();
        internal System.Collections.Generic.List<RectangleRD> amxfy = new System.Collections.Generic.List<RectangleRD>(); // Y-axis grid strips, LanneRen.YAxesDrawing/.31
        // Fields and dependency properties the partial files read. The static ones that the static constructor
        // (LightningChart.cs) assigns are declared without initializers.
        public static readonly System.Windows.DependencyProperty ActiveViewProperty;
        public static new readonly System.Windows.DependencyProperty BackgroundProperty;
        public static readonly System.Windows.DependencyProperty ChartBackgroundProperty;
        public static readonly System.Windows.DependencyProperty ChartManagerProperty;
        public static readonly System.Windows.DependencyProperty ChartNameProperty;
        public static readonly System.Windows.DependencyProperty ChartRenderOptionsProperty;
        internal static readonly ColorRD[] ColorSpectrumArray;
        public static readonly System.Windows.DependencyProperty ColorThemeProperty;
        internal static string DeploymentKey;
        internal static object DeploymentKeyLock;
        public static readonly System.Windows.DependencyProperty EffectAnimatorProperty;
        internal static bool HasDeploymentKeyChanged;
        public static readonly System.Windows.DependencyProperty HorizontalScrollBarsProperty;
        internal static string LC_NAME;
        public static new readonly System.Windows.RoutedEvent MouseDownEvent;
        public static new readonly System.Windows.RoutedEvent MouseUpEvent;
        public static readonly System.Windows.DependencyProperty OptionsProperty;
        public static readonly System.Windows.DependencyProperty OutputStreamProperty;
        static private IntPtr ShcoreDLL;
        public static readonly System.Windows.DependencyProperty TitleProperty;
        public static readonly System.Windows.DependencyProperty VerticalScrollBarsProperty;
        public static readonly System.Windows.DependencyProperty View3DProperty;
        public static readonly System.Windows.DependencyProperty ViewPie3DProperty;
        public static readonly System.Windows.DependencyProperty ViewPolarProperty;
        public static readonly System.Windows.DependencyProperty ViewSmithProperty;
        public static readonly System.Windows.DependencyProperty ViewXYProperty;
        internal static ColorRD m_colorHintText;
        internal static float m_fTriangleEdgeInc;
        internal static readonly int m_iEngineInitFailCountLimit;
        internal static readonly int m_iLicenseProblemFrameInterval;
        internal static readonly ElvaRo.Common.InternalEnums.FRLimitTypesInt m_iLicenseProblemLimitType;
        internal static int m_iSetDeploymentKeyCount;
        // The modifier that keeps the pan start centre in round views (ViewRoundBase :1215 compares the pressed modifiers with it);
        // the static constructor sets it to Alt.
        internal static ElvaRo.Common.InternalEnums.ModKeys m_KeyDebugZoom;
        internal static int m_iSetUwpDeveloperKeyCount;
        internal static readonly string m_strLimitedFrameRate;
        internal bool m_bMouseIsOver = false;
        internal byte[] _featureNumbers;
        internal bool m_bUsedOITBlending = false;
        private const int WM_DISPLAYCHANGE = 0x007E;
        private const int WM_DPICHANGED = 0x02E0;
        private const int WM_PAINT = 0x000F;
        internal int _iAlfUpdateErrorLevel;
        // The last licence error level and the lock its writers take (LightningChart.LicenseAndAlignment/.3 read them).
        internal int amxag;
        internal readonly object amxai = new object();
        // Message texts LightningChart.RenderFrame formats at the licence-timeout, licence-failure and engine-reinitialization reports.
        private const string C_LICERR_UNLICENSED = "Update timeout.";
        private const string C_LICERR_UNLICENSED_DURING_EXECUTION = "License check has failed with code {0}.";
        private const string C_ERROR_REINITIALIZATION = "Unhandled error on frame drawing causing engine reinitialization: ";
        private const double cdDIT = 1e-301;
        internal System.Action m_ActionDrawChart;
        internal ElvaRo.RenderingDefinitions.PointFloat m_BGLastCenter;
        internal double m_BGLastEndAngle;
        internal float m_BGLastRadius;
        internal double m_BGLastStartAngle;
        internal ThemeBasics m_CustomDynamicTheme;
        internal ThemeBasics m_DynamicTheme;
        internal bool m_bCheckLicenseDelayed;
        internal bool m_bFireMouseLeaveEvent;
        internal bool m_bHeadlessMode;
        internal bool m_bInDelayedDraw;
        internal bool m_bIsDPIAwarenessHasChanged;
        internal bool m_bMouseCaptureChanging;
        internal bool m_bMouseDoubleClicked;
        internal bool m_bThrowTimeredError;
        internal bool m_bTimeredErrorPending;
        internal bool m_bTriggerGDIRender;
        internal bool m_bTweakPresentsDisabled;
        internal bool m_bWaitingForFrame;
        internal bool m_bWaitingForLicenseUpdate;
        internal bool m_bWasCorrectOnLastRun;
        internal ChartManager.ChartManager m_chartManager;
        internal ColorTheme m_colorTheme = ColorTheme.Dark;
        internal System.Windows.Input.Cursor m_cursorStoredByEffectTimer;
        internal System.Windows.Threading.DispatcherTimer m_effectControllerTimer;
        internal Fill m_fillBlinkOnPolarSector;
        internal SharedFont m_fontHintText;
        internal SharedFont m_fontRenderType;
        internal ElvaRo.RenderingDefinitions.RectangleRD m_formPadding;
        internal int m_iEnabledDirectionalLightCount;
        internal int m_iEnabledPointLightCount;
        internal int m_iIndendedNextTick;
        internal int m_iLastError;
        internal int m_iLastFrameTime;
        internal int m_iLicenseDelayedRenderingStarted;
        internal int m_iLicenseWaitStarted;
        internal ElvaRo.WPF.BindableCharting.PixelFormat m_lastOutputStreamFormat;
        internal HorizontalScrollBarCollection m_listHorizontalScrollBars;
        internal System.Collections.Generic.List<int> m_listMapItemNameRectangleLayers = new System.Collections.Generic.List<int>();
        internal VerticalScrollBarCollection m_listVerticalScrollBars;
        internal MultiSeriesCommonProperties m_multiSeriesCommonProperties;
        internal ElvaRo.RenderingEngines.Gdi.RenderingEngineGDI m_reGDI;
        internal ElvaRo.RenderingDefinitions.RectangleRD m_rectEvalNag;
        internal System.Windows.Threading.DispatcherTimer m_scalingTimer;
        internal ScrollBarBase m_scrollBarUnderDragging;
        internal System.IO.Stream m_streamOutput;
        internal System.Windows.Controls.TextBlock m_tbEngineError;
        internal System.Windows.Threading.DispatcherTimer m_timerRenderDeviceRecreater;
        internal ElvaRo.Common.InternalEnums.FRLimitTypesInt m_eFpsLimitType;
        // Statistics auto-calculation level the point line series read (PointLineSeries AddPoints): Off, no property sets it.
        internal StatisticsAutoCalculationLevel m_enumStatAutoCalcLevel;
        internal int m_iLastFrameTick;
        internal System.Diagnostics.Stopwatch m_effectStopWatch;
        internal ColorRD m_colorFillBlinkOnHighLowSeries;
        internal ColorRD m_colorFillBlinkOnPolygonSeries;
        internal ColorRD m_colorBlinkOnSeriesXY;
        internal ColorRD m_colorFillBlinkOnPolarSector;
        // Win32 SetWindowPos flag 0x0080; the effect tick (LightningChartRenderer.cs) uses it as the blink fills' alpha (128).
        private const int SWP_HIDEWINDOW = 0x0080;
        // Win32 WM_SHOWWINDOW (0x0018) and SetWindowPos flag SWP_NOCOPYBITS (0x0100): LanneRen_Draw's image-size metadata
        // uses them as the 24-bit shift of a size's top byte and as the byte weight 256 when it reads a size back.
        private const int WM_SHOWWINDOW = 0x0018;
        private const int SWP_NOCOPYBITS = 0x0100;
        // The render device and rendering states (NotCreated: LanneRen.cs's name for DeviceNotCreated).
        internal enum DeviceState { DeviceNotCreated, DeviceAvailable, DeviceAvailableOccluded, DeviceNotAvailableDrawError, DeviceNotAvailableWaitingCreationOnTimer, DeviceNotAvailableSessionValid, DeviceNotAvailableSessionInvalid, NotCreated = DeviceNotCreated }
        internal enum RenderingState { DrawingEnabled, DrawingDisabled, DrawingDisabledByResize, Drawing };
        // The palette axis scale that the palette-shader setup (LightningChart.WPF.ChartingMVVM.LineSeries SetPaletteShaderParameters)
        // uses; the value goes to the shader as its transformation type ("ShaderIndex").
        internal enum PaletteAxisScale { LinearAscending, LinearDescending, LogAscending, LogDescending, StepsAscending, StepsDescending }
        // The event TransformChanged (LightningChart.cs) over its delegate field amxdm, raised when a frame is drawn.
        internal delegate void TransformChangedEvent();
        private TransformChangedEvent amxdm;
        // Smith frame's available diameter (LightningChart.RoundViewDrawing Impl_SetImgTime writes it; nothing reads it).
        internal double amxfl;
        // Polar frame's available diameter (LanneRen.PieAndPolar UpdateLastSumPieWidth writes the view's diameter; nothing reads it).
        internal double amxff;
        // The chart's id, read by ChartInfo.GatherChartInfo.
        internal int m_id;
}
}
