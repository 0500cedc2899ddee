/*
 * Drives the test screen for one show at a time. Setting Show builds a TestProfileViewModel per
 * profile and hands them to a TestChartManager; changing the show, project or mode tears them down
 * again, saving each axis's flags for the next load. Profile changes flow through one handler,
 * which requeries the run commands and, in global mode, copies a changed flag to every profile.
 * Each return from Run to Manage pauses the media and may queue a loop restart.
 */
using log4net;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using CyreNia.Services;
using CyreNia.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;


namespace CyreNia.ViewModel
{
/// <summary>
/// This class contains properties that a View can data bind to.
/// <para>
/// See http://www.galasoft.ch/mvvm
/// </para>
/// </summary>
	public class TestViewModel : MyViewModelBase
	{
		private Show show;
		private Show selectedShow;
		private ObservableCollection<TestProfileViewModel> profiles;
		private bool selectAll;
		private bool global;
		/// <summary>
		/// Set while a global change is copied to every profile, so the PropertyChanged events
		/// raised by those copies aren't copied again.
		/// </summary>
		private bool doingGlobalUpdate;
		private TestRunSettings runSetting;
		private TestChartManager chartManager;
		/// <summary>
		/// Seven flags per axis id, saved by UnLoad in the order ShowFixed, ShowRecord, ShowSpline,
		/// RunGraph, RunSpeed, RunTorque, IsSelected. They are passed to TestProfileViewModel on
		/// the next Load, and an axis with no entry gets null.
		/// </summary>
		private Dictionary<Guid, bool[]> settings;		

		private RelayCommand runStartCommand;
		private RelayCommand runStopCommand;

		/// <summary>
		/// Previous Mode and TestMode, kept so ModeChanged and TestModeChanged can tell which
		/// transition has just happened.
		/// </summary>
		private Modes currentMode;
		private TestModes currentTestMode;

		public TestViewModel(IDataService dataService, IDialogService dialogService, IMediaService mediaService)
			:base(dataService, dialogService)
		{
			this.mediaService = mediaService;
			selectAll = false;
			global = false;
			doingGlobalUpdate = false;
			chartManager = new TestChartManager(dataService, dialogService);
			settings = new Dictionary<Guid, bool[]>();
			runSetting = TestRunSettings.Stream;
			currentMode = dataService.Mode;
			loopShow = false;
			loopCount = 0;
			loopsExecuted = 0;
			isLoopRestart = false;
			suppressLoopRestart = false;
			currentTestMode = dataService.TestMode;
		}

		public IDataService DataService
		{
			get
			{
				return dataService;
			}
		}

		public TestRunSettings RunSettings
		{
			get
			{
				return runSetting;
			}
			set
			{
				Set(ref runSetting, value);
			}
		}

		public bool IsRunSettingStreamEnabled
		{
			get
			{
				if (Profiles != null)
				{
					return (Profiles.FirstOrDefault(x => x.IsEnabled && x.IsSelected) != null);
				}
				return false;
			}
		}

		public bool IsRunSettingMotorEnabled
		{
			get
			{
				if (Profiles != null)
				{
					return (Profiles.FirstOrDefault(x => x.IsEnabled && x.IsSelected) != null);
				}

				return false;
			}
		}

		public bool ControlsEnabled
		{
			get
			{
				return !Equals(dataService.TestMode, TestModes.Run);
			}
		}


		/// <summary>
		/// The fields are cleared directly rather than through Show, so UnLoad is called first and
		/// Show is raised by hand. In Test mode the new project's first show, if it has one, is
		/// then loaded.
		/// </summary>
		protected override void SelectedProjectChanged()
		{
			UnLoad();
			show = null;
			selectedShow = null;
			RaisePropertyChanged("Show");
			if (Equals(dataService.Mode, Modes.Test) && dataService.SelectedProject.Shows.Count > 0)
			{
				Show = dataService.SelectedProject.Shows[0];
			}
		}

		// Loads a show's profiles
		private void Load()
		{
			// Updating stays true for the whole load, including the IsSelected changes below, and
			// is cleared only after chartManager.Load.
			chartManager.Updating = true;
			if (show != null)
			{
				Profiles = new ObservableCollection<TestProfileViewModel>();
				foreach (Profile item in show.Profiles)
				{
					// Reuses the flags saved for this axis by the last UnLoad, or passes null when
					// this axis has none.
					TestProfileViewModel pvm = new TestProfileViewModel(this, item, chartManager, settings.ContainsKey(item.AxisId) ? settings[item.AxisId] : null, dataService, dialogService);
					pvm.PropertyChanged += Profile_PropertyChanged;
					Profiles.Add(pvm);
					if (SelectAll)
					{
						pvm.IsSelected = true;
					}
				}

				dataService.SelectedShow = show;

				chartManager.Load(Profiles.ToList(), show);
			}
			chartManager.Updating = false;
		}

