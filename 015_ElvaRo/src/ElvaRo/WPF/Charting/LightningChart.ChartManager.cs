// The chart's ChartManager link: ChartManagerProperty, the ChartManager property, ChartManagerChanged and
// m_chartManager; the manager type is written out in full (the property shares its name with the namespace).
// ViewXY reads m_chartManager.
using System.Windows;

namespace ElvaRo.WPF.Charting
{
    public sealed partial class LightningChart
    {
        internal global::ElvaRo.WPF.Charting.ChartManager.ChartManager m_chartManager;

        public static readonly DependencyProperty ChartManagerProperty =
            DependencyProperty.Register("ChartManager", typeof(global::ElvaRo.WPF.Charting.ChartManager.ChartManager), typeof(LightningChart), new PropertyMetadata(null, new PropertyChangedCallback(ChartManagerChanged)));

        public global::ElvaRo.WPF.Charting.ChartManager.ChartManager ChartManager
        {
            get { return (global::ElvaRo.WPF.Charting.ChartManager.ChartManager)GetValue(ChartManagerProperty); }
            set { SetValue(ChartManagerProperty, value); }
        }

        /// <summary>
        /// A new manager gets the chart added. Clearing the manager removes the chart from the old
        /// one first, before the reference is dropped.
        /// </summary>
        internal static void ChartManagerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue)
                return;
            LightningChart chart = d as LightningChart;
            global::ElvaRo.WPF.Charting.ChartManager.ChartManager chartManager = (global::ElvaRo.WPF.Charting.ChartManager.ChartManager)e.NewValue;
            if (chartManager != null)
            {
                chart.m_chartManager = chartManager;
                if (chart.m_chartManager != null)
                    chart.m_chartManager.AddChart(chart);
            }
            else
            {
                if (chart.m_chartManager != null)
                    chart.m_chartManager.RemoveChart(chart);
                chart.m_chartManager = null;
            }
        }
    }
}
