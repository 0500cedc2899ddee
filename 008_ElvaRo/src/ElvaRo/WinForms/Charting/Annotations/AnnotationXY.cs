using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.TypeConverters;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System;

namespace ElvaRo.WinForms.Charting.Annotations
{
    using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
    using SizeFloat = ElvaRo.RenderingDefinitions.SizeFloat;
    /// <summary>
    /// Basic annotation for ViewXY with value data from ViewXY.
    /// </summary>
    [Serializable()]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Annotation for ViewXY.")]
    public class AnnotationXY : AnnotationBase
    {
        #region Properties and data members
        #region Dependency properties
        /// <summary>
        /// Index of Y-axis where this lineseries is assigned to. Default value is 0.
        /// </summary>
        public static readonly DependencyProperty AssignYAxisIndexProperty = ChartNode.RegisterDependencyProperty<int, AnnotationXY>
            (Strings.AssignYAxisIndexProperty, 0, OnAssignYAxisIndexChanged, CoerceAssignYAxisIndex, ValidateAxisIndex);
        /// <summary>
        /// Index of X-axis where this lineseries is assigned to. Default value is 0.
        /// </summary>
        public static readonly DependencyProperty AssignXAxisIndexProperty = ChartNode.RegisterDependencyProperty<int, AnnotationXY>
            (Strings.AssignXAxisIndexProperty, 0, OnAssignXAxisIndexChanged, CoerceAssignXAxisIndex, ValidateAxisIndex);

        /// <summary>
        /// Location as axis values. Applies only when Sizing is set to Automatic and LocationCoordinateSystem is set to AxisValues. Default value is (5, 5).
        /// </summary>
        public static readonly DependencyProperty LocationAxisValuesProperty = DependencyProperty.Register
            (Strings.LocationAxisValuesProperty, typeof(PointDoubleXY), typeof(AnnotationXY),
            new PropertyMetadata(null, OnLocationAxisValuesChanged));

        /// <summary>
        /// Main box boundaries in axis values. Applies only when Sizing is set to AxisValuesBoundaries. Default value is (0, 10, 0, 10).
        /// </summary>
        public static readonly DependencyProperty AxisValuesBoundariesProperty = DependencyProperty.Register
            (Strings.AxisValuesBoundariesProperty, typeof(BoundsDoubleXY), typeof(AnnotationXY),
            new PropertyMetadata(null, OnAxisValuesBoundariesChanged));
        /// <summary>
        /// Target point axis values. TargetCoordinateSystem setting must be AxisValues to take effect. Default value is (6, 0).
        /// </summary>
        public static readonly DependencyProperty TargetAxisValuesProperty = DependencyProperty.Register
            (Strings.TargetAxisValuesProperty, typeof(PointDoubleXY), typeof(AnnotationXY),
            new PropertyMetadata(null, OnTargetAxisValuesChanged));

        /// <summary>
        /// Determines if annotation sizing is automatic or by axis values or fixed pixel sizes. Default value is Automatic.
        /// </summary>
        public static readonly DependencyProperty SizingProperty = DependencyProperty.Register
            (Strings.SizingProperty, typeof(AnnotationXYSizing), typeof(AnnotationXY),
            new PropertyMetadata(AnnotationXYSizing.Automatic, OnSizingChanged));

        /// <summary>
        /// Determins if annotation is clipped inside graph, e.g. cannot be dragged outside graph. Default value is true.
        /// </summary>
        public static readonly DependencyProperty ClipInsideGraphProperty = DependencyProperty.Register
            (Strings.ClipInsideGraphProperty, typeof(bool), typeof(AnnotationXY),
            new PropertyMetadata(true, OnClipInsideGraphChanged));

        /// <summary>
        /// Determins if annotation is cannot exist inside sweeping gap. Default value is true. When X-axis is in sweeping mode, the right-side area is ignored from the view and annotation is not rendered at all.
        /// </summary>
        public static readonly DependencyProperty ClipWhenSweepingProperty = DependencyProperty.Register
            (Strings.ClipWhenSweepingProperty, typeof(bool), typeof(AnnotationXY),
            new PropertyMetadata(true, OnClipWhenSweepingChanged));

        /// <summary>
        /// Determines if annotation is drawn under series and markers or on top of them. Default value is false.
        /// </summary>
        public static readonly DependencyProperty BehindProperty = DependencyProperty.Register
            (Strings.BehindProperty, typeof(bool), typeof(AnnotationXY),
            new PropertyMetadata(false, OnBehindChanged));
        /// <summary>
        /// Determines if it is made sure that annotation is always visible. Default value is false.
        /// </summary>
        public static readonly DependencyProperty KeepVisibleProperty = DependencyProperty.Register
            (Strings.KeepVisibleProperty, typeof(bool), typeof(AnnotationXY),
            new PropertyMetadata(false, OnKeepVisibleChanged));
        /// <summary>
        /// Determines if annotation is clipped if it is located in X-axis break. Default value is false.
        /// </summary>
        public static readonly DependencyProperty ClipOnScaleBreakProperty = DependencyProperty.Register
            (Strings.ClipOnScaleBreakProperty, typeof(bool), typeof(AnnotationXY),
            new PropertyMetadata(false, OnClipOnScaleBreakChanged));
        /// <summary>
        /// If set to true, the annotation will be rendered behind the axes. Default value is true.
        /// </summary>
        /// <remarks>NOTE that this is valid only when Behind-property is false. If Behind-property is
        /// true, the annotation will be rendered behind the series and will also appear behind the axes.</remarks>
        public static readonly DependencyProperty RenderBehindAxesProperty = DependencyProperty.Register
            (Strings.RenderBehindAxesProperty, typeof(bool), typeof(AnnotationXY),
            new PropertyMetadata(true, OnRenderBehindAxesChanged));
        #endregion

        /// <summary>
        /// Index of Y-axis where this annotation is assigned to.
        /// Default value is 0.
        /// Give -1 when you don't want to assign it yet to any Y-axis.
        /// </summary>
        [DefaultValue(0)]
        [Description("Gets and sets index of Y-axis assigned to this series. Give -1 when you don't want to assign it yet to any Y-axis. This is a dependency property.")]
        public int AssignYAxisIndex
        {
            get { return (int)GetValue(AssignYAxisIndexProperty); }
            set { SetValue(AssignYAxisIndexProperty, value); }
        }

        /// <summary>
        /// Index of X-axis where this annotation is assigned to.
        /// Default value is 0.
        /// Give -1 when you don't want to assign it yet to any X-axis.
        /// </summary>
        [DefaultValue(0)]
        [Description("Gets and sets index of X-axis assigned to this series. Give -1 when you don't want to assign it yet to any X-axis. This is a dependency property.")]
        public int AssignXAxisIndex
        {
            get { return (int)GetValue(AssignXAxisIndexProperty); }
            set { SetValue(AssignXAxisIndexProperty, value); }
        }

        /// <summary>
        /// Gets and sets Location as axis values.
        /// This property is a dependency property.
        /// </summary>
        [Description("Gets and sets location as axis values. This is a dependency property.")]
        public PointDoubleXY LocationAxisValues
        {
            get { return (PointDoubleXY)GetValue(LocationAxisValuesProperty); }
            set { SetValue(LocationAxisValuesProperty, value); }
        }

        /// <summary>
        /// Gets and sets main box boundaries.
        /// This property is a dependency property.
        /// </summary>
        [Description("Gets and sets main box boundaries in axis values. This is a dependency property.")]
        public BoundsDoubleXY AxisValuesBoundaries
        {
            get { return (BoundsDoubleXY)GetValue(AxisValuesBoundariesProperty); }
            set { SetValue(AxisValuesBoundariesProperty, value); }
        }

        /// <summary>
        /// Gets and sets target point in axis values.
        /// This property is a dependency property.
        /// </summary>
        [Description("Gets and sets target axis values. Target is the point that the arrow or callout tip points to. This is a dependency property.")]
        public PointDoubleXY TargetAxisValues
        {
            get { return (PointDoubleXY)GetValue(TargetAxisValuesProperty); }
            set { SetValue(TargetAxisValuesProperty, value); }
        }

        /// <summary>
        /// Gets and sets how annotation determines its size.
        /// Applies only when Style is not Line or Arrow.
        /// This property is a dependency property.
        /// </summary>
        [DefaultValue(AnnotationXYSizing.Automatic)]
        [Description("Gets and sets annotation sizing type. This is a dependency property.")]
        public AnnotationXYSizing Sizing
        {
            get { return (AnnotationXYSizing)GetValue(SizingProperty); }
            set { SetValue(SizingProperty, value); }
        }
        /// <summary>
        /// Gets and sets if annotation is clipped inside graph.
        /// If set, limits the annotation in graph area. Default value is true.
        /// This property is a dependency property.
        /// </summary>
        [DefaultValue(true)]
        [Description("Gets and sets if annotation is clipped inside graph. If set, limits the annotation in graph area. This is a dependency property.")]
        public bool ClipInsideGraph
        {
            get { return (bool)GetValue(ClipInsideGraphProperty); }
            set { SetValue(ClipInsideGraphProperty, value); }
        }

