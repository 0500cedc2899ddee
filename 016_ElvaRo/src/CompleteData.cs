/*
 * Defines small vertex-style structs that pair a position with a normal, an int color, a float
 * value or texture coordinates. Each struct keeps its data in public fields and has a Size
 * constant equal to the sum of its field sizes. All of them except Vector2ColorInt expose their X
 * coordinate through IXValueContainer, so code written against that interface can read or move it
 * without knowing the concrete type. The 3D structs also implement IPositionContainer and
 * INormalContainer through explicit members that forward to the same fields. The structs share no
 * state and need no call order.
 */
using SharpDX;
using SharpDX.Direct3D9;
using SharpDX.Mathematics.Interop;

using System.Drawing;
using System.Collections.Concurrent;

using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

#pragma warning disable 1591

namespace ElvaRo
{    
    /// <summary>
    /// Holds a position, a normal and an int color. Size is 28 because the two Vector3 fields take
    /// 12 bytes each and the int takes 4.
    /// </summary>
    internal struct Vector3Normal3ColorInt : IXValueContainer, RenderingEngine.IPositionContainer, INormalContainer
    {
        public Vector3 Position;
        public Vector3 Normal;
        public int Color;

        public const int Size = 28;
        public const int SizeInBytes = Size;

        /// <summary>
        /// Forwards to Position.X, so setting valueX moves the vertex along X. The other structs'
        /// valueX members work the same way on their own X field.
        /// </summary>
        public float valueX { get { return Position.X; } set { Position.X = value; } }

        /// <summary>
        /// This is an explicit interface implementation because a struct member cannot share the
        /// name Position with the public field. Callers holding the struct use the field, and
        /// callers holding the interface go through this property.
        /// </summary>
        Vector3 IPositionContainer.Position
        {
            get { return Position; }
            set { Position = value; }
        }

        Vector3 INormalContainer.Normal
        {
            get { return Normal; }
            set { Normal = value; }
        }


        public Vector3Normal3ColorInt(float xvalue, float yvalue, float zvalue,
            float nxvalue, float nyvalue, float nzvalue, int color)
        {
            Position.X = xvalue;
            Position.Y = yvalue;
            Position.Z = zvalue;

            Normal.X = nxvalue;
            Normal.Y = nyvalue;
            Normal.Z = nzvalue;

            Color = color;
        }

        /// <summary>
        /// Builds a vertex with a zero normal. The color is passed by ref but only read.
        /// </summary>
        public Vector3Normal3ColorInt(float xvalue, float yvalue, float zvalue, ref int color)
        {
            Position.X = xvalue;
            Position.Y = yvalue;
            Position.Z = zvalue;

            Normal.X = 0;
            Normal.Y = 0;
            Normal.Z = 0;

            Color = color;
        }
    }

    /// <summary>
    /// Uses the same 28-byte layout as Vector3Normal3ColorInt, but the last 4 bytes hold a float
    /// value instead of an int color.
    /// </summary>
    internal struct Vector3Normal3Value : IXValueContainer, RenderingEngine.IPositionContainer, INormalContainer
    {
        public Vector3 Position;
        public Vector3 Normal;
        public float Value;

        public const int Size = 28;

        public float valueX { get { return Position.X; } set { Position.X = value; } }

        Vector3 IPositionContainer.Position
        {
            get { return Position; }
            set { Position = value; }
        }

        Vector3 INormalContainer.Normal
        {
            get { return Normal; }
            set { Normal = value; }
        }

        public Vector3Normal3Value(float xvalue, float yvalue, float zvalue,
            float nxvalue, float nyvalue, float nzvalue, float v)
        {
            Position.X = xvalue;
            Position.Y = yvalue;
            Position.Z = zvalue;

            Normal.X = nxvalue;
            Normal.Y = nyvalue;
            Normal.Z = nzvalue;

            Value = v;
        }

        public Vector3Normal3Value(float xvalue, float yvalue, float zvalue, ref float v)
        {
            Position.X = xvalue;
            Position.Y = yvalue;
            Position.Z = zvalue;

            Normal.X = 0;
            Normal.Y = 0;
            Normal.Z = 0;

            Value = v;
        }

    }

    /// <summary>
    /// Holds two float coordinates plus an int color, 12 bytes in all, and Size, SizeInBytes and
    /// SIZE all give that value. The container interface is implemented explicitly so the public
    /// fields can keep the names X, Y and Color.
    /// </summary>
    internal struct Vector2ColorInt : RenderingEngine.RenderingEngineBase.IXYColorContainer
    {        
        public float X;
        public float Y;

        public int Color;

        public const int Size = 12;
        public const int SizeInBytes = Size;
        public const int SIZE = Size;

        float RenderingEngineBase.IXYColorContainer.X { get { return X; } set { X = value; } }
        float RenderingEngineBase.IXYColorContainer.Y { get { return Y; } set { Y = value; } }
        int RenderingEngineBase.IXYColorContainer.Color { get { return Color; } set { Color = value; } }

        public Vector2ColorInt(float x, float y, int color)
        {
            X = x;
            Y = y;
            Color = color;
        }

