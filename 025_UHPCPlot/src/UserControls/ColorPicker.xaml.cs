/*
 * Republishes the color chosen in the toolkit color picker inside this modern-UI window through
 * its own SelectedColor property. The property raises PropertyChanged, so bindings and other
 * listeners see each new pick.
 */
using FirstFloor.ModernUI.Windows.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.ComponentModel;
using Xceed.Wpf.Toolkit;
using System.Runtime.CompilerServices;


namespace UHPC_Plot.UserControls
{
    /// <summary>
    /// Interaction logic for ColorPicker.xaml
    /// </summary>
    public partial class ColorPicker : ModernWindow, INotifyPropertyChanged
    {
        private System.Windows.Media.Color selectedColor;
        /// <summary>
        /// Every assignment raises PropertyChanged, even when the new value equals the current one,
        /// because the setter does no equality check.
        /// </summary>
        public System.Windows.Media.Color SelectedColor
        {
            get { return selectedColor; }
            set
            {
                selectedColor = value;
                this.OnPropertyChanged("SelectedColor");
            }
        }

        
        public ColorPicker()
        {
            InitializeComponent();
        }

        #region Events
        private void ClrPcker_Background_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<Nullable<System.Windows.Media.Color>> e)
        {
            // Unwraps the picker's nullable color and routes it through the SelectedColor setter,
            // which then notifies listeners.
            SelectedColor = ClrPcker_Background.SelectedColor.Value;
        }
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The event is raised only when at least one handler is subscribed.
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
