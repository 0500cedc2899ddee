/*
 * Creates user annotations on the chart. AddValueAnnotation builds a fixed rectangle in screen
 * coordinates tied to a new vertical cursor and a hidden options panel, all three sharing one tag;
 * the cursor goes to the series point nearest the mouse or, failing that, to the axis centre
 * clamped into the data range. AddEmptyAnnotation builds a free-standing rectangle or ellipse with
 * placeholder text whose target can be dragged. Both group their chart changes between BeginUpdate
 * and EndUpdate and reapply annotation and cursor colors afterward.
 */
using dct;
using dmslib;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Annotations;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Views;
using ElvaRo.WPF.Charting.Views.ViewXY;
using Microsoft.Win32;
using print;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using WindowResizeBar;
using TextBox = System.Windows.Controls.TextBox;

namespace DataViewer
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Add an empty annotation on chart with a related vertical cursor.
        /// </summary>
        private void AddValueAnnotation()
        {
            // The method aborts if any series with points has its first point right of the visible
            // X maximum or its last point left of the minimum, and also when no series has points.
            double axMin = chart.ViewXY.XAxes[0].Minimum;
            double axMax = chart.ViewXY.XAxes[0].Maximum;
            bool hasPoint = false;
            foreach (PointLineSeries serie in chart.ViewXY.PointLineSeries)
            {
                if (serie.PointCount > 0)
                    hasPoint = true;
                else
                    continue;
                // Be sure that there are some points on chart. 
                if (serie.Points[0].X > axMax) return;
                if (serie.Points[serie.PointCount - 1].X < axMin) return;
            }
            if (!hasPoint) return;

            // Changes between BeginUpdate and EndUpdate are grouped as one chart update.
            chart.BeginUpdate();
            //Create a annotation
            AnnotationXY ann = new AnnotationXY(chart.ViewXY, chart.ViewXY.XAxes[0], chart.ViewXY.YAxes[0]);
            ann.Style = ElvaRo.WPF.Charting.AnnotationStyle.Rectangle;
            ann.BorderLineStyle.Width = 1;
            ann.Shadow.Visible = false;
            ann.LocationCoordinateSystem = ElvaRo.WPF.Charting.CoordinateSystem.ScreenCoordinates;
            // The box is placed in screen pixels at half the window's width and a quarter of its
            // height, independent of axis zoom.
            ann.LocationScreenCoords = new ElvaRo.WPF.Charting.PointDoubleXY(
                (float)(ResizeWindow.GetWindowCoordinates(this).Width / 2d),
                (float)(ResizeWindow.GetWindowCoordinates(this).Height / 4d));
            ann.Sizing = AnnotationXYSizing.ScreenCoordinates;

            // Add text to annotation
            ann.TextStyle.Font = new WpfFont(System.Drawing.FontFamily.GenericMonospace, ldData.chartViewSettings.AnnotationFontSize, System.Drawing.FontStyle.Regular);
            ann.Text = "";
            // The target is fixed at the centre of the visible axis ranges and cannot be dragged.
            ann.AllowTargetMove = false;
            double xSize = chart.ViewXY.XAxes[0].Maximum - chart.ViewXY.XAxes[0].Minimum;
            double ySize = chart.ViewXY.YAxes[0].Maximum - chart.ViewXY.YAxes[0].Minimum;
            ann.TargetAxisValues.X = chart.ViewXY.XAxes[0].Minimum + (xSize / 2);
            ann.TargetAxisValues.Y = chart.ViewXY.YAxes[0].Maximum - (ySize / 2);

            // Value annotations also handle MouseUp, which AddEmptyAnnotation does not hook.
            ann.MouseDown += annotation_MouseDown;
            ann.MouseUp += annotation_MouseUp;
            ann.MouseDoubleClick += Annotation_MouseDoubleClick;
            ann.MouseOverOn += annotation_MouseOverOn;
            ann.MouseOverOff += annotation_MouseOverOff;
            // The tag is the annotation count before the add, raised until no annotation uses it.
            // The cursor and the options panel share this tag so they can be matched with the
            // annotation later.
            ann.Tag = NextFreeTag(chart.ViewXY.Annotations.Count);
            ann.ClipInsideGraph = true;
            // Resizing, rotating and anchor changes are disabled, so the box keeps the size and
            // shape set here.
            ann.AllowResize = false;
            ann.AllowRotate = false;
            ann.AllowAnchorAdjust = false;
            chart.ViewXY.Annotations.Add(ann);

            //Create related vertical cursor
            LineSeriesCursor cursor = new LineSeriesCursor(chart.ViewXY, chart.ViewXY.XAxes[0]);
            chart.ViewXY.LineSeriesCursors.Add(cursor);

            //Calculate cursor value from annotation x coordinate.
            System.Windows.Point coords = Mouse.GetPosition(canvas);
            double xVal = -1;
            double yVal = -1;
            float distance = -1;
            int serieIndex = -1;
            int foundSerieIndex = GetTheNearestSerie((float)coords.X, (float)coords.Y, out distance, out xVal, out yVal, out serieIndex);

            // A result of -1 means no series point was found near the mouse.
            if (foundSerieIndex != -1)
            {
                cursor.ValueAtXAxis = xVal;
            }
            else
            {
                // chartMaxXAxis ends as the smallest first-point X and chartMinXAxis as the
                // largest last-point X over all series with points.
                double chartMaxXAxis = 0, chartMinXAxis = 0;
                bool first = true;
                if (hasPoint)
                {
                    foreach (PointLineSeries serie in chart.ViewXY.PointLineSeries)
                    {
                        if (serie.PointCount > 0)
                        {
                            if (first)
                            {
                                chartMaxXAxis = serie.Points[0].X;
                                chartMinXAxis = serie.Points[serie.PointCount - 1].X;
                                first = false;
                            }
                            else
                            {
                                if (serie.Points[0].X < chartMaxXAxis)
                                    chartMaxXAxis = serie.Points[0].X;
                                if (serie.Points[serie.PointCount - 1].X > chartMinXAxis)
                                    chartMinXAxis = serie.Points[serie.PointCount - 1].X;
                            }
                        }
                    }
                }
                // The cursor starts at the X axis centre and is clamped into that span, e.g.
                // series spanning 0-50 and 10-80 with axis 0-200 give centre 100, clamped to 80.
                cursor.ValueAtXAxis = chart.ViewXY.XAxes[0].Minimum + (xSize / 2);
                if (cursor.ValueAtXAxis < chartMaxXAxis) cursor.ValueAtXAxis = chartMaxXAxis;
                if (cursor.ValueAtXAxis > chartMinXAxis) cursor.ValueAtXAxis = chartMinXAxis;
            }
            cursor.SnapToPoints = true;

            cursor.Tag = ann.Tag;
            cursor.MouseOverOn += cursor_MouseOverOn;
            cursor.MouseOverOff += cursor_MouseOverOff;

            // The options panel starts collapsed at 110 by 140 pixels; its radio buttons carry the
            // same tag and share one Checked handler.
            AnnWithCursorOptions mOptions = new AnnWithCursorOptions();
            mOptions.Tag = ann.Tag;
            mOptions.Height = 110; mOptions.Width = 140;
            mOptions.rbAll.Tag = ann.Tag;
            mOptions.rbSelected.Tag = ann.Tag;
            mOptions.rbAll.Checked += rbANCO_Changed;
            mOptions.rbSelected.Checked += rbANCO_Changed;
            mOptions.Visibility = Visibility.Collapsed;
            mOptions.MouseLeave += AnnOptions_MouseLeave;
            canvas.Children.Add(mOptions);

            // The result is filled once here; PositionChanged is hooked only afterwards, so the
            // value assignments above never reach cursor_PositionChanged.
            UpdateCursorResult(cursor.Tag);

            cursor.PositionChanged += new ElvaRo.WPF.Charting.Views.ViewXY.LineSeriesCursor.PositionChangedEventHandler(cursor_PositionChanged);
            chart.EndUpdate();
            // Colors for the new annotation and cursor are applied after the update group closes.
            UpdateAnnotationAndCursorColors(chart, ldData);
        }

        /// <summary>
        /// Add an empty annotation on chart without an tail.
        /// </summary>
        /// <param name="annotationStyle">Annotation style (Rectangle or Ellipse).</param>
        private void AddEmptyAnnotation(AnnotationStyle annotationStyle)
        {
            //Create a annotation
            chart.BeginUpdate();
            AnnotationXY ann = new AnnotationXY(chart.ViewXY, chart.ViewXY.XAxes[0], chart.ViewXY.YAxes[0]);
            ann.Style = annotationStyle;
            ann.Shadow.Visible = false;
            double xSize = chart.ViewXY.XAxes[0].Maximum - chart.ViewXY.XAxes[0].Minimum;
            double ySize = chart.ViewXY.YAxes[0].Maximum - chart.ViewXY.YAxes[0].Minimum;
            ann.TargetAxisValues.X = chart.ViewXY.XAxes[0].Minimum + (xSize / 2);
            ann.TargetAxisValues.Y = chart.ViewXY.YAxes[0].Maximum - (ySize / 2);
            // Location is relative to the target point, offset by -50 in both X and Y.
            ann.LocationCoordinateSystem = ElvaRo.WPF.Charting.CoordinateSystem.RelativeCoordinates;
            ann.LocationRelativeOffset.X = -50;
            ann.LocationRelativeOffset.Y = -50;
            ann.Sizing = AnnotationXYSizing.ScreenCoordinates;

            // Add text to annotation
            ann.TextStyle.Font = new WpfFont(System.Drawing.FontFamily.GenericMonospace, ldData.chartViewSettings.AnnotationFontSize, System.Drawing.FontStyle.Regular);
            ann.Visible = true;
            // Starts with translated placeholder text; unlike value annotations, its target can be
            // dragged.
            ann.Text = dictionary.Translate("RightClickToAddText");
            ann.ClipInsideGraph = true;
            ann.AllowTargetMove = true;
            ann.MouseDoubleClick += Annotation_MouseDoubleClick;
            ann.MouseDown += annotation_MouseDown;
            ann.MouseOverOn += annotation_MouseOverOn;
            ann.MouseOverOff += annotation_MouseOverOff;
            chart.ViewXY.Annotations.Add(ann);
            // The tag is set after Add, so it is the new count plus 1000, e.g. 3 existing
            // annotations give 1004; value annotations take theirs from NextFreeTag instead.
            ann.Tag = chart.ViewXY.Annotations.Count + 1000;
            ann.BorderLineStyle.Width = 1;

            ann.AllowResize = false;
            ann.AllowRotate = false;
            ann.AllowAnchorAdjust = false;

            //select annotation font size
            SetAnnotationFontAndSize(ann.Tag);
            chart.EndUpdate();
            UpdateAnnotationAndCursorColors(chart, ldData);
        }

    }
}
