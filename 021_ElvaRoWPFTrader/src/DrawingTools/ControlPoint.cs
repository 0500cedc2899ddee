/*
 * Wraps one chart event marker as a draggable handle for a drawing tool. Init stores the tool and
 * series, then creates the marker and appends it to the list that the tool's GenerateMarkers
 * returns. When the user drags the marker, the tool's SetDisplayPoints is called so the tool can
 * redraw. X, Y, Visible and the label setters read and write the marker directly, so they need
 * Init to have run and Delete not to have run.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.EventMarkers;
using ElvaRo.WPF.Charting.SeriesXY;

namespace ElvaRo.WPF.Trader.DrawingTools
{
    public class ControlPoint
    {
        /// <summary>
        /// This value is shared by every control point. Alpha 250 of 255 keeps the border almost
        /// opaque.
        /// </summary>
        private static Color borderColor = Color.FromArgb(250, 0, 0, 0);
        internal SeriesEventMarker eventMarker;

        private DrawingTool tool;
        private SeriesBaseXY series;

        public ControlPoint()
        {
        }

        internal void Init(DrawingTool newTool, SeriesBaseXY newSeries)
        {
            tool = newTool;
            series = newSeries;
            this.UpdateUIElement();
        }

        private void UpdateUIElement()
        {
            eventMarker = this.CreateEventMarker(series);
            // The marker goes into whichever list the tool supplies, so the tool must have its
            // series ready before Init.
            tool.GenerateMarkers().Add(eventMarker);
        }

        internal void Delete()
        {
            if (eventMarker != null)
            {
                // Unsubscribing before Dispose stops later drags from calling back into the tool.
                // Because eventMarker is then null, any later access to X, Y, Visible or the
                // labels throws.
                eventMarker.DraggedByUser -= new MouseEventHandler(eventMarker_DraggedByUser);
                eventMarker.Dispose();
                eventMarker = null;
            }
        }

        private SeriesEventMarker CreateEventMarker(SeriesBaseXY c1linSrs)
        {
            SeriesEventMarker m1 = new SeriesEventMarker(c1linSrs);
            m1.Symbol.BorderWidth = 1;
            m1.Symbol.GradientFill = GradientFillPoint.Solid;
            m1.Symbol.Shape = SeriesMarkerPointShape.Circle;
            m1.Symbol.Color1 = Definitions.AppearanceSettings.LineSeriesColor;
            m1.Symbol.BorderColor = borderColor;
            // Markers are draggable but start hidden, so the owning tool decides when to show
            // them.
            m1.AllowDragging = true;

            m1.DraggedByUser += new MouseEventHandler(eventMarker_DraggedByUser);

            // Placement follows the marker's own X and Y values on the series axes, which the X
            // and Y properties expose.
            m1.VerticalPosition = SeriesEventMarkerVerticalPosition.AtYValue;
            m1.HorizontalPosition = SeriesEventMarkerHorizontalPosition.AtXValue;
            m1.Visible = false;

            m1.Label.AllowUserInteraction = false;
            m1.Label.HorizontalAlign = AlignmentHorizontal.Center;
            m1.Label.Distance = -28;
            m1.Label.Font.Size = 14;
            m1.Label.Visible = false;

            return m1;
        }

        private void eventMarker_DraggedByUser(object sender, MouseEventArgs e)
        {
            // tool is null only before Init has stored it.
            if (tool != null)
                tool.SetDisplayPoints();
        }

        public void SetLabel(string labelText)
        {
            eventMarker.Label.Text = labelText;
        }

        public void SetLabelColor(Color color)
        {
            eventMarker.Label.Color = color;
        }

        public double X
        {
            get { return eventMarker.XValue; }
            set { eventMarker.XValue = value; }
        }

        public double Y
        {
            get { return eventMarker.YValue; }
            set { eventMarker.YValue = value; }
        }

        public bool Visible
        {
            get { return eventMarker.Visible; }
            set { eventMarker.Visible = value; }
        }
    }
}
