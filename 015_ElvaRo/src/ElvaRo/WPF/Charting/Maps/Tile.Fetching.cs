using System;
using System.IO;
using System.Net;

using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.Charting.Maps;
using ElvaRo.WPF.Charting.TypeConverters;
using ElvaRo.WPF.Charting.SeriesXY;

using LCIExtensions = ElvaRo.Common.InternalExtensions.InternalExtensions;


namespace ElvaRo.WPF.Charting.Maps
{
    using SizeFloat = ElvaRo.RenderingDefinitions.SizeFloat;
    /// <summary>
    /// A single map tile: its geographic corner and extent come from the tile X/Y/zoom, and its
    /// image is downloaded asynchronously and reported through TileReady, with AddToCache true on
    /// success and false on failure.
    /// </summary>
    [Serializable]
    [System.ComponentModel.TypeConverter(typeof(GeneralTypeConverter))]
    [System.ComponentModel.Description("Map tile.")]
    internal class Tile : IChartNode, IDisposable, IChartNodeInt, IDDContainer
    {
        #region Public properties

        /// <summary>
        /// Static and shared by every tile. It sets the nominal pixel size before download, and the
        /// request URIs ask for 512-pixel images.
        /// </summary>
        public static int SizeWH = 512;

        public double Longitude
        {
            get
            {
                return m_lon;
            }
        }

        public double Latitude
        {
            get
            {
                return m_lat;
            }
        }

        public SizeInt SizePixels
        {
            get
            {
                return m_sizePixels;
            }
        }
        #endregion

        #region Fetch status enumeration

        internal enum FetchStatus
        {
            Idle = 0,
            Requesting = 1,
            RequireRefresh = 2,
            Fetched = 3,
            Canceling = 4,
            Canceled = 5,
            RequestFailed = 6,
            DownloadFailed = 7,
            ErrorFailed = 8
        };
        #endregion

        #region Tile request parameters

        internal struct RequestParameters
        {
            internal int zoomLevel;
            internal HttpWebRequest request;
        }
        #endregion

        #region The delegate for the TileDataReady event handler.

        [System.ComponentModel.Description("The delegate to use for handlers that receive the TileDataReady event.")]
        public delegate void TileDataReadyHandler(object sender, TileDataReadyEventArgs e);
        #endregion

        #region Public events

        [System.ComponentModel.Description("Occurs when the tile image is ready to be shown.")]
        [field: NonSerialized]
        public virtual event TileDataReadyHandler TileReady;
        #endregion

        #region Private variables

        private IChartNodeInt m_tileOwner;

        [NonSerialized]
        private TileLayer m_tileLayer;
        internal double m_lon, m_lat;
        internal SizeInt m_sizePixels;
        internal double m_sizeDegreesHorizontal, m_sizeDegreesVertical;
        [NonSerialized]
        internal int m_iTileX, m_iTileY, m_iZoomLevel;
        [NonSerialized]
        internal IBitmapData m_bitmapData;
        [NonSerialized]
        internal DateTime m_timeStampFetch;
        [NonSerialized]
        internal int m_iTileProviderIndex;


        [NonSerialized]
        internal Tile.FetchStatus m_fetchStatus;
        [NonSerialized]
        internal TileLayer.LayerType m_layerType;

        [NonSerialized]
        internal bool m_bRefreshTexture = true;
        [NonSerialized]
        internal object m_bitmapLock = new object();

        [NonSerialized]
        internal int m_texture = -1;
        [NonSerialized]
        internal object m_textureLock = new object();

        [NonSerialized]
        private HttpWebRequest m_webRequest;
        [NonSerialized]
        private bool m_bCanceled;
        [NonSerialized]
        private object m_webRequestLock = new object();

        [NonSerialized]
        private int m_iRequestCount;
        #endregion

        #region Constructors

        public Tile()
        {
            Construct();
        }

        /// <summary>
        /// Field initializers and constructors do not run when an object is deserialized, and these
        /// lock fields are NonSerialized. They are therefore recreated here before any lock
        /// statement uses them.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            m_textureLock = new object();
            m_bitmapLock = new object();
            m_webRequestLock = new object();
            m_texture = -1;
        }

