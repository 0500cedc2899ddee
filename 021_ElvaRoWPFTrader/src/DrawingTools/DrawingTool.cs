/*
 * Turns left-button releases and mouse moves over a trading chart into chart values and stores
 * them in an ordered list of control points, the shared base for chart drawing tools.
 * ConfigureForTrader must run first: it binds the chart, view and axes and creates the point list,
 * and the handlers use those axes with no null check. StartDrawing puts the tool in its
 * first-click phase. Each release then fixes the pending point, pre-fills the next one and
 * advances the phase until the tool's type needs no more points, when SetMouseClickState(true) is
 * called. Mouse moves in between drag the pending point, and each change ends in the virtual
 * SetDisplayPoints redraw hook.
 */
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.EventMarkers;
using ElvaRo.WPF.Charting.Views.ViewXY;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;

namespace ElvaRo.WPF.Trader.DrawingTools
{
    /// <summary>
    /// This is the base class for all drawing tools of the TradingChart.
    /// </summary>
    public class DrawingTool : VisualObject
    {
        /// <summary>
        /// Set only by InitializeFields, so it becomes true only once ConfigureForTrader has
        /// attached a chart; PerformToolAction runs nothing until then.
        /// </summary>
        bool _isInitialized = false;
        const string nameCategory = "Drawing tool";

        /// <summary>
        /// Stays null when ConfigureForTrader returns early; PerformToolAction and Update check for
        /// that, while the mouse handlers and StartDrawing assume it is set.
        /// </summary>
        internal TradingChart _trader;
        internal ViewXY _chart;

        /// <summary>
        /// The view's first X axis; the Y axis is whichever one the trader picks for this tool, and
        /// both convert mouse pixels to values.
        /// </summary>
        internal AxisX _axisX;
        internal AxisY _axisY;
        #region properties

        /// <summary>
        /// Current input step; each handled release moves it one step on from FIRST_LEFT_MOUSE
        /// through the SENT_* values to DONE, and DONE stops both handlers.
        /// </summary>
        internal UserInputState _drawinPhase;

        /// <summary>
        /// Gets of sets the different points needed to define the drawing tool.
        /// </summary>
        public ObservableCollection<ControlPoint> ControlPoints { get; set; }

        #endregion
        #region constructor and fields

        /// <summary>
        /// Replaces the list with a new empty one. The handlers index points 0 to 8 directly, so
        /// enough points must be added before drawing starts or an index will be out of range.
        /// </summary>
        private void InitializeFields()
        {
            ControlPoints = new ObservableCollection<ControlPoint>();
            // The attached handler has an empty body, so collection changes trigger no work here.
            ControlPoints.CollectionChanged += ControlPoints_CollectionChanged;
            _isInitialized = true;
        }

        #endregion

        #region methods

        /// <summary>
        /// Each release fixes the point the mouse was dragging and pre-fills the next index with
        /// the same value, so the next mouse move has a point to drag. Traced counts: Triangle,
        /// Pitchfork and FibonacciExtension stop after three clicks, XABCDPattern after five,
        /// HeadAndShoulders after seven, and an ElliotWave of type ElliotWave after nine. A type
        /// named in no check, such as a two-point tool, fills points 0 and 1 on the first click and
        /// finishes on the second.
        /// </summary>
        internal void TraderChart_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            PointDouble2D p = ConvertMouseCoordinatesToValue(e.GetPosition(_trader.GetInternalChart()));

            // All point edits of this release happen between BeginUpdate and the EndUpdate at the
            // end of the method.
            _trader.BeginUpdate();

            // Set in every handled phase; it stays false only when the phase is DONE or not yet
            // started, and then no redraw happens.
            bool isFinished = false;

