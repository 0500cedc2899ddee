/*
 * Represents one map tile at an X/Y index and zoom in the Web Mercator tile grid. It derives the
 * tile's north-west longitude, latitude and size in degrees from those indexes, and downloads the
 * tile image over HTTP. GetMapAsync builds a URL, aborts any earlier request, and starts an
 * asynchronous HttpWebRequest. It passes that request along in an ItState. OnGetResponse checks
 * that the completing request is still the current one, decodes the image into m_bitmap and raises
 * TileDataReady. Failures and most non-OK replies fall back to LoadLayerBitmap, which borrows the
 * owning TileLayer's bitmap and still raises the event. Request setup and the callback's currency
 * check run under m_syncW, and the GPU texture id is released through the layer when the image is
 * replaced.
 */
using LightningChart = ElvaRo.WPF.ChartingMVVM.LightningChart;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.RenderingDefinitions;
using CoreDouble = System.Double;
using CoreUInt16 = System.UInt16;
using CoreFloat = System.Single;
using CoreString = System.String;
using CoreInt32 = System.Int32;
using CoreInt64 = System.Int64;
using System;
using System.Collections;
using System.ComponentModel;
using System.Text;
using System.Drawing;
using System.Drawing.Imaging;
using System.Net;
using System.IO;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;
// TileBitmap/TileBitmapReader are the engine bitmap and its stream reader.
using TileBitmap = ElvaRo.RenderingDefinitions.IBitmapData;
using TileBitmapReader = ElvaRo.RenderingEngine.BitmapDataWpf;

namespace ElvaRo.WPF.ChartingMVVM.Maps
{
    /// <summary>
    /// Map tile.
    /// </summary>
    [Serializable()]	//NOT TO BE DELETED!
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Map tile.")]
    internal class Tile : IChartNode, IDisposable, IChartNodeInt, IDDContainer
    {
        /// <summary>
        /// Download lifecycle of the tile image, held in MapState. OnGetResponse and the abort
        /// helpers move between these states.
        /// </summary>
        internal enum TileState
        {
            /// <summary>
            /// Not defined status.
            /// </summary>
            NotDefined = 0,

            /// <summary>
            /// Downloading.
            /// </summary>
            Downloading = 1,

            /// <summary>
            /// Loading.
            /// </summary>
            Loading = 2,

            /// <summary>
            /// Download complete.
            /// </summary>
            DownloadComplete = 3,

            /// <summary>
            /// Download is being aborted.
            /// </summary>
            Aborting = 4,

            /// <summary>
            /// Aborted download.
            /// </summary>
            Aborted = 5,

            /// <summary>
            /// Request could not be started.
            /// </summary>
            RequestFailed = 6,

            /// <summary>
            /// Error. Try again.
            /// </summary>
            Error = 7,

            /// <summary>
            /// Not found.
            /// </summary>
            NotFound = 8
        }

        /// <summary>
        /// Travels with the asynchronous request as its state. OnGetResponse compares m_request
        /// with the current m_webGetReq to throw away replies of requests that were replaced.
        /// </summary>
        internal struct ItState
        {
            internal CoreInt32 m_iZoom;
            internal HttpWebRequest m_request;
        }

        /// <summary>
        /// Size of the tile in pixels. Width and height of a tile are equal.
        /// </summary>
        public static int SizeWH = 512;

        /// <summary>
        /// Longitude of the tile.
        /// </summary>
        public double Longitude
        {
            get { return m_lon; }
        }

        /// <summary>
        /// Latitude of the tile.
        /// </summary>
        public double Latitude
        {
            get { return m_lat; }
        }

        /// <summary>
        /// The size in pixels of the tile.
        /// </summary>
        public SizeInt SizePixels
        {
            get { return m_sizePixels; }
        }

        /// <summary>
        /// The owner as given at construction or reparenting. It also serves as the Parent reported
        /// through IChartNodeInt.
        /// </summary>
        private IChartNodeInt m_tileOwner = null;

        /// <summary>
        /// The owner cast to TileLayer, or null. Most network, texture and fallback paths do
        /// nothing when it is null.
        /// </summary>
        [NonSerialized()]
        private TileLayer m_tileLayer = null;

        //{{Public variables
        /// <summary>
        /// Longitude of the tile.
        /// </summary>
        internal CoreDouble m_lon;

        /// <summary>
        /// Latitude of the tile.
        /// </summary>
        internal CoreDouble m_lat;
        
