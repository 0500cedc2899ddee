using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using CyreNia.Model;
using CyreNia.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.ComponentModel;
using CyreNia.Localization;
using CyreNia.Properties;

namespace CyreNia.ViewModel
{
    public class RecordViewModel : MyViewModelBase
    {
        private readonly CreateChartManager cm;
        private readonly IMediaService mediaService;

        private double interval;
        private bool isPaused;
        private bool isPlaying;
        private bool isStopped;
        private bool isRunning;
        private bool hasRecording;
        private List<RecordProfileViewModel> profiles;
        private string selectedControlType;
        private FitTypes fit;
        private readonly RecordSelections selections;
        private bool skipRecordAgainQuestion;
        private bool skipClearQuestion;

        public RecordViewModel(IDataService dataService, IDialogService dialogService, CreateChartManager cm,
            IMediaService mediaService, RecordSelections selections)
            : base(dataService, dialogService)
        {
            this.cm = cm;
            this.mediaService = mediaService;
            // The selections are this show's saved ones, so a rebuilt page restores them.
            this.selections = selections ?? new RecordSelections();
            fit = cm.CreateChart.Fit;
            isPaused = false;
            isStopped = false;
            isPlaying = false;
            isRunning = false;
            hasRecording = false;
            // A remembered interval only counts when positive; zero means the user never set one,
            // so the default setting is used.
            interval = this.selections.Interval > 0
                ? this.selections.Interval
                : Settings.Default.DefaultInterval;
            selectedControlType = this.selections.ControlType ?? UIStrings.RecordingControlTypeDefault;
            ControlTypeChangedCommand = new RelayCommand(ControlTypeChanged);
            PlayCommand = new RelayCommand(Play, () => !isPlaying && ReadyToRecord);
            PauseCommand = new RelayCommand(Pause, () => isPlaying);
            StopCommand = new RelayCommand(Stop, () => isPlaying);
            CancelCommand = new RelayCommand(Cancel, () => !isPlaying);
            SaveCommand = new RelayCommand(Save, () => !isPlaying && hasRecording);
            ClearCommand = new RelayCommand(Clear, () => !isPlaying && hasRecording);
            
            // The show must be loaded before profile view models are built from its profiles.
            cm.EnsureShowLoaded();

            profiles = new List<RecordProfileViewModel>();
            foreach (var profile in dataService.SelectedShow.Profiles)
            {
                var vm = new RecordProfileViewModel(profile, cm);
                vm.PropertyChanged += Profile_PropertyChanged;
                Profiles.Add(vm);
                // A profile that already holds a recording overrides the interval, and the last
                // such profile in the show wins, so every axis records at the rate of existing
                // takes.
                if (profile.RecordedSample != null && profile.RecordedSample.Count > 0)
                {
                    interval = profile.RecordedSample.Interval;
                }
            }

            // Applied after the loop so every profile gets the final interval, not the one current
            // when it was created.
            foreach (var p in Profiles)
            {
                p.Interval = interval;
            }

            // Pushes the restored control type to every profile and refreshes the play button and
            // hint before the axis selections are restored.
            ControlTypeChanged();

            // Restore the axes the user had selected for this show, once the option value
            // and interval are set so the substitutions the restore depends on are settled.
            foreach (var profile in Profiles)
            {
                // Disabled profiles are never restored as selected, even if the id was remembered.
                if (profile.IsEnabled && this.selections.IsProfileSelected(profile.Profile.Id))
                {
                    profile.RestoreSelection();
                }
            }
        }

        public List<RecordProfileViewModel> Profiles
        {
            get => profiles;
            set => Set(ref profiles, value);
        }

        public RelayCommand PlayCommand { get; private set; }

        public RelayCommand PauseCommand { get; private set; }

        public RelayCommand StopCommand { get; private set; }

        public RelayCommand CancelCommand { get; private set; }

        public RelayCommand SaveCommand { get; private set; }

        public RelayCommand ClearCommand { get; private set; }

        public RelayCommand ControlTypeChangedCommand { get; private set; }

        public double Interval
        {
            get => interval;

            set
            {
                // Values below the minimum are raised to it, so a value of 0 becomes the minimum
                // rather than being rejected.
                if (value < Settings.Default.MinimumInterval) value = Settings.Default.MinimumInterval;
                if (!Equals(interval, value))
                {
                    Set(ref interval, value);
                    // Stored so the interval survives a page rebuild; the clamped value is stored,
                    // not the typed one.
                    selections.Interval = value;
                    // Setting each profile's Interval property also sets its Rate
                    // property.  That in turn changes the Range property, which
                    // must be recalculated and checked.
                    foreach (var p in Profiles)
                    {
                        p.Interval = value;
                    }
                }
                else
                {
                    // Restore the text if it's a valid value but
                    // equal to the old value.
                    RaisePropertyChanged(nameof(Interval));
                }
            }
        }

