/*
 * One slice of a 3D pie or donut chart: its value, colour, title, legend box entry, explode and
 * blink flags, and the mesh built for it. The owning view calls Build with the slice's start and
 * end angles. Build derives the radius, rounding and segment count, works out the title, legend
 * box and mouse collision points along the slice's middle angle, and asks the renderer for a
 * cylinder or hollow-cylinder mesh, which it stores in the RenderDataPie3D buffer. Hit testing
 * turns screen coordinates into a ray and tests that ray against the buffer's mesh. Fields marked
 * NonSerialized, such as the rendering colour, buffer and legend box object, are created again in
 * OnDeserialized.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using ElvaRo.WinForms.Charting.Titles;
using System.Drawing;
using ElvaRo.WinForms.Charting.TypeConverters;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.ChartElements;
using SharpDX;

namespace ElvaRo.WinForms.Charting.Views.ViewPie3D
{   
    /// <summary>
    /// Pie slice.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Pie slice.")]
    public class PieSlice : HighlightingItemBase, ILegendBoxObjectContainer
    {
        /// <summary>
        /// This is the typed owner used to read pie settings such as style, rounding, explode and
        /// donut percentages, and the camera. Build and IsPositionOver rely on it, so it must be
        /// set before they are called.
        /// </summary>
        [NonSerialized]
        private ViewPie3D m_chartOwner3d;

        internal bool m_bShowInLegendBox = true;

        internal SeriesTitle3D m_title;

        internal AlignmentPie3DTitle m_titleAlign;

        /// <summary>
        /// Only the UI colour is serialized; this rendering colour is rebuilt from it in
        /// OnDeserialized.
        /// </summary>
        [NonSerialized]
        internal ColorRD m_colorPieRD = ColorRD.Green;

        internal Color m_colorPieUI;

        /// <summary>
        /// The value -1 means there is no current hit. IsPositionOver resets the field to -1 before
        /// every test, and the collision test then overwrites it.
        /// </summary>
        internal float m_fMouseCollisionDistance = -1;

        /// <summary>
        /// This is a point partway across the slice on its middle angle, in model space. Build
        /// recomputes it every time.
        /// </summary>
        [NonSerialized]
        internal Vector3 m_vCollisionPointModelSpace = new Vector3(0, 0, 0);

        [NonSerialized]
        internal Vector3 m_vTitlePosition = new Vector3(0, 0, 0);

        [NonSerialized]
        internal Vector3 m_vLegendboxPosition = new Vector3(0, 0, 0);

        internal double m_dValue;
        
        internal bool m_bExplode;
        
        internal bool m_bBlinkOnMouseOver;

        [NonSerialized]
        internal Vector3 m_pivotPoint;
        
        [NonSerialized]
        internal LegendBoxObject m_legendBoxObject;
        
        [NonSerialized]
        internal MeshPieBuilder m_meshBuilder;
        
        /// <summary>
        /// The angles are in radians: Build divides their difference by 2π to count segments and
        /// passes them to RotationY.
        /// </summary>
        [NonSerialized]
        internal double m_startAngle;
        
        [NonSerialized]
        internal double m_endAngle;
        
        [NonSerialized]
        internal RenderDataPie3D m_buffer;
        
        /// <summary>
        /// Build clears this flag, while SetValue_ThisOnly and OnDeserialized set it;
        /// SetSubNodeOwners also sets it whenever any owner was changed.
        /// </summary>
        [NonSerialized]
        internal bool m_geometryBuilt = true;
        
        [NonSerialized]
        private Ray m_mouseRay;
        
        [NonSerialized]
        internal bool disposed = false;

        /// <summary>
        /// Constructor.
        /// </summary>
        public PieSlice()
        {
            Init();
            // Init leaves the rendering colour at its field default, green, and the UI colour is
            // derived from it so the two match.
            this.m_colorPieUI = m_colorPieRD.ToColor();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="title"></param>
        /// <param name="color"></param>
        /// <param name="value"></param>
        /// <param name="owner"></param>
        /// <param name="addToOwner"></param>
        public PieSlice(string title, Color color, double value, ViewPie3D owner, bool addToOwner)
            : base(owner)
        {
            // Init runs first so the title exists before its text is replaced with the given
            // title.
            Init();

            this.m_title.m_strTitleText = title;
            this.m_dValue = value;
            this.m_chartOwner3d = owner;
            
            // The slice adds itself to the owner's Values only when asked to and when an owner was
            // given; otherwise the caller has to add it.
            if (addToOwner == true && this.m_chartOwner3d != null)
            {
                this.m_chartOwner3d.Values.Add(this);
            }

            // Both the UI colour and the rendering colour are filled from color, which keeps the
            // serialized colour and the drawn colour the same.
            ChartTools.SetColorFromUI_ToRenderingModel(ref m_colorPieUI, color, ref m_colorPieRD);
        }
        #region Dispose
        /// <summary>
        /// Dispose object.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Owned children and mesh data are released only on an explicit dispose, but the
            // references are cleared on either path.
            if (disposing)
            {
                if (m_legendBoxObject != null) m_legendBoxObject.Dispose();
                if (m_title != null) m_title.Dispose();
                MeshPieBuilder.Dispose(ref m_meshBuilder);
                m_buffer.Dispose();
            }
            m_chartOwner3d = null;
            m_title = null;
            m_legendBoxObject = null;
            base.Dispose(disposing);
        }
        #endregion

        private void Init()
        {
            InitTitle();
            m_buffer = new RenderDataPie3D(this);
            m_legendBoxObject = new LegendBoxObject(this);
        }

        #region Inits
        /// <summary>
        /// This lets a slice be passed wherever a LegendBoxObject is expected. It returns the
        /// slice's own legend entry, which is null after Dispose.
        /// </summary>
        public static implicit operator LegendBoxObject(PieSlice s)
        {
            return s.m_legendBoxObject;
        }

        LegendBoxObject ILegendBoxObjectContainer.GetLegendBoxObject()
        {
            return m_legendBoxObject;
        }

        private void InitTitle()
        {
            // The default title uses a resource string as its text and white as its colour,
            // applied to both colour forms.
            m_title = new SeriesTitle3D(this, ViewXYZTitleType.Normal);
            m_title.m_strTitleText = StringResources.SeriesTitle3D_PieSlice;
            ChartTools.SetColorFromRenderingModel_ToUI(ref m_title.m_colorRD, ColorRD.White, ref m_title.m_colorUI);
            m_title.m_bVisible = true;
        }

        #endregion

        internal void Build(double startAngle, double endAngle, double radius, double height, double zRatio)
        {
            m_startAngle = startAngle;
            m_endAngle = endAngle;

            // The flag is cleared before the mesh is rebuilt.
            m_geometryBuilt = false;

            MeshPieBuilder.Dispose(ref m_meshBuilder);

            // The radius used is half the given radius, capped at half of zRatio. For example,
            // radius 10 and zRatio 8 give min(5, 4) = 4.
            float r = (float)radius / 2;

            r = Math.Min(r, (float)zRatio / 2);

            float h = (float)height;

            // Pie has quite high amount of lines for it visible object. It still uses more memory, but for user is easier to specify actual amount as parameter for function call.
            int longitudes = (int)(((m_endAngle - m_startAngle) / (2 * Math.PI)) * 360);

            // The count is one segment per degree of arc: a quarter slice from 0 to π/2 gives
            // (π/2)/(2π)×360 = 90. Very thin slices are raised to at least 1 segment.
            if (longitudes < 1)
                longitudes = 1;

            // The rounding is the owner's percentage applied to half the height: h = 2 with 10%
            // gives 2×10/200 = 0.1.
            float rounding = (float)(h * m_chartOwner3d.m_dRoundingPercentage / 200);

            // Actual center by explode
            SharpDX.Matrix matrixMid = SharpDX.Matrix.RotationY((float)(m_startAngle + m_endAngle) / 2);

            // For a donut with r = 4 and an inner percentage of 50, innerDiameter = 2 and
            // outerDiameter = (4 − 2)/2 = 1. The donut collision point then sits at 2 + 1 = 3,
            // which is midway across the ring.
            float innerDiameter = (float)(r * m_chartOwner3d.m_dDonutInnerPercent / 100);
            float outerDiameter = (r - innerDiameter) / 2;

            // Each point is placed on the X axis and then rotated by matrixMid to the slice's
            // middle angle. Exploding adds r × the explode percentage along that direction, and
            // the title position is set only in this branch.
            if (m_bExplode)
            {
                float explode;
                explode = (float)(r * m_chartOwner3d.m_dExplodePercent / 100);
               
                // Title
                m_vTitlePosition = new Vector3((float)explode, 0, 0);
                Vector3.TransformCoordinate(ref m_vTitlePosition, ref matrixMid, out m_vTitlePosition);

                // The legend box point sits 1.2 radii out, plus any explode offset.
                m_vLegendboxPosition = new Vector3((float)explode + (float)r * 1.2f, 0, 0);
                Vector3.TransformCoordinate(ref m_vLegendboxPosition, ref matrixMid, out m_vLegendboxPosition);

                if (m_chartOwner3d.m_enumPieStyle == PieStyle3D.Donut)
                {
                    m_vCollisionPointModelSpace = new Vector3((float)explode + (float)innerDiameter + (float)outerDiameter, 0, 0);
                    Vector3.TransformCoordinate(ref m_vCollisionPointModelSpace, ref matrixMid, out m_vCollisionPointModelSpace);
                }
                else
                {
                    // Collision point for the mouse.
                    m_vCollisionPointModelSpace = new Vector3((float)explode + (float)r / 2, 0, 0);
                    Vector3.TransformCoordinate(ref m_vCollisionPointModelSpace, ref matrixMid, out m_vCollisionPointModelSpace);
                }
            }
            else
            {
                m_vLegendboxPosition = new Vector3((float)r * 1.2f, 0, 0);
                Vector3.TransformCoordinate(ref m_vLegendboxPosition, ref matrixMid, out m_vLegendboxPosition);

                if (m_chartOwner3d.m_enumPieStyle == PieStyle3D.Donut)
                {
                    // Collision point for the mouse.
                    m_vCollisionPointModelSpace = new Vector3((float)innerDiameter + (float)outerDiameter, 0, 0);
                    Vector3.TransformCoordinate(ref m_vCollisionPointModelSpace, ref matrixMid, out m_vCollisionPointModelSpace);
                }
                else
                {
                    // Collision point for the mouse.
                    m_vCollisionPointModelSpace = new Vector3((float)r / 2, 0, 0);
                    Vector3.TransformCoordinate(ref m_vCollisionPointModelSpace, ref matrixMid, out m_vCollisionPointModelSpace);
                }
            }

            // The buffer's old mesh is released before a new one replaces it.
            MeshPieBuilder.Dispose(ref m_buffer.m_meshBuilder);

            switch (this.m_chartOwner3d.m_enumPieStyle)
            {
                case PieStyle3D.Pie:
                    {
                        // The vertex count per layer section grows with the rounding: rounding 0.1
                        // gives (int)0.4 + 2 = 2.
                        int vertPerLayerSection = (int)(rounding * 4) + 2;
                        m_buffer.m_meshBuilder = m_chartOwner.m_rd.CreateCylinder(r, h, rounding, longitudes, vertPerLayerSection, m_startAngle, m_endAngle,
                                                                                        new Vector3(0, 0, 0), m_colorPieRD,
                                                                                        out m_buffer.m_vCenterPoint, out m_buffer.m_vTitlePoint, out m_buffer.m_vLegendBoxPoint);
                    }
                    break;
                case PieStyle3D.Donut:
                    {
                        // The rounding is capped at half the ring width so the rounded edges fit
                        // inside the donut wall.
                        if (rounding > outerDiameter)
                        {
                            rounding = outerDiameter;
                        }
                        int vertPerLayerSection = (int)(rounding * 4) + 2;
                        // The renderer also returns the centre, title and legend box points into
                        // the buffer. RenderDataPie3D uses the centre and title points for its
                        // camera distance.
                        m_buffer.m_meshBuilder = m_chartOwner.m_rd.CreateHollowCylinder(r, innerDiameter, h, rounding, longitudes, vertPerLayerSection, m_startAngle, m_endAngle,
                                                                                        new Vector3(0, 0, 0), m_colorPieRD,
                                                                                        out m_buffer.m_vCenterPoint, out m_buffer.m_vTitlePoint, out m_buffer.m_vLegendBoxPoint);
                    }
                    break;
            }
        }

        /// <summary>
        /// Sets object fields on deserialization.
        /// </summary>
        /// <param name="context"></param>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            // Every NonSerialized member is created again here; the rendering colours are rebuilt
            // from the UI colours that were serialized.
            m_legendBoxObject = new LegendBoxObject(this);
            m_geometryBuilt = true;
            m_buffer = new RenderDataPie3D(this);

            m_vCollisionPointModelSpace = new Vector3(0, 0, 0);
            m_vTitlePosition = new Vector3(0, 0, 0);
            m_vLegendboxPosition = new Vector3(0, 0, 0);
            this.m_colorPieRD = m_colorPieUI.ShiftToColorRD();
            this.m_title.m_colorRD = m_title.m_colorUI.ShiftToColorRD();
        }

        #region ChartNode Overrides
        /// <summary>
        /// Set subnode owners.
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        [Description("Set subnode owners.")]
        internal override bool SetSubNodeOwners(IChartNodeInt node)
        {
            bool flag = base.SetSubNodeOwners(node);

            // The buffer is recreated here if it is missing, so later Build and hit-test calls
            // have one to use.
            if (this.m_buffer == null)
            {
                this.m_buffer = new RenderDataPie3D(this);
            }

            // Sets owner if not already and if it is really ViewPie3D and not self.
            if (m_chartOwner3d == null && node != this)
            {
                this.m_chartOwner3d = (ViewPie3D)node;
                return true;
            }

            if (this.m_title != null)
            {
                flag |= m_title.SetSubNodeOwners(this);
            }

            // Any owner change reported by the base or the title sets the geometry flag.
            m_geometryBuilt |= flag;

            return flag;
        }
        #endregion

        internal virtual bool ProcessUserInteractiveDeviceEventForInternalStorages(UserInteractiveDeviceEventArgs eventArgs, UserInteractiveDeviceEventType eventType, Ray MouseRay, UserInteractiveDeviceState deviceState)
        {
            // The ray is stored before the base class handles the event, so the latest mouse ray
            // is kept on the slice.
            m_mouseRay = MouseRay;

            return base.ProcessUserInteractiveDeviceEventForInternalStorages
                 (eventArgs, eventType, deviceState, true, false, false);
        }

        /// <summary>
        /// Returns true if the passed mouse coordinates are over the pie slice of this pie.
        /// </summary>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            // Without an owner or a view, no ray can be built, so nothing counts as hovered.
            if (this.m_chartOwner == null || m_chartOwner.m_view == null)
            {
                return false;
            }

            float dist = 0f;

            if (useDIP)
            {
                // With useDIP, the coordinates are converted through UpdateWithDPICoords before
                // the ray is computed.
                UserInteractiveObject.UpdateWithDPICoords(ref x, ref y);
            }
            
            Ray ray = m_chartOwner.m_view.CalculateRayFromScreen(new Vector2(x, y));
            // The hit distance from the ray test is thrown away; only the true or false result is
            // returned.
            return IsPositionOver(x, y, ray, out dist);
        }
        /// <summary>
        /// Returns true if the passed ray object hits the actual pie slice of the pie.
        /// </summary>
        internal virtual bool IsPositionOver(int x, int y, Ray ray, out float distance)
        {
            // The distance and the stored collision distance are reset to -1 first, so a miss or
            // an early return never leaves an old hit distance behind.
            distance = -1f;
            m_fMouseCollisionDistance = distance;

            if (!m_bUserInteraction ||
                this.m_chartOwner == null ||
                m_chartOwner.m_rd == null)
            {
                return false;
            }

            // The test uses the explode flag, the title position, the buffer's mesh and the owner
            // camera's world-to-view matrix. It also writes the pivot point and the collision
            // distance.
            float testResult = m_chartOwner.m_rd.MJ_Test_MouseColisionWithMesh(m_bExplode, m_vTitlePosition,
                                                                         m_buffer.m_meshBuilder,
                                                                         ref ray, m_chartOwner3d.m_camera.m_matrixWorldToView,
                                                                         out m_pivotPoint, out m_fMouseCollisionDistance);

            // A result below float.MaxValue counts as a hit, and that result is returned as the
            // distance.
            if (testResult < float.MaxValue)
            {
                distance = testResult;
                return true;
            }

            return false;
        }

        #region Properties
        /// <summary>
        /// Pie slice title.
        /// </summary>
        [Description("Pie slice title.")]
        public SeriesTitle3D Title
        {
            get { return this.m_title; }
            set
            {
                // Setting a null title does not leave the slice without one; SetTitle_ThisOnly
                // creates a default title instead.
                SetTitle_ThisOnly(value);
                SetCollected(this, this, ChartPropertyID.ChartNode__nodeObjectChanged_, "");
            }
        }

        /// <summary>
        /// Name alignment.
        /// </summary>
        [Description("Name alignment.")]
        [DefaultValue(AlignmentPie3DTitle.Center)]
        public AlignmentPie3DTitle TitleAlignment
        {
            get { return this.m_titleAlign; }
            set 
            {
                m_titleAlign = value;
                SetCollected(this, this, ChartPropertyID.ChartNode__nodeObjectChanged_, "");
            }
        }

        /// <summary>
        /// Pie slice color.
        /// </summary>
        [Description("Pie slice color.")]
        [DefaultValue(typeof(Color), "Green")]
        public Color Color
        {
            get { return this.m_colorPieUI; }
            set
            {
                // The getter returns the UI colour, and the setter updates it together with the
                // rendering colour so the two never differ.
                ChartTools.SetColorFromUI_ToRenderingModel(ref m_colorPieUI, value, ref m_colorPieRD);
                SetCollected(this, this, ChartPropertyID.ChartNode__nodeObjectChanged_, "");
            }
        }

        /// <summary>
        /// Pie slice value.
        /// </summary>
        [Description("Pie slice value.")]
        [DefaultValue(typeof(double), "0")]
        public double Value
        {
            get { return this.m_dValue; }
            set
            {
                // The value is stored, and the owning view is told that its geometry changed.
                // After that, SetCollected reports the property change.
                SetValue_ThisOnly(value);
                SetCollected(this, this, ChartPropertyID.ChartNode__nodeObjectChanged_, "");
            }
        }

        /// <summary>
        /// Expand slice a bit further from center.
        /// </summary>
        [Description("Expand slice a bit further from center.")]
        [DefaultValue(false)]
        public bool Explode
        {
            get { return this.m_bExplode; }
            set
            {
                m_bExplode = value;
                SetCollected(this, this, ChartPropertyID.ChartNode__nodeObjectChanged_, "");
            }
        }

        /// <summary>
        /// Blinks the series color when user interactive device is over it.
        /// </summary>
        [Description("Blinks the series color when user interactive device is over it.")]
        [DefaultValue(false)]
        public bool BlinkOnOver
        {
            get { return this.m_bBlinkOnMouseOver; }
            set
            {
                m_bBlinkOnMouseOver = value;
                this.SetCollected(this, this, ChartPropertyID.ChartNode__user_interactivity_, "");
            }
        }

        /// <summary>
        /// Enlists the series title text in Legend box of the chart.
        /// </summary>
        [Description("Enlists the series title text in Legend box of the chart.")]
        [DefaultValue(true)]
        public bool ShowInLegendBox
        {
            get { return this.m_bShowInLegendBox; }
            set
            {
                m_bShowInLegendBox = value;
                SetCollected(this, this, ChartPropertyID.ChartNode__show_in_legend_box_, "");
            }
        }


        #endregion

        #region Overrides
        #region Property Set Operations
        private void SetTitle_ThisOnly(SeriesTitle3D title)
        {
            this.m_title = title;

            if (this.m_title != null)
            {
                // A title that was assigned from outside is given this slice as its owner.
                m_title.SetSubNodeOwners(this);
            }
            else
            {
                InitTitle();
            }
        }

        private void SetValue_ThisOnly(double value)
        {
            this.m_dValue = value;
            this.m_geometryBuilt = true;

            // A slice without an owner only stores the value; no geometry change is reported.
            if (m_chartOwner3d != null)
            {
                m_chartOwner3d.MJ_InternalJobArrayList_Geometry_Has_Changed();
            }
        }
        #endregion
        /// <summary>
        /// To string.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return "";
        }
        #endregion
    }
}