		private void Profile_PropertyChanged(object sender, PropertyChangedEventArgs e) // when a property changes in the TestProfileViewModel(s)!
		{
			if (doingGlobalUpdate)
			{
				return;
			}
			TestProfileViewModel vm = sender as TestProfileViewModel;
			if (vm == null)
			{
				return;
			}
			// Selection changes only refresh the run commands and the run-setting flags. They are
			// never copied to other profiles, even in global mode.
			if (Equals(e.PropertyName, "IsSelected"))
			{
				RunStartCommand.RaiseCanExecuteChanged();
				RunStopCommand.RaiseCanExecuteChanged();
				RaisePropertyChanged("IsRunSettingStreamEnabled");
				RaisePropertyChanged("IsRunSettingMotorEnabled");
				return;
			}
			if (!global)
			{
				return;
			}

			// Each assignment below raises PropertyChanged on that profile and re-enters this
			// handler, where doingGlobalUpdate makes it return at once.
			chartManager.Updating = true;
			doingGlobalUpdate = true;
			switch (e.PropertyName)
			{
				case "ShowRecord":
					foreach (TestProfileViewModel item in Profiles)
					{
						item.ShowRecord = vm.ShowRecord;
					}
					break;
				case "ShowSpline":
					foreach (TestProfileViewModel item in Profiles)
					{
						item.ShowSpline = vm.ShowSpline;
					}
					break;
				case "RunGraph":
					foreach (TestProfileViewModel item in Profiles)
					{
						item.RunGraph = vm.RunGraph;
					}
					break;
				case "RunSpeed":
					foreach (TestProfileViewModel item in Profiles)
					{
						item.RunSpeed = vm.RunSpeed;
					}
					break;
				case "RunTorque":
					foreach (TestProfileViewModel item in profiles)
					{
						item.RunTorque = vm.RunTorque;
					}
					break;
			}
			doingGlobalUpdate = false;
			chartManager.Updating = false;
		}

		// Unloads a show's profiles
		private void UnLoad()
		{
			chartManager.Updating = true;
			chartManager.UnLoad();
			if (profiles != null)
			{
				// The saved flags are replaced, not merged, so only the axes of the show being
				// unloaded are kept. When two profiles share one axis, the last one's flags win.
				settings.Clear();
				foreach (TestProfileViewModel item in Profiles)
				{
					settings[item.Profile.AxisId] = new bool[] { item.ShowFixed, item.ShowRecord, item.ShowSpline, item.RunGraph, item.RunSpeed, item.RunTorque, item.IsSelected };
					item.UnLoad();
					item.PropertyChanged -= Profile_PropertyChanged;
				}
				Profiles.Clear();
				Profiles = null;
			}
			chartManager.Updating = false;
		}

		public Show Show
		{
			get
			{
				return show;
			}
			set
			{
				if (!Equals(show, value))
				{
					if (show != null)
					{
						UnLoad();
					}
					show = value;
					if (show != null)
					{
						Load();
					}
					RaisePropertyChanged("Show");
				}
			}
		}

		public bool SelectAll
		{
			get
			{
				return selectAll;
			}
			set
			{
				if (profiles != null)
				{
					chartManager.Updating = true;
					// Only profiles whose state differs are set, and each change runs through
					// Profile_PropertyChanged. The flag is stored afterwards and also applies to
					// profiles built by later loads.
					profiles.Where(x => x.IsSelected != value).ToList().ForEach(c => c.IsSelected = value);
					chartManager.Updating = false;
				}
				Set(ref selectAll, value);
			}
		}

		public bool Global
		{
			get
			{
				return global;
			}
			set
			{
				Set(ref global, value);
			}
		}

		private const int StreamIntervalOff = 1;
		private int streamIntervalIndex;
		private readonly IMediaService mediaService;

		public int StreamIntervalIndex
		{
			get { return streamIntervalIndex; }
			set { Set(ref streamIntervalIndex, value); }
		}

		private bool loopShow;
		private int loopCount;
		private int loopsExecuted;
		private bool isLoopRestart;
		private bool suppressLoopRestart;

		public bool LoopShow
		{
			get { return loopShow; }
			set { Set(ref loopShow, value); }
		}

		public int LoopCount
		{
			get { return loopCount; }
			// Negative counts are clamped to 0, and TestModeChanged treats 0 as looping without
			// limit.
			set { Set(ref loopCount, Math.Max(0, value)); }
		}

		public int LoopsExecuted
		{
			get { return loopsExecuted; }
			private set { Set(ref loopsExecuted, value); }
		}

		/// <summary>
		/// Makes the next Run-to-Manage transition count as no loop and trigger no restart.
		/// TestModeChanged and RunStart clear the flag again.
		/// </summary>
		public void CancelLoopRestart()
		{
			suppressLoopRestart = true;
		}

		public ObservableCollection<TestProfileViewModel> Profiles
		{
			get
			{
				return profiles;
			}
			private set
			{
				Set(ref profiles, value);
			}
		}

