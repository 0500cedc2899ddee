/*
 * A vertex struct with a position, a normal, a packed color and one texture coordinate pair, laid
 * out sequentially so its fields map to a 36-byte vertex. Callers typed by IXValueContainer,
 * IPositionContainer or INormalContainer read and write its X coordinate, position and normal
 * through the interface members.
 */
using System;
using ElvaRo.RenderingEngine;
using SharpDX;


namespace ElvaRo
{
    [System.Runtime.InteropServices.StructLayout( System.Runtime.InteropServices.LayoutKind.Sequential)]
    internal struct TextureVector3 : IXValueContainer, IPositionContainer, INormalContainer // 36 bytes
    {
        /// <summary>
        /// Position 
        /// </summary>
        public Vector3 Position;

        public Vector3 Normal;

        /// <summary>
        /// Color
        /// </summary>
        public Int32 Color;

        /// <summary>
        /// Tuv
        /// </summary>
        public Vector2 Tuv;

        /// <summary>
        /// 3 + 3 floats, one Int32 and 2 floats: 12 + 12 + 4 + 8 = 36 bytes.
        /// </summary>
        public const int Size = (3*sizeof(float))+(3*sizeof(float))+sizeof(Int32)+(2*sizeof(float));
        public float valueX
        {
            get
            {
                return Position.X;
            }

            set
            {
                Position.X = value;
            }
        }

        /// <summary>
        /// Through an interface-typed variable the struct is boxed, so a setter called there
        /// changes the boxed copy, not the original array element.
        /// </summary>
        Vector3 IPositionContainer.Position
        {
            get
            {
                return Position;
            }

            set
            {
                this.Position.X = value.X;
                this.Position.Y = value.Y;
                this.Position.Z = value.Z;
            }
        }

        Vector3 INormalContainer.Normal
        {
            get
            {
                return Normal;
            }
            set
            {
                Normal = value;
            }
        }

        public TextureVector3(float x, float y, float z,  int iColor, float fUMin, float fVMin)
        {
            this.Position.X = x;
            this.Position.Y = y;
            this.Position.Z = z;
            // The normal starts as the zero vector.
            this.Normal = new Vector3();
 
            Tuv.X = fUMin;
            Tuv.Y = fVMin;
            this.Color = iColor;
        }

        /// <summary>
        /// Compares position, color and texture coordinates exactly; the normal is ignored.
        /// </summary>
        public Boolean Equals(ref TextureVector3 src)
        {
            return this.Position.X == src.Position.X &&
                this.Position.Y == src.Position.Y &&
                this.Position.Z == src.Position.Z &&
                Color == src.Color &&
                this.Tuv == src.Tuv;
        }

        public override String ToString()
        {
            return Position.X.ToString() + " : " + Position.Y.ToString() + " : " + Position.Z.ToString();
        }
    }
}
