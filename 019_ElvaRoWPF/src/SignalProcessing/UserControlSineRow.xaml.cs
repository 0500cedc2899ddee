/*
 * Edits one SineComponent through a row of input controls and raises Removed when the row's remove
 * button is clicked. Each control's change handler parses its text and writes the result into the
 * component held in m_oSine. The Sine setter loads a component into the controls with those
 * handlers detached, then makes it the edited component. Text that fails to parse leaves the
 * component's value unchanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Globalization;

namespace ElvaRo.WPF.SignalProcessing
{
    /// <summary>
    /// Interaction logic for UserControlSineRow.xaml
    /// </summary>
    internal partial class UserControlSineRow : UserControl
    {
        /// <summary>
        /// Handlers receive the row itself, so the owner can read its Sine.
        /// </summary>
        internal delegate void DelegateRemoved(object sender);
        internal event DelegateRemoved Removed;

        /// <summary>
        /// The handlers edit this instance in place; until Sine is assigned, changes go to this
        /// default component.
        /// </summary>
        private SineComponent m_oSine = new SineComponent();
        
        public UserControlSineRow()
        {
            InitializeComponent();

            checkBoxEnabled.Checked += new RoutedEventHandler(checkBoxEnabled_Checked);
            checkBoxEnabled.Unchecked += new RoutedEventHandler(checkBoxEnabled_Checked);
            textBoxExAmplitude.ValueChanged += new TextBoxEx.DelegateValueChanged(textBoxExAmplitude_ValueChanged);
            textBoxExOffset.ValueChanged += new TextBoxEx.DelegateValueChanged(textBoxExOffset_ValueChanged);
            textBoxExFrequency.ValueChanged += new TextBoxEx.DelegateValueChanged(textBoxExFrequency_ValueChanged);
            textBoxExDelayMs.ValueChanged += new TextBoxEx.DelegateValueChanged(textBoxExDelayMs_ValueChanged);
        }

        /// <summary>
        /// The getter returns the same instance the handlers write to, so the owner sees edits
        /// without copying them back.
        /// </summary>
        internal SineComponent Sine
        {
            get { return m_oSine; }
            set
            {
                // The handlers write into m_oSine, which still holds the previous component until
                // the last line of this setter. Detaching them first stops the Checked/Unchecked
                // events raised by setting IsChecked, and any change events from the text boxes,
                // from copying the new values into the old component.
                checkBoxEnabled.Checked -= new RoutedEventHandler(checkBoxEnabled_Checked);
                checkBoxEnabled.Unchecked -= new RoutedEventHandler(checkBoxEnabled_Checked);
                textBoxExAmplitude.ValueChanged -= new TextBoxEx.DelegateValueChanged(textBoxExAmplitude_ValueChanged);
                textBoxExOffset.ValueChanged -= new TextBoxEx.DelegateValueChanged(textBoxExOffset_ValueChanged);
                textBoxExFrequency.ValueChanged -= new TextBoxEx.DelegateValueChanged(textBoxExFrequency_ValueChanged);
                textBoxExDelayMs.ValueChanged -= new TextBoxEx.DelegateValueChanged(textBoxExDelayMs_ValueChanged);
                checkBoxEnabled.IsChecked = value.m_bEnabled;
                textBoxExAmplitude.Text = value.m_dAmplitude.ToString();
                textBoxExOffset.Text = value.m_dOffset.ToString();
                textBoxExFrequency.Text = value.m_dFrequency.ToString();
                textBoxExDelayMs.Text = value.m_dDelayMs.ToString();
                checkBoxEnabled.Checked += new RoutedEventHandler(checkBoxEnabled_Checked);
                checkBoxEnabled.Unchecked += new RoutedEventHandler(checkBoxEnabled_Checked);
                textBoxExAmplitude.ValueChanged += new TextBoxEx.DelegateValueChanged(textBoxExAmplitude_ValueChanged);
                textBoxExOffset.ValueChanged += new TextBoxEx.DelegateValueChanged(textBoxExOffset_ValueChanged);
                textBoxExFrequency.ValueChanged += new TextBoxEx.DelegateValueChanged(textBoxExFrequency_ValueChanged);
                textBoxExDelayMs.ValueChanged += new TextBoxEx.DelegateValueChanged(textBoxExDelayMs_ValueChanged);
                // This assignment comes after the handlers are reattached, so later edits go to
                // the new component.
                m_oSine = value;
            }
        }

        private void checkBoxEnabled_Checked(object sender, RoutedEventArgs e)
        {
            // Checked and Unchecked share this handler, which copies the current state; the cast
            // needs IsChecked to be true or false, not null.
            m_oSine.Enabled = (bool)(checkBoxEnabled.IsChecked);
        }
        private void textBoxExAmplitude_ValueChanged(string text)
        {
            double dValue;
            // The text argument is not used; the box's own Text is parsed instead.
            if (TryParseText(textBoxExAmplitude.Text, out dValue))
            {
                m_oSine.Amplitude = dValue;
            }
        }
        private void textBoxExOffset_ValueChanged(string text)
        {
            double dValue;
            if (TryParseText(textBoxExOffset.Text, out dValue))
            {
                m_oSine.Offset = dValue;
            }
        }
        private void textBoxExFrequency_ValueChanged(string text)
        {
            double dValue;
            if (TryParseText(textBoxExFrequency.Text, out dValue))
            {
                m_oSine.Frequency = dValue;
            }
        }
        private void textBoxExDelayMs_ValueChanged(string text)
        {
            double dValue;
            if (TryParseText(textBoxExDelayMs.Text, out dValue))
            {
                m_oSine.DelayMs= dValue;
            }
        }
        /// <summary>
        /// Commas become dots before parsing with the invariant culture, so "2,5" and "2.5" both
        /// give 2.5. Any parse exception, including one caused by null text, returns false and
        /// leaves value at NaN.
        /// </summary>
        private Boolean TryParseText(string text, out Double value )
        {
            value = Double.NaN;
            try
            {
                text = text.Replace(',', '.');
                value = Double.Parse(text, CultureInfo.InvariantCulture);
            }
            catch
            {
                return false;
            }
            return true;
        }
        private void buttonRemove_Click(object sender, RoutedEventArgs e)
        {
            //Notify parent to remove
            if (Removed != null)
            {
                Removed(this);
            }
        }
    }
}
