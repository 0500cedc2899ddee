using System;
using System.Windows;
using System.ComponentModel;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;
using ElvaRo.WPF.ChartingMVVM.Views.ViewSmith;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.ChartingMVVM.Annotations
{

    /// <summary>
    /// Annotation for ViewSmith.
    /// </summary>
    [Serializable]
    [TypeConverterAttribute(typeof(GeneralTypeConverter))]
    [Description("Annotation for ViewSmith.")]
    public class AnnotationSmith: AnnotationRound
    {

        #region internal fields
        /// <summary>
        /// Location as axis values.
        /// </summary>
        internal PointSmith m_locationAxisValues;//disposed in Dispose

        /// <summary>
        /// Target point in Smith axis values (real and imaginary parts); it is read only when the
        /// target coordinate system is AxisValues.
        /// </summary>
        internal PointSmith m_pnTargetAxisValues;//disposed in Dispose

        #endregion



        #region Constructors

        /// <summary>
        /// The constructor when the annotation is created it will automatically be drawn in the chart
        /// </summary>
        /// <param name="owner">Reference to object that owns the annotation</param>
        /// <param name="axis">The axis the coordinates refer to.</param>
        public AnnotationSmith(ViewSmith owner, AxisSmith axis): base(owner)
        {
            // Can be null here; LinkParent later falls back to the owner chart's Smith view axis
            // when the chart is valid.
            m_axisSmith = axis;//assign owner axis        

            // Both points start at the default (0.2, 0.3), so neither field is null after
            // construction.
            Initialize();
        }

        /// <summary>
        /// The constructor to use when you want to create a custom annotation that doesn't refer to any axes and then be drawn (see also IsDrawn property)
        /// </summary>
        public AnnotationSmith()
        {
            Initialize();
        }

        private void Initialize()
        {
            CreateDefaultLocationAxisValues();
            CreateDefaultTargetAxisValues();
        }

        #endregion


        #region IDispose

        /// <summary>
        /// Actual place for calling all dispose methods that dispose all children and also this instance.
        /// </summary>
        /// <param name="disposing">TRUE if Dispose method was called manually by user and FALSE if called by destructor.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Call dispose on all objects that this object has created or aggregated (not associated, but those with part of their life)
                if (m_locationAxisValues != null) m_locationAxisValues.Dispose();                
                // Only points reached through these fields are disposed; a point replaced through
                // the setters has already been disposed there.
                if (m_pnTargetAxisValues != null) m_pnTargetAxisValues.Dispose();
            }

            // Set all references to null (or to default) in case there is someone still keeping reference to this at another place.

            m_locationAxisValues = null;
            // Cleared even when called from the finalizer, where the points themselves are not
            // disposed.
            m_pnTargetAxisValues = null;

            base.Dispose(disposing);
        }


        #endregion


        #region offset
                
        // SetSubNodeOwners never tests a batch flag, so it is false.
        [NonSerialized]
        internal bool m_isBatchUpdating;
        internal override bool SetSubNodeOwners(IChartNodeInt sender)
        {
            if (m_isBatchUpdating)
            {
                // Parent events raised during a batch update are ignored here and report no
                // change.
                return false;//ignore parental events of Batching.
            }

            bool changed = base.SetSubNodeOwners(sender);

            // Resolves the axis lazily for annotations created without one, so the coordinate
            // conversions have something to use.
            if (m_axisSmith == null && ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_chart, false))
            {
                m_axisSmith = m_chart.m_viewSmith.Axis;
            }

            // Non-short-circuit OR, so the target point is always re-linked even when the base
            // call already reported a change.
            return (changed 
                |m_pnTargetAxisValues.SetSubNodeOwners(this)
                );
        }

        /// <summary>
        /// Returns target render coordinate (absolute relative to chart top left corner).(internal)
        /// </summary>
        /// <param name="location">Not in use.</param>
        /// <param name="move">Not in use.</param>
        /// <param name="nSweepPageID">Sweep rendering page identification.</param>
        /// <returns>Target render coordinate.</returns>
        internal override PointFloat GetTargetCoordinate(double location, double move, int nSweepPageID = 0)
        {
            // Stays (0, 0) when the target is in axis values but no axis is known yet.
            PointFloat mineSpot = default(PointFloat);


            // target coords
            if (m_targetCoordSystem == AnnotationTargetCoordinates.AxisValues)//Get from axis value
            {
                if (m_axisSmith != null)
                {
                    // Converts the target from Smith values (real, imaginary) into chart render
                    // coordinates.
                    m_axisSmith.ValueToCoord(m_pnTargetAxisValues.RealValue, m_pnTargetAxisValues.ImgValue, out mineSpot.X, out mineSpot.Y);
                }
            }
            else//Set from screen coordinates
            {
                mineSpot.X = (float)m_targetScreenCoord.m_dX;
                mineSpot.Y = (float)m_targetScreenCoord.m_dY;
            }

            return mineSpot;
        }

        /// <summary>
        /// Return render location coordinate. (internal)
        /// </summary>
        /// <param name="location">Not in use.</param>
        /// <param name="move">Not in use.</param>
        /// <param name="nSweepPageID">Sweep rendering page identification.</param>
        /// <returns>Render location coordinates.</returns>
        internal override PointFloat GetLocationCoordinate(double location, double move, int nSweepPageID = 0)
        {
            // Defaults to (0, 0), which is returned in AxisValues mode while no axis is set.
            PointFloat retLocation;
            retLocation.X = 0;
            retLocation.Y = 0;

            //location coords
            if (m_locationCoordSystem == CoordinateSystem.AxisValues && m_axisSmith != null)
            {
                m_axisSmith.ValueToCoord(m_locationAxisValues.RealValue, m_locationAxisValues.ImgValue, out retLocation.X, out retLocation.Y);
            }
            else if (m_locationCoordSystem == CoordinateSystem.ScreenCoordinates)
            {
                retLocation.X = (float)m_pnLocationScreenCoords.m_dX;
                retLocation.Y = (float)m_pnLocationScreenCoords.m_dY;
            }
            else if (m_locationCoordSystem == CoordinateSystem.RelativeCoordinatesToTarget)
            {
                PointFloat tTarget;
                // The arguments are unused by this override, so -1 only fills the signature.
                tTarget = GetTargetCoordinate(-1, -1);
                retLocation.X = tTarget.X;
                retLocation.Y = tTarget.Y;

                // The offset is added after the target is resolved, so moving the target drags the
                // location with it. Example: target at (100, 50) and offset (20, -10) gives (120,
                // 40).
                retLocation.X += (float)m_pnLocationRelativeOffset.X;
                retLocation.Y += (float)m_pnLocationRelativeOffset.Y;
            }

            return retLocation;
        }

        
        #endregion
        
        
        /// <summary>
        /// Disposes the previous point unless it is the same instance; null is replaced by a fresh
        /// default point, so the field is never left null.
        /// </summary>
        private void SetLocationAxisValues(PointSmith value)
        {
            // Same-instance check, so reassigning the current point does not dispose it.
            if (m_locationAxisValues != null && m_locationAxisValues != value)
            {
                m_locationAxisValues.Dispose();
            }
            m_locationAxisValues = value;

            if (m_locationAxisValues != null)
            {
                m_locationAxisValues.SetSubNodeOwners(this);//Override parental event linkage for more spot control management
            }
            else
            {
                // The default creation writes back to the dependency property; that re-enters the
                // change callback with the new point, which is then linked.
                CreateDefaultLocationAxisValues();
            }          
        }

        /// <summary>
        /// Same ownership rules as SetLocationAxisValues, applied to the target point.
        /// </summary>
        private void SetTargetAxisValues(PointSmith value)
        {
            if (m_pnTargetAxisValues != null && m_pnTargetAxisValues != value)
            {
                m_pnTargetAxisValues.Dispose();
            }
            m_pnTargetAxisValues = value;

            if (m_pnTargetAxisValues != null)
            {
                m_pnTargetAxisValues.SetSubNodeOwners(this);//Override parental event linkage for more spot control management
            }
            else
            {
                CreateDefaultTargetAxisValues();
            }
        }


        #region IInteractive

        /// <summary>
        /// Location axis values converted from screen coordinates.
        /// </summary>
        protected override void SetLocationFromAxisValues(PointFloat Coords)
        {
            double xval;
            double yval;
            // No null check on the axis here, unlike the other conversions.
            m_axisSmith.CoordToValue(Coords.X, Coords.Y, out xval, out yval);
            m_locationAxisValues.SetValues(xval, yval);
        }

        /// <summary>
        /// Actual place where the location is moved by the user.
        /// </summary>
        /// <param name="x">Mouse down X screen coordinate.</param>
        /// <param name="y">Mouse down Y screen coordinate.</param>
        /// <param name="pnRenderLocationCoordOnButtonDown">Location screen coordinates on mouse button down event.</param>
        protected override void MoveValueLocationByUser(float x, float y, PointFloat pnRenderLocationCoordOnButtonDown)
        {
            if (m_axisSmith != null)
            {
                double xval, yval;
                // Applies the mouse travel since button down to the location held at button down.
                // Example: start (200, 120), mouse moved from (210, 130) to (230, 125), so the new
                // location is (220, 115).
                m_axisSmith.CoordToValue(pnRenderLocationCoordOnButtonDown.X + (x - m_pnMouseDownCoord.X), pnRenderLocationCoordOnButtonDown.Y + (y - m_pnMouseDownCoord.Y), out xval, out yval);
                m_locationAxisValues.SetValues(xval, yval);
            }
        }

        /// <summary>
        /// Actual place where the location is moved by user. Snapping axis values into treshold of specified number of pixels.
        /// </summary>
        /// <param name="sweepPageIndex">Sweep page identification index.</param>
        protected override void AdjustLocationAxisValueByUser(int sweepPageIndex)
        {
            ElvaRo.RenderingDefinitions.PointFloat ptSnap;
            ptSnap.X = 0;
            ptSnap.Y = 0;

            // The earlier zero assignments are overwritten; the snap offset comes from the base
            // class.
            ptSnap = m_pnRenderLocationCoordOnMouseDown0.ToRenderingType();


            //set axis values
            if (m_axisSmith != null)
            {
                double xVal;
                double yVal;
                // The snap offset is truncated to whole pixels before it is added to the last
                // mouse-down point.
                m_axisSmith.CoordToValue(m_iMouseMoveOffsetFromDownX + (int)ptSnap.X, m_iMouseMoveOffsetFromDownY + (int)ptSnap.Y, out xVal, out yVal);
                m_locationAxisValues.SetValues(xVal, yVal);
            }
        }

        /// <summary>
        /// Actual place where the target is moved by the user.
        /// </summary>
        /// <param name="x">Mouse down X screen coordinate.</param>
        /// <param name="y">Mouse down Y screen coordinate.</param>
        /// <param name="vButtonDownFromTargetRenderCenter">Button down from target render center.</param>
        protected override void MoveTargetLocationByUser(float x, float y, PointFloat vButtonDownFromTargetRenderCenter)
        {
            if (m_targetCoordSystem == AnnotationTargetCoordinates.AxisValues)
            {
                if (m_axisSmith != null)
                {
                    double xval, yval;
                    // Subtracts the grab offset so the target does not jump to the cursor when the
                    // drag starts.
                    m_axisSmith.CoordToValue(x - vButtonDownFromTargetRenderCenter.X, y - vButtonDownFromTargetRenderCenter.Y, out xval, out yval);
                    TargetAxisValues.SetValues(xval, yval);
                }
            }
            else
            {
                m_targetScreenCoord.m_dX = x;
                m_targetScreenCoord.m_dY = y;
                // Screen coordinates are written to the fields directly, so bindings are refreshed
                // explicitly.
                m_targetScreenCoord.UpdateDPValues();
            }
        }

        #endregion

        private void CreateDefaultLocationAxisValues()
        {
            // Passing this as owner links the point to the annotation from the start.
            m_locationAxisValues = new PointSmith(0.2, 0.3, this);
            // SetCurrentValue keeps any binding on the property in place while still reflecting
            // the new point.
            SetCurrentValue(LocationAxisValuesProperty, m_locationAxisValues);
        }

        private void CreateDefaultTargetAxisValues()
        {
            m_pnTargetAxisValues = new PointSmith(0.2, 0.3, this);
            SetCurrentValue(TargetAxisValuesProperty, m_pnTargetAxisValues);
        }

        internal override void RaiseTargetChangedByUserEvent(ref bool cancelRendering)
        {
            // Nothing is raised when there are no subscribers, and cancelRendering is left
            // unchanged.
            if (targetByUser != null)
            {
                TargetChangedByUserSmithEventArgs e = new TargetChangedByUserSmithEventArgs();
                e.Annotation = this;
                e.RealValue = m_pnTargetAxisValues.RealValue;
                e.CancelRendering = cancelRendering;
                e.ImgValue = m_pnTargetAxisValues.ImgValue;
                targetByUser(this, e);
                // A handler may set CancelRendering to stop the render that follows the change.
                cancelRendering = e.CancelRendering;
            }
        }

        internal override void RaiseLocationAxisValuesChangedByUserEvent(ref bool cancelRendering)
        {
            if (locationByUser != null)
            {
                LocationAxisValuesChangedByUserSmithEventArgs e = new LocationAxisValuesChangedByUserSmithEventArgs();
                e.Annotation = this;
                e.RealValue = m_locationAxisValues.RealValue;
                e.CancelRendering = cancelRendering;
                e.ImgValue = m_locationAxisValues.ImgValue;
                // Handlers see the location values that were already stored by the move or snap.
                locationByUser(this, e);
                cancelRendering = e.CancelRendering;
            }
        }

        internal override bool IsAutoSized()
        {
            return (m_sizing == AnnotationRoundSizing.Automatic);
        }

        /// <summary>
        /// Handling resize nib bullets position and axes values increment.
        /// </summary>
        protected override void HandleUserOverResizeNib()
        {
            // The base handles the nib first; the switch below only happens while sizing is still
            // automatic.
            base.HandleUserOverResizeNib();

            if (m_sizing == AnnotationRoundSizing.Automatic)
            {
                // Takes the current automatic size as the starting screen size, so the annotation
                // does not jump when resizing begins.
                SizeFloat currentSizeScreen = GetSizeInScreenCoordinates(-1, -1);//get current size
                m_sizeScreenCoords.m_dWidth = currentSizeScreen.Width;
                m_sizeScreenCoords.m_dHeight = currentSizeScreen.Height;
                // From here on the size is fixed in screen coordinates and no longer follows the
                // content.
                m_sizing = AnnotationRoundSizing.ScreenCoordinates;
                m_sizeScreenCoords.RaiseDependenciesInternally();

                // Reflects the changed sizing mode to bindings without removing them.
                SetCurrentValue(AnnotationRound.SizingProperty, m_sizing);
            }
        }

        /// <summary>
        /// The delegate to use for handlers that receive the TargetChangedByUser event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the TargetChangedByUser event.")]
        public delegate void TargetChangedByUserEventHandler(object sender, TargetChangedByUserSmithEventArgs e);

        /// <summary>
        /// Handlers are not serialized; after deserialization the event has no subscribers.
        /// </summary>
        [NonSerialized]
        private TargetChangedByUserEventHandler targetByUser;

        /// <summary>
        /// Target has changed.
        /// </summary>
        [Description("Target has changed.")]
        public event TargetChangedByUserEventHandler TargetChangedByUser
        {
            add
            {
                TargetChangedByUserEventHandler newHandler = targetByUser;
                TargetChangedByUserEventHandler oldHandler;
                // Lock-free subscribe: retries until no other thread has swapped the delegate
                // between the read and the exchange.
                do
                {
                    oldHandler = newHandler;
                    TargetChangedByUserEventHandler combined = (TargetChangedByUserEventHandler)Delegate.Combine(oldHandler, value);
                    newHandler = System.Threading.Interlocked.CompareExchange(ref targetByUser, combined, oldHandler);
                }
                while (newHandler != oldHandler);
            }
            remove
            {
                TargetChangedByUserEventHandler newHandler = targetByUser;
                TargetChangedByUserEventHandler oldHandler;
                // Lock-free unsubscribe, using the same compare-and-retry pattern as add.
                do
                {
                    oldHandler = newHandler;
                    TargetChangedByUserEventHandler removed = (TargetChangedByUserEventHandler)Delegate.Remove(oldHandler, value);
                    newHandler = System.Threading.Interlocked.CompareExchange(ref targetByUser, removed, oldHandler);
                }
                while (newHandler != oldHandler);
            }
        }

        /// <summary>
        /// The delegate to use for handlers that receive the LocationAxisValuesChangedByUser event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the LocationAxisValuesChangedByUser event.")]
        public delegate void LocationAxisValuesChangedByUserEventHandler(object sender, LocationAxisValuesChangedByUserSmithEventArgs e);

        [NonSerialized]
        private LocationAxisValuesChangedByUserEventHandler locationByUser;

        /// <summary>
        /// Location screen coordinates have changed.
        /// </summary>
        [Description("Location screen coordinates have changed.")]
        public event LocationAxisValuesChangedByUserEventHandler LocationAxisValuesChangedByUser
        {
            add
            {
                LocationAxisValuesChangedByUserEventHandler newHandler = locationByUser;
                LocationAxisValuesChangedByUserEventHandler oldHandler;
                do
                {
                    oldHandler = newHandler;
                    LocationAxisValuesChangedByUserEventHandler combined = (LocationAxisValuesChangedByUserEventHandler)Delegate.Combine(oldHandler, value);
                    newHandler = System.Threading.Interlocked.CompareExchange(ref locationByUser, combined, oldHandler);
                }
                while (newHandler != oldHandler);
            }
            remove
            {
                LocationAxisValuesChangedByUserEventHandler newHandler = locationByUser;
                LocationAxisValuesChangedByUserEventHandler oldHandler;
                do
                {
                    oldHandler = newHandler;
                    LocationAxisValuesChangedByUserEventHandler removed = (LocationAxisValuesChangedByUserEventHandler)Delegate.Remove(oldHandler, value);
                    newHandler = System.Threading.Interlocked.CompareExchange(ref locationByUser, removed, oldHandler);
                }
                while (newHandler != oldHandler);
            }
        }


        internal static void OnLocationAxisValuesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnnotationSmith AddThis = (AnnotationSmith)d;
            PointSmith newValue = (PointSmith)e.NewValue;

            // Stops re-entry when the setters write back through SetCurrentValue with the instance
            // they already hold.
            if (AddThis.m_locationAxisValues == newValue)
            {
                return;
            }

            AddThis.SetLocationAxisValues(newValue);
            // Notified only after the point has been swapped and linked.
            AddThis.InvalidateChart(0, null);
        }


        internal static void OnTargetAxisValuesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnnotationSmith AddThis = (AnnotationSmith)d;
            PointSmith newValue = (PointSmith)e.NewValue;

            if (AddThis.m_pnTargetAxisValues == newValue)
            {
                return;
            }

            AddThis.SetTargetAxisValues(newValue);
            AddThis.InvalidateChart(0, null);
        }


        // Using a DependencyProperty as the backing store for LocationAxisValues.  This enables animation, styling, binding, etc...
        /// <summary>
        /// Gets or sets location axis values. This is a dependency property.
        /// </summary>
        [Description("Gets or sets location axis values. This is a dependency property.")]
        public PointSmith LocationAxisValues
        {
            get { return (PointSmith)GetValue(LocationAxisValuesProperty); }
            set { SetValue(LocationAxisValuesProperty, value); }
        }

        /// <summary>
        /// Gets or sets target axis values. This is a dependency property.
        /// </summary>

        [Description("Gets or sets target axis values. This is a dependency property.")]
        public PointSmith TargetAxisValues
        {
            get { return (PointSmith)GetValue(TargetAxisValuesProperty); }
            set { SetValue(TargetAxisValuesProperty, value); }
        }

        /// <summary>
        /// Default is null; the constructors replace it with a default point at once.
        /// </summary>
        public static readonly DependencyProperty LocationAxisValuesProperty = DependencyProperty.Register("LocationAxisValues", typeof(PointSmith), typeof(AnnotationSmith), new PropertyMetadata(
    null,
    OnLocationAxisValuesChanged
));

        public static readonly DependencyProperty TargetAxisValuesProperty = DependencyProperty.Register("TargetAxisValues", typeof(PointSmith), typeof(AnnotationSmith), new PropertyMetadata(
    null,
    OnTargetAxisValuesChanged
));

    }


}
