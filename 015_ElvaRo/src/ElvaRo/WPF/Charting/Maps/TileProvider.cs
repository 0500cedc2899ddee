using System;
using System.Threading;
using System.IO;
using System.Collections.Generic;
using System.Net;
using ElvaRo.Common;

namespace ElvaRo.WPF.Charting.Maps
{
  /// <summary>
  /// provides tiles over http thread
  /// </summary>
  internal class TileProvider : IDisposable
  { 
    /// <summary>
    /// Hybrid layers use two providers, each with its own reader thread and disk cache.
    /// </summary>
    [NonSerialized]
    internal TileLayer m_tpOwner = null; // parent layer ( hybrid has 2 )
    [NonSerialized]
    private Thread m_threadReader = null;
    [NonSerialized]
    internal bool m_bRunning = false;
    [NonSerialized]
    private ManualResetEvent m_eventWaitForRequestStart;
    [NonSerialized]
    internal HttpWebRequest m_httpWebRequest;

    // list of fetch requested tiles
    private List<Tile> m_listRequestedTiles = new List<Tile>(100);
    private object m_requestTileLock = new object(); // Locker for the Tiles List

    /// <summary>
    /// Base delay in ms. Each later tile in a batch adds 100 ms.
    /// </summary>
    private int m_iTimeOut = 500; // hard coded timeout
    private int m_iRequestCount = 0;
    [NonSerialized]
    private TileDiskCache m_tileDiskCache;

    [NonSerialized]
    private bool m_bIsDisposed = false;
    private TileProvider() {}

    /// <summary>
    /// The disk cache is created before the reader thread starts, and the index only names the
    /// thread.
    /// </summary>
    public TileProvider(TileLayer owner, int index)
    {
      SetOwner(owner);
      m_bRunning = true;
      if (m_tpOwner != null && m_tpOwner.m_map != null) m_tileDiskCache = new TileDiskCache(this, m_tpOwner.m_map.m_strTileDiskCacheFolder);
      else m_tileDiskCache = new TileDiskCache(this, Path.GetTempPath());
      CreateReaderThread(index); // needs to be after setting m_tileProvider
    }

    public void Dispose() {
      GC.SuppressFinalize(this);
      Dispose(true);
    }

    /// <summary>
    /// m_bRunning is cleared first and the event is set, so the reader thread wakes up and exits.
    /// Dispose(true) is ignored after the first call.
    /// </summary>
    protected virtual void Dispose(bool disposing) {
      m_bRunning = false;
      if (disposing && !m_bIsDisposed) {
        m_eventWaitForRequestStart.Set();
        if (m_listRequestedTiles != null) {
         foreach (Tile tile in m_listRequestedTiles)
          {
            tile.TileReady -= new Tile.TileDataReadyHandler(tile_TileReady);
            tile.DisposeInternal(true);
          } // foreach
          m_listRequestedTiles.Clear();
        }
        if (m_tileDiskCache != null) 
          m_tileDiskCache.Dispose();

       m_eventWaitForRequestStart.Dispose();
      }
      m_eventWaitForRequestStart = null;
      m_listRequestedTiles = null;
      m_tpOwner = null;
      m_threadReader = null;
      m_tileDiskCache = null;
      m_httpWebRequest = null;
      m_bIsDisposed = true;
    }

    private void CreateReaderThread(int index) {
      m_eventWaitForRequestStart = new ManualResetEvent(false);
      m_threadReader = new Thread(new ThreadStart(RequestTilesMainThread));
      m_threadReader.Name = "RequestTilesMainThread_" + index.ToString();
      m_threadReader.IsBackground = true;
      m_threadReader.Start();
    }

