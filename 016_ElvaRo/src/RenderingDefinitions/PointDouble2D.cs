// PointDouble2D (ElvaRo.RenderingDefinitions): the engine-side twin of the public PointDouble2D, a plain pair
// of double coordinates (ConversionExtensions' TopLeftDouble/BottomRightDouble/DistanceSquared, RenderUtility2D).
using System;

namespace ElvaRo.RenderingDefinitions {
    /// <summary>
    /// Point, double format, for the rendering side.
    /// </summary>
    [Serializable]
    internal struct PointDouble2D {
        public double X;
        public double Y;

        public PointDouble2D(double x, double y) {
            X = x;
            Y = y;
        }
    }
}
