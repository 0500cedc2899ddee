using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization;
using System.Threading;

using ElvaRo.WPF.Charting.Diag;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.Charting.Maps
{
    /// <summary>
    /// Writes every tile of a lon/lat box over a zoom range into a folder, in batches of at most
    /// m_iFetchFileMaxCount, on its own thread. Files already present are counted as fetched and
    /// skipped.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(ElvaRo.WPF.Charting.TypeConverters.GeneralTypeConverter))]
    [Description("Class to write certain map area and zoom levels to file system folder.")]
    public class TileCacheWriter : IChartNode, IChartNodeInt
    {
        /// <summary>
        /// Non-serialized fields are not restored on deserialization, so this puts back the same
        /// defaults the field initializers give. The cache folder becomes empty and no timer is
        /// created.
        /// </summary>
        [OnDeserialized()]
        protected void OnDeserialized(StreamingContext context)
        {
            m_strCacheFolder = "";
            m_listRequestedTiles = new List<Tile>(1000);
            m_iTimeOut = 1000;
            m_iServerNumber = 1;

            m_dLonMin = -180;
            m_dLonMax = 180;
            m_dLatMin = -90;
            m_dLatMax = 90;
            m_iStartZoomLevel = 1;
            m_iEndZoomLevel = 1;

            m_iFetchFileMaxCount = 100;
            // This is the latitude at which Web Mercator y reaches pi, about 85.05 degrees. Tiles
            // do not cover latitudes beyond it.
            MaxAbsoluteYValue = MathRoutines.RadiansAsDegrees(Math.Atan(Math.Sinh(Math.PI)));
        }

        [NonSerialized]
        private bool m_bRunning;

        [NonSerialized]
        private ManualResetEvent m_eventWaitForRequestStart;

        [NonSerialized]
        private Thread m_threadReader;

        [NonSerialized]
        private TileLayer.LayerType m_layerType;

        [NonSerialized]
        private string m_strLastFetchFailedPath;

        [NonSerialized]
        private string m_strPathWithBackslash;

        [NonSerialized]
        private double m_dProgress;

        [NonSerialized]
        private int m_iTotalTileCount;

        [NonSerialized]
        private int m_iFetchedTileCount;

        [NonSerialized]
        private int m_iCurrentZoomLevel;

        [NonSerialized]
        private int m_iNextTileX;

        [NonSerialized]
        private int m_iNextTileY;

        [NonSerialized]
        private System.Threading.Timer m_timer;
        
        [NonSerialized]
        private string m_strCacheFolder = "";

        [NonSerialized]
        private List<Tile> m_listRequestedTiles = new List<Tile>(1000);

        [NonSerialized]
        private int m_iTimeOut = 1000;

        [NonSerialized]
        internal int m_iServerNumber = 1;

        [NonSerialized]
        private double m_dLonMin = -180;

        [NonSerialized]
        private double m_dLonMax = 180;

        [NonSerialized]
        private double m_dLatMin = -90;

        [NonSerialized]
        private double m_dLatMax = 90;

        [NonSerialized]
        private int m_iStartZoomLevel = 1;

        [NonSerialized]
        private int m_iEndZoomLevel = 1;

        [NonSerialized]
        private int m_iFetchFileMaxCount = 100;

        /// <summary>
        /// This is the highest latitude the tile grid covers. StartWriting clamps the requested box
        /// to plus or minus this value.
        /// </summary>
        [NonSerialized]
        private double MaxAbsoluteYValue = MathRoutines.RadiansAsDegrees(Math.Atan(Math.Sinh(Math.PI)));

        [Description("Occurs during tile fetching.")]
        [field: NonSerialized]
        public virtual event TileFetchProgressEventHandler Progress;

        [Description("The delegate to use for handlers that receive the TileFetchProgress event.")]
        public delegate void TileFetchProgressEventHandler(object sender, TileFetchProgressEventArgs e);

        public TileCacheWriter()
        {
        }

        public TileCacheWriter(string cacheFolder)
        {
            m_strCacheFolder = cacheFolder;
            // The folder is stored with a trailing backslash. GetDirectoryName below uses the raw
            // argument, so for "C:\maps" without a trailing separator it yields "C:\" rather than
            // the cache folder itself.
            if (!m_strCacheFolder.EndsWith("\\"))
                m_strCacheFolder += "\\";

            string folderPath = System.IO.Path.GetDirectoryName(cacheFolder);
            if (!System.IO.Directory.Exists(folderPath))
            {
                System.IO.Directory.CreateDirectory(folderPath);
            }

            // The timer is created stopped. It is armed only through RestartFetchingTimer and acts
            // as a watchdog: if no tile reports back within 5 s, the next batch is requested
            // anyway.
            m_timer = new System.Threading.Timer(m_timerRestartFetching);
        }

        private void m_timerRestartFetching(object o)
        {
            // Disarm the timer first so a new batch does not trigger a second timeout while it is
            // being queued.
            StopFetchingTimer();

            RequestNewTiles();
        }

        private void StopFetchingTimer()
        {
            // A due time of Infinite stops the timer. The period argument has no effect then.
            if (m_timer != null)
                m_timer.Change(System.Threading.Timeout.Infinite, 5000);
        }

        private void RestartFetchingTimer()
        {
            m_timer.Change(5000, 5000);
        }

        /// <summary>
        /// Returns false, without starting, for layer types other than Satellite and Terrain. Any
        /// earlier run is stopped first in either case.
        /// </summary>
        public bool StartWriting(double dLonMin, double dLonMax, double dLatMin, double dLatMax, int startZoomLevel, int endZoomLevel, TileLayer.LayerType layerType)
        {
            StopWriting();

            if (layerType != TileLayer.LayerType.Satellite && layerType != TileLayer.LayerType.TerrainDay)
                return false;

            if (m_timer == null)
                m_timer = new System.Threading.Timer(m_timerRestartFetching);

            // m_strCacheFolder already ends in a backslash, so this path contains a doubled
            // separator. Windows accepts it. The tile file name is built from this string.
            m_strPathWithBackslash = m_strCacheFolder + "\\HERE\\" + layerType.ToString() + "\\";
            m_layerType = layerType;

            // The bounds may be passed in either order. Min/max normalises them before clamping.
            m_dLatMin = Math.Min(dLatMin, dLatMax);
            m_dLatMax = Math.Max(dLatMin, dLatMax);
            m_dLonMin = Math.Min(dLonMin, dLonMax);
            m_dLonMax = Math.Max(dLonMin, dLonMax);

            if (m_dLatMin < -MaxAbsoluteYValue)
                m_dLatMin = -(MaxAbsoluteYValue + 0.01);

            if (MaxAbsoluteYValue < m_dLatMax)
                m_dLatMax = MaxAbsoluteYValue;

            if (m_dLonMin < -180)
                m_dLonMin = -180.0;

            if (180 < m_dLonMax)
                m_dLonMax = 180.0;

            m_iStartZoomLevel = Math.Min(startZoomLevel, endZoomLevel);
            m_iEndZoomLevel = Math.Max(startZoomLevel, endZoomLevel);

            if (m_iStartZoomLevel < 0)
                m_iStartZoomLevel = 0;

            // Zoom is clamped to 0..23.
            if (23 < m_iEndZoomLevel)
                m_iEndZoomLevel = 23;

            m_iCurrentZoomLevel = m_iStartZoomLevel;

            m_listRequestedTiles.Clear();
            // Queues the first batch before the thread starts, so the thread's first wake finds
            // work.
            AddNewTilesFetchList(true);

            // The total counts every tile of each whole zoom level, not just the selected box. For
            // zoom 1..2 with 2 and 4 tiles per side, that is 4 + 16 = 20. Progress computed from
            // it therefore stays below 100 % for a partial area.
            m_iTotalTileCount = CalculateTileCount(m_iStartZoomLevel, m_iEndZoomLevel);
            m_iFetchedTileCount = 0;

            StartReaderThread();

            // The event must be set after StartReaderThread, because that method creates a new,
            // unsignalled event.
            m_eventWaitForRequestStart.Set();

            return true;
        }

        public void StopWriting()
        {
            // Clearing the flag and then setting the event wakes the reader thread so it leaves
            // its loop. A pending timer callback is also cancelled.
            m_bRunning = false;

            StopFetchingTimer();

            if (m_eventWaitForRequestStart != null)
            {
                m_eventWaitForRequestStart.Set();
            }
        }

        /// <summary>
        /// For each zoom level this adds MaxTileCount squared. The selected area does not enter
        /// into it.
        /// </summary>
        private int CalculateTileCount(int startZoomLevel, int endZoomLevel)
        {
            int count = 0;
            for (int iZoomLevel = startZoomLevel; iZoomLevel <= endZoomLevel; iZoomLevel++)
            {
                int iTileCount = Tile.MaxTileCount(iZoomLevel);
                count += iTileCount * iTileCount;
            }

            return count;
        }

        /// <summary>
        /// Fills m_listRequestedTiles up to m_iFetchFileMaxCount. It walks X columns, and Y inside
        /// each column, from the box's top-left tile to its bottom-right tile, then moves on to the
        /// next zoom. The cursor m_iNextTileX/Y carries the position over between calls.
        /// </summary>
        private void AddNewTilesFetchList(bool freshStart)
        {
            // Top-left uses (lonMin, latMax) because tile Y grows southward.
            PointInt p1 = Tile.WorldToTilePos(m_dLonMin, m_dLatMax, m_iCurrentZoomLevel);
            PointInt p2 = Tile.WorldToTilePos(m_dLonMax, m_dLatMin, m_iCurrentZoomLevel);

            // WorldToTilePos can return one past the last index at the right or bottom edge, for
            // example at lon 180. The end tile is clipped to the grid.
            int max = Tile.MaxTileCount(m_iCurrentZoomLevel) - 1;

            if (max < p2.X)
                p2.X = max;

            if (max < p2.Y)
                p2.Y = max;

            // With freshStart false, the cursor from the previous batch is kept.
            if (freshStart)
            {
                m_iNextTileX = p1.X;
                m_iNextTileY = p1.Y;
            }

            int count = 0;

            if (m_iCurrentZoomLevel <= m_iEndZoomLevel)
            {
                count = AddFreshTilesToRequestList(p1.Y, p2.X, p2.Y);
            }
            else
            {
                m_dProgress = 1.0;

                bool cancel = false;
                if (Progress != null)
                {
                    TileFetchProgressEventArgs progressArgs = new TileFetchProgressEventArgs();
                    progressArgs.Cancel = cancel;
                    progressArgs.Percentage = m_dProgress * 100;
                    Progress(this, progressArgs);
                    cancel = progressArgs.Cancel;
                }

                // Past the last zoom, the run stops whatever the handler sets Cancel to.
                m_bRunning = false;

                if (!m_bRunning)
                {
                    m_eventWaitForRequestStart.Set();
                }

                return;
            }

            while (count < m_iFetchFileMaxCount && m_iCurrentZoomLevel <= m_iEndZoomLevel)
            {
                // The cursor has reached the last tile of this zoom level, so move to the next
                // level and reset the cursor to its top-left tile.
                if (p2.X <= m_iNextTileX && p2.Y <= m_iNextTileY)
                {
                    m_iCurrentZoomLevel++;

                    if (m_iCurrentZoomLevel <= m_iEndZoomLevel)
                    {
                        p1 = Tile.WorldToTilePos(m_dLonMin, m_dLatMax, m_iCurrentZoomLevel);
                        p2 = Tile.WorldToTilePos(m_dLonMax, m_dLatMin, m_iCurrentZoomLevel);
                    }
                    else
                        return;

                    m_iNextTileX = p1.X;
                    m_iNextTileY = p1.Y;

                    max = Tile.MaxTileCount(m_iCurrentZoomLevel) - 1;

                    if (max < p2.X)
                        p2.X = max;

                    if (max < p2.Y)
                        p2.Y = max;
                }

                count = AddFreshTilesToRequestList(p1.Y, p2.X, p2.Y);
            }
        }

        /// <summary>
        /// Appends tiles from the cursor up to (endX, endY) until the list holds
        /// m_iFetchFileMaxCount. Columns after the first start again at startY. The count returned
        /// includes tiles already in the list.
        /// </summary>
        private int AddFreshTilesToRequestList(int startY, int endX, int endY)
        {
            int count = m_listRequestedTiles.Count;

            DateTime myNow = DateTime.Now;
            bool breakAll = false;
            lock (m_listRequestedTiles)
            {
                for (int i = m_iNextTileX; i <= endX; i++)
                {
                    for (int j = m_iNextTileY; j <= endY; j++)
                    {
                        Tile tile = new Tile(this, 1, myNow, i, j, m_iCurrentZoomLevel, m_layerType);
                        m_listRequestedTiles.Add(tile);

                        count++;

                        if (m_iFetchFileMaxCount <= count)
                        {
                            // Resume at the next row of this same column on the next call. j + 1
                            // may exceed endY. The loop then moves to the next column, whose Y
                            // restarts at startY.
                            m_iNextTileY = j + 1;

                            breakAll = true;
                            break;
                        }
                    }

                    if (breakAll)
                    {
                        m_iNextTileX = i;
                        break;
                    }
                    else
                        m_iNextTileY = startY;
                }
            }

            if (!breakAll)
            {
                // When the batch ends without hitting the limit, the cursor is parked on the last
                // tile. The caller's end-of-level test then advances the zoom.
                m_iNextTileX = endX;
                m_iNextTileY = endY;
            }

            return count;
        }

        private void StartReaderThread()
        {
            m_bRunning = true;
            // A new event is created for each start, so the thread from an earlier run keeps
            // waiting on the old one.
            m_eventWaitForRequestStart = new ManualResetEvent(false);
            m_threadReader = new Thread(RequestTilesMainThread);
            m_threadReader.Name = "TileCacheWriterThread";

            m_threadReader.Start();
        }

        private void RequestTilesMainThread()
        {
            // Snapshot buffer. Tiles are processed outside the lock because requests and file
            // checks can be slow.
            List<Tile> tilesToRequest = new List<Tile>(m_iFetchFileMaxCount);

            while (m_bRunning)
            {
                m_eventWaitForRequestStart.WaitOne();

                if (!m_bRunning)
                    break;

                // Reset happens before the snapshot. A Set made during processing is not lost and
                // triggers another pass.
                m_eventWaitForRequestStart.Reset();

                lock (m_listRequestedTiles)
                {
                    if (m_listRequestedTiles.Count == 0)
                        continue;

                    tilesToRequest.Clear();
                    tilesToRequest.AddRange(m_listRequestedTiles);
                }

                for (int i = 0; i < tilesToRequest.Count; i++)
                {
                    Tile tile = tilesToRequest[i];
                    // Removed before the conditional re-add, so a tile requested again gets only
                    // one handler.
                    tile.TileReady -= tile_TileReady;

                    if (TileFromCache(tile))
                    {
                        tile.m_fetchStatus = Tile.FetchStatus.Fetched;
                        m_iFetchedTileCount++;

                        lock (m_listRequestedTiles)
                        {
                            m_listRequestedTiles.Remove(tile);
                        }
                    }
                    else
                    {
                        tile.TileReady += tile_TileReady;
                        // Each tile's timeout is staggered by 2 s per position in the batch. The
                        // 5th tile gets m_iTimeOut + 8000 ms.
                        tile.RequestForCacheWriter(this, m_iTimeOut + i * 2000, m_layerType);
                    }
                }

                lock(m_listRequestedTiles)
                {
                    if (m_listRequestedTiles.Count == 0)
                    {
                        // Every tile was already on disk, so the next batch is queued at once
                        // instead of waiting for the timer.
                        RequestNewTiles();
                        continue;
                    }
                    else
                        RestartFetchingTimer();
                }
            }
        }

        private void RequestNewTiles()
        {
            AddNewTilesFetchList(false);
            m_eventWaitForRequestStart.Set();
        }

        private bool TileFromCache(Tile tile)
        {
            // A file that merely exists counts as cached. Its content is not checked.
            return System.IO.File.Exists(CreateTileFilename(tile));
        }

        internal void tile_TileReady(object sender, TileDataReadyEventArgs e)
        {
            // Any response, success or failure, pushes the watchdog back by 5 s.
            RestartFetchingTimer();

            if (!m_bRunning)
            {
                e.Tile.TileReady -= tile_TileReady;
                return;
            }

            // A failed download stays in the list. Only the watchdog timeout then moves the run on
            // to the next batch.
            if (e.Tile.m_fetchStatus != Tile.FetchStatus.DownloadFailed)
            {
                e.Tile.m_fetchStatus = Tile.FetchStatus.Fetched;

                lock (m_listRequestedTiles)
                {
                    if (m_listRequestedTiles.Contains(e.Tile))
                        m_listRequestedTiles.Remove(e.Tile);

                    if (m_listRequestedTiles.Count == 0)
                        RequestNewTiles();
                    else
                        RestartFetchingTimer();
                }
            }
            else
            {
                RestartFetchingTimer();
            }

            AddTileBitmapToCache(e.Tile);
        }

        private void AddTileBitmapToCache(Tile tile)
        {
            // Only successfully fetched tiles with bitmap data are written. A cancelled or failed
            // tile is ignored.
            if (tile != null && tile.m_bitmapData != null && tile.m_fetchStatus == Tile.FetchStatus.Fetched)
            {
                System.IO.FileStream fileStream = null;
                string filenameFull = CreateTileFilename(tile);

                try
                {
                    lock (tile.m_bitmapLock)
                    {
                        // After one failure under the current path, no more writes are attempted
                        // until the path changes, because the catch records the path.
                        if (tile.m_bitmapData != null && m_strLastFetchFailedPath != m_strPathWithBackslash)
                        {
                            int tryCount = 0;
                            bool createdFolder = false;
                            // Retries up to 20 times, 50 ms apart, about 1 s in total, for a file
                            // held open by another writer or reader.
                            while (tryCount < 20)
                            {
                                try
                                {
                                    if (createdFolder == false)
                                    {
                                        string folderPath = System.IO.Path.GetDirectoryName(filenameFull);
                                        if (!System.IO.Directory.Exists(folderPath))
                                        {
                                            System.IO.Directory.CreateDirectory(folderPath);
                                        }
                                        createdFolder = true;
                                    }

                                    // FileMode.Create truncates an existing tile. FileShare.None
                                    // keeps readers out until the PNG is complete.
                                    fileStream = new System.IO.FileStream(filenameFull, FileMode.Create, FileAccess.Write, FileShare.None);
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

                            tile.m_bitmapData.Save(fileStream, BitmapSaveFormat.Png);
                            fileStream.Close();
                            fileStream = null;
                            m_strLastFetchFailedPath = null;

                            m_iFetchedTileCount++;
                            // Divides by the whole-level tile count from CalculateTileCount. A
                            // zero total gives Infinity or NaN here.
                            m_dProgress = m_iFetchedTileCount / (double)m_iTotalTileCount;

                            bool cancel = false;
                            if (Progress != null)
                            {
                                TileFetchProgressEventArgs progressArgs = new TileFetchProgressEventArgs();
                                progressArgs.Cancel = cancel;
                                progressArgs.Percentage = m_dProgress * 100;
                                Progress(this, progressArgs);
                                cancel = progressArgs.Cancel;
                            }

                            // Unlike the end-of-range check, here setting Cancel to true stops the
                            // run.
                            m_bRunning = !cancel;
                            if (!m_bRunning)
                            {
                                m_eventWaitForRequestStart.Set();
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    m_strLastFetchFailedPath = m_strPathWithBackslash;
                }
                finally
                {
                    if (fileStream != null)
                        fileStream.Close();
                }
            }
        }

        internal string CreateTileFilename(Tile tile)
        {
            // Layout: <layer path><zoom>\_tilecache_<Y>_<X>.png, with Y before X. TileDiskCache
            // builds the same layout, so the two share files.
            return m_strPathWithBackslash + tile.m_iZoomLevel.ToString() + "\\_tilecache_" + tile.m_iTileY.ToString() + "_" + tile.m_iTileX.ToString() + ".png";
        }

        void IChartNodeInt.OnPropertyChanged(object relayer, object source, uint flags, string param)
        {
        }

        bool IChartNodeInt.SetNewParent(IChartNodeInt ownerNode)
        {
            return false;
        }

        LightningChart IChartNodeInt.Chart
        {
            get { return null; }
        }

        IChartNodeInt IChartNodeInt.Parent
        {
            get { return null; }
        }
    }
}