    /// <summary>
    /// Also registers the owner layer in the map's provider-layer list, at most once. Returns true
    /// if the owner or the cache owner changed.
    /// </summary>
    internal bool SetOwner(TileLayer owner) {
      bool bSomething = false;
      if (m_tpOwner != owner) {
        m_tpOwner = owner;
        bSomething = true;
      }
      if (m_tpOwner != null && m_tpOwner.m_map != null && m_tpOwner.m_map.m_listInternalTileLayers != null) {
        if (!m_tpOwner.m_map.m_listInternalTileLayers.Contains(m_tpOwner))
          m_tpOwner.m_map.m_listInternalTileLayers.Add(m_tpOwner);
      }
      if (m_tileDiskCache != null) bSomething |= m_tileDiskCache.SetOwner(this);
      return bSomething;
    }

    /// <summary>
    /// Duplicates are found by X, Y, zoom and layer type, not by reference. The cache's layer type
    /// is set only when the queue is empty.
    /// </summary>
    public void AddTile(Tile tile) {
      lock (m_requestTileLock) {
        if (m_listRequestedTiles.Count <= 0 && m_tileDiskCache != null) {
          m_tileDiskCache.m_layerType = tile.m_layerType; // layer type set only first time (just in case) or if all tiles were removed earlier
        }
        if (!TileInList(tile)) m_listRequestedTiles.Add(tile);
      }
    }

    public void RemoveAllTiles() {
      lock (m_requestTileLock) {
        foreach (Tile tile in m_listRequestedTiles) {
          tile.TileReady -= new Tile.TileDataReadyHandler(tile_TileReady);
          tile.DisposeInternal(true);
        } // foreach
        m_listRequestedTiles.Clear();
      }
    }

    /// <summary>
    /// Marking tiles RequireRefresh makes TileFromCache skip the disk copy the next time.
    /// </summary>
    internal void ClearRequestTileList(bool refresh) {
      lock (m_requestTileLock) { // same lock applies to RequestTilesMainThread lock
        // mark all tiles for refresh
        if (refresh) {
          foreach (Tile tile in m_listRequestedTiles) {
            tile.m_fetchStatus = Tile.FetchStatus.RequireRefresh;
          }
        }
        m_listRequestedTiles.Clear();
      }
    }

    public void RemoveTile(Tile tile) {
      lock (m_requestTileLock) {
        tile.TileReady -= new Tile.TileDataReadyHandler(tile_TileReady);
        m_listRequestedTiles.Remove(tile);
      }
    }

    // used when starting a new fetch batch
    public void StartRequesting() {
      m_iRequestCount = m_listRequestedTiles.Count;
      m_eventWaitForRequestStart.Set();
    }


    /// <summary>
    /// Stops the thread for good; StartRequesting will not restart it.
    /// </summary>
    public void EndRequesting() {
      if (m_tpOwner != null && m_tpOwner.m_map != null && m_tpOwner.m_map.m_listInternalTileLayers != null) m_tpOwner.m_map.m_listInternalTileLayers.Remove(m_tpOwner);
      m_bRunning = false;
      m_eventWaitForRequestStart.Set();
    }

