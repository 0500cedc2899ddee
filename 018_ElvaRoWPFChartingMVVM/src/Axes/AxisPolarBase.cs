using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using ElvaRo.Common.InternalEnums;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.ChartingMVVM.Extensions;
using ElvaRo.WPF.ChartingMVVM.SeriesPolar;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;
using ElvaRo.WPF.ChartingMVVM.Views.ViewPolar;
using ElvaRo.WPF.ChartingMVVM.Views.ViewRound;
using RectangleF = ElvaRo.RenderingDefinitions.RectangleRD;
using ElvaRo.Common.InternalExtensions;

namespace ElvaRo.WPF.ChartingMVVM.Axes
{
	using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;
	/// <summary>
	/// Base class for polar axes
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("Base class for polar axes.")]
	public class AxisPolarBase : AxisRoundBase
	{
		#region Exposed dependency properties
		/// <summary>
		/// Inner margin. This is a dependency property.
		/// </summary>
		public static readonly DependencyProperty MarginInnerProperty = DependencyProperty.Register("MarginInner",
			typeof(int), typeof(AxisPolarBase), new PropertyMetadata(5, MarginInnerChanged));

		/// <summary>
		/// The radius of the inner circle of the polar graph. Measured as percentage of the full circle. This is a dependency property.
		/// </summary>
		public static readonly DependencyProperty InnerCircleRadiusPercentageProperty = RegisterDependencyProperty<int, AxisPolarBase>("InnerCircleRadiusPercentage",
			0, InnerCircleRadiusPercentageChanged, CoerceInnerCircleRadiusPercentage);

		/// <summary>
		/// Axis reverses. This is a dependency property.
		/// </summary>
		public static readonly DependencyProperty AngularReversedProperty = DependencyProperty.Register("Reversed",
			typeof(bool), typeof(AxisPolarBase), new PropertyMetadata(false, AngularReversedChanged));
		/// <summary>
		/// Axis reverses. This is a dependency property.
		/// </summary>
		public static readonly DependencyProperty AmplitudeReversedProperty = DependencyProperty.Register("AmplitudeReversed",
			typeof(bool), typeof(AxisPolarBase), new PropertyMetadata(false, AmplitudeReversedChanged));

		/// <summary>
		/// Minimum amplitude value. This is a dependency property.
		/// </summary>
		public static readonly DependencyProperty MinAmplitudeProperty = RegisterDependencyProperty<double, AxisPolarBase>("MinAmplitude",
			0, MinAmplitudeChanged, CoerceMinAmplitude);
		/// <summary>
		/// Maximum amplitude value. This is a dependency property.
		/// </summary>
		public static readonly DependencyProperty MaxAmplitudeProperty = RegisterDependencyProperty<double, AxisPolarBase>("MaxAmplitude",
			10, MaxAmplitudeChanged, CoerceMaxAmplitude);

		/// <summary>
		/// Style of major ticks at divisions. This is a dependency property.
		/// </summary>
		public static readonly DependencyProperty MajorDivTickStyleProperty = DependencyProperty.Register("MajorDivTickStyle",
			typeof(AxisTickStyleRound), typeof(AxisPolarBase), new PropertyMetadata(null, MajorDivTickStyleChanged));
		/// <summary>
		/// Style of minor ticks at divisions. This is a dependency property.
		/// </summary>
		public static readonly DependencyProperty MinorDivTickStyleProperty = DependencyProperty.Register("MinorDivTickStyle",
			typeof(AxisTickStyleRound), typeof(AxisPolarBase), new PropertyMetadata(null, MinorDivTickStyleChanged));

		/// <summary>
		/// Minor division count. This is a dependency property.
		/// </summary>
		public static readonly DependencyProperty MinorDivCountProperty = RegisterDependencyProperty<int, AxisPolarBase>("MinorDivCount",
			5, MinorDivCountChanged, CoerceMinorDivCount, ValidateDivCount);

		/// <summary>
		/// Grid at major divisions. This is a dependency property.
		/// </summary>
		public static readonly DependencyProperty MajorGridProperty = DependencyProperty.Register("MajorGrid", typeof(GridOptionsRound), typeof(AxisPolarBase),
			new PropertyMetadata(null, MajorGridChanged));

		/// <summary>
		/// Grid at minor divisions. This is a dependency property.
		/// </summary>
		public static readonly DependencyProperty MinorGridProperty = DependencyProperty.Register("MinorGrid", typeof(GridOptionsRound), typeof(AxisPolarBase),
			new PropertyMetadata(null, MinorGridChanged));

		/// <summary>
		/// Angle (degrees), relative to "clock face". Axis' angle offset from original estimate. This is a dependency property.
		/// </summary>
		public static readonly DependencyProperty AngleOriginProperty = DependencyProperty.Register("AngleOrigin",
			typeof(double), typeof(AxisPolarBase), new PropertyMetadata((double)0, AngleOriginChanged));

		/// <summary>
		/// Relative or absolute angle to use with the amplitude axis. 
		/// Relative type takes an angle relative to the angular axis while absolute has this angle constant.
		/// </summary>
		public static readonly DependencyProperty AmplitudeAxisAngleTypeProperty = DependencyProperty.Register("AmplitudeAxisAngleType",
			typeof(AxisAngleType), typeof(AxisPolarBase), new PropertyMetadata(AxisAngleType.Relative, AmplitudeAxisAngleTypeChanged));

		/// <summary>
		/// Angle (degrees), relative to "clock face". Amplitude axis' angle offset from original estimate. This is a dependency property.
		/// </summary>
		public static readonly DependencyProperty AmplitudeAxisAngleProperty = DependencyProperty.Register("AmplitudeAxisAngle",
			typeof(double), typeof(AxisPolarBase), new PropertyMetadata((double)0, AmplitudeAxisPlacementAngleChanged));

		/// <summary>
		/// Amplitude axis line visibility. This is a dependency property.
		/// </summary>
		public static readonly DependencyProperty AmplitudeAxisLineVisibleProperty = DependencyProperty.Register("AmplitudeAxisLineVisible",
			typeof(bool), typeof(AxisPolarBase), new PropertyMetadata(true, OnDiamAxisLineVisibleChanged));

		/// <summary>
		/// Amplitude labels visibility. This is a dependency property.
		/// </summary>
		public static readonly DependencyProperty AmplitudeLabelsVisibleProperty = DependencyProperty.Register("AmplitudeLabelsVisible",
			typeof(bool), typeof(AxisPolarBase), new PropertyMetadata(true, AmplitudeLabelsVisibleChanged));

		/// <summary>
		/// Major tick interval (units / division). This is a dependency property.
		/// </summary>
		public static readonly DependencyProperty MajorDivProperty = RegisterDependencyProperty<double, AxisPolarBase>("MajorDiv",
			1, MajorDivChanged, CoerceMajorDiv);

		/// <summary>
		/// Axis scrolling or scaling by user interactive devices snaps for divisions. This is a dependency property.
		/// </summary>
		public static readonly DependencyProperty DragSnapToDivProperty = DependencyProperty.Register("DragSnapToDiv",
			typeof(bool), typeof(AxisPolarBase), new PropertyMetadata(false, MouseDragSnapToDivChanged));

		/// <summary>
		/// Division count prefers magnitude. This is a dependency property.
		/// </summary>
		public static readonly DependencyProperty KeepDivCountOnRangeChangeProperty = DependencyProperty.Register("KeepDivCountOnRangeChange",
			typeof(bool), typeof(AxisPolarBase), new PropertyMetadata(true, KeepDivCountOnRangeChangeChanged));
		#endregion

		#region Exposed dependency properties from Metadata
		/// <summary>
		/// Allows axis scrolling by user interactive device. Dragging from the axis line. 
		/// Axis scroll event or contents are externalized for simulation. This is a dependency property.
		/// </summary>
		public static readonly DependencyProperty AllowScrollingProperty = DependencyProperty.Register("AllowScrolling",
			typeof(bool), typeof(AxisPolarBase), new PropertyMetadata(true, MouseScrollingChanged));

		#endregion

		#region Members
		/// <summary>
		/// The owner view
		/// </summary>
		protected ViewPolarBase m_View;

		/// <summary>
		/// Minor division count
		/// </summary>
		internal int m_iMinorDivCount = 5;

		/// <summary>
		/// Style of major ticks
		/// </summary>
		internal AxisTickStyleRound m_majorTickStyle;
		/// <summary>
		/// Style of minor ticks
		/// </summary>
		internal AxisTickStyleRound m_minorTickStyle;

		/// <summary>
		/// Grid style at major divisions
		/// </summary>
		internal GridOptionsRound m_majorGrid;
		/// <summary>
		/// Grid style at minor divisions
		/// </summary>
		internal GridOptionsRound m_minorGrid;

		/// <summary>
		/// Latest used major label format string is saved for amplitude labels, since PolarChart has only 1 set of labels
		/// </summary>
		[NonSerialized]
		internal string m_strLastLabelFormat;

		/// <summary>
		/// Amplitude axis is reversed
		/// </summary>
		internal bool m_bAmplitudeReversed;

		// Variables
		/// <summary>
		/// Iteration increment for next diameter when placing them
		/// </summary>
		[NonSerialized]
		internal double m_dDiameterInc;

		/// <summary>
		/// MinorTicks - DrawData
		/// </summary>
		[NonSerialized]
		internal DrawData m_ddMinorTicks = null;
		/// <summary>
		/// MinorGrid - DrawData
		/// </summary>
		[NonSerialized]
		internal List<DrawData> m_ddMinorGrid = null;
		/// <summary>
		/// MajorGrid - DrawData
		/// </summary>
		[NonSerialized]
		internal List<DrawData> m_ddMajorGrid = null;
		/// <summary>
		/// MajorAxisTicks - DrawData
		/// </summary>
		[NonSerialized]
		internal DrawData m_ddMajorAxisTicks = null;
		[NonSerialized]
		private double m_dMinAmplitudeOnStart = 0;
		[NonSerialized]
		private double m_dMaxAmplitudeOnStart = 0;

		internal double m_dAngleOriginUI;
		/// <summary>
		/// Amplitude  axis' angle is offsetted from this angle
		/// </summary>
		internal double m_dAmplitudeAxisDeltaAngleUI;
		/// <summary>
		/// Axis mode of type - relative or absolute
		/// </summary>
		internal AxisAngleType m_eAmplitudeAxisAngleType;
		
		internal bool m_bMouseDragSnapToDiv;

		internal int m_innerCircleRadiusPercentage = 0;

		/// <summary>
		/// The angle in radians that the angular axis must be place at.
		/// </summary>
		[NonSerialized]
		internal double m_dAngleOrigin;
		/// <summary>
		/// The angle in radians that the amplitude axis must be placed at.
		/// </summary>
		[NonSerialized]
		internal double m_dAmplitudeAxisDeltaAngle;

		protected double m_dDragStartAngle;
		protected double m_dOrigAngleAtDragStart;
		private bool m_bUsePrevAxisDiam = false;
		private double m_dAngleAxisStart = 0;
		[NonSerialized]
		internal List<BatchTextDrawItem> m_textList = new List<BatchTextDrawItem>();
		/// <summary>
		/// Angle offset of the labels for drawing.
		/// </summary>
		internal double m_dAmplitudeLabelsAngle;

		/// <summary>
		/// Determines whether the amplitude labels are displayed or not.
		/// </summary>
		internal bool m_bAmplitudeLabelsVisible = true;

		// Division count is kept when range changes
		internal bool m_bKeepDivCount = true;

		/// <summary>
		/// Inner margin value
		/// </summary>
		internal int m_iMarginInner = 5;

		/// <summary>
		/// Allows axis scrolling by dragging
		/// </summary>
		internal bool m_bAllowMouseScrolling = true;

		protected bool m_bAngularTicksVisible = true;

		internal double m_dMinAmplitude = 0;

		internal double m_dMaxAmplitude = 10;
		#endregion

		#region Exposed dependency properties delegates

		/// <summary>
		/// Changed event for MarginInner
		/// </summary>
		internal static void MarginInnerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AxisPolarBase c = (AxisPolarBase) d;

			int newValue = (int) e.NewValue;

			// The chart is invalidated only when the margin really changes.
			if (c.SetMarginInner(newValue))
			{
				c.InvalidateChart((uint) InvalidateChartFlags.Data, null);
			}
		}

		internal static void InnerCircleRadiusPercentageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AxisPolarBase axis = (AxisPolarBase) d;

			int value = (int) e.NewValue;

			if (axis.m_innerCircleRadiusPercentage == value)
				return;

			axis.m_innerCircleRadiusPercentage = value;

			axis.InvalidateChart((uint) InvalidateChartFlags.Data, null);
		}
		/// <summary>
		/// Changed event for Reversed
		/// </summary>
		internal static void AngularReversedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AxisPolarBase c = (AxisPolarBase) d;

			bool newValue = (bool) e.NewValue;
			// The rendered angles depend on reversal, so they are recomputed before invalidating.
			if (c.m_bReversed == newValue)
			{
				return;
			}

			c.m_bReversed = newValue;

			c.UpdateAngleAxisDrawn();

			c.InvalidateChart((uint) InvalidateChartFlags.Data, null);
		}
		/// <summary>
		/// Changed event for AmplitudeReversed
		/// </summary>
		internal static void AmplitudeReversedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AxisPolarBase c = (AxisPolarBase) d;

			bool newValue = (bool) e.NewValue;
			if (c.m_bAmplitudeReversed == newValue)
			{
				return;
			}

			c.m_bAmplitudeReversed = newValue;

			c.InvalidateChart((uint) InvalidateChartFlags.Data, null);
		}

		/// <summary>
		/// MinAmplitudeChanged event
		/// </summary>
		internal static void MinAmplitudeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AxisPolarBase obj = (AxisPolarBase) d;

			double dNewValue = (double) e.NewValue;
			if (obj.m_dMinAmplitude == dNewValue)
			{
				return;
			}

			obj.m_dMinAmplitude = dNewValue;

			// Example with range 0..10 and 5 divisions (magnitude 2), then the maximum changes to
			// 20. Keeping the count gives a magnitude of 20 / 5 = 4. Keeping the magnitude gives a
			// count of (int)(20 / 2) = 10. The count is truncated, so 0..7 with magnitude 2 gives
			// 3, and it is never below 1.
			if (obj.m_bKeepDivCount)
			{
				// Update MajorDivMagnitude and keep DivCount
				obj.m_dMajorDivMagnitude = (obj.m_dMaxAmplitude - obj.m_dMinAmplitude) / obj.m_iGridDivCount;
				// MajorDivChanged compares the new value with m_dMajorDivMagnitude, which already
				// holds it here. It therefore returns early and does not rescale the range through
				// SetMajorDivMagnitude.
				obj.SetCurrentValue(MajorDivProperty, obj.m_dMajorDivMagnitude);
			}
			else
			{
				// Update DivCount and keep MajorDivMagnitude
				obj.m_iGridDivCount = (int) ((obj.m_dMaxAmplitude - obj.m_dMinAmplitude) / obj.m_dMajorDivMagnitude);
				if (obj.m_iGridDivCount < 1)
				{
					obj.m_iGridDivCount = 1;
				}
				obj.SetCurrentValue(MajorDivCountProperty, obj.m_iGridDivCount);
			}

			// Call the range changed event if the user has registered for it
			bool cancelRendering = false;
			obj.RaiseRangeChangedEvent(ref cancelRendering);

			// Invalidate
			uint flags = (uint) InvalidateChartFlags.Data;

			if (cancelRendering)
				flags |= (uint) InvalidateChartFlags.CancelRendering;

			obj.InvalidateChart(flags, null);
		}
		/// <summary>
		/// MaxAmplitudeChanged event
		/// </summary>
		internal static void MaxAmplitudeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AxisPolarBase obj = (AxisPolarBase) d;

			double dNewValue = (double) e.NewValue;
			if (obj.m_dMaxAmplitude == dNewValue)
			{
				return;
			}

			obj.m_dMaxAmplitude = dNewValue;

			// Same division bookkeeping as MinAmplitudeChanged, run with the new maximum.
			if (obj.m_bKeepDivCount)
			{
				// Update MajorDivMagnitude and keep DivCount
				obj.m_dMajorDivMagnitude = (obj.m_dMaxAmplitude - obj.m_dMinAmplitude) / obj.m_iGridDivCount;
				obj.SetCurrentValue(MajorDivProperty, obj.m_dMajorDivMagnitude);
			}
			else
			{
				// Update DivCount and keep MajorDivMagnitude
				obj.m_iGridDivCount = (int) ((obj.m_dMaxAmplitude - obj.m_dMinAmplitude) / obj.m_dMajorDivMagnitude);
				if (obj.m_iGridDivCount < 1)
				{
					obj.m_iGridDivCount = 1;
				}
				obj.SetCurrentValue(MajorDivCountProperty, obj.m_iGridDivCount);
			}

			// Call the range changed event if the user has registered for it
			bool cancelRendering = false;
			obj.RaiseRangeChangedEvent(ref cancelRendering);

			// Invalidate
			uint flags = (uint) InvalidateChartFlags.Data;

			if (cancelRendering)
				flags |= (uint) InvalidateChartFlags.CancelRendering;

			obj.InvalidateChart(flags, null);
		}

		/// <summary>
		/// MinorDivCountChanged event
		/// </summary>
		internal static void MinorDivCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AxisPolarBase c = (AxisPolarBase) d;

			int newValue = (int) e.NewValue;
			if (c.m_iMinorDivCount == newValue)
			{
				return;
			}

			c.m_iMinorDivCount = newValue;
			c.InvalidateChart((uint)InvalidateChartFlags.Data, null);
		}

		/// <summary>
		/// MajorGridChanged event
		/// </summary>
		internal static void MajorGridChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AxisPolarBase c = (AxisPolarBase) d;

			GridOptionsRound newValue = (GridOptionsRound) e.NewValue;

			if (c.m_majorGrid == newValue)
			{
				return;
			}

			c.SetMajorGrid(newValue);
			c.InvalidateChart((uint) InvalidateChartFlags.NoFlags, null);
		}
		/// <summary>
		/// MinorGridChanged event
		/// </summary>
		internal static void MinorGridChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AxisPolarBase c = (AxisPolarBase) d;

			GridOptionsRound newValue = (GridOptionsRound) e.NewValue;

			if (c.m_minorGrid == newValue)
			{
				return;
			}

			c.SetMinorGrid(newValue);
			c.InvalidateChart((uint) InvalidateChartFlags.NoFlags, null);
		}

		/// <summary>
		/// Angle in degrees. Original angle is changed with offset from the changed value.
		/// </summary>
		internal static void AngleOriginChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AxisPolarBase c = (AxisPolarBase) d;

			double newValue = (double) e.NewValue;
			if (c.m_dAngleOriginUI == newValue)
			{
				return;
			}
			// The UI field keeps the degree value exactly as set, unwrapped, for the equality
			// check. m_dAngleOrigin holds the wrapped radians.
			c.m_dAngleOriginUI = newValue;
			// C# % keeps the dividend's sign, so 450 becomes 90 degrees and -450 becomes -90. The
			// radian value therefore lies between -2π and 2π.
			c.m_dAngleOrigin = MathRoutines.DegreesAsRadians(newValue % 360);
			if (c.m_dAngleOrigin < -Math.PI * 2)
			{
				c.m_dAngleOrigin = c.m_dAngleOrigin + Math.PI * 2;
			}
			else if (Math.PI * 2 < c.m_dAngleOrigin)
			{
				c.m_dAngleOrigin = c.m_dAngleOrigin - Math.PI * 2;
			}

			c.UpdateAngleAxisDrawn();

			// Invalidate
			c.InvalidateChart((uint) InvalidateChartFlags.Data, null);
		}

		/// <summary>
		/// Changed event for AmplitudeAxisAngleType
		/// </summary>
		internal static void AmplitudeAxisAngleTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AxisPolarBase c = (AxisPolarBase)d;

			AxisAngleType newValue = (AxisAngleType)e.NewValue;
			if (c.m_eAmplitudeAxisAngleType == newValue)
			{
				return;
			}
			c.m_eAmplitudeAxisAngleType = newValue;
			c.UpdateAngleAxisDrawn();

			// Invalidate
			c.InvalidateChart((uint)InvalidateChartFlags.Data, null);
		}

		/// <summary>
		/// Angle in degrees. Original angle is changed with offset from the changed value.
		/// </summary>
		internal static void AmplitudeAxisPlacementAngleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AxisPolarBase c = (AxisPolarBase) d;

			double newValue = (double) e.NewValue;
			if (c.m_dAmplitudeAxisDeltaAngleUI == newValue)
			{
				return;
			}
			c.m_dAmplitudeAxisDeltaAngleUI = newValue;
			// Wrapped the same way as AngleOrigin: 400 degrees gives 40, and -400 gives -40.
			c.m_dAmplitudeAxisDeltaAngle = MathRoutines.DegreesAsRadians(newValue % 360);
			if (c.m_dAmplitudeAxisDeltaAngle < -Math.PI * 2)
			{
				c.m_dAmplitudeAxisDeltaAngle = c.m_dAmplitudeAxisDeltaAngle + Math.PI * 2;
			}
			else if (Math.PI * 2 < c.m_dAmplitudeAxisDeltaAngle)
			{
				c.m_dAmplitudeAxisDeltaAngle = c.m_dAmplitudeAxisDeltaAngle - Math.PI * 2;
			}

			c.UpdateAngleAxisDrawn();

			// Invalidate
			c.InvalidateChart((uint) InvalidateChartFlags.Data, null);
		}

		internal static void MajorDivTickStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AxisPolarBase obj = (AxisPolarBase) d;

			AxisTickStyleRound dNewValue = (AxisTickStyleRound) e.NewValue;
			if (obj.m_majorTickStyle == dNewValue)
			{
				return;
			}

			obj.SetMajorTickStyle(dNewValue);

			obj.InvalidateChart((uint) InvalidateChartFlags.Data, null);
		}
		internal static void MinorDivTickStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AxisPolarBase obj = (AxisPolarBase) d;

			AxisTickStyleRound dNewValue = (AxisTickStyleRound) e.NewValue;
			if (obj.m_minorTickStyle == dNewValue)
			{
				return;
			}

			obj.SetMinorTickStyle(dNewValue);

			obj.InvalidateChart((uint) InvalidateChartFlags.Data, null);
		}

		internal static object CoerceInnerCircleRadiusPercentage(DependencyObject d, object value)
		{
			AxisPolarBase obj = (AxisPolarBase) d;
			int newDivision = (int) value;

			// Clamped to 0..100 percent of the radius.
			if (newDivision < 0)
				newDivision = 0;
			else if (newDivision > 100)
				newDivision = 100;

			return newDivision;
		}

		internal static object CoerceMinAmplitude(DependencyObject d, object value)
		{
			AxisPolarBase obj = (AxisPolarBase) d;
			double newAmplitude = (double) value;

			// Keeps the minimum at least cdMinRange below the current maximum.
			if (obj.m_dMaxAmplitude - cdMinRange < newAmplitude)
				newAmplitude = obj.m_dMaxAmplitude - cdMinRange;

			return newAmplitude;
		}

		internal static object CoerceMinorDivCount(DependencyObject d, object value)
		{
			int newNum = (int) value;
			// At least one minor division.
			if (newNum < 1)
			{
				return 1;
			}
			return newNum;
		}

		internal static object CoerceMaxAmplitude(DependencyObject d, object value)
		{
			AxisPolarBase obj = (AxisPolarBase) d;
			double newAmplitude = (double) value;

			// Keeps the maximum at least cdMinRange above the current minimum.
			if (newAmplitude < obj.m_dMinAmplitude + cdMinRange)
				newAmplitude = obj.m_dMinAmplitude + cdMinRange;
			return newAmplitude;
		}

		/// <summary>
		/// AmplitudeLabelsVisibleChanged event
		/// </summary>
		internal static void AmplitudeLabelsVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AxisPolarBase c = (AxisPolarBase) d;

			bool newValue = (bool) e.NewValue;
			if (c.m_bAmplitudeLabelsVisible == newValue)
			{
				return;
			}

			c.m_bAmplitudeLabelsVisible = newValue;
			c.InvalidateChart((uint) InvalidateChartFlags.Data, null);
		}

		/// <summary>
		/// MajorDivChanged event
		/// </summary>
		internal static void MajorDivChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AxisPolarBase axis = (AxisPolarBase) d;

			double newValue = (double) e.NewValue;

			if (axis.m_dMajorDivMagnitude == newValue)
				return;

			// newValue has been checked
			axis.SetMajorDivMagnitude(newValue);

			axis.InvalidateChart((uint) InvalidateChartFlags.Data, null);
		}

		internal static object CoerceMajorDiv(DependencyObject d, object value)
		{
			AxisPolarBase obj = (AxisPolarBase) d;
			double newMajorDiv = (double) value;
			// Zero or negative intervals become 0.0001 so divisions by the magnitude stay finite.
			if (newMajorDiv <= 0)
			{
				newMajorDiv = 0.0001;
			}

			return newMajorDiv;
		}

		internal static void MouseDragSnapToDivChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AxisPolarBase axis = (AxisPolarBase) d;

			bool newValue = (bool) e.NewValue;

			if (axis.m_bMouseDragSnapToDiv == newValue)
				return;

			axis.m_bMouseDragSnapToDiv = newValue;
			if (axis.m_bMouseDragSnapToDiv)
			{
				// DragSnapToDiv and KeepDivCountOnRangeChange exclude each other. The callback
				// triggered by SetCurrentValue finds its field already set and returns, so the two
				// do not bounce.
				axis.m_bKeepDivCount = false;
				axis.SetCurrentValue(KeepDivCountOnRangeChangeProperty, false);
			}

			axis.InvalidateChart((uint) InvalidateChartFlags.NoFlags, null);
		}

		internal static void KeepDivCountOnRangeChangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AxisPolarBase axis = (AxisPolarBase) d;

			bool newValue = (bool) e.NewValue;

			if (axis.m_bKeepDivCount == newValue)
				return;

			axis.m_bKeepDivCount = newValue;
			if (axis.m_bKeepDivCount)
			{
				// Turning on KeepDivCount turns snapping off; see MouseDragSnapToDivChanged.
				axis.m_bMouseDragSnapToDiv = false;
				axis.SetCurrentValue(DragSnapToDivProperty, false);
			}

			axis.InvalidateChart((uint) InvalidateChartFlags.NoFlags, null);
		}

		internal static void MouseScrollingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AxisPolarBase axis = (AxisPolarBase) d;

			bool newValue = (bool) e.NewValue;

			if (axis.m_bAllowMouseScrolling == newValue)
				return;

			axis.m_bAllowMouseScrolling = newValue;

			axis.InvalidateChart((uint) InvalidateChartFlags.NoFlags, null);
		}
		#endregion

		/// <summary>
		/// Creates a polar axis with given owner
		/// </summary>
		protected AxisPolarBase(ViewPolarBase owner)
			: base(owner)
		{
			m_View = owner;
		}

		public AxisPolarBase()
		{ }

		/// <summary>
		/// The major tick style is created first because the minor tick and major grid colours are
		/// derived from its colour. The minor grid colour is derived from the minor tick colour.
		/// Example: alpha 255 gives 127 for minor ticks, 63 for the major grid and 31 for the minor
		/// grid.
		/// </summary>
		protected override void Construct()
		{
			CreateMajorTickStyle();
			CreateMinorTickStyle();
			CreateMajorGrid();
			CreateMinorGrid();

			SetCurrentValue(MajorGridProperty, m_majorGrid);
			SetCurrentValue(MinorGridProperty, m_minorGrid);

			SetCurrentValue(MajorDivTickStyleProperty, m_majorTickStyle);
			SetCurrentValue(MinorDivTickStyleProperty, m_minorTickStyle);

			base.Construct();
		}

		#region Destruction
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				FreeDrawData();

				if(m_textList != null)
					m_textList.DisposeAllAndClear();

				if (m_majorTickStyle != null)
				{
					m_majorTickStyle.Dispose();
				}
				if (m_minorTickStyle != null)
				{
					m_minorTickStyle.Dispose();
				}

				if (m_majorGrid != null)
				{
					m_majorGrid.Dispose();
				}
				if (m_minorGrid != null)
				{
					m_minorGrid.Dispose();
				}
			}

			m_majorGrid = null;
			m_minorGrid = null;
			m_textList = null;
			m_View = null;
			m_ddMajorAxisTicks = null;
			m_majorTickStyle = null;
			m_minorTickStyle = null;

			base.Dispose(disposing);
		}
		#endregion

		protected override void CreateLabelsFont()
		{
			m_labelsFont = DefaultFonts.Create(FontUsage.AxisPolarBaseLabels);
			m_labelsFontRef = m_labelsFont.ToPlatFont(this);
			SetCurrentValue(LabelsFontProperty, m_labelsFontRef);
		}

		#region Private
		/// <summary>
		/// Creates a new style for major ticks
		/// </summary>
		private void CreateMajorTickStyle()
		{
			m_majorTickStyle = new AxisTickStyleRound(this) {m_iLineLength = 8};
			ChartTools.SetColorAndUpdateColorRD(ref m_majorTickStyle.m_colorUI, DefaultColors.AxisMajorDivTick, ref m_majorTickStyle.m_colorRD);
			m_majorTickStyle.m_enumAlignment = Alignment.Near;
			m_majorTickStyle.SetCurrentValue(AxisTickStyle.LineLengthProperty, m_majorTickStyle.m_iLineLength);
			m_majorTickStyle.SetCurrentValue(AxisTickStyle.ColorProperty, m_majorTickStyle.m_colorUI);
			m_majorTickStyle.SetCurrentValue(AxisTickStyle.AlignmentProperty, m_majorTickStyle.m_enumAlignment);

			SetCurrentValue(MajorDivTickStyleProperty, m_majorTickStyle);
		}
		/// <summary>
		/// Creates a new style for minor ticks
		/// </summary>
		private void CreateMinorTickStyle()
		{
			m_minorTickStyle = new AxisTickStyleRound(this) {m_iLineLength = 6};

			// Minor ticks use the major tick colour at half alpha.
			Color halfAlphaColor = (RenderingDefinitions.ColorRD.FromArgb(m_majorTickStyle.m_colorRD.A / 2, m_majorTickStyle.m_colorRD.R, m_majorTickStyle.m_colorRD.G, m_majorTickStyle.m_colorRD.B)).ToPlatColor();
			ChartTools.SetColorAndUpdateColorRD(ref m_minorTickStyle.m_colorUI, halfAlphaColor, ref m_minorTickStyle.m_colorRD);
			m_minorTickStyle.m_enumAlignment = Alignment.Near;
			m_minorTickStyle.SetCurrentValue(AxisTickStyle.LineLengthProperty, m_minorTickStyle.m_iLineLength);
			m_minorTickStyle.SetCurrentValue(AxisTickStyle.ColorProperty, m_minorTickStyle.m_colorUI);
			m_minorTickStyle.SetCurrentValue(AxisTickStyle.AlignmentProperty, m_minorTickStyle.m_enumAlignment);

			SetCurrentValue(MinorDivTickStyleProperty, m_minorTickStyle);
		}
		/// <summary>
		/// Creates a new style for major grid
		/// </summary>
		protected void CreateMajorGrid()
		{
			m_majorGrid = new GridOptionsRound(this);

			// The major grid uses the major tick colour at quarter alpha.
			Color halfAlphaColor = (RenderingDefinitions.ColorRD.FromArgb(m_majorTickStyle.m_colorRD.A / 4, m_majorTickStyle.m_colorRD.R, m_majorTickStyle.m_colorRD.G, m_majorTickStyle.m_colorRD.B)).ToPlatColor();
			ChartTools.SetColorAndUpdateColorRD(ref m_majorGrid.m_colorUI, halfAlphaColor, ref m_majorGrid.m_color);
			m_majorGrid.m_enumPattern = LinePattern.Dot;
			m_majorGrid.m_iPatternScale = 2;
			m_majorGrid.m_bVisible = true;
			m_majorGrid.SetCurrentValue(GridOptions.ColorProperty, m_majorGrid.m_colorUI);
			m_majorGrid.SetCurrentValue(GridOptions.PatternProperty, m_majorGrid.m_enumPattern);
			m_majorGrid.SetCurrentValue(GridOptions.PatternScaleProperty, m_majorGrid.m_iPatternScale);
			m_majorGrid.SetCurrentValue(GridOptions.VisibleProperty, m_majorGrid.m_bVisible);

			SetCurrentValue(MajorGridProperty, m_majorGrid);
		}
		/// <summary>
		/// Creates a new style for minor grid
		/// </summary>
		protected void CreateMinorGrid()
		{
			m_minorGrid = new GridOptionsRound(this);

			// The minor grid is derived from the minor tick colour, not the major one.
			Color halfAlphaColor = (new ColorRD((byte)(m_minorTickStyle.m_colorRD.A / 4), m_minorTickStyle.m_colorRD.R, m_minorTickStyle.m_colorRD.G, m_minorTickStyle.m_colorRD.B)).ToPlatColor();
			ChartTools.SetColorAndUpdateColorRD(ref m_minorGrid.m_colorUI, halfAlphaColor, ref m_minorGrid.m_color);
			m_minorGrid.m_enumPattern = LinePattern.Dot;
			m_minorGrid.m_iPatternScale = 1;
			m_minorGrid.m_bVisible = true;
			m_minorGrid.SetCurrentValue(GridOptions.ColorProperty, m_minorGrid.m_colorUI);
			m_minorGrid.SetCurrentValue(GridOptions.PatternProperty, m_minorGrid.m_enumPattern);
			m_minorGrid.SetCurrentValue(GridOptions.PatternScaleProperty, m_minorGrid.m_iPatternScale);
			m_minorGrid.SetCurrentValue(GridOptions.VisibleProperty, m_minorGrid.m_bVisible);

			SetCurrentValue(MinorGridProperty, m_minorGrid);
		}
		#endregion

		#region Higher level draw data methods
		internal override void FreeDrawData()
		{
			DrawData.DisposeAndNull(ref m_ddMinorTicks);
			DrawData.DisposeAndNull(ref m_vertexBufferAngularGrid);
			DrawData.DisposeAndNull(ref m_ddMajorAxisTicks);

			DrawData.Dispose(m_ddMajorGrid);
			DrawData.Dispose(m_ddMinorGrid);
			// Marked dirty so the next draw rebuilds the data that was just freed.
			m_bIsAxisDirty = true;
			m_bIsAngularGridDirty = true;

			m_ddMajorGrid = null;
			m_ddMinorGrid = null;

			m_rectTickText = new RectangleRD();

			m_textList.DisposeAllAndClear();
			m_textList = new List<BatchTextDrawItem>();

			DrawData.DisposeAndNull(ref m_vertexBufferAxisLine);

			base.FreeDrawData();
		}
		#endregion

		#region Exposed properties

		internal double AngleAxisStart
		{
			get { return m_dAngleAxisStart; }
			set
			{
				if (m_dAngleAxisStart != value)
				{
					m_dAngleAxisStart = value;
					// Recomputes the rendered angles only; callers invalidate the chart
					// themselves.
					UpdateAngleAxisDrawn();
				}
			}
		}

		internal void UpdateAngleAxisDrawn()
		{
			// Rendered angles in radians. A reversed axis negates the origin. Absolute mode
			// ignores both the origin and AngleAxisStart. Example, not reversed: origin π/2, start
			// π/6 and delta π/4 give an angular axis at 2π/3. The amplitude axis is then at 11π/12
			// in relative mode or π/4 in absolute mode.
			int reversedFactor = (m_bReversed) ? -1 : 1;
			AngularAxisAngleRad = reversedFactor * m_dAngleOrigin + m_dAngleAxisStart;
			if (m_eAmplitudeAxisAngleType.Equals(AxisAngleType.Absolute))
			{
				AmplitudeAxisAngleRad = reversedFactor * m_dAmplitudeAxisDeltaAngle;
			}
			else
			{
				AmplitudeAxisAngleRad = reversedFactor * m_dAngleOrigin + m_dAngleAxisStart + m_dAmplitudeAxisDeltaAngle;
			}
		}

		private bool SetMarginInner(int value)
		{
			if (m_iMarginInner == value)
			{
				return false;
			}

			m_iMarginInner = value;

			// Needs recalculation of drawing data
			m_bIsAxisDirty = true;
			m_bIsAngularDirty = true;

			if (m_ViewBase != null)
			{
				m_ViewBase.mtyjv();
			}

			return true;
		}

		private void SetMajorDivMagnitude(double dValue)
		{
			double dOldMagnitude = m_dMajorDivMagnitude;
			m_dMajorDivMagnitude = dValue;

			// Keeping the count scales both bounds by the new/old magnitude ratio, around zero
			// rather than around the minimum. Example: 2..10 with magnitude 2 changed to 4 becomes
			// 4..20. CoerceMajorDiv keeps both magnitudes above zero, so the ratio never divides
			// by zero.
			if (m_bKeepDivCount)
			{
				// Scale the range and keep DivCount
				m_dMaxAmplitude = m_dMajorDivMagnitude / dOldMagnitude * m_dMaxAmplitude;
				m_dMinAmplitude = m_dMajorDivMagnitude / dOldMagnitude * m_dMinAmplitude;
				// The fields are written before these calls, so the coercions check against the
				// new bounds. The change callbacks then find equal field values and return without
				// recomputing divisions or raising RangeChanged.
				SetCurrentValue(MaxAmplitudeProperty, m_dMaxAmplitude);
				SetCurrentValue(MinAmplitudeProperty, m_dMinAmplitude);
			}
			else
			{
				// Update DivCount and keep MajorDivMagnitude
				m_iGridDivCount = (int) ((m_dMaxAmplitude - m_dMinAmplitude) / m_dMajorDivMagnitude);
				if (m_iGridDivCount < 1)
				{
					m_iGridDivCount = 1;
				}
				SetCurrentValue(MajorDivCountProperty, m_iGridDivCount);
			}
		}

		protected override void SetGridDivCount(int iNew)
		{
			m_iGridDivCount = iNew;
			// Example: range 0..10 with 4 divisions gives a magnitude of 2.5.
			if (m_iGridDivCount > 0)
			{
				m_dMajorDivMagnitude = (m_dMaxAmplitude - m_dMinAmplitude) / m_iGridDivCount;
				// SetCurrentValue triggers MajorDivChanged, which sees the updated magnitude and
				// returns. A count of zero or less is stored, but the magnitude is left unchanged.
				SetCurrentValue(MajorDivProperty, m_dMajorDivMagnitude);
				InvalidateChart((uint) InvalidateChartFlags.Data, null);
			}
		}

		#endregion

		#region Classes methods
		/// <summary>
		/// Called when a child of this node has been changed.
		/// All modified child classes must be added in here.
		/// </summary>
		/// <param name="relayer">Owner of this object</param>
		/// <param name = "source">Object that has been changed</param>
		/// <param name = "flags">InvalidateFlags value specified here are used for invalidating whole chart</param>
		internal override void ChildPropertyChanged(object relayer, object source, uint flags, string param)
		{
			// The child member classes are in ownership of these PolarAxis instances so this catch is correct
			if (relayer == m_majorGrid || relayer == m_minorGrid || relayer == m_majorTickStyle)
			{
				m_bIsAngularGridDirty = true;
			}

			base.ChildPropertyChanged(this, source, flags, param);
		}
		#endregion

		#region User accessible methods
		/// <summary>
		/// Set the minimum and maximum value of the axis.
		/// </summary>
		/// <param name="minimum">The minimum value of the axis.</param>
		/// <param name="maximum">The maximum value of the axis.</param>
		public void SetRange(double minimum, double maximum)
		{
			// Swap if 'min' is bigger than 'max'
			double validMin = minimum;
			double validMax = maximum;
			if (minimum > maximum)
			{
				validMin = maximum;
				validMax = minimum;
			}
			
			// An empty range is widened by cdMinRange so later divisions by the range do not
			// divide by zero.
			if (validMin == validMax)
				validMax = validMin + cdMinRange;

			// Infinite bounds are replaced with the largest finite doubles.
			if (double.IsNegativeInfinity(validMin))
				validMin = double.MinValue;
			if (double.IsPositiveInfinity(validMax))
				validMax = double.MaxValue;

			// When nothing changes, the method returns without raising an event or invalidating.
			if (validMin == m_dMinAmplitude && validMax == m_dMaxAmplitude)
				return;

			// Are properties about to change
			bool bMinChange = m_dMinAmplitude != validMin;
			bool bMaxChange = m_dMaxAmplitude != validMax;

			// Set inside values
			m_bAllowRangeChangedEvent = false; // Disable event calls
			// The maximum is set first when it grows, so that each coercion checks the new value
			// against a bound that already lies on the correct side of it.
			if (validMax > m_dMaxAmplitude)
			{
				SetCurrentValue(MaxAmplitudeProperty, validMax);
				SetCurrentValue(MinAmplitudeProperty, validMin);
			}
			else
			{
				SetCurrentValue(MinAmplitudeProperty, validMin);
				SetCurrentValue(MaxAmplitudeProperty, validMax);
			}

			m_bAllowRangeChangedEvent = true; // Enable event calls

			// Call event
			if (bMinChange || bMaxChange)
			{
				bool cancelRendering = false;
				RaiseRangeChangedEvent(ref cancelRendering);

				// Invalidation is automatic if the change was not done using the API e.g. UI
				if (!cancelRendering)
				{
					ChildPropertyChanged(this, this, (uint) InvalidateChartFlags.Layout, "");
				}
			}
		}

		private void UpdatePrecalculatedPointsVariable()
		{
			if (m_View == null)
			{
				return;
			}
			foreach (RoundItemBase item in m_View.GetSeriesCollectionPolar(this as AxisPolar))
			{
				SeriesBasePolar seriesBase = (SeriesBasePolar) item;
			}
		}

		internal void RaiseRangeChangedEvent(ref bool cancelRendering)
		{
			if (m_chart.IsValidRef(false) && m_bAllowRangeChangedEvent && RangeChanged != null)
			{
				RangeChangedPolarEventArgs args = new RangeChangedPolarEventArgs();
				args.Axis = this;
				// The caller's current cancel state is passed in, and the handler's choice is
				// copied back through the ref parameter.
				args.CancelRendering = cancelRendering;
				args.NewMax = m_dMaxAmplitude;
				args.NewMin = m_dMinAmplitude;

				RangeChanged(this, args);

				cancelRendering = args.CancelRendering;
			}
		}

		private void SetMajorGrid(GridOptionsRound value)
		{
			// Replacing a grid disposes the previous grid object, so a caller must not keep using
			// a grid it has replaced.
			if (m_majorGrid != value)
			{
				if (m_majorGrid != null)
				{
					m_majorGrid.Dispose();
				}

				m_ddMajorGrid.DisposeAllAndClear();
				m_ddMajorGrid = null;
			}
			m_majorGrid = value;
			if (m_majorGrid != null)
			{
				// Re-parents the new grid so its changes reach angla on this axis.
				m_majorGrid.SetSubNodeOwners(this);
			}
			else
			{
				m_ddMajorGrid.DisposeAllAndClear();
				m_ddMajorGrid = null;
			}
		}
		private void SetMinorGrid(GridOptionsRound value)
		{
			if (m_minorGrid != value)
			{
				if (m_minorGrid != null)
				{
					m_minorGrid.Dispose();
				}

				m_ddMinorGrid.DisposeAllAndClear();
				m_ddMinorGrid = null;
			}
			m_minorGrid = value;
			if (m_minorGrid != null)
			{
				m_minorGrid.SetSubNodeOwners(this);
			}
			else
			{
				m_ddMinorGrid.DisposeAllAndClear();
				m_ddMinorGrid = null;
			}
		}

		private void SetMajorTickStyle(AxisTickStyleRound value)
		{
			if (m_majorTickStyle != value)
			{
				if (m_majorTickStyle != null)
				{
					m_majorTickStyle.Dispose();
				}
			}
			m_majorTickStyle = value;
			if (m_majorTickStyle != null)
			{
				m_majorTickStyle.SetSubNodeOwners(this);
			}

			// Angular tick draw data is always dropped, even when the same style is set again.
			m_vertexBufferTickMarks.NullSafeDispose();
			m_vertexBufferTickMarks = null;
		}
		private void SetMinorTickStyle(AxisTickStyleRound value)
		{
			if (m_minorTickStyle != value)
			{
				if (m_minorTickStyle != null)
				{
					m_minorTickStyle.Dispose();
				}
				m_ddMinorTicks.NullSafeDispose();
				m_ddMinorTicks = null;
			}
			m_minorTickStyle = value;
			if (m_minorTickStyle != null)
			{
				m_minorTickStyle.SetSubNodeOwners(this);
			}
			else
			{
				m_ddMinorTicks.NullSafeDispose();
				m_ddMinorTicks = null;
			}
		}

		public override void SetProperCursor()
		{
			// The drag cursor is shown only while scrolling is allowed.
			if (m_dragMode == DragMode.AngularAxisClicked)
			{
				if (m_bAllowMouseScrolling)
				{
					SetChartCursor(m_cursorAxisDrag);
				}
			}
			else
			{
				base.SetProperCursor();
			}
		}

		private bool SetUsePrevAxisDiam(bool value)
		{
			if (m_bUsePrevAxisDiam == value)
			{
				return false;
			}

			m_bUsePrevAxisDiam = value;

			// The axis diameter affects view sizing, so the view has to re-lay out.
			if (m_ViewBase != null)
			{
				m_ViewBase.mtyjv();
			}

			return true;
		}

		private bool SetAngularTicksVisible(bool value)
		{
			if (m_bAngularTicksVisible == value)
			{
				return false;
			}

			m_bAngularTicksVisible = value;

			// Tick visibility changes the space the view reserves, so sizing and the grid are
			// redone.
			if (m_ViewBase != null)
			{
				m_ViewBase.mtyjv();
			}

			m_bIsAngularGridDirty = true;
			return true;
		}

		private bool SetAmplitudeLabelsAngle(double value)
		{
			if (m_dAmplitudeLabelsAngle == value)
			{
				return false;
			}

			m_dAmplitudeLabelsAngle = value;
			m_bIsAxisDirty = true;

			return true;
		}
		#endregion

		#region Exposed dependency properties
		/// <summary>
		/// Inner margin. This is a dependency property.
		/// </summary>
		[Description("Gets or sets inner margin. This is a dependency property.")]
		public int MarginInner
		{
			get { return (int) GetValue(MarginInnerProperty); }
			set { SetValue(MarginInnerProperty, value);}
		}

		/// <summary>
		/// The radius of the inner circle of the polar graph. Measured as percentage of the full circle. This is a dependency property.
		/// </summary>
		[Description("Gets or sets inner circle radius as percentage of full circle. This is a dependency property.")]
		public int InnerCircleRadiusPercentage
		{
			get { return (int) GetValue(InnerCircleRadiusPercentageProperty); }
			set { SetValue(InnerCircleRadiusPercentageProperty, value);}
		}

		/// <summary>
		/// Axis reverses. This is a dependency property.
		/// </summary>
		[Description("Gets or sets axis reverse state. This is a dependency property.")]
		public bool Reversed
		{
			get { return (bool) GetValue(AngularReversedProperty); }
			set { SetValue(AngularReversedProperty, value);}
		}

		/// <summary>
		/// Axis reverses. This is a dependency property.
		/// </summary>
		[Description("Gets or sets axis reverse state. This is a dependency property.")]
		public bool AmplitudeReversed
		{
			get { return (bool) GetValue(AmplitudeReversedProperty); }
			set { SetValue(AmplitudeReversedProperty, value);}
		}

		/// <summary>
		/// Minimum amplitude value. This is a dependency property.
		/// </summary>
		[Description("Gets or sets minimum axis amplitude value. This is a dependency property.")]
		public double MinAmplitude
		{
			get { return (double) GetValue(MinAmplitudeProperty); }
			set { SetValue(MinAmplitudeProperty, value);}
		}
		/// <summary>
		/// Maximum amplitude value. This is a dependency property.
		/// </summary>
		[Description("Gets or sets maximum axis amplitude value. This is a dependency property.")]
		public double MaxAmplitude
		{
			get { return (double) GetValue(MaxAmplitudeProperty); }
			set { SetValue(MaxAmplitudeProperty, value);}
		}

		/// <summary>
		/// The count of divisions inside a major division. This is a dependency property.
		/// </summary>
		[Description("Gets or sets minor division count. The count of divisions inside a major division. This is a dependency property.")]
		public int MinorDivCount
		{
			get { return (int) GetValue(MinorDivCountProperty); }
			set { SetValue(MinorDivCountProperty, value);}
		}

		/// <summary>
		/// Style of major ticks at divisions. This is a dependency property.
		/// </summary>
		[Description("Gets or sets major division ticks style. This is a dependency property.")]
		public AxisTickStyleRound MajorDivTickStyle
		{
			get { return (AxisTickStyleRound) GetValue(MajorDivTickStyleProperty); }
			set { SetValue(MajorDivTickStyleProperty, value);}
		}
		/// <summary>
		/// Style of minor ticks at divisions. This is a dependency property.
		/// </summary>
		[Description("Gets or sets minor division ticks style. This is a dependency property.")]
		public AxisTickStyleRound MinorDivTickStyle
		{
			get { return (AxisTickStyleRound) GetValue(MinorDivTickStyleProperty); }
			set { SetValue(MinorDivTickStyleProperty, value);}
		}

		/// <summary>
		/// Grid at major divisions. This is a dependency property.
		/// </summary>
		[Description("Gets or sets grid at major divisions. This is a dependency property.")]
		public GridOptionsRound MajorGrid
		{
			get { return (GridOptionsRound) GetValue(MajorGridProperty); }
			set { SetValue(MajorGridProperty, value);}
		}
		/// <summary>
		/// Grid at minor divisions. This is a dependency property.
		/// </summary>
		[Description("Gets or sets grid at minor divisions. This is a dependency property.")]
		public GridOptionsRound MinorGrid
		{
			get { return (GridOptionsRound) GetValue(MinorGridProperty); }
			set { SetValue(MinorGridProperty, value);}
		}

		/// <summary>
		/// Angle (degrees), relative to "clock face". Axis' angle offset from original estimate. This is a dependency property.
		/// </summary>
		[Description("Gets or sets axis' angle offset from original estimate. This is a dependency property.")]
		public double AngleOrigin
		{
			get { return (double) GetValue(AngleOriginProperty); }
			set { SetValue(AngleOriginProperty, value);}
		}

		/// <summary>
		/// Angle (degrees), relative to "clock face". Amplitude axis' angle offset from original estimate. This is a dependency property.
		/// </summary>
		[Description("Gets or sets amplitude axis' angle offset from original estimate. This is a dependency property.")]
		public double AmplitudeAxisAngle
		{
			get { return (double) GetValue(AmplitudeAxisAngleProperty); }
			set { SetValue(AmplitudeAxisAngleProperty, value);}
		}

		/// <summary>
		/// Type of amplitude angle placement. This is a dependency property.
		/// </summary>
		[Description("Gets or sets amplitude axis' placement angle decider. This is a dependency property.")]
		public AxisAngleType AmplitudeAxisAngleType
		{
			get { return (AxisAngleType) GetValue(AmplitudeAxisAngleTypeProperty); }
			set { SetValue(AmplitudeAxisAngleTypeProperty, value);}
		}

		/// <summary>
		/// Amplitude axis line visibility. This is a dependency property.
		/// </summary>
		[Description("Gets or sets if amplitude axis is visible. This is a dependency property.")]
		public bool AmplitudeAxisLineVisible
		{
			get { return (bool) GetValue(AmplitudeAxisLineVisibleProperty); }
			set { SetValue(AmplitudeAxisLineVisibleProperty, value);}
		}

		/// <summary>
		/// Amplitude labels visibility. This is a dependency property.
		/// </summary>
		[Description("Gets or sets if amplitude labels are visible. This is a dependency property.")]
		public bool AmplitudeLabelsVisible
		{
			get { return (bool) GetValue(AmplitudeLabelsVisibleProperty); }
			set { SetValue(AmplitudeLabelsVisibleProperty, value);}
		}

		/// <summary>
		/// Major tick interval (units / div). This is a dependency property.
		/// </summary>
		[Description("Gets or sets major tick interval (units / div). This is a dependency property.")]
		public double MajorDiv
		{
			get { return (double) GetValue(MajorDivProperty); }
			set { SetValue(MajorDivProperty, value);}
		}

		/// <summary>
		/// Axis scrolling or scaling by user interactive device snaps to divisions. This is a dependency property.
		/// </summary>
		[Description("Gets or sets if axis scrolling or scaling with user interactive device snaps to divisions. This is a dependency property.")]
		public bool DragSnapToDiv
		{
			get { return (bool) GetValue(DragSnapToDivProperty); }
			set { SetValue(DragSnapToDivProperty, value);}
		}

		/// <summary>
		/// Division count prefers magnitude. This is a dependency property.
		/// </summary>
		[Description("Gets or sets if division count prefer magnitude. This is a dependency property.")]
		public bool KeepDivCountOnRangeChange
		{
			get { return (bool) GetValue(KeepDivCountOnRangeChangeProperty); }
			set { SetValue(KeepDivCountOnRangeChangeProperty, value);}
		}

		/// <summary>
		/// Allows axis scrolling by user interactive device. Dragging from the axis line. 
		/// Axis scroll event or contents are externalized for simulation. This is a dependency property.
		/// </summary>
		[Description("Gets or sets if axis scrolling by user is enabled. Drag from axis line. This is a dependency property.")]
		public bool AllowScrolling
		{
			get { return (bool) GetValue(AllowScrollingProperty); }
			set { SetValue(AllowScrollingProperty, value);}
		}
		#endregion

		#region Exposed properties from Metadata

		/// <summary>
		/// Defines if the axis shares the same space with the previous axis.
		/// </summary>
		[Description("Defines if the axis shares the same space with the previous axis.")]
		[DefaultValue(false)]
		public bool UsePreviousAxisDiameter
		{
			// Reads the field, which is set only by the change callback, instead of the dependency
			// property.
			get { return m_bUsePrevAxisDiam; }
			set { SetValue(UsePreviousAxisDiameterProperty, value); }
		}

		/// <summary>
		/// Dependency property for UsePreviousAxisDiameter.
		/// </summary>
		public static readonly DependencyProperty UsePreviousAxisDiameterProperty = DependencyProperty.Register("UsePreviousAxisDiameter",
			typeof(bool), typeof(AxisPolarBase), new PropertyMetadata(false, UsePreviousAxisDiameterChanged));

		private static void UsePreviousAxisDiameterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var axis = d as AxisPolarBase;

			var value = (bool)e.NewValue;
			if (axis.SetUsePrevAxisDiam(value))
			{
				axis.InvalidateChart((uint)InvalidateChartFlags.NoFlags, null);
			}
		}

		/// <summary>
		/// Defines if the angular axis ticks are shown or not.
		/// </summary>
		[Description("Defines if the angular axis ticks are shown or not.")]
		public bool AngularTicksVisible
		{
			get { return m_bAngularTicksVisible; }
			set { SetValue(AngularTicksVisibleProperty, value); }
		}

		/// <summary>
		/// Dependency property for AngularTicksVisible.
		/// </summary>
		public static readonly DependencyProperty AngularTicksVisibleProperty = DependencyProperty.Register("AngularTicksVisible",
			typeof(bool), typeof(AxisPolarBase), new PropertyMetadata(true, AngularTicksVisibleChanged));

		private static void AngularTicksVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var axis = d as AxisPolarBase;

			var value = (bool)e.NewValue;
			if (axis.SetAngularTicksVisible(value))
			{
				axis.InvalidateChart((uint) InvalidateChartFlags.NoFlags, null);
			}
		}

		/// <summary>
		/// Offset of the axis labels angle.
		/// </summary>
		[Description("Offset of the axis labels angle.")]
		public double AmplitudeLabelsAngle
		{
			get
			{
				return m_dAmplitudeLabelsAngle;
			}
			set
			{
				SetValue(AmplitudeLabelsAngleProperty, value);
			}
		}

		/// <summary>
		/// Dependency property for AmplitudeLabelsAngle.
		/// </summary>
		public static readonly DependencyProperty AmplitudeLabelsAngleProperty = DependencyProperty.Register("AmplitudeLabelsAngle",
			typeof(double), typeof(AxisPolarBase), new PropertyMetadata((double)0, AmplitudeLabelsAngleChanged));

		internal static void AmplitudeLabelsAngleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AxisPolarBase c = (AxisPolarBase) d;

			double newValue = (double) e.NewValue;

			// Invalidate
			if (c.SetAmplitudeLabelsAngle(newValue))
			{
				c.InvalidateChart((uint) InvalidateChartFlags.NoFlags, null);
			}
		}

		/// <summary>
		/// Delegate for Range Changed event
		/// </summary>
		[Description("The delegate to use for handlers that receive the RangeChanged event.")]
		public delegate void RangeChangedEventHandler(object sender, RangeChangedPolarEventArgs e);

		/// <summary>
		/// Range has changed.
		/// </summary>
		[Description("Range has changed.")]
		[field: NonSerialized]
		public event RangeChangedEventHandler RangeChanged;
		#endregion

		#region Custom labels code
		// The event registered for the custom string
		//  and the delegate for it.

		// Delegate declaration.
		/// <summary>
		/// The event that is fired when tick value to string conversion is required. Allows user to set custom labels.
		/// </summary>
		[Description("The delegate to use for handlers that receive the SupplyCustomAmplitudeString event.")]
		public delegate void SupplyCustomAmplitudeStringEventHandler(object sender, SupplyCustomAmplitudeStringEventArgs e);

		/// <summary>
		/// The event that is fired when tick value to string conversion is required. Allows user to set custom labels.
		/// </summary>
		[Description("Event to format amplitude as a custom string.")]
		public event SupplyCustomAmplitudeStringEventHandler SupplyCustomAmplitudeString;

		protected void ValueToString(SupplyCustomAmplitudeStringEventArgs args)
		{
			// Without a handler, args are left as passed.
			if (SupplyCustomAmplitudeString != null)
			{
				// Forward the to the event handler.
				SupplyCustomAmplitudeString(this, args);
			}
		}
		#endregion

		[OnDeserialized]
		protected void OnDeserialized(StreamingContext context)
		{
			// Fields marked NonSerialized are rebuilt after deserialization: the shared font from
			// its reference, and an empty text list.
			m_labelsFont = m_labelsFontRef.ToSharedFont();
			m_textList = new List<BatchTextDrawItem>();
		}

		/// <summary>
		/// Freezable cloning needs a new instance of this type from the parameterless constructor.
		/// </summary>
		protected override Freezable CreateInstanceCore()
		{
			return new AxisPolarBase();
		}

		internal override bool SetSubNodeOwners(IChartNodeInt ownerNode)
		{
			bool returnValue = false;
			if (m_View != ownerNode)
			{
				returnValue = true;
				m_bIsAxisDirty = true;
				m_bIsAngularGridDirty = true;
				m_View = ownerNode as ViewPolarBase;
			}

			returnValue = base.SetSubNodeOwners(ownerNode);
			if (m_majorTickStyle != null)
			{
				returnValue |= m_majorTickStyle.SetSubNodeOwners(this);
			}
			if (m_minorTickStyle != null)
			{
				returnValue |= m_minorTickStyle.SetSubNodeOwners(this);
			}
			if (m_title != null)
			{
				returnValue |= m_title.SetSubNodeOwners(this);
			}
			if (m_units != null)
			{
				returnValue |= m_units.SetSubNodeOwners(this);
			}
			if (m_majorGrid != null)
			{
				returnValue |= m_majorGrid.SetSubNodeOwners(this);
			}
			if (m_minorGrid != null)
			{
				returnValue |= m_minorGrid.SetSubNodeOwners(this);
			}
			if (m_scaleNib != null)
			{
				returnValue |= m_scaleNib.SetSubNodeOwners(this);
			}

			if (m_labelsFont != null)
			{
				returnValue |= m_labelsFontRef.SetSubNodeOwners(this);
			}

			return returnValue || m_bIsAxisDirty || m_bIsAxisDirty;
		}

		#region Mouse handling
		/// <summary>
		/// Mouse device has moved
		/// </summary>
		internal override bool InteractiveDeviceStateChanged(UserInteractiveDeviceEventArgs eventArgs,
			UserInteractiveDeviceEventType eventType, PositionOverStatus overStatus, bool dontAllowCursorChange,
			bool bIsOutsideGraphArea, bool isCursorInsideResizingMargin)
		{
			if (!m_bVisible)
			{
				return false;
			}

			// Primary attempt
			base.InteractiveDeviceStateChanged(eventArgs, eventType, overStatus, true, bIsOutsideGraphArea, isCursorInsideResizingMargin);

			// Secondary attempt
			m_oldMouseOverState = m_mouseOverState;
			m_mouseOverState = MouseOverState.Free;
			if (!bIsOutsideGraphArea)
			{
				// Scale nibs are tested before the axis line and the circumference, so they win
				// where the areas overlap.
				if (m_bAllowMouseScaling && IsInsideScaleNibs2D(m_rectNibMin, eventArgs))
				{
					m_mouseOverState = MouseOverState.OverScaleNibMin;
				}
				else if (m_bAllowMouseScaling && IsInsideScaleNibs2D(m_rectNibMax, eventArgs))
				{
					m_mouseOverState = MouseOverState.OverScaleNibMax;
				}
				else if (m_bDiamAxisLineVisible && IsInsideAmplitudeAxisDragArea(m_iMouseX, m_iMouseY))
				{
					m_mouseOverState = MouseOverState.OverAxis;
				}
				else if (m_bAngularAxisCircleVisible && IsInsideAngularAxisDragArea(m_iMouseX, m_iMouseY))
				{
					m_mouseOverState = MouseOverState.OverCircumference;
				}
			}

			if (m_mouseOverState != MouseOverState.Free)
			{
				HandleOver();
			}
			else
			{
				HandleNotOver();
			}

			// The pointer is over an interactive part while no drag is active.
			if (m_mouseOverState != MouseOverState.Free && m_interactionState == InteractionState.Idle)
			{
				m_interactionState = InteractionState.IdleOver;
			}

			// Determine what to draw
			if (m_oldMouseOverState != m_mouseOverState)
			{
				m_bRefreshDraw = true;
			}

			#region calcs
			// Cullback to positions
			float fCenterX = m_pointCenter.X;
			float fCenterY = m_pointCenter.Y;

			if (m_interactionState == InteractionState.Selecting)
			{
				if (eventType == UserInteractiveDeviceEventType.ButtonDown)
				{
					double fX = m_iMouseDownX - fCenterX;
					double fY = fCenterY - m_iMouseDownY;
					// Normalizing by the length does not change the Atan2 result when the length
					// is positive. A press exactly on the centre gives a zero length, which makes
					// the start angle NaN.
					double fT = Math.Sqrt(fX * fX + fY * fY);
					fX /= fT;
					fY /= fT;
					m_dDragStartAngle = Math.Atan2(fY, fX);
					// The rotation drag sets AngleOrigin to this start value plus the total angle
					// swept so far, not an increment per move.
					m_dOrigAngleAtDragStart = m_dAngleOrigin;
					
					// Length of the press position projected onto the rendered amplitude axis.
					// Each later move is compared with this start value rather than with the
					// previous move, so the drag does not drift.
					m_dOrigVectorLen = MathRoutines.ProjectionLength(fT, m_dDragStartAngle - m_dAmplitudeAxisRenderedAngleRad);

					switch (m_mouseOverState)
					{
						case MouseOverState.OverAxis:
							if (m_bAllowMouseScrolling)
							{
								m_dragMode = DragMode.AngularAxisClicked;
								// The range is captured once at press time. Every move rebuilds
								// the range from this snapshot, so coercion and snapping on one
								// move do not add up over later moves.
								m_dMinAmplitudeOnStart = m_dMinAmplitude;
								m_dMaxAmplitudeOnStart = m_dMaxAmplitude;
							}
							break;
						case MouseOverState.OverCircumference:
							m_dragMode = DragMode.CircleClicked;
							break;
						case MouseOverState.OverScaleNibMin:
							if (m_bAllowMouseScaling)
							{
								m_dragMode = DragMode.AmplitudeScaleArrowMinClicked;
								m_dMinAmplitudeOnStart = m_dMinAmplitude;
								m_dMaxAmplitudeOnStart = m_dMaxAmplitude;
							}
							break;
						case MouseOverState.OverScaleNibMax:
							if (m_bAllowMouseScaling)
							{
								m_dragMode = DragMode.AmplitudeScaleArrowMaxClicked;
								m_dMinAmplitudeOnStart = m_dMinAmplitude;
								m_dMaxAmplitudeOnStart = m_dMaxAmplitude;
							}
							break;
						// A press on no interactive part leaves the axis idle.
						default:
							m_dragMode = DragMode.NothingClicked;
							m_interactionState = InteractionState.IdleOver;
							break;
					}
					m_bRefreshDraw = true;
					return true;
				}
				else if (eventType == UserInteractiveDeviceEventType.Moved)
				{
					// The first move after a press switches to drag. The drag block below handles
					// that same move in this call.
					m_interactionState = InteractionState.Drag;
				}
			}
			if (m_interactionState == InteractionState.Drag)
			{
				double fX = m_iMouseX - fCenterX;
				double fY = fCenterY - m_iMouseY;
				double fT = Math.Sqrt(fX * fX + fY * fY);
				fX /= fT;
				fY /= fT;
				double dAngleBetween = Math.Atan2(fY, fX);
				double dAngleDelta = dAngleBetween - m_dDragStartAngle;

				// With a reversed angular axis, the swept angle is negated so the axis rotates
				// with the pointer.
				if (m_bReversed)
				{
					dAngleDelta = -dAngleDelta;
				}

				double dVectorLen = MathRoutines.ProjectionLength(fT, dAngleBetween - m_dAmplitudeAxisRenderedAngleRad);

				double dAmplDelta = (m_dOrigVectorLen - dVectorLen) *
					(m_dMaxAmplitudeOnStart - m_dMinAmplitudeOnStart) / (m_rectAmplitudeAxis.Width);

				if (m_bAmplitudeReversed)
				{
					dAmplDelta = -dAmplDelta;
				}

				if (m_bMouseDragSnapToDiv)
				{
					// Snapping uses the major division magnitude as the interval, so scroll and
					// scale steps follow whole divisions.
					dAmplDelta = ChartTools.RoundToNearestInterval(dAmplDelta, m_dMajorDivMagnitude);
				}

				switch (m_dragMode)
				{
					case DragMode.AngularAxisClicked:
						if (m_bAllowMouseScrolling)
						{
							// Each amplitude coercion checks against the other bound's current
							// value. The order of these two calls therefore decides which bound
							// can be clamped when the shift is larger than the range.
							SetCurrentValue(MinAmplitudeProperty, m_dMinAmplitudeOnStart + dAmplDelta);
							SetCurrentValue(MaxAmplitudeProperty, m_dMaxAmplitudeOnStart + dAmplDelta);
						}
						break;
					case DragMode.CircleClicked:
						SetCurrentValue(AngleOriginProperty, MathRoutines.RadiansAsDegrees(m_dOrigAngleAtDragStart + dAngleDelta));
						break;
					case DragMode.AmplitudeScaleArrowMinClicked:
						// A reversed scale nib flips the direction in which dragging moves the
						// bound.
						if (m_scaleNib.m_bReversed)
						{
							dAmplDelta = -dAmplDelta;
						}
						if (m_bAllowMouseScaling)
						{
							SetCurrentValue(MinAmplitudeProperty, (m_dMinAmplitudeOnStart + dAmplDelta));
						}
						break;
					case DragMode.AmplitudeScaleArrowMaxClicked:
						if (m_scaleNib.m_bReversed)
						{
							dAmplDelta = -dAmplDelta;
						}
						if (m_bAllowMouseScaling)
						{
							SetCurrentValue(MaxAmplitudeProperty, (m_dMaxAmplitudeOnStart + dAmplDelta));
						}
						break;
					case DragMode.NothingClicked:
						break;
				}
				m_bRefreshDraw = true;
				return true;
			}
			if (m_interactionState == InteractionState.Release)
			{
				// After a release, the state stays until the pointer leaves every part.
				if (m_mouseOverState == MouseOverState.Free)
				{
					m_interactionState = InteractionState.Idle;
				}
			}
			else
			{
				// Any other state ends an active drag.
				m_dragMode = DragMode.NothingClicked;
				if (m_mouseOverState == MouseOverState.Free)
				{
					m_interactionState = InteractionState.Idle;
				}
			}
			#endregion

			return m_interactionState != m_enumPrevState;
		}

		#endregion

		#region Coordinate conversions
		public override PointFloat ValueToCoord(IPointRound Point, bool UseDip = true)
		{
			// The point must implement IPointPolar, or the cast throws InvalidCastException.
			return ValueToCoord((IPointPolar)Point, UseDip);
		}

		public PointFloat ValueToCoordDouble(double angle, double amplitude, bool UseDip = true)
		{
			PointFloat pt = new PointFloat();
			// Example: a grid diameter of 400 gives a radius of 200. An inner circle of 25% is 50
			// px, and a range of 0..10 gives coeff = 150 / 10 = 15 px per unit. Amplitude 4 then
			// lies 50 + 4 * 15 = 110 px from the centre, or 50 + 6 * 15 = 140 px when amplitude is
			// reversed.
			double dRadiusInPixels = m_dGridDiameterMax / 2.0;
			float x, y;
			double dInnerCircleRadiusInPixels = dRadiusInPixels * m_innerCircleRadiusPercentage / 100;
			double coeff = (dRadiusInPixels - dInnerCircleRadiusInPixels) / (m_dMaxAmplitude - m_dMinAmplitude);

			ValueToCoord(angle, amplitude, dInnerCircleRadiusInPixels, coeff, out x, out y, UseDip);

			pt.X = x;
			pt.Y = y;

			return pt;
		}

		public PointFloat ValueToCoord(IPointPolar point, bool useDip = true)
		{
			PointFloat pt = new PointFloat();
			double dRadiusInPixels = m_dGridDiameterMax / 2.0;
			float x, y;
			double dInnerCircleRadiusInPixels = dRadiusInPixels * m_innerCircleRadiusPercentage / 100;
			double coeff = (dRadiusInPixels - dInnerCircleRadiusInPixels) / (m_dMaxAmplitude - m_dMinAmplitude);

			ValueToCoord(point.Angle, point.Amplitude, dInnerCircleRadiusInPixels, coeff, out x, out y, useDip);

			pt.X = x;
			pt.Y = y;

			return pt;
		}

		/// <summary>
		/// Returns the same inner radius and pixels-per-unit factor as ValueToCoordDouble, so
		/// callers converting many points can compute them once. The coercions keep the range from
		/// being zero.
		/// </summary>
		internal void GetValueToCoordConversionValues(out double dInnerRadius, out double dRangeCoeff)
		{
			double dRadiusInPixels = m_dGridDiameterMax / 2.0;
			dInnerRadius = dRadiusInPixels * m_innerCircleRadiusPercentage / 100;
			dRangeCoeff = (dRadiusInPixels - dInnerRadius) / (m_dMaxAmplitude - m_dMinAmplitude);
		}

		internal void ValueToCoord(double angle, double amplitude, double innerRadius, double rangeCoeff, out float px, out float py, bool useDip = true)
		{
			double dP; // this is radius

			// map p to radiusInPixels layed to rangeInPixels
			if (m_bAmplitudeReversed)
			{
				dP = innerRadius + (m_dMaxAmplitude - amplitude) * rangeCoeff;
			}
			else
			{
				dP = innerRadius + (amplitude - m_dMinAmplitude) * rangeCoeff;
			}

			// map the angle to the angle axis angle
			double dTheta;

			// The angle arrives in degrees and is added to the rendered angular axis angle.
			// Reversing negates only the data angle, not the axis angle.
			if (m_bReversed)
			{
				dTheta = -angle.DegToRad() + m_dAngularAxisRenderedAngleRad;
			}
			else
			{
				dTheta = angle.DegToRad() + m_dAngularAxisRenderedAngleRad;
			}

			// according to the selected measurement units alter the result
			PointFloat unitsfactor = (useDip) ? new PointFloat(DpiHelper.DpiXFactor, DpiHelper.DpiYFactor) : new PointFloat(1.0f, 1.0f);


			// assign the real values
			px = (float) (m_pointCenter.X + (dP * Math.Cos(dTheta))) / unitsfactor.X;
			// Screen Y grows downward, so the sine term is subtracted to make angles run
			// counterclockwise.
			py = (float) (m_pointCenter.Y - (dP * Math.Sin(dTheta))) / unitsfactor.Y;
		}

		// Cartesian
		internal ElvaRo.RenderingDefinitions.PointFloat ValueToCoord(double AngleRad, double Amplitude, bool UseDip = false)
		{
			// Takes radians and converts to degrees for PointPolar. DIPs are off by default here,
			// unlike the public overloads.
			return ElvaRo.Common.InternalExtensions.InternalExtensions.ToRD(ValueToCoord(new PointPolar(AngleRad.RadToDeg(), Amplitude, null), UseDip));
		}

		/// <summary>
		///	Convert X,Y-value to Angle(theta),Amplitude(r)-value. 
		///	Angle is in RADIANS.
		/// </summary>
		/// <param name="Coord">coordinate on the chart</param>
		public PointPolar CoordToValue(PointFloat Coord, bool UseDip = true)
		{
			// Without a chart, both components are NaN.
			if (m_chart == null)
			{
				return new PointPolar(Double.NaN, Double.NaN, null);
			}

			PointPolar result = new PointPolar();
			double angle, amplitude;
			CoordToValue(Coord.X, Coord.Y, m_dGridDiameterMax / 2.0, out angle, out amplitude, UseDip);
			result.m_RadianAngle = angle;
			result.Amplitude = amplitude;
			return result;
		}

		/// <summary>
		/// Unlike the PointPolar overload, which fills AngleRad, this overload returns the angle in
		/// degrees.
		/// </summary>
		public void CoordToValue(int x, int y, out double angle, out double amplitude, bool UseDip = true)
		{
			double angleRad;
			CoordToValue(x, y, m_dGridDiameterMax / 2.0, out angleRad, out amplitude, UseDip);
			angle = MathRoutines.RadiansAsDegrees(angleRad);
		}
		
		internal void CoordToValue(double x, double y, double availableRadiusInPixels, out double angle, out double amplitude, bool UseDip = true)
		{
			// according to the selected measurement units set the factor

			PointFloat unitsfactor = (UseDip) ? new PointFloat(m_chart.amxbu, m_chart.m_fDPIYCoeff) : new PointFloat(1.0f, 1.0f);

			// table all needed variables
			double fLengthX = x * unitsfactor.X - m_pointCenter.X;
			double fLengthY = m_pointCenter.Y - y * unitsfactor.Y;
			double len = Math.Sqrt(fLengthX * fLengthX + fLengthY * fLengthY); // calculate the vectorlen

			// reduce vector to its normalized angle component 
			fLengthX /= len;
			fLengthY /= len;

			angle = Math.Atan2(fLengthY, fLengthX); // calculate angle

			// map the angle to axis type normal angle - see ValueToCoord()
			if (m_bReversed)
			{
				angle = -angle + m_dAngularAxisRenderedAngleRad;
			}
			else
			{
				angle = angle - m_dAngularAxisRenderedAngleRad;
			}

			// Brings the angle into 0..2π. The extra + mod is needed because C# % keeps the sign,
			// so -π/2 becomes 3π/2.
			if (angle < 0 || angle > (Math.PI * 2))
			{
				double mod = 2 * Math.PI;
				angle = ((angle % mod) + mod) % mod;
			}

			double dInnerCircleRadiusInPixels = availableRadiusInPixels * m_innerCircleRadiusPercentage / 100;
			double dRemainingRadius = availableRadiusInPixels - dInnerCircleRadiusInPixels;

			// calculate back to values
			if (m_bAmplitudeReversed)
			{
				// Inverse of ValueToCoord. With the same example, a length of 110 px, inner 50 and
				// remaining 150 give 0 + 60 * 10 / 150 = 4. Points inside the inner circle give
				// values below the minimum, or above the maximum when reversed.
				amplitude = (m_dMaxAmplitude - (len - dInnerCircleRadiusInPixels) *
							 ((m_dMaxAmplitude - m_dMinAmplitude) / dRemainingRadius));
			}
			else
			{
				amplitude = (m_dMinAmplitude + ((len - dInnerCircleRadiusInPixels) *
							 ((m_dMaxAmplitude - m_dMinAmplitude) / dRemainingRadius)));
			}
		}

		public override string ToString()
		{
			return "";
		}
		#endregion

		#region Interface implementations

		internal override RenderingDefinitions.PointFloat GetTitlePosition(BorderedFilledTitle title)
		{
			// m_X holds a radian angle, since it is converted with RadToDeg. A sector's begin
			// angle is added to it in the same unit.
			double angle = title.m_pointMouseMoveValuePosition.m_X;
			Sector sector = title.m_owner as Sector;
			if (sector != null)
			{
				angle += sector.m_dBeginAngle;
			}

			RenderingDefinitions.PointFloat value = ValueToCoord(new PointPolar(angle.RadToDeg(), title.m_pointMouseMoveValuePosition.m_Y, null), false).RDConv();
			value.X += title.anbyn;
			value.Y += title.anbyo;

			if (sector != null)
			{
				value.X += sector.m_title.m_pointOffset.X;
				value.Y += sector.m_title.m_pointOffset.Y;
			}
			return value;
		}

		#endregion

		internal override AngularGridSettings GetSettingsForAngularGrid()
		{
			return new AngularGridSettings()
			{
				TicksVisible = m_bAngularTicksVisible,
				TickLineWidth = m_majorTickStyle != null ? m_majorTickStyle.TickMarkWidth : 1,
				TickColor = m_majorTickStyle != null ? m_majorTickStyle.m_colorRD.ToArgb() : 0,
				TickLength = m_majorTickStyle != null ? m_majorTickStyle.m_iLineLength : 5,
				RadiusMultiplier = m_innerCircleRadiusPercentage / 200f,
				AutoHideLabels = true,
				TickAlignment = Alignment.Near
			};
		}

		internal override int GetTickLineLengthPx()
		{
			// No tick style means no tick length is reserved.
			if (m_majorTickStyle == null)
				return 0;

			return m_majorTickStyle.m_iLineLength;
		}
	}
}
