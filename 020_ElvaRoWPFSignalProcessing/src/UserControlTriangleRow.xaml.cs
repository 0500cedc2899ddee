/*
 * Binds one TriangleComponent to a table row made of a check box and five text boxes for enabled,
 * amplitude, offset, frequency, delay and symmetry. The TriangleComponent setter fills the
 * controls with their handlers unhooked, hooks them up again and only then adopts the new model.
 * Each later edit updates only the matching property, and an entry that fails to parse is ignored.
 * Pressing remove raises Remove with this row as sender, which UserControlTriangleTable handles by
 * taking the component out of its collection.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace ElvaRo.WPF.SignalProcessing
{
    /// <summary>
    /// Interaction logic for UserControlTriangleRow.xaml
    /// </summary>
    internal partial class UserControlTriangleRow : UserControl
    {
        //Events
        internal delegate void DelegateRemove(object sender);
        /// <summary>
        /// Backing delegate for Remove. buttonRemove_Click checks it for subscribers and invokes
        /// it.
        /// </summary>
        DelegateRemove m_DelegateRemove;
        internal event DelegateRemove Remove
        {
            add { m_DelegateRemove += value; }
            remove { m_DelegateRemove -= value; }
        }

        /// <summary>
        /// Starts as a default model, so edits made before any assignment still have a target.
        /// </summary>
        internal TriangleComponent m_TriangleComponent = new TriangleComponent();
        public TriangleComponent TriangleComponent
        {
            get
            {
                return m_TriangleComponent;
            }
            // Unhooking first stops change events raised while the controls are filled from
            // writing into m_TriangleComponent. That field still holds the previous model until
            // the final assignment.
            set
            {
                // - component values to the table controls.
                checkBoxEnabled.Checked -= CheckBoxEnabled_Checked;
                checkBoxEnabled.Unchecked -= CheckBoxEnabled_Checked;
                textBoxExAmplitude.TextChanged -= TextBoxAmplitude_TextBoxChanged;
                textBoxExOffset.TextChanged -= TextBoxExOffset_TextBoxChanged;
                textBoxExFrequency.TextChanged -= TextBoxExFrequency_TextBoxChanged;
                textBoxExDelayMs.TextChanged -= TextBoxExDelayMs_TextBoxChanged;
                textBoxExSymmetry.TextChanged -= TextBoxExSymmetry_TextBoxChanged;

                // Fields are read directly and formatted in the current culture, so a value may
                // appear with a comma as the decimal separator. Str2Double accepts that form.
                checkBoxEnabled.IsChecked = value.m_bEnabled;
                textBoxExAmplitude.Text = value.m_dAmplitude.ToString();
                textBoxExOffset.Text = value.m_dOffset.ToString();
                textBoxExFrequency.Text = value.m_dFrequency.ToString();
                textBoxExDelayMs.Text = value.m_dDelayMs.ToString();
                textBoxExSymmetry.Text = value.m_dSymmetry.ToString();

                checkBoxEnabled.Checked += CheckBoxEnabled_Checked;
                checkBoxEnabled.Unchecked += CheckBoxEnabled_Checked;
                textBoxExAmplitude.TextChanged += TextBoxAmplitude_TextBoxChanged;
                textBoxExOffset.TextChanged += TextBoxExOffset_TextBoxChanged;
                textBoxExFrequency.TextChanged += TextBoxExFrequency_TextBoxChanged;
                textBoxExDelayMs.TextChanged += TextBoxExDelayMs_TextBoxChanged;
                textBoxExSymmetry.TextChanged += TextBoxExSymmetry_TextBoxChanged;

                // Set after the handlers are reattached, so from here on edits reach the new
                // model.
                m_TriangleComponent = value;
            }
        }


        public UserControlTriangleRow()
        {
            // .NET component initializations.
            InitializeComponent();

            // - GUI event handling.
            checkBoxEnabled.Checked += CheckBoxEnabled_Checked;
            checkBoxEnabled.Unchecked += CheckBoxEnabled_Checked;
            textBoxExAmplitude.TextChanged += TextBoxAmplitude_TextBoxChanged;
            textBoxExOffset.TextChanged += TextBoxExOffset_TextBoxChanged;
            textBoxExFrequency.TextChanged += TextBoxExFrequency_TextBoxChanged;
            textBoxExDelayMs.TextChanged += TextBoxExDelayMs_TextBoxChanged;
            textBoxExSymmetry.TextChanged += TextBoxExSymmetry_TextBoxChanged;
        }


        #region GUI event handling.

        /// <summary>
        /// Reads the text box again instead of using the passed value.
        /// </summary>
        private void TextBoxAmplitude_TextBoxChanged(string value)
        {
            // - update model.
            double dAmplitude = Str2Double(textBoxExAmplitude.Text);
            // A NaN result, for instance from "abc" or an empty box, keeps the previous amplitude.
            // The offset, frequency, delay and symmetry handlers apply the same rule.
            if (!double.IsNaN(dAmplitude))
            {
                m_TriangleComponent.Amplitude = dAmplitude;
            }
        }

        private void TextBoxExOffset_TextBoxChanged(string value)
        {
            // - update model.
            double dOffset = Str2Double(textBoxExOffset.Text);
            if (!double.IsNaN(dOffset))
            {
                m_TriangleComponent.Offset = dOffset;
            }
        }

        private void TextBoxExFrequency_TextBoxChanged(string value)
        {
            // - update model.
            double dFrequency = Str2Double(textBoxExFrequency.Text);
            if (!double.IsNaN(dFrequency))
            {
                m_TriangleComponent.Frequency = dFrequency;
            }
        }

        private void TextBoxExDelayMs_TextBoxChanged(string value)
        {
            // - update model.
            double dDelayMs = Str2Double(textBoxExDelayMs.Text);
            if (!double.IsNaN(dDelayMs))
            {
                m_TriangleComponent.DelayMs = dDelayMs;
            }
        }

        private void TextBoxExSymmetry_TextBoxChanged(string value)
        {
            // - update model.
            double dSymmetry = Str2Double(textBoxExSymmetry.Text);
            if (!double.IsNaN(dSymmetry))
            {
                m_TriangleComponent.Symmetry = dSymmetry;
            }
        }

        /// <summary>
        /// Turns commas into dots and parses with the invariant culture, so "0,25" and "0.25" both
        /// give 0.25. Every exception, including one from null or empty input, becomes NaN. Grouped
        /// numbers such as "1,000.5" turn into "1.000.5" and also give NaN.
        /// </summary>
        private double Str2Double(string value)
        {
            double result = 0.0;
            try
            {
                value = value.Replace(',', '.');
                result = Double.Parse(value, CultureInfo.InvariantCulture);
            }
            catch
            {
                result = double.NaN;
            }

            return result;
        }


        /// <summary>
        /// Declared with EventArgs instead of RoutedEventArgs; delegate parameter contravariance
        /// still lets it attach to Checked and Unchecked. Both states are written, with IsChecked
        /// read as a bool.
        /// </summary>
        private void CheckBoxEnabled_Checked(object sender, EventArgs e)
        {
            // - update model.
            m_TriangleComponent.Enabled = checkBoxEnabled.IsChecked.Value;
        }

        /// <summary>
        /// Hands over the row itself so the table can read its TriangleComponent.
        /// </summary>
        private void buttonRemove_Click(object sender, RoutedEventArgs e)
        {
            if (m_DelegateRemove != null)
            {
                m_DelegateRemove(this);
            }
        }


        #endregion
    }
}
