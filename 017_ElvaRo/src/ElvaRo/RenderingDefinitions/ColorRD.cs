/*
 * A 32-bit ARGB color that stores both a packed integer and its four channel bytes, so each
 * constructor has to fill both forms. You can build a color from a packed int or uint, from
 * separate channels, or by implicit conversion from WPF colors and integers, and read it back
 * through the A, R, G and B properties. Equality and hashing use only the packed value. Arithmetic
 * and interpolation work channel by channel and repack through the byte constructor. The struct
 * also writes its bytes into buffers and formats itself as text.
 */
using System;
using System.ComponentModel;
using System.Text;


using System.Linq;
using System.Windows.Media;

namespace ElvaRo.RenderingDefinitions
{
    [Serializable]
    [Description("Generic color type.")]
    struct ColorRD
    {
        #region FIELDS
        /// <summary>
        /// Packed value laid out as 0xAARRGGBB. Only the constructors set the channel bytes, and
        /// the properties return those bytes rather than reading them back out of this field.
        /// </summary>
        public int Color;
        private byte m_bA;
        private byte m_bR;
        private byte m_bG;
        private byte m_bB;

        /// <summary>
        /// The default struct is all zeros, so IsEmpty is true for it. Transparent, below, has a
        /// nonzero packed value and is not empty.
        /// </summary>
        public static readonly ColorRD Empty = new ColorRD();

        /// <summary>
        /// Named colors are 0xAARRGGBB literals, and they go through the uint constructor.
        /// </summary>
        public static readonly ColorRD AliceBlue = new ColorRD(0xFFF0F8FF);
        public static readonly ColorRD Aqua = new ColorRD(0xFF00FFFF);
        public static readonly ColorRD Azure = new ColorRD(0xFFF0FFFF);
        public static readonly ColorRD Beige = new ColorRD(0xFFF5F5DC);
        public static readonly ColorRD Black = new ColorRD(0xFF000000);
        public static readonly ColorRD Blue = new ColorRD(0xFF0000FF);
        public static readonly ColorRD Cyan = new ColorRD(0xFF00FFFF);
        public static readonly ColorRD DarkBlue = new ColorRD(0xFF00008B);
        public static readonly ColorRD DarkCyan = new ColorRD(0xFF008B8B);
        public static readonly ColorRD DarkGray = new ColorRD(0xFFA9A9A9);
        public static readonly ColorRD DarkOrange = new ColorRD(0xFFFF8C00);
        public static readonly ColorRD DimGray = new ColorRD(0xFF696969);
        public static readonly ColorRD DodgerBlue = new ColorRD(0xFF1E90FF);
        public static readonly ColorRD Gainsboro = new ColorRD(0xFFDCDCDC);
        public static readonly ColorRD Gold = new ColorRD(0xFFFFD700);
        public static readonly ColorRD Gray = new ColorRD(0xFF808080);
        public static readonly ColorRD Green = new ColorRD(0xFF008000);
        public static readonly ColorRD LightGray = new ColorRD(0xFFD3D3D3);
        public static readonly ColorRD LightGreen = new ColorRD(0xFF90EE90);
        public static readonly ColorRD LightSteelBlue = new ColorRD(0xFFB0C4DE);
        public static readonly ColorRD Lime = new ColorRD(0xFF00FF00);
        public static readonly ColorRD Magenta = new ColorRD(0xFFFF00FF);
        public static readonly ColorRD MidnightBlue = new ColorRD(0xFF191970);
        public static readonly ColorRD Navy = new ColorRD(0xFF000080);
        public static readonly ColorRD Orange = new ColorRD(0xFFFFA500);
        public static readonly ColorRD Purple = new ColorRD(0xFF800080);
        public static readonly ColorRD Red = new ColorRD(0xFFFF0000);
        public static readonly ColorRD RoyalBlue = new ColorRD(0xFF4169E1);
        public static readonly ColorRD Sienna = new ColorRD(0xFFA0522D);
        public static readonly ColorRD Silver = new ColorRD(0xFFC0C0C0);
        public static readonly ColorRD SkyBlue = new ColorRD(0xFF87CEEB);
        public static readonly ColorRD SteelBlue = new ColorRD(0xFF4682B4);
        public static readonly ColorRD Teal = new ColorRD(0xFF008080);
        public static readonly ColorRD Transparent = new ColorRD(0x00FFFFFF);
        public static readonly ColorRD Yellow = new ColorRD(0xFFFFFF00);
        public static readonly ColorRD Violet = new ColorRD(0xFFEE82EE);
        public static readonly ColorRD White = new ColorRD(0xFFFFFFFF);
        public static readonly ColorRD WhiteSmoke = new ColorRD(0xFFF5F5F5);
        #endregion

