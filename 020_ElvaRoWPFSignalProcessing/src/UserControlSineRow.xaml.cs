/*
 * Binds one sine component to a row of editors for its enabled flag, amplitude, offset, frequency
 * and delay in milliseconds, writing each valid edit straight into the component. Setting Sine
 * loads the editors from a component and makes it the target of later edits. The remove button
 * raises RemoveButtonClick with this row as sender and does nothing else, so the owning table
 * decides what removal means.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace ElvaRo.WPF.SignalProcessing
{
    /// <summary>
    /// Interaction logic for UserControlSineRow.xaml.
    /// </summary>
    internal partial class UserControlSineRow : UserControl
    {
        internal delegate void RemoveButtonClickHandler(object sender);

        internal event RemoveButtonClickHandler? RemoveButtonClick;
        internal SineComponent Sine
        {
            get
            {
                return m_sine;
            }
            set
            {
                // All six editors are detached first, because filling them raises their change
                // events; these would otherwise copy the new values into the component m_sine
                // still holds until the final assignment.
                checkBoxEnabled.Checked -= OnCheckBoxEnabledCheckedChanged;
                checkBoxEnabled.Unchecked -= OnCheckBoxEnabledCheckedChanged;
                textBoxExAmplitude.TextChanged -= OnTextBoxAmplitudeTextChanged;
                textBoxExOffset.TextChanged -= OnTextBoxOffsetTextChanged;
                textBoxExFrequency.TextChanged -= OnTextBoxFrequencyTextChanged;
                textBoxExDelayMs.TextChanged -= OnTextBoxDelayMsTextChanged;

                // Fields are read directly, so value must not be null. The text comes from the
                // current culture's ToString, which TryParse can read back because it treats ','
                // as '.'.
                checkBoxEnabled.IsChecked = value.m_bEnabled;
                textBoxExAmplitude.Text = value.m_dAmplitude.ToString();
                textBoxExOffset.Text = value.m_dOffset.ToString();
                textBoxExFrequency.Text = value.m_dFrequency.ToString();
                textBoxExDelayMs.Text = value.m_dDelayMs.ToString();

                checkBoxEnabled.Checked += OnCheckBoxEnabledCheckedChanged;
                checkBoxEnabled.Unchecked += OnCheckBoxEnabledCheckedChanged;
                textBoxExAmplitude.TextChanged += OnTextBoxAmplitudeTextChanged;
                textBoxExOffset.TextChanged += OnTextBoxOffsetTextChanged;
                textBoxExFrequency.TextChanged += OnTextBoxFrequencyTextChanged;
                textBoxExDelayMs.TextChanged += OnTextBoxDelayMsTextChanged;

                m_sine = value;
            }
        }
        private SineComponent m_sine;

        public UserControlSineRow()
        {
            // A default component gives the handlers a target before Sine is assigned, so editing
            // an unbound row changes only that private component.
            m_sine = new SineComponent();
            InitializeComponent();

            checkBoxEnabled.Checked += OnCheckBoxEnabledCheckedChanged;
            checkBoxEnabled.Unchecked += OnCheckBoxEnabledCheckedChanged;
            textBoxExAmplitude.TextChanged += OnTextBoxAmplitudeTextChanged;
            textBoxExOffset.TextChanged += OnTextBoxOffsetTextChanged;
            textBoxExFrequency.TextChanged += OnTextBoxFrequencyTextChanged;
            textBoxExDelayMs.TextChanged += OnTextBoxDelayMsTextChanged;
        }

        private void OnCheckBoxEnabledCheckedChanged(object sender, RoutedEventArgs e)
        {
            // This handler is shared by Checked and Unchecked and reads the box's current state
            // rather than relying on which event fired.
            m_sine.Enabled = checkBoxEnabled.IsChecked!.Value;
        }

        private void OnTextBoxAmplitudeTextChanged(string text)
        {
            double value;
            if (TryParse(textBoxExAmplitude.Text, out value))
            {
                m_sine.Amplitude = value;
            }
        }

        private void OnTextBoxOffsetTextChanged(string text)
        {
            double value;
            if (TryParse(textBoxExOffset.Text, out value))
            {
                m_sine.Offset = value;
            }
        }

        private void OnTextBoxFrequencyTextChanged(string text)
        {
            double value;
            // Invalid text, including an empty box, leaves the previous frequency in place; the
            // text argument goes unused in favour of the box's Text.
            if (TryParse(textBoxExFrequency.Text, out value))
            {
                m_sine.Frequency = value;
            }
        }

        private void OnTextBoxDelayMsTextChanged(string text)
        {
            double value;
            if (TryParse(textBoxExDelayMs.Text, out value))
            {
                m_sine.DelayMs = value;
            }
        }

        private bool TryParse(string text, out double value)
        {
            value = double.NaN;
            try
            {
                // '1,5' and '1.5' both give 1.5 under the invariant culture; any parse exception
                // yields false, with value left as NaN.
                text = text.Replace(',', '.');
                value = double.Parse(text, CultureInfo.InvariantCulture);
            }
            catch
            {
                return false;
            }
            return true;
        }

        private void OnButtonRemoveClick(object sender, RoutedEventArgs e)
        {
            if (RemoveButtonClick != null)
                RemoveButtonClick(this);
        }
    }
}
