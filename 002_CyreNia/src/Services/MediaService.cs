using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Media;
using System.Windows.Threading;
using CyreNia.Model;

namespace CyreNia.Services
{
    /// <summary>
    /// Plays the media linked to the selected show, and reopens it when the show or its media
    /// location changes. The video is drawn into VideoImage; position and time text are refreshed
    /// while it plays.
    /// </summary>
    public class MediaService : ObservableObject, IMediaService
    {
        private readonly IDataService dataService;
        private readonly MediaPlayer player = new MediaPlayer();
        private readonly DispatcherTimer clock = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(200) };
        private Show show;
        private string path;
        private bool isPlaying;
        private bool isPoppedOut;
        private ImageSource videoImage;

        public MediaService(IDataService dataService)
        {
            this.dataService = dataService;
            player.MediaOpened += Player_MediaOpened;
            player.MediaEnded += (s, e) => Stop();
            player.MediaFailed += (s, e) => Close();
            clock.Tick += (s, e) => RaiseTime();
            dataService.PropertyChanged += DataService_PropertyChanged;
            Follow(dataService.SelectedShow);
        }

        public ImageSource VideoImage
        {
            get { return videoImage; }
            private set { Set(ref videoImage, value); }
        }

        public bool HasMedia => path != null;

        public bool HasVideo => HasMedia && player.HasVideo;

        public bool IsPlaying
        {
            get { return isPlaying; }
            private set
            {
                if (Set(ref isPlaying, value))
                {
                    if (value) clock.Start(); else clock.Stop();
                }
            }
        }

        public bool IsPoppedOut
        {
            get { return isPoppedOut; }
            set { Set(ref isPoppedOut, value); }
        }

        public string MediaName => path == null ? string.Empty : Path.GetFileName(path);

        /// <summary>
        /// "m:ss / m:ss", the position and the length when it is known.
        /// </summary>
        public string TimeDisplay => Duration.HasValue
            ? string.Format("{0:m\\:ss} / {1:m\\:ss}", Position, Duration.Value)
            : string.Format("{0:m\\:ss}", Position);

        public TimeSpan Position => HasMedia ? player.Position : TimeSpan.Zero;

        public TimeSpan? Duration => HasMedia && player.NaturalDuration.HasTimeSpan ? player.NaturalDuration.TimeSpan : null;

        public void Open(string path)
        {
            Close();
            if (string.IsNullOrWhiteSpace(path) || !File.Exists(path))
            {
                return;
            }
            this.path = path;
            player.Open(new Uri(path, UriKind.Absolute));
            RaiseMedia();
        }

        public void Close()
        {
            IsPlaying = false;
            player.Close();
            path = null;
            VideoImage = null;
            RaiseMedia();
        }

        public void Play()
        {
            if (!HasMedia) return;
            player.Play();
            IsPlaying = true;
        }

        public void PlayFromStart()
        {
            Seek(TimeSpan.Zero);
            Play();
        }

        public void Pause()
        {
            if (!HasMedia) return;
            player.Pause();
            IsPlaying = false;
            RaiseTime();
        }

        public void Stop()
        {
            if (!HasMedia) return;
            player.Stop();
            IsPlaying = false;
            RaiseTime();
        }

        public void Seek(TimeSpan position)
        {
            if (!HasMedia) return;
            player.Position = position < TimeSpan.Zero ? TimeSpan.Zero : position;
            RaiseTime();
        }

        public void Cleanup()
        {
            dataService.PropertyChanged -= DataService_PropertyChanged;
            Follow(null);
            Close();
        }

        private void DataService_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IDataService.SelectedShow))
            {
                Follow(dataService.SelectedShow);
            }
        }

        private void Show_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Show.MediaLocation))
            {
                Open(show.MediaLocation);
            }
        }

        private void Follow(Show newShow)
        {
            if (show != null) show.PropertyChanged -= Show_PropertyChanged;
            show = newShow;
            if (show == null)
            {
                Close();
                return;
            }
            show.PropertyChanged += Show_PropertyChanged;
            Open(show.MediaLocation);
        }

        private void Player_MediaOpened(object sender, EventArgs e)
        {
            VideoImage = player.HasVideo
                ? new DrawingImage(new VideoDrawing { Player = player, Rect = new System.Windows.Rect(0, 0, player.NaturalVideoWidth, player.NaturalVideoHeight) })
                : null;
            RaiseMedia();
        }

        private void RaiseMedia()
        {
            RaisePropertyChanged(nameof(HasMedia));
            RaisePropertyChanged(nameof(HasVideo));
            RaisePropertyChanged(nameof(MediaName));
            RaiseTime();
        }

        private void RaiseTime()
        {
            RaisePropertyChanged(nameof(Position));
            RaisePropertyChanged(nameof(Duration));
            RaisePropertyChanged(nameof(TimeDisplay));
        }
    }
}
