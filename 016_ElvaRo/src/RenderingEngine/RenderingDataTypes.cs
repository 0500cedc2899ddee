/*
 * Defines small sequentially laid-out structs that pair a position with one 4-byte value, both
 * exposing the position through IPositionContainer.
 */
using SharpDX;
using System.Runtime.InteropServices;

namespace ElvaRo.RenderingEngine
{
    [StructLayout(LayoutKind.Sequential)]    
    internal struct Vector3ColorInt : IPositionContainer
    {
        /// <summary>
        /// Sequential layout keeps the fields in declaration order, 12 bytes of Vector3 then 4
        /// bytes, matching the Size of 16.
        /// </summary>
        public Vector3 Position;
        public int Color;

        /// <summary>
        /// Size of instance in bytes - 4 * 4. XMFLOAT3, int.
        /// </summary>
        public const int Size = (4 * 4);
        public const int SizeInBytes = Size;

        public Vector3ColorInt(float xvalue, float yvalue, float zvalue, int color)
        {
            Position.X = xvalue;
            Position.Y = yvalue;
            Position.Z = zvalue;
            Color = color;
        }

        public Vector3ColorInt(Vector3 pos, int color)
        {
            Position = pos;
            Color = color;
        }

        /// <summary>
        /// Accessed as IPositionContainer the struct is boxed, so this setter changes the boxed
        /// copy, not the original value.
        /// </summary>
        Vector3 IPositionContainer.Position
        {
            get { return Position; }
            set { Position = value; }
        }
    }
    
    [StructLayout(LayoutKind.Sequential)]
    internal struct Vector3Value : IPositionContainer
    {
        public Vector3 Position;
        /// <summary>
        /// Value is a float, so the layout and 16-byte Size match Vector3ColorInt.
        /// </summary>
        public float Value;

        /// <summary>
        /// Size of instance in bytes - 4 * 4. XMFLOAT3, float.
        /// </summary>
        public const int Size = (4 * 4);

        public Vector3Value(float xvalue, float yvalue, float zvalue, float value)
        {
            Position.X = xvalue;
            Position.Y = yvalue;
            Position.Z = zvalue;
            Value = value;
        }

        /// <summary>
        /// The int argument is converted to float when stored in Value.
        /// </summary>
        public Vector3Value(Vector3 pos, int value)
        {
            Position = pos;
            Value = value;
        }

        Vector3 IPositionContainer.Position
        {
            get { return Position; }
            set { Position = value; }
        }
    }
}
