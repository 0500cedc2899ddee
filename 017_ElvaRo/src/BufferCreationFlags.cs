/*
 * Groups the Direct3D11 bind, CPU access, usage and option flags used to create a buffer, with two
 * preset instances: a plain default-usage preset and a CPU-writable dynamic vertex buffer preset.
 */
using SharpDX.Direct3D11;
using System;

/// <summary>
/// Creation flags for a GPU buffer resource.
/// </summary>
internal struct BufferCreationFlags
{
	/// <summary>
	/// Only this field lacks NonSerialized, so it alone is kept when the struct is serialized; it
	/// is true only in the Default preset.
	/// </summary>
	internal bool IsDefault;

	[NonSerialized]
	internal BindFlags Bind;

	[NonSerialized]
	internal CpuAccessFlags CpuAccess;

	[NonSerialized]
	internal ResourceOptionFlags Options;

	[NonSerialized]
	internal ResourceUsage Usage;

	/// <summary>
	/// Options is not a parameter, so this constructor always sets it to None and marks the result
	/// as non-default.
	/// </summary>
	private BufferCreationFlags(BindFlags bind, CpuAccessFlags cpuAccess, ResourceUsage usage)
	{
		this.Bind = bind;
		this.CpuAccess = cpuAccess;
		this.Usage = usage;
		this.Options = ResourceOptionFlags.None;
		this.IsDefault = false;
	}

	/// <summary>
	/// Default buffer.
	/// </summary>
	internal static BufferCreationFlags Default = new BufferCreationFlags()
	{
		IsDefault = true,
		Bind = BindFlags.None,
		CpuAccess = CpuAccessFlags.None,
		Usage = ResourceUsage.Default,
		Options = ResourceOptionFlags.None,
	};

	/// <summary>
	/// Dynamic vertex buffer.
	/// </summary>
	internal static BufferCreationFlags DynamicVertexBuffer = new BufferCreationFlags()
	{
		IsDefault = false,
		Bind = BindFlags.VertexBuffer,
		CpuAccess = CpuAccessFlags.Write,
		Usage = ResourceUsage.Dynamic,
		Options = ResourceOptionFlags.None,
	};
}
