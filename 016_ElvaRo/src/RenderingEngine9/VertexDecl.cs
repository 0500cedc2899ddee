/*
 * Defines vertex layouts for Direct3D 9 drawing. Each struct is a vertex whose fields line up byte
 * for byte with its VertexElements declaration, along with a flexible-vertex-format mask and a
 * stride used when binding buffers. Constructors fill the fields either from vectors or from loose
 * floats. Each element array ends with VertexDeclarationEnd, as a Direct3D 9 declaration requires.
 * Structs built from scalar fields hard-code their stride, while those with vector fields measure
 * it with Marshal.SizeOf.
 */
using System.Runtime.InteropServices;

namespace ElvaRo.RenderingEngine9 {
    using Vector2 = SharpDX.Vector2;
    using Vector3 = SharpDX.Vector3;
    using Vector4 = SharpDX.Vector4;

    /// <summary>
    /// Holds a position and a packed color: three floats at offset 0 and the color at offset 12. C#
    /// lays struct fields out in sequence, so this field order is the byte order that
    /// VertexElements describes.
    /// </summary>
    internal struct PositionColored {
        public float X;
        public float Y;
        public float Z;
        /// <summary>
        /// The declaration reads this as DeclarationType.Color, a packed four-byte color, so it
        /// must stay a 4-byte int.
        /// </summary>
        public int Color;
        /// <summary>
        /// Packs or unpacks the three loose floats, since the struct stores no Vector3 field of its
        /// own.
        /// </summary>
        public Vector3 Position {
            get { return new Vector3(X, Y, Z); }
            set {
                X = value.X; Y = value.Y; Z = value.Z;
            }
        }
        /// <summary>
        /// InstancedVertexElements splits the data over two streams. Stream 0 carries the position
        /// at offset 0. Stream 1 carries a 16-byte record: a Float3 read as texture coordinate 1,
        /// then a color at offset 12.
        /// </summary>
        public const SharpDX.Direct3D9.VertexFormat Format = SharpDX.Direct3D9.VertexFormat.Position | SharpDX.Direct3D9.VertexFormat.Diffuse;
        /// <summary>
        /// 12 bytes of position plus 4 bytes of color.
        /// </summary>
        public const int StrideSize = 16;

        public PositionColored(Vector3 position, int color) {
            this.X = position.X;
            this.Y = position.Y;
            this.Z = position.Z;
            this.Color = color;
        }
        public PositionColored(float xvalue, float yvalue, float zvalue, int c) {
            this.X = xvalue;
            this.Y = yvalue;
            this.Z = zvalue;
            this.Color = c;
        }

        
        /// <summary>
        /// <see cref="SharpDX.Direct3D9.VertexElement"/> array.
        /// </summary>
        public static SharpDX.Direct3D9.VertexElement[] VertexElements = new[]
                {
                        new SharpDX.Direct3D9.VertexElement(0, 0,  SharpDX.Direct3D9.DeclarationType.Float3,	SharpDX.Direct3D9.DeclarationMethod.Default,	SharpDX.Direct3D9.DeclarationUsage.Position, 0),
                        new SharpDX.Direct3D9.VertexElement(0, 12,  SharpDX.Direct3D9.DeclarationType.Color,	    SharpDX.Direct3D9.DeclarationMethod.Default,	SharpDX.Direct3D9.DeclarationUsage.Color, 0),
                    SharpDX.Direct3D9.VertexElement.VertexDeclarationEnd
                };

        /// <summary>
        /// <see cref="SharpDX.Direct3D9.VertexElement"/> array in order to support instancing
        /// </summary>
        public static SharpDX.Direct3D9.VertexElement[] InstancedVertexElements = new[]
                {
                    new SharpDX.Direct3D9.VertexElement(0, 0, SharpDX.Direct3D9.DeclarationType.Float3, SharpDX.Direct3D9.DeclarationMethod.Default, SharpDX.Direct3D9.DeclarationUsage.Position, 0),
                    new SharpDX.Direct3D9.VertexElement(1, 0, SharpDX.Direct3D9.DeclarationType.Float3, SharpDX.Direct3D9.DeclarationMethod.Default, SharpDX.Direct3D9.DeclarationUsage.TextureCoordinate, 1),
                    new SharpDX.Direct3D9.VertexElement(1, 12, SharpDX.Direct3D9.DeclarationType.Color, SharpDX.Direct3D9.DeclarationMethod.Default, SharpDX.Direct3D9.DeclarationUsage.Color, 0),
                    SharpDX.Direct3D9.VertexElement.VertexDeclarationEnd
                };
         
    }



