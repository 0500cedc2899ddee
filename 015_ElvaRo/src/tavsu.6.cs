/*
 * Supplies shared Direct3D9 pieces for the rendering engine. Per-triangle workers pick the nearest
 * triangle hit by a ray and build flat face normals. Vertex structs keep their field offsets in
 * line with their FVF flags and vertex declarations. Extension methods convert engine font
 * descriptors to System.Drawing fonts, and tavtc wraps a texture or surface whose copies share one
 * reference count. A picking worker takes a triangle index, tests that triangle and keeps the
 * nearest hit under a spin lock, so one instance can serve every triangle from several threads.
 * tavtc keeps its texture and surface fields in step with the base object's rbiio through rbrep,
 * and bases disposal of the wrapped resource on the shared count.
 */
using ElvaRo.RenderingEngine;
using SharpDX;
using SharpDX.Direct3D9;
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using Font = System.Drawing.Font;
using FontStyle = System.Drawing.FontStyle;

internal partial class tavsu : RenderingEngineBase
{
    /// <summary>
    /// Holds the state of one pick: the ray, the vertices, an optional index array and the nearest
    /// hit so far. Seed rbfav above any real hit distance (for example float.MaxValue) before the
    /// first call, or no hit is ever recorded. rbfaw keeps its old value when nothing is hit.
    /// </summary>
    private sealed class xtxxv
    {
        public SharpDX.Ray rbfat;
        public tavtj[] rbfam;
        /// <summary>
        /// Index array; only rbfax reads it.
        /// </summary>
        public uint[] rbevr;
        /// <summary>
        /// SpinLock is a mutable struct, so it is entered and exited through this field in place; a
        /// copy would give each caller a separate lock.
        /// </summary>
        public SpinLock rbfau;
        /// <summary>
        /// Nearest distance found so far, from the ray origin to the hit point.
        /// </summary>
        public float rbfav;
        public int rbfaw;
        /// <summary>
        /// Tests one triangle of an indexed list: triangle 5 reads rbevr[15], rbevr[16] and
        /// rbevr[17] and uses those entries as vertex slots. The stored rbfaw is then 15, the first
        /// slot in rbevr, not the triangle number.
        /// </summary>
        internal void rbfax(int triangleIndex) //Multithreading function
        {
            int vertexIndex = triangleIndex * 3;
            SharpDX.Vector3 intersection;
            if (this.rbfat.Intersects(ref this.rbfam[(int)this.rbevr[vertexIndex]].rbejm, ref this.rbfam[(int)this.rbevr[vertexIndex + 1]].rbejm, ref this.rbfam[(int)this.rbevr[vertexIndex + 2]].rbejm, out intersection))
            {
                float distance = SharpDX.Vector3.Distance(this.rbfat.Position, intersection);
                bool lockTaken = false;
                this.rbfau.Enter(ref lockTaken);
                // The compare runs inside the lock, so two threads with hits cannot both pass the
                // test against a stale minimum and leave the farther hit stored.
                if (distance < this.rbfav)
                {
                    this.rbfav = distance;
                    this.rbfaw = vertexIndex;
                }
                // Exit only when Enter reported the lock taken; passing false skips the memory
                // barrier on release.
                if (lockTaken)
                {
                    this.rbfau.Exit(false);
                }
            }
        }

        /// <summary>
        /// Same test for a non-indexed list, where every three consecutive vertices form a
        /// triangle. Triangle 5 uses vertices 15 to 17 directly and rbevr is ignored; rbfaw again
        /// holds the first vertex slot.
        /// </summary>
        internal void rbfay(int triangleIndex) //Multithreading function
        {
            int vertexIndex = triangleIndex * 3;
            SharpDX.Vector3 intersection;
            if (this.rbfat.Intersects(ref this.rbfam[vertexIndex].rbejm, ref this.rbfam[vertexIndex + 1].rbejm, ref this.rbfam[vertexIndex + 2].rbejm, out intersection))
            {
                float distance = SharpDX.Vector3.Distance(this.rbfat.Position, intersection);
                bool lockTaken = false;
                this.rbfau.Enter(ref lockTaken);
                if (distance < this.rbfav)
                {
                    this.rbfav = distance;
                    this.rbfaw = vertexIndex;
                }
                if (lockTaken)
                {
                    this.rbfau.Exit(false);
                }
            }
        }
    }

