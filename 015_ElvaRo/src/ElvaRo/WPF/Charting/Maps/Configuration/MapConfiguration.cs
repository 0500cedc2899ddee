/*
 * Holds a map's file name, description, version, base layer index (-1 until set) and its list of
 * layer configurations.
 */
using System.Collections.Generic;

namespace ElvaRo.WPF.Charting.Maps.Configuration {
  class MapConfiguration
  {
    internal string m_strFileName;
    internal string m_strDescription;
    internal int m_iVersion = -1;
    internal int m_iBaseLayerIndex = -1;

    internal List<LayerConfiguration> m_listLayers = new List<LayerConfiguration>();

    public MapConfiguration() {}
  }
}
