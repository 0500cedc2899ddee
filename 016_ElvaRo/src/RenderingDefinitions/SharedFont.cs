/*
 * Describes a font by family, size, style, weight, height and the underline and strikeout flags.
 * It gives the type value equality, so two separately built instances with the same settings
 * compare equal. Both Equals overloads, the == operator and GetHashCode agree on those seven
 * properties, and the cached metric fields are left out.
 */
using System;

namespace ElvaRo.RenderingDefinitions
{
	internal class SharedFont : IEquatable<SharedFont>
	{
		public string Family
		{
			get;
			set;
		}

		public float Size
		{
			get;
			set;
		}

		public SharedFontStyle Style
		{
			get;
			set;
		}

		public SharedFontWeight Weight
		{
			get;
			set;
		}

		public bool Underline
		{
			get;
			set;
		}

		public bool Strikeout
		{
			get;
			set;
		}

		public float Height
		{
			get;
		}

		/// <summary>Ascent at Size, cached by the WinForms GDI device's metric pass (0 until measured).</summary>
		internal float Ascent;

		/// <summary>Descent at Size, cached beside Ascent (0 until measured).</summary>
		internal float Descent;

		/// <summary>Set when the cached Ascent and Descent must be measured again.</summary>
		internal bool MetricsStale;

		public SharedFont(string family, float size, SharedFontStyle style, SharedFontWeight weight, float height)
		{
			Family = family;
			Size = size;
			Style = style;
			Weight = weight;
			Height = height;
			Underline = false;
			Strikeout = false;
		}

		/// <summary>
		/// Copies every property except Size, so Height keeps the source's value. Copying a font of
		/// size 12 and Height 12 to size 24 keeps Height at 12, which makes the copy unequal to new
		/// SharedFont(family, 24). The cached metric fields are not copied and start at their
		/// defaults.
		/// </summary>
		public SharedFont(SharedFont font, float newSize)
		{
			Family = font.Family;
			Size = newSize;
			Style = font.Style;
			Weight = font.Weight;
			Height = font.Height;
			Underline = font.Underline;
			Strikeout = font.Strikeout;
		}

		public SharedFont(string family, float size)
			: this(family, size, bold: false, italics: false)
		{
		}

		public SharedFont(string family, float size, bool bold, bool italics)
		{
			Family = family;
			Size = size;
			Style = italics ? SharedFontStyle.Italic : SharedFontStyle.Normal;
			Weight = bold ? SharedFontWeight.Bold : SharedFontWeight.Normal;
			Height = size;
			Underline = false;
			Strikeout = false;
		}

		public bool Equals(SharedFont sharedFont)
		{
			if (sharedFont == (object)null)
			{
				return false;
			}
			if (sharedFont.Family == Family && sharedFont.Height == Height && sharedFont.Size == Size && sharedFont.Strikeout == Strikeout && sharedFont.Style == Style && sharedFont.Underline == Underline)
			{
				return sharedFont.Weight == Weight;
			}
			return false;
		}

		public static bool operator ==(SharedFont font1, SharedFont font2)
		{
			// Casting one side to object makes this a reference comparison, so this operator is
			// not called again recursively. Identical references, including two nulls, return
			// true.
			if (font1 == (object)font2)
			{
				return true;
			}
			if ((object)font1 == null || (object)font2 == null)
			{
				return false;
			}
			return font1.Equals(font2);
		}

		public static bool operator !=(SharedFont font1, SharedFont font2)
		{
			return !(font1 == font2);
		}

		public override bool Equals(object obj)
		{
			if (obj == this)
			{
				return true;
			}
			if (obj == null)
			{
				return false;
			}
			return Equals(obj as SharedFont);
		}

		public override int GetHashCode()
		{
			// Height and Size are truncated to int before the XOR, so sizes 12.0 and 12.7 hash
			// alike. Family must be non-null, because Family.GetHashCode() is called on it.
			return Family.GetHashCode() ^ (int)Height ^ (int)Size ^ (Strikeout ? 0 : 305419896) ^ (int)Style ^ (Underline ? 0 : 591751049) ^ (int)Weight;
		}
	}
}
