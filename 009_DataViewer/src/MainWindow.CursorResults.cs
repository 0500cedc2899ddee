/*
 * Builds the measurement readout for a pair of line-series cursors on the XY chart and keeps the
 * matching canvas overlays, a connecting line and two cross-point markers, in step with it. One
 * integer tag links everything that belongs to a measurement: the annotation, both cursors, the
 * GOTOptions panel, the Line and the CrossPointSymbols on the canvas. UpdateCursorsResults finds
 * these by tag, gets a Y value at each cursor, writes the text and then calls
 * UpdateLineWithCrossPoints and SetAnnotationFontAndSize. The Y value comes from the mouse and the
 * markers when snapping is off, and from the series otherwise. The remaining helpers do the
 * straight-line geometry, solve series values and size annotations from the configured font size.
 */
using System;
using System.IO.Ports;
using System.Text;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls;
using Microsoft.Win32;
using System.Printing;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Xml.Serialization;
using System.Windows.Input;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Views.ViewPolar;
using ElvaRo.WPF.Charting.Annotations;
using ElvaRo.WPF.Charting.Markers;
using ElvaRo.WPF.Charting.Views;
using ElvaRo.WPF.Charting.Views.View3D;
using dmslib;


namespace DataViewer
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Refreshes one measurement identified by tag, which must be a boxed int because it is
        /// cast with (int) against each annotation's Tag. It returns with nothing changed when the
        /// annotation or either cursor is missing, or when both cursors sit at the same X.
        /// </summary>
        private void UpdateCursorsResults(object tag)
        {
            // The first annotation whose tag matches receives the text. If none matches, the
            // method stops here.
            int cursorsPairIndex = -1;
            for (int i = 0; i < chart.ViewXY.Annotations.Count; i++)
            {
                if ((int)chart.ViewXY.Annotations[i].Tag == (int)tag)
                {
                    cursorsPairIndex = i;
                    break;
                }
            }
            if (cursorsPairIndex == -1) return;
            AnnotationXY annotation = chart.ViewXY.Annotations[cursorsPairIndex];
            // The first matching cursor fills firstCursorIndex and any later match overwrites
            // secondCursorIndex, so with more than two matches the last one becomes the second
            // cursor.
            int firstCursorIndex = -1, secondCursorIndex = -1;
            for (int i = 0; i < chart.ViewXY.LineSeriesCursors.Count; i++)
            {
                if (chart.ViewXY.LineSeriesCursors[i].Tag == tag)
                {
                    if (firstCursorIndex == -1)
                        firstCursorIndex = i;
                    else
                        secondCursorIndex = i;
                }
            }
            if (firstCursorIndex == -1 || secondCursorIndex == -1)
                return;
            // Equal X positions give a zero-length interval, and the per-second, per-minute and
            // per-hour slopes below would divide by a zero time span.
            if (chart.ViewXY.LineSeriesCursors[firstCursorIndex].ValueAtXAxis == chart.ViewXY.LineSeriesCursors[secondCursorIndex].ValueAtXAxis)
                return;
            // Ordering by X makes cursorL the left cursor, so every H minus L difference below
            // runs left to right.
            ElvaRo.WPF.Charting.Views.ViewXY.LineSeriesCursor cursorL, cursorH;
            if (chart.ViewXY.LineSeriesCursors[firstCursorIndex].ValueAtXAxis > chart.ViewXY.LineSeriesCursors[secondCursorIndex].ValueAtXAxis)
            {
                cursorL = chart.ViewXY.LineSeriesCursors[secondCursorIndex];
                cursorH = chart.ViewXY.LineSeriesCursors[firstCursorIndex];
            }
            else
            {
                cursorL = chart.ViewXY.LineSeriesCursors[firstCursorIndex];
                cursorH = chart.ViewXY.LineSeriesCursors[secondCursorIndex];
            }
            StringBuilder sb = new StringBuilder();
            int index = 0, len = 0;
            // The series index comes from the tag: 2150 / 100 = 21 by integer division, minus 20
            // gives index 1. Tags from 2000 to 2099 map to series 0, and tags below 2000 would
            // give a negative index.
            int curveIndex = (int)tag / 100 - 20;
            PointLineSeries curve = chart.ViewXY.PointLineSeries[curveIndex];
            // The upper-cased series title is the first line of the readout. len keeps the longest
            // line length and index counts the appended lines.
            string str = curve.Title.Text.ToUpper();
            len = str.Length;
            sb.AppendLine(str);
            index++;
            // Y values are read on the series' own Y axis, while X always uses the first X axis.
            AxisY axisY = chart.ViewXY.YAxes[curve.AssignYAxisIndex];
            AxisX axisX = chart.ViewXY.XAxes[0];
            double valueCursorL = 0, valueCursorH = 0;
            bool isCursorLResolved = false, isCursorHResolved = false;
            // Finds the options panel that shares the tag. Its checkboxes pick the time units, and
            // without it the annotation is hidden at the end.
            GOTOptions config = null;
            foreach (var el in canvas.Children)
            {
                if (el is GOTOptions)
                {
                    GOTOptions cfg = el as GOTOptions;
                    if ((int)cfg.Tag == (int)tag)
                    {
                        config = el as GOTOptions;
                        break;
                    }
                }
            }
            // With snapping off and the pointer inside the graph area, the cursors' Y values
            // follow the free markers and the mouse instead of the curve. A marker belongs to a
            // cursor only if its XValue equals that cursor's X exactly.
            if (config != null && config.cbSnapToLine.IsChecked == false)
            {
                Point mousePosition = Mouse.GetPosition(canvas);
                if (chart.ViewXY.IsPositionOverGraphArea((int)mousePosition.X, (int)mousePosition.Y))
                {
                    CrossPointSymbol solvePointCursorL = null, solvePointCursorH = null;
                    foreach (var el in canvas.Children)
                    {
                        if (el is CrossPointSymbol)
                        {
                            CrossPointSymbol symbol = el as CrossPointSymbol;
                            if ((int)symbol.Tag == (int)tag)
                            {
                                if (symbol.XValue == cursorL.ValueAtXAxis)
                                {
                                    solvePointCursorL = symbol;
                                }
                                else if (symbol.XValue == cursorH.ValueAtXAxis)
                                {
                                    solvePointCursorH = symbol;
                                }
                            }
                        }
                    }
                    // Only the left marker exists, so the left cursor keeps that marker's Y and
                    // the right cursor takes the Y under the pointer.
                    if (solvePointCursorL != null && solvePointCursorH == null)
                    {
                        valueCursorL = solvePointCursorL.YValue;
                        isCursorLResolved = true;
                        if (axisY.CoordToValue((float)mousePosition.Y, out valueCursorH, true))
                            isCursorHResolved = true;
                    }
                    else if (solvePointCursorL == null && solvePointCursorH != null)
                    {
                        valueCursorH = solvePointCursorH.YValue;
                        isCursorHResolved = true;
                        if (axisY.CoordToValue((float)mousePosition.Y, out valueCursorL, true))
                            isCursorLResolved = true;
                    }
                    else if (solvePointCursorL != null && solvePointCursorH != null)
                    {
                        double coordWitUnit = 0;
                        if (solvePointCursorL.IsMouseOver || solvePointCursorH.IsMouseOver)
                        {
                            if (axisX.CoordToValue((int)mousePosition.X, out coordWitUnit, true, true))
                            {
                                if (solvePointCursorL.XValue == coordWitUnit)
                                {
                                    if (axisY.CoordToValue((float)mousePosition.Y, out valueCursorL, true))
                                        isCursorLResolved = true;
                                    valueCursorH = solvePointCursorH.YValue;
                                    isCursorHResolved = true;
                                }
                                else
                                {
                                    if (axisY.CoordToValue((float)mousePosition.Y, out valueCursorH, true))
                                        isCursorHResolved = true;
                                    valueCursorL = solvePointCursorL.YValue;
                                    isCursorLResolved = true;
                                }
                            }
                        }
                        // Falls back to the stored Y of both markers when the pointer is not over
                        // either one or when an axis conversion failed.
                        if (!isCursorLResolved || !isCursorHResolved)
                        {
                            valueCursorL = solvePointCursorL.YValue;
                            isCursorLResolved = true;
                            valueCursorH = solvePointCursorH.YValue;
                            isCursorHResolved = true;
                        }
                    }
                }
            }
            // Covers snapping on, no options panel, pointer outside the graph, or no markers
            // found: both Y values are solved on the series at the cursors' X positions.
            if (!isCursorLResolved || !isCursorHResolved)
            {
                isCursorLResolved = SolveValueAccurate(curve, cursorL.ValueAtXAxis, out valueCursorL);
                isCursorHResolved = SolveValueAccurate(curve, cursorH.ValueAtXAxis, out valueCursorH);
            }
            DateTime dtCursorL, dtCursorH;
            // In duration mode the chart axis converts X values to times. Otherwise the local
            // helper applies the X axis offset.
            if (ldData.chartViewSettings.axisX.durationMode)
            {
                dtCursorL = chart.ViewXY.XAxes[0].AxisValueToDateTime(cursorL.ValueAtXAxis);
                dtCursorH = chart.ViewXY.XAxes[0].AxisValueToDateTime(cursorH.ValueAtXAxis);
            }
            else
            {
                dtCursorL = AxisValueToDateTime(cursorL.ValueAtXAxis, GetXAxisOffset());
                dtCursorH = AxisValueToDateTime(cursorH.ValueAtXAxis, GetXAxisOffset());
            }
            // Text is produced only when both Y values are known and an options panel exists.
            // Otherwise the annotation is hidden, but it is still resized at the end.
            if (isCursorLResolved && isCursorHResolved && config != null)
            {
                string strFormat = "";
                // If an X format string is available, times are printed with it. Otherwise X is
                // printed as an integer axis value converted back with offset 0.
                if (GetXAxisFormat(ldData.chartViewSettings, out strFormat))
                {
                    str = String.Format("X1 = {0}, Y1 = {1} {2}", dtCursorL.ToString(strFormat),
                        ConvertDouble.ToString(valueCursorL, 4), axisY.Title.Text);
                    if (str.Length > len) len = str.Length;
                    sb.AppendLine(str);
                    index++;
                    str = String.Format("X2 = {0}, Y2 = {1} {2}", dtCursorH.ToString(strFormat),
                        ConvertDouble.ToString(valueCursorH, 4), axisY.Title.Text);
                    if (str.Length > len) len = str.Length;
                    sb.AppendLine(str);
                    index++;
                }
                else
                {
                    str = String.Format("X1 = {0}, Y1 = {1} {2}", (int)DateTimeToAxisValue(dtCursorL, 0),
                        ConvertDouble.ToString(valueCursorL, 4), axisY.Title.Text);
                    if (str.Length > len) len = str.Length;
                    sb.AppendLine(str);
                    index++;
                    str = String.Format("X2 = {0}, Y2 = {1} {2}", (int)DateTimeToAxisValue(dtCursorH, 0),
                        ConvertDouble.ToString(valueCursorH, 4), axisY.Title.Text);
                    if (str.Length > len) len = str.Length;
                    sb.AppendLine(str);
                    index++;
                }
                // The argument order is deliberate: {2} is Δ, {3} is Y2 − Y1, {0} is Ȳ and {1} is
                // the curve average between the cursors. This yields "ΔY = d, Ȳ = a".
                str = String.Format("{2}Y = {3}, {0} = {1}", "Ȳ", ConvertDouble.ToString(CalculateAverage(cursorL.ValueAtXAxis, cursorH.ValueAtXAxis, curve), 4), "Δ", ConvertDouble.ToString(valueCursorH - valueCursorL, 4));
                if (str.Length > len) len = str.Length;
                sb.AppendLine(str);
                index++;
                // checkBoxes[0], [1] and [2] each add ΔX and the slope ΔY/ΔX in seconds, minutes
                // and hours. For example, ΔY = 6 over 120 s gives ΔX = 120 and 0.05 per second, or
                // ΔX = 2 and 3 per minute.
                if (config.checkBoxes[0])
                {
                    str = String.Format("{0}X = {1} {2}", "Δ", ConvertDouble.ToString((dtCursorH - dtCursorL).TotalSeconds, 4),
                        dictionary.Translate("second(short)"));
                    if (str.Length > len) len = str.Length;
                    sb.AppendLine(str);
                    index++;

                    str = String.Format("{0}Y/{0}X = {1} {2} / {3}", "Δ",
                        ConvertDouble.ToString((valueCursorH - valueCursorL) / (dtCursorH - dtCursorL).TotalSeconds, 4), axisY.Title.Text,
                        dictionary.Translate("second(short)")
                        );
                    if (str.Length > len) len = str.Length;
                    sb.AppendLine(str);
                    index++;
                }
                if (config.checkBoxes[1])
                {
                    str = String.Format("{0}X = {1} {2}", "Δ", ConvertDouble.ToString((dtCursorH - dtCursorL).TotalMinutes, 4),
                        dictionary.Translate("minute(short)"), axisY.Title.Text
                        );
                    if (str.Length > len) len = str.Length;
                    sb.AppendLine(str);
                    index++;

                    str = String.Format("{0}Y/{0}X = {1} {2} / {3}", "Δ",
                        ConvertDouble.ToString((valueCursorH - valueCursorL) / (dtCursorH - dtCursorL).TotalMinutes, 4), axisY.Title.Text,
                        dictionary.Translate("minute(short)")
                        );
                    if (str.Length > len) len = str.Length;
                    sb.AppendLine(str);
                    index++;
                }
                if (config.checkBoxes[2])
                {
                    str = String.Format("{0}X = {1} {2}", "Δ", ConvertDouble.ToString((dtCursorH - dtCursorL).TotalHours, 4),
                        dictionary.Translate("hour(short)"), axisY.Title.Text
                        );
                    if (str.Length > len) len = str.Length;
                    sb.AppendLine(str);
                    index++;

                    str = String.Format("{0}Y/{0}X = {1} {2} / {3}", "Δ",
                        ConvertDouble.ToString((valueCursorH - valueCursorL) / (dtCursorH - dtCursorL).TotalHours, 4), axisY.Title.Text,
                        dictionary.Translate("hour(short)")
                        );
                    if (str.Length > len) len = str.Length;
                    sb.AppendLine(str);
                    index++;
                }
                // The text is set before the annotation is shown, and the overlay line is then
                // redrawn to match the values just printed.
                annotation.Text = sb.ToString();
                annotation.Visible = true;

                // A value of 50 extends the drawn line by 25 % of the cursor span beyond each end.
                UpdateLineWithCrossPoints(annotation.Tag, axisY, cursorL.ValueAtXAxis, valueCursorL, cursorH.ValueAtXAxis, valueCursorH, 50);
            }
            else
                annotation.Visible = false;
            // Runs in both branches, so a hidden annotation still gets its size and font from the
            // current text.
            SetAnnotationFontAndSize(annotation.Tag);
        }
        /// <summary>
        /// Draws the canvas Line with the same tag through the two cursor points, lengthened and
        /// clipped to the plot rectangle, and places the two CrossPointSymbols at the unextended
        /// points. It does nothing without a chart or a matching Line.
        /// </summary>
        private void UpdateLineWithCrossPoints(object tag, AxisY axisY, double cursorLValueAtX, double cursorLValueAtY,
            double cursorHValueAtX, double cursorHValueAtY, double additionalLengthInPercents)
        {
            if (chart == null)
                return;
            // Converts both points to pixels. Pixel Y grows downward, which the clipping below
            // relies on.
            double cursorLValueInPixelsX = chart.ViewXY.XAxes[0].ValueToCoord(cursorLValueAtX, true);
            double cursorHValueInPixelsX = chart.ViewXY.XAxes[0].ValueToCoord(cursorHValueAtX, true);
            double cursorLValueInPixelsY = axisY.ValueToCoord(cursorLValueAtY, true);
            double cursorHValueInPixelsY = axisY.ValueToCoord(cursorHValueAtY, true);
            Line line = null;
            CrossPointSymbol cursorLPoint = null, cursorHPoint = null;
            // The last matching Line is used. Among matching markers, the first in canvas order
            // becomes the left marker and the last one after it becomes the right marker.
            foreach (var el in canvas.Children)
            {
                if (el is Line)
                {
                    Line l = el as Line;
                    if ((int)l.Tag == (int)tag)
                    {
                        line = l;
                    }
                }
                if (el is CrossPointSymbol)
                {
                    CrossPointSymbol mainPointSymbol = el as CrossPointSymbol;
                    if ((int)mainPointSymbol.Tag == (int)tag)
                    {
                        if (cursorLPoint == null)
                            cursorLPoint = mainPointSymbol;
                        else
                            cursorHPoint = mainPointSymbol;
                    }
                }
            }
            if (line == null)
                return;

            // The whole update is skipped while the plot area has no size, for example before
            // layout.
            Rect drawingAreaRect = chart.ViewXY.GetMarginsRect(true);
            if (drawingAreaRect.Width > 0 && drawingAreaRect.Height > 0)
            {
                // Each end moves outward along the line by half the percentage. With 50, L = (100,
                // 200) and H = (300, 100): the offset is 25 %, so L becomes (50, 225) and H
                // becomes (350, 75).
                double additionalPart = additionalLengthInPercents / 2;
                double newCursorLValueInPixelsX = cursorLValueInPixelsX - (cursorHValueInPixelsX - cursorLValueInPixelsX) * additionalPart / 100;
                double newCursorLValueInPixelsY = cursorLValueInPixelsY + (cursorLValueInPixelsY - cursorHValueInPixelsY) * additionalPart / 100;
                double newCursorHValueInPixelsX = cursorHValueInPixelsX + (cursorHValueInPixelsX - cursorLValueInPixelsX) * additionalPart / 100;
                double newCursorHValueInPixelsY = cursorHValueInPixelsY - (cursorLValueInPixelsY - cursorHValueInPixelsY) * additionalPart / 100;
                double A, B;
                // Works out the line through the extended ends as Y = A·X + B in pixel space. The
                // X difference is the divisor, so the two ends must not share a pixel column.
                FindFactorAndOffset(newCursorLValueInPixelsX, newCursorLValueInPixelsY, newCursorHValueInPixelsX, newCursorHValueInPixelsY, out A, out B);
                bool isOffChart = false;
                double resXValue, resYValue, markerSize = 12;
                // Stage 0 clips the left end and stage 1 clips the right end. The same checks
                // apply to both, mirrored.
                for (int stage = 0; stage < 2; stage++)
                {
                    double X, Y;
                    if (stage == 0)
                    {
                        X = newCursorLValueInPixelsX;
                        Y = newCursorLValueInPixelsY;
                    }
                    else
                    {
                        X = newCursorHValueInPixelsX;
                        Y = newCursorHValueInPixelsY;
                    }
                    // A left end past the left edge is pulled just inside. A left end beyond the
                    // right edge means the whole segment lies off the chart, and the right end is
                    // handled the same way in reverse.
                    if (stage == 0)
                    {
                        if (X < drawingAreaRect.Left)
                            X = drawingAreaRect.Left + 1;
                        else if (X > drawingAreaRect.Right)
                            isOffChart = true;
                    }
                    else
                    {
                        if (X > drawingAreaRect.Right)
                            X = drawingAreaRect.Right - 1;
                        else if (X < drawingAreaRect.Left)
                            isOffChart = true;
                    }
                    // If the line's Y at the clipped X lies between top and bottom, the end stays
                    // on the line at that X. Otherwise the line leaves through the top or bottom
                    // edge, and Y is moved next to that edge depending on the slope sign and which
                    // end is being processed.
                    if (FindYValue(X, A, B, drawingAreaRect.Top, drawingAreaRect.Bottom, out resYValue))
                    {
                        Y = resYValue;
                    }
                    else
                    {
                        // For a rising on-screen slope (A < 0) or a falling one (A > 0), an end
                        // point already on the inner side of the edge is treated as off-chart. A
                        // horizontal line (A = 0) that misses the vertical range is always
                        // off-chart.
                        if (stage == 0)
                        {
                            if (A > 0)
                            {
                                if (Y > drawingAreaRect.Top)
                                    isOffChart = true;
                                else
                                    Y = drawingAreaRect.Top + 1;
                            }
                            else if (A < 0)
                            {
                                if (Y < drawingAreaRect.Bottom)
                                    isOffChart = true;
                                else
                                    Y = drawingAreaRect.Bottom + 1;
                            }
                            else
                                isOffChart = true;
                        }
                        else
                        {
                            if (A > 0)
                            {
                                if (Y < drawingAreaRect.Bottom)
                                    isOffChart = true;
                                else
                                    Y = drawingAreaRect.Bottom + 1;
                            }
                            else if (A < 0)
                            {
                                if (Y > drawingAreaRect.Top)
                                    isOffChart = true;
                                else
                                    Y = drawingAreaRect.Top + 1;
                            }
                            else
                                isOffChart = true;
                        }
                        // After Y is clamped, X is solved back from the line. An X outside the
                        // left–right range marks the segment as off-chart.
                        if (FindXValue(Y, A, B, drawingAreaRect.Left, drawingAreaRect.Right, out resXValue))
                            X = resXValue;
                        else
                            isOffChart = true;
                    }
                    // Any off-chart result skips the remaining stage and hides the line instead of
                    // drawing part of it.
                    if (isOffChart)
                    {
                        break;
                    }
                    // Stores the clipped end, so stage 1 and the final line assignment use the
                    // adjusted values.
                    if (stage == 0)
                    {
                        newCursorLValueInPixelsX = X;
                        newCursorLValueInPixelsY = Y;
                    }
                    else
                    {
                        newCursorHValueInPixelsX = X;
                        newCursorHValueInPixelsY = Y;
                    }
                }
                if (!isOffChart)
                {
                    line.X1 = newCursorLValueInPixelsX;
                    line.Y1 = newCursorLValueInPixelsY;
                    line.X2 = newCursorHValueInPixelsX;
                    line.Y2 = newCursorHValueInPixelsY;
                    line.Visibility = Visibility.Visible;
                }
                else
                {
                    line.Visibility = Visibility.Hidden;
                }
                // The markers keep the real cursor values, which UpdateCursorsResults later
                // matches by XValue. Each 12-pixel marker is centred on its point and hidden
                // unless it fits completely inside the plot rectangle.
                if (cursorLPoint != null)
                {
                    cursorLPoint.XValue = cursorLValueAtX;
                    cursorLPoint.YValue = cursorLValueAtY;
                    if (
                        (
                        (cursorLValueInPixelsX - markerSize / 2 < drawingAreaRect.Left) ||
                        (cursorLValueInPixelsX + markerSize / 2 > drawingAreaRect.Right) ||
                        (cursorLValueInPixelsY - markerSize / 2 < drawingAreaRect.Top) ||
                        (cursorLValueInPixelsY + markerSize / 2 > drawingAreaRect.Bottom)
                        )
                        )
                    {
                        cursorLPoint.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        cursorLPoint.Visibility = Visibility.Visible;
                        Canvas.SetLeft(cursorLPoint, cursorLValueInPixelsX - markerSize / 2);
                        Canvas.SetTop(cursorLPoint, cursorLValueInPixelsY - markerSize / 2);
                    }
                }
                if (cursorHPoint != null)
                {
                    cursorHPoint.XValue = cursorHValueAtX;
                    cursorHPoint.YValue = cursorHValueAtY;
                    if (
                        (
                        (cursorHValueInPixelsX - markerSize / 2 < drawingAreaRect.Left) ||
                        (cursorHValueInPixelsX + markerSize / 2 > drawingAreaRect.Right) ||
                        (cursorHValueInPixelsY - markerSize / 2 < drawingAreaRect.Top) ||
                        (cursorHValueInPixelsY + markerSize / 2 > drawingAreaRect.Bottom)
                        )
                        )
                    {
                        cursorHPoint.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        cursorHPoint.Visibility = Visibility.Visible;
                        Canvas.SetLeft(cursorHPoint, cursorHValueInPixelsX - markerSize / 2);
                        Canvas.SetTop(cursorHPoint, cursorHValueInPixelsY - markerSize / 2);
                    }
                }
            }
        }
        /// <summary>
        /// Slope and intercept of the line through two points. For (50, 225) and (350, 75): A = 150
        /// / −300 = −0.5 and B = 225 + 0.5·50 = 250.
        /// </summary>
        private void FindFactorAndOffset(double X1, double Y1, double X2, double Y2, out double A, out double B)
        {
            A = (Y1 - Y2) / (X1 - X2);
            B = Y1 - A * X1;
        }
        /// <summary>
        /// Inverts Y = A·X + B. A horizontal line has no single X, so it returns false with X = 0.
        /// Otherwise it returns true only when X lies inside [XMin, XMax], and the computed X is
        /// output either way.
        /// </summary>
        private bool FindXValue(double Y, double A, double B, double XMin, double XMax, out double X)
        {
            if (A == 0)
            {
                X = 0;
                return false;
            }
            else
                X = (Y - B) / A;
            if (X >= XMin && X <= XMax)
                return true;
            return false;
        }
        /// <summary>
        /// Y is always computed. The result is true only when Y lies within [YMin, YMax], edges
        /// included.
        /// </summary>
        private bool FindYValue(double X, double A, double B, double YMin, double YMax, out double Y)
        {
            Y = A * X + B;
            if (Y >= YMin && Y <= YMax)
                return true;
            return false;
        }
        /// <summary>
        /// Solves the series at an X axis value and takes the midpoint of the returned Y range, so
        /// a range from 2 to 4 gives 3. On failure it returns false and yValue stays 0.
        /// </summary>
        private bool SolveValueAccurate(ElvaRo.WPF.Charting.SeriesXY.PointLineSeries series, double xValue, out double yValue)
        {
            AxisY axisY = chart.ViewXY.YAxes[series.AssignYAxisIndex];
            yValue = 0;
            var result = series.SolveYValueAtXValue(xValue);
            if (result.SolveStatus == LineSeriesSolveStatus.Success)
            {
                yValue = (result.YMax + result.YMin) / 2;
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Works at pixel resolution instead. X is turned into a rounded pixel column, the series
        /// is solved at that column, and the midpoint of the returned top and bottom coordinates is
        /// rounded and converted back through the series' Y axis. It returns false if either
        /// solving step fails.
        /// </summary>
        private bool SolveValueCoarse(ElvaRo.WPF.Charting.SeriesXY.PointLineSeries series, double xValue, out double yValue)
        {
            AxisY axisY = chart.ViewXY.YAxes[series.AssignYAxisIndex];
            float xCoord = chart.ViewXY.XAxes[0].ValueToCoord(xValue, true);
            yValue = 0;
            var result = series.SolveYCoordAtXCoord((float)Math.Round((double)xCoord), false);
            float coord;
            if (result.SolveStatus == LineSeriesSolveStatus.Success)
            {
                coord = (result.CoordBottom + result.CoordTop) / 2;
                if (!axisY.CoordToValue((float)Math.Round((double)coord), out yValue, true))
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Uses 1.6 times the configured annotation font size, with a floor of 18, and returns 22
        /// when no settings are loaded. Font 10 gives 16, raised to 18, and font 14 gives 22.4.
        /// </summary>
        private float GetEventAnnotationBaseHeight()
        {
            if (ldData == null) return 22;
            if (ldData.chartViewSettings == null) return 22;
            float ret = ldData.chartViewSettings.AnnotationFontSize * 1.6f;
            if (ret > 18) return ret;
            return 18;
        }
        /// <summary>
        /// Uses 1.6 times the configured annotation font size, scaled by the window's device
        /// transform so the result is in device pixels, and returns 10 without settings. Font 10
        /// with a factor of 1.25 gives 20.
        /// </summary>
        private float GetAnnotationBaseHeight(float fontSize)
        {
            PresentationSource source = PresentationSource.FromVisual(this);
            double scaleY = 1;
            if (source != null)
                scaleY = source.CompositionTarget.TransformToDevice.M11;
            if (ldData == null) return 10;
            if (ldData.chartViewSettings == null) return 10;
            return (ldData.chartViewSettings.AnnotationFontSize) * 1.6f * (float)scaleY;
        }
        /// <summary>
        /// Uses 0.88 times the configured font size, scaled by the device transform, and returns 10
        /// without settings. Font 10 at a factor of 1 gives 8.8.
        /// </summary>
        private float GetAnnotationBaseWidth(float fontSize)
        {
            PresentationSource source = PresentationSource.FromVisual(this);
            double scaleX = 1;
            if (source != null)
                scaleX = source.CompositionTarget.TransformToDevice.M22;
            if (ldData == null) return 10;
            if (ldData.chartViewSettings == null) return 10;
            return (ldData.chartViewSettings.AnnotationFontSize) * 0.88f * (float)scaleX;
        }
        /// <summary>
        /// Resizes the annotation whose Tag is the same object as tag. The callers in this file
        /// pass annotation.Tag itself, so the object comparison matches. The size is the measured
        /// text plus 15 pixels in each direction, with a monospace font at the configured size, or
        /// 10 when no settings exist.
        /// </summary>
        public void SetAnnotationFontAndSize(object tag)
        {
            int fontSize = 10;
            if (ldData != null)
            {
                if (ldData.chartViewSettings != null)
                    fontSize = ldData.chartViewSettings.AnnotationFontSize;
            }
            for (int i = chart.ViewXY.Annotations.Count - 1; i >= 0; i--)
            {
                AnnotationXY annotation = chart.ViewXY.Annotations[i];
                if (annotation.Tag == tag)
                {
                    // Tags from 0 to 12999 in the three ranges get the same padding and font.
                    // Annotations with other tag values are left unchanged.
                    if ((int)annotation.Tag >= 0 && (int)annotation.Tag < 1000)
                    {
                        SizeFloatXY size = GetAnnotationSize(annotation.Text, ldData.chartViewSettings.AnnotationFontSize);
                        annotation.SizeScreenCoords.Width = size.Width + 15;
                        annotation.SizeScreenCoords.Height = size.Height + 15;
                        annotation.TextStyle.Font = new ElvaRo.WPF.Charting.WpfFont(System.Drawing.FontFamily.GenericMonospace, fontSize, System.Drawing.FontStyle.Regular);
                        annotation.TextStyle.Font = new ElvaRo.WPF.Charting.WpfFont(System.Drawing.FontFamily.GenericMonospace, fontSize, System.Drawing.FontStyle.Regular);
                    }
                    else if ((int)annotation.Tag >= 1000 && (int)annotation.Tag < 2000)
                    {
                        SizeFloatXY size = GetAnnotationSize(annotation.Text, ldData.chartViewSettings.AnnotationFontSize);
                        annotation.SizeScreenCoords.Width = size.Width + 15;
                        annotation.SizeScreenCoords.Height = size.Height + 15;
                        annotation.TextStyle.Font = new ElvaRo.WPF.Charting.WpfFont(System.Drawing.FontFamily.GenericMonospace, fontSize, System.Drawing.FontStyle.Regular);
                    }
                    else if ((int)annotation.Tag >= 2000 && (int)annotation.Tag < 13000)
                    {
                        SizeFloatXY size = GetAnnotationSize(annotation.Text, ldData.chartViewSettings.AnnotationFontSize);
                        annotation.SizeScreenCoords.Width = size.Width + 15;
                        annotation.SizeScreenCoords.Height = size.Height + 15;
                        annotation.TextStyle.Font = new ElvaRo.WPF.Charting.WpfFont(System.Drawing.FontFamily.GenericMonospace, fontSize, System.Drawing.FontStyle.Regular);
                        annotation.TextStyle.Font = new ElvaRo.WPF.Charting.WpfFont(System.Drawing.FontFamily.GenericMonospace, fontSize, System.Drawing.FontStyle.Regular);
                    }
                }
            }
        }


        /// <summary>
        /// Refreshes the event annotation first, then resizes every annotation by handing over its
        /// own Tag object. This satisfies the object comparison in SetAnnotationFontAndSize.
        /// </summary>
        public void UpdateAnnotationsFontAndSize()
        {
            UpdateEventAnnotation();
            for (int i = chart.ViewXY.Annotations.Count - 1; i >= 0; i--)
            {
                AnnotationXY annotation = chart.ViewXY.Annotations[i];
                SetAnnotationFontAndSize(annotation.Tag);
            }
        }
    }
}
