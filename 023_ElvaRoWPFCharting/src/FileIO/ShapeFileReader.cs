/*
 * Loads shapefile layers, pairing each layer's geometry records with its dBase attribute table,
 * into per-layer arrays of point, polyline and polygon items, then computes one bounding area over
 * all of them. For each layer, from last to first, ReadHeader reads the geometry through the
 * shared binaryReader into the shared shape lists. ReadDbf then reopens that same reader on the
 * attribute file and returns the live records. The Read and Create methods pair shapes with
 * records by position, keep the chosen fields and records, may clip against a polygon layer, and
 * store the items in Polygons, Polylines or PointItems. The interactive ReadFiles overload asks
 * for the encoding, filter and fields in dialogs and can log the choices to an XmlWriter; the
 * settings overload takes encodings and options from saved settings. CalculateLimits runs last and
 * widens the longitude and latitude limits.
 */
namespace ElvaRo.WPF.Charting.FileIO
{	
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Globalization;
	using System.IO;
	using System.Text;
	using System.Windows.Forms;
	using System.Xml;
	using ElvaRo.WPF.Charting;
	using ElvaRo.WPF.Charting.Maps;
	using ElvaRo.WPF.Charting.TypeConverters;

	[Description("Shape file reader.")]
    [TypeConverter(typeof(GeneralTypeConverter))]
    internal class ShapeFileReader : MapFileReader
    {
        /// <summary>
        /// Shared by the shape and attribute reads. ReadHeader reads the shape file through it.
        /// ReadDbf disposes it, opens the attribute file on it, and disposes it again, so it is
        /// null when ReadDbf returns.
        /// </summary>
        internal BinaryReader binaryReader;
        /// <summary>
        /// Total file length from the shape file header, in 16-bit words. The shape loops read
        /// records until m_position reaches it.
        /// </summary>
        private int m_fileLength;
        private int m_version;
        /// <summary>
        /// Points from the last point file read, one per record, null records included. It stays
        /// null until a point file is read, and is left null when the file has no points or an
        /// unexpected record type.
        /// </summary>
        private PointItem[] m_pointShapes;
        /// <summary>
        /// Count of 16-bit words consumed so far. The ReadInt32 and ReadDouble helpers keep it, so
        /// it can be compared with m_fileLength and with record content lengths. It is reset at the
        /// start of the header read and of the dBase read.
        /// </summary>
        private int m_position;
        /// <summary>
        /// Per-layer results, indexed by layer number. An entry stays null when its layer is
        /// skipped or is of another shape type. For polygons it also stays null when no item is
        /// kept.
        /// </summary>
        internal PolygonItem[][] Polygons;
        internal PointItem[][] PointItems;
        internal PolylineItem[][] Polylines;
        /// <summary>
        /// Field numbers chosen in the field dialog. For point and polyline layers, the Create step
        /// rewrites an index it appends into that index's position in the item's ValuesRaw list.
        /// For polygon layers the value stays a dBase field number.
        /// </summary>
        internal int[] PrimaryFieldIndexes;
        internal int[] SecondaryFieldIndexes;
        internal string[] LayerNames;
        internal MapLayer.LayerType[] LayerTypes;
        /// <summary>
        /// Optional per-layer coordinate offsets. They are converted through ChartTools and added
        /// to each vertex while the shapes are read. The settings overload sets this to null, so no
        /// offset applies there.
        /// </summary>
        internal PointDouble2D[] LayerOffsets;
        /// <summary>
        /// When set, each layer's file, name, type, encoding and dialog choices are written as XML
        /// elements while the layer is read.
        /// </summary>
        private XmlWriter m_xmlWriter;

        /// <summary>
        /// Meaningful only after a successful ReadFiles call has run CalculateLimits. Longitude
        /// comes from X coordinates and latitude from Y.
        /// </summary>
        [Description("Area longitude maximum.")]
        public float LongitudeMax
        {
            get { return m_longitudeMax; }
        }

        [Description("Area latitude maximum.")]
        public float LatitudeMax
        {
            get { return m_latitudeMax; }
        }

        [Description("Area longitude minimum.")]
        public float LongitudeMin
        {
            get { return m_longitudeMin; }
        }

        [Description("Area latitude minimum.")]
        public float LatitudeMin
        {
            get { return m_latitudeMin; }
        }

        /// <summary>
        /// Both ReadFiles overloads overwrite the backing field for each layer they decode, so a
        /// value set here lasts only until the next layer is read.
        /// </summary>
        public Encoding TextEncoding
        {
            get { return m_textEncoding; }
            set { m_textEncoding = value; }
        }

        /// <summary>
        /// Polygon shapes of the last polygon file read, in record order, empty shapes included.
        /// Index i is paired with the i-th attribute record.
        /// </summary>
        private List<PolygonShape> m_polygonShapes = new List<PolygonShape>();
        /// <summary>
        /// Polyline shapes of the last polyline file read. Shapes without parts are dropped while
        /// reading, so only records with geometry appear here.
        /// </summary>
        private List<PolylineShape> m_polylineShapes = new List<PolylineShape>();
        /// <summary>
        /// A value of -1 turns clipping off. Otherwise items of other layers are kept only when
        /// they touch a polygon of this layer, and only once that layer's Polygons entry has been
        /// built.
        /// </summary>
        internal int ClipLayerIndex = -1;
        /// <summary>
        /// The limits start at the float extremes so that the first compared coordinate replaces
        /// them. They are never reset, so each CalculateLimits call widens the earlier area. With
        /// no items at all, each maximum stays below its minimum.
        /// </summary>
        internal float m_longitudeMax = -3.4028235e+38f;
        internal float m_latitudeMax = -3.4028235e+38f;
        internal float m_longitudeMin = 3.4028235e+38f;
        internal float m_latitudeMin = 3.4028235e+38f;
        /// <summary>
        /// Decodes titles, filter values and widths from raw dBase bytes. It is set per layer, so
        /// it holds the encoding of the layer read last.
        /// </summary>
        [NonSerialized]
        internal Encoding m_textEncoding = DefaultEncoding;

        [NonSerialized]
        internal static readonly Encoding DefaultEncoding = Encoding.UTF8;

        [Description("Constructor.")]
        public ShapeFileReader()
        {
        }

