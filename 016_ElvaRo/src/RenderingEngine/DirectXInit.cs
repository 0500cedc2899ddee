using System;
using System.IO;
using System.Runtime.InteropServices;

namespace ElvaRo
{
    /// <summary>
    /// Checks that the system's Direct3D runtime of a version can be loaded, before an engine
    /// creates its device.
    /// </summary>
    internal static class DirectXInit
    {
        internal enum DxVersion
        {
            Version9,
            DX11,
            /// <summary> no graphics version: the sound runtime alone </summary>
            None
        }

        [DllImport("kernel32", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern IntPtr LoadLibrary(string fileName);

        /// <summary>
        /// Loads the runtime library of the version. True when it loads, with its path in
        /// dllPathOrError; false otherwise, with the reason in dllPathOrError.
        /// </summary>
        internal static bool InitDirectX(out string dllPathOrError, DxVersion version)
        {
            string dll = version == DxVersion.Version9 ? "d3d9.dll" : version == DxVersion.None ? "dsound.dll" : "d3d11.dll";
            try
            {
                if (LoadLibrary(dll) == IntPtr.Zero)
                {
                    dllPathOrError = dll + " could not be loaded (error " + Marshal.GetLastWin32Error() + ").";
                    return false;
                }
                dllPathOrError = Path.Combine(Environment.SystemDirectory, dll);
                return true;
            }
            catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException)
            {
                // Without kernel32 (not Windows) there is no d3d9.dll to load: the Direct3D 9 runtime
                // is the SharpDX.Direct3D9 assembly the engine calls (here its stand-in).
                if (version == DxVersion.Version9)
                {
                    dllPathOrError = typeof(SharpDX.Direct3D9.Direct3D).Assembly.Location;
                    return true;
                }
                dllPathOrError = dll + " is not available on this system: " + ex.Message;
                return false;
            }
        }
    }
}
