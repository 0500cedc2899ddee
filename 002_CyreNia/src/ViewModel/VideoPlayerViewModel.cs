/*
 * Exposes play, pause and pop-out commands over the shared media service. Play and pause are
 * allowed only when media is loaded, the player is in the matching state, and no recording or test
 * run is in progress. All three can-execute checks are re-queried together whenever any of these
 * change: the media's HasMedia, IsPlaying or IsPoppedOut; the data service's CreateMode; or the
 * mode or test mode.
 */
using System;
using GalaSoft.MvvmLight.CommandWpf;
using CyreNia.Model;
using CyreNia.Services;

namespace CyreNia.ViewModel
{
    public class VideoPlayerViewModel : MyViewModelBase
    {
        private readonly IMediaService media;

        public VideoPlayerViewModel(IDataService dataService,
            IDialogService dialogService,
            IMediaService media)
            : base(dataService, dialogService)
        {
            // Media is required up front because every command and can-execute check reads it.
            if (media == null) throw new ArgumentNullException("media");

            this.media = media;
            // Both subscriptions are removed again in Cleanup.
            this.media.PropertyChanged += Media_PropertyChanged;
            this.dataService.PropertyChanged += DataService_PropertyChanged;

            PlayCommand = new RelayCommand(Play, CanPlay);
            PauseCommand = new RelayCommand(Pause, CanPause);
            TogglePopoutCommand = new RelayCommand(TogglePopout, CanTogglePopout);
        }

        public IMediaService Media { get { return media; } }

        public RelayCommand PlayCommand { get; private set; }
        public RelayCommand PauseCommand { get; private set; }
        public RelayCommand TogglePopoutCommand { get; private set; }

        /// <summary>
        /// True when transport controls should be usable. False while recording
        /// and during Test/Run (the arc motion owns playback).
        /// </summary>
        public bool TransportAllowed
        {
            get
            {
                return !Equals(dataService.CreateMode, CreateModes.Record)
                    && !Equals(dataService.TestMode, TestModes.Run);
            }
        }

        private void Play()
        {
            media.Play();
        }

        private bool CanPlay()
        {
            return media.HasMedia && !media.IsPlaying && TransportAllowed;
        }

        private void Pause()
        {
            media.Pause();
        }

        private bool CanPause()
        {
            return media.IsPlaying && TransportAllowed;
        }

        private void TogglePopout()
        {
            media.IsPoppedOut = !media.IsPoppedOut;
        }

        private bool CanTogglePopout()
        {
            // A popped-out player can still be toggled back after its media is gone.
            return media.HasMedia || media.IsPoppedOut;
        }

        protected override void ModeChanged()
        {
            RaiseAllCanExecuteChanged();
        }

        protected override void TestModeChanged()
        {
            RaiseAllCanExecuteChanged();
        }

        private void DataService_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only CreateMode matters here; mode and test mode changes arrive through the
            // overrides.
            if (e.PropertyName == "CreateMode")
                RaiseAllCanExecuteChanged();
        }

        private void Media_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "HasMedia" || e.PropertyName == "IsPlaying" || e.PropertyName == "IsPoppedOut")
                RaiseAllCanExecuteChanged();
        }

        /// <summary>
        /// All three are raised together because TransportAllowed and the media state feed more
        /// than one command.
        /// </summary>
        private void RaiseAllCanExecuteChanged()
        {
            PlayCommand.RaiseCanExecuteChanged();
            PauseCommand.RaiseCanExecuteChanged();
            TogglePopoutCommand.RaiseCanExecuteChanged();
        }

        public override void Cleanup()
        {
            // Detaching stops the shared services from holding this view model and calling into it
            // after cleanup.
            media.PropertyChanged -= Media_PropertyChanged;
            dataService.PropertyChanged -= DataService_PropertyChanged;
            base.Cleanup();
        }
    }
}
