/*
 * Loads shapefile layers (the .shp geometry and its matching .dbf attribute table) into per-layer
 * point, line and area records for map charting. Layers are handled from the last index down. For
 * each one, ReadSHPFileContent parses the shapes and ReadDBFData reads the attribute rows. A
 * Select method then pairs rows with shapes by position and stores the kept ones in m_aAreas,
 * m_aLines or m_aPoints. ReadFiles takes the choices from dialogs and can log them as XML, while
 * ReadFileAsync takes them from a MapConfiguration. All parsing shares m_binaryReader and the
 * m_iCount16bitWords counter, so reads must follow file order.
 */
using ElvaRo.WPF.Charting.Annotations;
using ElvaRo.WPF.Charting.Maps.Configuration;
using ElvaRo.WPF.Charting.Maps.Interfaces;
using ElvaRo.WPF.Charting.SeriesXY;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Xml;

namespace ElvaRo.WPF.Charting.Maps
{
    /// <summary>
    /// Shape file reader.
    /// </summary>
    [System.ComponentModel.Description("Shape file reader.")]
    internal class ShapefileReader : IShapefileReader, IDisposable
    {
        /// <summary>
        ///  Constructor.
        /// </summary>
        [System.ComponentModel.Description("Constructor.")]
        public ShapefileReader() { }

        /// <summary>
        /// Point shapes of the layer being read, in .shp record order. Each null shape gets an
        /// empty SHPPoint, so index i matches .dbf row i. ReadPoints fills it and
        /// SelectPointRecords consumes it.
        /// </summary>
        SHPPoint[] m_aSHPPoints = null;

        /// <summary>
        /// Encoding used for .dbf text when the encoding dialog is cancelled; it is also the
        /// starting value of m_enc.
        /// </summary>
        [System.NonSerialized]
        internal static readonly System.Text.Encoding EncodingDefault = System.Text.Encoding.UTF8;

        /// <summary>
        /// Polygon shape as stored in a .shp record. BoundingBox holds Xmin, Ymin, Xmax, Ymax, and
        /// Parts holds one vertex array per ring, after layer offsets are applied and repeated
        /// successive vertices are dropped.
        /// </summary>
        internal class Polygon
        {
            internal RecordHeader RecordHeader;
            internal double[] BoundingBox;
            /// <summary>
            /// Part count as read from the record. It is 0 for a null shape, whose Parts stays
            /// null.
            /// </summary>
            internal int NumParts;
            internal PointDouble2D[][] Parts;
        }

        /// <summary>
        /// Polyline shape with the same layout as Polygon. A part that keeps fewer than two
        /// distinct vertices is left null in Parts.
        /// </summary>
        internal class PolyLine
        {
            internal RecordHeader RecordHeader;
            internal double[] BoundingBox;
            /// <summary>
            /// Copied from the record's part count even when some entries of Parts end up null.
            /// ReadPolylines keeps only lines where it is above zero.
            /// </summary>
            internal int NumParts;
            internal PointDouble2D[][] Parts;
        }
        /// <summary>
        /// Point shape paired with its .dbf row. The parameterless form stands for a null shape and
        /// leaves Point at its default.
        /// </summary>
        internal class SHPPoint : SHPRecord
        {
            internal PointDouble2D Point;
            public SHPPoint() { }
            /// <summary>
            /// ReadPoints passes the file's doubles already narrowed to float.
            /// </summary>
            public SHPPoint(float fX, float fY)
            {
                Point.X = fX;
                Point.Y = fY;
            }
        }

        /// <summary>
        /// Area record of a layer, built by SelectPolygonRecordsData with the chosen name, colour
        /// and fields.
        /// </summary>
        internal class AreaRecord : SHPRecord
        {
            internal Polygon Polygon;
        }

        /// <summary>
        /// Line record. Width is the stroke width parsed from the chosen .dbf field, or 1 when no
        /// width field is chosen.
        /// </summary>
        internal class LineRecord : SHPRecord
        {
            internal PolyLine Polyline;
            internal float Width;
        }

        /// <summary>
        /// One .dbf field descriptor. Type is the one-character field type, and Length is the fixed
        /// byte width of that field in every row.
        /// </summary>
        internal struct RecordField
        {
            internal string Name;
            internal string Type;
            internal int Length;
        }

        /// <summary>
        /// Shapefile record header, read big-endian. ContentLength counts the 16-bit words after
        /// the header, so a record of 2 words holds only the shape type integer.
        /// </summary>
        internal struct RecordHeader
        {
            internal int RecordNumber;
            internal int ContentLength;
        }

        /// <summary>
        /// Area longitude maximum.
        /// </summary>
        [System.ComponentModel.Description("Area longitude maximum.")]
        public float AreaLonMax { get { return m_fAreaMaxX; } }

        /// <summary>
        /// Area latitude maximum.
        /// </summary>
        [System.ComponentModel.Description("Area latitude maximum.")]
        public float AreaLatMax { get { return m_fAreaMaxY; } }

        /// <summary>
        /// Area longitude minimum.
        /// </summary>
        [System.ComponentModel.Description("Area longitude minimum.")]
        public float AreaLonMin { get { return m_fAreaMinX; } }

        /// <summary>
        /// Area latitude minimum.
        /// </summary>
        [System.ComponentModel.Description("Area latitude minimum.")]
        public float AreaLatMin { get { return m_fAreaMinY; } }

        /// <summary>
        /// Text encoding.
        /// </summary>
        public System.Text.Encoding TextEncoding
        {
            // Setting this has a limited effect: ReadFiles and ReadFileAsync overwrite m_enc for
            // every layer, so a value set here is replaced during the next read.
            get { return m_enc; }
            set { m_enc = value; }
        }

        /// <summary>
        /// Single reader shared by every Read helper. ReadDBFData disposes whatever it holds and
        /// opens the .dbf in its place, so the .shp must be fully read first.
        /// </summary>
        internal BinaryReader m_binaryReader = null;
        /// <summary>
        /// File length from the .shp header, in 16-bit words with the header included. The shape
        /// loops run until m_iCount16bitWords reaches it.
        /// </summary>
        private int m_iFileLengthAs16bitWords = 0;
        private int m_iVersion = 0;
        /// <summary>
        /// Polygons of the current layer in record order. ReadPolygons clears it for each layer and
        /// keeps null shapes, so index i matches .dbf row i.
        /// </summary>
        private List<Polygon> m_listPolygonsSHP = new List<Polygon>();

        /// <summary>
        /// Polylines of the current layer. ReadPolylines replaces the list for each layer and adds
        /// only lines that have parts.
        /// </summary>
        private List<PolyLine> m_listLinesSHP = new List<PolyLine>();

        /// <summary>
        /// Running count of 16-bit words consumed: ReadInt32BE and ReadInt32 add 2, and ReadDouble
        /// adds 4. It is reset when a header is read. It ties the parse position to the length
        /// values stored in the file.
        /// </summary>
        private int m_iCount16bitWords = 0;
        /// <summary>
        /// Per-layer results, indexed by layer. An entry stays null when the layer holds no shapes
        /// of that kind or when nothing was kept.
        /// </summary>
        internal AreaRecord[][] m_aAreas = null;
        /// <summary>
        /// Layer whose areas filter the other layers; -1 turns filtering off. Filtering only takes
        /// effect once that layer's areas have been built.
        /// </summary>
        internal int m_iBaseLayerIndex = -1;
        internal SHPPoint[][] m_aPoints = null;
        internal LineRecord[][] m_aLines = null;

        /// <summary>
        /// The extent starts inverted (the maxima at float.MinValue, the minima at float.MaxValue),
        /// so the first coordinate compared replaces both bounds.
        /// </summary>
        internal float m_fAreaMaxX = float.MinValue;
        internal float m_fAreaMaxY = float.MinValue;
        internal float m_fAreaMinX = float.MaxValue;
        internal float m_fAreaMinY = float.MaxValue;

        /// <summary>
        /// Per-layer population field and country-name field, where -1 means none. When the point
        /// and line Select methods append such a field, they rewrite the entry to its position in
        /// the selected field list.
        /// </summary>
        internal int[] m_aPopulationField = null;
        internal int[] m_aPointCountryFieldIndex = null;

        /// <summary>
        /// Encoding used to decode raw .dbf values into names and numbers. It is set for each layer
        /// before that layer's rows are read.
        /// </summary>
        [NonSerialized]
        internal System.Text.Encoding m_enc = EncodingDefault;

