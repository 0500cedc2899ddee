// TileDataHandler: the tile request queue (TileProvider is the provider-address form).
using System;
using System.Collections.Generic;
using System.Threading;
using System.Net;
using System.IO;
using System.Media;
using System.Drawing.Imaging;

namespace ElvaRo.WPF.ChartingMVVM.Maps
{
    /// <summary>
    /// Owns one background reader thread that requests the queued tiles, and a disk cache of their
    /// images.
    /// </summary>
    internal class TileDataHandler : IDisposable
    {

        #region Private Data

        // Identifies owner and also holds Hashtables that have most tiles
        [NonSerialized]
        internal TileLayer m_tpOwner = null;

        /// <summary>
        /// Manual-reset event: stays set until the reader thread resets it, so a Set made while the
        /// thread is busy is not lost.
        /// </summary>
        [NonSerialized]
        private ManualResetEvent m_eventWaitForRequestStart = null;
        // One worker thread is requesting the tiles from the server
        [NonSerialized]
        private Thread m_threadReader = null;

        /// <summary>
        /// Cleared by Dispose and EndRequesting; the reader loop and tile_TileReady check it to
        /// stop work.
        /// </summary>
        [NonSerialized]
        internal bool m_bRunning = false;

        // Server http reader 
        [NonSerialized]
        internal System.Net.HttpWebRequest m_httpWebRequest = null;

        // Contains list of Tiles to request
        private List<Tile> m_listRequestedTiles = new List<Tile>(100);

        /// <summary>
        /// Guards m_listRequestedTiles, which the reader thread and the callers share.
        /// </summary>
        private object m_requestTileLock = new object();

        // Disk cache
        [NonSerialized]
        private CacheDataHandler m_tileDiskCache = null;

        /// <summary>
        /// Set to the queue length when requesting starts and decremented per answered tile; it is
        /// not locked.
        /// </summary>
        private int m_iRequestCount = 0;

        [NonSerialized]
        private bool m_bIsDisposed;

        /// <summary>
        /// Base delay in milliseconds passed to the first Request; each later tile in a batch adds
        /// 100.
        /// </summary>
        private int m_iTimeOut = 500;

        #endregion

        #region Constructors


        // This constructor doesn't initialize anything and should not be used!
        private TileDataHandler()
        {
        }


        // The only constructor
        public TileDataHandler(TileLayer owner, int index)
        {
            // The owner must be set before the cache folder is taken from its map.
            SetOwner(owner);
            m_bRunning = true;

            // Without an owner or map the cache falls back to the system temp folder.
            if ((m_tpOwner != null) && (m_tpOwner.m_map != null))
                m_tileDiskCache = new CacheDataHandler(this, m_tpOwner.m_map.m_strTileDiskCacheFolder);
            else
                m_tileDiskCache = new CacheDataHandler(this, Path.GetTempPath());

            // Started last, so the thread only runs once every field it reads is set.
            CreateReaderThread(index);
        }

        #endregion

        #region Destructors

        #region Dispose() and Dispose(bool disposing) methods
        // Implement IDisposable.
        // Do not make this method virtual.
        // A derived class should not be able to override this method.
        public void Dispose()
        {
            // Dispose(bool) only releases managed objects when disposing is true.
            GC.SuppressFinalize(this);

            // Dispose(bool disposing) executes in two distinct scenarios.
            // If disposing equals true, the method has been called directly
            // or indirectly by a user's code. Managed and unmanaged resources
            // can be disposed.
            // If disposing equals false, the method has been called by the 
            // runtime from inside the finalizer and you should not reference 
            // other objects. Only unmanaged resources can be disposed.
            Dispose(true);
        }

        /// <summary>
        /// m_bRunning is cleared first, so the reader thread and late tile callbacks stop even on a
        /// repeated call.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            m_bRunning = false;
            // Check to see if Dispose has already been called.
            if (disposing && (!m_bIsDisposed))
            {
                // Release the waiting reader thread
                m_eventWaitForRequestStart.Set();

                // Clean user locks and set references to null values
                if (m_listRequestedTiles != null)
                {
                    // Unhooking first keeps a tile that is still in flight from calling back into
                    // this disposed provider.
                    foreach (Tile tile in m_listRequestedTiles)
                    {
                        tile.TileDataReady -= new Tile.TileDataReadyHandler(this.tile_TileReady);
                        tile.StopLoadingDownloading(true);
                    }
                    m_listRequestedTiles.Clear();
                }

                if (m_tileDiskCache != null)
                    m_tileDiskCache.Dispose();

                // Disposed after Set, so the woken reader thread sees m_bRunning false and leaves
                // its loop.
                m_eventWaitForRequestStart.Dispose();
            }

            // Clean up locking objects
            m_eventWaitForRequestStart = null;

            m_listRequestedTiles = null;

