// First-commit members of LightningChart.LinePointFilters.cs, moved here verbatim (kept out of the build). LightningChart.LinePointFilters is the first commit's
// piece of the axis helpers ibiwa..ibiwi in plain names (declaration order; LightningChart.XAxisDrawing calls GetFilteredLinePointsX as ibiwd).
// These members are a rewrite on names no part declares (ElementTriggerInfo/ToolPoolRD templates, ToolRenderer.MeasureTextBounds,
// m_rd.Emmit/MultiEmmit/EmmitPattern/SetRenderOrder, RenderingContext, MiniScale m_InternalUserFriendlyRange*, AxisYTitle/MiniScaleTitle
// m_textMetrics, Triggering m_staticXGrid*Template, AxisX m_minorGridPatterns, ...); nothing calls them under these names. Standing in
// for them in the build: GetCalculationIncrementToFit = ibiwe and DrawMiniScale = ibiwf (LanneRen.YAxes.cs, joined from 011
// qbuew/qbuex; the GDI mini scale is LightningChart.TitlesAndBackground's DrawYAxisMiniScale), DrawGridLinesX = ibiwg = the joined DrawXGrid (016),
// DrawMinorXTicks/DrawMajorXTicks = ibiwh/ibiwi (LanneRen.MainRender, joined from 016 DrawStaticXGridMinor/Major); GetYAxisShadowLineRD (ibiwa)
// has no caller. LightningChart.LinePointFilters.cs keeps FillLinePoints and GetFilteredLinePointsY/X (ibiwb..ibiwd), which the axis passes call.
using System;
using System.Drawing.Drawing2D;
using System.Text;
using System.Windows.Forms;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.WinForms.Charting.Titles;
using System.Collections.Generic;

