// ConversionTools: the shape-file conversion helpers that Maps/MapConverter uses (Map.ImportNewLayer starts it);
// only the two members it calls.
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
