/*
 * Stores fetched map tile bitmaps as PNG files and loads them back, one cache per TileProvider,
 * taking the tile layer from the provider's owner. A tile's file path is built from the root
 * folder, a provider and layer subfolder for some layer types, a zoom-level folder, and a name
 * made from the tile's Y and X. Writes and reads each retry up to 20 times with 50 ms pauses. A
 * failed write records the folder, and later writes to that same folder are skipped.
 */
using System;
using System.Diagnostics;
using System.IO;
using ElvaRo.WPF.Charting.Diag;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingEngine;

namespace ElvaRo.WPF.Charting.Maps {
  /// <summary>
  /// Disk cache for map tiles.
  /// </summary>
  internal class TileDiskCache : IDisposable {
    /// <summary>
    /// Root folder, the system temp folder by default. A null value is replaced with the temp
    /// folder when UpdatePathWithBackslash rebuilds the full path.
    /// </summary>
    [NonSerialized]
    internal string m_strPath = Path.GetTempPath();
    [NonSerialized]
    private string m_strPathWithBackslash;

    /// <summary>
    /// Only tiles with this layer type are written to or read from the cache. The provider
    /// constructors and SetOwner copy it from the owning layer.
    /// </summary>
    [NonSerialized]
    internal TileLayer.LayerType m_layerType = TileLayer.LayerType.Street;
    [NonSerialized]
    TileProvider m_tileProvider;
    [NonSerialized]
    TileLayer m_tileLayer = null;

    private static Object m_updateLock = new Object();
    // no need for serialized
    private string m_strLastFetchFailedPath = null;

    public TileDiskCache() {
      Construct();
    }

    public void Dispose() {
      GC.SuppressFinalize(this);
      Dispose(true);
    }

    protected virtual void Dispose(bool disposing) {
      if (disposing) {}
      m_tileLayer = null;
      m_tileProvider = null;
    }

    public TileDiskCache(TileProvider tileProvider)
    {
      m_tileProvider = tileProvider;
      if (m_tileProvider != null && m_tileProvider.m_tpOwner != null) m_layerType = m_tileProvider.m_tpOwner.m_layerType;
      Construct();
    }

    public TileDiskCache(TileProvider tileProvider, string path)
    {
      m_tileProvider = tileProvider;
      m_strPath = path;
      if (m_tileProvider != null && m_tileProvider.m_tpOwner != null) m_layerType = m_tileProvider.m_tpOwner.m_layerType;
      Construct();
    }

    /// <summary>
    /// UpdatePathWithBackslash fills m_tileLayer straight from the provider when it is null, so the
    /// path can be built even when the owner chain checked next is incomplete.
    /// </summary>
    private void Construct() {
      // init disk root folder
      UpdatePathWithBackslash();
      SetChartAndTileLayerFromOwner();
    }

    /// <summary>
    /// Sets the layer only when the provider, the owner layer, its map and the map's parent all
    /// exist; otherwise any earlier value stays.
    /// </summary>
    private void SetChartAndTileLayerFromOwner() {
      // get parent chart, if any
      if (m_tileProvider != null && m_tileProvider.m_tpOwner != null && m_tileProvider.m_tpOwner.m_map != null && m_tileProvider.m_tpOwner.m_map.m_Parent != null) {
        m_tileLayer = m_tileProvider.m_tpOwner;
      } // if valid ref
    }

    /// <summary>
    /// Builds the full folder with a trailing backslash. For example, root tiles with a Satellite
    /// layer from provider P gives tiles\P\Satellite\, while a Street layer gives tiles\. Without a
    /// layer, the previous value is kept.
    /// </summary>
    internal void UpdatePathWithBackslash() {
      if (m_tileLayer == null && m_tileProvider != null) m_tileLayer = m_tileProvider.m_tpOwner;
      if (m_tileLayer != null) // ref
      {
        string strProviderPath = "";
        if (m_tileLayer.m_layerType != TileLayer.LayerType.Satellite && m_tileLayer.m_layerType != TileLayer.LayerType.SatelliteAndLabels &&
          m_tileLayer.m_layerType != TileLayer.LayerType.StreetNight && m_tileLayer.m_layerType != TileLayer.LayerType.TerrainDay &&
          m_tileLayer.m_layerType != TileLayer.LayerType.TerrainNight) {
        }
        else // these layer types keep their tiles in a provider and layer specific subfolder
        {
          strProviderPath = m_tileLayer.m_mapProvider.ToString() + "\\" + m_tileLayer.m_layerType.ToString() + "\\";
        }
        if (m_strPath == null) m_strPath = System.IO.Path.GetTempPath();
        if (!m_strPath.EndsWith("\\")) m_strPathWithBackslash = m_strPath + "\\" + strProviderPath; else m_strPathWithBackslash = m_strPath + strProviderPath;
      } // if ref
    } // UpdatePathWithBackslash()

    /// <summary>
    /// For example, zoom 5, Y 10 and X 3 give the folder path followed by 5\_tilecache_10_3.png.
    /// </summary>
    internal string CreateTileFilename(Tile tile) {
      return m_strPathWithBackslash + tile.m_iZoomLevel.ToString() + "\\_" + "tilecache_" + tile.m_iTileY.ToString() + "_" + tile.m_iTileX.ToString() + ".png";
    }