    /// <summary>
    /// Has the same 16-byte shape as PositionColored, but the fourth field is a float.
    /// VertexElements declares it as a Float1 at offset 12 with PointSize usage.
    /// </summary>
    internal struct PositionValue {
        public float X;
        public float Y;
        public float Z;
        public float Value;
        public const SharpDX.Direct3D9.VertexFormat Format = SharpDX.Direct3D9.VertexFormat.Position | SharpDX.Direct3D9.VertexFormat.Diffuse;
        /// <summary>
        /// 12 bytes of position plus the 4-byte Value.
        /// </summary>
        public const int StrideSize = 16;

        public PositionValue(Vector3 position, float value) {
            this.X = position.X;
            this.Y = position.Y;
            this.Z = position.Z;
            this.Value = value;
        }
        public PositionValue(float xvalue, float yvalue, float zvalue, float value) {
            this.X = xvalue;
            this.Y = yvalue;
            this.Z = zvalue;
            this.Value = value;
        }

        /// <summary>
        /// <see cref="SharpDX.Direct3D9.VertexElement"/> array.
        /// </summary>
        public static SharpDX.Direct3D9.VertexElement[] VertexElements = new[]
                {
                        new SharpDX.Direct3D9.VertexElement(0, 0,  SharpDX.Direct3D9.DeclarationType.Float3,	SharpDX.Direct3D9.DeclarationMethod.Default,	SharpDX.Direct3D9.DeclarationUsage.Position, 0),
                        new SharpDX.Direct3D9.VertexElement(0, 12,  SharpDX.Direct3D9.DeclarationType.Float1,	    SharpDX.Direct3D9.DeclarationMethod.Default,	SharpDX.Direct3D9.DeclarationUsage.PointSize, 0),
                        SharpDX.Direct3D9.VertexElement.VertexDeclarationEnd
                };

    }

    /// <summary>
    /// Position, normal and packed color sit at offsets 0, 12 and 24, as VertexElements lists them;
    /// 12 + 12 + 4 gives the stride of 28.
    /// </summary>
    internal struct PositionNormalColored {
        public Vector3 Position;
        public Vector3 Normal;
        public int Color;
        public const SharpDX.Direct3D9.VertexFormat Format = SharpDX.Direct3D9.VertexFormat.Position |
            SharpDX.Direct3D9.VertexFormat.Normal | SharpDX.Direct3D9.VertexFormat.Diffuse;
        public const int StrideSize = 28;

        public PositionNormalColored(Vector3 position, Vector3 normal, int color) {
            this.Position = position;
            this.Normal = normal;
            this.Color = color;
        }
        /// <summary>
        /// Assigning every component of Position and Normal counts as assigning those fields, and a
        /// struct constructor must assign all of its fields.
        /// </summary>
        public PositionNormalColored(float xvalue, float yvalue, float zvalue, float nxvalue, float nyvalue, float nzvalue, int color) {
            this.Position.X = xvalue;
            this.Position.Y = yvalue;
            this.Position.Z = zvalue;
            this.Normal.X = nxvalue;
            this.Normal.Y = nyvalue;
            this.Normal.Z = nzvalue;
            this.Color = color;
        }


        /// <summary>
        /// <see cref="SharpDX.Direct3D9.VertexElement"/> array.
        /// </summary>
        public static SharpDX.Direct3D9.VertexElement[] VertexElements = new[]
                {
                        new SharpDX.Direct3D9.VertexElement(0, 0,  SharpDX.Direct3D9.DeclarationType.Float3,	SharpDX.Direct3D9.DeclarationMethod.Default,	SharpDX.Direct3D9.DeclarationUsage.Position, 0),
                        new SharpDX.Direct3D9.VertexElement(0, 12,  SharpDX.Direct3D9.DeclarationType.Float3,	    SharpDX.Direct3D9.DeclarationMethod.Default,	SharpDX.Direct3D9.DeclarationUsage.Normal, 0),
                        new SharpDX.Direct3D9.VertexElement(0, 24,  SharpDX.Direct3D9.DeclarationType.Color,	    SharpDX.Direct3D9.DeclarationMethod.Default,	SharpDX.Direct3D9.DeclarationUsage.Color, 0),
                        SharpDX.Direct3D9.VertexElement.VertexDeclarationEnd
                };

    }

