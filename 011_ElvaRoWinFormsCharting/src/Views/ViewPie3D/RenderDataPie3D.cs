/*
 * Holds the per-slice data for drawing: the mesh produced by PieSlice.Build, the centre, title and
 * legend box points the renderer returned with it, and a back reference to the slice.
 * CalculateDistanceToCamera stores how near the slice is to a given point.
 */
using System;
using System.ComponentModel;
using ElvaRo.WinForms.Charting.TypeConverters;
using SharpDX;
using MeshPieBuilder = ElvaRo.RenderingEngine.DrawData;

namespace ElvaRo.WinForms.Charting.Views.ViewPie3D
{
    /// <summary>
    /// 3D pie draw data.
    /// </summary>
    [Description("3D pie draw data.")]
    class RenderDataPie3D
    {
        [NonSerialized]
        internal MeshPieBuilder m_meshBuilder;

        [NonSerialized]
        internal SharpDX.Vector3 m_vCenterPoint;

        [NonSerialized]
        internal SharpDX.Vector3 m_vTitlePoint;
        
        [NonSerialized]
        internal SharpDX.Vector3 m_vLegendBoxPoint;

        /// <summary>
        /// The value stays at double.MaxValue until a distance is calculated.
        /// </summary>
        internal double m_distanceToCamera = double.MaxValue;

        internal PieSlice m_pieSlice;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="s"></param>
        [Description("Constructor.")]
        internal RenderDataPie3D(PieSlice s)
        {
            m_pieSlice = s;
        }
        
        /// <summary>
        /// Dispose object.
        /// </summary>
        internal void Dispose()
        {
            // DisposeAndNull releases the mesh and clears the field.
            MeshPieBuilder.DisposeAndNull(ref m_meshBuilder);
        }

        /// <summary>
        /// Calculate distance to camera.
        /// </summary>
        /// <param name="vector"></param>
        [Description("Calculate distance to camera.")]
        internal void CalculateDistanceToCamera(Vector3 vector)
        {
            // The stored value is the smaller squared distance from the centre or the title point.
            // Centre 3 away and title 2 away give min(9, 4) = 4, so it is a squared distance, not
            // a plain one.
            m_distanceToCamera = Vector3.DistanceSquared(m_vCenterPoint, vector);
            double tmp = Vector3.DistanceSquared(m_vTitlePoint, vector);

            if (tmp < m_distanceToCamera)
            {
                m_distanceToCamera = tmp;
            }
        }
    }
}
