using System.Windows;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Views.ViewXY;

namespace CyreNia.ViewModel
{
    /// <summary>
    /// One chart of the test page (position, speed or torque), run by the test chart manager's
    /// ChartManager. Each profile shown gets a segment of its own with its Y axis in it.
    /// </summary>
    public class TestChart
    {
        private readonly LightningChart chart;

        public TestChart(ElvaRo.WPF.Charting.ChartManager.ChartManager chartManager)
        {
            chart = new LightningChart { ChartManager = chartManager };
            chart.BeginUpdate();
            chart.Title.Text = string.Empty;
            chart.ViewXY.YAxes.Clear();
            chart.ViewXY.AxisLayout.Segments.Clear();
            chart.ViewXY.AxisLayout.YAxesLayout = YAxesLayout.Segmented;
            chart.EndUpdate();
        }

        public LightningChart Chart => chart;

        public ViewXY View => chart.ViewXY;

        public string Title
        {
            get { return chart.Title.Text; }
            set { chart.Title.Text = value; }
        }

        public bool IsVisible
        {
            get { return chart.Visibility == Visibility.Visible; }
            set { chart.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        public void BeginUpdates() => chart.BeginUpdate();

        public void EndUpdates() => chart.EndUpdate();

        /// <summary>
        /// Puts the axis in a new segment at the bottom of the chart.
        /// </summary>
        public void AddSegment(AxisY axisY)
        {
            View.AxisLayout.Segments.Add(new YAxisSegment(View.AxisLayout));
            axisY.SegmentIndex = View.AxisLayout.Segments.Count - 1;
            View.YAxes.Add(axisY);
        }

        /// <summary>
        /// Removes the axis and its segment; the axes below move up a segment. A null axis is
        /// ignored.
        /// </summary>
        public void RemoveSegment(AxisY axisY)
        {
            if (axisY == null || !View.YAxes.Contains(axisY))
            {
                return;
            }
            int index = axisY.SegmentIndex;
            View.YAxes.Remove(axisY);
            if (index >= 0 && index < View.AxisLayout.Segments.Count)
            {
                View.AxisLayout.Segments[index].Dispose();
                View.AxisLayout.Segments.RemoveAt(index);
            }
            foreach (AxisY other in View.YAxes)
            {
                if (other.SegmentIndex > index)
                {
                    other.SegmentIndex--;
                }
            }
            axisY.Dispose();
        }

        /// <summary>
        /// Disposes the chart; TestChartManager disposes its three charts this way.
        /// </summary>
        public void Dispose() => chart.Dispose();
    }
}
