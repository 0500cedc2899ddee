/*
 * Places a 3D chart annotation and its target by axis values, converting between axis values, 3D
 * world coordinates and 2D screen pixels through the owning view's X, Y and Z axes. The three axis
 * bindings choose primary or secondary axes, and UpdateAxesFromOwner resolves them against the
 * parent view, so the cached axis fields are only usable once a parent is set. Dragging casts a
 * pick ray from the camera onto a plane through the current target that faces the camera, then
 * maps the hit point back to axis values; wheel scrolling pushes the target along the pick ray by
 * a fixed step. The target crosshair is three axis-spanning line segments cached as draw data,
 * which is released when its line style changes, on FreeDrawData and on dispose. The label
 * location resolves to screen pixels from axis values, from stored screen coordinates, or as an
 * offset from the target.
 */
namespace ElvaRo.WPF.Charting.Annotations
{
    using ElvaRo.RenderingDefinitions;
    using ElvaRo.WPF.Charting;
    using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
    using ElvaRo.WPF.Charting.Axes;
    using ElvaRo.WPF.Charting.Views.View3D;
    using SharpDX;
    using System;
    using System.ComponentModel;
    using System.Linq;

    /// <summary>
    /// Annotation for 3D views.
    /// </summary>
    [Serializable]
    [Description("Annotation for 3D views.")]
    public class Annotation3D : Annotation3DBase
    {
        // Fields that this class reads and writes and that none of its files declared.
        internal double m_dWheelState;
        /// <summary>
        /// Created with two entries the first time SetNewParent succeeds; on later successful
        /// reparenting only entry 0 is set to true. This class does not otherwise read it.
        /// </summary>
        internal bool[] m_invalidProperties;

        /// <summary>
        /// Owned by this annotation: it is parented to it, disposed when replaced and on dispose.
        /// SetLocationAxisValues never leaves it null.
        /// </summary>
        internal PointDoubleXYZ m_locationAxisValues;
        // The location when the user grabbed the resize nib.
        internal PointDoubleXYZ m_pnLocationAxisValueDownByUser = new PointDoubleXYZ(null, 0, 0, 0);
        /// <summary>
        /// Read by UpdateAxesFromOwner and the binding setters to pick the view's primary or
        /// secondary axis for each dimension.
        /// </summary>
        internal Axis3DBinding m_xAxisBinding;
        internal Axis3DBinding m_yAxisBinding;
        internal Axis3DBinding m_zAxisBinding;
        /// <summary>
        /// Not serialized, so after deserialization the axis references stay null until
        /// UpdateAxesFromOwner runs with a parent set.
        /// </summary>
        [NonSerialized]
        internal AxisX3D xAxis;
        [NonSerialized]
        internal AxisY3D yAxis;
        [NonSerialized]
        internal AxisZ3D zAxis;


        /// <summary>
        /// The delegate to use for handlers that receive the LocationAxisValuesChangedByUser event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the LocationAxisValuesChangedByUser event.")]
        public delegate void LocationAxisValuesChangedByUserEventHandler(object sender, LocationAxisValuesChangedByUser3DEventArgs e);

        /// <summary>
        /// Location axis value coordinates have been changed by user.
        /// </summary>
        [Description("Location axis value coordinates have been changed by user.")]
        [field: NonSerialized]
        public event LocationAxisValuesChangedByUserEventHandler LocationAxisValuesChangedByUser;


        /// <summary>
        /// Last pick ray direction: a drag stores it scaled by 1.5 times the camera-to-target
        /// distance, and a wheel step recomputes it as a unit vector.
        /// </summary>
        [NonSerialized]
        private Vector3 m_vTargetRayDirection;
        /// <summary>
        /// Plane through the target's previous world position whose normal runs from the camera to
        /// that position; rebuilt on every drag step.
        /// </summary>
        [NonSerialized]
        private Plane m_planeTarget;


