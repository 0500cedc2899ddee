using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using CloudService;
using DMS;
using DmsCloudServiceClient.Messages.Responses;
using Xunit;

namespace DMS.Tests
{
    /// <summary>
    /// The offline-job export of 003 as DMS starts it: the window is loaded with the finished jobs,
    /// and it exports them one by one through the CloudService client against the 007 service's
    /// export routes, answered here by a small listener on this machine.
    /// </summary>
    public class ExportOfflineJobsTests : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string url;
        private readonly string folder = Path.Combine(Path.GetTempPath(), "dms-tests-" + Guid.NewGuid().ToString("N"));
        private readonly List<string> requests = new List<string>();
        private bool completeAfterFirstPoll;

        public ExportOfflineJobsTests()
        {
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            url = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
            free.Stop();
            listener.Prefixes.Add(url);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        /// <summary>api/export/start and api/export answer for the one job in the run; the
        /// cancel route is only recorded.</summary>
        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); } catch (Exception) { return; }
                string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                string path = context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath;
                lock (requests) requests.Add(path + " " + body);
                string answer = "{}";
                if (path.StartsWith("POST /api/export/start") || path == "GET /api/export")
                {
                    bool done = path == "GET /api/export" && completeAfterFirstPoll;
                    answer = "{\"ExportId\":\"" + Guid.NewGuid() + "\",\"Jobs\":{\"J1\":{\"IsCompleted\":" + (done ? "true" : "false") + ",\"IsPaused\":false,\"Progress\":40}}}";
                }
                byte[] bytes = Encoding.UTF8.GetBytes(answer);
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private ExportOfflineJobs Start()
        {
            dmslib.MainData mainData = new dmslib.MainData { mainDirectoryPath = folder };
            List<JobResponse> jobs = new List<JobResponse> { new JobResponse { Identifier = "J1", Name = "Well 1", StartTime = DateTime.Today, StopTime = DateTime.Today.AddHours(1) } };
            ExportOfflineJobs window = new ExportOfflineJobs(new CloudExport(url), mainData, jobs, new dct.LngDictionary());
            Call(window, "Window_Loaded", null, new System.Windows.RoutedEventArgs());
            return window;
        }

        private static void Call(ExportOfflineJobs window, string handler, params object[] args)
        {
            typeof(ExportOfflineJobs).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(window, args);
        }

        private static bool WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 200 && !condition(); i++) Thread.Sleep(50);
            return condition();
        }

        [Fact]
        public void ExportsTheJobUntilTheServiceReportsItCompleted()
        {
            completeAfterFirstPoll = true;
            ExportOfflineJobs window = Start();

            Assert.True(WaitFor(() => { lock (window.Dispatcher) return window.lvLog.Items.Any(i => ((string)i).EndsWith("exportCompleted")); }));
            lock (requests) Assert.Contains(requests, r => r.StartsWith("POST /api/export/start") && r.Contains("\"J1\""));
            Assert.Equal(100, window.pbProgress.Value);
            Assert.Equal("1/1", window.LblJobsCounter.Content);
            Assert.Contains("Exporting job 'Well 1' (J1) completed", File.ReadAllText(Path.Combine(folder, "log", "DMS.log")));

            // Closing after the job has completed cancels nothing.
            Call(window, "Window_Closing", null, new CancelEventArgs());
            lock (requests) Assert.DoesNotContain(requests, r => r.Contains("/cancel/"));
        }

        [Fact]
        public void ClosingDuringTheExportCancelsTheJobAtTheService()
        {
            ExportOfflineJobs window = Start();
            Assert.True(WaitFor(() => window.pbProgress.Value == 40));

            Call(window, "Window_Closing", null, new CancelEventArgs());

            lock (requests) Assert.Contains("POST /api/export/cancel/by-job-identifier/J1 ", requests);
        }

        public void Dispose()
        {
            listener.Close();
            if (Directory.Exists(folder)) Directory.Delete(folder, true);
        }
    }
}
