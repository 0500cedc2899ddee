using System;
using SharpDX;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting.Views.ViewPie3D;
using ElvaRo.RenderingDefinitions;
using RenderBuffer = ElvaRo.RenderingEngine.DrawData;

namespace ElvaRo
{
    /// <summary>
    /// 3D pie draw data.
    /// </summary>
    [System.ComponentModel.Description("3D pie draw data.")]
    internal class PieGraphicData
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        [System.ComponentModel.Description("Constructor.")]
        internal PieGraphicData(PieSlice sl)
        {
            // The slice keeps a back-reference, so the draw data can be traced to its slice after
            // depth ordering.
            PieSlice = sl;
        }

        /// <summary>
        /// Pie slice data.
        /// </summary>
        [NonSerialized]
        internal RenderBuffer _VertexBuffer;

        /// <summary>
        /// Pie's center.
        /// </summary>
        [NonSerialized]
        internal Vector3 _ShapeCenter;

        /// <summary>
        /// Get distance calculation vectors.
        /// </summary>
        [NonSerialized]
        internal Vector3 _ShapeTopCenter;

        /// <summary>
        /// Get distance calculation vectors.
        /// </summary>
        [NonSerialized]
        internal Vector3 _ShapeSideCenter;

        /// <summary>
        /// Pie slice object.
        /// </summary>
        internal PieSlice PieSlice;

        /// <summary>
        /// Calculated distance to camera
        /// </summary>
        internal double _CalculatedZDistance = double.MaxValue;

        /// <summary>
        /// Dispose
        /// </summary>
        internal void Dispose()
        {
            // Only the vertex buffer holds unmanaged memory; the centre vectors are value types.
            RenderBuffer.DisposeAndNull(ref this._VertexBuffer);
            return;
        }

        /// <summary>
        /// Calculate distance to camera.
        /// </summary>
        [System.ComponentModel.Description("Calculate distance to camera.")]
        internal void CalculateZDistance(Vector3 camOrg)
        {
            // Squared distance avoids a square root and still sorts slices in the same order as
            // true distance. For example, 3 < 4 and 9 < 16.
            _CalculatedZDistance = Vector3.DistanceSquared(_ShapeCenter, camOrg);

            double dist = Vector3.DistanceSquared(_ShapeCenter, camOrg);
            if (dist < _CalculatedZDistance)
            {
                _CalculatedZDistance = dist;
            }
        }
    }
}
