/*
 * Holds the geometry and render data of one 3D pie slice: its center point, start and end
 * direction vectors, and draw data. It also stores the slice's squared distance from a given
 * point. FreeDrawData releases the draw data through DrawData.DisposeAndNull, which takes the
 * field by reference.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;


namespace ElvaRo.WPF.Charting.Views.ViewPie3D
{
    [Description("3D pie draw data.")]
    internal class PieDrawData
    {
        [NonSerialized]
        internal SharpDX.Vector3 m_pointCenter; [NonSerialized]
        internal SharpDX.Vector3 m_directionStart;
        [NonSerialized]
        internal SharpDX.Vector3 m_directionEnd;
        [NonSerialized]
        internal DrawData m_ddDrawData = null;
        /// <summary>
        /// Squared distance set by CalculateDistanceToCamera; double.MaxValue until then.
        /// </summary>
        internal double m_dDistanceToCamera = double.MaxValue;
        internal PieSlice m_pieSlice = null;
        [Description("Constructor.")]
        internal PieDrawData(PieSlice pieSlice)
        {
            m_pieSlice = pieSlice;
        }
        
        internal void FreeDrawData()
        {
            // The field is passed by ref, so the helper can both dispose and clear this instance's
            // reference.
            DrawData.DisposeAndNull(ref m_ddDrawData);
        }
        
        [Description("Calculate distance to camera.")]
        internal void CalculateDistanceToCamera(SharpDX.Vector3 vector)
        {
            // The result is the squared distance from the slice center alone. For a center at
            // (0,0,0) and a point at (3,4,0) it is 25.
            m_dDistanceToCamera = SharpDX.Vector3.DistanceSquared(m_pointCenter, vector);
            double distTmp = SharpDX.Vector3.DistanceSquared(m_pointCenter, vector);
            if (distTmp < m_dDistanceToCamera) m_dDistanceToCamera = distTmp;
        }
    }
}
