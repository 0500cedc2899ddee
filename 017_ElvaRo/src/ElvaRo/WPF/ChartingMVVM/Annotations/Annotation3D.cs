/*
 * A text annotation for 3D views whose location and target can be given as axis values, which are
 * turned into pixel positions through the X, Y and Z axes. Each of those axes is the primary or
 * the secondary axis of the owning View3D, as chosen by its binding. Dependency property callbacks
 * copy new values into backing fields, pick the axes again and call InvalidateProperties. Dragging
 * the target casts the mouse ray onto a plane through the target that faces the camera, and the
 * mouse wheel moves the target along the ray. The crosshair is a six-vertex line array built from
 * the target and each axis range; it is freed on dispose, on FreeDrawData and when its line style
 * changes.
 */
using LanneRen_DirectX;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Views.View3D;
using SharpDX;
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Media3D;

namespace ElvaRo.WPF.ChartingMVVM.Annotations
{
    /// <summary>
    /// Represents text that can be added to the 3D view.
    /// </summary>
    [Serializable]
    [System.ComponentModel.Description("Annotation for 3D views.")]
    public class Annotation3D : Annotation3DBase
    {

        /// <summary>
        /// Backing field that mirrors the LocationAxisValues dependency property. The annotation
        /// owns this instance: Set_LocationAxisValues disposes it when a different instance
        /// replaces it, and Dispose disposes it too.
        /// </summary>
        internal PointDoubleXYZ m_locationAxisValues;

        /// <summary>
        /// Primary or secondary choice for each axis. These fields stay in step with the
        /// XAxisBinding, YAxisBinding and ZAxisBinding dependency properties through the
        /// constructors and property callbacks, and UpdateAxesFromOwner reads them.
        /// </summary>
        internal ElvaRo.WPF.ChartingMVVM.Axes.Axis3DBinding m_xAxisBinding;
        internal ElvaRo.WPF.ChartingMVVM.Axes.Axis3DBinding m_yAxisBinding;
        internal ElvaRo.WPF.ChartingMVVM.Axes.Axis3DBinding m_zAxisBinding;

        /// <summary>
        /// Axis objects picked from the owner View3D by the bindings. They are not serialized, so
        /// after deserialization they are null until UpdateAxesFromOwner or a binding callback sets
        /// them again.
        /// </summary>
        [NonSerialized()]
        internal ElvaRo.WPF.ChartingMVVM.Axes.AxisX3D m_XAxis;
        [NonSerialized()]
        internal ElvaRo.WPF.ChartingMVVM.Axes.AxisY3D m_YAxis;
        [NonSerialized()]
        internal ElvaRo.WPF.ChartingMVVM.Axes.AxisZ3D m_ZAxis;


        /// <summary>
        /// The delegate to use for handlers that receive the LocationAxisValuesChangedByUser event.
        /// </summary>
        [System.ComponentModel.Description("The delegate to use for handlers that receive the LocationAxisValuesChangedByUser event.")]
        public delegate void LocationAxisValuesChangedByUserEventHandler(object sender, LocationAxisValuesChangedByUser3DEventArgs e);

        /// <summary>
        /// Location axis value coordinates have been changed by user.
        /// </summary>
        [System.ComponentModel.Description("Location axis value coordinates have been changed by user.")]
        public event LocationAxisValuesChangedByUserEventHandler LocationAxisValuesChangedByUser
        {
            // Lock-free add. The current delegate is read, the handler is combined into a new
            // list, and the swap only succeeds if the field still holds the list that was read.
            add
            {
                LocationAxisValuesChangedByUserEventHandler eventPrevious;
                LocationAxisValuesChangedByUserEventHandler eventTemp = m_eventLocationAxisValuesChangedByUser;

                do
                {
                    eventPrevious = eventTemp;
                    LocationAxisValuesChangedByUserEventHandler eventComb = (LocationAxisValuesChangedByUserEventHandler)System.Delegate.Combine(eventPrevious, value);
                    // CompareExchange returns the value it found in the field. If that is not
                    // eventPrevious, another thread changed the list in the meantime, so the loop
                    // combines again with the newer list.
                    eventTemp = System.Threading.Interlocked.CompareExchange(ref m_eventLocationAxisValuesChangedByUser, eventComb, eventPrevious);
                } while (eventTemp != eventPrevious);
            }
            // Mirrors add, using Delegate.Remove under the same compare-and-swap retry loop.
            remove
            {
                LocationAxisValuesChangedByUserEventHandler eventPrevious;
                LocationAxisValuesChangedByUserEventHandler eventTemp = m_eventLocationAxisValuesChangedByUser;

                do
                {
                    eventPrevious = eventTemp;
                    LocationAxisValuesChangedByUserEventHandler eventComb = (LocationAxisValuesChangedByUserEventHandler)System.Delegate.Remove(eventPrevious, value);
                    eventTemp = System.Threading.Interlocked.CompareExchange(ref m_eventLocationAxisValuesChangedByUser, eventComb, eventPrevious);
                } while (eventTemp != eventPrevious);
            }
        }
        /// <summary>
        /// Handler list behind the event. It is not serialized, so subscribers are not persisted
        /// with the annotation.
        /// </summary>
        [NonSerialized()]
        LocationAxisValuesChangedByUserEventHandler m_eventLocationAxisValuesChangedByUser;

