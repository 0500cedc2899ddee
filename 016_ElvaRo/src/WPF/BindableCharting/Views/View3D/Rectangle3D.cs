/*
 * Places a flat rectangle in a 3D chart view and prepares it for rendering and mouse hit testing.
 * Each dependency property has a change callback that copies the new value into a matching
 * internal field, so render and hit-test code reads fields rather than calling GetValue. Size
 * changes set a dirty flag, and RebuildDrawData later turns size and fill into renderer draw data.
 * CalculateWorldTransformMatrix then places that data using center and rotation, and it refreshes
 * the mouse data that IsPositionOver needs. Draw data and mouse data are therefore valid only
 * after a rebuild followed by a transform update.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Collections.Generic;
using SharpDX;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.TypeConverters;
using ElvaRo.Common.InternalEnums;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

namespace ElvaRo.WPF.BindableCharting.Views.View3D
{
	/// <summary>
	/// Rectangle in 3D
	/// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Rectangle in 3D.")]
    public class Rectangle3D : TransparencyRenderItem
	{
        #region Fields

        /// <summary>
        /// Cached copy of the Center property, in axis values rather than world coordinates; the
        /// axis objects convert it when the rectangle is placed.
        /// </summary>
        internal PointDoubleXYZ m_center;
        
        /// <summary>
        /// Each callback below returns early when the new value equals the cached field. That guard
        /// is what stops CreateCenter, CreateRotation and similar methods from recursing when they
        /// call SetCurrentValue.
        /// </summary>
        public static readonly DependencyProperty CenterProperty =
            DependencyProperty.Register("Center", typeof(PointDoubleXYZ), typeof(Rectangle3D), new PropertyMetadata(null, CenterChanged));

        /// <summary>
        /// Rotation angles are in degrees around X, Y and Z; they are converted to radians where
        /// the matrices are built.
        /// </summary>
        public static readonly DependencyProperty RotationProperty =
            DependencyProperty.Register("Rotation", typeof(PointDoubleXYZ), typeof(Rectangle3D), new PropertyMetadata(null, RotationChanged));
        
        public static readonly DependencyProperty FillProperty =
            DependencyProperty.Register("Fill", typeof(RectangleFill), typeof(Rectangle3D), new PropertyMetadata(null, FillChanged));
        
        public static readonly DependencyProperty SizeProperty =
            DependencyProperty.Register("Size", typeof(SizeDoubleXY), typeof(Rectangle3D), new PropertyMetadata(null, SizeChanged));
        
        /// <summary>
        /// Axis bindings default to Primary in the metadata, which matches the fields set by the
        /// first two constructors.
        /// </summary>
        public static readonly DependencyProperty XAxisBindingProperty =
            DependencyProperty.Register("XAxisBinding", typeof(Axis3DBinding), typeof(Rectangle3D), new PropertyMetadata(Axis3DBinding.Primary, XAxisBindingChanged));
        
        public static readonly DependencyProperty YAxisBindingProperty =
            DependencyProperty.Register("YAxisBinding", typeof(Axis3DBinding), typeof(Rectangle3D), new PropertyMetadata(Axis3DBinding.Primary, YAxisBindingChanged));
        
        public static readonly DependencyProperty ZAxisBindingProperty =
            DependencyProperty.Register("ZAxisBinding", typeof(Axis3DBinding), typeof(Rectangle3D), new PropertyMetadata(Axis3DBinding.Primary, ZAxisBindingChanged));
        
        public static readonly DependencyProperty VisibleProperty =
          DependencyProperty.Register("Visible", typeof(bool), typeof(Rectangle3D), new PropertyMetadata(true, VisibleChanged));

        /// <summary>
        /// The fields from here to m_zAxisBinding mirror their dependency properties; the setter
        /// methods keep each pair in step.
        /// </summary>
        internal PointDoubleXYZ m_rotation;
        internal RectangleFill m_rectangleFill;
        internal SizeDoubleXY m_size;
        internal Axis3DBinding m_xAxisBinding;
        internal Axis3DBinding m_yAxisBinding;
        internal Axis3DBinding m_zAxisBinding;
        
        /// <summary>
        /// Resolved axes come from the owning View3D. They stay null until an owner is known and
        /// are filled in by the axis-binding setters or by UpdateAxesFromOwner.
        /// </summary>
        [NonSerialized]
        internal Axis3DBase m_xAxis;
        
        [NonSerialized]
        internal Axis3DBase m_yAxis;
        
        [NonSerialized]
        internal Axis3DBase m_zAxis;
        
        /// <summary>
        /// Renderer-built geometry for the rectangle. It is null until RebuildDrawData runs, and
        /// hit testing and mouse-point updates do nothing while it is null.
        /// </summary>
        [NonSerialized]
        internal DrawData m_dd;
        
        /// <summary>
        /// Scale, rotation and translation combined by CalculateWorldTransformMatrix; it is passed
        /// by reference to the renderer when mouse points are updated.
        /// </summary>
        [NonSerialized]
        internal Matrix m_worldTransformMatrice = Matrix.Identity;
        
        /// <summary>
        /// Starts true so the first render builds draw data. It is set again by size changes, owner
        /// changes, FreeDrawData and deserialization.
        /// </summary>
        [NonSerialized]
        internal bool m_bIsDrawDataDirty = true;
        
        /// <summary>
        /// Normal buffers that the renderer fills in UpdateMousePoints and reads back in
        /// IsPositionOverDrawData. They start empty and are passed by reference so the renderer can
        /// replace them.
        /// </summary>
        [NonSerialized]
        private Vector3[] m_aV3NormalTextured = new Vector3[0];
        
        [NonSerialized]
        private Vector3[] m_aV3NormalNonTextured = new Vector3[0];

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Constructor for Rectangle3D. Intializes ready to use Rectangle3D.
        /// </summary>
        public Rectangle3D()
        {
            // The default constructors have no View3D yet, so only the binding fields are stored;
            // the axes are resolved later when an owner is set.
            this.m_xAxisBinding = Axis3DBinding.Primary;
            this.m_yAxisBinding = Axis3DBinding.Primary;
            this.m_zAxisBinding = Axis3DBinding.Primary;

            Construct();
        }

        /// <summary>
        /// Constructor for Rectangle3D. Intializes ready to use Rectangle3D.
        /// </summary>
        /// <param name="owner">In Rectangle3D, owner always is View3D</param>
        public Rectangle3D(View3D owner)
            : base(owner)
        {
            this.m_xAxisBinding = Axis3DBinding.Primary;
            this.m_yAxisBinding = Axis3DBinding.Primary;
            this.m_zAxisBinding = Axis3DBinding.Primary;

            Construct();
        }

        /// <summary>
        /// Constructor for Rectangle3D. Intializes ready to use Rectangle3D.
        /// </summary>
        /// <param name="owner">In Rectangle3D, owner always is View3D</param>
        public Rectangle3D(View3D owner, Axis3DBinding xAxis, Axis3DBinding yAxis, Axis3DBinding zAxis)
            : base(owner)
        {
            // The fields are assigned before SetCurrentValue. When the binding callbacks fire they
            // find the field already equal to the new value and return, so no chart invalidation
            // happens during construction.
            this.m_xAxisBinding = xAxis;
            this.m_yAxisBinding = yAxis;
            this.m_zAxisBinding = zAxis;

            this.SetCurrentValue(XAxisBindingProperty, m_xAxisBinding);
            this.SetCurrentValue(YAxisBindingProperty, m_yAxisBinding);
            this.SetCurrentValue(ZAxisBindingProperty, m_zAxisBinding);

            Construct();
        }

        /// <summary>
        /// Initialize sub-nodes.
        /// </summary>
        protected virtual void Construct()
        {
            // Every sub-node gets a default here, so Center, Rotation, Fill and Size are never
            // null after construction.
            CreateCenter();
            CreateRotation();
            CreateFill();
            CreateSize();
        }

        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            // Sub-nodes are disposed only on the managed path; the references are cleared either
            // way before the base class runs.
            if (disposing)
            {
                if (m_rotation != null)
                {
                    m_rotation.Dispose();
                }
                if (m_center != null)
                {
                    m_center.Dispose();
                }
                if (m_size != null)
                {
                    m_size.Dispose();
                }
                if (m_rectangleFill != null)
                {
                    m_rectangleFill.Dispose();
                }
            }
            m_rotation = null;
            m_center = null;
            m_size = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Create sub-node.
        /// </summary>
        private void CreateCenter()
        {
            // The field is assigned before SetCurrentValue, so CenterChanged sees an equal value
            // and returns instead of calling SetCenter again. The default center is the origin (0,
            // 0, 0) in axis values.
            m_center = new PointDoubleXYZ(this, 0, 0, 0);
            this.SetCurrentValue(CenterProperty, m_center);
        }

        /// <summary>
        /// Create sub-node.
        /// </summary>
        private void CreateRotation()
        {
            // A zero rotation leaves the rectangle lying flat in the X–Z plane, as GetPoints
            // shows.
            m_rotation = new PointDoubleXYZ(this, 0, 0, 0);
            this.SetCurrentValue(RotationProperty, m_rotation);
        }

        /// <summary>
        /// Create sub-node.
        /// </summary>
        private void CreateFill()
        {
            m_rectangleFill = new RectangleFill(this);
            this.SetCurrentValue(FillProperty, m_rectangleFill);
        }

        /// <summary>
        /// Create sub-node.
        /// </summary>
        private void CreateSize()
        {
            // Default size is 10 by 10; GetPoints treats width as the X extent and height as the Z
            // extent.
            m_size = new SizeDoubleXY(this, 10, 10);
            this.SetCurrentValue(SizeProperty, m_size);
        }

        /// <summary>
        /// A non-null value is adopted and re-parented to this rectangle. Null is replaced by a
        /// fresh default, whose SetCurrentValue overwrites the null property value.
        /// </summary>
        private void SetCenter(PointDoubleXYZ value)
        {
            m_center = value;
            if (m_center != null)
            {
                m_center.SetSubNodeOwners(this);
            }
            else
            {
                CreateCenter();
            }
        }

        /// <summary>
        /// Same pattern as SetCenter. No dirty flag is needed because rotation only feeds the world
        /// matrix, not the draw data.
        /// </summary>
        private void SetRotation(PointDoubleXYZ value)
        {
            m_rotation = value;
            if (m_rotation != null)
            {
                m_rotation.SetSubNodeOwners(this);
            }
            else
            {
                CreateRotation();
            }
        }

        /// <summary>
        /// Adopts the new fill or replaces null with a default. The fill's texture handle and image
        /// data are read when draw data is built.
        /// </summary>
        private void SetFill(RectangleFill value)
        {
            m_rectangleFill = value;
            if (m_rectangleFill != null)
            {
                m_rectangleFill.SetSubNodeOwners(this);
            }
            else
            {
                CreateFill();
            }
        }

        /// <summary>
        /// Size is the only sub-node whose change makes the draw data dirty, because width and
        /// height are baked into the geometry by MakeRectangleDrawData3D.
        /// </summary>
        private void SetSize(SizeDoubleXY value)
        {
            m_size = value;
            if (m_size != null)
            {
                m_size.SetSubNodeOwners(this);
            }
            else
            {
                CreateSize();
            }
            m_bIsDrawDataDirty = true;
        }

        /// <summary>
        /// Without an owner only the binding is stored. UpdateAxesFromOwner resolves the axis
        /// later, from SetSubNodeOwners or from RebuildDrawData.
        /// </summary>
        private void SetXAxisBinding(Axis3DBinding value)
        {
            m_xAxisBinding = value;
            if (m_owner == null)
            {
                return;
            }
            // Any value other than Primary selects the secondary axis.
            if (m_xAxisBinding == Axis3DBinding.Primary)
            {
                m_xAxis = (m_owner as View3D).m_XAxisPrimary3D;
            }
            else
            {
                m_xAxis = (m_owner as View3D).m_XAxisSecondary3D;
            }
        }

        private void SetYAxisBinding(Axis3DBinding value)
        {
            m_yAxisBinding = value;
            if (m_owner == null)
            {
                return;
            }
            if (m_yAxisBinding == Axis3DBinding.Primary)
            {
                m_yAxis = (m_owner as View3D).m_YAxisPrimary3D;
            }
            else
            {
                m_yAxis = (m_owner as View3D).m_YAxisSecondary3D;
            }
        }

        private void SetZAxisBinding(Axis3DBinding value)
        {
            m_zAxisBinding = value;
            if (m_owner == null)
            {
                return;
            }
            if (m_zAxisBinding == Axis3DBinding.Primary)
            {
                m_zAxis = (m_owner as View3D).m_ZAxisPrimary3D;
            }
            else
            {
                m_zAxis = (m_owner as View3D).m_ZAxisSecondary3D;
            }
        }

        #endregion Constructors

        #region Methods

        // Public Methods

        public virtual void FreeDrawData()
        {
            // With no renderer this returns before doing anything, so the dirty flag and texture
            // stay as they are.
            View3D view3D = m_owner as View3D;
            if (view3D == null || view3D.m_chart == null || view3D.m_chart.m_rd == null)
            {
                return;
            }
            // Dirty is set so the next render pass calls RebuildDrawData instead of working with a
            // null m_dd.
            DrawData.DisposeAndNull(ref m_dd);
            m_bIsDrawDataDirty = true;
            // A non-negative texture value is treated as a live renderer texture; DisposeTexture
            // receives it by reference so it can reset the handle.
            if (m_rectangleFill.m_texture >= 0)
            {
                m_chart.DisposeTexture(ref m_rectangleFill.m_texture);
            }
        }

        /// <summary>
        /// Called when m_bIsDrawDataDirty is set. Without an owner View3D, a chart or a renderer it
        /// returns and leaves the flag set, so the rebuild is tried again later.
        /// </summary>
        internal void RebuildDrawData()
        {
            View3D view3D = m_owner as View3D;
            if (view3D == null || view3D.m_chart == null || view3D.m_chart.m_rd == null)
            {
                return;
            }
            // Axes are resolved here if no owner assignment has supplied them yet.
            if (m_xAxis == null || m_yAxis == null || m_zAxis == null)
            {
                UpdateAxesFromOwner();
            }

            // The previous draw data is released before the renderer writes a new object into m_dd
            // by reference.
            DrawData.DisposeAndNull(ref m_dd);
            // Only size and fill feed the geometry; center and rotation are applied afterwards
            // through the world matrix. The texture handle is passed by reference so the renderer
            // can create or reuse it, and the fill layout maps to the renderer's Stretch or Tile.
            view3D.m_chart.m_rd.MakeRectangleDrawData3D
                (
                m_size.m_dWidth, 
                m_size.m_dHeight, 
                m_rectangleFill.m_iImageAlpha, 
                m_rectangleFill.m_bUseImage, 
                m_rectangleFill.m_enumLayout == FillLayout.Stretch ? ElvaRo.RenderingDefinitions.BitmapFillLayout.Stretch : ElvaRo.RenderingDefinitions.BitmapFillLayout.Tile, 
                m_rectangleFill.m_iImageWidth, 
                m_rectangleFill.m_iImageHeight, 
                m_rectangleFill.m_bitmapData, 
                m_rectangleFill.m_iTileCountWidth, 
                m_rectangleFill.m_iTileCountHeight, 
                m_rectangleFill.m_material.m_material, 
                view3D.m_camera.m_vLocation, 
                ref m_rectangleFill.m_texture,
                ref m_dd
                );

            // Triangle ordering is requested only when the transparency mode is OrderingTriangles.
            m_bRequireOrderingOfTriangles = m_transparencyRenderMode == TransparencyRenderMode.OrderingTriangles;
            m_bIsDrawDataDirty = false;
        }

        /// <summary>
        /// Needs resolved axes and a Rotation sub-node. The matrix is recomputed from current
        /// values on every call, so center and rotation changes need no rebuild of the draw data.
        /// </summary>
        internal void CalculateWorldTransformMatrix(View3D view3D)
        {
            const double degtorad = System.Math.PI / 180;
            // SharpDX takes yaw, pitch and roll in that order, so rotation Y is yaw, X is pitch
            // and Z is roll. For example, a Y rotation of 90 gives a yaw of π/2, about 1.5708
            // radians.
            Matrix rotation = Matrix.RotationYawPitchRoll((float)(degtorad * m_rotation.m_dY), (float)(degtorad * m_rotation.m_dX), (float)(degtorad * m_rotation.m_dZ));
            // Each center component is converted from axis values to world coordinates, using the
            // view dimension along the same direction as the span.
            float TranslationX = m_xAxis.ValueToCoordW(m_center.m_dX, view3D.m_dimensions.m_dWidth);
            float TranslationY = m_yAxis.ValueToCoordW(m_center.m_dY, view3D.m_dimensions.m_dHeight);
            float TranslationZ = m_zAxis.ValueToCoordW(m_center.m_dZ, view3D.m_dimensions.m_dDepth);

            Matrix scale = Matrix.Scaling(1.0f, 1.0f, 1.0f);
            // With row vectors this applies scale first, then rotation, then translation, so the
            // rectangle spins about its own center before being moved. The scale is identity.
            m_worldTransformMatrice = scale * rotation * Matrix.Translation(TranslationX, TranslationY, TranslationZ);

            // Mouse data is refreshed right away so hit tests follow the new placement.
            UpdateMousePoints();
        }
        /// <summary>
        /// Resolves all three axes from the owner's primary or secondary axis according to the
        /// stored bindings; it does nothing without an owner.
        /// </summary>
        void UpdateAxesFromOwner()
        {
            if (m_owner == null)
            {
                return;
            }

            if (m_xAxisBinding == Axis3DBinding.Primary)
            {
                m_xAxis = (m_owner as View3D).m_XAxisPrimary3D;
            }
            else
            {
                m_xAxis = (m_owner as View3D).m_XAxisSecondary3D;
            }

            if (m_yAxisBinding == Axis3DBinding.Primary)
            {
                m_yAxis = (m_owner as View3D).m_YAxisPrimary3D;
            }
            else
            {
                m_yAxis = (m_owner as View3D).m_YAxisSecondary3D;
            }

            if (m_zAxisBinding == Axis3DBinding.Primary)
            {
                m_zAxis = (m_owner as View3D).m_ZAxisPrimary3D;
            }
            else
            {
                m_zAxis = (m_owner as View3D).m_ZAxisSecondary3D;
            }
        }
        /// <summary>
        /// Field initializers do not run during deserialization, so the non-serialized buffers and
        /// matrix are restored to their constructed defaults here. The draw data is also marked
        /// dirty for a rebuild.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            m_aV3NormalTextured = new Vector3[0];
            m_aV3NormalNonTextured = new Vector3[0];
            m_worldTransformMatrice = Matrix.Identity;
            m_bIsDrawDataDirty = true;
        }

        /// <summary>
        /// Needs draw data and a renderer. The renderer combines m_dd with the world matrix and
        /// writes normals into the two buffers that the internal IsPositionOver later reads.
        /// </summary>
        internal void UpdateMousePoints()
        {
            if (m_dd == null || m_chart == null  || m_chart.m_rd == null)
            {
                return;
            }
            m_chart.m_rd.UpdatePolygon3DMousePoints(m_dd, ref m_worldTransformMatrice, ref m_aV3NormalTextured, ref m_aV3NormalNonTextured);
        }

		// Internal Methods

        internal override void ChildPropertyChanged(object relayer, object source, uint flags, string param)
        {
            // A size change relayed from the child invalidates the geometry; every other child
            // change only passes on to the base class.
            if (source == m_size)
            {
                m_bIsDrawDataDirty = true;
            }
            base.ChildPropertyChanged(relayer, source, flags, param);
        }

        /// <summary>
        /// Returns true if this node or any sub-node changed owner. A change of this node's own
        /// owner marks the draw data dirty.
        /// </summary>
        internal override bool SetSubNodeOwners(IChartNodeInt ownerNode)
        {
            bool b;

            b = base.SetSubNodeOwners(ownerNode);
            if(b)
            {
                m_bIsDrawDataDirty = true;
            }

            // The results are OR-ed so that a change in any sub-node is reported.
            if (m_center != null)
            {
                b |= m_center.SetSubNodeOwners(this);
            }
            if (m_rotation != null)
            {
                b |= m_rotation.SetSubNodeOwners(this);
            }
            if (m_rectangleFill != null)
            {
                b |= m_rectangleFill.SetSubNodeOwners(this);
            }
            if (m_size != null)
            {
                b |= m_size.SetSubNodeOwners(this);
            }
            // The owner may have changed, so the axes are looked up again from the new View3D.
            UpdateAxesFromOwner();

            return b;
        }
        /// <inheritdoc/>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            if (m_chart == null)
            {
                return false;
            }
            // Hit testing needs user interaction to be enabled and an active 3D view to build a
            // camera ray from.
            if (!m_bUserInteraction || m_chart.m_activeView3D == null)
            {
                return false;
            }
            if (useDIP)
            {
                // The screen coordinates are turned into pixels before the ray is built, since the
                // ray is built from pixel coordinates.
                ConvertDIPsToPixels(ref x, ref y);
            }

            SharpDX.Ray pickRay = m_chart.m_activeView3D.ConvertScreenCoordToRayFromCameraLocation(new Vector2(x, y));

            float distance = 0;

            // The hit distance is discarded; only the over/not-over answer is returned.
            return IsPositionOver(x, y, pickRay, out distance);

        }

        internal bool IsPositionOver(int x, int y, SharpDX.Ray pickRay, out float distance)
        {
            // A miss reports float.MaxValue, so a caller that keeps the nearest hit never picks a
            // miss.
            distance = float.MaxValue;
            // There is nothing to test until RebuildDrawData has produced geometry.
            if (m_dd == null)
            {
                return false;
            }
            if (!m_bUserInteraction)
            {
                return false;
            }
            if (!m_chart.IsValidRef(false))
            {
                return false;
            }
            if (m_chart.m_rd == null)
            {
                return false;
            }
            Vector3 worldCoordinate;
            // The hit test uses the normals written by the last UpdateMousePoints call; the
            // world-space hit point is discarded.
            bool bOver = m_chart.m_rd.IsPositionOverDrawData(m_dd, x, y, pickRay, m_aV3NormalTextured, m_aV3NormalNonTextured, out distance, out worldCoordinate, true);
            return bOver;
        }

        /// <summary>
        /// Returns true only when the interaction state changed during this call; m_bRefreshDraw is
        /// set to the same result.
        /// </summary>
        internal virtual bool InteractiveObjectStateChanged(UserInteractiveDeviceEventArgs eventArgs, UserInteractiveDeviceEventType eventType, SharpDX.Ray pickRay, PositionOverStatus mouseOverStatus)
        {
            // Turning interaction off forces the state back to Idle.
            if (!m_bUserInteraction)
            {
                m_interactionState = UserInteractiveObject.InteractionState.Idle;
                return false;
            }
            if (m_owner == null || m_chart == null)
            {
                return false;
            }
            if (m_chart.m_rd == null)
            {
                return false;
            }


            m_userInteractiveDeviceEventArguments = eventArgs;
            m_userInteractiveDeviceEventType = eventType;
            Double2 coord = m_chart.m_d2UserInteractiveDeviceEventCoord;
            Int32 x = (Int32)coord.X;
            Int32 y = (Int32)coord.Y;
            m_bRefreshDraw = false;
            // On a move, both the last and the current position become the new coordinate. Other
            // events keep the previous current position as the last one.
            if (eventType == UserInteractiveDeviceEventType.Moved)
            {
                m_iLastMouseX = x;
                m_iLastMouseY = y;
            }
            else
            {
                m_iLastMouseX = m_iMouseX;
                m_iLastMouseY = m_iMouseY;
            }
            m_iMouseX = x;
            m_iMouseY = y;

            //DON'T TOUCH THIS
            m_enumPrevState = m_interactionState;
            //DON'T TOUCH THIS

            if (mouseOverStatus == PositionOverStatus.Over)
            {
                m_bMouseOver = true;
            }
            if (mouseOverStatus == PositionOverStatus.NotOver)
            {
                m_bMouseOver = false;
            }

            // When the caller has not already decided, the rectangle runs its own ray hit test at
            // the stored mouse position.
            if (mouseOverStatus == PositionOverStatus.Unknown)
            {
                float distance = 0;
                m_bMouseOver = IsPositionOver(m_iMouseX, m_iMouseY, pickRay, out distance);
            }

            if (m_bMouseOver)
            {
                HandleOver();
            }
            else
            {
                HandleNotOver();
            }
            m_bRefreshDraw |= !(m_enumPrevState == m_interactionState);

            //DON'T TOUCH THIS
            return !(m_enumPrevState == m_interactionState);
            //DON'T TOUCH THIS
        }

        /// <summary>
        /// Appends the four world-space corners to coords without clearing it, and adds nothing if
        /// the owner is not a View3D. It needs resolved axes.
        /// </summary>
        internal void GetPoints<T>(ref T coords) 
            where T : IList<Vector3>
        {

            if (m_owner as View3D != null)
            {
                // For the default 10 by 10 size the half sizes are 5 and 5, giving corners
                // (-5,0,5), (5,0,5), (5,0,-5) and (-5,0,-5). These go round the perimeter in
                // order.
                float fHalfWidth = (float)(m_size.Width / 2);
                float fHalfHeight = (float)(m_size.Height / 2);
                Vector3 v_01 = new Vector3(-fHalfWidth, 0, fHalfHeight);
                Vector3 v_02 = new Vector3(fHalfWidth, 0, fHalfHeight);
                Vector3 v_03 = new Vector3(fHalfWidth, 0, -fHalfHeight);
                Vector3 v_04 = new Vector3(-fHalfWidth, 0, -fHalfHeight);
                const double degtorad = System.Math.PI / 180;
                // The same yaw, pitch and roll mapping as CalculateWorldTransformMatrix, so the
                // corners agree with the rendered placement.
                Matrix rotation = Matrix.RotationYawPitchRoll((float)(degtorad * m_rotation.m_dY), (float)(degtorad * m_rotation.m_dX), (float)(degtorad * m_rotation.m_dZ));
                v_01 = Vector3.TransformCoordinate(v_01, rotation);
                v_02 = Vector3.TransformCoordinate(v_02, rotation);
                v_03 = Vector3.TransformCoordinate(v_03, rotation);
                v_04 = Vector3.TransformCoordinate(v_04, rotation);

                View3D view3D = m_owner as View3D;
                // The center is converted from axis values to world coordinates and added to each
                // rotated corner. The corners are not taken from m_worldTransformMatrice.
                Vector3 v_offset = new Vector3(m_xAxis.ValueToCoordW(m_center.m_dX, view3D.m_dimensions.m_dWidth),
                   m_yAxis.ValueToCoordW(m_center.m_dY, view3D.m_dimensions.m_dHeight),
                   m_zAxis.ValueToCoordW(m_center.m_dZ, view3D.m_dimensions.m_dDepth));

                coords.Add(v_01 + v_offset);
                coords.Add(v_02 + v_offset);
                coords.Add(v_03 + v_offset);
                coords.Add(v_04 + v_offset);
            }


        }

        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Static callback for Center. The equality guard also covers the re-entry caused when
        /// SetCenter replaces a null value.
        /// </summary>
        internal static void CenterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Rectangle3D rect = (Rectangle3D)d;
            PointDoubleXYZ center = (PointDoubleXYZ)e.NewValue;

            if (rect.m_center == center)
                return;

            rect.SetCenter(center);
            rect.InvalidateChart(0);
        }

        internal static void RotationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Rectangle3D rect = (Rectangle3D)d;
            PointDoubleXYZ rotation = (PointDoubleXYZ)e.NewValue;

            if (rect.m_rotation == rotation)
                return;

            rect.SetRotation(rotation);
            rect.InvalidateChart(0);
        }

        internal static void FillChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Rectangle3D rect = (Rectangle3D)d;
            RectangleFill fill = (RectangleFill)e.NewValue;

            if (rect.m_rectangleFill == fill)
                return;
            
            rect.SetFill(fill);
            rect.InvalidateChart(0);
        }

        /// <summary>
        /// A new size also marks the draw data dirty through SetSize before the chart is
        /// invalidated.
        /// </summary>
        internal static void SizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Rectangle3D rect = (Rectangle3D)d;
            SizeDoubleXY size = (SizeDoubleXY)e.NewValue;

            if (rect.m_size == size)
                return;
            
            rect.SetSize(size);
            rect.InvalidateChart(0);
        }

        /// <summary>
        /// Changing a binding swaps the axis object, so ownership and dimensions are recalculated
        /// instead of making a plain redraw.
        /// </summary>
        internal static void XAxisBindingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Rectangle3D rect = (Rectangle3D)d;
            Axis3DBinding axis = (Axis3DBinding)e.NewValue;

            if (rect.m_xAxisBinding == axis)
                return;

            rect.SetXAxisBinding(axis);
            rect.InvalidateChart(
                (uint)
                (InvalidateChartFlags.InvalidateOwnership |
                InvalidateChartFlags.RecalcDimensions));
        }

        internal static void YAxisBindingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Rectangle3D rect = (Rectangle3D)d;
            Axis3DBinding axis = (Axis3DBinding)e.NewValue;
            
            if (rect.m_yAxisBinding == axis)
                return;
            
            rect.SetYAxisBinding(axis);
            // The Y binding also asks for the axis logarithmic values to be recalculated.
            rect.InvalidateChart(
                (uint)
                (InvalidateChartFlags.InvalidateOwnership |
                InvalidateChartFlags.RecalcAxisLogarithmics |
                InvalidateChartFlags.RecalcDimensions));
        }

        internal static void ZAxisBindingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Rectangle3D rect = (Rectangle3D)d;
            Axis3DBinding axis = (Axis3DBinding)e.NewValue;

            if (rect.m_zAxisBinding == axis)
                return;

            rect.SetZAxisBinding(axis);
            rect.InvalidateChart(
                (uint)
                (InvalidateChartFlags.InvalidateOwnership |
                InvalidateChartFlags.RecalcDimensions));
        }

        /// <summary>
        /// Only the inherited m_bVisible field is updated; the draw data stays as it is.
        /// </summary>
        internal static void VisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Rectangle3D p = (Rectangle3D)d;
            bool visible = (bool)e.NewValue;

            if (p.m_bVisible == visible)
                return;

            p.m_bVisible = visible;
            p.InvalidateChart(0);
        }

        // Public Properties

        /// <summary>
        /// Rectangle center location by coordinates.
        /// </summary>
        [Description("Center of rectangle.")]
        public PointDoubleXYZ Center
        {
            get { return (PointDoubleXYZ)GetValue(CenterProperty); }
            set { SetValue(CenterProperty, value); }
        }

        /// <summary>
        /// Rectangle rotation.
        /// </summary>
        [Description("Rotation of rectangle.")]
        public PointDoubleXYZ Rotation
        {
            get { return (PointDoubleXYZ)GetValue(RotationProperty); }
            set { SetValue(RotationProperty, value); }
        }

        /// <summary>
        /// Rectangle fill.
        /// </summary>
        [Description("Rectangle fill.")]
        public RectangleFill Fill
        {
            get { return (RectangleFill)GetValue(FillProperty); }
            set { SetValue(FillProperty, value); }
        }
        
        /// <summary>
        /// Rectangle size.
        /// </summary>
        [Description("Rectangle size.")]
        public SizeDoubleXY Size
        {
            get { return (SizeDoubleXY)GetValue(SizeProperty); }
            set { SetValue(SizeProperty, value); }
        }

        /// <summary>
        /// Rectangle binding to x axis.
        /// </summary>
        [Description("X axis binding.")]
        public Axis3DBinding XAxisBinding
        {
            get { return (Axis3DBinding)GetValue(XAxisBindingProperty); }
            set { SetValue(XAxisBindingProperty, value); }
        }

        /// <summary>
        /// Rectangle binding to y axis.
        /// </summary>
        [Description("Y axis binding.")]
        public Axis3DBinding YAxisBinding
        {
            get { return (Axis3DBinding)GetValue(YAxisBindingProperty); }
            set { SetValue(YAxisBindingProperty, value); }
        }

        /// <summary>
        /// Rectangle binding to z axis.
        /// </summary>
        [Description("Z axis binding.")]
        public Axis3DBinding ZAxisBinding
        {
            get { return (Axis3DBinding)GetValue(ZAxisBindingProperty); }
            set { SetValue(ZAxisBindingProperty, value); }
        }


        /// <summary>
        /// Determines whether the rectangle is visible or not.
        /// </summary>
        [Description("Visible.")]
        public bool Visible
        {
            get { return (bool)GetValue(VisibleProperty); }
            set { SetValue(VisibleProperty, value); }
        }


		#endregion Properties

        /// <summary>
        /// Freezable cloning creates a fresh instance through the default constructor, which
        /// already has default sub-nodes.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new Rectangle3D();
        }
    }
}
