using System.Collections.Generic;
using System.Collections;
using System.Windows.Media.Media3D;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.ComponentModel;
using System.Xml.Schema;
using System.Runtime.CompilerServices;
using ElvaRo.WPF.Charting.CoordinateConverters;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Maps;
using ElvaRo.WPF.Charting.Views;

namespace ElvaRo.WPF.Charting
{
	// Enumerated type XAxisScrollMode.
	[Description("Scrolling types.")]
	public enum XAxisScrollMode
	{
		/// <summary>
		/// None is 0, so an unset scroll mode means no automatic scrolling.
		/// </summary>
		[Description("X-axis is not automatically scrolled.")]
		None,
		[Description("X-axis will be scrolled when scroll position approaches end of the graph.")]
		Scrolling,
		[Description("Steps the view with Step when scroll position reaches end of the graph.")]
		Stepping,
		[Description("Previous trace will be left in the background and new trace will be swept over it.")]
		Sweeping,
		[Description("The X axis minimum and maximum are set by detected level trigging position.")]
		Triggering
	}

	// Enumerated type XAxisTitleAlignmentHorizontal.
	[Description("Horizontal alignment of X-axis title.")]
	public enum XAxisTitleAlignmentHorizontal
	{
		/// <summary>
		/// Numbering starts at 1, so default(XAxisTitleAlignmentHorizontal), which is 0, matches no
		/// named member. Unset fields and casts from 0 need a check before use.
		/// </summary>
		[Description("Align left.")]
		Left = 1,
		[Description("Align center.")]
		Center,
		[Description("Align right.")]
		Right,
		[Description("Center to axis value.")]
		ToValue,
	}

	// Enumerated type XAxisTitleAlignmentVertical.
	[Description("Vertical alignment of X-axis title.")]
	public enum XAxisTitleAlignmentVertical
		{
			/// <summary>
			/// Members are listed top to bottom but valued 3, 2, 1. Any code comparing or casting
			/// these goes by the number, so Top &gt; Center &gt; Bottom holds regardless of listing
			/// order.
			/// </summary>
			[Description("Align top.")]
			Top = 3,
			[Description("Align center.")]
			Center = 2,
			[Description("Align bottom.")]
			Bottom = 1,
		};

	// Enumerated type XYAxisGridStrips.
	[Description("Grid bands in between major grid lines.")]
	public enum XYAxisGridStrips
	{
		[Description("None.")]
		None,
		[Description("X.")]
		X,
		[Description("Y.")]
		Y,
		[Description("Both.")]
		Both
	}

	// Enumerated type YAxesLayout.
	[Description("Y-axis arrangement mode, when there's several Y-axes defined.")]
	public enum YAxesLayout
	{
		/// <summary>
		/// Starts at 1, so 0 is not a valid layout. Zero-initialized fields fall outside Stacked,
		/// Layered and Segmented.
		/// </summary>
		[Description("Stack Y-axes.")]
		Stacked = 1,
		[Description("Layered Y-axes.")]
		Layered,
		[Description("Segmented Y-axes.")]
		Segmented,
	}

	// Enumerated type YAxisAutoPlacement.
	[Description("Y-axis auto placement locations related to chart draw area.")]
	public enum YAxisAutoPlacement
	{
		/// <summary>
		/// Off is pinned to 0, so a zero-initialized field defaults to no auto placement. The later
		/// members follow as 1 to 5.
		/// </summary>
		Off = 0,
		AllLeft,
		AllRight,
		LeftThenRight,
		RightThenLeft,
		Explicit,
		Manual = Off, // alias: the axes are placed by hand
		PreferRightThenLeft = RightThenLeft, // alias
	}

	// Enumerated type YAxisExplicitAutoPlacementSide.
	[Description("Y-axis explicit automatic location.")]
	public enum YAxisExplicitAutoPlacementSide
	{
		/// <summary>
		/// Left is 0, so a zero-initialized side reads as Left.
		/// </summary>
		Left,
		Right
	}

	// Enumerated type YAxisPosition.
	[Description("Y-axis position.")]
	public enum YAxisPosition
	{
		[Description("Left.")]
		Left,
		[Description("Right.")]
		Right,
	}

	// Enumerated type YAxisTitleAlignmentHorizontal.
	[Description("Horizontal alignment of Y-axis title.")]
	public enum YAxisTitleAlignmentHorizontal
	{
		[Description("Align left.")]
		Left = 1,
		[Description("Align center.")]
		Center,
		[Description("Align right.")]
		Right,
	}

	// Enumerated type YAxisTitleAlignmentVertical.
	[Description("Vertical alignment of Y-axis title.")]
	public enum YAxisTitleAlignmentVertical
	{
		[Description("Align top.")]
		Top = 3,
		[Description("Align center.")]
		Center = 2,
		[Description("Align bottom.")]
		Bottom = 1,
		/// <summary>
		/// ToValue is 4, after Top = 3. Keeping it above the 1..3 range leaves the
		/// Top/Center/Bottom values unchanged. The horizontal Y-axis enum has no matching member.
		/// </summary>
		[Description("Center to axis value.")]
		ToValue = 4,
	}

	/// <summary>
	/// This is the only member, so every value of this type, including default 0, is
	/// DataAndLabelsArea.
	/// </summary>
	public enum ZoomArea3D
	{
		[Description("Zoom to fit all data and LabelsArea (the graph) to area limited by margins and ZoomPadding.")]
		DataAndLabelsArea
	}

	// Enumerated type ZoomAreaRound.
	public enum ZoomAreaRound
	{
		[Description("Zoom to show all data")]
		Data,

		[Description("Zooming based on LabelsArea, showing the graph and the labels.")]
		LabelsArea,

		[Description("Zooming based on the default zoom and centering settings")]
		DefaultSettings
	};
}
