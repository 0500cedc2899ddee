using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using UHPC_Plot.Model;

namespace UHPC_Plot.UserControls
{
    /// <summary>
    /// The Set Axes dialog's content: a fixed minimum and maximum for each axis, each used only
    /// when its box is ticked, and a logarithmic scale per axis. It edits a copy of the graph's
    /// limits, so closing without applying changes nothing.
    /// </summary>
    public class SetAxesControl : UserControl
    {
        public AxesMinMax axesMinMax;

        public bool IsXAxesLogScaled { get; set; }
        public bool IsYAxesLogScaled { get; set; }

        /// <param name="current">The graph's stored limits, or null</param>
        /// <param name="xMin">The X axis minimum shown now, used where no limit is ticked</param>
        public SetAxesControl(AxesMinMax current, double xMin, double xMax, double yMin, double yMax, bool isXLog, bool isYLog)
        {
            current = current ?? new AxesMinMax();
            axesMinMax = new AxesMinMax
            {
                MinXChecked = current.MinXChecked,
                MaxXChecked = current.MaxXChecked,
                MinYChecked = current.MinYChecked,
                MaxYChecked = current.MaxYChecked,
                XAxisMin = current.MinXChecked ? current.XAxisMin : xMin,
                XAxisMax = current.MaxXChecked ? current.XAxisMax : xMax,
                YAxisMin = current.MinYChecked ? current.YAxisMin : yMin,
                YAxisMax = current.MaxYChecked ? current.YAxisMax : yMax
            };
            IsXAxesLogScaled = isXLog;
            IsYAxesLogScaled = isYLog;

            var grid = new Grid { Margin = new Thickness(8) };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(160) });
            AddRow(grid, "X minimum", nameof(AxesMinMax.MinXChecked), nameof(AxesMinMax.XAxisMin));
            AddRow(grid, "X maximum", nameof(AxesMinMax.MaxXChecked), nameof(AxesMinMax.XAxisMax));
            AddRow(grid, "Y minimum", nameof(AxesMinMax.MinYChecked), nameof(AxesMinMax.YAxisMin));
            AddRow(grid, "Y maximum", nameof(AxesMinMax.MaxYChecked), nameof(AxesMinMax.YAxisMax));
            AddLogRow(grid, "X axis logarithmic", nameof(IsXAxesLogScaled));
            AddLogRow(grid, "Y axis logarithmic", nameof(IsYAxesLogScaled));
            Content = grid;
        }

        private void AddRow(Grid grid, string label, string checkedProperty, string valueProperty)
        {
            int row = NewRow(grid);
            var checkBox = new CheckBox { Content = label, Margin = new Thickness(0, 4, 8, 4) };
            checkBox.SetBinding(ToggleButton.IsCheckedProperty, new Binding(checkedProperty) { Source = axesMinMax });
            var textBox = new TextBox { Margin = new Thickness(0, 4, 0, 4) };
            textBox.SetBinding(TextBox.TextProperty, new Binding(valueProperty) { Source = axesMinMax, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            textBox.SetBinding(IsEnabledProperty, new Binding(checkedProperty) { Source = axesMinMax });
            Grid.SetRow(checkBox, row);
            Grid.SetRow(textBox, row);
            Grid.SetColumn(textBox, 1);
            grid.Children.Add(checkBox);
            grid.Children.Add(textBox);
        }

        private void AddLogRow(Grid grid, string label, string property)
        {
            var checkBox = new CheckBox { Content = label, Margin = new Thickness(0, 4, 8, 4) };
            checkBox.SetBinding(ToggleButton.IsCheckedProperty, new Binding(property) { Source = this });
            Grid.SetRow(checkBox, NewRow(grid));
            grid.Children.Add(checkBox);
        }

        private static int NewRow(Grid grid)
        {
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            return grid.RowDefinitions.Count - 1;
        }
    }
}