    /// <summary>
    /// Same picking state and logic as xtxxv but over tavti vertices; both methods match their
    /// xtxxv counterparts step for step.
    /// </summary>
    private sealed class xtxxw
    {
        public SharpDX.Ray rbfat;
        public tavti[] rbfam;
        public uint[] rbevr;
        public SpinLock rbfau;
        public float rbfav;
        public int rbfaw;
        internal void rbfax(int triangleIndex) //Multithreading function
        {
            int vertexIndex = triangleIndex * 3;
            SharpDX.Vector3 intersection;
            if (this.rbfat.Intersects(ref this.rbfam[(int)this.rbevr[vertexIndex]].rbejm, ref this.rbfam[(int)this.rbevr[vertexIndex + 1]].rbejm, ref this.rbfam[(int)this.rbevr[vertexIndex + 2]].rbejm, out intersection))
            {
                float distance = SharpDX.Vector3.Distance(this.rbfat.Position, intersection);
                bool lockTaken = false;
                this.rbfau.Enter(ref lockTaken);
                if (distance < this.rbfav)
                {
                    this.rbfav = distance;
                    this.rbfaw = vertexIndex;
                }
                if (lockTaken)
                {
                    this.rbfau.Exit(false);
                }
            }
        }

        internal void rbfay(int triangleIndex) //Multithreading function
        {
            int vertexIndex = triangleIndex * 3;
            SharpDX.Vector3 intersection;
            if (this.rbfat.Intersects(ref this.rbfam[vertexIndex].rbejm, ref this.rbfam[vertexIndex + 1].rbejm, ref this.rbfam[vertexIndex + 2].rbejm, out intersection))
            {
                float distance = SharpDX.Vector3.Distance(this.rbfat.Position, intersection);
                bool lockTaken = false;
                this.rbfau.Enter(ref lockTaken);
                if (distance < this.rbfav)
                {
                    this.rbfav = distance;
                    this.rbfaw = vertexIndex;
                }
                if (lockTaken)
                {
                    this.rbfau.Exit(false);
                }
            }
        }
    }

    /// <summary>
    /// Computes flat normals for a non-indexed triangle list of tavtj vertices. rbfan sets the
    /// length of each normal, and the negation below also reverses its direction.
    /// </summary>
    private sealed class xtxxx
    {
        public tavtj[] rbfam;
        public float rbfan;
        /// <summary>
        /// Each call writes only the three vertices of its own triangle, so calls for distinct
        /// triangles can run in parallel without locking.
        /// </summary>
        internal void rbfaz(int triangleIndex) //Multithreading function
        {
            int vertexIndex = triangleIndex * 3;
            SharpDX.Vector3 p0 = this.rbfam[vertexIndex].rbejm;
            SharpDX.Vector3 p1 = this.rbfam[vertexIndex + 1].rbejm;
            SharpDX.Vector3 p2 = this.rbfam[vertexIndex + 2].rbejm;
            SharpDX.Vector3 normal = default;
            SharpDX.Vector3 edge1 = new SharpDX.Vector3
            {
                X = p1.X - p0.X,
                Y = p1.Y - p0.Y,
                Z = p1.Z - p0.Z
            };
            SharpDX.Vector3 edge2 = new SharpDX.Vector3
            {
                X = p2.X - p0.X,
                Y = p2.Y - p0.Y,
                Z = p2.Z - p0.Z
            };
            // Cross product edge1 × edge2. For p0=(0,0,0), p1=(1,0,0) and p2=(0,1,0) it is
            // (0,0,1).
            normal.X = edge1.Y * edge2.Z - edge1.Z * edge2.Y;
            normal.Y = edge1.Z * edge2.X - edge1.X * edge2.Z;
            normal.Z = edge1.X * edge2.Y - edge1.Y * edge2.X;
            float length = (float)System.Math.Sqrt((double)(normal.X * normal.X + normal.Y * normal.Y + normal.Z * normal.Z));
            // A degenerate triangle, with collinear or repeated points, gives a zero cross
            // product. The scale is then skipped to avoid dividing by zero, and the vertices get a
            // zero normal.
            if (length != 0f)
            {
                // Normalises and flips: with rbfan = 2 the example normal (0,0,1) becomes
                // (0,0,-2), pointing against the right-hand winding of p0, p1, p2.
                float scale = -this.rbfan / length;
                normal.X *= scale;
                normal.Y *= scale;
                normal.Z *= scale;
            }
            // All three vertices get the same face normal, so lighting is flat across the triangle
            // and nothing is averaged with neighbouring triangles.
            this.rbfam[vertexIndex + 2].rbejn.X = (this.rbfam[vertexIndex + 1].rbejn.X = (this.rbfam[vertexIndex].rbejn.X = normal.X));
            this.rbfam[vertexIndex + 2].rbejn.Y = (this.rbfam[vertexIndex + 1].rbejn.Y = (this.rbfam[vertexIndex].rbejn.Y = normal.Y));
            this.rbfam[vertexIndex + 2].rbejn.Z = (this.rbfam[vertexIndex + 1].rbejn.Z = (this.rbfam[vertexIndex].rbejn.Z = normal.Z));
        }
    }

