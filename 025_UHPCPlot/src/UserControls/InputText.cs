using System.Windows.Controls;

namespace UHPC_Plot.UserControls
{
    /// <summary>
    /// A text box for a dialog that asks for one line of text, such as an annotation or a title.
    /// </summary>
    public class InputText : UserControl
    {
        private readonly TextBox textBox = new TextBox { MinWidth = 300 };

        public InputText()
        {
            Content = textBox;
            Loaded += (s, e) => textBox.Focus();
        }

        public string Text
        {
            get { return textBox.Text; }
            set { textBox.Text = value; }
        }
    }
}
