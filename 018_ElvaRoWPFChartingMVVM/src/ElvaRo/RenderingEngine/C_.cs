/*
 * Defines the Direct3D 9 vertex layouts used by the rendering engine through SharpDX, and a
 * texture wrapper that shares one reference count among its copies. Each vertex struct pairs its
 * fields with a byte size, a fixed-function VertexFormat, a VertexElement declaration, or both.
 * The declaration offsets must match the field offsets, or the GPU reads the wrong bytes.
 * D3D9Texture holds a native Texture or Surface, and its constructors call angha. angha first runs
 * anggz, which adopts whatever Texture or Surface sits in the base field amwwt, and then reads the
 * level-0 size into amwwr and amwws. Copies made by anggw share one RefCounter, so a native object
 * is disposed only by a holder that sees a count of at most 1.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using ElvaRo.RenderingEngine;
using SharpDX.Direct3D9;

namespace ElvaRo.RenderingEngine;

/// <summary>
/// 2D fast, compact vertex structure.
/// </summary>
[StructLayout(LayoutKind.Explicit, Pack = 1, Size = FastVertex2D.SizeInBytes)]
[Description("2D fast, compact vertex structure.")]
internal struct FastVertex2D : RenderingEngineBase.smcib
{
	/// <summary>
	/// X coord.
	/// </summary>
	[FieldOffset(0)]
	[Description("X coord.")]
	public float X;

	/// <summary>
	/// Y coord.
	/// </summary>
	[FieldOffset(4)]
	[Description("Y coord.")]
	public float Y;

	/// <summary>
	/// Color of the vertex.
	/// </summary>
	[FieldOffset(8)]
	[Description("Color of the vertex.")]
	public int Color;

	/// <summary>
	/// Vertex size in bytes.
	/// </summary>
	[Description("Vertex size in bytes.")]
	public const int SizeInBytes = 12;

	/// <summary>
	/// Vertex format.
	/// </summary>
	[Description("Vertex format.")]
	public static VertexFormat Format = VertexFormat.None;

	/// <summary>
	/// Vertex elements.
	/// </summary>
	[Description("Vertex elements.")]
	public static VertexElement[] Elements = new VertexElement[3]
	{
		new VertexElement(0, 0, DeclarationType.Float2, DeclarationMethod.Default, DeclarationUsage.PositionTransformed, 0),
		new VertexElement(0, 8, DeclarationType.Color, DeclarationMethod.Default, DeclarationUsage.Color, 0),
		VertexElement.VertexDeclarationEnd
	};

	/// <summary>
	/// Explicit interface members map the interface's two floats and int onto X, Y and Color, so
	/// the vertex can be read and written through RenderingEngineBase.smcib without the concrete
	/// struct type.
	/// </summary>
	float RenderingEngineBase.smcib.angqg
	{
		get
		{
			return X;
		}
		set
		{
			X = value;
		}
	}

	float RenderingEngineBase.smcib.angqh
	{
		get
		{
			return Y;
		}
		set
		{
			Y = value;
		}
	}

	int RenderingEngineBase.smcib.angqi
	{
		get
		{
			return Color;
		}
		set
		{
			Color = value;
		}
	}

	/// <summary>
	/// Constructor.
	/// </summary>
	[Description("Constructor.")]
	public FastVertex2D(float x, float y, int color)
	{
		// The explicit layout puts X at 0, Y at 4 and Color at 8, which are the offsets Elements
		// declares, so the 12-byte value can be copied straight into a vertex buffer.
		X = x;
		Y = y;
		Color = color;
	}
}

/// <summary>
/// 2D fast paletted, compact vertex structure.
/// </summary>
[StructLayout(LayoutKind.Explicit, Pack = 1, Size = FastPalettedVertex2D.SizeInBytes)]
[Description("2D fast paletted, compact vertex structure.")]
internal struct FastPalettedVertex2D
{
	/// <summary>
	/// X coord.
	/// </summary>
	[FieldOffset(0)]
	[Description("X coord.")]
	public float X;

	/// <summary>
	/// Y coord.
	/// </summary>
	[FieldOffset(4)]
	[Description("Y coord.")]
	public float Y;

	/// <summary>
	/// Value of the vertex.
	/// </summary>
	[FieldOffset(8)]
	[Description("Value of the vertex.")]
	public float Value;

	/// <summary>
	/// Vertex size in bytes.
	/// </summary>
	[Description("Vertex size in bytes.")]
	public const int SizeInBytes = 12;

	/// <summary>
	/// Vertex format.
	/// </summary>
	[Description("Vertex format.")]
	public static VertexFormat Format = VertexFormat.None;

	/// <summary>
	/// Vertex elements.
	/// </summary>
	[Description("Vertex elements.")]
	public static VertexElement[] Elements = new VertexElement[3]
	{
		new VertexElement(0, 0, DeclarationType.Float2, DeclarationMethod.Default, DeclarationUsage.PositionTransformed, 0),
		new VertexElement(0, 8, DeclarationType.Float1, DeclarationMethod.Default, DeclarationUsage.Color, 0),
		VertexElement.VertexDeclarationEnd
	};

	/// <summary>
	/// Constructor.
	/// </summary>
	[Description("Constructor.")]
	public FastPalettedVertex2D(float x, float y, float value)
	{
		// Value sits at offset 8, where Elements declares a single Float1 under the Color usage,
		// so the vertex stage receives a scalar in that slot rather than a packed color.
		X = x;
		Y = y;
		Value = value;
	}
}

/// <summary>
/// 2D fast, compact vertex structure, without coloring
/// </summary>
[StructLayout(LayoutKind.Explicit, Pack = 1, Size = FastUncoloredVertex2D.SizeInBytes)]
[Description("2D fast, compact vertex structure, without coloring")]
internal struct FastUncoloredVertex2D
{
	/// <summary>
	/// X coord.
	/// </summary>
	[FieldOffset(0)]
	[Description("X coord.")]
	public float X;

	/// <summary>
	/// Y coord.
	/// </summary>
	[FieldOffset(4)]
	[Description("Y coord.")]
	public float Y;

	/// <summary>
	/// Vertex size in bytes.
	/// </summary>
	[Description("Vertex size in bytes.")]
	public const int SizeInBytes = 8;

	/// <summary>
	/// Vertex format.
	/// </summary>
	[Description("Vertex format.")]
	public static VertexFormat Format = VertexFormat.None;

	/// <summary>
	/// Vertex elements.
	/// </summary>
	[Description("Vertex elements.")]
	public static VertexElement[] Elements = new VertexElement[2]
	{
		new VertexElement(0, 0, DeclarationType.Float2, DeclarationMethod.Default, DeclarationUsage.Position, 0),
		VertexElement.VertexDeclarationEnd
	};

	/// <summary>
	/// Constructor.
	/// </summary>
	[Description("Constructor.")]
	public FastUncoloredVertex2D(float x, float y)
	{
		// Unlike the other 2D layouts, Elements declares this position with the Position usage
		// rather than PositionTransformed, and there is no color, giving 8 bytes per vertex.
		X = x;
		Y = y;
	}
}

/// <summary>
/// A Float4 at offset 0 covers X, Y, Z and Rhw together, and the color follows at 16, giving 20
/// bytes; Format describes the same layout for the fixed-function path.
/// </summary>
[StructLayout(LayoutKind.Explicit, Pack = 1, Size = TransformedColoredVertex.SizeInBytes)]
internal struct TransformedColoredVertex
{
	/// <summary>
	/// X coord.
	/// </summary>
	[FieldOffset(0)]
	[Description("X coord.")]
	public float X;

	/// <summary>
	/// Y coord.
	/// </summary>
	[FieldOffset(4)]
	[Description("Y coord.")]
	public float Y;

	/// <summary>
	/// Z coord.
	/// </summary>
	[FieldOffset(8)]
	[Description("Z coord.")]
	public float Z;

	/// <summary>
	/// RHW value.
	/// </summary>
	[FieldOffset(12)]
	[Description("RHW value.")]
	public float Rhw;

	/// <summary>
	/// Color.
	/// </summary>
	[FieldOffset(16)]
	[Description("Color.")]
	public int Color;

	/// <summary>
	/// Vertex size in bytes.
	/// </summary>
	[Description("Vertex size in bytes.")]
	public const int SizeInBytes = 20;

	/// <summary>
	/// Vertex format.
	/// </summary>
	[Description("Vertex format.")]
	public static VertexFormat Format = VertexFormat.PositionRhw | VertexFormat.Diffuse;

	/// <summary>
	/// Vertex elements.
	/// </summary>
	[Description("Vertex elements.")]
	public static VertexElement[] Elements = new VertexElement[3]
	{
		new VertexElement(0, 0, DeclarationType.Float4, DeclarationMethod.Default, DeclarationUsage.PositionTransformed, 0),
		new VertexElement(0, 16, DeclarationType.Color, DeclarationMethod.Default, DeclarationUsage.Color, 0),
		VertexElement.VertexDeclarationEnd
	};

	/// <summary>
	/// Constructor, set z value to 0.
	/// </summary>
	[Description("Constructor, set z value to 0.")]
	public TransformedColoredVertex(float x, float y, int color)
	{
		X = x;
		Y = y;
		// Z of 0 and Rhw of 1 leave X and Y as given. An Rhw of 1 is the reciprocal of a w of 1,
		// so there is nothing to divide.
		Z = 0f;
		Rhw = 1f;
		Color = color;
	}
}

/// <summary>
/// Same pretransformed position as TransformedColoredVertex without the color, so a vertex is the
/// four floats alone, 16 bytes.
/// </summary>
[StructLayout(LayoutKind.Explicit, Pack = 1, Size = TransformedVertex.SizeInBytes)]
internal struct TransformedVertex
{
	/// <summary>
	/// X coord.
	/// </summary>
	[FieldOffset(0)]
	[Description("X coord.")]
	public float X;

	/// <summary>
	/// Y coord.
	/// </summary>
	[FieldOffset(4)]
	[Description("Y coord.")]
	public float Y;

	/// <summary>
	/// Z coord.
	/// </summary>
	[FieldOffset(8)]
	[Description("Z coord.")]
	public float Z;

	/// <summary>
	/// RHW value.
	/// </summary>
	[FieldOffset(12)]
	[Description("RHW value.")]
	public float Rhw;

	/// <summary>
	/// Vertex size in bytes.
	/// </summary>
	[Description("Vertex size in bytes.")]
	public const int SizeInBytes = 16;

	/// <summary>
	/// Vertex format.
	/// </summary>
	[Description("Vertex format.")]
	public static VertexFormat Format = VertexFormat.PositionRhw;

	/// <summary>
	/// Vertex elements.
	/// </summary>
	[Description("Vertex elements.")]
	public static VertexElement[] Elements = new VertexElement[2]
	{
		new VertexElement(0, 0, DeclarationType.Float4, DeclarationMethod.Default, DeclarationUsage.Position, 0),
		VertexElement.VertexDeclarationEnd
	};

	/// <summary>
	/// Constructor, set z value to 0.
	/// </summary>
	[Description("Constructor, set z value to 0.")]
	public TransformedVertex(float x, float y)
	{
		X = x;
		Y = y;
		Z = 0f;
		Rhw = 1f;
	}
}

/// <summary>
/// Pairs an index with a reference count; nothing in this file reads or writes it.
/// </summary>
internal class TextureRefInfo
{
	internal int Index;

	internal int RefCount;
}

/// <summary>
/// Wraps a SharpDX Texture or Surface and decides, from a count it may share with copies, when the
/// native object may be disposed.
/// </summary>
internal class D3D9Texture : tasot
{
	/// <summary>
	/// A reference type, so assigning it to a copy in anggw makes both wrappers read and write the
	/// same count. It starts at 1 for the holder that creates it.
	/// </summary>
	private class RefCounter
	{
		public int RefCount = 1;
	}

	internal Texture texture;

	internal Surface surface;

	internal Surface auxSurface;

	internal tasfn.kjris disposedHandler;

	private RefCounter refCounter = new RefCounter();

	/// <summary>
	/// Leaves texture and surface null and does not call angha; anggw uses this when the source
	/// holds neither.
	/// </summary>
	public D3D9Texture()
	{
	}

	public D3D9Texture(Texture texture)
		: base(texture)
	{
		this.texture = texture;
		angha();
	}

	public D3D9Texture(Surface surface)
		: base(surface)
	{
		this.surface = surface;
		angha();
	}

	/// <summary>
	/// Calls COM AddRef on the texture's native pointer and stores the count it returns in the
	/// shared counter. For example, a texture at COM count 1 returns 2, and RefCount becomes 2. A
	/// wrapper holding only a surface, or a disposed texture, is not counted and gets -1.
	/// </summary>
	internal int AddReference()
	{
		if (texture != null && !texture.IsDisposed)
		{
			int refCount = Marshal.AddRef(texture.NativePointer);
			refCounter.RefCount = refCount;
		}
		else
		{
			return -1;
		}
		return refCounter.RefCount;
	}

	/// <summary>
	/// Mirrors AddReference through COM Release and stores the returned count. When no live texture
	/// exists, it sets the count to 0 and returns -1.
	/// </summary>
	internal int ReleaseReference()
	{
		int result;
		if (texture != null && !texture.IsDisposed)
		{
			int refCount = Marshal.Release(texture.NativePointer);
			refCounter.RefCount = refCount;
			result = refCount;
		}
		else
		{
			refCounter.RefCount = 0;
			result = -1;
		}
		return result;
	}

	/// <summary>
	/// The order matters. A pending object in amwwt is adopted first, so it is the one checked for
	/// disposal. The count is then read once, and texture and surface are disposed only if this
	/// holder is the last, at count at most 1. auxSurface is disposed unconditionally.
	/// ReleaseReference comes last: if the texture was just disposed, it sees IsDisposed and sets
	/// the count to 0, and otherwise it lowers the COM count that other holders still use.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			if (amwwt != null)
			{
				anggz();
			}
			int refCount = refCounter.RefCount;
			if (texture != null && refCount <= 1 && !texture.IsDisposed)
			{
				texture.Dispose();
			}
			if (surface != null && refCount <= 1 && !surface.IsDisposed)
			{
				surface.Dispose();
				surface = null;
			}
			if (auxSurface != null)
			{
				auxSurface.Dispose();
				auxSurface = null;
			}
			if (disposedHandler != null)
			{
				disposedHandler(this);
			}
			ReleaseReference();
		}
		// The fields are cleared even when disposing is false, so a finalizer path drops its
		// references without touching native objects.
		texture = null;
		surface = null;
		amszi = null;
		amwwt = null;
		disposedHandler = null;
		auxSurface = null;
		base.Dispose(disposing);
	}

	/// <summary>
	/// Builds a wrapper over the same native texture or surface and then swaps in this instance's
	/// counter, so both share one count. The count is not raised here.
	/// </summary>
	public override tasot anggw()
	{
		D3D9Texture copy;
		if (texture != null)
		{
			copy = new D3D9Texture(texture);
		}
		else if (surface != null)
		{
			copy = new D3D9Texture(surface);
		}
		else
		{
			copy = new D3D9Texture();
		}
		copy.refCounter = refCounter;
		return copy;
	}

	/// <summary>
	/// Returns the held surface, or else level 0 of the texture. angha disposes the level surface
	/// it gets the same way after reading it. With both fields null, this throws a
	/// NullReferenceException.
	/// </summary>
	public override object anggx()
	{
		if (surface != null)
		{
			return surface;
		}
		return texture.GetSurfaceLevel(0);
	}

	/// <summary>
	/// Two wrappers compare equal when the five base fields match, even if they hold different
	/// native objects.
	/// </summary>
	public override bool Equals(object obj)
	{
		if (obj is D3D9Texture)
		{
			D3D9Texture other = obj as D3D9Texture;
			return other.amwnk == amwnk && other.amwwr == amwwr && other.amwws == amwws && other.amwwp == amwwp && other.amwwq == amwwq;
		}
		return false;
	}

	public override void anggy(Stream stream)
	{
		// The count is lowered before the comparison, so the old texture is disposed when this was
		// its last holder (count at most 1 before this call).
		if (--refCounter.RefCount <= 0 && texture != null)
		{
			texture.Dispose();
		}
		// auxSurface belongs to this wrapper alone, so it is dropped without checking the count.
		if (auxSurface != null)
		{
			auxSurface.Dispose();
			auxSurface = null;
		}
		// A fresh counter keeps the newly loaded texture out of the count still shared by copies
		// of the old one. The device comes from amszi.angah() through an as cast, so a non-Device
		// result is passed as null.
		refCounter = new RefCounter();
		texture = Texture.FromStream(amszi.angah() as Device, stream);
		surface = null;
	}

	/// <summary>
	/// Adopts the Texture or Surface in amwwt in place of the current one. The old object is
	/// disposed only when this is its last holder and the incoming object is a different one. For
	/// example, at count 1 with surface A held and B pending, A is disposed, the old shared counter
	/// drops to 0 for any copies, and a new counter at 1 is installed. At count 2, A stays alive
	/// for the copy, and this wrapper switches to B while keeping the shared counter. When amwwt is
	/// neither type, nothing changes.
	/// </summary>
	public override void anggz()
	{
		bool released = false;
		int refCount = refCounter.RefCount;
		if (amwwt is Surface)
		{
			if (refCount <= 1 && surface != amwwt)
			{
				if (surface != null)
				{
					surface.Dispose();
				}
				released = true;
			}
			surface = amwwt as Surface;
			// Only the reference is cleared; a texture held alongside is not disposed on this
			// path.
			texture = null;
			if (auxSurface != null)
			{
				auxSurface.Dispose();
				auxSurface = null;
			}
		}
		else if (amwwt is Texture)
		{
			if (refCount <= 1 && amwwt != texture)
			{
				if (texture != null)
				{
					texture.Dispose();
				}
				released = true;
			}
			texture = amwwt as Texture;
			if (auxSurface != null)
			{
				auxSurface.Dispose();
				auxSurface = null;
			}
			// As in the surface branch, the old surface reference is dropped without being
			// disposed.
			surface = null;
		}
		if (released)
		{
			refCounter.RefCount--;
			refCounter = new RefCounter();
		}
	}

	/// <summary>
	/// Stores the level-0 width and height after adopting any pending object. For example, a 512 by
	/// 256 texture sets amwwr to 512 and amwws to 256. A missing or disposed resource gives 0 by 0.
	/// </summary>
	public override void angha()
	{
		anggz();
		if (texture != null && !texture.IsDisposed)
		{
			Surface surfaceLevel = texture.GetSurfaceLevel(0);
			amwwr = surfaceLevel.Description.Width;
			amwws = surfaceLevel.Description.Height;
			// GetSurfaceLevel hands back a new Surface object, which is disposed once its
			// description has been read.
			surfaceLevel.Dispose();
		}
		else if (surface != null && !surface.IsDisposed)
		{
			amwwr = surface.Description.Width;
			amwws = surface.Description.Height;
		}
		else
		{
			amwwr = 0;
			amwws = 0;
		}
	}
}

/// <summary>
/// Without an explicit layout, the fields are laid out in order: three floats and an int make 16
/// bytes, with Color at 12 as Elements declares.
/// </summary>
internal struct ColoredVertex
{
	public float X;

	public float Y;

	public float Z;

	public int Color;

	public SharpDX.Vector3 Position
	{
		get
		{
			return new SharpDX.Vector3(X, Y, Z);
		}
		set
		{
			X = value.X;
			Y = value.Y;
			Z = value.Z;
		}
	}

	/// <summary>
	/// Vertex size in bytes.
	/// </summary>
	public const int SizeInBytes = 16;

	/// <summary>
	/// Vertex format.
	/// </summary>
	public const VertexFormat Format = VertexFormat.Position | VertexFormat.Diffuse;

	/// <summary>
	/// Vertex elements.
	/// </summary>
	public static VertexElement[] Elements = new VertexElement[3]
	{
		new VertexElement(0, 0, DeclarationType.Float3, DeclarationMethod.Default, DeclarationUsage.Position, 0),
		new VertexElement(0, 12, DeclarationType.Color, DeclarationMethod.Default, DeclarationUsage.Color, 0),
		VertexElement.VertexDeclarationEnd
	};

	/// <summary>
	/// Stream 0 supplies the per-vertex position. Stream 1 supplies records of 16 bytes: a Float3
	/// under TextureCoordinate index 1 at offset 0 and a color at offset 12. This lets a second
	/// buffer carry a value per instance.
	/// </summary>
	public static VertexElement[] InstancingElements = new VertexElement[4]
	{
		new VertexElement(0, 0, DeclarationType.Float3, DeclarationMethod.Default, DeclarationUsage.Position, 0),
		new VertexElement(1, 0, DeclarationType.Float3, DeclarationMethod.Default, DeclarationUsage.TextureCoordinate, 1),
		new VertexElement(1, 12, DeclarationType.Color, DeclarationMethod.Default, DeclarationUsage.Color, 0),
		VertexElement.VertexDeclarationEnd
	};

	public ColoredVertex(SharpDX.Vector3 position, int color)
	{
		X = position.X;
		Y = position.Y;
		Z = position.Z;
		Color = color;
	}

	public ColoredVertex(float x, float y, float z, int color)
	{
		X = x;
		Y = y;
		Z = z;
		Color = color;
	}
}

/// <summary>
/// Elements declares Value at offset 12 under the PointSize usage, so the scalar reaches the vertex
/// stage through that slot.
/// </summary>
internal struct PalettedVertex
{
	public float X;

	public float Y;

	public float Z;

	public float Value;

	public const int SizeInBytes = 16;

	public const VertexFormat Format = VertexFormat.Position | VertexFormat.Diffuse;

	public static VertexElement[] Elements = new VertexElement[3]
	{
		new VertexElement(0, 0, DeclarationType.Float3, DeclarationMethod.Default, DeclarationUsage.Position, 0),
		new VertexElement(0, 12, DeclarationType.Float1, DeclarationMethod.Default, DeclarationUsage.PointSize, 0),
		VertexElement.VertexDeclarationEnd
	};

	public PalettedVertex(SharpDX.Vector3 position, float value)
	{
		X = position.X;
		Y = position.Y;
		Z = position.Z;
		Value = value;
	}

	public PalettedVertex(float x, float y, float z, float value)
	{
		X = x;
		Y = y;
		Z = z;
		Value = value;
	}
}

/// <summary>
/// The field order of position, color and texture coordinates matches the order a fixed-function
/// Format lays out, giving 24 bytes. There is no element declaration, so this type is described
/// only through Format.
/// </summary>
internal struct ColoredTexturedVertex
{
	public float X;

	public float Y;

	public float Z;

	public int Color;

	public float Tu;

	public float Tv;

	public SharpDX.Vector3 Position
	{
		get
		{
			return new SharpDX.Vector3(X, Y, Z);
		}
		set
		{
			X = value.X;
			Y = value.Y;
			Z = value.Z;
		}
	}

	public const int SizeInBytes = 24;

	public const VertexFormat Format = VertexFormat.Position | VertexFormat.Diffuse | VertexFormat.Texture1;

	public ColoredTexturedVertex(SharpDX.Vector3 position, int color, float tu, float tv)
	{
		X = position.X;
		Y = position.Y;
		Z = position.Z;
		Color = color;
		Tu = tu;
		Tv = tv;
	}

	public ColoredTexturedVertex(float x, float y, float z, int color, float tu, float tv)
	{
		X = x;
		Y = y;
		Z = z;
		Color = color;
		Tu = tu;
		Tv = tv;
	}
}

/// <summary>
/// Six floats, a position followed by a normal, make 24 bytes in the order Format expects. As with
/// ColoredTexturedVertex, there is no element declaration.
/// </summary>
internal struct NormalVertex
{
	public float X;

	public float Y;

	public float Z;

	public float Nx;

	public float Ny;

	public float Nz;

	public SharpDX.Vector3 Position
	{
		get
		{
			return new SharpDX.Vector3(X, Y, Z);
		}
		set
		{
			X = value.X;
			Y = value.Y;
			Z = value.Z;
		}
	}

	public SharpDX.Vector3 Normal
	{
		get
		{
			return new SharpDX.Vector3(Nx, Ny, Nz);
		}
		set
		{
			Nx = value.X;
			Ny = value.Y;
			Nz = value.Z;
		}
	}

	/// <summary>
	/// Vertex size in bytes.
	/// </summary>
	public const int SizeInBytes = 24;

	/// <summary>
	/// Vertex format.
	/// </summary>
	public const VertexFormat Format = VertexFormat.Position | VertexFormat.Normal;

	public NormalVertex(SharpDX.Vector3 position, SharpDX.Vector3 normal)
	{
		X = position.X;
		Y = position.Y;
		Z = position.Z;
		Nx = normal.X;
		Ny = normal.Y;
		Nz = normal.Z;
	}

	public NormalVertex(float x, float y, float z, float nx, float ny, float nz)
	{
		X = x;
		Y = y;
		Z = z;
		Nx = nx;
		Ny = ny;
		Nz = nz;
	}
}

/// <summary>
/// Two Vector3 fields and an int give 28 bytes, with the normal at 12 and the color at 24, matching
/// Elements.
/// </summary>
internal struct ColoredNormalVertex
{
	/// <summary>
	/// Vertex coordinates.
	/// </summary>
	public SharpDX.Vector3 Position;

	/// <summary>
	/// Normal.
	/// </summary>
	public SharpDX.Vector3 Normal;

	/// <summary>
	/// Color.
	/// </summary>
	public int Color;

	/// <summary>
	/// Vertex size in bytes.
	/// </summary>
	public const int SizeInBytes = 28;

	/// <summary>
	/// Vertex format.
	/// </summary>
	public const VertexFormat Format = VertexFormat.Position | VertexFormat.Normal | VertexFormat.Diffuse;

	/// <summary>
	/// Vertex elements.
	/// </summary>
	public static VertexElement[] Elements = new VertexElement[4]
	{
		new VertexElement(0, 0, DeclarationType.Float3, DeclarationMethod.Default, DeclarationUsage.Position, 0),
		new VertexElement(0, 12, DeclarationType.Float3, DeclarationMethod.Default, DeclarationUsage.Normal, 0),
		new VertexElement(0, 24, DeclarationType.Color, DeclarationMethod.Default, DeclarationUsage.Color, 0),
		VertexElement.VertexDeclarationEnd
	};

	public ColoredNormalVertex(SharpDX.Vector3 position, SharpDX.Vector3 normal, int color)
	{
		Position = position;
		Normal = normal;
		Color = color;
	}

	public ColoredNormalVertex(float x, float y, float z, float nx, float ny, float nz, int color)
	{
		Position.X = x;
		Position.Y = y;
		Position.Z = z;
		Normal.X = nx;
		Normal.Y = ny;
		Normal.Z = nz;
		Color = color;
	}
}

/// <summary>
/// SizeInBytes is measured with Marshal.SizeOf on each access. Two Vector3 fields and a float give
/// 28 bytes, and Value at 24 is declared as PointSize.
/// </summary>
internal struct PalettedNormalVertex
{
	/// <summary>
	/// Vertex coordinates.
	/// </summary>
	public SharpDX.Vector3 Position;

	/// <summary>
	/// Normal.
	/// </summary>
	public SharpDX.Vector3 Normal;

	/// <summary>
	/// Palette index.
	/// </summary>
	public float Value;

	/// <summary>
	/// Vertex format.
	/// </summary>
	public const VertexFormat Format = VertexFormat.Position | VertexFormat.Normal | VertexFormat.Diffuse;

	/// <summary>
	/// Vertex size in bytes.
	/// </summary>
	public static int SizeInBytes => Marshal.SizeOf(typeof(PalettedNormalVertex));

	/// <summary>
	/// Vertex elements.
	/// </summary>
	public static VertexElement[] Elements = new VertexElement[4]
	{
		new VertexElement(0, 0, DeclarationType.Float3, DeclarationMethod.Default, DeclarationUsage.Position, 0),
		new VertexElement(0, 12, DeclarationType.Float3, DeclarationMethod.Default, DeclarationUsage.Normal, 0),
		new VertexElement(0, 24, DeclarationType.Float1, DeclarationMethod.Default, DeclarationUsage.PointSize, 0),
		VertexElement.VertexDeclarationEnd
	};

	public PalettedNormalVertex(SharpDX.Vector3 position, SharpDX.Vector3 normal, float value)
	{
		Position = position;
		Normal = normal;
		Value = value;
	}

	public PalettedNormalVertex(float x, float y, float z, float nx, float ny, float nz, float value)
	{
		Position.X = x;
		Position.Y = y;
		Position.Z = z;
		Normal.X = nx;
		Normal.Y = ny;
		Normal.Z = nz;
		Value = value;
	}
}

/// <summary>
/// The size is measured the same way: 12 + 12 + 8 gives 32 bytes, with texture coordinates at
/// offset 24 under TextureCoordinate index 0.
/// </summary>
internal struct TexturedNormalVertex
{
	public SharpDX.Vector3 Position;

	public SharpDX.Vector3 Normal;

	public SharpDX.Vector2 TexCoord;

	public const VertexFormat Format = VertexFormat.Position | VertexFormat.Normal | VertexFormat.Texture1;

	public static int SizeInBytes => Marshal.SizeOf(typeof(TexturedNormalVertex));

	public static VertexElement[] Elements = new VertexElement[4]
	{
		new VertexElement(0, 0, DeclarationType.Float3, DeclarationMethod.Default, DeclarationUsage.Position, 0),
		new VertexElement(0, 12, DeclarationType.Float3, DeclarationMethod.Default, DeclarationUsage.Normal, 0),
		new VertexElement(0, 24, DeclarationType.Float2, DeclarationMethod.Default, DeclarationUsage.TextureCoordinate, 0),
		VertexElement.VertexDeclarationEnd
	};

	public TexturedNormalVertex(SharpDX.Vector3 position, SharpDX.Vector3 normal, float tu, float tv)
	{
		Position = position;
		Normal = normal;
		TexCoord.X = tu;
		TexCoord.Y = tv;
	}

	public TexturedNormalVertex(float x, float y, float z, float nx, float ny, float nz, float tu, float tv)
	{
		Position.X = x;
		Position.Y = y;
		Position.Z = z;
		Normal.X = nx;
		Normal.Y = ny;
		Normal.Z = nz;
		TexCoord.X = tu;
		TexCoord.Y = tv;
	}
}

/// <summary>
/// Direction at 12 is declared as TextureCoordinate index 1, texture coordinates at 24 as index 0,
/// and the color at 32. This gives 36 bytes, which SizeInBytes reports through Marshal.SizeOf.
/// </summary>
internal struct DirectedColoredVertex
{
	public SharpDX.Vector3 Position;

	public SharpDX.Vector3 Direction;

	public SharpDX.Vector2 TexCoord;

	public int Color;

	public const VertexFormat Format = VertexFormat.Position | VertexFormat.Diffuse | VertexFormat.Texture1;

	public static int SizeInBytes => Marshal.SizeOf(typeof(DirectedColoredVertex));

	public static VertexElement[] Elements = new VertexElement[5]
	{
		new VertexElement(0, 0, DeclarationType.Float3, DeclarationMethod.Default, DeclarationUsage.Position, 0),
		new VertexElement(0, 12, DeclarationType.Float3, DeclarationMethod.Default, DeclarationUsage.TextureCoordinate, 1),
		new VertexElement(0, 24, DeclarationType.Float2, DeclarationMethod.Default, DeclarationUsage.TextureCoordinate, 0),
		new VertexElement(0, 32, DeclarationType.Color, DeclarationMethod.Default, DeclarationUsage.Color, 0),
		VertexElement.VertexDeclarationEnd
	};

	public DirectedColoredVertex(SharpDX.Vector3 position, SharpDX.Vector3 direction, int color, float tu, float tv)
	{
		Position = position;
		Direction = direction;
		Color = color;
		TexCoord.X = tu;
		TexCoord.Y = tv;
	}

	public DirectedColoredVertex(float x, float y, float z, float dx, float dy, float dz, int color, float tu, float tv)
	{
		Position.X = x;
		Position.Y = y;
		Position.Z = z;
		Direction.X = dx;
		Direction.Y = dy;
		Direction.Z = dz;
		Color = color;
		TexCoord.X = tu;
		TexCoord.Y = tv;
	}
}
