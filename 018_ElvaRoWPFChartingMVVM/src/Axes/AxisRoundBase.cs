/*
 * Holds the shared state and behaviour of a round chart axis. Its WPF dependency properties have
 * change callbacks that copy the new value into an m_-prefixed field, mark cached geometry dirty
 * and call InvalidateChart. The rendering code reads those fields rather than the properties, so
 * most callbacks compare against the field first and do nothing when the value is unchanged.
 * RebuildAngularGrid and UpdateAngularAxisCircle turn the fields into vertex buffers and label
 * items; they clear m_bIsAngularGridDirty and m_bIsAngularDirty, which setters, FreeDrawData and
 * deserialization set again. Mouse hit tests undo the rendered axis rotation around m_pointCenter
 * before comparing points with stored rectangles or radii.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Extensions;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.WPF.ChartingMVVM.Views.ViewRound;
using ElvaRo.WPF.ChartingMVVM.Views.ViewPolar;

using PointFloatRD = ElvaRo.RenderingDefinitions.PointFloat;
using VertexBuffer = ElvaRo.RenderingEngine.DrawData;

namespace ElvaRo.WPF.ChartingMVVM.Axes
{
	/// <summary>
	/// Base class for round axes.
	/// </summary>
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Serializable()]
	[DescriptionAttribute("Base class for round axes.")]
	public abstract class AxisRoundBase : HighlightingItemBase
	{
		#region Dependency Properties

		/// <summary>
		/// The DependencyProperty for the 
		/// <see cref="AxisRoundBase.MarginOuter"/> property.
		/// </summary>
		public static readonly DependencyProperty MarginOuterProperty =
			DependencyProperty.Register(
				StringTable.Get(97659),
				typeof(int),
				typeof(AxisRoundBase),
				new PropertyMetadata((int)5, OnMarginOuterChanged));
		/// <summary>
		/// Gets or sets outer margin.
		/// This is a dependency property.
		/// </summary>
		[DescriptionAttribute("Gets or sets outer margin. " +
			"This is a dependency property.")]
		[DefaultValue(5)]
		public int MarginOuter
		{
			// The layout code uses m_iMarginOuter, not this property; OnMarginOuterChanged copies
			// the value in only when SetMarginOuter reports a real change.
			get { return (int)GetValue(MarginOuterProperty); }
			set { SetValue(MarginOuterProperty, value); }
		}
		/// <summary>
		/// The DependencyProperty for the 
		/// <see cref="AxisRoundBase.TickMarkLocation"/> property.
		/// </summary>
		public static readonly DependencyProperty TickMarkLocationProperty =
			DependencyProperty.Register(
				StringTable.Get(97647),
				typeof(RoundGridTickmarkLocation),
				typeof(AxisRoundBase),
				new PropertyMetadata(RoundGridTickmarkLocation.Outside, OnTickMarkLocationChanged));
		/// <summary>
		/// Gets or sets tick mark location.
		/// This is a dependency property.
		/// </summary>
		[DescriptionAttribute("Gets or sets tick mark location. " +
			"This is a dependency property.")]
		[DefaultValue(RoundGridTickmarkLocation.Outside)]
		public RoundGridTickmarkLocation TickMarkLocation
		{
			// Outside makes ApplyMinMaxMargin reserve room for labels around the circle, and makes
			// RebuildAngularGrid draw ticks and labels outward; Inside draws them toward the
			// centre.
			get { return (RoundGridTickmarkLocation)GetValue(TickMarkLocationProperty); }
			set { SetValue(TickMarkLocationProperty, value); }
		}
		/// <summary>
		/// The DependencyProperty for the 
		/// <see cref="AxisRoundBase.AngularUnitDisplay"/> property.
		/// </summary>
		public static readonly DependencyProperty AngularUnitDisplayProperty =
			DependencyProperty.Register(
				StringTable.Get(96909),
				typeof(AngularUnits),
				typeof(AxisRoundBase),
				new PropertyMetadata(AngularUnits.Degrees, OnAngularUnitDisplayChanged));
		/// <summary>
		/// Gets or sets displayed angular unit. Default is degrees.
		/// This is a dependency property.
		/// </summary>
		[DescriptionAttribute("Gets or sets displayed angular unit. Default is degrees. " +
			"This is a dependency property.")]
		[DefaultValue(AngularUnits.Degrees)]
		public AngularUnits AngularUnitDisplay
		{
			// A change rewrites the Text of the current units title to the matching unit string,
			// and it also selects how RebuildAngularGrid formats each tick label.
			get { return (AngularUnits)GetValue(AngularUnitDisplayProperty); }
			set { SetValue(AngularUnitDisplayProperty, value); }
		}
		/// <summary>
		/// The DependencyProperty for the 
		/// <see cref="AxisRoundBase.GridAngular"/> property.
		/// </summary>
		public static readonly DependencyProperty GridAngularProperty =
			DependencyProperty.Register(
				StringTable.Get(96954),
				typeof(GridOptionsAngular),
				typeof(AxisRoundBase),
				new PropertyMetadata(null, OnGridAngularChanged));
		/// <summary>
		/// Gets or sets angular grid options.
		/// This is a dependency property.
		/// </summary>
		[DescriptionAttribute("Gets or sets angular grid options. " +
			"This is a dependency property.")]
		public GridOptionsAngular GridAngular
		{
			// Setting null does not leave the axis without options: SetGridOptionsAngular builds
			// defaults, and CreateGridOptionsAngular writes them back with SetCurrentValue, so a
			// later read returns the new object.
			get { return (GridOptionsAngular)GetValue(GridAngularProperty); }
			set { SetValue(GridAngularProperty, value); }
		}
		/// <summary> 
		/// The DependencyProperty for the 
		/// <see cref="AxisRoundBase.AntiAliasing"/> property.
		/// </summary>
		public static readonly DependencyProperty AntiAliasingProperty =
			DependencyProperty.Register(
				StringTable.Get(96942),
				typeof(bool),
				typeof(AxisRoundBase),
				new PropertyMetadata(true, OnAntiAliasingChanged));
		/// <summary>
		/// Gets or sets anti-aliased draw.
		/// This is a dependency property.
		/// </summary>
		[DescriptionAttribute("Gets or sets anti-aliased draw. " +
			"This is a dependency property.")]
		[DefaultValue(true)]
		public bool AntiAliasing
		{
			// Mirrored into m_bAntialiasing; this callback invalidates with flag 0u, whereas most
			// other callbacks in this class pass 1024u.
			get { return (bool)GetValue(AntiAliasingProperty); }
			set { SetValue(AntiAliasingProperty, value); }
		}
		/// <summary> 
		/// The DependencyProperty for the 
		/// <see cref="AxisRoundBase.Visible"/> property.
		/// </summary>
		public static readonly DependencyProperty VisibleProperty =
			DependencyProperty.Register(
				StringTable.Get(96979),
				typeof(bool),
				typeof(AxisRoundBase),
				new PropertyMetadata(true, OnVisibleChanged));
		/// <summary>
		/// Gets or sets axis visibility.
		/// This is a dependency property.
		/// </summary>
		[DescriptionAttribute("Gets or sets axis visibility. " +
			"This is a dependency property.")]
		[DefaultValue(true)]
		public bool Visible
		{
			// Mirrored into m_bVisible, and the chart is invalidated only when the value actually
			// flips.
			get { return (bool)GetValue(VisibleProperty); }
			set { SetValue(VisibleProperty, value); }
		}
		/// <summary>
		/// The DependencyProperty for the 
		/// <see cref="AxisRoundBase.AutoFormatLabels"/> property.
		/// </summary>
		public static readonly DependencyProperty AutoFormatLabelsProperty =
			DependencyProperty.Register(
				StringTable.Get(96987),
				typeof(bool),
				typeof(AxisRoundBase),
				new PropertyMetadata(true, OnAutoFormatLabelsChanged));
		/// <summary>
		/// Gets or sets if labels are automatically formatted.
		/// This is a dependency property.
		/// </summary>
		[DescriptionAttribute("Gets or sets if labels are automatically formatted. " +
			"This is a dependency property.")]
		[DefaultValue(true)]
		public bool AutoFormatLabels
		{
			// When false, RebuildAngularGrid raises SupplyCustomAngleString for every label it
			// builds, so handlers can replace the text and the label rotation.
			get { return (bool)GetValue(AutoFormatLabelsProperty); }
			set { SetValue(AutoFormatLabelsProperty, value); }
		}
		/// <summary>
		/// The DependencyProperty for the 
		/// <see cref="AxisRoundBase.Title"/> property.
		/// </summary>
		public static readonly DependencyProperty TitleProperty =
			DependencyProperty.Register(
				StringTable.Get(97012),
				typeof(RoundAxisTitle),
				typeof(AxisRoundBase),
				new PropertyMetadata(null, OnTitleChanged));
		/// <summary>
		/// Gets or sets axis title.
		/// This is a dependency property.
		/// </summary>
		[DescriptionAttribute("Gets or sets axis title. " +
			"This is a dependency property.")]
		public RoundAxisTitle Title
		{
			// Assigning a different title disposes the previous one in SetTitle and re-parents the
			// new one to this axis; assigning null leaves m_title null.
			get { return (RoundAxisTitle)GetValue(TitleProperty); }
			set { SetValue(TitleProperty, value); }
		}
		/// <summary>
		/// The DependencyProperty for the 
		/// <see cref="AxisRoundBase.Units"/> property.
		/// </summary>
		public static readonly DependencyProperty UnitsProperty =
			DependencyProperty.Register(
				StringTable.Get(97010),
				typeof(RoundAxisTitle),
				typeof(AxisRoundBase),
				new PropertyMetadata(null, OnUnitsChanged));
		/// <summary>
		/// Gets or sets axis units.
		/// This is a dependency property.
		/// </summary>
		[DescriptionAttribute("Gets or sets axis units. " +
			"This is a dependency property.")]
		public RoundAxisTitle Units
		{
			// Uses the same RoundAxisTitle type as Title. OnAngularUnitDisplayChanged overwrites
			// its Text whenever the displayed unit changes.
			get { return (RoundAxisTitle)GetValue(UnitsProperty); }
			set { SetValue(UnitsProperty, value); }
		}
		/// <summary>
		/// The DependencyProperty for the 
		/// <see cref="AxisRoundBase.AxisColor"/> property.
		/// </summary>
		public static readonly DependencyProperty AxisColorProperty =
			DependencyProperty.Register(
				StringTable.Get(97018),
				typeof(Color),
				typeof(AxisRoundBase),
				new PropertyMetadata(DefaultColors.PolarAxis, OnAxisColorChanged));
		/// <summary>
		/// Gets or sets axis line color.
		/// This is a dependency property.
		/// </summary>
		[DescriptionAttribute("Gets or sets axis line color. " +
			"This is a dependency property.")]
		[DefaultValue(typeof(Color), "Black")]
		public Color AxisColor
		{
			// SetAxisColor keeps the WPF Color in m_axisColorUI and the converted render colour in
			// m_axisColor; the circle buffer is built from m_axisColor.
			get { return (Color)GetValue(AxisColorProperty); }
			set { SetValue(AxisColorProperty, value); }
		}
		/// <summary>
		/// The DependencyProperty for the 
		/// <see cref="AxisRoundBase.AxisThickness"/> property.
		/// </summary>
		public static readonly DependencyProperty AxisThicknessProperty =
			RegisterDependencyProperty<int, AxisRoundBase>(
				StringTable.Get(97004),
				(int)4,
				OnAxisThicknessChanged,
				CoerceAxisThickness,
				null);
		/// <summary>
		/// Gets or sets thickness of the axis line.
		/// This is a dependency property.
		/// </summary>
		[DescriptionAttribute("Gets or sets thickness of the axis line. " +
			"This is a dependency property.")]
		[DefaultValue(4)]
		public int AxisThickness
		{
			get { return (int)GetValue(AxisThicknessProperty); }
			// CoerceAxisThickness runs on every set, so 0 or a negative number is stored as 1. The
			// thickness widens the circle in UpdateAngularAxisCircle and shrinks the usable length
			// in ApplyMinMaxMargin.
			set { SetValue(AxisThicknessProperty, value); }
		}
		/// <summary>
		/// The DependencyProperty for the 
		/// <see cref="AxisRoundBase.LabelTicksGap"/> property.
		/// </summary>
		public static readonly DependencyProperty LabelTicksGapProperty =
			RegisterDependencyProperty<double, AxisRoundBase>(
				StringTable.Get(96786),
				(double)5,
				OnLabelTicksGapChanged,
				CoerceLabelTicksGap,
				null);
		/// <summary>
		/// Gets or sets gap between labels and ticks in pixels.
		/// This is a dependency property.
		/// </summary>
		[DescriptionAttribute("Gets or sets gap between labels and ticks in pixels. " +
			"This is a dependency property.")]
		[DefaultValue(5.0)]
		public double LabelTicksGap
		{
			get { return (double)GetValue(LabelTicksGapProperty); }
			// Negative gaps are coerced to 0.0. RebuildAngularGrid adds the gap, signed by tick
			// direction, between the tick ends and the label centres.
			set { SetValue(LabelTicksGapProperty, value); }
		}
		/// <summary>
		/// The DependencyProperty for the 
		/// <see cref="AxisRoundBase.AngularLabelsVisible"/> property.
		/// </summary>
		public static readonly DependencyProperty AngularLabelsVisibleProperty =
			DependencyProperty.Register(
				StringTable.Get(96768),
				typeof(bool),
				typeof(AxisRoundBase),
				new PropertyMetadata(true, OnAngularLabelsVisibleChanged));
		/// <summary>
		/// Gets or sets if angular label are visible.
		/// This is a dependency property.
		/// </summary>
		[DescriptionAttribute("Gets or sets if angular label are visible. " +
			"This is a dependency property.")]
		[DefaultValue(true)]
		public bool AngularLabelsVisible
		{
			get { return (bool)GetValue(AngularLabelsVisibleProperty); }
			// When false, RebuildAngularGrid builds no label items, so m_tickTextDataAngular stays
			// empty after a rebuild.
			set { SetValue(AngularLabelsVisibleProperty, value); }
		}
		/// <summary>
		/// The DependencyProperty for the 
		/// <see cref="AxisRoundBase.AllowScaling"/> property.
		/// </summary>
		private static readonly DependencyProperty AllowScalingProperty =
			DependencyProperty.Register(
				StringTable.Get(96829),
				typeof(bool),
				typeof(AxisRoundBase),
				new PropertyMetadata(true, OnAllowScalingChanged));
		/// <summary>
		/// Gets or sets if axis min and 
		/// max values can be adjusted by user. Draws scale nibs 
		/// in the ends of the axis.
		/// This is a dependency property.
		/// </summary>
		[DescriptionAttribute("Gets or sets if axis min and " +
			"max values can be adjusted by user. Draws scale nibs " +
			"in the ends of the axis. " +
			"This is a dependency property.")]
		[DefaultValue(true)]
		public bool AllowScaling
		{
			get { return (bool)GetValue(AllowScalingProperty); }
			// Mirrored into m_bAllowMouseScaling, which SetProperCursor checks before it shows the
			// nib-drag cursor.
			set { SetValue(AllowScalingProperty, value); }
		}
		/// <summary>
		/// The DependencyProperty for the 
		/// <see cref="AxisRoundBase.ScaleNibs"/> property.
		/// </summary>
		public static readonly DependencyProperty ScaleNibsProperty =
			DependencyProperty.Register(
				StringTable.Get(96802),
				typeof(AxisDragNib),
				typeof(AxisRoundBase),
				new PropertyMetadata(null, OnScaleNibsChanged));
		/// <summary>
		/// Gets or sets scale nib appearance.
		/// This is a dependency property.
		/// </summary>
		[DescriptionAttribute("Gets or sets scale nib appearance. " +
			"This is a dependency property.")]
		public AxisDragNib ScaleNibs
		{
			get { return (AxisDragNib)GetValue(ScaleNibsProperty); }
			// Setting null makes SetScaleNib create a default 8 by 4 nib through CreateScaleNibs,
			// which pushes it back into this property.
			set { SetValue(ScaleNibsProperty, value); }
		}
		/// <summary>
		/// The DependencyProperty for the 
		/// <see cref="AxisRoundBase.MajorDivCount"/> property.
		/// </summary>
		public static readonly DependencyProperty MajorDivCountProperty =
			RegisterDependencyProperty<int, AxisRoundBase>(
				StringTable.Get(96888),
				(int)5,
				OnMajorDivCountChanged,
				CoerceMajorDivCount,
				ValidateDivCount);
		/// <summary>
		/// Gets or sets major division count.
		/// This is a dependency property.
		/// </summary>
		[DescriptionAttribute("Gets or sets major division count. " +
			"This is a dependency property.")]
		[DefaultValue(5)]
		public int MajorDivCount
		{
			get { return (int)GetValue(MajorDivCountProperty); }
			// ValidateDivCount rejects values of 0 or less, and WPF then throws ArgumentException
			// from SetValue. Accepted counts go to the abstract SetGridDivCount without an
			// InvalidateChart call here.
			set { SetValue(MajorDivCountProperty, value); }
		}
		/// <summary>
		/// The DependencyProperty for the 
		/// <see cref="AxisRoundBase.AngularAxisMajorDivCount"/> property.
		/// </summary>
		public static readonly DependencyProperty AngularAxisMajorDivCountProperty =
			RegisterDependencyProperty<int, AxisRoundBase>(
				StringTable.Get(97160),
				(int)8,
				OnAngularAxisMajorDivCountChanged,
				CoerceAngularAxisMajorDivCount,
				ValidateAngularAxisMajorDivCount);
		/// <summary>
		/// Gets or sets angular axis major division count.
		/// This is a dependency property.
		/// </summary>
		[DescriptionAttribute("Gets or sets angular axis major division count. " +
			"This is a dependency property.")]
		[DefaultValue(8)]
		public int AngularAxisMajorDivCount
		{
			get { return (int)GetValue(AngularAxisMajorDivCountProperty); }
			// Values below 2 are rejected. The count matters only when AngularAxisAutoDivSpacing
			// is false: RebuildAngularGrid then never spaces divisions closer than 360 / count
			// degrees, so 8 means at least 45 degrees.
			set { SetValue(AngularAxisMajorDivCountProperty, value); }
		}
		/// <summary>
		/// The DependencyProperty for the 
		/// <see cref="AxisRoundBase.AngularAxisCircleVisible"/> property.
		/// </summary>
		public static readonly DependencyProperty AngularAxisCircleVisibleProperty =
			DependencyProperty.Register(
				StringTable.Get(97175),
				typeof(bool),
				typeof(AxisRoundBase),
				new PropertyMetadata(true, OnAngularAxisCircleVisibleChanged));
		/// <summary>
		/// Gets or sets angular axis circle visibility.
		/// This is a dependency property.
		/// </summary>
		[DescriptionAttribute("Gets or sets angular axis circle visibility. " +
			"This is a dependency property.")]
		[DefaultValue(true)]
		public bool AngularAxisCircleVisible
		{
			get { return (bool)GetValue(AngularAxisCircleVisibleProperty); }
			// Hiding the circle also changes layout: ApplyMinMaxMargin gives one axis thickness
			// back, and Outside ticks no longer start one thickness beyond the circle.
			set { SetValue(AngularAxisCircleVisibleProperty, value); }
		}
		/// <summary>
		/// The DependencyProperty for the 
		/// <see cref="AxisRoundBase.AngularAxisAutoDivSpacing"/> property.
		/// </summary>
		public static readonly DependencyProperty AngularAxisAutoDivSpacingProperty =
			DependencyProperty.Register(
				StringTable.Get(97199),
				typeof(bool),
				typeof(AxisRoundBase),
				new PropertyMetadata(true, OnAngularAxisAutoDivSpacingChanged));
		/// <summary>
		/// Gets or sets angular axis auto div spacing.
		/// This is a dependency property.
		/// </summary>
		[DescriptionAttribute("Gets or sets angular axis auto div spacing. " +
			"This is a dependency property.")]
		[DefaultValue(true)]
		public bool AngularAxisAutoDivSpacing
		{
			get { return (bool)GetValue(AngularAxisAutoDivSpacingProperty); }
			// True lets RebuildAngularGrid choose the spacing from a fixed list of 2 to 180
			// degrees based on label width. False uses the measured spacing, but never less than
			// 360 / AngularAxisMajorDivCount.
			set { SetValue(AngularAxisAutoDivSpacingProperty, value); }
		}
		/// <summary>
		/// The DependencyProperty for the 
		/// <see cref="AxisRoundBase.LabelsFont"/> property.
		/// </summary>
		public static readonly DependencyProperty LabelsFontProperty =
			DependencyProperty.Register(
				StringTable.Get(97217),
				typeof(WpfFont),
				typeof(AxisRoundBase),
				new PropertyMetadata(null, OnLabelsFontChanged));
		/// <summary>
		/// Gets or sets labels font.
		/// This is a dependency property.
		/// </summary>
		[DescriptionAttribute("Gets or sets labels font. " +
			"This is a dependency property.")]
		public WpfFont LabelsFont
		{
			get { return (WpfFont)GetValue(LabelsFontProperty); }
			// A change disposes the previous font object, converts the new one into the SharedFont
			// m_labelsFont and re-measures m_iTicktextHeight when the chart can measure text.
			set { SetValue(LabelsFontProperty, value); }
		}
		/// <summary>
		/// One default shared by the property metadata, the cached field below and OnDeserialized.
		/// </summary>
		[NonSerialized]
		private static readonly GridVisibilityOrder defaultGridVisibilityOrder = GridVisibilityOrder.BehindSeries;
		/// <summary>
		/// The DependencyProperty for the 
		/// <see cref="AxisRoundBase.GridVisibilityOrder"/> property.
		/// </summary>
		public static readonly DependencyProperty GridVisibilityOrderProperty =
			DependencyProperty.Register(
				StringTable.Get(97270),
				typeof(GridVisibilityOrder),
				typeof(AxisRoundBase),
				new PropertyMetadata(defaultGridVisibilityOrder, OnGridVisibilityOrderChanged));
		/// <summary>
		/// Defines if the grid should be drawn behind or top of series information and axes. 
		/// </summary>
		[DescriptionAttribute("Defines if the grid should be drawn behind or top of series information and axes.")]
		public GridVisibilityOrder GridVisibilityOrder
		{
			// Returns the cached field rather than GetValue; OnGridVisibilityOrderChanged is what
			// keeps the field equal to the property.
			get { return _gridVisibilityOrder; }
			set { this.SetValue(GridVisibilityOrderProperty, value); }
		}
		[NonSerialized]
		private GridVisibilityOrder _gridVisibilityOrder = defaultGridVisibilityOrder;
		/// <summary>Angular axis rendered angle.</summary>
		internal static readonly DependencyPropertyKey AngularAxisRenderedAngleKey =
			DependencyProperty.RegisterReadOnly(
				StringTable.Get(97259),
				typeof(double), typeof(AxisRoundBase), new PropertyMetadata((double)0));
		/// <summary>
		/// The DependencyProperty for the 
		/// <see cref="AxisRoundBase.AngularAxisRenderedAngle"/> property.
		/// </summary>
		public static readonly DependencyProperty AngularAxisRenderedAngleProperty =
			AngularAxisRenderedAngleKey.DependencyProperty;
		/// <summary>
		/// Angular axis rendered angle.
		/// </summary>
		[Browsable(false)]
		[DescriptionAttribute("Angular axis rendered angle.")]
		public double AngularAxisRenderedAngle
		{
			// Degrees, written only through the internal key by the AngularAxisAngleRad setter,
			// which converts the radian field with RadToDeg.
			get { return (double)GetValue(AngularAxisRenderedAngleProperty); }
		}
		/// <summary>Amplitude axis rendered angle.</summary>
		internal static readonly DependencyPropertyKey AmplitudeAxisRenderedAngleKey =
			DependencyProperty.RegisterReadOnly(
				StringTable.Get(97036),
				typeof(double), typeof(AxisRoundBase), new PropertyMetadata((double)0));
		/// <summary>
		/// The DependencyProperty for the 
		/// <see cref="AxisRoundBase.AmplitudeAxisRenderedAngle"/> property.
		/// </summary>
		public static readonly DependencyProperty AmplitudeAxisRenderedAngleProperty =
			AmplitudeAxisRenderedAngleKey.DependencyProperty;
		/// <summary>
		/// Amplitude axis rendered angle.
		/// </summary>
		[Browsable(false)]
		[DescriptionAttribute("Amplitude axis rendered angle.")]
		public double AmplitudeAxisRenderedAngle
		{
			// Degrees, written through the internal key by the AmplitudeAxisAngleRad setter. For
			// example, a radian value of π/4 reads back as 45.
			get { return (double)GetValue(AmplitudeAxisRenderedAngleProperty); }
		}


		#region Validation
		/// <summary>
		/// Validation callback for major division count.
		/// </summary>
		protected static bool ValidateDivCount(object count)
		{
			// Accepts only a boxed int above zero; any other type, or a value of 0 or less, makes
			// WPF refuse the value.
			if (count is int)
			{
				int intCount = (int)count;
				if (intCount > 0)
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Validation callback for angular axis major division count.
		/// </summary>
		private static bool ValidateAngularAxisMajorDivCount(object count)
		{
			// At least two divisions are required, the same floor that
			// CoerceAngularAxisMajorDivCount applies.
			if (count is int)
			{
				int intCount = (int)count;
				if (intCount > 1)
				{
					return true;
				}
			}
			return false;
		}
		#endregion


		private static object CoerceAxisThickness(DependencyObject dependencyObject, object baseValue)
		{
			// Runs on every SetValue of AxisThickness, so the stored thickness is never below 1;
			// for example, -3 becomes 1.
			int newThickness = (int)baseValue;
			if (newThickness < 1)
			{
				newThickness = 1;
			}
			return newThickness;
		}
		private static object CoerceLabelTicksGap(DependencyObject dependencyObject, object baseValue)
		{
			double newValue = (double)baseValue;
			// Only negative gaps are clamped to 0.0; positive values pass through unchanged.
			if (newValue < 0.0)
			{
				newValue = 0.0;
			}
			return newValue;
		}
		private static object CoerceMajorDivCount(DependencyObject dependencyObject, object baseValue)
		{
			// Floors the major division count at 1.
			int newCount = (int)baseValue;
			if (newCount < 1)
			{
				return 1;
			}
			else
			{
				return newCount;
			}
		}
		private static object CoerceAngularAxisMajorDivCount(DependencyObject dependencyObject, object baseValue)
		{
			// Floors the angular division count at 2, so 360 / count in RebuildAngularGrid never
			// exceeds 180 degrees.
			int newCount = (int)baseValue;
			if (newCount < 2)
			{
				return 2;
			}
			else
			{
				return newCount;
			}
		}


		private static void OnMarginOuterChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
		{
			AxisRoundBase axisObj = (AxisRoundBase)dependencyObject;
			int newMargin = (int)e.NewValue;
			// SetMarginOuter returns false for an unchanged margin, so an unchanged value causes
			// no dirty flags and no invalidation.
			if (axisObj.SetMarginOuter(newMargin))
			{
				axisObj.InvalidateChart(1024u, null);
			}
		}
		private static void OnTickMarkLocationChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
		{
			AxisRoundBase axisObj = (AxisRoundBase)dependencyObject;
			RoundGridTickmarkLocation newValue = (RoundGridTickmarkLocation)e.NewValue;
			if (axisObj.SetTickMarkLocation(newValue))
			{
				axisObj.InvalidateChart(0u, null);
			}
		}
		private static void OnAngularUnitDisplayChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
		{
			AxisRoundBase axisObj = (AxisRoundBase)dependencyObject;
			AngularUnits newValue = (AngularUnits)e.NewValue;
			// Compares against the cached field first, so setting the same unit again does not
			// rewrite the units text.
			if (axisObj.m_angularUnitDisplay == newValue)
			{
				return;
			}
			axisObj.m_angularUnitDisplay = newValue;
			// Each known unit writes its own string table entry into the units title's Text
			// property; any other enum value leaves the text unchanged.
			switch (axisObj.m_angularUnitDisplay)
			{
				case AngularUnits.Degrees:
					axisObj.m_units.SetValue(RoundAxisTitle.TextProperty, StringTable.Get(97682));
					break;
				case AngularUnits.Gradians:
					axisObj.m_units.SetValue(RoundAxisTitle.TextProperty, StringTable.Get(97690));
					break;
				case AngularUnits.Radians:
					axisObj.m_units.SetValue(RoundAxisTitle.TextProperty, StringTable.Get(97667));
					break;
			}
			axisObj.InvalidateChart(1024u, null);
		}
		private static void OnGridAngularChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
		{
			AxisRoundBase axisObj = (AxisRoundBase)dependencyObject;
			GridOptionsAngular newValue = (GridOptionsAngular)e.NewValue;
			// Reference comparison: assigning the same options object again is a no-op; otherwise
			// the angular grid is marked dirty so RebuildAngularGrid runs again.
			if (axisObj.m_gridOptionsAngular == newValue)
			{
				return;
			}
			axisObj.SetGridOptionsAngular(newValue);
			axisObj.m_bIsAngularGridDirty = true;
			axisObj.InvalidateChart(1024u, null);
		}
		private static void OnAntiAliasingChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
		{
			AxisRoundBase axisObj = (AxisRoundBase)dependencyObject;
			bool bAntialiasing = (bool)e.NewValue;
			// The field comparison keeps a repeated value from triggering a redraw.
			if (axisObj.m_bAntialiasing == bAntialiasing)
			{
				return;
			}
			axisObj.m_bAntialiasing = bAntialiasing;
			axisObj.InvalidateChart(0u, null);
		}
		private static void OnVisibleChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
		{
			AxisRoundBase axisObj = (AxisRoundBase)dependencyObject;
			bool visible = (bool)e.NewValue;
			if (axisObj.m_bVisible == visible)
			{
				return;
			}
			axisObj.m_bVisible = visible;
			axisObj.InvalidateChart(1024u, null);
		}
		private static void OnAutoFormatLabelsChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
		{
			AxisRoundBase axisObj = (AxisRoundBase)dependencyObject;
			bool autoFormat = (bool)e.NewValue;
			// The next RebuildAngularGrid uses the new value to decide whether to raise
			// SupplyCustomAngleString.
			if (axisObj.m_bAutoFormatLabels == autoFormat)
			{
				return;
			}
			axisObj.m_bAutoFormatLabels = autoFormat;
			axisObj.InvalidateChart(1024u, null);
		}
		private static void OnTitleChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
		{
			AxisRoundBase axisObj = (AxisRoundBase)dependencyObject;
			RoundAxisTitle newValue = (RoundAxisTitle)e.NewValue;
			// The same object is ignored; a different one goes through SetTitle, which disposes
			// the old title.
			if (axisObj.m_title == newValue)
			{
				return;
			}
			axisObj.SetTitle(newValue);
			axisObj.InvalidateChart(1024u, null);
		}
		private static void OnUnitsChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
		{
			AxisRoundBase axisObj = (AxisRoundBase)dependencyObject;
			RoundAxisTitle newValue = (RoundAxisTitle)e.NewValue;
			// Same pattern as Title: a different object replaces and disposes the old units title.
			if (axisObj.m_units == newValue)
			{
				return;
			}
			axisObj.SetUnits(newValue);
			axisObj.InvalidateChart(1024u, null);
		}
		private static void OnAxisColorChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
		{
			AxisRoundBase axisObj = (AxisRoundBase)dependencyObject;
			Color newValue = (Color)e.NewValue;
			// Compares against the UI colour, not the render colour, since that is the form the
			// property holds.
			if (axisObj.m_axisColorUI == newValue)
			{
				return;
			}
			axisObj.SetAxisColor(newValue);
			axisObj.InvalidateChart(1024u, null);
		}
		private static void OnAxisThicknessChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
		{
			AxisRoundBase axisObj = (AxisRoundBase)dependencyObject;
			int newThickness = (int)e.NewValue;
			// The value arrives already coerced to at least 1. Both this check and
			// SetAxisThickness compare against m_iAxisThickness.
			if (axisObj.m_iAxisThickness == newThickness)
			{
				return;
			}
			if (axisObj.SetAxisThickness(newThickness))
			{
				axisObj.InvalidateChart(0u, null);
			}
		}
		private static void OnLabelTicksGapChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
		{
			AxisRoundBase axisObj = (AxisRoundBase)dependencyObject;
			double newValue = (double)e.NewValue;
			// Exact double comparison, so any difference at all leads to a layout invalidation.
			if (axisObj.m_dLabelTickGap == newValue)
			{
				return;
			}
			axisObj.m_dLabelTickGap = newValue;
			axisObj.InvalidateChart(1024u, null);
		}
		private static void OnAngularLabelsVisibleChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
		{
			AxisRoundBase axisObj = (AxisRoundBase)dependencyObject;
			bool newValue = (bool)e.NewValue;
			if (axisObj.m_bAngularLabelsVisible == newValue)
			{
				return;
			}
			axisObj.m_bAngularLabelsVisible = newValue;
			axisObj.InvalidateChart(1024u, null);
		}
		private static void OnAllowScalingChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
		{
			AxisRoundBase axisObj = (AxisRoundBase)dependencyObject;
			bool allowScaling = (bool)e.NewValue;
			// The nib-drag cursor in SetProperCursor depends on this field.
			if (axisObj.m_bAllowMouseScaling == allowScaling)
			{
				return;
			}
			axisObj.m_bAllowMouseScaling = allowScaling;
			axisObj.InvalidateChart(0u, null);
		}
		private static void OnScaleNibsChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
		{
			AxisRoundBase axisObj = (AxisRoundBase)dependencyObject;
			AxisDragNib newValue = (AxisDragNib)e.NewValue;
			// A different nib object goes through SetScaleNib, which disposes the old one, or
			// builds a default nib for null.
			if (axisObj.m_scaleNib == newValue)
			{
				return;
			}
			axisObj.SetScaleNib(newValue);
			axisObj.InvalidateChart(0u, null);
		}
		private static void OnMajorDivCountChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
		{
			AxisRoundBase axisObj = (AxisRoundBase)dependencyObject;
			int divCount = (int)e.NewValue;
			// Unlike the other callbacks, this one does not invalidate the chart; what follows a
			// count change is left to the derived SetGridDivCount.
			if (axisObj.m_iGridDivCount == divCount)
			{
				return;
			}
			axisObj.SetGridDivCount(divCount);
		}
		private static void OnAngularAxisMajorDivCountChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
		{
			AxisRoundBase axisObj = (AxisRoundBase)dependencyObject;
			int divCount = (int)e.NewValue;
			if (axisObj.m_iAngularAxisMajorDivCount == divCount)
			{
				return;
			}
			// Used by RebuildAngularGrid only when automatic division spacing is off.
			axisObj.m_iAngularAxisMajorDivCount = divCount;
			axisObj.InvalidateChart(1024u, null);
		}
		private static void OnAngularAxisCircleVisibleChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
		{
			AxisRoundBase axisObj = (AxisRoundBase)dependencyObject;
			bool visible = (bool)e.NewValue;
			if (axisObj.m_bAngularAxisCircleVisible == visible)
			{
				return;
			}
			// UpdateAngularAxisCircle skips rebuilding a hidden circle unless forced.
			axisObj.m_bAngularAxisCircleVisible = visible;
			axisObj.InvalidateChart(1024u, null);
		}
		private static void OnAngularAxisAutoDivSpacingChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
		{
			AxisRoundBase axisObj = (AxisRoundBase)dependencyObject;
			bool autoSpacing = (bool)e.NewValue;
			if (axisObj.m_bAngularAxisAutoDivSpacing == autoSpacing)
			{
				return;
			}
			// Switches RebuildAngularGrid between the snapped automatic spacing and the
			// count-limited manual spacing.
			axisObj.m_bAngularAxisAutoDivSpacing = autoSpacing;
			axisObj.InvalidateChart(1024u, null);
		}
		private static void OnLabelsFontChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
		{
			AxisRoundBase axisObj = (AxisRoundBase)dependencyObject;
			WpfFont newValue = (WpfFont)e.NewValue;
			// Skips only when the same non-null font is set again; a null value still goes on to
			// dispose and clear the current font.
			if (axisObj.m_labelsFontRef == newValue && newValue != null)
			{
				return;
			}
			if (axisObj.m_labelsFontRef != null)
			{
				// The axis disposes the previous font before taking the new one, so a font object
				// must not be shared with other owners that still need it.
				axisObj.m_labelsFontRef.Dispose();
				axisObj.m_labelsFontRef = null;
			}
			axisObj.m_labelsFontRef = newValue;
			// m_labelsFont is the form used for measuring and drawing; m_labelsFontRef is the
			// WPF-facing object behind the property.
			axisObj.m_labelsFont = ElvaRo.Common.InternalExtensions.InternalExtensions.ToSharedFont(axisObj.m_labelsFontRef);
			// Re-measures only when the chart, its m_rd and its amxcp are present and the
			// conversion produced a font; otherwise m_iTicktextHeight keeps its previous value, 10
			// by default.
			if (axisObj.m_chart.m_rd != null && axisObj.m_chart.amxcp != null && axisObj.m_labelsFont != null)
			{
				axisObj.m_iTicktextHeight = (int)axisObj.m_chart.amxcp(
					StringTable.Get(97708),
					axisObj.m_labelsFont)
				.Height;
			}
			// Flag 2u is the same flag ChildPropertyChanged adds for AxisTickStyle changes.
			axisObj.InvalidateChart(2u, null);
		}
		private static void OnGridVisibilityOrderChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
		{
			AxisRoundBase axisObj = (AxisRoundBase)dependencyObject;
			GridVisibilityOrder newValue = (GridVisibilityOrder)e.NewValue;
			// No equality check here: every delivered change updates the cached field and
			// invalidates with 0u.
			axisObj._gridVisibilityOrder = newValue;
			axisObj.InvalidateChart(0u, null);
		}

		/// <summary>
		/// Applies a new value of the diameter axis line visibility.
		///</summary>
		internal static void OnDiamAxisLineVisibleChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
		{
			// Internal and not registered with any property in this class; it mirrors the value
			// into m_bDiamAxisLineVisible and invalidates on a real change.
			AxisRoundBase axisObj = (AxisRoundBase)dependencyObject;
			bool diamAxisLineVisible = (bool)e.NewValue;
			if (axisObj.m_bDiamAxisLineVisible == diamAxisLineVisible)
			{
				return;
			}
			axisObj.m_bDiamAxisLineVisible = diamAxisLineVisible;
			axisObj.InvalidateChart(1024u, null);
		}
		#endregion


		#region inst

		/// <summary>
		/// When set, RebuildAngularGrid negates the step angle, so divisions and labels advance
		/// clockwise on screen instead of counter-clockwise.
		/// </summary>
		internal bool m_bReversed;
		/// <summary>
		/// Current mouse drag mode.
		/// </summary>
		[NonSerialized]
		internal DragMode m_dragMode;
		/// <summary>
		/// Element the mouse is currently over.
		/// </summary>
		internal MouseOverState m_mouseOverState;
		/// <summary>
		/// Element the mouse was over in the previous request.
		/// </summary>
		[NonSerialized]
		internal MouseOverState m_oldMouseOverState;
		[NonSerialized]
		internal RectangleRD m_rectTickText;

		/// <summary>
		/// The owning view; set by the owner-taking constructor and by SetSubNodeOwners, cleared in
		/// Dispose.
		/// </summary>
		internal ViewRoundBase m_ViewBase;

		private const string csLabelsTestString = "paTu";
		protected const double cdMinRange = 1e-300;
		[NonSerialized]
		internal RectangleRD m_rectNibMin;
		[NonSerialized]
		internal RectangleRD m_rectNibMax;
		/// <summary>
		/// WPF colour behind AxisColor; m_axisColor further down holds its converted render form.
		/// </summary>
		internal Color m_axisColorUI;
		internal RoundAxisTitle m_title;
		internal RoundAxisTitle m_units;
		/// <summary>
		/// Default label gap of 5 pixels, equal to the LabelTicksGap default.
		/// </summary>
		internal const double d_dLabelTicksGapDefault2D = 5d;
		/// <summary>
		/// Nib owned by this axis; replaced nibs are disposed in SetScaleNib and CreateScaleNibs.
		/// </summary>
		internal AxisDragNib m_scaleNib;
		[NonSerialized]
		internal VertexBuffer m_vertexBufferAngularGrid;
		[NonSerialized]
		internal VertexBuffer m_vertexBufferTickMarks;
		[NonSerialized]
		internal VertexBuffer m_vertexBufferCircle;
		[NonSerialized]
		internal VertexBuffer m_vertexBufferAxisLine;
		[NonSerialized]
		internal double m_diameter;
		[NonSerialized]
		internal List<BatchTextDrawItem> m_tickTextDataAngular;
		/// <summary>
		/// Rotation in radians that IsInsideScaleNibs2D undoes before its box test.
		/// </summary>
		internal double m_dAngleScaleNib;
		/// <summary>
		/// Field mirror of TickMarkLocation, read by ApplyMinMaxMargin and RebuildAngularGrid.
		/// </summary>
		internal RoundGridTickmarkLocation m_tickMarkLocation;
		internal AngularUnits m_angularUnitDisplay;
		internal GridOptionsAngular m_gridOptionsAngular;
		[NonSerialized]
		internal RectangleRD m_rectAmplitudeAxis;
		[NonSerialized]
		internal RectangleRD m_rectAmplitudeScaleMin;
		[NonSerialized]
		internal RectangleRD m_rectAmplitudeScaleMax;
		protected double m_dOrigVectorLen;
		/// <summary>
		/// Inner and outer radius, in pixels from m_pointCenter, of the ring that
		/// IsInsideAngularAxisDragArea treats as the angular axis; RebuildAngularGrid sets both.
		/// </summary>
		internal int m_iDrawRadiusInnerDragArea;
		internal int m_iDrawRadiusOuterDragArea;
		[NonSerialized]
		internal PointFloatRD m_pointCenter;
		/// <summary>
		/// Largest grid diameter that the view lays out for the axis, in pixels (ViewPolar and ViewSmith set it).
		/// </summary>
		internal double m_dGridDiameterMax;
		/// <summary>
		/// Rendered angles in radians; set them through AmplitudeAxisAngleRad and
		/// AngularAxisAngleRad so the degree properties and the angle-changed events follow.
		/// </summary>
		internal double m_dAmplitudeAxisRenderedAngleRad;
		internal double m_dAngularAxisRenderedAngleRad;
		[NonSerialized]
		internal bool m_bOwnedByPolarView;
		/// <summary>Range-changed events are raised only while this is set (cleared while a range is set in steps).</summary>
		internal bool m_bAllowRangeChangedEvent = true;
		/// <summary>
		/// WPF font and its shared conversion below; OnLabelsFontChanged and OnDeserialized rebuild
		/// m_labelsFont from this one.
		/// </summary>
		internal WpfFont m_labelsFontRef;
		internal SharedFont m_labelsFont;

		[NonSerialized]
		internal int m_iTicktextHeight = 10;
		[NonSerialized]
		internal ColorRD m_axisColor = (ColorRD)DefaultColors.PolarAxis;
		/// <summary>
		/// Field mirrors of the dependency properties, starting from the same defaults as the
		/// metadata so code that reads them before any callback sees matching values.
		/// </summary>
		internal bool m_bAutoFormatLabels = true;
		internal int m_iAxisThickness = 4;
		internal double m_dLabelTickGap = 5d;
		internal bool m_bAngularLabelsVisible = true;
		internal bool m_bAllowMouseScaling = true;
		internal double m_dMajorDivMagnitude = 1d;
		internal bool m_bAngularAxisCircleVisible = true;
		internal bool m_bAngularAxisAutoDivSpacing = true;
		internal int m_iAngularAxisMajorDivCount = 8;
		internal bool m_bDiamAxisLineVisible = true;
		[NonSerialized]
		internal bool m_bIsDirty = true;
		[NonSerialized]
		internal bool m_bIsAxisDirty = true;
		[NonSerialized]
		internal bool m_bIsAngularGridDirty = true;
		[NonSerialized]
		internal bool m_bIsAngularDirty = true;
		internal int m_iGridDivCount = 5;
		internal int m_iMarginOuter = 5;
		internal bool m_bAntialiasing = true;
		/// <summary>
		/// Cursors that SetProperCursor picks from; Dispose clears them.
		/// </summary>
		protected Cursor m_cursorNibScaleDrag = MouseCursors.SizeWE;
		protected Cursor m_cursorAxisDrag = MouseCursors.NoMoveHoriz;
		protected Cursor m_cursorCircDrag = MouseCursors.SizeAll;

		/// <summary>
		/// Mouse drag modes of the axis.
		/// </summary>
		internal enum DragMode
		{
			NothingClicked,
			AngularAxisClicked,
			CircleClicked,
			AmplitudeScaleArrowMinClicked,
			AmplitudeScaleArrowMaxClicked,
		}

		/// <summary>
		/// Axis elements the mouse can be over.
		/// </summary>
		internal enum MouseOverState
		{
			Nothing,
			AngularAxis,
			AmplitudeAxis,
			ScaleNibMin,
			ScaleNibMax,
			// Alternative names for the same states (AxisPolarBase/AxisSmithBase compare against them).
			Free = Nothing, OverCircumference = AngularAxis, OverAxis = AmplitudeAxis, OverScaleNibMin = ScaleNibMin, OverScaleNibMax = ScaleNibMax,
		}

		/// <summary>
		/// Settings for building the angular grid.
		/// </summary>
		internal struct AngularGridSettings
		{
			/// <summary>
			/// When false, RebuildAngularGrid allocates no tick points and builds no tick buffer.
			/// </summary>
			public bool TicksVisible;
			public float TickLineWidth;
			public int TickColor;
			/// <summary>
			/// Tick length in pixels; it also pushes the label ring and the drag ring outward or
			/// inward.
			/// </summary>
			public int TickLength;
			/// <summary>
			/// RebuildAngularGrid multiplies the diameter, not the radius, by this to place the
			/// inner end of each grid line: 0.5 puts it on the circle of diameter m_diameter, 0 at
			/// the centre.
			/// </summary>
			public float RadiusMultiplier;
			/// <summary>
			/// Enables the check that moves labels falling outside the view back inside, or drops
			/// them.
			/// </summary>
			public bool AutoHideLabels;
			/// <summary>
			/// Near shifts ticks by minus half their length and Far by plus half; Center leaves
			/// them where they are.
			/// </summary>
			public Alignment TickAlignment;
		}

		/// <summary>
		/// Construct calls this first, then pushes m_labelsFontRef into LabelsFontProperty.
		/// </summary>
		protected abstract void CreateLabelsFont();
		internal abstract PointFloatRD GetTitlePosition(BorderedFilledTitle title);
		public abstract PointFloat ValueToCoord(IPointRound value, bool useDIP = true);
		internal abstract AngularGridSettings GetSettingsForAngularGrid();
		internal abstract int GetTickLineLengthPx(); // the Polar and Smith (angpo) axes override it
		/// <summary>
		/// Receives MajorDivCount after validation and coercion, so the count is at least 1.
		/// </summary>
		protected abstract void SetGridDivCount(int NewCount);

		internal static void PointToOriginalRotation(PointFloat center, ref PointFloat point, double angle)
		{
			// Rotates point around center by angle radians, counter-clockwise on screen. y is
			// flipped into math orientation, rotated, then flipped back. Example: center (0,0),
			// point (10,0), angle π/2 gives rotX 0 and rotY 10, so the result is (0,-10), straight
			// up on screen.
			float dx = point.X - center.X;
			float dy = center.Y - point.Y;
			float rotX = (float)(dx * System.Math.Cos(angle) - dy * System.Math.Sin(angle));
			float rotY = (float)(dx * System.Math.Sin(angle) + dy * System.Math.Cos(angle));
			point.X = center.X + rotX;
			point.Y = center.Y - rotY;
		}
		internal static void PointToOriginalRotation(PointFloatRD center, ref PointFloatRD point, double angle)
		{
			// Same rotation for the rendering-definition point type, written back through the ref
			// parameter.
			float dx = point.X - center.X;
			float dy = center.Y - point.Y;
			float rotX = (float)(dx * System.Math.Cos(angle) - dy * System.Math.Sin(angle));
			float rotY = (float)(dx * System.Math.Sin(angle) + dy * System.Math.Cos(angle));
			point.X = center.X + rotX;
			point.Y = center.Y - rotY;
		}
		internal static PointFloatRD PointToOriginalRotation(PointFloatRD center, PointFloatRD point, double angle)
		{
			// Same rotation again, returning the rotated point.
			float dx = point.X - center.X;
			float dy = center.Y - point.Y;
			float rotX = (float)(dx * System.Math.Cos(angle) - dy * System.Math.Sin(angle));
			float rotY = (float)(dx * System.Math.Sin(angle) + dy * System.Math.Cos(angle));
			point.X = center.X + rotX;
			point.Y = center.Y - rotY;
			return point;
		}

		public override void SetProperCursor()
		{
			// Angular axis clicks leave the cursor as it is, and nib drags change it only while
			// mouse scaling is allowed.
			switch (m_dragMode)
			{
				case DragMode.NothingClicked:
					SetChartCursor(MouseCursors.Default);
					break;
				case DragMode.CircleClicked:
					SetChartCursor(m_cursorCircDrag);
					break;
				case DragMode.AmplitudeScaleArrowMinClicked:
					if (m_bAllowMouseScaling)
						SetChartCursor(m_cursorNibScaleDrag);
					break;
				case DragMode.AmplitudeScaleArrowMaxClicked:
					if (m_bAllowMouseScaling)
						SetChartCursor(m_cursorNibScaleDrag);
					break;
				case DragMode.AngularAxisClicked:
					break;
			}
		}

		internal PointFloatRD PointCenter
		{
			get { return m_pointCenter; }
			set
			{
				// Only a different centre marks the axis and angular geometry dirty, so assigning
				// the same point again keeps the buffers.
				if (value != m_pointCenter)
				{
					m_pointCenter = value;
					m_bIsAxisDirty = true;
					m_bIsAngularDirty = true;
				}
			}
		}

		protected AxisRoundBase(ViewRoundBase owner) : base(owner)
		{
			// m_ViewBase is set before Construct runs, so the defaults are built with the owner
			// already known.
			m_ViewBase = owner;
			Construct();
		}

		protected AxisRoundBase()
		{
			// Runs Construct without an owner view; m_ViewBase stays null until SetSubNodeOwners
			// assigns it.
			Construct();
		}

		internal AxisRoundBase(ViewPolarBase owner, bool isAmplitudeAxis) : base(owner)
		{
			// Unlike the other constructors, this one does not run Construct; it only sets
			// m_bOwnedByPolarView.
			m_bOwnedByPolarView = true;
		}

		protected virtual void Construct()
		{
			// Order matters: the Create methods fill the fields first, then SetCurrentValue pushes
			// each into its property. The change callbacks then find the field equal to the new
			// value and return early instead of disposing anything.
			CreateLabelsFont();
			CreateTitle();
			CreateUnits();
			CreateScaleNibs();
			CreateGridOptionsAngular();
			// Passes the default render colour through CalcColor into SetAxisColor, which converts
			// it back, so both colour fields agree.
			SetAxisColor(ChartTools.CalcColor(m_axisColor));
			// Set current values
			SetCurrentValue(LabelsFontProperty, m_labelsFontRef);
			SetCurrentValue(TitleProperty, m_title);
			SetCurrentValue(UnitsProperty, m_units);
			SetCurrentValue(ScaleNibsProperty, m_scaleNib);
			SetCurrentValue(GridAngularProperty, m_gridOptionsAngular);
			SetCurrentValue(AxisColorProperty, m_axisColorUI);
		}


		private void SetAxisColor(Color colorUI)
		{
			m_axisColorUI = colorUI;
			// Every colour change goes through here so that the UI and render forms are never out
			// of step.
			m_axisColor = ChartTools.CalcColor(m_axisColorUI);
		}


		[System.Runtime.Serialization.OnDeserialized]
		protected void OnDeserialized(StreamingContext context)
		{
			// dirty
			m_bIsDirty = true;
			m_bIsAxisDirty = true;
			m_bIsAngularGridDirty = true;
			m_bIsAngularDirty = true;
			// construction
			m_iTicktextHeight = 10;
			m_dragMode = DragMode.NothingClicked;
			m_oldMouseOverState = MouseOverState.Nothing;
			m_rectNibMin = new RectangleRD();
			m_rectNibMax = new RectangleRD();
			m_rectTickText = new RectangleRD();
			m_pointCenter = new PointFloatRD();
			_gridVisibilityOrder = defaultGridVisibilityOrder;
			m_diameter = 0;
			m_tickTextDataAngular = null;
			m_rectAmplitudeAxis = new RectangleRD();
			m_rectAmplitudeScaleMin = new RectangleRD();
			m_rectAmplitudeScaleMax = new RectangleRD();

			SetAxisColor(m_axisColorUI);

			// m_units and m_title must be non-null at this point; their render colours are
			// recomputed from the serialized UI colours.
			m_units.m_color = ChartTools.CalcColor(m_units.m_colorUI);
			m_title.m_color = ChartTools.CalcColor(m_title.m_colorUI);

			// Labels
			m_labelsFont = ElvaRo.Common.InternalExtensions.InternalExtensions.ToSharedFont(m_labelsFontRef);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Owned children such as the fonts, titles, grid options, label items and nib are
				// disposed only when disposing is true. The references below are cleared on both
				// paths before base.Dispose runs.
				FreeDrawData();
				if (m_labelsFontRef != null)
				{
					m_labelsFontRef.Dispose();
				}
				if (m_title != null)
				{
					m_title.Dispose();
				}
				if (m_units != null)
				{
					m_units.Dispose();
				}
				if (m_gridOptionsAngular != null)
				{
					m_gridOptionsAngular.Dispose();
				}
				if (m_tickTextDataAngular != null)
				{
					ExtensionsClass.DisposeAllAndClear(m_tickTextDataAngular);
				}
				if (m_scaleNib != null)
				{
					m_scaleNib.Dispose();
				}
			}
			// clear list objects
			m_cursorAxisDrag = null;
			m_cursorCircDrag = null;
			m_cursorNibScaleDrag = null;
			m_scaleNib = null;
			m_tickTextDataAngular = null;
			m_gridOptionsAngular = null;
			m_units = null;
			m_title = null;
			m_labelsFontRef = null;
			m_labelsFont = null;
			m_vertexBufferTickMarks = null;
			m_ViewBase = null;
			base.Dispose(disposing);
		}

		internal virtual void FreeDrawData()
		{
			// dispose
			VertexBuffer.DisposeAndNull(ref m_vertexBufferAxisLine);
			// Releasing buffers also marks the circle, the grid and the axis dirty, so the next
			// render rebuilds them.
			VertexBuffer.DisposeAndNull(ref m_vertexBufferAngularGrid);
			global::ElvaRo.RenderingEngine.DrawData.Dispose(m_vertexBufferTickMarks);
			VertexBuffer.DisposeAndNull(ref m_vertexBufferCircle);

			// reset 'dirty' flags
			m_bIsAngularGridDirty = true;
			m_bIsAngularDirty = true;
			m_bIsAxisDirty = true;
			m_vertexBufferTickMarks = null;
		}

		/// <summary>
		/// Assigns the parent node of the axis.
		/// </summary>
		internal override bool SetSubNodeOwners(IChartNodeInt sender)
		{
			// The chart is captured before the base call so that a change of chart can be detected
			// afterwards.
			LightningChart chart = m_chart;
			bool updatedAnything = base.SetSubNodeOwners(sender);
			bool bInvalidateAll = chart != m_chart;

			if (sender != null)
			{
				ViewRoundBase asV = sender as ViewRoundBase;
				// A non-null owner must be a ViewRoundBase; anything else throws
				// ArgumentException.
				if (asV == null)
				{
					throw new global::System.ArgumentException(StringTable.Get(97438));
				}
				m_ViewBase = asV;
			}

			if (m_ViewBase != sender)
			{
				updatedAnything = true;
				m_ViewBase = sender as ViewRoundBase;
				PointCenter = m_ViewBase.DrawingCenter;
			}

			// Moving to another chart invalidates every cached geometry of this axis.
			if (bInvalidateAll)
			{
				// update all
				m_bIsAngularGridDirty = true;
				m_bIsAxisDirty = true;
				m_bIsAngularDirty = true;
			}

			return updatedAnything;
		}

		private void CreateTitle()
		{
			// Any previous title is disposed before the default is built, so calling this again
			// does not keep the old object.
			m_title?.Dispose();

			// create
			m_title = new RoundAxisTitle(this);

			// apply defaults
			m_title.m_strTitleText = StringTable.Get(97444);
			m_title.m_dAngle = 0;
			// The default colour is applied first so that CalculateGradient works on it; the
			// result, shifted toward ARGB(200,0,0,0) with 50, then replaces it.
			ChartTools.SetColorAndUpdateColorRD(ref m_title.m_colorUI, DefaultColors.AxisTitle, ref m_title.m_color);
			Color newColor = ChartTools.CalcColor(m_title.m_color.CalculateGradient(ColorRD.FromArgb(200, 0, 0, 0), 50));
			ChartTools.SetColorAndUpdateColorRD(ref m_title.m_colorUI, newColor, ref m_title.m_color);
			m_title.m_shadow.m_style = TextShadowStyle.Off;
			m_title.m_shadow.m_offset.m_iX = 1;
			m_title.m_shadow.m_offset.m_iY = 1;
			// Title defaults: a radial offset of 50 percent and bottom vertical alignment.
			m_title.m_iRadialOffsetPercentage = 50;
			m_title.m_enumVertAlign = AlignmentVertical.Bottom;

			// Set current values
			m_title.SetCurrentValue(RoundAxisTitle.TextProperty, m_title.m_strTitleText);
			m_title.SetCurrentValue(RoundAxisTitle.AngleProperty, m_title.m_dAngle);
			m_title.SetCurrentValue(RoundAxisTitle.ColorProperty, m_title.m_colorUI);
			m_title.m_shadow.SetCurrentValue(TextShadow.DropColorProperty, m_title.m_shadow.m_colorUI);
			m_title.m_shadow.SetCurrentValue(TextShadow.StyleProperty, m_title.m_shadow.m_style);
			m_title.m_shadow.m_offset.updatePropertyValues();
			m_title.SetCurrentValue(RoundAxisTitle.RadialOffsetPercentageProperty, m_title.m_iRadialOffsetPercentage);
			m_title.SetCurrentValue(RoundAxisTitle.VerticalAlignProperty, m_title.m_enumVertAlign);
			SetCurrentValue(TitleProperty, m_title);
		}
		private void CreateUnits()
		{
			m_units?.Dispose();

			// create
			m_units = new RoundAxisTitle(this);

			// apply defaults
			m_units.m_strTitleText = StringTable.Get(97455);
			// Units defaults: angle 90, a radial offset of 100 percent plus 25 pixels, centred
			// vertically. Its colour is set from the render side, the reverse of the title.
			m_units.m_dAngle = 90;
			ChartTools.SetColorAndUpdateColorWPF(ref m_units.m_color, ChartTools.CalcColor(DefaultColors.AxisUnits), ref m_units.m_colorUI);
			m_units.m_shadow.m_style = TextShadowStyle.Off;
			m_units.m_iRadialOffsetPercentage = 100;
			m_units.m_iRadialOffsetPixels = 25;
			m_units.m_enumVertAlign = AlignmentVertical.Center;

			// Set current values
			m_units.SetCurrentValue(RoundAxisTitle.TextProperty, m_units.m_strTitleText);
			m_units.SetCurrentValue(RoundAxisTitle.AngleProperty, m_units.m_dAngle);
			m_units.m_shadow.SetCurrentValue(TextShadow.StyleProperty, m_units.m_shadow.m_style);
			m_units.SetCurrentValue(RoundAxisTitle.RadialOffsetPercentageProperty, m_units.m_iRadialOffsetPercentage);
			m_units.SetCurrentValue(RoundAxisTitle.RadialOffsetPixelsProperty, m_units.m_iRadialOffsetPixels);
			m_units.SetCurrentValue(RoundAxisTitle.VerticalAlignProperty, m_units.m_enumVertAlign);
			SetCurrentValue(UnitsProperty, m_units);
		}
		private void CreateScaleNibs()
		{
			if (m_scaleNib != null)
			{
				m_scaleNib.Dispose();
			}
			// Any size object that the nib constructor created is disposed before the default 8 by
			// 4 size replaces it.
			m_scaleNib = new AxisDragNib(this);
			if (m_scaleNib.m_size != null)
			{
				m_scaleNib.m_size.Dispose();
			}
			m_scaleNib.m_size = new SizeDoubleXY(m_scaleNib, 8, 4);

			m_scaleNib.SetCurrentValue(AxisDragNib.SizeProperty, m_scaleNib.m_size);
			SetCurrentValue(ScaleNibsProperty, m_scaleNib);
		}
		protected virtual void CreateGridOptionsAngular()
		{
			m_gridOptionsAngular?.Dispose();
			m_gridOptionsAngular = new GridOptionsAngular(this);
			// Keeps the options' default RGB but divides the alpha by 3 using integer division;
			// for example, 255 becomes 85. The line pattern is forced to solid.
			Color newColor = ChartTools.CalcColor(ColorRD.FromArgb(
				m_gridOptionsAngular.m_color.A / 3,
				m_gridOptionsAngular.m_color.R,
				m_gridOptionsAngular.m_color.G,
				m_gridOptionsAngular.m_color.B));

			ChartTools.SetColorAndUpdateColorRD(ref m_gridOptionsAngular.m_colorUI, newColor, ref m_gridOptionsAngular.m_color);
			m_gridOptionsAngular.m_enumPattern = LinePattern.Solid;

			// Set current values
			m_gridOptionsAngular.SetCurrentValue(GridOptions.ColorProperty, m_gridOptionsAngular.m_colorUI);
			m_gridOptionsAngular.SetCurrentValue(GridOptions.PatternProperty, m_gridOptionsAngular.m_enumPattern);
			SetCurrentValue(GridAngularProperty, m_gridOptionsAngular);
		}
		private void SetGridOptionsAngular(GridOptionsAngular gridAngular)
		{
			// The previous options are disposed unless the same object is passed; a null value
			// falls back to freshly built defaults.
			if (m_gridOptionsAngular != null && m_gridOptionsAngular != gridAngular)
			{
				m_gridOptionsAngular.Dispose();
			}
			if (gridAngular == null)
			{
				CreateGridOptionsAngular();
				return;
			}
			m_gridOptionsAngular = gridAngular;
			m_gridOptionsAngular?.SetSubNodeOwners(this);
		}
		private void SetTitle(RoundAxisTitle title)
		{
			// The old title is disposed only when a different object replaces it; the new one, or
			// null, becomes m_title and is re-parented to this axis.
			if (m_title != null && m_title != title)
			{
				m_title.Dispose();
			}
			m_title = title;
			m_title?.SetSubNodeOwners(this);
		}
		private void SetUnits(RoundAxisTitle units)
		{
			// Same replace-and-dispose rule as SetTitle, for the units title.
			if (m_units != null && m_units != units)
			{
				m_units.Dispose();
			}
			m_units = units;
			m_units?.SetSubNodeOwners(this);
		}
		private bool SetMarginOuter(int marginOuter)
		{
			// Returns whether the margin changed, so that OnMarginOuterChanged invalidates only
			// then. ApplyMinMaxMargin subtracts the margin on both sides.
			if (m_iMarginOuter == marginOuter)
			{
				return false;
			}
			m_iMarginOuter = marginOuter;
			m_bIsAxisDirty = true;
			m_bIsAngularDirty = true;
			// The null-conditional lets an axis without an owner view take the new margin without
			// calling mtyjv.
			m_ViewBase?.mtyjv();
			return true;
		}
		private void SetScaleNib(AxisDragNib nib)
		{
			// Same replace-and-dispose rule as SetTitle, except that null makes CreateScaleNibs
			// build a default nib.
			if (m_scaleNib != null && m_scaleNib != nib)
			{
				m_scaleNib.Dispose();
			}
			m_scaleNib = nib;
			if (m_scaleNib != null)
			{
				m_scaleNib.SetSubNodeOwners(this);
			}
			else
			{
				CreateScaleNibs();
			}
		}
		private bool SetTickMarkLocation(RoundGridTickmarkLocation tickMarkLocation)
		{
			// Returns true only on a change, after calling the view's mtyjv and marking the
			// angular geometry dirty.
			if (m_tickMarkLocation != tickMarkLocation)
			{
				m_tickMarkLocation = tickMarkLocation;
				m_ViewBase?.mtyjv();
				m_bIsAngularDirty = true;
				return true;
			}
			return false;
		}
		private bool SetAxisThickness(int thickness)
		{
			// Returns false for an unchanged thickness; otherwise it calls mtyjv on the view and
			// marks the angular geometry dirty.
			if (m_iAxisThickness == thickness)
			{
				return false;
			}
			m_iAxisThickness = thickness;
			m_ViewBase?.mtyjv();
			m_bIsAngularDirty = true;
			return true;
		}

		/// <summary>
		/// Rebuilds the angular axis circle when it is visible and out of date, or when forced.
		/// </summary>
		internal void UpdateAngularAxisCircle(bool forceUpdate = false)
		{
			// Without a view, the zoom state counts as dirty, so a visible circle is rebuilt.
			bool zoomScaleDirty = true;
			if (m_ViewBase != null)
			{
				zoomScaleDirty = m_ViewBase.m_bZoomScaleDirty;
			}
			// A hidden circle is rebuilt only when forced; a visible one is rebuilt when the
			// angular geometry is dirty, no buffer exists yet, or the view's zoom scale changed.
			if ((m_bAngularAxisCircleVisible && (m_bIsAngularDirty || m_vertexBufferCircle == null || zoomScaleDirty)) || forceUpdate)
			{
				double radius = m_diameter / 2;
				PointFloatRD[] circlePoints = null;
				RectangleRD circleBounds = new RectangleRD();
				double thickness = m_iAxisThickness;
				// A full 0 to 2π sector whose outer radius is half the diameter plus the axis
				// thickness; for a diameter of 200 and a thickness of 4 that is 104 pixels.
				m_chart.m_rd.MakeCircleSectorDrawData(m_pointCenter, 0, 2 * System.Math.PI, 0, 0, radius + thickness, m_axisColor, m_axisColor, m_iAxisThickness, ref circlePoints, ref circleBounds, ref m_vertexBufferCircle);
				m_bIsAngularDirty = false;
			}
		}

		/// <summary>
		/// Sets the amplitude axis rendered angle. Valid values are (-pi/2, pi/2]. The variable is not coerced, invalid
		/// values will cause some weird behavior.
		/// </summary>
		/// <value>The amplitude axis angle.</value>
		internal double AmplitudeAxisAngleRad
		{
			get { return m_dAmplitudeAxisRenderedAngleRad; }
			set
			{
				// Exact equality check. A change updates the read-only degree property before
				// raising AmplitudeAxisAngleChanged, so handlers read the new degrees.
				if (value == m_dAmplitudeAxisRenderedAngleRad)
				{
					return;
				}
				m_dAmplitudeAxisRenderedAngleRad = value;
				SetValue(AmplitudeAxisRenderedAngleKey, m_dAmplitudeAxisRenderedAngleRad.RadToDeg());
				m_bIsAxisDirty = true;
				m_bIsAngularGridDirty = true;
				RaiseAmplitudeAxisAngleChanged();
			}
		}
		/// <summary>
		/// Sets the angular axis rendered angle. Valid values are (-pi/2, pi/2]. The variable is not coerced, invalid
		/// values will cause some weird behavior.
		/// </summary>
		/// <value>The angular axis angle.</value>
		internal double AngularAxisAngleRad
		{
			get { return m_dAngularAxisRenderedAngleRad; }
			set
			{
				// Same pattern as AmplitudeAxisAngleRad; for example, π/2 shows up as 90 in
				// AngularAxisRenderedAngle and in the event arguments.
				if (value == m_dAngularAxisRenderedAngleRad)
				{
					return;
				}
				m_dAngularAxisRenderedAngleRad = value;
				SetValue(AngularAxisRenderedAngleKey, m_dAngularAxisRenderedAngleRad.RadToDeg());
				m_bIsAngularDirty = true;
				m_bIsAngularGridDirty = true;
				RaiseAngularAxisAngleChanged();
			}
		}

		public override bool IsPositionOver(int x, int y, bool useDIP = false)
		{
			// The drag areas are stored in pixels, so positions given in DIPs are converted first.
			if (useDIP)
			{
				UserInteractiveObject.ConvertDIPsToPixels(ref x, ref y);
			}
			// The non-short-circuit | runs both hit tests even when the first one already matches.
			return IsInsideAngularAxisDragArea(x, y) | IsInsideAmplitudeAxisDragArea(x, y);
		}

		/// <summary>
		/// When limited to the view, both results are clamped to the view's perpendicular distance;
		/// otherwise the inputs pass through unchanged. Named for its caller (Sector); the view's clip
		/// radius is ViewRoundBase.mtyiw.
		/// </summary>
		internal void mucyw(out double minResult, out double maxResult, double minValue, double maxValue, bool limitToView)
		{
			if (limitToView)
			{
				// Example: with mtyiw at 150 and inputs 20 and 300, the results are 20 and 150.
				var maxPerpendicularAngleDistance = m_ViewBase.mtyiw;
				maxResult = Math.Min(maxValue, maxPerpendicularAngleDistance);
				minResult = Math.Min(minValue, maxPerpendicularAngleDistance);
			}
			else
			{
				maxResult = maxValue;
				minResult = minValue;
			}
		}

		internal double ApplyMinMaxMargin(double length)
		{
			// Removes the margin and the axis thickness on both sides. Example: length 400, margin
			// 5 and thickness 4 gives 400 - 18 = 382.
			length -= (m_iMarginOuter + m_iAxisThickness) * 2f;
			// Without a chart no text can be measured, so only the margin and the thickness are
			// removed.
			if (m_chart == null)
			{
				return length;
			}
			// A height of 0 means the sample text has not been measured; it is measured once and
			// cached. An empty rectangle is stored when measuring is not possible.
			if (m_rectTickText.Height == 0)
			{
				// Calculate height of ticks
				if (m_labelsFont != null
					&& m_chart.m_rd != null
					&& m_chart.amxcp != null)
				{
					m_rectTickText = m_chart.amxcp(
					StringTable.Get(97501),
					m_labelsFont);
				}
				else
				{
					m_rectTickText = new RectangleRD();
				}
			}
			if (m_tickMarkLocation == RoundGridTickmarkLocation.Outside)
			{
				// Outside ticks need room for a label row on both sides. Continuing the example
				// with a label height of 12 and a base extra of 0: 382 - 24 = 358.
				length -= (m_rectTickText.Height + ApplyMinMaxMarginThickness()) * 2f;
			}
			if (!m_bAngularAxisCircleVisible)
			{
				// With the circle hidden, one thickness is given back, so the same example would
				// yield 362.
				length += m_iAxisThickness;
			}
			return length;
		}
		internal virtual int ApplyMinMaxMarginThickness()
		{
			// Derived axes can return extra pixels per side for the Outside case; the base class
			// adds none.
			return 0; // no additonal spacing for angular
		}

		/// <summary>
		/// Calls the base class's content change handler and invalidates the angular grid
		/// </summary>
		internal override void ChildPropertyChanged(object sender, object args, uint flags, string propName)
		{
			if (args is AxisTickStyle)
			{
				// AxisTickStyle changes add flag 2u, the same flag that a labels-font change
				// passes.
				flags |= 2u;
			}
			// A change coming from the angular grid options drops the grid buffer at once, so
			// stale geometry cannot be drawn before RebuildAngularGrid runs.
			if (args == m_gridOptionsAngular)
			{
				m_bIsAngularGridDirty = true;
				if (m_vertexBufferAngularGrid != null)
				{
					m_vertexBufferAngularGrid.Dispose();
				}
				m_vertexBufferAngularGrid = null;
			}
			// Forwards with this axis as the sender, not the original child.
			base.ChildPropertyChanged(this, args, flags, propName);
		}

		[global::System.ComponentModel.DescriptionAttribute("Event to format angle as a custom string.")]
		public event SupplyCustomAngleStringEventHandler SupplyCustomAngleString;
		/// <summary>
		/// The delegate to use for handlers that receive the SupplyCustomAngleString event.
		/// </summary>
		[DescriptionAttribute("The delegate to use for handlers that receive the SupplyCustomAngleString event.")]
		public delegate void SupplyCustomAngleStringEventHandler(object sender, SupplyCustomAngleStringEventArgs e);

		public event AngleChangedEventHandler AmplitudeAxisAngleChanged;
		public event AngleChangedEventHandler AngularAxisAngleChanged;
		public delegate void AngleChangedEventHandler(object sender, AngleChangedEventArgs e);
		internal void MeasureTickTextHeight()
		{
			// Unlike OnLabelsFontChanged, this does not check m_chart, m_rd, amxcp or the font
			// first, so callers must make sure they exist. The height is truncated to an int.
			m_iTicktextHeight = (int)m_chart.amxcp(
				StringTable.Get(97487),
				m_labelsFont)
			.Height;
		}

		internal void RaiseAmplitudeAxisAngleChanged()
		{
			if (AmplitudeAxisAngleChanged != null)
			{
				// Passes the degree value read from the read-only property, not the radian field.
				AmplitudeAxisAngleChanged(this, new AngleChangedEventArgs
				{
					Angle = AmplitudeAxisRenderedAngle,
					Axis = this
				});
			}
		}
		internal void RaiseAngularAxisAngleChanged()
		{
			if (AngularAxisAngleChanged != null)
			{
				AngularAxisAngleChanged(this, new AngleChangedEventArgs
				{
					Angle = AngularAxisRenderedAngle,
					Axis = this
				});
			}
		}
		internal bool IsInsideScaleNibs2D(RectangleRD nibMinNibMaxMaxArr, UserInteractiveDeviceEventArgs e)
		{
			// Undoes the nib rotation for both the rectangle's X,Y, treated as the box centre, and
			// the current mouse position, then tests an upright box of the rectangle's width and
			// height.
			double rotAngle = m_dAngleScaleNib;
			PointFloatRD pointOrig = new PointFloatRD(nibMinNibMaxMaxArr.X, nibMinNibMaxMaxArr.Y);
			PointToOriginalRotation(m_pointCenter, ref pointOrig, -rotAngle);
			float x = m_iMouseX;
			float y = m_iMouseY;
			PointFloatRD pTemp = new PointFloatRD(x, y);
			PointToOriginalRotation(m_pointCenter, ref pTemp, -rotAngle);
			x = pTemp.X;
			y = pTemp.Y;

			// width and height halved
			float w = nibMinNibMaxMaxArr.Width / 2;
			float h = nibMinNibMaxMaxArr.Height / 2;


			// Both edges are inclusive; a 10 by 6 box around (50,50) accepts x from 45 to 55 and y
			// from 47 to 53.
			bool ret = ((pointOrig.X - w) <= x && x <= (pointOrig.X + w) &&
			  (pointOrig.Y - h) <= y && y <= (pointOrig.Y + h));


			return ret;
		}
		internal bool IsInsideAmplitudeAxisDragArea(int x, int y)
		{
			// The stored rectangle's X,Y is the box centre; it and the tested point are both
			// rotated back by the amplitude axis angle.
			PointFloatRD pointOrig = new PointFloatRD(
							m_rectAmplitudeAxis.X,
							m_rectAmplitudeAxis.Y);
			PointToOriginalRotation(
				m_pointCenter,
				ref pointOrig,
				-m_dAmplitudeAxisRenderedAngleRad);
			float x_ = x;
			float y_ = y;
			PointFloatRD pTemp = new PointFloatRD(x_, y_);
			PointToOriginalRotation(
				m_pointCenter,
				ref pTemp,
				-m_dAmplitudeAxisRenderedAngleRad);
			x_ = pTemp.X;
			y_ = pTemp.Y;

			// width and height halved
			float w = m_rectAmplitudeAxis.Width / 2f;
			float h = m_rectAmplitudeAxis.Height / 2f;
			// Adds 2 pixels of tolerance above and below. Example: height 6 accepts y within ±5 of
			// the centre after unrotation.
			bool ret = ((pointOrig.X - w) <= x_ && x_ <= (pointOrig.X + w) &&
						(pointOrig.Y - h - 2) <= y_ && y_ <= (pointOrig.Y + h + 2));
			return ret;
		}
		internal bool IsInsideAngularAxisDragArea(int x, int y)
		{
			// Ring test: the distance from the centre must lie between the inner and outer drag
			// radii, both inclusive. Example: centre (100,100), point (130,140) is 50 away, which
			// is inside a ring of 45 to 60.
			double dx = x - m_pointCenter.X;
			double dy = m_pointCenter.Y - y;
			double vectorLength = global::System.Math.Sqrt(dx * dx + dy * dy);
			bool insideAngularDragArea = (m_iDrawRadiusInnerDragArea <= vectorLength) &&
					  (vectorLength <= m_iDrawRadiusOuterDragArea);
			return insideAngularDragArea;
		}
		protected void AngleToString(SupplyCustomAngleStringEventArgs args)
		{
			// Handlers may change AngleAsString and LabelAngle in place; with no handler the
			// arguments stay as they were filled.
			if (SupplyCustomAngleString != null)
			{
				SupplyCustomAngleString(this, args);
			}
		}
		protected void RebuildAngularGrid()
		{
			// Returns without rebuilding when the view reference is invalid; m_bIsAngularGridDirty
			// then stays set.
			if (CheckIfInvalidRefAndComplain(m_ViewBase))
			{
				return;
			}

			AngularGridSettings settings = GetSettingsForAngularGrid();

			// Old grid and tick buffers are released first; if ticks and grid are both hidden,
			// they stay null after the rebuild.
			global::ElvaRo.RenderingEngine.DrawData.Dispose(m_vertexBufferAngularGrid);
			m_vertexBufferAngularGrid = null;
			global::ElvaRo.RenderingEngine.DrawData.Dispose(m_vertexBufferTickMarks);
			m_vertexBufferTickMarks = null;
			double renderDiameter = m_diameter;
			double renderRadius = renderDiameter / 2;
			int divMajorThickness = settings.TickLength;
			// Horizontal gap between the view edge and the circle; for a view 500 wide and a
			// diameter of 400 it is 50. Auto-hide widens the view rectangle by this much on each
			// side.
			float dFromBorderOrigin = (float)(((m_ViewBase != null ? m_ViewBase.ViewSize.X : 0) - m_diameter) / 2);

			double magicScaler = 1;
			SharedFont labelsFont = m_labelsFont;
			// Measures a sample string so that its width can stand for one label's width around
			// the ring.
			m_rectTickText = m_chart.amxcp(
				StringTable.Get(97507),
				labelsFont);
			// Inside: the drag ring ends at the circle and reaches inward by the thickness, the
			// tick length and the font height. Outside: it starts at the circle, pushed out by the
			// thickness when the circle is visible, and reaches outward by the same amount.
			if (m_tickMarkLocation == RoundGridTickmarkLocation.Inside)
			{
				m_iDrawRadiusOuterDragArea = (int)renderRadius;
				m_iDrawRadiusInnerDragArea = (int)(renderRadius - m_iAxisThickness - divMajorThickness - m_labelsFont.Height);
				// magicScaler first counts how many sample-label widths fit around the ring; for
				// an inner radius of 200 and a width of 30 that is about 41.9.
				magicScaler = m_iDrawRadiusInnerDragArea * 2f * System.Math.PI / m_rectTickText.Width;
			}
			else if (m_tickMarkLocation == RoundGridTickmarkLocation.Outside)
			{
				if (m_bAngularAxisCircleVisible)
				{
					renderRadius += m_iAxisThickness;
				}
				m_iDrawRadiusInnerDragArea = (int)renderRadius;
				m_iDrawRadiusOuterDragArea = (int)(renderRadius + m_iAxisThickness + divMajorThickness + m_labelsFont.Height);
				magicScaler = m_iDrawRadiusOuterDragArea * 2f * System.Math.PI / m_rectTickText.Width;
			}
			// Angle covered by one label width; 2π / 41.9 is about 0.15 radians.
			double stepAngleRaw = 2 * System.Math.PI / magicScaler;
			int multiply = 4;
			double degreesDiv;
			if (m_bAngularAxisAutoDivSpacing)
			{
				// Automatic: four label widths in whole degrees, snapped up to 2, 5, 10, 30, 60,
				// 90, 120 or 180. Example: 0.15 × 4 = 0.6 radians, about 34.4 degrees, truncated
				// to 34, which snaps to 60.
				degreesDiv = (int)MathRoutines.RadiansAsDegrees(stepAngleRaw * multiply) % 360;

				if (degreesDiv <= 2)
				{
					degreesDiv = 2;
				}
				else if (degreesDiv <= 5)
				{
					degreesDiv = 5;
				}
				else if (degreesDiv <= 10)
				{
					degreesDiv = 10;
				}
				else if (degreesDiv <= 30)
				{
					degreesDiv = 30;
				}
				else if (degreesDiv <= 60)
				{
					degreesDiv = 60;
				}
				else if (degreesDiv <= 90)
				{
					degreesDiv = 90;
				}
				else if (degreesDiv <= 120)
				{
					degreesDiv = 120;
				}
				else
				{
					degreesDiv = 180;
				}
			}
			else
			{
				// Manual: two label widths in whole degrees, raised to 360 /
				// AngularAxisMajorDivCount when smaller. Example: 17 measured degrees with a count
				// of 8 gives 45.
				multiply = 2;
				int temp = (int)MathRoutines.RadiansAsDegrees(stepAngleRaw * multiply) % 360;
				double minSpacing = 360.0 / m_iAngularAxisMajorDivCount;
				if (minSpacing > temp)
				{
					degreesDiv = minSpacing; // need to respect given sectioncount
				}
				else
				{
					degreesDiv = temp;
				}
			}

			// magicScaler now becomes the division count, rounded to the nearest integer and at
			// least 1: 60 degrees gives 6, and 17 degrees gives round(21.2) = 21.
			stepAngleRaw = MathRoutines.DegreesAsRadians(degreesDiv);
			magicScaler = (int)System.Math.Round(2 * System.Math.PI / stepAngleRaw);
			if (magicScaler < 1)
			{
				magicScaler = 1;
			}
			PointFloatRD[] pointArr = null;
			if (settings.TicksVisible)
			{
				// Points come in pairs, one pair per division: tick start and tick end.
				pointArr = new PointFloatRD[(int)magicScaler * 2]; // tick marks
			}
			// Grid line pairs: index 2i holds the inner end at the RadiusMultiplier radius and
			// 2i+1 holds the outer end at the tick start.
			PointFloatRD[] pointLinesArr = new PointFloatRD[(int)magicScaler * 2]; // sector lines
			double renderAngle = m_dAngularAxisRenderedAngleRad;
			double sectionBaseAngle = renderAngle;
			if (m_bReversed)
			{
				// Negating the step makes the loop walk clockwise on screen.
				stepAngleRaw = -stepAngleRaw;
			}
			// Starts at the tick-start radius and is moved below by the tick length and the offset
			// to the far end of the ticks.
			double diamDiffCounterDivs = renderRadius;
			if (m_tickTextDataAngular != null)
			{
				ExtensionsClass.DisposeAllAndClear(m_tickTextDataAngular);
			}
			m_tickTextDataAngular = new List<BatchTextDrawItem>();

			// calculate tick offset
			double tickOffset = 0;
			// divMajorThickness / 2 is integer division, so a tick length of 5 gives an offset of
			// ±2, not ±2.5.
			switch (settings.TickAlignment)
			{
				case Alignment.Near:
					tickOffset = -divMajorThickness / 2;
					break;
				case Alignment.Far:
					tickOffset = divMajorThickness / 2;
					break;
				case Alignment.Center:
					tickOffset = 0;
					break;
			}
			double m = 0;
			// m is +1 for Outside and -1 for Inside; it decides which side of the ticks the labels
			// go on.
			if (m_tickMarkLocation == RoundGridTickmarkLocation.Outside)
			{
				// Outside
				renderRadius += tickOffset;
				diamDiffCounterDivs += divMajorThickness + tickOffset;
				m = 1;
			}
			else if (m_tickMarkLocation == RoundGridTickmarkLocation.Inside)
			{
				// Inside
				renderRadius -= tickOffset;
				diamDiffCounterDivs -= divMajorThickness + tickOffset;
				m = -1;
			}
			// Label centre radius: tick end plus half the font height plus the gap, in direction
			// m. Example: Outside, ticks ending at 210, font height 12, gap 5 gives 210 + 6 + 5 =
			// 221.
			double labelRadius = diamDiffCounterDivs + (m_labelsFont.Height / 2f + m_dLabelTickGap) * m;
			double minMaxMarginedChainRadius = renderDiameter * settings.RadiusMultiplier;
			// Labels are built only inside this loop, so with ticks and grid both hidden no labels
			// are produced either.
			if (settings.TicksVisible || (m_gridOptionsAngular != null && m_gridOptionsAngular.m_bVisible))
			{
				RectangleRD rectDisplayed = new RectangleRD(0, 0, m_ViewBase.ViewSize.X, m_ViewBase.ViewSize.Y);
				bool correctSize = true;

				for (int i = 0; i < magicScaler; i++)
				{
					PointFloatRD diamEndDivs;
					diamEndDivs = new PointFloatRD();
					PointFloatRD diamPointChain;
					diamPointChain = new PointFloatRD();
					// y = sin(x), x = cos(x)
					float cosAngle = (float)System.Math.Cos(sectionBaseAngle);
					float sinAngle = (float)System.Math.Sin(sectionBaseAngle);
					// tick start
					diamPointChain.X = (float)(m_pointCenter.X + (renderRadius * cosAngle));
					diamPointChain.Y = (float)(m_pointCenter.Y - (renderRadius * sinAngle));
					if (settings.TicksVisible)
					{
						pointArr[i * 2] = diamPointChain;
					}
					pointLinesArr[i * 2 + 1] = diamPointChain;

					// main diam
					diamPointChain = new PointFloatRD();
					diamPointChain.X = (float)(m_pointCenter.X + (minMaxMarginedChainRadius * cosAngle));
					diamPointChain.Y = (float)(m_pointCenter.Y - (minMaxMarginedChainRadius * sinAngle));
					pointLinesArr[i * 2] = diamPointChain;

					// divs
					if (settings.TicksVisible)
					{
						diamPointChain = new PointFloatRD();
						diamPointChain.X = (float)(m_pointCenter.X + (diamDiffCounterDivs * cosAngle));
						diamPointChain.Y = (float)(m_pointCenter.Y - (diamDiffCounterDivs * sinAngle));
						pointArr[i * 2 + 1] = diamPointChain;
					}

					if (m_bAngularLabelsVisible)
					{
						// Calculate ticktext-position
						double angleDelta = System.Math.Abs(renderAngle - sectionBaseAngle);

						string tickText = "";
						switch (m_angularUnitDisplay)
						{
							case AngularUnits.Degrees:
								tickText = MathRoutines.RadiansAsDegreesString(angleDelta);
								break;
							case AngularUnits.Gradians:
								tickText = MathRoutines.RadiansAsGradsString(angleDelta);
								break;
							case AngularUnits.Radians:
								tickText = MathRoutines.RadiansAsString(angleDelta);
								break;
						}

						// Labels are set tangent to the circle and turned 180 degrees when they
						// would read upside down. Example: a division at 90 degrees gives (270 +
						// 90) % 360 = 0; one at 270 gives 180, which is turned to 0.
						double tickTextAngle = (270 + sectionBaseAngle.RadToDeg()) % 360;
						if (tickTextAngle > 90 && tickTextAngle < 270)
						{
							tickTextAngle += 180;
							tickTextAngle %= 360;
						}
						bool customFormat = false;
						if (!m_bAutoFormatLabels)
						{
							SupplyCustomAngleStringEventArgs customArgs = new SupplyCustomAngleStringEventArgs();
							customArgs.Angle = angleDelta;
							customArgs.AngleAsString = tickText;
							customArgs.LabelAngle = tickTextAngle;
							AngleToString(customArgs);
							tickText = customArgs.AngleAsString;
							// A handler's LabelAngle counts as custom only when it is not NaN and
							// differs from the computed angle.
							customFormat = !double.IsNaN(customArgs.LabelAngle) && tickTextAngle != customArgs.LabelAngle;
							if (customFormat)
							{
								tickTextAngle = customArgs.LabelAngle;
							}
						}

						RectangleRD size = m_chart.amxcp(tickText, labelsFont);
						ElvaRo.RenderingDefinitions.SizeFloat sizeTextSize = size.Size;
						// Bounds of the rotated label text, used by the auto-hide test below.
						RectangleRD rect2 = m_chart.m_rd.CalcRotatedRectBoundsRect(
							sizeTextSize,
							tickTextAngle,
							new PointFloatRD(0.5f, 0.5f),
							diamEndDivs);
						correctSize = true;

						// Labels normally sit on labelRadius; a custom angle moves them by half
						// the text diagonal projected onto the radius.
						double tickTextC = labelRadius;
						if (customFormat)
						{
							PointFloatRD requestedSize = new PointFloatRD(size.Width, size.Height);
							// Half the text diagonal; for a 30 by 12 label it is about 16.2
							// pixels.
							double height = System.Math.Sqrt(requestedSize.X * requestedSize.X + requestedSize.Y * requestedSize.Y) / 2;
							// rotate the rect to match tickTextAngle
							double rotation = ((sectionBaseAngle % global::System.Math.PI) - System.Math.Abs(tickTextAngle.DegToRad()) - requestedSize.Angle);
							double tgDiff = height * System.Math.Abs(System.Math.Cos(rotation));
							tickTextC = diamDiffCounterDivs + (tgDiff + m_dLabelTickGap) * m;
						}
						// The label centre is truncated to whole pixels.
						diamEndDivs.X = (int)(m_pointCenter.X + (tickTextC * cosAngle));
						diamEndDivs.Y = (int)(m_pointCenter.Y - (tickTextC * sinAngle));
						// Check boundaries, don't draw outside axisrect
						if (settings.AutoHideLabels)
						{
							// Auto-hide widens the view by dFromBorderOrigin on each side. A label
							// that does not fit is pulled along its ray to a rectangle shrunk by
							// half its size, then dropped if that leaves it no farther out than
							// the grid lines' inner ends.
							RectangleRD rectAutoHide = new RectangleRD(rectDisplayed.X - dFromBorderOrigin, rectDisplayed.Y - dFromBorderOrigin, rectDisplayed.Width + 2 * dFromBorderOrigin, rectDisplayed.Height + 2 * dFromBorderOrigin);
							if (!rectAutoHide.Contains(rect2))
							{
								rectAutoHide = new RectangleRD(
									rectAutoHide.X + rect2.Width / 2f,
									rectAutoHide.Y + rect2.Height / 2f,
									rectAutoHide.Width - rect2.Width,
									rectAutoHide.Height - rect2.Height);
								if (!rectAutoHide.Contains(diamEndDivs))
								{
									diamEndDivs = IntersectWithRect(rectAutoHide, m_pointCenter, diamEndDivs);

									correctSize = (diamEndDivs.DistanceSquared(m_pointCenter) > System.Math.Pow(minMaxMarginedChainRadius, 2));
								}
							}
						}
						// The label colour comes from the grid options, which must be non-null
						// here even when only ticks are visible.
						ColorRD gridcol = m_gridOptionsAngular.m_colLabelColor;
						if (correctSize)
						{
							BatchTextDrawItem textData = new BatchTextDrawItem(
								this,
								null,
								tickText,
								diamEndDivs,
								labelsFont,
								gridcol,
								ElvaRo.RenderingDefinitions.Alignment.Center,
								ElvaRo.RenderingDefinitions.Alignment.Center,
								tickTextAngle,
								ref size);
							m_tickTextDataAngular.Add(textData);
						}
					}

					// next angle
					sectionBaseAngle += stepAngleRaw;
				}
			}
			if (settings.TicksVisible)
			{
				// Tick buffer: solid pattern and no antialiasing, with the width and colour taken
				// from the derived settings.
				VertexBuffer buff = m_chart.m_rd.MakeLineDrawData(
				pointArr,
				true,
				settings.TickLineWidth,
				ElvaRo.RenderingDefinitions.LinePattern.Solid,
				1,
				ElvaRo.RenderingDefinitions.LineAntialias.None,
				settings.TickColor,
				ElvaRo.RenderingDefinitions.LineJointMitering.Mitered,
				true,
				false);
				m_vertexBufferTickMarks = buff;
			}
			if (m_gridOptionsAngular != null && m_gridOptionsAngular.m_bVisible)
			{
				// Grid buffer: width, pattern, pattern scale and colour come from the angular grid
				// options, with no antialiasing.
				m_vertexBufferAngularGrid = m_chart.m_rd.MakeLineDrawData(
				pointLinesArr,
				true,
				(float)m_gridOptionsAngular.m_dLineWidth,
				(ElvaRo.RenderingDefinitions.LinePattern)m_gridOptionsAngular.m_enumPattern,
				m_gridOptionsAngular.m_iPatternScale,
				ElvaRo.RenderingDefinitions.LineAntialias.None,
				m_gridOptionsAngular.m_color.ToArgb(),
				ElvaRo.RenderingDefinitions.LineJointMitering.Mitered,
				true,
				false);
			}

			// Update flags
			m_bIsAngularGridDirty = false;
		}

		// Used by RebuildAngularGrid's label auto-hide: where the line from 'from' (inside the rectangle) to 'to' leaves
		// the rectangle; 'to' itself when it does not.
		private static PointFloatRD IntersectWithRect(RectangleRD rect, PointFloatRD from, PointFloatRD to)
		{
			// Parametric clip: t is the fraction of the from-to segment at which the first
			// rectangle edge is crossed, capped at 1. Example: a rectangle spanning x 0 to 100,
			// from x 50 and to x 150 gives dx 100 and t = 0.5, so the result lies on x 100.
			double dx = to.X - from.X, dy = to.Y - from.Y;
			double t = 1.0;
			if (dx > 0) t = System.Math.Min(t, (rect.X + rect.Width - from.X) / dx);
			else if (dx < 0) t = System.Math.Min(t, (rect.X - from.X) / dx);
			if (dy > 0) t = System.Math.Min(t, (rect.Y + rect.Height - from.Y) / dy);
			else if (dy < 0) t = System.Math.Min(t, (rect.Y - from.Y) / dy);
			// t of 1 or more means 'to' lies within the rectangle along this line; a negative t
			// means 'from' is outside. In both cases 'to' is returned unchanged.
			if (t < 0 || t >= 1.0) return to;
			return new PointFloatRD((float)(from.X + dx * t), (float)(from.Y + dy * t));
		}
		#endregion
	}
}
