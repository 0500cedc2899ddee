// ImageLayerRenderingOrder: joined from 016_ElvaRo/src/WPF/BindableCharting/ImageLayerRenderingOrder.cs (the 016_ElvaRo flavour's copy); 017 holds it only inside LCEnums.cs beside enums that 018 holds, so that file stays out.
// Adapted to this flavour: namespace ElvaRo.WPF.ChartingMVVM.
// Joined from 015_ElvaRo/src/ElvaRo/WPF/Charting/ImageLayerRenderingOrder.cs (this flavour holds no copy), adapted to ElvaRo.WPF.ChartingMVVM.
// ImageLayerRenderingOrder: joined from 008_ElvaRo/src/ElvaRo/WinForms/Charting/ImageLayerRenderingOrder.cs (the 008_ElvaRo flavour's copy); 015 and 023 hold none.
// ImageLayerRenderingOrder: joined from 017_ElvaRo/src/ElvaRo/WPF/ChartingMVVM/LCEnums.cs (the 017_ElvaRo flavour's copy); 008 and 011 hold none.
using System;

namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary>
    /// Image layer rendering order.
    /// </summary>
    public enum ImageLayerRenderingOrder
    {
        /// <summary>
        /// Render behind axis grid.
        /// </summary>
        BeforeAxisGrid = 0,
        /// <summary>
        /// Render after axis grid, over the series.
        /// </summary>
        AfterAxisGrid = 1
    }
}