            // Single-location types set their position directly and need nothing more. Ellipse
            // keeps its own start and stop coordinates 0.01 apart so it starts with a small
            // nonzero size: a click at (100, 50) gives a stop of (100.01, 50.01).
            if (_drawinPhase == UserInputState.FIRST_LEFT_MOUSE)
            {
                if (this is HorizontalLine)
                {
                    ((HorizontalLine)this).SetLocation(p.Y);
                }
                else if (this is VerticalLine)
                {
                    ((VerticalLine)this).SetLocation(p.X);
                }
                else if (this is CrossLine)
                {
                    ((CrossLine)this).SetLocation(p.X, p.Y);
                }
                else if (this is PlainText)
                {
                    ((PlainText)this).SetLocation(p.X, p.Y);
                }
                else if (this is TextBox)
                {
                    ((TextBox)this).SetLocation(p.X, p.Y);
                }
                else if (this is Ellipse)
                {
                    Ellipse ellipse = (Ellipse)this;
                    ellipse.drawingStartX = p.X;
                    ellipse.drawingStartY = p.Y;
                    ellipse.drawingStopX = p.X + 0.01;
                    ellipse.drawingStopY = p.Y + 0.01;
                    ellipse.SetLocation(p.X, p.Y, p.X + 0.01, p.Y + 0.01);
                }
                else
                {
                    ControlPoints[0].X = p.X;
                    ControlPoints[0].Y = p.Y;
                }


                // One-click types end here. Arrow and HorizontalRay reached the final else above,
                // so they use only ControlPoints[0].
                if (this is Arrow || this is HorizontalLine || this is HorizontalRay || this is VerticalLine ||
                    this is CrossLine || this is PlainText || this is TextBox)
                {
                    _drawinPhase = UserInputState.DONE;
                    _trader.SetMouseClickState(true);
                }
                else
                {
                    // Other types start point 1 on the click so the first drag grows the shape
                    // from there; Ellipse is resized through ResizedElement in the move handler
                    // instead.
                    if (!(this is Ellipse))
                    {
                        ControlPoints[1].X = p.X;
                        ControlPoints[1].Y = p.Y;
                    }
                    _drawinPhase = UserInputState.SENT_TWO_POINTS;
                }
                isFinished = true;
            }
            else if (_drawinPhase == UserInputState.SENT_TWO_POINTS)
            {
                if (!(this is Ellipse))
                {
                    ControlPoints[1].X = p.X;
                    ControlPoints[1].Y = p.Y;
                }

                // These types pre-fill point 2 for the third click. FlatTopBottom and
                // ParallelChannel pre-fill point 3 instead, because their point 2 is derived from
                // the others.
                if (this is Triangle || this is Pitchfork || this is XABCDPattern || this is HeadAndShoulders ||
                    this is ElliotWave || this is FibonacciExtension)
                {
                    ControlPoints[2].X = p.X;
                    ControlPoints[2].Y = p.Y;
                    _drawinPhase = UserInputState.SENT_THREE_POINTS;
                }
                else if (this is FlatTopBottom || this is ParallelChannel)
                {
                    ControlPoints[3].X = p.X;
                    ControlPoints[3].Y = p.Y;
                    _drawinPhase = UserInputState.SENT_THREE_POINTS;
                }
                else
                {
                    _drawinPhase = UserInputState.DONE;
                    _trader.SetMouseClickState(true);
                }
                isFinished = true;
            }
            else if (_drawinPhase == UserInputState.SENT_THREE_POINTS)
            {
                // Third click. FlatTopBottom takes its level from point 2's Y, which the move
                // handler kept at the mouse Y, and its span from the X of points 0 and 1.
                FlatTopBottom fl = this as FlatTopBottom;
                if (fl != null)
                {
                    fl._level = ControlPoints[2].Y;
                    fl._startX = ControlPoints[0].X;
                    fl._endX = ControlPoints[1].X;
                }
                else
                {
                    ParallelChannel pc = this as ParallelChannel;
                    if (pc != null)
                    {
                        pc._startX = ControlPoints[0].X;
                        pc._endX = ControlPoints[1].X;

                        // Shifts the first line by the click's vertical offset to get a parallel
                        // line. With point 0 at (10, 100), point 1 at (20, 120) and a click at Y
                        // 90, point 2 becomes (10, 70) and point 3 (20, 90), both 30 below the
                        // first line.
                        ControlPoints[2].X = ControlPoints[0].X;
                        ControlPoints[2].Y = ControlPoints[0].Y - ControlPoints[1].Y + p.Y;

                        ControlPoints[3].X = ControlPoints[1].X;
                        ControlPoints[3].Y = p.Y;
                    }
                    else
                    {
                        ControlPoints[2].X = p.X;
                        ControlPoints[2].Y = p.Y;
                    }
                }

                // Only these three types need a fourth click; the rest finish on the third.
                if (this is XABCDPattern || this is HeadAndShoulders || this is ElliotWave)
                {
                    ControlPoints[3].X = p.X;
                    ControlPoints[3].Y = p.Y;
                    _drawinPhase = UserInputState.SENT_FOUR_POINTS;
                }
                else
                {
                    _drawinPhase = UserInputState.DONE;
                    _trader.SetMouseClickState(true);
                }
                isFinished = true;
            }
            else if (_drawinPhase == UserInputState.SENT_FOUR_POINTS)
            {
                ControlPoints[3].X = p.X;
                ControlPoints[3].Y = p.Y;

                // Correction and double-combo Elliott waves finish with four points; other wave
                // types go on to a fifth.
                if (this is ElliotWave)
                {
                    ElliotWave wave = this as ElliotWave;
                    if (wave.WaveType == ElliotWaveType.CorrectionWave ||
                        wave.WaveType == ElliotWaveType.DoubleComboWave)
                    {
                        _drawinPhase = UserInputState.DONE;
                        _trader.SetMouseClickState(true);
                    }
                    else
                    {
                        ControlPoints[4].X = p.X;
                        ControlPoints[4].Y = p.Y;
                        _drawinPhase = UserInputState.SENT_FIVE_POINTS;
                    }
                }
                else
                {
                    ControlPoints[4].X = p.X;
                    ControlPoints[4].Y = p.Y;
                    _drawinPhase = UserInputState.SENT_FIVE_POINTS;
                }
                isFinished = true;
            }
            else if (_drawinPhase == UserInputState.SENT_FIVE_POINTS)
            {
                ControlPoints[4].X = p.X;
                ControlPoints[4].Y = p.Y;

                // XABCDPattern finishes here with five points; HeadAndShoulders and ElliotWave
                // continue.
                if (this is HeadAndShoulders || this is ElliotWave)
                {
                    ControlPoints[5].X = p.X;
                    ControlPoints[5].Y = p.Y;
                    _drawinPhase = UserInputState.SENT_SIX_POINTS;
                }
                else
                {
                    _drawinPhase = UserInputState.DONE;
                    _trader.SetMouseClickState(true);
                }
                isFinished = true;
            }
            else if (_drawinPhase == UserInputState.SENT_SIX_POINTS)
            {
                ControlPoints[5].X = p.X;
                ControlPoints[5].Y = p.Y;

                if (this is ElliotWave)
                {
                    ElliotWave wave = this as ElliotWave;
                    // Only the ElliotWave wave type goes past six points, and it finishes at nine;
                    // other wave types stop here with six.
                    if (wave.WaveType == ElliotWaveType.ElliotWave)
                    {
                        ControlPoints[6].X = p.X;
                        ControlPoints[6].Y = p.Y;
                        _drawinPhase = UserInputState.SENT_SEVEN_POINTS;
                    }
                    else
                    {
                        _drawinPhase = UserInputState.DONE;
                        _trader.SetMouseClickState(true);
                    }
                }
                else
                {
                    // HeadAndShoulders is the only other type that reaches this phase, and it
                    // finishes at the next click with seven points.
                    ControlPoints[6].X = p.X;
                    ControlPoints[6].Y = p.Y;
                    _drawinPhase = UserInputState.SENT_SEVEN_POINTS;
                }
                isFinished = true;
            }
            else if (_drawinPhase == UserInputState.SENT_SEVEN_POINTS)
            {
                ControlPoints[6].X = p.X;
                ControlPoints[6].Y = p.Y;

                if (this is ElliotWave)
                {
                    ControlPoints[7].X = p.X;
                    ControlPoints[7].Y = p.Y;
                    _drawinPhase = UserInputState.SENT_EIGHT_POINTS;
                }
                else
                {
                    _drawinPhase = UserInputState.DONE;
                    _trader.SetMouseClickState(true);
                }
                isFinished = true;
            }
            else if (_drawinPhase == UserInputState.SENT_EIGHT_POINTS)
            {
                ControlPoints[7].X = p.X;
                ControlPoints[7].Y = p.Y;

                // Pre-fills point 8 for the ninth and last click; only ElliotWave reaches this
                // phase.
                ControlPoints[8].X = p.X;
                ControlPoints[8].Y = p.Y;
                _drawinPhase = UserInputState.SENT_NINE_POINTS;
                isFinished = true;
            }
            else if (_drawinPhase == UserInputState.SENT_NINE_POINTS)
            {
                ControlPoints[8].X = p.X;
                ControlPoints[8].Y = p.Y;
                _drawinPhase = UserInputState.DONE;
                _trader.SetMouseClickState(true);
                isFinished = true;
            }
            // Redraws once for each handled release, after the phase has moved on.
            if (isFinished)
            {
                SetDisplayPoints();
            }
            _trader.EndUpdate();
        }

