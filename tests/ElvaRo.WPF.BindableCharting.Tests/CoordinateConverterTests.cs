using ElvaRo.WPF.BindableCharting.CoordinateConverters;
using Xunit;

namespace ElvaRo.WPF.BindableCharting.Tests
{
    // The public coordinate converters that 3D series data is built with (single points; the array forms
    // make SeriesPoint3D/SurfacePoint, which need WPF's PresentationCore and do not load under Mono).
    public class CoordinateConverterTests
    {
        [Fact]
        public void SphericalPointGoesToCartesianAndBackInEveryQuadrant()
        {
            var up = new SphericalPoint { Distance = 2, ElevationAngle = 90, HeadingAngle = 0 }.ToCartesian();
            Assert.Equal(0, up.X, 9);
            Assert.Equal(2, up.Y, 9);
            Assert.Equal(0, up.Z, 9);

            var side = new SphericalPoint { Distance = 2, ElevationAngle = 0, HeadingAngle = 90 }.ToCartesian();
            Assert.Equal(2, side.Z, 9);

            // Heading 200: X and Z both negative, the quadrant comes back from the sign of X.
            var back = new SphericalPoint { Distance = 2, ElevationAngle = 30, HeadingAngle = 200 }.ToCartesian().ToSpherical();
            Assert.Equal(2, back.Distance, 9);
            Assert.Equal(30, back.ElevationAngle, 9);
            Assert.Equal(200, back.HeadingAngle, 9);

            Assert.Equal(180, new PointDouble3D { X = -1, Y = 0, Z = 0 }.ToSpherical().HeadingAngle, 9);
            Assert.Equal(315, new PointDouble3D { X = 1, Y = 0, Z = -1 }.ToSpherical().HeadingAngle, 9);
        }

        [Fact]
        public void CylindricalPointGoesToCartesianAndBackInEveryQuadrant()
        {
            var p = new CylindricalPoint { Distance = 2, Y = 5, Angle = 90 }.ToCartesian();
            Assert.Equal(0, p.X, 9);
            Assert.Equal(5, p.Y, 9);
            Assert.Equal(2, p.Z, 9);

            var back = new CylindricalPoint { Distance = 3, Y = -1, Angle = 200 }.ToCartesian().ToCylindrical();
            Assert.Equal(3, back.Distance, 9);
            Assert.Equal(-1, back.Y, 9);
            Assert.Equal(200, back.Angle, 9);

            Assert.Equal(180, new PointDouble3D { X = -1, Y = 0, Z = 0 }.ToCylindrical().Angle, 9);
            Assert.Equal(315, new PointDouble3D { X = 1, Y = 0, Z = -1 }.ToCylindrical().Angle, 9);
            Assert.Equal(0, new PointDouble3D { X = 0, Y = 4, Z = 0 }.ToCylindrical().Angle, 9);
        }
    }
}
