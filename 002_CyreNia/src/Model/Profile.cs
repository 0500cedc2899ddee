namespace CyreNia.Model
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime.Serialization;
    using GalaSoft.MvvmLight;
    using ObservableObject = CyreNia.ObservableObject;
    using CommonServiceLocator;
    using CyreNia.Localization;
    using CyreNia.Services;
    using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

    /// <summary>
    /// A container for <see cref="Profile.Fis"/>
    /// </summary>
    public class FixedIntervalSampleMemento : IMemento, IEquatable<FixedIntervalSampleMemento>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FixedIntervalSampleMemento"/> class.
        /// </summary>
        /// <param name="series">the <see cref="FixedIntervalSample"/> to cache.</param>
        public FixedIntervalSampleMemento(FixedIntervalSample series)
        {
            Id = Guid.Empty;
            Frequency = series.Frequency;
            // ToArray takes a copy, so later edits to the series do not alter this snapshot.
            YValues = series.YValues.ToArray();
        }

        /// <summary>
        /// Gets the Id.
        /// </summary>
        public Guid Id { get; private set; }

        /// <summary>
        /// Gets the Frequency.
        /// </summary>
        public double Frequency { get; private set; }

        /// <summary>
        /// Gets YValues.
        /// </summary>
        public double[] YValues { get; private set; }

        /// <summary>
        /// Indicates whether the current <see cref="FixedIntervalSampleMemento"/> is equal to another <see cref="FixedIntervalSample"/> object.
        /// </summary>
        /// <param name="other">An object to compare with this object.</param>
        /// <returns>true if the current object is equal to the other parameter; otherwise, false.</returns>
        public bool Equals(FixedIntervalSampleMemento other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Frequency must match exactly, while sample values are compared through
            // Utilities.AboutEqual.
            if (!Frequency.Equals(other.Frequency) || YValues.Length != other.YValues.Length)
            {
                return false;
            }

            for (var i = 0; i < YValues.Length; i++)
            {
                if (i >= other.YValues.Length)
                {
                    continue;
                }

                if (!Utilities.AboutEqual(YValues[i], other.YValues[i]))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <returns>
        /// true if the specified object  is equal to the current object; otherwise, false.
        /// </returns>
        /// <param name="obj">The object to compare with the current object. </param>
        /// <filterpriority>2</filterpriority>
        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Exact type match, so an instance of a derived type never equals a base instance.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((FixedIntervalSampleMemento)obj);
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override int GetHashCode() => ((Id.GetHashCode() * 397) ^ Frequency.GetHashCode()) * 397 ^ (YValues != null ? YValues.GetHashCode() : 0);
    }

    public class ProfileMemento : IMemento, IEquatable<ProfileMemento>
    {
        public ProfileMemento(Profile profile)
        {
            Id = profile.Id;
            AxisId = profile.AxisId;
            FixedIntervaleSeriesMemento = profile.Fis.CreateMemento();
            RecordedSampleMemento = profile.RecordedSample.CreateMemento();
            SplineSource = profile.SplineSource;
            ShowSpline = profile.ShowSpline;
        }

        public Guid Id { get; private set; }

        public Guid AxisId { get; private set; }

        public FixedIntervalSampleMemento FixedIntervaleSeriesMemento { get; private set; }

        public RecordedSampleMemento RecordedSampleMemento { get; private set; }

        public SplineGenerationSource SplineSource { get; private set; }

        public bool ShowSpline { get; private set; }
        
        public bool Equals(ProfileMemento other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Only Id, AxisId and the two sample mementos take part; SplineSource and ShowSpline
            // are not compared.
            return Id.Equals(other.Id) && 
                   AxisId.Equals(other.AxisId) &&
                   Equals(FixedIntervaleSeriesMemento, other.FixedIntervaleSeriesMemento) &&
                   Equals(RecordedSampleMemento, other.RecordedSampleMemento);
        }

        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((ProfileMemento)obj);
        }

        /// <summary>
        /// Hashing on Id alone stays consistent with Equals, since equal mementos always share an
        /// Id.
        /// </summary>
        public override int GetHashCode() => Id.GetHashCode();
    }

    /// <summary>
    /// A profile containing the <see cref="RecordedSample"/> and <see cref="Fis"/> series.
    /// </summary>
    [DataContract(Name = "CyreNiaProfileV1", Namespace = "")]
    [LocalizedCategoryOrder("CategoryProperties", 1)]
    [LocalizedCategoryOrder("CategoryInput", 2)]
    [LocalizedCategoryOrder("CategoryGeneration", 3)]
    public class Profile : ObservableObject, IModel, IDisposable
    {
        /// <summary>
        /// Id of the axis this profile is associated under.
        /// </summary>
        [DataMember(IsRequired = true)]
        private Guid axisId;

        /// <summary>
        /// The input data that should be used from the sample.
        /// </summary>
        [DataMember(Name = "fis")]
        private FixedIntervalSample fis;

        /// <summary>
        /// The unique ID of the profile.
        /// </summary>
        [DataMember(IsRequired = true)]
        private Guid id;

        /// <summary>
        /// The recorded samples to generate spline data off of.
        /// </summary>
        [DataMember(Name = "rs")]
        private RecordedSample recordedSample;

        /// <summary>
        /// Whether the spline should be shown.
        /// </summary>
        [DataMember]
        private bool showSpline;

        /// <summary>
        /// Whether the profile (torque and speed) should be shown.
        /// </summary>
        [DataMember]
        private bool showAll;

        /// <summary>
        /// Source to generate spline series data from.
        /// </summary>
        [DataMember(Name = "ss")]
        private SplineGenerationSource splineSource;

        /// <summary>
        /// The show this profile belongs to. This can be null for a profile that belongs to the project.
        /// </summary>
        private Show associatedShow;


        /// <summary>
        /// Initializes a new instance of the <see cref="Profile"/> class.
        /// </summary>
        /// <param name="parent">The parent <see cref="Project"/> to associate the profile with.</param>
        /// <param name="axisId">Axis Id to associate the profile with.</param>
        /// <param name="show">The <see cref="Show"/> this profile belongs to.</param>
        public Profile(Project parent, Guid axisId, Show show)
        {
            // Used only when the show has no profiles yet.
            var defaultTimeMax = 36d;

            this.id = Guid.NewGuid();
            this.axisId = axisId;
            this.splineSource = SplineGenerationSource.Recorded;
            this.showSpline = true;

            // Give profile a default time of max time calculated amongst other profiles.
            if (show.Profiles.Count > 0)
            {
                // Only the first profile's MaxX is taken, not a maximum over all profiles.
                defaultTimeMax = show.Profiles[0].MaxX;
            }

            // Initialize must run first, because it creates RecordedSample when it is missing.
            this.Initialize(parent, show);
            this.RecordedSample.DefaultTime = defaultTimeMax;
        }

        /// <summary>
        /// Gets the axis associated with this profile.
        /// </summary>
        [Browsable(false)]
        public Axis Axis { get; private set; }

        /// <summary>
        /// Gets the unique ID
        /// </summary>
        [Browsable(false)]
        public Guid Id
        {
            get => id;
            private set => Set(ref id, value);
        }

        /// <summary>
        /// Gets or sets the <see cref="Show"/> affiliated with this profile. If the profile belongs to the <see cref="Project"/>,
        /// this is null.
        /// </summary>
        [Browsable(false)]
        public Show AssociatedShow
        {
            get => associatedShow;
            set => Set(ref associatedShow, value);
        }

        /// <summary>
        /// Gets or sets the axisId this profile is associated 
        /// to.
        /// </summary>
        [Browsable(false)]
        public Guid AxisId
        {
            get => axisId;
            set => Set(ref axisId, value);
        }
        
        /// <summary>
        /// Gets the <see cref="FixedIntervalSample"/> used as a source of data.
        /// </summary>
        [Browsable(false)]
        [LocalizedCategory("CategoryInput")]
        [PropertyOrder(40)]
        [LocalizedDisplay("ProfilePropertyFixedIntervalSeriesDisplay")]
        [LocalizedDescription("ProfilePropertyFixedIntervalSeriesDescription")]
        [ExpandableObject]
        public FixedIntervalSample Fis => fis;

        /// <summary>
        /// Gets or sets the path spline data will be generated from.
        /// </summary>
        [Browsable(false)]
        [LocalizedCategory("CategoryGeneration")]
        [PropertyOrder(10)]
        [LocalizedDisplay("ProfilePropertySplineSourceDisplay")]
        [LocalizedDescription("ProfilePropertySplineSourceDescription")]
        public SplineGenerationSource SplineSource
        {
            get => splineSource;
            set => Set(ref splineSource, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the spline should be shown.
        /// </summary>
        [Browsable(false)]
        [LocalizedCategory("CategoryGeneration")]
        [PropertyOrder(20)]
        [LocalizedDisplay("ProfilePropertyShowSplineDisplay")]
        [LocalizedDescription("ProfilePropertyShowSplineDescription")]
        public bool ShowSpline
        {
            get => showSpline;
            set => Set(ref showSpline, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether all of the profile displays should be shown.
        /// </summary>
        [Browsable(false)]
        public bool ShowAll
        {
            get => showAll;
            set
            {
                Set(ref showAll, value);
                // ShowAll also drives ShowSpline and the speed display but leaves ShowTorque
                // unchanged; it needs RecordedSample, so Initialize must have run.
                ShowSpline = value;
                RecordedSample.ShowSpeed = value;
            }
        }

        /// <summary>
        /// Gets the <see cref="Project"/> this profile belongs to.
        /// </summary>
        [Browsable(false)]
        public Project Parent { get; private set; }

        /// <summary>
        /// Gets the name of the axis associated with this profile.
        /// </summary>
        [ReadOnly(true)]
        [LocalizedCategory("CategoryProperties")]
        [LocalizedDisplay("ProfilePropertyNameDisplay")]
        [LocalizedDescription("ProfilePropertyNameDescription")]
        [PropertyOrder(10)]
        public string Name => Axis.Name;

        /// <summary>
        /// Gets the maximum x value of the spline series.
        /// </summary>
        [LocalizedCategory("CategoryProperties")]
        [LocalizedDisplay("ProfilePropertyMaxXDisplay")]
        [LocalizedDescription("ProfilePropertyMaxXDescription")]
        [ReadOnly(true)]
        [PropertyOrder(20)]
        public double MaxX => RecordedSample.MaxX;

        /// <summary>
        /// Gets the maximum y value of the spline series.
        /// </summary>
        [LocalizedCategory("CategoryProperties")]
        [LocalizedDisplay("ProfilePropertyMaxYDisplay")]
        [LocalizedDescription("ProfilePropertyMaxYDescription")]
        [ReadOnly(true)]
        [PropertyOrder(30)]
        public double MaxY => RecordedSample.MaxY;

        /// <summary>
        /// Gets the minimum y value of the spline series.
        /// </summary>
        [LocalizedCategory("CategoryProperties")]
        [LocalizedDisplay("ProfilePropertyMinYDisplay")]
        [LocalizedDescription("ProfilePropertyMinYDescription")]
        [ReadOnly(true)]
        [PropertyOrder(40)]
        public double MinY => RecordedSample.MinY;

        /// <summary>
        /// Gets the time between captured events in milliseconds.
        /// </summary>
        [LocalizedCategory("CategoryProperties")]
        [DisplayName("Interval (ms)")]
        [Description("The interval between points in milliseconds")]
        [ReadOnly(true)]
        [PropertyOrder(50)]
        public double Interval => recordedSample.Interval;

        /// <summary>
        /// Gets the amount of spline points.
        /// </summary>
        [LocalizedCategory("CategoryProperties")]
        [DisplayName("Point Count")]
        [Description("Number of points in the profile.")]
        [ReadOnly(true)]
        [PropertyOrder(60)]
        public virtual int Count => recordedSample.YValues.Count;

        /// <summary>
        /// Gets the recorded sample.
        /// </summary>
        [Browsable(false)]
        public RecordedSample RecordedSample => recordedSample;

        /// <summary>
        /// Initialize the profile.
        /// </summary>
        /// <param name="parent">The parent <see cref="Project"/>.</param>
        /// <param name="show">The <see cref="Show"/> that owns this profile or null if the profile belongs to the <see cref="Project"/> directly.</param>
        public void Initialize(Project parent, Show show)
        {
            // Remove prior event hooks
            if (Axis != null)
            {
                Axis.PropertyChanged -= axis_PropertyChanged;
            }

            // Remove prior event hooks
            if (this.fis != null)
            {
                this.fis.PropertyChanged -= series_PropertyChanged;
            }

            // Remove prior event hooks
            if (this.recordedSample != null)
            {
                this.recordedSample.PropertyChanged -= series_PropertyChanged;
            }

            Parent = parent;
            AssociatedShow = show; // null if this is a project profile
            // The axis is looked up by the stored axisId; when none matches, a dialog is shown and
            // the throw leaves the profile with Parent and AssociatedShow set but with no handlers
            // attached.
            Axis = parent.Axes.FirstOrDefault(x => x.Id.Equals(axisId));
            if (Axis == null)
            {
                ServiceLocator.Current.GetInstance<IDialogService>().MessageDialog(ErrorStrings.ProfileInvalidAxis, MessageKind.Error);
                throw new ArgumentNullException(nameof(parent), @"Axis is null");
            }

            // Series are created only when absent, so a loaded series keeps its own defaults.
            if (fis == null)
            {
                this.fis = new FixedIntervalSample
                {
                    DefaultTime = parent.ChartProperties.Time,
                    DefaultMaxPosition = parent.ChartProperties.MaxPosition,
                    DefaultMinPosition = parent.ChartProperties.MinPosition
                };
            }

            if (recordedSample == null)
            {
                recordedSample = new RecordedSample
                {
                    DefaultTime = parent.ChartProperties.Time,
                    DefaultMaxPosition = parent.ChartProperties.MaxPosition,
                    DefaultMinPosition = parent.ChartProperties.MinPosition,
                    ShowSpeed = true,
                    ShowTorque = true,
                    Parent = this
                };
            }
            
            // Set the default values for min and max ranges.
            recordedSample.Speed.DefaultMinPosition = parent.ChartProperties.MinSpeed;
            recordedSample.Speed.DefaultMaxPosition = parent.ChartProperties.MaxSpeed;
            recordedSample.Torque.DefaultMinPosition = parent.ChartProperties.MinTorque;
            recordedSample.Torque.DefaultMaxPosition = parent.ChartProperties.MaxTorque;

            // The back-reference is set for a loaded sample as well as a new one.
            recordedSample.Parent = this;

            // Handlers are attached only after the axis has been found.
            Axis.PropertyChanged += axis_PropertyChanged;
            fis.PropertyChanged += series_PropertyChanged;
            recordedSample.PropertyChanged += series_PropertyChanged;
        }

        /// <summary>
        /// An axis property has been updated.
        /// </summary>
        /// <param name="sender">sender of the event.</param>
        /// <param name="e">event arguments.</param>
        private void axis_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Name")
            {
                // Name is read from the axis, so a rename there must be forwarded for the property
                // grid to refresh.
                RaisePropertyChanged("Name");
            }
        }

        /// <summary>
        /// A series property has been updated.
        /// </summary>
        /// <param name="sender">series performing update.</param>
        /// <param name="e">event arguments.</param>
        private void series_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "MaxX":
                case "MaxY":
                case "MinY":
                case "Interval":
                case "Frequency":
                case "Count":
                    // These names are forwarded unchanged so that bound views refresh the Profile
                    // property of the same name.
                    RaisePropertyChanged(e.PropertyName);
                    break;

                case "YValues":
                    // Any sender that is not a RecordedSample is reported as a change to Fis.
                    RaisePropertyChanged(sender is RecordedSample ? "RecordedSample" : "Fis");
                    break;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the profile has data.
        /// </summary>
        /// <returns>True if there is data; Otherwise, false.</returns>
        [Browsable(false)]
        public bool HasData()
        {
            // Both series must exist, so this is only valid after Initialize.
            return recordedSample.Count > 0 ||
                fis.Count > 0;
        }

        /// <summary>
        /// Creates an <see cref="ProfileMemento"/> for the entire object.
        /// </summary>
        /// <returns>
        /// Memento of type T.
        /// </returns>
        [Browsable(false)]
        public ProfileMemento CreateMemento()
        {
            return new ProfileMemento(this);
        }

        /// <summary>
        /// Clears the <see cref="Fis"/> and <see cref="RecordedSample"/> series.
        /// </summary>
        public void Clear()
        {
            this.RecordedSample.Clear(); 
            this.Fis.Clear();
        }

        /// <summary>
        /// Stop playing the profile.
        /// </summary>
        public void Stop()
        {
            // Nothing is sent when there is no axis or it is disconnected.
            if (Axis == null || !Axis.IsConnected)
            {
                return;
            }

            Axis.Motor.Spline.StreamSplineStop();
        }

        /// <summary>
        /// Converts a time in milliseconds to the series index.
        /// </summary>
        /// <param name="startTimeMs">the time in milliseconds to start playing.</param>
        /// <param name="intervalMs">the interval in milliseconds between each sample.</param>
        /// <returns>the index the sample would be at, otherwise 0.</returns>
        internal static int StartIndex(int startTimeMs, double intervalMs)
        {
            if (startTimeMs <= 0)
            {
                return 0;
            }

            // Math.Round rounds halves to even, so an interval of 0.5 becomes 0 and yields index 0
            // rather than a division by zero.
            var intervalMsAsInt32 = (int)Math.Round(intervalMs);
            // Integer division floors; 1000 ms at a 33.4 ms interval rounds to 33 and gives index
            // 30.
            return intervalMsAsInt32 <= 0 ? 0 : startTimeMs / intervalMsAsInt32;
        }

        /// <summary>
        /// Start playing the profile, using the selected profile and given startTime.
        /// </summary>
        /// <param name="startTimeMs">The start time in milliseconds to begin the playback.</param>
        public void Start(int startTimeMs)
        {
            if (this.RecordedSample.Frequency <= 0)
            {
                return;
            }

            // A zero or negative frequency returns before this division; 30 Hz gives 1000 / 30 =
            // 33.33, rounded to 33 ms.
            Start(startTimeMs, Convert.ToInt32(Math.Round(1000 / this.RecordedSample.Frequency)));
        }

        /// <summary>
        /// Start playing the profile, using the selected profile and given startTime.
        /// </summary>
        /// <param name="startTimeMs">The start time in milliseconds to begin the playback.</param>
        /// <param name="dataCaptureInterval">collection interval in milliseconds.</param>
        public void Start(int startTimeMs, int dataCaptureInterval)
        {
            // The index for where in the series we need to start Streaming
            var startIndex = StartIndex(startTimeMs, this.RecordedSample.Interval);

            // Number of elements between startIndex and Length
            var arrayCount = this.RecordedSample.YValues.Count - startIndex;

            // If there are no points to stream.
            if (arrayCount < 1)
            {
                return;
            }

            var streamElements = new double[arrayCount];

            // The axis checks come after the element count, so an empty range returns before the
            // axis is touched.
            if (Axis == null)
            {
                return;
            }

            if (!Axis.IsConnected)
            {
                return;
            }
            
            // The whole list is copied to an array, then only the part from startIndex onward is
            // taken.
            Array.Copy(RecordedSample.YValues.ToArray(), startIndex, streamElements, 0, arrayCount);
            
            // The motor is enabled, taken off analog and joystick control and stopped before the
            // period is set and the spline is sent.
            Axis.Motor.CML.EnableMotor();
            Axis.Motor.CML.SwitchOffAnalogControl();
            Axis.Motor.CML.SwithOffJoystickControl();
            Axis.Motor.CML.Stop();

            // Set the Stream Spline time in milliseconds for both recorded and FIS.
            Axis.Motor.CML.DataStreamingPeriod = (ushort)Math.Round(RecordedSample.Interval);
            // Each position is scaled to motor units and rounded; 1.25 with a PositionMultiple of
            // 1000 is sent as 1250.
            Axis.Motor.Spline.StreamSpline(streamElements.Select(x => (int)Math.Round(x * Axis.AxisProperties.PositionMultiple)).ToArray(), (int)Math.Round(RecordedSample.Interval), dataCaptureInterval);
        }
        
        /// <summary>
        /// If we import our data into the FIS but want to then copy it to the 
        /// recorded sample so the data can be modified.
        /// </summary>
        public void CopyImportToRecord()
        {
            // MarkerInterval must be above zero, or the modulo and the frequency division would
            // divide by zero.
            if (Fis != null && Fis.Count > 0 && Fis.MarkerInterval > 0)
            {
                this.RecordedSample.BeginUpdate();
                this.RecordedSample.Clear();
                // Keeps every MarkerInterval-th imported value starting at index 0; with
                // MarkerInterval 4 and 10 values, indices 0, 4 and 8 survive, giving 3 values.
                this.RecordedSample.YValues = Fis.YValues.Where((x, i) => i % Fis.MarkerInterval == 0).ToList();
                this.RecordedSample.Interval = 1000d * Fis.MarkerInterval / Fis.Frequency;
                // The thinned series has proportionally fewer points per second; 100 Hz with
                // MarkerInterval 4 gives 25 Hz.
                this.RecordedSample.Frequency = Fis.Frequency / Fis.MarkerInterval;
                SplineSource = SplineGenerationSource.Recorded;
                // All changes sit between BeginUpdate and EndUpdate, so EndUpdate must stay the
                // last step.
                this.RecordedSample.EndUpdate();
            }
        }

        /// <summary>
        /// Releases the event hooks held by the profile.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Removes the event hooks on the axis and the series.
        /// </summary>
        /// <param name="disposing">true when called from <see cref="Dispose()"/>.</param>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unhooks the same three handlers Initialize attaches; while attached, the axis
                // and series events keep this profile reachable.
                if (Axis != null)
                {
                    Axis.PropertyChanged -= axis_PropertyChanged;
                }

                if (this.fis != null)
                {
                    this.fis.PropertyChanged -= series_PropertyChanged;
                }

                if (this.recordedSample != null)
                {
                    this.recordedSample.PropertyChanged -= series_PropertyChanged;
                }
            }
        }
    }
}