        /// <summary>
        /// Moves only the pending point and never changes the phase; in FIRST_LEFT_MOUSE and DONE
        /// it does nothing.
        /// </summary>
        internal void TraderChart_MouseMove(object sender, MouseEventArgs e)
        {
            PointDouble2D p = ConvertMouseCoordinatesToValue(e.GetPosition(_trader.GetInternalChart()));

            if (_drawinPhase == UserInputState.SENT_TWO_POINTS)
            {
                Ellipse ellipse = this as Ellipse;
                if (ellipse != null)
                {
                    ellipse.ResizedElement(p.X, p.Y);
                }
                else
                {
                    ControlPoints[1].X = p.X;
                    ControlPoints[1].Y = p.Y;
                }


                // While the second point is dragged, ParallelChannel's second line sits on the
                // first one: point 2 copies point 0 and point 3 follows the mouse like point 1.
                if (this is ParallelChannel)
                {
                    ControlPoints[2].X = ControlPoints[0].X;
                    ControlPoints[2].Y = ControlPoints[0].Y;
                    ControlPoints[3].X = p.X;
                    ControlPoints[3].Y = p.Y;
                }
                else if (this is Triangle || this is Pitchfork || this is XABCDPattern || this is HeadAndShoulders ||
                    this is ElliotWave || this is FibonacciExtension)
                {
                    ControlPoints[2].X = p.X;
                    ControlPoints[2].Y = p.Y;
                }

                SetDisplayPoints();
            }
            else if (_drawinPhase == UserInputState.SENT_THREE_POINTS)
            {
                // FlatTopBottom's level is horizontal: both of its points take the mouse Y over
                // the X span of points 0 and 1.
                if (this is FlatTopBottom)
                {
                    ControlPoints[2].X = ControlPoints[0].X;
                    ControlPoints[2].Y = p.Y;
                    ControlPoints[3].X = ControlPoints[1].X;
                    ControlPoints[3].Y = p.Y;
                }
                else if (this is ParallelChannel)
                {
                    // Same shift as on the third click, so the parallel line can be previewed
                    // before it is fixed.
                    ControlPoints[2].X = ControlPoints[0].X;
                    ControlPoints[2].Y = ControlPoints[0].Y - ControlPoints[1].Y + p.Y;
                    ControlPoints[3].X = ControlPoints[1].X;
                    ControlPoints[3].Y = p.Y;
                }
                else
                {
                    ControlPoints[2].X = p.X;
                    ControlPoints[2].Y = p.Y;
                }

                SetDisplayPoints();
            }
            else if (_drawinPhase == UserInputState.SENT_FOUR_POINTS)
            {
                ControlPoints[3].X = p.X;
                ControlPoints[3].Y = p.Y;
                SetDisplayPoints();
            }
            else if (_drawinPhase == UserInputState.SENT_FIVE_POINTS)
            {
                ControlPoints[4].X = p.X;
                ControlPoints[4].Y = p.Y;
                SetDisplayPoints();
            }
            else if (_drawinPhase == UserInputState.SENT_SIX_POINTS)
            {
                ControlPoints[5].X = p.X;
                ControlPoints[5].Y = p.Y;
                SetDisplayPoints();
            }
            else if (_drawinPhase == UserInputState.SENT_SEVEN_POINTS)
            {
                ControlPoints[6].X = p.X;
                ControlPoints[6].Y = p.Y;
                SetDisplayPoints();
            }
            else if (_drawinPhase == UserInputState.SENT_EIGHT_POINTS)
            {
                ControlPoints[7].X = p.X;
                ControlPoints[7].Y = p.Y;
                SetDisplayPoints();
            }
            else if (_drawinPhase == UserInputState.SENT_NINE_POINTS)
            {
                ControlPoints[8].X = p.X;
                ControlPoints[8].Y = p.Y;
                SetDisplayPoints();
            }
        }

