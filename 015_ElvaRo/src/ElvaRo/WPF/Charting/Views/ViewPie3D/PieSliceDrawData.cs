using System;
using System.ComponentModel;
using SharpDX;

namespace ElvaRo.WPF.Charting.Views.ViewPie3D
{
    /// <summary>
    /// 3D pie draw data.
    /// </summary>
    [Description("3D pie draw data.")]
    internal class PieSliceDrawData
    {
        /// <exclude/>
        [NonSerialized()]
        /// <exclude/>
        internal ElvaRo.RenderingEngine.DrawData m_mesh;
        /// <exclude/>
        [NonSerialized()]
        /// <exclude/>
        internal Vector3 m_vecCenter;
        /// <exclude/>
        [NonSerialized()]
        /// <exclude/>
        internal Vector3 m_vecBoundsMin;
        /// <exclude/>
        [NonSerialized()]
        /// <exclude/>
        internal Vector3 m_vecBoundsMax;

        /// <exclude/>
        internal PieSlice m_series;
        /// <exclude/>
        internal double m_dDistance = Double.MaxValue;


        /// <summary>
        /// Constructor.
        /// </summary>
		[Description("Constructor.")]
        internal PieSliceDrawData(PieSlice series)
        {
            m_series = series;
        }


        internal void ReleasePrimitives()
        {
            // Release prims.
			ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_mesh);
        }


        /// <summary>
        /// Calculate distance to camera.
        /// </summary>
		[Description("Calculate distance to camera.")]
        internal void CalculateDistance(Vector3 focalPoint)
        {
            // Squared distance avoids a square root and is enough for ordering by depth; for
            // example, an offset of (3, 4, 0) gives 25.
            m_dDistance = Vector3.DistanceSquared(m_vecCenter, focalPoint);

            // Find distance to a primitive.
            double tdist = Vector3.DistanceSquared(m_vecCenter, focalPoint);

            if (tdist < m_dDistance)
            {
                m_dDistance = tdist;
            }
        }
    }
}
