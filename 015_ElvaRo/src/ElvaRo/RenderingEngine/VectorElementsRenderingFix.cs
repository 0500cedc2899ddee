/*
 * Two vertex layouts pair a SharpDX.Vector3 position with one 4-byte value, either a packed color
 * integer or a float. Both expose the position through IPositionContainer.
 */
namespace ElvaRo.RenderingEngine
{
    struct Vector3ColorInt : IPositionContainer
    {
        public SharpDX.Vector3 Position;
        public int Color;

        SharpDX.Vector3 IPositionContainer.Position
        {
            get { return Position; }
            set { this.Position = value; }
        }
        public Vector3ColorInt(float xvalue, float yvalue, float zvalue, int color)
        {
            this.Position.X = xvalue;
            this.Position.Y = yvalue;
            this.Position.Z = zvalue;
            this.Color = color;
        }

        public Vector3ColorInt(SharpDX.Vector3 pos, int color)
        {
            this.Position = pos;
            this.Color = color;
        }

        /// <summary>
        /// Three 4-byte floats plus the 4-byte color make 16 bytes per vertex.
        /// </summary>
        public const int Size = 16;
    }
    struct Vector3Value : IPositionContainer
    {
        public SharpDX.Vector3 Position;
        public float Value;
        SharpDX.Vector3 IPositionContainer.Position
        {
            get { return Position; }
            set { this.Position = value; }
        }
        public Vector3Value(float xvalue, float yvalue, float zvalue, float value)
        {
            this.Position.X = xvalue;
            this.Position.Y = yvalue;
            this.Position.Z = zvalue;
            this.Value = value;
        }
        /// <summary>
        /// The int argument is stored in the float field, converting it to float.
        /// </summary>
        public Vector3Value(SharpDX.Vector3 pos, int value)
        {
            this.Position = pos;
            this.Value = value;
        }
        /// <summary>
        /// Three position floats plus the float value give the same 16 bytes as Vector3ColorInt.
        /// </summary>
        public const int Size = 16;
    }

}