            m_tpOwner = null;
            m_threadReader = null;
            m_tileDiskCache = null;


            m_httpWebRequest = null;

            m_bIsDisposed = true;
        }

        #endregion

        #endregion

        /// <summary>
        /// Background thread, so it never keeps the process alive; it waits on the event until
        /// StartRequesting or shutdown.
        /// </summary>
        private void CreateReaderThread(int index)
        {
            m_eventWaitForRequestStart = new ManualResetEvent(false);

            m_threadReader = new Thread(new ThreadStart(RequestTilesMainThread));
            m_threadReader.Name = "RequestTilesMainThread_" + index;
            m_threadReader.IsBackground = true;
            m_threadReader.Start();
        }

        /// <summary>
        /// Returns true when the owner or the cache owner changed and a relayout is needed. Also
        /// registers the owner in the map's list of tile provider layers once.
        /// </summary>
        internal bool SetOwner(TileLayer owner)
        {
            bool bRelayout = false;

            if (m_tpOwner != owner)
            {
                m_tpOwner = owner;
                bRelayout = true;

            }

            if ((m_tpOwner != null) && (m_tpOwner.m_map != null) && (m_tpOwner.m_map.m_listInternalTileLayers != null) && (!m_tpOwner.m_map.m_listInternalTileLayers.Contains(m_tpOwner)))
                m_tpOwner.m_map.m_listInternalTileLayers.Add(m_tpOwner);

            if (m_tileDiskCache != null)
                bRelayout |= m_tileDiskCache.SetOwner(this);

            return bRelayout;
        }

        /// <summary>
        /// Adds a Tile to the list of requested tiles, unless an equal tile
        /// (same position, zoom level and layer type) is already there.
        /// </summary>
        public void AddTile(Tile tile)
        {
            lock (m_requestTileLock)
            {
                // The cache takes the layer type of the first tile queued into an empty list.
                if ((m_listRequestedTiles.Count <= 0) && (m_tileDiskCache != null))
                    m_tileDiskCache.m_layerType = tile.MapType;

                if (!TileInList(tile))
                    m_listRequestedTiles.Add(tile);
            }
        }

        public void RemoveAllTiles()
        {
            lock (m_requestTileLock)
            {
                foreach (Tile tile in m_listRequestedTiles)
                {
                    tile.TileDataReady -= new Tile.TileDataReadyHandler(this.tile_TileReady);
                    tile.StopLoadingDownloading(true);
                }
                m_listRequestedTiles.Clear();
            }
        }

        /// <summary>
        /// With refresh, queued tiles are marked RequireRefresh so TileFromCache skips their cached
        /// copy; tiles are not disposed here.
        /// </summary>
        internal void ClearRequestTileList(bool refresh)
        {
            lock (m_requestTileLock)
            {
                if (refresh)
                {
                    foreach (Tile tile in m_listRequestedTiles)
                    {
                        tile.MapState = Tile.TileState.Loading;
                    }
                }
                m_listRequestedTiles.Clear();
            }
        }


        public void RemoveTile(Tile tile)
        {
            lock (m_requestTileLock)
            {
                tile.TileDataReady -= new Tile.TileDataReadyHandler(this.tile_TileReady);

                m_listRequestedTiles.Remove(tile);
            }
        }

        /// <summary>
        /// Records the batch size, then wakes the reader thread.
        /// </summary>
        public void StartRequesting()
        {
            m_iRequestCount = m_listRequestedTiles.Count;
            m_eventWaitForRequestStart.Set();
        }

        /// <summary>
        /// Unregisters the layer from the map, then wakes the thread so it sees m_bRunning false
        /// and exits.
        /// </summary>
        public void EndRequesting()
        {
            if ((m_tpOwner != null) && (m_tpOwner.m_map != null) && (m_tpOwner.m_map.m_listInternalTileLayers != null))
                m_tpOwner.m_map.m_listInternalTileLayers.Remove(m_tpOwner);

            m_bRunning = false;
            m_eventWaitForRequestStart.Set();
        }

