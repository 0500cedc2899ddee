using System.Linq.Expressions;
using System.Windows;
using System.Windows.Media.Media3D;

using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.Charting.Views.View3D
{
    #region GeometryConstructedEventArgs

    /// <summary>
    /// Event data for a built mesh. Mesh stays null until the sender assigns it, and X, Y and Z are
    /// the coordinate arrays handed over with it.
    /// </summary>
    public class GeometryConstructedEventArgs : ChartEventArgs
    {
        public MeshModel Mesh;
        public float[] X;
        public float[] Y;
        public float[] Z;

        public GeometryConstructedEventArgs()
        {
            Mesh = null;
        }
    }

    #endregion events

    #region MeshModelTriangleTracedEventArgs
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

    #endregion

    #region MeshModelCollection
    public class MeshModelCollection : ChildObjectCollection<MeshModel>
    {
        public MeshModelCollection() : base() { }
    }
    #endregion
}
