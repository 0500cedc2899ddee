using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Titles;


namespace ElvaRo.WPF.Charting
{
	public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
	{
		/// <summary>
		/// Returns the input array points whose X-coordinate is between the given values.
		/// </summary>
		/// <param name="pointsIn">Array of point coordinates defined in an axis coordinate system.</param>
		/// <param name="axisPosBegin"></param>
		/// <param name="axisPosEnd"></param>
		/// <returns></returns>
		private PointFloat[] LimitPointsX(PointFloat[] pointsIn, float axisPosBegin, float axisPosEnd)
		{
			//axisPosBegin could be smaller than end
			if (axisPosBegin > axisPosEnd)
			{
				float axisPosBeginOld = axisPosEnd;
				axisPosEnd = axisPosBegin;
				axisPosBegin = axisPosBeginOld;
			}
			PointFloat[] pointsOut = new PointFloat[pointsIn.Length];
			int inLength = pointsIn.Length;
			int i = 0;
			for (int t = 0; t < inLength; t++)
			{
				if (axisPosBegin <= pointsIn[t].X && pointsIn[t].X <= axisPosEnd)
				{
					pointsOut[i++] = pointsIn[t];
				}
			}
			Array.Resize(ref pointsOut, i);
			return pointsOut;
		}

		/// <summary>
		/// Returns the input array points whose Y-coordinate is between the given values.
		/// </summary>
		/// <param name="pointsIn">Array of point coordinates defined in an axis coordinate system.</param>
		/// <param name="axisPosBegin"></param>
		/// <param name="axisPosEnd"></param>
		/// <returns></returns>
		private PointFloat[] LimitPointsY(PointFloat[] pointsIn, float axisPosBegin, float axisPosEnd)
		{
			//axisPosBegin could be smaller than end
			if (axisPosBegin > axisPosEnd)
			{
				// The bounds are swapped so the inclusive range test works whichever way the axis
				// runs. Points exactly on either bound are kept.
				float axisPosBeginOld = axisPosEnd;
				axisPosEnd = axisPosBegin;
				axisPosBegin = axisPosBeginOld;
			}
			PointFloat[] pointsOut = new PointFloat[pointsIn.Length];
			int inLength = pointsIn.Length;
			int i = 0;
			for (int t = 0; t < inLength; t++)
			{
				if (axisPosBegin <= pointsIn[t].Y && pointsIn[t].Y <= axisPosEnd)
				{
					pointsOut[i++] = pointsIn[t];
				}
			}
			// The output is trimmed to the matched count, and source order is preserved. An empty
			// input or no matches gives an empty array.
			Array.Resize(ref pointsOut, i);
			return pointsOut;
		}

		/// <summary>
		/// This method is a part of calculating the user-friendly length of an axis label.
		/// </summary>
		/// <param name="AxisBase2d"></param>
		/// <param name="axisLimitMax"></param>
		/// <param name="axisLimitMin"></param>
		/// <param name="axisUnitsFull1"></param>
		/// <param name="plainTextFormat"></param>
		/// <param name="axisValuesDoubleArr"></param>
		/// <param name="axisValuesArrLength"></param>
		/// <param name="tempfontAxis"></param>
		/// <param name="measureTextWithBoldFont"></param>
		/// <param name="viewportWidth"></param>
		/// <param name="maxLabelWidth"></param>
		/// <param name="totalMinScaleLabelWidth"></param>
		/// <returns></returns>
		private int CalculateAxisMinScaleLength(AxisBase AxisBase2d, double axisLimitMax, double axisLimitMin, string axisUnitsFull1, string plainTextFormat, double[] axisValuesDoubleArr, int axisValuesArrLength, global::ElvaRo.RenderingDefinitions.SharedFont tempfontAxis, MeasureTextHandler measureTextWithBoldFont, float viewportWidth, ref int maxLabelWidth, ref int totalMinScaleLabelWidth)
		{
			int iMinScaleValuesCnt = 1;

			double val;
			// The widest label is found among the axis limits and every listed value. Character
			// length and rotated pixel width are tracked separately through the ref outputs.
			string text = AxisBase2d.FormatAxisValue(axisLimitMin, plainTextFormat, axisUnitsFull1, true);
			bool bNonEmptyStr = false;
			SharpDX.Vector2 labelSize = new SharpDX.Vector2(0f, 1f);
			if (!string.IsNullOrEmpty(text))
			{
				maxLabelWidth = text.Length;
				totalMinScaleLabelWidth = (int)Math.Ceiling(Tools3D.CalculateRectProjectionOnVector(this.rbjbe.Invoke(text, tempfontAxis),
										AxisBase2d.m_dLabelsAngle, labelSize));
				bNonEmptyStr = true;
			}
            text = AxisBase2d.FormatAxisValue(axisLimitMax, plainTextFormat, axisUnitsFull1, true);
            if (!string.IsNullOrEmpty(text))
            {
				totalMinScaleLabelWidth = Math.Max(totalMinScaleLabelWidth, (int)Math.Ceiling(Tools3D.CalculateRectProjectionOnVector(this.rbjbe.Invoke(text, tempfontAxis),
					AxisBase2d.m_dLabelsAngle, labelSize)));
				int t = text.Length;
				if (maxLabelWidth < t)
				{
					maxLabelWidth = t;
				}
				bNonEmptyStr = true;
			}

			// find the widest text from the axis labels
			for (int t = 0; t < axisValuesArrLength; t++)
			{
				val = axisValuesDoubleArr[t];
				text = AxisBase2d.FormatAxisValue(val, plainTextFormat, axisUnitsFull1, true);

				if (!string.IsNullOrEmpty(text))
				{
					if (maxLabelWidth < text.Length)
					{
						maxLabelWidth = text.Length;
					}
					// The listed values are measured with the bold measuring delegate, while the
					// limit texts use the normal one.
					int labelWidth = (int)Math.Ceiling(Tools3D.CalculateRectProjectionOnVector(
						measureTextWithBoldFont.Invoke(text, tempfontAxis), AxisBase2d.m_dLabelsAngle, labelSize));
					if (totalMinScaleLabelWidth < labelWidth)
					{
						totalMinScaleLabelWidth = labelWidth;
					}
					bNonEmptyStr = true;
				}
			}

			if (bNonEmptyStr)
			{
				// calc number of values that will be displayed in labels
				int maxValuesInViewport = ((int)viewportWidth + 2) / totalMinScaleLabelWidth;

				if (maxValuesInViewport < 1)
					maxValuesInViewport = 1;
				if (maxValuesInViewport < axisValuesArrLength)
				{
					// This is the step between shown labels. For example, 50 values with room for
					// 8 gives 50/8+1 = 7, so every 7th label is shown. Without any text the step
					// stays 1.
					iMinScaleValuesCnt = axisValuesArrLength/maxValuesInViewport + 1;
				}
			}
			return iMinScaleValuesCnt;
		}

		/// <summary>
		/// Handles the scale and labels that are to be rendered next to a horizontal axis.
		/// </summary>
		/// <param name="yAxis"></param>
		/// <param name="yAxisOffsetStart"></param>
		/// <param name="yAxisOffsetEnd"></param>
		/// <param name="yAxisOffsetX"></param>
		/// <param name="offsetY"></param>
		/// <param name="axesRects"></param>
		private void DrawHorizAxisMiniScales(AxisY yAxis, float yAxisOffsetStart, float yAxisOffsetEnd, int yAxisOffsetX,
			int offsetY, ref List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> axesRects)
		{
			// if no horizontal axis exists then we cannot calculate the offsets
			//   for they are settled based on the bottommost horizontal axis
			if (m_viewXY.m_listXAxes == null || m_viewXY.m_listXAxes.Count == 0)
				return;

            // Mini scales are sized and placed against the first horizontal axis, so the method
            // returns early when none exists.
            AxisX xAxis = m_viewXY.m_listXAxes != null ? m_viewXY.m_listXAxes[0] : null;
			//Calculate the lenghts
			yAxis.m_miniScale.m_scaleLengthX = m_viewXY.PixelRangeToValueRange(xAxis, (int)yAxis.m_miniScale.m_preferredSize.m_dWidth, 0,
				-1, -1);
			yAxis.m_miniScale.m_scaleLengthY = m_viewXY.PixelRangeToValueRange(yAxis, 0,
				(int)yAxis.m_miniScale.m_preferredSize.m_dHeight, -1, -1);
			// CalculateAxisLength can come out negative for a Y axis whose values grow downward in
			// pixels. The absolute value keeps the rounding to a friendly value positive.
			if (yAxis.m_miniScale.m_scaleLengthY < 0)
				yAxis.m_miniScale.m_scaleLengthY = -yAxis.m_miniScale.m_scaleLengthY;
			
			//Calculate "pretty" lengths
			yAxis.m_miniScale.m_scaleLengthUX = AxisBase.CalculateUserFriendlyScaleRange(yAxis.m_miniScale.m_scaleLengthX,
				out yAxis.m_miniScale.m_unitsX, UserFriendlyScaleCalcCondition.Nearest,
				ScaleMultipleFlags.Allow2 | ScaleMultipleFlags.Allow5);
			yAxis.m_miniScale.m_scaleLengthUY = AxisBase.CalculateUserFriendlyScaleRange(yAxis.m_miniScale.m_scaleLengthY,
				out yAxis.m_miniScale.m_unitsY, UserFriendlyScaleCalcCondition.Nearest,
				ScaleMultipleFlags.Allow2 | ScaleMultipleFlags.Allow5);
			
			//Convert prettified lengths to pixels
			int drawLengthX = (int)Math.Round(yAxis.m_miniScale.m_scaleLengthUX /
				yAxis.m_miniScale.m_scaleLengthX *	yAxis.m_miniScale.m_preferredSize.m_dWidth);
			int drawLengthY = (int)Math.Round(yAxis.m_miniScale.m_scaleLengthUY /
				yAxis.m_miniScale.m_scaleLengthY * yAxis.m_miniScale.m_preferredSize.m_dHeight);
			if (drawLengthX < 0)
				drawLengthX = -drawLengthX;
			if (drawLengthY < 0)
				drawLengthY = -drawLengthY;


			//Calculate the offset
			int offX = 0;
			float offY = 0;
			if (yAxis.m_miniScale.m_enumHorizAlign == AlignmentHorizontal.Left)
				offX = m_viewXY.m_iMarginLeft + yAxis.m_miniScale.m_offset.m_iX;
			else if (yAxis.m_miniScale.m_enumHorizAlign == AlignmentHorizontal.Center)
				offX = (m_viewXY.m_iMarginLeft + rbixd - m_viewXY.m_iMarginRight) / 2
					+ yAxis.m_miniScale.m_offset.m_iX - drawLengthX / 2;
			else if (yAxis.m_miniScale.m_enumHorizAlign == AlignmentHorizontal.Right)
				offX = rbixd - m_viewXY.m_iMarginRight + yAxis.m_miniScale.m_offset.m_iX - drawLengthX;

			if (yAxis.m_miniScale.m_enumVertAlign == AlignmentVertical.Top)
				offY = yAxisOffsetStart + yAxis.m_miniScale.m_offset.m_iY;
			else if (yAxis.m_miniScale.m_enumVertAlign == AlignmentVertical.Center)
				offY = (yAxisOffsetStart + yAxisOffsetEnd) / 2
					+ yAxis.m_miniScale.m_offset.m_iY - drawLengthY / 2;
			else if (yAxis.m_miniScale.m_enumVertAlign == AlignmentVertical.Bottom)
				offY = yAxisOffsetEnd + yAxis.m_miniScale.m_offset.m_iY - drawLengthY;

            //Include extra offset from axis offsets
            offX += yAxisOffsetX;
            // The extra axis offsets are applied after alignment, so the screen units found next
            // match the drawn position.
            offY += offsetY;

			//Translate the position to axis values
            xAxis.CoordToValue(offX, out yAxis.m_miniScale.m_unitsXOnScreen, false);
			yAxis.CoordToValue(offY, out yAxis.m_miniScale.m_unitsYOnScreen);

			int tickThickness = 1;
			int endLineThickness = 2;
			// The end caps are the bar thickness plus two pixels on each side. For example, a
			// thickness of 4 gives 8-pixel caps, centred on the bar.
			int thicknessOffset = yAxis.m_miniScale.m_iThickness + 2 * endLineThickness;

            if (yAxis.m_miniScale.m_bShowY)
            {
                // A mini scale is not drawn on a logarithmic axis, because a fixed pixel length
                // has no single unit span there. Only an information message is raised.
                if (yAxis.m_scaleType == ScaleType.Logarithmic)
                {
                    OnChartMessage(MessageSeverity.Information, MessageType.InvalidLogAxisOperation,
                                this, Strings.OPERATION_MINISCALE_LOGAXIS,
                                "", false, null);
                }
                else
                {
                    // The vertical bar starts below the top cap and stops above the bottom cap.
                    // With Center direction it is shortened by one more pixel.
                    int drawingHeight = drawLengthY - tickThickness;
                    if (yAxis.m_miniScale.m_enumDirection == VerticalDirection.Center)
                        drawingHeight -= tickThickness;

                    m_rd.DrawRect(new RectangleRD(offX, offY + tickThickness,
                        yAxis.m_miniScale.m_iThickness, drawingHeight), yAxis.m_miniScale.m_color);

                    m_rd.DrawRect(new RectangleRD(
                        (float)(offX - thicknessOffset / 2 + yAxis.m_miniScale.m_iThickness / 2),
                        offY, thicknessOffset, tickThickness), yAxis.m_miniScale.m_color);

                    int endThickness = endLineThickness;
                    // The bottom cap is drawn at full width when there is no horizontal bar to
                    // meet, or when the bars cross in the middle. Otherwise it is a 2-pixel stub
                    // joining the horizontal bar.
                    if ((!yAxis.m_miniScale.m_bShowX) || yAxis.m_miniScale.m_enumDirection == VerticalDirection.Center)
                        endThickness = thicknessOffset;

                    m_rd.DrawRect(new RectangleRD(
                        (float)(offX - thicknessOffset / 2 + yAxis.m_miniScale.m_iThickness / 2),
                        offY + drawLengthY - tickThickness, endThickness, tickThickness), yAxis.m_miniScale.m_color);

                    if (yAxis.m_miniScale.m_labelY.m_bVisible)
                    {
                        string label = yAxis.m_miniScale.m_scaleLengthUY.ToString(yAxis.m_miniScale.m_unitsY) + Strings.TICK_LABEL_UNIT_INTERVAL +
                                        yAxis.m_units.m_strTitleText;
                        Alignment textAlign = Alignment.Center;
                        Alignment rotationPoint = Alignment.Near;
                        int x = offX - yAxis.m_miniScale.m_labelY.m_iDistance;
                        float y = 0;
                        // The text alignment is the mirror of the label alignment, so Near at the
                        // top is laid out from its far side.
                        if (yAxis.m_miniScale.m_labelY.m_enumAlign == Alignment.Near)
                        {
                            textAlign = Alignment.Far;
                            y = offY;
                        }
                        else if (yAxis.m_miniScale.m_labelY.m_enumAlign == Alignment.Center)
                        {
                            textAlign = Alignment.Center;
                            y = offY + drawLengthY / 2;
                        }
                        else if (yAxis.m_miniScale.m_labelY.m_enumAlign == Alignment.Far)
                        {
                            textAlign = Alignment.Near;
                            y = offY + drawLengthY;
                        }

                        global::ElvaRo.RenderingDefinitions.SharedFont tmpFont = yAxis.m_miniScale.m_labelY.m_font;
                        global::ElvaRo.RenderingDefinitions.BatchTextDrawItem tt = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem( yAxis.m_miniScale.m_labelY, null, label, new ElvaRo.RenderingDefinitions.PointFloat(x,y), tmpFont, yAxis.m_miniScale.m_labelY.m_color, (global::ElvaRo.RenderingDefinitions.Alignment)rotationPoint, (global::ElvaRo.RenderingDefinitions.Alignment)textAlign, yAxis.m_miniScale.m_labelY.m_dAngle, ref yAxis.m_miniScale.m_labelY.m_rectTextMeasured);

                        axesRects.AddRange(yAxis.m_miniScale.m_labelY.m_shadow.MakeShadowBatchTextDrawItems(tt));
                        axesRects.Add(tt);
                        // The label is measured again after the drawing object is created, so the
                        // background is sized from the current text rather than the previous
                        // frame's rectangle.
                        yAxis.m_miniScale.m_labelY.m_rectTextMeasured = this.rbjbe(label, tmpFont);
                        
                        PointFloat tmt = rbjol(tt, rbjbe).ToChartType();
                        RectangleRD useTMt = new RectangleRD(tmt.X - yAxis.m_miniScale.m_labelY.m_rectTextMeasured.Width/2,
                            tmt.Y - yAxis.m_miniScale.m_labelY.m_rectTextMeasured.Height/2, yAxis.m_miniScale.m_labelY.m_rectTextMeasured.Width,
                            yAxis.m_miniScale.m_labelY.m_rectTextMeasured.Height);

                        FillShape(useTMt,
                                            new PointFloat(.5f, .5f), yAxis.m_miniScale.m_labelY.m_fill, false, RectangleRD.Empty,
                                            yAxis.m_miniScale.m_labelY.m_dAngle, yAxis.m_miniScale.m_labelY.m_border.m_style,
                                            (float)yAxis.m_miniScale.m_labelY.m_border.m_dWidth, yAxis.m_miniScale.m_labelY.m_border.m_color1,
                                            yAxis.m_miniScale.m_labelY.m_border.m_color2, false);
                    }
                }				
			}

			if (yAxis.m_miniScale.m_bShowX)
			{
                if (xAxis.m_scaleType == ScaleType.Logarithmic)
                {
                    OnChartMessage(MessageSeverity.Information, MessageType.InvalidLogAxisOperation,
                                this, Strings.OPERATION_MINISCALE_LOGAXIS,
                                "", false, null);
                }
                else
                {

				    float yOffset = offY;
                    bool drawLeftEndLine = true;
                    // When both bars are drawn with Center direction, the horizontal bar crosses
                    // the vertical one at its midpoint. The left cap is then dropped because the
                    // vertical bar already marks that end.
                    if (yAxis.m_miniScale.m_enumDirection == VerticalDirection.Center && yAxis.m_miniScale.m_bShowY)
                    {
				        yOffset = offY + drawLengthY / 2 - yAxis.m_miniScale.m_iThickness / 2;
                        drawLeftEndLine = false;
                    }
                    else if (yAxis.m_miniScale.m_enumDirection == VerticalDirection.Up)
                    {
                        yOffset = offY + drawLengthY - yAxis.m_miniScale.m_iThickness;
                    }

                    int drawingLen = drawLengthX - yAxis.m_miniScale.m_iThickness - tickThickness;
                    int xOffset = offX + yAxis.m_miniScale.m_iThickness;
				    
				    float smallTicksY = offY + drawLengthY;

				    int endLineHeight = endLineThickness;
                    // Without a vertical bar, the horizontal bar has ticks at both ends, and the
                    // left cap becomes a full cap centred on the bar.
                    if (!yAxis.m_miniScale.m_bShowY)
                    {
                        xOffset = offX + tickThickness;
                        drawingLen = drawLengthX - 2 * tickThickness;
                        smallTicksY = yOffset - thicknessOffset / 2 + yAxis.m_miniScale.m_iThickness / 2;
                        endLineHeight = thicknessOffset;
                    }

				    m_rd.DrawRect( new RectangleRD(xOffset, yOffset, drawingLen, yAxis.m_miniScale.m_iThickness), yAxis.m_miniScale.m_color);
				    if (drawLeftEndLine)
					    m_rd.DrawRect( new RectangleRD(offX, smallTicksY, tickThickness, endLineHeight), yAxis.m_miniScale.m_color);
                    m_rd.DrawRect( new RectangleRD((float)(offX + drawLengthX - tickThickness), yOffset - thicknessOffset / 2 +
                        yAxis.m_miniScale.m_iThickness / 2, tickThickness, thicknessOffset), yAxis.m_miniScale.m_color);

                    if (yAxis.m_miniScale.m_labelX.m_bVisible)
                    {


                        string label = yAxis.m_miniScale.m_scaleLengthUX.ToString(yAxis.m_miniScale.m_unitsX) + Strings.TICK_LABEL_UNIT_INTERVAL + 
                                        xAxis.m_units.m_strTitleText;
                        Alignment textAlign = yAxis.m_miniScale.m_labelX.m_enumAlign;
                        Alignment rotationPoint = Alignment.Center;
                        int x = offX + drawLengthX / 2;
                        float y = 0;
                        if (yAxis.m_miniScale.m_labelX.m_enumAlign == Alignment.Near)
                        {
                            y = yOffset - yAxis.m_miniScale.m_labelX.m_iDistance;
                        }
                        else if (yAxis.m_miniScale.m_labelX.m_enumAlign == Alignment.Center)
                        {
                            y = yOffset + yAxis.m_miniScale.m_iThickness/2;
                        }
                        else if (yAxis.m_miniScale.m_labelX.m_enumAlign == Alignment.Far)
                        {
                            y = yOffset + yAxis.m_miniScale.m_iThickness + yAxis.m_miniScale.m_labelX.m_iDistance;
                        }


                        global::ElvaRo.RenderingDefinitions.SharedFont tmpFont = yAxis.m_miniScale.m_labelX.m_font;
                        global::ElvaRo.RenderingDefinitions.BatchTextDrawItem tt = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(yAxis.m_miniScale.m_labelX, null, label, new ElvaRo.RenderingDefinitions.PointFloat(x, y), tmpFont, yAxis.m_miniScale.m_labelX.m_color, (global::ElvaRo.RenderingDefinitions.Alignment)rotationPoint, (global::ElvaRo.RenderingDefinitions.Alignment)textAlign, yAxis.m_miniScale.m_labelX.m_dAngle, ref yAxis.m_miniScale.m_labelX.m_rectTextMeasured);

                        axesRects.AddRange(yAxis.m_miniScale.m_labelX.m_shadow.MakeShadowBatchTextDrawItems(tt));
                        axesRects.Add(tt);
                        yAxis.m_miniScale.m_labelX.m_rectTextMeasured = this.rbjbe(label, tmpFont);

                        PointFloat tmt = rbjol(tt, rbjbe).ToChartType();
                        RectangleRD useTMt = new RectangleRD(tmt.X - yAxis.m_miniScale.m_labelX.m_rectTextMeasured.Width / 2,
                            tmt.Y - yAxis.m_miniScale.m_labelX.m_rectTextMeasured.Height / 2, yAxis.m_miniScale.m_labelX.m_rectTextMeasured.Width,
                            yAxis.m_miniScale.m_labelX.m_rectTextMeasured.Height);

                        FillShape(useTMt,
                                            new PointFloat(.5f, .5f), yAxis.m_miniScale.m_labelX.m_fill, false, RectangleRD.Empty,
                                            yAxis.m_miniScale.m_labelX.m_dAngle, yAxis.m_miniScale.m_labelX.m_border.m_style,
                                            (float)yAxis.m_miniScale.m_labelX.m_border.m_dWidth, yAxis.m_miniScale.m_labelX.m_border.m_color1,
                                            yAxis.m_miniScale.m_labelX.m_border.m_color2, false);
                    }
                }
			}
		}

	}
}
