// GetLayerLineStyle, written from its caller DrawRegionGDI (LightningChart.31) after the Direct3D twin DrawRegion (LanneRen.19), which
// chooses a region border's line style inline: a region layer drawn with DrawStyle.Options takes the shared style of its layer type
// (lake, land, other options); with DrawStyle.Individual the region's own m_lineStyleBorder, and the GDI pass then draws the region's
// borders itself.
using ElvaRo.WPF.BindableCharting.Maps;
using Region = ElvaRo.WPF.BindableCharting.Maps.Region;

namespace ElvaRo.WPF.BindableCharting
{
    public sealed partial class LightningChart
    {
        private static void GetLayerLineStyle(Map map, Region region, MapLayer layer, ref bool bIndividualLineStyle, ref LineStyle lineStyle)
        {
            RegionLayer regionLayer = layer as RegionLayer;
            if (regionLayer == null)
            {
                return;
            }
            if (regionLayer.m_lineDrawStyle == Map.DrawStyle.Options)
            {
                switch (layer.m_layerType)
                {
                    case MapLayer.LayerType.Lake:
                        lineStyle = map.m_lakeOptions.m_lineStyle;
                        break;
                    case MapLayer.LayerType.Land:
                        lineStyle = map.m_landOptions.m_lineStyle;
                        break;
                    case MapLayer.LayerType.Other:
                        lineStyle = map.m_otherOptions.m_lineStyle;
                        break;
                }
            }
            else if (regionLayer.m_lineDrawStyle == Map.DrawStyle.Individual)
            {
                bIndividualLineStyle = true;
                lineStyle = region.m_lineStyleBorder;
            }
        }
    }
}
