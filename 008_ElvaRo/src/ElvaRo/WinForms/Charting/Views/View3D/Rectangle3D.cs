/*
 * Defines a rectangle placed in a 3D chart view, the fill that styles it, and the base class that
 * carries its transparency render mode. A Rectangle3D owns center, rotation, size and fill
 * sub-nodes, and its three axis bindings pick which of the parent View3D's primary or secondary
 * axes map the center into view coordinates; ResolveAxes caches the chosen axes. CreateGraphics
 * has m_rd build a model from the size and fill and clears the dirty flag. Update then builds the
 * world matrix from rotation and mapped center and refreshes the world-space points that the hit
 * test reads. Size and fill changes set the dirty flag so the model is rebuilt, while center and
 * rotation changes only need Update; RectangleFill hands its own dirty state to its parent
 * rectangle each time it raises a change.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using MessageSeverity = ElvaRo.WPF.BindableCharting.MessageSeverity;
using Model3D = ElvaRo.RenderingEngine.DrawData;
using RGBDataContainer = ElvaRo.RenderingDefinitions.IBitmapData;

namespace ElvaRo.WinForms.Charting.Views.View3D
{   
    /// <summary> Rectangle in 3D.</summary>
    [Serializable]
    [System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
    [System.ComponentModel.Description("Rectangle in 3D.")]
    public class Rectangle3D : TransparencyRenderItem
    {
        internal bool m_bIgnoreDepth = false;
        /// <summary>
        /// Center is given in axis values, not view coordinates: Update and GetCornerPoints map
        /// each component through the bound axis.
        /// </summary>
        internal PointDoubleXYZ m_center = null;
        /// <summary>
        /// Rotation angles are in degrees; Y is used as yaw, X as pitch and Z as roll when the
        /// rotation matrix is built.
        /// </summary>
        internal PointDoubleXYZ m_rotation = null;        
        internal RectangleFill m_rectangleFill = null;
        internal bool m_bCreateDefaultOnNull = true; // a null sub-node is replaced by a new default
        /// <summary>
        /// Width and height go into the model as they are, with no axis mapping, unlike the center;
        /// CreateSize sets a default of 10 by 10.
        /// </summary>
        internal SizeDoubleXY m_size = null;
        /// <summary>
        /// Each binding selects the primary or secondary axis of the parent view; the matching axis
        /// object is cached in m_xAxis, m_yAxis or m_zAxis.
        /// </summary>
        internal Axis3DBinding m_xAxisBinding = Axis3DBinding.Primary;
        internal Axis3DBinding m_yAxisBinding = Axis3DBinding.Primary;
        internal Axis3DBinding m_zAxisBinding = Axis3DBinding.Primary;

        #region PUBLIC_PROPERTIES
        /// <summary>  Draw without the depth test, so that nothing in the scene can hide this rectangle.  </summary>
        [System.ComponentModel.Description("Draw without the depth test, so that nothing in the scene can hide this rectangle.")]
        public bool IgnoreDepth
        {
            get
            {
                return m_bIgnoreDepth;
            }
            set
            {
                // A change is raised only when the value differs, so assigning the same value
                // again is silent.
                if (m_bIgnoreDepth != value)
                {
                    m_bIgnoreDepth = value;
                    ExecPropertyChanged(this, this, 0, "");
                }
            }
        }

        /// <summary> Center of rectangle.</summary>
        [System.ComponentModel.Description("Center of rectangle.")]
        public PointDoubleXYZ Center
        {
            get
            {
                return m_center;
            }
            set
            {
                // A null value is replaced by a new default center while m_bCreateDefaultOnNull is
                // set. The center does not mark the model dirty because it only enters the world
                // matrix that Update builds.
                SetCenter(value);
                ExecPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary> Rotation of rectangle.</summary>
        [System.ComponentModel.Description("Rotation of rectangle.")]
        public PointDoubleXYZ Rotation
        {
            get
            {
                return m_rotation;
            }
            set
            {
                // As with Center, a rotation change leaves the model as it is and takes effect on
                // the next Update.
                SetRotation(value);
                ExecPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary> Rectangle fill.</summary>
        [System.ComponentModel.Description("Rectangle fill.")]
        public RectangleFill Fill
        {
            get
            {
                return m_rectangleFill;
            }
            set
            {
                // The fill is re-parented to this rectangle, so its own change reports can set
                // this rectangle's dirty flag.
                SetRectangleFill(value);
                ExecPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary> Rectangle size.</summary>
        [System.ComponentModel.Description("Rectangle size.")]
        public SizeDoubleXY Size
        {
            get
            {
                return m_size;
            }
            set
            {
                // SetSize marks the model dirty because width and height are built into the model
                // geometry.
                SetSize(value);
                ExecPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary> X axis binding.</summary>
        [System.ComponentModel.Description("X axis binding.")]
        public Axis3DBinding XAxisBinding
        {
            get
            {
                return m_xAxisBinding;
            }
            set
            {
                // The cached X axis is updated from the new binding before the change is raised;
                // the event category value here differs from the one the Y binding uses.
                SetXAxisBinding(value);
                ExecPropertyChanged(this, this, 96, "");
            }
        }

        /// <summary> Y axis binding.</summary>
        [System.ComponentModel.Description("Y axis binding.")]
        public Axis3DBinding YAxisBinding
        {
            get
            {
                return m_yAxisBinding;
            }
            set
            {
                SetYAxisBinding(value);
                // Same pattern as XAxisBinding, but with its own event category value.
                ExecPropertyChanged(this, this, 4192, "");
            }
        }

        /// <summary> Z axis binding.</summary>
        [System.ComponentModel.Description("Z axis binding.")]
        public Axis3DBinding ZAxisBinding
        {
            get
            {
                return m_zAxisBinding;
            }
            set
            {
                SetZAxisBinding(value);
                ExecPropertyChanged(this, this, 96, "");
            }
        }

        /// <summary> Visible.</summary>
        [System.ComponentModel.Description("Visible.")]
        public bool Visible
        {
            get
            {
                return m_bVisible;
            }
            set
            {
                // Unlike IgnoreDepth, a change is raised even when the value is the same.
                m_bVisible = value;
                ExecPropertyChanged(this, this, 0, "");
            }
        }
        #endregion PUBLIC_PROPERTIES

        #region NONSERIALIZED
        /// <summary>
        /// Cached axis objects, looked up from the bindings by ResolveAxes or by the binding
        /// setters. They are not serialized, so after loading they stay null until they are
        /// resolved again.
        /// </summary>
        [NonSerialized()]
        internal Axes.Axis3DBase m_xAxis=null; // cache
        [NonSerialized()]
        internal Axes.Axis3DBase m_yAxis=null;
        [NonSerialized()]
        internal Axes.Axis3DBase m_zAxis=null;
        /// <summary>
        /// Model built by CreateGraphics and released by FreeDrawData; while it is null,
        /// IsPositionOver reports no hit and UpdatePositionBounds does nothing.
        /// </summary>
        [NonSerialized()]
        internal Model3D m_model;
        /// <summary>
        /// World transform written by Update: rotation about the rectangle's own origin, then
        /// translation to the mapped center.
        /// </summary>
        [NonSerialized()]
        internal SharpDX.Matrix m_matWorld = SharpDX.Matrix.Identity;
        /// <summary>
        /// True when CreateGraphics must rebuild the model; it starts true so the first build
        /// always happens.
        /// </summary>
        [NonSerialized()]
        internal bool m_bDirty = true;
        /// <summary>
        /// World-space positions and face normals that UpdatePositionBounds passes to m_rd and that
        /// the hit test reads; both start as empty arrays.
        /// </summary>
        [NonSerialized()]
        private SharpDX.Vector3[] m_3dsModelPositionsWorld = new SharpDX.Vector3[0];
        [NonSerialized()]
        private SharpDX.Vector3[] m_3dsModelFacesNormals = new SharpDX.Vector3[0];
        #endregion NONSERIALIZED

        #region CONSTRUCTORS

        /// <summary>
        /// Creates the default sub-nodes without an owner view.
        /// </summary>
        public Rectangle3D():base()
        {
            Construct();
        }

        /// <summary> Internal constructor.</summary>
        public Rectangle3D(View3D owner)
            : base(owner)
        {
            Construct();
        }

        /// <summary> Internal constructor.</summary>
        /// <param name="owner"></param>
        public Rectangle3D(View3D owner, Axis3DBinding xAxis, Axis3DBinding yAxis, Axis3DBinding zAxis)
            : base(owner)
        {
            // Only the bindings are stored here; ResolveAxes looks up the axis objects from them
            // later.
            m_xAxisBinding = xAxis;
            m_yAxisBinding = yAxis;
            m_zAxisBinding = zAxis;
            Construct();
        }

        /// <summary>
        /// Creates a default center (0,0,0), rotation (0,0,0), fill and 10 by 10 size, each with
        /// this rectangle as parent; derived classes may override it.
        /// </summary>
        protected virtual void Construct()
        {
            CreateCenter();
            CreateRotation();
            CreateRectangleFill();
            CreateSize();
        }
        #endregion

        #region DISPOSING
        protected override void Dispose(bool disposing)
        {
            // The model, material and sub-nodes are released only on explicit disposal, but the
            // references are cleared in both cases.
            if (disposing)
            {
                this.FreeDrawData();
                if (m_rotation != null){ m_rotation.Dispose(); }
                if (m_center != null){ m_center.Dispose(); }                
                if (m_size != null){ m_size.Dispose(); }
                if (m_rectangleFill != null) { m_rectangleFill.Dispose(); }
            }
            m_rotation = null;
            m_center = null;
            m_size = null;
            base.Dispose(disposing);
            // The fill reference stays set while base.Dispose runs and is cleared only after it
            // returns.
            m_rectangleFill = null;
        }
        #endregion

        #region CREATE
        private void CreateCenter()
        {
            m_center = new PointDoubleXYZ(this, 0.0, 0.0, 0.0);// Center vector initialization
        }
        private void CreateRotation()
        {
            m_rotation = new PointDoubleXYZ(this, 0.0, 0.0, 0.0);
        }
        private void CreateRectangleFill()
        {
            m_rectangleFill = new RectangleFill(this);
        }
        private void CreateSize()
        {
            m_size = new SizeDoubleXY(this, 10, 10);
        }
        #endregion CREATE

        #region PROPERTY_SETTERS

        private void SetCenter(PointDoubleXYZ pValue)
        {
            m_center = pValue;
            // A non-null value becomes a child of this rectangle. A null value falls back to a
            // fresh default only while m_bCreateDefaultOnNull is set; otherwise the field stays
            // null.
            if (m_center != null)
            {
                m_center.ChangeParentChartNode(this);
            }
            else if (m_bCreateDefaultOnNull)
            {
                CreateCenter();
            }
        }
        
        private void SetRotation(PointDoubleXYZ pValue)
        {
            m_rotation = pValue;
            if (m_rotation != null)
            {
                m_rotation.ChangeParentChartNode(this);
            }
            else if (m_bCreateDefaultOnNull)
            {
                CreateRotation();
            }
        }

        /// <summary>
        /// Removes this rectangle from the owning view's rectangle list, but only once
        /// m_bDisposeCompleted is set and the parent is a View3D that has a list.
        /// </summary>
        internal override void ImplDispose(ChartNode node)
        {
            View3D owner = m_Parent as View3D;
            if (m_bDisposeCompleted && owner != null && owner.m_listRectangles != null)
            {
                owner.m_listRectangles.Remove((Rectangle3D)node);
            }
        }
        #region RECTANGLE_PROPERTIES
        private void SetRectangleFill(RectangleFill pValue)
        {
            m_rectangleFill = pValue;
            if (m_rectangleFill != null)
            {
                m_rectangleFill.ChangeParentChartNode(this);
            }
            else if (m_bCreateDefaultOnNull)
            {
                CreateRectangleFill();
            }
        }

        private void SetSize(SizeDoubleXY pValue)
        {
            m_size = pValue;
            if (m_size != null)
            {
                m_size.ChangeParentChartNode(this);
            }
            else if (m_bCreateDefaultOnNull)
            {
                CreateSize();
            }
            // Set after every size assignment, including a fallback default, so the next draw
            // rebuilds the geometry.
            m_bDirty = true;
        }

        private void SetXAxisBinding(Axis3DBinding pValue)
        {
            m_xAxisBinding = pValue;
            // Without a parent the binding is stored but the cached axis is left as it is;
            // ChangeParentChartNode resolves the axes again when a parent is attached.
            if (m_Parent == null)
                return;
            View3D view = m_Parent as View3D;
            if (m_xAxisBinding == Axis3DBinding.Primary)
                m_xAxis = view.m_XAxisPrimary3D;
            else
                m_xAxis = view.m_XAxisSecondary3D;
        }

        private void SetYAxisBinding(Axis3DBinding pValue)
        {
            m_yAxisBinding = pValue;
            if (m_Parent == null)
                return;
            View3D view = m_Parent as View3D;
            if (m_yAxisBinding == Axis3DBinding.Primary)
                m_yAxis = view.m_YAxisPrimary3D;
            else
                m_yAxis = view.m_YAxisSecondary3D;
        }

        private void SetZAxisBinding(Axis3DBinding pValue)
        {
            m_zAxisBinding = pValue;
            if (m_Parent == null)
                return;
            View3D view = m_Parent as View3D;
            if (m_zAxisBinding == Axis3DBinding.Primary)
                m_zAxis = view.m_ZAxisPrimary3D;
            else
                m_zAxis = view.m_ZAxisSecondary3D;
        }
        #endregion RECTANGLE PROPERTIES
        #endregion PROPERTY_SETTERS

        #region GRAPHICS_INTERNAL

        /// <summary>
        /// Disposes the model and marks the rectangle dirty so it is rebuilt. The fill's material
        /// id is released only when the chart and m_rd exist and the id is non-negative, since -1
        /// means no material is held.
        /// </summary>
        public virtual void FreeDrawData()
        {
            LightningChart lc = m_Chart;
            Model3D.DisposeAndNull(ref m_model);
            m_bDirty = true;
            if (lc != null && lc.m_rd != null && m_rectangleFill != null && 0 <= m_rectangleFill.m_idMaterialID)
            {
                ChartExtensions.ReleaseRendererObject(lc, ref m_rectangleFill.m_idMaterialID);
            }
        }

        internal void CreateGraphics()
        {            
            // The build needs a parent View3D whose chart has m_rd; otherwise nothing is built and
            // the dirty flag stays set.
            View3D view = m_Parent as View3D;
            if (view == null || view.m_Chart == null || view.m_Chart.m_rd==null)
                return;

            // Update and GetCornerPoints call into all three axes, so any missing cached axis is
            // looked up before the model is built.
            if (m_xAxis == null || m_yAxis == null || m_zAxis == null)
            {
                ResolveAxes();
            }

            // The previous model is disposed first, so each build starts from an empty model
            // reference.
            Model3D.DisposeAndNull(ref m_model);
            // The material id is passed by reference so the call can assign or update the fill's
            // id. Width, height, image, alpha and tile counts come straight from the size and fill
            // fields; Tile maps to the tiled bitmap layout and every other FillLayout value maps
            // to stretch.
            view.m_Chart.m_rd.MakeRectangleDrawData3D(
                                                            m_size.m_dWidth,
                                                            m_size.m_dHeight,
                                                            m_rectangleFill.m_iImageAlpha,
                                                            m_rectangleFill.m_bUseImage,
                                                            m_rectangleFill.m_enumLayout == FillLayout.Tile ? ElvaRo.RenderingDefinitions.BitmapFillLayout.Tile : ElvaRo.RenderingDefinitions.BitmapFillLayout.Stretch,
                                                            m_rectangleFill.m_iImageWidth,
                                                            m_rectangleFill.m_iImageHeight,
                                                            m_rectangleFill.m_imageBits,
                                                            m_rectangleFill.m_iTileCountWidth,
                                                            m_rectangleFill.m_iTileCountHeight,
                                                            m_rectangleFill.m_material.m_3DMaterial,
                                                            view.m_camera.relativeViewPos,
                                                            ref m_rectangleFill.m_idMaterialID,
                                                            ref m_model);

            // The transparency pass flag is true only in OrderingTriangles mode and is recomputed
            // on each build.
            m_transparencyRenderpass = m_transparencyRenderMode == TransparencyRenderMode.OrderingTriangles;
            m_bDirty = false;
        }

        internal void Update(View3D view)
        {
            // Degrees are converted to radians, so a Y rotation of 90 gives a yaw of about 1.5708.
            SharpDX.Matrix rot = SharpDX.Matrix.RotationYawPitchRoll((float)(Math.PI * m_rotation.m_dY / 180.0), (float)(Math.PI * m_rotation.m_dX / 180.0), (float)(Math.PI * m_rotation.m_dZ / 180.0));
            // Each center component is mapped by its bound axis across the matching view
            // dimension; the axes must already be cached, which CreateGraphics makes sure of.
            float posX = m_xAxis.AxisValueToCoord(m_center.m_dX, view.m_dimensions.m_dWidth);
            float posY = m_yAxis.AxisValueToCoord(m_center.m_dY, view.m_dimensions.m_dHeight);
            float posZ = m_zAxis.AxisValueToCoord(m_center.m_dZ, view.m_dimensions.m_dDepth);
            SharpDX.Matrix scale = SharpDX.Matrix.Scaling(1,1,1);
            // Under SharpDX's row-vector convention, vertices are scaled first, then rotated, then
            // moved to the center; the scale here is identity.
            m_matWorld = scale * rot * SharpDX.Matrix.Translation(posX, posY, posZ);

            // The hit-test points depend on the new matrix, so they are refreshed right after it
            // changes.
            UpdatePositionBounds();
        }

        /// <summary>
        /// Looks up all three cached axes from the current bindings; without a parent it does
        /// nothing.
        /// </summary>
        internal void ResolveAxes()
        {
            if (m_Parent == null)
                return;
            View3D view = m_Parent as View3D;
            if (m_xAxisBinding == Axis3DBinding.Primary)
                m_xAxis = view.m_XAxisPrimary3D;
            else
                m_xAxis = view.m_XAxisSecondary3D;
            if (m_yAxisBinding == Axis3DBinding.Primary)
                m_yAxis = view.m_YAxisPrimary3D;
            else
                m_yAxis = view.m_YAxisSecondary3D;
            if (m_zAxisBinding == Axis3DBinding.Primary)
                m_zAxis = view.m_ZAxisPrimary3D;
            else
                m_zAxis = view.m_ZAxisSecondary3D;
        }

        /// <summary>Helper method for deserialization. Called by .NET framework.</summary>
        [System.Runtime.Serialization.OnDeserialized()]
        private void OnDeserialized(System.Runtime.Serialization.StreamingContext ctx)
        {
            // Re-initialize all the stuff that needs it..
            m_3dsModelPositionsWorld = new SharpDX.Vector3[0];
            m_3dsModelFacesNormals = new SharpDX.Vector3[0];
            // Field initializers are skipped during deserialization, so without these lines the
            // matrix would be all zeros and m_bDirty would be false, and the model would not be
            // rebuilt.
            m_matWorld = SharpDX.Matrix.Identity;
            m_bDirty = true;
        }

        internal void UpdatePositionBounds()
        {
            // Skipped when there is no model, chart or m_rd; the world-space arrays then keep
            // their previous contents.
            if (m_model == null || m_Chart == null || m_Chart.m_rd==null)
                return;
            // The model, world matrix and both arrays are passed by reference, so the call can
            // fill or replace the arrays that IsPositionOver later reads.
            m_Chart.m_rd.UpdatePolygon3DMousePoints(m_model, ref m_matWorld, ref m_3dsModelPositionsWorld, ref m_3dsModelFacesNormals);
            return;
        }

        /// <summary>Called by Owner LanneRen if Key properties or sub-properties are changed. This method is overridable.</summary>
        /// <param name="tag">Source object instance for the event.</param>
        /// <param name="sender">Sender object instance for the event.</param>
        /// <param name="ec">ChartEventCategory based bit-mask integer. Tells what kind of event was generated.</param>
        /// <param name="propName">Optional extra information.</param>
        internal override void ExecPropertyChanged(object tag, object sender, uint ec, string propName)
        {
            // Size sub-node changes arrive here with the size as sender, so they mark the model
            // for rebuild before the change is passed on.
            if (sender == this.m_size)
            {
                m_bDirty =true;
            }
            base.ExecPropertyChanged(tag, sender, ec, propName);
        }
        #endregion

        internal override bool ChangeParentChartNode(IChartNodeInt parentObj)
        {
            // The dirty flag is set only when the base reports that the parent actually changed.
            bool ret = base.ChangeParentChartNode(parentObj);
            if (ret)
                m_bDirty = true;

            // Every sub-node is re-parented to this rectangle so it follows it into the new chart;
            // the result is true if the base or any sub-node reports a change.
            if (m_center != null)
            {
                ret |= m_center.ChangeParentChartNode(this);
            }
            if (m_rotation != null)
            {
                ret |= m_rotation.ChangeParentChartNode(this);
            }            
            if (m_rectangleFill != null)
            {
                ret |= m_rectangleFill.ChangeParentChartNode(this);
            }
            if (m_size != null)
            {
                ret |= m_size.ChangeParentChartNode(this);
            }
            // Axes are re-cached from the new parent view even when nothing changed.
            ResolveAxes();
            return ret;
        }

        #region HIT_TEST
        /// <summary>Determine whether this <see cref="Rectangle3D"/> is on the given mouse coordinate. This method is useful when implementing tooltip functionality.</summary>
        /// <param name="x">Window/control mouse coordinates horizontal component.</param>
        /// <param name="y">Window/control mouse coordinates vertical component.</param>
        /// <param name="useDIP">If true the x and y coordinates are given in DIP, same as sent by mouse events.</param>
        /// <returns>True if mouse is over the rectangle, false if not.</returns>
        public override bool IsPositionOver(int x, int y, bool useDIP=false)
        {
            // No hit is possible without a chart, with user interaction turned off, or without
            // m_Chart.lmtbs, which supplies the pick ray.
            if( m_Chart == null || !m_bUserInteraction || m_Chart.lmtbs == null)
                return false;

            // DIP coordinates are converted to pixels first, so the pick ray and the test use the
            // same units.
            if(useDIP)
                DipToPixels(ref x,ref y);

            SharpDX.Ray pickRay = m_Chart.lmtbs.CreatePickRay(new SharpDX.Vector2(x, y));
            float distance = 0.0f;
            // The hit distance is discarded and only the true or false result is returned.
            return IsPositionOver(x, y, pickRay, out distance);
        }

        internal bool IsPositionOver(int x, int y, SharpDX.Ray pickRay, out float distance)
        {
            // A miss leaves distance at float.MaxValue, so a caller comparing distances ranks it
            // behind any hit.
            distance = float.MaxValue;
            if (m_model == null)
                return false;
            if (!m_bUserInteraction)
                return false;
            SharpDX.Vector3 pos;
            // The test receives the world-space positions and normals from UpdatePositionBounds,
            // so these must be current for the result to match what is drawn.
            return ChartExtensions.IsValid(m_Chart, false) && m_Chart.m_rd != null && m_Chart.m_rd.IsPositionOverDrawData(m_model, x, y, pickRay, m_3dsModelPositionsWorld, m_3dsModelFacesNormals, out distance, out pos, true);
        }

        /// <summary>Helper method for handling mouse events, should be called only by the class implementing the interactions.</summary>
        /// <param name="mouseEvent">Mouse event data.</param>
        /// <param name="eventType">Event type.</param>
        /// <param name="pickRay">Mouse cursor picking ray.</param>
        /// <param name="mouseOverStatus">Change of the mouse-over status.</param>
        /// <returns>True if the interaction state changed.</returns>
        internal virtual bool GenerateMouseEvent(UserInteractiveDeviceEventArgs mouseEvent, UserInteractiveDeviceEventType eventType, SharpDX.Ray pickRay, ElvaRo.Common.InternalEnums.PositionOverStatus mouseOverStatus)
        {
            // With interaction off, the state is forced to Idle and no change is reported, even if
            // it was not Idle before.
            if (!m_bUserInteraction)
            {
                m_eInteraction = InteractionState.Idle;
                return false;
            }

            if (m_Parent == null || m_Chart == null || m_Chart.m_rd == null)
                return false;

            // The event and its type are stored for the over and not-over handlers.
            m_tievent = mouseEvent;
            m_enumInputWhat = eventType;

            // The mouse position is read from the chart, not from the event data, and truncated to
            // integers.
            ElvaRo.RenderingDefinitions.Double2 mp = m_Chart.lmtfd;
            int x = (int)mp.X;
            int y = (int)mp.Y;

            m_bFireUserInteractiveEvent = false;
            // On button down the previous position equals the current one, so a drag starts with
            // zero movement; otherwise the previous position is the last stored one.
            if (eventType == UserInteractiveDeviceEventType.ButtonDown)
            {
                m_iMouseXPrev = x;
                m_iMouseYPrev = y;
            }
            else
            {
                m_iMouseXPrev = m_iMouseX;
                m_iMouseYPrev = m_iMouseY;
            }
            m_iMouseX = x;
            m_iMouseY = y;
            m_eInteractionPrev = m_eInteraction;

            // Over and NotOver are taken as given; only Unknown runs the pick-ray hit test here.
            if (mouseOverStatus == ElvaRo.Common.InternalEnums.PositionOverStatus.Over)
                m_bMouseOverItem = true;
            if (mouseOverStatus == ElvaRo.Common.InternalEnums.PositionOverStatus.NotOver)
                m_bMouseOverItem = false;
            if (mouseOverStatus == ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown)
            {
                float distance = 0.0f;
                m_bMouseOverItem = IsPositionOver(m_iMouseX, m_iMouseY, pickRay, out distance);
            }

            // The state before these handlers was saved in m_eInteractionPrev, so any change they
            // make can be detected below.
            if (m_bMouseOverItem)
                HandleOver();
            else
                HandleNotOver();

            // The fire flag, cleared above, ends up true when the interaction state changed, and
            // the same comparison is returned.
            m_bFireUserInteractiveEvent |= m_eInteractionPrev != m_eInteraction;
            return m_eInteractionPrev != m_eInteraction;
        }

        #endregion HIT_TEST        

        /// <summary>Adds the four corner points of the rectangle, in screen space, to the given list.</summary>
        /// <param name="points">List to add the corner points to.</param>
        internal void GetCornerPoints<T>(ref T points) where T : IList<SharpDX.Vector3>
        {
            // Nothing is added when the parent is not a View3D; otherwise exactly four points are
            // appended to the list, and existing entries are kept.
            if (m_Parent is View3D)
            {
                float halfWidth = (float)(m_size.Width / 2.0);
                float halfHeight = (float)(m_size.Height / 2.0);
                // Corners lie in the local XZ plane with y zero, width along X and height along Z;
                // the default 10 by 10 size gives (-5,0,5), (5,0,5), (5,0,-5) and (-5,0,-5).
                SharpDX.Vector3 corner1 = new SharpDX.Vector3(-halfWidth, 0f, halfHeight);
                SharpDX.Vector3 corner2 = new SharpDX.Vector3(halfWidth, 0f, halfHeight);
                SharpDX.Vector3 corner3 = new SharpDX.Vector3(halfWidth, 0f, -halfHeight);
                SharpDX.Vector3 corner4 = new SharpDX.Vector3(-halfWidth, 0f, -halfHeight);
                // The same rotation as in Update is applied to the corners before they are offset.
                SharpDX.Matrix rot = SharpDX.Matrix.RotationYawPitchRoll((float)(Math.PI * m_rotation.m_dY / 180.0), (float)(Math.PI * m_rotation.m_dX / 180.0), (float)(Math.PI * m_rotation.m_dZ / 180.0));
                corner1 = SharpDX.Vector3.TransformCoordinate(corner1, rot);
                corner2 = SharpDX.Vector3.TransformCoordinate(corner2, rot);
                corner3 = SharpDX.Vector3.TransformCoordinate(corner3, rot);
                corner4 = SharpDX.Vector3.TransformCoordinate(corner4, rot);
                View3D view = m_Parent as View3D;
                // The center is mapped through the bound axes as in Update, so the cached axes
                // must be resolved; the corner offsets are not scaled by any axis.
                SharpDX.Vector3 center = new SharpDX.Vector3(m_xAxis.AxisValueToCoord(m_center.m_dX, view.m_dimensions.m_dWidth), m_yAxis.AxisValueToCoord(m_center.m_dY, view.m_dimensions.m_dHeight), m_zAxis.AxisValueToCoord(m_center.m_dZ, view.m_dimensions.m_dDepth));
                points.Add(corner1 + center);
                points.Add(corner2 + center);
                points.Add(corner3 + center);
                points.Add(corner4 + center);
            }
        }

        public override string ToString()
        {
            return "";
        }

    }


    #region RECTANGLE
    /// <summary> Visual options.</summary>
    [Serializable]
    [System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
    [System.ComponentModel.Description("Rectangle visual properties.")]
    public class RectangleFill : ChartNode
    {
        #region NONSERIALIZED
        /// <summary>
        /// Image size and bitmap data derived from m_image by SetImage; they are not serialized and
        /// are rebuilt on deserialization.
        /// </summary>
        [NonSerialized()]
        internal int m_iImageWidth = 0;
        [NonSerialized()]
        internal int m_iImageHeight = 0;
        [NonSerialized()]
        internal RGBDataContainer m_imageBits;
        /// <summary>
        /// Material id for this fill, where -1 means none is held; it is released through
        /// ChartExtensions.ReleaseRendererObject by reference.
        /// </summary>
        [NonSerialized()]
        internal int m_idMaterialID = -1;
        #endregion NONSERIALIZED
        /// <summary>
        /// The material that Rectangle3D.CreateGraphics passes on when it builds the model.
        /// </summary>
        internal Material3D m_material = null;
        internal bool m_bCreateDefaultOnNull = true; // a null material is replaced by a new default
        /// <summary>
        /// CreateGraphics treats Tile as tiled and any other value as stretched.
        /// </summary>
        internal FillLayout m_enumLayout;
        internal bool m_bUseImage = false;
        /// <summary>
        /// The source image is serialized, and its bitmap data is recreated from it after loading.
        /// </summary>
        internal System.Drawing.Image m_image = null;
        [NonSerialized()]
        internal bool m_bDirty = true;
        /// <summary>
        /// Passed to the model build as it is; SetImageAlpha does no range check.
        /// </summary>
        internal int m_iImageAlpha = 255;
        /// <summary>
        /// Tile counts passed to the model build; both default to 10.
        /// </summary>
        internal int m_iTileCountHeight = 10;
        internal int m_iTileCountWidth = 10;

        #region CONSTRUCTORS
        public RectangleFill() { Construct(); }
        public RectangleFill(Rectangle3D owner) : base(owner) { Construct(); }
        /// <summary>
        /// On explicit disposal the material id and the material sub-node are released; the image
        /// data and id are reset in both cases.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                FreeDrawData();
                if (m_material != null) { m_material.Dispose(); }
            }            
            m_image = null;
            m_imageBits = null;
            m_iImageWidth = 0;
            m_iImageHeight = 0;
            m_idMaterialID = -1;
            m_material = null;
            base.Dispose(disposing);
        }
        private void Construct()
        {
            CreateMaterial();
        }
        protected virtual void CreateMaterial()
        {
            m_material = new Material3D(this);
        }
        #endregion CONSTRUCTORS


        [System.Runtime.Serialization.OnDeserialized()]
        private void OnDeserialized(System.Runtime.Serialization.StreamingContext ctx)
        {
            // Texture ids and image bits are not serialized. After loading, the id is reset so
            // that no stale device resource is referenced, the bits are rebuilt from the saved
            // image, and the next build uploads the image again.
            m_idMaterialID = -1;
            SetImage(m_image);
            m_bDirty = true;
        }

        #region PROPERTY_SETTERS

        private void SetMaterial(Material3D pValue)
        {
            // The old material is disposed only when a different instance replaces it, so
            // assigning the same one keeps it alive.
            if (m_material != null && m_material != pValue)
            {
                m_material.Dispose();
            }
            m_material = pValue;
            if (m_material != null)
            {
                m_material.ChangeParentChartNode(this);
            }
            else if (m_bCreateDefaultOnNull)
            {
                CreateMaterial();
            }
        }
        private void SetImage(System.Drawing.Image pValue)
        {
            m_image = pValue;
            // Any held material id is released so the next build uses the new image.
            if (m_Chart != null && 0 <= m_idMaterialID)
            {
                ChartExtensions.ReleaseRendererObject(m_Chart, ref m_idMaterialID);
            }
            // With a null image, the bits and size from an earlier image are kept; only the image
            // reference and material id change.
            if (m_image != null)
            {
                m_imageBits = ChartExtensions.ToImageResource(m_image);
                ElvaRo.RenderingDefinitions.SizeFloat size = m_imageBits.GetSize();
                m_iImageWidth = (int)size.Width;
                m_iImageHeight = (int)size.Height;
            }
            m_bDirty = true;
        }

        private void SetImageAlpha(int pValue)
        {
            // This raises the change itself, and only when the value differs, which is why the
            // ImageAlpha setter calls nothing else.
            if (pValue != m_iImageAlpha)
            {
                m_iImageAlpha = pValue;
                // The material id is released so the next build recreates it with the new alpha.
                if (m_Chart != null && 0 <= m_idMaterialID)
                {
                    ChartExtensions.ReleaseRendererObject(m_Chart, ref m_idMaterialID);
                }
                m_bDirty = true;
                ExecPropertyChanged(this, this, 0, "");
            }
        }
        #endregion PROPERTY_SETTERS
        
        internal void FreeDrawData()
        {
            if (m_Chart != null && 0 <= m_idMaterialID)
            {
                ChartExtensions.ReleaseRendererObject(m_Chart, ref m_idMaterialID);
            }
        }


        public override string ToString()
        {
            return "";
        }

        /// <summary>Called by Owner LanneRen if Key properties or sub-properties are changed. This method is overridable.</summary>
        /// <param name="tag">Source object instance for the event.</param>
        /// <param name="sender">Sender object instance for the event.</param>
        /// <param name="ec">ChartEventCategory based bit-mask integer. Tells what kind of event was generated.</param>
        /// <param name="propName">Optional extra information.</param>
        internal override void ExecPropertyChanged(object tag, object sender, uint ec, string propName)
        {
            // Nothing is raised while the fill has no parent; m_bDirty then stays set and reaches
            // the rectangle with the first change raised after it is attached.
            if (m_Parent != null)
            {
                (m_Parent as Rectangle3D).m_bDirty |= m_bDirty;
                // The fill is passed as tag in place of the caller's, and its dirty state is
                // cleared after forwarding, so each dirty mark reaches the rectangle once.
                base.ExecPropertyChanged(this, sender, ec, propName);
                m_bDirty = false;
            }
        }

        #region SERIALIZATION_PROPERTIES

        /// <summary> Material.</summary>
        [System.ComponentModel.Description("Series material.")]
        public Material3D Material
        {
            get
            {
                return m_material;
            }
            set
            {
                SetMaterial(value);
                ExecPropertyChanged(this, this, 0, "");
            }
        }
        /// <summary> Image.</summary>
        [System.ComponentModel.Description("Image object.")]
        public System.Drawing.Image Image
        {
            get
            {
                return m_image;
            }
            set
            {
                SetImage(value);
                ExecPropertyChanged(this, this, 0, "");
            }
        }
        /// <summary>
        /// Image transparency.
        /// </summary>
        [System.ComponentModel.Description("Image alpha. 0 is transparent, 255 fully visible (opaque).")]
        public int ImageAlpha
        {
            get
            {
                return m_iImageAlpha;
            }
            set
            {
                SetImageAlpha(value);
            }
        }
        /// <summary>
        /// Image layout in background.
        /// </summary>
        [System.ComponentModel.Description("Fill layout.")]
        public FillLayout Layout
        {
            get
            {
                return m_enumLayout;
            }
            set
            {
                m_enumLayout = value;
                // Layout, tile counts and UseImage each set the fill dirty before raising, so the
                // parent rectangle rebuilds its model.
                m_bDirty = true;
                ExecPropertyChanged(this, this, 0, "");
            }
        }
        /// <summary>Tile count on the height dimension if TiledMaterial is enabled.</summary>
        [System.ComponentModel.Description("Tile count on height dimension.")]
        public int TileCountHeight
        {
            get
            {
                return m_iTileCountHeight;
            }
            set
            {
                m_iTileCountHeight = value;
                m_bDirty = true;
                ExecPropertyChanged(this, this, 0, "");
            }
        }
        /// <summary>Tile count on the width dimension if TiledMaterial is enabled.</summary>
        [System.ComponentModel.Description("Tile count on width dimension.")]
        public int TileCountWidth
        {
            get
            {
                return m_iTileCountWidth;
            }
            set
            {
                m_iTileCountWidth = value;
                m_bDirty = true;
                ExecPropertyChanged(this, this, 0, "");
            }
        }
        /// <summary>
        /// Whether to use image or color for the material in background.
        /// </summary>
        [System.ComponentModel.Description("Use Image when drawing.")]
        public bool UseImage
        {
            get
            {
                return m_bUseImage;
            }
            set
            {
                m_bUseImage = value;
                m_bDirty = true;
                ExecPropertyChanged(this, this, 0, "");
            }
        }

        #endregion SERIALIZATION_PROPERTIES

    }
    #endregion RECTANGLE

    #region TRANSPARENCYRENDERITEM

    /// <summary>
    /// Transparency rendering chart item.
    /// </summary>
    [Serializable]
    [System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
    [System.ComponentModel.Description("Transparency rendering chart item.")]
    public class TransparencyRenderItem : HighlightingItemBase
    {
        /// <summary>
        /// Serialized render mode, changed through SetTransparencyRenderMode.
        /// </summary>
        internal TransparencyRenderMode m_transparencyRenderMode;
        [NonSerialized()]
        internal bool m_transparencyRenderpass;

        /// <summary>
        /// Primary constructor.
        /// </summary>
        public TransparencyRenderItem()
        {
            Construct();
        }

        /// <summary>
        /// ChartObject specific constructor.
        /// </summary>
        /// <param name="owner"></param>
        public TransparencyRenderItem(IChartNode owner) :
            base(owner)
        {
            Construct();
        }

        /// <summary>
        /// Changes fields to defaults.
        /// </summary>
        private void Construct()
        {
        }

        #region PROPERTY_SETTERS

        /// <summary>
        /// Returns true only when the mode actually changes; a switch to OrderingTriangles also
        /// sends an information-level performance message.
        /// </summary>
        internal bool SetTransparencyRenderMode(TransparencyRenderMode pValue)
        {
            if (pValue != m_transparencyRenderMode)
            {
                m_transparencyRenderMode = pValue;
                if (m_transparencyRenderMode == TransparencyRenderMode.OrderingTriangles)
                {
                    SendChartMessageConditional(MessageSeverity.Information, MessageType.PerformanceWarning, "OrderingTriangles TransparencyRenderMode can cause severe performance drop when data amount is large.", null, false, null, null);
                }
                return true;
            }
            return false;
        }
        #endregion PROPERTY_SETTERS

        public override string ToString()
        {
            return "";
        }

        #region SERIALIZATION_PROPERTIES

        /// <summary>
        /// Transparency render mode.
        /// </summary>
        [System.ComponentModel.Description("Transparency render mode.")]
        [System.ComponentModel.DefaultValue(TransparencyRenderMode.Unordered)]
        public TransparencyRenderMode TransparencyRenderMode
        {
            get
            {
                return m_transparencyRenderMode;
            }
            set
            {
                // The old mode is kept so a surface series can tell a switch into or out of
                // OrderingTriangles.
                TransparencyRenderMode old = m_transparencyRenderMode;
                if (SetTransparencyRenderMode(value))
                {
                    // For surface series such a switch raises category 1 instead of 0. Every other
                    // accepted change raises category 0, and an unchanged value raises nothing.
                    if (this is Series3D.SurfaceSeries3DBase)
                    {
                        if (m_transparencyRenderMode == TransparencyRenderMode.OrderingTriangles || old == TransparencyRenderMode.OrderingTriangles)
                        {
                            ExecPropertyChanged(this, this, 1, ""); // force surfaceseries3dbase to update
                            return;
                        }
                    }
                    ExecPropertyChanged(this, this, 0, "");
                }
            }
        }

        #endregion SERIALIZATION_PROPERTIES
    }

    #endregion
}
