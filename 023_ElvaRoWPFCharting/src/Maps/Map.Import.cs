// Outside the compiled set (README): Map's shape-file layer import (moved verbatim from Map.cs). It runs through MapConverter's
// conversion half (MapConverter.Conversion.cs), whose pipeline no WPF part declares; without this file the pending-import hook
// ProcessPendingImports is an empty partial method.
namespace ElvaRo.WPF.Charting.Maps
{
	using ElvaRo.WPF.Charting.Axes;
	using ElvaRo.WPF.Charting.Views.ViewXY;
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.IO;
	using System.IO.Compression;

	public partial class Map
	{
		/// <summary>
		/// Processes the pending layer imports.
		/// </summary>
		partial void ProcessPendingImports()
		{
			// Imports run in queue order. An earlier insert shifts the indices seen by later
			// imports.
			if(m_listPendingImports == null)return;
			int count=m_listPendingImports.Count;
			for(int index=0;index<count;index++)
			{
				PendingImport import = m_listPendingImports[index];
				if(import.Mode == ImportMode.New)
					InsertImportedLayer(import);
				else
					ReplaceImportedLayer(import);
				// Deleting a derived configuration file is best effort. A failure is ignored so
				// that the remaining imports still run.
				try
				{
					if(import.DeleteConfigFile)
					ChartTools.TryDelete(import.ConfigFile);
				}
				catch(Exception)
				{}
			}
			// The queue is emptied after one pass, so each import is applied once.
			m_listPendingImports.Clear();
		}
		/// <summary>
		/// Imports data from a map file.
		/// </summary>
		/// <param name="shpFilename">The file to be imported.</param>
		/// <param name="targetLayerIndex">The target layer.</param>
		public MapConverter.ConversionResult ImportNewLayer(string shpFilename, int targetLayerIndex)
		{
			if(m_aLayers == null) m_aLayers = new MapLayer[0];

			// targetLayerIndex may equal the layer count, which appends after the last layer.
			// Anything larger, or negative, is rejected before any file access.
			if(targetLayerIndex < 0 || m_aLayers.Length < targetLayerIndex) 
				return MapConverter.ConversionResult.InvalidLayerIndex;

			if (!File.Exists(shpFilename))
            {
                // A missing shapefile clears the target slot, so a stale layer is not left behind
                // under a failed import.
                ClearLayer(targetLayerIndex);
                return MapConverter.ConversionResult.SHPFileNotFound;
            }

			// The shapefile is converted once here only to validate it and learn the configuration
			// file. The real conversion runs again when the import is applied.
			MapConverter converter = new MapConverter(true);
			MapConverter.ConversionResult result = converter.ConvertWithUserInterface(shpFilename, targetLayerIndex);
			if(result != MapConverter.ConversionResult.OK) 
				return result;

			FileStream convertedMap = converter.GetConvertedMap();
			if(convertedMap.Length < 1)
			{
				convertedMap.Dispose();
				return MapConverter.ConversionResult.SHPFileEmpty;
			}
			convertedMap.Dispose();
			PendingImport import;
			import.Mode = ImportMode.New;
			import.FileName = shpFilename;
			import.LayerIndex = targetLayerIndex;
			import.ConfigFile = converter.mConfigFile;
			import.DeleteConfigFile = converter.mCleanFile;
			// The import is only queued. It takes effect on the next successful LoadMap or when
			// the map is attached to an owner, in ProcessPendingImports.
			m_listPendingImports.Add(import);

			return MapConverter.ConversionResult.OK;
		}