        /// <summary>
        /// The size in pixels of the tile.
        /// </summary>
        internal SizeInt m_sizePixels;
        
        /// <summary>
        /// Horizontal size of the tile in degrees.
        /// </summary>
        internal CoreDouble m_sizeDegreesHorizontal;

        /// <summary>
        /// Vertical size of the tile in degrees.
        /// </summary>
        internal CoreDouble m_sizeDegreesVertical;

        /// <summary>
        /// Tile column, row and zoom identify the tile. They feed GetId, Equals and the URL format
        /// arguments.
        /// </summary>
        [NonSerialized()]
        internal CoreInt32 m_tileIndex_X;
        [NonSerialized()]
        internal CoreInt32 m_tileIndex_Y;
        [NonSerialized()]
        internal CoreInt32 m_zoom;

        /// <summary>
        /// Decoded image of the tile, or the layer's shared bitmap after a failed download.
        /// </summary>
        [NonSerialized()]
        internal TileBitmap m_bitmap;

        [NonSerialized()]
        internal DateTime m_dtUpdated;
        [NonSerialized()]
        internal CoreInt32 m_iLimitationsId;

        /// <summary>
        /// Written from both the calling thread and the response callback, not always under a lock.
        /// </summary>
        [NonSerialized()]
        internal TileState MapState;
        [NonSerialized()]
        internal TileLayer.LayerType MapType;

        /// <summary>
        /// The request in flight. It is set to null when the response is taken or the request is
        /// aborted, so a non-null value means a download is pending.
        /// </summary>
        [NonSerialized()]
        private HttpWebRequest m_webGetReq;
        /// <summary>
        /// Set by aborts and reset when a new request starts. OnGetResponse treats true as "discard
        /// this reply".
        /// </summary>
        [NonSerialized()]
        private bool m_bGetWebResponse_Aborted;
        /// <summary>
        /// Incremented once for each request started by GetMapAsync(int).
        /// </summary>
        [NonSerialized()]
        private CoreInt32 m_iRequestCount;

        /// <summary>
        /// The delegate to use for handlers that receive the TileDataReady event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [Description("The delegate to use for handlers that receive the TileDataReady event.")]
        public delegate void TileDataReadyHandler(object sender, TileDataReadyHandlerArgs e);

        /// <summary>
        /// Occurs when the tile image is ready to be shown.
        /// </summary>
        [Description("Occurs when the tile image is ready to be shown.")]
        [field: NonSerialized()]
        public virtual event TileDataReadyHandler TileDataReady;

        //}}Public variables

        //{{Internal
        /// <summary>
        /// Should bitmap be updated when resource allows?
        /// </summary>
        [NonSerialized()]
        internal bool m_bUpdateBitmap = true;
        /// <summary>
        /// Guards replacing m_bitmap and m_sizePixels in OnGetResponse and LoadLayerBitmap.
        /// </summary>
        [NonSerialized()]
        internal Object m_syncBitmap = new Object();

        /// <summary>
        /// Texture id held through the layer. -1 means no texture is held, and every release path
        /// resets it to -1.
        /// </summary>
        [NonSerialized()]
        internal CoreInt32 m_bitmapId = -1;
        [NonSerialized()]
        internal Object m_syncBitmapId = new Object();
        /// <summary>
        /// Guards m_webGetReq and the abort flag between the caller's thread and the response
        /// callback.
        /// </summary>
        [NonSerialized()]
        private Object m_syncW = new Object();
        //}}Internal

        [System.Runtime.Serialization.OnDeserialized]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // Field initializers do not run during deserialization and these fields are not
            // serialized, so the lock objects are recreated. The texture id is reset because no
            // texture exists yet.
            m_syncBitmapId = new Object();
            m_syncBitmap = new Object();
            m_syncW = new Object();
            m_bitmapId = -1;
        }

        /// <summary>
        /// Constructor for Tile. Serialization is not copying this.
        /// </summary>
        public Tile()
        {
            // With no arguments, indexes and zoom are 0, so Init describes the whole world:
            // longitude -180, latitude about 85.05, 360 degrees wide.
            Init();
        }