        /// <summary>
        /// Gets and sets if annotation doesn't show up in the sweeping gap area.
        /// Applies only when X-axis ScrollMode is Sweeping. Default value is true.
        /// This property is a dependency property.
        /// </summary>
        [DefaultValue(true)]
        [Description("Gets and sets if annotation doesn't show up in the sweeping gap area. Applies only when X-axis ScrollMode is Sweeping. This is a dependency property.")]
        public bool ClipWhenSweeping
        {
            get { return (bool)GetValue(ClipWhenSweepingProperty); }
            set { SetValue(ClipWhenSweepingProperty, value); }
        }
        /// <summary>
        /// Gets and sets if annotation is drawn behind series or marker.
        /// This property is a dependency property.
        /// </summary>
        [DefaultValue(false)]
        [Description("Gets and sets if annotation is drawn behind series or marker. This is a dependency property.")]
        public bool Behind
        {
            get { return (bool)GetValue(BehindProperty); }
            set { SetValue(BehindProperty, value); }
        }
        /// <summary>
        /// Gets and sets if keep annotation always visible, inside graph area.
        /// If annotation is outside graph area, it will be forced to be within area.
        /// This property is a dependency property.
        /// </summary>
        [DefaultValue(false)]
        [Description("Gets and sets if keep annotation always visible, inside graph area. This is a dependency property.")]
        public bool KeepVisible
        {
            get { return (bool)GetValue(KeepVisibleProperty); }
            set { SetValue(KeepVisibleProperty, value); }
        }

        /// <summary>
        /// Gets and sets if axis-aligned annotation is clipped at axis break.
        /// If set, limits the annotation in axis break area.
        /// This property is a dependency property.
        /// </summary>
        [DefaultValue(false)]
        [Description("Clip if annotation is clipped at X-axis break. This is a dependency property.")]
        public bool ClipOnScaleBreak
        {
            get { return (bool)GetValue(ClipOnScaleBreakProperty); }
            set { SetValue(ClipOnScaleBreakProperty, value); }
        }
        /// <summary>
        /// Gets and sets if the annotation is rendered behind the axes.
        /// This property is a dependency property.
        /// </summary>
        /// <remarks>NOTE that this is valid only when Behind-property is false. If Behind-property is
        /// true, the annotation will be rendered behind the series and will also appear behind the axes.</remarks>
        [DefaultValue(true)]
        [Description("Render annotation behind X-axes. This is a dependency property.")]
        public bool RenderBehindAxes
        {
            get { return (bool)GetValue(RenderBehindAxesProperty); }
            set { SetValue(RenderBehindAxesProperty, value); }
        }
        #region Internal data
        [NonSerialized]
        internal PointDouble2D anfpy;
        [NonSerialized]
        internal PointDouble2D anfpz;
        [NonSerialized]
        internal bool anfxe;
        [NonSerialized]
        internal float anfxf = 0;
        [NonSerialized]
        internal float anfxg = 0;
        // anakm: the view the annotation draws in, read and set by its drawing code.
        [NonSerialized]
        internal ViewXY anakm;
        /// <summary>
        /// Determins if annotation is limited to stay within graph margins.
        /// </summary>
        internal bool m_bLimitInsideGraphMargins = true;
        /// <summary>
        /// Determins if annotation is clipped when sweeping is on.
        /// </summary>
        internal bool m_bClipWhenXAxisSweeping = true;
        internal bool m_bRenderBehindAxes = true;
        [NonSerialized]
        internal Lcal anfxh;
        [NonSerialized]
        internal Lcal anfxi;
        internal int m_iAssignYAxisIndex;
        internal int m_iAssignXAxisIndex;
        // The chart reads the assigned axes (natkp, natkq) as m_axisX and m_axisY too.
        internal AxisX m_axisX { get { return natkp; } set { natkp = value; } }
        internal AxisY m_axisY { get { return natkq; } set { natkq = value; } }
        internal PointDoubleXY m_locationAxisValues;
        internal BoundsDoubleXY m_boundsAxisValues;
        internal PointDoubleXY m_pnTargetAxisValues;
        internal AnnotationXYSizing m_sizing = AnnotationXYSizing.Automatic;
        internal bool m_bBehind;
        internal bool m_bKeepVisible = false;
        internal bool m_bClipOnScaleBreak = false;
        #endregion
        #endregion

