/*
 * Describes the settings that affect how a piece of text renders, as a value type used as a cache
 * key. A setter for font, text or angle marks validity dirty, and Valid then requires a non-NaN
 * angle, a font and non-null text. Invalid settings read back as an error font, empty text and
 * angle 0; a default instance is invalid because nothing has set it. TextSettingsComparer lets
 * dictionaries use the tolerant RenderingEquals.
 */
namespace ElvaRo.RenderingEngine11
{
    using ElvaRo.RenderingDefinitions;
    #region Using declarations
// System
using System;
using System.Collections.Generic;

// Local
using WMF = System.Windows.Media.Imaging;
#endregion
    internal struct TextSettings
    {
        #region Constants
        /// <summary>
        /// Angles closer than this count as equal; font sizes use a separate tolerance of 0.01.
        /// </summary>
        const double m_AngleReactLimit = 0.001;
        private static readonly SharedFont m_fontError = new SharedFont("Arial", 10, SharedFontStyle.Normal, SharedFontWeight.Normal, 16);
        const string m_sTextDefault = "";
        #endregion

        #region Variables
        private SharedFont m_font;
        private string m_sText;
        int m_iColorArgb;
        double m_dAngleRad;
        #endregion

        #region Flags
        bool m_bValid;
        bool m_bValidityDirty;
        #endregion

        #region Properties
        internal bool Valid { get { if (m_bValidityDirty) CheckValidity(); return m_bValid; } }
        public SharedFont Font
        {
            get
            {
                return (Valid ? m_font : m_fontError);
            }
            set
            {
                m_font = value;
                m_bValidityDirty = true;
            }
        }

        public string Text
        {
            get
            {
                return (Valid ? m_sText : m_sTextDefault);
            }
            set
            {
                m_sText = value;
                m_bValidityDirty = true;
            }
        }
        /// <summary>
        /// Colour and the fields at the end do not mark validity dirty, because Valid does not
        /// depend on them.
        /// </summary>
        public ColorRD Color { get { return new ColorRD(m_iColorArgb); } set { m_iColorArgb = value.ToArgb(); } }
        public int ColorArgb { get { return m_iColorArgb; } set { m_iColorArgb = value; } }

        public double Angle
        {
            get
            {
                return (Valid ? m_dAngleRad : 0f);
            }
            set
            {
                m_dAngleRad = value;
                m_bValidityDirty = true;
            }
        }
        #endregion

        #region Members
        public override int GetHashCode()
        {
            if (!Valid)
                return 3 * Font.GetSettingsHashCode()
                     + Text.GetHashCode()
                     + (Math.Floor(Angle * 1000) / 1000).GetHashCode()
                     + (int)FontQuality;
            else
                return 3 * m_font.GetSettingsHashCode()
                     + m_sText.GetHashCode()
                     + (Math.Floor(m_dAngleRad * 1000) / 1000).GetHashCode()
                     + (int)FontQuality;
        }

        /// <summary>
        /// obj must be a boxed TextSettings, because the cast throws for anything else.
        /// </summary>
        public override bool Equals(object obj)
        {
            var oTextSettings = (TextSettings)obj;
            return RenderingEquals(oTextSettings);
        }

        /// <summary>
        /// Compares only what changes the rendered glyphs: text, angle within 0.001, size within
        /// 0.01, family, style and quality. Colour and alignment are ignored. The length test
        /// rejects different texts before the full string compare. A valid side needs b to be valid
        /// too. An invalid side compares through the properties, so it equals only settings that
        /// read back as the same fallbacks.
        /// </summary>
        public bool RenderingEquals(TextSettings b)
        {
            if (Valid)
                return (b.Valid
                && m_sText.Length == b.m_sText.Length
                && Math.Abs((double)m_dAngleRad - (double)b.m_dAngleRad) < m_AngleReactLimit
                && Math.Abs(m_font.Size - b.m_font.Size) < 0.01
                && m_sText.Equals(b.m_sText)
                && m_font.Family.Equals(b.m_font.Family)
                && m_font.Style == b.m_font.Style
                && FontQuality == b.FontQuality);
            else
                return (Text.Length == b.Text.Length
                && Math.Abs((double)Angle - (double)b.Angle) < m_AngleReactLimit
                && Math.Abs(Font.Size - b.Font.Size) < 0.01
                && Text.Equals(b.Text)
                && Font.Family.Equals(b.Font.Family)
                && Font.Style == b.Font.Style
                && FontQuality == b.FontQuality);
        }

        public override string ToString()
        {
            return base.ToString();
        }
        #endregion

        #region Privates
        void CheckValidity()
        {
            m_bValid = (!double.IsNaN(m_dAngleRad) && m_font != null && m_sText != null);
        }
        #endregion

        #region Internals
        /// <summary>
        /// Copies exactly the fields RenderingEquals ignores, so settings that compare equal can
        /// take over another's colour and alignment.
        /// </summary>
        internal void InitChangeableSettings(TextSettings src)
        {
            AlignHPos = src.AlignHPos;
            AlignVPos = src.AlignVPos;
            m_iColorArgb = src.m_iColorArgb;
        }
        public FontsRenderingQuality FontQuality;
        public Alignment AlignHPos;
        public Alignment AlignVPos;
        #endregion
    }

    /// <summary>
    /// Lets dictionaries and caches key on TextSettings with the tolerant rendering equality
    /// instead of field-by-field struct equality.
    /// </summary>
    internal class TextSettingsComparer : EqualityComparer<TextSettings>
    {
        public TextSettingsComparer() : base() { }
        public override int GetHashCode(TextSettings settings)
        {
            return settings.GetHashCode();
        }
        public override bool Equals(TextSettings a, TextSettings b)
        {
            return a.RenderingEquals(b);
        }
    }
}
