/*
 * Defines an annotation for an XY view that is tied to one X axis and one Y axis by index, and
 * places its box, target point and size either in axis values or in pixels. Public dependency
 * properties are copied into m_ fields by static change callbacks, which then invalidate the
 * chart. The three axis-value objects belong to the annotation: a replaced one is disposed, and a
 * null one is recreated with defaults. Rendering asks GetLocationCoordinate, GetTargetCoordinate
 * and GetSizeInScreenCoordinates for pixel geometry, mapping X values through the axis's visible
 * range blocks for either sweep page. Mouse handlers work the other way, turning pixel moves and
 * resize deltas back into axis values and raising the by-user events.
 */
namespace ElvaRo.WPF.ChartingMVVM.Annotations
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows;
    using ElvaRo.WPF.ChartingMVVM.Axes;
    using ElvaRo.WPF.ChartingMVVM.TypeConverters;
    using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
    using ElvaRo.RenderingDefinitions;
    using ElvaRo.Common.InternalExtensions;
    using PointFloat = ElvaRo.WPF.ChartingMVVM.PointFloat;
    using SizeFloat = ElvaRo.WPF.ChartingMVVM.SizeFloat;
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
            // The getter reads the dependency property, while geometry code reads
            // m_iAssignYAxisIndex and m_axisY, which OnAssignYAxisIndexChanged updates through
            // ancwt.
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
            // The setter value first passes CoerceAssignXAxisIndex, so an index above the last X
            // axis is stored as the last valid index.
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
            // Setting null is accepted: OnLocationAxisValuesChanged hands it to
            // SetLocationAxisValues, which builds a fresh (5, 5) object and writes it back into
            // the property.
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
            // Assigning a different BoundsDoubleXY disposes the previous instance and makes this
            // annotation its owner; null is replaced by a new (0, 10, 0, 10) object.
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
            // Geometry only reads these values when the target coordinate system is AxisValues;
            // otherwise GetTargetCoordinate uses the screen target instead.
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
            // OnSizingChanged copies the value to m_sizing and re-coerces RotateAngleProperty and
            // AllowRotateProperty; grabbing a resize nib can switch Automatic to ScreenCoordinates
            // by itself.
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
            // Stored as m_bLimitInsideGraphMargins, which decides the clip rectangle in anfxm and
            // whether DetectPositionOverSweepPageIndex falls back to page 0.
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
            // Mirrored to m_bClipWhenXAxisSweeping; anfxm only reads it when ClipInsideGraph is
            // false, to keep the X clip limits in clip mode 2.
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
        /// <summary>
        /// Filled with the location axis values when the user grabs a resize nib while the location
        /// system is AxisValues.
        /// </summary>
        [NonSerialized]
        internal PointDouble2D anfpy;
        /// <summary>
        /// Filled with the target axis values each time the user grabs the target nib.
        /// </summary>
        [NonSerialized]
        internal PointDouble2D anfpz;
        /// <summary>
        /// Reset and recomputed by GetLocationCoordinate and RebuildDrawData; true means the
        /// annotation has something inside the X range that was passed in.
        /// </summary>
        [NonSerialized]
        internal bool m_bLocationInsideXRange;
        /// <summary>
        /// anfxf and anfxg receive the pixel X of the left and right box edges, c0 and c1, in
        /// GetLocationCoordinate for AxisValuesBoundaries sizing.
        /// </summary>
        [NonSerialized]
        internal float anfxf = 0;
        [NonSerialized]
        internal float anfxg = 0;
        /// <summary>
        /// Determins if annotation is limited to stay within graph margins.
        /// </summary>
        internal bool m_bLimitInsideGraphMargins = true;
        /// <summary>
        /// Determins if annotation is clipped when sweeping is on.
        /// </summary>
        internal bool m_bClipWhenXAxisSweeping = true;
        /// <summary>
        /// Mirror of RenderBehindAxes, written only by OnRenderBehindAxesChanged.
        /// </summary>
        internal bool m_bRenderBehindAxes = true;
        [NonSerialized]
        internal tasqq anfxh;
        [NonSerialized]
        internal tasqq anfxi;
        /// <summary>
        /// Keeps the requested index even when no axis matches it, so SetSubNodeOwners can try the
        /// assignment again once a chart exists.
        /// </summary>
        internal int m_iAssignYAxisIndex;
        internal int m_iAssignXAxisIndex;
        /// <summary>
        /// The three axis-value objects are owned here: the Set methods dispose any instance they
        /// replace, and Dispose releases all three.
        /// </summary>
        internal PointDoubleXY m_locationAxisValues;
        internal BoundsDoubleXY m_boundsAxisValues;
        internal PointDoubleXY m_pnTargetAxisValues;
        /// <summary>
        /// Mirror of Sizing, kept in step by OnSizingChanged and also changed directly by
        /// HandleUserOverResizeNib.
        /// </summary>
        internal AnnotationXYSizing m_sizing = AnnotationXYSizing.Automatic;
        internal bool m_bBehind;
        internal bool m_bKeepVisible = false;
        internal bool m_bClipOnScaleBreak = false;
        #endregion
        #endregion

        #region Private Routines
        /// <summary>
        /// Called from both constructors, so each instance starts with its own location, bounds and
        /// target objects and never shares defaults.
        /// </summary>
        private void CreateDefaultAxisValueObjects()
        {
            CreateLocationAxisValues();
            CreateAxisValuesBoundaries();
            CreateTargetAxisValues();
        }
        /// <summary>
        /// Owned objects are disposed only on the disposing path, but the references are cleared on
        /// both paths before the base class runs.
        /// </summary>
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
            // The field is assigned before SetCurrentValue, so the change callback finds the same
            // reference and returns early instead of disposing anything.
            m_locationAxisValues = new PointDoubleXY(this, 5.0, 5.0);
            SetCurrentValue(LocationAxisValuesProperty, m_locationAxisValues);
        }

        private void CreateAxisValuesBoundaries()
        {
            // Default box spans 0 to 10 on both axes; the order of the arguments follows the
            // BoundsDoubleXY constructor.
            m_boundsAxisValues = new BoundsDoubleXY(this, 0, 10, 0, 10);
            SetCurrentValue(AxisValuesBoundariesProperty, m_boundsAxisValues);
        }
        private void CreateTargetAxisValues()
        {
            m_pnTargetAxisValues = new PointDoubleXY(this, 6, 0);
            SetCurrentValue(TargetAxisValuesProperty, m_pnTargetAxisValues);
        }
        /// <summary>
        /// Resolves a Y axis index to an axis object. Without a valid chart it clears the axis,
        /// stores the index and returns false. Otherwise an index outside the list gives a null
        /// axis. For example, with two Y axes an index of 3 stores 3 and leaves m_axisY null. It
        /// returns true only when the axis reference actually changed, and the callback uses that
        /// result to decide whether to invalidate.
        /// </summary>
        internal bool ancwt(int axisIndex)
        {
            if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_chart, false) == false)
            {
                m_axisY = null;
                m_iAssignYAxisIndex = axisIndex;
                return false;
            }
            AxisY prevAxisYAssigned = m_axisY;
            // A missing list counts as zero axes, so every index then resolves to null.
            int nYCount = m_chart.m_viewXY.m_listYAxes != null ? m_chart.m_viewXY.m_listYAxes.Count : 0;
            if (axisIndex >= 0 && axisIndex < nYCount) m_axisY = m_chart.m_viewXY.m_listYAxes[axisIndex];
            else m_axisY = null;
            m_iAssignYAxisIndex = axisIndex;
            if (m_axisY != prevAxisYAssigned)
                return true;
            return false;
        }
        /// <summary>
        /// X counterpart of ancwt. When the chart is not valid it only stores the index and leaves
        /// the current m_axisX in place. Otherwise -1 and out-of-range indexes both give a null
        /// axis. It returns true only when the axis reference changed.
        /// </summary>
        internal bool ancwu(int axisIndex)
        {
            if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_chart, false) == false)
            {
                m_iAssignXAxisIndex = axisIndex;
                return false;
            }
            AxisX prev = m_axisX;
            if (axisIndex == -1) m_axisX = null;
            else if (axisIndex >= 0 && axisIndex < (m_chart.m_viewXY.m_listXAxes != null ? m_chart.m_viewXY.m_listXAxes.Count : 0)) m_axisX = m_chart.m_viewXY.m_listXAxes[axisIndex];
            else m_axisX = null;
            m_iAssignXAxisIndex = axisIndex;
            if (m_axisX != prev)
                return true;
            return false;
        }
        /// <summary>
        /// The old object is disposed only when a different instance arrives, so assigning the same
        /// object again keeps it alive. The new value is adopted through SetSubNodeOwners. For
        /// null, CreateLocationAxisValues sets the field first and then calls SetCurrentValue,
        /// which re-enters the callback and returns early because the field already matches.
        /// </summary>
        private void SetLocationAxisValues(PointDoubleXY value)
        {
            if (m_locationAxisValues != null && m_locationAxisValues != value)
                m_locationAxisValues.Dispose();
            m_locationAxisValues = value;
            if (m_locationAxisValues != null)
                m_locationAxisValues.SetSubNodeOwners(this);
            else
                CreateLocationAxisValues();
        }
        /// <summary>
        /// Same ownership rules as SetLocationAxisValues, with a (0, 10, 0, 10) default for null.
        /// </summary>
        private void SetAxisValuesBoundaries(BoundsDoubleXY value)
        {
            if (m_boundsAxisValues != null && m_boundsAxisValues != value)
                m_boundsAxisValues.Dispose();
            m_boundsAxisValues = value;
            if (m_boundsAxisValues != null)
                m_boundsAxisValues.SetSubNodeOwners(this);
            else
                CreateAxisValuesBoundaries();
        }
        /// <summary>
        /// Same ownership rules as SetLocationAxisValues, with a (6, 0) default for null.
        /// </summary>
        private void SetTargetAxisValues(PointDoubleXY value)
        {
            if (m_pnTargetAxisValues != null && m_pnTargetAxisValues != value)
                m_pnTargetAxisValues.Dispose();
            m_pnTargetAxisValues = value;
            if (m_pnTargetAxisValues != null)
                m_pnTargetAxisValues.SetSubNodeOwners(this);
            else
                CreateTargetAxisValues();
        }

        /// <summary>
        /// Applies a user resize given as per-edge pixel deltas. In ScreenCoordinates sizing it
        /// stores the new pixel size and shifts the location so that the anchor stays put relative
        /// to the dragged edges. In AxisValuesBoundaries sizing it converts the moved edges back
        /// into axis values. It then raises ResizedByUser when asked to and reports the change to
        /// the owner. The angle and radius fields of the event args are sent as 0.
        /// </summary>
        internal override void angpy(PointFloat locationCoord, PointFloat[] corners, SizeFloat oldSize, PointFloat referenceCoord, PointFloat screenLocation, float deltaTop, float deltaRight, float deltaBottom, float deltaLeft, bool raiseEvent = true)
        {
            float lower = 0;
            float upper = 0;
            double radMin = 0;
            double radMax = 0;
            // A size that would go negative is reset to 10 pixels. For example, an old width of 40
            // with deltaLeft 5 and deltaRight -60 gives -15, which becomes 10.
            float nSizeW = oldSize.Width + deltaLeft + deltaRight;
            float nSizeH = oldSize.Height + deltaTop + deltaBottom;
            if (nSizeW < 0) nSizeW = 10f;
            if (nSizeH < 0) nSizeH = 10f;

            if (m_sizing == AnnotationXYSizing.ScreenCoordinates)
            {
                // Fields are written directly, and RaiseDependenciesInternally then brings the
                // public size object up to date.
                m_sizeScreenCoords.m_dWidth = nSizeW;
                m_sizeScreenCoords.m_dHeight = nSizeH;
                m_sizeScreenCoords.RaiseDependenciesInternally();

                SharpDX.Vector2 pnAnchor;
                // The location shift weights each edge delta by the anchor. With anchor X 0.5,
                // deltaRight 10 and deltaLeft 0, the shift is 0.5*10 - 0.5*0 = 5, half the growth.
                // With anchor X 0, only a left-edge drag moves the location, by -deltaLeft.
                pnAnchor.X = (float)(m_pnAnchor.m_dX * deltaRight - (1.0 - m_pnAnchor.m_dX) * deltaLeft);
                pnAnchor.Y = (float)(m_pnAnchor.m_dY * deltaBottom - (1.0 - m_pnAnchor.m_dY) * deltaTop);
                // The shift is rotated by the negative annotation angle, converted from degrees to
                // radians, so the deltas measured along the rotated box edges become screen
                // offsets.
                SharpDX.Matrix rotation = SharpDX.Matrix.RotationZ(-(float)(Math.PI * m_dAngle / 180));
                pnAnchor = SharpDX.Vector2.TransformCoordinate(pnAnchor, rotation);
                if (m_locationCoordSystem == CoordinateSystem.ScreenCoordinates)
                {
                    // Screen location is taken from the location at the start of the drag, not
                    // from the current field, so repeated calls during one drag do not add up.
                    m_pnLocationScreenCoords.m_dX = screenLocation.X + pnAnchor.X;
                    m_pnLocationScreenCoords.m_dY = screenLocation.Y + pnAnchor.Y;
                    m_pnLocationScreenCoords.UpdateDPValues();
                }
                else if (m_locationCoordSystem == CoordinateSystem.AxisValues)
                {
                    float tmpX;
                    // The shifted pixel is turned back into axis values. The X pixel is rounded to
                    // int for muddw, while the Y pixel goes to CoordToValue as a float.
                    tmpX = locationCoord.X + pnAnchor.X;
                    float tmpY;
                    tmpY = locationCoord.Y + pnAnchor.Y;
                    m_axisX.muddw(MathRoutines.RoundToInt(tmpX), out m_locationAxisValues.m_dX, true);
                    m_axisY.CoordToValue((float)tmpY, out m_locationAxisValues.m_dY, false);
                    m_locationAxisValues.UpdateDPValues();
                }
                else if (m_locationCoordSystem == CoordinateSystem.RelativeCoordinatesToTarget)
                {
                    // The relative offset is rebuilt from the offset saved on mouse down, again so
                    // the shift does not pile up across move events.
                    m_pnLocationRelativeOffset.m_dX = m_pnRelativeOffsetOnMouseDown.X + pnAnchor.X;
                    m_pnLocationRelativeOffset.m_dY = m_pnRelativeOffsetOnMouseDown.Y + pnAnchor.Y;
                    m_pnLocationRelativeOffset.UpdateDPValues();
                }
            }
            else if (m_sizing == AnnotationXYSizing.AxisValuesBoundaries)
            {
                // corners[0] supplies the left and top edges, corners[1] the right edge, and
                // corners[3] the bottom edge.
                float tmpXMin = corners[0].X - deltaLeft;
                float tmpXMax = corners[1].X + deltaRight;
                float tmpYMin = corners[0].Y - deltaTop;
                float tmpYMax = corners[3].Y + deltaBottom;
                // On a reversed Y axis the pixel edges are swapped, so the larger axis value still
                // ends up in m_dYMax.
                if (m_axisY.m_bReversed)
                {
                    tmpYMin = corners[3].Y + deltaBottom;
                    tmpYMax = corners[0].Y - deltaTop;
                }
                double b2;
                // Only edges with a nonzero delta are converted, and each bound is written only
                // when the conversion reports success, so edges that were not dragged keep their
                // exact values.
                if (deltaLeft != 0 && m_axisX.muddw((int)tmpXMin, out b2, false))
                    m_boundsAxisValues.m_dXMin = b2;
                double b3;
                if (deltaRight != 0 && m_axisX.muddw((int)tmpXMax, out b3, false))
                    m_boundsAxisValues.m_dXMax = b3;
                double b1;
                // On a normal Y axis the top pixel edge maps to the larger value, which is why the
                // top edge feeds m_dYMax and the bottom edge feeds m_dYMin.
                if (deltaTop != 0 && m_axisY.CoordToValueInternal(tmpYMin, out b1))
                    m_boundsAxisValues.m_dYMax = b1;
                double b4;
                if (deltaBottom != 0 && m_axisY.CoordToValueInternal(tmpYMax, out b4))
                    m_boundsAxisValues.m_dYMin = b4;
                m_boundsAxisValues.UpdateDependencyProperties();
            }

            uint nStateFlags = 0;
            bool bCancelRendering = false;
            // The event args carry the new and old sizes, and a handler can set CancelRendering to
            // suppress the redraw that follows.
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
                    e.NewSize = new SizeFloat(nSizeW, nSizeH);
                    e.OldSize = oldSize;
                    e.RadiusValueMax = upper;
                    e.RadiusValueMin = lower;
                    m_resizedByUser(this, e);
                    bCancelRendering = e.CancelRendering;
                }
            }
            if (bCancelRendering)
            {
                // Adds the bit this method uses for a cancel request to the flags passed on.
                nStateFlags |= 0x00008000u;
            }
            // Runs whether or not handlers exist, so the owner is always told that the annotation
            // changed.
            ChildPropertyChanged(this, this, nStateFlags, "");
        }
        /// <summary>
        /// Returns the target in pixels. In AxisValues mode it gives (0, 0) when either axis or the
        /// X axis page settings are missing. Otherwise X goes through ValueToBlockCoord, so scale
        /// breaks and the chosen sweep page apply, and Y through ValueToCoordNonDPI. Any other mode
        /// uses the stored screen target as is.
        /// </summary>
        internal override PointFloat GetTargetCoordinate(double minimum, double maximum, int sweepPageIndex = 0)
        {
            PointFloat tmp;
            tmp = new PointFloat();

            if (m_targetCoordSystem == AnnotationTargetCoordinates.AxisValues)
            {
                if (m_axisX == null || m_axisY == null || m_axisX.m_activePageSettings == null)
                    return tmp;
                tmp.X = ValueToBlockCoord(minimum, maximum, m_pnTargetAxisValues.m_dX, sweepPageIndex);
                tmp.Y = m_axisY.ValueToCoordNonDPI(m_pnTargetAxisValues.m_dY);
            }
            else
            {
                tmp.X = (float)m_targetScreenCoord.m_dX;
                tmp.Y = (float)m_targetScreenCoord.m_dY;
            }
            return tmp;
        }

        /// <summary>
        /// Only Automatic sizing counts as auto-sized; both explicit sizing modes return false.
        /// </summary>
        internal override bool IsAutoSized()
        {
            if (m_sizing == AnnotationXYSizing.Automatic)
                return true;
            return false;
        }

        /// <summary>
        /// Computes the pixel anchor point of the annotation and sets m_bLocationInsideXRange as a
        /// side effect. AxisValuesBoundaries sizing takes priority over the location coordinate
        /// system and uses the center of the box. Otherwise the point comes from axis values,
        /// screen coordinates or an offset from the target. When KeepVisible is set, the point is
        /// then moved so the rotated shape stays inside the margins.
        /// </summary>
        internal override PointFloat GetLocationCoordinate(double minimum, double maximum, int sweepPageIndex = 0)
        {
            PointFloat tmp;
            tmp.X = 0;
            tmp.Y = 0;

            // Holds the target position in relative mode, so the KeepVisible step can write back
            // an offset that matches the clamped point.
            PointFloat aCenterBound = tmp;
            m_bLocationInsideXRange = false;
            if (m_sizing == AnnotationXYSizing.AxisValuesBoundaries)
            {
                if (m_axisX != null && m_axisY != null)
                {
                    // The chart-wide width, margins and log limits are defaults, replaced below by
                    // the active axis range rectangle when there is one.
                    double d10 = m_axisX.m_activePageSettings.XFactor;
                    double d1 = m_chart.m_iClientSizeW;
                    double d2 = m_chart.m_iMarginLeft;
                    double d3 = m_chart.m_iClientSizeW - m_chart.m_iMarginRight;
                    double d4 = m_axisX.m_dLogMinimum;
                    double d5 = m_axisX.m_dLogMaximum;
                    if (m_axisX.m_activeAxisRange != null)
                    {
                        d1 = m_axisX.m_activeAxisRange.DrawRectangle.Width;
                        d2 = m_axisX.m_activeAxisRange.DrawRectangle.Left;
                        d3 = m_axisX.m_activeAxisRange.DrawRectangle.Right;
                        d4 = m_axisX.m_activeAxisRange.LogMinimum;
                        d5 = m_axisX.m_activeAxisRange.LogMaximum;
                    }
                    // c0 and c1 are the pixel X of the box's minimum and maximum X values, and c2
                    // and c3 are the pixel Y of its maximum and minimum Y values.
                    float c0 = (float)m_axisX.muddv(minimum, d4, d5, m_boundsAxisValues.m_dXMin, d10, d1, d2, d3);
                    float c1 = (float)m_axisX.muddv(minimum, d4, d5, m_boundsAxisValues.m_dXMax, d10, d1, d2, d3);
                    float c2 = (float)m_axisY.ValueToCoordNonDPI(m_boundsAxisValues.m_dYMax);
                    float c3 = (float)m_axisY.ValueToCoordNonDPI(m_boundsAxisValues.m_dYMin);

                    // anfxf and anfxg are only updated when the matching edge lies inside the
                    // range, so they can keep values from an earlier call.
                    if (minimum <= m_boundsAxisValues.m_dXMin && m_boundsAxisValues.m_dXMin <= maximum)
                    {
                        anfxf = c0;
                        m_bLocationInsideXRange = true;
                    }
                    if (minimum <= m_boundsAxisValues.m_dXMax && m_boundsAxisValues.m_dXMax <= maximum)
                    {
                        anfxg = c1;
                        m_bLocationInsideXRange = true;
                    }
                    // On a reversed Y axis the two Y values are swapped before conversion, so c2
                    // and c3 keep the same roles for the midpoint below.
                    if (m_axisY.m_bReversed)
                    {
                        c2 = (float)m_axisY.ValueToCoordNonDPI(m_boundsAxisValues.m_dYMin);
                        c3 = (float)m_axisY.ValueToCoordNonDPI(m_boundsAxisValues.m_dYMax);
                    }

                    // Midpoint of the box. For example, c0 = 100 and c1 = 300 give X = 200, and c2
                    // = 50 and c3 = 150 give Y = 150 + (50 - 150) / 2 = 100.
                    tmp.X = c0 + (c1 - c0) / 2;
                    tmp.Y = c3 + (c2 - c3) / 2;
                }
            }
            else if (m_locationCoordSystem == CoordinateSystem.AxisValues)
            {
                // Without both axes and active page settings the point stays (0, 0) and the
                // in-range flag stays false.
                if (m_axisX != null && m_axisY != null && m_axisX.m_activePageSettings != null)
                {
                    tmp.X = ValueToBlockCoord(minimum, maximum, m_locationAxisValues.m_dX, sweepPageIndex);
                    tmp.Y = m_axisY.ValueToCoordNonDPI(m_locationAxisValues.m_dY);
                    // Inclusive test: an X value exactly equal to minimum or maximum still counts
                    // as inside.
                    m_bLocationInsideXRange = (minimum <= m_locationAxisValues.m_dX && m_locationAxisValues.m_dX <= maximum);
                }
            }
            else if (m_locationCoordSystem == CoordinateSystem.ScreenCoordinates)
            {
                // Screen and relative positions count as inside the range whatever the X axis
                // shows.
                tmp.X = (float)m_pnLocationScreenCoords.m_dX;
                tmp.Y = (float)m_pnLocationScreenCoords.m_dY;
                m_bLocationInsideXRange = true;
            }
            else if (m_locationCoordSystem == CoordinateSystem.RelativeCoordinatesToTarget)
            {
                // Relative mode starts from the current pixel target and adds the stored offset,
                // so moving the target carries the annotation with it.
                tmp = GetTargetCoordinate(minimum, maximum, sweepPageIndex);
                aCenterBound = tmp;
                tmp.Y += (float)m_pnLocationRelativeOffset.Y;
                tmp.X += (float)m_pnLocationRelativeOffset.X;
                m_bLocationInsideXRange = true;
            }

            // KeepVisible works in four steps: build the shape's corners around the origin, offset
            // them for the anchor, rotate them, and then measure the bounding box at the computed
            // point.
            if (m_bKeepVisible && ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_chart, false) && m_chart.m_viewXY != null)
            {
                SizeFloat size = GetSizeInScreenCoordinates(minimum, maximum, sweepPageIndex);
                // The unrotated box starts centered on the origin.
                float x0 = -size.Width / 2, y0 = -size.Height / 2,
                    x1 = x0 + size.Width, y1 = y0 + size.Height,
                    width = size.Width, height = size.Height;

                // Anchor offsets move the box so the origin sits at the anchor. For example,
                // anchor (0, 0) with width 100 gives ax = -50, and x0 and x1 then become 0 and
                // 100, so the origin is the left edge.
                float ax = (float)((m_pnAnchor.m_dX - 0.5) * width),
                    ay = (float)((m_pnAnchor.m_dY - 0.5) * height);

                x0 -= ax; x1 -= ax; y0 -= ay; y1 -= ay;

                double b0 = MathRoutines.DegreesAsRadians(m_dAngle);

                // The four corners are rotated by the annotation angle in radians about the
                // anchor, then moved to the location point.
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
                // The min and max over the four rotated corners give the axis-aligned bounding box
                // of the rotated shape.
                float x00 = span[0].X, y00 = span[0].Y, x11 = span[0].X, y11 = span[0].Y;
                width = x11 - x00; height = y11 - y00;
                for (int i = 1; i < 4; i++)
                {
                    x00 = Math.Min(x00, span[i].X); x11 = Math.Max(x11, span[i].X);
                    y00 = Math.Min(y00, span[i].Y); y11 = Math.Max(y11, span[i].Y);
                }
                if (m_style == AnnotationStyle.RoundedCallout ||
                    m_style == AnnotationStyle.RoundedRectangle ||
                    m_style == AnnotationStyle.RoundedRectangleArrow ||
                    m_style == AnnotationStyle.Ellipse || m_style == AnnotationStyle.EllipseArrow)
                {
                    // Rounded and elliptic shapes reach less far into their bounding box corners,
                    // so the box shrinks by radius*(|sin|+|cos|-1) on each side. This is 0 at 0
                    // degrees; at 45 degrees with radius 10 it is about 4.14 pixels.
                    float delX0 = (float)(m_iCornerRoundRadius * (Math.Abs(Math.Sin(b0)) + Math.Abs(Math.Cos(b0)) - 1));
                    float delY0 = (float)(m_iCornerRoundRadius * (Math.Abs(Math.Cos(b0)) + Math.Abs(Math.Sin(b0)) - 1));
                    x00 += delX0; x11 -= delX0;
                    y00 += delY0; y11 -= delY0;
                }
                width = x11 - x00; height = y11 - y00;
                x11 = x00 + width; y11 = y00 + height;

                // Each edge is checked separately and moves the point one pixel past the margin,
                // with the anchor offset added back. With a left margin of 50, width 100 and ax 0,
                // X becomes 101. If the box overflows both sides, the right-edge test runs later
                // and wins; the same holds for bottom over top.
                if (x00 < m_chart.m_viewXY.m_iMarginLeft)
                    tmp.X = m_chart.m_viewXY.m_iMarginLeft + width / 2 + 1 + ax;
                if (m_chart.m_iClientSizeW - m_chart.m_viewXY.m_iMarginRight < x11)
                    tmp.X = m_chart.m_iClientSizeW - m_chart.m_viewXY.m_iMarginRight - width / 2 - 1 + ax;
                if (y00 < m_chart.m_viewXY.m_iMarginTop)
                    tmp.Y = m_chart.m_viewXY.m_iMarginTop + height / 2 + 1 + ay;
                if (m_chart.m_iClientSizeH - m_chart.m_viewXY.m_iMarginBottom < y11)
                    tmp.Y = m_chart.m_iClientSizeH - m_chart.m_viewXY.m_iMarginBottom - height / 2 - 1 + ay;

                // The clamp is written back into the relative offset, so the stored offset agrees
                // with the position that was actually used. This getter therefore changes public
                // state.
                if (m_locationCoordSystem == CoordinateSystem.RelativeCoordinatesToTarget)
                {
                    m_pnLocationRelativeOffset.m_dX = tmp.X - aCenterBound.X;
                    m_pnLocationRelativeOffset.m_dY = tmp.Y - aCenterBound.Y;
                    m_pnLocationRelativeOffset.UpdateDPValues();
                }
            }
            return tmp;
        }
        /// <summary>
        /// Maps an X value to a pixel through the visible range blocks of sweep page 0 (or a
        /// negative page) or page 1. A value inside a block, outside any scale break, uses that
        /// block's own mapping. Otherwise the nearest block after the value is used, or failing
        /// that the nearest block before it. The result is NaN when no block applies or the value
        /// sits in a scale break that is not visible.
        /// </summary>
        private float ValueToBlockCoord(double minimum, double maximum, double value, int sweepPageIndex = 0)
        {
            tasqq eAtMin = null;
            tasqq eAtMax = null;
            int nDisplayBlockIndexLast = 0;
            // The same XFactor from the active page settings is passed for every block.
            double range = m_axisX.m_activePageSettings.XFactor;
            if (sweepPageIndex <= 0) nDisplayBlockIndexLast = m_axisX.m_drawingSettings.ListVisibleRangePage0.Count - 1;
            else nDisplayBlockIndexLast = m_axisX.m_drawingSettings.ListVisibleRangePage1.Count - 1;

            // A non-null ScaleBreak from mudek makes every in-block test below fail, so such a
            // value can only land on a block edge.
            ScaleBreak atSB = m_axisX.mudek(value);

            bool visibleAtSB = atSB != null ? atSB.IsWithin(m_axisX.m_dMinimum, m_axisX.m_dMaximum) : false;

            // One pass does two searches: from the front for the first block whose Minimum is at
            // or above the value, and from the back for the last block whose Maximum is at or
            // below it. An empty block list skips the loop and gives NaN.
            for (int i = 0; i <= nDisplayBlockIndexLast; i++)
            {
                tasqq e
                    = sweepPageIndex <= 0 ? m_axisX.m_drawingSettings.ListVisibleRangePage0[i] :
                    m_axisX.m_drawingSettings.ListVisibleRangePage1[i];

                if (atSB == null && e.Minimum <= value && value <= e.Maximum)
                {
                    return (float)m_axisX.muddv(minimum, e.LogMinimum, e.LogMaximum, value, range,
                        e.DrawRectangle.Width, e.DrawRectangle.Left, e.DrawRectangle.Right);
                }
                // For example, with blocks [0, 10] and [20, 30] and a value of 15 outside any
                // break, no block contains it and eAtMin becomes [20, 30].
                if (eAtMin == null)
                {
                    if (value <= e.Minimum)
                        eAtMin = e;
                }
                if (eAtMax == null)
                {
                    // Here e is reassigned to the mirrored block from the end of the list; the
                    // containment test above has already used the forward block.
                    e = sweepPageIndex <= 0 ? m_axisX.m_drawingSettings.ListVisibleRangePage0[nDisplayBlockIndexLast - i] :
                        m_axisX.m_drawingSettings.ListVisibleRangePage1[nDisplayBlockIndexLast - i];
                    if (e.Maximum <= value)
                        eAtMax = e;
                }
            }
            // A block after the value takes priority over one before it, so a gap value is
            // extrapolated through the following block's mapping.
            if (eAtMin != null)
            {
                if (atSB == null)
                {
                    return (float)m_axisX.muddv(eAtMin.Minimum, eAtMin.LogMinimum, eAtMin.LogMaximum,
                        value, range, eAtMin.DrawRectangle.Width, eAtMin.DrawRectangle.Left, eAtMin.DrawRectangle.Right);
                }
                else if (visibleAtSB)
                {
                    // A value inside a visible break snaps to the near edge of the following
                    // block: its left edge, or its right edge on a reversed axis.
                    if (m_axisX.m_bReversed == false)
                        return eAtMin.DrawRectangle.Left;
                    else
                        return eAtMin.DrawRectangle.Right;
                }

            }
            else if (eAtMax != null)
            {
                if (atSB == null)
                {
                    return (float)m_axisX.muddv(eAtMax.Minimum, eAtMax.LogMinimum, eAtMax.LogMaximum,
                        value, range, eAtMax.DrawRectangle.Width, eAtMax.DrawRectangle.Left, eAtMax.DrawRectangle.Right);
                }
                else if (visibleAtSB)
                {
                    // When only an earlier block exists, the value snaps to that block's far edge,
                    // mirrored on a reversed axis.
                    if (m_axisX.m_bReversed == false)
                        return eAtMax.DrawRectangle.Right;
                    else
                        return eAtMax.DrawRectangle.Left;
                }
            }
            return float.NaN;
        }
        /// <summary>
        /// Returns the shape's width and height in pixels for the given X range and sweep page.
        /// </summary>
        internal override SizeFloat GetSizeInScreenCoordinates(double minimum, double maximum, int sweepPageIndex = 0)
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
                    // Axis-value bounds are converted with mtyav on X and ValueToCoordNonDPI on Y,
                    // and the absolute differences are taken so reversed axes still give positive
                    // sizes.
                    size.Width = m_axisX.mtyav(m_boundsAxisValues.m_dXMax, minimum, maximum) - m_axisX.mtyav(m_boundsAxisValues.m_dXMin, minimum, maximum);
                    if (size.Width < 0)
                        size.Width = -size.Width;
                    size.Height = m_axisY.ValueToCoordNonDPI(m_boundsAxisValues.m_dYMax) - m_axisY.ValueToCoordNonDPI(m_boundsAxisValues.m_dYMin);
                    if (size.Height < 0)
                        size.Height = -size.Height;
                    break;
                case AnnotationXYSizing.Automatic:
                    // Text is measured only when it is visible, not yet measured and a renderer
                    // exists; otherwise the cached m_rectText is used, possibly empty.
                    if (m_textStyle.m_bVisible && m_rectText.IsEmpty && m_chart.m_rd != null)
                    {
                        MeasureAnnotation(false);
                    }
                    // Triangles get their size from recalcAutoSize; every other style uses the
                    // text rectangle plus padding on both sides.
                    if (m_style == AnnotationStyle.Triangle || m_style == AnnotationStyle.TriangleArrow)
                    {
                        recalcAutoSize(m_rectText, ref size);
                    }
                    else
                    {
                        // For example, text of 80 by 20 with padding 5 gives 90 by 30.
                        size.Width = m_rectText.Width + 2 * m_iAutoSizePadding;
                        size.Height = m_rectText.Height + 2 * m_iAutoSizePadding;
                    }
                    // A drop shadow grows the size by its offset (90 by 30 with offset 3, 3
                    // becomes 93 by 33), and a high contrast shadow adds 2 pixels each way.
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
                    // An unknown sizing value calls Debugger.Break and the method returns 0 by 0.
                    System.Diagnostics.Debugger.Break();
                    break;
            }
            return size;
        }
        /// <summary>
        /// Counterpart of GetSizeInScreenCoordinates without range arguments. Bounds are converted
        /// with ValueToCoord, measuring uses m_rdGDI and MeasureAnnotation(true), and text
        /// visibility is not checked. An unknown sizing gives 0 by 0 with no break.
        /// </summary>
        internal override SizeFloat angpw()
        {
            SizeFloat size;
            size.Width = 0;
            size.Height = 0;
            if (m_sizing == AnnotationXYSizing.ScreenCoordinates)
            {
                size.Width = (float)m_sizeScreenCoords.m_dWidth;
                size.Height = (float)m_sizeScreenCoords.m_dHeight;
            }
            else if (m_sizing == AnnotationXYSizing.AxisValuesBoundaries)
            {
                size.Width = m_axisX.ValueToCoord(m_boundsAxisValues.m_dXMax, false) - m_axisX.ValueToCoord(m_boundsAxisValues.m_dXMin, false);
                if (size.Width < 0) size.Width = -size.Width;
                size.Height = m_axisY.ValueToCoord(m_boundsAxisValues.m_dYMax, false) - m_axisY.ValueToCoord(m_boundsAxisValues.m_dYMin, false);
                if (size.Height < 0) size.Height = -size.Height;
            }
            else if (m_sizing == AnnotationXYSizing.Automatic)
            {
                if (m_rectText.IsEmpty && m_chart.m_rdGDI != null)
                {
                    MeasureAnnotation(true);
                }
                if (m_style == AnnotationStyle.Triangle || m_style == AnnotationStyle.TriangleArrow)
                {
                    recalcAutoSize(m_rectText, ref size);
                }
                else
                {
                    size.Width = m_rectText.Width + 2 * m_iAutoSizePadding;
                    size.Height = m_rectText.Height + 2 * m_iAutoSizePadding;
                }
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
            }
            return size;
        }
        /// <summary>
        /// Decides whether the annotation has any part inside a clip rectangle. The rectangle is
        /// the graph margins, the X limits of a sweep page in clip mode 2, or the given block's
        /// rectangle. The checks, in order, are: any shape corner inside; any shape edge crossing a
        /// clip edge; any clip corner inside the shape's bounding box. Last, when a target is
        /// enabled, the target inside the rectangle or the line from location to target crossing a
        /// clip edge.
        /// </summary>
        internal bool anfxm(int sweepPageIndex, int clipMode, tasqq block = null)
        {
            // Without an owner it tries to attach to the chart's view first; with no chart at all
            // it reports nothing visible.
            if (m_owner == null)
            {
                if (m_chart != null) SetSubNodeOwners(m_chart.m_viewXY);
                else return false;
                if (m_owner == null)
                    m_owner = m_chart.m_viewXY;
            }
            if (m_axisX == null)
                SetSubNodeOwners(m_chart.ViewXY);
            if (m_owner == null)
                return false;
            // a, b, c and d are the left, top, right and bottom clip edges in pixels.
            float a = m_ownerView.m_iMarginLeft, b = m_ownerView.m_iMarginTop,
                c = m_chart.m_iClientSizeW - m_ownerView.m_iMarginRight, d = m_chart.m_iClientSizeH - m_ownerView.m_iMarginBottom;
            if (clipMode == 2)
            {
                if (m_axisX == null)
                    return false;
                if (sweepPageIndex == 0)
                {
                    a = m_axisX.mudcp.Left; c = m_axisX.mudcp.Right;
                }
                else
                {
                    a = m_axisX.mudcq.Left; c = m_axisX.mudcq.Right;
                }
            }
            else if (block != null)
            {
                a = block.DrawRectangle.Left;
                b = block.DrawRectangle.Top;
                c = block.DrawRectangle.Right;
                d = block.DrawRectangle.Bottom;
            }

            // With ClipInsideGraph off, the full client height always applies. The full width
            // applies unless sweep clipping is on in clip mode 2, which keeps the page's X limits.
            if (m_bLimitInsideGraphMargins == false)
            {
                if (!m_bClipWhenXAxisSweeping || clipMode < 2)
                {
                    a = 0; c = m_chart.m_iClientSizeW;
                }
                b = 0; d = m_chart.m_iClientSizeH;
            }
            double p = m_axisX != null ? m_axisX.m_dMinimum : double.NegativeInfinity,
                q = m_axisX != null ? m_axisX.m_dMaximum : double.NegativeInfinity;
            // A block replaces the axis range, so location, size and target are measured against
            // that block's values.
            if (block != null)
            {
                p = block.Minimum; q = block.Maximum;
            }
            SharpDX.Vector2[] r = new SharpDX.Vector2[4];
            PointFloat[] abs = new PointFloat[4];
            PointFloat apn = GetLocationCoordinate(p, q, sweepPageIndex);
            SizeFloat octf = GetSizeInScreenCoordinates(p, q, sweepPageIndex);
            // Only the rotated outline corners in abs are used below; the other outputs are
            // ignored here.
            CalculateShapeRenderingParameters(apn, octf, r, abs, out SharpDX.Vector2 x0,
                out SharpDX.Matrix x2, out SharpDX.Vector2 x3, out SharpDX.Vector2 x4,
                out SharpDX.Vector2 x5);
            RectangleRD e;
            e = new RectangleRD(a, b, c - a + 1, d - b + 1);
            // avs holds the four clip edges as point pairs: top, right, bottom, left.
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
            for (int i = 0; i < abs.Length; i++)
            {
                if (e.Contains(abs[i].RDConv()))
                    return true;
            }
            // The index pairs walk the shape's outline as 0-1, 1-3, 3-2, 2-0, and each side is
            // tested against each clip edge.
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
            // Catches a shape that fully covers the clip rectangle: no shape corner is inside and
            // no edges cross, but the clip corners lie inside the shape's bounding box.
            t = MathRoutines.BoundingRectagle(abs.RDConv());
            for (int i = 0; i < avs.Length; i++)
            {
                if (t.Contains(avs[i].RDConv()))
                    return true;
            }
            if (IsTargetEnabled() == false)
                return false;
            // Without an X axis, the target is computed against a range of 0 to 1.
            PointFloat apn2;
            if (m_axisX != null)
                apn2 = GetTargetCoordinate(p, q, sweepPageIndex);
            else
                apn2 = GetTargetCoordinate(0, 1, sweepPageIndex);
            if (m_bLimitInsideGraphMargins)
            {
                if (e.Contains(apn2.RDConv()))
                    return true;
            }
            else
            {
                // With ClipInsideGraph off, the target is tested against the whole client area,
                // and avs is rebuilt as that area's four edges for the leader line test.
                e.X = 0; e.Y = 0; e.Width = m_chart.m_iClientSizeW;
                e.Height = m_chart.m_iClientSizeH;
                if (e.Contains(apn2.RDConv()))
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
            // Last test: whether the line from the location to the target crosses any of the edge
            // segments in avs.
            return MathRoutines.IntersectsWithAnyLineSegment(apn.RDConv(), apn2.RDConv(), avs.RDConv());
        }

        /// <summary>
        /// When the user reaches a resize nib while sizing is Automatic, the current measured size
        /// is frozen into the screen size and sizing switches to ScreenCoordinates, so angpy can
        /// apply pixel deltas. m_sizing is set before SetCurrentValue, so OnSizingChanged sees no
        /// change and returns early.
        /// </summary>
        protected override void HandleUserOverResizeNib()
        {
            base.HandleUserOverResizeNib();
            if (m_sizing == AnnotationXYSizing.Automatic)
            {
                SizeFloat sz = GetSizeInScreenCoordinates(m_axisX.m_dMinimum, m_axisX.m_dMaximum, 0);
                m_sizeScreenCoords.m_dWidth = sz.Width;
                m_sizeScreenCoords.m_dHeight = sz.Height;
                m_sizing = AnnotationXYSizing.ScreenCoordinates;
                m_sizeScreenCoords.RaiseDependenciesInternally();
                SetCurrentValue(SizingProperty, m_sizing);
            }
            // Location axis values are kept in anfpy only when the location is defined in axis
            // values.
            if (m_locationCoordSystem == CoordinateSystem.AxisValues)
            {
                anfpy.X = m_locationAxisValues.m_dX;
                anfpy.Y = m_locationAxisValues.m_dY;
            }
        }
        /// <summary>
        /// The target's axis values go into anfpz whatever the target coordinate system is.
        /// </summary>
        protected override void HandleUserOverTargetNib()
        {
            base.HandleUserOverTargetNib();
            anfpz.X = m_pnTargetAxisValues.m_dX;
            anfpz.Y = m_pnTargetAxisValues.m_dY;
        }

        /// <summary>
        /// Moves the location in axis values. The pixel is the render location at button down plus
        /// the mouse movement since then. For example, with a render X of 200, a mouse down at 210
        /// and the mouse now at 250, the pixel is 240. Nothing happens unless secondary dragging is
        /// allowed.
        /// </summary>
        protected override void MoveValueLocationByUser(float x, float y,
            PointFloat pnRenderLocationCoordOnButtonDown)
        {
            if (m_bAllowSecondaryDragging == default) return;
            if (m_axisX != null)
            {
                // muddt chooses the X conversion: either muden returns the value, or muddw writes
                // it through its out parameter. The X pixel is truncated to int for both.
                if (m_axisX.muddt())
                    m_locationAxisValues.m_dX = m_axisX.muden((int)
                        (pnRenderLocationCoordOnButtonDown.X + (x - m_pnMouseDownCoord.X)));
                else
                    m_axisX.muddw((int)
                        (pnRenderLocationCoordOnButtonDown.X + (x - m_pnMouseDownCoord.X)), out m_locationAxisValues.m_dX, false);
            }
            // The Y result of CoordToValueInternal is written through the out parameter, and its
            // bool result is not checked here.
            if (m_axisY != null)
                m_axisY.CoordToValueInternal(pnRenderLocationCoordOnButtonDown.Y +
                    (y - m_pnMouseDownCoord.Y), out m_locationAxisValues.m_dY);
            m_locationAxisValues.UpdateDPValues();
        }
        /// <summary>
        /// Moves the target while target dragging is allowed. In AxisValues mode the pixel is the
        /// mouse position minus the offset from the target center saved at button down, and each
        /// component changes only when its conversion succeeds. Otherwise the raw mouse position
        /// becomes the screen target.
        /// </summary>
        protected override void MoveTargetLocationByUser(float x, float y,
            PointFloat vButtonDownFromTargetRenderCenter)
        {
            if (!m_bAllowTargetMoveByMouse)
                return;
            if (m_targetCoordSystem == AnnotationTargetCoordinates.AxisValues)
            {
                double d;
                if (m_axisX != null && m_axisX.muddw((int)(x - vButtonDownFromTargetRenderCenter.X), out d, false))
                    m_pnTargetAxisValues.m_dX = d;
                double e;
                if (m_axisY != null && m_axisY.CoordToValueInternal(y - vButtonDownFromTargetRenderCenter.Y, out e))
                    m_pnTargetAxisValues.m_dY = e;
                m_pnTargetAxisValues.UpdateDPValues();
                return;
            }
            m_targetScreenCoord.m_dX = x;
            m_targetScreenCoord.m_dY = y;
            m_targetScreenCoord.UpdateDPValues();
        }

        /// <summary>
        /// Recomputes the location from the render position saved at mouse down for the given sweep
        /// page plus the mouse offset since then. Pages other than 0, 1 or negative use a zero
        /// base. Each axis value is written only when its conversion succeeds.
        /// </summary>
        protected override void AdjustLocationAxisValueByUser(int sweepPageIndex)
        {
            double d;
            PointFloat delta;
            delta.X = 0;
            delta.Y = 0;
            if (sweepPageIndex <= 0)
                delta = m_pnRenderLocationCoordOnMouseDown0;
            else if (sweepPageIndex == 1)
                delta = m_pnRenderLocationCoordOnMouseDown1;
            if (m_axisX.muddw(m_iMouseMoveOffsetFromDownX + (int)delta.X, out d, false) == true)
                m_locationAxisValues.m_dX = d;
            if (m_axisY.CoordToValueInternal(m_iMouseMoveOffsetFromDownY + delta.Y, out d) == true)
                m_locationAxisValues.m_dY = d;
            m_locationAxisValues.UpdateDPValues();
        }
        /// <summary>
        /// Returns the sweep page under pixel x as reported by muddp, where -1 means none. With
        /// ClipInsideGraph off a miss counts as page 0, and without an X axis the answer is always
        /// 0.
        /// </summary>
        protected override int DetectPositionOverSweepPageIndex(int x)
        {
            int index = -1;
            if (m_axisX != null)
            {
                index = m_axisX.muddp(x);
                if (index == -1 && m_bLimitInsideGraphMargins == false)
                    index = 0;
            }
            else index = 0;

            return index;
        }

        /// <summary>
        /// Passes ownership down to the axis-value objects and text style, and ORs their results
        /// into the return value. It then reconciles the axes with the chart. A missing axis gets
        /// the stored index written back through its property. An axis no longer in the chart's
        /// list has its index set to -1, which through the callbacks clears the axis reference.
        /// </summary>
        internal override bool SetSubNodeOwners(IChartNodeInt owner)
        {
            bool visiBle = base.SetSubNodeOwners(owner);
            if (m_locationAxisValues != null)
                visiBle |= m_locationAxisValues.SetSubNodeOwners(this);
            if (m_boundsAxisValues != null)
                visiBle |= m_boundsAxisValues.SetSubNodeOwners(this);
            if (m_pnTargetAxisValues != null)
                visiBle |= m_pnTargetAxisValues.SetSubNodeOwners(this);

            if (m_textStyle != null)
                m_textStyle.SetSubNodeOwners(this);

            if (m_axisY == null)
            {
                AssignYAxisIndex = m_iAssignYAxisIndex;
            }
            else if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_chart, false) && m_chart.m_viewXY != null
                && m_chart.m_viewXY.m_listYAxes != null
                && m_chart.m_viewXY.m_listYAxes.IndexOf(m_axisY) < 0)
                AssignYAxisIndex = -1;

            if (m_axisX == null)
            {
                AssignXAxisIndex = m_iAssignXAxisIndex;
                // If the property write above did not produce an X axis, the stored non-negative
                // index is looked up directly in the X axis list.
                if (m_iAssignXAxisIndex >= 0 && m_axisX == null && ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_chart, false) && m_chart.m_viewXY != null)
                    if (m_chart.m_viewXY.m_listXAxes != null)
                        m_axisX = m_chart.m_viewXY.m_listXAxes[m_iAssignXAxisIndex];
            }
            else if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_chart, false) && m_chart.m_viewXY != null
                && m_chart.m_viewXY.m_listXAxes != null
                && m_chart.m_viewXY.m_listXAxes.IndexOf(m_axisX) < 0)
                AssignXAxisIndex = -1;

            return visiBle;
        }

        /// <summary>
        /// The caller's cancel flag is passed into the event args and read back, so handlers can
        /// both see and change it.
        /// </summary>
        internal override void RaiseLocationAxisValuesChangedByUserEvent(ref bool cancelRendering)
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
        /// <summary>
        /// Same cancel flag round-trip as the location event, with the target's axis values as
        /// payload.
        /// </summary>
        internal override void RaiseTargetChangedByUserEvent(ref bool cancelRendering)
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
        public override string ToString()
        {
            if (m_strText == null) return Strings.ToString;
            return "";
        }

        /// <summary>
        /// Builds draw data for AxisValuesBoundaries geometry within one display block; block must
        /// not be null. It returns early when the chosen renderer is missing, or when neither box
        /// edge maps to a pixel and the enabled target is not inside the block. Each X edge is
        /// mapped through the block containing it, or through a nearby block as a fallback. An edge
        /// in a scale break snaps to the nearest block edge if the break is visible, and is NaN if
        /// it is not.
        /// </summary>
        internal void RebuildDrawData(tasqq block, int sweepPageIndex, bool useSecondaryRenderer = false)
        {
            if (!useSecondaryRenderer)
            {
                if (m_chart == null || m_chart.m_rd == null)
                    return;
            }
            else if (m_chart == null || m_chart.m_rdGDI == null)
                return;

            // The Y edges are sorted so that yTop is the smaller pixel, whatever the axis
            // direction.
            float yTop = m_axisY.ValueToCoordNonDPI(m_boundsAxisValues.m_dYMin);
            float yBottom = m_axisY.ValueToCoordNonDPI(m_boundsAxisValues.m_dYMax);
            if (yBottom < yTop)
            {
                float swap = yBottom;
                yBottom = yTop;
                yTop = swap;
            }
            m_bLocationInsideXRange = false;
            tasqq blockAtMin = null;
            tasqq blockAtMax = null;
            ScaleBreak breakAtMin = m_axisX.mudek(m_boundsAxisValues.m_dXMin);
            ScaleBreak breakAtMax = m_axisX.mudek(m_boundsAxisValues.m_dXMax);
            bool breakAtMinVisible = breakAtMin != null ? breakAtMin.IsWithin(m_axisX.m_dMinimum, m_axisX.m_dMaximum) : false;
            bool breakAtMaxVisible = breakAtMax != null ? breakAtMax.IsWithin(m_axisX.m_dMinimum, m_axisX.m_dMaximum) : false;
            // Page 0 selects the first list and every other page index the second.
            List<tasqq> blocks = sweepPageIndex == 0 ? m_axisX.m_drawingSettings.ListVisibleRangePage0 : m_axisX.m_drawingSettings.ListVisibleRangePage1;

            // The block search runs only when at least one edge is outside a scale break; an edge
            // in a break is handled by GetNearestBlockEdgeCoord later.
            if ((breakAtMin == null || breakAtMax == null) && blocks != null)
            {
                int last = blocks.Count - 1;
                for (int i = 0; i <= last; i++)
                {
                    if (breakAtMax == null)
                    {
                        // Scanning from the end, a block containing XMax wins. Before one is
                        // found, the first block whose Minimum is below XMax is kept as a
                        // fallback, and a containing block found later still overrides it.
                        tasqq fromEnd = blocks[last - i];
                        if ((fromEnd.Minimum <= m_boundsAxisValues.m_dXMax && m_boundsAxisValues.m_dXMax <= fromEnd.Maximum)
                            || (blockAtMax == null && fromEnd.Minimum < m_boundsAxisValues.m_dXMax))
                            blockAtMax = fromEnd;
                    }
                    if (breakAtMin == null)
                    {
                        // Mirrors the XMax search from the front: a containing block wins,
                        // otherwise the first block whose Maximum is above XMin is kept.
                        tasqq fromStart = blocks[i];
                        if ((fromStart.Minimum <= m_boundsAxisValues.m_dXMin && m_boundsAxisValues.m_dXMin <= fromStart.Maximum)
                            || (blockAtMin == null && m_boundsAxisValues.m_dXMin < fromStart.Maximum))
                            blockAtMin = fromStart;
                    }
                }
            }

            double range = m_axisX.m_activePageSettings.XFactor;
            float xMin = 0;
            // For example, with blocks [0, 10] and [20, 30], XMin 5 and XMax 25, XMin maps through
            // [0, 10] and XMax through [20, 30], so the box spans the gap.
            if (blockAtMin != null)
                xMin = (float)m_axisX.muddv(blockAtMin.Minimum, blockAtMin.LogMinimum, blockAtMin.LogMaximum, m_boundsAxisValues.m_dXMin, range,
                    blockAtMin.DrawRectangle.Width, blockAtMin.DrawRectangle.Left, blockAtMin.DrawRectangle.Right);
            else if (breakAtMin == null)
            {
                if (blockAtMax != null)
                    xMin = (float)m_axisX.muddv(blockAtMax.Minimum, blockAtMax.LogMinimum, blockAtMax.LogMaximum, m_boundsAxisValues.m_dXMin, range,
                        blockAtMax.DrawRectangle.Width, blockAtMax.DrawRectangle.Left, blockAtMax.DrawRectangle.Right);
                else
                    xMin = (float)m_axisX.muddv(block.Minimum, block.LogMinimum, block.LogMaximum, m_boundsAxisValues.m_dXMin, range,
                        block.DrawRectangle.Width, block.DrawRectangle.Left, block.DrawRectangle.Right);
            }
            else
                xMin = breakAtMinVisible ? GetNearestBlockEdgeCoord(m_boundsAxisValues.m_dXMin) : float.NaN;

            // Same fallback chain as xMin: its own block, then the other edge's block, then the
            // given block, or a break edge or NaN when XMax is in a break.
            float xMax = 0;
            if (blockAtMax != null)
                xMax = (float)m_axisX.muddv(blockAtMax.Minimum, blockAtMax.LogMinimum, blockAtMax.LogMaximum, m_boundsAxisValues.m_dXMax, range,
                    blockAtMax.DrawRectangle.Width, blockAtMax.DrawRectangle.Left, blockAtMax.DrawRectangle.Right);
            else if (breakAtMax == null)
            {
                if (blockAtMin != null)
                    xMax = (float)m_axisX.muddv(blockAtMin.Minimum, blockAtMin.LogMinimum, blockAtMin.LogMaximum, m_boundsAxisValues.m_dXMax, range,
                        blockAtMin.DrawRectangle.Width, blockAtMin.DrawRectangle.Left, blockAtMin.DrawRectangle.Right);
                else
                    xMax = (float)m_axisX.muddv(block.Minimum, block.LogMinimum, block.LogMaximum, m_boundsAxisValues.m_dXMax, range,
                        block.DrawRectangle.Width, block.DrawRectangle.Left, block.DrawRectangle.Right);
            }
            else
                xMax = breakAtMaxVisible ? GetNearestBlockEdgeCoord(m_boundsAxisValues.m_dXMax) : float.NaN;

            // Swapping on a reversed axis keeps xMin as the left pixel, so the size below stays
            // positive.
            if (m_axisX.m_bReversed)
            {
                float swap = xMax;
                xMax = xMin;
                xMin = swap;
            }
            // NaN on either edge marks the box as outside, unless an enabled target falls inside
            // this block, since the arrow still needs drawing.
            m_bLocationInsideXRange = !float.IsNaN(xMin) && !float.IsNaN(xMax);
            double minimum = block.Minimum;
            double maximum = block.Maximum;
            PointFloat target = GetTargetCoordinate(minimum, maximum, sweepPageIndex);
            if (IsTargetEnabled() && IsPointInsideBlock(block, target))
                m_bLocationInsideXRange = true;
            if (!m_bLocationInsideXRange)
                return;

            // For example, xMin 100, xMax 300, yTop 50 and yBottom 150 give a center of (200, 100)
            // and a size of 200 by 100.
            PointFloat center = new PointFloat((xMin + xMax) / 2, (yTop + yBottom) / 2);
            SizeFloat size = new SizeFloat(xMax - xMin, yBottom - yTop);
            SizeFloat renderSize = size;
            bool firstFlag;
            bool secondFlag;
            // The two flags are forwarded to BuildDrawData unchanged.
            CalculateDrawArrowAndMainBoxFlags(out firstFlag, out secondFlag, minimum, maximum, sweepPageIndex);
            if (!useSecondaryRenderer)
            {
                BuildDrawData(sweepPageIndex, firstFlag, secondFlag, target, center, size, renderSize);
                return;
            }
            BuildDrawData(sweepPageIndex, firstFlag, secondFlag, target, center, size, renderSize);
        }

        /// <summary>
        /// Inclusive on all four sides, so a point on a block edge counts as inside.
        /// </summary>
        private bool IsPointInsideBlock(tasqq block, PointFloat point)
        {
            return block.DrawRectangle.Left <= point.X && point.X <= block.DrawRectangle.Right
                && block.DrawRectangle.Top <= point.Y && point.Y <= block.DrawRectangle.Bottom;
        }

        /// <summary>
        /// Returns the pixel of the block edge whose value is closest to value, scanning only the
        /// page 0 blocks in order. A tie goes to the later edge, and the scan stops as soon as the
        /// distance starts growing. For example, with blocks [0, 10] and [20, 30] and value 15,
        /// both 10 and 20 are 5 away, so the left edge of the second block is returned. An empty
        /// list gives 0.
        /// </summary>
        private float GetNearestBlockEdgeCoord(double value)
        {
            float coord = 0;
            double nearest = double.MaxValue;
            for (int i = 0; i < m_axisX.m_drawingSettings.ListVisibleRangePage0.Count; i++)
            {
                double previous = nearest;
                tasqq block = m_axisX.m_drawingSettings.ListVisibleRangePage0[i];
                double distanceToMin = Math.Abs(block.Minimum - value);
                if (distanceToMin <= nearest)
                {
                    nearest = distanceToMin;
                    // A block's Minimum maps to its left pixel edge, or to its right edge on a
                    // reversed axis.
                    coord = m_axisX.m_bReversed ? block.DrawRectangle.Right : block.DrawRectangle.Left;
                }
                double distanceToMax = Math.Abs(block.Maximum - value);
                if (distanceToMax <= nearest)
                {
                    nearest = distanceToMax;
                    coord = m_axisX.m_bReversed ? block.DrawRectangle.Left : block.DrawRectangle.Right;
                }
                if (previous < nearest)
                    break;
            }
            return coord;
        }

        /// <summary>
        /// Computes the target, location and size in pixels for one pass. With restore false, it
        /// records the axis-value equivalents of any location or target kept in screen coordinates.
        /// A later call with restore true converts those stored values back to pixels, so those
        /// points follow the axes. Without both axes, only the raw values are returned.
        /// </summary>
        internal override void CalculateCoordinatesAndSizes(double minimum, double maximum, int sweepPageIndex, out PointFloat target, out PointFloat location, out SizeFloat size, out SizeFloat renderSize, bool restore = false)
        {
            target = GetTargetCoordinate(minimum, maximum, sweepPageIndex);
            location = GetLocationCoordinate(minimum, maximum, sweepPageIndex);
            size = GetSizeInScreenCoordinates(minimum, maximum, sweepPageIndex);
            renderSize = size;
            if (m_axisX == null || m_axisY == null)
                return;
            if (!restore)
            {
                double x, y;
                if (m_locationCoordSystem == CoordinateSystem.ScreenCoordinates)
                {
                    // Pixel positions are truncated to int for the X conversion, and the
                    // conversion results are not checked.
                    m_axisX.muddw((int)location.X, out x, false);
                    m_axisY.CoordToValueInternal(location.Y, out y);
                    m_pnLocationAsAxisValueForGDI.X = x;
                    m_pnLocationAsAxisValueForGDI.Y = y;
                }
                if (m_targetCoordSystem == AnnotationTargetCoordinates.ScreenCoordinates)
                {
                    m_axisX.muddw((int)target.X, out x, false);
                    m_pnTargetLocationAsAxisValueForGDI.X = x;
                    m_axisY.CoordToValueInternal(target.Y, out y);
                    m_pnTargetLocationAsAxisValueForGDI.Y = y;
                }
            }
            else
            {
                if (m_locationCoordSystem == CoordinateSystem.ScreenCoordinates)
                {
                    location.X = m_axisX.mtyav(m_pnLocationAsAxisValueForGDI.X, false, null);
                    location.Y = m_axisY.ValueToCoordNonDPI(m_pnLocationAsAxisValueForGDI.Y);
                }
                else if (m_locationCoordSystem == CoordinateSystem.RelativeCoordinatesToTarget)
                {
                    // In relative mode the restore pass records the target's axis values rather
                    // than changing the location.
                    double x;
                    m_axisX.muddw((int)target.X, out x, false);
                    m_pnTargetLocationAsAxisValueForGDI.X = x;
                    double y;
                    m_axisY.CoordToValueInternal(target.Y, out y);
                    m_pnTargetLocationAsAxisValueForGDI.Y = y;
                }
                if (m_targetCoordSystem == AnnotationTargetCoordinates.ScreenCoordinates)
                {
                    target.X = m_axisX.mtyav(m_pnTargetLocationAsAxisValueForGDI.X, false, null);
                    target.Y = m_axisY.ValueToCoordNonDPI(m_pnTargetLocationAsAxisValueForGDI.Y);
                }
            }
        }

        /// <summary>
        /// The delegate to use for handlers that receive the AnnotationResizedByUser event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the AnnotationResizedByUser event.")]
        public delegate void ResizedByUserEventHandler(object sender, AnnotationResizedByUserXYEventArgs e);
        /// <summary>
        /// Not serialized, so handlers are not kept when the annotation is serialized.
        /// </summary>
        [NonSerialized]
        private ResizedByUserEventHandler m_resizedByUser;
        /// <summary>
        /// Occurs when annotation is resized by user.
        /// </summary>
        [Description("Annotation has been resized by user.")]
        public event ResizedByUserEventHandler ResizedByUser
        {
            // Lock-free subscription: the new combined delegate is swapped in only if the field
            // still holds the delegate read at the start; otherwise the loop retries with the
            // newer value, so concurrent subscribers are not lost.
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
            // Same compare-and-swap retry as add, with Delegate.Remove in place of Combine.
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
        /// <summary>
        /// Invoked from RaiseLocationAxisValuesChangedByUserEvent and, like the resize handler, not
        /// serialized.
        /// </summary>
        [NonSerialized]
        private LocationAxisValuesChangedByUserEventHandler m_locationAxisValuesChangedByUser;
        /// <summary>
        /// Occurs when location has been changed by user.
        /// </summary>
        [Description("Location screen coordinates have changed.")]
        public event LocationAxisValuesChangedByUserEventHandler LocationAxisValuesChangedByUser
        {
            // Uses the same compare-and-swap retry loop as ResizedByUser for both add and remove.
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
        /// <summary>
        /// Invoked from RaiseTargetChangedByUserEvent and not serialized.
        /// </summary>
        [NonSerialized]
        private TargetChangedByUserEventHandler m_targetChangedByUser;
        /// <summary>
        /// Occurs when axis value coordinate target has changed by user.
        /// </summary>
        [Description("Target has changed.")]
        public event TargetChangedByUserEventHandler TargetChangedByUser
        {
            // Uses the same compare-and-swap retry loop as the other two events for both add and
            // remove.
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

        public AnnotationXY(ViewXY owner, AxisX axisX, AxisY axisY)
            : base(owner)
        {
            // The axis fields are set before their index properties, and IndexOf gives -1 for an
            // axis the view does not list. The index write runs through coercion and the change
            // callback, which can then resolve the axis again from the chart's list.
            m_axisY = axisY;
            if (owner != null && owner.m_listYAxes != null)
                SetValue(AssignYAxisIndexProperty, owner.m_listYAxes.IndexOf(axisY));
            m_axisX = axisX;
            if (owner != null && owner.m_listXAxes != null)
                SetValue(AssignXAxisIndexProperty, owner.m_listXAxes.IndexOf(axisX));
            // Axis-value objects are created last, after the axes are assigned.
            CreateDefaultAxisValueObjects();
        }
        /// <summary>
        /// Parameterless form used by CreateInstanceCore; the axes stay unassigned until
        /// SetSubNodeOwners resolves the stored indexes.
        /// </summary>
        public AnnotationXY() : base() { CreateDefaultAxisValueObjects(); }

        #endregion

        #region Private static Routines
        /// <summary>
        /// The chart is invalidated only when ancwt reports that a different Y axis object is now
        /// assigned.
        /// </summary>
        internal static void OnAssignYAxisIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnnotationXY a = (AnnotationXY)d;
            int newYIndex = (int)e.NewValue;
            if (a.ancwt(newYIndex))
                a.InvalidateChart(0, null);
        }

        /// <summary>
        /// The X index has already passed CoerceAssignXAxisIndex here, and a redraw follows only if
        /// the X axis reference changed.
        /// </summary>
        internal static void OnAssignXAxisIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnnotationXY agf = (AnnotationXY)d;
            int newXIndex = (int)e.NewValue;
            if (agf.ancwu(newXIndex))
                agf.InvalidateChart(0, null);
        }

        /// <summary>
        /// Returns early when the field already holds the new object. This is what makes the
        /// internal SetCurrentValue calls in the Create methods harmless.
        /// </summary>
        internal static void OnLocationAxisValuesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnnotationXY a = (AnnotationXY)d;
            PointDoubleXY p = (PointDoubleXY)e.NewValue;
            if (a.m_locationAxisValues == p)
                return;
            a.SetLocationAxisValues(p);
            a.InvalidateChart(0, null);
        }

        internal static void OnAxisValuesBoundariesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnnotationXY a = (AnnotationXY)d;
            BoundsDoubleXY p = (BoundsDoubleXY)e.NewValue;
            if (a.m_boundsAxisValues == p)
                return;
            a.SetAxisValuesBoundaries(p);
            a.InvalidateChart(0, null);
        }

        internal static void OnTargetAxisValuesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnnotationXY a = (AnnotationXY)d;
            PointDoubleXY p = (PointDoubleXY)e.NewValue;
            if (a.m_pnTargetAxisValues == p)
                return;
            a.SetTargetAxisValues(p);
            a.InvalidateChart(0, null);
        }

        /// <summary>
        /// Sizing changes also force RotateAngleProperty and AllowRotateProperty to re-run their
        /// coercion under the new sizing mode.
        /// </summary>
        internal static void OnSizingChanged(DependencyObject d, DependencyPropertyChangedEventArgs
            e)
        {
            AnnotationXY ag = (AnnotationXY)d;
            AnnotationXYSizing sz = (AnnotationXYSizing)e.NewValue;
            if (ag.m_sizing == sz)
                return;
            ag.m_sizing = sz;
            ag.CoerceValue(RotateAngleProperty);
            ag.CoerceValue(AllowRotateProperty);
            ag.InvalidateChart(0, null);
        }

        /// <summary>
        /// The boolean callbacks from here on share one pattern: copy the new value into the m_
        /// field and invalidate the chart, or do nothing if the field already matches.
        /// </summary>
        internal static void OnClipInsideGraphChanged(DependencyObject d, DependencyPropertyChangedEventArgs
            e)
        {
            AnnotationXY ag = (AnnotationXY)d;
            bool b0 = (bool)e.NewValue;
            if (ag.m_bLimitInsideGraphMargins == b0)
                return;
            ag.m_bLimitInsideGraphMargins = b0;
            ag.InvalidateChart(0, null);
        }

        internal static void OnClipWhenSweepingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnnotationXY ag = (AnnotationXY)d;
            bool b0 = (bool)e.NewValue;
            if (ag.m_bClipWhenXAxisSweeping == b0)
                return;
            ag.m_bClipWhenXAxisSweeping = b0;
            ag.InvalidateChart(0, null);
        }

        internal static void OnBehindChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnnotationXY ag = (AnnotationXY)d;
            bool b0 = (bool)e.NewValue;
            if (ag.m_bBehind == b0)
                return;
            ag.m_bBehind = b0;
            ag.InvalidateChart(0, null);
        }
        internal static void OnKeepVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnnotationXY a = (AnnotationXY)d;
            bool b = (bool)e.NewValue;
            if (a.m_bKeepVisible == b)
                return;
            a.m_bKeepVisible = b;
            a.InvalidateChart(0, null);
        }
        internal static void OnClipOnScaleBreakChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnnotationXY a = (AnnotationXY)d;
            bool b = (bool)e.NewValue;
            if (a.m_bClipOnScaleBreak == b)
                return;
            a.m_bClipOnScaleBreak = b;
            a.InvalidateChart(0, null);
        }
        internal static void OnRenderBehindAxesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnnotationXY a = (AnnotationXY)d;
            bool b = (bool)e.NewValue;
            if (a.m_bRenderBehindAxes == b)
                return;
            a.m_bRenderBehindAxes = b;
            a.InvalidateChart(0, null);
        }
        /// <summary>
        /// Accepts every value, including -1 and other negatives; range handling is left to
        /// coercion and to ancwt and ancwu.
        /// </summary>
        internal static bool ValidateAxisIndex(object value)
        {
            return true;
        }
        /// <summary>
        /// Y indexes pass through unchanged; an out-of-range index resolves to a null axis in
        /// ancwt.
        /// </summary>
        internal static object CoerceAssignYAxisIndex(DependencyObject d, object value)
        {
            return value;
        }
        /// <summary>
        /// Clamps only from above, and only while a valid chart and view exist. With 3 X axes, 5
        /// becomes 2; with no X axis list, any non-negative index becomes -1. Negative values are
        /// never changed.
        /// </summary>
        internal static object CoerceAssignXAxisIndex(DependencyObject d, object value)
        {
            AnnotationXY agf = (AnnotationXY)d;
            int whi = (int)value;
            if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(agf.m_chart, false) && agf.m_chart.m_viewXY != null && whi >= 0)
            {
                int max = agf.m_chart.m_viewXY.m_listXAxes != null ? agf.m_chart.m_viewXY.m_listXAxes.Count - 1 : -1;
                if (max < whi)
                    return max;
            }
            return whi;
        }
        #endregion

        /// <summary>
        /// The Freezable clone path gets a new instance with its own default axis-value objects
        /// from the parameterless constructor.
        /// </summary>
        protected override System.Windows.Freezable CreateInstanceCore()
        {
            return new AnnotationXY();
        }
    }
}
