/*
 * A pie slice holds its title, colour, value, explode flag and legend object, and Build turns a
 * start and end angle into slice geometry through the rendering helper reached via m_leg.m_rd.
 * Build also works out the explode, text and icon offsets, rotated onto the slice's middle angle.
 * For hit testing, a screen point becomes a ray, which is checked against that geometry with
 * Area_CheckCollision. Setting Value marks the slice changed and asks the owning view to
 * Reconstruct, and Build clears the mark. State that is not serialized is rebuilt in
 * OnDeserialized, and SetPartOwnership links the slice to its view.
 */
namespace ElvaRo.WPF.Charting.Views.ViewPie3D
{
    using System;
    using System.ComponentModel;
    using System.Windows.Media;

    using SharpDX;

    using ElvaRo.RenderingDefinitions;
    using ElvaRo.WPF.Charting.Titles;
    using ElvaRo.WPF.Charting.Views.View3D;
    using System.Runtime.Serialization;

    using ElvaRo.RenderingDefinitions.DataStructures;

    /// <summary>
    /// Pie slice.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(ElvaRo.WPF.Charting.TypeConverters.GeneralTypeConverter))]
    [Description("Pie slice.")]
    public class PieSlice : HighlightingItemBase, ILegendBoxObjectContainer
    {
        internal SeriesTitle3D m_title;
        internal AlignmentPie3DTitle m_titleAlign;
        /// <summary>
        /// Serialized WPF form of the slice colour. m_color below is its render form; it is not
        /// serialized and is rebuilt from this field in OnDeserialized.
        /// </summary>
        internal System.Windows.Media.Color m_colorPieUI;
        internal double m_dValue;
        internal bool m_bExplode;
        internal bool m_bBlinkOnMouseOver;
        internal bool m_bShowInLegendBox = true;

        [NonSerialized]
        private ViewPie3D m_view;

        [NonSerialized]
        internal ColorRD m_color = ColorRD.Green;

        [NonSerialized]
        internal SharpDX.Vector3 m_mouseIntersectionPosition;
        [NonSerialized]
        internal LegendBoxObject m_legendObject = null;
        [NonSerialized]
        internal GeometryData m_drawData;

        /// <summary>
        /// -1 stands for no hit. IsPositionOver resets it on every call before the collision check
        /// can overwrite it.
        /// </summary>
        internal float m_fMouseCollisionDistance = -1.0f;

        [NonSerialized]
        internal Vector3 m_explodeVector = new Vector3(0f,0f,0f), m_textVector = new Vector3(0f, 0f, 0f), m_iconVector = new Vector3(0f, 0f, 0f);
        /// <summary>
        /// Angles in radians. Build turns the span into degrees to get the arc point count and uses
        /// their mean as the rotation for the offset vectors.
        /// </summary>
        [NonSerialized]
        internal double m_stangle, m_endangle;
        [NonSerialized]
        internal PieDrawData m_pieDrawDatra;
        [NonSerialized]
        internal bool m_bUpdated;
        /// <summary>
        /// Starts true so a new or loaded slice is treated as needing a build. Build clears it, and
        /// SetValue, OnDeserialized and SetPartOwnership set it again.
        /// </summary>
        [NonSerialized]
        internal
         bool m_datachanged = true;
        [NonSerialized]
        SharpDX.Ray m_ray;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public PieSlice()
        {
            this.Init();
            // This constructor has no view, so the UI colour is taken from the default green
            // render colour.
            m_colorPieUI = m_color.ToColor();
        }
        /// <summary>
        /// Default constructor.
        /// </summary>
        public PieSlice(string title, System.Windows.Media.Color color, double value, ViewPie3D owner, bool addToOwner)
            : base(owner)
        {
            this.Init();
            this.m_title.m_strTitleText = title;
            m_dValue = value;
            this.m_view = owner;
            // The slice enlists itself in the view's Values only when asked to and when an owner
            // is given.
            if (addToOwner && m_view != null)
            {
                m_view.Values.Add(this);
            }
            // The given WPF colour and the render colour field are both passed by reference, so
            // both are set from one value.
            ChartTools.SetColor(ref m_colorPieUI, color, ref m_color);
        }
        /// <summary>
        /// Dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Sub-objects are disposed only on an explicit dispose. The references below are
                // cleared either way.
                if (m_legendObject != null)
                {
                    m_legendObject.Dispose();
                }
                if (m_title != null)
                {
                    m_title.Dispose();
                }
                GeometryData.Release(ref m_drawData);
                // Depends on Init having created m_pieDrawDatra, which both constructors and
                // OnDeserialized do.
                m_pieDrawDatra.ReleaseGeometry();
            }
            this.m_view = null;
            this.m_title = null;
            this.m_legendObject = null;