        public Tile(IChartNode owner, int tileProviderIndex, DateTime timeStamp, int tilex, int tiley, int zoomLevel,
            TileLayer.LayerType layerType)
        {
            m_tileOwner = owner as IChartNodeInt;
            m_iTileProviderIndex = tileProviderIndex;
            m_timeStampFetch = timeStamp;
            m_tileLayer = m_tileOwner as TileLayer;
            m_iTileX = tilex;
            m_iTileY = tiley;
            m_iZoomLevel = zoomLevel;
            m_layerType = layerType;
            // This sets a process-wide .NET setting, so it affects every request in the
            // application, not just tile downloads.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            Construct();

        }
        #endregion
        #region Dispose
        /// <summary>
        /// Dispose object data.
        /// </summary>
        public void Dispose()
        {
            // Finalization is suppressed because Dispose(true) already releases the draw data.
            GC.SuppressFinalize(this);
            Dispose(true);
        }

        /// <summary>
        /// Dispose object data.
        /// </summary>
        /// <param name="disposing">Are we also disposing managed data.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                FreeDrawData();
            }
            m_tileOwner = null;
            m_texture = -1;
            m_tileLayer = null;
            lock (m_webRequestLock)
            {
                if (m_webRequest != null)
                {
                    AbortWebRequest();
                }
            }
        }

        void IDDContainer.FreeDrawData()
        {
            FreeDrawData();
        }

        internal void FreeDrawData()
        {
            // Unlike DisposeTexture, this frees the texture immediately through the chart, and
            // only while the layer still references a chart.
            if (0 <= m_texture)
            {
                LightningChart chart = m_tileLayer != null ? m_tileLayer.m_Chart : null;
                if (chart != null)
                {
                    LCIExtensions.DisposeTexture(chart, ref m_texture);
                }
            }
        }
        #endregion Dispose

        #region HashMap
        /// <summary>
        /// Packs tile X, Y and zoom into one long as X * 10^10 + Y * 100 + zoom. For example, X=3,
        /// Y=5, zoom 4 gives 30000000504. Zoom fills the last two decimal digits, so it must stay
        /// below 100 or it spills into the Y part.
        /// </summary>
        internal static long CalculateKey(int tilex, int tiley, int zoomLevel)
        {
            return (long)(tilex) * 10000000000L + (tiley * 100 + zoomLevel);
        }

        internal long HashKey()
        {
            return Tile.CalculateKey(m_iTileX, m_iTileY, m_iZoomLevel);
        }

        public override int GetHashCode()
        {
            // Derived from the same key that Equals compares (X, Y, zoom), so equal tiles always
            // hash alike. The remainder keeps the value within about ±12345.
            return (int)(CalculateKey(m_iTileX, m_iTileY, m_iZoomLevel) % 12345L);
        }

        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }
            Tile tileObj = obj as Tile;

            // Layer type takes part in equality but not in the hash key. Tiles of different layers
            // at the same position therefore share a key and hash code.
            return tileObj.m_iTileX == m_iTileX && tileObj.m_iTileY == m_iTileY && tileObj.m_iZoomLevel == m_iZoomLevel
                && tileObj.m_layerType == m_layerType;
        }
        #endregion
        #region Overrides

        /// <summary>
        /// Sets the nominal pixel size and computes the geographic box. The top-left corner comes
        /// from tile (x, y) and the bottom-right corner from tile (x+1, y+1).
        /// </summary>
        private void Construct()
        {
            m_sizePixels = new SizeInt(SizeWH, SizeWH);

            PointDouble2D topLeft = Tile.TileToWorldPos(m_iTileX, m_iTileY, m_iZoomLevel);
            PointDouble2D bottomRight = Tile.TileToWorldPos(m_iTileX + 1, m_iTileY + 1, m_iZoomLevel);
            m_lon = topLeft.m_X;
            m_lat = topLeft.m_Y;
            m_sizeDegreesHorizontal = bottomRight.m_X - m_lon;
            // Latitude falls as tile Y grows, so the vertical extent is top minus bottom. At zoom
            // 1, tile (0,0) spans 180 degrees horizontally and about 85.05 degrees vertically.
            m_sizeDegreesVertical = m_lat - bottomRight.m_Y;
        }
        #endregion Overrides

        #region Interface IChartNodeInt

        LightningChart IChartNodeInt.Chart
        {
            get
            {
                return null;
            }
        }

        IChartNodeInt IChartNodeInt.Parent
        {
            get
            {
                return m_tileOwner;
            }
        }
        #endregion

        #region Private methods

        internal void DisposeInternal(bool lockThis)
        {
            AbortWebRequest(lockThis);
            DisposeBitmap(false);
            DisposeTexture(false);
        }

        internal void AbortWebRequest(bool lockThis)
        {
            if (lockThis)
            {
                lock (m_webRequestLock)
                {
                    if (m_webRequest != null && this.m_fetchStatus == FetchStatus.Requesting)
                    {
                        AbortWebRequest();
                    }
                }
            }
            else
            {
                if (m_webRequest != null && this.m_fetchStatus == FetchStatus.Requesting)
                {
                    AbortWebRequest();
                }
            }
        }

        /// <summary>
        /// Only flags the texture for rebuilding. The bitmap itself is kept.
        /// </summary>
        internal void DisposeBitmap(bool lockThis)
        {
            m_bRefreshTexture = true;
        }

        /// <summary>
        /// Texture ids are handed to the layer for later release rather than freed here. -1 means
        /// the tile holds no texture.
        /// </summary>
        internal void DisposeTexture(bool lockThis)
        {
            if (lockThis)
            {
                lock (m_textureLock)
                {
                    if (0 <= m_texture && m_tileLayer != null)
                    {
                        m_tileLayer.AddTileTextureToToBeDisposedList(m_texture);
                        m_texture = -1;
                    }
                }
            }
            else
            {
                if (0 <= m_texture && m_tileLayer != null)
                {
                    m_tileLayer.AddTileTextureToToBeDisposedList(m_texture);
                    m_texture = -1;
                }
            }
        }

        /// <summary>
        /// Set and send the tile request to the Uri.
        /// </summary>
        internal void Request(int timeout)
        {
            // Without a layer or map no URI can be built. The fetch status is left untouched in
            // that case.
            if (m_tileLayer == null || m_tileLayer.m_map == null) return;

            try
            {
                string strUri = "";
                TileLayer.LayerType layerType = m_tileLayer.m_layerType;

                String strDrawOverMajorWaterBodies = string.Empty;
                String strAllowTransparentImages = string.Empty;
                String strInterpolateImages = string.Empty;

                // The map lock makes URI building and the server-number increment atomic, so
                // concurrent tiles rotate across the provider servers.
                lock (m_tileLayer.m_map)
                {
                    // Without licence data the method returns before any request exists, so the
                    // status stays as it was.
                    if (!m_tileLayer.HasLicenseData()) return;
                    if (m_tileLayer.m_mapProvider == TileLayer.MapProvider.HERE)
                    {
                        // For any other provider strUri stays empty. Constructing a Uri from it
                        // then throws, and the catch below marks the tile RequestFailed.
                        strUri = GetHereAPIURI(layerType, strDrawOverMajorWaterBodies, strAllowTransparentImages, strInterpolateImages);
                    }
                    m_tileLayer.IncServerNumber();
                }

                RequestParameters par = new RequestParameters();
                par.zoomLevel = m_iZoomLevel;

                // Counted outside the lock and before the request is created, so requests that
                // fail to start are counted too.
                m_iRequestCount++;
                lock (m_webRequestLock)
                {
                    // Aborting the previous request clears m_webRequest. That request's callback
                    // then fails its reference check and treats itself as canceled instead of
                    // delivering a stale image.
                    if (m_webRequest != null)
                    {
                        AbortWebRequest();
                    }
                    m_webRequest = WebRequest.Create(new Uri(strUri)) as HttpWebRequest;
                    m_bCanceled = false;
                    // The callback receives this exact request object and compares it with
                    // m_webRequest to detect that it has been superseded.
                    par.request = m_webRequest;
                    m_fetchStatus = Tile.FetchStatus.Requesting;
                    m_webRequest.BeginGetResponse(new AsyncCallback(m_webRequestCallback), par);
                }
            }
            catch (Exception)
            {
                // On failure the size and position are set to sentinels (0 pixels, MaxValue
                // degrees), so the tile no longer matches a real map area.
                m_sizePixels.Width = 0;
                m_sizePixels.Height = 0;
                m_lon = Double.MaxValue;
                m_lat = Double.MaxValue;
                m_fetchStatus = Tile.FetchStatus.RequestFailed;
            }
        }


        private string GetHereAPIURI(TileLayer.LayerType layerType, String strDrawOverMajorWaterBodies,
            String strAllowTransparentImages, String strInterpolateImages)
        {
            int server = m_tileLayer.m_iServerNumber;//alternating requests to the provider's servers,1,2,3,4
            string URlstring;
            if (layerType == TileLayer.LayerType.Satellite)
            {
                URlstring = String.Format("https://{0}.aerial.maps.ls.hereapi.com/maptile/2.1/maptile/newest/satellite.day/{1}/{2}/{3}/512/png8?apiKey={4}",
                    server, m_iZoomLevel, m_iTileX, m_iTileY, m_tileLayer.m_strHEREApiKey);
            }
            else
            {
                URlstring = String.Format("https://{0}.base.maps.ls.hereapi.com/maptile/2.1/maptile/newest/normal.day/{1}/{2}/{3}/512/png8?apiKey={4}",
                    server, m_iZoomLevel, m_iTileX, m_iTileY, m_tileLayer.m_strHEREApiKey);
            }
            return URlstring;
        }

        private string GetHereAPIURI(TileCacheWriter cacheWriter, TileLayer.LayerType layerType, string strUri)
        {
            // The server number is mapped into 1..4. For example, 4 gives 1 and 2 gives 3.
            int server = (cacheWriter.m_iServerNumber % 4) + 1;//alternating requests to the provider's servers,1,2,3,4
            if (layerType == TileLayer.LayerType.Street)
            {
                strUri = String.Format("https://{0}.base.maps.ls.hereapi.com/maptile/2.1/maptile/newest/normal.day/{1}/{2}/{3}/512/png8?apiKey={4}",
                    server, m_iZoomLevel, m_iTileX, m_iTileY, m_tileLayer.m_strHEREApiKey);
            }
            else if (layerType == TileLayer.LayerType.Satellite)
            {
                strUri = String.Format("https://{0}.aerial.maps.ls.hereapi.com/maptile/2.1/maptile/newest/satellite.day/{1}/{2}/{3}/512/png8?apiKey={4}",
                    server, m_iZoomLevel, m_iTileX, m_iTileY, m_tileLayer.m_strHEREApiKey);
            }
            return strUri;
        }

        internal void RequestForCacheWriter(TileCacheWriter cacheWriter, int timeout, TileLayer.LayerType layerType)
        {
            try
            {
                string strUri = "";
                lock (cacheWriter)
                {
                    strUri = GetHereAPIURI(cacheWriter, layerType, strUri);
                    // Advances and wraps within 1..4 under the cache writer's lock, so parallel
                    // cache requests alternate servers.
                    cacheWriter.m_iServerNumber++;
                    if (4 < cacheWriter.m_iServerNumber)
                    {
                        cacheWriter.m_iServerNumber = 1;
                    }
                }

                RequestParameters par = new RequestParameters();
                par.zoomLevel = m_iZoomLevel;

                lock (m_webRequestLock)
                {
                    if (m_webRequest != null)
                    {
                        AbortWebRequest();
                    }
                    m_webRequest = WebRequest.Create(new Uri(strUri)) as HttpWebRequest;
                    m_bCanceled = false;
                    par.request = m_webRequest;
                    m_fetchStatus = Tile.FetchStatus.Requesting;
                    m_webRequest.BeginGetResponse(new AsyncCallback(m_webRequestCallback), par);
                }
            }
            catch (Exception)
            {
                m_sizePixels.Width = 0;
                m_sizePixels.Height = 0;
                m_lon = Double.MaxValue;
                m_lat = Double.MaxValue;
                m_fetchStatus = Tile.FetchStatus.RequestFailed;
            }
        }

        /// <summary>  
        /// Converts tile XY coordinates into a QuadKey at a specified level of detail.  
        /// </summary>  
        /// <param name="tileX">Tile X coordinate.</param>  
        /// <param name="tileY">Tile Y coordinate.</param>  
        /// <param name="levelOfDetail">Level of detail, from 1 (lowest detail)  
        /// to 23 (highest detail).</param>  
        /// <returns>A string containing the QuadKey.</returns> 
        internal static string TileXYToQuadKey(int tileX, int tileY, int levelOfDetail)
        {
            // Builds one digit per level, most significant bit first. The X bit adds 1 and the Y
            // bit adds 2. For example, X=3 (011) and Y=5 (101) at level 3 give "213".
            System.Text.StringBuilder quadKey = new System.Text.StringBuilder(levelOfDetail);
            for (int i = levelOfDetail; i > 0; i--)
            {
                char digit = '0';
                int mask = 1 << (i - 1);
                if ((tileX & mask) != 0)
                {
                    digit++;
                }
                if ((tileY & mask) != 0)
                {
                    digit++;
                    digit++;
                }
                quadKey.Append(digit);
            }
            return quadKey.ToString();
        }

        /// <summary>
        /// Runs on a thread-pool thread when the response arrives. Every path ends either in
        /// TileReady with AddToCache true or in TileFetchFailure.
        /// </summary>
        private void m_webRequestCallback(IAsyncResult ar)
        {
            HttpWebResponse httpWResp = null;
            try
            {
                WebResponse webResponse = null;
                lock (m_webRequestLock)
                {
                    RequestParameters par = (RequestParameters)ar.AsyncState;
                    // A response counts as stale if the tile was canceled or a newer request
                    // replaced this one. Stale responses are discarded, the bitmap is marked for
                    // refresh and the texture is released.
                    if (m_webRequest == null || this.m_bCanceled || !Object.ReferenceEquals(par.request, m_webRequest)
                        || m_fetchStatus == Tile.FetchStatus.Canceled || m_fetchStatus == Tile.FetchStatus.Canceling)
                    {
                        m_fetchStatus = Tile.FetchStatus.Canceled;
                        this.DisposeBitmap(true);
                        this.DisposeTexture(true);
                        return;
                    }

                    // The request field is cleared after EndGetResponse, so a later CancelFetch or
                    // AbortWebRequest does not abort a completed request.
                    webResponse = m_webRequest.EndGetResponse(ar);
                    m_webRequest = null;
                }

                httpWResp = webResponse as HttpWebResponse;
                Action FinishRequest = () => {
                    httpWResp.Close();
                };

                Stream stream = null;
                if (httpWResp != null)
                {
                    Int32 iStatus = (int)httpWResp.StatusCode;
                    switch (iStatus)
                    {
                        case (int)System.Net.HttpStatusCode.OK:
                            stream = httpWResp.GetResponseStream();
                            break;
                        case (int)System.Net.HttpStatusCode.NotFound:
                            m_fetchStatus = Tile.FetchStatus.ErrorFailed;
                            FinishRequest();
                            TileFetchFailure();
                            return;
                        case (int)System.Net.HttpStatusCode.RequestTimeout:
                            m_fetchStatus = Tile.FetchStatus.DownloadFailed;
                            FinishRequest();
                            TileFetchFailure();
                            return;
                        // A 202 response carries no image yet, so it is handled as a failed
                        // download and the fetch is canceled.
                        case (int)System.Net.HttpStatusCode.Accepted:// 202
                            CancelFetch();
                            m_fetchStatus = Tile.FetchStatus.DownloadFailed;
                            FinishRequest();
                            TileFetchFailure();
                            return;
                        default:// Error with the status code
                            m_fetchStatus = Tile.FetchStatus.DownloadFailed;
                            FinishRequest();
                            TileFetchFailure();
                            return;
                    }
                }
                else
                {
                    TileFetchFailure();
                    return;
                }

                // The previous bitmap is dropped before decoding. If no stream exists, the null
                // check below routes to the failure path.
                m_bitmapData = null;
                if (stream != null)
                {
                    m_bitmapData = new BitmapDataWpf(stream);
                    // Size and refresh flag change under the bitmap lock, so a reader never sees
                    // the new bitmap with a stale size.
                    lock (m_bitmapLock)
                    {
                        DisposeBitmap(false);

                        SizeFloat szBitmap = m_bitmapData.GetSize();
                        // The pixel size is replaced by the decoded image's real size, which can
                        // differ from SizeWH.
                        m_sizePixels = new SizeInt((int)szBitmap.Width, (int)szBitmap.Height);
                        FinishRequest();
                        httpWResp = null;
                        stream.Close();
                        stream = null;

                        m_bRefreshTexture = true;
                    }
                    m_fetchStatus = Tile.FetchStatus.Fetched;
                }
                else
                {
                    m_fetchStatus = Tile.FetchStatus.DownloadFailed;
                    this.DisposeBitmap(true);
                }

                if (m_bitmapData is null)
                {
                    m_fetchStatus = Tile.FetchStatus.DownloadFailed;
                    TileFetchFailure();
                }
                else
                {
                    if (TileReady != null)
                    {
                        TileDataReadyEventArgs args = new TileDataReadyEventArgs();
                        args.AddToCache = true;
                        args.Tile = this;
                        TileReady(this, args);
                    }
                }
            }
            catch (WebException ex)
            {
                m_fetchStatus = Tile.FetchStatus.DownloadFailed;
                // An HTTP error response for a tile that is still in the layer's table, and of the
                // layer's current type, makes the whole layer stop fetching with that status code.
                if (ex.Response is HttpWebResponse)
                {
                    httpWResp = ex.Response as HttpWebResponse;
                    bool falseRetryRequest = false;
                    if (m_tileLayer != null)
                    {
                        lock (m_tileLayer.m_hashTiles)
                        {
                            falseRetryRequest = m_tileLayer.m_hashTiles.Contains(CalculateKey(m_iTileX, m_iTileY, m_iZoomLevel));
                        }

                        if (falseRetryRequest && m_layerType == m_tileLayer.m_layerType)
                        {
                            HttpStatusCode statusCode = httpWResp.StatusCode;
                            m_tileLayer.StopFetching(statusCode);
                        }
                    }
                }

                if (httpWResp != null)
                {
                    httpWResp.Close();
                    httpWResp = null;
                }
                m_webRequest = null;
                TileFetchFailure();
            }
            catch (Exception)
            {
                if (httpWResp != null)
                {
                    httpWResp.Close();
                    httpWResp = null;
                }
                m_fetchStatus = Tile.FetchStatus.DownloadFailed;
                m_webRequest = null;
                TileFetchFailure();
            }
        }

        /// <summary>
        /// Get the tile image and info if download failed.
        /// </summary>
        private void TileFetchFailure()
        {
            try
            {
                this.DisposeBitmap(true);
                TileDataReadyEventArgs args;
                if (this.m_tileLayer != null)
                {
                    lock (m_bitmapLock)
                    {
                        if (m_tileLayer.m_imageFetchFailed != null)
                        {
                            DisposeBitmap(false);
                            m_bitmapData = m_tileLayer.m_imageFetchFailed;
                            SizeFloat szBitmap = m_bitmapData.GetSize();
                            m_sizePixels.Width = (int)szBitmap.Width;
                            m_sizePixels.Height = (int)szBitmap.Height;
                            // Releasing the texture forces it to be rebuilt from the placeholder
                            // image.
                            DisposeTexture(true);
                        }
                    }
                }

                // The delegate is copied first, so a handler removed on another thread between the
                // check and the call does not cause a null call.
                TileDataReadyHandler seriesDelegate = TileReady;
                if (seriesDelegate != null)
                {
                    args = new TileDataReadyEventArgs();
                    args.AddToCache = false;
                    args.Tile = this;
                    seriesDelegate(this, args);
                }
            }
            catch (WebException)
            {
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Divides the full 360 degrees of longitude by the tile count per row. Zoom 2 gives 90
        /// degrees.
        /// </summary>
        internal static double GetTileSizeInDegreesHorizontal(int zoom)
        {
            return 360.0 / (1 << zoom);
        }

        /// <summary>
        /// Linear split of 180 degrees, so zoom 2 gives 45 degrees. This does not follow the
        /// Mercator spacing that TileToWorldPos uses.
        /// </summary>
        internal static double GetTileSizeInDegreesVertical(int zoom)
        {
            return 180.0 / (1 << zoom);
        }

        /// <summary>
        /// Forward Web Mercator from degrees to tile indices. For example, lon 0 and lat 0 at zoom
        /// 1 give (1,1). Results are clamped to 0..2^zoom, so the upper bound equals the tile
        /// count, one past the last valid index.
        /// </summary>
        internal static PointInt WorldToTilePos(double lon, double lat, int zoom)
        {
            PointInt pixel = new PointInt();

            double z = (double)(1 << zoom);
            double latRad = lat * (Math.PI / 180.0);

            pixel.X = (int)(((lon + 180.0) / 360.0) * z);
            pixel.Y = (int)((1.0 - Math.Log(Math.Tan(latRad) + (1.0 / Math.Cos(latRad))) / Math.PI) / 2.0 * z);
            if (pixel.X < 0)
            {
                pixel.X = 0;
            }
            if (pixel.Y < 0)
            {
                pixel.Y = 0;
            }
            if (z < pixel.X)
            {
                pixel.X = (int)z;
            }
            if (z < pixel.Y || Double.IsNaN(pixel.Y))
            {
                pixel.Y = (int)z;
            }
            return pixel;
        }
        /// <summary>
        /// Inverse Web Mercator for a tile corner. Longitude is linear in X. Latitude is
        /// atan(sinh(pi - 2*pi*y/2^zoom)), so y=0 gives about 85.0511 and y=2^zoom/2 gives 0.
        /// </summary>
        internal static PointDouble2D TileToWorldPos(int tile_x, int tile_y, int zoom)
        {
            double n = (double)(1 << zoom);
            PointDouble2D worldPos = new PointDouble2D();
            double unit = ((Math.PI * 2) * tile_y) / n;
            double mercatorY = Math.PI - unit;
            worldPos.m_X = ((double)tile_x) / n * 360.0 - 180.0;
            worldPos.m_Y = 180.00 * Math.Atan(Math.Sinh(mercatorY)) / Math.PI;
            return worldPos;
        }

        internal static int MaxTileCount(int iZoomLevel)
        {
            return 1 << iZoomLevel;
        }

        /// <summary>
        /// Cancel the tile download.
        /// </summary>
        /// <returns>True is canceled, false if the request was completed.</returns>
        internal bool CancelFetch()
        {
            lock (m_webRequestLock)
            {
                if (m_webRequest != null
                    && m_fetchStatus != Tile.FetchStatus.Fetched
                    && m_fetchStatus != Tile.FetchStatus.Canceled && m_fetchStatus != Tile.FetchStatus.Canceling)
                {
                    AbortWebRequest();
                    return true;
                }
            } // lock
            if (m_fetchStatus != Tile.FetchStatus.Fetched && m_fetchStatus != Tile.FetchStatus.DownloadFailed)
            {
                m_fetchStatus = Tile.FetchStatus.Canceled;
                m_bCanceled = true;
                return true;
            }
            m_fetchStatus = Tile.FetchStatus.Canceled;
            m_bCanceled = true;
            return false;
        }

        /// <summary>
        /// Expects m_webRequest to be non-null. The shown callers check this while holding
        /// m_webRequestLock. Setting m_bCanceled makes any pending callback discard its result.
        /// </summary>
        internal void AbortWebRequest()
        {
            m_fetchStatus = Tile.FetchStatus.Canceling;
            m_webRequest.Abort();
            m_bCanceled = true;
            m_fetchStatus = Tile.FetchStatus.Canceled;
            m_webRequest = null;
        }

        /// <summary>
        /// Relay a property change to the owner.
        /// </summary>
        void IChartNodeInt.OnPropertyChanged(object relayer, object source, uint flags, string param)
        {
            if (m_tileOwner != null)
            {
                m_tileOwner.OnPropertyChanged(relayer, source, flags, param);
            }
        }

        /// <summary>
        /// Set sub nodes owner.
        /// </summary>
        bool IChartNodeInt.SetNewParent(IChartNodeInt ownerNode)
        {
            // Only a TileLayer is accepted as owner. The previous owner is checked before both
            // owner references are replaced.
            if (ownerNode is TileLayer && m_tileOwner != ownerNode)
            {
                ChartNode.ParentChangedTest(this, ownerNode);
                m_tileOwner = ownerNode;
                m_tileLayer = m_tileOwner as TileLayer;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Overrides the object.ToString() method.
        /// </summary>
        /// <returns>String representation of the object.</returns>
        public override string ToString()
        {
            string strReturn = string.Empty;
            return strReturn;
        }

        #endregion
    }
}
