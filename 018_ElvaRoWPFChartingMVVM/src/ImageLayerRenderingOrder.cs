// ImageLayerRenderingOrder: 017 LCEnums.cs's enum (the same text stands in 008, 015 and 016, each joined from it); LCEnums.cs stays out
// because it repeats enums that 018 holds. Namespace ElvaRo.WPF.ChartingMVVM.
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
