using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ElvaRo.RenderingDefinitions;
using ElvaRo;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
	/// <summary>
	/// Bar view options.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("Bar view options.")]
	public class BarViewOptions : ChartNode
	{
		#region Constructor								
		/// <summary>
		/// Create a new instance.
		/// </summary>
		public BarViewOptions() : base()
		{
		}

		/// <summary>
		/// Create a new instance.
		/// </summary>
		/// <param name="owner">Owner component.</param>
		public BarViewOptions(IChartNode owner) : base(owner)
		{
		}
		#endregion

		#region Dispose
		/// <summary>
		/// Dispose all resources allocated by this instance.
		/// </summary>
		/// <param name="disposing">Should it dispose remanaged resources.</param>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}
		#endregion						

		#region ToString
		/// <summary>
		/// Convert to string.
		/// </summary>
		public override string ToString()
		{
			return "";
		}
		#endregion

		#region Methods
		/// <summary>
		/// Called by WPF after Orientation changes. The field mirrors the dependency property
		/// value, and returning early when it already matches keeps the chart from being notified
		/// of a change that did not happen.
		/// </summary>
		internal static void OnOrientationChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			// The cast holds because WPF invokes this callback only for objects of the type the
			// property was registered on, or types derived from it.
			BarViewOptions settings = (BarViewOptions)o;
			BarsOrientation value = (BarsOrientation)e.NewValue;
			if (settings.m_orientation == value)
				return;
			settings.m_orientation = value;
			settings.InvalidateChart();
		}
		/// <summary>
		/// Must start equal to the OrientationProperty metadata default. The callback fires only on
		/// a change, so otherwise the field would stay out of step until the first set.
		/// </summary>
		internal BarsOrientation m_orientation = BarsOrientation.Vertical;

		/// <summary>
		/// Same pattern as orientation: mirror the new value and notify only if it differs.
		/// </summary>
		internal static void OnGroupingChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			BarViewOptions settings = (BarViewOptions)o;
			BarsGrouping value = (BarsGrouping)e.NewValue;
			if (settings.m_enumGrouping == value)
				return;
			settings.m_enumGrouping = value;
			settings.InvalidateChart();
		}
		internal BarsGrouping m_enumGrouping;

		internal static void OnStackingChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			BarViewOptions settings = (BarViewOptions)o;
			BarsStacking value = (BarsStacking)e.NewValue;
			if (settings.m_enumStacking == value)
				return;
			settings.m_enumStacking = value;
			settings.InvalidateChart();
		}
		internal BarsStacking m_enumStacking;

		/// <summary>
		/// Runs after CoerceStackSumValue, so the value seen here is never below zero.
		/// </summary>
		internal static void OnStackSumChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			BarViewOptions settings = (BarViewOptions)o;
			double value = (double)e.NewValue;
			if (settings.m_dStackSum == value)
				return;
			settings.m_dStackSum = value;
			settings.InvalidateChart();
		}
		/// <summary>
		/// Kept equal to the 100.0 metadata default, for the same reason as the orientation field.
		/// </summary>
		internal double m_dStackSum = 100;

		internal static void OnBarSpacingChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			BarViewOptions settings = (BarViewOptions)o;
			int value = (int)e.NewValue;
			if (settings.m_iBarSpacing == value)
				return;
			settings.m_iBarSpacing = value;
			settings.InvalidateChart();
		}
		internal int m_iBarSpacing;

		internal static void OnKeepBaseLevelAtAxisMinimumChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			BarViewOptions settings = (BarViewOptions)o;
			bool value = (bool)e.NewValue;
			if (settings.m_bBaseLevelKeepAxisAtMinimum == value)
				return;
			settings.m_bBaseLevelKeepAxisAtMinimum = value;
			settings.InvalidateChart();
		}
		internal bool m_bBaseLevelKeepAxisAtMinimum;

		internal static void OnIndexGroupFitSideMarginsChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			BarViewOptions settings = (BarViewOptions)o;
			int value = (int)e.NewValue;
			if (settings.m_iIndexGroupFitSideMargins == value)
				return;
			settings.m_iIndexGroupFitSideMargins = value;
			settings.InvalidateChart();
		}
		/// <summary>
		/// Kept equal to the metadata default of 10, because the callback never runs for the
		/// default value.
		/// </summary>
		internal int m_iIndexGroupFitSideMargins = 10;

		internal static void OnIndexGroupingFitGroupDistanceChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			BarViewOptions settings = (BarViewOptions)o;
			int value = (int)e.NewValue;
			if (settings.m_iIndexGroupingFitGroupDistance == value)
				return;
			settings.m_iIndexGroupingFitGroupDistance = value;
			settings.InvalidateChart();
		}
		/// <summary>
		/// Kept equal to the metadata default of 10, because the callback never runs for the
		/// default value.
		/// </summary>
		internal int m_iIndexGroupingFitGroupDistance = 10;

		/// <summary>
		/// Clamps negative stack sums to zero, so -25 becomes 0 and 40 stays 40. NaN is not less
		/// than zero, so it passes through unchanged.
		/// </summary>
		internal static object CoerceStackSumValue(DependencyObject d, object value)
		{
			double val = (double)value;
			if (val < 0)
				val = 0;
			return val;
		}
		#endregion

		#region Properties Public

		#region Orientation
		/// <summary>
		/// Gets or sets the orientation of bars (horizontal or vertical). This is a dependency property.
		/// </summary>
		[Description("Gets or sets the orientation of bars (horizontal or vertical). This is a dependency property.")]
		[DefaultValue(typeof(BarsOrientation), "Vertical")]
		public BarsOrientation Orientation
		{
			get { return (BarsOrientation)GetValue(OrientationProperty); }
			set { SetValue(OrientationProperty, value); }
		}
		/// <summary>
		/// Orientation dependency property.
		/// </summary>
		public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(BarsOrientation), typeof(BarViewOptions), new PropertyMetadata(BarsOrientation.Vertical, OnOrientationChanged));
		#endregion

		#region Grouping
		/// <summary>
		/// Gets or sets grouping of the bars. This is a dependency property.
		/// </summary>
		[Description("Gets or sets grouping of the bars. This is a dependency property.")]
		[DefaultValue(typeof(BarsGrouping), "ByIndex")]
		public BarsGrouping Grouping
		{
			get { return (BarsGrouping)GetValue(GroupingProperty); }
			set { SetValue(GroupingProperty, value); }
		}
		/// <summary>
		/// Grouping dependency property.
		/// </summary>
		public static readonly DependencyProperty GroupingProperty = DependencyProperty.Register("Grouping", typeof(BarsGrouping), typeof(BarViewOptions), new PropertyMetadata(BarsGrouping.ByIndex, OnGroupingChanged));
		#endregion

		#region Stacking
		/// <summary>
		/// Gets or sets stacking of bars of different series, that have same index or X value. This is a dependency property.
		/// </summary>
		[Description("Gets or sets stacking of bars of different series, that have same index or X value. This is a dependency property.")]
		[DefaultValue(typeof(BarsStacking), "None")]
		public BarsStacking Stacking
		{
			get { return (BarsStacking)GetValue(StackingProperty); }
			set { SetValue(StackingProperty, value); }
		}
		/// <summary>
		/// Stacking dependency property.
		/// </summary>
		public static readonly DependencyProperty StackingProperty = DependencyProperty.Register("Stacking", typeof(BarsStacking), typeof(BarViewOptions), new PropertyMetadata(BarsStacking.None, OnStackingChanged));
		#endregion

		#region StackSum
		/// <summary>
		/// Gets or sets stack sum. This is a dependency property.
		/// </summary>
		[Description("Gets or sets stack sum. This is a dependency property.")]
		[DefaultValue(typeof(double), "100")]
		public double StackSum
		{
			// Reading back returns the coerced value, so after setting -5 this returns 0.
			get { return (double)GetValue(StackSumProperty); }
			set { SetValue(StackSumProperty, value); }
		}
		/// <summary>
		/// Stack sum dependency property.
		/// </summary>
		public static readonly DependencyProperty StackSumProperty = DependencyProperty.Register("StackSum", typeof(double), typeof(BarViewOptions), new PropertyMetadata(100.0, OnStackSumChanged, CoerceStackSumValue));
		#endregion

		#region BarSpacing
		/// <summary>
		/// Gets or sets space between bars in same group, in pixels. This is a dependency property.
		/// </summary>
		[Description("Gets or sets space between bars in same group, in pixels. This is a dependency property.")]
		[DefaultValue(0)]
		public int BarSpacing
		{
			get { return (int)GetValue(BarSpacingProperty); }
			set { SetValue(BarSpacingProperty, value); }
		}
		/// <summary>
		/// Bar spacing dependency property.
		/// </summary>
		public static readonly DependencyProperty BarSpacingProperty = DependencyProperty.Register("BarSpacing", typeof(int), typeof(BarViewOptions), new PropertyMetadata(0, OnBarSpacingChanged));
		#endregion

		#region IndexGroupingFitSideMargins
		/// <summary>
		/// Gets or sets distance from bar edge to graph edge in pixels. This is a dependency property.
		/// </summary>
		[Description("Gets or sets distance from bar edge to graph edge in pixels. This is a dependency property.")]
		[DefaultValue(10)]
		public int IndexGroupingFitSideMargins
		{
			get { return (int)GetValue(IndexGroupingFitSideMarginsProperty); }
			set { SetValue(IndexGroupingFitSideMarginsProperty, value); }
		}
		/// <summary>
		/// Index grouping fit side margins dependency property.
		/// </summary>
		public static readonly DependencyProperty IndexGroupingFitSideMarginsProperty = DependencyProperty.Register("IndexGroupingFitSideMargins", typeof(int), typeof(BarViewOptions), new PropertyMetadata(10, OnIndexGroupFitSideMarginsChanged));
		#endregion

		#region IndexGroupingFitGroupDistance
		/// <summary>
		/// Gets or sets distance from bar group to bar group in pixels. This is a dependency property.
		/// </summary>
		[Description("Gets or sets distance from bar group to bar group in pixels. This is a dependency property.")]
		[DefaultValue(10)]
		public int IndexGroupingFitGroupDistance
		{
			get { return (int)GetValue(IndexGroupingFitGroupDistanceProperty); }
			set { SetValue(IndexGroupingFitGroupDistanceProperty, value); }
		}
		/// <summary>
		/// Index grouping fit group distance dependency property.
		/// </summary>
		public static readonly DependencyProperty IndexGroupingFitGroupDistanceProperty = DependencyProperty.Register("IndexGroupingFitGroupDistance", typeof(int), typeof(BarViewOptions), new PropertyMetadata(10, OnIndexGroupingFitGroupDistanceChanged));
		#endregion

		#region KeepBaseLevelAtAxisMinimum
		/// <summary>
		/// Keep base level in axis minimum.
		/// </summary>
		[Description("Keep base level in axis minimum.")]
		[DefaultValue(false)]
		public bool KeepBaseLevelAtAxisMinimum
		{
			// The backing property is registered as "KeepAxisMinimumValue", not under
			// this property's name. Anything locating it by name must use that string.
			get { return (bool)GetValue(KeepBaseLevelAtAxisMinimumProperty); }
			set { SetValue(KeepBaseLevelAtAxisMinimumProperty, value); }
		}
		/// <summary>
		/// Keep base level at axis minimum dependency property.
		/// </summary>
		public static readonly DependencyProperty KeepBaseLevelAtAxisMinimumProperty = DependencyProperty.Register("KeepAxisMinimumValue", typeof(bool), typeof(BarViewOptions), new PropertyMetadata(false, OnKeepBaseLevelAtAxisMinimumChanged));
		#endregion
		#endregion

		#region Freezable

		/// <summary>
		/// When implemented in a derived class, creates a new instance of the <see cref="T:System.Windows.Freezable"></see> derived class.
		/// </summary>
		/// <returns>
		/// The new instance.
		/// </returns>
		protected override Freezable CreateInstanceCore()
		{
			// Freezable cloning needs a fresh instance of this exact type. It is built through the
			// parameterless constructor, so it has no owner.
			return new BarViewOptions();
		}

		#endregion
	}
}
