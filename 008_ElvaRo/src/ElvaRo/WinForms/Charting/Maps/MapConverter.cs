// MapConverter. Its shape-file reader and configuration (MapConversion, LccXmlParser, LccXmlLayerDesc, XmlParserColumns/PolyLines/Polygons) are the
// ShapefileReader and Maps.Configuration classes beside it: BuildRepresentation = ReadFiles, Read_SHP = ReadFileAsync, the point/line/area items =
// SHPPoint/LineRecord/AreaRecord (Name, Keys, ValuesRaw), their shapes = Polygon/PolyLine (BoundingBox, NumParts, Parts). The encoder's unused
// owner is a WinForms Control.
using ElvaRo.WinForms.Charting.Maps.Configuration;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO.Compression;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System;

namespace ElvaRo.WinForms.Charting.Maps
{
    /// <summary>
    /// Map container.
    /// </summary>
    [Description( "Map container." )]
    public class MapConverter
    {
        #region Private members...

        #region Properties...

        private bool               mWaitConversion;      // flag if converting is syncronized or not with thread
        [NonSerialized]        private int mConversionCounter;                     // conversion counter for progress
        /// <summary>
        /// Reset at the start of every Encoder call. The progress check in Triangulate compares
        /// against this value.
        /// </summary>
        [NonSerialized]        private long mStartTick = DateTime.Now.Ticks;       // tick when conversion started for progress
        [NonSerialized]        private string mStreamFileName;                     // file where the converted map is written

        internal ConversionResult mFinalResult = ConversionResult.OK; //conversion result
        internal string mErrorMessage = "";                           // ex error message
        internal string          mConfigFile;          // used configuration file for encoding

        [NonSerialized]        private string mEncodingName;       // encoding name read from the configuration (EncodingType), written to the map header
        internal bool            mCleanFile;           //tells if internal configuration file is created 
                                                          //by software so it needs to be cleaned after use
                                                          //or it is given to software by user

        #endregion
        #endregion


        #region Public members...
        [Description("Map conversion progress indication.")]
        public enum ConversionProgress
        {
            [Description("Map conversion is running.")]
            Running,
            [Description("Map conversion is done.")]
            Done,
            [Description("Map conversion was canceled.")]
            Canceled,
            [Description("Map conversion is aborted. See Status field in the event for more details.")]
            Aborted
        }
        [Description("Map conversion result.")]
        public enum ConversionResult
        {
            [Description("OK.")]
            OK,
            [Description("Canceled by user from wizard.")]
            Canceled,
            [Description("Invalid layer index.")]
            InvalidLayerIndex,
            [Description("SHP file not found.")]
            SHPFileNotFound,
            [Description("XML configuration file not found.")]
            ConfigurationFileNotFound,
            [Description("SHP file empty.")]
            SHPFileEmpty,
            [Description("SHP file content and XML configuration file does not match.")]
            SHPConfigurationMismatch,
            [Description("Unauthorized access.")]
            SHPUnauthorizedAccess,
            [Description("Access limited to file.")]
            SHPAccessLimited,
            [Description("User has not selected any files from file selection dialog.")]
            NoSelectedFiles,
            [Description("Map file not compatible with this version of control.")]
            FileVersionNotSupported
        }
        public delegate void ConversionStateChangedEventHandler( object sender, ConversionStateChangedEventArgs e );

        #region Events...
        [Description("Occurs when the state of the map conversion changes.")]
        [field: NonSerialized]
        public event ConversionStateChangedEventHandler ConversionStateChanged;
        #endregion

        /// <summary>
        /// Map layer subtype.
        /// </summary>
        [Description( "Map layer subtype." )]
        internal enum MapLayerSubtype : int
        {
            /// <summary>
            /// Point data.
            /// </summary>
            [Description( "Point data." )]
            Point,

            /// <summary>
            /// Line data.
            /// </summary>
            [Description( "Line data." )]
            Line,

            /// <summary>
            /// Area data.
            /// </summary>
            [Description( "Area data." )]
            Area,
        }

        /// <summary>
        /// Bundles everything ConvertLayers needs, because a thread start takes a single object.
        /// </summary>
        private struct ConversionArguments
        {
            public string[] FileNames;
            public string[] LayerNames;
            public MapLayer.LayerType[] LayerTypes;
            public int EncodingSelectionIndex;
            public System.IO.Stream OutputStream;
            public string EncodingName;
            public System.Xml.XmlWriter ConfigurationWriter;
        }

        #region Map conversion...        
          /// <summary>
          /// When waitConversion is true, each conversion thread is joined before the call returns.
          /// </summary>
          public MapConverter(bool waitConversion)
        {
            mWaitConversion = waitConversion;
        }
        /// <summary>
        /// Conversion method for projects to run it without user interface. For normal use
        /// please use ConvertWithUserInterface().
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="configurationFile"></param>
        public void ConvertFromFile(string fileName, string configurationFile)
        {

            UseConfiguration(fileName, configurationFile);

        }
        public FileStream GetConvertedMap()
        {
            // Opens the temp file written by the last conversion, and the caller owns the stream.
            // FileMode.Open throws if that file is missing.
            return new FileStream(mStreamFileName, FileMode.Open);
        }
        /// <summary>
        /// Lets the user select shape files with a wizard and converts them into a map file
        /// selected by the user.
        /// </summary>
        /// <returns></returns>
        public bool SelectFilesAndConvert()
        {
            WizFormNew2 dForm = new WizFormNew2();
            if (dForm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Get Selected shape files with path
                string[] fileNames = dForm.GetSelectedFiles();

                // if none is selected, no conversion
                if (fileNames.Length == 0)
                    return false;

                // Temp file for xml configuration:
                if (dForm.returndefinitionfilename != null && 0 < dForm.returndefinitionfilename.Length)
                {
                    mConfigFile = dForm.returndefinitionfilename;
                    mCleanFile = false;
                }
                else
                {
                    // mCleanFile marks a temp configuration file created here, as opposed to a
                    // definition file chosen in the wizard.
                    mConfigFile = Path.GetTempFileName();                                   //creating temp file to save configuration xml
                    mCleanFile = true;
                }
                XmlWriterSettings XWSettings = new XmlWriterSettings();
                XWSettings.Indent = true;
                XWSettings.IndentChars = "    ";

                string[] layerNamesArr = dForm.GetItemName();
                MapLayer.LayerType[] layerTypes = dForm.GetLayerTypes();
                PointDouble2D[]      mapBounding = null;
                int                  encodingSelectionIndex = dForm.GetSelctedEncodingIndex();

                // open the documents AppData folder as initial directory
                string initialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\LightningChart .NET Standard\Maps";

                try
                {
                    XmlWriter xWriter = XmlWriter.Create(mConfigFile, XWSettings);
                    // write xml configuration file:
                    xWriter.WriteStartElement("Map");
                    string version = "1";
                    xWriter.WriteAttributeString("Version", null, version);
                    // NumberOfLayers is filled from the wizard's encoding selection index.
                    xWriter.WriteElementString("NumberOfLayers", ((int)encodingSelectionIndex).ToString());
                    xWriter.WriteElementString("EncodingType", dForm.GetEncodingName());
                    
                    OpenFileDialog dlg = new OpenFileDialog();

                    dlg.Filter = "All files|*.*";
                    dlg.Title = "Save a Encoded Map";
                    // An open dialog is used to pick the save target. CheckFileExists is false so
                    // a new file name can be typed.
                    dlg.CheckFileExists = false;
                    dlg.CheckPathExists = true;
                    dlg.InitialDirectory = initialDirectory;
                    dlg.FileName = "defaultmap";

                    // if user has selected a file from dialog...
                    if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {                       
                        // The output stream and xWriter are handed to the worker. ConvertLayers
                        // closes both when it finishes.
                        Stream outS = File.Create(dlg.FileName);

                        ConversionResult result = Run(fileNames, layerNamesArr, layerTypes, mapBounding, encodingSelectionIndex, outS, dForm.GetEncodingName(), xWriter);
                        return result == ConversionResult.OK;
                    }
                    else
                    {
                        xWriter.Close();
                    }
                }
                catch
                {
                    throw;
                }
            }

            // something failed or user canceled
            return false;
        }