		public TestChartManager ChartManager
		{
			get
			{
				return chartManager;
			}
		}

		protected override void ModeChanged()
		{
			if (Equals(dataService.Mode, Modes.Test) && !Equals(currentMode, Modes.Test))
			{
				// Entering Test mode restores the show remembered on leaving it. When none was
				// remembered, it falls back to the data service's selected show.
				if (dataService.SelectedShow != null && selectedShow == null)
				{
					selectedShow = dataService.SelectedShow;
				}
				Show = selectedShow;
				dataService.TestMode = TestModes.Manage;
			}
			else if (Equals(currentMode, Modes.Test))
			{
				// Leaving Test mode stops any run, unloads the profiles and remembers the show for
				// the next return.
				dataService.TestMode = TestModes.Manage;
				UnLoad();
				selectedShow = show;
				Show = null;
			}
			currentMode = dataService.Mode;
		}

		protected override void TestModeChanged()
		{
			RunStartCommand.RaiseCanExecuteChanged();
			RunStopCommand.RaiseCanExecuteChanged();
			RaisePropertyChanged("ControlsEnabled");

			// Only the Run-to-Manage transition is handled. Example with LoopShow on and LoopCount
			// 3: the first two runs end with LoopsExecuted at 1 and 2, so a restart is queued each
			// time. The third run reaches 3 and looping stops.
			if (Equals(currentTestMode, TestModes.Run) && Equals(dataService.TestMode, TestModes.Manage))
			{
				mediaService.Pause();

				if (!suppressLoopRestart)
				{
					LoopsExecuted++;
					if (loopShow)
					{
						if (loopCount == 0 || loopsExecuted < loopCount)
						{
							// Queued at Background priority instead of being called here, so the
							// restart runs after the current mode change has finished being
							// handled.
							System.Windows.Application.Current.Dispatcher.BeginInvoke(
								new Action(LoopRestart),
								System.Windows.Threading.DispatcherPriority.Background);
						}
					}
				}
				suppressLoopRestart = false;
			}

			currentTestMode = dataService.TestMode;
		}

		private void LoopRestart()
		{
			// Conditions are checked again because a stop, a count change or a mode change may
			// have happened between queuing and running.
			if (!loopShow || suppressLoopRestart)
				return;

			if (loopCount != 0 && loopsExecuted >= loopCount)
				return;

			if (!Equals(dataService.TestMode, TestModes.Manage))
				return;

			if (!RunStartCommand.CanExecute(null))
				return;

			// Tells RunStart this is a loop restart so LoopsExecuted isn't reset. The finally
			// block clears the flag even if RunStart throws.
			isLoopRestart = true;
			try
			{
				RunStart();
			}
			finally
			{
				isLoopRestart = false;
			}
		}

		public RelayCommand RunStartCommand
		{
			get
			{
				return runStartCommand
				 ?? (runStartCommand = new RelayCommand(RunStart, // Method to execute
					() =>
					{
						if (Profiles != null)
						{
							if (Profiles.FirstOrDefault(x => x.IsEnabled && x.IsSelected) != null)
							{
								return !Equals(dataService.TestMode, TestModes.Run);
							}
						}
						return false;
					}));
			}
		}

		public RelayCommand RunStopCommand
		{
			get
			{
				return runStopCommand ??
				 (runStopCommand = new RelayCommand(RunStop, // Method to execute
					() =>
					{
						return Equals(dataService.TestMode, TestModes.Run);
					}));
			}
		}

		private void RunStart()
		{
			suppressLoopRestart = false;
			if (!isLoopRestart)
				LoopsExecuted = 0;

			TestProfileViewModel.Initialize();
			dataService.TestMode = TestModes.Run;
			// Test mode is read back after being set. With the stream interval off, video starts
			// together with the run; otherwise playback is left to RunMotionStarted.
			if (Equals(dataService.TestMode, TestModes.Run) && streamIntervalIndex == StreamIntervalOff)
			{
				mediaService.PlayFromStart();
			}
		}

		/// <summary>
		/// Called when the arc enters its motion-display window.
		/// Starts video playback so video and arc visually line up.
		///
		/// Guarded by TestMode==Run so this is a no-op outside of a run.
		/// </summary>
		internal void RunMotionStarted()
		{
			if (Equals(dataService.TestMode, TestModes.Run))
			{
				mediaService.PlayFromStart();
			}
		}

		private void RunStop()
		{
			// The restart is cancelled before the mode change, so the Run-to-Manage transition it
			// causes is neither counted nor restarted.
			CancelLoopRestart();
			dataService.TestMode = TestModes.Manage;
		}

		public override void Cleanup()
		{
			UnLoad();
			if (show != null)
			{
				Show = null;
			}
			selectedShow = null;
			if (chartManager != null)
			{
				chartManager.Cleanup();
				chartManager = null;
			}
			base.Cleanup();
		}

	}

}