    /// <summary>
    /// Uses the same 28-byte layout as PositionNormalColored, with a float in place of the color,
    /// declared as a Float1 PointSize element at offset 24. StrideSize is measured from the
    /// marshalled struct, so it follows any change to the fields, but the offsets in VertexElements
    /// are fixed numbers.
    /// </summary>
    internal struct PositionNormalValue {
        public Vector3 Position;
        public Vector3 Normal;
        public float Value;
        public const SharpDX.Direct3D9.VertexFormat Format = SharpDX.Direct3D9.VertexFormat.Position |
            SharpDX.Direct3D9.VertexFormat.Normal | SharpDX.Direct3D9.VertexFormat.Diffuse;
        public static int StrideSize { get { return Marshal.SizeOf(typeof(PositionNormalValue));} }

        public PositionNormalValue(Vector3 position, Vector3 normal, float value) {
            this.Position = position;
            this.Normal = normal;
            this.Value = value;
        }
        public PositionNormalValue(float xvalue, float yvalue, float zvalue, float nxvalue, float nyvalue, float nzvalue, float value) {
            this.Position.X = xvalue;
            this.Position.Y = yvalue;
            this.Position.Z = zvalue;
            this.Normal.X = nxvalue;
            this.Normal.Y = nyvalue;
            this.Normal.Z = nzvalue;
            this.Value = value;
        }


        /// <summary>
        /// <see cref="SharpDX.Direct3D9.VertexElement"/> array.
        /// </summary>
        public static SharpDX.Direct3D9.VertexElement[] VertexElements = new[]
                {
                        new SharpDX.Direct3D9.VertexElement(0, 0,  SharpDX.Direct3D9.DeclarationType.Float3,	SharpDX.Direct3D9.DeclarationMethod.Default,	SharpDX.Direct3D9.DeclarationUsage.Position, 0),
                        new SharpDX.Direct3D9.VertexElement(0, 12,  SharpDX.Direct3D9.DeclarationType.Float3,	    SharpDX.Direct3D9.DeclarationMethod.Default,	SharpDX.Direct3D9.DeclarationUsage.Normal, 0),
                        new SharpDX.Direct3D9.VertexElement(0, 24,  SharpDX.Direct3D9.DeclarationType.Float1,	    SharpDX.Direct3D9.DeclarationMethod.Default,	SharpDX.Direct3D9.DeclarationUsage.PointSize, 0),
                        SharpDX.Direct3D9.VertexElement.VertexDeclarationEnd
                };

    }

    /// <summary>
    /// Position, normal and one pair of texture coordinates sit at offsets 0, 12 and 24, for 32
    /// bytes. Texture1 in the mask means one coordinate set, which Direct3D 9 reads as two floats
    /// by default.
    /// </summary>
    internal struct PositionNormalTextured {
        public Vector3 Position;
        public Vector3 Normal;
        public Vector2 Tuv;
        public const SharpDX.Direct3D9.VertexFormat Format = SharpDX.Direct3D9.VertexFormat.Position |
            SharpDX.Direct3D9.VertexFormat.Normal | SharpDX.Direct3D9.VertexFormat.Texture1;
        public static int StrideSize { get { return Marshal.SizeOf(typeof(PositionNormalTextured)); } }
        /// <summary>
        /// Takes u and v separately and writes them into Tuv.
        /// </summary>
        public PositionNormalTextured(Vector3 position, Vector3 normal,float u, float v) {
            this.Position = position;
            this.Normal = normal;
            this.Tuv.X = u;
            this.Tuv.Y = v;
        }
        public PositionNormalTextured(float xvalue, float yvalue, float zvalue, float nxvalue, float nyvalue, float nzvalue, float u, float v) {
            this.Position.X = xvalue;
            this.Position.Y = yvalue;
            this.Position.Z = zvalue;
            this.Normal.X = nxvalue;
            this.Normal.Y = nyvalue;
            this.Normal.Z = nzvalue;
            this.Tuv.X = u;
            this.Tuv.Y = v;
        }


