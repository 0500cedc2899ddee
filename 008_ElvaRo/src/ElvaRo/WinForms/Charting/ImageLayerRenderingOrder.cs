using System;

namespace ElvaRo.WinForms.Charting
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
