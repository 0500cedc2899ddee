namespace ElvaRo.WPF.ChartingMVVM.Views.View3D
{
    using global::System;
    using global::System.ComponentModel;
    using global::System.Windows;

    /// <summary>
    /// 3D bar view options.
    /// </summary>
    [SerializableAttribute]
    [Description("3D Bar view options.")]
    public class BarViewOptions3D : ChartNode
    {
        /// <summary>
        /// The spacing, grouping, stack sum, distance and margin fields mirror their dependency
        /// properties and start at the same defaults (0, Manhattan, 100, 5, 10). The changed
        /// callbacks compare against these fields. A default that differed would leave field and
        /// property out of step until the value is first changed.
        /// </summary>
        internal double m_dBarSpacing;
        /// <summary>
        /// The bar-series counts and totals are not tied to any property in this class.
        /// ClonePrivates copies them by hand.
        /// </summary>
        internal int m_iBarSeriesVisibleCount;
        internal int m_iBarSeriesMaxValueCount;
        internal double m_dBarSeriesTotalWidth;
        internal double m_dBarSeriesTotalBarCount;
        internal double m_dBarSeriesTotalBarGapCount;
        internal BarViewGrouping3D m_enumViewGrouping = BarViewGrouping3D.Manhattan;
        /// <summary>
        /// Matches the StackSumProperty default of 100. The coerce callback keeps the property, and
        /// so this field, from going negative.
        /// </summary>
        internal double m_dStackSum = 100;
        /// <summary>
        /// Default space between fitted groups, in world values, matching the property default of
        /// 5.
        /// </summary>
        internal double m_dIndexGroupingFitGroupDistance = 5;
        /// <summary>
        /// Default space between the edge and the nearest fitted group, in world values, matching
        /// the property default of 10.
        /// </summary>
        internal double m_dIndexGroupingFitGroupSideMargins = 10;
        
        #region Public constructors
        /// <summary>
        /// Constructor.
        /// </summary>
        public BarViewOptions3D()
        {
        }
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner">
        /// Owner object.
        /// </param>
        public BarViewOptions3D(IChartNode owner) :
            base(owner)
        {
        }
        #endregion Public constructors

        #region Protected dispose
        /// <summary>
        /// Called by Component.Dispose() to release resources.
        /// </summary>
        /// <param name="disposing">
        /// True when called from IDispose.Dispose, False when from finalizer.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        #endregion Protected dispose

        #region Public methods
        /// <summary>
        /// Returns string that describes current setting values.
        /// </summary>
        /// <returns>
        /// String with current setting values.
        /// </returns>
        [Description("Returns string that describes current setting values.")]
        public override string ToString()
        {
            return "";
        }

        #endregion Public methods

        #region Private methods
        /// <summary>
        /// Called when bar view grouping property changed.
        /// </summary>
        /// <param name="sender">
        /// The Sender Object</param>
        /// <param name="e">
        /// DependencyPropertyChangedEventArgs</param>
        internal static void BarViewGroupingChanged(
            DependencyObject sender,
            DependencyPropertyChangedEventArgs e)
        {
            BarViewOptions3D optThis = (BarViewOptions3D)sender;
            BarViewGrouping3D enumNewValue = (BarViewGrouping3D)e.NewValue;
            // Each change handler returns early on an equal value, so repeated sets of the same
            // value cause no redraw. Otherwise it updates its mirror field and then asks the
            // parent to redraw.
            if (optThis.m_enumViewGrouping == enumNewValue)
            {
                return;
            }
            optThis.m_enumViewGrouping = enumNewValue;
            optThis.InvalidateChart(0u, null);
        }

        /// <summary>
        /// Called when stack sum property changed.
        /// </summary>
        /// <param name="sender">
        /// The Sender Object</param>
        /// <param name="e">
        /// DependencyPropertyChangedEventArgs</param>
        internal static void StackSumChanged(
            DependencyObject sender,
            DependencyPropertyChangedEventArgs e)
        {
            BarViewOptions3D optThis = (BarViewOptions3D)sender;
            // The value arrives here already coerced, so m_dStackSum is never negative when it is
            // set through the property.
            double dNewValue = (double)e.NewValue;
            if (optThis.m_dStackSum == dNewValue)
            {
                return;
            }
            optThis.m_dStackSum = dNewValue;
            optThis.InvalidateChart(0u, null);
        }
        /// <summary>
        /// Called when bar spacing property changed.
        /// </summary>
        /// <param name="sender">
        /// The Sender Object</param>
        /// <param name="e">
        /// DependencyPropertyChangedEventArgs</param>
        internal static void BarSpacingChanged(
            DependencyObject sender,
            DependencyPropertyChangedEventArgs e)
        {
            BarViewOptions3D optThis = (BarViewOptions3D)sender;
            double dNewValue = (double)e.NewValue;
            if (optThis.m_dBarSpacing == dNewValue)
            {
                return;
            }
            optThis.m_dBarSpacing = dNewValue;
            optThis.InvalidateChart(0u, null);

        }

        /// <summary>
        /// Called when index grouping FitGroup distance property changed.
        /// </summary>
        /// <param name="sender">
        /// The Sender Object</param>
        /// <param name="e">
        /// DependencyPropertyChangedEventArgs</param>
        internal static void IndexGroupingFitGroupDistanceChanged(
            DependencyObject sender,
            DependencyPropertyChangedEventArgs e)
        {
            BarViewOptions3D optThis = (BarViewOptions3D)sender;
            // Distance and margins are not coerced, so any double, including a negative one, is
            // stored as given.
            double dNewValue = (double)e.NewValue;
            if (optThis.m_dIndexGroupingFitGroupDistance == dNewValue)
            {
                return;
            }
            optThis.m_dIndexGroupingFitGroupDistance = dNewValue;
            optThis.InvalidateChart(0u, null);
        }

        /// <summary>
        /// Called when index grouping FitGroup side margins property changed.
        /// </summary>
        /// <param name="sender">
        /// The Sender Object</param>
        /// <param name="e">
        /// DependencyPropertyChangedEventArgs</param>
        internal static void IndexGroupingFitGroupSideMarginsChanged(
            DependencyObject sender,
            DependencyPropertyChangedEventArgs e)
        {
            BarViewOptions3D optThis = (BarViewOptions3D)sender;
            double dNewValue = (double)e.NewValue;
            if (optThis.m_dIndexGroupingFitGroupSideMargins == dNewValue)
            {
                return;
            }
            optThis.m_dIndexGroupingFitGroupSideMargins = dNewValue;
            optThis.InvalidateChart(0u, null);
        }

        /// <summary>
        /// Coerce value method for StackSum.
        /// </summary>
        /// <param name="element">
        /// The Element</param>
        /// <param name="value">
        /// value</param>
        /// <returns>
        /// Object result.
        /// </returns>
        internal static object CoerceStackSum(DependencyObject element, object value)
        {
            // Negative sums clamp to zero. For example, -20 becomes 0 and 150 stays 150. NaN is
            // not below zero, so it passes through unchanged.
            double temp = (double)value;
            if (temp < 0.0)
                temp = 0.0;
            return temp;
        }

        #endregion Private methods

        #region Freezable impl
        /// <summary>
        /// Static property that defines ViewGrouping property.
        /// </summary>
        public static readonly DependencyProperty ViewGroupingProperty = DependencyProperty.Register(
            "ViewGrouping", 
            typeof(BarViewGrouping3D), 
            typeof(BarViewOptions3D), 
            new PropertyMetadata(BarViewGrouping3D.Manhattan, BarViewGroupingChanged));
        /// <summary>
        /// Gets or sets grouping series to view.
        /// This is a dependency property.
        /// </summary>
        /// <seealso cref="ViewGroupingProperty"/>
        [Description("Gets or sets grouping series to view. This is a dependency property.")]
        public BarViewGrouping3D ViewGrouping
        {
            get
            {
                return (BarViewGrouping3D)(GetValue(ViewGroupingProperty));
            }
            set
            {
                SetValue(ViewGroupingProperty, value);
            }
        }

        /// <summary>
        /// Static property that defines StackSum property.
        /// </summary>
        public static readonly DependencyProperty StackSumProperty = ChartNode.RegisterDependencyProperty<double, BarViewOptions3D>(
            "StackSum",
            100.0,
            new PropertyChangedCallback(StackSumChanged),
            CoerceStackSum,
            null);
        /// <summary>
        /// Gets or sets stack sum.
        /// This is a dependency property.
        /// </summary>
        /// <seealso cref="StackSumProperty"/>
        [Description("Gets or sets stack sum. This is a dependency property.")]
        public double StackSum
        {
            get
            {
                return (double)(GetValue(StackSumProperty));
            }
            set
            {
                SetValue(StackSumProperty, value);
            }
        }

        /// <summary>
        /// Static property that defines BarSpacing property.
        /// </summary>
        public static readonly DependencyProperty BarSpacingProperty = DependencyProperty.Register(
            "BarSpacing", 
            typeof(double), 
            typeof(BarViewOptions3D), 
            new PropertyMetadata(0.0, BarSpacingChanged));
        /// <summary>
        /// Gets or sets space between bars in same group as world values.
        /// This is a dependency property.
        /// </summary>
        /// <seealso cref="BarSpacingProperty"/>
        [Description("Gets or sets space between bars in same group as world values. This is a dependency property.")]
        public double BarSpacing
        {
            get
            {
                return (double)(GetValue(BarSpacingProperty));
            }
            set
            {
                SetValue(BarSpacingProperty, value);
            }
        }

        /// <summary>
        /// Static property that defines IndexGroupingFitGroupDistance property.
        /// </summary>
        public static readonly DependencyProperty IndexGroupingFitGroupDistanceProperty = DependencyProperty.Register(
            "IndexGroupingFitGroupDistance", 
            typeof(double), 
            typeof(BarViewOptions3D), 
            new PropertyMetadata(5.0, IndexGroupingFitGroupDistanceChanged));
        /// <summary>
        /// Gets or sets space between bar groups as world values, when grouping is fitted.
        /// This is a dependency property.
        /// </summary>
        /// <seealso cref="IndexGroupingFitGroupDistanceProperty"/>
        [Description("Gets or sets space between bar groups as world values, when grouping is fitted. This is a dependency property.")]
        public double IndexGroupingFitGroupDistance
        {
            get
            {
                return (double)(GetValue(IndexGroupingFitGroupDistanceProperty));
            }
            set
            {
                SetValue(IndexGroupingFitGroupDistanceProperty, value);
            }
        }

        /// <summary>
        /// Static property that defines IndexGroupingFitGroupSideMargins property.
        /// </summary>
        public static readonly DependencyProperty IndexGroupingFitGroupSideMarginsProperty = DependencyProperty.Register(
            "IndexGroupingFitGroupSideMargins",
            typeof(double), 
            typeof(BarViewOptions3D), 
            new PropertyMetadata(10.0, IndexGroupingFitGroupSideMarginsChanged));
        /// <summary>
        /// Gets or sets space between edge and nearest groups as world values,
        /// when grouping is fitted.
        /// This is a dependency property.
        /// </summary>
        /// <seealso cref="IndexGroupingFitGroupSideMarginsProperty"/>
        [Description("Gets or sets space between edge and nearest groups as world values, when grouping is fitted. This is a dependency property.")]
        public double IndexGroupingFitGroupSideMargins
        {
            get
            {
                return (double)(GetValue(IndexGroupingFitGroupSideMarginsProperty));
            }
            set
            {
                SetValue(IndexGroupingFitGroupSideMarginsProperty, value);
            }
        }

        /// <summary>
        /// Describes how to create a new instance of BarViewOptions3D.
        /// </summary>
        /// <returns>
        /// A new instance of BarViewOptions3D.
        /// </returns>
        protected override Freezable CreateInstanceCore()
        {
            // Returns a bare instance. The bar-series working fields come from ClonePrivates.
            return new BarViewOptions3D();
        }

        /// <summary>
        /// Describes how to clone private fields of BarViewOptions3D.
        /// </summary>
        /// <param name="sourceFreezable">
        /// A source object.
        /// </param>
        protected override void ClonePrivates(Freezable sourceFreezable)
        {
            // Base fields are copied first, and the bar-series totals are then applied on top.
            base.ClonePrivates(sourceFreezable);
            BarViewOptions3D srcOpt = sourceFreezable as BarViewOptions3D;
            // The bar-series counts and totals have no dependency properties, so Freezable cloning
            // of property values does not carry them. They are copied here. The property mirrors,
            // such as m_dBarSpacing, are not copied in this method.
            this.m_iBarSeriesVisibleCount = srcOpt.m_iBarSeriesVisibleCount;
            this.m_iBarSeriesMaxValueCount = srcOpt.m_iBarSeriesMaxValueCount;
            this.m_dBarSeriesTotalWidth = srcOpt.m_dBarSeriesTotalWidth;
            this.m_dBarSeriesTotalBarCount = srcOpt.m_dBarSeriesTotalBarCount;
            this.m_dBarSeriesTotalBarGapCount = srcOpt.m_dBarSeriesTotalBarGapCount;
        }

        #endregion Freezable impl
    }
}
