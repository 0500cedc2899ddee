/*
 * Holds tile, layer and provider settings, and fills the tile settings from XML. TileInfoBase
 * supplies forward-only readers for a single int or string element and for a subdomain list. Each
 * subclass's LoadXMLInfo reads its own fields in a fixed order and then closes the reader. Numeric
 * fields that are not read keep -1.
 */
using System.Collections.Generic;
using System.Text;
using System.Xml;

namespace ElvaRo.WPF.ChartingMVVM.Maps
{
    internal class TileInfoBase
    {
        internal int imageWidth = -1;
        internal List<int> _subdomains = new List<int>();

        public TileInfoBase()
        {
        }

        /// <summary>
        /// ReadToFollowing only moves forward, so callers must request elements in document order;
        /// an element the reader has already passed is not found again.
        /// </summary>
        protected int GetInt(XmlReader reader, string elementName)
        {
            reader.ReadToFollowing(elementName);
            return reader.ReadElementContentAsInt();
        }

        protected string GetString(XmlReader reader, string elementName)
        {
            reader.ReadToFollowing(elementName);
            return reader.ReadElementContentAsString();
        }

        /// <summary>
        /// Reads a first "string" element, then "subdomain1", "subdomain2" and so on inside the
        /// Subdomains subtree, parsing each as an int. The loop ends when the next name is not
        /// found, because the subtree reader then leaves the Element state. Without a Subdomains
        /// element the list is unchanged.
        /// </summary>
        protected void GetSubdomains(XmlReader reader)
        {
            XmlReader node;

            reader.ReadToFollowing("Subdomains");
            if (reader.NodeType == XmlNodeType.Element)
            {
                node = reader.ReadSubtree();
                int index = 1;
                node.ReadToFollowing("string");
                while (node.NodeType == XmlNodeType.Element)
                {
                    this._subdomains.Add(node.ReadElementContentAsInt());
                    string xml = "subdomain" + index.ToString();
                    node.ReadToFollowing(xml);
                    index += 1;
                }
                node.Close();
            }
        }
    }

    internal class LayerInfo
    {
        internal string m_layerName;
        internal string m_layerUrl;
        internal TileInfoBase m_tileInfo;
        internal MapLayer.LayerType m_layerType = MapLayer.LayerType.Other;
        internal Encoding m_encoding = Encoding.UTF8;

        public LayerInfo()
        {
        }
    }

    internal class TileInfo : TileInfoBase
    {
        internal int imageHeight = -1;
        internal int ZoomLevel = -1;
        internal int zoomMax = -1;
        internal int zoomMin = -1;

        public TileInfo()
        {
        }

        /// <summary>
        /// Reads ImageHeight, ImageWidth, ZoomMax and ZoomMin in that order; ZoomLevel is not read
        /// here. The reader is closed afterwards, so the caller cannot use it further.
        /// </summary>
        internal void LoadXMLInfo(XmlReader reader)
        {
            imageHeight = GetInt(reader, "ImageHeight");
            imageWidth = GetInt(reader, "ImageWidth");
            zoomMax = GetInt(reader, "ZoomMax");
            zoomMin = GetInt(reader, "ZoomMin");
            GetSubdomains(reader);
            reader.Close();
        }
    }

    internal class ProviderInfo
    {
        internal string m_providerName;
        internal string m_providerUrl;
        internal int m_zoomMin = -1;
        internal int m_zoomMax = -1;
        internal List<LayerInfo> m_layers = new List<LayerInfo>();

        public ProviderInfo()
        {
        }
    }

    internal class SimpleTileInfo : TileInfoBase
    {
        internal int imageHeight = -1;

        public SimpleTileInfo()
        {
        }

        internal void LoadXMLInfo(XmlReader reader)
        {
            imageHeight = GetInt(reader, "ImageHeight");
            imageWidth = GetInt(reader, "ImageWidth");
            GetSubdomains(reader);
            reader.Close();
        }
    }

    internal class ExtendedTileInfo : TileInfoBase
    {
        internal int ZoomLevel = -1;
        internal int tileWidth = -1;
        internal int tileHeight = -1;
        internal int levelCount = -1;

        public ExtendedTileInfo()
        {
        }

        /// <summary>
        /// ImageHeight is not read for this type. The order ImageWidth, ZoomLevel, TileWidth,
        /// TileHeight, LevelCount must match the XML.
        /// </summary>
        internal void LoadXMLInfo(XmlReader reader)
        {
            imageWidth = GetInt(reader, "ImageWidth");
            ZoomLevel = GetInt(reader, "ZoomLevel");
            tileWidth = GetInt(reader, "TileWidth");
            tileHeight = GetInt(reader, "TileHeight");
            levelCount = GetInt(reader, "LevelCount");
            GetSubdomains(reader);
            reader.Close();
        }
    }
}
