using System.Windows.Forms;

namespace ElvaRo.WinForms.Trader
{
    /// <summary>
    /// A button of the time range bar that stays checked once clicked, until another one is.
    /// TrueText is its caption.
    /// </summary>
    public class ToggleButton : Button
    {
        public ToggleButton()
        {
            // The bar places its buttons 29 pixels apart.
            Width = 29;
            FlatStyle = FlatStyle.Flat;
        }

        public bool IsChecked { get; set; }

        public string TrueText
        {
            get { return Text; }
            set { Text = value; }
        }
    }
}
