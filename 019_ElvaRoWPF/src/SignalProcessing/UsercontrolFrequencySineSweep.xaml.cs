/*
 * Edits one FrequencySineSweepComponent in a row with an enable check box and five TextBoxEx
 * fields: amplitude, start and end frequency, duration in milliseconds and offset. The constructor
 * gives the row a default component and wires the handlers. Assigning FrequencySineSweep fills the
 * controls from the component's fields with the handlers detached, and only then swaps in the
 * component. From then on, each edit that parses as a number is written into that component's
 * properties at once, and unparsable text is ignored. Clicking remove raises
 * UserControlFrequencySineSweepRowRemoved with the row as sender and leaves the removal to the
 * subscriber.
 */
namespace ElvaRo.WPF.SignalProcessing
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for UsercontrolFrequencySineSweep.xaml
    /// </summary>
    internal partial class UserControlFrequencySineSweepRow : UserControl
    {
        /// <summary>
        /// The component the handlers write into. Because the setter dereferences the new value
        /// first, assigning null throws and the field keeps its current component.
        /// </summary>
        internal FrequencySineSweepComponent m_frequencySineSweep;
        public UserControlFrequencySineSweepRow()
        {
            // Gives the handlers wired below something to write into before the table assigns a
            // component.
            m_frequencySineSweep = new FrequencySineSweepComponent();
            this.InitializeComponent();
            this.checkBoxEnabled.Checked += new RoutedEventHandler(this.checkBoxEnabled_Checked);
            this.checkBoxEnabled.Unchecked += new RoutedEventHandler(this.checkBoxEnabled_Checked);
            this.textBoxExAmplitude.TextChanged += new TextBoxEx.TextChangedEventHandler(this.textBoxExAmplitude_TextChanged);
            this.textBoxExFrequencyFrom.TextChanged += new TextBoxEx.TextChangedEventHandler(this.textBoxExFrequencyFrom_TextChanged);
            this.textBoxExFrequencyTo.TextChanged += new TextBoxEx.TextChangedEventHandler(this.textBoxExFrequencyTo_TextChanged);
            this.textBoxExDurationMs.TextChanged += new TextBoxEx.TextChangedEventHandler(this.textBoxExDurationMs_TextChanged);
            this.textBoxExOffset.TextChanged += new TextBoxEx.TextChangedEventHandler(this.textBoxExOffset_TextChanged);
        }
        public FrequencySineSweepComponent FrequencySineSweep
        {
            get
            {
                return this.m_frequencySineSweep;
            }
            set
            {
                // The old component stays in m_frequencySineSweep until the last line of the
                // setter, so any change event raised while the controls are filled would write the
                // new values into it. Detaching the handlers first prevents that.
                this.checkBoxEnabled.Checked -= new RoutedEventHandler(this.checkBoxEnabled_Checked);
                this.checkBoxEnabled.Unchecked -= new RoutedEventHandler(this.checkBoxEnabled_Checked);
                this.textBoxExAmplitude.TextChanged -= new TextBoxEx.TextChangedEventHandler(this.textBoxExAmplitude_TextChanged);
                this.textBoxExFrequencyFrom.TextChanged -= new TextBoxEx.TextChangedEventHandler(this.textBoxExFrequencyFrom_TextChanged);
                this.textBoxExFrequencyTo.TextChanged -= new TextBoxEx.TextChangedEventHandler(this.textBoxExFrequencyTo_TextChanged);
                this.textBoxExDurationMs.TextChanged -= new TextBoxEx.TextChangedEventHandler(this.textBoxExDurationMs_TextChanged);
                this.textBoxExOffset.TextChanged -= new TextBoxEx.TextChangedEventHandler(this.textBoxExOffset_TextChanged);

                // Reads the backing fields rather than the properties. ToString follows the
                // current culture, and TryParseDouble accepts either decimal mark, so a value
                // shown as "440,5" reads back as 440.5.
                this.checkBoxEnabled.IsChecked = value.m_bEnabled;
                this.textBoxExAmplitude.Text = value.m_dAmplitude.ToString();
                this.textBoxExFrequencyFrom.Text = value.m_dFrequencyFrom.ToString();
                this.textBoxExFrequencyTo.Text = value.m_dFrequencyTo.ToString();
                this.textBoxExDurationMs.Text = value.m_dDurationMs.ToString();
                this.textBoxExOffset.Text = value.m_dOffset.ToString();

                this.checkBoxEnabled.Checked += new RoutedEventHandler(this.checkBoxEnabled_Checked);
                this.checkBoxEnabled.Unchecked += new RoutedEventHandler(this.checkBoxEnabled_Checked);
                this.textBoxExAmplitude.TextChanged += new TextBoxEx.TextChangedEventHandler(this.textBoxExAmplitude_TextChanged);
                this.textBoxExFrequencyFrom.TextChanged += new TextBoxEx.TextChangedEventHandler(this.textBoxExFrequencyFrom_TextChanged);
                this.textBoxExFrequencyTo.TextChanged += new TextBoxEx.TextChangedEventHandler(this.textBoxExFrequencyTo_TextChanged);
                this.textBoxExDurationMs.TextChanged += new TextBoxEx.TextChangedEventHandler(this.textBoxExDurationMs_TextChanged);
                this.textBoxExOffset.TextChanged += new TextBoxEx.TextChangedEventHandler(this.textBoxExOffset_TextChanged);

                // Replaced only after the handlers are back, so the next user edit reaches the new
                // component.
                this.m_frequencySineSweep = value;
            }
        }

        /// <summary>
        /// Serves both Checked and Unchecked and copies the current state. IsChecked.Value expects
        /// a two-state box.
        /// </summary>
        private void checkBoxEnabled_Checked(object sender, RoutedEventArgs e)
        {
            this.m_frequencySineSweep.Enabled = this.checkBoxEnabled.IsChecked.Value;
        }

        /// <summary>
        /// Replaces every comma with a point and parses with the invariant culture, so "0,25" and
        /// "0.25" both give 0.25. Null or unparsable text is caught, and the method returns false
        /// with value set to NaN.
        /// </summary>
        private bool TryParseDouble(string text, out double value)
        {
            value = double.NaN;
            try
            {
                text = text.Replace(',', '.');
                value = double.Parse(text, CultureInfo.InvariantCulture);
            }
            catch
            {
                return false;
            }
            return true;
        }

        internal delegate void UserControlFrequencySineSweepRowRemovedEventHandler(object sender);

        internal event UserControlFrequencySineSweepRowRemovedEventHandler UserControlFrequencySineSweepRowRemoved;
        /// <summary>
        /// Sends this row so the owning table can look up its component. If nothing is subscribed,
        /// the click does nothing.
        /// </summary>
        private void buttonRemove_Click(object sender, RoutedEventArgs e)
        {
            if (this.UserControlFrequencySineSweepRowRemoved != null)
            {
                this.UserControlFrequencySineSweepRowRemoved(this);
            }
        }
        /// <summary>
        /// Uses the box's Text, not the text argument. A failed parse keeps the last good
        /// Amplitude; the four handlers below behave the same way for their fields.
        /// </summary>
        private void textBoxExAmplitude_TextChanged(string text)
        {
            double value;
            if (this.TryParseDouble(this.textBoxExAmplitude.Text, out value))
            {
                this.m_frequencySineSweep.Amplitude = value;
            }
        }
        private void textBoxExFrequencyFrom_TextChanged(string text)
        {
            double value;
            if (this.TryParseDouble(this.textBoxExFrequencyFrom.Text, out value))
            {
                this.m_frequencySineSweep.FrequencyFrom = value;
            }
        }
        private void textBoxExFrequencyTo_TextChanged(string text)
        {
            double value;
            if (this.TryParseDouble(this.textBoxExFrequencyTo.Text, out value))
            {
                this.m_frequencySineSweep.FrequencyTo = value;
            }
        }
        private void textBoxExDurationMs_TextChanged(string text)
        {
            double value;
            if (this.TryParseDouble(this.textBoxExDurationMs.Text, out value))
            {
                this.m_frequencySineSweep.DurationMs = value;
            }
        }
        private void textBoxExOffset_TextChanged(string text)
        {
            double value;
            if (this.TryParseDouble(this.textBoxExOffset.Text, out value))
            {
                this.m_frequencySineSweep.Offset = value;
            }
        }
    }
}
