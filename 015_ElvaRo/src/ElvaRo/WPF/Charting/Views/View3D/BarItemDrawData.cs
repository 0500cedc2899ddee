/*
 * Holds the render data for one drawable part of a 3D bar series and finds how near that part is
 * to a given point. It stores the part's transform, scale, draw data, label text and bounding box.
 * CalculateDistanceToCamera builds the eight corners of the box once, caches them, and reuses them
 * until m_bDirtyBoundingBox is set again. The result is the smallest squared distance from any
 * corner to the point.
 */
using System.ComponentModel;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.Charting.Series3D;
using ElvaRo.WPF.Charting.Titles;


namespace ElvaRo.WPF.Charting.Views.View3D
{
    [Description("3D Bar draw item data.")]
    internal class BarItemDrawData
    {
        internal string m_valueAsString = null;
        internal SeriesTitle3DBar m_title = null;
        internal SharpDX.Matrix m_worldTransformMatrix = SharpDX.Matrix.Identity;
        internal SharpDX.Matrix m_scaleMatrix = SharpDX.Matrix.Identity;
        internal DrawData m_ddDrawData = null;
        internal SharpDX.BoundingBox m_boundingBox = new SharpDX.BoundingBox();
        internal bool m_bValueStringHasShadow = false;
        /// <summary>
        /// Squared distance, not plain distance; it stays at double.MaxValue until
        /// CalculateDistanceToCamera runs.
        /// </summary>
        internal double m_dDistanceToCamera = double.MaxValue;
        internal BarSeries3D m_barSeries = null;
        /// <summary>
        /// -1 when the two-argument constructor is used.
        /// </summary>
        internal int m_iBarIndex = -1;
        internal BarDrawItemType3D m_enumType = BarDrawItemType3D.Bar;
        /// <summary>
        /// Must be set to true whenever m_boundingBox changes, or CalculateDistanceToCamera keeps
        /// measuring from the cached corners of the old box.
        /// </summary>
        internal bool m_bDirtyBoundingBox = true;
        /// <summary>
        /// Corner cache: indices 0 to 3 lie on the box's minimum Z face and 4 to 7 on its maximum Z
        /// face.
        /// </summary>
        private SharpDX.Vector3[] m_boxCorners = new SharpDX.Vector3[8];
        
        [Description("Constructor.")]
        internal BarItemDrawData(BarSeries3D barSeries, BarDrawItemType3D enumType)
        {
            m_barSeries = barSeries;
            m_enumType = enumType;
        }
        
        [Description("Constructor.")]
        internal BarItemDrawData(BarSeries3D barSeries, BarDrawItemType3D enumType, int iBarIndex)
        {
            m_barSeries = barSeries;
            m_enumType = enumType;
            m_iBarIndex = iBarIndex;
        }            
        
        [Description("Calculate distance to camera.")]
        internal void CalculateDistanceToCamera(SharpDX.Vector3 vector)
        {
            // Reset first so the loop below can keep the smallest corner distance by plain
            // comparison.
            m_dDistanceToCamera = double.MaxValue;
            
            if (m_bDirtyBoundingBox)
            {
                m_boxCorners[0] = new SharpDX.Vector3(m_boundingBox.Maximum.X, m_boundingBox.Maximum.Y, m_boundingBox.Minimum.Z);
                m_boxCorners[1] = new SharpDX.Vector3(m_boundingBox.Maximum.X, m_boundingBox.Minimum.Y, m_boundingBox.Minimum.Z);
                m_boxCorners[2] = new SharpDX.Vector3(m_boundingBox.Minimum.X, m_boundingBox.Minimum.Y, m_boundingBox.Minimum.Z);
                m_boxCorners[3] = new SharpDX.Vector3(m_boundingBox.Minimum.X, m_boundingBox.Maximum.Y, m_boundingBox.Minimum.Z);
                m_boxCorners[4] = new SharpDX.Vector3(m_boundingBox.Maximum.X, m_boundingBox.Maximum.Y, m_boundingBox.Maximum.Z);
                m_boxCorners[5] = new SharpDX.Vector3(m_boundingBox.Maximum.X, m_boundingBox.Minimum.Y, m_boundingBox.Maximum.Z);
                m_boxCorners[6] = new SharpDX.Vector3(m_boundingBox.Minimum.X, m_boundingBox.Minimum.Y, m_boundingBox.Maximum.Z);
                m_boxCorners[7] = new SharpDX.Vector3(m_boundingBox.Minimum.X, m_boundingBox.Maximum.Y, m_boundingBox.Maximum.Z);
                m_bDirtyBoundingBox = false;
            }

            
            for (int i=0; i < 8; i++)
            {
                // Squared distance avoids a square root and keeps the same order. For example,
                // corners at distance 2 and 3 give 4 and 9.
                double distVal1 = SharpDX.Vector3.DistanceSquared(m_boxCorners[i], vector);
                if (distVal1 < m_dDistanceToCamera) m_dDistanceToCamera = distVal1;
            }
        }
    }
}