        /// <summary>
        /// Reads one shape file per layer, with dialogs for encoding, record filter and fields.
        /// Returns false when no path is given or any layer fails; layers read before the failure
        /// keep their results. A layer whose encoding form reports that Prepare failed is skipped,
        /// and its entries stay null.
        /// </summary>
        [Description("Read file data.")]
        public bool ReadFiles(string[] filePaths, string[] layerNames, MapLayer.LayerType[] layerTypes, PointDouble2D[] layerOffsets, int clipLayerIndex, XmlWriter xmlWriter)
        {
            // Clears the results of an earlier call. PointItems is not cleared here, but it is
            // reallocated below once at least one path is given.
            Polygons = null;
            m_pointShapes = null;
            Polylines = null;
            LayerNames = layerNames;
            LayerTypes = layerTypes;
            LayerOffsets = layerOffsets;
            ClipLayerIndex = clipLayerIndex;
            m_xmlWriter = xmlWriter;
            int layercount = filePaths.Length;
            if (layercount == 0) {   return false;  }

            Polygons = new PolygonItem[layercount][];
            PointItems = new PointItem[layercount][];
            Polylines = new PolylineItem[layercount][];
            PrimaryFieldIndexes = new int[layercount];
            SecondaryFieldIndexes = new int[layercount];

            // Layers run from last to first. When a layer is clipped, only layers with a higher
            // index are already built, so a clip layer must have a higher index than the layers it
            // clips.
            for (int layerindex = layercount - 1; layerindex >= 0; layerindex--)
            {
                bool success = false;
                string fileName = filePaths[layerindex];
                // ReadHeader with readShapes true fills the shape list for this file's type and
                // returns the shape type code.
                binaryReader = new BinaryReader(File.Open(fileName, FileMode.Open, FileAccess.Read));
                int layertype = ReadHeader(true, layerindex);
                // The reader has to be closed before the attribute file is read, because ReadDbf
                // reopens binaryReader on that file.
                ChartTools.DisposeAndNull(ref binaryReader);

                int filterFieldIndex = -1;
                EncodingSelectionForm encodingForm = new EncodingSelectionForm(fileName, LayerNames[layerindex]);
                if (encodingForm.Prepare())
                {
                    if (encodingForm.ShowDialog() == DialogResult.OK)
                    {
                        // Cancelling the dialog keeps the default encoding and leaves
                        // filterFieldIndex at -1, so no record filter applies.
                        m_textEncoding = encodingForm.GetEncoding();
                        filterFieldIndex = encodingForm.GetFilterFieldIndex();
                    }
                    else
                    {
                        m_textEncoding = DefaultEncoding;
                    }

                    // The path is built by swapping the text after the last occurrence of a
                    // resource string. ReadDbf then derives the attribute file name from it again.
                    List<ShapeRecord> records = ReadDbf(fileName.Substring(0, fileName.LastIndexOf(ResourceStrings.Get(28563))) + ResourceStrings.Get(28561));
                    // A record whose filter field decodes exactly to an excluded value has that
                    // raw value set to null; the record itself stays. The text is compared
                    // untrimmed, so dBase padding spaces are part of the match.
                    if (filterFieldIndex >= 0 && records != null)
                    {
                        List<string> excludedValues = encodingForm.GetExcludedValues();
                        if (excludedValues.Count > 0)
                        {
                            foreach (string excludedValue in excludedValues)
                            {
                                foreach (ShapeRecord record in records)
                                {
                                    if (record.ValuesRaw[filterFieldIndex] != null && m_textEncoding.GetString(record.ValuesRaw[filterFieldIndex]) == excludedValue)
                                    {
                                        record.ValuesRaw[filterFieldIndex] = null;
                                    }
                                }
                            }
                        }
                    }
                    ChartTools.DisposeAndNull(ref binaryReader);

                    if (records != null)
                    {
                        if (m_xmlWriter != null)
                        {
                            // Opens a per-layer element named from a resource string and the layer
                            // index. It is closed after the type-specific reader has written its
                            // own child element.
                            m_xmlWriter.WriteStartElement(ResourceStrings.Get(28588) + layerindex.ToString());
                            m_xmlWriter.WriteElementString(ResourceStrings.Get(28582), filePaths[layerindex]);
                            m_xmlWriter.WriteElementString(ResourceStrings.Get(28600), LayerNames[layerindex]);
                            m_xmlWriter.WriteElementString(ResourceStrings.Get(28624), LayerTypes[layerindex].ToString());
                            m_xmlWriter.WriteElementString(ResourceStrings.Get(28651), m_textEncoding.ToString());
                        }

                        // Shape types 1, 3 and 5 are point, polyline and polygon. Type 0 and any
                        // other code leave success false, which ends the whole read with false.
                        switch (layertype)
                        {
                            case 1:
                                success = ReadPoints(records, fileName, layerindex, filterFieldIndex);
                                break;
                            case 3:
                                success = ReadPolylines(records, fileName, layerindex, filterFieldIndex);
                                break;
                            case 5:
                                success = ReadPolygons(records, fileName, layerindex, filterFieldIndex);
                                break;
                            case 0:
                                break;
                        }

                        if (m_xmlWriter != null)
                        {
                            m_xmlWriter.WriteEndElement();
                        }
                        ChartTools.DisposeAndNull(ref binaryReader);
                        if (!success)
                        {
                            return false;
                        }
                    }
                }
            }
            // Runs only once every non-skipped layer has succeeded.
            CalculateLimits();
            return true;
        }

        /// <summary>
        /// Rebuilds layers from saved settings without the encoding and filter dialogs. Every layer
        /// reads the same settings.FilePath, with its own encoding and options. No offsets or XML
        /// logging are used, but point layers still go through ReadPoints, which shows the field
        /// dialog.
        /// </summary>
        internal bool ReadFiles(ShapeFileSettings settings)
        {
            Polygons = null;
            m_pointShapes = null;
            Polylines = null;
            LayerOffsets = null;
            ClipLayerIndex = settings.ClipLayerIndex;
            m_xmlWriter = null;
            int layercount = settings.Layers.Count;
            if (layercount == 0) {   return false;  }

            int settingsCount = settings.Layers.Count;
            if (settingsCount > 0)
            {
                // Layer names and types come from the settings, in the same order as the layer
                // list.
                LayerNames = new string[settingsCount];
                LayerTypes = new MapLayer.LayerType[settingsCount];
                for (int i = 0; i < settingsCount; i++)
                {
                    LayerNames[i] = settings.Layers[i].LayerName;
                    LayerTypes[i] = settings.Layers[i].LayerType;
                }
            }

            Polygons = new PolygonItem[layercount][];
            PointItems = new PointItem[layercount][];
            Polylines = new PolylineItem[layercount][];
            PrimaryFieldIndexes = new int[layercount];
            SecondaryFieldIndexes = new int[layercount];

            // Same last-to-first order as the interactive overload, so a clip layer must have a
            // higher index than the layers it clips.
            for (int layerindex = layercount - 1; layerindex >= 0; layerindex--)
            {
                bool success = false;
                binaryReader = new BinaryReader(File.Open(settings.FilePath, FileMode.Open, FileAccess.Read));
                int layertype = ReadHeader(true, layerindex);
                // Only the encoding is taken from the settings; filterFieldIndex stays -1, so no
                // record filter is applied.
                m_textEncoding = settings.Layers[layerindex].Encoding;
                int filterFieldIndex = -1;

                List<ShapeRecord> records = ReadDbf(settings.FilePath);
                if (records == null)
                {
                    binaryReader.Dispose();
                    binaryReader = null;
                }
                else
                {
                    // The list holds 0 through records.Count - 1 and is passed as the record
                    // selection, so every live record is selected.
                    int field_count = records.Count;
                    List<int> fieldIndexes = new List<int>(field_count);
                    for (int i = 0; i < field_count; i++) fieldIndexes.Add(i);

                    switch (layertype)
                    {
                        case 1:
                            success = ReadPoints(records, settings.FilePath, layerindex, filterFieldIndex);
                            break;
                        case 3:
                            // WidthFieldIndex is passed by ref, so CreatePolylines may rewrite it
                            // on the options object to its position in the extended field list.
                            // PrimaryFieldIndexes entries are zero here, so field 0 is appended to
                            // the options' FieldIndexes list when it is missing.
                            PolylineLayerOptions polylineOptions = settings.Layers[layerindex].Options as PolylineLayerOptions;
                            success = CreatePolylines(records, layerindex, polylineOptions.TitleFieldIndex, polylineOptions.FieldIndexes, fieldIndexes, ref polylineOptions.WidthFieldIndex, polylineOptions.m_iColor);
                            break;
                        case 5:
                            PolygonLayerOptions polygonOptions = settings.Layers[layerindex].Options as PolygonLayerOptions;
                            // m_iColor1 is passed as the fill color. With the primary index at
                            // zero, CreatePolygons appends field 0 to FieldIndexes when it is
                            // missing.
                            success = CreatePolygons(records, layerindex, polygonOptions.TitleFieldIndex, polygonOptions.FieldIndexes, fieldIndexes, polygonOptions.m_iColor1);
                            break;
                        case 0:
                            break;
                    }

                    binaryReader.Dispose();
                    binaryReader = null;
                    if (!success)
                    {
                        return false;
                    }
                }
            }
            CalculateLimits();
            return true;
        }

