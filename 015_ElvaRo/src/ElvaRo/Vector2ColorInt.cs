/*
 * A sequentially laid out 2D vertex of two floats and a packed int color, exposed to callers typed
 * by IXYColorContainer through explicit interface members.
 */
using System;

namespace ElvaRo
{
    [System.Runtime.InteropServices.StructLayout( System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Ansi )]
    internal struct Vector2ColorInt : RenderingEngine.RenderingEngineBase.IXYColorContainer
    {
        /// <summary>
        /// D3DFVF.XYZRHW
        /// </summary>
        public float X;
        /// <summary>
        /// D3DFVF.XYZRHW
        /// </summary>
        public float Y;
        /// <summary>
        /// D3DFVF.Diffuse. If one uses FVF and wants to have diffuse color then constant rhw is needed of 1.0f;
        /// </summary>
        public int Color;

        /// <summary>
        /// 4 + 4 + 4 bytes.
        /// </summary>
        public const int Size = 12;

        /// <summary>
        /// Explicit implementations are reachable only through the interface; on an interface-typed
        /// variable the struct is boxed, so setters change that boxed copy.
        /// </summary>
        float RenderingEngine.RenderingEngineBase.IXYColorContainer.X
        {
            get
            {
                return X;
            }
            set
            {
                this.X = value;
            }
        }


        float RenderingEngine.RenderingEngineBase.IXYColorContainer.Y
        {
            get
            {
                return Y;
            }
            set
            {
                this.Y = value;
            }
        }

        int RenderingEngine.RenderingEngineBase.IXYColorContainer.Color
        {
            get
            {
                return this.Color;
            }
            set
            {
                this.Color = value;
            }
        }

        public Vector2ColorInt(float x, float y, int color)
        {
            this.X = x;
            this.Y = y;
            this.Color = color;
        }

        /// <summary>
        /// Shows only the coordinates; the color is left out.
        /// </summary>
        public override String ToString()
        {
            return X.ToString() + " : " + Y.ToString();
        }
    }
}
