using System;
using System.Globalization;
using System.IO;

namespace CyreNia
{
    /// <summary>
    /// Locates an unused backup filename for a project being saved.
    ///
    /// The backup sits next to the project file and follows the pattern
    /// <c>{projectName}-{yyyyMMdd-HHmmss}{extension}</c>, keeping the project's
    /// extension and an obvious link to the source file.
    /// </summary>
    public static class BackupFiles
    {
        /// <summary>
        /// Returns a path of the form <c>dir/base-yyyyMMdd-HHmmss.ext</c> that does
        /// not currently exist. If a file already carries that exact name (two saves
        /// inside the same second) a <c>-2</c>, <c>-3</c>, … ordinal is added rather
        /// than overwriting the earlier backup.
        /// </summary>
        /// <param name="projectFile">Project file the backup is derived from.</param>
        /// <param name="time">Backup timestamp.</param>
        /// <param name="fileExists">Existence check, injected for testability.</param>
        public static string FileName(string projectFile, DateTime time, Func<string, bool> fileExists)
        {
            // A bare file name has no directory, so the backup lands in the current directory via
            // an empty first part.
            string directory = Path.GetDirectoryName(projectFile) ?? "";
            string extension = Path.GetExtension(projectFile);
            // Invariant culture keeps the digits and separators fixed whatever the user's locale,
            // e.g. "Show-20240131-094512".
            string stamp = Path.GetFileNameWithoutExtension(projectFile)
                         + "-" + time.ToString("yyyyMMdd-HHmmss", CultureInfo.InvariantCulture);

            string candidate = Path.Combine(directory, stamp + extension);
            // The first clash becomes "-2", then "-3", and so on; the loop only ends once
            // fileExists reports false.
            for (int ordinal = 2; fileExists(candidate); ordinal++)
            {
                candidate = Path.Combine(directory, stamp + "-" + ordinal.ToString(CultureInfo.InvariantCulture) + extension);
            }

            return candidate;
        }
    }
}
