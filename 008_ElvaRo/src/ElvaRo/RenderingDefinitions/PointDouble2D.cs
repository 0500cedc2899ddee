// PointDouble2D (ElvaRo.RenderingDefinitions): joined from 018_ElvaRoWPFChartingMVVM/src/RenderingDefinitions/PointDouble2D.cs; ElvaRo.Core holds none,
// 011's chart files (ConversionExtensions, InternalExtensions callers) name it.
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