        #region Private Routines
        private void CreateDefaultAxisValueObjects()
        {
            CreateLocationAxisValues();
            CreateAxisValuesBoundaries();
            CreateTargetAxisValues();
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_boundsAxisValues != null)
                    m_boundsAxisValues.Dispose();
                if (m_locationAxisValues != null)
                    m_locationAxisValues.Dispose();
                if (m_pnTargetAxisValues != null)
                    m_pnTargetAxisValues.Dispose();
            }
            m_boundsAxisValues = null;
            m_locationAxisValues = null;
            m_pnTargetAxisValues = null;
            base.Dispose(disposing);
        }
        private void CreateLocationAxisValues()
        {
            m_locationAxisValues = new PointDoubleXY(this, 5.0, 5.0);
            SetCurrentValue(LocationAxisValuesProperty, m_locationAxisValues);
        }

        private void CreateAxisValuesBoundaries()
        {
            m_boundsAxisValues = new BoundsDoubleXY(this, 0, 10, 0, 10);
            SetCurrentValue(AxisValuesBoundariesProperty, m_boundsAxisValues);
        }
        private void CreateTargetAxisValues()
        {
            m_pnTargetAxisValues = new PointDoubleXY(this, 6, 0);
            SetCurrentValue(TargetAxisValuesProperty, m_pnTargetAxisValues);
        }
        internal bool ancwt(int axisIndex)
        {
            if (ChartExtensions.IsValid(m_Chart, false) == false)
            {
                amzcq = null;
                m_iAssignYAxisIndex = axisIndex;
                return false;
            }
            AxisY prevAxisYAssigned = amzcq;
            int nYCount = m_Chart.m_viewXY.m_listYAxes != null ? m_Chart.m_viewXY.m_listYAxes.Count : 0;
            if (axisIndex >= 0 && axisIndex < nYCount) amzcq = m_Chart.m_viewXY.m_listYAxes[axisIndex];
            else amzcq = null;
            m_iAssignYAxisIndex = axisIndex;
            if (amzcq != prevAxisYAssigned)
                return true;
            return false;
        }
        internal bool ancwu(int axisIndex)
        {
            if (ChartExtensions.IsValid(m_Chart, false) == false)
            {
                m_iAssignXAxisIndex = axisIndex;
                return false;
            }
            AxisX prev = natkp;
            if (axisIndex == -1) natkp = null;
            else if (axisIndex >= 0 && axisIndex < (m_Chart.m_viewXY.m_listXAxes != null ? m_Chart.m_viewXY.m_listXAxes.Count : 0)) natkp = m_Chart.m_viewXY.m_listXAxes[axisIndex];
            else natkp = null;
            m_iAssignXAxisIndex = axisIndex;
            if (natkp != prev)
                return true;
            return false;
        }
        private void SetLocationAxisValues(PointDoubleXY value)
        {
            if (m_locationAxisValues != null && m_locationAxisValues != value)
                m_locationAxisValues.Dispose();
            m_locationAxisValues = value;
            if (m_locationAxisValues != null)
                m_locationAxisValues.ChangeParentChartNode(this);
            else
                CreateLocationAxisValues();
        }
        private void SetAxisValuesBoundaries(BoundsDoubleXY value)
        {
            if (m_boundsAxisValues != null && m_boundsAxisValues != value)
                m_boundsAxisValues.Dispose();
            m_boundsAxisValues = value;
            if (m_boundsAxisValues != null)
                m_boundsAxisValues.ChangeParentChartNode(this);
            else
                CreateAxisValuesBoundaries();
        }
        private void SetTargetAxisValues(PointDoubleXY value)
        {
            if (m_pnTargetAxisValues != null && m_pnTargetAxisValues != value)
                m_pnTargetAxisValues.Dispose();
            m_pnTargetAxisValues = value;
            if (m_pnTargetAxisValues != null)
                m_pnTargetAxisValues.ChangeParentChartNode(this);
            else
                CreateTargetAxisValues();
        }

        /// <summary>
        /// Applies a user drag of the resize handles. Each delta is a pixel growth on that side, so
        /// the new size is old size plus left+right and top+bottom. Example: width 100 with
        /// deltaLeft 5 and deltaRight 10 gives 115.
        /// </summary>
        internal override void svdgm(PointFloat locationCoord, PointFloat[] corners, SizeFloat oldSize, PointFloat referenceCoord, PointFloat screenLocation, float deltaTop, float deltaRight, float deltaBottom, float deltaLeft, bool raiseEvent = true)
        {
            float lower = 0;
            float upper = 0;
            double radMin = 0;
            double radMax = 0;
            float nSizeW = oldSize.Width + deltaLeft + deltaRight;
            float nSizeH = oldSize.Height + deltaTop + deltaBottom;
            // A negative width or height is replaced by 10 pixels rather than clamped to zero, so
            // the box never inverts or disappears while being dragged.
            if (nSizeW < 0) nSizeW = 10f;
            if (nSizeH < 0) nSizeH = 10f;

            if (m_sizing == AnnotationXYSizing.ScreenCoordinates)
            {
                m_sizeScreenCoords.m_dWidth = nSizeW;
                m_sizeScreenCoords.m_dHeight = nSizeH;

                // The location must move by part of the size change, weighted by the anchor. With
                // anchor X 0.5, deltaRight 10 and deltaLeft 0, the location moves 5 pixels right;
                // with anchor X 0 it moves 0. The result is rotated by the annotation angle so the
                // shift follows the rotated box.
                SharpDX.Vector2 pnAnchor;
                pnAnchor.X = (float)(m_pnAnchor.m_dX * deltaRight - (1.0 - m_pnAnchor.m_dX) * deltaLeft);
                pnAnchor.Y = (float)(m_pnAnchor.m_dY * deltaBottom - (1.0 - m_pnAnchor.m_dY) * deltaTop);
                SharpDX.Matrix rotation = SharpDX.Matrix.RotationZ(-(float)(Math.PI * m_dAngle / 180));
                pnAnchor = SharpDX.Vector2.TransformCoordinate(pnAnchor, rotation);
                if (m_locationCoordSystem == CoordinateSystem.ScreenCoordinates)
                {
                    m_pnLocationScreenCoords.m_dX = screenLocation.X + pnAnchor.X;
                    m_pnLocationScreenCoords.m_dY = screenLocation.Y + pnAnchor.Y;
                }
                else if (m_locationCoordSystem == CoordinateSystem.AxisValues)
                {
                    float tmpX;
                    tmpX = locationCoord.X + pnAnchor.X;
                    float tmpY;
                    tmpY = locationCoord.Y + pnAnchor.Y;
                    // The X axis takes an integer pixel and the Y axis a float one, so X is
                    // rounded here. Both write straight into the stored location fields.
                    natkp.anfjc(MathRoutines.RoundToInt(tmpX), out m_locationAxisValues.m_dX, true);
                    amzcq.CoordToValue((float)tmpY, out m_locationAxisValues.m_dY, false);
                }
                else if (m_locationCoordSystem == CoordinateSystem.RelativeCoordinatesToTarget)
                {
                    m_pnLocationRelativeOffset.m_dX = navhf.X + pnAnchor.X;
                    m_pnLocationRelativeOffset.m_dY = navhf.Y + pnAnchor.Y;
                }
            }
            else if (m_sizing == AnnotationXYSizing.AxisValuesBoundaries)
            {
                // Corners 0, 1 and 3 are read as top-left, top-right and bottom-left, so the array
                // must hold at least four points in that order.
                float tmpXMin = corners[0].X - deltaLeft;
                float tmpXMax = corners[1].X + deltaRight;
                float tmpYMin = corners[0].Y - deltaTop;
                float tmpYMax = corners[3].Y + deltaBottom;
                // On a reversed Y axis the top edge maps to the smaller value, so the pixel edges
                // are swapped before being converted back to values.
                if (amzcq.m_bReversed)
                {
                    tmpYMin = corners[3].Y + deltaBottom;
                    tmpYMax = corners[0].Y - deltaTop;
                }
                double b2;
                // A side is written back only when it was dragged and the pixel converted to a
                // value; otherwise the stored value stays as it was, which avoids drift from the
                // float round trip.
                if (deltaLeft != 0 && natkp.anfjc((int)tmpXMin, out b2, false))
                    m_boundsAxisValues.m_dXMin = b2;
                double b3;
                if (deltaRight != 0 && natkp.anfjc((int)tmpXMax, out b3, false))
                    m_boundsAxisValues.m_dXMax = b3;
                double b1;
                // Dragging the top edge changes YMax and dragging the bottom edge changes YMin,
                // because screen Y grows downward.
                if (deltaTop != 0 && amzcq.anfjc(tmpYMin, out b1))
                    m_boundsAxisValues.m_dYMax = b1;
                double b4;
                if (deltaBottom != 0 && amzcq.anfjc(tmpYMax, out b4))
                    m_boundsAxisValues.m_dYMin = b4;
            }

            // The angle and radius fields in the event arguments are always zero here. They are
            // kept so the argument type matches the other annotation kinds.
            uint nStateFlags = 0;
            bool bCancelRendering = false;
            if (raiseEvent)
            {
                //resized by user
                if (m_resizedByUser != null)
                {
                    AnnotationResizedByUserXYEventArgs e = new
                        AnnotationResizedByUserXYEventArgs();
                    e.AngleValueMax = radMax;
                    e.AngleValueMin = radMin;
                    e.Annotation = this;
                    e.CancelRendering = bCancelRendering;
                    e.NewSize = ChartExtensions.ToSizeFloat(new SizeFloat(nSizeW, nSizeH));
                    e.OldSize = ChartExtensions.ToSizeFloat(oldSize);
                    e.RadiusValueMax = upper;
                    e.RadiusValueMin = lower;
                    m_resizedByUser(this, e);
                    bCancelRendering = e.CancelRendering;
                }
            }
            // Flag 0x00008000 passes a handler's cancel request on to angla together with the
            // change notification.
            if (bCancelRendering)
            {
                nStateFlags |= 0x00008000u;
            }
            ExecPropertyChanged(this, this, nStateFlags, "");
        }
        /// <summary>
        /// Returns the target point in screen pixels. In axis-value mode it returns (0,0) when
        /// either axis or the X axis data is missing, so callers get a point instead of an
        /// exception.
        /// </summary>
        internal override PointFloat ywnjv(double minimum, double maximum, int sweepPageIndex = 0)
        {
            PointFloat tmp;
            tmp = new PointFloat();

            if (m_targetCoordSystem == AnnotationTargetCoordinates.AxisValues)
            {
                if (natkp == null || amzcq == null || natkp.navbq.vumtb == null)
                    return tmp;
                tmp.X = ValueToBlockCoord(minimum, maximum, m_pnTargetAxisValues.m_dX, sweepPageIndex);
                tmp.Y = amzcq.anapc(m_pnTargetAxisValues.m_dY);
            }
            else
            {
                tmp.X = (float)m_targetScreenCoord.m_dX;
                tmp.Y = (float)m_targetScreenCoord.m_dY;
            }
            return tmp;
        }

        internal override bool ywnjz()
        {
            if (m_sizing == AnnotationXYSizing.Automatic)
                return true;
            return false;
        }

        /// <summary>
        /// Returns the centre location in screen pixels and sets anfxe to whether the annotation
        /// falls in the given X value range. minimum and maximum are that range, in X axis values.
        /// </summary>
        internal override PointFloat ywnjw(double minimum, double maximum, int sweepPageIndex = 0)
        {
            PointFloat tmp;
            tmp.X = 0;
            tmp.Y = 0;

            // The centre bound is taken from the target in the RelativeCoordinatesToTarget branch,
            // so KeepVisible can later store the clamped position back as an offset from it.
            PointFloat aCenterBound = tmp;
            anfxe = false;
            if (m_sizing == AnnotationXYSizing.AxisValuesBoundaries)
            {
                if (natkp != null && amzcq != null)
                {
                    double d10 = natkp.navbq.vumtb.wpasf;
                    double d1 = m_Chart.lmtct;
                    double d2 = m_Chart.lmtkp;
                    double d3 = m_Chart.lmtct - m_Chart.lmtkr;
                    double d4 = natkp.m_dLogMinimum;
                    double d5 = natkp.m_dLogMaximum;
                    // When the X axis has a display block, its pixel span and value span replace
                    // the whole-graph width and axis limits used as defaults.
                    if (natkp.navbu != null)
                    {
                        d1 = natkp.navbu.oqoit.Width;
                        d2 = natkp.navbu.oqoit.Left;
                        d3 = natkp.navbu.oqoit.Right;
                        d4 = natkp.navbu.amzoa;
                        d5 = natkp.navbu.amzob;
                    }
                    float c0 = (float)natkp.ValueToCoordConversion(minimum, d4, d5, m_boundsAxisValues.m_dXMin, d10, d1, d2, d3);
                    float c1 = (float)natkp.ValueToCoordConversion(minimum, d4, d5, m_boundsAxisValues.m_dXMax, d10, d1, d2, d3);
                    float c2 = (float)amzcq.anapc(m_boundsAxisValues.m_dYMax);
                    float c3 = (float)amzcq.anapc(m_boundsAxisValues.m_dYMin);

                    // anfxf and anfxg are only updated when the matching edge lies inside the
                    // range, so they can keep values from an earlier call.
                    if (minimum <= m_boundsAxisValues.m_dXMin && m_boundsAxisValues.m_dXMin <= maximum)
                    {
                        anfxf = c0;
                        anfxe = true;
                    }
                    if (minimum <= m_boundsAxisValues.m_dXMax && m_boundsAxisValues.m_dXMax <= maximum)
                    {
                        anfxg = c1;
                        anfxe = true;
                    }
                    if (amzcq.m_bReversed)
                    {
                        c2 = (float)amzcq.anapc(m_boundsAxisValues.m_dYMin);
                        c3 = (float)amzcq.anapc(m_boundsAxisValues.m_dYMax);
                    }

                    // Centre is the midpoint of the edges. Example: c0 = 100 and c1 = 300 give X =
                    // 200.
                    tmp.X = c0 + (c1 - c0) / 2;
                    tmp.Y = c3 + (c2 - c3) / 2;
                }
            }
            else if (m_locationCoordSystem == CoordinateSystem.AxisValues)
            {
                if (natkp != null && amzcq != null && natkp.navbq.vumtb != null)
                {
                    tmp.X = ValueToBlockCoord(minimum, maximum, m_locationAxisValues.m_dX, sweepPageIndex);
                    tmp.Y = amzcq.anapc(m_locationAxisValues.m_dY);
                    anfxe = (minimum <= m_locationAxisValues.m_dX && m_locationAxisValues.m_dX <= maximum);
                }
            }
            else if (m_locationCoordSystem == CoordinateSystem.ScreenCoordinates)
            {
                tmp.X = (float)m_pnLocationScreenCoords.m_dX;
                tmp.Y = (float)m_pnLocationScreenCoords.m_dY;
                anfxe = true;
            }
            else if (m_locationCoordSystem == CoordinateSystem.RelativeCoordinatesToTarget)
            {
                tmp = ywnjv(minimum, maximum, sweepPageIndex);
                aCenterBound = tmp;
                tmp.Y += (float)m_pnLocationRelativeOffset.Y;
                tmp.X += (float)m_pnLocationRelativeOffset.X;
                anfxe = true;
            }

            // KeepVisible pushes the rotated bounding box back inside the graph margins, with a 1
            // pixel gap from each margin.
            if (m_bKeepVisible && ChartExtensions.IsValid(m_Chart, false) && m_Chart.m_viewXY != null)
            {
                SizeFloat size = svdgl(minimum, maximum, sweepPageIndex);
                float x0 = -size.Width / 2, y0 = -size.Height / 2,
                    x1 = x0 + size.Width, y1 = y0 + size.Height,
                    width = size.Width, height = size.Height;

                // The anchor moves the box away from its centre. Example: anchor X 0 with width 80
                // gives ax = -40, so the box is shifted 40 pixels right of the location.
                float ax = (float)((m_pnAnchor.m_dX - 0.5) * width),
                    ay = (float)((m_pnAnchor.m_dY - 0.5) * height);

                x0 -= ax; x1 -= ax; y0 -= ay; y1 -= ay;

                double b0 = MathRoutines.DegreesAsRadians(m_dAngle);

                PointFloat b0pn = MathRoutines.Rotate(new PointFloat(x0, y0), b0),
                    b1pn = MathRoutines.Rotate(new PointFloat(x1, y0), b0),
                    b2pn = MathRoutines.Rotate(new PointFloat(x1, y1), b0),
                    b3pn = MathRoutines.Rotate(new PointFloat(x0, y1), b0);

                b0pn.X += tmp.X; b0pn.Y += tmp.Y;
                b1pn.X += tmp.X; b1pn.Y += tmp.Y;
                b2pn.X += tmp.X; b2pn.Y += tmp.Y;
                b3pn.X += tmp.X; b3pn.Y += tmp.Y;

                PointFloat[] span = new PointFloat[]
                {
                    b0pn,
                    b1pn,
                    b2pn,
                    b3pn
                };
                // The axis-aligned bounds of the four rotated corners are gathered here. The width
                // and height written on the next line are overwritten later.
                float x00 = span[0].X, y00 = span[0].Y, x11 = span[0].X, y11 = span[0].Y;
                width = x11 - x00; height = y11 - y00;
                for (int i = 1; i < 4; i++)
                {
                    x00 = Math.Min(x00, span[i].X); x11 = Math.Max(x11, span[i].X);
                    y00 = Math.Min(y00, span[i].Y); y11 = Math.Max(y11, span[i].Y);
                }
                // For rounded and elliptic shapes the box corners are empty, so the bounds are
                // pulled in. At 45 degrees with radius 10 that is 10*(0.707+0.707-1) ≈ 4.1 pixels
                // per side; at 0 degrees it is 0.
                if (m_style == AnnotationStyle.RoundedCallout ||
                    m_style == AnnotationStyle.RoundedRectangle ||
                    m_style == AnnotationStyle.RoundedRectangleArrow ||
                    m_style == AnnotationStyle.Ellipse || m_style == AnnotationStyle.EllipseArrow)
                {
                    float delX0 = (float)(m_iCornerRoundRadius * (Math.Abs(Math.Sin(b0)) + Math.Abs(Math.Cos(b0)) - 1));
                    float delY0 = (float)(m_iCornerRoundRadius * (Math.Abs(Math.Cos(b0)) + Math.Abs(Math.Sin(b0)) - 1));
                    x00 += delX0; x11 -= delX0;
                    y00 += delY0; y11 -= delY0;
                }
                width = x11 - x00; height = y11 - y00;
                x11 = x00 + width; y11 = y00 + height;

                // The checks run right after left and bottom after top, so a box wider or taller
                // than the graph ends up aligned to the right or bottom margin.
                if (x00 < m_Chart.m_viewXY.m_iMarginLeft)
                    tmp.X = m_Chart.m_viewXY.m_iMarginLeft + width / 2 + 1 + ax;
                if (m_Chart.lmtct - m_Chart.m_viewXY.m_iMarginRight < x11)
                    tmp.X = m_Chart.lmtct - m_Chart.m_viewXY.m_iMarginRight - width / 2 - 1 + ax;
                if (y00 < m_Chart.m_viewXY.m_iMarginTop)
                    tmp.Y = m_Chart.m_viewXY.m_iMarginTop + height / 2 + 1 + ay;
                if (m_Chart.lmtcs - m_Chart.m_viewXY.m_iMarginBottom < y11)
                    tmp.Y = m_Chart.lmtcs - m_Chart.m_viewXY.m_iMarginBottom - height / 2 - 1 + ay;

                // In target-relative mode the clamped position is written back as a new offset, so
                // the annotation stays where it was clamped on the next pass.
                if (m_locationCoordSystem == CoordinateSystem.RelativeCoordinatesToTarget)
                {
                    m_pnLocationRelativeOffset.m_dX = tmp.X - aCenterBound.X;
                    m_pnLocationRelativeOffset.m_dY = tmp.Y - aCenterBound.Y;
                }
            }
            return tmp;
        }
        /// <summary>
        /// Maps an X value to a pixel through the display block that holds it, on the main list for
        /// page 0 or less and on the second list for later sweep pages. Returns NaN when no block
        /// can be used.
        /// </summary>
        private float ValueToBlockCoord(double minimum, double maximum, double value, int sweepPageIndex = 0)
        {
            Lcal eAtMin = null;
            Lcal eAtMax = null;
            int nDisplayBlockIndexLast = 0;
            double range = natkp.navbq.vumtb.wpasf;
            if (sweepPageIndex <= 0) nDisplayBlockIndexLast = natkp.navbq.yxkhn.Count - 1;
            else nDisplayBlockIndexLast = natkp.navbq.yxkho.Count - 1;

            ScaleBreak atSB = natkp.GetScaleBreakByAxisValue(value);

            bool visibleAtSB = atSB != null ? atSB.IsWithin(natkp.m_dMinimum, natkp.m_dMaximum) : false;

            // One loop scans blocks from the start for the first block starting at or after the
            // value, and from the end for the last block ending at or before it.
            for (int i = 0; i <= nDisplayBlockIndexLast; i++)
            {
                Lcal e
                    = sweepPageIndex <= 0 ? natkp.navbq.yxkhn[i] :
                    natkp.navbq.yxkho[i];

                // A value inside a block maps directly, but only when it is not in a scale break.
                if (atSB == null && e.oqoio <= value && value <= e.oqoip)
                {
                    return (float)natkp.ValueToCoordConversion(minimum, e.amzoa, e.amzob, value, range,
                        e.oqoit.Width, e.oqoit.Left, e.oqoit.Right);
                }
                if (eAtMin == null)
                {
                    if (value <= e.oqoio)
                        eAtMin = e;
                }
                if (eAtMax == null)
                {
                    e = sweepPageIndex <= 0 ? natkp.navbq.yxkhn[nDisplayBlockIndexLast - i] :
                        natkp.navbq.yxkho[nDisplayBlockIndexLast - i];
                    if (e.oqoip <= value)
                        eAtMax = e;
                }
            }
            // A value before a block, or in a visible break, is pinned to that block's near edge.
            // The edge depends on axis direction.
            if (eAtMin != null)
            {
                if (atSB == null)
                {
                    return (float)natkp.ValueToCoordConversion(eAtMin.oqoio, eAtMin.amzoa, eAtMin.amzob,
                        value, range, eAtMin.oqoit.Width, eAtMin.oqoit.Left, eAtMin.oqoit.Right);
                }
                else if (visibleAtSB)
                {
                    if (natkp.m_bReversed == false)
                        return eAtMin.oqoit.Left;
                    else
                        return eAtMin.oqoit.Right;
                }

            }
            else if (eAtMax != null)
            {
                if (atSB == null)
                {
                    return (float)natkp.ValueToCoordConversion(eAtMax.oqoio, eAtMax.amzoa, eAtMax.amzob,
                        value, range, eAtMax.oqoit.Width, eAtMax.oqoit.Left, eAtMax.oqoit.Right);
                }
                else if (visibleAtSB)
                {
                    if (natkp.m_bReversed == false)
                        return eAtMax.oqoit.Right;
                    else
                        return eAtMax.oqoit.Left;
                }
            }
            // NaN tells callers that the value lies in a hidden break or outside all blocks.
            return float.NaN;
        }
        /// <summary>
        /// Returns the box size in pixels for the given X range. Automatic size is the text bounds
        /// plus padding on both sides plus the shadow size.
        /// </summary>
        internal override SizeFloat svdgl(double minimum, double maximum, int sweepPageIndex = 0)
        {
            SizeFloat size;
            size.Width = 0;
            size.Height = 0;

            switch (m_sizing)
            {
                case AnnotationXYSizing.ScreenCoordinates:
                    size.Width = (float)m_sizeScreenCoords.m_dWidth;
                    size.Height = (float)m_sizeScreenCoords.m_dHeight;
                    break;
                case AnnotationXYSizing.AxisValuesBoundaries:
                    // Pixel differences can be negative on reversed axes, so their absolute value
                    // is used.
                    size.Width = natkp.ValueToCoordNoXRL(m_boundsAxisValues.m_dXMax, minimum, maximum) - natkp.ValueToCoordNoXRL(m_boundsAxisValues.m_dXMin, minimum, maximum);
                    if (size.Width < 0)
                        size.Width = -size.Width;
                    size.Height = amzcq.anapc(m_boundsAxisValues.m_dYMax) - amzcq.anapc(m_boundsAxisValues.m_dYMin);
                    if (size.Height < 0)
                        size.Height = -size.Height;
                    break;
                case AnnotationXYSizing.Automatic:
                    // The text is measured only once, when the bounds are still empty and a
                    // renderer exists.
                    if (m_textStyle.m_bVisible && natzp.IsEmpty && m_Chart.m_rd != null)
                    {
                        pablk(false);
                    }
                    if (m_style == AnnotationStyle.Triangle || m_style == AnnotationStyle.TriangleArrow)
                    {
                        pabml(natzp, ref size);
                    }
                    else
                    {
                        size.Width = natzp.Width + 2 * m_iAutoSizePadding;
                        size.Height = natzp.Height + 2 * m_iAutoSizePadding;
                    }
                    // A drop shadow adds its offset on one side. A high-contrast outline adds 2
                    // pixels to each dimension.
                    if (m_textStyle.m_shadow.m_style == TextShadowStyle.DropShadow)
                    {
                        size.Width += m_textStyle.m_shadow.m_offset.m_iX;
                        size.Height += m_textStyle.m_shadow.m_offset.m_iY;
                    }
                    else if (m_textStyle.m_shadow.m_style == TextShadowStyle.HighContrast)
                    {
                        size.Width += 2;
                        size.Height += 2;
                    }
                    break;
                default:
                    // An unknown sizing value breaks into an attached debugger and otherwise
                    // returns a zero size.
                    System.Diagnostics.Debugger.Break();
                    break;
            }
            return size;
        }
        /// <summary>
        /// Tells whether any part of the annotation reaches the clip area. clipMode 2 clips to the
        /// X axis span of the sweep page, and a given block clips to that block.
        /// </summary>
        internal bool anfxm(int sweepPageIndex, int clipMode, Lcal block = null)
        {
            if (anakm == null)
            {
                if (m_Chart != null) ChangeParentChartNode(m_Chart.m_viewXY);
                else return false;
                if (anakm == null)
                    anakm = m_Chart.m_viewXY;
            }
            if (natkp == null)
                ChangeParentChartNode(m_Chart.ViewXY);
            if (anakm == null)
                return false;
            float a = anakm.m_iMarginLeft, b = anakm.m_iMarginTop,
                c = m_Chart.lmtct - anakm.m_iMarginRight, d = m_Chart.lmtcs - anakm.m_iMarginBottom;
            if (clipMode == 2)
            {
                if (natkp == null)
                    return false;
                if (sweepPageIndex == 0)
                {
                    a = natkp.navbl.Left; c = natkp.navbl.Right;
                }
                else
                {
                    a = natkp.navbm.Left; c = natkp.navbm.Right;
                }
            }
            else if (block != null)
            {
                a = block.oqoit.Left;
                b = block.oqoit.Top;
                c = block.oqoit.Right;
                d = block.oqoit.Bottom;
            }

            // With ClipInsideGraph off the area grows to the whole chart. In sweep mode 2 the X
            // bounds are kept while ClipWhenSweeping is on.
            if (m_bLimitInsideGraphMargins == false)
            {
                if (!m_bClipWhenXAxisSweeping || clipMode < 2)
                {
                    a = 0; c = m_Chart.lmtct;
                }
                b = 0; d = m_Chart.lmtcs;
            }
            // Without an X axis both limits are negative infinity.
            double p = natkp != null ? natkp.m_dMinimum : double.NegativeInfinity,
                q = natkp != null ? natkp.m_dMaximum : double.NegativeInfinity;
            if (block != null)
            {
                p = block.oqoio; q = block.oqoip;
            }
            SharpDX.Vector2[] r = new SharpDX.Vector2[4];
            PointFloat[] abs = new PointFloat[4];
            PointFloat apn = ywnjw(p, q, sweepPageIndex);
            SizeFloat octf = svdgl(p, q, sweepPageIndex);
            pablo(apn, octf, r, abs, out SharpDX.Vector2 x0,
                out SharpDX.Matrix x2, out SharpDX.Vector2 x3, out SharpDX.Vector2 x4,
                out SharpDX.Vector2 x5);
            RectangleRD e;
            e = new RectangleRD(a, b, c - a + 1, d - b + 1);
            PointFloat[] avs = new PointFloat[8]
            {
                new PointFloat(a, b),
                new PointFloat(c, b),

                new PointFloat(c, b),
                new PointFloat(c, d),

                new PointFloat(a, d),
                new PointFloat(c, d),

                new PointFloat(a, b),
                new PointFloat(a, d),
            };
            // Tests from cheapest to dearest: a box corner inside the area, then a box edge
            // crossing an area edge, then an area corner inside the box's bounds.
            for (int i = 0; i < abs.Length; i++)
            {
                if (e.Contains(abs[i]))
                    return true;
            }
            // The index pairs 0-1, 1-3, 3-2 and 2-0 follow the box outline, so abs must hold the
            // corners in that order.
            for (int i = 0; i < abs.Length; i++)
            {
                int x = 0;
                int y = 0;
                if (i == 0) { y = 0; x = 1; }
                if (i == 1) { y = 1; x = 3; }
                if (i == 2) { y = 3; x = 2; }
                if (i == 3) { y = 2; x = 0; }
                for (int j = 0; j < avs.Length; j += 2)
                {
                    int k = j + 1;
                    if (k == avs.Length) k = 0;
                    if (MathRoutines.LineIntersection(abs[y], abs[x], avs[j], avs[k], out PointFloat pn))
                        return true;
                }
            }
            RectangleRD t;
            t = MathRoutines.BoundingRectagle(abs);
            for (int i = 0; i < avs.Length; i++)
            {
                if (t.Contains(avs[i]))
                    return true;
            }
            // With no arrow or callout to the target, a box that misses the area counts as
            // outside.
            if (pablj() == false)
                return false;
            PointFloat apn2;
            if (natkp != null)
                apn2 = ywnjv(p, q, sweepPageIndex);
            else
                apn2 = ywnjv(0, 1, sweepPageIndex);
            if (m_bLimitInsideGraphMargins)
            {
                if (e.Contains(apn2))
                    return true;
            }
            else
            {
                e.X = 0; e.Y = 0; e.Width = m_Chart.lmtct;
                e.Height = m_Chart.lmtcs;
                if (e.Contains(apn2))
                    return true;
                avs[0].X = e.X; avs[0].Y = e.Y;
                avs[1].X = e.Width; avs[1].Y = e.Y;
                avs[2].X = avs[1].X; avs[2].Y = avs[1].Y;
                avs[3].X = e.Width; avs[3].Y = e.Height;
                avs[4].X = avs[3].X; avs[4].Y = avs[3].Y;
                avs[5].X = e.X; avs[5].Y = e.Height;
                avs[6].X = avs[5].X; avs[6].Y = avs[5].Y;
                avs[7].X = avs[0].X; avs[7].Y = avs[0].Y;
            }
            // Last test: whether the line from the box to the target crosses the area edges.
            return MathRoutines.IntersectsWithAnyLineSegment(apn, apn2, avs);
        }

        /// <summary>
        /// Grabbing a resize handle on an automatic-size annotation switches it to fixed screen
        /// sizing at its current size, so dragging has a fixed size to start from.
        /// </summary>
        protected override void HandleUserOverResizeNib()
        {
            base.HandleUserOverResizeNib();
            if (m_sizing == AnnotationXYSizing.Automatic)
            {
                SizeFloat sz = svdgl(natkp.m_dMinimum, natkp.m_dMaximum, 0);
                m_sizeScreenCoords.m_dWidth = sz.Width;
                m_sizeScreenCoords.m_dHeight = sz.Height;
                m_sizing = AnnotationXYSizing.ScreenCoordinates;
                SetCurrentValue(SizingProperty, m_sizing);
            }
            // The axis-value location at the start of the drag is kept in anfpy.
            if (m_locationCoordSystem == CoordinateSystem.AxisValues)
            {
                anfpy.X = m_locationAxisValues.m_dX;
                anfpy.Y = m_locationAxisValues.m_dY;
            }
        }
        protected override void HandleUserOverTargetNib()
        {
            base.HandleUserOverTargetNib();
            anfpz.X = m_pnTargetAxisValues.m_dX;
            anfpz.Y = m_pnTargetAxisValues.m_dY;
        }

        protected override void MoveValueLocationByUser(float x, float y,
            Charting.PointFloat pnRenderLocationCoordOnButtonDown)
        {
            // Dragging stops here when secondary dragging is off.
            if (m_bAllowSecondaryDragging == default) return;
            if (natkp != null)
            {
                // With enabled scale breaks the pixel is converted without range validation or DIP scaling (CoordToValueWithScaleBreaks).
                if (natkp.HasScales())
                    natkp.CoordToValue((int)
                        (pnRenderLocationCoordOnButtonDown.X + (x - navfu.X)), out m_locationAxisValues.m_dX, false, false);
                else
                    natkp.anfjc((int)
                        (pnRenderLocationCoordOnButtonDown.X + (x - navfu.X)), out m_locationAxisValues.m_dX, false);
            }
            if (amzcq != null)
                amzcq.anfjc(pnRenderLocationCoordOnButtonDown.Y +
                    (y - navfu.Y), out m_locationAxisValues.m_dY);
        }
        protected override void MoveTargetLocationByUser(float x, float y,
            Charting.PointFloat vButtonDownFromTargetRenderCenter)
        {
            if (!m_bAllowTargetMoveByMouse)
                return;
            if (m_targetCoordSystem == AnnotationTargetCoordinates.AxisValues)
            {
                double d;
                if (natkp != null && natkp.anfjc((int)(x - vButtonDownFromTargetRenderCenter.X), out d, false))
                    m_pnTargetAxisValues.m_dX = d;
                double e;
                if (amzcq != null && amzcq.anfjc(y - vButtonDownFromTargetRenderCenter.Y, out e))
                    m_pnTargetAxisValues.m_dY = e;
                return;
            }
            m_targetScreenCoord.m_dX = x;
            m_targetScreenCoord.m_dY = y;
        }

        /// <summary>
        /// Page 0 or less uses the first delta and page 1 the second. Any other page adds no delta.
        /// </summary>
        protected override void AdjustLocationAxisValueByUser(int sweepPageIndex)
        {
            double d;
            PointFloat delta;
            delta.X = 0;
            delta.Y = 0;
            if (sweepPageIndex <= 0)
                delta = navfq;
            else if (sweepPageIndex == 1)
                delta = navfr;
            if (natkp.anfjc(m_iMouseXDiffer + (int)delta.X, out d, false) == true)
                m_locationAxisValues.m_dX = d;
            if (amzcq.anfjc(m_iMouseYDiffer + delta.Y, out d) == true)
                m_locationAxisValues.m_dY = d;
        }
        /// <summary>
        /// Returns the sweep page under pixel x. Outside every page it returns -1, except that 0 is
        /// returned when the annotation may leave the graph margins.
        /// </summary>
        protected override int DetectPositionOverSweepPageIndex(int x)
        {
            int index = -1;
            if (natkp != null)
            {
                index = natkp.GetAreaIndexOfCoordF(x);
                if (index == -1 && m_bLimitInsideGraphMargins == false)
                    index = 0;
            }
            else index = 0;

            return index;
        }

        /// <summary>
        /// Connects the annotation and its value objects to an owner, then assigns axes again. An
        /// axis no longer in the view's list makes its index -1.
        /// </summary>
        internal override bool ChangeParentChartNode(IChartNodeInt owner)
        {
            bool visiBle = base.ChangeParentChartNode(owner);
            if (m_locationAxisValues != null)
                visiBle |= m_locationAxisValues.ChangeParentChartNode(this);
            if (m_boundsAxisValues != null)
                visiBle |= m_boundsAxisValues.ChangeParentChartNode(this);
            if (m_pnTargetAxisValues != null)
                visiBle |= m_pnTargetAxisValues.ChangeParentChartNode(this);

            if (m_textStyle != null)
                m_textStyle.ChangeParentChartNode(this);

            if (amzcq == null)
            {
                AssignYAxisIndex = m_iAssignYAxisIndex;
            }
            else if (ChartExtensions.IsValid(m_Chart, false) && m_Chart.m_viewXY != null
                && m_Chart.m_viewXY.m_listYAxes != null
                && m_Chart.m_viewXY.m_listYAxes.IndexOf(amzcq) < 0)
                AssignYAxisIndex = -1;

            if (natkp == null)
            {
                AssignXAxisIndex = m_iAssignXAxisIndex;
                // The stored index is used without a range check, so it must be smaller than the
                // number of X axes.
                if (m_iAssignXAxisIndex >= 0 && natkp == null && ChartExtensions.IsValid(m_Chart, false) && m_Chart.m_viewXY != null)
                    if (m_Chart.m_viewXY.m_listXAxes != null)
                        natkp = m_Chart.m_viewXY.m_listXAxes[m_iAssignXAxisIndex];
            }
            else if (ChartExtensions.IsValid(m_Chart, false) && m_Chart.m_viewXY != null
                && m_Chart.m_viewXY.m_listXAxes != null
                && m_Chart.m_viewXY.m_listXAxes.IndexOf(natkp) < 0)
                AssignXAxisIndex = -1;

            return visiBle;
        }

        internal override void ywnjx(ref bool cancelRendering)
        {
            if (m_locationAxisValuesChangedByUser != null)
            {
                LocationAxisValuesChangedByUserXYEventArgs e = new
                    LocationAxisValuesChangedByUserXYEventArgs();
                e.Annotation = this;
                e.CancelRendering = cancelRendering;
                e.XValue = m_locationAxisValues.m_dX;
                e.YValue = m_locationAxisValues.m_dY;
                m_locationAxisValuesChangedByUser(this, e);
                cancelRendering = e.CancelRendering;
            }
        }
        internal override void ywnjy(ref bool cancelRendering)
        {
            if (m_targetChangedByUser != null)
            {
                TargetChangedByUserXYEventArgs e = new
                    TargetChangedByUserXYEventArgs();
                e.Annotation = this;
                e.CancelRendering = cancelRendering;
                e.XValue = m_pnTargetAxisValues.m_dX;
                e.YValue = m_pnTargetAxisValues.m_dY;
                m_targetChangedByUser(this, e);
                cancelRendering = e.CancelRendering;
            }
        }
        /// <summary>
        /// Returns the type label only when there is no text. Otherwise it returns an empty string.
        /// </summary>
        public override string ToString()
        {
            if (m_strText == null) return Strings.ToString;
            return "";
        }

        /// <summary>
        /// Draws a box sized by axis values inside one display block. Edges that fall in a break
        /// are pinned to the nearest block edge, or give NaN when the break is hidden.
        /// </summary>
        internal void anbbk(Lcal block, int sweepPageIndex, bool useSecondaryRenderer = false)
        {
            if (!useSecondaryRenderer)
            {
                if (m_Chart == null || m_Chart.m_rd == null)
                    return;
            }
            else if (m_Chart == null || m_Chart.lmtlq == null)
                return;

            float yTop = amzcq.anapc(m_boundsAxisValues.m_dYMin);
            float yBottom = amzcq.anapc(m_boundsAxisValues.m_dYMax);
            if (yBottom < yTop)
            {
                float swap = yBottom;
                yBottom = yTop;
                yTop = swap;
            }
            anfxe = false;
            Lcal blockAtMin = null;
            Lcal blockAtMax = null;
            ScaleBreak breakAtMin = natkp.GetScaleBreakByAxisValue(m_boundsAxisValues.m_dXMin);
            ScaleBreak breakAtMax = natkp.GetScaleBreakByAxisValue(m_boundsAxisValues.m_dXMax);
            bool breakAtMinVisible = breakAtMin != null ? breakAtMin.IsWithin(natkp.m_dMinimum, natkp.m_dMaximum) : false;
            bool breakAtMaxVisible = breakAtMax != null ? breakAtMax.IsWithin(natkp.m_dMinimum, natkp.m_dMaximum) : false;
            List<Lcal> blocks = sweepPageIndex == 0 ? natkp.navbq.yxkhn : natkp.navbq.yxkho;

            // Blocks are searched only for edges outside breaks. Max is searched from the end and
            // min from the start, so a value between blocks takes the closest block on its side.
            if ((breakAtMin == null || breakAtMax == null) && blocks != null)
            {
                int last = blocks.Count - 1;
                for (int i = 0; i <= last; i++)
                {
                    if (breakAtMax == null)
                    {
                        Lcal fromEnd = blocks[last - i];
                        if ((fromEnd.oqoio <= m_boundsAxisValues.m_dXMax && m_boundsAxisValues.m_dXMax <= fromEnd.oqoip)
                            || (blockAtMax == null && fromEnd.oqoio < m_boundsAxisValues.m_dXMax))
                            blockAtMax = fromEnd;
                    }
                    if (breakAtMin == null)
                    {
                        Lcal fromStart = blocks[i];
                        if ((fromStart.oqoio <= m_boundsAxisValues.m_dXMin && m_boundsAxisValues.m_dXMin <= fromStart.oqoip)
                            || (blockAtMin == null && m_boundsAxisValues.m_dXMin < fromStart.oqoip))
                            blockAtMin = fromStart;
                    }
                }
            }

            // An edge with no block of its own is worked out with a neighbouring block, or with
            // the given block when there is none, so the block must not be null.
            double range = natkp.navbq.vumtb.wpasf;
            float xMin = 0;
            if (blockAtMin != null)
                xMin = (float)natkp.ValueToCoordConversion(blockAtMin.oqoio, blockAtMin.amzoa, blockAtMin.amzob, m_boundsAxisValues.m_dXMin, range,
                    blockAtMin.oqoit.Width, blockAtMin.oqoit.Left, blockAtMin.oqoit.Right);
            else if (breakAtMin == null)
            {
                if (blockAtMax != null)
                    xMin = (float)natkp.ValueToCoordConversion(blockAtMax.oqoio, blockAtMax.amzoa, blockAtMax.amzob, m_boundsAxisValues.m_dXMin, range,
                        blockAtMax.oqoit.Width, blockAtMax.oqoit.Left, blockAtMax.oqoit.Right);
                else
                    xMin = (float)natkp.ValueToCoordConversion(block.oqoio, block.amzoa, block.amzob, m_boundsAxisValues.m_dXMin, range,
                        block.oqoit.Width, block.oqoit.Left, block.oqoit.Right);
            }
            else
                xMin = breakAtMinVisible ? GetNearestBlockEdgeCoord(m_boundsAxisValues.m_dXMin) : float.NaN;

            float xMax = 0;
            if (blockAtMax != null)
                xMax = (float)natkp.ValueToCoordConversion(blockAtMax.oqoio, blockAtMax.amzoa, blockAtMax.amzob, m_boundsAxisValues.m_dXMax, range,
                    blockAtMax.oqoit.Width, blockAtMax.oqoit.Left, blockAtMax.oqoit.Right);
            else if (breakAtMax == null)
            {
                if (blockAtMin != null)
                    xMax = (float)natkp.ValueToCoordConversion(blockAtMin.oqoio, blockAtMin.amzoa, blockAtMin.amzob, m_boundsAxisValues.m_dXMax, range,
                        blockAtMin.oqoit.Width, blockAtMin.oqoit.Left, blockAtMin.oqoit.Right);
                else
                    xMax = (float)natkp.ValueToCoordConversion(block.oqoio, block.amzoa, block.amzob, m_boundsAxisValues.m_dXMax, range,
                        block.oqoit.Width, block.oqoit.Left, block.oqoit.Right);
            }
            else
                xMax = breakAtMaxVisible ? GetNearestBlockEdgeCoord(m_boundsAxisValues.m_dXMax) : float.NaN;

            if (natkp.m_bReversed)
            {
                float swap = xMax;
                xMax = xMin;
                xMin = swap;
            }
            // A NaN edge hides the box unless the target point is shown and lies inside this
            // block.
            anfxe = !float.IsNaN(xMin) && !float.IsNaN(xMax);
            double minimum = block.oqoio;
            double maximum = block.oqoip;
            PointFloat target = ywnjv(minimum, maximum, sweepPageIndex);
            if (pablj() && IsPointInsideBlock(block, target))
                anfxe = true;
            if (!anfxe)
                return;

            PointFloat center = new PointFloat((xMin + xMax) / 2, (yTop + yBottom) / 2);
            SizeFloat size = new SizeFloat(xMax - xMin, yBottom - yTop);
            SizeFloat renderSize = size;
            bool firstFlag;
            bool secondFlag;
            pabmx(out firstFlag, out secondFlag, minimum, maximum, sweepPageIndex);
            if (!useSecondaryRenderer)
            {
                pablm(sweepPageIndex, firstFlag, secondFlag, target, center, size, renderSize);
                return;
            }
            pabma(sweepPageIndex, firstFlag, secondFlag, target, center, size, renderSize);
        }

        private bool IsPointInsideBlock(Lcal block, PointFloat point)
        {
            return block.oqoit.Left <= point.X && point.X <= block.oqoit.Right
                && block.oqoit.Top <= point.Y && point.Y <= block.oqoit.Bottom;
        }

        /// <summary>
        /// Searches only the page 0 blocks. The loop stops once the distances start to grow, which
        /// assumes the blocks are in value order.
        /// </summary>
        private float GetNearestBlockEdgeCoord(double value)
        {
            float coord = 0;
            double nearest = double.MaxValue;
            for (int i = 0; i < natkp.navbq.yxkhn.Count; i++)
            {
                double previous = nearest;
                Lcal block = natkp.navbq.yxkhn[i];
                double distanceToMin = Math.Abs(block.oqoio - value);
                if (distanceToMin <= nearest)
                {
                    nearest = distanceToMin;
                    coord = natkp.m_bReversed ? block.oqoit.Right : block.oqoit.Left;
                }
                double distanceToMax = Math.Abs(block.oqoip - value);
                if (distanceToMax <= nearest)
                {
                    nearest = distanceToMax;
                    coord = natkp.m_bReversed ? block.oqoit.Left : block.oqoit.Right;
                }
                if (previous < nearest)
                    break;
            }
            return coord;
        }

        /// <summary>
        /// When restore is false, screen positions are saved as axis values in anftd and anfte.
        /// When restore is true, they are mapped back to pixels so the annotation follows axis
        /// changes.
        /// </summary>
        internal override void pabmy(double minimum, double maximum, int sweepPageIndex, out PointFloat target, out PointFloat location, out SizeFloat size, out SizeFloat renderSize, bool restore = false)
        {
            target = ywnjv(minimum, maximum, sweepPageIndex);
            location = ywnjw(minimum, maximum, sweepPageIndex);
            size = svdgl(minimum, maximum, sweepPageIndex);
            renderSize = size;
            if (natkp == null || amzcq == null)
                return;
            if (!restore)
            {
                double x, y;
                if (m_locationCoordSystem == CoordinateSystem.ScreenCoordinates)
                {
                    natkp.anfjc((int)location.X, out x, false);
                    amzcq.anfjc(location.Y, out y);
                    navhc.X = x;
                    navhc.Y = y;
                }
                if (m_targetCoordSystem == AnnotationTargetCoordinates.ScreenCoordinates)
                {
                    natkp.anfjc((int)target.X, out x, false);
                    navhd.X = x;
                    amzcq.anfjc(target.Y, out y);
                    navhd.Y = y;
                }
            }
            else
            {
                if (m_locationCoordSystem == CoordinateSystem.ScreenCoordinates)
                {
                    location.X = natkp.ValueToCoordF(navhc.X, false, null);
                    location.Y = amzcq.anapc(navhc.Y);
                }
                else if (m_locationCoordSystem == CoordinateSystem.RelativeCoordinatesToTarget)
                {
                    double x;
                    natkp.anfjc((int)target.X, out x, false);
                    navhd.X = x;
                    double y;
                    amzcq.anfjc(target.Y, out y);
                    navhd.Y = y;
                }
                if (m_targetCoordSystem == AnnotationTargetCoordinates.ScreenCoordinates)
                {
                    target.X = natkp.ValueToCoordF(navhd.X, false, null);
                    target.Y = amzcq.anapc(navhd.Y);
                }
            }
        }

        /// <summary>
        /// The delegate to use for handlers that receive the AnnotationResizedByUser event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the AnnotationResizedByUser event.")]
        public delegate void ResizedByUserEventHandler(object sender, AnnotationResizedByUserXYEventArgs e);
        [NonSerialized]
        private ResizedByUserEventHandler m_resizedByUser;
        /// <summary>
        /// Occurs when annotation is resized by user.
        /// </summary>
        [Description("Annotation has been resized by user.")]
        public event ResizedByUserEventHandler ResizedByUser
        {
            // Adds the handler without a lock by compare-and-swap; the loop retries if another
            // thread changed the delegate meanwhile.
            add
            {
                ResizedByUserEventHandler value0 = m_resizedByUser;
                ResizedByUserEventHandler expected;
                do
                {
                    expected = value0;
                    ResizedByUserEventHandler value1 = (ResizedByUserEventHandler)
                        System.Delegate.Combine(expected, value);
                    value0 = System.Threading.Interlocked.CompareExchange(ref m_resizedByUser, value1, expected);
                }
                while (value0 != expected);
            }
            remove
            {
                ResizedByUserEventHandler value0 = m_resizedByUser;
                ResizedByUserEventHandler expected;
                do
                {
                    expected = value0;
                    ResizedByUserEventHandler value1 = (ResizedByUserEventHandler)
                        System.Delegate.Remove(expected, value);
                    value0 = System.Threading.Interlocked.CompareExchange(ref m_resizedByUser, value1, expected);
                }
                while (value0 != expected);
            }
        }

        /// <summary>
        /// The delegate to use for handlers that receive the LocationAxisValuesChangedByUser event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the LocationAxisValuesChangedByUser event.")]
        public delegate void LocationAxisValuesChangedByUserEventHandler(object sender, LocationAxisValuesChangedByUserXYEventArgs e);
        [NonSerialized]
        private LocationAxisValuesChangedByUserEventHandler m_locationAxisValuesChangedByUser;
        /// <summary>
        /// Occurs when location has been changed by user.
        /// </summary>
        [Description("Location screen coordinates have changed.")]
        public event LocationAxisValuesChangedByUserEventHandler LocationAxisValuesChangedByUser
        {
            add
            {
                LocationAxisValuesChangedByUserEventHandler value0 = m_locationAxisValuesChangedByUser;
                LocationAxisValuesChangedByUserEventHandler expected;
                do
                {
                    expected = value0;
                    LocationAxisValuesChangedByUserEventHandler value1 = (LocationAxisValuesChangedByUserEventHandler)
                        System.Delegate.Combine(expected, value);
                    value0 = System.Threading.Interlocked.CompareExchange(ref m_locationAxisValuesChangedByUser, value1, expected);
                }
                while (value0 != expected);
            }
            remove
            {
                LocationAxisValuesChangedByUserEventHandler value0 = m_locationAxisValuesChangedByUser;
                LocationAxisValuesChangedByUserEventHandler expected;
                do
                {
                    expected = value0;
                    LocationAxisValuesChangedByUserEventHandler value1 = (LocationAxisValuesChangedByUserEventHandler)
                        System.Delegate.Remove(expected, value);
                    value0 = System.Threading.Interlocked.CompareExchange(ref m_locationAxisValuesChangedByUser, value1, expected);
                }
                while (value0 != expected);
            }
        }

        /// <summary>
        /// The delegate to use for handlers that receive the TargetChangedByUser event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the TargetChangedByUser event.")]
        public delegate void TargetChangedByUserEventHandler(object sender, TargetChangedByUserXYEventArgs e);
        [NonSerialized]
        private TargetChangedByUserEventHandler m_targetChangedByUser;
        /// <summary>
        /// Occurs when axis value coordinate target has changed by user.
        /// </summary>
        [Description("Target has changed.")]
        public event TargetChangedByUserEventHandler TargetChangedByUser
        {
            add
            {
                TargetChangedByUserEventHandler value0 = m_targetChangedByUser;
                TargetChangedByUserEventHandler expected;
                do
                {
                    expected = value0;
                    TargetChangedByUserEventHandler value1 = (TargetChangedByUserEventHandler)
                        System.Delegate.Combine(expected, value);
                    value0 = System.Threading.Interlocked.CompareExchange(ref m_targetChangedByUser, value1, expected);
                }
                while (value0 != expected);
            }
            remove
            {
                TargetChangedByUserEventHandler value0 = m_targetChangedByUser;
                TargetChangedByUserEventHandler expected;
                do
                {
                    expected = value0;
                    TargetChangedByUserEventHandler value1 = (TargetChangedByUserEventHandler)
                        System.Delegate.Remove(expected, value);
                    value0 = System.Threading.Interlocked.CompareExchange(ref m_targetChangedByUser, value1, expected);
                }
                while (value0 != expected);
            }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// The axes are stored before the index properties are set, so the change handlers see
        /// them. An axis not in the owner's lists gets index -1.
        /// </summary>
        public AnnotationXY(ViewXY owner, AxisX axisX, AxisY axisY)
            : base(owner)
        {
            amzcq = axisY;
            if (owner != null && owner.m_listYAxes != null)
                SetValue(AssignYAxisIndexProperty, owner.m_listYAxes.IndexOf(axisY));
            natkp = axisX;
            if (owner != null && owner.m_listXAxes != null)
                SetValue(AssignXAxisIndexProperty, owner.m_listXAxes.IndexOf(axisX));
            CreateDefaultAxisValueObjects();
        }
        public AnnotationXY() : base() { CreateDefaultAxisValueObjects(); }

        #endregion

        #region Private static Routines
        internal static void OnAssignYAxisIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnnotationXY a = (AnnotationXY)d;
            int newYIndex = (int)e.NewValue;
            // The chart is told to update only when the resolved axis actually changed.
            if (a.ancwt(newYIndex))
                a.amxoy(0, null);
        }

        internal static void OnAssignXAxisIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnnotationXY agf = (AnnotationXY)d;
            int newXIndex = (int)e.NewValue;
            if (agf.ancwu(newXIndex))
                agf.amxoy(0, null);
        }

        internal static void OnLocationAxisValuesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnnotationXY a = (AnnotationXY)d;
            PointDoubleXY p = (PointDoubleXY)e.NewValue;
            // The handler returns early when the value object is the same one, so SetCurrentValue
            // from a Create method does not dispose or recreate it.
            if (a.m_locationAxisValues == p)
                return;
            a.SetLocationAxisValues(p);
            a.amxoy(0, null);
        }

        internal static void OnAxisValuesBoundariesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnnotationXY a = (AnnotationXY)d;
            BoundsDoubleXY p = (BoundsDoubleXY)e.NewValue;
            if (a.m_boundsAxisValues == p)
                return;
            a.SetAxisValuesBoundaries(p);
            a.amxoy(0, null);
        }

        internal static void OnTargetAxisValuesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnnotationXY a = (AnnotationXY)d;
            PointDoubleXY p = (PointDoubleXY)e.NewValue;
            if (a.m_pnTargetAxisValues == p)
                return;
            a.SetTargetAxisValues(p);
            a.amxoy(0, null);
        }

        internal static void OnSizingChanged(DependencyObject d, DependencyPropertyChangedEventArgs
            e)
        {
            AnnotationXY ag = (AnnotationXY)d;
            AnnotationXYSizing sz = (AnnotationXYSizing)e.NewValue;
            if (ag.m_sizing == sz)
                return;
            ag.m_sizing = sz;
            // (The WPF copies coerce the rotation dependency properties here; the WinForms annotation declares none.)
            ag.amxoy(0, null);
        }

        internal static void OnClipInsideGraphChanged(DependencyObject d, DependencyPropertyChangedEventArgs
            e)
        {
            AnnotationXY ag = (AnnotationXY)d;
            bool b0 = (bool)e.NewValue;
            if (ag.m_bLimitInsideGraphMargins == b0)
                return;
            ag.m_bLimitInsideGraphMargins = b0;
            ag.amxoy(0, null);
        }

        internal static void OnClipWhenSweepingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnnotationXY ag = (AnnotationXY)d;
            bool b0 = (bool)e.NewValue;
            if (ag.m_bClipWhenXAxisSweeping == b0)
                return;
            ag.m_bClipWhenXAxisSweeping = b0;
            ag.amxoy(0, null);
        }

        internal static void OnBehindChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnnotationXY ag = (AnnotationXY)d;
            bool b0 = (bool)e.NewValue;
            if (ag.m_bBehind == b0)
                return;
            ag.m_bBehind = b0;
            ag.amxoy(0, null);
        }
        internal static void OnKeepVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnnotationXY a = (AnnotationXY)d;
            bool b = (bool)e.NewValue;
            if (a.m_bKeepVisible == b)
                return;
            a.m_bKeepVisible = b;
            a.amxoy(0, null);
        }
        internal static void OnClipOnScaleBreakChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnnotationXY a = (AnnotationXY)d;
            bool b = (bool)e.NewValue;
            if (a.m_bClipOnScaleBreak == b)
                return;
            a.m_bClipOnScaleBreak = b;
            a.amxoy(0, null);
        }
        internal static void OnRenderBehindAxesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnnotationXY a = (AnnotationXY)d;
            bool b = (bool)e.NewValue;
            if (a.m_bRenderBehindAxes == b)
                return;
            a.m_bRenderBehindAxes = b;
            a.amxoy(0, null);
        }
        internal static bool ValidateAxisIndex(object value)
        {
            return true;
        }
        internal static object CoerceAssignYAxisIndex(DependencyObject d, object value)
        {
            return value;
        }
        /// <summary>
        /// An X index too large is clamped to the last axis, or to -1 when there are no X axes.
        /// Negative values pass through unchanged.
        /// </summary>
        internal static object CoerceAssignXAxisIndex(DependencyObject d, object value)
        {
            AnnotationXY agf = (AnnotationXY)d;
            int whi = (int)value;
            if (ChartExtensions.IsValid(agf.m_Chart, false) && agf.m_Chart.m_viewXY != null && whi >= 0)
            {
                int max = agf.m_Chart.m_viewXY.m_listXAxes != null ? agf.m_Chart.m_viewXY.m_listXAxes.Count - 1 : -1;
                if (max < whi)
                    return max;
            }
            return whi;
        }
        #endregion

    }
}