    private bool TileInList(Tile tile) {
      foreach (Tile tileNode in m_listRequestedTiles) {
        if (tile.m_iTileX == tileNode.m_iTileX && tile.m_iTileY == tileNode.m_iTileY && tile.m_iZoomLevel == tileNode.m_iZoomLevel && tile.m_layerType == tileNode.m_layerType) {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// requests each queued tile with a staggered timeout. Notice that no
    /// response handling is done here - it is all done in the tile_TileReady callback.
    /// </summary>
    private void RequestTilesMainThread() {
      // The event is reset after waking, so several Set calls before this point run a single
      // batch.
      DateTime dtStarted = DateTime.Now;
      while (m_bRunning) {
        // wait for start signal
        m_eventWaitForRequestStart.WaitOne();
        if (!m_bRunning) return; // shut down
        m_eventWaitForRequestStart.Reset();


        if (m_listRequestedTiles.Count == 0) {
          continue; // e.g. refresh but no tiles
        }
        // copy list of requests to prevent enumeration errors in case of a new request arriving while this is working

        List<Tile> listCopy = new List<Tile>(m_listRequestedTiles.Count);
        lock (m_requestTileLock) {
          listCopy.AddRange(m_listRequestedTiles);
        }
        TileLayer owner = m_tpOwner;
        if (owner == null) return;
        TileLayer.LayerType expectedType = owner.m_layerType;
        // request tiles with throttling
        for (int i = 0; i < listCopy.Count; i++) {
          if (!m_bRunning || owner.m_layerType != expectedType) {
            break; // data from new or stopped request, kill loop
          }
          Tile tile = listCopy[i];
          // Removing the handler before adding it keeps a re-queued tile from firing twice.
          tile.TileReady -= new Tile.TileDataReadyHandler(tile_TileReady);
          tile.TileReady += new Tile.TileDataReadyHandler(tile_TileReady);
          tile.Request(m_iTimeOut + i * 100); // let some delay to smooth network traffic
          owner.m_iServerFetchCount++;
        }
        dtStarted = DateTime.Now;
      }
    }

    /// <summary>
    /// for caching
    /// </summary>
    internal bool TileFromCache(DateTime dtFetchTime, Tile tile) {
      if (m_tpOwner != null && m_tileDiskCache != null) {
        DateTime dtDiskWriteTime = m_tileDiskCache.GetTileLastWriteTimeUTC(tile);
        // The file-system default time has zero ticks after conversion, so a tile with no cache
        // file fails here.
        if (0 < dtDiskWriteTime.Ticks) {
          TimeSpan dtDiff = new TimeSpan(dtFetchTime.ToUniversalTime().Ticks - dtDiskWriteTime.Ticks);
          double dMilliSeconds = dtDiff.TotalMilliseconds;
          bool bIsOldTile = (tile.m_fetchStatus == Tile.FetchStatus.RequireRefresh);
          if (!bIsOldTile) // TileCacheNotExpired
          {
            return m_tileDiskCache.GetTileBitmapFromCache(tile);
          }
        }
        else {
          return false;
        }
      }
      return false;
    }

    internal void UpdateDiskCacheFolder() {
      m_tileDiskCache.m_strPath = m_tpOwner.m_map.m_strTileDiskCacheFolder;
      m_tileDiskCache.UpdatePathWithBackslash();
    }

    internal int GetTileRequestCount() {
      return m_iRequestCount;
    }

    /// <summary>
    /// called when a requested tile is ready
    /// </summary>
    internal void tile_TileReady(Object sender, TileDataReadyEventArgs e) {
      if (!m_bRunning) // stop() called
      {
        e.Tile.TileReady -= new Tile.TileDataReadyHandler(tile_TileReady);
        TileLayer owner = m_tpOwner;
        if (owner != null) owner.AddTileTextureToToBeDisposedList(e.Tile.m_texture);
      }
      else {
        if (e.Tile.m_fetchStatus != Tile.FetchStatus.DownloadFailed) e.Tile.m_fetchStatus = Tile.FetchStatus.Fetched;
        int index = -1;
        lock (m_requestTileLock) {
          index = m_listRequestedTiles.IndexOf(e.Tile);
          if (0 <= index) m_listRequestedTiles.Remove(e.Tile);
        }
        // Only tiles still in the queue are counted, cached and passed to the layer. A tile
        // already removed has its texture disposed unless the layer's hash table still holds it.
        if (0 <= index) {
          if (!m_tpOwner.m_bCacheImages) e.AddToCache = false;
          m_iRequestCount--; // only count requests answered
          if (e.AddToCache) m_tileDiskCache.AddTileBitmapToCache(e.Tile);
          if (m_tpOwner != null) {
            m_tpOwner.tile_TileReady(e.Tile); // tile has just been read from server
          }
        }
        else {
          // remove tile event and dispose texture
          lock (m_tpOwner.m_hashTiles) {
            e.Tile.TileReady -= new Tile.TileDataReadyHandler(tile_TileReady);
            if (!m_tpOwner.m_hashTiles.Contains(e.Tile.HashKey())) {
              m_tpOwner.AddTileTextureToToBeDisposedList(e.Tile.m_texture);
            }
          }
        }
      }
    } // tile_TileReady
  }
}
