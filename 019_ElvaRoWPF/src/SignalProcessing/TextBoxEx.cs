/*
 * Wraps a text box and reports edits in two ways. Committed fires on every text change.
 * TextChanged fires once edits pause for the timer interval or Enter is pressed, and it carries
 * the text from the previous TextChanged. Setting the static IsForwardingValues to true stops text
 * changes in every instance from raising Committed or starting the timer.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;

namespace ElvaRo.WPF.SignalProcessing
{
    /// <summary>
    /// Interaction logic for TextBoxEx.xaml
    /// </summary>
    internal partial class TextBoxEx : UserControl
    {
        #region Fields

        internal static bool IsForwardingValues = false;

        DispatcherTimer _timer;
        string _previousText;

        #endregion

        #region Event delegates and event fields for each event

        internal delegate void TextChangedHandler(string textPrevious);
        internal delegate void CommittedEventHandler();

        internal event TextChangedHandler TextChanged;
        internal event CommittedEventHandler Committed;

        #endregion

        #region Constructor

        public TextBoxEx()
        {
            InitializeComponent();

            _timer = new DispatcherTimer();
            // Default pause of 1000 ms before a pending TextChanged is raised.
            _timer.Interval = new TimeSpan(0, 0, 0, 0, 1000);
            _timer.Tick += new EventHandler(_timer_Tick);

            _previousText = "";

            this.TextChanged = null;
            this.Committed = null;
        }

        #endregion

        #region Properties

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

        internal int TimerInterval
        {
            set
            {
                _timer.Stop();
                // The timer is stopped, so a pending TextChanged is dropped until the text changes
                // again or Enter is pressed; the new interval applies to the next start.
                _timer.Interval = new TimeSpan(0, 0, 0, 0, value);
            }
            get
            {
                return (int)_timer.Interval.TotalMilliseconds;
            }
        }

        #endregion

        #region EventHandlers

        void _timer_Tick(object sender, EventArgs e)
        {
            this.Commit();
        }

        void textBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Stopping first restarts the countdown on each keystroke, so with the default
            // interval TextChanged fires one second after the last edit.
            _timer.Stop();

            if (IsForwardingValues == false)
            {
                if (this.Committed != null)
                {
                    this.Committed();
                }

                if (this.TextChanged != null)
                {
                    _timer.Start();
                }
            }
        }

        void Commit()
        {
            _timer.Stop();

           // _previousText only advances when TextChanged has subscribers, so the value passed is
           // the text at the last reported commit, starting from an empty string.
           if (this.TextChanged != null)
            {
                // Call the event handler here
                this.TextChanged(_previousText);

                // Update the _previoustext
                _previousText = textBox.Text;
            }
        
        }

        private void textBox_KeyDown(object sender, KeyEventArgs e)
        {
            if ((e.Key == Key.Enter) || (e.Key == Key.Return))
            {
                this.Commit();
            }
        }

        #endregion
    }
}