		/// <summary>
		/// Imports map with GIS attribute columns that are defined in configuration file.
		/// </summary>
		public MapConverter.ConversionResult ImportNewLayer(string shpFilename, int targetLayerIndex, string configFile)
		{
			if(m_aLayers == null) m_aLayers = new MapLayer[0];

			if(targetLayerIndex < 0 || m_aLayers.Length < targetLayerIndex)
				return MapConverter.ConversionResult.InvalidLayerIndex;

			if (!File.Exists(shpFilename))
            {
                ClearLayer(targetLayerIndex);
                return MapConverter.ConversionResult.SHPFileNotFound;
            }
			if (!File.Exists(configFile))
			{
				ClearLayer(targetLayerIndex);
				return MapConverter.ConversionResult.ConfigurationFileNotFound;
			}

			MapConverter converter = new MapConverter(true);
			converter.UseConfiguration(shpFilename, configFile);
			// The converted stream is checked only for emptiness. The using block releases it
			// whether or not the check fails.
			using (FileStream stream = converter.GetConvertedMap())
			{
				if (stream.Length < 1)
				{
					return MapConverter.ConversionResult.SHPFileEmpty;
				}
			}

			PendingImport import;
			import.Mode = ImportMode.New;
			import.FileName = shpFilename;
			import.LayerIndex = targetLayerIndex;
			import.ConfigFile = configFile;
			import.DeleteConfigFile = false;
			m_listPendingImports.Add(import);

			return MapConverter.ConversionResult.OK;
		}

		/// <summary>
		/// Imports map with GIS attribute columns that are defined in configuration file and
		/// replaces the layer on the indicated index.
		/// </summary>
		public MapConverter.ConversionResult ImportReplaceLayer(string shpFilename, int targetLayerIndex, string configFile)
		{
			if(targetLayerIndex < 0 || m_aLayers.Length < targetLayerIndex)
				return MapConverter.ConversionResult.InvalidLayerIndex;

            if (!File.Exists(shpFilename))
            {
                ClearLayer(targetLayerIndex);
                return MapConverter.ConversionResult.SHPFileNotFound;
            }
            if (!File.Exists(configFile))
            {
                ClearLayer(targetLayerIndex);
                return MapConverter.ConversionResult.ConfigurationFileNotFound;
            }

			MapConverter converter = new MapConverter(true);
			converter.UseConfiguration(shpFilename, configFile);
			FileStream convertedMap = converter.GetConvertedMap();
			if(convertedMap.Length < 1)
			{
				convertedMap.Dispose();
				ClearLayer(targetLayerIndex);
				return MapConverter.ConversionResult.SHPFileEmpty;
			}
			convertedMap.Dispose();

			PendingImport import;
			import.Mode = ImportMode.Replace;
			import.FileName = shpFilename;
			import.LayerIndex = targetLayerIndex;
			import.ConfigFile = configFile;
			import.DeleteConfigFile = false;
			m_listPendingImports.Add(import);

			return MapConverter.ConversionResult.OK;
		}

		/// <summary>
		/// Imports data from a map file and  replaces the layer on the indicated index.
		/// </summary>
		public MapConverter.ConversionResult ImportReplaceLayer(string shpFilename, int targetLayerIndex)
		{
			if(targetLayerIndex < 0 || m_aLayers.Length < targetLayerIndex)
				return MapConverter.ConversionResult.InvalidLayerIndex;

            if (!File.Exists(shpFilename))
            {
                ClearLayer(targetLayerIndex);
                return MapConverter.ConversionResult.SHPFileNotFound;
            }

			MapConverter converter = new MapConverter(true);
			MapConverter.ConversionResult result = converter.ConvertWithUserInterface(shpFilename, targetLayerIndex);
			if(result != MapConverter.ConversionResult.OK) 
			{
				return result;
			}

			FileStream convertedMap = converter.GetConvertedMap();
			if(convertedMap.Length < 1)
			{
				convertedMap.Dispose();
				// An empty replacement clears the slot between rjoku and rjokv, the same way
				// ClearLayer does.
				if(ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false))
				{
					ElvaRo.Common.InternalExtensions.InternalExtensions.BeginUpdateInternal(m_Chart);
					m_aLayers[targetLayerIndex] = null;
					m_Chart.rjpiq = true;
					ElvaRo.Common.InternalExtensions.InternalExtensions.EndUpdateInternal(m_Chart, true);
				}
				else m_aLayers[targetLayerIndex] = null;
				return MapConverter.ConversionResult.SHPFileEmpty;
			}
			convertedMap.Dispose();

