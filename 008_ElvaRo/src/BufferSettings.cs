/*
 * Bundles the usage, bind, CPU access and option flags that BufferPool.CreateBuffer passes to the
 * SharpDX buffer constructor, with two ready-made presets.
 */
using System;

internal struct BufferSettings
{
    internal bool isDefault;

    [NonSerialized]
    internal SharpDX.Direct3D11.BindFlags bindFlags;

    [NonSerialized]
    internal SharpDX.Direct3D11.CpuAccessFlags cpuAccessFlags;

    [NonSerialized]
    internal SharpDX.Direct3D11.ResourceUsage usage;

    [NonSerialized]
    internal SharpDX.Direct3D11.ResourceOptionFlags optionFlags;

    internal static BufferSettings Default = new BufferSettings
    {
        isDefault = true,
        bindFlags = SharpDX.Direct3D11.BindFlags.None,
        cpuAccessFlags = SharpDX.Direct3D11.CpuAccessFlags.None,
        usage = SharpDX.Direct3D11.ResourceUsage.Default,
        optionFlags = SharpDX.Direct3D11.ResourceOptionFlags.None
    };

    /// <summary>
    /// Dynamic usage with CPU write access lets the CPU rewrite the vertex buffer by mapping it,
    /// the pairing Direct3D 11 requires for dynamic resources; EnsureBuffer acquires all its
    /// buffers with this preset.
    /// </summary>
    internal static BufferSettings DynamicVertexBuffer = new BufferSettings
    {
        isDefault = false,
        bindFlags = SharpDX.Direct3D11.BindFlags.VertexBuffer,
        cpuAccessFlags = SharpDX.Direct3D11.CpuAccessFlags.Write,
        usage = SharpDX.Direct3D11.ResourceUsage.Dynamic,
        optionFlags = SharpDX.Direct3D11.ResourceOptionFlags.None
    };

    /// <summary>
    /// Every field is assigned here, as a struct constructor must do; optionFlags is always None
    /// and isDefault false.
    /// </summary>
    private BufferSettings(SharpDX.Direct3D11.BindFlags bindFlags, SharpDX.Direct3D11.CpuAccessFlags cpuAccessFlags, SharpDX.Direct3D11.ResourceUsage usage)
    {
        this.bindFlags = bindFlags;
        this.cpuAccessFlags = cpuAccessFlags;
        this.usage = usage;
        this.optionFlags = SharpDX.Direct3D11.ResourceOptionFlags.None;
        this.isDefault = false;
    }
}
