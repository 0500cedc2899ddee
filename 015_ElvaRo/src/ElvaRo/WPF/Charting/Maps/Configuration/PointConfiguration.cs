/*
 * Reads a point layer's color and name field indexes from XML, then its field list, in that order,
 * and closes the reader when done.
 */
using System.Xml;

namespace ElvaRo.WPF.Charting.Maps.Configuration {
  #region PointConfiguration

  class PointConfiguration : ItemConfigurationBase
  {
    internal int m_iColor = -1;

    public PointConfiguration() {}

    internal void ReadFromXml(XmlReader xml) {
      // add morph field
      m_iColor = ReadXmlNodeValueAsInt(xml, "color" );
      // other fields
      m_iNameFieldIndex = ReadXmlNodeValueAsInt( xml, "namefield");
      ReadFields(xml);
      xml.Close();
    }
  }

  #endregion
}
