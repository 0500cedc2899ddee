/*
 * Holds the bar layout settings of an XY view as WPF dependency properties on a Freezable
 * ChartNode. Each public property only reads and writes its dependency property. When the value
 * changes, a static callback copies it into a matching internal field and asks the chart to redraw
 * with InvalidateChart(0). StackSum first passes through a coercion step that floors it at zero,
 * so the callback and the field only see the clamped number.
 */
using ElvaRo.WPF.BindableCharting.TypeConverters;
using System.ComponentModel;
using System.Windows;

namespace ElvaRo.WPF.BindableCharting.Views.ViewXY
{
    [System.Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [System.ComponentModel.Description("Bar view options.")]
    public class BarViewOptions: ChartNode
    {
        /// <summary>
        /// Internal mirrors of the dependency properties below, kept in step by the changed
        /// callbacks. Orientation, StackSum, BarSpacing, the two fit distances and the base-level
        /// flag start equal to their registered defaults (Vertical, 100, 0, 10, 10, false).
        /// Grouping and Stacking start at their enum's zero value.
        /// </summary>
        internal BarsGrouping m_enumGrouping;
        internal BarsOrientation m_orientation = BarsOrientation.Vertical;
        internal BarsStacking m_enumStacking;
        /// <summary>
        /// Mirror of StackSum. After any change it holds the coerced value, so it is never below
        /// zero once set through the property.
        /// </summary>
        internal double m_dStackSum = 100;
        internal int m_iBarSpacing;
        internal bool m_bBaseLevelKeepAxisAtMinimum;
        internal int m_iIndexGroupFitSideMargins = 10;
        internal int m_iIndexGroupingFitGroupDistance = 10;

        /// <summary>
        /// Parameterless constructor that CreateInstanceCore uses for Freezable clones. It passes
        /// no owner to ChartNode.
        /// </summary>
        public BarViewOptions() { }

        public BarViewOptions(IChartNode owner) : base(owner) { }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Returns an empty string, so anything that shows this object through ToString displays no
        /// text.
        /// </summary>
        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Changed callback for Orientation. It casts the sender and the new value, returns early
        /// when the mirror field already holds that value so no redraw is requested, and otherwise
        /// stores the value and calls InvalidateChart(0). The enum cast holds because the property
        /// is registered with that type. The callbacks below follow the same steps.
        /// </summary>
        internal static void OrientationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var barViewOptions = (BarViewOptions)d;
            var enumValue = (BarsOrientation)e.NewValue;

            if (barViewOptions.m_orientation == enumValue)
                return;

            barViewOptions.m_orientation = enumValue;
            barViewOptions.InvalidateChart(0);
        }

        /// <summary>
        /// Same pattern for Grouping, writing m_enumGrouping.
        /// </summary>
        internal static void GroupingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var barViewOptions = (BarViewOptions)d;
            var enumValue = (BarsGrouping)e.NewValue;

            if (barViewOptions.m_enumGrouping == enumValue)
                return;

            barViewOptions.m_enumGrouping = enumValue;
            barViewOptions.InvalidateChart(0);
        }

        /// <summary>
        /// Same pattern for Stacking, writing m_enumStacking.
        /// </summary>
        internal static void StackingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var barViewOptions = (BarViewOptions)d;
            var enumValue = (BarsStacking)e.NewValue;

            if (barViewOptions.m_enumStacking == enumValue)
                return;

