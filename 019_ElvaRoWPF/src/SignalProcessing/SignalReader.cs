namespace ElvaRo.WPF.SignalProcessing
{
    using System;
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Input;
    using Microsoft.Win32;

    /// <summary>
    /// Wraps SignalReaderCoreClass as a WPF element. Dependency property changes are passed on to
    /// the core, and the core's events are raised again as this element's events.
    /// </summary>
    public sealed class SignalReader : FrameworkElement, IFileDataSource, IDataSource
    {
        /// <summary>
        /// Enumeration of file formats.
        /// </summary>
        public enum FileFormat
        {
            /// <summary>
            /// WAV.
            /// </summary>
            Wav = 0,

            /// <summary>
            /// SID.
            /// </summary>
            Sid,

            /// <summary>
            /// SSD.
            /// </summary>
            Ssd,
        }

        /// <summary>
        /// Marker.
        /// </summary>
        [Description("Marker.")]
        public struct Marker
        {
            /// <summary>
            /// Type.
            /// </summary>
            [Description("Type.")]
            public int Type;

            /// <summary>
            /// Time stamp.
            /// </summary>
            [Description("Time stamp.")]
            public double TimeStamp;
        }

        /// <summary>
        /// Encodes errors that can occur when opening a file.
        /// </summary>
        [Description("Open result.")]
        public enum OpenResult
        {
            /// <summary>
            /// File opened successfully.
            /// </summary>
            [Description("File opened successfully.")]
            OK = 0,

            /// <summary>
            /// SignalReader is running.
            /// </summary>
            [Description("Signal reader is running.")]
            SignalReaderRunning,

            /// <summary>
            /// File is not accessible.
            /// </summary>
            [Description("File is not accessible.")]
            FileNotAccessible,

            /// <summary>
            /// Unknown extension.
            /// </summary>
            [Description("The extension is not one of the supported ones.")]
            UnknownExtension,

            /// <summary>
            /// Unknown WAV format.
            /// </summary>
            [Description("WAV audio format must be PCM. Others will fail.")]
            UnknownWaveFormat,

            ///<summary>
            ///License key is invalid.
            ///</summary>
            [Description("Installed license does not allow using SignalReader. Please contact support@chartvendor.example")]
            LicenseError,
        }

        /// <summary>
        /// Read sample bundles status.
        /// </summary>
        public enum ReadSampleBundlesStatus
        {
            /// <summary>
            /// All samples were read successfully.
            /// </summary>
            AllSamplesRead,

            /// <summary>
            /// Samples we read succesfully, but end of file was found.
            /// </summary>
            SamplesPartiallyReadEndOfFile,

            /// <summary>
            /// Samples were read succefully, but a marker was found.
            /// Next call will return the marker.
            /// </summary>
            SamplesPartiallyReadMarkerNext,

            /// <summary>
            /// Marker was found. Read marker.
            /// </summary>
            Marker,
        }

        /// <summary>
        /// Wav header read result.
        /// </summary>
        public enum WavHeaderReadResult
        {
            /// <summary>
            /// Wav header successfully read. The file is ok.
            /// </summary>
            OK = 0,

            /// <summary>
            /// The WAV format is invalid.
            /// </summary>
            InvalidWavFormat,
        }

        /// <summary>
        /// Encodes WAV information.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack=1)]
        public struct WavInfo
        {
            /// <summary>
            /// Audio format.
            /// </summary>
            public short sAudioFormat;
            
            /// <summary>
            /// Channels.
            /// </summary>
            public short sChannels;

            /// <summary>
            /// Sample rate.
            /// </summary>
            public int iSampleRate;

            /// <summary>
            /// Byte rate.
            /// </summary>
            public int iByteRate;

            /// <summary>
            /// Block align.
            /// </summary>
            public short sBlockAlign;

            /// <summary>
            /// Bits per sample.
            /// </summary>
            public short sBitsPerSample;
        }

        /// <summary>
        /// These events are raised from the handlers that listen to the core's events of the same
        /// names.
        /// </summary>
        public  event DataGeneratedEventHandler DataGenerated;
        public  event EndOfFileEventHandler EndOfFile;
        public  event MarkerReadEventHandler MarkerRead;
        public  event StartedEventHandler Started;
        public  event StoppedEventHandler Stopped;

        /// <summary>
        /// Thread type property.
        /// </summary>
        public static readonly DependencyProperty ThreadTypeProperty = DependencyProperty.Register("ThreadType", typeof(ThreadType), typeof(SignalReader), new PropertyMetadata(ThreadType.Thread, new PropertyChangedCallback(OnThreadTypeChanged), new CoerceValueCallback(OnCoerceThreadType)));

        /// <summary>
        /// Factor property.
        /// </summary>
        public static readonly DependencyProperty FactorProperty = DependencyProperty.Register("Factor", typeof(double), typeof(SignalReader), new PropertyMetadata(1.0, new PropertyChangedCallback(OnFactorChanged)));

        /// <summary>
        /// File name property.
        /// </summary>
        public static readonly DependencyProperty FileNameProperty = DependencyProperty.Register("FileName", typeof(string), typeof(SignalReader), new PropertyMetadata("", new PropertyChangedCallback(OnFileNameChanged)));

        /// <summary>
        /// Is looping property.
        /// </summary>
        public static readonly DependencyProperty IsLoopingProperty = DependencyProperty.Register("IsLooping", typeof(bool), typeof(SignalReader), new PropertyMetadata(false, new PropertyChangedCallback(OnIsLoopingChanged)));

        /// <summary>
        /// Is reader enabled property.
        /// </summary>
        public static readonly DependencyProperty IsReaderEnabledProperty = DependencyProperty.Register("IsReaderEnabled", typeof(bool?), typeof(SignalReader), new PropertyMetadata(false, new PropertyChangedCallback(OnIsReaderEnabledChanged), new CoerceValueCallback(OnCoerceIsReaderEnabled)));

        /// <summary>
        /// Output interval property.
        /// </summary>
        public static readonly DependencyProperty OutputIntervalProperty = DependencyProperty.Register("OutputInterval", typeof(uint), typeof(SignalReader), new PropertyMetadata((uint)10, new PropertyChangedCallback(OnOutputIntervalChanged)));

        /// <summary>
        /// Thread invoking property.
        /// </summary>
        public static readonly DependencyProperty ThreadInvokingProperty = DependencyProperty.Register("ThreadInvoking", typeof(bool), typeof(SignalReader), new PropertyMetadata(false, new PropertyChangedCallback(OnThreadInvokingChanged)));

        /// <summary>
        /// Caption property.
        /// </summary>
        public static readonly DependencyProperty CaptionProperty = DependencyProperty.Register("Caption", typeof(string), typeof(SignalReader), new PropertyMetadata(""));

        /// <summary>
        /// Core class.
        /// </summary>
        SignalReaderCoreClass m_classSignalReader;

        /// <summary>
        /// Disconnect.
        /// </summary>
        private System.Collections.Generic.Dictionary<object, System.Collections.Generic.List<Delegate>> m_disconnect = new System.Collections.Generic.Dictionary<object, System.Collections.Generic.List<Delegate>>();

        /// <summary>
        /// Constructs the signal reader.
        /// </summary>
        public SignalReader()
        {
            // The core is created and its events are wired before any property can change.
            // Dependency property defaults never fire their change callbacks, so the core keeps
            // its own starting values until a property is set.
            m_classSignalReader = new SignalReaderCoreClass();
            m_classSignalReader.DataGenerated += OnDataGenerated;
            m_classSignalReader.EndOfFile += OnEndOfFile;
            m_classSignalReader.MarkerRead += OnMarkerRead;
            m_classSignalReader.Started += OnStarted;
            m_classSignalReader.Stopped += OnStopped;
            // The command is created once per instance, and the OpenFileDialog property always
            // returns this same object.
            m_commandOpenFileDialog = new DelegateCommand(new Action<object>(this.OpenFileDialog_Execute));
        }

        #region Static Methods

        /// <summary>
        /// Filter string for file open dialog.
        /// </summary>
        [Category("SignalReader"), Description("Filter string for file open dialog.")]
        public static string FileFilterString { get { return SignalReaderCoreClass.FileFilterString; } }

        /// <summary>
        /// Shows a file open dialog.
        /// </summary>
        /// <param name="button"></param>
        private void OpenFileDialog_Execute(object button)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = SignalReaderCoreClass.FileFilterString;
            // ShowDialog returns a nullable bool, so both cancel and a null result leave the file
            // name as it was.
            if (dlg.ShowDialog() == true)
            {
                // This only sets the name, which reaches the core through the change callback. The
                // file is not opened here.
                FileName = dlg.FileName;
                // The command parameter is optional. When it is a ContentControl, such as a
                // button, it shows the chosen path; any other value is ignored.
                var buttonControl = button as System.Windows.Controls.ContentControl;
                if (buttonControl != null)
                    buttonControl.Content = dlg.FileName;
            }
        }

        #endregion

        #region Method

        /// <summary>
        /// Command open file dialog.
        /// </summary>
        public ICommand OpenFileDialog
        {
            get { return m_commandOpenFileDialog; }
        }

        /// <summary>
        /// Command open file dialog.
        /// </summary>
        ICommand m_commandOpenFileDialog;

        /// <summary>
        /// Defines the license.
        /// </summary>
        /// <param name="deploymentKey">Deployment key.</param>
        public static void SetDeploymentKey(string deploymentKey)
        {
            // Static, so it can be called before any reader exists. It hands the key straight to
            // the core class.
            SignalReaderCoreClass.SetDeploymentKey(deploymentKey);
        }

        /// <summary>
        /// Disconnects an object.
        /// </summary>
        /// <param name="target">Target object.</param>
        /// <returns>True, if object was found. False, otherwise.</returns>
        public bool Disconnect(object target)
        {
            if (m_disconnect.ContainsKey(target))
            {
                System.Collections.Generic.List<Delegate> list = m_disconnect[target];
                m_disconnect.Remove(target);
                // The five handlers are taken back by position, so this order must match the list
                // built in Connect: data generated, started, stopped, end of file, marker read.
                // Removing a null handler from an event does nothing, so slots the caller left
                // empty need no check.
                this.DataGenerated -= list[0] as DataGeneratedEventHandler;
                this.Started -= list[1] as StartedEventHandler;
                this.Stopped -= list[2] as StoppedEventHandler;
                this.EndOfFile -= list[3] as EndOfFileEventHandler;
                this.MarkerRead -= list[4] as MarkerReadEventHandler;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Connects signal reader's events to an object.
        /// </summary>
        /// <param name="target">Target object.</param>
        /// <param name="dataGenerated">Data generated.</param>
        /// <param name="started">Signal reader opened the file and started reading it.</param>
        /// <param name="stopped">Signal reader stopped.</param>
        /// <returns>True, if a valid target object and at least one event is given. False, otherwise.</returns>
        public bool Connect(object target, DataGeneratedEventHandler dataGenerated, StartedEventHandler started, StoppedEventHandler stopped)
        {
            // Short form without end-of-file and marker handlers; those slots are stored as null,
            // and Disconnect handles them the same way.
            return Connect(target, dataGenerated, started, stopped, null, null);
        }

        /// <summary>
        /// Connects signal reader's events to an object.
        /// </summary>
        /// <param name="target">Target object.</param>
        /// <param name="dataGenerated">Data generated.</param>
        /// <param name="started">Signal reader opened the file and started reading it.</param>
        /// <param name="stopped">Signal reader stopped.</param>
        /// <param name="endOfFile">Reader reached end of file.</param>
        /// <param name="markerRead">Reader read a marker.</param>
        /// <returns>True, if a valid target object and at least one event is given. False, otherwise.</returns>
        public bool Connect(object target, DataGeneratedEventHandler dataGenerated, StartedEventHandler started, StoppedEventHandler stopped, EndOfFileEventHandler endOfFile, MarkerReadEventHandler markerRead)
        {
            if (target == null)
                return false;

            // Nothing is stored when every handler is null, so Disconnect will later return false
            // for this target.
            if (dataGenerated == null && started == null && stopped == null && endOfFile == null && markerRead == null)
                return false;

            // Dictionary.Add throws if this target is already connected, so a target must be
            // disconnected before it can be connected again. The list order here is what
            // Disconnect relies on.
            m_disconnect.Add(target, new System.Collections.Generic.List<Delegate>() { dataGenerated, started, stopped, endOfFile, markerRead });
            this.DataGenerated += dataGenerated;
            this.EndOfFile += endOfFile;
            this.MarkerRead += markerRead;
            this.Started += started;
            this.Stopped += stopped;
            return true;
        }

        /// <summary>
        /// Starts this signal reader.
        /// </summary>
        public void Start()
        {
            // Setting a value the property already holds raises no change callback, so calling
            // this while already enabled does not restart the core.
            this.IsReaderEnabled = true;
        }

        /// <summary>
        /// Requests to stop this signal reader.
        /// </summary>
        public void StopRequest()
        {
            // Only requests the stop; the Stopped event follows when the core actually stops.
            this.IsReaderEnabled = false;
        }

        /// <summary>
        /// Opens a file.
        /// </summary>
        /// <param name="fileName">File name (full path).</param>
        /// <returns>Open result.</returns>
        public OpenResult OpenFile(string fileName)
        {
            // The core opens whatever name it currently holds, so the new name is set first; the
            // FileName change callback passes it to the core before OpenFile runs. On failure the
            // old name is set back, which also passes it back to the core, so both sides keep
            // agreeing.
            string fileNameOld = FileName;
            FileName = fileName;
            OpenResult result = m_classSignalReader.OpenFile();
            if (result != OpenResult.OK)
                FileName = fileNameOld;
            return result;
        }

        /// <summary>
        /// Reads all data from a given file.
        /// </summary>
        /// <param name="fileName">File name.</param>
        /// <param name="channelCount">Channel count.</param>
        /// <param name="samplingFrequency">Sampling frequency.</param>
        /// <param name="samples">Samples.</param>
        /// <param name="markers">Markers.</param>
        /// <returns>Open result. It is recommended to check first that the returned value is OpenResult.OK.</returns>
        public OpenResult ReadAllData(string fileName, out int channelCount, out int samplingFrequency, out double[][] samples, out Marker[] markers)
        {
            return m_classSignalReader.ReadAllData(fileName, out channelCount, out samplingFrequency, out samples, out markers);
        }

        #endregion

        #region Event On

        /// <summary>
        /// On marker read.
        /// </summary>
        /// <param name="eventArgs">Event arguments.</param>
        private void OnMarkerRead(MarkerReadEventArgs eventArgs)
        {
            // There is no dispatch when nothing is subscribed. Whether the handlers run through
            // marshalling depends on the core's ThreadInvoking setting.
            if (this.MarkerRead != null)
                this.Dispatch(m_classSignalReader.ThreadInvoking, this.MarkerRead, eventArgs);
        }

        /// <summary>
        /// On end of file.
        /// </summary>
        private void OnEndOfFile()
        {
            // Same rule as for markers: the event is dispatched only when someone listens,
            // following the core's ThreadInvoking setting.
            if (this.EndOfFile != null)
                this.Dispatch(m_classSignalReader.ThreadInvoking, this.EndOfFile);
        }

        /// <summary>
        /// On stopped.
        /// </summary>
        private void OnStopped()
        {
            // Dispatcher.Invoke runs OnStop on this element's thread and waits for it, because
            // a dependency property must be set on the thread that owns it. Listeners are told
            // only after IsReaderEnabled already reads false.
            this.Dispatcher.Invoke(new Action(OnStop));

            if (this.Stopped != null)
            {
                this.Dispatch(m_classSignalReader.ThreadInvoking, this.Stopped);
            }
        }

        /// <summary>
        /// On started.
        /// </summary>
        /// <param name="eventArgs">Event arguments.</param>
        private void OnStarted(StartedEventArgs eventArgs)
        {
            if (Started != null)
            {
                // Same as in OnStopped: IsReaderEnabled is set to true on the owning thread, and
                // the call waits, before listeners get Started.
                this.Dispatcher.Invoke(new Action(OnStart));

                this.Dispatch(m_classSignalReader.ThreadInvoking, this.Started, eventArgs);
            }
        }

        /// <summary>
        /// On data generated.
        /// </summary>
        /// <param name="classDataGeneratedEventArgs">Event arguments.</param>
        private void OnDataGenerated(DataGeneratedEventArgs classDataGeneratedEventArgs)
        {
            int iReadCount;
            m_classSignalReader.ReadSamples(this, out iReadCount);
            if (m_classSignalReader.IsLooping == false || iReadCount > 0 || m_classSignalReader.Length == 0)
            {
                int iCh = classDataGeneratedEventArgs.Samples.Length;
                int iCount = classDataGeneratedEventArgs.Samples[0].Length;
                classDataGeneratedEventArgs.Samples = new double[iCh][];
                for (int i = 0; i < iCh; i++)
                    classDataGeneratedEventArgs.Samples[i] = new double[iCount];
            }
            
            this.Dispatch(m_classSignalReader.ThreadInvoking, DataGenerated, classDataGeneratedEventArgs);
        }

        #endregion

        #region Coerce and Value callbacks

        /// <summary>
        /// On coerce to a thread type.
        /// </summary>
        /// <param name="sender">Dependency object.</param>
        /// <param name="o">Thread type.</param>
        /// <returns>Thread type.</returns>
        private static object OnCoerceThreadType(DependencyObject sender, object o)
        {
            // While the reader is enabled, any new value is replaced by the current one, so the
            // thread type can only change while the reader is stopped.
            SignalReader sr = sender as SignalReader;
            if (sr.IsReaderEnabled == false)
                return o;
            else
                return sr.ThreadType;
        }

        /// <summary>
        /// On thread type changed.
        /// </summary>
        /// <param name="sender">Dependency object.</param>
        /// <param name="e">Dependency property changed event arguments.</param>
        private static void OnThreadTypeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            SignalReader sr = sender as SignalReader;
            if (sr != null)
                sr.m_classSignalReader.ThreadType = (ThreadType)e.NewValue;
        }

        /// <summary>
        /// On output interval changed.
        /// </summary>
        /// <param name="sender">Dependency object.</param>
        /// <param name="e">Dependency property changed event arguments.</param>
        private static void OnOutputIntervalChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as SignalReader).m_classSignalReader.OutputInterval = (uint)e.NewValue;
        }

        /// <summary>
        /// On is reader enabled changed.
        /// </summary>
        /// <param name="sender">Dependency object.</param>
        /// <param name="e">Dependency property changed event arguments.</param>
        private static void OnIsReaderEnabledChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // A null value counts as false and becomes a stop request. Stopping is only requested
            // through a flag on the core, so the reader may still deliver data until the core sees
            // it.
            if (((bool?)e.NewValue).GetValueOrDefault())
                (sender as SignalReader).m_classSignalReader.Start();
            else
                (sender as SignalReader).m_classSignalReader.IsStopRequested = true;
        }

        /// <summary>
        /// On coerce is reader enabled.
        /// </summary>
        /// <param name="sender">Dependency object.</param>
        /// <param name="o">Value</param>
        /// <returns>Value.</returns>
        private static object OnCoerceIsReaderEnabled(DependencyObject sender, object o)
        {
            // Accepts every value unchanged, null included.
            return o;
        }

        /// <summary>
        /// On thread invoking changed callback.
        /// </summary>
        /// <param name="sender">Dependency object.</param>
        /// <param name="e">Dependency property changed event arguments.</param>
        private static void OnThreadInvokingChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            SignalReader sr = sender as SignalReader;
            if (sr != null)
                sr.m_classSignalReader.ThreadInvoking = (bool)e.NewValue;
        }

        /// <summary>
        /// On factor changed callback.
        /// </summary>
        /// <param name="sender">Dependency object.</param>
        /// <param name="e">Dependency property changed event arguments.</param>
        private static void OnFactorChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            SignalReader sr = sender as SignalReader;
            if (sr != null)
                sr.m_classSignalReader.m_dFactor = (double)e.NewValue;
        }

        /// <summary>
        /// On is looping on changed.
        /// </summary>
        /// <param name="sender">Dependency object.</param>
        /// <param name="e">Dependency property changed event arguments.</param>
        private static void OnIsLoopingChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            SignalReader sr = sender as SignalReader;
            if (sr != null)
                sr.m_classSignalReader.IsLooping = (bool)e.NewValue;
        }

        /// <summary>
        /// On file name changed callback.
        /// </summary>
        /// <param name="sender">Dependency object.</param>
        /// <param name="e">Dependency property changed event arguments.</param>
        private static void OnFileNameChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            SignalReader sr = sender as SignalReader;
            if (sr != null)
                sr.m_classSignalReader.FileName = e.NewValue as string;
        }

        #endregion

        /// <summary>
        /// General factor for output signal.
        /// </summary>
        [Category("SignalReader")]
        [Description("General factor for output signal. Allows using for example millivolt range by setting this 0.001, or 1E-3.")]
        public double Factor
        {
            get { return (double)GetValue(FactorProperty); }
            set { SetValue(FactorProperty, value); }
        }

        
        /// <summary>
        /// Name (full path) of the data file.
        /// </summary>
        [Category("SignalReader")]
        [Description("Name (full path) of the data file.")]
        public string FileName
        {
            get { return GetValue(FileNameProperty) as string; }
            set { SetValue(FileNameProperty, value); }
        }

        /// <summary>
        /// Optional caption.
        /// </summary>
        [Category("SignalReader")]
        [Description("Optional caption.")]
        public string Caption
        {
            get { return GetValue(CaptionProperty) as string; }
            set { SetValue(CaptionProperty, value); }
        }

        /// <summary>
        /// Indicates, if reading should continue from the beginning of the data file, when the end of file is reached.
        /// </summary>
        [Category("SignalReader")]
        [Description("Should reading continue from the beginning of the data file after end-of-file has been reached. Possible file header is skipped.")]
        public bool IsLooping
        {
            get { return (bool)GetValue(IsLoopingProperty); }
            set { SetValue(IsLoopingProperty, value); }
        }

        /// <summary>
        /// Generates data either using a thread or a main UI thread synchronized timer.
        /// </summary>
        [Category("SignalReader")]
        [Description("Generates data either using a thread or a main UI thread synchronized timer.")]
        public ThreadType ThreadType
        {
            get { return (ThreadType)GetValue(ThreadTypeProperty); }
            set { SetValue(ThreadTypeProperty, value); }
        }

        /// <summary>
        /// Is automatic main UI thread synchronization of events enabled.
        /// </summary>
        [Category("SignalReader")]
        [Description("Is automatic main ui thread synchronization of events enabled. Effective when ThreadType is ThreadType.Timer.")]
        public bool ThreadInvoking
        {
            get { return (bool)GetValue(ThreadInvokingProperty); }
            set { SetValue(ThreadInvokingProperty, value); }
        }

        /// <summary>
        /// Starts or stops this signal reader.
        /// </summary>
        [Category("SignalReader")]
        [Description("Starts or stops this signal reader.")]
        public bool IsReaderEnabled
        {
            get { return ((bool?)GetValue(IsReaderEnabledProperty)).GetValueOrDefault(); }
            set { SetValue(IsReaderEnabledProperty, value); }
        }


        /// <summary>
        /// Output interval in milliseconds.
        /// </summary>
        [Category("SignalReader")]
        [Description("Output interval in milliseconds.")]
        public uint OutputInterval
        {
            get { return (uint)GetValue(OutputIntervalProperty); }
            set { SetValue(OutputIntervalProperty, value); }
        }

        /// <summary>
        /// Sampling frequency.
        /// </summary>
        [Category("SignalReader")]
        [Description("Sampling frequency. The count of output points calculated per second.")]
        public int SamplingFrequency
        {
            get { return m_classSignalReader.SamplingFrequency; }
        }

        /// <summary>
        /// ChannelCount.
        /// </summary>
        [Category("SignalReader")]
        [Description("Channel count.")]
        public int ChannelCount
        {
            get { return m_classSignalReader.ChannelCount; }
        }

        /// <summary>
        /// Data length.
        /// </summary>
        [Category("SignalReader")]
        [Description("Length of the source file in samples.")]
        public long Length
        {
            get { return m_classSignalReader.Length; }
        }

        /// <summary>
        /// File size.
        /// </summary>
        [Category("SignalReader")]
        [Description("Size of the source file in bytes.")]
        public long FileSize
        {
            get { return m_classSignalReader.FileSize; }
        }

        [Category("SignalReader")]
        [Description("Bit per sample, i.e. how many bits are allocated for one sample.")]
        public int BitsPerSample
        {
            get { return m_classSignalReader.BitsPerSample; }
        }


        #region Begin again if enabled

        /// <summary>
        /// Runs through Dispatcher.Invoke from OnStopped. If the value is already false, WPF raises
        /// no change callback, so no second stop request is made.
        /// </summary>
        private void OnStop()
        {
            IsReaderEnabled = false;
        }

        /// <summary>
        /// Runs through Dispatcher.Invoke from OnStarted. If the value is already true, no change
        /// callback runs, so the core's Start is not called again.
        /// </summary>
        private void OnStart()
        {
            IsReaderEnabled = true;
        }
        #endregion


    }
}
