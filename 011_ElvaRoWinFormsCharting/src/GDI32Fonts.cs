// Written from its callers (Annotations/AnnotationTextStyle.cs): GDI32Fonts is declared nowhere in any part; only what they use.
using System.Drawing;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// GDI fonts for annotation texts.
    /// </summary>
    internal static class GDI32Fonts
    {
        internal interface IFont
        {
            Font Font { get; }
        }

        /// <summary>
        /// The font collection the annotation texts take their fonts from.
        /// </summary>
        internal class PrivateFontCollectionWrapper
        {
            internal static readonly PrivateFontCollectionWrapper instance = new PrivateFontCollectionWrapper();
        }

        internal static class WinGdiFontFactory
        {
            /// <summary>
            /// The default annotation font (Tahoma 10, the chart's default text font).
            /// </summary>
            internal static IFont Create(PrivateFontCollectionWrapper collection)
            {
                return new GdiFont(new Font("Tahoma", 10f));
            }
        }

        private class GdiFont : IFont
        {
            private readonly Font m_font;

            internal GdiFont(Font font)
            {
                m_font = font;
            }

            public Font Font
            {
                get { return m_font; }
            }
        }
    }
}
