/*
 * Downloads and holds one raster map tile identified by quad-tree column, row and level, and
 * converts between tile indices and geographic degrees. The constructor derives the tile's corner
 * longitude, latitude and size in degrees; _CreateTile then builds a request URL, aborts any
 * earlier request and starts an asynchronous HTTP download whose result arrives in
 * _UriGetCallback. That callback discards stale or aborted responses, decodes the image into
 * m_colorArray, sets the status and raises TileDataReady; on failure _TileSetStatusFail
 * substitutes the owner layer's placeholder image and raises the event marked unimportant.
 * m_httpReqLock, m_tileImageLock and m_tileDrawDataLock guard the request, the image and the
 * draw-data index, which are shared between the caller's thread and the callback thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.ComponentModel;
using ElvaRo.RenderingDefinitions;
using System.Threading;
using ElvaRo.WPF.ChartingMVVM;

namespace ElvaRo.WPF.ChartingMVVM.Maps
{
    /// <summary>
    /// Map tile.
    /// </summary>
    [System.SerializableAttribute()]
    [DescriptionAttribute("Map tile.")]
    internal class Tile : IChartNode, IDisposable, IChartNodeInt, IDDContainer
    {
        /// <summary>
        /// The delegate to use for handlers that receive the TileDataReady event.
        /// </summary>
        /// <param name='sender'>
        /// The source of the event.
        /// </param>
        /// <param name='objArgs'>
        /// Arguments describing the event.
        /// </param>
        [DescriptionAttribute("The delegate to use for handlers that receive the TileDataReady event.")]
        public delegate void TileDataReadyEventHandler(object sender, DataReadyEventArgs objArgs);

        /// <summary>Tile size - width and height</summary>
        public static int SizeWH = 512;
        /// <summary>
        /// Parent node; m_ownerTileLayer holds the same object only when it is a TileLayer, and
        /// most work below is skipped when that is null.
        /// </summary>
        private IChartNodeInt m_tileOwner = null;
        [NonSerializedAttribute] private TileLayer m_ownerTileLayer;
        internal double m_lon;
        internal double m_lat;
        internal SizeInt m_sizePixels;
        internal double m_sizeDegreesHorizontal;
        internal double m_sizeDegreesVertical;
        [NonSerializedAttribute] internal int m_column;
        [NonSerializedAttribute] internal int m_row;
        [NonSerializedAttribute] internal int m_level;
        [NonSerializedAttribute] internal cBitmap m_colorArray;
        [NonSerializedAttribute] internal DateTime m_stamp;
        [NonSerializedAttribute] internal int m_entryIndex;
        [NonSerializedAttribute] internal TileStatus m_status;
        [NonSerializedAttribute] internal TileLayer.LayerType m_layerType;
        /// <summary>
        /// The request in flight; a callback whose state carries a different request is treated as
        /// stale. Read and replaced under m_httpReqLock.
        /// </summary>
        [NonSerializedAttribute] private HttpWebRequest m_httpReq;
        [NonSerializedAttribute] private Boolean m_abort;
        [NonSerializedAttribute] private int m_iAbortCount;
        [NonSerializedAttribute] private TileDataReadyEventHandler m_eventOnTileDataReady;
        /// <summary>
        /// Set whenever the image or its state changes, so the tile is redrawn.
        /// </summary>
        [NonSerializedAttribute] internal Boolean m_bNeedsDidacticRefresh = true;
        [NonSerializedAttribute] internal object m_tileImageLock = new object();
        /// <summary>
        /// Index of draw data held by the owner layer; -1 means none is held and nothing needs
        /// releasing.
        /// </summary>
        [NonSerializedAttribute] internal int m_ddRefIndex = -1;
        [NonSerializedAttribute] internal object m_tileDrawDataLock = new object();
        [NonSerializedAttribute] private object m_httpReqLock = new object();

        /// <summary>
        /// Gets the tile's longitude
        /// </summary>
        public double Longitude { get { return m_lon; } }

        /// <summary>
        /// Gets the tile's latitude
        /// </summary>
        public double Latitude { get { return m_lat; } }

        /// <summary>
        /// Gets the tile's width/height in pixels
        /// </summary>
        public SizeInt SizePixels { get { return m_sizePixels; } }

        /// <summary>
        /// Tile's constructor.
        /// </summary>
        public Tile()
        {
            // With column, row and level all 0, this computes the single level-0 tile spanning 360
            // degrees of longitude.
            _InitMapTile();
        }

        /// <summary>
        /// The lock objects and the draw-data index are not serialized, so they come back null and
        /// 0; they are recreated here, and the index is reset because 0 would look like held draw
        /// data.
        /// </summary>
        [System.Runtime.Serialization.OnDeserializedAttribute]
        void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            //Reinit
            m_tileDrawDataLock = new object();
            m_tileImageLock = new object();
            m_httpReqLock = new object();
            m_ddRefIndex = -1;
        }

        /// <summary>
        /// Tile's constructor.
        /// </summary>
        /// <param name="owner">Tile's owner, level 0 tile layer or level/row/column tile level node</param>
        /// <param name="entryIndex">Tile's index in entry string (example 132 index 0 = 1, index 1 = 3, index 2 = 2)</param>
        /// <param name="stamp">Chart's internal retrieval order index</param>
        /// <param name="column">Tile's quad tree column</param>
        /// <param name="row">Tile's quad tree row</param>
        /// <param name="level">Tile's quad tree level</param>
        /// <param name="layerType">Tile's layer type (street, satellite etc) and used with caching</param>
        public Tile(IChartNode owner, int entryIndex, DateTime stamp, int column, int row, int level, TileLayer.LayerType layerType)
        {
            m_tileOwner = owner as IChartNodeInt;
            m_entryIndex = entryIndex;
            m_stamp = stamp;
            m_ownerTileLayer = m_tileOwner as TileLayer;
            m_column = column;
            m_row = row;
            m_level = level;
            m_layerType = layerType;

            // This assignment is process-wide and repeats on every tile construction, forcing TLS
            // 1.2 for every ServicePointManager-managed connection in the process.
            System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            _InitMapTile();
        }

        /// <summary>
        /// Free unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            System.GC.SuppressFinalize(this);
            Dispose(true);
        }

        /// <summary>
        /// Free unmanaged resources.
        /// </summary>
        /// <param name="disposing">
        /// true to free managed and unmanaged resources;
        /// false to free only unmanaged resources, for finalizer calls.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            // Draw data is released only on an explicit dispose; owner references and any pending
            // request are dropped in both cases.
            if (disposing)
            {
                _DestroyDrawData();
            }

            m_tileOwner = null;
            m_ddRefIndex = -1;
            m_ownerTileLayer = null;
            // The request is aborted under m_httpReqLock so a concurrent _UriGetCallback cannot
            // use it at the same moment.
            lock (m_httpReqLock)
            {
                if (m_httpReq != null)
                {
                    _DestroyHttpReqAsync();
                }
            }
        }

        /// <summary>
        /// Drawdevice implementation
        /// </summary>
        void IDDContainer.FreeDrawData()
        {
            _DestroyDrawData();
        }

        internal void _DestroyDrawData()
        {
            // Draw data is released through the chart the owner layer refers to; with no owner
            // layer or chart nothing is released.
            if (m_ddRefIndex >= 0)
            {
                LanneRen settings = m_ownerTileLayer != null ? m_ownerTileLayer.m_lcRef : null;
                if (settings != null)
                {
                    lcZoo.ReleaseDrawData(settings, ref m_ddRefIndex);
                }
            }
        }

        internal static long DDPatternIndex(int column, int row, int level)
        {
            // Packs the tile into one key: column times 10^10 plus row times 100 plus level.
            // Example: column 2, row 3, level 4 gives 20000000304. Level must stay below 100 for
            // the row and level parts not to overlap.
            return (((long)column) * 10000000000L) + ((row * 100) + level);
        }

        internal long DDPatternIndex()
        {
            return Tile.DDPatternIndex(m_column, m_row, m_level);
        }

        /// <summary>
        /// Acts as a hash function for reducing the amount of memory needed to identify an object.
        /// </summary>
        /// <returns>Returns the hash number.</returns>
        public override int GetHashCode()
        {
            // Reduces the pattern key modulo 12345. Layer type is left out, so tiles differing
            // only in layer type share a hash but are not Equal.
            return (int)(Tile.DDPatternIndex(m_column, m_row, m_level) % 12345L);
        }

        /// <summary>
        /// Compares an object to the Tile object and determines if the object is a tile and 
        /// has same level, column and row.
        /// </summary>
        /// <param name="obj">
        /// An object to compare with this object.
        /// </param>
        /// <returns>
        /// Returns true, if level, row and column values are the same and object is a tile.
        /// </returns>
        public override bool Equals(object obj)
        {
            // If this and obj do not refer to the same type, then they are not equal.
            if (obj == null || this.GetType() != obj.GetType()) return false;

            Tile tileObjj = (Tile)obj;
            // Tiles count as equal when position, level and layer type all match; the image and
            // status are ignored.
            return (tileObjj.m_column == m_column && tileObjj.m_row == m_row && tileObjj.m_level == m_level && tileObjj.m_layerType == m_layerType);
        }

        private void _InitMapTile()
        {
            m_sizePixels = new SizeInt(Tile.SizeWH, Tile.SizeWH);

            // The tile's top-left corner comes from (column, row) and its bottom-right from
            // (column+1, row+1). At level 0 these are about (-180, 85.05) and (180, -85.05),
            // giving 360 by about 170.1 degrees.
            PointDouble2D geoPos01 = _LMapTileGeoPosition(m_column, m_row, m_level);
            PointDouble2D geoPos11 = _LMapTileGeoPosition(m_column + 1, m_row + 1, m_level);

            m_lon = geoPos01.m_X;
            m_lat = geoPos01.m_Y;
            m_sizeDegreesHorizontal = geoPos11.m_X - m_lon;
            // Latitude falls as the row grows, so top minus bottom yields a positive height.
            m_sizeDegreesVertical = m_lat - geoPos11.m_Y;
        }

        #region Op

        LanneRen IChartNodeInt.Chart
        {
            get
            {
                // Tiles report no chart of their own.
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

        /// <summary>
        /// Stops an in-flight download, marks the tile for refresh and releases its draw data
        /// without taking m_tileDrawDataLock.
        /// </summary>
        internal void _SetStatus(Boolean tileImageReady)
        {
            _DestroyHttpReqAsync(tileImageReady);
            _SetHeightChangeState(false);
            _DestroyDrawData(false);
        }

        internal void _DestroyHttpReqAsync(Boolean tileImageReady)
        {
            // Only a request still in Download status is aborted; tileImageReady decides whether
            // that check runs under m_httpReqLock.
            if (tileImageReady)
            {
                lock (m_httpReqLock)
                {
                    if (m_httpReq != null)
                    {
                        if (m_status == TileStatus.Download)
                        {
                            _DestroyHttpReqAsync();
                        }
                    }
                }
            }
            else
            {
                if (m_httpReq != null)
                {
                    if (m_status == TileStatus.Download)
                    {
                        _DestroyHttpReqAsync();
                    }
                }
            }
        }

        internal void _SetHeightChangeState(Boolean fromImageDataReadyThread)
        {
            // The argument is not read; every call only raises the refresh flag.
            m_bNeedsDidacticRefresh = true;
        }

        internal void _DestroyDrawData(Boolean lockUsed)
        {
            // Both branches do the same work; lockUsed chooses whether it runs under
            // m_tileDrawDataLock. Without an owner layer the index is kept.
            if (lockUsed)
            {
                lock (m_tileDrawDataLock)
                {
                    if (0 <= m_ddRefIndex)
                    {
                        if (m_ownerTileLayer != null)
                        {
                            m_ownerTileLayer._TileMemoryRelease(m_ddRefIndex);
                            m_ddRefIndex = -1;
                        }
                    }
                }
            }
            else
            {
                if (0 <= m_ddRefIndex)
                {
                    if (m_ownerTileLayer != null)
                    {
                        m_ownerTileLayer._TileMemoryRelease(m_ddRefIndex);
                        m_ddRefIndex = -1;
                    }
                }
            }
        }

        internal void _CreateTile(int timeoutLimit)
        {
            try
            {
                // Without an owner layer and its map there is nowhere to report to, so the tile
                // stays untouched.
                if (m_ownerTileLayer == null || m_ownerTileLayer.m_map == null)
                {
                    return;
                }

                string strExplicitUrlRequest = "";
                TileLayer.LayerType layerType = m_ownerTileLayer.m_layerType;

                string strSubdomainMap = string.Empty;
                string strSubdomainSatellite = string.Empty;
                string strSubdomainTerrain = string.Empty;

                Map map = m_ownerTileLayer.m_map;
                // The provider check, URL building and rendering-data call run while the map is
                // locked.
                lock (map)
                {
                    if (!m_ownerTileLayer._CanContinue())
                    {
                        return;
                    }

                    // Only this provider sets a URL; otherwise the string stays empty, the Uri
                    // constructor throws and the catch below records CreateFailed.
                    if (m_ownerTileLayer.m_mapProvider == TileLayer.MapProviderType.Here)
                    {
                        strExplicitUrlRequest = _GetLMapUrlForHERE(layerType, strSubdomainMap, strSubdomainSatellite, strSubdomainTerrain);
                    }

                    m_ownerTileLayer._InternalRenderingDataAccessExitEnter();
                }

                DownloadRequestState state = new DownloadRequestState();
                state.m_level = m_level;

                m_iAbortCount += 1;

                // Under the request lock: an earlier request is aborted, the new one becomes
                // current and its identity travels in the state so the callback can tell it from
                // superseded ones.
                lock (m_httpReqLock)
                {
                    if (m_httpReq != null)
                    {
                        _DestroyHttpReqAsync();
                    }
                    m_httpReq = HttpWebRequest.Create(new Uri(strExplicitUrlRequest)) as System.Net.HttpWebRequest;
                    m_abort = false;
                    state.m_HttpWebRequest = m_httpReq;
                    // Status is set before BeginGetResponse so a fast callback already sees
                    // Download.
                    m_status = TileStatus.Download;

                    AsyncCallback uriGetCallback;

                    uriGetCallback = new AsyncCallback(_UriGetCallback);

                    m_httpReq.BeginGetResponse(uriGetCallback, state);
                }

            }
            catch (Exception)
            {
                // Zero size and longitude and latitude of Double.MaxValue mark a tile whose
                // request could not be started.
                m_sizePixels.Width = 0;
                m_sizePixels.Height = 0;
                m_lon = Double.MaxValue;
                m_lat = Double.MaxValue;
                m_status = TileStatus.CreateFailed;
            }
        }

        private string _GetLMapUrlForHERE(TileLayer.LayerType layerType, string strSubdomainMap, string strSubdomainSatellite, string strSubdomainTerrain)
        {
            // Path carries level, column and row; query parameters for size, map type and the
            // layer's API key follow, in that order.
            string strUrl_0 = String.Format(Map.MapHttpRequestPrefix + "tile.maps.api.here.com/maptiler/maptile/newest/{0}/{1}/{2}/", m_level, m_column, m_row);
            string strUrl_1 = String.Format("?app_id={0}", m_ownerTileLayer.m_strHEREApiKey);
            string strUrl_2 = "";
            // The size value concatenates a tile-size token and a PPI suffix; enum values not
            // listed leave their part empty.
            switch (m_ownerTileLayer.m_tileSize)
            {
                case TileLayer.TileSize.Size64:
                    strUrl_2 = "";

                    break;
                case TileLayer.TileSize.Size256:
                    strUrl_2 = "tile";

                    break;
            }
            string strUrl_3 = "";
            switch (m_ownerTileLayer.m_tilePPI)
            {
                case TileLayer.TilePPI.PPI100:
                    strUrl_3 = "";
                    break;
                case TileLayer.TilePPI.PPI200:
                    strUrl_3 = ".hd";
                    break;
                case TileLayer.TilePPI.PPI400:
                    strUrl_3 = "800";
                    break;
            }
            string strUrl_4 = String.Format("&lg=eng&rev=6&scalebar=0&style=fleet&size={0}{1}", strUrl_2, strUrl_3);
            string strUrl_5 = "&no_alternate_scheme=1";
            // Any layer type not listed falls back to the normal day map type.
            switch (layerType)
            {
                case TileLayer.LayerType.Street:
                    strUrl_5 += "&maptype=normal.day";
                    break;
                case TileLayer.LayerType.Satellite:
                    strUrl_5 += "&maptype=satellite.day";
                    break;
                case TileLayer.LayerType.StreetNight:
                    strUrl_5 += "&maptype=normal.night";
                    break;
                case TileLayer.LayerType.TerrainDay:
                    strUrl_5 += "&maptype=terrain.day";
                    break;
                case TileLayer.LayerType.TerrainNight:
                    strUrl_5 += "&maptype=terrain.night";
                    break;
                default:
                    strUrl_5 += "&maptype=normal.day";
                    break;
            }
            return strUrl_0 + strUrl_4 + strUrl_5 + strUrl_1;
        }

        private string _ConstructMapUrl(TileCacheWriter mapProviderCache, TileLayer.LayerType layerType, string strExplicitUrlRequest)
        {
            // The freshly built URL wins; the passed string is returned only if the built one is
            // empty.
            string result = _GetLMapUrlForHERE(layerType, "", "", "");
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }
            return strExplicitUrlRequest;
        }

        internal void _CreateTile(TileCacheWriter mapProviderCache, int timeoutLimit, TileLayer.LayerType layerType)
        {
            try
            {
                string strExplicitUrlRequest = "";

                // URL building and the server index update run under the cache lock, as other
                // tiles share the same cache.
                lock (mapProviderCache)
                {
                    strExplicitUrlRequest = _ConstructMapUrl(mapProviderCache, layerType, strExplicitUrlRequest);

                    mapProviderCache.m_serverIndex++;

                    // The server index cycles 1 to 4: after increment, 5 wraps to 1, and a start
                    // value of 0 becomes 1.
                    if (4 < mapProviderCache.m_serverIndex)
                    {
                        mapProviderCache.m_serverIndex = 1;
                    }
                }

                DownloadRequestState state = new DownloadRequestState();
                state.m_level = m_level;

                lock (m_httpReqLock)
                {
                    if (m_httpReq != null)
                    {
                        _DestroyHttpReqAsync();
                    }
                    m_httpReq = HttpWebRequest.Create(new Uri(strExplicitUrlRequest)) as System.Net.HttpWebRequest;
                    m_abort = false;
                    state.m_HttpWebRequest = m_httpReq;
                    m_status = TileStatus.Download;

                    AsyncCallback uriGetCallback;

                    //Start asynchronous callback
                    uriGetCallback = new AsyncCallback(_UriGetCallback);

                    m_httpReq.BeginGetResponse(uriGetCallback, state);
                }

            }
            catch (Exception)
            {
                m_sizePixels.Width = 0;
                m_sizePixels.Height = 0;
                m_lon = Double.MaxValue;
                m_lat = Double.MaxValue;
                m_status = TileStatus.CreateFailed;
            }
        }

        internal static string CalculateBingMapKey(int column, int row, int level)
        {
            //quadKey: http://msdn.microsoft.com/en-us/library/bb259689.aspx
            System.Text.StringBuilder strBuilder = new System.Text.StringBuilder(level);
            // Builds a quadkey with one digit per level, most significant bit first: the column
            // bit adds 1 and the row bit adds 2. Example: column 3, row 5, level 3 yields the
            // digits 2, 1 and 3, so "213".
            for (int i = level; i > 0; i--)
            {
                char digit = '0';
                int mask = 1 << (i - 1);
                if ((column & mask) != 0)
                {
                    digit++;
                }
                if ((row & mask) != 0)
                {
                    digit++;
                    digit++;
                }
                strBuilder.Append(digit);
            }
            return (strBuilder.ToString());
        }

        /// <summary>
        /// Runs on the thread that completes the asynchronous response. Anything this tile no
        /// longer waits for is dropped, the image is decoded and TileDataReady is raised.
        /// </summary>
        private void _UriGetCallback(IAsyncResult asyncResult)
        {
            HttpWebResponse response = null;

            try
            {
                WebResponse webResponse = null;

                Stream responseStream;

                lock (m_httpReqLock)
                {
                    DownloadRequestState tmpState = (DownloadRequestState)asyncResult.AsyncState;
                    // Skips a response when no request is current, the tile was aborted, a newer
                    // _CreateTile replaced this request, or the status shows an abort is under
                    // way.
                    if ((m_httpReq == null) || m_abort || (!m_abort && tmpState.m_HttpWebRequest != m_httpReq) || m_status == TileStatus.Initial || m_status == TileStatus.AbortAsync)
                    {
                        m_status = TileStatus.Initial;
                        _SetHeightChangeState(true);
                        _DestroyDrawData(true);
                        return;
                    }

                    // Inside the lock, so an abort cannot clear m_httpReq between the check and
                    // this call; clearing it afterwards stops later aborts touching a finished
                    // request.
                    webResponse = m_httpReq.EndGetResponse(asyncResult);

                    m_httpReq = null;
                }

                response = webResponse as System.Net.HttpWebResponse;
                // Each early return below closes the response through this delegate before
                // reporting failure.
                Action CloseResponse = delegate { response.Close(); };

                responseStream = null;

                if (response != null)
                {
                    HttpStatusCode hStat = response.StatusCode;

                    if (hStat == HttpStatusCode.OK)
                    {
                        responseStream = response.GetResponseStream();
                    }
                    else if (hStat == HttpStatusCode.NotFound)
                    {
                        m_status = TileStatus.Unavailable;
                        CloseResponse();
                        _TileSetStatusFail();
                        return;
                    }
                    else if (hStat == HttpStatusCode.RequestTimeout)
                    {
                        m_status = TileStatus.Error;
                        CloseResponse();
                        _TileSetStatusFail();
                        return;
                    }
                    else if (hStat == HttpStatusCode.Accepted)
                    {
                        // An Accepted reply carries no image, so the request is aborted and the
                        // tile treated as failed.
                        _TilesAbort();
                        m_status = TileStatus.Error;
                        CloseResponse();
                        _TileSetStatusFail();
                        return;
                    }
                    else
                    {
                        m_status = TileStatus.Error;
                        CloseResponse();
                        _TileSetStatusFail();
                        return;
                    }
                }
                else
                {
                    _TileSetStatusFail();
                    return;
                }

                m_colorArray = null;

                if (responseStream != null)
                {
                    // The image is decoded from the open stream before the stream is closed below.
                    m_colorArray = new cStreamBitmap(responseStream);

                    // Size, refresh flag and stream closing happen under the image lock so readers
                    // never see the new image with the old size.
                    lock (m_tileImageLock)
                    {
                        _SetHeightChangeState(false);
                        SizeFloat res3 = m_colorArray._Dimensions();
                        m_sizePixels = new SizeInt((int)res3.Width, (int)res3.Height);

                        CloseResponse();

                        response = null;

                        responseStream.Close();
                        responseStream = null;

                        m_bNeedsDidacticRefresh = true;
                    }

                    m_status = TileStatus.Ready;
                }
                else
                {
                    m_status = TileStatus.Error;

                    _SetHeightChangeState(true);
                }

                if (m_colorArray != null)
                {
                    // A local copy keeps the handler from going null between the check and the
                    // call if a subscriber removes itself on another thread.
                    var eventOnTileDataReady = m_eventOnTileDataReady;
                    if (eventOnTileDataReady != null)
                    {
                        DataReadyEventArgs res4 = new DataReadyEventArgs();
                        // Marked important because it is a real image, unlike the placeholder
                        // reported by _TileSetStatusFail.
                        res4.m_bIsImportant = true;
                        res4.m_mapTile = this;
                        eventOnTileDataReady(this, res4);
                    }
                }
                else
                {
                    m_status = TileStatus.Error;

                    _TileSetStatusFail();
                }
            }
            catch (WebException we)
            {
                // HttpWebRequest reports error status codes through WebException, so server
                // failures mostly arrive here rather than in the status checks above.
                m_status = TileStatus.Error;

                if (we.Response is System.Net.HttpWebResponse)
                {
                    response = (HttpWebResponse)we.Response;
                    Boolean blReq = false;
                    if (m_ownerTileLayer != null)
                    {
                        lock (m_ownerTileLayer.m_tileMemorySection)
                        {
                            // The error is forwarded to the layer only if the layer still tracks
                            // this tile's key and shows the same layer type, so a tile that is no
                            // longer wanted does not change the layer's status.
                            blReq = m_ownerTileLayer.m_tileMemorySection.Contains(Tile.DDPatternIndex(m_column, m_row, m_level));
                        }

                        if (blReq && m_layerType == m_ownerTileLayer.m_layerType)
                        {
                            HttpStatusCode hStat = response.StatusCode;
                            m_ownerTileLayer._SetStatusFromErrorCode(hStat);
                        }
                    }
                }

                if (response != null)
                {
                    response.Close();
                    response = null;
                }

                m_httpReq = null;

                _TileSetStatusFail();
            }
            catch (Exception)
            {
                if (response != null)
                {
                    response.Close();
                    response = null;
                }
                m_status = TileStatus.Error;

                m_httpReq = null;

                _TileSetStatusFail();
            }
        }

        /// <summary>
        /// Replaces the image with the layer's placeholder, if one exists, and announces the tile
        /// as unimportant. All exceptions, including those thrown by event handlers, are swallowed
        /// so they do not escape the callback thread.
        /// </summary>
        private void _TileSetStatusFail()
        {
            try
            {
                _SetHeightChangeState(true);
                if (m_ownerTileLayer != null)
                {
                    lock (m_tileImageLock)
                    {
                        if (m_ownerTileLayer.m_emptyStatusTile != null)
                        {
                            _SetHeightChangeState(false);
                            m_colorArray = m_ownerTileLayer.m_emptyStatusTile;

                            SizeFloat res2 = m_colorArray._Dimensions();
                            m_sizePixels.Width = (int)res2.Width;
                            m_sizePixels.Height = (int)res2.Height;

                            // The placeholder has different pixels, so draw data built from the
                            // old image is released.
                            _DestroyDrawData(true);
                        }
                    }
                }

                TileDataReadyEventHandler eventTileReady = m_eventOnTileDataReady;
                if (eventTileReady != null)
                {
                    DataReadyEventArgs resAI0 = new DataReadyEventArgs();
                    resAI0.m_bIsImportant = false;
                    resAI0.m_mapTile = this;
                    eventTileReady(this, resAI0);
                }
            }
            catch (WebException)
            {
            }
            catch (Exception)
            {
            }
        }

        internal static double tileGetWidthAndHeightDegrees(int level)
        {
            // Degrees of longitude per tile: 360 divided by 2^level, so level 2 gives 90.
            return 360.0 / (1 << level);
        }

        internal static double tileGetHeightDegrees(int level)
        {
            // Half the longitude span: level 2 gives 45. Mercator tiles are not equal in latitude,
            // so this is only a nominal height.
            return 180.0 / (1 << level);
        }

        /// <summary>
        /// Converts longitude and latitude to tile indices at a zoom level with the Web Mercator
        /// formulas. Example: longitude 0, latitude 0, zoom 1 gives n 2, X 1 and Y 1.
        /// </summary>
        internal static PointInt LMapPgsTrgCcs(double lon, double lat, int mapZoom)
        {
            PointInt res;
            res = new PointInt();

            double n = 1 << mapZoom;

            double latRad = lat * Math.PI / 180.0;

            res.X = (int)((lon + 180.0) / 360.0 * n);
            res.Y = (int)((1.0 - Math.Log(Math.Tan(latRad) + (1 / Math.Cos(latRad))) / Math.PI) * n / 2.0);

            //Out of bounds correction
            if (res.X < 0) res.X = 0;
            if (res.Y < 0) res.Y = 0;
            if (n < res.X) res.X = (int)n;
            if (n < res.Y || double.IsNaN(res.Y)) res.Y = (int)n;

            return res;
        }

        /// <summary>
        /// Inverse of LMapPgsTrgCcs: returns the longitude and latitude of a tile's top-left
        /// corner. Passing tileX or tileY one past a tile gives its far edge, as _InitMapTile does.
        /// </summary>
        internal static PointDouble2D _LMapTileGeoPosition(int tileX, int tileY, int level)
        {
            double n_ = 1 << level;

            PointDouble2D res;
            res = new PointDouble2D();

            double n = Math.PI - (2.0 * Math.PI) * tileY / n_;
            res.m_X = ((((double)tileX) / n_) * 360 - 180);
            res.m_Y = (((180.0 * Math.Atan(Math.Sinh(n))) / Math.PI));

            return res;
        }

        internal static int LMapCalcQNode(int level)
        {
            // Number of tiles per axis at a level: 2^level, so level 3 has 8.
            return (1 << level);
        }

        /// <summary>
        /// Returns true when a download was aborted or the tile was not yet Ready or Error, and
        /// false for a finished tile with no request. Every path ends with status Initial and
        /// m_abort set.
        /// </summary>
        internal bool _TilesAbort()
        {
            lock (m_httpReqLock)
            {
                if (m_httpReq != null)
                {
                    // Ready, Initial and AbortAsync tiles have nothing to cancel, so their request
                    // is left alone.
                    if (m_status != TileStatus.Ready && m_status != TileStatus.Initial && m_status != TileStatus.AbortAsync)
                    {
                        _DestroyHttpReqAsync();

                        return true;
                    }
                }
            }

            if (m_status != TileStatus.Ready && m_status != TileStatus.Error)
            {
                m_status = TileStatus.Initial;

                m_abort = true;

                return true;
            }

            m_status = TileStatus.Initial;

            m_abort = true;

            return false;
        }

        /// <summary>
        /// Needs m_httpReq to be non-null; each caller checks this first. The AbortAsync status
        /// during Abort lets _UriGetCallback recognise the cancelled request and skip it.
        /// </summary>
        internal void _DestroyHttpReqAsync()
        {
            m_status = TileStatus.AbortAsync;
            m_httpReq.Abort();
            m_abort = true;
            m_status = TileStatus.Initial;
            m_httpReq = null;
        }

        void IChartNodeInt._RaiseRenderDirtyFlagOnAdded(object obj, object source, uint pcHamper, string flags)
        {
            if (m_tileOwner != null)
            {
                // Tiles keep no render state of their own, so dirty notifications go up to the
                // owner.
                m_tileOwner._RaiseRenderDirtyFlagOnAdded(obj, source, pcHamper, flags);
            }
        }

        bool IChartNodeInt._SetParent(IChartNodeInt value)
        {
            // Only a TileLayer other than the current owner is accepted; any other parent is
            // refused with false.
            if (value is TileLayer && m_tileOwner != value)
            {
                ChartNode._NullifyParentBinding(this, value);
                m_tileOwner = value;
                m_ownerTileLayer = m_tileOwner as TileLayer;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns a String that represents the current Object.
        /// </summary>
        /// <returns>A String that represents the current Object.</returns>
        public override String ToString()
        {
            return "";
        }

        /// <summary>
        /// Download marks a request in flight, Ready a decoded image, Error, Unavailable and
        /// CreateFailed the failure kinds, AbortAsync an abort under way and Initial an idle tile
        /// after abort or a stale response.
        /// </summary>
        internal enum TileStatus
        {
            None = 0,
            Download = 1,
            DownloadZero = 2,
            Ready = 3,
            AbortAsync = 4,
            Initial = 5,
            CreateFailed = 6,
            Error = 7,
            Unavailable = 8
        }

        /// <summary>
        /// Occurs when the tile image is ready to be shown.
        /// </summary>
        [DescriptionAttribute("Occurs when the tile image is ready to be shown.")]
        public virtual event TileDataReadyEventHandler TileDataReady
        {
            // Lock-free subscription: the combined delegate is stored only if the field has not
            // changed since it was read, otherwise the loop retries with the newer value. Removal
            // works the same way.
            add { TileDataReadyEventHandler handler = m_eventOnTileDataReady; TileDataReadyEventHandler current; do { current = handler; TileDataReadyEventHandler value_ = (TileDataReadyEventHandler)Delegate.Combine(current, value); handler = System.Threading.Interlocked.CompareExchange<TileDataReadyEventHandler>(ref m_eventOnTileDataReady, value_, current); } while (handler != current); }
            remove { TileDataReadyEventHandler handler = m_eventOnTileDataReady; TileDataReadyEventHandler current; do { current = handler; TileDataReadyEventHandler value_ = (TileDataReadyEventHandler)Delegate.Remove(current, value); handler = System.Threading.Interlocked.CompareExchange<TileDataReadyEventHandler>(ref m_eventOnTileDataReady, value_, current); } while (handler != current); }
        }

        /// <summary>
        /// Passed as the asynchronous call's state; the request reference lets the callback tell
        /// whether its response belongs to the current request.
        /// </summary>
        internal struct DownloadRequestState
        {
            internal int m_level;
            internal HttpWebRequest m_HttpWebRequest;
        }


        #endregion
    }
}
