// DataLocales: one entry of a map file's label data in several locales, read in DataLocaleSelectionForm.cs: the names of the
// locales, one per line, and the encoded label text of each line (decoded by the form with the file's encoding).
using System.Collections.Generic;

namespace ElvaRo.WinForms.Charting.Maps
{
	internal class DataLocales
	{
		/// <summary>Locale name of each line.</summary>
		internal List<string> lineLocales = new List<string>();

		/// <summary>Encoded label text of each line.</summary>
		internal List<byte[]> bytesOfLines = new List<byte[]>();
	}
}
