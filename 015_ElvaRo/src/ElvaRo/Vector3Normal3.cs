/*
 * A sequentially laid out vertex of a position and a normal; valueX reads and writes Position.X
 * for callers typed by IXValueContainer.
 */
using System;
using ElvaRo.RenderingEngine;
using SharpDX;

namespace ElvaRo
{
    [System.Runtime.InteropServices.StructLayout( System.Runtime.InteropServices.LayoutKind.Sequential)]
    internal struct Vector3Normal3 : IXValueContainer    // 24 bytes
    {
        /// <summary>
        /// Position (x,y,z)
        /// </summary>
        public Vector3 Position;
        public Vector3 Normal;

        /// <summary>
        /// Six floats at 4 bytes each: 24.
        /// </summary>
        public const int Size = (3*sizeof(float))+(3*sizeof(float));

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


        public Vector3Normal3(float xvalue, float yvalue, float zvalue, float nxvalue, float nyvalue, float nzvalue)
        {
            Position.X = xvalue;
            Position.Y = yvalue;
            Position.Z = zvalue;
            Normal.X = nxvalue;
            Normal.Y = nyvalue;
            Normal.Z = nzvalue;
        }

        /// <summary>
        /// Position-only constructor: the normal is set to zero.
        /// </summary>
        public Vector3Normal3(float xvalue, float yvalue, float zvalue, ref Int32 color)
        {
            Position.X = xvalue;
            Position.Y = yvalue;
            Position.Z = zvalue;
            Normal.X = 0;
            Normal.Y = 0;
            Normal.Z = 0;
        }

        /// <summary>
        /// Takes both vectors as given, without normalising the normal.
        /// </summary>
        public Vector3Normal3(Vector3 pos, Vector3 normal)
        {
            this.Position = pos;
            this.Normal = normal;
        }
    }
}