    internal enum xtxvx
    {
        rbevl = 0,
        rbevm = 1
    }

    /// <summary>
    /// xtxvz, xtxwa and xtxwb have identical fields and differ only in the element type of rbevq:
    /// tavtj, tavth and tavti.
    /// </summary>
    internal struct xtxvz
    {
        internal tavtj[] rbevq;
        internal uint[] rbevr;
        internal int rbevs;
        internal int rbevt;
        internal bool rbevu;
        internal SharpDX.Vector3[] rbevv;
    }

    internal struct xtxwa
    {
        internal tavth[] rbevq;
        internal uint[] rbevr;
        internal int rbevs;
        internal int rbevt;
        internal bool rbevu;
        internal SharpDX.Vector3[] rbevv;
    }

    internal struct xtxwb
    {
        internal tavti[] rbevq;
        internal uint[] rbevr;
        internal int rbevs;
        internal int rbevt;
        internal bool rbevu;
        internal SharpDX.Vector3[] rbevv;
    }

    /// <summary>
    /// tavtc.Dispose invokes a callback of this type with the wrapper being disposed.
    /// </summary>
    internal delegate void xtxwc(tavtc texture);
}

/// <summary>
/// Extension methods converting between the engine's font descriptors and System.Drawing font
/// styles.
/// </summary>
internal static class tavsv
{
    /// <summary>
    /// Maps rbhbx and rbhbw to Italic; rbejn and any other value map to Regular, so no engine style
    /// produces Bold.
    /// </summary>
    internal static FontStyle rbfba(this tavxp style)
    {
        tavxp value = style;
        if (value != tavxp.rbhbx)
        {
            if (value != tavxp.rbejn)
            {
                if (value != tavxp.rbhbw)
                {
                    return FontStyle.Regular;
                }
                return FontStyle.Italic;
            }
            return FontStyle.Regular;
        }
        return FontStyle.Italic;
    }

    /// <summary>
    /// Only an exact Italic maps back to rbhbx; Regular, Bold and combined flags such as Italic |
    /// Bold all give rbejn. The mapping does not round-trip: rbhbw becomes Italic and then rbhbx.
    /// </summary>
    internal static tavxp rbfbb(this FontStyle style)
    {
        if (style == FontStyle.Italic)
        {
            return tavxp.rbhbx;
        }
        return tavxp.rbejn;
    }

    /// <summary>
    /// Builds a Font from family rbhbr and size rbegt in points; a null descriptor yields null
    /// rather than a default font. Each call allocates a new Font, which the caller owns and should
    /// dispose.
    /// </summary>
    internal static Font rbfbc(this tavxo fontInfo)
    {
        if (fontInfo == null)
        {
            return null;
        }
        return new Font(fontInfo.rbhbr, (float)fontInfo.rbegt, fontInfo.rbhbs.rbfba(), GraphicsUnit.Point);
    }

    /// <summary>
    /// Same as the overload above, with the point size multiplied by scale: size 10 with scale 1.5
    /// gives a 15 point font.
    /// </summary>
    internal static Font rbfbc(this tavxo fontInfo, float scale)
    {
        if (fontInfo == null)
        {
            return null;
        }
        return new Font(fontInfo.rbhbr, (float)fontInfo.rbegt * scale, fontInfo.rbhbs.rbfba(), GraphicsUnit.Point);
    }
}

/// <summary>
/// Explicit 12-byte layout. The FieldOffset values must stay equal to the offsets in rbfbf, since
/// Direct3D reads the buffer bytes through that declaration.
/// </summary>
[StructLayout(LayoutKind.Explicit, Pack = 1, Size = 12)]
[Description("2D fast, compact vertex structure.")]
internal struct tavsw : RenderingEngineBase.jjbmk
{
    [FieldOffset(0)]
    [Description("X coord.")]
    public float rbejo;

    [FieldOffset(4)]
    [Description("Y coord.")]
    public float rbejp;

    /// <summary>
    /// Packed 32-bit colour, read through DeclarationType.Color, the Direct3D ARGB colour format.
    /// </summary>
    [FieldOffset(8)]
    [Description("Color of the vertex.")]
    public int Color;

    [Description("Vertex size in bytes.")]
    public const int rbfbe  = 12;

    /// <summary>
    /// Explicit interface members let code written against jjbmk read and set the coordinates and
    /// colour.
    /// </summary>
    float RenderingEngineBase.jjbmk.rbrob
    {
        get
        {
            return rbejo;
        }
        set
        {
            rbejo = value;
        }
    }

    float RenderingEngineBase.jjbmk.rbroc
    {
        get
        {
            return rbejp;
        }
        set
        {
            rbejp = value;
        }
    }