        /// <summary>
        /// This is a dependency property that partners with LocationAxisValues.
        /// </summary>
        public static readonly DependencyProperty LocationAxisValuesProperty = DependencyProperty.Register(
             "LocationAxisValues", typeof(PointDoubleXYZ), typeof(Annotation3D), new PropertyMetadata((PointDoubleXYZ)null, delegate (DependencyObject o, DependencyPropertyChangedEventArgs e)
             {
                 // Property-changed callback for LocationAxisValues; it is cast back to the owning
                 // annotation.
                 Annotation3D thisObject = (Annotation3D)o;
                 PointDoubleXYZ valNew = (PointDoubleXYZ)e.NewValue;

                 // SetLocationAxisValues stores its new point in the field before calling
                 // SetCurrentValue, so this check makes the callback return at once for that same
                 // instance instead of running Set_LocationAxisValues on it again.
                 if (thisObject.m_locationAxisValues == valNew)
                 {
                     return;
                 }

                 // Disposes the old point if it differs, then adopts the new one, or creates a
                 // zero point when the new value is null.
                 thisObject.Set_LocationAxisValues(valNew);
                 // Requests a refresh after the location point has been swapped.
                 thisObject.InvalidateProperties(0u, null);
             }));

        /// <summary>
        /// This is a dependency property that partners with XAxisBinding.
        /// </summary>
        public static readonly DependencyProperty XAxisBindingProperty = DependencyProperty.Register(
             "XAxisBinding", typeof(ElvaRo.WPF.ChartingMVVM.Axes.Axis3DBinding), typeof(Annotation3D), new PropertyMetadata(ElvaRo.WPF.ChartingMVVM.Axes.Axis3DBinding.Primary, delegate (DependencyObject o, DependencyPropertyChangedEventArgs e)
             {
                 Annotation3D thisObject = (Annotation3D)o;
                 ElvaRo.WPF.ChartingMVVM.Axes.Axis3DBinding valNew = (ElvaRo.WPF.ChartingMVVM.Axes.Axis3DBinding)e.NewValue;

                 // The constructor stores the field before calling SetCurrentValue, so for that
                 // path this check returns early and axis lookup is left to InitializeThis3D.
                 if (thisObject.m_xAxisBinding == valNew)
                 {
                     return;
                 }

                 thisObject.m_xAxisBinding = valNew;

                 // The axis is only picked again when the owner is a View3D; otherwise m_XAxis
                 // keeps its old reference until UpdateAxesFromOwner runs from Initialize.
                 View3D view3D = thisObject.m_chart as View3D;
                 if (view3D != null)
                 {
                     if (thisObject.m_xAxisBinding == Axis3DBinding.Primary)
                         thisObject.m_XAxis = view3D.m_XAxisPrimary3D;
                     else
                         thisObject.m_XAxis = view3D.m_XAxisSecondary3D;
                 }

                 // Invalidates with the same argument used by the other two binding callbacks.
                 thisObject.InvalidateProperties(96u, null);
             }));

        /// <summary>
        /// This is a dependency property that partners with YAxisBinding.
        /// </summary>
        public static readonly DependencyProperty YAxisBindingProperty = DependencyProperty.Register(
             "YAxisBinding", typeof(ElvaRo.WPF.ChartingMVVM.Axes.Axis3DBinding), typeof(Annotation3D), new PropertyMetadata(ElvaRo.WPF.ChartingMVVM.Axes.Axis3DBinding.Primary, delegate (DependencyObject o, DependencyPropertyChangedEventArgs e)
             {
                 // Y-axis binding callback, following the same pattern as the X callback.
                 Annotation3D thisObject = (Annotation3D)o;
                 ElvaRo.WPF.ChartingMVVM.Axes.Axis3DBinding valNew = (ElvaRo.WPF.ChartingMVVM.Axes.Axis3DBinding)e.NewValue;

                 if (thisObject.m_yAxisBinding == valNew)
                 {
                     return;
                 }

                 // The field must be updated before the axis is chosen, because the branch below
                 // reads the field and not valNew.
                 thisObject.m_yAxisBinding = valNew;

                 View3D view3D = thisObject.m_chart as View3D;
                 if (view3D != null)
                 {
                     if (thisObject.m_yAxisBinding == Axis3DBinding.Primary)
                         thisObject.m_YAxis = view3D.m_YAxisPrimary3D;
                     else
                         thisObject.m_YAxis = view3D.m_YAxisSecondary3D;
                 }

                 // Same invalidation as after the X and Z binding changes.
                 thisObject.InvalidateProperties(96u, null);
             }));

