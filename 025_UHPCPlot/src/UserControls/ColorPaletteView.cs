using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace UHPC_Plot.UserControls
{
    /// <summary>
    /// Mixes a custom colour from red, green and blue sliders, with a preview of the colour.
    /// </summary>
    public class ColorPaletteView : UserControl
    {
        private readonly Slider redSlider = CreateSlider();
        private readonly Slider greenSlider = CreateSlider();
        private readonly Slider blueSlider = CreateSlider();
        private readonly Rectangle preview = new Rectangle { Width = 60, Height = 60, Stroke = Brushes.Black, Margin = new Thickness(0, 0, 10, 0) };
        private bool updating;

        public ColorPaletteView(Color color)
        {
            CustomColor = color;
            var sliders = new StackPanel { Width = 220 };
            foreach (var (label, slider) in new[] { ("Red", redSlider), ("Green", greenSlider), ("Blue", blueSlider) })
            {
                sliders.Children.Add(new TextBlock { Text = label });
                sliders.Children.Add(slider);
                slider.ValueChanged += (s, e) => SliderChanged();
            }
            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(preview);
            panel.Children.Add(sliders);
            Content = panel;
            UpdatePreview();
        }

        /// <summary>
        /// The colour mixed so far; call UpdatePreview after setting it.
        /// </summary>
        public Color CustomColor { get; set; }

        /// <summary>
        /// Shows CustomColor in the preview and on the sliders.
        /// </summary>
        public void UpdatePreview()
        {
            updating = true;
            redSlider.Value = CustomColor.R;
            greenSlider.Value = CustomColor.G;
            blueSlider.Value = CustomColor.B;
            updating = false;
            preview.Fill = new SolidColorBrush(CustomColor);
        }

        private void SliderChanged()
        {
            if (updating)
                return;
            CustomColor = Color.FromRgb((byte)redSlider.Value, (byte)greenSlider.Value, (byte)blueSlider.Value);
            preview.Fill = new SolidColorBrush(CustomColor);
        }

        private static Slider CreateSlider()
        {
            return new Slider { Minimum = 0, Maximum = 255, IsSnapToTickEnabled = true, TickFrequency = 1 };
        }
    }
}
