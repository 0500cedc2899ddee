// Stand-in for the DirectX initialisation of the rendering core, which AudioOutput calls when its
// type loads: there is no DirectX runtime here, so it loads nothing and reports that.

namespace ElvaRo
{
    /// <summary>
    /// Loads the DirectX runtime libraries.
    /// </summary>
    internal static class DirectXInit
    {
        /// <summary>
        /// The DirectX version to load.
        /// </summary>
        internal enum DxVersion
        {
            /// <summary> no graphics version, the libraries alone </summary>
            None
        }

        /// <summary>
        /// Returns false with a message: no DirectX runtime is loaded by this stand-in.
        /// </summary>
        internal static bool InitDirectX(out string message, DxVersion version)
        {
            message = "DirectX is not loaded (stand-in).";
            return false;
        }
    }
}
