/*
 * Maps each tile to a file path built from a cache root, a per-layer subfolder, and the tile's
 * zoom, Y and X indices, then creates or reads those files with up to 20 attempts spaced 50 ms
 * apart. A TileBasedMap supplies the layer and its type, and Init must run before any path is
 * built. Saving and loading are both skipped unless the layer's m_bCacheImages flag is on and the
 * tile's MapType matches the cached layer type.
 */
using System;
using System.IO;
using System.Linq;
using System.Diagnostics;
using MessageSeverity = ElvaRo.WPF.BindableCharting.MessageSeverity;

namespace ElvaRo.WinForms.Charting.Maps
{
    /// <summary>
    /// Handles caching of tile images, so that each image is downloaded only once from servers.
    /// </summary>
    internal class TileCache : IDisposable
    {
		[NonSerialized]
		internal string m_cacheRoot = Path.GetTempPath();
		[NonSerialized]
		string m_layerPath;
		[NonSerialized]
		TileBasedMap m_tileBasedMap;

        [NonSerialized]
        internal TileLayer.LayerType m_layerType;
		[NonSerialized]
		TileLayer m_layer;
		string lastSetFilePath;

		static object syncRoot = new object();

		public TileCache()
		{
			Init();
		}

		public void Dispose()
		{
			System.GC.SuppressFinalize(this);
			Dispose(true);
		}

		protected virtual void Dispose(bool disposing) 
		{
			m_layer = null;
			m_tileBasedMap = null;
		}

		public TileCache(TileBasedMap tileBasedMap)
		{
			m_tileBasedMap = tileBasedMap;
			if (m_tileBasedMap != null && m_tileBasedMap.m_tileLayer != null)
			{
				m_layerType = m_tileBasedMap.m_tileLayer.m_layerType;
			}
			Init();
		}

		public TileCache(TileBasedMap tileBasedMap, string cacheRoot)
		{
			m_tileBasedMap = tileBasedMap;
			m_cacheRoot = cacheRoot;
			if (m_tileBasedMap != null && m_tileBasedMap.m_tileLayer != null)
			{
				m_layerType = m_tileBasedMap.m_tileLayer.m_layerType;
			}
			Init();
		}

		private void Init()
		{
			InitPath();
			InitLayer();
		}

		/// <summary>
		/// Sets m_layer only when the map's layer has an owner with a parent view; otherwise
		/// m_layer keeps whatever InitPath assigned.
		/// </summary>
		private void InitLayer()
		{
			if (m_tileBasedMap != null && m_tileBasedMap.m_tileLayer != null &&
				m_tileBasedMap.m_tileLayer.m_owner != null && m_tileBasedMap.m_tileLayer.m_owner.m_parentView != null)
			{
				m_layer = m_tileBasedMap.m_tileLayer;
			}
		}

