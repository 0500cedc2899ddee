/*
 * Holds bar-chart layout settings as WPF dependency properties on a ChartNode. Each property also
 * has an internal mirror field. A call to SetValue makes WPF run the property's static changed
 * callback. That callback compares the new value with the mirror field, stores it there, and calls
 * OnDataChanged(0) so the node can report the change. Internal code can then read the mirror
 * fields instead of calling GetValue. StackSum goes through a coercion step before its callback
 * runs. CreateInstanceCore lets Freezable cloning produce new BarViewOptions instances.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;


namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
    #region Auto generation
    // THIS PART IS CREATED BY TOOL. If you edit this part, you may need to manually create new compatible constructors or XAML serialization schema code. Best is not to edit outside method definitions.
    // #AUTOGENERATION_START

    /// <summary>
    /// Bar view options.
    /// </summary>
    [Serializable]
    [Description("Bar view options.")]
    public class BarViewOptions : ChartNode
    {
        /// <summary>
        /// Creates a node with no owner. CreateInstanceCore relies on this constructor when the
        /// node is cloned.
        /// </summary>
        public BarViewOptions() { }
        /// <summary>
        /// Create a BarViewOptions sharing property values with specified ChartNode.
        /// </summary>
        public BarViewOptions(IChartNode owner) : base(owner) { }
        /// <summary>
        /// Only forwards to the base Dispose, because this class holds no resources of its own.
        /// </summary>
        protected override void Dispose(bool disposing) { base.Dispose(disposing); }

        public override string ToString()
        {
            // ToString always returns an empty string, whatever the property values are.
            string ret = "";
            return ret;
        }

        #region BarViewOptions.Orientation DependencyProperty

        /// <summary>
        /// Gets or sets the orientation of bars (horizontal or vertical). This is a dependency property.
        /// </summary>
        [Description("Gets or sets the orientation of bars (horizontal or vertical). This is a dependency property.")]
        public BarsOrientation Orientation
        {
            // Reads from the dependency property store, not from m_orientation. The two only agree
            // once OnOrientationPropertyChanged has run for the latest value.
            get { return (BarsOrientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        /// <summary>
        /// Registered with Vertical as the default. WPF calls OnOrientationPropertyChanged each
        /// time the effective value changes.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register(
                "Orientation", typeof(BarsOrientation), typeof(BarViewOptions),
                new PropertyMetadata(BarsOrientation.Vertical, OnOrientationPropertyChanged));

        /// <summary>
        /// Starts as Vertical, the same as the registered default. WPF does not run the changed
        /// callback for a default value, so without this initializer the mirror would not match the
        /// property on a new node.
        /// </summary>
        internal BarsOrientation m_orientation = BarsOrientation.Vertical;

        internal static void OnOrientationPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BarViewOptions node = (BarViewOptions)d;
            BarsOrientation value = (BarsOrientation)e.NewValue;
            // Returns early when the mirror already holds the new value, so no extra data-change
            // notification is raised.
            if (node.m_orientation == value) return;

            node.m_orientation = value;

            // Tells the node that its settings changed, so bar layout that depends on them can be
            // recomputed.
            node.OnDataChanged(0);
        }
        #endregion

        #region BarViewOptions.Grouping DependencyProperty

        /// <summary>
        /// Gets or sets grouping of the bars. This is a dependency property.
        /// </summary>
        [Description("Gets or sets grouping of the bars. This is a dependency property.")]
        public BarsGrouping Grouping
        {
            get { return (BarsGrouping)GetValue(GroupingProperty); }
            set { SetValue(GroupingProperty, value); }
        }

        public static readonly DependencyProperty GroupingProperty =
            DependencyProperty.Register(
                "Grouping", typeof(BarsGrouping), typeof(BarViewOptions),
                new PropertyMetadata(BarsGrouping.ByIndex, OnGroupingPropertyChanged));

        /// <summary>
        /// Has no initializer, so it holds the enum's zero value until OnGroupingPropertyChanged
        /// first stores a value.
        /// </summary>
        internal BarsGrouping m_enumGrouping;

        internal static void OnGroupingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BarViewOptions node = (BarViewOptions)d;
            BarsGrouping value = (BarsGrouping)e.NewValue;
            // Same guard as for orientation: an unchanged value skips OnDataChanged.
            if (node.m_enumGrouping == value) return;

            node.m_enumGrouping = value;

            node.OnDataChanged(0);
        }
        #endregion

        #region BarViewOptions.Stacking DependencyProperty

        /// <summary>
        /// Gets or sets stacking of bars of different series, that have same index or X value. This is a dependency property.
        /// </summary>
        [Description("Gets or sets stacking of bars of different series, that have same index or X value. This is a dependency property.")]
        public BarsStacking Stacking
        {
            get { return (BarsStacking)GetValue(StackingProperty); }
            set { SetValue(StackingProperty, value); }
        }

        public static readonly DependencyProperty StackingProperty =
            DependencyProperty.Register(
                "Stacking", typeof(BarsStacking), typeof(BarViewOptions),
                new PropertyMetadata(BarsStacking.None, OnStackingPropertyChanged));

        /// <summary>
        /// Has no initializer, so it holds the enum's zero value until OnStackingPropertyChanged
        /// first runs.
        /// </summary>
        internal BarsStacking m_enumStacking;

        internal static void OnStackingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BarViewOptions node = (BarViewOptions)d;
            BarsStacking value = (BarsStacking)e.NewValue;
            if (node.m_enumStacking == value) return;

            node.m_enumStacking = value;

            node.OnDataChanged(0);
        }
        #endregion

        #region BarViewOptions.StackSum DependencyProperty

        /// <summary>
        /// Gets or sets stack sum. This is a dependency property.
        /// </summary>
        [Description("Gets or sets stack sum. This is a dependency property.")]
        public double StackSum
        {
            get { return (double)GetValue(StackSumProperty); }
            set { SetValue(StackSumProperty, value); }
        }

        /// <summary>
        /// Registered through ChartNode.RegisterProperty with a description text, a default of
        /// 100.0, the change callback and a coercion callback. WPF runs the coercion first, so the
        /// changed callback only ever sees the coerced value.
        /// </summary>
        public static readonly DependencyProperty StackSumProperty =
            ChartNode.RegisterProperty<double, BarViewOptions>(
                "Gets or sets stack sum.", 100.0, OnStackSumPropertyChanged, CoercePropertyStackSum, null);

        /// <summary>
        /// Starts at 100.0, matching the registered default.
        /// </summary>
        internal double m_dStackSum = 100.0;

        internal static void OnStackSumPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BarViewOptions node = (BarViewOptions)d;
            double value = (double)e.NewValue;
            // Uses exact double equality. Any different value, however small the difference,
            // causes a notification.
            if (node.m_dStackSum == value) return;

            node.m_dStackSum = value;

            node.OnDataChanged(0);
        }
        /// <summary>
        /// Raises negative values to zero and leaves other values unchanged. For example, -5
        /// becomes 0.0 and 40 stays 40. NaN is not less than zero, so it passes through unchanged.
        /// </summary>
        internal static object CoercePropertyStackSum(DependencyObject d, object basevalue) { double val = (double)basevalue; if (val < 0.0) val = 0.0; return val; }
        #endregion

        #region BarViewOptions.BarSpacing DependencyProperty

        /// <summary>
        /// Gets or sets space between bars in same group, in pixels. This is a dependency property.
        /// </summary>
        [Description("Gets or sets space between bars in same group, in pixels. This is a dependency property.")]
        public int BarSpacing
        {
            // BarSpacing has no coercion callback, so any int, including a negative one, reaches
            // the mirror field as given.
            get { return (int)GetValue(BarSpacingProperty); }
            set { SetValue(BarSpacingProperty, value); }
        }

        public static readonly DependencyProperty BarSpacingProperty =
            DependencyProperty.Register(
                "BarSpacing", typeof(int), typeof(BarViewOptions),
                new PropertyMetadata(0, OnBarSpacingPropertyChanged));

        /// <summary>
        /// Has no initializer, so it starts at 0, the same as the registered default.
        /// </summary>
        internal int m_iBarSpacing;

        internal static void OnBarSpacingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BarViewOptions node = (BarViewOptions)d;
            int value = (int)e.NewValue;
            if (node.m_iBarSpacing == value) return;

            node.m_iBarSpacing = value;

            node.OnDataChanged(0);
        }
        #endregion

        #region BarViewOptions.IndexGroupingFitSideMargins DependencyProperty

        /// <summary>
        /// Gets or sets distance from bar edge to graph edge in pixels. This is a dependency property.
        /// </summary>
        [Description("Gets or sets distance from bar edge to graph edge in pixels. This is a dependency property.")]
        public int IndexGroupingFitSideMargins
        {
            get { return (int)GetValue(IndexGroupingFitSideMarginsProperty); }
            set { SetValue(IndexGroupingFitSideMarginsProperty, value); }
        }

        /// <summary>
        /// Registered with a default of 10 pixels. The callback name differs from the property
        /// name, but this registration is what links the two.
        /// </summary>
        public static readonly DependencyProperty IndexGroupingFitSideMarginsProperty =
            DependencyProperty.Register(
                "IndexGroupingFitSideMargins", typeof(int), typeof(BarViewOptions),
                new PropertyMetadata(10, OnIndexGroupFitSideMarginsPropertyChanged));

        /// <summary>
        /// Starts at 10, matching the registered default, so the mirror agrees with the property
        /// before any change.
        /// </summary>
        internal int m_iIndexGroupFitSideMargins = 10;

        /// <summary>
        /// Follows the same pattern as the other callbacks: cast the sender, compare with the
        /// mirror, store, then notify.
        /// </summary>
        internal static void OnIndexGroupFitSideMarginsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BarViewOptions node = (BarViewOptions)d;
            int value = (int)e.NewValue;
            if (node.m_iIndexGroupFitSideMargins == value) return;

            node.m_iIndexGroupFitSideMargins = value;

            node.OnDataChanged(0);
        }
        #endregion

        #region BarViewOptions.IndexGroupingFitGroupDistance DependencyProperty

        /// <summary>
        /// Gets or sets distance from bar group to bar group in pixels. This is a dependency property.
        /// </summary>
        [Description("Gets or sets distance from bar group to bar group in pixels. This is a dependency property.")]
        public int IndexGroupingFitGroupDistance
        {
            get { return (int)GetValue(IndexGroupingFitGroupDistanceProperty); }
            set { SetValue(IndexGroupingFitGroupDistanceProperty, value); }
        }

        public static readonly DependencyProperty IndexGroupingFitGroupDistanceProperty =
            DependencyProperty.Register(
                "IndexGroupingFitGroupDistance", typeof(int), typeof(BarViewOptions),
                new PropertyMetadata(10, OnIndexGroupingFitGroupDistancePropertyChanged));

        /// <summary>
        /// Starts at 10, matching the registered default of 10 pixels.
        /// </summary>
        internal int m_iIndexGroupingFitGroupDistance = 10;

        internal static void OnIndexGroupingFitGroupDistancePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BarViewOptions node = (BarViewOptions)d;
            int value = (int)e.NewValue;
            if (node.m_iIndexGroupingFitGroupDistance == value) return;

            node.m_iIndexGroupingFitGroupDistance = value;

            node.OnDataChanged(0);
        }
        #endregion

        #region BarViewOptions.KeepBaseLevelAtAxisMinimum DependencyProperty

        /// <summary>
        /// Keep base level in axis minimum.
        /// </summary>
        [Description("Keep base level in axis minimum.")]
        public bool KeepBaseLevelAtAxisMinimum
        {
            get { return (bool)GetValue(KeepBaseLevelAtAxisMinimumProperty); }
            set { SetValue(KeepBaseLevelAtAxisMinimumProperty, value); }
        }

        public static readonly DependencyProperty KeepBaseLevelAtAxisMinimumProperty =
            DependencyProperty.Register(
                "KeepBaseLevelAtAxisMinimum", typeof(bool), typeof(BarViewOptions),
                new PropertyMetadata(false, OnBaseLevelKeepAxisAtMinimumPropertyChanged));

        /// <summary>
        /// Has no initializer, so it starts as false, which is also the registered default.
        /// </summary>
        internal bool m_bBaseLevelKeepAxisAtMinimum;

        internal static void OnBaseLevelKeepAxisAtMinimumPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BarViewOptions node = (BarViewOptions)d; bool value = (bool)e.NewValue;
            // Three statements share this line: the equality guard, the store into the mirror
            // field, and the OnDataChanged notification.
            if (node.m_bBaseLevelKeepAxisAtMinimum == value) return; node.m_bBaseLevelKeepAxisAtMinimum = value; node.OnDataChanged(0);
        }
        #endregion

        /// <summary>
        /// Freezable calls this when cloning. It creates a fresh instance, then copies the property
        /// values onto it.
        /// </summary>
        protected override Freezable CreateInstanceCore() { return new BarViewOptions(); }
    }

    // #AUTOGENERATION_END
    #endregion
}
