using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using CommonServiceLocator;
using CoolMuscle.Joysticks;
using log4net;
using CyreNia.Localization;
using CyreNia.Model;
using CyreNia.Properties;
using CyreNia.ViewModel;

namespace CyreNia.Services
{
    /// <summary>
    /// Holds the open project and what is selected in it, and does the file work: projects,
    /// backups, profiles, shows and CSV imports. A saved or loaded project leaves its memento with
    /// the Caretaker, against which unsaved changes are found.
    /// </summary>
    public class DataService : ObservableObject, IDataService
    {
        private const int MaxRecentProjects = 10;
        private const char RecentSeparator = '|';
        private static readonly ILog Log = LogManager.GetLogger(typeof(DataService));

        private readonly ISerializerService serializer;
        private readonly IDialogService dialogService;
        private readonly JoystickController joystick = new JoystickController();
        private List<JoystickInformation> joysticks;
        private JoystickInformation joystickInfo;

        private Modes mode;
        private CreateModes createMode;
        private TestModes testMode;
        private Project selectedProject;
        private Axis selectedAxis;
        private Profile selectedProfile;
        private Show selectedShow;
        private RecordedSelectedObservableCollection recordedPoints = new RecordedSelectedObservableCollection();
        private int startTime;
        private bool inEdit;

        public DataService(ISerializerService serializer, IDialogService dialogService)
        {
            this.serializer = serializer;
            this.dialogService = dialogService;
            joysticks = JoystickController.GetJoysticks();
            ProjectNew();
        }

        #region Modes and selections
        public Modes Mode
        {
            get { return mode; }
            set { Set(ref mode, value); }
        }

        public CreateModes CreateMode
        {
            get { return createMode; }
            set { Set(ref createMode, value); }
        }

        public TestModes TestMode
        {
            get { return testMode; }
            set { Set(ref testMode, value); }
        }

        public Project SelectedProject => selectedProject;

        /// <summary>
        /// Also announced as SelectedProfileAxis, the name the view models watch.
        /// </summary>
        public Axis SelectedAxis
        {
            get { return selectedAxis; }
            set
            {
                if (Set(ref selectedAxis, value))
                {
                    RaisePropertyChanged("SelectedProfileAxis");
                }
            }
        }

        /// <summary>
        /// Selecting a profile selects its axis as well.
        /// </summary>
        public Profile SelectedProfile
        {
            get { return selectedProfile; }
            set
            {
                if (Set(ref selectedProfile, value) && value != null)
                {
                    SelectedAxis = value.Axis;
                }
            }
        }

        /// <summary>
        /// Selecting a show selects its first profile, unless the selected profile is one of its own.
        /// </summary>
        public Show SelectedShow
        {
            get { return selectedShow; }
            set
            {
                if (!Set(ref selectedShow, value))
                {
                    return;
                }
                if (value == null)
                {
                    SelectedProfile = null;
                }
                else if (selectedProfile == null || !ReferenceEquals(selectedProfile.AssociatedShow, value))
                {
                    SelectedProfile = value.Profiles.FirstOrDefault();
                }
            }
        }

        public RecordedSelectedObservableCollection RecordedPoints
        {
            get { return recordedPoints; }
            set { Set(ref recordedPoints, value); }
        }

        /// <summary>
        /// Where a show starts, in milliseconds.
        /// </summary>
        public int StartTime
        {
            get { return startTime; }
            set { Set(ref startTime, value); }
        }

        public bool InEdit
        {
            get { return inEdit; }
            set { Set(ref inEdit, value); }
        }
        #endregion

