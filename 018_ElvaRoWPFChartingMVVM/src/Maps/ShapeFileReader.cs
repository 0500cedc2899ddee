/*
 * Loads map layers from shapefiles into arrays of point, polyline and polygon items, taking
 * geometry from the .shp file and attributes from the matching .dbf file. For each layer,
 * GetEnabledShpFileRecordType parses the .shp header and every record into shared scratch fields
 * (points, polylineShapes, polygonShapes). GetDbfTable then loads the attribute rows, and a
 * Read*Layer or Read* method pairs shapes with rows by position, keeps the chosen ones and may
 * clip them against a chosen polygon layer. ReadFiles drives this through dialogs and
 * ReadCachedShp drives it from a saved MapConfiguration; both end with SetBoundaries, which widens
 * the area min/max values. All parsing steps share one BinaryReader field and a word-counting
 * position field, so they must run one at a time in that order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;
using ElvaRo.WPF.ChartingMVVM.Maps.Configuration;

namespace ElvaRo.WPF.ChartingMVVM.Maps
{
    [Description("Shape file reader.")]
    [TypeConverter(typeof(GeneralTypeConverter))]
    internal class ShapeFileReader : Component
    {
        /// <summary>
        /// Shared by every parsing step. Each phase opens its own file into it: ReadFiles and
        /// ReadCachedShp open the .shp, and GetDbfTable first disposes any reader still open and
        /// then opens the .dbf. Callers dispose it and set it to null between phases.
        /// </summary>
        internal BinaryReader binaryReader;
        /// <summary>
        /// The .shp file length from the main header. Like position, it counts 16-bit words, not
        /// bytes, so the record loops stop when position reaches it.
        /// </summary>
        private int fileLength;
        private int version;
        /// <summary>
        /// Point records of the most recent point layer, in file order. ReadPointLayer pairs them
        /// with .dbf rows by index, so a null-shape record still takes a slot.
        /// </summary>
        private PointItem[] points;
        /// <summary>
        /// Count of 16-bit words consumed from the .shp since the start of the header. Each 4-byte
        /// int adds 2 and each 8-byte double adds 4, which matches the shapefile's own length
        /// fields. Only the Read* helpers advance it, so every .shp read must go through them.
        /// </summary>
        private int position;
        /// <summary>
        /// One array per layer index, filled by the matching Read* method. A layer of another type
        /// leaves its slot null, and ReadPolygons also leaves it null when no polygon was kept.
        /// </summary>
        internal PolygonItem[][] polygonLayers;
        internal PointItem[][] pointLayers;
        internal PolylineItem[][] polylineLayers;
        /// <summary>
        /// Per layer, the field chosen as the area attribute. Point and polyline readers overwrite
        /// it with that field's position inside the item's filtered bytesRecords, while
        /// ReadPolygons keeps the raw .dbf field index.
        /// </summary>
        internal int[] attributeIndices;
        /// <summary>
        /// Per layer, the item-name field. Like attributeIndices, the point and polyline readers
        /// remap it to a position in the filtered field list once the field is appended.
        /// </summary>
        internal int[] itemNameIndices;
        internal string[] layerNames;
        internal MapLayer.LayerType[] layerTypes;
        /// <summary>
        /// Per-layer coordinate shift. Each shape reader adds the converted X offset to longitude
        /// and the converted Y offset to latitude. A null array, or a zero offset, leaves
        /// coordinates unchanged; ReadCachedShp sets the array to null.
        /// </summary>
        internal PointDouble2D[] layerOffsets;
        /// <summary>
        /// Optional log sink. When it is null, every logging block is skipped; otherwise each layer
        /// writes one element holding its path, type, encoding and style choices.
        /// </summary>
        private XmlWriter _methodLogXmlWriter;
        /// <summary>
        /// The four area properties return fields that start at float.MinValue or float.MaxValue,
        /// so until SetBoundaries has seen a shape they hold those extremes rather than real
        /// coordinates.
        /// </summary>
        [Description("Area longitude maximum.")]
        public float LongitudeMax
        {
            get
            {
                return longitudeMax;
            }
        }
        [Description("Area latitude maximum.")]
        public float LatitudeMax
        {
            get
            {
                return latitudeMax;
            }
        }
        [Description("Area longitude minimum.")]
        public float LongitudeMin
        {
            get
            {
                return longitudeMin;
            }
        }
        [Description("Area latitude minimum.")]
        public float LatitudeMin
        {
            get
            {
                return latitudeMin;
            }
        }
        /// <summary>
        /// The encoding that decodes .dbf field bytes into item names and values. ReadFiles
        /// overwrites it for each layer from the dialog, and ReadCachedShp from the layer
        /// configuration, so after a read it holds the last layer's choice.
        /// </summary>
        public Encoding CharacterEncoding
        {
            get
            {
                return encodingToUse;
            }
            set
            {
                encodingToUse = value;
            }
        }
        /// <summary>
        /// Polygon records of the most recent polygon layer, in file order, including empty
        /// null-shape records. Keeping them holds each shape at the same index as its .dbf row.
        /// </summary>
        private List<PolygonShape> polygonShapes = new List<PolygonShape>();
        /// <summary>
        /// Polyline records of the most recent polyline layer. Records without parts are left out,
        /// so the list holds only shapes with parts, in file order.
        /// </summary>
        private List<PolylineShape> polylineShapes = new List<PolylineShape>();
        /// <summary>
        /// Index of a polygon layer that clips the others. Items are kept only when they fall
        /// inside or touch that layer's polygons; -1 turns clipping off. If that layer has not been
        /// read yet, its slot is null and nothing is clipped.
        /// </summary>
        internal int gridCellSize = -1;
        /// <summary>
        /// The min fields start at float.MaxValue and the max fields at float.MinValue, so the
        /// first coordinate SetBoundaries compares replaces them. ReadFiles and ReadCachedShp do
        /// not reset them, so a second read can only widen the area.
        /// </summary>
        internal float longitudeMax = float.MinValue;
        internal float latitudeMax = float.MinValue;
        internal float longitudeMin = float.MaxValue;
        internal float latitudeMin = float.MaxValue;
        [NonSerialized]
        internal static readonly Encoding encoding = Encoding.UTF8;
        /// <summary>
        /// Starts as UTF-8 and is the fallback when the user cancels the encoding dialog in
        /// ReadFiles.
        /// </summary>
        [NonSerialized]
        internal Encoding encodingToUse = encoding;
        /// <summary>
        /// Constructor.
        /// </summary>
        [Description("Constructor.")]
        public ShapeFileReader()
        {
        }
        /// <summary>
        /// Read file data.
        /// </summary>
        [Description("Read file data.")]
        public bool ReadFiles(string[] filePaths, string[] names, MapLayer.LayerType[] layerTypes, PointDouble2D[] offsets, int gridCellSize, XmlWriter methodLogXmlWriter)
        {
            // Drops the previous results before the layer count is checked, so an empty path list
            // returns false with no old layers left.
            polygonLayers = null;
            points = null;
            polylineLayers = null;
            layerNames = names;
            this.layerTypes = layerTypes;
            layerOffsets = offsets;
            this.gridCellSize = gridCellSize;
            _methodLogXmlWriter = methodLogXmlWriter;
            int num = filePaths.Length;
            if (num == 0)
            {
                return false;
            }
            // Every per-layer array is sized to the path count, so index i always refers to
            // filePaths[i], names[i], layerTypes[i] and offsets[i].
            polygonLayers = new PolygonItem[num][];
            pointLayers = new PointItem[num][];
            polylineLayers = new PolylineItem[num][];
            attributeIndices = new int[num];
            itemNameIndices = new int[num];
            // Layers are read from the last index to the first. A clip layer at gridCellSize is
            // therefore already read only when its index is higher than the layer being clipped.
            // When the clip layer itself is read, its slot is still null, so all of its items are
            // kept.
            for (int num3 = num - 1; 0 <= num3; num3--)
            {
                bool isSuccess = false;
                string filePath = filePaths[num3];
                // The .shp is opened read-only. GetEnabledShpFileRecordType then parses the header
                // and all records into the scratch shape fields before the reader is released.
                this.binaryReader = new BinaryReader(File.Open(filePath, FileMode.Open, FileAccess.Read));
                // Returns the shape type from the header: 1 fills points, 3 fills polylineShapes
                // and 5 fills polygonShapes. The switch further down uses the same codes.
                int shpRecordType = GetEnabledShpFileRecordType(readShxDbfData: true, num3);
                ChartTools.DisposeAndNull(ref binaryReader);
                int attributeIndex = -1;
                // The encoding and name-field dialog. When it reports no usable data, the layer is
                // skipped without any error and the loop moves on, so its slot in each layer array
                // stays null.
                RecordEncodingSelector shapeFileDBF = new RecordEncodingSelector(filePath, layerNames[num3]);
                if (shapeFileDBF.DataOK())
                {
                    if (shapeFileDBF.ShowDialog() == DialogResult.OK)
                    {
                        encodingToUse = shapeFileDBF.GetEncoding();
                        attributeIndex = shapeFileDBF.GetNameFieldIndex();
                    }
                    else
                    {
                        // On cancel, decoding falls back to UTF-8 and attributeIndex stays -1, so
                        // no names are removed.
                        encodingToUse = encoding;
                    }
                    // Builds the .dbf path by cutting the file path at its last "shp" and
                    // appending "dbf". For example, "roads.shp" becomes "roads.dbf".
                    List<Row> dbfTable = GetDbfTable(filePath.Substring(0, filePath.LastIndexOf("shp")) + "dbf");
                    // Every selected name is compared against the decoded name field of every row.
                    // Each match has that field's bytes set to null, so the change carries into
                    // the table handed to the layer readers.
                    if (0 <= attributeIndex)
                    {
                        List<string> list = shapeFileDBF.GetSelectedNames();
                        if (0 < list.Count)
                        {
                            foreach (string db in list)
                            {
                                foreach (Row row in dbfTable)
                                {
                                    if (encodingToUse.GetString(row.bytesRecords[attributeIndex]) == db)
                                    {
                                        row.bytesRecords[attributeIndex] = null;
                                    }
                                }
                            }
                        }
                    }
                    ChartTools.DisposeAndNull(ref binaryReader);
                    // GetDbfTable returns null when the table has no live rows, and the layer is
                    // then skipped. Once a table exists, any reader failure aborts the whole load
                    // with false.
                    if (dbfTable != null)
                    {
                        if (_methodLogXmlWriter != null)
                        {
                            _methodLogXmlWriter.WriteStartElement("Layer " + num3.ToString());
                            _methodLogXmlWriter.WriteElementString("Filepath", filePaths[num3]);
                            _methodLogXmlWriter.WriteElementString("LayerName", layerNames[num3]);
                            _methodLogXmlWriter.WriteElementString("LayerType", this.layerTypes[num3].ToString());
                            _methodLogXmlWriter.WriteElementString("CharacterSet", encodingToUse.ToString());
                        }
                        // Shape types other than 1, 3 and 5 leave isSuccess false, which makes
                        // ReadFiles return false.
                        switch (shpRecordType)
                        {
                            case 1:
                                isSuccess = ReadPointLayer(dbfTable, filePath, num3, attributeIndex);
                                break;
                            case 3:
                                isSuccess = ReadPolylineLayer(dbfTable, filePath, num3, attributeIndex);
                                break;
                            case 5:
                                isSuccess = ReadPolygonLayer(dbfTable, filePath, num3, attributeIndex);
                                break;
                        }
                        if (_methodLogXmlWriter != null)
                        {
                            _methodLogXmlWriter.WriteEndElement();
                        }
                        ChartTools.DisposeAndNull(ref binaryReader);
                        if (!isSuccess)
                        {
                            return false;
                        }
                    }
                }
            }
            // Runs only after every layer succeeded or was skipped, so a failed load leaves the
            // area properties as they were.
            SetBoundaries();
            return true;
        }
        /// <summary>
        /// Rebuilds layers from a saved MapConfiguration instead of dialogs. Every layer reads the
        /// same m_strFileName, and the name fields, displayed fields and colours come from each
        /// layer's configuration. All .dbf rows are offered as items. A point layer still goes
        /// through ReadPointLayer and its dialog.
        /// </summary>
        internal bool ReadCachedShp(MapConfiguration config)
        {
            polygonLayers = null;
            points = null;
            polylineLayers = null;
            layerOffsets = null;
            // The configuration's base layer index becomes the clip layer, so its polygons filter
            // every layer with a lower index.
            gridCellSize = config.m_iBaseLayerIndex;
            _methodLogXmlWriter = null;
            int num = config.m_listLayers.Count;
            if (num == 0)
            {
                return false;
            }
            int num2 = config.m_listLayers.Count;
            if (0 < num2)
            {
                layerNames = new string[num2];
                layerTypes = new MapLayer.LayerType[num2];
                for (int i = 0; i < num2; i++)
                {
                    layerNames[i] = config.m_listLayers[i].m_strName;
                    layerTypes[i] = config.m_listLayers[i].m_layerType;
                }
            }
            polygonLayers = new PolygonItem[num][];
            pointLayers = new PointItem[num][];
            polylineLayers = new PolylineItem[num][];
            attributeIndices = new int[num];
            itemNameIndices = new int[num];
            for (int num3 = num - 1; 0 <= num3; num3--)
            {
                bool isSuccess = false;
                // The configured path is opened as the .shp, and GetDbfTable later derives the
                // .dbf from the same path by swapping the extension.
                binaryReader = new BinaryReader(File.Open(config.m_strFileName, FileMode.Open));
                int shpRecordType = GetEnabledShpFileRecordType(readShxDbfData: true, num3);
                encodingToUse = config.m_listLayers[num3].m_encoding;
                int attributeIndex = -1;
                List<Row> dbfTable = GetDbfTable(config.m_strFileName);
                if (dbfTable == null)
                {
                    binaryReader?.Dispose();
                    binaryReader = null;
                }
                else
                {
                    int i2 = dbfTable.Count;
                    // Lists every row index from 0 to count-1, so each record in the table is a
                    // candidate item for the reader.
                    List<int> list2 = new List<int>(i2);
                    for (int i = 0; i < i2; i++)
                    {
                        list2.Add(i);
                    }
                    switch (shpRecordType)
                    {
                        case 1:
                            isSuccess = ReadPointLayer(dbfTable, config.m_strFileName, num3, attributeIndex);
                            break;
                        case 3:
                            LineConfiguration item2 = config.m_listLayers[num3].m_layerData as LineConfiguration;
                            // m_iLineStrokeWidthField is passed by ref, so ReadPolylines writes
                            // back the field's position inside the filtered field list whenever it
                            // appends that field.
                            isSuccess = ReadPolylines(dbfTable, num3, item2.m_iNameFieldIndex, item2.m_listFields, list2, ref item2.m_iLineStrokeWidthField, item2.m_iColor);
                            break;
                        case 5:
                            PolygonConfiguration item = config.m_listLayers[num3].m_layerData as PolygonConfiguration;
                            isSuccess = ReadPolygons(dbfTable, num3, item.m_iNameFieldIndex, item.m_listFields, list2, item.m_iColor1);
                            break;
                    }
                    binaryReader?.Dispose();
                    binaryReader = null;
                    if (!isSuccess)
                    {
                        return false;
                    }
                }
            }
            SetBoundaries();
            return true;
        }
        /// <summary>
        /// Folds every shape into the area extent. Polygon and polyline bounds are stored as [xMin,
        /// yMin, xMax, yMax], while points use their location. Null layer slots are skipped. Values
        /// are narrowed to float when stored.
        /// </summary>
        private void SetBoundaries()
        {
            if (polygonLayers != null && 0 != polygonLayers.Length)
            {
                for (int i = 0; i < polygonLayers.Length; i++)
                {
                    if (polygonLayers[i] == null)
                    {
                        continue;
                    }
                    for (int j = 0; j < polygonLayers[i].Length; j++)
                    {
                        PolygonItem polygonItem = polygonLayers[i][j];
                        if (polygonItem.polygon.bounds[0] < longitudeMin)
                        {
                            longitudeMin = (float)polygonItem.polygon.bounds[0];
                        }
                        if (polygonItem.polygon.bounds[1] < latitudeMin)
                        {
                            latitudeMin = (float)polygonItem.polygon.bounds[1];
                        }
                        if (longitudeMax < polygonItem.polygon.bounds[2])
                        {
                            longitudeMax = (float)polygonItem.polygon.bounds[2];
                        }
                        if (latitudeMax < polygonItem.polygon.bounds[3])
                        {
                            latitudeMax = (float)polygonItem.polygon.bounds[3];
                        }
                    }
                }
            }
            if (polylineLayers != null && 0 != polylineLayers.Length)
            {
                for (int k = 0; k < polylineLayers.Length; k++)
                {
                    if (polylineLayers[k] == null)
                    {
                        continue;
                    }
                    for (int l = 0; l < polylineLayers[k].Length; l++)
                    {
                        PolylineItem polylineItem = polylineLayers[k][l];
                        if (polylineItem.polyline.bounds[0] < longitudeMin)
                        {
                            longitudeMin = (float)polylineItem.polyline.bounds[0];
                        }
                        if (polylineItem.polyline.bounds[1] < latitudeMin)
                        {
                            latitudeMin = (float)polylineItem.polyline.bounds[1];
                        }
                        if (longitudeMax < polylineItem.polyline.bounds[2])
                        {
                            longitudeMax = (float)polylineItem.polyline.bounds[2];
                        }
                        if (latitudeMax < polylineItem.polyline.bounds[3])
                        {
                            latitudeMax = (float)polylineItem.polyline.bounds[3];
                        }
                    }
                }
            }
            // A missing point array ends the method early. That is safe only because this is the
            // last of the three passes.
            if (this.pointLayers == null || this.pointLayers.Length == 0)
            {
                return;
            }
            for (int m = 0; m < this.pointLayers.Length; m++)
            {
                if (this.pointLayers[m] == null)
                {
                    continue;
                }
                for (int n = 0; n < this.pointLayers[m].Length; n++)
                {
                    PointItem pointItem = this.pointLayers[m][n];
                    if (pointItem.location.X < longitudeMin)
                    {
                        longitudeMin = (float)pointItem.location.X;
                    }
                    if (pointItem.location.Y < latitudeMin)
                    {
                        latitudeMin = (float)pointItem.location.Y;
                    }
                    if (longitudeMax < pointItem.location.X)
                    {
                        longitudeMax = (float)pointItem.location.X;
                    }
                    if (latitudeMax < pointItem.location.Y)
                    {
                        latitudeMax = (float)pointItem.location.Y;
                    }
                }
            }
        }
        /// <summary>
        /// Ask settings for a layer of polygon shapes and read it.
        /// </summary>
        private bool ReadPolygonLayer(List<Row> dbfTable, string shpPath, int layerIndex, int attributeIndex)
        {
            // Shows the layer dialog filled with the table's fields. A cancel, or no legend field
            // chosen (-1), returns false before anything is read.
            global::Maps_WPF_2D_CS.layerform shapefileFormatVector = new global::Maps_WPF_2D_CS.layerform(layerTypes[layerIndex], shpPath, layerNames[layerIndex], attributeIndex);
            shapefileFormatVector.Text = "Map Layer " + layerNames[layerIndex];
            shapefileFormatVector.SetAndFillLayerListData(dbfTable);
            if (shapefileFormatVector.ShowDialog() != DialogResult.OK)
            {
                return false;
            }
            int num = shapefileFormatVector.GetSelectedLayerIndex();
            if (num == -1)
            {
                return false;
            }
            List<int> indicesToDisplay = shapefileFormatVector.GetSelectedItemIndices();
            List<int> itemsToRead = shapefileFormatVector.GetSelectedDescriptios();
            // The dialog's area item becomes the attribute index for this layer. ReadPolygons then
            // appends it to the displayed fields when it is missing.
            attributeIndices[layerIndex] = shapefileFormatVector.GetSelectedAreaItem();
            // The dialog's line-colour ARGB value becomes the items' indexOfAttribute. The two
            // fill colours are only written to the log.
            int num2 = shapefileFormatVector.GetLineColorByArgb();
            int num3 = shapefileFormatVector.GetFillColorByArgb();
            int num4 = shapefileFormatVector.GetFillColorForNullAreaByArgb();
            if (_methodLogXmlWriter != null)
            {
                _methodLogXmlWriter.WriteStartElement("PolygonStyle");
                _methodLogXmlWriter.WriteElementString("IndexOfAttribute", num.ToString());
                _methodLogXmlWriter.WriteElementString("LegendSourceIndex", attributeIndices[layerIndex].ToString());
                _methodLogXmlWriter.WriteElementString("OutlineWidth", num2.ToString());
                _methodLogXmlWriter.WriteElementString("Opacity", num3.ToString());
                _methodLogXmlWriter.WriteElementString("ValueMin", num4.ToString());
                _methodLogXmlWriter.WriteStartElement("Indices");
                int count = indicesToDisplay.Count;
                for (int i = 0; i < count; i++)
                {
                    _methodLogXmlWriter.WriteElementString("Index" + i.ToString(), indicesToDisplay[i].ToString());
                }
                _methodLogXmlWriter.WriteEndElement();
                _methodLogXmlWriter.WriteEndElement();
            }
            // The result of ReadPolygons is not checked: once the dialog is accepted this method
            // returns true, even when no polygon was kept.
            ReadPolygons(dbfTable, layerIndex, num, indicesToDisplay, itemsToRead, num2);
            return true;
        }
        /// <summary>
        /// Read ShapeFile shapes of type Polygon.
        /// </summary>
        private bool ReadPolygons(List<Row> dbfTable, int shapesIndex, int legendSourceIndex, List<int> indicesToDisplay, List<int> itemsToRead, int indexOfAttribute)
        {
            // Holds the header field names of the displayed fields, taken from row 0. Every
            // polygon item of the layer shares this one list.
            List<string> list = new List<string>(indicesToDisplay.Count);
            if (0 <= attributeIndices[shapesIndex] && !indicesToDisplay.Contains(attributeIndices[shapesIndex]))
            {
                indicesToDisplay.Add(attributeIndices[shapesIndex]);
            }
            for (int i = 0; i < indicesToDisplay.Count; i++)
            {
                // Displayed indices beyond the field count are dropped, both here and in each
                // item's bytes, so names and values stay aligned only for indices that exist.
                if (indicesToDisplay[i] < dbfTable[0].rows.Count)
                {
                    list.Add(dbfTable[0].rows[indicesToDisplay[i]]);
                }
            }
            List<PolygonItem> list2 = new List<PolygonItem>();
            int num3;
            for (int j = 0; j < itemsToRead.Count; j++)
            {
                num3 = itemsToRead[j];
                // An item index past the parsed shapes, or a null-shape record with no parts, is
                // skipped. The .dbf row index selects the shape at the same position.
                if (polygonShapes.Count <= num3 || polygonShapes[num3].partCount == 0)
                {
                    continue;
                }
                List<byte[]> list3 = new List<byte[]>();
                for (int i = 0; i < indicesToDisplay.Count; i++)
                {
                    if (indicesToDisplay[i] < dbfTable[num3].bytesRecords.Count)
                    {
                        list3.Add(dbfTable[num3].bytesRecords[indicesToDisplay[i]]);
                    }
                }
                // The legend field is decoded with the layer's encoding and trimmed of the padding
                // spaces in .dbf fields, giving the item's display name.
                string @string = encodingToUse.GetString(dbfTable[num3].bytesRecords[legendSourceIndex]).Trim();
                PolygonItem item = new PolygonItem
                {
                    itemName = @string,
                    rows = list,
                    indexOfAttribute = indexOfAttribute,
                    polygon = polygonShapes[num3],
                    bytesRecords = list3
                };
                // Clipping keeps a polygon only when one of its vertices lies inside, or near, a
                // polygon of the clip layer.
                if (0 <= gridCellSize && polygonLayers[gridCellSize] != null)
                {
                    if (PolygonIntersects(polygonLayers[gridCellSize], item.polygon))
                    {
                        list2.Add(item);
                    }
                }
                else
                {
                    list2.Add(item);
                }
            }
            // An empty result stores null rather than an empty array, and the method then returns
            // false.
            polygonLayers[shapesIndex] = ((0 < list2.Count) ? list2.ToArray() : null);
            return polygonLayers[shapesIndex] != null;
        }
        /// <summary>
        /// Ask settings for a layer of point shapes and read it.
        /// </summary>
        private bool ReadPointLayer(List<Row> dbfTable, string shpPath, int layerIndex, int attributeIndex)
        {
            // Same dialog flow as the polygon reader. A cancel or a legend index of -1 aborts this
            // layer with false.
            global::Maps_WPF_2D_CS.layerform shapefileFormatVector = new global::Maps_WPF_2D_CS.layerform(layerTypes[layerIndex], shpPath, layerNames[layerIndex], attributeIndex);
            shapefileFormatVector.Text = "Graticule Layer " + layerNames[layerIndex];
            shapefileFormatVector.SetAndFillLayerListData(dbfTable);
            if (shapefileFormatVector.ShowDialog() != DialogResult.OK)
            {
                return false;
            }
            int num = shapefileFormatVector.GetSelectedLayerIndex();
            if (num == -1)
            {
                return false;
            }
            List<int> indicesToDisplay = shapefileFormatVector.GetSelectedItemIndices();
            List<int> itemsToRead = shapefileFormatVector.GetSelectedDescriptios();
            attributeIndices[layerIndex] = shapefileFormatVector.GetSelectedAreaItem();
            itemNameIndices[layerIndex] = shapefileFormatVector.GetSelectedAreaColor();
            int lineWidth = shapefileFormatVector.GetLineColorByArgb();
            int count = 0;
            if (_methodLogXmlWriter != null)
            {
                _methodLogXmlWriter.WriteStartElement("ZoomLevelStyle");
                _methodLogXmlWriter.WriteElementString("OutlineWidth", lineWidth.ToString());
                _methodLogXmlWriter.WriteElementString("LegendSourceIndex", num.ToString());
                _methodLogXmlWriter.WriteStartElement("Indices");
                count = indicesToDisplay.Count;
                for (int i = 0; i < count; i++)
                {
                    _methodLogXmlWriter.WriteElementString("Index" + i.ToString(), indicesToDisplay[i].ToString());
                }
                _methodLogXmlWriter.WriteEndElement();
                _methodLogXmlWriter.WriteEndElement();
            }
            // Missing attribute and name fields are appended to the displayed fields, and their
            // stored indices become positions in that list. For example, displayed [2, 5] with
            // attribute field 7 becomes [2, 5, 7] and attributeIndices is 2.
            if (0 <= attributeIndices[layerIndex] && !indicesToDisplay.Contains(attributeIndices[layerIndex]))
            {
                indicesToDisplay.Add(attributeIndices[layerIndex]);
                attributeIndices[layerIndex] = indicesToDisplay.Count - 1;
            }
            if (0 <= itemNameIndices[layerIndex] && !indicesToDisplay.Contains(itemNameIndices[layerIndex]))
            {
                indicesToDisplay.Add(itemNameIndices[layerIndex]);
                itemNameIndices[layerIndex] = indicesToDisplay.Count - 1;
            }
            count = indicesToDisplay.Count;
            List<string> list = new List<string>(count);
            for (int i = 0; i < count; i++)
            {
                list.Add(dbfTable[0].rows[indicesToDisplay[i]]);
            }
            // Pairs point j with .dbf row j up to the shorter of the two counts. The shared
            // PointItem objects in points receive the row's names and bytes.
            count = dbfTable.Count;
            if (points.Length < count)
            {
                count = points.Length;
            }
            List<PointItem> list2 = new List<PointItem>(count);
            for (int j = 0; j < count; j++)
            {
                Row row = dbfTable[j];
                PointItem pointItem = points[j];
                pointItem.rows = row.rows;
                pointItem.bytesRecords = row.bytesRecords;
                list2.Add(pointItem);
            }
            List<PointItem> list3 = new List<PointItem>();
            foreach (int item2 in itemsToRead)
            {
                if (list2.Count <= item2)
                {
                    continue;
                }
                List<byte[]> list4 = new List<byte[]>(indicesToDisplay.Count);
                for (int k = 0; k < indicesToDisplay.Count; k++)
                {
                    // Each item keeps only the displayed fields, in displayed order. Unlike
                    // ReadPolygons, an index outside the row's field list is not checked here.
                    list4.Add(list2[item2].bytesRecords[indicesToDisplay[k]]);
                }
                PointItem item = new PointItem
                {
                    rows = list,
                    itemName = encodingToUse.GetString(list2[item2].bytesRecords[num]).Trim(),
                    indexOfAttribute = lineWidth,
                    bytesRecords = list4,
                    location = list2[item2].location
                };
                // A point is kept under clipping only when it lies inside, or near, a polygon of
                // the clip layer.
                if (0 <= gridCellSize && polygonLayers[gridCellSize] != null)
                {
                    if (IsPointInside(polygonLayers[gridCellSize], item.location))
                    {
                        list3.Add(item);
                    }
                }
                else
                {
                    list3.Add(item);
                }
            }
            // Always stores an array, even an empty one, and returns true.
            pointLayers[layerIndex] = list3.ToArray();
            return true;
        }
        /// <summary>
        /// Ask settings for a layer of polyline shapes and read it.
        /// </summary>
        private bool ReadPolylineLayer(List<Row> dbfTable, string shpPath, int layerIndex, int attributeIndex)
        {
            global::Maps_WPF_2D_CS.layerform shapefileFormatVector = new global::Maps_WPF_2D_CS.layerform(layerTypes[layerIndex], shpPath, layerNames[layerIndex], attributeIndex);
            shapefileFormatVector.Text = "Datapoints Layer " + layerNames[layerIndex];
            shapefileFormatVector.SetAndFillLayerListData(dbfTable);
            if (shapefileFormatVector.ShowDialog() != DialogResult.OK)
            {
                return false;
            }
            int num = shapefileFormatVector.GetSelectedLayerIndex();
            if (num == -1)
            {
                return false;
            }
            List<int> indicesToDisplay = shapefileFormatVector.GetSelectedItemIndices();
            List<int> itemsToRead = shapefileFormatVector.GetSelectedDescriptios();
            attributeIndices[layerIndex] = shapefileFormatVector.GetSelectedAreaItem();
            itemNameIndices[layerIndex] = shapefileFormatVector.GetSelectedAreaColor();
            // The row-width field becomes valueIndex, the field whose text sets each polyline's
            // value. It is passed by ref so its remapped position comes back.
            int valueIndex = shapefileFormatVector.GetSelectedRowWidth();
            int num2 = shapefileFormatVector.GetLineColorByArgb();
            if (_methodLogXmlWriter != null)
            {
                _methodLogXmlWriter.WriteStartElement("PointStyle");
                _methodLogXmlWriter.WriteElementString("IndexOfAttribute", num2.ToString());
                _methodLogXmlWriter.WriteElementString("LegendSourceIndex", num.ToString());
                _methodLogXmlWriter.WriteElementString("ItemNamesIndex", itemNameIndices[layerIndex].ToString());
                _methodLogXmlWriter.WriteElementString("LayerIcon", valueIndex.ToString());
                _methodLogXmlWriter.WriteStartElement("Indices");
                int count = indicesToDisplay.Count;
                for (int i = 0; i < count; i++)
                {
                    _methodLogXmlWriter.WriteElementString("Index" + i.ToString(), indicesToDisplay[i].ToString());
                }
                _methodLogXmlWriter.WriteEndElement();
                _methodLogXmlWriter.WriteEndElement();
            }
            ReadPolylines(dbfTable, layerIndex, num, indicesToDisplay, itemsToRead, ref valueIndex, num2);
            return true;
        }
        /// <summary>
        /// Read ShapeFile shapes of type Polyline.
        /// </summary>
        private bool ReadPolylines(List<Row> dbfTable, int shapesIndex, int legendSourceIndex, List<int> indicesToDisplay, List<int> itemsToRead, ref int valueIndex, int indexOfAttribute)
        {
            // Missing attribute, name and value fields are appended to the displayed fields in
            // that order, and each index then points at its own slot in the list. For example,
            // displayed [1] with attribute 4, name 1 and value 6 becomes [1, 4, 6], with attribute
            // at 1 and value at 2.
            if (0 <= attributeIndices[shapesIndex] && !indicesToDisplay.Contains(attributeIndices[shapesIndex]))
            {
                indicesToDisplay.Add(attributeIndices[shapesIndex]);
                attributeIndices[shapesIndex] = indicesToDisplay.Count - 1;
            }
            if (0 <= itemNameIndices[shapesIndex] && !indicesToDisplay.Contains(itemNameIndices[shapesIndex]))
            {
                indicesToDisplay.Add(itemNameIndices[shapesIndex]);
                itemNameIndices[shapesIndex] = indicesToDisplay.Count - 1;
            }
            if (0 <= valueIndex && !indicesToDisplay.Contains(valueIndex))
            {
                indicesToDisplay.Add(valueIndex);
                valueIndex = indicesToDisplay.Count - 1;
            }
            int count = indicesToDisplay.Count;
            List<string> list = new List<string>(count);
            for (int i = 0; i < count; i++)
            {
                list.Add(dbfTable[0].rows[indicesToDisplay[i]]);
            }
            // Pairs polyline shape j with .dbf row j up to the shorter of the two counts. Only
            // records with parts are in polylineShapes, so the pairing follows that order.
            int count2 = dbfTable.Count;
            if (polylineShapes.Count < count2)
            {
                count2 = polylineShapes.Count;
            }
            List<PolylineItem> list2 = new List<PolylineItem>(count2);
            for (int j = 0; j < count2; j++)
            {
                Row row = dbfTable[j];
                PolylineItem item = new PolylineItem
                {
                    rows = row.rows,
                    bytesRecords = row.bytesRecords,
                    polyline = polylineShapes[j]
                };
                list2.Add(item);
            }
            List<PolylineItem> list3 = new List<PolylineItem>();
            foreach (int item2 in itemsToRead)
            {
                if (list2.Count <= item2)
                {
                    continue;
                }
                List<byte[]> list4 = new List<byte[]>(indicesToDisplay.Count);
                for (int k = 0; k < indicesToDisplay.Count; k++)
                {
                    list4.Add(list2[item2].bytesRecords[indicesToDisplay[k]]);
                }
                PolylineItem polylineItem = new PolylineItem
                {
                    rows = list,
                    itemName = encodingToUse.GetString(list2[item2].bytesRecords[legendSourceIndex]).Trim(),
                    indexOfAttribute = indexOfAttribute,
                    bytesRecords = list4,
                    polyline = list2[item2].polyline
                };
                // The value defaults to 1 when no value field is set. Otherwise the field text is
                // parsed with the invariant culture, so "12.5" gives 12.5f, and text that does not
                // parse leaves TryParse's 0.
                float num = 1f;
                if (0 <= valueIndex)
                {
                    double result = 0.0;
                    double.TryParse(encodingToUse.GetString(list4[valueIndex]), NumberStyles.Float, CultureInfo.InvariantCulture, out result);
                    num = (float)result;
                }
                polylineItem.value = num;
                // Clipping keeps a polyline only when one of its vertices lies inside, or near, a
                // polygon of the clip layer.
                if (0 <= gridCellSize && polygonLayers[gridCellSize] != null)
                {
                    if (PolylineIntersects(polygonLayers[gridCellSize], polylineItem.polyline))
                    {
                        list3.Add(polylineItem);
                    }
                }
                else
                {
                    list3.Add(polylineItem);
                }
            }
            // Always stores an array, but reports success only when at least one polyline was
            // kept.
            polylineLayers[shapesIndex] = list3.ToArray();
            return 0 < list3.Count;
        }
        /// <summary>
        /// Read ShapeFile header.
        /// </summary>
        private int GetEnabledShpFileRecordType(bool readShxDbfData, int layerIndex)
        {
            // With no open reader there is nothing to parse, so -1 is returned, which matches no
            // shape case.
            if (binaryReader == null)
            {
                return -1;
            }
            position = 0;
            // The header's first big-endian int must equal the shapefile file code 9994; anything
            // else throws.
            if (ReadBigEndianInt() != 9994)
            {
                throw new Exception("This is not valid .shp file type. Check that magic number is 9994.");
            }
            // Skips the five unused big-endian ints that follow the file code.
            for (int i = 0; i < 5; i++)
            {
                ReadBigEndianInt();
            }
            // The file length is big-endian and the version and shape type are little-endian, as
            // the shapefile header mixes byte orders.
            fileLength = ReadBigEndianInt();
            version = ReadLittleEndianInt();
            int result = ReadLittleEndianInt();
            // Type 0 is the null shape and is returned without reading any records.
            if (result == 0)
            {
                return result;
            }
            if (!readShxDbfData)
            {
                return result;
            }
            // Skips the eight header doubles of the bounding box, leaving position at 50 words
            // (100 bytes), where the first record starts.
            for (int j = 0; j < 8; j++)
            {
                ReadDoubleLittleEndian();
            }
            switch (result)
            {
                case 1:
                    ReadPointRecords(layerIndex);
                    break;
                case 3:
                    ReadPolylineRecords(layerIndex);
                    break;
                case 5:
                    ReadPolygonRecords(layerIndex);
                    break;
            }
            return result;
        }
        /// <summary>
        /// Reads records until position reaches the file length. A null result or any exception
        /// stops reading and keeps what was parsed so far. Records without parts are dropped.
        /// </summary>
        private void ReadPolylineRecords(int layerIndex)
        {
            polylineShapes = new List<PolylineShape>();
            while (position < fileLength)
            {
                try
                {
                    PolylineShape polylineShape = ReadPolylineRecord(layerIndex);
                    if (polylineShape != null)
                    {
                        if (0 < polylineShape.partCount)
                        {
                            this.polylineShapes.Add(polylineShape);
                        }
                        continue;
                    }
                    break;
                }
                catch (Exception)
                {
                    break;
                }
            }
        }
        /// <summary>
        /// Reads one polyline record. A null shape (type 0 with a 2-word content length) comes back
        /// with no parts. Any other type, counts the stream cannot hold, or a part larger than the
        /// points left returns null, which stops the caller.
        /// </summary>
        private PolylineShape ReadPolylineRecord(int layerIndex)
        {
            PolylineShape polylineShape = new PolylineShape();
            polylineShape.header = ReadRecordHeader();
            int startPosition = position;
            int num = ReadLittleEndianInt();
            // The content length counts 16-bit words after the record header, so 2 words is just
            // the type int of a null shape.
            if (num == 0 && polylineShape.header.contentLength == 2)
            {
                return polylineShape;
            }
            if (num != 3)
            {
                return null;
            }
            polylineShape.bounds = new double[4];
            for (int i = 0; i < 4; i++)
            {
                polylineShape.bounds[i] = ReadDoubleLittleEndian();
            }
            int num2 = ReadLittleEndianInt();
            int num3 = ReadLittleEndianInt();
            // Checks the counts against the bytes left before any array is allocated, so a corrupt
            // count cannot cause a huge allocation.
            if (!HasRoomForParts(num2, num3))
            {
                return null;
            }
            polylineShape.partCount = num2;
            polylineShape.parts = new PointDouble2D[num2][];
            int[] array = new int[num2];
            for (int j = 0; j < num2; j++)
            {
                array[j] = ReadLittleEndianInt();
            }
            int num4 = 0;
            for (int k = 0; k < num2; k++)
            {
                int num5 = 0;
                // Each part's size is the next part's start minus its own start, and the last part
                // takes whatever is left. For example, starts [0, 4, 9] with 12 points give sizes
                // 4, 5 and 12 - 9 = 3.
                num5 = ((k != num2 - 1) ? (array[k + 1] - array[k]) : (num3 - num4));
                // A part with no points is skipped without reading anything and its slot stays
                // null.
                if (num5 <= 0)
                {
                    continue;
                }
                if (num3 - num4 < num5)
                {
                    return null;
                }
                double num6 = ReadDoubleLittleEndian();
                double num7 = ReadDoubleLittleEndian();
                // When a non-zero offset is set, the converted X offset is added to the longitude
                // and the converted Y offset to the latitude. Each point gets the same shift.
                if (layerOffsets != null && (layerOffsets[layerIndex].X != 0.0 || layerOffsets[layerIndex].Y != 0.0))
                {
                    double num8 = ChartTools.ChangeLatitudeToDeg(layerOffsets[layerIndex].X, num7);
                    double num9 = ChartTools.ChangeLongitudeToDeg(layerOffsets[layerIndex].Y);
                    num6 += num8;
                    num7 += num9;
                }
                PointDouble2D[] array2 = new PointDouble2D[num5];
                int num10 = 0;
                array2[num10] = new PointDouble2D(num6, num7);
                for (int l = 1; l < num5; l++)
                {
                    num6 = ReadDoubleLittleEndian();
                    num7 = ReadDoubleLittleEndian();
                    if (layerOffsets != null && (layerOffsets[layerIndex].X != 0.0 || layerOffsets[layerIndex].Y != 0.0))
                    {
                        double num11 = ChartTools.ChangeLatitudeToDeg(layerOffsets[layerIndex].X, num7);
                        double num12 = ChartTools.ChangeLongitudeToDeg(layerOffsets[layerIndex].Y);
                        num6 += num11;
                        num7 += num12;
                    }
                    // A point equal to the one before it is not stored. For example, (1,1), (1,1),
                    // (2,3) is kept as (1,1), (2,3).
                    if (num6 != array2[num10].X || num7 != array2[num10].Y)
                    {
                        array2[++num10] = new PointDouble2D(num6, num7);
                    }
                }
                num4 += num5;
                // A part left with fewer than two distinct points cannot form a line, so its slot
                // is set to null.
                if (num10 < 1)
                {
                    polylineShape.parts[k] = null;
                    continue;
                }
                if (array2.Length != num10 + 1)
                {
                    Array.Resize(ref array2, num10 + 1);
                }
                polylineShape.parts[k] = array2;
            }
            // Reads whole ints until position reaches the end of the record's declared content, so
            // the next record header starts at the right place.
            while (position < startPosition + polylineShape.header.contentLength)
            {
                ReadLittleEndianInt();
            }
            return polylineShape;
        }
        /// <summary>
        /// Reads point records until the end of the file. Any type other than 0 or 1 stops reading.
        /// A null record still adds an empty PointItem at (0,0) so later points stay at the index
        /// of their .dbf row.
        /// </summary>
        private void ReadPointRecords(int layerIndex)
        {
            points = null;
            List<PointItem> list = new List<PointItem>(1000);
            while (position < fileLength)
            {
                ReadRecordHeader();
                int num = ReadLittleEndianInt();
                if (num != 1 && num != 0)
                {
                    return;
                }
                if (num == 0)
                {
                    list.Add(new PointItem());
                    continue;
                }
                // Point coordinates are narrowed to float here, before the offset is added.
                float num2 = (float)ReadDoubleLittleEndian();
                float num3 = (float)ReadDoubleLittleEndian();
                if (layerOffsets != null && (layerOffsets[layerIndex].X != 0.0 || layerOffsets[layerIndex].Y != 0.0))
                {
                    num2 += (float)ChartTools.ChangeLatitudeToDeg(layerOffsets[layerIndex].X, num3);
                    num3 += (float)ChartTools.ChangeLongitudeToDeg(layerOffsets[layerIndex].Y);
                }
                list.Add(new PointItem(num2, num3));
            }
            // An empty file leaves points null.
            if (0 < list.Count)
            {
                points = list.ToArray();
            }
        }
        /// <summary>
        /// Reads polygon records until the end of the file or the first invalid record. Empty
        /// null-shape records are kept so each shape stays at its .dbf row index. A debugger, when
        /// attached, breaks on each empty record.
        /// </summary>
        private void ReadPolygonRecords(int layerIndex)
        {
            polygonShapes.Clear();
            while (position < fileLength)
            {
                PolygonShape item = ReadPolygonRecord(layerIndex);
                if (item == null)
                {
                    break;
                }
                polygonShapes.Add(item);
                if (item.partCount == 0 && Debugger.IsAttached)
                {
                    Debugger.Break();
                }
            }
        }
        /// <summary>
        /// Reads one polygon record. It follows the same rules as ReadPolylineRecord: type 0 with a
        /// 2-word content gives an empty shape, and any other type, impossible counts or an
        /// oversized part give null.
        /// </summary>
        private PolygonShape ReadPolygonRecord(int layerIndex)
        {
            PolygonShape polygonShape = new PolygonShape();
            polygonShape.header = ReadRecordHeader();
            polygonShape.bounds = new double[4];
            int num = ReadLittleEndianInt();
            if (num == 0 && polygonShape.header.contentLength == 2)
            {
                return polygonShape;
            }
            if (num != 5)
            {
                return null;
            }
            for (int i = 0; i < 4; i++)
            {
                polygonShape.bounds[i] = ReadDoubleLittleEndian();
            }
            polygonShape.partCount = ReadLittleEndianInt();
            int num2 = ReadLittleEndianInt();
            if (!HasRoomForParts(polygonShape.partCount, num2))
            {
                return null;
            }
            polygonShape.parts = new PointDouble2D[polygonShape.partCount][];
            int[] array = new int[polygonShape.partCount];
            for (int j = 0; j < polygonShape.partCount; j++)
            {
                array[j] = ReadLittleEndianInt();
            }
            int num3 = 0;
            int num4 = 0;
            for (int k = 0; k < polygonShape.partCount; k++)
            {
                int num5 = 0;
                // Same part sizing as the polyline reader, except num3 counts every point read,
                // duplicates included, so the last part gets the points not yet consumed.
                num5 = ((k != polygonShape.partCount - 1) ? (array[k + 1] - array[k]) : (num2 - num3));
                if (num5 <= 0)
                {
                    continue;
                }
                if (num2 - num3 < num5)
                {
                    return null;
                }
                PointDouble2D pointDouble = default(PointDouble2D);
                pointDouble.X = ReadDoubleLittleEndian();
                pointDouble.Y = ReadDoubleLittleEndian();
                if (layerOffsets != null && (layerOffsets[layerIndex].X != 0.0 || layerOffsets[layerIndex].Y != 0.0))
                {
                    double num6 = ChartTools.ChangeLatitudeToDeg(layerOffsets[layerIndex].X, pointDouble.Y);
                    double num7 = ChartTools.ChangeLongitudeToDeg(layerOffsets[layerIndex].Y);
                    pointDouble = new PointDouble2D(pointDouble.X + num6, pointDouble.Y + num7);
                }
                PointDouble2D[] array2 = new PointDouble2D[num5];
                int num8 = 0;
                array2[num8] = pointDouble;
                num3++;
                num4++;
                for (int l = 1; l < num5; l++)
                {
                    pointDouble = default(PointDouble2D);
                    pointDouble.X = ReadDoubleLittleEndian();
                    pointDouble.Y = ReadDoubleLittleEndian();
                    if (layerOffsets != null && (layerOffsets[layerIndex].X != 0.0 || layerOffsets[layerIndex].Y != 0.0))
                    {
                        double num9 = ChartTools.ChangeLatitudeToDeg(layerOffsets[layerIndex].X, pointDouble.Y);
                        double num10 = ChartTools.ChangeLongitudeToDeg(layerOffsets[layerIndex].Y);
                        pointDouble = new PointDouble2D(pointDouble.X + num9, pointDouble.Y + num10);
                    }
                    // Consecutive duplicate points are collapsed, and num4 counts only the points
                    // kept.
                    if (pointDouble.X != array2[num8].X || pointDouble.Y != array2[num8].Y)
                    {
                        array2[++num8] = pointDouble;
                        num4++;
                    }
                    num3++;
                }
                // Trims the part to the distinct points kept. Unlike polylines, a part with a
                // single point is still stored.
                Array.Resize(ref array2, num8 + 1);
                polygonShape.parts[k] = array2;
            }
            return polygonShape;
        }
        /// <summary>
        /// Read record header.
        /// </summary>
        private RecordHeader ReadRecordHeader()
        {
            // Both header ints are big-endian. contentLength is in 16-bit words, the unit that
            // position counts.
            return new RecordHeader
            {
                recordNumber = ReadBigEndianInt(),
                contentLength = ReadBigEndianInt()
            };
        }
        /// <summary>
        /// Parses a dBase table into rows that keep every field's raw bytes. Deleted records are
        /// dropped. The reader it opens is disposed before returning, and an empty table returns
        /// null.
        /// </summary>
        public List<Row> GetDbfTable(string path)
        {
            if (binaryReader != null)
            {
                binaryReader.Dispose();
                binaryReader = null;
            }
            position = 0;
            string path2 = path.Substring(0, path.LastIndexOf(".") + 1) + "dbf";    // the .shp or the .dbf path (ReadCachedShp hands the .shp)
            binaryReader = new BinaryReader(File.Open(path2, FileMode.Open));
            // Skips the version byte and three date bytes. The record count follows as a
            // little-endian int.
            binaryReader.ReadByte();
            binaryReader.ReadByte();
            binaryReader.ReadByte();
            binaryReader.ReadByte();
            int num = ReadLittleEndianInt();
            // Skips the header length and record length, then the rest of the 32-byte table
            // header.
            binaryReader.ReadInt16();
            binaryReader.ReadInt16();
            for (int i = 12; i <= 27; i++)
            {
                binaryReader.ReadByte();
            }
            binaryReader.ReadByte();
            binaryReader.ReadByte();
            binaryReader.ReadInt16();
            byte b = 0;
            Encoding @default = Encoding.Default;
            List<FieldDescriptor> list = new List<FieldDescriptor>();
            do
            {
                // Each field descriptor is 32 bytes. The 11-byte name has its trailing zero
                // padding trimmed and is decoded with the system default encoding, not
                // encodingToUse.
                byte[] array = binaryReader.ReadBytes(11);
                int num2;
                for (num2 = array.Length; 0 < num2 && array[num2 - 1] == 0; num2--)
                {
                }
                string key = @default.GetString(array, 0, num2);
                array = binaryReader.ReadBytes(1);
                string @value = @default.GetString(array);
                for (int j = 12; j <= 15; j++)
                {
                    binaryReader.ReadByte();
                }
                // Byte 16 of the descriptor is the field's length in bytes, which is how many
                // bytes each record's value takes.
                int item = binaryReader.ReadByte();
                binaryReader.ReadByte();
                binaryReader.ReadInt16();
                binaryReader.ReadByte();
                binaryReader.ReadInt16();
                binaryReader.ReadByte();
                for (int k = 24; k <= 30; k++)
                {
                    binaryReader.ReadByte();
                }
                binaryReader.ReadByte();
                // Peeks at the next byte without consuming it. The value 13 ends the descriptor
                // array, and it is consumed after the loop.
                b = (byte)binaryReader.PeekChar();
                list.Add(new FieldDescriptor
                {
                    name = key,
                    length = item,
                    type = @value
                });
            }
            while (b != 13);
            binaryReader.ReadByte();
            List<Row> list2 = new List<Row>(num);
            for (int l = 0; l < num; l++)
            {
                // The first byte of each record is its deletion flag. Records flagged with 42
                // ('*') are read, so the stream stays in step, but are not kept.
                bool flag = binaryReader.ReadByte() == 42;
                Row row = new Row();
                for (int m = 0; m < list.Count; m++)
                {
                    FieldDescriptor fieldDescriptor = list[m];
                    byte[] array = binaryReader.ReadBytes(fieldDescriptor.length);
                    if (!flag)
                    {
                        row.itemName = string.Empty;
                        // Every row gets its own copy of the field names and type letters, so
                        // rows[i], fieldTypes[i] and bytesRecords[i] describe the same field.
                        row.rows.Add(fieldDescriptor.name);
                        row.fieldTypes.Add(fieldDescriptor.type);
                        row.bytesRecords.Add(array);
                    }
                }
                if (!flag)
                {
                    list2.Add(row);
                }
            }
            binaryReader.Dispose();
            binaryReader = null;
            if (list2.Count < 1)
            {
                return null;
            }
            return list2;
        }
        /// <summary>
        /// Checks that the rest of the stream can hold partCount 4-byte part starts and pointCount
        /// 16-byte points. For example, 2 parts and 10 points need 8 + 160 = 168 bytes. The math is
        /// done in long so large counts cannot overflow, and negative counts fail.
        /// </summary>
        private bool HasRoomForParts(int partCount, int pointCount)
        {
            if (partCount < 0 || pointCount < 0)
            {
                return false;
            }
            Stream stream = binaryReader.BaseStream;
            return 4L * partCount + 16L * pointCount <= stream.Length - stream.Position;
        }
        /// <summary>
        /// Builds the int most significant byte first. For example, bytes 00 00 27 0A give 9994.
        /// </summary>
        private int ReadBigEndianInt()
        {
            position += 2;
            byte[] array = binaryReader.ReadBytes(4);
            return (array[0] << 24) | (array[1] << 16) | (array[2] << 8) | array[3];
        }
        /// <summary>
        /// BinaryReader reads Int32 little-endian, as the record fields use.
        /// </summary>
        private int ReadLittleEndianInt()
        {
            position += 2;
            return binaryReader.ReadInt32();
        }
        private double ReadDoubleLittleEndian()
        {
            position += 4;
            return binaryReader.ReadDouble();
        }
        /// <summary>
        /// Tests only the polyline's vertices. It returns true as soon as one vertex lies in a
        /// polygon's bounds and then inside, or near, one of its parts. Null parts count as empty.
        /// </summary>
        private static bool PolylineIntersects(PolygonItem[] polygonItems, PolylineShape polylineShape)
        {
            int num = polygonItems.Length;
            for (int i = 0; i < num; i++)
            {
                PolygonShape polygon = polygonItems[i].polygon;
                for (int j = 0; j < polylineShape.parts.Length; j++)
                {
                    PointDouble2D[] array = polylineShape.parts[j] ?? new PointDouble2D[0];
                    foreach (PointDouble2D doubles in array)
                    {
                        if (!IsInsideBounds(polygon.bounds, doubles))
                        {
                            continue;
                        }
                        for (int k = 0; k < polygon.parts.Length; k++)
                        {
                            if (IsPointInPolygon(doubles, polygon.parts[k]))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Same vertex test as PolylineIntersects, applied to the vertices of every part of the
        /// polygon.
        /// </summary>
        private static bool PolygonIntersects(PolygonItem[] polygonItems, PolygonShape polygonShape)
        {
            int num = polygonItems.Length;
            for (int i = 0; i < num; i++)
            {
                PolygonShape polygon = polygonItems[i].polygon;
                for (int j = 0; j < polygonShape.parts.Length; j++)
                {
                    PointDouble2D[] array = polygonShape.parts[j];
                    foreach (PointDouble2D doubles in array)
                    {
                        if (!IsInsideBounds(polygon.bounds, doubles))
                        {
                            continue;
                        }
                        for (int k = 0; k < polygon.parts.Length; k++)
                        {
                            if (IsPointInPolygon(doubles, polygon.parts[k]))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// True when the point lies in any polygon's bounding box and then inside, or near, one of
        /// that polygon's first partCount parts.
        /// </summary>
        internal static bool IsPointInside(PolygonItem[] polygonItems, PointDouble2D pointDouble)
        {
            int num = polygonItems.Length;
            for (int i = 0; i < num; i++)
            {
                PolygonShape polygon = polygonItems[i].polygon;
                if (IsInsideBounds(polygon.bounds, pointDouble))
                {
                    for (int j = 0; j < polygon.partCount; j++)
                    {
                        if (IsPointInPolygon(pointDouble, polygon.parts[j]))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Ray-casting test: each edge that crosses the point's horizontal line to its right flips
        /// the result. For example, with square (0,0), (4,0), (4,4), (0,4) and point (2,2), only
        /// edge (4,0)-(4,4) crosses at x = 4 &gt; 2, so one flip gives inside.
        /// </summary>
        public static bool IsPointInPolygon(PointDouble2D dataPoint, PointDouble2D[] points)
        {
            int num = points.Length;
            double y = dataPoint.Y;
            double X = dataPoint.X;
            bool flag = false;
            // Starts at the last vertex so the first edge joins the last point to the first and
            // the ring closes without a repeated point.
            int num2 = num - 1;
            double num3 = double.MaxValue;
            PointFloat pointFltPt = new PointFloat((float)dataPoint.X, (float)dataPoint.Y);
            int num4 = 0;
            for (int i = 0; i < num; i++)
            {
                if ((points[i].Y > y != points[num2].Y > y) && (X < (points[num2].X - points[i].X) * (y - points[i].Y) / (points[num2].Y - points[i].Y) + points[i].X))
                {
                    flag = !flag;
                }
                // Tracks the vertex nearest the point by squared distance, using the point rounded
                // to float.
                double num5 = pointFltPt.X - points[i].X;
                double num6 = pointFltPt.Y - points[i].Y;
                double num7 = num5 * num5 + num6 * num6;
                if (num7 < num3)
                {
                    num3 = num7;
                    num4 = i;
                }
                num2 = i;
            }
            PointFloat ptClosestPoint = new PointFloat((float)points[num4].X, (float)points[num4].Y);
            num3 = ChartTools.CalculateMapDistance(pointFltPt, ptClosestPoint);
            // When ChartTools.CalculateMapDistance puts the nearest vertex under 2.0 away, the
            // point counts as inside even if the ray test said outside.
            if (num3 < 2.0)
            {
                flag = true;
            }
            return flag;
        }
        /// <summary>
        /// Bounds are [xMin, yMin, xMax, yMax], and points on an edge count as inside.
        /// </summary>
        private static bool IsInsideBounds(double[] bounds, PointDouble2D pointDouble)
        {
            if (bounds[0] <= pointDouble.X && pointDouble.X <= bounds[2] && bounds[1] <= pointDouble.Y)
            {
                return pointDouble.Y <= bounds[3];
            }
            return false;
        }
        public override string ToString()
        {
            return "";
        }
        /// <summary>
        /// Parsed polygon record. Bounds are [xMin, yMin, xMax, yMax], and each part holds its ring
        /// with consecutive duplicate points removed. A null shape has partCount 0 and no parts.
        /// </summary>
        internal class PolygonShape
        {
            internal RecordHeader header;
            internal double[] bounds;
            internal int partCount;
            internal PointDouble2D[][] parts;
        }
        /// <summary>
        /// Parsed polyline record, laid out like PolygonShape. A part that was empty or collapsed
        /// to one point is null.
        /// </summary>
        internal class PolylineShape
        {
            internal RecordHeader header;
            internal double[] bounds;
            internal int partCount;
            internal PointDouble2D[][] parts;
        }
        internal struct RecordHeader
        {
            internal int recordNumber;
            internal int contentLength;
        }
        /// <summary>
        /// One .dbf column: the trimmed name, the one-letter dBase type and the byte length read
        /// for each record.
        /// </summary>
        internal struct FieldDescriptor
        {
            internal string name;
            internal string type;
            internal int length;
        }
        /// <summary>
        /// One record of the .dbf attribute table: the field names, their dBase type letters and
        /// the raw bytes of each field, in the table's field order (written by GetDbfTable).
        /// </summary>
        internal class Row
        {
            internal string itemName;
            internal List<string> rows = new List<string>();
            internal List<string> fieldTypes = new List<string>();
            internal List<byte[]> bytesRecords = new List<byte[]>();
            internal int indexOfAttribute;    // the layer colour the readers set on each item
        }
        /// <summary>
        /// A row with a location. The parameterless constructor serves null-shape records and
        /// leaves the location at (0,0).
        /// </summary>
        internal class PointItem : Row
        {
            internal PointDouble2D location;
            public PointItem()
            {
            }
            public PointItem(float x, float y)
            {
                location.X = x;
                location.Y = y;
            }
        }
        internal class PolygonItem : Row
        {
            internal PolygonShape polygon;
        }
        internal class PolylineItem : Row
        {
            internal PolylineShape polyline;
            /// <summary>
            /// Parsed from the chosen value field, or 1 when no field is chosen.
            /// </summary>
            internal float value;
        }
    }
}
