/*
 * Handles mouse and view events for the XY chart in the main window. Mouse moves find the visible
 * series whose curve is nearest the cursor and show a value box and a cross marker at that series'
 * nearest data point. Zoom and pan requests are vetted by pixel size and a settings flag. A drag
 * rectangle is then used for plain zooming, for marking a filter region, or for switching the X
 * axis to duration or logarithmic mode. Right-button handlers share the zoomedFlag,
 * filterRegionIsReady and rectangleFunction fields to decide whether to open the context menu or
 * the filtering dialog.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Threading;
using dmslib;
using dct;
using System.Diagnostics;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;

namespace DataViewer
{
    public partial class MainWindow
    {
        #region Mouse Data Effect -----
        /// <summary>
        /// Shows the value tooltip only while no mouse button is held, so dragging a zoom or pan
        /// rectangle never shows it.
        /// </summary>
        private void chart_MouseMove(object sender, MouseEventArgs e)
        {
            if (chart == null)
            {
                return;
            }
            if (!ldData.chartViewSettings.showValueAtMouseCoords)
            {
                return;
            }
            if (Mouse.RightButton == MouseButtonState.Pressed)
            {
                return;
            }
            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                return;
            }

            // Positions come from the canvas, so the tooltip and cross controls placed on it below
            // share the same coordinate space as the mouse.
            System.Windows.Point mousePosition = Mouse.GetPosition(canvas);

            // Leaving the plot area hides both overlays, so they never stay stuck at the last
            // point inside.
            if (!chart.ViewXY.IsPositionOverGraphArea((int)mousePosition.X, (int)mousePosition.Y))
            {
                ucTimeAndValueBox.Visibility = Visibility.Hidden;

                ucCrossPointTimeAndValue.Visibility = Visibility.Hidden;

                return;
            }

            System.Windows.Rect rectangle = chart.ViewXY.GetMarginsRect(true);

            float difference = -1;
            double theNearestPointValueX = -1;
            double theNearestPointValueY = -1;

            int index = -1;

            // The returned difference is the vertical pixel distance from the cursor to the chosen
            // curve, and -1 means no visible series could be solved at this X.
            int selectedSerie = GetTheNearestSerie((float)mousePosition.X, (float)mousePosition.Y, out difference, out theNearestPointValueX, out theNearestPointValueY, out index);

            if (selectedSerie != -1)
            {
                // A series counts only when the cursor is within one fiftieth of the chart height,
                // e.g. a 500 pixel tall chart accepts at most 10 pixels.
                if (difference > chart.ActualHeight / 50)
                {
                    selectedSerie = -1;
                }
            }

            if (selectedSerie != -1 && chart.ViewXY.PointLineSeries[selectedSerie].Visible)
            {
                // The box sits 15 pixels right of the cursor unless it would cross the plot's
                // right margin, in which case it is placed left of the cursor. With mouse X 900,
                // box width 120 and right edge 1000, 900+15+120 is not below 1000, so the left
                // edge becomes 780.
                if (mousePosition.X + 15 + ucTimeAndValueBox.ActualWidth < rectangle.Right)
                    Canvas.SetLeft(ucTimeAndValueBox, mousePosition.X + 15);
                else
                    Canvas.SetLeft(ucTimeAndValueBox, mousePosition.X - ucTimeAndValueBox.ActualWidth);

                if (mousePosition.Y + 15 + ucTimeAndValueBox.ActualHeight < rectangle.Bottom)
                    Canvas.SetTop(ucTimeAndValueBox, mousePosition.Y + 15);
                else
                    Canvas.SetTop(ucTimeAndValueBox, mousePosition.Y - ucTimeAndValueBox.ActualHeight);

                // When GetXAxisFormat supplies a format, the X value is shown as a date and time
                // in the invariant culture; otherwise it is truncated to an integer.
                if (GetXAxisFormat(ldData.chartViewSettings, out string format))
                    ucTimeAndValueBox.lblTime.Content = chart.ViewXY.XAxes[0].AxisValueToDateTime(theNearestPointValueX).ToString(format, System.Globalization.CultureInfo.InvariantCulture);
                else
                    ucTimeAndValueBox.lblTime.Content = (int)theNearestPointValueX;

                ucTimeAndValueBox.lblValue.Content = ConvertDouble.ToString(theNearestPointValueY, 4);

                // The unit is the title of the series' own Y axis with square brackets removed, so
                // "[mV]" is shown as "mV".
                ucTimeAndValueBox.lblUnit.Content = chart.ViewXY.YAxes[chart.ViewXY.PointLineSeries[selectedSerie].AssignYAxisIndex].Title.Text.Replace("[", "").Replace("]", "");

                ucTimeAndValueBox.Visibility = Visibility.Visible;

                double crossSize = 12;

                // Subtracting half of crossSize centres the 12 pixel cross marker on the data
                // point.
                Canvas.SetLeft(ucCrossPointTimeAndValue, chart.ViewXY.XAxes[0].ValueToCoord(theNearestPointValueX, true) - crossSize / 2);

                Canvas.SetTop(ucCrossPointTimeAndValue, chart.ViewXY.YAxes[chart.ViewXY.PointLineSeries[selectedSerie].AssignYAxisIndex].ValueToCoord(theNearestPointValueY, true) - crossSize / 2);

                // A colorTheme of 0 gives the box a black background with white text; any other
                // value gives the reverse.
                if (ldData.colorTheme == 0)
                {
                    ucTimeAndValueBox.Background = System.Windows.Media.Brushes.Black;

                    ucTimeAndValueBox.SetForeground(System.Windows.Media.Brushes.White);
                }
                else
                {
                    ucTimeAndValueBox.Background = System.Windows.Media.Brushes.White;

                    ucTimeAndValueBox.SetForeground(System.Windows.Media.Brushes.Black);
                }

                ucCrossPointTimeAndValue.SetColor(new SolidColorBrush(chart.ViewXY.PointLineSeries[selectedSerie].LineStyle.Color));

                ucCrossPointTimeAndValue.Visibility = Visibility.Visible;
            }
            else
            {
                ucTimeAndValueBox.Visibility = Visibility.Hidden;

                ucCrossPointTimeAndValue.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Uses the vertical pixel distance between the mouse and each visible series' curve,
        /// solved at the mouse X on the first X axis. The series with the smallest distance wins,
        /// and for it the library finds the nearest real data point, whose X, Y and index are
        /// returned. All out values stay -1 when no series can be solved.
        /// </summary>
        private int GetTheNearestSerie(float coordX, float coordY, out float difference, out double theNearestPointValueX, out double theNearestPointValueY, out int index)
        {
            int selectedSerie = -1;

            difference = -1;

            theNearestPointValueX = -1;
            theNearestPointValueY = -1;

            index = -1;

            for (int i = 0; i < chart.ViewXY.PointLineSeries.Count; i++)
            {
                if (chart.ViewXY.PointLineSeries[i].Visible)
                {
                    float difference_i = -1;
                    if (chart.ViewXY.XAxes[0].CoordToValue((int)coordX, out double theNearestPointValueX0, true, true))
                    {

                        LineSeriesValueSolveResult valueSolveResult = chart.ViewXY.PointLineSeries[i].SolveYValueAtXValue(theNearestPointValueX0);

                        if (valueSolveResult.SolveStatus == LineSeriesSolveStatus.Ok)
                        {
                            // The solve can return a Y range at this X, so its midpoint is used.
                            // It is converted to a pixel on the Y axis this series is assigned to,
                            // because series may use different Y axes.
                            difference_i = chart.ViewXY.YAxes[chart.ViewXY.PointLineSeries[i].AssignYAxisIndex].ValueToCoord((valueSolveResult.YMax + valueSolveResult.YMin) / 2, true);

                            float difference0 = GetDefference(coordY, difference_i);

                            // The -1 sentinel takes the first solved series; later ones replace it
                            // only when strictly closer, so on a tie the lower index is kept.
                            if (difference == -1 || difference0 < difference)
                            {
                                difference = difference0;

                                selectedSerie = i;

                                chart.ViewXY.PointLineSeries[i].SolveNearestDataPointByCoord((int)coordX, (int)difference_i, out theNearestPointValueX, out theNearestPointValueY, out index);
                            }
                        }
                    }
                }
            }

            return selectedSerie;
        }

        /// <summary>
        /// Returns the absolute difference, so the result is never negative and never collides with
        /// the -1 sentinel.
        /// </summary>
        private float GetDefference(float Y0, float Y1)
        {
            if (Y0 > Y1) return Y0 - Y1;
            else return Y1 - Y0;
        }
        #endregion

        #region Events -----
        private void chart_Initialized(object sender, EventArgs e)
        {
        }

        private void chart_Loaded(object sender, RoutedEventArgs e)
        {
            Process currentProcess = Process.GetCurrentProcess();

            // The load notice, made of NP_CHARTVIEW_LOADED followed by this process id, goes out
            // only when a settings file path is set.
            if (!String.IsNullOrEmpty(currentSettingsFilepath))
            {
                NamedPipe_SendToDMS(Constants.NP_CHARTVIEW_LOADED + currentProcess.Id.ToString());
            }

            UpdateLegend(ldData, chart);
        }

        private void ViewXY_BeforePanning(object sender, ElvaRo.WPF.Charting.Views.ViewXY.BeforePanningXYEventArgs e)
        {
            rescalingMode = RescalingMode.None;

            // With axesStyle 1 every pan is cancelled.
            if (ldData.chartViewSettings.axesStyle == 1) e.Cancel = true;
        }

        private void ViewXY_BeforeZooming(object sender, ElvaRo.WPF.Charting.Views.ViewXY.BeforeZoomingXYEventArgs e)
        {
            // Holding left Ctrl keeps the current rescalingMode through a zoom; otherwise it is
            // reset.
            if (!Keyboard.IsKeyDown(Key.LeftCtrl)) rescalingMode = RescalingMode.None;

            foreach (RangeChangeInfo rangeChangeInfo in e.YRanges)
            {
                // A range collapsed to one value is refused outright.
                if (rangeChangeInfo.NewMin == rangeChangeInfo.NewMax)
                {
                    e.Cancel = true;

                    return;
                }

                AxisY axisY = null;

                // The event's axis is matched to a chart Y axis by Tag, so the pixel sizes below
                // use that axis's own scale.
                foreach (AxisY y in chart.ViewXY.YAxes)
                {
                    if (y.Tag == rangeChangeInfo.Axis.Tag)
                    {
                        axisY = y;

                        break;
                    }
                }

                if (axisY != null)
                {
                    // Screen Y grows downward, so the sign depends on which value is larger; the
                    // length is flipped to keep it positive.
                    double newYLength = axisY.ValueToCoord(rangeChangeInfo.NewMin, true) - axisY.ValueToCoord(rangeChangeInfo.NewMax, true);

                    if (newYLength < 0) newYLength = axisY.ValueToCoord(rangeChangeInfo.NewMax, true) - axisY.ValueToCoord(rangeChangeInfo.NewMin, true);

                    double oldYLength = axisY.ValueToCoord(rangeChangeInfo.OldMin, true) - axisY.ValueToCoord(rangeChangeInfo.OldMax, true);

                    if (oldYLength < 0) oldYLength = axisY.ValueToCoord(rangeChangeInfo.OldMax, true) - axisY.ValueToCoord(rangeChangeInfo.OldMin, true);

                    // The zoom is refused when the new span in pixels is smaller than
                    // EVENTS_ANN_START_POS times the old span.
                    if (newYLength < EVENTS_ANN_START_POS * oldYLength)
                    {
                        e.Cancel = true;

                        return;
                    }
                }
            }

            foreach (RangeChangeInfo rangeChangeInfo in e.XRanges)
            {
                if (rangeChangeInfo.NewMin == rangeChangeInfo.NewMax)
                {
                    e.Cancel = true;

                    return;
                }

                // X pixel lengths are taken as max minus min, with the same EVENTS_ANN_START_POS
                // limit as for the Y axes.
                double newYLength = chart.ViewXY.XAxes[0].ValueToCoord(rangeChangeInfo.NewMax, true) - chart.ViewXY.XAxes[0].ValueToCoord(rangeChangeInfo.NewMin, true);

                double oldYLength = chart.ViewXY.XAxes[0].ValueToCoord(rangeChangeInfo.OldMax, true) - chart.ViewXY.XAxes[0].ValueToCoord(rangeChangeInfo.OldMin, true);

                if (newYLength < EVENTS_ANN_START_POS * oldYLength)
                {
                    e.Cancel = true;

                    return;
                }
            }

            if (ldData.chartViewSettings.axesStyle == 1) e.Cancel = true;

            rectangleFunction = defaultRectangleFunction;

            // The keys are checked in this order and each overrides the previous one, so holding Z
            // and L together selects log mode.
            if (Keyboard.IsKeyDown(Key.Z)) rectangleFunction = MouseRectangleFunctions.Zooming;
            if (Keyboard.IsKeyDown(Key.F)) rectangleFunction = MouseRectangleFunctions.Filtering;
            if (Keyboard.IsKeyDown(Key.D)) rectangleFunction = MouseRectangleFunctions.ShowInDurationMode;
            if (Keyboard.IsKeyDown(Key.L)) rectangleFunction = MouseRectangleFunctions.ShowInLogMode;

            if (rectangleFunction == MouseRectangleFunctions.Zooming)
            {
            }
            else if (rectangleFunction == MouseRectangleFunctions.Filtering)
            {
                // A wheel zoom leaves before cancelling, so it zooms normally and skips the
                // zoomedFlag and filter steps at the end.
                if (e.ByWheel) return;

                int i = 0;

                bool isReady = false;

                double top = -1;
                double left = -1;
                double height = -1;
                double width = -1;

                // Scans the Y ranges in order until one yields a rectangle with positive top,
                // left, height and width. It spans the selected X interval and the Y axis's
                // current full extent.
                while (!isReady && i < e.YRanges.Count)
                {
                    top = chart.ViewXY.YAxes[i].ValueToCoord(e.YRanges[i].OldMax, true);
                    left = chart.ViewXY.XAxes[0].ValueToCoord(e.XRanges[0].NewMin, true);
                    height = chart.ViewXY.YAxes[i].ValueToCoord(e.YRanges[i].OldMin, true) - chart.ViewXY.YAxes[i].ValueToCoord(e.YRanges[i].OldMax, true);
                    width = chart.ViewXY.XAxes[0].ValueToCoord(e.XRanges[0].NewMax, true) - chart.ViewXY.XAxes[0].ValueToCoord(e.XRanges[0].NewMin, true);

                    if (top > 0 && left > 0 && height > 0 && width > 0)
                        isReady = true;

                    i++;
                }

                if (isReady)
                {
                    // The ranges are stored so WindowAndChart_MouseRightButtonUp can pass them to
                    // the filtering dialog.
                    filterRegionIsReady = true;
                    Canvas.SetTop(rctFilterRegion, top);
                    Canvas.SetLeft(rctFilterRegion, left);
                    rctFilterRegion.Height = height;
                    rctFilterRegion.Width = width;
                    rectangleRangesX = e.XRanges;
                    rectangleRangesY = e.YRanges;
                }

                // In filtering mode the rectangle only marks a region and the view is never
                // zoomed.
                e.Cancel = true;
            }
            else if (rectangleFunction == MouseRectangleFunctions.ShowInDurationMode)
            {
                if (e.ByWheel) return;

                ldData.chartViewSettings.axisX.durationMode = true;

                double scaleRangeMax = 1;

                // The new start is measured from the current X minimum. With XMin 10 and a
                // selection from 25 to 40, the offset is 15 and the range is 15. A selection from
                // 5 to 40 gives offset 0 and range 30.
                if (e.XRanges[0].NewMin > currentAxesState.XMin)
                {
                    ldData.chartViewSettings.axisX.startPointOffset = e.XRanges[0].NewMin - currentAxesState.XMin;

                    scaleRangeMax = e.XRanges[0].NewMax - e.XRanges[0].NewMin;
                }
                else
                {
                    ldData.chartViewSettings.axisX.startPointOffset = 0;

                    scaleRangeMax = e.XRanges[0].NewMax - currentAxesState.XMin;
                }

                ldData.chartViewSettings.axisX.startPoint = true;

                ldData.chartViewSettings.axisX.axisXAutoScaling = false;

                ldData.chartViewSettings.axisX.scaleRangeMin = 0;
                ldData.chartViewSettings.axisX.scaleRangeMax = scaleRangeMax;

                // The chart is rebuilt from the changed settings instead of being zoomed directly.
                RunChartView(ldData);
            }
            else if (rectangleFunction == MouseRectangleFunctions.ShowInLogMode)
            {
                if (e.ByWheel) return;

                // Selections reaching below zero are ignored, since they cannot be shown on a
                // logarithmic scale.
                if (e.XRanges[0].NewMin < 0 || e.XRanges[0].NewMax < 0)
                    return;

                ldData.chartViewSettings.axisX.durationMode = true;

                double scaleRangeMax = 1;

                if (e.XRanges[0].NewMin > currentAxesState.XMin)
                {
                    ldData.chartViewSettings.axisX.startPointOffset = e.XRanges[0].NewMin - currentAxesState.XMin;

                    scaleRangeMax = e.XRanges[0].NewMax - e.XRanges[0].NewMin;
                }
                else
                {
                    ldData.chartViewSettings.axisX.startPointOffset = 0;

                    scaleRangeMax = e.XRanges[0].NewMax - currentAxesState.XMin;
                }

                ldData.chartViewSettings.axisX.startPoint = true;

                ldData.chartViewSettings.axisX.axisXAutoScaling = false;

                ldData.chartViewSettings.axisX.scaleRangeMin = 0;
                ldData.chartViewSettings.axisX.scaleRangeMax = scaleRangeMax;

                ldData.chartViewSettings.axisX.logarithmicScale = true;

                // Log mode applies to every configured axis entry, not just X.
                foreach (AxisSettingsType axis in ldData.chartViewSettings.axes)
                    axis.logarithmicScale = true;

                RunChartView(ldData);
            }

            // Marks that a zoom gesture happened, so Chart_MouseButtonUp does not also open the
            // context menu.
            zoomedFlag = true;

            WindowAndChart_MouseRightButtonUp();
        }

        private void ViewXY_Zoomed(object sender, ElvaRo.WPF.Charting.Views.ViewXY.ZoomedXYEventArgs e)
        {
        }

        private void Chart_MouseButtonUp(object sender, MouseButtonEventArgs e)
        {
            System.Windows.Point mousePosition = Mouse.GetPosition(chart);

            // The context menu opens only when the right button is released at exactly the press
            // position and no zoom started since the press.
            if (e.ChangedButton == MouseButton.Right && rightClickMousePosition.X == mousePosition.X && rightClickMousePosition.Y == mousePosition.Y && !zoomedFlag)
            {
                WindowAndChart_MouseRightButtonUp();

                cmMenu.PlacementTarget = chart;
                cmMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.MousePoint;
                cmMenu.IsOpen = true;
            }
        }

        private void Chart_MouseButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The press position is recorded for every button, but only the right button resets
            // the rescaling and zoom state.
            rightClickMousePosition = Mouse.GetPosition(chart);

            if (e.ChangedButton == MouseButton.Right)
            {
                WindowAndChart_MouseRightButtonDown();
            }
        }

        private void Window_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            WindowAndChart_MouseRightButtonUp();
        }

        private void Window_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            WindowAndChart_MouseRightButtonDown();
        }

        private void WindowAndChart_MouseRightButtonDown()
        {
            // Clearing zoomedFlag at each right press lets the next release open the menu unless a
            // zoom intervenes.
            rescalingMode = RescalingMode.None;

            zoomedFlag = false;
        }

        private void WindowAndChart_MouseRightButtonUp()
        {
            // Nothing happens unless at least one visible series has two or more points.
            bool isReady = false;

            for (int i = 0; i < chart.ViewXY.PointLineSeries.Count; i++)
            {
                if (chart.ViewXY.PointLineSeries[i].Visible && chart.ViewXY.PointLineSeries[i].PointCount > 1)
                {
                    isReady = true;
                }
            }

            if (!isReady) return;

            // The filtering dialog opens only for a prepared filter region while filtering mode is
            // active and the chart has no bands; any other case drops the prepared region.
            if (filterRegionIsReady && rectangleFunction == MouseRectangleFunctions.Filtering && chart.ViewXY.Bands.Count == 0)
            {
                // lockContextMenu stays set until df_Closed clears it.
                lockContextMenu = true;

                DataFiltering datafilter = new DataFiltering(chart, rectangleRangesX, rectangleRangesY, ldData.channelList, dictionary, mainData);

                datafilter.Owner = this;

                datafilter.Closed += df_Closed;

                datafilter.Show();
            }
            else
                filterRegionIsReady = false;
            
        }

        private void df_Closed(object sender, EventArgs e)
        {
            // Setting Topmost and clearing it again after a 100 ms pause on the UI thread brings
            // this window to the front once the dialog is gone.
            Topmost = true;

            rescalingMode = RescalingMode.None;

            lockContextMenu = false;

            filterRegionIsReady = false;

            Thread.Sleep(100);

            Topmost = false;
        }

        /// <summary>
        /// In these handlers only None is assigned, on right-button presses, pans and zooms without
        /// left Ctrl.
        /// </summary>
        private enum RescalingMode
        {
            None,
            Off,
            OnlyVisibleChannels,
            AllChannels,
            InFunction,
            All,
            OnlyX,
            OnlyY,
            XAndSelectedY
        }

        private enum MouseRectangleFunctions
        {
            Zooming,
            Filtering,
            ShowInDurationMode,
            ShowInLogMode
        }
        #endregion

        /// <summary>
        /// Counts runs of consecutive channels sharing one unitConnection, not distinct values. For
        /// "A", "A", "B", "A" it returns 3, and an empty list gives 0. A first channel whose
        /// unitConnection is empty matches the starting value and adds nothing.
        /// </summary>
        private int FindUnitNumber(List<ChannelViewType> channels)
        {
            string line_b = "";
            int n = 0;

            foreach (ChannelViewType ch in channels)
            {
                if (ch.unitConnection != line_b)
                    n++;

                line_b = ch.unitConnection;
            }

            return n;
        }
    }
}
