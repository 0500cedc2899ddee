 /*
  * Builds and drives a custom WPF legend for the chart's point-line series, and lays out the Y
  * axes around the plot area. UpdateLegend fills one of three wrap panels with one LegendField per
  * series and tags each with the key unitConnection + channelName. The click, check and hover
  * handlers find the sender's field in whichever panel has children and match that key against
  * ldData.channelList to get an index. They then use the same index into PointLineSeries, so both
  * lists must stay in the same order. Hidden series are remembered by key in hiddenSerieList,
  * which survives legend rebuilds and is reapplied by UpdateLegend.
  */
 using System;
 using System.Windows;
 using System.Windows.Controls;
 using System.Windows.Controls.Primitives;
 using System.Windows.Input;
 using System.Windows.Media;
 using System.Resources;
 using System.Windows.Media.Animation;
 using System.Xml.Serialization;
 
 using ElvaRo.WPF.Charting;
 using ElvaRo.WPF.Charting.Axes;
 using ElvaRo.WPF.Charting.SeriesXY; 
 using ElvaRo.WPF.Charting.Views;
 using ElvaRo.WPF.Charting.Views.ViewXY;
 
 using ElvaRo.WPF.Charting.Markers;
 
 using ElvaRo.WPF.Charting.Annotations;

 using System.Security.Cryptography;
 using dmslib;
 using WindowResizeBar;
 using dct;
 using Xceed.Wpf.Toolkit;
using System.Windows.Media.Effects;

