using ElvaRo.RenderingDefinitions;
using System.Linq.Expressions;
using System.Windows.Media.Media3D;
using System.Windows;

namespace ElvaRo.WinForms.Charting.Views.View3D
{
    public class MeshModelTriangleTracedEventArgs : ChartEventArgs
    {
        public MeshModel MeshModel;
        public int NearestCoordinateIndex;
        /// <summary>
        /// Points in world space, measurement unit selected by user
        /// </summary>
        public PointFloat3D[] WorldSpaceTriangleCoordinates;
        /// <summary>
        /// Points in model space
        /// </summary>
        public PointFloat3D[] ModelSpaceTriangleCoordinates;
        public PointDouble3D IntersectionPointAxisValues;

        /// <summary>
        /// NearestCoordinateIndex starts at -1 so a handler can tell that no coordinate was
        /// matched. Both triangle coordinate arrays start null.
        /// </summary>
        public MeshModelTriangleTracedEventArgs()
        {
            this.MeshModel = null;
            this.NearestCoordinateIndex = -1;
            this.WorldSpaceTriangleCoordinates = null;
            this.ModelSpaceTriangleCoordinates = null;
        }

    }
}