        /// <summary>
        /// Per-layer names, types and coordinate offsets. The offsets may be null, and then no
        /// shift is applied.
        /// </summary>
        internal string[] m_aLayerNames = null;
        internal MapLayer.LayerType[] m_aLayerTypes = null;
        internal PointDouble2D[] m_aLayerOffsets = null;
        /// <summary>
        /// Optional sink for the user's choices; when it is null, no XML is written.
        /// </summary>
        private System.Xml.XmlWriter m_xmlWriter = null;

        /// <summary>
        /// Read file data.
        /// </summary>
        [System.ComponentModel.Description("Read file data.")]
        public bool ReadFiles(string[] strFilenames, string[] layerNames, MapLayer.LayerType[] layerTypes, PointDouble2D[] layerOffsets, int baseLayerIndex, System.Xml.XmlWriter xmlWriter)
        {
            // Drops the results of an earlier call before the new layer arrays are allocated.
            this.m_aAreas = null;
            this.m_aSHPPoints = null;
            this.m_aLines = null;
            this.m_aLayerNames = layerNames;
            this.m_aLayerTypes = layerTypes;
            this.m_aLayerOffsets = layerOffsets;
            this.m_iBaseLayerIndex = baseLayerIndex;
            this.m_xmlWriter = xmlWriter;
            // An empty file list returns false, with the result arrays already reset.
            int iCount = strFilenames.Length;
            if (iCount == 0) return false;

            m_aAreas = new AreaRecord[iCount][];
            m_aPoints = new SHPPoint[iCount][];
            m_aLines = new LineRecord[iCount][];
            // Unlike in ReadFileAsync, these entries start at 0 rather than -1. The Select methods
            // overwrite each layer's entry from the dialog.
            m_aPopulationField = new int[iCount];
            m_aPointCountryFieldIndex = new int[iCount];

            // Layers run from the last index down, so a base layer with a higher index is built
            // before the layers it filters. Example with three layers and base 2: layer 2 is read
            // first with no filter, since its own slot is still null. Layers 1 and 0 then keep
            // only shapes that touch layer 2's areas.
            for (int layer = m_aAreas.Length - 1; 0 <= layer; layer--)
            {
                bool bFieldsSelected = false;
                string strFilename = strFilenames[layer];
                // Opens the .shp and reads its header and shapes. The reader is closed right
                // after, since ReadDBFData opens its own.
                m_binaryReader = new BinaryReader(File.Open(strFilename, System.IO.FileMode.Open, FileAccess.Read));
                int iData = ReadSHPFileContent(true, layer);
                ChartTools.DisposeAndNull(ref m_binaryReader);
                int iNameFieldIndex = -1;

                // Dialog for the text encoding and the name field. A layer whose data the dialog
                // rejects is skipped, leaving its slots null.
                RecordEncodingSelector dlg = new RecordEncodingSelector(strFilename, m_aLayerNames[layer]);
                if (!dlg.DataOK()) continue;
                if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // If the dialog is cancelled, the name field stays -1 and the encoding falls
                    // back to UTF-8.
                    m_enc = dlg.GetEncoding();
                    iNameFieldIndex = dlg.GetNameFieldIndex();
                }
                else
                    m_enc = EncodingDefault;

                // Replaces the extension with .dbf. ReadDBFData does the same replacement again,
                // so passing a .dbf path gives the same file.
                List<SHPRecord> listRecords = ReadDBFData(strFilename.Substring(0, strFilename.LastIndexOf(".")) + ".dbf");
                // Rows whose name field decodes to one of the names picked in the dialog get that
                // field set to null.
                if (0 <= iNameFieldIndex)
                {
                    List<string> listSelectedNames = dlg.GetSelectedNames();
                    if (0 < listSelectedNames.Count)
                        foreach (string s in listSelectedNames)
                            foreach (SHPRecord record in listRecords)
                                if (record.ValuesRaw[iNameFieldIndex] != null && m_enc.GetString(record.ValuesRaw[iNameFieldIndex]) == s)
                                    record.ValuesRaw[iNameFieldIndex] = null;
                }
                ChartTools.DisposeAndNull(ref m_binaryReader);
                // A .dbf with no rows yields null, and the layer is skipped.
                if (listRecords == null) continue;

                // Opens a per-layer element named layer0, layer1 and so on. The Select method adds
                // its own element inside it, and the layer element is closed after the switch.
                if (m_xmlWriter != null)
                {
                    m_xmlWriter.WriteStartElement("layer" + layer.ToString());
                    m_xmlWriter.WriteElementString("file", strFilenames[layer]);
                    m_xmlWriter.WriteElementString("name", m_aLayerNames[layer]);
                    m_xmlWriter.WriteElementString("type", m_aLayerTypes[layer].ToString());
                    m_xmlWriter.WriteElementString("encoding", m_enc.ToString());
                }

                // iData is the shape type from the .shp header: 1 is point, 3 is polyline and 5 is
                // polygon. Any other value leaves bFieldsSelected false, which ends the whole read
                // with false.
                switch (iData)
                {
                    case 0: break; // no data
                    case 1: // point
                        // Debug-only check that rows and shapes pair one to one by position.
                        Debug.Assert(listRecords.Count == m_aSHPPoints.Length, "Point count mismatch");
                        bFieldsSelected = SelectPointRecords(listRecords, strFilename, layer, iNameFieldIndex);
                        break;
                    case 3: // polyline
                        Debug.Assert(listRecords.Count == m_listLinesSHP.Count, "PolyLine count mismatch");
                        bFieldsSelected = SelectLineRecords(listRecords, strFilename, layer, iNameFieldIndex);
                        break;
                    case 5: // polygon
                        Debug.Assert(listRecords.Count == m_listPolygonsSHP.Count, "Area count mismatch");
                        bFieldsSelected = SelectPolygonRecords(listRecords, strFilename, layer, iNameFieldIndex);
                        break;
                    default: break;
                }

                if (m_xmlWriter != null)
                    m_xmlWriter.WriteEndElement();

                ChartTools.DisposeAndNull(ref m_binaryReader);
                // Returning here leaves the layers already processed filled and the rest null, and
                // UpdateAreaLimits is not run.
                if (!bFieldsSelected) return false;
            }
            // The extent is widened only after every layer has succeeded.
            UpdateAreaLimits();
            return true;
        }


