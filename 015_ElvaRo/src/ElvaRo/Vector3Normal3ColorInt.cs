/*
 * A sequentially laid out vertex of a position, a normal and a packed int color. Callers typed by
 * IXValueContainer, IPositionContainer or INormalContainer reach its X coordinate, position and
 * normal; the color has no interface accessor and is read only as a field.
 */
using System;
using SharpDX;
using ElvaRo.RenderingEngine;

namespace ElvaRo
{
    [System.Runtime.InteropServices.StructLayout( System.Runtime.InteropServices.LayoutKind.Sequential)]
    internal struct Vector3Normal3ColorInt : IXValueContainer, IPositionContainer, INormalContainer // 28 bytes
    {
        /// <summary>
        /// Position  (x,y,z)
        /// </summary>
        public Vector3 Position;
        /// <summary>
        /// Normals (nx,ny,nz)
        /// </summary>
        public Vector3 Normal;
        /// <summary>
        /// Color
        /// </summary>
        public Int32 Color;

        /// <summary>
        /// 12 bytes position + 12 bytes normal + 4 bytes color = 28.
        /// </summary>
        public const int Size = 28;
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
        /// Through an interface-typed variable the struct is boxed, so these setters change the
        /// boxed copy, not an array element.
        /// </summary>
        Vector3 IPositionContainer.Position
        {
            get
            {
                return Position;
            }

            set
            {
                Position = value;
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


        public Vector3Normal3ColorInt(float xvalue, float yvalue, float zvalue, float nxvalue, float nyvalue, float nzvalue, int color)
        {
            Position.X = xvalue;
            Position.Y = yvalue;
            Position.Z = zvalue;
            Normal.X = nxvalue;
            Normal.Y = nyvalue;
            Normal.Z = nzvalue;
            this.Color = color;

        }

        /// <summary>
        /// Color is passed by reference but only read; the normal starts as zero.
        /// </summary>
        public Vector3Normal3ColorInt(float xvalue, float yvalue, float zvalue, ref int color)
        {
            Position.X = xvalue;
            Position.Y = yvalue;
            Position.Z = zvalue;
            Normal.X = 0;
            Normal.Y = 0;
            Normal.Z = 0;
            this.Color = color;

        }
        
    }
}