        internal ConversionResult ConvertWithUserInterface(string filePath, int layerFileCount)
        {
            if (!File.Exists(filePath))
                return ConversionResult.SHPFileNotFound;

            // if this layer file has configuration, let user change
            WizFormNew2 wizForm = new WizFormNew2(filePath);
            
            if (wizForm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Get selected files
                string[] fileNames = wizForm.GetSelectedFiles();

                // if none is selected, no conversion
                if (fileNames.Length == 0)
                    return ConversionResult.NoSelectedFiles;

                // Layer names
                string[] layerNamesArr = wizForm.GetItemName();

                // Layer types
                MapLayer.LayerType[] layerTypes = wizForm.GetLayerTypes();

                PointDouble2D[]      mapBounding = null;

                // only selected layers
                int encodingSelectionIndex = wizForm.GetSelctedEncodingIndex();

                // configuration file used in encoing X-Y
                if (wizForm.returndefinitionfilename != null && 0 < wizForm.returndefinitionfilename.Length)
                {
                    mConfigFile = wizForm.returndefinitionfilename;
                    mCleanFile = false;
                }
                else
                {
                    mConfigFile = Path.GetTempFileName();    //creating temp file to save configuration xml
                    mCleanFile = true;
                }
                // create an xml configuration file to internal temp.
                // since it will be needed in next conversion to process
                XmlWriterSettings XWSettings = new XmlWriterSettings();
                XWSettings.Indent = true;
                XWSettings.IndentChars = "    ";

            // open the documents AppData folder as initial directory for the import dialog
            string    initialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\LightningChart .NET Standard\Maps";

            using (XmlWriter xWriter = XmlWriter.Create(mConfigFile, XWSettings))
                {
                    // write xml configuration file:
                    xWriter.WriteStartElement("Map");
                    string version = "1";
                    xWriter.WriteAttributeString("Version", null, version);
                    xWriter.WriteElementString("NumberOfLayers", ((int)encodingSelectionIndex).ToString());
                    xWriter.WriteElementString("EncodingType", wizForm.GetEncodingName());
                    
                    // Output file name
                    mStreamFileName = Path.GetTempFileName();
                    // The map goes to a temp file named in mStreamFileName, which GetConvertedMap
                    // later opens.
                    using (Stream outS = File.Create(mStreamFileName))
                    {
                        return Run(fileNames, layerNamesArr, layerTypes, mapBounding, encodingSelectionIndex, outS, wizForm.GetEncodingName(), xWriter);
                    }
                }
            }
            else
            {
                // user does not want convert.            
                return ConversionResult.Canceled;
            }
        }

        /// <summary>
        /// Expected layout: a Metadata element, NumberOfLayers, EncodingType, then one element per
        /// layer. Each layer holds XColumn, YColumn, LayerType and Encoding, then a Columns, Lines
        /// or Polygons block.
        /// </summary>
        internal void UseConfiguration( string fileName, string configurationFileName )
        {
            XmlReader xReader = null;
            try
            {
                // The result is reset first, so a stale error from an earlier run doesn't survive
                // a successful parse.
                mFinalResult = ConversionResult.OK;
                mErrorMessage = "";

                // open the configuration file
                xReader = XmlReader.Create(configurationFileName);

                // if has read succesfully
                if (xReader.Read())
                {
                    MapConfiguration XmlParser = new MapConfiguration();
                    XmlParser.m_strFileName = fileName;

                    xReader.ReadToFollowing("Metadata");
                    // int.Parse throws when the attribute is missing or not a number. That is not
                    // an XmlException, so it isn't mapped to SHPConfigurationMismatch.
                    XmlParser.m_iVersion = int.Parse(xReader.GetAttribute(StringTable.Get(68007)));

                    // NumberOfLayers (the writers put the base layer index, the wizard's selection index, here)
                    XmlParser.m_iBaseLayerIndex = MapConverter_ReadIntContent(xReader, "NumberOfLayers");

                    // Encoding type
                    mEncodingName = MapConverter_ReadStringContent(xReader, "EncodingType");

                    xReader.Read();
                    xReader.Read();

                    XmlReader xReaderSubTree = null;

                    try
                    {
                        // read the config xml and get LayerTypes, column names and encoding type
                        xReaderSubTree = xReader.ReadSubtree();

                        while (xReaderSubTree != null)
                        {
                            LayerConfiguration cXmlLayerDesc = new LayerConfiguration();
                            XmlParser.m_listLayers.Add(cXmlLayerDesc);
                            cXmlLayerDesc.m_strFilename = MapConverter_ReadStringContent(xReaderSubTree, "XColumn");
                            cXmlLayerDesc.m_strName = MapConverter_ReadStringContent(xReaderSubTree, "YColumn");

                            xReaderSubTree.ReadToFollowing("LayerType");
                            // Layer type names are matched case-insensitively. An unknown name
                            // throws ArgumentException, which leaves this method.
                            cXmlLayerDesc.m_layerType = (MapLayer.LayerType)(System.Enum.Parse(typeof(MapLayer.LayerType), xReaderSubTree.ReadString(), true));

                            cXmlLayerDesc.m_encoding = GetEncoding(MapConverter_ReadStringContent(xReaderSubTree, "Encoding"));
                   
                            xReaderSubTree.Read();


                            // The layer type decides which block is read: City (point data) reads Columns,
                            // River and Road read Lines, Land and Lake read Polygons. Any other
                            // type uses the name of the next element.
                            if (MapLayer.LayerType.City == cXmlLayerDesc.m_layerType)
                            {
                                xReaderSubTree.ReadToFollowing("Columns");
                                if (xReaderSubTree.NodeType == XmlNodeType.Element)
                                {
                                    ReadColumnXml(xReaderSubTree, cXmlLayerDesc);
                                }
                            }
                            else if (cXmlLayerDesc.m_layerType == MapLayer.LayerType.River || cXmlLayerDesc.m_layerType == MapLayer.LayerType.Road)
                            {
                                xReaderSubTree.ReadToFollowing("Lines");
                                if (xReaderSubTree.NodeType == XmlNodeType.Element)
                                {
                                    ReadPolyLineXml(xReaderSubTree, cXmlLayerDesc);
                                }
                            }
                            else if (cXmlLayerDesc.m_layerType == MapLayer.LayerType.Land || cXmlLayerDesc.m_layerType == MapLayer.LayerType.Lake)
                            {
                                xReaderSubTree.ReadToFollowing("Polygons");

                                if (xReaderSubTree.NodeType == XmlNodeType.Element)
                                {
                                    ReadPolygonXml(xReaderSubTree, cXmlLayerDesc);
                                }
                            }
                            else
                            {
                                while (xReaderSubTree.NodeType != XmlNodeType.Element &&
                                       xReaderSubTree.NodeType != XmlNodeType.None)
                                {
                                    xReaderSubTree.Read();
                                }

                                if (xReaderSubTree.Name.Contains("Polygons"))
                                {
                                    ReadPolygonXml(xReaderSubTree, cXmlLayerDesc);
                                }
                                else if (xReaderSubTree.Name.Contains("Lines"))
                                {
                                    ReadPolyLineXml(xReaderSubTree, cXmlLayerDesc);
                                }
                                else if (xReaderSubTree.Name.Contains("Columns"))
                                {
                                    ReadColumnXml(xReaderSubTree, cXmlLayerDesc);
                                }
                            }

                            xReaderSubTree.Read();

                            // The outer reader skips whitespace to the next layer element.
                            // Reaching None means the end of the document, which ends the loop.
                            while (xReader.NodeType != XmlNodeType.Element && xReader.NodeType != XmlNodeType.None)
                            {
                                xReader.Read();
                            }

                            if (xReader.NodeType == XmlNodeType.None)
                            {
                                break;
                            }
                            xReaderSubTree = xReader.ReadSubtree();
                        }

                    }
                    catch (System.Xml.XmlException)
                    {
                        throw;
                    }
                    finally
                    {
                        if (xReaderSubTree != null)
                            xReaderSubTree.Close();
                    }


                    // Conversion result
                    ConversionDispatcher(XmlParser);

                }
            }
            catch (System.Xml.XmlException e)
            {
                // Any XML error in the configuration gives SHPConfigurationMismatch. No conversion
                // is started, because ConversionDispatcher is reached only after a full parse.
                mFinalResult = ConversionResult.SHPConfigurationMismatch;
                mErrorMessage = e.ToString();
            }
            finally
            {
                if (xReader != null)
                    xReader.Close();
            } // end try/catch block for xmlreader
        }

