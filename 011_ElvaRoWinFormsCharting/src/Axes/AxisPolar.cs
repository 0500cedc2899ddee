/*
 * Builds the cached draw data of a polar chart's amplitude axis: concentric grid circles, a
 * straight radial axis line with major and minor ticks, rotated tick labels and the two drag nib
 * rectangles. CreateGridLines fills m_ddMajorGrid and m_ddMinorGrid and then calls
 * RebuildAngularGrid. CreateAngularAxis sets m_dDiameterInc through InternalDefineScaleNib, lays
 * everything out along +X from m_drawCenter and then rotates each point by
 * m_dAmplitudeAxisRenderedAngleRad. Both read m_dGridDiameterMax as a diameter and
 * m_innerCircleRadiusPercentage as the share of it left empty in the middle. GetAutoLabelFormat
 * picks the numeric format string for the labels from the value step between them.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Linq.Expressions;
using ElvaRo.WinForms.Charting;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Views.ViewPolar;
using System.Collections.Generic;
using System.Linq;

using ElvaRo.WinForms.Charting.TypeConverters;

namespace ElvaRo.WinForms.Charting.Axes
{
	using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
	/// <summary>Axis class for polar chart.</summary>
	[Serializable, TypeConverterAttribute(typeof(GeneralTypeConverter)), Description("Polar axis class.")]
	public class AxisPolar : AxisPolarBase
	{
		public AxisPolar(ViewPolar owner) : base(owner)
		{
		}

		public AxisPolar()
		{
		}

		internal void CreateGridLines()
		{
			// These checks come before the lists are touched, so without a chart or renderer the
			// previous grid draw data stays as it was.
			if (CheckIfInvalidRefAndComplain(m_Chart) || CheckIfInvalidRefAndComplain(m_Chart.m_rd))
				return;

			// Old grid data is released before the visibility and size checks, so a hidden axis or
			// a diameter below 1 leaves both lists null and draws no grid.
			m_ddMajorGrid.DisposeAllAndClear(); m_ddMajorGrid = null;
			m_ddMinorGrid.DisposeAllAndClear(); m_ddMinorGrid = null;
			double dRadius = m_dGridDiameterMax;

			if (!m_bVisible)
				return;

			if (dRadius < 1)
				return;

			// Both lists are created only when the major grid is visible, so minor circles are
			// never built without major ones.
			if (this.m_majorGrid != null && this.m_majorGrid.m_bVisible)
			{
				m_ddMajorGrid = new List<ElvaRo.RenderingEngine.DrawData>();
				m_ddMinorGrid = new List<ElvaRo.RenderingEngine.DrawData>();
				// Width of one ring in diameter units. Example: diameter 200, inner percentage 10
				// and 4 divisions give (200 - 200 * 10 / 100) / 4 = 45.
				double dxInner = ((double)this.m_dGridDiameterMax - this.m_innerCircleRadiusPercentage * this.m_dGridDiameterMax / 100) / this.m_iGridDivCount;

				for (int i = 0; i < this.m_iGridDivCount; i++)
				{
					PointFloat[] dummy_ = null;
					RectangleRD Wrap = new RectangleRD();
					ElvaRo.RenderingEngine.DrawData ellipseGdiP = null;
					// Circle i is drawn at half of (m_dGridDiameterMax - i * dxInner), since m_dGridDiameterMax is
					// handled as a diameter. With the numbers above, the radii are 100, 77.5, 55
					// and 32.5.
					m_Chart.m_rd.MakeArcSectorDrawData(this.m_drawCenter, 0, 2 * Math.PI, 0, 0, (this.m_dGridDiameterMax - i * dxInner) / 2, this.m_majorGrid.m_color, this.m_majorGrid.m_color, this.m_majorGrid.m_dLineWidth,
																				 false, m_majorGrid.Pattern.ToLineDash(), m_majorGrid.m_iPatternScale, ref dummy_, ref Wrap, ref ellipseGdiP);
					m_ddMajorGrid.Add(ellipseGdiP);

					if (this.m_minorGrid != null && this.m_minorGrid.m_bVisible)
					{
						// Minor circles lie between circle i and the next smaller one. Example:
						// ring 45 and 5 minor divisions give a step of 9, so for i = 0 the
						// diameters 191, 182, 173 and 164 are drawn at radii 95.5, 91, 86.5 and
						// 82, between 100 and 77.5.
						double dxInner2 = (double)dxInner / (double)this.m_iMinorDivCount;

						for (int j = 1; j < this.m_iMinorDivCount; j++)
						{
							double radius = this.m_dGridDiameterMax - i * dxInner - j * dxInner2;

							// Circles that would reach or pass the centre are skipped.
							if (0 < radius)
							{
								PointFloat[] Get = null;
								RectangleRD Wrap2 = new RectangleRD();
								ElvaRo.RenderingEngine.DrawData ellipseGdiP2 = null;

								m_Chart.m_rd.MakeArcSectorDrawData(this.m_drawCenter, 0, 2 * Math.PI, 0, 0, radius / 2, this.m_minorGrid.m_color, this.m_minorGrid.m_color, this.m_minorGrid.m_dLineWidth,
																						  false, m_minorGrid.Pattern.ToLineDash(), m_minorGrid.m_iPatternScale, ref Get, ref Wrap2, ref ellipseGdiP2);

								m_ddMinorGrid.Add(ellipseGdiP2);
							}
						}
					}
				}
			}

			// Runs whenever the early returns are not taken, even when the major grid is hidden.
			RebuildAngularGrid();
		}

		/// <summary>
		/// Sets how much the diameter grows for the axis decorations; every term lies on both sides
		/// of the circle, hence the doubling. Example: outer margin 5, label 12, tick length 6,
		/// thickness 2 and inner margin 3 give (5 + 12 + 6 + 2 + 3) * 2 = 56; without a major tick
		/// style the tick length is left out.
		/// </summary>
		internal void InternalDefineScaleNib(float fOuterLablelHalfHeight)
		{
			if (m_majorTickStyle != null)
			{
				m_dDiameterInc = (m_iMarginOuter + fOuterLablelHalfHeight + m_majorTickStyle.m_iLineLength + m_iAxisThickness + m_iMarginInner) * 2;
			}
			else
			{
				m_dDiameterInc = (m_iMarginOuter + fOuterLablelHalfHeight + m_iAxisThickness + m_iMarginInner) * 2;
			}
		}

		internal virtual void CreateAngularAxis()
		{
			// Old draw data is disposed first, so each early return below leaves the axis with no
			// line or ticks.
			ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_ddAxis);
			ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_ddMajorAxisTicks);
			ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_ddMinorTicks);

			if (CheckIfInvalidRefAndComplain(m_Chart) || CheckIfInvalidRefAndComplain(m_View))
				return;

			// Only the Height of the rectangle returned for the text "Sample" is used, as the
			// label size passed to InternalDefineScaleNib.
			m_rectLabelMeasure = m_Chart.lmtgt("Sample", m_labelsFont);

			InternalDefineScaleNib(m_rectLabelMeasure.Height);

			var Radius = m_dGridDiameterMax;
			if (false == m_bVisible || Radius < 1)
				return;

			// axis lines
			PointFloat[] m_axisLinePoints = new PointFloat[2];
			// One point pair per major tick with both ends included, so 4 divisions give 5 ticks
			// and 10 points; the minor array holds m_iMinorDivCount - 1 pairs inside each
			// division.
			PointFloat[] tickMarkPoints = new PointFloat[2 * (this.m_iGridDivCount + 1)];
			PointFloat[] minorTickMarkPoints = new PointFloat[this.m_iGridDivCount * (this.m_iMinorDivCount - 1) * 2];

			double dAngleSpan = m_dMaxAmplitude - m_dMinAmplitude;
			// m_dGridDiameterMax is treated as a diameter here. The inner radius is half of the percentage,
			// hence the division by 200. Example: 200 and 10% give 10, and the axis length is then
			// 100 - 10 = 90.
			double dInnerRadius = Radius * m_innerCircleRadiusPercentage / 200;
			double dRadius = Radius / 2 - dInnerRadius;
			double dxInner = dRadius / this.m_iGridDivCount;          // distance between major ticks
			// Value step between neighbouring major ticks: amplitudes 0 to 100 with 4 divisions
			// give 25.
			double dSweepInDegreesAE = dAngleSpan / this.m_iGridDivCount;

			// The axis runs unrotated along +X from the inner circle to the outer end and is
			// rotated further down.
			m_axisLinePoints[0] = new PointFloat((float)(this.m_drawCenter.X + dInnerRadius), (float)this.m_drawCenter.Y);
			m_axisLinePoints[1] = new PointFloat((float)(this.m_drawCenter.X + dInnerRadius + dRadius), (float)this.m_drawCenter.Y);

			// The rectangle starts at the axis midpoint; only its location is rotated, its size
			// stays as laid out.
			m_rectAxisLine = new RectangleRD(m_axisLinePoints[0].X + (float)dRadius / 2.0f, m_axisLinePoints[0].Y,
										(float)dRadius, (float)this.m_iAxisThickness);
			var axisAngleRad = this.m_dAmplitudeAxisRenderedAngleRad;
			var tcentr = new PointFloat(m_rectAxisLine.X, m_rectAxisLine.Y);
			AxisRoundBase.RotatePoint(m_drawCenter, ref tcentr, axisAngleRad);
			m_rectAxisLine.Location = tcentr;

			float nibWidth = (float)this.m_scaleNib.m_size.m_dWidth;
			float nibHeight = (float)this.m_scaleNib.m_size.m_dHeight;
			// Each nib rectangle sits half a nib width inside its axis end and is built from the
			// still unrotated axis points, which is why those points are rotated only after both
			// nibs.
			PointFloat corrector1 = new PointFloat(m_axisLinePoints[0].X + nibWidth / 2,
															  m_axisLinePoints[0].Y + nibHeight / 2 - 2);
			AxisRoundBase.RotatePoint(m_drawCenter, ref corrector1, axisAngleRad);
			RectangleRD nib1Rect = new RectangleRD(corrector1.X, corrector1.Y, nibWidth, nibHeight);

			PointFloat corrector2 = new PointFloat(m_axisLinePoints[1].X - nibWidth / 2,
															  m_axisLinePoints[1].Y + nibHeight / 2 - 2);
			AxisRoundBase.RotatePoint(m_drawCenter, ref corrector2, axisAngleRad);
			RectangleRD nib2Rect = new RectangleRD(corrector2.X, corrector2.Y, nibWidth, nibHeight);

			// Unreversed, the outer nib holds the maximum and the inner one the minimum; reversed
			// swaps them.
			m_scaleNibMaxRect = m_bAmplitudeReversed ? nib1Rect : nib2Rect;
			m_scaleNibMinRect = m_bAmplitudeReversed ? nib2Rect : nib1Rect;

			AxisRoundBase.RotatePoint(m_drawCenter, ref m_axisLinePoints[0], axisAngleRad);
			AxisRoundBase.RotatePoint(m_drawCenter, ref m_axisLinePoints[1], axisAngleRad);

			m_dAngleScaleNib = MathRoutines.RadiansAsDegrees(axisAngleRad);

			int itick = 0;

			// Delete the tick mark labels
			this.m_textList.DisposeAllAndClear();

			float x = 0;
			float y = 0;

			// The loop bound is half a step past the maximum so that rounding in the repeated
			// additions cannot drop the last label. Example: 0 to 100 in steps of 25 gives a bound
			// of 112.5 and ticks at 0, 25, 50, 75 and 100, while itick * 2 < tickArrayLength caps
			// the count at divisions + 1.
			double amplitude = this.m_dMaxAmplitude + dSweepInDegreesAE / 2;

			int tickArrayLength = tickMarkPoints.Length;

			double tickLength = 0.0;

			double style1Y = 0.0;

			float tickSignMultiple = -1.0f;

			// style1Y is the offset from the centre line to where a tick starts, and
			// tickSignMultiple the side that gets the labels. Near starts at the axis edge on the
			// +Y side and puts labels beyond the tick end (+1); Far ends the tick at the other
			// edge and Center straddles the line, both with labels on the -Y side (-1). Without a
			// style the tick has length 0 and labels go to the -Y side.
			if (this.m_majorTickStyle != null)
			{
				tickLength = this.m_majorTickStyle.m_iLineLength;
				switch (this.m_majorTickStyle.m_enumAlignment)
				{
					case Alignment.Near:
						style1Y += -this.m_iAxisThickness / 2;
						tickSignMultiple = 1.0f;
						break;
					case Alignment.Far:
						style1Y += (tickLength + this.m_iAxisThickness / 2);
						break;
					case Alignment.Center:
						style1Y += (tickLength / 2);
						break;
				}
			}
			double style2Y = 0.0;
			double style2Len = 0.0;

			if (this.m_minorTickStyle != null)
			{
				style2Len = this.m_minorTickStyle.m_iLineLength;
				switch (this.m_minorTickStyle.m_enumAlignment)
				{
					case Alignment.Near:
						style2Y += -this.m_iAxisThickness / 2;
						break;
					case Alignment.Far:
						style2Y += (style2Len + this.m_iAxisThickness / 2);
						break;
					case Alignment.Center:
						style2Y += (style2Len / 2);
						break;
				}
			}

			var currVR = m_View.MarginsRect;

			if (((this.m_majorTickStyle != null && this.m_majorTickStyle.m_bVisible == true) ||
				this.m_bAmplitudeLabelsVisible == true))
			{
				int iminor = 0;
				// x distance between minor ticks despite the name; a ring of 45 with 5 minor
				// divisions gives 9.
				float yDelta = (float)dxInner / this.m_iMinorDivCount;

				string DefaultLabelFormat = "g";
				if (this.m_bAmplitudeLabelsVisible == true)
				{
					if (m_bAutoFormatLabels)
					{
						DefaultLabelFormat = GetAutoLabelFormat(dSweepInDegreesAE);
					}
				}

				double amplitudeFrom = m_dMinAmplitude;
				while (amplitudeFrom <= amplitude && itick * 2 < tickArrayLength)
				{
					// Unreversed, ticks walk outward from the inner circle; reversed, they walk
					// inward from the outer end, so the minimum label then sits at the outer end.
					float xTickPointLeft = (float)(this.m_drawCenter.X + dInnerRadius + dRadius - itick * dxInner);
					float xTickPointRight = (float)(this.m_drawCenter.X + dInnerRadius + itick * dxInner);

					if (this.m_bAmplitudeReversed)
						x = xTickPointLeft;
					else
						x = xTickPointRight;

					y = (float)(this.m_drawCenter.Y - style1Y);

					if (m_majorTickStyle != null && m_majorTickStyle.m_bVisible)
					{
						tickMarkPoints[itick * 2] = new PointFloat(x, y);
						tickMarkPoints[itick * 2 + 1] = new PointFloat(x, (float)y + (float)tickLength);

						AxisRoundBase.RotatePoint(m_drawCenter, ref tickMarkPoints[itick * 2], axisAngleRad);
						AxisRoundBase.RotatePoint(m_drawCenter, ref tickMarkPoints[itick * 2 + 1], axisAngleRad);
					}

					// No minor ticks follow the last major tick, so 4 divisions fill exactly the 4
					// * (m_iMinorDivCount - 1) pairs allocated above.
					if (this.m_minorTickStyle != null && this.m_minorTickStyle.m_bVisible == true && (itick + 1) * 2 < tickArrayLength)
					{
						float minorTickMarkX;
						if (this.m_bAmplitudeReversed)
							minorTickMarkX = x - yDelta;
						else
							minorTickMarkX = x + yDelta;

						float minorTickMarkY = (float)(this.m_drawCenter.Y - style2Y);

						for (int j = 0; j < this.m_iMinorDivCount - 1; j++)
						{
							minorTickMarkPoints[iminor * 2] = new PointFloat(minorTickMarkX, minorTickMarkY);
							minorTickMarkPoints[iminor * 2 + 1] = new PointFloat(minorTickMarkX, minorTickMarkY + this.m_minorTickStyle.m_iLineLength);

							AxisRoundBase.RotatePoint(m_drawCenter, ref minorTickMarkPoints[iminor * 2], axisAngleRad);
							AxisRoundBase.RotatePoint(m_drawCenter, ref minorTickMarkPoints[iminor * 2 + 1], axisAngleRad);

							if (this.m_bAmplitudeReversed)
								minorTickMarkX = minorTickMarkX - yDelta;
							else
								minorTickMarkX = minorTickMarkX + yDelta;

							iminor++;
						}
					}

					if (this.m_bAmplitudeLabelsVisible == true)
					{
						string valueAsString = amplitudeFrom.ToString(DefaultLabelFormat);
						// Without auto formatting the text starts as "g" output, and ValueToString
						// gets the value and that text and may replace e.ValueAsString.
						if (!this.m_bAutoFormatLabels)
						{
							SupplyCustomAmplitudeStringEventArgs e = new SupplyCustomAmplitudeStringEventArgs();
							e.ValueAsString = valueAsString;
							e.Value = amplitudeFrom;
							ValueToString(e);
							valueAsString = e.ValueAsString;
						}

						var font = m_labelsFont;
						var label = m_Chart.lmtgt(valueAsString, font);
						// For Near this works out to y + tickLength + m_dLabelTickGap + half the
						// label height; for the other alignments to y - m_dLabelTickGap - half the
						// label height.
						var pos = new PointFloat(x, (float)(y + tickLength / 2d + (m_dLabelTickGap + label.Height / 2d + tickLength / 2d) * tickSignMultiple));
						AxisRoundBase.RotatePoint(m_drawCenter, ref pos, axisAngleRad);
						label = ElvaRo.Common.InternalExtensions.InternalExtensions.Centered(label, pos);
						
						//And finally, rotate the label as it need.
						var angle = ElvaRo.WinForms.Charting.Extensions.Extensions.RadToDeg(axisAngleRad) + m_dAmplitudeLabelsAngle;
						// label becomes the bounding box of the text turned about its centre by
						// the axis angle plus m_dAmplitudeLabelsAngle.
						label = m_Chart.m_rd.CalcRotatedRectBoundsRect(label.Size, angle, new PointFloat(.5f, .5f), pos);

						if (!currVR.Contains(label))
						{
							/* The code below determine the ShrinkForRotation of the rotated label. We need to reduce the label size because text resolution and rotation force of display.
							* This code takes rotated rectangle and normal rectangle and see how near corner of rotated rectangle are near to the draw-able area of normal rectablge.
							* It takes rotated corner and move it closer to the rotation center (screenCenter for the axis) to stretch rectangle a bit.*/
							var shrinkRect = new RectangleRD(currVR.X + label.Width / 2, currVR.Y + label.Height / 2, currVR.Width - label.Width, currVR.Height - label.Height);
							// r is the tick's distance from the centre, measured before rotation,
							// so the moved label stays on its tick's circle.
							double r = Math.Abs(x - m_drawCenter.X);
							// Of the points where that circle meets shrinkRect, the one nearest
							// the old position is taken, and the label angle then follows the
							// direction from the centre to it.
							var otherPoint = ElvaRo.Common.InternalExtensions.InternalExtensions.Closest(ElvaRo.Common.InternalExtensions.InternalExtensions.CircleIntersections(shrinkRect, m_drawCenter, r), pos);
							pos = otherPoint;
							angle = ElvaRo.WinForms.Charting.Extensions.Extensions.RadToDeg((otherPoint - m_drawCenter).Angle * -1) + this.AmplitudeLabelsAngle;
						}

						angle = (angle + 1800) % 360; // Keep it positive and smaller than 360;
						// Labels between 90 and 270 degrees are turned by 180 so they never read
						// upside down; 120 becomes 300. Adding 1800 above keeps angles down to
						// -1800 positive before the modulo.
						if (angle > 90 && angle < 270)
						{
							angle = angle + 180;
							angle = angle % 360;
						}
						var fColor = this.m_majorGrid.m_colLabelColor;
						var title = new ElvaRo.RenderingDefinitions.BatchTextDrawItem(m_majorTickStyle, null, valueAsString, pos, font, fColor, ElvaRo.RenderingDefinitions.Alignment.Center, ElvaRo.RenderingDefinitions.Alignment.Center, angle, ref label);
						m_textList.Add(title);
					}
					itick++;
					amplitudeFrom += dSweepInDegreesAE;
				}
			}

			// Make a plot of this axis
			ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_ddAxis);
			m_ddAxis =
				m_Chart.m_rd.MakeLineDrawData(m_axisLinePoints, true, this.m_iAxisThickness, ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, ElvaRo.RenderingDefinitions.LineAntialias.None,
											   this.m_axisColor.ToArgb(), ElvaRo.RenderingDefinitions.LineJointMitering.Mitered, true, false);

			// Tick draw data is made only for visible styles; when labels are visible and ticks
			// hidden, the point arrays stay unfilled and are never drawn.
			if (m_majorTickStyle != null && m_majorTickStyle.m_bVisible == true)
			{
				ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_ddMajorAxisTicks);
				m_ddMajorAxisTicks = m_Chart.m_rd.MakeLineDrawData(tickMarkPoints, true, m_majorTickStyle.TickMarkWidth,
														ElvaRo.RenderingDefinitions.LinePattern.Solid,
														1,
														ElvaRo.RenderingDefinitions.LineAntialias.None,
														this.m_majorTickStyle.natja.ToArgb(),
														ElvaRo.RenderingDefinitions.LineJointMitering.Mitered,
														true,
														false
														);

			}

			if (this.m_minorTickStyle != null && this.m_minorTickStyle.m_bVisible)
			{
				ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_ddMinorTicks);
				m_ddMinorTicks = m_Chart.m_rd.MakeLineDrawData(minorTickMarkPoints, true, (float)this.m_minorTickStyle.TickMarkWidth,
																		ElvaRo.RenderingDefinitions.LinePattern.Solid,
																		1,
																		ElvaRo.RenderingDefinitions.LineAntialias.None,
																		this.m_minorTickStyle.natja.ToArgb(),
																		ElvaRo.RenderingDefinitions.LineJointMitering.Mitered,
																		true,
																		false
																		);
			}


			// The axis draw data is up to date now.
			m_bIsAxisDrawDataDirty = false;
		}

		private string GetAutoLabelFormat(double valueRangeAtLabel)
		{
			// scale is the decimal exponent of the step truncated toward zero: a step of 0.5 gives
			// a logarithm of about -0.30 and scale 0.
			double logResult = Math.Log10(valueRangeAtLabel);
			double incrementStepSize = logResult / 10;
			int scale = (int)logResult;
			double powerResult = Math.Pow(10, scale - 1);
			bool ExpFormat = scale < 0;

			if (ExpFormat)
			{
				scale = -scale;
			}

			string defaultFormat = "0";

			// powerResult is multiplied by 10^i on pass i, so it grows by 1, 10, 100 and so on
			// cumulatively; the first value above the step sets incrementStepSize to the smallest
			// of 0.1, 0.2, 0.5 or 1 times it that exceeds the step. Example: step 0.5 tries 0.1,
			// then 1, and gets 1.
			for (int i = 0; true; i++)
			{
				powerResult = Math.Pow(10, i) * powerResult;

				// we have hit the roof! termination condition
				if (double.IsInfinity(powerResult))
					break;
				if (valueRangeAtLabel < powerResult)
				{
					if (valueRangeAtLabel < powerResult * 0.1)
					{
						incrementStepSize = powerResult * 0.1;
						break;
					}
					else if (valueRangeAtLabel < powerResult * 0.2)
					{
						incrementStepSize = powerResult * 0.2;
						break;
					}
					else if (valueRangeAtLabel < powerResult * 0.5)
					{
						incrementStepSize = powerResult * 0.5;
						break;
					}
					else if (valueRangeAtLabel < powerResult * 1)
					{
						incrementStepSize = powerResult * 1;
						break;
					}
				}
			}

			// A step below 1 needs one decimal more than its exponent, so 0.5 raises scale from 0
			// to 1.
			if (valueRangeAtLabel < 1)
			{
				scale++;
			}

			double abs_Log_MinVal = Math.Log10(Math.Abs(m_dMinAmplitude));
			double abs_Log_MaxVal = Math.Log10(Math.Abs(m_dMaxAmplitude));

			// Exponential notation is used once the step or either end of the amplitude range
			// reaches one million.
			if (scale >= 6 || abs_Log_MinVal >= 6 || abs_Log_MaxVal >= 6)
			{
				defaultFormat = "e1";
				// need to findout a smallest scale which can display steps

				Double nextValue = m_dMinAmplitude + incrementStepSize - ((m_dMinAmplitude + incrementStepSize) % incrementStepSize);
				int tempNoOfGridDivisions = (int)((m_dMaxAmplitude - m_dMinAmplitude) / incrementStepSize);
				Double tempLastValue = nextValue + tempNoOfGridDivisions * incrementStepSize;

				// convert the double to a string
				String nextValueString = nextValue.ToString(defaultFormat);
				String tempNextValueString = (nextValue + incrementStepSize).ToString(defaultFormat);
				String tempLastValueString = tempLastValue.ToString(defaultFormat);
				String tempLastValueMinusIncrementString = (tempLastValue - incrementStepSize).ToString(defaultFormat);

				// When the first two or the last two labels would print alike under "e1", mantissa
				// digits are added one at a time, up to 12, until both pairs differ; if none does,
				// the format ends with 12 zeros after the point.
				if ((nextValueString == tempNextValueString) || (tempLastValueString == tempLastValueMinusIncrementString))
				{
					defaultFormat = "0.";

					for (int i = 0; i < 12; i++)
					{
						String nextValueStringWithCustomFormat = nextValue.ToString(defaultFormat + "e0");
						tempNextValueString = (nextValue + incrementStepSize).ToString(defaultFormat + "e0");
						tempLastValueString = tempLastValue.ToString(defaultFormat + "e0");

						tempLastValueMinusIncrementString = (tempLastValue - incrementStepSize).ToString(defaultFormat + "e0");
						if ((nextValueStringWithCustomFormat != tempNextValueString) && (tempLastValueString != tempLastValueMinusIncrementString))
						{
							// abs_Log_MinVal below 0 means the absolute minimum amplitude is below
							// 1.
							if (abs_Log_MinVal < 0.0)
							{
								defaultFormat = defaultFormat + "0"; //put additional 0  if data is negative
							}
							defaultFormat = defaultFormat + "e0";
							return defaultFormat;
						}
						defaultFormat = defaultFormat + "0";
					}
					defaultFormat = defaultFormat + "e0";
				}
				return defaultFormat;
			}

			// Fixed-point format with scale decimals: a step of 0.003 gives scale 3 and "0.000",
			// 0.5 gives "0.0", and 25 stays "0".
			if (ExpFormat || valueRangeAtLabel < 1)
			{
				defaultFormat = defaultFormat + ".".Substring(0, 1);
				for (int i = 0; i < scale; i++)
				{
					defaultFormat = defaultFormat + "0";
				}
			}

			return defaultFormat;
		}
	}
}
