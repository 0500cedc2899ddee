/*
 * Edits one TriangleComponent through a checkbox and five TextBoxEx fields, pushing each parsed
 * value into the component the row holds. The Triangle setter fills the controls from a component
 * with the handlers detached and then adopts it; from then on each Change method parses its box
 * through getInputValue and skips values that fail. Removal is left to UserControlTriangleTable,
 * which the row tells through onRemoved.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Globalization;

namespace ElvaRo.WPF.SignalProcessing
{
    /// <summary>
    /// Interaction logic for UserControlRowTriangleComponent.xaml
    /// </summary>
    internal partial class UserControlTriangleRow : UserControl
    {
        /// <summary>
        /// Removed
        /// </summary>
        /// <param name="sender"></param>
        internal delegate void Removed(Object sender);
        /// <summary>
        /// Raised with the row as sender; UserControlTriangleTable responds by removing the row's
        /// component from Triangles, and the row is taken off the panel only by the Remove event
        /// that follows.
        /// </summary>
        internal event Removed onRemoved;

        /// <summary>
        /// Written by every Change method; UserControlTriangleTable compares its Id to find the row
        /// of a removed component.
        /// </summary>
        internal TriangleComponent m_triangle;

        /// <summary>
        /// Default construction
        /// </summary>
        public UserControlTriangleRow()
        {
            // Made before the handlers are wired so every edit has a component to write into, even
            // if Triangle is never set.
            m_triangle = new TriangleComponent();
            InitializeComponent();
            // The controls are usable only after InitializeComponent has created them, hence the
            // order.
            checkBoxEnabled.Checked += new RoutedEventHandler(ChangeEnabled);
            checkBoxEnabled.Unchecked += new RoutedEventHandler(ChangeEnabled);
            textBoxExAmplitude.onTextChanged += new TextBoxEx.TextChanged(ChangeAmplitude);
            textBoxExOffset.onTextChanged += new TextBoxEx.TextChanged(ChangeOffset);
            textBoxExFrequency.onTextChanged += new TextBoxEx.TextChanged(ChangeFrequency);
            textBoxExDelayMs.onTextChanged += new TextBoxEx.TextChanged(ChangeDelay);
            textBoxExSymmetry.onTextChanged += new TextBoxEx.TextChanged(ChangeSymmetry);
        }
        /// <summary>
        /// Triangle component
        /// </summary>
        public TriangleComponent Triangle
        {
            get { return m_triangle; }
            // While the boxes are filled, any change events they raise find no handler, so nothing
            // is written into m_triangle, which is still the old component. Reattaching before the
            // assignment means the next user edit goes to the new one.
            set
            {
                //Disable event listeners
                checkBoxEnabled.Checked -= new RoutedEventHandler(ChangeEnabled);
                checkBoxEnabled.Unchecked -= new RoutedEventHandler(ChangeEnabled);
                textBoxExAmplitude.onTextChanged -= new TextBoxEx.TextChanged(ChangeAmplitude);
                textBoxExOffset.onTextChanged -= new TextBoxEx.TextChanged(ChangeOffset);
                textBoxExFrequency.onTextChanged -= new TextBoxEx.TextChanged(ChangeFrequency);
                textBoxExDelayMs.onTextChanged -= new TextBoxEx.TextChanged(ChangeDelay);
                textBoxExSymmetry.onTextChanged -= new TextBoxEx.TextChanged(ChangeSymmetry);

                //Set values from triangle component
                checkBoxEnabled.IsChecked = value.m_bEnabled;
                // Formatted in the current culture; a comma separator survives the round trip
                // because getInputValue swaps commas for points.
                textBoxExAmplitude.Text = value.m_dAmplitude.ToString();
                textBoxExOffset.Text = value.m_dOffset.ToString();
                textBoxExFrequency.Text = value.m_dFrequency.ToString();
                textBoxExDelayMs.Text = value.m_dDelayMs.ToString();
                textBoxExSymmetry.Text = value.m_dSymmetry.ToString();

                //Enable event listeners
                checkBoxEnabled.Checked += new RoutedEventHandler(ChangeEnabled);
                checkBoxEnabled.Unchecked += new RoutedEventHandler(ChangeEnabled);
                textBoxExAmplitude.onTextChanged += new TextBoxEx.TextChanged(ChangeAmplitude);
                textBoxExOffset.onTextChanged += new TextBoxEx.TextChanged(ChangeOffset);
                textBoxExFrequency.onTextChanged += new TextBoxEx.TextChanged(ChangeFrequency);
                textBoxExDelayMs.onTextChanged += new TextBoxEx.TextChanged(ChangeDelay);
                textBoxExSymmetry.onTextChanged += new TextBoxEx.TextChanged(ChangeSymmetry);

                m_triangle = value;
            }
        }


        private void ChangeAmplitude(String newValue)
        {
            // The argument is ignored and the box's Text read again; when it does not parse, NaN
            // comes back and the component keeps its old value.
            Double value = getInputValue(textBoxExAmplitude.Text);
            if (!Double.IsNaN(value)) m_triangle.Amplitude = value;
        }
        private void ChangeOffset(String newValue)
        {
            Double value = getInputValue(textBoxExOffset.Text);
            if (!Double.IsNaN(value)) m_triangle.Offset = value;
        }
        private void ChangeFrequency(String newValue)
        {
            Double value = getInputValue(textBoxExFrequency.Text);
            if (!Double.IsNaN(value)) m_triangle.Frequency = value;
        }
        private void ChangeDelay(String newValue)
        {
            Double value = getInputValue(textBoxExDelayMs.Text);
            if (!Double.IsNaN(value)) m_triangle.DelayMs = value;
        }
        private void ChangeSymmetry(String newValue)
        {
            Double value = getInputValue(textBoxExSymmetry.Text);
            if (!Double.IsNaN(value)) m_triangle.Symmetry = value;
        }

        /// <summary>
        /// Parse input value from textbox. If value cannot be parsed then returns double.Nan
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        private Double getInputValue(String input)
        {
            // A comma is turned into a point and the text parsed with the invariant culture:
            // "0,25" gives 0.25. Empty text makes Parse throw, and a null input makes Replace
            // throw; both are caught and give NaN.
            Double value = 0;
            try
            {
                input = input.Replace(',', '.');
                value = Double.Parse(input, CultureInfo.InvariantCulture);
            }
            catch
            {
                value = Double.NaN;
            }
            return value;
        }

        /// <summary>
        /// Declared with EventArgs; delegate parameter contravariance lets it serve as the
        /// RoutedEventHandler for both Checked and Unchecked, and it copies the box's current state
        /// either way.
        /// </summary>
        private void ChangeEnabled(object sender, EventArgs e)
        {
            m_triangle.Enabled = (bool)checkBoxEnabled.IsChecked;
        }

        /// <summary>
        /// Button remove clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonRemove_Click(object sender, RoutedEventArgs e)
        {
            // Nothing is raised when no table has subscribed.
            if (onRemoved != null) onRemoved(this);
        }


    }
  
}
