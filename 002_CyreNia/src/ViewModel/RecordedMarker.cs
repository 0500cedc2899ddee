/*
 * Provides a chart marker bound to one DataGridPoint and placed on a SampleDataSeries. Its
 * IsSelected reads and writes the point's flag and recolours the symbol from settings, which is
 * how chart selection reaches the grid rows. Mouse handlers show the label on hover and hide it on
 * right click. Left click selects only the clicked marker, Ctrl-click toggles it, and Shift-click
 * extends a range across the owner's markers. Dragging a marker writes its new Y into both the
 * point and the owner's sample array. Handlers are attached in the constructor and detached in
 * Dispose, and chart changes are wrapped in BeginUpdate/EndUpdate to batch redraws.
 */
using System;
using System.Linq;
using ElvaRo.WPF.Charting.EventMarkers;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting;
using System.Windows.Input;
using ElvaRo.WPF.Charting.Titles;
using CyreNia.Model;

namespace CyreNia.ViewModel
{
    public sealed class RecordedMarker : SeriesEventMarker
    {
        DataGridPoint dgPoint;
        LightningChart chart;
        SampleDataSeries owner;
        bool isEnabled = true;
        
        /// <summary>
        /// The owner must be a SampleDataSeries; any other series type throws
        /// ArgumentNullException, not only null.
        /// </summary>
        public RecordedMarker(SeriesBaseXY owner, DataGridPoint dgp, LightningChart chart) : base(owner)
        {
            this.chart = chart;
            this.owner = owner as SampleDataSeries;
            if (this.owner == null)
            {
                throw new ArgumentNullException();
            }
            
            dgPoint = dgp;
            XValue = dgPoint.X / 1000; // X values in ms for user/chart, but stored in s
            YValue = dgPoint.Y;
            // Assigning through the setter also sets the initial symbol colour to match the
            // point's stored flag.
            IsSelected = dgPoint.IsSelected;
            Label.Text = string.Format("x:{0} y:{1}", XValue, YValue);
            Label.Visible = false;
            ClipInsideGraph = true;
            VerticalPosition = SeriesEventMarkerVerticalPosition.TrackSeries;
            HorizontalPosition = SeriesEventMarkerHorizontalPosition.SnapToPoints;
            Visible = true;
            
            PositionChanged += recordedMarker_PositionChanged;
            MouseOverOn += recordedMarker_MouseOverOn;
            MouseOverOff += recordedMarker_MouseOverOff;
            MouseClick += recordedMarker_MouseClick;
        }

        public bool IsSelected
        {
            get { return dgPoint.IsSelected; }
            // The flag lives on the DataGridPoint, not in this marker, so the grid sees the
            // change. The colour is selected or normal depending on value.
            set
            {
                chart.BeginUpdate();
                dgPoint.IsSelected = value;
                Symbol.Color1 = value ? Utilities.ConvertColour(Properties.Settings.Default.RecordedGraphPointsSelected) : Utilities.ConvertColour(Properties.Settings.Default.RecordedGraphPoints);
                chart.EndUpdate();
            }
        }

        public bool IsEnabled
        {
            get { return isEnabled; }
            set { isEnabled = value; }
        }
        
        private void recordedMarker_MouseOverOn(object sender, MouseEventArgs e)
        {
            SeriesEventMarker marker = sender as SeriesEventMarker;
            if (marker == null)
            {
                return;
            }
            chart.BeginUpdate();
            marker.Label.Visible = true;
            chart.EndUpdate();
        }

        private void recordedMarker_MouseOverOff(object sender, MouseEventArgs e)
        {
            SeriesEventMarker marker = sender as SeriesEventMarker;
            if (marker == null)
            {
                return;
            }
            chart.BeginUpdate();
            if (marker.Label == null)
            {
                return;
            }
            
            try 
            {
                marker.Label.Visible = false;
            }
            
            catch 
            {
                
            }
            chart.EndUpdate();
        }

