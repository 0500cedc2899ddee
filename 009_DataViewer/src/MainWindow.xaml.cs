/*
 * Sets up the main viewer window: it declares the window's shared state and turns command-line
 * arguments into settings before the UI is built. The constructor checks each argument against a
 * fixed sequence of prefixes and stores the text after a matching prefix in a field, sets a flag,
 * or passes it to AddToserverIpList. It then registers a crash logger, loads the XAML, publishes
 * the window through the static Instance, and applies the cover and restricted-access modes those
 * arguments requested. A one-second dispatcher timer is started last, and a terminating unhandled
 * exception is logged, when a log exists, before the process exits.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using WindowResizeBar;
using dmslib;
using dct;
using ElvaRo.WPF.Charting.Annotations;
using ElvaRo.WPF.Charting.Axes;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Effects;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Views;
using System.Windows.Threading;

namespace DataViewer
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Static handle to the window, assigned in the constructor after InitializeComponent; if
        /// more than one window is built, the last one constructed replaces it.
        /// </summary>
        public static MainWindow Instance = null;
        /// <summary>
        /// Field initializers run before the constructor body, so Application.Current must already
        /// exist when the window is created, or reading its Resources throws.
        /// </summary>
        public LngDictionary dictionary = new LngDictionary(System.Windows.Application.Current.Resources);
        public MyStyles myStyles = new MyStyles(System.Windows.Application.Current.Resources);
        private DispatcherTimer lsDataWatcher = new DispatcherTimer();

        private int[] NumbersOfRecords = new int[] { 10, 20, 30, 40, 50, 100, 200, 300 };
        public List<DatabaseType> databaseList;
        private DispatcherTimer timer1 = new DispatcherTimer();
        private List<string> serverIpList = new List<string>();
        public MyLog myLog;
        public LDData ldData;
        public Cryptor cryptor = new Cryptor();
        public string primaryServer = "";
        public string secondaryServer = "";

        private string dmsConfigFilepath = "";
        private string currentSettingsFilepath = "";

        /// <summary>
        /// Starts as Constants.DIGITALVIEW and is replaced by the text after the DATAVIEWEROPTION
        /// prefix when that argument is given.
        /// </summary>
        public string _dataViewerOption = Constants.DIGITALVIEW;
        public string dataViewerOption
        {
            get
            {
                return _dataViewerOption;
            }
            set
            {
                _dataViewerOption = value;
            }
        }

        public MainData mainData = new MainData();

        public List<ServerIpAndPortType> ServerList = new List<ServerIpAndPortType>();  //Yazilim tarafindan MO listesindeki mevcut server'lar.

        /// <summary>
        /// Static, so one chart reference is shared by every MainWindow instance instead of being
        /// held per window.
        /// </summary>
        public static LightningChart chart;

        public int currentDbIndex = -1;
        public int currentJobIndex = -1;
        public string previousJobName = "";

        public string jobReportDestinationPictureFile = "";
        public string jobReportDestinationSettingsFile = "";
        public string titleFromArguments = "";
        private string selectedJob = "";
        //------------ Jobs tabindan acilma...
        private bool limitedAccess = false;

        private RescalingMode rescalingMode = RescalingMode.All;
        private bool chartIsChanged = false;
        private bool digitalViewIsChanged = false;
        private Thread chartGetDataThread = null;
        private Thread digitalViewGetDataThread = null;
        private Thread alarmsThread = null;
        private string licensePath = "";
        public bool showModifiedData = true;
        //-- Zoom !!!
        private bool zoomedFlag = false;

        public CurrentAxeStateType currentAxesState;
        private bool lockContextMenuForOneClick = false;
        private bool lockContextMenu = false;

        private bool filterRegionIsReady = false;

        private List<RangeChangeInfo> rectangleRangesX = null;
        private List<RangeChangeInfo> rectangleRangesY = null;
        private MouseRectangleFunctions rectangleFunction
                           = MouseRectangleFunctions.Zooming;
        private MouseRectangleFunctions defaultRectangleFunction
                           = MouseRectangleFunctions.Zooming;

        private int replaySpeed = 30;
        private bool replayStart = false;
        private bool replayEnabled = false;

        private List<string> hiddenSerieList = null;

        private Point mousePointWhenCmOpened;
        private string defaultSettingsFilepath = "";

        // Event başlangıçını varsa duzenlemek için, with annotations
        private partial class EventType
        {
            /// <summary>
            /// DateTime.MinValue.Date is the same value as DateTime.MinValue, so a new entry starts
            /// at the earliest possible date.
            /// </summary>
            public DateTime lastAnnotationDate = DateTime.MinValue.Date;
            public HorizontalceOrVerticalAnnotations horizontalceOrVerticalAnnotations = null; //multi region type annotation
            public string text = "";
            public string yummary = "";
 
        } // end of EventType

        private List<EventType> eventListWithAnnotations = new List<EventType>();
        private List<EventLogger.EventType> eventList = new List<EventLogger.EventType>();
        private const float EVENTS_ANN_WIDTH_STYLE_0 = 40;
        private const float EVENTS_ANN_DISTANCE = 4;
        private const double EVENTS_ANN_START_POS = 0.01;

        private WrapPanel wpLegendOutside = null;
        private string settingsFilename = "";

        /// <summary>
        /// Stays null until a Task is assigned, so any code reading it must allow for null.
        /// </summary>
        private Task createTable = null; //default(Task)

        //Normalde quickjobreport surekli true set edilmelidir.  Ancak report ana ekranda generate edilmek istenirse false geliyor.
        private Boolean quickJobReport = false;

        //-- Burada ekranda gosterilecek 
        private List<RecordFilterType> recordPeriodsFilter = new List<RecordFilterType>();

        /// <summary>
        /// Both stay at default(DateTime) unless the matching argument parses in the constructor.
        /// </summary>
        private DateTime JobStart = new DateTime();  //Raporlanacak job'in istasyona gonderilme zamani
        private DateTime JobEnd = new DateTime();    //Raporlanacak job'in actual end time'i

        private bool gaugeMode = false;

        Checker.Statuses licStatus = new Checker.Statuses();
        Checker.Statuses elStatus = new Checker.Statuses();

        private Point previousMousePoint = new Point(0, 0);
        private DateTime previousChartRefresh = DateTime.Now;
        private bool editingEvent = false;
        private DateTime previousReadEventsTimeStamp = new DateTime();
        private Point rightClickMousePosition = new Point();
        private int cnt1 = 0;
        private int cnt2 = 0;

        public MainWindow()
        {
            // The key is registered before InitializeComponent, so it is in place before the XAML
            // creates any controls.
            LightningChart.SetDeploymentKey("YOUR_LIGHTNINGCHART_DEPLOYMENT_KEY");

            #region Retrieve additional parameters from the arguments.
            #region Database servers (arguments) attached to jobReportSummary
            // An argument is matched by StartsWith, and its value is whatever follows the prefix:
            // if a prefix is 10 characters, Remove(0, 10) leaves the rest of the argument as the
            // value.
            if (Environment.GetCommandLineArgs().Length != 0)
            {
                // Each element, including the program path that GetCommandLineArgs places first,
                // is tested against the prefixes in this order, and only the first matching branch
                // runs; a constant that begins with another constant's text is hidden by it when
                // that other constant is tested earlier.
                foreach (string arg in System.Environment.GetCommandLineArgs())
                {
                    if (arg.StartsWith(Constants.DMSCONFIG))
                    {
                        // The length check skips an argument that is only the prefix, so the field
                        // keeps its default instead of becoming an empty string.
                        if (arg.Length > Constants.DMSCONFIG.Length)
                        {
                            string temp = arg.Remove(0, Constants.DMSCONFIG.Length);
                            // A path to a file that does not exist is dropped without notice,
                            // leaving dmsConfigFilepath empty.
                            if (File.Exists(temp)) { dmsConfigFilepath = temp; }
                        }
                    }
                    else if (arg.StartsWith(Constants.PRIMARYSERVER))
                    {
                        if (arg.Length > Constants.PRIMARYSERVER.Length)
                        {
                            try
                            {
                                string temp = arg.Remove(0, Constants.PRIMARYSERVER.Length);
                                // When the same prefix appears more than once, the last occurrence
                                // wins for plain string fields like this one.
                                primaryServer = temp;
                            }
                            catch
                            {
                            }
                        }
                    }
                    else if (arg.StartsWith(Constants.SECONDARYSERVER))
                    {
                        if (arg.Length > Constants.SECONDARYSERVER.Length)
                        {
                            try
                            {
                                string temp = arg.Remove(0, Constants.SECONDARYSERVER.Length);
                                secondaryServer = temp;
                            }
                            catch
                            {
                            }
                        }
                    }
                    else if (arg.StartsWith(Constants.CURRENTSETTINGS))
                    {
                        if (arg.Length > Constants.CURRENTSETTINGS.Length)
                        {
                            string temp = arg.Remove(0, Constants.CURRENTSETTINGS.Length);
                            // Like the config path, this is kept only if File.Exists confirms the
                            // file is there.
                            if (File.Exists(temp)) { currentSettingsFilepath = temp; }
                        }
                    }
                    else if (arg.StartsWith(Constants.DESTINATION_PICTUREFILE))
                    {
                        if (arg.Length > Constants.DESTINATION_PICTUREFILE.Length)
                        {
                            //- Job Report için gerekli
                            string temp = arg.Remove(0, Constants.DESTINATION_PICTUREFILE.Length);
                            // These two destination paths are stored without an existence check,
                            // unlike the config and settings paths.
                            jobReportDestinationPictureFile = temp;
                        }
                    }
                    else if (arg.StartsWith(Constants.DESTINATION_SETTINGSFILE))
                    {
                        if (arg.Length > Constants.DESTINATION_SETTINGSFILE.Length)
                        {
                            //- Job Report için gerekli
                            string temp = arg.Remove(0, Constants.DESTINATION_SETTINGSFILE.Length);
                            jobReportDestinationSettingsFile = temp;
                        }
                    }
                    else if (arg.StartsWith(Constants.CONNECTEDSERVER))
                    {
                        if (arg.Length > Constants.CONNECTEDSERVER.Length)
                        {
                            string temp = arg.Remove(0, Constants.CONNECTEDSERVER.Length);
                            // Unlike the string fields, each repeated server argument is passed to
                            // AddToserverIpList, so several servers can be given.
                            AddToserverIpList(temp);
                        }
                    }
                    else if (arg.StartsWith(Constants.DATAVIEWEROPTION))
                    {
                        if (arg.Length > Constants.DATAVIEWEROPTION.Length)
                        {
                            // The text after the prefix is stored as is, with no check against
                            // known options.
                            dataViewerOption = arg.Remove(0, Constants.DATAVIEWEROPTION.Length);
                        }
                    }
                    else if (arg.StartsWith(Constants.GaugeMode))
                    {
                        // Flag arguments match by prefix alone, so any text after the prefix is
                        // ignored.
                        gaugeMode = true;
                    }
                    else if (arg.StartsWith(Constants.SELECTEDJOB))
                    {
                        if (arg.Length > Constants.SELECTEDJOB.Length)
                        {
                            selectedJob = arg.Remove(0, Constants.SELECTEDJOB.Length);
                        }
                    }
                    else if (arg.StartsWith(Constants.LIMITEDACCESS))
                    {
                        limitedAccess = true;
                    }
                    else if (arg.StartsWith(Constants.AP_QUICK_JOBREPORT))
                    {
                        quickJobReport = true;
                    }
                    else if (arg.StartsWith(Constants.JOB_START))
                    {
                        if (arg.Length > Constants.JOB_START.Length)
                        {
                            DateTime startTime;
                            // If the SQL-format text does not parse, JobStart keeps
                            // default(DateTime) and no error is raised; JOB_END below follows the
                            // same rule.
                            if (DateTimeFunction.ParseFromSQLFormat(arg.Remove(0, Constants.JOB_START.Length), out startTime)) { JobStart = startTime; }
                        }
                    }
                    else if (arg.StartsWith(Constants.JOB_END))
                    {
                        if (arg.Length > Constants.JOB_END.Length)
                        {
                            DateTime endTime;
                            if (DateTimeFunction.ParseFromSQLFormat(arg.Remove(0, Constants.JOB_END.Length), out endTime)) { JobEnd = endTime; }
                        }
                    }
                    else if (arg.StartsWith(Constants.TITLE))
                    {
                        if (arg.Length > Constants.TITLE.Length)
                        {
                            // The title text is kept as given, with no length or content check.
                            titleFromArguments = arg.Remove(0, Constants.TITLE.Length);
                        }
                    }
                }
            }
            #endregion
            #endregion

            // The handler is attached before InitializeComponent, so a terminating crash while the
            // XAML loads is also handled.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            InitializeComponent();

            // Instance is assigned only after InitializeComponent, so code that reads it during
            // XAML loading still sees the previous value.
            Instance = this;

            // In quick job report mode the cover rectangle is made visible over the window
            // content.
            if (quickJobReport == true)
                rctWindowCover.Visibility = Visibility.Visible;

            // Restricted access hides and disables the menu and disables the resize bar and close
            // button, so the window cannot be resized or closed through them.
            if (limitedAccess == true)
            {
                cmMenu.IsEnabled = false;
                cmMenu.Visibility = Visibility.Collapsed;
                ucResizeBar.IsEnabled = false;
                ucCloseButton.IsEnabled = false;
            }

            //Durumu Label'da goster.
            timer1.Tick += new EventHandler(timer1_Timer);
            // A DispatcherTimer raises Tick on the thread that created it, here the UI thread,
            // once per second from the moment Start is called.
            timer1.Interval = TimeSpan.FromSeconds(1);
            timer1.Start();

        } // end of MainWindow
      
        /// <summary>
        /// Non-terminating exceptions fall through without any action; only a terminating one is
        /// logged and ends the process.
        /// </summary>
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            if (e.IsTerminating)
            {
                // The null check covers a crash that happens before myLog has been assigned; the
                // constructor shown never sets it.
                if (myLog != null) { myLog.Save("CurrentDomain_UnhandledException: " + e.ExceptionObject.ToString()); }
                // The process ends with exit code 0 even after a crash.
                Environment.Exit(0);
            }
        }

    } // end of MainWindow class
} // end of dataViewer namespace
