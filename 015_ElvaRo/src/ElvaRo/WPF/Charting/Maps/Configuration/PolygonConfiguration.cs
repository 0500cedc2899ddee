/*
 * Reads a polygon layer's name, population, two fill color and border color indexes from XML, then
 * its field list.
 */
using System.Xml;

namespace ElvaRo.WPF.Charting.Maps.Configuration {
  class PolygonConfiguration : ItemConfigurationBase {

    internal int m_iPopulationFieldIndex = -1;
    internal int m_iColor1 = -1;
    internal int m_iColor2 = -1;
    internal int m_iBorderColor = -1;
    
    public PolygonConfiguration() {}

    /// <summary>
    /// The five elements must come in this order because each read only seeks forward, and the
    /// reader is closed afterwards.
    /// </summary>
    internal void ReadFromXml(XmlReader xml) {
      m_iNameFieldIndex = ReadXmlNodeValueAsInt( xml, "namefield");
      m_iPopulationFieldIndex = ReadXmlNodeValueAsInt(xml, "populationfield");
      m_iColor1 = ReadXmlNodeValueAsInt(xml, "color1");
      m_iColor2 = ReadXmlNodeValueAsInt(xml, "color2");
      m_iBorderColor = ReadXmlNodeValueAsInt(xml, "bordercolor");
      ReadFields(xml);
      xml.Close();
    }
  }
}
