/*
 * Lets the user edit the preferred chart colours for one colour mode, normal or colour-blind. The
 * list is copied from ChartSettings.LoadedSettings for that mode and edited in memory through the
 * combo box and the Add and Delete buttons. It is written back only when the window closes after a
 * change. A ColorPaletteView supplies the colour to add and previews the selected entry. Restoring
 * defaults instead saves at once and reloads the list.
 */
using FirstFloor.ModernUI.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using System.Windows;
using UHPC_Plot.Model;
using UHPC_Plot.Services;
using System.Windows.Controls;

namespace UHPC_Plot.UserControls
{
    /// <summary>
    /// Interaction logic for PreferredColorSettings.xaml
    /// </summary>
    public partial class PreferredColorSettings : ModernWindow, INotifyPropertyChanged
    {
        public ObservableCollection<System.Windows.Media.Color> preferredColorsList;
        public ObservableCollection<System.Windows.Media.Color> PreferredColorsList
        {
            get => preferredColorsList;
            set
            {
                preferredColorsList = value;
                NotifyPropertyChanged();
            }
        }

        private ColorPaletteView cpView;
        /// <summary>
        /// Set by Add and Delete; OnClosed saves only when this is true.
        /// </summary>
        private bool selectedColorsUpdated;
        private Enums.ColorMode currentColorMode;
        public PreferredColorSettings(Enums.ColorMode colorMode)
        {
            currentColorMode = colorMode;
            // Loaded before InitializeComponent so the list exists when bindings are created.
            // cpView is built afterwards, which is why the selection handler checks it for null.
            PopulatePreferredColors();
            InitializeComponent();
            cpView = new ColorPaletteView(System.Windows.Media.Colors.Black);
            MoreColorsViewSP.Children.Add(cpView);
            this.DataContext = this;
        }

        private void PopulatePreferredColors()
        {
            try
            {
                // A new collection wraps the stored colours, so edits stay local until OnClosed.
                // If loading throws, the error is logged and the list keeps its previous value.
                PreferredColorsList = new ObservableCollection<Color>(currentColorMode == Enums.ColorMode.Normal ?
                ChartSettings.LoadedSettings.PreferredColors : ChartSettings.LoadedSettings.ColourBlindPreferredColors);
            }
            catch (Exception ex)
            {
                LogService.WriteToErrorLog(this.GetType().ToString(), "PopulatePreferredColors", ex.Message, ex.StackTrace);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "") => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        

        private void DeleteBtn_Click(object sender, RoutedEventArgs e)
        {
            if (PreferredColorsCB.SelectedItem == null)
                return;
            // After removal, the first remaining colour is selected, or none if the list is empty.
            // For example, deleting one of three colours selects index 0, which pushes that colour
            // into the palette preview.
            PreferredColorsList.Remove((System.Windows.Media.Color)PreferredColorsCB.SelectedItem);
            selectedColorsUpdated = true;
            if (PreferredColorsCB.Items.Count > 0)
                PreferredColorsCB.SelectedIndex = 0;
            else
                PreferredColorsCB.SelectedIndex = -1;
        }
        private void AddBtn_Click(object sender, RoutedEventArgs e)
        {
            // Contains compares Color values, so the palette colour is added only if no equal
            // colour is already listed.
            if (!PreferredColorsList.Contains(cpView.CustomColor))
            {
                PreferredColorsList.Add(cpView.CustomColor);
                selectedColorsUpdated = true;
                DialogUtils.showModernErrorDialog("Added!");
            }
            else
                DialogUtils.showModernErrorDialog("Colour already exists!");
        }
        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            if (selectedColorsUpdated)
                ChartSettings.LoadedSettings.SetPreferredColors(PreferredColorsList.ToHashSet(), currentColorMode);
        }

        private void RestoreDefaultsBtn_Click(object sender, RoutedEventArgs e)
        {
            if (!DialogUtils.ShowModernDialogWithCancel(
                "All the preferred colours will be removed permanently. Are you sure you would like to continue?",
                this
                ))
                return;
            // Defaults are saved immediately, and PopulatePreferredColors then reloads the list
            // from the saved settings.
            ChartSettings.LoadedSettings.SetPreferredColors(ChartSettings.GetDefaultColors(currentColorMode), currentColorMode);
            PopulatePreferredColors();
        }

        private void PreferredColorsCB_Loaded(object sender, RoutedEventArgs e)
        {
            if (PreferredColorsCB.Items.Count > 0)
                PreferredColorsCB.SelectedIndex = 0;
            else
                PreferredColorsCB.SelectedIndex = -1;
        }

        private void PreferredColorsCB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Returns early during initialization, before cpView exists, or when the selection is
            // cleared.
            if (PreferredColorsCB == null || PreferredColorsCB?.SelectedItem == null || cpView == null)
                return;
            cpView.CustomColor = (System.Windows.Media.Color)PreferredColorsCB.SelectedItem;
            cpView.UpdatePreview();
        }
    }
}
