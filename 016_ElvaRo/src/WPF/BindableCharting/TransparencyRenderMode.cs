// Joined from 015_ElvaRo/src/ElvaRo/WPF/Charting/TransparencyRenderMode.cs (this flavour holds no copy), adapted to ElvaRo.WPF.BindableCharting.
// TransparencyRenderMode: joined from 008_ElvaRo/src/ElvaRo/WinForms/Charting/TransparencyRenderMode.cs (the 008_ElvaRo flavour's copy); 015 and 023 hold none.
// TransparencyRenderMode: joined from 018_ElvaRoWPFChartingMVVM/src/Enums.2.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 008 and 011 hold none.
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System;

namespace ElvaRo.WPF.BindableCharting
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
