/*
 * Holds the settings of a legend box in an XY view and turns its position choice into pixel
 * coordinates. The public properties store category grouping, category font and color, intensity
 * scales, segment index and alignments, and each setter raises a property-changed notice of the
 * delayed, immediate or repaint kind. SetPositionRelativeToGraph reads the parent ViewXY's
 * margins, graph rectangle and segment tops and bottoms. It then writes the box's x and y into the
 * layout natnk through ActualPosition, using PositionAboveSegment or PositionBelowSegment for the
 * top and bottom rows. The font and intensity-scale objects are owned here: they are disposed when
 * replaced or when the box is disposed, and rebuilt from their serialized counterparts after
 * deserialization.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Serialization;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.WinForms.Charting.SeriesXY;
using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;

namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
	/// <summary>
	/// Legend box shows the series names and line/point styles in a box.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	[Description("Legend box shows the series names and line/point styles in a box.")]
	public class LegendBoxXY : LegendBoxBase
	{
		/// <summary>
		/// Where SetPositionRelativeToGraph places the box and the size the box uses, in pixels: names
		/// for the box layout natnk (m_renderingSpecs iX/iY/iW/iH = MarginLeft/MarginTop/MarginRight/MarginBottom, which
		/// LegendBoxLayoutCalculator sets and LanneRen.Series3DAndLegend draws at).
		/// </summary>
		internal class ActualPosition
		{
			/// <summary>
			/// Every ActualPosition is created around natnk by m_actualPosition, so reads and
			/// writes through the four properties below go straight to that layout's margin fields.
			/// </summary>
			internal global::LegendBoxLayout m_layout;
			internal int xPixels { get { return m_layout.MarginLeft; } set { m_layout.MarginLeft = value; } }
			internal int yPixels { get { return m_layout.MarginTop; } set { m_layout.MarginTop = value; } }
			internal int xPixelsUsed { get { return m_layout.MarginRight; } set { m_layout.MarginRight = value; } }
			internal int yPixelsUsed { get { return m_layout.MarginBottom; } set { m_layout.MarginBottom = value; } }
		}

		/// <summary>
		/// A new wrapper is built on each access, but each one points at natnk, so values set
		/// through one access are seen by the next.
		/// </summary>
		internal ActualPosition m_actualPosition { get { return new ActualPosition { m_layout = natnk }; } }
		/// <summary>
		/// Uses the same getter as m_actualPosition, so it reads and writes natnk as well.
		/// </summary>
		internal ActualPosition m_actualPositionStored { get { return m_actualPosition; } }

		#region Enumerations

		/// <summary>
		/// The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOn event.
		/// </summary>
		[Description("The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOn event.")]
		public delegate void SeriesTitleMouseMoveOverOnEventHandler(object sender, SeriesTitleDeviceMovedEventArgs e);

		/// <summary>
		/// The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOff event.
		/// </summary>
		[Description("The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOff event.")]
		public delegate void SeriesTitleMouseMoveOverOffEventHandler(object sender, SeriesTitleDeviceMovedEventArgs e);

		#endregion

		#region Class variables

		/// <summary>
		/// None means the box lists series, not categories (see LegendBoxCategorizationIsShown).
		/// </summary>
		internal LegendBoxCategorization m_enumCategorization;
		/// <summary>
		/// UI-side copy of the category color; CategoryColor keeps it in step with natnl, and
		/// EvaluateFromPatchValue rebuilds natnl from it after deserialization.
		/// </summary>
		internal Color m_colorCategoryUI;
		// Category font: the font the user sets and the engine's font made from it (as LegendBoxPolar's m_fontCategoryRef /
		// m_fontCategory); CategoryFont and the deserialization read and write them.
		internal Font m_fontCategoryRef;
		[NonSerialized] internal ElvaRo.RenderingDefinitions.SharedFont m_fontCategory;
		/// <summary>
		/// Owned by this box: it is disposed when IntensityScales replaces it with another object
		/// and when the box is disposed.
		/// </summary>
		internal LegendBoxSurfaces m_legendBoxIntensityScale;
		// SetIntensityScales: null is always replaced by a default set.
		[NonSerialized] internal bool m_bCreatedFromAPSX = true;

		/// <summary>
		/// LegendBox Segment index.
		/// </summary>
		internal int m_iSegmentIndex;
		/// <summary>
		/// Starts at the enum's default value; only PositionAboveSegment and PositionBelowSegment
		/// read it.
		/// </summary>
		internal AlignmentInSegmentGap m_alignmentInSegmentGap;
		/// <summary>
		/// Starts at Center, unlike the segment-gap alignment, which starts at the enum default.
		/// </summary>
		internal AlignmentInVerticalMargin m_alignmentInVerticalMargin = AlignmentInVerticalMargin.Center;

		#endregion

		#region Events

		/// <summary>
		/// Occurs when the mouse pointer moves in over the series title.
		/// </summary>
		[Category("Chart")]
		[Description("Occurs when the mouse pointer moves in over the series title.")]
		[field: NonSerialized]
		public event SeriesTitleMouseMoveOverOnEventHandler SeriesTitleMouseMoveOverOn;

		/// <summary>
		/// Occurs when the mouse pointer moves out over the series title.
		/// </summary>
		[Category("Chart")]
		[Description("Occurs when the mouse pointer moves out over the series title.")]
		[field: NonSerialized]
		public event SeriesTitleMouseMoveOverOffEventHandler SeriesTitleMouseMoveOverOff;
		
		#endregion

		#region Properties

		/// <summary>
		/// Position.
		/// </summary>
		[Description("Position.")]
		public LegendBoxPositionXY Position
		{
			get { return (LegendBoxPositionXY) m_position; }
			set
			{
				// The check reads the position before it is overwritten. Any assignment made while
				// the box is Manual clears the dragged-by-user flag, even one that sets Manual
				// again. SetPositionRelativeToGraph then recomputes enumerated positions instead
				// of keeping the stored offset.
				if (m_position == LegendBoxPosition.Manual)
				{
					m_bDraggedByUser = false;
				}
				this.m_position = (LegendBoxPosition) value;
				this.ExecPropertyChanged(this, this, (uint) OChartPropertyChanged.DELAYEDCHANGE, "");
			}
		}

		/// <summary>
		/// Items categorization.
		/// </summary>
		[Description("Items categorization.")]
		public LegendBoxCategorization Categorization
		{
			// Any value other than None switches the box to showing categories.
			get { return this.m_enumCategorization; }
			set
			{
				this.m_enumCategorization = value;
				this.ExecPropertyChanged(this, this, (uint) OChartPropertyChanged.DELAYEDCHANGE, "");
			}
		}

		/// <summary>
		/// Category font.
		/// </summary>
		[Description("Category font.")]
		public Font CategoryFont
		{
			get { return this.m_fontCategoryRef; }
			set
			{
				// The previous font is disposed only when a different object is assigned, so
				// setting the same Font again leaves it usable.
				if (this.m_fontCategoryRef != null && this.m_fontCategoryRef != value)
				{
					this.m_fontCategoryRef.Dispose();
				}

				this.m_fontCategoryRef = value;
				this.m_fontCategory = this.m_fontCategoryRef.ToFontInfo();

				// When the conversion gives no engine font, CreateLegendBoxXYObject puts in the
				// default category font. In doing so it disposes the Font just assigned and
				// replaces m_fontCategoryRef with a new one.
				if (this.m_fontCategory == null)
				{
					this.CreateLegendBoxXYObject();
				}

				this.ExecPropertyChanged(this, this, (uint) OChartPropertyChanged.DELAYEDCHANGE, "");
			}
		}

		/// <summary>
		/// Category title color.
		/// </summary>
		[Description("Category title color.")]
		public Color CategoryColor
		{
			get { return this.m_colorCategoryUI; }
			set
			{
				// Updates both the UI color and natnl in one call. The change is applied as an
				// immediate change, while the font and categorization use a delayed one.
				ChartTools.AssignColorUI(ref this.m_colorCategoryUI, value, ref this.natnl);
				this.ExecPropertyChanged(this, this, (uint) OChartPropertyChanged.IMMEDIATECHANGE, "");
			}
		}

		/// <summary>
		/// Intensity scales.
		/// </summary>
		[Description("Intensity scales.")]
		public LegendBoxSurfaces IntensityScales
		{
			get { return this.m_legendBoxIntensityScale; }
			set 
			{
				this.SetIntensityScaleLegendBox(value);

				this.ExecPropertyChanged(this, this, (uint) OChartPropertyChanged.IMMEDIATECHANGE, "");
			}
		}

		/// <summary>
		/// LegendBox Segment index. Tells in which Segment the LegendBox should be drawn..
		/// </summary>
		[Description("LegendBox Segment index. Tells in which Segment the LegendBox should be drawn..")]
		public int SegmentIndex
		{
			get { return this.m_iSegmentIndex; }
			set
			{
				// Notifies only on a real change. Out-of-range values are accepted here and fall
				// back to segment 0 when the position is computed.
				if (this.m_iSegmentIndex != value)
				{
					this.m_iSegmentIndex = value;
					this.ExecPropertyChanged(this, this, (uint) OChartPropertyChanged.REPAINTOBJECTS, "");
				}
			}
		}

		/// <summary>
		/// LegendBox alignment between Segments.
		/// </summary>
		[Description("LegendBox alignment between Segments.")]
		public AlignmentInSegmentGap AlignmentInSegmentGap
		{
			get { return this.m_alignmentInSegmentGap; }
			set 
			{
				if (value != this.m_alignmentInSegmentGap)
				{
					this.m_alignmentInSegmentGap = value;
					this.ExecPropertyChanged(this, this, (uint) OChartPropertyChanged.IMMEDIATECHANGE, "");
				}
			}
		}

		/// <summary>
		/// LegendBox vertical alignment.
		/// </summary>
		[Description("LegendBox vertical alignment.")]
		public AlignmentInVerticalMargin AlignmentInVerticalMargin
		{
			get { return this.m_alignmentInVerticalMargin; }
			set {
				if (value != this.m_alignmentInVerticalMargin)
				{
					this.m_alignmentInVerticalMargin = value;
					this.ExecPropertyChanged(this, this, (uint) OChartPropertyChanged.IMMEDIATECHANGE, "");
				}
			}
		}

		#endregion

		#region Constructor and init

		/// <summary>
		/// Constructor.
		/// </summary>
		public LegendBoxXY()
			: this (null)
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public LegendBoxXY(IChartNode owner)
			: base(owner)
		{
			// CreateObject sets up fonts, intensity scales, visibility, default position and
			// category color, so both constructors leave the box in the same state.
			this.CreateObject();
		}

		private void CreateObject()
		{
			// Fonts come before the color and position defaults; the color is then read back from
			// natnl.
			this.CreateLegendBoxXYObject();
			this.CreateIntensityScaleLegendBox();

			m_bVisible = true;
			this.m_position = LegendBoxPosition.BottomRight;

			m_colorCategoryUI = this.natnl.ToColor();
		}

		private void CreateLegendBoxXYObject()
		{
			this.m_fontCategory = DefaultFonts.Create(FontUsage.LegendBoxXYCategory);

			if (this.m_fontCategoryRef != null)
			{
				this.m_fontCategoryRef.Dispose();
			}

			// The WinForms Font is made from the new shared font, so the two describe the same
			// font; the old Font is disposed first.
			this.m_fontCategoryRef = m_fontCategory
				.ToFont(this);
		}

		private void CreateIntensityScaleLegendBox()
		{
			this.m_legendBoxIntensityScale = new LegendBoxSurfaces(this);
		}

		protected override void CreateOffset()
		{
			base.CreateOffset();
		}

		#endregion

		#region Protected interface

		internal override bool IsPositionUpperSideOfView()
		{
			// Only the three Top positions count. Graph-relative positions such as GraphTopLeft
			// return false here.
			return m_position == LegendBoxPosition.TopCenter
				|| m_position == LegendBoxPosition.TopLeft
				|| m_position == LegendBoxPosition.TopRight;
		}

		internal override bool IsPositionBottomSideOfView()
		{
			return m_position == LegendBoxPosition.BottomCenter
				|| m_position == LegendBoxPosition.BottomLeft
				|| m_position == LegendBoxPosition.BottomRight;
		}

		/// <summary>
		/// Tells whether LegendBox shows Series or their categories.
		/// </summary>
		internal override bool LegendBoxCategorizationIsShown()
		{
			return this.m_enumCategorization != LegendBoxCategorization.None;
		}

		internal override LegendBoxSurfaces GetLegendBoxIntensityScales()
		{
			return this.m_legendBoxIntensityScale;
		}

		internal void SetPositionRelativeToGraph(int iAxesLayoutInfo)
		{
			ViewXY viewXY = this.m_Parent as ViewXY;

			// An invisible box, or one whose parent is not a ViewXY, keeps whatever position it
			// already has.
			if (!m_bVisible || viewXY == null)
			{
				return;
			}

			int pixelLeft = viewXY.m_iMarginLeft;

			//only overwrite enumerated positions
			if (!m_bDraggedByUser && 9 <= (int) m_position && (int) m_position <= 16)
			{
				GraphSegmentInfo graphSegmentInfo = viewXY.natqy;
				bool marginAutoSizeIsOn = viewXY.m_bAutoSizeMargins;
				int segmentIndex = this.m_iSegmentIndex;
				YAxesLayout yAxesLayout = viewXY.m_axisLayout.m_YAxesLayout;

				// Layered axes share one segment, so segment 0 is used. In Stacked and Segmented
				// layout a negative index or one beyond the last Y axis or segment also falls back
				// to 0, which keeps the SegmentTops and SegmentBottoms lookups below in range.
				if (yAxesLayout == YAxesLayout.Layered || segmentIndex < 0 || (yAxesLayout == YAxesLayout.Stacked && viewXY.m_listYAxes.Count - 1 < segmentIndex)
					|| (yAxesLayout == YAxesLayout.Segmented && viewXY.m_axisLayout.m_listYAxisSegments.Count - 1 < segmentIndex))
				{
					segmentIndex = 0;
				}

				switch (m_position)
				{
					case LegendBoxPosition.GraphTopLeft:
					{
						// pixelLeft was read from m_iMarginLeft, so the box starts one pixel
						// inside the left margin.
						m_actualPosition.xPixels = pixelLeft + 1;

						//make sure that legendbox is within margins
						if (m_actualPosition.xPixels < viewXY.m_iMarginLeft + 1)
						{
							m_actualPosition.xPixels = viewXY.m_iMarginLeft + 1;
						}

						PositionAboveSegment(this, viewXY, graphSegmentInfo, marginAutoSizeIsOn, segmentIndex, yAxesLayout);
						break;
					}
					case LegendBoxPosition.GraphTopCenter:
					{
						// Centers the box on the graph rectangle. xPixelsUsed/2 is integer
						// division before the float sum: X 50, Width 400 and width used 121 give
						// 50 + 200 - 60 = 190.
						m_actualPosition.xPixels = (int) (viewXY.natrb.X + viewXY.natrb.Width / 2f - m_actualPosition.xPixelsUsed / 2);

						PositionAboveSegment(this, viewXY, graphSegmentInfo, marginAutoSizeIsOn, segmentIndex, yAxesLayout);
						break;
					}
					case LegendBoxPosition.GraphTopRight:
					{
						// Aligns the box's right edge with the graph rectangle's right edge.
						m_actualPosition.xPixels = (int) (viewXY.natrb.Right - m_actualPosition.xPixelsUsed);

						PositionAboveSegment(this, viewXY, graphSegmentInfo, marginAutoSizeIsOn, segmentIndex, yAxesLayout);
						break;
					}
					case LegendBoxPosition.GraphLeftMarginCenter:
					{
						// Sits at the left edge with the box centered on the segment: top 100,
						// bottom 300 and height used 40 give y = 200 - 20 = 180.
						m_actualPosition.xPixels = 0;
						m_actualPosition.yPixels = (int) ((graphSegmentInfo.SegmentTops[segmentIndex] + graphSegmentInfo.SegmentBottoms[segmentIndex]) / 2f - m_actualPosition.yPixelsUsed / 2);
						break;
					}
					case LegendBoxPosition.GraphRightMarginCenter:
					{
						// Right edge is placed at lmtct, with the same vertical centering on the
						// segment as the left-margin case.
						m_actualPosition.xPixels = viewXY.m_Chart.lmtct - m_actualPosition.xPixelsUsed;
						m_actualPosition.yPixels = (int) ((graphSegmentInfo.SegmentTops[segmentIndex] + graphSegmentInfo.SegmentBottoms[segmentIndex]) / 2f - m_actualPosition.yPixelsUsed / 2);
						break;
					}
					case LegendBoxPosition.GraphBottomLeft:
					{
						m_actualPosition.xPixels = pixelLeft + 1;

						//make sure that legendbox is within margins
						if (m_actualPosition.xPixels < viewXY.m_iMarginLeft + 1)
						{
							m_actualPosition.xPixels = viewXY.m_iMarginLeft + 1;
						}

						PositionBelowSegment(this, viewXY, graphSegmentInfo, marginAutoSizeIsOn, segmentIndex, yAxesLayout);
						break;
					}
					case LegendBoxPosition.GraphBottomCenter:
					{
						m_actualPosition.xPixels = (int) (viewXY.natrb.X + viewXY.natrb.Width / 2f - m_actualPosition.xPixelsUsed / 2);

						PositionBelowSegment(this, viewXY, graphSegmentInfo, marginAutoSizeIsOn, segmentIndex, yAxesLayout);
						break;
					}
					case LegendBoxPosition.GraphBottomRight:
					{
						m_actualPosition.xPixels = (int) (viewXY.natrb.Right - m_actualPosition.xPixelsUsed);

						PositionBelowSegment(this, viewXY, graphSegmentInfo, marginAutoSizeIsOn, segmentIndex, yAxesLayout);
						break;
					}
				}

				// Copies the computed x and y through m_actualPositionStored, which addresses
				// natnk as well.
				m_actualPositionStored.xPixels = m_actualPosition.xPixels;
				m_actualPositionStored.yPixels = m_actualPosition.yPixels;
			}
		}

		private void PositionAboveSegment(LegendBoxXY passLegendBox, ViewXY passViewXY, GraphSegmentInfo passGraphSegmentInfo, bool passMarginAutoSizeIsOn, int passSegmentIndex, YAxesLayout passYAxesLayout)
		{
			// When lmtfo is set the gap is used as stored; otherwise it is converted with DipToPx
			// and halved, so a gap of 20 at a 1:1 scale gives 10.
			int segmentGap = passViewXY.m_Chart.lmtfo ? passViewXY.m_axisLayout.m_iSegmentsGap : (int) DpiHelper.DipToPx( passViewXY.m_axisLayout.m_iSegmentsGap, true ) / 2;

			passLegendBox.m_actualPosition.yPixels = (int) passGraphSegmentInfo.SegmentTops[passSegmentIndex];

			if (passMarginAutoSizeIsOn) //if autoResize is on
			{
				// With auto-size margins the box goes above the segment top with a gap between:
				// top 200, box height 30 and gap 10 give y = 160.
				passLegendBox.m_actualPosition.yPixels -= passLegendBox.m_actualPosition.yPixelsUsed + segmentGap;

				if (passYAxesLayout == YAxesLayout.Layered || passSegmentIndex == 0)
				{
					// For Layered axes or the first segment the gap is added back, so the box
					// touches the top: 170 in the example above.
					passLegendBox.m_actualPosition.yPixels += segmentGap;
				}
			}
			else if (passSegmentIndex == 0)
			{
				// Without auto-size, the first segment's box moves one pixel down into the graph;
				// other segments keep y at the segment top.
				passLegendBox.m_actualPosition.yPixels++;
			}

			// This test uses the stored m_iSegmentIndex, not the index clamped by the caller. Near
			// alignment therefore moves the box down by one gap whenever the stored index is above
			// 0, even if it fell back to segment 0.
			if (passLegendBox.m_alignmentInSegmentGap == AlignmentInSegmentGap.Near
				&& passYAxesLayout != YAxesLayout.Layered
				&& 0 < passLegendBox.m_iSegmentIndex)
			{
				passLegendBox.m_actualPosition.yPixels += segmentGap;
			}
		}

		private void PositionBelowSegment(LegendBoxXY passLegendBox, ViewXY passViewXY, GraphSegmentInfo passGraphSegmentInfo, bool passMarginAutoSizeIsOn, int passSegmentIndex, YAxesLayout passYAxesLayout)
		{
			// Starts at the segment bottom; the branches below decide whether the box ends one gap
			// lower or stays at the bottom.
			passLegendBox.m_actualPosition.yPixels = (int) passGraphSegmentInfo.SegmentBottoms[passSegmentIndex];

			if (passMarginAutoSizeIsOn) //if autoResize is on
			{
				int segmentGap = passViewXY.m_Chart.lmtfo ? passViewXY.m_axisLayout.m_iSegmentsGap : (int) DpiHelper.DipToPx( passViewXY.m_axisLayout.m_iSegmentsGap, true ) / 2;
				// Only a non-Layered box that is neither Near-aligned nor on the last segment
				// keeps this shift: bottom 300 and gap 10 give 310. Each other auto-size case
				// subtracts the gap again and ends at 300.
				passLegendBox.m_actualPosition.yPixels += segmentGap;

				if (passYAxesLayout != YAxesLayout.Layered)
				{
					if (passLegendBox.m_alignmentInSegmentGap == AlignmentInSegmentGap.Near)
					{
						passLegendBox.m_actualPosition.yPixels -= segmentGap;
					}
						//if legendBox belongs to last segment && segment layout is Stacked/Segmented
					else if ((passYAxesLayout == YAxesLayout.Segmented && passLegendBox.m_iSegmentIndex == passViewXY.m_axisLayout.m_listYAxisSegments.Count - 1)
						|| (passYAxesLayout == YAxesLayout.Stacked && passLegendBox.m_iSegmentIndex == passViewXY.m_listYAxes.Count - 1))
					{
						passLegendBox.m_actualPosition.yPixels -= segmentGap;
					}
				}
				else
				{
					passLegendBox.m_actualPosition.yPixels -= segmentGap;
				}
			}
			else
			{
				// Without auto-size the box sits inside the graph with its bottom on the segment
				// bottom: bottom 300 and height 40 give 260.
				passLegendBox.m_actualPosition.yPixels -= passLegendBox.m_iHeight;

				// This compares with the Y axis count for both Stacked and Segmented layouts and
				// moves the box up one more pixel.
				if (passYAxesLayout != YAxesLayout.Layered && passSegmentIndex == passViewXY.m_listYAxes.Count - 1)
				{
					passLegendBox.m_actualPosition.yPixels--;
				}
			}
		}

		public override string ToString()
		{
			// Always returns an empty string, not a type name or a description.
			return "";
		}

		#endregion

		#region Destructor and disposal

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				#region Dispose managed members

				// Owned objects are disposed only on an explicit dispose. The references below are
				// cleared in both cases, and the base class is called last.
				if (this.m_fontCategoryRef != null)
				{
					this.m_fontCategoryRef.Dispose();
				}

				if (this.m_legendBoxIntensityScale != null)
				{
					this.m_legendBoxIntensityScale.Dispose();
				}

				#endregion
			}

			#region Release reference to managed members

			this.m_fontCategoryRef = null;
			this.m_fontCategory = null;
			this.m_legendBoxIntensityScale = null;

			#endregion

			#region call base class disposing

			base.Dispose(disposing);

			#endregion
		}

		#endregion

		#region Interface to DXProcessing

		private void SetIntensityScaleLegendBox(LegendBoxSurfaces value)
		{
			// The old scales are disposed only when a different object replaces them, so
			// reassigning the current object keeps it alive.
			if (this.m_legendBoxIntensityScale != null && this.m_legendBoxIntensityScale != value)
			{
				this.m_legendBoxIntensityScale.Dispose();
			}

			this.m_legendBoxIntensityScale = value;

			if (this.m_legendBoxIntensityScale != null)
			{
				// Reparenting makes the adopted scales belong to this box, like the ones
				// CreateIntensityScaleLegendBox builds.
				this.m_legendBoxIntensityScale.ChangeParentChartNode(this);
			}
			else if (this.m_bCreatedFromAPSX)
			{
				this.CreateIntensityScaleLegendBox();
			}
		}

		internal override void PerformMemoryRelease(ChartNode chartNode)
		{
			ViewXY viewXY = this.m_Parent as ViewXY;

			//if RemoveLegendBox is called after RemoveLegendBoxXY
			if (this.m_bDisposeCompleted && viewXY != null && viewXY.m_listLegendBoxes != null)
			{
				viewXY.m_listLegendBoxes.Remove((LegendBoxXY) chartNode);
			}
		}

		internal override void InvokeSeriesTitleEvent(bool passMouseOverOn, UserInteractiveObject passUserInteractiveObject)
		{
			// An object that is not a SeriesBaseXY gives a null Series in the event arguments.
			SeriesBaseXY passSeriesBaseXY = passUserInteractiveObject as SeriesBaseXY;

			// Raises only the event that matches the direction, and only when it has subscribers,
			// with a new argument object each time.
			if (passMouseOverOn)
			{
				if (this.SeriesTitleMouseMoveOverOn != null)
				{
					SeriesTitleDeviceMovedEventArgs sendingEvent = new SeriesTitleDeviceMovedEventArgs();
					sendingEvent.Series = passSeriesBaseXY;

					this.SeriesTitleMouseMoveOverOn(this, sendingEvent);
				}
			}
			else
			{
				if (this.SeriesTitleMouseMoveOverOff != null)
				{
					SeriesTitleDeviceMovedEventArgs sendingEvent = new SeriesTitleDeviceMovedEventArgs();
					sendingEvent.Series = passSeriesBaseXY;

					this.SeriesTitleMouseMoveOverOff(this, sendingEvent);
				}
			}
		}

		internal override void wugeu(LegendBoxPosition value)
		{
			// Adds nothing to the base behavior.
			base.wugeu(value);
		}

		#region Serialization

		#region Deserialization
		[OnDeserialized]
		private void EvaluateFromPatchValue(StreamingContext context)
		{
			// Runs after the fields are restored. It rebuilds natnl from the serialized UI color
			// and the NonSerialized engine font from the serialized Font.
			this.natnl = m_colorCategoryUI.ColorToRD();
			this.m_fontCategory = this.m_fontCategoryRef.ToFontInfo();
		}
		#endregion Deserialization
		#endregion Serialization

		#endregion Interface to DXProcessing
	}
}
