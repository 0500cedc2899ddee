using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using UHPC_Plot.Services;

namespace UHPC_Plot.Utils
{
    public static class HelperMethods
    {
        /// <summary>
        /// Reads the first version number in the text, such as "2.12.0" or "Version: 2.5.1.0", and
        /// tells whether its first three parts come before major.minor.patch. Missing parts count
        /// as 0; text without a version number is not less.
        /// </summary>
        public static bool IsLessThanVersion(string versionText, int major, int minor, int patch)
        {
            Match match = Regex.Match(versionText ?? string.Empty, @"\d+(\.\d+)*");
            if (!match.Success)
                return false;

            string[] parts = match.Value.Split('.');
            int[] wanted = { major, minor, patch };
            for (int i = 0; i < wanted.Length; i++)
            {
                int part = i < parts.Length ? int.Parse(parts[i]) : 0;
                if (part != wanted[i])
                    return part < wanted[i];
            }
            return false;
        }

        /// <summary>
        /// Opens the folder in the file browser, or the backup folder when the first is missing.
        /// </summary>
        public static void ShowFolder(string folderLocation, string backupFolder)
        {
            string folder = Directory.Exists(folderLocation) ? folderLocation : backupFolder;
            if (!Directory.Exists(folder))
            {
                DialogUtils.showModernErrorDialog("The folder " + folderLocation + " could not be found.");
                return;
            }
            try
            {
                Process.Start(new ProcessStartInfo(folder) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                LogService.WriteToErrorLog(typeof(HelperMethods).ToString(), nameof(ShowFolder), ex.Message, ex.StackTrace);
            }
        }
    }
}
