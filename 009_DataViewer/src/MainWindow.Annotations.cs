/*
 * Builds, updates and removes chart annotations together with the cursors and canvas overlays
 * attached to them. Every annotation shares one Tag value with its LineSeriesCursors and with its
 * canvas children: a red Line, CrossPointSymbols, option panels and close symbols. Numeric tag
 * ranges decide which kind an annotation is, and so how its close symbol is placed and whether
 * cursor results are shown. AddGrowingOverTimeAnn creates the whole group under one tag.
 * UpdateCursorResult rebuilds an annotation's text from its cursor, and RemoveAnnotiation deletes
 * every chart item and canvas child carrying a tag. Changes to chart.ViewXY are wrapped in
 * BeginUpdate/EndUpdate pairs so each batch is applied in one redraw.
 */
using System;
using System.Text;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using dmslib;
using dct;
using print;
using Xceed.Wpf.Toolkit;

using System.Windows.Media;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Annotations;
using ElvaRo.WPF.Charting.Views.ViewXY;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using WindowResizeBar;
using System.Windows.Shapes;
using System.ComponentModel.Design;
using DMS;

namespace DataViewer
{
    public partial class MainWindow : Window
    {
        #region Annotation Mehtods
        /// <summary>
        /// Creates a growing-over-time measurement for one PointLineSeries: a rectangle annotation,
        /// two x cursors, a red connecting line, two cross symbols and a hidden GOTOptions panel,
        /// all tagged alike so they can later be found and removed as a group.
        /// </summary>
        private void AddGrowingOverTimeAnn(int serieIndex) 
        {           
            // Tags for growing-over-time annotations start at 2000 + serieIndex * 100 + the current
            // annotation count and are raised until no annotation uses them. The range 13000 and up
            // belongs to event annotations, so creation stops before a tag could reach it. For
            // example, serieIndex 3 with 5 annotations gives tag 2305 if it is free.
            int gotTag = NextFreeTag(chart.ViewXY.Annotations.Count + 2000 + (serieIndex * 100));
            if (gotTag >= 13000) return;

            PointLineSeries serie = chart.ViewXY.PointLineSeries[serieIndex];
            double valueMin = chart.ViewXY.XAxes[0].Minimum;
            double valueMax = chart.ViewXY.XAxes[0].Maximum;
            double width = valueMax - valueMin;

            // Nothing is created for an empty series or one lying wholly outside the visible x
            // range, so the cursor clamping below always has points inside or next to the view.
            if (serie.PointCount == 0) return;
            if (serie.Points[0].X > valueMax) return;
            if (serie.Points[serie.PointCount-1].X < valueMin) return;

            // Every early return happens before this BeginUpdate, so each BeginUpdate here reaches
            // the EndUpdate at the end.
            chart.BeginUpdate();
            AnnotationXY annotation = new AnnotationXY(chart.ViewXY, chart.ViewXY.XAxes[0], chart.ViewXY.YAxes[0]);
            annotation.Style = AnnotationStyle.Rectangle;
            annotation.BorderLineStyle.Width = 1;
            annotation.Shadow.Visible = false;
            annotation.LocationCoordinateSystem = CoordinateSystem.ScreenCoordinates;
            // The box position depends only on the window size (half its width, a quarter of its
            // height), not on the data.
            annotation.LocationScreenCoords = new PointDoubleXY((float)(ResizeWindow.GetWindowCoordinates(this).Width / 2.0f), (float)(ResizeWindow.GetWindowCoordinates(this).Height / 4.0f));
            annotation.Sizing = AnnotationXYSizing.ScreenCoordinates;
            annotation.TextStyle.Font = new WpfFont(System.Drawing.FontFamily.GenericMonospace, ldData.chartViewSettings.AnnotationFontSize, System.Drawing.FontStyle.Regular);
            annotation.Text = "";
            annotation.AllowTargetMove = false;
            annotation.AllowRotate = false;
            annotation.AllowAnchorAdjust = false;
            annotation.MouseDown += annotation_MouseDown;
            annotation.MouseUp += annotation_MouseUp;
            annotation.MouseDoubleClick += Annotation_MouseDoubleClick;
            annotation.MouseOverOn += annotation_MouseOverOn;
            annotation.MouseOverOff += annotation_MouseOverOff;
            // This uses the tag checked by the guard above, computed before the Add below.
            annotation.Tag = gotTag;
            annotation.ClipInsideGraph = true;
            annotation.AllowResize = false;            

            // LineSeriesCursor bei Annotation ablegen
            chart.ViewXY.Annotations.Add(annotation);
            // The two cursors start symmetric around the axis centre. Example: axis 0..100 gives
            // 45 and 55; if the series starts at X=60, the first clamps to 60 and the second
            // becomes 60 + (100-60)/10 = 64.
            for (int i = 0; i < 2; i++)
            {
                LineSeriesCursor lsc1 = new LineSeriesCursor(chart.ViewXY, chart.ViewXY.XAxes[0]);
                chart.ViewXY.LineSeriesCursors.Add(lsc1);
                if (i == 0)
                {
                    lsc1.ValueAtXAxis = valueMin + (width / 2.0) - (width / 20.0);
                    if (lsc1.ValueAtXAxis < serie.Points[0].X) lsc1.ValueAtXAxis = serie.Points[0].X;
                    if (lsc1.ValueAtXAxis > serie.Points[serie.PointCount - 1].X) lsc1.ValueAtXAxis = serie.Points[serie.PointCount - 1].X;
                }
                else
                {
                    lsc1.ValueAtXAxis = valueMin + (width / 2.0) + (width / 20.0);
                    if (lsc1.ValueAtXAxis < serie.Points[0].X) lsc1.ValueAtXAxis = serie.Points[0].X + ((valueMax- serie.Points[0].X)/10.0);
                    if (lsc1.ValueAtXAxis > serie.Points[serie.PointCount - 1].X) lsc1.ValueAtXAxis = serie.Points[serie.PointCount - 1].X - ((serie.Points[serie.PointCount - 1].X- valueMin)/10.0);
                }
                lsc1.LineStyle.Width = 2;
                lsc1.SnapToPoints = false;           
                lsc1.TrackPoint.Width = 0;
                lsc1.TrackPoint.Height = 0;
                // The cursors and overlays receive the very boxed object held in annotation.Tag;
                // object == comparisons in cps_MouseMove, UpdateCursorResult and RemoveAnnotiation
                // match on that shared reference, not on equal int values.
                lsc1.Tag = annotation.Tag;
                lsc1.PositionChanged += cursor_PositionChanged;
                lsc1.MouseOverOn += cursor_MouseOverOn;
                lsc1.MouseOverOff += cursor_MouseOverOff;         
            }

            // Linie zwischen den Cursorn hinzufuegen
            Line l1 = new Line();
            l1.Stroke = Brushes.Red;
            l1.StrokeThickness = 2;
            l1.Tag = annotation.Tag;
            canvas.Children.Add(l1);

            // Symbol um Cusor waehrend der Verschiebung anzuzeigen
            CrossPointSymbol cps1 = new CrossPointSymbol();
            cps1.Tag = annotation.Tag;
            cps1.MouseMove += cps_MouseMove;
            cps1.MouseLeave += cps_MouseLeave;
            canvas.Children.Add(cps1);

            CrossPointSymbol cps2 = new CrossPointSymbol();
            cps2.Tag = annotation.Tag;
            cps2.MouseMove += cps_MouseMove;
            cps2.MouseLeave += cps_MouseLeave;
            canvas.Children.Add(cps2);

            // GOT Optionen (Grids Time)
            GOTOptions gotOptions = new GOTOptions();        
            gotOptions.Visibility = Visibility.Hidden;
            gotOptions.Height = 150;
            gotOptions.Width = 140;
            gotOptions.Tag = annotation.Tag;
            gotOptions.cbSec.Tag = annotation.Tag;
            gotOptions.cbMin.Tag = annotation.Tag;
            gotOptions.cbHour.Tag = annotation.Tag;
            gotOptions.cbSec.Checked += cbGOTOption_Changed;
            gotOptions.cbSec.Unchecked += cbGOTOption_Changed;
            gotOptions.cbMin.Checked += cbGOTOption_Changed;
            gotOptions.cbMin.Unchecked += cbGOTOption_Changed;
            gotOptions.cbHour.Checked += cbGOTOption_Changed;
            gotOptions.cbHour.Unchecked += cbGOTOption_Changed;
            gotOptions.MouseLeave += AnnOptions_MouseLeave;
            canvas.Children.Add(gotOptions);

            // Results are computed only after the annotation and both cursors are in the chart,
            // because they are looked up by tag.
            UpdateCursorsResults(annotation.Tag);

            chart.EndUpdate();

            // Colore pruefen
            UpdateAnnotationAndCursorColors(chart, ldData);
            return;
        }
        /// <summary>
        /// Returns the smallest value at or above tag that no annotation's int Tag uses; after
        /// every increment the scan restarts from the first annotation, so a raised value is
        /// checked again against all of them.
        /// </summary>
        private int NextFreeTag(int tag)
        {
            bool used = true;
            while (used)
            {
                used = false;
                foreach (AnnotationXY a in chart.ViewXY.Annotations)
                {
                    // Non-int tags are ignored, so they never block a value.
                    if (a.Tag is int && (int)a.Tag == tag) { tag++; used = true; break; }
                }
            }
            return tag;
        }
        private void cps_MouseLeave(object sender, MouseEventArgs e)
        {
            CrossPointSymbol c = sender as CrossPointSymbol;
            // Dropping ActivArea back to 0 undoes the enlargement set while dragging in
            // cps_MouseMove.
            c.ActivArea = 0;
        }
        /// <summary>
        /// While the left button is held, moves the cursor this cross symbol belongs to so that it
        /// follows the mouse along the x axis.
        /// </summary>
        private void cps_MouseMove(object sender, MouseEventArgs e) //cross annotation
        {
            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                for (int i = 0; i < chart.ViewXY.LineSeriesCursors.Count; i++)
                {
                    // Tags are compared as object references, which match because the symbol and
                    // the cursors were given the same boxed tag object.
                    if (chart.ViewXY.LineSeriesCursors[i].Tag == (sender as CrossPointSymbol).Tag)
                    {
                        // Of the two cursors sharing the tag, the one whose position exactly
                        // equals the symbol's XValue is the one being dragged.
                        if (chart.ViewXY.LineSeriesCursors[i].ValueAtXAxis == (sender as CrossPointSymbol).XValue)
                        {
                            Point p = Mouse.GetPosition(canvas);
                            if (chart.ViewXY.IsPositionOverGraphArea((int)p.X, (int)p.Y))
                            {
                                double x = 0.0;
                                if (chart.ViewXY.XAxes[0].CoordToValue((int)p.X, out x, true, true))
                                {
                                    CrossPointSymbol c = sender as CrossPointSymbol;
                                    c.ActivArea = 30;
                                    // If the mouse maps to the cursor's current value, the results
                                    // are refreshed directly; otherwise the cursor is moved and
                                    // cursor_PositionChanged is subscribed to that move.
                                    if (chart.ViewXY.LineSeriesCursors[i].ValueAtXAxis == x) UpdateCursorsResults(chart.ViewXY.LineSeriesCursors[i].Tag);
                                    else chart.ViewXY.LineSeriesCursors[i].ValueAtXAxis = x;

                                    break;
                                }
                            }

                        }
                    }

                }
            }
        }
        /// <summary>
        /// Walks backwards so that RemoveAt does not shift the elements still to be checked.
        /// </summary>
        private void RemoveCloseSymbol()
        {
            for (int i = canvas.Children.Count - 1; i >= 0; i--)
            {
                var c = canvas.Children[i];
                if (c is CloseSymbol) canvas.Children.RemoveAt(i);
            }
        }
        /// <summary>
        /// Adds one close symbol near the annotation's top-right corner, placed according to the
        /// tag's range. Unboxing with (int) requires ann.Tag to be a boxed int.
        /// </summary>
        private void AddCloseSymbol(object sender)
        {
            AnnotationXY ann = sender as AnnotationXY;
            PointDoubleXY p;
            SizeDoubleXY s = ann.SizeScreenCoords;
            // Here the location is treated as the box centre. Example: location (400,200), size
            // 160x80 puts the symbol at top 200-40+5=165, left 400+80-20=460.
            if ((((int)ann.Tag >= 0 && (int)ann.Tag < 1000)) || ((int)ann.Tag >= 2000 && (int)ann.Tag < 13000))
            {
                //value annotation || annotation with growingOverTime
                // family close symbol
                CloseSymbol c = new CloseSymbol();
                c.Tag = ann.Tag;
                c.MouseLeftButtonDown += CloseButton_MouseLeftButtonDown;
                canvas.Children.Add(c);
                p = ann.LocationScreenCoords;
                Canvas.SetTop(c, p.Y - (s.Height / 2.0) + 5);
                Canvas.SetLeft(c, p.X + (s.Width / 2.0) - 20);

            }
            else if ((int)ann.Tag >= 1000 && (int)ann.Tag < 2000)
            {
                //annotation near target (incl. anotation with "enum value")
                // family close symbol   
                CloseSymbol c = new CloseSymbol();
                c.Tag = ann.Tag;
                c.MouseLeftButtonDown += CloseButton_MouseLeftButtonDown;
                canvas.Children.Add(c);
                // For tags 1000–1999 the position is the target point's screen coordinate plus the
                // annotation's relative offset.
                p = ann.LocationRelativeOffset;
                double yOffset = chart.ViewXY.YAxes[0].ValueToCoord(ann.TargetAxisValues.Y, true);
                double xOffset = chart.ViewXY.XAxes[0].ValueToCoord(ann.TargetAxisValues.X, true);
                Canvas.SetTop(c, yOffset + p.Y - (s.Height / 2.0) + 5);
                Canvas.SetLeft(c, xOffset + p.X + (s.Width / 2.0) - 20);
            }
            else if ((int)ann.Tag == 13000)
            {
                //event annotation without connector
                // family close symbol
                CloseSymbol c = new CloseSymbol();
                c.Tag = ann.Tag;
                c.MouseLeftButtonDown += CloseButton_MouseLeftButtonDown;
                canvas.Children.Add(c);
                p = ann.LocationScreenCoords;
                Canvas.SetTop(c, p.Y + 5);
                Canvas.SetLeft(c, p.X + (s.Width) - 20);
            }
            else if ((int)ann.Tag >= 13000 && (int)ann.Tag < 113000)
            {
                //event annotation, read-only events get no close symbol
                if (eventListWithAnnotations != null)
                {
                    foreach (EventType ev in eventListWithAnnotations)
                    {
                        if ((int)ann.Tag == (int)ev.annotation.Tag)
                        {
                            if (ev.eventData.IsReadOnly) return;
                        }
                    }
                }
                CloseSymbol c = new CloseSymbol();
                c.Tag = ann.Tag;
                c.MouseLeftButtonDown += CloseButton_MouseLeftButtonDown;
                canvas.Children.Add(c);
                double top = chart.ViewXY.YAxes[0].ValueToCoord(ann.LocationAxisValues.Y, true) + 2.0;
                double annWidth = ann.SizeScreenCoords.Width;
                // With event style 3 the annotation's height is used as its horizontal extent when
                // placing the symbol.
                if (ldData.chartViewSettings.EventAnnotationStyle == 3) annWidth = ann.SizeScreenCoords.Height;
                double left = chart.ViewXY.XAxes[0].ValueToCoord(ann.LocationAxisValues.X, true) + annWidth - 17;
                Canvas.SetTop(c, top);
                Canvas.SetLeft(c, left);
            }
        }