    int RenderingEngineBase.jjbmk.rbroe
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

    [Description("Constructor.")]
    public tavsw(float x, float y, int color)
    {
        rbejo = x;
        rbejp = y;
        Color = color;
    }

    /// <summary>
    /// No FVF describes this layout, so vertices of this type have to be drawn with the declaration
    /// in rbfbf.
    /// </summary>
    [Description("Vertex format.")]
    public static VertexFormat rbfbd = VertexFormat.None;

    /// <summary>
    /// PositionTransformed marks x and y as screen coordinates already, so they bypass the vertex
    /// transform.
    /// </summary>
    [Description("Vertex elements.")]
    public static VertexElement[] rbfbf = new VertexElement[3]
    {
        new VertexElement(0, 0, DeclarationType.Float2, DeclarationMethod.Default, DeclarationUsage.PositionTransformed, 0),
        new VertexElement(0, 8, DeclarationType.Color, DeclarationMethod.Default, DeclarationUsage.Color, 0),
        VertexElement.VertexDeclarationEnd
    };
}

/// <summary>
/// Same 12-byte layout as tavsw, but the third field is a float declared as Float1 on the Color
/// input. Direct3D expands it to (Value, 0, 0, 1) instead of unpacking a colour.
/// </summary>
[StructLayout(LayoutKind.Explicit, Pack = 1, Size = 12)]
[Description("2D fast paletted, compact vertex structure.")]
internal struct tavsx
{
    [FieldOffset(0)]
    [Description("X coord.")]
    public float rbejo;

    [FieldOffset(4)]
    [Description("Y coord.")]
    public float rbejp;

    [FieldOffset(8)]
    [Description("Value of the vertex.")]
    public float Value;

    [Description("Vertex size in bytes.")]
    public const int rbfbe  = 12;

    [Description("Constructor.")]
    public tavsx(float x, float y, float value)
    {
        rbejo = x;
        rbejp = y;
        Value = value;
    }

    [Description("Vertex format.")]
    public static VertexFormat rbfbd = VertexFormat.None;

    [Description("Vertex elements.")]
    public static VertexElement[] rbfbf = new VertexElement[3]
    {
        new VertexElement(0, 0, DeclarationType.Float2, DeclarationMethod.Default, DeclarationUsage.PositionTransformed, 0),
        new VertexElement(0, 8, DeclarationType.Float1, DeclarationMethod.Default, DeclarationUsage.Color, 0),
        VertexElement.VertexDeclarationEnd
    };
}

/// <summary>
/// 8-byte position-only vertex. Unlike tavsw, its declaration uses the untransformed Position
/// usage, so x and y go through the transform, with z and w filled as 0 and 1.
/// </summary>
[StructLayout(LayoutKind.Explicit, Pack = 1, Size = 8)]
[Description("2D fast, compact vertex structure, without coloring")]
internal struct tavsy
{
    [FieldOffset(0)]
    [Description("X coord.")]
    public float rbejo;

    [FieldOffset(4)]
    [Description("Y coord.")]
    public float rbejp;

    [Description("Vertex size in bytes.")]
    public const int rbfbe  = 8;

    [Description("Constructor.")]
    public tavsy(float x, float y)
    {
        rbejo = x;
        rbejp = y;
    }

    [Description("Vertex format.")]
    public static VertexFormat rbfbd = VertexFormat.None;

    [Description("Vertex elements.")]
    public static VertexElement[] rbfbf = new VertexElement[2]
    {
        new VertexElement(0, 0, DeclarationType.Float2, DeclarationMethod.Default, DeclarationUsage.Position, 0),
        VertexElement.VertexDeclarationEnd
    };
}

/// <summary>
/// 20-byte pre-transformed vertex. Its field order x, y, z, rhw, colour matches both the
/// PositionRhw | Diffuse format and the declaration below.
/// </summary>
[StructLayout(LayoutKind.Explicit, Pack = 1, Size = 20)]
internal struct tavsz
{
    [FieldOffset(0)]
    [Description("X coord.")]
    public float rbejo;

    [FieldOffset(4)]
    [Description("Y coord.")]
    public float rbejp;

    [FieldOffset(8)]
    [Description("Z coord.")]
    public float rbfbg;

    [FieldOffset(12)]
    [Description("RHW value.")]
    public float rbfbh;

    [FieldOffset(16)]
    [Description("Color.")]
    public int Color;

    [Description("Vertex size in bytes.")]
    public const int rbfbe  = 20;

    /// <summary>
    /// z = 0 places the vertex at the near end of the depth range, and rhw = 1 applies no
    /// perspective scaling.
    /// </summary>
    [Description("Constructor, set z value to 0.")]
    public tavsz(float x, float y, int color)
    {
        rbejo = x;
        rbejp = y;
        rbfbg = 0f;
        rbfbh = 1f;
        Color = color;
    }

