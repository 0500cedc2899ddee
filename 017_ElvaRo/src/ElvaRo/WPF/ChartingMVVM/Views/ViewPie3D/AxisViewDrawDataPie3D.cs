/*
 * Holds the 3D drawing data for one pie slice: its point collection, its axis location and
 * directions, and its squared distance to the camera. The distance stays at double.MaxValue until
 * CalculateDistanceToViewPoint is given a view position. Dispose releases the point collection.
 */
namespace ElvaRo.WPF.ChartingMVVM.Views.ViewPie3D
{
    using SharpDX;
    using System;
    using System.ComponentModel;

#pragma warning disable CS0659
    /// <summary>
    /// 3D pie draw data.
    /// </summary>
    [System.ComponentModel.Description("3D pie draw data.")]
    class AxisViewDrawDataPie3D
    {
        [NonSerialized]
        internal Point3DCollection point3DCollection;

        [NonSerialized]
        internal Vector3 axisLocation;

        [NonSerialized]
        internal Vector3 axisDir;

        [NonSerialized]
        internal Vector3 axisAnnDir;

        internal PieSlice pieSlice;

        /// <summary>
        /// Until a distance is computed, this value is larger than any computed squared distance.
        /// </summary>
        internal double distance2toViewPoint = double.MaxValue;

        /// <summary>
        /// Constructor.
        /// </summary>
        [Description("Constructor.")]
        internal AxisViewDrawDataPie3D(PieSlice series)
        {
            this.pieSlice = series;
        }

        internal void Dispose()
        {
            Point3DCollection.Dispose(ref this.point3DCollection);
        }

        /// <summary>
        /// Calculate distance to camera.
        /// </summary>
        [Description("Calculate distance to camera.")]
        internal void CalculateDistanceToViewPoint(Vector3 viewPosition)
        {
            // The squared distance skips the square root but keeps the same ordering. For example,
            // an axis at (1,2,2) seen from the origin gives 9.
            this.distance2toViewPoint = Vector3.DistanceSquared(this.axisLocation, viewPosition);
            double vl2 = Vector3.DistanceSquared(axisLocation, viewPosition);
            if (vl2 < this.distance2toViewPoint) this.distance2toViewPoint = vl2;
        }
    }
#pragma warning restore CS0659
}
