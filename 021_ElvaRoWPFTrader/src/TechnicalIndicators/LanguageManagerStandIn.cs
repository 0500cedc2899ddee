// Stand-in for the localization lookup LanguageManager that TwiggsMoneyFlow calls for its title.
// The class is missing; this one takes its place. It translates nothing and returns
// a token made from the key.

namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
    internal static class LanguageManager
    {
        /// <summary>
        /// Returns the token "[key]" in place of the localized text.
        /// </summary>
        internal static string Get(string key)
        {
            return "[" + key + "]";
        }
    }
}
