/*
 * Lets the user save the chart's current state as a named user view, or work with existing views
 * by selecting, deleting or marking one as the default. The window is its own DataContext, and
 * each bound property raises PropertyChanged, so the XAML follows ViewType, ViewName,
 * AvailableViews and SetAsDefaultView. The Checked handlers switch between Add and Manage mode.
 * Save checks the name, stores the view built by the main window in the loaded chart settings, and
 * closes the window. After the window closes, callers can read IsNewViewAdded to learn whether a
 * view was stored.
 */
using FirstFloor.ModernUI.Windows.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using static UHPC_Plot.DialogUtils;
using UHPC_Plot.Model;
using UHPC_Plot.Services;

namespace UHPC_Plot.UserControls
{
    /// <summary>
    /// Interaction logic for AddUserViewsWindow.xaml
    /// </summary>
    public partial class AddUserViewsWindow : ModernWindow, INotifyPropertyChanged
    {
        #region Properties
        private string viewName = string.Empty;
        public enum AddOrManage
        {
            Add,
            Manage
        }
        private AddOrManage viewType;
        public AddOrManage ViewType
        {
            get => viewType;
            set
            {
                if (viewType == value)
                {
                    return;
                }
                viewType = value;
                NotifyPropertyChanged();
            }
        }

        public string ViewName
        {
            get => viewName;
            set
            {
                if (viewName == value)
                {
                    return;
                }
                viewName = value;
                NotifyPropertyChanged();
            }
        }
        private ObservableCollection<string> availableViews = new ObservableCollection<string>();
        public ObservableCollection<string> AvailableViews
        {
            get => availableViews;
            set
            {
                if (availableViews == value)
                {
                    return;
                }
                availableViews = value;
                NotifyPropertyChanged();
            }
        }
        bool setAsDefaultView;
        public bool SetAsDefaultView {
            get => setAsDefaultView;
            set {
                if (value == setAsDefaultView) return;
                setAsDefaultView = value;
                NotifyPropertyChanged(); 
            }
        }
        /// <summary>
        /// Set only after AddUserView returns without throwing, so it stays false after an empty
        /// name, a declined overwrite, a logged exception or the Close button.
        /// </summary>
        bool isNewViewAdded = false;
        public bool IsNewViewAdded => isNewViewAdded;
        #endregion

       /// <summary>
       /// The caller's current view; Manage mode copies it into ViewName.
       /// </summary>
       string currentUserView = "";


        #region Constructor
        public AddUserViewsWindow(ObservableCollection<string> availableViews, string currentView)
        {
            // Holds the caller's collection reference, so adds and removes made here also show up
            // in the caller's list.
            this.AvailableViews = availableViews;
            this.currentUserView= currentView;
    
            this.Width = 520;
            this.Height = 350;
            InitializeComponent();
            this.ViewNameTB?.Focus();
            this.DataContext = this;
        }
        #endregion

        #region Event Handlers
        private void NewView_Checked(object sender, RoutedEventArgs e)
        {
            // Add mode clears the name and the default flag, so each new view starts blank.
            this.SetAsDefaultView = false;
            this.ViewType = AddOrManage.Add;
            this.ViewName = string.Empty;
        }
        private void ManageExistingView_Checked(object sender, RoutedEventArgs e)
        {
            this.ViewType = AddOrManage.Manage;
            this.ViewName = currentUserView;
        }
        private void DeleteViewBtn_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(this.ViewName))
            {
                return;
            }
            // Removes the view from the settings first and then from the list; removing a name
            // that is not in the list does nothing.
            ChartSettings.LoadedSettings.DeleteUserView(this.ViewName);
            _ = AvailableViews.Remove(viewName);
            NotifyPropertyChanged(nameof(AvailableViews));

            // Moves the selection to the first remaining entry; if the list is now empty, the
            // selection is left unchanged.
            if (AvailableViews.Count > 0)
            {
                ViewsListCB.SelectedIndex = 0;
            }

        }
        #endregion
        #region Methods
        /// <summary>
        /// An empty name shows an error and leaves the dialog open. An existing name asks for
        /// confirmation, and "No" returns without closing. A new name is added to AvailableViews
        /// before the settings are updated.
        /// </summary>
        private void AddOrChangeView()
        {
            if (string.IsNullOrEmpty(viewName))
            {
                showModernErrorDialog("Please enter a name for your graph view.");
                return;
            }
            if (AvailableViews.Contains(viewName))
            {
                if (!ShowModernDialogWithYesAndNo($"This will replace the existing view: {viewName}. Are you sure?", this))
                {
                    return;
                }
            }
            else
            {
                AvailableViews.Add(viewName);
                NotifyPropertyChanged(nameof(AvailableViews));
            }
            try
            {
                // The stored view is the snapshot that the main window builds for this name; it
                // becomes the selected view only after the add succeeds.
                ChartSettings.LoadedSettings.AddUserView(MainWindow.INSTANCE.GetCurrentView(viewName));
                if (SetAsDefaultView)
                {
                    ChartSettings.LoadedSettings.SetSelectedUserView(viewName);
                }
                isNewViewAdded= true;
            }
            catch (Exception ex)
            {
                LogService.WriteToErrorLog(this.GetType().ToString(), "AddOrChangeView", $"Exception occurred. Error Message: {ex.Message}", ex.StackTrace);
            }

            // Reached both on success and after a logged exception, so the dialog closes in either
            // case.
            this.Close();

        }
        #endregion

        #region Implimenting Property Changed, so we can update labels if the user uses bindings
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName supplies the calling property's name, so setters call this without
        /// arguments.
        /// </summary>
        private void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        private void SaveBtn_Click(object sender, RoutedEventArgs e)
        {
            AddOrChangeView();
        }

        private void SetAsDefault_Checked(object sender, RoutedEventArgs e)
        {
            // In Add mode the flag is only recorded here and applied by AddOrChangeView on save;
            // in Manage mode the named view becomes the selected one at once.
            if(viewType == AddOrManage.Add)
            {
                return;
            }
            ChartSettings.LoadedSettings.SetSelectedUserView(viewName);
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void ViewsListCB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Ticks the default flag only when the chosen item equals the settings' selected view;
            // with no selection the argument is null, Equals returns false, and the flag is
            // cleared.
            if (ChartSettings.LoadedSettings.SelectedUserView.Equals(ViewsListCB.SelectedItem?.ToString()))
            {
                SetAsDefaultView = true;
            } else
            {
                SetAsDefaultView = false;
            }
        }
    }
}
