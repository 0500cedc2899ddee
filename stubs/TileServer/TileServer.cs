// Stand-in for the HERE map tile servers that the WinForms chart's tile layers call (Maps/Tile.cs,
// GetHereAPIURI): a small HTTP server on 127.0.0.1 that answers a tile path
// .../maptile/newest/<type>/<zoom>/<x>/<y>/512/png8 with the file <folder>/<type>/<zoom>/<x>/<y>.png
// (type normal.day for street tiles, satellite.day for satellite ones), and with 404 when the folder
// holds no such tile. It checks no key. The tile layers are pointed at it by the appSettings
// HEREBaseTileServerUrl and HEREAerialTileServerUrl in the host program's .config.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace TileServer
{
    public class TileServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly string folder;

        /// <summary>Base address of the server, such as http://127.0.0.1:8766/.</summary>
        public string Url { get; }

        public TileServer(string folder, int port)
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
                string file = TileFile(context.Request.Url.AbsolutePath);
                HttpListenerResponse response = context.Response;
                if (file != null && File.Exists(file))
                {
                    byte[] body = File.ReadAllBytes(file);
                    response.ContentType = "image/png";
                    response.ContentLength64 = body.Length;
                    response.OutputStream.Write(body, 0, body.Length);
                }
                else
                {
                    byte[] body = Encoding.UTF8.GetBytes("no tile at " + context.Request.Url.AbsolutePath);
                    response.StatusCode = 404;
                    response.OutputStream.Write(body, 0, body.Length);
                }
                Console.WriteLine("{0} {1}", response.StatusCode, context.Request.Url.AbsolutePath);
                response.Close();
            }
        }

        /// <summary>
        /// The file of a tile path: the four segments after "newest" are type, zoom, x and y; null
        /// for another path or a segment that is no plain name.
        /// </summary>
        string TileFile(string path)
        {
            string[] segments = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            int at = Array.IndexOf(segments, "newest");
            if (at < 0 || segments.Length < at + 5)
                return null;
            string type = segments[at + 1], zoom = segments[at + 2], x = segments[at + 3], y = segments[at + 4];
            int number;
            if (type != Path.GetFileName(type) || !int.TryParse(zoom, out number) || !int.TryParse(x, out number) || !int.TryParse(y, out number))
                return null;
            return Path.Combine(folder, type, zoom, x, y + ".png");
        }

        public void Dispose()
        {
            listener.Close();
        }

        /// <summary>TileServer.exe folder [port]: serves the folder's tiles until killed.</summary>
        static void Main(string[] args)
        {
            var server = new TileServer(args.Length > 0 ? args[0] : ".", args.Length > 1 ? int.Parse(args[1]) : 8766);
            server.Start();
            Console.WriteLine("Serving " + Path.GetFullPath(args.Length > 0 ? args[0] : ".") + " at " + server.Url);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
