// Stand-in for dmslib (outside DMS code, not in the repo): messages between DMS and its programs over
// named pipes, one line a message.
using System;
using System.IO;
using System.IO.Pipes;
using System.Threading;

namespace dmslib
{
  public class NamedPipes
  {
    public delegate void LogMessage(string message);
    public delegate void NamedPipeMessage(string message);

    public event LogMessage logMessage;
    public event NamedPipeMessage PipeMessage;

    /// <summary>Serves the pipe on a background thread; each line received raises PipeMessage.</summary>
    public void Listen(string pipeName, int maxNumberOfServerInstances)
    {
      Thread th = new Thread(() =>
      {
        while (true)
        {
          try
          {
            using (NamedPipeServerStream server = new NamedPipeServerStream(pipeName, PipeDirection.In, maxNumberOfServerInstances))
            {
              server.WaitForConnection();
              using (StreamReader reader = new StreamReader(server))
              {
                string line;
                while ((line = reader.ReadLine()) != null) PipeMessage?.Invoke(line);
              }
            }
          }
          catch (IOException ex)
          {
            logMessage?.Invoke("NamedPipes.Listen: " + ex.Message);
            Thread.Sleep(100);
          }
        }
      });
      th.IsBackground = true;
      th.Start();
    }

    public bool Send(string message, string pipeName, int timeoutMs)
    {
      try
      {
        using (NamedPipeClientStream client = new NamedPipeClientStream(".", pipeName, PipeDirection.Out))
        {
          client.Connect(timeoutMs);
          using (StreamWriter writer = new StreamWriter(client)) writer.WriteLine(message);
        }
        return true;
      }
      catch (Exception ex) when (ex is IOException || ex is TimeoutException)
      {
        logMessage?.Invoke("NamedPipes.Send: " + ex.Message);
        return false;
      }
    }
  }
}
