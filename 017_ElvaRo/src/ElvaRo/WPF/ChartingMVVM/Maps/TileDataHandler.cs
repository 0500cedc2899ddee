/*
 * Queues map tile downloads for one tile layer and starts them from a background thread. The
 * constructor registers the layer in the app's TilePool, creates a CacheDataHandler and starts the
 * thread. The thread sleeps on a manual-reset event until SubmitRequests or a shutdown signals it.
 * Each pass snapshots the queue under _webTilesLock and starts a network read for every queued
 * tile, subscribing DownloadTileCompleted. That callback removes the tile from the queue, saves it
 * through the cache when caching is on, and hands it to the layer; LoadTileFromFile reads from the
 * same disk cache.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;

namespace ElvaRo.WPF.ChartingMVVM.Maps
{
    internal class TileDataHandler : IDisposable
    {
        [NonSerialized]
        internal TileLayer _parent;

        [NonSerialized]
        private ManualResetEvent _tileAcquisitionEvent;

        [NonSerialized]
        private Thread _tileAcquisitionThread;

        [NonSerialized]
        internal bool _tileThreadAlive;

        [NonSerialized]
        internal HttpWebRequest _webRequest;

        [NonSerialized]
        private CacheDataHandler _tileCache;

        private int _webTilesCompletedCount;

        [NonSerialized]
        private bool _isDisposed;

        /// <summary>
        /// Pending tiles, guarded by _webTilesLock in the add, remove, abort and completion paths.
        /// A tile stays here until its completion callback, RemoveRequest or an abort removes it.
        /// </summary>
        private List<Tile> _webTilesData = new List<Tile>(100);
        private object _webTilesLock = new object();

        /// <summary>
        /// Base delay passed to each network read; DataLoop adds 100 for each position in the
        /// batch.
        /// </summary>
        private int _requestDelay = 500;

        private TileDataHandler()
        {
        }

        /// <summary>
        /// setParentLayer runs before _tileCache exists, so its cache update is skipped. The cache
        /// is then created for this handler with the app's disk cache folder, or with the system
        /// temp path when there is no app. num is used only in the thread name.
        /// </summary>
        public TileDataHandler(TileLayer tileLayer, int num)
        {
            setParentLayer(tileLayer);
            _tileThreadAlive = true;
            if (_parent != null && _parent._app != null)
            {
                _tileCache = new CacheDataHandler(this, _parent._app.m_strTileDiskCacheFolder);
            }
            else
            {
                _tileCache = new CacheDataHandler(this, System.IO.Path.GetTempPath());
            }
            CreateAcquisitionThread(num);
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
            Dispose(true);
        }

        /// <summary>
        /// _tileThreadAlive is cleared before the event is set, so DataLoop wakes, sees the flag
        /// and exits. Pending tiles are detached and aborted before the cache and the event are
        /// released.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            _tileThreadAlive = false;
            if (disposing && !_isDisposed)
            {
                _tileAcquisitionEvent.Set();
                if (this._webTilesData != null)
                {
                    foreach (Tile tile in this._webTilesData)
                    {
                        tile.DataAcquired -= new Tile.OnDataAcquiredHandler(DownloadTileCompleted);
                        tile.AbortArrivalProc(true);
                    }
                    this._webTilesData.Clear();
                }
                if (_tileCache != null)
                {
                    _tileCache.Dispose();
                }
                _tileAcquisitionEvent.Dispose();
            }
            _tileAcquisitionEvent = null;
            _webTilesData = null;
            _parent = null;
            _tileAcquisitionThread = null;
            _tileCache = null;
            _webRequest = null;
            _isDisposed = true;
        }

        private void CreateAcquisitionThread(int num)
        {
            _tileAcquisitionEvent = new ManualResetEvent(false);
            _tileAcquisitionThread = new Thread(new ThreadStart(DataLoop));
            _tileAcquisitionThread.Name = "Map tile acquisition thread:" + num.ToString();
            _tileAcquisitionThread.IsBackground = true;
            _tileAcquisitionThread.Start();
        }

        internal bool setParentLayer(TileLayer tileLayer)
        {
            bool retVal = false;
            if (_parent != tileLayer)
            {
                _parent = tileLayer;
                retVal = true;
            }
            if (_parent != null && _parent._app != null && _parent._app.TilePool != null && !_parent._app.TilePool.Contains(_parent))
            {
                _parent._app.TilePool.Add(_parent);
            }
            if (_tileCache != null)
            {
                retVal |= _tileCache.setParentDataQueue(this);
            }
            return retVal;
        }

        /// <summary>
        /// The cache's layer type is taken from the first tile added to an empty queue. A tile with
        /// the same x, y, zoom and layer type as a queued one is not added again.
        /// </summary>
        public void AddRequest(Tile tile)
        {
            lock (_webTilesLock)
            {
                // set the cache layer type only once
                if (_webTilesData.Count <= 0 && _tileCache != null)
                {
                    _tileCache._layerType = tile.m_layerType;
                }
                if (!CheckIfTileAlreadyRequested(tile))
                {
                    _webTilesData.Add(tile);
                }
            }
        }

        public void AbortAllRequests()
        {
            lock (_webTilesLock)
            {
                foreach (Tile tile in _webTilesData)
                {
                    tile.DataAcquired -= new Tile.OnDataAcquiredHandler(DownloadTileCompleted);
                    tile.AbortArrivalProc(true);
                }
                _webTilesData.Clear();
            }
        }

        /// <summary>
        /// Unlike the overload above, tiles keep their DataAcquired handler and are not aborted.
        /// With invalidateAll they are set to TileStateRequested, which later makes
        /// LoadTileFromFile skip the disk cache for them.
        /// </summary>
        internal void AbortAllRequests(bool invalidateAll)
        {
            lock (_webTilesLock)
            {
                if (invalidateAll)
                {
                    foreach (Tile tile in _webTilesData)
                    {
                        tile.m_tileState = Tile.TileState.TileStateRequested;
                    }
                }
                _webTilesData.Clear();
            }
        }

        public void RemoveRequest(Tile tile)
        {
            lock (_webTilesLock)
            {
                tile.DataAcquired -= new Tile.OnDataAcquiredHandler(DownloadTileCompleted);
                _webTilesData.Remove(tile);
            }
        }

        /// <summary>
        /// Records the queue length for GetQueueLength and wakes DataLoop; tiles added earlier are
        /// not started until this is called.
        /// </summary>
        public void SubmitRequests()
        {
            _webTilesCompletedCount = _webTilesData.Count;
            _tileAcquisitionEvent.Set();
        }

        /// <summary>
        /// Takes the layer out of the pool and ends DataLoop without clearing the queue.
        /// </summary>
        public void StopLoop()
        {
            if (_parent != null && _parent._app != null && _parent._app.TilePool != null)
            {
                _parent._app.TilePool.Remove(_parent);
            }
            _tileThreadAlive = false;
            _tileAcquisitionEvent.Set();
        }

        private bool CheckIfTileAlreadyRequested(Tile tile)
        {
            foreach (Tile tile2 in this._webTilesData)
            {
                if (tile.m_y == tile2.m_y && tile.m_x == tile2.m_x && tile.m_zoom == tile2.m_zoom && tile.m_layerType == tile2.m_layerType)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The event is manual-reset, so Reset is needed, or WaitOne would return at once on the
        /// next pass. The snapshot lets network reads start without holding the lock, so completion
        /// callbacks can remove tiles meanwhile. Each signal restarts every tile still queued,
        /// including ones started earlier; removing the handler before adding it keeps a single
        /// subscription.
        /// </summary>
        private void DataLoop()
        {
            while (_tileThreadAlive)
            {
                _tileAcquisitionEvent.WaitOne();
                if (!_tileThreadAlive)
                {
                    break;
                }
                _tileAcquisitionEvent.Reset();
                if (_webTilesData.Count != 0)
                {
                    List<Tile> list = new List<Tile>(_webTilesData.Count);
                    lock (_webTilesLock)
                    {
                        list.AddRange(this._webTilesData);
                    }
                    TileLayer.LayerType layerType = _parent.m_layerType;
                    int count = list.Count;
                    for (int i = 0; i < count; i++)
                    {
                        // A batch is abandoned when the parent layer switches type or the handler
                        // stops. Example delays: the first three tiles get 500, 600 and 700.
                        if (_parent.m_layerType != layerType || !_tileThreadAlive)
                        {
                            break;
                        }
                        Tile tile = list[i];
                        tile.DataAcquired -= new Tile.OnDataAcquiredHandler(DownloadTileCompleted);
                        tile.DataAcquired += new Tile.OnDataAcquiredHandler(DownloadTileCompleted);
                        tile.StartReadTileFromNetwork(this._requestDelay + i * 100);
                        _parent.TilesDownloaded += 1;
                    }
                }
            }
        }

        /// <summary>
        /// Checks the cached file's time before loading; a non-positive tick count returns false.
        /// Tiles in TileStateRequested are never loaded from disk, so they must be downloaded.
        /// </summary>
        internal bool LoadTileFromFile(DateTime dateTime, Tile tile)
        {
            if (_parent != null && _tileCache != null)
            {
                DateTime first = _tileCache.GetTileLastWriteTimeUtc(tile);
                if (0 < first.Ticks)
                {
                    if (tile.m_tileState != Tile.TileState.TileStateRequested)
                    {
                        return _tileCache.LoadTileFromFile(tile);
                    }
                }
                else
                {
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Call after the app's cache folder changes, so that the cache recomputes its base folder.
        /// </summary>
        internal void updateTileDiskCacheSettings()
        {
            _tileCache._tempPath = _parent._app.m_strTileDiskCacheFolder;
            _tileCache.ResetDiskPaths();
        }

        /// <summary>
        /// SubmitRequests sets this to the queue length, and it drops once for each tile completed
        /// from the queue. Example: 3 submitted and 2 completed gives 1.
        /// </summary>
        internal int GetQueueLength()
        {
            return _webTilesCompletedCount;
        }

        internal void DownloadTileCompleted(object sender, TileEventArgs e)
        {
            // After shutdown the tile is only detached, and the layer is told through
            // TileOnBitmap.
            if (!_tileThreadAlive)
            {
                e.tile.DataAcquired -= new Tile.OnDataAcquiredHandler(DownloadTileCompleted);
                TileLayer parent = this._parent;
                if (parent != null)
                {
                    parent.TileOnBitmap(e.tile.m_tileId);
                }
                return;
            }
            // A tile being invalidated keeps that state; any other tile becomes valid.
            if (e.tile.m_tileState != Tile.TileState.TileStateInvalidating)
            {
                e.tile.m_tileState = Tile.TileState.TileStateValid;
            }
            int num = -1;
            lock (_webTilesLock)
            {
                num = _webTilesData.IndexOf(e.tile);
                if (0 <= num)
                {
                    _webTilesData.Remove(e.tile);
                }
            }
            // Clearing isValid when caching is off keeps the tile from being saved. The counter
            // drops only for tiles that were still queued.
            if (0 <= num)
            {
                if (!this._parent.m_bCacheImages)
                {
                    e.isValid = false;
                }
                this._webTilesCompletedCount -= 1;
                if (e.isValid)
                {
                    this._tileCache.SaveTileToFile(e.tile);
                }
                if (_parent != null)
                {
                    _parent.ProcessOneTileResult(e.tile);
                }
            }
            else
            {
                // A tile no longer queued was removed by RemoveRequest or an abort. It is
                // detached, and TileOnBitmap runs only if the layer's pool lacks its key, which is
                // checked under the pool's lock.
                lock (this._parent._tilePool)
                {
                    e.tile.DataAcquired -= new Tile.OnDataAcquiredHandler(DownloadTileCompleted);
                    if (!this._parent._tilePool.Contains(e.tile.GetTileKey()))
                    {
                        this._parent.TileOnBitmap(e.tile.m_tileId);
                    }
                }
            }
        }
    }
}
