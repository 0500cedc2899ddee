/*
 * Lays out event annotations on the chart: each event gets text, a pixel size and a rotation from
 * the annotation style, is pinned at its cursor's X value, and is then pushed down row by row
 * until it stops overlapping annotations at or left of it. Style 3 draws the box rotated 90
 * degrees, so every size and overlap test swaps width and height for it. Overlap is tested by
 * sampling points down the left edge of the current box, one per text row, against the full
 * rectangle of each other box. SetAnnotationPosition reads the X locations and sizes that
 * SetAnnotationsSizeAndStyle writes.
 */
using dct;
using dmslib;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Annotations;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Views;
using ElvaRo.WPF.Charting.Views.ViewXY;
using Microsoft.Win32;
using print;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using WindowResizeBar;
using TextBox = System.Windows.Controls.TextBox;

namespace DataViewer
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Set annotation size, position and style. 
        /// </summary>
        private void SetAnnotationsSizeAndStyle(List<EventType> eventList, float startYCoord, int annotationStyle)
        {
            foreach (EventType ev in eventList)
            {
                // Annotations whose event is opened keep their current text and size; only the
                // anchor, rotation and location are refreshed for them.
                if (!ev.isOpened) SetAnnotationTextAndSize(ev, annotationStyle);
                // Style 3 is the rotated style: the box turns 90 degrees and anchors at X = 1,
                // while every other style is drawn unrotated with anchor X = 0.
                if (annotationStyle == 3)
                {
                    ev.annotation.Anchor.X = 1;
                    ev.annotation.RotateAngle = 90;
                }
                else
                {
                    ev.annotation.Anchor.X = 0;
                    ev.annotation.RotateAngle = 0;
                }

                // X follows the event's cursor, so the annotation stays on the event's position
                // along the X axis.
                ev.annotation.LocationAxisValues.X = ev.cursor.ValueAtXAxis;
                double k = 1;
                // The Y location is taken from CoordToValue; when it returns false, the Y value
                // falls back to 1.
                if (!chart.ViewXY.YAxes[0].CoordToValue(startYCoord, out k, true))
                    k = 1;
                ev.annotation.LocationAxisValues.Y = k;
            }
        }



        /// <summary>
        /// Set the event annotation text depending on the style and size of the annotation on the chart.
        /// </summary>
        private void SetAnnotationTextAndSize(EventType ev, int annotationStyle)
        {
            // Returns before the font is set when there is no Y axis, leaving the text and size
            // unchanged.
            if (chart.ViewXY.YAxes == null) return;
            if (chart.ViewXY.YAxes.Count == 0) return;
            ev.annotation.TextStyle.Font = new WpfFont(System.Drawing.FontFamily.GenericMonospace, ldData.chartViewSettings.AnnotationFontSize, System.Drawing.FontStyle.Regular);
            // Styles 0 and 1 show only the event ID in a fixed-width box one text row high.
            if (annotationStyle == 0 || annotationStyle == 1) //Draw the text only on the annotation marker.
            {
                ev.annotation.Text = ev.eventData.eventID;
                ev.annotation.SizeScreenCoords.Height = GetEventAnnotationBaseHeight();
                ev.annotation.SizeScreenCoords.Width = EVENTS_ANN_WIDTH_STYLE_0;
            }
            else //Draw the text list or in vertical/horizontal direction.
            {
                // The other styles show the full event text, split into lines so the box can be
                // sized row by row.
                ev.annotation.Text = GetEventText(ev.eventData, false);
                StringReader str = new StringReader(ev.annotation.Text);
                string line = "";
                List<string> texts = new List<string>();
                while ((line = str.ReadLine()) != null)
                {
                    texts.Add(line);
                }

                // Height is rows times the base row height plus a gap between rows, e.g. 3 lines
                // with base height 12 and gap 2 give 3*12 + 2*2 = 40 pixels.
                float height = texts.Count * GetEventAnnotationBaseHeight() + (texts.Count - 1) * EVENTS_ANN_DISTANCE;
                float width = 1;
                // Width is the longest line's character count times the per-character width plus
                // 20 pixels of padding; starting at 1 keeps it positive.
                foreach (string text in texts)
                {
                    if (text.Length * GetAnnotationBaseWidth((float)ev.annotation.TextStyle.Font.Size) + 20 > width)
                        width = text.Length * GetAnnotationBaseWidth((float)ev.annotation.TextStyle.Font.Size) + 20;
                }

                // The width is rounded up on a grid that starts at one character width and grows
                // by character width plus 4, e.g. character width 7 and needed width 90 give 7,
                // 18, 29, ... 84, 95.
                float finalWidth = GetAnnotationBaseWidth((float)ev.annotation.TextStyle.Font.Size);
                while (finalWidth < width)
                    finalWidth += GetAnnotationBaseWidth((float)ev.annotation.TextStyle.Font.Size) + 4;


                ev.annotation.SizeScreenCoords.Height = height;
                ev.annotation.SizeScreenCoords.Width = finalWidth;
            }
        }

        /// <summary>
        /// Set the position of event annontations depending on the chart view.
        /// </summary>
        private void SetAnnotationPosition(List<EventType> eventList, float startYCoord, int annotationStyle)
        {
            // The bottom margin in screen pixels bounds how far an annotation may be pushed down.
            Rect chartMargins = chart.ViewXY.GetMarginsRect(true);
            double y = 1;
            for (int i = 0; i < eventList.Count; i++)
            {
                // Each event starts from the same start coordinate, truncated to whole pixels;
                // screen Y grows downward, so adding to it moves the annotation lower.
                float tempStartYCoord = (int)startYCoord;
                if (!chart.ViewXY.YAxes[0].CoordToValue(tempStartYCoord, out y, true))
                    y = 1;
                eventList[i].annotation.LocationAxisValues.Y = y;

                // The first annotation, and every annotation in lists at or above the reorder
                // limit, skips collision avoidance and stays at the start height.
                if (i > 0 && eventList.Count < NUMBER_OF_EVENTS_ANN_REORDER_LIMIT)
                {
                    bool isColliding = true;
                    // Each pass scans for one overlap; on a hit the annotation moves down one row
                    // and the scan restarts, ending when a full scan finds none or the bottom
                    // margin is passed.
                    while (isColliding && tempStartYCoord < chartMargins.Bottom)
                    {
                        isColliding = false;
                        for (int j = 0; j < eventList.Count; j++)
                        {
                            // Compares against every other annotation at or left of this one;
                            // those later in the list are compared at whatever Y they hold before
                            // their own turn.
                            if (eventList[j].annotation.LocationAxisValues.X <= eventList[i].annotation.LocationAxisValues.X && j != i
                                || ((eventList[j].annotation.LocationAxisValues.X == eventList[i].annotation.LocationAxisValues.X) && j < i))
                            {
                                if (CheckIfCover(eventList[j].annotation, eventList[i].annotation, annotationStyle))
                                {
                                    isColliding = true;
                                    tempStartYCoord += GetEventAnnotationBaseHeight() + EVENTS_ANN_DISTANCE;
                                    // If the new pixel has no axis value the Y is left unchanged,
                                    // but isColliding stays true, so the loop keeps stepping down
                                    // until the bottom margin stops it.
                                    if (!chart.ViewXY.YAxes[0].CoordToValue(tempStartYCoord, out y, true))
                                    {
                                        break;
                                    }
                                    else
                                    {
                                        eventList[i].annotation.LocationAxisValues.Y = y;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Check if current annotation colides with the previous one.
        /// </summary>
        private bool CheckIfCover(AnnotationXY previousAnn, AnnotationXY currentAnn, int annotationStyle)
        {
            // Argument order matters: the earlier annotation is taken as a full rectangle, the
            // current one only as sample points.
            Rect prevAnn = GetAnnRect(previousAnn, annotationStyle);
            PointFloat[] currentPoints = GetControlPointsCoords(currentAnn, annotationStyle);

            if (currentPoints == null) return false; // No control points, so nothing to check.

            foreach (PointFloat p in currentPoints)
            {
                if (CheckIfPointOnRect(prevAnn, p)) return true;
            }
            return false;
        }

        /// <summary>
        /// Check if a given point is on a given rectangle.
        /// </summary>
        private bool CheckIfPointOnRect(Rect rect, PointFloat point)
        {
            // The test is inclusive and widened by 1 pixel on every side, so boxes that merely
            // touch count as overlapping.
            if ((point.X >= rect.Left - 1 && point.X <= (rect.Right + 1))) // Check x axis 
            {
                if ((point.Y >= rect.Top - 1 && point.Y <= (rect.Bottom + 1))) return true; // Check y axis 
            }
            return false;
        }

        /// <summary>
        /// Get coordinates of earlier calculated annotation control points in array of PointFloat.
        /// </summary>
        private PointFloat[] GetControlPointsCoords(AnnotationXY ann, int annotationStyle)
        {
            float annHeight = 0;
            float annWidth = 0;
            float tempCoordHeight = 0;
            float coordHeight = 0;
            // Style 3 is rotated 90 degrees, so its on-screen height is the stored width.
            if (annotationStyle == 3)
            {
                annHeight = (float)ann.SizeScreenCoords.Width;
                annWidth = (float)ann.SizeScreenCoords.Height;
            }
            else
            {
                annHeight = (float)ann.SizeScreenCoords.Height;
                annWidth = (float)ann.SizeScreenCoords.Width;
            }
            // Sample points start half a row below the top edge and step one row plus gap while
            // above the bottom edge, e.g. top 100, height 40, row 12, gap 2 give 106, 120 and 134.
            tempCoordHeight = chart.ViewXY.YAxes[0].ValueToCoord(ann.LocationAxisValues.Y, true) + GetAnnotationBaseHeight((float)ann.TextStyle.Font.Size) / 2;
            List<float> cordHeights = new List<float>();
            coordHeight = chart.ViewXY.YAxes[0].ValueToCoord(ann.LocationAxisValues.Y, true) + annHeight;
            while (tempCoordHeight < coordHeight)
            {
                cordHeights.Add(tempCoordHeight);
                tempCoordHeight += GetAnnotationBaseHeight((float)ann.TextStyle.Font.Size) + EVENTS_ANN_DISTANCE;
            }
            // A box no taller than half a row yields no points, which CheckIfCover treats as no
            // overlap.
            if (cordHeights.Count == 0) return null;
            PointFloat[] points = new PointFloat[cordHeights.Count];
            for (int i = 0; i < cordHeights.Count; i++)
            {
                // All points share the annotation's X pixel, so only its left edge is sampled.
                points[i].X = chart.ViewXY.XAxes[0].ValueToCoord(ann.LocationAxisValues.X, true);
                points[i].Y = cordHeights[i];
            }
            return points;
        }

        /// <summary>
        /// Get the Rect representation of event annotation.
        /// </summary>
        private Rect GetAnnRect(AnnotationXY ann, int annotationStyle)
        {
            float height = 0;
            float width = 0;
            if (annotationStyle == 3)
            {
                height = (float)ann.SizeScreenCoords.Width;
                width = (float)ann.SizeScreenCoords.Height;
            }
            else
            {
                height = (float)ann.SizeScreenCoords.Height;
                width = (float)ann.SizeScreenCoords.Width;
            }
            // The rectangle's top-left corner is the annotation location converted to pixels;
            // style 3 swaps width and height as GetControlPointsCoords does.
            Rect rect = new Rect(chart.ViewXY.XAxes[0].ValueToCoord(ann.LocationAxisValues.X, true), chart.ViewXY.YAxes[0].ValueToCoord(ann.LocationAxisValues.Y, true),
                width, height);
            return rect;
        }

        /// <summary>
        /// Set check state of rect menu event annotation checkboxes based on current chart event annotation style.
        /// </summary>
        private void RefreshEventAnnStyleCheckBoxes()
        {
            // Without loaded data or view settings the checkboxes are left as they are.
            if (ldData == null) return;
            if (ldData.chartViewSettings == null) return;
            // Exactly one item is checked: 0, 1 and 2 map to Short, ShortWithList and Horizontal,
            // and any other value to Vertical.
            if (ldData.chartViewSettings.EventAnnotationStyle == 0)
            {
                cmAnnotationStyle_Short.IsChecked = true;
                cmAnnotationStyle_ShortWithList.IsChecked = false;
                cmAnnotationStyle_Horizontal.IsChecked = false;
                cmAnnotationStyle_Vertical.IsChecked = false;
            }
            else if (ldData.chartViewSettings.EventAnnotationStyle == 1)
            {
                cmAnnotationStyle_Short.IsChecked = false;
                cmAnnotationStyle_ShortWithList.IsChecked = true;
                cmAnnotationStyle_Horizontal.IsChecked = false;
                cmAnnotationStyle_Vertical.IsChecked = false;
            }
            else if (ldData.chartViewSettings.EventAnnotationStyle == 2)
            {
                cmAnnotationStyle_Short.IsChecked = false;
                cmAnnotationStyle_ShortWithList.IsChecked = false;
                cmAnnotationStyle_Horizontal.IsChecked = true;
                cmAnnotationStyle_Vertical.IsChecked = false;
            }
            else
            {
                cmAnnotationStyle_Short.IsChecked = false;
                cmAnnotationStyle_ShortWithList.IsChecked = false;
                cmAnnotationStyle_Horizontal.IsChecked = false;
                cmAnnotationStyle_Vertical.IsChecked = true;
            }
        }

    }
}
