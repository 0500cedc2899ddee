/*
 * Defines a packed 32-bit ARGB color that stores both the packed integer and its four byte
 * channels, so callers can read either form without decoding it again. Every constructor fills
 * both forms: the int constructor splits the value into channels by masking and shifting, and the
 * byte constructor packs the channels back into the int. Equality, hashing and the System.Drawing
 * conversion work only on the packed int. Scaling, adding and blending work per channel and build
 * a new value through FromArgb. Implicit conversions let System.Drawing.Color, int and uint values
 * be used wherever a ColorRD is expected.
 */
using System;
using System.ComponentModel;
using System.Drawing;

using System.Runtime.InteropServices;

namespace ElvaRo.RenderingDefinitions
{
	#region Color
	/// <summary>
	/// Generic color type.
	/// </summary>
	[Serializable()]
	[StructLayout(LayoutKind.Sequential)]
	[Description("Generic color type.")]
	internal struct ColorRD
	{
		// Member variables
		public readonly static ColorRD Empty = new ColorRD(0);


		/// <summary>
		/// Aliceblue/0xF0F8FF
		/// </summary>
		public readonly static ColorRD AliceBlue = new ColorRD(unchecked((int)0xFFF0F8FFu));
		/// <summary>
		/// Aqua/0x00FFFF
		/// </summary>
		public readonly static ColorRD Aqua = new ColorRD(unchecked((int)0xFF00FFFFu));
		/// <summary>
		/// Azure/0xF0FFFF
		/// </summary>
		public readonly static ColorRD Azure = new ColorRD(unchecked((int)0xFFF0FFFFu));
		/// <summary>
		/// Beige/0xF5F5DC
		/// </summary>
		public readonly static ColorRD Beige = new ColorRD(unchecked((int)0xFFF5F5DCu));
		/// <summary>
		/// Black/0x000000
		/// </summary>
		public readonly static ColorRD Black = new ColorRD(unchecked((int)0xFF000000u));
		/// <summary>
		/// Blue/0x0000FF
		/// </summary>
		public readonly static ColorRD Blue = new ColorRD(unchecked((int)0xFF0000FFu));
		/// <summary>
		/// Cyan/0x00FFFF
		/// </summary>
		public readonly static ColorRD Cyan = new ColorRD(unchecked((int)0xFF00FFFFu));
		/// <summary>
		/// Darkblue/0x00008B
		/// </summary>
		public readonly static ColorRD DarkBlue = new ColorRD(unchecked((int)0xFF00008Bu));
		/// <summary>
		/// Darkcyan/0x008B8B
		/// </summary>
		public readonly static ColorRD DarkCyan = new ColorRD(unchecked((int)0xFF008B8Bu));
		/// <summary>
		/// Darkgray/0xA9A9A9
		/// </summary>
		public readonly static ColorRD DarkGray = new ColorRD(unchecked((int)0xFFA9A9A9u));
		/// <summary>
		/// Darkorange/0xFF8C00
		/// </summary>
		public readonly static ColorRD DarkOrange = new ColorRD(unchecked((int)0xFFFF8C00u));
		/// <summary>
		/// Dimgray/0x696969
		/// </summary>
		public readonly static ColorRD DimGray = new ColorRD(unchecked((int)0xFF696969u));
		/// <summary>
		/// Dodgerblue/0x1E90FF
		/// </summary>
		public readonly static ColorRD DodgerBlue = new ColorRD(unchecked((int)0xFF1E90FFu));
		/// <summary>
		/// Gainsboro/0xDCDCDC
		/// </summary>
		public readonly static ColorRD Gainsboro = new ColorRD(unchecked((int)0xFFDCDCDCu));
		/// <summary>
		/// Gold/0xFFD700
		/// </summary>
		public readonly static ColorRD Gold = new ColorRD(unchecked((int)0xFFFFD700u));
		/// <summary>
		/// Gray/0x808080
		/// </summary>
		public readonly static ColorRD Gray = new ColorRD(unchecked((int)0xFF808080u));
		/// <summary>
		/// Green/0x008000
		/// </summary>
		public readonly static ColorRD Green = new ColorRD(unchecked((int)0xFF008000u));
		/// <summary>
		/// Lightgray/0xD3D3D3
		/// </summary>
		public readonly static ColorRD LightGray = new ColorRD(unchecked((int)0xFFD3D3D3u));
		/// <summary>
		/// Lightgreen/0x90EE90
		/// </summary>
		public readonly static ColorRD LightGreen = new ColorRD(unchecked((int)0xFF90EE90u));
		/// <summary>
		/// Lightsteelblue/0xB0C4DE
		/// </summary>
		public readonly static ColorRD LightSteelBlue = new ColorRD(unchecked((int)0xFFB0C4DEu));
		/// <summary>
		/// Lime/0x00FF00
		/// </summary>
		public readonly static ColorRD Lime = new ColorRD(unchecked((int)0xFF00FF00u));
		/// <summary>
		/// Magenta/0xFF00FF
		/// </summary>
		public readonly static ColorRD Magenta = new ColorRD(unchecked((int)0xFFFF00FFu));
		/// <summary>
		/// Midnightblue/0x191970
		/// </summary>
		public readonly static ColorRD MidnightBlue = new ColorRD(unchecked((int)0xFF191970u));
		/// <summary>
		/// Navy/0x000080
		/// </summary>
		public readonly static ColorRD Navy = new ColorRD(unchecked((int)0xFF000080u));
		/// <summary>
		/// Orange/0xFFA500
		/// </summary>
		public readonly static ColorRD Orange = new ColorRD(unchecked((int)0xFFFFA500u));
		/// <summary>
		/// Purple/0x800080
		/// </summary>
		public readonly static ColorRD Purple = new ColorRD(unchecked((int)0xFF800080u));
		/// <summary>
		/// Red/0xFF0000
		/// </summary>
		public readonly static ColorRD Red = new ColorRD(unchecked((int)0xFFFF0000u));
		/// <summary>
		/// Royalblue/0x4169E1
		/// </summary>
		public readonly static ColorRD RoyalBlue = new ColorRD(unchecked((int)0xFF4169E1u));
		/// <summary>
		/// Sienna/0xA0522D
		/// </summary>
		public readonly static ColorRD Sienna = new ColorRD(unchecked((int)0xFFA0522Du));
		/// <summary>
		/// Silver/0xC0C0C0
		/// </summary>
		public readonly static ColorRD Silver = new ColorRD(unchecked((int)0xFFC0C0C0u));
		/// <summary>
		/// Skyblue/0x87CEEB
		/// </summary>
		public readonly static ColorRD SkyBlue = new ColorRD(unchecked((int)0xFF87CEEBu));
		/// <summary>
		/// Steelblue/0x4682B4
		/// </summary>
		public readonly static ColorRD SteelBlue = new ColorRD(unchecked((int)0xFF4682B4u));
		/// <summary>
		/// Teal/0x008080
		/// </summary>
		public readonly static ColorRD Teal = new ColorRD(unchecked((int)0xFF008080u));
		/// <summary>
		/// Transparent/0x00FFFFFF
		/// </summary>
		public readonly static ColorRD Transparent = new ColorRD(unchecked((int)0x00FFFFFFu));
		/// <summary>
		/// Yellow/0xFFFF00
		/// </summary>
		public readonly static ColorRD Yellow = new ColorRD(unchecked((int)0xFFFFFF00u));
		/// <summary>
		/// Violet/0xEE82EE
		/// </summary>
		public readonly static ColorRD Violet = new ColorRD(unchecked((int)0xFFEE82EEu));
		/// <summary>
		/// White/0xFFFFFF
		/// </summary>
		public readonly static ColorRD White = new ColorRD(unchecked((int)0xFFFFFFFFu));
		/// <summary>
		/// WhiteSmoke/0xF5F5F5
		/// </summary>
		public readonly static ColorRD WhiteSmoke = new ColorRD(unchecked((int)0xFFF5F5F5u));

