using System.Runtime.InteropServices;

namespace ElvaRo.RenderingDefinitions
{
    /// <summary>
    /// A point with an ARGB color: a gauge center, or one vertex of a triangulated sector.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct PointColored
    {
        public float X;
        public float Y;
        public int Color;

        public PointColored(float x, float y, int color)
        {
            X = x;
            Y = y;
            Color = color;
        }
    }
}
