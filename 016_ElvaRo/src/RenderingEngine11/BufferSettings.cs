/*
 * Groups the Direct3D 11 creation parameters that BufferHandler passes to the Buffer constructor,
 * with two shared presets: DefaultBuffer, with default usage and no binding, and VertexBuffer, a
 * dynamic vertex buffer the CPU may write.
 */
using SharpDX.Direct3D11;

using System;

namespace ElvaRo.RenderingEngine11
{
    internal struct BufferSettings
    {
        internal bool Default;
        [NonSerialized]
        internal BindFlags Binding;
        [NonSerialized]
        internal CpuAccessFlags CpuAccess;
        [NonSerialized]
        internal ResourceUsage ResourceUsage;
        [NonSerialized]
        internal ResourceOptionFlags ResourceOptions;

        /// <summary>
        /// Fills binding, CPU access and usage, leaving options at None and Default false; the
        /// presets use object initializers instead of this private constructor.
        /// </summary>
        BufferSettings(BindFlags Bind, CpuAccessFlags CpuAccess, ResourceUsage ResourceUsage)
        {
            this.Binding = Bind;
            this.CpuAccess = CpuAccess;
            this.ResourceUsage = ResourceUsage;
            this.ResourceOptions = ResourceOptionFlags.None;
            this.Default = false;
        }

        internal static BufferSettings DefaultBuffer = new BufferSettings()
        {
            Default = true,
            Binding = BindFlags.None,
            CpuAccess = CpuAccessFlags.None,
            ResourceUsage = ResourceUsage.Default,
            ResourceOptions = ResourceOptionFlags.None,
        };
        /// <summary>
        /// Dynamic usage with CPU write access is the Direct3D 11 combination for buffers whose
        /// contents the CPU rewrites through Map.
        /// </summary>
        internal static BufferSettings VertexBuffer = new BufferSettings()
        {
            Default = false,
            Binding = BindFlags.VertexBuffer,
            CpuAccess = CpuAccessFlags.Write,
            ResourceUsage = ResourceUsage.Dynamic,
            ResourceOptions = ResourceOptionFlags.None,
        };
    }
}
