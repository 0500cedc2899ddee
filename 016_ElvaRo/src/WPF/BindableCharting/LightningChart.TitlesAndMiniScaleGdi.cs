/*
 * Builds the GDI-path pieces of an XY chart. It places Y axis titles, including titles the user
 * has dragged, turns tick coordinates into grid line endpoints, and draws the mini scale next to a
 * Y axis. It also draws rotated filled and bordered rectangles, the graph border, the graph
 * background and the control background. Text is not drawn here: title and mini-scale label items
 * are appended to batch lists passed by ref, with shadow items added ahead of each main item.
 * Rectangles and lines go straight to m_rdGDI. All placement math reads the shared m_viewXY
 * margins and m_iClientSizeW/H, and text sizes come from m_measureString.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ElvaRo.Common.InternalEnums;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.Annotations;
using ElvaRo.WPF.BindableCharting.Views.ViewXY;
using ElvaRo.RenderingDefinitions;
using InternalEnums = ElvaRo.Common.InternalEnums;

namespace ElvaRo.WPF.BindableCharting
{
	#region XYAxis-TitlesExtended
	public sealed partial class LightningChart:ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
	{
		#region AddTitlesToTextBatchGDI
		/// <summary>
		/// Chooses an anchor point and a text alignment from the title's vertical and horizontal
		/// settings. It builds one batch item, appends its shadow items and then the item itself to
		/// batchList, and returns the item. Top pairs the axis top with Far alignment and Bottom
		/// pairs the axis bottom with Near, so the text extends toward the inside of the axis span.
		/// </summary>
		private RenderingDefinitions.BatchTextDrawItem AddYAxisTitleToTextBatchGDI(AxisY axisY, Titles.AxisYTitle title
			, int axisLineX, float axisLineTopY, float axisLineBottomY, ref List<RenderingDefinitions.BatchTextDrawItem> batchList)
		{
			float pointY;
			int pointX;
			Alignment axisTitleAlignmentVertical;

			if(title.m_enumVertAlign == YAxisTitleAlignmentVertical.Top)
			{
				pointY = axisLineTopY;
				axisTitleAlignmentVertical = Alignment.Far;
			}
			else if(title.m_enumVertAlign == YAxisTitleAlignmentVertical.Center)
			{
				// Midpoint of the axis line; for example, top 40 and bottom 240 give 140.
				pointY = (axisLineTopY+axisLineBottomY)/2;
				axisTitleAlignmentVertical = Alignment.Center;
			}
			else if(title.m_enumVertAlign == YAxisTitleAlignmentVertical.Bottom)
			{
				pointY = axisLineBottomY;
				axisTitleAlignmentVertical = Alignment.Near;
			}
			else
			{
				// Any other vertical setting anchors the title at the screen coordinate of
				// m_dAlignToValue on this Y axis.
				pointY = axisY.ValueToCoordNonDPI(title.m_dAlignToValue);
				axisTitleAlignmentVertical = Alignment.Center;
			}

			Alignment axisTitleAlignmentHorizontal;

			if(title.m_enumHorizAlign == YAxisTitleAlignmentHorizontal.Left)
			{
				// Left moves the anchor m_iDistanceFromAxis pixels left of the axis line; for
				// example, axisLineX 100 and distance 10 give 90. Right mirrors this to the other
				// side.
				pointX = axisLineX - title.m_iDistanceFromAxis;
				axisTitleAlignmentHorizontal = Alignment.Near;
			}
			else if(title.m_enumHorizAlign == YAxisTitleAlignmentHorizontal.Center)
			{
				pointX = axisLineX;
				axisTitleAlignmentHorizontal = Alignment.Center;
			}
			else
			{
				pointX = axisLineX + title.m_iDistanceFromAxis;
				axisTitleAlignmentHorizontal = Alignment.Far;
			}

			// Rounds pointY by adding 0.5 and truncating, so 139.6 becomes 140 and 139.4 becomes
			// 139.
			RenderingDefinitions.PointFloat pointFTextLocation = new RenderingDefinitions.PointFloat(pointX, (int)(pointY + 0.5));

			if(title.m_bDraggedByUser)
			{
				// Measures the text before the dragged-location calculation, because that
				// calculation centers the text using m_rectTextMeasured.Width.
				title.m_rectTextMeasured = m_measureString(title.m_strTitleText, title.m_font);
				// For a dragged title, both the location and the two alignments are replaced
				// through the ref parameters.
				pointFTextLocation = this.CalculateDraggedTitleLocationGDI(title, ref axisTitleAlignmentVertical, ref axisTitleAlignmentHorizontal).ToRenderingType();
			}

			RenderingDefinitions.BatchTextDrawItem textBatchItem = new RenderingDefinitions.BatchTextDrawItem(axisY, title, title.m_strTitleText, pointFTextLocation, title.m_font, title.m_color
				, (RenderingDefinitions.Alignment)axisTitleAlignmentHorizontal, (RenderingDefinitions.Alignment)axisTitleAlignmentVertical, title.m_dAngle, ref title.m_rectTextMeasured);

			textBatchItem.m_rectFTextMeasured = m_measureString(title.m_strTitleText, title.m_font);

			batchList.AddRange(title.m_shadow.MakeShadowBatchTextDrawItems(textBatchItem));
			batchList.Add(textBatchItem);

			return textBatchItem;
		}
			#region CalculateDraggedTitleLocation
		/// <summary>
		/// Returns the on-screen location of a title the user has dragged. It starts from the drag
		/// start position plus the mouse offset. When a data-value position was recorded (its X is
		/// not NaN), that position takes over and is mapped back through the axes. Vertical
		/// alignment is always forced to Center. A series-owned title whose series lacks a usable X
		/// or Y axis gets (0,0).
		/// </summary>
		private PointFloat CalculateDraggedTitleLocationGDI(Titles.BorderedFilledTitle title, ref Alignment textVertAlign, ref Alignment textHorizAlign)
		{
			textVertAlign = Alignment.Center;
			PointFloat pointFNewLocation = new PointFloat(title.m_iDragStartItemPositionX + title.m_iMouseMoveOffsetFromDownX,
				title.m_iDragStartItemPositionY + title.m_iMouseMoveOffsetFromDownY);

			if(!ChartTools.IsNaN(title.m_pointMouseMoveValuePosition.m_X))
			{
				// Default Y is a stored ratio of the height above the bottom margin. For example,
				// height 600, bottom margin 50 and ratio 0.5 give 275.
				float iYOutside = (m_iClientSizeH - m_viewXY.m_iMarginBottom) * title.m_fMouseYRatioOutsideGraph;

				AxisX axisX = null;
				if(m_viewXY.m_listXAxes != null && m_viewXY.m_listXAxes.Count > 0)
				{
					// Uses the chart's first X axis as a fallback when the owner does not supply
					// its own.
					axisX = m_viewXY.m_listXAxes[0];
				}

				bool bLockAutoPosition = false;

				if(title.m_owner is SeriesXY.SeriesBaseXY)
				{
					SeriesXY.SeriesBaseXY ownerSeries = title.m_owner as SeriesXY.SeriesBaseXY;
					if(ownerSeries.m_axisX != null)
					{
						axisX = ownerSeries.m_axisX;
					}
					if(axisX == null)
					{
						return new PointFloat(0,0); // can't calculate to screen coords without axisX
					}
					if(ownerSeries.m_axisY != null)
					{
						// For series titles, Y comes from the series' own Y axis, mapping the
						// stored value position.
						iYOutside = ownerSeries.m_axisY.ValueToCoordNonDPI(title.m_pointMouseMoveValuePosition.m_Y);
					}
					else
					{
						return new PointFloat(0,0); // can't calculate to screen coords without axisY
					}

					if(title is Titles.SeriesTitle)
					{
						// Only SeriesTitle and PolygonSeriesTitle carry the lock flag; every other
						// title keeps it false.
						bLockAutoPosition = (title as Titles.SeriesTitle).m_bLockAutoPosition;
					}
					else if(title is Titles.PolygonSeriesTitle)
					{
						bLockAutoPosition = (title as Titles.PolygonSeriesTitle).m_bLockAutoPosition;
					}
				}

				if(bLockAutoPosition)
				{
					// Locked titles follow the data X value and are centered horizontally by
					// subtracting half the measured text width.
					pointFNewLocation = new PointFloat(axisX.ValueToCoordNonDPI(title.m_pointMouseMoveValuePosition.m_X, false, null) - title.m_rectTextMeasured.Width/2, iYOutside);
				}
				else if(title.m_bMouseXAtLeftOfGraph)
				{
					// Mouse left of the graph places the text at a ratio of the left margin. For
					// example, ratio 0.5, margin 80 and width 40 give x 20.
					pointFNewLocation = new PointFloat(title.m_fMouseXRatioOutsideGraph*m_viewXY.m_iMarginLeft - title.m_rectTextMeasured.Width/2, iYOutside);
				}
				else if(title.m_bMouseXAtRightOfGraph)
				{
					// Mouse right of the graph places the text within the right margin. For
					// example, width 800, right margin 60, ratio 0.5 and text width 40 give 740 +
					// 30 - 20 = 750.
					pointFNewLocation = new PointFloat(m_iClientSizeW - m_viewXY.m_iMarginRight + title.m_fMouseXRatioOutsideGraph*m_viewXY.m_iMarginRight - title.m_rectTextMeasured.Width/2, iYOutside);
				}
				else
				{
					// Inside the graph, Y is remapped through the chart's first Y axis when one
					// exists, overriding the series Y computed above.
					if(m_viewXY.m_listYAxes != null && m_viewXY.m_listYAxes.Count > 0)
					{
						iYOutside = m_viewXY.m_listYAxes[0].ValueToCoordNonDPI(title.m_pointMouseMoveValuePosition.m_Y);
					}

					pointFNewLocation = new PointFloat(axisX.ValueToCoordNonDPI(title.m_pointMouseMoveValuePosition.m_X, false, null) - title.m_rectTextMeasured.Width/2, iYOutside);
				}
			}

			// Any angle that is not a multiple of 360 shifts the point right by half the text
			// width and uses Center alignment. For example, 90 shifts and 720 does not; unrotated
			// text keeps Far alignment.
			if((title.m_dAngle%360)!=0)	//Title Angle
			{
				pointFNewLocation.X += title.m_rectTextMeasured.Width/2;
				textHorizAlign = Alignment.Center;
			}
			else
				textHorizAlign = Alignment.Far;


			// Each call made while the title is in the Drag state increments m_iActiveEffectCount.
			if(title.m_interactionState == UserInteractiveObject.InteractionState.Drag)
			{
				m_iActiveEffectCount++;
			}


			return pointFNewLocation;
		}
		#endregion CalculateDraggedTitleLocation
		#endregion AddTitlesToTextBatchGDI

		#region Draw GDI
		/// <summary>
		/// Consumes tick points in pairs, and each pair becomes one grid line running across the
		/// plot area between the margins. The result holds length/2*2 points, so an odd trailing
		/// tick is dropped: 5 ticks give 4 points, which is 2 lines. Null or fewer than 2 ticks
		/// return null.
		/// </summary>
		private PointFloat[] MakeGridLinesFromTickCoordsGDI(PointFloat[] tickPoints, bool isXAxis)
		{
			if(tickPoints == null)
				return null;

			int length = tickPoints.Length;

			//Make grid lines from ticks
			float startXY=0;
			float stopXY=0;

			if(isXAxis)
			{
				// X axis grid lines are vertical and run from the top margin to the bottom edge of
				// the plot area; Y axis lines run horizontally from the left margin to the right
				// edge.
				startXY = m_viewXY.m_iMarginTop;
				stopXY = m_iClientSizeH - m_viewXY.m_iMarginBottom;
			}
			else
			{
				startXY = m_viewXY.m_iMarginLeft;
				stopXY = m_iClientSizeW - m_viewXY.m_iMarginRight;
			}
			int halfLength = length / 2;
			PointFloat[] arGridPoints = null;
			if (halfLength!=0)
			{
				arGridPoints = new PointFloat[halfLength * 2];
				int counter = 0;
				for(int i = 0; i + 1 < length; i+=2)
				{
					if(isXAxis)
					{
						// Only the X of each tick is kept; Y is replaced with the plot area's
						// edges.
						arGridPoints[counter].X = tickPoints[i].X;
						arGridPoints[counter++].Y = startXY;
						arGridPoints[counter].X = tickPoints[i+1].X;
						arGridPoints[counter++].Y = stopXY;
					}
					else
					{
						arGridPoints[counter].X = startXY;
						arGridPoints[counter++].Y = tickPoints[i].Y;
						arGridPoints[counter].X = stopXY;
						arGridPoints[counter++].Y = tickPoints[i + 1].Y;
					}
				}
			}
			return arGridPoints;
		}


		/// <summary>
		/// Draws a bar-and-cap scale showing one X value range and one Y value range in pixels. The
		/// bars and caps go straight to m_rdGDI, while the text labels are appended to
		/// batchListLabels. Position comes either from an alignment inside the plot area or from
		/// explicit top-left axis values.
		/// </summary>
		private void DrawMiniScaleGDI(AxisY axisY, float lineYStart, float lineYStop, 
			int sameAlignShiftX, int sameAlignShiftY, ref List<RenderingDefinitions.BatchTextDrawItem> batchListLabels)
		{
			// Uses the first X axis whenever the X axis list is non-null.
			AxisX axisX = (m_viewXY.m_listXAxes != null) ? m_viewXY.m_listXAxes[0] : null;

			// Ranges and formats are recomputed only while either format string is empty. The out
			// parameters of CalculateUserFriendlyScaleRange fill the formats, so later calls reuse
			// the stored ranges.
			if(string.IsNullOrEmpty(axisY.m_miniScale.m_strXValueFormat) || string.IsNullOrEmpty(axisY.m_miniScale.m_strYValueFormat))
			{
				// The goal range is the value span covered by half the preferred width or height.
				axisY.m_miniScale.m_dXGoalValueRange = m_viewXY.PixelRangeToValueRange(axisX, (int)axisY.m_miniScale.m_preferredSize.m_dWidth/2, 0);
				axisY.m_miniScale.m_dYGoalValueRange = m_viewXY.PixelRangeToValueRange(axisY, 0, (int)axisY.m_miniScale.m_preferredSize.m_dHeight/2);
				if(axisY.m_miniScale.m_dYGoalValueRange < 0)
				{
					// Forced positive so that the axis direction does not flip the sign of the Y
					// range.
					axisY.m_miniScale.m_dYGoalValueRange = -axisY.m_miniScale.m_dYGoalValueRange;
				}
				axisY.m_miniScale.m_dValueRangeX = AxisBase.CalculateUserFriendlyScaleRange(axisY.m_miniScale.m_dXGoalValueRange, out axisY.m_miniScale.m_strXValueFormat, UserFriendlyScaleCalcCondition.Nearest, ScaleMultipleFlags.Default | ScaleMultipleFlags.AllowFourths);
				axisY.m_miniScale.m_dValueRangeY = AxisBase.CalculateUserFriendlyScaleRange(axisY.m_miniScale.m_dYGoalValueRange, out axisY.m_miniScale.m_strYValueFormat, UserFriendlyScaleCalcCondition.Nearest, ScaleMultipleFlags.Default | ScaleMultipleFlags.AllowFourths);
			}

			// Pixel spans are the screen distance between value 0 and the range; they are made
			// non-negative below.
			int pixelSpanX = (int)(axisX.ValueToCoordNonDPI(axisY.m_miniScale.m_dValueRangeX) - axisX.ValueToCoordNonDPI(0)); 
			int pixelSpanY = (int)(axisY.ValueToCoordNonDPI(axisY.m_miniScale.m_dValueRangeY) - axisY.ValueToCoordNonDPI(0));

			if(pixelSpanX < 0)
				pixelSpanX = -pixelSpanX;

			if(pixelSpanY < 0)
				pixelSpanY = -pixelSpanY;


			int drawX=0;
			float drawY=0;

			// NaN means the scale is placed by alignment plus offset plus sameAlignShiftX.
			// Otherwise drawX is the axis coordinate of m_dTopLeftX, and no offset or shift is
			// applied.
			if(ChartTools.IsNaN(axisY.m_miniScale.m_dTopLeftX))
			{

				if(axisY.m_miniScale.m_enumHorizAlign == AlignmentHorizontal.Left)
				{
					drawX = m_viewXY.m_iMarginLeft + axisY.m_miniScale.m_offset.X;
				}
				else if(axisY.m_miniScale.m_enumHorizAlign == AlignmentHorizontal.Center)
				{
					// Centers the scale in the plot area. For example, left margin 50, width 850,
					// right margin 50, span 100 and offset 0 give (50 + 800)/2 - 50 = 375.
					drawX = (m_viewXY.m_iMarginLeft + m_iClientSizeW - m_viewXY.m_iMarginRight)/2 + axisY.m_miniScale.m_offset.X - (int)(pixelSpanX/2);
				}
				else if(axisY.m_miniScale.m_enumHorizAlign == AlignmentHorizontal.Right)
				{
					// Right alignment ends the scale at the plot area's right edge.
					drawX = m_iClientSizeW - m_viewXY.m_iMarginRight + axisY.m_miniScale.m_offset.X - pixelSpanX;
				}

				drawX += sameAlignShiftX;
			}
			else
				drawX = (int)axisX.ValueToCoordNonDPI(axisY.m_miniScale.m_dTopLeftX);
			
			if(ChartTools.IsNaN(axisY.m_miniScale.m_dTopLeftY))
			{
				if(axisY.m_miniScale.m_enumVertAlign == AlignmentVertical.Top)
				{
					drawY = lineYStart + axisY.m_miniScale.m_offset.Y;
				}
				else if(axisY.m_miniScale.m_enumVertAlign == AlignmentVertical.Center)
				{
					// Vertical centering between lineYStart and lineYStop, minus half the Y span.
					drawY = (lineYStart + lineYStop)/2 + axisY.m_miniScale.m_offset.Y - pixelSpanY/2;
				}
				else if(axisY.m_miniScale.m_enumVertAlign == AlignmentVertical.Bottom)
				{
					drawY = lineYStop + axisY.m_miniScale.m_offset.Y - pixelSpanY;
				}

				drawY += sameAlignShiftY;
			}
			else
				drawY = axisY.ValueToCoordNonDPI(axisY.m_miniScale.m_dTopLeftY);
		
			// Thickness in pixels of each end cap; it is also subtracted from bar lengths so that
			// caps and bars do not overlap.
			int PIXELS_FOR_SCALELABEL = 1;

			int arrowHeadLength = 2;
			// Cross-cap length spans the bar thickness plus 2 pixels each side; thickness 3 gives
			// 7.
			int arrowHeadHeight = axisY.m_miniScale.m_iThickness + 2 * arrowHeadLength;

			if(axisY.m_miniScale.m_bShowY)
			{
							// A logarithmic Y axis only posts an information message and skips the
							// Y part; the X part below still runs.
							if(axisY.m_scaleType == ScaleType.Logarithmic)
							{
								this.HandleChartMessage(MessageSeverity.Information,
									MessageType.InvalidLogAxisOperation,
									this,
									"Can't use miniscale Y dimension, because Y axis is logarithmic.","",false, null);
							}
							else
							{
								// The vertical bar sits between the caps. With Center direction it
								// loses a second pixel for the bottom cap.
								int iMiniScaleHeight = pixelSpanY - PIXELS_FOR_SCALELABEL;
								if(axisY.m_miniScale.m_enumDirection == VerticalDirection.Center)
								{
									iMiniScaleHeight -= PIXELS_FOR_SCALELABEL;
								}

								m_rdGDI.DrawRect(new RenderingDefinitions.RectangleRD(drawX, drawY + PIXELS_FOR_SCALELABEL, 
									axisY.m_miniScale.m_iThickness, iMiniScaleHeight), axisY.m_miniScale.m_color);

								// Top cap centered on the bar. With thickness 3 and cap length 7,
								// integer division gives x = drawX - 3 + 1 = drawX - 2.
								m_rdGDI.DrawRect(new RenderingDefinitions.RectangleRD(drawX - arrowHeadHeight / 2 + axisY.m_miniScale.m_iThickness / 2, drawY,
									arrowHeadHeight, PIXELS_FOR_SCALELABEL), axisY.m_miniScale.m_color);

								int lastArrowHeadHeight = arrowHeadLength;
								// The bottom cap is full length only when no X bar joins it, that
								// is, when X is hidden or the direction is Center; otherwise it is
								// only arrowHeadLength wide.
								if(axisY.m_miniScale.m_bShowX == false || axisY.m_miniScale.Direction == VerticalDirection.Center)
								{
									lastArrowHeadHeight = arrowHeadHeight;
								}
								m_rdGDI.DrawRect(new RenderingDefinitions.RectangleRD(drawX - arrowHeadHeight / 2 + axisY.m_miniScale.m_iThickness / 2, 
									drawY+pixelSpanY - PIXELS_FOR_SCALELABEL, lastArrowHeadHeight, PIXELS_FOR_SCALELABEL), axisY.m_miniScale.m_color);

								if(axisY.m_miniScale.m_labelY.m_bVisible)
								{
									// Label text is the range formatted with the stored format, a
									// space, then the Y axis units title.
									string strLabelY = axisY.m_miniScale.m_dValueRangeY.ToString(axisY.m_miniScale.m_strYValueFormat) + " "
										+ axisY.m_units.m_strTitleText;

									Alignment alignTextVert = Alignment.Center;
									Alignment alignTextHoriz = Alignment.Near;
									// The label sits m_iDistance pixels left of the bar with Near
									// horizontal alignment.
									int pointXText = drawX - axisY.m_miniScale.m_labelY.m_iDistance;

									float pointYText=0;
									// The label alignment is mapped inversely to text alignment:
									// Near anchors at the bar top with Far vertical alignment, and
									// Far anchors at the bottom with Near.
									if(axisY.m_miniScale.m_labelY.m_enumAlign == Alignment.Near)
									{
										alignTextVert = Alignment.Far;
										pointYText = drawY;
									}
									else if(axisY.m_miniScale.m_labelY.m_enumAlign == Alignment.Center)
									{
										alignTextVert = Alignment.Center;
										pointYText = drawY + pixelSpanY/2;
									}
									else if(axisY.m_miniScale.m_labelY.m_enumAlign == Alignment.Far)
									{
										alignTextVert = Alignment.Near;
										pointYText = drawY + pixelSpanY;
									}

									RenderingDefinitions.SharedFont sFont = axisY.m_miniScale.m_labelY.m_font;
									RenderingDefinitions.BatchTextDrawItem textBatchItem = new RenderingDefinitions.BatchTextDrawItem(axisY.m_miniScale.m_labelY, null, strLabelY,
										new RenderingDefinitions.PointFloat(pointXText, pointYText), sFont, axisY.m_miniScale.m_labelY.m_color,
										(RenderingDefinitions.Alignment)alignTextHoriz, (RenderingDefinitions.Alignment)alignTextVert, axisY.m_miniScale.m_labelY.m_dAngle, ref axisY.m_miniScale.m_labelY.m_rectTextMeasured);

									batchListLabels.AddRange(axisY.m_miniScale.m_labelY.m_shadow.MakeShadowBatchTextDrawItems(textBatchItem));
									batchListLabels.Add(textBatchItem);

									// After the item is queued, the label is measured and its
									// background rectangle is built around the item's computed
									// center point. That rectangle is drawn at once with a
									// centered anchor and no clipping.
									axisY.m_miniScale.m_labelY.m_rectTextMeasured = m_measureString(strLabelY, axisY.m_miniScale.m_labelY.m_font);
									PointFloat ptNewTextPosition = this.CalcCenterPointOfBatchTextDrawItem(textBatchItem, m_measureString).ToChartType();
									RenderingDefinitions.RectangleRD rectDraw = new RenderingDefinitions.RectangleRD(ptNewTextPosition.X - axisY.m_miniScale.m_labelY.m_rectTextMeasured.Width/2,
										ptNewTextPosition.Y - axisY.m_miniScale.m_labelY.m_rectTextMeasured.Height/2,
										axisY.m_miniScale.m_labelY.m_rectTextMeasured.Width, axisY.m_miniScale.m_labelY.m_rectTextMeasured.Height);

									this.DrawRectFillRotatedBorderedGDI(rectDraw, new RenderingDefinitions.PointFloat(0.5f, 0.5f), 
										axisY.m_miniScale.m_labelY.m_fill, false, RenderingDefinitions.RectangleRD.Empty,
										axisY.m_miniScale.m_labelY.m_dAngle, axisY.m_miniScale.m_labelY.m_border.m_style, (float)axisY.m_miniScale.m_labelY.m_border.m_dWidth,
										axisY.m_miniScale.m_labelY.m_border.m_color1, axisY.m_miniScale.m_labelY.m_border.m_color2);
								}
							}
			}

			if(axisY.m_miniScale.m_bShowX)
			{
				// A logarithmic X axis posts a message and returns, which ends the whole method.
				if(axisX.m_scaleType == ScaleType.Logarithmic)
				{
					this.HandleChartMessage(MessageSeverity.Information,
						MessageType.InvalidLogAxisOperation,
						this,
						"Can't use miniscale X dimension, because X axis is logarithmic.","",false, null);
					return;
				}

				float drawYLine = drawY;

				bool bAddArrowHeadY = true;
				// With Center direction and a visible Y bar, the X bar crosses the middle of the Y
				// bar and gets no left cap.
				if(axisY.m_miniScale.m_enumDirection == VerticalDirection.Center && axisY.m_miniScale.m_bShowY)
				{
					drawYLine = drawY + pixelSpanY/2 - axisY.m_miniScale.m_iThickness/2;
					bAddArrowHeadY = false;
				}
				else if(axisY.m_miniScale.m_enumDirection == VerticalDirection.N)
				{
					// N direction puts the X bar at the bottom of the Y span; other directions
					// leave it at drawY.
					drawYLine = drawY + pixelSpanY - axisY.m_miniScale.m_iThickness;
				}

				// The X bar starts right of the Y bar, so its width excludes the bar thickness and
				// the right cap.
				int iMiniScaleWidth = pixelSpanX - axisY.m_miniScale.m_iThickness - PIXELS_FOR_SCALELABEL;
				int drawXLine = drawX + axisY.m_miniScale.m_iThickness;

				float arrowHeadYStartPos = drawY + pixelSpanY;
				int arrowHeadSideHeight = arrowHeadLength;
				// Without a Y bar, the X bar runs between two caps, and the left cap is a
				// full-length cross-cap centered on the bar.
				if(axisY.m_miniScale.m_bShowY == false)
				{
					drawXLine = drawX + PIXELS_FOR_SCALELABEL;
					iMiniScaleWidth = pixelSpanX - 2 * PIXELS_FOR_SCALELABEL;
					arrowHeadYStartPos = drawYLine - arrowHeadHeight/2 + axisY.m_miniScale.m_iThickness/2;
					arrowHeadSideHeight = arrowHeadHeight;
				}
				// draw x axis
				m_rdGDI.DrawRect(new RenderingDefinitions.RectangleRD(drawXLine, drawYLine, 
					iMiniScaleWidth, axisY.m_miniScale.m_iThickness), axisY.m_miniScale.m_color);

				// draw x axis start
				if(bAddArrowHeadY)
				{
					m_rdGDI.DrawRect(new RenderingDefinitions.RectangleRD(drawX, arrowHeadYStartPos,
						PIXELS_FOR_SCALELABEL, arrowHeadSideHeight), axisY.m_miniScale.m_color);
				}

				// draw x axis end
				m_rdGDI.DrawRect(new RenderingDefinitions.RectangleRD(drawX + pixelSpanX - PIXELS_FOR_SCALELABEL,
					drawYLine - arrowHeadHeight/2 + axisY.m_miniScale.m_iThickness/2,
					PIXELS_FOR_SCALELABEL, arrowHeadHeight), axisY.m_miniScale.m_color);


				// labels
				if(axisY.m_miniScale.m_labelX.m_bVisible)
				{
					string strLabelX = axisY.m_miniScale.m_dValueRangeX.ToString(axisY.m_miniScale.m_strXValueFormat) + " "
						+ axisX.m_units.m_strTitleText;

					// The X label's vertical text alignment is taken directly from its configured
					// alignment. Near places it m_iDistance above the bar and Far places it that
					// distance below.
					Alignment alignTextVert = axisY.m_miniScale.m_labelX.m_enumAlign;
					Alignment alignTextHoriz = Alignment.Center;
					// Horizontally centered over the X span.
					int pointXText = drawX + pixelSpanX/2;

					float pointYText=0;
					if(axisY.m_miniScale.m_labelX.m_enumAlign == Alignment.Near)
					{
						pointYText = drawYLine - axisY.m_miniScale.m_labelX.m_iDistance;
					}
					else if(axisY.m_miniScale.m_labelX.m_enumAlign == Alignment.Center)
					{
						pointYText = drawYLine + axisY.m_miniScale.m_iThickness/2;
					}
					else if(axisY.m_miniScale.m_labelX.m_enumAlign == Alignment.Far)
					{
						pointYText = drawYLine + axisY.m_miniScale.m_iThickness + axisY.m_miniScale.m_labelX.m_iDistance;
					}

					RenderingDefinitions.SharedFont sFontX = axisY.m_miniScale.m_labelX.m_font;
					RenderingDefinitions.BatchTextDrawItem textBatchItemX = new RenderingDefinitions.BatchTextDrawItem(axisY.m_miniScale.m_labelX, null, strLabelX,
						new RenderingDefinitions.PointFloat(pointXText, pointYText), sFontX, axisY.m_miniScale.m_labelX.m_color,
						(RenderingDefinitions.Alignment)alignTextHoriz, (RenderingDefinitions.Alignment)alignTextVert, axisY.m_miniScale.m_labelX.m_dAngle, ref axisY.m_miniScale.m_labelX.m_rectTextMeasured);

					batchListLabels.AddRange(axisY.m_miniScale.m_labelX.m_shadow.MakeShadowBatchTextDrawItems(textBatchItemX));
					batchListLabels.Add(textBatchItemX);

					// The X label is measured with m_rdGDI.MeasureString, while its center point
					// uses m_measureString, as the Y label does.
					axisY.m_miniScale.m_labelX.m_rectTextMeasured = m_rdGDI.MeasureString(strLabelX, axisY.m_miniScale.m_labelX.m_font);
					PointFloat ptNewTextPositionX = this.CalcCenterPointOfBatchTextDrawItem(textBatchItemX, m_measureString).ToChartType();
					RenderingDefinitions.RectangleRD rectDrawX = new RenderingDefinitions.RectangleRD(ptNewTextPositionX.X - axisY.m_miniScale.m_labelX.m_rectTextMeasured.Width/2,
						ptNewTextPositionX.Y - axisY.m_miniScale.m_labelX.m_rectTextMeasured.Height/2,
						axisY.m_miniScale.m_labelX.m_rectTextMeasured.Width, axisY.m_miniScale.m_labelX.m_rectTextMeasured.Height);

					this.DrawRectFillRotatedBorderedGDI(rectDrawX, new RenderingDefinitions.PointFloat(0.5f, 0.5f), 
						axisY.m_miniScale.m_labelX.m_fill, false, RenderingDefinitions.RectangleRD.Empty,
						axisY.m_miniScale.m_labelX.m_dAngle, axisY.m_miniScale.m_labelX.m_border.m_style, (float)axisY.m_miniScale.m_labelX.m_border.m_dWidth,
						axisY.m_miniScale.m_labelX.m_border.m_color1, axisY.m_miniScale.m_labelX.m_border.m_color2);
				}
			}
		}

		/// <summary>
		/// Draws a fill and an optional border for a rectangle rotated by angle around the anchor,
		/// a fraction of the rect. It returns without drawing when there is no renderer, or when
		/// there is no fill and the border is None or has non-positive width. Clipping, when
		/// requested, is set before the fill and border and restored afterwards. A bitmap fill is
		/// then drawn as a separate pass.
		/// </summary>
		internal void DrawRectFillRotatedBorderedGDI(RenderingDefinitions.RectangleRD rect, RenderingDefinitions.PointFloat anchor, Fill fill, 
			bool clip, RenderingDefinitions.RectangleRD rectClip, double angle, BorderType borderType, float borderWidth, 
			RenderingDefinitions.ColorRD colorBorderStart, RenderingDefinitions.ColorRD colorBorderStop)
		{
			if(m_rdGDI == null)
				return;

            if((fill.m_enumStyle == RectFillStyle.None) && ((borderType == BorderType.None) || (borderWidth <= 0.0f)))
				return;

			RenderingDefinitions.RectangleRD rectClipPrev = GDIRectFEmpty;

			//Set clipping
			if(clip)
			{
				rectClipPrev = this.m_rdGDI.GetClipRect();
				this.m_rdGDI.SetClipRect(rectClip);
			}

			//Fill
			if(fill.m_enumStyle != RectFillStyle.None)
			{
				// The angle is truncated to whole degrees for the colored fill.
				this.DrawColoredFillGDI(rect, anchor.ToChartType(), (int)angle, fill, true);
			}
				
			//Border
			RenderingDefinitions.SizeFloat sizeRotatedBitmap = new RenderingDefinitions.SizeFloat(rect.Width , rect.Height);
			if(borderType != BorderType.None && 0 < borderWidth)
			{
				this.m_rdGDI.DrawRotatedBorder(rect, anchor, angle, borderType.ToRenderingType(), borderWidth, colorBorderStart, colorBorderStop);
				if(borderType == BorderType.Inner)
				{
					// With an inner border, bitmap sizes below one pixel are raised to 1 in each
					// affected dimension.
					if(rect.Width < 1 && rect.Height < 1)
						sizeRotatedBitmap = new RenderingDefinitions.SizeFloat(1, 1);
					else if(rect.Width < 1)
						sizeRotatedBitmap = new RenderingDefinitions.SizeFloat(1, rect.Height);
					else if(rect.Height < 1)
						sizeRotatedBitmap = new RenderingDefinitions.SizeFloat(rect.Width, 1);
				}
			}

			if(clip)	//Restore clipping
				this.m_rdGDI.SetClipRect(rectClipPrev);

			// The bitmap pass runs after the clip is restored. When clipping was requested, it
			// applies the clip that was active before this method and then restores the current
			// one again.
			if(fill.m_enumStyle == RectFillStyle.Bitmap)
			{
				RenderingDefinitions.RectangleRD rectClipPrev_b = RenderingDefinitions.RectangleRD.Empty;

				//Set clipping
				if(clip)
				{
					rectClipPrev_b = this.m_rdGDI.GetClipRect();
					this.m_rdGDI.SetClipRect(rectClipPrev);
				}

				float offsetDist = 0;
				if(borderType == BorderType.Inner)
					offsetDist = borderWidth; //Bitmap fill doesn't overlay border

                if (fill.m_bitmapFill.m_enumLayout == BitmapFillLayout.Stretch)
				{
					// Stretch layout rotates around the rect center shifted by the anchor's offset
					// from the middle. Anchor (0.5, 0.5) gives a zero shift, so the center stays
					// at the rect middle.
					RenderingDefinitions.PointFloat pointFRotationCenter = new RenderingDefinitions.PointFloat(rect.X + rect.Width / 2, rect.Y + rect.Height / 2);
                    //First make rotation center point so that negative rotation is positive in C# y-axis space
					RenderingDefinitions.PointFloat pointFMoveBecauseOfNegativeRotation = new RenderingDefinitions.PointFloat((0.5f - anchor.X) * rect.Width, (anchor.Y - 0.5f) * rect.Height);
					//Rotate
					RenderingDefinitions.PointFloat pointFRotMove = MathRoutines.Rotate(new RenderingDefinitions.PointFloat(pointFMoveBecauseOfNegativeRotation.X, pointFMoveBecauseOfNegativeRotation.Y), MathRoutines.DegreesAsRadians(angle));
					pointFRotationCenter.X += (int)pointFRotMove.X;
					pointFRotationCenter.Y -= (int)pointFRotMove.Y;
					this.m_rdGDI.DrawRotatedTexturedRect(new RenderingDefinitions.PointFloat(0.5f, 0.5f), pointFRotationCenter, 
						sizeRotatedBitmap, fill.m_bitmapFill, angle, offsetDist);
				}
				else
				{
					// Other layouts pass the anchor through and rotate around the rect center.
					RenderingDefinitions.PointFloat pointRotationCenter = new RenderingDefinitions.PointFloat(rect.X + rect.Width / 2, rect.Y + rect.Height / 2);
					this.m_rdGDI.DrawRotatedTexturedRect(anchor, pointRotationCenter, sizeRotatedBitmap, fill.m_bitmapFill, angle, offsetDist);
				}
				if(clip)	//Restore again
					this.m_rdGDI.SetClipRect(rectClipPrev_b);
			}

		}


		private void DrawStaticXGridMajorGDI(AxisX axisX)
		{
		}

		private void DrawStaticXGridMinorGDI(AxisX axisX)
		{
		}
		
		#endregion Draw GDI
		#region various stuff

		/// <summary>
		/// Consecutive point pairs describe the top, bottom, left and right edges. Right and bottom
		/// use -1 so that the 1-pixel line stays within the graph rectangle.
		/// </summary>
		private void DrawGraphBorderGDI()
		{
			LineStyle lineStyle = new LineStyle(null);
			lineStyle.m_color = m_activeView.m_tbMarginBorder.m_Color;
			lineStyle.m_dWidth = 1;
			lineStyle.m_enumPattern = LinePattern.Solid;
			lineStyle.m_enumAntiAliasing = LineAntialias.None;
			lineStyle.m_enumJointMitering = RenderingDefinitions.LineJointMitering.Mitered;

			RenderingDefinitions.PointFloat[] borderWall = new RenderingDefinitions.PointFloat[]
					{
						new RenderingDefinitions.PointFloat(m_viewXY.m_drawRoundGraphRect.Left, m_viewXY.m_drawRoundGraphRect.Top),
						new RenderingDefinitions.PointFloat(m_viewXY.m_drawRoundGraphRect.Right-1, m_viewXY.m_drawRoundGraphRect.Top),
						new RenderingDefinitions.PointFloat(m_viewXY.m_drawRoundGraphRect.Left, m_viewXY.m_drawRoundGraphRect.Bottom-1), 
						new RenderingDefinitions.PointFloat(m_viewXY.m_drawRoundGraphRect.Right-1, m_viewXY.m_drawRoundGraphRect.Bottom-1),
						new RenderingDefinitions.PointFloat(m_viewXY.m_drawRoundGraphRect.Left, m_viewXY.m_drawRoundGraphRect.Top),
						new RenderingDefinitions.PointFloat(m_viewXY.m_drawRoundGraphRect.Left, m_viewXY.m_drawRoundGraphRect.Bottom-1),
						new RenderingDefinitions.PointFloat(m_viewXY.m_drawRoundGraphRect.Right-1, m_viewXY.m_drawRoundGraphRect.Top),
						new RenderingDefinitions.PointFloat(m_viewXY.m_drawRoundGraphRect.Right-1, m_viewXY.m_drawRoundGraphRect.Bottom-1),
					};

			m_rdGDI.DrawWithDrawData(m_rdGDI.MakeLineDrawData(borderWall, true, lineStyle, false), true);
			// The temporary line style is disposed once the draw data has been rendered.
			lineStyle.Dispose();
		}

		private void DrawGraphBackgroundGDI()
		{
            // Fills the whole rounded graph rectangle with the graph fill.
            this.DrawRectFillGDI(new RenderingDefinitions.RectangleRD(m_viewXY.m_drawRoundGraphRect.X, m_viewXY.m_drawRoundGraphRect.Y,
                m_viewXY.m_drawRoundGraphRect.Width, m_viewXY.m_drawRoundGraphRect.Height), m_viewXY.m_fillGraph, true);
		}

		/// <summary>
		/// Does nothing when no background fill is set.
		/// </summary>
		private void DrawBackgroundGDI()
		{
			if(this.m_fillBackground != null)
			{
				RenderingDefinitions.RectangleRD rect = new RenderingDefinitions.RectangleRD(0, 0, m_iClientSizeW, m_iClientSizeH);
				// Grows the client rectangle to start at -1 and span one pixel more. For example,
				// width 800 covers -1 through 800, so the fill reaches every edge pixel.
				RenderingDefinitions.RectangleRD rectResized = new RenderingDefinitions.RectangleRD(-1, -1, (int)(rect.Width+1),
					(int)(rect.Height+1));
				RenderingDefinitions.RectangleRD rectGraphResized = new RenderingDefinitions.RectangleRD(m_viewXY.m_drawRoundGraphRectInside.X, m_viewXY.m_drawRoundGraphRectInside.Y,
					m_viewXY.m_drawRoundGraphRectInside.Width, m_viewXY.m_drawRoundGraphRectInside.Height);

				if(this.m_destinationGDI == Common.InternalEnums.Destination.Print)
				{
					// When printing, the transform is cleared so that m_rectForVectorPrint is
					// filled in untransformed coordinates, and the previous matrix is restored
					// afterwards.
					System.Drawing.Drawing2D.Matrix prevMatrix = m_rdGDI.m_graphics.Transform;
					m_rdGDI.m_graphics.ResetTransform();
					this.DrawRectFillGDI(this.m_rectForVectorPrint, this.m_fillBackground, false);
					m_rdGDI.m_graphics.Transform = prevMatrix;
				}
				else
				{
					this.DrawRectFillGDI(rectResized, this.m_fillBackground, false);
				}

				m_viewXY.m_drawRoundGraphRectInside = rectGraphResized;
			}
		}

		#endregion various stuff
	}
	#endregion
}
