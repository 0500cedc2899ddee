/*
 * Sets up the shared, type-level side of a WPF chart control. Static fields hold limits, messages,
 * hint colors, chart counters and deployment-key state, all shared by every chart in the
 * AppDomain. Dependency properties cover the theme, name, background, scroll bars, manager, title,
 * the five view types, the active view, options, render options, an animator timer and an output
 * stream, and each one reports changes to its own static callback. The CLR wrappers only forward
 * to GetValue/SetValue, so setting a value from code, a binding or a style goes through the same
 * callbacks. The static constructor runs after all static field initializers and routes Width and
 * Height changes for this type to one handler.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Reflection;
using System.Drawing.Design;
using System.Windows.Threading;
using System.IO;
using System.Timers;
using System.Runtime.Versioning;

using System.Windows.Input;
using ElvaRo.WPF.BindableCharting.Views;
using ElvaRo.WPF.BindableCharting.ChartManager;
using ElvaRo.WPF.BindableCharting.Titles;
using ElvaRo.WPF.BindableCharting.Views.ViewXY;
using ElvaRo.WPF.BindableCharting.Views.ViewPie3D;
using ElvaRo.WPF.BindableCharting.Views.View3D;
using ElvaRo.WPF.BindableCharting.Views.ViewPolar;
using ElvaRo.WPF.BindableCharting.Views.ViewSmith;

using ElvaRo.Common;
using ElvaRo.Common.InternalEnums;

using ColorRD = ElvaRo.RenderingDefinitions.ColorRD;


[assembly: AssemblyFileVersionAttribute("12.0.1.1")]

namespace ElvaRo.WPF.BindableCharting
{
    [Description("Chart control.")]
    [DefaultProperty("ChartBackground")]
    public sealed partial class LightningChart : ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        // Internal field


        internal static string LC_NAME = "LanneRen® .NET";
        /// <summary>
        /// Holds the Alt modifier by default. It is internal, static and writable, so changing it
        /// changes the modifier for every chart at once.
        /// </summary>
        internal static ModKeys m_KeyDebugZoom = ModKeys.Alt;

        /// <summary>
        /// Limit of 10, shared by all charts because it is static readonly.
        /// </summary>
        private static readonly int m_iEngineInitFailCountLimit = 10;

        [NonSerialized]
        private static readonly string m_strEngineErrorMsg =
            "LanneRen(tm) could not initialize any of the requested rendering devices.";

        [NonSerialized]
        private static readonly string m_strLimitedFrameRate =
            "Framerate is seriously limited due to lack of development license. To run with full performance, run it outside Visual Studio and without debugger.";


        /// <summary>
        /// Starts as IntPtr.Zero. Being static, any handle stored here is shared by every chart
        /// instance in the AppDomain.
        /// </summary>
        [NonSerialized]
        static private IntPtr ShcoreDLL = IntPtr.Zero;

        // cached color spectrum
        private static readonly ColorRD[] ColorSpectrumArray =
            new ColorRD[] { ColorRD.Red, ColorRD.Yellow, ColorRD.Green, ColorRD.Blue, ColorRD.Violet };


        /// <summary>
        /// ARGB(200, 247, 194, 0), an amber color whose alpha of 200 out of 255 makes it about 78%
        /// opaque.
        /// </summary>
        [NonSerialized]
        private static ColorRD m_colorHintText = ColorRD.FromArgb(200, (int)247, (int)194, 0);

        [NonSerialized]
        internal static float m_fTriangleEdgeInc = 1.0f;


        /// <summary>
        /// Paired with the limit type on the next field: a value of 800 used with the AsyncTimer
        /// limit mode.
        /// </summary>
        [NonSerialized]
        private static readonly int m_iLicenseProblemFrameInterval = 800;
        [NonSerialized]
        private static readonly FRLimitTypesInt m_iLicenseProblemLimitType = FRLimitTypesInt.AsyncTimer;
        /// <summary>
        /// Static counters shared by every chart instance. They start at zero and are only changed
        /// by code outside this file.
        /// </summary>
        [NonSerialized]
        private static int m_iDisposedChartsCount = 0;
        [NonSerialized]
        private static int m_iCreatedChartsCount = 0;
        [NonSerialized]
        private static int m_iTotalChartCount = 0;
        [NonSerialized]
        private static int m_iSetDeploymentKeyCount = 0;
        [NonSerialized]
        private static int m_iSetUwpDeveloperKeyCount = 0;

        /// <summary>
        /// 4000 milliseconds, which is 4 seconds, per the attached description.
        /// </summary>
        [NonSerialized]
        [Description("Measures maximum delay in milliseconds that is allowed for a BeginUpdate / EndUpdate to block " +
                     "rendering before notifying user of a possible problem. ")]
        private static readonly int m_iMaxRenderingGap = 4000;

        /// <summary>
        /// Key text and a changed flag, both shared by every chart.
        /// </summary>
        private static string DeploymentKey = string.Empty;
        private static bool HasDeploymentKeyChanged = false;
        /// <summary>
        /// Dedicated lock object. Because it is private and static, no code outside this class can
        /// take the same lock.
        /// </summary>
        private static object DeploymentKeyLock = new object();

        // static field
        public static readonly DependencyProperty ColorThemeProperty =
            DependencyProperty.Register("ColorTheme", typeof(ColorTheme), typeof(LightningChart),
            new PropertyMetadata(ColorTheme.Dark, new PropertyChangedCallback(ColorThemeChanged)));

        /// <summary>
        /// Each registration runs once per AppDomain during static initialization, and its callback
        /// fires only when the effective value actually changes, so setting an equal value again
        /// does nothing. All the reference-type defaults here are null, so nothing is created until
        /// a value is assigned.
        /// </summary>
        public static readonly DependencyProperty ChartNameProperty =
            DependencyProperty.Register("ChartName", typeof(string), typeof(LightningChart), new PropertyMetadata(null, new PropertyChangedCallback(ChartNameChanged)));

        /// <summary>
        /// This is a separate registration from the Background inherited from Control. Code that
        /// reaches the chart through a Control-typed reference reads and writes the inherited
        /// property, not this one, and so never triggers BackgroundChanged.
        /// </summary>
        public static readonly DependencyProperty BackgroundProperty =
            DependencyProperty.Register("Background", typeof(Brush), typeof(LightningChart), new PropertyMetadata(null, new PropertyChangedCallback(BackgroundChanged)));

        public static readonly DependencyProperty HorizontalScrollBarsProperty =
            DependencyProperty.Register("HorizontalScrollBars", typeof(HorizontalScrollBarCollection), typeof(LightningChart), new PropertyMetadata(null, new PropertyChangedCallback(HorizontalScrollBarsChanged)));

        public static readonly DependencyProperty VerticalScrollBarsProperty =
            DependencyProperty.Register("VerticalScrollBars", typeof(VerticalScrollBarCollection), typeof(LightningChart), new PropertyMetadata(null, new PropertyChangedCallback(VerticalScrollBarsChanged)));

        public static readonly DependencyProperty ChartManagerProperty =
            DependencyProperty.Register("ChartManager", typeof(ChartManager.ChartManager), typeof(LightningChart), new PropertyMetadata(null, new PropertyChangedCallback(ChartManagerChanged)));

        public static readonly DependencyProperty ChartBackgroundProperty =
            DependencyProperty.Register("ChartBackground", typeof(Fill), typeof(LightningChart), new PropertyMetadata(null, new PropertyChangedCallback(ChartBackgroundChanged)));
        
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(ChartTitle), typeof(LightningChart), new PropertyMetadata(null, new PropertyChangedCallback(TitleChanged)));

        public static readonly DependencyProperty View3DProperty =
            DependencyProperty.Register("View3D", typeof(View3D), typeof(LightningChart), new PropertyMetadata(null, new PropertyChangedCallback(View3DChanged)));

        public static readonly DependencyProperty ViewXYProperty =
            DependencyProperty.Register("ViewXY", typeof(ViewXY), typeof(LightningChart), new PropertyMetadata(null, new PropertyChangedCallback(ViewXYChanged)));

        public static readonly DependencyProperty ViewPolarProperty =
            DependencyProperty.Register("ViewPolar", typeof(ViewPolar), typeof(LightningChart), new PropertyMetadata(null, new PropertyChangedCallback(ViewPolarChanged)));

        public static readonly DependencyProperty ViewSmithProperty =
            DependencyProperty.Register("ViewSmith", typeof(ViewSmith), typeof(LightningChart), new PropertyMetadata(null, new PropertyChangedCallback(ViewSmithChanged)));

        public static readonly DependencyProperty ViewPie3DProperty =
            DependencyProperty.Register("ViewPie3D", typeof(ViewPie3D), typeof(LightningChart), new PropertyMetadata(null, new PropertyChangedCallback(ViewPie3DChanged)));

        /// <summary>
        /// Defaults to ViewXY, so a new chart shows the XY view until told otherwise.
        /// </summary>
        public static readonly DependencyProperty ActiveViewProperty =
            DependencyProperty.Register("ActiveView", typeof(ActiveView), typeof(LightningChart), new PropertyMetadata(ActiveView.ViewXY, new PropertyChangedCallback(ActiveViewChanged)));

        /// <summary>
        /// A DispatcherTimer raises its Tick on the dispatcher thread it belongs to, so handlers
        /// tied to this timer run on that UI thread.
        /// </summary>
        public static readonly DependencyProperty EffectAnimatorProperty =
            DependencyProperty.Register("EffectAnimator", typeof(System.Windows.Threading.DispatcherTimer),
                typeof(LightningChart), new PropertyMetadata(null, new PropertyChangedCallback(EffectAnimatorChanged)));

        public static readonly DependencyProperty ChartRenderOptionsProperty =
            DependencyProperty.Register("ChartRenderOptions", typeof(RenderOptionsCommon), typeof(LightningChart), new PropertyMetadata(null, new PropertyChangedCallback(ChartRenderOptionsChanged)));

        public static readonly DependencyProperty OptionsProperty =
            DependencyProperty.Register("Options", typeof(ChartOptions), typeof(LightningChart), new PropertyMetadata(null, new PropertyChangedCallback(OptionsChanged)));

        /// <summary>
        /// Defaults to null, and OutputStreamChanged fires only when a different stream reference
        /// is assigned.
        /// </summary>
        public static readonly DependencyProperty OutputStreamProperty =
            DependencyProperty.Register("OutputStream", typeof(System.IO.Stream),
                typeof(LightningChart), new PropertyMetadata(null, new PropertyChangedCallback(OutputStreamChanged)));


        // public properties
        public ColorTheme ColorTheme
        {
            // GetValue returns the effective value: local, bound, styled, or the registered
            // default (ColorTheme.Dark here). The cast always succeeds because SetValue rejects
            // values of the wrong type.
            get { return (ColorTheme)GetValue(ColorThemeProperty); }
            set { SetValue(ColorThemeProperty, value); }
        }

        public string ChartName
        {
            get { return (string)GetValue(ChartNameProperty); }
            set { SetValue(ChartNameProperty, value); }
        }

        public Brush Background
        {
            get { return (Brush)GetValue(BackgroundProperty); }
            set { SetValue(BackgroundProperty, value); }
        }

        public HorizontalScrollBarCollection HorizontalScrollBars
        {
            get { return (HorizontalScrollBarCollection)GetValue(HorizontalScrollBarsProperty); }
            set { SetValue(HorizontalScrollBarsProperty, value); }
        }

        public VerticalScrollBarCollection VerticalScrollBars
        {
            get { return (VerticalScrollBarCollection)GetValue(VerticalScrollBarsProperty); }
            set { SetValue(VerticalScrollBarsProperty, value); }
        }

        public ChartManager.ChartManager ChartManager
        {
            get { return (ChartManager.ChartManager)GetValue(ChartManagerProperty); }
            set { SetValue(ChartManagerProperty, value); }
        }

        public Fill ChartBackground
        {
            get { return (Fill)GetValue(ChartBackgroundProperty); }
            set { SetValue(ChartBackgroundProperty, value); }
        }

        public ChartTitle Title
        {
            get { return (ChartTitle)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public View3D View3D
        {
            get { return (View3D)GetValue(View3DProperty); }
            set { SetValue(View3DProperty, value); }
        }

        public ViewXY ViewXY
        {
            get { return (ViewXY)GetValue(ViewXYProperty); }
            set { SetValue(ViewXYProperty, value); }
        }

        public ViewPolar ViewPolar
        {
            get { return (ViewPolar)GetValue(ViewPolarProperty); }
            set { SetValue(ViewPolarProperty, value); }
        }

        public ViewSmith ViewSmith
        {
            get { return (ViewSmith)GetValue(ViewSmithProperty); }
            set { SetValue(ViewSmithProperty, value); }
        }

        public ViewPie3D ViewPie3D
        {
            get { return (ViewPie3D)GetValue(ViewPie3DProperty); }
            set { SetValue(ViewPie3DProperty, value); }
        }

        public ActiveView ActiveView
        {
            get { return (ActiveView)GetValue(ActiveViewProperty); }
            set { SetValue(ActiveViewProperty, value); }
        }

        public System.Windows.Threading.DispatcherTimer EffectAnimator
        {
            get { return (System.Windows.Threading.DispatcherTimer)GetValue(EffectAnimatorProperty); }
            set { SetValue(EffectAnimatorProperty, value); }
        }

        public RenderOptionsCommon ChartRenderOptions
        {
            get { return (RenderOptionsCommon)GetValue(ChartRenderOptionsProperty); }
            set { SetValue(ChartRenderOptionsProperty, value); }
        }

        public ChartOptions Options
        {
            get { return (ChartOptions)GetValue(OptionsProperty); }
            set { SetValue(OptionsProperty, value); }
        }

        public System.IO.Stream OutputStream
        {
            get { return (System.IO.Stream)GetValue(OutputStreamProperty); }
            set { SetValue(OutputStreamProperty, value); }
        }

        // event
        public static readonly RoutedEvent MouseDownEvent = EventManager.RegisterRoutedEvent(
            "MouseDown", RoutingStrategy.Bubble, typeof(System.Windows.Input.MouseButtonEventHandler), typeof(LightningChart));
        /// <summary>
        /// Bubbling routed event registered with this class as owner. The static field hides
        /// UIElement.MouseUpEvent for code that names this class, so handlers added through this
        /// field are not attached to the inherited mouse event.
        /// </summary>
        public static readonly RoutedEvent MouseUpEvent = EventManager.RegisterRoutedEvent(
            "MouseUp", RoutingStrategy.Bubble, typeof(System.Windows.Input.MouseButtonEventHandler), typeof(LightningChart));



        /// <summary>
        /// Runs once, before the first instance is created or any static member is used, and after
        /// the field initializers above have run.
        /// </summary>
        static LightningChart()
        {
            // Clears the TotalChartCountChanged handler before any chart exists, so no subscriber
            // from earlier can be present.
            TotalChartCountChanged = null;
            // Sets the array to the same five colors, red through violet, as its field
            // initializer. Static readonly fields may be reassigned inside the static constructor.
            LightningChart.ColorSpectrumArray = new ColorRD[] { ColorRD.Red, ColorRD.Yellow, ColorRD.Green, ColorRD.Blue, ColorRD.Violet };
            // The override applies only to this type and must be made before the property is used
            // on this type, which the static constructor guarantees. After this, every Width or
            // Height change on a chart calls SizePropertyChanged.
            System.Windows.FrameworkElement.WidthProperty.OverrideMetadata(typeof(LightningChart),
                (PropertyMetadata)new FrameworkPropertyMetadata(new PropertyChangedCallback(LightningChart.SizePropertyChanged)));
            System.Windows.FrameworkElement.HeightProperty.OverrideMetadata(typeof(LightningChart),
                (PropertyMetadata)new FrameworkPropertyMetadata(new PropertyChangedCallback(LightningChart.SizePropertyChanged)));
        }

        /// <summary>
        /// Passes null to the one-argument constructor, which performs the actual construction, so
        /// both routes share one setup path.
        /// </summary>
        public LightningChart()
            : this(null)
        {

        }
    }

}
