/*
 * Describes one piece of text for drawing and lets such descriptions serve as dictionary keys.
 * TextProps stores the font, text, angle, packed ARGB color, format and alignments. Setting the
 * font, text or angle marks the props dirty, so validity is recomputed on the next read. Invalid
 * props read as the default font, empty text and an angle of 0. Hashing and equality both ignore
 * color and alignment, which CopyAlignmentAndColor transfers separately.
 */
using System;
using System.Collections.Generic;
using ElvaRo.RenderingDefinitions;
using SharpDX;
using SharpDX.DirectWrite;
using ElvaRo.WPF.ChartingMVVM;

namespace ElvaRo.WPF.ChartingMVVM
{
    #region equal-comparer
    /// <summary>
    /// Delegates to TextProps, so a dictionary keyed with this comparer hashes and compares exactly
    /// as TextProps itself does.
    /// </summary>
    internal class TextPropsComparer : EqualityComparer<TextProps>
    {
        public TextPropsComparer()
        {
        }
        public override int GetHashCode(TextProps props)
        {
            return props.GetHashCode();
        }

        public override bool Equals(TextProps first, TextProps second)
        {
            return first.EqualsProps(second);
        }
    }
    #endregion

    #region props-data

    internal struct TextProps
    {
        #region ConstAndStat
        private const double AngleTolerance = 0.001;
        private const string EmptyText = "";
        private static readonly global::ElvaRo.RenderingDefinitions.SharedFont DefaultFont = new global::ElvaRo.RenderingDefinitions.SharedFont(jjkxj.mudtt(7665), 10f, jjkom.mtpzm, jjkon.mtpzm, 16f);
        #endregion
        #region Private
        private global::ElvaRo.RenderingDefinitions.SharedFont font;
        private string text;
        private int color;
        private double angle;
        private bool isValid;
        private bool isDirty;
        /// <summary>
        /// isDirty is never cleared, so once any of the three setters has run, every read rechecks
        /// validity. A default struct is never dirty and therefore stays invalid.
        /// </summary>
        internal bool IsValid { get { if (isDirty) { UpdateValidity(); } return isValid; } }
        #endregion

        #region Public-variables
        public global::ElvaRo.RenderingDefinitions.SharedFont Font
        {
            get { return (!IsValid) ? DefaultFont : font; }
            set { font = value; isDirty = true; }
        }
        public string Text
        {
            get { return (!IsValid) ? "" : text; }
            set { text = value; isDirty = true; }
        }
        public ColorRD Color
        {
            // The color is stored as an ARGB int; ColorValue reads and writes that same int
            // directly.
            get { return new ColorRD(color); }
            set { color = value.ToArgb(); }
        }
        public int ColorValue
        {
            get { return color; }
            set { color = value; }
        }
        public jjklz Format;
        public jjkmq HorizontalAlignment;
        public jjkmq VerticalAlignment;
        public double Angle
        {
            get { return (!IsValid) ? 0d : angle; }
            set { angle = value; isDirty = true; }
        }
        #endregion

        #region Public-methods
        public override int GetHashCode()
        {
            int result;
            if (!IsValid)
            {
                // The angle is floored to thousandths before hashing, so 45.1239 and 45.1231 both
                // hash as 45.123. Invalid props are hashed through the fallback getters.
                result = 3 * jjkli.mtrdk(Font) + Text.GetHashCode() + (System.Math.Floor(Angle * 1000D) / 1000D).GetHashCode() + (int)Format;
            }
            else
            {
                result = 3 * jjkli.mtrdk(font) + text.GetHashCode() + (System.Math.Floor(angle * 1000D) / 1000D).GetHashCode() + (int)Format;
            }
            return result;
        }
        public override bool Equals(object other)
        {
            // A null argument or a non-TextProps argument throws on the unboxing cast instead of
            // returning false.
            return EqualsProps((TextProps)other);
        }
        public bool EqualsProps(TextProps other)
        {
            // Valid props compare their raw fields and require the other side to be valid too.
            // Invalid props compare through the getters, so two invalid props with the same Format
            // are equal. Angles match within 0.001, and font mtpwr values match within 0.01.
            return IsValid ? (other.IsValid && text.Length == other.text.Length &&
                System.Math.Abs(angle - other.angle) < AngleTolerance && System.Math.Abs(font.mtpwr - other.font.mtpwr) < 0.01 &&
                text.Equals(other.text) && font.mtssp.Equals(other.font.mtssp) && font.mtssq == other.font.mtssq && Format == other.Format) :
                (Text.Length == other.Text.Length && System.Math.Abs(Angle - other.Angle) < AngleTolerance &&
                System.Math.Abs(Font.mtpwr - other.Font.mtpwr) < 0.01 && Text.Equals(other.Text) && Font.mtssp.Equals(other.Font.mtssp) && Font.mtssq == other.Font.mtssq && Format == other.Format);
        }
        #endregion
        #region Private-methods
        private void UpdateValidity()
        {
            // A NaN angle, a null font or null text each make the props invalid.
            isValid = !double.IsNaN(angle) && font != null && text != null;
        }

        internal void CopyAlignmentAndColor(TextProps source)
        {
            HorizontalAlignment = source.HorizontalAlignment;
            VerticalAlignment = source.VerticalAlignment;
            color = source.color;
        }
        #endregion
        #region overridden-methods
        public override string ToString()
        {
            return base.ToString();
        }
        #endregion
    }
    #endregion
}