        /// <summary>
        /// Right click only hides the label and consumes the event, leaving the selection as it is.
        /// </summary>
        private void recordedMarker_MouseClick(object sender, MouseEventArgs e)
        {
            RecordedMarker marker = sender as RecordedMarker;
            if (marker == null)
            {
                return;
            }

            MouseButtonEventArgs args = e as MouseButtonEventArgs;
            if (args != null && args.ChangedButton == MouseButton.Right)
            {
                chart.BeginUpdate();
                marker.Label.Visible = false;
                chart.EndUpdate();
                e.Handled = true;
                return;
            }

            // Allow multiselect
            chart.BeginUpdate();
            // The first and last selected markers are taken before the clicked one is selected, so
            // the clicked marker is not counted as a range bound. If none is selected, only the
            // clicked marker becomes selected. The lambdas cast every marker to RecordedMarker.
            if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
            {
                SeriesEventMarker lowerSelectedMarker = owner.SeriesEventMarkers.FirstOrDefault(x => ((RecordedMarker)x).IsSelected);
                SeriesEventMarker upperSelectedMarker = owner.SeriesEventMarkers.LastOrDefault(x => ((RecordedMarker)x).IsSelected);
                marker.IsSelected = true;
                if (lowerSelectedMarker != null)
                {
                    foreach (SeriesEventMarker em in owner.SeriesEventMarkers)
                    {
                        RecordedMarker indexMarker = em as RecordedMarker;
                        if (em == null)
                        {
                            return;
                        }
                        else if (marker.XValue > upperSelectedMarker.XValue && indexMarker.XValue > upperSelectedMarker.XValue && indexMarker.XValue < marker.XValue)
                        {
                            // Clicked marker is to the right of the current selection
                            // Select the markers in between
                           indexMarker.IsSelected = true;
                        }
                        else if (marker.XValue < lowerSelectedMarker.XValue && indexMarker.XValue > marker.XValue && indexMarker.XValue < lowerSelectedMarker.XValue ||
                            (marker.XValue > lowerSelectedMarker.XValue && marker.XValue < upperSelectedMarker.XValue && indexMarker.XValue > lowerSelectedMarker.XValue && indexMarker.XValue < marker.XValue))
                        {
                            // Clicked marker is to the left of or inside the current selection
                            // Select the markers in between
                            indexMarker.IsSelected = true;
                        }

                        e.Handled = true;
                    }
                }
            }
            else if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                // Ctrl-click toggles only this marker and leaves the others selected.
                marker.IsSelected = !marker.IsSelected;
                e.Handled = true;
            }

            // No modifiers, select only marker clicked
            else
            {
                // A plain click clears every marker's flag first, so exactly the clicked marker
                // ends up selected.
                foreach (SeriesEventMarker em in owner.SeriesEventMarkers)
                {
                    RecordedMarker indexMarker = em as RecordedMarker;
                    if (em != null)
                    {
                        indexMarker.IsSelected = false;
                    }
                }
                
                marker.IsSelected = true;
                // Resets X from the point so the marker sits on its stored sample time.
                marker.XValue = marker.dgPoint.X / 1000;
                e.Handled = true;
            }

            chart.EndUpdate();
        }
        
        /// <summary>
        /// During a drag, only the new Y is kept; X is reset from the point, so the marker moves
        /// vertically only.
        /// </summary>
        private void recordedMarker_PositionChanged(object sender, PositionChangedSeriesEventMarkerEventArgs e)
        {
            if (e == null)
            {
                return;
            }

            // CancelRendering, together with the update batch, lets the chart redraw once with the
            // final values.
            e.CancelRendering = true;
            chart.BeginUpdate();
            
            // Selection is reset to the dragged marker alone, as for a plain click.
            foreach (SeriesEventMarker em in owner.SeriesEventMarkers)
            {
                ((RecordedMarker)em).IsSelected = false;
            }

            ((RecordedMarker)e.Marker).IsSelected = true;
            dgPoint.Y = e.Y;
            e.Marker.XValue = dgPoint.X / 1000;
            e.Marker.YValue = dgPoint.Y;
            
            // The index is the time in seconds times SamplingFrequency, rounded. A point 2.5 s in
            // at 1000 Hz writes sample 2500. InvalidateData then makes the series redraw the
            // changed sample.
            owner.SamplesDouble[(int) Math.Round((dgPoint.X / 1000) * owner.SamplingFrequency)] = dgPoint.Y;
            owner.InvalidateData();
            
            chart.EndUpdate();
        }

        /// <summary>
        /// Handlers are detached only when disposing explicitly; base disposal runs in both cases.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                PositionChanged -= recordedMarker_PositionChanged;
                MouseOverOn -= recordedMarker_MouseOverOn;
                MouseOverOff -= recordedMarker_MouseOverOff;
                MouseClick -= recordedMarker_MouseClick;
            }
            base.Dispose(disposing);
        }
    }   
}
