/*
 * Describes a font for hardware-drawn text: family, em size, style, weight, underline and
 * strikeout, plus an original size and three scaling values. Each descriptive setter raises
 * NeedsConfiguration only when the value actually changes, which tells later code the font must be
 * set up again before use. The scaling values never raise that flag. Two descriptors are equal
 * when all descriptive values and the original size match, whatever their scaling values; ==,
 * Equals and GetHashCode all follow that rule.
 */
using System;


using System.Drawing;
using System.Drawing.Text;


namespace ElvaRo.RenderingDefinitions
{
	/// <summary>
	/// Font style.
	/// </summary>
	internal enum FontStyleRD
	{
		/// <summary>
		/// Regular
		/// </summary>
		Regular,
		/// <summary>
		/// Oblique
		/// </summary>
		Oblique,
		/// <summary>
		/// Italic
		/// </summary>
		Italic,
	}

	/// <summary>
	/// Font weight enumeration that indicates the weight, or thickness, of the characters in a font.
	/// </summary>
	internal enum FontWeightRD
	{
		/// <summary>
		/// Predefined font weight : Black (Heaviest).
		/// </summary>
		Black = 900,
		/// <summary>
		/// Predefined font weight : Bold.
		/// </summary>
		Bold = 700,
		/// <summary>
		/// Predefined font weight : Demi-bold.
		/// </summary>
		DemiBold = 600,
		/// <summary>
		/// Predefined font weight : Extra-black (OBSOLETE).
		/// </summary>
		ExtraBlack = 950,
		/// <summary>
		/// Predefined font weight : Extra-bold.
		/// </summary>
		ExtraBold = 800,
		/// <summary>
		/// Predefined font weight : Extra-light.
		/// </summary>
		ExtraLight = 200,
		/// <summary>
		/// Predefined font weight : Light.
		/// </summary>
		Light = 300,
		/// <summary>
		/// Predefined font weight : Medium.
		/// </summary>
		Medium = 500,
		/// <summary>
		/// Predefined font weight : Normal.
		/// </summary>
		Normal = 400,
		/// <summary>
		/// Predefined font weight : Semi-light.
		/// </summary>
		SemiLight = 350,
		/// <summary>
		/// Predefined font weight : Thin (Lightest).
		/// </summary>
		Thin = 100
	}


	/// <summary>
	/// Defines a particular format for text, including font face, size, and style 
	/// attributes for hardware drawn 2D graphics.
	/// </summary>
	internal class FontDescriptor : IEquatable<FontDescriptor>
	{
		/// <summary>
		/// Family name of this font.
		/// </summary>
		private string fontFamily;

		/// <summary>
		/// Size of this font.
		/// </summary>
		private float largeSize;

		/// <summary>
		/// Style attribute for this font.
		/// </summary>
		private FontStyleRD fontStyle;

		/// <summary>
		/// Weight attribute for this font.
		/// </summary>
		private FontWeightRD weight;

		/// <summary>
		/// Underline indication for this font.
		/// </summary>
		private bool isUnderline;

		/// <summary>
		/// Strikeout indication for this font.
		/// </summary>
		private bool isStrikeout;

		/// <summary>
		/// Original size of a font.
		/// </summary>
		private readonly float originalSize;

        /// <summary>
        /// Scaling values set by callers. They are excluded from equality and hashing and never
        /// mark the font for reconfiguration.
        /// </summary>
        private float scaledSize;
        private float scaleFactor;
        private float sizeRatio;

        /// <summary>
        /// Assigning the same family name again leaves NeedsConfiguration as it was, since strings
        /// compare by value.
        /// </summary>
        public string FontFamily
        {
            	get { return this.fontFamily; }
            	set
                        {
                            if (value != this.fontFamily)
                            {
                                this.NeedsConfiguration = true;
                                this.fontFamily = value;
                            }
                        }
        }
        /// <summary>
        /// Any change of size, however small, marks the font for reconfiguration, because the
        /// comparison uses exact float equality.
        /// </summary>
        public float LargeSize
        {
            get { return this.largeSize; }
            set
            {
                if (value != this.largeSize)
                {
                    this.NeedsConfiguration = true;
                    this.largeSize = value;
                }
            }
        }
        public FontStyleRD FontStyle
        {
            get { return this.fontStyle; }
            set
            {
                if (value != this.fontStyle)
                {
                    this.NeedsConfiguration = true;
                    this.fontStyle = value;
                }
            }
        }

        public FontWeightRD Weight
        {
            get { return this.weight; }
            set
            {
                if (value != this.weight)
                {
                    this.NeedsConfiguration = true;
                    this.weight = value;
                }
            }
        }

        public bool IsUnderline
        {
            	get { return this.isUnderline; }
            	set
                        {
                            if (value != this.isUnderline)
                            {
                                this.NeedsConfiguration = true;
                                this.isUnderline = value;
                            }
                        }
        }

        public bool IsStrikeout
        {
            	get { return this.isStrikeout; }
            	set
                        {
                            if (value != this.isStrikeout)
                            {
                                this.NeedsConfiguration = true;
                                this.isStrikeout = value;
                            }
                        }
        }

