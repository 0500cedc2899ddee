// Stand-in for the web price services (AlphaVantage, MarketStack, WorldTradingData) that the
// trader's data providers call: a small HTTP server on 127.0.0.1 that answers a price query with
// the file <folder>/<symbol>.csv, the symbol taken from the query's symbol= or symbols= parameter;
// under /v1/ (MarketStack's path) the file's rows come in MarketStack's end-of-day JSON form instead.
// The providers are pointed at it by the appSettings AlphaVantageUrl, MarketStackUrl and
// WorldTradingDataUrl (Definitions.cs).
using System;
using System.Collections.Generic;
using System.Globalization;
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
                    byte[] body = context.Request.Url.AbsolutePath.StartsWith("/v1/") ? Encoding.UTF8.GetBytes(MarketStackReply(file, symbol)) : File.ReadAllBytes(file);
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

        /// <summary>
        /// The file's rows (columns timestamp, open, high, low, close, adjusted_close, volume) as a
        /// MarketStack end-of-day reply, in the file's order, on one page (limit 0) that holds
        /// every row.
        /// </summary>
        static string MarketStackReply(string file, string symbol)
        {
            string[] lines = File.ReadAllLines(file);
            string[] header = lines[0].Split(',');
            var rows = new List<string>();
            for (int i = 1; i < lines.Length; i++)
            {
                if (lines[i].Trim().Length == 0) continue;
                string[] fields = lines[i].Split(',');
                Func<string, string> column = name => fields[Array.IndexOf(header, name)];
                string date = DateTime.Parse(column("timestamp"), CultureInfo.InvariantCulture).ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture) + "+0000";
                rows.Add("{\"open\":" + column("open") + ",\"high\":" + column("high") + ",\"low\":" + column("low") + ",\"close\":" + column("close")
                    + ",\"volume\":" + column("volume") + ",\"adj_high\":" + column("high") + ",\"adj_low\":" + column("low") + ",\"adj_close\":" + column("adjusted_close")
                    + ",\"adj_open\":" + column("open") + ",\"adj_volume\":" + column("volume") + ",\"split_factor\":1.0,\"dividend\":0.0,\"symbol\":\"" + symbol
                    + "\",\"exchange\":\"\",\"date\":\"" + date + "\"}");
            }
            return "{\"pagination\":{\"limit\":0,\"offset\":0,\"count\":" + rows.Count + ",\"total\":" + rows.Count + "},\"data\":[" + string.Join(",", rows) + "]}";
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
