using FirstFloor.ModernUI.Windows.Controls;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using System.Windows.Input;

namespace UHPC_Plot.Filters
{
    /// <summary>
    /// A dialog's list of the choices for an axis or a unit: every member of the given value's
    /// enum, shown by its description. A null value gives an empty list.
    /// </summary>
    public partial class XYSelectionList : UserControl, INotifyPropertyChanged
    {
        private ObservableCollection<xyAxisListModel> itemList;

        /// <summary>
        /// The dialog this list is shown in; a double click chooses the item and closes it.
        /// </summary>
        public ModernDialog diag;

        public XYSelectionList(Enum value)
        {
            itemList = value == null
                ? new ObservableCollection<xyAxisListModel>()
                : new ObservableCollection<xyAxisListModel>(Enum.GetValues(value.GetType()).Cast<Enum>()
                    .Where(e => e.ToString() != "Last")
                    .Select(e => new xyAxisListModel(e)));
            InitializeComponent();
            DataContext = this;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ObservableCollection<xyAxisListModel> ItemList
        {
            get { return itemList; }
            set
            {
                itemList = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ItemList)));
            }
        }

        /// <summary>
        /// The chosen member, or null while nothing is chosen.
        /// </summary>
        public Enum SelectedValue { get; private set; }

        private void SelectionLB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SelectedValue = (SelectionLB.SelectedItem as xyAxisListModel)?.SelectedEnum;
        }

        private void SelectionLB_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (SelectedValue != null && diag != null)
                diag.DialogResult = true;
        }
    }
}
