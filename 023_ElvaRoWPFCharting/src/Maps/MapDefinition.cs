/*
 * Describes a map by name, description, a level range that stays -1 until set, and an ordered list
 * of layers that starts empty, never null.
 */
using System.Collections.Generic;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Maps;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace ElvaRo.WPF.Charting.Maps
{
    class MapDefinition
    {
        internal string m_strName;
        internal string m_strDescription;
        internal int m_iMinLevel = -1;
        internal int m_iMaxLevel = -1;
        internal List<MapLayerInfo> m_listLayers = new List<MapLayerInfo>();
        public MapDefinition()
        {
        }
    }
}