        /// <summary>
        /// Rebuilds the layers without dialogs from a saved MapConfiguration, using its names,
        /// types, encodings, name fields and selected fields. Every row is a candidate, and the
        /// configured fields and the base layer decide what is kept. Offsets are cleared, so no
        /// coordinate shift is applied.
        /// </summary>
        internal bool ReadFileAsync(MapConfiguration mapConf)
        {
            this.m_aAreas = null;
            this.m_aSHPPoints = null;
            this.m_aLines = null;
            this.m_aLayerOffsets = null;
            this.m_iBaseLayerIndex = mapConf.m_iBaseLayerIndex;
            this.m_xmlWriter = null;

            int iCount = mapConf.m_listLayers.Count;
            if (iCount == 0) return false;

            int n = mapConf.m_listLayers.Count;
            if (0 < n)
            {
                m_aLayerNames = new string[n];
                m_aLayerTypes = new MapLayer.LayerType[n];
                for (int i = 0; i < n; i++)
                {
                    m_aLayerNames[i] = mapConf.m_listLayers[i].m_strName;
                    m_aLayerTypes[i] = mapConf.m_listLayers[i].m_layerType;
                }
            }

            m_aAreas = new AreaRecord[iCount][];
            m_aPoints = new SHPPoint[iCount][];
            m_aLines = new LineRecord[iCount][];
            m_aPopulationField = new int[iCount];
            m_aPointCountryFieldIndex = new int[iCount];
            // -1 marks no population or country field, so the point and line paths append nothing
            // for them.
            for (int i = 0; i < iCount; i++)
            {
                m_aPopulationField[i] = -1;
                m_aPointCountryFieldIndex[i] = -1;
            }

            // Same reverse order as ReadFiles, so a base layer with a higher index is built first.
            int layer = iCount - 1;
            while (0 <= layer)
            {
                bool bFieldsSelected = false;
                // Every layer opens the same configured file name. FileShare.ReadWrite lets the
                // file stay open elsewhere while it is read.
                m_binaryReader = new BinaryReader(File.Open(mapConf.m_strFileName, System.IO.FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
                int iData = ReadSHPFileContent(true, layer);

                // The encoding comes from the layer's configuration rather than from a dialog.
                m_enc = mapConf.m_listLayers[layer].m_encoding;
                // The name field stays -1 here. The point case still goes through
                // SelectPointRecords, which opens the field dialog, while the line and polygon
                // cases take the name field from their configuration.
                int iNameFieldIndex = -1; 
                List<SHPRecord> listRecords = ReadDBFData(mapConf.m_strFileName);
                if (listRecords == null) 
                {
                    m_binaryReader?.Dispose();
                    m_binaryReader = null;
                }
                else
                {
                    // Every row index becomes a candidate. Example: 4 rows give [0,1,2,3].
                    int iCountAllRecords = listRecords.Count;
                    List<int> listAllRecords = new List<int>(iCountAllRecords);
                    for (int iRecord = 0; iRecord < iCountAllRecords; iRecord++)
                        listAllRecords.Add(iRecord);

                    switch (iData)
                    {
                        case 0: break; // no data
                        case 1: // point
                            Debug.Assert(listRecords.Count == m_aSHPPoints.Length, "Point count mismatch");
                            bFieldsSelected = SelectPointRecords(listRecords, mapConf.m_strFileName, layer, iNameFieldIndex);
                            break;
                        case 3: // polyline
                            Debug.Assert(listRecords.Count == m_listLinesSHP.Count, "PolyLine count mismatch");
                            LineConfiguration lineConf = mapConf.m_listLayers[layer].m_layerData as LineConfiguration;
                            // m_iLineStrokeWidthField is passed by ref. It is rewritten to the
                            // field's position within m_listFields, and m_listFields itself may
                            // gain appended fields, so the configuration objects change during the
                            // read.
                            bFieldsSelected = SelectLineRecordData(listRecords, layer, lineConf.m_iNameFieldIndex, lineConf.m_listFields,
                                listAllRecords, ref lineConf.m_iLineStrokeWidthField, lineConf.m_iColor);
                            break;
                        case 5: // polygon
                            Debug.Assert(listRecords.Count == m_listPolygonsSHP.Count, "Area count mismatch");
                            PolygonConfiguration polygonConf = mapConf.m_listLayers[layer].m_layerData as PolygonConfiguration;
                            // m_listFields could gain the population field, but m_aPopulationField
                            // was set to -1 above, so nothing is appended.
                            bFieldsSelected = SelectPolygonRecordsData(listRecords, layer, polygonConf.m_iNameFieldIndex,
                                polygonConf.m_listFields, listAllRecords, polygonConf.m_iColor1);
                            break;
                        default: break;
                    }
                    m_binaryReader?.Dispose();
                    m_binaryReader = null;

                    // A layer whose rows were read but which keeps no line or area ends the read
                    // with false. A layer with no rows is simply passed over.
                    if (!bFieldsSelected) return false;
                }
                layer--;
            }

            UpdateAreaLimits();
            return true;
        }


        /// <summary>
        /// Widens the four extent fields over every kept area, line and point of all layers. It
        /// compares against the current values instead of resetting them, so an earlier extent
        /// remains included.
        /// </summary>
        private void UpdateAreaLimits()
        {
            if (m_aAreas != null && m_aAreas.Length != 0)
            {
                for (int layer = 0; layer < m_aAreas.Length; layer++)
                {
                    if (m_aAreas[layer] != null)
                    {
                        for (int iAreaIndex = 0; iAreaIndex < m_aAreas[layer].Length; iAreaIndex++)
                        {
                            AreaRecord area = m_aAreas[layer][iAreaIndex];
                            // BoundingBox indices follow the shapefile order Xmin, Ymin, Xmax,
                            // Ymax, and the values are narrowed to float. Example: boxes
                            // (2,40,5,45) and (-1,42,3,48) give a minimum of (-1,40) and a maximum
                            // of (5,48).
                            if (area.Polygon.BoundingBox[0] < m_fAreaMinX) m_fAreaMinX = (float)area.Polygon.BoundingBox[0];
                            if (area.Polygon.BoundingBox[1] < m_fAreaMinY) m_fAreaMinY = (float)area.Polygon.BoundingBox[1];
                            if (m_fAreaMaxX < area.Polygon.BoundingBox[2]) m_fAreaMaxX = (float)area.Polygon.BoundingBox[2];
                            if (m_fAreaMaxY < area.Polygon.BoundingBox[3]) m_fAreaMaxY = (float)area.Polygon.BoundingBox[3];
                        }
                    }
                }
            }

            if (m_aLines != null && m_aLines.Length != 0)
            {
                for (int layer = 0; layer < m_aLines.Length; layer++)
                {
                    if (m_aLines[layer] != null)
                    {
                        for (int iLeneIndex = 0; iLeneIndex < m_aLines[layer].Length; iLeneIndex++)
                        {
                            LineRecord line = m_aLines[layer][iLeneIndex];
                            if (line.Polyline.BoundingBox[0] < m_fAreaMinX) m_fAreaMinX = (float)line.Polyline.BoundingBox[0];
                            if (line.Polyline.BoundingBox[1] < m_fAreaMinY) m_fAreaMinY = (float)line.Polyline.BoundingBox[1];
                            if (m_fAreaMaxX < line.Polyline.BoundingBox[2]) m_fAreaMaxX = (float)line.Polyline.BoundingBox[2];
                            if (m_fAreaMaxY < line.Polyline.BoundingBox[3]) m_fAreaMaxY = (float)line.Polyline.BoundingBox[3];
                        }
                    }
                }
            }

            if (m_aPoints != null && m_aPoints.Length != 0)
            {
                for (int layer = 0; layer < m_aPoints.Length; layer++)
                {
                    if (m_aPoints[layer] != null)
                    {
                        for (int iAreaIndex = 0; iAreaIndex < m_aPoints[layer].Length; iAreaIndex++)
                        {
                            SHPPoint point = m_aPoints[layer][iAreaIndex];
                            // Each point counts as a box of zero size.
                            if (point.Point.X < m_fAreaMinX) m_fAreaMinX = (float)point.Point.X;
                            if (point.Point.Y < m_fAreaMinY) m_fAreaMinY = (float)point.Point.Y;
                            if (m_fAreaMaxX < point.Point.X) m_fAreaMaxX = (float)point.Point.X;
                            if (m_fAreaMaxY < point.Point.Y) m_fAreaMaxY = (float)point.Point.Y;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Shows the field dialog for a polygon layer, logs the chosen fields and colours to XML,
        /// and builds the layer. It returns true once the dialog succeeds, because the result of
        /// SelectPolygonRecordsData is not used.
        /// </summary>
        private bool SelectPolygonRecords(List<SHPRecord> listRecords, string strFilename, int layer, int nameField)
        {
            FieldSelector dlg = new FieldSelector(m_aLayerTypes[layer], strFilename, m_aLayerNames[layer], nameField);
            dlg.Text = "Select data for layer: " + m_aLayerNames[layer];

            dlg.SetRecords(listRecords);
            if (dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK) return false;

            int iItemNameField = dlg.GeItemNameField();
            // -1 means no name field was picked, and the layer is refused.
            if (iItemNameField == -1) return false;

            List<int> listCheckedFields = dlg.GetCheckedFields();
            List<int> listCheckedItems = dlg.GetCheckedItems();
            // This is the .dbf field number as chosen. SelectPolygonRecordsData appends it to the
            // field list if it is missing.
            m_aPopulationField[layer] = dlg.GetPopulationField();


            int iColor = dlg.GetLayerColor();
            // iColor2 and iBorderColor are only written to XML; only iColor reaches the records.
            int iColor2 = dlg.GetLayerColor2();
            int iBorderColor = dlg.GetBorderColor();
            if (m_xmlWriter != null)
            {
                m_xmlWriter.WriteStartElement("polygon");
                m_xmlWriter.WriteElementString("namefield", iItemNameField.ToString());
                m_xmlWriter.WriteElementString("populationfield", m_aPopulationField[layer].ToString());
                m_xmlWriter.WriteElementString("color1", iColor.ToString());
                m_xmlWriter.WriteElementString("color2", iColor2.ToString());
                m_xmlWriter.WriteElementString("bordercolor", iBorderColor.ToString());
                // Fields are written as f0, f1 and so on in checked order, before the population
                // field is appended, so the XML lists only the user's choice.
                m_xmlWriter.WriteStartElement("fields");
                int iCount = listCheckedFields.Count;
                for (int i = 0; i < iCount; i++)
                {
                    string strTag = "f" + i.ToString();
                    string strField = listCheckedFields[i].ToString();
                    m_xmlWriter.WriteElementString(strTag, strField);
                }
                m_xmlWriter.WriteEndElement();
                m_xmlWriter.WriteEndElement();
            }

            SelectPolygonRecordsData(listRecords, layer, iItemNameField, listCheckedFields, listCheckedItems, iColor);
            return true;
        }


        /// <summary>
        /// Build the area records of a layer (m_aAreas[]) from the selected records and fields.
        /// UpdateAreaLimits() function must be called after.
        /// </summary>
        private bool SelectPolygonRecordsData(List<SHPRecord> listRecords, int layer, 
            int iNameFieldIndex, List<int> listSelectedFields, List<int> listSelectedRecords, int iColor)
        {
            List<string> listKeys = new List<string>(listSelectedFields.Count);
            // Appends the population field to the caller's list itself. Contains keeps repeated
            // calls with the same list from adding it twice, and m_aPopulationField keeps the .dbf
            // field number.
            if (0 <= m_aPopulationField[layer])
                if (!listSelectedFields.Contains(m_aPopulationField[layer]))
                    listSelectedFields.Add(m_aPopulationField[layer]);
            
            // Keys come from the first row, so listRecords must hold at least one row. Field
            // numbers beyond that row's key count are skipped. Example: selected fields [1,4] with
            // 3 keys give one key.
            for (int i = 0; i < listSelectedFields.Count; i++)
                if (listSelectedFields[i] < listRecords[0].Keys.Count)
                    listKeys.Add(listRecords[0].Keys[listSelectedFields[i]]);

            List<AreaRecord> listAreaRecords = new List<AreaRecord>();
            for (int i = 0; i < listSelectedRecords.Count; i++)
            {
                int iRecord = listSelectedRecords[i];
                // Record indices past the parsed polygons are skipped, and so are null shapes,
                // which have no parts. Rows stay aligned with polygons because null shapes remain
                // in m_listPolygonsSHP.
                if (m_listPolygonsSHP.Count <= iRecord || m_listPolygonsSHP[iRecord].NumParts == 0) continue;
                List<byte[]> listRawFields = new List<byte[]>();
                // Raw bytes are kept undecoded; m_enc decodes them only when a name or value is
                // needed.
                for (int j = 0; j < listSelectedFields.Count; j++)
                    if (listSelectedFields[j] < listRecords[iRecord].ValuesRaw.Count)
                         listRawFields.Add(listRecords[iRecord].ValuesRaw[listSelectedFields[j]]);
                
                // The name is decoded with the layer encoding and trimmed, since .dbf character
                // fields are padded with spaces to their fixed width.
                string strName = m_enc.GetString(listRecords[iRecord].ValuesRaw[iNameFieldIndex]).Trim();

                AreaRecord aRecord = new AreaRecord();
                aRecord.Name = strName;
                aRecord.Keys = listKeys;
                aRecord.Color = iColor;
                aRecord.Polygon = m_listPolygonsSHP[iRecord];
                aRecord.ValuesRaw = listRawFields;

                // While the base layer itself is being built, its slot is still null, so it is
                // never filtered against itself.
                if (0 <= m_iBaseLayerIndex && m_aAreas[m_iBaseLayerIndex] != null)
                {
                    if (PolygonIntersectAreaRecords(m_aAreas[m_iBaseLayerIndex], aRecord.Polygon))
                        listAreaRecords.Add(aRecord);
                }
                else
                    listAreaRecords.Add(aRecord);
            }
            // An empty result stores null and returns false.
            m_aAreas[layer] = 0 < listAreaRecords.Count ? listAreaRecords.ToArray() : null;
            return m_aAreas[layer] != null;
        }

        /// <summary>
        /// Point counterpart of SelectPolygonRecords. Besides the name field, it also reads the
        /// country field from the dialog.
        /// </summary>
        private bool SelectPointRecords(List<SHPRecord> listRecords, string strFilename, int layer, int nameField)
        {
            FieldSelector dlg = new FieldSelector(m_aLayerTypes[layer], strFilename, m_aLayerNames[layer], nameField);
            dlg.Text = "Select data for layer: " + m_aLayerNames[layer];

            dlg.SetRecords(listRecords);
            if (dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK) return false;

            int iItemNameField = dlg.GeItemNameField();
            if (iItemNameField == -1) return false;

            List<int> listCheckedFields = dlg.GetCheckedFields();
            List<int> listCheckedItems = dlg.GetCheckedItems();
            m_aPopulationField[layer] = dlg.GetPopulationField();
            m_aPointCountryFieldIndex[layer] = dlg.GetCountryNameField();

            int iColor = dlg.GetLayerColor();
            int iCount = 0;
            if (m_xmlWriter != null)
            {
                m_xmlWriter.WriteStartElement("point");
                m_xmlWriter.WriteElementString("color", iColor.ToString());
                m_xmlWriter.WriteElementString("namefield", iItemNameField.ToString());
                m_xmlWriter.WriteStartElement("fields");
                iCount = listCheckedFields.Count;
                for (int i = 0; i < iCount; i++)
                    m_xmlWriter.WriteElementString("f" + i.ToString(), listCheckedFields[i].ToString());
                m_xmlWriter.WriteEndElement();
                m_xmlWriter.WriteEndElement();
            }

            // A missing population or country field is appended to the checked list, and its index
            // is switched to that position. Example: checked [0,3] with population field 5 gives
            // [0,3,5] and m_aPopulationField = 2. The XML was written before this, so it holds
            // only [0,3].
            if (0 <= m_aPopulationField[layer])
            {
                if (!listCheckedFields.Contains(m_aPopulationField[layer]))
                {
                    listCheckedFields.Add(m_aPopulationField[layer]);
                    m_aPopulationField[layer] = listCheckedFields.Count - 1;
                }
            }

            if (0 <= m_aPointCountryFieldIndex[layer])
            {
                if (!listCheckedFields.Contains(m_aPointCountryFieldIndex[layer]))
                {
                    listCheckedFields.Add(m_aPointCountryFieldIndex[layer]);
                    m_aPointCountryFieldIndex[layer] = listCheckedFields.Count - 1;
                }
            }

            iCount = listCheckedFields.Count;
            List<string> listKeys = new List<string>(iCount);
            // The first row supplies the column names. listKeys is shared by every point created
            // below.
            for (int i = 0; i < iCount; i++)
                listKeys.Add(listRecords[0].Keys[listCheckedFields[i]]);

            // Rows and shapes are paired by position up to the shorter list. The stored SHPPoint
            // objects themselves receive each row's keys and raw values.
            iCount = listRecords.Count;
            if (m_aSHPPoints.Length < iCount) iCount = m_aSHPPoints.Length;
            List<SHPPoint> listPoints = new List<SHPPoint>(iCount);
            for (int i = 0; i < iCount; i++)
            {
                SHPRecord record = listRecords[i];
                SHPPoint point = m_aSHPPoints[i];
                point.Keys = record.Keys;
                point.ValuesRaw = record.ValuesRaw;
                listPoints.Add(point);
            }

            List<SHPPoint> listSelectedPoints = new List<SHPPoint>();
            // Checked items are row indices; those past the paired range are ignored.
            foreach (int iPoint in listCheckedItems)
            {
                if (listPoints.Count <= iPoint) continue;

                // Only the checked fields' raw values are kept, in checked order, so indices such
                // as m_aPopulationField refer to positions in this list.
                List<byte[]> listRawFields = new List<byte[]>(listCheckedFields.Count);

                for (int j = 0; j < listCheckedFields.Count; j++)
                    listRawFields.Add(listPoints[iPoint].ValuesRaw[listCheckedFields[j]]);


                // The name index is a .dbf field number, so the name is read from the full row,
                // not from listRawFields.
                int iPointNameIndex = iItemNameField;
                SHPPoint point = new SHPPoint();
                point.Keys = listKeys;
                point.Name = m_enc.GetString(listPoints[iPoint].ValuesRaw[iPointNameIndex]).Trim();
                point.Color = iColor;
                point.ValuesRaw = listRawFields;
                point.Point = listPoints[iPoint].Point;

                // With a base layer built, a point is kept only if it lies inside or near one of
                // the base areas.
                if (0 <= m_iBaseLayerIndex && m_aAreas[m_iBaseLayerIndex] != null)
                {
                    if (PointInsideAreaRecords(m_aAreas[m_iBaseLayerIndex], point.Point))
                        listSelectedPoints.Add(point);
                }
                else
                    listSelectedPoints.Add(point);
            }
            // An array is stored and true is returned even when no point survives.
            m_aPoints[layer] = listSelectedPoints.ToArray();
            return true;
        }


        /// <summary>
        /// Let the user select line data and save the result to m_aLines[].
        /// </summary>
        private bool SelectLineRecords(List<SHPRecord> listRecords, string strFilename, int layer, int nameField)
        {
            // Line counterpart of SelectPointRecords. It also reads the stroke width field from
            // the dialog.
            FieldSelector dlg = new FieldSelector(m_aLayerTypes[layer], strFilename, m_aLayerNames[layer], nameField);
            dlg.Text = "Select data for layer: " + m_aLayerNames[layer];

            dlg.SetRecords(listRecords);
            if (dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK) return false;

            int iItemNameField = dlg.GeItemNameField();
            if (iItemNameField == -1) return false;

            List<int> listCheckedFields = dlg.GetCheckedFields();
            List<int> listCheckedItems = dlg.GetCheckedItems();
            m_aPopulationField[layer] = dlg.GetPopulationField();
            m_aPointCountryFieldIndex[layer] = dlg.GetCountryNameField();
            // This is the .dbf field number of the width. SelectLineRecordData turns it into a
            // position in the field list.
            int iLineStrokeWidth = dlg.GetLineStrokeWidthFieldIndex();


            int iColor = dlg.GetLayerColor();
            int iCount = 0;
            // The XML logs the country and width fields as .dbf field numbers, before they are
            // remapped.
            if (m_xmlWriter != null)
            {
                m_xmlWriter.WriteStartElement("line");
                m_xmlWriter.WriteElementString("color", iColor.ToString());
                m_xmlWriter.WriteElementString("namefield", iItemNameField.ToString());
                m_xmlWriter.WriteElementString("countryfield", m_aPointCountryFieldIndex[layer].ToString());
                m_xmlWriter.WriteElementString("linestrokewidth", iLineStrokeWidth.ToString());
                m_xmlWriter.WriteStartElement("fields");

                iCount = listCheckedFields.Count;
                for (int i = 0; i < iCount; i++)
                    m_xmlWriter.WriteElementString("f" + i.ToString(), listCheckedFields[i].ToString());

                m_xmlWriter.WriteEndElement();
                m_xmlWriter.WriteEndElement();
            }

            // The remapped width index is discarded here, and the return value is not used, so
            // this method returns true once the dialog succeeds.
            SelectLineRecordData(listRecords, layer, iItemNameField, listCheckedFields, listCheckedItems, ref iLineStrokeWidth ,iColor);
            return true;
        }

        /// <summary>
        /// Builds m_aLines[layer] from the selected rows and fields. iLineStrokeWidthIndex comes in
        /// as a .dbf field number and leaves as its position in listSelectedFields. The population
        /// and country indices are remapped in the same way when they are appended. Returns true
        /// only if at least one line is kept.
        /// </summary>
        private bool SelectLineRecordData(List<SHPRecord> listRecords, int layer, int iPointNameIndex, List<int> listSelectedFields,
            List<int> listSelectedPoints, ref int iLineStrokeWidthIndex, int iColor)
        {
            if (0 <= m_aPopulationField[layer])
            {
                if (!listSelectedFields.Contains(m_aPopulationField[layer]))
                {
                    listSelectedFields.Add(m_aPopulationField[layer]);
                    m_aPopulationField[layer] = listSelectedFields.Count - 1;
                }
            }

            if (0 <= m_aPointCountryFieldIndex[layer])
            {
                if (!listSelectedFields.Contains(m_aPointCountryFieldIndex[layer]))
                {
                    listSelectedFields.Add(m_aPointCountryFieldIndex[layer]);
                    m_aPointCountryFieldIndex[layer] = listSelectedFields.Count - 1;
                }
            }

            // Unlike the population and country fields, the width index is remapped even when it
            // is already present. Example: fields [2,7] with width field 7 give index 1. With
            // width field 9, the list becomes [2,7,9] and the index becomes 2.
            if (0 <= iLineStrokeWidthIndex)
            {
                if (!listSelectedFields.Contains(iLineStrokeWidthIndex))
                {
                    listSelectedFields.Add(iLineStrokeWidthIndex);
                    iLineStrokeWidthIndex = listSelectedFields.Count - 1;
                }
                else
                    iLineStrokeWidthIndex = listSelectedFields.IndexOf(iLineStrokeWidthIndex);
            }


            int iCount = listSelectedFields.Count;
            List<string> listKeys = new List<string>(iCount);
            for (int i = 0; i < iCount; i++)
                listKeys.Add(listRecords[0].Keys[listSelectedFields[i]]);




            // Lines are paired with rows by position up to the shorter list. Here new LineRecord
            // objects wrap the parsed polylines.
            iCount = listRecords.Count;
            if (m_listLinesSHP.Count < iCount) iCount = m_listLinesSHP.Count;
            List<LineRecord> listLines = new List<LineRecord>(iCount);
            for (int i = 0; i < iCount; i++)
            {
                SHPRecord record = listRecords[i];
                LineRecord line = new LineRecord();
                line.Keys = record.Keys;
                line.ValuesRaw = record.ValuesRaw;
                line.Polyline = m_listLinesSHP[i];
                listLines.Add(line);
            }

            List<LineRecord> listSelectedLines = new List<LineRecord>();
            // listSelectedPoints holds the row indices of the lines to keep.
            foreach (int iPoint in listSelectedPoints)
            {
                if (listLines.Count <= iPoint) continue;

                List<byte[]> listRawFields = new List<byte[]>(listSelectedFields.Count);

                for (int j = 0; j < listSelectedFields.Count; j++)
                    listRawFields.Add(listLines[iPoint].ValuesRaw[listSelectedFields[j]]);


                LineRecord line = new LineRecord();
                line.Keys = listKeys;
                line.Name = m_enc.GetString(listLines[iPoint].ValuesRaw[iPointNameIndex]).Trim();
                line.Color = iColor;
                line.ValuesRaw = listRawFields;
                line.Polyline = listLines[iPoint].Polyline;

                // The width defaults to 1 when no width field is set. With a field, the value is
                // parsed with the invariant culture, so "2.5" gives 2.5 in any locale, and
                // NumberStyles.Float accepts the space padding. A value that fails to parse leaves
                // a width of 0.
                float fTempLineWidth = 1f;
                if (0 <= iLineStrokeWidthIndex)
                {
                    double dTempWidth = 0;
                    string strTempWidth = m_enc.GetString(listRawFields[iLineStrokeWidthIndex]);
                    double.TryParse(strTempWidth, NumberStyles.Float ,CultureInfo.InvariantCulture, out dTempWidth);
                    fTempLineWidth = (float)dTempWidth;
                }

                line.Width = fTempLineWidth;

                // Under a base layer, a line is kept if any of its vertices lies inside or near a
                // base area.
                if (0 <= m_iBaseLayerIndex && m_aAreas[m_iBaseLayerIndex] != null)
                {
                    if (PolyLineInsideAreaRecords(m_aAreas[m_iBaseLayerIndex], line.Polyline))
                        listSelectedLines.Add(line);
                }
                else
                    listSelectedLines.Add(line);
            }
            m_aLines[layer] = listSelectedLines.ToArray();
            return 0 < listSelectedLines.Count;
        }


        /// <summary>
        /// Read *.shp file header and, if requested, its shape records.
        /// </summary>
        private int ReadSHPFileContent(bool allData, int layer)
        {
            // Returns -1 when no reader is open; otherwise it returns the header's shape type.
            if (m_binaryReader == null) return -1;

            int i = 0;
            double d = 0;
            // The header is 100 bytes: seven big-endian integers, two little-endian integers and
            // eight doubles. The word counter tallies these as 14 + 4 + 32 = 50 words, which
            // matches the unit of the header's length field.
            m_iCount16bitWords = 0;

            // 9994 is the fixed shapefile file code; any other value throws.
            int iFileCode = ReadInt32BE();
            if (iFileCode != 9994) throw new Exception("Invalid shape file format");

            for (i = 0; i < 5; i++) // five zero values
                ReadInt32BE();


            // Example: a header-only file stores 50 here. The counter is also 50 after the header,
            // so the shape loops read nothing.
            m_iFileLengthAs16bitWords = ReadInt32BE();
            m_iVersion = ReadInt32();
            // Shape type shared by all records. 0 means the file holds only null shapes, and
            // parsing stops here.
            int iData = ReadInt32();
            if (iData == 0) return iData;
            // With allData false, only the type is read; both callers pass true.
            if (!allData) return iData;

            // The eight doubles are the file bounding box (X, Y, Z and M ranges). They are read
            // only to advance the stream, since per-record boxes are used instead.
            for (i = 0; i < 8; i++)
                d = ReadDouble();

            // Types 2 and 4, and any other unlisted type, read no shapes, but the type is still
            // returned.
            switch (iData)
            {
                case 0: break;
                case 1: ReadPoints(layer); break;
                case 2: break;
                case 3: ReadPolylines(layer); break;
                case 4: break;
                case 5: ReadPolygons(layer); break;
            }

            return iData;
        }

        /// <summary>
        /// Reads polyline records until the word counter reaches the file length. A null record or
        /// any exception ends the layer quietly, keeping the lines read so far.
        /// </summary>
        private void ReadPolylines(int layer)
        {
            m_listLinesSHP = new List<PolyLine>();
            while (m_iCount16bitWords < m_iFileLengthAs16bitWords)
            {
                try
                {
                    PolyLine line = ReadLine(layer);
                    if (line != null)
                    {
                        // Lines without parts, such as null shapes, are not added.
                        if (0 < line.NumParts)
                            m_listLinesSHP.Add(line);
                        else
                            Debug.WriteLine("ReadPolyLines: no parts");
                    }
                    else
                        return;
                }
                catch (Exception ex)
                {
                    Debug.WriteLine("readpolyline: " + ex.ToString());
                    return;
                }
            }
        }

        /// <summary>
        /// Reads one polyline record. It returns the line, a line without parts for a null shape,
        /// or null for another shape type or for counts that exceed the remaining bytes.
        /// </summary>
        private PolyLine ReadLine(int layer)
        {
            PolyLine line = new PolyLine();
            line.RecordHeader = ReadRecordHeader();
            // This is the word position after the record header, where ContentLength starts
            // counting. It lets any unread tail of the record be skipped at the end.
            int i16bitMark = m_iCount16bitWords;
            int iShapeType = ReadInt32();
            // A null shape's content is the type integer alone, 2 words long.
            if (iShapeType == 0 && line.RecordHeader.ContentLength == 2) return line; // null line
            if (iShapeType != 3) return null;  // polyline type
            line.BoundingBox = new double[4];

            for (int i = 0; i < 4; i++)
                line.BoundingBox[i] = ReadDouble();

            int iParts = ReadInt32();
            int iPoints = ReadInt32();
            // Rejects corrupt counts before allocating: iParts index integers and iPoints points
            // of 16 bytes each must fit in the rest of the stream. The long arithmetic keeps a
            // count such as 200,000,000 points (3.2 billion bytes) from overflowing int.
            if (iParts < 0 || iPoints < 0 || RemainingBytes() < (long)iParts * 4 + (long)iPoints * 16) return null;

            line.NumParts = iParts; // NumParts may be erroneous, iParts may be < 1

            line.Parts = new PointDouble2D[iParts][];
            // Each entry is the index of a part's first point in the record's point list.
            int[] iFirstPointIndex = new int[iParts];
            for (int i = 0; i < iParts; i++)
                iFirstPointIndex[i] = ReadInt32();

            int iPointCount = 0;
            for (int iPart = 0; iPart < iParts; iPart++)
            {
                int numPoints = 0;
                // Part sizes come from consecutive start indices, and the last part's size from
                // the total. Example: 10 points with starts [0,6] give parts of 6 and 4 points.
                if (iPart == iParts - 1) numPoints = iPoints - iPointCount;
                else numPoints = iFirstPointIndex[iPart + 1] - iFirstPointIndex[iPart];
                
                // Parts with zero or negative size are skipped without reading and stay null.
                if (numPoints <= 0) continue;
                if (RemainingBytes() < (long)numPoints * 16) return null;
                double x = ReadDouble();
                double y = ReadDouble();
                // With a non-zero layer offset, the X offset is passed to
                // ChartTools.ChangeLatitudeToDeg together with the point's Y. The Y offset is
                // passed to ChartTools.ChangeLongitudeToDeg. Both results are added to the
                // coordinates.
                if (m_aLayerOffsets != null && (m_aLayerOffsets[layer].X != 0 || m_aLayerOffsets[layer].Y != 0))
                {
                    double dX = ChartTools.ChangeLatitudeToDeg(m_aLayerOffsets[layer].X, y);
                    double dY = ChartTools.ChangeLongitudeToDeg(m_aLayerOffsets[layer].Y);
                    x = x + dX;
                    y = y + dY;
                }
                PointDouble2D[] aPoints = new PointDouble2D[numPoints];
                int iNumPointValues = 0;
                aPoints[iNumPointValues] = new PointDouble2D(x, y);

                for (int i = 1; i < numPoints; i++)
                {
                    x = ReadDouble();
                    y = ReadDouble();

                    if (m_aLayerOffsets != null)
                        if (m_aLayerOffsets[layer].X != 0 || m_aLayerOffsets[layer].Y != 0)
                        {
                            double dX = ChartTools.ChangeLatitudeToDeg(m_aLayerOffsets[layer].X, y);
                            double dY = ChartTools.ChangeLongitudeToDeg(m_aLayerOffsets[layer].Y);
                            x = x + dX;
                            y = y + dY;
                        }
                    // A vertex equal to the last kept one is dropped; iNumPointValues indexes the
                    // last kept vertex.
                    if (x != aPoints[iNumPointValues].X || y != aPoints[iNumPointValues].Y)
                    {
                        aPoints[++iNumPointValues] = new PointDouble2D(x, y);
                    }
                    else
                        Debug.WriteLine("** Same successive point / ignored **");
                }

                iPointCount += numPoints;
                // A part that keeps fewer than two distinct vertices is stored as null. Otherwise
                // the array is trimmed to the kept vertices. Example: 5 points containing two
                // repeats keep 3.
                if (iNumPointValues < 1)
                    line.Parts[iPart] = null;
                else
                {
                    if (aPoints.Length != iNumPointValues + 1)
                        Array.Resize(ref aPoints, iNumPointValues + 1);

                    line.Parts[iPart] = aPoints;
                }
                Debug.Assert(line.Parts != null, "** No parts in line **");
            }

            // Reads 4-byte integers until the position reaches the record's declared length. This
            // way, a record longer than what was parsed does not shift the next record header.
            while (m_iCount16bitWords < i16bitMark + line.RecordHeader.ContentLength)
                ReadInt32();

            return line;
        }


        /// <summary>
        /// Reads point records until the file length is reached, narrowing coordinates to float.
        /// </summary>
        private void ReadPoints(int layer)
        {
            m_aSHPPoints = null;
            List<SHPPoint> listPoints = new List<SHPPoint>(1000);
            while (m_iCount16bitWords < m_iFileLengthAs16bitWords)
            {
                RecordHeader recordHeader = ReadRecordHeader();
                int iShapeType = ReadInt32();
                // A shape type other than point or null returns at once, before the array below is
                // assigned, so m_aSHPPoints keeps the null set above.
                if (iShapeType != 1 && iShapeType !=0) return;
                if (iShapeType == 0)
                {
                    Debug.WriteLine("ReadPoints: record type null");
                    // Null shapes add an empty point so that positions keep matching .dbf rows.
                    listPoints.Add(new SHPPoint());
                    continue;
                }
                float pX = (float)ReadDouble();
                float pY = (float)ReadDouble();
                if (m_aLayerOffsets != null && (m_aLayerOffsets[layer].X != 0 || m_aLayerOffsets[layer].Y != 0)) 
                {
                    pX += (float)ChartTools.ChangeLatitudeToDeg(m_aLayerOffsets[layer].X , pY);
                    pY += (float)ChartTools.ChangeLongitudeToDeg(m_aLayerOffsets[layer].Y);
                }
                listPoints.Add(new SHPPoint(pX, pY));
            }

            // With no records, m_aSHPPoints stays null.
            if (0 < listPoints.Count)
                m_aSHPPoints = listPoints.ToArray();
        }

        /// <summary>
        /// Reads polygon records into m_listPolygonsSHP until the file length is reached or a
        /// record returns null.
        /// </summary>
        private void ReadPolygons(int layer)
        {
            m_listPolygonsSHP.Clear();
            while (m_iCount16bitWords < m_iFileLengthAs16bitWords)
            {
                Polygon aPolygon = ReadPolygon(layer);
                if (aPolygon != null)
                {
                    m_listPolygonsSHP.Add(aPolygon);
                    // A polygon without parts breaks into an attached debugger. It is still kept,
                    // so rows stay aligned.
                    if (aPolygon.NumParts == 0 && Debugger.IsAttached)
                        Debugger.Break();
                }
                else
                    return;
            }
            return;
        }


        /// <summary>
        /// Reads one polygon record. A null shape returns a polygon with a zeroed BoundingBox,
        /// NumParts 0 and no Parts. Other shape types, or counts that do not fit the remaining
        /// bytes, return null.
        /// </summary>
        private Polygon ReadPolygon(int layer)
        {
            Polygon polygon = new Polygon();
            polygon.RecordHeader = ReadRecordHeader();
            polygon.BoundingBox = new double[4];
            int iShapeType = ReadInt32();
            if(iShapeType == 0 && polygon.RecordHeader.ContentLength == 2) return polygon; // null polygon
            if (iShapeType != 5) return null;


            for (int i = 0; i < 4; i++) // bounding rectangle
                polygon.BoundingBox[i] = ReadDouble();


            polygon.NumParts = ReadInt32();
            int iPointCount = ReadInt32();
            // Same size guard as in ReadLine: index integers and 16-byte points must fit in the
            // rest of the stream, computed in long.
            if (polygon.NumParts < 0 || iPointCount < 0 || RemainingBytes() < (long)polygon.NumParts * 4 + (long)iPointCount * 16) return null;
            polygon.Parts = new PointDouble2D[polygon.NumParts][];
            int[] iFirstPointIndex = new int[polygon.NumParts];
            for (int i = 0; i < polygon.NumParts; i++)
                iFirstPointIndex[i] = ReadInt32();

            int iCountTotal = 0;
            int iCountValues = 0;
            for (int iPart = 0; iPart < polygon.NumParts; iPart++)
            {
                int iNumPoints = 0;
                // Example: 8 points with starts [0,5] give rings of 5 and 3 points.
                if (iPart == polygon.NumParts - 1) iNumPoints = iPointCount - iCountTotal;
                else iNumPoints = iFirstPointIndex[iPart + 1] - iFirstPointIndex[iPart];

                // Skipped parts stay null in Parts and are not counted in iCountTotal.
                if (iNumPoints <= 0) continue; // no points in this polygon part.
                if (RemainingBytes() < (long)iNumPoints * 16) return null;

                PointDouble2D point = new PointDouble2D();
                point.X = ReadDouble();
                point.Y = ReadDouble();

                if (m_aLayerOffsets != null && (m_aLayerOffsets[layer].X != 0 || m_aLayerOffsets[layer].Y != 0))
                {
                    double dX = ChartTools.ChangeLatitudeToDeg(m_aLayerOffsets[layer].X, point.Y);
                    double dY = ChartTools.ChangeLongitudeToDeg(m_aLayerOffsets[layer].Y);
                    point = new PointDouble2D(point.X + dX, point.Y + dY);
                }

                PointDouble2D[] aPart = new PointDouble2D[iNumPoints];
                int iTemp = 0;
                aPart[iTemp] = point;
                iCountTotal++;
                iCountValues++;

                for (int i = 1; i < iNumPoints; i++)
                {
                    point = new PointDouble2D();
                    point.X = ReadDouble();
                    point.Y = ReadDouble();

                    if (m_aLayerOffsets != null && (m_aLayerOffsets[layer].X != 0 || m_aLayerOffsets[layer].Y != 0))
                    {
                        double dX = ChartTools.ChangeLatitudeToDeg(m_aLayerOffsets[layer].X, point.Y);
                        double dY = ChartTools.ChangeLongitudeToDeg(m_aLayerOffsets[layer].Y);
                        point = new PointDouble2D(point.X + dX, point.Y + dY);
                    }
                    // Repeated successive vertices are dropped. iCountValues counts the kept
                    // vertices and iCountTotal every vertex read.
                    if (point.X != aPart[iTemp].X || point.Y != aPart[iTemp].Y)
                    {
                        aPart[++iTemp] = point;
                        iCountValues++;
                    }
                    iCountTotal++;
                }

                // Trims the array to the kept vertices, so a part read here always holds at least
                // one vertex.
                Array.Resize(ref aPart, iTemp + 1);
                polygon.Parts[iPart] = aPart;
            }


            return polygon;
        }

        /// <summary>
        /// Record number and content length are both big-endian; reading them adds 4 words to the
        /// counter.
        /// </summary>
        private RecordHeader ReadRecordHeader()
        {
            return new RecordHeader() { RecordNumber = ReadInt32BE(), ContentLength = ReadInt32BE() };
        }


        /// <summary>
        /// Reads the dBASE table beside the given path, with its extension replaced by .dbf, into
        /// one SHPRecord per row not marked deleted. Field names go into Keys, type letters into
        /// Types and undecoded bytes into ValuesRaw. Any open reader is disposed first, and the
        /// .dbf reader is closed at the end, so m_binaryReader is null afterwards. Returns null
        /// when no row remains.
        /// </summary>
        public List<SHPRecord> ReadDBFData(string file)
        {
            if (m_binaryReader != null)
            {
                m_binaryReader.Dispose();
                m_binaryReader = null;
            }
            m_iCount16bitWords = 0;
            string strFilenameDBF = file.Substring(0, file.LastIndexOf(".")) + ".dbf";
            m_binaryReader = new BinaryReader(File.Open(strFilenameDBF, System.IO.FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
            // Header fields come in dBASE order: version byte, last update date, row count, header
            // size and row size. Only the row count steers the parse; rows are then read field by
            // field using each field's length.
            int iFileType = m_binaryReader.ReadByte();
            int iYear = m_binaryReader.ReadByte() + 1900;
            int iMonth = m_binaryReader.ReadByte();
            int iDay = m_binaryReader.ReadByte();
            int iRecordCount = ReadInt32();
            int iHeaderBytesCount = m_binaryReader.ReadInt16();
            int iRecordBytesCount = m_binaryReader.ReadInt16();

            // Header bytes 12 to 27 are skipped.
            for (int i = 12; i <= 27; i++) // 16 x 0
                m_binaryReader.ReadByte();

            byte bLanguageIndicator = m_binaryReader.ReadByte();
            byte bReserved = m_binaryReader.ReadByte();
            m_binaryReader.ReadInt16(); // 0x0000
            byte bEndOfField = 0;
            // Field names are decoded with Encoding.Default, not m_enc.
            System.Text.Encoding encodingDBF = System.Text.Encoding.Default;
            List<RecordField> listFields = new List<RecordField>();
            // Each descriptor is 32 bytes: 11 for the name, 1 type, 4 reserved, length, decimal
            // count, 2 reserved, work area ID, 2 reserved, set-fields flag, 7 reserved and the MDX
            // flag.
            do
            {
                byte[] aTemp = m_binaryReader.ReadBytes(11);
                int n = aTemp.Length;
                while (0 < n && aTemp[n - 1] == '\0') n--;
                string strFieldName = encodingDBF.GetString(aTemp, 0, n);

                aTemp = m_binaryReader.ReadBytes(1);
                string strFieldType = encodingDBF.GetString(aTemp);
                for (int i = 12; i <= 15; i++) // 4 x 0
                    m_binaryReader.ReadByte();

                int iLength = m_binaryReader.ReadByte();
                int iDecC = m_binaryReader.ReadByte();
                m_binaryReader.ReadInt16();
                int iWorkAreaID = m_binaryReader.ReadByte();
                m_binaryReader.ReadInt16();
                int iSetFields = m_binaryReader.ReadByte();
                for (int i = 24; i <= 30; i++)// 7 x 0
                    m_binaryReader.ReadByte();

                int iProductionMDX = m_binaryReader.ReadByte();
                // Peeks at the next byte without consuming it. 0x0D ends the descriptor list and
                // is read just after the loop.
                bEndOfField = (Byte)m_binaryReader.PeekChar();
                RecordField field = new RecordField();
                field.Name = strFieldName;
                field.Length = iLength;
                field.Type = strFieldType;
                listFields.Add(field);
            } while (bEndOfField != 0x0D);
            m_binaryReader.ReadByte(); // end of header


            // The capacity is clamped to zero or above and to the bytes left, so a corrupt row
            // count cannot trigger a huge allocation.
            List<SHPRecord> listRecords = new List<SHPRecord>((int)Math.Min(Math.Max(iRecordCount, 0), RemainingBytes())); ;
            for (int i = 0; i < iRecordCount; i++)
            {
                // Each row starts with a deletion flag, where '*' marks a deleted row. A deleted
                // row's field bytes are still read, to keep the stream aligned, but are not
                // stored.
                bool bDeleted = m_binaryReader.ReadByte() == '*';
                SHPRecord record = new SHPRecord();
                for (int j = 0; j < listFields.Count; j++)
                {
                    RecordField field = listFields[j];
                    // Values stay as raw fixed-width byte arrays, because decoding waits until the
                    // layer encoding is known.
                    byte[] fieldvaluesraw = m_binaryReader.ReadBytes(field.Length);

                    if (bDeleted) // do not add to list
                        continue;

                    record.Name = string.Empty;
                    record.Keys.Add(field.Name);
                    record.Types.Add(field.Type);
                    record.ValuesRaw.Add(fieldvaluesraw);
                }
                if (!bDeleted)
                    listRecords.Add(record);
                else
                    Debug.WriteLine("** deleted record **");
            }

            m_binaryReader.Dispose();
            m_binaryReader = null;
            // An empty table gives null, which callers treat as a layer without data.
            if (listRecords.Count < 1) return null;

            return listRecords;
        }
        /// <summary>
        /// Assembles a big-endian integer from four bytes, most significant first. Example: bytes
        /// 00 00 27 0A give 9994.
        /// </summary>
        private int ReadInt32BE()
        {
            m_iCount16bitWords += 2;
            byte[] aBytes = m_binaryReader.ReadBytes(4);
            return (int)(aBytes[3] + (aBytes[2] << 8) + (aBytes[1] << 16) + (aBytes[0] << 24));
        }

        /// <summary>
        /// Little-endian, as BinaryReader reads it; adds 2 words to the counter.
        /// </summary>
        private int ReadInt32()
        {
            m_iCount16bitWords += 2;
            return m_binaryReader.ReadInt32();
        }

        /// <summary>
        /// Bytes left in the underlying stream. It uses Length and Position, so the stream must be
        /// seekable, as file streams are.
        /// </summary>
        private long RemainingBytes()
        {
            Stream stream = m_binaryReader.BaseStream;
            return stream.Length - stream.Position;
        }

        /// <summary>
        /// Little-endian IEEE double of 8 bytes, which is 4 words.
        /// </summary>
        private double ReadDouble()
        {
            m_iCount16bitWords += 4;
            return m_binaryReader.ReadDouble();
        }


        /// <summary>
        /// True when some vertex of the polyline lies inside a base area's bounding box and then
        /// inside or near one of that area's rings. The box test is a cheap filter before the ring
        /// test. Null parts are skipped.
        /// </summary>
        private static bool PolyLineInsideAreaRecords(AreaRecord[] areaRecords, PolyLine polyLine)
        {
            int iCount = areaRecords.Length;
            for (int i = 0; i < iCount; i++)
            {
                Polygon polygon = areaRecords[i].Polygon;
                for (int j = 0; j < polyLine.Parts.Length; j++)
                {
                    PointDouble2D[] points = polyLine.Parts[j];
                    if (points == null) continue;

                    for (int k = 0; k < points.Length; k++)
                    {
                        PointDouble2D localPoints = points[k];
                        if (PointInsideBox(polygon.BoundingBox, localPoints))
                        {
                            for (int iPartID = 0; iPartID < polygon.Parts.Length; iPartID++)
                                if (PointInsidePolygonWithDistanceCheck(localPoints, polygon.Parts[iPartID]))
                                    return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Same vertex test as PolyLineInsideAreaRecords, applied to a polygon's rings. It returns
        /// true as soon as one vertex is inside or near a base area.
        /// </summary>
        private static bool PolygonIntersectAreaRecords(AreaRecord[] areaRecords, Polygon polygon)
        {
            for (int i = 0, iCount = areaRecords.Length; i < iCount; i++)
            {
                Polygon poly = areaRecords[i].Polygon;
                for (int j = 0; j < polygon.Parts.Length; j++)
                {
                    PointDouble2D[] points = polygon.Parts[j];
                    for (int k = 0; k < points.Length; k++)
                    {
                        PointDouble2D localPoints = points[k];
                        if (PointInsideBox(poly.BoundingBox, localPoints))
                        {
                            for (int iPartID = 0; iPartID < poly.Parts.Length; iPartID++)
                                if (PointInsidePolygonWithDistanceCheck(localPoints, poly.Parts[iPartID]))
                                    return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Tests a single point against every base area: the box first, then each of the area's
        /// NumParts rings.
        /// </summary>
        internal static bool PointInsideAreaRecords(AreaRecord[] areaRecords, PointDouble2D point)
        {
            for (int i = 0, iCount = areaRecords.Length; i < iCount; i++)
            {
                Polygon poly = areaRecords[i].Polygon;
                if (PointInsideBox(poly.BoundingBox, point))
                {
                    for (int iPart = 0; iPart < poly.NumParts; iPart++)
                        if (PointInsidePolygonWithDistanceCheck(point, poly.Parts[iPart]))
                            return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Even-odd ray test. A horizontal ray to the right of the point toggles pointinside at
        /// each edge it crosses; j trails i, so the first edge is the closing one. The same pass
        /// finds the vertex nearest the point. If ChartTools.CalculateMapDistance to that vertex is
        /// below 2.0, the point counts as inside anyway. The polygon needs at least one vertex.
        /// </summary>
        public static bool PointInsidePolygonWithDistanceCheck(PointDouble2D point, PointDouble2D[] polygon)
        {
            int polyCorners = polygon.Length;
            double y = point.Y;
            double x = point.X;
            bool pointinside = false;
            int j = polyCorners - 1;

            double shortestdistance = double.MaxValue;
            PointFloat pointF2 = new PointFloat((float)point.X, (float)point.Y);
            int indexpoint = 0;
            for (int i = 0; i < polyCorners; j = i++)
            {
                // The strict Y comparison counts an edge only if it straddles the ray, so a vertex
                // lying on the ray is counted once. Example: square (0,0),(10,0),(10,10),(0,10)
                // and point (5,5). Only the edges at x=10 and x=0 straddle y=5, and only x=10 lies
                // right of 5, so there is one toggle and the point is inside.
                if ((polygon[i].Y > y) != (polygon[j].Y > y) &&
            (x < (polygon[j].X - polygon[i].X) * (y - polygon[i].Y) / (polygon[j].Y - polygon[i].Y)
            + polygon[i].X)) pointinside = !pointinside;

                // Squared distance from the float-rounded point is enough to choose the nearest
                // vertex, since only the order matters.
                double dX0 = (pointF2.X - polygon[i].X);
                double dY0 = (pointF2.Y - polygon[i].Y);
                double dZ0 = (dX0 * dX0 + dY0 * dY0);
                if (dZ0 < shortestdistance)
                {
                    shortestdistance = dZ0;
                    indexpoint = i;

                }


            }

            PointFloat pFend = new PointFloat((float)polygon[indexpoint].X, (float)polygon[indexpoint].Y);
            shortestdistance = ChartTools.CalculateMapDistance(pointF2, pFend);

            // Only the nearest vertex is compared, not the edges, and the 2.0 threshold is in the
            // units that ChartTools.CalculateMapDistance returns.
            if (shortestdistance < 2.0)
            {
                pointinside = true;
            }

            return pointinside;
        }

        private static bool PointInsideBox(double[] box, PointDouble2D pointDouble2D)
        {
            // Inclusive test against Xmin, Ymin, Xmax, Ymax, so points on the box edge go on to
            // the ring test.
            return box[0] <= pointDouble2D.X && pointDouble2D.X <= box[2] && box[1] <= pointDouble2D.Y && pointDouble2D.Y <= box[3];
        }

        public override string ToString()
        {
            return "";
        }

        #region IDisposable Support
        private bool disposedValue = false; // To detect redundant calls

        /// <summary>
        /// Dispose pattern: the reader is disposed only on explicit disposal, the field is cleared
        /// either way, and disposedValue makes later calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    m_binaryReader?.Dispose();
                }
                m_binaryReader = null;
                disposedValue = true;
            }
        }

        /// <summary>
        /// No finalizer is declared in this class, so SuppressFinalize only matters for derived
        /// types that add one.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
