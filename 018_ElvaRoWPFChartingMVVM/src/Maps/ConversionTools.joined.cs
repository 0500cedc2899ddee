// ConversionTools: joined from 008_ElvaRo/src/ElvaRo/WinForms/Charting/Maps/ConversionTools.cs (written there from its callers; declared in no first commit), with this flavour's namespace, for the same
// caller: 017 Maps/MapConverter (its shape-file conversion), which this flavour's Map.ImportNewLayer starts.
// ConversionTools: written from its callers (MapConverter, joined from 017, calls it; declared in no part): only the two members they use.
using System.IO;

namespace ElvaRo.WPF.ChartingMVVM.Maps
{
    internal static class ConversionTools
    {
        /// <summary>
        /// Closes the stream if there is one; a close that fails leaves nothing more to release.
        /// </summary>
        internal static void SafeClose(Stream stream)
        {
            if (stream == null)
                return;
            try
            {
                stream.Close();
            }
            catch (IOException)
            {
            }
        }

        /// <summary>
        /// True when both points lie at the same position.
        /// </summary>
        internal static bool PointsEqual(PointDouble2D a, PointDouble2D b)
        {
            return a.m_X == b.m_X && a.m_Y == b.m_Y;
        }
    }
}
