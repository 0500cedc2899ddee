using System;
using System.Collections.Generic;
using System.Windows;
using System.ComponentModel;

#region# ElvaRo.WPF namespace
namespace ElvaRo.WPF.BindableCharting.Views.View3D
{
    /// <summary>
    /// Options for 3D view configuration.
    /// </summary>
    [Serializable]
    [TypeConverter( typeof( TypeConverters.GeneralTypeConverter ) )]
    [Description( "3D Bar view options." )]
    public class BarViewOptions3D : ChartNode
    {
        #region# Dependency properties

        #region# ViewGrouping
        /// <summary>
        /// Grouping series to view on chart.
        /// The identifier for the <see cref="ViewGrouping"> dependency property <./see>.
        /// <para><b>Metadata:</b>
        /// <list type="bullet">
        /// <item><description><b>Value type:</b> <see cref="BarViewGrouping3D"/>.</description></item>
        /// <item><description><b>Default value:</b> BarViewGrouping3D.Manhattan.</description></item>
        /// <item><description><b>Inherits:</b> no.</description></item>
        /// <item><description><b>Layout System:</b> no effect.</description></item>
        /// <item><description><b>Invalidates:</b> chart graphics.</description></item>
        /// </list>
        /// </para>
        /// </summary>
        static public readonly DependencyProperty   ViewGroupingProperty = DependencyProperty.Register( "ViewGrouping", typeof( BarViewGrouping3D ), typeof( BarViewOptions3D ),
                                                                                                        new PropertyMetadata(BarViewGrouping3D.Manhattan, ViewGroupingChanged));
        /// <summary>
        /// This is the cached copy of ViewGrouping, updated only by ViewGroupingChanged. Its
        /// initial value must match the registered default, because the callback does not run while
        /// the default is in effect.
        /// </summary>
        internal BarViewGrouping3D                  m_enumViewGrouping = BarViewGrouping3D.Manhattan;

        /// <summary>
        /// Called when #ViewGroupingProperty changes.
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        /// <references />
        internal static void ViewGroupingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // All change callbacks here follow one pattern. They compare against the cached field
            // and call InvalidateChart only on a real change.
            var obj = (BarViewOptions3D)d;
            BarViewGrouping3D value = (BarViewGrouping3D)e.NewValue;
            if (obj.m_enumViewGrouping == value)
                return;

            // Call the custom property changed logic.
            obj.m_enumViewGrouping = value;

            // Flag chart to be updated.
            ( (BarViewOptions3D)d ).InvalidateChart();
        }
        #endregion

        #region# StackSum
        /// <summary>
        /// Stack sum of the stacking charts.
        /// The identifier for the <see cref="StackSum"> dependency property <./see>.
        /// <para><b>Metadata:</b>
        /// <list type="bullet">
        /// <item><description><b>Value type:</b> <see cref="double"/>.</description></item>
        /// <item><description><b>Default value:</b> 100.</description></item>
        /// <item><description><b>Inherits:</b> no.</description></item>
        /// <item><description><b>Layout System:</b> no effect.</description></item>
        /// <item><description><b>Invalidates:</b> chart graphics.</description></item>
        /// </list>
        /// </para>
        /// </summary>
        static public readonly DependencyProperty   StackSumProperty = RegisterDependencyProperty<double, BarViewOptions3D>( "StackSum", 100,
                                                                                                                             StackSumChanged, CoerceStackSum );
        /// <summary>
        /// This is the cached copy of StackSum, matching the registered default of 100. WPF passes
        /// the coerced value to the callback, so this never holds a negative number.
        /// </summary>
        internal double                             m_dStackSum = 100;

        /// <summary>
        /// Called when #StackSumProperty changes.
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        /// <references />
        internal static void StackSumChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            var obj = (BarViewOptions3D)d;
            double value = (double)e.NewValue;
            // When a negative value is coerced to 0 and the field is already 0, nothing is
            // invalidated.
            if (obj.m_dStackSum == value)
                return;

            // Call the custom property changed logic.
            obj.m_dStackSum = (double)e.NewValue;

