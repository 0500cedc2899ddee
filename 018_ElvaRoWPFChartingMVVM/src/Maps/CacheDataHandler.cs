// CacheDataHandler: the tile disk cache. Its Terrain layer folder test reads TerrainDay or TerrainNight.
using System;
using System.IO;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using ElvaRo.Common.InternalExtensions;

namespace ElvaRo.WPF.ChartingMVVM.Maps
{
    /// <summary>
    /// Reads and writes one layer's tiles under &lt;path&gt;\&lt;provider&gt;\&lt;layer&gt;\. Only
    /// Satellite and Terrain get the subfolder. Tiles of other layer types are ignored.
    /// </summary>
    class CacheDataHandler : IDisposable
    {
        [NonSerialized]
        internal string m_strPath = Path.GetTempPath();

        [NonSerialized]
        private string m_strPathWithBackslash;

        [NonSerialized]
        private TileDataHandler m_tileProvider;

        [NonSerialized]
        internal TileLayer.LayerType m_layerType;

        [NonSerialized]
        private TileLayer m_tileLayer;
        
        private string m_strLastFetchFailedPath;
        /// <summary>
        /// This lock is static and therefore shared by all instances.
        /// </summary>
        private static object m_updateLock = new object();

        public CacheDataHandler()
        {
            Construct();
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            m_tileLayer = null;
            m_tileProvider = null;
        }

        public CacheDataHandler(TileDataHandler tileProvider)
        {
            m_tileProvider = tileProvider;

            if (m_tileProvider != null)
            {
                if (m_tileProvider.m_tpOwner != null)
                {
                    m_layerType = m_tileProvider.m_tpOwner.m_layerType;
                }
            }

            Construct();
        }

        public CacheDataHandler(TileDataHandler tileProvider, string path)
        {
            m_tileProvider = tileProvider;
            m_strPath = path;
            
            if (m_tileProvider != null)
            {
                if (m_tileProvider.m_tpOwner != null)
                {
                    m_layerType = m_tileProvider.m_tpOwner.m_layerType;
                }
            }

            Construct();
        }

        private void Construct()
        {
            UpdatePathWithBackslash();

            // The path is built before the layer is resolved. UpdatePathWithBackslash takes the
            // layer from the provider owner itself so that the path is valid anyway.
            SetChartAndTileLayerFromOwner();
        }

