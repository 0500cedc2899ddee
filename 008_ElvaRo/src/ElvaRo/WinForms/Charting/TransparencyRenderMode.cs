using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Render mode for transpararent objects.
    /// </summary>
    [Description("Render mode for transpararent objects.")]
    public enum TransparencyRenderMode : int
    {
        /// <summary>
        /// Unordered is 0 and is the default; OrderingTriangles costs more as the face count grows.
        /// </summary>
        [Description("Render transparent object faces in the order they are created.")]
        Unordered = 0,
        [Description("Use shader for transparency.")]
        ShaderApproximation = 1,
        [Description("Order object face triangles in proper z-order. This would be slow on items with large count of faces.")]
        OrderingTriangles = 2
    }
}
