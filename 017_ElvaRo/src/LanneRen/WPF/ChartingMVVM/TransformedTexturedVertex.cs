/*
 * Defines a 24-byte Direct3D 9 vertex that carries an already-transformed position (with
 * reciprocal W) and one texture coordinate pair, laid out to match the format flags it exposes.
 */
using System.Runtime.InteropServices;
using SharpDX;
using SharpDX.Direct3D9;

namespace LanneRen.WPF.ChartingMVVM
{
    /// <summary>
    /// Sequential layout with Pack 1 keeps the six floats in declared order with no padding,
    /// matching the field order that Format implies.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct TransformedTexturedVertex
    {
        public float X;
        public float Y;
        public float Z;
        public float Rhw;
        public float Tu;
        public float Tv;

        /// <summary>
        /// W maps to Rhw, both when getting and when setting.
        /// </summary>
        public  Vector4 Position
        {
            get { return new Vector4(X, Y, Z, Rhw); }
            set
            {
                X = value.X;
                Y = value.Y;
                Z = value.Z;
                Rhw = value.W;
            }
        }

        /// <summary>
        /// PositionRhw marks vertices as already transformed, so Direct3D skips its own vertex
        /// transform.
        /// </summary>
        public const VertexFormat Format = VertexFormat.PositionRhw | VertexFormat.Texture1;
        /// <summary>
        /// Six four-byte floats with no padding, so this returns 24.
        /// </summary>
        public static int SizeInBytes { get { return Marshal.SizeOf(typeof(TransformedTexturedVertex)); } }

        public TransformedTexturedVertex(Vector4 position, float tu, float tv)
        {
            this.X = position.X;
            this.Y = position.Y;
            this.Z = position.Z;
            this.Rhw = position.W;
            this.Tu = tu;
            this.Tv = tv;
        }

        public TransformedTexturedVertex(float x, float y, float z, float rhw, float tu, float tv)
        {
            this.X = x;
            this.Y = y;
            this.Z = z;
            this.Rhw = rhw;
            this.Tu = tu;
            this.Tv = tv;
        }
    }
}