        /// <summary>
        /// This is a dependency property that partners with ZAxisBinding.
        /// </summary>
        public static readonly DependencyProperty ZAxisBindingProperty = DependencyProperty.Register(
             "ZAxisBinding", typeof(ElvaRo.WPF.ChartingMVVM.Axes.Axis3DBinding), typeof(Annotation3D), new PropertyMetadata(ElvaRo.WPF.ChartingMVVM.Axes.Axis3DBinding.Primary, delegate (DependencyObject o, DependencyPropertyChangedEventArgs e)
             {
                 // Z-axis binding callback, following the same pattern as the X and Y callbacks.
                 Annotation3D thisObject = (Annotation3D)o;
                 ElvaRo.WPF.ChartingMVVM.Axes.Axis3DBinding valNew = (ElvaRo.WPF.ChartingMVVM.Axes.Axis3DBinding)e.NewValue;

                 if (thisObject.m_zAxisBinding == valNew)
                 {
                     return;
                 }

                 // Stored first so that the branch below and any later UpdateAxesFromOwner see the
                 // new choice.
                 thisObject.m_zAxisBinding = valNew;

                 View3D view3D = thisObject.m_chart as View3D;
                 if (view3D != null)
                 {
                     if (thisObject.m_zAxisBinding == Axis3DBinding.Primary)
                         thisObject.m_ZAxis = view3D.m_ZAxisPrimary3D;
                     else
                         thisObject.m_ZAxis = view3D.m_ZAxisSecondary3D;
                 }

                 // Same invalidation as after the X and Y binding changes.
                 thisObject.InvalidateProperties(96u, null);
             }));

        /// <summary>
        /// Gets and sets location as axis values.
        /// </summary>
        [System.ComponentModel.Description("Gets and sets location as axis values. This is a dependency property.")]
        public PointDoubleXYZ LocationAxisValues
        {
            // The wrapper reads the dependency property, not m_locationAxisValues; the callback
            // keeps the two in step.
            get { return (PointDoubleXYZ)GetValue(LocationAxisValuesProperty); }
            // The setter goes through SetValue, so the change callback does the disposal and setup
            // work.
            set { SetValue(LocationAxisValuesProperty, value); }
        }

        /// <summary>
        /// Gets and sets X-axis binding.
        /// </summary>
        [System.ComponentModel.Description("Gets and sets X-axis binding. This is a dependency property.")]
        [System.ComponentModel.DefaultValue(Axis3DBinding.Primary)]
        public ElvaRo.WPF.ChartingMVVM.Axes.Axis3DBinding XAxisBinding
        {
            // Reads the X binding from the dependency property store.
            get { return (ElvaRo.WPF.ChartingMVVM.Axes.Axis3DBinding)GetValue(XAxisBindingProperty); }
            // Setting this runs the X binding callback, which picks the axis again.
            set { SetValue(XAxisBindingProperty, value); }
        }

        /// <summary>
        /// Gets and sets Y-axis binding.
        /// </summary>
        [System.ComponentModel.Description("Gets and sets Y-axis binding. This is a dependency property.")]
        [System.ComponentModel.DefaultValue(Axis3DBinding.Primary)]
        public ElvaRo.WPF.ChartingMVVM.Axes.Axis3DBinding YAxisBinding
        {
            // Reads the Y binding from the dependency property store.
            get { return (ElvaRo.WPF.ChartingMVVM.Axes.Axis3DBinding)GetValue(YAxisBindingProperty); }
            // Setting this runs the Y binding callback.
            set { SetValue(YAxisBindingProperty, value); }
        }

        /// <summary>
        /// Gets and sets Z-axis binding.
        /// </summary>
        [System.ComponentModel.Description("Gets and sets Z-axis binding. This is a dependency property.")]
        [System.ComponentModel.DefaultValue(Axis3DBinding.Primary)]
        public ElvaRo.WPF.ChartingMVVM.Axes.Axis3DBinding ZAxisBinding
        {
            // Reads the Z binding from the dependency property store.
            get { return (ElvaRo.WPF.ChartingMVVM.Axes.Axis3DBinding)GetValue(ZAxisBindingProperty); }
            // Setting this runs the Z binding callback.
            set { SetValue(ZAxisBindingProperty, value); }
        }

        /// <summary>
        /// Mouse-ray direction, written by MoveTargetLocationByUser and ApplyWheelChangeOnTarget;
        /// it is not serialized.
        /// </summary>
        [NonSerialized()]
        Vector3 m_cNormalToIntersect;
        /// <summary>
        /// Plane through the target pixel position with its normal along the camera-to-target
        /// vector; it is rebuilt on each drag step.
        /// </summary>
        [NonSerialized()]
        Plane m_cPlaneOfIntersect;

