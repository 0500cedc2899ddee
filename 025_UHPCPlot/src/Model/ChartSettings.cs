/*
 * Keeps the chart display preferences as one shared instance that is read from a JSON settings
 * file on first access, upgraded when its stored version string differs from the current one, and
 * written back after changes. Each property setter skips equal values and raises PropertyChanged
 * so bound views refresh, but setters alone persist nothing; the Set*, Write*, AddUserView,
 * DeleteUserView and UpdateSettings methods change values and then call SaveSettingsToFile.
 * InitilizeDefaults runs once per load: it fills missing colour sets, seeds a placeholder view map
 * on first launch, and on a version mismatch rewrites stored views, colours and options in the
 * order of its version checks before stamping the current version and saving. Copy produces a
 * separate object for editing, and UpdateSettings pushes its values back onto the shared instance.
 */
using ElvaRo.WPF.Charting;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using UHPC_Plot.Services;
using UHPC_Plot.Utils;

namespace UHPC_Plot.Model
{
    /// <summary>
    /// Bindable settings object; the instance served by LoadedSettings is the one that the
    /// migration and save methods read and write.
    /// </summary>
    public class ChartSettings : INotifyPropertyChanged
    {
        /// <summary>
        /// Cache for the shared instance, null until LoadedSettings is first read; after that the
        /// getter never reloads from disk.
        /// </summary>
        private static ChartSettings loadedSettings;
        private float chartLineSize = 2.0f;
        private float symbolSize = 8.0f;
        private LinePattern lineStyle = LinePattern.Solid;
        private SeriesMarkerPointShape symbolShape = SeriesMarkerPointShape.Rectangle;
        private int axesFontSize = 13;
        private bool showLegend;
        private bool showTitle;
        private bool showSymbols;
        private bool isLeftDragZoomOut = true;
        private bool hideResumeDataPoint = true;
        private bool skipInterpolatedPoints = false;
        /// <summary>
        /// Used when the stored JSON lacks this property, and also the value forced by the 2.17.0
        /// upgrade step when the older skipInterpolatedPoints flag was set.
        /// </summary>
        private Enums.ShowEndpointData showEndpointDataConfig = Enums.ShowEndpointData.LAST_ENDPOINT_ONLY;
        private bool hideDataHoverOver = false;
        private bool connectStepsInCellData = true;
        private bool connectMissingCyclesInCycleData = false;
        private bool singleGraphOnly = false;
        private bool multiGraphOnLoad = false;
        private bool showGridLines = true;
        private bool backgroundColourGradient = false;
        /// <summary>
        /// The three default folders start at the user's Personal folder and are replaced by
        /// whatever the settings file holds.
        /// </summary>
        private string openFilesDefaultPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        private string generateFilesDefaultPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        private string exportFilesDefaultPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        /// <summary>
        /// Both colour sets stay null until filled from JSON or by InitilizeDefaults; the public
        /// getters hide a null field by returning an empty set.
        /// </summary>
        private HashSet<Color> preferredColors;
        private HashSet<Color> colourBlindPreferredColors;
        private Enums.ColorMode userColorMode = Enums.ColorMode.Normal;
        private bool firstTimeLaunchingPlot = true;
        /// <summary>
        /// Equals the current version string, so a new object built when no settings file exists
        /// takes the first-launch path in InitilizeDefaults, not the upgrade path.
        /// </summary>
        private string versionNum = "Version: 2.18.0";
        private string selectedUserView = "Default View";
        /// <summary>
        /// Null until loaded from JSON or replaced by the single "Default View" entry whose view is
        /// null; the code that walks the map skips null views.
        /// </summary>
        private Dictionary<string, UserView> userViewsMap = null;
        private LoadConfigurationModel lastUsedConfigurationModel;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Setters in this class pass their names explicitly, so the CallerMemberName default only
        /// matters for a call without an argument.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName]string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public static ChartSettings LoadedSettings
        {
            get
            {
                // Only the first read does any work. InitilizeDefaults is invoked after the field
                // is assigned, so its own reads of LoadedSettings return this same object instead
                // of starting a second load.
                if (loadedSettings == null)
                {
                    try { 
                        (string SettingsText, Enums.FileActionState ReadSettingsStatus) = FileUtils.ReadAllText(GlobalVariables.DefaultUHPCPlotSettingsFilePath);
                        // Any status other than OK, such as a missing file, falls through to a new
                        // object carrying the field defaults.
                        if (ReadSettingsStatus == Enums.FileActionState.OK)
                        {
                            // Json.NET builds the object with the field initializers above and
                            // then sets each public property present in the text, so options
                            // absent from an older file keep their declared defaults.
                            loadedSettings = JsonConvert.DeserializeObject<ChartSettings>(SettingsText);
                            loadedSettings.InitilizeDefaults();
                        }
                        else
                        {
                            loadedSettings = new ChartSettings();
                            loadedSettings.InitilizeDefaults();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception from reading, parsing or the upgrade steps in
                        // InitilizeDefaults ends up here; the error is logged and a new default
                        // object replaces whatever was partly loaded, then goes through
                        // InitilizeDefaults itself.
                        LogService.WriteToErrorLog(typeof(ChartSettings).ToString(), "GetLatestVersion", "Exception occured while fetching chart settings. Using default values. Message: " + ex.Message, ex.StackTrace);
                        loadedSettings = new ChartSettings();
                        loadedSettings.InitilizeDefaults();
                    }
                }
                return loadedSettings;
            }
        }

        /// <summary>
        /// Works on the static field rather than on this; it is only called right after that field
        /// is assigned, so both refer to the same object. An equal version string returns early,
        /// and any other value runs the upgrade steps below and ends by saving.
        /// </summary>
        private void InitilizeDefaults()
        {
            // A missing or empty set is replaced with the default palette; for example, a file
            // saved with an empty colour list gets the full defaults back.
            if (loadedSettings.preferredColors == null || loadedSettings.preferredColors.Count == 0)
            {
                loadedSettings.PreferredColors = GetDefaultColors(Enums.ColorMode.Normal);
            }
            if (loadedSettings.colourBlindPreferredColors == null || loadedSettings.colourBlindPreferredColors.Count == 0)
            {
                loadedSettings.ColourBlindPreferredColors = GetDefaultColors(Enums.ColorMode.ColourBlind);
            }

            // Trace with no settings file: a new object has this exact version string and
            // FirstTimeLaunchingPlot true, so it gets the placeholder view map, clears the flag
            // and saves; on the next start the file loads with the flag false and the method
            // returns here without saving.
            if (loadedSettings.versionNum.Equals("Version: 2.18.0"))
            {
                if (loadedSettings.FirstTimeLaunchingPlot)
                {
                    this.LoadDefaultViewToMap();
                    loadedSettings.FirstTimeLaunchingPlot = false;
                    this.SaveSettingsToFile();
                }
                return;
            }

            ///<summary> If UHPC has been updated introduce new Defaults and update versionNum</summary>
            string oldVersionNum = loadedSettings.versionNum.Substring("Version: ".Length);
            // oldVersionNum drops the "Version: " prefix, so "Version: 2.12.3" becomes "2.12.3"
            // for the checks below. These SettingsModel calls run before any migration step, so
            // they take effect even if a later step throws.
            SettingsModel.LoadedSettings.SetShowSoftwareUpdatesOnStartup(true);
            SettingsModel.LoadedSettings.SetVersion("2.18.0");
            try
            {
                // Opens the release notes PDF under the current working directory through the
                // shell; a missing file or missing handler only produces a log entry, and the
                // upgrade continues.
                Process.Start(Environment.CurrentDirectory + @"\Assets\UHPC Manuals\UHPC_Release_Notes.pdf");
            }
            catch (Exception ex)
            {
                LogService.WriteToErrorLog(GetType().ToString(), "InitilizeDefaults", "Exception occurred opening release notes. Error Message: " + ex.Message, ex.StackTrace);
            }

            // A substring test, so any stored version containing "2.12", such as "2.12.0" or
            // "2.12.5", runs this step.
            if (oldVersionNum.Contains("2.12"))
            {
                ///<summary> Migration code from version 2.12.0 to 2.13.0 </summary>
                bool hasErrorInMigration = false;
                foreach (UserView view in loadedSettings.userViewsMap.Values)
                {
                    if (view != null)
                    {
                        foreach (GraphDetails graphDetails in view.GraphDetailsList)
                        {
                            // Axis names go through the 2.12.0-to-2.13.0 lookup table; a name
                            // absent from that table comes back as "ERROR".
                            graphDetails.XAxis = this.MigrateUserMapValue(graphDetails.XAxis, "2.12.0 to 2.13.0");
                            graphDetails.XAxisUnit = this.MigrateMicroUnits(graphDetails.XAxisUnit);
                            graphDetails.YAxis = this.MigrateUserMapValue(graphDetails.YAxis, "2.12.0 to 2.13.0");
                            graphDetails.YAxisUnit = this.MigrateMicroUnits(graphDetails.YAxisUnit);
                            if (graphDetails.XAxis == "ERROR" || graphDetails.YAxis == "ERROR")
                            {
                                hasErrorInMigration = true;
                            }
                        }
                    }
                }
                // A single unmapped axis anywhere discards every stored view and falls back to the
                // placeholder map, instead of keeping a view with an "ERROR" axis.
                if (hasErrorInMigration)
                {
                    this.LoadDefaultViewToMap();
                }
            }

            // Needs both conditions: the IsLessThanVersion check against 2.14.0 and the
            // SettingsModel flag still being set.
            if (HelperMethods.IsLessThanVersion(oldVersionNum, 2, 14, 0) && SettingsModel.LoadedSettings.AskUserAboutSingleGraphMode)
            {
                // Cleared before the dialog is shown, so the question is not repeated on a later
                // start even if the dialog is dismissed or the program closes.
                SettingsModel.LoadedSettings.SetAskUserAboutSingleGraphMode(false); ///<summary> Only ask once</summary>
                // When the dialog returns false, MultiGraphOnLoad is set so the 4-graph layout
                // stays the start-up default, and SetMultiGraphOnLoad saves at once; a true result
                // leaves the field at its default of false.
                if (!DialogUtils.ShowModernDialogWithYesAndNo("Would you like to set the single enlarged graph view as the default?" +
                    "\r\nThe previous 4-graph view can be switched to any time from the top left toolbar (4 boxes)." +
                    "\r\nFor additional memory optimization, the 4-graph option can be disabled in Chart Settings.", this))
                {
                    LoadedSettings.SetMultiGraphOnLoad(true);
                }
            }

            if (HelperMethods.IsLessThanVersion(oldVersionNum, 2, 15, 0))
            {
                ///<summary> Migration to add view name to default views on new install</summary>
                bool nameMigrationError = false;
                string oldKey = string.Empty;
                UserView defaultView = null;
                // Handles only the first view with an empty ViewName, because the loop breaks
                // there. The key change waits until after the loop, since adding or removing
                // Dictionary entries during enumeration throws.
                foreach (KeyValuePair<string, UserView> userViewEntry in LoadedSettings.UserViewsMap)
                {
                    UserView userView = userViewEntry.Value;
                    if (userView != null && string.IsNullOrEmpty(userView.ViewName))
                    {
                        nameMigrationError = true;
                        oldKey = userViewEntry.Key;
                        string viewName = "Nameless View";
                        int suffix = 1;
                        // Picks a key not yet in the map; with "Nameless View" and "Nameless
                        // View_1" already taken, the name becomes "Nameless View_2".
                        while (LoadedSettings.UserViewsMap.ContainsKey(viewName))
                        {
                            viewName = "Nameless View_" + suffix++;
                        }
                        userView.ViewName = viewName;
                        defaultView = userView;
                        break;
                    }
                }
                if (nameMigrationError)
                {
                    // Removing the old key and re-adding through AddUserView stores the view under
                    // its new name and saves the file.
                    LoadedSettings.UserViewsMap.Remove(oldKey);
                    LoadedSettings.AddUserView(defaultView);
                }

                ///<summary> Migration to move yellow to the last element of the preferred colours </summary>
                if (loadedSettings.PreferredColors.Contains(HexToColor("#FFFF00")))
                {
                    // HexToColor returns a new Color on each call, and the set still finds the
                    // entry because Color values compare by their channel values.
                    loadedSettings.PreferredColors.Remove(HexToColor("#FFFF00"));
                    loadedSettings.PreferredColors.Add(HexToColor("#FFFF00"));
                }

            }

            if (HelperMethods.IsLessThanVersion(oldVersionNum, 2, 17, 0))
            {
                /// <summary> Update ShowEndpointDataConfig from new option. The new default is ShowEndpointDataConfig == LAST_ENDPOINT_ONLY </summary>
                if (this.skipInterpolatedPoints)
                {
                    // Older files with the skip flag set are mapped to LAST_ENDPOINT_ONLY; files
                    // without it keep whatever ShowEndpointDataConfig value they already hold.
                    this.showEndpointDataConfig = Enums.ShowEndpointData.LAST_ENDPOINT_ONLY;
                }

                /// <summary> Upgrade user map to use change Capacity Fade axis to Intra Cycle Capacity Fade </summary>
                foreach (UserView view in loadedSettings.userViewsMap.Values)
                {
                    // Renames the axis value on both X and Y of every stored graph; other axis
                    // names are left as they are.
                    if (view != null)
                    {
                        foreach (GraphDetails graphDetails in view.GraphDetailsList)
                        {
                            if (graphDetails.XAxis == "Inter Cycle Capacity Fade")
                            {
                                graphDetails.XAxis = "Intra Cycle Capacity Fade";
                            }
                            if (graphDetails.YAxis == "Inter Cycle Capacity Fade")
                            {
                                graphDetails.YAxis = "Intra Cycle Capacity Fade";
                            }
                        }
                    }
                }
            }

            /// <summary> Save defaults </summary>
            loadedSettings.versionNum = "Version: 2.18.0";
            // Reached only on the upgrade path. Stamping the version here makes the next start
            // take the early return above, so none of these steps runs twice.
            loadedSettings.FirstTimeLaunchingPlot = false;
            this.SaveSettingsToFile();
        }

        /// <summary>
        /// The version text selects a GlobalVariables lookup table by exact string match. An
        /// unknown version string or a name missing from the table is logged and yields "ERROR",
        /// which the caller checks.
        /// </summary>
        private string MigrateUserMapValue(string oldValue, string version)
        {
            if (version == "pre 2.12.0" && GlobalVariables.legacyUserMapAxisDescriptionsPreV2_12_0.TryGetValue(oldValue, out string newValuePreV2_12_0))
            {
                return newValuePreV2_12_0;
            }
            else if (version == "2.12.0 to 2.13.0" && GlobalVariables.legacyUserMapAxisDescriptionsV2_12_X.TryGetValue(oldValue, out string newValueV2_12_X))
            {
                return newValueV2_12_X;
            }
            LogService.WriteToErrorLog(typeof(ChartSettings).ToString(), "MigrateUserMapValue", 
                "Old value not found in mapping: " + oldValue, "Creating default user view");
            return "ERROR";
        }

        /// <summary>
        /// Swaps an ASCII "u" prefix for the micro sign in the listed units; any other value,
        /// including units that already use μ and a null string, is returned unchanged.
        /// </summary>
        private string MigrateMicroUnits(string oldUnitValue) 
        {
            switch (oldUnitValue)
            {
                case "uAh":
                    return "μAh";
                case "uA":
                    return "μA";
                case "uAh/g":
                    return "μAh/g";
                case "uA/g":
                    return "μA/g";
                case "uWh":
                    return "μWh";
                default:
                    return oldUnitValue;
            }
        }

        /// <summary>
        /// Replaces the whole map, dropping any existing views, with one "Default View" key whose
        /// view is null. The assignment goes through the property so PropertyChanged fires, but
        /// nothing is saved here.
        /// </summary>
        private void LoadDefaultViewToMap()
        {
            loadedSettings.UserViewsMap = new Dictionary<string, UserView>
            {
                { "Default View", null }
            };
        }

        /// <summary>
        /// This setter and those that follow return early when the value is unchanged, so
        /// PropertyChanged fires only on real changes, and none of them saves; persistence is left
        /// to the methods further down.
        /// </summary>
        public float ChartLineSize
        {
            get
            {
                return chartLineSize;
            }
            set
            {
                if (value == chartLineSize)
                {
                    return;
                }

                chartLineSize = value;
                NotifyPropertyChanged("ChartLineSize");
            }
        }

        public float SymbolSize
        {
            get
            {
                return symbolSize;
            }
            set
            {
                if (value == symbolSize)
                {
                    return;
                }

                symbolSize = value;
                NotifyPropertyChanged("SymbolSize");
            }
        }

        public LinePattern LineStyle
        {
            get
            {
                return lineStyle;
            }
            set
            {
                if (value == lineStyle)
                {
                    return;
                }

                lineStyle = value;
                NotifyPropertyChanged("LineStyle");
            }
        }

        public SeriesMarkerPointShape SymbolShape
        {
            get
            {
                return symbolShape;
            }
            set
            {
                if (value == symbolShape)
                {
                    return;
                }

                symbolShape = value;
                NotifyPropertyChanged("SymbolShape");
            }
        }

        public int AxesFontSize
        {
            get
            {
                return axesFontSize;
            }
            set
            {
                if (value == axesFontSize)
                {
                    return;
                }

                axesFontSize = value;
                NotifyPropertyChanged("AxesFontSize");
            }
        }

        public bool ShowLegend
        {
            get
            {
                return showLegend;
            }
            set
            {
                if (value == showLegend)
                {
                    return;
                }

                showLegend = value;
                NotifyPropertyChanged("ShowLegend");
            }
        }

        public bool ShowTitle
        {
            get
            {
                return showTitle;
            }
            set
            {
                if (value == showTitle)
                {
                    return;
                }

                showTitle = value;
                NotifyPropertyChanged("ShowTitle");
            }
        }

        public bool ShowSymbols
        {
            get
            {
                return showSymbols;
            }
            set
            {
                if (value == showSymbols)
                {
                    return;
                }

                showSymbols = value;
                NotifyPropertyChanged("ShowSymbols");
            }
        }

        public bool IsLeftDragZoomOut
        {
            get
            {
                return isLeftDragZoomOut;
            }
            set
            {
                if (value == isLeftDragZoomOut)
                {
                    return;
                }

                isLeftDragZoomOut = value;
                NotifyPropertyChanged("IsLeftDragZoomOut");
            }
        }

        public bool HideResumeDataPoint
        {
            get
            {
                return hideResumeDataPoint;
            }
            set
            {
                if (value == hideResumeDataPoint)
                {
                    return;
                }

                hideResumeDataPoint = value;
                NotifyPropertyChanged("HideResumeDataPoint");
            }
        }

        /// <summary>
        /// Still a public property, so it is serialized and read back from the file; the 2.17.0
        /// upgrade step in InitilizeDefaults reads it to map an old true value onto
        /// ShowEndpointDataConfig.
        /// </summary>
        [Obsolete("Deprecated, this is only used to migrate the old user preference to the new enum 'skipFinalEndpointData'")]
        public bool SkipInterpolatedPoints { 
            get
            {
                return skipInterpolatedPoints;
            }
            set
            {
                if (value == skipInterpolatedPoints)
                {
                    return;
                }

                skipInterpolatedPoints = value;
                NotifyPropertyChanged("SkipInterpolatedPoints");
            }
        } 

        public Enums.ShowEndpointData ShowEndpointDataConfig {
            get
            {
                return showEndpointDataConfig;
            }
            set
            {
                if (value == showEndpointDataConfig)
                {
                    return;
                }

                showEndpointDataConfig = value;
                NotifyPropertyChanged("ShowEndpointDataConfig");
            }
        }

        /// <summary>
        /// Derived only from ShowEndpointDataConfig. It has no setter, and that setter notifies
        /// only its own name, so bindings to this property are not told when the config changes.
        /// </summary>
        public bool IsShowAllEndpointsData
        {
            get
            {
                return showEndpointDataConfig == Enums.ShowEndpointData.ALL_ENDPOINTS;
            }
        }

        public bool HideDataHoverOver { 
            get
            {
                return hideDataHoverOver;
            }
            set
            {
                if (value == hideDataHoverOver)
                {
                    return;
                }

                hideDataHoverOver = value;
                NotifyPropertyChanged("HideDataHoverOver");
            }
        }

        public bool ConnectStepsInCellData
        {
            get
            {
                return connectStepsInCellData;
            }
            set
            {
                if (value == connectStepsInCellData)
                {
                    return;
                }

                connectStepsInCellData = value;
                NotifyPropertyChanged("ConnectStepsInCellData");
            }
        }

        public bool ConnectMissingCyclesInCycleData { 
            get
            {
                return connectMissingCyclesInCycleData;
            }
            set
            {
                if (value == connectMissingCyclesInCycleData)
                {
                    return;
                }

                connectMissingCyclesInCycleData = value;
                NotifyPropertyChanged("ConnectMissingCyclesInCycleData");
            }
        }

        public bool SingleGraphOnly
        {
            get
            {
                return singleGraphOnly;
            }
            set
            {
                if (value == singleGraphOnly)
                {
                    return;
                }

                singleGraphOnly = value;
                NotifyPropertyChanged("SingleGraphOnly");
            }
        }

        /// <summary>
        /// Also set by the 2.14.0 upgrade dialog through SetMultiGraphOnLoad.
        /// </summary>
        public bool MultiGraphOnLoad
        {
            get
            {
                return multiGraphOnLoad;
            }
            set
            {
                if (value == multiGraphOnLoad)
                {
                    return;
                }

                multiGraphOnLoad = value;
                NotifyPropertyChanged("MultiGraphOnLoad");
            }
        }

        public bool BackgroundColourGradient
        {
            get
            {
                return backgroundColourGradient;
            }
            set
            {
                if (value == backgroundColourGradient)
                {
                    return;
                }

                backgroundColourGradient = value;
                NotifyPropertyChanged("BackgroundColourGradient");
            }
        }

        public bool ShowGridLines
        {
            get
            {
                return showGridLines;
            }
            set
            {
                if (value == showGridLines)
                {
                    return;
                }

                showGridLines = value;
                NotifyPropertyChanged("ShowGridLines");
            }
        }
        /// <summary>
        /// The path properties are set by JSON loading and by bindings; the Write*Path methods
        /// below assign the backing fields directly and save without raising PropertyChanged.
        /// </summary>
        public string OpenFilesDefaultPath
        {
            get
            {
                return openFilesDefaultPath;
            }
            set
            {
                if (value == openFilesDefaultPath)
                {
                    return;
                }

                openFilesDefaultPath = value;
                NotifyPropertyChanged("OpenFilesDefaultPath");
            }
        }

        public string GenerateFilesDefaultPath
        {
            get
            {
                return generateFilesDefaultPath;
            }
            set
            {
                if (value == generateFilesDefaultPath)
                {
                    return;
                }

                generateFilesDefaultPath = value;
                NotifyPropertyChanged("GenerateFilesDefaultPath");
            }
        }

        public string ExportFilesDefaultPath
        {
            get
            {
                return exportFilesDefaultPath;
            }
            set
            {
                if (value == exportFilesDefaultPath)
                {
                    return;
                }

                exportFilesDefaultPath = value;
                NotifyPropertyChanged("ExportFilesDefaultPath");
            }
        }

        /// <summary>
        /// When the field is null, a fresh empty set is returned and not stored, so items added to
        /// that returned set are not kept. The setter has no equality check, so every assignment
        /// notifies.
        /// </summary>
        public HashSet<Color> PreferredColors
        {
            get
            {
                if (preferredColors == null)
                {
                    return new HashSet<Color>();
                }
                return preferredColors;
            }
            set
            {
                preferredColors = value;
                NotifyPropertyChanged("PreferredColors");
            }
        }

        /// <summary>
        /// Same null handling and always-notifying setter as PreferredColors, for the colour-blind
        /// palette.
        /// </summary>
        public HashSet<Color> ColourBlindPreferredColors
        {
            get
            {
                if (colourBlindPreferredColors == null)
                {
                    return new HashSet<Color>();
                }
                return colourBlindPreferredColors;
            }
            set
            {
                colourBlindPreferredColors = value;
                NotifyPropertyChanged("ColourBlindPreferredColors");
            }
        }

        public Enums.ColorMode UserColorMode
        {
            get
            {
                return userColorMode;
            }
            set
            {
                if (value == userColorMode)
                {
                    return;
                }

                userColorMode = value;
                NotifyPropertyChanged("UserColorMode");
            }
        }

        public bool FirstTimeLaunchingPlot
        {
            get
            {
                return firstTimeLaunchingPlot;
            }
            set
            {
                if (value == firstTimeLaunchingPlot)
                {
                    return;
                }

                firstTimeLaunchingPlot = value;
                NotifyPropertyChanged("FirstTimeLaunchingPlot");
            }
        }

        /// <summary>
        /// Holds the full "Version: x.y.z" text, prefix included; InitilizeDefaults compares it
        /// with the current version string.
        /// </summary>
        public string VersionNum
        {
            get
            {
                return versionNum;
            }
            set
            {
                if (value == versionNum)
                {
                    return;
                }

                versionNum = value;
                NotifyPropertyChanged("VersionNum");
            }
        }

        /// <summary>
        /// Compares by reference, so assigning the same dictionary object is a no-op, and edits
        /// made to the dictionary in place raise no event.
        /// </summary>
        public Dictionary<string, UserView> UserViewsMap {
            get
            {
                return userViewsMap;
            }
            set
            {
                if (userViewsMap == value)
                {
                    return;
                }

                userViewsMap = value;
                NotifyPropertyChanged("UserViewsMap");
            }
        }

        public string SelectedUserView
        {
            get
            {
                return selectedUserView;
            }
            set
            {
                if (selectedUserView == value)
                {
                    return;
                }

                selectedUserView = value;
                NotifyPropertyChanged("SelectedUserView");
            }
        }

        public LoadConfigurationModel LastUsedConfigurationModel
        {
            get
            {
                return lastUsedConfigurationModel;
            }
            set
            {
                if (lastUsedConfigurationModel == value)
                {
                    return;
                }

                lastUsedConfigurationModel = value;
                NotifyPropertyChanged("LastUsedConfigurationModel");
            }
        }

        /// <summary>
        /// Builds a new set on each call, so callers may change the result without affecting
        /// another caller's copy; any mode other than ColourBlind gets the normal palette.
        /// </summary>
        public static HashSet<Color> GetDefaultColors(Enums.ColorMode colorMode)
        {
            if (colorMode == Enums.ColorMode.ColourBlind)
            {
                return new HashSet<Color>
                {
                    HexToColor("#000000"), HexToColor("#696969"), HexToColor("#808080"), HexToColor("#A9A9A9"),
                    HexToColor("#C0C0C0"), HexToColor("#D3D3D3"), HexToColor("#778899"), HexToColor("#708090"),
                    HexToColor("#B0C4DE"), HexToColor("#4682B4"), HexToColor("#5F9EA0"), HexToColor("#B0E0E6"),
                    HexToColor("#ADD8E6"), HexToColor("#87CEEB"), HexToColor("#87CEFA"), HexToColor("#00BFFF"),
                    HexToColor("#1E90FF"), HexToColor("#4169E1"), HexToColor("#000080"), HexToColor("#00008B"),
                    HexToColor("#8A2BE2"), HexToColor("#4B0082"), HexToColor("#800080"), HexToColor("#9932CC"),
                    HexToColor("#8B008B"), HexToColor("#800000"), HexToColor("#8B4513"), HexToColor("#A52A2A"),
                    HexToColor("#CD853F")
                };
            }
            return new HashSet<Color>
            {
                HexToColor("#FF0000"), HexToColor("#0000FF"), HexToColor("#008000"), HexToColor("#800080"),
                HexToColor("#FFA500"), HexToColor("#FFC0CB"), HexToColor("#00CED1"), HexToColor("#00FFFF"),
                HexToColor("#800000"), HexToColor("#808000"), HexToColor("#4B0082"), HexToColor("#008080"),
                HexToColor("#FF00FF"), HexToColor("#E6E6FA"), HexToColor("#FFD700"), HexToColor("#708090"),
                HexToColor("#FFDAB9"), HexToColor("#98FB98"), HexToColor("#FF6347"), HexToColor("#404040"),
                HexToColor("#87CEEB"), HexToColor("#FFDB58"), HexToColor("#800014"), HexToColor("#F5F5DC"),
                HexToColor("#228B22"), HexToColor("#FA8072"), HexToColor("#000080"), HexToColor("#FFFF00")
            };
        }

        /// <summary>
        /// Parses colour text through WPF's ColorConverter; a string it cannot parse makes
        /// ConvertFrom throw.
        /// </summary>
        private static Color HexToColor(string hex)
        {
            if (string.IsNullOrEmpty(hex))
            {
                return default; ///<summary> Defaults to transparent </summary>
            }
            var converter = new ColorConverter();
            return (Color)converter.ConvertFrom(hex);
        }

        /// <summary>
        /// Ignores a null or empty name; otherwise it stores the name without checking that
        /// UserViewsMap has that key, then saves.
        /// </summary>
        public void SetSelectedUserView(string userView)
        {
            if (string.IsNullOrEmpty(userView))
            {
                return;
            }

            this.SelectedUserView = userView;
            this.SaveSettingsToFile();
        }

        /// <summary>
        /// Keyed by ViewName: an entry with the same name is overwritten, otherwise a new one is
        /// added, and the file is saved. A null view is ignored without saving.
        /// </summary>
        public void AddUserView(UserView userView)
        {
            if (userView == null)
            {
                return;
            }
            
            if (this.UserViewsMap.ContainsKey(userView.ViewName))
            {
                this.UserViewsMap[userView.ViewName] = userView;
            }
            else
            {
                this.UserViewsMap.Add(userView.ViewName, userView);
            }
            this.SaveSettingsToFile();
        }

        public void DeleteUserView(string viewName)
        {
            // Null, empty or unknown names return without saving.
            if (string.IsNullOrEmpty(viewName) || !this.UserViewsMap.ContainsKey(viewName))
            {
                return;
            }

            UserViewsMap.Remove(viewName);
            // Removing the last view puts back the single placeholder "Default View" entry, so
            // this method never leaves the map empty.
            if (UserViewsMap.Count == 0)
            {
                this.UserViewsMap = new Dictionary<string, UserView> { { "Default View", null } };
            }
            this.SaveSettingsToFile();
        }

        /// <summary>
        /// Edits the existing set in place with Clear and UnionWith instead of replacing it, so
        /// anything holding that set sees the new colours, but no PropertyChanged is raised. Any
        /// mode other than Normal edits the colour-blind set.
        /// </summary>
        public void SetPreferredColors(HashSet<Color> colorsList, Enums.ColorMode colorMode)
        {
            if (colorMode == Enums.ColorMode.Normal)
            {
                this.PreferredColors.Clear();
                this.PreferredColors.UnionWith(colorsList);
            }
            else
            {
                this.ColourBlindPreferredColors.Clear();
                this.ColourBlindPreferredColors.UnionWith(colorsList);
            }
            this.SaveSettingsToFile();
        }

        /// <summary>
        /// Returns the live set for the current mode rather than a copy, so changes to it alter the
        /// stored preferences.
        /// </summary>
        public HashSet<Color> GetCurrentUserPreferredColors()
        {
            if (this.UserColorMode == Enums.ColorMode.Normal)
            {
                return this.PreferredColors;
            }
            return this.ColourBlindPreferredColors;
        }

        /// <summary>
        /// Saves only when the value actually changes.
        /// </summary>
        public void SetMultiGraphOnLoad(bool newMultiGraphOnLoad)
        {
            if (MultiGraphOnLoad == newMultiGraphOnLoad)
            {
                return;
            }
            MultiGraphOnLoad = newMultiGraphOnLoad;
            this.SaveSettingsToFile();
        }

        /// <summary>
        /// Compares against the backing field, then goes through the property so listeners are
        /// notified before the save.
        /// </summary>
        public void SetUserColorMode(Enums.ColorMode colorMode)
        {
            if (colorMode == this.userColorMode)
            {
                return;
            }
            this.UserColorMode = colorMode;
            this.SaveSettingsToFile();
        }

        /// <summary>
        /// Null, empty or unchanged paths are ignored, so the file is written only when the folder
        /// really changes.
        /// </summary>
        public void WriteOpenFilesDefaultPath(string path)
        {
            if (string.IsNullOrEmpty(path) || this.openFilesDefaultPath.Equals(path))
            {
                return;
            }
            this.openFilesDefaultPath = path;
            this.SaveSettingsToFile();
        }

        public void WriteExportFilesDefaultPath(string path)
        {
            if (string.IsNullOrEmpty(path) || this.exportFilesDefaultPath.Equals(path))
            {
                return;
            }
            this.exportFilesDefaultPath = path;
            this.SaveSettingsToFile();
        }

        public void WriteGenerateFilesDefaultPath(string path)
        {
            if (string.IsNullOrEmpty(path) || this.generateFilesDefaultPath.Equals(path))
            {
                return;
            }
            this.generateFilesDefaultPath = path;
            this.SaveSettingsToFile();
        }

        /// <summary>
        /// Stores the model with no null or equality check and always saves; the field is assigned
        /// directly, so no PropertyChanged is raised.
        /// </summary>
        public void WriteLatestLoadConfigurationModel(LoadConfigurationModel loadConfigurationModel)
        {
            this.lastUsedConfigurationModel = loadConfigurationModel;
            this.SaveSettingsToFile();
        }

        /// <summary>
        /// Always serializes the shared LoadedSettings object, whichever instance it is called on,
        /// so calling it on a Copy() result writes the shared values. Any exception during
        /// serialization or writing becomes an error dialog naming the settings file path, and
        /// nothing is rethrown.
        /// </summary>
        public void SaveSettingsToFile()
        {
            try
            {
                var json = JsonConvert.SerializeObject(LoadedSettings);
                FileUtils.WriteAllText(GlobalVariables.DefaultUHPCPlotSettingsFilePath, json);
            }
            catch (Exception)
            {
                DialogUtils.showModernErrorDialog("Error when saving configuration file, ensure "
                    + GlobalVariables.DefaultUHPCPlotSettingsFilePath + " is closed and not in use and try again");
            }
        }

        /// <summary>
        /// Copies each option from newConfiguration onto the shared instance through its setters,
        /// so only differing values raise PropertyChanged, then saves once. The three default
        /// folder paths are not copied, and the colour sets, view map and configuration model are
        /// taken by reference.
        /// </summary>
        public void UpdateSettings(ChartSettings newConfiguration)
        {
            LoadedSettings.ChartLineSize = newConfiguration.ChartLineSize;
            LoadedSettings.AxesFontSize = newConfiguration.AxesFontSize;
            LoadedSettings.ShowLegend = newConfiguration.ShowLegend;
            LoadedSettings.ShowTitle = newConfiguration.ShowTitle;
            LoadedSettings.ShowSymbols = newConfiguration.ShowSymbols;
            LoadedSettings.LineStyle = newConfiguration.LineStyle;
            LoadedSettings.SymbolSize = newConfiguration.SymbolSize;
            LoadedSettings.SymbolShape = newConfiguration.SymbolShape;
            LoadedSettings.IsLeftDragZoomOut = newConfiguration.IsLeftDragZoomOut;
            LoadedSettings.HideResumeDataPoint = newConfiguration.HideResumeDataPoint;
            LoadedSettings.PreferredColors = newConfiguration.PreferredColors;
            LoadedSettings.ColourBlindPreferredColors = newConfiguration.ColourBlindPreferredColors;
            LoadedSettings.UserColorMode = newConfiguration.UserColorMode;
            LoadedSettings.SelectedUserView = newConfiguration.SelectedUserView;
            LoadedSettings.UserViewsMap = newConfiguration.UserViewsMap;
            LoadedSettings.VersionNum = newConfiguration.VersionNum;
            LoadedSettings.SkipInterpolatedPoints = newConfiguration.SkipInterpolatedPoints;
            LoadedSettings.ShowEndpointDataConfig = newConfiguration.ShowEndpointDataConfig;
            LoadedSettings.HideDataHoverOver = newConfiguration.HideDataHoverOver;
            LoadedSettings.ConnectStepsInCellData = newConfiguration.ConnectStepsInCellData;
            LoadedSettings.ConnectMissingCyclesInCycleData = newConfiguration.ConnectMissingCyclesInCycleData;
            LoadedSettings.SingleGraphOnly = newConfiguration.SingleGraphOnly;
            LoadedSettings.MultiGraphOnLoad = newConfiguration.MultiGraphOnLoad;
            LoadedSettings.ShowGridLines = newConfiguration.ShowGridLines;
            LoadedSettings.BackgroundColourGradient = newConfiguration.BackgroundColourGradient;
            LoadedSettings.FirstTimeLaunchingPlot = newConfiguration.FirstTimeLaunchingPlot;
            LoadedSettings.LastUsedConfigurationModel = newConfiguration.LastUsedConfigurationModel;
            SaveSettingsToFile();
        }

        /// <summary>
        /// Scalar values are copied, but the colour sets, the view map and the configuration model
        /// are the same objects as in this instance, so in-place edits through the copy also change
        /// the original. The default folder paths are not copied and start at the Personal folder.
        /// </summary>
        public ChartSettings Copy()
        {
            return new ChartSettings
            {
                ChartLineSize = this.ChartLineSize,
                AxesFontSize = this.AxesFontSize,
                ShowLegend = this.ShowLegend,
                ShowTitle = this.ShowTitle,
                ShowSymbols = this.ShowSymbols,
                LineStyle = this.LineStyle,
                SymbolSize = this.SymbolSize,
                SymbolShape = this.SymbolShape,
                IsLeftDragZoomOut = this.IsLeftDragZoomOut,
                HideResumeDataPoint = this.HideResumeDataPoint,
                PreferredColors = this.PreferredColors,
                ColourBlindPreferredColors = this.ColourBlindPreferredColors,
                UserColorMode = this.UserColorMode,
                SelectedUserView = this.SelectedUserView,
                UserViewsMap = this.UserViewsMap,
                VersionNum = this.VersionNum,
                SkipInterpolatedPoints = this.SkipInterpolatedPoints,
                ShowEndpointDataConfig = this.ShowEndpointDataConfig,
                HideDataHoverOver = this.HideDataHoverOver,
                ConnectStepsInCellData = this.ConnectStepsInCellData,
                ConnectMissingCyclesInCycleData = this.ConnectMissingCyclesInCycleData,
                SingleGraphOnly = this.SingleGraphOnly,
                MultiGraphOnLoad = this.MultiGraphOnLoad,
                ShowGridLines = this.ShowGridLines,
                BackgroundColourGradient = this.BackgroundColourGradient,
                FirstTimeLaunchingPlot = this.FirstTimeLaunchingPlot,
                LastUsedConfigurationModel = this.LastUsedConfigurationModel
            };
        }
    }
}
