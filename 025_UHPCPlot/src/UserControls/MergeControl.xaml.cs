/*
 * Holds the files to merge and four option flags that a merge view binds to, with itself as
 * DataContext. Each flag setter raises PropertyChanged only when the value actually changes, so
 * the check handlers can set flags freely. The start-time and file-order handlers write the same
 * flag: true for start time, false for file order.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using UHPC_Plot.UHPC_File;

namespace UHPC_Plot.UserControls
{
    /// <summary>
    /// Interaction logic for MergeControl.xaml
    /// </summary>
    public partial class MergeControl : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// The constructor replaces this empty instance with the caller's collection, so later
        /// changes the caller makes to that collection also show in bound views.
        /// </summary>
        private ObservableCollection<UHPCFile> fileNameList = new ObservableCollection<UHPCFile>();
        public ObservableCollection<UHPCFile> FileNameList
        {
            set
            {
                // A same-reference assignment returns early, so bindings are not refreshed for
                // nothing.
                if (value == fileNameList)
                    return;
                fileNameList = value;
                NotifyPropertyChanged();
            }get {
                return fileNameList;
            }
        }

        /// <summary>
        /// Defaults are: order by start time, with time and capacity changes on and cycle changes
        /// off.
        /// </summary>
        private bool startTimeChecked = true;
        public bool StartTimeChecked
        {
            get => startTimeChecked;
            set
            {
                if (value == startTimeChecked)
                    return;
                startTimeChecked = value;
                NotifyPropertyChanged();
            }
        }

        private bool modifyTimeChecked = true;
        public bool ModifyTimeChecked
        {
            get => modifyTimeChecked;
            set
            {
                if (value == modifyTimeChecked)
                    return;
                modifyTimeChecked = value;
                NotifyPropertyChanged();
            }
        }

        private bool modifyCycleChecked = false;
        public bool ModifyCycleChecked
        {
            get => modifyCycleChecked;
            set
            {
                if (value == modifyCycleChecked)
                    return;
                modifyCycleChecked = value;
                NotifyPropertyChanged();
            }
        }

        private bool modifyCapacityChecked = true;
        public bool ModifyCapacityChecked
        {
            get => modifyCapacityChecked;
            set
            {
                if (value == modifyCapacityChecked)
                    return;
                modifyCapacityChecked = value;
                NotifyPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the calling property's name, so each setter raises the event
        /// for itself without passing a string.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "") => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        public MergeControl(ObservableCollection<UHPCFile> _fileNameList)
        {
            // The list is set before InitializeComponent and DataContext is set last, so XAML
            // bindings resolve against this instance with its list already in place.
            this.FileNameList = _fileNameList;
            InitializeComponent();
            this.DataContext = this;
        }

        private void ModifyTime_Checked(object sender, RoutedEventArgs e)
        {
            ModifyTimeChecked = true;
        }

        private void ModifyCapacity_Checked(object sender, RoutedEventArgs e)
        {
            ModifyCapacityChecked = true;
        }

        private void ModifyCycle_Checked(object sender, RoutedEventArgs e)
        {
            ModifyCycleChecked = true;
        }

        private void StartTimeCB_Checked(object sender, RoutedEventArgs e)
        {
            StartTimeChecked = true;
        }

        /// <summary>
        /// Start time and file order are two choices for one flag: choosing file order clears
        /// StartTimeChecked, and StartTimeCB_Checked sets it again.
        /// </summary>
        private void FileOrderCB_Checked(object sender, RoutedEventArgs e)
        {
            StartTimeChecked = false;
        }
    }
}
