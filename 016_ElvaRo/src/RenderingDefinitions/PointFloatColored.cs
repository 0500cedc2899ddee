using System.Runtime.InteropServices;
using ElvaRo.RenderingEngine;

namespace ElvaRo.RenderingDefinitions
{
    /// <summary>
    /// A float point with an ARGB color, one vertex of a triangulated marker.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct PointFloatColored : RenderingEngineBase.IXYColorContainer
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

        float RenderingEngineBase.IXYColorContainer.X { get { return X; } set { X = value; } }
        float RenderingEngineBase.IXYColorContainer.Y { get { return Y; } set { Y = value; } }
        int RenderingEngineBase.IXYColorContainer.Color { get { return Color; } set { Color = value; } }
    }
}