        public float OriginalSize { get { return this.originalSize; } }

        public float ScaledSize
        {
            get { return this.scaledSize; }
            set { this.scaledSize = value; }
        }

        public float ScaleFactor
        {
            get { return this.scaleFactor; }
            set { this.scaleFactor = value; }
        }

        public float SizeRatio
        {
            // Can be set from outside the class but read only from inside it.
            private get { return this.sizeRatio; }
            set { this.sizeRatio = value; }
        }

        /// <summary>
        /// Marks, that config has to be set before use.
        /// </summary>
        internal bool NeedsConfiguration = true;


		
		/// <summary>
		/// The setters run during construction, so NeedsConfiguration stays at its initial true.
		/// originalSize is readonly and can be assigned only in a constructor.
		/// </summary>
		public FontDescriptor(string fontName, float fontemSize, FontStyleRD fontstyle, FontWeightRD fontWeight, float originalSize)
		{
			FontFamily = fontName;
			LargeSize = fontemSize;
			FontStyle = fontstyle;
			Weight = fontWeight;
			this.originalSize = originalSize;

			this.IsUnderline = false;
			this.IsStrikeout = false;
		}
		
		
		/// <summary>
		/// Copies everything from orgFont except the em size, which becomes newLargerSize.
		/// OriginalSize carries over, so both descriptors record the same source size. The scaling
		/// values are not copied and start at 0.
		/// </summary>
		public FontDescriptor(FontDescriptor orgFont, float newLargerSize)
		{
			FontFamily = orgFont.FontFamily;
			LargeSize = newLargerSize;
			FontStyle = orgFont.FontStyle;
			Weight = orgFont.Weight;
			originalSize = orgFont.OriginalSize;

			this.IsUnderline = orgFont.IsUnderline;
			this.IsStrikeout = orgFont.IsStrikeout;
		}

		/// <summary>
		/// Creates a regular, normal-weight font.
		/// </summary>
		public FontDescriptor(string fontName, float size) : this(fontName, size, false, false)
		{
		}

		/// <summary>
		/// Creates a font from family name, size and bold/italic flags.
		/// </summary>
		public FontDescriptor(string fontName, float size, bool isBold, bool isItalic)
		{
			// Here OriginalSize equals the given size, whereas the first constructor takes it as a
			// separate argument.
			FontFamily = fontName;
			LargeSize = size;
			FontStyle = isItalic ? FontStyleRD.Italic : FontStyleRD.Regular;
			Weight = isBold ? FontWeightRD.Bold : FontWeightRD.Normal;
			originalSize = size;

			this.IsUnderline = false;
			this.IsStrikeout = false;
		}

		/// <summary>
		/// Checks the family first, then the sizes, flags, style and weight, and returns false at
		/// the first mismatch. The cast to object makes the null test bypass the overloaded ==,
		/// which would otherwise call back into this method.
		/// </summary>
		public bool Equals(FontDescriptor other)
		{
			if ((object)other == null)
				return false;
			if (other.FontFamily != FontFamily)
				return false;
			if (other.OriginalSize != OriginalSize)
				return false;
			if (other.LargeSize != LargeSize)
				return false;
			if (other.IsStrikeout != IsStrikeout)
				return false;
			if (other.FontStyle != FontStyle)
				return false;
			if (other.IsUnderline != IsUnderline)
				return false;
			if (other.Weight != Weight)
				return false;

			return true;	// No differences!
		}

		public static bool operator ==(FontDescriptor font1, FontDescriptor font2)
		{
			// The same reference is equal, including two nulls. Exactly one null is unequal.
			if (object.ReferenceEquals(font1, font2))
				return true;

			if (((object)(font1) == null) || ((object)(font2) == null))
				return false;

			// Compare only when neither is null.
			return font1.Equals(font2);
		}

		public static bool operator !=(FontDescriptor font1, FontDescriptor font2)
		{
			return !(font1 == font2);
		}

		public override bool Equals(object obj)
		{
			if (System.Object.ReferenceEquals(obj, this))
				return true;

			if (obj == null)
				return false;

			// Any object that is not a FontDescriptor becomes null through the as cast, and
			// Equals(FontDescriptor) then returns false.
			FontDescriptor gf = obj as FontDescriptor;
			return Equals(gf);
		}

		public override int GetHashCode()
		{
            // Combines the same values that Equals compares, so equal fonts hash alike. Sizes are
            // truncated to int, so 10.2 and 10.8 share a hash but are still unequal. Each boolean
            // term adds a constant only when its flag is false. FontFamily must not be null, or
            // this throws a NullReferenceException.
            return FontFamily.GetHashCode() ^ (int)LargeSize ^ (int)OriginalSize ^ (IsStrikeout ? (int)0 : (int)0x12345678) ^
                    (int)FontStyle ^ ((IsUnderline) ? (int)0 : (int)0x23456789) ^ (int)Weight;
		}
	}
}