    [Description("Vertex format.")]
    public static VertexFormat rbfbd = VertexFormat.PositionRhw | VertexFormat.Diffuse;

    [Description("Vertex elements.")]
    public static VertexElement[] rbfbf = new VertexElement[3]
    {
        new VertexElement(0, 0, DeclarationType.Float4, DeclarationMethod.Default, DeclarationUsage.PositionTransformed, 0),
        new VertexElement(0, 16, DeclarationType.Color, DeclarationMethod.Default, DeclarationUsage.Color, 0),
        VertexElement.VertexDeclarationEnd
    };
}

/// <summary>
/// 16-byte screen-space position without colour. The constructors differ only in whether z is given
/// or left at 0, and rhw is 1 in both.
/// </summary>
[StructLayout(LayoutKind.Explicit, Pack = 1, Size = 16)]
internal struct tavta
{
    [FieldOffset(0)]
    [Description("X coord.")]
    public float rbejo;

    [FieldOffset(4)]
    [Description("Y coord.")]
    public float rbejp;

    [FieldOffset(8)]
    [Description("Z coord.")]
    public float rbfbg;

    [FieldOffset(12)]
    [Description("RHW value.")]
    public float rbfbh;

    [Description("Vertex size in bytes.")]
    public const int rbfbe  = 16;

    [Description("Constructor, set z value to 0.")]
    public tavta(float x, float y)
    {
        rbejo = x;
        rbejp = y;
        rbfbg = 0f;
        rbfbh = 1f;
    }

    [Description("Constructor.")]
    public tavta(float x, float y, float z)
    {
        rbejo = x;
        rbejp = y;
        rbfbg = z;
        rbfbh = 1f;
    }

    [Description("Vertex format.")]
    public static VertexFormat rbfbd = VertexFormat.PositionRhw;

    [Description("Vertex elements.")]
    public static VertexElement[] rbfbf = new VertexElement[2]
    {
        new VertexElement(0, 0, DeclarationType.Float4, DeclarationMethod.Default, DeclarationUsage.Position, 0),
        VertexElement.VertexDeclarationEnd
    };
}

internal class tavtb
{
    internal int rbfbi;
    internal int rbfbj;
}

/// <summary>
/// Wraps either a Direct3D9 Texture (rbfbk) or a Surface (rbfbl); rbfbm is a further surface that
/// this wrapper disposes whenever its resource changes. Copies made by rbrem share one
/// ReferenceCounter object, whose count decides whether this wrapper may dispose the wrapped
/// resource.
/// </summary>
internal class tavtc : tawca
{
    private class ReferenceCounter
    {
        /// <summary>
        /// Starts at 1 for the first holder. The object is shared by reference, so a change made
        /// through one copy is seen by all copies.
        /// </summary>
        public int Count = 1;
    }

    internal Texture rbfbk;
    internal Surface rbfbl;
    internal Surface rbfbm;
    internal tavsu.xtxwc rbfbn;
    private ReferenceCounter referenceCounter = new ReferenceCounter();

    public tavtc()
    {
    }

    /// <summary>
    /// rbreq syncs from the base object and then caches the resource's width and height.
    /// </summary>
    public tavtc(Texture texture)
        : base(texture)
    {
        rbfbk = texture;
        rbreq();
    }

    public tavtc(Surface surface)
        : base(surface)
    {
        rbfbl = surface;
        rbreq();
    }

    /// <summary>
    /// Adds a native COM reference and stores the returned count, which covers every holder of the
    /// COM object, not just these wrappers. Returns -1 when there is no live texture, leaving the
    /// shared count unchanged.
    /// </summary>
    internal int rbfbp()
    {
        if (rbfbk != null && !rbfbk.IsDisposed)
        {
            referenceCounter.Count = Marshal.AddRef(rbfbk.NativePointer);
        }
        else
        {
            return -1;
        }

        return referenceCounter.Count;
    }

    /// <summary>
    /// Releases one native COM reference and stores the new count. Without a live texture it sets
    /// the shared count to 0 and returns -1.
    /// </summary>
    internal int rbfbq()
    {
        if (rbfbk != null && !rbfbk.IsDisposed)
        {
            referenceCounter.Count = Marshal.Release(rbfbk.NativePointer);
        }
        else
        {
            referenceCounter.Count = 0;
            return -1;
        }

        return referenceCounter.Count;
    }

    /// <summary>
    /// Order matters here. rbrep first pulls in any resource assigned through rbiio, the count is
    /// read before anything is released, and rbfbq runs last, after the callback.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (rbiio != null)
            {
                rbrep();
            }