        /// <summary>
        /// Tiles are equal on X, Y, zoom level and layer type, not on reference. Linear scan; call
        /// under the lock.
        /// </summary>
        private bool TileInList(Tile tile)
        {
            foreach (Tile tileNew in m_listRequestedTiles)
            {
                if ((tile.m_tileIndex_X == tileNew.m_tileIndex_X)
                    && (tile.m_tileIndex_Y == tileNew.m_tileIndex_Y)
                    && (tile.m_zoom == tileNew.m_zoom)
                    && (tile.MapType == tileNew.MapType)
                    )
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Reader thread loop: waits for a start signal, copies the queue under the lock, and
        /// requests each tile in the copy.
        /// </summary>
        private void RequestTilesMainThread()
        {
            while (m_bRunning)
            {
                m_eventWaitForRequestStart.WaitOne();
                if (m_bRunning == false)
                    break;

                // Reset before copying, so a StartRequesting made during this batch sets the event
                // again and starts another pass.
                m_eventWaitForRequestStart.Reset();

                if (m_listRequestedTiles.Count == 0)
                    continue;

                int iTimeOut = m_iTimeOut;

                // Copy the list to a smaller list using only the tile count we currently have, otherwise we could end up in infinite loop
                List<Tile> tempListReqTiles = new List<Tile>(m_listRequestedTiles.Count);
                lock (m_requestTileLock)
                {
                    tempListReqTiles.AddRange(m_listRequestedTiles);
                }

                // A change of layer type during the batch ends it, as the remaining tiles belong
                // to the old layer.
                TileLayer owner = m_tpOwner;
                if (owner == null)
                    break;
                TileLayer.LayerType currentLayerType = owner.m_layerType;

                for (int i = 0; i < tempListReqTiles.Count; i++)
                {
                    if (!m_bRunning || owner.m_layerType != currentLayerType)
                        break; // Exit when layer type has been changed

                    Tile tile = tempListReqTiles[i];
                    // Removing first keeps a tile requested again from getting the handler twice.
                    tile.TileDataReady -= new Tile.TileDataReadyHandler(this.tile_TileReady);
                    tile.TileDataReady += new Tile.TileDataReadyHandler(this.tile_TileReady);

                    // Delays grow per tile: with the 500 ms base, tile 0 gets 500, tile 3 gets
                    // 800.
                    tile.GetMapAsync(iTimeOut + (i * 100));
                    owner.m_iServerFetchCount++;

                }
            }
        }

        /// <summary>
        /// True only when the cache has the tile, it is not marked RequireRefresh and its bitmap
        /// loads. A zero last-write time means not cached.
        /// </summary>
        internal bool TileFromCache(DateTime dtFetchTime, Tile tile)
        {
            if ((m_tpOwner != null) && (m_tileDiskCache != null))
            {
                DateTime dtLastWriteTime = m_tileDiskCache.GetTileLastWriteTimeUTC(tile);
                if (dtLastWriteTime.Ticks > 0)
                {
                    if (tile.MapState != Tile.TileState.Loading)
                        return m_tileDiskCache.GetTileBitmapFromCache(tile);


                }
                else
                    return false;
            }

            return false;
        }

        /// <summary>
        /// Copies the map's current cache folder into the cache and normalizes its trailing
        /// backslash.
        /// </summary>
        internal void UpdateDiskCacheFolder()
        {
            m_tileDiskCache.m_strPath = m_tpOwner.m_map.m_strTileDiskCacheFolder;
            m_tileDiskCache.UpdatePathWithBackslash();
        }

        internal int GetTileRequestCount()
        {
            return m_iRequestCount;
        }

        /// <summary>
        /// Called every time a tile request is addressed successfully and the server has returned a Tile Data response.
        /// </summary>
        internal void tile_TileReady(object sender, TileDataReadyHandlerArgs e)
        {
            // After shutdown the result is unused; its texture is queued for disposal on the
            // owner.
            if (!m_bRunning)
            {
                e.m_tcMap.TileDataReady -= new Tile.TileDataReadyHandler(this.tile_TileReady);
                TileLayer owner = m_tpOwner;
                if (owner != null)
                    owner.ReleaseBitmap(e.m_tcMap.m_bitmapId);
                return;
            }

            // A failed download keeps its DownloadFailed status; every other answer counts as
            // fetched.
            if (e.m_tcMap.MapState != Tile.TileState.Error)
                e.m_tcMap.MapState = Tile.TileState.DownloadComplete;

            int i = -1;
            lock (m_requestTileLock)
            {
                // Search and removal happen under one lock, so a tile that is answered twice is
                // only counted once.
                i = m_listRequestedTiles.IndexOf(e.m_tcMap);
                if (0 <= i)
                    m_listRequestedTiles.Remove(e.m_tcMap);
            }

            if (0 <= i)
            {
                if (!m_tpOwner.m_bCacheImages)
                    e.m_bInvalidateBitmap = false;
                m_iRequestCount--;

                if (e.m_bInvalidateBitmap)
                    m_tileDiskCache.AddTileBitmapToCache(e.m_tcMap);
                if (m_tpOwner != null)
                    m_tpOwner.tile_TileReady(e.m_tcMap);
            }
            else
            {
                // The tile was no longer queued; its texture is dropped unless the layer's tile
                // table still uses it.
                lock (m_tpOwner.m_htTilesInMemory)
                {
                    e.m_tcMap.TileDataReady -= new Tile.TileDataReadyHandler(this.tile_TileReady);
                    if (!m_tpOwner.m_htTilesInMemory.Contains(e.m_tcMap.GetId()))
                        m_tpOwner.ReleaseBitmap(e.m_tcMap.m_bitmapId);
                }
            }
        }
    }
}
