using System.Windows.Forms;

namespace ElvaRo.WinForms.Trader
{
    /// <summary>
    /// Asks for the symbol that an indicator compares with the chart's own, starting from a
    /// default symbol.
    /// </summary>
    public class SecondarySymbolDialog : Form
    {
        private readonly TextBox _symbolBox;

        public SecondarySymbolDialog(string defaultSymbol)
        {
            Text = "Symbol to compare";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false;
            ClientSize = new System.Drawing.Size(240, 70);

            _symbolBox = new TextBox { Text = defaultSymbol, Left = 10, Top = 10, Width = 220 };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Left = 70, Top = 40 };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Left = 155, Top = 40 };
            Controls.AddRange(new Control[] { _symbolBox, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>
        /// The symbol in the box when the dialog closed.
        /// </summary>
        public string SelectedSymbol
        {
            get { return _symbolBox.Text.Trim(); }
        }
    }
}
