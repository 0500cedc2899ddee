// BarItemDrawData (the chart calls it by a scrambled name).
using System;
using System.ComponentModel;

#region# WPF.BindableCharting namespace
namespace ElvaRo.WinForms.Charting.Views.View3D
{
    /// <summary>
    /// Per-bar drawing data for one item of a 3D bar series. The kind of item is set by enumType.
    /// The camera distance computed below is what bars are ordered by.
    /// </summary>
    [Description( "3D Bar draw item data." )]
    class BarItemDrawData
    {
        internal String                               m_valueAsString;
        internal Titles.SeriesTitle3DBar              m_title;

        internal RenderingEngine.DrawData             m_ddDrawData;
        internal SharpDX.BoundingBox                  m_boundingBox;
        internal bool                                 m_bValueStringHasShadow;
        internal Series3D.BarSeries3D                 m_barSeries;
        internal SharpDX.Matrix                       m_worldTransformMatrix = SharpDX.Matrix.Identity;
        internal SharpDX.Matrix                       m_scaleMatrix          = SharpDX.Matrix.Identity;
        /// <summary>
        /// MaxValue means no distance has been computed yet. It is also the start value of the
        /// minimum search, and the value is stored squared.
        /// </summary>
        internal double                               m_dDistanceToCamera    = double.MaxValue;

        /// <summary>
        /// -1 is kept when the constructor without a bar index is used.
        /// </summary>
        internal int                                  m_iBarIndex            = -1;
        internal BarDrawItemType3D                    m_enumType             = BarDrawItemType3D.Bar;
        /// <summary>
        /// The corner cache is rebuilt only while this is true. Set it back to true whenever
        /// m_boundingBox changes, or stale corners are measured.
        /// </summary>
        internal bool                                 m_bDirtyBoundingBox    = true;
        SharpDX.Vector3[]                             m_boxCorners           = new SharpDX.Vector3[8]; 

        #region# Construction
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="barSeries"></param>
        [Description( "Constructor." )]
        internal BarItemDrawData( Series3D.BarSeries3D barSeries , BarDrawItemType3D enumType)
        {
            this.m_barSeries = barSeries;
            this.m_enumType  = enumType;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="barSeries"></param>
        [Description( "Constructor." )]
        internal BarItemDrawData( Series3D.BarSeries3D barSeries , BarDrawItemType3D enumType , int iBarIndex )
        {
            this.m_barSeries = barSeries;
            this.m_enumType  = enumType;
            this.m_iBarIndex = iBarIndex;
        }
        #endregion

        #region# Calculate distance to camera.
        [Description( "Calculate distance to camera." )]
        internal void CalculateDistanceToCamera( SharpDX.Vector3 vector )
        {
            // The loop below can only lower the value, so the previous result must be cleared
            // first.
            this.m_dDistanceToCamera = double.MaxValue;
            if (this.m_bDirtyBoundingBox) {
                // Corners 0-3 lie on the minimum-Z face and 4-7 on the maximum-Z face. Only the
                // minimum is taken, so their order does not matter.
                this.m_boxCorners[0] = new SharpDX.Vector3(this.m_boundingBox.Maximum.X, this.m_boundingBox.Maximum.Y, this.m_boundingBox.Minimum.Z);
                this.m_boxCorners[1] = new SharpDX.Vector3(this.m_boundingBox.Maximum.X, this.m_boundingBox.Minimum.Y, this.m_boundingBox.Minimum.Z);
                this.m_boxCorners[2] = new SharpDX.Vector3(this.m_boundingBox.Minimum.X, this.m_boundingBox.Minimum.Y, this.m_boundingBox.Minimum.Z);
                this.m_boxCorners[3] = new SharpDX.Vector3(this.m_boundingBox.Minimum.X, this.m_boundingBox.Maximum.Y, this.m_boundingBox.Minimum.Z);
                this.m_boxCorners[4] = new SharpDX.Vector3(this.m_boundingBox.Maximum.X, this.m_boundingBox.Maximum.Y, this.m_boundingBox.Maximum.Z);
                this.m_boxCorners[5] = new SharpDX.Vector3(this.m_boundingBox.Maximum.X, this.m_boundingBox.Minimum.Y, this.m_boundingBox.Maximum.Z);
                this.m_boxCorners[6] = new SharpDX.Vector3(this.m_boundingBox.Minimum.X, this.m_boundingBox.Minimum.Y, this.m_boundingBox.Maximum.Z);
                this.m_boxCorners[7] = new SharpDX.Vector3(this.m_boundingBox.Minimum.X, this.m_boundingBox.Maximum.Y, this.m_boundingBox.Maximum.Z);
                this.m_bDirtyBoundingBox = false;
            }
            for (int i = 0; i < 8; i++) {
                // The squared distance keeps the same ordering as the true distance without a
                // square root. The float result is widened to double.
                double distance = SharpDX.Vector3.DistanceSquared(this.m_boxCorners[i], vector);
                if (distance < this.m_dDistanceToCamera) {
                    this.m_dDistanceToCamera = distance;
                }
            }
        }
        #endregion
    }
}
#endregion
