using System;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions;
using SharpDX;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.SeriesXY;
using ElvaRo.WPF.BindableCharting.TypeConverters;
using ElvaRo.WPF.BindableCharting.Views.ViewXY;
using ElvaRo.WPF.BindableCharting.Views;
using System.Collections.Generic;

namespace ElvaRo.WPF.BindableCharting.Annotations
{
    using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
    using SizeFloat = ElvaRo.RenderingDefinitions.SizeFloat;
    /// <summary>
    /// Annotation for ViewXY.
    /// </summary>
    [Serializable()]
    [System.ComponentModel.TypeConverter(typeof(GeneralTypeConverter))]
    [System.ComponentModel.Description("Annotation for ViewXY.")]
    public class AnnotationXY : AnnotationBase
    {
        /// <summary>
        /// The delegate to use for handlers that receive the AnnotationResizedByUser event.
        /// </summary>
        [Serializable()]
        [System.ComponentModel.Description("The delegate to use for handlers that receive the AnnotationResizedByUser event.")]
        public delegate void ResizedByUserEventHandler(object sender, AnnotationResizedByUserXYEventArgs e);
        /// <summary>
        /// Event to handle Annotation has been resized by user.
        /// </summary>
        [field: NonSerialized()]
        [System.ComponentModel.Description("Annotation has been resized by user.")]
        public event ResizedByUserEventHandler ResizedByUser;

        /// <summary>
        /// The delegate to use for handlers that receive the LocationAxisValuesChangedByUser event.
        /// </summary>
        [Serializable()]
        [System.ComponentModel.Description("The delegate to use for handlers that receive the LocationAxisValuesChangedByUser event.")]
        public delegate void LocationAxisValuesChangedByUserEventHandler(object sender, LocationAxisValuesChangedByUserXYEventArgs e);
        /// <summary>
        /// Location screen coordinates have changed.
        /// </summary>
        [field: NonSerialized()]
        [System.ComponentModel.Description("Location screen coordinates have changed.")]
        public event LocationAxisValuesChangedByUserEventHandler LocationAxisValuesChangedByUser;

        /// <summary>
        /// The delegate to use for handlers that receive the TargetChangedByUser event.
        /// </summary>
        [Serializable()]
        [System.ComponentModel.Description("The delegate to use for handlers that receive the TargetChangedByUser event.")]
        public delegate void TargetChangedByUserEventHandler(object sender, TargetChangedByUserXYEventArgs e);
        /// <summary>
        /// Target has changed
        /// </summary>
        [field: NonSerialized()]
        [System.ComponentModel.Description("Target has changed.")]
        public event TargetChangedByUserEventHandler TargetChangedByUser;

        /// <summary>
        /// Gets and sets index of Y-axis assigned to this series. Give -1 when you don't want to assign it yet to any Y-axis. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets and sets index of Y-axis assigned to this series. Give -1 when you don't want to assign it yet to any Y-axis. This is a dependency property.")]
        public int AssignYAxisIndex
        {
            get
            {
                return (int)GetValue(AssignYAxisIndexProperty);
            }
            set
            {
                // Setting runs CoerceAssignYAxisIndex, which passes the value through unchanged,
                // and, when the effective value changes, AssignYAxisIndexChanged, which looks up
                // m_axisY in the view's Y-axis list.
                SetValue(AssignYAxisIndexProperty, value);
            }
        }

        /// <summary>
        /// The AssignYAxisIndex dependency property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty AssignYAxisIndexProperty =
            ChartNode.RegisterDependencyProperty<int, AnnotationXY>("AssignYAxisIndex", 0, new System.Windows.PropertyChangedCallback(AssignYAxisIndexChanged), CoerceAssignYAxisIndex, ValidateAssignAxisIndex);

        /// <summary>
        /// Gets and sets index of X-axis assigned to this series. Give -1 when you don't want to assign it yet to any X-axis. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets and sets index of X-axis assigned to this series. Give -1 when you don't want to assign it yet to any X-axis. This is a dependency property.")]
        public int AssignXAxisIndex
        {
            get
            {
                return (int)GetValue(AssignXAxisIndexProperty);
            }
            set
            {
                // Before storing, CoerceAssignXAxisIndex lowers any index past the last X axis to
                // the last valid index; with two X axes, a value of 5 is stored as 1.
                SetValue(AssignXAxisIndexProperty, value);
            }
        }

        /// <summary>
        /// The AssignXAxisIndex dependency property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty AssignXAxisIndexProperty =
            ChartNode.RegisterDependencyProperty<int, AnnotationXY>("AssignXAxisIndex", 0, new System.Windows.PropertyChangedCallback(AssignXAxisIndexChanged), CoerceAssignXAxisIndex, ValidateAssignAxisIndex);

        /// <summary>
        /// Gets and sets location as axis values. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets and sets location as axis values. This is a dependency property.")]
        public PointDoubleXY LocationAxisValues
        {
            get
            {
                return (PointDoubleXY)GetValue(LocationAxisValuesProperty);
            }
            set
            {
                // Assigning a different PointDoubleXY makes LocationAxisValuesChanged dispose the
                // previous point and adopt the new one; assigning null makes it create a fresh
                // default point at 5, 5.
                SetValue(LocationAxisValuesProperty, value);
            }
        }

        /// <summary>
        /// The LocationAxisValues dependency property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty LocationAxisValuesProperty =
            System.Windows.DependencyProperty.Register("LocationAxisValues", typeof(PointDoubleXY), typeof(AnnotationXY),
                new System.Windows.PropertyMetadata(null,
                    new System.Windows.PropertyChangedCallback(LocationAxisValuesChanged)));

        /// <summary>
        /// Gets and sets main box boundaries in axis values. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets and sets main box boundaries in axis values. This is a dependency property.")]
        public BoundsDoubleXY AxisValuesBoundaries
        {
            get
            {
                return (BoundsDoubleXY)GetValue(AxisValuesBoundariesProperty);
            }
            set
            {
                // A new bounds object replaces and disposes the old one; null is replaced by a
                // default created with 0, 10, 0, 10.
                SetValue(AxisValuesBoundariesProperty, value);
            }
        }

        /// <summary>
        /// The AxisValuesBoundaries dependency property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty AxisValuesBoundariesProperty =
            System.Windows.DependencyProperty.Register("AxisValuesBoundaries", typeof(BoundsDoubleXY), typeof(AnnotationXY),
                new System.Windows.PropertyMetadata(null,
                    new System.Windows.PropertyChangedCallback(AxisValuesBoundariesChanged)));

        /// <summary>
        /// Gets and sets target axis values. Target is the point that the arrow or callout tip points to. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets and sets target axis values. Target is the point that the arrow or callout tip points to. This is a dependency property.")]
        public PointDoubleXY TargetAxisValues
        {
            get
            {
                return (PointDoubleXY)GetValue(TargetAxisValuesProperty);
            }
            set
            {
                // A new target point replaces and disposes the old one; null is replaced by a
                // default point at 6, 0.
                SetValue(TargetAxisValuesProperty, value);
            }
        }
        /// <summary>
        /// The TargetAxisValuesProperty dependency property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty TargetAxisValuesProperty =
            System.Windows.DependencyProperty.Register("TargetAxisValues", typeof(PointDoubleXY), typeof(AnnotationXY),
                new System.Windows.PropertyMetadata(null,
                    new System.Windows.PropertyChangedCallback(TargetAxisValuesChanged)));

        /// <summary>
        /// Gets and sets annotation sizing type. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets and sets annotation sizing type. This is a dependency property.")]
        public AnnotationXYSizing Sizing
        {
            get
            {
                return (AnnotationXYSizing)GetValue(SizingProperty);
            }
            set
            {
                // Changing this makes SizingChanged re-run the coercion of the rotation
                // properties. HandleUserOverResizeNib also switches it from Automatic to
                // ScreenCoordinates when the user starts resizing.
                SetValue(SizingProperty, value);
            }
        }

        /// <summary>
        /// Sizing dependency property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty SizingProperty = System.Windows.DependencyProperty.Register(
            "Sizing", typeof(AnnotationXYSizing), typeof(AnnotationXY), new System.Windows.PropertyMetadata(AnnotationXYSizing.Automatic,
                new System.Windows.PropertyChangedCallback(SizingChanged)
                ));

        /// <summary>
        /// Gets and sets if annotation is clipped inside graph. If set, limits the annotation in graph area. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets and sets if annotation is clipped inside graph. If set, limits the annotation in graph area. This is a dependency property.")]
        public bool ClipInsideGraph
        {
            get
            {
                return (bool)GetValue(ClipInsideGraphProperty);
            }
            set
            {
                // Mirrored into m_bLimitInsideGraphMargins, which IsInsideGraph and
                // DetectPositionOverSweepPageIndex read instead of this property.
                SetValue(ClipInsideGraphProperty, value);
            }
        }

