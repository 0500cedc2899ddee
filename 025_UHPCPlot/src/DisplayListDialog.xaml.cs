/*
 * A user control that lists strings by setting its DataContext to itself, so the XAML can bind to
 * ItemList. Callers fill or replace the collection.
 */
using System.Collections.ObjectModel;
using System.Windows.Controls;
using UHPC_Plot.Utils;

namespace UHPC_Plot
{
    public partial class DisplayListDialog : UserControl
    {
        private ObservableCollection<string> itemList;
        public ObservableCollection<string> ItemList
        {
            get
            {
                return itemList;
            }
            set
            {
                // Assigning the same collection instance is ignored; any other value, including
                // null, replaces it.
                if (value == this.itemList)
                    return;
                itemList = value;
            }
        }

        public DisplayListDialog()
        {
            InitializeComponent();
            this.DataContext = this;
        }
    }
}