		/// <summary>
		/// Packed ARGB value, with alpha in the top byte. Writing this field directly leaves the A,
		/// R, G and B byte fields as the constructor set them.
		/// </summary>
		public Int32 Color;

		/// <summary>
		/// Cached channel bytes filled by every constructor. The A, R, G and B properties return
		/// these bytes rather than decoding Color again.
		/// </summary>
		private Byte m_bA;
		private Byte m_bR;
		private Byte m_bG;
		private Byte m_bB;


		// Member properties

		/// <summary>
		/// Byte alpha.
		/// </summary>
		public byte A
		{
			get { return this.m_bA; }
		}

		/// <summary>
		/// Byte red.
		/// </summary>
		public byte R
		{
			get { return this.m_bR; }
		}

		/// <summary>
		/// Byte green.
		/// </summary>
		public byte G
		{
			get { return this.m_bG; }
		}

		/// <summary>
		/// Byte blue.
		/// </summary>
		public byte B
		{
			get { return this.m_bB; }
		}

		/// <summary>
		/// True only when the packed value is zero. Empty and FromArgb(0, 0, 0, 0) qualify, but
		/// Transparent (0x00FFFFFF) does not, even though its alpha is also zero.
		/// </summary>
		public bool IsEmpty
		{
			get { return this.Color == 0; }
		}

