/*
 * Places an annotation in a 3D view, whose target and location can each be given either as axis
 * values or as screen coordinates. The three axis bindings pick the primary or secondary X, Y and
 * Z axes of the owning View3D. Those axes (natwa, natwb, natwc) convert between axis values and
 * world coordinates, and the view projects world points to the screen. Dragging the target slides
 * it on a plane that faces the camera, and wheel scrolling moves it along the pick ray. wpahl
 * builds the crosshair line draw data in navef, which is released on dispose, on FreeDrawData and
 * when the crosshair style changes. The axes must be resolved by UpdateAxesFromOwner, which runs
 * on construction and on reparenting, before any conversion method runs.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.TypeConverters;
using ElvaRo.WinForms.Charting.Views.View3D;
using SharpDX;
using System;
using System.ComponentModel;
using ElvaRo.Common.InternalEnums;

namespace ElvaRo.WinForms.Charting.Annotations
{
    using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
    using SizeFloat = ElvaRo.RenderingDefinitions.SizeFloat;
    [TypeConverter(typeof(GeneralTypeConverter)), Description("Annotation for 3D views."), Serializable()]
    public class Annotation3D : Annotation3DBase
    {
        /// <summary>
        /// Location in axis values, owned by this annotation. SetLocationAxisValues disposes the
        /// previous instance when a different one replaces it.
        /// </summary>
        internal PointDoubleXYZ m_locationAxisValues;
        /// <summary>
        /// Snapshot of the location taken in HandleUserOverResizeNib. It is created with no parent
        /// node and only ever receives copied field values.
        /// </summary>
        internal PointDoubleXYZ m_pnLocationAxisValueDownByUser = new PointDoubleXYZ(null, 0, 0, 0);
        // read by View3D.HitTestAndWheel's wheel routing; an "attaching" state that View3D.WheelScrolled never tests, so false
        [NonSerialized] internal bool m_attaching = false;
        /// <summary>
        /// Wheel step being applied, in render units (set from the wheel delta, reset after the move).
        /// </summary>
        [NonSerialized]
        internal double nvkwm;
        /// <summary>
        /// Flags that the code sets (created on first use; nothing here reads them).
        /// </summary>
        [NonSerialized]
        internal bool[] nvkxq;
        /// <summary>
        /// The stored bindings are serialized, but the axis references resolved from them are not.
        /// Those must be resolved again from the parent after deserialization or reparenting.
        /// </summary>
        internal Axis3DBinding m_xAxisBinding;
        internal Axis3DBinding m_yAxisBinding;
        internal Axis3DBinding m_zAxisBinding;
        /// <summary>
        /// X axis resolved from m_xAxisBinding. It stays null until a View3D parent is present.
        /// </summary>
        [NonSerialized]
        internal AxisX3D natwa;
        [NonSerialized]
        internal AxisY3D natwb;
        [NonSerialized]
        internal AxisZ3D natwc;
        /// <summary>
        /// Direction of the most recent pick ray, set while dragging and again on every wheel step.
        /// </summary>
        [NonSerialized]
        private SharpDX.Vector3 m_dragDirection;
        /// <summary>
        /// Plane through the target, facing from the camera toward the target, rebuilt on each drag
        /// move.
        /// </summary>
        [NonSerialized]
        private Plane m_dragPlane;

        /// <summary>
        /// With no owner the parent is unset, so UpdateAxesFromOwner returns at once and the axes
        /// stay null until ChangeParentChartNode supplies a parent.
        /// </summary>
        public Annotation3D()
        {
            m_xAxisBinding = Axis3DBinding.Primary;
            m_yAxisBinding = Axis3DBinding.Primary;
            m_zAxisBinding = Axis3DBinding.Primary;
            Initialize();
        }

        /// <summary>
        /// The bindings are stored before Initialize so that UpdateAxesFromOwner resolves the
        /// requested primary or secondary axes from the owner.
        /// </summary>
        public Annotation3D(View3D owner, Axis3DBinding xAxis, Axis3DBinding yAxis, Axis3DBinding zAxis)
        : base(owner)
        {
            m_xAxisBinding = xAxis;
            m_yAxisBinding = yAxis;
            m_zAxisBinding = zAxis;
            Initialize();
        }

        /// <summary>
        /// The location point is created first so it exists even when no parent is available to
        /// resolve axes.
        /// </summary>
        private void Initialize()
        {
            CreateLocationAxisValues();
            UpdateAxesFromOwner();
        }

        /// <summary>
        /// When disposing is true, the crosshair draw data and the owned location point are
        /// released. In both cases the references are cleared before the base class disposes.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref navef);
                if (m_locationAxisValues != null)
                {
                    m_locationAxisValues.Dispose();
                }
            }

            navef = null;
            m_locationAxisValues = null;

            base.Dispose(disposing);
        }

        private void CreateLocationAxisValues()
        {
            m_locationAxisValues = new PointDoubleXYZ(this, 0, 0, 0);
        }

        /// <summary>
        /// Swaps in a new location point and takes ownership of it by reparenting it to this
        /// annotation. The old point is disposed only when it is a different instance. A null
        /// argument is replaced with a fresh (0,0,0) point, so the field is non-null after this
        /// call.
        /// </summary>
        private void SetLocationAxisValues(PointDoubleXYZ pntLocationAxisValues)
        {
            if (m_locationAxisValues != null && m_locationAxisValues != pntLocationAxisValues)
            {
                m_locationAxisValues.Dispose();
            }
            m_locationAxisValues = pntLocationAxisValues;
            if (m_locationAxisValues != null)
            {
                m_locationAxisValues.ChangeParentChartNode(this);
            }
            else
            {
                CreateLocationAxisValues();
            }
        }

        /// <summary>
        /// A null parent leaves the current axis references unchanged. Otherwise each binding picks
        /// the matching primary or secondary axis of the view.
        /// </summary>
        protected virtual void UpdateAxesFromOwner()
        {
            if (m_Parent == null)
            {
                return;
            }

            View3D view3D = m_Parent as View3D;

            if (m_xAxisBinding == Axis3DBinding.Primary)
            {
                natwa = view3D.m_XAxisPrimary3D;
            }
            else
            {
                natwa = view3D.m_XAxisSecondary3D;
            }
            if (m_yAxisBinding == Axis3DBinding.Primary)
            {
                natwb = view3D.m_YAxisPrimary3D;
            }
            else
            {
                natwb = view3D.m_YAxisSecondary3D;
            }
            if (m_zAxisBinding == Axis3DBinding.Primary)
            {
                natwc = view3D.m_ZAxisPrimary3D;
            }
            else
            {
                natwc = view3D.m_ZAxisSecondary3D;
            }
        }

        [Browsable(false), Description("Owner view.")]
        public View3D OwnerView
        {
            get
            {
                return m_Parent as View3D;
            }
        }

        /// <summary>
        /// In axis-value mode, converts the target to world coordinates and casts a pick ray
        /// through mouse point (x, y). It intersects that ray with a plane through the target whose
        /// normal runs from the camera to the target, so the target slides at its current distance
        /// across the screen plane. The hit point is converted back to axis values. If the ray
        /// misses the plane, the target stays where it was. In screen mode the mouse point becomes
        /// the target directly.
        /// </summary>
        protected override void MoveTargetLocationByUser(float x, float y, Charting.PointFloat vDownLocationFromTargetRenderCenter)
        {
            if (m_targetCoordSystem == AnnotationTargetCoordinates.AxisValues)
            {
                View3D view3D = m_Parent as View3D;
                if (CheckIfInvalidRefAndComplain(view3D))
                {
                    return;
                }

                var targetX = natwa.AxisValueToCoord(m_pnTargetAxisValues.m_dX, view3D.m_dimensions.m_dWidth);
                var targetY = natwb.AxisValueToCoord(m_pnTargetAxisValues.m_dY, view3D.m_dimensions.m_dHeight);
                var targetZ = natwc.AxisValueToCoord(m_pnTargetAxisValues.m_dZ, view3D.m_dimensions.m_dDepth);
                var targetPoint = new SharpDX.Vector3(targetX, targetY, targetZ);
                view3D.CalcCameraProjectionScaling();
                var ray = view3D.CreatePickRay(new SharpDX.Vector2(x, y));
                view3D.CalcCameraProjectionScaling();
                m_dragDirection = new SharpDX.Vector3(ray.Direction.X, ray.Direction.Y, ray.Direction.Z);
                var distance = SharpDX.Vector3.Distance(targetPoint, view3D.m_camera.relativeViewPos);
                m_dragDirection.Normalize();
                m_dragDirection.X *= distance * 1.5f;
                m_dragDirection.Y *= distance * 1.5f;
                m_dragDirection.Z *= distance * 1.5f;
                // For example, a camera at (0,0,10) and a target at the origin give the normal
                // (0,0,-10), which is the plane z = 0.
                var planeNormal = targetPoint - view3D.m_camera.relativeViewPos;
                m_dragPlane = new Plane(targetPoint, planeNormal);
                SharpDX.Vector3 intersection;
                // Only the axis-value target is rewritten. The drag-plane result never changes the
                // location.
                if (m_dragPlane.Intersects(ref ray, out intersection))
                {
                    m_pnTargetAxisValues.m_dX = natwa.CoordToAxisValue(intersection.X, view3D.m_dimensions.m_dWidth);
                    m_pnTargetAxisValues.m_dY = natwb.CoordToAxisValue(intersection.Y, view3D.m_dimensions.m_dHeight);
                    m_pnTargetAxisValues.m_dZ = natwc.CoordToAxisValue(intersection.Z, view3D.m_dimensions.m_dDepth);
                }
            }
            else
            {
                m_targetScreenCoord.m_dX = x;
                m_targetScreenCoord.m_dY = y;
            }
        }

        /// <summary>
        /// Copies the location field by field rather than by reference, so later edits to the
        /// location leave the snapshot unchanged.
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
        /// Only the sign of change is used. A delta of -120 or -1 gives the same step,
        /// -m_dWheelChangeStep.
        /// </summary>
        protected override void HandleWheelStateChanged(int change, UserInteractiveDeviceEventType eventType)
        {
            if (eventType == UserInteractiveDeviceEventType.WheelScrolled)
            {
                nvkwm = change < 0 ? -m_dWheelChangeStep : m_dWheelChangeStep;
                ApplyWheelChangeOnTarget();
            }
        }

        /// <summary>
        /// Moves the target along the pick ray through the last mouse position by nvkwm world
        /// units. For example, with a ray direction of (0,0,1) and nvkwm = 2, world Z grows by 2
        /// before conversion back to axis values. A property-changed notification with child id 0
        /// follows so that listeners see the new target.
        /// </summary>
        protected override void ApplyWheelChangeOnTarget()
        {
            m_dragDirection.Normalize();

            View3D view3D = m_Parent as View3D;
            if (CheckIfInvalidRefAndComplain(view3D))
            {
                return;
            }

            var targetX = natwa.AxisValueToCoord(m_pnTargetAxisValues.m_dX, view3D.m_dimensions.m_dWidth);
            var targetY = natwb.AxisValueToCoord(m_pnTargetAxisValues.m_dY, view3D.m_dimensions.m_dHeight);
            var targetZ = natwc.AxisValueToCoord(m_pnTargetAxisValues.m_dZ, view3D.m_dimensions.m_dDepth);

            var ray = view3D.CreatePickRay(new SharpDX.Vector2(m_iMouseX, m_iMouseY));
            m_dragDirection = new SharpDX.Vector3(ray.Direction.X, ray.Direction.Y, ray.Direction.Z);
            // Normalizing makes nvkwm the actual world-space distance moved, whatever the ray's
            // length.
            m_dragDirection.Normalize();

            var stepX = (float)(m_dragDirection.X * nvkwm);
            var stepY = (float)(m_dragDirection.Y * nvkwm);
            var stepZ = (float)(m_dragDirection.Z * nvkwm);

            m_pnTargetAxisValues.m_dX = natwa.CoordToAxisValue((targetX + stepX), view3D.m_dimensions.m_dWidth);
            m_pnTargetAxisValues.m_dY = natwb.CoordToAxisValue((targetY + stepY), view3D.m_dimensions.m_dHeight);
            m_pnTargetAxisValues.m_dZ = natwc.CoordToAxisValue((targetZ + stepZ), view3D.m_dimensions.m_dDepth);

            ExecPropertyChanged(this, this, 0, "");
        }

        /// <summary>
        /// A user adjustment of the location switches it to screen coordinates. From then on ywnjw
        /// reads m_pnLocationScreenCoords, which it last filled while projecting axis values.
        /// sweepPageIndex is not read here.
        /// </summary>
        protected override void AdjustLocationAxisValueByUser(int sweepPageIndex)
        {
            m_locationCoordSystem = CoordinateSystem.ScreenCoordinates;
        }

        /// <summary>
        /// Clears the wheel step so that no leftover value is applied on the next move.
        /// </summary>
        protected override void ResetWheelState()
        {
            nvkwm = 0;
        }

        /// <summary>
        /// Rebuilds the crosshair draw data as three line segments through the target, each
        /// spanning one axis from its minimum to its maximum. It needs a View3D parent and resolved
        /// axes. Any existing draw data is disposed before the new one is made.
        /// </summary>
        internal override void wpahl()
        {
            View3D view3D = m_Parent as View3D;

            var targetX = natwa.AxisValueToCoord(m_pnTargetAxisValues.m_dX, view3D.m_dimensions.m_dWidth);
            var targetY = natwb.AxisValueToCoord(m_pnTargetAxisValues.m_dY, view3D.m_dimensions.m_dHeight);
            var targetZ = natwc.AxisValueToCoord(m_pnTargetAxisValues.m_dZ, view3D.m_dimensions.m_dDepth);
            var minX = natwa.AxisValueToCoord(natwa.m_dMinimum, view3D.m_dimensions.m_dWidth);
            var maxX = natwa.AxisValueToCoord(natwa.m_dMaximum, view3D.m_dimensions.m_dWidth);
            var minY = natwb.AxisValueToCoord(natwb.m_dMinimum, view3D.m_dimensions.m_dHeight);
            var maxY = natwb.AxisValueToCoord(natwb.m_dMaximum, view3D.m_dimensions.m_dHeight);
            var minZ = natwc.AxisValueToCoord(natwc.m_dMinimum, view3D.m_dimensions.m_dDepth);
            var maxZ = natwc.AxisValueToCoord(natwc.m_dMaximum, view3D.m_dimensions.m_dDepth);

            // The points form three consecutive pairs. Each pair varies a single coordinate from
            // the axis minimum to the maximum and keeps the other two at the target.
            SharpDX.Vector3[] crosshairPoints = new SharpDX.Vector3[6]
            {
                new SharpDX.Vector3(minX, targetY, targetZ),
                new SharpDX.Vector3(maxX, targetY, targetZ),
                new SharpDX.Vector3(targetX, minY, targetZ),
                new SharpDX.Vector3(targetX, maxY, targetZ),
                new SharpDX.Vector3(targetX, targetY, minZ),
                new SharpDX.Vector3(targetX, targetY, maxZ)
            };

            if (navef != null)
            {
                ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref navef);
            }

            // Width, pattern, pattern scale and antialiasing come from m_lineStyleTargetCrosshair,
            // which is why a change to that style drops navef in ExecPropertyChanged.
            navef = view3D.m_Chart.m_rd.MakeLineDrawData3D(crosshairPoints, true, (float)m_lineStyleTargetCrosshair.m_dWidth, ElvaRo.RenderingDefinitions.LineOptimization.Hairline, (ElvaRo.RenderingDefinitions.LinePattern)m_lineStyleTargetCrosshair.m_enumPattern, m_lineStyleTargetCrosshair.m_iPatternScale, (ElvaRo.RenderingDefinitions.LineAntialias)m_lineStyleTargetCrosshair.m_enumAntiAliasing, m_lineStyleTargetCrosshair.natja, m_lineStyleTargetCrosshair.natjn);
        }

        /// <summary>
        /// Returns the target's screen position. In axis-value mode the target is converted to
        /// world coordinates and projected, and a missing parent gives (0,0). Otherwise the stored
        /// screen coordinates are returned. The range and page arguments are not read here.
        /// </summary>
        internal override PointFloat ywnjv(double rangeMin, double rangeMax, int sweepPageIndex = 0)
        {
            if (m_targetCoordSystem == AnnotationTargetCoordinates.AxisValues)
            {
                if (m_Parent == null)
                {
                    return (new PointFloat(0, 0));
                }
                View3D view3D = m_Parent as View3D;
                var targetX = natwa.AxisValueToCoord(m_pnTargetAxisValues.m_dX, view3D.m_dimensions.m_dWidth);
                var targetY = natwb.AxisValueToCoord(m_pnTargetAxisValues.m_dY, view3D.m_dimensions.m_dHeight);
                var targetZ = natwc.AxisValueToCoord(m_pnTargetAxisValues.m_dZ, view3D.m_dimensions.m_dDepth);
                SharpDX.Vector2 screenPoint = view3D.Convert3DWorldCoordToScreenCoordVector(new SharpDX.Vector3(targetX, targetY, targetZ), false);
                return (new PointFloat(screenPoint.X, screenPoint.Y));
            }

            return (new PointFloat((float)m_targetScreenCoord.m_dX, (float)m_targetScreenCoord.m_dY));
        }

        /// <summary>
        /// Returns the location's screen position. In axis-value mode the projected point is also
        /// cached in m_pnLocationScreenCoords, so switching to screen coordinates keeps the last
        /// drawn spot. An axis-value location under a parent that is not a View3DBase, or any other
        /// coordinate system, gives (0,0).
        /// </summary>
        internal override PointFloat ywnjw(double rangeMin, double rangeMax, int sweepPageIndex = 0)
        {
            PointFloat result;
            result.X = 0;
            result.Y = 0;
            if (m_Parent == null)
            {
                return new PointFloat();
            }

            if (m_locationCoordSystem == CoordinateSystem.AxisValues)
            {
                if (m_Parent is View3DBase)
                {
                    View3DBase view3DBase = m_Parent as View3DBase;
                    var x = natwa.AxisValueToCoord(m_locationAxisValues.X, view3DBase.m_dimensions.m_dWidth);
                    var y = natwb.AxisValueToCoord(m_locationAxisValues.Y, view3DBase.m_dimensions.m_dHeight);
                    var z = natwc.AxisValueToCoord(m_locationAxisValues.Z, view3DBase.m_dimensions.m_dDepth);
                    SharpDX.Vector2 screenPoint = view3DBase.Convert3DWorldCoordToScreenCoordVector(new SharpDX.Vector3(x, y, z), false);
                    m_pnLocationScreenCoords.m_dX = screenPoint.X;
                    m_pnLocationScreenCoords.m_dY = screenPoint.Y;
                    return (new PointFloat(screenPoint.X, screenPoint.Y));
                }
            }
            else if (m_locationCoordSystem == CoordinateSystem.ScreenCoordinates)
            {
                result.X = (float)m_pnLocationScreenCoords.m_dX;
                result.Y = (float)m_pnLocationScreenCoords.m_dY;
            }
            else if (m_locationCoordSystem == CoordinateSystem.RelativeCoordinatesToTarget)
            {
                // The result is the target's screen point plus the relative offset. For example, a
                // target at (200,150) with offset (10,-20) gives (210,130).
                result = ywnjv(-1, -1);
                result.X += (float)m_pnLocationRelativeOffset.X;
                result.Y += (float)m_pnLocationRelativeOffset.Y;
            }

            return result;
        }



        /// <summary>
        /// Raises LocationAxisValuesChangedByUser with the current location. Through the ref
        /// argument, a handler can set CancelRendering and the value is passed back. With no
        /// subscribers, cancelRendering is left untouched.
        /// </summary>
        internal override void xqmdd(ref bool cancelRendering)
        {
            if (LocationAxisValuesChangedByUser != null)
            {
                LocationAxisValuesChangedByUser3DEventArgs args = new LocationAxisValuesChangedByUser3DEventArgs();
                args.Annotation = this;
                args.CancelRendering = cancelRendering;
                args.XValue = m_locationAxisValues.X;
                args.YValue = m_locationAxisValues.Y;
                args.ZValue = m_locationAxisValues.Z;
                LocationAxisValuesChangedByUser(this, args);
                cancelRendering = args.CancelRendering;
            }
        }


        /// <summary>
        /// Releases the crosshair draw data before the base class frees its own, so that wpahl has
        /// to rebuild it.
        /// </summary>
        internal override void FreeDrawData(FreeDrawDataReason reason = FreeDrawDataReason.None)
        {
            if (navef != null)
            {
                ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref navef);
            }
            base.FreeDrawData(reason);
        }

        /// <summary>
        /// A change coming from the crosshair line style discards navef so the next build uses the
        /// new style. The change is always forwarded with this annotation as the sender.
        /// </summary>
        internal override void ExecPropertyChanged(object sender, object tag, uint childId, string propertyName)
        {
            if (sender == m_lineStyleTargetCrosshair)
            {
                ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref navef);
            }
            base.ExecPropertyChanged(this, tag, childId, propertyName);
        }

        /// <summary>
        /// After a successful reparent, the first call creates the flag array and later calls set
        /// its first element. The axes are resolved again whether or not the reparent succeeded.
        /// </summary>
        internal override bool ChangeParentChartNode(IChartNodeInt newParent)
        {
            bool result = base.ChangeParentChartNode(newParent);
            if (result)
            {
                if (nvkxq != null)
                {
                    nvkxq[0] = true;
                }
                else
                {
                    nvkxq = new bool[2];
                }
            }
            UpdateAxesFromOwner();

            return result;
        }

        [Description("The delegate to use for handlers that receive the LocationAxisValuesChangedByUser event.")]
        public delegate void LocationAxisValuesChangedByUserEventHandler(object sender, LocationAxisValuesChangedByUser3DEventArgs e);
        /// <summary>
        /// The field is not serialized, so subscribers are not carried across serialization and
        /// must attach again.
        /// </summary>
        [field: NonSerialized]
        [Description("Location axis value coordinates have been changed by user.")]
        public event LocationAxisValuesChangedByUserEventHandler LocationAxisValuesChangedByUser;
        #region Properties


        /// <summary>
        /// Setting the value hands ownership of the given point to this annotation through
        /// SetLocationAxisValues and then raises a change notification. A null value becomes a new
        /// (0,0,0) point.
        /// </summary>
        [Description("Location as axis values.")]
        public PointDoubleXYZ LocationAxisValues
        {
            get
            {
                return m_locationAxisValues;
            }
            set
            {
                SetLocationAxisValues(value);
                ExecPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Setting the value resolves the X axis again only when the parent is a View3D. Otherwise
        /// the old reference is kept until UpdateAxesFromOwner runs.
        /// </summary>
        [DefaultValue(Axis3DBinding.Primary), Description("X-axis binding.")]
        public Axis3DBinding XAxisBinding
        {
            get
            {
                return m_xAxisBinding;
            }
            set
            {
                m_xAxisBinding = value;

                View3D view3D = m_Parent as View3D;

                if (view3D != null)
                {
                    if (m_xAxisBinding == Axis3DBinding.Primary)
                    {
                        natwa = view3D.m_XAxisPrimary3D;
                    }
                    else
                    {
                        natwa = view3D.m_XAxisSecondary3D;
                    }
                }

                ExecPropertyChanged(this, this, 96, "");
            }
        }

        /// <summary>
        /// Like XAxisBinding, but it resolves the Y axis and reports the change with its own child
        /// id.
        /// </summary>
        [DefaultValue(Axis3DBinding.Primary), Description("Y-axis binding.")]
        public Axis3DBinding YAxisBinding
        {
            get
            {
                return m_yAxisBinding;
            }
            set
            {
                m_yAxisBinding = value;
                View3D view3D = m_Parent as View3D;

                if (view3D != null)
                {
                    if (m_yAxisBinding == Axis3DBinding.Primary)
                    {
                        natwb = view3D.m_YAxisPrimary3D;
                    }
                    else
                    {
                        natwb = view3D.m_YAxisSecondary3D;
                    }
                }

                ExecPropertyChanged(this, this, 4192, "");
            }
        }

        /// <summary>
        /// Like XAxisBinding, but it resolves the Z axis, and only when a View3D parent is present.
        /// </summary>
        [DefaultValue(Axis3DBinding.Primary), Description("Z-axis binding.")]
        public Axis3DBinding ZAxisBinding
        {
            get
            {
                return m_zAxisBinding;
            }
            set
            {
                m_zAxisBinding = value;
                View3D view3D = m_Parent as View3D;

                if (view3D != null)
                {
                    if (m_zAxisBinding == Axis3DBinding.Primary)
                    {
                        natwc = view3D.m_ZAxisPrimary3D;
                    }
                    else
                    {
                        natwc = view3D.m_ZAxisSecondary3D;
                    }
                }

                ExecPropertyChanged(this, this, 96, "");
            }
        }

        #endregion


    }
}
