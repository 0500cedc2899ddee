namespace CyreNia.ViewModel
{
    using GalaSoft.MvvmLight.Messaging;
    using ElvaRo.WPF.Charting.SeriesXY;
    using ElvaRo.WPF.Charting.Views.ViewXY;
    using Model;
    using Services;
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Input;
    using static Properties.Settings;

    /// <summary>
    /// Layout and logic for View Drive Profiles
    /// </summary>
    public class CreateChartManager : MyViewModelBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public CreateChartManager(IDataService dataService, IDialogService dialogService)
            : base(dataService, dialogService)
        {
            // Load runs before any handler is attached, so a recorded-point change or axis message
            // can never reach a chart that does not exist yet.
            Load();
            dataService.RecordedPoints.CollectionChanged += RecordedPoints_CollectionChanged;
            Messenger.Default.Register<AxisMaxSpeedChangedMessage>(this, AxisMaxSpeedChanged);
            Messenger.Default.Register<AxisMaxTorqueChangedMessage>(this, AxisMaxTorqueChanged);
        }

        /// <summary>
        /// The chart shown by this manager.
        /// </summary>
        private RecordChart createChart;

        /// <summary>
        /// Gets the chart shown by this manager.
        /// </summary>
        public RecordChart CreateChart
        {
            get
            {
                return this.createChart;
            }

            private set
            {
                this.Set<RecordChart>(ref this.createChart, value);
            }
        }

        /// <summary>
        /// Axis of the selected profile
        /// </summary>
        private Axis selectedProfileAxis;

        /// <summary>
        /// Gets the selected profile Axis
        /// </summary>
        public Axis SelectedProfileAxis
        {
            get
            {
                return this.selectedProfileAxis;
            }

            private set
            {
                this.Set<Axis>(ref this.selectedProfileAxis, value);
            }
        }

        /// <summary>
        /// The selected profile.
        /// </summary>
        private Profile selectedProfile;

        /// <summary>
        /// Gets the selected profile.
        /// </summary>
        public Profile SelectedProfile
        {
            get
            {
                return this.selectedProfile;
            }

            private set
            {
                this.Set<Profile>(ref this.selectedProfile, value);
            }
        }

        private Show selectedShow;

        /// <summary>
        /// Gets the selected profiles show
        /// </summary>
        public Show SelectedShow
        {
            get
            {
                return this.selectedShow;
            }
            private set
            {
                this.Set<Show>(ref this.selectedShow, value);
            }
        }
        /// <summary>
        /// Selected project
        /// </summary>
        private Project selectedProject;


        public Modes Mode
        {
            set
            {
                if (value == Modes.Create)
                {
                    this.CreateChart.inCreate = true;
                }
                else
                {
                    createChart.inCreate = false;
                }
            }
        }
        /// <summary>
        /// Called when manager is no longer in use	
        /// </summary>
        public override void Cleanup()
        {
            try
            {
                Unload();

                if (this.CreateChart != null)
                {
                    this.createChart.Dispose();
                    this.createChart = null;
                }

                dataService.RecordedPoints.CollectionChanged -= RecordedPoints_CollectionChanged;

                base.Cleanup();
            }
            catch (Exception)
            {
            }
        }

        protected override void SelectedProjectChanged()
        {
            Unload();
            Load();
        }

        /// <summary>
        /// Loads chart
        /// </summary>
        public void Load()
        {
            Unload();

            this.selectedProject = dataService.SelectedProject;
            this.CreateChart = new RecordChart();
            // Only cursor 0 is wired here, and Unload detaches the same two handlers from cursor
            // 0, so any other cursor on the chart gets no clamping or start-time update.
            CreateChart.Chart.ViewXY.LineSeriesCursors[0].PositionChanged += cursor_PositionChanged;
            CreateChart.Chart.ViewXY.LineSeriesCursors[0].DraggedByUser += Cursor_DraggedByUser;
        }

        private void Cursor_DraggedByUser(object sender, MouseEventArgs e)
        {
            ViewXY v = CreateChart.Chart.ViewXY;
            if (v.LineSeriesCursors[0].ValueAtXAxis < 0)
            {
                v.LineSeriesCursors[0].ValueAtXAxis = 0;
            }
            if (v.LineSeriesCursors[0].ValueAtXAxis > v.XAxes[0].Maximum)
            {
                v.LineSeriesCursors[0].ValueAtXAxis = v.XAxes[0].Maximum;
            }
            // The cursor is clamped to the axis first even without a show, but the start time is
            // only pushed to the data service when a show is selected.
            if (selectedShow == null)
            {
                return;
            }
            // The cursor position is multiplied by 1000 and rounded to an int, so 2.3456 on the X
            // axis gives a start time of 2346.
            int val = Convert.ToInt32(Math.Round(this.CreateChart.Chart.ViewXY.LineSeriesCursors[0].ValueAtXAxis * 1000));
            dataService.StartTime = val;
        }

        /// <summary>
        /// Keeps the cursor within range and updates the chart to its position.
        /// </summary>
        private void cursor_PositionChanged(object sender, PositionChangedEventArgs e)
        {
            // Rendering for this move is cancelled; UpdateCursor below takes care of refreshing
            // the chart for the new position.
            e.CancelRendering = true;
            if (selectedShow != null)
            {
                // With a show selected, the show's MaxX caps the cursor instead of the axis
                // maximum, and values below zero are not clamped on this path.
                if (e.NewValue > selectedShow.MaxX)
                {
                    e.Cursor.ValueAtXAxis = selectedShow.MaxX;
                }
            }
            else if (e.NewValue > CreateChart.Chart.ViewXY.XAxes[0].Maximum)
            {
                e.Cursor.ValueAtXAxis = CreateChart.Chart.ViewXY.XAxes[0].Maximum;
            }
            // This passes e.NewValue, not the clamped cursor value, so after a clamp the chart is
            // updated for the position as requested.
            createChart.UpdateCursor(e.NewValue);
        }
        /// <summary>
        /// Cleans up chart
        /// </summary>
        public void Unload()
        {
            //remove chart
            if (createChart != null)
            {
                // Handlers are detached before Dispose so the disposed chart's cursor holds no
                // reference back to this manager.
                CreateChart.Chart.ViewXY.LineSeriesCursors[0].PositionChanged -= cursor_PositionChanged;
                CreateChart.Chart.ViewXY.LineSeriesCursors[0].DraggedByUser -= Cursor_DraggedByUser;
                createChart.Dispose();
                createChart = null;
            }

            //remove property changed handlers
            selectedProject = null;
            // Handlers come off the old show's profiles here too, as the next show change will
            // not see the old show once the field is cleared.
            if (selectedShow != null)
            {
                foreach (Profile p in selectedShow.Profiles)
                {
                    p.PropertyChanged -= ProfilePropertyChanged;
                    p.RecordedSample.PropertyChanged -= ProfilePropertyChanged;
                }
            }
            selectedShow = null;
            if (SelectedProfile != null)
            {
                // These four detachments match the four attachments in SelectedProfileChanged and
                // must be kept in step with them.
                SelectedProfile.PropertyChanged -= ProfilePropertyChanged;
                SelectedProfile.Fis.PropertyChanged -= ProfilePropertyChanged;
                SelectedProfile.RecordedSample.PropertyChanged -= ProfilePropertyChanged;
                SelectedProfile.Axis.AxisProperties.PropertyChanged -= AxisPropertyChanged;
                SelectedProfile = null;
            }
        }

        /// <summary> 
        /// Checks that the tab shows the selected show
        /// </summary>
        public void EnsureShowLoaded()
        {
            Show s = dataService.SelectedShow;
            if (s == null || CreateChart == null)
            {
                return;
            }
            // If every profile of the show is already on the chart, nothing is reloaded; an empty
            // profile list also counts as loaded.
            if (s.Profiles.All(p => CreateChart.HasProfile(p.Id)))
            {
                return;
            }
            CreateChart.UnLoad();
            CreateChart.LoadShow(s);
        }

        /// <summary>
        /// Sets max x of charts and the ThresholdLines
        /// </summary>
        public void Reset()
        {
            // This throws if the chart has been unloaded, as createChart is null after Unload or
            // Cleanup.
            createChart.SetRanges(dataService.SelectedShow);
        }

        /// <summary>
        /// Recieves the AxisMaxSpeedChangedMessage and applies changes to current profile
        /// </summary>
        /// <param name="msg"></param>
        public void AxisMaxSpeedChanged(AxisMaxSpeedChangedMessage msg)
        {
            if (selectedProfile == null)
            {
                return;
            }
            // Values that are about equal are ignored, so a message that comes back from this
            // view's own change does not set the property again.
            if (Utilities.AboutEqual(SelectedProfile.Axis.AxisProperties.MaxSpeed, msg.Content))
            {
                return;
            }
            SelectedProfile.Axis.AxisProperties.MaxSpeed = msg.Content;
        }
        /// <summary>
        /// Recieves the AxisMaxTorqueChangedMessage and applies changes to current profile
        /// </summary>
        /// <param name="msg"></param>
        public void AxisMaxTorqueChanged(AxisMaxTorqueChangedMessage msg)
        {
            if (selectedProfile == null)
            {
                return;
            }
            if (Utilities.AboutEqual(SelectedProfile.Axis.AxisProperties.MaxTorque, msg.Content))
            {
                return;
            }
            SelectedProfile.Axis.AxisProperties.MaxTorque = msg.Content;
        }

        /// <summary>
        /// Called when the selected show changes so doesn't double load
        /// </summary>
        protected override void SelectedShowChanged()
        {
            // Nothing happens before Load has run or after Unload, because both the project and
            // the chart are needed.
            if (selectedProject == null || createChart == null)
            {
                return;
            }
            if (SelectedShow != null)
            {
                // Handlers come off the old show's profiles before SelectedShow is replaced, or
                // the old profiles would keep pushing updates to this chart.
                foreach (Profile p in SelectedShow.Profiles)
                {
                    p.PropertyChanged -= ProfilePropertyChanged;
                    p.RecordedSample.PropertyChanged -= ProfilePropertyChanged;
                }
                CreateChart.UnLoad();
            }
            SelectedShow = dataService.SelectedShow;
            if (SelectedShow != null)
            {
                foreach (Profile p in SelectedShow.Profiles)
                {
                    p.PropertyChanged += ProfilePropertyChanged;
                    p.RecordedSample.PropertyChanged += ProfilePropertyChanged;
                }
                CreateChart.LoadShow(SelectedShow);
            }
        }
        /// <summary>
        /// Called when the selected profile changes
        /// </summary>
        protected override void SelectedProfileChanged()
        {
            // The chart is unloaded before anything else, even when the new profile is null, so
            // clearing the selection leaves the chart empty.
            CreateChart.UnLoad();
            if (SelectedProfile != null)
            {
                SelectedProfile.PropertyChanged -= ProfilePropertyChanged;
                SelectedProfile.Fis.PropertyChanged -= ProfilePropertyChanged;
                SelectedProfile.RecordedSample.PropertyChanged -= ProfilePropertyChanged;
                SelectedProfile.Axis.AxisProperties.PropertyChanged -= AxisPropertyChanged;
            }
            SelectedProfile = dataService.SelectedProfile;
            if (dataService.SelectedProfile != null)
            {
                SelectedProfile.PropertyChanged += ProfilePropertyChanged;
                SelectedProfile.Fis.PropertyChanged += ProfilePropertyChanged;
                SelectedProfile.RecordedSample.PropertyChanged += ProfilePropertyChanged;
                SelectedProfile.Axis.AxisProperties.PropertyChanged += AxisPropertyChanged;
                CreateChart.LoadProfile(dataService.SelectedProfile);
                // This uses the selectedShow field, which may still be null if no show change has
                // been handled yet.
                CreateChart.SetRanges(selectedShow);
            }
        }

        /// <summary>
        /// Reloads axis when it is changed.
        /// </summary>
        private void AxisPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (selectedProfile == null)
            {
                return;
            }
            // Only MaxSpeed and MaxTorque redraw anything; other axis property changes are
            // ignored.
            switch (args.PropertyName)
            {
                case "MaxSpeed":
                    createChart.LoadSpeedThreshold(selectedProfile);
                    createChart.SetSpeedRange();
                    break;
                case "MaxTorque":
                    createChart.LoadTorqueThreshold(selectedProfile);
                    createChart.SetTorqueRange();
                    break;
            }
        }

        private void ProfilePropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            Profile p;
            if (sender is Profile)
            {
                // A Profile or a RecordedSample resolves to its own profile, while any other
                // sender, such as Fis, falls back to the currently selected profile.
                p = sender as Profile;
            }
            else if (sender is RecordedSample)
            {
                p = (sender as RecordedSample).Parent;
            }
            else
            {
                p = dataService.SelectedProfile;
            }
            if (args == null || p == null || SelectedShow == null)
            {
                return;
            }

            switch (args.PropertyName)
            {
                // Fis and RecordedSample reload data, so the ranges are set again; spline and
                // visibility changes leave the ranges alone.
                case "Fis":
                    createChart.LoadAllFisData(p);
                    createChart.SetRanges(SelectedShow);
                    break;
                case "RecordedSample":
                    createChart.LoadAllRecordedData(p);
                    createChart.SetRanges(SelectedShow);
                    break;
                case "SplineSource":
                    createChart.LoadProfileSplineData(p);
                    break;
                case "Show":
                case "ShowSpline":
                case "ShowTorque":
                case "ShowMarkers":
                case "ShowSpeed":
                    createChart.UpdateVisibililty(p);
                    break;
                case "MarkerInterval":
                    createChart.LoadAllFisData(p);
                    break;
            }
        }
        private void RecordedPoints_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Reset:
                    CreateChart.UpdateEditChart(dataService.RecordedPoints);
                    return;
                case NotifyCollectionChangedAction.Replace:
                    // Only the first new item is applied, so the grid is expected to replace one
                    // point at a time.
                    CreateChart.ChangeEditValue(e.NewStartingIndex, ((DataGridPoint)e.NewItems[0]).Y);
                    return;
            }
        }
        /// <summary>
        /// Triggered when the user changes X values in the datagrid
        /// </summary>
        /// <param name="changedList">changed points</param>
        public void ChangeRecordedSelection(List<DataGridPoint> changedList)
        {
            // The chart's Updating flag wraps the change so the edit takes effect as a single
            // update.
            CreateChart.Updating = true;
            CreateChart.ChangeEditSelection(changedList);
            CreateChart.Updating = false;
        }
        /// <summary>
        /// Hides the speed and torque axes while recorded data is edited
        /// </summary>
        public void StartRecordEditing()
        {
            if (SelectedProfile == null)
            {
                return;
            }
            CreateChart.Updating = true;
            CreateChart.ShowSpeedAxis = false;
            CreateChart.ShowTorqueAxis = false;
            CreateChart.Updating = false;

        }
        /// <summary>
        /// Reloads the UI to contain the full show.
        /// </summary>
        public void StopRecordEditing()
        {
            if (SelectedProfile == null)
            {
                return;
            }
            CreateChart.Updating = true;
            CreateChart.ClearEditGraph();
            CreateChart.DeleteEditGraph();
            CreateChart.ShowSpeedAxis = true;
            CreateChart.ShowTorqueAxis = true;
            if (selectedProfile != null)
            {
                CreateChart.LoadAllRecordedData(selectedProfile);
            }
            if (selectedShow != null)
            {
                CreateChart.SetRanges(selectedShow);
            }
            CreateChart.Updating = false;
        }
        #region Edit Graph
        /// <summary>
        /// Starts editing the recorded graph
        /// </summary>
        /// <param name="p">Profile containing the recorded data</param>
        /// <param name="isSpeed">true if its the speed else its torque</param>
        /// <returns>true is a recorded sample is present else false</returns>
        public bool StartEditing(Profile p, bool isSpeed)
        {
            // This makes sure the show is on the chart before the edit graph is created from
            // dataService.RecordedPoints for profile p.
            EnsureShowLoaded();
            return createChart.CreateEditGraph(dataService.RecordedPoints, isSpeed, p.Id);
        }

        /// <summary>
        /// Removes the edit graph
        /// </summary>
        public void StopEditing()
        {
            createChart.DeleteEditGraph();
            // Running the show-change logic again reloads the full show onto the chart in place of
            // the edit graph.
            SelectedShowChanged();
        }
        #endregion
    }
    /// <summary>
    /// Palette for visualization of file data and identified critical points in a XAxisChart.
    /// </summary>
    public class ThresholdPalette : ElvaRo.WPF.Charting.ValueRangePalette, IDisposable
    {
        /// <summary>
        /// Chart instance for the palette
        /// </summary>
        private readonly ElvaRo.WPF.Charting.LightningChart chart;

        /// <summary>
        /// The owner trigger of the threshold to work off
        /// </summary>
        private ThresholdLine trigger;

        /// <summary>
        /// Existing series instance for which to provide threshold visualization.
        /// </summary>
        private readonly ElvaRo.WPF.Charting.IChartNode owner;

        /// <summary>
        /// Constructor for ThresholdPalette definition.
        /// </summary>
        public ThresholdPalette(ElvaRo.WPF.Charting.LightningChart chart, ThresholdLine trigger, ElvaRo.WPF.Charting.IChartNode owner)
            : base(owner)
        {
            this.chart = chart;
            this.trigger = trigger;
            this.owner = owner;

            // The palette follows the threshold line through this handler, which Dispose removes
            // again.
            this.trigger.Trigger.ValueChanged += trigger_ValueChanged;

            Initialize();
        }

        protected override void Dispose(bool disposing)
        {
            // Managed cleanup only runs when disposing is true; a finalizer call stops after the
            // base class.
            base.Dispose(disposing);
            if (!disposing)
            {
                return;
            }
            if (this.trigger.Trigger != null)
            {
                this.trigger.Trigger.ValueChanged -= trigger_ValueChanged;
            }
            if (this.Steps != null)
            {
                this.Steps.ForEach(v => v.Dispose());
                this.Steps.Clear();
            }
        }

        /// <summary>
        /// Triggered when the value level changes
        /// </summary>
        private void trigger_ValueChanged(object sender, ElvaRo.WPF.Charting.SeriesXY.ValueChangedEventArgs e)
        {
            Update(e.NewValue);
        }

        /// <summary>
        /// Initializes the PaletteStep steps in this ThresholdPalette.
        /// </summary>
        private void Initialize()
        {
            // BeginUpdate and EndUpdate bracket the rebuild so the chart redraws once rather than
            // for each step.
            this.chart.BeginUpdate();
            foreach (ElvaRo.WPF.Charting.PaletteStep p in this.Steps)
            {
                p.Dispose();
            }
            this.Steps.Clear();

            // upper step
            this.Steps.Add(new ElvaRo.WPF.Charting.PaletteStep(this, Utilities.ConvertColour(Default.OverThreshold), 0));
            // lower step
            this.Steps.Add(new ElvaRo.WPF.Charting.PaletteStep(this, ((ElvaRo.WPF.Charting.SeriesXY.SampleDataSeries)owner).LineStyle.Color, 0));

            // upper step
            this.Steps.Add(new ElvaRo.WPF.Charting.PaletteStep(this, Utilities.ConvertColour(Default.OverThreshold), 0));
            //type of palette
            this.Type = ElvaRo.WPF.Charting.PaletteType.Uniform;

            //update display
            this.chart.EndUpdate();
        }

        /// <summary>
        /// Changes series display according to the threshold.
        /// </summary>
        public void Update(double threshold)
        {
            this.chart.BeginUpdate();
            // For threshold 50, MinValue is -60 and the step maxima are -50, 50 and 60, so the
            // band from -50 to 50 is drawn normally and values outside it get the over-threshold
            // colour.
            this.MinValue = -threshold - 10;

            // change colors for the approapriate steps
            this.Steps[0].MaxValue = this.MinValue + 10;

            // first threshold
            this.Steps[1].MaxValue = threshold;

            // second threshold
            this.Steps[2].MaxValue = threshold + 10;

            this.chart.EndUpdate();
        }
    }

    /// <summary>
    /// The threshold a <see cref="ThresholdPalette"/> follows: its level is the Trigger line, whose
    /// ValueChanged the palette handles. Written from ThresholdPalette, its only user.
    /// </summary>
    public class ThresholdLine
    {
        public ElvaRo.WPF.Charting.SeriesXY.ConstantLine Trigger { get; set; }
    }
}
