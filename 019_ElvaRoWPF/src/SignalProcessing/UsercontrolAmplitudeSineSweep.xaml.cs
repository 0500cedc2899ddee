/*
 * Edits one AmplitudeSineSweepComponent through an enable check box and five TextBoxEx fields, and
 * StringToDoubleConverter turns text into numbers for bindings. The row starts with a default
 * component of its own. Assigning AmplitudeSineSweep copies that component's fields into the
 * controls and then makes it the edited object. After that, each edit that parses is written
 * straight into the component's properties, so any holder of the same object sees the change with
 * no separate save step. The remove button only raises UserControlAmplitudeSineSweepRowRemoved;
 * the row does not remove itself.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace ElvaRo.WPF.SignalProcessing
{
    /// <summary>
    /// Interaction logic for UsercontrolAmplitudeSineSweep.xaml
    /// </summary>
    internal partial class UserControlAmplitudeSineSweepRow : UserControl
    {
        /// <summary>
        /// The setter reads the new value's fields before storing it, so assigning null throws and
        /// the field keeps its current component.
        /// </summary>
        internal AmplitudeSineSweepComponent m_amplitudeSineSweep;
        public UserControlAmplitudeSineSweepRow()
        {
            // Gives the handlers wired below a target before any component is assigned.
            m_amplitudeSineSweep = new AmplitudeSineSweepComponent();
            this.InitializeComponent();
            this.checkBoxEnabled.Checked += new RoutedEventHandler(this.checkBoxEnabled_Checked);
            this.checkBoxEnabled.Unchecked += new RoutedEventHandler(this.checkBoxEnabled_Checked);
            this.textBoxExFrequency.TextChanged += new TextBoxEx.TextChangedEventHandler(this.textBoxExFrequency_TextChanged);
            this.textBoxExAmplitudeFrom.TextChanged += new TextBoxEx.TextChangedEventHandler(this.textBoxExAmplitudeFrom_TextChanged);
            this.textBoxExAmplitudeTo.TextChanged += new TextBoxEx.TextChangedEventHandler(this.textBoxExAmplitudeTo_TextChanged);
            this.textBoxExDurationMs.TextChanged += new TextBoxEx.TextChangedEventHandler(this.textBoxExDurationMs_TextChanged);
            this.textBoxExOffset.TextChanged += new TextBoxEx.TextChangedEventHandler(this.textBoxExOffset_TextChanged);
        }
        public AmplitudeSineSweepComponent AmplitudeSineSweep
        {
            get
            {
                return this.m_amplitudeSineSweep;
            }
            set
            {
                // Handlers are detached while the controls are filled. m_amplitudeSineSweep still
                // points to the previous component here, so any Checked, Unchecked or TextChanged
                // raised by these writes would otherwise copy the new values into that previous
                // component.
                this.checkBoxEnabled.Checked -= new RoutedEventHandler(this.checkBoxEnabled_Checked);
                this.checkBoxEnabled.Unchecked -= new RoutedEventHandler(this.checkBoxEnabled_Checked);
                this.textBoxExFrequency.TextChanged -= new TextBoxEx.TextChangedEventHandler(this.textBoxExFrequency_TextChanged);
                this.textBoxExAmplitudeFrom.TextChanged -= new TextBoxEx.TextChangedEventHandler(this.textBoxExAmplitudeFrom_TextChanged);
                this.textBoxExAmplitudeTo.TextChanged -= new TextBoxEx.TextChangedEventHandler(this.textBoxExAmplitudeTo_TextChanged);
                this.textBoxExDurationMs.TextChanged -= new TextBoxEx.TextChangedEventHandler(this.textBoxExDurationMs_TextChanged);
                this.textBoxExOffset.TextChanged -= new TextBoxEx.TextChangedEventHandler(this.textBoxExOffset_TextChanged);

                // Reads the backing fields directly. ToString uses the current culture, so 1.5 can
                // appear as "1,5", which TryParseDouble reads back as 1.5.
                this.checkBoxEnabled.IsChecked = value.m_bEnabled;
                this.textBoxExFrequency.Text = value.m_dFrequency.ToString();
                this.textBoxExAmplitudeFrom.Text = value.m_dAmplitudeFrom.ToString();
                this.textBoxExAmplitudeTo.Text = value.m_dAmplitudeTo.ToString();
                this.textBoxExDurationMs.Text = value.m_dDurationMs.ToString();
                this.textBoxExOffset.Text = value.m_dOffset.ToString();

                this.checkBoxEnabled.Checked += new RoutedEventHandler(this.checkBoxEnabled_Checked);
                this.checkBoxEnabled.Unchecked += new RoutedEventHandler(this.checkBoxEnabled_Checked);
                this.textBoxExFrequency.TextChanged += new TextBoxEx.TextChangedEventHandler(this.textBoxExFrequency_TextChanged);
                this.textBoxExAmplitudeFrom.TextChanged += new TextBoxEx.TextChangedEventHandler(this.textBoxExAmplitudeFrom_TextChanged); 
                this.textBoxExAmplitudeTo.TextChanged += new TextBoxEx.TextChangedEventHandler(this.textBoxExAmplitudeTo_TextChanged);
                this.textBoxExDurationMs.TextChanged += new TextBoxEx.TextChangedEventHandler(this.textBoxExDurationMs_TextChanged);
                this.textBoxExOffset.TextChanged += new TextBoxEx.TextChangedEventHandler(this.textBoxExOffset_TextChanged);

                // Stored last, after the handlers are reattached, so user edits from now on go to
                // the new component.
                this.m_amplitudeSineSweep = value;
            }
        }

        /// <summary>
        /// Handles both Checked and Unchecked. IsChecked.Value expects the box never to be in its
        /// null state.
        /// </summary>
        private void checkBoxEnabled_Checked(object sender, RoutedEventArgs e)
        {
            this.m_amplitudeSineSweep.Enabled = this.checkBoxEnabled.IsChecked.Value;
        }

        /// <summary>
        /// Accepts either comma or point as the decimal mark by turning every comma into a point
        /// and parsing with the invariant culture, so "2,5" gives 2.5. Any exception, including one
        /// from null text, returns false and leaves value as NaN.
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

        internal delegate void UserControlAmplitudeSineSweepRowRemovedEventHandler(object sender);

        internal event UserControlAmplitudeSineSweepRowRemovedEventHandler UserControlAmplitudeSineSweepRowRemoved;
        /// <summary>
        /// Passes this row as sender so the subscriber can reach its component. Nothing happens
        /// when there is no subscriber.
        /// </summary>
        private void buttonRemove_Click(object sender, RoutedEventArgs e)
        {
            if (this.UserControlAmplitudeSineSweepRowRemoved != null)
            {
                this.UserControlAmplitudeSineSweepRowRemoved(this);
            }
        }
        /// <summary>
        /// Ignores the text argument and reads the box's Text. Unparsable text leaves Frequency at
        /// its last valid value, and the handlers below treat their fields the same way.
        /// </summary>
        private void textBoxExFrequency_TextChanged(string text)
        {
            double value;
            if (this.TryParseDouble(this.textBoxExFrequency.Text, out value))
            {
                this.m_amplitudeSineSweep.Frequency = value;
            }
        }
        private void textBoxExAmplitudeFrom_TextChanged(string text)
        {
            double value;
            if (this.TryParseDouble(this.textBoxExAmplitudeFrom.Text, out value))
            {
                this.m_amplitudeSineSweep.AmplitudeFrom = value;
            }
        }
        private void textBoxExAmplitudeTo_TextChanged(string text)
        {
            double value;
            if (this.TryParseDouble(this.textBoxExAmplitudeTo.Text, out value))
            {
                this.m_amplitudeSineSweep.AmplitudeTo = value;
            }
        }
        private void textBoxExDurationMs_TextChanged(string text)
        {
            double value;
            if (this.TryParseDouble(this.textBoxExDurationMs.Text, out value))
            {
                this.m_amplitudeSineSweep.DurationMs = value;
            }
        }
        private void textBoxExOffset_TextChanged(string text)
        {
            double value;
            if (this.TryParseDouble(this.textBoxExOffset.Text, out value))
            {
                this.m_amplitudeSineSweep.Offset = value;
            }
        }
    }

    /// <summary>
    /// Convert string in Textbox to Double
    /// </summary>
    [ValueConversion(typeof(string), typeof(double))]
    public class StringToDoubleConverter : IValueConverter
    {
        /// <summary>
        /// Parses the same way as the row's helper and is static, so the converter needs no state.
        /// </summary>
        private static bool TryParseDouble(string text, out double value)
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
        /// <summary>
        /// Returns a double when the input is a parsable string and otherwise returns the input
        /// unchanged. A non-string value becomes null under the as cast, Replace then throws, and
        /// the catch turns that into the unchanged return.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double convertedValue;
            if (TryParseDouble(value as string, out convertedValue))
            {
                return convertedValue;
            }
            return value;
        }
        /// <summary>
        /// The conversion runs one way only: a binding that writes back through this converter
        /// throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
