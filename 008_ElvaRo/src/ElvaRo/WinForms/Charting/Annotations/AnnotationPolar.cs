using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.TypeConverters;
using ElvaRo.WinForms.Charting.Views.ViewPolar;
using System.ComponentModel;
using System.Windows;

namespace ElvaRo.WinForms.Charting.Annotations
{
    using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
    using SizeFloat = ElvaRo.RenderingDefinitions.SizeFloat;
    /// <summary>
    /// Annotation for ViewPolar.
    /// </summary>
    [System.Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Annotation for ViewPolar.")]
    public class AnnotationPolar : AnnotationRound
    {
		/// <summary>
		/// Location axis values. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty LocationAxisValuesProperty = DependencyProperty.Register(nameof(LocationAxisValues),
                                                                                                            typeof(PointPolar),
                                                                                                            typeof(AnnotationPolar),
                                                                                                            new PropertyMetadata(new PointPolar(), new PropertyChangedCallback(OnChange_LocationAxisValues)));
		/// <summary>
		/// Target axis values. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty TargetAxisValuesProperty = DependencyProperty.Register(nameof(TargetAxisValues),
                                                                                                          typeof(PointPolar),
                                                                                                          typeof(AnnotationPolar),
                                                                                                          new PropertyMetadata(new PointPolar(), new PropertyChangedCallback(OnChange_TargetAxisValues)));
		/// <summary>
		/// Index of Polar axis assigned to this Annotation. Give -1 when you don't want to assign it yet to any Polar axis. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty AssignPolarAxisIndexProperty = DependencyProperty.Register(nameof(AssignPolarAxisIndex),
                                                                                                              typeof(int),
                                                                                                              typeof(AnnotationPolar),
                                                                                                              new PropertyMetadata(0, new PropertyChangedCallback(OnChange_AssignPolarAxisIndex)));

        /// <summary>
        /// Delegate to use for handlers that receive the TargetChangedByUser event.
        /// </summary>
        /// <param name="sender">Sender of this event is ChartTools Annotation (object).</param>
        /// <param name="e">TargetChangedByUserEventArgs ChartTools event arguments class.</param>
        [Description("The delegate to use for handlers that receive the TargetChangedByUser event.")]
        public delegate void TargetChangedByUserEventHandler(object sender, TargetChangedByUserPolarEventArgs e);
        /// <summary>
        /// Occurs when Target has changed.
        /// </summary>
        [field: System.NonSerialized]
        [Description("Target has changed.")]
        public event TargetChangedByUserEventHandler TargetChangedByUser;

        /// <summary>
        /// Delegate to use for handlers that receive the LocationAxisValuesChangedByUser event.
        /// </summary>
        /// <param name="sender">Sender of this event is ChartTools Annotation (object).</param>
        /// <param name="e">LocationAxisValuesChangedByUserEventArgs ChartTools event arguments class.</param>
        [Description("The delegate to use for handlers that receive the LocationAxisValuesChangedByUser event.")]
        public delegate void LocationAxisValuesChangedByUserEventHandler(object sender, LocationAxisValuesChangedByUserPolarEventArgs e);
        /// <summary>
        /// Occurs when location screen coordinates has changed.
        /// </summary>
        [field: System.NonSerialized]
        [Description("Location screen coordinates have changed.")]
        public event LocationAxisValuesChangedByUserEventHandler LocationAxisValuesChangedByUser;

        /// <summary>
        /// These fields mirror the dependency properties so rendering and mouse handling read them
        /// without GetValue; the change callbacks keep them in step.
        /// </summary>
        internal PointPolar m_locationAxisValues;
        internal PointPolar m_pnTargetAxisValues;
        internal int m_iAssignPolarAxisIndex;

        /// <summary>
        /// Constructor for ChartTools annotation this way associated with ViewPolar, needed for example, when programmaticaly creating the graphical structure.
        /// </summary>
        /// <param name="owner">ChartTools view owner.</param>
        /// <param name="axis">ChartTools polar axis owner.</param>
        public AnnotationPolar(ViewPolar owner, AxisPolar axis) : base(owner)
        {
            m_axisPolar = axis;
            if (owner != null)
            {
                // IndexOf gives -1 when the axis is not in the view's list, which is the same
                // value that means "not assigned".
                m_iAssignPolarAxisIndex = owner.m_listAxesPolar.IndexOf(axis);
                // SetCurrentValue keeps any binding on the property while making it agree with the
                // field.
                SetCurrentValue(AssignPolarAxisIndexProperty, m_iAssignPolarAxisIndex);
            }

            // Runs after the axis is set, so the default points are created with this annotation
            // as their owner.
            Initialize();
        }
        /// <summary>
        /// Default constructor
        /// </summary>
        public AnnotationPolar()
        {
            Initialize();
        }
        private void Initialize()
        {
            // Both points are always replaced here, so after construction neither field is null
            // until Dispose.
            CreateDefaultLocationAxisValues();
            CreateDefaultTargetAxisValues();
        }
        /// <summary>
        /// Owned points are disposed only on an explicit dispose, but the references are dropped on
        /// both paths so they are never used afterwards.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_locationAxisValues != null)
                {
                    m_locationAxisValues.Dispose();
                }
                if (m_pnTargetAxisValues != null)
                {
                    m_pnTargetAxisValues.Dispose();
                }
            }
            m_locationAxisValues = null;
            m_pnTargetAxisValues = null;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Gets or sets location axis values. This is a dependency property.
        /// </summary>
        [Description("Gets or sets location axis values. This is a dependency property.")]
        public PointPolar LocationAxisValues
        {
            get
            {
                return (PointPolar)GetValue(LocationAxisValuesProperty);
            }
            set
            {
                SetValue(LocationAxisValuesProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets target axis values. This is a dependency property.
        /// </summary>
        [Description("Gets or sets target axis values. This is a dependency property.")]
        public PointPolar TargetAxisValues
        {
            get
            {
                return (PointPolar)GetValue(TargetAxisValuesProperty);
            }
            set
            {
                SetValue(TargetAxisValuesProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets index of Polar axis assigned to this Annotation. Give -1 when you don't want to assign it yet to any Polar axis. This is a dependency property.
        /// </summary>
        [Description("Gets or sets index of Polar axis assigned to this Annotation. Give -1 when you don't want to assign it yet to any Polar axis. This is a dependency property.")]
        [DefaultValue(0)]
        public int AssignPolarAxisIndex
        {
            get
            {
                return (int)GetValue(AssignPolarAxisIndexProperty);
            }
            set
            {
                SetValue(AssignPolarAxisIndexProperty, value);
            }
        }

        /// <summary>
        /// Returns true early when the chart has no polar view, so the caller still counts the
        /// owner update as applied even though no axis can be resolved.
        /// </summary>
        internal override bool ChangeParentChartNode(IChartNodeInt owner)
        {
            if (m_bIsDisposed)
            {
                return false;
            }
            // The base call must come first because OwnerChart, used below, depends on the owner
            // being set.
            bool result = base.ChangeParentChartNode(owner);
            bool bAxisAssigned = false;
            if (m_Chart.m_viewPolar == null || m_Chart.m_viewPolar.m_listAxesPolar == null)
            {
                return true;
            }

            // Resolves a pending index once the chart is loaded; the index is not range checked
            // here, so an index past the end of the axis list throws.
            if (m_axisPolar == null && ChartExtensions.IsValid(m_Chart, false) && m_iAssignPolarAxisIndex >= 0)
            {
                m_axisPolar = m_Chart.m_viewPolar.m_listAxesPolar[m_iAssignPolarAxisIndex];
                bAxisAssigned = true;
            }

            // When the axis was already held, the stored index is refreshed from its current place
            // in the list, so removing or reordering axes keeps the index accurate; it becomes -1
            // if the axis is gone.
            if (!bAxisAssigned && m_axisPolar != null && ChartExtensions.IsValid(m_Chart, false))
            {
                m_iAssignPolarAxisIndex = m_Chart.m_viewPolar.m_listAxesPolar.IndexOf(m_axisPolar);
            }
            if (m_pnTargetAxisValues != null)
            {
                // The target point is re-parented so its change notifications reach this
                // annotation.
                result |= m_pnTargetAxisValues.ChangeParentChartNode(this);
            }
            return result;
        }

        /// <summary>
        /// Width, height and page are ignored; the polar axis supplies its own render area.
        /// </summary>
        internal override PointFloat ywnjv(double chartWidth, double chartHeight, int pageIndex = 0)
        {
            PointFloat coord;
            if (m_targetCoordSystem == AnnotationTargetCoordinates.AxisValues)
            {
                // Without an axis, a target in axis values has no place on screen, so it falls
                // back to the origin (0, 0).
                if (m_axisPolar == null)
                {
                    coord.X = 0;
                    coord.Y = 0;
                    return coord;
                }
                // The out values come back in the order height then width, matching the argument
                // order AxisValuesToCoord expects.
                m_axisPolar.GetValueToCoordConversionValues(out double height, out double iWidth);
                m_axisPolar.ValueToCoord(m_pnTargetAxisValues.Angle, m_pnTargetAxisValues.Amplitude, height, iWidth, out float dX, out float dY, false);
                coord.X = dX;
                coord.Y = dY;
            }
            else
            {
                coord.X = (float)m_targetScreenCoord.m_dX;
                coord.Y = (float)m_targetScreenCoord.m_dY;
            }
            return coord;
        }

        /// <summary>
        /// Any case that falls through, such as axis values without an assigned axis, yields (0,
        /// 0).
        /// </summary>
        internal override PointFloat ywnjw(double chartWidth, double chartHeight, int pageIndex = 0)
        {
            PointFloat coord;
            coord.X = 0;
            coord.Y = 0;
            if (m_locationCoordSystem == CoordinateSystem.AxisValues && m_axisPolar != null)
            {
                m_axisPolar.GetValueToCoordConversionValues(out double height, out double iWidth);
                m_axisPolar.ValueToCoord(m_locationAxisValues.Angle, m_locationAxisValues.Amplitude, height, iWidth, out float dX, out float dY, false);
                coord.X = dX;
                coord.Y = dY;
            }
            else if (m_locationCoordSystem == CoordinateSystem.ScreenCoordinates)
            {
                coord.X = (float)m_pnLocationScreenCoords.m_dX;
                coord.Y = (float)m_pnLocationScreenCoords.m_dY;
            }
            else if (m_locationCoordSystem == CoordinateSystem.RelativeCoordinatesToTarget)
            {

                // The relative offset is applied to the target's render point, so moving the
                // target carries the location with it. Example: target (200, 150) with offset (30,
                // -20) gives (230, 130).
                PointFloat targetCoord = ywnjv(-1, -1, 0);
                coord.X = targetCoord.X;
                coord.Y = targetCoord.Y;
                coord.X += (float)m_pnLocationRelativeOffset.X;
                coord.Y += (float)m_pnLocationRelativeOffset.Y;
            }
            return coord;
        }

        /// <summary>
        /// The old point is disposed only when a different instance replaces it, so setting the
        /// same instance again keeps it alive.
        /// </summary>
        private void SetLocationAxisValues(PointPolar value)
        {
            if (m_locationAxisValues != null && m_locationAxisValues != value)
            {
                m_locationAxisValues.Dispose();
            }

            m_locationAxisValues = value;
            if (m_locationAxisValues != null)
            {
                m_locationAxisValues.ChangeParentChartNode(this);
            }
            else
            {
                // A null value is never stored; it is replaced with a fresh default point, which
                // also writes that point back to the property.
                CreateDefaultLocationAxisValues();
            }
        }

        private void SetTargetAxisValues(PointPolar value)
        {
            if (m_pnTargetAxisValues != null && m_pnTargetAxisValues != value)
            {
                m_pnTargetAxisValues.Dispose();
            }

            m_pnTargetAxisValues = value;
            if (m_pnTargetAxisValues != null)
            {
                m_pnTargetAxisValues.ChangeParentChartNode(this);
            }
            else
            {
                CreateDefaultTargetAxisValues();
            }
        }

        /// <summary>
        /// Assumes an assigned axis; half the render width is passed to CoordToAxisValues, and
        /// coordinates are truncated to whole pixels.
        /// </summary>
        protected override void SetLocationFromAxisValues(Charting.PointFloat Coords)
        {
            double iWidth = m_axisPolar.m_dGridDiameterMax / 2;
            m_axisPolar.CoordToValue((int)Coords.X, (int)Coords.Y, iWidth, out double dAngle, out double dAmplitude, false);
            // The angle goes into the field directly, so the Amplitude setter sends the one
            // change notification for both values.
            m_locationAxisValues.m_Angle = dAngle;
            m_locationAxisValues.Amplitude = dAmplitude;
        }


        /// <summary>
        /// Returns true only when the resolved axis instance changed, so callers request a redraw
        /// only then. Before the chart is loaded only the index is stored, pending for
        /// UpdateOwner.
        /// </summary>
        private bool AssignPolarAxis(int index)
        {
            if (ChartExtensions.IsValid(m_Chart, false))
            {
                AxisPolar previousAxis = m_axisPolar;
                if (index == -1)
                {
                    m_axisPolar = null;
                }
                else if (index >= 0 && index < (m_Chart.m_viewPolar.m_listAxesPolar).Count)
                {
                    m_axisPolar = ((m_Chart.m_viewPolar.m_listAxesPolar))[index];
                }
                else
                {
                    // Any index other than -1 or a valid list position throws, including other
                    // negative values.
                    throw new System.Exception("Polar AxisIndex is out of range!");
                }

                m_iAssignPolarAxisIndex = index;
                if (m_axisPolar != previousAxis)
                {
                    return true;
                }
            }
            else
            {
                m_iAssignPolarAxisIndex = index;
            }

            return false;
        }
        protected override void MoveValueLocationByUser(float x, float y, Charting.PointFloat pnRenderLocationCoordOnButtonDown)
        {
            if (m_axisPolar != null)
            {
                double iWidth = m_axisPolar.m_dGridDiameterMax / 2;
                // The new position is the render location at button-down plus the mouse movement
                // since then. Example: (100, 80) with a move from (10, 10) to (25, 5) gives (115,
                // 75).
                m_axisPolar.CoordToValue((int)(pnRenderLocationCoordOnButtonDown.X + (x - navfu.X)), (int)(pnRenderLocationCoordOnButtonDown.Y + (y - navfu.Y)), iWidth, out double dAngle, out double dAmplitude, false);
                m_locationAxisValues.m_Angle = dAngle;
                m_locationAxisValues.Amplitude = dAmplitude;
            }
        }

        protected override void AdjustLocationAxisValueByUser(int sweepPageIndex)
        {
            PointFloat offset;
            offset = navfq;

            if (m_axisPolar != null)
            {
                double iWidth = m_axisPolar.m_dGridDiameterMax / 2;
                // The render offset plus the stored location offset is turned back into angle and
                // amplitude.
                m_axisPolar.CoordToValue(m_iMouseXDiffer + (int)offset.X, m_iMouseYDiffer + (int)offset.Y, iWidth, out double dAngle, out double dAmplitude, false);
                m_locationAxisValues.m_Angle = dAngle;
                m_locationAxisValues.Amplitude = dAmplitude;
            }
        }

        protected override void MoveTargetLocationByUser(float x, float y, Charting.PointFloat vButtonDownFromTargetRenderCenter)
        {
            if (m_targetCoordSystem == AnnotationTargetCoordinates.AxisValues)
            {
                if (m_axisPolar != null)
                {
                    double iWidth = m_axisPolar.m_dGridDiameterMax / 2;
                    // Subtracting the grab offset keeps the target under the same point of the
                    // grip instead of jumping to the cursor.
                    m_axisPolar.CoordToValue((int)(x - vButtonDownFromTargetRenderCenter.X), (int)(y - vButtonDownFromTargetRenderCenter.Y), iWidth, out double dAngle, out double dAmplitude, false);
                    m_pnTargetAxisValues.m_Angle = dAngle;
                    m_pnTargetAxisValues.Amplitude = dAmplitude;
                }
            }
            else
            {
                // When the target is not in axis values, the raw mouse point is stored as its
                // screen coordinate.
                m_targetScreenCoord.m_dX = x;
                m_targetScreenCoord.m_dY = y;
            }
        }

        private void CreateDefaultLocationAxisValues()
        {
            // Default point: angle 0, amplitude 10, owned by this annotation.
            m_locationAxisValues = new PointPolar(0, 10, this);
            // SetCurrentValue triggers OnChange_LocationAxisValues, but that returns at once
            // because the field already holds this instance.
            SetCurrentValue(LocationAxisValuesProperty, m_locationAxisValues);
        }

        private void CreateDefaultTargetAxisValues()
        {
            m_pnTargetAxisValues = new PointPolar(0, 10, this);
            SetCurrentValue(TargetAxisValuesProperty, m_pnTargetAxisValues);
        }

        internal override void ywnjx(ref bool cancelRendering)
        {
            if (TargetChangedByUser != null)
            {
                TargetChangedByUserPolarEventArgs args = new TargetChangedByUserPolarEventArgs();
                args.Annotation = this;
                args.Angle = m_pnTargetAxisValues.m_Angle;
                // Handlers may set CancelRendering, and the value is copied back through the ref
                // parameter to the caller.
                args.CancelRendering = cancelRendering;
                args.Radius = m_pnTargetAxisValues.Amplitude;
                TargetChangedByUser(this, args);
                cancelRendering = args.CancelRendering;
            }
        }

        internal override void ywnjy(ref bool cancelRendering)
        {
            if (LocationAxisValuesChangedByUser != null)
            {
                LocationAxisValuesChangedByUserPolarEventArgs args = new LocationAxisValuesChangedByUserPolarEventArgs();
                args.Annotation = this;
                args.Angle = m_locationAxisValues.m_Angle;
                args.CancelRendering = cancelRendering;
                args.Radius = m_locationAxisValues.Amplitude;
                LocationAxisValuesChangedByUser(this, args);
                cancelRendering = args.CancelRendering;
            }
        }

        internal override bool ywnjz()
        {
            return m_sizing == AnnotationRoundSizing.Automatic;
        }

        internal static void OnChange_LocationAxisValues(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var annotation = (AnnotationPolar)dependencyObject;
            var value = (PointPolar)e.NewValue;

            // Reference equality stops re-entry when the field is already set, for example by the
            // default creators.
            if (annotation.m_locationAxisValues == value)
            {
                return;
            }

            annotation.SetLocationAxisValues(value);
            // Passing 0u requests an update with no extra change flags.
            annotation.InvalidateChart(0u);
        }

        internal static void OnChange_TargetAxisValues(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var annotation = (AnnotationPolar)dependencyObject;
            var value = (PointPolar)e.NewValue;

            if (annotation.m_pnTargetAxisValues == value)
            {
                return;
            }

            annotation.SetTargetAxisValues(value);
            annotation.InvalidateChart(0u);
        }

        internal static void OnChange_AssignPolarAxisIndex(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var annotation = (AnnotationPolar)dependencyObject;
            var index = (int)e.NewValue;

            // Before the chart is loaded AssignPolarAxis only returns false, so no update is
            // requested at that point.
            if (annotation.AssignPolarAxis(index))
            {
                annotation.InvalidateChart(0u);
            }

            return;
        }

        /// <summary>
        /// Grabbing a resize nib freezes the auto size into explicit screen size, so the resize
        /// starts from what is shown instead of snapping to the text size.
        /// </summary>
        protected override void HandleUserOverResizeNib()
        {
            base.HandleUserOverResizeNib();
            if (m_sizing == AnnotationRoundSizing.Automatic)
            {
                SizeFloat size = svdgl(-1, -1, 0);
                m_sizeScreenCoords.m_dWidth = size.Width;
                m_sizeScreenCoords.m_dHeight = size.Height;
                m_sizing = AnnotationRoundSizing.ScreenCoordinates;
                // The field is switched before SetCurrentValue, so OnChange_Sizing sees an equal
                // value and does not request another update.
                SetCurrentValue(AnnotationRound.SizingProperty, m_sizing);
            }
        }
    }
}
