/*
 * Hosts a LightningChart in a WPF user control and draws violin plots on it. The constructor
 * creates the chart, configures it once, and places it in the grid. Each AddGroupData call adds
 * three things: a mirrored polygon, a whisker line set and a custom X-axis label. It also widens
 * the running Y extremes shared across all groups and recomputes both axis ranges. BeginUpdate and
 * EndUpdate can wrap a batch of additions. Dispose removes the chart from the grid and releases
 * it.
 */
using System;
using System.Windows;
using System.Windows.Media;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Axes;

namespace ElvaRo.WPF.Charting.CustomControls
{
    /// <summary>
    /// Violin plot control.
    /// </summary>
    [System.Drawing.ToolboxBitmap(typeof(LightningChart), "ViolinPlot.bmp")]
    public partial class ViolinPlot : System.Windows.Controls.UserControl, IDisposable
    {
        private LightningChart m_chart;
        public ViolinPlot()
        {
            this.InitializeComponent();

            m_chart = new LightningChart();
            // The chart is configured before it joins the visual tree, inside its own
            // BeginUpdate/EndUpdate pair.
            ModifyChart();
            this.ViolinPlotGrid.Children.Add(m_chart);
        }

        private void ModifyChart()
        {
            //disable notifications
            m_chart.BeginUpdate();

            //modify default chart appearance
            m_chart.ViewXY.LegendBoxes[0].Visible = false;        //legendbox off
            m_chart.ViewXY.XAxes[0].ScrollMode = XAxisScrollMode.None;
            m_chart.ViewXY.XAxes[0].ValueType = AxisValueType.Number;
            // With custom ticks on, the X axis shows only the labels that AddGroupData adds, one
            // per group.
            m_chart.ViewXY.XAxes[0].CustomTicksEnabled = true;
            m_chart.ViewXY.XAxes[0].AutoFormatLabels = false;

            //enable notifications
            m_chart.EndUpdate();
        }

        /// <summary>
        /// These start at opposite extremes, so the first group's minimum and maximum replace them.
        /// After that they only ever widen.
        /// </summary>
        double minNumberOnY = Double.MaxValue;
        double maxNumberOnY = -Double.MaxValue;
        /// <summary>
        /// This amount is subtracted below the lowest minimum and added above the highest maximum
        /// when the Y range is set. The default is 10 axis units.
        /// </summary>
        double paddings = 10;

