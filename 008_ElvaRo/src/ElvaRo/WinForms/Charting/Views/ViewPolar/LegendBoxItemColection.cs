// Written from its callers (ViewPolar.cs): declared nowhere in any part; only what they use.
using System.Collections.Generic;

namespace ElvaRo.WinForms.Charting.Views.ViewPolar
{
    internal class LegendBoxItemColection
    {
        internal string Title;
        internal List<ILegendBoxItem> Items;
        internal int LbIcType;
    }
}
