// Stand-in for the web price services (AlphaVantage, MarketStack, WorldTradingData) that the
// trader's data providers call: a small HTTP server on 127.0.0.1 that answers a price query with
// the file <folder>/<symbol>.csv, the symbol taken from the query's symbol= or symbols= parameter.
// The providers are pointed at it by the appSettings AlphaVantageUrl, MarketStackUrl and
// WorldTradingDataUrl (Definitions.cs).
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace PriceDataServer
{
    public class PriceDataServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly string folder;

        /// <summary>Base address of the server, such as http://127.0.0.1:8765/.</summary>
        public string Url { get; }

        public PriceDataServer(string folder, int port)
        {
            this.folder = folder;
            Url = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(Url);
        }

        public void Start()
        {
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (HttpListenerException) { return; }
                catch (ObjectDisposedException) { return; }
                string symbol = context.Request.QueryString["symbol"] ?? context.Request.QueryString["symbols"];
                string file = symbol == null ? null : Path.Combine(folder, Path.GetFileName(symbol) + ".csv");
                HttpListenerResponse response = context.Response;
                if (file != null && File.Exists(file))
                {
                    byte[] body = File.ReadAllBytes(file);
                    response.ContentType = "text/csv";
                    response.ContentLength64 = body.Length;
                    response.OutputStream.Write(body, 0, body.Length);
                }
                else
                {
                    byte[] body = Encoding.UTF8.GetBytes("Error Message: no data for symbol " + symbol);
                    response.StatusCode = 404;
                    response.OutputStream.Write(body, 0, body.Length);
                }
                response.Close();
            }
        }

        public void Dispose()
        {
            listener.Close();
        }

        /// <summary>PriceDataServer.exe folder [port]: serves the folder's files until killed.</summary>
        static void Main(string[] args)
        {
            var server = new PriceDataServer(args.Length > 0 ? args[0] : ".", args.Length > 1 ? int.Parse(args[1]) : 8765);
            server.Start();
            Console.WriteLine("Serving " + Path.GetFullPath(args.Length > 0 ? args[0] : ".") + " at " + server.Url);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