        /// <summary>
        /// Constructor of new tile.
        /// </summary>
        /// <param name="owner">Owner.</param>
        /// <param name="fid"></param>
        /// <param name="dtUpdated"></param>
        /// <param name="iIndex_X"></param>
        /// <param name="iIndex_Y"></param>
        /// <param name="iZoom"></param>
        /// <param name="mapType"></param>
        public Tile(IChartNode owner, CoreInt32 fid, DateTime dtUpdated, CoreInt32 iIndex_X, CoreInt32 iIndex_Y, CoreInt32 iZoom, TileLayer.LayerType mapType)
        {
            m_tileOwner = owner as IChartNodeInt;
            m_iLimitationsId = fid;
            m_dtUpdated = dtUpdated;

            m_tileLayer = m_tileOwner as TileLayer;
            m_tileIndex_X = iIndex_X;
            m_tileIndex_Y = iIndex_Y;
            m_zoom = iZoom;
            MapType = mapType;

            // This static setting is process-wide. Every new tile sets it again for all requests
            // made through ServicePointManager.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            Init();
        }

        public void Dispose()
        {
            // Finalization is suppressed before cleanup. This type declares no finalizer, so the
            // call has no effect on cleanup here.
            GC.SuppressFinalize(this);
            Dispose(true);
        }

        protected virtual void Dispose(Boolean disposing)
        {
            if (disposing)
            {
                // FreeDrawData runs before m_tileLayer is cleared below, because it needs the
                // layer's chart to dispose the texture.
                FreeDrawData();
            }

            m_tileOwner = null;
            m_bitmapId = -1;
            m_tileLayer = null;
            // A pending request is aborted under the same lock the callback uses, so a late reply
            // sees it as aborted.
            lock (m_syncW)
            {
                if (m_webGetReq != null)
                    Abort2();
            }
        }

        void IDDContainer.FreeDrawData()
        {
            FreeDrawData();
        }
        internal void FreeDrawData()
        {
            // DisposeTexture receives the id by reference. Nothing happens when there is no layer
            // or chart to dispose it through.
            if (m_bitmapId >= 0)
            {
                LightningChart rcOwner = m_tileLayer != null ? m_tileLayer.m_chart : null;
                if (rcOwner != null)
                    ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(rcOwner, ref m_bitmapId);
            }
        }

        internal static CoreInt64 GetId(CoreInt32 a, CoreInt32 b, CoreInt32 c)
        {
            // Multiplies the column by 10^10 in 64-bit and adds row times 100 plus zoom. For
            // example, (3, 5, 7) gives 30000000507.
            return a * 10000000000 + (b * 100 + c);
        }

        internal CoreInt64 GetId()
        {
            return GetId(m_tileIndex_X, m_tileIndex_Y, m_zoom);
        }

        public override int GetHashCode()
        {
            // Folds the id into 0..12344. For example, id 30000000507 hashes to 8622. Equal tiles
            // always get equal hashes, since the map type is not part of the hash.
            return (int)(GetId(m_tileIndex_X, m_tileIndex_Y, m_zoom) % 12345);
        }