        #region FIELD PROPERTIES
        public byte A
        {
            get { return m_bA; }
        }

        public byte R
        {
            get { return m_bR; }
        }

        public byte G
        {
            get { return m_bG; }
        }

        public byte B
        {
            get { return m_bB; }
        }

        /// <summary>
        /// True whenever the packed value is zero, which includes FromArgb(0, 0, 0, 0) as well as
        /// Empty.
        /// </summary>
        public bool IsEmpty
        {
            get { return Color == 0; }
        }
        #endregion

        #region CONSTRUCTORS
        /// <summary>
        /// Peels bytes off the low end. For 0xFF1E90FF this gives B = 0xFF, G = 0x90, R = 0x1E,
        /// then A = 0xFF. The shift is arithmetic for negative inputs, but masking with 0xff keeps
        /// each result to a single byte.
        /// </summary>
        public ColorRD(int argb)
        {
            Color = argb;
            m_bB = (byte)(argb & 0xff);
            argb >>= 8;
            m_bG = (byte)(argb & 0xff); ;
            argb >>= 8;
            m_bR = (byte)(argb & 0xff);
            argb >>= 8;
            m_bA = (byte)(argb & 0xff);
        }

        /// <summary>
        /// Accepts literals above int.MaxValue, such as opaque colors, and reinterprets the same 32
        /// bits as an int.
        /// </summary>
        public ColorRD(uint argb)
            : this((int)argb)
        {

        }

        public ColorRD(byte a, byte r, byte g, byte b)
        {
            m_bA = a;
            m_bR = r;
            m_bG = g;
            m_bB = b;
            // Masks each shifted channel into its own byte slot. For example, a = 0xFF, r = 0x10,
            // g = 0x20, b = 0x30 packs to 0xFF102030, which is negative as an int.
            Color = (int)((m_bA << 24) & 0xff000000) | ((m_bR << 16) & 0x00ff0000) | ((m_bG << 8) & 0x0000ff00) | m_bB;
        }
        #endregion

        #region BIT_CONVERSION
        /// <summary>
        /// Writes four bytes in B, G, R, A order starting at offset, so the buffer needs room
        /// through offset + 3.
        /// </summary>
        public void bits(byte[] buffer, int offset)
        {
            buffer[offset] = m_bB;
            buffer[offset + 1] = m_bG;
            buffer[offset + 2] = m_bR;
            buffer[offset + 3] = m_bA;
        }
        #endregion

        #region FACTORY_METHODS
        public static ColorRD FromArgb(int color)
        {
            return new ColorRD(color);
        }
        /// <summary>
        /// Alpha is fixed at 255 (opaque), and the arguments are cast to byte without clamping.
        /// </summary>
        public static ColorRD FromArgb(int r, int g, int b)
        {
            return new ColorRD(255, (byte)r, (byte)g, (byte)b);
        }
        public static ColorRD FromArgb(int a, int r, int g, int b)
        {
            return new ColorRD((byte)a, (byte)r, (byte)g, (byte)b);
        }
        /// <summary>
        /// Keeps the RGB channels of color and replaces only its alpha.
        /// </summary>
        public static ColorRD FromArgb(int a, ColorRD color)
        {
            return new ColorRD((byte)a, color.R, color.G, color.B);
        }
        #endregion

        #region ACCESSORS_MEMBERS
        private void computeValue()
        {
            Color = (m_bA << 24) | (m_bR << 16) |
                    (m_bG << 8) | (m_bB);
        }
        #endregion

