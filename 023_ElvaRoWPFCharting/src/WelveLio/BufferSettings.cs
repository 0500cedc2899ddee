/*
 * Holds the four Direct3D 11 creation parameters that BufferPool.CreateBuffer passes to the
 * SharpDX Buffer constructor, together with two presets. Default zeroes all four and sets
 * IsDefault; DynamicVertex binds as a vertex buffer with dynamic usage and CPU write access, the
 * preset Upload uses.
 */
using SharpDX;
using SharpDX.Direct3D11;
using System;

namespace WelveLio
{
    internal struct BufferSettings
    {
        internal bool IsDefault;

        [NonSerialized]
        internal BindFlags Bind;
        [NonSerialized]
        internal CpuAccessFlags CpuAccess;
        [NonSerialized]
        internal ResourceUsage Usage;
        [NonSerialized]
        internal ResourceOptionFlags Options;

        /// <summary>
        /// Sets Options to zero and IsDefault to false.
        /// </summary>
        private BufferSettings(BindFlags bind, CpuAccessFlags cpuAccess, ResourceUsage usage)
        {
            this.Bind = bind;
            this.CpuAccess = cpuAccess;
            this.Usage = usage;
            this.Options = 0;
            this.IsDefault = false;
        }

        internal static BufferSettings Default = new BufferSettings()
        {
            IsDefault = true,
            Bind = 0,
            CpuAccess = 0,
            Usage = 0,
            Options = 0
        };
        internal static BufferSettings DynamicVertex = new BufferSettings()
        {
            IsDefault = false,
            Bind = BindFlags.VertexBuffer,
            CpuAccess = CpuAccessFlags.Write,
            Usage = ResourceUsage.Dynamic,
            Options = 0
        };
    }
}
