/*
 * Holds drawing data for a column of an area: an X index, a point count, high and low Y extremes,
 * first and last Y values, and two integer counters.
 */
using System.Runtime.InteropServices;

namespace ElvaRo.RenderingDefinitions
{
    /// <summary>
    /// Pack = 1 adds no padding, and all twelve fields are 4 bytes, so the struct spans 48 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct DrawColumnForArea
    {
        public int iX;
        public int iPointsInColumn;
        public float fHighMaxY;
        public float fHighMinY;
        public float fLowMaxY;
        public float fLowMinY;
        public float fFirstLowY;
        public float fLastLowY;
        public float fFirstHighY;
        public float fLastHighY;
        public int iReverseCount;
        public int iMinIndex;

    }
}
