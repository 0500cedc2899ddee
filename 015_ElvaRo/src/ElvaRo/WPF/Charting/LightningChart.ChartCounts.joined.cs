// 015 join: GetProcessorCountFromAffinity from 016_ElvaRo/src/WPF/BindableCharting/
// LightningChart.ChartCounts.cs (the Bindable team's join of 018_ElvaRoWPFChartingMVVM/src/LanneRen.cs:651-720), the one member
// 015's callers use (Maps/TileLayer.joined.cs:867, the tile loader count), and the flag m_bAllowBitmapSaveOnSVG (016
// LightningChart.Fields.cs:115), read by Maps/TileLayer.joined.cs:2009 and RenderingEngines/Gdi/RenderDeviceGDIPlus.6.cs:292.
using System.Diagnostics;

namespace ElvaRo.WPF.Charting
{
    public sealed partial class LightningChart
    {
        // Whether bitmaps (map tiles, bitmap fills) may be written into an SVG export (016 LightningChart.Fields.cs:115).
        internal bool m_bAllowBitmapSaveOnSVG;

        internal static int GetProcessorCountFromAffinity()
        {
            // Counts the set bits of the process affinity mask, one per processor the process may
            // run on. For example, a mask of 0b1011 gives 3. A zero mask gives 0.
            int iCount = 0;
            using (Process process = Process.GetCurrentProcess())
            {
                ulong mask = (ulong)process.ProcessorAffinity.ToInt64();
                while (mask > 0)
                {
                    if ((mask & 1) != 0)
                        iCount++;
                    mask = mask >> 1;
                }
            }
            return iCount;
        }
    }
}
