/*
 * Describes a requested text draw and serves as the key for cached text buffers. Font, text and
 * angle are validated lazily: their setters mark validity dirty, and reading Font, Text or Angle
 * on invalid settings returns a fallback (Arial 10, an empty string, 0) instead of the stored
 * value. Equality and hashing cover font, text, angle and quality; alignment and colour are left
 * out and copied separately by InitChangeableSettings.
 */
using System;
using System.Diagnostics;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.RenderingEngine11
{
    /// <summary>For caching Text (Buffers)</summary>
    internal struct TextSettings
    {
        /// <summary>
        /// A default instance has both flags false and so reads as invalid. CheckValidity leaves
        /// the dirty flag set, so after any setter every read repeats the check.
        /// </summary>
        internal bool Valid
        {
            get
            {
                if (m_bValidityDirty)
                    CheckValidity();
                return m_bValid;
            }
        }


        public FontsRenderingQuality FontQuality;       // How is the text to be drawn

        /// <summary>
        /// e.g. 30.0 and 30.0008 count as the same angle; 30.0 and 30.002 do not.
        /// </summary>
        const double m_AngleReactLimit = 0.001d;	// Max difference in angle when text IS identical 
        #region Fonts

        public SharedFont Font
        {
            get
            {
                if (!Valid)
                    return m_fontError;
                return m_font;
            }
            set
            {
                m_font = value;
                m_bValidityDirty = true;
            }
        }

        private static readonly SharedFont m_fontError = new SharedFont("Arial", 10.0f, SharedFontStyle.Normal, SharedFontWeight.Normal, 16.0f);
        #endregion
        #region Text


        // In what position will the text be aligned to
        public Alignment AlignHPos;
        public Alignment AlignVPos;

        // Text to show on screen
        public string Text
        {
            get
            {
                if (!Valid)
                    return m_sTextDefault;
                return m_sText;
            }
            set
            {
                m_sText = value;
                m_bValidityDirty = true;
            }
        }

        #endregion
        #region RenderingColor

        // Cumulative color to use on next draw if using (internal only)
        public ColorRD Color
        {
            get { return new ColorRD(m_iColorArgb); }
            set { m_iColorArgb = value.ToArgb(); }
        }
        public int ColorArgb
        {
            get { return m_iColorArgb; }
            set { m_iColorArgb = value; }
        }



        #endregion



        #region Angle
        public double Angle
        {
            get
            {
                if (!Valid)
                    return 0;
                return m_dAngleRad;
            }
            set
            {
                m_dAngleRad = value;
                m_bValidityDirty = true;
            }
        }



        #endregion
        #region HashCode
        public override int GetHashCode()
        {
            // The angle is floored to three decimals, e.g. 45.0017 hashes as 45.001. Colour and
            // alignment take no part.
            if (!Valid)
                return 3 * Font.GetSettingsHashCode() + Text.GetHashCode() + (Math.Floor(Angle * 1000) / 1000).GetHashCode() + (int)FontQuality;
            return 3 * m_font.GetSettingsHashCode() + m_sText.GetHashCode() + (Math.Floor(m_dAngleRad * 1000) / 1000).GetHashCode() + (int)FontQuality;
        }
        #endregion
        #region Compare
        /// <summary>==. Not visually same, but settings.</summary>
        public override bool Equals(object obj)
        {
            // Unboxes directly, so null or an object of another type throws instead of returning
            // false.
            return this.RenderingEquals((TextSettings)obj);
        }
        /// <summary>This = ObjectFoundInCache</summary>
        public bool RenderingEquals(TextSettings b)
        {
            // When this is valid, an invalid b fails at once; the cheap length, angle and size
            // checks run before the string comparison.
            if (Valid)
            {
                return b.Valid
                        && m_sText.Length == b.m_sText.Length
                        && Math.Abs(m_dAngleRad - b.m_dAngleRad) < m_AngleReactLimit
                        && Math.Abs(m_font.Size - b.m_font.Size) < 0.01
                        && m_sText.Equals(b.m_sText)
                        && m_font.Family.Equals(b.m_font.Family)
                        && m_font.Style == b.m_font.Style
                        && this.FontQuality == b.FontQuality;
            }

            // Invalid settings read back their fallbacks, so two invalid instances with the same
            // FontQuality compare equal.
            return Text.Length == b.Text.Length
                    && Math.Abs(Angle - b.Angle) < m_AngleReactLimit
                    && Math.Abs(Font.Size - b.Font.Size) < 0.01
                    && Text.Equals(b.Text)
                    && Font.Family.Equals(b.Font.Family)
                    && Font.Style == b.Font.Style
                    && this.FontQuality == b.FontQuality;
        }
        #endregion
        #region Debug
        public override string ToString()
        {
            return base.ToString();
        }
        #endregion
        #region Private vars
        private SharedFont m_font;
        const string m_sTextDefault = "";
        private string m_sText;
        private int m_iColorArgb;
        private double m_dAngleRad;
        #endregion
        #region Private helper methods and properties

        private bool m_bValid;
        private bool m_bValidityDirty;
        private void CheckValidity()
        {
            m_bValid = !(Double.IsNaN(m_dAngleRad) ||
                    m_font == null ||
                    m_sText == null);
        }
        /// <summary>
        /// Copies only fields left out of equality and hashing, so a cached entry can take the
        /// newest request's alignment and colour.
        /// </summary>
        internal void InitChangeableSettings(TextSettings src)
        {
            AlignHPos = src.AlignHPos;
            AlignVPos = src.AlignVPos;
            m_iColorArgb = src.m_iColorArgb;
        }
        #endregion
    }
}
