// LineConfiguration: the shape-file import's configuration (Maps/MapConverter reads it from the definition XML,
// Maps/ShapeFileReader.ReadCachedShp rebuilds the layers from it).
using System.Xml;

namespace ElvaRo.WPF.ChartingMVVM.Maps.Configuration
{
    /// <summary>
    /// Line item settings. -1 marks a value that was not read.
    /// </summary>
    internal class LineConfiguration : ItemConfigurationBase
    {

        internal int m_iColor = -1;

        internal int m_iPopulationFieldIndex = -1;

        internal int m_iCountryFieldIndex = -1;

        internal int m_iLineStrokeWidthField = -1;

        public LineConfiguration()
        {
        }

        /// <summary>
        /// Elements must appear in this order; the reader is closed at the end, so it cannot be
        /// used after this call.
        /// </summary>
        internal void ReadFromXml(XmlReader xml)
        {
            m_iColor = ReadXmlNodeValueAsInt(xml, "color");
            m_iNameFieldIndex = ReadXmlNodeValueAsInt(xml, "namefield");
            m_iCountryFieldIndex = ReadXmlNodeValueAsInt(xml, "countryfield");
            m_iLineStrokeWidthField = ReadXmlNodeValueAsInt(xml, "linestrokewidth");
            ReadFields(xml);
            xml.Close();
        }
    }
}