        /// <summary>
        /// Add violin series.
        /// </summary>
        public void AddGroupData(double minimum, double maximum, double categoryX, double widthX, string caption, System.Windows.Media.Color fillColor, string labelText, PointDouble2D[] KDEprofile)
        {
            // Each group is compared against the extremes of all earlier groups, so the Y range
            // covers every violin added so far.
            if (minimum < minNumberOnY) { minNumberOnY = minimum; }
            if (maximum > maxNumberOnY) { maxNumberOnY = maximum; }
            //Apply violin distribution on chart.
            PolygonSeries m_violinSeries = new PolygonSeries(m_chart.ViewXY, m_chart.ViewXY.XAxes[0], m_chart.ViewXY.YAxes[0]);

            //fill
            m_violinSeries.Fill.Color = fillColor;
            // The fill fades from fillColor toward black, while the title further down is
            // lightened toward white.
            m_violinSeries.Fill.GradientColor = ChartTools.CalcGradient(fillColor, System.Windows.Media.Colors.Black, 20);
            m_violinSeries.Fill.GradientFill = GradientFill.Cylindrical;
            m_violinSeries.Fill.GradientDirection = 0;

            //behind other series
            m_violinSeries.Behind = true;

            //border
            m_violinSeries.Border.Color = System.Windows.Media.Colors.White;
            m_violinSeries.Border.Width = 1;

            //no need for user interaction
            m_violinSeries.AllowUserInteraction = false;

            //title
            m_violinSeries.Title.Visible = true;
            m_violinSeries.Title.Text = caption;
            m_violinSeries.Title.Color = ChartTools.CalcGradient(fillColor, System.Windows.Media.Colors.White, 70);

            //polygon series points
            PointDouble2D[] buffer1 = KDEprofile;
            // The outline is twice the profile length. The first half is the profile as given. The
            // second half reflects it around categoryX in reverse order, so the polygon runs down
            // one side and back up the other. For example, with categoryX = 2 and profile
            // (2.3,0),(2.5,5), the result is (2.3,0),(2.5,5),(1.5,5),(1.7,0). An empty profile
            // gives an empty polygon.
            PointDouble2D[] buffer2 = new PointDouble2D[buffer1.Length * 2];
            for (int index = 0; index < buffer1.Length; index++)
            {
                buffer2[index] = buffer1[index];
                buffer2[index + buffer1.Length].X = 2 * categoryX - buffer1[buffer1.Length - index - 1].X;
                buffer2[index + buffer1.Length].Y = buffer1[buffer1.Length - index - 1].Y;
            }
            m_violinSeries.Points = buffer2;

            //add series
            m_chart.ViewXY.PolygonSeries.Add(m_violinSeries);

            //Apply grey lines
            LineCollection m_greyLines = new LineCollection(m_chart.ViewXY, m_chart.ViewXY.XAxes[0], m_chart.ViewXY.YAxes[0]);

            //Format line color
            m_greyLines.LineStyle.Color = System.Windows.Media.Colors.White;

            //no need for user interaction
            m_greyLines.AllowUserInteraction = false;

            //no need for anti-aliasing.
            m_greyLines.LineStyle.Width = 1;
            // The white lines drawn here form a vertical stem from minimum to maximum at
            // categoryX. They have horizontal caps widthX/4 wide at each end.
            m_greyLines.LineStyle.AntiAliasing = LineAntialias.None;

            //Set line points
            m_greyLines.Lines = new SegmentLine[3] 
            {
                new SegmentLine(categoryX - widthX / 8, maximum, categoryX + widthX / 8, maximum),
                new SegmentLine(categoryX, maximum, categoryX, minimum),
                new SegmentLine(categoryX - widthX / 8, minimum, categoryX + widthX / 8, minimum)
            };

            //Add lines to chart
            m_chart.ViewXY.LineCollections.Add(m_greyLines);

            //Apply label.
            m_chart.ViewXY.XAxes[0].CustomTicks.Add(new CustomAxisTick(m_chart.ViewXY.XAxes[0], (double)(m_chart.ViewXY.XAxes[0].CustomTicks.Count + 1), labelText, 10, true, System.Windows.Media.Color.FromArgb(50, 255, 255, 255), CustomTickStyle.TickAndGrid));

            // The label was placed at position Count+1, which is the group's call order, not
            // categoryX. Labels line up with violins only when categoryX is 1, 2, 3… in call
            // order. The X range then runs from 0 to Count+1, which leaves a unit margin on each
            // side.
            ModifyYScale();
        }

        /// <summary>
        /// Begin update.
        /// </summary>
        public void BeginUpdate()
        {
            // Wrapping several AddGroupData calls between this and EndUpdate lets the chart apply
            // them together rather than after each group.
            m_chart.BeginUpdate();
        }

        /// <summary>
        /// End update.
        /// </summary>
        public void EndUpdate()
        {
            m_chart.EndUpdate();
        }

        private void ModifyYScale()
        {
            //Set X scale range
            m_chart.ViewXY.XAxes[0].SetRange(0, (double)m_chart.ViewXY.XAxes[0].CustomTicks.Count + 1);

            //Set Y scale range
            m_chart.ViewXY.YAxes[0].SetRange(minNumberOnY - paddings, maxNumberOnY + paddings);
        }

        /// <summary>
        /// Set X axis title text.
        /// </summary>
        public void SetXaxisTitle(string title)
        {
            m_chart.ViewXY.XAxes[0].Title.Text = title;
        }

        /// <summary>
        /// Set Y axis title text.
        /// </summary>
        public void SetYaxisTitle(string title)
        {
            m_chart.ViewXY.YAxes[0].Title.Text = title;
        }

        /// <summary>
        /// Add padding from top and bottom.
        /// </summary>
        public void YPadding(double padding)
        {
            // The value is stored first so that later AddGroupData calls reuse it. The rescale
            // then applies it to the current extremes right away.
            paddings = padding;
            m_chart.BeginUpdate();

            ModifyYScale();
            
            m_chart.EndUpdate();
        }

        /// <summary>
        /// Get internal LightningChart.
        /// </summary>
        public LightningChart GetInnerChart()
        {
            // The returned chart is still owned by this control and is disposed by Dispose.
            return m_chart;
        }

        /// <summary>
        /// Dispose.
        /// </summary>
        public void Dispose()
        {
            // The chart is detached from the grid before it is disposed. Nulling the field makes a
            // second Dispose call skip the chart.
            this.ViolinPlotGrid.Children.Clear();
            if (m_chart != null)
            {
                m_chart.Dispose();
                m_chart = null;
            }
        }
    }
}
