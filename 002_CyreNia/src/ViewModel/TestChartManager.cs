/*
 * Builds a three-row WPF grid holding position, speed and torque charts that share one chart
 * manager, and keeps their Y-axis segments in step with a list of test profiles. Load subscribes
 * to each profile's selection and segment-visibility events, adds one axis segment per chart for
 * every enabled and selected profile, and aligns the X ranges; the event handlers then add or
 * remove segments as selection changes. After such changes UpdateGrid collapses each row whose
 * chart has no visible segment and has every profile renumber its segments. Chart changes are
 * bracketed by Updating set to true and then false, and Dispose unloads before disposing the
 * charts and finally the manager.
 */
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.ChartManager;
using CyreNia.Localization;
using CyreNia.Model;
using CyreNia.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace CyreNia.ViewModel {
    public class TestChartManager : MyViewModelBase, IDisposable {
        private static string[] _propertyMap = new[] { "ShowFixed", "ShowRecord", "ShowSpline", "RunGraph", "RunSpeed", "RunTorque" };

        /// <summary>
        /// Shared by all three charts; it must exist before CreateCharts, because each TestChart is
        /// constructed with it.
        /// </summary>
        private ElvaRo.WPF.Charting.ChartManager.ChartManager chartManager;
        private Grid gridChart;
        private TestChart chartPosition;
        private TestChart chartSpeed;
        private TestChart chartTorque;

        /// <summary>
        /// The currently loaded profiles, or null when nothing is loaded; UpdateGrid does nothing
        /// while this is null.
        /// </summary>
        private List<TestProfileViewModel> profiles;

        /// <summary>
        /// Kept so DisplayRow can resize rows later; position, speed and torque start at 2, 1 and 1
        /// star, so position gets half the height when all three show.
        /// </summary>
        private RowDefinition rowPosition;
        private RowDefinition rowSpeed;
        private RowDefinition rowTorque;

        #region Constructors

        public TestChartManager(IDataService dataService, IDialogService dialogService) :
            base(dataService, dialogService) {
            chartManager = new ElvaRo.WPF.Charting.ChartManager.ChartManager();
            chartManager.Name = "chartManager";
            chartManager.MemoryGarbageCollecting = true;
            // The grid must be created first, since CreateCharts adds each chart to its children.
            CreateGrid();
            CreateCharts();
        }

        #endregion

        #region Public Properties

        public Grid GridChart {
            get { return gridChart; }
            private set { Set(ref gridChart, value); }
        }

        public TestChart ChartSpeed {
            get { return chartSpeed; }
            private set { Set(ref chartSpeed, value); }
        }

        public TestChart ChartTorque {
            get { return chartTorque; }
            private set { Set(ref chartTorque, value); }
        }

        /// <summary>
        /// Write-only switch: true calls BeginUpdates and false calls EndUpdates on all three
        /// charts, and every method here sets it back to false after its changes.
        /// </summary>
        public bool Updating {
            set {
                if (value) {
                    chartPosition.BeginUpdates();
                    chartSpeed.BeginUpdates();
                    chartTorque.BeginUpdates();
                } else {
                    chartPosition.EndUpdates();
                    chartSpeed.EndUpdates();
                    chartTorque.EndUpdates();
                }
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Start and Stop differ only in the anti-alias level, 0 versus 4, applied to all three
        /// charts inside one Updating bracket.
        /// </summary>
        public void Start() {
            Updating = true;
            chartPosition.Chart.ChartRenderOptions.AntiAliasLevel = 0;
            chartSpeed.Chart.ChartRenderOptions.AntiAliasLevel = 0;
            chartTorque.Chart.ChartRenderOptions.AntiAliasLevel = 0;
            Updating = false;
        }

        public void Stop() {
            Updating = true;
            chartPosition.Chart.ChartRenderOptions.AntiAliasLevel = 4;
            chartSpeed.Chart.ChartRenderOptions.AntiAliasLevel = 4;
            chartTorque.Chart.ChartRenderOptions.AntiAliasLevel = 4;
            Updating = false;
        }

        /// <summary>
        /// A previous list is unloaded first so its handlers and segments do not stay attached.
        /// Every profile gets both handlers, even one not drawn now, so selecting it later adds its
        /// segments through Profile_OnSelectedChanged.
        /// </summary>
        public void Load(List<TestProfileViewModel> profiles, Show show) {
            Updating = true;
            if (this.profiles != null) {
                UnLoad();
            }
            this.profiles = profiles;
            if (this.profiles != null) {
                foreach (TestProfileViewModel profile in this.profiles) {
                    if (profile.IsEnabled && profile.IsSelected) {
                        AddProfile(profile);
                    }
                    profile.OnSelectedChanged += Profile_OnSelectedChanged;
                    profile.OnSegmentVisibilityChanged += Profile_OnSegmentVisibilityChanged;
                }
            }
            // Position takes 0 to show.MaxX and the other two copy its Minimum and Maximum; for
            // MaxX 120 all three X axes span 0 to 120. When show is null the previous ranges stay.
            if (show != null) {
                chartPosition.Chart.ViewXY.XAxes[0].SetRange(0, show.MaxX);
                chartTorque.Chart.ViewXY.XAxes[0].SetRange(chartPosition.Chart.ViewXY.XAxes[0].Minimum, chartPosition.Chart.ViewXY.XAxes[0].Maximum);
                chartSpeed.Chart.ViewXY.XAxes[0].SetRange(chartPosition.Chart.ViewXY.XAxes[0].Minimum, chartPosition.Chart.ViewXY.XAxes[0].Maximum);
            }
            UpdateGrid();
            Updating = false;
        }

        /// <summary>
        /// Detaches handlers and removes each profile's three segments, clearing the profile's
        /// references so UpdateGrid sees no visible segment.
        /// </summary>
        public void UnLoad() {
            Updating = true;
            if (profiles != null) {
                foreach (TestProfileViewModel profile in profiles) {
                    profile.OnSelectedChanged -= Profile_OnSelectedChanged;
                    profile.OnSegmentVisibilityChanged -= Profile_OnSegmentVisibilityChanged;
                    chartPosition.RemoveSegment(profile.SegmentPosition);
                    chartSpeed.RemoveSegment(profile.SegmentSpeed);
                    chartTorque.RemoveSegment(profile.SegmentTorque);
                    profile.SegmentPosition = null;
                    profile.SegmentSpeed = null;
                    profile.SegmentTorque = null;
                }
                // Runs before profiles is set to null, because UpdateGrid returns early on null;
                // with all segments cleared, every row collapses to 0 pixels.
                UpdateGrid();
            }
            profiles = null;
            Updating = false;
        }
        #endregion

        #region Event Handlers

        private void Profile_OnSegmentVisibilityChanged(object sender, EventArgs e) {
            UpdateGrid();
        }

        /// <summary>
        /// Senders that are not a TestProfileViewModel are ignored. An enabled and selected profile
        /// gets its segments; any other state removes them and clears the references.
        /// </summary>
        private void Profile_OnSelectedChanged(object sender, EventArgs args) {
            TestProfileViewModel profile = sender as TestProfileViewModel;
            if (profile == null) return;
            Updating = true;
            if (profile.IsEnabled && profile.IsSelected) {
                AddProfile(profile);
            } else {
                chartPosition.RemoveSegment(profile.SegmentPosition);
                chartSpeed.RemoveSegment(profile.SegmentSpeed);
                chartTorque.RemoveSegment(profile.SegmentTorque);
                profile.SegmentPosition = null;
                profile.SegmentSpeed = null;
                profile.SegmentTorque = null;
            }
            UpdateGrid();
            Updating = false;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Creates one AxisY per chart and stores each on the profile so removal and UpdateGrid can
        /// find it. Speed and torque ranges come from application settings, position from the
        /// profile's MinY and MaxY, and only the speed axis takes the profile's name and axis color
        /// as its title.
        /// </summary>
        private void AddProfile(TestProfileViewModel profile) {
            AxisY axisY;
            axisY = new AxisY(chartSpeed.View);
            axisY.SetRange(Properties.Settings.Default.ChartMinSpeed, Properties.Settings.Default.ChartMaxSpeed);
            chartSpeed.AddSegment(axisY);
            axisY.Title.Text = profile.Name;
            axisY.Title.Color = profile.Profile.Axis.Color;
            profile.SegmentSpeed = axisY;
            axisY = new AxisY(chartPosition.View);
            axisY.SetRange(profile.Profile.MinY, profile.Profile.MaxY);
            chartPosition.AddSegment(axisY);
            profile.SegmentPosition = axisY;
            axisY = new AxisY(chartTorque.View);
            axisY.SetRange(Properties.Settings.Default.ChartMinTorque, Properties.Settings.Default.ChartMaxTorque);
            chartTorque.AddSegment(axisY);
            profile.SegmentTorque = axisY;
        }

        /// <summary>
        /// A row is shown when at least one profile has a non-null, visible segment on that chart.
        /// For example, if only position segments are visible, the speed and torque rows drop to 0
        /// pixels and position fills the grid.
        /// </summary>
        private void UpdateGrid() {
            if (profiles == null) return;
            Updating = true;
            DisplayRow(chartPosition, rowPosition, 2, profiles.FirstOrDefault(x => x.SegmentPosition != null && x.SegmentPosition.Visible) != null);
            DisplayRow(chartSpeed, rowSpeed, 1, profiles.FirstOrDefault(x => x.SegmentSpeed != null && x.SegmentSpeed.Visible) != null);
            DisplayRow(chartTorque, rowTorque, 1, profiles.FirstOrDefault(x => x.SegmentTorque != null && x.SegmentTorque.Visible) != null);
            // Each profile recomputes its segment indexes after segments have been added or
            // removed.
            foreach (TestProfileViewModel profile in profiles) {
                profile.SetSegmentIndexes();
            }
            Updating = false;
        }

        /// <summary>
        /// Acts only when the chart's visibility actually changes; shown rows get starsize stars,
        /// hidden rows a fixed 0-pixel height.
        /// </summary>
        private void DisplayRow(TestChart chart, RowDefinition row, int starsize, bool display) {
            if (chart.IsVisible != display) {
                Updating = true;
                chart.IsVisible = display;
                row.Height = display ? new GridLength(starsize, GridUnitType.Star) :
                    new GridLength(0, GridUnitType.Pixel);
                Updating = false;
            }
        }

        #endregion
        #region Grid

        /// <summary>
        /// Assigns the field directly rather than the GridChart property, so Set is not called
        /// during construction.
        /// </summary>
        private void CreateGrid() {
            gridChart = new Grid {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch
            };
            rowPosition = new RowDefinition() { Height = new GridLength(2, GridUnitType.Star) };
            rowSpeed = new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) };
            rowTorque = new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) };
            gridChart.RowDefinitions.Add(rowPosition);
            gridChart.RowDefinitions.Add(rowSpeed);
            gridChart.RowDefinitions.Add(rowTorque);
        }

        #endregion

        #region Charts

        /// <summary>
        /// Each chart starts with an X range of 0 to the ChartTime setting until Load receives a
        /// show. Speed and torque are also published through their properties; the position chart
        /// is reachable only through the grid.
        /// </summary>
        private void CreateCharts() {
            chartPosition = new TestChart(chartManager) {
                Title = UIStrings.ChartTitlePosition
            };
            chartPosition.Chart.ViewXY.XAxes[0].SetRange(0, Properties.Settings.Default.ChartTime);
            Grid.SetRow(chartPosition.Chart, 0);
            Grid.SetColumn(chartPosition.Chart, 0);
            gridChart.Children.Add(chartPosition.Chart);

            chartSpeed = new TestChart(chartManager) {
                Title = UIStrings.ChartTitleSpeed
            };
            chartSpeed.Chart.ViewXY.XAxes[0].SetRange(0, Properties.Settings.Default.ChartTime);
            Grid.SetRow(chartSpeed.Chart, 1);
            Grid.SetColumn(chartSpeed.Chart, 0);
            gridChart.Children.Add(chartSpeed.Chart);
            ChartSpeed = chartSpeed;

            chartTorque = new TestChart(chartManager) {
                Title = UIStrings.ChartTitleTorque
            };
            chartTorque.Chart.ViewXY.XAxes[0].SetRange(0, Properties.Settings.Default.ChartTime);
            Grid.SetRow(chartTorque.Chart, 2);
            Grid.SetColumn(chartTorque.Chart, 0);
            gridChart.Children.Add(chartTorque.Chart);
            ChartTorque = chartTorque;
        }
        #endregion

        #region Dispose

        /// <summary>
        /// Standard dispose pattern; the finalizer is suppressed because all release work happens
        /// in Dispose(bool).
        /// </summary>
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing) {
            if (disposing) {
                // Unloads first, while the charts still exist, since UnLoad calls into all three
                // charts.
                UnLoad();
                if (gridChart != null) {
                    // Cleared through the GridChart property, so Set is called for the null value
                    // too.
                    GridChart.Children.Clear();
                    GridChart = null;
                }
                if (chartPosition != null) {
                    chartPosition.Dispose();
                    chartPosition = null;
                }
                if (chartSpeed != null) {
                    chartSpeed.Dispose();
                    chartSpeed = null;
                }
                if (chartTorque != null) {
                    chartTorque.Dispose();
                    chartTorque = null;
                }
                // The manager goes last, after the charts that were built with it are disposed and
                // its Charts list is emptied.
                if (chartManager != null) {
                    chartManager.Charts.Clear();
                    chartManager.Dispose();
                    chartManager = null;
                }
            }
        }

        /// <summary>
        /// Any exception from Dispose or base.Cleanup is swallowed; if Dispose throws, base.Cleanup
        /// is not reached.
        /// </summary>
        public override void Cleanup() {
            try {
                Dispose();
                base.Cleanup();
            } catch (Exception) { }
        }
        #endregion
    }
}
