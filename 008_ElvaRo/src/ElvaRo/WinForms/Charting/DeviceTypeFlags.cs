using System;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Bit flags: DX9 and DX11 may be combined to enable both engine types, while None (0) enables
    /// none.
    /// </summary>
    [Flags]
    public enum DeviceTypeFlags
    {
        /// <summary>
        /// Don't use any device type.
        /// </summary>
        None = 0,
        
        /// <summary>
        /// Enable DX9 (SM3) rendering engine type. Multithreaded rendering.
        /// </summary>
        DX9 = 1 << 0,

        /// <summary>
        /// Enable DX11 (SM5) rendering engine type. Better performance with MeshModels, better video memory usage.
        /// </summary>
        DX11 = 1 << 1,
    }
}
