/*
 * Gives a technical indicator its own stacked Y-axis segment in the chart view. The segment comes
 * with its own axis, a "Close" annotation that removes the indicator and, when the segment is not
 * the first, a draggable constant line that divides it from the segment above. CompleteWithChart
 * must run before anything else, because it builds these parts; OnRemove later detaches their
 * handlers, removes them from the view and disposes them. Dragging the divider recomputes the
 * relative heights of the two neighbouring segments and writes them to the layout and to each
 * SegmentIndicator's SegmentHeight. It then realigns the dividers and the button, while the
 * SegmentHeight property pushes a height back into the segment and relayouts the chart.
 */
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Annotations;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Views.ViewXY;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;

namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
	/// <summary>
	/// Chart indicator that draws technical analysis data to its own Y axis segment.
	/// </summary>
	public abstract class SegmentIndicator : Indicator
	{
		#region Internal parameters

		/// <summary>
		/// The change callback does nothing until InitSegment has created the segment. A negative
		/// value is replaced by 1, so -0.5 yields height 1, while zero passes through unchanged.
		/// The height is relative to the other segments, and the axis layout, X layout and refresh
		/// all run after it is set.
		/// </summary>
		public static readonly DependencyProperty SegmentHeightProperty =
				DependencyProperty.Register("SegmentHeight", typeof(double), typeof(SegmentIndicator), new PropertyMetadata(1.0, delegate (DependencyObject o, DependencyPropertyChangedEventArgs e)
				{
					SegmentIndicator tmpIndicator = (SegmentIndicator)o;
					if (tmpIndicator.ySegment == null) return;
					tmpIndicator.Begin_InternalChange(delegate
					{
						if ((double)e.NewValue < 0) tmpIndicator.ySegment.Height = 1;
						else tmpIndicator.ySegment.Height = (double)e.NewValue;
						tmpIndicator.OwnerChart.UpdateAxisLayout();
						tmpIndicator.OwnerChart.UpdateXAxisLayout();
						tmpIndicator.OwnerChart.Refresh();
					});
				}));
		/// <summary>
		/// Backs the DefaultValue attribute on SegmentHeight and matches the 1.0 default in the
		/// property metadata.
		/// </summary>
		private const double defaultaheight = 1.0;

		#endregion

		#region Internal members

		internal AxisY yAxisSeg;
		internal Charting.Views.ViewXY.YAxisSegment ySegment;
		internal AnnotationXY uiCloseButton;
		internal ConstantLine divLine;
		/// <summary>
		/// True while divLine_ValueChanged is writing heights, so the value changes those writes
		/// cause do not re-enter the handler.
		/// </summary>
		internal bool autoModifyingContent;
		/// <summary>
		/// Set by a left-button press on the divider; divLine_ValueChanged acts only while it is
		/// true.
		/// </summary>
		private bool segmentSliding;
		// TradingChart.cs's LinearRegression pass copies them from the regression to its
		// slope and intercept companions (0 when there is no data); no other member reads them.
		internal int StackOrderNumeric;
		internal int Visibility;

		#endregion

		#region Constructors and init

		/// <summary>
		/// Initializes a new instance of the SegmentIndicator class.
		/// </summary>
		/// <param name="ownerChart"></param>
		/// <param name="ownerView"></param>
		public SegmentIndicator(TradingChart ownerChart, ElvaRo.WPF.Charting.Views.ViewXY.ViewXY ownerView) : base(ownerChart, ownerView)
		{
		}

		internal override void CompleteWithChart(TradingChart tradingchart)
		{
			// The base call runs first so that OwnerChart and OwnerView are available to
			// InitSegment.
			base.CompleteWithChart(tradingchart);
			InitSegment();
		}

		private void InitSegment()
		{
			if (OwnerView == null) return;

			//New segment
			OwnerView.AxisLayout.Segments.Add(new Charting.Views.ViewXY.YAxisSegment(OwnerView.AxisLayout));
			// The new segment is appended last, so its index is Count - 1, and the axis is bound
			// to it through SegmentIndex.
			int newIndex = OwnerView.AxisLayout.Segments.Count - 1;
			ySegment = OwnerView.AxisLayout.Segments[newIndex];

			//New axis
			yAxisSeg = new AxisY(OwnerView);
			yAxisSeg.SegmentIndex = newIndex;

			//General properties
			yAxisSeg.MouseDoubleClick += yAxisSeg_MouseDoubleClick;
			yAxisSeg.RangeChanged += yAxisSeg_RangeChanged;

			yAxisSeg.Title.VerticalAlign = YAxisTitleAlignmentVertical.Bottom;
			yAxisSeg.Title.Angle = 0;
			yAxisSeg.Title.AllowUserInteraction = false;
			yAxisSeg.MajorDivTickStyle.LineLength = 8;
			yAxisSeg.AllowUserInteraction = true;
			yAxisSeg.MajorGrid.Pattern = LinePattern.Solid;
			yAxisSeg.AxisColor = OwnerChart.presets[(int)OwnerChart.color].AxisColor;
			yAxisSeg.Title.Color = OwnerChart.presets[(int)OwnerChart.color].AxisTitleColor;
			//close button
			uiCloseButton = new AnnotationXY(OwnerView, OwnerView.XAxes[0], yAxisSeg);
			uiCloseButton.KeepVisible = true;
			uiCloseButton.LocationCoordinateSystem = CoordinateSystem.ScreenCoordinates;
			// Places the button at the segment's top-left corner: the X coordinate of the X
			// minimum and the Y coordinate of this axis's maximum, then 10 pixels lower.
			// UpdateUIButton repositions it later.
			uiCloseButton.LocationScreenCoords = new PointDoubleXY(OwnerView.XAxes[0].ValueToCoord(OwnerView.XAxes[0].Minimum, true), yAxisSeg.ValueToCoord(yAxisSeg.Maximum, true));
			uiCloseButton.LocationScreenCoords.Y += 10;
			uiCloseButton.AllowAnchorAdjust = false;
			uiCloseButton.AllowDragging = false;
			uiCloseButton.AllowResize = false;
			uiCloseButton.AllowRotate = false;
			uiCloseButton.AllowTargetMove = false;
			uiCloseButton.MouseClick += uiCloseButton_MouseClick;
			uiCloseButton.Style = AnnotationStyle.BoxFlatCorners;
			uiCloseButton.CornerRoundRadius = 2;
			uiCloseButton.Text = "Close";
			uiCloseButton.TextStyle.Font.Bold = true;
			uiCloseButton.TextStyle.Font.Bold = true;
			uiCloseButton.Fill.GradientFill = GradientFill.Solid;
			uiCloseButton.Fill.Color = OwnerChart.presets[(int)OwnerChart.color].UIButtonColor;
			uiCloseButton.BorderLineStyle.Width = 1;
			uiCloseButton.BorderLineStyle.Color = OwnerChart.presets[(int)OwnerChart.color].GraphBorderColor;
			uiCloseButton.Shadow.Visible = false;
			uiCloseButton.TextStyle.Color = OwnerChart.presets[(int)OwnerChart.color].UITextColor;
			uiCloseButton.SizeScreenCoords = new SizeDoubleXY(20, 20);
			uiCloseButton.Sizing = AnnotationXYSizing.ScreenCoordinates;

			OwnerView.Annotations.Add(uiCloseButton);

			OwnerView.YAxes.Add(yAxisSeg);

			// Segment 0 has no segment above it, so it gets no divider and divLine stays null.
			if (yAxisSeg.SegmentIndex != 0)
			{
				divLine = new ConstantLine(OwnerView, OwnerView.XAxes[0], yAxisSeg);
				// The title text doubles as a state marker. ValueChanged acts only while the title
				// equals DivSliderTitleHover, and the realignment loop finds dividers by
				// DivSliderTitle.
				divLine.Title.Text = Strings.DivSliderTitle;
				divLine.LineStyle.Width = 5;
				divLine.LineStyle.Color = OwnerChart.presets[(int)OwnerChart.color].AxisColor;
				divLine.ShowInLegendBox = false;
				divLine.IncludeInAutoFit = false;
				divLine.LimitYToStackSegment = false;
				divLine.ValueChanged += divLine_ValueChanged;
				divLine.MouseDown += divLine_MouseDown;
				OwnerView.ConstantLines.Add(divLine);
			}

			UpdateAxesInfo();
		}

		private void uiCloseButton_MouseClick(object sender, MouseEventArgs e)
		{
			OnRemove();
		}

		private void divLine_MouseDown(object sender, MouseEventArgs e)
		{
			if (e.LeftButton == MouseButtonState.Pressed)
			{
				// Marks the start of a drag and switches the title so that ValueChanged accepts
				// the following moves.
				segmentSliding = true;
				(sender as ConstantLine).Title.Text = Strings.DivSliderTitleHover;
			}
		}

		private void divLine_ValueChanged(object sender, ValueChangedEventArgs e)
		{
			//skip for recursion and allow only own divs
			if (!autoModifyingContent && segmentSliding && (sender as ConstantLine).Title.Text == Strings.DivSliderTitleHover)
			{
				autoModifyingContent = true;

				//optimized = less criticalrendering sections
				OwnerChart.BeginUpdate();

				ConstantLine thisLine = (sender as ConstantLine);
				int thisSegmentIndex = 0;
				// Snapshots every segment's height, so only the two entries next to the divider
				// change before all of them are written back.
				double[] tmpHeights = new double[OwnerView.AxisLayout.Segments.Count];
				for (int i = 0; i < OwnerView.AxisLayout.Segments.Count; i++)
				{
					tmpHeights[i] = OwnerView.AxisLayout.Segments[i].Height;
					if (OwnerView.AxisLayout.Segments[i] == ySegment) thisSegmentIndex = i;
				}
				// The divider sits between this segment and the one directly above it.
				int topSegmentIndex = thisSegmentIndex - 1;
				double topSegmentCurrentHeight = OwnerView.AxisLayout.Segments[topSegmentIndex].Height;
				double botSegmentCurrentHeight = OwnerView.AxisLayout.Segments[thisSegmentIndex].Height;
				float newCoord = yAxisSeg.ValueToCoord(e.NewValue, false);
				GraphSegmentInfo segInfo = OwnerView.GetGraphSegmentInfo();
				// Pixel span from the top of the upper segment to the bottom of this one; screen Y
				// grows downward.
				float heightBetweenSegments = ((segInfo.SegmentBottoms[thisSegmentIndex] - segInfo.SegmentTops[topSegmentIndex]) - 0);
				float drawWithinCoords = (newCoord - segInfo.SegmentTops[topSegmentIndex]);
				double topSegmentNewHeight = 0;
				double botSegmentNewHeight = 0;
				// Splits the combined relative height in proportion to where the divider sits in
				// that span. For example, with heights 2 and 1 (sum 3), a 300 px span and the
				// divider 100 px below the upper top, top = 100/300 * 3 = 1 and bottom = 2. The
				// sum stays unchanged.
				topSegmentNewHeight = ((drawWithinCoords / heightBetweenSegments) * (topSegmentCurrentHeight + botSegmentCurrentHeight));
				botSegmentNewHeight = ((topSegmentCurrentHeight + botSegmentCurrentHeight) - topSegmentNewHeight);
				// Each side is kept at least 0.1 and the other side gets the remainder, so the sum
				// is still preserved.
				if (topSegmentNewHeight < 0.1)
				{
					//don't allow 0dimension sizes
					tmpHeights[topSegmentIndex] = 0.1;
					tmpHeights[thisSegmentIndex] = (topSegmentCurrentHeight + botSegmentCurrentHeight - 0.1);
				}
				else if (botSegmentNewHeight < 0.1)
				{
					//don't allow 0dimension sizes
					tmpHeights[thisSegmentIndex] = 0.1;
					tmpHeights[topSegmentIndex] = (topSegmentCurrentHeight + botSegmentCurrentHeight - 0.1);
				}
				else
				{
					tmpHeights[topSegmentIndex] = topSegmentNewHeight;
					tmpHeights[thisSegmentIndex] = botSegmentNewHeight;
				}
				//apply new heights
				for (int i = 0; i < OwnerView.AxisLayout.Segments.Count; i++)
				{
					OwnerView.AxisLayout.Segments[i].Height = tmpHeights[i];
				}
				//apply new heights + vals to child indicators
				foreach (Indicator child in OwnerChart.Indicators)
				{
					// Syncs SegmentHeight of every segment indicator from its segment's position
					// in the layout, which also triggers that property's relayout callback.
					if (child is SegmentIndicator) (child as SegmentIndicator).SegmentHeight = tmpHeights[OwnerView.AxisLayout.Segments.IndexOf((child as SegmentIndicator).ySegment)];
				}
				//render changes
				OwnerChart.EndUpdate();
				// EndUpdate renders the new heights first, so that the following realignment of
				// the dividers works against the updated layout.
				OwnerChart.BeginUpdate();
				//update lines
				foreach (ConstantLine line in OwnerView.ConstantLines)
				{
					// Realigns the visible dividers assigned to the axis one index before this
					// divider's axis, then this divider itself.
					if (line.AssignYAxisIndex + 1 == thisLine.AssignYAxisIndex)
					{
						if (line.Title.Text == Strings.DivSliderTitle)
						{
							if (line.Visible)
							{
								OwnerChart.AlignTimestampLine(line);
							}

						}
					}
				}
				OwnerChart.AlignTimestampLine(thisLine);
				UpdateUIButton();
				OwnerChart.EndUpdate();
				autoModifyingContent = false;
			}
		}

		/// <summary>
		/// A range change moves where the divider's value falls on screen, so the divider is
		/// realigned.
		/// </summary>
		private void yAxisSeg_RangeChanged(object sender, Charting.Axes.RangeChangedEventArgs e)
		{
			if (divLine != null)
			{
				OwnerChart.AlignTimestampLine(divLine);
			}
		}

		internal void UpdateUIButton()
		{
			//scale button to segments height
			uiCloseButton.LocationScreenCoords = new PointDoubleXY(DpiHelper.DipToPx(OwnerView.XAxes[0].ValueToCoord(OwnerView.XAxes[0].Minimum, true), true), DpiHelper.DipToPx(yAxisSeg.ValueToCoord(yAxisSeg.Maximum, true), true));
			// The corner coordinates were converted from DIPs to pixels, then moved 32 px down and
			// 15 px right.
			uiCloseButton.LocationScreenCoords.Y += 32;
			uiCloseButton.LocationScreenCoords.X += 15;
			UpdateAxesInfo();
		}

		internal void UpdateAxesInfo()
		{
			//Adjust the axis position by manually aligning title.
			if (OwnerChart.AxisOnRight)
			{
				yAxisSeg.Title.HorizontalAlign = YAxisTitleAlignmentHorizontal.Right;
				// With the axis on the right, the title is pushed out to the margin edge: distance
				// = margin width - title width - 5. For example, a margin of 80 and a title of 40
				// give 35. The local named height holds the margin's width.
				float titlewidth = OwnerChart.GetInternalChart().MeasureTextPX(yAxisSeg.Title.Text, yAxisSeg.Title.Font).X;
				int height = (int)OwnerView.GetMarginsRect(false).Width;
				yAxisSeg.Title.DistanceToAxis = height - (int)titlewidth - 5;
			}
			else
			{
				yAxisSeg.Title.HorizontalAlign = YAxisTitleAlignmentHorizontal.Left;
				yAxisSeg.Title.DistanceToAxis = Definitions.YAxisTitleDistanceToAxis;
			}
		}

		internal override int GetVisibleSegmentIndex()
		{
			// Returns this axis's position in the view's YAxes list, or -1 if it is not there.
			// SimpleMovingAverage uses this value as its AssignYAxisIndex when its source is a
			// segment indicator.
			return OwnerView.YAxes.FindIndex(delegate (AxisY ay) { return ay == yAxisSeg; });
		}

		internal override void OnRemove()
		{
			OwnerChart.BeginUpdate();
			// If the data cursor line sits on the divider's axis, it is moved to the previous axis
			// index before this axis is removed.
			if (OwnerChart.DataCursor.constantLine.AssignYAxisIndex == divLine.AssignYAxisIndex)
			{
				OwnerChart.DataCursor.constantLine.AssignYAxisIndex--;
			}
			// Tears down the divider, axis, segment and button in turn, then runs the base
			// removal, all within one Begin/EndUpdate pair.
			divLine.ValueChanged -= divLine_ValueChanged;
			divLine.MouseDown -= divLine_MouseDown;
			OwnerView.ConstantLines.Remove(divLine);
			divLine.Dispose();
			yAxisSeg.MouseDoubleClick -= yAxisSeg_MouseDoubleClick;
			yAxisSeg.RangeChanged -= yAxisSeg_RangeChanged;
			OwnerView.YAxes.Remove(yAxisSeg);
			yAxisSeg.Dispose();
			OwnerView.AxisLayout.Segments.Remove(ySegment);
			ySegment.Dispose();
			OwnerView.Annotations.Remove(uiCloseButton);
			uiCloseButton.MouseClick -= uiCloseButton_MouseClick;
			uiCloseButton.Dispose();
			base.OnRemove();
			OwnerChart.EndUpdate();
		}

		private void yAxisSeg_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			PerformReset();
		}

		internal virtual void PerformReset()
		{
			bool dum;
			// A double-click refits this axis to its data; the out flag is discarded.
			yAxisSeg.Fit(0, out dum, true, false);
		}

		#endregion

		#region Properties

		/// <summary>
		/// Segment height, relative to other segment values
		/// </summary>
		[Description("Segment height, relative to other segment values")]
		[DefaultValue(defaultaheight)]
		public double SegmentHeight
		{
			get { return (double)GetValue(SegmentHeightProperty); }
			set { SetValue(SegmentHeightProperty, value); }
		}

		#endregion

	}
}
