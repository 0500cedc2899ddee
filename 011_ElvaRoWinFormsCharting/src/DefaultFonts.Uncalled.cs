// Uncalled member of DefaultFonts, moved here verbatim (kept out of the build: nothing calls it, and it needs
// FontTemplate's five-argument constructor and the WPF FontWeight that no part declares for this flavour).
using System.ComponentModel;
using ElvaRo.WinForms.Charting;
using System.Drawing;

namespace ElvaRo.WinForms.Charting {
	internal static partial class DefaultFonts {
		/// <summary>
		/// A temporary GDI+ Font is built only to read its line height.
		/// </summary>
		internal static FontTemplate GetDefaultFont(Types types) {
			string sFont;
			float fSize;
			bool bBold;
			bool bItalic;
			GetDefaultFontTemplate(types, out sFont, out fSize, out bBold, out bItalic);
			// The Font is built in regular style, so the measured height ignores bold and italic.
			// For example, Title gets the height of 13 pt regular Tahoma, not bold.
			Font font = new Font(sFont, fSize);
			FontTemplate ft = new FontTemplate(sFont, fSize, bItalic ? FontStyle.Italic : FontStyle.Normal, bBold ? FontWeight.Bold : FontWeight.Normal, font.GetHeight());
			// The height has already been read. FontTemplate receives only that number, so the
			// Font can be released here.
			font.Dispose();
			return ft;
		}
	}
}
