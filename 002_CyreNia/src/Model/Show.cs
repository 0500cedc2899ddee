/*
 * Holds one show of a project: a named set of motion profiles with one profile per axis of the
 * parent project, serialized through a data contract. Initialize must run after construction or
 * deserialization; it binds the parent, builds or rebinds the profiles, and subscribes to profile
 * changes and to the project's axis collection. Axis additions and removals then add or remove
 * matching profiles, and the chart limits are read across all profiles or fall back to the
 * project's chart properties when there are none. Dispose detaches those handlers and disposes
 * each profile.
 */
using GalaSoft.MvvmLight;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using Xceed.Wpf.Toolkit.PropertyGrid;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;
using CyreNia.Linear;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.Linq;

namespace CyreNia.Model
{
    /// <summary>
    /// The contract name and empty namespace appear in the persisted data, so changing them would
    /// stop existing saved shows from matching this type.
    /// </summary>
    [DataContract(Name = "CyreNiaShowV1", Namespace = "")]
    public class Show : ObservableObject, IDisposable, IModel
    {
        #region Attributes
        /// <summary>
        /// The identity is persisted and compared by ShowMemento, so it must survive save and load
        /// unchanged.
        /// </summary>
        [DataMember(IsRequired = true)]
        private Guid id;
        [DataMember(IsRequired = true)]
        private string name;
        /// <summary>
        /// Not serialized; after loading it stays null until Initialize is called with the owning
        /// project.
        /// </summary>
        private Project parent;
        /// <summary>
        /// Not a data member, so it is not persisted and starts at zero after loading.
        /// </summary>
        private double startTime;
        [DataMember(IsRequired = true)]
        private ObservableCollection<Profile> profiles;
        [DataMember(IsRequired = false)]
        private string mediaLocation = string.Empty;
        #endregion

        #region Constructor
        public Show(Project parent, string name = null)
        {
            this.id = Guid.NewGuid();
            // A null or whitespace-only name is stored as an empty string, so Name is never null
            // for a newly built show.
            this.name = (string.IsNullOrWhiteSpace(name)) ? string.Empty : name;
            // Passing the parent here builds one fresh profile per existing axis, because profiles
            // is still null at this point.
            this.Initialize(parent);
        }
        #endregion

        #region Properties
        [Browsable(false)]
        public ObservableCollection<Profile> Profiles
        {
            get { return this.profiles; }
            set { this.Set(ref this.profiles, value); }
        }

        [LocalizedDisplay("ShowPropertyMaxXDisplay")]
        [LocalizedDescription("ShowPropertyMaxXDescription")]
        [PropertyOrder(20)]
        [ReadOnly(true)]
        public double MaxX
        {
            get
            {
                // Cannot use Enumerable.Max(<IEnumerabl<Doulbe>) because there is no default for empty list
                if (this.Profiles.Count > 0)
                {
                    // Enumerable.Max would throw on an empty sequence, which is why the count
                    // check guards it.
                    return this.Profiles.Max(x => x.MaxX);
                }
                else
                {
                    // With no profiles the show's time span falls back to the project chart time,
                    // so an empty show still has a usable axis length.
                    return this.parent.ChartProperties.Time;
                }
            }
        }

        [LocalizedDisplay("ShowPropertyMaxYDisplay")]
        [LocalizedDescription("ShowPropertyMaxYDescription")]
        [PropertyOrder(30)]
        [ReadOnly(true)]
        [Browsable(false)]
        public double MaxY
        {
            get
            {
                // Cannot use Enumerable.Max(<IEnumerabl<Doulbe>) because there is no default for empty list
                if (this.Profiles.Count > 0)
                {
                    return this.Profiles.Max(x => x.MaxY);
                }
                else
                {
                    return this.parent.ChartProperties.MaxPosition;
                }
            }
        }

        [LocalizedDisplay("ShowPropertyMinYDisplay")]
        [LocalizedDescription("ShowPropertyMinYDescription")]
        [PropertyOrder(40)]
        [ReadOnly(true)]
        [Browsable(false)]
        public double MinY
        {
            get
            {
                // Cannot use Enumerable.Min(<IEnumerabl<Doulbe>) because there is no default for empty list
                if (this.Profiles.Count > 0)
                {
                    return this.Profiles.Min(x => x.MinY);
                }
                else
                {
                    return this.parent.ChartProperties.MinPosition;
                }
            }
        }