        /// <summary>
        /// Shows only the coordinates as "X : Y" and leaves the color out.
        /// </summary>
        public override string ToString()
        {
            return X.ToString() + " : " + Y.ToString();
        }
    }

    /// <summary>
    /// Size is 12: a RawVector2 of two floats (8 bytes) plus the 4-byte Value.
    /// </summary>
    internal struct Vector2Value : IXValueContainer
    {
        public RawVector2 Position;
        public float Value;

        public const int Size = 12;

        public float valueX { get { return Position.X; } set { Position.X = value; } }

        public Vector2Value(float x, float y, float value)
        {
            Position.X = x;
            Position.Y = y;
            Value = value;
        }

        public override string ToString()
        {
            return Position.X.ToString() + " : " + Position.Y.ToString() + " Value: " + Value.ToString();
        }
    }  

    /// <summary>
    /// Size is 20: X and Y (8 bytes), Color (4) and the tex coordinate pair (8).
    /// </summary>
    internal struct TextureVector2 : IXValueContainer
    {
        public float X;
        public float Y;
        public int Color;
        public RawVector2 tex;

        public const int Size = 20;

        public float valueX { get { return X; } set { X = value; } }

        public TextureVector2(float x, float y, int iColor, float z = 0.0f, float fUMin = 0.0f, float fVMin = 0.0f)
        {
            X = x;
            Y = y;
            tex.X = fUMin;
            tex.Y = fVMin;
            Color = iColor;
        }

        public TextureVector2(float x, float y, float z, float rhw, int iColor,
          float fUMin, float fVMin)
        {
            X = x;
            Y = y;
            tex.X = fUMin;
            tex.Y = fVMin;
            Color = iColor;
        }

        /// <summary>
        /// Compares all five stored components with exact float equality, so values that differ
        /// only by rounding are unequal. Passing src by ref avoids copying the struct.
        /// </summary>
        public bool Equals(ref TextureVector2 src)
        {
            return X == src.X && Y == src.Y && Color == src.Color && tex.X == src.tex.X && tex.Y == src.tex.Y;
        }
    }
   
    /// <summary>
    /// Size is 36: Position and Normal (12 bytes each), Color (4) and the Tuv pair (8).
    /// </summary>
    internal struct TextureVector3 : IXValueContainer, RenderingEngine.IPositionContainer, INormalContainer
    {
        public Vector3 Position;
        public Vector3 Normal;
        public int Color;
        public Vector2 Tuv;
        
        public const int Size = 36;

        public float valueX { get { return Position.X; } set { Position.X = value; } }
        
        Vector3 IPositionContainer.Position
        {
            get { return Position; }
            // Copies the components one by one, which gives the same result as assigning the whole
            // vector.
            set { Position.X = value.X; Position.Y = value.Y; Position.Z = value.Z; }
        }

        Vector3 INormalContainer.Normal
        {
            get { return Normal; }
            set { Normal = value; }
        }

        public TextureVector3(float x, float y, float z, int iColor,
            float fUMin, float fVMin)
        {
            Position.X = x;
            Position.Y = y;
            Position.Z = z;
            // The normal starts as (0, 0, 0) because this constructor takes no normal parameters.
            Normal = new Vector3();
            Tuv.X = fUMin;
            Tuv.Y = fVMin;
            Color = iColor;
        }

        /// <summary>
        /// Only Position, Color and Tuv decide equality. Normal is not compared, so two vertices
        /// that differ only in their normals count as equal.
        /// </summary>
        public bool Equals(ref TextureVector3 src)
        {
            return Position.X == src.Position.X && Position.Y == src.Position.Y
                && Position.Z == src.Position.Z && Color == src.Color
                && Tuv == src.Tuv;
        }

        public override string ToString()
        {
            return Position.X.ToString() + " : " + Position.Y.ToString() + " : " + Position.Z.ToString();
        }
    }

    /// <summary>
    /// Holds a position and a normal only, 24 bytes. It implements IXValueContainer but not the
    /// position or normal container interfaces.
    /// </summary>
    internal struct Vector3Normal3 : IXValueContainer
    {
        public Vector3 Position;
        public Vector3 Normal;

        public float valueX { get { return Position.X; } set { Position.X = value; } }

        public const int Size = 24;

        public Vector3Normal3(float xvalue, float yvalue, float zvalue,
          float nxvalue, float nyvalue, float nzvalue)
        {
            Position.X = xvalue;
            Position.Y = yvalue;
            Position.Z = zvalue;

            Normal.X = nxvalue;
            Normal.Y = nyvalue;
            Normal.Z = nzvalue;
        }

        public Vector3Normal3(float xvalue, float yvalue, float zvalue, ref int color)
        {
            Position.X = xvalue;
            Position.Y = yvalue;
            Position.Z = zvalue;

            Normal.X = 0;
            Normal.Y = 0;
            Normal.Z = 0;
        }

        public Vector3Normal3(Vector3 pos, Vector3 normal)
        {
            Position = pos;
            Normal = normal;
        }
    }
}
