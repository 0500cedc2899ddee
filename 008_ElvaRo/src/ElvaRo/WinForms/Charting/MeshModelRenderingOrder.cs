using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// MeshModel rendering order.
    /// </summary>
    [Description("MeshModel rendering order.")]
    public enum MeshModelRenderingOrder
    {
        /// <summary>
        /// Render before other series. Doesn't cover MeshModels rendered after this.
        /// </summary>
        BeforeSeries,
        /// <summary>
        /// Render before last series (series rendered before this can be rendered after). Covers MeshModels rendered before this.
        /// </summary>
        AfterSeries
    }
}
