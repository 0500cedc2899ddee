/*
 * Reads a line layer's color, name, country and stroke-width field indexes from XML, then its
 * field list.
 */
using System.Xml;

namespace ElvaRo.WPF.Charting.Maps.Configuration {
  class LineConfiguration : ItemConfigurationBase
  {
    internal int m_iColor = -1;
    internal int m_iPopulationFieldIndex = -1;
    internal int m_iCountryFieldIndex = -1;
    internal int m_iLineStrokeWidthField = -1;

    public LineConfiguration() {}

    /// <summary>
    /// The elements must appear in this order because each read only moves forward, and the reader
    /// is closed afterwards.
    /// </summary>
    internal void ReadFromXml(XmlReader xml) {
      // add fill field
      m_iColor = ReadXmlNodeValueAsInt(xml, "color" );
      // other fields
      m_iNameFieldIndex = ReadXmlNodeValueAsInt( xml, "namefield");
      m_iCountryFieldIndex = ReadXmlNodeValueAsInt(xml, "countryfield");
      m_iLineStrokeWidthField = ReadXmlNodeValueAsInt(xml, "linestrokewidth");
      ReadFields(xml);
      xml.Close();
    }
  }
}
