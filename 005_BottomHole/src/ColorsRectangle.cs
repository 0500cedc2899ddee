using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace BottomHole
{
    /// <summary>
    /// The colour scale beside the well: a vertical bar whose five gradient colours stand evenly
    /// spaced from Minimum (bottom) to Maximum (top), and an arrow at ArrowPosition that marks the
    /// bottom-hole value. GetColor gives the colour of a value on that scale.
    /// </summary>
    public class ColorsRectangle : UserControl
    {
        private readonly Rectangle bar = new Rectangle { Width = 20, Stroke = Brushes.Gray, StrokeThickness = 1 };
        private readonly Polygon arrow = new Polygon { Fill = Brushes.Black, Points = new PointCollection { new Point(0, -5), new Point(8, 0), new Point(0, 5) } };
        private readonly TextBlock lblMax = new TextBlock { FontSize = 10 };
        private readonly TextBlock lblMin = new TextBlock { FontSize = 10 };
        private readonly Color[] gradient = { Colors.Blue, Colors.Cyan, Colors.Lime, Colors.Yellow, Colors.Red };
        private double minimum = 0;
        private double maximum = 1;
        private double arrowPosition = double.NaN;

        public ColorsRectangle()
        {
            Canvas canvas = new Canvas { Width = 30, ClipToBounds = false };
            Canvas.SetLeft(bar, 10);
            Canvas.SetLeft(arrow, 0);
            canvas.Children.Add(bar);
            canvas.Children.Add(arrow);
            DockPanel panel = new DockPanel();
            DockPanel.SetDock(lblMax, Dock.Top);
            DockPanel.SetDock(lblMin, Dock.Bottom);
            panel.Children.Add(lblMax);
            panel.Children.Add(lblMin);
            panel.Children.Add(canvas);
            Content = panel;
            canvas.SizeChanged += (s, e) => { bar.Height = e.NewSize.Height; Redraw(); };
            Redraw();
        }

        public double Minimum { get { return minimum; } set { minimum = value; Redraw(); } }
        public double Maximum { get { return maximum; } set { maximum = value; Redraw(); } }
        public double ArrowPosition { get { return arrowPosition; } set { arrowPosition = value; Redraw(); } }
        public Color Gradient_1 { get { return gradient[0]; } set { gradient[0] = value; Redraw(); } }
        public Color Gradient_2 { get { return gradient[1]; } set { gradient[1] = value; Redraw(); } }
        public Color Gradient_3 { get { return gradient[2]; } set { gradient[2] = value; Redraw(); } }
        public Color Gradient_4 { get { return gradient[3]; } set { gradient[3] = value; Redraw(); } }
        public Color Gradient_5 { get { return gradient[4]; } set { gradient[4] = value; Redraw(); } }

        /// <summary>
        /// The colour of value on the scale: values at or below Minimum take the first colour,
        /// at or above Maximum the last; between two stops the colours are mixed linearly.
        /// </summary>
        public Color GetColor(double value)
        {
            double share = Share(value);
            double stop = share * (gradient.Length - 1);
            int i = Math.Min((int)Math.Floor(stop), gradient.Length - 2);
            double t = stop - i;
            Color a = gradient[i], b = gradient[i + 1];
            return Color.FromArgb(Mix(a.A, b.A, t), Mix(a.R, b.R, t), Mix(a.G, b.G, t), Mix(a.B, b.B, t));
        }

        private double Share(double value)
        {
            if (double.IsNaN(value) || maximum <= minimum) return 0;
            return Math.Max(0, Math.Min(1, (value - minimum) / (maximum - minimum)));
        }

        private static byte Mix(byte a, byte b, double t)
        {
            return (byte)Math.Round(a + (b - a) * t);
        }

        private void Redraw()
        {
            LinearGradientBrush brush = new LinearGradientBrush { StartPoint = new Point(0, 1), EndPoint = new Point(0, 0) };
            for (int i = 0; i < gradient.Length; i++)
                brush.GradientStops.Add(new GradientStop(gradient[i], (double)i / (gradient.Length - 1)));
            bar.Fill = brush;
            lblMax.Text = maximum.ToString("G4");
            lblMin.Text = minimum.ToString("G4");
            arrow.Visibility = double.IsNaN(arrowPosition) ? Visibility.Hidden : Visibility.Visible;
            Canvas.SetTop(arrow, (1 - Share(arrowPosition)) * (double.IsNaN(bar.Height) ? 0 : bar.Height));
        }
    }
}
