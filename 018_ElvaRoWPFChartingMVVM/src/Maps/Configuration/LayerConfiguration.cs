// LayerConfiguration: the shape-file import's configuration (Maps/MapConverter reads it from the definition XML,
// Maps/ShapeFileReader.ReadCachedShp rebuilds the layers from it).
using System.Text;

namespace ElvaRo.WPF.ChartingMVVM.Maps.Configuration
{
    /// <summary>
    /// Settings of one map layer: its file, name, layer type and the text encoding used to read it,
    /// UTF-8 by default.
    /// </summary>
    internal class LayerConfiguration
    {
        internal string m_strFilename;
        internal string m_strName;
        internal ItemConfigurationBase m_layerData;

        internal MapLayer.LayerType m_layerType = MapLayer.LayerType.Other;

        internal Encoding m_encoding = Encoding.UTF8;

        #region Constructors
        public LayerConfiguration()
        {
        }
        #endregion
    }
}
