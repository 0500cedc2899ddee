/*
 * Runs a background loop that compares alarm thresholds in ldData.alarms against the current value
 * boxes and the newest chart points, then flashes the offending items and plays a wav file or a
 * console beep. It also keeps overlay controls on canvasHorizontalLines in step with the data:
 * alarm lines are tagged alarm.tag + "min"/"max", and limit lines carry tags from
 * ldData.HorizontalLines. After each rebuild, the labels are rearranged so they do not overlap.
 * Every touch of UI objects goes through Dispatcher.Invoke, so the worker thread only sleeps,
 * plays sound and passes lists between UI calls. Drag and close events on the lines write back
 * into ldData and then call the matching rebuild method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Annotations;
using ElvaRo.WPF.Charting.Axes;
using System.Windows;
using dmslib;
using dct;
using ElvaRo.WPF.Charting.SeriesXY;
using System.Windows.Threading;
using ElvaRo.WPF.Charting.Views;
using System.Windows.Automation.Peers;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Forms;
using System.Security.Policy;
using System.Windows.Media.TextFormatting;
using Microsoft.Win32;
using Xceed.Wpf.Toolkit;

namespace DataViewer
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window
    {
        /// <summary>
        /// Starts one background thread that polls about every 100 ms. Each cycle first collects,
        /// on the UI thread, what is out of range. If anything is, the thread plays the alarm and
        /// flashes the collected items twice. The loop has no exit; it ends only with the thread.
        /// </summary>
        private void AlarmSound()
        {
            // The delegate captures this, so every cycle reads the current ldData, chart and
            // canvas rather than a snapshot.
            this.alarmsThread = new Thread(new ThreadStart(delegate 
            {
                // A single SoundPlayer is reused across cycles, so the Stop call at the end of a
                // cycle stops the sound that the same cycle started.
                System.Media.SoundPlayer soundPlayer = new System.Media.SoundPlayer();

                List<string> wavSounds = MainWindow.GetAlarmSounds(this.dictionary);

                // Each pass is one check; with no alarm it costs one UI call plus a 100 ms sleep.
                while (true)
                {
                    // Alarm settings contain two types of alarms - Thin Line values and Sound values.
                    // Thin Line values work without other requirements, but sound may not.
                    bool soundAlarm = false;
                    // These flags and the lists below are created fresh per cycle. They are filled
                    // inside the first Invoke and read by the later Invoke calls, so a cycle's
                    // highlights are removed from exactly the items it set them on.
                    bool alarmOn = false;
                    List<PointLineSeries> seriesToHighlight = new List<PointLineSeries>();
                    List<ucHorizontalLine> linesToHighlight = new List<ucHorizontalLine>();
                    List<ucValueBox> valueBoxesToHighlight = new List<ucValueBox>();

                    // Invoke blocks the worker until the UI thread has run the check, so the flags
                    // and lists are complete before the code below reads them.
                    this.Dispatcher.Invoke(() => 
                    {
                        // With no alarm list at all, nothing is flagged and the cycle falls
                        // through to the 100 ms idle sleep.
                        if (this.ldData.alarms != null)
                        {
                            soundAlarm = false;

                            // Channel values check
                            if (this.spDigitalView != null)
                            {
                                // This collects the sound request from all value boxes and copies
                                // it into soundAlarm once, after the scan.
                                bool soundNeedsToBePlayed = false;
                                // Only WrapPanel children of the digital view are scanned. Each
                                // child inside a panel is treated as a ucValueBox.
                                foreach (var item in this.spDigitalView.Children)
                                {
                                    if (item != null)
                                    {
                                        if (item is WrapPanel)
                                        {
                                            WrapPanel wp = item as WrapPanel;

                                            foreach (var item2 in wp.Children)
                                            {
                                                ucValueBox vb = item2 as ucValueBox;

                                                // A value box's Tag must equal an alarm's tag to be
                                                // checked; boxes without a matching alarm are
                                                // skipped.
                                                int index = this.ldData.alarms.FindIndex(x => x.tag == (string)vb.Tag);
                                                if (index == -1) continue;

                                                // The minimum test needs the alarm enabled and a
                                                // valid reading, and uses strict less-than. With
                                                // valueMin 10, a value of 9.5 alarms, but exactly 10
                                                // does not.
                                                if(this.ldData.alarms[index].minAlarmEnabled)
                                                {
                                                    if(vb.ValueIsValid)
                                                    {
                                                        if(vb.CurrentValue < this.ldData.alarms[index].valueMin)
                                                        {
                                                            valueBoxesToHighlight.Add(vb);

                                                            // The visual alarm is raised whether or not sound is
                                                            // enabled; sound is only requested when
                                                            // minSoundEnabled is also set.
                                                            if (this.ldData.alarms[index].minSoundEnabled) soundNeedsToBePlayed = true;

                                                            alarmOn = true;
                                                        }
                                                    }
                                                }

                                                // The maximum test is independent of the minimum one
                                                // and is also strict. With valueMax 50, a value of
                                                // 50.1 alarms but 50 does not.
                                                if (this.ldData.alarms[index].maxAlarmEnabled)
                                                {
                                                    if (vb.ValueIsValid)
                                                    {
                                                        if (vb.CurrentValue > this.ldData.alarms[index].valueMax)
                                                        {
                                                            valueBoxesToHighlight.Add(vb);

                                                            if (this.ldData.alarms[index].maxSoundEnabled) soundNeedsToBePlayed = true;

                                                            alarmOn = true;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                // soundAlarm was reset to false above, so it is true here only
                                // when some box asked for sound in this pass.
                                if (soundNeedsToBePlayed) soundAlarm = true;
                            }

                            // Chart view - horizontal line channel values check
                            if (dataViewerOption == Constants.CHARTVIEW)
                            {
                                if (MainWindow.chart != null && this.ldData.alarms.Count > 0)
                                {
                                    if (MainWindow.chart.ViewXY != null && this.ldData.channelList != null)
                                    {
                                        if (MainWindow.chart.ViewXY.PointLineSeries != null)
                                        {
                                            // Series are paired with channels by position, so the
                                            // whole chart check is skipped whenever the two lists
                                            // differ in length.
                                            if (MainWindow.chart.ViewXY.PointLineSeries.Count == this.ldData.channelList.Count)
                                            {
                                                for (int i = 0; i < MainWindow.chart.ViewXY.PointLineSeries.Count; i++)
                                                {
                                                    // Channel i and series i are taken as the same
                                                    // signal; AddOrRefreshAlarmsLines relies on the same
                                                    // index pairing.
                                                    ChannelViewType channel = this.ldData.channelList[i];
                                                    PointLineSeries series = MainWindow.chart.ViewXY.PointLineSeries[i];

                                                    ucHorizontalLine hl = null;

                                                    // The chart-side alarm key is unitConnection +
                                                    // channelName. Requiring PointCount > 0 keeps the
                                                    // PointCount - 1 index below valid.
                                                    int index = this.ldData.alarms.FindIndex(x => x.tag == (channel.unitConnection + channel.channelName));
                                                    if (index != -1 && series.PointCount>0)
                                                    {
                                                        bool alarmOn1 = false;
                                                        if (this.ldData.alarms[index].minAlarmEnabled) 
                                                        {
                                                            // Only the last point of the series is tested, so
                                                            // the alarm reflects the latest sample and not the
                                                            // history.
                                                            if (series.Points[series.PointCount - 1].Y < this.ldData.alarms[index].valueMin)
                                                            {
                                                                if (this.ldData.alarms[index].minSoundEnabled) soundAlarm = true;

                                                                alarmOn1 = true;
                                                                // The canvas is searched for the line tagged tag +
                                                                // "min" so that it can flash with the series. If no
                                                                // such line exists, the series still flashes alone.
                                                                for (int j = 0; j < this.canvasHorizontalLines.Children.Count; j++)
                                                                {
                                                                    if (this.canvasHorizontalLines.Children[j] is ucHorizontalLine)
                                                                    {
                                                                        ucHorizontalLine hlTemp = this.canvasHorizontalLines.Children[j] as ucHorizontalLine;
                                                                        if ((this.ldData.alarms[index].tag + "min") == ((string)hlTemp.Tag))
                                                                        {
                                                                            hl = hlTemp;
                                                                            break;
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        if (this.ldData.alarms[index].maxAlarmEnabled) 
                                                        {
                                                            // The maximum test mirrors the minimum one. If both
                                                            // trip, hl ends up as the "max" line, because this
                                                            // search runs second and overwrites it.
                                                            if (series.Points[series.PointCount - 1].Y > this.ldData.alarms[index].valueMax)
                                                            {
                                                                if (this.ldData.alarms[index].maxSoundEnabled) soundAlarm = true;

                                                                alarmOn1 = true;
                                                                for (int j = 0; j < this.canvasHorizontalLines.Children.Count; j++)
                                                                {
                                                                    if (this.canvasHorizontalLines.Children[j] is ucHorizontalLine)
                                                                    {
                                                                        ucHorizontalLine hlTemp = this.canvasHorizontalLines.Children[j] as ucHorizontalLine;
                                                                        if ((this.ldData.alarms[index].tag + "max") == ((string)hlTemp.Tag))
                                                                        {
                                                                            hl = hlTemp;
                                                                            break;
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }

                                                        // A series is added at most once per cycle even when
                                                        // both limits trip, and at most one line is added
                                                        // for it.
                                                        if(alarmOn1)
                                                        {
                                                            alarmOn = true;
                                                            seriesToHighlight.Add(series);
                                                            if (hl != null) linesToHighlight.Add(hl);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    });
                    
                    // The flash sequence runs for any visual alarm; sound only adds the wav or
                    // beep on top of it.
                    if (soundAlarm | alarmOn)
                    {
                        bool absenceOfWav = false;
                        // The wav path is checked every cycle. When it is missing and sound is
                        // requested, a console beep replaces the wav in both flash phases below.
                        if (!System.IO.File.Exists(ldData.alarmSound)) absenceOfWav = true;

                        if(soundAlarm)
                        {
                            if (!absenceOfWav)
                            {
                                try
                                {
                                    // Load reads the file synchronously and Play starts it
                                    // asynchronously, so the flashing below runs while the sound
                                    // plays. Any exception from a bad path or file is swallowed,
                                    // so the loop and the flashing continue.
                                    string sound = this.ldData.alarmSound;
                                    soundPlayer.SoundLocation = sound;
                                    soundPlayer.Load();
                                    soundPlayer.Play();
                                }
                                catch
                                {
                                }
                            }
                        }

                        // First "on" phase. The worker then waits about 100 ms, either inside the
                        // 3000 Hz, 100 ms Console.Beep or in a plain 100 ms sleep.
                        this.Dispatcher.Invoke(() => 
                        {
                            // Highlight and beep sound

                            if (MainWindow.chart != null)
                            {
                                // BeginUpdate and EndUpdate bracket the series changes so that the
                                // chart is redrawn once for the batch rather than once per series.
                                MainWindow.chart.BeginUpdate();
                                for (int i = 0; i < seriesToHighlight.Count; i++)
                                {
                                    if (seriesToHighlight[i] != null) seriesToHighlight[i].SetHighlight();
                                }
                                MainWindow.chart.EndUpdate();
                            }

                            for(int i = 0; i<linesToHighlight.Count; i++)
                            {
                                if (linesToHighlight[i] != null) linesToHighlight[i].HighlightLine();
                            }

                            for (int i = 0; i < valueBoxesToHighlight.Count; i++)
                            {
                                valueBoxesToHighlight[i].ShowAlarm(true);
                            }
                        });

                        // Beep sound
                        if (absenceOfWav & soundAlarm) System.Console.Beep(3000, 100);
                        else System.Threading.Thread.Sleep(100);

                        // First "off" phase. The whole pattern per alarm cycle is on 100 ms, off
                        // 50 ms, on 100 ms, off, then 2000 + 1000 + 100 ms of sleep. That makes
                        // about 3350 ms before the next check, plus dispatcher time.
                        this.Dispatcher.Invoke(() =>
                        {
                            // Remove highlight
                            if (MainWindow.chart != null)
                            {
                                MainWindow.chart.BeginUpdate();
                                for (int i = 0; i < seriesToHighlight.Count; i++)
                                {
                                    if (seriesToHighlight[i] != null) seriesToHighlight[i].RemoveHighlight();
                                }
                                MainWindow.chart.EndUpdate();
                            }

                            for (int i = 0; i < linesToHighlight.Count; i++)
                            {
                                if (linesToHighlight[i] != null) linesToHighlight[i].UnhighlighLine();
                            }

                            for (int i = 0; i < valueBoxesToHighlight.Count; i++)
                            {
                                valueBoxesToHighlight[i].ShowAlarm(false);
                            }
                        });

                        // Delay between two beeps
                        System.Threading.Thread.Sleep(50);

                        // Second "on" phase, identical to the first, so each alarm cycle gives two
                        // flashes and two beeps.
                        this.Dispatcher.Invoke(() =>
                        {
                            // Highlight
                            if (MainWindow.chart != null)
                            {
                                MainWindow.chart.BeginUpdate();
                                for (int i = 0; i < seriesToHighlight.Count; i++)
                                {
                                    if (seriesToHighlight[i] != null) seriesToHighlight[i].SetHighlight();
                                }
                                MainWindow.chart.EndUpdate();
                            }

                            for (int i = 0; i < linesToHighlight.Count; i++)
                            {
                                if (linesToHighlight[i] != null) linesToHighlight[i].HighlightLine();
                            }

                            for (int i = 0; i < valueBoxesToHighlight.Count; i++)
                            {
                                valueBoxesToHighlight[i].ShowAlarm(true);
                            }
                        });

                        // Beep sound
                        if (absenceOfWav & soundAlarm) System.Console.Beep(3000, 100);
                        else System.Threading.Thread.Sleep(100);

                        // Second "off" phase; it leaves every collected item unhighlighted before
                        // the long pause.
                        this.Dispatcher.Invoke(() =>
                        {
                            // Remove highlight
                            if (MainWindow.chart != null)
                            {
                                MainWindow.chart.BeginUpdate();
                                for (int i = 0; i < seriesToHighlight.Count; i++)
                                {
                                    if (seriesToHighlight[i] != null) seriesToHighlight[i].RemoveHighlight();
                                }
                                MainWindow.chart.EndUpdate();
                            }

                            for (int i = 0; i < linesToHighlight.Count; i++)
                            {
                                if (linesToHighlight[i] != null) linesToHighlight[i].UnhighlighLine();
                            }

                            for (int i = 0; i < valueBoxesToHighlight.Count; i++)
                            {
                                valueBoxesToHighlight[i].ShowAlarm(false);
                            }
                        });

                        // This gives the wav about 2 s to play before it is stopped.
                        System.Threading.Thread.Sleep(2000);

                        // Stop cuts off any wav still playing, so roughly the first 2.25 s of a
                        // longer file is heard per cycle.
                        soundPlayer.Stop();

                        // While an alarm persists, it is re-evaluated about every 3.35 s rather
                        // than every 100 ms.
                        System.Threading.Thread.Sleep(1000);
                    }

                    // Idle polling interval between checks.
                    System.Threading.Thread.Sleep(100);
                }
            }));
            // A background thread does not keep the process alive after the foreground threads
            // end.
            this.alarmsThread.IsBackground = true;
            this.alarmsThread.Start();
        }

        /// <summary>
        /// Alarm lines come from ldData.alarms, while Limit lines come from ldData.HorizontalLines;
        /// the two share one canvas.
        /// </summary>
        private enum HorizontalLineType
        {
            Alarm, Limit
        }

        /// <summary>
        /// The type is inferred only from the tag suffix. For example, "U1Temp" + "max" is an
        /// Alarm, while "bar 3" or "bar00" is a Limit. Any limit tag ending in "min" or "max" would
        /// therefore be handled as an alarm line.
        /// </summary>
        private HorizontalLineType GetTypeOfHorizontalLine(ucHorizontalLine line)
        {
            string tag = line.Tag.ToString();

            if (tag.EndsWith("min")) return HorizontalLineType.Alarm;
            else if (tag.EndsWith("max")) return HorizontalLineType.Alarm;
            else return HorizontalLineType.Limit;
        }

        /// <summary>
        /// Brings the alarm lines on the canvas in line with ldData.alarms. It first removes lines
        /// whose side is disabled or whose alarm is gone. It then creates or repositions one line
        /// per enabled min or max of each matched channel, and finally re-lays out all labels.
        /// </summary>
        private void AddOrRefreshAlarmsLines()
        {
            // Missing channels, view settings or chart make the method return without touching the
            // canvas.
            if (this.ldData.channelList == null) return;
            if (this.ldData.chartViewSettings == null) return;
            if (MainWindow.chart == null) return;
            if (this.ldData == null) return;
            if(this.ldData.alarms == null)
            {
                // A null alarm list is replaced in ldData itself by an empty one, so the FindIndex
                // calls and the foreach below can run. It also leaves a list there for AlarmSound.
                this.ldData.alarms = new List<AlarmSettingsType>();
            }

            // Invoke runs synchronously on the canvas's dispatcher, so this method can be called
            // from a non-UI thread and still finishes before returning.
            this.canvasHorizontalLines.Dispatcher.Invoke(() =>
            {
                // In case existing alarms in canvas must be removed or moved from one to other axis.
                if (this.canvasHorizontalLines.Children.Count > 0)
                {
                    // Walking backwards keeps RemoveAt(i) from shifting the elements that have not
                    // been visited yet.
                    for (int i = this.canvasHorizontalLines.Children.Count - 1; i >= 0; i--)
                    {
                        if (this.canvasHorizontalLines.Children[i] is ucHorizontalLine)
                        {
                            ucHorizontalLine line = this.canvasHorizontalLines.Children[i] as ucHorizontalLine;
                            if (GetTypeOfHorizontalLine(line) == HorizontalLineType.Alarm)
                            {
                                // The "min" key is tried first and then the "max" key. A line is
                                // removed when its side is now disabled, or when neither key
                                // matches any alarm, as happens after the alarm is deleted.
                                int index1 = this.ldData.alarms.FindIndex(x => (x.tag + "min") == (string)line.Tag);
                                if (index1 != -1)
                                {
                                    if (!this.ldData.alarms[index1].minAlarmEnabled) this.canvasHorizontalLines.Children.RemoveAt(i);
                                }
                                else
                                {
                                    index1 = this.ldData.alarms.FindIndex(x => (x.tag + "max") == (string)line.Tag);
                                    if (index1 != -1)
                                    {
                                        if (!this.ldData.alarms[index1].maxAlarmEnabled) this.canvasHorizontalLines.Children.RemoveAt(i);
                                    }
                                    else if (index1 == -1) this.canvasHorizontalLines.Children.RemoveAt(i);
                                }
                            }
                        }
                    }
                }

                foreach (var alarm in this.ldData.alarms)
                {
                    // The channel index is also used as the series index. The bound check stops a
                    // channel list that is longer than the series list from indexing past the end.
                    int index = this.ldData.channelList.FindIndex(x => x.unitConnection + x.channelName == alarm.tag);
                    if (index != -1 && index < MainWindow.chart.ViewXY.PointLineSeries.Count)
                    {
                        ChannelViewType channel = this.ldData.channelList[index];
                        PointLineSeries series = MainWindow.chart.ViewXY.PointLineSeries[index];
                        // The channel's yAxisId must be a valid index into YAxes; the line is
                        // positioned against this axis.
                        AxisY axis = MainWindow.chart.ViewXY.YAxes[this.ldData.channelList[index].yAxisId];

                        // Pass 0 handles the minimum and pass 1 the maximum; each runs only when
                        // its side is enabled.
                        for (int i = 0; i < 2; i++)
                        {
                            if ((i == 0 && alarm.minAlarmEnabled) || (i == 1 && alarm.maxAlarmEnabled))
                            {
                                // Adding or updating alarm line generation
                                string tag = "";
                                double yValue = 0.0;
                                string textLabel = "";

                                if (i == 0)
                                {
                                    tag = alarm.tag + "min";
                                    yValue = alarm.valueMin;
                                    // The label reads as the user channel name, ". ", the
                                    // translated word, then ": ".
                                    textLabel = channel.channelNameUser + ". " + this.dictionary.Translate("Min") + ": ";
                                }
                                else
                                {
                                    tag = alarm.tag + "max";
                                    yValue = alarm.valueMax;
                                    textLabel = channel.channelNameUser + ". " + this.dictionary.Translate("Max") + ": ";
                                }

                                bool lineFound = false;
                                ucHorizontalLine hl = null;
                                // An existing line with the same tag is reused, and its axis is
                                // updated so that a channel moved to another Y axis keeps its
                                // line.
                                foreach (var item in this.canvasHorizontalLines.Children)
                                {
                                    if(item is ucHorizontalLine)
                                    {
                                        hl = item as ucHorizontalLine;
                                        if (GetTypeOfHorizontalLine(hl) == HorizontalLineType.Alarm)
                                        {
                                            if ((string)hl.Tag == tag)
                                            {
                                                hl.axisY = axis;
                                                lineFound = true;
                                                break;
                                            }
                                        }
                                    }
                                }

                                // A new line is created only for a visible series. Its move and
                                // close events go to the alarm handlers, which edit ldData.alarms
                                // rather than ldData.HorizontalLines.
                                if (!lineFound)
                                {
                                    if (series.Visible)
                                    {
                                        // The new line starts at the threshold value on the
                                        // channel's axis.
                                        hl = new ucHorizontalLine(this, this.dictionary, axis, yValue);
                                        hl.Text = textLabel;
                                        hl.SetLineColor = new SolidColorBrush(series.LineStyle.Color);
                                        hl.Tag = tag;
                                        this.canvasHorizontalLines.Children.Add(hl);

                                        // positionChanged goes to the same empty handler that
                                        // limit lines use.
                                        hl.lineMoved += line_lineMoved;
                                        hl.clickCloseButton += line_clickCloseButton;
                                        hl.positionChanged += line_positionChanged;

                                        lineFound = true;
                                    }
                                }
                                else
                                {
                                    // Remove alarm line, if chart series is not visible.
                                    if (!series.Visible)
                                    {
                                        // A hidden series loses its existing alarm line; the line
                                        // is recreated on a later call once the series is visible
                                        // again.
                                        this.canvasHorizontalLines.Children.Remove(hl);
                                    }
                                }

                                if (lineFound)
                                {
                                    // The control is stretched over the plot area given by
                                    // GetMarginsRect. Placement is skipped while that area is
                                    // empty, for example before the chart's first layout.
                                    hl.Visibility = Visibility.Visible;

                                    Rect rect = MainWindow.chart.ViewXY.GetMarginsRect(true);
                                    if (rect.Width > 0 && rect.Height > 0)
                                    {
                                        Canvas.SetTop(hl, rect.Top);
                                        Canvas.SetLeft(hl, rect.Left);
                                        hl.Height = rect.Height;
                                        hl.Width = rect.Width;
                                        // SetPosition maps the threshold through the axis, so the
                                        // line follows the axis scale on every refresh.
                                        hl.SetPosition(yValue, axis);
                                        // Line and border take the series colour so that each
                                        // alarm line matches its curve. Only the text colours
                                        // follow the theme.
                                        hl.SetLineColor = new SolidColorBrush(series.LineStyle.Color);
                                        hl.SetBorderColor = new SolidColorBrush(series.LineStyle.Color);

                                        // In the dark theme the text is white on black; otherwise
                                        // it is black on white.
                                        if (this.ldData.colorTheme == (int)ColorTheme.Dark)
                                        {
                                            hl.SetFontColor = Brushes.White;
                                            hl.SetTextBackgroundColor = Brushes.Black;
                                        }
                                        else
                                        {
                                            hl.SetFontColor = Brushes.Black;
                                            hl.SetTextBackgroundColor = Brushes.White;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Labels are rearranged after all lines are placed, because overlap depends on the
                // final positions.
                RefreshHorizontalLineLabels();
            });
        }
        

        /// <summary>
        /// Brings the user limit lines in ldData.HorizontalLines in step with the canvas. Each
        /// entry is tied to the Y axis whose Tag equals its AxisUnit. An entry whose axis has
        /// disappeared is deleted from the data as well.
        /// </summary>
        private void AddRefreshOrRemoveHorizontalLines()
        {
            if (this.ldData == null) return;
            if (this.ldData.HorizontalLines == null) return;
            if (MainWindow.chart == null) return;
            if (MainWindow.chart.ViewXY == null) return;
            if (MainWindow.chart.ViewXY.YAxes == null) return;
            // Without Y axes no line can be positioned, so nothing is changed.
            if (MainWindow.chart.ViewXY.YAxes.Count == 0) return;

            this.canvasHorizontalLines.Dispatcher.Invoke(() =>
            {
                Rect chartRect = MainWindow.chart.ViewXY.GetMarginsRect(true);
                // The method exits before any change while the plot area has no size, so data and
                // canvas stay as they were until a later call.
                if (chartRect.Width <= 0 || chartRect.Height <= 0) return;

                // In case some horizontal line in another chart was removed and that i is still displayed on canvas.
                if (this.canvasHorizontalLines.Children.Count > 0)
                {
                    // Backwards walk, so that RemoveAt(i) is safe; a limit line whose tag is no
                    // longer in the data is dropped.
                    for (int i = this.canvasHorizontalLines.Children.Count - 1; i >= 0; i--)
                    {
                        UIElement element = this.canvasHorizontalLines.Children[i];
                        if(element is ucHorizontalLine)
                        {
                            ucHorizontalLine line = element as ucHorizontalLine;
                            if(GetTypeOfHorizontalLine(line) == HorizontalLineType.Limit)
                            {
                                string tag = (string)line.Tag;
                                if(!this.ldData.HorizontalLines.Exists(x=>x.Tag==tag))
                                {
                                    this.canvasHorizontalLines.Children.RemoveAt(i);
                                }
                            }
                        }
                    }
                }

                // Backwards, because RemoveAt(i) on ldData.HorizontalLines below must not shift
                // the entries still to be visited.
                for (int i = this.ldData.HorizontalLines.Count - 1; i >= 0; i--)
                {
                    AxisY axis = null;
                    // The first axis whose Tag string equals the entry's AxisUnit is used; no
                    // match leaves axis null.
                    foreach (AxisY yAxis in MainWindow.chart.ViewXY.YAxes)
                    {
                        if ((string)yAxis.Tag == this.ldData.HorizontalLines[i].AxisUnit)
                        {
                            axis = yAxis;
                            break;
                        }
                    }

                    // The canvas line is found by exact tag among limit lines only.
                    ucHorizontalLine line = null;
                    foreach (var item in this.canvasHorizontalLines.Children)
                    {
                        if (item is ucHorizontalLine)
                        {
                            ucHorizontalLine hl = item as ucHorizontalLine;
                            if (GetTypeOfHorizontalLine(hl) == HorizontalLineType.Limit)
                            {
                                if ((string)hl.Tag == this.ldData.HorizontalLines[i].Tag)
                                {
                                    line = hl;
                                    break;
                                }
                            }
                        }
                    }

                    // In case canvas does not contain horizontal line anymore, but the axis still exists.
                    if (line == null && axis != null)
                    {
                        // Generate tag
                        line = new ucHorizontalLine(this, this.dictionary, axis, this.ldData.HorizontalLines[i].YValue);
                        // A fresh tag is built and written both to the control and to the entry.
                        // The tag tried first is unit + "00", then unit + " 1" to unit + " 9",
                        // then unit + "10" and up. For unit "bar" with "bar00" and "bar 1" taken,
                        // the result is "bar 2". The entry's own current tag counts as taken, so a
                        // re-created line never keeps its old tag. Every generated tag ends in a
                        // digit and is therefore classed as a Limit line.
                        string axisUnit = this.ldData.HorizontalLines[i].AxisUnit;
                        int n = 0; 
                        string newTag = axisUnit + "00";
                        while (this.ldData.HorizontalLines.Exists(x => x.Tag == newTag))
                        {
                            n++;
                            if(n < 10) newTag = axisUnit + " " + n.ToString();
                            else newTag = axisUnit + n.ToString();
                        }
                        line.Tag = newTag;
                        // Writing the tag back lets the limit handlers find this entry by the
                        // control's Tag.
                        this.ldData.HorizontalLines[i].Tag = newTag;

                        this.canvasHorizontalLines.Children.Add(line);

                        // Limit lines report to the limit handlers, which edit
                        // ldData.HorizontalLines.
                        line.lineMoved += ucHL_lineMoved;
                        line.clickCloseButton += ucHL_clickCloseButton;
                        line.positionChanged += line_positionChanged;
                    }
                    // In case canvas contains horizontal line, but the axis does not anymore.
                    else if (line != null && axis == null)
                    {
                        // Both the control and the data entry are removed. axis is null here, so
                        // the block below is skipped and index i is not used again.
                        this.canvasHorizontalLines.Children.Remove(line);
                        this.ldData.HorizontalLines.RemoveAt(i);
                    }

                    // Position and text are refreshed from the data on every call, so edits to
                    // YValue or Text show up here.
                    if(axis != null && line != null)
                    { 
                        line.SetPosition(this.ldData.HorizontalLines[i].YValue, axis);
                        line.Text = this.ldData.HorizontalLines[i].Text;

                        // Limit lines are drawn monochrome by theme, unlike alarm lines, which
                        // take the series colour.
                        if(this.ldData.colorTheme == (int)ColorTheme.Dark)
                        {
                            line.SetLineColor = Brushes.White;
                            line.SetBorderColor = Brushes.White;
                            line.SetFontColor = Brushes.White;
                            line.SetTextBackgroundColor = Brushes.Black;
                        }
                        else
                        {
                            line.SetLineColor = Brushes.Black;
                            line.SetBorderColor = Brushes.Black;
                            line.SetFontColor = Brushes.Black;
                            line.SetTextBackgroundColor = Brushes.White;
                        }
                        
                        // The control is sized to cover the plot area so that it can draw across
                        // its full width.
                        if (chartRect.Width > 0 && chartRect.Height > 0)
                        {
                            Canvas.SetTop(line, chartRect.Top);
                            Canvas.SetLeft(line, chartRect.Left);
                            line.Height = chartRect.Height;
                            line.Width = chartRect.Width;
                        }
                    }
                }
                // Labels are rearranged once all limit lines have been placed.
                RefreshHorizontalLineLabels();               
            });
        }

        /// <summary>
        /// Re-orders the canvas lines by position and shifts labels that would overlap. When any
        /// line has ActualWidth 0 (not laid out yet, for example just restored or after a zoom),
        /// label sizes cannot be measured. In that case it hooks the line's Loaded event and stops
        /// without changing anything.
        /// </summary>
        private void RefreshHorizontalLineLabels()
        {
            List<ucHorizontalLine> lines = new List<ucHorizontalLine>();

            // When horizontal line is restored from save file in ChartView, textblock label's width is 0.
            // In that case cannot determine if there is overlapping with other line's labels and if line need to be moved or not.
            if (this.canvasHorizontalLines != null)
            {
                foreach (var item in this.canvasHorizontalLines.Children)
                {
                    if (item is ucHorizontalLine)
                    {
                        ucHorizontalLine line = item as ucHorizontalLine;
                        lines.Add(line);
                        // When user zooms chart, textblock has 0 width and move label under line was not readjusted.
                        if (line.ActualWidth == 0)
                        {
                            // lines.Last() is the line just added; MainWindow_Loaded reruns this
                            // method once that line has loaded.
                            lines.Last().Loaded += MainWindow_Loaded;
                            return;
                        }                        
                    }
                }
            }

            // With zero or one line there is nothing that can overlap, so existing offsets are
            // left as they are.
            if (lines.Count > 1)
            {
                // Sorting by vertical position.
                lines.Sort(delegate (ucHorizontalLine x, ucHorizontalLine y)
                {
                    // The lines are sorted ascending by CurrentPosition, so each line is compared
                    // only with the lines sorted before it.
                    return x.CurrentPosition.CompareTo(y.CurrentPosition);
                });
                // Clearing and re-adding the lines makes the canvas child order match the sort.
                // Other methods that walk Children see this order afterwards.
                this.canvasHorizontalLines.Children.Clear();
                lines[0].SetLabelOffset(0);
                this.canvasHorizontalLines.Children.Add(lines[0]);
                
                for (int i = 1; i < lines.Count; i++)
                {
                    this.canvasHorizontalLines.Children.Add(lines[i]);
                    bool moveToSides = false;
                    int index = 0;
                    // Each earlier line is checked, nearest first. A collision is found when this
                    // label's bottom is less than 20 beyond that label's bottom and that label's
                    // right margin is smaller than this label's width. For example, bottoms of 100
                    // and 115 collide because 115 < 120.
                    for (int j = 1; j <= i; j++)
                    {
                        // 2 is minimum distance bettwen labeles when moved to other sides in canvas without overlapping.
                        if (lines[i].GetLabelBottomCoord() < lines[i - j].GetLabelBottomCoord() + 20 && lines[i - j].bdLabel.Margin.Right < lines[i].bdLabel.ActualWidth)
                        {
                            moveToSides = true;
                            index = j;
                            break;
                        }
                    }
                    // On a collision, the label moves below its line when this is the last line or
                    // when the gap to the next line exceeds the label height. Otherwise, its
                    // offset becomes the previous line's right margin plus width plus 2; with a
                    // margin of 0 and a width of 80, the offset is 82.
                    if(moveToSides)
                    {
                        if (i == lines.Count - 1)
                        {
                            lines[i].MoveLabelBelowLine();
                            lines[i].SetLabelOffset(0);
                        }
                        else
                        {
                            if (lines[i + 1].CurrentPosition - lines[i].CurrentPosition > lines[i].bdLabel.ActualHeight)
                            {
                                lines[i].MoveLabelBelowLine();
                                lines[i].SetLabelOffset(0);
                            }
                            else lines[i].SetLabelOffset(lines[i - 1].bdLabel.Margin.Right + lines[i - 1].bdLabel.ActualWidth + 2);
                        }
                    }
                    else lines[i].SetLabelOffset(0);
                }
            }
        }

        /// <summary>
        /// This is a one-shot Loaded handler: it unsubscribes first so that it fires once per line,
        /// then retries the layout. If another line still has zero width, the retry hooks that line
        /// in turn.
        /// </summary>
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            ucHorizontalLine hl = sender as ucHorizontalLine;
            hl.Loaded -= MainWindow_Loaded;
            RefreshHorizontalLineLabels();
        }
       
        /// <summary>
        /// Handles a dragged limit line. rescalingMode is set to None, the new value is stored in
        /// the entry with the same tag, and everything is rebuilt from the data.
        /// </summary>
        private void ucHL_lineMoved(ucHorizontalLine sender, double newValue)
        {
            if (this.ldData == null) return;
            if (this.ldData.HorizontalLines == null) return;

            this.rescalingMode = RescalingMode.None;
            int index = this.ldData.HorizontalLines.FindIndex(x => x.Tag == (string)sender.Tag);
            if (index != -1)
            {
                this.ldData.HorizontalLines[index].YValue = newValue;
            }           
            AddRefreshOrRemoveHorizontalLines();
        }

        /// <summary>
        /// The line is removed only when its tag is in the data and the user confirms. The rebuild
        /// then drops the control, because its tag no longer exists in ldData.HorizontalLines.
        /// </summary>
        private void ucHL_clickCloseButton(ucHorizontalLine sender)
        {
            if (this.ldData == null) return;
            if (this.ldData.HorizontalLines == null) return;

            int index = this.ldData.HorizontalLines.FindIndex(x => x.Tag == (string)sender.Tag);
            if (index != -1)
            {
                if (MyMessageBox.ShowWindow(this,this.dictionary.Translate("DoYouWantToRemoveLine?"), this.dictionary.Translate("Warning")))
                {
                    this.ldData.HorizontalLines.RemoveAt(index);
                    AddRefreshOrRemoveHorizontalLines();
                }
            }
        }

        /// <summary>
        /// Handles closing an alarm line: the "max" key is tried first, then "min". After
        /// confirmation the matching side is disabled. The rebuild removes the line from the
        /// canvas, and UpdateDigitalView is called with the changed ldData.
        /// </summary>
        private void line_clickCloseButton(ucHorizontalLine sender)
        {
            // Removed Max alarm setting
            int index = this.ldData.alarms.FindIndex(x => (x.tag + "max") == (string)sender.Tag);
            if(index!=-1)
            {
                if (MyMessageBox.ShowWindow(this, this.dictionary.Translate("DoYouWantToDisableAlarm?"), this.dictionary.Translate("Warning")))
                {
                    this.ldData.alarms[index].maxAlarmEnabled = false;
                    AddOrRefreshAlarmsLines();
                    UpdateDigitalView(ldData);
                }
            }
            else
            {
                // Removed Min alarm setting
                index = this.ldData.alarms.FindIndex(x => (x.tag + "min") == (string)sender.Tag);
                if (index != -1)
                {
                    if (MyMessageBox.ShowWindow(this, this.dictionary.Translate("DoYouWantToDisableAlarm?"), this.dictionary.Translate("Warning")))
                    {
                        this.ldData.alarms[index].minAlarmEnabled = false;
                        AddOrRefreshAlarmsLines();
                        UpdateDigitalView(ldData);
                    }
                }
            }
        }

        /// <summary>
        /// Dragging an alarm line writes the new threshold straight into the alarm. AlarmSound
        /// reads ldData.alarms on every cycle, so the next check already uses the dragged value.
        /// </summary>
        private void line_lineMoved(ucHorizontalLine sender, double newValue)
        {
            // Max
            int index = this.ldData.alarms.FindIndex(x => (x.tag + "max") == (string)sender.Tag);
            if (index != -1)
            {
                this.ldData.alarms[index].valueMax = newValue;
                UpdateDigitalView(ldData);
            }
            else
            {
                // Min
                index = this.ldData.alarms.FindIndex(x => (x.tag + "min") == (string)sender.Tag);
                if (index != -1)
                {
                    this.ldData.alarms[index].valueMin = newValue;
                    UpdateDigitalView(ldData);
                }
            }
        }

        /// <summary>
        /// Both alarm and limit lines subscribe to this handler, so moving a line does not trigger
        /// a label rearrangement.
        /// </summary>
        private void line_positionChanged(ucHorizontalLine sender, double newValue)
        {
            // Alarm lines labels are not rearranged when moved, because space in canvas of charts digital view is limited.
        }
        #region METHODS

        // Converts handle (for cursor) of mouse arrow cursor from WindorsForms to Windows.Input format
        private System.Windows.Input.Cursor ConvertFromWinForms(System.Windows.Forms.Cursor winFormsCursor)
        {
            // The WinForms cursor handle is wrapped with ownsHandle set to false, so disposing the
            // wrapper does not close the cursor handle. Any exception yields null, which callers
            // must handle.
            try
            {
                IntPtr pointer = winFormsCursor.Handle;
                Microsoft.Win32.SafeHandles.SafeFileHandle handle = new Microsoft.Win32.SafeHandles.SafeFileHandle(pointer, false);
                return System.Windows.Interop.CursorInteropHelper.Create(handle);
            }
            catch
            {
                return null;
            }
        }

        #endregion
        #region CONTEXT MENU - UPDATE EVENT LOGGER

        /// <summary>
        /// The menu checks mirror the logger settings: each Hide flag is shown inverted, while
        /// ShowOnlyActive is shown as stored.
        /// </summary>
        private void cmEventLogger_Loaded(object sender, RoutedEventArgs e)
        {
            this.cmShowEvents.IsChecked = !this.ldData.eventLoggerSettings.HideEvents;
            this.cmShowInfo.IsChecked = !this.ldData.eventLoggerSettings.HideInfo;
            this.cmShowWarnings.IsChecked = !this.ldData.eventLoggerSettings.HideWarnings;
            this.cmShowAlarms.IsChecked = !this.ldData.eventLoggerSettings.HideAlarms;
            this.cmShowOnlyActive.IsChecked = this.ldData.eventLoggerSettings.ShowOnlyActive;
        }

        /// <summary>
        /// Reads events changed since previousReadEventsTimeStamp and merges them into eventList by
        /// databaseID. It then renumbers the list and shows the filtered result. Any exception,
        /// including invalid database or job indexes, is swallowed and leaves the list unchanged
        /// from that point.
        /// </summary>
        private void RefreshEvents()
        {
            try
            {
                // The logger targets the currently selected database and job.
                EventLogger el = new EventLogger(this.databaseList[this.currentDbIndex].jobList[this.currentJobIndex].identifier, mainData, this.databaseList[this.currentDbIndex].ip);

                List<EventLogger.EventType> newEvents = null;

                // Number of records can be seriously reduced, because there is not need to list all old Active events all the time.
                if (this.eventList.Count == 0)
                {
                    // An empty list resets the timestamp to the default DateTime value, so the
                    // next read fetches all saved events instead of only recent changes.
                    this.previousReadEventsTimeStamp = new DateTime();
                }

                // When the read fails, neither the list nor the display is refreshed.
                if (el.TryGetSavedEvents(out newEvents, this.previousReadEventsTimeStamp))
                {
                    if (newEvents.Count > 0)
                    {
                        foreach (EventLogger.EventType ev in newEvents)
                        {
                            // sets previous read events.
                            if (ev.ModificationDateTimeUTC > this.previousReadEventsTimeStamp) this.previousReadEventsTimeStamp = ev.ModificationDateTimeUTC;

                            if (this.eventList.Count > 0)
                            {
                                // Ids up to the last one in the list are looked up and replaced,
                                // or appended if not found; larger ids are appended directly. For
                                // example, with a last id of 120, event 118 replaces its old copy
                                // and event 125 is appended.
                                if (ev.databaseID <= this.eventList.Last().databaseID)
                                {
                                    // only updates existing events in list, if one was changed.
                                    int index = this.eventList.FindIndex(x => x.databaseID == ev.databaseID);
                                    if (index != -1) this.eventList[index] = ev;
                                    else this.eventList.Add(ev);
                                }
                                else this.eventList.Add(ev);
                            }
                            else this.eventList.Add(ev);
                        }

                        // IDs are reassigned only when new events arrived.
                        EventLogger.AssignEventIDs(eventList);
                    }

                    // The display is refreshed after every successful read, even when no events
                    // changed.
                    RefreshEvents(FilterEvents(this.eventList));
                }
            }
            catch
            {
            }
        }
        #endregion
    }
}
