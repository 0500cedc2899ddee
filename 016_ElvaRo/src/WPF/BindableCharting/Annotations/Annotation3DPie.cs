/*
 * Turns an annotation's target and label location into screen points for a 3D pie view, builds the
 * crosshair line drawn through the target, and moves the target when the user drags it or turns
 * the mouse wheel. The LocationCoordinateSystem dependency property is copied into a pie-specific
 * field and into the base class field. GetLocationCoordinate calls GetTargetCoordinate when the
 * location is relative to the target. Dragging and wheel moves change the stored world coordinates
 * of the target. FreeDrawData disposes the crosshair line data that RebuildTargetCrosshairDrawData
 * creates.
 */
using System.ComponentModel;
using System.Windows;

using ElvaRo.Common.InternalEnums;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.BindableCharting.Views.View3D;
using ElvaRo.WPF.BindableCharting.Views.ViewPie3D;

using SharpDX;

namespace ElvaRo.WPF.BindableCharting.Annotations
{
    using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
    using LinePattern = ElvaRo.RenderingDefinitions.LinePattern;
    using LineAntialias = ElvaRo.RenderingDefinitions.LineAntialias;
    [System.Serializable()]
    [System.ComponentModel.TypeConverter(typeof(ElvaRo.WPF.BindableCharting.TypeConverters.GeneralTypeConverter))]
    [System.ComponentModel.Description("Annotation for 3DPie view.")]
    public class Annotation3DPie : Annotation3DBase
    {
        // Properties
        #region Dependency properties
        public static readonly DependencyProperty LocationCoordinateSystemProperty = DependencyProperty.Register
            ("LocationCoordinateSystem", typeof(CoordinateSystem3DPie), typeof(Annotation3DPie), new PropertyMetadata(CoordinateSystem3DPie.ScreenCoordinates, LocationCoordinateSystemChanged));
        /// <summary>
        /// Change callback for LocationCoordinateSystem. It keeps the pie-specific field and the
        /// base CoordinateSystem field in step, then asks the chart to redraw.
        /// </summary>
        static internal void LocationCoordinateSystemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var annotation = (Annotation3DPie)d;
            var newValue = (CoordinateSystem3DPie)e.NewValue;
            // Leaving early when the value has not changed avoids needless redraws.
            if (annotation.m_locationCoordSystem == newValue)
                return;
            annotation.m_locationCoordSystem = newValue;
            // Only the two listed values are mapped into the base field. Any other value leaves
            // the base field as it was.
            if (newValue == CoordinateSystem3DPie.ScreenCoordinates)
            {
                (annotation as AnnotationBase).m_locationCoordSystem = CoordinateSystem.ScreenCoordinates;
            }
            else if (newValue == CoordinateSystem3DPie.RelativeCoordinatesToTarget)
            {
                (annotation as AnnotationBase).m_locationCoordSystem = CoordinateSystem.RelativeCoordinatesToTarget;
            }
            // The location has to be worked out again, so the chart is redrawn.
            annotation.InvalidateChart(0, null);
        }
        #endregion
        /// <summary>Gets owner view.</summary>
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.Description("Gets owner view.")]
        public ViewPie3D OwnerView
        {
            // Null when there is no owner or the owner is not a ViewPie3D.
            get { return m_owner as ViewPie3D; }
        }
        /// <summary>Gets or sets location coordinate system. This is a dependency property.</summary>
        [System.ComponentModel.Description("Gets or sets location coordinate system. This is a dependency property.")]
        public CoordinateSystem3DPie LocationCoordinateSystem
        {
            get { return (CoordinateSystem3DPie)GetValue(LocationCoordinateSystemProperty); }
            set { SetValue(LocationCoordinateSystemProperty, value); }
        }



        // Fields
        internal CoordinateSystem3DPie m_locationCoordSystem;
        
        /// <summary>
        /// Set again from the camera ray on every drag or wheel move. It is not serialized because
        /// it only holds working state.
        /// </summary>
        [System.NonSerialized]
        private Vector3 m_rayDirection;
        /// <summary>
        /// Rebuilt on each drag that does not hit a slice. It is not serialized.
        /// </summary>
        [System.NonSerialized]
        private Plane m_plane;



        // Construction
        // --------------------------------------------------------------------------------------------------
        public Annotation3DPie() : base()
        {
            Construct();
        }
        public Annotation3DPie(ViewPie3D owner) : base(owner)
        {
            // The owner is also kept in m_ownerView, next to the owner that the base constructor
            // stores.
            m_ownerView = owner;
            Construct();
        }
        // Constructor.
        private void Construct()
        {
            // Sets the crosshair colour to yellow with alpha 150, for both the rendering colour
            // and its UI counterpart.
            ChartTools.SetColorRD(ref m_lineStyleTargetCrosshair.m_color, ColorRD.FromArgb(150, ColorRD.Yellow), ref m_lineStyleTargetCrosshair.m_colorUI);
            // Copies the UI colour into the Color dependency property so that the bindable value
            // matches the rendering colour.
            m_lineStyleTargetCrosshair.SetCurrentValue(LineStyle.ColorProperty, m_lineStyleTargetCrosshair.m_colorUI);
        }
        

        // Coordinates
        // --------------------------------------------------------------------------------------------------
        // Method for getting the target coordinate.
        internal override PointFloat GetTargetCoordinate(double xAxisMin, double xAxisMax, int sweepPageIndex = 0)
        {
            // Axis-value targets are world points projected through the 3D view. Other target
            // systems use the stored screen coordinate as it is.
            if (m_targetCoordSystem == AnnotationTargetCoordinates.AxisValues)
            {
                // Without an owner there is no camera to project with, so the origin is returned.
                if (m_owner == null)
                    return new PointFloat(0.0f, 0.0f);
                Vector2 v = (m_owner as View3DBase).Convert3DWorldCoordToScreenCoord(new Vector3((float)m_pnTargetAxisValues.X, (float)m_pnTargetAxisValues.Y, (float)m_pnTargetAxisValues.Z), false);
                return new PointFloat(v.X, v.Y);
            }
            else
                return new PointFloat((float)m_targetScreenCoord.m_dX, (float)m_targetScreenCoord.m_dY);
        }
        // Method for getting the Location coordinate.
        internal override PointFloat GetLocationCoordinate(double xAxisMin, double xAxisMax, int sweepPageIndex = 0)
        {
            PointFloat vLocationCoord;
            // Starts at (0,0). That value is returned for any coordinate system not handled below.
            vLocationCoord.X = 0;
            vLocationCoord.Y = 0;
            if (m_locationCoordSystem == CoordinateSystem3DPie.ScreenCoordinates)
            {
                vLocationCoord.X = (float)m_pnLocationScreenCoords.m_dX;
                vLocationCoord.Y = (float)m_pnLocationScreenCoords.m_dY;
            }
            else if (m_locationCoordSystem == CoordinateSystem3DPie.RelativeCoordinatesToTarget)
            {
                // The -1 arguments do not matter here, because the target lookup above does not
                // use the axis range. Example: a target at (200,150) with an offset of (30,-20)
                // gives a location of (230,130).
                vLocationCoord = GetTargetCoordinate(-1, -1);
                vLocationCoord.X += (float)m_pnLocationRelativeOffset.X;
                vLocationCoord.Y += (float)m_pnLocationRelativeOffset.Y;
            }
            return vLocationCoord;
        }


        
        // Changes
        // --------------------------------------------------------------------------------------------------
        // This method prepares the data making the projections and is called when annotation changes are made.
        internal override void RebuildTargetCrosshairDrawData()
        {
            // Builds three line segments that cross at the target. Each one runs the full depth of
            // the view box along one axis.
            float x = (float)m_pnTargetAxisValues.m_dX;
            float y = (float)m_pnTargetAxisValues.m_dY;
            float z = (float)m_pnTargetAxisValues.m_dZ;
            ViewPie3D ownerView = (m_owner as ViewPie3D);
            // The view box is centred on the world origin, so each axis runs from minus to plus
            // half its size. Example: width 100 gives X from -50 to 50.
            float minViewSpaceX = (float)(-ownerView.m_dimensions.m_dWidth / 2.0);
            float maxViewSpaceX = (float)(ownerView.m_dimensions.m_dWidth / 2.0);
            float minViewSpaceY = (float)(-ownerView.m_dimensions.m_dHeight / 2.0);
            float maxViewSpaceY = (float)(ownerView.m_dimensions.m_dHeight / 2.0);
            float minViewSpaceZ = (float)(-ownerView.m_dimensions.m_dDepth / 2.0);
            float maxViewSpaceZ = (float)(ownerView.m_dimensions.m_dDepth / 2.0);
            // The points come in pairs, one pair each for the X, Y and Z segments through (x,y,z).
            Vector3[] m_3DPoints = new Vector3[6] { new Vector3(minViewSpaceX, y, z), new Vector3(maxViewSpaceX, y, z), new Vector3(x, minViewSpaceY, z), new Vector3(x, maxViewSpaceY, z), new Vector3(x, y, minViewSpaceZ), new Vector3(x, y, maxViewSpaceZ) };     
            int polylinePointCount = m_3DPoints.Length;
            PointFloat[] points = new PointFloat[polylinePointCount];
            for (int i = 0; i < polylinePointCount; i++)
            {
                // Projects each end point to screen space, the same way target coordinates are
                // projected.
                Vector2 vScreenCoord = ownerView.Convert3DWorldCoordToScreenCoord(m_3DPoints[i], false);
                points[i] = new PointFloat(vScreenCoord.X, vScreenCoord.Y);
            }
            // The result replaces m_ddTargetProjection using the crosshair line style.
            // FreeDrawData disposes it.
            m_ddTargetProjection = ownerView.m_chart.m_rd.MakeLineDrawData(points,
                        true, (float)m_lineStyleTargetCrosshair.m_dWidth, (LinePattern)m_lineStyleTargetCrosshair.m_enumPattern, m_lineStyleTargetCrosshair.m_iPatternScale, (LineAntialias)m_lineStyleTargetCrosshair.m_enumAntiAliasing, m_lineStyleTargetCrosshair.m_color.ToArgb(), m_lineStyleTargetCrosshair.m_enumJointMitering);
        }
        // Method for move target location by user.
        protected override void MoveTargetLocationByUser(float x, float y, ElvaRo.WPF.BindableCharting.PointFloat vButtonDownFromTargetRenderCenter)
        {
            // Axis-value targets are moved in 3D world space. Screen-coordinate targets simply
            // follow the cursor.
            if (m_targetCoordSystem == AnnotationTargetCoordinates.AxisValues)
            {
                if (m_owner == null)
                    return;
                ViewPie3D ownerView = (m_owner as ViewPie3D);
                Vector3 worldPos = new Vector3((float)m_pnTargetAxisValues.m_dX, (float)m_pnTargetAxisValues.m_dY, (float)m_pnTargetAxisValues.m_dZ);
                // Makes the pie view the chart's active 3D view before the ray and picking calls
                // below.
                ownerView.m_chart.m_activeView3D = ownerView.m_chart.m_viewPie3D;

                // Builds a ray from the camera through the cursor. Its normalised direction is
                // kept in m_rayDirection.
                Ray ray = ownerView.ConvertScreenCoordToRayFromCameraLocation(new Vector2(x, y));
                m_rayDirection = new Vector3(ray.Direction.X, ray.Direction.Y, ray.Direction.Z);
                m_rayDirection.Normalize();
                // If the cursor ray hits a slice, the target snaps to the point where it hit and
                // the plane fallback is skipped.
                object objectInDetect = ownerView.DetectNearestObjectAtPosition((int)x, (int)y, default(ButtonState), ray);
                if (objectInDetect != null)
                {
                    // Assumes that any object detected in this view is a PieSlice.
                    PieSlice pieSlice = (PieSlice)objectInDetect;

                    m_pnTargetAxisValues.m_dX = pieSlice.m_vMouseCollisionPoint.X;
                    m_pnTargetAxisValues.m_dY = pieSlice.m_vMouseCollisionPoint.Y;
                    m_pnTargetAxisValues.m_dZ = pieSlice.m_vMouseCollisionPoint.Z;
                    // Pushes the changed fields out to the dependency properties so that bindings
                    // see the new target.
                    m_pnTargetAxisValues.UpdateDPValues();
                    return;
                }

                // Move the target inside a plane that is perpendicular to the camera look direction
                float cameraTargetDistance = Vector3.Distance(worldPos, ownerView.m_camera.m_vLocation);
                m_rayDirection *= cameraTargetDistance * 1.5f;

                // The fallback plane passes through the current target and faces along the line
                // from the camera to the target. The target therefore keeps its depth from the
                // camera while it slides.
                Vector3 planeNormal = worldPos - ownerView.m_camera.m_vLocation;
                m_plane = new Plane(worldPos, planeNormal);
                // Sets the plane distance so that the plane passes through the current target
                // point.
                planeNormal.Normalize();
                m_plane.Normal = planeNormal;
                // Sets D = -n·p so that the target point satisfies n·p + D = 0. Example: with
                // normal (0,0,1) and a target at z=5, D is -5.
                m_plane.D = -Vector3.Dot(planeNormal, worldPos);
                Vector3 newWorldPos;
                // A ray that runs parallel to the plane finds no intersection, and the target
                // stays where it was.
                if (m_plane.Intersects(ref ray, out newWorldPos))
                {
                    m_pnTargetAxisValues.m_dX = newWorldPos.X;
                    m_pnTargetAxisValues.m_dY = newWorldPos.Y;
                    m_pnTargetAxisValues.m_dZ = newWorldPos.Z;
                    m_pnTargetAxisValues.UpdateDPValues();
                }
            }
            else
            {
                // Screen-coordinate targets take the cursor position directly.
                m_targetScreenCoord.m_dX = x;
                m_targetScreenCoord.m_dY = y;
                m_targetScreenCoord.UpdateDPValues();
            }
        }
        // Method for handling wheel state changed.
        protected override void HandleWheelStateChanged(int change, UserInteractiveDeviceEventType eventType)
        {
            if (eventType == UserInteractiveDeviceEventType.WheelScrolled)
            {
                // Each scroll event sets the amount to exactly plus or minus the step, chosen by
                // the sign of change, and does not add up events. Example: a change of -120 gives
                // -m_dWheelChangeStep.
                m_dWheelSum = change < 0 ? -m_dWheelChangeStep : m_dWheelChangeStep;
                ApplyWheelChangeOnTarget();
            }
        }
        // Method for applying wheel change on target.
        protected override void ApplyWheelChangeOnTarget()
        {
            if (m_owner == null)
                return;
            ViewPie3D ownerView = (m_owner as ViewPie3D);

            // The wheel moves the target along the ray from the camera through the last mouse
            // position.
            Ray ray = ownerView.ConvertScreenCoordToRayFromCameraLocation(new Vector2(m_iMouseX, m_iMouseY));
            m_rayDirection.X = ray.Direction.X;
            m_rayDirection.Y = ray.Direction.Y;
            m_rayDirection.Z = ray.Direction.Z;
            m_rayDirection.Normalize();
            
            // A positive amount moves the target along the ray direction and a negative amount
            // moves it back. Example: with a step of 2 and a direction of (0,0,1), Z grows by 2.
            m_pnTargetAxisValues.m_dX += m_rayDirection.X * m_dWheelSum;
            m_pnTargetAxisValues.m_dY += m_rayDirection.Y * m_dWheelSum;
            m_pnTargetAxisValues.m_dZ += m_rayDirection.Z * m_dWheelSum;
            m_pnTargetAxisValues.UpdateDPValues();
            // Reports the change so that the owning chart reacts to the moved target.
            ChildPropertyChanged(this, this, 0, "");
        }
        
        
        // IChartNodeInt
        // --------------------------------------------------------------------------------------------------
        internal override void FreeDrawData(FreeDrawDataReason reason = FreeDrawDataReason.None)
        {
            // Disposes the crosshair line data here, because the base class does not own it, and
            // then lets the base class free the rest.
            if (m_ddTargetProjection != null)
                DrawData.DisposeAndNull(ref m_ddTargetProjection);
            base.FreeDrawData(reason);
        }
        internal override bool SetSubNodeOwners(IChartNodeInt ownerNode)
        {
            // When the owner has changed, the draw data is marked dirty so it is built again for
            // the new view.
            bool bOwnerChanged = base.SetSubNodeOwners(ownerNode);
            if (bOwnerChanged)
            {
                // Flags the first dirty entry if the array exists. Otherwise a new two-entry array
                // is created.
                if (m_aIsDrawDataDirty != null)
                    m_aIsDrawDataDirty[0] = true;
                else
                    m_aIsDrawDataDirty = new bool[2];
            }
            return bOwnerChanged;
        }



    }
}
