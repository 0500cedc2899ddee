using System.Collections.Generic;

namespace ElvaRo.WinForms.Charting.Views.ViewSmith
{
    internal class DataItemContainerRound
    {
        internal enum EnDataItemTypes
        {
            None
        }

        internal EnDataItemTypes itemType;
        internal string name;
        internal List<ILegendBoxItem> sequence;
    }
}