namespace DataViewer
{
    public partial class MainWindow : Window
    {
        private void ChartVisibleChanged()
        {
            // Throttles refreshes to at most one per 200 ms; calls inside the window are dropped,
            // not deferred. For example, calls at 0, 150 and 250 ms after the last stamp run, skip
            // and run.
            if ((DateTime.Now - previousChartRefresh).TotalMilliseconds > 200)
            {
                foreach (AnnotationXY an in chart.ViewXY.Annotations)
                {
                    // Only annotations whose integer Tag lies in the half-open range [2000, 13000)
                    // get their cursor results recomputed.
                    if ((int)an.Tag >= 2000 && (int)an.Tag < 13000)
                        UpdateCursorsResults(an.Tag);
                }

                UpdateEventAnnotation();

                AddOrRefreshAlarmsLines();
                AddRefreshOrRemoveHorizontalLines();
                
                // The stamp is taken after the work, so the 200 ms window counts from the end of
                // the last refresh.
                previousChartRefresh = DateTime.Now;
            }
        }
        private void ChartVisibleChanged2()
        {
            // Shares previousChartRefresh with ChartVisibleChanged, so a refresh through either
            // method blocks both for the next 200 ms.
            if ((DateTime.Now - previousChartRefresh).TotalMilliseconds > 200)
            {
                foreach (AnnotationXY an in chart.ViewXY.Annotations)
                {
                    if ((int)an.Tag >= 2000 && (int)an.Tag < 13000)
                        UpdateCursorsResults(an.Tag);
                }

                UpdateEventAnnotation();

                AddOrRefreshAlarmsLines();
                AddRefreshOrRemoveHorizontalLines();
                
                // Stamped after the refresh, like in ChartVisibleChanged.
                previousChartRefresh = DateTime.Now;
            }
        }
        /// <summary>
        /// CALCULATES THE VERTICAL AXIS POSITION AND ORIENTATION
        /// </summary>
        private void CalculateAxesPosition(LDData allSettings)
        {
            ChartViewSettingsType chartView = allSettings.chartViewSettings;

            double leftMargin = 0, rightMargin = 0;

            // Every Y axis gets a fixed 80 px slot; the margins and offsets below are whole
            // multiples of it.
            int yAxisWidth = 80;

            // The left margin always reserves three slots (240 px), even when the chart has fewer
            // axes.
            leftMargin = 3 * yAxisWidth;
            // The right margin holds only the axes beyond the third; for example, 5 axes give 2 *
            // 80 = 160 px and 3 or fewer give 0.
            rightMargin = Math.Max(0, chart.ViewXY.YAxes.Count - 3) * yAxisWidth;

            for (int i = 0; i < chart.ViewXY.YAxes.Count; i++)
            {
                AxisY axisY = chart.ViewXY.YAxes[i];

                if (i < 3)
                {
                    // left side
                    axisY.Alignment = AlignmentHorizontal.Left;
                    // Left axes are stacked outward from the plot edge: i = 0 gets -160, i = 1
                    // gets -80 and i = 2 gets 0, so axis 0 is outermost.
                    axisY.PositionOffset = (2 - i) * yAxisWidth * (-1);
                }
                else
                {
                    // right side
                    axisY.Alignment = AlignmentHorizontal.Left;
                    // Right-side axes keep Left alignment and are shifted across by the window
                    // width. For example, with a window 1200 px wide and 5 axes, axis 3 sits at 0
                    // + 1200 - 160 - 240 - 20 = 780 and axis 4 at 860.
                    axisY.PositionOffset = (i - 3) * yAxisWidth +
                        (int)this.ActualWidth - (int)rightMargin - (int)leftMargin - 20;
                    // Tick marks are flipped to the far side so right-hand axes draw their ticks
                    // away from the plot.
                    axisY.MinorDivTickStyle.Alignment =
                        axisY.MajorDivTickStyle.Alignment =
                        Alignment.Far;
                }
            }

            // The margins leave room for the axis slots computed above.
            chart.ViewXY.Margins = new Thickness(leftMargin, 0, rightMargin, 0);

            // An axesStyle of 0 selects Segmented; every other value selects Stacked.
            if (chartView.axesStyle == 0)
                chart.ViewXY.AxisLayout.YAxesLayout = YAxesLayout.Segmented;
            else
                chart.ViewXY.AxisLayout.YAxesLayout = YAxesLayout.Stacked;
        }
        /// <summary>
        /// TOGGLE THE LEGEND BOX LAYOUT WHEN CLICKED
        /// </summary>
        private void LegendBox_MouseClick(object sender, MouseEventArgs e)
        {
            // BeginUpdate and EndUpdate batch the layout change into a single redraw.
            chart.BeginUpdate();
            // Only the first legend box is toggled. Any layout other than Horizontal, including
            // the initial one, becomes Horizontal on the first click.
            if (chart.ViewXY.LegendBoxes[0].Layout == LegendBoxLayout.Horizontal)
                chart.ViewXY.LegendBoxes[0].Layout = LegendBoxLayout.HorizontalRowSpan;
            else
                chart.ViewXY.LegendBoxes[0].Layout = LegendBoxLayout.Horizontal;
            chart.EndUpdate();
        }
        /// <summary>
        /// CREATE LEGEND FOR THE CURRENT CHART
        /// </summary>
        private void UpdateLegend(LDData _ldData, ElvaRo.WPF.Charting.LightningChart _chart)
        {
            if (_ldData == null) return;
            var _chartView = _ldData.chartViewSettings;
            var _data = _ldData.channelList;

            if (_data == null) return;
            if (_chartView == null) return;
            if (_chart == null) return;

            double labelMaxLength = 0;

            // When the returned count exceeds one, labels get the unit's initials as a prefix so
            // that channels from different units can be told apart.
            int unitCount = FindUnitNumber(_data);

            foreach (var item in _data)
            {
                string text = "";

                if (unitCount > 1)
                    text = FindTextShort(item.unitNameUser) + " " + item.channelNameUser + " [" + item.channelUnitNameUser + "]";
                else
                    text = item.channelNameUser + " [" + item.channelUnitNameUser + "]";

                // The width estimate adds 45 px for the checkbox and colour swatch. For example,
                // "Temp [C]" (8 chars) at size 12 gives 12 * 0.6 * 8 + 45 = 102.6.
                double l = FindTextLength(text, _chartView.legendLabelsFontSize) + 45d;

                // Every field later gets this widest width, so the fields line up in columns
                // inside the wrap panel.
                if (l > labelMaxLength)
                    labelMaxLength = l;
            }

            // The plot-area rectangle gives the side margins that the inside legend must align
            // with.
            Rect rct = chart.ViewXY.GetMarginsRect(true);

            int leftMargin = (int)rct.Left;
            int rightMargin = (int)(chart.ActualWidth - rct.Right);
            int centerWidth = (int)(chart.ActualWidth - leftMargin - rightMargin);
            if (leftMargin < 0) leftMargin = 0;
            if (rightMargin < 0) rightMargin = 0;
            // Negative values from a not-yet-measured chart are clamped; a negative centre width
            // falls back to the full chart width.
            if (centerWidth < 0) centerWidth = (int)chart.ActualWidth;
          
            // All three panels are cleared, so after a rebuild at most one of them holds fields.
            // The handlers below depend on this when they pick the panel with children.
            wpLegendInside.Children.Clear();
            wpLegendOutside1.Children.Clear();
            wpLegendOutside2.Children.Clear();

            wpLegendOutside1.Visibility = System.Windows.Visibility.Collapsed;
            wpLegendOutside2.Visibility = System.Windows.Visibility.Collapsed;
            // wpLegendOutside is a field that the handlers reuse later. It points to the first
            // outer panel when DigitalViewStyle is above 1 and to the second otherwise.
            if (_ldData.chartViewSettings.DigitalViewStyle > 1) wpLegendOutside = wpLegendOutside1; else wpLegendOutside = wpLegendOutside2;
            // With the legend off, the panels are hidden and stay empty, so every legend handler
            // returns early.
            if (!_chartView.showLegend)
            {
                wpLegendOutside.Visibility = System.Windows.Visibility.Collapsed;
                wpLegendInside.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                WrapPanel ActiveLegend;
                int width;

                // Positions 0 to 2 place the legend in an outer panel sized to the window minus 20
                // px. Position 3 and above place it inside, over the plot area.
                if (_chartView.legendPosition < 3)
                {
                    wpLegendOutside.Visibility = System.Windows.Visibility.Visible;
                    wpLegendInside.Visibility = System.Windows.Visibility.Collapsed;
                    ActiveLegend = wpLegendOutside;

                    width = (int)this.ActualWidth - 20;
                }
                else
                {
                    wpLegendOutside.Visibility = System.Windows.Visibility.Collapsed;
                    wpLegendInside.Visibility = System.Windows.Visibility.Visible;
                    ActiveLegend = wpLegendInside;

                    Rect mRect = chart.ViewXY.GetMarginsRect(true);
                    int top = _chartView.axesYLabelsFontSize;

                    // The inside legend is inset to the plot area's side margins, with a top
                    // margin equal to the Y-axis label font size.
                    ActiveLegend.Margin = new Thickness(leftMargin, top, rightMargin, 0);

                    width = centerWidth;
                }

                // Positions 0/3, 1/4 and 2/5 give left, centre and right alignment. Any other
                // value leaves the panel's previous alignment.
                if (_chartView.legendPosition == 0 ||
                    _chartView.legendPosition == 3)
                    ActiveLegend.HorizontalAlignment = HorizontalAlignment.Left;

                else if (_chartView.legendPosition == 1 ||
                    _chartView.legendPosition == 4)
                    ActiveLegend.HorizontalAlignment = HorizontalAlignment.Center;

                else if (_chartView.legendPosition == 2 ||
                    _chartView.legendPosition == 5)
                    ActiveLegend.HorizontalAlignment = HorizontalAlignment.Right;

                double fWidth;

                // Up to four columns, the panel is exactly that many fields wide. Above four, it
                // tries to fit all fields in one row, capped at the available width.
                if (_chartView.legendNumberOfColumns <= 4)
                {
                    fWidth = _chartView.legendNumberOfColumns * labelMaxLength;
                }
                else
                {
                    int n = _data.Count;

                    fWidth = n * labelMaxLength + 1;

                    if (fWidth > width) fWidth = width;
                }

                // Rounds down to a whole number of fields so that each row holds an exact count.
                // For example, 12 fields of 100 px with 950 px available give 1201, then 950, then
                // 900, so 9 fields per row; the extra 1 px is dropped here too.
                fWidth = fWidth - (fWidth % labelMaxLength);

                // If the requested columns still do not fit, whole columns are dropped. For
                // example, 4 columns of 300 px in 1000 px go from 1200 to 900.
                while (fWidth > width)
                    fWidth -= labelMaxLength;

                ActiveLegend.Width = fWidth;

                if (hiddenSerieList.Count > 0)
                {
                    // Keys of channels no longer in the data are pruned, walking backwards so that
                    // RemoveAt does not skip the next entry.
                    for (int i = hiddenSerieList.Count - 1; i >= 0; i--)
                    {
                        if (!(_data.Exists(x => x.unitConnection + x.channelName == hiddenSerieList[i])))
                            hiddenSerieList.RemoveAt(i);
                    }
                }

                // The loop runs over the chart's series but reads _data[i], so _data needs at
                // least as many entries as there are series, in the same order.
                for (int i = 0; i < chart.ViewXY.PointLineSeries.Count; i++)
                {
                    LegendField lf = new LegendField();

                    if (unitCount > 1)
                        lf.lblSerieName.Content = FindTextShort(_data[i].unitNameUser) + ": " + _data[i].channelNameUser + " [" + _data[i].channelUnitNameUser + "]";
                    else
                        lf.lblSerieName.Content = _data[i].channelNameUser + " [" + _data[i].channelUnitNameUser + "]";

                    // This key is the one hiddenSerieList and all the handlers below match on.
                    lf.Tag = _data[i].unitConnection + _data[i].channelName;
                    lf.lblSerieName.Foreground = new SolidColorBrush(_chartView.legendLabelsColor);
                    lf.lblSerieName.FontSize = _chartView.legendLabelsFontSize;
                    // The swatch copies the series' current line colour.
                    lf.rctSerieColor.Fill = new SolidColorBrush(chart.ViewXY.PointLineSeries[i].LineStyle.Color);

                    lf.lblSerieName.MouseEnter += legendField_SerieNameMouseEnter;
                    lf.lblSerieName.MouseLeave += legendField_SerieNameMouseLeave;
                    lf.lblSerieName.MouseLeftButtonDown += tbSerieName_MouseLeftButtonDown;

                    // Reapplies the remembered hidden state to both the checkbox and the series.
                    if (hiddenSerieList.Exists(x => x == (string)lf.Tag))
                    {
                        lf.cbShowSerie.IsChecked = false;
                        chart.ViewXY.PointLineSeries[i].Visible = false;
                    }
                    else
                    {
                        lf.cbShowSerie.IsChecked = true;
                        chart.ViewXY.PointLineSeries[i].Visible = true;
                    }

                    // The Checked and Unchecked handlers are attached only after IsChecked has
                    // been set, so restoring the state above does not fire ShowOrHideSerie.
                    lf.cbShowSerie.Checked += cbShowSerie_Changed;
                    lf.cbShowSerie.Unchecked += cbShowSerie_Changed;

                    lf.rctSerieColor.MouseLeftButtonDown += rctSerieColor_MouseLeftButtonDown;
                    lf.rctSerieColor.TouchDown += rctSerieColor_TouchDown;

                    // One pixel less than the column width keeps n fields within the n *
                    // labelMaxLength panel width. The height scales with the font; for example,
                    // size 12 gives 12 * 1.3 + 10 = 25.6.
                    lf.Width = labelMaxLength - 1d;
                    ActiveLegend.Children.Add(lf);
                    lf.Height = _chartView.legendLabelsFontSize * 1.3d + 10;
                }
            }
        }
        /// <summary>
        /// FIND TEXT SHORT
        /// </summary>
        public static string FindTextShort(string text)
        { 
            // Builds initials: the first character of the text and each character after a space,
            // each followed by a dot, then uppercased. For example, "north pump" gives "N.P." and
            // an empty string gives "".
            string resultText = "";

            bool isFirst = true;

            for(int i = 0; i < text.Length; i++)
            {
                char c = text[i];

                if (isFirst)
                {
                    resultText += c.ToString() + ".";
                    isFirst = false;
                }

                // A space right after another space is itself taken as an initial; for example, "a
                // b" gives "A. .B.".
                if (c == ' ')
                {
                    isFirst = true;
                }
            }

            resultText = resultText.ToUpper();

            return resultText;
        }
        /// <summary>
        /// FIND TEXT LENGTH
        /// </summary>
        private double FindTextLength(string text, int fontSize)
        {
            // Estimates the width instead of measuring it: 0.6 of the font size per character. For
            // example, 10 characters at size 14 give 84 px.
            return fontSize * 0.6 * text.Length;
        }
        private void rctSerieColor_TouchDown(object sender, TouchEventArgs e)
        {
            // Touch and mouse take the same guards and share ChangeSeriesColor.
            if (chart == null) return;
            if (ldData.channelList == null) return;
            if (ldData.chartViewSettings == null) return;
            ChangeSeriesColor(sender);
        }
        private void rctSerieColor_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (chart == null) return;
            if (ldData.channelList == null) return;
            if (ldData.chartViewSettings == null) return;
            ChangeSeriesColor(sender);
         }
        /// <summary>
        /// CHANGE THE SERIES COLOR; COMMON FUNCTION
        /// </summary>
        private void ChangeSeriesColor(object sender)
        {
            // With no fields built, which is the case when the legend is off, there is nothing to
            // match.
            if (wpLegendInside.Children.Count == 0 && wpLegendOutside.Children.Count == 0) return;

            WrapPanel ActiveLegend;
            // Relies on UpdateLegend filling at most one panel: the inside panel if it has
            // children, otherwise the current outer one.
            if (wpLegendInside.Children.Count > 0) ActiveLegend = wpLegendInside; else ActiveLegend = wpLegendOutside;

            foreach (var a in ActiveLegend.Children)
            {
                if (a is LegendField)
                {
                    LegendField l = a as LegendField;

                    // The clicked swatch identifies the field; its key then gives the channel
                    // index.
                    if (l.rctSerieColor == sender)
                    {
                        for (int i = 0; i < ldData.channelList.Count; i++)
                        {
                            if ((string)l.Tag == ldData.channelList[i].unitConnection + ldData.channelList[i].channelName)
                            {
                                // A Windows Forms colour dialog is shown modally. Its
                                // System.Drawing colour is converted to a WPF Color with the same
                                // ARGB channels.
                                System.Windows.Forms.ColorDialog dlg = new System.Windows.Forms.ColorDialog();

                                if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                                {
                                    Color color = Color.FromArgb(dlg.Color.A, dlg.Color.R, dlg.Color.G, dlg.Color.B);
                                    SolidColorBrush cb = new SolidColorBrush(color);
                                    l.rctSerieColor.Fill = cb;

                                    // The colour is stored in the view settings at the channel
                                    // index, so that UpdateChart redraws the series with it.
                                    ldData.chartViewSettings.series[i].lineColor = cb.Color;

                                    UpdateChart(ldData, true);
                                }
                                // Returns whether the dialog was accepted or cancelled, so each
                                // click opens at most one dialog.
                                return;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// HIDE OR SHOW THE SELECTED SERIES FROM THE CHART; COMMON FUNCTION
        /// </summary>
        private void cbShowSerie_Changed(object sender, RoutedEventArgs e)
        {
            // Runs for both Checked and Unchecked, after the checkbox already holds its new state.
            ShowOrHideSerie(sender);
        }
        /// <summary>
        /// HIDE OR SHOW THE SELECTED SERIES FROM THE CHART; COMMON FUNCTION
        /// </summary>
        private void tbSerieName_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Clicking the name label toggles the series, as clicking the checkbox does.
            ShowOrHideSerie(sender);
        }
        /// <summary>
        /// HIDE OR SHOW THE SELECTED SERIES FROM THE CHART; COMMON FUNCTION
        /// </summary>
        private void ShowOrHideSerie(object sender)
        {
            if (chart == null) return;
            if (ldData.channelList == null) return;
            if (wpLegendInside.Children.Count == 0 && wpLegendOutside.Children.Count == 0) return;

            WrapPanel ActiveLegend;
            if (wpLegendInside.Children.Count > 0) ActiveLegend = wpLegendInside; else ActiveLegend = wpLegendOutside;

            foreach (var a in ActiveLegend.Children)
            {
                if (a is LegendField)
                {
                    LegendField l = a as LegendField;

                    // Accepts the label, the checkbox, or any sender whose ToString equals the
                    // field's key, which lets a caller pass the key string itself.
                    if ((l.lblSerieName == sender) || (l.cbShowSerie == sender) || ((string)l.Tag == sender.ToString()))
                    {
                        for (int i=0;i<ldData.channelList.Count;i++)
                        {
                            if ((string)l.Tag == ldData.channelList[i].unitConnection + ldData.channelList[i].channelName)
                            {
                                // For a label or key sender, the checkbox is flipped here. Setting
                                // IsChecked raises the Checked or Unchecked handler attached in
                                // UpdateLegend, which calls this method again with the checkbox as
                                // sender.
                                if ((l.lblSerieName == sender) || ((string)l.Tag == sender.ToString()))
                                {
                                    l.cbShowSerie.IsChecked = !l.cbShowSerie.IsChecked;
                                }

                                // For a checkbox sender the state has already changed, so the
                                // series simply follows the checkbox.
                                chart.ViewXY.PointLineSeries[i].Visible = (bool)l.cbShowSerie.IsChecked;

                                // Keeps hiddenSerieList in step, with no duplicate keys, so that
                                // the next UpdateLegend restores the same visibility.
                                if ((bool)l.cbShowSerie.IsChecked)
                                {
                                    int index = hiddenSerieList.FindIndex(x => x == (ldData.channelList[i].unitConnection 
                                                                                        + ldData.channelList[i].channelName));
                                    if (index != -1)
                                    {
                                        hiddenSerieList.RemoveAt(index);
                                    }
                                }
                                else
                                {
                                    if (!hiddenSerieList.Exists(x => x == (ldData.channelList[i].unitConnection 
                                                                                        + ldData.channelList[i].channelName)))
                                        hiddenSerieList.Add(ldData.channelList[i].unitConnection 
                                                                                        + ldData.channelList[i].channelName);
                                }

                                // The chart is redrawn, then alarm lines are refreshed for the new
                                // set of visible series.
                                UpdateChart(ldData, false);

                                AddOrRefreshAlarmsLines();

                                return;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// HIDE OR SHOW THE SELECTED SERIES FROM THE CHART
        /// </summary>
        private void ShowOrHideSerieFromValueBox(object sender)
        {
            // Acts only in chart view mode; in other modes clicks on a value box change nothing.
            if (dataViewerOption != Constants.CHARTVIEW) return;
            if (chart == null) return;
            if (ldData.channelList == null) return;

            // The value box carries the same unitConnection + channelName key as a legend field.
            ucValueBox l = sender as ucValueBox;
            for (int i = 0; i < ldData.channelList.Count; i++)
            {
                if ((string)l.Tag == ldData.channelList[i].unitConnection + ldData.channelList[i].channelName)
                {
                    // Toggles the series itself, then records the result in hiddenSerieList as
                    // ShowOrHideSerie does.
                    chart.ViewXY.PointLineSeries[i].Visible = !chart.ViewXY.PointLineSeries[i].Visible;

                    if (chart.ViewXY.PointLineSeries[i].Visible)
                    {
                        int index = hiddenSerieList.FindIndex(x => x == (ldData.channelList[i].unitConnection 
                                                                                + ldData.channelList[i].channelName));
                        if (index != -1)
                        {
                            hiddenSerieList.RemoveAt(index);
                        }
                    }
                    else
                    {
                        if (!hiddenSerieList.Exists(x => x == (ldData.channelList[i].unitConnection + ldData.channelList[i].channelName)))
                            hiddenSerieList.Add(ldData.channelList[i].unitConnection + ldData.channelList[i].channelName);
                    }

                    // Redraws the chart and refreshes the alarm lines, in the same order as
                    // ShowOrHideSerie.
                    UpdateChart(ldData,false);

                    AddOrRefreshAlarmsLines();

                    return;
                }
            }
        }
        /// <summary>
        /// CHANGE THE SERIES APPEARANCE WHEN HIGHLIGHTED
        /// </summary>
        private void legendField_SerieNameMouseEnter(object sender, MouseEventArgs e)
        {
            if (chart == null) return;
            if (ldData.channelList == null) return;

            Label l = sender as Label;
            // The label turns bold before the panel check, so the bold text appears even if no
            // series is matched.
            l.FontWeight = FontWeights.ExtraBold;

            if (wpLegendInside.Children.Count == 0 && wpLegendOutside.Children.Count == 0) return;

            WrapPanel ActiveLegend;
            if (wpLegendInside.Children.Count > 0) ActiveLegend = wpLegendInside; else ActiveLegend = wpLegendOutside;

            foreach (var a in ActiveLegend.Children)
            {
                if (a is LegendField)
                {
                    LegendField lf = a as LegendField;
                    if (lf.lblSerieName == sender)
                    {
                        for (int i = 0; i < ldData.channelList.Count; i++)
                        {
                            if ((string)lf.Tag == ldData.channelList[i].unitConnection + ldData.channelList[i].channelName)
                            {
                                // Highlights the series at the channel index matching the hovered
                                // field's key.
                                chart.ViewXY.PointLineSeries[i].SetHighlight();
                                return;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// VANISH THE SERIES APPEARANCE WHEN NON HIGHLIGHTED
        /// </summary>
        private void legendField_SerieNameMouseLeave(object sender, MouseEventArgs e)
        {
            if (chart == null) return;
            if (ldData.channelList == null) return;

            Label l = sender as Label;
            // Restores the normal weight set on entry.
            l.FontWeight = FontWeights.Normal;

            if (wpLegendInside.Children.Count == 0 && wpLegendOutside.Children.Count == 0) return;

            WrapPanel ActiveLegend;
            if (wpLegendInside.Children.Count > 0) ActiveLegend = wpLegendInside; else ActiveLegend = wpLegendOutside;

            foreach (var a in ActiveLegend.Children)
            {
                if (a is LegendField)
                {
                    LegendField lf = a as LegendField;
                    if (lf.lblSerieName == sender)
                    {
                        for (int i = 0; i < ldData.channelList.Count; i++)
                        {
                            if ((string)lf.Tag == ldData.channelList[i].unitConnection + ldData.channelList[i].channelName)
                            {
                                // Removes the highlight set by legendField_SerieNameMouseEnter
                                // from the same series.
                                chart.ViewXY.PointLineSeries[i].RemoveHighlight();
                                return;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// TITLE POSITION
        /// </summary>
        private ChartTitleAlignment TitlePosition(int i)
        {
            // Value 7 has no case of its own and, like any value above 11, falls through to
            // BottomLeft.
            if (i == 0) return ChartTitleAlignment.TopLeft;
            else if (i == 1) return ChartTitleAlignment.TopCenter;
            else if (i == 2) return ChartTitleAlignment.TopRight;
            else if (i == 3) return ChartTitleAlignment.BottomLeft;
            else if (i == 4) return ChartTitleAlignment.BottomCenter;
            else if (i == 5) return ChartTitleAlignment.BottomRight;
            else if (i == 6) return ChartTitleAlignment.MiddleRight;
            else if (i == 8) return ChartTitleAlignment.TopCenter;
            else if (i == 9) return ChartTitleAlignment.TopRight;
            else if (i == 10) return ChartTitleAlignment.BottomRight;
            else if (i == 11) return ChartTitleAlignment.BottomCenter;
            else return ChartTitleAlignment.BottomLeft;
        }
        /// <summary>
        /// LEGEND LAYOUT
        /// </summary>
        private LegendBoxLayout LegendLayout(int i)
        {
            // Value 1 and any value not listed give Horizontal.
            if (i == 0) return LegendBoxLayout.Automatic;
            else if (i == 2) return LegendBoxLayout.Vertical;
            else if (i == 3) return LegendBoxLayout.HorizontalRowSpan;
            else return LegendBoxLayout.Horizontal;
        }
        /// <summary>
        /// LEGEND POSITION
        /// </summary>
        private LegendBoxPosition LegendPosition(int i)
        {
            // Value 5 has no case of its own and, like any unlisted value, gives
            // GraphBottomCenter.
            if (i == 0) return LegendBoxPosition.GraphTopLeft;
            else if (i == 1) return LegendBoxPosition.GraphTopCenter;
            else if (i == 2) return LegendBoxPosition.GraphTopRight;
            else if (i == 3) return LegendBoxPosition.GraphBottomLeft;
            else if (i == 4) return LegendBoxPosition.GraphBottomCenter;
            else if (i == 6) return LegendBoxPosition.GraphBottomRight;
            else if (i == 7) return LegendBoxPosition.GraphTopCenter;
            else return LegendBoxPosition.GraphBottomCenter;
        }
     }
 }