        /// <summary>
        /// Binds all three axes to primary. Initialize resolves the axes only if a parent is
        /// already set; otherwise they stay null until SetNewParent.
        /// </summary>
        public Annotation3D()
        {
            this.m_xAxisBinding = Axis3DBinding.Primary;
            this.m_yAxisBinding = Axis3DBinding.Primary;
            this.m_zAxisBinding = Axis3DBinding.Primary;

            this.Initialize();
        }

        /// <summary>
        /// The bindings are stored before Initialize so that UpdateAxesFromOwner picks the
        /// requested axes from the owner.
        /// </summary>
        public Annotation3D(View3D owner, Axis3DBinding xAxis, Axis3DBinding yAxis, Axis3DBinding zAxis)
            : base(owner)
        {
            this.m_xAxisBinding = xAxis;
            this.m_yAxisBinding = yAxis;
            this.m_zAxisBinding = zAxis;

            this.Initialize();
        }

        private void Initialize()
        {
            // The location point is created first, then the axes are resolved.
            this.CreateLocationAxisValues();
            UpdateAxesFromOwner();
        }

        /// <summary>
        /// Draw data and the location point are disposed only when disposing is true, but both
        /// fields are cleared in either case before the base dispose runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_ddTargetProjection);

                if (this.m_locationAxisValues != null)
                {
                    this.m_locationAxisValues.Dispose();
                }
            }

            this.m_ddTargetProjection = null;
            this.m_locationAxisValues = null;

