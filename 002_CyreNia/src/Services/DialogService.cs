using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using MaterialDesignThemes.Wpf;
using Microsoft.Win32;
using CyreNia.Localization;
using CyreNia.Model;
using CyreNia.View;

namespace CyreNia.Services
{
    /// <summary>
    /// The dialogs of the program, owned by its main window: file choosers, questions, messages,
    /// the progress note shown while work runs, and the settings, motor load and about windows.
    /// Notices go to the snackbar queue that the main window shows.
    /// </summary>
    public class DialogService : IDialogService
    {
        public SnackbarMessageQueue MessageQueue { get; } = new SnackbarMessageQueue();

        private static Window Owner => Application.Current?.MainWindow;

        private static string Title => Application.Current?.MainWindow?.Title ?? "CyreNia";

        /// <summary>
        /// defaultDir is a folder, or a file whose name is offered.
        /// </summary>
        public string ShowSaveFileDialog(string defaultDir, string ext)
        {
            var dialog = new SaveFileDialog { Filter = ext, AddExtension = true };
            Prepare(dialog, defaultDir);
            return dialog.ShowDialog(Owner) == true ? dialog.FileName : null;
        }

        public string ShowOpenFileDialog(string defaultDir, string ext)
        {
            var dialog = new OpenFileDialog { Filter = ext, CheckFileExists = true };
            Prepare(dialog, defaultDir);
            return dialog.ShowDialog(Owner) == true ? dialog.FileName : null;
        }

        private static void Prepare(FileDialog dialog, string defaultDir)
        {
            if (string.IsNullOrWhiteSpace(defaultDir))
            {
                return;
            }
            if (Directory.Exists(defaultDir))
            {
                dialog.InitialDirectory = defaultDir;
            }
            else
            {
                dialog.InitialDirectory = Path.GetDirectoryName(defaultDir);
                dialog.FileName = Path.GetFileName(defaultDir);
            }
        }

        public SaveChangesResult SaveChangesDialog(string message)
        {
            int choice = Choose(message, MessageKind.Warning, null, out _,
                UIStrings.OptionsSave, UIStrings.OptionsDontSave, UIStrings.OptionsCancel);
            return choice == 0 ? SaveChangesResult.Save : choice == 1 ? SaveChangesResult.DontSave : SaveChangesResult.Cancel;
        }

        public bool ConfirmDialog(string message, string confirmText, string cancelText, MessageKind kind = MessageKind.Warning)
        {
            return Choose(message, kind, null, out _, confirmText, cancelText) == 0;
        }

        public bool ConfirmDialog(string message, string confirmText, string cancelText, string dontAskText, out bool dontAskAgain, MessageKind kind = MessageKind.Warning)
        {
            return Choose(message, kind, dontAskText, out dontAskAgain, confirmText, cancelText) == 0;
        }

        public void MessageDialog(string message, MessageKind kind = MessageKind.Information)
        {
            Choose(message, kind, null, out _, UIStrings.OptionsOk);
        }

        public void Notify(string message)
        {
            MessageQueue.Enqueue(message);
        }

        /// <summary>
        /// Shows the message in a small window while the work runs, with the latest progress text
        /// under it, and closes it when the work ends.
        /// </summary>
        public async Task RunWithProgress(string message, Func<IProgress<string>, Task> work)
        {
            var detail = new TextBlock { Margin = new Thickness(0, 8, 0, 0) };
            var panel = new StackPanel { Margin = new Thickness(16) };
            panel.Children.Add(new TextBlock { Text = message });
            panel.Children.Add(detail);
            var window = new Window
            {
                Title = Title,
                Content = panel,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Owner = Owner
            };
            var progress = new Progress<string>(text => detail.Text = text);
            window.Show();
            try
            {
                await work(progress);
            }
            finally
            {
                window.Close();
            }
        }

        public bool? ShowUserSettings()
        {
            return new UserSettings { Owner = Owner }.ShowDialog();
        }

        public void LoadMotorDialog(List<Axis> axes)
        {
            new MotorLoadView(axes) { Owner = Owner }.ShowDialog();
        }

        public void AboutDialog()
        {
            new AboutView { Owner = Owner }.ShowDialog();
        }

        /// <summary>
        /// Asks with one button per choice and returns the index of the one pressed; closing the
        /// window counts as the last.
        /// </summary>
        private static int Choose(string message, MessageKind kind, string checkText, out bool isChecked, params string[] choices)
        {
            int chosen = choices.Length - 1;
            var panel = new StackPanel { Margin = new Thickness(16), MaxWidth = 480 };
            panel.Children.Add(new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap });
            CheckBox check = null;
            if (!string.IsNullOrEmpty(checkText))
            {
                check = new CheckBox { Content = checkText, Margin = new Thickness(0, 8, 0, 0) };
                panel.Children.Add(check);
            }
            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 16, 0, 0) };
            panel.Children.Add(buttons);
            var window = new Window
            {
                Title = kind == MessageKind.Information ? Title : $"{Title} - {kind}",
                Content = panel,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Owner = Owner
            };
            for (int i = 0; i < choices.Length; i++)
            {
                int index = i;
                var button = new Button { Content = choices[i], MinWidth = 80, Margin = new Thickness(8, 0, 0, 0), IsDefault = i == 0, IsCancel = i == choices.Length - 1 };
                button.Click += (s, e) => { chosen = index; window.Close(); };
                buttons.Children.Add(button);
            }
            window.ShowDialog();
            isChecked = check?.IsChecked == true;
            return chosen;
        }
    }
}