        #region Project
        /// <summary>
        /// Opens a project file; on failure the open project stays and the reason is shown.
        /// </summary>
        public bool ProjectLoad(string filename)
        {
            Project project;
            try
            {
                project = serializer.Load<Project>(filename);
                project.Initialize();
            }
            catch (Exception e)
            {
                Log.Error($"ProjectLoad {filename}", e);
                dialogService.MessageDialog(string.Format(ErrorStrings.FileReadError, filename, e.Message), MessageKind.Error);
                return false;
            }

            Caretaker.Instance.Clear();
            Caretaker.Instance.SetMemento(project.CreateMemento());
            Select(project);
            return true;
        }

        public bool ProjectSave(string filename)
        {
            if (!Write(filename, selectedProject))
            {
                return false;
            }
            Caretaker.Instance.SetMemento(selectedProject.CreateMemento());
            return true;
        }

        /// <summary>
        /// Writes a copy of the project beside its file, named after it and the time, and returns
        /// that name; null when it could not be written. The project's own file is left as it is.
        /// </summary>
        public string ProjectSaveBackup(string filename)
        {
            string backup = BackupFiles.FileName(filename, DateTime.Now, File.Exists);
            return Write(backup, selectedProject) ? backup : null;
        }

        /// <summary>
        /// Starts a project with one axis and one show. It has no memento until it is saved.
        /// </summary>
        public bool ProjectNew()
        {
            var project = new Project();
            project.Axes.Add(new Axis(string.Format("{0} {1}", UIStrings.DefaultAxisPropertyName, 1), project.AxisProperties));
            project.Shows.Add(new Show(project, string.Format("{0} {1}", UIStrings.DefaultShowPropertyName, 1)));
            Caretaker.Instance.Clear();
            Select(project);
            return true;
        }

        public List<string> RecentProjects =>
            (Settings.Default.RecentProjects ?? string.Empty).Split(new[] { RecentSeparator }, StringSplitOptions.RemoveEmptyEntries).ToList();

        /// <summary>
        /// Puts the file first in the recent list, without repeats, keeping the last ten.
        /// </summary>
        public void AddRecentProject(string filename)
        {
            List<string> recent = RecentProjects;
            recent.RemoveAll(f => string.Equals(f, filename, StringComparison.OrdinalIgnoreCase));
            recent.Insert(0, filename);
            Settings.Default.RecentProjects = string.Join(RecentSeparator.ToString(), recent.Take(MaxRecentProjects));
            Settings.Default.Save();
            RaisePropertyChanged(nameof(RecentProjects));
        }

        private void Select(Project project)
        {
            Project old = selectedProject;
            selectedProject = project;
            selectedShow = project.Shows.FirstOrDefault();
            selectedProfile = selectedShow?.Profiles.FirstOrDefault();
            selectedAxis = selectedProfile?.Axis ?? project.Axes.FirstOrDefault();
            RaisePropertyChanged(nameof(SelectedProject));
            RaisePropertyChanged(nameof(SelectedShow));
            RaisePropertyChanged(nameof(SelectedProfile));
            RaisePropertyChanged(nameof(SelectedAxis));
            RaisePropertyChanged("SelectedProfileAxis");
            old?.Dispose();
        }
        #endregion

        #region Shows
        public void ShowNew()
        {
            var show = new Show(selectedProject, Utilities.GetUniqueShowName());
            selectedProject.Shows.Add(show);
            SelectedShow = show;
        }

        /// <summary>
        /// Removes the selected show; the show before it, or else the first, is selected next.
        /// </summary>
        public void ShowDelete()
        {
            Show show = selectedShow;
            if (show == null)
            {
                return;
            }
            int index = selectedProject.Shows.IndexOf(show);
            selectedProject.Shows.Remove(show);
            SelectedShow = selectedProject.Shows.Count == 0 ? null : selectedProject.Shows[Math.Max(0, index - 1)];
            show.Dispose();
        }

        public void ShowMove(Show current, Show insert)
        {
            int from = selectedProject.Shows.IndexOf(insert);
            int to = selectedProject.Shows.IndexOf(current);
            if (from < 0 || to < 0 || from == to)
            {
                return;
            }
            // Taken out and put back, so the shows tree, which follows adds and removes, follows too.
            selectedProject.Shows.RemoveAt(from);
            selectedProject.Shows.Insert(to, insert);
        }

