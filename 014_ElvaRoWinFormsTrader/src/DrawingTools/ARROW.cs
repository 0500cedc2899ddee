using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.EventMarkers;
using ElvaRo.WinForms.Charting.SeriesXY;
using System.Collections.Generic;
using System.Drawing;

namespace ElvaRo.WinForms.Trader.DrawingTools
{
    /// <summary>
    /// Arrow drawing tool. The arrow is placed by a single control point, and its direction is given by the arrow type.
    /// </summary>
    public class Arrow : DrawingTool
    {
        /// <summary>
        /// Drawn arrow annotation. It stays null until Init runs, so the property setters only
        /// store their values before that.
        /// </summary>
        private AnnotationXY _arrow;

 
        /// <summary>
        /// Holds the event marker of the single control point. The marker is what the user drags.
        /// </summary>
        private FreeformPointLineSeries _arrowPointSeries;

        /// <summary>
        /// Always true here, so Calculate re-applies the direction offset on every recalculation.
        /// </summary>
        private bool locationAutoMatchArrowtype = true;
        /// <summary>
        /// Set by every ArrowColor assignment, including the ones made inside this class. After the
        /// first assignment the colour is no longer re-derived from the arrow type.
        /// </summary>
        private bool _colorByUser = false;

        internal ArrowType _arrowType = ArrowType.UpArrow;
        internal Color _arrowColor = Definitions.DeepYellow;
        internal int _arrowSize = 30;

        /// <summary>
        /// Constructs a default instance of Arrow.
        /// </summary>
        public Arrow()
        {
        }
        

        /// <summary>
        /// Builds the annotation, the control-point series and one control point. It needs _view
        /// and both axes, so it must run after they are assigned in Init.
        /// </summary>
        private void CreateUIEntities()
        {

            // Arrow point annotation
            _arrow = new AnnotationXY(_view, _xAxis, _yAxis);
            _arrow.Tag = this;
            _arrow.AllowUserInteraction = false;
            _arrow.TextStyle.Visible = false;
            _arrow.Style = AnnotationStyle.Arrow;
            _arrow.ArrowLineStyle.Color = ArrowColor;
            // The line width is a fifth of the size, using integer division. The default 30 gives
            // 6, and any size below 5 gives 0.
            _arrow.ArrowLineStyle.Width = ArrowSize / 5;
            _arrow.ArrowStyleBegin = ArrowStyle.None;
            _arrow.TargetCoordinateSystem = AnnotationTargetCoordinates.AxisValues;
            _arrow.LocationCoordinateSystem = CoordinateSystem.RelativeCoordinatesToTarget;
            // The default UpArrow offsets by (0, ArrowSize). ArrowType and ArrowSize apply the
            // other directions later.
            _arrow.LocationRelativeOffset.SetValues(0, ArrowSize); // offset the annotation end point to the middle of the line termination               
            _arrow.Visible = false; // Not visible right after created (Calculate method handles this)

            _view.Annotations.Add(_arrow);

            // Series to contain the control points 
            _arrowPointSeries = new FreeformPointLineSeries(_view, _xAxis, _yAxis);
            _arrowPointSeries.Tag = this;
            _arrowPointSeries.ShowInLegendBox = false;
            _arrowPointSeries.IncludeInAutoFit = false;
            // The series must be in the view before the control point is created. The marker is
            // added to this series through GetControlPointMarkers.
            _view.FreeformPointLineSeries.Add(_arrowPointSeries);

            // Create a control point and create a marker to visualize them            
            ControlPoint cp = new ControlPoint();
            cp.Init(this, _arrowPointSeries);
            // The rest of the class reaches this point as _controlPoints[0], so it must be the
            // first one added.
            _controlPoints.Add(cp);
            cp._marker.Symbol.BorderWidth = 0;
            cp._marker.Symbol.Width = ArrowSize;
            cp._marker.Symbol.Height = ArrowSize;
            // The fill is fully transparent, so only the arrow is seen while the marker still
            // takes the drag.
            cp._marker.Symbol.Color1 = Color.FromArgb(0, 0, 0, 0);
            cp._marker.Highlight = Highlight.None;
        }

        /// <summary>
        /// The base Init runs first because _owner and _view are used straight after it.
        /// </summary>
        internal override void _addTo(TradingChart owner)
        {
            base._addTo(owner);
            _xAxis = _owner._xAxis;

            _yAxis = _owner.GetIndicatorOwner(this);

            CreateUIEntities();
        }

