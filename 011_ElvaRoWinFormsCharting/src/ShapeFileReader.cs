/*
 * Loads ESRI shapefile layers, each a geometry file plus a dBASE attribute table, into per-layer
 * arrays of point, polyline and polygon records, and widens a longitude/latitude box around
 * everything read. For each layer, ReadFiles opens the geometry file, and ReadHeader parses every
 * record into scratch state shared by all layers (pointRecords, polylines, polygons). ReadDbf then
 * reuses the same reader field to load the attribute rows as raw bytes. The ReadXxxLayer methods
 * ask the user for columns through dialogs, and the ReadXxxRecords methods pair attribute row i
 * with geometry i by position, keep the chosen rows and copy out the chosen cells. Optionally they
 * drop features that touch no polygon of a filter layer. Because the scratch lists are overwritten
 * per file, ReadHeader must run immediately before the matching layer method, and UpdateBounds
 * runs only after every layer succeeded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using maps = ElvaRo.WinForms.Charting.Maps;
using tcx = ElvaRo.WinForms.Charting.TypeConverters;
namespace ElvaRo.WinForms.Charting
{
	#region ShapeFileReader class

	/// <summary>
	/// Shape file reader.
	/// </summary>
	[Description("Shape file reader."), TypeConverter(typeof(tcx::GeneralTypeConverter))]
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2240:ImplementISerializableCorrectly")]
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1035:ICollectionImplementationsHaveStronglyTypedMembers")]
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1724:TypeNamesShouldNotMatchNamespaces")]
	internal class ShapeFileReader : GeneralSerializator
	{
		#region fields

		/// <summary>Read file.</summary>
		internal BinaryReader reader;
		/// <summary>File length in 16-bit words.</summary>
		private int fileLength;
		/// <summary>Shape file version.</summary>
		private int version;
		/// <summary>Point records.</summary>
		private PointRecord[] pointRecords;
		/// <summary>Number of read 16-bit words.</summary>
		private int wordsRead;
		/// <summary>Polygon records of each layer.</summary>
		internal PolygonRecord[][] polygonLayers;
		/// <summary>Point records of each layer.</summary>
		internal PointRecord[][] pointLayers;
		/// <summary>Polyline records of each layer.</summary>
		internal PolylineRecord[][] polylineLayers;
		/// <summary>Association columns.</summary>
		internal int[] associationColumns;
		/// <summary>Size columns.</summary>
		internal int[] sizeColumns;
		/// <summary>Keys.</summary>
		internal string[] layerKeys;
		/// <summary>Key types.</summary>
		internal maps::MapLayer.LayerType[] layerKeyTypes;
		/// <summary>Coordinate offsets for each layer.</summary>
		internal PointDouble2D[] layerOffsets;
		/// <summary>Xml stream.</summary>
		private XmlWriter xmlWriter;
		#endregion

		#region public fields

		/// <summary>Area longitude maximum.</summary>
		[Description("Area longitude maximum.")]
		public float BoundsMaxLongitude
		{
			get
			{
				// Stays at float.MinValue until UpdateBounds has seen at least one record; the
				// minimum getters likewise stay at float.MaxValue.
				return maxLongitude;
			}
		}
		/// <summary>Area latitude maximum.</summary>
		[Description("Area latitude maximum.")]
		public float BoundsMaxLatitude
		{
			get
			{
				return maxLatitude;
			}
		}
		/// <summary>Area longitude minimum.</summary>
		[Description("Area longitude minimum.")]
		public float BoundsMinLongitude
		{
			get
			{
				return minLongitude;
			}
		}
		/// <summary>Area latitude minimum.</summary>
		[Description("Area latitude minimum.")]
		public float BoundsMinLatitude
		{
			get
			{
				return minLatitude;
			}
		}
		/// <summary>Encoding.</summary>
		public Encoding Encoding
		{
			get
			{
				return encoding;
			}
			set
			{
				// Both ReadFiles overloads can overwrite this while reading a layer, so a value
				// set here lasts only until the next layer chooses its own.
				encoding = value;
			}
		}
		#endregion

		#region private fields

		/// <summary>List of read polygons.</summary>
		private List<PolygonShape> polygons = new List<PolygonShape>();
		/// <summary>List of read polylines.</summary>
		private List<PolylineShape> polylines = new List<PolylineShape>();
		/// <summary>Index of the polygon layer used to filter the features of other layers.</summary>
		internal int filterLayerIndex = -1;
		/// <summary>Maximum longitude.</summary>
		internal float maxLongitude = float.MinValue;
		/// <summary>Maximum latitude.</summary>
		internal float maxLatitude = float.MinValue;
		/// <summary>Minimum longitude.</summary>
		internal float minLongitude = float.MaxValue;
		/// <summary>Minimum latitude.</summary>
		internal float minLatitude = float.MaxValue;
		/// <summary>Encoding.</summary>
		[NonSerialized]
		internal System.Text.Encoding encoding = DefaultEncoding;
		/// <summary>Default encoding.</summary>
		[NonSerialized]
		internal static readonly System.Text.Encoding DefaultEncoding = System.Text.Encoding.UTF8;
		/// <summary>Shape file code.</summary>
		private const int FileCode = 9994;

		#endregion

		#region constructor

		/// <summary>Constructor.</summary>
		[Description("Constructor.")]
		public ShapeFileReader()
		{
		}

		#endregion

		#region public methods

		/// <summary>Read file data.</summary>
		[Description("Read file data.")]
		public bool ReadFiles(string[] files, string[] keys, maps::MapLayer.LayerType[] layerTypes, PointDouble2D[] actualMinimums, int keyColumn, XmlWriter xmlOut)
		{
			// Earlier results are dropped before the empty check, so a call with no files still
			// leaves polygon and polyline layers null; pointLayers is only replaced once there is
			// at least one file.
			polygonLayers = null;
			pointRecords = null;
			polylineLayers = null;
			// keys, layerTypes and actualMinimums are indexed by the same layer index as files and
			// need at least files.Length entries; actualMinimums may be null, in which case no
			// coordinate offset is applied.
			layerKeys = keys;
			layerKeyTypes = layerTypes;
			layerOffsets = actualMinimums;
			// A negative keyColumn turns polygon filtering off; otherwise it is the index of the
			// layer whose polygons every feature must touch.
			filterLayerIndex = keyColumn;
			xmlWriter = xmlOut;

			int fCount = files.Length;
			if (fCount == 0) {
				return false;
			}
			polygonLayers = new PolygonRecord[fCount][];
			pointLayers = new PointRecord[fCount][];
			polylineLayers = new PolylineRecord[fCount][];
			associationColumns = new int[fCount];
			sizeColumns = new int[fCount];
			// Layers are read from the highest index down, so the filter layer is already filled
			// only when its index is above the layer being filtered; a lower or equal index finds
			// a null slot and filters nothing.
			for (int fc = fCount - 1; 0 <= fc; fc--) {
				bool ok = false;
				string filePath = files[fc];
				// ReadHeader parses the header and all geometry into the shared scratch fields,
				// and the geometry stream is closed before the attribute table is opened on the
				// same reader field.
				this.reader = new BinaryReader(File.Open(filePath, FileMode.Open, FileAccess.Read));
				int recordType = ReadHeader(true, fc);
				ChartTools.CloseBinaryFileStream(ref this.reader);
				// -1 means no exclusion column; the dialog below may replace it.
				int charIndex = -1; // default charset
				ShapeFileSetupUserForm2 form3 = new ShapeFileSetupUserForm2(filePath, layerKeys[fc]);
				// A file without attribute columns is skipped entirely: its layer slots stay null
				// and it does not count as a failure.
				if (form3.HasColumns()) {
					if (form3.ShowDialog() == DialogResult.OK) {
						encoding = form3.GetEncoding();
						charIndex = form3.GetExclusionColumn();
					} else {
						encoding = DefaultEncoding;
					}
					// The attribute file path is the geometry path cut at its last
					// tn::Const.Text.DOT plus SDBF.
					List<ShapeRecord> recordsAll = ReadDbf(filePath.Substring(0, filePath.LastIndexOf(tn::Const.Text.DOT)) + SDBF);
					// Excluded values are matched against the whole decoded cell without trimming,
					// and matching cells are set to null. For example, if "X" is excluded, every
					// row whose cell decodes exactly to "X" loses that value.
					if (0 <= charIndex) {
						List<string> strExceptions = form3.GetExcludedValues();
						if (0 < strExceptions.Count) {
							foreach (string str1 in strExceptions) {
								foreach (ShapeRecordBase record in recordsAll) {
									if (record.ColumnContents[charIndex] != null && encoding.GetString(record.ColumnContents[charIndex]) == str1) {
										record.ColumnContents[charIndex] = null;
									}
								}
							}
						}
					}
					// shape type
					ChartTools.CloseBinaryFileStream(ref this.reader);
					// A table with no live rows comes back null; the layer is then skipped, not
					// failed.
					if (recordsAll != null) {
						// Each layer gets one LAYER_<index> element holding path, key, key type
						// and encoding; the layer method writes its shape element inside it, and
						// it is closed below even when the layer fails.
						if (xmlWriter != null) {
							xmlWriter.WriteStartElement(SerializerConstants.LAYER_ + fc);
							xmlWriter.WriteElementString(SerializerConstants.FILE_PATH, files[fc]);
							xmlWriter.WriteElementString(SerializerConstants.DATA_KEY, layerKeys[fc]);
							xmlWriter.WriteElementString(SerializerConstants.KEY_TYPE, layerKeyTypes[fc].ToString());
							xmlWriter.WriteElementString(SerializerConstants.ENCODING, encoding.ToString());
						}
						// Types 1, 3 and 5 are the only ones handled; any other type leaves ok
						// false and stops the whole read.
						switch (recordType) {
							case 1:
								// Point
								ok = ReadPointLayer(recordsAll, filePath, fc, charIndex);
								break;
							case 3:
								// Polyline
								ok = ReadPolylineLayer(recordsAll, filePath, fc, charIndex);
								break;
							case 5:
								// Polygon
								ok = ReadPolygonLayer(recordsAll, filePath, fc, charIndex);
								break;
							case 0:
							default:
								break;
						}
						if (xmlWriter != null) {
							xmlWriter.WriteEndElement();
						}
						ChartTools.CloseBinaryFileStream(ref this.reader);
						// The first failed layer returns at once, skipping UpdateBounds; layers
						// with higher indexes that already finished stay filled.
						if (!ok) {
							return false;
						}
					}
				}
			}
			// Reached only when every layer either succeeded or was skipped.
			UpdateBounds();
			return true;
		}
		/// <summary>
		/// Read file data.
		/// </summary>
		/// <param name="shapeFileInfo">Stored shape file settings.</param>
		/// <returns>true if data is read.</returns>
		internal bool ReadFiles(ShapeFileInfo shapeFileInfo)
		{
			// Stored settings carry no offsets, so coordinates are used as read.
			polygonLayers = null;
			pointRecords = null;
			polylineLayers = null;
			layerOffsets = null;
			// Filter index, keys, key types and encodings all come from the saved ShapeFileInfo
			// instead of dialogs.
			filterLayerIndex = shapeFileInfo.FilterLayerIndex;
			xmlWriter = null;

			int fCount = shapeFileInfo.Layers.Count;
			if (fCount == 0) {
				return false;
			}
			int fCount1 = shapeFileInfo.Layers.Count;
			if (0 < fCount1) {
				layerKeys = new string[fCount1];
				layerKeyTypes = new maps::MapLayer.LayerType[fCount1];
				// Copies key and key type for each saved layer so the layer methods can index them
				// by layer number.
				for (int c = 0; c < fCount1; c++) {
					layerKeys[c] = shapeFileInfo.Layers[c].Key;
					layerKeyTypes[c] = shapeFileInfo.Layers[c].KeyType;
				}
			}
			polygonLayers = new PolygonRecord[fCount][];
			pointLayers = new PointRecord[fCount][];
			polylineLayers = new PolylineRecord[fCount][];
			associationColumns = new int[fCount];
			sizeColumns = new int[fCount];
			// Same descending order as the dialog overload, so the same filter-layer ordering
			// applies.
			for (int fc = fCount - 1; 0 <= fc; fc--) {
				bool ok = false;
				this.reader = new BinaryReader(File.Open(shapeFileInfo.FilePath, FileMode.Open));
				int recordType = ReadHeader(true, fc);
				// The saved encoding is used for all cell decoding in this layer; no exclusion
				// column is applied.
				encoding = shapeFileInfo.Layers[fc].Encoding;
				int charIndex = -1; // default charset
				// ReadDbf first disposes the geometry reader that ReadHeader left open.
				List<ShapeRecord> recordsAll = ReadDbf(shapeFileInfo.FilePath);
				if (recordsAll == null) {
					reader?.Dispose();
					reader = null;
				} else {
					int rCount = recordsAll.Count;
					// Holds every row index, for example [0, 1, 2] for three rows, and is passed
					// where the row selection is expected, so every attribute row is a candidate.
					List<int> checkedColumnIndexes = new List<int>(rCount);
					for (int i = 0; i < rCount; i++) {
						checkedColumnIndexes.Add(i);
					}
					// shape type
					switch (recordType) {
						case 1:
							// Point
							ok = ReadPointLayer(recordsAll, shapeFileInfo.FilePath, fc, charIndex);
							break;
						case 3:
							// Polyline
							PolylineLayerSettings form = shapeFileInfo.Layers[fc].Settings as PolylineLayerSettings;
							// DataSizeColumn is passed by reference, so ReadPolylineRecords can
							// rewrite the saved setting to its position in the selected-column
							// list.
							ok = ReadPolylineRecords(recordsAll, fc, form.KeyColumn, form.SelectedColumns, checkedColumnIndexes, ref form.DataSizeColumn, form.AreaColumn);
							break;
						case 5:
							// Polygon
							PolygonLayerSettings form1 = shapeFileInfo.Layers[fc].Settings as PolygonLayerSettings;
							// The saved TrackIdColumn becomes each polygon's TrackID.
							ok = ReadPolygonRecords(recordsAll, fc, form1.KeyColumn, form1.SelectedColumns, checkedColumnIndexes, form1.TrackIdColumn);
							break;
						case 0:
						default:
							break;
					}
					// Disposes the reader after each layer; a false result aborts before bounds
					// are updated.
					reader?.Dispose();
					reader = null;
					if (!ok) {
						return false;
					}
				}
			}
			UpdateBounds();
			return true;
		}
		/// <summary>
		/// Updates the area bounds from the read records.
		/// </summary>
		private void UpdateBounds()
		{
			// Bounding boxes are laid out as [min X, min Y, max X, max Y]; X is treated as
			// longitude and Y as latitude. The bounds are only widened, never reset, so values
			// from earlier reads on this instance stay included. Example: from the initial
			// extremes, a box [10, 40, 12, 42] gives min longitude 10 and max latitude 42.
			if (polygonLayers != null && polygonLayers.Length != 0) {
				for (int layer = 0; layer < polygonLayers.Length; layer++) {
					if (polygonLayers[layer] != null) {
						for (int j = 0; j < polygonLayers[layer].Length; j++) {
							PolygonRecord polygon = polygonLayers[layer][j];
							if (polygon.Polygon.BoundingBox[0] < minLongitude) {
								minLongitude = (float)polygon.Polygon.BoundingBox[0];
							}
							if (polygon.Polygon.BoundingBox[1] < minLatitude) {
								minLatitude = (float)polygon.Polygon.BoundingBox[1];
							}
							if (maxLongitude < polygon.Polygon.BoundingBox[2]) {
								maxLongitude = (float)polygon.Polygon.BoundingBox[2];
							}
							if (maxLatitude < polygon.Polygon.BoundingBox[3]) {
								maxLatitude = (float)polygon.Polygon.BoundingBox[3];
							}
						}
					}
				}
			}
			// Polyline boxes are merged the same way; null layer slots from skipped or empty
			// layers are ignored.
			if (polylineLayers != null && polylineLayers.Length != 0) {
				for (int layer = 0; layer < polylineLayers.Length; layer++) {
					if (polylineLayers[layer] != null) {
						for (int j = 0; j < polylineLayers[layer].Length; j++) {
							PolylineRecord polyline = polylineLayers[layer][j];
							if (polyline.Polyline.BoundingBox[0] < minLongitude) {
								minLongitude = (float)polyline.Polyline.BoundingBox[0];
							}
							if (polyline.Polyline.BoundingBox[1] < minLatitude) {
								minLatitude = (float)polyline.Polyline.BoundingBox[1];
							}
							if (maxLongitude < polyline.Polyline.BoundingBox[2]) {
								maxLongitude = (float)polyline.Polyline.BoundingBox[2];
							}
							if (maxLatitude < polyline.Polyline.BoundingBox[3]) {
								maxLatitude = (float)polyline.Polyline.BoundingBox[3];
							}
						}
					}
				}
			}
			// A point widens all four bounds with its single coordinate.
			if (pointLayers != null && pointLayers.Length != 0) {
				for (int layer = 0; layer < pointLayers.Length; layer++) {
					if (pointLayers[layer] != null) {
						for (int j = 0; j < pointLayers[layer].Length; j++) {
							PointRecord point = pointLayers[layer][j];
							if (point.Point.X < minLongitude) {
								minLongitude = (float)point.Point.X;
							}
							if (point.Point.Y < minLatitude) {
								minLatitude = (float)point.Point.Y;
							}
							if (maxLongitude < point.Point.X) {
								maxLongitude = (float)point.Point.X;
							}
							if (maxLatitude < point.Point.Y) {
								maxLatitude = (float)point.Point.Y;
							}
						}
					}
				}
			}
		}

		#endregion

		#region methods

		/// <returns>true if data is read.</returns>
		private bool ReadPolygonLayer(List<ShapeRecord> recordsAll, string filePath, int layerIndex, int charIndex)
		{
			// Layer id, column index, get keys from columns and show a form
			ShapeFileSetupUserForm1 uf = new ShapeFileSetupUserForm1(layerKeyTypes[layerIndex], filePath, layerKeys[layerIndex], charIndex);
			// The dialog title is a localized prefix followed by the layer key.
			uf.Text = tcx::LanguageSupport.Current.GP161 + layerKeys[layerIndex];
			uf.SetRecords(recordsAll);
			// Cancelling or choosing no key column returns false, which makes ReadFiles abort the
			// whole read.
			if (uf.ShowDialog() != DialogResult.OK) {
				return false;
			}
			int keyColumn = uf.GetKeyColumn();
			if (keyColumn == -1) {
				return false;
			}
			List<int> columnsSelected = uf.GetSelectedColumns();
			// The selected rows are positions in recordsAll, and the same numbers index the
			// polygon list, so attribute row i is paired with polygon i.
			List<int> columnsVisible = uf.GetSelectedRows();
			associationColumns[layerIndex] = uf.GetAssociationColumn();

			int areaColumn = uf.GetAreaColumn();
			int perimeterColumn = uf.GetPerimeterColumn();
			int idColumn = uf.GetIdColumn();

			// Saves the column choices under SHAPE_POLYGON, with the selected columns written as
			// COLUMN_0, COLUMN_1 and so on, in selection order.
			if (xmlWriter != null) {
				xmlWriter.WriteStartElement(SerializerConstants.SHAPE_POLYGON);
				xmlWriter.WriteElementString(SerializerConstants.KEY_COLUMN, ((int)keyColumn).ToString());
				xmlWriter.WriteElementString(SerializerConstants.ASSOCIATION_COLUMN, ((int)associationColumns[layerIndex]).ToString());
				xmlWriter.WriteElementString(SerializerConstants.AREA_COLUMN, ((int)areaColumn).ToString());
				xmlWriter.WriteElementString(SerializerConstants.PERIMETER_COLUMN, ((int)perimeterColumn).ToString());
				xmlWriter.WriteElementString(SerializerConstants.ID_COLUMN, ((int)idColumn).ToString());

				xmlWriter.WriteStartElement(SerializerConstants.COLUMNS_VISIBLE);
				int cCount = columnsSelected.Count;
				for (int c = 0; c < cCount; c++) {
					string name = SerializerConstants.COLUMN_ + c.ToString();
					string cStr = ((int)columnsSelected[c]).ToString();
					xmlWriter.WriteElementString(name, cStr);
				}
				xmlWriter.WriteEndElement();

				xmlWriter.WriteEndElement();
			}

			// The layer counts as read even when no polygon survives filtering; its slot is then
			// null.
			ReadPolygonRecords(recordsAll, layerIndex, keyColumn, columnsSelected, columnsVisible, areaColumn);
			return true;
		}
		/// <returns>true if any polygon is read.</returns>
		private bool ReadPolygonRecords(List<ShapeRecord> recordsAll, int layerIndex, int keyColumn, List<int> columnsSelected, List<int> columnsVisible, int trackIDColumn)
		{
			// The ColumnIndexes lists filled by ReadDbf hold column titles, so this collects the
			// titles of the selected columns, in order.
			List<string> columnIndexes = new List<string>(columnsSelected.Count);
			// The association column is appended when absent, and the caller's list is modified in
			// place; unlike the point and polyline paths, its stored index is not changed to the
			// list position.
			if (0 <= associationColumns[layerIndex] && columnsSelected.Contains(associationColumns[layerIndex]) == false) {
				columnsSelected.Add(associationColumns[layerIndex]);
			}
			List<PolygonRecord> multiPolygons;
			// Add selected columns
			for (int c = 0; c < columnsSelected.Count; c++) {
				// recordsAll[0] always exists because ReadDbf returns null rather than an empty
				// list; out-of-range column numbers are skipped.
				if (columnsSelected[c] < recordsAll[0].ColumnIndexes.Count) {
					columnIndexes.Add(recordsAll[0].ColumnIndexes[columnsSelected[c]]);
				}
			}
			// Filter polygons and copy selected record values
			multiPolygons = new List<PolygonRecord>();
			for (int r = 0; r < columnsVisible.Count; r++) {
				int li = columnsVisible[r];
				// Rows beyond the number of parsed polygons have no geometry to pair with and are
				// skipped.
				if (polygons.Count <= li) {
					continue;
				}
				List<byte[]> contents = new List<byte[]>();
				string key;
				PolygonRecord multiPolygon;
				for (int c = 0; c < columnsSelected.Count; c++) {
					if (columnsSelected[c] < recordsAll[li].ColumnContents.Count) {
						contents.Add(recordsAll[li].ColumnContents[columnsSelected[c]]);
					}
				}
				// The key column's raw bytes are decoded with the current encoding and trimmed of
				// the padding of the fixed-width cell.
				key = encoding.GetString(recordsAll[li].ColumnContents[keyColumn]).Trim();
				multiPolygon = new PolygonRecord();
				multiPolygon.ColumnContent = key;
				multiPolygon.ColumnIndexes = columnIndexes;
				multiPolygon.TrackID = trackIDColumn;
				multiPolygon.Polygon = polygons[li];
				multiPolygon.ColumnContents = contents;
				// With a filter layer present, a polygon is kept when at least one of its vertices
				// is inside or near a filter polygon; if the filter slot is null, everything is
				// kept.
				if (0 <= filterLayerIndex && polygonLayers[filterLayerIndex] != null) {
					if (IsPolygonInPolygons(polygonLayers[filterLayerIndex], multiPolygon.Polygon)) {
						multiPolygons.Add(multiPolygon);
					}
				} else {
					multiPolygons.Add(multiPolygon);
				}
			}
			// An empty result is stored as null, making this method return false.
			polygonLayers[layerIndex] = 0 < multiPolygons.Count ? multiPolygons.ToArray() : null;
			return polygonLayers[layerIndex] != null;
		}
		/// <returns>true if data is read.</returns>
		private bool ReadPointLayer(List<ShapeRecord> recordsAll, string filePath, int layerIndex, int charIndex)
		{
			// Layer id, column index, get keys from columns and show a form
			ShapeFileSetupUserForm1 uf = new ShapeFileSetupUserForm1(layerKeyTypes[layerIndex], filePath, layerKeys[layerIndex], charIndex);
			// The dialog title is a localized prefix followed by the layer key.
			uf.Text = tcx::LanguageSupport.Current.GP163 + layerKeys[layerIndex];
			uf.SetRecords(recordsAll);
			if (uf.ShowDialog() != DialogResult.OK) {
				return false;
			}
			int keyColumn = uf.GetKeyColumn();
			if (keyColumn == -1) {
				return false;
			}
			List<int> columnsSelected = uf.GetSelectedColumns();
			List<int> columnsVisible = uf.GetSelectedRows();

			// Association and size columns are stored per layer as raw column numbers until they
			// are remapped below.
			associationColumns[layerIndex] = uf.GetAssociationColumn();
			sizeColumns[layerIndex] = uf.GetSizeColumn();

			int areaColumn = uf.GetAreaColumn();
			int count = 0;

			// Saves the area column, the key column and the selected column numbers.
			if (xmlWriter != null) {
				xmlWriter.WriteStartElement(SerializerConstants.SHAPE_POLYLINE);
				xmlWriter.WriteElementString(SerializerConstants.AREA_COLUMN, ((int)areaColumn).ToString());
				xmlWriter.WriteElementString(SerializerConstants.KEY_COLUMN, ((int)keyColumn).ToString());
				xmlWriter.WriteStartElement(SerializerConstants.COLUMNS_VISIBLE);
				count = columnsSelected.Count;
				for (int c = 0; c < count; c++) {
					string name = SerializerConstants.COLUMN_ + c.ToString();
					string value = columnsSelected[c].ToString();
					xmlWriter.WriteElementString(name, value);
				}
				xmlWriter.WriteEndElement();
				xmlWriter.WriteEndElement();
			}

			// A missing extra column is appended and its stored index becomes its position in the
			// trimmed cell list. Example: selected [2, 5] with association column 7 gives [2, 5,
			// 7] and stores 2.
			if (0 <= associationColumns[layerIndex] && columnsSelected.Contains(associationColumns[layerIndex]) == false) {
				columnsSelected.Add(associationColumns[layerIndex]);
				associationColumns[layerIndex] = columnsSelected.Count - 1;
			}
			if (0 <= sizeColumns[layerIndex] && columnsSelected.Contains(sizeColumns[layerIndex]) == false) {
				columnsSelected.Add(sizeColumns[layerIndex]);
				sizeColumns[layerIndex] = columnsSelected.Count - 1;
			}
			// Titles are taken from the first row; every selected column number must be a valid
			// column, because there is no range check here.
			count = columnsSelected.Count;
			List<string> columnTitles = new List<string>(count);
			for (int c = 0; c < count; c++) {
				columnTitles.Add(recordsAll[0].ColumnIndexes[columnsSelected[c]]);
			}

			// Pairs rows with parsed points up to the shorter of the two; with no parsed points
			// the count is 0 and the layer ends up empty.
			count = recordsAll.Count;
			if (pointRecords == null) {
				count = 0;
			} else if (pointRecords.Length < count) {
				count = pointRecords.Length;
			}
			List<PointRecord> points = new List<PointRecord>(count);
			for (int c = 0; c < count; c++) {
				ShapeRecordBase record = recordsAll[c];
				// The parsed PointRecord objects themselves receive the full row data, not copies
				// of it.
				PointRecord point = pointRecords[c];
				point.ColumnIndexes = record.ColumnIndexes;
				point.ColumnContents = record.ColumnContents;
				points.Add(point);
			}
			List<PointRecord> selectedPoints = new List<PointRecord>();
			// Selected rows beyond the paired count are ignored.
			foreach (int li in columnsVisible) {
				if (points.Count > li) {
					// create new point record with the selected columns.
					List<byte[]> contents = new List<byte[]>(columnsSelected.Count);
					PointRecord selectedPoint;
					for (int c = 0; c < columnsSelected.Count; c++) {
						contents.Add(points[li].ColumnContents[columnsSelected[c]]);
					}

					selectedPoint = new PointRecord();
					selectedPoint.ColumnIndexes = columnTitles;
					// The trimmed key cell becomes the record's ColumnContent, and the area column
					// number is stored as its TrackID.
					selectedPoint.ColumnContent = encoding.GetString(points[li].ColumnContents[keyColumn]).Trim();
					selectedPoint.TrackID = areaColumn;
					selectedPoint.ColumnContents = contents;
					selectedPoint.Point = points[li].Point;
					// Filtering keeps a point that falls inside, or within the near-vertex
					// distance of, any part of any filter polygon.
					if (0 <= filterLayerIndex && polygonLayers[filterLayerIndex] != null) {
						if (IsPointInPolygons(polygonLayers[filterLayerIndex], selectedPoint.Point)) {
							selectedPoints.Add(selectedPoint);
						}
					} else {
						selectedPoints.Add(selectedPoint);
					}
				}
			}
			// An empty array, not null, is stored, and the method reports success even with no
			// points.
			pointLayers[layerIndex] = selectedPoints.ToArray();
			return true;
		}
		/// <returns>true if data is read.</returns>
		private bool ReadPolylineLayer(List<ShapeRecord> recordsAll, string filePath, int layerIndex, int charIndex)
		{
			// Layer id, column index, get keys from columns and show a form
			ShapeFileSetupUserForm1 uform = new ShapeFileSetupUserForm1(layerKeyTypes[layerIndex], filePath, layerKeys[layerIndex], charIndex);
			// Polyline dialog: same flow as the point dialog, plus a data-size column that sets
			// line widths.
			uform.Text = tcx::LanguageSupport.Current.GP165 + layerKeys[layerIndex];
			uform.SetRecords(recordsAll);
			if (uform.ShowDialog() != DialogResult.OK) {
				return false;
			}
			int keyColumn = uform.GetKeyColumn();
			if (keyColumn == -1) {
				return false;
			}
			List<int> columnsSelected = uform.GetSelectedColumns();
			List<int> columnsVisible = uform.GetSelectedRows();
			associationColumns[layerIndex] = uform.GetAssociationColumn();
			sizeColumns[layerIndex] = uform.GetSizeColumn();
			int dataSizeColumn = uform.GetDataSizeColumn();
			int areaColumn = uform.GetAreaColumn();
			int count = 0;
			// Saves the area, key, size and data-size columns and the selected column numbers.
			if (xmlWriter != null) {
				xmlWriter.WriteStartElement(SerializerConstants.SHAPE_MULTIPOINT);
				xmlWriter.WriteElementString(SerializerConstants.AREA_COLUMN, ((int)areaColumn).ToString());
				xmlWriter.WriteElementString(SerializerConstants.KEY_COLUMN, ((int)keyColumn).ToString());
				xmlWriter.WriteElementString(SerializerConstants.SIZE_COLUMN, ((int)sizeColumns[layerIndex]).ToString());
				xmlWriter.WriteElementString(SerializerConstants.DATA_SIZE_COLUMN, ((int)dataSizeColumn).ToString());
				xmlWriter.WriteStartElement(SerializerConstants.COLUMNS_VISIBLE);
				count = columnsSelected.Count;
				for (int c = 0; c < count; c++) {
					string name = SerializerConstants.COLUMN_ + c.ToString();
					string value = columnsSelected[c].ToString();
					xmlWriter.WriteElementString(name, value);
				}
				xmlWriter.WriteEndElement();
				xmlWriter.WriteEndElement();
			}

			// Its false result for an empty layer is ignored here, so the dialog path always
			// succeeds once a key column is chosen.
			ReadPolylineRecords(recordsAll, layerIndex, keyColumn, columnsSelected, columnsVisible, ref dataSizeColumn, areaColumn);
			return true;
		}
		/// <returns>true if any polyline is read.</returns>
		private bool ReadPolylineRecords(List<ShapeRecord> recordsAll, int layerIndex, int keyColumn, List<int> columnsSelected, List<int> columnsVisible, ref int dataSizeColumn, int areaColumn)
		{
			// Association, size and data-size columns are appended when missing and remapped to
			// list positions. Example: selected [1, 4] with data-size column 6 gives [1, 4, 6] and
			// dataSizeColumn 2, which indexes the trimmed contents later.
			if (0 <= associationColumns[layerIndex] && columnsSelected.Contains(associationColumns[layerIndex]) == false) {
				columnsSelected.Add(associationColumns[layerIndex]);
				associationColumns[layerIndex] = columnsSelected.Count - 1;
			}
			if (0 <= sizeColumns[layerIndex] && columnsSelected.Contains(sizeColumns[layerIndex]) == false) {
				columnsSelected.Add(sizeColumns[layerIndex]);
				sizeColumns[layerIndex] = columnsSelected.Count - 1;
			}
			if (0 <= dataSizeColumn && columnsSelected.Contains(dataSizeColumn) == false) {
				columnsSelected.Add(dataSizeColumn);
				dataSizeColumn = columnsSelected.Count - 1;
			}

			int Count = columnsSelected.Count;
			List<string> columnTitles = new List<string>(Count);
			for (int c = 0; c < Count; c++) {
				columnTitles.Add(recordsAll[0].ColumnIndexes[columnsSelected[c]]);
			}

			// Rows and parsed polylines are paired positionally up to the shorter count.
			Count = recordsAll.Count;
			if (polylines.Count < Count) {
				Count = polylines.Count;
			}
			List<PolylineRecord> allPolylines = new List<PolylineRecord>(Count);
			for (int c = 0; c < Count; c++) {
				ShapeRecordBase record = recordsAll[c];
				PolylineRecord polyline = new PolylineRecord();
				polyline.ColumnIndexes = record.ColumnIndexes;
				polyline.ColumnContents = record.ColumnContents;
				polyline.Polyline = polylines[c];
				allPolylines.Add(polyline);
			}

			List<PolylineRecord> selectedPolylines = new List<PolylineRecord>();
			// Each selected row within range yields a new record holding only the selected cells,
			// in selection order.
			foreach (int li in columnsVisible) {
				if (allPolylines.Count > li) {
					// create new group of a polyline .
					List<byte[]> contents = new List<byte[]>(columnsSelected.Count);
					for (int c = 0; c < columnsSelected.Count; c++) {
						contents.Add(allPolylines[li].ColumnContents[columnsSelected[c]]);
					}

					PolylineRecord polyline;
					polyline = new PolylineRecord();
					polyline.ColumnIndexes = columnTitles;
					polyline.ColumnContent = encoding.GetString(allPolylines[li].ColumnContents[keyColumn]).Trim();
					polyline.TrackID = areaColumn;
					polyline.ColumnContents = contents;
					polyline.Polyline = allPolylines[li].Polyline;

					// The width defaults to 1. When a data-size column exists, its cell is parsed
					// with only a decimal point allowed, so "12.5" gives 12.5, while a leading
					// space, a sign or an empty cell fails the parse, leaves 0 and makes the width
					// 0.
					float trackSize = 1f;
					if (0 <= dataSizeColumn) {
						double value1 = 0;
						double.TryParse(encoding.GetString(contents[dataSizeColumn]), NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out value1);
						trackSize = (float)value1;
					}
					polyline.TrackSize = trackSize;

					// Kept when any vertex of any non-null part lies in or near a filter polygon,
					// or when there is no filter layer.
					if (0 <= filterLayerIndex && polygonLayers[filterLayerIndex] != null) {
						if (IsPolylineInPolygons(polygonLayers[filterLayerIndex], polyline.Polyline)) {
							selectedPolylines.Add(polyline);
						}
					} else {
						selectedPolylines.Add(polyline);
					}
				}
			}
			// An empty array is stored even when nothing was kept, but the result is false in that
			// case.
			polylineLayers[layerIndex] = selectedPolylines.ToArray();
			return 0 < selectedPolylines.Count;
		}
		/// <summary>
		/// Reads the shape file header and optionally the records.
		/// </summary>
		/// <param name="readAll">True to read the records too.</param>
		/// <param name="layerIndex">Layer index.</param>
		/// <returns>Shape type, -1 if there is no file.</returns>
		private int ReadHeader(bool readAll, int layerIndex)
		{
			// Without an open reader, -1 is returned and nothing is parsed.
			if (reader == null) {
				return -1;
			}
			// wordsRead counts 16-bit words from the start of the file to match the header's file
			// length, which is given in 16-bit words.
			wordsRead = 0;
			// The file code is stored big-endian; anything else aborts with an exception.
			if (ReadBigEndianInt32() != FileCode) {
				throw new System.Exception(tn::Exceptions.INVALID_SHAPE_FILE);
			}
			int recordType;

			// unused
			for (int i = 0; i < 5; i++) {
				ReadBigEndianInt32();
			}

			// File length is big-endian, while version and shape type are little-endian. After the
			// eight header doubles, wordsRead is 7×2 + 2 + 2 + 8×4 = 50 words, the 100-byte main
			// header.
			fileLength = ReadBigEndianInt32();
			version = ReadInt32();
			recordType = ReadInt32();

			// A null shape type, or a header-only request, returns before the header's bounding
			// box is read.
			if (recordType == 0) {
				return recordType;
			}
			if (!readAll) {
				return recordType;
			}

			// bounding box
			for (int i = 0; i < 8; i++) {
				ReadDouble();
			}
			// Parses every record into the scratch field for its type, which the matching layer
			// method reads next.
			switch (recordType) {
				case 1:
					ReadPoints(layerIndex);
					break;
				case 3:
					ReadPolylines(layerIndex);
					break;
				case 5:
					ReadPolygons(layerIndex);
					break;
				case 0:
				default:
					break;
			}
			return recordType;
		}

		/// <summary>
		/// Reads polyline records.
		/// </summary>
		private void ReadPolylines(int layerIndex)
		{
			// The list is replaced on every call, so only the current file's polylines remain.
			polylines = new List<PolylineShape>();
			while (wordsRead < fileLength) {
				// Any exception, whether end of stream or a count rejected by CheckCount, quietly
				// ends reading and keeps the polylines parsed so far.
				try {
					PolylineShape polyline = ReadPolyline(layerIndex);
					// A non-polyline record stops the loop, and null-shape records, which come
					// back with zero parts, are dropped.
					if (polyline != null) {
						if (0 < polyline.Parts) {
							polylines.Add(polyline);
						}
					} else {
						break;
					}
				} catch (Exception) {
					break;
				}
			}
		}
		/// <summary>
		/// Reads a polyline record.
		/// </summary>
		/// <returns>null if the record is not a polyline.</returns>
		private PolylineShape ReadPolyline(int layerIndex)
		{
			PolylineShape polyline = new PolylineShape();
			// The record header adds 4 words; its length counts only the content after the header,
			// in words.
			polyline.ContentHeader = ReadRecordHeader();
			int contentStart = wordsRead;
			int shapeType = ReadInt32();
			// A null-shape record is accepted only when its header length is 0, and it is returned
			// with zero parts.
			if (shapeType == 0 && polyline.ContentHeader.RecordLength == 0) {
				return polyline;
			}
			// Any other shape type ends the polyline read for the whole file.
			if (shapeType != 3) {
				return null;
			}

			polyline.BoundingBox = new double[4];
			for (int i = 0; i < 4; i++) {
				polyline.BoundingBox[i] = ReadDouble();
			}
			int parts = ReadInt32();
			int points = ReadInt32();
			// Each part start index takes 4 bytes, so the part count is checked against the
			// remaining bytes before arrays are allocated from it.
			CheckCount(parts, sizeof(int));
			polyline.Parts = parts;
			polyline.Points = new PointDouble2D[parts][];
			int[] indexes = new int[parts];
			for (int i = 0; i < parts; i++) {
				indexes[i] = ReadInt32();
			}
			int pointsRead = 0;
			// foreach part
			for (int p = 0; p < parts; p++) {
				// If read part count form indexes, otherwise compute.
				int partPoints = 0;
				// Part sizes come from consecutive start indexes, and the last part takes what
				// remains. Example: 10 points with starts [0, 4, 7] give parts of 4, 3 and 3.
				if (p == parts - 1) {
					partPoints = points - pointsRead;
				} else {
					partPoints = indexes[p + 1] - indexes[p];
				}
				if (partPoints > 0) {
					// Each point is two doubles, 16 bytes, so the point count is checked before
					// allocating.
					CheckCount(partPoints, 2 * sizeof(double));
					double px = ReadDouble();
					double py = ReadDouble();
					// A non-zero layer offset shifts X by a map distance computed at the point's
					// unshifted latitude, and shifts Y by the offset converted to latitude.
					if (layerOffsets != null) {
						if (layerOffsets[layerIndex].X != 0 || layerOffsets[layerIndex].Y != 0) {
							double xAdjustment = ChartTools.CalculateMapDistance(layerOffsets[layerIndex].X, py);
							double yAdjustment = ChartTools.CalculateMapLatitude(layerOffsets[layerIndex].Y);
							px += xAdjustment;
							py += yAdjustment;
						}
					}
					PointDouble2D[] partPoints1;
					partPoints1 = new PointDouble2D[partPoints];
					int added = 0;
					partPoints1[added] = new PointDouble2D(px, py);
					for (int i = 1; i < partPoints; i++) {
						px = ReadDouble();
						py = ReadDouble();
						if (layerOffsets != null) {
							if (layerOffsets[layerIndex].X != 0 || layerOffsets[layerIndex].Y != 0) {
								double xAdjustment = ChartTools.CalculateMapDistance(layerOffsets[layerIndex].X, py);
								double yAdjustment = ChartTools.CalculateMapLatitude(layerOffsets[layerIndex].Y);
								px += xAdjustment;
								py += yAdjustment;
							}
						}
						// A point equal to the previous kept point is dropped. Example: (1,1),
						// (1,1), (2,2) keeps two points.
						if (px != partPoints1[added].X || py != partPoints1[added].Y) {
							partPoints1[++added] = new PointDouble2D(px, py);
						}
					}
					pointsRead += partPoints;
					// A part with fewer than two distinct points becomes a null entry, which the
					// containment tests skip.
					if (added < 1) {
						polyline.Points[p] = null;
					} else {
						if (partPoints1.Length != added + 1) {
							Array.Resize(ref partPoints1, added + 1);
						}
						polyline.Points[p] = partPoints1;
					}
				}
			}
			// Reads the rest of the record content 4 bytes at a time, so the next read starts at
			// the next record header.
			while (wordsRead < contentStart + polyline.ContentHeader.RecordLength) {
				ReadInt32();
			}
			return polyline;
		}
		/// <summary>
		/// Reads point records.
		/// </summary>
		private void ReadPoints(int layerIndex)
		{
			// Stays null when no point record is read, which gives ReadPointLayer an empty layer.
			pointRecords = null;
			List<PointRecord> points = new List<PointRecord>(1000);
			while (wordsRead < fileLength) {
				// The record length is not used; each record is read as a type followed by two
				// doubles.
				ReadRecordHeader();
				int shapeType = ReadInt32();
				// Types 1 and 0 are both read as carrying coordinates; any other type ends the
				// loop.
				if (shapeType != 1 && shapeType != 0) {
					break;
				}
				float x = (float)ReadDouble();
				float y = (float)ReadDouble();

				if (layerOffsets != null) {
					if (layerOffsets[layerIndex].X != 0 || layerOffsets[layerIndex].Y != 0) {
						// Applies the same offset shift as the polyline reader, but using the
						// float latitude.
						x += (float)ChartTools.CalculateMapDistance(layerOffsets[layerIndex].X, y);
						y += (float)ChartTools.CalculateMapLatitude(layerOffsets[layerIndex].Y);
					}
				}

				points.Add(new PointRecord(x, y));
			}
			if (0 < points.Count) {
				pointRecords = points.ToArray();
			}
		}
		/// <summary>
		/// Reads polygon records.
		/// </summary>
		private void ReadPolygons(int layerIndex)
		{
			// Unlike polylines, this list is cleared in place; exceptions from here propagate out
			// of ReadFiles.
			polygons.Clear();
			while (wordsRead < fileLength) {
				PolygonShape polygon = ReadPolygon(layerIndex);
				if (polygon == null) {
					break;
				}
				if (0 < polygon.Parts) {
					polygons.Add(polygon);
				} else {
					// A zero-part polygon is not stored; with a debugger attached it also pauses
					// execution.
					if (Debugger.IsAttached) {
						Debugger.Break();
					}
				}
			}
		}

		/// <summary>
		/// Reads a polygon record.
		/// </summary>
		/// <returns>null if the record is not a polygon.</returns>
		private PolygonShape ReadPolygon(int layerIndex)
		{
			PolygonShape polygon = new PolygonShape();
			polygon.ContentHeader = ReadRecordHeader();
			// The box is allocated before the type check, so a null shape keeps an all-zero box.
			polygon.BoundingBox = new double[4];
			int shapeType = ReadInt32();
			// A null shape is accepted when its content is just the 2-word type field, and it is
			// returned with zero parts.
			if (shapeType == 0 && polygon.ContentHeader.RecordLength == 2) {
				return polygon;
			}
			if (shapeType != 5) {
				return null;
			}

			for (int i = 0; i < 4; i++) {
				polygon.BoundingBox[i] = ReadDouble();
			}
			polygon.Parts = ReadInt32();
			int points = ReadInt32();
			// Part starts are checked for room in the remaining bytes before the arrays are sized
			// from the count.
			CheckCount(polygon.Parts, sizeof(int));
			polygon.Points = new PointDouble2D[polygon.Parts][];
			int[] indexes = new int[polygon.Parts];
			for (int i = 0; i < polygon.Parts; i++) {
				indexes[i] = ReadInt32();
			}
			int pointsRead = 0;
			// foreach part
			for (int p = 0; p < polygon.Parts; p++) {
				// If read part count form indexes, otherwise compute.
				int partPoints = 0;
				// Part sizes are derived as in ReadPolyline: differences of start indexes, with
				// the last part taking the remainder.
				if (p == polygon.Parts - 1) {
					partPoints = points - pointsRead;
				} else {
					partPoints = indexes[p + 1] - indexes[p];
				}
				if (partPoints > 0) {
					CheckCount(partPoints, 2 * sizeof(double));
					PointDouble2D point;
					point = new PointDouble2D();
					point.X = ReadDouble();
					point.Y = ReadDouble();
					// The offset shift matches ReadPolyline and is applied before the duplicate
					// check.
					if (layerOffsets != null) {
						if (layerOffsets[layerIndex].X != 0 || layerOffsets[layerIndex].Y != 0) {
							double xAdjustment = ChartTools.CalculateMapDistance(layerOffsets[layerIndex].X, point.Y);
							double yAdjustment = ChartTools.CalculateMapLatitude(layerOffsets[layerIndex].Y);
							point = new PointDouble2D(point.X + xAdjustment, point.Y + yAdjustment);
						}
					}
					PointDouble2D[] singlePoints;
					singlePoints = new PointDouble2D[partPoints];

					int added = 0;
					singlePoints[added] = point;

					pointsRead++;
					for (int i = 1; i < partPoints; i++) {
						point = new PointDouble2D();
						point.X = ReadDouble();
						point.Y = ReadDouble();
						if (layerOffsets != null) {
							if (layerOffsets[layerIndex].X != 0 || layerOffsets[layerIndex].Y != 0) {
								double xAdjustment = ChartTools.CalculateMapDistance(layerOffsets[layerIndex].X, point.Y);
								double yAdjustment = ChartTools.CalculateMapLatitude(layerOffsets[layerIndex].Y);
								point = new PointDouble2D(point.X + xAdjustment, point.Y + yAdjustment);
							}
						}
						// Consecutive duplicate vertices are dropped, and a closing vertex equal
						// to the first one is kept.
						if (point.X != singlePoints[added].X || point.Y != singlePoints[added].Y) {
							singlePoints[++added] = point;
						}
						pointsRead++;
					}
					// Always trims to the kept vertices, so a part can end up with a single point;
					// parts with no points stay null.
					Array.Resize(ref singlePoints, added + 1);
					polygon.Points[p] = singlePoints;
				}
			}
			return polygon;
		}
		/// <summary>
		/// Verifies that a count read from the file fits in the remaining file data.
		/// </summary>
		private void CheckCount(int count, int itemSize)
		{
			// Rejects negative counts and counts larger than the remaining bytes divided by the
			// item size. Example: with 100 bytes left and 16-byte points, 6 are allowed and 7
			// throw.
			if (count < 0 || (reader.BaseStream.Length - reader.BaseStream.Position) / itemSize < count) {
				throw new System.Exception(tn::Exceptions.INVALID_SHAPE_FILE);
			}
		}
		/// <summary>
		/// Reads a record header.
		/// </summary>
		private RecordHeader ReadRecordHeader()
		{
			// Both header fields are big-endian and together add 4 words to wordsRead.
			RecordHeader contentHeader = new RecordHeader();
			contentHeader.RecordNumber = ReadBigEndianInt32();
			contentHeader.RecordLength = ReadBigEndianInt32();
			return contentHeader;
		}

		/// <summary>
		/// Dbase.
		/// </summary>
		/// <param name="fname">File name.</param>
		/// <returns>Records, null if there are none.</returns>
		public List<ShapeRecord> ReadDbf(string fname)
		{
			// The reader field is shared, so an open geometry stream is disposed before the table
			// is opened.
			if (reader != null) {
				reader.Dispose();
				reader = null;
			}
			wordsRead = 0;

			// The table path is fname up to its last tn::Const.Text.SPACE plus SDB_; without that
			// character, Substring gets -1 and throws.
			string dbfPath = fname.Substring(0, fname.LastIndexOf(tn::Const.Text.SPACE)) + SDB_;
			reader = new BinaryReader(File.Open(dbfPath, FileMode.Open));

			// Skips the dBASE version byte and the three date bytes.
			reader.ReadByte();
			reader.ReadByte();
			reader.ReadByte();
			reader.ReadByte();

			// The little-endian record count is the only header value used.
			int recordsCount = ReadInt32();
			// header size
			reader.ReadInt16();
			// size of a single record
			reader.ReadInt16();

			// unused reads
			for (int c = 12; c <= 27; c++)
				reader.ReadByte();

			// Together with the reads above, this reaches offset 32, where the 32-byte field
			// descriptors begin.
			reader.ReadByte();
			reader.ReadByte();
			reader.ReadInt16();

			// The end byte is 13.
			byte nextByte = 0;
			// This local shadows the encoding field, so column titles are decoded with
			// Encoding.Default while cell values are decoded later with the chosen encoding.
			System.Text.Encoding encoding = Encoding.Default;

			List<DbfColumn> columnsDescription = new List<DbfColumn>();
			do {
				byte[] bytes = reader.ReadBytes(11);
				int length = bytes.Length;
				// Titles are null-padded to 11 bytes; "NAME" followed by seven zero bytes becomes
				// "NAME".
				while (0 < length && bytes[length - 1] == 0) {
					--length; // Strip trailing nulls.
				}
				string columntTitle = encoding.GetString(bytes, 0, length);

				bytes = reader.ReadBytes(1);
				string columnCharacterType = encoding.GetString(bytes);

				// unused
				for (int i = 12; i <= 15; i++) {
					reader.ReadByte();
				}
				// The single length byte gives each cell's fixed width; the remaining descriptor
				// bytes are skipped to make up 32.
				int columnValuesSize = reader.ReadByte();

				// unused
				reader.ReadByte();
				reader.ReadInt16();

				// unused
				reader.ReadByte();

				reader.ReadInt16();

				// unused
				reader.ReadByte();

				// unused
				for (int i = 24; i <= 30; i++) {
					reader.ReadByte();
				}
				// unused
				reader.ReadByte();

				// Descriptors continue until the next byte is 13, the header terminator; the
				// do-while assumes at least one column.
				nextByte = (byte)reader.PeekChar();
				DbfColumn col = new DbfColumn();
				col.Title = columntTitle;
				col.ValueSize = columnValuesSize;
				col.TypeNum = columnCharacterType;
				columnsDescription.Add(col);

			} while (nextByte != 13);

			// Consumes the terminator so the first record's deletion flag comes next.
			reader.ReadByte();

			// Each record is preceded by a single byte, a space (0x20) if the record is not deleted, an asterisk (0x2A) if it is deleted.
			long remainingBytes = reader.BaseStream.Length - reader.BaseStream.Position;
			// Initial capacity is capped by the bytes left, so a count of 1,000,000 with 5,000
			// bytes remaining reserves 5,000 entries.
			List<ShapeRecord> records = new List<ShapeRecord>((int)Math.Max(0, Math.Min(recordsCount, remainingBytes)));
			for (int r = 0; r < recordsCount; r++) {
				bool deleted = reader.ReadByte() == 0x2A;

				ShapeRecord record = new ShapeRecord();
				// Values
				for (int c = 0; c < columnsDescription.Count; c++) {
					DbfColumn col = columnsDescription[c];
					// Cells are always consumed, even for deleted rows, to stay aligned with the
					// fixed-width layout; kept cells stay as raw bytes for later decoding.
					byte[] buffer = reader.ReadBytes(col.ValueSize);
					if (deleted == false) {
						record.ColumnContent = string.Empty;
						record.ColumnIndexes.Add(col.Title);
						record.ColumnTypes.Add(col.TypeNum);
						record.ColumnContents.Add(buffer);
					}
				}
				if (deleted == false) {
					records.Add(record);
				}
			}

			reader.Dispose();
			reader = null;

			// A table with no live rows yields null, which callers treat as "skip this layer".
			if (records.Count < 1) {
				return null;
			}
			return records;
		}
		/// <summary>
		/// Reads big endian int32
		/// </summary>
		private int ReadBigEndianInt32()
		{
			// Assembles the bytes most significant first: 00 00 27 0A gives 9994.
			wordsRead += 2;
			byte[] buffer = reader.ReadBytes(4);
			return (buffer[0] << 24) | (buffer[1] << 16) | (buffer[2] << 8) | (buffer[3]);
		}
		/// <summary>
		/// Reads int32
		/// </summary>
		private int ReadInt32()
		{
			// Little-endian, as BinaryReader reads; adds 2 words to keep wordsRead in step with
			// the file length.
			wordsRead += 2;
			return reader.ReadInt32();
		}
		/// <summary>
		/// Reads double
		/// </summary>
		private double ReadDouble()
		{
			// A double is 8 bytes, so this adds 4 words.
			wordsRead += 4;
			return reader.ReadDouble();
		}
		/// <summary>
		/// Determines if any point of a polyline is inside any of the polygons.
		/// </summary>
		/// <returns>true when any of polygons contain a point of the polyline.</returns>
		private static bool IsPolylineInPolygons(PolygonRecord[] polygonRecords, PolylineShape polyline)
		{
			// Returns on the first vertex found in any part of any filter polygon, so touching by
			// a single vertex is enough.
			for (int li = polygonRecords.Length, ip = 0; ip < li; ip++) {
				PolygonShape polygonInPolygons = polygonRecords[ip].Polygon;
				for (int pp = 0; pp < polyline.Points.Length; pp++) {
					if (polyline.Points[pp] == null) {
						continue;
					}
					foreach (PointDouble2D pozisyon in polyline.Points[pp]) {
						// Each vertex is tested first against the filter polygon's bounding box,
						// so the ray cast runs only for candidate points. Null polyline parts are
						// skipped above.
						if (IsInBounds(polygonInPolygons.BoundingBox, pozisyon)) {
							// see if a point is containted in any of a polygon.
							for (int i = 0; i < polygonInPolygons.Points.Length; i++) {
								if (IsPointInPolygon(pozisyon, polygonInPolygons.Points[i])) {
									return true;
								}
							}
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Find a polygon, from polygons, containing "polygon".
		/// </summary>
		/// <returns>true when any of polygons contain a point of the polygon.</returns>
		private static bool IsPolygonInPolygons(PolygonRecord[] polygonRecords, PolygonShape polygon)
		{
			// A polygon passes when any one of its vertices is in or near a filter polygon, so
			// partial overlap is enough.
			for (int li = polygonRecords.Length, ip = 0; ip < li; ip++) {
				PolygonShape polygonInPolygons = polygonRecords[ip].Polygon;
				for (int p = 0; p < polygon.Points.Length; p++) {
					if (polygon.Points[p] == null) {
						continue;
					}
					foreach (PointDouble2D pozisyon in polygon.Points[p]) {
						if (IsInBounds(polygonInPolygons.BoundingBox, pozisyon)) {
							// see if a point is containted in any of a polygon.
							for (int i = 0; i < polygonInPolygons.Points.Length; i++) {
								if (IsPointInPolygon(pozisyon, polygonInPolygons.Points[i])) {
									return true;
								}
							}
						}
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Detects points inside polygons.
		/// </summary>
		/// <param name="polygonRecords">Array of polygons.</param>
		/// <param name="point">Point.</param>
		/// <returns>true if point is inside polygons.</returns>
		internal static bool IsPointInPolygons(PolygonRecord[] polygonRecords, PointDouble2D point)
		{
			// Every filter polygon is tried, and the point is tested against each part only when
			// it lies inside that polygon's box.
			for (int li = polygonRecords.Length, ip = 0; ip < li; ip++) {
				PolygonShape polygonInPolygons = polygonRecords[ip].Polygon;
				if (IsInBounds(polygonInPolygons.BoundingBox, point)) {
					for (int pp = 0; pp < polygonInPolygons.Parts; pp++) {
						if (IsPointInPolygon(point, polygonInPolygons.Points[pp])) {
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Determines if a point is inside a polygon or near to its vertices.
		/// </summary>
		/// <param name="point">Point.</param>
		/// <param name="coordinates">Polygon vertices.</param>
		/// <returns>True if point is contained in the polygon.</returns>
		public static bool IsPointInPolygon(PointDouble2D point, PointDouble2D[] coordinates)
		{
			// Even-odd ray casting: for each edge whose endpoints lie on opposite sides of the
			// point's latitude, the flag flips when the crossing lies east of the point. Example:
			// the square (0,0), (2,0), (2,2), (0,2) with point (1,1) flips only on the edge at
			// X=2, so the point is inside. The straddle test guarantees the division never has
			// equal Y values. The same loop tracks the nearest vertex by squared coordinate
			// distance, and coordinates must be non-empty because it is indexed afterwards.
			int numVertices = coordinates.Length;
			double doLat = point.Y;
			double doLon = point.X;
			bool boundaryFlag = false;
			int j = numVertices - 1;
			double minDistance = Double.MaxValue;
			PointFloat p1 = new PointFloat((float)point.X, (float)point.Y);

			int minIndex = 0;
			for (int i = 0; i < numVertices; i++) {
				if (((coordinates[i].Y > doLat) != (coordinates[j].Y > doLat)) &&
				  (doLon < (coordinates[j].X - coordinates[i].X) * (doLat - coordinates[i].Y) / (coordinates[j].Y - coordinates[i].Y) + coordinates[i].X))
					boundaryFlag = !boundaryFlag;
				double dH = p1.X - coordinates[i].X;
				double dV = p1.Y - coordinates[i].Y;
				double distance = dH * dH + dV * dV;
				if (distance < minDistance) {
					minDistance = distance;
					minIndex = i;
				}
				j = i;
			}
			// If the map distance to the nearest vertex is below 2, the point counts as inside
			// regardless of the ray result.
			PointFloat p2 = new PointFloat((float)coordinates[minIndex].X, (float)coordinates[minIndex].Y);
			minDistance = ChartTools.CalculateMapDistance(p1, p2);
			if (minDistance < 2) {
				boundaryFlag = true;
			}
			return boundaryFlag;
		}
		/// <summary>
		/// Point is inside a bounding box.
		/// </summary>
		/// <param name="boundingBox">Bounding box.</param>
		/// <param name="shapePoint">Point</param>
		private static bool IsInBounds(double[] boundingBox, PointDouble2D shapePoint)
		{
			// Inclusive test against the [min X, min Y, max X, max Y] box, so points on an edge
			// count as inside.
			return boundingBox[0] <= shapePoint.X && shapePoint.X <= boundingBox[2] && boundingBox[1] <= shapePoint.Y && shapePoint.Y <= boundingBox[3];
		}

		/// <summary>To string.</summary>
		public override string ToString()
		{
			// Returns an empty string rather than a description of the reader.
			return "";
		}
		#endregion

		#region serializer stuff

		#region member classes

		/// <summary>
		/// One polygon record; Parts is the count from the file, and a part with no points keeps a
		/// null entry in Points.
		/// </summary>
		internal class PolygonShape
		{
			internal RecordHeader ContentHeader;
			internal double[] BoundingBox;
			internal int Parts;
			internal PointDouble2D[][] Points;
		}
		/// <summary>
		/// One polyline record; parts with fewer than two distinct points are null entries in
		/// Points.
		/// </summary>
		internal class PolylineShape
		{
			internal RecordHeader ContentHeader;
			internal double[] BoundingBox;
			internal int Parts;
			internal PointDouble2D[][] Points;
		}
		/// <summary>
		/// A point feature; the float constructor receives coordinates that ReadPoints has already
		/// shifted by the layer offset.
		/// </summary>
		internal class PointRecord : ShapeRecord
		{
			internal PointDouble2D Point;

			public PointRecord()
			{
			}
			public PointRecord(float x, float y)
			{
				Point.X = x;
				Point.Y = y;
			}
		}
		internal class PolygonRecord : ShapeRecord
		{
			internal PolygonShape Polygon;
		}
		/// <summary>
		/// Polyline feature plus its drawn width, which is 1 unless a data-size column supplies a
		/// value.
		/// </summary>
		internal class PolylineRecord : ShapeRecord
		{
			internal PolylineShape Polyline;
			internal float TrackSize;
		}
		/// <summary>
		/// Both values are read big-endian; RecordLength counts the content in 16-bit words,
		/// excluding the 8-byte header.
		/// </summary>
		internal struct RecordHeader
		{
			internal int RecordNumber;
			internal int RecordLength;
		}
		/// <summary>
		/// One dBASE field descriptor; ValueSize bytes are read for this column in every record,
		/// and TypeNum holds the one-character type code as text.
		/// </summary>
		internal struct DbfColumn
		{
			/// <summary>Title of a column. (1-11bytes)</summary>
			internal string Title;
			/// <summary>Column value encoding type. (12th byte)</summary>
			internal string TypeNum;
			/// <summary>Size of a column of values. (16th byte)</summary>
			internal int ValueSize;
		}
		#endregion

		#endregion
	}
	#endregion

}
