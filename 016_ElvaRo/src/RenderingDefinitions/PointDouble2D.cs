// PointDouble2D (ElvaRo.RenderingDefinitions): declared nowhere. Written from its callers in the
// flavours (ConversionExtensions' TopLeftDouble/BottomRightDouble/DistanceSquared, RenderUtility2D):
// the engine-side twin of each flavour's public PointDouble2D, a plain pair of double coordinates.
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
