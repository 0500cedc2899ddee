/*
 * Lays out the XY view: it works out the four plot margins and the screen position of every
 * visible X and Y axis. The inputs are axis sizes, the chart title, legend boxes and scroll bars,
 * and the results are written to both the control and m_viewXY. UpdateAxesLayoutAndMargins runs a
 * vertical pass, then a horizontal pass. The vertical pass measures X axes, sets the top and
 * bottom margins and the X axis positions, and commits them before CalculateAxesXYBounds runs. The
 * horizontal pass then measures Y axes, sets the left and right margins and the Y positions. Along
 * the way it rewrites alignment and label-side fields on the axes.
 * CalculateAutomaticMarginsForViewXY calls it once, compares axis counts and view margins with the
 * caller's earlier values, and can run one more pass when m_bUpdateAutomaticMargins ends up set.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Series3D;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Views;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;


namespace ElvaRo.WPF.ChartingMVVM
{
	/// <summary>
	/// WPF chart control.
	/// </summary>
	public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
	{
		/// <summary>
		/// Returns false at once when there is no view or it lacks an X or Y axis. Otherwise it
		/// lays everything out and returns true only when a final margin differs from the control's
		/// margin on entry, freeing series draw data in that case. enumYAxesLayout picks the Y
		/// stacking scheme: Segmented groups axes by segment index, Stacked takes the widest
		/// overhang per side, and any other value places axes side by side outward from the plot
		/// edge.
		/// </summary>
		private bool UpdateAxesLayoutAndMargins( YAxesLayout enumYAxesLayout )
		{
			if ( m_viewXY == null )
				return false;

			if ( m_viewXY.m_listXAxes == null || m_viewXY.m_listYAxes == null || m_viewXY.m_listXAxes.Count < 1 || m_viewXY.m_listYAxes.Count < 1 )
				return false;

			// The prev* values snapshot the control's margins for the change test at the end. The
			// new* values start from the same margins; left and right keep them only until the
			// horizontal pass overwrites them.
			int prevLeft = m_iMarginLeft, prevBottom = m_iMarginBottom, prevTop = m_iMarginTop, prevRight = m_iMarginRight;
			int newLeft = m_iMarginLeft, newTop = m_iMarginTop, newRight = m_iMarginRight, newBottom = m_iMarginBottom;

			// The view's integer margins are reset from its configured margins before any layout,
			// so an automatic value from an earlier pass never feeds back as a starting point.
			m_viewXY.m_iMarginLeft = (int)m_viewXY.m_margins.Left;
			m_viewXY.m_iMarginTop = (int)m_viewXY.m_margins.Top;
			m_viewXY.m_iMarginRight = (int)m_viewXY.m_margins.Right;
			m_viewXY.m_iMarginBottom = (int)m_viewXY.m_margins.Bottom;

			AxisLayout axisLayout = m_viewXY.m_axisLayout;
			if ( axisLayout != null )
			{
				// Update last drawn flags.

				axisLayout.SetSubNodeOwners( m_viewXY );   // Set last drawn properties
			}

			// Defaults used when the view has no axis layout: a 5 pixel gap between stacked axes
			// and no automatic margin adjustment. bAutoAdjustMargins can only become true when
			// axisLayout is non-null, and later branches rely on that.
			float fSpaceBetweenAxes = 5;
			bool bAutoAdjustMargins = false;

			if ( axisLayout != null )
			{
				fSpaceBetweenAxes = (float)axisLayout.m_dAutoAdjustAxisGap;
				bAutoAdjustMargins = axisLayout.m_bAutoAdjustMargins;
			}

			// These lists are rebuilt on every pass. Heights, label positions and axis alignments
			// get one entry per visible X axis. The title, units and tick-style lists only get an
			// entry when that sub-object exists, so their indices follow visible-axis order only
			// when every visible axis has the sub-object.
			m_listVisibleXAxes.Clear ();
			m_listXAxisHeight.Clear ();
			m_listXAxisOriginalLabelPos.Clear ();
			m_listXAxisOriginalTitleVerticalAligns.Clear ();
			m_listXAxisOriginalUnitsVerticalAligns.Clear ();
			m_listXAxisOriginalVerticalAligns.Clear ();
			m_listXAxisOriginalMajorTickStyleAlingments.Clear ();
			m_listXAxisOriginalMinorTickStyleAlingments.Clear ();

			int nXAxes = m_viewXY.m_listXAxes != null ? m_viewXY.m_listXAxes.Count : 0;
			for ( int i = 0; i < nXAxes; i++ )
			{
				ElvaRo.WPF.ChartingMVVM.Axes.AxisX axx = m_viewXY.m_listXAxes [ i ];

				if ( axx.m_bVisible )
				{
					m_listVisibleXAxes.Add( axx );
					// The axis height is the value muddz returns when measured against the width
					// left between the control's current left and right margins. Those margins
					// come from the previous pass, because the horizontal pass runs later.
					m_listXAxisHeight.Add( axx.muddz( axisLayout, i, axx.m_dMinimum, axx.m_dMaximum, amxcp, m_iClientSizeW - m_iMarginLeft - m_iMarginRight ) );
					m_listXAxisOriginalLabelPos.Add( axx.m_enumLabelsPos );

					if ( axx.m_title != null )
					{
						m_listXAxisOriginalTitleVerticalAligns.Add( axx.m_title.m_enumVertAlign );
					}

					if ( axx.m_units != null )
					{
						m_listXAxisOriginalUnitsVerticalAligns.Add( axx.m_units.m_enumVertAlign );
					}

					m_listXAxisOriginalVerticalAligns.Add( axx.m_enumAlignment );

					if ( axx.m_majorTickStyle != null )
					{
						m_listXAxisOriginalMajorTickStyleAlingments.Add( axx.m_majorTickStyle.m_enumAlignment );
					}
					if ( axx.m_minorTickStyle != null )
					{
						m_listXAxisOriginalMinorTickStyleAlingments.Add( axx.m_minorTickStyle.m_enumAlignment );
					}
				}
			}

			m_iVisibleXAxisCount = m_listVisibleXAxes.Count;
			// The array is reallocated on every pass; slot i holds the y coordinate of visible X
			// axis i.
			m_aXAxisPosition = new float [ m_iVisibleXAxisCount ];

			// Variables to store top and bottom boundaries
			float fTop, fBottom;
			// fTop starts at the view's configured top margin and fBottom at the last pixel row
			// above the control's bottom margin. Both are replaced later, once the final top and
			// bottom margins are known.
			fTop = m_viewXY.m_iMarginTop;
			fBottom = m_iClientSizeH - m_iMarginBottom - 1;

			// Calculate the space needed for chart title autoplacement
			if ( axisLayout != null && bAutoAdjustMargins && m_title != null && m_title.m_bVisible && !m_title.m_bDraggedByUser )
			{
				// A negative cached size means the title has not been measured yet, so the text is
				// measured once here and reused. The automatic-margin block below also re-measures
				// when the cached value is exactly zero.
				if ( m_title.m_fAxisTitleSize < 0 )
				{
					m_title.m_fAxisTitleSize = AxisBase.CalculateSizeOfString ( m_title.m_strTitleText, m_title.m_font, m_title.m_dAngle, amxcp ).Height;
				}

				// The range test relies on TopLeft through TopRight, and BottomLeft through
				// BottomRight, being contiguous integer values of ChartTitleAlignment.
				if ( (int)m_title.m_enumAlign >= (int)ChartTitleAlignment.TopLeft && (int)m_title.m_enumAlign <= (int)ChartTitleAlignment.TopRight )
				{
					fTop = m_title.m_fAxisTitleSize + 4;
				}
				else if ( (int)m_title.m_enumAlign >= (int)ChartTitleAlignment.BottomLeft && (int)m_title.m_enumAlign <= (int)ChartTitleAlignment.BottomRight )
				{
					fBottom = m_iClientSizeH - m_title.m_fAxisTitleSize - 4;
				}
			}

			// fTotalLength1 collects the height that X axes need below the plot.
			// m_fTotalHeightOfXAxesOnTop collects the height needed above it, and later code reads
			// that field.
			float fTotalLength1 = 0;
			m_fTotalHeightOfXAxesOnTop = 0;

			bool bXAxisTitleAutoplacement = false;
			XAxisAutoPlacement xAutoPlacement = XAxisAutoPlacement.Off;

			if ( axisLayout != null )
			{
				// The restore flag is set whenever a layout exists. The Off case then narrows it
				// to the title-autoplacement setting, because only title and units alignments
				// change in that mode.
				m_bRestoreXAxisProperties = true;
				xAutoPlacement = axisLayout.m_XAxisAutoPlacement;
				bXAxisTitleAutoplacement = axisLayout.m_bXAxisTitleAutoplacement;
			}

			// Each mode sends every visible X axis to the bottom or the top, sums the axis heights
			// plus the gaps between axes on each side, and floors a non-empty side at the view's
			// m_iLastXAxisLabelHeightMax. Bottom axes get their labels on the Far side; top axes
			// get Near labels, Top alignment and Near tick marks.
			switch ( xAutoPlacement )
			{
				case XAxisAutoPlacement.Off:
					m_bRestoreXAxisProperties = bXAxisTitleAutoplacement;
					for ( int i = 0; i < m_iVisibleXAxisCount; i++ )
					{
						ElvaRo.WPF.ChartingMVVM.Axes.AxisX ax = m_listVisibleXAxes [ i ];
						if ( bXAxisTitleAutoplacement )
						{
							XAxisTitleAlignmentVertical enumXAligment = XAxisTitleAlignmentVertical.Center;
							// With title autoplacement, a Top-aligned axis gets its title and
							// units aligned Bottom, and every other axis gets them aligned Top.
							if ( ax.m_enumAlignment == AlignmentVertical.Top )
							{
								enumXAligment = XAxisTitleAlignmentVertical.Bottom;
							}
							else
							{
								enumXAligment = XAxisTitleAlignmentVertical.Top;
							}

							if ( ax.m_title != null )
							{
								ax.m_title.m_enumVertAlign = enumXAligment;
							}
							if ( ax.m_units != null )
							{
								ax.m_units.m_enumVertAlign = enumXAligment;
							}
						}

						// The value is the distance from the axis's Position, taken as a
						// percentage of the margin area height, down to the bottom of that area.
						// With height 400 and Position 75 it is 400 − 300 = 100, so an axis 30
						// high gives 30 − 100 = −70 and needs no bottom space. At Position 100 the
						// distance is 0, and the axis's whole height counts.
						float SetMaxBottom = m_viewXY.m_rectfMarginArea.Height - ( float )ax.Position / 100 * m_viewXY.m_rectfMarginArea.Height != 0 ?
							m_viewXY.m_rectfMarginArea.Height - ( float )ax.Position / 100 * m_viewXY.m_rectfMarginArea.Height : 0;

						// fTotalLength1 starts at 0 and takes the maximum, so it is the largest
						// amount by which any axis reaches below the margin area, or 0.
						fTotalLength1 = Math.Max ( fTotalLength1, m_listXAxisHeight [ i ] - SetMaxBottom );
					}

					if ( fTotalLength1 < m_viewXY.m_iLastXAxisLabelHeightMax )
					{
						fTotalLength1 = m_viewXY.m_iLastXAxisLabelHeightMax;
					}
					break;

				// All axes go to the bottom. For example, heights 20, 25 and 30 with a 5 pixel gap
				// need 75 + 2 × 5 = 85 pixels.
				case XAxisAutoPlacement.AllBottom:
					for ( int i = 0; i < m_iVisibleXAxisCount; i++ )
					{
						fTotalLength1 += m_listXAxisHeight [ i ];

						if ( bXAxisTitleAutoplacement == true )
						{
							if ( m_listVisibleXAxes [ i ].m_title != null )
							{
								m_listVisibleXAxes [ i ].m_title.m_enumVertAlign = XAxisTitleAlignmentVertical.Top;
							}
							if ( m_listVisibleXAxes [ i ].m_units != null )
							{
								m_listVisibleXAxes [ i ].m_units.m_enumVertAlign = XAxisTitleAlignmentVertical.Top;
							}
						}

						m_listVisibleXAxes [ i ].m_enumLabelsPos = Alignment.Far;
					}

					fTotalLength1 += ( m_iVisibleXAxisCount - 1 ) * fSpaceBetweenAxes;

					if ( fTotalLength1 < m_viewXY.m_iLastXAxisLabelHeightMax )
					{
						fTotalLength1 = m_viewXY.m_iLastXAxisLabelHeightMax;
					}
					break;

				// All axes go to the top, with their alignment forced to Top and their labels and
				// ticks to Near.
				case XAxisAutoPlacement.AllTop:
					for ( int i = 0; i < m_iVisibleXAxisCount; i++ )
					{
						m_fTotalHeightOfXAxesOnTop += m_listXAxisHeight [ i ];

						ElvaRo.WPF.ChartingMVVM.Axes.AxisX ax = m_listVisibleXAxes [ i ];

						if ( bXAxisTitleAutoplacement == true )
						{
							if ( ax.m_title != null )
							{
								ax.m_title.m_enumVertAlign = XAxisTitleAlignmentVertical.Bottom;
							}

							if ( ax.m_units != null )
							{
								ax.m_units.m_enumVertAlign = XAxisTitleAlignmentVertical.Bottom;
							}
						}

						ax.m_enumLabelsPos = Alignment.Near;
						ax.m_enumAlignment = AlignmentVertical.Top;

						if ( ax.m_majorTickStyle != null )
						{
							ax.m_majorTickStyle.m_enumAlignment = Alignment.Near;
						}
						if ( ax.m_minorTickStyle != null )
						{
							ax.m_minorTickStyle.m_enumAlignment = Alignment.Near;
						}
					}

					m_fTotalHeightOfXAxesOnTop += ( m_iVisibleXAxisCount - 1 ) * fSpaceBetweenAxes;

					if ( m_fTotalHeightOfXAxesOnTop < m_viewXY.m_iLastXAxisLabelHeightMax )
					{
						m_fTotalHeightOfXAxesOnTop = m_viewXY.m_iLastXAxisLabelHeightMax;
					}

					break;

				// Axes alternate, starting at the bottom: even indices go to the bottom and odd
				// indices to the top. Each counter starts at −1, so after the loop it equals the
				// number of gaps on its side. With 5 axes, the bottom gets 0, 2 and 4 (counter 2,
				// so two gaps) and the top gets 1 and 3 (counter 1, so one gap).
				case XAxisAutoPlacement.BottomThenTop:
					bool bTopAdd = true;

					int iCountBottom = -1;
					int iCountTop = -1;

					for ( int i = 0; i < m_iVisibleXAxisCount; i++ )
					{
						if ( bTopAdd )
						{
							++iCountBottom;

							fTotalLength1 += m_listXAxisHeight [ i ];

							if ( bXAxisTitleAutoplacement == true )
							{
								if ( m_listVisibleXAxes [ i ].m_title != null )
								{
									m_listVisibleXAxes [ i ].m_title.m_enumVertAlign = XAxisTitleAlignmentVertical.Top;
								}
								if ( m_listVisibleXAxes [ i ].m_units != null )
								{
									m_listVisibleXAxes [ i ].m_units.m_enumVertAlign = XAxisTitleAlignmentVertical.Top;
								}
							}

							m_listVisibleXAxes [ i ].m_enumLabelsPos = Alignment.Far;
						}
						else
						{
							++iCountTop;

							m_fTotalHeightOfXAxesOnTop += m_listXAxisHeight [ i ];

							ElvaRo.WPF.ChartingMVVM.Axes.AxisX ax = m_listVisibleXAxes [ i ];

							if ( bXAxisTitleAutoplacement )
							{
								if ( ax.m_title != null )
								{
									ax.m_title.m_enumVertAlign = XAxisTitleAlignmentVertical.Bottom;
								}

								if ( ax.m_units != null )
								{
									ax.m_units.m_enumVertAlign = XAxisTitleAlignmentVertical.Bottom;
								}
							}

							ax.m_enumLabelsPos = Alignment.Near;
							ax.m_enumAlignment = AlignmentVertical.Top;

							if ( ax.m_majorTickStyle != null )
							{
								ax.m_majorTickStyle.m_enumAlignment = Alignment.Near;
							}

							if ( ax.m_minorTickStyle != null )
							{
								ax.m_minorTickStyle.m_enumAlignment = Alignment.Near;
							}
						}

						bTopAdd = !bTopAdd;
					}

					// A side with a single axis has a counter of 0 and adds no gap.
					if ( 0 < iCountBottom )
					{
						fTotalLength1 += iCountBottom * fSpaceBetweenAxes;
					}

					if ( 0 < iCountTop )
					{
						m_fTotalHeightOfXAxesOnTop += iCountTop * fSpaceBetweenAxes;
					}

					// The floor applies only when the side holds at least one axis, which is when
					// its counter is 0 or more.
					if ( 0 <= iCountBottom && fTotalLength1 < m_viewXY.m_iLastXAxisLabelHeightMax )
					{
						fTotalLength1 = m_viewXY.m_iLastXAxisLabelHeightMax;
					}

					if ( 0 <= iCountTop && m_fTotalHeightOfXAxesOnTop < m_viewXY.m_iLastXAxisLabelHeightMax )
					{
						m_fTotalHeightOfXAxesOnTop = m_viewXY.m_iLastXAxisLabelHeightMax;
					}
					break;
				// Axes alternate starting at the top: even indices go to the top and odd indices
				// to the bottom. Going by the branches, iCountTopTopThenBottom counts bottom axes
				// and iCountBottomTopThenBottom counts top axes.
				case XAxisAutoPlacement.TopThenBottom:
					bool bAddBottom = false;

					int iCountBottomTopThenBottom = -1;
					int iCountTopTopThenBottom = -1;

					for ( int i = 0; i < m_iVisibleXAxisCount; i++ )
					{
						if ( bAddBottom == true )
						{
							++iCountTopTopThenBottom;

							fTotalLength1 += m_listXAxisHeight [ i ];

							if ( bXAxisTitleAutoplacement == true )
							{
								if ( m_listVisibleXAxes [ i ].m_title != null )
								{
									m_listVisibleXAxes [ i ].m_title.m_enumVertAlign = XAxisTitleAlignmentVertical.Top;
								}
								if ( m_listVisibleXAxes [ i ].m_units != null )
								{
									m_listVisibleXAxes [ i ].m_units.m_enumVertAlign = XAxisTitleAlignmentVertical.Top;
								}
							}

							m_listVisibleXAxes [ i ].m_enumLabelsPos = Alignment.Far;
						}
						else
						{
							++iCountBottomTopThenBottom;

							m_fTotalHeightOfXAxesOnTop += m_listXAxisHeight [ i ];

							ElvaRo.WPF.ChartingMVVM.Axes.AxisX ax = m_listVisibleXAxes [ i ];

							if ( bXAxisTitleAutoplacement == true )
							{
								if ( ax.m_title != null )
								{
									ax.m_title.m_enumVertAlign = XAxisTitleAlignmentVertical.Bottom;
								}
								if ( ax.m_units != null )
								{
									ax.m_units.m_enumVertAlign = XAxisTitleAlignmentVertical.Bottom;
								}
							}

							ax.m_enumLabelsPos = Alignment.Near;
							ax.m_enumAlignment = AlignmentVertical.Top;

							if ( ax.m_majorTickStyle != null )
							{
								ax.m_majorTickStyle.m_enumAlignment = Alignment.Near;
							}

							if ( ax.m_minorTickStyle != null )
							{
								ax.m_minorTickStyle.m_enumAlignment = Alignment.Near;
							}
						}

						bAddBottom = !bAddBottom;
					}

					if ( 0 < iCountTopTopThenBottom )
					{
						fTotalLength1 += iCountTopTopThenBottom * fSpaceBetweenAxes;
					}
					if ( 0 < iCountBottomTopThenBottom )
					{
						m_fTotalHeightOfXAxesOnTop += iCountBottomTopThenBottom * fSpaceBetweenAxes;
					}

					if ( 0 <= iCountTopTopThenBottom && fTotalLength1 < m_viewXY.m_iLastXAxisLabelHeightMax )
					{
						fTotalLength1 = m_viewXY.m_iLastXAxisLabelHeightMax;
					}
					if ( 0 <= iCountBottomTopThenBottom && m_fTotalHeightOfXAxesOnTop < m_viewXY.m_iLastXAxisLabelHeightMax )
					{
						m_fTotalHeightOfXAxesOnTop = m_viewXY.m_iLastXAxisLabelHeightMax;
					}
					break;
				// Each axis picks its own side. Only XAxisExplicitAutoPlacementSide.Bottom goes
				// below, and every other value is laid out at the top. iCountTop_Explicit counts
				// the bottom axes and iCountBottom_Explicit counts the top ones.
				case XAxisAutoPlacement.Explicit:
					int iCountTop_Explicit = -1;
					int iCountBottom_Explicit = -1;

					for ( int i = 0; i < m_iVisibleXAxisCount; i++ )
					{
						if ( m_listVisibleXAxes [ i ].m_eExplicitAutoPlacementSide == XAxisExplicitAutoPlacementSide.Bottom )
						{
							++iCountTop_Explicit;
							fTotalLength1 += m_listXAxisHeight [ i ];

							if ( bXAxisTitleAutoplacement == true )
							{
								if ( m_listVisibleXAxes [ i ].m_title != null )
								{
									m_listVisibleXAxes [ i ].m_title.m_enumVertAlign = XAxisTitleAlignmentVertical.Top;
								}
								if ( m_listVisibleXAxes [ i ].m_units != null )
								{
									m_listVisibleXAxes [ i ].m_units.m_enumVertAlign = XAxisTitleAlignmentVertical.Top;
								}
							}

							m_listVisibleXAxes [ i ].m_enumLabelsPos = Alignment.Far;
						}
						else
						{
							++iCountBottom_Explicit;
							m_fTotalHeightOfXAxesOnTop += m_listXAxisHeight [ i ];

							ElvaRo.WPF.ChartingMVVM.Axes.AxisX ax = m_listVisibleXAxes [ i ];

							if ( bXAxisTitleAutoplacement )
							{
								if ( ax.m_title != null )
								{
									ax.m_title.m_enumVertAlign = XAxisTitleAlignmentVertical.Bottom;
								}

								if ( ax.m_units != null )
								{
									ax.m_units.m_enumVertAlign = XAxisTitleAlignmentVertical.Bottom;
								}
							}

							ax.m_enumLabelsPos = Alignment.Near;
							ax.m_enumAlignment = AlignmentVertical.Top;

							if ( ax.m_majorTickStyle != null )
							{
								ax.m_majorTickStyle.m_enumAlignment = Alignment.Near;
							}

							if ( ax.m_minorTickStyle != null )
							{
								ax.m_minorTickStyle.m_enumAlignment = Alignment.Near;
							}
						}
					}

					if ( 0 < iCountTop_Explicit )
					{
						fTotalLength1 += iCountTop_Explicit * fSpaceBetweenAxes;
					}
					if ( 0 < iCountBottom_Explicit )
					{
						m_fTotalHeightOfXAxesOnTop += iCountBottom_Explicit * fSpaceBetweenAxes;
					}

					if ( 0 <= iCountTop_Explicit && fTotalLength1 < m_viewXY.m_iLastXAxisLabelHeightMax )
					{
						fTotalLength1 = m_viewXY.m_iLastXAxisLabelHeightMax;
					}
					if ( 0 <= iCountBottom_Explicit && m_fTotalHeightOfXAxesOnTop < m_viewXY.m_iLastXAxisLabelHeightMax )
					{
						m_fTotalHeightOfXAxesOnTop = m_viewXY.m_iLastXAxisLabelHeightMax;
					}
					break;

			}

			// Calculate the top and bottom margins
			if ( bAutoAdjustMargins == true )
			{
				float fTopMax = 0;
				float fTitleHeight = 0;

				// Check chart title
				if ( m_title != null && m_title.m_bVisible && !m_title.m_bDraggedByUser )
				{
					if ( m_title.m_fAxisTitleSize <= 0 )
					{
						m_title.m_fAxisTitleSize = AxisBase.CalculateSizeOfString ( m_title.m_strTitleText, m_title.m_font, m_title.m_dAngle, amxcp ).Height;
					}
					fTitleHeight = m_title.m_fAxisTitleSize;

					// A top title only reserves space when its text is non-empty; the 4 pixels are
					// a gap below it.
					if ( (int)m_title.m_enumAlign >= (int)ChartTitleAlignment.TopLeft && (int)m_title.m_enumAlign <= (int)ChartTitleAlignment.TopRight
						&& m_title.m_strTitleText.Length > 0 )
					{
						fTopMax = fTitleHeight + 4;
					}
				}

				// axisLayout is non-null here because bAutoAdjustMargins was read from it. In the
				// alternating modes only the top axis heights are summed, without gaps: even
				// indices for TopThenBottom and odd ones for BottomThenTop. Explicit counts only
				// axes marked Top.
				if ( axisLayout.m_XAxisAutoPlacement == XAxisAutoPlacement.AllTop )
				{
					fTopMax += m_fTotalHeightOfXAxesOnTop;
				}
				else if ( axisLayout.m_XAxisAutoPlacement == XAxisAutoPlacement.TopThenBottom )
				{
					for ( int i = 0; i < m_iVisibleXAxisCount; ++i )
					{
						if ( i % 2 == 0 )
						{
							fTopMax += m_listXAxisHeight [ i ];
						}
					}
				}
				else if ( axisLayout.m_XAxisAutoPlacement == XAxisAutoPlacement.BottomThenTop )
				{
					for ( int i = 0; i < m_iVisibleXAxisCount; ++i )
					{
						if ( i % 2 == 1 )
						{
							fTopMax += m_listXAxisHeight [ i ];
						}
					}
				}
				else if ( axisLayout.m_XAxisAutoPlacement == XAxisAutoPlacement.Explicit )
				{
					for ( int i = 0; i < m_iVisibleXAxisCount; ++i )
					{
						if ( m_listVisibleXAxes [ i ].m_eExplicitAutoPlacementSide == XAxisExplicitAutoPlacementSide.Top )
						{
							fTopMax += m_listXAxisHeight [ i ];
						}
					}
				}

				// With a top title, the legend box requirement also includes the title height, so
				// the legend sits between the title and the top X axes.
				if ( (int)m_title.m_enumAlign >= (int)ChartTitleAlignment.TopLeft && (int)m_title.m_enumAlign <= (int)ChartTitleAlignment.TopRight )
				{
					if ( m_viewXY.m_bAutoSpaceLegendBoxes && m_legendBoxLayoutCalculator != null && fTopMax < m_legendBoxLayoutCalculator.m_fMaxTopLegendBoxHeight + m_fTotalHeightOfXAxesOnTop + fTitleHeight )
					{
						fTopMax = m_legendBoxLayoutCalculator.m_fMaxTopLegendBoxHeight + m_fTotalHeightOfXAxesOnTop + fTitleHeight;
					}
				}
				else if ( m_viewXY.m_bAutoSpaceLegendBoxes && m_legendBoxLayoutCalculator != null && fTopMax < m_legendBoxLayoutCalculator.m_fMaxTopLegendBoxHeight + m_fTotalHeightOfXAxesOnTop )
				{
					fTopMax = m_legendBoxLayoutCalculator.m_fMaxTopLegendBoxHeight + m_fTotalHeightOfXAxesOnTop;
				}

				// The top margin never falls below the total height of the top X axes, including
				// their gaps and floor.
				if ( fTopMax < m_fTotalHeightOfXAxesOnTop )
				{
					fTopMax = m_fTotalHeightOfXAxesOnTop;
				}

				newTop = ( int )fTopMax;

				float fMaxTopLabel = 0;
				float fMaxBottomLabel = 0;

				// Go through all Y axis labels to find the highest ones
				int nYAxes = m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes.Count : 0;
				// Half of a Y axis end label hangs past the plot edge, so the margin must be at
				// least half its height. A 14 pixel label needs 7. A normal axis puts its maximum
				// at the top; a reversed axis puts its minimum there.
				for ( int i = 0; i < nYAxes; i++ )
				{
					ElvaRo.WPF.ChartingMVVM.Axes.AxisY ay = m_viewXY.m_listYAxes [ i ];
					if ( ay.m_bVisible == true )
					{
						// The custom formatter is tried first. FormatAxisValue is the fallback
						// when it returns null or an empty string; with auto formatting, the time
						// format is chosen from the axis's visible range.
						string strMaximum = ay.DoFormatLabelValue ( ay.m_dMaximum );
						string strMini;

						if ( strMaximum == null || strMaximum.Length == 0 )
						{
							if ( ay.m_bAutoFormatLabels )
							{
								string strUnits = AxisBase.GetTimeFormatByVisibleRange ( ay.m_dMaximum - ay.m_dMinimum );
								strMaximum = ay.FormatAxisValue ( ay.m_dMaximum, strUnits, ay.m_strLabelsNumberFormat, true );
							}
							else
							{
								strMaximum = ay.FormatAxisValue ( ay.m_dMaximum,
									ay.m_strLabelsTimeFormat, ay.m_strLabelsNumberFormat, true );
							}
						}
						strMini = ay.DoFormatLabelValue ( ay.m_dMinimum );

						if ( strMini == null || strMini.Length == 0 )
						{
							if ( ay.m_bAutoFormatLabels )
							{
								string strUnits = AxisBase.GetTimeFormatByVisibleRange ( ay.m_dMaximum - ay.m_dMinimum );
								strMini = ay.FormatAxisValue ( ay.m_dMinimum, strUnits, ay.m_strLabelsNumberFormat, true );
							}
							else
							{
								strMini = ay.FormatAxisValue ( ay.m_dMinimum,
									ay.m_strLabelsTimeFormat, ay.m_strLabelsNumberFormat, true );
							}
						}

						var fntt = ay.m_labelsFont;

						// Reversed axis has the minimum on top
						if ( ay.m_bReversed == true )
						{
							fMaxTopLabel = Math.Max ( fMaxTopLabel,
								AxisBase.CalculateSizeOfString ( strMini, fntt, ay.m_dLabelsAngle, amxcp ).Height );

							fMaxBottomLabel = Math.Max ( fMaxBottomLabel,
								AxisBase.CalculateSizeOfString ( strMaximum, fntt, ay.m_dLabelsAngle, amxcp ).Height );
						}
						else
						{
							fMaxTopLabel = Math.Max ( fMaxTopLabel,
								AxisBase.CalculateSizeOfString ( strMaximum, fntt, ay.m_dLabelsAngle, amxcp ).Height );

							fMaxBottomLabel = Math.Max ( fMaxBottomLabel,
								AxisBase.CalculateSizeOfString ( strMini, fntt, ay.m_dLabelsAngle, amxcp ).Height );
						}
					}
				}

				newTop = Math.Max ( newTop, ( int )( fMaxTopLabel / 2 ) );
				// The bottom margin is the larger of the bottom X axes' total and half the tallest
				// bottom-end Y label.
				newBottom = ( int )Math.Max ( fTotalLength1, fMaxBottomLabel / 2 );

				// If scrollbars are visible, they might increase the size of the margins.
				if ( m_listHorizontalScrollBars != null )
				{
					// A scroll bar needs its offset plus its height plus a border on each side.
					// With offset 4, height 16 and border 1 that is 22 pixels. An above-graph bar
					// uses the negated Y offset.
					foreach ( HorizontalScrollBar hsb in m_listHorizontalScrollBars )
					{
						if ( hsb.m_alignment == HorizontalScrollBarAlignment.BelowGraph )
						{
							int tmp = ( int )( hsb.m_offset.Y + hsb.m_size.Height + hsb.m_border.m_dWidth * 2 );
							if ( newBottom < tmp )
							{
								newBottom = tmp;
							}
						}
						else if ( hsb.m_alignment == HorizontalScrollBarAlignment.AboveGraph )
						{
							int tmp = ( int )( -hsb.m_offset.Y + hsb.m_size.Height + hsb.m_border.m_dWidth * 2 );
							if ( newTop < tmp )
							{
								newTop = tmp;
							}
						}
					}
				}

				// Bottom legend boxes sit below the bottom X axes, so the two are added together.
				if ( m_viewXY.m_bAutoSpaceLegendBoxes && m_legendBoxLayoutCalculator != null && newBottom < m_legendBoxLayoutCalculator.m_fMaxBottomLegendBoxHeight + fTotalLength1 )
				{
					newBottom = ( int )( m_legendBoxLayoutCalculator.m_fMaxBottomLegendBoxHeight + fTotalLength1 );
				}

				// fTitleHeight stays 0 for a title dragged by the user, so that case adds nothing
				// here.
				if ( m_title != null && m_title.m_bVisible
					&& (int)m_title.m_enumAlign >= (int)ChartTitleAlignment.BottomLeft && (int)m_title.m_enumAlign <= (int)ChartTitleAlignment.BottomRight )
				{
					newBottom += ( int )fTitleHeight;
				}

				fTop = Math.Max ( fTopMax, newTop );
			}
			else
			{
				// Without automatic adjustment, the view's configured top and bottom margins are
				// used, raised only as far as the legend box heights.
				newTop = m_viewXY.m_iMarginTop;
				newBottom = m_viewXY.m_iMarginBottom;

				if ( m_viewXY.m_bAutoSpaceLegendBoxes && m_legendBoxLayoutCalculator != null )
				{
					if ( newTop < m_legendBoxLayoutCalculator.m_fMaxTopLegendBoxHeight )
					{
						newTop = ( int )m_legendBoxLayoutCalculator.m_fMaxTopLegendBoxHeight;
					}

					if ( newBottom < m_legendBoxLayoutCalculator.m_fMaxBottomLegendBoxHeight )
					{
						newBottom = ( int )m_legendBoxLayoutCalculator.m_fMaxBottomLegendBoxHeight;
					}
				}
				fTop = newTop;
			}

			// fBottom becomes the y of the plot's bottom edge, taken from the final bottom margin.
			// Bottom X axes are stacked from here.
			fBottom = m_iClientSizeH - newBottom;

			switch ( xAutoPlacement )
			{
				// With placement Off, every X axis gets the same coordinate, one pixel below the
				// top margin.
				case XAxisAutoPlacement.Off:
					for ( int i = 0; i < m_iVisibleXAxisCount; ++i )
					{
						m_aXAxisPosition [ i ] = fTop + 1;
					}
					break;

				// Bottom axes are stacked downward from the plot edge, each one its height plus
				// the gap below the previous one. With fBottom 500, heights 20 and 25 and gap 5,
				// the positions are 500 and 525.
				case XAxisAutoPlacement.AllBottom:
					float sumLength1 = fBottom;

					for ( int i = 0; i < m_iVisibleXAxisCount; ++i )
					{
						m_aXAxisPosition [ i ] = sumLength1;
						sumLength1 += m_listXAxisHeight [ i ] + fSpaceBetweenAxes;
					}
					break;

				// Top axes are stacked upward from fTop, subtracting each height plus the gap.
				case XAxisAutoPlacement.AllTop:
					float sumLength2 = fTop;

					for ( int i = 0; i < m_iVisibleXAxisCount; ++i )
					{
						m_aXAxisPosition [ i ] = sumLength2;
						sumLength2 -= m_listXAxisHeight [ i ] + fSpaceBetweenAxes;
					}

					break;

				case XAxisAutoPlacement.BottomThenTop:
					bool bTop = true;

					float sumLength3 = fBottom;
					float sumLength4 = fTop;

					for ( int i = 0; i < m_iVisibleXAxisCount; ++i )
					{
						if ( bTop == true )
						{
							m_aXAxisPosition [ i ] = sumLength3;
							sumLength3 += m_listXAxisHeight [ i ] + fSpaceBetweenAxes;
						}
						else
						{
							m_aXAxisPosition [ i ] = sumLength4;
							sumLength4 -= m_listXAxisHeight [ i ] + fSpaceBetweenAxes;
						}

						bTop = !bTop;
					}

					break;
				case XAxisAutoPlacement.TopThenBottom:
					bool bBottomFirst = false;

					float sumLength5 = fBottom;
					float sumLength6 = fTop;

					for ( int i = 0; i < m_iVisibleXAxisCount; ++i )
					{
						if ( bBottomFirst == true )
						{
							m_aXAxisPosition [ i ] = sumLength5;
							sumLength5 += m_listXAxisHeight [ i ] + fSpaceBetweenAxes;
						}
						else
						{
							m_aXAxisPosition [ i ] = sumLength6;
							sumLength6 -= m_listXAxisHeight [ i ] + fSpaceBetweenAxes;
						}

						bBottomFirst = !bBottomFirst;
					}

					break;
				// The sides here must match the Explicit case of the height pass: Bottom goes down
				// from fBottom, and everything else goes up from fTop.
				case XAxisAutoPlacement.Explicit:
					float sumLength7 = fBottom;
					float sumLength8 = fTop;

					for ( int i = 0; i < m_iVisibleXAxisCount; ++i )
					{
						if ( m_listVisibleXAxes [ i ].m_eExplicitAutoPlacementSide == XAxisExplicitAutoPlacementSide.Bottom )
						{
							m_aXAxisPosition [ i ] = sumLength7;
							sumLength7 += m_listXAxisHeight [ i ] + fSpaceBetweenAxes;
						}
						else
						{
							m_aXAxisPosition [ i ] = sumLength8;
							sumLength8 -= m_listXAxisHeight [ i ] + fSpaceBetweenAxes;
						}
					}
					break;
			}

			// Top and bottom are committed to both the control and the view before the Y pass.
			// When CalculateAxesXYBounds reports a change, series draw data is freed.
			m_iMarginTop = newTop;
			m_iMarginBottom = newBottom;
			m_viewXY.m_iMarginTop = newTop;
			m_viewXY.m_iMarginBottom = newBottom;

			if ( m_viewXY.CalculateAxesXYBounds () )
			{
				m_viewXY.FreeAllSeriesDrawData ( false );
			}

			bool bUseYAxesAsYSegments = false;
			YAxisAutoPlacement yAutoPlacement = YAxisAutoPlacement.Off;

			if ( axisLayout != null )
			{
				yAutoPlacement = axisLayout.m_YAxisAutoPlacement;
			}

			// The horizontal pass starts here.
			m_listVisibleYAxes.Clear ();
			m_listYAxisWidth.Clear ();

			m_fTotalWidthOfYAxesOnLeft = 0;
			float fRightLength = 0;

			if ( m_viewXY != null && m_viewXY.m_listYAxes != null )
			{
				int cnt2 = m_viewXY.m_listYAxes.Count;
				for ( int i = 0; i < cnt2; i++ )
				{
					if ( m_viewXY.m_listYAxes [ i ].m_bVisible )
					{
						m_listVisibleYAxes.Add ( m_viewXY.m_listYAxes [ i ] );
					}
				}
			}

			m_iVisibleYAxisCount = m_listVisibleYAxes.Count;

			double fPhL1 = 0, fPhL2 = 0;

			m_dictAxisSegments.Clear ();

			foreach ( ElvaRo.WPF.ChartingMVVM.Axes.AxisY axy in m_listVisibleYAxes )
			{
				// Every visible Y axis saves its placement first. The non-automatic branch below
				// calls RestorePlacement on each one.
				axy.SavePlacement ();
			}

			Dictionary<int, List<int>>.KeyCollection keysList = null;

			// In Segmented layout, m_dictAxisSegments maps each segment index to the positions of
			// its axes in m_listVisibleYAxes. This path needs a non-null axisLayout. When the
			// layout lists no segments, the dictionary stays empty and no Y axis goes through
			// AddYAxisToList.
			if ( enumYAxesLayout == YAxesLayout.Segmented )
			{
				bUseYAxesAsYSegments = axisLayout.m_listYAxisSegments != null && 0 < axisLayout.m_listYAxisSegments.Count;

				if ( bUseYAxesAsYSegments )
				{
					for ( int i = 0; i < m_iVisibleYAxisCount; ++i )
					{
						int iSegmentIndex = m_listVisibleYAxes [ i ].m_iSegmentIndex;

						if ( !m_dictAxisSegments.ContainsKey ( iSegmentIndex ) )
						{
							m_dictAxisSegments.Add ( iSegmentIndex, new List<int> () );
						}

						m_dictAxisSegments [ iSegmentIndex ].Add ( i );
					}
				}

				keysList = m_dictAxisSegments.Keys;
				foreach ( int key in keysList )
				{
					List<int> lt;
					m_dictAxisSegments.TryGetValue ( key, out lt );
					int cntlt = lt.Count;

					for ( int i = 0; i < cntlt; ++i )
					{
						int j = lt [ i ];
						ElvaRo.WPF.ChartingMVVM.Axes.AxisY ayy = m_listVisibleYAxes [ j ];

						bool bRightAlignment = false;

						// The alternation index i counts within the segment, so LeftThenRight
						// starts on the left again in every segment: 0 goes left, 1 right, 2 left.
						if ( yAutoPlacement == YAxisAutoPlacement.AllRight
						|| ( yAutoPlacement == YAxisAutoPlacement.LeftThenRight && i % 2 == 1 )
						|| ( yAutoPlacement == YAxisAutoPlacement.RightThenLeft && i % 2 == 0 )
						|| ( yAutoPlacement == YAxisAutoPlacement.Explicit && ayy.m_eExplicitAutoPlacementSide == YAxisExplicitAutoPlacementSide.Right )
						)
						{
							bRightAlignment = true;
						}

						AddYAxisToList ( ayy, axisLayout, bRightAlignment );
					}
				}
			}
			else
			{
				for ( int i = 0; i < m_iVisibleYAxisCount; ++i )
				{
					ElvaRo.WPF.ChartingMVVM.Axes.AxisY ayy = m_listVisibleYAxes [ i ];

					bool bRightAlignment = false;

					if ( yAutoPlacement == YAxisAutoPlacement.AllRight
					|| ( yAutoPlacement == YAxisAutoPlacement.LeftThenRight && i % 2 == 1 )
					|| ( yAutoPlacement == YAxisAutoPlacement.RightThenLeft && i % 2 == 0 )
					|| ( yAutoPlacement == YAxisAutoPlacement.Explicit && ayy.m_eExplicitAutoPlacementSide == YAxisExplicitAutoPlacementSide.Right )
					)
					{
						bRightAlignment = true;
					}

					AddYAxisToList ( ayy, axisLayout, bRightAlignment );
				}
			}

			m_bRestoreYAxisProperties = true;

			// The three lists run in parallel: coefficient, required width and position as a
			// fraction. The first two entries are zero-width markers for the left edge (position
			// 0) and the right edge (position 1). Axis k is therefore stored at index k + 2.
			List<double> listCoeff = new List<double> (), listPos = new List<double> (), listValue = new List<double> ();

			listCoeff.Add ( 0 );
			listPos.Add ( 0 );
			listValue.Add ( 0 );
			listCoeff.Add ( 1 );
			listPos.Add ( 0 );
			listValue.Add ( 1 );

			// With auto-spaced legend boxes, the left and right margins start from the widest side
			// legend boxes. This code requires m_legendBoxLayoutCalculator to exist.
			if ( m_viewXY.m_bAutoSpaceLegendBoxes )
			{
				if ( newLeft < m_legendBoxLayoutCalculator.m_fMaxLeftLegendBoxWidth )
					newLeft = ( int )m_legendBoxLayoutCalculator.m_fMaxLeftLegendBoxWidth;

				if ( newRight < m_legendBoxLayoutCalculator.m_fMaxRightLegendBoxWidth )
					newRight = ( int )m_legendBoxLayoutCalculator.m_fMaxRightLegendBoxWidth;
			}

			foreach ( ElvaRo.WPF.ChartingMVVM.Axes.AxisY axisY in m_listVisibleYAxes )
			{
				axisY.m_iLabelsDimensionsOnAxis = axisY.GetMaxLabelsWidth ( true );

				double value = 0;

				// CalculateRequiredWidth returns the axis's total width. Its out value gives the
				// share of that width lying left of the axis line, and (1 − share) lies to the
				// right.
				float force = axisY.CalculateRequiredWidth ( axisLayout, amxcp, out value );
				listCoeff.Add ( value );
				listPos.Add ( force );
				listValue.Add ( axisY.m_dPositionInPercents / 100.0 );

				m_listYAxisWidth.Add ( force );
			}

			// With placement Off, axes stay at their percentage positions. The entry reaching
			// furthest left of x = 0 and the one reaching furthest right of the control width are
			// found. The plot width is then solved so that both overhangs fit exactly.
			if ( yAutoPlacement == YAxisAutoPlacement.Off )
			{
				#region __OFF case__

				double w = m_iClientSizeW;
				double ww = 0;
				double mini = double.MaxValue;
				int indMini = -1;
				double maxx = double.MinValue;
				int indMaxx = -1;

				for ( int i = 0; i < listCoeff.Count * 2; ++i )
				{
					int ind = i / 2;
					bool bCurLeftSide = i % 2 == 0;

					double dPercentPos = listValue [ ind ];
					double force = listPos [ ind ];
					double coeff = listCoeff [ ind ];
					double sign = -1;

					if ( !bCurLeftSide )
					{
						coeff = 1 - coeff;
						sign = 1;
					}

					// The left extent is position × w − coeff × width, and the right extent is
					// position × w + (1 − coeff) × width. Because the markers give 0 and w, mini
					// and maxx stay at the edges unless an axis goes past them.
					ww = w * dPercentPos + coeff * force * sign;

					if ( bCurLeftSide && Math.Min ( ww, 0 ) < mini )
					{
						mini = ww;
						indMini = ind;
					}
					if ( !bCurLeftSide && Math.Max ( ww, 0 ) > maxx )
					{
						maxx = ww;
						indMaxx = ind;
					}
				}

				// Example: w = 1000 and one axis at position 0 with width 60 and coeff 1. Its left
				// extent is −60 and the right marker gives 1000. So lll1 = (1000 − 60 − 0) / (1 −
				// 0) = 940, fPhL1 = 60 and fPhL2 = 0: a 60 pixel left margin and a 940 pixel plot.
				double lll1 = ( w
					- listCoeff [ indMini ] * listPos [ indMini ]
					- ( 1 - listCoeff [ indMaxx ] ) * listPos [ indMaxx ] )
					/ ( -listValue [ indMini ] + listValue [ indMaxx ] );

				fPhL1 = -listValue [ indMini ] * lll1 + listCoeff [ indMini ] * listPos [ indMini ];
				fPhL2 = -( 1 - listValue [ indMaxx ] ) * lll1 + ( 1 - listCoeff [ indMaxx ] ) * listPos [ indMaxx ];

				#endregion
			}

			// The array is reused when the visible Y axis count is unchanged.
			if ( m_aYAxisPosition == null || m_aYAxisPosition.Length != m_iVisibleYAxisCount )
			{
				m_aYAxisPosition = new float [ m_iVisibleYAxisCount ];
			}

			// diffY holds each axis's outward distance from its plot edge. It stays 0 in
			// non-segmented Off mode, so those axes sit right on the edge.
			double[] diffY = new double [ m_listVisibleYAxes.Count ];

			// Segmented stacking works in slots. The k-th left-side axis of every segment shares
			// slot k, and each slot takes the largest inner and outer width across segments, so
			// axes line up in columns. The right side works the same way.
			if ( bUseYAxesAsYSegments )
			{
				double[] minDiffXs = new double [ m_listVisibleYAxes.Count ];
				double[] minDiffYs = new double [ m_listVisibleYAxes.Count ];

				double[] maxDiffYs = new double [ m_listVisibleYAxes.Count ];
				double[] maxDiffXs = new double [ m_listVisibleYAxes.Count ];

				double[] diffXCur = new double [ m_listVisibleYAxes.Count ];
				double[] diffYCur = new double [ m_listVisibleYAxes.Count ];

				foreach ( int key in keysList )
				{
					if ( yAutoPlacement != YAxisAutoPlacement.Off )
					{
						List<int> lt;
						m_dictAxisSegments.TryGetValue ( key, out lt );

						double dblCurDiffY = 0;
						double dblCurDiffX = 0;

						int iMinYPos = 0;
						int iMaxXPos = 0;

						foreach ( int ind in lt )
						{
							int iInd = ind + 2;

							dblCurDiffX = listPos [ iInd ] * listCoeff [ iInd ];
							dblCurDiffY = listPos [ iInd ] - dblCurDiffX;

							// A position below 0.4 puts an axis on the left side. The same
							// threshold decides sides when offsets are mapped back and when
							// positions are assigned at the end.
							if ( listValue [ iInd ] < 0.4 )
							{
								if ( dblCurDiffX > minDiffXs [ iMinYPos ] )
									minDiffXs [ iMinYPos ] = dblCurDiffX;
								if ( dblCurDiffY > minDiffYs [ iMinYPos ] )
									minDiffYs [ iMinYPos ] = dblCurDiffY;

								iMinYPos++;
							}
							else
							{
								if ( dblCurDiffX > maxDiffXs [ iMaxXPos ] )
									maxDiffXs [ iMaxXPos ] = dblCurDiffX;
								if ( dblCurDiffY > maxDiffYs [ iMaxXPos ] )
									maxDiffYs [ iMaxXPos ] = dblCurDiffY;

								iMaxXPos++;
							}
						}
					}
				}

				{
					double dCurLeftLength = fPhL1;
					double dCurRightLength = fPhL2;

					if ( yAutoPlacement != YAxisAutoPlacement.Off )
					{
						int iStepMinDiffY = 0;
						int iStepMaxDiffX = 0;

						// Slots are chained outward from a running length that starts at fPhL1 (0
						// when placement is not Off). Slot 0 sits at offset 0. Each later slot
						// sits at the running length plus its own outer part, and the running
						// length then grows by the inner part. For example, slot 0 inner 40 and
						// slot 1 outer 5, inner 40 give offsets 0 and 45 and a total of 85.
						for ( int i = 0; i < maxDiffXs.Length; ++i )
						{
							diffYCur [ iStepMaxDiffX ] = dCurLeftLength + ( dCurLeftLength == 0 ? 0 : minDiffYs [ i ] );
							dCurLeftLength = diffYCur [ iStepMaxDiffX++ ] + minDiffXs [ i ];

							diffXCur [ iStepMinDiffY ] = dCurRightLength + ( dCurRightLength == 0 ? 0 : maxDiffXs [ i ] );
							dCurRightLength = diffXCur [ iStepMinDiffY++ ] + maxDiffYs [ i ];
						}

						foreach ( int key in keysList )
						{
							List<int> lt;
							m_dictAxisSegments.TryGetValue ( key, out lt );

							iStepMaxDiffX = iStepMinDiffY = 0;

							foreach ( int ind in lt )
							{
								// Each axis takes the offset of its slot on its own side; slot
								// numbering restarts for every segment.
								diffY [ ind ] = listValue [ ind + 2 ] < 0.4 ? diffYCur [ iStepMaxDiffX++ ] : diffXCur [ iStepMinDiffY++ ];
							}
						}
					}

					// The running lengths become the total widths the Y axes need on the left and
					// right.
					fPhL1 = dCurLeftLength;
					fPhL2 = dCurRightLength;
				}
			}
			else
			{
				if ( yAutoPlacement != YAxisAutoPlacement.Off )
				{
					fPhL2 = fPhL1 = 0;

					for ( int i = 2; i < listPos.Count; ++i )
					{
						// Stacked axes overlap on each side, so each side needs only the largest
						// overhang: (1 − position) × width × coeff on the left and position ×
						// width × (1 − coeff) on the right.
						if ( enumYAxesLayout == YAxesLayout.Stacked )
						{
							fPhL1 = Math.Max ( fPhL1, ( 1 - listValue [ i ] ) * listPos [ i ] * listCoeff [ i ] );
							fPhL2 = Math.Max ( fPhL2, listValue [ i ] * listPos [ i ] * ( 1 - listCoeff [ i ] ) );
						}
						else
						{
							// Side-by-side axes are chained outward. With two left axes at
							// position 0, each of width 50 and coeff 0.8, the first gets offset 0
							// and fPhL1 becomes 40. The second gets 40 + 50 × 0.2 = 50, and fPhL1
							// becomes 90.
							diffY [ i - 2 ] =
								fPhL1 * ( 1 - listValue [ i ] )
								+ fPhL2 * listValue [ i ]
								+ ( ( fPhL2 == 0 ) ? 0 : ( listPos [ i ] * listCoeff [ i ] * listValue [ i ] ) )
								+ ( ( fPhL1 == 0 ) ? 0 : ( listPos [ i ] * ( 1 - listCoeff [ i ] ) * ( 1 - listValue [ i ] ) ) );

							fPhL1 += ( 1 - listValue [ i ] ) * listPos [ i ] * ( fPhL1 == 0 ? listCoeff [ i ] : ( 1 ) );
							fPhL2 += listValue [ i ] * listPos [ i ] * ( fPhL2 == 0 ? ( 1 - listCoeff [ i ] ) : ( 1 ) );
						}
					}
				}
			}

			// The floor at the view's last Y label width applies only to a side that holds some
			// axis width.
			m_fTotalWidthOfYAxesOnLeft = ( float )fPhL1;
			if ( 0 < fPhL1 && m_fTotalWidthOfYAxesOnLeft < m_viewXY.m_iLastYAxisLabelWidthMax )
			{
				m_fTotalWidthOfYAxesOnLeft = m_viewXY.m_iLastYAxisLabelWidthMax;
			}

			fRightLength = ( float )fPhL2;
			if ( 0 < fPhL2 && fRightLength < m_viewXY.m_iLastYAxisLabelWidthMax )
			{
				fRightLength = m_viewXY.m_iLastYAxisLabelWidthMax;
			}

			// Automatic left and right margins are the Y axes' width on each side, raised to half
			// the outermost X axis label, then widened for a side title, vertical scroll bars and
			// legend boxes.
			if ( axisLayout != null && bAutoAdjustMargins )
			{
				float fLeftAutoMargin = m_fTotalWidthOfYAxesOnLeft;
				float fRightAutoMargin = fRightLength;

				float fMaxLeftLabel = 0;
				float fMaxRightLabel = 0;

				// Outermost X axis labels may need extra space at the sides
				for ( int i = 0; i < m_iVisibleXAxisCount; i++ )
				{
					ElvaRo.WPF.ChartingMVVM.Axes.AxisX axisX = m_listVisibleXAxes [ i ];
					if ( axisX.m_bLabelsVisible )
					{
						// MinStep is reset on both page settings, and muddz is rerun against the
						// plot width these margins leave. The first and last entries of mudde are
						// then compared, halved, with the side margins; a reversed axis swaps
						// them.
						axisX.m_drawingSettings.PageSettings0.MinStep = double.MinValue;
						axisX.m_drawingSettings.PageSettings1.MinStep = double.MinValue;
						axisX.muddz ( axisLayout, i, axisX.m_dMinimum, axisX.m_dMaximum, amxcp, ( int )( m_iClientSizeW - fLeftAutoMargin - fRightAutoMargin ) );

						float fFirstLabel = 0;
						float fLastLabel = 0;

						if ( 0 < axisX.mudde.Count )
						{
							fFirstLabel = axisX.mudde [ 0 ];
							fLastLabel = axisX.mudde [ axisX.mudde.Count - 1 ];
						}

						if ( axisX.m_bReversed )
						{
							fMaxRightLabel = Math.Max ( fMaxRightLabel, fFirstLabel );
							fMaxLeftLabel = Math.Max ( fMaxLeftLabel, fLastLabel );
						}
						else
						{
							fMaxRightLabel = Math.Max ( fMaxRightLabel, fLastLabel );
							fMaxLeftLabel = Math.Max ( fMaxLeftLabel, fFirstLabel );
						}
					}
				}

				// For example, a Y axis width of 30 and a first entry of 80 give 80 / 2 = 40 > 30,
				// so the left margin becomes 40.
				if ( fLeftAutoMargin < fMaxLeftLabel / 2 )
				{
					newLeft = ( int )( fMaxLeftLabel / 2 );
				}
				else
				{
					newLeft = ( int )fLeftAutoMargin;
				}

				if ( fRightLength < fMaxRightLabel / 2 )
				{
					newRight = ( int )( fMaxRightLabel / 2 );
				}
				else
				{
					newRight = ( int )fRightLength;
				}

				// Handle chart title autoplacement for titles at the sides.
				if ( m_title != null && m_title.m_bVisible &&
					( m_title.m_enumAlign == ChartTitleAlignment.LeftCenter ||
					m_title.m_enumAlign == ChartTitleAlignment.RightCenter ) )
				{
					float maxCurrentHeight = 0;
					if ( m_title != null && m_title.m_bVisible && !m_title.m_bDraggedByUser )
					{
						// A side title is measured by its width, and the cached size is replaced
						// on each pass unless the user has dragged the title. The whole width is
						// added to that side's margin.
						m_title.m_fAxisTitleSize =
							AxisX.CalculateSizeOfString ( m_title.m_strTitleText, m_title.m_font,
							m_title.m_dAngle, amxcp ).Width;
					}
					maxCurrentHeight = m_title.m_fAxisTitleSize;

					if ( m_title.m_enumAlign == ChartTitleAlignment.LeftCenter )
					{
						newLeft += ( int )maxCurrentHeight;
					}
					else
					{
						newRight += ( int )maxCurrentHeight;
					}
				}

				if ( m_listVerticalScrollBars != null )
				{
					// A vertical scroll bar needs its X offset plus its width plus a border on
					// each side. The side margin takes the larger of that and its current value.
					foreach ( VerticalScrollBar vsb in m_listVerticalScrollBars )
					{
						if ( vsb.m_alignment == VerticalScrollBarAlignment.LeftToGraph )
						{
							int tmp = ( int )( vsb.m_offset.X + vsb.m_size.Width + vsb.m_border.m_dWidth * 2 );
							if ( tmp > newLeft )
							{
								newLeft = tmp;
							}
						}
						else if ( vsb.m_alignment == VerticalScrollBarAlignment.RightToGraph )
						{
							int tmp = ( int )( vsb.m_offset.X + vsb.m_size.Width + vsb.m_border.m_dWidth * 2 );
							if ( tmp > newRight )
							{
								newRight = tmp;
							}
						}
					}
				}

				// In automatic mode, the legend box widths are added on top of the margin. In the
				// manual branch below, they only act as a minimum.
				if ( m_viewXY.m_bAutoSpaceLegendBoxes )
				{
					newLeft += ( int )m_legendBoxLayoutCalculator.m_fMaxLeftLegendBoxWidth;
					newRight += ( int )m_legendBoxLayoutCalculator.m_fMaxRightLegendBoxWidth;
				}
			}
			else
			{
				// Without automatic adjustment, the configured left and right margins are used,
				// and each Y axis gets back the placement it saved. The restore flag is cleared
				// only when at least one Y axis is visible.
				newLeft = ( int )m_viewXY.m_margins.Left;
				newRight = ( int )m_viewXY.m_margins.Right;

				if ( m_viewXY.m_bAutoSpaceLegendBoxes )
				{
					if ( newLeft < ( int )m_legendBoxLayoutCalculator.m_fMaxLeftLegendBoxWidth )
						newLeft = ( int )m_legendBoxLayoutCalculator.m_fMaxLeftLegendBoxWidth;
					if ( newRight < ( int )m_legendBoxLayoutCalculator.m_fMaxRightLegendBoxWidth )
						newRight = ( int )m_legendBoxLayoutCalculator.m_fMaxRightLegendBoxWidth;
				}

				for ( int i = 0; i < m_listVisibleYAxes.Count; ++i )
				{
					m_listVisibleYAxes [ i ].RestorePlacement ();

					m_bRestoreYAxisProperties = false;
				}
			}

			// Left axes are placed at the left margin minus their offset, and right axes at the
			// right plot edge plus it. With a left margin of 90 and offsets 0 and 50, the x
			// positions are 90 and 40.
			double dRightEdge = m_iClientSizeW - newRight;
			for ( int i = 0; i < m_listVisibleYAxes.Count; ++i )
			{
				double dOffset = diffY [ i ];
				m_aYAxisPosition [ i ] = ( float )( listValue [ i + 2 ] < 0.4 ? newLeft - dOffset : dRightEdge + dOffset );
			}

			// All four final margins are written to both the control and the view, so later
			// drawing reads the same values from either.
			m_iMarginLeft = newLeft;
			m_iMarginTop = newTop;
			m_iMarginRight = newRight;
			m_iMarginBottom = newBottom;

			m_viewXY.m_iMarginLeft = newLeft;
			m_viewXY.m_iMarginTop = newTop;
			m_viewXY.m_iMarginBottom = newBottom;
			m_viewXY.m_iMarginRight = newRight;

			// The comparison is with the control's margins on entry to this method, not with the
			// view's configured margins.
			if ( prevLeft != newLeft || prevRight != newRight || prevTop != newTop || prevBottom != newBottom )
			{
				m_viewXY.FreeAllSeriesDrawData ( false ); // New area
				return true;
			}

			return false;
		}

        // The automatic margins for the XY view, under its callers' name (LightningChart.XYRendering CalculateAutomaticMarginsForViewXY, the GDI path in
        // LanneRen.RenderingJobs). It calls UpdateAxesLayoutAndMargins.
        /// <summary>
        /// Recomputes axis draw data and graph segment information when the number of visible axes
        /// or any view margin changed since the previous values. A further pass runs when
        /// m_bUpdateAutomaticMargins is set, either by earlier code or by the steps below.
        /// </summary>
        private void CalculateAutomaticMarginsForViewXY(int iVisibleXAxisPrevCount, int iVisibleYAxisPrevCount, int iMarginL, int iMarginR, int iMarginT, int iMarginB, YAxesLayout yAxesLayout)
        {
	        // The boolean result is not used here. The change test below compares visible axis
	        // counts and view margins with the values the caller passes in.
	        this.UpdateAxesLayoutAndMargins(yAxesLayout);

            if ((m_iVisibleXAxisCount != iVisibleXAxisPrevCount) || (m_iVisibleYAxisCount != iVisibleYAxisPrevCount) ||
		        (iMarginL != m_viewXY.m_iMarginLeft) ||
		        (iMarginT != m_viewXY.m_iMarginTop)  ||
		        (iMarginR != m_viewXY.m_iMarginRight) ||
		        (iMarginB != m_viewXY.m_iMarginBottom) )
            {
		        // Axis draw data depends on the axis counts and margins, so it is always rebuilt
		        // after a change, and the axis bounds are recalculated.
		        m_viewXY.FreeAxesDrawData();
		        bool freeDrawDataForSeries = m_viewXY.CalculateAxesXYBounds();
                if (freeDrawDataForSeries)
                {
                    // Layout of series inside chart has changed. Free drawdata from series.
                    m_viewXY.FreeAllSeriesDrawData(false);
                    // Make another layout loop. This is needed to get correct heights for series.
                    m_bUpdateAutomaticMargins = true;
                }

                if(m_viewXY.m_bAutoSpaceLegendBoxes)
                {
                    // Re-laying out auto-spaced legend boxes for the new margins can change their
                    // sizes. A second layout pass is requested so the margins include the updated
                    // sizes.
                    m_legendBoxLayoutCalculator.CalculateLayoutForLegendBoxesAutoSpaced();

                    m_bUpdateAutomaticMargins = true;
                }
            }

            if(m_bUpdateAutomaticMargins)
            {
                m_viewXY.FreeAxesDrawData();
                // The graph segment info is refreshed before the extra pass so that pass uses
                // current segments, and again afterwards to match the final margins. Clearing the
                // flag limits each call to one extra pass.
                m_viewXY.m_drawRoundGsdi = m_viewXY.GetGraphSegmentInfo();

                //Then recalculate margins because of this run.
                UpdateAxesLayoutAndMargins(yAxesLayout);

                m_viewXY.m_drawRoundGsdi = m_viewXY.GetGraphSegmentInfo();

                m_bUpdateAutomaticMargins = false;
            }
        }
	}
}
