/*
 * Shows this control's message and checkbox inside a modal ModernDialog and reports which way the
 * user closed it. The constructor creates the dialog and binds the control to itself. ShowDialog
 * then places the control in the dialog, attaches an owner window and picks the buttons.
 * Afterwards, isOkay and isCancelled read the dialog's result.
 */
using FirstFloor.ModernUI.Windows.Controls;
using System.Windows;
using System.Windows.Controls;

namespace UHPC_Plot.UserControls
{
    /// <summary>
    /// Interaction logic for DontShowAgainDialog.xaml
    /// </summary>
    public partial class DontShowAgainDialog : UserControl
    {
        public enum ButtonType
        {
            YesOrNo,
            OkayOrCancel
        }

        private bool isCheckBoxSelected;
        public string DisplayText { get; set; }
        public bool IsCheckBoxSelected
        {
            get { return isCheckBoxSelected; }
            set { isCheckBoxSelected = value; }
        }

        private Button[] buttons;
        public Button[] Buttons
        {
            get { return buttons; }
            set { buttons = value; }
        }
        public ButtonType ButtonTypeValue { get; set; }
        public object Owner { get; set; }

        /// <summary>
        /// Created in the constructor and reused by ShowDialog, isOkay and isCancelled, so these
        /// all refer to the same window.
        /// </summary>
        public ModernDialog dialog;

        /// <summary>
        /// Reads and writes the Content of the checkbox declared in the markup, returning it as
        /// text.
        /// </summary>
        public string checkBoxContent
        {
            get { return checkBox.Content.ToString(); }
            set { checkBox.Content = value; }
        }

        public DontShowAgainDialog(string text)
        {
            InitializeComponent();
            dialog = new ModernDialog();
            DisplayText = text;
            // With this default, ShowDialog leaves the dialog's own buttons in place; only YesOrNo
            // swaps them.
            ButtonTypeValue = ButtonType.OkayOrCancel;
            DataContext = this;
        }

        public void ShowDialog()
        {
            dialog.Content = this;
            dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // The owner is set only when Owner is a Window; any other value leaves the dialog
            // without an owner to centre on.
            Window window = Owner as Window;
            if (window != null)
                dialog.Owner = window;
            // Explicitly supplied Buttons win over ButtonTypeValue.
            if (Buttons != null)
            {
                dialog.Buttons = Buttons;
            }
            else if (ButtonTypeValue == ButtonType.YesOrNo)
            {
                dialog.Buttons = new Button[] { dialog.YesButton, dialog.NoButton };
            }

            // Blocks until the dialog closes, so DialogResult is final when isOkay or isCancelled
            // is called afterwards.
            dialog.ShowDialog();
        }

        public bool isOkay()
        {
            // A null result, such as a dialog closed without choosing, counts as not okay.
            if (dialog.DialogResult != null)
                return (bool)dialog.DialogResult;
            return false;
        }

        public bool isCancelled()
        {
            if (dialog.DialogResult != null)
                return !(bool)dialog.DialogResult;
            // A null result counts as cancelled, so isOkay and isCancelled always return opposite
            // values.
            return true;
        }
    }
}
