/*
 * Lets the user pick a .buc firmware file in an open-file dialog that starts in the plugin folder
 * under the current directory, and returns null on cancel.
 */
using System.IO;
using Ralrarex.Common.Devices;
using Ralrarex.Visuals.Dialogs;

namespace Ralrarex.Plugins.Devices.MultiAdapter.FirmwareUpdate;

public class UpdateFileRequester : IUpdateFileRequester
{
    public FileInfo? RequestFile()
    {
        var dialog = new FileSystemDialog(Path.Combine(Directory.GetCurrentDirectory(), "Plugins\\Devices\\Multiadapter"));
        if (!dialog.OpenSelectFile(overwritePrompt: false, filter: "Firmware (*.buc)|*.buc"))
        {
            return null;
        }

        return new FileInfo(dialog.Result);
    }
}