        public string ShowName
        {
            get
            {
                if (dataService.SelectedShow == null)
                {
                    return string.Empty;
                }
                return dataService.SelectedShow.Name;
            }
        }

        public bool IsPlaying => isPlaying;

        /// <summary>Text describing the current recording state.</summary>
        public string StatusText
        {
            get
            {
                if (isPlaying)
                {
                    return UIStrings.RecordingStatusRecording;
                }
                // Paused or stopped status shows only once a take exists; otherwise the state
                // reads as ready.
                if (hasRecording && isPaused)
                {
                    return UIStrings.RecordingStatusPaused;
                }
                if (hasRecording && isStopped)
                {
                    return UIStrings.RecordingStatusStopped;
                }
                return UIStrings.RecordingStatusReady;
            }
        }

        /// <summary>A count of how many of the profiles are selected.</summary>
        public string SelectedAxesText
        {
            get
            {
                int count = Profiles.Count(x => x.IsSelected);
                return string.Format(UIStrings.RecordingAxesSelected, count, Profiles.Count);
            }
        }

        /// <summary>
        /// The default option value stands for "no control chosen yet", so recording needs a real
        /// choice.
        /// </summary>
        public bool NeedsControl => Equals(SelectedControlType, UIStrings.RecordingControlTypeDefault);

        /// <summary>
        /// Also true while Profiles is null, so the hint can be evaluated before profiles exist.
        /// </summary>
        public bool NeedsAxis => Profiles == null || !Profiles.Any(x => x.IsSelected);

        /// <summary>What still needs to be done before recording can start, or null if nothing does.</summary>
        public string RecordHint
        {
            get
            {
                if (NeedsControl && NeedsAxis) return UIStrings.RecordHintControlAndAxis;
                if (NeedsControl) return UIStrings.RecordHintControl;
                if (NeedsAxis) return UIStrings.RecordHintAxis;
                return null;
            }
        }

        /// <summary>True when the recording hint should be shown.</summary>
        public bool ShowRecordHint => RecordHint != null && !isPlaying;

        /// <summary>
        /// True when a take has been made but not yet saved or cancelled — a recording is
        /// playing or paused, or a finished take is waiting.
        /// </summary>
        public bool HasUnsavedTake => hasRecording || isPlaying;

        /// <summary>
        /// Stops a take still playing, then saves it if there is one waiting.
        /// </summary>
        public void KeepTake()
        {
            // Stopping first ends the recording, so the save below writes a finished take rather
            // than one still running.
            if (isPlaying)
            {
                Stop();
            }
            if (hasRecording)
            {
                Save();
            }
        }

        /// <summary>
        /// Tells the recording hint and the play button's tooltip to re-evaluate both conditions.
        /// </summary>
        private void RaiseNeedsChanged()
        {
            RaisePropertyChanged(nameof(NeedsControl));
            RaisePropertyChanged(nameof(NeedsAxis));
            RaisePropertyChanged(nameof(RecordHint));
            RaisePropertyChanged(nameof(ShowRecordHint));
        }

        public bool JoystickEnabled => dataService.JoystickInfo.InstanceGuid != Guid.Empty;

        public string SelectedControlType
        {
            get => selectedControlType;

            set
            {
                Set(ref selectedControlType, value);
                selections.ControlType = value;
            }
        }

        /// <summary>
        /// A value indicating whether things are ready to start recording.
        /// Currently this checks that a control type has been chosen
        /// and one or more axes are selected.
        /// </summary>
        public bool ReadyToRecord
        {
            get
            {
                // Fails when no chart exists, the default control type is still selected, or no
                // axis is selected; otherwise it still reports false while playing.
                if (cm.CreateChart != null &&
                    !SelectedControlType.Equals(UIStrings.RecordingControlTypeDefault) &&
                    Profiles.FirstOrDefault(x => x.IsSelected) != null)
                {
                    return !isPlaying;
                }
                return false;
            }
        }

        public bool IsRunning
        {
            get => isRunning;

            set => Set(ref isRunning, value);
        }

        public FitTypes Fit
        {
            get => fit;

            set
            {
                fit = value;
                if (cm.CreateChart != null)
                {
                    cm.CreateChart.Fit = value;
                }
            }
        }

        /// <summary>
        /// The interval values that should be marked as ticks
        /// on the Record Interval slider.
        /// </summary>
        public static System.Windows.Media.DoubleCollection Ticks
        {
            get
            {
                DoubleCollection result = new DoubleCollection();
                // Ticks start at the minimum rounded up and include every whole value divisible by
                // the tick frequency, up to and including the maximum. With minimum 2.5, maximum
                // 20 and frequency 5, the ticks are 5, 10, 15 and 20.
                for (var x = (int) Math.Ceiling(Settings.Default.MinimumInterval);
                    x <= Settings.Default.MaxInterval;
                    x++)
                {
                    if (x % Settings.Default.RecordTickFrequency == 0)
                    {
                        result.Add(x);
                    }
                }

                return result;
            }
        }