        /// <summary>
        /// Widens the four limit fields to cover every built item: polygon and polyline bounding
        /// boxes, in the order xmin, ymin, xmax, ymax, and point positions, each cast to float.
        /// Example: one polygon with bounds {-10, 40, 5, 55} on fresh limits gives LongitudeMin
        /// -10, LatitudeMin 40, LongitudeMax 5 and LatitudeMax 55.
        /// </summary>
        private void CalculateLimits()
        {
            if (Polygons != null && Polygons.Length != 0)
            {
                for (int layer = 0; layer < Polygons.Length; layer++)
                {
                    if (Polygons[layer] != null)
                    {
                        for (int i = 0; i < Polygons[layer].Length; i++)
                        {
                            PolygonItem polygon = Polygons[layer][i];
                            if (polygon.Shape.Bounds[0] < m_longitudeMin)
                            {
                                m_longitudeMin = (float)polygon.Shape.Bounds[0];
                            }
                            if (polygon.Shape.Bounds[1] < m_latitudeMin)
                            {
                                m_latitudeMin = (float)polygon.Shape.Bounds[1];
                            }
                            if (m_longitudeMax < polygon.Shape.Bounds[2])
                            {
                                m_longitudeMax = (float)polygon.Shape.Bounds[2];
                            }
                            if (m_latitudeMax < polygon.Shape.Bounds[3])
                            {
                                m_latitudeMax = (float)polygon.Shape.Bounds[3];
                            }
                        }
                    }
                }
            }

            if (Polylines != null && Polylines.Length != 0)
            {
                for (int layer = 0; layer < Polylines.Length; layer++)
                {
                    if (Polylines[layer] != null)
                    {
                        for (int i = 0; i < Polylines[layer].Length; i++)
                        {
                            PolylineItem polyline = Polylines[layer][i];
                            if (polyline.Shape.Bounds[0] < m_longitudeMin)
                            {
                                m_longitudeMin = (float)polyline.Shape.Bounds[0];
                            }
                            if (polyline.Shape.Bounds[1] < m_latitudeMin)
                            {
                                m_latitudeMin = (float)polyline.Shape.Bounds[1];
                            }
                            if (m_longitudeMax < polyline.Shape.Bounds[2])
                            {
                                m_longitudeMax = (float)polyline.Shape.Bounds[2];
                            }
                            if (m_latitudeMax < polyline.Shape.Bounds[3])
                            {
                                m_latitudeMax = (float)polyline.Shape.Bounds[3];
                            }
                        }
                    }
                }
            }

            if (PointItems != null && PointItems.Length != 0)
            {
                for (int layer = 0; layer < PointItems.Length; layer++)
                {
                    if (PointItems[layer] != null)
                    {
                        for (int i = 0; i < PointItems[layer].Length; i++)
                        {
                            PointItem point = PointItems[layer][i];
                            if (point.Position.X < m_longitudeMin)
                            {
                                m_longitudeMin = (float)point.Position.X;
                            }
                            if (point.Position.Y < m_latitudeMin)
                            {
                                m_latitudeMin = (float)point.Position.Y;
                            }
                            if (m_longitudeMax < point.Position.X)
                            {
                                m_longitudeMax = (float)point.Position.X;
                            }
                            if (m_latitudeMax < point.Position.Y)
                            {
                                m_latitudeMax = (float)point.Position.Y;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shows the field dialog for a polygon layer; cancelling it, or choosing no title field,
        /// fails the layer. Border color and width are only logged, and CreatePolygons gets just
        /// the fill color. Once the dialog is accepted, the layer counts as read whatever
        /// CreatePolygons returns.
        /// </summary>
        private bool ReadPolygons(List<ShapeRecord> records, string fileName, int layerIndex, int filterFieldIndex)
        {
            FieldSelectionForm form = new FieldSelectionForm(LayerTypes[layerIndex], fileName, LayerNames[layerIndex], filterFieldIndex);
            form.Text = ResourceStrings.Get(28248) + LayerNames[layerIndex];
            form.SetRecords(records);
            if (form.ShowDialog() != DialogResult.OK)
            {
                return false;
            }
            int titleFieldIndex = form.GetTitleFieldIndex();
            if (titleFieldIndex == -1)
            {
                return false;
            }
            List<int> fieldIndexes = form.GetSelectedFieldIndexes();
            List<int> recordIndexes = form.GetSelectedRecordIndexes();
            // The primary field is stored per layer before the items are built, because
            // CreatePolygons reads it from PrimaryFieldIndexes.
            PrimaryFieldIndexes[layerIndex] = form.GetPrimaryFieldIndex();
            int color = form.GetColor();
            int borderColor = form.GetBorderColor();
            int borderWidth = form.GetBorderWidth();

            if (m_xmlWriter != null)
            {
                m_xmlWriter.WriteStartElement(ResourceStrings.Get(28276));
                m_xmlWriter.WriteElementString(ResourceStrings.Get(28300), titleFieldIndex.ToString());
                m_xmlWriter.WriteElementString(ResourceStrings.Get(28290), PrimaryFieldIndexes[layerIndex].ToString());
                m_xmlWriter.WriteElementString(ResourceStrings.Get(28306), color.ToString());
                m_xmlWriter.WriteElementString(ResourceStrings.Get(28331), borderColor.ToString());
                m_xmlWriter.WriteElementString(ResourceStrings.Get(28324), borderWidth.ToString());
                m_xmlWriter.WriteStartElement(ResourceStrings.Get(28344));
                // Each selected field gets an element named from a resource string plus its
                // running number, holding the dBase field number.
                for (int count = fieldIndexes.Count, i = 0; i < count; i++)
                {
                    string elementName = ResourceStrings.Get(28337) + i.ToString();
                    string elementValue = fieldIndexes[i].ToString();
                    m_xmlWriter.WriteElementString(elementName, elementValue);
                }
                m_xmlWriter.WriteEndElement();
                m_xmlWriter.WriteEndElement();
            }

            CreatePolygons(records, layerIndex, titleFieldIndex, fieldIndexes, recordIndexes, color);
            return true;
        }

        /// <summary>
        /// Builds polygon items for the selected record indexes. The primary field is appended to
        /// the caller's fieldIndexes list when missing, but PrimaryFieldIndexes keeps the dBase
        /// field number. Returns false, and leaves the layer entry null, when no polygon is kept.
        /// </summary>
        private bool CreatePolygons(List<ShapeRecord> records, int layerIndex, int titleFieldIndex, List<int> fieldIndexes, List<int> recordIndexes, int color)
        {
            List<string> fieldNames = new List<string>(fieldIndexes.Count);
            if (PrimaryFieldIndexes[layerIndex] >= 0 && !fieldIndexes.Contains(PrimaryFieldIndexes[layerIndex]))
            {
                fieldIndexes.Add(PrimaryFieldIndexes[layerIndex]);
            }
            List<PolygonItem> polygons;
            // Names come from the first record. Indexes past its field count are skipped here and
            // again for values, so names and values line up only while all indexes are in range.
            for (int i = 0; i < fieldIndexes.Count; i++)
            {
                if (fieldIndexes[i] < records[0].FieldNames.Count)
                {
                    fieldNames.Add(records[0].FieldNames[fieldIndexes[i]]);
                }
            }

            polygons = new List<PolygonItem>();
            for (int i = 0; i < recordIndexes.Count; i++)
            {
                int recordIndex = recordIndexes[i];
                // Selected records beyond the shape list, or whose shape has no parts, are passed
                // over.
                if (m_polygonShapes.Count <= recordIndex || m_polygonShapes[recordIndex].PartCount == 0)
                {
                    continue;
                }
                List<byte[]> values = new List<byte[]>();
                string title;
                PolygonItem polygon;
                for (int j = 0; j < fieldIndexes.Count; j++)
                {
                    if (fieldIndexes[j] < records[recordIndex].ValuesRaw.Count)
                    {
                        values.Add(records[recordIndex].ValuesRaw[fieldIndexes[j]]);
                    }
                }
                // The title is decoded with the layer encoding and trimmed of dBase padding.
                // titleFieldIndex is a dBase field number, not a position in values.
                title = m_textEncoding.GetString(records[recordIndex].ValuesRaw[titleFieldIndex]).Trim();
                polygon = new PolygonItem();
                polygon.Title = title;
                polygon.FieldNames = fieldNames;
                polygon.Color = color;
                // The shape is taken at the record's index; empty shapes are kept in the list so
                // the positions match the records.
                polygon.Shape = m_polygonShapes[recordIndex];
                polygon.ValuesRaw = values;
                // A polygon is kept when any one of its vertices lies inside a clip polygon. While
                // the clip layer itself is being built, its entry is still null, so it is never
                // clipped against itself.
                if (ClipLayerIndex >= 0 && Polygons[ClipLayerIndex] != null)
                {
                    if (PolygonIntersectsPolygons(Polygons[ClipLayerIndex], polygon.Shape))
                    {
                        polygons.Add(polygon);
                    }
                }
                else
                {
                    polygons.Add(polygon);
                }
            }
            Polygons[layerIndex] = polygons.Count > 0 ? polygons.ToArray() : null;
            return Polygons[layerIndex] != null;
        }

        /// <summary>
        /// Shows the field dialog for a point layer and builds PointItems directly. Returns true
        /// once the dialog is accepted with a title field; if no point is kept, the layer entry
        /// becomes an empty array.
        /// </summary>
        private bool ReadPoints(List<ShapeRecord> records, string fileName, int layerIndex, int filterFieldIndex)
        {
            FieldSelectionForm form = new FieldSelectionForm(LayerTypes[layerIndex], fileName, LayerNames[layerIndex], filterFieldIndex);
            form.Text = ResourceStrings.Get(28367) + LayerNames[layerIndex];
            form.SetRecords(records);
            if (form.ShowDialog() != DialogResult.OK)
            {
                return false;
            }
            int titleFieldIndex = form.GetTitleFieldIndex();
            if (titleFieldIndex == -1)
            {
                return false;
            }
            List<int> fieldIndexes = form.GetSelectedFieldIndexes();
            List<int> recordIndexes = form.GetSelectedRecordIndexes();
            PrimaryFieldIndexes[layerIndex] = form.GetPrimaryFieldIndex();
            SecondaryFieldIndexes[layerIndex] = form.GetSecondaryFieldIndex();
            int color = form.GetColor();
            int count = 0;
            List<string> fieldNames;
            List<PointItem> allPoints, points;

            // The log holds color, title and selected fields as dBase field numbers, written
            // before the remapping below. Primary and secondary indexes are not logged.
            if (m_xmlWriter != null)
            {
                m_xmlWriter.WriteStartElement(ResourceStrings.Get(28375));
                m_xmlWriter.WriteElementString(ResourceStrings.Get(28369), color.ToString());
                m_xmlWriter.WriteElementString(ResourceStrings.Get(28395), titleFieldIndex.ToString());
                m_xmlWriter.WriteStartElement(ResourceStrings.Get(28385));
                count = fieldIndexes.Count;
                for (int i = 0; i < count; i++)
                {
                    m_xmlWriter.WriteElementString(ResourceStrings.Get(28410) + i.ToString(), fieldIndexes[i].ToString());
                }
                m_xmlWriter.WriteEndElement();
                m_xmlWriter.WriteEndElement();
            }

            // An appended index is rewritten to its position in the extended list. Example: fields
            // [2, 5] with primary field 7 become [2, 5, 7], and PrimaryFieldIndexes becomes 2.
            if (PrimaryFieldIndexes[layerIndex] >= 0 && !fieldIndexes.Contains(PrimaryFieldIndexes[layerIndex]))
            {
                fieldIndexes.Add(PrimaryFieldIndexes[layerIndex]);
                PrimaryFieldIndexes[layerIndex] = fieldIndexes.Count - 1;
            }
            if (SecondaryFieldIndexes[layerIndex] >= 0 && !fieldIndexes.Contains(SecondaryFieldIndexes[layerIndex]))
            {
                fieldIndexes.Add(SecondaryFieldIndexes[layerIndex]);
                SecondaryFieldIndexes[layerIndex] = fieldIndexes.Count - 1;
            }

            count = fieldIndexes.Count;
            fieldNames = new List<string>(count);
            // Every index must be within the first record's field count; unlike the polygon path,
            // no range check is made here.
            for (int i = 0; i < count; i++)
            {
                fieldNames.Add(records[0].FieldNames[fieldIndexes[i]]);
            }

            // Records and point shapes are paired by position up to the shorter count. Example:
            // with 120 records and 118 points, the last two records get no point and can't be
            // selected.
            count = records.Count;
            if (m_pointShapes.Length < count)
            {
                count = m_pointShapes.Length;
            }
            allPoints = new List<PointItem>(count);
            for (int i = 0; i < count; i++)
            {
                ShapeRecord record = records[i];
                // The stored shape objects are reused and given the record's full field lists.
                // Only these paired entries can be picked below.
                PointItem point = m_pointShapes[i];
                point.FieldNames = record.FieldNames;
                point.ValuesRaw = record.ValuesRaw;
                allPoints.Add(point);
            }

            points = new List<PointItem>();
            foreach (int recordIndex in recordIndexes)
            {
                if (allPoints.Count > recordIndex)
                {
                    List<byte[]> values = new List<byte[]>(fieldIndexes.Count);
                    PointItem point;
                    for (int j = 0; j < fieldIndexes.Count; j++)
                    {
                        // Values are taken from the full record by dBase field number, so
                        // values[k] matches fieldNames[k].
                        values.Add(allPoints[recordIndex].ValuesRaw[fieldIndexes[j]]);
                    }
                    point = new PointItem();
                    point.FieldNames = fieldNames;
                    point.Title = m_textEncoding.GetString(allPoints[recordIndex].ValuesRaw[titleFieldIndex]).Trim();
                    point.Color = color;
                    point.ValuesRaw = values;
                    point.Position = allPoints[recordIndex].Position;
                    // A point is kept only when PointInPolygons places it inside a built clip
                    // layer; otherwise every selected point is kept.
                    if (ClipLayerIndex >= 0 && Polygons[ClipLayerIndex] != null)
                    {
                        if (PointInPolygons(Polygons[ClipLayerIndex], point.Position))
                        {
                            points.Add(point);
                        }
                    }
                    else
                    {
                        points.Add(point);
                    }
                }
            }
            PointItems[layerIndex] = points.ToArray();
            return true;
        }

        /// <summary>
        /// Shows the field dialog for a polyline layer, logs the choices and builds the items.
        /// Returns true once the dialog is accepted with a title field, whatever CreatePolylines
        /// returns.
        /// </summary>
        private bool ReadPolylines(List<ShapeRecord> records, string fileName, int layerIndex, int filterFieldIndex)
        {
            FieldSelectionForm form = new FieldSelectionForm(LayerTypes[layerIndex], fileName, LayerNames[layerIndex], filterFieldIndex);
            form.Text = ResourceStrings.Get(28408) + LayerNames[layerIndex];
            form.SetRecords(records);
            if (form.ShowDialog() != DialogResult.OK)
            {
                return false;
            }
            int titleFieldIndex = form.GetTitleFieldIndex();
            if (titleFieldIndex == -1)
            {
                return false;
            }
            List<int> fieldIndexes = form.GetSelectedFieldIndexes();
            List<int> recordIndexes = form.GetSelectedRecordIndexes();
            PrimaryFieldIndexes[layerIndex] = form.GetPrimaryFieldIndex();
            SecondaryFieldIndexes[layerIndex] = form.GetSecondaryFieldIndex();
            int widthFieldIndex = form.GetWidthFieldIndex();
            int color = form.GetColor();
            int count = 0;

            if (m_xmlWriter != null)
            {
                m_xmlWriter.WriteStartElement(ResourceStrings.Get(27904));
                m_xmlWriter.WriteElementString(ResourceStrings.Get(27931), color.ToString());
                m_xmlWriter.WriteElementString(ResourceStrings.Get(27940), titleFieldIndex.ToString());
                // Secondary and width indexes are logged as dBase field numbers, before
                // CreatePolylines remaps them; the primary index is not logged.
                m_xmlWriter.WriteElementString(ResourceStrings.Get(27962), SecondaryFieldIndexes[layerIndex].ToString());
                m_xmlWriter.WriteElementString(ResourceStrings.Get(27981), widthFieldIndex.ToString());
                m_xmlWriter.WriteStartElement(ResourceStrings.Get(27997));
                count = fieldIndexes.Count;
                for (int i = 0; i < count; i++)
                {
                    m_xmlWriter.WriteElementString(ResourceStrings.Get(27988) + i.ToString(), fieldIndexes[i].ToString());
                }
                m_xmlWriter.WriteEndElement();
                m_xmlWriter.WriteEndElement();
            }

            CreatePolylines(records, layerIndex, titleFieldIndex, fieldIndexes, recordIndexes, ref widthFieldIndex, color);
            return true;
        }

        /// <summary>
        /// Builds polyline items for the selected records. Primary, secondary and width indexes are
        /// appended to fieldIndexes when missing, then rewritten to their position there, so they
        /// index the item's ValuesRaw. Example: fields [1, 4] with width field 6 become [1, 4, 6]
        /// and widthFieldIndex 2. Polylines[layerIndex] is always set, but the method returns false
        /// when it is empty.
        /// </summary>
        private bool CreatePolylines(List<ShapeRecord> records, int layerIndex, int titleFieldIndex, List<int> fieldIndexes, List<int> recordIndexes, ref int widthFieldIndex, int color)
        {
            if (PrimaryFieldIndexes[layerIndex] >= 0 && !fieldIndexes.Contains(PrimaryFieldIndexes[layerIndex]))
            {
                fieldIndexes.Add(PrimaryFieldIndexes[layerIndex]);
                PrimaryFieldIndexes[layerIndex] = fieldIndexes.Count - 1;
            }
            if (SecondaryFieldIndexes[layerIndex] >= 0 && !fieldIndexes.Contains(SecondaryFieldIndexes[layerIndex]))
            {
                fieldIndexes.Add(SecondaryFieldIndexes[layerIndex]);
                SecondaryFieldIndexes[layerIndex] = fieldIndexes.Count - 1;
            }
            if (widthFieldIndex >= 0 && !fieldIndexes.Contains(widthFieldIndex))
            {
                fieldIndexes.Add(widthFieldIndex);
                widthFieldIndex = fieldIndexes.Count - 1;
            }

            int count = fieldIndexes.Count;
            List<string> fieldNames = new List<string>(count);
            List<PolylineItem> allPolylines, polylines;
            for (int i = 0; i < count; i++)
            {
                fieldNames.Add(records[0].FieldNames[fieldIndexes[i]]);
            }

            // The i-th stored shape is paired with the i-th record, up to the shorter of the two
            // counts. Because shapes without parts were dropped while reading, positions count
            // kept shapes, not file records.
            count = records.Count;
            if (m_polylineShapes.Count < count)
            {
                count = m_polylineShapes.Count;
            }
            allPolylines = new List<PolylineItem>(count);
            for (int i = 0; i < count; i++)
            {
                ShapeRecord record = records[i];
                PolylineItem polyline = new PolylineItem();
                polyline.FieldNames = record.FieldNames;
                polyline.ValuesRaw = record.ValuesRaw;
                polyline.Shape = m_polylineShapes[i];
                allPolylines.Add(polyline);
            }

            polylines = new List<PolylineItem>();
            foreach (int recordIndex in recordIndexes)
            {
                if (allPolylines.Count > recordIndex)
                {
                    List<byte[]> values = new List<byte[]>(fieldIndexes.Count);
                    PolylineItem polyline;
                    float width;
                    for (int j = 0; j < fieldIndexes.Count; j++)
                    {
                        values.Add(allPolylines[recordIndex].ValuesRaw[fieldIndexes[j]]);
                    }
                    polyline = new PolylineItem();
                    polyline.FieldNames = fieldNames;
                    polyline.Title = m_textEncoding.GetString(allPolylines[recordIndex].ValuesRaw[titleFieldIndex]).Trim();
                    polyline.Color = color;
                    polyline.ValuesRaw = values;
                    polyline.Shape = allPolylines[recordIndex].Shape;
                    // Without a width field, every line gets width 1.
                    width = 1f;
                    if (widthFieldIndex >= 0)
                    {
                        double parsedWidth = 0d;
                        // Parsing uses the invariant culture and allows the spaces that pad dBase
                        // numbers; thousands separators fail, and a failed parse leaves a width
                        // of 0.
                        double.TryParse(m_textEncoding.GetString(values[widthFieldIndex]), NumberStyles.Float, CultureInfo.InvariantCulture, out parsedWidth);
                        width = (float)parsedWidth;
                    }
                    polyline.Width = width;
                    // A polyline is kept when any of its vertices lies inside a clip polygon;
                    // segments are not tested.
                    if (ClipLayerIndex >= 0 && Polygons[ClipLayerIndex] != null)
                    {
                        if (PolylineIntersectsPolygons(Polygons[ClipLayerIndex], polyline.Shape))
                        {
                            polylines.Add(polyline);
                        }
                    }
                    else
                    {
                        polylines.Add(polyline);
                    }
                }
            }
            Polylines[layerIndex] = polylines.ToArray();
            return polylines.Count > 0;
        }

        /// <summary>
        /// Reads the 100-byte shape file header: a big-endian file code of 9994, five unused ints,
        /// a big-endian length in 16-bit words, then the version and shape type in little-endian,
        /// then eight bounding-box doubles that are skipped. That totals 7×2 + 2×2 + 8×4 = 50
        /// words. Returns -1 without a reader, and throws on a wrong file code.
        /// </summary>
        private int ReadHeader(bool readShapes, int layerIndex)
        {
            if (binaryReader == null)
            {
                return -1;
            }
            m_position = 0;
            if (ReadInt32BigEndian() != 9994)
            {
                throw new Exception(ResourceStrings.Get(27986));
            }
            int shapeType;
            for (int i = 0; i < 5; i++)
            {
                ReadInt32BigEndian();
            }
            m_fileLength = ReadInt32BigEndian();
            m_version = ReadInt32LittleEndian();
            shapeType = ReadInt32LittleEndian();
            // Type 0 marks a file of null shapes; it returns before the bounding box is read, so
            // nothing further is consumed.
            if (shapeType == 0)
            {
                return shapeType;
            }
            if (!readShapes)
            {
                return shapeType;
            }
            for (int i = 0; i < 8; i++)
            {
                ReadDouble();
            }
            // Only point, polyline and polygon records are read. Any other type returns its code
            // with no shapes loaded.
            switch (shapeType)
            {
                case 1:
                    ReadPointShapes(layerIndex);
                    break;
                case 3:
                    ReadPolylineShapes(layerIndex);
                    break;
                case 5:
                    ReadPolygonShapes(layerIndex);
                    break;
                case 0:
                    break;
            }
            return shapeType;
        }

        /// <summary>
        /// Reads polyline records until m_position reaches the file length. A null result, from an
        /// unexpected type or bad counts, or any exception, such as running past the end of the
        /// stream, stops reading and keeps the shapes read so far.
        /// </summary>
        private void ReadPolylineShapes(int layerIndex)
        {
            m_polylineShapes = new List<PolylineShape>();
            while (m_position < m_fileLength)
            {
                try
                {
                    PolylineShape shape = ReadPolylineShape(layerIndex);
                    if (shape != null)
                    {
                        if (shape.PartCount > 0)
                        {
                            m_polylineShapes.Add(shape);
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

        private PolylineShape ReadPolylineShape(int layerIndex)
        {
            PolylineShape shape = new PolylineShape();
            shape.Header = ReadRecordHeader();
            // The position after the 4-word record header marks where the content starts, so any
            // bytes left after the points can be skipped at the end.
            int recordStart = m_position;
            int shapeType = ReadInt32LittleEndian();
            // A null-shape record (content length 2 words, the type only) comes back as a shape
            // with no parts, which the caller drops without stopping the read.
            if (shapeType == 0 && shape.Header.ContentLength == 2)
            {
                return shape;
            }
            if (shapeType != 3)
            {
                return null;
            }
            // The bounds are stored in file order: xmin, ymin, xmax, ymax.
            shape.Bounds = new double[4];
            int partCount, pointCount;
            int[] partStarts;
            int pointsRead;
            for (int i = 0; i < 4; i++)
            {
                shape.Bounds[i] = ReadDouble();
            }
            partCount = ReadInt32LittleEndian();
            pointCount = ReadInt32LittleEndian();
            // Rejects negative counts, and counts that the bytes left in the file couldn't hold,
            // before any array is sized by them.
            if (!AreCountsWithinStream(partCount, pointCount))
            {
                return null;
            }
            shape.PartCount = partCount;
            shape.Parts = new PointDouble2D[partCount][];
            partStarts = new int[partCount];
            for (int i = 0; i < partCount; i++)
            {
                partStarts[i] = ReadInt32LittleEndian();
                // Part starts must be non-decreasing and within 0 to pointCount, so every part
                // length computed below is zero or more.
                if (partStarts[i] < 0 || partStarts[i] > pointCount || (i > 0 && partStarts[i] < partStarts[i - 1]))
                {
                    return null;
                }
            }
            pointsRead = 0;
            // Part lengths come from successive starts; the last part takes the rest. Example:
            // pointCount 5 with starts [0, 3] gives parts of 3 and 2 points.
            for (int part = 0; part < partCount; part++)
            {
                int partLength = 0;
                if (part == partCount - 1)
                {
                    partLength = pointCount - pointsRead;
                }
                else
                {
                    partLength = partStarts[part + 1] - partStarts[part];
                }
                if (partLength > 0)
                {
                    double x = ReadDouble();
                    double y = ReadDouble();
                    PointDouble2D[] points;
                    int last;
                    if (LayerOffsets != null)
                    {
                        // The longitude offset is computed from the point's unshifted Y, and both
                        // offsets are added before the point is stored.
                        if (LayerOffsets[layerIndex].X != 0d || LayerOffsets[layerIndex].Y != 0d)
                        {
                            double offsetX = ChartTools.ConvertLongitudeOffset(LayerOffsets[layerIndex].X, y);
                            double offsetY = ChartTools.ConvertLatitudeOffset(LayerOffsets[layerIndex].Y);
                            x += offsetX;
                            y += offsetY;
                        }
                    }
                    points = new PointDouble2D[partLength];
                    last = 0;
                    points[last] = new PointDouble2D(x, y);
                    for (int i = 1; i < partLength; i++)
                    {
                        x = ReadDouble();
                        y = ReadDouble();
                        if (LayerOffsets != null)
                        {
                            if (LayerOffsets[layerIndex].X != 0d || LayerOffsets[layerIndex].Y != 0d)
                            {
                                double offsetX = ChartTools.ConvertLongitudeOffset(LayerOffsets[layerIndex].X, y);
                                double offsetY = ChartTools.ConvertLatitudeOffset(LayerOffsets[layerIndex].Y);
                                x += offsetX;
                                y += offsetY;
                            }
                        }
                        // A point equal to the previous kept point is dropped; the array is later
                        // shrunk to the kept count.
                        if (x != points[last].X || y != points[last].Y)
                        {
                            points[++last] = new PointDouble2D(x, y);
                        }
                    }
                    pointsRead += partLength;
                    // A part with fewer than two distinct points becomes null, yet it still counts
                    // in PartCount.
                    if (last < 1)
                    {
                        shape.Parts[part] = null;
                    }
                    else
                    {
                        if (points.Length != last + 1)
                        {
                            Array.Resize(ref points, last + 1);
                        }
                        shape.Parts[part] = points;
                    }
                }
            }
            // Skips any remaining record content in 4-byte steps until the position reaches the
            // record's end.
            while (m_position < recordStart + shape.Header.ContentLength)
            {
                ReadInt32LittleEndian();
            }
            return shape;
        }

        /// <summary>
        /// Reads point records to the end of the file, each read as a type followed by two doubles,
        /// without using the record's content length. Coordinates are cast to float. Any type other
        /// than point or null stops reading and leaves m_pointShapes null, dropping the points read
        /// so far.
        /// </summary>
        private void ReadPointShapes(int layerIndex)
        {
            m_pointShapes = null;
            List<PointItem> points = new List<PointItem>(1000);
            while (m_position < m_fileLength)
            {
                ReadRecordHeader();
                int shapeType = ReadInt32LittleEndian();
                // Null-shape records (type 0) hold no coordinates; each adds an empty point, so
                // point indexes stay aligned with the attribute records.
                if (shapeType != 1 && shapeType != 0)
                {
                    return;
                }
                if (shapeType == 0)
                {
                    points.Add(new PointItem());
                    continue;
                }
                float x = (float)ReadDouble();
                float y = (float)ReadDouble();
                if (LayerOffsets != null)
                {
                    if (LayerOffsets[layerIndex].X != 0d || LayerOffsets[layerIndex].Y != 0d)
                    {
                        // The longitude offset here uses the float Y, before its own latitude
                        // offset is added.
                        x += (float)ChartTools.ConvertLongitudeOffset(LayerOffsets[layerIndex].X, y);
                        y += (float)ChartTools.ConvertLatitudeOffset(LayerOffsets[layerIndex].Y);
                    }
                }
                points.Add(new PointItem(x, y));
            }
            if (points.Count > 0)
            {
                m_pointShapes = points.ToArray();
            }
        }

        /// <summary>
        /// Reads polygon records until the end of the file or a null result. Unlike the polyline
        /// reader, it doesn't catch exceptions, so a read error propagates out through ReadHeader
        /// and ReadFiles.
        /// </summary>
        private void ReadPolygonShapes(int layerIndex)
        {
            m_polygonShapes.Clear();
            while (m_position < m_fileLength)
            {
                PolygonShape shape = ReadPolygonShape(layerIndex);
                if (shape == null)
                {
                    break;
                }
                // Empty shapes are kept so positions match the records; with a debugger attached
                // the run breaks here to flag them.
                m_polygonShapes.Add(shape);
                if (shape.PartCount == 0 && Debugger.IsAttached)
                {
                    Debugger.Break();
                }
            }
        }

        /// <summary>
        /// Reads one polygon record with the same layout as a polyline record, but with type 5.
        /// Bounds is allocated before the type check, so a null record keeps four zeros. A part
        /// with a single distinct point is kept rather than nulled. Content after the points is not
        /// skipped, so the next record header must follow directly.
        /// </summary>
        private PolygonShape ReadPolygonShape(int layerIndex)
        {
            PolygonShape shape = new PolygonShape();
            shape.Header = ReadRecordHeader();
            shape.Bounds = new double[4];
            int shapeType = ReadInt32LittleEndian();
            if (shapeType == 0 && shape.Header.ContentLength == 2)
            {
                return shape;
            }
            if (shapeType != 5)
            {
                return null;
            }
            int pointCount;
            int[] partStarts;
            int pointsRead;
            for (int i = 0; i < 4; i++)
            {
                shape.Bounds[i] = ReadDouble();
            }
            shape.PartCount = ReadInt32LittleEndian();
            pointCount = ReadInt32LittleEndian();
            if (!AreCountsWithinStream(shape.PartCount, pointCount))
            {
                return null;
            }
            shape.Parts = new PointDouble2D[shape.PartCount][];
            partStarts = new int[shape.PartCount];
            for (int i = 0; i < shape.PartCount; i++)
            {
                partStarts[i] = ReadInt32LittleEndian();
                if (partStarts[i] < 0 || partStarts[i] > pointCount || (i > 0 && partStarts[i] < partStarts[i - 1]))
                {
                    return null;
                }
            }
            // pointsRead rises with each point read, so the last part gets pointCount minus the
            // points in the earlier parts.
            pointsRead = 0;
            for (int part = 0; part < shape.PartCount; part++)
            {
                int partLength = 0;
                if (part == shape.PartCount - 1)
                {
                    partLength = pointCount - pointsRead;
                }
                else
                {
                    partLength = partStarts[part + 1] - partStarts[part];
                }
                if (partLength > 0)
                {
                    PointDouble2D point = new PointDouble2D();
                    point.X = ReadDouble();
                    point.Y = ReadDouble();
                    PointDouble2D[] points;
                    int last;
                    if (LayerOffsets != null)
                    {
                        if (LayerOffsets[layerIndex].X != 0d || LayerOffsets[layerIndex].Y != 0d)
                        {
                            double offsetX = ChartTools.ConvertLongitudeOffset(LayerOffsets[layerIndex].X, point.Y);
                            double offsetY = ChartTools.ConvertLatitudeOffset(LayerOffsets[layerIndex].Y);
                            point = new PointDouble2D(point.X + offsetX, point.Y + offsetY);
                        }
                    }
                    points = new PointDouble2D[partLength];
                    last = 0;
                    points[last] = point;
                    pointsRead++;
                    for (int i = 1; i < partLength; i++)
                    {
                        point = new PointDouble2D();
                        point.X = ReadDouble();
                        point.Y = ReadDouble();
                        if (LayerOffsets != null)
                        {
                            if (LayerOffsets[layerIndex].X != 0d || LayerOffsets[layerIndex].Y != 0d)
                            {
                                double offsetX = ChartTools.ConvertLongitudeOffset(LayerOffsets[layerIndex].X, point.Y);
                                double offsetY = ChartTools.ConvertLatitudeOffset(LayerOffsets[layerIndex].Y);
                                point = new PointDouble2D(point.X + offsetX, point.Y + offsetY);
                            }
                        }
                        if (point.X != points[last].X || point.Y != points[last].Y)
                        {
                            points[++last] = point;
                        }
                        pointsRead++;
                    }
                    // Shrinks the part to the points left after consecutive duplicates were
                    // dropped.
                    Array.Resize(ref points, last + 1);
                    shape.Parts[part] = points;
                }
            }
            return shape;
        }

        /// <summary>
        /// Checks that the part starts (4 bytes each) and points (16 bytes each) fit in the bytes
        /// left in the stream; long arithmetic keeps large counts from overflowing. Example: 1 part
        /// and 10 points need 4 + 160 = 164 bytes.
        /// </summary>
        private bool AreCountsWithinStream(int partCount, int pointCount)
        {
            if (partCount < 0 || pointCount < 0)
            {
                return false;
            }
            long remaining = binaryReader.BaseStream.Length - binaryReader.BaseStream.Position;
            return 4L * partCount + 16L * pointCount <= remaining;
        }

        /// <summary>
        /// The record number and content length are both big-endian. The length is in 16-bit words
        /// and excludes this 8-byte header.
        /// </summary>
        private RecordHeader ReadRecordHeader()
        {
            return new RecordHeader() { RecordNumber = ReadInt32BigEndian(), ContentLength = ReadInt32BigEndian() };
        }

        /// <summary>
        /// Reads a dBase attribute table into one ShapeRecord per live record, keeping each value
        /// as raw bytes. Any open reader is disposed first, and the new one is disposed before
        /// returning. Returns null when no live record remains.
        /// </summary>
        public List<ShapeRecord> ReadDbf(string fileName)
        {
            if (binaryReader != null)
            {
                binaryReader.Dispose();
                binaryReader = null;
            }
            m_position = 0;
            // Replaces the text from the last occurrence of a resource string onward. If that
            // string is absent, LastIndexOf gives -1 and Substring throws.
            string dbfFileName = fileName.Substring(0, fileName.LastIndexOf(ResourceStrings.Get(28018))) + ResourceStrings.Get(28046);
            binaryReader = new BinaryReader(File.Open(dbfFileName, FileMode.Open, FileAccess.Read));
            // Header bytes: version and a three-byte date (skipped), a little-endian record count,
            // header and record lengths (skipped), then 20 reserved and flag bytes, 32 bytes in
            // all.
            binaryReader.ReadByte();
            binaryReader.ReadByte();
            binaryReader.ReadByte();
            binaryReader.ReadByte();
            int recordCount = ReadInt32LittleEndian();
            binaryReader.ReadInt16();
            binaryReader.ReadInt16();
            byte nextByte;
            Encoding nameEncoding;
            List<DbfField> fields;
            List<ShapeRecord> records;
            for (int i = 12; i <= 27; i++)
            {
                binaryReader.ReadByte();
            }
            binaryReader.ReadByte();
            binaryReader.ReadByte();
            binaryReader.ReadInt16();
            nextByte = 0;
            // Field names and types are decoded with Encoding.Default, not with the layer
            // encoding.
            nameEncoding = Encoding.Default;
            fields = new List<DbfField>();
            do
            {
                // Each field descriptor takes 32 bytes. The name is 11 bytes with trailing zero
                // bytes cut off, followed by a one-byte type.
                byte[] bytes = binaryReader.ReadBytes(11);
                int nameLength = bytes.Length;
                for (; nameLength > 0 && bytes[nameLength - 1] == 0; nameLength--)
                {
                }
                string name = nameEncoding.GetString(bytes, 0, nameLength);
                bytes = binaryReader.ReadBytes(1);
                string type = nameEncoding.GetString(bytes);
                int length;
                DbfField field;
                for (int i = 12; i <= 15; i++)
                {
                    binaryReader.ReadByte();
                }
                // The field length is one byte, so a field holds at most 255 bytes.
                length = binaryReader.ReadByte();
                binaryReader.ReadByte();
                binaryReader.ReadInt16();
                binaryReader.ReadByte();
                binaryReader.ReadInt16();
                binaryReader.ReadByte();
                for (int i = 24; i <= 30; i++)
                {
                    binaryReader.ReadByte();
                }
                binaryReader.ReadByte();
                // Descriptors end at a byte of 13. The loop checks only after reading one, so at
                // least one field is always read.
                nextByte = (byte)binaryReader.PeekChar();
                field = new DbfField();
                field.Name = name;
                field.Length = length;
                field.Type = type;
                fields.Add(field);
            } while (nextByte != 13);
            // Skips the terminator. The header-length field isn't used, so records are assumed to
            // follow directly.
            binaryReader.ReadByte();

            // Capacity is the record count, clamped to zero or more and to the bytes left, so a
            // corrupt count can't force a huge allocation.
            records = new List<ShapeRecord>((int)Math.Min(Math.Max(recordCount, 0), binaryReader.BaseStream.Length - binaryReader.BaseStream.Position));
            for (int i = 0; i < recordCount; i++)
            {
                // A leading '*' marks a deleted record. Its bytes are still read to keep the
                // stream aligned, but it isn't added, so later records move down one index.
                bool deleted = binaryReader.ReadByte() == 42;
                ShapeRecord record = new ShapeRecord();
                for (int j = 0; j < fields.Count; j++)
                {
                    DbfField field = fields[j];
                    byte[] value = binaryReader.ReadBytes(field.Length);
                    if (!deleted)
                    {
                        record.Title = string.Empty;
                        record.FieldNames.Add(field.Name);
                        record.FieldTypes.Add(field.Type);
                        record.ValuesRaw.Add(value);
                    }
                }
                if (!deleted)
                {
                    records.Add(record);
                }
            }
            binaryReader.Dispose();
            binaryReader = null;
            if (records.Count < 1)
            {
                return null;
            }
            return records;
        }

        /// <summary>
        /// Reads four bytes with the most significant first and counts two words. Example: bytes 00
        /// 00 27 0A give 9994. Fewer than four bytes at the end of the stream make the indexing
        /// throw.
        /// </summary>
        private int ReadInt32BigEndian()
        {
            m_position += 2;
            byte[] bytes = binaryReader.ReadBytes(4);
            return bytes[0] << 24 | bytes[1] << 16 | bytes[2] << 8 | bytes[3];
        }

        /// <summary>
        /// BinaryReader.ReadInt32 reads little-endian; four bytes count as two words.
        /// </summary>
        private int ReadInt32LittleEndian()
        {
            m_position += 2;
            return binaryReader.ReadInt32();
        }

        /// <summary>
        /// An 8-byte double counts as four words.
        /// </summary>
        private double ReadDouble()
        {
            m_position += 4;
            return binaryReader.ReadDouble();
        }

        /// <summary>
        /// True as soon as any vertex of the polyline falls inside any part of any clip polygon.
        /// The bounding box check runs first as a cheaper filter. Only vertices are tested, so a
        /// line crossing a polygon with no vertex inside it returns false.
        /// </summary>
        private static bool PolylineIntersectsPolygons(PolygonItem[] polygons, PolylineShape polyline)
        {
            for (int count = polygons.Length, i = 0; i < count; i++)
            {
                PolygonShape polygon = polygons[i].Shape;
                for (int part = 0; part < polyline.Parts.Length; part++)
                {
                    // A null part, left by a collapsed polyline part, is skipped.
                    foreach (PointDouble2D point in polyline.Parts[part] ?? new PointDouble2D[0])
                    {
                        if (IsPointInBounds(polygon.Bounds, point))
                        {
                            for (int j = 0; j < polygon.Parts.Length; j++)
                            {
                                if (IsPointInPolygon(point, polygon.Parts[j]))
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
        /// Same vertex test for a polygon, with no guard for null parts.
        /// </summary>
        private static bool PolygonIntersectsPolygons(PolygonItem[] polygons, PolygonShape shape)
        {
            for (int count = polygons.Length, i = 0; i < count; i++)
            {
                PolygonShape polygon = polygons[i].Shape;
                for (int part = 0; part < shape.Parts.Length; part++)
                {
                    foreach (PointDouble2D point in shape.Parts[part])
                    {
                        if (IsPointInBounds(polygon.Bounds, point))
                        {
                            for (int j = 0; j < polygon.Parts.Length; j++)
                            {
                                if (IsPointInPolygon(point, polygon.Parts[j]))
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
        /// True when the point lies in any part of any polygon. Parts are tested one by one rather
        /// than by even-odd across parts, so a point inside a hole ring still counts as inside.
        /// </summary>
        internal static bool PointInPolygons(PolygonItem[] polygons, PointDouble2D point)
        {
            for (int count = polygons.Length, i = 0; i < count; i++)
            {
                PolygonShape polygon = polygons[i].Shape;
                if (IsPointInBounds(polygon.Bounds, point))
                {
                    for (int j = 0; j < polygon.PartCount; j++)
                    {
                        if (IsPointInPolygon(point, polygon.Parts[j]))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Ray-casting test: each edge crossing a horizontal ray to the right of the point flips
        /// the result. It also finds the nearest vertex, and a point within a map distance of 2 of
        /// that vertex counts as inside even when the ray test says otherwise.
        /// </summary>
        public static bool IsPointInPolygon(PointDouble2D point, PointDouble2D[] polygon)
        {
            int count = polygon.Length;
            double y = point.Y;
            double x = point.X;
            bool inside = false;
            int previous = count - 1;
            double minDistance = double.MaxValue;
            PointFloat pointF = new PointFloat((float)point.X, (float)point.Y);
            int nearestIndex = 0;
            PointFloat nearest;
            int current = 0;
            while (current < count)
            {
                // Both tests are needed: the first checks that the edge straddles the point's Y,
                // which also keeps the division from being by zero; the second checks that the
                // crossing lies to the right of the point.
                if (polygon[current].Y > y != polygon[previous].Y > y && x < (polygon[previous].X - polygon[current].X) * (y - polygon[current].Y) / (polygon[previous].Y - polygon[current].Y) + polygon[current].X)
                {
                    inside = !inside;
                }
                // The squared distance is used only to pick the nearest vertex, measured from the
                // point rounded to float.
                double dx = pointF.X - polygon[current].X;
                double dy = pointF.Y - polygon[current].Y;
                double distance = dx * dx + dy * dy;
                if (distance < minDistance)
                {
                    minDistance = distance;
                    nearestIndex = current;
                }
                previous = current++;
            }
            nearest = new PointFloat((float)polygon[nearestIndex].X, (float)polygon[nearestIndex].Y);
            // Only the nearest vertex is measured with ChartTools, in its own units; the threshold
            // is compared against that result.
            minDistance = ChartTools.CalculateMapDistance(pointF, nearest);
            if (minDistance < 2d)
            {
                inside = true;
            }
            return inside;
        }

        private static bool IsPointInBounds(double[] bounds, PointDouble2D point)
        {
            // Inclusive test; the bounds order is xmin, ymin, xmax, ymax.
            return bounds[0] <= point.X && point.X <= bounds[2] && bounds[1] <= point.Y && point.Y <= bounds[3];
        }

        public override string ToString()
        {
            // Returns an empty string, so anything that shows the reader through ToString shows no
            // text.
            return "";
        }

        /// <summary>
        /// Geometry of one polygon record. Bounds is xmin, ymin, xmax, ymax. PartCount counts every
        /// part in the file, and a part of length zero stays null in Parts.
        /// </summary>
        internal class PolygonShape
        {
            internal RecordHeader Header;
            internal double[] Bounds;
            internal int PartCount;
            internal PointDouble2D[][] Parts;

            public PolygonShape()
            {
            }
        }

        /// <summary>
        /// Geometry of one polyline record. Parts may contain null entries for parts of fewer than
        /// two distinct points.
        /// </summary>
        internal class PolylineShape
        {
            internal RecordHeader Header;
            internal double[] Bounds;
            internal int PartCount;
            internal PointDouble2D[][] Parts;

            public PolylineShape()
            {
            }
        }

        /// <summary>
        /// A record paired with one point; null-shape records are kept with the position left at
        /// its default.
        /// </summary>
        internal class PointItem : ShapeRecord
        {
            internal PointDouble2D Position;

            public PointItem()
            {
            }

            /// <summary>
            /// Coordinates arrive already cast to float by the point reader.
            /// </summary>
            public PointItem(float x, float y)
            {
                Position.X = x;
                Position.Y = y;
            }
        }

        internal class PolygonItem : ShapeRecord
        {
            /// <summary>
            /// May be shared: items built from the same record refer to one shape object.
            /// </summary>
            internal PolygonShape Shape;

            public PolygonItem()
            {
            }
        }

        internal class PolylineItem : ShapeRecord
        {
            internal PolylineShape Shape;
            /// <summary>
            /// Set from the width field when one is chosen, otherwise 1; a failed parse gives 0.
            /// </summary>
            internal float Width;

            public PolylineItem()
            {
            }
        }

        /// <summary>
        /// Record header of a shape file; ContentLength is in 16-bit words and excludes the header
        /// itself.
        /// </summary>
        internal struct RecordHeader
        {
            internal int RecordNumber;
            internal int ContentLength;
        }

        /// <summary>
        /// One dBase field descriptor. Type is a one-character string, and Length is the byte count
        /// of the value in every record.
        /// </summary>
        internal struct DbfField
        {
            internal string Name;
            internal string Type;
            internal int Length;
        }
    }
}
