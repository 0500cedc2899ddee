// PointConfiguration: joined from 016_ElvaRo/src/WPF/BindableCharting/Maps/Configuration/PointConfiguration.cs (first commit; no 017/018 file declares it), with this flavour's namespace: the shape-file import's configuration
// (017 Maps/MapConverter reads it from the definition XML, 018 Maps/ShapeFileReader.ReadCachedShp rebuilds the layers from it).
using System.Xml;

namespace ElvaRo.WPF.ChartingMVVM.Maps.Configuration
{
    /// <summary>
    /// Point item settings: a color and the name and field indices.
    /// </summary>
    internal class PointConfiguration : ItemConfigurationBase
    {

        internal int m_iColor = -1;

        public PointConfiguration()
        {
        }

        /// <summary>
        /// color must come before namefield; the reader is closed afterwards.
        /// </summary>
        internal void ReadFromXml(XmlReader xml)
        {
            m_iColor = ReadXmlNodeValueAsInt(xml, "color");
            m_iNameFieldIndex = ReadXmlNodeValueAsInt(xml, "namefield");
            ReadFields(xml);
            xml.Close();
        }
    }
}