        /// <summary>
        /// The base returns null rather than an empty list, so callers have to check for null.
        /// </summary>
        internal virtual List<SeriesEventMarker> GenerateMarkers()
        {
            return null;
        }

        /// <summary>
        /// Each point's Delete is called before the list is emptied. Afterwards the handlers and
        /// SetControlPointsAndDraw would fail until points are added again.
        /// </summary>
        internal virtual void ResetDrawingTool()
        {
            foreach (ControlPoint c in ControlPoints)
                c.Delete();

            ControlPoints.Clear();
        }

        private void ControlPoints_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// The action runs inside BeginUpdate and EndUpdate when a chart is attached. When none is
        /// attached, _isInitialized is also false, so the action is silently skipped.
        /// </summary>
        internal void PerformToolAction(Action a)
        {
            bool updatingAlready = _trader != null;
            if (updatingAlready)
                _trader.BeginUpdate();

            if (_isInitialized)
            {
                a();
            }

            if (updatingAlready)
                _trader.EndUpdate();
        }



        /// <summary>
        /// With no view the method returns early, and the tool stays unattached and uninitialized.
        /// If the view has no X axes, ToArray()[0] throws.
        /// </summary>
        internal virtual void ConfigureForTrader(TradingChart chart)
        {
            if (chart.ViewXY1 == null)
            {
                return;
            }
            _trader = chart;
            _chart = chart.ViewXY1;
            _axisX = _chart.XAxes.ToArray()[0];
            _axisY = chart.TraderYAxisFromDrawingTool(this);
            InitializeFields();
        }



