/*
 * Holds a chart reference together with a destination value and an optional text; the two
 * constructors differ only in whether the text is set, and without it the text stays null.
 */
using ElvaRo.WPF.Charting.Primitives;
using System.Windows.Threading;

namespace ElvaRo.WPF.Charting.Axes
{
    internal class tawaa
    {
        internal ElvaRo.Common.InternalEnums.Destination rbhkf;

        internal LightningChart rbemg;

        internal string rbhkg;

        public tawaa(LightningChart chart, ElvaRo.Common.InternalEnums.Destination source)
        {
            this.rbhkf = source;
            this.rbemg = chart;
        }

        public tawaa(LightningChart chart, ElvaRo.Common.InternalEnums.Destination source, string text)
        {
            this.rbhkf = source;
            this.rbemg = chart;
            this.rbhkg = text;
        }
    }
}
