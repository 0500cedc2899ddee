using System;
using System.Collections.Generic;
using SharpDX;
using System.Drawing;
using Color = System.Drawing.Color;
using System.Runtime.Serialization;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WinForms.Charting.Titles;
using System.ComponentModel;
using RenderBuffer = ElvaRo.RenderingEngine.DrawData;

namespace ElvaRo.WinForms.Charting.Views.ViewPie3D
{
    /// <summary>
    /// Pie slice.
    /// </summary>
    [Serializable]
    [System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
    [System.ComponentModel.Description("Pie slice.")]
    public class PieSlice : HighlightingItemBase, ILegendBoxObjectContainer, IVisible, ILegendBoxItem
    {
        #region internal properties

        /// <summary>
        /// Pie slice title.
        /// </summary>
        internal SeriesTitle3D m_title;
        internal bool NeedsDispose = true; // a null title is replaced by a new default

        /// <summary>
        /// Pie name alignment.
        /// </summary>
        internal AlignmentPie3DTitle m_titleAlign;

        /// <summary>
        /// Pie slice color.
        /// </summary>
        internal System.Drawing.Color m_colorPieUI;

        /// <summary>
        /// Pie slice value.
        /// </summary>
        internal double m_dValue;

        /// <summary>
        /// Explode piece from pie.
        /// </summary>
        internal bool m_bExplode = false;

        /// <summary>
        /// Blink piece on mouse over.
        /// </summary>
        internal bool m_bBlinkOnMouseOver = false;

        #endregion internal properties

        #region public properties

        // PieSlice shows in legend box
        internal bool m_bShowInLegendBox = true;

        /// <summary>
        /// Pie slice title.
        /// </summary>
        [System.ComponentModel.Description("Pie slice title.")]
        public SeriesTitle3D Title
        {
            get { return m_title; }
            // Change flag 1024 is raised for title, alignment, colour, value and explode changes.
            set { SetTitle(value); ExecPropertyChanged(this, this, 1024, null); }
        }

        /// <summary>
        /// Name alignment.
        /// </summary>
        [System.ComponentModel.Description("Name alignment.")]
        public AlignmentPie3DTitle TitleAlignment
        {
            get { return m_titleAlign; }
            set { m_titleAlign = value; ExecPropertyChanged(this, this, 1024, null); }
        }

        /// <summary>
        /// Pie slice color.
        /// </summary>
        [System.ComponentModel.Description("Pie slice color.")]
        public System.Drawing.Color Color
        {
            get { return m_colorPieUI; }
            // CalcColor keeps the UI colour and the render colour mt_colorPie in step.
            set { ChartTools.AssignColorUI(ref m_colorPieUI, value, ref mt_colorPie); ExecPropertyChanged(this, this, 1024, null); }
        }

        /// <summary>
        /// Pie slice value.
        /// </summary>
        [System.ComponentModel.Description("Pie slice value.")]
        public double Value
        {
            get { return m_dValue; }
            set { SetValue(value); ExecPropertyChanged(this, this, 1024, null); }
        }

        /// <summary>
        /// Expand slice a bit further from center.
        /// </summary>
        [System.ComponentModel.Description("Expand slice a bit further from center.")]
        public bool Explode
        {
            get { return m_bExplode; }
            set { m_bExplode = value; ExecPropertyChanged(this, this, 1024, null); }
        }

        /// <summary>
        /// Blinks the series color when user interactive device is over it.
        /// </summary>
        [System.ComponentModel.Description("Blinks the series color when user interactive device is over it.")]
        public bool BlinkOnOver
        {
            get { return m_bBlinkOnMouseOver; }
            // Blink changes use change flag 32, which is narrower than the 1024 used for
            // geometry-affecting properties.
            set { m_bBlinkOnMouseOver = value; ExecPropertyChanged(this, this, 32, null); }
        }

        /// <summary>
        /// Enlists the series title text in Legend box of the chart.
        /// </summary>
        [System.ComponentModel.Description("Enlists the series title text in Legend box of the chart.")]
        public bool ShowInLegendBox
        {
            get { return m_bShowInLegendBox; }
            // Legend visibility changes use change flag 16.
            set { m_bShowInLegendBox = value; ExecPropertyChanged(this, this, 16, null); }
        }

        #endregion public properties

        #region internal variables

        /// <summary>
        /// Owner device.
        /// </summary>
        [NonSerialized]
        ViewPie3D m_ownerDevice = null;

        /// <summary>
        /// Standard Pie slice color.
        /// </summary>
        [NonSerialized]
        internal RenderingDefinitions.ColorRD mt_colorPie = RenderingDefinitions.ColorRD.Green;

        /// <summary>
        /// Hit point of the mouse ray test.
        /// </summary>
        [NonSerialized]
        internal SharpDX.Vector3 m_vertexHitPoint;

        /// <summary>
        /// Legend box object.
        /// </summary>
        [NonSerialized]
        internal ElvaRo.WinForms.Charting.Views.LegendBoxObject m_legendBoxObject;

        /// <summary>
        /// Legend box symbol data.
        /// </summary>
        [NonSerialized]
        internal RenderBuffer __bitmap = null;

        /// <summary>
        /// Update state flag.
        /// </summary>
        [NonSerialized]
        internal bool m_bUpdateFlag;

        /// <summary>
        /// Pie slice start angle.
        /// </summary>
        [NonSerialized]
        internal double dStartAngle;

        /// <summary>
        /// Pie slice stop angle.
        /// </summary>
        [NonSerialized]
        internal double dStopAngle;

        /// <summary>
        /// Pie slice draw data.
        /// </summary>
        [NonSerialized]
        internal ElvaRo.PieGraphicData m_pieGraphicData;

        /// <summary>
        /// Properties changed?
        /// </summary>
        [NonSerialized]
        internal bool m_bPropertiesChanged = true;

        /// <summary>
        /// Distance to the mouse cursor
        /// </summary>
        internal float m_fMouseCollisionDistance = -1;

        /// <summary>
        /// Ray used for mouse tests
        /// </summary>
        [NonSerialized]
        SharpDX.Ray m_rayVolume;

        /// <summary>
        /// Center when the pie is exploded.
        /// </summary>
        [NonSerialized]
        internal SharpDX.Vector3 m_vertexExplodeCenter = new Vector3(0, 0, 0);

        /// <summary>
        /// Text center point.
        /// </summary>
        [NonSerialized]
        internal SharpDX.Vector3 m_vertexGroundCenter = new Vector3(0, 0, 0);

        /// <summary>
        /// Center point when it is Donut.
        /// </summary>
        [NonSerialized]
        internal SharpDX.Vector3 m_vertexDonutCenter = new Vector3(0, 0, 0);

        #endregion internal variables

        /// <summary>
        /// Constructor.
        /// </summary>
        public PieSlice()
        {
            // Init_Internal runs first. The UI colour is then derived from the default render
            // colour, green.
            Init_Internal();
            m_colorPieUI = ChartExtensions.ToColor(mt_colorPie);
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public PieSlice(string title, Color color, double value, ViewPie3D owner, bool addToOwner) : base(owner)
        {
            Init_Internal();

            // m_title is never null here, because Init_Internal has just created it.
            m_title.m_strTitleText = title;
            m_dValue = value;
            m_ownerDevice = owner;
            // The slice joins the owner's Values only when addToOwner is set and an owner is
            // given.
            if (addToOwner && m_ownerDevice != null)
                m_ownerDevice.Values.Add(this);

            // The colour is applied after the slice is added to Values.
            ChartTools.AssignColorUI(ref m_colorPieUI, color, ref mt_colorPie);
        }

        /// <summary>
        /// Dispose
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Sub-objects are disposed only on explicit disposal, but the references are cleared
            // in both paths.
            if (disposing)
            {
                if (m_legendBoxObject != null) m_legendBoxObject.Dispose();
                if (m_title != null) m_title.Dispose();

                RenderBuffer.DisposeAndNull(ref this.__bitmap);

                // m_pieGraphicData is created in Init_Internal, SetOwnerDevice and after
                // deserialization, so it is expected to be non-null here.
                m_pieGraphicData.Dispose();
            }

            this.m_ownerDevice = null;

            this.m_title = null;

            this.m_legendBoxObject = null;

            // Call base class
            base.Dispose(disposing);
        }

        /// <summary>
        /// Remove chart node from chart and dispose it
        /// </summary>
        internal override void ImplDispose(ChartNode node)
        {
            // The slice is removed from the view list only while it is being disposed and the owner
            // is a ViewPie3D (m_bIsDisposed, as Light3D's and Polygon3D's removals).
            ViewPie3D vw = m_Parent as ViewPie3D;

            if (m_bIsDisposed && vw != null)
            {
                // Remove the slice from the view
                if (vw.m_listPieItems != null)
                    vw.m_listPieItems.Remove((PieSlice)node);
            }
        }

        /// <summary>
        /// Initializes internal objects.
        /// </summary>
        private void Init_Internal()
        {
            // The title is created first. The graphic data and legend object both keep a reference
            // to this slice.
            Init_PieSlice();   
            m_pieGraphicData = new PieGraphicData(this);
            m_legendBoxObject = new LegendBoxObject(this);
        }

        /// <summary>
        /// PieSlice to legend box item conversion.
        /// </summary>
        /// <param name="s">PieSlice to convert.</param>
        /// <returns>Corresponding LegendBoxObject object.</returns>
        public static implicit operator LegendBoxObject(PieSlice s)
        {
            // This returns the slice's own legend object, so changes made through it affect the
            // slice. A null slice throws NullReferenceException.
            return s.m_legendBoxObject;
        }

        #region Init variables

        /// <summary>
        /// Get corresponding legend box object.
        /// </summary>
        /// <returns>Corresponding LegendBoxObject object.</returns>
        LegendBoxObject ILegendBoxObjectContainer.whdez()
		{
			return m_legendBoxObject;
		}

        /// <summary>
        /// Creates the default title.
        /// </summary>
        private void Init_PieSlice()
        {
            // The default title uses resource text "PieSliceTitle" with white text and starts out
            // visible.
            m_title = new SeriesTitle3D(this); // TitleAlignmentY.Center dropped: no constructor takes it
            m_title.m_strTitleText = Localization.Strings.PieSliceTitle;
            ChartTools.AssignColor(ref m_title.m_color, RenderingDefinitions.ColorRD.White, ref m_title.m_colorUI);
            m_title.m_bVisible = true;
        }

        /// <summary>
        /// Set angles and build the slice geometry.
        /// </summary>
        /// <param name="_dStartAngle">Start angle.</param>
        /// <param name="_dStopAngle">Stop angle.</param>
        /// <param name="_dShapeRadius">Shape diameter.</param>
        /// <param name="_dShapeHeight">Shape height.</param>
        /// <param name="_dShapeRadiusLimit">Shape diameter limit.</param>
        internal void SetDistanceAndAngles(double _dStartAngle, double _dStopAngle, double _dShapeRadius, double _dShapeHeight, double _dShapeRadiusLimit)
        {
            dStartAngle = _dStartAngle;
            dStopAngle = _dStopAngle;
            // The changed flag is cleared before rebuilding, so a change raised during the rebuild
            // sets it again.
            m_bPropertiesChanged = false;

            // The legend symbol bitmap is dropped so it is redrawn with the current colour at the
            // next legend draw.
            RenderBuffer.DisposeAndNull(ref this.__bitmap);

            ViewPie3D chartPie = m_ownerDevice as ViewPie3D;

            // The size arguments are diameters and are halved into radii. For example, diameter
            // 100 with limit 80 gives radius min(50, 40) = 40.
            float fShapeRadius = (float)_dShapeRadius / 2f;
            fShapeRadius = Math.Min(fShapeRadius, (float)_dShapeRadiusLimit / 2f);
            float fShapeHeight = (float)_dShapeHeight;

            // This gives one section per degree of sweep. A quarter slice of π/2 gives 90
            // sections. Sweeps under one degree, zero or negative still get 1.
            int _iNrOfSections = (int)((dStopAngle - dStartAngle) / (Math.PI * 2.0) * 360.0);
            if (_iNrOfSections < 1)
                _iNrOfSections = 1;

            // Calc the center and then the segments' shape
            SharpDX.Matrix matRot = SharpDX.Matrix.RotationY((float)(dStartAngle + dStopAngle) / 2f);

            // The donut inner radius is a percentage of the radius, and fDonutOuter is half the
            // ring width. For example, radius 40 at 50% gives inner 20 and half-ring 10, so the
            // ring middle is at 30.
            float fDonutInner = (float)(fShapeRadius * chartPie.m_dDonutInnerPercent / 100.0);
            float fDonutOuter = (fShapeRadius - fDonutInner) / 2f;

            // The rounding height is half of the percentage of the height. For example, height 10
            // at 20% gives 1.
            float fShapeHeight2 = (float)(fShapeHeight * chartPie.m_dRoundingPercentage / 200.0);
            float fExplodePositon;

            // Offsets are built along +X and then rotated about Y to the slice's bisector angle.
            if (this.m_bExplode)
            {
                // set exploded center
                fExplodePositon = (float)(fShapeRadius * chartPie.m_dExplodePercent / 100.0);
                // For example, radius 40 at 10% explode moves the slice 4 units outward.
                m_vertexExplodeCenter = new Vector3(fExplodePositon, 0, 0);
                SharpDX.Vector3.TransformCoordinate(ref this.m_vertexExplodeCenter, ref matRot, out this.m_vertexExplodeCenter);

                // Set text center
                m_vertexGroundCenter = new Vector3(fExplodePositon + fShapeRadius * 1.2f, 0, 0);
                // The text anchor sits 1.2 radii beyond the exploded centre.
                SharpDX.Vector3.TransformCoordinate(ref this.m_vertexGroundCenter, ref matRot, out this.m_vertexGroundCenter);

                // Set the label line vertex and label (legend box item) center
                if (chartPie.m_enumPieStyle == PieStyle3D.Donut)
                {
                    // For a donut, the label point lies at the ring middle, shifted by the explode
                    // offset.
                    this.m_vertexDonutCenter = new Vector3(fExplodePositon + fDonutInner + fDonutOuter, 0, 0);
                    SharpDX.Vector3.TransformCoordinate(ref this.m_vertexDonutCenter, ref matRot, out this.m_vertexDonutCenter);
                }
                else
                {
                    // Cylinder
                    this.m_vertexDonutCenter = new Vector3(fExplodePositon + fShapeRadius / 2f, 0, 0);
                    // For a cylinder, the label point lies at half the radius, shifted by the
                    // explode offset.
                    SharpDX.Vector3.TransformCoordinate(ref this.m_vertexDonutCenter, ref matRot, out this.m_vertexDonutCenter);
                }
            }
            else
            {
                // Set text center
                m_vertexGroundCenter = new Vector3(fShapeRadius * 1.2f, 0, 0);
                // Unexploded slices place the text at 1.2 radii from the pie centre.
                SharpDX.Vector3.TransformCoordinate(ref this.m_vertexGroundCenter, ref matRot, out this.m_vertexGroundCenter);

                // Set the label line vertex and label (legend box item) center
                if (chartPie.m_enumPieStyle == PieStyle3D.Donut)
                {
                    // The label point is at the ring middle, inner + half-ring.
                    this.m_vertexDonutCenter = new Vector3(fDonutInner + fDonutOuter, 0, 0);
                    SharpDX.Vector3.TransformCoordinate(ref this.m_vertexDonutCenter, ref matRot, out this.m_vertexDonutCenter);
                }
                else
                {
                    // Cylinder
                    this.m_vertexDonutCenter = new Vector3(fShapeRadius / 2f, 0, 0);
                    SharpDX.Vector3.TransformCoordinate(ref this.m_vertexDonutCenter, ref matRot, out this.m_vertexDonutCenter);
                }
            }

            // The old buffer is released before a new one is built. Styles other than Normal and
            // Donut get no new buffer.
            RenderBuffer.DisposeAndNull(ref this.m_pieGraphicData._VertexBuffer);

            // Calculate graphical geometry
            switch (chartPie.m_enumPieStyle)
            {
                case PieStyle3D.Normal:
                    {
                        // Rounding detail grows with the rounding height. For example, height 1
                        // gives 6 segments, and zero height gives 2.
                        int segments = (int)(fShapeHeight2 * 4f) + 2;

                        this.m_pieGraphicData._VertexBuffer = m_Chart.m_rd.MakePieSliceDrawData3D(
                            fShapeRadius, fShapeHeight, fShapeHeight2, _iNrOfSections, segments,
                            dStartAngle, dStopAngle,
                            new Vector3(0.0f, 0.0f, 0f),
                            mt_colorPie,
                            out this.m_pieGraphicData._ShapeCenter, out this.m_pieGraphicData._ShapeTopCenter, out this.m_pieGraphicData._ShapeSideCenter);

                    }
                    break;
                case PieStyle3D.Donut:
                    {
                        // The rounding is capped at half the ring width so that the rounded edges
                        // fit inside the ring.
                        fShapeHeight2 = Math.Min(fShapeHeight2, fDonutOuter);

                        int segments = (int)(fShapeHeight2 * 4f) + 2;

                        this.m_pieGraphicData._VertexBuffer =
                                m_Chart.m_rd.MakePieSliceDrawData3DTorus(
                                fShapeRadius,
                                fDonutInner,
                                fShapeHeight,
                                fShapeHeight2,
                                _iNrOfSections,
                                segments,
                                dStartAngle,
                                dStopAngle,
                                new Vector3(0f, 0f, 0f),
                                mt_colorPie,
                                out this.m_pieGraphicData._ShapeCenter,
                                out this.m_pieGraphicData._ShapeTopCenter,
                                out this.m_pieGraphicData._ShapeSideCenter);
                    }
                    break;
            }
        }

        #endregion init variables

        #region serialization
        /// <summary>
        /// Restores runtime data after deserialization.
        /// </summary>
        [OnDeserialized()]
        private void Init_OnDeserialized(StreamingContext sc)
        {
            // None of these fields are serialized, so they are rebuilt after load. Positions stay
            // at the origin until the next SetDistanceAndAngles call.
            this.m_legendBoxObject = new LegendBoxObject(this);
            this.m_bPropertiesChanged = true;

            this.m_pieGraphicData = new PieGraphicData(this);

            this.m_vertexExplodeCenter = new Vector3(0, 0, 0);
            this.m_vertexDonutCenter = new Vector3(0, 0, 0);
            this.m_vertexGroundCenter = new Vector3(0, 0, 0);

            // Render colours are recomputed from the serialized UI colours.
            this.mt_colorPie = ChartExtensions.ColorToRD(m_colorPieUI);

            this.m_title.m_color = ChartExtensions.ColorToRD(this.m_title.m_colorUI);
        }

        #endregion serialization

        #region methods

        /// <summary>
        /// Set subnode owners.
        /// </summary>
        [System.ComponentModel.Description("Set subnode owners.")]
        internal override bool ChangeParentChartNode(IChartNodeInt owner)
        {
            bool bChanged = base.ChangeParentChartNode(owner);

            if (m_pieGraphicData == null)
                m_pieGraphicData = new PieGraphicData(this);

            // The first non-self owner is recorded and the method returns at once, so the title
            // owner is not set on that call. An owner that is not a ViewPie3D throws
            // InvalidCastException.
            if (m_ownerDevice == null && !object.ReferenceEquals(owner, this))
            {
                m_ownerDevice = (ViewPie3D)owner;
                return true;
            }

            if (m_title != null)
                bChanged |= m_title.ChangeParentChartNode(this);

            // Any owner change marks the slice for a geometry rebuild.
            m_bPropertiesChanged |= bChanged;
            return bChanged;
        }
        
        /// <summary>
        /// Sets series title.
        /// </summary>
        /// <param name="s">Title.</param>
        private void SetTitle(SeriesTitle3D s)
        {
            // A null title is replaced by the default only when NeedsDispose is set; otherwise
            // m_title stays null.
            m_title = s;
            if (s == null)
            {
                if(NeedsDispose) Init_PieSlice();
            }
            else
            {
                s.ChangeParentChartNode(this);
            }
        }

        /// <summary>
        /// Set slice value.
        /// </summary>
        private void SetValue(double d)
        {
            m_dValue = d;
            // The owner is notified so that all slice angles can be recomputed from the new value.
            m_bPropertiesChanged = true;

            if (m_ownerDevice != null)
                m_ownerDevice.FreePieImages(); // m_ownerAsViewPie3D.FreeAllDrawData()
        }

        /// <summary>
        /// (Camera) left button up/down.
        /// </summary>
        internal virtual bool OnButtonLRUD(UserInteractiveDeviceEventArgs uie, UserInteractiveDeviceEventType eventType, SharpDX.Ray ray3D, ElvaRo.Common.InternalEnums.PositionOverStatus overStatus)
        {
            // The ray is stored before the base call handles the event.
            m_rayVolume = ray3D;
            bool rtn = base.ProcessUserInteraction(uie, eventType, overStatus, true, false, false);
            return rtn;
        }

        /// <summary>
        /// Is position over
        /// </summary>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            // Without an active 3D view there is no ray to test, so nothing is over the slice.
            if (m_Chart == null || m_Chart.lmtbs == null) // m_activeView3D
            {
                return false;
            }

            float fakeCollisionDistance = 0f;
            if (useDIP)
            {
                // DIP input is converted to pixels before the ray is built.
                UserInteractiveObject.DipToPixels(ref x, ref y);
            }

            SharpDX.Ray ray = m_Chart.lmtbs.CreatePickRay(new SharpDX.Vector2(x, y)); // ConvertScreenCoordToRayFromCameraLocation

            return IsPositionOver(x, y, ray, out fakeCollisionDistance);
        }

        /// <summary>
        /// Checks if mouse is over this object.
        /// </summary>
        /// <param name="x">Mouse position.</param>
        /// <param name="y">Mouse position.</param>
        /// <param name="mouseRay">ray cast to screen pixel</param>
        /// <param name="fDistance">Return distance</param>
        /// <returns>True if mouse is over this series.</returns>
        internal virtual bool IsPositionOver(int x, int y, SharpDX.Ray mouseRay, out float fDistance)
        {
            // Both outputs are reset to -1, so a miss or an early return leaves -1.
            fDistance = -1;
            this.m_fMouseCollisionDistance = fDistance;

            // Slices with user interaction disabled never report a hit.
            if (!m_bUserInteraction || m_Chart == null || m_Chart.m_rd == null) return false;

            float rtn = m_Chart.m_rd.IsMouseOver3DPieSlice(
                m_bExplode, this.m_vertexExplodeCenter, m_pieGraphicData._VertexBuffer, ref mouseRay,
                m_ownerDevice.m_camera.relativeViewPos,
                out this.m_vertexHitPoint, out this.m_fMouseCollisionDistance);

            // float.MaxValue from the ray test means no hit.
            if (rtn < float.MaxValue)
            {
                fDistance = rtn;
                return true;
            }

            return false;

        }

        #endregion methods

        #region properties

        /// <summary>
        /// Is visible.
        /// </summary>
        void IVisible.SetVisible(bool bVis)
        {
            if (bVis != this.m_bExplode)
                this.m_bExplode = bVis;
        }

        /// <summary>
        /// Is visible.
        /// </summary>
        bool IVisible.IsVisible
        {
            get { return this.m_bExplode; }
        }

        #endregion properties

        #region ILegendBoxItem Members

        /// <summary>
        /// Is valid.
        /// </summary>
        bool ILegendBoxItem.IsValid
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Is shown in the overview window.
        /// </summary>
        bool ILegendBoxItem.IsShownInLegendBox
        {
            get { return this.m_bShowInLegendBox; }
        }

        /// <summary>
        /// Is visible.
        /// </summary>
        bool ILegendBoxItem.IsVisible
        {
            get { return this.m_bExplode; }
        }

        /// <summary>
        /// Render with scale.
        /// </summary>
        bool ILegendBoxItem.RenderWithScale
        {
            get { return false; }
        }

        /// <summary>
        /// Is highlighted.
        /// </summary>
        bool ILegendBoxItem.IsHighlighted
        {
            get
            {
                return IsHighlighted();
            }
        }

        /// <summary>
        /// Legend box index.
        /// </summary>
        int ILegendBoxItem.LegendBoxIndex
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// Legend box order index.
        /// </summary>
        int ILegendBoxItem.LegendBoxOrderIndex
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// Title.
        /// </summary>
        ElvaRo.WinForms.Charting.Titles.BorderedFilledTitle ILegendBoxItem.Title
        {
            get { return this.m_title; }
        }

        /// <summary>
        /// Title mirrored vertical axis
        /// </summary>
        BorderedFilledTitle ILegendBoxItem.YAxisUnits
        {
            get
            {
                return null;
            }
        }
        string ILegendBoxItem.UnitsText
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Palette.
        /// </summary>
        ValueRangePalette ILegendBoxItem.Palette
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// Is paletted.
        /// </summary>
        bool ILegendBoxItem.IsPaletted
        {
            get { return false; }
        }

        /// <summary>
        /// Contour line color.
        /// </summary>
        RenderingDefinitions.ColorRD ILegendBoxItem.ContourLineColor
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// Tone color.
        /// </summary>
        RenderingDefinitions.ColorRD ILegendBoxItem.ToneColor
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// Contour line width.
        /// </summary>
        double ILegendBoxItem.ContourLineWidth
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// Surface fill style.
        /// </summary>
        SurfaceFillStyle ILegendBoxItem.SurfaceFillStyle
        {
            get { return SurfaceFillStyle.None; }
        }

        /// <summary>
        /// Interaction state.
        /// </summary>
        ElvaRo.WinForms.Charting.UserInteractiveObject.InteractionState ILegendBoxItem.InteractionState
        {
            get { return m_eInteraction; }
        }

        /// <summary>
        /// Wireframe enabled.
        /// </summary>
        bool ILegendBoxItem.HasWireframeEnabled
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// Surface wireframe type.
        /// </summary>
        SurfaceWireframeType3D ILegendBoxItem.WireframeType3D
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// Wireframe line width.
        /// </summary>
        double ILegendBoxItem.WireframeLineWidth
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// Wireframe line color.
        /// </summary>
        RenderingDefinitions.ColorRD ILegendBoxItem.WireframeLineColor
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// Wireframe line pattern.
        /// </summary>
        LinePattern ILegendBoxItem.WireframeLinePattern
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// Data pointer to title.
        /// </summary>
        void ILegendBoxItem.whdeu(ElvaRo.RenderingDefinitions.RectangleRD rd)
        {
            if (m_legendBoxObject != null)
                m_legendBoxObject.m_rectTitle = rd;
        }

        /// <summary>
        /// Data pointer to unit label.
        /// </summary>
        void ILegendBoxItem.whdev(ElvaRo.RenderingDefinitions.RectangleRD rd)
        {
            if (m_legendBoxObject != null)
                m_legendBoxObject.m_rectCheckBox = rd;
        }

        /// <summary>
        /// Data pointer to units.
        /// </summary>
        void ILegendBoxItem.whdew(ElvaRo.RenderingDefinitions.RectangleRD rd)
        {
            if (m_legendBoxObject != null)
                m_legendBoxObject.m_rectColorBox = rd;
        }

        /// <summary>
        /// Draw symbol to legend box.
        /// </summary>
        void ILegendBoxItem.whdex(int LogoLeftX, int LogoTopY, int LogoWidthX, int iLogoWidthY, bool bUpdate, RenderingEngine.IRenderingEngine rendeng, LegendBoxBase lb)
        {
            // Normal colored rectangle
            if (this.__bitmap == null || bUpdate)
            {
                // The symbol bitmap is rebuilt only when it is missing or an update is requested.
                // The same colour at both ends gives a solid fill.
                rendeng.MakeRectangle( // pie legend icon: MakeRectangle(anchor, position, w, h, 0, colour, colour, ref dd)
                    new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f),
                    new ElvaRo.RenderingDefinitions.PointFloat(LogoLeftX + LogoWidthX / 2, LogoTopY),
                    LogoWidthX, iLogoWidthY,
                    0,
                    this.mt_colorPie, this.mt_colorPie,
                    ref this.__bitmap);

            }

            // Check for clipping
            ElvaRo.RenderingDefinitions.RectangleRD clipRD = new RectangleRD(LogoLeftX, LogoTopY - iLogoWidthY / 2, LogoWidthX, iLogoWidthY);
            // The cached bitmap is drawn only when the clipping check allows it.
            if (LightningChart.ibiqq(lb, ref clipRD, false))
                rendeng.DrawWithDrawData(this.__bitmap);
        }

        void ILegendBoxItem.whdey(int pictureAreaX, int pictureAreaY, int pictureAreaWidthX, int pictureAreaWidthY, gtawf symbolParameters, LegendBoxBase lb)
        {
            throw new NotImplementedException();
        }

        #endregion

        /// <summary>
        /// Converts the object to its string representation.
        /// </summary>
        /// <returns>The object's string representation.</returns>
        public override string ToString()
        {
            return "";
        }
    }
}
