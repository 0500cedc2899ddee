// GetProcessorCountFromAffinity (Maps/TileLayer.TileFetching.cs:867, the tile loader count) and the flag
// m_bAllowBitmapSaveOnSVG, read by Maps/TileLayer.TileFetching.cs:2009 and RenderingEngines/Gdi/RenderDeviceGDIPlus.ArrowsAndTextures.cs:292.
using System.Diagnostics;

namespace ElvaRo.WPF.Charting
{
    public sealed partial class LightningChart
    {
        // Whether bitmaps (map tiles, bitmap fills) may be written into an SVG export.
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
