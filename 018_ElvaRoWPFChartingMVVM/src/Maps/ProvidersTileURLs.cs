// ProvidersTileURLs: one entry of the tile provider list of CountrySelection (the tile provider picker, its only
// user): the country names as keys and, at the same indices, each country's provider text as raw bytes
// (CountrySelection decodes them as UTF-8).
using System.Collections.Generic;

namespace ElvaRo.WPF.ChartingMVVM.Maps
{
    internal class ProvidersTileURLs
    {
        /// <summary>Country names.</summary>
        internal List<string> Keys = new List<string>();

        /// <summary>Provider text for each country, one entry per key.</summary>
        internal List<byte[]> Values = new List<byte[]>();
    }
}
