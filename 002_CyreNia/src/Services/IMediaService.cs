/*
 * Contract for media playback. It can open and close a file, play, pause, stop and seek, and it
 * exposes the video frame as an ImageSource along with playback state, name, time text and
 * position. Changes are raised through PropertyChanged, and Duration is nullable, unlike Position.
 */
using System;
using System.ComponentModel;
using System.Windows.Media;

namespace CyreNia.Services
{
    public interface IMediaService : INotifyPropertyChanged
    {
        ImageSource VideoImage { get; }

        bool HasMedia { get; }

        bool HasVideo { get; }

        bool IsPlaying { get; }

        bool IsPoppedOut { get; set; }

        string MediaName { get; }
        string TimeDisplay { get; }

        TimeSpan Position { get; }

        TimeSpan? Duration { get; }

        void Open(string path);
        void Close();
        void Play();
        void PlayFromStart();
        void Pause();
        void Stop();
        void Seek(TimeSpan position);
        void Cleanup();
    }
}
