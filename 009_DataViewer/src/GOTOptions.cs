using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DataViewer
{
    /// <summary>
    /// The options panel of a gradient-over-time annotation: which rates it shows (ΔY/ΔX per
    /// second, minute, hour; checkBoxes gives them in that order) and whether the cursors snap to
    /// the curve.
    /// </summary>
    public class GOTOptions : UserControl
    {
        public CheckBox cbSec = new CheckBox { Content = "/ s", IsChecked = true, Margin = new Thickness(2) };
        public CheckBox cbMin = new CheckBox { Content = "/ min", Margin = new Thickness(2) };
        public CheckBox cbHour = new CheckBox { Content = "/ h", Margin = new Thickness(2) };
        public CheckBox cbSnapToLine = new CheckBox { Content = "Snap to line", IsChecked = true, Margin = new Thickness(2) };

        public GOTOptions()
        {
            StackPanel panel = new StackPanel { Margin = new Thickness(4) };
            panel.Children.Add(cbSec);
            panel.Children.Add(cbMin);
            panel.Children.Add(cbHour);
            panel.Children.Add(cbSnapToLine);
            Content = new Border { Background = Brushes.WhiteSmoke, BorderBrush = Brushes.Gray, BorderThickness = new Thickness(1), Child = panel };
        }

        public bool[] checkBoxes
        {
            get { return new[] { cbSec.IsChecked == true, cbMin.IsChecked == true, cbHour.IsChecked == true }; }
        }
    }
}