using ElvaRo.RenderingEngine;
using MessageSeverity = ElvaRo.WPF.BindableCharting.MessageSeverity;
using ElementTriggerInfo = ElvaRo.RenderingDefinitions.BatchTextDrawItem;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Chart control.
	/// </summary>
	public sealed partial class LightningChart : UserControl,IChartNode,IChartNodeInt
	{
		private ElementTriggerInfo GetYAxisShadowLineRD(
			bool bTitleNotLabel, 
			ref List<ElementTriggerInfo> xAxisTemplates,
			ref List<ElementTriggerInfo> yAxisTemplates,
			bool bLeft,
			AxisY leftAxis,
			AxisYTitle yAxisTitle,
			float fLeft, 
			float fWidth,
			int iXRayStart)
		{
			// Axes on the right shift the ray start by one pixel; label lines in depth-rendering
			// modes shift five more on either side.
			if (leftAxis.AssignedPosition(AlignmentHorizontal.Right))
			{
				iXRayStart++;
				if (!bTitleNotLabel && m_dcGDI != null && m_dcGDI.m_enumDepthMode != R3DDepthMode.NoZ) iXRayStart += 5;
			}
			else if (leftAxis.AssignedPosition(AlignmentHorizontal.Left) && !bTitleNotLabel && m_dcGDI != null && m_dcGDI.m_enumDepthMode != R3DDepthMode.NoZ)
			{
				iXRayStart += 5;
			}

			// The title's distance is zeroed below for a left shadow line and must be restored
			// after the forced line is built, so it is saved here.
			int prevDistanceFromAxis = yAxisTitle.m_iDistanceFromAxis;

			if (bLeft)
			{
				int iLeftTicksLength = 0;
				int iRightTicksLength = 0;
				// major ticks
				if (leftAxis.m_majorTickStyle != null && leftAxis.m_majorTickStyle.m_bVisible)
				{
					// Center alignment splits the tick length across both sides of the axis; Near
					// and Far put it all on one side.
					switch (leftAxis.m_majorTickStyle.m_enumAlignment)
					{
						case Alignment.Center: iLeftTicksLength = iRightTicksLength = leftAxis.m_majorTickStyle.m_iLineLength / 2; break;
						case Alignment.Far: iRightTicksLength = leftAxis.m_majorTickStyle.m_iLineLength; break;
						case Alignment.Near: iLeftTicksLength = leftAxis.m_majorTickStyle.m_iLineLength; break;
					}
				}
				// minor ticks
				if (leftAxis.m_minorTickStyle != null && leftAxis.m_minorTickStyle.m_bVisible)
				{
					// Minor ticks only widen a side, so the longer of major and minor tick decides
					// the offset.
					switch (leftAxis.m_minorTickStyle.m_enumAlignment)
					{
						case Alignment.Center:
							iRightTicksLength = Math.Max(iRightTicksLength, leftAxis.m_minorTickStyle.m_iLineLength / 2);
							iLeftTicksLength = Math.Max(iLeftTicksLength, leftAxis.m_minorTickStyle.m_iLineLength / 2);
							break;
						case Alignment.Far: iRightTicksLength = Math.Max(iRightTicksLength, leftAxis.m_minorTickStyle.m_iLineLength); break;
						case Alignment.Near: iLeftTicksLength = Math.Max(iLeftTicksLength, leftAxis.m_minorTickStyle.m_iLineLength); break;
					}
				}
				// custom ticks.
				int iCustomTicksSize = 0;
				if (leftAxis.m_bCustomTicksEnabled)
				{
					iCustomTicksSize = leftAxis.GetCustomTicksSize();
					// Custom ticks only extend the left side.
					if (iLeftTicksLength < iCustomTicksSize) iLeftTicksLength = iCustomTicksSize;
				}

				int iLabelGap = (int)(leftAxis.m_bLabelsVisible ? leftAxis.m_dLabelTickGap : 0);

				// Only the longest axis adds its widest label length, so the title clears the
				// labels.
				if (leftAxis.m_bLabelsVisible && leftAxis.IsLongest)
				{
					iLabelGap += (int)leftAxis.m_fMaxLabelLength;
				}				

				if (yAxisTitle.m_enumHorizAlign == YAxisTitleAlignmentHorizontal.Right)
					iXRayStart += iLabelGap + iRightTicksLength;
				else if (yAxisTitle.m_enumHorizAlign == YAxisTitleAlignmentHorizontal.Left)
					iXRayStart -= iLabelGap + iLeftTicksLength;

				// The tick and label offsets are already folded into iXRayStart, so the title
				// distance is cleared to avoid adding the gap twice; it is restored after the call
				// below.
				yAxisTitle.m_iDistanceFromAxis = 0;
			}


			ElementTriggerInfo line = GetForcedYAxisShadowLineRD(leftAxis, yAxisTitle, iXRayStart, fLeft, fLeft + fWidth, ref xAxisTemplates, ref yAxisTemplates, bTitleNotLabel);
			// Restored straight after the only call that reads the zeroed distance.
			yAxisTitle.m_iDistanceFromAxis = prevDistanceFromAxis;
			// Title metrics are measured once and kept; label metrics are measured every time and
			// copied onto the returned line.
			if (bTitleNotLabel)
			{
				if (yAxisTitle.m_textMetrics == RectangleRD.Empty)
				{
					yAxisTitle.m_textMetrics = lmtgt(yAxisTitle.m_strTitleText, yAxisTitle.m_toolFactory);
				}
			}
			else
			{
				yAxisTitle.m_textMetrics = lmtgt(yAxisTitle.m_strTitleText, yAxisTitle.m_toolFactory);
				line.m_textMetrics = yAxisTitle.m_textMetrics;
			}
			return line;


		}

		
		private int GetCalculationIncrementToFit(AxisBase axis, double rangeStart, double rangeEnd, string reserveDigitStr, string leadDigitStr, double[] ticks, int tickCount, ToolPoolRD tools, Function_RD_ToString rd_ToString, float fAvaialbleSize,ref int iMaxLabelLength,ref int iMaxLabelHeight)
		{
			// Stays 1 (label every tick) when no value formats to a non-empty string or everything
			// fits.
			int increment = 1;
			//prevent overlapping
			double val;
			// The range end and start are measured besides the ticks so the widest and tallest
			// possible labels are counted even when no tick lands on them.
			string formattedVal = axis.FormatAxisValue(rangeEnd, leadDigitStr, reserveDigitStr, true);
			bool bIsVisible = false;
			SharpDX.Vector2 rotationPoint = new SharpDX.Vector2(0f,1f);
			if (!string.IsNullOrEmpty(formattedVal))
			{
				iMaxLabelLength = formattedVal.Length;
				iMaxLabelHeight = (int)Math.Ceiling(ToolRenderer.MeasureTextBounds(lmtgt(formattedVal, tools), axis.m_dLabelsAngle, rotationPoint));
				bIsVisible = true;
			}

			formattedVal = axis.FormatAxisValue(rangeStart, leadDigitStr, reserveDigitStr, true);
			if (!string.IsNullOrEmpty(formattedVal))
			{
				iMaxLabelHeight = Math.Max(iMaxLabelHeight,(int)Math.Ceiling(ToolRenderer.MeasureTextBounds(lmtgt(formattedVal, tools), axis.m_dLabelsAngle, rotationPoint)));
				int iLength = formattedVal.Length;
				if (iMaxLabelLength < iLength) iMaxLabelLength = iLength;
				bIsVisible = true;
			}
			
			for (int i = 0; i < tickCount; i++)
			{
				val = ticks[i];
				formattedVal = axis.FormatAxisValue(val, leadDigitStr, reserveDigitStr, true);
				if (!string.IsNullOrEmpty(formattedVal))
				{
					if (iMaxLabelLength < formattedVal.Length) 
						iMaxLabelLength = formattedVal.Length;
					int iMaxHeight = (int)Math.Ceiling(ToolRenderer.MeasureTextBounds(rd_ToString(formattedVal, tools), axis.m_dLabelsAngle, rotationPoint));
					if (iMaxLabelHeight < iMaxHeight) iMaxLabelHeight = iMaxHeight;
					bIsVisible = true;
				}
			}

			if(bIsVisible)
			{
				// Available span over the tallest measured label gives the label count that fits;
				// e.g. 100 px and 12 px labels give (100+2)/12 = 8. Only reached when some label
				// was formatted, so iMaxLabelHeight came from a measured string.
				int iMaxPossibleTickCount = ((int)fAvaialbleSize + 2) / iMaxLabelHeight;

				if (iMaxPossibleTickCount < 1) 
					iMaxPossibleTickCount = 1;
				// With more ticks than fit, every increment-th tick is labelled; e.g. 20 ticks and
				// room for 8 give 20/8+1 = 3, so about 7 labels are shown.
				if (iMaxPossibleTickCount < tickCount)
					increment = tickCount / iMaxPossibleTickCount + 1;
			}
			return increment;
		}
		/// <summary>
		/// Draws a scale bar sized to round data units near the preferred pixel size, against the
		/// first X axis. Nothing is drawn without an X axis.
		/// </summary>
		private void DrawMiniScale(AxisY yAxis, float fMarginTopBottom, float fTotalHeight, int iViewX, int iViewY, ref List<ElementTriggerInfo> labelTemplates)
		{
			if (m_viewXY.m_listXAxes == null || m_viewXY.m_listXAxes.Count==0)
			{
				return;
			}
			
			AxisX defaultXAxis=m_viewXY.m_listXAxes!=null? m_viewXY.m_listXAxes[0]:null;
			
			
			yAxis.m_miniScale.m_InternalUserFriendlyRangeX=m_viewXY.GetAbsoluteSize(defaultXAxis,(int)yAxis.m_miniScale.m_preferredSize.m_dWidth,0,
				-1,-1);

			yAxis.m_miniScale.m_InternalUserFriendlyRangeY=m_viewXY.GetAbsoluteSize(yAxis,0,(int)yAxis.m_miniScale.m_preferredSize.m_dHeight,
				-1,-1);

			// The Y pixel direction can make the data span negative; its magnitude is used for
			// rounding.
			if (yAxis.m_miniScale.m_InternalUserFriendlyRangeY<0) yAxis.m_miniScale.m_InternalUserFriendlyRangeY=-yAxis.m_miniScale.m_InternalUserFriendlyRangeY;

				
			yAxis.m_miniScale.m_fUserFriendlyRangeX = AxisBase.CalculateUserFriendlyScaleRange(yAxis.m_miniScale.m_InternalUserFriendlyRangeX, out yAxis.m_miniScale.m_iFriendlyDigitsAfterDecimalPointX, UserFriendlyScaleCalcCondition.Nearest, ScaleMultipleFlags.yAny | ScaleMultipleFlags.zRound);
			yAxis.m_miniScale.m_fUserFriendlyRangeY = AxisBase.CalculateUserFriendlyScaleRange(yAxis.m_miniScale.m_InternalUserFriendlyRangeY, out yAxis.m_miniScale.m_iFriendlyDigitsAfterDecimalPointY, UserFriendlyScaleCalcCondition.Nearest, ScaleMultipleFlags.yAny | ScaleMultipleFlags.zRound);

			// Bar length in pixels is rescaled to the rounded span; e.g. 50 px preferred, raw 3.7
			// units rounded to 4 gives round(4/3.7*50) = 54 px.
			int iMiniScalePixelScaleX = (int)(Math.Round((yAxis.m_miniScale.m_fUserFriendlyRangeX
				/ yAxis.m_miniScale.m_InternalUserFriendlyRangeX) * yAxis.m_miniScale.m_preferredSize.m_dWidth));
			int iMiniScalePixelScaleY = (int)(Math.Round((yAxis.m_miniScale.m_fUserFriendlyRangeY / yAxis.m_miniScale.m_InternalUserFriendlyRangeY) * yAxis.m_miniScale.m_preferredSize.m_dHeight));
			
			
			if (iMiniScalePixelScaleX < 0) iMiniScalePixelScaleX = -iMiniScalePixelScaleX;
			if (iMiniScalePixelScaleY < 0) iMiniScalePixelScaleY = -iMiniScalePixelScaleY;

			int xMiniScaleStart = 0;
			float yMiniScaleStart = 0;

			if (yAxis.m_miniScale.m_enumHorizAlign == AlignmentHorizontal.Left)
			{
				xMiniScaleStart = m_viewXY.m_iMarginLeft + yAxis.m_miniScale.m_offset.m_iX;
			}
			else if (yAxis.m_miniScale.m_enumHorizAlign == AlignmentHorizontal.Center)
			{
				// Center alignment offsets by half the bar so the bar, not its start, is centred.
				xMiniScaleStart = (m_viewXY.m_iMarginLeft + lmtct - m_viewXY.m_iMarginRight) / 2
					+ yAxis.m_miniScale.m_offset.m_iX - iMiniScalePixelScaleX / 2;
			}
			else if (yAxis.m_miniScale.m_enumHorizAlign == AlignmentHorizontal.Right)
			{
				xMiniScaleStart = lmtct - m_viewXY.m_iMarginRight + yAxis.m_miniScale.m_offset.m_iX - iMiniScalePixelScaleX;
			}

			if (yAxis.m_miniScale.m_enumVertAlign == AlignmentVertical.Top)
			{
				yMiniScaleStart = fMarginTopBottom + yAxis.m_miniScale.m_offset.m_iY;
			}
			else if (yAxis.m_miniScale.m_enumVertAlign == AlignmentVertical.Center)
			{
				yMiniScaleStart = (fMarginTopBottom + fTotalHeight)/2
					+ yAxis.m_miniScale.m_offset.m_iY - iMiniScalePixelScaleY / 2;
			}
			else if (yAxis.m_miniScale.m_enumVertAlign == AlignmentVertical.Bottom)
			{
				yMiniScaleStart = fTotalHeight + yAxis.m_miniScale.m_offset.m_iY - iMiniScalePixelScaleY;
			}

			// The view origin is added after alignment so the alignment maths stays in plot
			// coordinates.
			xMiniScaleStart =(int)(xMiniScaleStart+iViewX);
			yMiniScaleStart = yMiniScaleStart+iViewY;

			// calculate user coordinates
			defaultXAxis.PositionToValue(xMiniScaleStart, out yAxis.m_miniScale.m_fPositionXUser,false);
			yAxis.PositionToValue(yMiniScaleStart,out yAxis.m_miniScale.m_fPositionYUser);

			int iLineThickness = 1;
			int iDistance = 2;
			int iLineFullDimension = yAxis.m_miniScale.m_iThickness+2*iDistance;

			
			if (yAxis.m_miniScale.m_bShowY)
			{
				// A logarithmic axis has no constant unit per pixel, so the bar is replaced by an
				// information message.
				if (yAxis.m_scaleType == ScaleType.Logarithmic)
				{
					PushException(MessageSeverity.Information,MessageType.InvalidLogAxisOperation,this,bgtCommon.GetString(86010), "",false,null);
				}
				else
				{
					// One line thickness is reserved for the top cap, and one more for Center
					// direction.
					int heightVert = iMiniScalePixelScaleY - iLineThickness;
					if (yAxis.m_miniScale.m_enumDirection == VerticalDirection.Center)
					{
						heightVert-=iLineThickness;
					}

					m_rd.Emmit(new RectangleRD(xMiniScaleStart, yMiniScaleStart + iLineThickness, yAxis.m_miniScale.m_iThickness, heightVert),
						yAxis.m_miniScale.m_clrColor);
					m_rd.Emmit(new RectangleRD(xMiniScaleStart - iLineFullDimension / 2 + yAxis.m_miniScale.m_iThickness / 2, yMiniScaleStart,
						iLineFullDimension, iLineThickness), yAxis.m_miniScale.m_clrColor);
	
					int iLineVertLength = iDistance;
					// The bottom cap runs full width unless the X bar joins it there.
					if (!yAxis.m_miniScale.m_bShowX || yAxis.m_miniScale.Direction == VerticalDirection.Center)
							iLineVertLength=iLineFullDimension;


						m_rd.Emmit(new RectangleRD(
						xMiniScaleStart - iLineFullDimension / 2 + yAxis.m_miniScale.m_iThickness / 2,
						yMiniScaleStart + iMiniScalePixelScaleY - iLineThickness,
						iLineVertLength, iLineThickness),
						yAxis.m_miniScale.m_clrColor);

					if (yAxis.m_miniScale.m_labelY.m_bVisible)
					{
						string labelStr;
						labelStr = yAxis.m_miniScale.m_fUserFriendlyRangeY.ToString(yAxis.m_miniScale.m_iFriendlyDigitsAfterDecimalPointY) + bgtCommon.GetString(85819) + yAxis.m_units.m_strTitleText;

						Alignment fromLineVerticalAlignment = Alignment.Center;
						Alignment linePosAlignment = Alignment.Near;

						float topPos=0;

						float leftPos=xMiniScaleStart-yAxis.m_miniScale.m_labelY.m_iDistance;

						if (yAxis.m_miniScale.m_labelY.m_enumAlign == Alignment.Near)
						{
							fromLineVerticalAlignment = Alignment.Far;
							topPos = yMiniScaleStart;
						}
						else if (yAxis.m_miniScale.m_labelY.m_enumAlign == Alignment.Center)
						{
							fromLineVerticalAlignment = Alignment.Center;
							topPos = yMiniScaleStart + iMiniScalePixelScaleY/2;
						}
						else if (yAxis.m_miniScale.m_labelY.m_enumAlign == Alignment.Far)
						{
							fromLineVerticalAlignment = Alignment.Near;
							topPos = yMiniScaleStart + iMiniScalePixelScaleY;
						}

						ToolPoolRD toolFactory = yAxis.m_miniScale.m_labelY.m_toolFactory;
						ElementTriggerInfo label = new ElementTriggerInfo(yAxis.m_miniScale.m_labelY, null, labelStr,
							new PointFloat(leftPos, topPos),
							toolFactory, 
							yAxis.m_miniScale.m_labelY.m_clrColor, 
							(AlignmentRD)linePosAlignment, (AlignmentRD)fromLineVerticalAlignment, yAxis.m_miniScale.m_labelY.m_dAngle, ref yAxis.m_miniScale.m_labelY.m_textMetrics, false);
						labelTemplates.AddRange(yAxis.m_miniScale.m_labelY.m_shadow.ConstructShadowTemplate(label));
						labelTemplates.Add(label);
						yAxis.m_miniScale.m_labelY.m_textMetrics = lmtgt(labelStr, toolFactory);
						PointFloat point = GetCenterCoord(label, lmtgt);
						RectangleRD rectangle = new RectangleRD(point.X - yAxis.m_miniScale.m_labelY.m_textMetrics.Width / 2,
							point.Y - yAxis.m_miniScale.m_labelY.m_textMetrics.Height / 2,
							yAxis.m_miniScale.m_labelY.m_textMetrics.Width,
							yAxis.m_miniScale.m_labelY.m_textMetrics.Height);
						
						EvaluateToolBackground(rectangle, new PointFloat(0.5f, 0.5f), yAxis.m_miniScale.m_labelY.m_fill, false, RectangleRD.Empty, yAxis.m_miniScale.m_labelY.m_dAngle, yAxis.m_miniScale.m_labelY.m_border.m_style, (float)yAxis.m_miniScale.m_labelY.m_border.m_dWidth,
							yAxis.m_miniScale.m_labelY.m_border.m_fillMode,
							yAxis.m_miniScale.m_labelY.m_border.m_clrColor,		
							false, false);
					}
				}
			}
			
			// The X bar is placed relative to the Y bar's direction: middle for Center, bottom for
			// Up, top otherwise.
			if (yAxis.m_miniScale.m_bShowX)
			{
				if (defaultXAxis.m_scaleType == ScaleType.Logarithmic)
				{
					PushException(MessageSeverity.Information,MessageType.InvalidLogAxisOperation,this,bgtCommon.GetString(85817), "",false,null);
				}
				else
				{
					float yHorizontal = yMiniScaleStart;
					bool bUseHorizFinishing = true;
					if (yAxis.m_miniScale.m_enumDirection == VerticalDirection.Center && yAxis.m_miniScale.m_bShowY)
					{
						yHorizontal = (float)(yMiniScaleStart+iMiniScalePixelScaleY/2 - yAxis.m_miniScale.m_iThickness/2);
						bUseHorizFinishing = false;
					}
					else if (yAxis.m_miniScale.m_enumDirection == VerticalDirection.Up)
					{
						yHorizontal = (float)(yMiniScaleStart+iMiniScalePixelScaleY - yAxis.m_miniScale.m_iThickness);
					}

					// The width leaves out the Y bar's thickness and the end cap's line.
					int widthHor = iMiniScalePixelScaleX - yAxis.m_miniScale.m_iThickness-iLineThickness;
					int iCommonXPos = (int)(xMiniScaleStart+yAxis.m_miniScale.m_iThickness);
					float yfFinishingVertPos = (yMiniScaleStart+iMiniScalePixelScaleY);
					int iFinishingLineLength = iDistance;

					// Without a Y bar the X bar begins at the start and gets a full-height cap at
					// each end.
					if (yAxis.m_miniScale.m_bShowY == false)
					{
						iCommonXPos = (int)(xMiniScaleStart+iLineThickness);
						widthHor = (int)(iMiniScalePixelScaleX-2*iLineThickness);

						yfFinishingVertPos = (yHorizontal - iLineFullDimension / 2 + yAxis.m_miniScale.m_iThickness / 2);
						iFinishingLineLength = iLineFullDimension;
					}
					
					m_rd.Emmit(new RectangleRD(iCommonXPos,
						yHorizontal,
						widthHor,
						yAxis.m_miniScale.m_iThickness),
						yAxis.m_miniScale.m_clrColor);


					if (bUseHorizFinishing)
					m_rd.Emmit(new RectangleRD(xMiniScaleStart,yfFinishingVertPos,iLineThickness,iFinishingLineLength), 
						yAxis.m_miniScale.m_clrColor);

					m_rd.Emmit(new RectangleRD(xMiniScaleStart+iMiniScalePixelScaleX-iLineThickness,
						yHorizontal - iLineFullDimension / 2 + yAxis.m_miniScale.m_iThickness / 2,
						iLineThickness,iLineFullDimension), 
						yAxis.m_miniScale.m_clrColor);



					if (yAxis.m_miniScale.m_labelX.m_bVisible)
					{
						string labelStr;
						labelStr = yAxis.m_miniScale.m_fUserFriendlyRangeX.ToString(yAxis.m_miniScale.m_iFriendlyDigitsAfterDecimalPointX) 
							+ bgtCommon.GetString(85819) + defaultXAxis.m_units.m_strTitleText;

						Alignment lineHorizontalAlignment = yAxis.m_miniScale.m_labelX.m_enumAlign;
						Alignment fromLineHorizontalAlignment = Alignment.Center;

						float topPos = 0;
						float leftPos = xMiniScaleStart+iMiniScalePixelScaleX/2;

						if (yAxis.m_miniScale.m_labelX.m_enumAlign == Alignment.Near)
						{
							topPos=yHorizontal-yAxis.m_miniScale.m_labelX.m_iDistance;
						}
						else if (yAxis.m_miniScale.m_labelX.m_enumAlign == Alignment.Center)
						{
							topPos=yHorizontal+yAxis.m_miniScale.m_iThickness/2;
						}
						else if (yAxis.m_miniScale.m_labelX.m_enumAlign == Alignment.Far)
						{
							topPos=yHorizontal+yAxis.m_miniScale.m_iThickness+yAxis.m_miniScale.m_labelX.m_iDistance;
						}

						ToolPoolRD toolFactory = yAxis.m_miniScale.m_labelX.m_toolFactory;
						ElementTriggerInfo label = new ElementTriggerInfo(yAxis.m_miniScale.m_labelX, null, labelStr, 
							new PointFloat(leftPos, topPos), toolFactory, 
							yAxis.m_miniScale.m_labelX.m_clrColor, 
							(AlignmentRD)fromLineHorizontalAlignment, (AlignmentRD)lineHorizontalAlignment, yAxis.m_miniScale.m_labelX.m_dAngle, ref yAxis.m_miniScale.m_labelX.m_textMetrics, false);
						labelTemplates.AddRange(yAxis.m_miniScale.m_labelX.m_shadow.ConstructShadowTemplate(label));
						labelTemplates.Add(label);
						yAxis.m_miniScale.m_labelX.m_textMetrics = lmtgt(labelStr, toolFactory);
						PointFloat point = GetCenterCoord(label, lmtgt);
						RectangleRD rectangle = new RectangleRD(point.X - yAxis.m_miniScale.m_labelX.m_textMetrics.Width / 2,
							point.Y - yAxis.m_miniScale.m_labelX.m_textMetrics.Height / 2,
							yAxis.m_miniScale.m_labelX.m_textMetrics.Width,
							yAxis.m_miniScale.m_labelX.m_textMetrics.Height);

						EvaluateToolBackground(rectangle, new PointFloat(0.5f, 0.5f), yAxis.m_miniScale.m_labelX.m_fill, false, RectangleRD.Empty, yAxis.m_miniScale.m_labelX.m_dAngle, yAxis.m_miniScale.m_labelX.m_border.m_style, (float)yAxis.m_miniScale.m_labelX.m_border.m_dWidth,
							yAxis.m_miniScale.m_labelX.m_border.m_fillMode,
							yAxis.m_miniScale.m_labelX.m_border.m_clrColor, 
							false, false);
					}
				}
			}
		}


		private void DrawGridLinesX(AxisX excelAxis, int marginLeft, int marginRight, double XMin, double XMax, int iViewY, RenderingSettings renderingContext)
		{
			if (excelAxis.m_majorGrid == null || !excelAxis.m_majorGrid.m_bVisible) return;
				bool bUseCustomTicks = false;

			bool bIsRound = true;


			List<ElementTriggerInfo> templates = null, thickTemplates = null, tickTemplates = null;

			// Toggled both ways to leave render order in the not-forced state before drawing.
			m_rd.SetRenderOrder(true);
			m_rd.SetRenderOrder(false);

			DrawGridLinesXDo(excelAxis, marginLeft, marginRight, m_viewXY.m_iMarginTop, m_viewXY.ViewRectAbs.Height, iViewY, XMin, XMax, false, false, bUseCustomTicks, bIsRound, false,
				ref templates, ref thickTemplates, ref tickTemplates, true, renderingContext);
			// The grid contexts are rebuilt on the next call; they are released here only when a
			// rendering mask is set.
			if (renderingContext != null && 0 <= renderingContext.renderingMask)
			{
				if (excelAxis.m_gridMinorContext != null) RenderingContext.DestroyContext(ref excelAxis.m_gridMinorContext);
				if (excelAxis.m_gridMajorContext != null) RenderingContext.DestroyContext(ref excelAxis.m_gridMajorContext);
			}
		}


		private void DrawMinorXTicks(AxisX excelAxis)
		{


			if (excelAxis.m_triggering.m_staticXGridMinorTemplate == null)
			{
				// Each major division is split into minor divisions, plus one closing line; e.g. 5
				// major by 4 minor gives 21 lines.
				int iTickCountMinor = (int)excelAxis.m_triggering.m_staticXGridMajorOptions.m_uiDivCount * (int)excelAxis.m_triggering.m_staticXGridMinorOptions.m_uiDivCount + 1;
				if (iTickCountMinor < 2)
				{
					return;
				}

				int iArrayLength = iTickCountMinor*2;
				PointFloat[] newArrData = new PointFloat[iArrayLength];

				// construct line template for minor vertical tick grid lines
				float marginLeft = m_viewXY.m_iMarginLeft;
				// Lines are evenly spaced across the plot width; i counts two points per line, so
				// i*xInc/2 is the line's X.
				float xInc = (float)(lmtct - m_viewXY.m_iMarginRight - m_viewXY.m_iMarginLeft) / (iTickCountMinor - 1);
				float xStart;
				for (int i = 0; (i < iArrayLength); i += 2)
				{
					xStart = marginLeft + i * xInc/2;
					newArrData[i].X = xStart;
					newArrData[i + 1].X = xStart;
				}

				// The template is built once and reused until it is reset to null.
				m_rd.EmmitPattern(ref excelAxis.m_triggering.m_staticXGridMinorTemplate, GetFilteredLinePointsX(newArrData,true,excelAxis.m_triggering.m_staticXGridMinorOptions), true,1f,
					EnumHelper.GetAxisPattern(excelAxis.m_triggering.m_staticXGridMinorOptions.m_enumPattern),
					excelAxis.m_triggering.m_staticXGridMinorOptions.m_iPatternScale,AssolutePatternEnum.Disabled,
					excelAxis.m_triggering.m_staticXGridMinorOptions.m_clrColor.GetAbsoluteColor(),
					LineEndStyle.Round, true, false, true);
			}

			bool bSomePatternsInUse = false;
			// Minor grid pattern
			if (excelAxis.m_minorGridPatterns.m_array!=null && 0 < excelAxis.m_minorGridPatterns.m_array.Count)
			{
				bSomePatternsInUse = true;
				// Every pattern context is applied in turn before the minor grid is emitted; one
				// Restore follows.
				foreach(RenderingSettings o in excelAxis.m_minorGridPatterns.m_array)
				{
					RenderingContext context = m_rd.GetRenderingContext(o.m_staticSeriesContext, 0.0, ColorRD.White);
					m_rd.SetRenderingContext(context);
					RenderingContext.DestroyContext(ref context);
				}
			}

			m_rd.MultiEmmit(excelAxis.m_triggering.m_staticXGridMinorTemplate);

			if (bSomePatternsInUse)
			{
				m_rd.Restore();
			}
		}

		private void DrawMajorXTicks(AxisX excelAxis)
		{

			if (excelAxis.m_triggering.m_staticXGridMajorTemplate == null)
			{
				// Major divisions plus one closing line; below two lines nothing is drawn.
				int major = (int)excelAxis.m_triggering.m_staticXGridMajorOptions.m_uiDivCount + 1;
				if (major < 2)
				{
					return;
				}
				int iArrayLength = major*2;
				PointFloat[] newArrData = new PointFloat[iArrayLength];
	
				// construct line template for major vertical tick grid lines
				float marginLeft = m_viewXY.m_iMarginLeft;
				float xInc = (float)(lmtct - m_viewXY.m_iMarginRight - m_viewXY.m_iMarginLeft) / (major - 1);
				float xStart;
				for (int i = 0; (i < iArrayLength); i += 2)
				{
					xStart = marginLeft + i * xInc/2;
					newArrData[i].X = xStart;
					newArrData[i + 1].X = xStart;
				}
				
				m_rd.EmmitPattern(ref excelAxis.m_triggering.m_staticXGridMajorTemplate, GetFilteredLinePointsX(newArrData,true,excelAxis.m_triggering.m_staticXGridMajorOptions), true,1f,
					EnumHelper.GetAxisPattern(excelAxis.m_triggering.m_staticXGridMajorOptions.m_enumPattern),
					excelAxis.m_triggering.m_staticXGridMajorOptions.m_iPatternScale,AssolutePatternEnum.Disabled,
					excelAxis.m_triggering.m_staticXGridMajorOptions.m_clrColor.GetAbsoluteColor(),
					LineEndStyle.Round, true, false, true);
			}
			m_rd.MultiEmmit(excelAxis.m_triggering.m_staticXGridMajorTemplate);
		}
		
	}
}
