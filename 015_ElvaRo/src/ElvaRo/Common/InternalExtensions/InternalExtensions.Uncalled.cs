// InternalExtensions: a member that nothing calls: moved verbatim from InternalExtensions.cs
// (CenteredD). No file in 015/023 (nor XAML) calls it (016/018 hold only the RectangleRD Centered form), and the core's
// PointDouble2D declares no '/' operator. Kept out of the build (exclude.txt); the README names it as an uncalled member on
// names no part declares.
using RDPointDouble2D = ElvaRo.RenderingDefinitions.PointDouble2D;
using RectangleRDD = ElvaRo.RenderingDefinitions.RectangleRDD;

namespace ElvaRo.Common.InternalExtensions
{
    internal static partial class InternalExtensions
    {
        static internal RectangleRDD CenteredD(this RectangleRDD src, RDPointDouble2D Center)
        {
            RDPointDouble2D LeftTop = Center - SizeToPD(src) / 2.0;
            src.X = LeftTop.X;
            src.Y = LeftTop.Y;
            return src;
        }
    }
}
