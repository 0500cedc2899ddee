/*
 * Runs the main window's context-menu actions and builds its control tree in code. Most handlers
 * branch on dataViewerOption: the table view exports its DataTable to a delimited text file, while
 * the chart and digital views export, copy or save a bitmap made by PrepareScreenShot. Other
 * actions open modal dialogs that edit ldData: settings, alarms, horizontal lines and virtual
 * channels. Each then refreshes the affected view or calls SaveSettings, and X-axis zero changes
 * redraw through RunChartView. Replay runs through a modeless window whose callbacks toggle the
 * shared replayEnabled, replayStart and replaySpeed fields. InitializeComponent must run before
 * any handler, because it creates every control field and hooks up the events.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Drawing;
using System.IO;
using System.Data;
using System.Globalization;
using System.Xml.Serialization;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using System.ComponentModel;
using System.Windows.Threading;
using System.Reflection;

using dmslib;
using dct;

using ElvaRo;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Annotations;
using ElvaRo.WPF.Charting.SeriesXY;
using ViewXY = ElvaRo.WPF.Charting.Views.ViewXY;
using ElvaRo.WPF.Charting.Views.ViewXY;
using ElvaRo.WPF.Charting.Views;

using Xceed.Wpf.Toolkit;
using System.Drawing.Printing;

using Point = System.Windows.Point;
using Color = System.Windows.Media.Color;

using WindowResizeBar;

using System.Windows.Forms;

using print;

namespace DataViewer
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Static and not readonly, so one value is shared by every MainWindow instance and can be
        /// changed at run time.
        /// </summary>
        private static int MAX_NUMBER_OF_EVENTS_TO_SHOW = 100;
        private static int NUMBER_OF_EVENTS_ANN_REORDER_LIMIT = 90;
        private static int NUMBER_OF_EVENTS_LIST_LIMIT = 40;

        /// <summary>
        /// These control fields are created and wired in InitializeComponent; until it runs they
        /// are null.
        /// </summary>
        internal System.Windows.Controls.Grid gdMainWindow;
        internal System.Windows.Controls.Border bdChartView;
        internal System.Windows.Controls.Label lblTitle;
        internal System.Windows.Controls.WrapPanel wpLegendOutside1;
        internal System.Windows.Controls.Grid gdDigitalView;
        internal System.Windows.Controls.ScrollViewer svDigitalView;
        internal System.Windows.Controls.Grid gdDigitalWiev;
        internal System.Windows.Controls.Label lblCurrentDataTime;
        internal System.Windows.Controls.StackPanel spDigitalView;
        internal System.Windows.Controls.Canvas csRect;
        internal System.Windows.Controls.Image imageValueBox;
        internal System.Windows.Controls.WrapPanel wpLegendOutside2;
        internal System.Windows.Controls.DockPanel spChartView;
        internal System.Windows.Controls.Grid gdChartView;
        internal System.Windows.Controls.Grid gdChart;
        internal System.Windows.Controls.WrapPanel wpLegendInside;
        internal System.Windows.Controls.Canvas canvasHorizontalLines;
        internal System.Windows.Controls.Canvas canvas;
        internal System.Windows.Shapes.Rectangle rctFilterRegion;
        internal print.MouseOverValueBox ucTimeAndValueBox;
        internal DataViewer.CrossPointSymbol ucCrossPointTimeAndValue;
        internal System.Windows.Controls.DockPanel dpDataTableView;
        internal Xceed.Wpf.Toolkit.DateTimePicker dtpStartTime;
        internal Xceed.Wpf.Toolkit.DateTimePicker dtpStopTime;
        internal System.Windows.Controls.RadioButton rbFilter2;
        internal System.Windows.Controls.ComboBox cbNrOfRecords;
        internal System.Windows.Controls.RadioButton rbFilter1;
        internal System.Windows.Controls.ComboBox cbFilter;
        internal System.Windows.Controls.Button BtnDataTableViewApply;
        internal System.Windows.Controls.Button btnDataTableRefresh;
        internal System.Windows.Controls.Grid gdDataTableView;
        internal System.Windows.Controls.DockPanel dpTable;
        internal System.Windows.Controls.Label lblTitle2;
        internal System.Windows.Controls.DataGrid dgTable;
        /// <summary>
        /// Items of the DataGrid's own context menu, separate from cmMenu, which belongs to
        /// gdMainWindow.
        /// </summary>
        internal System.Windows.Controls.MenuItem cmDataTableViewSetNewValue;
        internal System.Windows.Controls.MenuItem cmDataTableViewSelectAll;
        internal System.Windows.Controls.MenuItem cmDataTableViewUnselectAll;
        /// <summary>
        /// Gets no Click handler; it is bound to ApplicationCommands.Copy, so the command is routed
        /// to the focused DataGrid, which copies its selected cells.
        /// </summary>
        internal System.Windows.Controls.MenuItem cmDataTableViewCopy;
        internal System.Windows.Controls.ProgressBar pbDataTableViewLoading;
        internal WindowResizeBar.ResizeBar ucResizeBar;
        internal WindowResizeBar.CloseButton ucCloseButton;
        internal System.Windows.Shapes.Rectangle rctWindowCover;
        internal System.Windows.Controls.Label lblConnectingToServer;
        internal System.Windows.Controls.Grid gdDemo;
        internal System.Windows.Controls.Label lblDemo;
        /// <summary>
        /// Root context menu of gdMainWindow; its Opened event and the Loaded events of
        /// cmEventLogger, cmXAxis and cmAddGrowingOverTime refresh item state.
        /// </summary>
        internal System.Windows.Controls.ContextMenu cmMenu;
        internal System.Windows.Controls.MenuItem cmView;
        internal System.Windows.Controls.MenuItem cmRectangleFunction;
        internal System.Windows.Controls.MenuItem cmRectFuncZooming;
        internal System.Windows.Controls.MenuItem cmRectFuncFiltering;
        internal System.Windows.Controls.MenuItem cmRectFuncShowInDurationMode;
        internal System.Windows.Controls.MenuItem cmRectFuncShowInLogMode;
        internal System.Windows.Controls.MenuItem cmRectFuncReset;
        internal System.Windows.Controls.MenuItem cmChannels;
        internal System.Windows.Controls.MenuItem cmSetVirtualChannels;
        internal System.Windows.Controls.MenuItem cmEventLogger;
        internal System.Windows.Controls.MenuItem cmAddEvent;
        internal System.Windows.Controls.MenuItem cmShowEvents;
        /// <summary>
        /// Like cmShowEvents, these filter items are made checkable and all share the
        /// cmShowEvents_Click handler.
        /// </summary>
        internal System.Windows.Controls.MenuItem cmShowInfo;
        internal System.Windows.Controls.MenuItem cmShowWarnings;
        internal System.Windows.Controls.MenuItem cmShowAlarms;
        internal System.Windows.Controls.MenuItem cmShowOnlyActive;
        internal System.Windows.Controls.MenuItem cmAnnotationStyle;
        internal System.Windows.Controls.MenuItem cmAnnotationStyle_Short;
        internal System.Windows.Controls.MenuItem cmAnnotationStyle_ShortWithList;
        internal System.Windows.Controls.MenuItem cmAnnotationStyle_Horizontal;
        internal System.Windows.Controls.MenuItem cmAnnotationStyle_Vertical;
        internal System.Windows.Controls.MenuItem cmAnnotation;
        internal System.Windows.Controls.MenuItem cmAddAnnotationWithCursor;
        internal System.Windows.Controls.MenuItem cmAddGrowingOverTime;
        internal System.Windows.Controls.MenuItem cmAddEmptyAnnotation;
        internal System.Windows.Controls.MenuItem cmAnnotationRectangle;
        internal System.Windows.Controls.MenuItem cmAnnotationRectangleArrow;
        internal System.Windows.Controls.MenuItem cmAnnotationRoundedRectangle;
        internal System.Windows.Controls.MenuItem cmAnnotationRoundedRectangleArrow;
        internal System.Windows.Controls.MenuItem cmAnnotationArrow;
        internal System.Windows.Controls.MenuItem cmAnnotationCallout;
        internal System.Windows.Controls.MenuItem cmAnnotationRoundedCallout;
        internal System.Windows.Controls.MenuItem cmAnnotationEllipse;
        internal System.Windows.Controls.MenuItem cmAnnotationEllipseArrow;
        internal System.Windows.Controls.MenuItem cmAnnotationTriangle;
        internal System.Windows.Controls.MenuItem cmAnnotationTriangleArrow;
        internal System.Windows.Controls.MenuItem cmAlarms;
        internal System.Windows.Controls.MenuItem cmHorizontalLines;
        internal System.Windows.Controls.MenuItem cmXAxis;
        internal System.Windows.Controls.MenuItem cmXAxisSetZero;
        internal System.Windows.Controls.MenuItem cmXAxisResetZero;
        internal System.Windows.Controls.MenuItem cmReplay;
        internal System.Windows.Controls.MenuItem cmPrint;
        internal System.Windows.Controls.MenuItem cmExport;
        internal System.Windows.Controls.MenuItem cmCopyToClipboard;
        internal System.Windows.Controls.MenuItem cmSettingsAll;

        /// <summary>
        /// Table view writes a text file built from the DataTable behind dgTable; chart and digital
        /// views hand a screenshot to ExportDialog.
        /// </summary>
        private void cmExport_Click(object sender, RoutedEventArgs e)
        {
            if (dataViewerOption == Constants.DATATABLEVIEW)
            {
                if (dgTable == null) return;
                // ItemsSource must be a DataView; anything else leaves dt null and the export
                // silently does nothing.
                DataView dataView = dgTable.ItemsSource as System.Data.DataView;
                DataTable dt = dataView?.Table;
                if (dt == null) return;
                DataExportOptionsType dataExportOptionsType = new DataExportOptionsType();
                ExportData exportData = null;                
                // The dialog returns both the target file name and the export options, which
                // ExportData uses for separators and date format.
                DMSSafeFileDialog dMSSafeFileDialog = new DMSSafeFileDialog(dictionary, mainData);
                string fileName = "";
                
                if (dMSSafeFileDialog.ShowWindow("DataTable", out fileName,out dataExportOptionsType))
                {
                    exportData = new ExportData(mainData, dataExportOptionsType);                    

                    // Create Headers
                    List<string> channelNames = new List<string>();                    
                    // With more than one unit, each channel header gets a unit prefix so that
                    // channels with the same name on different units stay distinct.
                    int chCount = ChannelViewType.GetNumberOfUnits(ldData.channelList);
                    StringBuilder sb = new StringBuilder();

                    // The first two table columns keep their own names. Channel headers come from
                    // ldData.channelList, not from dt.Columns, so headers and values line up only
                    // when the remaining columns follow channelList order.
                    for (int i = 0; i < 2; i++)  //2 headers before channels
                    {
                        channelNames.Add(dt.Columns[i].ColumnName);
                    }
                    foreach (ChannelViewType ch in ldData.channelList)
                    {
                        if (chCount > 1)
                            channelNames.Add(FindTextShort(ch.unitNameUser) + ": " + ch.channelNameUser + " [" + ch.channelUnitNameUser + "]");
                        else
                            channelNames.Add(ch.channelNameUser + " [" + ch.channelUnitNameUser + "]");
                    }

                    // GetChannelNamesString joins the collected names into the single header line.
                    sb.Append(exportData.GetChannelNamesString(channelNames) + Environment.NewLine);

                    // Get the records
                    string dtFormat = exportData.DateTimeFormatDefault();
                    foreach (DataRow row in dt.Rows)
                    {
                        for (int i = 0; i < dt.Columns.Count; i++)
                        {
                            // Only string cells are written as text; a cell of any other type,
                            // such as DBNull, produces just the separator, i.e. an empty field.
                            if (row[i].GetType() == typeof(string))
                            {
                                // Column 0 is copied verbatim, followed by the separator.
                                if (i == 0)
                                {                                    
                                    sb.Append(row[i].ToString() + exportData.DataSeparator());
                                }
                                else if (i == 1)
                                {                                  
                                    string dt_temp = row[i].ToString();                                    
                                    // Column 1 is parsed with the exporter's default date format
                                    // in the invariant culture and rewritten in the chosen output
                                    // format; text that fails to parse is written unchanged.
                                    if (DateTime.TryParseExact(dt_temp, dtFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime result))
                                    {                                        
                                        sb.Append(exportData.ConvertDateTimeFormat(result) + exportData.DataSeparator());
                                    }
                                    else sb.Append(row[i].ToString() + exportData.DataSeparator());
                                }
                                else
                                {
                                    string temp = row[i].ToString();
                                    // Both '.' and ',' become the configured decimal separator,
                                    // e.g. "12.5" with separator "," is written as "12,5".
                                    temp = temp.Replace(".", exportData.DecimalSeparator()).Replace(",", exportData.DecimalSeparator());
                                    sb.Append(temp + exportData.DataSeparator());
                                }
                            }
                            else
                                sb.Append(exportData.DataSeparator());
                        }
                        // Every field, the last included, is followed by the separator, so each
                        // line ends with a separator before the newline.
                        sb.Append(Environment.NewLine);
                    }

                    if (!string.IsNullOrEmpty(fileName))
                    {
                        // Encoding.Unicode writes UTF-16 little-endian with a byte-order mark;
                        // nothing is written when the dialog gave an empty name.
                        System.IO.File.WriteAllText(fileName, sb.ToString(), Encoding.Unicode);
                    }


                    
                }
            }
            else
            {
                RenderTargetBitmap bmp = PrepareScreenShot();
                // The suggested name is the first channel's job name with '.', '/' and ':'
                // removed, plus the window title; this needs channelList to have at least one
                // entry.
                ExportDialog export = new ExportDialog(bmp, dictionary, ldData.channelList[0].jobName.Replace(".", "").Replace("/", "").Replace(":", "") + " " + ldData.WindowTitle);
                export.Owner = this;
                export.ShowDialog();
            }

        }

        private void cmCopyToClipboard_Click(object sender, RoutedEventArgs e)
        {
            // Puts the same bitmap PrepareScreenShot builds for export on the clipboard.
            RenderTargetBitmap bmp = PrepareScreenShot();            
            System.Windows.Clipboard.SetImage(bmp);            
        }

        /// <summary>
        /// Renders at 96 DPI, so one pixel equals one device-independent unit. Sizes are truncated
        /// by the int cast, e.g. a width of 800.6 gives 800 pixels.
        /// </summary>
        private RenderTargetBitmap PrepareScreenShot()
        {
            double dpiX = 96d;
            double dpiY = 96d;
            RenderTargetBitmap bmp = null;
            if (dataViewerOption == Constants.CHARTVIEW)
            {
                // The bitmap is sized to bdChartView but the whole window is rendered into it from
                // its top-left corner, so it holds that corner region of the window.
                bmp = new RenderTargetBitmap((int)bdChartView.ActualWidth, (int)bdChartView.ActualHeight, dpiX, dpiY, PixelFormats.Pbgra32);
                bmp.Render(this);                
            }
            else if (dataViewerOption == Constants.DIGITALVIEW)
            {
                bmp = new RenderTargetBitmap((int)bdChartView.ActualWidth, (int)bdChartView.ActualHeight, dpiX, dpiY, PixelFormats.Pbgra32);                
                bmp.Render(this);
            }
            else // Table
            {                                
                // The table branch renders only dpTable, with 10 extra pixels in each dimension.
                bmp = new RenderTargetBitmap((int)dpTable.ActualWidth + 10, (int)dpTable.ActualHeight + 10, dpiX, dpiY, PixelFormats.Pbgra32);
                bmp.Render(dpTable);
            }
            return bmp;
        }

       
        /// <summary>
        /// The two flags passed to ChartAndDigitalViewSettings differ per view: digital true/false,
        /// chart true/true, table false/false.
        /// </summary>
        private void cmSettingsAll_Click(object sender, RoutedEventArgs e)
        {
            if (dataViewerOption == Constants.DIGITALVIEW)
            {
                ChartAndDigitalViewSettings settings = new ChartAndDigitalViewSettings(ldData, true, false, gaugeMode);
                settings.Owner = this;
                settings.ShowDialog();
            }
            else if (dataViewerOption == Constants.CHARTVIEW)
            {                
                if (chart != null)
                {
                    if (chart.ViewXY != null)
                    {
                        if (chart.ViewXY.XAxes != null)
                        {
                            // The chart dialog opens only when the chart has at least one X axis;
                            // otherwise nothing is shown, but SaveSettings below still runs.
                            if (chart.ViewXY.XAxes.Count > 0)
                            {
                                ChartAndDigitalViewSettings settings = new ChartAndDigitalViewSettings(ldData, true, true, gaugeMode);
                                settings.Owner = this;
                                settings.ShowDialog();
                            }
                        }
                    }
                }
            }
            else // Data Table View
            {
                ChartAndDigitalViewSettings settings = new ChartAndDigitalViewSettings(ldData, false, false, gaugeMode);
                settings.Owner = this;
                settings.ShowDialog();
            }
            // Runs after the modal dialog closes, so any edits it made to ldData are persisted.
            SaveSettings();
        }


        private void cmReplay_Click(object sender, RoutedEventArgs e)
        {
            // Disabled while the replay window is open; rp_windowClosing enables it again, so only
            // one replay window can be opened from this menu.
            cmReplay.IsEnabled = false;
            // Places the replay window's position a quarter of the main window's height down and
            // half its width across.
            Replay rp = new Replay(ResizeWindow.GetWindowCoordinates(this).Top + ResizeWindow.GetWindowCoordinates(this).Height / 4, ResizeWindow.GetWindowCoordinates(this).Left + ResizeWindow.GetWindowCoordinates(this).Width / 2);            
            rp.buttonPressed += new Replay.ButtonPressed(rp_buttonPressed);
            rp.speedChanged += new Replay.SpeedChanged(rp_speedChanged);
            rp.windowClosing += new Replay.WindowClosing(rp_windowClosing);
            rp.Owner = this;
            rp.Show();
            // Replay mode starts with replayStart false before the chart is redrawn; CONTINUE sets
            // it true and PAUSE clears it.
            replayEnabled = true;
            replayStart = false;            
            RunChartView(ldData);
        }

        void rp_windowClosing()
        {
            // Leaving replay mode restores the menu item and clears replayEnabled.
            cmReplay.IsEnabled = true;
            replayEnabled = false;
        }

        void rp_speedChanged(int speed)
        {
            // Stores the speed chosen in the replay window in replaySpeed.
            replaySpeed = speed;
        }

        void rp_buttonPressed(Replay.Buttons btn)
        {
            if (btn == Replay.Buttons.PLAY)
            {
                // PLAY rebuilds the chart from ldData rather than just toggling replayStart.
                RunChartView(ldData);
            }
            else if (btn == Replay.Buttons.PAUSE)
            {
                replayStart = false;
            }
            else if (btn == Replay.Buttons.CONTINUE)
            {
                replayStart = true;
            }
        }

        private void cmJobReportSaveAndExit_Click(object sender, RoutedEventArgs e)
        {
            // The report is written before closing, so the screenshot is taken while the window is
            // still shown.
            JobReportSave();
            Close();
        }

        /// <summary>
        /// In table view with a settings destination set, the grid layout is read into ldData and
        /// saved first. The picture file is written in every view.
        /// </summary>
        private void JobReportSave()
        {
            if(dataViewerOption == Constants.DATATABLEVIEW)
            {
                if (!string.IsNullOrWhiteSpace(jobReportDestinationSettingsFile))
                {                    
                    // Settings are saved only when ConvertDataGrid.GetProperties reports success.
                    if(ConvertDataGrid.GetProperties(dgTable,0,1, out ConvertDataGrid.DataGridProperties dataGridProperties))
                    {
                        ldData.dataGridProperties = dataGridProperties;
                        SaveSettings();
                    }
                    
                }
            }
            RenderTargetBitmap bmp = PrepareScreenShot();
            ExportDialog.ExportBitmapToFile(bmp, jobReportDestinationPictureFile);
        }

        private void cmAlarms_Click(object sender, RoutedEventArgs e)
        {            
            // Modal dialog; the alarm lines and the digital view are refreshed only after it
            // closes, so they reflect the edited settings.
            AlarmSettings alarmSettings = new AlarmSettings(ldData, dictionary);
            alarmSettings.Owner = this;
            alarmSettings.ShowDialog();
            AddOrRefreshAlarmsLines();
            UpdateDigitalView(ldData);
            SaveSettings();
        }

        private void cmHorizontalLines_Click(object sender, RoutedEventArgs e)
        {
            // Requires a chart with at least one Y axis and loaded data; otherwise the click does
            // nothing.
            if (chart == null) return;
            if (chart.ViewXY == null) return;
            if (chart.ViewXY.YAxes == null) return;
            if (chart.ViewXY.YAxes.Count == 0) return;
            if (ldData == null) return;

            // A missing list is created and stored in ldData before the dialog, so HorizontalLines
            // edits the same list that is later saved.
            if (ldData.HorizontalLines == null) ldData.HorizontalLines = new List<HorizontalLine>();

            List<String> axesName = new List<String>();
            // Each axis Tag is cast to String, so a Tag of another type throws here; a null Tag
            // adds a null name.
            foreach (AxisY axis in chart.ViewXY.YAxes) axesName.Add((String)axis.Tag);

            

            HorizontalLines hr = new HorizontalLines(ldData.HorizontalLines,axesName);
            hr.Owner = this;
            hr.ShowDialog();

            // Redraws the lines from ldData.HorizontalLines after the dialog has changed them.
            AddRefreshOrRemoveHorizontalLines();
            SaveSettings();
        }

        private void cmXAxisSetZero_Click(object sender, RoutedEventArgs e)
        {            
            // A zero point can be set only in duration mode.
            if (!ldData.chartViewSettings.axisX.durationMode) return;
            try
            {
                DateTime dt = DateTime.Now;
                // Uses the mouse position saved when the menu opened, not the current one, since
                // the menu itself has moved the pointer.
                if (chart.ViewXY.IsPositionOverGraphArea((int)mousePointWhenCmOpened.X, (int)mousePointWhenCmOpened.Y))
                {
                    if (chart.ViewXY.XAxes[0].CoordToValue((int)mousePointWhenCmOpened.X, out double xValuee))
                    {
                        // Points outside the current X range are ignored.
                        if (xValuee < currentAxesState.XMin) return;
                        if (xValuee > currentAxesState.XMax) return;
                        xValuee -= currentAxesState.XMin;

                        // The offset is measured from XMin and truncated, e.g. XMin 100 and a
                        // click at 237.8 give startPointOffset 137.
                        xValuee = (int)xValuee;

                        ldData.chartViewSettings.axisX.startPoint = true;
                        ldData.chartViewSettings.axisX.startPointOffset = (int)xValuee;
                        RunChartView(ldData);
                    }
                }
            }
            catch
            {                            
            }
        }

        private void cmXAxisResetZero_Click(object sender, RoutedEventArgs e)
        {
            // Redraws only when a start point was set; otherwise the click changes nothing.
            if (ldData.chartViewSettings.axisX.startPoint)
            {
                ldData.chartViewSettings.axisX.startPoint = false;
                RunChartView(ldData);
            }
        }

        /// <summary>
        /// Recomputes the enabled state when the submenu loads. Outside chart view, or with missing
        /// settings, it returns early and leaves the previous state.
        /// </summary>
        private void cmXAxis_Loaded(object sender, RoutedEventArgs e)
        {
            if (dataViewerOption != Constants.CHARTVIEW) return;
            if (ldData == null) return;
            if (ldData.chartViewSettings == null) return;
            if (ldData.chartViewSettings.axisX == null) return;

            // cmXAxis Enabled
            if (ldData.chartViewSettings.axisX.durationMode) cmXAxis.IsEnabled = true;
            else cmXAxis.IsEnabled = false;

            // cmXAxisResetZero Enabled
            if (ldData.chartViewSettings.axisX.startPoint) cmXAxisResetZero.IsEnabled = true;
            else cmXAxisResetZero.IsEnabled = false;
        }


        private void cmSetVirtualChannels_Click(object sender, RoutedEventArgs e)
        {
            DateTime dt = DateTime.Now;
            
            // The time defaults to now and is replaced by the time under the saved mouse position
            // when the menu was opened over the graph area.
            if (chart.ViewXY.IsPositionOverGraphArea((int)mousePointWhenCmOpened.X, (int)mousePointWhenCmOpened.Y))
            {
                if (chart.ViewXY.XAxes[0].CoordToValue((int)mousePointWhenCmOpened.X, out double xValuee))
                {
                    dt = AxisValueToDateTime(xValuee, GetXAxisOffset());
                }
            }
            
            // Clamps the time to the visible X range, e.g. a current time past the axis maximum is
            // replaced by the time at the maximum.
            if (DateTimeToAxisValue(dt, GetXAxisOffset()) < chart.ViewXY.XAxes[0].Minimum) dt = AxisValueToDateTime(chart.ViewXY.XAxes[0].Minimum, GetXAxisOffset());
            if (DateTimeToAxisValue(dt, GetXAxisOffset()) > chart.ViewXY.XAxes[0].Maximum) dt = AxisValueToDateTime(chart.ViewXY.XAxes[0].Maximum, GetXAxisOffset());            
            
            // Uses the job at currentDbIndex and currentJobIndex, so both indexes must be valid
            // for databaseList.
            SetVirtualChannels setVirtualChannels = new SetVirtualChannels(databaseList[currentDbIndex].jobList[currentJobIndex],dt, ldData.channelList);
            setVirtualChannels.Owner = this;
            setVirtualChannels.ShowDialog();
        }


        /// <summary>
        /// Builds the window layout and connects its event handlers.
        /// </summary>
        public void InitializeComponent()
        {
            this.Loaded += new System.Windows.RoutedEventHandler(this.Window_Loaded);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.Window_Closing);
            this.SizeChanged += new System.Windows.SizeChangedEventHandler(this.Window_SizeChanged);
            this.Closed += new System.EventHandler(this.Window_Closed);

            // Main grid
            this.gdMainWindow = new System.Windows.Controls.Grid();
            this.gdMainWindow.ContextMenuOpening += new System.Windows.Controls.ContextMenuEventHandler(this.gdMainWindow_ContextMenuOpening);
            this.gdMainWindow.MouseDown += new System.Windows.Input.MouseButtonEventHandler(this.gdMainWindow_MouseDown);
            this.Content = this.gdMainWindow;

            // Chart and digital view
            this.bdChartView = new System.Windows.Controls.Border();
            System.Windows.Controls.DockPanel chartViewContent = new System.Windows.Controls.DockPanel();
            this.bdChartView.Child = chartViewContent;

            this.lblTitle = new System.Windows.Controls.Label();
            System.Windows.Controls.DockPanel.SetDock(this.lblTitle, System.Windows.Controls.Dock.Top);
            chartViewContent.Children.Add(this.lblTitle);

            this.wpLegendOutside1 = new System.Windows.Controls.WrapPanel();
            System.Windows.Controls.DockPanel.SetDock(this.wpLegendOutside1, System.Windows.Controls.Dock.Top);
            chartViewContent.Children.Add(this.wpLegendOutside1);

            this.wpLegendOutside2 = new System.Windows.Controls.WrapPanel();
            System.Windows.Controls.DockPanel.SetDock(this.wpLegendOutside2, System.Windows.Controls.Dock.Bottom);
            chartViewContent.Children.Add(this.wpLegendOutside2);

            System.Windows.Controls.Grid viewsGrid = new System.Windows.Controls.Grid();
            chartViewContent.Children.Add(viewsGrid);

            this.gdDigitalView = new System.Windows.Controls.Grid();
            viewsGrid.Children.Add(this.gdDigitalView);

            this.svDigitalView = new System.Windows.Controls.ScrollViewer();
            this.svDigitalView.MouseMove += new System.Windows.Input.MouseEventHandler(this.svDigitalView_MouseMove);
            this.svDigitalView.MouseLeave += new System.Windows.Input.MouseEventHandler(this.svDigitalView_MouseLeave);
            this.svDigitalView.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(this.svDigitalView_MouseLeftButtonUp);
            this.gdDigitalView.Children.Add(this.svDigitalView);

            this.gdDigitalWiev = new System.Windows.Controls.Grid();
            this.svDigitalView.Content = this.gdDigitalWiev;

            this.lblCurrentDataTime = new System.Windows.Controls.Label();
            this.gdDigitalWiev.Children.Add(this.lblCurrentDataTime);

            this.spDigitalView = new System.Windows.Controls.StackPanel();
            this.gdDigitalWiev.Children.Add(this.spDigitalView);

            this.csRect = new System.Windows.Controls.Canvas();
            this.gdDigitalView.Children.Add(this.csRect);

            this.imageValueBox = new System.Windows.Controls.Image();
            this.csRect.Children.Add(this.imageValueBox);

            this.spChartView = new System.Windows.Controls.DockPanel();
            viewsGrid.Children.Add(this.spChartView);

            this.gdChartView = new System.Windows.Controls.Grid();
            this.spChartView.Children.Add(this.gdChartView);

            this.gdChart = new System.Windows.Controls.Grid();
            this.gdChartView.Children.Add(this.gdChart);

            this.wpLegendInside = new System.Windows.Controls.WrapPanel();
            this.gdChartView.Children.Add(this.wpLegendInside);

            this.canvasHorizontalLines = new System.Windows.Controls.Canvas();
            this.gdChartView.Children.Add(this.canvasHorizontalLines);

            this.canvas = new System.Windows.Controls.Canvas();
            this.gdChartView.Children.Add(this.canvas);

            this.rctFilterRegion = new System.Windows.Shapes.Rectangle();
            this.canvas.Children.Add(this.rctFilterRegion);

            this.ucTimeAndValueBox = new print.MouseOverValueBox();
            this.canvas.Children.Add(this.ucTimeAndValueBox);

            this.ucCrossPointTimeAndValue = new DataViewer.CrossPointSymbol();
            this.canvas.Children.Add(this.ucCrossPointTimeAndValue);

            this.gdMainWindow.Children.Add(this.bdChartView);

            // Data table view
            this.dpDataTableView = new System.Windows.Controls.DockPanel();

            System.Windows.Controls.StackPanel dataTableFilterPanel = new System.Windows.Controls.StackPanel();
            dataTableFilterPanel.Orientation = System.Windows.Controls.Orientation.Horizontal;
            System.Windows.Controls.DockPanel.SetDock(dataTableFilterPanel, System.Windows.Controls.Dock.Top);
            this.dpDataTableView.Children.Add(dataTableFilterPanel);

            this.dtpStartTime = new Xceed.Wpf.Toolkit.DateTimePicker();
            dataTableFilterPanel.Children.Add(this.dtpStartTime);

            this.dtpStopTime = new Xceed.Wpf.Toolkit.DateTimePicker();
            dataTableFilterPanel.Children.Add(this.dtpStopTime);

            this.rbFilter2 = new System.Windows.Controls.RadioButton();
            dataTableFilterPanel.Children.Add(this.rbFilter2);

            this.cbNrOfRecords = new System.Windows.Controls.ComboBox();
            dataTableFilterPanel.Children.Add(this.cbNrOfRecords);

            this.rbFilter1 = new System.Windows.Controls.RadioButton();
            dataTableFilterPanel.Children.Add(this.rbFilter1);

            this.cbFilter = new System.Windows.Controls.ComboBox();
            dataTableFilterPanel.Children.Add(this.cbFilter);

            this.BtnDataTableViewApply = new System.Windows.Controls.Button();
            this.BtnDataTableViewApply.Click += new System.Windows.RoutedEventHandler(this.BtnDataTableViewApply_Click);
            dataTableFilterPanel.Children.Add(this.BtnDataTableViewApply);

            this.btnDataTableRefresh = new System.Windows.Controls.Button();
            this.btnDataTableRefresh.Click += new System.Windows.RoutedEventHandler(this.btnDataTableRefresh_Click);
            dataTableFilterPanel.Children.Add(this.btnDataTableRefresh);

            this.gdDataTableView = new System.Windows.Controls.Grid();
            this.dpDataTableView.Children.Add(this.gdDataTableView);

            this.dpTable = new System.Windows.Controls.DockPanel();
            this.gdDataTableView.Children.Add(this.dpTable);

            this.lblTitle2 = new System.Windows.Controls.Label();
            System.Windows.Controls.DockPanel.SetDock(this.lblTitle2, System.Windows.Controls.Dock.Top);
            this.dpTable.Children.Add(this.lblTitle2);

            this.dgTable = new System.Windows.Controls.DataGrid();
            this.dgTable.Sorting += new System.Windows.Controls.DataGridSortingEventHandler(this.dgTable_Sorting);
            this.dgTable.SelectedCellsChanged += new System.Windows.Controls.SelectedCellsChangedEventHandler(this.dgTable_SelectedCellsChanged);
            this.dpTable.Children.Add(this.dgTable);

            System.Windows.Controls.ContextMenu dataTableMenu = new System.Windows.Controls.ContextMenu();
            this.dgTable.ContextMenu = dataTableMenu;

            this.cmDataTableViewSetNewValue = new System.Windows.Controls.MenuItem();
            this.cmDataTableViewSetNewValue.Click += new System.Windows.RoutedEventHandler(this.cmDataTableViewSetNewValue_Click);
            dataTableMenu.Items.Add(this.cmDataTableViewSetNewValue);

            this.cmDataTableViewSelectAll = new System.Windows.Controls.MenuItem();
            this.cmDataTableViewSelectAll.Click += new System.Windows.RoutedEventHandler(this.cmDataTableViewSelectAll_Click);
            dataTableMenu.Items.Add(this.cmDataTableViewSelectAll);

            this.cmDataTableViewUnselectAll = new System.Windows.Controls.MenuItem();
            this.cmDataTableViewUnselectAll.Click += new System.Windows.RoutedEventHandler(this.cmDataTableViewUnselectAll_Click);
            dataTableMenu.Items.Add(this.cmDataTableViewUnselectAll);

            this.cmDataTableViewCopy = new System.Windows.Controls.MenuItem();
            this.cmDataTableViewCopy.Command = System.Windows.Input.ApplicationCommands.Copy;
            dataTableMenu.Items.Add(this.cmDataTableViewCopy);

            this.pbDataTableViewLoading = new System.Windows.Controls.ProgressBar();
            this.gdDataTableView.Children.Add(this.pbDataTableViewLoading);

            this.gdMainWindow.Children.Add(this.dpDataTableView);

            // Window frame and overlays
            this.ucResizeBar = new WindowResizeBar.ResizeBar();
            this.gdMainWindow.Children.Add(this.ucResizeBar);

            this.ucCloseButton = new WindowResizeBar.CloseButton();
            this.gdMainWindow.Children.Add(this.ucCloseButton);

            this.rctWindowCover = new System.Windows.Shapes.Rectangle();
            this.gdMainWindow.Children.Add(this.rctWindowCover);

            this.lblConnectingToServer = new System.Windows.Controls.Label();
            this.gdMainWindow.Children.Add(this.lblConnectingToServer);

            this.gdDemo = new System.Windows.Controls.Grid();
            this.gdMainWindow.Children.Add(this.gdDemo);

            this.lblDemo = new System.Windows.Controls.Label();
            this.gdDemo.Children.Add(this.lblDemo);

            // Context menu
            this.cmMenu = new System.Windows.Controls.ContextMenu();
            this.cmMenu.Opened += new System.Windows.RoutedEventHandler(this.cmMenu_Opened);
            this.gdMainWindow.ContextMenu = this.cmMenu;

            this.cmView = new System.Windows.Controls.MenuItem();
            this.cmView.Click += new System.Windows.RoutedEventHandler(this.cmView_Click);
            this.cmMenu.Items.Add(this.cmView);

            this.cmRectangleFunction = new System.Windows.Controls.MenuItem();
            this.cmMenu.Items.Add(this.cmRectangleFunction);

            this.cmRectFuncZooming = new System.Windows.Controls.MenuItem();
            this.cmRectFuncZooming.Click += new System.Windows.RoutedEventHandler(this.cmRectFuncZooming_Click);
            this.cmRectangleFunction.Items.Add(this.cmRectFuncZooming);

            this.cmRectFuncFiltering = new System.Windows.Controls.MenuItem();
            this.cmRectFuncFiltering.Click += new System.Windows.RoutedEventHandler(this.cmRectFuncFiltering_Click);
            this.cmRectangleFunction.Items.Add(this.cmRectFuncFiltering);

            this.cmRectFuncShowInDurationMode = new System.Windows.Controls.MenuItem();
            this.cmRectFuncShowInDurationMode.Click += new System.Windows.RoutedEventHandler(this.cmRectFuncShowInDurationMode_Click);
            this.cmRectangleFunction.Items.Add(this.cmRectFuncShowInDurationMode);

            this.cmRectFuncShowInLogMode = new System.Windows.Controls.MenuItem();
            this.cmRectFuncShowInLogMode.Click += new System.Windows.RoutedEventHandler(this.cmRectFuncShowInLogMode_Click);
            this.cmRectangleFunction.Items.Add(this.cmRectFuncShowInLogMode);

            this.cmRectFuncReset = new System.Windows.Controls.MenuItem();
            this.cmRectFuncReset.Click += new System.Windows.RoutedEventHandler(this.cmRectFuncReset_Click);
            this.cmRectangleFunction.Items.Add(this.cmRectFuncReset);

            this.cmChannels = new System.Windows.Controls.MenuItem();
            this.cmChannels.Click += new System.Windows.RoutedEventHandler(this.cmChannelSettings_Click);
            this.cmMenu.Items.Add(this.cmChannels);

            this.cmSetVirtualChannels = new System.Windows.Controls.MenuItem();
            this.cmSetVirtualChannels.Click += new System.Windows.RoutedEventHandler(this.cmSetVirtualChannels_Click);
            this.cmMenu.Items.Add(this.cmSetVirtualChannels);

            this.cmEventLogger = new System.Windows.Controls.MenuItem();
            this.cmEventLogger.Loaded += new System.Windows.RoutedEventHandler(this.cmEventLogger_Loaded);
            this.cmMenu.Items.Add(this.cmEventLogger);

            this.cmAddEvent = new System.Windows.Controls.MenuItem();
            this.cmAddEvent.Click += new System.Windows.RoutedEventHandler(this.cmAddEvent_Click);
            this.cmEventLogger.Items.Add(this.cmAddEvent);

            this.cmShowEvents = new System.Windows.Controls.MenuItem();
            this.cmShowEvents.Click += new System.Windows.RoutedEventHandler(this.cmShowEvents_Click);
            this.cmEventLogger.Items.Add(this.cmShowEvents);

            System.Windows.Controls.MenuItem cmShowEventList = new System.Windows.Controls.MenuItem();
            cmShowEventList.SetResourceReference(System.Windows.Controls.MenuItem.HeaderProperty, "ShowEventList");
            cmShowEventList.Click += new System.Windows.RoutedEventHandler(this.cmShowEventList_Click);
            this.cmEventLogger.Items.Add(cmShowEventList);

            this.cmShowInfo = new System.Windows.Controls.MenuItem();
            this.cmShowInfo.Click += new System.Windows.RoutedEventHandler(this.cmShowEvents_Click);
            this.cmEventLogger.Items.Add(this.cmShowInfo);

            this.cmShowWarnings = new System.Windows.Controls.MenuItem();
            this.cmShowWarnings.Click += new System.Windows.RoutedEventHandler(this.cmShowEvents_Click);
            this.cmEventLogger.Items.Add(this.cmShowWarnings);

            this.cmShowAlarms = new System.Windows.Controls.MenuItem();
            this.cmShowAlarms.Click += new System.Windows.RoutedEventHandler(this.cmShowEvents_Click);
            this.cmEventLogger.Items.Add(this.cmShowAlarms);

            this.cmShowOnlyActive = new System.Windows.Controls.MenuItem();
            this.cmShowOnlyActive.Click += new System.Windows.RoutedEventHandler(this.cmShowEvents_Click);
            this.cmEventLogger.Items.Add(this.cmShowOnlyActive);

            this.cmAnnotationStyle = new System.Windows.Controls.MenuItem();
            this.cmEventLogger.Items.Add(this.cmAnnotationStyle);

            this.cmAnnotationStyle_Short = new System.Windows.Controls.MenuItem();
            this.cmAnnotationStyle_Short.Click += new System.Windows.RoutedEventHandler(this.cmAnnotationStyle_Short_Click);
            this.cmAnnotationStyle.Items.Add(this.cmAnnotationStyle_Short);

            this.cmAnnotationStyle_ShortWithList = new System.Windows.Controls.MenuItem();
            this.cmAnnotationStyle_ShortWithList.Click += new System.Windows.RoutedEventHandler(this.cmAnnotationStyle_ShortWithList_Click);
            this.cmAnnotationStyle.Items.Add(this.cmAnnotationStyle_ShortWithList);

            this.cmAnnotationStyle_Horizontal = new System.Windows.Controls.MenuItem();
            this.cmAnnotationStyle_Horizontal.Click += new System.Windows.RoutedEventHandler(this.cmAnnotationStyle_Horizontal_Click);
            this.cmAnnotationStyle.Items.Add(this.cmAnnotationStyle_Horizontal);

            this.cmAnnotationStyle_Vertical = new System.Windows.Controls.MenuItem();
            this.cmAnnotationStyle_Vertical.Click += new System.Windows.RoutedEventHandler(this.cmAnnotationStyle_Vertical_Click);
            this.cmAnnotationStyle.Items.Add(this.cmAnnotationStyle_Vertical);

            this.cmAnnotation = new System.Windows.Controls.MenuItem();
            this.cmMenu.Items.Add(this.cmAnnotation);

            this.cmAddAnnotationWithCursor = new System.Windows.Controls.MenuItem();
            this.cmAddAnnotationWithCursor.Click += new System.Windows.RoutedEventHandler(this.cmAddAnnotationWithCursor_Click);
            this.cmAnnotation.Items.Add(this.cmAddAnnotationWithCursor);

            this.cmAddGrowingOverTime = new System.Windows.Controls.MenuItem();
            this.cmAddGrowingOverTime.Loaded += new System.Windows.RoutedEventHandler(this.cmAddGrowingOverTime_Loaded);
            this.cmAnnotation.Items.Add(this.cmAddGrowingOverTime);

            this.cmAddEmptyAnnotation = new System.Windows.Controls.MenuItem();
            this.cmAnnotation.Items.Add(this.cmAddEmptyAnnotation);

            this.cmAnnotationRectangle = new System.Windows.Controls.MenuItem();
            this.cmAnnotationRectangle.Click += new System.Windows.RoutedEventHandler(this.cmAnnotationRectangle_Click);
            this.cmAddEmptyAnnotation.Items.Add(this.cmAnnotationRectangle);

            this.cmAnnotationRectangleArrow = new System.Windows.Controls.MenuItem();
            this.cmAnnotationRectangleArrow.Click += new System.Windows.RoutedEventHandler(this.cmAnnotationRectangleArrow_Click);
            this.cmAddEmptyAnnotation.Items.Add(this.cmAnnotationRectangleArrow);

            this.cmAnnotationRoundedRectangle = new System.Windows.Controls.MenuItem();
            this.cmAnnotationRoundedRectangle.Click += new System.Windows.RoutedEventHandler(this.cmAnnotationRoundedRectangle_Click);
            this.cmAddEmptyAnnotation.Items.Add(this.cmAnnotationRoundedRectangle);

            this.cmAnnotationRoundedRectangleArrow = new System.Windows.Controls.MenuItem();
            this.cmAnnotationRoundedRectangleArrow.Click += new System.Windows.RoutedEventHandler(this.cmAnnotationRoundedRectangleArrow_Click);
            this.cmAddEmptyAnnotation.Items.Add(this.cmAnnotationRoundedRectangleArrow);

            this.cmAnnotationArrow = new System.Windows.Controls.MenuItem();
            this.cmAnnotationArrow.Click += new System.Windows.RoutedEventHandler(this.cmAnnotationArrow_Click);
            this.cmAddEmptyAnnotation.Items.Add(this.cmAnnotationArrow);

            this.cmAnnotationCallout = new System.Windows.Controls.MenuItem();
            this.cmAnnotationCallout.Click += new System.Windows.RoutedEventHandler(this.cmAnnotationCallout_Click);
            this.cmAddEmptyAnnotation.Items.Add(this.cmAnnotationCallout);

            this.cmAnnotationRoundedCallout = new System.Windows.Controls.MenuItem();
            this.cmAnnotationRoundedCallout.Click += new System.Windows.RoutedEventHandler(this.cmAnnotationRoundedCallout_Click);
            this.cmAddEmptyAnnotation.Items.Add(this.cmAnnotationRoundedCallout);

            this.cmAnnotationEllipse = new System.Windows.Controls.MenuItem();
            this.cmAnnotationEllipse.Click += new System.Windows.RoutedEventHandler(this.cmAnnotationEllipse_Click);
            this.cmAddEmptyAnnotation.Items.Add(this.cmAnnotationEllipse);

            this.cmAnnotationEllipseArrow = new System.Windows.Controls.MenuItem();
            this.cmAnnotationEllipseArrow.Click += new System.Windows.RoutedEventHandler(this.cmAnnotationEllipseArrow_Click);
            this.cmAddEmptyAnnotation.Items.Add(this.cmAnnotationEllipseArrow);

            this.cmAnnotationTriangle = new System.Windows.Controls.MenuItem();
            this.cmAnnotationTriangle.Click += new System.Windows.RoutedEventHandler(this.cmAnnotationTriangle_Click);
            this.cmAddEmptyAnnotation.Items.Add(this.cmAnnotationTriangle);

            this.cmAnnotationTriangleArrow = new System.Windows.Controls.MenuItem();
            this.cmAnnotationTriangleArrow.Click += new System.Windows.RoutedEventHandler(this.cmAnnotationTriangleArrow_Click);
            this.cmAddEmptyAnnotation.Items.Add(this.cmAnnotationTriangleArrow);

            this.cmAlarms = new System.Windows.Controls.MenuItem();
            this.cmAlarms.Click += new System.Windows.RoutedEventHandler(this.cmAlarms_Click);
            this.cmMenu.Items.Add(this.cmAlarms);

            this.cmHorizontalLines = new System.Windows.Controls.MenuItem();
            this.cmHorizontalLines.Click += new System.Windows.RoutedEventHandler(this.cmHorizontalLines_Click);
            this.cmMenu.Items.Add(this.cmHorizontalLines);

            this.cmXAxis = new System.Windows.Controls.MenuItem();
            this.cmXAxis.Loaded += new System.Windows.RoutedEventHandler(this.cmXAxis_Loaded);
            this.cmMenu.Items.Add(this.cmXAxis);

            this.cmXAxisSetZero = new System.Windows.Controls.MenuItem();
            this.cmXAxisSetZero.Click += new System.Windows.RoutedEventHandler(this.cmXAxisSetZero_Click);
            this.cmXAxis.Items.Add(this.cmXAxisSetZero);

            this.cmXAxisResetZero = new System.Windows.Controls.MenuItem();
            this.cmXAxisResetZero.Click += new System.Windows.RoutedEventHandler(this.cmXAxisResetZero_Click);
            this.cmXAxis.Items.Add(this.cmXAxisResetZero);

            this.cmReplay = new System.Windows.Controls.MenuItem();
            this.cmReplay.Click += new System.Windows.RoutedEventHandler(this.cmReplay_Click);
            this.cmMenu.Items.Add(this.cmReplay);

            this.cmPrint = new System.Windows.Controls.MenuItem();
            this.cmPrint.Click += new System.Windows.RoutedEventHandler(this.cmPrint_Click);
            this.cmMenu.Items.Add(this.cmPrint);

            this.cmExport = new System.Windows.Controls.MenuItem();
            this.cmExport.Click += new System.Windows.RoutedEventHandler(this.cmExport_Click);
            this.cmMenu.Items.Add(this.cmExport);

            this.cmCopyToClipboard = new System.Windows.Controls.MenuItem();
            this.cmCopyToClipboard.Click += new System.Windows.RoutedEventHandler(this.cmCopyToClipboard_Click);
            this.cmMenu.Items.Add(this.cmCopyToClipboard);

            this.cmSettingsAll = new System.Windows.Controls.MenuItem();
            this.cmSettingsAll.Click += new System.Windows.RoutedEventHandler(this.cmSettingsAll_Click);
            this.cmMenu.Items.Add(this.cmSettingsAll);

            // The event filters are ticked on and off by a click; every menu text is the string
            // resource named like its item without "cm" (Resources.xaml, or a language file).
            foreach (System.Windows.Controls.MenuItem item in new[] { cmShowEvents, cmShowInfo, cmShowWarnings, cmShowAlarms, cmShowOnlyActive })
                item.IsCheckable = true;
            foreach (System.Reflection.FieldInfo field in typeof(MainWindow).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic))
                if (field.GetValue(this) is System.Windows.Controls.MenuItem item)
                    item.SetResourceReference(System.Windows.Controls.MenuItem.HeaderProperty, field.Name.Substring(2));
        }

        // Event Logger
        private class RecordFilterType
        {
            /// <summary>
            /// Plain auto-properties with no checks, so any value, zero or negative included, is
            /// stored as given.
            /// </summary>
            public int period_sec { get; set; }
            public int period_min { get; set; }
            public int period_hour { get; set; }
            public int period_year { get; set; }
            public String description { get; set; }
        }

        private partial class EventType
        {
            // data iz baze
            public EventLogger.EventType eventData;
            // annotation
            public ElvaRo.WPF.Charting.Annotations.AnnotationXY annotation;
            // flag open
            public bool isOpened;
            // cursor
            public LineSeriesCursor cursor;
        }
        

    }
}