            base.Dispose(disposing);
        }


        private void CreateLocationAxisValues()
        {
            this.m_locationAxisValues = new PointDoubleXYZ(this, 0, 0, 0);
        }
        /// <summary>
        /// Disposes the old point unless the same instance is passed again, then adopts and
        /// reparents the new one. A null value is replaced by a fresh point at (0, 0, 0), so the
        /// getter never returns null afterwards.
        /// </summary>
        private void SetLocationAxisValues(PointDoubleXYZ value)
        {
            if (this.m_locationAxisValues != null && this.m_locationAxisValues != value)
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
        /// When the annotation is marked to be disposed by its owner and the chart's 3D annotation
        /// list exists, the sender is removed from that list; sender is cast to Annotation3D, so it
        /// must be one.
        /// </summary>
        internal override void rbriy(ChartNode sender)
        {

            // Automatically remove from owner?
            if (this.m_bIsDisposedByOwner && this.m_Parent != null && this.m_Parent.Chart != null && this.m_Parent.Chart.m_view3D.m_listAnnotations != null)
            {
                this.m_Parent.Chart.m_view3D.m_listAnnotations.Remove((Annotation3D)sender);
            }
        }

        /// <summary>
        /// Any binding other than Primary maps to the secondary axis. The parent is taken as View3D
        /// through an "as" cast.
        /// </summary>
        protected internal virtual void UpdateAxesFromOwner()
        {
            if (this.m_Parent == null)
                return;

            View3D view = this.m_Parent as View3D;

            if (m_xAxisBinding == Axis3DBinding.Primary)
                xAxis = view.m_XAxisPrimary3D;
            else
                xAxis = view.m_XAxisSecondary3D;

            if (m_yAxisBinding == Axis3DBinding.Primary)
                yAxis = view.m_YAxisPrimary3D;
            else
                yAxis = view.m_YAxisSecondary3D;

            if (m_zAxisBinding == Axis3DBinding.Primary)
                zAxis = view.m_ZAxisPrimary3D;
            else
                zAxis = view.m_ZAxisSecondary3D;

        }

        /// <summary>
        /// Returns null when the parent is missing or is not a View3D.
        /// </summary>
        [Browsable(false)]
        [Description("Owner view.")]
        public View3D OwnerView
        {
            get
            {
                return this.m_Parent as View3D;
            }
        }

        /// <summary>
        /// In axis-value mode the target's axis values become world coordinates, a pick ray is cast
        /// through the pointer position (x, y), and the ray's hit on the camera-facing plane
        /// through the old position becomes the new axis values. The target therefore slides in a
        /// plane perpendicular to the camera-to-target line. In screen mode x and y are stored as
        /// pixels; the down-location argument is not used.
        /// </summary>
        protected override void MoveTargetLocationByUser(float x, float y, ElvaRo.WPF.Charting.PointFloat vDownLocationFromTargetRenderCenter)
        {
            if (m_targetCoordSystem == AnnotationTargetCoordinates.AxisValues)
            {
                View3D view = this.m_Parent as View3D;
                // Stops here without moving the target when CheckIfInvalidRefAndComplain reports
                // the view.
                if (CheckIfInvalidRefAndComplain(view))
                    return;

                // Get prev 3d screen coords of target
                float prevX = (float)xAxis.ValueToCoordinate(m_pnTargetAxisValues.m_dX, view.m_dimensions.m_dWidth);
                float prevY = (float)yAxis.ValueToCoordinate(m_pnTargetAxisValues.m_dY, view.m_dimensions.m_dHeight);
                float prevZ = (float)zAxis.ValueToCoordinate(m_pnTargetAxisValues.m_dZ, view.m_dimensions.m_dDepth);

                Vector3 prevScreenPos = new Vector3(prevX, prevY, prevZ);

                // Ray from camera to the point in the view frustum [to do this, set view rect first]
                view.CalcCameraProjectionScaling();
                Ray camView = view.CreatePickRay(new Vector2(x, y));

                // same Ray with reset view rect so that hit point can be returned using screen coordinates that can be used in 3d models
                view.CalcCameraProjectionScaling();

                // The direction is normalized and scaled to 1.5 times the camera-to-target
                // distance; for a distance of 10 the stored vector is 15 long. The intersection
                // below uses the ray itself, not this vector.
                m_vTargetRayDirection = new Vector3(camView.Direction.X, camView.Direction.Y, camView.Direction.Z);

                // Distance to the position which we want to map 3d screen position when moving point 
                float distance = Vector3.Distance(prevScreenPos, view.m_camera.cameraLocation);

                m_vTargetRayDirection.Normalize();
                m_vTargetRayDirection.X *= distance * 1.5f;
                m_vTargetRayDirection.Y *= distance * 1.5f;
                m_vTargetRayDirection.Z *= distance * 1.5f;

                Vector3 eyeTargetPlane = prevScreenPos - view.m_camera.cameraLocation;
                // SharpDX Plane(point, normal): the plane contains the old target position and
                // faces the camera.
                m_planeTarget = new Plane(prevScreenPos, eyeTargetPlane);

                Vector3 crosshairHit;
                // When the ray does not hit the plane, for example when it runs parallel to it,
                // the target keeps its previous axis values.
                if (m_planeTarget.Intersects(ref camView, out crosshairHit))
                {
                    m_pnTargetAxisValues.m_dX = xAxis.CoordinateToValue(crosshairHit.X, view.m_dimensions.m_dWidth);
                    m_pnTargetAxisValues.m_dY = yAxis.CoordinateToValue(crosshairHit.Y, view.m_dimensions.m_dHeight);
                    m_pnTargetAxisValues.m_dZ = zAxis.CoordinateToValue(crosshairHit.Z, view.m_dimensions.m_dDepth);
                }
            }
            else
            {
                // Screen-coordinate targets follow the pointer pixel directly.
                m_targetScreenCoord.m_dX = x;
                m_targetScreenCoord.m_dY = y;
            }
        }

        /// <summary>
        /// After the base handling, and only for axis-value locations, the current location is
        /// copied component by component as the reference point for the user's resize.
        /// </summary>
        protected override void HandleUserOverResizeNib()
        {
            base.HandleUserOverResizeNib();

            if (m_locationCoordSystem == CoordinateSystem.AxisValues)
            {
                m_pnLocationAxisValueDownByUser.m_dX = m_locationAxisValues.m_dX;
                m_pnLocationAxisValueDownByUser.m_dY = m_locationAxisValues.m_dY;
                m_pnLocationAxisValueDownByUser.m_dZ = m_locationAxisValues.m_dZ;
            }
        }

        /// <summary>
        /// Only wheel scroll events count. The wheel state is set, not accumulated, to plus or
        /// minus the step by the sign of the change, and a zero change counts as positive; a change
        /// of -120 with a step of 5 gives -5.
        /// </summary>
        protected override void HandleWheelStateChanged(int change, UserInteractiveDeviceEventType eventType)
        {
            if (eventType == UserInteractiveDeviceEventType.WheelScrolled)
            {
                this.m_dWheelState = change < 0 ? -this.m_dWheelChangeStep : this.m_dWheelChangeStep;
                ApplyWheelChangeOnTarget();
            }
        }

        /// <summary>
        /// Moves the target along the pick ray through the last pointer position by the wheel state
        /// in world units. For example, with a ray direction of (0, 0, 1), a state of -5 and a
        /// previous world Z of 40, the new Z is 35, converted back to an axis value. The target
        /// coordinate system is not checked here.
        /// </summary>
        protected override void ApplyWheelChangeOnTarget()
        {
            // Move to dir direction
            this.m_vTargetRayDirection.Normalize();

            View3D view = this.m_Parent as View3D;
            if (CheckIfInvalidRefAndComplain(view))
                return;

            // Get prev 3d screen coords of target
            float prevX = (float)xAxis.ValueToCoordinate(m_pnTargetAxisValues.m_dX, view.m_dimensions.m_dWidth);
            float prevY = (float)yAxis.ValueToCoordinate(m_pnTargetAxisValues.m_dY, view.m_dimensions.m_dHeight);
            float prevZ = (float)zAxis.ValueToCoordinate(m_pnTargetAxisValues.m_dZ, view.m_dimensions.m_dDepth);

            // Ray from camera to the point in the view frustum [to do this, set view rect first]
            Ray camView = view.CreatePickRay(new Vector2(m_iMouseX, m_iMouseY));

            m_vTargetRayDirection = new Vector3(camView.Direction.X, camView.Direction.Y, camView.Direction.Z);

            m_vTargetRayDirection.Normalize();

            // Compute move in world space
            float worldMoveX = (float)(m_vTargetRayDirection.X * this.m_dWheelState);
            float worldMoveY = (float)(m_vTargetRayDirection.Y * this.m_dWheelState);
            float worldMoveZ = (float)(m_vTargetRayDirection.Z * this.m_dWheelState);

            // Compute final value in axis values
            m_pnTargetAxisValues.m_dX = xAxis.CoordinateToValue(prevX + worldMoveX, view.m_dimensions.m_dWidth);
            m_pnTargetAxisValues.m_dY = yAxis.CoordinateToValue(prevY + worldMoveY, view.m_dimensions.m_dHeight);
            m_pnTargetAxisValues.m_dZ = zAxis.CoordinateToValue(prevZ + worldMoveZ, view.m_dimensions.m_dDepth);

            // Request render
            OnPropertyChanged(this, this, 0U, "");
        }

        /// <summary>
        /// Any user adjustment switches the location to screen coordinates; the page index is
        /// ignored. GetLocationCoordinate keeps the last projected screen position in
        /// m_pnLocationScreenCoords, so the label stays where it was drawn.
        /// </summary>
        protected override void AdjustLocationAxisValueByUser(int sweepPageIndex)
        {
            m_locationCoordSystem = CoordinateSystem.ScreenCoordinates;
        }

        /// <summary>
        /// Clears the wheel step so that ApplyWheelChangeOnTarget moves nothing until the next
        /// scroll.
        /// </summary>
        protected override void ResetWheelState()
        {
            this.m_dWheelState = 0.0;
        }


        /// <summary>
        /// Builds six points forming three segments through the target's world position, each
        /// spanning one axis from its minimum to its maximum. The view is taken from the parent
        /// without a null check, so a parent must be set.
        /// </summary>
        internal override void CreateTargetCrosshairDrawData()
        {
            View3D view = this.m_Parent as View3D;

            // Get prev 3d screen coords of target
            float prevX = (float)xAxis.ValueToCoordinate(m_pnTargetAxisValues.m_dX, view.m_dimensions.m_dWidth);
            float prevY = (float)yAxis.ValueToCoordinate(m_pnTargetAxisValues.m_dY, view.m_dimensions.m_dHeight);
            float prevZ = (float)zAxis.ValueToCoordinate(m_pnTargetAxisValues.m_dZ, view.m_dimensions.m_dDepth);

            float limitXMin = (float)xAxis.ValueToCoordinate(xAxis.m_dMinimum, view.m_dimensions.m_dWidth);
            float limitXMax = (float)xAxis.ValueToCoordinate(xAxis.m_dMaximum, view.m_dimensions.m_dWidth);
            float limitYMin = (float)yAxis.ValueToCoordinate(yAxis.m_dMinimum, view.m_dimensions.m_dHeight);
            float limitYMax = (float)yAxis.ValueToCoordinate(yAxis.m_dMaximum, view.m_dimensions.m_dHeight);
            float limitZMin = (float)zAxis.ValueToCoordinate(zAxis.m_dMinimum, view.m_dimensions.m_dDepth);
            float limitZMax = (float)zAxis.ValueToCoordinate(zAxis.m_dMaximum, view.m_dimensions.m_dDepth);

            // 3 lines on target pos
            Vector3[] posLines = new Vector3[]
            {
                new Vector3(limitXMin, prevY, prevZ),
                new Vector3(limitXMax, prevY, prevZ),
                new Vector3(prevX, limitYMin, prevZ),
                new Vector3(prevX, limitYMax, prevZ),
                new Vector3(prevX, prevY, limitZMin),
                new Vector3(prevX, prevY, limitZMax)
            };

            // Any previous crosshair draw data is released before it is replaced.
            if (this.m_ddTargetProjection != null)
                ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_ddTargetProjection);

            this.m_ddTargetProjection = view.m_Chart.m_rd.MakeLineDrawData3D(posLines, true,
                (float)m_lineStyleTargetCrosshair.m_dWidth, ElvaRo.RenderingDefinitions.LineOptimization.Hairline, m_lineStyleTargetCrosshair.m_enumPattern.ToRenderingType(),
                m_lineStyleTargetCrosshair.m_iPatternScale, m_lineStyleTargetCrosshair.m_enumAntiAliasing.ToRenderingType(),
                m_lineStyleTargetCrosshair.m_color, m_lineStyleTargetCrosshair.m_dashStyle);
        }


        /// <summary>
        /// The x, y and page arguments are ignored. Axis-value targets are projected from world
        /// coordinates to screen pixels; without a parent the result is (0, 0).
        /// </summary>
        internal override PointFloat GetTargetCoordinate(double x, double y, int iPageIndex = 0)
        {

            if (m_targetCoordSystem == AnnotationTargetCoordinates.AxisValues)
            {
                if (this.m_Parent == null)
                    return new PointFloat(0, 0);

                View3D view = this.m_Parent as View3D;

                // Get prev 3d screen coords of target
                float prevX = (float)xAxis.ValueToCoordinate(m_pnTargetAxisValues.m_dX, view.m_dimensions.m_dWidth);
                float prevY = (float)yAxis.ValueToCoordinate(m_pnTargetAxisValues.m_dY, view.m_dimensions.m_dHeight);
                float prevZ = (float)zAxis.ValueToCoordinate(m_pnTargetAxisValues.m_dZ, view.m_dimensions.m_dDepth);

                Vector2 screenCoords = view.Convert3DWorldCoordToScreenCoordVector(new Vector3(prevX, prevY, prevZ), false);

                return new PointFloat(screenCoords.X, screenCoords.Y);
            }
            else
                return new PointFloat((float)m_targetScreenCoord.m_dX, (float)m_targetScreenCoord.m_dY);
        }

        /// <summary>
        /// Resolves the label location to screen pixels according to the location coordinate
        /// system. It returns (0, 0) without a parent, for an axis-value location whose parent is
        /// not a View3DBase, and for any other coordinate system.
        /// </summary>
        internal override PointFloat GetLocationCoordinate(double x, double y, int iPageIndex = 0)
        {
            PointFloat pntLocationScreenCoord;
            pntLocationScreenCoord.X = 0;
            pntLocationScreenCoord.Y = 0;

            if (this.m_Parent == null)
            {
                PointFloat pntFail = new PointFloat();
                return pntFail;
            }

            // Convert from axis values to screen pixels
            if (this.m_locationCoordSystem == CoordinateSystem.AxisValues)
            {
                if (this.m_Parent is View3DBase)
                {
                    View3DBase view = this.m_Parent as View3DBase;

                    float x1 = (float)xAxis.ValueToCoordinate(this.m_locationAxisValues.X, view.m_dimensions.m_dWidth);
                    float y1 = (float)yAxis.ValueToCoordinate(this.m_locationAxisValues.Y, view.m_dimensions.m_dHeight);
                    float z1 = (float)zAxis.ValueToCoordinate(this.m_locationAxisValues.Z, view.m_dimensions.m_dDepth);

                    Vector2 screenCoords = view.Convert3DWorldCoordToScreenCoordVector(new Vector3(x1, y1, z1), false);

                    // The projected pixels are cached so that a later switch to screen coordinates
                    // keeps the same position.
                    m_pnLocationScreenCoords.m_dX = screenCoords.X;
                    m_pnLocationScreenCoords.m_dY = screenCoords.Y;

                    return new PointFloat(screenCoords.X, screenCoords.Y);
                }
            }
            else if (this.m_locationCoordSystem == CoordinateSystem.ScreenCoordinates)
            {
                pntLocationScreenCoord.X = (float)m_pnLocationScreenCoords.m_dX;
                pntLocationScreenCoord.Y = (float)m_pnLocationScreenCoords.m_dY;
            }
            else if (this.m_locationCoordSystem == CoordinateSystem.RelativeCoordinatesToTarget)
            {
                // Target pixels plus the relative offset; a target at (200, 150) with an offset of
                // (10, -20) gives (210, 130).
                pntLocationScreenCoord = GetTargetCoordinate(-1, -1);

                pntLocationScreenCoord.X += (float)m_pnLocationRelativeOffset.X;
                pntLocationScreenCoord.Y += (float)m_pnLocationRelativeOffset.Y;
            }

            return pntLocationScreenCoord;
        }


        /// <summary>
        /// Handlers see the current location axis values and may set CancelRendering, which is
        /// passed back through the ref argument. With no subscribers the flag is left unchanged.
        /// </summary>
        internal override void RaiseLocationAxisValuesChangedByUserEvent(ref bool cancelRendering)
        {
            if (LocationAxisValuesChangedByUser != null)
            {
                LocationAxisValuesChangedByUser3DEventArgs eHandler = new LocationAxisValuesChangedByUser3DEventArgs();
                eHandler.Annotation = this;
                eHandler.CancelRendering = cancelRendering;
                eHandler.XValue = m_locationAxisValues.X;
                eHandler.YValue = m_locationAxisValues.Y;
                eHandler.ZValue = m_locationAxisValues.Z;

                LocationAxisValuesChangedByUser(this, eHandler);
                cancelRendering = eHandler.CancelRendering;
            }
        }


        /// <summary>
        /// Drops the cached crosshair so it is rebuilt on the next CreateTargetCrosshairDrawData,
        /// then lets the base free its own draw data.
        /// </summary>
        internal override void FreeDrawData(ElvaRo.Common.InternalEnums.FreeDrawDataReason reason = ElvaRo.Common.InternalEnums.FreeDrawDataReason.None)
        {
            if (m_ddTargetProjection != null)
            {
                ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_ddTargetProjection);
            }

            base.FreeDrawData(reason);
        }

        /// <summary>
        /// A change in the crosshair line style drops the cached crosshair so it is rebuilt with
        /// the new style. The base always receives this annotation as the sender, whatever the
        /// original sender was.
        /// </summary>
        internal override void OnPropertyChanged(object sender, object nestedChild, uint flagsProperty, string nameOfProperty)
        {
            if (sender == this.m_lineStyleTargetCrosshair)
            {
                ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_ddTargetProjection);
            }

            base.OnPropertyChanged(this, nestedChild, flagsProperty, nameOfProperty);
        }

        /// <summary>
        /// The axes are refreshed after every reparenting call, even when the base returns false.
        /// </summary>
        internal override bool SetNewParent(IChartNodeInt owner)
        {
            bool fRet = base.SetNewParent(owner);

            if (fRet)
            {
                if (this.m_invalidProperties != null)
                {
                    this.m_invalidProperties[0] = true;
                }
                else
                {
                    this.m_invalidProperties = new bool[2];
                }
            }

            // Update axises
            UpdateAxesFromOwner();

            return fRet;
        }

        /// <summary>
        /// The setter adopts and reparents the new point, or creates a zero point for null, then
        /// raises a property change with flag 0.
        /// </summary>
        [Description("Location as axis values.")]
        public PointDoubleXYZ LocationAxisValues
        {
            get
            {
                return this.m_locationAxisValues;
            }

            set
            {
                SetLocationAxisValues(value);
                OnPropertyChanged(this, this, 0U, "");
            }
        }


        /// <summary>
        /// Each binding setter re-resolves only its own axis, and only when the parent is a View3D;
        /// otherwise the binding takes effect at the next UpdateAxesFromOwner. Each setter then
        /// raises a property change with its own flag value.
        /// </summary>
        [Description("X-axis binding.")]
        [DefaultValue(Axis3DBinding.Primary)]
        public Axis3DBinding XAxisBinding
        {
            get
            {
                return this.m_xAxisBinding;
            }
            set
            {
                this.m_xAxisBinding = value;

                View3D view = this.m_Parent as View3D;
                if (view != null)
                {
                    if (m_xAxisBinding == Axis3DBinding.Primary)
                        xAxis = view.m_XAxisPrimary3D;
                    else
                        xAxis = view.m_XAxisSecondary3D;
                }

                OnPropertyChanged(this, this, 96U, "");
            }
        }

        [Description("Y-axis binding.")]
        [DefaultValue(Axis3DBinding.Primary)]
        public Axis3DBinding YAxisBinding
        {
            get
            {
                return this.m_yAxisBinding;
            }
            set
            {
                this.m_yAxisBinding = value;

                View3D view = this.m_Parent as View3D;
                if (view != null)
                {
                    if (m_yAxisBinding == Axis3DBinding.Primary)
                        yAxis = view.m_YAxisPrimary3D;
                    else
                        yAxis = view.m_YAxisSecondary3D;
                }

                OnPropertyChanged(this, this, 4192U, "");
            }
        }

        [Description("Z-axis binding.")]
        [DefaultValue(Axis3DBinding.Primary)]
        public Axis3DBinding ZAxisBinding
        {
            get
            {
                return this.m_zAxisBinding;
            }
            set
            {
                this.m_zAxisBinding = value;

                View3D view = this.m_Parent as View3D;
                if (view != null)
                {
                    if (m_zAxisBinding == Axis3DBinding.Primary)
                        zAxis = view.m_ZAxisPrimary3D;
                    else
                        zAxis = view.m_ZAxisSecondary3D;
                }

                OnPropertyChanged(this, this, 96U, "");
            }
        }
    }
}