        internal override List<SeriesEventMarker> GetEventMarkers()
        {
            return _arrowPointSeries.SeriesEventMarkers;
        }

        /// <summary>
        /// The series markers are cleared before the series is removed and disposed. Each reference
        /// is nulled, so a second call skips the work.
        /// </summary>
        internal override void _dispose()
        {
            
                if (_arrowPointSeries != null)
                {
                _arrowPointSeries.SeriesEventMarkers.Clear();
                    _view.FreeformPointLineSeries.Remove(_arrowPointSeries);
                    _arrowPointSeries.Dispose();
                    _arrowPointSeries = null;
                }

                if (_arrow != null)
                {
                    _view.Annotations.Remove(_arrow);
                    _arrow.Dispose();
                    _arrow = null;
                }
            

            base._dispose();
        }

        internal override void _updateLayout()
        {
            _beginConstruct(() => this.Calculate());
        }


        /// <summary>
        /// If the user has not chosen a colour, the default for the current type is assigned
        /// through ArrowColor. That assignment sets _colorByUser, so this branch runs at most once.
        /// </summary>
        internal void UpdateArrowColor()
        {
            if (_colorByUser)
            {
                _arrow.ArrowLineStyle.Color = this.ArrowColor;
            }
            else
            {
                if (this.ArrowType == ArrowType.UpArrow)
                    this.ArrowColor = Color.FromArgb(255, 20, 255, 20);

                else if (this.ArrowType == ArrowType.DownArrow)
                    this.ArrowColor = Color.FromArgb(255, 255, 20, 20);

                else if (this.ArrowType == ArrowType.LeftArrow)
                    this.ArrowColor = Color.FromArgb(255, 50, 50, 255);
                else this.ArrowColor = Color.FromArgb(255, 50, 50, 255);
            }
        }



        /// <summary>
        /// Gets or sets the type of the Arrow. Automatically changes also the Arrow color.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the type of the Arrow. Automatically changes also the Arrow color.")]
        [System.ComponentModel.DefaultValue(typeof(ArrowType), "UpArrow")]
        public ArrowType ArrowType
        {
            get
            {
                return _arrowType;
            }
            set
            {

                // The new type is stored before the null check, so a value set before Init is kept
                // and applied by CreateUIEntities and Calculate.
                ArrowType dummyType = value;
                ArrowType previousType = _arrowType;

                _arrowType = dummyType;

                if (_arrow == null)
                {
                    return;
                }
                // Setting the same type again does nothing. It neither resets the offset nor the
                // colour.
                if (dummyType == previousType)
                {
                    return;
                }
                // Each direction sets a matching offset of ArrowSize along its axis and assigns
                // that type's default colour through ArrowColor. This overwrites a colour the user
                // chose and marks the colour as user-set.
                this._beginConstruct(() =>
                {

                    if (value == ArrowType.UpArrow)
                    {
                        _arrow.LocationRelativeOffset.SetValues(0, ArrowSize); // offset the annotation end point to the middle of the line termination
                        ArrowColor = Color.FromArgb(255, 20, 255, 20);
                    }
                    else if (value == ArrowType.DownArrow)
                    {
                        _arrow.LocationRelativeOffset.SetValues(0, -ArrowSize); // offset the annotation end point to the middle of the line termination
                        ArrowColor = Color.FromArgb(255, 255, 20, 20);
                    }
                    else if (value == ArrowType.LeftArrow)
                    {
                        _arrow.LocationRelativeOffset.SetValues(ArrowSize, 0); // offset the annotation end point to the middle of the line termination                        
                        ArrowColor = Color.FromArgb(255, 50, 50, 255);
                    }
                    else
                    {
                        _arrow.LocationRelativeOffset.SetValues(-ArrowSize, 0); // offset the annotation end point to the middle of the line termination                       
                        ArrowColor = Color.FromArgb(255, 50, 50, 255);
                    }
                });
            }
        }

        /// <summary>
        /// Gets or sets the color of the Arrow.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the color of the Arrow.")]
        public Color ArrowColor
        {
            get
            {
                return _arrowColor;
            }
            set
            {
                Color dummyColor = value;

                _arrowColor = dummyColor;
                // Any assignment counts as a user choice, even from within this class. Once set,
                // Calculate stops applying the type's colours.
                _colorByUser = true;

                if (_arrow == null)
                {
                    return;
                }


                this._beginConstruct(() =>
                {
                    
                    _arrow.ArrowLineStyle.Color = value;
                });
            }
        }

