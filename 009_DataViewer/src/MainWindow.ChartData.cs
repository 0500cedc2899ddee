/*
 * Streams logged channel data from a database into the chart and keeps its axes scaled.
 * ChartStartGettingData starts a background loop that polls the newest record id of each channel
 * and reads batches of points. It passes each batch to the UI thread, where the points are added
 * to the series and the per-channel and per-axis minimum and maximum values in currentAxesState
 * grow before RescaleAxes runs. The rescalingMode field is shared state: it is set to InFunction
 * around programmatic zooms and to All to ask for a full rescale. ClearChartAndData resets
 * startIds and the min/max state whenever the view, the connection or the data availability
 * changes. The conversion helpers shift axis values by an offset that is non-zero only in duration
 * mode, and the query builders produce SQL text with bracket-escaped names.
 */
using ElvaRo.WPF.Charting.Annotations;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using dmslib;
using static dmslib.JobDiscription;
using ElvaRo.WPF.Charting;
using Xceed.Wpf.Toolkit;
using System.Media;

namespace DataViewer
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Picks the axes to rescale from the current rescalingMode, and the caller's mode is put
        /// back at the end, so a mode such as All stays in place after the call. resizeNow forces a
        /// new range even when the data still fits inside the visible one.
        /// </summary>
        private void RescaleAxes(bool resizeNow)
        {
            // None turns rescaling off, so the chart is left untouched.
            if (rescalingMode == RescalingMode.None) return;
            RescalingMode oldRescalingMode = rescalingMode;
            // While the work runs, any nested RescaleAxes call sees InFunction, which matches
            // neither axis branch below and so changes nothing.
            rescalingMode = RescalingMode.InFunction;
            // Batches all axis changes into one redraw. EndUpdate sits after the empty catch, so
            // it still runs when a step throws.
            chart.BeginUpdate();
            try
            {
                double rangeMin = 0;
                double rangeMax = 0;
                // The X axis is only handled for All, OnlyX and XAndSelectedY.
                if (oldRescalingMode == RescalingMode.All ||
                    oldRescalingMode == RescalingMode.OnlyX ||
                    oldRescalingMode == RescalingMode.XAndSelectedY
                    )
                {
                    if (ldData.chartViewSettings.axisX.axisXAutoScaling)
                    {
                        // Standard auto-scaling runs from the start (0 in duration mode, else the
                        // first point) to the newest point, plus 20% headroom.
                        if (ldData.chartViewSettings.axisX.axisXShowLastEnable == false)
                        {
                            // standard
                            if (ldData.chartViewSettings.axisX.durationMode)
                                rangeMin = 0;
                            else
                                rangeMin = currentAxesState.XMin;
                            // The axis is only widened when the newest point enters the last 5% of
                            // the visible range, or when forced. Example: rangeMin 0, XMax 96 and
                            // axis Maximum 100 give rangeAll 96 and a threshold of 95.2. Since 96
                            // > 95.2, the new range is 0..115.2.
                            double rangeAll = currentAxesState.XMax - rangeMin;
                            if (currentAxesState.XMax > chart.ViewXY.XAxes[0].Maximum - rangeAll * 0.05 ||
                               resizeNow == true)
                            {
                                // The 20% headroom means the next widening waits until the data
                                // nears the edge again, instead of happening on every batch.
                                rangeMax = currentAxesState.XMax + (rangeAll * 0.2);
                                // A span that is zero or negative is skipped, so the axis keeps
                                // its previous range.
                                if (rangeMax > rangeMin)
                                {
                                    chart.ViewXY.XAxes[0].SetRange(rangeMin, rangeMax);
                                }
                            }
                        }
                        else
                        {
                            // show only last x see
                            rangeMin = DateTimeToAxisValue(AxisValueToDateTime(currentAxesState.XMax, GetXAxisOffset()).AddSeconds(-1 * ldData.chartViewSettings.axisX.axisXShowLast), GetXAxisOffset());
                            // The window is axisXShowLast seconds long and ends at the newest
                            // point; the seconds are applied through DateTime conversion with the
                            // duration offset. If it would start before the first point, it is
                            // clamped to XMin and its end is moved to XMin plus the full window.
                            // Example: 30 s of data with a 60 s window shows XMin..XMin+60 s.
                            if (rangeMin < currentAxesState.XMin)
                            {
                                rangeMin = currentAxesState.XMin;
                                rangeMax = DateTimeToAxisValue(AxisValueToDateTime(rangeMin, GetXAxisOffset()).AddSeconds(ldData.chartViewSettings.axisX.axisXShowLast), GetXAxisOffset());
                            }
                            else
                            {
                                // With enough data, the window ends exactly at the newest point
                                // before headroom is added.
                                rangeMax = currentAxesState.XMax;
                            }
                            double rangeAll = currentAxesState.XMax - rangeMin;
                            if (rangeMax > rangeMin)
                            {
                                // Uses the same 5% trigger and 20% headroom as the standard path,
                                // but resizeNow does not force it here.
                                if (rangeMax > chart.ViewXY.XAxes[0].Maximum - rangeAll * 0.05)
                                {
                                    rangeMax = rangeMax + (rangeAll * 0.2);
                                    chart.ViewXY.XAxes[0].SetRange(rangeMin, rangeMax);
                                }
                            }
                        }
                    }
                    else
                    {
                        // A manual X range is applied only when its maximum is above its minimum;
                        // otherwise the axis keeps its range.
                        if (ldData.chartViewSettings.axisX.scaleRangeMax > ldData.chartViewSettings.axisX.scaleRangeMin)
                        {
                            rangeMin = ldData.chartViewSettings.axisX.scaleRangeMin;
                            rangeMax = ldData.chartViewSettings.axisX.scaleRangeMax;
                            chart.ViewXY.XAxes[0].SetRange(rangeMin, rangeMax);
                        }
                    }

                    // Whichever branch ran, the X axis keeps exactly 10 major divisions across
                    // range changes.
                    chart.ViewXY.XAxes[0].AutoDivSpacing = false;
                    chart.ViewXY.XAxes[0].KeepDivCountOnRangeChange = true;
                    chart.ViewXY.XAxes[0].MajorDivCount = 10;

                }

                // The Y axes are handled for All, OnlyY and XAndSelectedY.
                if ((oldRescalingMode == RescalingMode.All) ||
                    (oldRescalingMode == RescalingMode.OnlyY) ||
                    (oldRescalingMode == RescalingMode.XAndSelectedY)
                    )
                {
                    // The Y axis index also indexes chartViewSettings.axes and
                    // currentAxesState.YAxes, so these collections must be at least as long as
                    // YAxes.
                    for (int index = 0; index < chart.ViewXY.YAxes.Count; index++)
                    {
                        // All clears every lock so that every axis is rescaled; OnlyY and
                        // XAndSelectedY respect axes that are locked.
                        if (oldRescalingMode == RescalingMode.All) ldData.chartViewSettings.axes[index].lockRescaling = false;
                        if (ldData.chartViewSettings.axes[index].lockRescaling == false)
                        {
                            if (ldData.chartViewSettings.axes[index].isAutoScalingEnabled)
                            {
                                // auto scaling
                                bool firstChannel = false;
                                // The axis range is the union of the ranges of the visible
                                // channels mapped to this axis. Channel j is matched to
                                // PointLineSeries[j] and channelsMinMax[j] by position. If no
                                // mapped channel is visible, the axis state keeps its previous
                                // values.
                                for (int j = 0; j < ldData.channelList.Count; j++)
                                {

                                    if (ldData.channelList[j].yAxisId == index)
                                    {
                                        if (chart.ViewXY.PointLineSeries[j].Visible)
                                        {

                                            // The first visible channel seeds the axis min/max;
                                            // the rest can only widen it.
                                            if (firstChannel == false)
                                            {
                                                currentAxesState.YAxes[index].Min = currentAxesState.channelsMinMax[j].Min;
                                                currentAxesState.YAxes[index].Max = currentAxesState.channelsMinMax[j].Max;
                                                firstChannel = true;
                                            }
                                            else
                                            {
                                                if (currentAxesState.channelsMinMax[j].Min < currentAxesState.YAxes[index].Min) currentAxesState.YAxes[index].Min = currentAxesState.channelsMinMax[j].Min;
                                                if (currentAxesState.channelsMinMax[j].Max > currentAxesState.YAxes[index].Max) currentAxesState.YAxes[index].Max = currentAxesState.channelsMinMax[j].Max;
                                            }
                                        }
                                    }
                                }

                                // The trigger is forced, or data lying within a 0.5% margin of the
                                // visible edge or beyond it; the new range then gets 2.5% padding.
                                // Example: Min 10, Max 110 and range 100 trigger when the axis
                                // Minimum is above 9.5 or the Maximum below 110.5, and the result
                                // is 7.5..112.5.
                                double range = currentAxesState.YAxes[index].Max - currentAxesState.YAxes[index].Min;
                                if (resizeNow == true || chart.ViewXY.YAxes[index].Minimum > (currentAxesState.YAxes[index].Min - (range * 0.005)) || chart.ViewXY.YAxes[index].Maximum < (currentAxesState.YAxes[index].Max + (range * 0.005)))
                                {
                                    double yRangeMin = currentAxesState.YAxes[index].Min - (range * 0.025);
                                    double yRangeMax = currentAxesState.YAxes[index].Max + (range * 0.025);
                                    // Flat data (range 0) gives equal bounds, so SetRange is
                                    // skipped and the axis keeps its old range.
                                    if (yRangeMax > yRangeMin)
                                    {
                                        chart.ViewXY.YAxes[index].SetRange(yRangeMin, yRangeMax);
                                    }
                                }
                            }
                            else
                            {
                                // Fixed scale: the division spacing comes from settings when
                                // majorDiv is manual, then the configured range is applied.
                                if (ldData.chartViewSettings.axes[index].isMajorDivManual)
                                {
                                    // A non-positive majorDiv is replaced by 10 and written back
                                    // to settings, which keeps the division below from dividing by
                                    // zero.
                                    if (ldData.chartViewSettings.axes[index].majorDiv <= 0) ldData.chartViewSettings.axes[index].majorDiv = 10;
                                    chart.ViewXY.YAxes[index].MajorDiv = ldData.chartViewSettings.axes[index].majorDiv;
                                    chart.ViewXY.YAxes[index].AutoDivSpacing = false;
                                    chart.ViewXY.YAxes[index].KeepDivCountOnRangeChange = true;
                                    double range = ldData.chartViewSettings.axes[index].scaleRangeMax - ldData.chartViewSettings.axes[index].scaleRangeMin;
                                    // The division count is truncated. Example: range 0..95 with
                                    // majorDiv 10 gives 9 divisions. A range smaller than one
                                    // division gives 0, and the count is left unchanged.
                                    int divCount = (int)(range / ldData.chartViewSettings.axes[index].majorDiv);
                                    if (divCount > 0)
                                        chart.ViewXY.YAxes[index].MajorDivCount = divCount;
                                }
                                else
                                {
                                    // Without a manual spacing, the spacing is set to 10 before
                                    // the configured scale range is applied below.
                                    chart.ViewXY.YAxes[index].MajorDiv = 10;
                                    chart.ViewXY.YAxes[index].KeepDivCountOnRangeChange = true;
                                }
                                // no scaling
                                chart.ViewXY.YAxes[index].SetRange(ldData.chartViewSettings.axes[index].scaleRangeMin, ldData.chartViewSettings.axes[index].scaleRangeMax);
                            }
                        }
                    }
                }

            }
            catch { }
            // Runs whether or not the try block threw, because the catch swallows every exception.
            chart.EndUpdate();
            rescalingMode = oldRescalingMode;
        }

        /// <summary>
        /// A double-click on the plot fits the view to the data, then runs a full, unforced rescale
        /// so the configured axis rules apply on top of the fit.
        /// </summary>
        private void chart_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Point position = Mouse.GetPosition(this.canvas);
            // Clicks outside the graph area are ignored; the position is taken relative to canvas
            // and truncated to whole pixels.
            if (!chart.ViewXY.IsPositionOverGraphArea((int)position.X, (int)position.Y))
                return;
            chart.BeginUpdate();
            // Any RescaleAxes call made during the zoom sees InFunction and does nothing.
            rescalingMode = RescalingMode.InFunction;
            chart.ViewXY.ZoomToFit();
            chart.EndUpdate();
            rescalingMode = RescalingMode.All;
            RescaleAxes(false);
        }


        /// <summary>
        /// Starts an endless background loop that fills the chart for the given channels; an empty
        /// list starts nothing. The loop polls the database, reads data in batches and hands every
        /// chart change to the UI dispatcher.
        /// </summary>
        private void ChartStartGettingData(List<ChannelViewType> channels)
        {
            if (channels.Count == 0) return;
            ElvaRo.WPF.Charting.Axes.AxisX offsetAxis = new ElvaRo.WPF.Charting.Axes.AxisX();
            offsetAxis.DateOriginYear = chart.ViewXY.XAxes[0].DateOriginYear;

            string currentServer = "";
            string connectionParameters = "";
            string connectionParametersTmp = "";

            // The thread first polls chart.IsLoaded on the UI thread every 10 ms, because adding
            // points before the chart is loaded would touch series that are not ready.
            chartGetDataThread = new Thread(() =>
            {
                bool chartLoaded = false;
                while (!chartLoaded)
                {
                    this.Dispatcher.Invoke(
                    new System.Action(() =>
                    {
                        chartLoaded = chart.IsLoaded;
                    }));
                    Thread.Sleep(10);
                }
                // Holds one resume id per channel, starting at 0. The same list object is passed
                // to the read call and to ClearChartAndData, which resets it in place.
                List<int> startIds = new List<int>();
                startIds.Clear();

                for (int index = 0; index < channels.Count; index++)
                {
                    startIds.Add(0);
                }
                // connected is false until the first idle refresh, which forces that refresh to
                // run whatever the clock second is. first records whether every channel had data
                // at the last poll.
                bool connected = false;
                bool first = false;
                while (true)
                {
                    // -1 marks "not yet known" for this turn, and is also what GetTheHighestValue
                    // returns for an empty list.
                    int lastId = -1;
                    try
                    {
                        int thehighestId = -1;
                        // A view change resets the chart and state, requests a full rescale and
                        // rebuilds the connection string from the first channel's server.
                        if (chartIsChanged)
                        {
                            chartIsChanged = false;
                            first = false;
                            rescalingMode = RescalingMode.All;
                            ClearChartAndData(channels, startIds);
                            currentServer = "archive";
                            connectionParameters = DB.GetConnectionString(channels[0].serverIp, mainData);
                            connectionParametersTmp = connectionParameters;
                            // In the client role, for a job whose stopJob is still the default
                            // DateTime, currentServer becomes primaryServer when the first channel
                            // is on it.
                            if (mainData.roleInSystem == RoleInSystem.Client.ToString())
                            {
                                if (databaseList[currentDbIndex].jobList[currentJobIndex].stopJob == new DateTime())
                                {
                                    if (channels[0].serverIp == primaryServer)
                                    {
                                        currentServer = primaryServer;
                                    }

                                }
                            }
                        }

                        // A connection string that differs from the one seen at the last reset
                        // clears the chart, so reading starts again from zero ids.
                        if (connectionParameters != connectionParametersTmp)
                        {
                            connectionParametersTmp = connectionParameters;
                            ClearChartAndData(channels, startIds);
                        }

                        // A new DB object is built from the current connection string on every
                        // turn.
                        DB db = new DB(connectionParameters, mainData);

                        if (ReadTopIds(db, channels, out List<int> topIds))
                        {
                            // -1 means no channel has any record, so the chart is cleared and
                            // stays empty.
                            thehighestId = GetTheHighestValue(topIds);
                            if (thehighestId == -1)
                            {
                                ClearChartAndData(channels, startIds);
                            }
                            else
                            {
                                // The state drops to "not every channel has data" when some
                                // channel reports -1. Example: topIds {5,7} sets first; a later
                                // {5,-1} clears the chart once and resets first.
                                bool revokeAlarm = true;
                                foreach (int id in topIds)
                                {
                                    if (id == -1)
                                    {
                                        revokeAlarm = false;
                                        break;
                                    }
                                }
                                if (revokeAlarm) first = true;
                                else
                                {
                                    if (first)
                                    {
                                        ClearChartAndData(channels, startIds);
                                        first = false;
                                    }
                                }

                            }
                            // lastId is the highest id already read across all channels.
                            lastId = GetTheHighestValue(startIds);
                            int pointRequestCountPerTurn = 100;
                            List<List<DB.DataPoint>> data = null;

                            if (thehighestId > 0)
                            {
                                if (replayEnabled == false)
                                {
                                    // Live mode lets the read reach lastId plus a twentieth of the
                                    // highest id, with a floor of 1000. Example: highest 50000 and
                                    // lastId 2000 give 2000+2500=4500; highest 8000 gives 400,
                                    // raised to 1000, so 3000.
                                    int _val = thehighestId / 20;
                                    if (_val < 1000) _val = 1000;
                                    pointRequestCountPerTurn = lastId + _val;
                                }
                                else
                                {
                                    // During replay the read advances by replaySpeed per turn,
                                    // with a minimum of 10. While paused it passes lastId, so no
                                    // new ids are allowed.
                                    if (replayStart)
                                    {
                                        if (replaySpeed >= 10) pointRequestCountPerTurn = lastId + replaySpeed;
                                        else pointRequestCountPerTurn = lastId + 10;
                                    }
                                    else pointRequestCountPerTurn = lastId;
                                }
                                bool EOJ;

                                // Points reach the chart only when the read succeeds and EOJ is
                                // true. A failed read waits one second before the next turn.
                                if (db.ReadDataAllChannelsIndependent(startIds, channels, showModifiedData, pointRequestCountPerTurn, out EOJ, out data))
                                {
                                    if (EOJ)
                                    {
                                        this.Dispatcher.Invoke(
                                         new System.Action(() =>
                                         {
                                             // The UI may already have torn the chart down when
                                             // this queued work runs.
                                             if (chart == null) return;
                                             if (chart.ViewXY == null) return;
                                             if (chart.ViewXY.PointLineSeries == null) return;
                                             chart.BeginUpdate();
                                             bool firstPointInChart = false;
                                             // Loops over the series count and indexes data[i] by
                                             // the same position, so data must hold one list per
                                             // series.
                                             int limItems = chart.ViewXY.PointLineSeries.Count;
                                             for (int i = 0; i < limItems; i++)
                                             {
                                                 if (data[i].Count > 0)
                                                 {
                                                     SeriesPoint[] sPoints = new SeriesPoint[data[i].Count];
                                                     for (int j = 0; j < data[i].Count; j++)
                                                     {
                                                         // Each channel's first point sets durationModeOffset
                                                         // to its own raw axis value. The X value is computed
                                                         // only afterwards, so in duration mode without
                                                         // startPoint that point lands at 0. A channel that
                                                         // starts later overwrites the offset.
                                                         if (currentAxesState.channelsMinMax[i].Initiated == false)
                                                         {
                                                             ldData.chartViewSettings.axisX.durationModeOffset = chart.ViewXY.XAxes[0].DateTimeToAxisValue(data[i][j].dateTime);
                                                         }
                                                         // The record id is kept on the point's Tag so the
                                                         // point can be matched to its database row.
                                                         sPoints[j].Tag = data[i][j].recordId;
                                                         sPoints[j].X = DateTimeToAxisValue(data[i][j].dateTime, GetXAxisOffset());
                                                         sPoints[j].Y = data[i][j].value;

                                                         // The first point seeds the channel and axis
                                                         // min/max. XMax is set to X+1 so the X span is never
                                                         // zero for the first rescale. Each channel's first
                                                         // point also resets XMin.
                                                         if (currentAxesState.channelsMinMax[i].Initiated == false)
                                                         {
                                                             // first time
                                                             currentAxesState.XMin = sPoints[j].X;
                                                             currentAxesState.XMax = sPoints[j].X + 1;
                                                             currentAxesState.channelsMinMax[i].Min = sPoints[j].Y;
                                                             currentAxesState.channelsMinMax[i].Max = sPoints[j].Y;
                                                             currentAxesState.YAxes[channels[i].yAxisId].Min = sPoints[j].Y;
                                                             currentAxesState.YAxes[channels[i].yAxisId].Max = sPoints[j].Y;
                                                             firstPointInChart = true;
                                                         }
                                                         else
                                                         {
                                                             // Later points can only widen XMax and the channel's
                                                             // min/max; the axis min/max is recomputed from the
                                                             // channels in RescaleAxes.
                                                             if (sPoints[j].X > currentAxesState.XMax) currentAxesState.XMax = sPoints[j].X;
                                                             if (sPoints[j].Y < currentAxesState.channelsMinMax[i].Min) currentAxesState.channelsMinMax[i].Min = sPoints[j].Y;
                                                             if (sPoints[j].Y > currentAxesState.channelsMinMax[i].Max) currentAxesState.channelsMinMax[i].Max = sPoints[j].Y;
                                                         }
                                                         if (currentAxesState.channelsMinMax[i].Initiated == false)
                                                         {
                                                             // Set after the first point, so only j == 0 takes
                                                             // the seeding branch.
                                                             currentAxesState.channelsMinMax[i].Initiated = true;
                                                         }
                                                     }
                                                     chart.ViewXY.PointLineSeries[i].AddPoints(sPoints, false);
                                                 }
                                             }
                                             // When any channel got its first point, the view is
                                             // fitted and then a forced full rescale applies the
                                             // axis rules.
                                             if (firstPointInChart)
                                             {
                                                 rescalingMode = RescalingMode.InFunction;
                                                 chart.ViewXY.ZoomToFit();
                                                 rescalingMode = RescalingMode.All;
                                                 RescaleAxes(true);
                                             }
                                             // When the highest id is neither lastId nor lastId-1,
                                             // the loop is still catching up (or ids moved
                                             // backward), so a forced full rescale runs. Example:
                                             // highest 1000 and lastId 600 force it; 600 or 599
                                             // give an unforced one.
                                             lastId = GetTheHighestValue(startIds);
                                             if (thehighestId < lastId - 1 || thehighestId > lastId)
                                             {
                                                 rescalingMode = RescalingMode.All;
                                                 RescaleAxes(true);
                                             }
                                             else
                                             {
                                                 RescaleAxes(false);
                                             }
                                             chart.IsEnabled = true;
                                             chart.EndUpdate();
                                         }));
                                    }
                                }
                                else
                                {
                                    Thread.Sleep(1000);
                                }
                            }
                            // refresh valueboxes
                            if (ldData.chartViewSettings.DigitalViewStyle > 0)
                            {
                                // A digital view style above 0 refreshes the value boxes on every
                                // turn; otherwise they refresh only once reading has caught up.
                                RefreshValueBoxes(data, startIds, thehighestId);
                            }
                            else
                            {
                                if (thehighestId == lastId) RefreshValueBoxes(data, startIds, thehighestId);
                            }
                        }
                        else
                        {
                            // When the top ids cannot be read, a connecting label is shown for one
                            // second before the next attempt.
                            this.Dispatcher.Invoke(
                             new System.Action(() =>
                             {
                                 lblConnectingToServer.Visibility = Visibility.Visible;
                             }));
                            Thread.Sleep(1000);
                            this.Dispatcher.Invoke(
                             new System.Action(() =>
                             {
                                 lblConnectingToServer.Visibility = Visibility.Hidden;
                             }));
                        }

                        // In live mode, once caught up or with no data, the loop polls every 500
                        // ms and refreshes events and lines on even seconds or on the first pass.
                        // While catching up it sleeps only 1 ms.
                        if (replayEnabled == false)
                        {
                            if (thehighestId == lastId || thehighestId == -1)
                            {
                                if (DateTime.Now.Second % 2 == 0 || connected == false)
                                {
                                    ShowOrHideEvents();

                                    connected = true;
                                    this.Dispatcher.Invoke(
                                 new System.Action(() =>
                                 {
                                     // check if mouseButton is pressed
                                     if (Mouse.LeftButton != MouseButtonState.Pressed)
                                     {
                                         // Lines are not rebuilt while the left mouse button is
                                         // down, so a drag in progress is not disturbed.
                                         AddRefreshOrRemoveHorizontalLines();
                                         AddOrRefreshAlarmsLines();
                                     }
                                 }));
                                }
                                Thread.Sleep(500);
                            }
                            else Thread.Sleep(1);
                        }
                        else
                        {
                            // A paused replay refreshes events once, then blocks in 100 ms steps
                            // until replay resumes or is turned off.
                            if (replayEnabled && replayStart == false) ShowOrHideEvents();
                            while (replayEnabled && replayStart == false)
                            {
                                Thread.Sleep(100);
                            }
                            Thread.Sleep(100);

                        }
                        // In quick job report mode the window closes as soon as every record has
                        // been read.
                        if (quickJobReport)
                        {
                            if (thehighestId == lastId)
                            {
                                this.Dispatcher.Invoke(
                            new System.Action(() =>
                            {
                                this.Close();
                            }));
                            }

                        }

                    }
                    catch
                    {
                        // Any failure in a turn is swallowed and retried after 500 ms; the loop
                        // never exits on its own.
                        Thread.Sleep(500);
                    }
                }
            });
            // As a background thread it does not keep the process alive once the window closes.
            chartGetDataThread.IsBackground = true;
            chartGetDataThread.Start();
        }

        /// <summary>
        /// Called from the worker thread. It queues RefreshEvents or RemoveEvents on the UI thread
        /// without waiting, and does nothing while an event is being edited or the settings or
        /// chart are missing.
        /// </summary>
        private void ShowOrHideEvents()
        {
            if (editingEvent) return;

            if (ldData == null) return;
            if (ldData.chartViewSettings == null) return;
            if (chart == null) return;

            try
            {
                if (ldData.eventLoggerSettings.ShowEvents)
                {
                    // If building the EventLogger throws, the empty catch swallows it and no
                    // refresh is queued.
                    EventLogger eventLogger = new EventLogger(databaseList[currentDbIndex].jobList[currentJobIndex].identifier, mainData, databaseList[currentDbIndex].ip);
                    this.Dispatcher.BeginInvoke(new Action(() => {
                        RefreshEvents();
                    }));

                }
                else
                {
                    this.Dispatcher.BeginInvoke(new Action(() => {
                        RemoveEvents();
                    }));
                }
            }
            catch { }
        }

        /// <summary>
        /// Walks every WrapPanel in spDigitalView and numbers its value boxes in order. Each number
        /// is used as a channel index into data and startIds, so the boxes must follow channel
        /// order.
        /// </summary>
        private void RefreshValueBoxes(List<List<DB.DataPoint>> data, List<int> startIds, int theHighestId)
        {
            int index = 0;
            this.Dispatcher.Invoke(
                 new System.Action(() =>
                 {
                     if (spDigitalView != null)
                     {
                         foreach (var child in spDigitalView.Children)
                         {
                             if (child != null)
                             {
                                 if (child is WrapPanel)
                                 {
                                     WrapPanel wr = child as WrapPanel;
                                     foreach (var item in wr.Children)
                                     {
                                         ucValueBox b = item as ucValueBox;
                                         if (data == null || theHighestId == -1)
                                         {
                                             b.ValueIsValid = false;
                                         }
                                         else
                                         {
                                             if (index < data.Count)
                                             {
                                                 if (replayEnabled == false)
                                                 {
                                                     // In live mode a box is valid only when its
                                                     // channel's id is within one of the highest id.
                                                     // Example: highest 500 makes 499 valid and 498
                                                     // invalid, and -1 (no data) is always invalid.
                                                     if (startIds[index] == -1 || startIds[index] < theHighestId - 1)
                                                         b.ValueIsValid = false;
                                                     else
                                                         b.ValueIsValid = true;
                                                 }
                                                 else
                                                 {
                                                     b.ValueIsValid = true;
                                                 }
                                                 // An empty batch leaves the box's previous value in
                                                 // place.
                                                 if (data[index].Count > 0)
                                                 {
                                                     b.SetValue(data[index].Last().value);
                                                 }
                                             }
                                         }
                                         // The index advances for every item, so boxes keep their
                                         // channel positions even when earlier ones were skipped.
                                         index++;
                                     }
                                 }
                             }
                         }
                     }
                 }));
        }

        /// <summary>
        /// Returns the largest id, or -1 for an empty list or a list with no value above -1.
        /// Example: {3,-1,7} gives 7.
        /// </summary>
        private int GetTheHighestValue(List<int> ids)
        {
            int ret = -1;
            for (int j = 0; j < ids.Count; j++)
            {
                if (ids[j] > ret) ret = ids[j];
            }
            return ret;
        }

        /// <summary>
        /// Clears the series synchronously on the UI thread, then resets state on the calling
        /// thread. -1 acts as the empty min/max marker, and Initiated false makes the next point
        /// re-seed the ranges.
        /// </summary>
        private void ClearChartAndData(List<ChannelViewType> channels, List<int> startIds)
        {
            chart.Dispatcher.Invoke(
                 new System.Action(() =>
                 {
                     if (chart != null)
                     {
                         if (chart.ViewXY != null)
                         {
                             if (chart.ViewXY.PointLineSeries != null)
                             {
                                 foreach (var item in chart.ViewXY.PointLineSeries)
                                 {
                                     if (item != null) item.Clear();
                                 }
                             }
                         }
                     }
                 }));

            // Resets the caller's list in place with one 0 per channel, so the next read starts
            // from the beginning.
            startIds.Clear();
            for (int i = 0; i < channels.Count; i++)
            {
                startIds.Add(0);
                currentAxesState.YAxes[channels[i].yAxisId].Min = -1;
                currentAxesState.YAxes[channels[i].yAxisId].Max = -1;
                currentAxesState.channelsMinMax[i].Min = -1;
                currentAxesState.channelsMinMax[i].Max = -1;
                currentAxesState.channelsMinMax[i].Initiated = false;
            }

            if (eventListWithAnnotations != null)
            {
                foreach (var item in eventListWithAnnotations)
                {
                    // Each event is removed from the chart and also deleted from the database.
                    RemoveEvent(item);
                    RemoveEventFromDatabase(item.eventData);
                }
            }

        }

        /// <summary>
        /// A default JobEnd marks an open job, so the top ids are read without a time bound;
        /// otherwise they are bounded by JobEnd.
        /// </summary>
        private bool ReadTopIds(DB db, List<ChannelViewType> channels, out List<int> topIds)
        {
            if (JobEnd == new DateTime())
                return db.TryReadTopIdsAllChannels(channels, out topIds);
            else
                return db.TryReadTopIdsAllChannels(channels, JobEnd, out topIds);
        }

        /// <summary>
        /// Returns 0 unless duration mode is on; then it returns durationModeOffset, plus
        /// startPointOffset when startPoint is set. Example: 1000 and 5 with startPoint give 1005.
        /// </summary>
        public double GetXAxisOffset()
        {
            double ret = 0;
            if (ldData.chartViewSettings.axisX.durationMode)
            {
                ret += ldData.chartViewSettings.axisX.durationModeOffset;
                if (ldData.chartViewSettings.axisX.startPoint)
                    ret += ldData.chartViewSettings.axisX.startPointOffset;
            }
            return ret;
        }

        /// <summary>
        /// Inverse of DateTimeToAxisValue: the offset is added back before conversion, so offset
        /// 1005 maps axis value 0 to the DateTime at raw axis value 1005.
        /// </summary>
        public DateTime AxisValueToDateTime(double axisValue, double offset)
        {
            return chart.ViewXY.XAxes[0].AxisValueToDateTime(axisValue + offset);
        }

        public double DateTimeToAxisValue(DateTime dateTime, double offset)
        {
            return chart.ViewXY.XAxes[0].DateTimeToAxisValue(dateTime) - offset;
        }

        /// <summary>
        /// Shifts a real timestamp back by the offset, so it reads as time elapsed since the offset
        /// origin; ZeroBasedDateTimeToRealDateTime reverses it.
        /// </summary>
        public DateTime RealDateTimeToZeroBasedDateTime(DateTime realDateTime, double offset)
        {
            return chart.ViewXY.XAxes[0].AxisValueToDateTime(chart.ViewXY.XAxes[0].DateTimeToAxisValue(realDateTime) - offset);
        }

        public DateTime ZeroBasedDateTimeToRealDateTime(DateTime zeroBasedDateTime, double offset)
        {
            return chart.ViewXY.XAxes[0].AxisValueToDateTime(chart.ViewXY.XAxes[0].DateTimeToAxisValue(zeroBasedDateTime) + offset);
        }

        /// <summary>
        /// Doubles every closing bracket so the name can be wrapped in square brackets as an SQL
        /// identifier; null is passed through. Example: a]b becomes a]]b.
        /// </summary>
        private static string EscapeSqlIdentifier(string name)
        {
            return name == null ? name : name.Replace("]", "]]");
        }

        /// <summary>
        /// Builds a query for up to count rows newer than startDt. Each channel in the inclusive
        /// group range adds its own column and its _1 column. Example: T1 and T2 give
        /// Id,DateTime,[T1],[T1_1],[T2],[T2_1]. The table name comes from the group's first channel
        /// only.
        /// </summary>
        private string GetCVQuery(List<ChannelViewType> channels, int firstIndexInGroup, int lastIndexInGroup, DateTime startDt, int count)
        {
            string channelNames = "";
            for (int i = firstIndexInGroup; i <= lastIndexInGroup; i++)
                channelNames += string.Format(",[{0}],[{1}]", EscapeSqlIdentifier(channels[i].channelName), EscapeSqlIdentifier(channels[i].channelName + "_1"));

            string dataTable = DB.GetDataTableName(channels[firstIndexInGroup].identifier, channels[firstIndexInGroup].unitConnection);
            return string.Format("select top {0} Id,DateTime{1} from [{2}] where DateTime > '{3}' order by Id", count, channelNames, EscapeSqlIdentifier(dataTable), DateTimeFunction.ConvertToSqlFormat(startDt));
        }

        /// <summary>
        /// Selects only the newest row, by highest Id, from the table of the group's first channel.
        /// </summary>
        private string GetCVQueryTop1(List<ChannelViewType> channels, int firstIndexInGroup)
        {
            string dataTable = DB.GetDataTableName(channels[firstIndexInGroup].identifier, channels[firstIndexInGroup].unitConnection);
            return string.Format("select top 1 Id,DateTime from [{0}] order by Id desc", EscapeSqlIdentifier(dataTable));
        }
    }
}
