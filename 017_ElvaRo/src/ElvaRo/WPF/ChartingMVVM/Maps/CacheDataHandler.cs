/*
 * Stores map tile images as PNG files in a disk cache and reads them back, with one instance per
 * TileDataHandler. Each constructor records the owning handler and runs Init, which builds
 * _baseFolder from the cache root; for Satellite and Mixed layers it adds a provider and
 * layer-type subfolder. GetTileFileName then appends zoom, x and y to that folder. SaveTileToFile
 * and LoadTileFromFile act only on tiles whose layer type equals _layerType, and only when the
 * parent layer has m_bCacheImages set; both retry file access up to 20 times. The tile's
 * m_saveToFileLock is taken around writes, around invalidating the temp stream before a load, and
 * around reading file times.
 */
using System;
using System.IO;

namespace ElvaRo.WPF.ChartingMVVM.Maps
{
    internal class CacheDataHandler : IDisposable
    {
        [NonSerialized]
        private string _baseFolder;

        [NonSerialized]
        private TileDataHandler _currentDataHandler;

        /// <summary>
        /// Saves and loads are accepted only for tiles of this layer type. It is copied from the
        /// parent layer, and TileDataHandler.AddRequest also overwrites it whenever that handler's
        /// queue is empty.
        /// </summary>
        [NonSerialized]
        internal TileLayer.LayerType _layerType;

        [NonSerialized]
        private TileLayer _parent;

        /// <summary>
        /// Holds the base folder of the last failed save. While it equals _baseFolder,
        /// SaveTileToFile writes nothing, until ResetDiskPaths produces a different _baseFolder; a
        /// successful save sets it back to null.
        /// </summary>
        private string _rememberSaveFolderLocation;

        /// <summary>
        /// Cache root. A constructor or TileDataHandler.updateTileDiskCacheSettings may replace it,
        /// and ResetDiskPaths must run afterwards for _baseFolder to follow the change.
        /// </summary>
        [NonSerialized]
        internal string _tempPath = System.IO.Path.GetTempPath();

        public CacheDataHandler()
        {
            Init();
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
            Dispose(true);
        }

        /// <summary>
        /// Only drops the references to the parent layer and handler; file streams are locals,
        /// closed within each call.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            _parent = null;
            _currentDataHandler = null;
        }

        /// <summary>
        /// Takes the layer type from the handler's parent layer when there is one, before Init
        /// computes the folders.
        /// </summary>
        public CacheDataHandler(TileDataHandler parentDataQueue)
        {
            _currentDataHandler = parentDataQueue;
            if (_currentDataHandler != null && _currentDataHandler._parent != null)
            {
                _layerType = _currentDataHandler._parent.m_layerType;
            }
            Init();
        }

        /// <summary>
        /// Same as above, but roots the cache at saveFolder; a null saveFolder is replaced by the
        /// system temp path in ResetDiskPaths.
        /// </summary>
        public CacheDataHandler(TileDataHandler parentDataQueue, string saveFolder)
        {
            _currentDataHandler = parentDataQueue;
            _tempPath = saveFolder;
            if (_currentDataHandler != null && _currentDataHandler._parent != null)
            {
                _layerType = _currentDataHandler._parent.m_layerType;
            }
            Init();
        }

        /// <summary>
        /// ResetDiskPaths adopts the handler's parent without further checks. ResetParent assigns
        /// it only when the parent's app and ChartEngine are present, so the parent may come from
        /// either step.
        /// </summary>
        private void Init()
        {
            ResetDiskPaths();
            ResetParent();
        }

        private void ResetParent()
        {
            if (_currentDataHandler != null && _currentDataHandler._parent != null && _currentDataHandler._parent._app != null && _currentDataHandler._parent._app.ChartEngine != null)
            {
                _parent = _currentDataHandler._parent;
            }
        }

        /// <summary>
        /// Builds _baseFolder. Example: with _tempPath "C:\Cache" and a Satellite layer, the
        /// missing trailing backslash is added, giving "C:\Cache\" + provider + "\Satellite\"; for
        /// other layer types the result is just "C:\Cache\". Returns without touching _baseFolder
        /// when no parent layer is known.
        /// </summary>
        internal void ResetDiskPaths()
        {
            if (_parent == null && _currentDataHandler != null)
            {
                _parent = _currentDataHandler._parent;
            }
            if (_parent == null)
            {
                return;
            }
            string platformSaveFolder = "";
            if (_parent.m_layerType == TileLayer.LayerType.Satellite || _parent.m_layerType == TileLayer.LayerType.Mixed)
            {
                platformSaveFolder = _parent.m_mapProvider.ToString() + "\\" + _parent.m_layerType.ToString() + "\\";
            }
            if (_tempPath == null)
            {
                _tempPath = System.IO.Path.GetTempPath();
            }
            if (!_tempPath.EndsWith("\\"))
            {
                _baseFolder = _tempPath + "\\" + platformSaveFolder;
            }
            else
            {
                _baseFolder = _tempPath + platformSaveFolder;
            }
        }

        /// <summary>
        /// Example: zoom 5, x 10, y 12 gives _baseFolder + "5\10\12.png"; the zoom and x folders
        /// are created on the first save.
        /// </summary>
        internal string GetTileFileName(Tile tile)
        {
            return this._baseFolder + tile.m_zoom.ToString() + "\\" + tile.m_x.ToString() + "\\" + tile.m_y.ToString() + ".png";
        }