        /// <summary>
        /// Set the state of the drawing tool to the initial state and enables drawing.
        /// </summary>
        public virtual void StartDrawing()
        {
            // Needs a prior ConfigureForTrader, because _trader is used without a null check.
            _drawinPhase = UserInputState.FIRST_LEFT_MOUSE;
            _trader.SetMouseClickState(false);
        }

        /// <summary>
        /// This method sets the initial control points of the drawing tool and shows it on the chart.
        /// </summary>
        /// <param name="startPoint">The start point of the tool.</param>
        /// <param name="endPoint">The end point of the tool. This value is ignored by arrow tools.</param>
        public void SetControlPointsAndDraw(Point startPoint, Point endPoint)
        {
            // Needs at least two points in the list (one for Arrow). The phase ends as DONE even
            // when the list is null, so the mouse handlers then do nothing.
            if (ControlPoints != null)
            {
                ControlPoints[0].X = startPoint.X;
                ControlPoints[0].Y = startPoint.Y;

                if (!(this is Arrow))
                {
                    ControlPoints[1].X = endPoint.X;
                    ControlPoints[1].Y = endPoint.Y;
                }
                _drawinPhase = UserInputState.DONE;
                SetDisplayPoints();
            }
            _drawinPhase = UserInputState.DONE;
        }

        internal virtual void SetDisplayPoints()
        {
        }

        #endregion

        #region utility

        /// <summary>
        /// X is rounded to the nearest whole pixel by adding 0.5 and truncating, so 123.6 becomes
        /// 124. Y is passed as an unrounded float.
        /// </summary>
        private PointDouble2D ConvertMouseCoordinatesToValue(Point position)
        {
            PointDouble2D p = new PointDouble2D(0, 0);
            double dX;
            _axisX.CoordToValue((int)(position.X + 0.5), out dX, false, true);
            p.X = dX;
            double dY;
            _axisY.CoordToValue((float)(position.Y), out dY, true);
            p.Y = dY;
            return p;
        }

        /// <summary>
        /// Updates this appearance.
        /// </summary>
        protected void Update(DrawingToolsUpdateFlags flags)
        {
            // Does nothing when no chart is attached; otherwise it sends this tool alone, in a
            // one-element list, with the given flags.
            if (_trader != null)
                _trader.UpdateDrawingTools(new List<DrawingTool> { this }, flags);
        }
        #endregion
    }
}
