// ChartTools.ShowMessageBox and the MessageButtons/MessageIcon/MessageResult it takes and returns, for 017 Maps/MapConverter
// (conversion errors, "select a new file location?" retries; its only caller, hence this folder). ShowMessageBox is joined from
// 017_ElvaRo/src/ElvaRo/WPF/ChartingMVVM/ChartTools.cs (out of the build; there on its ChartMessageBox* names, which this flavour
// declares nowhere either), on the first-commit converters ToMessageBoxButtons/ToMessageBoxIcon/ToMessageResult of
// Extensions/ConversionExtensions. No part's first commit declares the three enums: their members are the ones those converters
// map, in the order of the WinForms types they stand for (as 016's ChartTools.MessageBox.cs has them).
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
