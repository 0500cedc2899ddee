/*
 * Wraps a file-reading signal core in a WPF element so its settings can be bound as dependency
 * properties and its output received through events. Each property change callback copies the new
 * value into a field of the core. Setting IsReaderEnabled to true calls the core's StartMe, while
 * setting it to false only raises the core's stop flag. Events raised by the core are re-raised
 * from this element through StaticTools.FireEvent, which is passed the core's thread-invoking
 * flag. Started and Stopped also set IsReaderEnabled back to match the core, on the dispatcher
 * thread. Pipeline consumers attach and detach their handlers as a group through Connect and
 * Disconnect.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Runtime;

namespace ElvaRo.WPF.SignalProcessing
{
    /// <summary>
    /// Owns one core instance for its whole lifetime. Every setting except Caption lives twice: as
    /// a dependency property, and as the core field that the matching change callback copies it
    /// into.
    /// </summary>
    public sealed class SignalReader : System.Windows.FrameworkElement, IFileDataSource, IDataSource
    {
        /// <summary>
        /// These five events re-raise the core's events, which are wired in the constructor.
        /// Connect and Disconnect add and remove handlers on them directly.
        /// </summary>
        public event DataGeneratedEventHandler DataGenerated;
        public event EndOfFileEventHandler EndOfFile;
        public event MarkerReadEventHandler MarkerRead;
        public event StartedEventHandler Started;
        public event StoppedEventHandler Stopped;

        /// <summary>
        /// Created once in the constructor and exposed through OpenFileDialog.
        /// </summary>
        private ICommand m_FileDialogButtonCommand;
        /// <summary>
        /// Holds the reading state. Change callbacks do not run for a property's default value, so
        /// the core keeps its own initial field values until a property is set. Factor and
        /// OutputInterval default to the core's own constants, which keeps the two sides in step.
        /// </summary>
        private SignalReaderM m_Core;

        #region Dependency properties
        /// <summary>
        /// Dependency property for ThreadType.
        /// </summary>
        public static readonly DependencyProperty ThreadTypeProperty = DependencyProperty.Register("ThreadType", typeof(ThreadType), typeof(SignalReader), new PropertyMetadata(ThreadType.Thread, ThreadTypePropertyChanged, ThreadTypePropertyCoerceValue));
        /// <summary>
        /// Dependency property for Factor.
        /// </summary>
        public static readonly DependencyProperty FactorProperty = DependencyProperty.Register("Factor", typeof(double), typeof(SignalReader), new PropertyMetadata(SignalReaderM.DefaultFactor, FactorPropertyChanged));
        /// <summary>
        /// Dependency property for FileName.
        /// </summary>
        public static readonly DependencyProperty FileNameProperty = DependencyProperty.Register("FileName", typeof(string), typeof(SignalReader), new PropertyMetadata("", FileNameChanged));
        /// <summary>
        /// Dependency property for IsLooping.
        /// </summary>
        public static readonly DependencyProperty IsLoopingProperty = DependencyProperty.Register("IsLooping", typeof(bool), typeof(SignalReader), new PropertyMetadata(false, IsLoopingChanged));
        /// <summary>
        /// Dependency property for IsReaderEnabled.
        /// </summary>
        public static readonly DependencyProperty IsReaderEnabledProperty = DependencyProperty.Register("IsReaderEnabled", typeof(bool?), typeof(SignalReader), new PropertyMetadata(false, IsReaderEnabledChanged, IsReaderEnabledCoerceValue));
        /// <summary>
        /// Dependency property for OutputInterval.
        /// </summary>
        public static readonly DependencyProperty OutputIntervalProperty = DependencyProperty.Register("OutputInterval", typeof(uint), typeof(SignalReader), new PropertyMetadata(SignalReaderM.DefaultOutputInterval, OutputIntervalPropertyChanged));
        /// <summary>
        /// Dependency property for ThreadInvoking.
        /// </summary>
        public static readonly DependencyProperty ThreadInvokingProperty = DependencyProperty.Register("ThreadInvoking", typeof(bool), typeof(SignalReader), new PropertyMetadata(false, ThreadInvokingPropertyChanged));
        /// <summary>
        /// Dependency property for caption.
        /// </summary>
        public static readonly DependencyProperty CaptionProperty = DependencyProperty.Register("Caption", typeof(string), typeof(SignalReader), new PropertyMetadata(""));
        #endregion

        /// <summary>
        /// Returned by OpenFile and ReadAllData. Only OK means the core accepted the file; on any
        /// other value OpenFile restores the previous FileName.
        /// </summary>
        [System.ComponentModel.Description("Open result.")]
        public enum OpenResult
        {
            [System.ComponentModel.Description("File opened successfully.")]
            OK,

            [System.ComponentModel.Description("Signal reader is running.")]
            SignalReaderRunning,

            [System.ComponentModel.Description("File is not accessible.")]
            FileNotAccessible,

            [System.ComponentModel.Description("The extension is not one of the supported ones.")]
            UnknownExtension,

            [System.ComponentModel.Description("WAV audio format must be PCM. Others will fail.")]
            UnknownWaveFormat,

            [System.ComponentModel.Description("Installed license does not allow using SignalReader. Please contact support@vendor.example")]
            LicenseError,
        }


        /// <summary>
        /// ReadAllData returns these as an array alongside the sample arrays.
        /// </summary>
        [System.ComponentModel.Description("Marker.")]
        public struct Marker
        {
            [System.ComponentModel.Description("Type.")]
            public int Type;
            [System.ComponentModel.Description("Time stamp.")]
            public double TimeStamp;
        }

        #region Additional structs & enums
        public enum WavHeaderReadResult
        {
            OK,
            InvalidWavFormat
        }

        public enum FileFormat
        {
            Wav,
            Sid,
            Ssd
        }

        public enum ReadSampleBundlesStatus
        {
            AllSamplesRead,
            SamplesPartiallyReadEndOfFile,
            SamplesPartiallyReadMarkerNext,
            Marker
        }

        /// <summary>
        /// Sequential layout with Pack = 1 leaves no padding. The six fields therefore take 16
        /// bytes, in the same order as the fields of a standard WAV fmt chunk.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct WavInfo
        {
            // Aside of chunk info these are the only Wav parameters we need
            public short sAudioFormat;
            public short sChannels;
            public int iSampleRate;
            public int iByteRate;
            public short sBlockAlign;
            public short sBitsPerSample;
        }
        #endregion

        /// <summary>
        /// The core's events are attached here, once, and are never detached. Every core event
        /// therefore reaches one of this element's Raise methods.
        /// </summary>
        public SignalReader()
        {
            m_Core = new SignalReaderM();
            m_Core.DataGenerated += new DataGeneratedEventHandler(RaiseSomethingGeneratedEvent);
            m_Core.EndOfFile += new EndOfFileEventHandler(RaiseEndOfFileEventEvent);
            m_Core.MarkerRead += new MarkerReadEventHandler(RaiseMarkerReadEvent);
            m_Core.Started += new StartedEventHandler(RaiseStartedEvent);
            m_Core.Stopped += new StoppedEventHandler(RaiseStoppedEvent);
            // The command passes its parameter on to FileDialogButtonHandler, which uses it only
            // if it is a ContentControl.
            m_FileDialogButtonCommand = new DelegateCommand(new Action<object>(FileDialogButtonHandler));
        }

        #region Public properties

        /// <summary>
        /// Filter string for file open dialog.
        /// </summary>
        [System.ComponentModel.Category("SignalReader")]
        [System.ComponentModel.Description("Filter string for file open dialog.")]
        public static string FileFilterString
        {
            get
            {
                return SignalReaderM.FileFilterString;
            }
        }
        /// <summary>
        /// General factor for output signal. Allows using for example millivolt range by setting this 0.001, or 1E-3.
        /// </summary>
        [System.ComponentModel.Category("SignalReader")]
        [System.ComponentModel.Description("General factor for output signal. Allows using for example millivolt range by setting this 0.001, or 1E-3.")]
        public double Factor
        {
            get
            {
                return (double)GetValue(FactorProperty);
            }
            set
            {
                SetValue(FactorProperty, value);
            }
        }

        /// <summary>
        /// Name (full path) of the data file.
        /// </summary>
        [System.ComponentModel.Category("SignalReader")]
        [System.ComponentModel.Description("Name (full path) of the data file.")]
        public string FileName
        {
            get
            {
                return GetValue(FileNameProperty) as string;
            }
            set
            {
                SetValue(FileNameProperty, value);
            }
        }
        /// <summary>
        /// Optional caption.
        /// </summary>
        [System.ComponentModel.Category("SignalReader")]
        [System.ComponentModel.Description("Optional caption.")]
        public string Caption
        {
            get
            {
                return GetValue(CaptionProperty) as string;
            }
            set
            {
                SetValue(CaptionProperty, value);
            }
        }
        /// <summary>
        /// Should reading continue from the beginning of the data file after end-of-file has been reached. Possible file header is skipped.
        /// </summary>
        [System.ComponentModel.Category("SignalReader")]
        [System.ComponentModel.Description("Should reading continue from the beginning of the data file after end-of-file has been reached. Possible file header is skipped.")]
        public bool IsLooping
        {
            get
            {
                return (bool)GetValue(IsLoopingProperty);
            }
            set
            {
                SetValue(IsLoopingProperty, value);
            }
        }
        /// <summary>
        /// Generates data either using a thread or a main UI thread synchronized timer.
        /// </summary>
        [System.ComponentModel.Category("SignalReader")]
        [System.ComponentModel.Description("Generates data either using a thread or a main UI thread synchronized timer.")]
        public ThreadType ThreadType
        {
            get
            {
                return (ThreadType)GetValue(ThreadTypeProperty);
            }
            set
            {
                SetValue(ThreadTypeProperty, value);
            }
        }
        /// <summary>
        /// Is automatic main ui thread synchronization of events enabled. Effective when ThreadType is ThreadType.Timer.
        /// </summary>
        [System.ComponentModel.Category("SignalReader")]
        [System.ComponentModel.Description("Is automatic main ui thread synchronization of events enabled. Effective when ThreadType is ThreadType.Timer.")]
        public bool ThreadInvoking
        {
            get
            {
                return (bool)GetValue(ThreadInvokingProperty);
            }
            set
            {
                SetValue(ThreadInvokingProperty, value);
            }
        }
        /// <summary>
        /// Starts or stops this signal reader.
        /// </summary>
        [System.ComponentModel.Category("SignalReader")]
        [System.ComponentModel.Description("Starts or stops this signal reader.")]
        public bool IsReaderEnabled
        {
            // The value is stored as bool?, so null is allowed. The getter reads null as false,
            // and the change callback treats null like false by setting the stop flag.
            get
            {
                return ((bool?)GetValue(IsReaderEnabledProperty)).GetValueOrDefault();
            }
            set
            {
                // Setting true starts the core at once through IsReaderEnabledChanged. Setting
                // false only requests a stop; the property is set false again when the core raises
                // Stopped.
                SetValue(IsReaderEnabledProperty, value);
            }
        }
        /// <summary>
        /// Output interval in milliseconds.
        /// </summary>
        [System.ComponentModel.Category("SignalReader")]
        [System.ComponentModel.Description("Output interval in milliseconds.")]
        public uint OutputInterval
        {
            get
            {
                return (uint)GetValue(OutputIntervalProperty);
            }
            set
            {
                SetValue(OutputIntervalProperty, value);
            }
        }
        /// <summary>
        /// Sampling frequency. The count of output points calculated per second.
        /// </summary>
        [System.ComponentModel.Category("SignalReader")]
        [System.ComponentModel.Description("Sampling frequency. The count of output points calculated per second.")]
        public int SamplingFrequency
        {
            // SamplingFrequency, ChannelCount, Length, FileSize and BitsPerSample are plain
            // getters over the core. They raise no change notification, so a binding to them is
            // not refreshed when a file is opened.
            get
            {
                return m_Core.SamplingFrequency;
            }
        }
        /// <summary>
        /// Channel count.
        /// </summary>
        [System.ComponentModel.Category("SignalReader")]
        [System.ComponentModel.Description("Channel count.")]
        public int ChannelCount
        {
            get
            {
                return m_Core.ChannelCount;
            }
        }
        /// <summary>
        /// Length of the source file in samples.
        /// </summary>
        [System.ComponentModel.Category("SignalReader")]
        [System.ComponentModel.Description("Length of the source file in samples.")]
        public long Length
        {
            get
            {
                return m_Core.Length;
            }
        }
        /// <summary>
        /// Size of the source file in bytes.
        /// </summary>
        [System.ComponentModel.Category("SignalReader")]
        [System.ComponentModel.Description("Size of the source file in bytes.")]
        public long FileSize
        {
            get
            {
                return m_Core.FileSize;
            }
        }
        /// <summary>
        /// Bit per sample, i.e. how many bits are allocated for one sample.
        /// </summary>
        [System.ComponentModel.Category("SignalReader")]
        [System.ComponentModel.Description("Bit per sample, i.e. how many bits are allocated for one sample.")]
        public int BitsPerSample
        {
            get
            {
                return m_Core.BitsPerSample;
            }
        }
        #endregion

        #region Public methods
        public ICommand OpenFileDialog
        {
            get { return m_FileDialogButtonCommand; }
        }

        private void FileDialogButtonHandler(object param)
        {
            // Get filename
            Microsoft.Win32.OpenFileDialog ofd = new Microsoft.Win32.OpenFileDialog();
            ofd.Filter = SignalReaderM.FileFilterString;
            // ShowDialog returns true only when the user confirms a file. On cancel or close it
            // returns false or null, and nothing is changed.
            bool? rb = ofd.ShowDialog();
            if (rb == true)
            {
                // This only passes the path to the core through FileNameChanged. The file is not
                // opened here, unlike in OpenFile.
                FileName = ofd.FileName;
                // A ContentControl passed as the command parameter, such as the button itself,
                // gets the chosen path as its content.
                if (param is System.Windows.Controls.ContentControl)
                    (param as System.Windows.Controls.ContentControl).Content = ofd.FileName;
            }
        }

        /// <summary>
        /// Call this method in Windows initialize to set the deployment key.
        /// </summary>
        public static void SetDeploymentKey(string deploymentKey)
        {
            SignalReaderM.SetDeploymentKey(deploymentKey);
        }

        //Interface methods for signal generator pipeline

        public bool Disconnect(object target)
        {
            // Returns false for a target that was never connected or has already been
            // disconnected.
            if (m_ConnectedObjectsRegister.ContainsKey(target))
            {
                List<System.Delegate> handlers = m_ConnectedObjectsRegister[target];
                m_ConnectedObjectsRegister.Remove(target);

                // The indexes follow the order in which Connect stored the handlers: data,
                // started, stopped, end of file, marker. Removing a null delegate leaves an event
                // unchanged, so slots that Connect filled with null do no harm.
                this.DataGenerated -= handlers[0] as DataGeneratedEventHandler;
                this.Started -= handlers[1] as StartedEventHandler;
                this.Stopped -= handlers[2] as StoppedEventHandler;
                this.EndOfFile -= handlers[3] as EndOfFileEventHandler;
                this.MarkerRead -= handlers[4] as MarkerReadEventHandler;

                return true;
            }
            return false;
        }

        /// <summary>
        /// Maps each connected target to its five handlers, so that Disconnect can remove exactly
        /// those delegates.
        /// </summary>
        Dictionary<object, List<System.Delegate>> m_ConnectedObjectsRegister = new Dictionary<object, List<System.Delegate>>();

        public bool Connect(object target, DataGeneratedEventHandler dataGenerated, StartedEventHandler started, StoppedEventHandler stopped)
        {
            // Passes null for the end-of-file and marker handlers; the full overload stores these
            // nulls and subscribing them has no effect.
            return Connect(target, dataGenerated, started, stopped, null, null);
        }

        public bool Connect(object target, DataGeneratedEventHandler dataGenerated, StartedEventHandler started, StoppedEventHandler stopped, EndOfFileEventHandler endOfFile, MarkerReadEventHandler markerRead)
        {
            // A null target cannot be a dictionary key, and a call with no handlers at all would
            // register nothing. Both cases return false without changing anything.
            if (target == null)
                return false;
            if (dataGenerated == null && started == null && stopped == null && endOfFile == null && markerRead == null)
                return false;

            // Dictionary.Add throws ArgumentException if the target is already connected, so a
            // target must be disconnected before it is connected again. The throw comes before any
            // handler is subscribed.
            m_ConnectedObjectsRegister.Add(target, new List<System.Delegate>() { dataGenerated, started, stopped, endOfFile, markerRead });
            // Adding a null delegate leaves the event unchanged, so any subset of the handlers may
            // be null.
            this.DataGenerated += dataGenerated;
            this.EndOfFile += endOfFile;
            this.MarkerRead += markerRead;
            this.Started += started;
            this.Stopped += stopped;

            return true;
        }

        /// <summary>
        /// Starts signal generator.
        /// </summary>
        public void Start()
        {
            // Goes through the property so that the change callback calls StartMe. If
            // IsReaderEnabled is already true, no callback runs and the core is not started again.
            IsReaderEnabled = true;
        }

        /// <summary>
        /// Stops signal generator.
        /// </summary>
        public void StopRequest()
        {
            // Only sets the core's stop flag through the callback. The core stops later and raises
            // Stopped.
            IsReaderEnabled = false;
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Opens the file for reading. If any parameters were previously set, re-applies them, otherwise default values are used.
        /// </summary>
        /// <param name="fileName">Full path of the file to open.</param>
        /// <returns>Opening result.</returns>
        public OpenResult OpenFile(string fileName)
        {
            // The core reads the name from m_strFileName, which FileNameChanged fills, so the
            // property must be set before m_Core.OpenFile. Example: with FileName "a.wav",
            // OpenFile("b.txt") returning UnknownExtension sets FileName back to "a.wav", and the
            // callback restores the core's field too.
            string prev = FileName;
            FileName = fileName;
            OpenResult result = m_Core.OpenFile();
            if (result != OpenResult.OK)
                FileName = prev;

            return result;
        }

        /// <summary>
        /// Reads all data from the specified file at once. Samples per channel are accessed like samples[channel][sample].
        /// </summary>
        /// <param name="fileName">Full path of the file to read.</param>
        /// <param name="channelCount">The count of channels in the file.</param>
        /// <param name="samplingFrequency">Sampling frequency in the file.</param>
        /// <param name="samples">The samples read. Access them like samples[channel][sample].</param>
        /// <param name="markers">Possible signal change markers in the file.</param>
        public OpenResult ReadAllData(string fileName, out int channelCount, out int samplingFrequency, out double[][] samples, out Marker[] markers)
        {
            // Reads the given file through the core and leaves the FileName property unchanged.
            return m_Core.ReadAllData(fileName, out channelCount, out samplingFrequency, out samples, out markers);
        }
        #endregion
        private void RaiseMarkerReadEvent(MarkerReadEventArgs e)
        {
            // The null check skips the call when nobody listens. The core's m_bThreadInvoking, set
            // by ThreadInvoking, is passed on to StaticTools.FireEvent.
            if (MarkerRead != null)
                StaticTools.FireEvent(this, m_Core.m_bThreadInvoking, MarkerRead, e);
        }
        private void RaiseEndOfFileEventEvent()
        {
            if (EndOfFile != null)
                StaticTools.FireEvent(this, m_Core.m_bThreadInvoking, EndOfFile);
        }
        private void RaiseStoppedEvent()
        {
            // Dispatcher.Invoke runs IsReaderDisable synchronously on the element's own thread,
            // because a dependency property can only be set there. This handler runs on whatever
            // thread the core raised Stopped from. It comes before the null check, so
            // IsReaderEnabled returns to false even with no subscribers, and Stopped handlers
            // already see false.
            Dispatcher.Invoke(new Action(IsReaderDisable));
            if (Stopped != null)
            {
                StaticTools.FireEvent(this, m_Core.m_bThreadInvoking, Stopped);
            }
        }
        private void RaiseStartedEvent(StartedEventArgs e)
        {
            if (Started != null)
            {
                // IsReaderEnabled is set to true only when Started has subscribers, because this
                // call sits inside the null check. If the value is already true, WPF skips the
                // change callback, so StartMe is not called twice.
                Dispatcher.Invoke(new Action(IsReaderEnable));
                StaticTools.FireEvent(this, m_Core.m_bThreadInvoking, Started, e);
            }
        }
        private void RaiseSomethingGeneratedEvent(DataGeneratedEventArgs e)
        {
            int channelCount;
            // CheckLicense fills channelCount and the core's license fields that the condition
            // below reads. If the license check fails, channelCount is above zero, or feature
            // entry 14 is zero, e.Samples is replaced with new arrays of the same shape.
            m_Core.CheckLicense(this, out channelCount);
            if (!m_Core.m_bLicenseOk || channelCount > 0 || m_Core.m_featureNumbers[14] == 0)
            {
                // If channel count editor was not used or the count was catalog based
                // or the bits per sample property was not set (by user or file reading),
                // the Samples member will be redimensioned by the component
                // No need to do it here by the client anymore
                int count = e.Samples.Length;
                int len = e.Samples[0].Length;
                // The new arrays hold only zeros, so handlers receive zeroed samples instead of
                // the values read. Every channel takes the length of channel 0: 2 channels of 100
                // samples become two zeroed arrays of 100. e.Samples must hold at least one
                // channel, because e.Samples[0] is read.
                e.Samples = new double[count][];
                for (int i = 0; i < count; i++)
                    e.Samples[i] = new double[len];
            }

            // Fired after any replacement, so handlers see the final arrays.
            StaticTools.FireEvent(this, m_Core.m_bThreadInvoking, DataGenerated, e);
        }
        #region Dependency property event handlers
        /// <summary>
        /// While the reader is enabled, any new ThreadType is coerced back to the current one, so
        /// the thread kind cannot change mid-run. A new value takes effect only when it is set
        /// while the reader is stopped.
        /// </summary>
        private static object ThreadTypePropertyCoerceValue(DependencyObject d, object baseValue)
        {
            SignalReader reader = d as SignalReader;
            if (reader.IsReaderEnabled == true)
            {
                // Do not allow changing while the component is running
                return reader.ThreadType;
            }
            return baseValue;
        }
        /// <summary>
        /// Receives the coerced value. While the reader is running, the new value equals the old
        /// one, so WPF does not call this method at all.
        /// </summary>
        private static void ThreadTypePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SignalReader reader = d as SignalReader;
            if (reader != null)
                reader.m_Core.m_threadType = (ThreadType)e.NewValue;
        }
        /// <summary>
        /// Copies the interval, in milliseconds, into the core's m_uiOutputInterval.
        /// </summary>
        private static void OutputIntervalPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as SignalReader).m_Core.m_uiOutputInterval = (uint)e.NewValue;
        }
        private static void IsReaderEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Null and false both take the else branch and raise the stop flag; only true starts
            // the core.
            if ((e.NewValue as bool?) == true)
                (d as SignalReader).m_Core.StartMe();
            else
                (d as SignalReader).m_Core.m_bShouldReaderStop = true;
        }
        /// <summary>
        /// Called through Dispatcher.Invoke from RaiseStoppedEvent. Setting false runs
        /// IsReaderEnabledChanged, which sets the core's stop flag once more.
        /// </summary>
        private void IsReaderDisable()
        {
            IsReaderEnabled = false;
        }
        /// <summary>
        /// Called through Dispatcher.Invoke from RaiseStartedEvent.
        /// </summary>
        private void IsReaderEnable()
        {
            IsReaderEnabled = true;
        }
        /// <summary>
        /// Returns the value unchanged, so every bool? value, null included, is accepted.
        /// </summary>
        private static object IsReaderEnabledCoerceValue(DependencyObject d, object baseValue)
        {
            return baseValue;
        }
        /// <summary>
        /// Like the other change callbacks, this copies the new value straight into its core field.
        /// </summary>
        private static void IsLoopingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SignalReader reader = d as SignalReader;
            if (reader != null)
                reader.m_Core.m_bIsLooping = (bool)e.NewValue;
        }
        /// <summary>
        /// Also runs when OpenFile restores a previous name, so the core's file name stays equal to
        /// the property.
        /// </summary>
        private static void FileNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SignalReader reader = d as SignalReader;
            if (reader != null)
                reader.m_Core.m_strFileName = e.NewValue as string;
        }
        /// <summary>
        /// The flag copied here is the one that every Raise method passes to StaticTools.FireEvent.
        /// </summary>
        private static void ThreadInvokingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SignalReader reader = d as SignalReader;
            if (reader != null)
                reader.m_Core.m_bThreadInvoking = (bool)e.NewValue;
        }
        private static void FactorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SignalReader c = d as SignalReader;
            if (c != null)
                c.m_Core.m_dFactor = (double)e.NewValue;
        }
        #endregion
    }
}
