using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.CoordinateConverters;
using Xunit;

namespace ElvaRo.WinForms.Charting.Tests
{
	// The 3D view's spherical and cylindrical coordinate converters (008 CoordinateConverters).
	public class CoordinateConverterTests
	{
		private static void AssertPoint(double x, double y, double z, PointDouble3D p)
		{
			Assert.Equal(x, p.X, 9);
			Assert.Equal(y, p.Y, 9);
			Assert.Equal(z, p.Z, 9);
		}

		[Fact]
		public void Spherical_RoundTrip()
		{
			SphericalPoint s = new PointDouble3D(3, 4, 5).ToSpherical();
			AssertPoint(3, 4, 5, s.ToCartesian());
		}

		[Theory]
		// Quadrant corrections of the heading: X < 0, Z = 0 with X < 0, and negative headings folded into [0, 360).
		[InlineData(-1, 0, 1, 135)]
		[InlineData(-2, 1, 0, 180)]
		[InlineData(1, 5, -1, 315)]
		public void Spherical_HeadingQuadrants(double x, double y, double z, double heading)
		{
			SphericalPoint s = new PointDouble3D(x, y, z).ToSpherical();
			Assert.Equal(heading, s.HeadingAngle, 9);
			AssertPoint(x, y, z, s.ToCartesian());
		}

		[Fact]
		public void Spherical_OnYAxis_HeadingZero()
		{
			SphericalPoint s = new PointDouble3D(0, 2, 0).ToSpherical();
			Assert.Equal(0, s.HeadingAngle);
			Assert.Equal(90, s.ElevationAngle, 9);
			Assert.Equal(2, s.Distance, 9);
		}

		[Fact]
		public void Cylindrical_RoundTrip_NegativeX()
		{
			CylindricalPoint c = new PointDouble3D(-3, 7, -4).ToCylindrical();
			Assert.Equal(5, c.Distance, 9);
			Assert.Equal(7, c.Y, 9);
			AssertPoint(-3, 7, -4, c.ToCartesian());
		}
	}
}
