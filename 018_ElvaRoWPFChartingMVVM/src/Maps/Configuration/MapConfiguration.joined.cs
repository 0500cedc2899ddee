// MapConfiguration: joined from 016_ElvaRo/src/WPF/BindableCharting/Maps/Configuration/MapConfiguration.cs (first commit; no 017/018 file declares it), with this flavour's namespace: the shape-file import's configuration
// (017 Maps/MapConverter reads it from the definition XML, 018 Maps/ShapeFileReader.ReadCachedShp rebuilds the layers from it).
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
