/*
 * Downloads map tiles for a clamped longitude/latitude box over a range of zoom levels and saves
 * each tile as a JPEG under a per-layer cache folder. StartWriting clamps the inputs, queues the
 * first batch of up to TILE_BATCH_COUNT tiles into the shared waiting list, and starts a worker
 * thread that a ManualResetEvent wakes. On each wake the thread skips tiles already on disk and
 * requests the rest asynchronously. OnReadyToLoad removes each arrived tile, writes it with
 * WriteFile and raises Progress. When the list empties, or when the 5-second timer fires because
 * nothing arrived, the next batch is queued and the thread is woken again, until every zoom level
 * is passed and 100 percent is reported.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.IO;
using System.Runtime.Serialization;


namespace ElvaRo.WPF.ChartingMVVM.Maps
{
	/// <summary>
	/// Class to write certain map area and zoom levels to file system folder.
	/// </summary>
	[Serializable]
	[Description("Class to write certain map area and zoom levels to file system folder.")]
	public class TileCacheWriter : IChartNode, IChartNodeInt, IDisposable
	{
		/// <summary>
		/// The delegate to use for handlers that receive the TileFetchProgress event.
		/// </summary>
		[Description("The delegate to use for handlers that receive the TileFetchProgress event.")]
		public delegate void TileFetchProgressEventHandler(object sender, TileFetchProgressEventArgs e);

		/// <summary>
		/// Milliseconds the writer waits for a tile to arrive before it queues the next batch and
		/// re-requests the tiles still waiting.
		/// </summary>
		private const int PROCTIMER_INTERVAL = 5000;
		private const int MAX_ZOOM_LEVEL = 23;

		[NonSerialized]
		private bool m_bProcRunning = false;
		[NonSerialized]
		private ManualResetEvent m_eThreadPause = null;
		[NonSerialized]
		private Thread m_tProc = null;
		[NonSerialized]
		private TileLayer.LayerType m_eLayerType;
		[NonSerialized]
		private string m_sLastLayerFolder;
		[NonSerialized]
		private string m_sLayerFolder;
		[NonSerialized]
		private double m_dPercentage = 0;
		[NonSerialized]
		private int m_iTotalTiles = 0;
		[NonSerialized]
		private int m_iDownloadedTiles = 0;
		[NonSerialized]
		private int m_iZoomLevelCurrent = 0;
		/// <summary>
		/// Column and row cursor within the current zoom level where the next batch resumes.
		/// </summary>
		[NonSerialized]
		private int m_iProcTileX = 0;
		[NonSerialized]
		private int m_iProcTileY = 0;
		[NonSerialized]
		private System.Threading.Timer m_aProcTimer;
		private bool m_bDisposed;
		[NonSerialized]
		private string m_sRootFolder = "";
		/// <summary>
		/// Tiles that are queued but not yet stored; the worker thread, the timer callback and tile
		/// callbacks all use it, so access locks on the list itself.
		/// </summary>
		[NonSerialized]
		private List<Tile> m_aWaitingTiles = new List<Tile>(1000);
		[NonSerialized]
		private int m_iQueueIndex = 1000;
		[NonSerialized]
		internal int m_iPriority = 1;
		[NonSerialized]
		private double m_dXLon = -180;
		[NonSerialized]
		private double m_dXLonTo = 180;
		[NonSerialized]
		private double m_dYLat = -90;
		[NonSerialized]
		private double m_dYLatTo = 90;
		[NonSerialized]
		private int m_iZoomLevelFrom = 1;
		[NonSerialized]
		private int m_iZoomLevelTo = 1;
		[NonSerialized]
		private int TILE_BATCH_COUNT = 100;
		/// <summary>
		/// atan(sinh(π)) is the Web Mercator latitude limit in radians; it goes through
		/// MathRoutines.RadiansAsDegrees and is then compared with latitudes in degrees in
		/// StartWriting.
		/// </summary>
		[NonSerialized]
		private double m_dLatLimitRad = MathRoutines.RadiansAsDegrees(Math.Atan(Math.Sinh(Math.PI)));

		/// <summary>
		/// Serialization skips NonSerialized fields and does not run their initializers, so they
		/// are reset here to the same defaults; the timer stays null until StartWriting recreates
		/// it.
		/// </summary>
		[OnDeserialized()]
		private void IDeserialize(StreamingContext context)
		{
			this.m_sRootFolder = "";
			this.m_aWaitingTiles = new List<Tile>(1000);
			this.m_iQueueIndex = 1000;
			this.m_iPriority = 1;
			this.m_dXLon = -180.0;
			this.m_dXLonTo = 180.0;
			this.m_dYLat = -90.0;
			this.m_dYLatTo = 90.0;
			this.m_iZoomLevelFrom = 1;
			this.m_iZoomLevelTo = 1;
			this.TILE_BATCH_COUNT = 100;
			this.m_dLatLimitRad = MathRoutines.RadiansAsDegrees(Math.Atan(Math.Sinh(Math.PI)));
		}


		/// <summary>
		/// Occurs during tile fetching.
		/// </summary>
		[Description("Occurs during tile fetching.")]
		public virtual event TileFetchProgressEventHandler Progress;


		/// <summary>
		/// Constructor.
		/// </summary>
		public TileCacheWriter()
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="cacheFolder">Cache folder.</param>
		public TileCacheWriter(string cacheFolder)
		{
			this.m_sRootFolder = cacheFolder;
			if(this.m_sRootFolder.EndsWith(@"\") == false)
				this.m_sRootFolder += @"\";

			// For "C:\maps\cache" the root becomes "C:\maps\cache\" but GetDirectoryName gives
			// "C:\maps", so only that folder is created here; WriteFile creates the layer and zoom
			// folders.
			string sFolder = Path.GetDirectoryName(cacheFolder);

			if(Directory.Exists(sFolder) == false) 
				Directory.CreateDirectory(sFolder);

			// A timer built with only a callback does not fire until Change is called on it.
			this.m_aProcTimer = new System.Threading.Timer(new TimerCallback(OnProcTimer));
		}

		private void OnProcTimer(Object state)
		{
			// Stopping first makes the timer act as one-shot; it fires again only after
			// StartProcTimer rearms it.
			StopProcTimer();
			ProcTimer_CallBack();
		}

		private void StopProcTimer()
		{
			if(m_aProcTimer != null)
				m_aProcTimer.Change(System.Threading.Timeout.Infinite, PROCTIMER_INTERVAL);
		}

		private void StartProcTimer()
		{
			// Each call restarts the countdown, so tiles that keep arriving keep postponing the
			// timeout.
			m_aProcTimer.Change(PROCTIMER_INTERVAL, PROCTIMER_INTERVAL);
		}

		/// <summary>
		/// Start writing a certain area and zoom levels of a map.
		/// </summary>
		/// <param name="dLonMin">Minimum longitude degrees.</param>
		/// <param name="dLonMax">Maximum longitude degrees.</param>
		/// <param name="dLatMin">Minimum latitude degrees.</param>
		/// <param name="dLatMax">Maximum latitude degrees.</param>
		/// <param name="startZoomLevel">Start zoom level.</param>
		/// <param name="endZoomLevel">End zoom level.</param>
		/// <param name="layerType">The map type to save.</param>
		/// <returns>true if passed valid arguments.</returns>
		public bool StartWriting(double dLonMin, double dLonMax, double dLatMin, double dLatMax, int startZoomLevel, int endZoomLevel, TileLayer.LayerType layerType)
		{
			// Halts any earlier run before its fields are replaced.
			this.StopWriting();

			if(layerType != TileLayer.LayerType.Satellite 
				&& layerType != TileLayer.LayerType.Street 
				&& layerType != TileLayer.LayerType.StreetNight
				&& layerType != TileLayer.LayerType.TerrainDay
				&& layerType != TileLayer.LayerType.TerrainNight
				)
				return false;

			// The timer is null after deserialization or Dispose.
			if(this.m_aProcTimer == null)
				this.m_aProcTimer = new System.Threading.Timer(new TimerCallback(OnProcTimer));

			this.m_sLayerFolder = this.m_sRootFolder + @"layer\" + layerType.ToString() + @"\";
			this.m_eLayerType = layerType;

			// Bounds are sorted so either argument order works. Latitude is then clamped to the
			// Mercator limit, with the south side set just past it, and longitude to ±180.
			this.m_dYLat = Math.Min(dLatMin, dLatMax);
			this.m_dYLatTo = Math.Max(dLatMin, dLatMax);
			this.m_dXLon = Math.Min(dLonMin, dLonMax);
			this.m_dXLonTo = Math.Max(dLonMin, dLonMax);
			if(this.m_dYLat < -this.m_dLatLimitRad)
				this.m_dYLat = -(this.m_dLatLimitRad + 0.01);
			if(this.m_dLatLimitRad < this.m_dYLatTo)
				this.m_dYLatTo = this.m_dLatLimitRad;
			if(this.m_dXLon < -180)
				this.m_dXLon = -180;
			if(180 < this.m_dXLonTo)
				this.m_dXLonTo = 180;

			// Example: start 25, end 3 gives levels 3 to 23.
			this.m_iZoomLevelFrom = Math.Min(startZoomLevel, endZoomLevel);
			this.m_iZoomLevelTo = Math.Max(startZoomLevel, endZoomLevel);
			if(this.m_iZoomLevelFrom < 0)
				this.m_iZoomLevelFrom = 0;
			if(MAX_ZOOM_LEVEL < this.m_iZoomLevelTo)
				this.m_iZoomLevelTo = MAX_ZOOM_LEVEL;

			this.m_iZoomLevelCurrent = this.m_iZoomLevelFrom;
			this.m_aWaitingTiles.Clear();

			// The first batch is queued before the thread exists; the thread starts working only
			// when the event is set below.
			this.UpdateProcTileValues(true);
			// The total counts whole-map tiles for each level, not only tiles in the box, and
			// Progress percentages are relative to it.
			this.m_iTotalTiles = this.CalculateTileCount(this.m_iZoomLevelFrom, this.m_iZoomLevelTo);
			this.m_iDownloadedTiles = 0;

			this.StartProc();
			this.m_eThreadPause.Set();
			return true;
		}

		/// <summary>
		/// Stop writing of a map.
		/// </summary>
		public void StopWriting()
		{
			// Setting the event wakes the worker so it sees the cleared flag and leaves its loop.
			this.m_bProcRunning = false;
			this.StopProcTimer();

			if(this.m_eThreadPause != null)
				this.m_eThreadPause.Set();
		}

		private int CalculateTileCount(int startZoomLevel, int endZoomLevel)
		{
			// Sums the square of each level's map width in tiles; widths 2 and 4 give 4 + 16 = 20.
			int iCounter = 0;
			for(int zl = startZoomLevel; zl <= endZoomLevel; zl++)
			{
				int iTmp = Tile.GetMapWidth_Tiles(zl);
				iCounter += (iTmp * iTmp);
			}

			return iCounter;
		}

		private void UpdateProcTileValues(bool bInitialize)
		{
			// The upper-left corner uses the west and north edges and the lower-right corner uses
			// the east and south edges; lower indices are clamped to the level's last index.
			PointInt ptUpper = Tile.GetTileIndexs(this.m_dXLon, this.m_dYLatTo, this.m_iZoomLevelCurrent);
			PointInt ptLower = Tile.GetTileIndexs(this.m_dXLonTo, this.m_dYLat, this.m_iZoomLevelCurrent);

			int iLimit = Tile.GetMapWidth_Tiles(this.m_iZoomLevelCurrent) - 1;
			if(iLimit < ptLower.X)
				ptLower.X = iLimit;
			if(iLimit < ptLower.Y)
				ptLower.Y = iLimit;

			// Only the first call puts the cursor at the upper corner; later calls resume where
			// the previous batch stopped.
			if(bInitialize)
			{
				this.m_iProcTileX = ptUpper.X;
				this.m_iProcTileY = ptUpper.Y;
			}

			int iCount = 0;
			// A current level past the end level means everything was queued, so 100 percent is
			// reported and the worker is stopped.
			if(this.m_iZoomLevelCurrent <= this.m_iZoomLevelTo)
				iCount = this.UpdateProcTileValues2(ptUpper.Y, ptLower);
			else
			{
				// Fraction 1.0, reported as 100; the cancel result is unused because the run ends
				// anyway.
				this.m_dPercentage = 100.0 * 0.01;
				bool bCancel = false;
				if(this.Progress != null)
				{
					TileFetchProgressEventArgs e = new TileFetchProgressEventArgs();
					e.Cancel = bCancel;
					e.Percentage = this.m_dPercentage * 100;
					this.Progress(this, e);
					bCancel = e.Cancel;
				}
				this.m_bProcRunning = false;
				if(this.m_bProcRunning == false)
					this.m_eThreadPause.Set();
				return;
			}

			// A cursor at or past the lower corner means the level is finished, so the next
			// level's corners and cursor are computed before filling continues.
			while(iCount < this.TILE_BATCH_COUNT && this.m_iZoomLevelCurrent <= this.m_iZoomLevelTo)
			{
				if(ptLower.X <= this.m_iProcTileX && ptLower.Y <= this.m_iProcTileY)
				{
					this.m_iZoomLevelCurrent++;
					if(this.m_iZoomLevelCurrent <= this.m_iZoomLevelTo)
					{
						ptUpper = Tile.GetTileIndexs(this.m_dXLon, this.m_dYLatTo, this.m_iZoomLevelCurrent);
						ptLower = Tile.GetTileIndexs(this.m_dXLonTo, this.m_dYLat, this.m_iZoomLevelCurrent);
						this.m_iProcTileX = ptUpper.X;
						this.m_iProcTileY = ptUpper.Y;
						iLimit = Tile.GetMapWidth_Tiles(this.m_iZoomLevelCurrent) - 1;
						if(iLimit < ptLower.X)
							ptLower.X = iLimit;
						if(iLimit < ptLower.Y)
							ptLower.Y = iLimit;
					}
					else
						break;
				}

				iCount = this.UpdateProcTileValues2(ptUpper.Y, ptLower);
			}
		}

		private int UpdateProcTileValues2(int tileUpper_Y, PointInt ptLower)
		{
			// The count starts at the tiles still waiting, so a batch only tops the list up to
			// TILE_BATCH_COUNT.
			int iCount = this.m_aWaitingTiles.Count;
			DateTime dtNow = DateTime.Now;

			bool bFull = false;
			lock(this.m_aWaitingTiles)
			{
				// Example: if the batch fills at column 5, row 7, the cursor becomes (5, 8); the
				// next call finishes column 5 from row 8, then starts column 6 at tileUpper_Y.
				for(int i = this.m_iProcTileX; i <= ptLower.X; i++)
				{
					for(int j = this.m_iProcTileY; j <= ptLower.Y; j++)
					{
						Tile tile = new Tile(this, 1, dtNow, i, j, this.m_iZoomLevelCurrent, this.m_eLayerType);
						this.m_aWaitingTiles.Add(tile);
						iCount++;
						if(this.TILE_BATCH_COUNT <= iCount)
						{
							this.m_iProcTileY = j + 1;
							bFull = true;
							break;
						}
					}

					if(bFull)
					{
						this.m_iProcTileX = i;
						break;
					}
					this.m_iProcTileY = tileUpper_Y;
				}
			}

			// The rest of the level fit, so the cursor is set to the lower corner, which the
			// caller treats as the level being done; a batch filling on the last tile leaves the
			// row one past it, which passes the same test.
			if(bFull == false)
			{
				this.m_iProcTileX = ptLower.X;
				this.m_iProcTileY = ptLower.Y;
			}

			return iCount;
		}

		private void StartProc()
		{
			this.m_bProcRunning = true;

			// The event starts unset, so the thread blocks until StartWriting sets it.
			this.m_eThreadPause = new ManualResetEvent(false);
			this.m_tProc = new Thread(new ThreadStart(Proc));
			this.m_tProc.Name = "TileCacheWriterThread";
			this.m_tProc.Start();
		}

		private void Proc()
		{
			List<Tile> aTilesTemp = new List<Tile>(TILE_BATCH_COUNT);
			while(this.m_bProcRunning)
			{
				this.m_eThreadPause.WaitOne();

				if(this.m_bProcRunning == false)
					break;

				// Reset after waking, so the next pass waits for a fresh Set from
				// ProcTimer_CallBack, StopWriting or a cancel.
				this.m_eThreadPause.Reset();

				// The snapshot is copied under the lock so cache checks and requests run without
				// holding it while callbacks remove tiles.
				List<Tile> aWaitingTiles = this.m_aWaitingTiles;
				lock(aWaitingTiles)
				{
					if(this.m_aWaitingTiles.Count == 0)
						continue;

					aTilesTemp.Clear();
					aTilesTemp.AddRange(this.m_aWaitingTiles);
				}

				for(int i = 0; i < aTilesTemp.Count; i++)
				{
					Tile tile = aTilesTemp[i];
					// The handler is removed first so a tile requested again on a later pass is
					// never subscribed twice.
					tile.TileDataReady -= new Tile.TileDataReadyHandler(OnReadyToLoad);
					// A cached tile counts as done with no download and no Progress event.
					if(CheckTileCache(tile))
					{
						tile.MapState = Tile.TileState.DownloadComplete;
						this.m_iDownloadedTiles++;

						aWaitingTiles = this.m_aWaitingTiles;
						lock(aWaitingTiles)
						{
							this.m_aWaitingTiles.Remove(tile);
						}
					}
					else
					{
						tile.TileDataReady += new Tile.TileDataReadyHandler(OnReadyToLoad);
						// The second argument grows by 2000 per position in the snapshot, starting
						// from m_iQueueIndex.
						tile.GetMapAsync(this, this.m_iQueueIndex + i * 2000, this.m_eLayerType);
					}
				}

				aWaitingTiles = this.m_aWaitingTiles;
				lock(aWaitingTiles)
				{
					// If every tile was cached, the next batch is queued and the event set at
					// once; otherwise the timer is armed as a timeout.
					if(this.m_aWaitingTiles.Count == 0)
					{
						this.ProcTimer_CallBack();
						continue;
					}

					StartProcTimer();
				}
			}
		}

		private void ProcTimer_CallBack()
		{
			// Queues more tiles from the saved cursor and wakes the worker, which then requests
			// every tile still waiting, including older ones.
			this.UpdateProcTileValues(false);
			this.m_eThreadPause.Set();
		}

		private bool CheckTileCache(Tile tile)
		{
			return File.Exists(this.GetCacheFileName(tile));
		}

		internal void OnReadyToLoad(object sender, TileDataReadyHandlerArgs e)
		{
			StartProcTimer();

			// After a stop or cancel, late tiles are detached and not written.
			if(this.m_bProcRunning == false)
			{
				e.m_tcMap.TileDataReady -= new Tile.TileDataReadyHandler(OnReadyToLoad);
				return;
			}

			// A tile in error stays in the list and is requested again on the worker's next pass.
			if(e.m_tcMap.MapState != Tile.TileState.Error)
			{
				e.m_tcMap.MapState = Tile.TileState.DownloadComplete;
				lock(this.m_aWaitingTiles)
				{
					if(this.m_aWaitingTiles.Contains(e.m_tcMap))
						this.m_aWaitingTiles.Remove(e.m_tcMap);
					if(this.m_aWaitingTiles.Count == 0)
						this.ProcTimer_CallBack();
					else
						StartProcTimer();
				}
			}
			else
				StartProcTimer();

			// Tiles in error also reach here, but WriteFile ignores any tile not in
			// DownloadComplete.
			this.WriteFile(e.m_tcMap);
		}

		private void WriteFile(Tile tile)
		{
			if(tile == null)
				return;
			if(tile.m_bitmap == null)
				return;
			if(tile.MapState != Tile.TileState.DownloadComplete)
				return;

			string tileFileName = this.GetCacheFileName(tile);

			FileStream fileStream = null;
			try
			{
				// The bitmap is checked again under the tile's lock because the earlier check ran
				// without it.
				lock(tile.m_syncBitmap)
				{
					if(tile.m_bitmap == null)
						return;

					// Writing happens only while m_sLastLayerFolder differs from the current
					// folder. An exception records the current folder, so later calls skip writing
					// until the layer folder changes; a success sets it back to null.
					if(this.m_sLastLayerFolder != this.m_sLayerFolder)
					{
						int iRetry = 0;
						bool bFolderCreated = false;
						// Opening with FileShare.None fails while another handle holds the file,
						// so it is retried up to 20 times with ChartTools.Sleep(50) between
						// attempts; the folder is created once.
						while(iRetry < 20)
						{
							try
							{
								if(bFolderCreated == false)
								{
									string tileFolderName = Path.GetDirectoryName(tileFileName);
									if(Directory.Exists(tileFolderName) == false) 
										Directory.CreateDirectory(tileFolderName);

									bFolderCreated = true;
								}
								fileStream = new FileStream(tileFileName, FileMode.Create, FileAccess.Write, FileShare.None);
								break;
							}
							catch(Exception)
							{
								if(fileStream != null)
								{
									fileStream.Dispose();
									fileStream = null;
								}
								ChartTools.Sleep(50);
								iRetry++;
							}
						}
						// The outer catch handles this throw.
						if(fileStream == null)
							throw new FileNotFoundException("Unable to write tile into cache folder.");

						tile.m_bitmap.Save(fileStream, ElvaRo.RenderingDefinitions.BitmapSaveFormat.Jpg);
						fileStream.Close();
						fileStream = null;
						this.m_sLastLayerFolder = null;

						this.m_iDownloadedTiles++;

						// Example: 37 of 340 gives 0.1088, reported as 10.88.
						this.m_dPercentage = (double)this.m_iDownloadedTiles / (double)this.m_iTotalTiles;

						bool bCancel = false;
						if(this.Progress != null)
						{
							TileFetchProgressEventArgs e = new TileFetchProgressEventArgs();
							e.Cancel = bCancel;
							e.Percentage = this.m_dPercentage * 100;
							this.Progress(this, e);
							bCancel = e.Cancel;
						}
						// A handler that sets Cancel ends the run and wakes the worker so it
						// exits.
						this.m_bProcRunning = bCancel == false;
						if(this.m_bProcRunning == false)
							this.m_eThreadPause.Set();
					}
				}
			}
			catch(Exception)
			{
				this.m_sLastLayerFolder = this.m_sLayerFolder;
			}
			finally
			{
				// Closes the stream if Save or the Progress event threw after the stream was
				// opened.
				if(fileStream != null)
					fileStream.Close();
			}
		}

		internal string GetCacheFileName(Tile tile)
		{
			// Example: root "C:\c\", Street, zoom 3, X 5, Y 2 gives "C:\c\layer\Street\3\2_5.jpg",
			// with the row before the column.
			return this.m_sLayerFolder + tile.m_zoom.ToString() + @"\" + tile.m_tileIndex_Y.ToString() + @"_" + tile.m_tileIndex_X.ToString() + @".jpg";
		}

		#region IChartNodeInt Members

		/// <summary>
		/// These members report no chart, no parent and no child calls.
		/// </summary>
		void IChartNodeInt.OnChartObjectPropertyChanged(object sender, object message, uint ui32Tag, string sComments)
		{
		}

		bool IChartNodeInt.IsCallFromChild(IChartNodeInt node)
		{
			return false;
		}

		LightningChart IChartNodeInt.Chart
		{
			get
			{
				return null;
			}
		}

		IChartNodeInt IChartNodeInt.Parent
		{
			get
			{
				return null;
			}
		}

		#endregion

		/// <summary>
		/// Resources are freed by this method.
		/// </summary>
		/// <param name="disposing">False if called from finalization.</param>
		protected virtual void Dispose(bool disposing)
		{
			// m_bDisposed makes repeated calls do nothing; the timer and event are disposed only
			// when disposing, but nulled in both paths.
			if(!this.m_bDisposed)
			{
				if(disposing)
				{
					if(this.m_aProcTimer != null)
						this.m_aProcTimer.Dispose();

					if(this.m_eThreadPause != null)
						this.m_eThreadPause.Dispose();
				}

				m_aProcTimer = null;
				m_eThreadPause = null;

				m_bDisposed = true;
			}
		}

		/// <summary>
		/// Resources are freed by this method. 
		/// </summary>
		public void Dispose() 
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
