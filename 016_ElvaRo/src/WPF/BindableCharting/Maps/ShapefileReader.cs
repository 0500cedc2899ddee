/*
 * Loads shapefile map layers: each layer's geometry file (.shp) becomes points, polylines or
 * polygons, and its dBASE (.dbf) table becomes attribute records. The two are paired by row
 * position into per-layer point, line and area arrays. ReadFiles picks encoding, fields and
 * records through dialogs and can log those choices as XML, while ReadFileAsync takes them from a
 * map configuration. Layers run from the last index to the first, and once the base layer's areas
 * exist, each later layer keeps only shapes touching them. Every parse step shares one
 * BinaryReader and a 16-bit word counter.
 */
using ElvaRo.WPF.BindableCharting.Maps;
using ElvaRo.WPF.BindableCharting.Maps.Interfaces;
using ElvaRo.WPF.BindableCharting.SeriesXY;
using ElvaRo.WPF.BindableCharting.TypeConverters;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace ElvaRo.WPF.BindableCharting.Maps
{
    /// <summary>
    /// Shape file reader
    /// </summary>
    [Description("Shape file reader.")]
    [TypeConverter(typeof(GeneralTypeConverter))]
    internal class ShapefileReader : Interfaces.IShapefileReader
    {
        #region structs
        /// <summary>
        /// Polygon shape as parsed from one .shp record. BoundingBox holds minimum X, minimum Y,
        /// maximum X and maximum Y in that order, as PointInsideBox expects. A null-shape record
        /// leaves NumParts at 0 and Parts null, and a part read with no points stays a null entry
        /// in Parts.
        /// </summary>
        internal class Polygon
        {
            internal RecordHeader RecordHeader;
            internal double[] BoundingBox;
            internal int NumParts;
            internal PointDouble2D[][] Parts;
        }

        /// <summary>
        /// Polyline shape with the same layout as Polygon. ReadLine collapses repeated consecutive
        /// points and stores null for any part left with fewer than two distinct points.
        /// </summary>
        internal class PolyLine
        {
            internal RecordHeader RecordHeader;
            internal double[] BoundingBox;
            internal int NumParts;
            internal PointDouble2D[][] Parts;
        }

        /// <summary>
        /// Point record whose dBASE keys and raw values are attached later by SelectPointRecords.
        /// The parameterless constructor also serves as the placeholder for null-shape records.
        /// </summary>
        internal class SHPPoint : SHPRecord
        {
            internal PointDouble2D Point;
            public SHPPoint()
            {

            }

            /// <summary>
            /// Coordinates arrive as float, already narrowed from the file's doubles and shifted by
            /// any layer offset.
            /// </summary>
            public SHPPoint(float fX, float fY)
            {
                this.Point.m_X = fX;
                this.Point.m_Y = fY;
            }
        }

        /// <summary>
        /// Polygon layer entry: attributes from SHPRecord plus a reference to the same Polygon
        /// object held in the parsed polygon list.
        /// </summary>
        internal class AreaRecord : SHPRecord
        {
            internal Polygon Polygon;
        }

        /// <summary>
        /// Line layer entry. Width comes from the chosen stroke width column, or is 1 when no such
        /// column is chosen.
        /// </summary>
        internal class LineRecord : SHPRecord
        {
            internal PolyLine Polyline;
            internal float Width;
        }

        /// <summary>
        /// Eight-byte header of a .shp record, read big-endian. ContentLength counts 16-bit words,
        /// so a point record has 10: a 4-byte type plus two 8-byte doubles makes 20 bytes.
        /// </summary>
        internal struct RecordHeader
        {
            internal int RecordNumber;
            internal int ContentLength;
        }

        /// <summary>
        /// One dBASE field descriptor. Length is the byte width of the column in every row, which
        /// ReadDBFData uses to slice each row. Type is the single type character.
        /// </summary>
        internal struct RecordField
        {
            internal string Name;
            internal string Type;
            internal int Length;
        }
        #endregion

        // Fields
        private List<Polygon> m_listPolygonsSHP = new List<Polygon>();
        /// <summary>
        /// This list and the polygon list above it hold the geometry of the most recently parsed
        /// .shp file and are refilled per layer. A layer's Select step must therefore run before
        /// the next layer's .shp is read. Only polyline records with at least one part are stored
        /// here.
        /// </summary>
        private List<PolyLine> m_listLinesSHP = new List<PolyLine>();
        /// <summary>
        /// Layer whose areas filter the other layers; -1 disables filtering. A layer is filtered
        /// only when it is processed after the base layer, which with the descending loops means a
        /// lower index.
        /// </summary>
        internal int m_iBaseLayerIndex = -1;
        /// <summary>
        /// Shared reader for the file currently being parsed. The .shp readers and ReadDBFData both
        /// use it, and ReadDBFData closes any reader still open before it opens the .dbf.
        /// </summary>
        internal BinaryReader m_binaryReader = null;

        /// <summary>
        /// Total .shp length from the main header, in 16-bit words. The record loops stop once
        /// m_iCount16bitWords reaches it.
        /// </summary>
        private int m_iFileLengthAs16bitWords = 0;
        private int m_iVersion = 0;

        private SHPPoint[] m_aSHPPoints = null;

        /// <summary>
        /// Advanced by ReadInt32BE and ReadInt32 (2 each) and by ReadDouble (4). After the 100-byte
        /// main header it stands at 50: 2+10+2+2+2 for the integers and 32 for the eight doubles.
        /// </summary>
        private int m_iCount16bitWords = 0;           // count 16-bit words

        /// <summary>
        /// Running extents, started at the opposite extremes so the first coordinate seen replaces
        /// them. UpdateAreaLimits only widens them and never resets them.
        /// </summary>
        internal float m_fAreaMaxX = float.MinValue;
        internal float m_fAreaMaxY = float.MinValue;
        internal float m_fAreaMinX = float.MaxValue;
        internal float m_fAreaMinY = float.MaxValue;

        /// <summary>
        /// Per-layer results, indexed like the layer name array. An entry stays null when its layer
        /// is skipped, or, for areas, when no record survives selection.
        /// </summary>
        internal AreaRecord[][] m_aAreas = null;
        internal SHPPoint[][] m_aPoints = null;
        internal LineRecord[][] m_aLines = null;

        /// <summary>
        /// Per layer, the population column. Point and line selection rewrite a newly appended
        /// column to its position within the selected fields. ReadFileAsync starts every layer at
        /// -1, meaning none.
        /// </summary>
        internal int[] m_aPopulationField = null;
        /// <summary>
        /// Per layer, the country name column, handled the same way as the population column.
        /// </summary>
        internal int[] m_aPointCountryFieldIndex = null;
        internal string[] m_aLayerNames = null;
        internal MapLayer.LayerType[] m_aLayerTypes = null;
        /// <summary>
        /// Per-layer offsets added to every .shp vertex through the ChartTools conversions. A null
        /// array or a zero offset leaves the coordinates as read.
        /// </summary>
        internal PointDouble2D[] m_aLayerOffsets = null;

        [NonSerialized]
        internal static readonly Encoding EncodingDefault = System.Text.Encoding.UTF8;

        /// <summary>
        /// Encoding used to decode dBASE values such as names and stroke widths. ReadFiles replaces
        /// it with the dialog choice, and ReadFileAsync replaces it with each layer's configured
        /// encoding.
        /// </summary>
        [NonSerialized]
        internal Encoding m_enc = ShapefileReader.EncodingDefault;

        /// <summary>
        /// Optional writer that records each layer's file, encoding and selections. Null turns
        /// logging off, and ReadFileAsync always sets it to null.
        /// </summary>
        private XmlWriter m_xmlWriter = null;

        // Properties

        [Description("Area longitude maximum.")]
        public float AreaLonMax { get { return this.m_fAreaMaxX; } }
        /// <summary>
        /// Each extent property returns its starting sentinel, float.MinValue or float.MaxValue,
        /// until a read has reached UpdateAreaLimits with at least one coordinate.
        /// </summary>
        [Description("Area latitude maximum.")]
        public float AreaLatMax { get { return this.m_fAreaMaxY; } }
        [Description("Area longitude minimum.")]
        public float AreaLonMin { get { return this.m_fAreaMinX; } }
        [Description("Area latitude minimum.")]
        public float AreaLatMin { get { return this.m_fAreaMinY; } }
        /// <summary>
        /// Each layer that gets decoded overwrites this value, so setting it before a read does not
        /// carry through.
        /// </summary>
        public Encoding TextEncoding { get { return m_enc; } set { m_enc = value; } }

        // constructors
        [Description("Constructor.")]
        public ShapefileReader()
        {

        }

        // methods

        [Description("Read file data.")]
        public bool ReadFiles(string[] strFilenames, string[] layerNames, MapLayer.LayerType[] layerTypes
            , PointDouble2D[] layerOffsets, int baseLayerIndex, XmlWriter xmlWriter)
        {
            // Results of a previous read are dropped first. The parameters become shared state for
            // the Select methods and for the offset code in the shape readers.
            this.m_aAreas = null;
            this.m_aSHPPoints = null;
            this.m_aLines = null;
            this.m_aLayerNames = layerNames;
            this.m_aLayerTypes = layerTypes;
            this.m_aLayerOffsets = layerOffsets;
            this.m_iBaseLayerIndex = baseLayerIndex;
            this.m_xmlWriter = xmlWriter;

            // An empty file list fails before any array is allocated. All parameter arrays are
            // indexed by the same layer number as strFilenames.
            int iFileCount = strFilenames.Length;
            if (iFileCount == 0)
            {
                // error
                return false;
            }
            // The arrays are allocated per call, so every layer's slot starts null. A base layer
            // is available as a filter only after its own iteration has filled it. The two column
            // arrays start at 0 here, not -1.
            this.m_aAreas = new AreaRecord[iFileCount][];
            this.m_aPoints = new SHPPoint[iFileCount][];
            this.m_aLines = new LineRecord[iFileCount][];
            this.m_aPopulationField = new int[iFileCount];
            this.m_aPointCountryFieldIndex = new int[iFileCount];

            // Descending order. With base layer 2 among layers 0..3, layers 3 and 2 are read
            // unfiltered, while layers 1 and 0 are filtered against layer 2's areas.
            for (int i = iFileCount - 1; 0 <= i; i--)
            {
                bool bOK = false;
                string strFile = strFilenames[i];
                this.m_binaryReader = new BinaryReader(File.Open(strFile, FileMode.Open, FileAccess.Read));
                // Parses the whole .shp and fills the point array, or the line or polygon list,
                // for layer i. The result is the shape type from the file header, or -1 when no
                // reader is open.
                int iShapeType = this.ReadSHPFileContent(true, i);

                // The .shp is closed before the dialogs open; the parsed geometry stays in the
                // lists.
                ChartTools.DisposeAndSetToNull(ref this.m_binaryReader);

                int iDBFNameField = -1;
                // The selector dialog runs only when it reports usable data. Otherwise nothing
                // more happens for this layer, and its result slots stay null.
                RecordEncodingSelector encodingSelector = new RecordEncodingSelector(strFile, this.m_aLayerNames[i]);
                if (encodingSelector.DataOK())
                {

                    // Cancelling restores the default encoding and leaves the name column at -1,
                    // which skips the name removal below.
                    if (encodingSelector.ShowDialog() == DialogResult.OK)
                    {
                        m_enc = encodingSelector.GetEncoding();
                        iDBFNameField = encodingSelector.GetNameFieldIndex();
                    }
                    else
                    {
                        this.m_enc = ShapefileReader.EncodingDefault;
                    }

                    // ReadDBFData swaps the extension itself, so passing the .dbf name yields the
                    // same path.
                    List<SHPRecord> listRecords = this.ReadDBFData(strFile.Substring(0, strFile.LastIndexOf(".")) + ".dbf");

                    // Names the user picked in the selector get their raw name value set to null
                    // in every matching dBASE row. The comparison decodes the values with the
                    // encoding just chosen.
                    if (0 <= iDBFNameField)
                    {
                        List<string> listDeletedItems = encodingSelector.GetSelectedNames();
                        if (0 < listDeletedItems.Count)
                        {

                            foreach (string strDeletedItemName in listDeletedItems)
                            {
                                foreach (ISHPRecord record in listRecords)
                                {
                                    if (record.ValuesRaw[iDBFNameField] != null && this.m_enc.GetString(record.ValuesRaw[iDBFNameField]) == strDeletedItemName)
                                    {
                                        record.ValuesRaw[iDBFNameField] = null;
                                    }
                                }
                            }
                        }
                    }

                    ChartTools.DisposeAndSetToNull(ref this.m_binaryReader);
                    if (listRecords != null)
                    {
                        // The XML log gets one element named layer plus the index, such as layer0.
                        // It wraps the file, name, type and encoding, plus the shape-specific
                        // element written by the Select method.
                        if (m_xmlWriter != null)
                        {
                            m_xmlWriter.WriteStartElement("layer" + i.ToString());
                            m_xmlWriter.WriteElementString("file", strFilenames[i]);
                            m_xmlWriter.WriteElementString("name", this.m_aLayerNames[i]);
                            m_xmlWriter.WriteElementString("type", this.m_aLayerTypes[i].ToString());
                            m_xmlWriter.WriteElementString("encoding", m_enc.ToString());
                        }

                        // Shape types 1, 3 and 5 are the shapefile Point, PolyLine and Polygon
                        // codes. Any other type leaves bOK false, which ends the whole read with
                        // false.
                        switch (iShapeType)
                        {
                            case 1:
                                bOK = this.SelectPointRecords(listRecords, strFile, i, iDBFNameField);
                                break;

                            case 3:
                                bOK = this.SelectLineRecords(listRecords, strFile, i, iDBFNameField);
                                break;

                            case 5:
                                bOK = this.SelectPolygonRecords(listRecords, strFile, i, iDBFNameField);
                                break;

                            default:
                                break;
                        }

                        if (m_xmlWriter != null)
                        {
                            m_xmlWriter.WriteEndElement();
                        }

                        ChartTools.DisposeAndSetToNull(ref this.m_binaryReader);
                        // A cancelled dialog or a missing name column also lands here. It stops
                        // the remaining layers and skips UpdateAreaLimits.
                        if (!bOK)
                        {
                            return false;
                        }
                    }
                }
            }
            // Extents are computed only after every layer has gone through.
            this.UpdateAreaLimits();
            return true;
        }

        /// <summary>
        /// Configuration-driven counterpart of ReadFiles. Layer names, types, encodings, name
        /// columns, field lists and colours come from mapConf, no offsets are applied and no XML is
        /// written. Polyline and polygon layers need no dialog, but point layers still go through
        /// SelectPointRecords and its dialog.
        /// </summary>
        internal bool ReadFileAsync(Configuration.MapConfiguration mapConf)
        {
            this.m_aAreas = null;
            this.m_aSHPPoints = null;
            this.m_aLines = null;
            this.m_aLayerOffsets = null;
            this.m_iBaseLayerIndex = mapConf.m_iBaseLayerIndex;
            this.m_xmlWriter = null;

            int iFileCount = mapConf.m_listLayers.Count;
            if (iFileCount == 0)
            {
                // error
                return false;
            }
            int iLayers = mapConf.m_listLayers.Count;
            if (0 < iLayers)
            {
                this.m_aLayerNames = new string[iLayers];
                this.m_aLayerTypes = new MapLayer.LayerType[iLayers];

                for (int i = 0; i < iLayers; i++)
                {
                    this.m_aLayerNames[i] = mapConf.m_listLayers[i].m_strName;
                    this.m_aLayerTypes[i] = mapConf.m_listLayers[i].m_layerType;
                }
            }

            this.m_aAreas = new AreaRecord[iFileCount][];
            this.m_aPoints = new SHPPoint[iFileCount][];
            this.m_aLines = new LineRecord[iFileCount][];
            this.m_aPopulationField = new int[iFileCount];
            this.m_aPointCountryFieldIndex = new int[iFileCount];
            // -1 marks a missing population or country column. While these stay -1, the line and
            // polygon data steps add no such column.
            for (int i = 0; i < iFileCount; i++)
            {
                this.m_aPopulationField[i] = -1;
                this.m_aPointCountryFieldIndex[i] = -1;
            }

            for (int i = iFileCount - 1; 0 <= i; i--)
            {
                bool bOK = false;
                // Every layer opens the same configured file name. FileShare.ReadWrite lets other
                // handles keep the file open for reading or writing meanwhile.
                this.m_binaryReader = new BinaryReader(File.Open(mapConf.m_strFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
                int iShapeType = this.ReadSHPFileContent(true, i);
                this.m_enc = mapConf.m_listLayers[i].m_encoding;

                int iDBFNameField = -1;
                // ReadDBFData closes the .shp reader still held in m_binaryReader before opening
                // the .dbf, and it derives the .dbf name from this path.
                List<SHPRecord> listRecords = this.ReadDBFData(mapConf.m_strFileName);
                // Without live dBASE rows, the layer is skipped and its slots stay null; this does
                // not fail the read.
                if (listRecords == null)
                {
                    this.m_binaryReader?.Dispose();
                    this.m_binaryReader = null;
                }
                else
                {
                    int iRecords = listRecords.Count;
                    // Every row index is listed, so each paired record is kept. The name field
                    // argument for point layers stays -1.
                    List<int> listExcludedIndices = new List<int>(iRecords);
                    for (int j = 0; j < iRecords; j++)
                    {
                        listExcludedIndices.Add(j);
                    }

                    switch (iShapeType)
                    {
                        case 1:
                            bOK = this.SelectPointRecords(listRecords, mapConf.m_strFileName, i, iDBFNameField);
                            break;

                        case 3:
                            // The configured stroke width column is passed by ref. When it was
                            // set, the configuration afterwards holds its position within the
                            // selected fields instead of the dBASE column number. A layer whose
                            // lines are all filtered out fails the read.
                            Configuration.LineConfiguration lineConfig = mapConf.m_listLayers[i].m_layerData as Configuration.LineConfiguration;
                            bOK = this.SelectLineRecordData(listRecords, i, lineConfig.m_iNameFieldIndex, lineConfig.m_listFields, listExcludedIndices, ref lineConfig.m_iLineStrokeWidthField, lineConfig.m_iColor);
                            break;

                        case 5:
                            Configuration.PolygonConfiguration configuration = mapConf.m_listLayers[i].m_layerData as Configuration.PolygonConfiguration;
                            // Polygon layers use the configuration's first colour. The data
                            // method's result decides success, so a layer with no surviving areas
                            // fails the read.
                            bOK = this.SelectPolygonRecordsData(listRecords, i, configuration.m_iNameFieldIndex, configuration.m_listFields, listExcludedIndices, configuration.m_iColor1);
                            break;

                        default:
                            break;
                    }
                    this.m_binaryReader?.Dispose();
                    this.m_binaryReader = null;
                    if (!bOK)
                    {
                        // not ok
                        return false;
                    }
                }
            }
            this.UpdateAreaLimits();
            return true;
        }


        /// <summary>
        /// Widens the four extents across all layers with every stored area and line bounding box
        /// and every point coordinate; null layer slots are skipped. Values are narrowed from
        /// double to float. With the extents still at their sentinels, a single point at (3, 4)
        /// sets both the minimum and the maximum to 3 and 4.
        /// </summary>
        private void UpdateAreaLimits()
        {
            if (this.m_aAreas != null)
            {
                if (0 != this.m_aAreas.Length)
                {
                    for (int i = 0; i < this.m_aAreas.Length; i++)
                    {
                        if (this.m_aAreas[i] != null)
                        {
                            for (int j = 0; j < this.m_aAreas[i].Length; j++)
                            {
                                AreaRecord areaRecord = this.m_aAreas[i][j];
                                if (areaRecord.Polygon.BoundingBox[0] < this.m_fAreaMinX)
                                {
                                    this.m_fAreaMinX = (float)areaRecord.Polygon.BoundingBox[0];
                                }
                                if (areaRecord.Polygon.BoundingBox[1] < this.m_fAreaMinY)
                                {
                                    this.m_fAreaMinY = (float)areaRecord.Polygon.BoundingBox[1];
                                }
                                if (this.m_fAreaMaxX < areaRecord.Polygon.BoundingBox[2])
                                {
                                    this.m_fAreaMaxX = (float)areaRecord.Polygon.BoundingBox[2];
                                }
                                if (this.m_fAreaMaxY < areaRecord.Polygon.BoundingBox[3])
                                {
                                    this.m_fAreaMaxY = (float)areaRecord.Polygon.BoundingBox[3];
                                }
                            }
                        }
                    }
                }
            }
            // Line bounding boxes use the same order as polygon boxes: minimum X, minimum Y,
            // maximum X, maximum Y.
            if (this.m_aLines != null)
            {
                if (0 != this.m_aLines.Length)
                {
                    for (int i = 0; i < this.m_aLines.Length; i++)
                    {
                        if (this.m_aLines[i] != null)
                        {
                            for (int j = 0; j < this.m_aLines[i].Length; j++)
                            {
                                LineRecord lineRecord = this.m_aLines[i][j];
                                if (lineRecord.Polyline.BoundingBox[0] < this.m_fAreaMinX)
                                {
                                    this.m_fAreaMinX = (float)lineRecord.Polyline.BoundingBox[0];
                                }
                                if (lineRecord.Polyline.BoundingBox[1] < this.m_fAreaMinY)
                                {
                                    this.m_fAreaMinY = (float)lineRecord.Polyline.BoundingBox[1];
                                }
                                if (this.m_fAreaMaxX < lineRecord.Polyline.BoundingBox[2])
                                {
                                    this.m_fAreaMaxX = (float)lineRecord.Polyline.BoundingBox[2];
                                }
                                if (this.m_fAreaMaxY < lineRecord.Polyline.BoundingBox[3])
                                {
                                    this.m_fAreaMaxY = (float)lineRecord.Polyline.BoundingBox[3];
                                }
                            }
                        }
                    }
                }
            }

            // Points widen the extents by their coordinates alone.
            if (this.m_aPoints != null)
            {
                if (0 != this.m_aPoints.Length)
                {
                    for (int i = 0; i < this.m_aPoints.Length; i++)
                    {
                        if (this.m_aPoints[i] != null)
                        {
                            for (int j = 0; j < this.m_aPoints[i].Length; j++)
                            {
                                SHPPoint shpPoint = this.m_aPoints[i][j];
                                if (shpPoint.Point.m_X < this.m_fAreaMinX)
                                {
                                    this.m_fAreaMinX = (float)shpPoint.Point.m_X;
                                }
                                if (shpPoint.Point.m_Y < this.m_fAreaMinY)
                                {
                                    this.m_fAreaMinY = (float)shpPoint.Point.m_Y;
                                }
                                if (this.m_fAreaMaxX < shpPoint.Point.m_X)
                                {
                                    this.m_fAreaMaxX = (float)shpPoint.Point.m_X;
                                }
                                if (this.m_fAreaMaxY < shpPoint.Point.m_Y)
                                {
                                    this.m_fAreaMaxY = (float)shpPoint.Point.m_Y;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shows the field selector for a polygon layer, logs the choices, then builds the layer
        /// through SelectPolygonRecordsData. It returns false only for a cancelled dialog or a
        /// missing name column. The data step's result is not checked, so an empty layer still
        /// returns true.
        /// </summary>
        private bool SelectPolygonRecords(List<SHPRecord> listRecords, string strFilename, int layer, int nameField)
        {
            FieldSelector fieldSelector = new FieldSelector(this.m_aLayerTypes[layer], strFilename, this.m_aLayerNames[layer], nameField);
            fieldSelector.Text = "Select data for layer: " + this.m_aLayerNames[layer];
            fieldSelector.SetRecords(listRecords);
            if (fieldSelector.ShowDialog() != DialogResult.OK)
            {
                return false;
            }
            // The name field comes back as a dBASE column number; -1 means none was chosen.
            int iItemNameField = fieldSelector.GeItemNameField();
            if (iItemNameField == -1)
            {
                return false;
            }
            // The checked fields are the columns to keep, and the checked items are the row
            // indices to keep.
            List<int> listSelectedFields = fieldSelector.GetCheckedFields();
            List<int> listExcludedIndices = fieldSelector.GetCheckedItems();
            this.m_aPopulationField[layer] = fieldSelector.GetPopulationField();
            int iColor = fieldSelector.GetLayerColor();
            int iColor2 = fieldSelector.GetLayerColor2();
            int iBorderColor = fieldSelector.GetBorderColor();
            if (m_xmlWriter != null)
            {
                // Colours are logged as integers together with the chosen columns. The field list
                // is written as f0, f1, and so on, each holding a column number.
                m_xmlWriter.WriteStartElement("polygon");
                m_xmlWriter.WriteElementString("namefield", iItemNameField.ToString());
                m_xmlWriter.WriteElementString("populationfield", this.m_aPopulationField[layer].ToString());
                m_xmlWriter.WriteElementString("color1", iColor.ToString());
                m_xmlWriter.WriteElementString("color2", iColor2.ToString());
                m_xmlWriter.WriteElementString("bordercolor", iBorderColor.ToString());

                m_xmlWriter.WriteStartElement("fields");
                int iFieldCount = listSelectedFields.Count;
                for (int i = 0; i < iFieldCount; i++)
                {
                    System.String strKey = "f" + i.ToString();
                    System.String strValue = listSelectedFields[i].ToString();
                    m_xmlWriter.WriteElementString(strKey, strValue);
                }
                m_xmlWriter.WriteEndElement();

                m_xmlWriter.WriteEndElement();
            }
            this.SelectPolygonRecordsData(listRecords, layer, iItemNameField, listSelectedFields, listExcludedIndices, iColor);
            return true;
        }

        /// <summary>
        /// Builds one layer's area records from the parsed polygons and the dBASE rows, paired by
        /// position. Only rows listed in listExcludedIndices are used. Each keeps just the selected
        /// columns and takes its name from iNameFieldIndex. A row is dropped when the base layer
        /// exists and none of its vertices lies in or near a base area. Returns true only when at
        /// least one area is stored. listRecords needs at least one row, since keys come from row
        /// 0.
        /// </summary>
        private bool SelectPolygonRecordsData(List<SHPRecord> listRecords, int layer, int iNameFieldIndex, List<int> listSelectedFields, List<int> listExcludedIndices, int iColor)
        {
            List<string> listKeys;

            // The population column is appended to the caller's list when missing. Here
            // m_aPopulationField keeps the dBASE column number, while the point and line paths
            // change it to a list position.
            if (0 <= this.m_aPopulationField[layer])
            {
                if (!listSelectedFields.Contains(this.m_aPopulationField[layer]))
                {
                    listSelectedFields.Add(this.m_aPopulationField[layer]);
                }
            }
            listKeys = new List<string>(listSelectedFields.Count);
            for (int i = 0; i < listSelectedFields.Count; i++)
            {
                // Columns past the end of row 0 are skipped, so keys and values keep the same
                // order for the remaining columns.
                if (listSelectedFields[i] < listRecords[0].Keys.Count)
                {
                    listKeys.Add(listRecords[0].Keys[listSelectedFields[i]]);
                }
            }

            List<AreaRecord> listAreaRecords = new List<AreaRecord>();
            for (int i = 0; i < listExcludedIndices.Count; i++)
            {
                int iRecordIndex = listExcludedIndices[i];
                // Rows past the last polygon are skipped, as are null shapes with no parts.
                // Positions in m_listPolygonsSHP count every .shp record, null shapes included.
                if (this.m_listPolygonsSHP.Count <= iRecordIndex || this.m_listPolygonsSHP[iRecordIndex].NumParts == 0)
                {
                    continue;
                }
                List<byte[]> listValuesRaw = new List<byte[]>();
                for (int j = 0; j < listSelectedFields.Count; j++)
                {
                    if (listSelectedFields[j] < listRecords[iRecordIndex].ValuesRaw.Count)
                    {
                        listValuesRaw.Add(listRecords[iRecordIndex].ValuesRaw[listSelectedFields[j]]);
                    }
                }
                // The name is read from the full row, so iNameFieldIndex is a column number, not a
                // position in the selected list. The fixed-width value is trimmed of surrounding
                // blanks.
                string strName = this.m_enc.GetString(listRecords[iRecordIndex].ValuesRaw[iNameFieldIndex]).Trim();
                AreaRecord record = new AreaRecord();
                record.Name = strName;
                record.Keys = listKeys;
                record.Color = iColor;
                record.Polygon = this.m_listPolygonsSHP[iRecordIndex];
                record.ValuesRaw = listValuesRaw;

                // Filtering needs the base layer's areas to be built already. The base layer
                // itself is processed before they exist, so it is never filtered.
                if (0 <= this.m_iBaseLayerIndex && this.m_aAreas[this.m_iBaseLayerIndex] != null)
                {


                    if (PolygonIntersectAreaRecords(this.m_aAreas[this.m_iBaseLayerIndex], record.Polygon))
                    {
                        listAreaRecords.Add(record);
                    }
                }
                else
                {
                    listAreaRecords.Add(record);
                }
            }
            if (0 < listAreaRecords.Count)
            {
                this.m_aAreas[layer] = listAreaRecords.ToArray();
            }
            else
            {
                this.m_aAreas[layer] = null;
            }
            return (this.m_aAreas[layer] != null);
        }

        /// <summary>
        /// Dialog-driven build of a point layer. After the selector returns the name, population,
        /// country and colour choices, the dBASE rows are attached to the parsed points by
        /// position. A new SHPPoint holding only the selected columns is then made for each chosen
        /// row that passes the base-layer test. It reports success whenever the dialog succeeds.
        /// </summary>
        private bool SelectPointRecords(List<SHPRecord> listRecords, string strFilename, int layer, int nameField)
        {
            FieldSelector fieldSelector = new FieldSelector(this.m_aLayerTypes[layer], strFilename, this.m_aLayerNames[layer], nameField);
            fieldSelector.Text = "Select data for layer: " + this.m_aLayerNames[layer];
            fieldSelector.SetRecords(listRecords);
            if (fieldSelector.ShowDialog() != DialogResult.OK)
            {
                return false;
            }
            int iItemNameField = fieldSelector.GeItemNameField();
            if (iItemNameField == -1)
            {
                return false;
            }
            List<int> listSelectedFields = fieldSelector.GetCheckedFields();
            List<int> listExcludedIndices = fieldSelector.GetCheckedItems();
            this.m_aPopulationField[layer] = fieldSelector.GetPopulationField();
            this.m_aPointCountryFieldIndex[layer] = fieldSelector.GetCountryNameField();
            int iColor = fieldSelector.GetLayerColor();
            if (m_xmlWriter != null)
            {
                m_xmlWriter.WriteStartElement("point");
                m_xmlWriter.WriteElementString("color", iColor.ToString());
                m_xmlWriter.WriteElementString("namefield", iItemNameField.ToString());
                m_xmlWriter.WriteStartElement("fields");
                int iFields = listSelectedFields.Count;
                for (int i = 0; i < iFields; i++)
                {
                    System.String strKey = "f" + i.ToString();
                    System.String strValue = listSelectedFields[i].ToString();
                    m_xmlWriter.WriteElementString(strKey, strValue);
                }
                m_xmlWriter.WriteEndElement();
                m_xmlWriter.WriteEndElement();
            }


            // A population or country column that is not yet selected is appended, and the stored
            // index becomes its position. With selected [2, 5] and population column 7, the list
            // becomes [2, 5, 7] and the index becomes 2. A column already selected keeps its dBASE
            // number.
            if (0 <= this.m_aPopulationField[layer] && !listSelectedFields.Contains(this.m_aPopulationField[layer]))
            {
                listSelectedFields.Add(this.m_aPopulationField[layer]);
                this.m_aPopulationField[layer] = listSelectedFields.Count - 1;
            }
            if (0 <= m_aPointCountryFieldIndex[layer] && !listSelectedFields.Contains(this.m_aPointCountryFieldIndex[layer]))
            {
                listSelectedFields.Add(this.m_aPointCountryFieldIndex[layer]);
                this.m_aPointCountryFieldIndex[layer] = listSelectedFields.Count - 1;
            }

            int iFieldCount = listSelectedFields.Count;
            List<string> listKeys = new List<string>(iFieldCount);
            for (int i = 0; i < iFieldCount; i++)
            {
                // Key names are looked up in row 0, so every selected column must exist there.
                System.String strKey = listRecords[0].Keys[listSelectedFields[i]];
                listKeys.Add(strKey);
            }

            // iFieldCount is reused as the pairing count: the shorter of the dBASE row count and
            // the parsed point count.
            iFieldCount = listRecords.Count;
            if (this.m_aSHPPoints.Length < iFieldCount)
            {
                iFieldCount = this.m_aSHPPoints.Length;
            }
            List<SHPPoint> listSHPpoints = new List<SHPPoint>(iFieldCount);
            for (int i = 0; i < iFieldCount; i++)
            {
                ISHPRecord dbfRecord = listRecords[i];
                SHPPoint shpPoint = this.m_aSHPPoints[i];
                // These assignments change the SHPPoint objects in m_aSHPPoints themselves, which
                // then carry the full row.
                shpPoint.Keys = dbfRecord.Keys;
                shpPoint.ValuesRaw = dbfRecord.ValuesRaw;
                listSHPpoints.Add(shpPoint);
            }

            List<SHPPoint> listPoints = new List<SHPPoint>();
            foreach (int iRecordIndex in listExcludedIndices)
            {
                // Chosen row indices at or beyond the paired count are ignored.
                if (listSHPpoints.Count > iRecordIndex)
                {
                    List<byte[]> listValues = new List<byte[]>(listSelectedFields.Count);

                    for (int j = 0; j < listSelectedFields.Count; j++)
                    {
                        listValues.Add(listSHPpoints[iRecordIndex].ValuesRaw[listSelectedFields[j]]);
                    }

                    SHPPoint newPoint = new SHPPoint();
                    newPoint.Keys = listKeys;
                    // The name is taken from the full row by dBASE column number before the values
                    // are narrowed.
                    newPoint.Name = this.m_enc.GetString(listSHPpoints[iRecordIndex].ValuesRaw[iItemNameField]).Trim();
                    newPoint.Color = iColor;
                    newPoint.ValuesRaw = listValues;
                    newPoint.Point = listSHPpoints[iRecordIndex].Point;

                    // A point is kept only when it falls inside a base area or within the distance
                    // margin of PointInsidePolygonWithDistanceCheck.
                    if (0 <= this.m_iBaseLayerIndex && this.m_aAreas[this.m_iBaseLayerIndex] != null)
                    {
                        if(PointInsideAreaRecords(this.m_aAreas[this.m_iBaseLayerIndex], newPoint.Point))
                        {
                            listPoints.Add(newPoint);
                        }
                    }
                    else
                    {
                        listPoints.Add(newPoint);
                    }
                }
            }
            // The layer slot is set even when no point survives.
            this.m_aPoints[layer] = listPoints.ToArray();
            return true;
        }

        /// <summary>
        /// Dialog-driven entry for a line layer. Besides the shared choices, it reads the stroke
        /// width column and logs the name, country and width columns. It then hands everything to
        /// SelectLineRecordData, whose result it does not check.
        /// </summary>
        private bool SelectLineRecords(List<SHPRecord> listRecords, string strFilename, int layer, int nameField)
        {
            FieldSelector fieldSelector = new FieldSelector(this.m_aLayerTypes[layer], strFilename, this.m_aLayerNames[layer], nameField);
            fieldSelector.Text = "Select data for layer: " + this.m_aLayerNames[layer];
            fieldSelector.SetRecords(listRecords);
            if (fieldSelector.ShowDialog() != DialogResult.OK)
            {
                return false;
            }
            int iItemNameField = fieldSelector.GeItemNameField();
            if (iItemNameField == -1)
            {
                return false;
            }
            List<int> listSelectedFields = fieldSelector.GetCheckedFields();
            List<int> listExcludedIndices = fieldSelector.GetCheckedItems();
            this.m_aPopulationField[layer] = fieldSelector.GetPopulationField();
            this.m_aPointCountryFieldIndex[layer] = fieldSelector.GetCountryNameField();
            // The stroke width column is a dBASE column number, or -1 for the default width of 1.
            int iLineStrokeWidthIndex = fieldSelector.GetLineStrokeWidthFieldIndex();
            int iColor = fieldSelector.GetLayerColor();
            if (m_xmlWriter != null)
            {
                m_xmlWriter.WriteStartElement("line");
                m_xmlWriter.WriteElementString("color", iColor.ToString());
                m_xmlWriter.WriteElementString("namefield", iItemNameField.ToString());
                m_xmlWriter.WriteElementString("countryfield", this.m_aPointCountryFieldIndex[layer].ToString());
                m_xmlWriter.WriteElementString("linestrokewidth", iLineStrokeWidthIndex.ToString());
                m_xmlWriter.WriteStartElement("fields");
                int iFields = listSelectedFields.Count;
                for (int i = 0; i < iFields; i++)
                {
                    System.String strKey = "f" + i.ToString();
                    System.String strValue = listSelectedFields[i].ToString();
                    m_xmlWriter.WriteElementString(strKey, strValue);
                }
                m_xmlWriter.WriteEndElement();
                m_xmlWriter.WriteEndElement();
            }

            this.SelectLineRecordData(listRecords, layer, iItemNameField, listSelectedFields, listExcludedIndices, ref iLineStrokeWidthIndex, iColor);
            return true;
        }

        /// <summary>
        /// Builds one layer's line records. dBASE row i is paired with m_listLinesSHP[i], up to the
        /// shorter count. Each index in listSelectedPoints below that count yields a LineRecord
        /// with only the selected columns, its name, colour and stroke width. Lines are filtered by
        /// the base layer when its areas exist. Returns true only when at least one line is stored.
        /// </summary>
        private bool SelectLineRecordData(List<SHPRecord> listRecords, int layer, int iPointNameIndex, List<int> listSelectedFields, List<int> listSelectedPoints, ref int iLineStrokeWidthIndex, int iColor)
        {
            if (0 <= this.m_aPopulationField[layer] && !listSelectedFields.Contains(this.m_aPopulationField[layer]))
            {
                listSelectedFields.Add(this.m_aPopulationField[layer]);
                this.m_aPopulationField[layer] = listSelectedFields.Count - 1;
            }
            if (0 <= this.m_aPointCountryFieldIndex[layer] && !listSelectedFields.Contains(this.m_aPointCountryFieldIndex[layer]))
            {
                listSelectedFields.Add(this.m_aPointCountryFieldIndex[layer]);
                this.m_aPointCountryFieldIndex[layer] = listSelectedFields.Count - 1;
            }

            // The width column becomes a position in listSelectedFields, because the width is
            // parsed from the narrowed values. With selected [1, 4], column 4 becomes 1, while
            // column 6 is appended and becomes 2. The caller's variable receives the new value
            // through ref.
            if (0 <= iLineStrokeWidthIndex && !listSelectedFields.Contains(iLineStrokeWidthIndex))
            {
                listSelectedFields.Add(iLineStrokeWidthIndex);
                iLineStrokeWidthIndex = listSelectedFields.Count - 1;
            }
            else if (0 <= iLineStrokeWidthIndex)
            {
                iLineStrokeWidthIndex = listSelectedFields.IndexOf(iLineStrokeWidthIndex);
            }

            int iFieldCount = listSelectedFields.Count;
            List<string> listKeys = new List<string>(iFieldCount);
            for (int i = 0; i < iFieldCount; i++)
            {
                System.String strKey = listRecords[0].Keys[listSelectedFields[i]];
                listKeys.Add(strKey);
            }

            // iFieldCount now counts the paired rows.
            iFieldCount = listRecords.Count;
            if (this.m_listLinesSHP.Count < iFieldCount)
            {
                iFieldCount = this.m_listLinesSHP.Count;
            }
            List<LineRecord> listSHPpoints = new List<LineRecord>(iFieldCount);
            for (int i = 0; i < iFieldCount; i++)
            {
                ISHPRecord dbfRecord = listRecords[i];
                LineRecord linePoint = new LineRecord();
                linePoint.Keys = dbfRecord.Keys;
                linePoint.ValuesRaw = dbfRecord.ValuesRaw;
                linePoint.Polyline = this.m_listLinesSHP[i];
                listSHPpoints.Add(linePoint);
            }

            List<LineRecord> listPoints = new List<LineRecord>();
            foreach (int iRecordIndex in listSelectedPoints)
            {
                if (listSHPpoints.Count > iRecordIndex)
                {
                    List<byte[]> listValues = new List<byte[]>(listSelectedFields.Count);
                    for (int j = 0; j < listSelectedFields.Count; j++)
                    {
                        listValues.Add(listSHPpoints[iRecordIndex].ValuesRaw[listSelectedFields[j]]);
                    }
                    LineRecord newPoint = new LineRecord();

                    newPoint.Keys = listKeys;
                    // iPointNameIndex is a dBASE column number, applied to the full row.
                    newPoint.Name = this.m_enc.GetString(listSHPpoints[iRecordIndex].ValuesRaw[iPointNameIndex]).Trim();
                    newPoint.Color = iColor;
                    newPoint.ValuesRaw = listValues;
                    newPoint.Polyline = listSHPpoints[iRecordIndex].Polyline;
                    // With no stroke width field the width is 1. A value that fails to parse gives
                    // 0. Padding, a sign and an exponent are accepted.
                    float fWidth = 1.0f;
                    if (0 <= iLineStrokeWidthIndex)
                    {
                        double dblWidth = 0.0;
                        double.TryParse(this.m_enc.GetString(listValues[iLineStrokeWidthIndex])
                                    , NumberStyles.Float
                                    , CultureInfo.InvariantCulture.NumberFormat
                                    , out dblWidth);
                        fWidth = (float)dblWidth;
                    }

                    newPoint.Width = fWidth;

                    // A line is kept when any of its vertices lies in or near a base area.
                    if (0 <= this.m_iBaseLayerIndex && this.m_aAreas[this.m_iBaseLayerIndex] != null)
                    {
                        if (PolyLineInsideAreaRecords(this.m_aAreas[this.m_iBaseLayerIndex], newPoint.Polyline))
                        {
                            listPoints.Add(newPoint);
                        }
                    }
                    else
                    {
                        listPoints.Add(newPoint);
                    }
                }
            }
            this.m_aLines[layer] = listPoints.ToArray();
            return this.m_aLines[layer] != null && 0 < this.m_aLines[layer].Length;
        }

        /// <summary>
        /// Returns true as soon as one vertex of any part lies inside a base area's bounding box
        /// and inside, or close to, one of its rings. Only vertices are tested, not the edges
        /// between them. Null parts are treated as empty.
        /// </summary>
        private static bool PolyLineInsideAreaRecords(AreaRecord[] areaRecords, PolyLine polyLine)
        {
            for (int iArea = areaRecords.Length, i = 0; i < iArea; i++)
            {
                Polygon polygon = areaRecords[i].Polygon;
                for (int j = 0; j < polyLine.Parts.Length; j++)
                {
                    foreach (var pathPoint in polyLine.Parts[j] ?? new PointDouble2D[0])
                    {
                        if (PointInsideBox(polygon.BoundingBox, pathPoint))
                        {
                            for (int k = 0; k < polygon.Parts.Length; k++)
                            {
                                if (PointInsidePolygonWithDistanceCheck(pathPoint, polygon.Parts[k]))
                                {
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
        /// Same vertex test for polygons: it stops at the first vertex of the candidate polygon
        /// that lies in or near any base-area ring. Only the candidate's vertices are tested, not
        /// its edges.
        /// </summary>
        private static bool PolygonIntersectAreaRecords(AreaRecord[] areaRecords, Polygon polygon)
        {
            for (int iArea = areaRecords.Length, i = 0; i < iArea; i++)
            {
                Polygon areaPolygon = areaRecords[i].Polygon;
                for (int j = 0; j < polygon.Parts.Length; j++)
                {
                    foreach (var pathPoint in polygon.Parts[j])
                    {
                        if (PointInsideBox(areaPolygon.BoundingBox, pathPoint))
                        {
                            for (int k = 0; k < areaPolygon.Parts.Length; k++)
                            {
                                if (PointInsidePolygonWithDistanceCheck(pathPoint, areaPolygon.Parts[k]))
                                {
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
        /// Point version of the test. The bounding box rejects areas before the ring tests, which
        /// loop over NumParts.
        /// </summary>
        internal static bool PointInsideAreaRecords(AreaRecord[] areaRecords, PointDouble2D point)
        {
            for (int iArea = areaRecords.Length, i = 0; i < iArea; i++)
            {
                Polygon polygon = areaRecords[i].Polygon;
                if (PointInsideBox(polygon.BoundingBox, point))
                {
                    for (int k = 0; k < polygon.NumParts; k++)
                    {
                        if (PointInsidePolygonWithDistanceCheck(point, polygon.Parts[k]))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Resets the word counter, parses the 100-byte main header, then every record of the shape
        /// type the header names. Returns that type, 0 for a file of null shapes, or -1 when no
        /// reader is open. Throws when the first big-endian integer is not the shapefile file code
        /// 9994. With allData false, it stops after the shape type, before the bounding box.
        /// </summary>
        private int ReadSHPFileContent(bool allData, int layer)
        {
            if (this.m_binaryReader == null)
            {
                return -1;
            }
            this.m_iCount16bitWords = 0;
            int iReadFileCode = this.ReadInt32BE(); // file code
            if (iReadFileCode != 9994)
            {
                throw new Exception("Invalid shape file format");
            }
            for (int i = 0; i < 5; i++) // unused
            {
                this.ReadInt32BE();
            }
            this.m_iFileLengthAs16bitWords = this.ReadInt32BE();
            // Version and shape type are little-endian, unlike the integers before them.
            this.m_iVersion = this.ReadInt32();
            int recordsShapeType = this.ReadInt32();
            if (recordsShapeType == 0)
            {
                return recordsShapeType;
            }
            if (!allData)
            {
                return recordsShapeType;
            }
            // The file-wide bounding box is skipped; extents come from the records through
            // UpdateAreaLimits.
            for (int i = 0; i < 8; i++) // minx miny maxx maxy minz maxz minm maxm
            {
                this.ReadDouble();
            }

            int retValue = recordsShapeType;
            switch (recordsShapeType)
            {
                case 1:
                    this.ReadPoints(layer);
                    break;

                case 3:
                    this.ReadPolylines(layer);
                    break;

                case 5:
                    this.ReadPolygons(layer);
                    break;

                default:
                    break;
            }
            return retValue;
        }

        /// <summary>
        /// Reads polyline records into a new list until the word count reaches the file length. A
        /// record that returns null or throws ends the loop, keeping what was read so far. Records
        /// with no parts, such as null shapes, are not stored.
        /// </summary>
        private void ReadPolylines(int layer)
        {
            this.m_listLinesSHP = new List<PolyLine>();
            while (m_iCount16bitWords < this.m_iFileLengthAs16bitWords)
            {
                try
                {
                    PolyLine shape = this.ReadLine(layer);
                    if (shape != null)
                    {
                        if (0 < shape.NumParts)
                        {
                            this.m_listLinesSHP.Add(shape);
                        }
                    }
                    else
                    {
                        break;
                    }
                }
                catch (Exception)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Parses one PolyLine record in order: header, type, box, part and point counts, part
        /// start offsets, then each part's points. The layer offset is applied and consecutive
        /// duplicates are collapsed. Returns null for another shape type or for counts that do not
        /// fit the rest of the stream. A null-shape record of 2 words comes back as a bare shell
        /// with no parts.
        /// </summary>
        private PolyLine ReadLine(int layer)
        {
            PolyLine line = new PolyLine();
            line.RecordHeader = this.ReadRecordHeader();
            // Word count just after the header; the record ends at this value plus ContentLength.
            int iContentLengthInBytes = m_iCount16bitWords;
            int iRecordsShapeType = this.ReadInt32();
            if (iRecordsShapeType == 0 && line.RecordHeader.ContentLength == 2)
            {
                return line;
            }
            if (iRecordsShapeType != 3)
            {
                return null;
            }
            line.BoundingBox = new double[4];
            for (int i = 0; i < 4; i++)
            {
                line.BoundingBox[i] = this.ReadDouble();
            }
            int numberOfParts = this.ReadInt32();
            int iTotalPoints = this.ReadInt32();
            // Each part needs 4 bytes of offset and each point 16 bytes. Counts whose bytes exceed
            // the remaining stream are rejected before any array is sized from them.
            if (numberOfParts < 0 || iTotalPoints < 0
                || this.RemainingBytes() < 4L * numberOfParts + 16L * iTotalPoints)
            {
                return null;
            }
            line.NumParts = numberOfParts;
            line.Parts = new PointDouble2D[numberOfParts][];
            int[] arrPartOffsets = new int[numberOfParts];
            for (int i = 0; i < numberOfParts; i++)
            {
                arrPartOffsets[i] = this.ReadInt32();
            }

            int iPointsTotal = 0;
            for (int i = 0; i < numberOfParts; i++)
            {
                int iPointCount = 0;
                // Point counts per part come from differences of start offsets, and the last part
                // takes the rest. With 10 points and offsets [0, 4], part 0 has 4 and part 1 has
                // 6. A count larger than the points still unread ends the record with null.
                if (i == numberOfParts - 1)
                {
                    iPointCount = iTotalPoints - iPointsTotal;
                }
                else
                {
                    iPointCount = arrPartOffsets[i + 1] - arrPartOffsets[i];
                }
                if (iTotalPoints - iPointsTotal < iPointCount)
                {
                    return null;
                }
                // A zero or negative count reads nothing and leaves the part null.
                if (0 < iPointCount)
                {
                    double X = this.ReadDouble();
                    double Y = this.ReadDouble();

                    if (m_aLayerOffsets != null)
                    {
                        if (m_aLayerOffsets[layer].m_X != 0.0 || m_aLayerOffsets[layer].m_Y != 0.0)
                        {
                            // The longitude offset uses the latitude before the latitude offset is
                            // added.
                            double lonOffset = ChartTools.LonMetresToDegrees(m_aLayerOffsets[layer].m_X, Y);
                            double latOffset = ChartTools.LatMetresToDegrees(m_aLayerOffsets[layer].m_Y);
                            X += lonOffset;
                            Y += latOffset;
                        }
                    }

                    PointDouble2D[] line_i = new PointDouble2D[iPointCount];
                    int iCount2 = 0;
                    line_i[iCount2] = new PointDouble2D(X, Y);

                    for (int j = 1; j < iPointCount; j++)
                    {
                        X = this.ReadDouble();
                        Y = this.ReadDouble();
                        if (m_aLayerOffsets != null)
                        {
                            if (m_aLayerOffsets[layer].m_X != 0.0 || m_aLayerOffsets[layer].m_Y != 0.0)
                            {
                                double lonOffset = ChartTools.LonMetresToDegrees(m_aLayerOffsets[layer].m_X, Y);
                                double latOffset = ChartTools.LatMetresToDegrees(m_aLayerOffsets[layer].m_Y);
                                X += lonOffset;
                                Y += latOffset;
                            }
                        }
                        // A point equal to the previous kept point is skipped, so (0,0), (0,0),
                        // (1,1) keeps two points.
                        if (X != line_i[iCount2].m_X || Y != line_i[iCount2].m_Y)
                        {
                            iCount2++;
                            line_i[iCount2] = new PointDouble2D(X, Y);
                        }
                    }
                    iPointsTotal += iPointCount;
                    // Fewer than two distinct points leave no segment, so the part is stored as
                    // null.
                    if (iCount2 < 1)
                    {
                        line.Parts[i] = null;
                    }
                    else
                    {
                        if (line_i.Length != iCount2 + 1)
                        {
                            // The array was sized for every point; trimming drops the slots left
                            // empty by skipped duplicates.
                            Array.Resize<PointDouble2D>(ref line_i, iCount2 + 1);
                        }
                        line.Parts[i] = line_i;
                    }
                }
            }
            // Reads 4-byte values until the counter reaches the record end given by the header.
            // This way the next record header is read from its own position, even when the record
            // holds more than was parsed.
            while (this.m_iCount16bitWords < iContentLengthInBytes + line.RecordHeader.ContentLength)
            {
                this.ReadInt32();
            }
            return line;
        }

        /// <summary>
        /// Reads point records until the file length is reached, one SHPPoint per record in file
        /// order. A record of any other shape type ends reading at once. Each point record is read
        /// as exactly a type plus two doubles, without using its content length. The array stays
        /// null when no record was read.
        /// </summary>
        private void ReadPoints(int layer)
        {
            this.m_aSHPPoints = null;
            List<SHPPoint> listPoints = new List<SHPPoint>(1000);
            while (this.m_iCount16bitWords < this.m_iFileLengthAs16bitWords)
            {
                this.ReadRecordHeader();
                int iRecordsShapeType = this.ReadInt32();
                if (iRecordsShapeType != 1 && iRecordsShapeType != 0)
                {
                    // records shape type error
                    // can be empty file
                    return;
                }
                // A null record has no coordinates; a placeholder keeps the points paired with
                // the dBASE rows.
                if (iRecordsShapeType == 0)
                {
                    listPoints.Add(new SHPPoint());
                    continue;
                }
                float fX = (float)this.ReadDouble();
                float fY = (float)this.ReadDouble();

                if (m_aLayerOffsets != null)
                {
                    if (m_aLayerOffsets[layer].m_X != 0.0 || m_aLayerOffsets[layer].m_Y != 0.0)
                    {
                        // fX is shifted first, so its conversion sees the unshifted fY.
                        fX += (float)ChartTools.LonMetresToDegrees(m_aLayerOffsets[layer].m_X, fY);
                        fY += (float)ChartTools.LatMetresToDegrees(m_aLayerOffsets[layer].m_Y);
                    }
                }

                listPoints.Add(new SHPPoint(fX, fY));
            }
            if (0 < listPoints.Count)
            {
                this.m_aSHPPoints = listPoints.ToArray();
            }
        }

        /// <summary>
        /// Reads polygon records in file order until the file length is reached or a record fails
        /// to parse. Records with no parts, such as null shapes, are kept so that list positions
        /// match the records.
        /// </summary>
        private void ReadPolygons(int layer)
        {
            this.m_listPolygonsSHP.Clear();
            while (m_iCount16bitWords < this.m_iFileLengthAs16bitWords)
            {
                Polygon shape = this.ReadPolygon(layer);
                if (shape == null)
                {
                    break;
                }
                this.m_listPolygonsSHP.Add(shape);
                // A null shape pauses an attached debugger; without one, the shape is simply
                // stored.
                if (shape.NumParts == 0 && System.Diagnostics.Debugger.IsAttached)
                {
                    System.Diagnostics.Debugger.Break();
                }
            }
        }

        /// <summary>
        /// Parses one Polygon record. A null-shape record of 2 words comes back with zero parts and
        /// a box of zeros. Another shape type gives null, and so do counts that overrun the stream.
        /// It does not skip to the record end by length, and a part keeps even a single distinct
        /// point.
        /// </summary>
        private Polygon ReadPolygon(int layer)
        {
            Polygon polygon = new Polygon();
            polygon.RecordHeader = this.ReadRecordHeader();
            polygon.BoundingBox = new double[4];
            int shapeType = this.ReadInt32();
            if (shapeType == 0 && polygon.RecordHeader.ContentLength == 2)
            {
                return polygon;
            }
            if (shapeType != 5)
            {
                return null;
            }
            for (int i = 0; i < 4; i++)
            {
                polygon.BoundingBox[i] = this.ReadDouble();
            }
            polygon.NumParts = this.ReadInt32();
            int iTotalPoints = this.ReadInt32();
            if (polygon.NumParts < 0 || iTotalPoints < 0
                || this.RemainingBytes() < 4L * polygon.NumParts + 16L * iTotalPoints)
            {
                return null;
            }
            polygon.Parts = new PointDouble2D[polygon.NumParts][];
            int[] iPartsOffset = new int[polygon.NumParts];
            for (int i = 0; i < polygon.NumParts; i++)
            {
                iPartsOffset[i] = this.ReadInt32();
            }

            int iPointsTotal = 0;
            int count3 = 0;
            for (int i = 0; i < polygon.NumParts; i++)
            {
                int iPointsInPart = 0;
                if (i == polygon.NumParts - 1)
                {
                    iPointsInPart = iTotalPoints - iPointsTotal;
                }
                else
                {
                    // Part sizes follow the same offset arithmetic as in ReadLine, including the
                    // null result for a count beyond the unread points.
                    iPointsInPart = iPartsOffset[i + 1] - iPartsOffset[i];
                }
                if (iTotalPoints - iPointsTotal < iPointsInPart)
                {
                    return null;
                }
                if (0 < iPointsInPart)
                {
                    PointDouble2D pathPoint = new PointDouble2D();
                    pathPoint.m_X = this.ReadDouble();
                    pathPoint.m_Y = this.ReadDouble();

                    if (m_aLayerOffsets != null)
                    {
                        if (m_aLayerOffsets[layer].m_X != 0.0 || m_aLayerOffsets[layer].m_Y != 0.0)
                        {
                            double lonOffset = ChartTools.LonMetresToDegrees(m_aLayerOffsets[layer].m_X, pathPoint.m_Y);
                            double latOffset = ChartTools.LatMetresToDegrees(m_aLayerOffsets[layer].m_Y);
                            pathPoint = new PointDouble2D(pathPoint.m_X + lonOffset, pathPoint.m_Y + latOffset);
                        }
                    }
                    PointDouble2D[] points1 = new PointDouble2D[iPointsInPart];
                    int j = 0;
                    points1[j] = pathPoint;
                    // iPointsTotal counts every point read, duplicates included, so it tracks how
                    // many points remain for the last part.
                    iPointsTotal++;
                    count3++;
                    for (int k = 1; k < iPointsInPart; k++)
                    {
                        pathPoint = new PointDouble2D();
                        pathPoint.m_X = this.ReadDouble();
                        pathPoint.m_Y = this.ReadDouble();
                        if (m_aLayerOffsets != null)
                        {
                            if (m_aLayerOffsets[layer].m_X != 0.0 || m_aLayerOffsets[layer].m_Y != 0.0)
                            {
                                double lonOffset = ChartTools.LonMetresToDegrees(m_aLayerOffsets[layer].m_X, pathPoint.m_Y);
                                double latOffset = ChartTools.LatMetresToDegrees(m_aLayerOffsets[layer].m_Y);
                                pathPoint = new PointDouble2D(pathPoint.m_X + lonOffset, pathPoint.m_Y + latOffset);
                            }
                        }

                        // Consecutive duplicates are dropped, and the array is trimmed to the kept
                        // count afterwards.
                        if (pathPoint.m_X != points1[j].m_X || pathPoint.m_Y != points1[j].m_Y)
                        {
                            j++;
                            points1[j] = pathPoint;
                            count3++;
                        }
                        iPointsTotal++;
                    }
                    Array.Resize(ref points1, j + 1);
                    polygon.Parts[i] = points1;
                }
            }

            return polygon;
        }

        /// <summary>
        /// Both header integers are big-endian and add 4 words to the counter. Object initializers
        /// run in source order, so the record number is read first.
        /// </summary>
        private RecordHeader ReadRecordHeader()
        {
            return new RecordHeader()
            {
                RecordNumber = this.ReadInt32BE(),
                ContentLength = this.ReadInt32BE()
            };
        }

        /// <summary>
        /// Reads the dBASE table next to the given path: header, field descriptors up to the
        /// terminator, then fixed-width rows. It returns one SHPRecord per live row with key names,
        /// type characters and undecoded value bytes, or null when no live row exists. Row
        /// positions therefore skip deleted rows. The path must contain a period, since everything
        /// after the last one is replaced by the dbf extension.
        /// </summary>
        public List<SHPRecord> ReadDBFData(string file)
        {
            if (this.m_binaryReader != null)
            {
                this.m_binaryReader.Dispose();
                this.m_binaryReader = null;
            }
            this.m_iCount16bitWords = 0; // Count 16-bit words

            string fileString = @file.Substring(0, @file.LastIndexOf(".")) + ".dbf";
            this.m_binaryReader = new BinaryReader(File.Open(fileString, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));

            // The 32-byte file header holds the version, three date bytes, the little-endian row
            // count, the header and row lengths, and 20 skipped bytes: 1 + 3 + 4 + 2 + 2 + 16 + 4
            // = 32.
            this.m_binaryReader.ReadByte(); // version
            this.m_binaryReader.ReadByte(); // date

            this.m_binaryReader.ReadByte();
            this.m_binaryReader.ReadByte();
            int iRecords = this.ReadInt32(); // count of records
            this.m_binaryReader.ReadInt16(); // headerlength
            this.m_binaryReader.ReadInt16(); // record length

            for (int i = 12; i <= 27; i++)
            {
                this.m_binaryReader.ReadByte();
            }

            this.m_binaryReader.ReadByte();
            this.m_binaryReader.ReadByte();
            this.m_binaryReader.ReadInt16();

            byte oldByteCharacter = 0;

            // Field names are decoded with the system default encoding, not with m_enc.
            Encoding enc = System.Text.Encoding.Default;
            List<RecordField> fields = new List<RecordField>();
            do
            {
                // Each 32-byte descriptor has an 11-byte name padded with zero bytes, which are
                // trimmed, so ID followed by nine zeros gives i = 2. Then come one type byte, 4
                // skipped bytes, the length byte and 15 more skipped bytes.
                byte[] arrBytesOfName = this.m_binaryReader.ReadBytes(11);
                int i = arrBytesOfName.Length;
                while (0 < i)
                {
                    if (arrBytesOfName[i - 1] == 0)
                    {
                        i--;
                    }
                    else
                    {
                        break;
                    }
                }
                string strFieldName = enc.GetString(arrBytesOfName, 0, i);
                arrBytesOfName = this.m_binaryReader.ReadBytes(1);
                string strFieldType = enc.GetString(arrBytesOfName);


                for (int j = 12; j <= 15; j++)
                {
                    this.m_binaryReader.ReadByte();
                }

                int intNumOfChars = this.m_binaryReader.ReadByte();

                this.m_binaryReader.ReadByte();
                this.m_binaryReader.ReadInt16();

                this.m_binaryReader.ReadByte();
                this.m_binaryReader.ReadInt16();

                this.m_binaryReader.ReadByte();
                for (int j = 24; j <= 30; j++)
                {
                    this.m_binaryReader.ReadByte();
                }

                this.m_binaryReader.ReadByte();

                // Peeking the next character detects the byte 13, a carriage return, that ends the
                // descriptor list. The do-while loop means at least one descriptor is always read.
                oldByteCharacter = (byte)this.m_binaryReader.PeekChar();

                RecordField recordField = new RecordField();
                recordField.Name = strFieldName;
                recordField.Length = intNumOfChars;
                recordField.Type = strFieldType;
                fields.Add(recordField);
            }
            while (oldByteCharacter != 13);

            // Consumes the terminator, so the first row starts at its deletion flag.
            this.m_binaryReader.ReadByte();
            // Capacity is capped by the remaining byte count, so a corrupt row count cannot force
            // a huge allocation.
            List<SHPRecord> listRecord = new List<SHPRecord>((int)Math.Max(0L, Math.Min(iRecords, this.RemainingBytes())));
            for (int l = 0; l < iRecords; l++)
            {
                bool isDeleted = (this.m_binaryReader.ReadByte() == 42); // 42 marks a deleted record
                SHPRecord record = new SHPRecord();

                for (int j = 0; j < fields.Count; j++)
                {
                    RecordField field_j = fields[j];
                    // Deleted rows are still read field by field, so the stream stays aligned with
                    // the next row.
                    byte[] str_i_j = this.m_binaryReader.ReadBytes(field_j.Length);
                    if (!isDeleted)
                    {
                        record.Name = String.Empty;
                        record.Keys.Add(field_j.Name);
                        record.Types.Add(field_j.Type);
                        record.ValuesRaw.Add(str_i_j);
                    }
                }
                if (!isDeleted)
                {
                    listRecord.Add(record);
                }
            }
            // The .dbf reader is closed here, so m_binaryReader is null when this returns.
            this.m_binaryReader.Dispose();
            this.m_binaryReader = null;

            if (listRecord.Count < 1)
            {
                return null;
            }

            return listRecord;
        }

        /// <summary>
        /// Bytes left in the current stream. It needs an open reader over a seekable stream, as
        /// File.Open gives.
        /// </summary>
        private long RemainingBytes()
        {
            Stream stream = this.m_binaryReader.BaseStream;
            return stream.Length - stream.Position;
        }

        /// <summary>
        /// Assembles four bytes most significant first: bytes 00 00 27 0A give 9994.
        /// </summary>
        private int ReadInt32BE()
        {
            this.m_iCount16bitWords += 2;

            byte[] arrBytes = m_binaryReader.ReadBytes(4);
            return (int)(arrBytes[0] << 24 | arrBytes[1] << 16 | arrBytes[2] << 8 | arrBytes[3]);
        }

        /// <summary>
        /// Little-endian, as BinaryReader reads; adds 2 words.
        /// </summary>
        private int ReadInt32()
        {
            this.m_iCount16bitWords += 2;

            return this.m_binaryReader.ReadInt32();
        }

        /// <summary>
        /// Eight bytes, so 4 words.
        /// </summary>
        private double ReadDouble()
        {
            this.m_iCount16bitWords += 4;
            return this.m_binaryReader.ReadDouble();
        }

        /// <summary>
        /// Even-odd ray test with a proximity override. Each edge from vertex j to vertex i that
        /// straddles the point's Y flips isInside when the crossing lies right of the point.
        /// Separately, the vertex nearest by squared planar distance is found, and if
        /// ChartTools.CalculateMapDistance puts it below 2, the point counts as inside. The ring
        /// needs at least one vertex, since polygon[index] is read even when the loop does not run.
        /// </summary>
        public static bool PointInsidePolygonWithDistanceCheck(PointDouble2D point, PointDouble2D[] polygon)
        {
            int count = polygon.Length;
            double py = point.m_Y, px = point.m_X;
            bool isInside = false;
            int j = count - 1, i = 0;
            double minDistance = double.MaxValue;
            PointFloat position = new PointFloat((float)point.m_X, (float)point.m_Y);
            int index = 0;
            while (i < count)
            {
                // Straddling guarantees different Y values, so the division never divides by zero.
                // For the square (0,0),(2,0),(2,2),(0,2) and point (1,1), only edge (2,0)-(2,2)
                // crosses right of x=1 (at x=2), so the point is inside.
                if (((polygon[i].m_Y > py) != (polygon[j].m_Y > py))
                        && (px < (polygon[j].m_X - polygon[i].m_X) * (py - polygon[i].m_Y)
                        / (polygon[j].m_Y - polygon[i].m_Y) + polygon[i].m_X))
                {
                    isInside = !isInside;
                }
                // The nearest-vertex search uses the float copy of the point, so this comparison
                // works at float precision.
                double distanceX = position.X - polygon[i].m_X;
                double distanceY = position.Y - polygon[i].m_Y;
                double sqDistance = distanceX * distanceX + distanceY * distanceY;
                if (sqDistance < minDistance)
                {
                    minDistance = sqDistance;
                    index = i;
                }
                // j trails i, so the first pass closes the ring with the edge from the last vertex
                // back to the first.
                j = i++;
            }
            PointFloat distancePoint = new PointFloat((float)polygon[index].m_X, (float)polygon[index].m_Y);
            minDistance = ChartTools.CalculateMapDistance(position, distancePoint);
            if (minDistance < 2)
            {
                isInside = true;
            }
            return isInside;
        }

        /// <summary>
        /// Inclusive test against a box ordered minimum X, minimum Y, maximum X, maximum Y; points
        /// on the border count as inside.
        /// </summary>
        private static bool PointInsideBox(double[] box, PointDouble2D pointDouble2D)
        {
            return (box[0] <= pointDouble2D.m_X && pointDouble2D.m_X <= box[2] && box[1] <= pointDouble2D.m_Y && pointDouble2D.m_Y <= box[3]);
        }

        /// <summary>
        /// Returns an empty string rather than the type name.
        /// </summary>
        public override string ToString()
        {
            return "";
        }
    }
}