		/// <summary>
		/// Splits the value starting from the low byte. Blue, green, red and alpha are taken in
		/// that order, each with a 0xFF mask followed by an 8-bit right shift. The arithmetic shift
		/// sign-extends negative values, but the mask discards those bits. For example, 0xFF1E90FF
		/// gives B=0xFF, G=0x90, R=0x1E and A=0xFF.
		/// </summary>
		public ColorRD(int co)
		{
			Color = co;

			m_bB = (Byte)((co & 0x00000000FF));
			co >>= 8;
			m_bG = (Byte)((co & 0x00000000FF));
			co >>= 8;
			m_bR = (Byte)((co & 0x00000000FF));
			co >>= 8;
			m_bA = (Byte)((co & 0x00000000FF));
		}

		/// <summary>
		/// In the default unchecked context the cast keeps the bit pattern, so a value like
		/// 0xFFFF0000 becomes a negative int with the same channels.
		/// </summary>
		public ColorRD(UInt32 co) : this((int) co)
		{
		}
		
		/// <summary>
		/// Packs the channels as A&lt;&lt;24 | R&lt;&lt;16 | G&lt;&lt;8 | B, with a mask keeping
		/// each shifted byte in its own lane. The alpha term is masked as a long and cast back, so
		/// any alpha of 0x80 or more gives a negative int, as the int constructor expects.
		/// </summary>
		public ColorRD(byte a, byte r, byte g, byte b)
		{
			this.m_bA = a;
			this.m_bR = r;
			this.m_bG = g;
			this.m_bB = b;

			// Calculate Color
			Color = ((int)((m_bA << 24) & 0xff000000)) |
			(m_bR << 16 & 0x00ff0000) |
			(m_bG << 8 & 0x0000ff00) |
			(m_bB & 0x000000ff);
		}

		/// <summary>
		/// Writes four consecutive bytes starting at pos in B, G, R, A order, which is the
		/// little-endian layout of the packed int. The array must hold at least pos+4 bytes or an
		/// IndexOutOfRangeException is thrown.
		/// </summary>
		public void AddToArray(Byte[] array, int pos)
		{
			array[pos] = this.m_bB;
			array[pos+1] = this.m_bG;
			array[pos+2] = this.m_bR;
			array[pos+3] = this.m_bA;
		}
		// Static instance "constructor"
		
		public static ColorRD FromArgb(int color)
		{
			return new ColorRD(color);
		}
		
		public static ColorRD FromArgb(int r, int g, int b)
		{
			// Produces an opaque color because alpha is forced to 255. The int arguments are cast
			// to byte, so out-of-range values wrap instead of clamping: 256 becomes 0 and 300
			// becomes 44.
			return new ColorRD((byte) 255, (byte) r, (byte) g, (byte) b);
		}
		
		public static ColorRD FromArgb(int a, int r, int g, int b)
		{
			return new ColorRD((byte) a, (byte) r, (byte) g, (byte) b);
		}

		public static ColorRD FromArgb(int a, ColorRD color)
		{
			// Keeps the RGB of color and replaces only its alpha, so FromArgb(128, Red) yields
			// 0x80FF0000.
			return new ColorRD((byte) a, color.R, color.G, color.B);
		}
		
		// Utility function
		private void CalculateColor()
		{
			// Rebuilds the packed value from the cached bytes. The bytes promote to int before
			// shifting, so an alpha of 0x80 or more gives a negative result, as in the byte
			// constructor.
			Color = m_bA << 24 | m_bR << 16 | m_bG << 8 | m_bB;
		}
		
		/// <summary>
		/// Two colors are equal when their packed values match; the cached bytes are not compared.
		/// </summary>
		public static bool operator == (ColorRD c1, ColorRD c2)
		{
			return c1.Color == c2.Color;
		}