        /// <summary>
        /// The layer is assigned only when the whole owner, map and map owner chain is present.
        /// Otherwise m_tileLayer keeps its previous value.
        /// </summary>
        private void SetChartAndTileLayerFromOwner()
        {
            if (m_tileProvider != null)
            {
                if (m_tileProvider.m_tpOwner != null)
                {
                    if (m_tileProvider.m_tpOwner.m_map != null)
                    {
                        if (m_tileProvider.m_tpOwner.m_map.m_owner != null)
                        {
                            m_tileLayer = m_tileProvider.m_tpOwner;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// If no layer is known, m_strPathWithBackslash stays null and file names become relative
        /// to the working directory.
        /// </summary>
        internal void UpdatePathWithBackslash()
        {
            if (m_tileLayer == null && m_tileProvider != null)
                m_tileLayer = m_tileProvider.m_tpOwner;

            if (m_tileLayer != null)
            {
                string strLayerFolder = "";
                if (m_tileLayer.m_layerType == TileLayer.LayerType.Satellite || m_tileLayer.m_layerType == TileLayer.LayerType.TerrainDay || m_tileLayer.m_layerType == TileLayer.LayerType.TerrainNight)
                    strLayerFolder = m_tileLayer.m_mapProvider.ToString() + "\\" + m_tileLayer.m_layerType.ToString() + "\\";

                if (m_strPath == null)
                    m_strPath = Path.GetTempPath();

                if (!m_strPath.EndsWith("\\"))
                    m_strPathWithBackslash = m_strPath + "\\" + strLayerFolder;
                else
                    m_strPathWithBackslash = m_strPath + strLayerFolder;
            }
        }

        internal string CreateTileFilename(Tile tile)
        {
            return m_strPathWithBackslash + tile.m_zoom.ToString() + "\\_tilecache_" + tile.m_tileIndex_Y.ToString() + "_" + tile.m_tileIndex_X.ToString() + ".png";
        }

        public void AddTileBitmapToCache(Tile tile)
        {
            if (tile != null)
            {
                // Writes only tiles of this cache's layer type, and only when the layer has
                // m_bCacheImages set.
                if (tile.m_bitmap != null && tile.MapState == Tile.TileState.DownloadComplete && tile.MapType == m_layerType)
                {
                    if (m_tileLayer != null && m_tileLayer.m_bCacheImages)
                    {
                        string filenameFull = CreateTileFilename(tile);
                        FileStream fileStream = null;

                        try
                        {
                            lock (tile.m_syncBitmap)
                            {
                                if (tile.m_bitmap != null && m_strLastFetchFailedPath != m_strPathWithBackslash)
                                {
                                    int tryCount = 0;
                                    bool createdFolder = false;
                                    while (tryCount < 20)
                                    {
                                        try
                                        {
                                            if (createdFolder == false)
                                            {
                                                string folderPath = Path.GetDirectoryName(filenameFull);
                                                if (!Directory.Exists(folderPath))
                                                {
                                                    Directory.CreateDirectory(folderPath);
                                                }
                                                createdFolder = true;
                                            }

                                            // Creates or truncates the file; the bitmap is
                                            // written below, after the retries.
                                            fileStream = new FileStream(filenameFull, FileMode.Create, FileAccess.Write, FileShare.None);
                                            break;
                                        }
                                        catch (Exception)
                                        {
                                            if (fileStream != null)
                                            {
                                                fileStream.Dispose();
                                                fileStream = null;
                                            }

                                            ChartTools.Sleep(50);
                                            tryCount++;
                                        }
                                    }

                                    if (fileStream == null)
                                        throw new FileNotFoundException("Cannot add tile to cache");

                                    tile.m_bitmap.Save(fileStream, BitmapSaveFormat.Png);
                                    fileStream.Flush();
                                    fileStream.Close();
                                    fileStream = null;
                                    m_strLastFetchFailedPath = null;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Records the failing path so later writes skip it until the path
                            // changes. The chart is then told to ask for a new folder.
                            m_strLastFetchFailedPath = m_strPathWithBackslash;
                            if (m_tileLayer != null)
                            {
                                if (m_tileLayer.m_chart.IsValidRef(false)) { m_tileLayer.m_chart.HandleChartMessage(MessageSeverity.Information, MessageType.SaveToFileFailed, m_tileLayer, "Could not save map tile to cache. Please update cache folder.", ex.StackTrace, false, ex); }
                            }
                        }
                        finally
                        {
                            if (fileStream != null)
                                fileStream.Close();
                        }
                    }
                }
            }
        }

        public bool GetTileBitmapFromCache(Tile tile)
        {
            if (m_layerType == tile.MapType && m_tileLayer != null)
            {
                if (!m_tileLayer.m_bCacheImages)
                    return false;

                string filenameFull = CreateTileFilename(tile);
                // A missing file returns false at once without retrying. The retry loop is only
                // for files that exist but are locked.
                if (!File.Exists(filenameFull))
                    return false;

				Exception lastEx = null;
				int iCount = 0;
                const int iDelayTime = 50;
                const int maxLoopCount = 20;
				// Up to 20 tries, 50 ms apart, for files still open in FileShare.None by a writer.
				while (iCount < maxLoopCount) // retry up to 20 times
                {
                    FileStream fileStream = null;
					try
					{
                        fileStream = new FileStream(filenameFull, FileMode.Open, FileAccess.Read, System.IO.FileShare.Read);
                        if (fileStream != null)
                        {
							lock (tile.m_syncBitmap)
							{
								// The old bitmap is released under the tile's lock. The new one is
								// assigned outside it.
								tile.StopDownloading(false);
								tile.m_bUpdateBitmap = true;
							}

						    tile.m_bitmap = new BitmapDataWpf(fileStream);

						    fileStream.Close();
						    fileStream = null;

							if (lastEx != null) // don't log normal cache reading
							{
                                DebugStats.LogTime("{0} tile cache read succeeded, retry count:{1} fail: {2}",
                                    new object[] { DateTime.Now.ToString(), iCount.ToString(), lastEx.ToString() });
							}

						    return true;
                        }
					}
					catch (Exception ex)
					{
						// Clean up
						if (fileStream != null)
						{
							fileStream.Close();
							fileStream = null;
						}

                        if (ex is System.IO.FileNotFoundException || ex is System.IO.DirectoryNotFoundException)
                            break;

						tile.StopDownloading(true);
						tile.m_bUpdateBitmap = true;

						ChartTools.Sleep(iDelayTime);
						lastEx = ex;
						iCount++;
					}
                }
            }

            return false;
        }

        internal DateTime GetTileLastWriteTimeUTC(Tile tile)
        {
            lock (tile.m_syncBitmap)
            {
                // The lock keeps this from reading the timestamp while this process is writing the
                // tile. A missing file returns the 1601-01-01 UTC default rather than throwing.
                return File.GetLastWriteTimeUtc(CreateTileFilename(tile));
            }
        }

        /// <summary>
        /// Returns true only when the owner actually changes. Layer type is then taken from the new
        /// owner's layer. The file path is not rebuilt.
        /// </summary>
        internal bool SetOwner(TileDataHandler ownerNode)
        {
            if (ownerNode != null)
            {
                if (m_tileProvider != ownerNode)
                {
                    m_tileProvider = ownerNode;

                    SetChartAndTileLayerFromOwner();

                    if (m_tileLayer != null)
                        m_layerType = m_tileLayer.m_layerType;

                    return true;
                }
            }
            return false;
        }
    }
}
