/*
 * Defines Direct3D 9 vertex layouts and a texture wrapper for the DX9 renderer. Each vertex struct
 * pairs its field layout with fixed-function format flags, a byte stride and a VertexElement
 * declaration, and the stride must agree with the element offsets. TextureUV holds either a
 * Texture or a Surface. It shares one counter object among its shallow copies and frees native
 * resources only when that counter shows no other holder. UpdateFromObject brings these fields in
 * line with the base object; UpdateSize, Dispose and the constructors all call it before they read
 * them.
 */
using System;

using SharpDX;
using SharpDX.Direct3D9;
using SharpDX.Mathematics.Interop;
using System.Runtime.InteropServices;
using System.ComponentModel;
using ElvaRo.RenderingEngine;

namespace ElvaRo.RenderingEngine9
{
	/// <summary>
	/// Vertex struct for not colored 2D vertex
	/// </summary>
	[StructLayout(LayoutKind.Explicit, Pack = 1, Size = 16)]
	internal struct NotColored2DVertexDirectX
	{
		/// <summary>
		/// Explicit offsets with Pack = 1 and Size = 16 place the four floats at bytes 0, 4, 8 and
		/// 12, so the struct matches the single Float4 element and StrideSize.
		/// </summary>
		[Description("X coord.")]
		[FieldOffset(0)]public float X;
		[Description("Y coord.")]
		[FieldOffset(4)]public float Y;
		[Description("Z coord.")]
		[FieldOffset(8)]public float Z;
		[Description("RHW value.")]
		[FieldOffset(12)]public float RHW;

		/// <summary>
		/// Keep this equal to the Size in StructLayout; changing one without the other puts them
		/// out of step.
		/// </summary>
		[Description("Vertex size in bytes.")]
		public const int StrideSize = 16;
		[Description("Vertex format.")]
		public static VertexFormat Format =
			VertexFormat.PositionRhw;
		/// <summary>
		/// The four floats go in stream 0 as one Float4 at offset 0, and VertexDeclarationEnd
		/// terminates the array.
		/// </summary>
		[Description("Vertex elements.")]
		public static VertexElement[] VertexElements = new[]{
			new VertexElement(0, 0, DeclarationType.Float4, DeclarationMethod.Default, DeclarationUsage.Position, 0),
			VertexElement.VertexDeclarationEnd
		};

		[Description("Constructor, set z value to 0.")]
		public NotColored2DVertexDirectX(float x, float y)
		{
			X = x;
			Y = y;
			Z = 0;
			// Both constructors set RHW to 1; any other value can only come from assigning the
			// field directly.
			RHW = 1f;
		}

		[Description("Constructor.")]
		public NotColored2DVertexDirectX(float x, float y, float z)
		{
			X = x;
			Y = y;
			Z = z;
			RHW = 1f;
		}
	}

	/// <summary>
	/// Plain holder of a buffer's byte size and element count; both stay 0 until assigned.
	/// </summary>
	internal class BufferExtInfo
	{
		internal Int32 SizeInBytes;
		internal Int32 Count;

		public BufferExtInfo()
		{ }
	}

	#region Texture for DX9

