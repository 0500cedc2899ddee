/*
 * Reads a map data source's settings from XML into parser objects. Each parser subclass reads a
 * fixed series of named integer elements, then a numbered list of parameter values, and closes the
 * reader it was given. SourceInfo ties one source's links, layer type and text encoding to its
 * parser, and SourceGroup collects sources that share a name and image size. XmlReader only moves
 * forward, so each ParseSourceParameters must read its elements in the order they appear in the
 * document.
 */
using System.Collections.Generic;
using System.Text;
using System.Xml;

namespace ElvaRo.WinForms.Charting.Maps
{
    class SourceParser
    {
        /// <summary>
        /// Stays -1 until a ParseSourceParameters call reads it.
        /// </summary>
        internal int DefaultParameterIndex = -1;
        /// <summary>
        /// Filled by ReadParameters in document order and never cleared, so a second call appends
        /// to the earlier values.
        /// </summary>
        internal List<int> Parameters = new List<int>();

        public SourceParser()
        { }

        /// <summary>
        /// ReadToFollowing moves forward to the next element with this name. If there is none, the
        /// reader ends at end of file and ReadElementContentAsInt throws, because it needs an
        /// element.
        /// </summary>
        protected int ReadInt(XmlReader reader, string name)
        {
            reader.ReadToFollowing(name);
            return reader.ReadElementContentAsInt();
        }

        protected string ReadString(XmlReader reader, string name)
        {
            reader.ReadToFollowing(name);
            return reader.ReadElementContentAsString();
        }

        /// <summary>
        /// Reads the first value element under one name, then elements named by a prefix plus 1, 2,
        /// 3 and so on. The loop stops at the first missing number, so elements for the first name,
        /// prefix1 and prefix3 yield two values.
        /// </summary>
        protected void ReadParameters(XmlReader reader)
        {
            reader.ReadToFollowing(StringTable.Get(33003));
            if (reader.NodeType == XmlNodeType.Element)
            {
                XmlReader inner = reader.ReadSubtree();

                int count = 1;
                inner.ReadToFollowing(StringTable.Get(33694));
                while (inner.NodeType == XmlNodeType.Element)
                {
                    int ui = inner.ReadElementContentAsInt();

                    Parameters.Add(ui);

                    string next = StringTable.Get(33693) + count.ToString();
                    inner.ReadToFollowing(next);
                    count++;
                }
                // Closing the subtree reader leaves the outer reader on the end of the parameters
                // element.
                inner.Close();
            }
        }


    };

    class SourceInfo
    {
        internal string InformationURL;
        internal string LegendURL;
        internal SourceParser Parser;
        internal MapLayer.LayerType LayerType = MapLayer.LayerType.Other;
        internal Encoding TextEncoding = Encoding.UTF8;

        public SourceInfo()
        {

        }
    };

    class NWSSourceParser : SourceParser
    {

        internal int RadarStationLocationW = -1;
        internal int RadarStationLocationH = -1;
        internal int MaximumRange = -1;
        internal int RainbowOrigin = -1;

        public NWSSourceParser()
        {

        }

        /// <summary>
        /// Reads four integers in the order shown, then the parameter list, and closes the reader,
        /// so the caller cannot read from it afterwards.
        /// </summary>
        internal void ParseSourceParameters(XmlReader reader)
        {
            RadarStationLocationW = ReadInt(reader, StringTable.Get(33667));
            DefaultParameterIndex = ReadInt(reader, StringTable.Get(33669));
            MaximumRange = ReadInt(reader, StringTable.Get(33779));
            RainbowOrigin = ReadInt(reader, StringTable.Get(33545));
            ReadParameters(reader);
            reader.Close();
        }
    };

    class SourceGroup
    {
        internal string Name;
        internal string Description;
        internal int ImageWidth = -1;
        internal int ImageHeight = -1;
        internal List<SourceInfo> Sources = new List<SourceInfo>();

        public SourceGroup()
        {

        }
    };

    class KSatSourceParser : SourceParser
    {

        internal int RenderEveryNrImage = -1;


        public KSatSourceParser()
        {

        }

        internal void ParseSourceParameters(XmlReader reader)
        {
            RenderEveryNrImage = ReadInt(reader, StringTable.Get(33455));
            DefaultParameterIndex = ReadInt(reader, StringTable.Get(33425));
            ReadParameters(reader);
            reader.Close();
        }
    };


    class BuyKSatSourceParser : SourceParser
    {
        // Reserved for internal use
        internal int LowResRadarStationLocationW = -1;
        internal int LowResRadarStationLocationH = -1;
        internal int HighResRadarStationLocationW = -1;
        internal int HighResRadarStationLocationH = -1;

        public BuyKSatSourceParser()
        {

        }

        /// <summary>
        /// Here the default index is read first, so its element must come before the four station
        /// locations in the XML.
        /// </summary>
        internal void ParseSourceParameters(XmlReader reader)
        {

            DefaultParameterIndex = ReadInt(reader, StringTable.Get(33439));
            LowResRadarStationLocationW = ReadInt(reader, StringTable.Get(33413));
            LowResRadarStationLocationH = ReadInt(reader, StringTable.Get(33525));
            HighResRadarStationLocationW = ReadInt(reader, StringTable.Get(33532));
            HighResRadarStationLocationH = ReadInt(reader, StringTable.Get(33511));
            ReadParameters(reader);
            reader.Close();
        }
    };

}
