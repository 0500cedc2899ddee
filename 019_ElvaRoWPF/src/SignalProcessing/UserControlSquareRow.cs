/*
 * Edits one SquareComponent through a checkbox and five TextBoxEx fields, writing each parsed
 * value straight into the component the row holds. The Square setter copies a component's fields
 * into the controls and only then stores it, and every later edit goes through getInputValue, so
 * text that does not parse leaves the component as it was. The row never removes itself: its
 * remove button only raises onRemoved, and UserControlSquareTable decides what happens.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Globalization;

namespace ElvaRo.WPF.SignalProcessing
{
    /// <summary>
    /// Interaction logic for UserControlRowSquareComponent.xaml
    /// </summary>
    internal partial class UserControlSquareRow : UserControl
    {
        /// <summary>
        /// Removed
        /// </summary>
        /// <param name="sender"></param>
        internal delegate void Removed(Object sender);
        /// <summary>
        /// Raised with the row itself as sender. UserControlSquareTable handles it by removing the
        /// row's component from Squares, and the row disappears only when that removal comes back
        /// as a Remove event.
        /// </summary>
        internal event Removed onRemoved;

        /// <summary>
        /// The component every handler writes into; UserControlSquareTable also reads its Id
        /// through Square to find the row that belongs to a removed component.
        /// </summary>
        internal SquareComponent m_square;

        /// <summary>
        /// Default construction
        /// </summary>
        public UserControlSquareRow()
        {
            // Created before any handler is attached, so edits always have a target; a row that
            // never gets Square set edits this private default instance.
            m_square = new SquareComponent();         
            InitializeComponent();
            // Handlers are attached after InitializeComponent because the named controls only
            // exist once it has run.
            checkBoxEnabled.Checked += new RoutedEventHandler(checkBoxEnabled_Checked);
            checkBoxEnabled.Unchecked += new RoutedEventHandler(checkBoxEnabled_Checked);
            textBoxExAmplitude.onTextChanged += new TextBoxEx.TextChanged(textBoxExAmplitude_onTextChanged);
            textBoxExOffset.onTextChanged += new TextBoxEx.TextChanged(textBoxExOffset_onTextChanged);
            textBoxExFrequency.onTextChanged += new TextBoxEx.TextChanged(textBoxExFrequency_onTextChanged);
            textBoxExDelayMs.onTextChanged += new TextBoxEx.TextChanged(textBoxExDelayMs_onTextChanged);
            textBoxExSymmetry.onTextChanged += new TextBoxEx.TextChanged(TextBoxExSymmetry_onTextChanged);
        }


        /// <summary>
        /// Square component
        /// </summary>
        public SquareComponent Square
        {
            get { return m_square; }
            // The handlers are detached while the controls are filled, so change events raised by
            // filling them (setting IsChecked raises Checked or Unchecked) cannot write into
            // m_square, which still refers to the previous component at that point.
            set
            {
                //Disable event listeners
                checkBoxEnabled.Checked -= new RoutedEventHandler(checkBoxEnabled_Checked);
                checkBoxEnabled.Unchecked -= new RoutedEventHandler(checkBoxEnabled_Checked);
                textBoxExAmplitude.onTextChanged -= new TextBoxEx.TextChanged(textBoxExAmplitude_onTextChanged);
                textBoxExOffset.onTextChanged -= new TextBoxEx.TextChanged(textBoxExOffset_onTextChanged);
                textBoxExFrequency.onTextChanged -= new TextBoxEx.TextChanged(textBoxExFrequency_onTextChanged);
                textBoxExDelayMs.onTextChanged -= new TextBoxEx.TextChanged(textBoxExDelayMs_onTextChanged);
                textBoxExSymmetry.onTextChanged -= new TextBoxEx.TextChanged(TextBoxExSymmetry_onTextChanged);

                //Set values from square component
                checkBoxEnabled.IsChecked = value.m_bEnabled;
                // ToString uses the current culture; a comma decimal separator comes back
                // correctly because getInputValue turns commas into points before parsing.
                textBoxExAmplitude.Text = value.m_dAmplitude.ToString();
                textBoxExOffset.Text = value.m_dOffset.ToString();
                textBoxExFrequency.Text = value.m_dFrequency.ToString();
                textBoxExDelayMs.Text = value.m_dDelayMs.ToString();
                textBoxExSymmetry.Text = value.m_dSymmetry.ToString();

                //Enable event listeners
                checkBoxEnabled.Checked += new RoutedEventHandler(checkBoxEnabled_Checked);
                checkBoxEnabled.Unchecked += new RoutedEventHandler(checkBoxEnabled_Checked);
                textBoxExAmplitude.onTextChanged += new TextBoxEx.TextChanged(textBoxExAmplitude_onTextChanged);
                textBoxExOffset.onTextChanged += new TextBoxEx.TextChanged(textBoxExOffset_onTextChanged);
                textBoxExFrequency.onTextChanged += new TextBoxEx.TextChanged(textBoxExFrequency_onTextChanged);
                textBoxExDelayMs.onTextChanged += new TextBoxEx.TextChanged(textBoxExDelayMs_onTextChanged);
                textBoxExSymmetry.onTextChanged += new TextBoxEx.TextChanged(TextBoxExSymmetry_onTextChanged);

                m_square = value;
            }
        }


        private void checkBoxEnabled_Checked(object sender, RoutedEventArgs e)
        {
            // Serves both Checked and Unchecked, so it copies the box's present state instead of
            // deciding from which event fired.
            m_square.Enabled = (bool)checkBoxEnabled.IsChecked;
        }

        private void textBoxExAmplitude_onTextChanged(String newValue)
        {
            // Each text handler ignores its argument and re-reads the box's Text; a NaN result
            // leaves the previous value in place, so half-typed input such as "-" changes nothing.
            Double value=getInputValue(textBoxExAmplitude.Text);
            if (!Double.IsNaN(value)) m_square.Amplitude = value;
        }
        private void textBoxExOffset_onTextChanged(String newValue)
        {
            Double value = getInputValue(textBoxExOffset.Text);
            if (!Double.IsNaN(value)) m_square.Offset=value;
        }
        private void textBoxExFrequency_onTextChanged(String newValue)
        {
            Double value = getInputValue(textBoxExFrequency.Text);
            if (!Double.IsNaN(value)) m_square.Frequency=value;
        }
        private void textBoxExDelayMs_onTextChanged(String newValue)
        {
            Double value = getInputValue(textBoxExDelayMs.Text);
            if (!Double.IsNaN(value)) m_square.DelayMs=value;
        }
        private void TextBoxExSymmetry_onTextChanged(String newValue)
        {
            Double value = getInputValue(textBoxExSymmetry.Text);
            if (!Double.IsNaN(value)) m_square.Symmetry=value;
        }

        /// <summary>
        /// Parse input value from textbox. If value cannot be parsed then returns double.Nan
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        private Double getInputValue(String input)
        {
            // Commas become points before parsing with the invariant culture, so "2,5" and "2.5"
            // both give 2.5. Empty text fails to parse, and any exception, including one from a
            // null input, is caught and turned into NaN.
            Double value = 0;
            try
            {
                input = input.Replace(',', '.');
                value = Double.Parse(input, CultureInfo.InvariantCulture);
            }
            catch
            {
                value=Double.NaN;
            }
            return value;
        }

        /// <summary>
        /// Button remove clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonRemove_Click(object sender, RoutedEventArgs e)
        {
            if (onRemoved != null) onRemoved(this);
        }

    }
}
