using Xunit;

namespace ElvaRo.WPF.BindableCharting.Tests
{
    // The polygon hit test that PolygonSeries' cursor and mouse-over (PolygonSeries.cs:1170) and the XY label
    // locator (AutoLabelLocator.cs:1379-1385) rest on.
    public class PolygonHitTests
    {
        [Fact]
        public void PointsInAConcavePolygonAreInsideAndItsNotchIsOutside()
        {
            // A U shape: two arms 0..1 and 2..3 wide, joined by the base 0..1 high.
            PointFloat[] u =
            {
                new PointFloat(0, 0), new PointFloat(3, 0), new PointFloat(3, 3), new PointFloat(2, 3),
                new PointFloat(2, 1), new PointFloat(1, 1), new PointFloat(1, 3), new PointFloat(0, 3)
            };

            Assert.True(MathRoutines.PointInsidePolygon(new PointFloat(0.5f, 2), u));
            Assert.True(MathRoutines.PointInsidePolygon(new PointFloat(2.5f, 2), u));
            Assert.True(MathRoutines.PointInsidePolygon(new PointFloat(1.5f, 0.5f), u));
            Assert.False(MathRoutines.PointInsidePolygon(new PointFloat(1.5f, 2), u));
            Assert.False(MathRoutines.PointInsidePolygon(new PointFloat(4, 2), u));
            Assert.False(MathRoutines.PointInsidePolygon(new PointFloat(1.5f, -1), u));
        }

        [Fact]
        public void ParallelLinesHaveNoIntersectionButCrossingLinesDo()
        {
            PointFloat p;
            // y = x and y = x + 1 never meet.
            Assert.False(MathRoutines.CalcTwoLinesIntersection(new PointFloat(0, 0), new PointFloat(1, 1), new PointFloat(0, 1), new PointFloat(1, 2), out p));

            // y = x and y = 2 - x cross at (1, 1).
            Assert.True(MathRoutines.CalcTwoLinesIntersection(new PointFloat(0, 0), new PointFloat(1, 1), new PointFloat(0, 2), new PointFloat(2, 0), out p));
            Assert.Equal(1f, p.X, 4);
            Assert.Equal(1f, p.Y, 4);
        }
    }
}
