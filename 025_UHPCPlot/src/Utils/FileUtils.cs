using System;
using System.IO;

namespace UHPC_Plot.Utils
{
    /// <summary>
    /// File access that reports the outcome as a FileActionState instead of throwing.
    /// </summary>
    public static class FileUtils
    {
        public static (string text, Enums.FileActionState state) ReadAllText(string path)
        {
            if (string.IsNullOrEmpty(path))
                return (string.Empty, Enums.FileActionState.NULL_OR_EMPTY_PATH);
            try
            {
                return (File.ReadAllText(path), Enums.FileActionState.SUCCESS);
            }
            catch (Exception ex)
            {
                return (string.Empty, StateOf(ex));
            }
        }

        /// <summary>
        /// Writes the whole file, creating its folder when it is missing.
        /// </summary>
        public static Enums.FileActionState WriteAllText(string path, string text)
        {
            if (string.IsNullOrEmpty(path))
                return Enums.FileActionState.NULL_OR_EMPTY_PATH;
            try
            {
                string directory = Path.GetDirectoryName(path);
                if (!string.IsNullOrEmpty(directory))
                    Directory.CreateDirectory(directory);
                File.WriteAllText(path, text);
                return Enums.FileActionState.SUCCESS;
            }
            catch (Exception ex)
            {
                return StateOf(ex);
            }
        }

        public static (bool exists, Enums.FileActionState state) Exists(string path)
        {
            if (string.IsNullOrEmpty(path))
                return (false, Enums.FileActionState.NULL_OR_EMPTY_PATH);
            return File.Exists(path) ? (true, Enums.FileActionState.SUCCESS) : (false, Enums.FileActionState.FILE_NOT_FOUND);
        }

        public static Enums.FileActionState Delete(string path)
        {
            if (string.IsNullOrEmpty(path))
                return Enums.FileActionState.NULL_OR_EMPTY_PATH;
            if (!File.Exists(path))
                return Enums.FileActionState.FILE_NOT_FOUND;
            try
            {
                File.Delete(path);
                return Enums.FileActionState.SUCCESS;
            }
            catch (Exception ex)
            {
                return StateOf(ex);
            }
        }

        private static Enums.FileActionState StateOf(Exception ex)
        {
            switch (ex)
            {
                case FileNotFoundException _:
                    return Enums.FileActionState.FILE_NOT_FOUND;
                case DirectoryNotFoundException _:
                    return Enums.FileActionState.DIRECTORY_NOT_FOUND;
                case UnauthorizedAccessException _:
                    return Enums.FileActionState.UNAUTHORIZED_ACCESS;
                case IOException _ when ex.HResult == unchecked((int)0x80070050):
                    return Enums.FileActionState.ALREADY_EXISTS;
                default:
                    return Enums.FileActionState.UNKNOWN_EXCEPTION;
            }
        }
    }
}
