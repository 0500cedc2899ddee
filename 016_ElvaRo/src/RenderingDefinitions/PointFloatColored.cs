using System.Runtime.InteropServices;

namespace ElvaRo.RenderingDefinitions
{
    /// <summary>
    /// A float point with an ARGB color, one vertex of a triangulated marker.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct PointFloatColored
    {
        public float X;
        public float Y;
        public int Color;

        public PointFloatColored(float x, float y, int color)
        {
            X = x;
            Y = y;
            Color = color;
        }
    }
}