        /// <summary>
        /// ClipInsideGraph dependency property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty ClipInsideGraphProperty = System.Windows.DependencyProperty.Register(
            "ClipInsideGraph", typeof(bool), typeof(AnnotationXY), new System.Windows.PropertyMetadata(true, new System.Windows.PropertyChangedCallback(ClipInsideGraphChanged)));

        /// <summary>
        /// Gets and sets if annotation doesn't show up in the sweeping gap area. Applies only when X-axis ScrollMode is Sweeping. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets and sets if annotation doesn't show up in the sweeping gap area. Applies only when X-axis ScrollMode is Sweeping. This is a dependency property.")]
        public bool ClipWhenSweeping
        {
            get
            {
                return (bool)GetValue(ClipWhenSweepingProperty);
            }
            set
            {
                // Mirrored into m_bClipWhenXAxisSweeping. In IsInsideGraph, this keeps the
                // horizontal limits of the sweep page even when ClipInsideGraph is false.
                SetValue(ClipWhenSweepingProperty, value);
            }
        }

        /// <summary>
        /// ClipWhenSweeping dependency property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty ClipWhenSweepingProperty = System.Windows.DependencyProperty.Register(
            "ClipWhenSweeping", typeof(bool), typeof(AnnotationXY), new System.Windows.PropertyMetadata(true, new System.Windows.PropertyChangedCallback(ClipWhenSweepingChanged)));

        /// <summary>
        /// Gets and sets if annotation is drawn behind series or marker. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets and sets if annotation is drawn behind series or marker. This is a dependency property.")]
        public bool Behind
        {
            get
            {
                return (bool)GetValue(BehindProperty);
            }
            set
            {
                // Mirrored into m_bBehind by BehindChanged.
                SetValue(BehindProperty, value);
            }
        }

        /// <summary>
        /// Behind dependency property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty BehindProperty = System.Windows.DependencyProperty.Register(
            "Behind", typeof(bool), typeof(AnnotationXY), new System.Windows.PropertyMetadata(false, new System.Windows.PropertyChangedCallback(BehindChanged)));

        /// <summary>
        /// Gets and sets if keep annotation always visible, inside graph area. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets and sets if keep annotation always visible, inside graph area. This is a dependency property.")]
        public bool KeepVisible
        {
            get
            {
                return (bool)GetValue(KeepVisibleProperty);
            }

            set
            {
                // Mirrored into m_bKeepVisible. When set, GetLocationCoordinate moves the computed
                // centre so that the rotated box stays inside the view margins.
                SetValue(KeepVisibleProperty, value);
            }
        }

        /// <summary>
        /// KeepVisible dependency property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty KeepVisibleProperty = System.Windows.DependencyProperty.Register(
            "KeepVisible", typeof(bool), typeof(AnnotationXY), new System.Windows.PropertyMetadata(false, new System.Windows.PropertyChangedCallback(KeepVisibleChanged)));

        /// <summary>
        /// Clip if annotation is clipped at X-axis break. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Clip if annotation is clipped at X-axis break. This is a dependency property.")]
        public bool ClipOnScaleBreak
        {
            get
            {
                return (bool)GetValue(ClipOnScaleBreakProperty);
            }
            set
            {
                // Mirrored into m_bClipOnScaleBreak by ClipOnScaleBreakChanged.
                SetValue(ClipOnScaleBreakProperty, value);
            }
        }

        /// <summary>
        /// ClipOnScaleBreak dependency property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty ClipOnScaleBreakProperty = System.Windows.DependencyProperty.Register(
            "ClipOnScaleBreak", typeof(bool), typeof(AnnotationXY), new System.Windows.PropertyMetadata(false, new System.Windows.PropertyChangedCallback(ClipOnScaleBreakChanged)));

        /// <summary>
        /// Render annotation behind X-axes. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Render annotation behind X-axes. This is a dependency property.")]
        public bool RenderBehindAxes
        {
            get
            {
                return (bool)GetValue(RenderBehindAxesProperty);
            }

            set
            {
                // Mirrored into m_bRenderBehindAxes by RenderBehindAxesChanged.
                SetValue(RenderBehindAxesProperty, value);
            }
        }

        /// <summary>
        /// RenderBehindAxes dependency property
        /// </summary>
        public static readonly System.Windows.DependencyProperty RenderBehindAxesProperty = System.Windows.DependencyProperty.Register(
            "RenderBehindAxes", typeof(bool), typeof(AnnotationXY), new System.Windows.PropertyMetadata(true, new System.Windows.PropertyChangedCallback(RenderBehindAxesChanged)));

        /// <summary>
        /// Mirror of ClipInsideGraph. It starts true to match that property's default, so the field
        /// and the property agree before any change callback has run.
        /// </summary>
        internal bool m_bLimitInsideGraphMargins = true;

        /// <summary>
        /// Mirror of ClipWhenSweeping. It starts true to match the property default.
        /// </summary>
        internal bool m_bClipWhenXAxisSweeping = true;

        /// <summary>
        /// Mirror of RenderBehindAxes. It starts true to match the property default.
        /// </summary>
        internal bool m_bRenderBehindAxes = true;

        /// <summary>
        /// Without this parameterless constructor, FreezableCollection complains.
        /// </summary>
        protected override System.Windows.Freezable CreateInstanceCore()
        {
            // WPF's Freezable cloning asks this method for a new instance, so the parameterless
            // constructor runs and builds the default location, bounds and target objects.
            return new AnnotationXY();
        }

        /// <summary>
        /// Copy of the location axis values taken in HandleUserOverResizeNib when the location is
        /// kept as axis values. It is not serialized because it only matters during one drag.
        /// </summary>
        [NonSerialized()]
        internal ElvaRo.WPF.BindableCharting.SeriesXY.PointDouble2D m_locationAxisValuesOnMouseDown = new ElvaRo.WPF.BindableCharting.SeriesXY.PointDouble2D();
        /// <summary>
        /// Copy of the target axis values taken in HandleUserOverTargetNib at the start of a target
        /// drag.
        /// </summary>
        [NonSerialized()]
        internal ElvaRo.WPF.BindableCharting.SeriesXY.PointDouble2D m_pnTargetAxisValuesOnMouseDown = new ElvaRo.WPF.BindableCharting.SeriesXY.PointDouble2D();                                          // On mouse down
        /// <summary>
        /// Reset and recomputed by GetLocationCoordinate and RebuildDrawData on each call. It is
        /// true when the location, a bound or, in RebuildDrawData, the enabled target falls inside
        /// the X range being drawn.
        /// </summary>
        [NonSerialized()]
        internal bool m_bLocationInsideXRange;
        /// <summary>
        /// Pixel X of the left bound. GetLocationCoordinate writes it only when XMin lies within
        /// the given X limits; otherwise it keeps its earlier value.
        /// </summary>
        [NonSerialized()]
        internal float m_fLeftInsideXRange;
        /// <summary>
        /// Pixel X of the right bound. It is written under the same rule as m_fLeftInsideXRange,
        /// but for XMax.
        /// </summary>
        [NonSerialized()]
        internal float m_fRightInsideXRange;
        [NonSerialized()]
        internal AxisRange m_arLeftBound = null;
        [NonSerialized()]
        internal AxisRange m_arRightBound = null;

        /// <summary>
        /// Index last requested for the Y axis. It is stored even when it does not match an axis,
        /// so SetSubNodeOwners can write it back to the property later and retry the lookup.
        /// </summary>
        internal int m_iAssignYAxisIndex;
        /// <summary>
        /// Index last requested for the X axis. Like the Y index, it survives a failed lookup.
        /// </summary>
        internal int m_iAssignXAxisIndex;
        /// <summary>
        /// The same PointDoubleXY object that LocationAxisValues holds. The Create and Set methods
        /// keep the two identical, and the change callback returns early when they already are.
        /// </summary>
        internal PointDoubleXY m_locationAxisValues;
        /// <summary>
        /// The same BoundsDoubleXY object that AxisValuesBoundaries holds. Its X bounds feed
        /// CalculatePointXForAxisValue-style range lookups in RebuildDrawData.
        /// </summary>
        internal BoundsDoubleXY m_boundsAxisValues;
        /// <summary>
        /// The same PointDoubleXY object that TargetAxisValues holds. It is read in pixels through
        /// GetTargetCoordinate when the target system is AxisValues.
        /// </summary>
        internal PointDoubleXY m_pnTargetAxisValues;
        /// <summary>
        /// Mirror of Sizing. It selects the branch taken in the size, location, resize and
        /// draw-data computations.
        /// </summary>
        internal AnnotationXYSizing m_sizing;
        internal bool m_bBehind;
        /// <summary>
        /// Mirror of KeepVisible. When true, GetLocationCoordinate pushes the box back inside the
        /// view margins.
        /// </summary>
        internal bool m_bKeepVisible;                               // See keep visible at range edge
        /// <summary>
        /// Mirror of ClipOnScaleBreak.
        /// </summary>
        internal bool m_bClipOnScaleBreak;

        /// <summary>
        /// Constructor.
        /// </summary>
        public AnnotationXY(ViewXY owner, AxisX axisX, AxisY axisY) : base(owner)
        {
            // The axis field is set before the index property, and the index is the axis's
            // position in the owner's list. IndexOf yields -1 when the axis is not in that list.
            m_axisY = axisY;
            if (owner != null && owner.m_listYAxes != null)
            {
                SetValue(AssignYAxisIndexProperty, owner.m_listYAxes.IndexOf(axisY));
            }

            m_axisX = axisX;
            if (owner != null && owner.m_listXAxes != null)
            {
                SetValue(AssignXAxisIndexProperty, owner.m_listXAxes.IndexOf(axisX));
            }

            // Runs last in both constructors, so every instance gets default location, bounds and
            // target objects.
            Construct();
        }


        /// <summary>
        /// If constructed to get axes values, use new AnnotationXY(this, axisX, axisY);
        /// </summary>
        public AnnotationXY()
        {
            Construct();
        }
        
        /// <summary>
        /// Creates the default location, bounds and target objects in that order. Each one is
        /// published as the current property value right after its field is set.
        /// </summary>
        private void Construct()
        {
            CreateLocationAxisValues();
            CreateBoundsAxisValues();
            CreateTarget();
        }

        /// <summary>
        /// The three owned value objects are disposed only on explicit disposal, but their
        /// references are dropped in both paths before the base class cleans up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_boundsAxisValues != null)
                {
                    m_boundsAxisValues.Dispose();
                }
                if (m_locationAxisValues != null)
                {
                    m_locationAxisValues.Dispose();
                }
                if (m_pnTargetAxisValues != null)
                {
                    m_pnTargetAxisValues.Dispose();
                }
            }
            m_boundsAxisValues = null;
            m_locationAxisValues = null;
            m_pnTargetAxisValues = null;
            base.Dispose(disposing);
        }

        private void CreateLocationAxisValues()
        {
            // The field is assigned before SetCurrentValue. This way LocationAxisValuesChanged
            // finds the field already equal to the new value and returns at once instead of
            // disposing and re-adopting it. SetCurrentValue leaves any binding in place.
            m_locationAxisValues = new PointDoubleXY(this, 5, 5);
            SetCurrentValue(LocationAxisValuesProperty, m_locationAxisValues);
        }

        private void CreateBoundsAxisValues()
        {
            // The same ordering is used as for the location: the field first, then
            // SetCurrentValue, so the bounds callback returns early.
            m_boundsAxisValues = new BoundsDoubleXY(this, 0, 10, 0, 10);
            SetCurrentValue(AxisValuesBoundariesProperty, m_boundsAxisValues);
        }

        private void CreateTarget()
        {
            // The same ordering is used for the target: the field first, so
            // TargetAxisValuesChanged sees no change.
            m_pnTargetAxisValues = new PointDoubleXY(this, 6, 0);
            SetCurrentValue(TargetAxisValuesProperty, m_pnTargetAxisValues);
        }

        /// <summary>
        /// Looks up the Y axis for an index and returns true only when the resulting axis object
        /// differs from the previous one; callers take that as the signal to invalidate. Any index
        /// outside 0 to count-1, including -1, leaves no axis, so with three Y axes index 3 gives
        /// null. Without a valid chart the axis is cleared and false is returned, but the index is
        /// still stored.
        /// </summary>
        internal bool SetYAxisIndex(int value)
        {
            if (m_chart.IsValidRef(false))
            {
                AxisY old = m_axisY;
                // A missing list counts as zero axes, so every index then falls into the null
                // branch.
                int iAxisCount = ((m_chart.m_viewXY.m_listYAxes != null) ? m_chart.m_viewXY.m_listYAxes.Count : 0);
                if (value >= 0 && value < iAxisCount)
                {
                    m_axisY = m_chart.m_viewXY.m_listYAxes[value];
                }
                else
                {
                    m_axisY = null;
                }
                m_iAssignYAxisIndex = value;
                if (m_axisY != old)
                    return true;
                return false;
            }
            m_axisY = null;
            m_iAssignYAxisIndex = value;
            return false;
        }


        /// <summary>
        /// Does the same for the X axis, with -1 handled first as an explicit no-axis value and
        /// other out-of-range indexes also giving null. When the chart reference is not valid, only
        /// the index is stored, the current axis reference is left as it is, and false is returned.
        /// </summary>
        internal bool SetXAxisIndex(int value)
        {
            if (m_chart.IsValidRef(false))
            {
                AxisX old = m_axisX;
                if (value == -1)
                {
                    m_axisX = null;
                }
                else
                {
                    if (value >= 0 && value < ((m_chart.m_viewXY.m_listXAxes != null) ? m_chart.m_viewXY.m_listXAxes.Count : 0))
                    {
                        m_axisX = m_chart.m_viewXY.m_listXAxes[value];
                    }
                    else
                    {
                        m_axisX = null;
                    }
                }
                m_iAssignXAxisIndex = value;
                // When the axis did not change, execution falls through, the index is stored
                // again, and false is returned.
                if (m_axisX != old)
                    return true;
            }
            m_iAssignXAxisIndex = value;
            return false;
        }

        /// <summary>
        /// Takes ownership of a new location point. The old one is disposed unless it is the same
        /// object, the new one is re-parented to this annotation, and null is replaced by a fresh
        /// default, so the field is never null after this call.
        /// </summary>
        private void SetLocationAxisValues(PointDoubleXY value)
        {
            if (m_locationAxisValues != null && m_locationAxisValues != value)
            {
                m_locationAxisValues.Dispose();
            }

            m_locationAxisValues = value;
            if (m_locationAxisValues != null)
            {
                m_locationAxisValues.SetSubNodeOwners(this);
            }
            else
            {
                CreateLocationAxisValues();
            }
        }

        /// <summary>
        /// Applies the same ownership rules to the bounds object: the previous object is disposed,
        /// the new one is re-parented, and null becomes the 0, 10, 0, 10 default.
        /// </summary>
        private void SetAxisValuesBounds(BoundsDoubleXY value)
        {
            if (m_boundsAxisValues != null && m_boundsAxisValues != value)
            {
                m_boundsAxisValues.Dispose();
            }

            m_boundsAxisValues = value;
            if (m_boundsAxisValues != null)
            {
                m_boundsAxisValues.SetSubNodeOwners(this);
            }
            else
            {
                CreateBoundsAxisValues();
            }
        }

        /// <summary>
        /// Applies the same ownership rules to the target point; null becomes the default target at
        /// 6, 0.
        /// </summary>
        private void SetTargetAxisValues(PointDoubleXY value)
        {
            if (m_pnTargetAxisValues != null && m_pnTargetAxisValues != value)
            {
                m_pnTargetAxisValues.Dispose();
            }

            m_pnTargetAxisValues = value;
            if (m_pnTargetAxisValues != null)
            {
                m_pnTargetAxisValues.SetSubNodeOwners(this);
            }
            else
            {
                CreateTarget();
            }
        }

        /// <summary>
        /// Applies a resize drag. The four deltas are pixel moves of each edge relative to the size
        /// and corners captured at mouse down. ScreenCoordinates sizing rewrites the pixel size and
        /// moves the location so the anchor stays put. AxisValuesBoundaries sizing converts the
        /// dragged edges back into bound values. Automatic sizing changes no stored geometry here.
        /// Afterwards, ResizedByUser is raised when requested and the parent is notified through
        /// ChildPropertyChanged.
        /// </summary>
        internal override void AdjustSizeAndLocation(PointFloat pnRenderLocationCoordOnMouseDown, PointFloat[] mouseDownRenderCorners,
            SizeFloat originalSize, PointFloat centerPoint, PointFloat originalLocation, float fDeltaUp,
            float fDeltaRight, float fDeltaDown, float fDeltaLeft, bool fireEvent = true)
        {
            // Nothing in this method sets these, so the angle and radius fields of the
            // ResizedByUser arguments are always zero.
            double dAngleValueMin = 0.0, dAngleValueMax = 0.0, dRadiusValueMin = 0.0, dRadiusValueMax = 0.0;
            // The left and right deltas both add to the width: a width of 100 with fDeltaLeft 20
            // and fDeltaRight 10 gives 130.
            float fWidth = originalSize.Width + fDeltaLeft + fDeltaRight;
            float fHeight = originalSize.Height + fDeltaUp + fDeltaDown;
            // A negative size is replaced by 10, not clamped to zero: a width of 50 with
            // fDeltaLeft -70 gives -20 and then 10.
            if (fWidth < 0)
                fWidth = 10;
            if (fHeight < 0)
                fHeight = 10;
            if (m_sizing == AnnotationXYSizing.ScreenCoordinates)
            {
                m_sizeScreenCoords.m_dWidth = fWidth;
                m_sizeScreenCoords.m_dHeight = fHeight;
                m_sizeScreenCoords.UpdateDPValues();
                Vector2 vector = new Vector2();
                // The location moves by the share of each side's growth that lies on the anchor's
                // far side. With anchor X 0.5 and fDeltaRight 10, vector.X is 0.5*10 - 0.5*0 = 5,
                // so the centre moves right by half the growth. With anchor X 0, growing right
                // gives 0 and the location stays where it was.
                vector.X = (float)(m_pnAnchor.m_dX * fDeltaRight - (1 - m_pnAnchor.m_dX) * fDeltaLeft);
                vector.Y = (float)(m_pnAnchor.m_dY * fDeltaDown - (1 - m_pnAnchor.m_dY) * fDeltaUp);
                // The shift is rotated by the negative annotation angle, converted from degrees to
                // radians, so it follows the rotated box rather than the screen axes.
                Matrix rot = Matrix.RotationZ((float)(Math.PI * (-m_dAngle) / 180.0));
                vector = Vector2.TransformCoordinate(vector, rot);
                if (m_locationCoordSystem == CoordinateSystem.ScreenCoordinates)
                {
                    m_pnLocationScreenCoords.m_dX = originalLocation.X + vector.X;
                    m_pnLocationScreenCoords.m_dY = originalLocation.Y + vector.Y;
                    m_pnLocationScreenCoords.UpdateDPValues();
                }
                else if (m_locationCoordSystem == CoordinateSystem.AxisValues)
                {
                    // In axis-value mode, the rendered location from mouse down plus the shift is
                    // converted back to axis values. X is rounded to whole pixels for that
                    // conversion.
                    float x = pnRenderLocationCoordOnMouseDown.X + vector.X;
                    float y = pnRenderLocationCoordOnMouseDown.Y + vector.Y;
                    m_axisX.CoordToValueNonDPI(MathRoutines.RoundToInt(x), out m_locationAxisValues.m_dX, true);
                    m_axisY.CoordToValue(y, out m_locationAxisValues.m_dY, false);
                    m_locationAxisValues.UpdateDPValues();
                }
                else if (m_locationCoordSystem == CoordinateSystem.RelativeCoordinatesToTarget)
                {
                    // In relative mode, only the offset from the target changes; it is the offset
                    // captured at mouse down plus the rotated shift.
                    m_pnLocationRelativeOffset.m_dX = m_pnRelativeOffsetOnMouseDown.X + vector.X;
                    m_pnLocationRelativeOffset.m_dY = m_pnRelativeOffsetOnMouseDown.Y + vector.Y;
                    m_pnLocationRelativeOffset.UpdateDPValues();
                }
            }
            else if (m_sizing == AnnotationXYSizing.AxisValuesBoundaries)
            {
                // Edges come from the rendered corners captured at mouse down: corner 0 supplies
                // the left X and one vertical edge, corner 1 the right X, and corner 3 the other
                // vertical edge.
                float fLeft = mouseDownRenderCorners[0].X - fDeltaLeft;
                float fRight = mouseDownRenderCorners[1].X + fDeltaRight;
                float fBottom = mouseDownRenderCorners[0].Y - fDeltaUp;
                float fTop = mouseDownRenderCorners[3].Y + fDeltaDown;
                // On a reversed Y axis, the two vertical edges trade corners and deltas, so
                // fDeltaUp still drives the edge that becomes m_dYMax.
                if (m_axisY.m_bReversed)
                {
                    fBottom = (mouseDownRenderCorners[3].Y + fDeltaDown);
                    fTop = (mouseDownRenderCorners[0].Y - fDeltaUp);
                }
                double val;
                // Each bound is rewritten only if its delta is non-zero and the pixel-to-value
                // conversion succeeds. Edges the user did not drag therefore keep their exact
                // stored values instead of a pixel-rounded one.
                if (fDeltaLeft != 0 && m_axisX.CoordToValueNonDPI((int)fLeft, out val, false))
                {
                    m_boundsAxisValues.m_dXMin = val;
                }
                if (fDeltaRight != 0 && m_axisX.CoordToValueNonDPI((int)fRight, out val, false))
                {
                    m_boundsAxisValues.m_dXMax = val;
                }
                if (fDeltaUp != 0 && m_axisY.CoordToValueNonDPI(fBottom, out val))
                {
                    m_boundsAxisValues.m_dYMax = val;
                }
                if (fDeltaDown != 0 && m_axisY.CoordToValueNonDPI(fTop, out val))
                {
                    m_boundsAxisValues.m_dYMin = val;
                }
                m_boundsAxisValues.UpdateDPValues();
            }
            // Flag word passed to ChildPropertyChanged. It stays zero unless an event handler asks
            // to cancel rendering.
            uint uiCallback = 0;
            bool bCancel = false;
            if (fireEvent)
            {
                // The handler receives the old and new sizes and may set CancelRendering, which is
                // read back after the call.
                if (this.ResizedByUser != null)
                {
                    AnnotationResizedByUserXYEventArgs a = new AnnotationResizedByUserXYEventArgs();
                    a.AngleValueMax = dAngleValueMax;
                    a.AngleValueMin = dAngleValueMin;
                    a.Annotation = this;
                    a.CancelRendering = bCancel;
                    a.NewSize = new ElvaRo.WPF.BindableCharting.SizeFloat(fWidth, fHeight);
                    a.OldSize = originalSize.ToSizeFloat();
                    a.RadiusValueMax = dRadiusValueMax;
                    a.RadiusValueMin = dRadiusValueMin;
                    ResizedByUser(this, a);
                    bCancel = a.CancelRendering;
                }
            }
            // A cancel request sets a flag bit in the word; the parent is still notified in every
            // case.
            if (bCancel)
            {
                uiCallback |= 32768u;
            }
            // We ask component that contains annotation to get this event.
            this.ChildPropertyChanged(this, this, uiCallback, String.Empty);
        }


        /// <summary>
        /// Returns the target in pixels. Axis-value targets get X from CalculatePointXForAxisValue,
        /// so X follows visible ranges, scale breaks and the sweep page and can be NaN; Y is
        /// converted directly. Missing axes or page settings give 0, 0. Any other target system
        /// returns the stored screen point unchanged.
        /// </summary>
        internal override PointFloat GetTargetCoordinate(double xAxisMin, double xAxisMax, int sweepPageIndex = 0) 
        {
            PointFloat vTarget = new PointFloat();
            if (m_targetCoordSystem == AnnotationTargetCoordinates.AxisValues)
            {
                // CalculatePointXForAxisValue reads XFactor from the active page settings, so it
                // cannot run without them.
                if (m_axisX == null || m_axisY == null || m_axisX.m_activePageSettings == null)
                    return vTarget;

                vTarget.X = CalculatePointXForAxisValue(xAxisMin, xAxisMax, m_pnTargetAxisValues.m_dX, sweepPageIndex);
                vTarget.Y = m_axisY.ValueToCoordNonDPI(m_pnTargetAxisValues.m_dY);
            }
            else
            {
                // Screen targets are returned as stored, with no axis conversion.
                vTarget.X = (float)m_targetScreenCoord.m_dX;
                vTarget.Y = (float)m_targetScreenCoord.m_dY;
            }
            return vTarget;
        }

        /// <summary>
        /// Returns true if the annotation is automatical sized, else false.
        /// </summary>
        internal override bool IsAutoSized()
        {
            return (m_sizing == AnnotationXYSizing.Automatic);
        }

        /// <summary>
        /// Returns the annotation centre in pixels. As side effects it sets m_bLocationInsideXRange
        /// and may set the inside-range edge pixels. AxisValuesBoundaries sizing takes precedence
        /// over the location system and uses the middle of the bounds box. With KeepVisible, the
        /// result is then pushed inside the view margins, and in relative mode the stored offset is
        /// rewritten to match.
        /// </summary>
        internal override PointFloat GetLocationCoordinate(double xAxisMin, double xAxisMax, int sweepPageIndex = 0)
        {
            PointFloat vLocation = new PointFloat();
            vLocation.X = 0;
            vLocation.Y = 0;
            PointFloat vLocationTarget = new PointFloat();
            // Starts false on every call, so an unhandled branch or missing axes report the
            // location as outside.
            m_bLocationInsideXRange = false;
            if (m_sizing == AnnotationXYSizing.AxisValuesBoundaries)
            {
                if (m_axisX != null && m_axisY != null)
                {
                    // The defaults describe the area between the chart margins together with the
                    // axis's own log limits. An active axis range, when present, replaces them
                    // with its draw rectangle and log limits.
                    double dXFactorActive = m_axisX.m_activePageSettings.XFactor;
                    double dPixelW = m_chart.m_iClientSizeW;
                    double dPixelLeft = m_chart.m_iMarginLeft;
                    double dPixelRight = m_chart.m_iClientSizeW - m_chart.m_iMarginRight;
                    double dLogMinimum = m_axisX.m_dLogMinimum;
                    double dLogMaximum = m_axisX.m_dLogMaximum;
                    if (m_axisX.m_activeAxisRange != null)
                    {
                        dPixelW = m_axisX.m_activeAxisRange.DrawRectangle.Width;
                        dPixelLeft = m_axisX.m_activeAxisRange.DrawRectangle.Left;
                        dPixelRight = m_axisX.m_activeAxisRange.DrawRectangle.Right;
                        dLogMinimum = m_axisX.m_activeAxisRange.LogMinimum;
                        dLogMaximum = m_axisX.m_activeAxisRange.LogMaximum;
                    }
                    float fLeft = (float)m_axisX.ValueToCoordNonDPId(xAxisMin, dLogMinimum, dLogMaximum, m_boundsAxisValues.m_dXMin, dXFactorActive, dPixelW, dPixelLeft, dPixelRight);
                    float fRight = (float)m_axisX.ValueToCoordNonDPId(xAxisMin, dLogMinimum, dLogMaximum, m_boundsAxisValues.m_dXMax, dXFactorActive, dPixelW, dPixelLeft, dPixelRight);
                    float fTop = (float)m_axisY.ValueToCoordNonDPI(m_boundsAxisValues.m_dYMax);
                    float fBottom = (float)m_axisY.ValueToCoordNonDPI(m_boundsAxisValues.m_dYMin);
                    // Each X bound counts as inside only if it lies within xAxisMin to xAxisMax.
                    // For limits 0 to 100 and bounds 80 to 150, the left pixel and the flag are
                    // set, but m_fRightInsideXRange keeps its old value.
                    if (xAxisMin <= m_boundsAxisValues.m_dXMin && m_boundsAxisValues.m_dXMin <= xAxisMax)
                    {
                        m_fLeftInsideXRange = fLeft;
                        m_bLocationInsideXRange = true;
                    }
                    if (xAxisMin <= m_boundsAxisValues.m_dXMax && m_boundsAxisValues.m_dXMax <= xAxisMax)
                    {
                        m_fRightInsideXRange = fRight;
                        m_bLocationInsideXRange = true;
                    }

                    // On a reversed Y axis, the bounds swap roles so that fTop and fBottom still
                    // match the screen.
                    if (m_axisY.m_bReversed)
                    {
                        fTop = (float)m_axisY.ValueToCoordNonDPI(m_boundsAxisValues.m_dYMin);
                        fBottom = (float)m_axisY.ValueToCoordNonDPI(m_boundsAxisValues.m_dYMax);
                    }
                    // The centre is the midpoint of the pixel edges: left 100 and right 300 give
                    // 200.
                    vLocation.X = fLeft + (fRight - fLeft) / 2.0f;
                    vLocation.Y = fBottom + (fTop - fBottom) / 2.0f;
                }
            }
            else if (m_locationCoordSystem == CoordinateSystem.AxisValues)
            {
                // Needs page settings because CalculatePointXForAxisValue reads XFactor; without
                // them the location stays at 0, 0.
                if (m_axisX != null && m_axisY != null && m_axisX.m_activePageSettings != null)
                {
                    vLocation.X = CalculatePointXForAxisValue(xAxisMin, xAxisMax, m_locationAxisValues.m_dX, sweepPageIndex);
                    vLocation.Y = m_axisY.ValueToCoordNonDPI(m_locationAxisValues.m_dY);
                    // In axis-value mode, "inside" depends only on the X value lying within the
                    // given limits; Y is not checked.
                    m_bLocationInsideXRange = (xAxisMin <= m_locationAxisValues.m_dX && m_locationAxisValues.m_dX <= xAxisMax);
                }
            }
            else if (m_locationCoordSystem == CoordinateSystem.ScreenCoordinates)
            {
                // Screen locations are always treated as inside the X range.
                vLocation.X = (float)m_pnLocationScreenCoords.m_dX;
                vLocation.Y = (float)m_pnLocationScreenCoords.m_dY;
                m_bLocationInsideXRange = true;
            }
            else if (m_locationCoordSystem == CoordinateSystem.RelativeCoordinatesToTarget)
            {
                // The location is the target plus the stored offset. The target pixel is kept in
                // vLocationTarget so the offset can be recomputed if KeepVisible moves the box.
                vLocation = GetTargetCoordinate(xAxisMin, xAxisMax, sweepPageIndex);
                vLocationTarget = vLocation.ToPointFloat().ToRenderingType();
                vLocation.Y += (float)m_pnLocationRelativeOffset.Y;
                vLocation.X += (float)m_pnLocationRelativeOffset.X;
                m_bLocationInsideXRange = true;
            }
            // KeepVisible clamp. The box corners are built around the location, shifted by the
            // anchor and rotated by the angle. Their axis-aligned extent is taken, and the
            // location is moved so that extent sits inside the margins with a one-pixel gap.
            if (m_bKeepVisible && (m_chart.IsValidRef(false) && m_chart.m_viewXY != null))
            {
                SizeFloat size = GetSizeInScreenCoordinates(xAxisMin, xAxisMax, sweepPageIndex);
                // The box starts centred on the origin, spanning minus half to plus half of its
                // size on each axis.
                float x = -size.Width / 2.0f;
                float y = -size.Height / 2.0f;
                float r = x + size.Width;
                float b = y + size.Height;
                float w = size.Width;
                float h = size.Height;
                // Anchor shift: anchor 0.5 gives 0. Anchor 0 with width 100 gives -50, so x and r
                // become 0 and 100 and the box extends to the right of the location.
                float shiftX = (float)(((m_pnAnchor.m_dX) - 0.5f) * w);
                float shiftY = (float)(((m_pnAnchor.m_dY) - 0.5f) * h);
                x -= shiftX;
                r -= shiftX;
                y -= shiftY;
                b -= shiftY;

                PointFloat[] points = new PointFloat[4];
                // The four corners are rotated about the location, then translated to it, in the
                // order top-left, top-right, bottom-right, bottom-left.
                double a = MathRoutines.DegreesAsRadians(m_dAngle);
                PointFloat tl = MathRoutines.Rotate(new PointFloat(x, y), a);
                PointFloat tr = MathRoutines.Rotate(new PointFloat(r, y), a);
                PointFloat br = MathRoutines.Rotate(new PointFloat(r, b), a);
                PointFloat bl = MathRoutines.Rotate(new PointFloat(x, b), a);
                tl.X += vLocation.X;
                tl.Y += vLocation.Y;
                tr.X += vLocation.X;
                tr.Y += vLocation.Y;
                br.X += vLocation.X;
                br.Y += vLocation.Y;
                bl.X += vLocation.X;
                bl.Y += vLocation.Y;
                points[0] = tl;
                points[1] = tr;
                points[2] = br;
                points[3] = bl;

                // The minimum and maximum over the four rotated corners give the axis-aligned
                // extent that must fit on screen.
                float left = points[0].X;
                float top = points[0].Y;
                float right = points[0].X;
                float bottom = points[0].Y;

                for (int i = 1; i < 4; i++)
                {
                    left = Math.Min(left, points[i].X);
                    right = Math.Max(right, points[i].X);
                    top = Math.Min(top, points[i].Y);
                    bottom = Math.Max(bottom, points[i].Y);
                }

                w = right - left;
                h = bottom - top;

                if (m_style == AnnotationStyle.RoundedCallout || m_style == AnnotationStyle.RoundedRectangle || m_style == AnnotationStyle.RoundedRectangleArrow ||
                        m_style == AnnotationStyle.Ellipse || m_style == AnnotationStyle.EllipseArrow)
                {
                    // Handles case of rounded corners such as RoundedRectangle. Correct bounding using tangent of round corners.
                    float shiftLeft = (float)(m_iCornerRoundRadius * (Math.Abs(Math.Sin(a)) + Math.Abs(Math.Cos(a)) - 1));
                    // At 0 degrees, |sin| + |cos| - 1 is 0 and nothing changes. At 45 degrees it
                    // is about 0.414, so a corner radius of 10 pulls each side in by about 4.1
                    // pixels.
                    float shiftTop = (float)(m_iCornerRoundRadius * (Math.Abs(Math.Cos(a)) + Math.Abs(Math.Sin(a)) - 1));
                    left = left + shiftLeft;
                    right = right - shiftLeft;
                    top = top + shiftTop;
                    bottom = bottom - shiftTop;
                }

                // The extent is measured again after the rounded-corner correction, because the
                // clamp below uses these values.
                w = right - left;
                h = bottom - top;

                float rr = left + w;
                float bb = top + h;

                // Each side is tested against the view margins and the client size. The new centre
                // is half the extent plus 1 pixel inside the margin, plus the anchor shift: left
                // margin 40, w 100 and shiftX 0 give X = 40 + 50 + 1 = 91. If both the left and
                // right sides overflow, the right test runs last and wins.
                if (left < m_chart.m_viewXY.m_iMarginLeft)
                {
                    vLocation.X = m_chart.m_viewXY.m_iMarginLeft + w / 2 + 1 + shiftX;
                }
                if (m_chart.m_iClientSizeW - m_chart.m_viewXY.m_iMarginRight < rr)
                {
                    vLocation.X = m_chart.m_iClientSizeW - m_chart.m_viewXY.m_iMarginRight - w / 2 - 1 + shiftX;
                }
                // The vertical clamp follows the same rule with the top and bottom margins and the
                // client height; the bottom test runs last.
                if (top < m_chart.m_viewXY.m_iMarginTop)
                {
                    vLocation.Y = m_chart.m_viewXY.m_iMarginTop + h / 2 + 1 + shiftY;
                }
                if (m_chart.m_iClientSizeH - m_chart.m_viewXY.m_iMarginBottom < bb)
                {
                    vLocation.Y = m_chart.m_iClientSizeH - m_chart.m_viewXY.m_iMarginBottom - h / 2 - 1 + shiftY;
                }

                // In relative mode the stored offset is rewritten to match the clamped position,
                // so the clamp persists into the offset itself and is not just applied to this one
                // result.
                if (m_locationCoordSystem == CoordinateSystem.RelativeCoordinatesToTarget)
                {
                    m_pnLocationRelativeOffset.m_dX = vLocation.X - vLocationTarget.X;
                    m_pnLocationRelativeOffset.m_dY = vLocation.Y - vLocationTarget.Y;
                    m_pnLocationRelativeOffset.UpdateDPValues();
                }
            }
            return vLocation;
        }

        /// <summary>
        /// Maps an X value to a pixel across the visible X ranges of one sweep page: index 0 or
        /// below uses page 0, anything else page 1. If no scale break is found at the value and a
        /// range contains it, that range maps it. Otherwise arLeft, the first range starting at or
        /// after the value, is preferred over arRight, the first range from the end that ends at or
        /// before it. Without a break the value is projected with that range's scale; with a break
        /// inside the axis limits it snaps to a range edge; otherwise the result is NaN.
        /// </summary>
        private float CalculatePointXForAxisValue(double xMin, double xMax, double dValue, int sweepPageIndex = 0)
        {
            AxisRange arLeft = null;
            AxisRange arRight = null;
            int iAxisRangeCount = 0;
            double dXFactorActive = m_axisX.m_activePageSettings.XFactor;
            // Holds the last valid index rather than the count. An empty list gives -1, the loop
            // is skipped, and NaN is returned.
            if (sweepPageIndex <= 0)
            {
                iAxisRangeCount = (m_axisX.m_drawingSettings.ListVisibleRangePage0.Count - 1);
            }
            else
            {
                iAxisRangeCount = (m_axisX.m_drawingSettings.ListVisibleRangePage1.Count - 1);
            }
            // A break found at the value disables direct mapping. Whether that break lies inside
            // the axis minimum and maximum decides between snapping to an edge and returning NaN.
            ScaleBreak brkLeft = m_axisX.GetScaleBreakAtValue(dValue);
            bool bInsideScalebreak = (brkLeft != null) ? brkLeft.Inside(m_axisX.m_dMinimum, m_axisX.m_dMaximum) : false;


            // The forward scan using i and the backward scan using the last index minus i share
            // one loop.
            for (int i = 0; i <= iAxisRangeCount; i++)
            {
                AxisRange ar;
                if (sweepPageIndex <= 0)
                {
                    ar = m_axisX.m_drawingSettings.ListVisibleRangePage0[i];
                }
                else
                {
                    ar = m_axisX.m_drawingSettings.ListVisibleRangePage1[i];
                }


                // Direct mapping applies only when there is no break at the value and this range's
                // minimum and maximum enclose it.
                if (brkLeft == null &&  ar.Minimum <= dValue && dValue <= ar.Maximum)
                {
                    return (float)m_axisX.ValueToCoordNonDPId(xMin, ar.LogMinimum, ar.LogMaximum, dValue, dXFactorActive, ar.DrawRectangle.Width, ar.DrawRectangle.Left, ar.DrawRectangle.Right);
                }
                else
                {
                    if (arLeft == null)
                    {
                        // Only the first range whose minimum is at or past the value is kept as
                        // arLeft.
                        if (dValue <= ar.Minimum)
                        {
                            arLeft = ar;
                        }
                    }
                }
                if (arRight == null)
                {
                    if (sweepPageIndex <= 0)
                    {
                        // The backward scan keeps the first range from the end whose maximum is at
                        // or before the value.
                        ar = m_axisX.m_drawingSettings.ListVisibleRangePage0[iAxisRangeCount - i];
                    }
                    else
                    {
                        ar = m_axisX.m_drawingSettings.ListVisibleRangePage1[iAxisRangeCount - i];
                    }
                    if (ar.Maximum <= dValue)
                    {
                        arRight = ar;
                    }
                }
            }
            // With ranges 0 to 10 and 20 to 30 and a value of 15 with no break, no range contains
            // it. arLeft becomes 20 to 30, and the value is projected using that range's minimum,
            // log limits and draw rectangle.
            if (arLeft != null)
            {
                if (brkLeft == null)
                {
                    return (float)m_axisX.ValueToCoordNonDPId(arLeft.Minimum, arLeft.LogMinimum, arLeft.LogMaximum, dValue, dXFactorActive, arLeft.DrawRectangle.Width, arLeft.DrawRectangle.Left, arLeft.DrawRectangle.Right);
                }
                else
                {
                    if (bInsideScalebreak)
                    {
                        // Inside a break, the value snaps to the left edge of the following range
                        // on a normal axis, or to its right edge on a reversed one.
                        if (m_axisX.m_bReversed == false)
                        {
                            return arLeft.DrawRectangle.Left;
                        }
                        else
                        {
                            return arLeft.DrawRectangle.Right;
                        }
                    }
                    else
                    {
                        // NaN tells callers that the value has no position on this page.
                        return float.NaN;
                    }
                }
            }
            else if (arRight != null)
            {
                if (brkLeft == null)
                {
                    return (float)m_axisX.ValueToCoordNonDPId(arRight.Minimum, arRight.LogMinimum, arRight.LogMaximum,
                        dValue, dXFactorActive, arRight.DrawRectangle.Width, arRight.DrawRectangle.Left, arRight.DrawRectangle.Right);
                }
                else
                {
                    if (bInsideScalebreak)
                    {
                        if (m_axisX.m_bReversed == false)
                        {
                            // Using arRight, the value snaps to the right edge of the preceding
                            // range on a normal axis, or to its left edge on a reversed one.
                            return arRight.DrawRectangle.Right;
                        }
                        else
                        {
                            return arRight.DrawRectangle.Left;
                        }
                    }
                    else
                    {
                        return float.NaN;
                    }
                }
            }
            else
            {
                // NaN is returned when the value neither precedes nor follows any visible range.
                return float.NaN;
            }
        }

        /// <summary>
        /// Returns the box size in pixels according to the sizing mode. ScreenCoordinates returns
        /// the stored pixel size. AxisValuesBoundaries returns the absolute pixel distance between
        /// the bounds on each axis. Automatic returns the measured text rectangle plus padding and
        /// a shadow allowance.
        /// </summary>
        internal override SizeFloat GetSizeInScreenCoordinates(double xAxisMin, double xAxisMax, int sweepPageIndex = 0)
        {
            SizeFloat vSize = new SizeFloat();
            vSize.Width = 0;
            vSize.Height = 0;
            if (m_sizing == AnnotationXYSizing.ScreenCoordinates)
            {
                vSize.Width = (float)m_sizeScreenCoords.m_dWidth;
                vSize.Height = (float)m_sizeScreenCoords.m_dHeight;
            }
            else if (m_sizing == AnnotationXYSizing.AxisValuesBoundaries)
            {
               // The absolute value keeps the size positive on reversed axes, where XMax maps left
               // of XMin.
               vSize.Width = ((float)m_axisX.ValueToCoordNonDPI(m_boundsAxisValues.m_dXMax, xAxisMin, xAxisMax) - (float)m_axisX.ValueToCoordNonDPI(m_boundsAxisValues.m_dXMin, xAxisMin, xAxisMax));
                if (vSize.Width < 0)
                    vSize.Width = -vSize.Width;

                vSize.Height = ((float)m_axisY.ValueToCoordNonDPI(m_boundsAxisValues.m_dYMax) - (float)m_axisY.ValueToCoordNonDPI(m_boundsAxisValues.m_dYMin));
                if (vSize.Height < 0)
                    vSize.Height = -vSize.Height;

            }
            else if (m_sizing == AnnotationXYSizing.Automatic)
            {
                // The text is measured lazily, only when it is visible, has not yet been measured,
                // and a renderer exists; otherwise the last measured rectangle is used.
                if (m_textStyle.m_bVisible == true && m_rectTextMeasured.IsEmpty && m_chart.m_rd != null)
                {
                    MeasureAnnotation(false);
                }

                // Triangle styles get their size from TriangleAnnotationsAuto instead of from the
                // plain padding rule below.
                if (m_style == AnnotationStyle.Triangle || m_style == AnnotationStyle.TriangleArrow)
                {
                    TriangleAnnotationsAuto(m_rectTextMeasured, ref vSize);
                }
                else
                {
                    // Padding is added on both sides: text 80 by 20 with padding 5 gives 90 by 30.
                    vSize.Width = m_rectTextMeasured.Width + 2 * m_iAutoSizePadding;
                    vSize.Height = m_rectTextMeasured.Height + 2 * m_iAutoSizePadding;
                }
                // A drop shadow adds its offset, so the box covers the shifted text; high contrast
                // adds 2 pixels in each direction.
                if (m_textStyle.m_shadow.m_style == TextShadowStyle.DropShadow)
                {
                    vSize.Width += m_textStyle.m_shadow.m_offset.m_iX;
                    vSize.Height += m_textStyle.m_shadow.m_offset.m_iY;
                }
                else if (m_textStyle.m_shadow.m_style == TextShadowStyle.HighContrast)
                {
                    vSize.Width += 2;
                    vSize.Height += 2;
                }
            }
            else
            {
                // An unrecognised sizing value breaks into an attached debugger and returns 0 by
                // 0.
                System.Diagnostics.Debugger.Break();
            }

            return vSize;
        }

        /// <summary>
        /// GDI counterpart of GetSizeInScreenCoordinates with the same three modes. Bounds go
        /// through ValueToCoord instead of the NonDPI conversions, and automatic sizing measures
        /// with the GDI renderer whenever the text rectangle is empty, without checking text
        /// visibility.
        /// </summary>
        internal override SizeFloat GetSizeInScreenCoordinatesGDI()
        {
            SizeFloat size = new SizeFloat();
            size.Width = 0;
            size.Height = 0;
            if (m_sizing == AnnotationXYSizing.ScreenCoordinates)
            {
                size.Width = (float)m_sizeScreenCoords.m_dWidth;
                size.Height = (float)m_sizeScreenCoords.m_dHeight;
            }
            else if (m_sizing == AnnotationXYSizing.AxisValuesBoundaries)
            {
                size.Width = ((float)m_axisX.ValueToCoord(m_boundsAxisValues.m_dXMax, false) - (float)m_axisX.ValueToCoord(m_boundsAxisValues.m_dXMin, false));
                if (size.Width < 0)
                    size.Width = -size.Width;

                size.Height = ((float)m_axisY.ValueToCoord(m_boundsAxisValues.m_dYMax, false) - (float)m_axisY.ValueToCoord(m_boundsAxisValues.m_dYMin, false));
                if (size.Height < 0)
                    size.Height = -size.Height;
            }
            else if (m_sizing == AnnotationXYSizing.Automatic)
            {
                if (m_rectTextMeasured.IsEmpty && m_chart.m_rdGDI != null)
                {
                    MeasureAnnotation(true);
                }

                if (m_style == AnnotationStyle.Triangle || m_style == AnnotationStyle.TriangleArrow)
                {
                    TriangleAnnotationsAuto(m_rectTextMeasured, ref size);
                }
                else
                {
                    size.Width = m_rectTextMeasured.Width + 2 * m_iAutoSizePadding;
                    size.Height = m_rectTextMeasured.Height + 2 * m_iAutoSizePadding;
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
        /// Decides whether any part of the annotation or its target line can be seen in the plot
        /// area for a sweep page or an axis range. It repairs the owner and axis links, picks a
        /// clip rectangle, and computes the rotated box. It returns true at the first hit: a box
        /// corner inside the rectangle, a box edge crossing a rectangle edge, a rectangle corner
        /// inside the box's bounding rectangle, the target inside, or the location-to-target
        /// segment crossing an edge. It returns false when no owner view can be found.
        /// </summary>
        internal bool IsInsideGraph(int sweepPageIndex, int sweepPageCount, AxisRange ar = null)
        {
            // Without an owner view, it is re-parented to the chart's XY view, and the view is
            // assigned directly if that re-parenting did not set it. Without a chart, the
            // annotation cannot be inside anything.
            if (m_ownerView == null)
            {
                if (m_chart != null)
                {
                    SetSubNodeOwners(m_chart.m_viewXY);
                }
                else
                {
                    return false;
                }
                if (m_ownerView == null)
                {
                    m_ownerView = m_chart.m_viewXY;
                }
            }
            // A missing X axis triggers a new owner pass, which can look up the axis again from
            // the stored index.
            if (m_axisX == null)
            {
                SetSubNodeOwners(m_chart.ViewXY);
            }
            if (m_ownerView == null) //if still null -> can't do it
                return false;

            // The default clip rectangle is the area inside the owner view's margins.
            float fLeft = m_ownerView.m_iMarginLeft;
            float fTop = m_ownerView.m_iMarginTop;
            float fRight = m_chart.m_iClientSizeW - m_ownerView.m_iMarginRight;
            float fBottom = m_chart.m_iClientSizeH - m_ownerView.m_iMarginBottom;
            // With two sweep pages, the horizontal limits come from the clip rectangle of the page
            // being tested, while the vertical limits stay at the margins. Without an X axis there
            // is no page rectangle, so the answer is false.
            if (sweepPageCount == 2)
            {
                if (m_axisX == null)
                    return false;
                if (sweepPageIndex == 0)
                {
                    fLeft = (float)m_axisX.m_rectClipSweepPage0.Left;
                    fRight = (float)m_axisX.m_rectClipSweepPage0.Right;
                }
                else
                {
                    fLeft = (float)m_axisX.m_rectClipSweepPage1.Left;
                    fRight = (float)m_axisX.m_rectClipSweepPage1.Right;
                }
            }
            else if (ar != null)
            {
                // An axis range, when given and not sweeping over two pages, replaces all four
                // limits with its draw rectangle.
                fLeft = ar.DrawRectangle.Left;
                fTop = ar.DrawRectangle.Top;
                fRight = ar.DrawRectangle.Right;
                fBottom = ar.DrawRectangle.Bottom;
            }

            // When not limited to the graph, the vertical limits always open to the full client
            // height. The horizontal limits open only if sweep clipping is off or fewer than two
            // pages exist, so the sweep gap can still hide the annotation.
            if (m_bLimitInsideGraphMargins == false)
            {
                if (m_bClipWhenXAxisSweeping == false || sweepPageCount < 2)
                {
                    fLeft = 0;
                    fRight = m_chart.m_iClientSizeW;
                }
                fTop = 0;
                fBottom = m_chart.m_iClientSizeH;
            }
            // Location and size are computed against the axis limits, or against the given range's
            // limits when a range is passed.
            double dMinimum = (m_axisX != null) ? m_axisX.m_dMinimum : double.NegativeInfinity;
            double dMaximum = (m_axisX != null) ? m_axisX.m_dMaximum : double.NegativeInfinity;
            if (ar != null)
            {
                dMinimum = ar.Minimum;
                dMaximum = ar.Maximum;
            }
            Vector2[] v = new Vector2[4];
            PointFloat[] vRotated = new PointFloat[4];
            Vector2 center;
            Matrix rot;
            Vector2 topLeft;
            Vector2 bottomLeft;
            Vector2 bottomRight;
            // GetLocationCoordinate here also refreshes m_bLocationInsideXRange as a side effect.
            PointFloat vLocation = GetLocationCoordinate(dMinimum, dMaximum, sweepPageIndex);
            SizeFloat vSize = GetSizeInScreenCoordinates(dMinimum, dMaximum, sweepPageIndex);
            // Fills vRotated with the four rotated box corners used by all the tests below.
            CalculateShapeRenderingParameters(vLocation, vSize, v, vRotated, out center, out rot, out topLeft, out bottomLeft, out bottomRight);

            // The width and height include both edges, so a point on the right or bottom limit
            // counts as inside.
            RectangleRD rdGraph = new RectangleRD(fLeft, fTop,fRight - fLeft + 1, fBottom - fTop + 1);
            // Four border segments stored as consecutive pairs: top, right, bottom and left.
            PointFloat[] line2s = new PointFloat[]
            {
                new PointFloat(fLeft, fTop),
                new PointFloat(fRight, fTop),
                new PointFloat(fRight, fTop),
                new PointFloat(fRight, fBottom),
                new PointFloat(fLeft, fBottom),
                new PointFloat(fRight, fBottom),
                new PointFloat(fLeft, fTop),
                new PointFloat(fLeft, fBottom) 
            };

            // The first and cheapest test asks whether any rotated corner lies in the rectangle.
            foreach ( PointFloat point in vRotated) // Is annotation corner inside graph?
            {
                if (rdGraph.Contains(point))
                {
                    return true;
                }
            }
            // The four index pairs walk around the corners as a closed outline, and each outline
            // edge is tested against every border segment.
            for (int k = 0; k < vRotated.Length; k++)
            {
                int startIndex = 0;
                int endIndex = 0;
                if (k == 0) { startIndex = 0; endIndex = 1; }
                if (k == 1) { startIndex = 1; endIndex = 3; }
                if (k == 2) { startIndex = 3; endIndex = 2; }
                if (k == 3) { startIndex = 2; endIndex = 0; }
                // Each border segment uses the pair of points at i and i + 1.
                for (int i = 0; i < line2s.Length; i += 2)
                {
                    int para2 = i + 1;
                    if (para2 == line2s.Length)
                    {
                        para2 = 0;
                    }
                    PointFloat inter;
                    if (MathRoutines.LineIntersection(vRotated[startIndex], vRotated[endIndex], line2s[i], line2s[para2], out inter))
                    {
                        return true;
                    }
                }
            }
            // The bounding rectangle of the rotated corners is used, so a border point inside that
            // rectangle counts as a hit even when it lies outside the rotated shape itself.
            RectangleRD rect = MathRoutines.BoundingRectagle(vRotated);
            for (int i = 0; i < line2s.Length; i++) // Any borders inside annotation
            {
                if (rect.Contains(line2s[i])) // Other corners inside
                {
                    return true;
                }
            }

            // Target.
            if (!IsTargetEnabled())
                return false;
            // Reached only when the target is enabled. Without an X axis, the target is computed
            // against the placeholder limits 0 to 1.
            PointFloat vTarget;
            if (m_axisX != null)
                vTarget = GetTargetCoordinate(dMinimum, dMaximum, sweepPageIndex);
            else
                vTarget = GetTargetCoordinate(0, 1, sweepPageIndex);

            // When limited to the graph, the target must lie inside the clip rectangle. Otherwise
            // it is tested against the whole client area, and the border segments are rebuilt for
            // that area.
            if (m_bLimitInsideGraphMargins)
            {
                if (rdGraph.Contains(vTarget)) //Target inside? x,y
                    return true;
            }
            else
            {
                // Graph is whole chart area
                rdGraph.X = 0;
                rdGraph.Y = 0;
                rdGraph.Width = m_chart.m_iClientSizeW;
                rdGraph.Height = m_chart.m_iClientSizeH;
                if (rdGraph.Contains(vTarget)) //Target inside? x,y
                    return true;
                // The segments are rebuilt in the same pair order. Width and height serve as the
                // far coordinates because the origin is 0, 0.
                line2s[0].X = rdGraph.X;
                line2s[0].Y = rdGraph.Y;
                line2s[1].X = rdGraph.Width;
                line2s[1].Y = rdGraph.Y;
                line2s[2].X = line2s[1].X;
                line2s[2].Y = line2s[1].Y;
                line2s[3].X = rdGraph.Width;
                line2s[3].Y = rdGraph.Height;
                line2s[4].X = line2s[3].X;
                line2s[4].Y = line2s[3].Y;
                line2s[5].X = rdGraph.X;
                line2s[5].Y = rdGraph.Height;
                line2s[6].X = line2s[5].X;
                line2s[6].Y = line2s[5].Y;
                line2s[7].X = line2s[0].X;
                line2s[7].Y = line2s[0].Y;
            }
            // The last chance for a hit: the line from the location to the target crosses one of
            // the border segments.
            return MathRoutines.IntersectsWithAnyLineSegment(vLocation, vTarget, line2s);
        }

        /// <summary>
        /// On mouse button down over resize nib, do only if was automatically sized before.
        /// </summary>
        protected override void HandleUserOverResizeNib()
        {
            base.HandleUserOverResizeNib();
            // An automatically sized box is frozen at its current pixel size and switched to
            // ScreenCoordinates sizing, so resize deltas have a stored size to work on. m_sizing
            // is set before SetCurrentValue, so SizingChanged returns early and does not re-coerce
            // the rotation properties.
            if (m_sizing == AnnotationXYSizing.Automatic)
            {
                // The frozen size uses the full X axis limits and the default sweep page 0.
                SizeFloat size = GetSizeInScreenCoordinates(m_axisX.m_dMinimum, m_axisX.m_dMaximum);
                m_sizeScreenCoords.m_dWidth = size.Width;
                m_sizeScreenCoords.m_dHeight = size.Height;
                m_sizing = AnnotationXYSizing.ScreenCoordinates;
                m_sizeScreenCoords.UpdateDPValues();
                SetCurrentValue(AnnotationXY.SizingProperty, m_sizing);
            }
            // The location is stored as a snapshot so the drag can be measured from where it
            // started.
            if (m_locationCoordSystem == CoordinateSystem.AxisValues)
            {
                m_locationAxisValuesOnMouseDown.m_X = m_locationAxisValues.m_dX;
                m_locationAxisValuesOnMouseDown.m_Y = m_locationAxisValues.m_dY;
            }
        }

        /// <summary>
        /// On mouse down on target NIB
        /// </summary>
        protected override void HandleUserOverTargetNib()
        {
            base.HandleUserOverTargetNib();
            // The target is stored as a snapshot when the target nib is pressed, after the base
            // class has handled the press.
            m_pnTargetAxisValuesOnMouseDown.m_X = m_pnTargetAxisValues.m_dX;
            m_pnTargetAxisValuesOnMouseDown.m_Y = m_pnTargetAxisValues.m_dY;
        }

        /// <summary>
        /// Move annotation location to mouse position
        /// </summary>
        protected override void MoveValueLocationByUser(float x, float y, ElvaRo.WPF.BindableCharting.PointFloat pnRenderLocationCoordOnButtonDown)
        {
            // No movement happens when secondary dragging is set to None.
            if (m_bAllowSecondaryDragging == MultipleMouseMoveObjects.None)
                return;
            {
                // The new pixel is the rendered location at button down plus the pointer travel
                // since mouse down. A location of 200, a mouse-down X of 300 and a pointer at 320
                // give 220, which is converted to an axis value. When scale breaks are enabled,
                // the break-aware conversion is used.
                if (m_axisX != null)
                {
                    if (m_axisX.HasEnabledScaleBreaks())
                    {
                        m_locationAxisValues.m_dX = m_axisX.CoordToValueWithScaleBreaks((int)(pnRenderLocationCoordOnButtonDown.X + (x - m_pnMouseDownCoord.X)));
                    }
                    else
                    {
                        m_axisX.CoordToValueNonDPI((int)(pnRenderLocationCoordOnButtonDown.X + (x - m_pnMouseDownCoord.X)), out m_locationAxisValues.m_dX, false);
                    }
                }
                if (m_axisY != null)
                {
                    // Y uses the same rule as X. A missing axis leaves that coordinate unchanged.
                    m_axisY.CoordToValueNonDPI(pnRenderLocationCoordOnButtonDown.Y + (y - m_pnMouseDownCoord.Y), out m_locationAxisValues.m_dY);
                }
                // Refreshes the dependency-property view of the values after the raw fields have
                // been written.
                m_locationAxisValues.UpdateDPValues();
            }
        }

        /// <summary>
        /// Move target location to mouse position. When target axis values, use X and Y-axis.
        /// </summary>
        protected override void MoveTargetLocationByUser(float x, float y, ElvaRo.WPF.BindableCharting.PointFloat vButtonDownFromTargetRenderCenter)
        {
            // Acts only when moving the target is allowed. In axis-value mode, the pointer
            // position minus its offset from the target centre at button down is converted, so the
            // target does not jump under the pointer; an axis whose conversion fails keeps its old
            // value. In screen mode the raw pointer position is stored.
            if (m_bAllowTargetMoveByMouse)
            {
                if (m_targetCoordSystem == AnnotationTargetCoordinates.AxisValues)
                {
                    double val;
                    if (m_axisX != null && m_axisX.CoordToValueNonDPI((int)(x - vButtonDownFromTargetRenderCenter.X), out val, false))
                    {
                        m_pnTargetAxisValues.m_dX = val;
                    }

                    if (m_axisY != null && m_axisY.CoordToValueNonDPI(y - vButtonDownFromTargetRenderCenter.Y, out val))
                    {
                        m_pnTargetAxisValues.m_dY = val;
                    }
                    m_pnTargetAxisValues.UpdateDPValues();
                }
                else
                {
                    m_targetScreenCoord.m_dX = x;
                    m_targetScreenCoord.m_dY = y;
                    m_targetScreenCoord.UpdateDPValues();
                }
            }
        }

        protected override void AdjustLocationAxisValueByUser(int sweepPageIndex)
        {
            double dValueToGDC;
            PointFloat pointFloat = new PointFloat(0,0);
            // The mouse-down render location comes from the page being dragged. Index 0 or below
            // uses page 0, index 1 uses page 1, and any higher index leaves 0, 0.
            if (sweepPageIndex <= 0)
            {
                pointFloat = m_pnRenderLocationCoordOnMouseDown0;
            }
            else if (sweepPageIndex == 1)
            {
                pointFloat = m_pnRenderLocationCoordOnMouseDown1;
            }
            // The pixel movement offset is added and each axis is converted. A failed conversion
            // leaves that coordinate unchanged.
            if (m_axisX.CoordToValueNonDPI(m_iMouseMoveOffsetFromDownX + (int)pointFloat.X, out dValueToGDC, false))
            {
                m_locationAxisValues.m_dX = dValueToGDC;
            }
            if (m_axisY.CoordToValueNonDPI(m_iMouseMoveOffsetFromDownY + pointFloat.Y, out dValueToGDC))
            {
                m_locationAxisValues.m_dY = dValueToGDC;
            }
            m_locationAxisValues.UpdateDPValues();
        }

        protected override int DetectPositionOverSweepPageIndex(int x)
        {
            int sweepPageIndex = -1;
            if (m_axisX != null)
            {
                // The axis returns -1 when the pointer is over no sweep page. When the annotation
                // is not limited to the graph, that case is treated as page 0 so it can still be
                // dragged. Without an X axis the page is always 0.
                sweepPageIndex = m_axisX.GetSweepPageIndexFromCoordinate(x);
                if (sweepPageIndex == -1 && m_bLimitInsideGraphMargins == false)
                {
                    sweepPageIndex = 0;
                }
                return sweepPageIndex;
            }
            return 0;
        }

        internal override bool SetSubNodeOwners(IChartNodeInt ownerNode)
        {
            // The result is true if the base or any owned value object reports a change. The text
            // style is re-parented, but its result is not counted.
            bool result = base.SetSubNodeOwners(ownerNode);
            if (m_locationAxisValues != null)
            {
                result |= m_locationAxisValues.SetSubNodeOwners(this);
            }
            if (m_boundsAxisValues != null)
            {
                result |= m_boundsAxisValues.SetSubNodeOwners(this);
            }
            if (m_pnTargetAxisValues != null)
            {
                result |= m_pnTargetAxisValues.SetSubNodeOwners(this);
            }
            if (m_textStyle != null)
            {
                m_textStyle.SetSubNodeOwners(this);
            }
            // With no Y axis, the stored index is written back to the property to retry the
            // lookup. With an axis that is no longer in the view's list, the index is set to -1,
            // so SetYAxisIndex drops the axis when that value differs from the current one.
            if (m_axisY == null)
            {
                AssignYAxisIndex = m_iAssignYAxisIndex;
            }
            else
            {
                if (m_chart.IsValidRef(false) && m_chart.m_viewXY != null && m_chart.m_viewXY.m_listYAxes != null)
                {
                    if (m_chart.m_viewXY.m_listYAxes.IndexOf(m_axisY) < 0)
                    {
                        // Assigned axis no longer exists
                        AssignYAxisIndex = -1;
                    }
                }
            }
            if (m_axisX == null)
            {
                // The stored X index is written back first. If that leaves m_axisX null, the axis
                // is taken directly from the view's list at that index.
                AssignXAxisIndex = m_iAssignXAxisIndex;
                if (m_iAssignXAxisIndex >= 0 && m_axisX == null)
                {
                    if (m_chart.IsValidRef(false) && m_chart.m_viewXY != null && m_chart.m_viewXY.m_listXAxes != null)
                    {
                        m_axisX = m_chart.m_viewXY.m_listXAxes[m_iAssignXAxisIndex];
                    }
                }
            }
            else
            {
                // An assigned X axis that is missing from the view's list causes the index to be
                // set to -1, so the stale reference can be dropped.
                if (m_axisX != null)
                {
                    if (m_chart.IsValidRef(false) && m_chart.m_viewXY != null && m_chart.m_viewXY.m_listXAxes != null)
                    {
                        if (m_chart.m_viewXY.m_listXAxes.IndexOf(m_axisX) < 0)
                        {
                            // Assigned axis no longer exists
                            AssignXAxisIndex = -1;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Raises the LocationAxisValuesChangedByUser event
        /// </summary>
        internal override void RaiseLocationAxisValuesChangedByUserEvent(ref bool cancelRendering)
        {
            // The caller's cancel flag is passed in with the current location values and read
            // back, so a handler can both see and override it.
            if (this.LocationAxisValuesChangedByUser != null)
            {
                LocationAxisValuesChangedByUserXYEventArgs args = new LocationAxisValuesChangedByUserXYEventArgs();
                args.Annotation = this;
                args.CancelRendering = cancelRendering;

                args.XValue = m_locationAxisValues.m_dX;
                args.YValue = m_locationAxisValues.m_dY;

                this.LocationAxisValuesChangedByUser(this, args);
                cancelRendering = args.CancelRendering;
            }
        }

        /// <summary>
        /// Raises the TargetChangedByUser event.
        /// </summary>
        internal override void RaiseTargetChangedByUserEvent(ref bool cancelRendering)
        {
            // Works like the location event, but reports the target axis values.
            if (this.TargetChangedByUser != null)
            {
                TargetChangedByUserXYEventArgs args = new TargetChangedByUserXYEventArgs();
                args.Annotation = this;
                args.CancelRendering = cancelRendering;
                args.XValue = m_pnTargetAxisValues.m_dX;
                args.YValue = m_pnTargetAxisValues.m_dY;

                this.TargetChangedByUser(this, args);
                cancelRendering = args.CancelRendering;
            }
        }

        /// <summary>
        /// Profiling: View debug text string in watch window.
        /// </summary>
        public override string ToString()
        {
            // Without text, it returns a fixed label; otherwise it returns the runtime type name
            // followed by the text.
            if (m_strText == null)
                return "AnnotationXY:";
            return this.GetType().Name + ":" + m_strText;
        }

        /// <summary>
        /// Rebuilds draw data for given range.
        /// </summary>
        internal void RebuildDrawData(AxisRange ar, int sweepPageIndex, bool gdiRendering = false)
        {
            // Builds draw data for one visible X range, treating the box as spanning the bounds in
            // axis values. It returns early when the chosen renderer, direct or GDI, is missing.
            // Edges are placed through the visible ranges and scale breaks, and nothing is built
            // unless an edge position or the enabled target lands inside the range.
            if (gdiRendering == false)
            {
                if (m_chart == null || m_chart.m_rd == null)
                    return;
            }
            else
            {
                if (m_chart == null || m_chart.m_rdGDI == null)
                    return;
            }
            
            double dXMin = 0;
            double dXMax = 0;
            PointFloat vCenter;
            SizeFloat vSize;
            SizeFloat vFillSize;
            // After the swap, fTop is never below fBottom; a YMin at pixel 300 and a YMax at pixel
            // 100 give top 100 and bottom 300.
            float fTop = m_axisY.ValueToCoordNonDPI(m_boundsAxisValues.m_dYMin);
            float fBottom = m_axisY.ValueToCoordNonDPI(m_boundsAxisValues.m_dYMax);
            if (fBottom < fTop) // If range has been flipped
            {
                float temp = fBottom;
                fBottom = fTop;
                fTop = temp;
            }
            float fLeft;
            float fRight;
            m_bLocationInsideXRange = false;
            AxisRange range1Left = null;
            AxisRange range1Right = null;
            // A bound that falls in a scale break is positioned below from the break rules instead
            // of from a range.
            ScaleBreak brkLeft =  (m_axisX.GetScaleBreakAtValue(m_boundsAxisValues.m_dXMin));
            ScaleBreak brkRight = (m_axisX.GetScaleBreakAtValue(m_boundsAxisValues.m_dXMax));
            bool bInsideScalebreakLeft = brkLeft != null ? brkLeft.Inside(m_axisX.m_dMinimum, m_axisX.m_dMaximum) : false;
            bool bInsideScalebreakRight = brkRight != null ? brkRight.Inside(m_axisX.m_dMinimum, m_axisX.m_dMaximum) : false;

            // Index 0 selects the page 0 ranges, and any other index selects page 1.
            List<AxisRange> ranges = (sweepPageIndex == 0) ? m_axisX.m_drawingSettings.ListVisibleRangePage0 : m_axisX.m_drawingSettings.ListVisibleRangePage1;
            // For edges outside breaks, both scans share one loop. range1Right prefers a range
            // containing XMax, or else the highest-index range starting below XMax. range1Left
            // prefers a range containing XMin, or else the first range ending above XMin. With
            // ranges 0 to 10 and 20 to 30 and bounds 15 to 25, both edges use 20 to 30.
            if (brkLeft == null || brkRight == null)
            {
                if (ranges != null)
                {
                    int iAxisRangeCount = (ranges.Count - 1);
                    for (int i = 0; i <= iAxisRangeCount; i++)
                    {
                        if (brkRight == null)
                        {
                            AxisRange ar1 = ranges[iAxisRangeCount - i];
                            if (ar1.Minimum <= m_boundsAxisValues.m_dXMax && m_boundsAxisValues.m_dXMax <= ar1.Maximum ||
                                (range1Right == null && ar1.Minimum < m_boundsAxisValues.m_dXMax))
                            {
                                range1Right = ar1;
                            }
                        }
                        if (brkLeft == null)
                        {
                            AxisRange ar1 = ranges[i];
                            if (ar1.Minimum <= m_boundsAxisValues.m_dXMin && m_boundsAxisValues.m_dXMin <= ar1.Maximum ||
                                (range1Left == null && m_boundsAxisValues.m_dXMin < ar1.Maximum))
                            {
                                range1Left = ar1;
                            }
                        }
                    }
                }
            }

            // The left pixel comes from its own range, then from the right edge's range, then from
            // the passed range. Inside a break, it is the nearest range edge if the break lies
            // within the axis limits, and NaN otherwise.
            fLeft = 0.0f;
            if (range1Left != null)
            {
                fLeft = (float)m_axisX.ValueToCoordNonDPId(range1Left.Minimum, range1Left.LogMinimum, range1Left.LogMaximum,
                    m_boundsAxisValues.m_dXMin, m_axisX.m_activePageSettings.XFactor, range1Left.DrawRectangle.Width,
                    range1Left.DrawRectangle.Left, range1Left.DrawRectangle.Right);
            }
            else if (brkLeft == null)
            {
                if (range1Right != null)
                {
                    fLeft = (float)m_axisX.ValueToCoordNonDPId(range1Right.Minimum, range1Right.LogMinimum, range1Right.LogMaximum,
                           m_boundsAxisValues.m_dXMin, m_axisX.m_activePageSettings.XFactor, range1Right.DrawRectangle.Width,
                           range1Right.DrawRectangle.Left, range1Right.DrawRectangle.Right);
                }
                else
                {
                    fLeft = (float)m_axisX.ValueToCoordNonDPId(ar.Minimum, ar.LogMinimum, ar.LogMaximum,
                           m_boundsAxisValues.m_dXMin, m_axisX.m_activePageSettings.XFactor, ar.DrawRectangle.Width,
                           ar.DrawRectangle.Left, ar.DrawRectangle.Right);
                }
            }
            else
            {
                // Button in scalebreak
                if (bInsideScalebreakLeft)
                {
                    // Button in scalebreak, Left corner inside scalebreak, find neraest edge of scale break from neibouring axis ranges
                    fLeft = FindNearestEdgeFromAxisRanges(m_boundsAxisValues.m_dXMin);
                }
                else
                {
                    fLeft = float.NaN;
                }
            }

            // The right pixel follows the same fallback order mirrored: its own range, then the
            // left edge's range, then the passed range, then the break rules.
            fRight = 0;
            if (range1Right != null)
            {
                fRight = (float)m_axisX.ValueToCoordNonDPId(range1Right.Minimum, range1Right.LogMinimum, range1Right.LogMaximum,
                    m_boundsAxisValues.m_dXMax, m_axisX.m_activePageSettings.XFactor, range1Right.DrawRectangle.Width,
                    range1Right.DrawRectangle.Left, range1Right.DrawRectangle.Right);
            }
            else if (brkRight == null)
            {
                if (range1Left != null)
                {
                    fRight = (float)m_axisX.ValueToCoordNonDPId(range1Left.Minimum, range1Left.LogMinimum, range1Left.LogMaximum,
                        m_boundsAxisValues.m_dXMax, m_axisX.m_activePageSettings.XFactor, range1Left.DrawRectangle.Width,
                        range1Left.DrawRectangle.Left, range1Left.DrawRectangle.Right);
                }
                else
                {
                    fRight = (float)m_axisX.ValueToCoordNonDPId(ar.Minimum, ar.LogMinimum, ar.LogMaximum,
                            m_boundsAxisValues.m_dXMax, m_axisX.m_activePageSettings.XFactor, ar.DrawRectangle.Width,
                            ar.DrawRectangle.Left, ar.DrawRectangle.Right);
                }

            }
            else
            {
                // Button in scalebreak
                if (bInsideScalebreakRight)
                {
                    // Button in scalebreak, Right corner inside scalebreak, find neraest edge of scale break from neibouring axis ranges
                    fRight = FindNearestEdgeFromAxisRanges(m_boundsAxisValues.m_dXMax);
                }
                else
                {
                    fRight = float.NaN;
                }
            }

            // A reversed axis maps XMin to the right, so the edges are swapped to keep fLeft on
            // the left.
            if (m_axisX.m_bReversed) // If range has been flipped
            {
                float temp = fRight;
                fRight = fLeft;
                fLeft = temp;
            }

            // Check if location in inside axis range
            m_bLocationInsideXRange = !((float.IsNaN (fLeft) || float.IsNaN (fRight)));

            // Location inside scalebreak area can't be found. Instead of considering annotation invisible in this case, check where the target point is. If that's inside
            // the axis range, draw the annotation. The distortion inside scalebreak can be controlled with ClipOnScaleBreak property.
            dXMin = ar.Minimum;
            dXMax = ar.Maximum;
            // The target is measured against the passed range. An enabled target inside that
            // range's draw rectangle makes the box drawable even when an edge came out NaN.
            PointFloat targetPoint = GetTargetCoordinate(dXMin, dXMax, sweepPageIndex);
            if (IsTargetEnabled() && PointInsideRange (ar, targetPoint))
            {
                m_bLocationInsideXRange = true;
            }

            // When the box is still outside, nothing is built for this range. Otherwise centre and
            // size come from the pixel edges: left 100, right 300, top 50 and bottom 150 give
            // centre 200, 100 and size 200 by 100.
            if (m_bLocationInsideXRange)
            {
                vCenter = new PointFloat(fLeft + (fRight - fLeft) / 2.0f, fTop + (fBottom - fTop) / 2.0f);
                vSize = new SizeFloat(fRight - fLeft, fBottom - fTop);
            }
            else
            {
                return;
            }

            // The fill area equals the box here; no inset is applied.
            vFillSize = vSize;

            bool bDrawMainElement = true;
            bool bDrawArrow = true;
            // The flags for drawing the arrow and the main box are computed against this range's
            // limits before either renderer is chosen.
            CalculateDrawArrowAndMainBoxFlags(out bDrawArrow, out bDrawMainElement, dXMin, dXMax, sweepPageIndex);

            if (gdiRendering == false)
            {
                BuildDrawData(sweepPageIndex, bDrawArrow, bDrawMainElement, targetPoint, vCenter, vSize, vFillSize);
            }
            else
            {
                BuildDrawDataGDI(sweepPageIndex, bDrawArrow, bDrawMainElement, targetPoint, vCenter, vSize, vFillSize);
            }
        }

        private bool PointInsideRange( AxisRange ar, PointFloat point)
        {
            // Inclusive on all four sides, so a point exactly on the rectangle border counts as
            // inside.
            return ar.DrawRectangle.Left <= point.X && point.X <= ar.DrawRectangle.Right && ar.DrawRectangle.Top <= point.Y && point.Y <= ar.DrawRectangle.Bottom;
        }

        /// <summary>
        /// Returns mimimum of distance from axis ranges
        /// </summary>
        private float FindNearestEdgeFromAxisRanges(double dValue)
        {
            // Only the page 0 ranges are searched. The result is the pixel edge of the range end
            // closest in value to dValue, with ties going to the later comparison. On a normal
            // axis, a nearest minimum gives the range's left pixel and a nearest maximum its right
            // pixel; reversed axes swap them. With ranges 0 to 10 and 20 to 30 and a value of 14,
            // the distance of 4 to 10 beats 6 to 20, so the right pixel of 0 to 10 is returned.
            // With no ranges, the result is 0.
            float fDrawBoxEdgePosition = 0;
            double dDist = double.MaxValue;
            for (int k = 0; k < m_axisX.m_drawingSettings.ListVisibleRangePage0.Count; k++)
            {
                // Find axis range having nearest distance to value of interest.
                double dDistOld = dDist;
                AxisRange ar = m_axisX.m_drawingSettings.ListVisibleRangePage0[k];

                //Left limit of axis range edge
                double dLeft = ar.Minimum - dValue;
                if (dLeft < 0)
                    dLeft = -dLeft;

                if (dLeft <= dDist)
                {
                    dDist = dLeft;
                    if (m_axisX.m_bReversed)
                    {
                        // Rendering origin at right
                        fDrawBoxEdgePosition = (float)ar.DrawRectangle.Right;
                    }
                    else
                    {
                        // Rendering originn at left
                        fDrawBoxEdgePosition = (float)ar.DrawRectangle.Left;
                    }
                }

                //Calc right
                double dRight = ar.Maximum - dValue;
                if (dRight < 0)
                    dRight = -dRight;

                if (dRight <= dDist)
                {
                    dDist = dRight;
                    if (m_axisX.m_bReversed)
                    {
                        // Rendering origin at right
                        fDrawBoxEdgePosition = (float)ar.DrawRectangle.Left;
                    }
                    else
                    {
                        // Rendering originn at left
                        fDrawBoxEdgePosition = (float)ar.DrawRectangle.Right;
                    }
                }
                if (dDistOld < dDist)
                {
                    // Distance normalization achieved
                    break;
                }

            }
            return fDrawBoxEdgePosition;
        }

        /// <summary>
        /// Get coordinates for annotation. Axis values are handled differently and are scaled to axis ranges. Utilized only internally.
        /// </summary>
        internal override void CalculateCoordinatesAndSizes(double xAxisMin, double xAxisMax, int sweepPageIndex, out PointFloat pnRenderTargetCoord, out PointFloat pnRenderLocationCoord,
            out SizeFloat renderSizeBox, out SizeFloat renderFillSize, bool useGDI = false)
        {
            // Target, location and box are all computed with the same X limits and sweep page, and
            // the fill size is a copy of the box size.
            pnRenderTargetCoord = GetTargetCoordinate(xAxisMin, xAxisMax, sweepPageIndex);
            pnRenderLocationCoord = GetLocationCoordinate(xAxisMin, xAxisMax, sweepPageIndex);
            renderSizeBox = GetSizeInScreenCoordinates(xAxisMin, xAxisMax, sweepPageIndex);
            renderFillSize = renderSizeBox;
            
            if (m_axisX != null && m_axisY != null)
            {
                // The non-GDI pass stores axis-value equivalents of any screen-coordinate location
                // and target in the ForGDI fields.
                if (useGDI == false)
                {
                    double val;
                    if (m_locationCoordSystem == CoordinateSystem.ScreenCoordinates)
                    {
                        // Update axis values for GDI drawing
                        m_axisX.CoordToValueNonDPI((int)pnRenderLocationCoord.X, out val, false);
                        m_pnLocationAsAxisValueForGDI.X = val;
                        m_axisY.CoordToValueNonDPI(pnRenderLocationCoord.Y, out val);
                        m_pnLocationAsAxisValueForGDI.Y = val;
                    }
                    if (m_targetCoordSystem == AnnotationTargetCoordinates.Screen)
                    {
                        // Update axis values for GDI drawing
                        m_axisX.CoordToValueNonDPI((int)pnRenderTargetCoord.X, out val, false);
                        m_pnTargetLocationAsAxisValueForGDI.X = val;
                        m_axisY.CoordToValueNonDPI(pnRenderTargetCoord.Y, out val);
                        m_pnTargetLocationAsAxisValueForGDI.Y = val;
                    }
                }
                else
                {
                    // The GDI pass reads those stored axis values and converts them back to
                    // pixels, so GDI output follows the positions taken from the last non-GDI
                    // pass. In relative mode, the target's axis values are stored first so the
                    // screen-target conversion below uses them.
                    if (m_locationCoordSystem == CoordinateSystem.ScreenCoordinates)
                    {
                        pnRenderLocationCoord.X = m_axisX.ValueToCoordNonDPI(m_pnLocationAsAxisValueForGDI.X);
                        pnRenderLocationCoord.Y = m_axisY.ValueToCoordNonDPI(m_pnLocationAsAxisValueForGDI.Y);
                    }
                    else if (m_locationCoordSystem == CoordinateSystem.RelativeCoordinatesToTarget)
                    {
                        // Update axis values for GDI drawing
                        double val;
                        m_axisX.CoordToValueNonDPI((int)pnRenderTargetCoord.X, out val, false);
                        m_pnTargetLocationAsAxisValueForGDI.X = val;
                        m_axisY.CoordToValueNonDPI(pnRenderTargetCoord.Y, out val);
                        m_pnTargetLocationAsAxisValueForGDI.Y = val;
                    }
                    if (m_targetCoordSystem == AnnotationTargetCoordinates.Screen)
                    {
                        // Recalculate after above
                        pnRenderTargetCoord.X = m_axisX.ValueToCoordNonDPI(m_pnTargetLocationAsAxisValueForGDI.X);
                        pnRenderTargetCoord.Y = m_axisY.ValueToCoordNonDPI(m_pnTargetLocationAsAxisValueForGDI.Y);
                    }
                }
            }
        }

        internal static void AssignYAxisIndexChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            AnnotationXY annotation = (AnnotationXY)d;
            int value = (int)e.NewValue;
            // The chart is invalidated only when the lookup actually switched to a different Y
            // axis object.
            if (annotation.SetYAxisIndex(value))
            {
                annotation.InvalidateChart(0u, null);
            }
        }

        internal static void AssignXAxisIndexChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            AnnotationXY annotation = (AnnotationXY)d;
            int value = (int)e.NewValue;
            // The chart is invalidated only when the X axis object changed; a new index that gives
            // the same axis causes no redraw.
            if (annotation.SetXAxisIndex(value))
            {
                annotation.InvalidateChart(0u, null);
            }
        }

        internal static void LocationAxisValuesChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            AnnotationXY annotation = (AnnotationXY)d;
            PointDoubleXY value = (PointDoubleXY)e.NewValue;
            // Returns early when the field already holds this object, which happens when the
            // Create or Set methods published it themselves. Otherwise the new point is adopted
            // and the chart redrawn.
            if (annotation.m_locationAxisValues == value)
                return;
            annotation.SetLocationAxisValues(value);
            annotation.InvalidateChart(0u, null);
        }

        internal static void AxisValuesBoundariesChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            AnnotationXY annotation = (AnnotationXY)d;
            BoundsDoubleXY value = (BoundsDoubleXY)e.NewValue;
            // The same early return as for the location, so publishing from CreateBoundsAxisValues
            // does not loop back.
            if (annotation.m_boundsAxisValues == value)
                return;
            annotation.SetAxisValuesBounds(value);
            annotation.InvalidateChart(0u, null);
        }

        internal static void TargetAxisValuesChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            AnnotationXY annotation = (AnnotationXY)d;
            PointDoubleXY value = (PointDoubleXY)e.NewValue;
            // The same early return protects the target when CreateTarget publishes it.
            if (annotation.m_pnTargetAxisValues == value)
                return;
            annotation.SetTargetAxisValues(value);
            annotation.InvalidateChart(0u, null);
        }

        internal static void SizingChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            AnnotationXY annotation = (AnnotationXY)d;
            AnnotationXYSizing value = (AnnotationXYSizing)e.NewValue;
            // Compares against the mirror field, so a change already applied directly to m_sizing
            // produces no coercion and no redraw.
            if (annotation.m_sizing == value)
                return;
            annotation.m_sizing = value;
            // The rotation angle and allow-rotate properties are re-coerced because their allowed
            // values are evaluated again after a sizing change.
            annotation.CoerceValue(AnnotationBase.RotateAngleProperty);
            annotation.CoerceValue(AnnotationBase.AllowRotateProperty);
            annotation.InvalidateChart(0u, null);
        }

        internal static void ClipInsideGraphChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            AnnotationXY annotation = (AnnotationXY)d;
            bool value = (bool)e.NewValue;
            // Mirror callbacks like this one update the field and redraw only when the value
            // differs from the field.
            if (annotation.m_bLimitInsideGraphMargins == value)
                return;
            annotation.m_bLimitInsideGraphMargins = value;
            annotation.InvalidateChart(0u, null);
        }

        internal static void ClipWhenSweepingChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            AnnotationXY annotation = (AnnotationXY)d;
            bool value = (bool)e.NewValue;
            // Updates the sweep clipping mirror read by IsInsideGraph.
            if (annotation.m_bClipWhenXAxisSweeping == value)
                return;
            annotation.m_bClipWhenXAxisSweeping = value;
            annotation.InvalidateChart(0u, null);
        }

        internal static void BehindChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            AnnotationXY annotation = (AnnotationXY)d;
            bool value = (bool)e.NewValue;
            // Updates the drawing-order mirror and redraws.
            if (annotation.m_bBehind == value)
                return;
            annotation.m_bBehind = value;
            annotation.InvalidateChart(0u, null);
        }

        internal static void KeepVisibleChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            AnnotationXY annotation = (AnnotationXY)d;
            bool value = (bool)e.NewValue;
            // Updates the mirror that GetLocationCoordinate checks before clamping.
            if (annotation.m_bKeepVisible == value)
                return;
            annotation.m_bKeepVisible = value;
            annotation.InvalidateChart(0u, null);
        }

        internal static void ClipOnScaleBreakChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            AnnotationXY annotation = (AnnotationXY)d;
            bool value = (bool)e.NewValue;
            // Updates the scale-break clipping mirror and redraws.
            if (annotation.m_bClipOnScaleBreak == value)
                return;
            annotation.m_bClipOnScaleBreak = value;
            annotation.InvalidateChart(0u, null);
        }

        internal static void RenderBehindAxesChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            AnnotationXY annotation = (AnnotationXY)d;
            bool value = (bool)e.NewValue;
            // Updates the axes drawing-order mirror and redraws.
            if (annotation.m_bRenderBehindAxes == value)
                return;
            annotation.m_bRenderBehindAxes = value;
            annotation.InvalidateChart(0u, null);
        }

        internal static bool ValidateAssignAxisIndex(object value)
        {
            // Accepts every value; out-of-range indexes are handled by coercion and by
            // SetYAxisIndex or SetXAxisIndex.
            return true;
        }

        internal static object CoerceAssignYAxisIndex(System.Windows.DependencyObject d, object value)
        {
            // Passes the Y index through unchanged, so an out-of-range Y index is stored as given
            // and simply leaves no axis.
            return value;
        }

        internal static object CoerceAssignXAxisIndex(System.Windows.DependencyObject d, object value)
        {
            AnnotationXY annotation = (AnnotationXY)d;
            int index = (int)value;
            // Adjusts only when the chart is valid, the view exists and the index is non-negative;
            // negative values pass unchanged. With three X axes, index 7 becomes 2. With no X-axis
            // list, any non-negative index becomes -1.
            if (annotation.m_chart.IsValidRef(false) && annotation.m_chart.m_viewXY != null && index >= 0)
            {
                int iMaxIndex = (annotation.m_chart.m_viewXY.m_listXAxes != null) ? annotation.m_chart.m_viewXY.m_listXAxes.Count - 1 : -1;
                if (iMaxIndex < index)
                    return iMaxIndex;
            }
            return index;
        }
    }
}
