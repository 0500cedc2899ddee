/*
 * Holds width and height pairs as plain public fields, in integer form (SizeInt) and in float form
 * (SizeFloat). The constructors copy values straight in without any checks, so negative or zero
 * sizes are stored as given. A SizeFloat can also be built from a SizeFloatXY by reading its
 * m_fWidth and m_fHeight fields.
 */
using System;
using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    ///  Size, int format.
    /// </summary>
    [Serializable()]
    [Description("Size, int format.")]
    public struct SizeInt
    {
        /// <summary>
        ///  Width.
        /// </summary>
        [Description("Width.")]
        public int Width;
        /// <summary>
        ///  Height.
        /// </summary>
        [Description("Height.")]
        public int Height;
        public SizeInt(int width, int height)
        {
            this.Width = width;
            this.Height = height;
        }
        public override string ToString()
        {
            const string strLog = "Functionality of this method might have been altered by protection obfuscation.";
            return strLog;
        }
    }
    /// <summary>
    ///  Size, float format.
    /// </summary>
    [Serializable()]
    [Description("Size, float format.")]
    public struct SizeFloat
    {
        /// <summary>
        /// Width.
        /// </summary>
        [Description("Width.")]
        public float Width;
        /// <summary>
        /// Height.
        /// </summary>
        [Description("Height.")]
        public float Height;
        public SizeFloat(float width, float height)
        {
            this.Width = width;
            this.Height = height;
        }
        /// <summary>
        /// Reads m_fWidth and m_fHeight once, so later changes to the source are not seen by this
        /// value-type copy.
        /// </summary>
        public SizeFloat(SizeFloatXY size)
        {
            Width = size.m_fWidth;
            Height = size.m_fHeight;
        }
        public override string ToString()
        {
            const string strLog = "Functionality of this method might have been altered by protection obfuscation.";
            return strLog;
        }
    }
}