        private int MapConverter_ReadIntContent(System.Xml.XmlReader reader, string tagName)
        {
            reader.ReadToFollowing(tagName);
            return reader.ReadElementContentAsInt();
        }
        private string MapConverter_ReadStringContent(System.Xml.XmlReader reader, string tagName)
        {
            reader.ReadToFollowing(tagName);
            return reader.ReadString();
        }
        private static void ReadColumnXml(System.Xml.XmlReader xReaderSubTree, LayerConfiguration cXmlLayerDesc)
        {
            System.Xml.XmlReader xReaderColumn = xReaderSubTree.ReadSubtree();
            PointConfiguration XmlParser = new PointConfiguration();
            XmlParser.ReadFromXml(xReaderColumn);
            cXmlLayerDesc.m_layerData = XmlParser;
            xReaderColumn.Close();
        }

        private static void ReadPolyLineXml(System.Xml.XmlReader xReaderSubTree, LayerConfiguration cXmlLayerDesc)
        {
            System.Xml.XmlReader xReaderPolyLine = xReaderSubTree.ReadSubtree();
            LineConfiguration XmlParser = new LineConfiguration();
            XmlParser.ReadFromXml(xReaderPolyLine);
            cXmlLayerDesc.m_layerData = XmlParser;
            xReaderPolyLine.Close();
        }

        private static void ReadPolygonXml(System.Xml.XmlReader xReaderSubTree, LayerConfiguration cXmlLayerDesc)
        {
            System.Xml.XmlReader xReaderPolygon = xReaderSubTree.ReadSubtree();
            PolygonConfiguration XmlParser = new PolygonConfiguration();
            XmlParser.ReadFromXml(xReaderPolygon);
            cXmlLayerDesc.m_layerData = XmlParser;
            xReaderPolygon.Close();
        }

        private void ConversionDispatcher( MapConfiguration XmlParser )
        {
            // The parsed configuration is handed to the worker thread. Join runs only when the
            // caller asked for a synchronous conversion.
            Thread td = new Thread( new ParameterizedThreadStart(ConversionRoutine) );

            td.Start( XmlParser );//adding parameter to conversion
            if ( this.mWaitConversion)
                td.Join();

        }

        private System.Text.Encoding GetEncoding( string encodingName )
        {
            // Matching uses case-sensitive Contains, so the order matters: "BigEndianUnicode" must
            // be tested before "Unicode". Unmatched names fall back to Default.
            if ( encodingName.Contains("ASCII") )
            {
                return System.Text.Encoding.ASCII;
            }
            else if ( encodingName.Contains("BigEndianUnicode") )
            {
                return System.Text.Encoding.BigEndianUnicode;
            }
            else if (encodingName.Contains("Default"))
            {
                return System.Text.Encoding.Default;
            }
            else if (encodingName.Contains("Unicode"))
            {
                return System.Text.Encoding.Unicode;
            }
            else if (encodingName.Contains("UTF32"))
            {
                return System.Text.Encoding.UTF32;
            }
            else if (encodingName.Contains("UTF7"))
            {
                return System.Text.Encoding.UTF7;
            }
            else if (encodingName.Contains("UTF8"))
            {
                return System.Text.Encoding.UTF8;
            }            
            else
            {
                return System.Text.Encoding.Default;
            }
        }

        internal ConversionResult Run(string[] fileNames, string[] layerNamesArr, MapLayer.LayerType[] layerTypes, PointDouble2D[] mapBounding, int encodingSelectionIndex, Stream outS, string encodingName, XmlWriter xWriter)
        {
            ConversionArguments arguments = default(ConversionArguments);

            arguments.FileNames = fileNames;
            arguments.LayerNames = layerNamesArr;
            arguments.LayerTypes = layerTypes;
            arguments.EncodingSelectionIndex = encodingSelectionIndex;
            arguments.OutputStream = outS;
            arguments.EncodingName = encodingName;
            arguments.ConfigurationWriter = xWriter;

            // Conversion runs on a new thread. The arguments struct is boxed into the start
            // parameter.
            Thread td = new Thread(new ParameterizedThreadStart(ConvertLayers));

            td.Start(arguments);
            if (this.mWaitConversion)
                td.Join();

            // OK is returned whether or not the conversion succeeded. When mWaitConversion is
            // false, this happens while the thread may still be running. The real outcome is in
            // mFinalResult after the thread ends.
            return ConversionResult.OK;
        }