	/// <summary>
	/// Texture is always 2d so no need to use other texture types.
	/// </summary>
	internal class TextureUV : TextureUVBase
	{
		/// <summary>
		/// After UpdateFromObject, at most one of m_texture and m_surface stays set, because each
		/// branch nulls the other.
		/// </summary>
		internal Texture m_texture;	// Texture object for complete texture
		internal Surface m_surface;  // could also be texture surface
		/// <summary>
		/// Disposed and cleared on every update and on Dispose, so it never outlives a change of
		/// the underlying object.
		/// </summary>
		internal Surface m_surfaceFromTexture;
		/// <summary>
		/// Invoked with this instance during Dispose when disposing is true, before the reference
		/// count is lowered.
		/// </summary>
		internal RenderingEngine9.TextureRemovalDelegate m_dRemoveTexture;
		public TextureUV() : base() { }
		/// <summary>
		/// UpdateSize runs UpdateFromObject first and then reads width and height from the held
		/// object.
		/// </summary>
		public TextureUV(Texture o) : base(o)
		{
			m_texture = o;
			UpdateSize();
		}
		public TextureUV(Surface o) : base(o)
		{
			m_surface = o;
			UpdateSize();
		}
		/// <summary>
		/// A reference type, so ShallowCopy can share one counter across copies; a new counter
		/// starts at 1.
		/// </summary>
		private class RefCountClass
		{
			public Int32 Count = 1;
			public RefCountClass() { }
		}
		RefCountClass m_RefCount = new RefCountClass();
		/// <summary>
		/// Marshal.AddRef returns the new native COM count, which is stored in the shared counter;
		/// with no live texture the counter is left alone and -1 is returned.
		/// </summary>
		internal Int32 AddRefCount()
		{
			if (m_texture != null && !m_texture.IsDisposed)
			{
				m_RefCount.Count = Marshal.AddRef(m_texture.NativePointer); ;
			}
			else return (-1);
			return m_RefCount.Count;
		}
		/// <summary>
		/// Marshal.Release returns the remaining native count; with no live texture the shared
		/// counter is forced to 0 and -1 is returned.
		/// </summary>
		internal Int32 DecRefCount()
		{
			if (m_texture != null && !m_texture.IsDisposed)
			{
				m_RefCount.Count = Marshal.Release(m_texture.NativePointer); ;
			}
			else
			{
				m_RefCount.Count = 0;
				return (-1);
			}
			return m_RefCount.Count;
		}
		/// <summary>
		/// With count 1, the texture is disposed; DecRefCount then sees it disposed, sets the
		/// shared count to 0 and returns -1. With count 3, the texture is kept for the other
		/// copies, and Release lowers the native count and stores the result.
		/// </summary>
		protected override void Dispose(Boolean disposing)
		{
			if (disposing)
			{
				if (m_object != null)
				{
					UpdateFromObject();
				}
				// Read after UpdateFromObject, because that call may replace m_RefCount with a
				// fresh counter.
				Int32 iRef = m_RefCount.Count;
				if (m_texture != null)
				{
					if (iRef <= 1 && !m_texture.IsDisposed)
					{
						m_texture.Dispose();
					}
				}
				if (m_surface != null)
				{
					if (iRef <= 1 && !m_surface.IsDisposed)
					{
						m_surface.Dispose();
						m_surface = null;
					}
				}
				if (m_surfaceFromTexture != null)
				{
					m_surfaceFromTexture.Dispose();
					m_surfaceFromTexture = null;
				}
				if (m_dRemoveTexture != null)
					m_dRemoveTexture(this);
				DecRefCount();
			}
			// These references are cleared whether or not disposing is true, so the wrapper drops
			// its native objects and callback in every case.
			m_texture = null;
			m_surface = null;
			m_renderDevice = null;
			m_object = null;
			m_dRemoveTexture = null;
			m_surfaceFromTexture = null;
			base.Dispose(disposing);
		}
		/// <summary>
		/// The copy's own new counter is replaced with this one, so both see the same Count, and
		/// only a dispose made while Count is at most 1 frees the shared object.
		/// </summary>
		public override TextureUVBase ShallowCopy()
		{
			TextureUV tex;
			if (m_texture != null)
				tex = new TextureUV(m_texture);
			else if (m_surface != null)
				tex = new TextureUV(m_surface);
			else tex = new TextureUV();
			tex.m_RefCount = m_RefCount;
			return tex;
		}
		/// <summary>
		/// When both fields are null, the m_texture dereference throws; a surface taken from the
		/// texture is not kept in m_surfaceFromTexture here.
		/// </summary>
		public override Object GetRenderTargetSurface()
		{
			if (m_surface != null) return m_surface;
			else return m_texture.GetSurfaceLevel(0);
		}
		/// <summary>
		/// Equality compares ID, size and UV fields only, so two wrappers around different native
		/// objects with equal values compare equal.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj is TextureUV)
			{
				TextureUV obj2 = obj as TextureUV;
				return (obj2.ID == ID
					&& obj2.m_iWidth == m_iWidth
					&& obj2.m_iHeight == m_iHeight
					&& obj2.m_fU == m_fU
					&& obj2.m_fV == m_fV);
			}
			return false;
		}

