/*
 * Contract for user-facing dialogs: file pickers that return a path, save-changes and confirmation
 * prompts, messages, notifications, a progress runner, user settings, a motor-loading dialog and
 * an about box. MessageKind sets severity, and SaveChangesResult carries the three answers of the
 * save prompt.
 */
using CyreNia.Model;
using System.Collections.Generic;
using System;
using System.Threading.Tasks;

namespace CyreNia.Services
{
    public enum MessageKind { Information, Warning, Error }

    public enum SaveChangesResult { Cancel, Save, DontSave }

    public interface IDialogService
    {
        string ShowSaveFileDialog(string defaultDir, string ext);
        string ShowOpenFileDialog(string defaultDir, string ext);
        SaveChangesResult SaveChangesDialog(string message);
        bool ConfirmDialog(string message, string confirmText, string cancelText, MessageKind kind = MessageKind.Warning);
        /// <summary>
        /// This overload also returns, through dontAskAgain, the user's choice for the option
        /// labelled by dontAskText.
        /// </summary>
        bool ConfirmDialog(string message, string confirmText, string cancelText, string dontAskText, out bool dontAskAgain, MessageKind kind = MessageKind.Warning);
        void MessageDialog(string message, MessageKind kind = MessageKind.Information);
        void Notify(string message);
        Task RunWithProgress(string message, Func<IProgress<string>, Task> work);
        bool? ShowUserSettings();
        void LoadMotorDialog(List<Axis> axes);
        void AboutDialog();
    }
}