        public int ShowIndex(Show show) => selectedProject.Shows.IndexOf(show);

        /// <summary>
        /// Makes a new show from a CSV file: the first column is the time in seconds, then one column
        /// of positions per axis. A header row naming the axes matches columns to axes by name;
        /// without one they follow the project's axis order. Each profile gets its column as its
        /// fixed-interval series, at the rate of the time column.
        /// </summary>
        public bool ShowImport(string filename)
        {
            if (!ReadCsv(filename, out string[] header, out double frequency, out List<double[]> rows))
            {
                return false;
            }

            var show = new Show(selectedProject, Path.GetFileNameWithoutExtension(filename));
            for (int a = 0; a < selectedProject.Axes.Count; a++)
            {
                Axis axis = selectedProject.Axes[a];
                int column = header == null ? a + 1 : Array.FindIndex(header, h => string.Equals(h.Trim(), axis.Name, StringComparison.OrdinalIgnoreCase));
                if (column < 1)
                {
                    continue;
                }
                Profile profile = show.Profiles.First(p => p.AxisId.Equals(axis.Id));
                SetFixedInterval(profile, frequency, rows.Where(r => r.Length > column).Select(r => r[column]).ToList());
            }
            selectedProject.Shows.Add(show);
            SelectedShow = show;
            return true;
        }

        /// <summary>
        /// Copies the shows of another project file into this one. A profile takes the data of the
        /// profile whose axis has the same name; axes without a match stay empty.
        /// </summary>
        public void AllShowsImport()
        {
            string filename = dialogService.ShowOpenFileDialog(Utilities.GetProjectDefaultFilePath(), Resources.ProjectFileDialog_Ext_Filter);
            if (string.IsNullOrWhiteSpace(filename))
            {
                return;
            }

            Project source;
            try
            {
                source = serializer.Load<Project>(filename);
                source.Initialize();
            }
            catch (Exception e)
            {
                Log.Error($"AllShowsImport {filename}", e);
                dialogService.MessageDialog(string.Format(ErrorStrings.FileReadError, filename, e.Message), MessageKind.Error);
                return;
            }

            Show last = null;
            foreach (Show sourceShow in source.Shows)
            {
                var show = new Show(selectedProject, sourceShow.Name) { MediaLocation = sourceShow.MediaLocation };
                foreach (Profile profile in show.Profiles)
                {
                    Profile from = sourceShow.Profiles.FirstOrDefault(p => string.Equals(p.Axis.Name, profile.Axis.Name));
                    if (from != null)
                    {
                        CopyData(from, profile);
                    }
                }
                selectedProject.Shows.Add(show);
                last = show;
            }
            source.Dispose();
            if (last != null)
            {
                SelectedShow = last;
            }
        }
        #endregion

        #region Profiles
        public void ProfileClear()
        {
            selectedProfile?.Clear();
        }

        /// <summary>
        /// Puts the data of a profile file into the selected profile.
        /// </summary>
        public bool ProfileLoad(string filename)
        {
            if (selectedProfile == null)
            {
                return false;
            }
            Profile loaded;
            try
            {
                loaded = serializer.Load<Profile>(filename);
                // The stored profile belonged to some axis; it is read as one of the selected axis.
                loaded.AxisId = selectedProfile.AxisId;
                loaded.Initialize(selectedProject, selectedProfile.AssociatedShow);
            }
            catch (Exception e)
            {
                Log.Error($"ProfileLoad {filename}", e);
                dialogService.MessageDialog(string.Format(ErrorStrings.FileReadError, filename, e.Message), MessageKind.Error);
                return false;
            }
            CopyData(loaded, selectedProfile);
            loaded.Dispose();
            return true;
        }

