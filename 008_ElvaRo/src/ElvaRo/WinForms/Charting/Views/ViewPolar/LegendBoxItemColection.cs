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
