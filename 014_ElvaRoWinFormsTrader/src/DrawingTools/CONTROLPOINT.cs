using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.EventMarkers;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Titles;
using System.Drawing;
using System.Windows.Forms;

namespace ElvaRo.WinForms.Trader.DrawingTools
{
    /// <summary>
    /// Control point for a drawing tool. User can change the control point coordinate by pulling the control point by mouse.
    /// </summary>
    public class ControlPoint
    {
        internal SeriesEventMarker _marker;
        private DrawingTool _owner;
        private SeriesBaseXY _ownerSeries;

        /// <summary>
        /// Constructs a default instance of ControlPoint.
        /// </summary>
        public ControlPoint()
        {
        }
        /// <summary>
        /// The owner's control-point series must already exist, because CreateUIEntity adds the
        /// marker to it.
        /// </summary>
        internal void Init(DrawingTool owner, SeriesBaseXY ownerSeries)
        {
            _owner = owner;
            _ownerSeries = ownerSeries;
            CreateUIEntity();
        }

        private void CreateUIEntity()
        {
            _marker = CreateMarker(_ownerSeries);
            // The marker is added to the owner's list here. The owner is responsible for removing
            // it from that list.
            _owner.GetEventMarkers().Add(_marker);
        }

        /// <summary>
        /// Unhooks the drag handler before disposing, so a disposed marker never triggers a
        /// recalculation. It is safe to call twice.
        /// </summary>
        internal void DeleteUIEntity()
        {
            if (_marker != null)
            {
                _marker.DraggedByUser -= _marker_DraggedByUser;
                _marker.Dispose();
                _marker = null;
            }
        }

        private SeriesEventMarker CreateMarker(SeriesBaseXY owner)
        {
            SeriesEventMarker marker = new SeriesEventMarker(owner);
            marker.Symbol.BorderWidth = 1;
            marker.Symbol.GradientFill = GradientFillPoint.Solid;
            marker.Symbol.Shape = SeriesMarkerPointShape.Circle;
            marker.Symbol.Color1 = Definitions.AppearanceSettings.LineSeriesColor;
            marker.Symbol.BorderColor = DefaultControlPointBorderColor;
            marker.AllowDragging = true;
            // Each drag makes the owning tool recalculate, which moves whatever is bound to this
            // point.
            marker.DraggedByUser += _marker_DraggedByUser;

            // Set default position relative to control point
            marker.VerticalPosition = SeriesEventMarkerVerticalPosition.AtYValue;
            marker.HorizontalPosition = SeriesEventMarkerHorizontalPosition.AtXValue;

            // Hidden until the owning tool's calculation decides to show it.
            marker.Visible = false;

            marker.Label.AllowUserInteraction = false;
            marker.Label.HorizontalAlign = AlignmentHorizontal.Right;            
            // A negative distance pulls the label in towards the marker, with right alignment.
            marker.Label.Distance = -28;
            // A new Font is created each time, keeping the current family but using size 12.
            marker.Label.Font = new System.Drawing.Font(marker.Label.Font.Name, 12);            
            marker.Label.Visible = false;

            return marker;
        }

        private void _marker_DraggedByUser(object sender, MouseEventArgs e)
        {
            if (_owner != null)
            {
                _owner._updateLayout();
            }
        }

        /// <summary>
        /// Gets or sets the X axis value of the control point.
        /// </summary>
        public double X { get { return _marker.XValue;} set { _marker.XValue = value;} }

        /// <summary>
        /// Gets or sets the Y axis value of the control point.
        /// </summary>
        public double Y { get { return _marker.YValue;  } set { _marker.YValue = value; } }

        /// <summary>
        /// Gets or sets the visibility of the control point.
        /// </summary>
        public bool Visible { get { return _marker.Visible;} set { _marker.Visible = value;} }

        public void SetLabel(string labelText)
        {
            _marker.Label.Text = labelText;
        }

        public void SetLabelColor(Color color)
        {
            _marker.Label.Color = color;
        }

        private static Color DefaultControlPointBorderColor = Color.FromArgb(250, 0, 0, 0);
    }
}