        public bool ProfileSave(string filename)
        {
            return selectedProfile != null && Write(filename, selectedProfile);
        }

        /// <summary>
        /// Reads a CSV file of time in seconds and positions into the selected profile's
        /// fixed-interval series.
        /// </summary>
        public bool ProfileFixedIntervalImport(string filename)
        {
            if (selectedProfile == null || !ReadCsv(filename, out _, out double frequency, out List<double[]> rows))
            {
                return false;
            }
            SetFixedInterval(selectedProfile, frequency, rows.Where(r => r.Length > 1).Select(r => r[1]).ToList());
            return true;
        }

        public void ProfileNext() => StepProfile(1);

        public void ProfilePrev() => StepProfile(-1);

        public int HasProfiles() => selectedShow?.Profiles?.Count ?? 0;

        /// <summary>
        /// Moves the selection round the selected show's profiles.
        /// </summary>
        private void StepProfile(int step)
        {
            int count = HasProfiles();
            if (count == 0)
            {
                return;
            }
            int index = selectedShow.Profiles.IndexOf(selectedProfile);
            SelectedProfile = selectedShow.Profiles[((index < 0 ? 0 : index + step) % count + count) % count];
        }

        private static void CopyData(Profile from, Profile to)
        {
            to.RecordedSample.BeginUpdate();
            to.RecordedSample.Interval = from.RecordedSample.Interval;
            to.RecordedSample.Speed.Interval = from.RecordedSample.Speed.Interval;
            to.RecordedSample.Torque.Interval = from.RecordedSample.Torque.Interval;
            to.RecordedSample.YValues = from.RecordedSample.YValues.ToList();
            to.RecordedSample.Speed.YValues = from.RecordedSample.Speed.YValues.ToList();
            to.RecordedSample.Torque.YValues = from.RecordedSample.Torque.YValues.ToList();
            to.RecordedSample.EndUpdate();

            to.Fis.Frequency = from.Fis.Frequency;
            to.Fis.MarkerInterval = from.Fis.MarkerInterval;
            to.Fis.YValues = from.Fis.YValues.ToList();
            to.Fis.Show = from.Fis.Show;
            to.Fis.ShowMarkers = from.Fis.ShowMarkers;
            to.SplineSource = from.SplineSource;
            to.ShowSpline = from.ShowSpline;
        }

        private static void SetFixedInterval(Profile profile, double frequency, List<double> values)
        {
            profile.Fis.Frequency = frequency;
            List<int> markerIntervals = FrequencySample.MarkerIntervals(frequency);
            if (markerIntervals.Count > 0)
            {
                profile.Fis.MarkerInterval = markerIntervals[0];
            }
            profile.Fis.YValues = values;
            profile.Fis.Show = true;
            profile.Fis.ShowMarkers = true;
            profile.SplineSource = SplineGenerationSource.FixedInterval;
        }

