// MapConfiguration: the shape-file import's configuration (Maps/MapConverter reads it from the definition XML,
// Maps/ShapeFileReader.ReadCachedShp rebuilds the layers from it).
using System.Collections.Generic;

namespace ElvaRo.WPF.ChartingMVVM.Maps.Configuration
{
    /// <summary>
    /// Map settings with its list of layers. Version and base layer index stay -1 until set.
    /// </summary>
    internal class MapConfiguration
    {
        internal string m_strFileName;
        internal string m_strDescription;

        internal int m_iVersion = -1;
        internal int m_iBaseLayerIndex = -1;

        internal List<LayerConfiguration> m_listLayers = new List<LayerConfiguration>();


        public MapConfiguration()
        {
        }
    }
}
