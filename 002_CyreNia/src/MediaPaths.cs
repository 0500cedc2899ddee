using System;
using System.IO;
using System.Linq;

namespace CyreNia
{
    /// <summary>
    /// Resolves and reduces media file paths so a project (and its media) can be moved as a
    /// unit.
    ///
    /// Stored paths are made relative to the project folder where possible, otherwise they
    /// remain absolute. At playback time a stored path is resolved against the current
    /// project folder, falling back to the file name alone in the project folder.
    /// </summary>
    public static class MediaPaths
    {
        /// <summary>
        /// Both separators are accepted so paths written with either '\\' or '/' split the same
        /// way.
        /// </summary>
        private static readonly char[] Separators = { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };

        /// <summary>
        /// Reduces an absolute media path to a path relative to the project folder
        /// (<c>../../media/foo.mp4</c> style when the media sits outside the project).
        /// Paths that cannot be related to the project folder are returned unchanged.
        /// </summary>
        public static string MakeRelative(string absolutePath, string projectFolder)
        {
            if (string.IsNullOrWhiteSpace(absolutePath) || string.IsNullOrWhiteSpace(projectFolder))
            {
                // Null input comes back as an empty string; whitespace comes back as given.
                return absolutePath ?? "";
            }

            // Relative inputs cannot be compared against a root, so they are passed through
            // unchanged.
            if (!Path.IsPathRooted(absolutePath) || !Path.IsPathRooted(projectFolder))
            {
                return absolutePath;
            }

            string fullPath;
            string fullProjectFolder;
            try
            {
                fullPath = Path.GetFullPath(absolutePath);
                fullProjectFolder = Path.GetFullPath(projectFolder);
            }
            catch (Exception)
            {
                return absolutePath;
            }

            // Windows paths are case-insensitive, so "C:\\Media" and "c:\\media" count as the same
            // folder.
            StringComparison comparison = StringComparison.OrdinalIgnoreCase;

            // Different volumes (C: vs D:) cannot be related with ../ segments, so they
            // stay absolute.
            if (!string.Equals(Path.GetPathRoot(fullPath), Path.GetPathRoot(fullProjectFolder), comparison))
            {
                return absolutePath;
            }

            string[] pathParts = fullPath.Split(Separators, StringSplitOptions.RemoveEmptyEntries);
            string[] folderParts = fullProjectFolder.Split(Separators, StringSplitOptions.RemoveEmptyEntries);

            int common = 0;
            // The last path part is the file name and is never matched against a folder, so at
            // least the file name always stays in the result.
            while (common < pathParts.Length - 1
                && common < folderParts.Length
                && string.Equals(pathParts[common], folderParts[common], comparison))
            {
                common++;
            }

            // No shared leading segment means nothing to relate; the path stays absolute.
            if (common == 0)
            {
                return absolutePath;
            }

            // Example: folder C:\\a\\b\\proj, file C:\\a\\media\\x.mp4 shares 2 parts, giving
            // "..\\..\\media\\x.mp4".
            var up = Enumerable.Repeat("..", folderParts.Length - common);
            var down = pathParts.Skip(common);
            return string.Join(Path.DirectorySeparatorChar.ToString(), up.Concat(down));
        }

        /// <summary>
        /// Resolves a stored media path to an absolute path that exists on disk.
        ///
        /// Resolution order:
        /// 1. A rooted stored path is used as-is (the legacy format).
        /// 2. A relative path is resolved against <paramref name="projectFolder"/>.
        /// 3. If the resolved path does not exist, it is retried using its file name
        ///    alone against the project folder.
        ///
        /// Returns the first candidate that exists; otherwise the resolved path
        /// (used only for error reporting).
        /// </summary>
        public static string Resolve(string storedPath, string projectFolder, Func<string, bool> fileExists)
        {
            if (string.IsNullOrWhiteSpace(storedPath))
            {
                return "";
            }

            // Without a project folder there is nothing to resolve against, so the stored text is
            // returned as is.
            if (string.IsNullOrWhiteSpace(projectFolder))
            {
                return storedPath;
            }

            string resolved;
            try
            {
                resolved = Path.IsPathRooted(storedPath)
                    ? storedPath
                    : Path.GetFullPath(Path.Combine(projectFolder, storedPath));
            }
            catch (Exception)
            {
                // Malformed stored text that GetFullPath rejects is returned as given rather than
                // throwing.
                return storedPath;
            }

            if (fileExists(resolved))
            {
                return resolved;
            }

            try
            {
                // The stored path may have been relative to the project folder at save
                // time; if the user then moved that folder, the old relative path no
                // longer resolves. Retry using just the file name against the folder.
                string sameFolder = Path.Combine(projectFolder, Path.GetFileName(resolved));
                if (fileExists(sameFolder))
                {
                    return sameFolder;
                }
            }
            catch (Exception)
            {
            }

            // The unresolved path is returned even though it does not exist, so callers must check
            // existence themselves.
            return resolved;
        }
    }
}