    /// <summary>
    /// Writes only fetched tiles that have bitmap data and a matching layer type, and only while
    /// the layer allows caching. Opening and saving happen inside the tile's bitmap lock, so
    /// painting or disposing that bitmap waits for the whole write, including retries.
    /// </summary>
    public void AddTileBitmapToCache(Tile tile) {
      if (tile != null)
      {
        if (tile.m_bitmapData != null && tile.m_fetchStatus == Tile.FetchStatus.Fetched && tile.m_layerType == m_layerType &&
          m_tileLayer != null && m_tileLayer.m_bCacheImages) {
          string fileName = CreateTileFilename(tile);

          FileStream fs = null;
          try {
            lock (tile.m_bitmapLock) // don't permit bitmap paint or disposal while adding bitmap
            {
              if (tile.m_bitmapData != null && m_strLastFetchFailedPath != m_strPathWithBackslash) { // failed path set signifies cache disable after fetch fail/report
                int iRetry = 0;
                bool bDirectoryChecked = false;
                // Up to 20 attempts, 50 ms apart, give a file held by a reader or another writer
                // about a second to free up. The directory is created once, before the first open.
                while (iRetry < 20) {
                  try {
                    if (!bDirectoryChecked) {
                      string strDirectory = Path.GetDirectoryName(fileName);
                      if (!Directory.Exists(strDirectory)) Directory.CreateDirectory(strDirectory);
                      bDirectoryChecked = true;
                    }

                    fs = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None);
                    break;
                  }
                  catch (Exception e) {
                    Debug.WriteLine("{0} tile to cache failed: {1}", DateTime.Now.ToString(), e.ToString());
                    if (fs != null) {
                      fs.Dispose();
                      fs = null;
                    }
                    ChartTools.Sleep(50);
                    iRetry++;
                  }
                } // while

                if (fs == null) {
                  throw new FileNotFoundException("Cannot add tile to cache");
                }

                // The tile's bitmap is written as the PNG that the file name promises.
                tile.m_bitmapData.Save(fs, ElvaRo.RenderingDefinitions.BitmapSaveFormat.Png);
                fs.Flush();
                fs.Close();
                fs = null;
                m_strLastFetchFailedPath = null; // OK
              } // if image valid and cache initialized
            } // lock
          } // try
          catch (Exception e) {
            // Any failure, including a failed open or save, marks the current folder so that later
            // calls skip writing to it.
            Debug.WriteLine("{0} AddTileToCache(..) exception: {1}", DateTime.Now.ToString(), e.ToString());
            m_strLastFetchFailedPath = m_strPathWithBackslash; // prevent further writes

            if (m_tileLayer != null && m_tileLayer.m_Chart.IsValidRef(false)) {
              m_tileLayer.m_Chart.OnChartMessage(MessageSeverity.Information, MessageType.SaveToFileFailed, m_tileLayer, "Could not save map tile to cache. Please update cache folder.", e.StackTrace, false, e);
            }
          } finally {
            if (fs != null) {
              fs.Close();
            }
          }
        }
      }
    }

    /// <summary>
    /// Returns true only when the file exists and its bitmap was loaded into the tile. The old
    /// bitmap is disposed under the tile's lock, and the texture is marked for refresh before the
    /// new bitmap is read.
    /// </summary>
    public bool GetTileBitmapFromCache(Tile tile) {
      if (m_layerType == tile.m_layerType && m_tileLayer != null) {
        if (!m_tileLayer.m_bCacheImages) return false; // no caching
        string strFileName = CreateTileFilename(tile);
        if (!File.Exists(strFileName)) return false;
        Exception errLast = null;

        int iRetry = 0;
        while (iRetry < 20) {
          FileStream fs = null;
          try {
            // FileShare.Read lets several readers open the file at once, but the open fails while
            // a writer holds it with FileShare.None; the retry loop covers that case.
            fs = new FileStream(strFileName, FileMode.Open, FileAccess.Read, FileShare.Read);
            if (fs != null) {
              lock (tile.m_bitmapLock) {
                tile.DisposeBitmap(false);
                tile.m_bRefreshTexture = true;
              }
              tile.m_bitmapData = new BitmapDataWpf(fs);
              fs.Close();
              fs = null;
              if (errLast != null)  // report previous failure
              {
                DbgOut.LogFormat("{0} tile cache read succeeded, retry count:{1} fail: {2}",
                 DateTime.Now.ToString(), iRetry.ToString(), errLast.ToString());
              }
              return true;
            } // if fs
          } // try
          catch (Exception e) {
            if (fs != null) {
              fs.Close();
              fs = null;
            }
            // A missing file or folder ends the retries at once, and the method returns false.
            if (e is FileNotFoundException || e is DirectoryNotFoundException) {
              break;
            }
            // else this was a file open error perhaps as the file is being written just now or another instance is reading it right now.
            // go clear the image and loop a bit more to wait for it to get ready...
            tile.DisposeBitmap(true);
            tile.m_bRefreshTexture = true;
            ChartTools.Sleep(50);

            errLast = e;
            iRetry++;
          }
        } // while
      } // if
      return false;
    }

    /// <summary>
    /// Taken under the tile's bitmap lock, the same lock AddTileBitmapToCache holds while writing.
    /// </summary>
    internal DateTime GetTileLastWriteTimeUTC(Tile tile) {
      lock (tile.m_bitmapLock) {
        return File.GetLastWriteTimeUtc(CreateTileFilename(tile));
      }
    }

    /// <summary>
    /// Returns true only for a non-null provider that differs from the current one, and then
    /// re-derives the layer and its type from it.
    /// </summary>
    internal bool SetOwner(TileProvider ownerNode) {
      if (ownerNode != null && !(m_tileProvider == ownerNode)) {
        m_tileProvider = ownerNode;
        SetChartAndTileLayerFromOwner();
        if (m_tileLayer != null) m_layerType = m_tileLayer.m_layerType;
        return true;
      }
      return false;
    }
  }
}
