/*
 * Shows a SignalProcessing.SignalReader component held in the DataContext and re-raises the
 * component's five events as events of the control, so a host can subscribe to the control instead
 * of the component. When the context changes, the handlers move from the previous component to the
 * new one, and the previous component is asked to stop. The private Raise methods are the handlers
 * that do the forwarding.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.ComponentModel;

namespace ElvaRo.WPF.SignalProcessing.Gui
{
    /// <summary>
    /// Interaction logic for SignalReader.xaml
    /// </summary>
    public partial class SignalReader : UserControl
    {
        #region Events

        /// <summary>
        /// Event invoked when data is added to the auto buffer.
        /// </summary>
        public event DataGeneratedEventHandler DataGenerated;

        /// <summary>
        /// Event invoked when read head has reached file tail.
        /// </summary>
        public event EndOfFileEventHandler EndOfFile;

        /// <summary>
        /// Event invoked when a marker was read from the file.
        /// </summary>
        public event MarkerReadEventHandler MarkerRead;

        /// <summary>
        /// Event invoked when reading from file begins.
        /// </summary>
        public event StartedEventHandler Started;

        /// <summary>
        /// Event invoked when reading from file ends.
        /// </summary>
        public event StoppedEventHandler Stopped;

        #endregion

        #region Constructor

        public SignalReader()
        {
            InitializeComponent(); 
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the SignalProcessing.SignalReader component object that is mapped to this user control UI.
        /// </summary>
        [Browsable(true)]
        public ElvaRo.WPF.SignalProcessing.SignalReader Reader
        {
            set
            {
                this.DataContext = value;
            }
            get
            {
                // Null when the context is anything other than a SignalReader component.
                return this.DataContext as ElvaRo.WPF.SignalProcessing.SignalReader;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Each Raise method passes the component's arguments on unchanged and does nothing when
        /// the control's own event has no subscribers.
        /// </summary>
        private void RaiseStopped()
        {
            if (this.Stopped != null)
            {
                this.Stopped();
            }
        }

        private void RaiseStarted(StartedEventArgs e)
        {
            if (this.Started != null)
            {
                this.Started(e);
            }
        }

        private void RaiseMarkerRead(MarkerReadEventArgs e)
        {
            if (this.MarkerRead != null)
            {
                this.MarkerRead(e);
            }
        }

        private void RaiseEndOfFile()
        {
            if (this.EndOfFile != null)
            {
                this.EndOfFile();
            }
        }

        private void RaiseDataGenerated(DataGeneratedEventArgs e)
        {
            if (this.DataGenerated != null)
            {
                this.DataGenerated(e);
            }
        }

        #endregion

        #region Eventhandlers

        /// <summary>
        /// Runs on every DataContext change, including one made through the Reader setter. A
        /// context that is not a SignalReader counts as null, so setting any other object detaches
        /// and stops the previous reader the same way as clearing the context.
        /// </summary>
        private void Reader_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ElvaRo.WPF.SignalProcessing.SignalReader oldVal = e.OldValue as ElvaRo.WPF.SignalProcessing.SignalReader;
            ElvaRo.WPF.SignalProcessing.SignalReader newVal = e.NewValue as ElvaRo.WPF.SignalProcessing.SignalReader;

            if (newVal == null)
            {
                if (oldVal != null)
                {
                    // Removal works with fresh delegate instances because delegates compare equal
                    // when they wrap the same method on the same target, this control.
                    oldVal.DataGenerated -= new DataGeneratedEventHandler(RaiseDataGenerated);
                    oldVal.EndOfFile -= new EndOfFileEventHandler(RaiseEndOfFile);
                    oldVal.MarkerRead -= new MarkerReadEventHandler(RaiseMarkerRead);
                    oldVal.Started -= new StartedEventHandler(RaiseStarted);
                    oldVal.Stopped -= new StoppedEventHandler(RaiseStopped);

                    // The handlers are removed before StopRequest, so any event the old reader
                    // raises while stopping no longer reaches this control's subscribers.
                    oldVal.StopRequest();
                }
            }
            else
            {
                if (oldVal != null)
                {
                    oldVal.DataGenerated -= new DataGeneratedEventHandler(RaiseDataGenerated);
                    oldVal.EndOfFile -= new EndOfFileEventHandler(RaiseEndOfFile);
                    oldVal.MarkerRead -= new MarkerReadEventHandler(RaiseMarkerRead);
                    oldVal.Started -= new StartedEventHandler(RaiseStarted);
                    oldVal.Stopped -= new StoppedEventHandler(RaiseStopped);

                    oldVal.StopRequest();
                }

                // Subscribed only after the old reader is detached, so only the reader in the
                // current context is wired to this control; it stays attached until the context
                // changes again.
                newVal.DataGenerated += new DataGeneratedEventHandler(RaiseDataGenerated);
                newVal.EndOfFile += new EndOfFileEventHandler(RaiseEndOfFile);
                newVal.MarkerRead += new MarkerReadEventHandler(RaiseMarkerRead);
                newVal.Started += new StartedEventHandler(RaiseStarted);
                newVal.Stopped += new StoppedEventHandler(RaiseStopped);
            }
        }

        #endregion
    }
}