		public override void UpdateFromStream(System.IO.Stream ms)
		{
			// The pre-decrement lowers the count before reading it, so a count of 1 gives
			// refCount 0 and the texture is disposed here; a higher count leaves it for other copies.
			Int32 refCount = --m_RefCount.Count;
			if (refCount <= 0 && m_texture != null)
			{
				m_texture.Dispose();
			}
			if (m_surfaceFromTexture != null)
			{
				m_surfaceFromTexture.Dispose();
				m_surfaceFromTexture = null;
			}
			// The new texture gets its own counter at 1, detached from copies that still share the
			// old one.
			m_RefCount = new RefCountClass();
			// The device is cast with as, so GetDevice must return a Direct3D 9 Device for the
			// load to receive one.
			m_texture = Texture.FromStream(m_renderDevice.GetDevice() as Device, ms);
			m_surface = null;
		}

		/// <summary>
		/// If this wrapper is the sole holder (count of 1 or less) and m_object is a different
		/// object, the old one is disposed and a fresh counter is made. For example, at count 1 a
		/// new Surface disposes the old m_surface and leaves the counter at 1. At count 2 the old
		/// object is kept for the other copy and the counter stays shared. If m_object is neither
		/// type, nothing changes.
		/// </summary>
		public override void UpdateFromObject()
		{
			Boolean removeRef = false;
			Int32 refCount = m_RefCount.Count;
			if (m_object is Surface)
			{
				if (refCount <= 1 && m_surface != m_object)
				{
					if (m_surface != null)
						m_surface.Dispose();
					removeRef = true;
				}
				m_surface = m_object as Surface;
				m_texture = null;
				if (m_surfaceFromTexture != null)
				{
					m_surfaceFromTexture.Dispose();
					m_surfaceFromTexture = null;
				}
			}
			else if (m_object is Texture)
			{
				if (refCount <= 1 && m_object != m_texture)
				{
					if (m_texture != null)
						m_texture.Dispose();
					removeRef = true;
				}
				m_texture = m_object as Texture;
				if (m_surfaceFromTexture != null)
				{
					m_surfaceFromTexture.Dispose();
					m_surfaceFromTexture = null;
				}
				m_surface = null;
			}
			if (removeRef)
			{
				// The old shared counter is lowered before it is replaced, so a copy still
				// pointing at it sees the drop.
				m_RefCount.Count--;
				m_RefCount = new RefCountClass();
			}
		}

