// Stand-in for the Xceed data grid's DataGridSelectionChangedEventArgs: the selection changes of one event.
using System;
using System.Collections.Generic;

namespace Xceed.Wpf.DataGrid
{
    public class DataGridSelectionChangedEventArgs : EventArgs
    {
        public DataGridSelectionChangedEventArgs(IList<SelectionInfo> selectionInfos)
        {
            SelectionInfos = selectionInfos;
        }

        public IList<SelectionInfo> SelectionInfos { get; }
    }
}
