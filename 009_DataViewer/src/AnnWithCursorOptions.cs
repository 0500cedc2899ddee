using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DataViewer
{
    /// <summary>
    /// The options panel of a cursor annotation: list the values of all channels, or only of
    /// the visible ones.
    /// </summary>
    public class AnnWithCursorOptions : UserControl
    {
        public RadioButton rbAll = new RadioButton { Content = "All channels", Margin = new Thickness(2) };
        public RadioButton rbSelected = new RadioButton { Content = "Visible channels", IsChecked = true, Margin = new Thickness(2) };

        public AnnWithCursorOptions()
        {
            StackPanel panel = new StackPanel { Margin = new Thickness(4) };
            panel.Children.Add(rbAll);
            panel.Children.Add(rbSelected);
            Content = new Border { Background = Brushes.WhiteSmoke, BorderBrush = Brushes.Gray, BorderThickness = new Thickness(1), Child = panel };
        }

        public bool showAllChannels
        {
            get { return rbAll.IsChecked == true; }
        }
    }
}