        /// <summary>
        /// Are the specified objects equal.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // If parameter is null or of another type return false.
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }

            Tile p = obj as Tile;

            // Equality needs the same column, row, zoom and map type. The position and bitmap
            // fields are not compared.
            return p.m_tileIndex_X == m_tileIndex_X && p.m_tileIndex_Y == m_tileIndex_Y && p.m_zoom == m_zoom && p.MapType == MapType;
        }

        private void Init()
        {
            m_sizePixels = new SizeInt(SizeWH, SizeWH);
            // The north-west corner comes from the tile's own index and the south-east corner from
            // the next column and row. For example, at zoom 1 tile (0,0) spans longitude -180 to 0
            // and latitude about 85.05 to 0.
            PointDouble2D pNw = GetLonLat(m_tileIndex_X, m_tileIndex_Y, m_zoom);
            PointDouble2D pSE = GetLonLat(m_tileIndex_X + 1, m_tileIndex_Y + 1, m_zoom);

            m_lon = pNw.X;
            m_lat = pNw.Y;
            m_sizeDegreesHorizontal = pSE.X - m_lon;
            // Latitude decreases as the row index grows, so north minus south gives a positive
            // height.
            m_sizeDegreesVertical = m_lat - pSE.Y;
        }

        //{{IChartNodeInt
        LightningChart
            IChartNodeInt.Chart
        {
            get
            {
                // A tile reports no chart of its own. The texture code reaches the chart through
                // m_tileLayer instead.
                return null;
            }
        }

        IChartNodeInt
            IChartNodeInt.Parent
        {
            get
            {
                return m_tileOwner;
            }
        }
        //}}IChartNodeInt

        //{{Non user end resources
        /// <summary>
        /// Stop downloading.
        /// </summary>
        /// <param name="bLocking"></param>
        internal void StopLoadingDownloading(bool bLocking)
        {
            // The bLocking choice applies only to aborting the request. StopDownloading is always
            // called without a lock, and InvalidateBitmap is called without one here.
            StopLoading(bLocking);
            StopDownloading(false);

            InvalidateBitmap(false);
        }

        /// <summary>
        /// Stop loading.
        /// </summary>
        /// <param name="bLocking"></param>
        internal void StopLoading(bool bLocking)
        {
            if (bLocking)
            {
                lock (m_syncW)
                {
                    // Only a tile still in the Downloading state is aborted. Completed or already
                    // aborted tiles are left as they are.
                    if (m_webGetReq != null && MapState == TileState.Downloading)
                        Abort2();
                }
            }
            else
            {
                // The lock-free branch is for callers that already hold m_syncW.
                if (m_webGetReq != null && MapState == TileState.Downloading)
                    Abort2();
            }
        }

        /// <summary>
        /// Stop loading local copies.
        /// </summary>
        /// <param name="bLocking"></param>
        internal void StopDownloading(bool bLocking)
        {
            // The flag asks for the bitmap to be refreshed. No download is cancelled here.
            m_bUpdateBitmap = true;
        }

        internal void InvalidateBitmap(bool bLocking)
        {
            if (bLocking)
            {
                lock (m_syncBitmapId)
                {
                    if (m_bitmapId >= 0 && m_tileLayer != null)
                    {
                        // The texture is released through the layer that allocated it. The id is
                        // then reset so the texture is never released twice.
                        m_tileLayer.ReleaseBitmap(m_bitmapId);
                        m_bitmapId = -1;
                    }
                }
            }
            else
            {
                // Same release without taking m_syncBitmapId, for callers that already
                // synchronize.
                if (m_bitmapId >= 0 && m_tileLayer != null)
                {
                    m_tileLayer.ReleaseBitmap(m_bitmapId);
                    m_bitmapId = -1;
                }
            }
        }

        internal void GetMapAsync(CoreInt32 iApiTileUrl)
        {
            if (m_tileLayer == null || m_tileLayer.m_map == null)
                return;

            try
            {
                CoreString sResourceUri = "";

                TileLayer.LayerType imageTypeLocal = m_tileLayer.m_layerType;

                CoreString mapTypes = "";
                CoreString imageFormats = "";
                CoreString imageSchemas = "";

                ItState ist;

                //Add uri to queue
                Map ownerMap = m_tileLayer.m_map;
                // The URL is built and the request registered with the layer under the map lock.
                // This stops the layer from being invalidated while that happens.
                lock (ownerMap)
                {
                    if (!m_tileLayer.IsValidRef())
                        return;

                    if (m_tileLayer.m_mapProvider == 0)
                    {
                        // A URL is built only when m_mapProvider is 0. Otherwise sResourceUri
                        // stays empty, the Uri constructor throws, and the catch marks the tile
                        // RequestFailed.
                        sResourceUri = GetMapUrl2(imageTypeLocal, mapTypes, imageFormats, imageSchemas);
                    }

                    m_tileLayer.RegisterRequest();
                }

                ist = new ItState();
                ist.m_iZoom = m_zoom;
                m_iRequestCount++;

                lock (m_syncW)
                {
                    //Abort possible previous request
                    if (m_webGetReq != null)
                        Abort2();

                    // Replacing the request before BeginGetResponse means any reply to the aborted
                    // request fails the identity check in OnGetResponse.
                    m_webGetReq = WebRequest.Create(new Uri(sResourceUri)) as HttpWebRequest;
                    m_bGetWebResponse_Aborted = false;

                    //Sent trough
                    ist.m_request = m_webGetReq;

                    MapState = TileState.Downloading;

                    // The callback runs later on another thread. MapState is already Downloading,
                    // so StopLoading can abort it before then.
                    m_webGetReq.BeginGetResponse(new AsyncCallback(OnGetResponse), ist);
                }
            }
            catch (Exception)
            {
                // A failed start zeroes the pixel size and moves longitude and latitude to
                // Double.MaxValue, outside any real coordinate range.
                SizeInt sI = m_sizePixels;
                sI.Width = 0;
                sI.Height = 0;
                m_sizePixels = sI;

                m_lon = Double.MaxValue;
                m_lat = Double.MaxValue;

                MapState = TileState.RequestFailed;
            }
        }

        private CoreString GetMapUrl2(TileLayer.LayerType mapProvider, CoreString mapTypes, CoreString imageFormats, CoreString imageSchemas)
        {
            var portNumber = m_tileLayer.m_randomPortNumber;

            if (mapProvider == TileLayer.LayerType.Satellite)
            {
                // Format arguments are passed in this order: the layer's port number, zoom,
                // column, row and the layer's key string. The satellite layer uses its own format
                // string.
                return string.Format(Constantes.tileServerStringSatellite, portNumber, m_zoom, m_tileIndex_X, m_tileIndex_Y, m_tileLayer.m_strHEREApiKey);
            }
            else
            {
                return string.Format(Constantes.tileServerString, portNumber, m_zoom, m_tileIndex_X, m_tileIndex_Y, m_tileLayer.m_strHEREApiKey);
            }
        }

        private CoreString GetMapUrl(TileCacheWriter writerCache, TileLayer.LayerType mapProvider, CoreString sResourceUri)
        {
            // Maps the writer's priority to a slot from 1 to 4. For example, priority 5 gives 5 %
            // 4 + 1 = 2.
            int cachePortNumber = (writerCache.m_iPriority % 4) + 1;

            //MAP
            if (mapProvider == TileLayer.LayerType.Street)
            {
                sResourceUri = string.Format(Constantes.tileServerString, cachePortNumber, m_zoom, m_tileIndex_X, m_tileIndex_Y, m_tileLayer.m_strHEREApiKey);
            }
            //SATELLITE
            else if (mapProvider == TileLayer.LayerType.Satellite)
            {
                sResourceUri = string.Format(Constantes.tileServerStringSatellite, cachePortNumber, m_zoom, m_tileIndex_X, m_tileIndex_Y, m_tileLayer.m_strHEREApiKey);
            }

            // Layer types other than Street and Satellite return the incoming value unchanged.
            return sResourceUri;
        }

        /// <summary>
        /// Make sure that two heap allocators won't fail because of same random.
        /// </summary>
        /// <param name="writerCache"></param>
        /// <param name="fid"></param>
        /// <param name="mapType"></param>
        internal void GetMapAsync(TileCacheWriter writerCache, CoreInt32 fid, TileLayer.LayerType mapType)
        {
            try
            {
                CoreString sResourceUri = "";
                ItState ist;

                //Add uri to queue
                lock (writerCache)
                {
                    // The writer is locked so concurrent tiles each read and advance the priority
                    // one at a time.
                    sResourceUri = GetMapUrl(writerCache, mapType, sResourceUri);

                    writerCache.m_iPriority++;
                    // The priority wraps from 5 back to 1. Starting at 1, successive requests use
                    // slots 2, 3, 4, 1 and then repeat.
                    if (4 < writerCache.m_iPriority)
                        writerCache.m_iPriority = 1;
                }

                ist = new ItState();
                ist.m_iZoom = m_zoom;

                lock (m_syncW)
                {
                    //Abort possible previous request
                    if (m_webGetReq != null)
                        Abort2();

                    m_webGetReq = WebRequest.Create(new Uri(sResourceUri)) as HttpWebRequest;
                    m_bGetWebResponse_Aborted = false;

                    ist.m_request = m_webGetReq;

                    MapState = TileState.Downloading;

                    m_webGetReq.BeginGetResponse(new AsyncCallback(OnGetResponse), ist);
                }
            }
            catch (Exception)
            {
                SizeInt sI = m_sizePixels;
                sI.Width = 0;
                sI.Height = 0;
                m_sizePixels = sI;

                m_lon = Double.MaxValue;
                m_lat = Double.MaxValue;

                MapState = TileState.RequestFailed;
            }
        }


        /// <summary>
        /// Gets the quadkey which belongs to the specified tile.
        /// </summary>
        /// <param name="tileX"></param>
        /// <param name="tileY"></param>
        /// <param name="tilezoom"></param>
        /// <returns></returns>
        internal static CoreString GetQuadKey(CoreInt32 tileX, CoreInt32 tileY, CoreInt32 tilezoom)
        {
            // Builds one digit per zoom level, most significant bit first. Each digit is X bit
            // plus 2 times Y bit. For example, x=3, y=5 at zoom 3 gives "213".
            StringBuilder quadKey = new StringBuilder(tilezoom);
            for (CoreInt32 i = tilezoom; i > 0; i--)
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

        private void OnGetResponse(IAsyncResult ax)
        {
            HttpWebResponse httpResponse = null;
            try
            {
                WebResponse httpResp2 = null;
                lock (m_syncW)
                {
                    // The state carries the request that started this reply, which is used to tell
                    // stale replies from current ones.
                    ItState hRcOwnerState = (ItState)ax.AsyncState;

                    //No data was returned
                    if (m_webGetReq == null || m_bGetWebResponse_Aborted || m_webGetReq != hRcOwnerState.m_request || MapState == TileState.Aborted || MapState == TileState.Aborting)
                    {
                        // A stale or cancelled reply only resets the flags and releases the
                        // texture. No event is raised.
                        MapState = TileState.Aborted;
                        StopDownloading(true);
                        InvalidateBitmap(true);
                        return;
                    }

                    //OK, received data
                    httpResp2 = m_webGetReq.EndGetResponse(ax);
                    // Clearing the request after EndGetResponse means later aborts have nothing to
                    // cancel for a finished download.
                    m_webGetReq = null;
                }

                Action rRcFnInternal = null;

                httpResponse = httpResp2 as HttpWebResponse;
                // Wraps closing the response so each status branch can release the connection
                // before it returns.
                rRcFnInternal = new Action(delegate ()
                {
                    httpResponse.Close();
                });

                Stream stream = null;
                if (httpResponse != null)
                {
                    HttpStatusCode akRcRunTime = httpResponse.StatusCode;
                    if (akRcRunTime == HttpStatusCode.OK)
                    {
                        stream = httpResponse.GetResponseStream();
                    }
                    else
                    {
                        if (akRcRunTime == HttpStatusCode.NotFound)
                        {
                            // A 404 marks the tile NotFound rather than Error, then falls back to
                            // the layer bitmap.
                            MapState = TileState.NotFound;
                            rRcFnInternal();
                            LoadLayerBitmap();
                            return;
                        }
                        else if (akRcRunTime == HttpStatusCode.RequestTimeout)
                        {
                            MapState = TileState.Error;
                            rRcFnInternal();
                            LoadLayerBitmap();
                            return;
                        }
                        else if (akRcRunTime == HttpStatusCode.Accepted)
                        {
                            // By this point m_webGetReq is null, so this call only marks the tile
                            // Aborted. MapState is then overwritten with Error.
                            StopTimerGetResponse();

                            MapState = TileState.Error;
                            rRcFnInternal();
                            LoadLayerBitmap();
                            return;
                        }
                        else
                        {
                            MapState = TileState.Error;
                            rRcFnInternal();
                            LoadLayerBitmap();
                            return;
                        }
                    }
                }
                else
                {
                    // A response that is not HTTP gets the fallback bitmap without any state
                    // change.
                    LoadLayerBitmap();
                    return;
                }


                m_bitmap = null;
                if (stream != null)
                {
                    // Decodes the image from the response stream before the stream and response
                    // are closed below.
                    m_bitmap = new TileBitmapReader(stream);

                    lock (m_syncBitmap)
                    {
                        StopDownloading(false);

                        ElvaRo.RenderingDefinitions.SizeFloat size = m_bitmap.GetSize();
                        // The tile's pixel size follows the decoded image, which may differ from
                        // SizeWH.
                        m_sizePixels = new SizeInt((int)size.Width, (int)size.Height);
                        rRcFnInternal();
                        // Setting httpResponse to null keeps the catch blocks from closing the
                        // already closed response again.
                        httpResponse = null;

                        stream.Close();
                        stream = null;

                        m_bUpdateBitmap = true;
                    }

                    MapState = TileState.DownloadComplete;
                }
                else
                {
                    MapState = TileState.Error;
                    StopDownloading(true);
                }

                // A decoded bitmap raises TileDataReady with invalidation on, so listeners rebuild
                // the texture. A missing bitmap uses the fallback path.
                if (m_bitmap == null)
                {
                    MapState = TileState.Error;
                    LoadLayerBitmap();
                }
                else if (TileDataReady != null)
                {
                    TileDataReadyHandlerArgs trdpNew = new TileDataReadyHandlerArgs();
                    trdpNew.m_bInvalidateBitmap = true;
                    trdpNew.m_tcMap = this;
                    TileDataReady(this, trdpNew);
                }
            }
            catch (WebException wf)
            {
                MapState = TileState.Error;

                if (wf.Response is HttpWebResponse)
                {
                    httpResponse = wf.Response as HttpWebResponse;

                    bool bContainsKey = false;

                    //Error, possibly a title message to developer.
                    if (m_tileLayer != null)
                    {
                        // A status code is reported only while the layer still holds this tile in
                        // memory and the layer type has not changed. Replies for tiles that were
                        // dropped or switched are not reported.
                        Hashtable htLoadingLocal = m_tileLayer.m_htTilesInMemory;
                        lock (htLoadingLocal)
                        {
                            bContainsKey = m_tileLayer.m_htTilesInMemory.Contains(GetId(m_tileIndex_X, m_tileIndex_Y, m_zoom));
                        }

                        if (bContainsKey && MapType == m_tileLayer.m_layerType)
                        {
                            var tt = httpResponse.StatusCode;
                            m_tileLayer.ReportStatusCode(tt);
                        }
                    }
                }

                if (httpResponse != null)
                {
                    httpResponse.Close();
                    httpResponse = null;
                }

                // Clears the request outside m_syncW, so a later GetMapAsync does not try to abort
                // it.
                m_webGetReq = null;

                LoadLayerBitmap();
            }
            catch (Exception)
            {
                // Any other failure closes the response if open, marks Error, and uses the
                // fallback bitmap.
                if (httpResponse != null)
                {
                    httpResponse.Close();
                    httpResponse = null;
                }

                MapState = TileState.Error;

                m_webGetReq = null;

                LoadLayerBitmap();
            }
        }

        /// <summary>
        /// Uses the tile layer's bitmap as the tile image and raises the TileDataReady event.
        /// </summary>
        private void LoadLayerBitmap()
        {
            try
            {
                // Both exception handlers below swallow errors, so a failing fallback or event
                // handler does not propagate into the response callback.
                StopDownloading(true);

                //Copy data from the tile layer
                if (m_tileLayer != null)
                {
                    lock (m_syncBitmap)
                    {
                        if (m_tileLayer.m_bitmap != null)
                        {
                            StopDownloading(false);
                            // The bitmap object is shared with the layer, not copied. Releasing
                            // the texture id forces a new texture for this image.
                            m_bitmap = m_tileLayer.m_bitmap;

                            ElvaRo.RenderingDefinitions.SizeFloat size = m_bitmap.GetSize();
                            m_sizePixels.Width = (int)size.Width;
                            m_sizePixels.Height = (int)size.Height;

                            InvalidateBitmap(true);
                        }
                    }
                }

                //Event
                TileDataReadyHandler rEh2Local = TileDataReady;
                if (rEh2Local != null)
                {
                    TileDataReadyHandlerArgs trdpNew = new TileDataReadyHandlerArgs();
                    // Invalidation is off here, unlike a successful download, so listeners can
                    // tell that the layer's fallback image was used.
                    trdpNew.m_bInvalidateBitmap = false;
                    trdpNew.m_tcMap = this;
                    rEh2Local(this, trdpNew);
                }
            }
            catch (WebException) { }
            catch (Exception) { }
        }

        /// <summary>
        /// Gets half of current map east to west width in degrees.
        /// </summary>
        /// <param name="iZoom"></param>
        /// <returns></returns>
        internal static CoreDouble GetDegreesEW(CoreInt32 iZoom)
        {
            // Tile width in degrees of longitude: 360 divided by 2^zoom. For example, zoom 2 gives
            // 90.
            return 360.0 / (((CoreInt32)1) << iZoom);
        }

        /// <summary>
        /// Gets half of current map north to south height in degrees.
        /// </summary>
        /// <returns></returns>
        internal static CoreDouble GetDegreesNS(CoreInt32 iZoom)
        {
            // 180 divided by 2^zoom. For example, zoom 2 gives 45.
            return 180.0 / (((CoreInt32)1) << iZoom);
        }


        /// <summary>
        /// Gets the tile in which the coordinates belong to the map.
        /// </summary>
        /// <param name="lon"></param>
        /// <param name="lat"></param>
        /// <param name="iZoom"></param>
        /// <returns></returns>
        internal static PointInt GetTileIndexs(CoreDouble lon, CoreDouble lat, CoreInt32 iZoom)
        {
             PointInt pX = new PointInt();
 
            // Uses the Web Mercator tile formula. For example, lon 0, lat 0 at zoom 1 gives tile
            // (1,1).
            CoreDouble divider = 1 << iZoom;
            CoreDouble radioLat = lat * Math.PI / 180;
 
            pX.X = (CoreInt32)(((lon + 180) / 360) * divider);
            pX.Y = (CoreInt32)((1 - (Math.Log(Math.Tan(radioLat) + 1 / Math.Cos(radioLat)) / Math.PI)) * divider / 2);
 
            // Results are clamped to the range 0 to 2^zoom inclusive.
            if (pX.X < 0)
                pX.X = 0;
            if (pX.Y < 0)
                pX.Y = 0;
 
            if (divider < pX.X)
                pX.X = (CoreInt32)divider;
            if (divider < pX.Y || Double.IsNaN(pX.Y))
                pX.Y = (CoreInt32)divider;
 
            return pX;
        }

        /// <summary>
        /// Gets the longitude and latitude of map tile in specified indexes.
        /// </summary>
        /// <param name="iIndex_X"></param>
        /// <param name="iIndex_Y"></param>
        /// <param name="iZoom"></param>
        /// <returns></returns>
        internal static PointDouble2D GetLonLat(CoreInt32 iIndex_X, CoreInt32 iIndex_Y, CoreInt32 iZoom)
        {
            CoreDouble mapWidth = 1 << iZoom;
            PointDouble2D pdLonLat = new PointDouble2D();
            // The inverse of GetTileIndexs, giving a tile's north-west corner. For example, index
            // (1,1) at zoom 1 gives n = 0 and so (0,0). Row 0 gives latitude about 85.05.
            CoreDouble n = Math.PI - ((2 * Math.PI * iIndex_Y) / mapWidth);
            pdLonLat.X = iIndex_X / mapWidth * 360.0 - 180.0;
            pdLonLat.Y = 180.0 * Math.Atan(Math.Sinh(n)) / Math.PI;
            return pdLonLat;
        }

        /// <summary>
        /// Gets the width of map in tiles.
        /// </summary>
        /// <param name="iZoom"></param>
        /// <returns></returns>
        internal static CoreInt32 GetMapWidth_Tiles(CoreInt32 iZoom)
        {
            // Number of tile columns at a zoom level. For example, zoom 3 gives 8.
            return ((CoreInt32)1) << iZoom;
        }

        internal bool StopTimerGetResponse()
        {
            lock (m_syncW)
            {
                // A pending download is aborted and reported as true. Completed or already aborted
                // requests are not touched.
                if (m_webGetReq != null && MapState != TileState.DownloadComplete && MapState != TileState.Aborted && MapState != TileState.Aborting)
                {
                    Abort2();
                    return true;
                }
            }

            // Without a pending request, the tile is still marked aborted. The result is true
            // unless it had already completed or failed.
            if (MapState != TileState.DownloadComplete && MapState != TileState.Error)
            {
                MapState = TileState.Aborted;
                m_bGetWebResponse_Aborted = true;
                return true;
            }

            MapState = TileState.Aborted;
            m_bGetWebResponse_Aborted = true;
            return false;
        }

        internal void Abort2()
        {
            // The Aborting state is set before Abort so that a callback raised by the abort
            // already sees the request as cancelled. Callers must make sure m_webGetReq is not
            // null.
            MapState = TileState.Aborting;
            m_webGetReq.Abort();
            m_bGetWebResponse_Aborted = true;
            MapState = TileState.Aborted;
            m_webGetReq = null;
        }

        //}}Non user end resources

        //{{IChartNodeInt
        void IChartNodeInt.OnChartObjectPropertyChanged(object aOwner, object value, uint flags, CoreString aProperty)
        {
            // Property change notifications are passed up to the owner, if there is one.
            if (m_tileOwner != null)
                m_tileOwner.OnChartObjectPropertyChanged(aOwner, value, flags, aProperty);
        }
        bool IChartNodeInt.IsCallFromChild(IChartNodeInt owner)
        {
            // Only a different TileLayer reparents the tile, and then m_tileLayer is updated too.
            // Any other owner leaves it unchanged and returns false.
            if (owner is TileLayer && m_tileOwner != owner)
            {
                ChartNode.ChangeOwner(this, owner);
                m_tileOwner = owner;
                m_tileLayer = m_tileOwner as TileLayer;
                return true;
            }

            return false;
        }
        //}}IChartNodeInt


        /// <summary>
        /// Tile ToString.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return "";
        }
    }
}
