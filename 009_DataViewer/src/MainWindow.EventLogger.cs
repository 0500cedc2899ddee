/*
 * Turns event-logger records into chart markers and keeps the chart in step with them.
 * FilterEvents picks the events that may be shown. RefreshEvents compares them with
 * eventListWithAnnotations and calls AddEvent or RemoveEvent. Each marker is an annotation box
 * paired with a vertical line cursor. UpdateEventAnnotation then re-lays out the boxes and
 * rebuilds the combined event-list annotation, tagged 13000, whose text comes from GetEventText
 * and whose size comes from GetAnnotationSize. Chart changes are bracketed by
 * BeginUpdate/EndUpdate, and the marker list shares tag numbers with the chart objects so the
 * mouse handlers can match them.
 */
using dct;
using dmslib;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Annotations;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Views;
using ElvaRo.WPF.Charting.Views.View3D;
using ElvaRo.WPF.Charting.Views.ViewXY;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Xceed.Wpf.Toolkit;

namespace DataViewer
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Returns the events to draw, in the same relative order as the input. It drops hidden
        /// events, deleted events and events outside the current X-axis range, then thins the
        /// result down to MAX_NUMBER_OF_EVENTS_TO_SHOW. An empty input gives an empty list.
        /// </summary>
        private List<EventLogger.EventType> FilterEvents(List<EventLogger.EventType> events)
        {
            int internalEventLimit = MAX_NUMBER_OF_EVENTS_TO_SHOW;
            int stepCounter = 0;
            List<EventLogger.EventType> newEventList = new List<EventLogger.EventType>();

            if (events.Count>0)
            {
                List<EventLogger.EventType> events2 = new List<EventLogger.EventType>();
                // With ShowOnlyActive set, only the events that EventLogger.GetActiveEvents
                // reports as active go on to the range and visibility checks.
                if (ldData.eventLoggerSettings.ShowOnlyActive == true)
                { 
                    eventList.Sort(((x, y) => x.databaseID.CompareTo(y.databaseID)));
                    events2 = EventLogger.GetActiveEvents(events);
                }
                else
                    events2 = events;

                
                // Walks backwards and inserts each kept event at the front, so newEventList ends
                // up in the same order as events2.
                for (int i = events2.Count - 1; i >= 0; i--)
                {
                    bool addEvent = true;

                    // Converts the event time into the same axis units as
                    // XAxes[0].Minimum/Maximum, using the current X offset, so the range check
                    // below compares like with like.
                    double eventXAxisValue = DateTimeToAxisValue(events2[i].Datetime, GetXAxisOffset());

                    if (ldData.eventLoggerSettings.IsHidden(events2[i]))
                        addEvent = false;
                    else if (events2[i].Deleted == true)
                        addEvent = false;
                    else if (eventXAxisValue < chart.ViewXY.XAxes[0].Minimum || eventXAxisValue > chart.ViewXY.XAxes[0].Maximum)
                        addEvent = false;

                    if (addEvent == true)
                    {
                        if (newEventList.Count == 0)
                            newEventList.Add(events2[i]);
                        else
                            newEventList.Insert(0, events2[i]);

                        stepCounter++;
                    }
                }              

                // Thins the list by removing every second element in repeated passes until it
                // fits. Index 0 is never removed. Example with 7 events and a limit of 3: the
                // first pass leaves [0,2,4,6] and the second pass leaves [0,4,6]. The result keeps
                // the first event and an evenly spread sample of the rest.
                while(newEventList.Count> MAX_NUMBER_OF_EVENTS_TO_SHOW)
                { 
                    for(int i = 1; i< newEventList.Count && newEventList.Count > MAX_NUMBER_OF_EVENTS_TO_SHOW; ++i )
                    { 
                        newEventList.RemoveAt(i);
                    }
                }

                

            }            

            return newEventList;
        }


        /// <summary>
        /// Reconciles the drawn markers with currentEvents. It removes markers whose event vanished
        /// or is now deleted, adds markers for new events, re-sorts, re-tags, and then redraws the
        /// annotations. Sorting by Datetime is done in place, so the caller's list is reordered
        /// too.
        /// </summary>
        private void RefreshEvents(List<EventLogger.EventType> currentEvents)
        {
            
            if (this.eventListWithAnnotations == null)
                return;

            if (currentEvents == null)
                return;

            if (chart == null)
                return;

            currentEvents.Sort(((x, y) => x.Datetime.CompareTo(y.Datetime)));

            // All chart changes below happen inside one BeginUpdate/EndUpdate pair, so the chart
            // redraws once at the end rather than after every add or remove.
            chart.BeginUpdate();
            bool shouldRefreshAnnotations = false;

            if (this.eventListWithAnnotations.Count > 0)
            {
                // Iterates backwards because RemoveEvent deletes from eventListWithAnnotations,
                // and a forward loop would skip the element after each removal.
                for (int i = this.eventListWithAnnotations.Count-1; i >= 0 ; i--)
                {
                    int matchIndex = -1;

                    if(this.eventListWithAnnotations[i].eventData != null)
                    {
                        // A marker counts as still current only if an event matches on databaseID,
                        // Datetime and Text alike. An edited text or time therefore drops the old
                        // marker, and the add loop below recreates it.
                        matchIndex = currentEvents.FindIndex(x => x.databaseID == this.eventListWithAnnotations[i].eventData.databaseID && x.Datetime == this.eventListWithAnnotations[i].eventData.Datetime && x.Text == this.eventListWithAnnotations[i].eventData.Text);
                      
                        if(matchIndex!= -1)
                        {
                            if(currentEvents[matchIndex].Deleted == true)
                            {
                                RemoveEvent(this.eventListWithAnnotations[i]);
                                shouldRefreshAnnotations = true;
                            }
                        }                        

                        if (currentEvents.Count == 0 || matchIndex == -1)
                        {
                            RemoveEvent(this.eventListWithAnnotations[i]);
                            shouldRefreshAnnotations = true;
                        }
                    }
                }
                
            }

            // Adds a marker for each non-deleted event whose databaseID is not already drawn.
            // Existence here is checked by databaseID only.
            foreach (EventLogger.EventType currentEvent in currentEvents)
            {
                if (currentEvent.Deleted == true)
                    continue;

                bool eventExists = false;
                foreach (EventType eventWithAnnotation in this.eventListWithAnnotations)
                {
                    if (eventWithAnnotation.eventData.databaseID == currentEvent.databaseID)
                    {
                        eventExists = true;
                        break;
                    }
                }

                if (eventExists == false)
                {
                    AddEvent(eventListWithAnnotations,currentEvent);
                    shouldRefreshAnnotations = true;
                }


            }

            // Keeps markers in time order, which the event-list text and the layout methods rely
            // on.
            this.eventListWithAnnotations.Sort(((x, y) => x.eventData.Datetime.CompareTo(y.eventData.Datetime)));

            for (int i = 0; i < this.eventListWithAnnotations.Count; i++)
            {
                // Re-tags every annotation as 13001 + databaseID. For non-negative IDs this stays
                // clear of 13000, the tag reserved for the event-list annotation.
                this.eventListWithAnnotations[i].annotation.Tag = 13001 + this.eventListWithAnnotations[i].eventData.databaseID;
            }



            // A changed marker set forces a full relayout and recolouring. Otherwise the relayout
            // is throttled: it runs only when more than 200 ms have passed since
            // previousChartRefresh.
            if (shouldRefreshAnnotations == true)
            {
                UpdateEventAnnotation();
                UpdateAnnotationAndCursorColors(chart,ldData);
            }
            else
            {
                if ((DateTime.Now - this.previousChartRefresh).TotalMilliseconds > 200)
                {
                    UpdateEventAnnotation();
                }
            }

            chart.EndUpdate();
        }



        

        /// <summary>
        /// Creates one marker, a rectangle annotation plus a vertical LineSeriesCursor at the event
        /// time, and registers both with the chart and with eventList. It requires XAxes[0] and
        /// YAxes[0] to exist.
        /// </summary>
        private void AddEvent(List<EventType> eventList, EventLogger.EventType newEvent)
        {
            if (chart == null)
                return;

            if (chart.ViewXY == null)
                return;

            if (chart.ViewXY.LineSeriesCursors == null)
                return;
        
            if (chart.ViewXY.Annotations == null)
                return;

            // Skips events whose eventNumber is 99999 or more, because 13001 + 99999 reaches
            // 113000.
            if (newEvent.eventNumber + 13001 >= 113000)
                return;


            AxisX axis = chart.ViewXY.XAxes[0];

            
            EventType singleEvent = new EventType();
            singleEvent.eventData = newEvent;

            AnnotationXY annotation = new AnnotationXY(chart.ViewXY, chart.ViewXY.XAxes[0], chart.ViewXY.YAxes[0]);
            annotation.Style = AnnotationStyle.Rectangle;
            annotation.BorderLineStyle.Width = 1;
            annotation.Shadow.Visible = false;
            // The location is in axis values, but Sizing below is in screen coordinates. The box
            // therefore moves with the data when panning, while its size stays fixed in pixels.
            annotation.LocationCoordinateSystem = CoordinateSystem.AxisValues;

            
            double xMax = chart.ViewXY.XAxes[0].Maximum - chart.ViewXY.XAxes[0].Minimum;
            double yMax = chart.ViewXY.YAxes[0].Maximum - chart.ViewXY.YAxes[0].Minimum;

            annotation.Anchor.X = 0;
            annotation.Anchor.Y = 0;
            annotation.AllowAnchorAdjust = false;
            annotation.Sizing = AnnotationXYSizing.ScreenCoordinates;

            float fontSize = ldData.chartViewSettings.AnnotationFontSize;
            
            // A monospace font is used because GetAnnotationSize estimates text size as characters
            // times a fixed per-character width.
            annotation.TextStyle.Font = new WpfFont(System.Drawing.FontFamily.GenericMonospace, fontSize, System.Drawing.FontStyle.Regular);
            annotation.TextStyle.HorizAlign = AlignmentHorizontal.Right;
            annotation.TextStyle.VerticalAlign = AlignmentVertical.Bottom;
            annotation.Visible = true;
            annotation.AllowTargetMove = false;
            
            // This temporary tag is based on eventNumber. RefreshEvents later overwrites it with
            // 13001 + databaseID.
            annotation.Tag = 13001 + newEvent.eventNumber;
            annotation.BorderVisible = true;
            annotation.BorderLineStyle.Color = Colors.Gray;
            annotation.BorderLineStyle.Width = 1;
            annotation.AllowResize = false;
            annotation.AllowRotate = false;
            annotation.AllowUserInteraction = false;

            annotation.MouseOverOn += annotation_MouseOverOn;
            annotation.MouseDown += annotation_MouseDown;
            annotation.MouseOverOff += annotation_MouseOverOff;

            // create line series cursor
            LineSeriesCursor newCursor = new LineSeriesCursor(chart.ViewXY, chart.ViewXY.XAxes[0]);
            newCursor.ValueAtXAxis = DateTimeToAxisValue(newEvent.Datetime, GetXAxisOffset());

            // The cursor gets the same tag as its annotation, so handlers that receive either
            // object can find its partner.
            newCursor.Tag = annotation.Tag;

            newCursor.LineStyle.Width = 1;
            newCursor.SnapToPoints = false;
            newCursor.TrackPoint.Width = 0;
            newCursor.TrackPoint.Height = 0;
            
            newCursor.DraggedByUser += cursor_MovedByMouse;
            newCursor.MouseUp += cursor_MouseUp;
            newCursor.MouseOverOn += cursor_MouseOverOn;
            newCursor.MouseOverOff += cursor_MouseOverOff;

            newCursor.Highlight = Highlight.Simple;

            // The marker entry holds both chart objects, so RemoveEvent can later detach exactly
            // this pair.
            singleEvent.annotation = annotation;
            singleEvent.cursor = newCursor;

            chart.ViewXY.Annotations.Add(singleEvent.annotation);
            chart.ViewXY.LineSeriesCursors.Add(singleEvent.cursor);
            eventList.Add(singleEvent);

           
        }

        /// <summary>
        /// Removes every event marker, then removes the first annotation tagged 13000, which is the
        /// combined event list. The method returns early when there are no markers, and in that
        /// case the list annotation is left on the chart.
        /// </summary>
        private void RemoveEvents()
        {

            if (this.eventListWithAnnotations == null)
                return;

            if (this.eventListWithAnnotations.Count == 0)
                return;

            chart.BeginUpdate();
            // Runs backwards because RemoveEvent shrinks eventListWithAnnotations on each call.
            for (int i = this.eventListWithAnnotations.Count - 1; i >= 0; i--)
            {                
                RemoveEvent(this.eventListWithAnnotations[i]);
            }
            chart.EndUpdate();

            if (chart.ViewXY.Annotations == null)
                return;

            if (chart.ViewXY.Annotations.Count == 0)
                return;

            for (int i = chart.ViewXY.Annotations.Count - 1; i >= 0; i--)
            {
                if ((int)chart.ViewXY.Annotations[i].Tag == 13000)
                {
                    chart.ViewXY.Annotations.RemoveAt(i);
                    break;
                }
            }            
        }


        /// <summary>
        /// Detaches the event's cursor and annotation from the chart and drops the entry from
        /// eventListWithAnnotations. If either chart collection is null or empty, it returns before
        /// any removal, so the entry stays in the list.
        /// </summary>
        private void RemoveEvent(EventType eventToRemove)
        {       

            if (this.eventListWithAnnotations == null)
                return;

            if (chart == null)
                return;

            if (chart.ViewXY.LineSeriesCursors == null)
                return;

            if (chart.ViewXY.LineSeriesCursors.Count == 0)
                return;

            if (chart.ViewXY.Annotations == null)
                return;

            if (chart.ViewXY.Annotations.Count == 0)
                return;

            chart.ViewXY.LineSeriesCursors.Remove(eventToRemove.cursor);
            chart.ViewXY.Annotations.Remove(eventToRemove.annotation);
            this.eventListWithAnnotations.Remove(eventToRemove);            

        }

        /// <summary>
        /// Deletes the event from the database of the currently selected database and job.
        /// Read-only events are left alone, and any exception from building the logger or from the
        /// delete is discarded.
        /// </summary>
        private void RemoveEventFromDatabase(EventLogger.EventType ev)
        {
            if (ev.IsReadOnly == true)
                return;

            try
            {
                EventLogger eventLogger = new EventLogger(databaseList[currentDbIndex].jobList[currentJobIndex].identifier, mainData, databaseList[currentDbIndex].ip);
                eventLogger.DeleteEvent(ev);
            }
            catch { }
        }

        private void UpdateEventAnnotation()
        {
            UpdateEventAnnotation(null);
        }

        /// <summary>
        /// Re-lays out all event annotations. When a cursor is passed, as after a drag, the
        /// annotation paired with that cursor is first moved to the cursor's X value so the box
        /// follows its line.
        /// </summary>
        private void UpdateEventAnnotation(LineSeriesCursor cursor)
        {
            if (this.eventListWithAnnotations == null)
                return;

            if (chart == null)
                return;

            if (chart.ViewXY == null)
                return;

            if (chart.ViewXY.YAxes == null)
                return;

            if (chart.ViewXY.YAxes.Count == 0)
                return;

            if (chart.ViewXY.XAxes == null)
                return;

            if (chart.ViewXY.XAxes.Count == 0)
                return;

            if (ldData == null)
                return;

            if (ldData.chartViewSettings == null)
                return;

            chart.BeginUpdate();

            foreach (EventType singleEvt in this.eventListWithAnnotations)
            {

                if (singleEvt.annotation == null)
                    return;

                if (cursor != null)
                {
                    if(singleEvt.cursor == cursor)
                        singleEvt.annotation.LocationAxisValues.X = cursor.ValueAtXAxis;
                }

            }            

            // Annotation rows start 10 pixels below the top of the plot area, in screen
            // coordinates.
            float startYCoord = (float)chart.ViewXY.GetMarginsRect(true).Top + 10;

            // Sizing runs before positioning, because the position calculation depends on the
            // annotation sizes.
            SetAnnotationsSizeAndStyle(this.eventListWithAnnotations, startYCoord, ldData.chartViewSettings.EventAnnotationStyle);
            SetAnnotationPosition(this.eventListWithAnnotations, startYCoord, ldData.chartViewSettings.EventAnnotationStyle);

            UpdateEventAnnotationList(ldData.chartViewSettings.EventAnnotationStyle);

            chart.EndUpdate();
        }


        /// <summary>
        /// Shows the combined event-list box only in the FULL annotation style and removes it in
        /// every other style. The box is found by its tag of 13000, created on first use, kept
        /// inside the plot margins, and refilled with the current event texts.
        /// </summary>
        private void UpdateEventAnnotationList(int annotationStyle)
        {
            if (this.eventListWithAnnotations == null)
                return;

            chart.BeginUpdate();

            bool found = false;
            AnnotationXY annotationList = null;

            foreach (AnnotationXY annotationXY in chart.ViewXY.Annotations)
            {
                if ((int)annotationXY.Tag == 13000)
                {
                    found = true;
                    annotationList = annotationXY;
                    break;
                }
            }
            
            if(annotationStyle != (int)ChartViewSettings.AnnotationStyle.FULL)
            {
                if (found == true)
                    chart.ViewXY.Annotations.Remove(annotationList);
            }
            else
            { 
                int fontSize = ldData.chartViewSettings.AnnotationFontSize;
                Rect margin = chart.ViewXY.GetMarginsRect(true);

                if (found == false)
                {
                    annotationList = new AnnotationXY(chart.ViewXY, chart.ViewXY.XAxes[0], chart.ViewXY.YAxes[0]);
                    annotationList.Style = AnnotationStyle.Rectangle; ;
                    annotationList.BorderLineStyle.Width = 1;
                    annotationList.Shadow.Visible = false;
                    annotationList.LocationCoordinateSystem = CoordinateSystem.ScreenCoordinates;
                    annotationList.Anchor.X = 0;
                    annotationList.Anchor.Y = 0;
                    annotationList.AllowAnchorAdjust = false;
                    

                    // A saved position is used only if it lies inside the plot margins. Otherwise
                    // the box goes to the default spot: 0.5% of the plot width from the left, and
                    // one event-annotation height plus EVENTS_ANN_DISTANCE below the top row of
                    // markers.
                    if (ldData.chartViewSettings.EventListPosition != null)
                    {
                        if (ldData.chartViewSettings.EventListPosition[0] < margin.Left || ldData.chartViewSettings.EventListPosition[0] + annotationList.SizeScreenCoords.Width > margin.Right)
                            annotationList.LocationScreenCoords.X = (float)(margin.Left + 0.005*(margin.Right - margin.Left));
                        else
                            annotationList.LocationScreenCoords.X = (float)ldData.chartViewSettings.EventListPosition[0];

                        if (ldData.chartViewSettings.EventListPosition[1] < margin.Top || ldData.chartViewSettings.EventListPosition[1] + annotationList.SizeScreenCoords.Height > margin.Bottom)
                            annotationList.LocationScreenCoords.Y = (float)(margin.Top + 10 + GetEventAnnotationBaseHeight() + EVENTS_ANN_DISTANCE);
                        else
                            annotationList.LocationScreenCoords.Y = (float)ldData.chartViewSettings.EventListPosition[1];
                    }
                    else
                    {
                        annotationList.LocationScreenCoords.X = (float)(margin.Left + 0.005 * (margin.Right - margin.Left));
                        annotationList.LocationScreenCoords.Y = (float)(margin.Top + 10 + GetEventAnnotationBaseHeight() + EVENTS_ANN_DISTANCE);
                    }

                    

                    annotationList.TextStyle.Font = new WpfFont(System.Drawing.FontFamily.GenericMonospace,ldData.chartViewSettings.AnnotationFontSize, System.Drawing.FontStyle.Regular);
                    annotationList.TextStyle.VerticalAlign = AlignmentVertical.Bottom;
                    annotationList.TextStyle.HorizAlign = AlignmentHorizontal.Left;
                    annotationList.Sizing = AnnotationXYSizing.ScreenCoordinates;
                    annotationList.Tag = 13000;
                    annotationList.ClipInsideGraph = true;
                    annotationList.AllowResize = false;
                    annotationList.AllowRotate = false;
                    annotationList.AllowTargetMove = false;
                    annotationList.Fill.Color = Colors.Transparent;
                    annotationList.Fill.GradientColor = Colors.Transparent;
                    annotationList.MouseOverOn += annotation_MouseOverOn;
                    annotationList.MouseOverOff += annotation_MouseOverOff;                    
                    annotationList.MouseDown += annotation_MouseDown;

                    chart.ViewXY.Annotations.Add(annotationList);
                }

                if (annotationList != null)
                {

                    if (ldData.chartViewSettings.EventListPosition == null)
                        ldData.chartViewSettings.EventListPosition = new double[2];

                    /////if annotation list cannot be moved we needs to ensure it shows correctly constrained within chart margins
                    if (annotationList.LocationScreenCoords.X + annotationList.SizeScreenCoords.Width > margin.Right)
                    {
                        annotationList.LocationScreenCoords.X = margin.Right - annotationList.SizeScreenCoords.Width;
                    }
                    if (annotationList.LocationScreenCoords.Y + annotationList.SizeScreenCoords.Height > margin.Bottom)
                    {
                        annotationList.LocationScreenCoords.Y = margin.Bottom - annotationList.SizeScreenCoords.Height;
                    }

                    if (annotationList.LocationScreenCoords.X < margin.Left || annotationList.LocationScreenCoords.Y < margin.Top)
                    {
                        annotationList.LocationScreenCoords.X = (float)(margin.Left + 0.005 * (margin.Right - margin.Left));
                        annotationList.LocationScreenCoords.Y = (float)(margin.Top + 10 + GetEventAnnotationBaseHeight() + EVENTS_ANN_DISTANCE);
                    }

                    // Settings are saved only when the position actually changed, so routine
                    // refreshes do not write the settings each time.
                    if (ldData.chartViewSettings.EventListPosition[0] != annotationList.LocationScreenCoords.X || ldData.chartViewSettings.EventListPosition[1] != annotationList.LocationScreenCoords.Y)
                    {
                        ldData.chartViewSettings.EventListPosition[0] = annotationList.LocationScreenCoords.X;
                        ldData.chartViewSettings.EventListPosition[1] = annotationList.LocationScreenCoords.Y;
                        SaveSettings();
                    }

                    annotationList.TextStyle.Font = new WpfFont(System.Drawing.FontFamily.GenericMonospace, ldData.chartViewSettings.AnnotationFontSize, System.Drawing.FontStyle.Regular);

                    string tempStr = "";
                    int maxCounter = 0;
                    // The text is a translated, upper-cased header followed by one block per
                    // event, up to NUMBER_OF_EVENTS_LIST_LIMIT events. Example with a limit of 3
                    // and 5 events: header, three entries, then three lines each holding a single
                    // dot to show that more exist.
                    if (this.eventListWithAnnotations.Count > 0)
                    {
                        tempStr = dictionary.Translate("EventList").ToUpper() + Environment.NewLine;
                        for (int i = 0; i < this.eventListWithAnnotations.Count; i++)
                        {
                            EventType singleEvt = this.eventListWithAnnotations[i];

                            if (i < this.eventListWithAnnotations.Count - 1)
                                tempStr += GetEventText(singleEvt.eventData, true) + Environment.NewLine;
                            else
                                tempStr += GetEventText(singleEvt.eventData, true);

                            maxCounter++;

                            if (maxCounter >= NUMBER_OF_EVENTS_LIST_LIMIT)
                            {
                                tempStr += "." + Environment.NewLine + "." + Environment.NewLine + ".";
                                break;
                            }
                        }

                    }
                    else
                    {
                        tempStr = dictionary.Translate("EventList").ToUpper();
                    }

                    annotationList.Text = tempStr;

                    SizeFloatXY singleAnnotationSize = GetAnnotationSize(tempStr, fontSize);
                    annotationList.SizeScreenCoords.Height = singleAnnotationSize.Height;
                    // Adds 10 pixels of horizontal padding to the estimated text width.
                    annotationList.SizeScreenCoords.Width = (singleAnnotationSize.Width + 10);
                    // Brings the list box in front of the individual event annotations after every
                    // rebuild.
                    annotationList.ChangeOrder(OrderChangeAction.BringToFront);

                }

            }

            chart.EndUpdate();
        }

        /// <summary>
        /// Builds the display text for an event. Each line of ev.Text becomes "eventID. [time]
        /// text", and when ShowDetails is set and the type is known, "sender, type, state." is
        /// inserted before the text. Example: a two-line text "A" and "B" for event 7 gives two
        /// lines, both prefixed "7. " and the time.
        /// </summary>
        private string GetEventText(EventLogger.EventType ev, bool withTimeStamp)
        {
            StringReader reader = new StringReader(ev.Text);
            string line = "";
            string text = "";
            string time = "";
            // Date-time style axis formats print the event time with the axis label format, with
            // its line breaks replaced by spaces. Numeric formats print the axis value rounded to
            // a whole number.
            if (ldData.chartViewSettings.axisXFormat <= (int)ChartViewSettings.AxisFormat.SECONDS_DATETIME)
                time = (RealDateTimeToZeroBasedDateTime(ev.Datetime, GetXAxisOffset())).ToString(chart.ViewXY.XAxes[0].LabelsTimeFormat.Replace(Environment.NewLine, " "));
            else
                time = Math.Round(chart.ViewXY.XAxes[0].DateTimeToAxisValue(RealDateTimeToZeroBasedDateTime(ev.Datetime, GetXAxisOffset())),0).ToString();
            int row = 0;

            while ((line = reader.ReadLine()) != null)
            {
                string tempLine = "";

                tempLine = ev.eventID + ". ";
                if (withTimeStamp == true)
                    tempLine += time;

                if (ldData.eventLoggerSettings.ShowDetails == false || ev.TypeOfEvent == EventLogger.EventType.Types.ToBeDetermined)
                    tempLine += " " + line + Environment.NewLine;
                else
                {
                    string details = ev.SenderName + ", ";
                    details += dictionary.Translate(ev.TypeOfEvent.ToString()) + ", ";
                    details += dictionary.Translate(ev.EventState.ToString());
                    tempLine += " " + details + ". " + line + Environment.NewLine;
                }

                text += tempLine;
                row++;
            }
            // Removes the final line break. The two removed characters are Environment.NewLine,
            // which is CR LF on Windows.
            if (text.EndsWith(Environment.NewLine))
                text = text.Remove(text.Length - 2);

            return text;
        }

        /// <summary>
        /// Estimates an annotation's pixel size from its text, treating every character as the same
        /// width. Example: "ABC" and "DEFGH" on two lines give 2 rows and 5 columns, so the height
        /// is 2 times the base height and the width is 5 times the base width. Null or empty text
        /// gets a fixed 50×24 size.
        /// </summary>
        private SizeFloatXY GetAnnotationSize(string text, int fontSize)
        {
            SizeFloatXY size3 = new SizeFloatXY();
            if (String.IsNullOrEmpty(text))
            {
                size3.Width = 50;
                size3.Height = 24;
                return size3;
            }

            // A zero or negative font size falls back to the NORMAL size, so the per-character
            // measurements below always have a valid size to work from.
            if (fontSize <= 0)
                fontSize = (int)AnnotationFontSize.NORMAL;

            StringReader reader = new StringReader(text);
            string line = "";
            // maxColumns starts at 1 and rows is raised to at least 1, so non-empty text never
            // yields a zero width or height.
            int maxColumns = 1;
            int rows = 0;
            while ((line = reader.ReadLine()) != null)
            {
                if (line.Length > maxColumns)
                    maxColumns = line.Length;
                rows++;
            }
            if (rows == 0)
                rows = 1;

            size3.Height = rows * GetAnnotationBaseHeight(fontSize);
            size3.Width = maxColumns * GetAnnotationBaseWidth(fontSize);

            return size3;
        }


    }
}