		/// <summary>
		/// Only Satellite layers and layers of type value 0 get a "provider\type\" subfolder; any
		/// other type stores tiles directly under the cache root. For example, a root of "C:\tmp"
		/// gains a trailing backslash, so the result is "C:\tmp\" followed by that subfolder.
		/// </summary>
		internal void InitPath()
		{
			if (m_layer == null && m_tileBasedMap != null)
			{
				m_layer = m_tileBasedMap.m_tileLayer;
			}
			if (m_layer != null)
			{
				string layerSubFolder = "";

				if (m_layer.m_layerType == TileLayer.LayerType.Satellite || m_layer.m_layerType == 0)
				{
					layerSubFolder = m_layer.m_mapProvider.ToString() + @"\" + m_layer.m_layerType.ToString() + @"\";
				}

				if (m_cacheRoot == null)
				{
					m_cacheRoot = Path.GetTempPath();
				}
				if (!m_cacheRoot.EndsWith(@"\")) 
				{
					m_layerPath = m_cacheRoot + @"\" + layerSubFolder;
				}
				else
				{
					m_layerPath = m_cacheRoot + layerSubFolder;
				}
			}
		}


		/// <summary>
		/// The file name is m_layerPath followed by zoom/Y/X.jpg. For example, zoom 3, Y 5 and X 2
		/// give "&lt;layer path&gt;3/5/2.jpg". Separators mix "\" from InitPath with "/" here.
		/// </summary>
		internal string GetTileFileName(Tile tile)
		{
			return m_layerPath + tile.m_zoom.ToString() + "/" + tile.m_tileIndex_Y.ToString() + "/" + tile.m_tileIndex_X.ToString() + ".jpg";
		}

		public void SaveTile(Tile tile)
		{
			if (tile != null && tile.m_bitmap != null && tile.MapState == Tile.TileState.Ready &&
				tile.MapType == m_layerType && m_layer != null && m_layer.m_bCacheImages)
			{
				string path = GetTileFileName(tile);

				FileStream stream = null;
				try
				{
					lock (tile.m_syncBitmap)
					{
						// lastSetFilePath is set to m_layerPath when a save fails, so later saves
						// to the same layer path are skipped. It is cleared only after a
						// successful save.
						if (tile.m_bitmap != null && lastSetFilePath != m_layerPath)
						{
							int attempts = 0;
							bool dirOK = false;
							while (attempts < 20)
							{
								try
								{
									if (!dirOK)
									{
										string dirPath = Path.GetDirectoryName(path);
										if (!Directory.Exists(dirPath))
										{
											Directory.CreateDirectory(dirPath);
										}
										dirOK = true;
									}
									// This retry loop creates the directory at most once, then
									// keeps retrying only the file open. After 20 failures the
									// stream is still null.
									stream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None);
									break;
								}
								catch (Exception)
								{
									if (stream != null)
									{
										stream.Dispose();
										stream = null;
									}
									ElvaRo.WinForms.Charting.ChartTools.WaitMillis(50);
									attempts++;
								}
							}

							if (stream == null)
							{
								throw new FileNotFoundException("TileCache: Could not create file to for taking the" +
									"tile image.");
							}

							stream.Flush();
							stream.Close();
							stream = null;
							lastSetFilePath = null;
						}
					}
				}
				catch (Exception ex)
				{
					// Trace output happens only when tracing is enabled for the parent chart.
					lastSetFilePath = m_layerPath;
					if (m_layer != null && TraceHelper.IsTraceOn(m_layer.parentChart, false))
					{
						m_layer.parentChart.trace(MessageSeverity.Information, MessageType.SaveToFileFailed, m_layer, "SaveTile Failed", ex.StackTrace, false, ex);						
					}
				}
				finally
				{
					if (stream != null)
					{
						stream.Close();
					}
				}
			}
		}

		/// <summary>
		/// Reads tile image (if available) from the disk cache.
		/// </summary>
		public bool LoadTile(Tile tile)
		{
			// Returns false when the type does not match, m_layer is null, caching is off, or the
			// file is missing. It returns true as soon as one read succeeds.
			if (m_layerType == tile.MapType && m_layer != null)
			{
				if (!m_layer.m_bCacheImages)
				{
					return false;
				}

				string path = GetTileFileName(tile);	
				if (!File.Exists(path))
				{
					return false;
				}

				Exception ex = null;
				for (int attempts = 0; attempts < 20; attempts++)
				{
					FileStream stream = null;
					try
					{
						stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
						if (stream != null) 
						{
							lock (tile.m_syncBitmap)
							{
								// The old image is released under the tile's bitmap lock. The new
								// TileImage is then assigned outside that lock.
								tile.DisposeImage(false);
								tile.m_isImageSet = true;
							}

							tile.m_bitmap = new TileImage(stream); 
							stream.Close();
							stream = null;

							// When an earlier attempt had failed, the last exception and the
							// attempt count are logged even though the load eventually succeeded.
							if (ex != null)
							{
								DebugLog.Write("TileCache.LoadTile", new object[] { DateTime.Now.ToString(), attempts.ToString(), ex.ToString() });
							}

							return true;
						}
					}
					catch (Exception ex2)
					{
						if (stream != null)
						{
							stream.Close();
							stream = null;
						}
						// A missing file or directory ends the retries at once. Any other error
						// discards the tile image, marks it as set, and waits 50 ms before the
						// next attempt.
						if (ex2 is FileNotFoundException || ex2 is DirectoryNotFoundException)
						{
							break;
						}
						else
						{
							tile.DisposeImage(true);
							tile.m_isImageSet = true;
							ElvaRo.WinForms.Charting.ChartTools.WaitMillis(50);
						}
						ex = ex2;
					}
				}
			}

			return false;	
		}

        internal DateTime GetLastWriteTime(Tile tile)
        {
            lock (tile.m_syncBitmap)
            {
                return System.IO.File.GetLastWriteTimeUtc(GetTileFileName(tile));
            }
        }

		/// <summary>
		/// Rebinds the cache only when the map is non-null and different from the current one.
		/// InitPath is not rerun, so m_layerPath keeps its earlier value.
		/// </summary>
		internal bool SetParentChart(TileBasedMap tileBasedMap)
		{
			if (tileBasedMap != null && m_tileBasedMap != tileBasedMap)
			{
				m_tileBasedMap = tileBasedMap;
				InitLayer();
				if (m_layer != null)
				{
					m_layerType = m_layer.m_layerType;
				}
				return true;
			}
			return false;
		}
    }
}
