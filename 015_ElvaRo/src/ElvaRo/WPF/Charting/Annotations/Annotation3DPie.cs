/*
 * Places annotations in the 3D pie view, where the target is either a point in the pie's 3D world
 * space or a plain screen point, and the label sits either at screen coordinates or at an offset
 * from the projected target. World targets are projected to the screen through the owning view, so
 * those paths need m_Parent to be a ViewPie3D. Dragging moves the target onto a hit pie slice or
 * onto a plane facing the camera, and the mouse wheel pushes it along the pick ray. The crosshair
 * through the target is built as line draw data in m_ddTargetProjection and released in
 * FreeDrawData.
 */
using System;
using System.Linq;

using SharpDX;

using ElvaRo.WPF.Charting.Views;
using ElvaRo.WPF.Charting.Views.ViewPie3D;

using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.Charting.Annotations
{
    using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
    using SizeFloat = ElvaRo.RenderingDefinitions.SizeFloat;
    /// <summary>
    /// Annotation for 3DPie view.
    /// </summary>
    [Serializable]
    [System.ComponentModel.Description("Annotation for 3DPie view.")]
    public class Annotation3DPie : Annotation3DBase
    {
        #region Constructors

        public Annotation3DPie()
        {
            // The base constructor has already run its own Initialize, which creates
            // m_lineStyleTargetCrosshair, so the crosshair color can be set here without a null
            // check.
            Initialize();
        }

        public Annotation3DPie(ViewPie3D owner)
            : base(owner)
        {
            // Assigned again after base(owner) so that m_Parent holds the pie view from the start;
            // projection, dragging and the wheel all return early or do nothing useful while
            // m_Parent is null.
            m_Parent = owner;

            Initialize();
        }

        void Initialize()
        {
            // Gives the pie crosshair its default color, yellow with alpha 150, updating both the
            // stored color and its UI copy together.
            ChartTools.SetColorAndUpdateColorRD(ref m_lineStyleTargetCrosshair.m_color,
                ColorRD.FromArgb(150, ColorRD.Yellow), ref m_lineStyleTargetCrosshair.m_colorUI);
        }

        #endregion

        #region Fields

        /// <summary>
        /// Pie-specific location system, kept apart from the base field of the same name;
        /// GetLocationCoordinate reads only this one, while the LocationCoordinateSystem setter
        /// mirrors it into the base field.
        /// </summary>
        internal CoordinateSystem3DPie m_locationCoordSystem;

        #endregion

        #region Internal methods

        /// <summary>
        /// The value and series arguments are ignored; the result comes only from the stored target
        /// and the owning view.
        /// </summary>
        internal override PointFloat GetTargetCoordinate(double dXValue, double dYValue, int iSeriesIndex = 0)
        {
            if (m_targetCoordSystem == AnnotationTargetCoordinates.AxisValues)
            {
                // Without a view there is no projection, so the target falls back to the screen
                // origin.
                if(null == m_Parent) return new PointFloat(0,0);

                // Projects the 3D target through the view's camera. For example, a target at the
                // pie's world origin lands on the screen point where that origin is drawn.
                SharpDX.Vector2 vTargetScreenCoord = (m_Parent as ElvaRo.WPF.Charting.Views.View3D.View3DBase).Convert3DWorldCoordToScreenCoordVector(
                    new SharpDX.Vector3((float)m_pnTargetAxisValues.X, (float)m_pnTargetAxisValues.Y, (float)m_pnTargetAxisValues.Z), false);

                return new PointFloat(vTargetScreenCoord.X, vTargetScreenCoord.Y);
            }
            else
                return new PointFloat((float)m_targetScreenCoord.m_dX, (float)m_targetScreenCoord.m_dY);
        }

        /// <summary>
        /// Any location system other than the two handled here leaves the result at the default
        /// point (0, 0).
        /// </summary>
        internal override PointFloat GetLocationCoordinate(double dXValue, double dYValue, int iSeriesIndex = 0)
        {
            PointFloat pnfValue = new PointFloat();

            if (CoordinateSystem3DPie.ScreenCoordinates == m_locationCoordSystem)
            {
                pnfValue.X = (float)m_pnLocationScreenCoords.m_dX;
                pnfValue.Y = (float)m_pnLocationScreenCoords.m_dY;
            }
            else if (CoordinateSystem3DPie.RelativeCoordinatesToTarget == m_locationCoordSystem)
            {
                // Relative placement adds the offset to the projected target: a target at (200,
                // 150) with offset (30, -20) puts the label at (230, 130).
                pnfValue = GetTargetCoordinate(-1, -1);
                pnfValue.X += (float)m_pnLocationRelativeOffset.X;
                pnfValue.Y += (float)m_pnLocationRelativeOffset.Y;
            }
            return pnfValue;
        }

        

        /// <summary>
        /// Called by the base UpdateRenderData only when the crosshair is not Off and the target
        /// uses axis values, after it has checked that m_Parent is set.
        /// </summary>
        internal override void CreateTargetCrosshairDrawData()
        {
            float fX = (float)m_pnTargetAxisValues.m_dX;
            float fZ = (float)m_pnTargetAxisValues.m_dZ;
            float fY = (float)m_pnTargetAxisValues.m_dY;

            ViewPie3D owner = m_Parent as ViewPie3D;

            // Each axis spans half the view dimension on both sides of zero; a width of 100 gives
            // a left edge of -50 and a right edge of 50.
            float fLeft = (float)(-owner.m_dimensions.m_dWidth / 2.0);
            float fRight = (float)(+owner.m_dimensions.m_dWidth / 2.0);

            float fBottom = (float)(-owner.m_dimensions.m_dHeight / 2.0);
            float fTop = (float)(+owner.m_dimensions.m_dHeight / 2.0);

            float fNear = (float)(-owner.m_dimensions.m_dDepth / 2.0);
            float fFar = (float)(+owner.m_dimensions.m_dDepth / 2.0);
            
            // Six endpoints ordered as three pairs, one per axis, each pair running through the
            // target from one side of the view box to the other.
            SharpDX.Vector3[] arrVectors = new SharpDX.Vector3[6];
            arrVectors[0] = new SharpDX.Vector3(fLeft, fY, fZ);
            arrVectors[1] = new SharpDX.Vector3(fRight, fY, fZ);
            arrVectors[2] = new SharpDX.Vector3(fX, fBottom, fZ);
            arrVectors[3] = new SharpDX.Vector3(fX, fTop, fZ);
            arrVectors[4] = new SharpDX.Vector3(fX, fY, fNear);
            arrVectors[5] = new SharpDX.Vector3(fX, fY, fFar);

            int nCount = arrVectors.Length;

            PointFloat[] pnfPolygon = new PointFloat[nCount];
            for (int i = 0; i < nCount; i++)
            {
                // Each endpoint is projected to the screen, so the crosshair is drawn as 2D lines
                // that match the current camera.
                SharpDX.Vector2 vPn = owner.Convert3DWorldCoordToScreenCoordVector(arrVectors[i], false);
                pnfPolygon[i] = new PointFloat(vPn.X, vPn.Y);
            }

            // The draw data is kept in m_ddTargetProjection and stays there until FreeDrawData
            // disposes it.
            m_ddTargetProjection = owner.m_Chart.m_rd.MakeLineDrawData(pnfPolygon, true,
                (float)m_lineStyleTargetCrosshair.m_dWidth, m_lineStyleTargetCrosshair.m_enumPattern.ToRenderingType(),
                m_lineStyleTargetCrosshair.m_iPatternScale, m_lineStyleTargetCrosshair.m_enumAntiAliasing.ToRenderingType(),
                m_lineStyleTargetCrosshair.m_color.ToArgb(), m_lineStyleTargetCrosshair.m_dashStyle,
                false, false, true);
        }

        protected override void MoveTargetLocationByUser(float x, float y, ElvaRo.WPF.Charting.PointFloat vButtonDownFromTargetRenderCenter)
        {
            // In screen-coordinate mode the target simply follows the mouse; the 3D search below
            // runs only for axis-value targets.
            if (m_targetCoordSystem == AnnotationTargetCoordinates.AxisValues)
            {
                if (null == m_Parent) return;

                ViewPie3D viewPie3D = m_Parent as ViewPie3D;

                // Holds the current target position in 3D space, not a screen point; it is used
                // for the camera distance and for the plane below.
                SharpDX.Vector3 vTargetScreenCoord = new SharpDX.Vector3((float)m_pnTargetAxisValues.m_dX, (float)m_pnTargetAxisValues.m_dY, (float)m_pnTargetAxisValues.m_dZ);

                // Manipulate annotation in XYZ axis                
                viewPie3D.m_Chart.rbiwc = viewPie3D.m_Chart.m_viewPie3D;
                Ray vRay = viewPie3D.CreatePickRay(new SharpDX.Vector2(x, y));

                m_vVector = new SharpDX.Vector3(vRay.Direction.X, vRay.Direction.Y, vRay.Direction.Z);
                m_vVector.Normalize();

                // A hit slice takes priority: the target snaps to that slice's outline point.
                object objectFound = viewPie3D.HitTestPieSlices((int)x, (int)y, new ButtonState(), vRay, false);

                //Get the base for the annotation line, based on 3DPie and the collided pieslice
                if (null != objectFound)
                {
                    PieSlice slice = (PieSlice)objectFound;
                    
                    //The pie slice clicked needs to be dedicated into the annotation holder, AND passed back to pie for visual update
                    m_pnTargetAxisValues.m_dX = slice.m_outlinePoint.X;
                    m_pnTargetAxisValues.m_dY = slice.m_outlinePoint.Y;
                    m_pnTargetAxisValues.m_dZ = slice.m_outlinePoint.Z;
                }
                else
                //When clicked outside the pie, move the target on a plane facing the viewer
                {
                    //When the pointer does not point to the Pie, we want to have an intersection on a plane...
                    //..which is perpendicular to the camera line-of sight and reachea through the target point.
                    //First get the distance to the current target point from the viewer
                    float fDistance = SharpDX.Vector3.Distance(vTargetScreenCoord, viewPie3D.m_camera.cameraLocation);

                    //Scale the normalized line of sight vector from cursor position with the distance
                    m_vVector *= fDistance * 1.5f;

                    //Then create the direction vector from the target arrow, to the viewer
                    SharpDX.Vector3 vPlaneFront = vTargetScreenCoord - viewPie3D.m_camera.cameraLocation;

                    //Finally, create the Plane based on a point on the plane and a normal direction (towards the viewer)
                    m_planePolygon3DCoords = new SharpDX.Plane(vTargetScreenCoord, vPlaneFront);

                    //Evaluate the intersection, which retuns the collision point in out variable vIntersectionPoint, if ther is intersection..
                    //..it will become the new target point for the annotation
                    //..otherwise, there is not much to do..
                    SharpDX.Vector3 vIntersectionPoint;
                    // The plane passes through the current target with its normal along the
                    // camera-to-target line; if the ray misses it, the target keeps its previous
                    // value.
                    if (m_planePolygon3DCoords.Intersects(ref vRay, out vIntersectionPoint))
                    {
                        m_pnTargetAxisValues.m_dX = vIntersectionPoint.X;
                        m_pnTargetAxisValues.m_dY = vIntersectionPoint.Y;
                        m_pnTargetAxisValues.m_dZ = vIntersectionPoint.Z;
                    }
                }
            }
            else
            {
                m_targetScreenCoord.m_dX = x;
                m_targetScreenCoord.m_dY = y;
            }
        }

        /// <summary>
        /// Only the sign of change is used: change = -120 with a step of 1 gives -1, and change = 0
        /// counts as positive, giving +1. Other event types are ignored.
        /// </summary>
        protected override void HandleWheelStateChanged(int change, UserInteractiveDeviceEventType eventType)
        {
            if (eventType == UserInteractiveDeviceEventType.WheelScrolled)
            {
                m_dWheelChange = (change < 0 ? -m_dWheelChangeStep : m_dWheelChangeStep);

                ApplyWheelChangeOnTarget();
            }
        }

        /// <summary>
        /// When the annotation has been disposed by its owner and is still attached to a view and
        /// chart, it removes the owner from the pie view's annotation list.
        /// </summary>
        internal override void rbriy(ChartNode owner)
        {
            if (m_bIsDisposedByOwner && m_Parent != null && m_Chart != null)
            {
                if (m_Chart.m_viewPie3D.m_listAnnotations != null)
                    m_Chart.m_viewPie3D.m_listAnnotations.Remove((Annotation3DPie)owner);
            }
        }

        /// <summary>
        /// Moves the target along the normalized pick ray through the last mouse position. With a
        /// direction of (0, 0, 1) and a change of -1, only Z drops by 1.
        /// </summary>
        protected override void ApplyWheelChangeOnTarget()
        {
            if (null == m_Parent) return;

            ViewPie3D viewPie3D = m_Parent as ViewPie3D;

            Ray vRay = viewPie3D.CreatePickRay(new SharpDX.Vector2(m_iMouseX, m_iMouseY));
            m_vVector.X = vRay.Direction.X;
            m_vVector.Y = vRay.Direction.Y;
            m_vVector.Z = vRay.Direction.Z;
            m_vVector.Normalize();

            m_pnTargetAxisValues.m_dX += m_vVector.X * m_dWheelChange;
            m_pnTargetAxisValues.m_dY += m_vVector.Y * m_dWheelChange;
            m_pnTargetAxisValues.m_dZ += m_vVector.Z * m_dWheelChange;
        
            //This is to force repaint..    
            OnPropertyChanged(this, this, 0, "");
        }

        #endregion

        #region Internal properties

        internal override void FreeDrawData(ElvaRo.Common.InternalEnums.FreeDrawDataReason reason = ElvaRo.Common.InternalEnums.FreeDrawDataReason.None)
        {
            // The projection is disposed first so that the crosshair draw data does not outlive
            // the draw data the base releases.
            if (m_ddTargetProjection != null)
                ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_ddTargetProjection);

            base.FreeDrawData(reason);
        }

        #endregion

        #region Fields

        /// <summary>
        /// to determinate in which direction the wheel is scrolling in iteration.
        /// </summary>
        [NonSerialized]
        SharpDX.Vector3 m_vVector;

        /// <summary>
        /// to determine the preliminary plane on which the vObjectIntersection should be located
        /// </summary>
        [NonSerialized]
        SharpDX.Plane m_planePolygon3DCoords;

        #endregion

        #region Internal methods

        /// <summary>
        /// Marks the draw data as dirty when reparenting changes anything; if the flag array is
        /// missing, it is created with two entries.
        /// </summary>
        internal override bool SetNewParent(IChartNodeInt iOwner)
        {
            bool bDirty = base.SetNewParent(iOwner);

            if (bDirty)
            {
                if (null != m_aIsDrawDataDirty) m_aIsDrawDataDirty[0] = true;
                else m_aIsDrawDataDirty = new bool[2];
            }

            return bDirty;
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Hidden from property browsers; it returns null whenever the parent is not a ViewPie3D.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.Description("m_Parent view.")]
        public ElvaRo.WPF.Charting.Views.ViewPie3D.ViewPie3D OwnerView
        {
            get
            {
                return m_Parent as ElvaRo.WPF.Charting.Views.ViewPie3D.ViewPie3D;
            }
        }

        [System.ComponentModel.Description("Location coordinate system selection.")]
        public CoordinateSystem3DPie LocationCoordinateSystem
        {
            get { return m_locationCoordSystem; }
            set
            {
                m_locationCoordSystem = value;

                // Only the two pie values are mirrored into the base field; any other value leaves
                // the base system unchanged.
                if (m_locationCoordSystem == CoordinateSystem3DPie.ScreenCoordinates)
                {
                    base.m_locationCoordSystem = ElvaRo.WPF.Charting.CoordinateSystem.ScreenCoordinates;
                }
                else if (m_locationCoordSystem == CoordinateSystem3DPie.RelativeCoordinatesToTarget)
                {
                    base.m_locationCoordSystem = ElvaRo.WPF.Charting.CoordinateSystem.RelativeCoordinatesToTarget;
                }

                // this is nothing but cheap trick for updating rendering :-) 
                OnPropertyChanged(this, this, 0, ""); 
            }
        }

        #endregion
    }
}
