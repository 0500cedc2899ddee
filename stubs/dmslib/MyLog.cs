// Stand-in for dmslib (outside DMS code, not in the repo): the DMS log. Write appends to DMS.log in the log
// folder under the main directory; a MyLog object appends to <program>.log there, and with
// UdpEnabled also sends each line as a UDP datagram to the logging computer (ip, port LogPort).
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace dmslib
{
  public class MyLog
  {
    public const int LogPort = 7777;
    private static readonly object fileLock = new object();

    private readonly string ip;
    private readonly string filepath;

    public bool UdpEnabled = false;

    public MyLog(string ip, string mainDirectoryPath, string logFolder, string programName)
    {
      this.ip = ip;
      filepath = Path.Combine(mainDirectoryPath, logFolder, programName + ".log");
    }

    public void Save(string text)
    {
      string line = Append(filepath, text);
      if (!UdpEnabled || line == null) return;
      try
      {
        using (UdpClient udp = new UdpClient())
        {
          byte[] bytes = Encoding.UTF8.GetBytes(line);
          udp.Send(bytes, bytes.Length, ip, LogPort);
        }
      }
      catch (SocketException) { }
    }

    public static void Write(MainData mainData, string text)
    {
      Append(Path.Combine(mainData.mainDirectoryPath, mainData.logFolder, "DMS.log"), text);
    }

    private static string Append(string filepath, string text)
    {
      string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + text;
      try
      {
        Directory.CreateDirectory(Path.GetDirectoryName(filepath));
        lock (fileLock) File.AppendAllText(filepath, line + Environment.NewLine);
        return line;
      }
      catch (IOException) { return null; }
      catch (UnauthorizedAccessException) { return null; }
    }
  }
}