        /// <summary>
        /// Runs on the worker thread, so ConversionStateChanged handlers are called on that thread,
        /// not the UI thread.
        /// </summary>
        private void ConvertLayers(object conversionArguments)
        {
            ShapefileReader session = null;
            ConversionArguments arguments = (ConversionArguments)conversionArguments;

            try
            {
                // build XY-representation for each selected layer
                session = new ShapefileReader();
                session.ReadFiles(arguments.FileNames, arguments.LayerNames, arguments.LayerTypes, null, arguments.EncodingSelectionIndex, arguments.ConfigurationWriter);

                if (ConversionStateChanged != null)
                {
                    ConversionStateChangedEventArgs args = new ConversionStateChangedEventArgs();
                    args.ConversionCounter = 0;
                    args.Progress = ConversionProgress.Running;
                    ConversionStateChanged(this, args);
                }

                // The Running event above is raised only after BuildRepresentation, so a failure
                // there produces no Running event.
                Encoder(session, arguments.OutputStream, arguments.EncodingName);
                if (arguments.ConfigurationWriter != null)
                    arguments.ConfigurationWriter.Close();

                if (ConversionStateChanged != null)
                {
                    ConversionStateChangedEventArgs args = new ConversionStateChangedEventArgs();
                    args.ConversionCounter = 0;
                    args.Progress = ConversionProgress.Done;
                    ConversionStateChanged(this, args);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(StringTable.Get(67818) + e.Message, StringTable.Get(68210), MessageBoxButtons.OK, MessageBoxIcon.Error);

                if (session != null && session.m_binaryReader != null)
                    session.m_binaryReader.Close();

                // Failures are reported as Done too. The message box above is the only error
                // report from this path.
                if (ConversionStateChanged != null)
                {
                    ConversionStateChangedEventArgs args = new ConversionStateChangedEventArgs();
                    args.ConversionCounter = 0;
                    args.Progress = ConversionProgress.Done;
                    ConversionStateChanged(this, args);
                }
            }
            finally
            {
                // The writer and output stream are closed on every path. The finally block also
                // closes a writer that the success path already closed.
                if (arguments.ConfigurationWriter != null)
                    arguments.ConfigurationWriter.Close();

                // output may be invalid...
                ConversionTools.SafeClose(arguments.OutputStream);
            }
        }

        /// <summary>
        /// Worker-thread body for UseConfiguration. It reads the shape files described by the
        /// parser and encodes them into a new temp file.
        /// </summary>
        private void ConversionRoutine(object XmlParser)
        {
            try
            {
                MapConfiguration XParser = (MapConfiguration)XmlParser;
                ShapefileReader mapConv = new ShapefileReader();

                mFinalResult = ConversionResult.OK;
                mErrorMessage = "";

                // read the shape files
                if (!mapConv.ReadFileAsync(XParser))
                {
                    // With no shape data, no events are raised and no output file is created.
                    mFinalResult = ConversionResult.SHPFileEmpty;
                    mErrorMessage = "";
                    return;
                }

                // status event
                if (ConversionStateChanged != null)
                {
                    ConversionStateChangedEventArgs args = new ConversionStateChangedEventArgs();
                    args.ConversionCounter = 0;
                    args.Progress = ConversionProgress.Running;
                    ConversionStateChanged(this, args);
                }              

                // conversion happens here!
                mStreamFileName = Path.GetTempFileName();
                using (Stream outS = File.Create(mStreamFileName))
                {
                    Encoder(mapConv, outS, mEncodingName);

                    // status event
                    if ( ConversionStateChanged != null )
                    {
                        ConversionStateChangedEventArgs args = new ConversionStateChangedEventArgs();
                        args.ConversionCounter = 0;
                        args.Progress = ConversionProgress.Done;
                        ConversionStateChanged(this, args);
                    }
                }
            }
            catch ( Exception )
            {
                // remove output file
                try
                {           
                    // A failed conversion deletes its temp file and clears mStreamFileName, so
                    // GetConvertedMap then has no file to open.
                    ChartTools.TryDelete( mStreamFileName );                   
                    mStreamFileName = null;
                }                
                catch { }
            }
        }

        private void Encoder(ShapefileReader session, Stream outFileStream, string encodingName)
        {
            // One entry per layer, all set to the session's single encoding.
            System.Text.Encoding[] encodings = new System.Text.Encoding[session.m_aLayerNames.Length];
            for (int i = 0; i < encodings.Length; i++)
            {
                // only one encoding allowed
                encodings[i] = session.m_enc;
            }

            // The bounds are passed as YMin, YMax, XMin, XMax, and the binary header keeps this
            // order.
            // The population field gives the points' numeric id and the country field their plot id (City.Load reads country, then population).
            Encoder(null, outFileStream, encodingName, session.m_aPoints, session.m_aAreas, session.m_aLines, session.m_aLayerTypes, session.m_aLayerNames, session.m_aPopulationField, session.m_aPointCountryFieldIndex, new float[] { session.m_fAreaMinY, session.m_fAreaMaxY, session.m_fAreaMinX, session.m_fAreaMaxX }, encodings);
        }

        internal bool Encoder(Control owner, Stream outFileStream, string encodingName, ShapefileReader.SHPPoint[][] points, ShapefileReader.AreaRecord[][] polygons, ShapefileReader.LineRecord[][] polyLines, MapLayer.LayerType[] layerTypes, string[] layerNames, int[] idColumnIndexes, int[] plotIdColumnIndexes, float[] bounding, System.Text.Encoding[] encodings)
        {
            // With no data arrays at all, nothing is written, the result is SHPFileEmpty and false
            // is returned.
            if (polygons == null && points == null && polyLines == null)
            {
                mFinalResult = ConversionResult.SHPFileEmpty;
                mErrorMessage = "";
                return false;
            }

            // The layer count is taken from layerNames. Every per-layer array must have at least
            // this many entries.
            int columnLength = layerNames.Length;

            // number of loaded shape files
            int layerCount = 0;

            // if loaded shape files are empty set "isEmpty" -flag.
            // in case of loaded files has items, increment final count
            // so we do not accidentally dispose empty files list
            bool[] noLayer = new bool[ columnLength ];
            byte[] output;                         // compressed binary
            int binArrayOriginalLength;            // original binary length
            // A layer counts once, by the first non-empty kind in the order points, lines, areas.
            // The write loop below uses the same order, so the type tag matches the data.
            for ( int temp = 0; temp < columnLength; temp++ )
            {
                noLayer[temp] = false;
                if ( points[temp] != null && points[temp].Length != 0 )
                    layerCount++;
                else if ( polyLines[temp] != null && polyLines[temp].Length != 0 )
                    layerCount++;
                else if ( polygons[temp] != null && polygons[temp].Length != 0 )
                    layerCount++;
                else
                    noLayer[temp] = true;
            }

            // no files - empty?
            if ( layerCount == 0 )
            {
                mFinalResult = ConversionResult.SHPFileEmpty;
                mErrorMessage = StringTable.Get(68271);
                return false;
            }
            mConversionCounter = 0;
            mStartTick = DateTime.Now.Ticks;

            output = null;
            binArrayOriginalLength = 0;
            
            try
            {
                byte[] binArray = null;                // temporary uncompressed binary

                // first write a normal stream...                                                                    
                MemoryStream oString = new MemoryStream();

                using ( BinaryWriter binWriter = new BinaryWriter(oString) )
                {
                    // write x/y minimmum and maximum values
                    for (int i = 0; i < 4; i++)
                        binWriter.Write(bounding[i]);

                    // layer amount
                    binWriter.Write(layerCount);

                    // The layerCount written above equals the number of layers not flagged in
                    // noLayer. Empty layers are left out entirely, so the reader sees exactly that
                    // many records.
                    for ( int i = 0; i < columnLength; i++ )
                    {
                        if ( !noLayer[i] )//if a neccesary layer
                        {
                            // Write the LayerType. Instead of this a real LayerObject could be written. However, this
                            // would be almost always the same as LayerType, since LayerObject is just intensification
                            // of LayerType
                            binWriter.Write( layerNames[i] );	                                              //a unique layer name

                            // The header above holds the four bounding floats in the caller's
                            // order, then layerCount. Each layer is the name, the type number, a
                            // data tag 0/1/2 and then its records.
                            binWriter.Write( ( int )layerTypes[i] );	                                          //layer type number

                            if ( points[i] != null && points[i].Length != 0 )
                            {
                                // Point record layout: name, plot id, numeric id, x, y, column
                                // count, then the id and value pairs.
                                binWriter.Write( 0 );                                                             // data type as a normal storage; for later use
                                int pointCount = points[i].Length;
                                binWriter.Write( pointCount );                                                    // number of points

                                int IDColumnIndex = idColumnIndexes[i];
                                int plotIDColumnIndex = plotIdColumnIndexes[i];

                                for ( int j = 0; j < pointCount; j++ )
                                {
                                    ShapefileReader.SHPPoint point = points[i][j];
                                    binWriter.Write( point.Name );                                                // id of each point

                                    string plotID = "";
                                    // A negative column index means the layer has no such column.
                                    // An empty string is written, so the record size stays the
                                    // same.
                                    if (0 <= plotIDColumnIndex)
                                        plotID = encodings[i].GetString(point.ValuesRaw[plotIDColumnIndex]).Trim();
                                    binWriter.Write(plotID);

                                    // bitmap id from the id column
                                    UInt32 idata = 0;
                                    if (0 <= IDColumnIndex)
                                    {
                                        double idValue = 0d;
                                        // Invariant culture with no sign allowed. A value that
                                        // doesn't parse leaves 0, and the cast truncates, so
                                        // "1,234.9" becomes 1234.
                                        double.TryParse(encodings[i].GetString(point.ValuesRaw[IDColumnIndex]).Trim(), System.Globalization.NumberStyles.AllowDecimalPoint | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out idValue);
                                        idata = (UInt32)idValue;
                                    }
                                    binWriter.Write(idata);

                                    // coordinates of each point
                                    binWriter.Write((float)point.Point.m_X);
                                    binWriter.Write((float)point.Point.m_Y);

                                    // Column id k is paired with RecordValues[k], so RecordValues
                                    // must hold at least ColumnIds.Count entries.
                                    binWriter.Write(point.Keys.Count);

                                    for (int k = 0; k < point.Keys.Count; k++)
                                    {
                                        binWriter.Write(point.Keys[k]);
                                        // write ID value
                                        string ID = encodings[i].GetString(point.ValuesRaw[k]).Trim();
                                        binWriter.Write(ID);
                                    }
                                }
                            }
                            else if ( polyLines[i] != null && polyLines[i].Length != 0 )
                            {
                                binWriter.Write( 1 );                                                   	      // data type as a normal storage; for later use
                                binWriter.Write( polyLines[i].Length );                                           // line count
                                for ( int j = 0; j < polyLines[i].Length; j++ )
                                {
                                    ShapefileReader.LineRecord polyLine = polyLines[i][j];
                                    binWriter.Write(polyLine.Name);                                               // line id

                                    // x/y minimum /maximum of the line
                                    binWriter.Write((float)polyLine.Polyline.BoundingBox[0]);
                                    binWriter.Write((float)polyLine.Polyline.BoundingBox[1]);
                                    binWriter.Write((float)polyLine.Polyline.BoundingBox[2]);
                                    binWriter.Write((float)polyLine.Polyline.BoundingBox[3]);

                                    // Only line records carry this value, between the bounds and
                                    // the part data.
                                    binWriter.Write(polyLine.Width);

                                    WritePolyLine(binWriter, encodings[i], polyLine);
                                }

                            }
                            else if ( polygons[i] != null && polygons[i].Length != 0 )
                            {
                                binWriter.Write( 2 );                                                 // data type as a normal storage; for later use
                                binWriter.Write( polygons[i].Length );
                                
                                for ( int j = 0; j < polygons[i].Length; j++ )
                                {
                                    ShapefileReader.AreaRecord polygon = polygons[i][j];
                                    binWriter.Write(polygon.Name);                                    // area name

                                    // x/y minimum /maximum of the area
                                    binWriter.Write((float)polygon.Polygon.BoundingBox[0]);
                                    binWriter.Write((float)polygon.Polygon.BoundingBox[1]);
                                    binWriter.Write((float)polygon.Polygon.BoundingBox[2]);
                                    binWriter.Write((float)polygon.Polygon.BoundingBox[3]);

                                    WritePolygon(binWriter, encodings[i], polygon);
                                }
                            }
                        }
                    }//All is written

                    // The bounds, counts and records are all in oString now. The copy is taken
                    // before the BinaryWriter's dispose closes the stream.
                    oString.Position = 0;
                    binArray = new byte[oString.Length];                                                        //copy this file to binArray
                    oString.Read( binArray, 0, ( int )oString.Length );
                    oString.Close();                    

                    // compress the stream...
                }//binwriter


                MemoryStream compressed = new MemoryStream();
                // leaveOpen is true so the compressed data can still be read after the deflate
                // stream is closed.
                DeflateStream stream = new DeflateStream(compressed, CompressionMode.Compress, true);

                stream.Write(binArray, 0, binArray.Length);                                                 //compress binArray to compressed
                // Closing writes the final deflate block. The length read below is only complete
                // after this.
                stream.Close();

                output = new byte[compressed.Length];                                                //copy compressed to output
                compressed.Position = 0;
                compressed.Read( output, 0, ( int )compressed.Length );

                // The uncompressed length goes in the header so the reader can size its buffer
                // before inflating.
                binArrayOriginalLength = binArray.Length;
                WriteDataToFile(outFileStream, output, encodingName, binArrayOriginalLength);

                mFinalResult = ConversionResult.OK;
                mErrorMessage = "";
                
            }
            catch ( Exception e )
            {
                string caption;
                string message;
                    
                // Error mesages when writing a .SHP
                if ( e is DirectoryNotFoundException )
                {
                    // File path i not found
                    caption = "ERROR!";
                    message = "No destination for file found. Please check the file saving path.";
                    mFinalResult = ConversionResult.SHPFileNotFound;
                }
                else if ( e is PathTooLongException )
                {
                    caption = "ERROR!";
                    message = "File path is too long. Choose a shorter file path.";
                    mFinalResult =  ConversionResult.SHPFileNotFound;
                }
                else if ( e is UnauthorizedAccessException )
                {
                    // File path is found, but access is denied. Do not allow saving in Program Files folder
                    caption = "ERROR!";
                    message = "Windows denies file saving in this file destination.\nPlease select another file destination.";
                    mFinalResult = ConversionResult.SHPUnauthorizedAccess;
                }
                else
                {
                    caption = "ERROR!";
                    message = "File saving error.\nError description: " + e.Message + ".\nDo you want to select a new file location?";
                    mFinalResult = ConversionResult.SHPAccessLimited;
                }

                mErrorMessage = e.Message;

                // A retry is offered only when compression finished, so the failure came from
                // writing the file. In that case the same bytes can be saved elsewhere.
                if ( output != null && output.Length != 0 && binArrayOriginalLength > 0 )
                {
                    // if user wants retry, ...
                    bool retry = MessageBox.Show(StringTable.Get(79321) + message, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes; 

                    // Retry loop. A successful save breaks out with OK. A failed save asks again
                    // and loops. Cancelling the file dialog ends with Canceled.
                    while ( retry )
                    {
                        // open file selection dialog to select a new save file...
                        OpenFileDialog fileDialog = new OpenFileDialog();
                        if ( fileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK )
                        {
                            //try to perform a save operation, if not successful, loop will continue
                            try
                            {
                                // Each retry creates its own file. The header and data are written
                                // the same way as for the original stream.
                                Stream outFile = File.Create( fileDialog.FileName );
                                WriteDataToFile(outFile, output, encodingName, binArrayOriginalLength);
                              
                                mFinalResult = ConversionResult.OK;
                                mErrorMessage = "";                                    
                            }
                            catch( Exception e2)
                            {
                                retry = MessageBox.Show("File saving error.\nError description: " + e2.Message + ".\nDo you want to select a new file location?", "ERROR!", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes; 
                                mFinalResult =  ConversionResult.SHPAccessLimited;
                                mErrorMessage = e2.Message;
                                continue;
                            }
                            break;
                        }
                        // user canceled so quit loop
                        mFinalResult =  ConversionResult.Canceled;
                        mErrorMessage = "";
                        break;
                    }
                }
                else
                {
                    MessageBox.Show( "File saving error.\nError description: " + e.Message, "File saving error", MessageBoxButtons.OK, MessageBoxIcon.Error );
                    mFinalResult = ConversionResult.SHPFileEmpty;
                }
            }

            // Past the empty-input checks, the method returns true even when saving failed. The
            // outcome is only in mFinalResult and mErrorMessage.
            return true; // always return ok
        }

        private void WriteDataToFile(Stream outFileStream, byte[] data, string encodingName, int originalLength)
        {
            // The writer is not disposed, because disposing it would close the caller's stream.
            // Each Write goes straight to the stream, so the header comes before the raw data.
            BinaryWriter binWriter = new BinaryWriter(outFileStream);
            int version = 1;
            binWriter.Write(version);
            binWriter.Write(StringTable.Get(79696));
            binWriter.Write(encodingName);
            // File layout: int version 1, a length-prefixed marker string, the encoding name, the
            // uncompressed length, then the deflate bytes with no length of their own.
            binWriter.Write(originalLength);
            outFileStream.Write(data, 0, data.Length);
        }

        private void WritePolyLine(BinaryWriter binWriter, System.Text.Encoding encoding, ShapefileReader.LineRecord polyLine)
        {
            ShapefileReader.PolyLine shape = polyLine.Polyline;
            int partCount = shape.NumParts;

            PointDouble2D[][] parts = new PointDouble2D[partCount][];

            // Line record layout: part count, column count, each part's point count and points,
            // then the column id and value pairs.
            binWriter.Write(partCount);
            binWriter.Write(polyLine.Keys.Count);

            for (int i = 0; i < partCount; i++)
            {
                // filter each polyline...
                PointDouble2D[] points = shape.Parts[i];
                // Parts are filtered before writing, so the counts written are the filtered
                // lengths. A null part is written as count 0.
                parts[i] = FilterSamePoints(points);
            }

            for (int i = 0; i < partCount; i++)
            {
                int pointCount = 0;
                if (parts[i] != null)
                    pointCount = parts[i].Length;

                binWriter.Write(pointCount);

                for (int j = 0; j < pointCount; j++)
                {
                    binWriter.Write((float)parts[i][j].m_X);
                    binWriter.Write((float)parts[i][j].m_Y);
                }
            }

            // Column id i is paired with RecordValues[i]. The value bytes are decoded with the
            // layer encoding and trimmed.
            for (int i = 0; i < polyLine.Keys.Count; i++)
            {
                // polyline id number
                binWriter.Write(polyLine.Keys[i]);

                // write ID value
                string ID = encoding.GetString(polyLine.ValuesRaw[i]).Trim();

                binWriter.Write(ID);
            }
        }

        private void WritePolygon(BinaryWriter binWriter, System.Text.Encoding encoding, ShapefileReader.AreaRecord polygon)
        {
            ShapefileReader.Polygon shape = polygon.Polygon;
            int partCount = shape.NumParts;

            PointDouble2D[][] parts = new PointDouble2D[partCount][];
            PointDouble2D[][] triangles = new PointDouble2D[partCount][];

            // The part count goes first so the reader knows how many point lists follow.
            binWriter.Write(partCount);

            PointDouble2D center = new PointDouble2D(0, 0);
            double x = 0;
            double y = 0;
            double largestArea = double.MinValue;

            List<int> clockwiseParts = new List<int>();

            for (int i = 0; i < partCount; i++)
            {
                // bounding box of the part
                double xMin = double.MaxValue;
                double xMax = double.MinValue;
                double yMin = double.MaxValue;
                double yMax = double.MinValue;

                PointDouble2D[] points = shape.Parts[i];
                int pointCount = points.Length;

                for (int j = pointCount - 1; 0 <= j; j--)
                {
                    x = points[j].m_X;
                    y = points[j].m_Y;

                    if (x < xMin)
                        xMin = x;
                    if (y < yMin)
                        yMin = y;
                    if (xMax < x)
                        xMax = x;
                    if (yMax < y)
                        yMax = y;
                }

                // label position comes from the largest part
                if (largestArea < System.Math.Abs((xMax - xMin) * (yMax - yMin)))
                {
                    // The label comes from the part with the largest bounding box, not the largest
                    // polygon area. A part spanning 4 by 2 (box 8) wins over one spanning 3 by 2
                    // (box 6).
                    center = ChartTools.CalcPolygonCenterOfGravity(points);
                    // A centre of exactly (0,0) is taken as a failed calculation and replaced by
                    // the box centre. Example: x 2..6 and y 1..3 give (4,2). A true centroid at
                    // the origin is replaced as well.
                    if (center.m_X == 0 && center.m_Y == 0)
                        center = new PointDouble2D((xMax + xMin) / 2, (yMax + yMin) / 2);

                    largestArea = System.Math.Abs((xMax - xMin) * (yMax - yMin));
                }

                // The bounding box and label centre use the raw points. Only the stored outline
                // and the triangulation use the filtered points.
                points = FilterSamePoints(points);
                parts[i] = points;

                // Only a capacity hint: n - 2 triangles, with at least 3. The list actually
                // receives three points per triangle.
                List<PointDouble2D> partTriangles = new List<PointDouble2D>(pointCount - 2 < 3 ? 3 : pointCount - 2);
                bool clockwise = false;
                // The plain triangulation is used here, so self-crossing parts are not split first
                // and may end with fewer triangles.
                Triangulate(points, partTriangles, out clockwise);
                if (clockwise)
                    clockwiseParts.Add(i);
                triangles[i] = partTriangles.ToArray();
            }

            // Area record layout, which the reader must follow in this order: part count,
            // clockwise part count, column count, label x/y, each part's points, each part's
            // triangles, the clockwise part indices, then the column id and value pairs.
            binWriter.Write(clockwiseParts.Count);
            binWriter.Write(polygon.Keys.Count);

            // fixed label positions for some areas
            if (polygon.Name == StringTable.Get(79774))
            {
                // These names get fixed label positions instead of the computed centre. The order
                // is x then y, the same as the computed branch.
                binWriter.Write(8.5f);
                binWriter.Write(61.5f);
            }
            else if (polygon.Name == StringTable.Get(80214))
            {
                binWriter.Write(102.5f);
                binWriter.Write(20f);
            }
            else if (polygon.Name == StringTable.Get(80299))
            {
                binWriter.Write(105f);
                binWriter.Write(21.8f);
            }
            else if (polygon.Name == StringTable.Get(80313))
            {
                binWriter.Write(17f);
                binWriter.Write(45.6f);
            }
            else if (polygon.Name == StringTable.Get(80258))
            {
                binWriter.Write(34.8f);
                binWriter.Write(31.1f);
            }
            else
            {
                binWriter.Write((float)center.m_X);
                binWriter.Write((float)center.m_Y);
            }


            for (int i = 0; i < partCount; i++)
            {
                int pointCount = 0;
                if (parts[i] != null)
                    pointCount = parts[i].Length;

                binWriter.Write(pointCount);
                for (int j = 0; j < pointCount; j++)
                {
                    binWriter.Write((float)parts[i][j].m_X);
                    binWriter.Write((float)parts[i][j].m_Y);
                }
            }

            for (int i = 0; i < partCount; i++)
            {
                int vertexCount = 0;
                if (triangles[i] != null)
                    vertexCount = triangles[i].Length;
                // The count written is triangles, but three points follow for each one. Leftover
                // points beyond a multiple of three are still written after the count.
                binWriter.Write(vertexCount / 3);
                if (vertexCount / 3 != 0)
                {
                    for (int j = 0; j < vertexCount; j++)
                    {
                        binWriter.Write((float)triangles[i][j].m_X);
                        binWriter.Write((float)triangles[i][j].m_Y);
                    }
                }
            }

            for (int i = 0; i < clockwiseParts.Count; i++)
                binWriter.Write(clockwiseParts[i]);

            for (int i = 0; i < polygon.Keys.Count; i++)
            {
                // polygon id number
                binWriter.Write(polygon.Keys[i]);

                // write ID value
                string ID = encoding.GetString(polygon.ValuesRaw[i]).Trim();
                binWriter.Write(ID);
            }
        }

        private PointDouble2D[] FilterSamePoints(PointDouble2D[] points)
        {
            if (points == null)
                return null;

            int pointCount = points.Length;
            // Fewer than 3 points are returned as the same array, unfiltered.
            if (pointCount < 3)
                return points;

            PointDouble2D[] filtered = new PointDouble2D[pointCount];
            filtered[0] = points[0];
            int last = 0;
            for (int i = 1; i < pointCount; i++)
            {
                // Only consecutive duplicates are removed. A first point repeated at the end
                // stays, because it is compared only with its predecessor. Example: A,A,B,B,A
                // becomes A,B,A.
                if (filtered[last].m_X != points[i].m_X || filtered[last].m_Y != points[i].m_Y)
                {
                    last++;
                    filtered[last] = points[i];
                }
            }
            // last + 1 is the number of kept points. filtered[0] is always kept, so at least 1
            // remains.
            Array.Resize<PointDouble2D>(ref filtered, last + 1);
            return filtered;
        }

        private double CalcSignedArea(PointDouble2D[] polygon)
        {
            // get the number of points in the polygon
            int pointCount = polygon.Length;

            // sum all used points
            double sum = 0;
            // Shoelace sum starting with the closing edge from the last point to the first.
            // Example: (0,0),(1,0),(1,1),(0,1) gives sum 2 and area +1. The same points in reverse
            // give -1.
            int previous = pointCount - 1;
            int current = 0;
            while (current < pointCount)
            {
                sum += polygon[previous].m_X * polygon[current].m_Y - polygon[current].m_X * polygon[previous].m_Y;
                previous = current++;
            }

            return (sum * 0.5);
        }

        private bool IsPointInTriangle(double ax, double ay, double bx, double by, double cx, double cy, double px, double py)
        {
            // triangle edges
            double cbX = cx - bx;
            double cbY = cy - by;
            double acX = ax - cx;
            double acY = ay - cy;
            double baX = bx - ax;
            double baY = by - ay;

            // vectors to the point
            double apX = px - ax;
            double apY = py - ay;
            double bpX = px - bx;
            double bpY = py - by;
            double cpX = px - cx;
            double cpY = py - cy;

            double crossB = cbX * bpY - cbY * bpX;
            double crossA = baX * apY - baY * apX;
            double crossC = acX * cpY - acY * cpX;

            // All three cross products are tested with >= 0, so points on an edge or corner also
            // count as inside. For a positively oriented triangle this means "inside or on the
            // border".
            return (crossB >= 0 && crossC >= 0 && crossA >= 0);
        }

        private bool IsEar(PointDouble2D[] polygon, int u, int v, int w, int n, int[] indices)
        {
            double ax = polygon[indices[u]].m_X;
            double ay = polygon[indices[u]].m_Y;
            double bx = polygon[indices[v]].m_X;
            double by = polygon[indices[v]].m_Y;
            double cx = polygon[indices[w]].m_X;
            double cy = polygon[indices[w]].m_Y;

            double cross = (bx - ax) * (cy - ay) - (by - ay) * (cx - ax);
            // Below double.Epsilon means zero or negative, so collinear and reflex corners are
            // never clipped. This relies on the orientation chosen in Triangulate.
            if (double.Epsilon > cross)
                return false;

            for (int p = 0; p < n; p++)
            {
                double px = polygon[indices[p]].m_X;
                double py = polygon[indices[p]].m_Y;
                // Points equal to a corner by coordinates are skipped, so repeated corner points,
                // such as a closing point, cannot block the ear.
                if (px != ax || py != ay)
                {// not a vertex of the triangle
                    if (px != bx || py != by)
                    {//not a vertex of the triangle
                        if (px != cx || py != cy)
                        {//not a vertex of the triangle
                            if (IsPointInTriangle(ax, ay, bx, by, cx, cy, px, py))
                                return false;
                        }
                    }
                }
            }

            return true;
        }

        private bool IsEar(PointDouble2D[] polygon, LinkedListNode<int> u, LinkedListNode<int> v, LinkedListNode<int> w, LinkedList<int> vertices)
        {
            double ax = polygon[u.Value].m_X;
            double ay = polygon[u.Value].m_Y;
            double bx = polygon[v.Value].m_X;
            double by = polygon[v.Value].m_Y;
            double cx = polygon[w.Value].m_X;
            double cy = polygon[w.Value].m_Y;

            double cross = (bx - ax) * (cy - ay) - (by - ay) * (cx - ax);
            if (double.Epsilon > cross)
                return false;

            LinkedListNode<int> node = vertices.First;

            while (node != null)
            {
                double px = polygon[node.Value].m_X;
                double py = polygon[node.Value].m_Y;
                node = node.Next;

                // The node is advanced before the tests, because an early return false would
                // otherwise leave nothing to advance.
                if (px != ax || py != ay)
                {// not a vertex of the triangle
                    if (px != bx || py != by)
                    {//not a vertex of the triangle
                        if (px != cx || py != cy)
                        {//not a vertex of the triangle
                            if (IsPointInTriangle(ax, ay, bx, by, cx, cy, px, py))
                                return false;
                        }
                    }
                }
            }

            return true;
        }

        internal bool Triangulate(PointDouble2D[] polygon, List<PointDouble2D> triangles, out bool clockwise)
        {
            int pointCount = polygon.Length;
            clockwise = false;

            if (pointCount < 3)
                return false;

            int[] indices = new int[pointCount];
            int remaining, watchDog;

            LinkedList<int> vertices;
            LinkedListNode<int> u, v, w;

            // Orientation is normalised here. A positive signed area keeps the vertex order and is
            // reported as clockwise; otherwise the indices run backwards. After this, every vertex
            // that can be clipped gives a positive cross product in IsEar.
            if (0.0 < CalcSignedArea(polygon))
            {
                clockwise = true; // case: Clockwise orientation
                for (int i = 0; i < pointCount; i++)
                {
                    indices[i] = i;
                }
            }
            else
            {
                for (int i = 0; i < pointCount; i++)
                {
                    indices[i] = (pointCount - 1) - i; // Counter clock
                }
            }

            remaining = pointCount;      // remaining vertice count

            // watch dog counter
            watchDog = 2 * remaining;

            vertices = new LinkedList<int>(indices);

            u = null;
            v = vertices.Last;  //with wrap
            w = null;

            // Each pass tests one vertex. If 2 * remaining passes in a row clip no ear (for
            // example 20 passes with 10 vertices left), the loop falls into the fallback below
            // instead of spinning forever.
            while (remaining > 2)
            {
                //counter
                if (0 >= watchDog--)
                {
                    // no ear found, check what is left
                    u = vertices.First;
                    v = u.Next;
                    w = v.Next;

                    // Fallback when no ear is found. Three vertices whose first and third points
                    // coincide are a degenerate sliver, so they count as success with nothing
                    // added. Four vertices whose first and last points coincide (a closing
                    // duplicate) yield one final triangle. Any other leftover returns false, and
                    // the triangles already clipped stay in the list.
                    if (vertices.Count == 3)
                    {
                        if (polygon[u.Value].m_X == polygon[w.Value].m_X && polygon[u.Value].m_Y == polygon[w.Value].m_Y)
                            return true;
                    }
                    else if (vertices.Count == 4)
                    {
                        if (polygon[u.Value].m_X == polygon[w.Next.Value].m_X && polygon[u.Value].m_Y == polygon[w.Next.Value].m_Y)
                        {
                            triangles.Add(polygon[u.Value]);
                            triangles.Add(polygon[v.Value]);
                            triangles.Add(polygon[w.Value]);
                            return true;
                        }
                    }

                    return false;
                }

                // next three consecutive vertices
                u = v;
                // The linked list is walked as a ring. A null Next wraps to First, so the last and
                // first vertices can form a triangle.
                if (u == null)
                    u = vertices.First;
                v = u.Next;
                if (v == null)
                    v = vertices.First;
                w = v.Next;
                if (w == null)
                    w = vertices.First;

                if (IsEar(polygon, u, v, w, vertices))
                {// Clip the ear
                    triangles.Add(polygon[u.Value]);
                    triangles.Add(polygon[v.Value]);
                    triangles.Add(polygon[w.Value]);

                    vertices.Remove(v);
                    remaining--;
                    watchDog = 2 * remaining; // Reset the counter
                    // The 5000000 threshold is in ticks of 100 ns, so progress is raised at most
                    // about every 0.5 s. The counter is the total number of ears clipped since
                    // Encoder reset it.
                    mConversionCounter++;

                    // update progress every half second
                    if (mStartTick + 5000000 <= DateTime.Now.Ticks && ConversionStateChanged != null)
                    {
                        ConversionStateChangedEventArgs args = new ConversionStateChangedEventArgs();
                        args.ConversionCounter = mConversionCounter;
                        args.Progress = ConversionProgress.Running;
                        ConversionStateChanged(this, args);
                        mStartTick = DateTime.Now.Ticks;
                    }

                    // The cursor steps back to u, so the next pass tests u's vertex again with its
                    // new neighbour after v was removed.
                    v = u;
                }
            }

            return true;
        }

        internal bool Triangulate(PointDouble2D[] polygon, List<PointDouble2D> triangles, out bool clockwise, bool complex)
        {
            if (complex)
            {//we need complex approach now...

                //lets find segment intersects
                LinkedList<LinkedList<PointDouble2D>> polygons = new LinkedList<LinkedList<PointDouble2D>>();
                LinkedList<PointDouble2D> outline = new LinkedList<PointDouble2D>(polygon);

                polygons.AddLast(outline);
                // The first point is appended to close the ring, so the segment back to the start
                // is also tested for crossings.
                outline.AddLast(outline.First.Value);

                LinkedListNode<PointDouble2D> segmentStart = outline.First;
                LinkedListNode<PointDouble2D> segmentEnd = segmentStart.Next;
                while (segmentEnd != null)
                {
                    // The other segment starts after segmentEnd, so the neighbouring segment that
                    // shares an endpoint is never tested.
                    LinkedListNode<PointDouble2D> otherStart = segmentEnd.Next;
                    LinkedListNode<PointDouble2D> otherEnd = otherStart != null ? otherStart.Next : null;

                    while (otherEnd != null)
                    {
                        PointDouble2D intersection;

                        if (MathRoutines.CalcTwoLinesIntersection(segmentStart.Value, segmentEnd.Value, otherStart.Value, otherEnd.Value, out intersection))
                        {//they cross
                            // An intersection is inserted only when it is not already an endpoint.
                            // The current segment is then shortened to end at the new vertex, and
                            // testing continues with that shorter segment.
                            if (!ConversionTools.PointsEqual(segmentStart.Value, intersection) && !ConversionTools.PointsEqual(segmentEnd.Value, intersection))
                            {
                                outline.AddAfter(segmentStart, intersection);
                                segmentEnd = segmentStart.Next;//one after intersection node
                            }

                            // The same point goes into the other segment, so both crossing edges
                            // share an identical vertex for the loop split below.
                            if (!ConversionTools.PointsEqual(otherStart.Value, intersection) && !ConversionTools.PointsEqual(otherEnd.Value, intersection))
                            {
                                outline.AddAfter(otherStart, intersection);
                            }
                        }
                        otherStart = otherEnd;
                        otherEnd = otherStart.Next;
                    }

                    segmentStart = segmentEnd;
                    segmentEnd = segmentStart.Next;
                }

                //we've added vertices where segments intersect
                //lets get inner hulls now

                LinkedList<LinkedList<PointDouble2D>> innerHulls = new LinkedList<LinkedList<PointDouble2D>>();
                do
                {
                    LinkedList<PointDouble2D> hull = new LinkedList<PointDouble2D>();
                    innerHulls.AddLast(hull);

                    //try the first hull...
                    LinkedListNode<PointDouble2D> node = polygons.First.Value.First;

                    // Every loop found below is queued in hulls. The outer do loop runs until each
                    // queued loop has become its own hull.
                    polygons.RemoveFirst();

                    while (node != null)
                    {
                        LinkedListNode<PointDouble2D> match = node.Next;

                        // find match...
                        while (match != null)
                        {
                            PointDouble2D point = node.Value;

                            // A repeated point marks a closed sub-loop. Points from node up to
                            // before the repeat are moved into a new queued loop, and node jumps
                            // to the repeat, so the current hull keeps one copy.
                            if (point.Equals(match.Value))
                            {
                                LinkedList<PointDouble2D> loop = new LinkedList<PointDouble2D>();
                                polygons.AddLast(loop);

                                do
                                {
                                    loop.AddLast(node.Value);
                                    node = node.Next;
                                    point = node.Value;
                                } while (!point.Equals(match.Value));
                            } // duplicate found
                            match = match.Next;
                        }

                        hull.AddLast(node.Value);
                        node = node.Next;
                    }
                } while (polygons.Count > 0);

                //lets split areas and triangulate separately
                bool result = true;
                // Clockwise is reported only if every hull is clockwise. The result is false if
                // any hull fails, and the triangles of all hulls are still added.
                clockwise = true;

                foreach (LinkedList<PointDouble2D> innerHull in innerHulls)
                {
                    PointDouble2D[] hullPoints = new PointDouble2D[innerHull.Count];

                    innerHull.CopyTo(hullPoints, 0);
                    List<PointDouble2D> hullTriangles = new List<PointDouble2D>();
                    bool hullClockwise = false;
                    result &= Triangulate(hullPoints, hullTriangles, out hullClockwise);
                    clockwise = clockwise & hullClockwise;
                    triangles.AddRange(hullTriangles);
                }

                return result;
            }

            return Triangulate(polygon, triangles, out clockwise);
        }
        #endregion
        #endregion
    }// end class...
}
