/*
 * Draws an Elliot Wave as one polyline through nine control points kept in _controlPoints at
 * indices 0 to 8. Point 0 is an unlabeled start and points 1 to 8 carry labels. Once _addTo has
 * set the axes, InitializeInteractionComponents builds a FreeformPointLineSeries and the points;
 * before that, property setters only store their values, which the initializer later reads. Later
 * changes are queued through _beginConstruct: SetWaveType relabels points and toggles points 4 to
 * 8, and UpdateState reveals one more point per drawing state. SetWavePoints then rebuilds the
 * series from the visible points unless Magnetic is set; in that case only AttachToOHLCData in
 * this class writes the series, taking Y values from an array indexed by rounded X.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Trader.Routines;
using System.Drawing.Design;
using System.Windows.Forms;

namespace ElvaRo.WinForms.Trader.DrawingTools
{
    /// <summary>
    /// Tool for marking Elliot Waves on a chart.
    /// </summary>
    
    public class ElliotWave : DrawingTool
    {
        #region --- Private members ---
        
        /// <summary>
        /// Actual chart component
        /// </summary>
        private FreeformPointLineSeries _pointLineSeries;
        

        #region --- Settings ---

        /// <summary>
        /// Chosen wave type. InitializeInteractionComponents reads it for the first labels, and the
        /// WaveType setter passes later changes to SetWaveType.
        /// </summary>
        private ElliotWaveType _waveType = ElliotWaveType.ElliotWave;

        /// <summary>
        /// Declared const so it can serve as the argument of the DefaultValue attribute on
        /// LineWidth, which needs a compile-time constant.
        /// </summary>
        private const double DefaultLineWidth = 2;

        private Color _lineColor = Definitions.AppearanceSettings.LineSeriesColor;
        private double _lineWidth = DefaultLineWidth;
        /// <summary>
        /// Applied to the labels of points 1 to 8 only, because point 0 never gets a label.
        /// </summary>
        private Color _labelColor = Definitions.AppearanceSettings.AxisLabelsColor;

        /// <summary>
        /// When true, UpdateState and SetWaveType leave the series points untouched, so the line
        /// keeps the Y values last written through AttachToOHLCData rather than the control points'
        /// own Y.
        /// </summary>
        private bool _magnetic;

        /// <summary>
        /// Copied onto the series when it is created, and again whenever the property changes after
        /// that.
        /// </summary>
        private bool _limitYToStackSegment;

       
        #endregion
        #endregion

        #region --- Constructor ---

        /// <summary>
        /// Runs before the tool is added to a chart, so _pointLineSeries is still null and the
        /// setter only stores the color without queuing a style update.
        /// </summary>
        public ElliotWave()
        {
            LineColor = Definitions.AppearanceSettings.LineSeriesColor;
           
        }

        #endregion

        #region --- Private functions ---

        /// <summary>
        /// Initializes the interactive contents of the drawing tool.
        /// </summary>
        private void InitializeInteractionComponents()
        {
            // Needs _xAxis and _yAxis, which is why _addTo assigns them before calling this
            // method. The series is registered with the view but kept out of the legend, auto-fit
            // and direct user interaction, and its Tag points back to this tool.
            _pointLineSeries = new FreeformPointLineSeries(_view, _xAxis, _yAxis);
            _pointLineSeries.Tag = this;
            _pointLineSeries.AllowUserInteraction = false;
            _pointLineSeries.ShowInLegendBox = false;
            _pointLineSeries.IncludeInAutoFit = false;
            _view.FreeformPointLineSeries.Add(_pointLineSeries);
            _pointLineSeries.LimitYToStackSegment = LimitYToStackSegment;

            // Numbered labels serve the ElliotWave and ImpulseWave types, and the branches below
            // swap them for other types. Visibility is not set here, so the labels match WaveType
            // from creation while UpdateState and SetWaveType decide which points show.
            string label1 = "1";
            string label2 = "2";
            string label3 = "3";
            string label4 = "4";
            string label5 = "5";
            // Correction and triangle types use letters and combo types use the i/ii/X/ii/Y
            // sequence, the same strings SetWaveType assigns for those types.
            if(WaveType == ElliotWaveType.CorrectionWave || WaveType == ElliotWaveType.TriangleWave)
            {
                label1 = "A";
                label2 = "B";
                label3 = "C";
                label4 = "D";
                label5 = "E";
            }
            else if(WaveType == ElliotWaveType.DoubleComboWave || WaveType == ElliotWaveType.TripleComboWave)
            {
                label1 = "i";
                label2 = "ii";
                label3 = "X";
                label4 = "ii";
                label5 = "Y";
            }

            // Point 0 is the unlabeled start of the line, so it gets no label and no label color.
            ControlPoint point0 = new ControlPoint();
            point0.Init(this, _pointLineSeries);
            ControlPoint point1 = new ControlPoint();
            point1.Init(this, _pointLineSeries);
            point1.SetLabel(label1);
            point1._marker.Label.Visible = true;
            point1.SetLabelColor(LabelColor);
            ControlPoint point2 = new ControlPoint();
            point2.Init(this, _pointLineSeries);
            point2.SetLabel(label2);
            point2._marker.Label.Visible = true;
            point2.SetLabelColor(LabelColor);
            ControlPoint point3 = new ControlPoint();
            point3.Init(this, _pointLineSeries);
            point3.SetLabel(label3);
            point3._marker.Label.Visible = true;
            point3.SetLabelColor(LabelColor);
            ControlPoint point4 = new ControlPoint();
            point4.Init(this, _pointLineSeries);
            point4.SetLabel(label4);
            point4._marker.Label.Visible = true;
            point4.SetLabelColor(LabelColor);
            ControlPoint point5 = new ControlPoint();
            point5.Init(this, _pointLineSeries);
            point5.SetLabel(label5);
            point5._marker.Label.Visible = true;
            point5.SetLabelColor(LabelColor);
            // Points 6 to 8 are always created with labels A, B and C whatever the type;
            // SetWaveType gives them the same labels and hides them for every type except
            // ElliotWave.
            ControlPoint point6 = new ControlPoint();
            point6.Init(this, _pointLineSeries);
            point6.SetLabel("A");
            point6._marker.Label.Visible = true;
            point6.SetLabelColor(LabelColor);
            ControlPoint point7 = new ControlPoint();
            point7.Init(this, _pointLineSeries);
            point7.SetLabel("B");
            point7._marker.Label.Visible = true;
            point7.SetLabelColor(LabelColor);
            ControlPoint point8 = new ControlPoint();
            point8.Init(this, _pointLineSeries);
            point8.SetLabel("C");
            point8._marker.Label.Visible = true;
            point8.SetLabelColor(LabelColor);
            // Insertion order fixes each point's index. Every other method reaches points by index
            // 0 to 8, and SetWavePoints maps index n to its (n+1)th coordinate pair.
            _controlPoints.Add(point0);
            _controlPoints.Add(point1);
            _controlPoints.Add(point2);
            _controlPoints.Add(point3);
            _controlPoints.Add(point4);
            _controlPoints.Add(point5);
            _controlPoints.Add(point6);
            _controlPoints.Add(point7);
            _controlPoints.Add(point8);

            // Styles the line and control points from the current LineWidth and LineColor, which
            // may already have been set before the tool was added.
            ChartRoutines.UpdateLineAndControlPointStyle(_pointLineSeries, (float)LineWidth, LineColor);
        }

        #endregion

        #region --- Internal functions ---

        internal override void _addTo(TradingChart chart)
        {
            // The axes must be set before InitializeInteractionComponents, which hands them to the
            // series constructor; the Y axis comes from the owner's GetIndicatorOwner for this
            // tool.
            base._addTo(chart);
            _xAxis = _owner._xAxis;
            _yAxis = _owner.GetIndicatorOwner(this);

            InitializeInteractionComponents();
        }

        internal override List<ElvaRo.WinForms.Charting.EventMarkers.SeriesEventMarker> GetEventMarkers()
        {
            // Valid only between _addTo and _dispose, because _pointLineSeries is null outside
            // that span.
            return _pointLineSeries.SeriesEventMarkers;
        }

        internal override void _dispose()
        {
            // The null check lets this run before _addTo, or a second time, without touching a
            // missing series. Setting the field to null afterward also makes the property setters
            // stop queuing updates.
            if (_pointLineSeries != null)
            {
                _pointLineSeries.SeriesEventMarkers.Clear();
                _view.FreeformPointLineSeries.Remove(_pointLineSeries);
                _pointLineSeries.Dispose();
                _pointLineSeries = null;
            }
            base._dispose();
        }

        internal override void _updateLayout()
        {
            // Hands UpdateState to _beginConstruct rather than running it directly here.
            _beginConstruct(UpdateState);
        }

        /// <summary>
        /// Parameters follow control point order, so x1/y1 belong to _controlPoints[0] and x9/y9 to
        /// _controlPoints[8].
        /// </summary>
        private void SetWavePoints(double x1, double x2, double x3, double x4, double x5, double x6, double x7, double x8, double x9,
            double y1, double y2, double y3, double y4, double y5, double y6, double y7, double y8, double y9)
        {
            // The first two points are always written, whatever their visibility, and each later
            // point is appended only if its control point is visible. A hidden point between
            // visible ones is skipped, so the line joins its neighbors directly. For example, with
            // CorrectionWave and points 2 and 3 shown, the series ends with four points: the start
            // plus A, B and C. ImpulseWave gives six.
            _pointLineSeries.Points = new SeriesPoint[] { new SeriesPoint(x1, y1), new SeriesPoint(x2, y2) };
            if (_controlPoints[2].Visible) 
                _pointLineSeries.AddPoints(new SeriesPoint[] {new SeriesPoint(x3, y3)},false);
            if (_controlPoints[3].Visible)
                _pointLineSeries.AddPoints(new SeriesPoint[] {new SeriesPoint(x4, y4)}, false);
            if (_controlPoints[4].Visible)
                _pointLineSeries.AddPoints(new SeriesPoint[] {new SeriesPoint(x5, y5)}, false);
            if (_controlPoints[5].Visible)
                _pointLineSeries.AddPoints(new SeriesPoint[] {new SeriesPoint(x6, y6)}, false);
            if (_controlPoints[6].Visible)
                _pointLineSeries.AddPoints(new SeriesPoint[] {new SeriesPoint(x7, y7)}, false);
            if (_controlPoints[7].Visible)
                _pointLineSeries.AddPoints(new SeriesPoint[] {new SeriesPoint(x8, y8)}, false);
            if (_controlPoints[8].Visible)
                _pointLineSeries.AddPoints(new SeriesPoint[] {new SeriesPoint(x9, y9)}, false);
        }

        /// <summary>
        /// Each Y starts as the control point's own Y and is replaced by ohlc at the rounded X when
        /// X lies in 0 to ohlc.Length - 1. A null array keeps every control point's Y.
        /// </summary>
        internal void AttachToOHLCData(double[] ohlc)
        {
            //Get the Y-values from the preset control point locations
            ControlPoint p0 = _controlPoints[0];
            ControlPoint p1 = _controlPoints[1];
            ControlPoint p2 = _controlPoints[2];
            ControlPoint p3 = _controlPoints[3];
            ControlPoint p4 = _controlPoints[4];
            ControlPoint p5 = _controlPoints[5];
            ControlPoint p6 = _controlPoints[6];
            ControlPoint p7 = _controlPoints[7];
            ControlPoint p8 = _controlPoints[8];
            double y0 = p0.Y;
            double y1 = p1.Y;
            double y2 = p2.Y;
            double y3 = p3.Y;
            double y4 = p4.Y;
            double y5 = p5.Y;
            double y6 = p6.Y;
            double y7 = p7.Y;
            double y8 = p8.Y;

            //Override the Y-values if ohlc is valid
            if (ohlc != null)
            {
                // The range test uses the unrounded X. With a five-value array, X = 3.6 passes and
                // reads ohlc[4], while X = 4.2 and X = -0.3 fail and keep their own Y. Math.Round
                // rounds halves to even, so X = 2.5 reads ohlc[2] and X = 3.5 reads ohlc[4].
                if (p0.X >= 0 && p0.X <= ohlc.Length - 1)
                {
                    y0 = ohlc[(int)Math.Round(p0.X)];
                }
                if (p1.X >= 0 && p1.X <= ohlc.Length - 1)
                {
                    y1 = ohlc[(int)Math.Round(p1.X)];
                }
                if (p2.X >= 0 && p2.X <= ohlc.Length - 1)
                {
                    y2 = ohlc[(int)Math.Round(p2.X)];
                }
                if (p3.X >= 0 && p3.X <= ohlc.Length - 1)
                {
                    y3 = ohlc[(int)Math.Round(p3.X)];
                }    
                if (p4.X >= 0 && p4.X <= ohlc.Length - 1)
                {
                    y4 = ohlc[(int)Math.Round(p4.X)];
                }    
                if (p5.X >= 0 && p5.X <= ohlc.Length - 1)
                {
                    y5 = ohlc[(int)Math.Round(p5.X)];
                }    
                if (p6.X >= 0 && p6.X <= ohlc.Length - 1)
                {
                    y6 = ohlc[(int)Math.Round(p6.X)];
                }    
                if (p7.X >= 0 && p7.X <= ohlc.Length - 1)
                {
                    y7 = ohlc[(int)Math.Round(p7.X)];
                }    
                if (p8.X >= 0 && p8.X <= ohlc.Length - 1)
                {
                    y8 = ohlc[(int)Math.Round(p8.X)];
                }
            }

            // Visibility still decides which of these nine pairs reach the series.
            SetWavePoints(p0.X, p1.X, p2.X, p3.X, p4.X, p5.X, p6.X, p7.X, p8.X,
                y0,y1,y2,y3,y4,y5,y6,y7,y8);
        }

        /// <summary>
        /// Changes labels and visibility only. Points 0 to 3 are never hidden here, only 4 to 8 are
        /// toggled, and no X or Y position moves.
        /// </summary>
        internal void SetWaveType(ElliotWaveType newWaveType)
        {
            ControlPoint point0 = _controlPoints[0];
            ControlPoint point1 = _controlPoints[1];
            ControlPoint point2 = _controlPoints[2];
            ControlPoint point3 = _controlPoints[3];
            ControlPoint point4 = _controlPoints[4];
            ControlPoint point5 = _controlPoints[5];
            ControlPoint point6 = _controlPoints[6];
            ControlPoint point7 = _controlPoints[7];
            ControlPoint point8 = _controlPoints[8];

            // A value that matches no case leaves labels and visibility as they were.
            switch (newWaveType)
            {
                // ElliotWave is the only type that shows all nine points: five numbered waves
                // followed by an A-B-C correction.
                case ElliotWaveType.ElliotWave:
                    {
                        point1.SetLabel("1");
                        point2.SetLabel("2");
                        point3.SetLabel("3");
                        point4.SetLabel("4");
                        point5.SetLabel("5");
                        point6.SetLabel("A");
                        point7.SetLabel("B");
                        point8.SetLabel("C");
                        point4.Visible = true;
                        point5.Visible = true;
                        point6.Visible = true;
                        point7.Visible = true;
                        point8.Visible = true;
                    }
                    break;
                case ElliotWaveType.ImpulseWave:
                    {
                        point1.SetLabel("1");
                        point2.SetLabel("2");
                        point3.SetLabel("3");
                        point4.SetLabel("4");
                        point5.SetLabel("5");
                        point4.Visible = true;
                        point5.Visible = true;
                        point6.Visible = false;
                        point7.Visible = false;
                        point8.Visible = false;
                    }
                    break;
                // Three-leg types hide points 4 to 8 and relabel only points 1 to 3, so the hidden
                // points keep whatever labels they had before.
                case ElliotWaveType.CorrectionWave:
                    {
                        point1.SetLabel("A");
                        point2.SetLabel("B");
                        point3.SetLabel("C");
                        point4.Visible = false;
                        point5.Visible = false;
                        point6.Visible = false;
                        point7.Visible = false;
                        point8.Visible = false;
                    }       
                    break;
                // TriangleWave and TripleComboWave show five labeled points and hide 6 to 8, using
                // the same label sets as InitializeInteractionComponents.
                case ElliotWaveType.TriangleWave:
                    {
                        point1.SetLabel("A");
                        point2.SetLabel("B");
                        point3.SetLabel("C");
                        point4.SetLabel("D");
                        point5.SetLabel("E");
                        point4.Visible = true;
                        point5.Visible = true;
                        point6.Visible = false;
                        point7.Visible = false;
                        point8.Visible = false;
                    }
                    break;
                case ElliotWaveType.DoubleComboWave:
                    {
                        point1.SetLabel("i");
                        point2.SetLabel("ii");
                        point3.SetLabel("X");
                        point4.Visible = false;
                        point5.Visible = false;
                        point6.Visible = false;
                        point7.Visible = false;
                        point8.Visible = false;
                    }
                    break;
                case ElliotWaveType.TripleComboWave:
                    {
                        point1.SetLabel("i");
                        point2.SetLabel("ii");
                        point3.SetLabel("X");
                        point4.SetLabel("ii");
                        point5.SetLabel("Y");
                        point4.Visible = true;
                        point5.Visible = true;
                        point6.Visible = false;
                        point7.Visible = false;
                        point8.Visible = false;
                    }
                    break;
            }

            //Apply the actual Y changes
            if (!Magnetic)
            {
                // Rewrites the series so that newly shown or hidden points take effect at once. In
                // Magnetic mode this is skipped and the series keeps its last points.
                SetWavePoints(point0.X, point1.X, point2.X, point3.X, point4.X, point5.X, point6.X, point7.X, point8.X,
                    point0.Y, point1.Y, point2.Y, point3.Y, point4.Y, point5.Y, point6.Y, point7.Y, point8.Y);
            }
        }

        #endregion

        #region - Public properties -
       
        [Description("Gets or sets the type of the Elliot Wave.")]
        public ElliotWaveType WaveType
        {
            get
            {
                return _waveType;
            }
            set
            {
                // The queued action reads this captured local, so it applies the value given to
                // this call even if the property is set again before the action runs.
                var tmpValue = value;
                _waveType = tmpValue;
                // Before _addTo the series is null, so only the field changes and
                // InitializeInteractionComponents picks the value up later.
                if (_pointLineSeries != null)
                {
                   
                    // Points are relabeled and toggled first; _updateLayout then queues
                    // UpdateState to refresh the line.
                    _beginConstruct(() =>
                    {
                        SetWaveType(tmpValue);
                        _updateLayout();
                    });
                }                
            }
        }

        [Description("Gets or sets the color of the wave line.")]
        public Color LineColor
        {
            get
            {
                return _lineColor;
            }
            set
            {
                var tmpValue = value;
                _lineColor = tmpValue;
                if (_pointLineSeries != null)
                {
                    _beginConstruct(() =>
                    {
                        // LineWidth is read when the action runs, while the color is the one
                        // captured for this call.
                        ChartRoutines.UpdateLineAndControlPointStyle(_pointLineSeries, LineWidth, tmpValue);
                    });
                    
                }
            }
        }

        [Description("Gets or sets the width of the wave line.")]
        [DefaultValue(DefaultLineWidth)]
        public double LineWidth
        {
            get
            {
                return _lineWidth;
            }
            set
            {
                var tmpValue = value;
                _lineWidth = tmpValue;
                if (_pointLineSeries != null)
                {                    
                    _beginConstruct(() =>
                    {                        
                        // LineColor is read when the action runs, so a color set in the meantime
                        // is used together with this width.
                        ChartRoutines.UpdateLineAndControlPointStyle(_pointLineSeries, tmpValue, LineColor);
                    });
                }                
            }
        }

        [Description("Gets or sets the color of the labels")]
        public Color LabelColor
        {
            get
            {
                return _labelColor;
            }
            set
            {
                var tmpValue = value;
                _labelColor = tmpValue;
                if (_pointLineSeries != null)
                {                   
                    _beginConstruct(() =>
                    {
                            // Point 0 is skipped because it carries no label.
                            _controlPoints[1].SetLabelColor(tmpValue);
                            _controlPoints[2].SetLabelColor(tmpValue);
                            _controlPoints[3].SetLabelColor(tmpValue);
                            _controlPoints[4].SetLabelColor(tmpValue);
                            _controlPoints[5].SetLabelColor(tmpValue);
                            _controlPoints[6].SetLabelColor(tmpValue);
                            _controlPoints[7].SetLabelColor(tmpValue);
                            _controlPoints[8].SetLabelColor(tmpValue);
                    });
                }                
            }
        }

        [Description("Elliot Wave's control points are attached to the nearest OHLC-data value in vertical direction.")]
        [DefaultValue(false)]
        public bool Magnetic
        {
            get
            { return _magnetic; }
            set
            {
                // No value is captured here; the queued layout update reads Magnetic at the time
                // UpdateState runs.
                _magnetic = value;
                if (_pointLineSeries != null)
                {
                    _beginConstruct(() =>
                    {
                        // UpdateState skips SetWavePoints while Magnetic is true, so turning it on
                        // leaves the current line in place instead of resetting Y to the control
                        // points.
                        _updateLayout();
                    });                   
                }
            }
        }
        [Description("Elliot Wave is clipped outside the main segment, and not shown on segment indicators.")]
        [DefaultValue(false)]
        public bool LimitYToStackSegment
        {
            get { return _limitYToStackSegment; }
            set
            {
                var tmpValue = value;
                _limitYToStackSegment = tmpValue;
                if (_pointLineSeries != null)
                {
                    _beginConstruct(() =>
                    {
                        _pointLineSeries.LimitYToStackSegment = tmpValue;
                    });
                }
            }
        }




        #endregion

        #region --- Event handlers ---
        /// <summary>
        /// Drives step-by-step drawing. Each state reveals one point, and earlier points stay
        /// visible because only Start hides them. For example, Resizing shows points 0 and 1,
        /// Drawing3D adds point 2, and Drawing9D adds point 8. States not listed change no
        /// visibility. Afterwards the series is rebuilt unless Magnetic is set, and calculations
        /// are refreshed.
        /// </summary>
        private void UpdateState()
        {
            ControlPoint point0 = _controlPoints[0];
            ControlPoint point1 = _controlPoints[1];
            ControlPoint point2 = _controlPoints[2];
            ControlPoint point3 = _controlPoints[3];
            ControlPoint point4 = _controlPoints[4];
            ControlPoint point5 = _controlPoints[5];
            ControlPoint point6 = _controlPoints[6];
            ControlPoint point7 = _controlPoints[7];
            ControlPoint point8 = _controlPoints[8];

            // Start hides every point, including 0 and 1, but SetWavePoints below still writes the
            // first two series points.
            if (_state == DrawingToolState.Start)
            {
                point0.Visible = false;
                point1.Visible = false;
                point2.Visible = false;
                point3.Visible = false;
                point4.Visible = false;
                point5.Visible = false;
                point6.Visible = false;
                point7.Visible = false;
                point8.Visible = false;
            }
            else
                if (_state == DrawingToolState.Resizing)
                {
                    // Resizing reveals the start and the first labeled point together.
                    point0.Visible = true;
                    point1.Visible = true;
                }
                else
                    if (_state == DrawingToolState.Drawing3D)
                    {
                        // Each DrawingND state from 3D to 9D shows point N - 1, so Drawing5D shows
                        // point 4.
                        point2.Visible = true;
                    }
                    else
                        if (_state == DrawingToolState.Drawing4D)
                        {
                            point3.Visible = true;
                        }
                        else
                            if (_state == DrawingToolState.Drawing5D)
                            {
                                point4.Visible = true;
                            }
                            else
                                if (_state == DrawingToolState.Drawing6D)
                                {
                                    point5.Visible = true;
                                }
                                else
                                    if (_state == DrawingToolState.Drawing7D)
                                    {
                                        point6.Visible = true;
                                    }
                                    else
                                        if (_state == DrawingToolState.Drawing8D)
                                        {
                                            point7.Visible = true;
                                        }
                                        else
                                            if (_state == DrawingToolState.Drawing9D)
                                            {
                                                point8.Visible = true;
                                            }


            //Apply the actual Y changes
            if (!Magnetic)
            {
                // Passes all nine positions; SetWavePoints keeps the first two plus those still
                // visible after the steps above.
                SetWavePoints(point0.X, point1.X, point2.X, point3.X, point4.X, point5.X, point6.X, point7.X, point8.X,
                    point0.Y, point1.Y, point2.Y, point3.Y, point4.Y, point5.Y, point6.Y, point7.Y, point8.Y);
            }

            // Runs in Magnetic mode too, so calculations are refreshed even when the series points
            // were left unchanged.
            Update(DrawingToolsUpdateFlags.Calculations);
        }

        #endregion
    }
}