			PendingImport import;
			import.Mode = ImportMode.Replace;
			import.FileName = shpFilename;
			import.LayerIndex = targetLayerIndex;
			import.ConfigFile = converter.mConfigFile;
			import.DeleteConfigFile = converter.mCleanFile;
			m_listPendingImports.Add(import);

			return MapConverter.ConversionResult.OK;
		}

		/// <summary>
		/// Clears the layer on the indicated index.
		/// </summary>
		void ClearLayer(int layerIndex)
		{
			// Slot clearing goes between rjoku and rjokv and sets rjpiq whenever rjoko(false)
			// allows it. Otherwise the slot is set directly.
			if(ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false))
			{
				ElvaRo.Common.InternalExtensions.InternalExtensions.BeginUpdateInternal(m_Chart);
				m_aLayers[layerIndex] = null;
				m_Chart.rjpiq = true;
				ElvaRo.Common.InternalExtensions.InternalExtensions.EndUpdateInternal(m_Chart, true);
			}
			else m_aLayers[layerIndex] = null;
		}

		/// <summary>
		/// Imports data from a map file and inserts it as a new layer.
		/// </summary>
		MapConverter.ConversionResult InsertImportedLayer(PendingImport import)
		{
			int layerIndex = import.LayerIndex;
			string fileName = import.FileName;
			string configFile = import.ConfigFile;

			MapConverter converter = new MapConverter(true);
			
			MapConverter.ConversionResult result = MapConverter.ConversionResult.OK;
			// With no configuration file, the converter derives one from the shapefile. Otherwise
			// the given attribute configuration drives the conversion.
			if(configFile == null) result = converter.ConvertWithUserInterface(fileName, layerIndex);
			else
			{
				converter.ConvertFromFile(fileName, configFile);
				result = converter.mFinalResult;
			}
			if(result != MapConverter.ConversionResult.OK) 
			{
				return result;
			}

			BinaryReader reader = new BinaryReader(converter.GetConvertedMap());
			int version = reader.ReadInt32();
			// Converted output uses the same versioned format as map files. Anything above version
			// 1 is rejected before the header is read.
			if(1 < version)
			{
				reader.Dispose();
				return MapConverter.ConversionResult.FileVersionNotSupported;
			}
			m_header.readHeader(reader);
			using(MemoryStream data = new MemoryStream(ReadCompressedData(reader, true)))
			{
				// Each import keeps its own minimum-width table. Imported line widths are not
				// rescaled by ScaleLineWidths, which runs only for layers from the main map file.
				Dictionary<MapLayer.LayerType, float> minLineWidths = new Dictionary<MapLayer.LayerType, float>();
				BinaryReader dataReader = new BinaryReader(data);
				if(dataReader != null)
				{
					double minLongitude = dataReader.ReadSingle();
					double minLatitude = dataReader.ReadSingle();
					double maxLongitude = dataReader.ReadSingle();
					double maxLatitude = dataReader.ReadSingle();
					// Imported bounds only widen the overall bounds, never shrink them.
					// ReadLayers, by contrast, overwrites them from the main file.
					if(minLongitude < m_dMinLongitude) m_dMinLongitude = minLongitude;
					if(minLatitude < m_dMinLatitude) m_dMinLatitude = minLatitude;
					if(m_dMaxLongitude < maxLongitude) m_dMaxLongitude = maxLongitude;
					if(m_dMaxLatitude < maxLatitude) m_dMaxLatitude = maxLatitude;
					// The layer count stored in the converted file is skipped. An import always
					// yields exactly one layer.
					dataReader.ReadInt32();
					// Item ids restart at 0 for every layer, so an id is unique only within its
					// layer.
					m_iMapItemId = 0;
					MapLayer layer = ReadLayer(dataReader, minLineWidths);
					dataReader.Dispose();
					layer.m_iPriority = layerIndex;

					// Insertion shifts later layers up by one and renumbers their priority to the
					// new index. For example, with layers A,B,C and an insert at 1, the result is
					// A,new,B,C with priorities 0..3.
					int newCount = m_aLayers.Length + 1;
					MapLayer[] newLayers = new MapLayer[newCount];
					for(int index = 0; index < layerIndex; index++)
						newLayers[index] = m_aLayers[index];
					newLayers[layerIndex] = layer;
					for(int index = layerIndex+1; index < newCount; index++)
					{
						newLayers[index] = m_aLayers[index - 1]; //shift MapLayers up
						newLayers[index].m_iPriority = index;
					}
					
					// The layer array is swapped between rjoku and rjokv, and rjpiq is set,
					// whenever rjoko(false) allows it. Otherwise the array is assigned directly.
					if(ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false))
					{
						ElvaRo.Common.InternalExtensions.InternalExtensions.BeginUpdateInternal(m_Chart);
						m_aLayers = newLayers;
						m_Chart.rjpiq = true;
						ElvaRo.Common.InternalExtensions.InternalExtensions.EndUpdateInternal(m_Chart, true);
					}
					else m_aLayers = newLayers;
					// An import that produced a layer with no items still inserts it but reports
					// SHPFileEmpty.
					if(layer.m_aMapItems == null || layer.m_aMapItems.Length < 1)
					{
						return MapConverter.ConversionResult.SHPFileEmpty;
					}
					else return MapConverter.ConversionResult.OK;
				}
			}
			return MapConverter.ConversionResult.SHPFileEmpty;
		}

		/// <summary>
		/// Imports data from a map file. With replace layer function.
		/// </summary>
		MapConverter.ConversionResult ReplaceImportedLayer(PendingImport import)
		{
			int layerIndex = import.LayerIndex;
			string fileName = import.FileName;
			string configFile = import.ConfigFile;

			MapConverter converter = new MapConverter(true);
			
			MapConverter.ConversionResult result = MapConverter.ConversionResult.OK;
			if(configFile == null) result = converter.ConvertWithUserInterface(fileName, layerIndex);
			else
			{
				converter.ConvertFromFile(fileName, configFile);
				result = converter.mFinalResult;
			}
			if(result != MapConverter.ConversionResult.OK) 
			{
				return result;
			}

			BinaryReader reader = new BinaryReader(converter.GetConvertedMap());
			int version = reader.ReadInt32();
			if(1 < version)
			{
				reader.Dispose();
				return MapConverter.ConversionResult.FileVersionNotSupported;
			}
			m_header.readHeader(reader);
			using(MemoryStream data = new MemoryStream(ReadCompressedData(reader, true)))
			{
				Dictionary<MapLayer.LayerType, float> minLineWidths = new Dictionary<MapLayer.LayerType, float>();
				BinaryReader dataReader = new BinaryReader(data);
				if(dataReader != null)
				{
					double minLongitude = dataReader.ReadSingle();
					double minLatitude = dataReader.ReadSingle();
					double maxLongitude = dataReader.ReadSingle();
					double maxLatitude = dataReader.ReadSingle();
					if(minLongitude < m_dMinLongitude) m_dMinLongitude = minLongitude;
					if(minLatitude < m_dMinLatitude) m_dMinLatitude = minLatitude;
					if(m_dMaxLongitude < maxLongitude) m_dMaxLongitude = maxLongitude;
					if(m_dMaxLatitude < maxLatitude) m_dMaxLatitude = maxLatitude;
					dataReader.ReadInt32();
					m_iMapItemId = 0;
					MapLayer layer = ReadLayer(dataReader, minLineWidths);
					dataReader.Dispose();
					// Replacement keeps the target index as priority, so the other layers keep
					// their order.
					layer.m_iPriority = layerIndex;

					if(ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false))
					{
						ElvaRo.Common.InternalExtensions.InternalExtensions.BeginUpdateInternal(m_Chart);
						m_aLayers[layerIndex] = layer;
						m_Chart.rjpiq = true;
						ElvaRo.Common.InternalExtensions.InternalExtensions.EndUpdateInternal(m_Chart, true);
					}
					else m_aLayers[layerIndex] = layer;
					if(layer.m_aMapItems == null || layer.m_aMapItems.Length < 1)
					{
						return MapConverter.ConversionResult.SHPFileEmpty;
					}
					else return MapConverter.ConversionResult.OK;
				}
			}
			return MapConverter.ConversionResult.SHPFileEmpty;
		}
	}
}
