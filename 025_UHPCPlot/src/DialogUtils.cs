/*
 * Builds and shows the application's modal dialogs: file and folder pickers, plus ModernDialog
 * message boxes with OK/Cancel, Yes/No or caller-defined buttons. Each file and folder picker that
 * gets a starting directory first runs CheckNetworkDrive, which blocks on its own verification
 * dialog. If that check fails or the folder is missing, the picker falls back to the user's
 * Personal folder. Custom-button dialogs report the clicked button as an index, with -1 when the
 * dialog closes without a button click.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using UHPC_Plot.UserControls;
using FirstFloor.ModernUI.Windows.Controls;
using Microsoft.WindowsAPICodePack.Dialogs;
using System.IO;
using UHPC_Plot.Utils;

namespace UHPC_Plot
{
    class DialogUtils
    {
        // open save and open file dialogues
        public static OpenFileDialog getOpenFileDialog(string filter, String directory)
        {
            // The dialog is only configured here and never shown; the caller calls ShowDialog and
            // reads FileName.
            OpenFileDialog openFileDialog1 = new OpenFileDialog();

            if (filter != null)
                openFileDialog1.Filter = filter;

            // With a null directory, InitialDirectory is left unset and the network check is
            // skipped, so no verification dialog appears.
            if (directory != null)
            {
                // The network check runs before Directory.Exists, so a directory on an unreachable
                // drive is never touched. An empty string passes the check but fails Exists, which
                // leads to Personal.
                if (CheckNetworkDrive(directory) && Directory.Exists(directory))
                {
                    openFileDialog1.InitialDirectory = @directory;
                }
                else
                {
                    openFileDialog1.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                }
            }
            return openFileDialog1;
        }
        public static bool CheckNetworkDrive(string filePath)
        {
            // Null or empty paths skip the verification dialog and count as connected.
            if (string.IsNullOrEmpty(filePath))
            {
                return true;
            }
            ModernDialog md = new ModernDialog();
            NetworkDriveVericationView view = new NetworkDriveVericationView(filePath, md);
            md.Content = view;
            // With no buttons, the verification view is handed md and is the only thing that can
            // close the dialog. The result is read from the view only after ShowDialog returns.
            md.Buttons = null;
            md.ShowDialog();
            return view.IsConnected;
        }
        public static SaveFileDialog getSaveFileDialog(string filter, String extension, String directory)
        {
            SaveFileDialog saveFileDialog1 = new SaveFileDialog();
            if (directory != null)
            {
                if (CheckNetworkDrive(directory) && Directory.Exists(directory))
                {
                    saveFileDialog1.InitialDirectory = @directory;
                }
                else
                {
                    saveFileDialog1.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                }
            }
            if (extension != null)
                saveFileDialog1.DefaultExt = @extension;
            if (filter != null)
                saveFileDialog1.Filter = filter;
            return saveFileDialog1;
        }
        /// <summary>
        /// Returns true only when DialogResult is true. Cancel, or closing the window, gives false
        /// or null, and both map to false.
        /// </summary>
        public static bool ShowModernDialogWithCancel(Object obj, Object owner)
        {
            ModernDialog md = new ModernDialog();
            md.Content = obj;
            md.Buttons = new Button[] { md.OkButton, md.CancelButton };

            // An owner is set only when a Window is passed; any other object leaves the dialog
            // without an owner.
            if (owner is Window own)
                md.Owner = own;

            md.ShowDialog();
            return md.DialogResult ?? false;
        }
        public static bool ShowModernDialogWithYesAndNo(Object obj, Object owner)
        {
            ModernDialog md = new ModernDialog();
            md.Content = obj;
            md.Buttons = new Button[] { md.YesButton, md.NoButton };

            if (owner is Window own)
                md.Owner = own;

            md.ShowDialog();
            return md.DialogResult ?? false;
        }
        public static String getFolderBrowserDialogSelectedPath(String directory, String description)
        {
            var folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            // Directory.Exists is false for null or missing paths, so SelectedPath keeps its
            // default. Unlike the other pickers, this one does no network check.
            if (Directory.Exists(directory))
                folderBrowserDialog.SelectedPath = directory;
            if (!String.IsNullOrEmpty(description))
                folderBrowserDialog.Description = description;

            if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK && !string.IsNullOrWhiteSpace(folderBrowserDialog.SelectedPath))
            {
                // The result always ends in a backslash, so callers can append file names
                // directly. For example, "C:\Data" becomes "C:\Data\". Cancel or a blank selection
                // returns String.Empty.
                if (!folderBrowserDialog.SelectedPath.EndsWith("\\"))
                    return folderBrowserDialog.SelectedPath + "\\";
                else
                    return folderBrowserDialog.SelectedPath;
            }
            else
                return String.Empty;
        }
        // Show a Modern dialog box with more choices
        public static int ShowCustomModernDialog(String text, List<String> buttonsList)
        {
            // Stays -1 if the dialog closes without a button click, for example from the title
            // bar.
            int result = -1;
            var dlg = new ModernDialog();
            dlg.Content = GetTextBlockWithWrapping(text);
            Button[] buttons = new Button[buttonsList.Count];
            int i = 0;
            foreach (String buttonContent in buttonsList)
            {
                // Each button is bound to CloseCommand, so any click both records its index and
                // closes the dialog.
                buttons[i] = CreateDialogButton(dlg, buttonContent, true);
                // IndexOf returns the first match, so duplicate labels report the first one's
                // index. With ["A", "A"], clicking the second button returns 0.
                buttons[i].Click += (ss, ee) => { result = buttonsList.IndexOf(buttonContent); };
                i++;
            }
            dlg.Buttons = buttons;
            dlg.ShowDialog();
            return result;
        }
        public static int ShowCustomModernDialog(Object obj, List<String> buttonsList)
        {
            int result = -1;
            var dlg = new ModernDialog();
            // Same flow as the text overload, but obj is used directly as content with no wrapping
            // TextBlock.
            dlg.Content = obj;
            Button[] buttons = new Button[buttonsList.Count];
            int i = 0;
            foreach (String buttonContent in buttonsList)
            {
                buttons[i] = CreateDialogButton(dlg, buttonContent, true);
                buttons[i].Click += (ss, ee) => { result = buttonsList.IndexOf(buttonContent); };
                i++;
            }
            dlg.Buttons = buttons;
            dlg.ShowDialog();
            return result;
        }
        public static TextBlock GetTextBlockWithWrapping(String text)
        {
            return new TextBlock()
            {
                Text = text,
                TextWrapping = TextWrapping.Wrap
            };
        }
        /// <summary>
        /// Each button's index is its position in buttonsList, compared by reference. Only buttons
        /// bound to CloseCommand end the dialog. A button without it records its index but leaves
        /// the dialog open, and a later close keeps the last recorded index.
        /// </summary>
        public static int ShowCustomModernDialog(ModernDialog dlg, List<Button> buttonsList)
        {
            int result = -1;
            Button[] buttons = new Button[buttonsList.Count];
            int i = 0;
            foreach (Button button in buttonsList)
            {
                buttons[i] = button;
                // A Click handler is added to each caller-owned button; it is never removed.
                buttons[i].Click += (ss, ee) => { result = buttonsList.IndexOf(button); };
                i++;
            }
            dlg.Buttons = buttons;
            dlg.ShowDialog();
            return result;
        }
        
        public static Button CreateDialogButton(ModernDialog dlg, String content, bool isClose)
        {
            Button button = new Button()
            {
                Content = content,
                MinHeight = 21,
                MinWidth = 65,
                Margin = new Thickness(4, 0, 0, 0)
            };
            // Without isClose, a click does not close the dialog. ShowInFolderPopup relies on this
            // for its "Show in folder" button.
            if (isClose)
                button.Command = dlg.CloseCommand;
            return button;
        }
        /// <summary>
        /// Returns the dialog unshown, so the caller can change it before calling ShowDialog.
        /// </summary>
        public static ModernDialog getModernDialogWithCancel(String text)
        {
            var dlg = new ModernDialog();
            dlg.Content = GetTextBlockWithWrapping(text);
            dlg.Buttons = new Button[] { dlg.OkButton, dlg.CancelButton };
            return dlg;
        }
        public static void showModernErrorDialog(String errorText)
        {
            var errorDlg = new ModernDialog();
            errorDlg.Content = GetTextBlockWithWrapping(errorText);
            errorDlg.Buttons = new Button[] { errorDlg.OkButton };
            errorDlg.ShowDialog();
        }

        /// <summary>
        /// Returns false only when the "do not remind" button sets DialogResult to false. Otherwise
        /// it returns whatever DialogResult the OK button leaves, or true when that is null, as
        /// after closing from the title bar.
        /// </summary>
        public static bool getModernErrorDialogWithRemindMeAgain(string errorText, string doNotRemindMeText)
        {
            var dlg = new ModernDialog();
            dlg.Content = GetTextBlockWithWrapping(errorText);
            Button button = new Button
            {
                Content = doNotRemindMeText,
                IsDefault = true,
                IsCancel = false,
            };
            button.Click += (ss, ee) => { dlg.DialogResult = false; dlg.Close(); };
            dlg.Buttons = new Button[] { button, dlg.OkButton };
            dlg.ShowDialog();
            if (dlg.DialogResult != null)
                return dlg.DialogResult.Value;
            return true;
        }
        public static void showModernErrorDialog(Object obj)
        {
            var errorDlg = new ModernDialog();
            errorDlg.Content = obj;
            errorDlg.Buttons = new Button[] { errorDlg.OkButton };
            errorDlg.ShowDialog();
        }

        // Is used to display dialog with option to show in folder included
        public static int ShowInFolderPopup(String dialogContent, String folderLocation, String backupFolder, List<String> buttonsContent)
        {
            var dlg = new ModernDialog();
            dlg.Content = GetTextBlockWithWrapping(dialogContent);
            List<Button> buttonsList = new List<Button>();

            // Index 0 is the non-closing "Show in folder" button, and the caller's buttons follow
            // from index 1.
            buttonsList.Add(CreateDialogButton(dlg, "Show in folder", false));
            foreach (var content in buttonsContent)
            {
                buttonsList.Add(CreateDialogButton(dlg, content, true));
            }

            buttonsList[0].Click += (ss, ee) => { HelperMethods.ShowFolder(folderLocation, backupFolder); };
            // Subtracting 1 maps results back to indices in buttonsContent. With ["OK"], clicking
            // OK gives 1 - 1 = 0. Closing with no click gives -1 - 1 = -2. Clicking "Show in
            // folder" and then closing the window gives 0 - 1 = -1.
            int result = ShowCustomModernDialog(dlg, buttonsList) - 1;

            return result;
        }

        public static CommonOpenFileDialog GetFolderDialog(string directory = null)
        {
            var dir = new CommonOpenFileDialog
            {
                IsFolderPicker = true,
                EnsurePathExists = true,
                EnsureValidNames = true,
                Multiselect = false
            };

            // The whitespace test runs first, so blank input skips the network dialog. Unlike the
            // file pickers, a missing directory still defaults to Personal.
            if (!string.IsNullOrWhiteSpace(directory) && CheckNetworkDrive(directory) && Directory.Exists(directory))
            {
                dir.InitialDirectory = directory;
            }
            else
            {
                dir.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
            return dir;
        }
    }
}