            // A count of 1 or less means no other copy from rbrem still shares the resource, so it
            // is disposed. With a higher count the texture stays alive, and rbfbq below releases
            // one native reference instead.
            int count = referenceCounter.Count;
            if (rbfbk != null && count <= 1 && !rbfbk.IsDisposed)
            {
                rbfbk.Dispose();
            }

            if (rbfbl != null && count <= 1 && !rbfbl.IsDisposed)
            {
                rbfbl.Dispose();
                rbfbl = null;
            }

            // rbfbm is disposed whatever the count.
            if (rbfbm != null)
            {
                rbfbm.Dispose();
                rbfbm = null;
            }

            if (rbfbn != null)
            {
                rbfbn(this);
            }

            // If the texture was disposed above, IsDisposed is now true, so this call only sets
            // the shared count to 0.
            rbfbq();
        }

        // Fields are cleared even when disposing is false, but in that case no native object is
        // disposed.
        rbfbk = null;
        rbfbl = null;
        rbejw = null;
        rbiio = null;
        rbfbn = null;
        rbfbm = null;
        base.Dispose(disposing);
    }

    /// <summary>
    /// The copy wraps the same texture or surface object without adding a native reference, and the
    /// count itself is not raised here. The shared counter is assigned after construction and
    /// replaces whatever counter the constructor left.
    /// </summary>
    public override tawca rbrem()
    {
        tavtc copy;
        if (rbfbk != null)
        {
            copy = new tavtc(rbfbk);
        }
        else if (rbfbl != null)
        {
            copy = new tavtc(rbfbl);
        }
        else
        {
            copy = new tavtc();
        }

        copy.referenceCounter = referenceCounter;
        return copy;
    }

    /// <summary>
    /// Returns the wrapped surface itself, or else the texture's top mip level. That level is a new
    /// Surface object the caller must dispose, as rbreq does with the same call.
    /// </summary>
    public override object rbren()
    {
        if (rbfbl != null)
        {
            return rbfbl;
        }

        return rbfbk.GetSurfaceLevel(0);
    }

    /// <summary>
    /// Equality uses five base fields, including the width and height cached by rbreq. The wrapped
    /// Direct3D objects themselves are not compared.
    /// </summary>
    public override bool Equals(object obj)
    {
        if (obj is tavtc)
        {
            tavtc other = obj as tavtc;
            return other.rbhzb == rbhzb && other.rbiil == rbiil && other.rbiim == rbiim && other.rbiij == rbiij && other.rbiik == rbiik;
        }

        return false;
    }

    public override void rbreo(Stream stream)
    {
        // Pre-decrement: the texture is disposed when this wrapper was its last holder (count at
        // most 1 before this call).
        if (--referenceCounter.Count <= 0 && rbfbk != null)
        {
            rbfbk.Dispose();
        }

        if (rbfbm != null)
        {
            rbfbm.Dispose();
            rbfbm = null;
        }

        // Other copies keep the old counter, and this wrapper starts a fresh count of 1 for the
        // texture loaded next.
        referenceCounter = new ReferenceCounter();
        // The device comes from rbejw. Any surface reference is dropped, since the wrapper now
        // holds only the new texture.
        rbfbk = Texture.FromStream(rbejw.rbqxv() as Device, stream);
        rbfbl = null;
    }

    /// <summary>
    /// Brings rbfbk and rbfbl into line with the base object's rbiio. When rbiio is neither a
    /// Surface nor a Texture, null included, nothing changes.
    /// </summary>
    public override void rbrep()
    {
        bool released = false;
        int count = referenceCounter.Count;
        if (rbiio is Surface)
        {
            // The old surface is disposed only if this wrapper is its last holder and rbiio is a
            // different object; reassigning the same surface keeps it alive.
            if (count <= 1 && rbfbl != rbiio)
            {
                if (rbfbl != null)
                {
                    rbfbl.Dispose();
                }
                released = true;
            }

            rbfbl = rbiio as Surface;
            // Switching to a surface drops the texture reference without disposing it.
            rbfbk = null;
            if (rbfbm != null)
            {
                rbfbm.Dispose();
                rbfbm = null;
            }
        }
        else if (rbiio is Texture)
        {
            if (count <= 1 && rbiio != rbfbk)
            {
                if (rbfbk != null)
                {
                    rbfbk.Dispose();
                }
                released = true;
            }

            rbfbk = rbiio as Texture;
            if (rbfbm != null)
            {
                rbfbm.Dispose();
                rbfbm = null;
            }

            rbfbl = null;
        }

        // Example: count 1, old texture A, rbiio texture B. A is disposed, the old shared counter
        // drops to 0 for any copies still holding it, and this wrapper gets a new counter of 1 for
        // B.
        if (released)
        {
            referenceCounter.Count--;
            referenceCounter = new ReferenceCounter();
        }
    }

    /// <summary>
    /// Syncs from rbiio, then caches the resource size in rbiil and rbiim; with no live resource
    /// both are 0.
    /// </summary>
    public override void rbreq()
    {
        rbrep();
        if (rbfbk != null && !rbfbk.IsDisposed)
        {
            // GetSurfaceLevel returns a new surface object, so it is disposed right after its
            // description is read.
            Surface surfaceLevel = rbfbk.GetSurfaceLevel(0);
            rbiil = surfaceLevel.Description.Width;
            rbiim = surfaceLevel.Description.Height;
            surfaceLevel.Dispose();
        }
        else if (rbfbl != null && !rbfbl.IsDisposed)
        {
            rbiil = rbfbl.Description.Width;
            rbiim = rbfbl.Description.Height;
        }
        else
        {
            rbiil = 0;
            rbiim = 0;
        }
    }
}

