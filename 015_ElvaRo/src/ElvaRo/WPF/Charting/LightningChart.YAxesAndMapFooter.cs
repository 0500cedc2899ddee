/*
 * Computes the left and right margins of an XY view from the measured label widths of its Y axes
 * and stores each axis's screen X position, then corrects axis ranges for a fixed aspect ratio,
 * draws tiled map backgrounds and draws the map attribution footer with its links.
 * ArrangeAxesToTheirPlaces measures every axis and lays the axes out from their percent positions
 * or by auto placement: stacked, layered, or in per-segment columns through
 * GetListOfSegmentIndices and AutoPlacementYAxisSideSetting. It then widens the margins to fit X
 * axis labels, a side title, vertical scroll bars and legend boxes. Its results are shared through
 * fields: rbjfs takes the computed left margin, rbjfq the axis X positions, rbjfo the measured
 * widths and rbjev the segment-to-axis map. DrawMapFooter fills m_listMapPoweredLinks, which
 * footerLinkAnnotation_onUserInteraction later opens through TryStartUrlBrowser, so clicks follow
 * the last drawn footer.
 */
using System;
using System.Collections.Generic;

namespace ElvaRo.WPF.Charting
{
	public sealed partial class LightningChart : System.Windows.Controls.ContentControl
	{
		/// <summary>
		/// Arranges the Y axes beside the graph and adjusts the side margins.
		/// </summary>
		private void ArrangeAxesToTheirPlaces( ElvaRo.WPF.Charting.Views.ViewXY.AxisLayout viewXYAutoplacementSettings, bool addMargins, ref int iMarginLeftToAdjust, ref int iMarginRightToAdjust, bool forceFit, bool initIntersect )
		{
			// rbjfs collects the left margin candidate and fMarginAdjust the right one; both start
			// at zero so the auto-placement branches can only raise them through their max-style
			// checks.
			this.rbjfs = 0f;
			float fMarginAdjust = 0f;
			double gL = 0.0;
			double gR = 0.0;
			// The incoming margins are kept so that, when addMargins is set, the final margins
			// never end below what the caller passed in.
			int iOriginalMarginLeft = iMarginLeftToAdjust;
			int iOriginalMarginRight = iMarginRightToAdjust;
			// rbjev maps a segment index to axis indices; it is cleared here and rebuilt by
			// GetListOfSegmentIndices only on the segmented path.
			this.rbjev.Clear();
// Store each axis's positioning settings before the placement overwrites its alignments
			foreach( ElvaRo.WPF.Charting.Axes.AxisY axY in this.rbjfn )
			{
				axY.StorePositioningSettings();
			}
// Get axis auto placement settings
			bool bApplyUnitsX = false;
			YAxisAutoPlacement yaap = YAxisAutoPlacement.Off;
			YAxesLayout ax_layout = YAxesLayout.Layered;
			if( viewXYAutoplacementSettings != null )
			{
				bApplyUnitsX = ( viewXYAutoplacementSettings.m_YAxesLayout == YAxesLayout.Segmented && viewXYAutoplacementSettings.m_listYAxisSegments != null && 0 < viewXYAutoplacementSettings.m_listYAxisSegments.Count );
				yaap = viewXYAutoplacementSettings.m_YAxisAutoPlacement;
				ax_layout = viewXYAutoplacementSettings.m_YAxesLayout;
			}
			this.rbjfr = true;
			// Three parallel lists: the fraction of the label width lying left of the axis line,
			// the total label width, and the axis position as a 0..1 fraction of the graph width.
			// Entries 0 and 1 are zero-width sentinels for the graph's left and right edges, so
			// axis i lives at list index i + 2 everywhere below.
			List<double> rgbSmenaSidana = new List<double>();
			List<double> rgbSize = new List<double>();
			List<double> fAxisXPosToChart = new List<double>();
			rgbSmenaSidana.Add( 0.0 );
			rgbSize.Add( 0.0 );
			fAxisXPosToChart.Add( 0.0 );
			rgbSmenaSidana.Add( 1.0 );
			rgbSize.Add( 0.0 );
			fAxisXPosToChart.Add( 1.0 );
// Reserve room for the legend boxes in auto-spaced mode
			if( this.m_viewXY.m_bAutoSpaceLegendBoxes )
			{
				if( (iMarginLeftToAdjust < (int) this.rbjct.m_llMaxLeftLegendBoxWidth ) )
				{
					iMarginLeftToAdjust = unchecked( (int) this.rbjct.m_llMaxLeftLegendBoxWidth );
				} 
				if( (iMarginRightToAdjust < (int) this.rbjct.m_llMaxRightLegendBoxWidth ) )
				{
					iMarginRightToAdjust = unchecked( (int) this.rbjct.m_llMaxRightLegendBoxWidth );
				} 
			} 
// Collect label widths and positions of the axes
			this.rbjfo.Clear();
			foreach( ElvaRo.WPF.Charting.Axes.AxisY axY in this.rbjfn )
			{
				double fAxisXPosition = 0.0;
				// CalculateAxisWidth returns the label width and outputs the fraction of that
				// width left of the axis line; rbjfo keeps the measured width before any force-fit
				// substitution below.
				float fLabelWidth = axY.CalculateAxisWidth( viewXYAutoplacementSettings, this.rbjbe, out fAxisXPosition );
				this.rbjfo.Add( fLabelWidth );
				// With manual placement and forceFit, a too narrow axis is widened to its minimum
				// and its labels pushed fully outward: an axis beyond 50% gets fraction 0 (all to
				// the right), any other gets 1 (all to the left).
				if( ( ( yaap == YAxisAutoPlacement.Off ) && forceFit ) && ( fLabelWidth < axY.m_fLabelWidthMinimum ) )
				{
					fAxisXPosition = ( 50.0 < axY.m_dPositionInPercents ? 0 : 1 );
					fLabelWidth = axY.m_fLabelWidthMinimum;
				}
// Store these in lists for later processing
				rgbSmenaSidana.Add( fAxisXPosition );
				rgbSize.Add( fLabelWidth );
				// Dividing by 100 turns 0% and 100% into the exact 0 and 1 that the edge checks
				// further down compare against.
				fAxisXPosToChart.Add( axY.m_dPositionInPercents / 100.0 );
			} 
			if( yaap == YAxisAutoPlacement.Off )
			{
				// Manual placement: find the entries whose labels stick out farthest on each side,
				// then solve for the graph width k that lets them fit inside rbixd.
				double iwMax = this.rbixd;
				double fLeft = double.MaxValue;
				int iLeft = -1;
				int iRight = -1;
				double fRight = double.MinValue;
// Locate the outermost label edges
				for( int i = 0; i < rgbSmenaSidana.Count * 2; i++ )
				{
					int iEntry = i / 2;
					bool bLeft = ( ( i % 2 ) == 0 );
					double fSmena = fAxisXPosToChart[iEntry];
					double iAxWidth = rgbSize[iEntry];
					double fPsL = rgbSmenaSidana[iEntry];
					double fPmL = -1;
					if( !bLeft )
					{
						fPsL = 1.0 - fPsL;
						fPmL = 1.0;
					} 
// current pos on the axis
					double iCalPos = ( iwMax * fSmena ) + ( fPsL * iAxWidth * fPmL );
					if( bLeft )
					{
						if( System.Math.Min( iCalPos, 0.0 ) < fLeft )
						{
							fLeft = iCalPos;
							iLeft = iEntry;
						} 
					}
					else
						if( System.Math.Max( iCalPos, 0.0 ) > fRight )
						{
							fRight = iCalPos;
							iRight = iEntry;
						} 
				} 
// Calculate the necesarry shift
				double k = iwMax - ( rgbSmenaSidana[iLeft] * rgbSize[iLeft] ) - ( ( 1.0 - rgbSmenaSidana[iRight] ) * rgbSize[iRight] );
				k /= ( 0 - fAxisXPosToChart[iLeft] ) + fAxisXPosToChart[iRight];
// Calculate required margins
				gL = ( - fAxisXPosToChart[iLeft] * k ) + ( rgbSmenaSidana[iLeft] * rgbSize[iLeft] );
				// gR is derived only when the left margin came out zero or negative; otherwise it
				// stays 0.
				if( gL <= 0.0 )
				{
					gR = iwMax - k;
				} 
				this.rbjfs = unchecked( (float) gL );
				fMarginAdjust = unchecked( (float) gR );
			} 
// Get Y position map
			if( ( this.rbjfq == null ) || ( this.rbjfq.Length != this.rbjfp ) )
			{
				this.rbjfq = new float[this.rbjfp];
			} 
			// Per axis, the distance of its axis line outward from the graph edge; it stays 0 for
			// manual placement and for stacked layouts.
			double[] doubleAxisOffsets = new double[this.rbjfn.Count];
			if( bApplyUnitsX )
			{
				// Segmented layout: the nth left (or right) axis of every segment shares column n.
				// Outer widths hold the label part away from the graph and inner widths the part
				// toward it, each the maximum over all segments.
				double[] leftOuterWidths = new double[this.rbjfn.Count];
				double[] leftInnerWidths = new double[this.rbjfn.Count];
				double[] rightOuterWidths = new double[this.rbjfn.Count];
				double[] rightInnerWidths = new double[this.rbjfn.Count];
				double[] rightAxisPositions = new double[this.rbjfn.Count];
				double[] leftAxisPositions = new double[this.rbjfn.Count];
				Dictionary<int, List<int>>.KeyCollection keysSegmentIndices = null;
				// The call also applies the side settings to every axis and fills rbjev; the key
				// collection handed back is the dictionary's live key view.
				this.GetListOfSegmentIndices( ax_layout, viewXYAutoplacementSettings, ref keysSegmentIndices );
				foreach( int iEntryIndex in keysSegmentIndices )
				{
					if( yaap != YAxisAutoPlacement.Off )
					{
						List<int> iList;
						this.rbjev.TryGetValue( iEntryIndex, out iList );
						double dNegativeValues = 0;
						double dPositiveValues = 0;
						int iNegCount = 0;
						int iPosCount = 0;
						foreach( int iEntry in iList )
						{
							// Adding 2 skips the two edge sentinels. Axes below 40% of the width
							// count as left-side and all others as right-side; iNegCount and
							// iPosCount number the axes per side within this segment.
							int iMapIndex = iEntry + 2;
							dNegativeValues = rgbSize[iMapIndex] * rgbSmenaSidana[iMapIndex];
							dPositiveValues = rgbSize[iMapIndex] - dNegativeValues;
							if( fAxisXPosToChart[iMapIndex] < 0.40 )
							{
// Left side.
								if( dNegativeValues > leftOuterWidths[iNegCount] )
								{
									leftOuterWidths[iNegCount] = dNegativeValues;
								}

								if( dPositiveValues > leftInnerWidths[iNegCount] )
								{
									leftInnerWidths[iNegCount] = dPositiveValues;
								}

								++iNegCount;
							}
							else
							{
// Right side.
								if( dNegativeValues > rightInnerWidths[iPosCount] )
								{
									rightInnerWidths[iPosCount] = dNegativeValues;
								}

								if( dPositiveValues > rightOuterWidths[iPosCount] )
								{
									rightOuterWidths[iPosCount] = dPositiveValues;
								}

								++iPosCount;
							}
						}
					}
				}
// Calculate margin positions
				double dPosLeftOffset = gL;
				double dPosRightOffset = gR;
				if( yaap != YAxisAutoPlacement.Off )
				{
					int iPosLeftIndex = 0;
					int iPosRightIndex = 0;
					// Columns stack outward: a column's axis line sits at the running offset plus
					// its inner width, then the offset grows by its outer width. The inner width
					// is skipped while the offset is still 0, so column 0 sits on the graph edge.
					// Example: outer 30 for column 0, inner 5 and outer 25 for column 1 give
					// positions 0 and 35 and a margin of 60.
					for( int i = 0; i < rightInnerWidths.Length; i++ )
					{
						leftAxisPositions[iPosLeftIndex] =
							( dPosLeftOffset + ( dPosLeftOffset == 0 ? 0 : leftInnerWidths[i] ) );
						dPosLeftOffset = leftAxisPositions[iPosLeftIndex++]
								+ leftOuterWidths[i];

						rightAxisPositions[iPosRightIndex] =
							( dPosRightOffset + ( dPosRightOffset == 0 ? 0 : rightInnerWidths[i] ) );
						dPosRightOffset = rightAxisPositions[iPosRightIndex++]
								+ rightOuterWidths[i];
					}

					// After all columns, the running offsets are the full left and right margins.
					gL = dPosLeftOffset;
					gR = dPosRightOffset;
					this.rbjfs = unchecked( (float) gL );
					fMarginAdjust = unchecked( (float) gR );
// Calculate margins
					foreach( int iIY in keysSegmentIndices )
					{
						List<int> list;
						this.rbjev.TryGetValue( iIY, out list );
						// The counters restart for each segment so its nth axis per side picks
						// column n.
						iPosLeftIndex = iPosRightIndex = 0;

						foreach( int iEntryIndex3 in list )
						{
							doubleAxisOffsets[iEntryIndex3] = fAxisXPosToChart[iEntryIndex3 + 2] < 0.40
									? leftAxisPositions[iPosLeftIndex++]
									: rightAxisPositions[iPosRightIndex++];

							ElvaRo.WPF.Charting.Axes.AxisY yAxis = this.rbjfn[iEntryIndex3];

							// Force fit applies only to axes exactly on an edge (0 or 1): the
							// margin must reach the axis offset plus its minimum label width.
							if( fAxisXPosToChart[iEntryIndex3 + 2] == 0 )
							{
								if( forceFit && ( this.rbjfs < ( (float) doubleAxisOffsets[iEntryIndex3] ) + yAxis.m_fLabelWidthMinimum ) )
								{
									this.rbjfs = ( (float) doubleAxisOffsets[iEntryIndex3] ) + yAxis.m_fLabelWidthMinimum;
								} 
							}
							if( fAxisXPosToChart[iEntryIndex3 + 2] == 1 )
							{
								if( forceFit && ( fMarginAdjust < (float) doubleAxisOffsets[iEntryIndex3] + yAxis.m_fLabelWidthMinimum ) )
								{
									fMarginAdjust = (float) doubleAxisOffsets[iEntryIndex3] + yAxis.m_fLabelWidthMinimum;
								}
							} 
						} 
					} 

				} 
			} 
			else
			{
				if( yaap != YAxisAutoPlacement.Off )
				{
					// Non-segmented auto placement: gLTemp and gR accumulate the outward label
					// extent on each side, and gR is reset here, replacing any value from the
					// manual path.
					double gLTemp = gR = 0.0;
// Standard margin calculation.
					for( int iEntry = 2; iEntry < rgbSmenaSidana.Count; iEntry++ )
					{
						ElvaRo.WPF.Charting.Axes.AxisY yAxis = this.rbjfn[iEntry - 2];
						// Stacked: all axes on a side share the edge line, so each margin is the
						// largest outward part, the left fraction for axes at pos 0 and the
						// remainder for axes at pos 1; doubleAxisOffsets stay 0.
						if( ax_layout == YAxesLayout.Stacked )
						{
							gLTemp = System.Math.Max( gLTemp, ( 1.0 - fAxisXPosToChart[iEntry] ) * rgbSize[iEntry] * rgbSmenaSidana[iEntry] );
							gR = System.Math.Max( gR, fAxisXPosToChart[iEntry] * rgbSize[iEntry] * ( 1.0 - rgbSmenaSidana[iEntry] ) );
						} 
						else
						{
							// Layered: each axis is placed just beyond what is already accumulated
							// on its side. For a left axis (pos 0) the offset is gLTemp plus its
							// inner part, except the first, which sits on the edge. Example: two
							// left axes of width 40 and 30, both with fraction 1, get offsets 0
							// and 40 and a left extent of 70.
							doubleAxisOffsets[iEntry - 2] = gLTemp * ( 1.0 - fAxisXPosToChart[iEntry] ) + gR * fAxisXPosToChart[iEntry]
									+ ( gR == 0 ? 0 : ( rgbSize[iEntry] * rgbSmenaSidana[iEntry] * fAxisXPosToChart[iEntry] ) )
									+ ( gLTemp == 0 ? 0 : ( rgbSize[iEntry] * ( 1.0 - rgbSmenaSidana[iEntry] ) * ( 1.0 - fAxisXPosToChart[iEntry] ) ) );
							// The first axis on a side adds only its outward fraction; later ones
							// add their full width.
							gLTemp = gLTemp + ( ( 1.0 - fAxisXPosToChart[iEntry] ) * rgbSize[iEntry] * ( gLTemp == 0 ? rgbSmenaSidana[iEntry] : 1 ) );
							gR = gR + ( fAxisXPosToChart[iEntry] * rgbSize[iEntry] * ( gR == 0 ? 1 - rgbSmenaSidana[iEntry] : 1 ) );
						} 

						// Margins grow only from axes exactly at 0 or 1; axes at other positions
						// are laid out but do not widen a margin.
						if( fAxisXPosToChart[iEntry] == 0 )
						{
							if( (float) this.rbjfs < ( (float) gLTemp ) )
							{
								this.rbjfs = ((float) gLTemp) ;
							} 
							if( forceFit )
							{
								if( (float) this.rbjfs < ( (float) doubleAxisOffsets[iEntry - 2] ) + yAxis.m_fLabelWidthMinimum )
								{
									this.rbjfs = ( (float) doubleAxisOffsets[iEntry - 2] ) + yAxis.m_fLabelWidthMinimum;
								} 
							} 
						} 


						if( fAxisXPosToChart[iEntry] == 1 )
						{
							if( (float) fMarginAdjust < (float) gR )
							{
								fMarginAdjust = (float) gR;
							} 
							if( forceFit )
							{
								if( (float) fMarginAdjust < (float) doubleAxisOffsets[iEntry - 2] + yAxis.m_fLabelWidthMinimum )
								{
									fMarginAdjust = (float) doubleAxisOffsets[iEntry - 2] + yAxis.m_fLabelWidthMinimum;
								} 
							} 
						} 
					} 
				} 
			} 
			// Auto margins: each computed margin is compared with the estimate from the X axis
			// labels and the larger one wins, truncated to int; title, scroll bars and legend
			// boxes are then added on top.
			if( ( viewXYAutoplacementSettings != null ) && addMargins )
			{
				float fMarginLeft = this.rbjfs;
				int iMarginLeftTemp = 0;
				int iMarginRightTemp = 0;
				// Half the edge X axis label widths set a floor for both margins.
				this.EstimateXAxisSideMargins(
									this.rbjfj,
									ref iMarginLeftTemp, ref iMarginRightTemp );
				if( fMarginLeft < ( (float) iMarginLeftTemp )
				)
				{
					iMarginLeftToAdjust = iMarginLeftTemp;
				}
				else
				{
					iMarginLeftToAdjust = unchecked( (int) fMarginLeft );
				} 
				if( fMarginAdjust < ( (float) iMarginRightTemp )
				)
				{
					iMarginRightToAdjust = iMarginRightTemp;
				}
				else
				{
					iMarginRightToAdjust = unchecked( (int) fMarginAdjust );
				} 
// Reserve room for a title aligned to the left or right side
				if( ( addMargins && ( this.m_title != null ) && this.m_title.m_bVisible && ( this.m_title.m_enumAlign == ChartTitleAlignment.LeftCenter ) ) || ( addMargins && ( this.m_title != null ) && this.m_title.m_bVisible && ( this.m_title.m_enumAlign == ChartTitleAlignment.RightCenter ) ) )
				{
					float fTitleSpace = 0.0F;
					// The title size is measured again only when the user has not dragged the title.
					if( ( ( this.m_title != null ) && this.m_title.m_bVisible ) && !this.m_title.m_bDraggedByUser )
					{
						this.m_title.rbnbf = ElvaRo.WPF.Charting.Axes.AxisBase.CalculateSizeOfString( this.m_title.m_strTitleText, this.m_title.m_font, this.m_title.m_dAngle, this.rbjbe ).ToRenderingType();
					} 
					// The width comes from rbnbf, which keeps its last measured size while the
					// title has been dragged.
					fTitleSpace = this.m_title.rbnbf.Width;
// Add to margins
					if( this.m_title.m_enumAlign == ChartTitleAlignment.LeftCenter )
					{
						iMarginLeftToAdjust += unchecked( (int) fTitleSpace );
					}
					else
					{
						iMarginRightToAdjust += unchecked( (int) fTitleSpace );
					} 
				} 
// Take into account verticalscrollbars aligned related to left and right margins
				if( this.m_listVerticalScrollBars != null )
				{
					foreach( VerticalScrollBar verticalScrollBar in this.m_listVerticalScrollBars )
					{
						if( verticalScrollBar.m_alignment == VerticalScrollBarAlignment.LeftToGraph )
						{
							// A scroll bar beside the graph needs its X offset, width and a border
							// on both sides inside the margin; the margin is raised to that and
							// never lowered. Example: offset 4, width 16, border 1 gives 22.
							int ensureMargin = unchecked( (int) ( verticalScrollBar.m_offset.X + (float) verticalScrollBar.m_size.Width
									+ ( verticalScrollBar.m_border.m_dWidth * 2 ) ) );
							if( ensureMargin > iMarginLeftToAdjust )
							{
								iMarginLeftToAdjust = ensureMargin;
							} 
						}
						else
							if( verticalScrollBar.m_alignment == VerticalScrollBarAlignment.RightToGraph )
							{
								int ensureMargin = unchecked( (int) ( verticalScrollBar.m_offset.X + (float) verticalScrollBar.m_size.Width
										+ ( verticalScrollBar.m_border.m_dWidth * 2 ) ) );
								if( ensureMargin > iMarginRightToAdjust )
								{
									iMarginRightToAdjust = ensureMargin;
								} 
							} 
					} 
				} 
				// Here the legend box widths are added on top of the margin, unlike the floor used
				// when margins are not automatic.
				if( this.m_viewXY.m_bAutoSpaceLegendBoxes )
				{
					iMarginLeftToAdjust += unchecked( (int) this.rbjct.m_llMaxLeftLegendBoxWidth );
					iMarginRightToAdjust += unchecked( (int) this.rbjct.m_llMaxRightLegendBoxWidth );
				} 
			}
			else
			{
				// Without settings, or with addMargins off, the view's fixed margins are used,
				// only raised to fit the legend boxes.
				iMarginLeftToAdjust = unchecked( (int) this.m_viewXY.m_margins.Left );
				iMarginRightToAdjust = unchecked( (int) this.m_viewXY.m_margins.Right );
				if( this.m_viewXY.m_bAutoSpaceLegendBoxes )
				{
					if( (iMarginLeftToAdjust < (int) this.rbjct.m_llMaxLeftLegendBoxWidth ) )
					{
						iMarginLeftToAdjust = unchecked( (int) this.rbjct.m_llMaxLeftLegendBoxWidth );
					} 
					if( (iMarginRightToAdjust < (int) this.rbjct.m_llMaxRightLegendBoxWidth ) )
					{
						iMarginRightToAdjust = unchecked( (int) this.rbjct.m_llMaxRightLegendBoxWidth );
					} 
				} 
			} 
			// rwMax2 is where the right margin begins; right-side axes are placed from there
			// outward.
			double rwMax2 = ( this.rbixd - iMarginRightToAdjust );
// The margins are done - update the Y axis positions for this width

			for( int i = 0; i < this.rbjfn.Count; i++ )
			{
				double dist = doubleAxisOffsets[i];
				// Left-side axes (below 40%) sit at the left margin minus their offset, the others
				// at the right margin edge plus their offset. Example: left margin 70 and offset
				// 40 give 30.
				this.rbjfq[i] = unchecked( (float) ( ( fAxisXPosToChart[i + 2] < 0.40 ) ? iMarginLeftToAdjust - dist : rwMax2 + dist ) );
				// The cached top and height are cleared so each axis recomputes them for the new
				// layout.
				this.rbjfn[i].m_bCachedTopAndHeight = false;
			} 
			if( addMargins )
			{
				if( (iMarginLeftToAdjust < iOriginalMarginLeft) )
				{
					iMarginLeftToAdjust = unchecked(iOriginalMarginLeft);
				} 
				if( (iMarginRightToAdjust < iOriginalMarginRight) )
				{
					iMarginRightToAdjust = unchecked(iOriginalMarginRight);
				} 
			} 
		}
		/// <summary>
		/// Marks each axis's label size unmeasured (-1) and measures its labels again.
		/// </summary>
		private void SetAllMajorTickOffsets( bool vertical )
		{
			for( int iAxis = 0; iAxis < this.rbjfp; iAxis++ )
			{
				ElvaRo.WPF.Charting.Axes.AxisY axis = this.rbjfn[iAxis];
				axis.m_fValueLabelMaxSize = -1f; axis.CalculateMaxLabelHeight(vertical);
			} 
		}
		/// <summary>
		/// Assigns each Y axis its side through AutoPlacementYAxisSideSetting. In the Segmented
		/// layout it also rebuilds rbjev when segments exist and returns its keys; in other layouts
		/// iSegmentIndices is left as passed.
		/// </summary>
		private void GetListOfSegmentIndices( YAxesLayout ax_layout,
			ElvaRo.WPF.Charting.Views.ViewXY.AxisLayout viewXYAutoplacementSettings,
			ref Dictionary<int, List<int>>.KeyCollection iSegmentIndices )
		{
			YAxisAutoPlacement yaap = YAxisAutoPlacement.Off;
			bool bApplyUnitsX = false;
			if( viewXYAutoplacementSettings != null )
			{
				yaap = viewXYAutoplacementSettings.m_YAxisAutoPlacement;
				bApplyUnitsX = ( viewXYAutoplacementSettings.m_YAxesLayout == YAxesLayout.Segmented && viewXYAutoplacementSettings.m_listYAxisSegments != null && 0 < viewXYAutoplacementSettings.m_listYAxisSegments.Count );
			} 
			if( ax_layout == YAxesLayout.Segmented )
			{
				if( bApplyUnitsX )
				{
					// Rebuilds the segment map: each key is an axis's m_iSegmentIndex and each
					// list holds axis indices in ascending order, without duplicates.
					this.rbjev.Clear();
					for( int index = 0; index < this.rbjfp; index++ )
					{
						int iSegment = this.rbjfn[index].m_iSegmentIndex;
						if( !this.rbjev.ContainsKey( iSegment ) )
						{
							this.rbjev.Add( iSegment, new List<int>() );
						} 
						if( !this.rbjev[iSegment].Contains( index ) )
						{
							this.rbjev[iSegment].Add( index );
						} 
					}
				} 
				iSegmentIndices = this.rbjev.Keys;
				foreach( int iEntryIndex in iSegmentIndices )
				{
					List<int> list;
					this.rbjev.TryGetValue( iEntryIndex, out list );
					for( int index = 0, count = list.Count; index < count; ++index )
					{
						int index2 = list[index];
						ElvaRo.WPF.Charting.Axes.AxisY axis = this.m_viewXY.m_listYAxes[index2];
						bool isRight;
						// Here index is the axis's position within its segment list, so
						// LeftThenRight and RightThenLeft alternate sides within each segment and
						// start over at every segment.
						switch( yaap )
						{
							case YAxisAutoPlacement.AllRight:
							{
								isRight = true;
								break;
							}
							case YAxisAutoPlacement.LeftThenRight:
							{
								isRight = index % 2 == 1;
								break;
							}
							case YAxisAutoPlacement.RightThenLeft:
							{
								isRight = index % 2 == 0;
								break;
							}
							case YAxisAutoPlacement.Explicit:
							{
								isRight = axis.m_eExplicitAutoPlacementSide == YAxisExplicitAutoPlacementSide.Right;
								break;
							}
							default:
							{
								isRight = false;
								break;
							}
						}
						AutoPlacementYAxisSideSetting(axis, viewXYAutoplacementSettings, isRight);
					} 
				} 
			}
			else
			{
				// Without segments the side follows the axis's index in rbjfn. With placement Off
				// the default gives isRight false, which AutoPlacementYAxisSideSetting does not
				// use for alignment.
				for( int index = 0; index < this.rbjfp; index++ )
				{
					ElvaRo.WPF.Charting.Axes.AxisY axis = this.rbjfn[index];
					bool isRight;
					switch( yaap )
					{
						case YAxisAutoPlacement.AllRight:
						{
							isRight = true;
							break;
						}
						case YAxisAutoPlacement.LeftThenRight:
						{
							isRight = index % 2 == 1;
							break;
						}
						case YAxisAutoPlacement.RightThenLeft:
						{
							isRight = index % 2 == 0;
							break;
						}
						case YAxisAutoPlacement.Explicit:
						{
							isRight = axis.m_eExplicitAutoPlacementSide == YAxisExplicitAutoPlacementSide.Right;
							break;
						}
						default:
						{
							isRight = false;
							break;
						}
					}
					AutoPlacementYAxisSideSetting(axis, viewXYAutoplacementSettings, isRight);
				} 
			}
		}
		/// <summary>
		/// Applies one side to one axis: with auto placement on, it moves the axis and its ticks;
		/// in both cases it can align the axis title and units to the resulting alignment.
		/// </summary>
		static void AutoPlacementYAxisSideSetting(
					ElvaRo.WPF.Charting.Axes.AxisY axis,
					ElvaRo.WPF.Charting.Views.ViewXY.AxisLayout viewXYAutoplacementSettings,
					bool isRight
			)
		{
			Alignment align = Alignment.Center;
			bool bTickSet = ( axis.m_majorTickStyle != null );
			// Auto placement gives right axes Far and left axes Near alignment, applied to the
			// ticks, the percent position and the axis alignment; the cast to AlignmentHorizontal
			// goes by the underlying enum value.
			if( viewXYAutoplacementSettings.m_YAxisAutoPlacement != YAxisAutoPlacement.Off )
			{
				align = isRight ? Alignment.Far : Alignment.Near;

				if( bTickSet )
				{
					axis.m_majorTickStyle.m_enumAlignment = align;
				}

				if( axis.m_minorTickStyle != null )
				{
					axis.m_minorTickStyle.m_enumAlignment = align;
				}

				axis.m_dPositionInPercents = ( 1.0 - ElvaRo.Common.InternalExtensions.InternalExtensions.ToDiv( align ) ) * 100;
				axis.m_enumAlignment = (AlignmentHorizontal) align;
				bTickSet = true;
			}
			else
				if( bTickSet )
				{
					align = axis.m_majorTickStyle.m_enumAlignment;
				} 
			// The title and units alignment follow only when the title auto placement flag is on
			// and an alignment was set or read above.
			if( bTickSet && viewXYAutoplacementSettings.m_bYAxisTitleAutoplacement )
			{
				if( axis.m_title != null )
				{
					axis.m_title.m_enumHorizAlign = ElvaRo.Common.InternalExtensions.InternalExtensions.ToYAxisTitleAlignmentHorizontal( align );
				} 
				if( axis.m_units != null )
				{
					axis.m_units.m_enumHorizAlign = ElvaRo.Common.InternalExtensions.InternalExtensions.ToYAxisTitleAlignmentHorizontal( align );
				} 
			} 
		}
		private static int GetListOfSegmentIndexWithoutREmpty(ElvaRo.WPF.Charting.Views.ViewXY.AxisLayout viewXYAutoplacementSettings, int iYIndex )
		{
// Clamp the requested index to the existing segments
			if( viewXYAutoplacementSettings.m_listYAxisSegments.Count <= iYIndex )
			{
				iYIndex = viewXYAutoplacementSettings.m_listYAxisSegments.Count - 1;
			} 
			if( iYIndex < 0 )
			{
				iYIndex = 0;
			} 
			return iYIndex;
		}
		/// <summary>
		/// Recomputes one of the chosen X and Y axis ranges so that data units keep the configured
		/// width-to-height ratio of the graph area.
		/// </summary>
		private bool UpdateZoomPanAspectRatio()
		{
			// Returns false without changing anything when the aspect ratio is off, not
			// configured, or either axis index is out of range.
			if(
					( this.m_viewXY == null ) || ( this.m_viewXY.m_zoomPanOptions == null ) || ( this.m_viewXY.m_zoomPanOptions.m_aspectRatio == null ) )
			{
				return false;
			} 
			ElvaRo.WPF.Charting.Views.ViewXY.AspectRatioOptions aro = this.m_viewXY.m_zoomPanOptions.m_aspectRatio;
			if( ( aro.m_aspectRatio == ViewAspectRatio.Off ) || ( aro.m_iXAxisIndex < 0 ) || ( ( ( this.m_viewXY.m_listXAxes != null ) ? this.m_viewXY.m_listXAxes.Count : 0 ) <= aro.m_iXAxisIndex ) || ( aro.m_iYAxisIndex < 0 ) || ( ( ( this.m_viewXY.m_listYAxes != null ) ? this.m_viewXY.m_listYAxes.Count : 0 ) <= aro.m_iYAxisIndex ) )
			{
				return false;
			} 
			ElvaRo.WPF.Charting.Axes.AxisX axisX = this.m_viewXY.m_listXAxes[aro.m_iXAxisIndex];
			ElvaRo.WPF.Charting.Axes.AxisY axisY = this.m_viewXY.m_listYAxes[aro.m_iYAxisIndex];
			double distance_Midpoint = ( axisY.m_dMaximum + axisY.m_dMinimum ) / 2.0;
			// The ratio is graph width over graph height in pixels, from rbixd and rbixc minus the
			// margins and 2 more. Manual mode scales it by the configured factor; AutoLatitude
			// passes it through Map.NormalizeByLatitude with the Y midpoint.
			double AspectRatioWOverH = (double) ( this.rbixd - this.m_viewXY.m_iMarginLeft - this.m_viewXY.m_iMarginRight - 2 ) / ( (double) ( this.rbixc - this.m_viewXY.m_iMarginTop - this.m_viewXY.m_iMarginBottom - 2 ) );
			ViewAspectRatio _enum = aro.m_aspectRatio;
			if( ( _enum == ViewAspectRatio.Manual ) )
			{
				AspectRatioWOverH = aro.m_dManualAspectRatioWH * AspectRatioWOverH;
			} 
			else
				if( ( _enum == ViewAspectRatio.AutoLatitude ) )
				{
					AspectRatioWOverH = ElvaRo.WPF.Charting.Maps.Map.NormalizeByLatitude( AspectRatioWOverH, distance_Midpoint );
				} 
			double distance_X = axisX.m_dMaximum - axisX.m_dMinimum;
			double distance_Y = axisY.m_dMaximum - axisY.m_dMinimum;
			double distance_XCenter = ( axisX.m_dMaximum + axisX.m_dMinimum ) / 2.0;
			ElvaRo.WPF.Charting.Maps.Map map = this.m_viewXY.m_map;
			bool bExceptionalCircumstances = false;
			if( map != null )
			{
				if( ( map.m_mapType != ElvaRo.WPF.Charting.Maps.Map.MapType.Off ) && map.m_bApplyMercatorScaleOnFirstDrawAtAnyProjection )
				{
					bExceptionalCircumstances = true;
				} 
			} 
			double newX = distance_X;
			double newY = distance_Y;
			// While panning, dragging the Y axis, or on the map's first-draw flag, a change
			// happens only when a map exists: the flag case keeps both spans and clears the flag,
			// otherwise a ratio below 1 derives the Y span and any other derives the X span.
			if( ( this.m_viewXY.ZoomPanStateInternal == ElvaRo.WPF.Charting.Views.View2D.ZoomPanState.Panning ) || ( ( axisY.m_enumMouseActionState == ElvaRo.WPF.Charting.Axes.AxisXYBase.AxisAction.DraggingAxis ) || bExceptionalCircumstances ) )
			{
				if( map != null )
				{
					if( bExceptionalCircumstances )
					{
						newX = distance_X;
						newY = distance_Y;
						map.m_bApplyMercatorScaleOnFirstDrawAtAnyProjection = false;
					} 
					else
						if( AspectRatioWOverH < 1.0 )
						{
							newY = ( distance_X / AspectRatioWOverH );
						} 
						else
						{
							newX = ( distance_Y * AspectRatioWOverH );
						} 
				} 
			} 
			else
				if( System.Math.Abs( this.rbixi - this.rbixd ) < System.Math.Abs( this.rbixj - this.rbixc ) )
				{
					newY = ( distance_X / AspectRatioWOverH );
				} 
				else
				{
					newX = ( distance_Y * AspectRatioWOverH );
				}
			// The current extents are remembered for the next call's comparison.
			this.rbixi = this.rbixd;
			this.rbixj = this.rbixc;
			// Spans are recentered on their old midpoints; exact equality with the current bounds
			// skips FreeDrawData, the assignment and the event.
			bool no_change = ( ( axisX.m_dMaximum == distance_XCenter + ( newX / 2.0 ) ) && ( axisX.m_dMinimum == distance_XCenter - ( newX / 2.0 ) ) );
			bool no_change2 = ( ( axisY.m_dMaximum == distance_Midpoint + ( newY / 2.0 ) ) && ( axisY.m_dMinimum == distance_Midpoint - ( newY / 2.0 ) ) );
			if( !no_change )
			{
				axisX.FreeDrawData();
				axisX.m_dMaximum = distance_XCenter + ( newX / 2.0 );
				axisX.m_dMinimum = distance_XCenter - ( newX / 2.0 );
			} 
			if( !no_change2 )
			{
				axisY.FreeDrawData();
				axisY.m_dMaximum = distance_Midpoint + ( newY / 2.0 );
				axisY.m_dMinimum = distance_Midpoint - ( newY / 2.0 );
			} 
			// Events are raised only after both axes are updated, and the result is true when
			// either event call set its ref flag.
			bool xA = false;
			if( !no_change )
			{
				axisX.RaiseRangeChangedEvent( ref xA );
			} 
			bool yA = false;
			if( !no_change2 )
			{
				axisY.RaiseRangeChangedEvent( ref yA );
			} 
			return xA | yA;
		}
		/// <summary>
		/// Draws the map's tile layers that belong above or below the vector map, with the sampler,
		/// clip and effect state set up for tiles.
		/// </summary>
		private void DrawBackgroundTiledMaps( bool aboveVectorMap )
		{
			if( ( this.m_viewXY != null ) && ( this.m_viewXY.m_map != null ) && ( this.m_viewXY.m_map.m_listTileLayers != null ) && ( 0 < this.m_viewXY.m_map.m_listTileLayers.Count ) )
			{
				// Wrap is only a default: the original modes are restored only when the renderer
				// could report them.
				ElvaRo.RenderingDefinitions.TextureAddress originalAddressU = ElvaRo.RenderingDefinitions.TextureAddress.Wrap;
				ElvaRo.RenderingDefinitions.TextureAddress originalAddressV = ElvaRo.RenderingDefinitions.TextureAddress.Wrap;
				bool bSetAddressingMode = false;
				if( m_rd.SupportGettingSamplerState() )
				{
					originalAddressU = (ElvaRo.RenderingDefinitions.TextureAddress) m_rd.GetSamplerState( 0, ElvaRo.RenderingDefinitions.SamplerState.AddressU );
					originalAddressV = (ElvaRo.RenderingDefinitions.TextureAddress) m_rd.GetSamplerState( 0, ElvaRo.RenderingDefinitions.SamplerState.AddressV );
					bSetAddressingMode = true;
				} 
				// Addressing is clamped on sampler 0 in both directions while the tiles are drawn.
				m_rd.SetSamplerState( 0, ElvaRo.RenderingDefinitions.SamplerState.AddressU, ElvaRo.RenderingDefinitions.TextureAddress.Clamp );
				m_rd.SetSamplerState( 0, ElvaRo.RenderingDefinitions.SamplerState.AddressV, ElvaRo.RenderingDefinitions.TextureAddress.Clamp );
				m_rd.SetClipRect( this.m_viewXY.rblup );
				m_rd.CurrentEffectSet( m_rd.LoadEffect( ElvaRo.RenderingDefinitions.EffectFlags.BlurEffect, null ) );
				m_rd.CurrentEffectSetTechnique( global::tawgm.rbqwg(75216) );
				// Only visible, licensed layers on the requested side of the vector map are drawn,
				// in list order.
				foreach( ElvaRo.WPF.Charting.Maps.TileLayer tl in this.m_viewXY.m_map.m_listTileLayers )
				{
					if( tl.m_bVisible && ( tl.m_bAboveVectorMap == aboveVectorMap ) && tl.HasLicenseData() )
					{
// Set tileset transparency
						bool bAlpha = ( tl.m_iAlphaLevel < 255 );
						if( bAlpha )
						{
							m_rd.CurrentEffectBegin();
							{
								m_rd.CurrentEffectSetValue( global::tawgm.rbqwg(75206), tl.m_iAlphaLevel / 255.0F );
								m_rd.CurrentEffectCommitChanges();
							} 
							m_rd.CurrentEffectBeginPass( 0 );
						}
// Draw current tileset
						tl.Draw( true );
						if( bAlpha )
						{
							m_rd.CurrentEffectEndPass();
							m_rd.CurrentEffectEnd();
						}
					}
				}
				if( bSetAddressingMode )
				{
					m_rd.SetSamplerState( 0, ElvaRo.RenderingDefinitions.SamplerState.AddressU, originalAddressU );
					m_rd.SetSamplerState( 0, ElvaRo.RenderingDefinitions.SamplerState.AddressV, originalAddressV );
				} 
			}
			return;
		}
		/// <summary>
		/// Builds and draws the tile attribution footer near the lower right of the graph whenever
		/// a visible licensed tile layer of one of the listed types exists.
		/// </summary>
		private void DrawMapFooter( bool bUpdateDrawCall = true )
		{
			// FindRemoteLayerLogoType sets each flag for one tile layer type; here it only matters
			// whether any of them is set.
			bool bHaveLogoTilesInMap2 = false;
			bool bHaveLogoTilesForest2 = false;
			bool bHaveLogoTilesPale2 = false;
			bool bHaveLogoTilesNight2 = false;
			bool bHaveLogoTilesDark2 = false;
			FindRemoteLayerLogoType( ref bHaveLogoTilesInMap2, ref bHaveLogoTilesForest2, ref bHaveLogoTilesPale2, ref bHaveLogoTilesNight2, ref bHaveLogoTilesDark2 );
			System.Drawing.Drawing2D.Matrix matOld = null;
			// For direct rendering (bUpdateDrawCall false) the current GDI transform is saved,
			// from the SVG graphics when exporting to SVG, and restored at the end so the footer
			// leaves it as it found it.
			if( !bUpdateDrawCall )
			{
				if( this.rbjfw.m_destination == global::ElvaRo.Common.InternalEnums.Destination.FileSVG )
				{
					matOld = this.m_rdGDI.m_graphicsSVG.Transform;
				} 
				else
				{
					matOld = this.m_rdGDI.m_graphics.Transform;
				} 
			} 
			if( bHaveLogoTilesInMap2 || bHaveLogoTilesForest2 || bHaveLogoTilesPale2 || bHaveLogoTilesNight2 || bHaveLogoTilesDark2 )
			{
				string sFooter = "";
				// Item1 of the attributions is the footer text, with a built-in string used when
				// none are returned; Item3 holds newline-separated links.
				Tuple<string, string, string> osl = m_viewXY.m_map.GetTileAttributions();
				if( osl == null )
				{
					sFooter = global::tawgm.rbqwg(75210);
				} 
				else
				{
					sFooter = osl.Item1;
				} 
				// The link list is rebuilt on every footer draw, so the click handler opens the
				// links of the last drawn footer.
				this.m_listMapPoweredLinks.Clear();
				if( ( osl != null ) && !string.IsNullOrEmpty( osl.Item3 ) )
				{
					this.m_listMapPoweredLinks.AddRange( osl.Item3.Split( '\n' ) );
				} 
				// The credit annotation is made on the first frame that shows the footer.
				if( this.m_annotationMapPowered == null ) this.m_annotationMapPowered = new Annotations.AnnotationXY( m_viewXY, m_viewXY.m_listXAxes != null && m_viewXY.m_listXAxes.Count > 0 ? m_viewXY.m_listXAxes[0] : null, m_viewXY.m_listYAxes != null && m_viewXY.m_listYAxes.Count > 0 ? m_viewXY.m_listYAxes[0] : null );
				if( this.m_annotationMapPowered != null )
				{
					this.m_annotationMapPowered.SetNewParent( m_viewXY );
					this.m_annotationMapPowered.m_strText = sFooter;
					// The font is rebuilt on every call, so the previous platform font is disposed
					// before its replacement is created.
					if( this.m_annotationMapPowered.m_textStyle.FontInternal != null )
					{
						this.m_annotationMapPowered.m_textStyle.FontInternal.Dispose();
					} 
					this.m_annotationMapPowered.m_textStyle.m_font = global::ElvaRo.WPF.Charting.DefaultFonts.Create( FontUsage.AnnotationMapPowered );
					this.m_annotationMapPowered.m_textStyle.FontInternal = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatFont( this.m_annotationMapPowered.m_textStyle.m_font, null );
					this.m_annotationMapPowered.m_locationCoordSystem = CoordinateSystem.ScreenCoordinates;
					this.m_annotationMapPowered.m_sizing = AnnotationXYSizing.ScreenCoordinates;
					this.m_annotationMapPowered.m_shadow.m_bVisible = false;
					this.m_annotationMapPowered.m_textStyle.m_color = ElvaRo.RenderingDefinitions.ColorRD.Black;
					this.m_annotationMapPowered.m_textStyle.m_shadow.m_style = TextShadowStyle.HighContrast;
					this.m_annotationMapPowered.m_textStyle.m_shadow.m_contrastColor = ElvaRo.RenderingDefinitions.ColorRD.FromArgb( 100, 255, 255, 255 );
					this.m_annotationMapPowered.m_bAllowDragging = false;
					this.m_annotationMapPowered.m_bUserInteraction = false;
					this.m_annotationMapPowered.m_fill.m_enumStyle = RectFillStyle.None;
					this.m_annotationMapPowered.m_bBorderVisible = false;
					this.m_annotationMapPowered.m_lineStyleArrow.m_color = ElvaRo.RenderingDefinitions.ColorRD.Transparent;
					// The annotation size is the measured text plus 5 in each direction. Its point
					// is placed half the size plus 5 left of the right margin and half the text
					// height plus 5 above the bottom margin; for example rbixd 800, right margin
					// 50 and size width 100 give X 695.
					ElvaRo.RenderingDefinitions.RectangleRD rd_footerBounds = this.rbjbe( this.m_annotationMapPowered.m_strText, this.m_annotationMapPowered.m_textStyle.m_font );
					this.m_annotationMapPowered.m_sizeScreenCoords = new SizeDoubleXY( this.m_annotationMapPowered, ( rd_footerBounds.Width + 5 ), ( rd_footerBounds.Height + 5 ) );
					float iX = (float) ( this.rbixd - m_viewXY.m_iMarginRight - ( this.m_annotationMapPowered.m_sizeScreenCoords.m_dWidth / 2.0 ) - 5.0 );
					float iY = this.rbixc - m_viewXY.m_iMarginBottom - ( rd_footerBounds.Height / 2.0F ) - 5.0F;
					this.m_annotationMapPowered.m_pnLocationScreenCoords = new PointDoubleXY( this.m_annotationMapPowered, iX, iY );
					// Marking the draw data dirty forces the annotation's geometry to be rebuilt
					// for the new text, font and place.
					this.m_annotationMapPowered.m_aIsDrawDataDirty[0] = true;
					if( bUpdateDrawCall )
					{
						DrawAnnotationXY( this.m_annotationMapPowered.m_axisX.m_dMinimum, this.m_annotationMapPowered.m_axisX.m_dMaximum, 0, 1, ElvaRo.RenderingDefinitions.RectangleRD.Empty, this.m_annotationMapPowered, null );
					}
					else
					{
						RenderAnnotation( this.m_annotationMapPowered.m_axisX.m_dMinimum, this.m_annotationMapPowered.m_axisX.m_dMaximum, 0, 1, ElvaRo.RenderingDefinitions.RectangleRD.Empty, this.m_annotationMapPowered, null );
						// After direct rendering it is marked dirty again so the next regular draw
						// rebuilds it.
						this.m_annotationMapPowered.m_aIsDrawDataDirty[0] = true;
					}
				}
			} 
			if( !bUpdateDrawCall )
			{
				if( this.rbjfw.m_destination == global::ElvaRo.Common.InternalEnums.Destination.FileSVG )
				{
					this.m_rdGDI.m_graphicsSVG.Transform = matOld;
				} 
				else
				{
					this.m_rdGDI.m_graphics.Transform = matOld;
				} 
			} 
		}
		/// <summary>
		/// Reports, through one flag per type, which of five tile layer types appear among the
		/// visible, licensed layers.
		/// </summary>
		private void FindRemoteLayerLogoType(
			ref bool bHaveLogoTilesInMap2,
			ref bool bHaveLogoTilesForest2,
			ref bool bHaveLogoTilesPale2,
			ref bool bHaveLogoTilesNight2,
			ref bool bHaveLogoTilesDark2
		)
		{
			// Flags are only ever set to true, so the caller passes them in as false; layer types
			// other than the five listed set none.
			if( ( m_viewXY != null ) && ( m_viewXY.m_map != null ) && ( 0 < m_viewXY.m_map.m_listTileLayers.Count ) )
			{
				foreach( ElvaRo.WPF.Charting.Maps.TileLayer tl in this.m_viewXY.m_map.m_listTileLayers )
				{
					if( tl.m_bVisible && tl.HasLicenseData() )
					{
						if( tl.m_layerType == ElvaRo.WPF.Charting.Maps.TileLayer.LayerType.Satellite )
						{
							bHaveLogoTilesInMap2 = true;
						}
						else if( tl.m_layerType == ElvaRo.WPF.Charting.Maps.TileLayer.LayerType.Street )
						{
							bHaveLogoTilesForest2 = true;
						}
						else if( tl.m_layerType == ElvaRo.WPF.Charting.Maps.TileLayer.LayerType.StreetNight )
						{
							bHaveLogoTilesPale2 = true;
						}
						else if( tl.m_layerType == ElvaRo.WPF.Charting.Maps.TileLayer.LayerType.TerrainDay )
						{
							bHaveLogoTilesNight2 = true;
						}
						else if( tl.m_layerType == ElvaRo.WPF.Charting.Maps.TileLayer.LayerType.TerrainNight )
						{
							bHaveLogoTilesDark2 = true;
						}
					} 
				}
			}
		}
		/// <summary>
		/// Opens every non-empty link from the last drawn footer, one after another.
		/// </summary>
		internal void footerLinkAnnotation_onUserInteraction( object o, UserInteractiveDeviceEventArgs e )
		{
			foreach( string sLink in this.m_listMapPoweredLinks )
			{
				if( !string.IsNullOrEmpty( sLink ) )
				{
					TryStartUrlBrowser( sLink );
				} 
			}
		}
		/// <summary>
		/// Opens one web address with the system's default handler and reports failures in a
		/// message box.
		/// </summary>
		private static void TryStartUrlBrowser( string strUrl )
		{
			Uri uri;
			// Only absolute http or https URIs are opened; anything else returns without a
			// message.
			if( !Uri.TryCreate( strUrl, UriKind.Absolute, out uri ) || ( ( uri.Scheme != Uri.UriSchemeHttp ) && ( uri.Scheme != Uri.UriSchemeHttps ) ) )
			{
				return;
			}
			try
			{
				// UseShellExecute hands the URL to the system shell so it opens with the default
				// handler.
				var startInfo = new System.Diagnostics.ProcessStartInfo();
				startInfo.FileName = strUrl;
				startInfo.UseShellExecute = true;
				System.Diagnostics.Process.Start( startInfo );
			}
			catch( System.ComponentModel.Win32Exception win32Ex )
			{
				// Only this Win32 error code shows a message box; other Win32Exception codes end
				// without feedback, while any other exception shows its message.
				if( win32Ex.ErrorCode == unchecked( (int) 0x80004005 ) )
				{
					System.Windows.MessageBox.Show( win32Ex.Message );
				}
			}
			catch( System.Exception general )
			{
				System.Windows.MessageBox.Show( general.Message );
			}
		}

		// Label widths of the visible Y axes in layout order, filled by ArrangeAxesToTheirPlaces.
		internal List<float> rbjfo = new List<float>();
	}
}