        public void SaveTileToFile(Tile tile)
        {
            // Only valid tiles that have an image and match the handler's layer type are written,
            // and only while the parent layer caches images.
            bool layerOk = tile != null && tile.LastUsedImage != null && tile.m_tileState == Tile.TileState.TileStateValid && tile.m_layerType == _layerType;
            if (layerOk && _parent != null && _parent.m_bCacheImages)
            {
                string fileName = GetTileFileName(tile);
                FileStream fs = null;
                try
                {
                    // Holding the tile's lock keeps LoadTileFromFile's stream invalidation and
                    // GetTileLastWriteTimeUtc from running in the middle of the write.
                    lock (tile.m_saveToFileLock)
                    {
                        if (tile.LastUsedImage != null && _rememberSaveFolderLocation != _baseFolder)
                        {
                            int retryCount = 0;
                            bool directoryNameOk = false;
                            // Makes up to 20 attempts, with a ChartTools.Sleep(50) pause after
                            // each failure. The directory is created once; later attempts only
                            // retry opening the file, which fails while LoadTileFromFile has it
                            // open, because readers share only reading.
                            while (retryCount < 20)
                            {
                                try
                                {
                                    if (!directoryNameOk)
                                    {
                                        string path = System.IO.Path.GetDirectoryName(fileName);
                                        if (!Directory.Exists(path))
                                        {
                                            Directory.CreateDirectory(path);
                                        }
                                        directoryNameOk = true;
                                    }
                                    fs = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None);
                                    break;
                                }
                                catch (Exception)
                                {
                                    if (fs != null)
                                    {
                                        fs.Dispose();
                                        fs = null;
                                    }
                                    ChartTools.Sleep(50);
                                    retryCount += 1;
                                }
                            }
                            // After 20 failures the thrown exception reaches the outer catch,
                            // which blocks this folder and reports the failure.
                            if (fs == null)
                            {
                                throw new FileNotFoundException("File not found. Check the TileImageDiskCacheFolder");
                            }
                            tile.LastUsedImage.Save(fs, ElvaRo.RenderingDefinitions.BitmapSaveFormat.Png);
                            fs.Flush();
                            fs.Close();
                            fs = null;
                            _rememberSaveFolderLocation = null;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Marks the current folder as failed so later saves skip it. The report is
                    // sent only when Application.OkToView allows.
                    _rememberSaveFolderLocation = _baseFolder;
                    if (_parent != null && Application.OkToView(_parent.OwnerChart, false))
                    {
                        _parent.OwnerChart.ReportMessage(MessageSeverity.Information, MessageType.SaveToFileFailed, _parent, "Tile cache image not saved (fail). ", ex.StackTrace, false, ex);
                    }
                }
                finally
                {
                    if (fs != null)
                    {
                        fs.Close();
                    }
                }
            }
        }

        public bool LoadTileFromFile(Tile tile)
        {
            // Returns false for another layer type, no parent, caching turned off, or no file.
            if (_layerType == tile.m_layerType && _parent != null)
            {
                if (!_parent.m_bCacheImages)
                {
                    return false;
                }
                string fileName = GetTileFileName(tile);
                if (!File.Exists(fileName))
                {
                    return false;
                }
                Exception ex = null;
                int retryCount = 0;
                // A writer holds the file with FileShare.None, so opening can fail briefly. Up to
                // 20 attempts are made, but a vanished file or folder ends the loop at once.
                while (retryCount < 20)
                {
                    FileStream fs = null;
                    try
                    {
                        fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                        if (fs != null)
                        {
                            // The temp stream is invalidated under the tile's lock before the new
                            // image replaces LastUsedImage.
                            lock (tile.m_saveToFileLock)
                            {
                                tile.InvalidateTempStream(false);
                                tile.m_tempStreamInvalidated = true;
                            }
                            tile.LastUsedImage = new LcImage(fs);
                            fs.Close();
                            fs = null;
                            // ex is set only after a failed attempt, so a load that succeeds on
                            // the first try is not logged.
                            if (ex != null)
                            {
                                DebugLogger.WriteLine("[{0}] Load tile from file (after {1} retries). {2}", DateTime.Now.ToString(), retryCount.ToString(), ex.ToString());
                            }
                            return true;
                        }
                    }
                    catch (Exception ex2)
                    {
                        if (fs != null)
                        {
                            fs.Close();
                            fs = null;
                        }
                        if (ex2 is FileNotFoundException || ex2 is DirectoryNotFoundException)
                        {
                            break;
                        }
                        tile.InvalidateTempStream(true);
                        tile.m_tempStreamInvalidated = true;
                        ChartTools.Sleep(50);
                        ex = ex2;
                        retryCount += 1;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Locked so the time is not read in the middle of SaveTileToFile.
        /// TileDataHandler.LoadTileFromFile checks this time before loading.
        /// </summary>
        internal DateTime GetTileLastWriteTimeUtc(Tile tile)
        {
            lock (tile.m_saveToFileLock)
            {
                return File.GetLastWriteTimeUtc(GetTileFileName(tile));
            }
        }

        /// <summary>
        /// Returns true only for a different non-null handler. The layer type is then taken from
        /// _parent, which ResetParent may leave unchanged.
        /// </summary>
        internal bool setParentDataQueue(TileDataHandler op)
        {
            if (op != null && _currentDataHandler != op)
            {
                _currentDataHandler = op;
                ResetParent();
                if (_parent != null)
                {
                    _layerType = _parent.m_layerType;
                }
                return true;
            }
            return false;
        }

        private static object _tileCacheStaticLock = new object();
    }
}
