// GetLayerLineStyle (DrawRegionGDI's helper, LightningChart.MapsGdi): the flag tells whether border lines are shown (the
// layer type's options or the line layer's draw style), the style is the options style or, with DrawStyle.Individual,
// the region's own border style.
using ElvaRo.WPF.BindableCharting.Maps;
using Region = ElvaRo.WPF.BindableCharting.Maps.Region;

namespace ElvaRo.WPF.BindableCharting
{
    public sealed partial class LightningChart
    {
        /// <summary>
        /// Checks if layer type is Region, Land, Lake etc.. Checks also what are the drawing settings of those.
        /// </summary>
        /// <param name="map">Map that holds the layer options.</param>
        /// <param name="region">Region whose own border line is used with individual drawing.</param>
        /// <param name="layer">Layer of the region.</param>
        /// <param name="bShowLine">Should we be drawing region border lines?</param>
        /// <param name="lineStyle">Region border line settings.</param>
        private static void GetLayerLineStyle(Map map, Region region, MapLayer layer, ref bool bShowLine, ref LineStyle lineStyle)
        {
            if (layer != null)
            {
                switch (layer.m_layerType)
                {
                    case MapLayer.LayerType.Lake:
                        // For lakes and lands, showing the line depends on the layer options,
                        // while the line's style depends on the layer's draw style. The casts
                        // assume these layer types are always RegionLayer.
                        bShowLine = map.m_lakeOptions.m_bShowLine;
                        {
                            if (((RegionLayer)(layer)).m_lineDrawStyle == Map.DrawStyle.Options)
                            {
                                lineStyle = map.m_lakeOptions.m_lineStyle;
                            }
                        }
                        break;
                    case MapLayer.LayerType.Land:
                        bShowLine = map.m_landOptions.m_bShowLine;
                        {
                            if (((RegionLayer)(layer)).m_lineDrawStyle == Map.DrawStyle.Options)
                            {
                                lineStyle = map.m_landOptions.m_lineStyle;
                            }
                        }
                        break;
                    case MapLayer.LayerType.River:
                        // Rivers and roads are shown whenever their draw style is anything but
                        // Off. The casts assume a LineLayer.
                        bShowLine = ((LineLayer)(layer)).m_lineDrawStyle != Map.DrawStyle.Off;
                        {
                            if (((LineLayer)(layer)).m_lineDrawStyle == Map.DrawStyle.Options)
                            {
                                lineStyle = map.m_riverOptions.m_lineStyle;
                            }
                        }
                        break;
                    case MapLayer.LayerType.Road:
                        bShowLine = ((LineLayer)(layer)).m_lineDrawStyle != Map.DrawStyle.Off;
                        {
                            if (((LineLayer)(layer)).m_lineDrawStyle == Map.DrawStyle.Options)
                            {
                                lineStyle = map.m_roadOptions.m_lineStyle;
                            }
                        }
                        break;
                    case MapLayer.LayerType.Other:
                        bShowLine = map.m_otherOptions.m_bShowLine;
                        if (layer is LineLayer && ((LineLayer)(layer)).m_lineDrawStyle == Map.DrawStyle.Options)
                        {
                            lineStyle = map.m_otherOptions.m_lineStyle;
                        }
                        else if (layer is RegionLayer && ((RegionLayer)(layer)).m_lineDrawStyle == Map.DrawStyle.Options)
                        {
                            lineStyle = map.m_otherOptions.m_lineStyle;
                        }
                        break;
                    default:
                        break;
                }
            }
            var lineLayer = layer as LineLayer;
            var regionLayer = layer as RegionLayer;
            // Individual draw style overrides any style chosen above with the region's own border
            // style. This applies to every layer type.
            if (lineLayer != null && lineLayer.m_lineDrawStyle == Map.DrawStyle.Individual)
            {
                lineStyle = region.m_lineStyleBorder;
            }
            else if (regionLayer != null && regionLayer.m_lineDrawStyle == Map.DrawStyle.Individual)
            {
                lineStyle = region.m_lineStyleBorder;
            }
        }
    }
}
