namespace ElvaRo.WPF.SignalProcessing
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Threading;

    /// <summary>
    /// TextBox that can be used for editing integer or floating point value without triggering any parsing operations while user is typing.
    /// </summary>
    internal partial class TextBoxEx : UserControl
    {
        #region Events

        /// <summary>
        /// Delegate for delayed Text changed event.
        /// </summary>
        /// <param name="text">Text value.</param>
        internal delegate void DelayedChangedEventHandler(string text);

        /// <summary>
        /// Event is triggered when Text has been changed but change event has not been triggered in about one second or Return key is pressed.
        /// </summary>
        internal event DelayedChangedEventHandler DelayedChanged;

        /// <summary>
        /// Delegate for Text changed event.
        /// </summary>
        internal delegate void ChangedEventHandler();
        internal event ChangedEventHandler Changed;
        #endregion

        #region Fields

        /// <summary>
        /// If true, update is disabled.
        /// </summary>
        internal static bool s_disableUpdate = false;

        /// <summary>
        /// Timer to trigger delayed event.
        /// </summary>
        private DispatcherTimer m_timer;

        /// <summary>
        /// Last known value before editing.
        /// </summary>
        private string m_lastValue;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructs TextBoxEx.
        /// </summary>
        public TextBoxEx()
        {
            this.InitializeComponent();
            this.m_timer = new DispatcherTimer();
            // Default pause of 1000 ms before DelayedChanged fires.
            this.m_timer.Interval = new TimeSpan(0, 0, 0, 0, 1000);
            this.m_timer.Tick += Timer_Tick;
            this.m_lastValue = "";
            this.DelayedChanged = null;
            this.Changed = null;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the text content of the TextBox.
        /// </summary>
        internal string Text
        {
            get
            {
                return this.textBox.Text;
            }
            set
            {
                this.textBox.Text = value;
            }
        }

        /// <summary>
        /// Gets or sets delay in milliseconds before delayed event is triggered.
        /// </summary>
        internal int Delay
        {
            get
            {
                return (int)this.m_timer.Interval.TotalMilliseconds;
            }
            set
            {
                // Stopping here means a change waiting under the old interval is not raised until
                // the next edit restarts the timer.
                this.m_timer.Stop();
                // The value is in milliseconds, so Delay = 500 gives a half-second pause.
                this.m_timer.Interval = new TimeSpan(0, 0, 0, 0, value);
            }
        }

        #endregion

        #region Private Implementation

        /// <summary>
        /// Handles timer event.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        private void Timer_Tick(object sender, EventArgs e)
        {
            this.HandleDelayedChange();
        }


        private void TextChanged(object sender, TextChangedEventArgs e)
        {
            // Stopping first restarts the countdown on every edit, so DelayedChanged fires only
            // after a full Delay with no further typing.
            this.m_timer.Stop();
            // The flag is static, so it mutes both events for every TextBoxEx at once. The timer
            // is still stopped here, so a pending delayed event is dropped.
            if (!TextBoxEx.s_disableUpdate)
            {
                if (this.Changed != null)
                {
                    Changed();
                }
                // The timer runs only when someone listens, so an unsubscribed box never ticks.
                if (this.DelayedChanged != null)
                {
                    this.m_timer.Start();
                }
            }
        }

        /// <summary>
        /// Stops the timer and triggers DelayedChanged event with the last known value.
        /// </summary>
        private void HandleDelayedChange()
        {
            // Stopping first keeps an Enter press and a later tick from raising the same change
            // twice.
            this.m_timer.Stop();
            if (this.DelayedChanged != null)
            {
                // m_lastValue is updated only after the handlers return, so they are passed the
                // value it held before this call.
                this.DelayedChanged(this.m_lastValue);
                this.m_lastValue = this.textBox.Text; 
            }
        }

        /// <summary>
        /// Handles KeyDown event of the text box. If key is down 'Return' key, DelayedChange event is triggered and timer is stopped.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        private void PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Enter)
            {
                this.HandleDelayedChange();
            }
        }

        #endregion     
    }
}