        /// <summary>
        /// Reads rows of numbers separated by commas or semicolons; a first row that is not numbers
        /// is the header. The rate is taken from the first two times. Failures are shown and give
        /// false.
        /// </summary>
        private bool ReadCsv(string filename, out string[] header, out double frequency, out List<double[]> rows)
        {
            header = null;
            frequency = 0;
            rows = new List<double[]>();
            try
            {
                foreach (string line in File.ReadAllLines(filename).Where(l => !string.IsNullOrWhiteSpace(l)))
                {
                    string[] fields = line.Split(',', ';');
                    var numbers = new double[fields.Length];
                    bool numeric = true;
                    for (int i = 0; i < fields.Length && numeric; i++)
                    {
                        numeric = double.TryParse(fields[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out numbers[i]);
                    }
                    if (numeric)
                    {
                        rows.Add(numbers);
                    }
                    else if (rows.Count == 0 && header == null)
                    {
                        header = fields;
                    }
                    else
                    {
                        throw new FormatException(line);
                    }
                }
                if (rows.Count < 2 || rows[1][0] <= rows[0][0])
                {
                    dialogService.MessageDialog(string.Format(ErrorStrings.ImportNoData, filename), MessageKind.Error);
                    return false;
                }
                frequency = 1 / (rows[1][0] - rows[0][0]);
                return true;
            }
            catch (Exception e)
            {
                Log.Error($"ReadCsv {filename}", e);
                dialogService.MessageDialog(string.Format(ErrorStrings.FileReadError, filename, e.Message), MessageKind.Error);
                return false;
            }
        }

        private bool Write<T>(string filename, T model)
        {
            try
            {
                serializer.Save(filename, model);
                return true;
            }
            catch (Exception e)
            {
                Log.Error($"Write {filename}", e);
                dialogService.MessageDialog(string.Format(ErrorStrings.FileWriteError, filename, e.Message), MessageKind.Error);
                return false;
            }
        }
        #endregion

        #region Axes
        /// <summary>
        /// Adds an axis with the project's default properties; every show gets a profile for it.
        /// </summary>
        public void AxisNew()
        {
            var axis = new Axis(Utilities.GetUniqueAxisName(), selectedProject.Axes.Count + 1, selectedProject.AxisProperties);
            selectedProject.Axes.Add(axis);
            SelectedAxis = axis;
        }

        /// <summary>
        /// Adds a copy of the selected axis after it, without its motor.
        /// </summary>
        public void AxisDuplicate()
        {
            if (selectedAxis == null)
            {
                return;
            }
            var copy = new Axis(selectedAxis);
            selectedProject.Axes.Insert(selectedProject.Axes.IndexOf(selectedAxis) + 1, copy);
            SelectedAxis = copy;
        }

        /// <summary>
        /// Removes the selected axis, its motor tie and its profile in every show.
        /// </summary>
        public void AxisDelete()
        {
            Axis axis = selectedAxis;
            if (axis == null)
            {
                return;
            }
            if (axis.HasConnectionInfo)
            {
                ServiceLocator.Current.GetInstance<IConnectionService>().RemoveConnectionInfo(axis);
            }
            if (selectedProfile != null && selectedProfile.AxisId.Equals(axis.Id))
            {
                SelectedProfile = selectedShow?.Profiles.FirstOrDefault(p => !p.AxisId.Equals(axis.Id));
            }
            selectedProject.Axes.Remove(axis);
            axis.Unload();
            if (ReferenceEquals(selectedAxis, axis))
            {
                SelectedAxis = selectedProject.Axes.FirstOrDefault();
            }
        }

        /// <summary>
        /// Has every view model rebuild its axes from the project.
        /// </summary>
        public void AxesReload()
        {
            RaisePropertyChanged(nameof(SelectedProject));
        }

        public Axis GetAxis(Guid axisId) => selectedProject?.Axes.FirstOrDefault(a => a.Id.Equals(axisId));
        #endregion

        #region Joysticks
        public string JoystickName => joystickInfo?.InstanceName;

        /// <summary>
        /// The controller used to record; setting it acquires that controller.
        /// </summary>
        public JoystickInformation JoystickInfo
        {
            get { return joystickInfo; }
            set
            {
                joystickInfo = value;
                joystick.AcquireJoystick(value?.InstanceGuid ?? Guid.Empty);
                RaisePropertyChanged(nameof(JoystickInfo));
                RaisePropertyChanged(nameof(JoystickName));
            }
        }

        public List<JoystickInformation> Joysticks => joysticks;

        public JoystickController Joystick => joystick;

        /// <summary>
        /// Looks for controllers again and picks the one the settings name.
        /// </summary>
        public void RefreshControllers()
        {
            joysticks = JoystickController.GetJoysticks();
            RaisePropertyChanged(nameof(Joysticks));
            JoystickInfo = Utilities.FindJoystick(this);
        }
        #endregion
    }
}