		public static bool operator != (ColorRD c1, ColorRD c2)
		{
			return c1.Color != c2.Color;
		}

		public static ColorRD operator * (ColorRD c1, double m)
		{
			// Scales every channel by m, alpha included, then clamps each product to 0..255 and
			// truncates it to a byte. For example, R=200 with m=1.5 gives 300, clamped to 255, and
			// R=201 with m=0.5 gives 100.5, stored as 100. A negative m yields all zeros.
			return ColorRD.FromArgb((Byte)Math.Max(0.0, Math.Min(255.0, (double)c1.A * m)), (Byte)Math.Max(0.0, Math.Min(255.0, (double)c1.R * m)), (Byte)Math.Max(0.0, Math.Min(255.0, (double)c1.G * m)), (Byte)Math.Max(0.0, Math.Min(255.0, (double)c1.B * m)));
		}

		public static ColorRD operator * (double m, ColorRD c1)
		{
			// Lets the factor come first by delegating to the color-first operator.
			return c1 * m;
		}

		public static ColorRD operator + (ColorRD c1, ColorRD c2)
		{
			// Adds channel by channel with saturation at 255, alpha included. For example, R 200 +
			// 100 gives 255 rather than a wrapped 44.
			return ColorRD.FromArgb((Byte)Math.Min(255, c1.A + c2.A), (Byte)Math.Min(255, c1.R + c2.R), (Byte)Math.Min(255, c1.G + c2.G), (Byte)Math.Min(255, c1.B + c2.B));

		}

        public static implicit operator System.Drawing.Color(ColorRD color)
        {
            // Converts through the packed int, so all four channels carry over unchanged.
            return System.Drawing.Color.FromArgb(color.Color);
        }

        public static implicit operator ColorRD(System.Drawing.Color color)
        {
            // Goes through the System.Drawing ARGB int, so a named color keeps only its channel
            // values and loses its name.
            return new ColorRD(color.ToArgb());
        }

		public static implicit operator ColorRD(int color)
		{
			// Lets an int or uint, such as unchecked((int)0xFF00FF00), be assigned directly where
			// a ColorRD is expected.
			return new ColorRD(color);
		}

		public static implicit operator ColorRD(uint color)
		{
			return new ColorRD(color);
		}

		// ---------------------------------------------------------
		// METHODS
		// ---------------------------------------------------------

		public int ToArgb()
		{
			return this.Color;
		}

		/// <summary>
		/// Moves linearly from this color toward other, with percent on a 0..100 scale. A percent
		/// at or below 0 returns this, and one at or above 100 returns other unchanged. In between,
		/// each channel is this + percent*(other-this)/100, truncated toward zero. For example, R 0
		/// toward 255 at 50 gives 127.5, stored as 127.
		/// </summary>
		public ColorRD Blend(ColorRD other, double percent)
		{
			if (percent <= 0)
				return this;
			if (percent >= 100)
				return other;

			return ColorRD.FromArgb(
				(Byte)(this.A + percent * (other.A - this.A) / 100),
				(Byte)(this.R + percent * (other.R - this.R) / 100),
				(Byte)(this.G + percent * (other.G - this.G) / 100),
				(Byte)(this.B + percent * (other.B - this.B) / 100));
		}

		public override int GetHashCode()
		{
			// Returns the packed value itself, which matches == and Equals comparing only Color.
			return this.Color;
		}
		
		public override bool Equals(Object obj)
		{
			// Returns false for null and for any non-ColorRD object, a boxed System.Drawing.Color
			// included, because the type test runs before any implicit conversion could apply.
			return (obj is ColorRD && (ColorRD)(obj) == this);
		}

		public override string ToString()
		{
			// Formats the whole packed value as lowercase hex of at least two digits, so Red gives
			// ffff0000. The channels are not split in this output.
			return string.Format("ColorRD [A=0x{0:x2}]", this.Color);
		}

		public string ToHex()
		{
			// The result is always 11 characters: four uppercase two-digit channels in A R G B
			// order separated by spaces. For example, DodgerBlue gives "FF 1E 90 FF".
			System.Text.StringBuilder sb = new System.Text.StringBuilder(15);
			sb.Append(this.A.ToString("X2") + " ");
			sb.Append(this.R.ToString("X2") + " ");
			sb.Append(this.G.ToString("X2") + " ");
			sb.Append(this.B.ToString("X2"));
			return sb.ToString();
		}
	}
	#endregion
}
