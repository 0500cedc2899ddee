using System;
using SharpDX;
using SharpDX.Mathematics.Interop;

namespace ElvaRo
{
    /// <summary>
    /// Pack=4 keeps every field on a 4-byte boundary so the stride is exactly 24: X, Y, Color, two
    /// texture floats, and the pattern int.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout( System.Runtime.InteropServices.LayoutKind.Sequential, Pack=4, CharSet=System.Runtime.InteropServices.CharSet.Ansi)]
    internal struct TextureVector2 : IXValueContainer
    {
        /// <summary>
        /// D3DFVF.Position.XYZRHW
        /// </summary>
        public float X;
        /// <summary>
        /// D3DFVF.Position.XYZRHW
        /// </summary>
        public float Y;
        /// <summary>
        ///  D3DFVF.Diffuse. If one uses FVF and wants to have diffuse color then constant rhw is needed of 1.0f;
        /// </summary>
        public int Color;
        /// <summary>
        /// Tuv
        /// </summary>
        public RawVector2 tex;

        /// <summary>
        /// If points are packed into texture then points are defined in U texture coordinate using discrete texture pixels. 
        /// We want 0.5 offset that it woul hit the middle of the pixel and not the end of the pixel.
        /// </summary>
        public int LinePatternInTexture;

        /// <summary>
        /// 4 + 4 + 4 + 8 + 4 = 24; must change together with the fields.
        /// </summary>
        public const int Size = 24;
        public float valueX
        {
            get
            {
                return X;
            }

            set
            {
                X = value;
            }
        }

        /// <summary>
        /// The z argument is not stored; this layout has no z field. LinePatternInTexture starts at
        /// 0.
        /// </summary>
        public TextureVector2(float x, float y,  int iColor, float z = 0f, float fUMin = 0f, float fVMin = 0f)
        {
            this.X = x;
            this.Y = y;
            this.tex.X = fUMin;
            this.tex.Y = fVMin;
            this.Color = iColor;
            this.LinePatternInTexture = 0;
        }
        /// <summary>
        /// z and rhw are accepted but not stored; only X, Y, color and texture coordinates are
        /// kept.
        /// </summary>
        public TextureVector2(float x, float y, float z, float rhw, int iColor, float fUMin, float fVMin)
        {
            this.X = x;
            this.Y = y;
            this.tex.X = fUMin;
            this.tex.Y = fVMin;
            Color = iColor;
            this.LinePatternInTexture = 0;
        }

        /// <summary>
        /// Compares by exact float equality and ignores LinePatternInTexture.
        /// </summary>
        public Boolean Equals(ref TextureVector2 src)
        {
            return this.X == src.X &&
                this.Y == src.Y &&
                Color == src.Color &&
                this.tex.X == src.tex.X &&
                this.tex.Y == src.tex.Y;
        }
    }
}