            base.Dispose(disposing);
        }

        private void Init()
        {
            this.Init_Title();
            // The draw data keeps a back reference to this slice.
            m_pieDrawDatra = new PieDrawData(this);
            m_legendObject = new LegendBoxObject(this);
        }

        /// <summary>
        /// Converts PieSlice to LegendBoxObject.
        /// </summary>
        public static implicit operator LegendBoxObject(PieSlice s)
        {
            // Lets a slice be used anywhere a LegendBoxObject is expected, returning the object
            // made in Init or OnDeserialized.
            return s.m_legendObject;
        }
        LegendBoxObject ILegendBoxObjectContainer.Legend_GetObject()
        {
            return m_legendObject;
        }

        private void Init_Title()
        {
            m_title = new SeriesTitle3D(this, TextDisplayStyle.Billboarded);
            m_title.m_strTitleText = ElvaRo.Base.Lan.GetText(65316);
            ChartTools.SetColor(ref m_title.m_color, ColorRD.White, ref m_title.m_colorUI);
            m_title.m_bVisible = true;
        }
        /// <summary>
        /// Example: width 2, height 0.5 and depth 3 give radius min(1, 1.5) = 1. A span of 0 to π/2
        /// gives (π/2)/(2π)*360 = 90 arc points, and spans under one degree are raised to 1. With a
        /// rounding percentage of 20, the rounding radius is 0.5*20/200 = 0.05.
        /// </summary>
        internal void Build(double startAngle, double endAngle, double width, double height, double depth)
        {
            this.m_stangle = startAngle;
            this.m_endangle = endAngle;
            // Cleared at the start, so the slice counts as up to date even though the geometry is
            // rebuilt below.
            m_datachanged = false;

            GeometryData.Release(ref m_drawData);

            float _radius = (float)width/2;
            _radius = Math.Min(_radius, (float)depth / 2);
            float _height = (float)height;
            int pointCountArc = (int)((m_endangle - m_stangle) / (Math.PI*2) * 360);

            if (pointCountArc < 1)
                pointCountArc = 1;
            // calculate rounding radius
            float _rounding_radius = (float)(_height * m_view.m_dRoundingPercentage / 200.0);

            #region explode offset
            // Rotation about Y by the mid-angle. Offsets are built along +X and turned onto the
            // slice's bisector, for example π/4 for a slice from 0 to π/2.
            SharpDX.Matrix _me = SharpDX.Matrix.RotationY((float)(m_stangle + m_endangle) / 2);
            // Despite its name, _outerRadius is the donut hole radius taken from the inner
            // percent, and _innerRadius is half the ring width. For radius 1 and 50%, the hole is
            // 0.5, the half width is 0.25, and a donut icon sits at 0.5 + 0.25 = 0.75, the middle
            // of the ring.
            float _outerRadius = (float)(_radius * m_view.m_dDonutInnerPercent / 100.0);
            float _innerRadius = (_radius - _outerRadius) / 2;

            if (m_bExplode == true)
            {
                float _explodeOffset;
                // Explode distance scales with the radius. For example, 10% of radius 1 moves the
                // slice out by 0.1 and places the text at 0.1 + 1.2 = 1.3.
                _explodeOffset = (float)(_radius * m_view.m_dExplodePercent / 100.0);
                this.m_explodeVector = new Vector3(_explodeOffset, 0, 0);
                Vector3.TransformCoordinate(ref m_explodeVector, ref _me, out m_explodeVector);

                this.m_textVector = new Vector3(_explodeOffset + _radius*1.2f, 0, 0);
                Vector3.TransformCoordinate(ref m_textVector, ref _me, out m_textVector);

                if(m_view.m_enumPieStyle == PieStyle3D.Donut)
                {
                    this.m_iconVector = new Vector3(_explodeOffset + _outerRadius + _innerRadius, 0, 0);
                    Vector3.TransformCoordinate(ref m_iconVector, ref _me, out m_iconVector);
                }
                else
                {
                    this.m_iconVector = new Vector3(_explodeOffset + _radius / 2, 0, 0);
                    Vector3.TransformCoordinate(ref m_iconVector, ref _me, out m_iconVector);
                }
            }
            else // no explode enabled
            {
                // Without explode, the text goes at 1.2 radii and the icon at the ring middle or
                // half radius. m_explodeVector is not changed here, and the collision check is
                // told through m_bExplode whether to apply it.
                this.m_textVector = new Vector3(_radius * 1.2f, 0, 0);
                Vector3.TransformCoordinate(ref m_textVector, ref _me, out m_textVector);

                if (m_view.m_enumPieStyle == PieStyle3D.Donut)
                {
                    this.m_iconVector = new Vector3(_outerRadius + _innerRadius, 0, 0);
                    Vector3.TransformCoordinate(ref m_iconVector, ref _me, out m_iconVector);
                }
                else
                {
                    this.m_iconVector = new Vector3(_radius / 2, 0, 0);
                    Vector3.TransformCoordinate(ref m_iconVector, ref _me, out m_iconVector);
                }
            }
            #endregion
            
            // The previous slice geometry is released before the new one is assigned. For a style
            // not handled by the switch, no new geometry is built here.
            GeometryData.Release(ref m_pieDrawDatra.m_geometry);
            switch (m_view.m_enumPieStyle)
            {
                case PieStyle3D.Pie:
                    {
                        // The number of side faces grows with the rounding radius. For example,
                        // 0.05*4 truncates to 0, which gives 2 faces.
                        int _sideface_count = (int)(_rounding_radius * 4) + 2;
                        m_pieDrawDatra.m_geometry = m_leg.m_rd.Area_getGeometryCylinderArea(_radius, _height,
                            _rounding_radius, pointCountArc, _sideface_count, m_stangle, m_endangle, new Vector3(0, 0, 0),
                            m_color, out m_pieDrawDatra.m_center, out m_pieDrawDatra.m_boundsMin, out m_pieDrawDatra.m_boundsMax);
                    }
                    break;
                case PieStyle3D.Donut:
                    {
                        // In a donut, rounding is capped at half the ring width so the rounded
                        // edges fit across the ring.
                        _rounding_radius = Math.Min(_rounding_radius, _innerRadius);
                        int _sideface_count = (int)(_rounding_radius * 4) + 2;
                        m_pieDrawDatra.m_geometry = m_leg.m_rd.Area_getGeometryDonutArea(_radius, _outerRadius, _height,
                            _rounding_radius, pointCountArc, _sideface_count, m_stangle, m_endangle, new Vector3(0, 0, 0), m_color,
                            out m_pieDrawDatra.m_center, out m_pieDrawDatra.m_boundsMin, out m_pieDrawDatra.m_boundsMax);
                    }
                    break;
            }

        }
        [OnDeserialized()]
        protected void OnDeserialized(StreamingContext context)
        {
            // Members that are not serialized are recreated. Data is marked changed so the loaded
            // slice is rebuilt, and the offset vectors start at zero until the next Build.
            m_legendObject = new LegendBoxObject(this);
            m_datachanged = true;
            m_pieDrawDatra = new PieDrawData(this);
            m_explodeVector = new Vector3(0f, 0f, 0f);
            m_textVector = new Vector3(0f, 0f, 0f);
            m_iconVector = new Vector3(0f, 0f, 0f);

            // The render colours are rebuilt from the serialized UI colours of both the slice and
            // its title.
            m_color = m_colorPieUI.ToColorRD();
            m_title.m_color = m_title.m_colorUI.ToColorRD();
        }        

        /// <summary>
        /// Set subnode owners.
        /// </summary>
        internal override bool SetPartOwnership(IChartNodeInt iowner)
        {
            bool _result = base.SetPartOwnership(iowner);

            // Guards against a slice whose draw data was never created before ownership is
            // assigned.
            if (m_pieDrawDatra == null)
            {
                m_pieDrawDatra = new PieDrawData(this);
            }

            // On first attachment to another node, the owner is cast to ViewPie3D, so a different
            // owner type throws here. The method then returns true at once, without passing
            // ownership to the title or marking data changed.
            if (m_view == null && iowner != this)
            {
                m_view = (ViewPie3D)iowner;
                return true;
            }

            if (m_title != null)
            {
                _result |= m_title.SetPartOwnership(this);
            }

            // Any ownership change reported by the base class or the title flags the slice for a
            // rebuild.
            m_datachanged |= _result;
            return _result;
        }       
        internal virtual bool Devce_MouseInputDeviceMoved(UserInteractiveDeviceEventArgs e, UserInteractiveDeviceEventType eventType,
            SharpDX.Ray ray, MouseEventContext context)
        {
            // The ray is stored before the shared base handling runs, so that later work in this
            // slice can use it.
            m_ray = ray;
            return base.Devce_MouseInputDeviceMoved(e, eventType, context, true, false, false);
        }
        /// <summary>
        /// Check if position is over pie slice.
        /// </summary>
        /// <param name="x">X position.</param>
        /// <param name="y">Y position.</param>
        /// <returns>True if position is over.</returns>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            // Without a legend owner and its view there is no camera to build a ray from, so the
            // point cannot be over the slice.
            if (m_leg == null || m_leg.m_view == null)
                return false;
            float distance = 0.0f;


            if (useDIP)
            {                
                // With useDIP set, x and y are converted in place before the ray is built.
                UserInteractiveObject.CalculateFloatCoords(ref x, ref y);
            }

            var _ray = this.m_leg.m_view.ScreenPointToRay(new SharpDX.Vector2(x, y));

            return IsPositionOver(x, y, _ray, out distance);
        }

        internal virtual bool IsPositionOver(int x, int y, SharpDX.Ray ray, out float distance)
        {
            // The out value and the field both start at -1, so every early false return reports no
            // distance.
            distance = -1;
            m_fMouseCollisionDistance = distance;
            if (m_bUserInteraction == false || m_leg == null || m_leg.m_rd == null)
            {
                return false;
            }
            // The explode flag and vector are passed so the collision check can account for a
            // slice moved out from the centre.
            float d = m_leg.m_rd.Area_CheckCollision(m_bExplode, m_explodeVector, m_pieDrawDatra.m_geometry, 
                ref ray, m_view.m_camera.m_renderCamera, out m_mouseIntersectionPosition, out m_fMouseCollisionDistance);
           // float.MaxValue from the collision check means no hit. Any smaller value is the hit
           // distance returned to the caller.
           if (d < float.MaxValue)
           {
               distance = d;
               return true;
           }
            return false;
        }
        private void SetTitle(SeriesTitle3D value)
        {
            // A null title is replaced by a fresh default title, so m_title is not left null after
            // this setter runs.
            this.m_title = value;
            if (this.m_title != null)
            {
                this.m_title.SetPartOwnership(this);
            }
            else
            {
                Init_Title();
            }
        }
        private void SetValue(double d)
        {
            this.m_dValue = d;
            // A value change marks the data changed and, when the slice has a view, rebuilds the
            // whole view, since every slice's angles depend on all values.
            this.m_datachanged = true;
            if (m_view != null)
            {
                m_view.Reconstruct();
            }
        }
        /// <summary>
        /// Converts this object to string.
        /// </summary>
        /// <returns>String.</returns>
        public override string ToString()
        {
            return "";
        }
        
        /// <summary>
        /// Pie slice title.
        /// </summary>
        [Description("Pie slice title.")]
        public SeriesTitle3D Title
        {
            get
            {
                return this.m_title;
            }
            set
            {
                this.SetTitle(value);
                // Title, alignment, colour, value and explode report SeriesVisual changes, while
                // BlinkOnOver and ShowInLegendBox report VisualASC and VisualAC.
                InvokeChange(this, this, (uint)NodeChange.SeriesVisual, "");
            }
        }
        /// <summary>
        /// Name alignment.
        /// </summary>
        [Description("Name alignment.")]
        public AlignmentPie3DTitle TitleAlignment
        {
            get
            {
                return this.m_titleAlign;
            }
            set
            {
                m_titleAlign = value;
                InvokeChange(this, this, (uint)NodeChange.SeriesVisual, "");
            }
        }
        /// <summary>
        /// Pie slice color.
        /// </summary>
        [Description("Pie slice color.")]
        public System.Windows.Media.Color Color
        {
            get
            {
                return this.m_colorPieUI;
            }
            set
            {
                ChartTools.SetColor(ref m_colorPieUI, value, ref m_color);
                InvokeChange(this, this, (uint)NodeChange.SeriesVisual, "");
            }
        }
        /// <summary>
        /// Pie slice value.
        /// </summary>
        [Description("Pie slice value.")]
        public double Value
        {
            get
            {
                return this.m_dValue;
            }
            set
            {
                this.SetValue(value);
                InvokeChange(this, this, (uint)NodeChange.SeriesVisual, "");
            }
        }

        /// <summary>
        /// Expand slice a bit further from center.
        /// </summary>
        [Description("Expand slice a bit further from center.")]
        public bool Explode
        {
            get
            {
                return m_bExplode;
            }
            set
            {
                // Only the flag and a notification are changed here. The explode, text and icon
                // offsets are recomputed on the next Build.
                m_bExplode = value;
                InvokeChange(this, this, (uint)NodeChange.SeriesVisual, "");
            }
        }
        /// <summary>
        /// Blinks the series color when user interactive device is over it.
        /// </summary>
        [Description("Blinks the series color when user interactive device is over it.")]
        public bool BlinkOnOver
        {
            get
            {
                return this.m_bBlinkOnMouseOver;
            }
            set
            {
                this.m_bBlinkOnMouseOver = value;
                InvokeChange(this, this, (uint)NodeChange.VisualASC, "");
            }
        }
        /// <summary>
        /// Enlists the series title text in Legend box of the chart.
        /// </summary>
        [Description("Enlists the series title text in Legend box of the chart.")]
        public bool ShowInLegendBox
        {
            get
            {
                return this.m_bShowInLegendBox;
            }
            set
            {
                this.m_bShowInLegendBox = value;
                InvokeChange(this, this, (uint)NodeChange.VisualAC, "");
            }
        }
    }
}
