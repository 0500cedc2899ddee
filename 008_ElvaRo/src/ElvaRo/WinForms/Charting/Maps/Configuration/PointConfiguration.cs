// PointConfiguration: joined from 016_ElvaRo/src/WPF/BindableCharting/Maps/Configuration/PointConfiguration.cs (the 016 flavour's copy; 008 holds none, 011's ShapeFileReader.cs is a rewrite on types no part declares) for MapConverter's shape-file conversion.
using System.Xml;

namespace ElvaRo.WinForms.Charting.Maps.Configuration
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