            barViewOptions.m_enumStacking = enumValue;
            barViewOptions.InvalidateChart(0);
        }

        /// <summary>
        /// Receives the value after CoerceStackSum, so a negative set arrives here as 0. A NaN
        /// passes coercion unchanged and never compares equal, so it is stored and triggers a
        /// redraw.
        /// </summary>
        internal static void StackSumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var barViewOptions = (BarViewOptions)d;
            var newValue = (double)e.NewValue;

            if (barViewOptions.m_dStackSum == newValue)
                return;

            barViewOptions.m_dStackSum = newValue;
            barViewOptions.InvalidateChart(0);
        }

        /// <summary>
        /// No coercion applies to BarSpacing, so any int, negative included, is stored as given.
        /// </summary>
        internal static void BarSpacingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var barViewOptions = (BarViewOptions)d;
            var newValue = (int)e.NewValue;

            if (barViewOptions.m_iBarSpacing == newValue)
                return;

            barViewOptions.m_iBarSpacing = newValue;
            barViewOptions.InvalidateChart(0);
        }

        /// <summary>
        /// The mirror written here is m_bBaseLevelKeepAxisAtMinimum, whose word order differs from
        /// the property name.
        /// </summary>
        internal static void KeepBaseLevelAtAxisMinimumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var barViewOptions = (BarViewOptions)d;
            var newValue = (bool)e.NewValue;

            if (barViewOptions.m_bBaseLevelKeepAxisAtMinimum == newValue)
                return;

            barViewOptions.m_bBaseLevelKeepAxisAtMinimum = newValue;
            barViewOptions.InvalidateChart(0);
        }

        /// <summary>
        /// Same pattern for the side margin, with no coercion. The registered default is 10.
        /// </summary>
        internal static void IndexGroupingFitSideMarginsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var barViewOptions = (BarViewOptions)d;
            var newValue = (int)e.NewValue;

            if (barViewOptions.m_iIndexGroupFitSideMargins == newValue)
                return;

            barViewOptions.m_iIndexGroupFitSideMargins = newValue;
            barViewOptions.InvalidateChart(0);
        }

        /// <summary>
        /// Same pattern for the distance between groups, with no coercion. The registered default
        /// is 10.
        /// </summary>
        internal static void IndexGroupingFitGroupDistanceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var barViewOptions = (BarViewOptions)d;
            var newValue = (int)e.NewValue;

            if (barViewOptions.m_iIndexGroupingFitGroupDistance == newValue)
                return;

            barViewOptions.m_iIndexGroupingFitGroupDistance = newValue;
            barViewOptions.InvalidateChart(0);
        }

        /// <summary>
        /// Coerce callback for StackSum. It clamps negatives to zero and returns other values
        /// unchanged: -25 becomes 0, 0 stays 0 and 150 stays 150. WPF runs it before
        /// StackSumChanged, so both the effective property value and m_dStackSum get the clamped
        /// number.
        /// </summary>
        internal static object CoerceStackSum(DependencyObject d, object value)
        {
            double val = (double)value;
            if (val < 0d)
                val = 0d;

            return val;
        }

        #region Properties
        /// <summary>
        /// These CLR wrappers only call GetValue and SetValue. Bindings, styles and animations set
        /// the dependency property directly, so any logic added to a setter would be skipped for
        /// them, while the changed callbacks still run.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the orientation of bars (horizontal or vertical). This is a dependency property.")]
        public BarsOrientation Orientation
        {
            get { return (BarsOrientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        [System.ComponentModel.Description("Gets or sets grouping of the bars. This is a dependency property.")]
        public BarsGrouping Grouping
        {
            get { return (BarsGrouping)GetValue(GroupingProperty); }
            set { SetValue(GroupingProperty, value); }
        }

        [System.ComponentModel.Description("Gets or sets stacking of bars of different series, that have same index or X value. This is a dependency property.")]
        public BarsStacking Stacking
        {
            get { return (BarsStacking)GetValue(StackingProperty); }
            set { SetValue(StackingProperty, value); }
        }

        /// <summary>
        /// Setting a negative StackSum reads back as 0 because of CoerceStackSum.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets stack sum. This is a dependency property.")]
        public double StackSum
        {
            get { return (double)GetValue(StackSumProperty); }
            set { SetValue(StackSumProperty, value); }
        }

        [System.ComponentModel.Description("Gets or sets space between bars in same group, in pixels. This is a dependency property.")]
        public int BarSpacing
        {
            get { return (int)GetValue(BarSpacingProperty); }
            set { SetValue(BarSpacingProperty, value); }
        }

        [System.ComponentModel.Description("Gets or sets distance from bar edge to graph edge in pixels. This is a dependency property.")]
        public int IndexGroupingFitSideMargins
        {
            get { return (int)GetValue(IndexGroupingFitSideMarginsProperty); }
            set { SetValue(IndexGroupingFitSideMarginsProperty, value); }
        }

        [System.ComponentModel.Description("Gets or sets distance from bar group to bar group in pixels. This is a dependency property.")]
        public int IndexGroupingFitGroupDistance
        {
            get { return (int)GetValue(IndexGroupingFitGroupDistanceProperty); }
            set { SetValue(IndexGroupingFitGroupDistanceProperty, value); }
        }

        [System.ComponentModel.Description("Keep base level in axis minimum.")]
        public bool KeepBaseLevelAtAxisMinimum
        {
            get { return (bool)GetValue(KeepBaseLevelAtAxisMinimumProperty); }
            set { SetValue(KeepBaseLevelAtAxisMinimumProperty, value); }
        }
        #endregion

        #region Freeze

        /// <summary>
        /// Freezable needs this override to return a new instance of the concrete type when cloning
        /// or freezing. It uses the parameterless constructor.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new BarViewOptions();
        }
        #endregion

        #region Dependency properties
        /// <summary>
        /// Each registration names its changed callback. The metadata default is what GetValue
        /// returns before any value is set.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(BarsOrientation), typeof(BarViewOptions), new PropertyMetadata(BarsOrientation.Vertical, OrientationChanged));

        public static readonly DependencyProperty GroupingProperty = DependencyProperty.Register("Grouping", typeof(BarsGrouping), typeof(BarViewOptions), new PropertyMetadata(BarsGrouping.ByIndex, GroupingChanged));

        public static readonly DependencyProperty StackingProperty = DependencyProperty.Register("Stacking", typeof(BarsStacking), typeof(BarViewOptions), new PropertyMetadata(BarsStacking.None, StackingChanged));

        /// <summary>
        /// Registered through the RegisterDependencyProperty helper with a default of 100 and
        /// CoerceStackSum as its coerce callback.
        /// </summary>
        public static readonly DependencyProperty StackSumProperty = RegisterDependencyProperty<double, BarViewOptions>("StackSum", 100d, StackSumChanged, CoerceStackSum);

        /// <summary>
        /// BarSpacing defaults to 0, matching the uninitialised m_iBarSpacing.
        /// </summary>
        public static readonly DependencyProperty BarSpacingProperty = DependencyProperty.Register("BarSpacing", typeof(int), typeof(BarViewOptions), new PropertyMetadata(0, BarSpacingChanged));

        public static readonly DependencyProperty IndexGroupingFitSideMarginsProperty = DependencyProperty.Register("IndexGroupingFitSideMargins", typeof(int), typeof(BarViewOptions), new PropertyMetadata(10, IndexGroupingFitSideMarginsChanged));

        public static readonly DependencyProperty IndexGroupingFitGroupDistanceProperty = DependencyProperty.Register("IndexGroupingFitGroupDistance", typeof(int), typeof(BarViewOptions), new PropertyMetadata(10, IndexGroupingFitGroupDistanceChanged));

        public static readonly DependencyProperty KeepBaseLevelAtAxisMinimumProperty = DependencyProperty.Register("KeepBaseLevelAtAxisMinimum", typeof(bool), typeof(BarViewOptions), new PropertyMetadata(false, KeepBaseLevelAtAxisMinimumChanged));
        #endregion
    }
}
