// Stand-in for the Windows API Code Pack shell dialogs: CommonOpenFileDialog as a folder picker,
// handed on to the WinForms FolderBrowserDialog.
using System;
using System.IO;
using System.Windows.Forms;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public class CommonOpenFileDialog : IDisposable
    {
        public bool IsFolderPicker { get; set; }
        public bool EnsurePathExists { get; set; }
        public bool EnsureValidNames { get; set; }
        public bool Multiselect { get; set; }
        public string InitialDirectory { get; set; }

        /// <summary>The chosen folder.</summary>
        public string FileName { get; private set; }

        public CommonFileDialogResult ShowDialog()
        {
            if (!IsFolderPicker)
                throw new NotSupportedException("This stand-in picks folders only.");
            using (var dlg = new FolderBrowserDialog { SelectedPath = InitialDirectory ?? string.Empty })
            {
                if (dlg.ShowDialog() != DialogResult.OK || (EnsurePathExists && !Directory.Exists(dlg.SelectedPath)))
                    return CommonFileDialogResult.Cancel;
                FileName = dlg.SelectedPath;
            }
            return CommonFileDialogResult.Ok;
        }

        public void Dispose()
        {
        }
    }
}