        /// <summary>
        /// Removes the events first, then takes each remaining annotation's own Tag object, so the
        /// reference comparisons in RemoveAnnotiation match it.
        /// </summary>
        public void RemoveAllAnnotatons()
        {
            RemoveEvents();
            for (int i = chart.ViewXY.Annotations.Count - 1; i >= 0; i--)
            {       
                RemoveAnnotiation(chart.ViewXY.Annotations[i].Tag);
            }
        }
        private void UpdateValueAnnotation()
        {          
            for (int i = chart.ViewXY.Annotations.Count - 1; i >= 0; i--)
            {
                // Only value annotations (tags below 1000) have their cursor text recomputed.
                if (Convert.ToInt32(chart.ViewXY.Annotations[i].Tag) < 1000) UpdateCursorResult(chart.ViewXY.Annotations[i].Tag);
            }
        }
        /// <summary>
        /// Removes everything belonging to one tag in a single chart update. Annotations and
        /// cursors are matched by object reference, canvas children by unboxed int value;
        /// CloseSymbol children are not touched here.
        /// </summary>
        public void RemoveAnnotiation(object tag)
        {           
            chart.BeginUpdate();    //performance optimize to remove all annotation/lineSeriesCursor/etc. in one update-call
            for (int i = chart.ViewXY.Annotations.Count - 1; i >= 0; i--)
            {
                if (chart.ViewXY.Annotations[i].Tag == tag) chart.ViewXY.Annotations.RemoveAt(i);
            }
            for (int i = chart.ViewXY.LineSeriesCursors.Count - 1; i >= 0; i--)
            {
                if (chart.ViewXY.LineSeriesCursors[i].Tag == tag) chart.ViewXY.LineSeriesCursors.RemoveAt(i);
            }
            for (int i = canvas.Children.Count - 1; i >= 0; i--)
            {
                var c = canvas.Children[i];
                if (c is Line)
                {
                    Line l = c as Line;
                    if ((int)l.Tag == (int)tag) canvas.Children.RemoveAt(i);
                }
                else if (c is CrossPointSymbol)
                {
                    CrossPointSymbol cps = c as CrossPointSymbol;
                    if ((int)cps.Tag == (int)tag) canvas.Children.RemoveAt(i);
                }
                else if (c is GOTOptions)
                {
                    GOTOptions gotOptions = c as GOTOptions;
                    if ((int)gotOptions.Tag == (int)tag) canvas.Children.RemoveAt(i);
                }
                else if (c is AnnWithCursorOptions)
                {
                    AnnWithCursorOptions awcOptions = c as AnnWithCursorOptions;
                    if ((int)awcOptions.Tag == (int)tag) canvas.Children.RemoveAt(i);
                }
            }
            chart.EndUpdate();
        }
        /// <summary>
        /// Rebuilds the text of a value annotation: a time line for its cursor position, then one
        /// padded line per shown series with that series' value at the cursor.
        /// </summary>
        private void UpdateCursorResult(object tag)
        {
            #region find Annotation & LineSeriesCursor via tag     
            int t = -1;
            for (int index = 0; index < chart.ViewXY.Annotations.Count; index++)
            {
                if (chart.ViewXY.Annotations[index].Tag == tag)
                {
                    t = index;
                    break;
                }
            }
            int ia = t;
            t = -1;
            for (int index = 0; index < chart.ViewXY.LineSeriesCursors.Count; index++)
            {
                if (chart.ViewXY.LineSeriesCursors[index].Tag == tag)
                {
                    t = index;
                    break;
                }
            }
            int ilsc = t;
            #endregion

            // Each lookup takes the first annotation and the first cursor whose Tag is the same
            // object as tag.
            if (ia == -1) return;
            bool showChannel = true;
            chart.BeginUpdate();

            if (ilsc == -1)      // is no lsc exists The call back /return/. LSC exists only for the value annotation type.
            {
                chart.EndUpdate();
                return;
            }
            LineSeriesCursor lsc = chart.ViewXY.LineSeriesCursors[ilsc];
            AnnotationXY ann = chart.ViewXY.Annotations[ia];
            double value = 0.0;
            StringBuilder sb = new StringBuilder();

            AnnWithCursorOptions awcOptions = null;
            foreach (var c in canvas.Children)
            {
                if (c is AnnWithCursorOptions)
                {
                    AnnWithCursorOptions awc = c as AnnWithCursorOptions;
                    if ((int)awc.Tag == (int)tag)
                    {
                        awcOptions = c as AnnWithCursorOptions;
                        break;
                    }
                }
            }
            // Without an AnnWithCursorOptions panel of the same tag the text is left unchanged.
            if (awcOptions == null)
            {
                chart.EndUpdate();
                return;
            }

            int x = 0;

            foreach (PointLineSeries serie in chart.ViewXY.PointLineSeries)
            {
                // x becomes the longest title among the series that will be listed, and is used to
                // pad every title to equal width.
                if (serie.Visible || awcOptions.showAllChannels)
                {
                    if (serie.Title.Text.Length > x) x = serie.Title.Text.Length;
                }
            }

            string xAxisFormat = "";
            string formatedText = "";
            string forE = "{0} {1,8} {2}";
            bool enableUpdateText = false;
            bool accurateSolution = true;
            string text = "";
            int countSerieVisible = 0;
            int maxStringLength = 0;

            // The time is shown through the axis time format when GetXAxisFormat provides one,
            // else as the position truncated to an integer.
            if (GetXAxisFormat(ldData.chartViewSettings, out xAxisFormat))
            {
                formatedText = dictionary.Translate("Time").ToUpper() + ": " + chart.ViewXY.XAxes[0].TimeString(lsc.ValueAtXAxis, xAxisFormat);
            }
            else
            {
                formatedText = dictionary.Translate("Time").ToUpper() + ": " + ((int)lsc.ValueAtXAxis).ToString();
            }

            sb.AppendLine(formatedText);
            countSerieVisible++;

            foreach (PointLineSeries serie in chart.ViewXY.PointLineSeries)
            {
                if (serie.Visible || awcOptions.showAllChannels)
                {
                    AxisY axis = chart.ViewXY.YAxes[serie.AssignYAxisIndex];
                    countSerieVisible++;

                    // showChannel is always true here, so each listed series' own title is hidden
                    // while its value appears in the annotation.
                    serie.Title.Visible = !showChannel;

                    bool valueFound = false;
                    text = "";
                    // accurateSolution is a local set to true, so SolveValueAccurate is the path
                    // used.
                    if (accurateSolution)
                    {
                        valueFound = SolveValueAccurate(serie, lsc.ValueAtXAxis, out value);  // Get Y-  Value
                    }
                    else
                    {
                        valueFound = SolveValueCoarse(serie, lsc.ValueAtXAxis, out value);
                    }

                    string title = "";
                    for (int j = 0; j < x; j++)
                    {
                        if (j < serie.Title.Text.Length) title += serie.Title.Text[j];
                        else title += " ";
                    }

                    if (valueFound)
                    {
                        enableUpdateText = true;
                        // Example: title "Temp" padded to 6, value text "12.5" and axis title "V"
                        // give "Temp       12.5 V", the value right-aligned in 8 characters.
                        text = string.Format(forE, title, dmslib.ConvertDouble.ToString(value, 4), axis.Title.Text);
                    }
                    else
                    {
                        text = string.Format(forE, title, "---", axis.Title.Text);
                    }

                    if (text.Length > maxStringLength) maxStringLength = text.Length;
                    sb.AppendLine(text);
                }
            }            

            ann.Text = sb.ToString();
            // The annotation is hidden when no listed series has a value at the cursor position.
            ann.Visible = enableUpdateText && showChannel;

            SetAnnotationFontAndSize(ann.Tag);

            chart.EndUpdate();            
        }
        /// <summary>
        /// Returns the mean Y of points whose X lies in [xStart, xEnd], assuming points are sorted
        /// by ascending X.
        /// </summary>
        private double CalculateAverage(double xStart, double xEnd, PointLineSeries serie)
        {
            double average = 0.0;
            int i = 0;
            int iStart = 0;
            int length = 0;

            // Jumps ahead 100 points at a time to the last sampled index whose X is at most
            // xStart. Example: X=0..999 and xStart=250 visits 100 and 200, stops at 300, and
            // starts the scan at 200.
            while (i < serie.PointCount)
            {
                i += 100;
                if (i >= serie.PointCount) break;
                else if (serie.Points[i].X <= xStart) iStart = i;
                else break;
            }

            i = 0;
            int iAv = iStart;
            // The linear scan skips points still left of xStart and stops at the first point past
            // xEnd.
            while ((iAv < serie.PointCount) && (serie.Points[iAv].X <= xEnd))
            {
                
                if (serie.Points[iAv].X >= xStart)
                {
                    average += serie.Points[iAv].Y;
                    length++;
                }
                iAv++;
            }
            // With no point in range, length is 0 and the double division yields NaN.
            average = average / length;

            return average;
        }
        #endregion



    }   
}
