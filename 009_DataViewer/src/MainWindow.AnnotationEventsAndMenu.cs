/*
 * Handles mouse interaction with chart annotations and line cursors, plus the chart's context
 * menu. Each annotation and cursor is routed by its integer Tag: 0–999 are line cursors,
 * 2000–12999 slope finders, 13000 the events-list label and 13001–112999 event annotations. Hover
 * handlers thicken the matching cursors or lines and open short event labels, and the hover-off
 * handlers restore them through UpdateAnnotationAndCursorColors. Dragging an event cursor sets
 * editingEvent, and the mouse-up handler then asks whether to save the new time through
 * EventLogger or moves the cursor back. Context-menu items mostly write settings into ldData and
 * call the matching refresh or rebuild method.
 */
using System;
using System.IO.Ports;
using System.Runtime.ExceptionServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Xml.Linq;
using System.Windows.Media.TextFormatting;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Views;
using ElvaRo.WPF.Charting.Views.ViewXY;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Annotations;
using ElvaRo.WPF.Charting.Titles;
using dct;
using dmslib;
using System.Net.NetworkInformation;
using System.Windows.Interop;
using System.Data.SqlClient;
using WindowResizeBar;
using DMS;

namespace DataViewer
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region "Annotation events"

        /// <summary>
        /// Runs when the mouse enters an annotation. BeginUpdate batches every style change below
        /// into one redraw, which EndUpdate at the end releases. The sender is cast without a null
        /// check, so only AnnotationXY objects whose Tag is a boxed int may be wired to this
        /// handler.
        /// </summary>
        private void annotation_MouseOverOn(object sender, MouseEventArgs e)
        {
            chart.BeginUpdate();

            var ann = sender as AnnotationXY;

            HighlightAnnotation(ann.Tag);                  // highlight borders of all annotations with the same tag
            // Line cursors share their tag with their result annotation, so a cursor whose Tag
            // equals the annotation's Tag is drawn at width 4.
            if ((int)ann.Tag >= 0 && (int)ann.Tag < 1000)  // highlight line cursors
            {
                foreach (LineSeriesCursor cursor in chart.ViewXY.LineSeriesCursors)
                {
                    if ((int)cursor.Tag == (int)ann.Tag)
                    {
                        cursor.LineStyle.Width = 4;
                    }
                }
            }
            else if ((int)ann.Tag >= 2000 && (int)ann.Tag < 13000)   // highlight slope finders
            {
                // A slope finder's drawn lines are WPF Line shapes on the overlay canvas. Only
                // Line children are cast, so other canvas children may carry any Tag.
                foreach(object line in canvas.Children)
                {
                    if(line is Line)
                    {
                        Line l = line as Line;
                        if ((int)l.Tag == (int)ann.Tag)
                        {
                            l.StrokeThickness = 4;
                        }
                    }
                }

                // ShowOrHideSlopeFinderCursors is called with true for each cursor that shares the
                // annotation's tag.
                foreach (LineSeriesCursor cursor in chart.ViewXY.LineSeriesCursors)  // find cursors with the same tag and highlight it
                {
                    if ((int)cursor.Tag == (int)ann.Tag)
                    {
                        ShowOrHideSlopeFinderCursors(cursor, true);
                    }
                }
            }
            else if ((int)ann.Tag > 13000 && (int)ann.Tag < 113000) // if it is an event annotation ... chane it's order to top
            {
                ann.ChangeOrder(OrderChangeAction.ToTop);

                if ((int)ann.Tag > 13000 && (int)ann.Tag < 113000)  // if it is an event annotation ... open it - change text
                {
                    if (eventListWithAnnotations == null) return;
                    if (ldData == null) return;
                    if (ldData.chartViewSettings == null) return;

                    // Finds the event entry that owns this annotation. Entries before the match
                    // are marked closed, and the loop stops at the match, so entries after it keep
                    // their isOpened state.
                    for (int i = 0; i < eventListWithAnnotations.Count; i++)
                    {
                        if (eventListWithAnnotations[i].annotation == ann)
                        {
                            if (eventListWithAnnotations[i].eventData != null)
                            {
                                // Only the Short styles open on hover. Mode 2 makes
                                // SetAnnotationTextAndSize produce the opened text, and the border
                                // is shown while the label is open.
                                if (ldData.chartViewSettings.EventAnnotationStyle == MyGlobals.EventAnnotationStyle.Short ||
                                    ldData.chartViewSettings.EventAnnotationStyle == MyGlobals.EventAnnotationStyle.ShortWithList)
                                {
                                    SetAnnotationTextAndSize(eventListWithAnnotations[i], 2);
                                    eventListWithAnnotations[i].isOpened = true;
                                    eventListWithAnnotations[i].annotation.BorderVisible = true;
                                }
                            }

                            break;
                        }
                        eventListWithAnnotations[i].isOpened = false;
                    }
                }
            }

            // The close symbol is added for every tag range, including ordinary annotations that
            // none of the branches above handle.
            AddCloseSymbol(sender);

            chart.EndUpdate();
        }

        /// <summary>
        /// Runs when the mouse leaves an annotation. It first resets all annotation and cursor
        /// colours and widths from ldData, then removes the close symbol, and for event annotations
        /// shrinks the label back.
        /// </summary>
        private void annotation_MouseOverOff(object sender, MouseEventArgs e)
        {
            AnnotationXY ann = sender as AnnotationXY;

            UpdateAnnotationAndCursorColors(chart, ldData);

            RemoveCloseSymbol();

            // Line cursors and slope finders (0–12999) share one unhighlight call. Tags 1000–1999
            // also reach it here, though the hover handler does nothing for them.
            if ((int)ann.Tag >= 0 && (int)ann.Tag < 13000) UnhighlightLines(ann.Tag);
            else if ((int)ann.Tag > 13000 && (int)ann.Tag < 113000)  // if it is an event annotation ... close it - change text
            {
                if (ldData == null) return;
                if (ldData.chartViewSettings == null) return;
                // Styles ordered after ShortWithList, such as Horizontal and Vertical, are never
                // opened on hover, so nothing needs closing for them.
                if (ldData.chartViewSettings.EventAnnotationStyle > MyGlobals.EventAnnotationStyle.ShortWithList) return;
                if (eventListWithAnnotations == null) return;

                for (int i = 0; i < eventListWithAnnotations.Count; i++)
                {
                    // Every entry is marked closed, and not just the annotation under the mouse.
                    eventListWithAnnotations[i].isOpened = false;

                    if (eventListWithAnnotations[i].annotation == ann)
                    {
                        if (eventListWithAnnotations[i].eventData != null)
                        {
                            bool eventsListAnnotationFound = false;
                            // An annotation with Tag 13000 means the events list is on the chart,
                            // which selects text mode 1 for the closed label. Without it, mode 0
                            // is used.
                            foreach (var annotation in chart.ViewXY.Annotations)
                            {
                                if ((int)annotation.Tag == 13000)
                                {
                                    eventsListAnnotationFound = true;
                                    break;
                                }
                            }
                            if (eventsListAnnotationFound)
                                SetAnnotationTextAndSize(eventListWithAnnotations[i], 1);
                            else
                                SetAnnotationTextAndSize(eventListWithAnnotations[i], 0);

                            // The border stays visible when colorTheme is 3. With any other theme
                            // it is hidden again after the hover.
                            if (ldData.colorTheme != 3)
                                eventListWithAnnotations[i].annotation.BorderVisible = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles a click on the close symbol. Its Tag holds the tag of the annotation it was
        /// attached to, which selects one of three actions.
        /// </summary>
        private void CloseButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            CloseSymbol cs = sender as CloseSymbol;

            if ((int)cs.Tag > 13000 && (int)cs.Tag < 113000)  // it is an event annotation
            {
                if (eventListWithAnnotations == null) return;

                // Each entry is marked closed while the loop searches for the one whose annotation
                // tag matches the symbol.
                for (int i = 0; i < eventListWithAnnotations.Count; i++)
                {
                    EventType evAnn = eventListWithAnnotations[i];

                    evAnn.isOpened = false;

                    if ((int)cs.Tag == (int)evAnn.annotation.Tag)
                    {
                        // Read-only events cannot be deleted. Other events are deleted only after
                        // confirmation, first from the database and then from the chart and list
                        // through RemoveEvent.
                        if (evAnn.eventData.IsReadOnly)
                        {
                            MessageBox.Show(dictionary.Translate("CannotEditOrRemoveReadOnlyEvents"), dictionary.Translate("Error"));
                        }
                        else if (MyMessageBox.ShowWindow(this, dictionary.Translate("DoYouWantToRemoveEvent?"), dictionary.Translate("Warning")))
                        {
                            RemoveEventFromDatabase(evAnn.eventData);
                            RemoveEvent(evAnn);
                        }
                    }
                }
            }
            else if ((int)cs.Tag == 13000) // it is an xLabel for events list
            {
                ldData.chartViewSettings.EventAnnotationStyle = MyGlobals.EventAnnotationStyle.Short;
                RefreshEventAnnStyleCheckBoxes();
                UpdateEventAnnotation();
                UpdateAnnotationAndCursorColors(chart, ldData);
            }
            else  // it is an ordinary annotation
            {
                // Any other tag is an ordinary annotation and is removed by that tag.
                RemoveAnnotiation(cs.Tag);
            }

            // The symbol is removed in every branch, including when deletion was refused or
            // cancelled.
            RemoveCloseSymbol();
        }

        /// <summary>
        /// Hover highlighting for line cursors, using the same tag ranges as
        /// annotation_MouseOverOn. Unlike that handler, it includes 13000 and accepts tags up to
        /// 129999 as event lines.
        /// </summary>
        private void cursor_MouseOverOn(object sender, MouseEventArgs e)
        {
            LineSeriesCursor ann = sender as LineSeriesCursor;

            HighlightAnnotation(ann.Tag);                  // highlight borders of all annotations with the same tag
            if ((int)ann.Tag >= 0 && (int)ann.Tag < 1000)  // highlight line cursors
            {
                ann.LineStyle.Width = 4;
            }
            else if ((int)ann.Tag >= 2000 && (int)ann.Tag < 13000)   // highlight slope finders
            {
                ShowOrHideSlopeFinderCursors(ann, true);
            }
            else if ((int)ann.Tag >= 13000 && (int)ann.Tag < 130000)   // highlight event line
            {
                ann.LineStyle.Width = 4;
            }
        }

        /// <summary>
        /// Clears any mouse cursor override set elsewhere. The full colour reset undoes all hover
        /// widths at once.
        /// </summary>
        private void cursor_MouseOverOff(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = null;
            UpdateAnnotationAndCursorColors(chart, ldData);
        }

        /// <summary>
        /// Runs when a dragged cursor is released. The guards stop it from reading the X axis
        /// before the chart and event list exist. editingEvent is cleared at the end on every path
        /// past those guards.
        /// </summary>
        private void cursor_MouseUp(object sender, MouseEventArgs e)
        {
            if (eventListWithAnnotations == null) return;
            if (chart == null) return;
            if (chart.ViewXY == null) return;
            if (chart.ViewXY.XAxes == null) return;
            if (chart.ViewXY.XAxes.Count == 0) return;

            var lineCursor = sender as LineSeriesCursor;
            foreach (EventType evt in eventListWithAnnotations)
            {
                if (evt.cursor != null)
                {
                    if (evt.cursor == lineCursor)
                    {
                        // The cursor position is converted to a DateTime with the current axis
                        // offset. Only a real change from the stored event time leads to a prompt.
                        if (evt.eventData.Datetime != AxisValueToDateTime(lineCursor.ValueAtXAxis, GetXAxisOffset()))
                        {
                            EventLogger el = new EventLogger(databaseList[currentDbIndex].jobList[currentJobIndex].identifier, mainData, databaseList[currentDbIndex].ip);
                            EventLogger.EventType eventData = evt.eventData;
                            if (eventData.IsReadOnly)
                            {
                                MessageBox.Show(dictionary.Translate("CannotEditOrRemoveReadOnlyEvents"), dictionary.Translate("Error"));
                                // A read-only event is moved back by converting its stored time
                                // into an axis value.
                                evt.cursor.ValueAtXAxis = DateTimeToAxisValue(evt.eventData.Datetime, GetXAxisOffset());
                            }
                            else
                            {
                                if (MyMessageBox.ShowWindow(this, dictionary.Translate("DoYouWantToSaveChanges?"), dictionary.Translate("EditEvent")))
                                {
                                    // On confirmation, the event's Datetime is overwritten with
                                    // the new time and written through the logger built for the
                                    // current database, job and IP. On refusal, the cursor snaps
                                    // back to the stored time, and in both cases the annotation
                                    // follows the cursor.
                                    eventData.Datetime = AxisValueToDateTime(lineCursor.ValueAtXAxis, GetXAxisOffset());
                                    el.UpdateEvent(eventData);
                                }
                                else evt.cursor.ValueAtXAxis = DateTimeToAxisValue(eventData.Datetime, GetXAxisOffset());
                                UpdateEventAnnotation(lineCursor);
                            }
                        }
                        break;
                    }
                }
            }

            editingEvent = false;
        }

        /// <summary>
        /// Fires while an event cursor is dragged. editingEvent marks the drag in progress, and
        /// rescalingMode None turns off axis rescaling during it.
        /// </summary>
        private void cursor_MovedByMouse(object sender, MouseEventArgs e)
        {
            editingEvent = true;
            rescalingMode = RescalingMode.None;
            var cursor = sender as LineSeriesCursor;

            // FindIndex returns -1 for cursors that are not event cursors, and those are simply
            // followed by their annotation.
            int eventIndex = eventListWithAnnotations.FindIndex(x => x.cursor == cursor);

            // A read-only event is moved back right away, and editingEvent is cleared because the
            // drag is rejected.
            if (eventIndex != -1 && eventListWithAnnotations[eventIndex].eventData.IsReadOnly)
            {
                MessageBox.Show(dictionary.Translate("CannotEditOrRemoveReadOnlyEvents"), dictionary.Translate("Error"));
                eventListWithAnnotations[eventIndex].cursor.ValueAtXAxis = DateTimeToAxisValue(eventListWithAnnotations[eventIndex].eventData.Datetime, GetXAxisOffset());
                editingEvent = false;
                return;
            }

            UpdateEventAnnotation(cursor);

            Mouse.UpdateCursor();
        }

        /// <summary>
        /// Keeps line cursors and slope-finder cursors inside the X range of their data. It then
        /// recalculates their results with rendering of this change cancelled.
        /// </summary>
        private void cursor_PositionChanged(object senderOrig, PositionChangedEventArgs e)
        {
            var ann = senderOrig as LineSeriesCursor;

            if ((int)ann.Tag >= 0 && (int)ann.Tag < 1000) // LineCursor
            {
                // For a line cursor, the requested value is tested against each series that has
                // points, in turn. Above a series' last X it is set to that X, and below its first
                // X it is set to that first X.
                foreach (PointLineSeries line in chart.ViewXY.PointLineSeries)
                {
                    if (line.PointCount > 0)
                    {
                        if (e.NewValue > line.Points[line.PointCount - 1].X)
                            ann.ValueAtXAxis = line.Points[line.PointCount - 1].X;
                        else if (e.NewValue < line.Points[0].X)
                            ann.ValueAtXAxis = line.Points[0].X;
                    }
                }

                e.CancelRendering = true;
                UpdateCursorResult(ann.Tag);
            }
            else if ((int)ann.Tag >= 2000 && (int)ann.Tag < 13000) // SlopeFinder
            {
                // A slope finder's series index comes from its tag in hundreds. For example, Tag
                // 2315 gives 2315 / 100 = 23, minus 20 = 3, so series 3. The range 2000–12999 maps
                // to series 0–109.
                int index = (int)ann.Tag / 100 - 20;
                PointLineSeries line = chart.ViewXY.PointLineSeries[index];
                if (e.NewValue > line.Points[line.PointCount - 1].X)
                    ann.ValueAtXAxis = line.Points[line.PointCount - 1].X;
                else if (e.NewValue < line.Points[0].X)
                    ann.ValueAtXAxis = line.Points[0].X;

                e.CancelRendering = true;
                UpdateCursorsResults(ann.Tag);
            }
        }
        #endregion

        #region Context menu
        /// <summary>
        /// Stores the mouse position relative to the canvas when the menu opens. cmAddEvent_Click
        /// uses it later to time the new event.
        /// </summary>
        private void cmMenu_Opened(object sender, RoutedEventArgs e)
        {
            mousePointWhenCmOpened = Mouse.GetPosition(this.canvas);
        }

        private void ChartViewContextMenuOpening(System.Windows.Controls.ContextMenuEventArgs e)
        {
            // The menu is suppressed while zoomed or while locked. The one-click lock is used up
            // by a single suppressed opening.
            if (zoomedFlag || lockContextMenu)
            {
                e.Handled = true;
            }
            else if (lockContextMenuForOneClick)
            {
                e.Handled = true;
                lockContextMenuForOneClick = false;
            }
        }



        /// <summary>
        /// ZoomToFit runs with rescalingMode set to InFunction. After EndUpdate the mode goes back
        /// to All, and the axes are rescaled once more.
        /// </summary>
        private void cmView_Click(object sender, RoutedEventArgs e)
        {
            if (chart == null) return;
            chart.BeginUpdate();
            rescalingMode = RescalingMode.InFunction;
            chart.ViewXY.ZoomToFit();
            chart.EndUpdate();
            rescalingMode = RescalingMode.All;
            RescaleAxes(false);
        }

        /// <summary>
        /// The rectangle-function handlers only choose what a mouse-drawn rectangle will do and
        /// refresh the menu check marks.
        /// </summary>
        private void cmRectFuncZooming_Click(object sender, RoutedEventArgs e)
        {
            defaultRectangleFunction = MouseRectangleFunctions.Zooming;
            RefreshContextMenuRectangleFunc();
        }

        private void cmRectFuncFiltering_Click(object sender, RoutedEventArgs e)
        {
            defaultRectangleFunction = MouseRectangleFunctions.Filtering;
            RefreshContextMenuRectangleFunc();
        }

        private void cmRectFuncShowInDurationMode_Click(object sender, RoutedEventArgs e)
        {
            defaultRectangleFunction = MouseRectangleFunctions.ShowInDurationMode;
            RefreshContextMenuRectangleFunc();
        }

        /// <summary>
        /// Resets the X axis to linear, auto-scaled, non-duration mode with the default format. All
        /// Y axes go back to linear and auto-scaled, and RunChartView then rebuilds the chart. The
        /// chosen rectangle function is not changed.
        /// </summary>
        private void cmRectFuncReset_Click(object sender, RoutedEventArgs e)
        {
            ldData.chartViewSettings.axisX.logarithmicScale = false;
            ldData.chartViewSettings.axisX.axisXAutoScaling = true;
            ldData.chartViewSettings.axisX.durationMode = false;
            ldData.chartViewSettings.axisXFormat = MyGlobals.defaultAxisXFormat;
            foreach (AxisSettingsType axis in ldData.chartViewSettings.axes)
            {
                axis.logarithmicScale = false;
                axis.isAutoScalingEnabled = true;
            }
            RunChartView(ldData);
        }

        private void cmRectFuncShowInLogMode_Click(object sender, RoutedEventArgs e)
        {
            defaultRectangleFunction = MouseRectangleFunctions.ShowInLogMode;
            RefreshContextMenuRectangleFunc();
        }

        /// <summary>
        /// Clears the check on every MenuItem in the submenu, skipping non-MenuItem entries, and
        /// then checks only the item for the current function. An unmatched value leaves all items
        /// unchecked.
        /// </summary>
        private void RefreshContextMenuRectangleFunc()
        {
            foreach (object item in cmRectangleFunction.Items)
            {
                if (item is MenuItem)
                {
                    MenuItem mi = item as MenuItem;
                    mi.IsChecked = false;
                }
            }

            if (defaultRectangleFunction == MouseRectangleFunctions.Zooming) cmRectFuncZooming.IsChecked = true;
            else if (defaultRectangleFunction == MouseRectangleFunctions.Filtering) cmRectFuncFiltering.IsChecked = true;
            else if (defaultRectangleFunction == MouseRectangleFunctions.ShowInDurationMode) cmRectFuncShowInDurationMode.IsChecked = true;
            else if (defaultRectangleFunction == MouseRectangleFunctions.ShowInLogMode) cmRectFuncShowInLogMode.IsChecked = true;
        }

        /// <summary>
        /// The three frame handlers store style 0, 1 or 2 in ldData and let ChangeWindowStyle apply
        /// it. They do nothing before data is loaded.
        /// </summary>
        private void cmWindowFrame_Standard_Click(object sender, RoutedEventArgs e)
        {
            if (ldData == null) return;
            ldData.WindowFrameStyle = 0;
            ChangeWindowStyle();
        }

        private void cmWindowFrame_Frame_Click(object sender, RoutedEventArgs e)
        {
            if (ldData == null) return;
            ldData.WindowFrameStyle = 1;
            ChangeWindowStyle();
        }
        private void cmWindowFrame_None_Click(object sender, RoutedEventArgs e)
        {
            if (ldData == null) return;
            ldData.WindowFrameStyle = 2;
            ChangeWindowStyle();
        }


        private void cmChannelSettings_Click(object sender, RoutedEventArgs e)
        {
            GoToSetup();
        }

        /// <summary>
        /// Copies the five menu check states into the event logger settings. The Hide flags are
        /// stored inverted from their Show items, while ShowOnlyActive is copied as it is.
        /// </summary>
        private void cmShowEvents_Click(object sender, RoutedEventArgs e)
        {
            if (ldData == null) return;
            ldData.eventLoggerSettings.HideEvents = !cmShowEvents.IsChecked;
            ldData.eventLoggerSettings.HideInfo = !cmShowInfo.IsChecked;
            ldData.eventLoggerSettings.HideWarnings = !cmShowWarnings.IsChecked;
            ldData.eventLoggerSettings.HideAlarms = !cmShowAlarms.IsChecked;
            
            ldData.eventLoggerSettings.ShowOnlyActive = cmShowOnlyActive.IsChecked;
        }

        private void cmAddEvent_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The new event defaults to the current time. It takes the time under the mouse
                // only when the menu was opened over the graph area and the X coordinate converts
                // to an axis value.
                DateTime dt = DateTime.Now;

                if (chart.ViewXY.IsPositionOverGraphArea((int)mousePointWhenCmOpened.X, (int)mousePointWhenCmOpened.Y))
                {
                    double x;
                    if (chart.ViewXY.XAxes[0].CoordToValue((int)mousePointWhenCmOpened.X, out x, true, true))
                    {
                        dt = AxisValueToDateTime(x, GetXAxisOffset());
                    }
                }

                // The time is clamped to the X axis Minimum and Maximum, so an event added at the
                // current time while viewing older data lands at the right edge of the chart.
                if (DateTimeToAxisValue(dt, GetXAxisOffset()) < chart.ViewXY.XAxes[0].Minimum) dt = AxisValueToDateTime(chart.ViewXY.XAxes[0].Minimum, GetXAxisOffset());
                if (DateTimeToAxisValue(dt, GetXAxisOffset()) > chart.ViewXY.XAxes[0].Maximum) dt = AxisValueToDateTime(chart.ViewXY.XAxes[0].Maximum, GetXAxisOffset());

                // The add-event window is bound to the current database's job identifier and IP.
                // Any exception thrown while preparing or showing it is swallowed.
                EventLogger_AddEvent addEvent = new EventLogger_AddEvent(dictionary, mainData, databaseList[currentDbIndex].jobList[currentJobIndex].identifier, dt, databaseList[currentDbIndex].ip);
                addEvent.Owner = this;
                addEvent.AddEvent();                
            }
            catch
            {
            }
        }

        private void cmShowEventList_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opens the event list modally for the current job. Exceptions, for example from
                // an invalid database or job index, are swallowed.
                EventLogger_ShowList eventsList = new EventLogger_ShowList(dictionary, mainData, databaseList[currentDbIndex].jobList[currentJobIndex].identifier, databaseList[currentDbIndex].ip);
                eventsList.Owner = this;
                eventsList.ShowDialog();                
            }
            catch
            {

            }
        }

        /// <summary>
        /// The style handlers store the chosen event-annotation style, update the check marks and
        /// redraw the event annotations. Only ShortWithList also refreshes the colours.
        /// </summary>
        private void cmAnnotationStyle_Short_Click(object sender, RoutedEventArgs e)
        {
            if (ldData == null) return;
            if (ldData.chartViewSettings == null) return;
            ldData.chartViewSettings.EventAnnotationStyle = MyGlobals.EventAnnotationStyle.Short;
            RefreshEventAnnStyleCheckBoxes();
            UpdateEventAnnotation();
        }

        private void cmAnnotationStyle_ShortWithList_Click(object sender, RoutedEventArgs e)
        {
            if (ldData == null) return;
            if (ldData.chartViewSettings == null) return;
            ldData.chartViewSettings.EventAnnotationStyle = MyGlobals.EventAnnotationStyle.ShortWithList;
            RefreshEventAnnStyleCheckBoxes();
            UpdateEventAnnotation();
            UpdateAnnotationAndCursorColors(chart, ldData);
        }

        private void cmAnnotationStyle_Horizontal_Click(object sender, RoutedEventArgs e)
        {
            if (ldData == null) return;
            if (ldData.chartViewSettings == null) return;
            ldData.chartViewSettings.EventAnnotationStyle = MyGlobals.EventAnnotationStyle.Horizontal;
            RefreshEventAnnStyleCheckBoxes();
            UpdateEventAnnotation();
        }

        private void cmAnnotationStyle_Vertical_Click(object sender, RoutedEventArgs e)
        {
            if (ldData == null) return;
            if (ldData.chartViewSettings == null) return;
            ldData.chartViewSettings.EventAnnotationStyle = MyGlobals.EventAnnotationStyle.Vertical;
            RefreshEventAnnStyleCheckBoxes();
            UpdateEventAnnotation();
        }

        private void cmAddAnnotationWithCursor_Click(object sender, RoutedEventArgs e)
        {
            AddValueAnnotation();
        }

        /// <summary>
        /// Each shape item adds an empty annotation of the matching AnnotationStyle.
        /// </summary>
        private void cmAnnotationRectangle_Click(object sender, RoutedEventArgs e)
        {
            AddEmptyAnnotation(AnnotationStyle.Rectangle);
        }

        private void cmAnnotationRectangleArrow_Click(object sender, RoutedEventArgs e)
        {
            AddEmptyAnnotation(AnnotationStyle.RectangleArrow);
        }

        private void cmAnnotationRoundedRectangle_Click(object sender, RoutedEventArgs e)
        {
            AddEmptyAnnotation(AnnotationStyle.RoundedRectangle);
        }

        private void cmAnnotationRoundedRectangleArrow_Click(object sender, RoutedEventArgs e)
        {
            AddEmptyAnnotation(AnnotationStyle.RoundedRectangleArrow);
        }

        private void cmAnnotationArrow_Click(object sender, RoutedEventArgs e)
        {
            AddEmptyAnnotation(AnnotationStyle.Arrow);
        }

        private void cmAnnotationCallout_Click(object sender, RoutedEventArgs e)
        {
            AddEmptyAnnotation(AnnotationStyle.Callout);
        }

        private void cmAnnotationRoundedCallout_Click(object sender, RoutedEventArgs e)
        {
            AddEmptyAnnotation(AnnotationStyle.RoundedCallout);
        }

        private void cmAnnotationEllipse_Click(object sender, RoutedEventArgs e)
        {
            AddEmptyAnnotation(AnnotationStyle.Ellipse);
        }

        private void cmAnnotationEllipseArrow_Click(object sender, RoutedEventArgs e)
        {
            AddEmptyAnnotation(AnnotationStyle.EllipseArrow);
        }

        private void cmAnnotationTriangle_Click(object sender, RoutedEventArgs e)
        {
            AddEmptyAnnotation(AnnotationStyle.Triangle);
        }

        private void cmAnnotationTriangleArrow_Click(object sender, RoutedEventArgs e)
        {
            AddEmptyAnnotation(AnnotationStyle.TriangleArrow);
        }

        /// <summary>
        /// Rebuilds the submenu each time it loads while visible, with one item per point-line
        /// series in chart order. Each item's Tag holds the series index that the click handler
        /// reads. Hidden series are listed but disabled.
        /// </summary>
        private void cmAddGrowingOverTime_Loaded(object sender, RoutedEventArgs e)
        {
            var mi = sender as MenuItem;
            if (mi.IsVisible)
            {
                cmAddGrowingOverTime.Items.Clear();
                for (int i = 0; i < chart.ViewXY.PointLineSeries.Count; i++)
                {
                    PointLineSeries pls = chart.ViewXY.PointLineSeries[i];
                    MenuItem m = new MenuItem();
                    m.Header = pls.Title.Text;
                    m.Tag = i;
                    m.Click += cmAddGrowingOverTime_Click;
                    if(!pls.Visible) m.IsEnabled = false;
                    cmAddGrowingOverTime.Items.Add(m);
                }
            }
        }

        private void cmAddGrowingOverTime_Click(object sender, RoutedEventArgs e)
        {
            MenuItem mi = sender as MenuItem;
            AddGrowingOverTimeAnn((int)mi.Tag);
        }

        /// <summary>
        /// The screenshot bitmap is wrapped in an Image with uniform stretch so that its aspect
        /// ratio is kept. The image is then passed to the modal print dialog along with the
        /// translation dictionary.
        /// </summary>
        private void cmPrint_Click(object sender, RoutedEventArgs e)
        {
            RenderTargetBitmap rtb = PrepareScreenShot();

            Image image = new Image();

            image.Stretch = System.Windows.Media.Stretch.Uniform;
            image.Source = rtb;

            print.PrintDialog1 pd = new print.PrintDialog1(image, dictionary);
            pd.Owner = this;
            pd.ShowDialog();
        }

        #endregion
    }
}
