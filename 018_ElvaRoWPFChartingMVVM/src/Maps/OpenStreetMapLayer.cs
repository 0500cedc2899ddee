/*
 * Holds map server settings. A list entry has a name, a description, retry and timeout limits (-1
 * when unset) and its server entries. Each server entry has a URL template, an image format, a
 * BingMapInfo, a layer type that defaults to Other, and UTF-8 encoding.
 */
using System.Collections.Generic;
using System.Text;
using System.Windows;

namespace ElvaRo.WPF.ChartingMVVM.Maps
{
   internal class OpenStreetMapServerInfo
   {
      internal string m_sURLTemplate, m_sImageFormat;
      internal BingMapInfo m_mapInfo;
      internal MapLayer.LayerType m_enumLayerType = MapLayer.LayerType.Other;
      internal Encoding m_encoding = Encoding.UTF8;
      public OpenStreetMapServerInfo()
      {
      }
   }
   internal class OpenStreetMapServerListInfo
   {
      internal string m_sName, m_sDescription;
      internal int m_iMaxTileRetries = -1;
      internal int m_iRequestTimeout = -1;
      internal List<OpenStreetMapServerInfo> m_listInfos = new List<OpenStreetMapServerInfo>();
      public OpenStreetMapServerListInfo()
      {
      }
   }
}
