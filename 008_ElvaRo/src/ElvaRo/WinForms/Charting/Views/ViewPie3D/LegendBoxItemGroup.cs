// Written from its callers (ViewPie3D.cs): declared nowhere in any part; only what they use.
using System.Collections.Generic;

namespace ElvaRo.WinForms.Charting.Views.ViewPie3D
{
    internal class LegendBoxItemGroup
    {
        internal string Title;
        internal List<ILegendBoxItem> Items;
        internal int Kind;
    }
}
