/*
 * Shows one random-noise component as an editable row. A check box and two text boxes mirror the
 * component's enabled flag, amplitude and offset, and each valid edit is written straight into the
 * component the row holds. Assigning Noise loads the controls and retargets later edits, while the
 * remove button only raises RemoveButtonClick with the row as sender.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace ElvaRo.WPF.SignalProcessing
{
    /// <summary>
    /// Interaction logic for UserControlRandomNoiseRow.xaml.
    /// </summary>
    internal partial class UserControlRandomNoiseRow : UserControl
    {
        internal delegate void RemoveButtonClickHandler(object sender);

        internal event RemoveButtonClickHandler? RemoveButtonClick;
        public RandomNoiseComponent Noise
        {
            get
            {
                return m_noise;
            }
            set
            {
                // Handlers are detached first because setting IsChecked and Text raises their
                // change events, which would otherwise copy these values into the previous
                // component that m_noise still holds until the last line.
                checkBoxEnabled.Checked -= OnCheckBoxEnabledCheckedChanged;
                checkBoxEnabled.Unchecked -= OnCheckBoxEnabledCheckedChanged;
                textBoxExAmplitude.TextChanged -= OnTextBoxAmplitudeTextChanged;
                textBoxExOffset.TextChanged -= OnTextBoxOffsetTextChanged;

                // Fields are read directly, so value must not be null; ToString uses the current
                // culture, and TryParse treats ',' as '.', so a shown '2,5' reads back as 2.5.
                checkBoxEnabled.IsChecked = value.m_bEnabled;
                textBoxExAmplitude.Text = value.m_dAmplitude.ToString();
                textBoxExOffset.Text = value.m_dOffset.ToString();

                checkBoxEnabled.Checked += OnCheckBoxEnabledCheckedChanged;
                checkBoxEnabled.Unchecked += OnCheckBoxEnabledCheckedChanged;
                textBoxExAmplitude.TextChanged += OnTextBoxAmplitudeTextChanged;
                textBoxExOffset.TextChanged += OnTextBoxOffsetTextChanged;

                m_noise = value;
            }
        }
        internal RandomNoiseComponent m_noise;
        public UserControlRandomNoiseRow()
        {
            m_noise = new RandomNoiseComponent();
            InitializeComponent();

            checkBoxEnabled.Checked += OnCheckBoxEnabledCheckedChanged;
            checkBoxEnabled.Unchecked += OnCheckBoxEnabledCheckedChanged;
            textBoxExAmplitude.TextChanged += OnTextBoxAmplitudeTextChanged;
            textBoxExOffset.TextChanged += OnTextBoxOffsetTextChanged;
        }

        private void OnCheckBoxEnabledCheckedChanged(object sender, RoutedEventArgs e)
        {
            m_noise.Enabled = checkBoxEnabled.IsChecked!.Value;
        }

        private void OnTextBoxAmplitudeTextChanged(string text)
        {
            double value;
            // The event argument is unused and the box's own text is parsed; input such as '' or
            // 'abc' fails and leaves the last valid amplitude in place.
            if (TryParse(textBoxExAmplitude.Text, out value))
            {
                m_noise.Amplitude = value;
            }
        }

        private void OnTextBoxOffsetTextChanged(string text)
        {
            double value;
            if (TryParse(textBoxExOffset.Text, out value))
            {
                m_noise.Offset = value;
            }
        }

        private bool TryParse(string text, out double value)
        {
            value = double.NaN;
            try
            {
                // Commas become dots before parsing under the invariant culture, so '0,25' and
                // '0.25' both give 0.25; any parse exception returns false with value left as NaN.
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