        /// <summary>
        /// Constructor for Annotation3D.
        /// </summary>
        public Annotation3D()
        {
            // These values match the dependency property defaults. If m_chart is null here,
            // InitializeThis3D leaves the axes unset and Initialize picks them later.
            m_xAxisBinding = Axis3DBinding.Primary;
            m_yAxisBinding = Axis3DBinding.Primary;
            m_zAxisBinding = Axis3DBinding.Primary;
            InitializeThis3D();
        }

        /// <summary>
        /// Constructor for Annotation3D.
        /// </summary>
        /// <param name="owner"> The object that owns the annotation.</param>
        /// <param name="xAxis"> X-axis to bind the annotation to.</param>
        /// <param name="yAxis"> Y-axis to bind the annotation to.</param>
        /// <param name="zAxis"> Z-axis to bind the annotation to.</param>
        public Annotation3D(ElvaRo.WPF.ChartingMVVM.Views.View3D.View3D owner, ElvaRo.WPF.ChartingMVVM.Axes.Axis3DBinding xAxis, ElvaRo.WPF.ChartingMVVM.Axes.Axis3DBinding yAxis, ElvaRo.WPF.ChartingMVVM.Axes.Axis3DBinding zAxis)
            : base(owner)
        {
            // Fields are set before the dependency properties, so the binding callbacks see equal
            // values and return early.
            m_xAxisBinding = xAxis;
            m_yAxisBinding = yAxis;
            m_zAxisBinding = zAxis;

            // SetCurrentValue updates the value without replacing any binding on the property, so
            // data bindings set up later still work.
            this.SetCurrentValue(XAxisBindingProperty, m_xAxisBinding);
            this.SetCurrentValue(YAxisBindingProperty, m_yAxisBinding);
            this.SetCurrentValue(ZAxisBindingProperty, m_zAxisBinding);

            // Creates the location point and picks the axes from the owner passed in.
            InitializeThis3D();
        }

        /// <summary>
        /// Initializes constructors.
        /// </summary>
        void InitializeThis3D()
        {
            // The location point is created before the axes are picked; UpdateAxesFromOwner does
            // not depend on it.
            SetLocationAxisValues();
            UpdateAxesFromOwner();
        }
        /// <summary>
        /// The lifecycle method used by runtime when the object is no longer needed.
        /// </summary>
        /// <param name="disposing">Indicates whether the object was disposed by user code</param>
        protected override void Dispose(Boolean disposing)
        {
            // Native and disposable members are released only on an explicit dispose; the fields
            // are cleared in both paths.
            if (disposing)
            {
                Utilities.DisposeAndClear(ref m_cVertexArrayCrosshairs);

                if (m_locationAxisValues != null)
                {
                    m_locationAxisValues.Dispose();
                }
            }

            m_cVertexArrayCrosshairs = null;
            m_locationAxisValues = null;

            base.Dispose(disposing);
        }
        /// <summary>
        /// Creates a new instance of PointDoubleXYZ for the dependency property.
        /// </summary>
        void SetLocationAxisValues()
        {
            // A fresh point at (0,0,0) that has this annotation as its owner.
            m_locationAxisValues = new PointDoubleXYZ(this, 0.0f, 0.0f, 0.0f);
            // The field is stored before SetCurrentValue, so the change callback sees an equal
            // value and returns without another pass.
            this.SetCurrentValue(LocationAxisValuesProperty, m_locationAxisValues);
            return;
        }

        /// <summary>
        /// Sets up a new PointDoubleXYZ for the dependency property.
        /// </summary>
        /// <param name="valNew">The axis value coordinate of dependency property 'LocationAxisValues'.</param>
        void Set_LocationAxisValues(PointDoubleXYZ valNew)
        {
            // Only a different instance is disposed, so setting the same point again does not
            // dispose the live object.
            if (m_locationAxisValues != null && m_locationAxisValues != valNew)
            {
                m_locationAxisValues.Dispose();
            }

            m_locationAxisValues = valNew;

            // A non-null point is attached to this annotation; a null value is replaced by a new
            // zero point, so this path never leaves the field null.
            if (m_locationAxisValues != null)
            {
                m_locationAxisValues.Initialize(this);
                return;
            }

            SetLocationAxisValues();
        }