        [LocalizedDisplay("ShowPropertyMaxSpeedDisplay")]
        [LocalizedDescription("ShowPropertyMaxSpeedDescription")]
        [PropertyOrder(50)]
        [ReadOnly(true)]
        [Browsable(false)]
        public double MaxSpeed
        {
            get
            {
                // Cannot use Enumerable.Max(<IEnumerabl<Doulbe>) because there is no default for empty list
                if (this.Profiles.Count > 0)
                {
                    // Each profile contributes the larger of its recorded peak speed and its axis
                    // speed limit; for example, recorded 3 and limit 5 gives 5, and the show takes
                    // the maximum over all profiles.
                    return this.Profiles.Max(x => Math.Max(x.RecordedSample.Speed.MaxY, x.Axis.AxisProperties.MaxSpeed));
                }
                else
                {
                    return this.parent.ChartProperties.MaxSpeed;
                }
            }
        }

        [LocalizedDisplay("ShowPropertyMinSpeedDisplay")]
        [LocalizedDescription("ShowPropertyMinSpeedDescription")]
        [PropertyOrder(60)]
        [ReadOnly(true)]
        [Browsable(false)]
        public double MinSpeed
        {
            get
            {
                // Cannot use Enumerable.Min(<IEnumerabl<Doulbe>) because there is no default for empty list
                if (this.Profiles.Count > 0)
                {
                    // The axis limit is negated to form a symmetric lower bound; for example,
                    // recorded minimum -3 and limit 5 gives Math.Min(-3, -5) = -5.
                    return this.Profiles.Min(x => Math.Min(x.RecordedSample.Speed.MinY, -x.Axis.AxisProperties.MaxSpeed));
                }
                else
                {
                    return this.parent.ChartProperties.MinSpeed;
                }
            }
        }

        [LocalizedDisplay("ShowPropertyMaxTorqueDisplay")]
        [LocalizedDescription("ShowPropertyMaxTorqueDescription")]
        [PropertyOrder(70)]
        [ReadOnly(true)]
        [Browsable(false)]
        public double MaxTorque
        {
            get
            {
                // Cannot use Enumerable.Max(<IEnumerabl<Doulbe>) because there is no default for empty list
                if (this.Profiles.Count > 0)
                {
                    return this.Profiles.Max(x => Math.Max(x.RecordedSample.Torque.MaxY, x.Axis.AxisProperties.MaxTorque));
                }
                else
                {
                    return this.parent.ChartProperties.MaxTorque;
                }
            }
        }

        [LocalizedDisplay("ShowPropertyMinTorqueDisplay")]
        [LocalizedDescription("ShowPropertyMinTorqueDescription")]
        [PropertyOrder(80)]
        [ReadOnly(true)]
        [Browsable(false)]
        public double MinTorque
        {
            get
            {
                // Cannot use Enumerable.Min(<IEnumerabl<Doulbe>) because there is no default for empty list
                if (this.Profiles.Count > 0)
                {
                    // Same symmetric rule as MinSpeed, applied to torque: a recorded minimum of -2
                    // with a limit of 4 yields -4.
                    return this.Profiles.Min(x => Math.Min(x.RecordedSample.Torque.MinY, -x.Axis.AxisProperties.MaxTorque));
                }
                else
                {
                    return this.parent.ChartProperties.MinTorque;
                }
            }
        }

        [Browsable(false)]
        public Guid Id
        {
            get { return this.id; }
        }

        [LocalizedDisplay("ShowPropertyNameDisplay")]
        [LocalizedDescription("ShowPropertyNameDescription")]
        [PropertyOrder(10)]
        public string Name
        {
            get { return this.name; }
            set { this.Set(ref this.name, value); }
        }

        [LocalizedDisplay("ShowPropertyMediaDisplay")]
        [LocalizedDescription("ShowPropertyMediaDescription")]
        [PropertyOrder(20)]
        public string MediaLocation
        {
            get
            {
                // This normalizes the null left by deserialization, so callers and ShowMemento
                // always see a string; the getter writes the field directly and raises no change
                // notification.
                if (this.mediaLocation == null)
                {
                    this.mediaLocation = string.Empty;
                }

                return this.mediaLocation;
            }
            set { this.Set(ref this.mediaLocation, value); }
        }

        [Browsable(false)]
        public double StartTime
        {
            get { return this.startTime; }
            set { this.Set(ref this.startTime, value); }
        }
        #endregion

        #region Public Methods - WARNING
        public void Initialize(Project parent)
        {
            // Removing the handler before adding it again keeps repeated Initialize calls with the
            // same project from subscribing twice.
            parent.Axes.CollectionChanged -= this.Axes_CollectionChanged;
            if (this.profiles != null)
            {
                foreach (Profile profile in this.profiles)
                {
                    // Detaching the profile handlers first keeps each profile at a single
                    // subscription after the loop further down re-attaches them.
                    profile.PropertyChanged -= this.Profile_PropertyChanged;
                }
            }

            this.parent = parent;
            if (this.profiles == null)
            {
                this.profiles = new ObservableCollection<Profile>();
                // A new show gets one profile per axis, in the same order as the project's axes.
                parent.Axes.ToList().ForEach(a => this.profiles.Add(new Profile(parent, a.Id, this)));
            }
            else
            {
                // Profiles were loaded from file and needs initialization
                this.Profiles.ToList().ForEach(a => a.Initialize(parent, this));
            }

            // Subscription happens after creation or re-initialization so that both the new and
            // the loaded profiles forward their limit changes.
            foreach (Profile profile in this.profiles)
            {
                profile.PropertyChanged += this.Profile_PropertyChanged;
            }

            parent.Axes.CollectionChanged += this.Axes_CollectionChanged;
        }

