/*
 * Edits one frequency sine sweep as a row with a check box and five text boxes for amplitude,
 * start and end frequency, duration and offset. Every text change is parsed, and when it yields a
 * number it is stored in the bound component, so unparsable text leaves the previous value in
 * place. Assigning Component loads the controls from the new component while the change handlers
 * are detached, reattaches them, and only then replaces the component. Pressing remove raises
 * RemovedRow and leaves the actual removal to the subscriber.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Media;
using System.Globalization;

namespace ElvaRo.WPF.SignalProcessing
{
    /// <summary>
    /// Interaction logic for UserControlFrequencySineSweepRow.xaml
    /// </summary>
    internal partial class UserControlFrequencySineSweepRow : UserControl
    {
        internal delegate void RemovedRowHandler(object sender);

        /// <summary>
        /// This carries the row itself as sender, so the subscriber can look up its Component.
        /// </summary>
        internal event RemovedRowHandler RemovedRow;

        /// <summary>
        /// Until Component is assigned, edits go into this default component owned by the row.
        /// </summary>
        internal FrequencySineSweepComponent m_component = new FrequencySineSweepComponent();

        public UserControlFrequencySineSweepRow()
        {
            InitializeComponent();

            // Both Checked and Unchecked go to one handler that copies IsChecked into the
            // component.
            checkBoxEnabled.Checked += new RoutedEventHandler(checkBoxEnabled_Checked);
            checkBoxEnabled.Unchecked += new RoutedEventHandler(checkBoxEnabled_Checked);

            textBoxExAmplitude.TextChanged += new TextBoxEx.TextChangedHandler(this.textBoxExAmplitude_TextChanged);
            textBoxExFrequencyFrom.TextChanged += new TextBoxEx.TextChangedHandler(this.textBoxExFrequencyFrom_TextChanged);
            textBoxExFrequencyTo.TextChanged += new TextBoxEx.TextChangedHandler(this.textBoxExFrequencyTo_TextChanged);
            textBoxExDurationMs.TextChanged += new TextBoxEx.TextChangedHandler(this.textBoxExDurationMs_TextChanged);
            textBoxExOffset.TextChanged += new TextBoxEx.TextChangedHandler(this.textBoxExOffset_TextChanged);
        }

        public FrequencySineSweepComponent Component
        {
            get { return m_component; }
            set
            {
                // The handlers are detached because the assignments below raise Checked, Unchecked
                // and TextChanged. With the handlers attached, the loaded values would be written
                // into the component being replaced, since m_component changes only at the end.
                checkBoxEnabled.Checked -= new RoutedEventHandler(checkBoxEnabled_Checked);
                checkBoxEnabled.Unchecked -= new RoutedEventHandler(checkBoxEnabled_Checked);
                textBoxExAmplitude.TextChanged -= new TextBoxEx.TextChangedHandler(this.textBoxExAmplitude_TextChanged);
                textBoxExFrequencyFrom.TextChanged -= new TextBoxEx.TextChangedHandler(this.textBoxExFrequencyFrom_TextChanged);
                textBoxExFrequencyTo.TextChanged -= new TextBoxEx.TextChangedHandler(this.textBoxExFrequencyTo_TextChanged);
                textBoxExDurationMs.TextChanged -= new TextBoxEx.TextChangedHandler(this.textBoxExDurationMs_TextChanged);
                textBoxExOffset.TextChanged -= new TextBoxEx.TextChangedHandler(this.textBoxExOffset_TextChanged);

                checkBoxEnabled.IsChecked = value.m_bEnabled;
                // Values are formatted in the current culture; IsConvertible accepts either a
                // comma or a period as the decimal separator when the text is read back.
                textBoxExAmplitude.Text = value.m_dAmplitude.ToString();
                textBoxExFrequencyFrom.Text = value.m_dFrequencyFrom.ToString();
                textBoxExFrequencyTo.Text = value.m_dFrequencyTo.ToString();
                textBoxExDurationMs.Text = value.m_dDurationMs.ToString();
                textBoxExOffset.Text = value.m_dOffset.ToString();

                checkBoxEnabled.Checked += new RoutedEventHandler(checkBoxEnabled_Checked);
                checkBoxEnabled.Unchecked += new RoutedEventHandler(checkBoxEnabled_Checked);
                textBoxExAmplitude.TextChanged += new TextBoxEx.TextChangedHandler(this.textBoxExAmplitude_TextChanged);
                textBoxExFrequencyFrom.TextChanged += new TextBoxEx.TextChangedHandler(this.textBoxExFrequencyFrom_TextChanged);
                textBoxExFrequencyTo.TextChanged += new TextBoxEx.TextChangedHandler(this.textBoxExFrequencyTo_TextChanged);
                textBoxExDurationMs.TextChanged += new TextBoxEx.TextChangedHandler(this.textBoxExDurationMs_TextChanged);
                textBoxExOffset.TextChanged += new TextBoxEx.TextChangedHandler(this.textBoxExOffset_TextChanged);

                // This is done last so that the controls already show the new component's values
                // when edits start flowing into it.
                m_component = value;
            }
        }

        private void checkBoxEnabled_Checked(object sender, RoutedEventArgs e)
        {
            m_component.Enabled = ((bool)checkBoxEnabled.IsChecked);
        }

        /// <summary>
        /// Returns false and leaves dValue as NaN for null text, since Replace then throws and the
        /// catch swallows it. It does the same for any text double.Parse rejects. For example,
        /// "12,5" parses as 12.5.
        /// </summary>
        private bool IsConvertible(string text, out double dValue)//conversion of number format
        {
            dValue = double.NaN;
            try
            {
                text = text.Replace(',', '.');
                dValue = double.Parse(text, System.Globalization.CultureInfo.InvariantCulture);
                return true;
            }
            catch { return false; }
        }

        private void RemoveClick(object sender, RoutedEventArgs e)
        {
            // The row does not remove itself; UserControlFrequencySineSweepTable handles this
            // event by removing the component from its collection.
            if (RemovedRow != null)
                RemovedRow(this);
        }

        /// <summary>
        /// This reads Text directly and ignores the event's string. An empty or partial entry such
        /// as "-" does not parse, so Amplitude keeps its previous value.
        /// </summary>
        private void textBoxExAmplitude_TextChanged(string value)
        {
            double dValue;
            if (IsConvertible(textBoxExAmplitude.Text, out dValue))
                m_component.Amplitude = dValue;
        }

        private void textBoxExFrequencyFrom_TextChanged(string value)
        {
            double dValue;
            if (IsConvertible(textBoxExFrequencyFrom.Text, out dValue))
                m_component.FrequencyFrom = dValue;
        }

        private void textBoxExFrequencyTo_TextChanged(string value)
        {
            double dValue;
            if (IsConvertible(textBoxExFrequencyTo.Text, out dValue))
                m_component.FrequencyTo = dValue;
        }

        private void textBoxExDurationMs_TextChanged(string value)
        {
            double dValue;
            if (IsConvertible(textBoxExDurationMs.Text, out dValue))
                m_component.DurationMs = dValue;
        }

        private void textBoxExOffset_TextChanged(string value)
        {
            double dValue;
            if (IsConvertible(textBoxExOffset.Text, out dValue))
                m_component.Offset = dValue;
        }
    }
}