        /// <summary>
        /// Removes the annotation from the owner view's annotation list.
        /// </summary>
        internal override void RemoveMyself(ChartNode sender)
        {
            // Each link in the chain to the owner's annotation list is checked before the removal,
            // and nothing happens before initialization.
            if ((m_bIsInitialized) && (m_chart != null) && (m_chart.Chart != null) && (m_chart.Chart.m_view3D.m_listAnnotations != null))
            {
                m_chart.Chart.m_view3D.m_listAnnotations.Remove((Annotation3D)sender);
            }
        }
        /// <summary>
        /// Provides link from Axes obtained relative to associated View3D.
        /// </summary>
        protected virtual void UpdateAxesFromOwner()
        {
            // With no owner there are no axes to pick, and the axis fields keep their previous
            // references.
            if (m_chart == null)
            {
                return;
            }

            View3D view3D = m_chart as View3D;

            // Each of the three axes is chosen on its own, so mixed bindings such as a primary X
            // with a secondary Z are allowed.
            if (m_xAxisBinding == Axis3DBinding.Primary)
                m_XAxis = view3D.m_XAxisPrimary3D;
            else
                m_XAxis = view3D.m_XAxisSecondary3D;

            if (m_yAxisBinding == Axis3DBinding.Primary)
                m_YAxis = view3D.m_YAxisPrimary3D;
            else
                m_YAxis = view3D.m_YAxisSecondary3D;

            if (m_zAxisBinding == Axis3DBinding.Primary)
                m_ZAxis = view3D.m_ZAxisPrimary3D;
            else
                m_ZAxis = view3D.m_ZAxisSecondary3D;
        }

        /// <summary>
        /// Gets the owner view.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.Description("Owner view.")]
        public ElvaRo.WPF.ChartingMVVM.Views.View3D.View3D OwnerView
        {
            // Returns null when the owner is not a View3D.
            get { return (m_chart as ElvaRo.WPF.ChartingMVVM.Views.View3D.View3D); }
        }

        /// <summary>
        /// Moves the target of the annotation.
        /// </summary>
        protected override void MoveTargetLocationByUser(float x, float y, PointFloat vDownLocationFromTargetRenderCenter)
        {
            // In axis-value mode the drag works in pixel space: the target is converted to pixels,
            // moved to where the mouse ray meets a plane facing the camera, and converted back to
            // axis values.
            if (m_targetCoordSystem == AnnotationTargetCoordinates.AxisValues)
            {
                var view = (m_chart as View3D);
                if (CheckIfInvalidRefAndComplain(view)) return;

                // Target in model pixel space; each axis maps its value across the matching view
                // dimension (width, height or depth).
                float posX = m_XAxis.GetPixelPositionFromValue(m_pnTargetAxisValues.m_dX, view.m_dimensions.m_dWidth);
                float posY = m_YAxis.GetPixelPositionFromValue(m_pnTargetAxisValues.m_dY, view.m_dimensions.m_dHeight);
                float posZ = m_ZAxis.GetPixelPositionFromValue(m_pnTargetAxisValues.m_dZ, view.m_dimensions.m_dDepth);
                Vector3 curPos = new Vector3(posX, posY, posZ);

                view.UpdateMatrices();
                // Ray through the mouse position in model space, built from the view matrices.
                var mouseRay = view.GetModelMouseRay(new Vector2(x, y));
                view.UpdateMatrices();
                // Ray direction, normalized and scaled to 1.5 times the camera-to-target distance;
                // for a distance of 10 the vector gets a length of 15.
                m_cNormalToIntersect = new Vector3(mouseRay.Direction.X, mouseRay.Direction.Y, mouseRay.Direction.Z);
                float fDistance = Vector3.Distance(curPos, view.m_camera.m_vCamera);
                m_cNormalToIntersect.Normalize();
                m_cNormalToIntersect.X *= fDistance * 1.5f;
                m_cNormalToIntersect.Y *= fDistance * 1.5f;
                m_cNormalToIntersect.Z *= fDistance * 1.5f;

                // Vector from the camera to the target, used as the plane normal.
                var camToCrosshair = curPos - view.m_camera.m_vCamera;
                
                // The plane passes through the current target and is at right angles to the line
                // of sight, so dragging keeps the target at the same depth along that line.
                m_cPlaneOfIntersect = new Plane(curPos, camToCrosshair);
                
                Vector3 intersection;
                // If the ray does not meet the plane, for example when it runs parallel to it, the
                // target stays where it was.
                if (m_cPlaneOfIntersect.Intersects(ref mouseRay, out intersection))
                {
                    // The hit point is converted back to axis values along each axis, the reverse
                    // of the conversion above.
                    m_pnTargetAxisValues.m_dX = m_XAxis.GetValueFromPixelPos(intersection.X, view.m_dimensions.m_dWidth);
                    m_pnTargetAxisValues.m_dY = m_YAxis.GetValueFromPixelPos(intersection.Y, view.m_dimensions.m_dHeight);
                    m_pnTargetAxisValues.m_dZ = m_ZAxis.GetValueFromPixelPos(intersection.Z, view.m_dimensions.m_dDepth);
                    // Called once, after all three components have been written.
                    m_pnTargetAxisValues.SetParameters();
                }
            }
            else
            {
                // In screen-coordinate mode the target simply takes the mouse position.
                m_targetScreenCoord.m_dX = x;
                m_targetScreenCoord.m_dY = y;
                m_targetScreenCoord.SetParameters();
            }
        }

