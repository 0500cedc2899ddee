// ChartTools.ShowMessageBox and the MessageButtons/MessageIcon/MessageResult it takes and returns, for Maps/MapConverter
// (conversion errors, "select a new file location?" retries; its only caller, hence this folder). It uses the converters
// ToMessageBoxButtons/ToMessageBoxIcon/ToMessageResult of Extensions/ConversionExtensions; the enum members are the ones
// those converters map, in the order of the WinForms types they stand for.
using ElvaRo.WPF.ChartingMVVM.Extensions;
using Forms = System.Windows.Forms;

namespace ElvaRo.WPF.ChartingMVVM
{
    internal enum MessageButtons { OK, OKCancel, AbortRetryIgnore, YesNoCancel, YesNo, RetryCancel }

    internal enum MessageIcon { None, Error, Question, Warning, Information }

    internal enum MessageResult { None, OK, Cancel, Abort, Retry, Ignore, Yes, No }

    public partial class ChartTools
    {
        internal static MessageResult ShowMessageBox(System.Windows.Controls.ContentControl contentControl, string messageBoxText, string caption = null,
            MessageButtons button = MessageButtons.OK, MessageIcon icon = MessageIcon.None)
        {
            return Forms.MessageBox.Show(messageBoxText, caption, button.ToMessageBoxButtons(), icon.ToMessageBoxIcon()).ToMessageResult();
        }
    }
}