/// <summary>
/// 16-byte untransformed position plus packed colour. Without a StructLayout attribute the default
/// sequential layout puts the fields at 0, 4, 8 and 12, matching rbfbf and the Position | Diffuse
/// format.
/// </summary>
internal struct tavtd
{
    public float rbejo;
    public float rbejp;
    public float rbfbg;
    public int Color;

    //Vertex format
    public const VertexFormat rbfbd = VertexFormat.Position | VertexFormat.Diffuse;
    //Vertex size in bytes
    public const int rbfbe = 16;
    public Vector3 rbejm
    {
        get
        {
            return new Vector3(this.rbejo, this.rbejp, this.rbfbg);
        }
        set
        {
            this.rbejo = value.X;
            this.rbejp = value.Y;
            this.rbfbg = value.Z;
        }
    }

    //Constructor
    public tavtd(Vector3 position, int color)
    {
        this.rbejo = position.X;
        this.rbejp = position.Y;
        this.rbfbg = position.Z;
        this.Color = color;
    }

    //Constructor
    public tavtd(float x, float y, float z, int color)
    {
        this.rbejo = x;
        this.rbejp = y;
        this.rbfbg = z;
        this.Color = color;
    }

    //Vertex elements
    public static VertexElement[] rbfbf = new VertexElement[]
    {
        new VertexElement(0, 0, DeclarationType.Float3, DeclarationMethod.Default, DeclarationUsage.Position, 0),
        new VertexElement(0, 12, DeclarationType.Color, DeclarationMethod.Default, DeclarationUsage.Color, 0),
        VertexElement.VertexDeclarationEnd
    };

    /// <summary>
    /// Two-stream declaration. Stream 0 supplies only the position, and stream 1 supplies a Float3
    /// at offset 0 as texture coordinate set 1 and a colour at offset 12, read from a second vertex
    /// buffer.
    /// </summary>
    public static VertexElement[] rbfbr = new VertexElement[]
    {
        new VertexElement(0, 0, DeclarationType.Float3, DeclarationMethod.Default, DeclarationUsage.Position, 0),
        new VertexElement(1, 0, DeclarationType.Float3, DeclarationMethod.Default, DeclarationUsage.TextureCoordinate, 1),
        new VertexElement(1, 12, DeclarationType.Color, DeclarationMethod.Default, DeclarationUsage.Color, 0),
        VertexElement.VertexDeclarationEnd,
    };
}

/// <summary>
/// 16-byte position plus a float scalar. The declaration feeds the scalar at offset 12 into the
/// PointSize input rather than a colour input.
/// </summary>
internal struct tavte //Paletted texturing
{
    public float rbejo;
    public float rbejp;
    public float rbfbg;
    public float Value;

    //Vertex format
    public const SharpDX.Direct3D9.VertexFormat rbfbd = SharpDX.Direct3D9.VertexFormat.Position | SharpDX.Direct3D9.VertexFormat.Diffuse;
    //Vertex size in bytes
    public const int rbfbe = 16;

    //Constructor
    public tavte(Vector3 position, float value)
    {
        this.rbejo = position.X;
        this.rbejp = position.Y;
        this.rbfbg = position.Z;
        this.Value = value;
    }

    //Constructor
    public tavte(float x, float y, float z, float value)
    {
        this.rbejo = x;
        this.rbejp = y;
        this.rbfbg = z;
        this.Value = value;
    }

