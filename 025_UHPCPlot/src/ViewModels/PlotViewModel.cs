/*
 * Plots data files on one chart, either as point data split into per-cycle series or as one value
 * per cycle from summary columns, with optional normalization, zeroing and cycle-time division;
 * for summary data it can instead draw per-group statistics as centre lines with envelopes or as
 * box-and-whisker glyphs. ResetSeriesData and the Init methods turn the selected axis enums into
 * column selectors and route to AddBatchSeriesData (per checked file) or
 * AddGroupStatisticsSeriesData (per group). These choose cycles with GetParsedCycleString,
 * transform each cycle in GetCycleData and pass points to the Add* builders. Series are titled by
 * file or group name, which RemoveSeries matches before each redraw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using FirstFloor.ModernUI.Windows.Controls;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Annotations;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.EventMarkers;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Titles;
using ElvaRo.WPF.Charting.Views;
using ElvaRo.WPF.Charting.Views.ViewXY;
using static UHPC_Plot.Enums;
using UHPC_Plot.Model;
using UHPC_Plot.Services;
using UHPC_Plot.UHPC_File;
using UHPC_Plot.UserControls;
using UHPC_Plot.Utils;
using UHPC_Plot.Filters;

namespace UHPC_Plot.ViewModels
{
    /// <summary>
    /// View model behind one chart. It relies on ViewModelBase for OnPropertyChanged, which every
    /// bindable setter here calls, and for the OnDisposing hook overridden at the end to release
    /// the chart, the timer and the model subscriptions.
    /// </summary>
    public class PlotViewModel : ViewModelBase
    {
        /// <summary>
        /// The field initializer does not pass through the pVMModel setter, so the constructor
        /// attaches the change handlers to this first instance itself.
        /// </summary>
        private PVMModel _pVMModel = new PVMModel();

        /// <summary>
        /// Both tooltips start out matching the initial axis names ("Cumulative Capacity" and
        /// "Voltage"). They are plain auto-properties, so the XAxis and YAxis setters raise
        /// OnPropertyChanged for them explicitly after replacing the text.
        /// </summary>
        public string XAxisToolTip { get; set; } = GlobalVariables.GetToolTip("Cumulative Capacity");
        public string YAxisToolTip { get; set; } = GlobalVariables.GetToolTip("Voltage");

        /// <summary>
        /// Swapping the model moves both change handlers from the old model and its
        /// GroupStatisticsConfig to the new ones. Without the unhooking, a replaced model could
        /// still trigger redraws of this chart. XAxisDisplay and ShowCycleButtons are derived from
        /// the model, so they are re-announced here too.
        /// </summary>
        public PVMModel pVMModel
        {
            get => _pVMModel;
            set
            {
                // A null old model is allowed. OnDisposing sets the model to null, and this guard
                // lets that pass without touching a missing object.
                if (_pVMModel != null)
                {
                    _pVMModel.PropertyChanged -= PVMModel_PropertyChanged;
                    if (_pVMModel.GroupStatisticsConfig != null)
                    {
                        _pVMModel.GroupStatisticsConfig.PropertyChanged -= GroupStatisticsConfig_PropertyChanged;
                    }
                }

                _pVMModel = value;

                if (_pVMModel != null)
                {
                    _pVMModel.PropertyChanged += PVMModel_PropertyChanged;
                    if (_pVMModel.GroupStatisticsConfig != null)
                    {
                        _pVMModel.GroupStatisticsConfig.PropertyChanged += GroupStatisticsConfig_PropertyChanged;
                    }
                }

                OnPropertyChanged(nameof(pVMModel));
                OnPropertyChanged(nameof(XAxisDisplay));
                OnPropertyChanged(nameof(ShowCycleButtons));
            }
        }

        /// <summary>
        /// These axis names are plain strings matched exactly against GetSelectionList cases and
        /// GlobalVariables lookups. xAxis and yAxis start equal to the non-summary defaults,
        /// matching the tooltips above.
        /// </summary>
        private string xAxisSummaryDefault = "Cycle Number";
        private string xAxisNonSummaryDefault = "Cumulative Capacity";
        private string xAxis = "Cumulative Capacity";
        private string yAxisSummaryDefault = "Coulombic Efficiency";
        private string yAxisNonSummaryDefault = "Voltage";
        private string yAxis = "Voltage";
        /// <summary>
        /// Holds every normalization, zeroing and cycle-time option for both axes. GetCycleData,
        /// GetNormalizedCellData and the title-text builders all read from it.
        /// </summary>
        private NormalizationConfigurationModel normalizationSettings = new NormalizationConfigurationModel();
        /// <summary>
        /// Titles of the group series that are currently drawn. Group series are titled by group
        /// name rather than by file name, so this set is the only way to find and remove them
        /// later.
        /// </summary>
        private HashSet<string> loadedGroupNames = new HashSet<string>();

        /// <summary>
        /// Used by UpdateXAxis and UpdateYAxis to build the axis titles. Copy assigns it on the
        /// target view model.
        /// </summary>
        public UHPCFile UHPCFile = new UHPCFile();
        private ElvaRo.WPF.Charting.LightningChart plotModel;
        private bool summary;
        private Enum selectedXValue;
        private Enum selectedYValue;
        /// <summary>
        /// Scratch columns for the file being processed. PopulateSeriesData and
        /// PopulateGroupSummaryData overwrite them for each file before slicing cycles out of them.
        /// </summary>
        private List<double> getXData;
        private List<double> getYData;

        /// <summary>
        /// Set when an annotation is clicked, so that the Delete menu item knows which annotation
        /// to remove.
        /// </summary>
        private AnnotationXY _clickedAnnotation;
        private DispatcherTimer hoverOverTimer; //allow mouse to hover over and show data content
        public bool HideHoverOver; //an option to hover over plot and obtain data
        /// <summary>
        /// Last pointer position relative to the chart image. UpdateCursorResult converts it into
        /// axis values.
        /// </summary>
        private Point mousePos;
        /// <summary>
        /// Set by the timer tick just as a hover menu opens. The first MouseMove on that menu then
        /// only clears the flag instead of closing the menu.
        /// </summary>
        private bool openingHoverOver;

        /// <summary>
        /// The hover pop-up, rebuilt on every new hover. It is separate from _contextMenu, which
        /// holds the annotation Delete item.
        /// </summary>
        public ContextMenu contextMenu;
        /// <summary>
        /// True from the moment the timer opens the hover menu until the menu closes or the pointer
        /// moves over it. While it is true, a new hover does not replace the open menu.
        /// </summary>
        private bool isContextMenuDisplaying;
        /// <summary>
        /// Axis-value coordinates of the pointer. CreateAnnotation uses them as the target point of
        /// a new annotation.
        /// </summary>
        private double xPos;
        private double yPos;

        /// <summary>
        /// Order matters here. The chart must exist before LightningChartStyle configures it, and
        /// that call ends in UpdatePlot, which already applies the zoom-action setting that is
        /// checked again just below.
        /// </summary>
        public PlotViewModel()
        {
            PlotModel = new ElvaRo.WPF.Charting.LightningChart();

            LightningChartStyle();

            PlotModel.MouseMove += PlotModel_MouseMove;
            PlotModel.ChartMessage += PlotModel_ChartMessage;

            // Right-to-left drag zooms out unless the setting is on. UpdatePlot applies the same
            // rule on every refresh and picks zoom-to-fit in the other case.
            if (!ChartSettings.LoadedSettings.IsLeftDragZoomOut)
            {
                PlotModel.ViewXY.ZoomPanOptions.RightToLeftZoomAction = RightToLeftZoomActionXY.ZoomOut;
            }
            // This one-item menu is opened by ShowContextMenu when an annotation is right-clicked.
            _contextMenu = new ContextMenu();
            MenuItem item1 = new MenuItem();
            item1.Name = "Delete";
            item1.Header = "Delete";
            item1.Click += Item_Click;
            _contextMenu.Items.Add(item1);

            // The 200 ms interval is the delay between hovering over data and the pop-up
            // appearing. The hover handlers start the timer, and each tick opens the pending menu.
            hoverOverTimer = new DispatcherTimer();
            hoverOverTimer.Tick += dispatcherTimer_Tick;
            hoverOverTimer.Interval = TimeSpan.FromMilliseconds(200);

            // This is needed because the initializer on _pVMModel bypasses the property setter
            // that would normally attach these handlers.
            if (_pVMModel != null)
            {
                _pVMModel.PropertyChanged += PVMModel_PropertyChanged;
                if (_pVMModel.GroupStatisticsConfig != null)
                {
                    _pVMModel.GroupStatisticsConfig.PropertyChanged += GroupStatisticsConfig_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// Removes whichever annotation was last clicked. This relies on AnnotRelative_MouseDown
        /// having stored it when the right-click opened this menu.
        /// </summary>
        private void Item_Click(object sender, RoutedEventArgs e)
        {
            PlotModel.ViewXY.Annotations.Remove(_clickedAnnotation);
        }

        public ElvaRo.WPF.Charting.LightningChart PlotModel
        {
            get => plotModel;

            set
            {
                plotModel = value;
                OnPropertyChanged(nameof(PlotModel));
            }
        }

        public string XAxisSummaryDefault
        {
            get => xAxisSummaryDefault;

            set
            {
                xAxisSummaryDefault = value;
                OnPropertyChanged(nameof(XAxisSummaryDefault));
            }
        }

        public string XAxisNonSummaryDefault
        {
            get => xAxisNonSummaryDefault;

            set
            {
                xAxisNonSummaryDefault = value;
                OnPropertyChanged(nameof(XAxisNonSummaryDefault));
            }
        }

        /// <summary>
        /// The first block runs even when the name is unchanged. So re-assigning the same name
        /// still fills in a missing XAxisUnit with the first entry of that name's unit list.
        /// pVMModel must not be null here.
        /// </summary>
        public string XAxis
        {
            get => xAxis;

            set
            {
                var unitSelectionList = GetSelectionList(value);
                if (unitSelectionList.ItemList.Count > 0 && pVMModel.XAxisUnit == null)
                {
                    pVMModel.XAxisUnit = unitSelectionList.ItemList[0].SelectedValue;
                }

                // An unchanged name stops here, so the unit the user picked and the tooltip are
                // kept as they are.
                if (value == xAxis)
                {
                    return;
                }

                xAxis = value;
                // A real change always resets the unit to the first entry for the new quantity, or
                // to null when the list is empty. For example, switching to "Run Time" takes the
                // first entry of the list built from TimeUnits.hours.
                unitSelectionList = GetSelectionList(value);
                if (unitSelectionList.ItemList.Count > 0)
                {
                    pVMModel.XAxisUnit = unitSelectionList.ItemList[0].SelectedValue;
                }
                else
                {
                    pVMModel.XAxisUnit = null;
                }
                XAxisToolTip = GlobalVariables.GetToolTip(xAxis);
                OnPropertyChanged(nameof(XAxis));
                OnPropertyChanged(nameof(XAxisDisplay));
                OnPropertyChanged(nameof(XAxisToolTip));

            }
        }

        /// <summary>
        /// In box-and-whisker mode the x labels are hidden and only one cycle is shown, so the
        /// cycle number is appended to the name. For example, "Cycle Number" with CycleNumber 50
        /// shows "Cycle Number 50".
        /// </summary>
        public string XAxisDisplay
        {
            get
            {
                if (pVMModel != null && pVMModel.ShowGroupStatistics && 
                    pVMModel.GroupStatisticsConfig != null && 
                    pVMModel.GroupStatisticsConfig.AnalysisType == GroupStatisticsAnalysisType.BOX_AND_WHISKER)
                {
                    return $"{XAxis} {pVMModel.GroupStatisticsConfig.CycleNumber}";
                }
                return XAxis;
            }
        }

        /// <summary>
        /// Uses the same three-part condition as XAxisDisplay and UpdateXAxisLabelsVisibility:
        /// group statistics on, a config present and the box-and-whisker analysis selected.
        /// </summary>
        public bool ShowCycleButtons
        {
            get
            {
                return pVMModel != null && pVMModel.ShowGroupStatistics && 
                       pVMModel.GroupStatisticsConfig != null && 
                       pVMModel.GroupStatisticsConfig.AnalysisType == GroupStatisticsAnalysisType.BOX_AND_WHISKER;
            }
        }

        public string YAxisSummaryDefault
        {
            get => yAxisSummaryDefault;

            set
            {
                yAxisSummaryDefault = value;
                OnPropertyChanged(nameof(YAxisSummaryDefault));
            }
        }

        public string YAxisNonSummaryDefault
        {
            get => yAxisNonSummaryDefault;

            set
            {
                yAxisNonSummaryDefault = value;
                OnPropertyChanged(nameof(YAxisNonSummaryDefault));
            }
        }

        /// <summary>
        /// Mirrors XAxis: a missing unit is filled even when the name is unchanged, and a real
        /// change resets the unit and the tooltip. There is no display property for this axis to
        /// re-announce.
        /// </summary>
        public string YAxis
        {
            get => yAxis;

            set
            {
                var unitSelectionList = GetSelectionList(value);
                if (unitSelectionList.ItemList.Count > 0 && pVMModel.YAxisUnit == null)
                {
                    pVMModel.YAxisUnit = unitSelectionList.ItemList[0].SelectedValue;
                }

                if (value == yAxis)
                {
                    return;
                }

                yAxis = value;
                unitSelectionList = GetSelectionList(value);
                if (unitSelectionList.ItemList.Count > 0)
                {
                    pVMModel.YAxisUnit = unitSelectionList.ItemList[0].SelectedValue;
                }
                else
                {
                    pVMModel.YAxisUnit = null;
                }
                YAxisToolTip = GlobalVariables.GetToolTip(yAxis);
                OnPropertyChanged(nameof(YAxis));
                OnPropertyChanged(nameof(YAxisToolTip));
            }
        }

        /// <summary>
        /// Selects what SelectedXValue and SelectedYValue mean. When true they are
        /// CycleSummaryAxisType values that pick summary columns; when false they are xDetails and
        /// yDetails values that pick point columns.
        /// </summary>
        public bool Summary
        {
            get => summary;
            set
            {
                summary = value;
                OnPropertyChanged(nameof(Summary));
            }
        }

        /// <summary>
        /// A different quantity makes the old X normalization, zeroing and time options
        /// meaningless, so they are cleared and the axis title text is rebuilt before the new value
        /// is stored.
        /// </summary>
        public Enum SelectedXValue
        {
            get => selectedXValue;

            set
            {
                if (selectedXValue != value)
                {
                    NormalizationSettings.NormalizeXAxis = NORMALIZATION.NONE;
                    NormalizationSettings.ZeroXAxis = ZEROING.NONE;
                    NormalizationSettings.NormalizeXByRefCycleTime = false;
                    NormalizationSettings.NormalizeXBySameCycleTime = false;
                    UpdateNormalizingDisplayString();
                }
                selectedXValue = value;
                OnPropertyChanged(nameof(SelectedXValue));
            }
        }

        /// <summary>
        /// Does the same as SelectedXValue for the Y options. Only the Y fields are reset, so X
        /// settings survive a Y change.
        /// </summary>
        public Enum SelectedYValue
        {
            get => selectedYValue;

            set
            {
                if (selectedYValue != value)
                {
                    NormalizationSettings.NormalizeYAxis = NORMALIZATION.NONE;
                    NormalizationSettings.ZeroYAxis = ZEROING.NONE;
                    NormalizationSettings.NormalizeYByRefCycleTime = false;
                    NormalizationSettings.NormalizeYBySameCycleTime = false;
                    UpdateNormalizingDisplayString();
                }
                selectedYValue = value;
                OnPropertyChanged(nameof(SelectedYValue));
            }
        }

        /// <summary>
        /// Replacing the whole settings object refreshes the axis title text but raises no property
        /// change of its own.
        /// </summary>
        public NormalizationConfigurationModel NormalizationSettings
        {
            get => normalizationSettings;
            set
            {
                normalizationSettings = value;
                UpdateNormalizingDisplayString();
            }
        }
        /// <summary>
        /// The X title is shown only while some X option is active and is hidden otherwise. The Y
        /// title is always made visible, holding either the normalization text or a single space.
        /// Neither title includes the axis name. For example, Y scaled by constant 2 gives "(Scale
        /// by 2)".
        /// </summary>
        public void UpdateNormalizingDisplayString()
        {
            if (NormalizationSettings != null &&
                (NormalizationSettings.NormalizeXAxis != NORMALIZATION.NONE || NormalizationSettings.NormalizeXByRefCycleTime ||
                 NormalizationSettings.NormalizeXBySameCycleTime || NormalizationSettings.ZeroXAxis != ZEROING.NONE))
            {
                PlotModel.ViewXY.XAxes[0].Title.Text = GetNormalizingString(false,false);
                PlotModel.ViewXY.XAxes[0].Title.AllowUserInteraction = false;
                PlotModel.ViewXY.XAxes[0].Title.Color = Color.FromArgb(255, 0, 0, 0);
                PlotModel.ViewXY.XAxes[0].Title.Shadow.DropColor = Color.FromArgb(255, 255, 255, 255);
                PlotModel.ViewXY.XAxes[0].Title.Visible = true;
            }
            else
            {
                PlotModel.ViewXY.XAxes[0].Title.Visible = false;
            }

            if (NormalizationSettings != null &&
                (NormalizationSettings.NormalizeYAxis != NORMALIZATION.NONE || NormalizationSettings.NormalizeYByRefCycleTime ||
                 NormalizationSettings.NormalizeYBySameCycleTime || NormalizationSettings.ZeroYAxis != ZEROING.NONE))
            {
                PlotModel.ViewXY.YAxes[0].Title.Text = GetNormalizingString(true, false);
            }
            else
            {
                PlotModel.ViewXY.YAxes[0].Title.Text = " ";
            }

            // Title only works when set after text.   Text is additive.
            PlotModel.ViewXY.YAxes[0].Title.Shadow.DropColor = Color.FromArgb(255, 255, 255, 255);
            PlotModel.ViewXY.YAxes[0].Title.Font.Size = 12;
            PlotModel.ViewXY.YAxes[0].Title.Color = Color.FromArgb(255, 0, 0, 0);
            PlotModel.ViewXY.YAxes[0].Title.AllowUserInteraction = false;
            PlotModel.ViewXY.YAxes[0].Title.Visible = true;
        }
        /// <summary>
        /// Zeroing text is only produced for summary data; for point data it is always empty. For
        /// example, REF_CYCLE with NormalizationCycle 3 gives "Zero by Cycle 3", and CONSTANT with
        /// ZeroingConstantY 0.5 gives "Shift by 0.5".
        /// </summary>
        private string GetZeroString(bool isYAxis)
        {
            if (!Summary)
            {
                return string.Empty; 
            }

            ZEROING zeroAxisType = isYAxis ? NormalizationSettings.ZeroYAxis : NormalizationSettings.ZeroXAxis;

            switch (zeroAxisType)
            {
                case ZEROING.NONE:
                    return string.Empty;

                case ZEROING.REF_CYCLE:
                    return $"Zero by Cycle {NormalizationSettings.NormalizationCycle}";

                case ZEROING.CONSTANT:
                    double constant = isYAxis ? NormalizationSettings.ZeroingConstantY : NormalizationSettings.ZeroingConstantX;
                    return $"Shift by {constant}";

                default:
                    return string.Empty;
            }
        }
        /// <summary>
        /// Builds the bracketed description of every transform on one axis. It can optionally be
        /// prefixed with the axis name, the unit and a line break, for example "Discharge Capacity
        /// (Ah)\r\n". The parts are the cycle-time text, the zeroing text and the main
        /// normalization phrase, joined with "and" whenever more than one is active.
        /// </summary>
        public string GetNormalizingString(bool isYAxis, bool includeAxisNameAndUnits)
        {
            string returnString = string.Empty;
            string xAxisString;
            string xAxisUnitString = string.Empty;

            if (includeAxisNameAndUnits)
            {
                // The variable names say x, but they hold the Y axis name and unit when isYAxis is
                // true.
                xAxisString = isYAxis ? YAxis : XAxis;
                xAxisUnitString = isYAxis ? pVMModel?.YAxisUnit : pVMModel?.XAxisUnit;
                if (!string.IsNullOrEmpty(xAxisUnitString))
                {
                    xAxisUnitString = " (" + xAxisUnitString + ")";
                }

                returnString = xAxisString + xAxisUnitString + "\r\n";
            }

            string normalizeCycleTime = string.Empty;
            // The cycle-time phrase begins with "and" only when a main normalization comes before
            // it. Ref-cycle time is tested before same-cycle time, which matches the order
            // GetCycleData uses when dividing.
            if (((!isYAxis && NormalizationSettings.NormalizeXAxis == NORMALIZATION.NONE) || (isYAxis && NormalizationSettings.NormalizeYAxis == NORMALIZATION.NONE)) &&
                     ((!isYAxis && NormalizationSettings.NormalizeXByRefCycleTime) || (isYAxis && NormalizationSettings.NormalizeYByRefCycleTime)))
            {
                normalizeCycleTime = "Norm by Cycle " + NormalizationSettings.NormalizationCycle + " Time (h)";
            }
            else if (((!isYAxis && NormalizationSettings.NormalizeXAxis != NORMALIZATION.NONE) || (isYAxis && NormalizationSettings.NormalizeYAxis != NORMALIZATION.NONE)) &&
                     ((!isYAxis && NormalizationSettings.NormalizeXByRefCycleTime) || (isYAxis && NormalizationSettings.NormalizeYByRefCycleTime)))
            {
                normalizeCycleTime = "and Norm by Cycle " + NormalizationSettings.NormalizationCycle + " Time (h)";
            }
            else if (((!isYAxis && NormalizationSettings.NormalizeXAxis == NORMALIZATION.NONE) || (isYAxis && NormalizationSettings.NormalizeYAxis == NORMALIZATION.NONE)) &&
                     ((!isYAxis && NormalizationSettings.NormalizeXBySameCycleTime) || (isYAxis && NormalizationSettings.NormalizeYBySameCycleTime)))
            {
                normalizeCycleTime = "Norm by Same Cycle Time (h)";
            }
            else if (((!isYAxis && NormalizationSettings.NormalizeXAxis != NORMALIZATION.NONE) || (isYAxis && NormalizationSettings.NormalizeYAxis != NORMALIZATION.NONE)) &&
                     ((!isYAxis && NormalizationSettings.NormalizeXBySameCycleTime) || (isYAxis && NormalizationSettings.NormalizeYBySameCycleTime)))
            {
                normalizeCycleTime = "and Norm by Same Cycle Time (h)";
            }

            // The zeroing phrase is joined with "and " when nothing sits between it and the
            // normalization phrase, and with " and " when the cycle-time text comes first. With no
            // normalization and a header requested, it gets a trailing ", " instead.
            string zeroCycle = GetZeroString(isYAxis);

            if (!string.IsNullOrEmpty(zeroCycle))
            {
                if ((isYAxis && NormalizationSettings.NormalizeYAxis != NORMALIZATION.NONE) ||
                    (!isYAxis && NormalizationSettings.NormalizeXAxis != NORMALIZATION.NONE) ||
                    (isYAxis && (NormalizationSettings.NormalizeYByRefCycleTime || NormalizationSettings.NormalizeYBySameCycleTime)) ||
                    (!isYAxis && (NormalizationSettings.NormalizeXByRefCycleTime || NormalizationSettings.NormalizeXBySameCycleTime)))
                {
                    if (string.IsNullOrEmpty(normalizeCycleTime))
                    {
                        zeroCycle = "and " + zeroCycle;
                    }
                    else
                    {
                        zeroCycle = " and " + zeroCycle;
                    }
                }
                else if (includeAxisNameAndUnits)
                {
                    zeroCycle = zeroCycle + ", ";
                }
            }

            // At most one line break is added inside the brackets: before the cycle-time phrase if
            // it contains "and", otherwise before the zeroing phrase. For example, REF_CYCLE plus
            // ref-cycle time plus REF_CYCLE zeroing breaks only before "and Norm by Cycle 1 Time
            // (h)".
            if (!string.IsNullOrEmpty(normalizeCycleTime) && normalizeCycleTime.Contains("and"))
            {
                normalizeCycleTime = "\r\n" + normalizeCycleTime;
            }
            else if (!string.IsNullOrEmpty(zeroCycle) && zeroCycle.Contains("and"))
            {
                zeroCycle = "\r\n" + zeroCycle;
            }

            string colName = string.Empty;
            switch (isYAxis ? NormalizationSettings.NormalizeYAxis : NormalizationSettings.NormalizeXAxis)
            {
                // With no main normalization, the result is just the header, or the header plus
                // the time and zero phrases in brackets. For example, ref-cycle time with cycle 2
                // alone gives "(Norm by Cycle 2 Time (h))".
                case Enums.NORMALIZATION.NONE:
                    {
                        if (string.IsNullOrEmpty(zeroCycle) && string.IsNullOrEmpty(normalizeCycleTime))
                        {
                            return returnString;
                        }

                        return returnString + "(" + normalizeCycleTime + zeroCycle + ")";
                    }

                // Names the reference quantity, and its first unit when it has one. For example:
                // "(Norm by Cycle 1 Charge Capacity (<unit>))".
                case Enums.NORMALIZATION.REF_CYCLE:
                    if (isYAxis)
                    {
                        var unit = GetSelectionList(NormalizationSettings.YAxisNormalizationDataType);
                        if (unit.ItemList.Count > 0)
                        {
                            colName = " (" + unit.ItemList[0].SelectedValue + ")";
                        }

                        return returnString + "(Norm by Cycle " + NormalizationSettings.NormalizationCycle.ToString() + " " + NormalizationSettings.YAxisNormalizationDataType + colName + normalizeCycleTime + zeroCycle + ")";
                    }
                    else
                    {
                        var unit = GetSelectionList(NormalizationSettings.XAxisNormalizationDataType);
                        if (unit.ItemList.Count > 0)
                        {
                            colName = " (" + unit.ItemList[0].SelectedValue + ")";
                        }

                        return returnString + "(Norm by Cycle " + NormalizationSettings.NormalizationCycle.ToString() + " " + NormalizationSettings.XAxisNormalizationDataType + colName + normalizeCycleTime + zeroCycle + ")";
                    }

                // Same shape as the reference-cycle text, but without a cycle number, because each
                // cycle is divided by its own reference value.
                case Enums.NORMALIZATION.SAME_CYCLE:
                    if (isYAxis)
                    {
                        var unit = GetSelectionList(NormalizationSettings.YAxisNormalizationDataType);
                        if (unit.ItemList.Count > 0)
                        {
                            colName = " (" + unit.ItemList[0].SelectedValue + ")";
                        }

                        return returnString + "(Norm by Same Cycle " + NormalizationSettings.YAxisNormalizationDataType + colName + normalizeCycleTime + zeroCycle + ")";
                    }
                    else
                    {
                        var unit = GetSelectionList(NormalizationSettings.XAxisNormalizationDataType);
                        if (unit.ItemList.Count > 0)
                        {
                            colName = " (" + unit.ItemList[0].SelectedValue + ")";
                        }

                        return returnString + "(Norm by Same Cycle " + NormalizationSettings.XAxisNormalizationDataType + colName + normalizeCycleTime + zeroCycle + ")";
                    }

                // Any non-empty cycle-time phrase is rewritten to a fixed wording that names
                // NormalizationCycle, whichever of the two time options was chosen.
                case Enums.NORMALIZATION.CONSTANT:
                    string constant = isYAxis ? NormalizationSettings.NormalizationConstantY.ToString() : NormalizationSettings.NormalizationConstantX.ToString();
                    if (!string.IsNullOrEmpty(normalizeCycleTime))
                    {
                        normalizeCycleTime = " and Norm by Cycle Time (Cycle: " + normalizationSettings.NormalizationCycle + ")";
                    }
                    return returnString + "(Scale by " + constant + normalizeCycleTime + zeroCycle + ")";

                default:
                    return returnString;
            }
        }

        /// <summary>
        /// Axis value of the pointer. It is refreshed on every mouse move by UpdateCursorResult and
        /// read by CreateAnnotation.
        /// </summary>
        public double XPos
        {
            get => xPos;

            set
            {
                xPos = value;
                OnPropertyChanged(nameof(XPos));
            }
        }

        public double YPos
        {
            get => yPos;

            set
            {
                yPos = value;
                OnPropertyChanged(nameof(YPos));
            }
        }

        /// <summary>
        /// The annotation Delete menu. It is created once in the constructor and can only be
        /// replaced from inside this class.
        /// </summary>
        public ContextMenu _contextMenu { get; private set; }

        /// <summary>
        /// Copies the axis choices, the step-type flags and a copy of the normalization settings
        /// into newPVM, then returns it. The selections are set first and the settings copied last,
        /// because changing SelectedXValue or SelectedYValue on newPVM clears its normalization
        /// options. Units are not copied: the XAxis and YAxis setters choose default units on the
        /// target.
        /// </summary>
        public PlotViewModel Copy(PlotViewModel newPVM, UHPCFile _UHPCFile)
        {
            newPVM.UHPCFile = _UHPCFile;
            newPVM.SelectedXValue = SelectedXValue;
            newPVM.SelectedYValue = SelectedYValue;
            newPVM.Summary = Summary;
            newPVM.XAxis = XAxis;
            newPVM.YAxis = YAxis;
            newPVM.pVMModel.ShowRest = pVMModel.ShowRest;
            newPVM.pVMModel.ShowCharge = pVMModel.ShowCharge;
            newPVM.pVMModel.ShowDisCharge = pVMModel.ShowDisCharge;
            newPVM.NormalizationSettings = NormalizationSettings.Copy();
            return newPVM;
        }

        /// <summary>
        /// Maps an axis name to its unit list by exact, case-sensitive string match. Unitless
        /// quantities, and any name not listed, get the list built from null. Callers treat
        /// ItemList[0] as the default unit and an empty list as "no unit".
        /// </summary>
        public XYSelectionList GetSelectionList(string AxisSelected)
        {
            XYSelectionList unitSelectionList = new XYSelectionList(null);
            switch (AxisSelected)
            {
                case "Run Time":
                case "Step Time":
                case "Cycle Time":
                case "Absolute Time":
                    unitSelectionList = new XYSelectionList(TimeUnits.hours);
                    break;
                case "Current":
                    unitSelectionList = new XYSelectionList(CurrentUnits.A);
                    break;
                case "dVdQ":
                    unitSelectionList = new XYSelectionList(DVDQUnits.vAh);
                    break;
                case "dQdV":
                    unitSelectionList = new XYSelectionList(DQDVUnits.ahV);
                    break;
                case "Energy":
                case "Cumulative Energy":
                case "Cross Energy":
                case "Charge Energy":
                case "Charge Energy Throughput":
                case "Discharge Energy":
                case "Discharge Energy Throughput":
                    unitSelectionList = new XYSelectionList(EnergyUnits.Wh);
                    break;
                case "Temperature":
                case "Circuit Temperature":
                case "Chamber Temperature":
                    unitSelectionList = new XYSelectionList(TempUnits.DegC);
                    break;
                case "Cumulative Capacity":
                case "Charge Endpoint Capacity":
                case "Discharge Endpoint Capacity":
                case "Cross Capacity":
                case "Zeroed-Capacity":
                case "Charge Capacity":
                case "Charge Slippage":
                case "Discharge Capacity":
                case "Discharge Slippage":
                case "Charge Capacity Throughput":
                case "Discharge Capacity Throughput":
                case "Intra Cycle Capacity Fade":
                case "Charge Capacity Fade":
                case "Discharge Capacity Fade":
                    unitSelectionList = new XYSelectionList(Enums.CapacityUnits.Ah);
                    break;
                case "Voltage":
                case "Average Discharge Voltage":
                case "Average Charge Voltage":
                case "ΔV":
                    unitSelectionList = new XYSelectionList(Enums.VoltageUnits.V);
                    break;
                case "Energy Efficiency":
                case "Cycle Number":
                case "Step Number":
                case "Coulombic Efficiency":
                case "Coulombic Inefficiency":
                case "Discharge Capacity Retention":
                    unitSelectionList = new XYSelectionList(null);
                    break;
            }

            return unitSelectionList;
        }

        /// <summary>
        /// Forwards the chart's own diagnostic messages to the error log.
        /// </summary>
        private void PlotModel_ChartMessage(ChartMessageInfo info)
        {
            LogService.WriteToErrorLog(GetType().ToString(), "PlotModel_ChartMessage", info.Description, info.Details);
        }

        /// <summary>
        /// One-time chart setup: the hardware renderer with heavy anti-aliasing, a transparent
        /// background, a hidden but double-click-editable title, and number axes with their titles
        /// hidden until UpdateNormalizingDisplayString shows them. The closing UpdatePlot applies
        /// the user's chart settings on top.
        /// </summary>
        private void LightningChartStyle()
        {
            PlotModel.ChartRenderOptions.ViewXY.LineSeriesEnhancedAntiAliasing = EnhancedAntiAliasing.On;
            PlotModel.ChartRenderOptions.DeviceType = RendererDeviceType.HardwareOnlyD11;

            //high level of anti aliasing produce good looking text but it can be very costful for cpu
            PlotModel.ChartRenderOptions.AntiAliasLevel = 8;

            PlotModel.ColorTheme = ColorTheme.LightGray;
            PlotModel.ChartBackground.Color = Color.FromArgb(0, 0, 0, 0);
            PlotModel.ChartBackground.GradientFill = GradientFill.Solid;
            PlotModel.ChartBackground.GradientColor = Color.FromArgb(0, 0, 0, 0);

            PlotModel.Title.Text = "Chart";
            PlotModel.Title.Visible = false;
            PlotModel.Title.MouseDoubleClick += Title_MouseDoubleClick;
            PlotModel.MouseDoubleClick += PlotModel_MouseDoubleClick;

            AxisX axisX = PlotModel.ViewXY.XAxes[0];
            AxisY axisY = PlotModel.ViewXY.YAxes[0];
            axisX.ScrollMode = XAxisScrollMode.None;
            axisX.Title.Visible = false;
            axisX.AutoDivSpacing = true;
            axisX.ValueType = AxisValueType.Number;

            axisY.Title.Visible = false;
            axisY.AutoDivSpacing = true;
            axisY.ValueType = AxisValueType.Number;


            UpdatePlot();
        }


        /// <summary>
        /// In box-and-whisker mode the boxes sit at group positions 1, 2, 3 … rather than at data
        /// values (see AddBoxAndWhiskers), so numeric x labels would mislead and are hidden. Every
        /// other mode shows them again.
        /// </summary>
        private void UpdateXAxisLabelsVisibility()
        {
            bool shouldHideXLabels = pVMModel != null && pVMModel.ShowGroupStatistics && 
                                    pVMModel.GroupStatisticsConfig != null && 
                                    pVMModel.GroupStatisticsConfig.AnalysisType == GroupStatisticsAnalysisType.BOX_AND_WHISKER;

            AxisX axisX = PlotModel.ViewXY.XAxes[0];
            axisX.LabelsVisible = !shouldHideXLabels;

        }

        /// <summary>
        /// A double-click anywhere on the chart starts adding an annotation at the current cursor
        /// position.
        /// </summary>
        private void PlotModel_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            CreateAnnotation();
        }

        /// <summary>
        /// Shows a modal text prompt. Only on OK does it add an arrow annotation whose target is
        /// XPos and YPos, which were last updated by the mouse move before the double-click.
        /// </summary>
        private void CreateAnnotation()
        {
            InputText idsName = new InputText();

            ModernDialog dialog = new ModernDialog
            {
                Content = idsName
            };
            dialog.Buttons = new Button[] { dialog.OkButton, dialog.CancelButton };

            dialog.ShowDialog();

            if (dialog.DialogResult == true)
            {
                var relativeAnnotation = new AnnotationXY(PlotModel.ViewXY, PlotModel.ViewXY.XAxes[0], PlotModel.ViewXY.YAxes[0]);
                relativeAnnotation.Style = AnnotationStyle.RectangleArrow;
                relativeAnnotation.Text = idsName.Text;
                relativeAnnotation.LocationCoordinateSystem = CoordinateSystem.AbsoluteValues;

                relativeAnnotation.TargetAxisValues.X = XPos;
                relativeAnnotation.TargetAxisValues.Y = YPos;

                // Hooks the mouse-down handler so that a right-click on this annotation can later
                // delete it.
                relativeAnnotation.MouseDown += AnnotRelative_MouseDown;
                PlotModel.ViewXY.Annotations.Add(relativeAnnotation);
            }

        }
        /// <summary>
        /// Remembers the clicked annotation for Item_Click. Only a right button press opens the
        /// Delete menu.
        /// </summary>
        private void AnnotRelative_MouseDown(object sender, System.Windows.Input.MouseEventArgs e)
        {
            var MouseArgs = e as MouseButtonEventArgs;
            if (sender is AnnotationXY)
            {
                _clickedAnnotation = (AnnotationXY)sender;

            }
            if (MouseArgs.ChangedButton == MouseButton.Right)
            {
                ShowContextMenu();
            }
        }
        /// <summary>
        /// Anchors the menu at the pointer position measured relative to the main window.
        /// </summary>
        public void ShowContextMenu()
        {
            _contextMenu.PlacementRectangle = new Rect(Mouse.GetPosition(MainWindow.INSTANCE), new System.Windows.Size());
            _contextMenu.IsOpen = true;
        }

        /// <summary>
        /// Takes the chart title from a modal text prompt. Marking the event handled stops further
        /// handling of this double-click.
        /// </summary>
        private void Title_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            InputText idsName = new InputText();
            ModernDialog dialog = new ModernDialog
            {
                Content = idsName
            };
            dialog.ShowDialog();
            PlotModel.Title.Text = idsName.Text;

            e.Handled = true;
        }
        /// <summary>
        /// Re-applies the global chart settings to the existing chart and its series. All changes
        /// sit inside BeginUpdate, and EndUpdate is in finally, so the chart is released even if a
        /// setting throws; the error is only logged.
        /// </summary>
        public void UpdatePlot()
        {
            try
            {
                PlotModel.BeginUpdate();
                //Background color and gradient:
                if (ChartSettings.LoadedSettings.BackgroundColourGradient)
                {
                    PlotModel.ViewXY.GraphBackground.GradientFill = GradientFill.Linear;
                }
                else
                {
                    PlotModel.ViewXY.GraphBackground.GradientFill = GradientFill.Solid;
                }

                AxisX axisX = PlotModel.ViewXY.XAxes[0];
                AxisY axisY = PlotModel.ViewXY.YAxes[0];

                //Grid lines
                if (ChartSettings.LoadedSettings.ShowGridLines)
                {
                    axisX.MajorGrid.Visible = true;
                    axisY.MajorGrid.Visible = true;
                }
                else
                {
                    axisX.MajorGrid.Visible = false;
                    axisY.MajorGrid.Visible = false;
                }

                //Show Title
                PlotModel.Title.Visible = ChartSettings.LoadedSettings.ShowTitle;

                //Show Legend
                if (ChartSettings.LoadedSettings.ShowLegend)
                {
                    // The legend box is cleared and rebuilt on every call, so repeated refreshes
                    // never pile up duplicate legends.
                    PlotModel.ViewXY.LegendBoxes.Clear();
                    LegendBoxXY legendBox1 = new LegendBoxXY();
                    legendBox1.ShowCheckboxes = false;
                    legendBox1.AlignmentInVerticalMargin = ElvaRo.WPF.Charting.AlignmentInVerticalMargin.Center;
                    legendBox1.Layout = ElvaRo.WPF.Charting.LegendBoxLayout.HorizontalRowSpan;
                    legendBox1.AutoSize = false;
                    legendBox1.Width = 100;
                    legendBox1.Height = 150;
                    PlotModel.ViewXY.LegendBoxes.Add(legendBox1);
                }
                else
                {
                    PlotModel.ViewXY.LegendBoxes.Clear();
                }

                //data line size
                foreach (FreeformPointLineSeries series in PlotModel.ViewXY.FreeformPointLineSeries)
                {
                    if (ChartSettings.LoadedSettings.ChartLineSize != series.LineStyle.Width)
                    {
                        series.LineStyle.Width = ChartSettings.LoadedSettings.ChartLineSize;
                    }
                    series.LineStyle.Pattern = ChartSettings.LoadedSettings.LineStyle;

                    foreach (SeriesEventMarker marker in series.SeriesEventMarkers)
                    {
                        marker.Symbol.Shape = ChartSettings.LoadedSettings.SymbolShape;
                        marker.Symbol.Width = ChartSettings.LoadedSettings.SymbolSize;
                        marker.Symbol.Height = ChartSettings.LoadedSettings.SymbolSize;
                    }
                }

                //axes font size
                foreach (AxisX axis in PlotModel.ViewXY.XAxes)
                {
                    if (axis.LabelsFont.Size != ChartSettings.LoadedSettings.AxesFontSize)
                    {
                        axis.LabelsFont.Size = ChartSettings.LoadedSettings.AxesFontSize;
                    }
                }
                
                UpdateXAxisLabelsVisibility();

                foreach (AxisY axis in PlotModel.ViewXY.YAxes)
                {
                    if (axis.LabelsFont.Size != ChartSettings.LoadedSettings.AxesFontSize)
                    {
                        axis.LabelsFont.Size = ChartSettings.LoadedSettings.AxesFontSize;
                    }
                }

                // This is the same zoom rule as in the constructor, with the other branch picking
                // zoom-to-fit, so changing the setting takes effect on the next refresh.
                if (!ChartSettings.LoadedSettings.IsLeftDragZoomOut)
                {
                    PlotModel.ViewXY.ZoomPanOptions.RightToLeftZoomAction = RightToLeftZoomActionXY.ZoomOut;
                }
                else
                {
                    PlotModel.ViewXY.ZoomPanOptions.RightToLeftZoomAction = RightToLeftZoomActionXY.ZoomToFit;
                }
            }
            catch (Exception ex)
            {

                LogService.WriteToErrorLog(GetType().ToString(), "UpdatePlot", ex.Message, ex.StackTrace);
            }
            finally { PlotModel.EndUpdate(); }
        }
        /// <summary>
        /// The position is taken relative to the image element that raised the event, which is the
        /// coordinate space UpdateCursorResult converts from.
        /// </summary>
        void PlotModel_MouseMove(object sender, MouseEventArgs e)
        {
            Image imageHit = e.Source as Image;
            mousePos = Mouse.GetPosition(imageHit);
            UpdateCursorResult();
        }

        /// <summary>
        /// Fills a missing Y selection from the summary or non-summary default, depending on
        /// Summary, and then takes the axis title from UHPCFile. The value is cast to yDetails in
        /// both modes, and Summary is passed along so that yAxisTitle can read it either way.
        /// </summary>
        public void UpdateYAxis()
        {
            if (SelectedYValue == null && Summary)
            {
                SelectedYValue = GlobalVariables.getCycleSummaryEnumValueFromString(YAxisSummaryDefault);
            }
            else if (SelectedYValue == null && !Summary)
            {
                SelectedYValue = GlobalVariables.getyDetailsValue(YAxisNonSummaryDefault);
            }
            YAxis = UHPCFile.yAxisTitle(Summary, (Enums.yDetails)SelectedYValue);
        }

        /// <summary>
        /// Does the same as UpdateYAxis for the X axis, using the X defaults and getXAxisTitle.
        /// </summary>
        public void UpdateXAxis()
        {
            if (SelectedXValue == null && Summary)
            {
                SelectedXValue = GlobalVariables.getCycleSummaryEnumValueFromString(XAxisSummaryDefault);
            }
            else if (SelectedXValue == null && !Summary)
            {
                SelectedXValue = GlobalVariables.getxDetailsValue(XAxisNonSummaryDefault);
            }
            XAxis = UHPCFile.getXAxisTitle(Summary, (Enums.xDetails)SelectedXValue);
        }

        /// <summary>
        /// Entry point for a redraw. Without both selections nothing is drawn. Summary data with
        /// group statistics goes to the group path. Otherwise the enum's integer value becomes the
        /// column selector, and the files are either the given list or a snapshot of every loaded
        /// file.
        /// </summary>
        public void ResetSeriesData(List<UHPCFile> SelectedFiles = null)
        {
            if (SelectedYValue == null || SelectedXValue == null)
            {
                return;
            }
            if (Summary && pVMModel.ShowGroupStatistics)
            {
                ResetGroupSeriesSummaryData(SelectedFiles);
                return;
            }
            int xAxisColIndex;
            int yAxisColIndex;
            if (Summary)
            {
                xAxisColIndex = (int)((Enums.CycleSummaryAxisType)SelectedXValue);
                yAxisColIndex = (int)((Enums.CycleSummaryAxisType)SelectedYValue);
            }
            else
            {
                xAxisColIndex = (int)((Enums.xDetails)SelectedXValue);
                yAxisColIndex = (int)((Enums.yDetails)SelectedYValue);
            }
            if (SelectedFiles != null)
            {
                AddBatchSeriesData(Summary, xAxisColIndex, yAxisColIndex, SelectedFiles);
            }
            else
            {
                AddBatchSeriesData(Summary, xAxisColIndex, yAxisColIndex, MainWindow.UHPCFileList.ToList());
            }
        }

        /// <summary>
        /// Group statistics line cycles up by cycle number, so X is forced to the cycle-number
        /// column whatever X is selected. Point data is rejected here.
        /// </summary>
        public void ResetGroupSeriesSummaryData(List<UHPCFile> SelectedFiles = null)
        {
            if (SelectedYValue == null || SelectedXValue == null || !Summary)
            {
                return;
            }

                       
            int xAxisColIndex = (int)GlobalVariables.getCycleSummaryEnumValueFromString("Cycle Number");
            int yAxisColIndex = (int)((Enums.CycleSummaryAxisType)SelectedYValue);


            AddGroupStatisticsSeriesData(Summary, xAxisColIndex, yAxisColIndex);
        }

        /// <summary>
        /// Snapshot of the current axis ranges with all four checks set, so passing it back to
        /// SetAxesFromAxesMinMax restores every bound.
        /// </summary>
        public AxesMinMax GetAxesMinMax()
        {
            AxesMinMax returnObject = new AxesMinMax
            {
                XAxisMin = PlotModel.ViewXY.XAxes[0].Minimum,
                XAxisMax = PlotModel.ViewXY.XAxes[0].Maximum,
                YAxisMin = PlotModel.ViewXY.YAxes[0].Minimum,
                YAxisMax = PlotModel.ViewXY.YAxes[0].Maximum,
                MinXChecked = true,
                MaxXChecked = true,
                MinYChecked = true,
                MaxYChecked = true
            };
            return returnObject;
        }

        /// <summary>
        /// Stores the requested limits on the model and applies them to the axes. An unchecked
        /// bound keeps the axis's current value. A pair with minimum above maximum is logged and
        /// that axis is left unchanged.
        /// </summary>
        public void SetAxesFromAxesMinMax(AxesMinMax axesMinMax)
        {
            if (axesMinMax == null)
            {
                return;
            }
            pVMModel.axesMinMax = axesMinMax;
            AxisX axisX = PlotModel.ViewXY.XAxes[0];
            AxisY axisY = PlotModel.ViewXY.YAxes[0];

            // Update X-axis labels visibility (hide for box and whisker plots)
            UpdateXAxisLabelsVisibility();

            double xminTmp = (pVMModel.axesMinMax.MinYChecked) ? pVMModel.axesMinMax.YAxisMin : axisY.Minimum;
            double xmaxTmp = (pVMModel.axesMinMax.MaxYChecked) ? pVMModel.axesMinMax.YAxisMax : axisY.Maximum;
            if (xminTmp > xmaxTmp)
            {
                LogService.WriteToErrorLog(GetType().ToString(), "SetAxesFromAxesMinMax", "Cannot Set Y Axis values", "Y Axis minimum more than maximum");
            }
            else
            {

                // The order of the writes keeps minimum ≤ maximum at every step. For a current
                // range of 0..10, a target of 20..30 sets the maximum first (30, then min 20). A
                // target of -5..-1 has its maximum below the current minimum, so the minimum goes
                // first (-5, then max -1).
                if (xmaxTmp < axisY.Minimum)
                {
                    axisY.Minimum = xminTmp;
                    axisY.Maximum = xmaxTmp;
                }
                else
                {
                    axisY.Maximum = xmaxTmp;
                    axisY.Minimum = xminTmp;
                }
            }

            double yminTmp = (pVMModel.axesMinMax.MinXChecked) ? pVMModel.axesMinMax.XAxisMin : axisX.Minimum;
            double ymaxTmp = (pVMModel.axesMinMax.MaxXChecked) ? pVMModel.axesMinMax.XAxisMax : axisX.Maximum;
            if (yminTmp > ymaxTmp)
            {
                LogService.WriteToErrorLog(GetType().ToString(), "SetAxesFromAxesMinMax", "Cannot Set X Axis values", "X Axis minimum more than maximum");
            }
            else
            {
                if (ymaxTmp < axisX.Minimum)
                {
                    axisX.Minimum = yminTmp;
                    axisX.Maximum = ymaxTmp;
                }
                else
                {
                    axisX.Maximum = ymaxTmp;
                    axisX.Minimum = yminTmp;
                }
            }
        }

        /// <summary>
        /// ZoomToFit is deferred to ContextIdle priority so that it runs after pending dispatcher
        /// work, such as series just added, has been processed.
        /// </summary>
        public void ResetZoom()
        {
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle, new Action(() => { PlotModel.ViewXY.ZoomToFit(); }));
        }

        /// <summary>
        /// Draws one set of per-cycle series for each checked file. Each file's old series are
        /// removed by file name first, so redraws replace rather than stack. Files in collapsed
        /// groups are removed but not redrawn. A failure in one file is logged and the loop moves
        /// on to the next.
        /// </summary>
        public void AddBatchSeriesData(bool ForSummary, int xAxisColIndex, int yAxisColIndex, List<UHPCFile> UHPCFileList)
        {
            if (ForSummary && pVMModel != null && pVMModel.ShowGroupStatistics)
            {
                AddGroupStatisticsSeriesData(ForSummary, xAxisColIndex, yAxisColIndex);
                return;
            }

            PlotModel.BeginUpdate();
            
            foreach (UHPCFile UHPCFile in UHPCFileList)
            {
                try
                {
                    if (UHPCFile.IsChecked())
                    {
                        RemoveSeries(UHPCFile.getFileName());

                        // Skip collapsed files
                        if (pVMModel.CollapsedGroups.ContainsKey(UHPCFile.FileModel.GroupID) &&
                            pVMModel.CollapsedGroups[UHPCFile.FileModel.GroupID])
                        {
                            continue;
                        }

                        PopulateSeriesData(ForSummary, xAxisColIndex, yAxisColIndex, UHPCFile);
                    }
                }
                catch (Exception ex)
                {
                    LogService.WriteToErrorLog(GetType().ToString(), "AddBatchSeriesData",
                        "Error Occurred adding series data for file:'" + UHPCFile.getFileName() + "' Error: " + ex.Message, ex.StackTrace);
                }
            }

            PlotModel.EndUpdate();
        }

        //may already been inside Plotmodel.beginUpdate when adding multiple graphs
        private void PopulateSeriesData(bool ForSummary, int xAxisColIndex, int yAxisColIndex, UHPCFile UHPCFile)
        {
            // cycleNumbers maps a cycle number to its summary row by IndexOf. For example, with
            // [1,2,3,5], cycle 5 gives row 3 and cycle 4 gives -1, so that cycle is skipped.
            List<int> cycleStringParsedArray = GetParsedCycleString(UHPCFile);
            List<double> cycleNumbers = GetxData(true, 17, UHPCFile); //cycle number column data
            getXData = GetxData(ForSummary, xAxisColIndex, UHPCFile); //x-axis data
            getYData = GetyData(ForSummary, yAxisColIndex, UHPCFile); //y-axis data
            AxisX axisX = PlotModel.ViewXY.XAxes[0];
            AxisY axisY = PlotModel.ViewXY.YAxes[0];
            Color c = UHPCFile.getColor();
            try
            {

                // Summary data gives one point per cycle, and each cycle becomes its own series.
                // The previous cycle's point is put first to draw a joining segment when
                // ConnectMissingCyclesInCycleData is on or the cycles are consecutive. For
                // example, cycles 1, 2, 4 without the setting give [p1], [p1,p2], [p4].
                if (ForSummary)
                {
                    // The value -999999 marks "no previous point yet". It lies inside the
                    // ±1,000,000 check below, so the first cycle always passes.
                    Point lastCycleXYPoint = new Point(-999999, -999999);
                    int lastCycleNumIndex = -1;
                    foreach (int cycleNumIndex in cycleStringParsedArray)  // e.g. [0,2]
                    {
                        int index = cycleNumbers.IndexOf(cycleNumIndex);
                        if (index != -1)   //cycle numbers start with 1
                        {
                            Color color = ((System.Windows.Media.Color)c);
                            List<double> xData = new List<double>();
                            List<double> yData = new List<double>();
                            xData = GetCycleData(index, getXData, ForSummary, UHPCFile, pVMModel.XAxisUnit, false, false);
                            yData = GetCycleData(index, getYData, ForSummary, UHPCFile, pVMModel.YAxisUnit, true, false);

                            // With gradients on, the colour shifts with the cycle number against
                            // the number of selected cycles, rather than using the file's single
                            // colour.
                            if (MainWindow.INSTANCE.GradientChecked)
                            {
                                color = ColourUtils.FetchGradientColour(c, cycleNumIndex, cycleStringParsedArray.Count());
                            }

                            if (lastCycleXYPoint.X < 1000000 && lastCycleXYPoint.X > -1000000 && lastCycleXYPoint.Y < 1000000 && lastCycleXYPoint.Y > -1000000)  //skip outside a plus-minus million range of the axis range
                            {
                                SeriesPoint[] yxSeriesData;
                                if (lastCycleXYPoint.X != -999999 && lastCycleXYPoint.Y != -999999)
                                {
                                    if (ChartSettings.LoadedSettings.ConnectMissingCyclesInCycleData || lastCycleNumIndex == (cycleNumIndex - 1))
                                    {
                                        yxSeriesData = new SeriesPoint[xData.Count + 1];
                                        yxSeriesData[0].X = lastCycleXYPoint.X;
                                        yxSeriesData[0].Y = lastCycleXYPoint.Y;
                                        for (int d = 1; d < xData.Count + 1; d++)
                                        {
                                            yxSeriesData[d].X = xData[d - 1];
                                            yxSeriesData[d].Y = yData[d - 1];
                                        }
                                    }
                                    else
                                    {
                                        yxSeriesData = new SeriesPoint[xData.Count];
                                        for (int dIndex = 0; dIndex < xData.Count; dIndex++)
                                        {
                                            yxSeriesData[dIndex].X = xData[dIndex];
                                            yxSeriesData[dIndex].Y = yData[dIndex];
                                        }
                                    }

                                }
                                else
                                {
                                    yxSeriesData = new SeriesPoint[xData.Count];
                                    for (int d = 0; d < xData.Count; d++)
                                    {
                                        yxSeriesData[d].X = xData[d];
                                        yxSeriesData[d].Y = yData[d];
                                    }
                                }

                                AddFreeformPointLineSeries(yxSeriesData, axisX, axisY, color, UHPCFile.getFileName(), cycleNumIndex);

                                if (xData.Count > 0 && yData.Count > 0)
                                {
                                    // The current cycle's point becomes the joining start for the
                                    // next cycle. An empty result leaves the previous point and
                                    // cycle in place.
                                    lastCycleXYPoint = new Point(xData[0], yData[0]);
                                    lastCycleNumIndex = cycleNumIndex;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Starting at -10 means the first cycle can never look consecutive to a
                    // previous one, so GetCycleData does not try to stitch it to anything.
                    int lastCycleNumIndex = -10;
                    foreach (int cycleNumIndex in cycleStringParsedArray)
                    {
                        int index = cycleNumbers.IndexOf(cycleNumIndex);

                        if (index != -1)
                        {
                            Color color = c;
                            if (MainWindow.INSTANCE.GradientChecked)
                            {
                                color = ColourUtils.FetchGradientColour(c, cycleNumIndex, cycleStringParsedArray.Count());
                            }
                            List<double> xData = GetCycleData(index, getXData, ForSummary, UHPCFile, pVMModel.XAxisUnit, false, (xAxisColIndex == (int)Enums.xDetails.Voltage || xAxisColIndex == (int)Enums.xDetails.Energy), lastCycleNumIndex, true);
                            List<double> yData = GetCycleData(index, getYData, ForSummary, UHPCFile, pVMModel.YAxisUnit, true, (yAxisColIndex == (int)Enums.yDetails.Voltage || yAxisColIndex == (int)Enums.yDetails.Energy), lastCycleNumIndex, true);
                            // The row index is stored, not the cycle number. GetCycleData compares
                            // it against its own row index minus one to decide on step stitching.
                            lastCycleNumIndex = index;
                            ConvertDataToGraphSeries(xData, yData, axisX, axisY, color, UHPCFile.getFileName(), cycleNumIndex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogService.WriteToErrorLog(GetType().ToString(), "PopulateSeriesData", ex.Message, ex.StackTrace);
            }
        }


        /// <summary>
        /// Replaces all file series and earlier group series with one set per group of checked
        /// files, in ascending GroupID order. groupIndex counts only drawn groups and becomes the
        /// box position. For example, groups 1 and 3 with group 1 collapsed draw group 3 at
        /// position 1.
        /// </summary>
        public void AddGroupStatisticsSeriesData(bool ForSummary, int xAxisColIndex, int yAxisColIndex)
        {
            if (!ForSummary)
            {
                LogService.WriteToErrorLog(GetType().ToString(), "AddGroupStatisticsSeriesData", "Cant add group statistics for cell data", "error");
                return;
            }


            PlotModel.BeginUpdate();
            List<UHPCFile> files = MainWindow.UHPCFileList.ToList();

            foreach (UHPCFile UHPCFile in files)
            {
                try
                {
                    if (UHPCFile.IsChecked())
                    {
                        RemoveSeries(UHPCFile.getFileName());
                    }
                }
                catch (Exception ex)
                {
                    LogService.WriteToErrorLog(GetType().ToString(), "AddBatchSeriesData",
                        "Error Occurred adding series data for file:'" + UHPCFile.getFileName() + "' Error: " + ex.Message, ex.StackTrace);
                }
            }

            // The set is copied before iterating and then cleared, so that only names drawn in
            // this pass are tracked afterwards.
            foreach (var name in loadedGroupNames.ToList())
            {
                RemoveSeries(name);
            }

            loadedGroupNames.Clear();

            var availableGroups = files
                .Where(f => f.IsChecked())
                .Select(f => f.FileModel.GroupID)
                .Distinct()
                .OrderBy(id => id);

            int groupIndex = 1;
            foreach (int groupID in availableGroups)
            {
                // Skip collapsed groups
                if (pVMModel.CollapsedGroups.ContainsKey(groupID) && pVMModel.CollapsedGroups[groupID])
                {
                    continue;
                }

                // Uses the user's name for the group when MainWindow has one, otherwise "Group
                // <id>". That name becomes the series title and the removal key.
                string groupName = MainWindow.INSTANCE.groupNames.ContainsKey(groupID)
                    ? MainWindow.INSTANCE.groupNames[groupID]
                    : $"Group {groupID}";

                var groupFiles = files
                    .Where(f => f.FileModel.GroupID == groupID && f.IsChecked())
                    .ToList();

                if (groupFiles.Any())
                {
                    loadedGroupNames.Add(groupName);
                    PopulateGroupSummaryData(xAxisColIndex, yAxisColIndex, groupFiles, groupName, groupID, groupIndex);
                    groupIndex++;
                }
            }

            PlotModel.EndUpdate();
            UpdateXAxisLabelsVisibility();
        }

        /// <summary>
        /// Removes the group series and switches group statistics off. If the model raises
        /// PropertyChanged for that, PVMModel_PropertyChanged then redraws the per-file series and
        /// resets the zoom.
        /// </summary>
        public void ClearGroupDisplay()
        {
            if (pVMModel != null && pVMModel.ShowGroupStatistics)
            {
                foreach (var name in loadedGroupNames.ToList())
                {
                    RemoveSeries(name);
                }
                loadedGroupNames.Clear();
                pVMModel.ShowGroupStatistics = false;
            }
        }

        /// <summary>
        /// Turns the matching summary value of every file in a group into one statistic per cycle.
        /// It collects values per cycle across files, reduces them to a centre value and an
        /// envelope (or quartiles for box plots), and then draws them.
        /// </summary>
        private void PopulateGroupSummaryData(int xAxisColIndex, int yAxisColIndex, List<UHPCFile> UHPCFileList, string groupName, int groupID, int groupIndex = 0)
        {
            bool showPerCycle = false;
            bool isSummaryData = true;

            AxisX axisX = PlotModel.ViewXY.XAxes[0];
            AxisY axisY = PlotModel.ViewXY.YAxes[0];

            try
            {
                if (UHPCFileList.Count == 0) return;

                Color groupColor = MainWindow.INSTANCE.GetGroupColor(groupID);
                // Gray from GetGroupColor is replaced by the first file's colour.
                if (groupColor == Colors.Gray && UHPCFileList.Count > 0)
                {
                    groupColor = UHPCFileList[0].getColor();
                }

                List<int> cyclesToProcess;
                if (showPerCycle)
                {
                    HashSet<int> commonCycles = null;
                    foreach (UHPCFile file in UHPCFileList)
                    {
                        List<int> fileCycles = GetParsedCycleString(file);
                        List<double> fullCycleList = GetxData(true, 17, file);

                        var fileCommonCycles = new HashSet<int>(fileCycles.Where(c => fullCycleList.Contains(c)));

                        if (commonCycles == null)
                            commonCycles = fileCommonCycles;
                        else
                            commonCycles.IntersectWith(fileCommonCycles);
                    }

                    cyclesToProcess = commonCycles?.OrderBy(c => c).ToList() ?? new List<int>();
                }
                else
                {
                    // Takes the union of every file's selected cycles. For example, files with
                    // cycles [1,2,3] and [2,3,4] process [1,2,3,4]. A file lacking a cycle simply
                    // adds nothing for it.
                    HashSet<int> allCycles = new HashSet<int>();
                    foreach (UHPCFile file in UHPCFileList)
                    {
                        List<int> fileCycles = GetParsedCycleString(file);
                        allCycles.UnionWith(fileCycles);
                    }

                    cyclesToProcess = allCycles.OrderBy(c => c).ToList();
                }

                // A box plot shows one cycle only. If the configured cycle is not among the
                // selected ones, nothing is drawn for this group.
                if (pVMModel.GroupStatisticsConfig.AnalysisType == GroupStatisticsAnalysisType.BOX_AND_WHISKER)
                {
                    int targetCycle = pVMModel.GroupStatisticsConfig.CycleNumber;
                    if (cyclesToProcess.Contains(targetCycle))
                    {
                        cyclesToProcess = new List<int> { targetCycle };
                    }
                    else
                    {
                        cyclesToProcess = new List<int>();
                    }
                }

                Dictionary<int, List<List<double>>> allXDataByCycle = new Dictionary<int, List<List<double>>>();
                Dictionary<int, List<List<double>>> allYDataByCycle = new Dictionary<int, List<List<double>>>();

                // For each cycle this builds one single-value list per file that has it. For
                // example, cycle 5 present in three files gives [[a],[b],[c]], which the
                // statistics methods reduce element by element.
                foreach (UHPCFile UHPCFile in UHPCFileList)
                {
                    List<double> cycleNumbers = GetxData(true, 17, UHPCFile);
                    getXData = GetxData(isSummaryData, xAxisColIndex, UHPCFile);
                    getYData = GetyData(isSummaryData, yAxisColIndex, UHPCFile);

                    foreach (int cycleNumIndex in cyclesToProcess)  //e.g. 1,3,6,7,8
                    {
                        int index = cycleNumbers.IndexOf(cycleNumIndex);

                        if (index != -1)
                        {
                            List<double> xData = GetCycleData(index, getXData, isSummaryData, UHPCFile, pVMModel.XAxisUnit, false, false);
                            List<double> yData = GetCycleData(index, getYData, isSummaryData, UHPCFile, pVMModel.YAxisUnit, true, false);

                            if (!allXDataByCycle.ContainsKey(cycleNumIndex))
                            {
                                allXDataByCycle[cycleNumIndex] = new List<List<double>>();
                                allYDataByCycle[cycleNumIndex] = new List<List<double>>();
                            }

                            allXDataByCycle[cycleNumIndex].Add(xData);
                            allYDataByCycle[cycleNumIndex].Add(yData);
                        }
                    }
                }

                Point lastCyclePoint = new Point(-999999, -999999);
                double lastPointHigh = -999999;
                double lastPointLow = -999999;
                int lastCycleNumIndex = -1;

                foreach (int cycleNumIndex in cyclesToProcess)   //e.g. 1,3,6,7,8
                {
                    if (allXDataByCycle.ContainsKey(cycleNumIndex))
                    {
                        if (!showPerCycle || allXDataByCycle[cycleNumIndex].Count >= UHPCFileList.Count)
                        {
                            List<double> avgXData;
                            List<double> avgYData;
                            List<double> higherYData;
                            List<double> lowerYData;

                            // Box plots always use the median and the min/max envelope, whatever
                            // Trace and Envelope are configured. Other modes use the configured
                            // choices.
                            if (pVMModel.GroupStatisticsConfig.AnalysisType == GroupStatisticsAnalysisType.BOX_AND_WHISKER)
                            {
                                avgXData = CalculateCenterTrace(allXDataByCycle[cycleNumIndex], GroupStatisticsTrace.MEDIAN);
                                avgYData = CalculateCenterTrace(allYDataByCycle[cycleNumIndex], GroupStatisticsTrace.MEDIAN);

                                if (avgXData.Count == 0 || avgYData.Count == 0) continue;

                                var envelopeData = CalculateEnvelopeData(allYDataByCycle[cycleNumIndex], avgYData, GroupStatisticsEnvelope.MIN_MAX);
                                higherYData = envelopeData.maximum;
                                lowerYData = envelopeData.minimum;
                            }
                            else
                            {
                                avgXData = CalculateCenterTrace(allXDataByCycle[cycleNumIndex], pVMModel.GroupStatisticsConfig.Trace);
                                avgYData = CalculateCenterTrace(allYDataByCycle[cycleNumIndex], pVMModel.GroupStatisticsConfig.Trace);

                                if (avgXData.Count == 0 || avgYData.Count == 0) continue;

                                var envelopeData = CalculateEnvelopeData(allYDataByCycle[cycleNumIndex], avgYData, pVMModel.GroupStatisticsConfig.Envelope);
                                higherYData = envelopeData.maximum;
                                lowerYData = envelopeData.minimum;
                            }

                            // Quartiles are only computed for box plots. For line mode q1Data and
                            // q3Data stay null and are never read.
                            List<double> q3Data = null;
                            List<double> q1Data = null;
                            if (pVMModel.GroupStatisticsConfig.AnalysisType == GroupStatisticsAnalysisType.BOX_AND_WHISKER)
                            {
                                var quartiles = CalculateQuartiles(allYDataByCycle[cycleNumIndex]);
                                q1Data = quartiles.first;   // Q1 (25th percentile)
                                q3Data = quartiles.third;   // Q3 (75th percentile)
                            }

                            var color = groupColor;
                            if (MainWindow.INSTANCE.GradientChecked)
                            {
                                color = ColourUtils.FetchGradientColour(groupColor, cycleNumIndex, cyclesToProcess.Count());
                            }

                            // The same joining rule as in PopulateSeriesData, applied to both the
                            // centre line and the envelope. The envelope's first point reuses the
                            // previous cycle's high and low values.
                            if (lastCyclePoint.X < 1000000 && lastCyclePoint.X > -1000000 && lastCyclePoint.Y < 1000000 && lastCyclePoint.Y > -1000000)
                            {
                                SeriesPoint[] mainData;
                                HighLowSeriesPoint[] envelopeData;

                                if (lastCyclePoint.X != -999999 && lastCyclePoint.Y != -999999)
                                {
                                    if (ChartSettings.LoadedSettings.ConnectMissingCyclesInCycleData || lastCycleNumIndex == (cycleNumIndex - 1))
                                    {
                                        mainData = new SeriesPoint[avgXData.Count + 1];
                                        envelopeData = new HighLowSeriesPoint[avgXData.Count + 1];
                                        mainData[0].X = lastCyclePoint.X;
                                        mainData[0].Y = lastCyclePoint.Y;
                                        envelopeData[0].X = lastCyclePoint.X;
                                        envelopeData[0].YHigh = lastPointHigh;
                                        envelopeData[0].YLow = lastPointLow;
                                        for (int d = 1; d < avgXData.Count + 1; d++)
                                        {
                                            mainData[d].X = avgXData[d - 1];
                                            mainData[d].Y = avgYData[d - 1];
                                            envelopeData[d].X = avgXData[d - 1];
                                            envelopeData[d].YHigh = higherYData[d - 1];
                                            envelopeData[d].YLow = lowerYData[d - 1];
                                        }
                                    }
                                    else
                                    {
                                        mainData = new SeriesPoint[avgXData.Count];
                                        envelopeData = new HighLowSeriesPoint[avgXData.Count];
                                        for (int dIndex = 0; dIndex < avgXData.Count; dIndex++)
                                        {
                                            mainData[dIndex].X = avgXData[dIndex];
                                            mainData[dIndex].Y = avgYData[dIndex];
                                            envelopeData[dIndex].X = avgXData[dIndex];
                                            envelopeData[dIndex].YHigh = higherYData[dIndex];
                                            envelopeData[dIndex].YLow = lowerYData[dIndex];
                                        }
                                    }
                                }
                                else
                                {
                                    mainData = new SeriesPoint[avgXData.Count];
                                    envelopeData = new HighLowSeriesPoint[avgXData.Count];
                                    for (int d = 0; d < avgXData.Count; d++)
                                    {
                                        mainData[d].X = avgXData[d];
                                        mainData[d].Y = avgYData[d];
                                        envelopeData[d].X = avgXData[d];
                                        envelopeData[d].YHigh = higherYData[d];
                                        envelopeData[d].YLow = lowerYData[d];
                                    }
                                }

                                // Each box is drawn 0.8 wide at the group's position. A line-mode
                                // group instead gets a centre-line series and a translucent band,
                                // both titled with the group name so that RemoveSeries finds them.
                                if (pVMModel.GroupStatisticsConfig.AnalysisType == GroupStatisticsAnalysisType.BOX_AND_WHISKER)
                                {
                                    for (int i = 0; i < avgXData.Count; i++)
                                    {
                                        double width = 0.8;

                                        AddBoxAndWhiskers(lowerYData[i], q1Data[i], avgYData[i], q3Data[i], higherYData[i], groupIndex, width, groupName, color);
                                    }
                                }
                                else
                                {
                                    AddFreeformPointLineSeries(mainData, axisX, axisY, color, groupName, cycleNumIndex);
                                    AddGroupStatisticsLineSeries(envelopeData, axisX, axisY, color, groupName, cycleNumIndex);
                                }

                                if (avgXData.Count > 0 && avgYData.Count > 0)
                                {
                                    lastCyclePoint = new Point(avgXData[0], avgYData[0]);
                                    lastPointHigh = higherYData[0];
                                    lastPointLow = lowerYData[0];
                                    lastCycleNumIndex = cycleNumIndex;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogService.WriteToErrorLog(GetType().ToString(), "PopulateGroupSummaryData", ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// Element-wise mean across lists, running up to the longest list. Each position averages
        /// only the lists long enough to reach it, so [[1,2],[3]] gives [2,2]. A single list is
        /// returned as the same instance.
        /// </summary>
        private List<double> AverageDataLists(List<List<double>> dataLists)
        {
            if (dataLists.Count == 0) return new List<double>();
            if (dataLists.Count == 1) return dataLists[0];

            int minCount = dataLists.Max(list => list.Count);
            List<double> averagedList = new List<double>();

            for (int i = 0; i < minCount; i++)
            {
                double sum = 0;
                int count = 0;

                foreach (var dataList in dataLists)
                {
                    if (i < dataList.Count)
                    {
                        sum += dataList[i];
                        count++;
                    }
                }

                if (count > 0)
                {
                    averagedList.Add(sum / count);
                }
            }

            return averagedList;
        }

        /// <summary>
        /// Element-wise median over the lists that reach each position. An odd count takes the
        /// middle sorted value, for example [1,5,3] gives 3. An even count averages the two middle
        /// values, for example [1,5,3,7] gives (3+5)/2 = 4.
        /// </summary>
        private List<double> MedianDataLists(List<List<double>> dataLists)
        {
            if (dataLists.Count == 0) return new List<double>();
            if (dataLists.Count == 1) return dataLists[0];

            int minCount = dataLists.Max(list => list.Count);
            List<double> medianList = new List<double>();

            for (int i = 0; i < minCount; i++)
            {
                List<double> valuesAtIndex = new List<double>();

                foreach (var dataList in dataLists)
                {
                    if (i < dataList.Count)
                    {
                        valuesAtIndex.Add(dataList[i]);
                    }
                }

                if (valuesAtIndex.Count > 0)
                {
                    valuesAtIndex.Sort();
                    if (valuesAtIndex.Count % 2 == 0)
                    {
                        medianList.Add((valuesAtIndex[valuesAtIndex.Count / 2 - 1] + valuesAtIndex[valuesAtIndex.Count / 2]) / 2.0);
                    }
                    else
                    {
                        medianList.Add(valuesAtIndex[valuesAtIndex.Count / 2]);
                    }
                }
            }

            return medianList;
        }

        /// <summary>
        /// Any trace type other than MEDIAN, including unlisted ones, falls back to the mean.
        /// </summary>
        public List<double> CalculateCenterTrace(List<List<double>> dataLists, GroupStatisticsTrace traceType)
        {
            switch (traceType)
            {
                case GroupStatisticsTrace.MEAN:
                    return AverageDataLists(dataLists);
                case GroupStatisticsTrace.MEDIAN:
                    return MedianDataLists(dataLists);
                default:
                    return AverageDataLists(dataLists);
            }
        }

        /// <summary>
        /// Quartiles by linear interpolation at position (n−1)·p in the sorted values. For
        /// [1,2,3,4], Q1 is at 0.75, giving 1 + (2−1)·0.75 = 1.75, and Q3 is at 2.25, giving 3.25.
        /// A single value gives Q1 = Q3 = that value.
        /// </summary>
        public (List<double> first, List<double> third) CalculateQuartiles(List<List<double>> dataLists)
        {
            if (dataLists.Count == 0)
                return (new List<double>(), new List<double>());

            int minCount = dataLists.Max(list => list.Count);
            List<double> q1List = new List<double>();
            List<double> q3List = new List<double>();

            for (int i = 0; i < minCount; i++)
            {
                List<double> valuesAtIndex = new List<double>();

                foreach (var dataList in dataLists)
                {
                    if (i < dataList.Count)
                    {
                        valuesAtIndex.Add(dataList[i]);
                    }
                }

                if (valuesAtIndex.Count > 0)
                {
                    valuesAtIndex.Sort();

                    double q1Index = (valuesAtIndex.Count - 1) * 0.25;
                    int q1LowerIndex = (int)Math.Floor(q1Index);
                    int q1UpperIndex = (int)Math.Ceiling(q1Index);
                    double q1Value = (q1LowerIndex == q1UpperIndex) ?
                        valuesAtIndex[q1LowerIndex] :
                        valuesAtIndex[q1LowerIndex] + (valuesAtIndex[q1UpperIndex] - valuesAtIndex[q1LowerIndex]) * (q1Index - q1LowerIndex);

                    double q3Index = (valuesAtIndex.Count - 1) * 0.75;
                    int q3LowerIndex = (int)Math.Floor(q3Index);
                    int q3UpperIndex = (int)Math.Ceiling(q3Index);
                    double q3Value = (q3LowerIndex == q3UpperIndex) ?
                        valuesAtIndex[q3LowerIndex] :
                        valuesAtIndex[q3LowerIndex] + (valuesAtIndex[q3UpperIndex] - valuesAtIndex[q3LowerIndex]) * (q3Index - q3LowerIndex);

                    q1List.Add(q1Value);
                    q3List.Add(q3Value);
                }
            }

            return (q1List, q3List);
        }

        /// <summary>
        /// Sample standard deviation (dividing by n−1) at each position, measured from the supplied
        /// centre values. With a median trace the deviations are therefore taken about the median.
        /// For example, [2,4,6] about 4 gives √(8/2) = 2. One list, or one value at a position,
        /// gives 0.
        /// </summary>
        private List<double> CalculateStandardDeviation(List<List<double>> dataLists, List<double> means)
        {
            if (dataLists.Count == 0 || means.Count == 0) return new List<double>();
            if (dataLists.Count == 1) return means.Select(x => 0.0).ToList();

            int minCount = means.Count;
            List<double> standardDeviation = new List<double>();

            for (int i = 0; i < minCount; i++)
            {
                double sumOfSquaredDifferences = 0;
                int count = 0;

                foreach (var dataList in dataLists)
                {
                    if (i < dataList.Count)
                    {
                        double difference = dataList[i] - means[i];
                        sumOfSquaredDifferences += difference * difference;
                        count++;
                    }
                }

                if (count > 1)
                {
                    standardDeviation.Add(Math.Sqrt(sumOfSquaredDifferences / (count - 1)));  // Sample standard deviation
                }
                else
                {
                    standardDeviation.Add(0);
                }
            }

            return standardDeviation;
        }

        /// <summary>
        /// Builds upper and lower envelope lists as long as the centre list. With centre 4 and
        /// deviation 2, ONE_STD_DEV gives 6/2 and TWO_STD_DEV gives 8/0. MIN_MAX ignores the centre
        /// except where no list reaches a position; there both bounds fall back to it. An unlisted
        /// type returns empty lists.
        /// </summary>
        public (List<double> maximum, List<double> minimum) CalculateEnvelopeData(List<List<double>> dataLists, List<double> means, GroupStatisticsEnvelope envelopeType)
        {
            if (dataLists.Count == 0 || means.Count == 0)
                return (new List<double>(), new List<double>());

            int minCount = means.Count;
            List<double> maxList = new List<double>();
            List<double> minList = new List<double>();

            switch (envelopeType)
            {
                case GroupStatisticsEnvelope.ONE_STD_DEV:
                    var stdDevs = CalculateStandardDeviation(dataLists, means);
                    for (int i = 0; i < minCount; i++)
                    {
                        maxList.Add(means[i] + stdDevs[i]);
                        minList.Add(means[i] - stdDevs[i]);
                    }
                    break;

                case GroupStatisticsEnvelope.TWO_STD_DEV:
                    var stdDevs2 = CalculateStandardDeviation(dataLists, means);
                    for (int i = 0; i < minCount; i++)
                    {
                        maxList.Add(means[i] + 2 * stdDevs2[i]);
                        minList.Add(means[i] - 2 * stdDevs2[i]);
                    }
                    break;

                case GroupStatisticsEnvelope.MIN_MAX:
                    for (int i = 0; i < minCount; i++)
                    {
                        double max = double.MinValue;
                        double min = double.MaxValue;

                        foreach (var dataList in dataLists)
                        {
                            if (i < dataList.Count)
                            {
                                if (dataList[i] > max) max = dataList[i];
                                if (dataList[i] < min) min = dataList[i];
                            }
                        }

                        maxList.Add(max == double.MinValue ? means[i] : max);
                        minList.Add(min == double.MaxValue ? means[i] : min);
                    }
                    break;
            }

            return (maxList, minList);
        }

        /// <summary>
        /// Removes every line, band, box and whisker set with this title. Whisker collections have
        /// no series title, so they are matched by the Tag that AddBoxAndWhiskers sets to the same
        /// caption.
        /// </summary>
        public void RemoveSeries(string title)
        {
            PlotModel.ViewXY.FreeformPointLineSeries.RemoveAll(
              delegate (FreeformPointLineSeries FreeformPointLineSeries)
              { return FreeformPointLineSeries.Title.Text == title; });

            PlotModel.ViewXY.HighLowSeries.RemoveAll(
              delegate (HighLowSeries FreeformPointLineSeries)
              { return FreeformPointLineSeries.Title.Text == title; });

            PlotModel.ViewXY.PolygonSeries.RemoveAll(
              delegate (PolygonSeries polygon)
              { return polygon.Title.Text == title; });

            PlotModel.ViewXY.LineCollections.RemoveAll(
              delegate (LineCollection lineCollection)
              { return lineCollection.Tag != null && lineCollection.Tag.ToString() == title; });
        }

        /// <summary>
        /// Only series of checked files are removed here. Group series are cleared as well when
        /// group statistics are on.
        /// </summary>
        public void RemoveAllGraphsFromGrid()
        {
            PlotModel.BeginUpdate();
            foreach (UHPCFile UHPCFile in MainWindow.UHPCFileList.ToList())
            {
                try
                {
                    if (UHPCFile.IsChecked())
                    {
                        RemoveSeries(UHPCFile.getFileName());
                    }
                }
                catch (Exception ex)
                {
                    LogService.WriteToErrorLog(GetType().ToString(), "AddBatchSeriesData",
                        "Error Occurred adding series data for file:'" + UHPCFile.getFileName() + "' Error: " + ex.Message, ex.StackTrace);
                }
            }

            if (pVMModel.ShowGroupStatistics)
            {
                ClearAllGroupSeries();
            }

            PlotModel.EndUpdate();
        }

        /// <summary>
        /// Removes the group series by name and forgets them, leaving per-file series in place.
        /// </summary>
        public void ClearAllGroupSeries()
        {
            foreach (var name in loadedGroupNames.ToList())
            {
                RemoveSeries(name);
            }
            loadedGroupNames.Clear();
        }
        /// <summary>
        /// Skips rendering for this cursor move and updates XPos and YPos from the last stored
        /// pointer position.
        /// </summary>
        void Cursor_PositionChanged(object sender, PositionChangedEventArgs e)
        {
            e.CancelRendering = true;
            UpdateCursorResult();
        }

        /// <summary>
        /// Converts the stored pixel position into axis values on the first X and Y axes. XPos and
        /// YPos raise property changes so that bound displays follow the pointer.
        /// </summary>
        void UpdateCursorResult()
        {
            //Mouse coords

            PlotModel.ViewXY.YAxes[0].CoordToValue((float)((int)mousePos.Y), out double yPosTmp, true);

            PlotModel.ViewXY.XAxes[0].CoordToValue((int)(mousePos.X), out double xPosTmp, false, true);

            YPos = yPosTmp;
            XPos = xPosTmp;
        }

        /// <summary>
        /// Pairs xData[i] with yData[i] for every i below xData.Count, so yData must be at least as
        /// long. Any NaN gap markers from GetCycleData are passed through as ordinary points.
        /// </summary>
        private void ConvertDataToGraphSeries(List<double> xData, List<double> yData, AxisX axisX, AxisY axisY, Color color, string title, int cycleNumber)
        {
            int dataCount = xData.Count;
            SeriesPoint[] LinearRegressionData = new SeriesPoint[dataCount];
            for (int counter = 0; counter < dataCount; counter++)
            {
                LinearRegressionData[counter].X = xData[counter];
                LinearRegressionData[counter].Y = yData[counter];
            }
            AddFreeformPointLineSeries(LinearRegressionData, axisX, axisY, color, title, cycleNumber);
        }
        /// <summary>
        /// Shaded band between the high and low lists. Alpha 80 out of 255 makes it translucent
        /// over the centre line, and both edge lines have zero width. Only the first band with a
        /// given title is listed in the legend.
        /// </summary>
        private void AddGroupStatisticsLineSeries(HighLowSeriesPoint[] envelopeData, AxisX axisX, AxisY axisY, System.Windows.Media.Color color, string title, int cycleNumber)
        {
            var highLowSeries = new HighLowSeries(PlotModel.ViewXY, axisX, axisY);
            highLowSeries.Points = envelopeData;
            color.A = 80;
            highLowSeries.LineStyleHigh.Color = color;
            highLowSeries.LineStyleHigh.Width = 0;
            highLowSeries.LineStyleLow.Color = color;
            highLowSeries.LineStyleLow.Width = 0;
            highLowSeries.Fill.Color = color;
            highLowSeries.Fill.GradientFill = GradientFill.Solid;
            highLowSeries.Title.Text = title;
            highLowSeries.AllowUserInteraction = false;
            if (PlotModel.ViewXY.HighLowSeries.Count(x => x.Title.Text == title) > 0)
            {
                highLowSeries.ShowInLegendBox = false;
            }
            PlotModel.ViewXY.HighLowSeries.Add(highLowSeries);
        }
        /// <summary>
        /// Draws one box-and-whisker glyph at categoryX. The five input values are kept for the
        /// tooltip, while degenerate boxes and whiskers are widened so they stay visible.
        /// </summary>
        private void AddBoxAndWhiskers(double minimum, double lowerQuartile, double median, double upperQuartile, double maximum, double categoryX, double widthX, string caption, System.Windows.Media.Color fillColor)
        {
            AxisX dateAxisX = PlotModel.ViewXY.XAxes[0];
            AxisY axisY = PlotModel.ViewXY.YAxes[0];

            double originalMin = minimum;
            double originalMax = maximum;
            double originalQ1 = lowerQuartile;
            double originalQ3 = upperQuartile;
            double originalMedian = median;

            double range = Math.Abs(maximum - minimum);
            // The configured percentage defaults to 0.1 when no config exists, and is divided by
            // 100, giving 0.001.
            double variabilityPercent = pVMModel?.GroupStatisticsConfig?.SingleFileVariabilityPercent ?? 0.1; // % variation
            double variabilityAmount = variabilityPercent / 100.0; // Convert to decimal

            // Minimum visible size: the data range times the factor, or |median| times the factor
            // (at least 0.0001) when every value is equal. For example, all values 2.0 give 0.002,
            // a box of 1.999–2.001 and whiskers of 1.998–2.002.
            double boxWidth = range > 0 ? range * variabilityAmount : Math.Max(Math.Abs(median) * variabilityAmount, 0.0001);


            // Q1 = Q3 would draw a flat box, so it is opened to median ± boxWidth/2. For example,
            // range 0.9–1.1 with a 0.1 % factor gives boxWidth 0.0002 and a box of 0.9999–1.0001.
            if (Math.Abs(upperQuartile - lowerQuartile) < 1e-10)
            {
                lowerQuartile = median - boxWidth / 2;
                upperQuartile = median + boxWidth / 2;
            }

            if (Math.Abs(maximum - minimum) < 1e-10)
            {
                minimum = median - boxWidth;
                maximum = median + boxWidth;
            }


            var gradientColor = ElvaRo.WPF.Charting.ChartTools.CalcGradient(fillColor, Colors.Black, 50);

         
            PolygonSeries polygon = new ElvaRo.WPF.Charting.SeriesXY.PolygonSeries(PlotModel.ViewXY, dateAxisX, axisY);
            polygon.Fill.Color = fillColor;
            polygon.Fill.GradientFill = GradientFill.Solid;
            polygon.Behind = true;
            polygon.Border.Color = gradientColor;
            polygon.Border.Width = 2f;
            polygon.AllowUserInteraction = false;
            // The group name is shown on the box only when the config asks for it, in a lighter
            // shade of the fill colour at the bottom of the box.
            polygon.Title.Visible = pVMModel?.GroupStatisticsConfig?.ShowGroupName ?? false;
            polygon.Title.Text = caption;
            polygon.Title.Color = ElvaRo.WPF.Charting.ChartTools.CalcGradient(fillColor, Colors.White, 70);
            polygon.Title.VerticalAlign = PolygonTitleAlignmentVertical.Bottom;
            polygon.AllowUserInteraction = true;

            // Add labels for 5-number summary
            string centerLabel = "Median";
            string whiskerTopLabel = "Max";
            string whiskerBottomLabel = "Min";

            // Hover pop-up for the box. It follows the same pending-menu, timer and flag sequence
            // as the line-series highlight handler in AddFreeformPointLineSeries, but lists the
            // five original values.
            polygon.HighlightedStateChanged += delegate (object sender, HighlightedStateEventArgs e)
            {
                if (e.IsHighlighted)
                {
                    polygon.Fill.GradientFill = GradientFill.Solid;
                }

                if (contextMenu != null && !isContextMenuDisplaying)
                {
                    contextMenu.IsOpen = false;
                    contextMenu = null;
                }
                if (!e.IsHighlighted || HideHoverOver || ChartSettings.LoadedSettings.HideDataHoverOver)
                {
                    hoverOverTimer.Stop();
                    return;
                }

                if (isContextMenuDisplaying)
                {
                    return;
                }

                contextMenu = new ContextMenu();
                contextMenu.Closed += (s, args) =>
                {
                    isContextMenuDisplaying = false;
                    hoverOverTimer.Stop();
                };

                MenuItem item1 = new MenuItem();
                // The note about expanded values is added only when the original minimum and
                // maximum were identical, which is when the whiskers were widened above.
                bool wasExpanded = Math.Abs(originalMax - originalMin) < 1e-10;
                // Each value is printed with eight decimals and then trimmed. For example, 1.25
                // becomes "1.25000000", then "1.25", and 3 becomes "3.00000000", then "3.", then
                // "3".
                string tooltipText = caption +
                                     "\r\nWhisker Top (" + whiskerTopLabel + "): " + originalMax.ToString("0.00000000").TrimEnd('0').TrimEnd('.') +
                                     "\r\nBox Top (Q3): " + originalQ3.ToString("0.00000000").TrimEnd('0').TrimEnd('.') +
                                     "\r\n" + centerLabel + ": " + originalMedian.ToString("0.00000000").TrimEnd('0').TrimEnd('.') +
                                     "\r\nBox Bottom (Q1): " + originalQ1.ToString("0.00000000").TrimEnd('0').TrimEnd('.') +
                                     "\r\nWhisker Bottom (" + whiskerBottomLabel + "): " + originalMin.ToString("0.00000000").TrimEnd('0').TrimEnd('.');

                if (wasExpanded)
                {
                    tooltipText += "\r\n(All values identical - expanded for visibility)";
                }

                item1.Header = tooltipText;
                contextMenu.Items.Add(item1);

                contextMenu.PlacementRectangle = new Rect(Mouse.GetPosition(MainWindow.INSTANCE), new System.Windows.Size());

                hoverOverTimer.Start();
                contextMenu.MouseMove += (sender1, e1) =>
                {
                    if (openingHoverOver)
                    {
                        openingHoverOver = false;
                        return;
                    }
                    if (contextMenu != null)
                    {
                        isContextMenuDisplaying = false;
                        contextMenu.IsOpen = false;
                    }
                };

            };

            // Create 5-number summary data points
            // 1. Q1-Q3 Box as a filled rectangle (polygon)
            PointDouble2D[] boxData = new PointDouble2D[4];  // Rectangle with 4 corners
            // The box spans categoryX ± widthX/2. For example, position 2 with width 0.8 covers
            // 1.6 to 2.4.
            boxData[0].X = categoryX - widthX / 2;  // Left edge
            boxData[0].Y = lowerQuartile;
            boxData[1].X = categoryX + widthX / 2;  // Right edge
            boxData[1].Y = lowerQuartile;
            boxData[2].X = categoryX + widthX / 2;  // Right edge
            boxData[2].Y = upperQuartile;
            boxData[3].X = categoryX - widthX / 2;  // Left edge
            boxData[3].Y = upperQuartile;

            polygon.Points = boxData;

            PlotModel.ViewXY.PolygonSeries.Add(polygon);

            // 2. Median line and whiskers as separate line collection
            var lineCollection = new ElvaRo.WPF.Charting.SeriesXY.LineCollection(PlotModel.ViewXY, dateAxisX, axisY);
            lineCollection.LineStyle.Color = gradientColor;
            lineCollection.AllowUserInteraction = false;
            lineCollection.LineStyle.Width = 2;
            lineCollection.LineStyle.AntiAliasing = ElvaRo.WPF.Charting.LineAntialias.None;
            // The Tag carries the caption because RemoveSeries matches line collections by Tag
            // rather than by title.
            lineCollection.Tag = caption;
            lineCollection.ShowInLegendBox = false;

            // Five segments: the median across the full box width, two vertical whiskers from the
            // box edges out to min and max, and end caps of ± widthX/8 (±0.1 for width 0.8).
            lineCollection.Lines = new ElvaRo.WPF.Charting.SegmentLine[]
            {
                // Median line
                new ElvaRo.WPF.Charting.SegmentLine(categoryX - widthX / 2, median, categoryX + widthX / 2, median),
                
                // Upper whisker (maximum to Q3)
                new ElvaRo.WPF.Charting.SegmentLine(categoryX, maximum, categoryX, upperQuartile),
                new ElvaRo.WPF.Charting.SegmentLine(categoryX - widthX / 8, maximum, categoryX + widthX / 8, maximum), // Max cap
                
                // Lower whisker (minimum to Q1)
                new ElvaRo.WPF.Charting.SegmentLine(categoryX, minimum, categoryX, lowerQuartile),
                new ElvaRo.WPF.Charting.SegmentLine(categoryX - widthX / 8, minimum, categoryX + widthX / 8, minimum) // Min cap
            };

            PlotModel.ViewXY.LineCollections.Add(lineCollection);
        }
        /// <summary>
        /// Adds one line series for one cycle. Summary series get a hoverable marker at every
        /// point. Point series instead get a highlight handler that shows the file name and cycle.
        /// Either way, only the first series with a given title appears in the legend, so each file
        /// shows once although every cycle is a separate series.
        /// </summary>
        private void AddFreeformPointLineSeries(SeriesPoint[] data, AxisX axisX, AxisY axisY, System.Windows.Media.Color color, string title, int cycleNumber)
        {
            ElvaRo.WPF.Charting.SeriesXY.FreeformPointLineSeries ls = new ElvaRo.WPF.Charting.SeriesXY.FreeformPointLineSeries(PlotModel.ViewXY, axisX, axisY);

            ls.LineStyle.Color = color;
            ls.Title.Color = ls.LineStyle.Color;
            ls.Title.Visible = false;
            ls.Title.Text = title;
            ls.Points = data;


            ls.LineStyle.Pattern = ChartSettings.LoadedSettings.LineStyle;
            ls.LineStyle.AntiAliasing = LineAntialias.Normal;
            if (Summary)
            {
                ls.SeriesEventMarkers.Clear();
                for (int i = 0; i < data.Length; i++)
                {
                    SeriesEventMarker seriesEventMarker1 = new SeriesEventMarker(ls);

                    seriesEventMarker1.XValue = data[i].X;
                    seriesEventMarker1.YValue = data[i].Y;
                    // The marker's hidden label holds the pop-up text, which marker_MouseOverOn
                    // copies into the menu header.
                    seriesEventMarker1.Label.Text = title + "\r\nCycle: " + cycleNumber + " (" + data[i].X.ToString("0.00000000").TrimEnd('0').TrimEnd('.') + " , " + data[i].Y.ToString("0.00000000").TrimEnd('0').TrimEnd('.') + ")";
                    seriesEventMarker1.Label.HorizontalAlign = AlignmentHorizontal.Right;
                    seriesEventMarker1.Label.Font = new WpfFont("Segoe UI", 13, true, false);
                    seriesEventMarker1.Label.Shadow.Style = TextShadowStyle.HighContrast;
                    seriesEventMarker1.Label.Shadow.ContrastColor = Colors.White;
                    seriesEventMarker1.Label.VerticalAlign = AlignmentVertical.Top;
                    seriesEventMarker1.Label.Visible = false;
                    seriesEventMarker1.Label.Color = color;
                    seriesEventMarker1.Symbol.GradientFill = GradientFillPoint.Solid;
                    seriesEventMarker1.Symbol.Color1 = color;
                    seriesEventMarker1.Symbol.Color2 = color;

                    seriesEventMarker1.Symbol.Width = ChartSettings.LoadedSettings.SymbolSize;
                    seriesEventMarker1.Symbol.Height = ChartSettings.LoadedSettings.SymbolSize;
                    seriesEventMarker1.Symbol.Shape = ChartSettings.LoadedSettings.SymbolShape;

                    seriesEventMarker1.VerticalPosition = SeriesEventMarkerVerticalPosition.AtYValue;

                    seriesEventMarker1.MouseOverOn += marker_MouseOverOn;
                    seriesEventMarker1.MouseOverOff += marker_MouseOverOff;

                    ls.SeriesEventMarkers.Add(seriesEventMarker1);
                }

            }
            else
            {
                // Hover sequence: a highlight replaces any pending, not yet shown menu with a new
                // one and starts the timer. The tick opens it. The first MouseMove on it is
                // ignored via openingHoverOver, and the next one closes it. Closing resets the
                // flags.
                ls.HighlightedStateChanged += delegate (object sender, HighlightedStateEventArgs e)
                {
                    if (contextMenu != null && !isContextMenuDisplaying)
                    {
                        contextMenu.IsOpen = false;
                        contextMenu = null;
                    }
                    if (!e.IsHighlighted || HideHoverOver || ChartSettings.LoadedSettings.HideDataHoverOver)
                    {
                        hoverOverTimer.Stop();
                        return;
                    }

                    if (isContextMenuDisplaying)
                    {
                        return;
                    }

                    contextMenu = new ContextMenu();
                    contextMenu.Closed += (s, args) =>
                    {
                        isContextMenuDisplaying = false;
                        hoverOverTimer.Stop();
                    };

                    MenuItem item1 = new MenuItem();
                    item1.Header = ls.Title.Text + "\r\nCycle: " + cycleNumber;
                    contextMenu.Items.Add(item1);

                    contextMenu.PlacementRectangle = new Rect(Mouse.GetPosition(MainWindow.INSTANCE), new System.Windows.Size());

                    hoverOverTimer.Start();
                    contextMenu.MouseMove += (sender1, e1) =>
                    {
                        if (openingHoverOver)
                        {
                            openingHoverOver = false;
                            return;
                        }
                        if (contextMenu != null)
                        {
                            isContextMenuDisplaying = false;
                            contextMenu.IsOpen = false;
                        }
                    };
                };
            }


            // Group-mode series are left out of the legend entirely, as are repeats of a title
            // already present.
            if (Summary && pVMModel != null && pVMModel.ShowGroupStatistics)
            {
                ls.ShowInLegendBox = false;
            }
            else if (PlotModel.ViewXY.FreeformPointLineSeries.Where(x => x.Title.Text == ls.Title.Text).Count() > 0)
            {
                ls.ShowInLegendBox = false;
            }

            PlotModel.ViewXY.FreeformPointLineSeries.Add(ls);
        }

        /// <summary>
        /// Makes the timer one-shot: it stops itself and opens whatever menu the last hover
        /// prepared, marking it as displayed.
        /// </summary>
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            hoverOverTimer.Stop();

            openingHoverOver = true;

            if (contextMenu != null)
            {
                isContextMenuDisplaying = true;
                contextMenu.IsOpen = true;
            }
        }

        /// <summary>
        /// Drops a pending menu that has not appeared yet. A menu already displayed stays open
        /// until the pointer moves over it or it closes.
        /// </summary>
        void marker_MouseOverOff(object sender, MouseEventArgs e)
        {
            if (contextMenu != null && !isContextMenuDisplaying)
            {
                hoverOverTimer.Stop();

                contextMenu.IsOpen = false;
                contextMenu = null;

            }
        }

        /// <summary>
        /// Does nothing while hover pop-ups are disabled or a menu is already showing. Otherwise it
        /// replaces any pending menu and starts the same timed sequence, using the marker's label
        /// text as the header.
        /// </summary>
        void marker_MouseOverOn(object sender, MouseEventArgs e)
        {
            try
            {
                if (ChartSettings.LoadedSettings.HideDataHoverOver)
                {
                    return;
                }
                if (contextMenu != null && isContextMenuDisplaying)
                {
                    return;
                }

                if (contextMenu != null && !isContextMenuDisplaying)
                {
                    contextMenu.IsOpen = false;
                    contextMenu = null;
                }


                contextMenu = new ContextMenu();
                contextMenu.Closed += (s, args) =>
                {
                    isContextMenuDisplaying = false;
                    hoverOverTimer.Stop();
                };

                MenuItem item1 = new MenuItem();
                item1.Header = ((SeriesEventMarker)sender).Label.Text;
                contextMenu.Items.Add(item1);

                contextMenu.PlacementRectangle = new Rect(Mouse.GetPosition(MainWindow.INSTANCE), new System.Windows.Size());



                hoverOverTimer.Start();
                contextMenu.MouseMove += (sender1, e1) =>
                {
                    if (openingHoverOver)
                    {
                        openingHoverOver = false;
                        return;
                    }
                    if (contextMenu != null)
                    {
                        isContextMenuDisplaying = false;
                        contextMenu.IsOpen = false;
                    }
                };

            }
            catch (Exception ex)
            {
                LogService.WriteToErrorLog(GetType().ToString(), "marker_MouseOverOn", ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// The file's own filter takes precedence over the global cycle box. Single numbers and
        /// "a-b" ranges are accepted and bad parts are skipped. For example, "1-3,7,x,9-8" gives
        /// {1,2,3,7}, since 9-8 is an empty range and "-2" splits into an unparsable empty start.
        /// </summary>
        public List<int> GetParsedCycleString(UHPCFile UHPCFile)
        {
            HashSet<int> cycleList = new HashSet<int>();

            string[] filterStrings = null;
            if (!string.IsNullOrEmpty(UHPCFile.CycleFilter))
            {
                filterStrings = UHPCFile.CycleFilter.Split(',');
            }
            else if (!string.IsNullOrEmpty(MainWindow.INSTANCE.CycleTB.Text)) // e.g. "1-10,13,15-30"
            {
                filterStrings = MainWindow.INSTANCE.CycleTB.Text.Split(',');
            }

            if (filterStrings != null)
            {
                foreach (string str in filterStrings)
                {
                    if (str.Contains('-'))
                    {
                        string[] rangeParts = str.Split('-');
                        if (rangeParts.Length == 2 &&
                            int.TryParse(rangeParts[0], out int startRange) &&
                            int.TryParse(rangeParts[1], out int endRange))
                        {
                            for (int cycleNum = startRange; cycleNum <= endRange; cycleNum++)
                            {
                                cycleList.Add(cycleNum);
                            }
                        }
                    }
                    else if (int.TryParse(str, out int cycleNum))
                    {
                        cycleList.Add(cycleNum);
                    }
                }
            }

            // With no usable filter, every cycle of the file is taken, minus the first and last
            // when the configuration hides them. Neither is hidden when the file has exactly one
            // cycle.
            if (cycleList.Count == 0)
            {
                for (int cycleIndex = 0; cycleIndex < UHPCFile.CycleList.Count; cycleIndex++)
                {
                    // First cycle
                    if (cycleIndex == 0 && CycleConfigurationModel.LoadedConfiguration.HideFirstCycle && UHPCFile.CycleList.Count != 1)
                    {
                        continue;
                    }

                    // Last cycle
                    if (cycleIndex == UHPCFile.CycleList.Count - 1 && CycleConfigurationModel.LoadedConfiguration.HideLastCycle && UHPCFile.CycleList.Count != 1)
                    {
                        continue;
                    }

                    cycleList.Add(UHPCFile.CycleList[cycleIndex].CycleNumber);
                }
            }

            // The set removes duplicates, and the sorted order is what the joining logic relies on
            // when it compares a cycle with the previous one.
            return cycleList.OrderBy(c => c).ToList();
        }

        /// <summary>
        /// Returns the transformed values of one cycle. cycleNumIndex is a summary row index, not a
        /// cycle number. Summary data yields at most one value, and point data yields that cycle's
        /// chosen rows with NaN gap markers. Errors are logged and whatever was built so far is
        /// returned.
        /// </summary>
        public List<double> GetCycleData(int cycleNumIndex, List<double> data, bool ForSummary, UHPCFile UHPCFile, string AxisUnit, bool IsYAxis, bool isCrossCapacityOrEnergyAndGraphing, int lastCycleNumIndex = -10, bool forDataDisplay = false)
        {
            List<double> outputData = new List<double>();

            try
            {
                // Set the correct column indices dictionary
                if (UHPCFile.UseValtelinCycles)
                {
                    UHPCFile.CycleColumnIndices = UHPCFile.AssistedCycleColumnIndices;
                }
                else
                {
                    UHPCFile.CycleColumnIndices = UHPCFile.UnAssistedCycleColumnIndices;
                }

                if (cycleNumIndex < 0 || data == null)
                {
                    return outputData;
                }

                int totalCycleCount = data.Count;

                if (ForSummary)
                {
                    if (totalCycleCount <= cycleNumIndex)
                    {
                        return outputData;
                    }

                    // NormalizationCycle is a 1-based row position, read at index
                    // NormalizationCycle − 1. For example, 10 summary rows with cycle 12 requested
                    // log an error and return an empty result, so this cycle is not drawn.
                    if (NormalizationSettings.NormalizeYAxis == NORMALIZATION.REF_CYCLE ||
                        NormalizationSettings.NormalizeXAxis == NORMALIZATION.REF_CYCLE ||
                        NormalizationSettings.ZeroYAxis == ZEROING.REF_CYCLE ||
                        NormalizationSettings.ZeroXAxis == ZEROING.REF_CYCLE)
                    {
                        if (totalCycleCount < (NormalizationSettings.NormalizationCycle))
                        {
                            LogService.WriteToErrorLog(GetType().ToString(), "GetCycleData", $"Cannot Normalize/Zero (ref cycle {NormalizationSettings.NormalizationCycle}) for dataset: {UHPCFile.getFileName()}", $"Normalizing/Zeroing Cycle is out of bounds, dataset only has {totalCycleCount} total cycles.");
                            return outputData;
                        }
                    }

                    double cycleData = 0;
                    List<double> referenceCycleDataArray = IsYAxis
                        ? GetyData(true, (int)GlobalVariables.getCycleSummaryEnumValueFromString(NormalizationSettings.YAxisNormalizationDataType), UHPCFile)
                        : GetxData(true, (int)GlobalVariables.getCycleSummaryEnumValueFromString(NormalizationSettings.XAxisNormalizationDataType), UHPCFile);

                    // Normalize first, then zero. For data [4,3,2], reference [4,4,4] and cycle 1
                    // at row 2: REF_CYCLE gives 2/4 = 0.5; REF_CYCLE zeroing then subtracts the
                    // reference row's own ratio 4/4 = 1, giving −0.5, so the reference cycle
                    // itself lands on 0.
                    if (NormalizationSettings.CanNormalize(Summary, IsYAxis))
                    {
                        if ((IsYAxis && NormalizationSettings.NormalizeYAxis == NORMALIZATION.REF_CYCLE) ||
                            (!IsYAxis && NormalizationSettings.NormalizeXAxis == NORMALIZATION.REF_CYCLE &&
                             totalCycleCount >= (NormalizationSettings.NormalizationCycle)))
                        {
                            cycleData = data[cycleNumIndex] / referenceCycleDataArray[NormalizationSettings.NormalizationCycle - 1];
                            if (NormalizationSettings.CanZero(Summary, IsYAxis))
                            {
                                if ((IsYAxis && NormalizationSettings.ZeroYAxis == ZEROING.REF_CYCLE) ||
                                    (!IsYAxis && NormalizationSettings.ZeroXAxis == ZEROING.REF_CYCLE))
                                {
                                    cycleData -= data[NormalizationSettings.NormalizationCycle - 1] / referenceCycleDataArray[NormalizationSettings.NormalizationCycle - 1];
                                }
                            
                                if ((IsYAxis && NormalizationSettings.ZeroYAxis == ZEROING.CONSTANT) || (!IsYAxis && NormalizationSettings.ZeroXAxis == ZEROING.CONSTANT))
                                {
                                    cycleData += (IsYAxis ? NormalizationSettings.ZeroingConstantY : NormalizationSettings.ZeroingConstantX);
                                }
                            }
                        }
                        else if ((IsYAxis && NormalizationSettings.NormalizeYAxis == NORMALIZATION.SAME_CYCLE) ||
                                 (!IsYAxis && NormalizationSettings.NormalizeXAxis == NORMALIZATION.SAME_CYCLE))
                        {
                            // SAME_CYCLE divides by the reference quantity's value in the same
                            // row, so each cycle is scaled by its own value.
                            cycleData = data[cycleNumIndex] / referenceCycleDataArray[cycleNumIndex];
                            if (NormalizationSettings.CanZero(Summary, IsYAxis))
                            {
                                if ((IsYAxis && NormalizationSettings.ZeroYAxis == ZEROING.REF_CYCLE) ||
                                    (!IsYAxis && NormalizationSettings.ZeroXAxis == ZEROING.REF_CYCLE))
                                {
                                    cycleData -= data[NormalizationSettings.NormalizationCycle - 1] / referenceCycleDataArray[NormalizationSettings.NormalizationCycle - 1];
                                }
                             
                                if ((IsYAxis && NormalizationSettings.ZeroYAxis == ZEROING.CONSTANT) || (!IsYAxis && NormalizationSettings.ZeroXAxis == ZEROING.CONSTANT))
                                {
                                    cycleData += (IsYAxis ? NormalizationSettings.ZeroingConstantY : NormalizationSettings.ZeroingConstantX);
                                }
                            }
                        }
                        else if ((IsYAxis && NormalizationSettings.NormalizeYAxis == NORMALIZATION.CONSTANT) ||
                                 (!IsYAxis && NormalizationSettings.NormalizeXAxis == NORMALIZATION.CONSTANT))
                        {
                            // CONSTANT multiplies rather than divides. The reference-cycle zeroing
                            // subtracts the reference row scaled by the same constant, keeping
                            // both terms in one scale.
                            cycleData = data[cycleNumIndex] * (IsYAxis ? NormalizationSettings.NormalizationConstantY : NormalizationSettings.NormalizationConstantX);
                            if (NormalizationSettings.CanZero(Summary, IsYAxis))
                            {
                                if ((IsYAxis && NormalizationSettings.ZeroYAxis == ZEROING.REF_CYCLE) ||
                                    (!IsYAxis && NormalizationSettings.ZeroXAxis == ZEROING.REF_CYCLE))
                                {
                                    cycleData -= data[NormalizationSettings.NormalizationCycle - 1] * (IsYAxis ? NormalizationSettings.NormalizationConstantY : NormalizationSettings.NormalizationConstantX);
                                }
                              
                                if ((IsYAxis && NormalizationSettings.ZeroYAxis == ZEROING.CONSTANT) || (!IsYAxis && NormalizationSettings.ZeroXAxis == ZEROING.CONSTANT))
                                {
                                    cycleData += (IsYAxis ? NormalizationSettings.ZeroingConstantY : NormalizationSettings.ZeroingConstantX);
                                }
                            }
                        }
                        else
                        {
                            cycleData = data[cycleNumIndex];
                            if (NormalizationSettings.CanZero(Summary, IsYAxis))
                            {
                                if ((IsYAxis && NormalizationSettings.ZeroYAxis == ZEROING.REF_CYCLE) ||
                                    (!IsYAxis && NormalizationSettings.ZeroXAxis == ZEROING.REF_CYCLE))
                                {
                                    cycleData -= data[NormalizationSettings.NormalizationCycle - 1];
                                }
                             
                                if ((IsYAxis && NormalizationSettings.ZeroYAxis == ZEROING.CONSTANT) || (!IsYAxis && NormalizationSettings.ZeroXAxis == ZEROING.CONSTANT))
                                {
                                    cycleData += (IsYAxis ? NormalizationSettings.ZeroingConstantY : NormalizationSettings.ZeroingConstantX);
                                }
                            }
                        }
                        // A normalized result is a ratio or a scaled value, so the unit conversion
                        // at the end receives a null unit instead of the axis unit.
                        AxisUnit = null;
                    }
                    else if (NormalizationSettings.CanZero(Summary, IsYAxis))
                    {
                        if ((IsYAxis && NormalizationSettings.ZeroYAxis == ZEROING.REF_CYCLE) ||
                            (!IsYAxis && NormalizationSettings.ZeroXAxis == ZEROING.REF_CYCLE))
                        {
                            cycleData = data[cycleNumIndex] - data[NormalizationSettings.NormalizationCycle - 1];
                        }
                       
                        if ((IsYAxis && NormalizationSettings.ZeroYAxis == ZEROING.CONSTANT) || (!IsYAxis && NormalizationSettings.ZeroXAxis == ZEROING.CONSTANT))
                        {
                            cycleData = data[cycleNumIndex] + (IsYAxis ? NormalizationSettings.ZeroingConstantY : NormalizationSettings.ZeroingConstantX);
                        }
                    }
                    else
                    {
                        cycleData = data[cycleNumIndex];
                    }

                    // Ref-cycle time wins if both time options are set. Divisions by zero or by
                    // missing values produce NaN or infinity, which is mapped to 0 just below, so
                    // the point is drawn at 0 rather than dropped.
                    if ((IsYAxis && NormalizationSettings.NormalizeYByRefCycleTime) ||
                        (!IsYAxis && NormalizationSettings.NormalizeXByRefCycleTime))
                    {
                        cycleData /= GetCycleRunTime(NormalizationSettings.NormalizationCycle - 1, UHPCFile);
                    }
                    else if ((IsYAxis && NormalizationSettings.NormalizeYBySameCycleTime) ||
                             (!IsYAxis && NormalizationSettings.NormalizeXBySameCycleTime))
                    {
                        cycleData /= GetCycleRunTime(cycleNumIndex, UHPCFile);
                    }

                    if (double.IsNaN(cycleData) || double.IsInfinity(cycleData))
                    {
                        cycleData = 0;
                    }

                    outputData.Add(GlobalVariables.ConvertAxisValue(AxisUnit, cycleData, UHPCFile.Mass));
                }
                else
                {
                    //grab normalized data
                    List<double> referenceCycleDataArray = new List<double>();

                    // Only the reference and same-cycle normalizations need the summary reference
                    // column. CONSTANT uses configured numbers instead.
                    if (NormalizationSettings.CanNormalize(false, IsYAxis) &&
                        ((IsYAxis && NormalizationSettings.NormalizeYAxis != NORMALIZATION.CONSTANT) ||
                         (!IsYAxis && NormalizationSettings.NormalizeXAxis != NORMALIZATION.CONSTANT)))
                    {
                        referenceCycleDataArray = IsYAxis
                            ? GetyData(true, (int)GlobalVariables.getCycleSummaryEnumValueFromString(NormalizationSettings.YAxisNormalizationDataType), UHPCFile)
                            : GetxData(true, (int)GlobalVariables.getCycleSummaryEnumValueFromString(NormalizationSettings.XAxisNormalizationDataType), UHPCFile);
                    }

                    // Determine which steps to show
                    List<int> relevantSteps = UHPCFile.CycleColumnIndices[cycleNumIndex]
                        .Where(kvp =>
                            (pVMModel.ShowCharge && (kvp.Value == ChargeDischargeCycleState.CHARGE || kvp.Value == ChargeDischargeCycleState.HALF_CYCLE_CHARGE)) ||
                            (pVMModel.ShowDisCharge && (kvp.Value == ChargeDischargeCycleState.DISCHARGE || kvp.Value == ChargeDischargeCycleState.HALF_CYCLE_DISCHARGE)) ||
                            (pVMModel.ShowRest && kvp.Value == ChargeDischargeCycleState.NONE)
                        )
                        .Select(kvp => kvp.Key)
                        .OrderBy(key => key)
                        .ToList();

                    if (UHPCFile.CycleColumnIndices.Count() <= cycleNumIndex) return outputData;

                    // When displaying consecutive cycles with step connection on, the previous
                    // cycle's last row is put first if its state is shown and it directly precedes
                    // this cycle's first row. For example, a last row of 120 and a first row of
                    // 121 give rows [120,121,…], so the line has no break.
                    if (forDataDisplay && ChartSettings.LoadedSettings.ConnectStepsInCellData && lastCycleNumIndex == (cycleNumIndex - 1) &&
                        relevantSteps.Count > 0 && UHPCFile.CycleColumnIndices[cycleNumIndex - 1].Count > 0)
                    {
                        try
                        {
                            var cycleState = UHPCFile.CycleColumnIndices[cycleNumIndex - 1].Last().Value;
                            int previousCycleLastNonEmptyCycleIndex = UHPCFile.CycleColumnIndices[cycleNumIndex - 1].Last().Key;

                            if ((pVMModel.ShowCharge && (cycleState == ChargeDischargeCycleState.CHARGE || cycleState == ChargeDischargeCycleState.HALF_CYCLE_CHARGE)) ||
                                (pVMModel.ShowDisCharge && (cycleState == ChargeDischargeCycleState.DISCHARGE || cycleState == ChargeDischargeCycleState.HALF_CYCLE_DISCHARGE)) ||
                                (pVMModel.ShowRest && cycleState == ChargeDischargeCycleState.NONE))
                            {
                                if (relevantSteps[0] == (previousCycleLastNonEmptyCycleIndex + 1))
                                {
                                    relevantSteps.Insert(0, previousCycleLastNonEmptyCycleIndex);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            LogService.WriteToErrorLog(GetType().ToString(), "GetCycleData1", ex.Message, ex.StackTrace);
                        }

                    }

                    // The first column is compared between rows to detect step changes. The second
                    // holds per-row codes that the endpoint setting filters on.
                    List<int> stepNumbers = UHPCFile.RawColumns[17].IntegerData();
                    List<int> endpointPointType = UHPCFile.RawColumns[15].IntegerData();
                    int lastStepNum = -1;

                    foreach (var step in relevantSteps)
                    {
                        if (forDataDisplay)
                        {
                            bool gapAdded = false;
                            // For display, a NaN is inserted wherever the kept rows are not
                            // adjacent, except before a code-2 row in LAST_ENDPOINT_ONLY mode. For
                            // example, rows 10, 11 and 15 become 10, 11, NaN, 15. Since x and y
                            // walk the same rows, their NaNs stay paired.
                            if (lastStepNum != -1 && step - 1 != lastStepNum)
                            {
                                if (!(ChartSettings.LoadedSettings.ShowEndpointDataConfig == ShowEndpointData.LAST_ENDPOINT_ONLY && endpointPointType[step] == 2))
                                {
                                    outputData.Add(double.NaN);
                                    gapAdded = true;
                                }
                            }

                            // With step connection off, a NaN also separates rows belonging to
                            // different steps, unless a gap was already added for this row.
                            if (!gapAdded && !ChartSettings.LoadedSettings.ConnectStepsInCellData && lastStepNum != -1 && stepNumbers[step] != stepNumbers[lastStepNum])
                            {
                                outputData.Add(double.NaN);
                            }
                        }

                        double data2;

                        if (NormalizationSettings.CanNormalize(false, IsYAxis))
                        {
                            data2 = GetNormalizedCellData(data[step], referenceCycleDataArray, cycleNumIndex, IsYAxis);
                        }
                        else
                        {
                            data2 = data[step];
                        }

                        if (IsYAxis && NormalizationSettings.NormalizeYByRefCycleTime ||
                            !IsYAxis && NormalizationSettings.NormalizeXByRefCycleTime)
                        {
                            data2 /= GetCycleRunTime(NormalizationSettings.NormalizationCycle - 1, UHPCFile);
                        }
                        else if (IsYAxis && NormalizationSettings.NormalizeYBySameCycleTime ||
                                 !IsYAxis && NormalizationSettings.NormalizeXBySameCycleTime)
                        {
                            data2 /= GetCycleRunTime(cycleNumIndex, UHPCFile);
                        }

                        // Code-3 rows are dropped in LAST_ENDPOINT_ONLY mode and code-2 rows in
                        // INTERPOLATED_ENDPOINT_ONLY mode. lastStepNum advances only for kept
                        // rows, so a dropped row never counts as the previous one when gaps are
                        // decided.
                        if ((!(endpointPointType[step] == 3)) || ChartSettings.LoadedSettings.ShowEndpointDataConfig != ShowEndpointData.LAST_ENDPOINT_ONLY)
                        {
                            if ((!(endpointPointType[step] == 2)) || ChartSettings.LoadedSettings.ShowEndpointDataConfig != ShowEndpointData.INTERPOLATED_ENDPOINT_ONLY)
                            {
                                outputData.Add(GlobalVariables.ConvertAxisValue(AxisUnit, data2, UHPCFile.Mass));
                                lastStepNum = step;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogService.WriteToErrorLog(GetType().ToString(), "GetCycleData2", ex.Message, ex.StackTrace);
            }

            return outputData;
        }

        /// <summary>
        /// The run-time summary column holds the run time at each cycle's end, so a cycle's
        /// duration is the difference from the previous row, and row 0 uses its own value. For
        /// example, [2.0,4.5,7.0] gives 2.5 for row 1. Bad indexes are logged and return 0.
        /// </summary>
        private double GetCycleRunTime(int cycleNumIndex, UHPCFile UHPCFile)
        {
            try
            {
                List<double> cycleRunTimes = getCycleSummaryData((int)Enums.CycleSummaryAxisType.RunTime, UHPCFile);
                if (cycleNumIndex == 0)
                {
                    return cycleRunTimes[0];
                }
                else
                {
                    return cycleRunTimes[cycleNumIndex] - cycleRunTimes[cycleNumIndex - 1];
                }
            }
            catch (Exception ex)
            {
                LogService.WriteToErrorLog(GetType().ToString(), "GetCycleRunTime", "Error fetching cycle run time for File: " + (UHPCFile != null ? UHPCFile.getFileName() : "ERROR Cycle index: " + cycleNumIndex), ex.Message + ": " + ex.StackTrace);
            }

            return 0;
        }

        /// <summary>
        /// Per-point version of the summary normalization. REF_CYCLE divides by the reference
        /// cycle's summary value and SAME_CYCLE by the summary value of the point's own cycle. An
        /// index error is logged and the raw value returned.
        /// </summary>
        private double GetNormalizedCellData(double cellData, List<double> referenceCycleDataArray, int cycleNumIndex, bool isYAxis)
        {
            try
            {
                switch (isYAxis ? NormalizationSettings.NormalizeYAxis : NormalizationSettings.NormalizeXAxis)
                {
                    case Enums.NORMALIZATION.NONE:
                        return cellData;

                    case Enums.NORMALIZATION.REF_CYCLE:
                        return cellData / referenceCycleDataArray[NormalizationSettings.NormalizationCycle - 1];

                    case Enums.NORMALIZATION.SAME_CYCLE:
                        return cellData / referenceCycleDataArray[cycleNumIndex];

                    case Enums.NORMALIZATION.CONSTANT:
                        return cellData * (isYAxis ? NormalizationSettings.NormalizationConstantY : NormalizationSettings.NormalizationConstantX);

                    default:
                        LogService.WriteToErrorLog(GetType().ToString(), "GetNormalizedCellData", "Unknown normalization type detected", "error");
                        return cellData;
                }

            }
            catch (Exception ex)
            {
                LogService.WriteToErrorLog(GetType().ToString(), "GetNormalizedCellData", "Error occurred while normalizing cell data: " + ex.Message, ex.StackTrace);
            }

            return cellData;
        }

        /// <summary>
        /// Puts the previous cycle's last row value, converted to the axis unit, at the front of
        /// newData, but only when that row lies within data.
        /// </summary>
        private void AddPreviousCycle(int cycleNumIndex, UHPCFile UHPCFile, string AxisUnit, List<double> newData, List<double> data)
        {
            if (cycleNumIndex - 1 >= 0 && UHPCFile.CycleColumnIndices[cycleNumIndex - 1].Count > 0)
            {
                if (data.Count > UHPCFile.CycleColumnIndices[cycleNumIndex - 1].Last().Key)
                {
                    newData.Insert(0, GlobalVariables.ConvertAxisValue(AxisUnit, data[(UHPCFile.CycleColumnIndices[cycleNumIndex - 1].Last().Key)], UHPCFile.Mass)); //get last cycle data step from previous cycle.
                }
            }
        }

        /// <summary>
        /// Point-data columns are chosen by the enum case, and summary requests go to
        /// getCycleSummaryData. Zeroed capacity reads the capacity column's zeroed view. An unknown
        /// type or a null file returns null, which GetCycleData turns into an empty result.
        /// </summary>
        public List<double> GetxData(bool ForSummary, int dataTypeNumber, UHPCFile UHPCFile)
        {
            if (UHPCFile != null)
            {
                if (ForSummary)
                {
                    return getCycleSummaryData(dataTypeNumber, UHPCFile);
                }
                else
                {
                    switch (dataTypeNumber)
                    {
                        case ((int)Enums.xDetails.RunTime):
                            return UHPCFile.RawColumns[4].DoubleData(); //Run Time
                        case ((int)Enums.xDetails.StepTime):
                            return UHPCFile.RawColumns[5].DoubleData(); //Step Time
                        case ((int)Enums.xDetails.Capacity):
                            return UHPCFile.RawColumns[8].DoubleData(); //Cumulative Capacity
                        case ((int)Enums.xDetails.Energy):
                            return UHPCFile.RawColumns[14].DoubleData(); //Energy
                        case ((int)Enums.xDetails.CumulativeEnergy):
                            return GetCumulativeEnergies(UHPCFile.RawColumns[14].DoubleData(), UHPCFile.RawColumns[17].IntegerData());
                        case ((int)Enums.xDetails.Voltage):
                            return UHPCFile.RawColumns[7].DoubleData(); //Voltage
                        case ((int)Enums.xDetails.CrossEnergy):
                            return UHPCFile.RawColumns[18].DoubleData(); //Cross Energy
                        case ((int)Enums.xDetails.Current):
                            return UHPCFile.RawColumns[6].DoubleData(); //Current
                        case ((int)Enums.xDetails.CrossCapacity):
                            return UHPCFile.RawColumns[9].DoubleData(); //Cross Capacity
                        case ((int)Enums.xDetails.dVdQ):
                            return UHPCFile.RawColumns[10].DoubleData(); //dV/dQ
                        case ((int)Enums.xDetails.dQdV):
                            return UHPCFile.RawColumns[11].DoubleData(); //dQ/dV
                        case ((int)Enums.xDetails.MinCapacity):
                            return UHPCFile.RawColumns[8].DoubleDataZeroed; // Zeroed-Capacity
                        case ((int)Enums.xDetails.Temperature):
                            return UHPCFile.RawColumns[12].DoubleData(); // Primary Temperature
                        case ((int)Enums.xDetails.LocalTemperature):
                            return UHPCFile.RawColumns[13].DoubleData(); // Circuit Temperature
                        case ((int)Enums.xDetails.ChamberTemperature):
                            return UHPCFile.RawColumns[16].DoubleData(); // Chamber Temperature
                        default:
                            return null;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Running sum of a per-cycle column. For example, [1,2,3] gives [1,3,6]. Null or empty
        /// input gives an empty list.
        /// </summary>
        public List<double> GetCumulativeCycleThroughputData(List<double> cycleData)
        {
            List<double> cumulativeCycleThroughput = new List<double>();

            if (cycleData == null || cycleData.Count == 0)
                return cumulativeCycleThroughput;

            double runningTotal = 0;

            foreach (double cycle in cycleData)
            {
                runningTotal += cycle;
                cumulativeCycleThroughput.Add(runningTotal);
            }

            return cumulativeCycleThroughput;
        }

        /// <summary>
        /// The energy column restarts within each step, so the first value of a step is added in
        /// full and later values in that step add only their increase. For example, steps [1,1,2,2]
        /// with energies [0.5,1.0,0.2,0.6] give 0.5, 1.0, 1.2, 1.6. Missing or mismatched inputs
        /// return null.
        /// </summary>
        public List<double> GetCumulativeEnergies(List<double> stepEnergies, List<int> stepNumbers)
        {
            try
            {

                List<double> cumulativeList = new List<double>();
                if (stepEnergies == null || stepEnergies.Count == 0 || stepNumbers == null || stepNumbers.Count == 0 || stepNumbers.Count != stepEnergies.Count)
                    return null;

                double runningTotal = 0;
                double lastEnergy = 0;
                double previousStepNumber = -1;

                for (int i = 0; i < stepEnergies.Count; i++)
                {
                    double currentEnergy = stepEnergies[i];

                    if (previousStepNumber != stepNumbers[i])    // first step number
                    {
                        runningTotal += currentEnergy;
                        lastEnergy = currentEnergy;
                    }
                    else
                    {
                        runningTotal += (currentEnergy - lastEnergy); //subtract difference of the last step number energy
                        lastEnergy = currentEnergy;
                    }

                    previousStepNumber = stepNumbers[i];
                    cumulativeList.Add(runningTotal);
                }

                return cumulativeList;
            }
            catch (Exception ex)
            {
                LogService.WriteToErrorLog(GetType().ToString(), "GetCumulativeEnergies", ex.Message, ex.StackTrace);
            }

            return null;

        }

        /// <summary>
        /// Maps each summary quantity to its column. The four throughput quantities are running
        /// sums of the per-cycle charge or discharge capacity and energy columns. Unlisted types
        /// return null.
        /// </summary>
        public List<double> getCycleSummaryData(int dataTypeNumber, UHPCFile UHPCFile)
        {
            switch (dataTypeNumber)
            {
                case ((int)Enums.CycleSummaryAxisType.Cyclenumber):
                    return UHPCFile.SumColumns[0].DoubleData(); //cycle number

                case ((int)Enums.CycleSummaryAxisType.RunTime):
                    return UHPCFile.SumColumns[1].DoubleData(); //Run Time at the cycle end

                case ((int)Enums.CycleSummaryAxisType.ChargeCap):
                    return UHPCFile.SumColumns[2].DoubleData(); //Charge capacity

                case ((int)Enums.CycleSummaryAxisType.DischargeCap):
                    return UHPCFile.SumColumns[3].DoubleData(); //Discharge capacity

                case ((int)Enums.CycleSummaryAxisType.CE):
                    return UHPCFile.SumColumns[4].DoubleData(); //Coulombic efficiency

                case ((int)Enums.CycleSummaryAxisType.CIE):
                    return UHPCFile.SumColumns[5].DoubleData(); //Coulombic inefficiency

                case ((int)Enums.CycleSummaryAxisType.ChargeEndPt):
                    return UHPCFile.SumColumns[7].DoubleData(); //Charge endpoint capacity

                case ((int)Enums.CycleSummaryAxisType.ChargeSlippage):
                    return UHPCFile.SumColumns[8].DoubleData(); //Charge slippage

                case ((int)Enums.CycleSummaryAxisType.DischargeEndPt):
                    return UHPCFile.SumColumns[10].DoubleData(); //Discharge endpoint capacity

                case ((int)Enums.CycleSummaryAxisType.DischargeSlippage):
                    return UHPCFile.SumColumns[11].DoubleData(); //Discharge slippage

                case ((int)Enums.CycleSummaryAxisType.IntraCycleFade):
                    return UHPCFile.SumColumns[13].DoubleData(); //Intra cycle capacity fade

                case ((int)Enums.CycleSummaryAxisType.AverageChargeV):
                    return UHPCFile.SumColumns[14].DoubleData(); //Average charge voltage

                case ((int)Enums.CycleSummaryAxisType.AverageDischargeV):
                    return UHPCFile.SumColumns[15].DoubleData(); //Average discharge voltage

                case ((int)Enums.CycleSummaryAxisType.DeltaV):
                    return UHPCFile.SumColumns[16].DoubleData(); //ΔV

                case ((int)Enums.CycleSummaryAxisType.EE):
                    return UHPCFile.SumColumns[17].DoubleData(); //Energy efficiency

                case ((int)Enums.CycleSummaryAxisType.ChargeE):
                    return UHPCFile.SumColumns[18].DoubleData(); //Charge energy

                case ((int)Enums.CycleSummaryAxisType.ChargeEnergyThroughput):
                    return GetCumulativeCycleThroughputData(UHPCFile.SumColumns[18].DoubleData());

                case ((int)Enums.CycleSummaryAxisType.DischargeE):
                    return UHPCFile.SumColumns[19].DoubleData(); //Discharge energy

                case ((int)Enums.CycleSummaryAxisType.DischargeEnergyThroughput):
                    return GetCumulativeCycleThroughputData(UHPCFile.SumColumns[19].DoubleData());

                case ((int)Enums.CycleSummaryAxisType.ChargeCapacityThroughput):
                    return GetCumulativeCycleThroughputData(UHPCFile.SumColumns[2].DoubleData());

                case ((int)Enums.CycleSummaryAxisType.DischargeCapacityThroughput):
                    return GetCumulativeCycleThroughputData(UHPCFile.SumColumns[3].DoubleData());

                case ((int)Enums.CycleSummaryAxisType.ChargeFade):
                    return UHPCFile.SumColumns[29].DoubleData(); //Charge capacity fade

                case ((int)Enums.CycleSummaryAxisType.DischargeFade):
                    return UHPCFile.SumColumns[30].DoubleData(); //Discharge capacity fade

                case ((int)Enums.CycleSummaryAxisType.DischargeCapacityRetention):
                    return UHPCFile.SumColumns[31].DoubleData();
                default:
                    return null;
            }
        }

        /// <summary>
        /// Same mapping as GetxData for the Y enum values. Unlike GetxData there is no null check
        /// on the file.
        /// </summary>
        public List<double> GetyData(bool ForSummary, int dataTypeNumber, UHPCFile UHPCFile)
        {
            if (ForSummary)
            {

                return getCycleSummaryData(dataTypeNumber, UHPCFile);
            }
            switch (dataTypeNumber)
            {
                case ((int)Enums.yDetails.RunTime):
                    return UHPCFile.RawColumns[4].DoubleData(); //Run Time
                case ((int)Enums.yDetails.StepTime):
                    return UHPCFile.RawColumns[5].DoubleData(); //Step Time
                case ((int)Enums.yDetails.Capacity):
                    return UHPCFile.RawColumns[8].DoubleData(); //Cumulative Capacity
                case ((int)Enums.yDetails.Energy):
                    return UHPCFile.RawColumns[14].DoubleData(); //Energy
                case ((int)Enums.yDetails.CumulativeEnergy):
                    return GetCumulativeEnergies(UHPCFile.RawColumns[14].DoubleData(), UHPCFile.RawColumns[17].IntegerData());
                case ((int)Enums.yDetails.Voltage):
                    return UHPCFile.RawColumns[7].DoubleData(); //Voltage
                case ((int)Enums.yDetails.CrossEnergy):
                    return UHPCFile.RawColumns[18].DoubleData(); //Cross Energy
                case ((int)Enums.yDetails.Current):
                    return UHPCFile.RawColumns[6].DoubleData(); //Current
                case ((int)Enums.yDetails.CrossCapacity):
                    return UHPCFile.RawColumns[9].DoubleData(); //Cross Capacity
                case ((int)Enums.yDetails.dVdQ):
                    return UHPCFile.RawColumns[10].DoubleData(); //dV/dQ
                case ((int)Enums.yDetails.dQdV):
                    return UHPCFile.RawColumns[11].DoubleData(); //dQ/dV
                case ((int)Enums.yDetails.MinCapacity):
                    return UHPCFile.RawColumns[8].DoubleDataZeroed; // Zeroed-Capacity
                case ((int)Enums.yDetails.Temperature):
                    return UHPCFile.RawColumns[12].DoubleData(); // Primary Temperature
                case ((int)Enums.yDetails.LocalTemperature):
                    return UHPCFile.RawColumns[13].DoubleData(); // Circuit Temperature
                case ((int)Enums.yDetails.ChamberTemperature):
                    return UHPCFile.RawColumns[16].DoubleData(); // Chamber Temperature
                default:
                    return null;
            }
        }

        /// <summary>
        /// Resets to the point-data defaults and redraws every file. Assigning the selections also
        /// clears normalization for both axes. The Summary value at call time is passed through, so
        /// callers set it first. ResetZoom runs even while initializeLock is held.
        /// </summary>
        public void CellDataInit()
        {
            if (!MainWindow.initializeLock)
            {
                ClearGroupDisplay();
                XAxis = XAxisNonSummaryDefault;
                YAxis = YAxisNonSummaryDefault;
                SelectedXValue = GlobalVariables.getxDetailsValue(XAxisNonSummaryDefault);
                SelectedYValue = GlobalVariables.getyDetailsValue(YAxisNonSummaryDefault);
                AddBatchSeriesData(Summary, (int)GlobalVariables.getxDetailsValue(XAxis), (int)GlobalVariables.getyDetailsValue(YAxis), MainWindow.UHPCFileList.ToList());
            }
            ResetZoom();
        }
        /// <summary>
        /// Resets to the summary defaults and redraws. Group statistics are not cleared here, so
        /// with them on, AddBatchSeriesData sends the work to the group path.
        /// </summary>
        public void CycleDataInit()
        {
            if (!MainWindow.initializeLock)
            {
                XAxis = XAxisSummaryDefault;
                YAxis = YAxisSummaryDefault;
                SelectedXValue = GlobalVariables.getCycleSummaryEnumValueFromString(XAxisSummaryDefault);
                SelectedYValue = GlobalVariables.getCycleSummaryEnumValueFromString(YAxisSummaryDefault);
                AddBatchSeriesData(Summary, (int)GlobalVariables.getCycleSummaryEnumValueFromString(XAxis), (int)GlobalVariables.getCycleSummaryEnumValueFromString(YAxis), MainWindow.UHPCFileList.ToList());
            }
            ResetZoom();
        }

        /// <summary>
        /// Group mode keeps the chosen Y quantity but fixes X to cycle number, refreshes the title
        /// text and redraws the group series.
        /// </summary>
        public void GroupCycleDataInit()
        {
            if (!MainWindow.initializeLock)
            {
                XAxis = "Cycle Number";
                SelectedXValue = GlobalVariables.getCycleSummaryEnumValueFromString("Cycle Number");
                UpdateNormalizingDisplayString();
                AddGroupStatisticsSeriesData(Summary, (int)GlobalVariables.getCycleSummaryEnumValueFromString(XAxis),
                    (int)GlobalVariables.getCycleSummaryEnumValueFromString(YAxis));
            }
            ResetZoom();
        }

        /// <summary>
        /// Keeps the derived display properties in step with the model and redraws when group
        /// statistics are switched on or off. Switching off removes the group series and brings the
        /// per-file series back.
        /// </summary>
        private void PVMModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(PVMModel.ShowGroupStatistics) ||
                e.PropertyName == nameof(PVMModel.GroupStatisticsConfig))
            {
                OnPropertyChanged(nameof(XAxisDisplay));
                OnPropertyChanged(nameof(ShowCycleButtons));

                if (e.PropertyName == nameof(PVMModel.GroupStatisticsConfig))
                {

                    if (pVMModel?.GroupStatisticsConfig != null)
                    {
                        // Removing before adding leaves exactly one subscription on the current
                        // config, even if this event fires repeatedly.
                        pVMModel.GroupStatisticsConfig.PropertyChanged -= GroupStatisticsConfig_PropertyChanged;
                        pVMModel.GroupStatisticsConfig.PropertyChanged += GroupStatisticsConfig_PropertyChanged;
                    }
                }

                if (e.PropertyName == nameof(PVMModel.ShowGroupStatistics))
                {
                    // Update X-axis labels visibility
                    UpdateXAxisLabelsVisibility();

                    if (pVMModel.ShowGroupStatistics)
                    {
                        GroupCycleDataInit();
                    }
                    else
                    {
                        ClearAllGroupSeries();
                        ResetSeriesData();
                        ResetZoom();
                    }
                }
            }
        }

        /// <summary>
        /// A change of analysis type or target cycle changes how groups are drawn, so the group
        /// series are rebuilt while summary group mode is active. The property names are compared
        /// as literal strings and must match the config's notifications.
        /// </summary>
        private void GroupStatisticsConfig_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "AnalysisType" ||
                e.PropertyName == "CycleNumber")
            {
                OnPropertyChanged(nameof(XAxisDisplay));
                OnPropertyChanged(nameof(ShowCycleButtons));

                if (e.PropertyName == "AnalysisType")
                {
                    UpdateXAxisLabelsVisibility();
                }

                if (Summary && pVMModel.ShowGroupStatistics)
                {
                    ResetSeriesData();
                }
            }
        }

        /// <summary>
        /// Releases everything in dependency order: stop the timer and unhook its tick first so no
        /// pop-up fires during teardown, then detach the chart handlers, clear the series,
        /// annotations and axes, and dispose the chart. Setting pVMModel to null runs its setter,
        /// which unhooks the model handlers.
        /// </summary>
        protected override void OnDisposing()
        {
            try
            {
                // Stop timers first
                if (hoverOverTimer != null)
                {
                    hoverOverTimer.Stop();
                    hoverOverTimer.Tick -= dispatcherTimer_Tick; // Remove event handler
                    hoverOverTimer = null;
                }

                // Clear plot resources
                if (PlotModel != null)
                {
                    PlotModel.MouseMove -= PlotModel_MouseMove;
                    PlotModel.ChartMessage -= PlotModel_ChartMessage;

                    // Clear all series and collections
                    if (PlotModel.ViewXY != null)
                    {
                        // Clear line series
                        if (PlotModel.ViewXY.PointLineSeries != null)
                        {
                            foreach (var series in PlotModel.ViewXY.PointLineSeries)
                            {
                                if (series != null)
                                {
                                    series.Clear();
                                }
                            }
                            PlotModel.ViewXY.PointLineSeries.Clear();
                        }

                        // Clear annotations
                        if (PlotModel.ViewXY.Annotations != null)
                        {
                            PlotModel.ViewXY.Annotations.Clear();
                        }

                        // Clear axes
                        if (PlotModel.ViewXY.XAxes != null)
                        {
                            PlotModel.ViewXY.XAxes.Clear();
                        }

                        if (PlotModel.ViewXY.YAxes != null)
                        {
                            PlotModel.ViewXY.YAxes.Clear();
                        }
                    }

                    // Dispose of the LightningChart control itself
                    PlotModel?.Dispose();
                    PlotModel = null;
                }

                // Clear context menu
                if (contextMenu != null)
                {
                    contextMenu.Items.Clear();
                    contextMenu = null;
                }

                // Clear state variables
                isContextMenuDisplaying = false;
                openingHoverOver = false;

                // Clear view model
                pVMModel = null;
            }
            catch (Exception ex)
            {
                LogService.WriteToErrorLog(GetType().ToString(), "OnDisposing", ex.Message, ex.StackTrace);
            }

            // This sits outside the try, so the base cleanup runs even when part of the teardown
            // above has thrown and been logged.
            base.OnDisposing();
        }
    }
}
