using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using dct;
using ElvaRo.WPF.Charting.Axes;

namespace DataViewer
{
    /// <summary>
    /// A horizontal line over the chart's graph area at a value of one Y axis, with a label at its
    /// right end that holds the text and a close button. The control covers the graph area; the
    /// line can be dragged: positionChanged follows the drag, lineMoved gives the value where it
    /// was dropped, and clickCloseButton asks to remove it.
    /// </summary>
    public class ucHorizontalLine : UserControl
    {
        public delegate void ClickCloseButton(ucHorizontalLine sender);
        public delegate void LineMoved(ucHorizontalLine sender, double newValue);

        public event ClickCloseButton clickCloseButton;
        public event LineMoved lineMoved;
        public event LineMoved positionChanged;

        public AxisY axisY;
        public Border bdLabel = new Border { BorderThickness = new Thickness(1), HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Top };

        private readonly Canvas canvas = new Canvas { ClipToBounds = true };
        private readonly Line line = new Line { StrokeThickness = 1, X1 = 0, Cursor = Cursors.SizeNS };
        private readonly Grid labelGrid = new Grid();
        private readonly TextBlock tbText = new TextBlock { Margin = new Thickness(3, 0, 3, 0) };
        private readonly Button btnClose = new Button { Content = "x", Padding = new Thickness(3, 0, 3, 0), BorderThickness = new Thickness(0), Background = Brushes.Transparent };
        private bool labelBelow = false;
        private double labelOffset = 0;
        private bool dragging = false;

        public ucHorizontalLine(MainWindow owner, LngDictionary dictionary, AxisY axis, double yValue)
        {
            axisY = axis;
            btnClose.ToolTip = dictionary.Translate("Remove");
            StackPanel label = new StackPanel { Orientation = Orientation.Horizontal };
            label.Children.Add(tbText);
            label.Children.Add(btnClose);
            bdLabel.Child = label;
            canvas.Children.Add(line);
            labelGrid.Children.Add(canvas);
            labelGrid.Children.Add(bdLabel);
            Content = labelGrid;
            IsHitTestVisible = true;
            Background = null;
            btnClose.Click += (s, e) => clickCloseButton?.Invoke(this);
            line.MouseLeftButtonDown += (s, e) => { dragging = true; line.CaptureMouse(); e.Handled = true; };
            line.MouseMove += (s, e) => { if (dragging) MoveTo(e.GetPosition(canvas).Y, false); };
            line.MouseLeftButtonUp += (s, e) =>
            {
                if (!dragging) return;
                dragging = false;
                line.ReleaseMouseCapture();
                MoveTo(e.GetPosition(canvas).Y, true);
            };
            SizeChanged += (s, e) => { line.X2 = e.NewSize.Width; PlaceLabel(); };
            SetPosition(yValue, axis);
        }

        public string Text { get { return tbText.Text; } set { tbText.Text = value; } }
        public Brush SetLineColor { set { line.Stroke = value; } }
        public Brush SetBorderColor { set { bdLabel.BorderBrush = value; } }
        public Brush SetFontColor { set { tbText.Foreground = value; btnClose.Foreground = value; } }
        public Brush SetTextBackgroundColor { set { bdLabel.Background = value; } }

        /// <summary>The line's height in the control, in pixels from its top.</summary>
        public double CurrentPosition { get; private set; }

        /// <summary>Puts the line at the value on the axis; the axis gives chart coordinates, the control starts at its Canvas top.</summary>
        public void SetPosition(double yValue, AxisY axis)
        {
            axisY = axis;
            double top = Canvas.GetTop(this);
            if (double.IsNaN(top)) top = 0;
            CurrentPosition = axis.ValueToCoord(yValue, true) - top;
            line.Y1 = CurrentPosition;
            line.Y2 = CurrentPosition;
            PlaceLabel();
        }

        public void HighlightLine() { line.StrokeThickness = 3; }

        public void UnhighlighLine() { line.StrokeThickness = 1; }

        public void MoveLabelBelowLine()
        {
            labelBelow = true;
            PlaceLabel();
        }

        /// <summary>Moves the label left by offset pixels from the right end, above the line.</summary>
        public void SetLabelOffset(double offset)
        {
            labelOffset = offset;
            if (offset > 0) labelBelow = false;
            PlaceLabel();
        }

        public double GetLabelBottomCoord()
        {
            return bdLabel.Margin.Top + bdLabel.ActualHeight;
        }

        private void PlaceLabel()
        {
            double height = double.IsNaN(bdLabel.ActualHeight) ? 0 : bdLabel.ActualHeight;
            double top = labelBelow ? CurrentPosition + 1 : CurrentPosition - height - 1;
            bdLabel.Margin = new Thickness(0, Math.Max(0, top), labelOffset, 0);
        }

        private void MoveTo(double y, bool dropped)
        {
            double top = Canvas.GetTop(this);
            if (double.IsNaN(top)) top = 0;
            if (axisY == null || !axisY.CoordToValue((float)(y + top), out double value, true)) return;
            CurrentPosition = y;
            line.Y1 = y;
            line.Y2 = y;
            PlaceLabel();
            if (dropped) lineMoved?.Invoke(this, value);
            else positionChanged?.Invoke(this, value);
        }
    }
}