		/// <summary>
		/// Texture size takes precedence and comes from mip level 0. That temporary surface is
		/// disposed right after it is read. With nothing live, the size is 0 by 0.
		/// </summary>
		public override void UpdateSize()
		{
			UpdateFromObject();
			if (m_texture != null && !m_texture.IsDisposed)
			{
				Surface srf = m_texture.GetSurfaceLevel(0);
				m_iWidth = srf.Description.Width;
				m_iHeight = srf.Description.Height;
				srf.Dispose();
			}
			else if (m_surface != null && !m_surface.IsDisposed)
			{
				m_iWidth = m_surface.Description.Width;
				m_iHeight = m_surface.Description.Height;
			}
			else
			{
				m_iWidth = 0;
				m_iHeight = 0;
			}
		}
	}
	#endregion //Texture for DX9


	#region Vertex Structure *************************************************

	/// <summary>
	/// PositionColored structure.
	/// </summary>
	internal struct PositionColored
	{
		/// <summary>
		/// No layout attribute is given, so the default sequential struct layout applies: three
		/// floats and an Int32 make 16 bytes, with Color at offset 12, matching StrideSize.
		/// </summary>
		public float X;
		public float Y;
		public float Z;
		public Int32 Color;

		public const VertexFormat Format =
			VertexFormat.Position | VertexFormat.Diffuse;
		public const Int32 StrideSize = 16;

		public SharpDX.Vector3 Position
		{
			get { return new SharpDX.Vector3(X, Y, Z); }
			set { X = value.X; Y = value.Y; Z = value.Z; }
		}
		public PositionColored(SharpDX.Vector3 position, Int32 color)
		{
			X = position.X;
			Y = position.Y;
			Z = position.Z;
			Color = color;
		}
		public PositionColored(float xvalue, float yvalue, float zvalue, Int32 c)
		{
			X = xvalue;
			Y = yvalue;
			Z = zvalue;
			Color = c;
		}
		public static VertexElement[] VertexElements = new[]{
			new VertexElement(0, 0, DeclarationType.Float3, DeclarationMethod.Default, DeclarationUsage.Position, 0),
			new VertexElement( 0, 12, DeclarationType.Color, DeclarationMethod.Default, DeclarationUsage.Color, 0),
			VertexElement.VertexDeclarationEnd
		};
		/// <summary>
		/// In this declaration, stream 0 carries only the per-vertex position. Stream 1 carries a
		/// Float3 as TEXCOORD1 at offset 0 and the color at offset 12, so each stream 1 entry spans
		/// 16 bytes.
		/// </summary>
		public static VertexElement[] InstancedVertexElements = new[]{
			new VertexElement(0, 0, DeclarationType.Float3, DeclarationMethod.Default, DeclarationUsage.Position, 0),
			new VertexElement(1, 0, DeclarationType.Float3, DeclarationMethod.Default, DeclarationUsage.TextureCoordinate, 1),
			new VertexElement( 1, 12, DeclarationType.Color, DeclarationMethod.Default, DeclarationUsage.Color, 0),
			VertexElement.VertexDeclarationEnd
		};
	}

	/// <summary>
	/// PositionValue structure.
	/// </summary>
	internal struct PositionValue
	{
		public float X;
		public float Y;
		public float Z;
		public float Value;

		public const VertexFormat Format =
			VertexFormat.Position | VertexFormat.Diffuse;
		public const Int32 StrideSize = 16;

		public PositionValue(SharpDX.Vector3 position, float value)
		{
			X = position.X;
			Y = position.Y;
			Z = position.Z;
			Value = value;
		}
		public PositionValue(float xvalue, float yvalue, float zvalue, float value)
		{
			X = xvalue;
			Y = yvalue;
			Z = zvalue;
			Value = value;
		}
		/// <summary>
		/// Value is declared as a Float1 with PointSize usage at offset 12, right after the three
		/// position floats.
		/// </summary>
		public static VertexElement[] VertexElements = new[]{
			new VertexElement(0, 0, DeclarationType.Float3, DeclarationMethod.Default, DeclarationUsage.Position, 0),
			new VertexElement(0, 12, DeclarationType.Float1, DeclarationMethod.Default, DeclarationUsage.PointSize, 0),
			VertexElement.VertexDeclarationEnd
		};
	}
	/// <summary>
	/// PositionNormalColored structure.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct PositionNormalColored
	{
		public SharpDX.Vector3 Position;
		public SharpDX.Vector3 Normal;
		public Int32 Color;

		public const VertexFormat Format =
			VertexFormat.Position | VertexFormat.Normal | VertexFormat.Diffuse;
		/// <summary>
		/// 12 bytes of position, 12 of normal and 4 of color give 28.
		/// </summary>
		public const Int32 StrideSize = 28;

		public PositionNormalColored(SharpDX.Vector3 position, SharpDX.Vector3 normal, Int32 color)
		{
			Position = position;
			Normal = normal;
			Color = color;
		}
		public PositionNormalColored(float xvalue, float yvalue, float zvalue,
			float nxvalue, float nyvalue, float nzvalue, Int32 color)
		{
			Position.X = xvalue;
			Position.Y = yvalue;
			Position.Z = zvalue;
			Normal.X = nxvalue;
			Normal.Y = nyvalue;
			Normal.Z = nzvalue;
			Color = color;
		}

		public static VertexElement[] VertexElements = new[]{
			new VertexElement(0, 0, DeclarationType.Float3, DeclarationMethod.Default, DeclarationUsage.Position, 0),
			new VertexElement(0, 12, DeclarationType.Float3, DeclarationMethod.Default, DeclarationUsage.Normal, 0),
			new VertexElement(0, 24, DeclarationType.Color, DeclarationMethod.Default, DeclarationUsage.Color, 0),
			VertexElement.VertexDeclarationEnd
		};
	}

	/// <summary>
	/// PositionNormalValue structure.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct PositionNormalValue
	{
		public SharpDX.Vector3 Position;
		public SharpDX.Vector3 Normal;
		public float Value;

		public const VertexFormat Format =
			VertexFormat.Position | VertexFormat.Normal | VertexFormat.Diffuse;
		/// <summary>
		/// Computed by Marshal.SizeOf on each access; the sequential layout gives 12 + 12 + 4 = 28,
		/// matching the offsets below.
		/// </summary>
		public static Int32 StrideSize { get { return Marshal.SizeOf(typeof(PositionNormalValue)); } }

		public PositionNormalValue(SharpDX.Vector3 position, SharpDX.Vector3 normal, float value)
		{
			Position = position;
			Normal = normal;
			Value = value;
		}
		public PositionNormalValue(float xvalue, float yvalue, float zvalue,
			float nxvalue, float nyvalue, float nzvalue, float value)
		{
			Position.X = xvalue;
			Position.Y = yvalue;
			Position.Z = zvalue;
			Normal.X = nxvalue;
			Normal.Y = nyvalue;
			Normal.Z = nzvalue;
			Value = value;
		}

		public static VertexElement[] VertexElements = new[]{
			new VertexElement(0, 0, DeclarationType.Float3, DeclarationMethod.Default, DeclarationUsage.Position, 0),
			new VertexElement(0, 12, DeclarationType.Float3, DeclarationMethod.Default, DeclarationUsage.Normal, 0),
			new VertexElement(0, 24, DeclarationType.Float1, DeclarationMethod.Default, DeclarationUsage.PointSize, 0),
			VertexElement.VertexDeclarationEnd
		};
	}

	/// <summary>
	/// PositionNormalTextured structure.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct PositionNormalTextured
	{
		public SharpDX.Vector3 Position;
		public SharpDX.Vector3 Normal;
		public SharpDX.Vector2 Tuv;

		public const VertexFormat Format =
			VertexFormat.Position | VertexFormat.Normal | VertexFormat.Texture1;
		/// <summary>
		/// Sequential layout gives 12 + 12 + 8 = 32 bytes; Tuv starts at offset 24 as declared.
		/// </summary>
		public static Int32 StrideSize { get { return Marshal.SizeOf(typeof(PositionNormalTextured)); } }

		public PositionNormalTextured(SharpDX.Vector3 position, SharpDX.Vector3 normal, float u, float v)
		{
			Position = position;
			Normal = normal;
			Tuv.X = u;
			Tuv.Y = v;
		}
		public PositionNormalTextured(float xvalue, float yvalue, float zvalue,
			float nxvalue, float nyvalue, float nzvalue, float u, float v)
		{
			Position.X = xvalue;
			Position.Y = yvalue;
			Position.Z = zvalue;
			Normal.X = nxvalue;
			Normal.Y = nyvalue;
			Normal.Z = nzvalue;
			Tuv.X = u;
			Tuv.Y = v;
		}

		public static VertexElement[] VertexElements = new[]{
			new VertexElement(0, 0, DeclarationType.Float3, DeclarationMethod.Default, DeclarationUsage.Position, 0),
			new VertexElement(0, 12, DeclarationType.Float3, DeclarationMethod.Default, DeclarationUsage.Normal, 0),
			new VertexElement(0, 24, DeclarationType.Float2, DeclarationMethod.Default, DeclarationUsage.TextureCoordinate, 0),
			VertexElement.VertexDeclarationEnd
		};
	}

	/// <summary>
	/// PositionInstancedTexturedColored structure.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct PositionInstancedTexturedColored
	{
		public SharpDX.Vector3 Position;
		public SharpDX.Vector3 InstancePos;
		public SharpDX.Vector2 Tuv;
		public Int32 Color;

		public const VertexFormat Format =
			VertexFormat.Position| VertexFormat.Texture1 | VertexFormat.Diffuse;
		/// <summary>
		/// Sequential layout gives 12 + 12 + 8 + 4 = 36 bytes, matching element offsets 0, 12, 24
		/// and 32.
		/// </summary>
		public static Int32 StrideSize { get { return Marshal.SizeOf(typeof(PositionInstancedTexturedColored)); } }

		public PositionInstancedTexturedColored(SharpDX.Vector3 position, SharpDX.Vector3 instancePos,
			Int32 color, float u, float v)
		{
			Position = position;
			InstancePos = instancePos;
			Color = color;
			Tuv.X = u;
			Tuv.Y = v;
		}
		/// <summary>
		/// The nx, ny and nz parameters fill InstancePos, not a normal.
		/// </summary>
		public PositionInstancedTexturedColored(float xvalue, float yvalue, float zvalue,
			float nxvalue, float nyvalue, float nzvalue, Int32 color, float u, float v)
		{
			Position.X = xvalue;
			Position.Y = yvalue;
			Position.Z = zvalue;
			InstancePos.X = nxvalue;
			InstancePos.Y = nyvalue;
			InstancePos.Z = nzvalue;
			Color = color;
			Tuv.X = u;
			Tuv.Y = v;
		}

		/// <summary>
		/// All four elements sit in stream 0; InstancePos goes in as TEXCOORD1, separate from the
		/// UVs on TEXCOORD0.
		/// </summary>
		public static VertexElement[] VertexElements = new[]{
			new VertexElement(0, 0, DeclarationType.Float3, DeclarationMethod.Default, DeclarationUsage.Position, 0),
			new VertexElement(0, 12, DeclarationType.Float3, DeclarationMethod.Default, DeclarationUsage.TextureCoordinate, 1),
			new VertexElement(0, 24, DeclarationType.Float2, DeclarationMethod.Default, DeclarationUsage.TextureCoordinate, 0),
			new VertexElement(0, 32, DeclarationType.Color, DeclarationMethod.Default, DeclarationUsage.Color, 0),
			VertexElement.VertexDeclarationEnd
		};
	}
	/// <summary>
	/// 2D (tranformed and lighted) Vertex with color and with texture coordinates.
	/// </summary>
	internal struct TransformedColoredTextured
	{
		public float X;
		public float Y;
		public float Z;
		public float Rhw;
		public Int32 Color;
		public float Tu;
		public float Tv;

		public const VertexFormat Format =
			VertexFormat.PositionRhw | VertexFormat.Diffuse | VertexFormat.Texture1;

		/// <summary>
		/// W of the Vector4 maps to Rhw in both directions.
		/// </summary>
		public SharpDX.Vector4 Position
		{
			get { return new SharpDX.Vector4(X, Y, Z, Rhw); }
			set { X = value.X; Y = value.Y; Z = value.Z; Rhw = value.W; }
		}

		public TransformedColoredTextured(SharpDX.Vector4 position, Int32 color, float u, float v)
		{
			X = position.X;
			Y = position.Y;
			Z = position.Z;
			Rhw = position.W;
			Tu = u;
			Tv = v;
			Color = color;
		}

		public TransformedColoredTextured(float xvalue, float yvalue, float zvalue,
			float rhwvalue, Int32 color, float u, float v)
		{
			X = xvalue;
			Y = yvalue;
			Z = zvalue;
			Rhw = rhwvalue;
			Color = color;
			Tu = u;
			Tv = v;
		}

		public static VertexElement[] VertexElements = new[]{
			new VertexElement(0, 0, DeclarationType.Float4, DeclarationMethod.Default, DeclarationUsage.PositionTransformed, 0),
			new VertexElement(0, 16, DeclarationType.Color, DeclarationMethod.Default, DeclarationUsage.Color, 0),
			new VertexElement(0, 20, DeclarationType.Float2, DeclarationMethod.Default, DeclarationUsage.TextureCoordinate, 0),
			VertexElement.VertexDeclarationEnd
		};
		/// <summary>
		/// A Float4 (16 bytes), a color (4) and a Float2 (8) make 28, which equals offset 20 plus
		/// 8.
		/// </summary>
		public static Int32 StrideSize = 28;
	}
	#endregion //Vertex Structure
}
