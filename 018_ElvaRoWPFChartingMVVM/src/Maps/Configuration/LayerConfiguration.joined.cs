// LayerConfiguration: joined from 016_ElvaRo/src/WPF/BindableCharting/Maps/Configuration/LayerConfiguration.cs (first commit; no 017/018 file declares it), with this flavour's namespace: the shape-file import's configuration
// (017 Maps/MapConverter reads it from the definition XML, 018 Maps/ShapeFileReader.ReadCachedShp rebuilds the layers from it).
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
