// Written from its callers (ViewXY.15.cs): declared nowhere in any part; only what they use.
using System.Collections.Generic;

namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
    internal class LegendSwatchAndText
    {
        internal string TemplateText;
        internal int TemplateType;
        internal List<ILegendBoxItem> m_items;
    }
}
