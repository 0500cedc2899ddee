/*
 * A modal window that lets the user pick a color either from a list of saved preferred colors or
 * from a full palette view, and exposes it through the read-only SelectedColor. The preferred list
 * is loaded from the chart settings for the current color mode, normal or colour blind. A checkbox
 * toggles that mode, and the mode is written back to the settings whenever the window closes.
 * Choosing a list entry closes the window on the next mouse release. The OK button takes the
 * palette's color and can also add it to the preferred set, while Close leaves the starting color
 * in place.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using FirstFloor.ModernUI.Windows.Controls;
using System.ComponentModel;
using UHPC_Plot.Model;

namespace UHPC_Plot.UserControls
{
    /// <summary>
    /// Interaction logic for CustomColorSelector.xaml
    /// </summary>
    public partial class CustomColorSelector : ModernWindow, INotifyPropertyChanged
    {
        private System.Windows.Media.Color selectedColor;
        public System.Windows.Media.Color SelectedColor
        {
            get { return selectedColor; }
        }

        ColorPaletteView cpView;

        Enums.ColorMode selectedColorMode;

        public CustomColorSelector(System.Windows.Media.Color colour)
        {
            InitializeComponent();
            PreferredColorsRB.IsChecked = true;
            // At this point the list is filled using the field's default mode; setting the
            // checkbox below can raise its Checked handler, which reloads the list for colour
            // blind mode.
            UpdatePreferredColorsLB();

            selectedColor = colour;
            // The palette view opens at the color passed in, which callers set to white.
            cpView = new ColorPaletteView(selectedColor);
            MoreColorsViewSP.Children.Add(cpView);

            // Any stored mode other than Normal ticks the colour blind checkbox.
            ColorBlindModeCB.IsChecked = ChartSettings.LoadedSettings.UserColorMode != Enums.ColorMode.Normal;
        }

        #region EventHandlers
        public event PropertyChangedEventHandler PropertyChanged;
        void UpdatePreferredColorsLB()
        {
            //clean out the listboxes
            PreferredColorsLB.Items.Clear();

            //load the listbox per colour mode
            if (selectedColorMode == Enums.ColorMode.ColourBlind)
            {
                foreach (Color c in ChartSettings.LoadedSettings.ColourBlindPreferredColors)
                {
                    PreferredColorsLB.Items.Add(c);
                }
            }
            else
            {
                foreach (Color c in ChartSettings.LoadedSettings.PreferredColors)
                {
                    PreferredColorsLB.Items.Add(c);
                }
            }
        }

        private void PreferredColors_Checked(object sender, RoutedEventArgs e)
        {
            PreferredColorsPanel.Visibility = Visibility.Visible;
            MoreColorsPanel.Visibility = Visibility.Hidden;
        }

        private void MoreColors_Checked(object sender, RoutedEventArgs e)
        {
            PreferredColorsPanel.Visibility = Visibility.Hidden;
            MoreColorsPanel.Visibility = Visibility.Visible;
        }

        private void OkayBtn_Click(object sender, RoutedEventArgs e)
        {
            // OK always takes the palette view's color, even if an entry in the preferred list was
            // selected earlier.
            selectedColor = cpView.CustomColor;
            if (AddToPreferredCB.IsChecked==true)
            {
                // Copying into a HashSet means a color already in the preferred set is not added
                // twice.
                HashSet<Color> newColors = selectedColorMode == Enums.ColorMode.ColourBlind
                    ? new HashSet<Color>(ChartSettings.LoadedSettings.ColourBlindPreferredColors)
                    : new HashSet<Color>(ChartSettings.LoadedSettings.PreferredColors);
                newColors.Add(selectedColor);
                ChartSettings.LoadedSettings.SetPreferredColors(newColors, selectedColorMode);
            }
            this.Close();

        }
        protected override void OnClosed(EventArgs e)
        {
            // OnClosed runs for every close path (OK, Close, a list pick or the title bar), so the
            // checkbox state is saved as the user's color mode no matter how the window was
            // closed.
            ChartSettings.LoadedSettings.SetUserColorMode(ColorBlindModeCB.IsChecked == true ? Enums.ColorMode.ColourBlind : Enums.ColorMode.Normal);
            base.OnClosed(e);
        }
        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void ManagePreferredColors_Click(object sender, RoutedEventArgs e)
        {
            PreferredColorSettings newWin = new PreferredColorSettings(selectedColorMode);
            newWin.Width = 550;
            newWin.Height = 650;
            newWin.Owner = this.Owner;
            newWin.ShowDialog();
            // The list is reloaded after the manager dialog returns, because that dialog may have
            // changed the stored preferred colors.
            UpdatePreferredColorsLB();
        }
        private void PreferredColorsLB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the list raises SelectionChanged with nothing selected, and this guard
            // ignores that case.
            if (PreferredColorsLB.SelectedValue == null) return;
            selectedColor = (Color)e.AddedItems[0];
            // Removing the handler before adding it keeps exactly one subscription however often
            // the selection changes. The window then closes on the release that ends the selecting
            // click rather than during the press.
            PreferredColorsLB.PreviewMouseLeftButtonUp -= DeferredCloseOnMouseUp;
            PreferredColorsLB.PreviewMouseLeftButtonUp += DeferredCloseOnMouseUp;
        }
        private void DeferredCloseOnMouseUp(object sender, MouseButtonEventArgs e)
        {
            // The handler unsubscribes itself first so that later releases cannot trigger another
            // close.
            PreferredColorsLB.PreviewMouseLeftButtonUp -= DeferredCloseOnMouseUp;
            this.Close();
        }
        #endregion

        private void ColorBlindModeCB_Checked(object sender, RoutedEventArgs e)
        {
            // Switching mode reloads the list from the colour blind preferred set; unchecking does
            // the same with the normal set.
            selectedColorMode = Enums.ColorMode.ColourBlind;
            UpdatePreferredColorsLB();
        }

        private void ColorBlindModeCB_Unchecked(object sender, RoutedEventArgs e)
        {
            selectedColorMode = Enums.ColorMode.Normal;
            UpdatePreferredColorsLB();
        }
    }
}