        /// <summary>
        /// Copies the location axis values when the location is given in axis values.
        /// </summary>
        protected override void HandleUserOverResizeNib()
        {
            // The base handling runs first; after it, for axis-value locations the axis values are
            // copied into m_locationScreenCoords.
            base.HandleUserOverResizeNib();
            if (m_locationCoordSystem == CoordinateSystem.AxisValues)
            {
                m_locationScreenCoords.m_dX = m_locationAxisValues.m_dX;
                m_locationScreenCoords.m_dY = m_locationAxisValues.m_dY;
                m_locationScreenCoords.m_dZ = m_locationAxisValues.m_dZ;
                // Applied once, after all three coordinates have been copied.
                m_locationScreenCoords.SetParameters();
            }
        }
        /// <summary>
        /// Store wheel state and applies it on the target.
        /// </summary>
        protected override void HandleWheelStateChanged(int change, UserInteractiveDeviceEventType eventType)
        {
            if (eventType == UserInteractiveDeviceEventType.WheelScrolled)
            {
                // Only the sign of change is used: a change of -120 gives -m_dWheelChangeStep, and
                // any change of zero or more gives +m_dWheelChangeStep. Other device events leave
                // the target alone.
                m_dWheelState = (change < 0) ? -m_dWheelChangeStep : m_dWheelChangeStep;
                ApplyWheelChangeOnTarget();
            }
        }

        /// <summary>
        /// Applies wheel change on target.
        /// </summary>
        protected override void ApplyWheelChangeOnTarget()
        {
            m_cNormalToIntersect.Normalize();

            // Requires a View3D owner; otherwise the method gives up before touching the target.
            var view = (m_chart as View3D);
            if (CheckIfInvalidRefAndComplain(view)) return;

            // Target position in pixels, which the wheel step is added to.
            float posX = m_XAxis.GetPixelPositionFromValue(m_pnTargetAxisValues.m_dX, view.m_dimensions.m_dWidth);
            float posY = m_YAxis.GetPixelPositionFromValue(m_pnTargetAxisValues.m_dY, view.m_dimensions.m_dHeight);
            float posZ = m_ZAxis.GetPixelPositionFromValue(m_pnTargetAxisValues.m_dZ, view.m_dimensions.m_dDepth);
            // Ray through the last stored mouse position, so the wheel pushes the target toward or
            // away from the camera along the cursor's line of sight.
            var mouseRay = view.GetModelMouseRay(new Vector2(m_iMouseX, m_iMouseY));

            // Unit ray direction; the step moves m_dWheelState pixel units along it. For a
            // direction of (0,0,1) and a state of 5, only posZ grows by 5.
            m_cNormalToIntersect = new Vector3(mouseRay.Direction.X, mouseRay.Direction.Y, mouseRay.Direction.Z);
            m_cNormalToIntersect.Normalize();
            float diffX = (float)(m_cNormalToIntersect.X * m_dWheelState);
            float diffY = (float)(m_cNormalToIntersect.Y * m_dWheelState);
            float diffZ = (float)(m_cNormalToIntersect.Z * m_dWheelState);

            // Each shifted pixel coordinate is converted back to an axis value on its own axis.
            m_pnTargetAxisValues.m_dX = m_XAxis.GetValueFromPixelPos(posX + diffX, view.m_dimensions.m_dWidth);
            m_pnTargetAxisValues.m_dY = m_YAxis.GetValueFromPixelPos(posY + diffY, view.m_dimensions.m_dHeight);
            m_pnTargetAxisValues.m_dZ = m_ZAxis.GetValueFromPixelPos(posZ + diffZ, view.m_dimensions.m_dDepth);
            m_pnTargetAxisValues.SetParameters();
            // Tells the parent that the target moved.
            MyParent_PropertiesInvalidated(this, this, 0, "");
        }
        /// <summary>
        /// Switches the location coordinate system to screen coordinates.
        /// </summary>
        protected override void AdjustLocationAxisValueByUser(int sweepPageIndex)
        {
            // Any user adjustment of the location switches the annotation to screen coordinates;
            // sweepPageIndex is not used here.
            m_locationCoordSystem = CoordinateSystem.ScreenCoordinates;
            this.SetCurrentValue(LocationCoordinateSystemProperty, m_locationCoordSystem);
            return;
        }
        /// <summary>
        /// Resets the wheel state to zero.
        /// </summary>
        protected override void ResetWheelState() { m_dWheelState = 0.0; }