    //Vertex elements
    public static VertexElement[] rbfbf = new VertexElement[]
    {
        new VertexElement(0, 0, SharpDX.Direct3D9.DeclarationType.Float3, SharpDX.Direct3D9.DeclarationMethod.Default, SharpDX.Direct3D9.DeclarationUsage.Position, 0),
        new VertexElement(0, 12, SharpDX.Direct3D9.DeclarationType.Float1, SharpDX.Direct3D9.DeclarationMethod.Default, SharpDX.Direct3D9.DeclarationUsage.PointSize, 0),
        VertexElement.VertexDeclarationEnd
    };
}

/// <summary>
/// 24-byte position, packed colour and one 2D texture coordinate (rbfbs, rbfbt). The field order is
/// the order Direct3D expects for Position | Diffuse | Texture1, so the FVF alone describes the
/// layout.
/// </summary>
internal struct tavtf
{
    public float rbejo;
    public float rbejp;
    public float rbfbg;
    public int Color;
    public float rbfbs;
    public float rbfbt;

    public const VertexFormat rbfbd = VertexFormat.Position | VertexFormat.Diffuse | VertexFormat.Texture1;
    public const int rbfbe = 24;
    public Vector3 rbejm
    {
        get
        {
            return new Vector3(this.rbejo, this.rbejp, this.rbfbg);
        }
        set
        {
            this.rbejo = value.X;
            this.rbejp = value.Y;
            this.rbfbg = value.Z;
        }
    }

    public tavtf(Vector3 position, int color, float u, float v)
    {
        this.rbejo = position.X;
        this.rbejp = position.Y;
        this.rbfbg = position.Z;
        this.Color = color;
        this.rbfbs = u;
        this.rbfbt = v;
    }

    public tavtf(float x, float y, float z, int color, float u, float v)
    {
        this.rbejo = x;
        this.rbejp = y;
        this.rbfbg = z;
        this.Color = color;
        this.rbfbs = u;
        this.rbfbt = v;
    }
}

/// <summary>
/// 24-byte position and normal; the two properties pack and unpack them as Vector3 values.
/// </summary>
internal struct tavtg
{
    public float rbejo;
    public float rbejp;
    public float rbfbg;
    public float rbfbu;
    public float rbfbv;
    public float rbfbw;

    public const VertexFormat rbfbd = VertexFormat.Position | VertexFormat.Normal;
    public const int rbfbe = 24;
    public Vector3 rbejm
    {
        get
        {
            return new Vector3(this.rbejo, this.rbejp, this.rbfbg);
        }
        set
        {
            this.rbejo = value.X;
            this.rbejp = value.Y;
            this.rbfbg = value.Z;
        }
    }

    public Vector3 rbejn
    {
        get
        {
            return new Vector3(this.rbfbu, this.rbfbv, this.rbfbw);
        }
        set
        {
            this.rbfbu = value.X;
            this.rbfbv = value.Y;
            this.rbfbw = value.Z;
        }
    }

    public tavtg(Vector3 position, Vector3 normal)
    {
        this.rbejo = position.X;
        this.rbejp = position.Y;
        this.rbfbg = position.Z;
        this.rbfbu = normal.X;
        this.rbfbv = normal.Y;
        this.rbfbw = normal.Z;
    }

    public tavtg(float x, float y, float z, float nx, float ny, float nz)
    {
        this.rbejo = x;
        this.rbejp = y;
        this.rbfbg = z;
        this.rbfbu = nx;
        this.rbfbv = ny;
        this.rbfbw = nz;
    }
}

/// <summary>
/// 28 bytes: Vector3 position at 0, Vector3 normal at 12 and packed colour at 24, as laid out in
/// rbfbf and in the Position | Normal | Diffuse format.
/// </summary>
internal struct tavth
{
    public Vector3 rbejm;
    public Vector3 rbejn;
    public int Color;

    public const VertexFormat rbfbd = VertexFormat.Position | VertexFormat.Normal | VertexFormat.Diffuse;
    public const int rbfbe = 28;
    public tavth(Vector3 position, Vector3 normal, int color)
    {
        this.rbejm = position;
        this.rbejn = normal;
        this.Color = color;
    }

    public tavth(float x, float y, float z, float nx, float ny, float nz, int color)
    {
        this.rbejm.X = x;
        this.rbejm.Y = y;
        this.rbejm.Z = z;
        this.rbejn.X = nx;
        this.rbejn.Y = ny;
        this.rbejn.Z = nz;
        this.Color = color;
    }

    public static VertexElement[] rbfbf = new VertexElement[]
    {
        new VertexElement(0, 0, DeclarationType.Float3, DeclarationMethod.Default, DeclarationUsage.Position, 0),
        new VertexElement(0, 12, DeclarationType.Float3, DeclarationMethod.Default, DeclarationUsage.Normal, 0),
        new VertexElement(0, 24, DeclarationType.Color, DeclarationMethod.Default, DeclarationUsage.Color, 0),
        VertexElement.VertexDeclarationEnd
    };
}
