/*
 * Builds the main window's LightningChart from a list of channels and handles double-clicks and
 * range changes on its axes. ChartInit creates the chart control once, on the first call, filling
 * missing view settings with defaults. On every call it rebuilds the saved per-series and per-axis
 * settings in ldData.chartViewSettings to match the given channels, then recreates one Y axis per
 * distinct unit name and one PointLineSeries per channel. The axis event handlers use the shared
 * rescalingMode field to tell user-driven axis changes from those made by RescaleAxes, and they
 * set or clear each axis's lockRescaling flag by matching the axis Tag to a saved axis name.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Data;
using ElvaRo.WPF.Charting.Annotations;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Views.ViewXY;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Markers;
using ElvaRo.WPF;
using Microsoft.Win32;
using System.Windows.Threading;
using System.Windows.Controls;
using dmslib;
using WinForms = System.Windows.Forms;
using log4net.Appender;
using Xceed.Wpf.Toolkit;
using Brushes = System.Windows.Media.Brushes;
using Border = System.Windows.Controls.Border;
using TextBox = System.Windows.Controls.TextBox;

namespace DataViewer
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Rebuilds the chart for the given channels, creating the control only on the first call.
        /// Afterwards chartStyle.series and the chart's PointLineSeries are in channel order, one
        /// entry per channel. chartStyle.axes and the chart's YAxes hold one entry per distinct
        /// channelUnitNameUser, and each channel's yAxisId indexes into them.
        /// </summary>
        private void ChartInit(List<ChannelViewType> channels)
        {
            // A null chart means this is the first call, so the control and its fixed settings are
            // built below; later calls only rebuild axes and series.
            bool isStart = false;
            if (chart == null)
                isStart = true;

            bool isInitialChartView = false;


            // Missing settings, or settings whose legend font size is 0, are treated as never
            // initialised and get the full set of defaults below.
            if (ldData.chartViewSettings == null)
            {
                ldData.chartViewSettings = new ChartViewSettingsType();
                isInitialChartView = true;
            }
            else
            {
                if (ldData.chartViewSettings.legendLabelsFontSize == 0) //for the cases where for example selecetced 0 for axis font size:
                    isInitialChartView = true;
            }
            // chartStyle is the same object as ldData.chartViewSettings, so every assignment
            // through it is stored in the window's saved data.
            ChartViewSettingsType chartStyle = ldData.chartViewSettings;

            // hiddenSerieList refers to the same list as the settings, so hiding a series through
            // that field updates the saved settings too.
            if (ldData.chartViewSettings.HiddenSerieList == null)
                ldData.chartViewSettings.HiddenSerieList = new List<string>();
            hiddenSerieList = ldData.chartViewSettings.HiddenSerieList;


            if (isStart)
            {
                if (isInitialChartView)
                {
                    // The per-theme colour arrays are indexed by the window's colour theme, which
                    // is kept; those arrays need an entry for each of the four themes.
                    for (int theme = 0; theme < 4; theme++)
                    {
                        chartStyle.DigitalViewStyle = MyGlobals.defaultDigitalViewStyle;

                        chartStyle.axesStyle = MyGlobals.DefaultAxesStyle;
                        chartStyle.axesAutoPlacementMode = MyGlobals.DefaultAxesAutoPlacementMode;

                        chartStyle.axisXFormat = MyGlobals.defaultAxisXFormat;
                        chartStyle.axisXTitleFontSize = MyGlobals.defaultAxisXTitleFontSize;
                        chartStyle.axisXLabelsFontSize = MyGlobals.defaultAxisXLabelsFontSize;
                        chartStyle.axesYTitleFontSize = MyGlobals.defaultAxesYTitleFontSize;
                        chartStyle.axesYLabelsFontSize = MyGlobals.defaultAxesYLabelsFontSize;
                        chartStyle.legendLabelsFontSize = MyGlobals.defaultLegendLabelsFontSize;
                        chartStyle.legendNumberOfColumns = MyGlobals.defaultLegendNumberOfColumn;
                        chartStyle.legendPosition = MyGlobals.defaultLegendPosition;
                        chartStyle.showLegend = MyGlobals.defaultShowLegend;
                        chartStyle.ShowEvents = MyGlobals.defaultShowEvents;
                        chartStyle.EventAnnotationStyle = MyGlobals.defaultEventAnnotationStyle;
                        chartStyle.showAxisXName = MyGlobals.defaultShowAxisXName;
                        chartStyle.showXGrid = MyGlobals.defaultShowXGrid;
                        chartStyle.showYGrid = MyGlobals.defaultShowYGrid;

                        // Colour theme 3 turns off both grids and the grid strips; every other
                        // theme uses the default grid settings.
                        if (ldData.colorTheme != 3)
                        {
                            chartStyle.showXGrid = MyGlobals.defaultShowXGrid;
                            chartStyle.showYGrid = MyGlobals.defaultShowYGrid;
                            chartStyle.showGridStrips = MyGlobals.defaultShowGritStrips;
                        }
                        else
                        {
                            chartStyle.showXGrid = false;
                            chartStyle.showYGrid = false;
                            chartStyle.showGridStrips = false;
                        }

                        chartStyle.showValueAtMouseCoords = true;

                        // The colour defaults are picked with ldData.colorTheme, not the loop
                        // variable, so every pass writes the same entries.
                        chartStyle.axisXTitleColor = MyGlobals.defaultAxisXTitleColor[ldData.colorTheme];
                        chartStyle.axisXLabelsColor = MyGlobals.defaultAxisXLabelsColor[ldData.colorTheme];
                        chartStyle.axesYTitleColor = MyGlobals.defaultAxesYTitleColor[ldData.colorTheme];
                        chartStyle.axesYLabelsColor = MyGlobals.defaultAxesYLabelsColor[ldData.colorTheme];
                        chartStyle.legendLabelsColor = MyGlobals.defaultLegendLabelsColor[ldData.colorTheme];
                    }

                    ldData.showTitle = MyGlobals.defaultShowTitle;
                    ldData.titleFontSize = MyGlobals.defaultTitleFontSize;


                    // Replaces any existing X-axis settings with a new object holding only
                    // auto-scaling and show-last defaults.
                    chartStyle.axisX = new AxisSettingsType2();
                    chartStyle.axisX.axisXAutoScaling = MyGlobals.defaultAxisXAutoScaling;
                    chartStyle.axisX.axisXShowLast = MyGlobals.defaultAxisXShowLast;

                    chartStyle.AnnotationFontSize = MyGlobals.defaultAnnotationFontSize;
                }

                // Settings loaded without an annotation font size, that is 0, fall back to the
                // default even when the rest of the view was kept.
                if (chartStyle.AnnotationFontSize == 0)
                    chartStyle.AnnotationFontSize = MyGlobals.defaultAnnotationFontSize;

                RefreshEventAnnStyleCheckBoxes();

                // ChartRenderOption is stored as a number and cast directly to the chart's
                // renderer device enum, so its values must follow that enum's order.
                chart = new LightningChart();
                chart.ChartRenderOptions.DeviceType = (ElvaRo.WPF.Charting.RendererDeviceType)mainData.ChartRenderOption;

                // The chart is created disabled; these mouse and load handlers are attached before
                // it enters the visual tree.
                chart.IsEnabled = false;
                chart.Loaded += chart_Loaded;
                chart.MouseUp += Chart_MouseButtonUp;
                chart.MouseDown += Chart_MouseButtonDown;

                // The property changes between BeginInit and EndInit are applied as one batch
                // before the chart is added to gdChart.
                chart.BeginInit();
                chart.Name = "chart";
                chart.HorizontalAlignment = HorizontalAlignment.Stretch;
                chart.VerticalAlignment = VerticalAlignment.Stretch;
                chart.SnapsToDevicePixels = true;

                chart.Title.Font = new WpfFont("Arial");
                chart.Title.Font.Italic = false;
                chart.Title.Font.Bold = true;
                chart.Title.Shadow.Style = TextShadowStyle.None;

                chart.ViewXY.ZoomPanOptions.AxisWheelAction = ElvaRo.WPF.Charting.AxisWheelAction.Pan;

                LegendBoxXY legendBox1 = new LegendBoxXY();

                legendBox1.SeriesTitleFont = new WpfFont("Arial");
                legendBox1.SeriesTitleFont.Italic = false;
                legendBox1.SeriesTitleFont.Bold = true;
                legendBox1.MouseDoubleClick += LegendBox_MouseClick;
                legendBox1.ShowCheckboxes = true;
                legendBox1.ShowIcons = true;
                legendBox1.AllowDragging = true;
                legendBox1.Layout = LegendBoxLayout.HorizontalRowSpan;
                legendBox1.Position = LegendBoxPositionXY.TopLeft;
                legendBox1.Offset.X = 0;
                legendBox1.Offset.Y = 25;
                legendBox1.Shadow.Visible = false;
                // The legend box starts hidden.
                legendBox1.Visible = false;
                chart.ViewXY.LegendBoxes.Add(legendBox1);


                chart.ViewXY.XAxes[0].AxisThickness = 1;
                chart.ViewXY.XAxes[0].Title.Font = new WpfFont("Arial");
                chart.ViewXY.XAxes[0].LabelsFont = new WpfFont("Arial");
                chart.ViewXY.XAxes[0].Title.Font.Italic = false;
                chart.ViewXY.XAxes[0].Title.Font.Bold = false;

                chart.ViewXY.XAxes[0].Title.Shadow.Style = TextShadowStyle.None;
                chart.ViewXY.XAxes[0].AllowScaling = false;
                chart.ViewXY.XAxes[0].AllowScrolling = true;
                // X values are DateTime axis values counted from 1970, which DateTimeToAxisValue
                // uses below to convert the job start and end.
                chart.ViewXY.XAxes[0].ValueType = AxisValueType.DateTime;
                chart.ViewXY.XAxes[0].DateOriginYear = 1970;
                chart.ViewXY.XAxes[0].AutoFormatLabels = false;
                chart.ViewXY.XAxes[0].MajorGrid.Pattern = (LinePattern)0x55555555;
                chart.ViewXY.XAxes[0].Title.AllowDragging = false;
                chart.ViewXY.XAxes[0].Title.Highlight = ElvaRo.WPF.Charting.Highlight.None;
                chart.ViewXY.XAxes[0].RangeChanged += axisX_RangeChanged;
                chart.ViewXY.XAxes[0].MouseDoubleClick += axisX_MouseDoubleClick;

                // When both job bounds are set, the X axis is fixed to exactly that range:
                // auto-scaling, show-last, start-point, duration and log modes are turned off and
                // the min and max become the converted times.
                if (JobStart != default(DateTime) && JobEnd != default(DateTime))
                {

                    ldData.chartViewSettings.axisX.axisXAutoScaling = false;
                    ldData.chartViewSettings.axisX.axisXShowLastEnable = false;
                    ldData.chartViewSettings.axisX.startPoint = false;
                    ldData.chartViewSettings.axisX.durationMode = false;
                    ldData.chartViewSettings.axisX.logarithmicScale = false;

                    ldData.chartViewSettings.axisX.scaleRangeMin = chart.ViewXY.XAxes[0].DateTimeToAxisValue(JobStart);
                    ldData.chartViewSettings.axisX.scaleRangeMax = chart.ViewXY.XAxes[0].DateTimeToAxisValue(JobEnd);

                    // Both bounds are reset to default(DateTime), so the job range is applied only
                    // once and later chart rebuilds keep the user's range.
                    JobStart = new DateTime();
                    JobEnd = new DateTime();
                }

                chart.ViewXY.ZoomPanOptions.MultiTouchPanEnabled = true;
                chart.ViewXY.ZoomPanOptions.MultiTouchZoomEnabled = true;
                chart.ViewXY.ZoomPanOptions.AltEnabled = true;
                chart.ViewXY.ZoomPanOptions.CtrlEnabled = true;
                chart.ViewXY.ZoomPanOptions.ShiftEnabled = true;
                chart.ViewXY.ZoomPanOptions.DevicePrimaryButtonAction = ElvaRo.WPF.Charting.UserInteractiveDeviceButtonAction.Zoom;
                chart.ViewXY.ZoomPanOptions.DeviceSecondaryButtonAction = ElvaRo.WPF.Charting.UserInteractiveDeviceButtonAction.Pan;
                chart.ViewXY.ZoomPanOptions.WheelZooming = ElvaRo.WPF.Charting.WheelZooming.HorizontalAndVertical;
                chart.ViewXY.ZoomPanOptions.RectangleZoomMode = ElvaRo.WPF.Charting.RectangleZoomMode.Horizontal;
                // Sets how strongly each zoom step changes the visible range.
                chart.ViewXY.ZoomPanOptions.ZoomFactor = 0.5;

                chart.MouseDoubleClick += chart_MouseDoubleClick;
                chart.ViewXY.BeforeZooming += ViewXY_BeforeZooming;
                chart.ViewXY.BeforePanning += ViewXY_BeforePanning;
                chart.SizeChanged += chart_SizeChanged;

                ucCrossPointTimeAndValue.Tag = 100000;
                chart.MouseMove += chart_MouseMove;

                chart.EndInit();
                // The finished control is added to the chart grid only on this first call; later
                // calls reuse it in place.
                gdChart.Children.Add(chart);
            }

            // Annotations are removed before the series are rebuilt.
            RemoveAllAnnotatons();

            if (chartStyle.series == null)
                chartStyle.series = new List<LineViewSettingsType>();
            List<LineViewSettingsType> chartSeries = new List<LineViewSettingsType>();

            // Keeps saved series settings only for channels still present, matched by the tag
            // unitConnection + channelName. Only tag, colour and thickness are copied into the new
            // entries.
            foreach (LineViewSettingsType sett in chartStyle.series)
            {
                if (channels.Exists(x => (x.unitConnection + x.channelName == sett.tag)))
                    chartSeries.Add(new LineViewSettingsType()
                    {
                        tag = sett.tag
                        ,
                        lineColor = sett.lineColor
                        ,
                        lineThickness = sett.lineThickness
                    });
            }
            // The saved list is emptied and refilled below in channel order, so series settings
            // for removed channels are dropped.
            chartStyle.series.Clear();

            // Each channel reuses its saved colour and thickness if its tag was matched, otherwise
            // it gets a colour from its unit parameters or from the default palette.
            for (int i = 0; i < channels.Count; i++)
            {
                int found = chartSeries.FindIndex(x => (x.tag == (channels[i].unitConnection + channels[i].channelName)));
                if (found != -1)
                {
                    chartStyle.series.Add(chartSeries[found]);
                }
                else
                {
                    var brush = UnitList.GetColorFromParameters(channels[i].Parameters);
                    if (brush == null)
                    {
                        // The palette index wraps by channel position: with a palette of 8
                        // colours, channel index 9 gets colour 9 % 8 = 1.
                        chartStyle.series.Add(new LineViewSettingsType()
                        {
                            tag = channels[i].unitConnection + channels[i].channelName
                            ,
                            lineColor = MyGlobals.defaultLineColors[i % MyGlobals.defaultLineColors.Length]
                            ,
                            lineThickness = MyGlobals.DefaultLineThickness
                        });
                    }
                    else
                        chartStyle.series.Add(new LineViewSettingsType()
                        {
                            tag = channels[i].unitConnection + channels[i].channelName
                            ,
                            lineColor = (Color)(brush.GetValue(SolidColorBrush.ColorProperty))
                            ,
                            lineThickness = MyGlobals.DefaultLineThickness
                        });
                }
            }


            // BeginUpdate and EndUpdate bracket the removal and re-creation of cursors, Y axes and
            // series.
            chart.BeginUpdate();

            if (chart.ViewXY.Annotations != null)
                RemoveAllAnnotatons();


            if (chart.ViewXY.LineSeriesCursors != null)
                chart.ViewXY.LineSeriesCursors.Clear();
            // A new axis state replaces the old one, so earlier per-channel min/max values and
            // per-axis ranges are discarded.
            if (currentAxesState != null) currentAxesState = null;
            currentAxesState = new CurrentAxeStateType();

            // All Y axes are removed; the new ones are added in the order of chartStyle.axes, so
            // both lists share the same indices.
            chart.ViewXY.YAxes.Clear();


            if (chartStyle.axes == null)
                chartStyle.axes = new List<AxisSettingsType>();
            List<AxisSettingsType> chartAxes = new List<AxisSettingsType>();


            // channelsMinMax gets one empty entry per channel, in channel order.
            currentAxesState.channelsMinMax = new List<MinMaxDoubleType>();
            foreach (ChannelViewType channel in channels)
            {
                currentAxesState.channelsMinMax.Add(new MinMaxDoubleType());

                // One axis is made per distinct channelUnitNameUser, in order of first appearance.
                // Saved settings for that name are reused, otherwise defaults are used. Example:
                // units V, A, V give axes [V, A].
                if (!chartAxes.Exists(x => (x.name == channel.channelUnitNameUser)))
                {
                    int found = chartStyle.axes.FindIndex(x => (x.name == channel.channelUnitNameUser));
                    if (found == -1)
                    {
                        chartAxes.Add(new AxisSettingsType()
                        {
                            name = channel.channelUnitNameUser
                            ,
                            isAutoScalingEnabled = MyGlobals.DefaultIsAutoScalingEnabled
                            ,
                            scaleRangeMin = MyGlobals.DefaultAxisYScaleRangeMin
                            ,
                            scaleRangeMax = MyGlobals.DefaultAxisYScaleRangeMax
                            ,
                            isMajorDivManual = MyGlobals.DefaultIsMajorDivManual
                            ,
                            majorDiv = MyGlobals.DefaultMajorDiv
                            ,
                            logarithmicScale = false
                        });
                    }
                    else
                        chartAxes.Add(new AxisSettingsType()
                        {
                            name = chartStyle.axes[found].name
                            ,
                            isAutoScalingEnabled = chartStyle.axes[found].isAutoScalingEnabled
                            ,
                            scaleRangeMin = chartStyle.axes[found].scaleRangeMin
                            ,
                            scaleRangeMax = chartStyle.axes[found].scaleRangeMax
                            ,
                            isMajorDivManual = chartStyle.axes[found].isMajorDivManual
                            ,
                            majorDiv = chartStyle.axes[found].majorDiv
                            ,
                            logarithmicScale = chartStyle.axes[found].logarithmicScale
                        }
                    );
                }

                // Stores the channel's axis index; for units V, A, V this gives 0, 1, 0.
                channel.yAxisId = chartAxes.FindIndex(x => (x.name == channel.channelUnitNameUser));
            }

            // The saved axis list is replaced by copies of chartAxes, so axes for units no longer
            // present are dropped. lockRescaling is not among the copied fields.
            chartStyle.axes.Clear();

            foreach (AxisSettingsType def in chartAxes)
            {
                chartStyle.axes.Add(new AxisSettingsType()
                {
                    name = def.name
                    ,
                    isAutoScalingEnabled = def.isAutoScalingEnabled
                    ,
                    scaleRangeMin = def.scaleRangeMin
                    ,
                    scaleRangeMax = def.scaleRangeMax
                    ,
                    isMajorDivManual = def.isMajorDivManual
                    ,
                    majorDiv = def.majorDiv
                    ,
                    logarithmicScale = def.logarithmicScale
                }
                );
            }


            // Creates one chart Y axis per saved axis entry, at the same index.
            for (int i = 0; i < chartStyle.axes.Count; i++)
            {
                AxisY chartYAxis = new AxisY(chart.ViewXY);
                // The Tag holds the unit name that the axis handlers below use to find this axis's
                // saved settings.
                chartYAxis.Tag = chartStyle.axes[i].name;
                chartYAxis.AxisThickness = 1;
                chartYAxis.Title.Font = new WpfFont("Arial");
                chartYAxis.LabelsFont = new WpfFont("Arial");
                chartYAxis.Title.Font.Italic = false;
                chartYAxis.Title.Font.Bold = false;

                chartYAxis.Title.Shadow.Style = TextShadowStyle.None;
                chartYAxis.RangeChanged += axisY_RangeChanged;
                chartYAxis.MouseDoubleClick += axisY_MouseDoubleClick;

                chart.ViewXY.YAxes.Add(chartYAxis);

                // currentAxesState.YAxes is kept parallel to the chart's YAxes, each starting with
                // Min and Max set to -1.
                currentAxesState.YAxes.Add(new CurrentYAxisType() { Min = -1, Max = -1 });

                chartYAxis.MajorGrid.Pattern = unchecked((LinePattern)0xffffffff);
                chartYAxis.Title.AllowDragging = false;
                chartYAxis.Title.Font.Bold = false;
                chartYAxis.Title.Highlight = ElvaRo.WPF.Charting.Highlight.None;
                chartYAxis.Title.VerticalAlign = YAxisTitleAlignmentVertical.Center;
                chartYAxis.Title.Angle = 90;
                chartYAxis.Title.DistanceToAxis = 10;
                chartYAxis.Highlight = ElvaRo.WPF.Charting.Highlight.Simple;
                chartYAxis.PreferEndPointLabelsOverNearbyMajorTick = true;
            }

            // Any earlier series are removed. The new series are created empty, and this method
            // adds no data points.
            chart.ViewXY.PointLineSeries.Clear();

            // When channels come from more than one unit, series titles are prefixed with a short
            // unit name so they can be told apart.
            int unitNumber = FindUnitNumber(channels);
            foreach (ChannelViewType channel in channels)
            {
                int foundIndex = chartStyle.axes.FindIndex(x => (x.name == channel.channelUnitNameUser));

                // The series is bound to the single X axis and to the Y axis whose saved name
                // matches the channel's unit name. That index is the same as channel.yAxisId.
                PointLineSeries pointLineSeries1 = new PointLineSeries(chart.ViewXY, chart.ViewXY.XAxes[0], chart.ViewXY.YAxes[foundIndex]);

                if (unitNumber > 1)
                    pointLineSeries1.Title.Text = FindTextShort(channel.unitNameUser) + ": " + channel.channelNameUser;
                else
                    pointLineSeries1.Title.Text = channel.channelNameUser;

                // Series ignore mouse interaction; zooming and panning are done through the axes
                // and the view.
                pointLineSeries1.AllowUserInteraction = false;
                pointLineSeries1.Highlight = ElvaRo.WPF.Charting.Highlight.Simple;


                chart.ViewXY.PointLineSeries.Add(pointLineSeries1);

            }
            chart.EndUpdate();

            // Applies the saved digital view style after the chart update is finished.
            ShowDigitalView(ldData.chartViewSettings.DigitalViewStyle);
        }

        
        
        /// <summary>
        /// Rescales only the X axis. From None the mode goes back to None. From any other mode it
        /// ends as XAndSelectedY, not the mode it had before.
        /// </summary>
        private void axisX_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (rescalingMode == RescalingMode.None)
            {
                rescalingMode = RescalingMode.OnlyX;
                RescaleAxes(true);
                rescalingMode = RescalingMode.None;
            }
            else
            {
                rescalingMode = RescalingMode.OnlyX;
                RescaleAxes(true);
                rescalingMode = RescalingMode.XAndSelectedY;
            }
        }

        /// <summary>
        /// Any X range change, from the user or from code, sets the mode to None before the
        /// visible-range handling runs.
        /// </summary>
        private void axisX_RangeChanged(object sender, RangeChangedEventArgs e)
        {
            rescalingMode = RescalingMode.None;
            ChartVisibleChanged();
        }

        /// <summary>
        /// Clears the axis's lockRescaling flag so RescaleAxes may fit it again, then rescales only
        /// the Y axes.
        /// </summary>
        private void axisY_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Skipped while rescalingMode is InFunction.
            if (rescalingMode == RescalingMode.InFunction) return;

            if (ldData.chartViewSettings == null) return;
            if (ldData.chartViewSettings.axes == null) return;

            AxisY axis = sender as AxisY;
            // The clicked axis is matched to its saved settings through the unit name stored in
            // its Tag.
            int found = ldData.chartViewSettings.axes.FindIndex(x => (x.name == (String)axis.Tag));
            if (found != -1)
            {
                // An axis whose Tag matches no saved entry is still rescaled below, but it has no
                // lock flag to clear.
                ldData.chartViewSettings.axes[found].lockRescaling = false;
            }

            if (rescalingMode == RescalingMode.None)
            {
                rescalingMode = RescalingMode.OnlyY;
                RescaleAxes(true);
                rescalingMode = RescalingMode.None;
            }
            else
            {
                rescalingMode = RescalingMode.OnlyY;
                RescaleAxes(true);
                rescalingMode = RescalingMode.XAndSelectedY;
            }
        }

        /// <summary>
        /// Treats a Y range change as a manual setting of that axis. It locks the axis against
        /// auto-rescaling, rescales in OnlyY mode, then refreshes the visible range.
        /// </summary>
        private void axisY_RangeChanged(object sender, RangeChangedEventArgs e)
        {
            AxisBase axis = sender as AxisBase;
            // Range changes made while rescalingMode is InFunction return here, so they neither
            // lock the axis nor start another rescale.
            if (rescalingMode == RescalingMode.InFunction) return;

            if (ldData.chartViewSettings == null) return;
            if (ldData.chartViewSettings.axes == null) return;

            int found = ldData.chartViewSettings.axes.FindIndex(x => (x.name == (String)axis.Tag));
            if (found != -1)
            {
                // Setting lockRescaling marks this axis as manually ranged, which a later
                // double-click on the axis clears.
                ldData.chartViewSettings.axes[found].lockRescaling = true;
                if (rescalingMode == RescalingMode.None)
                {
                    rescalingMode = RescalingMode.OnlyY;
                    RescaleAxes(true);
                    rescalingMode = RescalingMode.None;
                }
                else
                {
                    rescalingMode = RescalingMode.OnlyY;
                    RescaleAxes(true);
                    rescalingMode = RescalingMode.XAndSelectedY;
                }
            }
            // Runs for every Y range change that gets past the early returns, even when the axis
            // name matched no saved entry.
            ChartVisibleChanged();
        }
    }
}
