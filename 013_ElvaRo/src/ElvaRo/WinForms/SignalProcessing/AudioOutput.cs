using System;
using System.Runtime.CompilerServices;
using ElvaRo.WinForms;

namespace ElvaRo.WinForms.SignalProcessing
{
    public sealed partial class AudioOutput : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Occurs when previously stopped instance is started.
        /// </summary>
        public event StartedEventHandler Started;

        /// <summary>
        /// Occurs when previously started instance is stopped.
        /// </summary>
        public event StoppedEventHandler Stopped;

        /// <summary>
        /// Creates the audio output control.
        /// </summary>
        public AudioOutput()
        {
            // The handler is kept in a field so the finalizer can unsubscribe this same delegate
            // instance.
            _licenseChangedHandler = new System.Action<object, ElvaRo.Licensing.CustomDataEventArgs>(HandleLicenseChanged);
            ElvaRo.Licensing.CustomWeakEventAggregator.Subscribe(_licenseChangedHandler);
            InitializeControl();
        }

        /// <summary>
        /// Setting _needDisposeSound lets a running write thread leave its loop, release the
        /// DirectSound objects and clear its reference.
        /// </summary>
        ~AudioOutput()
        {
            ElvaRo.Licensing.CustomWeakEventAggregator.Unsubscribe(_licenseChangedHandler);
            Started = null;
            Stopped = null;
            _needDisposeSound = true;
        }
    }
}
