/*
 * Places a chart annotation on a Smith chart. A position can be held as a pair of axis values in a
 * PointSmith and turned into screen coordinates through an AxisSmith. The location and the target
 * each keep their own PointSmith, which is created with default values at construction, replaced
 * through the property setters and disposed with the annotation. The coordinate getters choose a
 * conversion from the current coordinate-system setting. The user-drag handlers run the reverse
 * conversion, CoordToValue, and write the result back into the points. The axis comes from the
 * constructor or, if none was given, from the chart's Smith view when a parent is set; while it is
 * null, the guarded conversions are skipped.
 */
namespace ElvaRo.WPF.Charting.Annotations
{
    using ElvaRo.RenderingDefinitions;
    using ElvaRo.WPF.Charting.Axes;
    using ElvaRo.WPF.Charting.Views.ViewRound;
    using ElvaRo.WPF.Charting.Views.ViewSmith;
    using System;
    using System.ComponentModel;

    [Serializable, Description("Annotation for ViewSmith.")]
    public class AnnotationSmith : AnnotationRound
    {
        // Fields that this class reads and writes and that none of its files declared.
        internal global::ElvaRo.WPF.Charting.Axes.AxisSmith m_axisScreenCoordSys;

        /// <summary>
        /// Location in axis values, owned by this annotation. It is disposed when replaced or when
        /// the annotation is disposed, and the setter never leaves it null because null falls back
        /// to a default point.
        /// </summary>
        internal PointSmith m_locationAxisValues;
        /// <summary>
        /// Target in axis values, kept under the same ownership rules. SetNewParent re-parents it,
        /// and the target event reports its values.
        /// </summary>
        internal PointSmith m_pnTargetAxisValues;

        /// <summary>
        /// Takes the conversion axis directly, so SetNewParent will not replace it with the chart's
        /// axis unless it is null.
        /// </summary>
        public AnnotationSmith(ViewSmith owner, AxisSmith axis) : base(owner)
        {
            this.m_axisScreenCoordSys = axis;
            this.Initialize();
        }

        /// <summary>
        /// Leaves the axis null; SetNewParent fills it from the chart's Smith view once the
        /// annotation has a valid chart.
        /// </summary>
        public AnnotationSmith()
        {
            this.Initialize();
        }

        /// <summary>
        /// Gives both positions a fresh default point. It is called only from the constructors, so
        /// no earlier point needs disposing.
        /// </summary>
        private void Initialize()
        {
            this.CreateLocationAxisValues();
            this.CreateTargetAxisValues();
        }

        /// <summary>
        /// Runs only when the owner has marked this annotation as disposed by it and a parent, a
        /// chart and the Smith view's annotation list all exist; it then removes the node from that
        /// list. A non-null node that is not an AnnotationSmith makes the cast throw
        /// InvalidCastException.
        /// </summary>
        internal override void rbriy(ChartNode node)
        {
            if ((this.m_bIsDisposedByOwner && (this.m_Parent != null)) && (this.m_Chart != null) && (this.m_Chart.m_viewSmith.m_listAnnotations != null))
            {
                this.m_Chart.m_viewSmith.m_listAnnotations.Remove((AnnotationSmith) node);
            }
        }

