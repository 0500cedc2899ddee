// Stand-in for dmslib.MyLog (outside DMS code, not in the repo): appends time-stamped lines to the
// DMS log file, DMS.log in the log folder under the main directory.
using System;
using System.IO;

namespace dmslib
{
  public class MyLog
  {
    private static readonly object fileLock = new object();

    public static void Write(MainData mainData, string text)
    {
      try
      {
        string folder = Path.Combine(mainData.mainDirectoryPath, mainData.logFolder);
        Directory.CreateDirectory(folder);
        lock (fileLock)
          File.AppendAllText(Path.Combine(folder, "DMS.log"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + text + Environment.NewLine);
      }
      catch (IOException) { }
      catch (UnauthorizedAccessException) { }
    }
  }
}
