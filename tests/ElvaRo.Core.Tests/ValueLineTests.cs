using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using Xunit;

namespace ElvaRo.Core.Tests
{
    public class ValueLineTests
    {
        static readonly PointFloat[] Closed = { new PointFloat(0, 0), new PointFloat(10, 0), new PointFloat(10, 10), new PointFloat(0, 0) };
        static readonly float[] Values = { 0, 1, 2, 3 };

        [Fact]
        public void MakeLineDrawData_BuildsAClosedWideValueLine_Engine11()
        {
            DrawData dd = null;
            new ElvaRo.RenderingEngine11.RenderingEngine11().MakeLineDrawData(ref dd, Closed, false, 4f, LinePattern.Solid, 1, LineAntialias.None, 0, LineJointMitering.Rounded, false, false, Values);
            Assert.NotNull(dd);
        }

        [Fact]
        public void MakeLineDrawData_BuildsAClosedWideValueLine_Engine9()
        {
            DrawData dd = null;
            new ElvaRo.RenderingEngine9.RenderingEngine9().MakeLineDrawData(ref dd, Closed, false, 4f, LinePattern.Solid, 1, LineAntialias.None, 0, LineJointMitering.Rounded, false, false, Values);
            Assert.NotNull(dd);
        }
    }
}