        #region COMPARATORS
        /// <summary>
        /// Compares packed values only, which matches GetHashCode returning that same packed value.
        /// </summary>
        public static bool operator ==(ColorRD c1, ColorRD c2)
        {
            return c1.Color == c2.Color;
        }
        public static bool operator !=(ColorRD c1, ColorRD c2)
        {
            return c1.Color != c2.Color;
        }

        #endregion

        #region OPERATIONS
        /// <summary>
        /// Scales all four channels, alpha included, and truncates each product. For example, 0.5
        /// applied to A 255, R 200, G 100, B 50 gives 127, 100, 50, 25.
        /// </summary>
        public static ColorRD operator *(ColorRD c1, double m)
        {
            return new ColorRD((byte)(c1.A * m), (byte)(c1.R * m), (byte)(c1.G * m), (byte)(c1.B * m));
        }

        public static ColorRD operator *(double m, ColorRD c1)
        {
            return c1 * m;
        }

        /// <summary>
        /// Adds the colors channel by channel, alpha included, with no clamping.
        /// </summary>
        public static ColorRD operator +(ColorRD c1, ColorRD c2)
        {
            return new ColorRD((byte)(c1.A + c2.A), (byte)(c1.R + c2.R), (byte)(c1.G + c2.G), (byte)(c1.B + c2.B));
        }
        #endregion

        #region CONVERSIONS
        /// <summary>
        /// Channel-wise conversions to and from WPF colors, so either type can be passed where the
        /// other is expected.
        /// </summary>
        public static implicit operator System.Windows.Media.Color(ColorRD color)
        {
            return System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        public static implicit operator ColorRD(System.Windows.Media.Color color)
        {
            return new ColorRD(color.A, color.R, color.G, color.B);
        }

        /// <summary>
        /// These let integer literals be assigned directly, as in ColorRD c = 0xFF0000FF.
        /// </summary>
        public static implicit operator ColorRD(int color)
        {
            return new ColorRD(color);
        }

        public static implicit operator ColorRD(uint color)
        {
            return new ColorRD(color);
        }
        #endregion

        #region OTHER_METHODS
        public int color()
        {
            return Color;
        }

        /// <summary>
        /// percentDestination uses a 0–100 scale, and values at or beyond either end return that
        /// endpoint unchanged. Otherwise each channel moves linearly and is truncated. For example,
        /// R going from 200 toward 100 at 25 gives 200 + 25 * (-100) / 100 = 175.
        /// </summary>
        public ColorRD interpolate(ColorRD destinationColor, double percentDestination)
        {
            if (percentDestination <= 0)
                return this;

            if (percentDestination >= 100)
                return destinationColor;

            return new ColorRD(
                (byte)(A + (percentDestination * (destinationColor.A - A)) / 100.0),
                (byte)(R + (percentDestination * (destinationColor.R - R)) / 100.0),
                (byte)(G + (percentDestination * (destinationColor.G - G)) / 100.0),
                (byte)(B + (percentDestination * (destinationColor.B - B)) / 100.0));
        }

        public override int GetHashCode()
        {
            return Color;
        }
        #endregion

        #region OVERRIDES
        /// <summary>
        /// Only another ColorRD with the same packed value counts as equal.
        /// </summary>
        public override bool Equals(Object member)
        {
            return member is ColorRD && (ColorRD)member == this;
        }
        public override string ToString()
        {
            return string.Format(jjkxj.mudtt(1825), Color);
        }

        /// <summary>
        /// Formats A, R, G and B in that order, using one shared format and the same separator
        /// between channels.
        /// </summary>
        public string argbStr()
        {
            StringBuilder sbRet = new StringBuilder(15);
            sbRet.Append(A.ToString(jjkxj.mudtt(1850)) + jjkxj.mudtt(1895));
            sbRet.Append(R.ToString(jjkxj.mudtt(1850)) + jjkxj.mudtt(1895));
            sbRet.Append(G.ToString(jjkxj.mudtt(1850)) + jjkxj.mudtt(1895));
            sbRet.Append(B.ToString(jjkxj.mudtt(1850)));

            return sbRet.ToString();
        }
        #endregion
    }
}
