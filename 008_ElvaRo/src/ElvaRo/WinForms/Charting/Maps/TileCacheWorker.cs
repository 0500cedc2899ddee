/*
 * Loads map tiles for one tile layer on its own background thread. Callers add tiles to a list
 * guarded by m_lockTilesObject and call SignalNewTile. The thread then wakes, takes a snapshot of
 * the list, and either completes each tile from the disk cache or starts an asynchronous download
 * with a staggered delay. Every completion goes through t_LoadComplete, which removes the tile
 * from the list, may write it to the disk cache, and hands it to the layer. StopWorker and Dispose
 * both clear m_bContinue before setting the event, so the woken thread sees the flag and leaves
 * its loop.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using System.Net;
using System.IO;

using ElvaRo.WinForms.Charting.Maps;

namespace ElvaRo.WinForms.Charting.Maps
{
    internal class TileCacheWorker : IDisposable
    {
        #region Constructors

        private TileCacheWorker()
        {
        }

        public TileCacheWorker(TileLayer layer, int layerIndex)
            : base()
        {
            // The layer is set before the cache is created, because the cache folder is read from
            // the layer's map.
            SetLayer(layer);

            m_bContinue = true;

            // Setup a Cache Folder
            if (m_tileLayer != null && m_tileLayer.m_map != null)
            {
                m_cacheWorker = new TileDiskCache(this, m_tileLayer.m_map.m_strTileDiskCacheFolder);
            }
            else
            {
                // Without a layer or map, tiles are cached in the system temp folder.
                m_cacheWorker = new TileDiskCache(this, Path.GetTempPath());
            }
            // Started last, so the event, layer and cache exist before the thread first runs.
            StartWorker(layerIndex);
        }

        #endregion

        #region Dispose, Dispose(bool)

        public void Dispose()
        {
            GC.SuppressFinalize(this);
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Cleared first, so the worker leaves its loop when the event below wakes it.
            m_bContinue = false;

            if (disposing && !m_bDisposed)
            {
                // Wakes a waiting worker before the event is disposed further down.
                m_newTileEvent.Set();

                // Remove all tiles
                if (m_listTiles != null)
                {
                    foreach (Tile t in m_listTiles)
                    {
                        t.DownLoadCompleted -= new Tile.LoadComplete(t_LoadComplete);
                        t.FreeDrawData(true);
                    }
                    m_listTiles.Clear();
                }

                if (m_cacheWorker != null)
                    m_cacheWorker.Dispose();

                m_newTileEvent.Dispose();
            }
            // References are dropped on the finalizer path as well, where the managed objects are
            // not touched.
            m_newTileEvent = null;
            m_listTiles = null;
            m_tileLayer = null;
            m_tileWorkerThread = null;
            m_cacheWorker = null;
            m_connection = null;
            m_bDisposed = true;
        }
        #endregion

        #region StartWorker(int layerIndex)

        void StartWorker(int layerIndex)
        {
            // Manual reset: the event stays signalled until the worker resets it, so a signal sent
            // while the worker is busy is not lost.
            m_newTileEvent = new ManualResetEvent(false);
            m_tileWorkerThread = new Thread(new ThreadStart(Worker));
            m_tileWorkerThread.Name = StringTable.Get(33119) + layerIndex.ToString();
            // A background thread does not keep the process alive on exit.
            m_tileWorkerThread.IsBackground = true;
            m_tileWorkerThread.Start();
        }

        #endregion

        #region internal bool SetLayer(TileLayer layer)

        /// <summary>
        /// Returns true if the layer reference changed or the disk cache reported a change of
        /// owner. It also adds the layer to the map's nvkjk list once, skipping it if it is already
        /// there.
        /// </summary>
        internal bool SetLayer(TileLayer layer)
        {
            bool isChanged = false;

            if (m_tileLayer != layer)
            {
                m_tileLayer = layer;
                isChanged = true;
            }

            if (m_tileLayer != null && m_tileLayer.m_map != null
                && m_tileLayer.m_map.nvkjk != null
                && !m_tileLayer.m_map.nvkjk.Contains(m_tileLayer))
            {
                m_tileLayer.m_map.nvkjk.Add(m_tileLayer);
            }

            if (m_cacheWorker != null)
                isChanged |= m_cacheWorker.SetOwner(this);

            return isChanged;
        }

        #endregion

        #region public void AddUnique(Tile tile)

        public void AddUnique(Tile tile)
        {
            lock (m_lockTilesObject)
            {
                // The first tile added to an empty list sets the cache's TimeNow from its
                // DateTimeID.
                if (m_listTiles.Count <= 0 && m_cacheWorker != null)
                    m_cacheWorker.TimeNow = tile.DateTimeID;

                // Duplicates are found by position, id and DateTimeID, not by reference, so a new
                // Tile object for an already listed tile is dropped.
                if (!TileExists(tile))
                    m_listTiles.Add(tile);
            }
        }

        #endregion

        #region public void ClearTiles()

        /// <summary>
        /// Unhooks the completion handler and frees each tile's draw data before emptying the list.
        /// </summary>
        public void ClearTiles()
        {
            lock (m_lockTilesObject)
            {
                foreach (Tile t in m_listTiles)
                {
                    t.DownLoadCompleted -= new Tile.LoadComplete(t_LoadComplete);
                    t.FreeDrawData(true);
                }
                m_listTiles.Clear();
            }
        }

        #endregion

        #region internal void ClearTileList(bool disposeTiles)

        /// <summary>
        /// Leaves completion handlers attached. Tiles still loading will finish into the
        /// not-in-list branch of t_LoadComplete, which releases their image unless the layer still
        /// holds them.
        /// </summary>
        internal void ClearTileList(bool disposeTiles)
        {
            lock (m_lockTilesObject)
            {
                if (disposeTiles)
                {
                    foreach (Tile t in m_listTiles)
                    {
                        t.m_tileLoadStatus = Tile.TileLoadStatus.Empty;
                    }
                }
                m_listTiles.Clear();
            }
        }

        #endregion

        #region public void RemoveTile(Tile tile)

        /// <summary>
        /// Unhooks the handler first, so a download for this tile that finishes later does not
        /// reach t_LoadComplete.
        /// </summary>
        public void RemoveTile(Tile tile)
        {
            lock (m_lockTilesObject)
            {
                tile.DownLoadCompleted -= new Tile.LoadComplete(t_LoadComplete);
                m_listTiles.Remove(tile);
            }
        }

        #endregion

        #region public void SignalNewTile()

        public void SignalNewTile()
        {
            // Sets the remaining-count baseline that t_LoadComplete counts down and
            // GetTilesRemaining reports.
            TilesToLoad = m_listTiles.Count;
            m_newTileEvent.Set();
        }

        #endregion

        #region public void StopWorker()

        /// <summary>
        /// Stops the thread without disposing anything; the event is set so a waiting worker wakes
        /// and exits.
        /// </summary>
        public void StopWorker()
        {
            if (m_tileLayer != null && m_tileLayer.m_map != null
                && m_tileLayer.m_map.nvkjk != null)
            {
                m_tileLayer.m_map.nvkjk.Remove(m_tileLayer);
            }

            m_bContinue = false;
            m_newTileEvent.Set();
        }

        #endregion

        #region bool TileExists(Tile tile)

        /// <summary>
        /// Linear scan of m_listTiles; callers hold m_lockTilesObject, as AddUnique does.
        /// </summary>
        bool TileExists(Tile tile)
        {
            foreach (Tile t in m_listTiles)
            {
                if (tile.m_x == t.m_x && tile.m_y == t.m_y && tile.m_id == t.m_id && tile.DateTimeID == t.DateTimeID)
                    return true;
            }
            return false;
        }

        #endregion

        #region private void Worker()

        private void Worker()
        {
            while (m_bContinue)
            {
                m_newTileEvent.WaitOne();

                // StopWorker and Dispose also set the event, so the flag is checked again after
                // every wake.
                if (m_bContinue == false)
                    break;

                // Reset before processing, so a SignalNewTile that arrives during this pass
                // triggers another pass.
                m_newTileEvent.Reset();

                #region process tiles

                if (m_listTiles.Count != 0)
                {
                    List<Tile> tilesToLoad = new List<Tile>(m_listTiles.Count);

                    lock (m_lockTilesObject)
                    {
                        // Copying under the lock lets loading run without holding it while
                        // t_LoadComplete removes entries.
                        tilesToLoad.AddRange(m_listTiles);
                    }

                    TileLayer layer = m_tileLayer;
                    // With no layer the break leaves the outer while loop, so the thread ends.
                    if (layer == null)
                        break;

                    TileLayer.LayerType layerType = layer.m_layerType;

                    int i = 0;
                    for (; i < tilesToLoad.Count; i++)
                    {
                        // A change of the layer's type partway through abandons the rest of this
                        // snapshot.
                        if (m_bContinue == false || layer.m_layerType != layerType)
                        {
                            break;
                        }

                        Tile tile = tilesToLoad[i];

                        // Detaching first keeps a tile seen in several passes from holding the
                        // same handler more than once.
                        tile.DownLoadCompleted -= new Tile.LoadComplete(t_LoadComplete);

                        // A tile found in the disk cache is completed from it, without a request
                        // and without being written to the cache again.
                        if (ReadCacheAvailability(tile.m_timeStampFetch, tile))
                        {
                            TileLoadEventArgs args = new TileLoadEventArgs();
                            args.m_bSaveToCache = false;
                            args.m_tile = tile;
                            t_LoadComplete(this, args);
                            layer.m_iCacheFetchCount++;
                            continue;
                        }

                        tile.DownLoadCompleted += new Tile.LoadComplete(t_LoadComplete);
                        // Downloads are staggered 100 ms apart after a 500 ms start, so the tile
                        // at i = 2 starts after 700 ms.
                        tile.LoadTileAsync(c_iTilePriorityDelay + i * 100);
                        layer.m_iTilesQueried++;
                    }
                }
                #endregion
            }
        }
        #endregion

        #region bool ReadCacheAvailability(DateTime timenow, Tile tile)

        /// <summary>
        /// Returns true only if the cache has a file time with positive ticks, the tile's status is
        /// not Empty, and the cache then loads the bitmap.
        /// </summary>
        internal bool ReadCacheAvailability(DateTime timenow, Tile tile)
        {
            if (m_tileLayer != null && m_cacheWorker != null)
            {
                DateTime cacheTime = m_cacheWorker.GetTileLastWriteTimeUTC(tile);
                if (0 < cacheTime.Ticks)
                {
                    if (tile.m_tileLoadStatus != Tile.TileLoadStatus.Empty)
                    {
                        return m_cacheWorker.GetTileBitmapFromCache(tile);
                    }
                }
                else
                    return false;
            }

            return false;
        }

        #endregion

        #region internal void ReBuildDiskCacheFolder()

        /// <summary>
        /// Points the existing cache at the map's current folder setting; both the layer and its
        /// map must be set.
        /// </summary>
        internal void ReBuildDiskCacheFolder()
        {
            m_cacheWorker.m_strPath = m_tileLayer.m_map.m_strTileDiskCacheFolder;
            m_cacheWorker.UpdatePathWithBackslash();
        }

        #endregion

        internal int GetTilesRemaining()
        {
            return TilesToLoad;
        }

        #region internal void t_LoadComplete(object sender, TileLoadEventArgs args)

        /// <summary>
        /// Called on the worker thread for cache hits and by tiles when a download finishes. After
        /// a stop, the tile's image is only handed back to the layer.
        /// </summary>
        internal void t_LoadComplete(object sender, TileLoadEventArgs args)
        {
            if (m_bContinue == false)
            {
                args.m_tile.DownLoadCompleted -= new Tile.LoadComplete(t_LoadComplete);
                TileLayer layer = m_tileLayer;
                if (layer != null)
                    layer.ReleaseTileImage(args.m_tile.m_tileImage);
                return;
            }

            // A Failed status is kept; any other status becomes Loaded.
            if (args.m_tile.m_tileLoadStatus != Tile.TileLoadStatus.Failed)
                args.m_tile.m_tileLoadStatus = Tile.TileLoadStatus.Loaded;

            int index = -1;
            lock (m_lockTilesObject)
            {
                index = m_listTiles.IndexOf(args.m_tile);
                if (0 <= index)
                    m_listTiles.Remove(args.m_tile);
            }

            if (0 <= index)
            {
                // The layer's m_bCacheImages setting overrides a save requested by the caller.
                if (!m_tileLayer.m_bCacheImages)
                    args.m_bSaveToCache = false;

                TilesToLoad--;

                if (args.m_bSaveToCache)
                    m_cacheWorker.AddTileBitmapToCache(args.m_tile);

                if (m_tileLayer != null)
                    m_tileLayer.OnTileFetched(args.m_tile);
            }
            else
            {
                // A tile no longer listed has been removed or cleared. Its image is released only
                // if the layer's hash table no longer holds its id, so an image still in use is
                // not freed.
                lock (m_tileLayer.m_hashTiles)
                {
                    args.m_tile.DownLoadCompleted -= new Tile.LoadComplete(t_LoadComplete);

                    if (!m_tileLayer.m_hashTiles.Contains(args.m_tile.GetId()))
                        m_tileLayer.ReleaseTileImage(args.m_tile.m_tileImage);
                }
            }
        }

        #endregion

        #region public:

        [NonSerialized]
        internal TileLayer
            m_tileLayer;

        /// <summary>
        /// Read by the worker thread without a lock and cleared by StopWorker and Dispose.
        /// </summary>
        [NonSerialized]
        internal bool
            m_bContinue;
        #endregion private:

        [NonSerialized]
        ManualResetEvent
            m_newTileEvent = null;

        List<Tile>
            m_listTiles = new List<Tile>(100);

        /// <summary>
        /// Guards every change to m_listTiles across the caller, worker and completion threads.
        /// </summary>
        object
            m_lockTilesObject = new object();

        [NonSerialized]
        Thread
            m_tileWorkerThread = null;

        [NonSerialized]
        TileDiskCache
            m_cacheWorker = null;

        [NonSerialized]
        internal HttpWebRequest
            m_connection = null;

        [NonSerialized]
        bool
            m_bDisposed = false;

        #region protected:

        /// <summary>
        /// Set from the list count by SignalNewTile and decremented once for each listed tile that
        /// completes.
        /// </summary>
        int
            TilesToLoad;


        /// <summary>
        /// Wait 500 milliseconds before asynchronous tile loading
        /// </summary>
        const int
            c_iTilePriorityDelay = 500;
        #endregion
    };
}