        /// <summary>
        /// Gets or sets the width of the trend line.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the width of the trend line.")]
        [System.ComponentModel.DefaultValue(typeof(int), "30")]
        public int ArrowSize
        {
            get
            {
                return _arrowSize;
            }
            set
            {
                int dummySize = value;

                // The size is stored even before Init. CreateUIEntities then reads it for the
                // marker, the line width and the offset.
                _arrowSize = dummySize;

                if (_arrow == null)
                {
                    return;
                }


                this._beginConstruct(() =>
                {
                    
                    // The marker is resized together with the arrow so the drag area keeps
                    // matching the arrow.
                    _controlPoints[0]._marker.Symbol.Width = value;
                    _controlPoints[0]._marker.Symbol.Height = value;
                    // Example: a value of 12 gives a width of 2, while a value of 4 gives 0.
                    _arrow.ArrowLineStyle.Width = value / 5;
                    if (this.ArrowType == ArrowType.UpArrow)
                    {
                        _arrow.LocationRelativeOffset.SetValues(0, value); // offset the annotation end point to the middle of the line termination
                    }
                    else if (this.ArrowType == ArrowType.DownArrow)
                    {
                        _arrow.LocationRelativeOffset.SetValues(0, -value); // offset the annotation end point to the middle of the line termination
                    }
                    else if (this.ArrowType == ArrowType.LeftArrow)
                    {
                        _arrow.LocationRelativeOffset.SetValues(value, 0); // offset the annotation end point to the middle of the line termination                        
                    }
                    else
                    {
                        _arrow.LocationRelativeOffset.SetValues(-value, 0); // offset the annotation end point to the middle of the line termination                       
                    }                    
                });
            }
        }

        /// <summary>
        /// Runs when a control point is dragged, through InitiateCalculation. It positions the
        /// arrow at the control point and shows it once the tool is placed.
        /// </summary>
        private void Calculate()
        {
            ControlPoint cp = _controlPoints[0];

            // Hide the control point while the tool is not placed
            if (_state == DrawingToolState.Start)
            {
                // Only the control point is hidden here. The arrow itself stays hidden from
                // creation until the tool is placed.
                cp.Visible = false;
            }
            else
            {
                if (locationAutoMatchArrowtype)
                {
                    // Update point offsets                    
                    if (this.ArrowType == ArrowType.UpArrow)
                    {
                        _arrow.LocationRelativeOffset.SetValues(0, ArrowSize); // offset the annotation end point to the middle of the line termination
                        // The colour is written only while no colour has been set. The setter
                        // flips _colorByUser, so this happens at most once.
                        if (!_colorByUser) ArrowColor = Color.FromArgb(255, 20, 255, 20);
                    }
                    else if (this.ArrowType == ArrowType.DownArrow)
                    {
                        _arrow.LocationRelativeOffset.SetValues(0, -ArrowSize); // offset the annotation end point to the middle of the line termination
                        if (!_colorByUser) ArrowColor = Color.FromArgb(255, 255, 20, 20);
                    }
                    else if (this.ArrowType == ArrowType.LeftArrow)
                    {
                        _arrow.LocationRelativeOffset.SetValues(ArrowSize, 0); // offset the annotation end point to the middle of the line termination                        
                        if (!_colorByUser) ArrowColor = Color.FromArgb(255, 50, 50, 255);
                    }
                    else
                    {
                        _arrow.LocationRelativeOffset.SetValues(-ArrowSize, 0); // offset the annotation end point to the middle of the line termination                       
                        if (!_colorByUser) ArrowColor = Color.FromArgb(255, 50, 50, 255);
                    }
                }
                // The arrow's target is the control point, so the arrow moves with the dragged
                // marker.
                _arrow.TargetAxisValues.SetValues(cp.X, cp.Y);

                // Make sure the chart objects are visible
                cp.Visible = true;
                _arrow.Visible = true;
            }
            // Runs in both states, so the calculations flag is raised even while the tool is not
            // placed.
            Update(DrawingToolsUpdateFlags.Calculations);
        }
    }
}
