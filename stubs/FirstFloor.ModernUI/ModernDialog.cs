// Stand-in for the FirstFloor ModernUI library: ModernDialog, a window that shows its content above a row of buttons.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FirstFloor.ModernUI.Windows.Controls
{
    public class ModernDialog : ModernWindow
    {
        private readonly ContentControl body = new ContentControl { Margin = new Thickness(12) };
        private readonly StackPanel buttonBar = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(12) };
        private IEnumerable<Button> buttons;

        public ModernDialog()
        {
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            MaxWidth = 640;
            CloseCommand = new DialogCommand(p => Close());
            OkButton = CreateButton("OK", MessageBoxResult.OK, true);
            CancelButton = CreateButton("Cancel", MessageBoxResult.Cancel, false);
            YesButton = CreateButton("Yes", MessageBoxResult.Yes, true);
            NoButton = CreateButton("No", MessageBoxResult.No, false);
            CloseButton = CreateButton("Close", MessageBoxResult.None, null);
            OkButton.IsDefault = true;
            CancelButton.IsCancel = true;
            var root = new DockPanel();
            DockPanel.SetDock(buttonBar, Dock.Bottom);
            root.Children.Add(buttonBar);
            root.Children.Add(body);
            base.Content = root;
            Buttons = new[] { CloseButton };
        }

        /// <summary>The dialog's content, shown above the buttons.</summary>
        public new object Content
        {
            get { return body.Content; }
            set { body.Content = value; }
        }

        public Button OkButton { get; }
        public Button CancelButton { get; }
        public Button YesButton { get; }
        public Button NoButton { get; }
        public Button CloseButton { get; }
        public ICommand CloseCommand { get; }

        /// <summary>The result of the button that closed the dialog.</summary>
        public MessageBoxResult MessageBoxResult { get; private set; } = MessageBoxResult.None;

        /// <summary>The buttons shown at the bottom; null shows none.</summary>
        public IEnumerable<Button> Buttons
        {
            get { return buttons; }
            set
            {
                buttons = value;
                buttonBar.Children.Clear();
                if (value == null)
                    return;
                foreach (var b in value)
                {
                    (b.Parent as Panel)?.Children.Remove(b);
                    buttonBar.Children.Add(b);
                }
            }
        }

        private Button CreateButton(string text, MessageBoxResult result, bool? dialogResult)
        {
            var button = new Button { Content = text, MinWidth = 65, MinHeight = 21, Margin = new Thickness(4, 0, 0, 0) };
            button.Click += (s, e) =>
            {
                MessageBoxResult = result;
                if (dialogResult.HasValue && IsVisible)
                    DialogResult = dialogResult;
                else
                    Close();
            };
            return button;
        }

        /// <summary>Shows a message with the buttons that <paramref name="button"/> names and returns the one chosen.</summary>
        public static MessageBoxResult ShowMessage(string text, string title, MessageBoxButton button, Window owner = null)
        {
            var dlg = new ModernDialog { Title = title, Content = new TextBlock { Text = text, TextWrapping = TextWrapping.Wrap } };
            if (owner != null)
                dlg.Owner = owner;
            switch (button)
            {
                case MessageBoxButton.OKCancel: dlg.Buttons = new[] { dlg.OkButton, dlg.CancelButton }; break;
                case MessageBoxButton.YesNo: dlg.Buttons = new[] { dlg.YesButton, dlg.NoButton }; break;
                case MessageBoxButton.YesNoCancel: dlg.Buttons = new[] { dlg.YesButton, dlg.NoButton, dlg.CancelButton }; break;
                default: dlg.Buttons = new[] { dlg.OkButton }; break;
            }
            dlg.ShowDialog();
            return dlg.MessageBoxResult;
        }

        private sealed class DialogCommand : ICommand
        {
            private readonly System.Action<object> run;
            public DialogCommand(System.Action<object> run) { this.run = run; }
            public event System.EventHandler CanExecuteChanged { add { } remove { } }
            public bool CanExecute(object parameter) => true;
            public void Execute(object parameter) => run(parameter);
        }
    }
}
