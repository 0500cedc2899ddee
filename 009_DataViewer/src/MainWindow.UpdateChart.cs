/*
 * Pushes a settings object onto the window's chart and title label. It sets the window and label
 * titles, theme colors, the X-axis value type and label format, and the styling and scale type of
 * each Y axis. It also sets series line styles, grid strips and backgrounds, with the chart work
 * batched between BeginUpdate and EndUpdate. Y axes with no visible series assigned to them are
 * hidden. After the batch it refreshes the legend, alarm lines and horizontal lines, then saves
 * settings. GetXAxisFormat maps the same X-format codes to a label pattern and returns false for
 * the numeric format.
 */
using dct;
using dmslib;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Titles;
using ElvaRo.WPF.Charting.Views;
using ElvaRo.WPF.Charting.Views.ViewXY;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DataViewer
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// The settings must match the chart's shape: channelList needs at least one entry,
        /// cvst.axes needs an entry for every chart Y axis, and cvst.series needs one for every
        /// PointLineSeries. colorTheme indexes the MyGlobals color arrays, so it must lie within
        /// their bounds.
        /// </summary>
        public void UpdateChart(LDData allSettings, bool rescaleAxes)
        {
            // titleFromArguments wins when it is non-empty; otherwise the settings' WindowTitle is
            // used. Either way the first channel's jobName is appended, so "Log" and "J1" give
            // "Log - J1".
            if (string.IsNullOrEmpty(titleFromArguments))
                Title = allSettings.WindowTitle + " - " + allSettings.channelList[0].jobName;
            else
                Title = titleFromArguments + " - " + allSettings.channelList[0].jobName;

            ChartViewSettingsType cvst = allSettings.chartViewSettings;

            lblTitle.Content = allSettings.WindowTitle;
            // The label height is 1.4 times the font size, truncated to an int: size 20 gives 28,
            // and size 15 gives 21.
            lblTitle.Height = (int)(allSettings.titleFontSize * 1.4);
            lblTitle.Foreground = new SolidColorBrush(allSettings.titleColor);
            lblTitle.FontSize = allSettings.titleFontSize;
            // Hidden, unlike Collapsed, keeps the label's layout space, so the chart does not move
            // when the title is toggled.
            if (allSettings.showTitle)
                lblTitle.Visibility = Visibility.Visible;
            else
                lblTitle.Visibility = Visibility.Hidden;

            // This pairs with EndUpdate further down, so the chart applies all property changes
            // between the two together.
            chart.BeginUpdate();


            // With the X-axis title shown, the bottom margin is -3 instead of 5.
            if (cvst.showAxisXName)
                chart.Margin = new Thickness(5, 5, 5, -3);
            else
                chart.Margin = new Thickness(5);

            // The canvas copies the chart's margin so both stay on the same rectangle.
            canvas.Margin = chart.Margin;

            chart.ViewXY.LegendBoxes[0].SeriesTitleColor = cvst.legendLabelsColor;
            chart.ViewXY.Border.Color = MyGlobals.defaultdGrapfBorderColor[allSettings.colorTheme];

            // Theme codes map as 0 Dark, 1 LightGray and 2 CustomDynamicTheme; any other value,
            // including 3, falls to LightGray.
            switch (allSettings.colorTheme)
            {
                case 0:
                    chart.ColorTheme = ColorTheme.Dark;
                    break;
                case 1:
                    chart.ColorTheme = ColorTheme.LightGray;
                    break;
                case 2:
                    chart.ColorTheme = ColorTheme.CustomDynamicTheme;
                    break;
                default:
                    chart.ColorTheme = ColorTheme.LightGray;
                    break;
            }

            // Only theme 3 gets a one-pixel border around the chart view.
            if (allSettings.colorTheme == 3)
                bdChartView.BorderThickness = new Thickness(1);
            else
                bdChartView.BorderThickness = new Thickness(0); ;

            chart.Title.Color = Color.FromArgb(1, 1, 2, 3);
            chart.Title.Color = allSettings.titleColor;
            chart.Title.Font.Size = allSettings.titleFontSize;
            chart.Title.Visible = allSettings.showTitle;
            chart.Title.Visible = false;
            // Highlighting follows AllowDragging, so the title only shows a hover highlight when
            // it can be dragged.
            if (chart.Title.AllowDragging)
                chart.Title.Highlight = Highlight.Simple;
            else
                chart.Title.Highlight = Highlight.None;
            // The chart title reuses the window Title computed at the top of this method.
            chart.Title.Text = Title;
            chart.ViewXY.ZoomPanOptions.ZoomRectLine.Color = MyGlobals.defaultZoomRectColor[allSettings.colorTheme];



            //xaxis format
            if (cvst.axisXFormat == 0)
            {//hh:mm
                // Codes 0 to 2 make the X axis DateTime; any other code, including negatives,
                // gives plain numbers formatted "0". In duration mode each code uses a fixed
                // 24-hour pattern. Otherwise it takes the culture's first short-time ('t'),
                // long-time ('T') or general ('G') pattern.
                chart.ViewXY.XAxes[0].ValueType = AxisValueType.DateTime;
                if (cvst.axisX.durationMode)
                    chart.ViewXY.XAxes[0].LabelsTimeFormat = "HH:mm";
                else
                    chart.ViewXY.XAxes[0].LabelsTimeFormat = DateTimeFormatInfo.CurrentInfo.GetAllDateTimePatterns('t')[0];
            }
            else if (cvst.axisXFormat == 1)
            {//hh:mm:ss
                chart.ViewXY.XAxes[0].ValueType = AxisValueType.DateTime;
                if (cvst.axisX.durationMode)
                    chart.ViewXY.XAxes[0].LabelsTimeFormat = "HH:mm:ss";
                else
                    chart.ViewXY.XAxes[0].LabelsTimeFormat = DateTimeFormatInfo.CurrentInfo.GetAllDateTimePatterns('T')[0];
            }
            else if (cvst.axisXFormat == 2)
            {//generic with date and time
                chart.ViewXY.XAxes[0].ValueType = AxisValueType.DateTime;
                if (cvst.axisX.durationMode)
                    chart.ViewXY.XAxes[0].LabelsTimeFormat = "dd, HH:mm:ss";
                else
                {
                    // Spaces in the general pattern become line breaks, so date and time stack
                    // vertically. For example, en-US "M/d/yyyy h:mm:ss tt" becomes three label
                    // lines: "M/d/yyyy", "h:mm:ss" and "tt".
                    chart.ViewXY.XAxes[0].LabelsTimeFormat = DateTimeFormatInfo.CurrentInfo.GetAllDateTimePatterns('G')[0];
                    if (chart.ViewXY.XAxes[0].LabelsTimeFormat.Contains(" "))
                        chart.ViewXY.XAxes[0].LabelsTimeFormat = chart.ViewXY.XAxes[0].LabelsTimeFormat.Replace(" ", Environment.NewLine);
                }
            }
            else
            {
                chart.ViewXY.XAxes[0].ValueType = AxisValueType.Number;
                chart.ViewXY.XAxes[0].LabelsNumberFormat = "0";
            }

            chart.ViewXY.XAxes[0].Title.Font.Size = cvst.axisXTitleFontSize;
            chart.ViewXY.XAxes[0].Title.Color = Color.FromArgb(1, 1, 2, 3);
            chart.ViewXY.XAxes[0].Title.Color = cvst.axisXTitleColor;

            // A new Arial font object is built from the configured size on every call.
            chart.ViewXY.XAxes[0].LabelsFont = new WpfFont("Arial", cvst.axisXLabelsFontSize);
            chart.ViewXY.XAxes[0].AxisColor = cvst.axisXLabelsColor;
            chart.ViewXY.XAxes[0].LabelsColor = cvst.axisXLabelsColor;


            chart.ViewXY.XAxes[0].MajorDivTickStyle.Color = Color.FromArgb(1, 1, 2, 3);
            chart.ViewXY.XAxes[0].MajorDivTickStyle.Color = cvst.axisXLabelsColor;

            chart.ViewXY.XAxes[0].MinorDivTickStyle.Color = Color.FromArgb(1, 1, 2, 3);
            chart.ViewXY.XAxes[0].MinorDivTickStyle.Color = cvst.axisXLabelsColor;

            chart.ViewXY.XAxes[0].MajorGrid.Color = Color.FromArgb(1, 1, 2, 3);
            chart.ViewXY.XAxes[0].MajorGrid.Color = MyGlobals.defaultGridsColor[allSettings.colorTheme];
            chart.ViewXY.XAxes[0].MinorGrid.Color = Color.FromArgb(1, 1, 2, 3);
            chart.ViewXY.XAxes[0].MinorGrid.Color = MyGlobals.defaultGridsColor[allSettings.colorTheme];

            // Only the major X grid follows the setting; the minor X grid is always off.
            chart.ViewXY.XAxes[0].MajorGrid.Visible = cvst.showXGrid;
            chart.ViewXY.XAxes[0].MinorGrid.Visible = false;




            // Codes above 2 get no X title and code 2 gets the "dateAndTime" text. Codes 0, 1 and
            // any negative code get "time", even though a negative code produces numeric labels
            // above.
            if (cvst.axisXFormat > 2)
                chart.ViewXY.XAxes[0].Title.Text = "";
            else if (cvst.axisXFormat == 2)
                chart.ViewXY.XAxes[0].Title.Text = dictionary.Translate("dateAndTime");
            else
                chart.ViewXY.XAxes[0].Title.Text = dictionary.Translate("time");
            chart.ViewXY.XAxes[0].Title.Visible = cvst.showAxisXName;


            // Auto placement is switched off while the Y axes are restyled and set again from
            // axesAutoPlacementMode after the loop.
            chart.ViewXY.AxisLayout.YAxisAutoPlacement = YAxisAutoPlacement.Off;
            chart.ViewXY.AxisLayout.YAxisTitleAutoPlacement = true;

            if (cvst.axisX.logarithmicScale == true)
            {
                // The X axis is only reconfigured when its scale type actually changes, so
                // repeated calls do not reset scroll mode or log settings. Going logarithmic turns
                // scrolling off and uses base 10 with values clamped at 0.01. Going linear
                // restores scrolling.
                if (chart.ViewXY.XAxes[0].ScaleType != ElvaRo.WPF.Charting.ScaleType.Logarithmic)
                {
                    chart.ViewXY.XAxes[0].ScrollMode = ElvaRo.WPF.Charting.XAxisScrollMode.None;
                    chart.ViewXY.XAxes[0].ScaleType = ElvaRo.WPF.Charting.ScaleType.Logarithmic;
                    chart.ViewXY.XAxes[0].LogBase = 10;
                    chart.ViewXY.XAxes[0].LogZeroClamp = 0.01;

                }
            }
            else
            {
                if (chart.ViewXY.XAxes[0].ScaleType != ElvaRo.WPF.Charting.ScaleType.Linear)
                {
                    chart.ViewXY.XAxes[0].ScaleType = ElvaRo.WPF.Charting.ScaleType.Linear;
                    chart.ViewXY.XAxes[0].ScrollMode = ElvaRo.WPF.Charting.XAxisScrollMode.Scrolling;
                }
            }

            // cvst.axes is read with the same index as chart.ViewXY.YAxes, so both lists must be
            // in the same order.
            for (int i = 0; i < chart.ViewXY.YAxes.Count; i++)
            {
                AxisY ay = chart.ViewXY.YAxes[i];

                ay.LabelsFont.Size = cvst.axesYLabelsFontSize;

                bool curveExistsOnThisAxis = false;
                // The axis counts as used when at least one visible series points at it through
                // AssignYAxisIndex; the search stops at the first match, and hidden series do not
                // count.
                for (int j = 0; j < chart.ViewXY.PointLineSeries.Count; j++)
                {
                    if (chart.ViewXY.YAxes[chart.ViewXY.PointLineSeries[j].AssignYAxisIndex] == ay)
                    {
                        if (chart.ViewXY.PointLineSeries[j].Visible == true)
                        {
                            curveExistsOnThisAxis = true;
                            break;
                        }
                    }
                }

                ay.Tag = cvst.axes[i].name;
                ay.Title.Font.Size = cvst.axesYTitleFontSize;
                ay.LabelsFont = new WpfFont("Arial", cvst.axesYLabelsFontSize);

                // The axis name is shown in brackets, so "Temp" becomes "[ Temp ]"; the same name
                // is stored in Tag.
                ay.Title.Text = "[ " + cvst.axes[i].name + " ]";
                ay.Title.VerticalAlign = ElvaRo.WPF.Charting.YAxisTitleAlignmentVertical.Bottom;
                ay.Title.Angle = 90;

                // Logarithmic axes take EVENTS_ANN_START_POS as their zero clamp. The linear
                // branch leaves LogZeroClamp as it was.
                if (cvst.axes[i].logarithmicScale == true)
                {
                    ay.ScaleType = ElvaRo.WPF.Charting.ScaleType.Logarithmic;
                    ay.LogZeroClamp = EVENTS_ANN_START_POS;

                    ay.MinorGrid.Visible = true;
                }
                else
                {
                    ay.ScaleType = ElvaRo.WPF.Charting.ScaleType.Linear;
                }

                // A used axis gets the configured colors, exactly 10 major and 10 minor divisions,
                // tick lengths of 8 and 6, and panning and zooming. Scaling by the user is
                // disabled.
                if (curveExistsOnThisAxis == true)
                {
                    ay.LabelsVisible = true;
                    ay.Title.Visible = true;

                    ay.Title.Color = Color.FromArgb(1, 1, 2, 3);
                    ay.Title.Color = cvst.axesYTitleColor;

                    ay.Title.Border.Width = 2;
                    ay.Title.Border.Color1 = Colors.Red;
                    ay.Title.Border.Color2 = Colors.Blue;

                    ay.LabelsColor = Color.FromArgb(1, 1, 2, 3);
                    ay.LabelsColor = cvst.axesYLabelsColor;

                    ay.AxisColor = Color.FromArgb(1, 1, 2, 3);
                    ay.AxisColor = cvst.axesYLabelsColor;

                    ay.MinorDivTickStyle.Color = Color.FromArgb(1, 1, 2, 3);
                    ay.MinorDivTickStyle.Color = cvst.axesYLabelsColor;

                    ay.MajorDivTickStyle.Color = Color.FromArgb(1, 1, 2, 3);
                    ay.MajorDivTickStyle.Color = cvst.axesYLabelsColor;

                    ay.AutoDivSpacing = false;
                    ay.MajorDivCount = 10;

                    ay.MajorGrid.Color = Color.FromArgb(1, 1, 2, 3);
                    ay.MajorGrid.Color = MyGlobals.defaultGridsColor[allSettings.colorTheme];
                    ay.MinorGrid.Color = Color.FromArgb(1, 1, 2, 3);
                    ay.MinorGrid.Color = MyGlobals.defaultGridsColor[allSettings.colorTheme];

                    ay.MinorDivCount = 10;

                    ay.MajorGrid.Visible = cvst.showYGrid;
                    ay.MinorGrid.Visible = false;

                    ay.MajorDivTickStyle.LineLength = 8;
                    ay.MinorDivTickStyle.LineLength = 6;
                    ay.AllowUserInteraction = true;
                    ay.AllowScaling = false;
                    ay.AllowScrolling = true;
                    ay.ZoomingEnabled = true;
                }
                else
                {
                    // An unused axis keeps its slot but draws nothing: no labels or title, a
                    // transparent line, no grids, zero-length ticks, and zero offset and title
                    // distance.
                    ay.LabelsVisible = false;
                    ay.Title.Visible = false;
                    ay.AxisColor = Color.FromArgb(1, 1, 2, 3);
                    ay.AxisColor = Colors.Transparent;

                    ay.MajorGrid.Visible = false;
                    ay.MinorGrid.Visible = false;
                    ay.MajorDivTickStyle.LineLength = 0;
                    ay.MinorDivTickStyle.LineLength = 0;
                    ay.PositionOffset = 0;

                    ay.Title.DistanceToAxis = 0;
                }

            }

            // axesStyle 0 gives segmented Y axes; any other value stacks them.
            if (cvst.axesStyle == 0)
                chart.ViewXY.AxisLayout.YAxesLayout = ElvaRo.WPF.Charting.YAxesLayout.Segmented;
            else
                chart.ViewXY.AxisLayout.YAxesLayout = ElvaRo.WPF.Charting.YAxesLayout.Stacked;


            // Placement codes map as 3 RightThenLeft, 2 LeftThenRight and 1 AllRight; anything
            // else, including 0, gives AllLeft.
            if (cvst.axesAutoPlacementMode == 3)
            {
                chart.ViewXY.AxisLayout.YAxisAutoPlacement = ElvaRo.WPF.Charting.YAxisAutoPlacement.RightThenLeft;
            }
            else if (cvst.axesAutoPlacementMode == 2)
            {
                chart.ViewXY.AxisLayout.YAxisAutoPlacement = ElvaRo.WPF.Charting.YAxisAutoPlacement.LeftThenRight;
            }
            else if (cvst.axesAutoPlacementMode == 1)
            {
                chart.ViewXY.AxisLayout.YAxisAutoPlacement = ElvaRo.WPF.Charting.YAxisAutoPlacement.AllRight;
            }
            else
            {
                chart.ViewXY.AxisLayout.YAxisAutoPlacement = ElvaRo.WPF.Charting.YAxisAutoPlacement.AllLeft;
            }


            chart.ViewXY.AxisLayout.AutoAdjustMargins = true;

            // Series styles come from cvst.series by the same index as the chart's series list, so
            // it needs at least as many entries.
            for (int i = 0; i < chart.ViewXY.PointLineSeries.Count; i++)
            {

                chart.ViewXY.PointLineSeries[i].LineStyle.Color = cvst.series[i].lineColor;
                chart.ViewXY.PointLineSeries[i].LineStyle.Width = cvst.series[i].lineThickness;

            }

            if (cvst.showGridStrips == true)
            {
                chart.ViewXY.AxisLayout.AxisGridStrips = XYAxisGridStrips.Both;
            }
            else
            {
                chart.ViewXY.AxisLayout.AxisGridStrips = XYAxisGridStrips.None;
            }

            chart.ViewXY.Border.Color = MyGlobals.defaultdGrapfBorderColor[allSettings.colorTheme];

            // Theme 1 gets a white-to-gray gradient graph area and theme 3 plain white. Themes 0
            // and 2 leave the graph background as their color theme set it.
            if (allSettings.colorTheme == 1)
            {
                chart.ViewXY.GraphBackground.Color = Color.FromArgb(1, 1, 2, 3);
                //default graph
                chart.ViewXY.GraphBackground.Color = Colors.White;
                chart.ViewXY.GraphBackground.GradientColor = Color.FromArgb(1, 1, 2, 3);
                chart.ViewXY.GraphBackground.GradientColor = Color.FromArgb(255, 152, 152, 152);
            }
            else if (allSettings.colorTheme == 2)
            {
            }

            if (allSettings.colorTheme == 3)
            {//white theme
                chart.ViewXY.GraphBackground.Color = Color.FromArgb(1, 1, 2, 3);
                //default graph
                chart.ViewXY.GraphBackground.Color = Colors.White;
                chart.ViewXY.GraphBackground.GradientColor = Color.FromArgb(1, 1, 2, 3);
                chart.ViewXY.GraphBackground.GradientColor = Colors.White;
            }

            chart.ViewXY.LegendBoxes[0].Visible = false;

            chart.Background = new SolidColorBrush(Color.FromArgb(1, 1, 2, 3));
            // Both the WPF background and the chart's own background end up fully transparent
            // (alpha 0), with a solid fill.
            chart.Background = new SolidColorBrush(Color.FromArgb(0, 0, 0, 0));

            chart.ChartBackground.Color = Color.FromArgb(1, 1, 2, 3);
            chart.ChartBackground.Color = Color.FromArgb(0, 0, 0, 0);
            chart.ChartBackground.GradientFill = GradientFill.Solid;

            // SetBackgroundStyle runs after the backgrounds are cleared, so whatever it sets is
            // what remains.
            SetBackgroundStyle();

            UpdateAnnotationAndCursorColors(chart, allSettings);


            // ZoomToFit runs while rescalingMode is InFunction; the mode is then switched to All
            // before RescaleAxes(false), all still inside the update batch.
            if (rescaleAxes)
            {
                rescalingMode = RescalingMode.InFunction;
                chart.ViewXY.ZoomToFit();
                rescalingMode = RescalingMode.All;
                RescaleAxes(false);
            }

            // The legend, alarm lines and horizontal lines are refreshed only after EndUpdate,
            // against the chart as just restyled; the settings are saved on every call.
            chart.EndUpdate();

            UpdateLegend(allSettings, chart);

            AddOrRefreshAlarmsLines();
            AddRefreshOrRemoveHorizontalLines();

            SaveSettings();

        }

        /// <summary>
        /// Mirrors the X-format mapping in UpdateChart and returns true with a pattern for codes 0
        /// to 2. The duration-mode pattern for code 2 is "dd HH:mm:ss", without the comma that
        /// UpdateChart puts on the axis.
        /// </summary>
        private bool GetXAxisFormat(ChartViewSettingsType chartSettings, out string format)
        {
            if (chartSettings.axisXFormat == 0)
            {
                //hh:mm format
                if (chartSettings.axisX.durationMode == false) format = DateTimeFormatInfo.CurrentInfo.GetAllDateTimePatterns('t')[0];
                else format = "HH:mm";
                return true;
            }
            else if (chartSettings.axisXFormat == 1)
            {
                //hh:mm:ss format
                if (chartSettings.axisX.durationMode == false) format = DateTimeFormatInfo.CurrentInfo.GetAllDateTimePatterns('T')[0];
                else format = "HH:mm:ss";
                return true;
            }
            else if (chartSettings.axisXFormat == 2)
            {
                //generic for date and time
                if (chartSettings.axisX.durationMode == false)
                {
                    // The spaces become line breaks here as well, so a caller gets the same
                    // multi-line layout as the axis labels.
                    format = DateTimeFormatInfo.CurrentInfo.GetAllDateTimePatterns('G')[0];
                    if (format.Contains(" "))
                        format = format.Replace(" ", Environment.NewLine);
                }
                else format = "dd HH:mm:ss";
                return true;
            }
            else
            {
                // Numeric and unknown codes still have to assign the out parameter, so they return
                // an empty pattern and false.
                format = "";
                return false;
            }
        }
    }
}