            // Flag chart to be updated.
            obj.InvalidateChart();
        }
        #endregion

        #region# BarSpacing
        /// <summary>
        /// Space between bars in same group as world values.
        /// The identifier for the <see cref="BarSpacing"> dependency property <./see>.
        /// <para><b>Metadata:</b>
        /// <list type="bullet">
        /// <item><description><b>Value type:</b> <see cref="double"/>.</description></item>
        /// <item><description><b>Default value:</b> 0.</description></item>
        /// <item><description><b>Inherits:</b> no.</description></item>
        /// <item><description><b>Layout System:</b> no effect.</description></item>
        /// <item><description><b>Invalidates:</b> chart graphics.</description></item>
        /// </list>
        /// </para>
        /// </summary>
        static public readonly DependencyProperty   BarSpacingProperty = DependencyProperty.Register("BarSpacing", typeof(double), typeof(BarViewOptions3D),
                                                                                                      new PropertyMetadata(0.0, BarSpacingChanged));
        /// <summary>
        /// This is the cached copy of BarSpacing, matching the registered default. No coercion is
        /// registered for this property, so the field takes the value as it was set.
        /// </summary>
        internal double                             m_dBarSpacing = 0.0;
        /// <summary>
        /// These three totals have no dependency property behind them. ClonePrivates copies them so
        /// that a clone carries the same values.
        /// </summary>
        internal double                             m_dBarSeriesTotalWidth;
        /// <summary>
        /// The counts are held as double, not int.
        /// </summary>
        internal double                             m_dBarSeriesTotalBarCount;
        internal double                             m_dBarSeriesTotalBarGapCount;

        /// <summary>
        /// Called when #BarSpacingProperty changes.
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        /// <references />
        internal static void BarSpacingChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            var obj = (BarViewOptions3D)d;
            double value = (double)e.NewValue;
            if (obj.m_dBarSpacing == value)
                return;

            // Call the custom property changed logic.
            obj.m_dBarSpacing = (double)e.NewValue;

            // Flag chart to be updated.
            obj.InvalidateChart();
        }
        #endregion

        #region# IndexGroupingFitGroupDistance
        /// <summary>
        /// Space between bar groups as world values, when grouping is fitted.
        /// The identifier for the <see cref="IndexGroupingFitGroupDistance"> dependency property <./see>.
        /// <para><b>Metadata:</b>
        /// <list type="bullet">
        /// <item><description><b>Value type:</b> <see cref="double"/>.</description></item>
        /// <item><description><b>Default value:</b> 5.</description></item>
        /// <item><description><b>Inherits:</b> no.</description></item>
        /// <item><description><b>Layout System:</b> no effect.</description></item>
        /// <item><description><b>Invalidates:</b> chart graphics.</description></item>
        /// </list>
        /// </para>
        /// </summary>
        static public readonly DependencyProperty   IndexGroupingFitGroupDistanceProperty = DependencyProperty.Register("IndexGroupingFitGroupDistance", typeof(double), typeof(BarViewOptions3D),
                                                                                                                       new PropertyMetadata(5.0, IndexGroupingFitGroupDistanceChanged));
        /// <summary>
        /// This is the cached copy of IndexGroupingFitGroupDistance. It must start at the
        /// registered default of 5.
        /// </summary>
        internal double                             m_dIndexGroupingFitGroupDistance = 5.0;

        /// <summary>
        /// Called when #IndexGroupingFitGroupDistanceProperty changes.
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        /// <references />
        internal static void IndexGroupingFitGroupDistanceChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            var obj = (BarViewOptions3D)d;
            double value = (double)e.NewValue;
            if (obj.m_dIndexGroupingFitGroupDistance == value)
                return;

            // Call the custom property changed logic.
            obj.m_dIndexGroupingFitGroupDistance = (double)e.NewValue;

            // Flag chart to be updated.
            obj.InvalidateChart();
        }
        #endregion

        #region# IndexGroupingFitGroupSideMargins
        /// <summary>
        /// Space between edge and nearest groups as world values, when grouping is fitted.
        /// The identifier for the <see cref="IndexGroupingFitGroupSideMargins"> dependency property <./see>.
        /// <para><b>Metadata:</b>
        /// <list type="bullet">
        /// <item><description><b>Value type:</b> <see cref="double"/>.</description></item>
        /// <item><description><b>Default value:</b> 10.</description></item>
        /// <item><description><b>Inherits:</b> no.</description></item>
        /// <item><description><b>Layout System:</b> no effect.</description></item>
        /// <item><description><b>Invalidates:</b> chart graphics.</description></item>
        /// </list>
        /// </para>
        /// </summary>
        static public readonly DependencyProperty   IndexGroupingFitGroupSideMarginsProperty = DependencyProperty.Register("IndexGroupingFitGroupSideMargins", typeof(double), typeof(BarViewOptions3D),
                                                                                                                           new PropertyMetadata(10.0, IndexGroupingFitGroupSideMarginsChanged));
        /// <summary>
        /// This is the cached copy of IndexGroupingFitGroupSideMargins. It must start at the
        /// registered default of 10.
        /// </summary>
        internal double                             m_dIndexGroupingFitGroupSideMargins = 10.0;

        /// <summary>
        /// Called when #IndexGroupingFitGroupSideMarginsProperty changes.
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        /// <references />
        internal static void IndexGroupingFitGroupSideMarginsChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            var obj = (BarViewOptions3D)d;
            double value = (double)e.NewValue;
            if (obj.m_dIndexGroupingFitGroupSideMargins == value)
                return;

            // Call the custom property changed logic.
            obj.m_dIndexGroupingFitGroupSideMargins = (double)e.NewValue;

            // Flag chart to be updated.
            obj.InvalidateChart();
        }
        #endregion

        #region# BarSeriesVisibleCount
        /// <summary>
        /// Gets how many visible BarSeries there are.
        /// </summary>
        internal int        m_iBarSeriesVisibleCount;

        /// <summary>
        /// Gets max value count of visible BarSeries.
        /// </summary>
        internal int        m_iBarSeriesMaxValueCount;
        #endregion

        #region# ViewGrouping
        /// <summary>
        /// Gets or sets grouping series to view.
        /// <para>This is a dependency property.</para>
        /// </summary>
        [Description( "Gets or sets grouping series to view. This is a dependency property." )]
        public BarViewGrouping3D ViewGrouping
        {
            // The getter reads the property store. The m_ fields are the copies that the change
            // callbacks keep in step.
            get { return (BarViewGrouping3D)this.GetValue( ViewGroupingProperty ); }
            set { this.SetValue( ViewGroupingProperty, value ); }
        }
        #endregion

        #region# StackSum
        /// <summary>
        /// Gets or sets stack sum.
        /// <para>This is a dependency property.</para>
        /// </summary>
        [Description( "Gets or sets stack sum. This is a dependency property." )]
        public double StackSum
        {
            get { return (double)this.GetValue( StackSumProperty ); }
            set { this.SetValue( StackSumProperty, value ); }
        }
       
        /// <summary>
        /// Coerce StackSum value.
        /// </summary>
        internal static object CoerceStackSum( DependencyObject d, object value )
        {
            // Negative values are raised to 0, so -20 becomes 0 and 150 stays 150. NaN is not
            // below 0 and passes unchanged.
            double stackSum = (double)value;
            if (stackSum < 0)
                stackSum = 0;
            return stackSum;
        }
        #endregion

        #region# BarSpacing
        /// <summary>
        /// Gets or sets space between bars in same group as world values..
        /// <para>This is a dependency property.</para>
        /// </summary>
        [Description( "Gets or sets space between bars in same group as world values. This is a dependency property." )]
        public double BarSpacing
        {
            get { return (double)this.GetValue( BarSpacingProperty ); }
            set { this.SetValue( BarSpacingProperty, value ); }
        }
        #endregion

        #region# IndexGroupingFitGroupDistance
        /// <summary>
        /// Gets or sets space between bar groups as world values, when grouping is fitted.
        /// <para>This is a dependency property.</para>
        /// </summary>
        [Description( "Gets or sets space between bar groups as world values, when grouping is fitted. This is a dependency property." )]
        public double IndexGroupingFitGroupDistance
        {
            get { return (double)this.GetValue( IndexGroupingFitGroupDistanceProperty ); }
            set { this.SetValue( IndexGroupingFitGroupDistanceProperty, value ); }
        }
        #endregion

        #region# IndexGroupingFitGroupSideMargins
        /// <summary>
        /// Gets or sets space between edge and nearest groups as world values, when grouping is fitted.
        /// <para>This is a dependency property.</para>
        /// </summary>
        [Description( "Gets or sets space between edge and nearest groups as world values, when grouping is fitted. This is a dependency property." )]
        public double IndexGroupingFitGroupSideMargins
        {
            get { return (double)this.GetValue( IndexGroupingFitGroupSideMarginsProperty ); }
            set { this.SetValue( IndexGroupingFitGroupSideMarginsProperty, value ); }
        }
        #endregion
        #endregion


        #region# Construction
        /// <summary>
        /// CreateInstanceCore and XAML both need a parameterless constructor.
        /// </summary>
        public BarViewOptions3D() { }

        public BarViewOptions3D( IChartNode owner ) : base( owner ) { }

        protected override void Dispose( bool disposing )
        {
            // Base class cleanups.
            base.Dispose( disposing );
        }
        #endregion

        #region# ToString
        /// <summary>
        /// Override #ToString for more
        /// user-friendly string representation.
        /// </summary>
        /// <returns>#object 
        ///				 String.Empty</returns>
        public override string ToString()
        {
            // This returns an empty string rather than the type name.
            return string.Empty;
        }
        #endregion

        #region# CreateInstanceCore
        /// <summary>
        /// Makes a new instance of the #BarViewOptions3D class. This method is called by #Freezable
        /// derived classes when cloning.
        /// </summary>
        /// <returns>The new instance.</returns>
        protected override Freezable CreateInstanceCore()
        {
            // When a clone is made, dependency property values are copied onto this fresh
            // instance. The plain fields are handled in ClonePrivates.
            return new BarViewOptions3D();
        }
        #endregion

        #region# ClonePrivates
        /// <summary>
        /// Clone non-dependency properties.
        /// </summary>
        /// <param name="sourceFreezable">Source</param>
        protected override void ClonePrivates( Freezable sourceFreezable )
        {
            // Provide base class defined clone functionality.
            base.ClonePrivates( sourceFreezable );

            // Clone private members.
            BarViewOptions3D source = sourceFreezable as BarViewOptions3D;
            // The source must be a BarViewOptions3D. Only fields with no dependency property
            // behind them are copied here.
            this.m_iBarSeriesVisibleCount   = source.m_iBarSeriesVisibleCount;
            this.m_iBarSeriesMaxValueCount  = source.m_iBarSeriesMaxValueCount;
            this.m_dBarSeriesTotalWidth     = source.m_dBarSeriesTotalWidth;
            this.m_dBarSeriesTotalBarCount  = source.m_dBarSeriesTotalBarCount;
            this.m_dBarSeriesTotalBarGapCount = source.m_dBarSeriesTotalBarGapCount;
        }
        #endregion
    }
}
#endregion