        public void ShowRunToPosition()
        {
            foreach (Profile profile in this.Profiles)
            {
                // Each axis is sent to its own position one after another, in profile order.
                profile.Axis.AxisRunToPosition();
            }
        }

        public void StartShow(int startTimeMs)
        {
            for (int i = 0; i < Profiles.Count; i++)
            {
                // Every profile receives the same start offset in milliseconds, so all axes begin
                // from the same point in the show.
                this.Profiles[i].Start(startTimeMs);
            }
        }

        public void StopShow()
        {
            for (int i = 0; i < Profiles.Count; i++)
            {
                this.Profiles[i].Stop();
            }
        }
        #endregion

        #region Private Methods
        private void Stop(Profile profile)
        {
            // A missing or disconnected axis is skipped silently rather than raising an error.
            if (profile.Axis == null || profile.Axis.IsConnected == false)
            {
                return;
            }

            // We want to Stop Streaming but don't throw away Oscilloscope or other Monor Mode functioning
            profile.Axis.Motor.Spline.StreamSplineStop();
        }

        private void Profile_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only MaxX, MaxY and MinY are exposed via Show
            switch (e.PropertyName)
            {
                // Listed cases fall through to one branch that re-raises the profile's property
                // name on the show, so bindings to the show's limits refresh.
                case "MaxX":
                case "MaxY":
                case "MinY":
                    this.RaisePropertyChanged(e.PropertyName);
                    break;
                default:
                    return;
            }
        }

        private void Axes_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // NewStartingIndex is -1 when the source gives no position, which the range
                    // check below turns into an append.
                    int index = e.NewStartingIndex;
                    foreach (Axis newAxis in e.NewItems)
                    {
                        Profile newProfile = new Profile(this.parent, newAxis.Id, this);
                        newProfile.PropertyChanged -= this.Profile_PropertyChanged;
                        newProfile.PropertyChanged += this.Profile_PropertyChanged;
                        // Inserting at the axis index keeps profiles aligned with axis order; for
                        // example, two axes added at index 2 become profiles at 2 and 3 through
                        // the post-increment.
                        if (index >= 0 && index <= Profiles.Count)
                        {
                            this.Profiles.Insert(index++, newProfile);
                        }
                        else
                        {
                            this.Profiles.Add(newProfile);
                        }
                    }

                    break;

                case NotifyCollectionChangedAction.Remove:
                    foreach (Axis oldAxis in e.OldItems)
                    {
                        // The matches are copied to a list first, because removing from the
                        // ObservableCollection while enumerating it would throw.
                        List<Profile> removedProfilesForOldAxis = this.Profiles.Where(x => x.AxisId.Equals(oldAxis.Id)).ToList();
                        foreach (Profile profile in removedProfilesForOldAxis)
                        {
                            // Each removed profile is detached first, so it no longer drives the
                            // show's change notifications.
                            profile.PropertyChanged -= this.Profile_PropertyChanged;
                            this.Profiles.Remove(profile);
                        }
                    }

                    // Only Add and Remove actions are handled; other collection actions leave the
                    // profiles unchanged.
                    break;
            }
        }
        #endregion

        #region Memento design pattern
        public ShowMemento CreateMemento()
        {
            // The memento copies id, name, media location and per-profile snapshots, so it can be
            // compared later to detect changes.
            return new ShowMemento(this);
        }
        #endregion

        #region Dispose
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unsubscribe event hander
                if (parent != null)
                {
                    // The axis handler is only attached once Initialize has set parent, so a null
                    // parent means there is nothing to detach.
                    parent.Axes.CollectionChanged -= this.Axes_CollectionChanged;
                }

                if (this.Profiles != null)
                {
                    foreach (var profile in Profiles)
                    {
                        profile.PropertyChanged -= this.Profile_PropertyChanged;
                        // Each profile is cleared and disposed after its handler is removed, so
                        // disposal raises no notifications on this show.
                        profile.Clear();
                        profile.Dispose();
                    }

                    this.Profiles.Clear();
                    // Setting through the property raises a Profiles change notification;
                    // afterwards Profiles is null rather than empty.
                    this.Profiles = null;
                }
            }
        }
        #endregion
    }
}
