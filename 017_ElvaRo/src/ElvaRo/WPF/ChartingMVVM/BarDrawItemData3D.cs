/*
 * Holds the per-item drawing state for one piece of a 3D bar series: its transforms, draw data,
 * bounding box, and optional text and title. CalculateDistanceToCamera finds the squared distance
 * from a camera position to the nearest of the box's eight corners. It caches those corners until
 * CornersDirty is set again. Set Bounds before the first call, and set CornersDirty whenever
 * Bounds changes.
 */
using ElvaRo.WPF.ChartingMVVM;

using SharpDX;

using System;
using ElvaRo.WPF.ChartingMVVM.Series3D;
using ElvaRo.WPF.ChartingMVVM.Titles;


namespace ElvaRo.WPF.ChartingMVVM {
    /// <summary>
    /// 3D Bar draw item data.
    /// </summary>
    internal class BarDrawItemData3D {
        internal BarDrawItemData3D(BarSeries3D series, BarDrawItemType3D itemType) {
            Series = series;
            ItemType = itemType;
        }
        internal BarDrawItemData3D(BarSeries3D series, BarDrawItemType3D itemType, int index) {
            Series = series;
            ItemType = itemType;
            Index = index;
        }
        /// <summary>
        /// Calculate distance to camera.
        /// </summary>
        internal void CalculateDistanceToCamera(Vector3 cameraPosition) {
            // Starting at MaxValue lets the first corner's distance always replace it, so the loop
            // keeps the minimum.
            DistanceToCamera = double.MaxValue;
            // Corners are rebuilt only when flagged, so changing Bounds alone leaves the old
            // corners in use.
            if (CornersDirty) {
                // The first four corners lie on the Minimum.Z face and the last four on the
                // Maximum.Z face, in the same X/Y order.
                m_corners[0] = new Vector3(Bounds.Maximum.X, Bounds.Maximum.Y, Bounds.Minimum.Z);
                m_corners[1] = new Vector3(Bounds.Maximum.X, Bounds.Minimum.Y, Bounds.Minimum.Z);
                m_corners[2] = new Vector3(Bounds.Minimum.X, Bounds.Minimum.Y, Bounds.Minimum.Z);
                m_corners[3] = new Vector3(Bounds.Minimum.X, Bounds.Maximum.Y, Bounds.Minimum.Z);
                m_corners[4] = new Vector3(Bounds.Maximum.X, Bounds.Maximum.Y, Bounds.Maximum.Z);
                m_corners[5] = new Vector3(Bounds.Maximum.X, Bounds.Minimum.Y, Bounds.Maximum.Z);
                m_corners[6] = new Vector3(Bounds.Minimum.X, Bounds.Minimum.Y, Bounds.Maximum.Z);
                m_corners[7] = new Vector3(Bounds.Minimum.X, Bounds.Maximum.Y, Bounds.Maximum.Z);
                CornersDirty = false;
            }
            for (int i = 0; i < 8; i++) {
                // Squared distance keeps the same ordering, so the nearest corner still wins. With
                // the camera at the origin, corner (2,0,0) gives 4, not 2.
                double distance = Vector3.DistanceSquared(m_corners[i], cameraPosition);
                if (distance < DistanceToCamera) {
                    DistanceToCamera = distance;
                }
            }
        }
        internal string Text;
        internal SeriesTitle3DBar Title;
        internal Matrix WorldTransform = Matrix.Identity;
        internal Matrix NormalTransform = Matrix.Identity;
        internal global::ElvaRo.RenderingEngine.DrawData DrawData;
        internal BoundingBox Bounds;
        internal double DistanceToCamera = double.MaxValue;
        /// <summary>
        /// Stays -1 when the two-argument constructor is used.
        /// </summary>
        internal int Index = -1;
        internal BarDrawItemType3D ItemType = BarDrawItemType3D.Bar;
        internal bool Marked;
        /// <summary>
        /// Starts true so the first distance call fills m_corners.
        /// </summary>
        internal bool CornersDirty = true;
        internal BarSeries3D Series;
        private Vector3[] m_corners = new Vector3[8];
    }
}
