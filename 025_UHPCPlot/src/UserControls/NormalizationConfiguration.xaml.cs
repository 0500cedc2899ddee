/*
 * A dialog window for editing normalization and zeroing settings. It works on the object returned
 * by Copy() of the passed model and exposes it through the normalizationConfiguration field; the
 * saved flag tells the caller whether Save was pressed. The constructor reconciles the copy with
 * the current summary mode and fills in missing X and Y normalization data types. The input
 * handlers restrict what can be typed into numeric boxes. SaveBtn_Click turns any CONSTANT
 * normalization or zeroing whose constant is 0 into NONE before closing.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using UHPC_Plot.Filters;
using UHPC_Plot.Model;
using static UHPC_Plot.Enums;
using System.Text.RegularExpressions;
using FirstFloor.ModernUI.Windows.Controls;

namespace UHPC_Plot.UserControls
{
    /// <summary>
    /// Interaction logic for NormalizationConfiguration.xaml
    /// </summary>
    public partial class NormalizationConfiguration : ModernWindow
    {
        /// <summary>
        /// Only SaveBtn_Click sets this to true; Cancel or closing the window leaves it false.
        /// </summary>
        public bool saved = false;
        public bool IsGroupStatisticsActive { get; set; } = false;

        public NormalizationConfigurationModel normalizationConfiguration;

        public NormalizationConfiguration(NormalizationConfigurationModel normalizationConfiguration, Enum XAxisSelection, Enum YAxisSelection, bool isSummary, bool isGroupStatisticsActive = false)
        {
            this.normalizationConfiguration = normalizationConfiguration.Copy();
            // Switching between summary and non-summary mode clears the data list and both data
            // types, because the previous choices belong to the other mode. The blocks below then
            // refill the types.
            if(this.normalizationConfiguration.IsSummary != isSummary)
            {
                this.normalizationConfiguration.IsSummary = isSummary;
                this.normalizationConfiguration.NormalizationDataList = null;
                this.normalizationConfiguration.XAxisNormalizationDataType = null;
                this.normalizationConfiguration.YAxisNormalizationDataType = null;
            } else
            {
                this.normalizationConfiguration.IsSummary = isSummary;
            }

            // The X type is refilled when it is null or X normalization is NONE. In summary mode
            // it is the list entry equal to the description of the current X selection, or null if
            // there is no match. Otherwise it is fixed to "Charge Capacity".
            if (this.normalizationConfiguration.XAxisNormalizationDataType == null || this.normalizationConfiguration.NormalizeXAxis == NORMALIZATION.NONE)
            {
                if (isSummary)
                {
                    this.normalizationConfiguration.XAxisNormalizationDataType = this.normalizationConfiguration.NormalizationDataList.FirstOrDefault(item => item == Enums.GetDescriptionFromEnumValue(XAxisSelection));
                } else
                {
                    this.normalizationConfiguration.XAxisNormalizationDataType = "Charge Capacity";
                }
            }

            // Same rule as for X, driven by the Y selection and NormalizeYAxis.
            if (this.normalizationConfiguration.YAxisNormalizationDataType == null || this.normalizationConfiguration.NormalizeYAxis == NORMALIZATION.NONE)
            {
                if (isSummary)
                {
                    this.normalizationConfiguration.YAxisNormalizationDataType = this.normalizationConfiguration.NormalizationDataList.FirstOrDefault(item => item == Enums.GetDescriptionFromEnumValue(YAxisSelection));
                } else
                {
                    this.normalizationConfiguration.YAxisNormalizationDataType = "Charge Capacity";
                }
            }

            this.IsGroupStatisticsActive = isGroupStatisticsActive;

            InitializeComponent();
            // Bindings edit the model copy directly, so changes are in normalizationConfiguration
            // even before Save is pressed.
            this.DataContext = this.normalizationConfiguration;
        }

        /// <summary>
        /// Rejects the whole typed text if any character is not a digit. For example, "12a" is
        /// blocked and "123" passes.
        /// </summary>
        private void OnlyInteger_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            foreach (char ch in e.Text.ToString().ToCharArray())
            {
                if (!Char.IsDigit(ch))
                {
                    e.Handled = true;
                    return;
                }
            }
        }

        private void OnlyDouble_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            TextBox textBoxSender = sender as TextBox;
            // The character class excludes digits, '|', '.', 'e' and '-', so any other character
            // blocks the input. For example, "1.5e-3" passes and "x" is blocked. Only the typed
            // characters are checked, not the resulting text.
            Regex regex = new Regex("([^0-9|\\.e-])+");

            e.Handled = regex.IsMatch(e.Text);

            // A second decimal point is refused when the box already contains one. For example,
            // with "3.1" in the box, typing "." is blocked.
            if (e.Text.Equals(".") && textBoxSender.Text.Contains("."))
                e.Handled = true;
        }

        private void SaveBtn_Click(object sender, RoutedEventArgs e)
        {
            // A normalization constant of 0 is stored as NONE rather than CONSTANT; the same rule
            // follows for Y and for both zeroing settings.
            if(normalizationConfiguration.NormalizeXAxis == NORMALIZATION.CONSTANT && normalizationConfiguration.NormalizationConstantX == 0)
            {
                normalizationConfiguration.NormalizeXAxis = NORMALIZATION.NONE;
            }
            if (normalizationConfiguration.NormalizeYAxis == NORMALIZATION.CONSTANT && normalizationConfiguration.NormalizationConstantY == 0)
            {
                normalizationConfiguration.NormalizeYAxis = NORMALIZATION.NONE;
            }

            if (normalizationConfiguration.ZeroXAxis == ZEROING.CONSTANT && normalizationConfiguration.ZeroingConstantX == 0)
            {
                normalizationConfiguration.ZeroXAxis = ZEROING.NONE;
            }
            if (normalizationConfiguration.ZeroYAxis == ZEROING.CONSTANT && normalizationConfiguration.ZeroingConstantY == 0)
            {
                normalizationConfiguration.ZeroYAxis = ZEROING.NONE;
            }

            // This is set before Close so that code running after ShowDialog returns sees it.
            this.saved = true;
            Close();
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            // Leaves saved false; any edits remain in the copy, and the caller tells them apart
            // only through the saved flag.
            Close();
        }
    }
}
