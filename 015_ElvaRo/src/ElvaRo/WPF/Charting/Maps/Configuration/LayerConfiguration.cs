/*
 * Holds one map layer's file name, name, layer type, text encoding (UTF-8 by default) and item
 * configuration, all set by other code.
 */
using System.Text;

namespace ElvaRo.WPF.Charting.Maps.Configuration {
  #region LayerConfiguration

  class LayerConfiguration {
    internal string m_strFilename = null;
    internal string m_strName = null;
    internal MapLayer.LayerType m_layerType = MapLayer.LayerType.Other; 
    internal Encoding m_encoding = System.Text.UTF8Encoding.UTF8;

    internal ItemConfigurationBase m_layerData = null;

    public LayerConfiguration() {}
    
  }

  #endregion

  
  }
