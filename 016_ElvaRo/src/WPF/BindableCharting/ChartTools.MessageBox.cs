// ChartTools.ShowMessageBox and the MessageButtons/MessageIcon/MessageResult it takes and returns, for Maps/MapConverter
// (file errors, "select a new file location?" retries). ShowMessageBox shows the WinForms message box under the
// chart's own types; the three enums hold the members that the converters map, in the order of the WinForms types
// they stand for.
using Forms = System.Windows.Forms;

namespace ElvaRo.WPF.BindableCharting
{
    internal enum MessageButtons { OK, OKCancel, AbortRetryIgnore, YesNoCancel, YesNo, RetryCancel }

    internal enum MessageIcon { None, Error, Question, Warning, Information }

    internal enum MessageResult { None, OK, Cancel, Abort, Retry, Ignore, Yes, No }

    internal static partial class ChartTools
    {
        internal static MessageResult ShowMessageBox(System.Windows.Controls.ContentControl contentControl, string messageBoxText, string caption = null,
            MessageButtons button = MessageButtons.OK, MessageIcon icon = MessageIcon.None)
        {
            return Forms.MessageBox.Show(messageBoxText, caption, button.ToMessageBoxButtons(), icon.ToMessageBoxIcon()).ToMessageResult();
        }

        internal static Forms.MessageBoxButtons ToMessageBoxButtons(this MessageButtons @this)
        {
            switch (@this)
            {
                case MessageButtons.OKCancel:
                    return Forms.MessageBoxButtons.OKCancel;
                case MessageButtons.AbortRetryIgnore:
                    return Forms.MessageBoxButtons.AbortRetryIgnore;
                case MessageButtons.YesNoCancel:
                    return Forms.MessageBoxButtons.YesNoCancel;
                case MessageButtons.YesNo:
                    return Forms.MessageBoxButtons.YesNo;
                case MessageButtons.RetryCancel:
                    return Forms.MessageBoxButtons.RetryCancel;
                case MessageButtons.OK:
                default:
                    return Forms.MessageBoxButtons.OK;
            }
        }

        internal static Forms.MessageBoxIcon ToMessageBoxIcon(this MessageIcon @this)
        {
            switch (@this)
            {
                case MessageIcon.Information:
                    return Forms.MessageBoxIcon.Information;
                case MessageIcon.Error:
                    return Forms.MessageBoxIcon.Error;
                case MessageIcon.Warning:
                    return Forms.MessageBoxIcon.Warning;
                case MessageIcon.None:
                    return Forms.MessageBoxIcon.None;
                case MessageIcon.Question:
                    return Forms.MessageBoxIcon.Question;
                default:
                    return Forms.MessageBoxIcon.None;
            }
        }

        internal static MessageResult ToMessageResult(this Forms.DialogResult @this)
        {
            switch (@this)
            {
                case Forms.DialogResult.Abort:
                    return MessageResult.Abort;
                case Forms.DialogResult.Cancel:
                    return MessageResult.Cancel;
                case Forms.DialogResult.Ignore:
                    return MessageResult.Ignore;
                case Forms.DialogResult.No:
                    return MessageResult.No;
                case Forms.DialogResult.None:
                    return MessageResult.None;
                case Forms.DialogResult.OK:
                    return MessageResult.OK;
                case Forms.DialogResult.Retry:
                    return MessageResult.Retry;
                case Forms.DialogResult.Yes:
                    return MessageResult.Yes;
                default:
                    return MessageResult.None;
            }
        }
    }
}