        private void Profile_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!(sender is RecordProfileViewModel p))
            {
                return;
            }
            if (Equals(e.PropertyName, nameof(RecordProfileViewModel.IsSelected)))
            {
                // Every selection change is saved at once, so the remembered state always matches
                // the checkboxes.
                selections.SetProfileSelected(p.Profile.Id, p.IsSelected);
                PlayCommand.RaiseCanExecuteChanged();
                RaisePropertyChanged(nameof(SelectedAxesText));
                RaiseNeedsChanged();
            }
        }

        private void ControlTypeChanged()
        {
            // This may never actually get used;
            // the idea is that the control type affects how sample rates are
            // constrained (at least, for motors where the sample rate can be
            // varied, such as a stepper, but not for motors that are rotated
            // at a fixed speed, like a rotor).  To be used, this would have to
            // be hooked into RecordProfileViewModel.Rate and Range.
            foreach (RecordProfileViewModel p in Profiles)
            {
                p.ControlType = SelectedControlType;
            }
            PlayCommand.RaiseCanExecuteChanged();
            RaiseNeedsChanged();
        }

        private void RaiseAllCanExecuteChanged()
        {
            PlayCommand.RaiseCanExecuteChanged();
            PauseCommand.RaiseCanExecuteChanged();
            StopCommand.RaiseCanExecuteChanged();
            CancelCommand.RaiseCanExecuteChanged();
            SaveCommand.RaiseCanExecuteChanged();
            ClearCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged(nameof(IsRunning));
            RaisePropertyChanged(nameof(IsPlaying));
            RaisePropertyChanged(nameof(StatusText));
            RaisePropertyChanged(nameof(ShowRecordHint));
        }

        private void Play()
        {
            // Ask before recording over a finished take that is still held on the record page.
            if (isStopped && hasRecording && !skipRecordAgainQuestion)
            {
                if (!dialogService.ConfirmDialog(UIStrings.RecordConfirmRecordAgain,
                        UIStrings.RecordRecordAgain, UIStrings.RecordKeepTake,
                        UIStrings.DialogDontAskUntilSaveOrCancel,
                        out bool skipRecordAgain, MessageKind.Warning))
                {
                    return;
                }

                skipRecordAgainQuestion = skipRecordAgain;
            }

            // Joystick control types need an initialized joystick; other control types skip this
            // check.
            if (Equals(selectedControlType, UIStrings.RecordingControlTypeJoystickPosition) ||
                Equals(selectedControlType, UIStrings.RecordingControlTypeJoystickSpeed))
            {
                if (!dataService.Joystick.Initialized)
                {
                    dialogService.MessageDialog(UIStrings.RecordControllerNotDetected, MessageKind.Information);
                    return;
                }
            }

            // A new take starts when nothing has been recorded or the last take was stopped;
            // resuming from pause continues the same take.
            bool freshTake = !hasRecording || isStopped;

            if (freshTake)
            {
                // Parked profiles are deselected and never reach PrepareForRecord
                // or check their range, so a profile whose range cannot be made to
                // fit would otherwise be dropped from the take with nothing said.
                var tooLarge = Profiles.Where(x => x.IsSelected && x.RangeError != null).ToList();
                if (tooLarge.Count > 0)
                {
                    dialogService.MessageDialog(string.Format(
                            ErrorStrings.RecordRangeTooLarge,
                            string.Join(Environment.NewLine, tooLarge.Select(x => x.RangeErrorLine))),
                        MessageKind.Error);
                    return;
                }

                cm.CreateChart.Fit = Fit;
                try
                {
                    foreach (RecordProfileViewModel p in
                        Profiles.Where(x => x.IsSelected))
                    {
                        p.PrepareForRecord();
                    }
                }
                catch (Exception ex)
                {
                    // A motor that cannot be made to hold its settings cannot run the
                    // programme as recorded. Senders already queued for the other
                    // motors are withdrawn rather than being sent with no recording.
                    Log.Error($"{nameof(RecordViewModel)}: {nameof(Play)}: a motor didn't accept its settings", ex);
                    // Every selected profile is withdrawn, including those never prepared because
                    // the exception came first.
                    foreach (RecordProfileViewModel p in
                        Profiles.Where(x => x.IsSelected))
                    {
                        p.CancelPrepare();
                    }
                    dialogService.MessageDialog(
                        string.Format(ErrorStrings.RecordStartError, ex.Message),
                        MessageKind.Error);
                    return;
                }
                // Set only after every profile is prepared, so a failed start leaves no take
                // recorded.
                hasRecording = true;
                cm.CreateChart.StartRecording();
                isStopped = false;
                isPaused = false;
            }
            else if (isPaused)
            {
                isStopped = false;
                isPaused = false;
            }

            isPlaying = true;
            IsRunning = true;
            if (freshTake)
            {
                // A new take restarts the media from the beginning so the recording lines up with
                // the start of the show; a resumed take continues from where the media paused.
                mediaService.PlayFromStart();
            }
            else
            {
                mediaService.Play();
            }

            foreach (RecordProfileViewModel p in Profiles.Where(x => x.IsSelected))
            {
                p.Play();
            }

            RaiseAllCanExecuteChanged();
        }

        private void Pause()
        {
            if (!isPlaying) return;
            mediaService.Pause();
            foreach (RecordProfileViewModel p in Profiles.Where(x => x.IsSelected))
            {
                p.Pause();
            }
            isPlaying = false;
            isPaused = true;
            // Still running while paused; only stop, clear or end marks it not running.
            IsRunning = true;
            RaiseAllCanExecuteChanged();
        }

        private void Stop()
        {
            if (!isPlaying) return;
            mediaService.Stop();
            foreach (RecordProfileViewModel p in Profiles.Where(x => x.IsSelected))
            {
                p.Stop();
            }
            cm.CreateChart.StopRecording();
            isPlaying = false;
            isStopped = true;
            IsRunning = false;
            RaiseAllCanExecuteChanged();
        }

        private void Clear()
        {
            // Only meaningful once a recording has been stopped and is just being held
            // for review; the button is disabled the rest of the time, the guard is a
            // belt and braces for any other call.
            if (isPlaying || !hasRecording) return;

            if (!skipClearQuestion)
            {
                if (!dialogService.ConfirmDialog(UIStrings.RecordConfirmClear,
                        UIStrings.RecordClearTake, UIStrings.RecordKeepTake,
                        UIStrings.DialogDontAskUntilSaveOrCancel,
                        out bool skipClear, MessageKind.Warning))
                {
                    return;
                }

                skipClearQuestion = skipClear;
            }

            mediaService.Stop();
            cm.CreateChart.StopRecording();
            // Only selected profiles are cleared; profiles deselected after recording keep their
            // take.
            foreach (RecordProfileViewModel p in Profiles.Where(x => x.IsSelected))
            {
                p.CancelPrepare();
                p.ClearTake();
            }
            hasRecording = false;
            isStopped = false;
            isPaused = false;
            IsRunning = false;
            RaiseAllCanExecuteChanged();
        }

        private void Cancel()
        {
            if (isPlaying) return;

            // Only a finished but unsaved recording is worth asking about; cancelling
            // before anything has been recorded discards nothing.
            if (hasRecording && !dialogService.ConfirmDialog(
                    UIStrings.RecordConfirmDiscard, UIStrings.RecordDiscardTake,
                    UIStrings.RecordKeepRecording, MessageKind.Warning))
            {
                return;
            }

            EndRecording();
        }

        private void Save()
        {
            if (isPlaying) return;
            // Disabled profiles are skipped even when selected, so their takes are not saved.
            foreach (RecordProfileViewModel p in
                Profiles.Where(x => x.IsSelected && x.IsEnabled))
            {
                p.SaveRecording();
            }
            EndRecording();
        }

        private void EndRecording()
        {
            mediaService.Stop();
            cm.CreateChart.StopRecording();
            // Handlers are removed before unloading, so the profiles raise no more selection
            // changes into this view model and can be released.
            foreach (RecordProfileViewModel p in Profiles)
            {
                p.PropertyChanged -= Profile_PropertyChanged;
                p.UnLoad();
            }

            Profiles.Clear();
            // The chart is reloaded from the show so it reflects whatever was just saved before
            // the mode returns to Create.
            cm.CreateChart.LoadShow(dataService.SelectedShow);
            dataService.Mode = Modes.Create;
            dataService.CreateMode = CreateModes.Create;
            Messenger.Default.Send(new RecordingCompleteMessage());
        }

        public override void Cleanup()
        {
            // Stop does nothing unless a take is playing, so cleanup is harmless when idle.
            Stop();
            if (isPaused && IsRunning)
            {
                // The profiles stopped capturing at Pause; their stream handlers come off in
                // UnLoad below.
                mediaService.Stop();
                cm.CreateChart.StopRecording();
                isPaused = false;
                IsRunning = false;
            }
            if (Profiles != null)
            {
                foreach (RecordProfileViewModel p in Profiles)
                {
                    p.UnLoad();
                }
            }

            base.Cleanup();
        }

        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(typeof(RecordViewModel));
    }
}
