/*
 * Holds the rendering state of one 3D bar series item: transform and normal matrices, title,
 * geometry, bounding box and owning series. From its bounding box it works out a squared distance
 * to a camera position. The eight box corners are cached and rebuilt only while CornersDirty is
 * true. Code that changes Bounds must therefore set CornersDirty again before the next distance
 * calculation, or stale corners are used.
 */
namespace ElvaRo.WPF.Charting
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using ElvaRo.WPF.Charting.Axes;
    using ElvaRo.WPF.Charting.Series3D;
    using ElvaRo.WPF.Charting.Titles;
    using ElvaRo.WPF.Charting.Views;
    using ElvaRo.WPF.Charting.Views.View3D;
    using SharpDX;

    [Description("3D Bar draw item data.")]
    internal class BarDrawItemData3D
    {
        /// <summary>
        /// Leaves Index at its default of -1, while ItemType is overwritten from the argument.
        /// </summary>
        [Description("Constructor.")]
        internal BarDrawItemData3D(BarSeries3D series, BarDrawItemType3D itemType)
        {
            this.Series = series;
            this.ItemType = itemType;
        }

        [Description("Constructor.")]
        internal BarDrawItemData3D(BarSeries3D series, BarDrawItemType3D itemType, int index)
        {
            this.Series = series;
            this.ItemType = itemType;
            this.Index = index;
        }

        /// <summary>
        /// The result is the smallest squared distance from any of the eight box corners to the
        /// camera, not the true distance, so compare it only with other squared values. Example:
        /// Bounds from (0,0,0) to (1,1,1) with the camera at (0,0,5) gives 16, from corner 6 at
        /// (0,0,1).
        /// </summary>
        [Description("Calculate distance to camera.")]
        internal void CalculateDistanceToCamera(Vector3 cameraPosition)
        {
            // Resetting first lets the minimum search below start above any real distance.
            this.DistanceToCamera = double.MaxValue;

            // Corners 0 to 3 lie on the Minimum.Z face and 4 to 7 on the Maximum.Z face, with the
            // same X/Y pattern in each group.
            if (this.CornersDirty)
            {
                this.m_corners[0] = new Vector3(
                        this.Bounds.Maximum.X, this.Bounds.Maximum.Y,
                        this.Bounds.Minimum.Z);
                this.m_corners[1] = new Vector3(
                        this.Bounds.Maximum.X, this.Bounds.Minimum.Y,
                        this.Bounds.Minimum.Z);
                this.m_corners[2] = new Vector3(
                        this.Bounds.Minimum.X, this.Bounds.Minimum.Y,
                        this.Bounds.Minimum.Z);
                this.m_corners[3] = new Vector3(
                        this.Bounds.Minimum.X, this.Bounds.Maximum.Y,
                        this.Bounds.Minimum.Z);
                this.m_corners[4] = new Vector3(
                        this.Bounds.Maximum.X, this.Bounds.Maximum.Y,
                        this.Bounds.Maximum.Z);
                this.m_corners[5] = new Vector3(
                        this.Bounds.Maximum.X, this.Bounds.Minimum.Y,
                        this.Bounds.Maximum.Z);
                this.m_corners[6] = new Vector3(
                        this.Bounds.Minimum.X, this.Bounds.Minimum.Y,
                        this.Bounds.Maximum.Z);
                this.m_corners[7] = new Vector3(
                        this.Bounds.Minimum.X, this.Bounds.Maximum.Y,
                        this.Bounds.Maximum.Z);
                // The cache stays valid until a caller sets the flag again after changing Bounds.
                this.CornersDirty = false;
            }

            // Loops over all eight cached corners and keeps the smallest squared distance in
            // DistanceToCamera.
            for (int cornerIndex = 0; cornerIndex < 8; cornerIndex++)
            {
                double distance = Vector3.DistanceSquared(this.m_corners[cornerIndex], cameraPosition);
                if (distance < this.DistanceToCamera)
                {
                    this.DistanceToCamera = distance;
                }
            }
        }

        internal Matrix TransformMatrix = Matrix.Identity;
        internal Matrix NormalMatrix = Matrix.Identity;
        internal string TitleText;
        internal SeriesTitle3DBar Title;
        internal double DistanceToCamera = double.MaxValue;
        internal global::ElvaRo.RenderingEngine.DrawData Geometry;
        internal BoundingBox Bounds;
        internal bool Marked;
        internal int Index = -1;
        internal BarSeries3D Series;
        internal BarDrawItemType3D ItemType = BarDrawItemType3D.Bar;
        /// <summary>
        /// Starts true so the first distance call builds the corner cache.
        /// </summary>
        internal bool CornersDirty = true;
        private Vector3[] m_corners = new Vector3[8];
    }
}
