using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace DataViewer
{
    /// <summary>
    /// The small cross that marks where a cursor meets a curve. XValue and YValue hold that
    /// point in axis values. ActivArea widens the area that takes the mouse by that many pixels on
    /// each side, so that the symbol stays grabbed while it is dragged.
    /// </summary>
    public class CrossPointSymbol : UserControl
    {
        private const double Size = 12;
        private readonly Line horizontal = new Line { X1 = 0, Y1 = Size / 2, X2 = Size, Y2 = Size / 2, StrokeThickness = 2, Stroke = Brushes.Black };
        private readonly Line vertical = new Line { X1 = Size / 2, Y1 = 0, X2 = Size / 2, Y2 = Size, StrokeThickness = 2, Stroke = Brushes.Black };
        private readonly Border hitArea = new Border { Background = Brushes.Transparent };
        private double activArea = 0;

        public double XValue;
        public double YValue;

        public CrossPointSymbol()
        {
            Width = Size;
            Height = Size;
            Grid grid = new Grid { Width = Size, Height = Size };
            grid.Children.Add(hitArea);
            grid.Children.Add(horizontal);
            grid.Children.Add(vertical);
            Content = grid;
        }

        public double ActivArea
        {
            get { return activArea; }
            set
            {
                activArea = value;
                hitArea.Margin = new Thickness(-value);
            }
        }

        public void SetColor(Brush brush)
        {
            horizontal.Stroke = brush;
            vertical.Stroke = brush;
        }
    }
}