        /// <summary>
        /// <see cref="SharpDX.Direct3D9.VertexElement"/> array.
        /// </summary>
        public static SharpDX.Direct3D9.VertexElement[] VertexElements = new[]
                {
                        new SharpDX.Direct3D9.VertexElement(0, 0,  SharpDX.Direct3D9.DeclarationType.Float3,	SharpDX.Direct3D9.DeclarationMethod.Default,	SharpDX.Direct3D9.DeclarationUsage.Position, 0),
                        new SharpDX.Direct3D9.VertexElement(0, 12,  SharpDX.Direct3D9.DeclarationType.Float3,	    SharpDX.Direct3D9.DeclarationMethod.Default,	SharpDX.Direct3D9.DeclarationUsage.Normal, 0),
                        new SharpDX.Direct3D9.VertexElement(0, 24,  SharpDX.Direct3D9.DeclarationType.Float2,	    SharpDX.Direct3D9.DeclarationMethod.Default,	SharpDX.Direct3D9.DeclarationUsage.TextureCoordinate, 0),
                        SharpDX.Direct3D9.VertexElement.VertexDeclarationEnd
                };

    }

    /// <summary>
    /// Keeps everything in stream 0: Position at offset 0, InstancePos at 12 read as texture
    /// coordinate 1, Tuv at 24 as texture coordinate 0, and the color at 32. Unlike
    /// PositionColored.InstancedVertexElements, each vertex carries its own copy of the instance
    /// position.
    /// </summary>
    internal struct PositionInstancedTexturedColored {
        public Vector3 Position;
        public Vector3 InstancePos;
        public Vector2 Tuv;
        public int Color;
        public const SharpDX.Direct3D9.VertexFormat Format = 
            SharpDX.Direct3D9.VertexFormat.Position |
            SharpDX.Direct3D9.VertexFormat.Texture1 |
            SharpDX.Direct3D9.VertexFormat.Diffuse;

        /// <summary>
        /// Measured at run time: 12 + 12 + 8 + 4 gives 36 bytes, matching the last offset of 32
        /// plus the 4-byte color.
        /// </summary>
        public static int StrideSize { get { return Marshal.SizeOf(typeof(PositionInstancedTexturedColored)); } }
        public PositionInstancedTexturedColored(Vector3 position, Vector3 instancePos, int color, float u, float v) {
            this.Position = position;
            this.InstancePos = instancePos;
            this.Color = color;
            this.Tuv.X = u;
            this.Tuv.Y = v;
        }
        /// <summary>
        /// The nx, ny and nz parameters fill InstancePos, not a normal.
        /// </summary>
        public PositionInstancedTexturedColored(float xvalue, float yvalue, float zvalue, float nxvalue, float nyvalue, float nzvalue,
            int color, float u, float v) {
            this.Position.X = xvalue;
            this.Position.Y = yvalue;
            this.Position.Z = zvalue;
            this.InstancePos.X = nxvalue;
            this.InstancePos.Y = nyvalue;
            this.InstancePos.Z = nzvalue;
            this.Color = color;
            this.Tuv.X = u;
            this.Tuv.Y = v;
        }


        /// <summary>
        /// <see cref="SharpDX.Direct3D9.VertexElement"/> array.
        /// </summary>
        public static SharpDX.Direct3D9.VertexElement[] VertexElements = new[]
                {
                        new SharpDX.Direct3D9.VertexElement(0, 0,  SharpDX.Direct3D9.DeclarationType.Float3,	SharpDX.Direct3D9.DeclarationMethod.Default,	SharpDX.Direct3D9.DeclarationUsage.Position, 0),
                        new SharpDX.Direct3D9.VertexElement(0, 12,  SharpDX.Direct3D9.DeclarationType.Float3,	    SharpDX.Direct3D9.DeclarationMethod.Default,	SharpDX.Direct3D9.DeclarationUsage.TextureCoordinate, 1),
                        new SharpDX.Direct3D9.VertexElement(0, 24,  SharpDX.Direct3D9.DeclarationType.Float2,	    SharpDX.Direct3D9.DeclarationMethod.Default,	SharpDX.Direct3D9.DeclarationUsage.TextureCoordinate, 0),
                        new SharpDX.Direct3D9.VertexElement(0, 32,  SharpDX.Direct3D9.DeclarationType.Color,	    SharpDX.Direct3D9.DeclarationMethod.Default,	SharpDX.Direct3D9.DeclarationUsage.Color, 0),
                        SharpDX.Direct3D9.VertexElement.VertexDeclarationEnd
                };
    }
}
