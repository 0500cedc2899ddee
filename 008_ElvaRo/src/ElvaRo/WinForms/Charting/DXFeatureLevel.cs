// DXFeatureLevel: the WinForms chart's public members take this type; the core's one is internal.
using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// DX Feature level.
    /// </summary>
    [Description("DX Feature level.")]
    public enum DXFeatureLevel
    {
        /// <summary>
        /// Uknown level.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// DirectX 9.1 Features.
        /// </summary>
        DX_9_1 = 0x9100,
        /// <summary>
        /// DirectX 9.2 Features.
        /// </summary>
        DX_9_2 = 0x9200,
        /// <summary>
        /// DirectX 9.3 Features.
        /// </summary>
        DX_9_3 = 0x9300,

        /// <summary>
        /// DirectX 10.0 Features.
        /// </summary>
        DX_10_0 = 0xA000,
        /// <summary>
        /// DirectX 10.1 Features.
        /// </summary>
        DX_10_1 = 0xA100,

        /// <summary>
        /// DirectX 11.0 Features.
        /// </summary>
        DX_11_0 = 0xB000
    }
}