        /// <summary>
        /// Disposes both points only on the managed path, but clears the references on either path
        /// before passing on to the base class.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.m_locationAxisValues != null)
                {
                    this.m_locationAxisValues.Dispose();
                }
                if (this.m_pnTargetAxisValues != null)
                {
                    this.m_pnTargetAxisValues.Dispose();
                }
            }
            this.m_locationAxisValues = null;
            this.m_pnTargetAxisValues = null;
            base.Dispose(disposing);
        }

        /// <summary>
        /// A disposed annotation refuses a new parent and reports no change. The
        /// non-short-circuiting | makes the target point re-parent even when the base call has
        /// already reported a change.
        /// </summary>
        internal override bool SetNewParent(IChartNodeInt owner)
        {
            if (this.IsDisposed)
            {
                return false;
            }
            bool changed = base.SetNewParent(owner);
            // Fills the axis only when none is set, so an axis passed to the constructor takes
            // precedence over the chart's axis.
            if ((this.m_axisScreenCoordSys == null) && ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(this.m_Chart, false))
            {
                this.m_axisScreenCoordSys = this.m_Chart.m_viewSmith.Axis;
            }
            return (changed | this.m_pnTargetAxisValues.SetNewParent(this));
        }

        internal override PointFloat GetTargetCoordinate(double width, double height, int sweepPageIndex = 0)
        {
            PointFloat floatPoint = new PointFloat();
            // Axis-value targets are converted through the axis, or stay at (0, 0) when no axis is
            // set. Any other setting uses the stored screen coordinate, narrowed to float.
            if (this.m_targetCoordSystem == AnnotationTargetCoordinates.AxisValues)
            {
                if (this.m_axisScreenCoordSys != null)
                {
                    this.m_axisScreenCoordSys.ValueToCoord(this.m_pnTargetAxisValues.RealValue, this.m_pnTargetAxisValues.ImgValue, out floatPoint.X, out floatPoint.Y, false);
                }
            }
            else
            {
                floatPoint.X = (float) this.m_targetScreenCoord.m_dX;
                floatPoint.Y = (float) this.m_targetScreenCoord.m_dY;
            }
            return floatPoint;
        }

        internal override PointFloat GetLocationCoordinate(double width, double height, int sweepPageIndex = 0)
        {
            PointFloat floatPoint = new PointFloat {
                X = 0.0f,
                Y = 0.0f
            };
            // Checks run in order: axis values with an axis, then screen coordinates, then
            // relative-to-target. Axis values without an axis match none of these and return (0,
            // 0), as does any other setting.
            if ((this.m_locationCoordSystem == CoordinateSystem.AxisValues) && (this.m_axisScreenCoordSys != null))
            {
                this.m_axisScreenCoordSys.ValueToCoord(this.m_locationAxisValues.RealValue, this.m_locationAxisValues.ImgValue, out floatPoint.X, out floatPoint.Y, false);
                return floatPoint;
            }
            if (this.m_locationCoordSystem == CoordinateSystem.ScreenCoordinates)
            {
                floatPoint.X = (float) this.m_pnLocationScreenCoords.m_dX;
                floatPoint.Y = (float) this.m_pnLocationScreenCoords.m_dY;
                return floatPoint;
            }
            if (this.m_locationCoordSystem != CoordinateSystem.RelativeCoordinatesToTarget)
            {
                return floatPoint;
            }
            // Relative placement adds the offset to the target's screen point: a target at (120,
            // 80) with offset (-30, 15) gives (90, 95).
            PointFloat floatPoint2 = this.GetTargetCoordinate(-1.0, -1.0, 0);
            floatPoint.X = floatPoint2.X;
            floatPoint.Y = floatPoint2.Y;
            floatPoint.X += (float) this.m_pnLocationRelativeOffset.X;
            floatPoint.Y += (float) this.m_pnLocationRelativeOffset.Y;
            return floatPoint;
        }

        /// <summary>
        /// Disposes the old point only when a different one replaces it, so assigning the current
        /// point again just re-parents it. Null installs a new default point.
        /// </summary>
        private void SetLocationAxisValues(PointSmith value)
        {
            if ((this.m_locationAxisValues != null) && (this.m_locationAxisValues != value))
            {
                this.m_locationAxisValues.Dispose();
            }
            this.m_locationAxisValues = value;
            if (this.m_locationAxisValues != null)
            {
                this.m_locationAxisValues.SetNewParent(this);
            }
            else
            {
                this.CreateLocationAxisValues();
            }
        }

        /// <summary>
        /// Follows the same rules as SetLocationAxisValues, applied to the target point.
        /// </summary>
        private void SetTargetAxisValues(PointSmith value)
        {
            if ((this.m_pnTargetAxisValues != null) && (this.m_pnTargetAxisValues != value))
            {
                this.m_pnTargetAxisValues.Dispose();
            }
            this.m_pnTargetAxisValues = value;
            if (this.m_pnTargetAxisValues != null)
            {
                this.m_pnTargetAxisValues.SetNewParent(this);
            }
            else
            {
                this.CreateTargetAxisValues();
            }
        }

        /// <summary>
        /// Converts a screen point back to axis values and stores it in the location point. The
        /// axis must be set, since it is used here without a null check.
        /// </summary>
        protected override void SetLocationFromAxisValues(ElvaRo.WPF.Charting.PointFloat Coords)
        {
            double realValue;
            double imgValue;
            this.m_axisScreenCoordSys.CoordToValue(Coords.X, Coords.Y, out realValue, out imgValue, false);
            this.m_locationAxisValues.SetValues(realValue, imgValue);
        }

        /// <summary>
        /// Moves the location by the mouse delta since button down, then stores the result as axis
        /// values. A render location of (50, 40) at button down, with the mouse down at (200, 100)
        /// and now at (210, 95), gives screen (60, 35). Without an axis nothing changes.
        /// </summary>
        protected override void MoveValueLocationByUser(float x, float y, ElvaRo.WPF.Charting.PointFloat pnRenderLocationCoordOnButtonDown)
        {
            if (this.m_axisScreenCoordSys != null)
            {
                double realValue;
                double imgValue;
                this.m_axisScreenCoordSys.CoordToValue(pnRenderLocationCoordOnButtonDown.X + (x - this.m_pnMouseDownCoord.X), pnRenderLocationCoordOnButtonDown.Y + (y - this.m_pnMouseDownCoord.Y), out realValue, out imgValue, false);
                this.m_locationAxisValues.SetValues(realValue, imgValue);
            }
        }

        /// <summary>
        /// Stores the location from the render point recorded at mouse down plus the drag offset,
        /// and does nothing without an axis.
        /// </summary>
        protected override void AdjustLocationAxisValueByUser(int sweepPageIndex)
        {
            PointFloat offset = this.m_pnRenderLocationCoordOnMouseDown0;
            if (this.m_axisScreenCoordSys != null)
            {
                double realValue;
                double imgValue;
                // The render position is truncated offset-adjusted integers, so the stored axis
                // values follow whole-pixel placement; with m_itemDragOffsetX 100 and offset.X 3.7 the x
                // passed is 103.
                this.m_axisScreenCoordSys.CoordToValue((float) (this.m_itemDragOffsetX + (int) offset.X), (float) (this.m_itemDragOffsetY + (int) offset.Y), out realValue, out imgValue, false);
                this.m_locationAxisValues.SetValues(realValue, imgValue);
            }
        }

        /// <summary>
        /// Axis-value targets subtract the grab offset, so the target keeps its place relative to
        /// the cursor: with the cursor at (300, 200) and an offset of (5, -4), the target goes to
        /// (295, 204). Screen-coordinate targets take the raw cursor position without that offset.
        /// </summary>
        protected override void MoveTargetLocationByUser(float x, float y, ElvaRo.WPF.Charting.PointFloat vButtonDownFromTargetRenderCenter)
        {
            if (this.m_targetCoordSystem == AnnotationTargetCoordinates.AxisValues)
            {
                if (this.m_axisScreenCoordSys != null)
                {
                    double realValue;
                    double imgValue;
                    this.m_axisScreenCoordSys.CoordToValue(x - vButtonDownFromTargetRenderCenter.X, y - vButtonDownFromTargetRenderCenter.Y, out realValue, out imgValue, false);
                    this.TargetAxisValues.SetValues(realValue, imgValue);
                }
            }
            else
            {
                this.m_targetScreenCoord.m_dX = x;
                this.m_targetScreenCoord.m_dY = y;
            }
        }

        /// <summary>
        /// Always builds a new point, owned by this annotation, from 0.2 and 0.3 without disposing
        /// any previous one. Callers either dispose the old point first or have none.
        /// </summary>
        private void CreateLocationAxisValues()
        {
            this.m_locationAxisValues = new PointSmith(0.2, 0.3, this);
        }

        private void CreateTargetAxisValues()
        {
            this.m_pnTargetAxisValues = new PointSmith(0.2, 0.3, this);
        }

        /// <summary>
        /// Runs only when there are subscribers. It passes the current target values and the
        /// incoming cancel flag. A handler may set CancelRendering, which is written back through
        /// the ref parameter; without subscribers the flag is left unchanged.
        /// </summary>
        internal override void RaiseTargetChangedByUserEvent(ref bool cancelRendering)
        {
            if (this.TargetChangedByUser != null)
            {
                TargetChangedByUserSmithEventArgs args = new TargetChangedByUserSmithEventArgs {
                    Annotation = this,
                    RealValue = this.m_pnTargetAxisValues.RealValue,
                    CancelRendering = cancelRendering,
                    ImgValue = this.m_pnTargetAxisValues.ImgValue
                };
                this.TargetChangedByUser(this, args);
                cancelRendering = args.CancelRendering;
            }
        }

        /// <summary>
        /// Same pattern as the target event, reporting the location point's values instead.
        /// </summary>
        internal override void RaiseLocationAxisValuesChangedByUserEvent(ref bool cancelRendering)
        {
            if (this.LocationAxisValuesChangedByUser != null)
            {
                LocationAxisValuesChangedByUserSmithEventArgs args = new LocationAxisValuesChangedByUserSmithEventArgs {
                    Annotation = this,
                    RealValue = this.m_locationAxisValues.RealValue,
                    CancelRendering = cancelRendering,
                    ImgValue = this.m_locationAxisValues.ImgValue
                };
                this.LocationAxisValuesChangedByUser(this, args);
                cancelRendering = args.CancelRendering;
            }
        }

        internal override bool IsAutoSized()
        {
            return this.m_sizing == AnnotationRoundSizing.Automatic;
        }

        /// <summary>
        /// An automatic size is frozen into the screen-size fields at its current computed value,
        /// and sizing switches to screen coordinates, so IsAutoSized reports false from then on.
        /// </summary>
        protected override void HandleUserOverResizeNib()
        {
            base.HandleUserOverResizeNib();
            if (this.m_sizing == AnnotationRoundSizing.Automatic)
            {
                SizeFloat size = this.GetSizeInScreenCoordinates(-1.0, -1.0, 0);
                this.m_sizeScreenCoords.m_dWidth = size.Width;
                this.m_sizeScreenCoords.m_dHeight = size.Height;
                this.m_sizing = AnnotationRoundSizing.ScreenCoordinates;
            }
        }

        /// <summary>
        /// The field-level NonSerialized attribute excludes the backing delegate, so handlers are
        /// not serialized with the annotation.
        /// </summary>
        [field: NonSerialized]
        [Description("Target has changed.")]
        public event TargetChangedByUserEventHandler TargetChangedByUser;

        [field: NonSerialized]
        [Description("Location screen coordinates have changed.")]
        public event LocationAxisValuesChangedByUserEventHandler LocationAxisValuesChangedByUser;

        /// <summary>
        /// Replacing the point disposes the previous one when it differs, and null installs a
        /// default point. Each assignment raises a property-changed notification.
        /// </summary>
        [Description("Location as axis values.")]
        public PointSmith LocationAxisValues
        {
            get => 
                this.m_locationAxisValues;
            set
            {
                this.SetLocationAxisValues(value);
                this.OnPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Follows the same replacement, disposal and notification rules as LocationAxisValues.
        /// </summary>
        [Description("Target as axis values.")]
        public PointSmith TargetAxisValues
        {
            get => 
                this.m_pnTargetAxisValues;
            set
            {
                this.SetTargetAxisValues(value);
                this.OnPropertyChanged(this, this, 0, "");
            }
        }

        [Description("The delegate to use for handlers that receive the LocationAxisValuesChangedByUser event.")]
        public delegate void LocationAxisValuesChangedByUserEventHandler(object sender, LocationAxisValuesChangedByUserSmithEventArgs e);

        [Description("The delegate to use for handlers that receive the TargetChangedByUser event.")]
        public delegate void TargetChangedByUserEventHandler(object sender, TargetChangedByUserSmithEventArgs e);
    }
}