        /// <summary>
        /// Updates the model markers for this crosshair.
        /// </summary>
        internal override void UpdateDrawData()
        {
            // Builds three line segments through the target pixel position, each running from the
            // minimum to the maximum of one axis, so the crosshair spans the whole axis ranges.
            View3D view = (m_chart as View3D);
            float posX = m_XAxis.GetPixelPositionFromValue(m_pnTargetAxisValues.m_dX, view.m_dimensions.m_dWidth);
            float posY = m_YAxis.GetPixelPositionFromValue(m_pnTargetAxisValues.m_dY, view.m_dimensions.m_dHeight);
            float posZ = m_ZAxis.GetPixelPositionFromValue(m_pnTargetAxisValues.m_dZ, view.m_dimensions.m_dDepth);

            // Axis range ends in pixels; these are the end points of the segments.
            float xMinimum = m_XAxis.GetPixelPositionFromValue(m_XAxis.m_dMinimum, view.m_dimensions.m_dWidth);
            float xMaximum = m_XAxis.GetPixelPositionFromValue(m_XAxis.m_dMaximum, view.m_dimensions.m_dWidth);
            float yMinimum = m_YAxis.GetPixelPositionFromValue(m_YAxis.m_dMinimum, view.m_dimensions.m_dHeight);
            float yMaximum = m_YAxis.GetPixelPositionFromValue(m_YAxis.m_dMaximum, view.m_dimensions.m_dHeight);
            float zMinimum = m_ZAxis.GetPixelPositionFromValue(m_ZAxis.m_dMinimum, view.m_dimensions.m_dDepth);
            float zMaximum = m_ZAxis.GetPixelPositionFromValue(m_ZAxis.m_dMaximum, view.m_dimensions.m_dDepth);

            // Pairs of vertices: indices 0 and 1 form the X line at (posY,posZ), 2 and 3 the Y
            // line, and 4 and 5 the Z line.
            Vector3[] cVerticesCrosshair = new Vector3[6] {
                 new Vector3(xMinimum, posY, posZ),
                 new Vector3(xMaximum, posY, posZ),
                 new Vector3(posX, yMinimum, posZ),
                 new Vector3(posX, yMaximum, posZ),
                 new Vector3(posX, posY, zMinimum),
                 new Vector3(posX, posY, zMaximum)
            };

            // The previous line array is released before a new one is created, so each rebuild
            // does not leak the last one.
            if(m_cVertexArrayCrosshairs != null) { Utilities.DisposeAndClear(ref m_cVertexArrayCrosshairs); }

            // Line width, pattern, scale, anti-aliasing and blur all come from the target
            // crosshair line style, with the default packed color.
            m_cVertexArrayCrosshairs = view.m_renderContext.m_rd.CreateLineArray(
                cVerticesCrosshair,
                true,
                (float)m_lineStyleTargetCrosshair.m_dWidth,
                PackedColor.Default,
                (linePattern)m_lineStyleTargetCrosshair.m_enumPattern,
                m_lineStyleTargetCrosshair.m_iPatternScale,
                (antiAliasingQuality)m_lineStyleTargetCrosshair.m_enumAntiAliasing, m_lineStyleTargetCrosshair.m_dtlBlur, m_lineStyleTargetCrosshair.m_dtlBlurFade);
        }
        /// <summary>
        /// Gets the absolute target render location.
        /// </summary>
        /// <returns>The location in client window coordinates else 0,0.</returns>
        internal override PointFloat GetAbsoluteTargetRenderLocationInWindow(double vDownDistX, double vDownDistY, int sweepPageIndex = 0)
        {
            // An axis-value target is converted to pixels and projected to window coordinates;
            // with no owner the result is (0,0).
            if (m_targetCoordSystem == AnnotationTargetCoordinates.AxisValues)
            {
                if (m_chart == null) return new PointFloat(0, 0);

                View3D view = m_chart as View3D;
                float posX = m_XAxis.GetPixelPositionFromValue(m_pnTargetAxisValues.m_dX, view.m_dimensions.m_dWidth);
                float posY = m_YAxis.GetPixelPositionFromValue(m_pnTargetAxisValues.m_dY, view.m_dimensions.m_dHeight);
                float posZ = m_ZAxis.GetPixelPositionFromValue(m_pnTargetAxisValues.m_dZ, view.m_dimensions.m_dDepth);
                var vec = view.Get3DTo2DCoordinates(new Vector3(posX, posY, posZ), false);
                return new PointFloat(vec.X, vec.Y);
            }

            // A screen-coordinate target is returned as stored; the vDownDist arguments are not
            // used.
            return new PointFloat((float)m_targetScreenCoord.m_dX, (float)m_targetScreenCoord.m_dY);
        }
        /// <summary>
        /// Gets the absolute location render location.
        /// </summary>
        /// <returns>The location in client window coordinates else 0,0.</returns>
        internal override PointFloat GetAbsoluteLocationRenderLocationInWindow(double vDownDistX, double vDownDistY, int sweepPageIndex = 0)
        {
            // Starts at (0,0); this value is returned for any coordinate system not handled below,
            // and for axis values when the owner is not a View3DBase.
            PointFloat offsetOrigin = new PointFloat(0, 0);

            if (m_chart == null) return new PointFloat();

            if (m_locationCoordSystem == CoordinateSystem.AxisValues)
            {
                if (m_chart is View3DBase)
                {
                    View3DBase view = m_chart as View3DBase;
                    // The location is projected like the target, but it uses the location point
                    // instead of the target values.
                    float posX = m_XAxis.GetPixelPositionFromValue(m_locationAxisValues.X, view.m_dimensions.m_dWidth);
                    float posY = m_YAxis.GetPixelPositionFromValue(m_locationAxisValues.Y, view.m_dimensions.m_dHeight);
                    float posZ = m_ZAxis.GetPixelPositionFromValue(m_locationAxisValues.Z, view.m_dimensions.m_dDepth);
                    Vector2 vec = view.Get3DTo2DCoordinates(new Vector3(posX, posY, posZ), false);
                    // Caches the projected position in m_pnLocationScreenCoords before returning.
                    m_pnLocationScreenCoords.m_dX = vec.X;
                    m_pnLocationScreenCoords.m_dY = vec.Y;
                    return new PointFloat(vec.X, vec.Y);
                }
            }
            else if (m_locationCoordSystem == CoordinateSystem.ScreenCoordinates)
            {
                offsetOrigin.X = (float)m_pnLocationScreenCoords.m_dX;
                offsetOrigin.Y = (float)m_pnLocationScreenCoords.m_dY;
            }
            else if (m_locationCoordSystem == CoordinateSystem.RelativeCoordinatesToTarget)
            {
                // Relative mode adds the offset to the projected target. For a target at (200,150)
                // and an offset of (10,-20), the result is (210,130).
                offsetOrigin = GetAbsoluteTargetRenderLocationInWindow(-1, -1);
                offsetOrigin.X += (float)m_pnLocationRelativeOffset.X;
                offsetOrigin.Y += (float)m_pnLocationRelativeOffset.Y;
            }

            return offsetOrigin;
        }
        /// <summary>
        /// Invokes handlers of LocationAxisValuesChangedByUser.
        /// </summary>
        /// <param name="cancelRendering">Reference to the variable that indicates if rendering should be cancelled.</param>
        internal override void InvokeLocationAxisValuesChangedByUser(ref bool cancelRendering)
        {
            // With no subscribers, cancelRendering is left as it was.
            if (m_eventLocationAxisValuesChangedByUser == null)
            {
                return;
            }

            LocationAxisValuesChangedByUser3DEventArgs e = new LocationAxisValuesChangedByUser3DEventArgs();
            e.Annotation = this;
            // The current flag is passed in so handlers can read it and change it; their final
            // value is copied back through the ref parameter.
            e.CancelRendering = cancelRendering;
            // Handlers get the location axis values as they are at the time of the call.
            e.XValue = m_locationAxisValues.X;
            e.YValue = m_locationAxisValues.Y;
            e.ZValue = m_locationAxisValues.Z;
            m_eventLocationAxisValuesChangedByUser(this, e);
            cancelRendering = e.CancelRendering;
        }
        /// <summary>
        /// Frees the crosshair draw data.
        /// </summary>
        internal override void FreeDrawData(DrawDataKind kind = DrawDataKind.All)
        {
            // The crosshair line array is freed here, and the base class frees the rest of the
            // draw data.
            if (m_cVertexArrayCrosshairs != null)
            {
                Utilities.DisposeAndClear(ref m_cVertexArrayCrosshairs);
            }

            base.FreeDrawData(kind);
        }
        /// <summary>
        /// Calls the parent chart object of this property to be updated.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="currentId">The unique id of the data to be rendered.</param>
        internal override void MyParent_PropertiesInvalidated(object sender, object sender2, uint currentId, string propertyId)
        {
            // When the crosshair line style changes, the line array is dropped so that the next
            // UpdateDrawData rebuilds it with the new style.
            if (sender == m_lineStyleTargetCrosshair)
            {
                Utilities.DisposeAndClear(ref m_cVertexArrayCrosshairs);
            }

            // Forwards to the base with this annotation as the sender, in place of the line style
            // object.
            base.MyParent_PropertiesInvalidated(this, sender2, currentId, propertyId);
        }
        /// <summary>
        /// Initializes property if its not done yet.
        /// </summary>
        internal override bool Initialize(LanneRen_DirectX.IChartNodeInt parentIn)
        {
            // The first dirty flag is set if the array exists; otherwise a new two-element array
            // is created, whose flags start as false.
            bool initialized = base.Initialize(parentIn);
            if (initialized)
            {
                if (m_ListDirtyIdsTemp != null)
                {
                    m_ListDirtyIdsTemp[0] = true;
                }
                else
                {
                    m_ListDirtyIdsTemp = new bool[2];
                }
            }

            // Runs whether or not base initialization reported success, so the axes are picked
            // again once an owner has been attached.
            UpdateAxesFromOwner();
            return initialized;
        }
    }
}
