using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace DataViewer
{
    /// <summary>
    /// One entry of the legend outside the chart: a box that shows or hides the series, its
    /// colour and its name.
    /// </summary>
    public class LegendField : UserControl
    {
        public CheckBox cbShowSerie = new CheckBox { VerticalAlignment = VerticalAlignment.Center, IsChecked = true };
        public Rectangle rctSerieColor = new Rectangle { Width = 14, Height = 14, Margin = new Thickness(3, 0, 3, 0), Stroke = Brushes.Gray };
        public Label lblSerieName = new Label { Padding = new Thickness(2, 0, 2, 0), VerticalAlignment = VerticalAlignment.Center };

        public LegendField()
        {
            StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(cbShowSerie);
            panel.Children.Add(rctSerieColor);
            panel.Children.Add(lblSerieName);
            Content = panel;
        }
    }
}
