// DataCursor: members that nothing in any part calls, on names declared nowhere, moved verbatim from DataCursor.cs
// (nothing in any part calls them by these names or by a scrambled name in their declaration-order slot; they read names declared nowhere). Also the first-commit bodies of three methods that now run 016's bodies (marked below). Kept out of the build; the README lists this file.
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using IRenderingCompatibleImage = ElvaRo.RenderingEngine.DrawData;
using IRenderingCompatibleFont = ElvaRo.RenderingDefinitions.SharedFont;
using PointColoringTarget = ElvaRo.WPF.BindableCharting.PointColoringTarget;
namespace ElvaRo.WinForms.Charting.DataCursor
{
public partial class DataCursor : ChartNode
{
		internal void ClearTextResults(){
			// The text result list is created lazily, so callers can always clear and fill it.
			if (this.m_results.m_textResults == null) {
				this.m_results.m_textResults = new List<Tuple<ChartNode, string>>();
			}
			this.m_results.m_textResults.Clear();
		}
// --- first-commit bodies of ResultRectangle_FixRotate, HaircrossDraw(IRenderingEngine) and DrawCursor, moved verbatim: these methods now
// run 016's CalculateAnchorAndRotationOrigin / RenderTrackingPoint / Render bodies (m_drawContext, RenderingUtils, DrawingParameters and the
// result-table groups they read are declared nowhere) ---
		private RenderingDefinitions.PointFloat ResultRectangle_FixRotate(double angleRad, ref RectangleRD rect, out RenderingDefinitions.PointFloat originAnchor, out RenderingDefinitions.PointFloat origin)
		{
			// Width and height are counted inclusively. For example, start 0 and limit 499 give
			// 500.
			float imageWidth = m_drawContext.m_iWidthPixelLimitWithBorders - m_drawContext.m_iWidthPixelStartWithBorders + 1;
			float imageHeight = m_drawContext.m_iHeightPixelLimitWithBorders - m_drawContext.m_iHeightPixelStartWithBorders + 1;
			float cornerScaler = 4;
			// The candidate corner arrays are allocated once and overwritten on every call, so
			// this method is not reentrant.
			if (m_aRotatingCornerCandidates == null)
			{
				m_aRotatingCornerCandidates = new RenderingDefinitions.PointFloat[4][];
				m_aRotatingCornerCandidates[0] = new RenderingDefinitions.PointFloat[4];
				m_aRotatingCornerCandidates[1] = new RenderingDefinitions.PointFloat[4];
				m_aRotatingCornerCandidates[2] = new RenderingDefinitions.PointFloat[4];
				m_aRotatingCornerCandidates[3] = new RenderingDefinitions.PointFloat[4];
			}
			RenderingDefinitions.PointFloat displacementPixel;

			// Rotating at origin 0_LB
			RenderingDefinitions.PointFloat b0_LB = rect.Location + new RenderingDefinitions.PointFloat(0, rect.Height);
			m_aRotatingCornerCandidates[0][0] = AxisRoundBase.RotatePoint(b0_LB, rect.Location, angleRad);
			m_aRotatingCornerCandidates[0][1] = AxisRoundBase.RotatePoint(b0_LB, RenderingUtils.GetSecondCorner(rect), angleRad);
			m_aRotatingCornerCandidates[0][2] = AxisRoundBase.RotatePoint(b0_LB, RenderingUtils.GetThirdCorner(rect), angleRad);
			m_aRotatingCornerCandidates[0][3] = AxisRoundBase.RotatePoint(b0_LB, RenderingUtils.GetFourthCorner(rect), angleRad);
			m_aRotatingCornerCandidates[1][0] = AxisRoundBase.RotatePoint(b0_LB, rect.Location + new RenderingDefinitions.PointFloat(0, rect.Height), angleRad);
			m_aRotatingCornerCandidates[1][1] = AxisRoundBase.RotatePoint(b0_LB, RenderingUtils.GetSecondCorner(rect) + new RenderingDefinitions.PointFloat(0, rect.Height), angleRad);
			m_aRotatingCornerCandidates[1][2] = AxisRoundBase.RotatePoint(b0_LB, RenderingUtils.GetThirdCorner(rect) + new RenderingDefinitions.PointFloat(0, rect.Height), angleRad);
			m_aRotatingCornerCandidates[1][3] = AxisRoundBase.RotatePoint(b0_LB, RenderingUtils.GetFourthCorner(rect) + new RenderingDefinitions.PointFloat(0, rect.Height), angleRad);
			m_aRotatingCornerCandidates[2][0] = AxisRoundBase.RotatePoint(b0_LB, rect.Location + new RenderingDefinitions.PointFloat(-rect.Width, rect.Height), angleRad);
			m_aRotatingCornerCandidates[2][1] = AxisRoundBase.RotatePoint(b0_LB, RenderingUtils.GetSecondCorner(rect) + new RenderingDefinitions.PointFloat(-rect.Width, rect.Height), angleRad);
			m_aRotatingCornerCandidates[2][2] = AxisRoundBase.RotatePoint(b0_LB, RenderingUtils.GetThirdCorner(rect) + new RenderingDefinitions.PointFloat(-rect.Width, rect.Height), angleRad);
			m_aRotatingCornerCandidates[2][3] = AxisRoundBase.RotatePoint(b0_LB, RenderingUtils.GetFourthCorner(rect) + new RenderingDefinitions.PointFloat(-rect.Width, rect.Height), angleRad);
			m_aRotatingCornerCandidates[3][0] = AxisRoundBase.RotatePoint(b0_LB, rect.Location + new RenderingDefinitions.PointFloat(-rect.Width, 0), angleRad);
			m_aRotatingCornerCandidates[3][1] = AxisRoundBase.RotatePoint(b0_LB, RenderingUtils.GetSecondCorner(rect) + new RenderingDefinitions.PointFloat(-rect.Width, 0), angleRad);
			m_aRotatingCornerCandidates[3][2] = AxisRoundBase.RotatePoint(b0_LB, RenderingUtils.GetThirdCorner(rect) + new RenderingDefinitions.PointFloat(-rect.Width, 0), angleRad);
			m_aRotatingCornerCandidates[3][3] = AxisRoundBase.RotatePoint(b0_LB, RenderingUtils.GetFourthCorner(rect) + new RenderingDefinitions.PointFloat(-rect.Width, 0), angleRad);
			// First pass: the first candidate, in index order, with all four rotated corners
			// inside the area wins outright. The inner loop stops at the first corner that falls
			// outside.
			for (int candidateIndex = 0; candidateIndex < m_aRotatingCornerCandidates.Length; candidateIndex++)
			{
				RenderingDefinitions.PointFloat[] cornerCandidates = m_aRotatingCornerCandidates[candidateIndex];
				int rotatedCandidateInside = 0;
				for (int cornerIndex = 0; cornerIndex < cornerCandidates.Length; cornerIndex++)
				{
					// This check allows one pixel before the start edge, while the grid check in
					// the second pass does not.
					if (m_drawContext.m_iWidthPixelStart - 1 <= cornerCandidates[cornerIndex].X && cornerCandidates[cornerIndex].X <= imageWidth && m_drawContext.m_iHeightPixelStart - 1 <= cornerCandidates[cornerIndex].Y && cornerCandidates[cornerIndex].Y <= imageHeight)
					{
						rotatedCandidateInside += 1;
					}
					else
					{
						break;
					}
				}
				if (rotatedCandidateInside == 4)
				{
					switch (candidateIndex)
					{
						case 0:
							originAnchor = new RenderingDefinitions.PointFloat(0, 1);
							displacementPixel = new RenderingDefinitions.PointFloat(cornerScaler, -cornerScaler);
							break;
						case 1:
							originAnchor = new RenderingDefinitions.PointFloat(0, 0);
							displacementPixel = new RenderingDefinitions.PointFloat(cornerScaler, cornerScaler);
							break;
						case 2:
							originAnchor = new RenderingDefinitions.PointFloat(1, 0);
							displacementPixel = new RenderingDefinitions.PointFloat(-cornerScaler, cornerScaler);
							break;
						case 3:
							originAnchor = new RenderingDefinitions.PointFloat(1, 1);
							displacementPixel = new RenderingDefinitions.PointFloat(-cornerScaler, -cornerScaler);
							break;
						default:
							originAnchor = new RenderingDefinitions.PointFloat(0, 1);
							displacementPixel = new RenderingDefinitions.PointFloat(cornerScaler, -cornerScaler);
							break;
					}
					origin = RenderingUtils.GetFourthCorner(rect);
					return displacementPixel;
				}
			}
			// Second pass, used only when no candidate fits completely: every integer point
			// between the un-rotated corners 0 and 2 is rotated back and counted if it lands
			// inside. The candidate with the most points inside wins, and ties keep the lower
			// index. The cost grows with the table's area in pixels.
			int bestCandidateIndex = -1;
			int bestCount = 0;
			for (int candidateIndex = 0; candidateIndex < m_aRotatingCornerCandidates.Length; candidateIndex++)
			{
				RenderingDefinitions.PointFloat[] cornerCandidates = m_aRotatingCornerCandidates[candidateIndex];
				// Rotating by -angleRad undoes the earlier rotation, which recovers the un-rotated
				// corner coordinates.
				int wBegin = (int)AxisRoundBase.RotatePoint(b0_LB, cornerCandidates[0], -angleRad).X;
				int hBegin = (int)AxisRoundBase.RotatePoint(b0_LB, cornerCandidates[0], -angleRad).Y;
				int wCount = (int)AxisRoundBase.RotatePoint(b0_LB, cornerCandidates[2], -angleRad).X;
				int hCount = (int)AxisRoundBase.RotatePoint(b0_LB, cornerCandidates[2], -angleRad).Y;
				int rotatedCandidateInside = 0;
				for (int wIndex = wBegin; wIndex <= wCount; wIndex++)
				{
					for (int hIndex = hBegin; hIndex <= hCount; hIndex++)
					{

						RenderingDefinitions.PointFloat cornerCandidate = AxisRoundBase.RotatePoint(b0_LB, new RenderingDefinitions.PointFloat(wIndex, hIndex), angleRad);
						if (!(cornerCandidate.X < m_drawContext.m_iWidthPixelStart) && !(cornerCandidate.X > imageWidth) && !(cornerCandidate.Y < m_drawContext.m_iHeightPixelStart) && !(cornerCandidate.Y > imageHeight))
						{
							rotatedCandidateInside += 1;
						}
					}
				}
				if (rotatedCandidateInside > bestCount)
				{
					bestCount = rotatedCandidateInside;
					bestCandidateIndex = candidateIndex;
				}
			}
			// No grid point was inside for any candidate, so the unshifted placement (candidate 0)
			// is used.
			if (bestCandidateIndex == -1)
			{
				originAnchor = new RenderingDefinitions.PointFloat(0, 1);
				origin = RenderingUtils.GetFourthCorner(rect);
				return new RenderingDefinitions.PointFloat(cornerScaler, -cornerScaler);
			}
			else
			{
				switch (bestCandidateIndex)
				{
					case 0:
						originAnchor = new RenderingDefinitions.PointFloat(0, 1);
						displacementPixel = new RenderingDefinitions.PointFloat(cornerScaler, -cornerScaler);
						break;
					case 1:
						originAnchor = new RenderingDefinitions.PointFloat(0, 0);
						displacementPixel = new RenderingDefinitions.PointFloat(cornerScaler, cornerScaler);
						break;
					case 2:
						originAnchor = new RenderingDefinitions.PointFloat(1, 0);
						displacementPixel = new RenderingDefinitions.PointFloat(-cornerScaler, cornerScaler);
						break;
					case 3:
						originAnchor = new RenderingDefinitions.PointFloat(1, 1);
						displacementPixel = new RenderingDefinitions.PointFloat(-cornerScaler, -cornerScaler);
						break;
					default:
						originAnchor = new RenderingDefinitions.PointFloat(0, 1);
						displacementPixel = new RenderingDefinitions.PointFloat(cornerScaler, -cornerScaler);
						break;
				}
				// Every branch reports the same origin, the fourth corner of rect. Callers rotate
				// all table content about this point.
				origin = RenderingUtils.GetFourthCorner(rect);
				return displacementPixel;
			}
		}

		internal virtual void HaircrossDraw(IRenderingEngine iRenderer)
		{
			iRenderer.DrawBitmap_RD(m_trackingPointImage);
		}

		internal virtual void DrawCursor(IRenderingEngine iRenderer) {
			if (!m_isShowed) {
				return;
			}
			if (m_bShowHaircross) {
				this.DrawHaircross(iRenderer);
			}
			if (m_bShowTrackingPoint) {
				this.HaircrossDraw(iRenderer);
			}
			if (m_bShowLabels) {
				this.DrawLabels(iRenderer);
			}
			if (m_bShowResultTable) {
				// The table is drawn only when there is something to list: result groups, or a
				// non-empty set of text results.
				if (0 < this.m_results.m_resultGroups.Count || (this.m_results.m_textResults != null && 0 < this.m_results.m_textResults.Count)) {
					float borderWidth = (float)this.m_results.m_border.m_dWidth;
					RectangleRD drawRect = m_rectResult;
					BorderType borderType = this.m_results.m_border.m_style;
					switch (borderType)
					{
						// For an Outer border the content is moved inward by the border width.
						case BorderType.Outer:
							drawRect.X += borderWidth;
							drawRect.Y -= borderWidth;
							break;
						case BorderType.None:
							break;
						case BorderType.Inner:
							break;
					}
					double angle = this.m_results.m_dRotateAngle;
					double angleRad = MathRoutines.DegreesAsRadians(angle);
					RenderingDefinitions.PointFloat origin, originAnchor;
					// drawRect may be adjusted by reference. All later positions are rotated about
					// origin and then shifted by displacementPixel, so text, indicators and lines
					// move with the frame.
					RenderingDefinitions.PointFloat displacementPixel = this.ResultRectangle_FixRotate(angleRad, ref drawRect, out originAnchor, out origin);

					RectangleRD drawingRect = drawRect;
					// Moved by half its size because the rectangle is drawn relative to
					// originAnchor and rotated by angle.
					drawingRect.X -= (drawingRect.Width/2) ;
					drawingRect.Y += (drawingRect.Height/2);
					drawingRect.Location += displacementPixel;

					// The DirectX renderer takes its own border-type mapping. Every other renderer
					// uses the plain border style.
					if (iRenderer is DirectXGraphicsWrapper)
					{
						m_drawContext.DrawRectangleDirectX(drawingRect, originAnchor, this.m_results.m_backGround, false, RectangleRD.Empty, angle, RenderingUtils.ToDirectXBorderType(this.m_results.m_border.m_style), borderWidth, this.m_results.m_border.m_color1, this.m_results.m_border.m_penColor2);
					}
					else
					{
						m_drawContext.DrawRectangle(drawingRect, originAnchor, this.m_results.m_backGround, false, RectangleRD.Empty, angle, this.m_results.m_border.m_style, borderWidth, this.m_results.m_border.m_color1, this.m_results.m_border.m_penColor2, false, false);
					}

					RenderingDefinitions.PointFloat regionRasterLocation_LT = drawRect.Location;
					// Converts the anchored location back to the unrotated top-left corner, then
					// applies the padding. For anchor (1,0) on a 120x60 table the X moves left by
					// 120 and the Y is not shifted.
					regionRasterLocation_LT.X -= originAnchor.X * drawRect.Width;
					regionRasterLocation_LT.Y += (1-originAnchor.Y) * drawRect.Height;
					regionRasterLocation_LT.X += this.m_results.m_padding.Left;
					regionRasterLocation_LT.Y += this.m_results.m_padding.Top;

					RenderingDefinitions.PointFloat inner_LT = regionRasterLocation_LT;
					RenderingDefinitions.PointFloat originAnchorZero = new RenderingDefinitions.PointFloat(0.5f,0.5f);

					// One row's height is the height of an empty string in the value font.
					RectangleRD emptyRect = iRenderer.GetStringRectangle("", this.m_results.m_mappedValueFont);
					float yPixelStep = emptyRect.Height;
					// Text results take precedence: when present, they are drawn and the method
					// returns, so result groups are not drawn at all.
					if (this.m_results.m_textResults != null && 0 < this.m_results.m_textResults.Count) {
						ColorRD c = this.m_results.m_textColor;
						// Each indicator strip is a quarter of a row high. For example, a row
						// height of 16 gives a strip 4 high.
						SizeFloat sizeRD = new SizeFloat(drawRect.Width, (float)(yPixelStep/(4)));
						regionRasterLocation_LT.Y += 2;
						inner_LT.Y = regionRasterLocation_LT.Y;
						foreach (Tuple<ChartNode, string> valPair in this.m_results.m_textResults) {
							if (!string.IsNullOrEmpty(valPair.Item2)) {
								ChartNode node = valPair.Item1;
								if (this.m_bShowColorIndicator) {
									inner_LT.Y = regionRasterLocation_LT.Y;
									RenderingDefinitions.PointFloat indicatorLocationRD_LT = new RenderingDefinitions.PointFloat(regionRasterLocation_LT.X + drawRect.Width/2 - this.m_results.m_padding.Left, regionRasterLocation_LT.Y - this.m_results.m_padding.Top);
									AxisRoundBase.RotatePoint(origin, ref indicatorLocationRD_LT, angleRad);
									indicatorLocationRD_LT += displacementPixel;
									ColorRD indicatorColor = this.IndicatorDefinition(node);
									iRenderer.DrawRectangle_RD(originAnchorZero, indicatorLocationRD_LT, sizeRD, indicatorColor, indicatorColor, FillDirection.Solid, angle, SmoothingQuality.HighSpeed, 0f, indicatorColor, indicatorColor);
									regionRasterLocation_LT.Y += sizeRD.Height;
								}

								if (this.m_results.m_bUseSeriesTitleColor) {
									c = this.ForeColorDefinition(node);
								}

								// Environment.NewLine is listed first so a CRLF pair is taken as
								// one break. Empty segments draw nothing but still advance one
								// row.
								string[] lines = valPair.Item2.Split(new string[] { Environment.NewLine, "\n", "\r", "\r\n", }, StringSplitOptions.None);
								foreach (string line in lines) {
									if (!string.IsNullOrEmpty(line)) {
										RectangleRD bounds = iRenderer.GetStringRectangle(line, this.m_results.m_mappedValueFont);
										RectangleRD outRect = new RectangleRD(0f, 0f, 0f, 0f);
										inner_LT = regionRasterLocation_LT + new RenderingDefinitions.PointFloat(bounds.Width/2, yPixelStep/2) ;
										AxisRoundBase.RotatePoint(origin, ref inner_LT, angleRad);
										inner_LT += displacementPixel;

										using (DrawingParameters rd = new DrawingParameters(this,
											null, line, inner_LT, 
											this.m_results.m_mappedValueFont,
											c,
											TextOrientation.Center,
											TextOrientation.Center,
											angle,
											ref outRect,
											false))
										{
											iRenderer.DrawString(rd);
										}
									}
									regionRasterLocation_LT.Y += yPixelStep;

								}
								inner_LT.Y = regionRasterLocation_LT.Y;
							}
						}
						return;
					}
					float y0 = regionRasterLocation_LT.X;
					for (int a = 0; this.m_results.m_resultGroups.Count > a; a++) {
						ResultTable.ResultGroup group = this.m_results.m_resultGroups[a];
						RectangleRD groupRect = group.Bounds;
						groupRect.X = y0;
						groupRect.Y = regionRasterLocation_LT.Y;
						groupRect.Width = (float)(drawRect.Width - this.m_results.m_padding.Left - this.m_results.m_padding.Right);
						ColorRD column = ColorRD.Transparent;
						if (this.m_results.m_bUseSeriesTitleColor) {
							column = this.ForeColorDefinition(group.Node);
						} else {
							column = this.m_results.m_textColor;
						}
						inner_LT = groupRect.Location + new RenderingDefinitions.PointFloat(groupRect.Width/2, groupRect.Height/2) ;
						AxisRoundBase.RotatePoint(origin, ref inner_LT, angleRad);
						inner_LT += displacementPixel;
						SizeFloat sizeRD = new SizeFloat();
						if (this.m_bShowColorIndicator) {
							int lineno = 1;
							if (!string.IsNullOrEmpty(group.Title)) {
								lineno = group.Title.Split('\n').Length;
							}
							// The group indicator height is divided by the number of title lines.
							// For example, a group height of 40 with a two-line title gives 40/4/2
							// = 5.
							sizeRD = new SizeFloat(drawRect.Width, (float)(groupRect.Height/(4)/lineno));
							RenderingDefinitions.PointFloat indicatorLocationRD_LT = new RenderingDefinitions.PointFloat(regionRasterLocation_LT.X + drawRect.Width/2 - this.m_results.m_padding.Left, regionRasterLocation_LT.Y - this.m_results.m_padding.Top);
							AxisRoundBase.RotatePoint(origin, ref indicatorLocationRD_LT, angleRad);
							indicatorLocationRD_LT += displacementPixel;
							ColorRD indicatorColor = this.IndicatorDefinition(group.Node);
							iRenderer.DrawRectangle_RD(originAnchorZero, indicatorLocationRD_LT, sizeRD, indicatorColor, indicatorColor, FillDirection.Solid, angle, SmoothingQuality.HighSpeed, 0f, indicatorColor, indicatorColor);
							regionRasterLocation_LT.Y += 2;
						}
						regionRasterLocation_LT.X = y0;
						inner_LT = regionRasterLocation_LT + new RenderingDefinitions.PointFloat(groupRect.Width/2, groupRect.Height/2) ;
						AxisRoundBase.RotatePoint(origin, ref inner_LT, angleRad);
						inner_LT += displacementPixel;
						float num2 = groupRect.Height;
						DrawingParameters rd = new DrawingParameters( this, 
							null, 
							group.Title, inner_LT,
							this.m_results.m_mappedHeaderFont,
							column,
							TextOrientation.Center,
							TextOrientation.Center,
							angle, ref groupRect, false );
						// The raster rectangle is cleared after construction, so groupRect is used
						// only for layout and its Height is restored from num2.
						rd.m_rasterRectangle = RectangleRD.Empty;

						iRenderer.DrawString(rd);
						groupRect.Height = num2;
						float num3 = groupRect.Bottom;
						regionRasterLocation_LT.Y += groupRect.Height;
						if (!this.m_results.IsGroupCollapsed(a)) {
							float num4 = y0;
							float tokenWidth = group.NameColumnWidth;

							foreach (ResultTable.ResultItem items in group.Items) {
								regionRasterLocation_LT.Y += 2;
								num4 = regionRasterLocation_LT.X;
								regionRasterLocation_LT.X = num4 + 4f;

								RectangleRD ItemRect = iRenderer.GetStringRectangle(items.Name, this.m_results.m_mappedValueFont);
								inner_LT = regionRasterLocation_LT + new RenderingDefinitions.PointFloat(ItemRect.Width/2, ItemRect.Height/2) ;
								AxisRoundBase.RotatePoint(origin, ref inner_LT, angleRad);
								inner_LT += displacementPixel;

								rd = new DrawingParameters( this, null, items.Name, inner_LT, this.m_results.m_mappedValueFont, column, TextOrientation.Center, TextOrientation.Center, angle, ref ItemRect, false );
								iRenderer.DrawString(rd);
								regionRasterLocation_LT.X += tokenWidth;
								for (int b = 0; items.Values.Count > b; b++) {
									ItemRect = iRenderer.GetStringRectangle(items.Values[b], this.m_results.m_mappedValueFont);
									// Each value column starts ResultTable.ValueOffset plus 4
									// pixels past the previous position.
									regionRasterLocation_LT.X += ResultTable.ValueOffset + 4f;

									inner_LT = regionRasterLocation_LT + new RenderingDefinitions.PointFloat(ItemRect.Width/2, ItemRect.Height/2) ;
									AxisRoundBase.RotatePoint(origin, ref inner_LT, angleRad);
									inner_LT += displacementPixel;

									rd = new DrawingParameters( this, null, items.Values[b], inner_LT, this.m_results.m_mappedValueFont, column, TextOrientation.Center, TextOrientation.Center, angle, ref ItemRect, false );
									iRenderer.DrawString(rd);
								}
								regionRasterLocation_LT.Y += items.Height;
								regionRasterLocation_LT.X = num4;
							}
							// The vertical divider sits just after the name column. It runs from
							// the bottom of the group title to the last item row.
							num4 += tokenWidth + ResultTable.ValueOffset;
							RenderingDefinitions.PointFloat startPoint = new RenderingDefinitions.PointFloat ( num4, num3);
							RenderingDefinitions.PointFloat endPoint = new RenderingDefinitions.PointFloat( num4, regionRasterLocation_LT.Y);

							AxisRoundBase.RotatePoint(origin, ref startPoint, angleRad);
							AxisRoundBase.RotatePoint(origin, ref endPoint, angleRad);

							startPoint += displacementPixel;
							endPoint += displacementPixel;
							iRenderer.DrawLine_RD(new RenderingDefinitions.PointFloat[] { startPoint, endPoint }, (float)(borderWidth/2d), PointShape.Rectangle, 1, DashStyle.Solid, 
								this.m_results.m_border.m_color1.Color, DashCap.Flat);
							// Horizontal separators go only between groups, never after the last
							// one.
							if (1 < this.m_results.m_resultGroups.Count && a < this.m_results.m_resultGroups.Count - 1) {
								startPoint = new RenderingDefinitions.PointFloat ( groupRect.X, regionRasterLocation_LT.Y);
								endPoint = new RenderingDefinitions.PointFloat( groupRect.Right, regionRasterLocation_LT.Y);

								AxisRoundBase.RotatePoint(origin, ref startPoint, angleRad);
								AxisRoundBase.RotatePoint(origin, ref endPoint, angleRad);

								startPoint += displacementPixel;
								endPoint += displacementPixel;
								iRenderer.DrawLine_RD(new RenderingDefinitions.PointFloat[] { startPoint, endPoint }, (float)(borderWidth/2d), PointShape.Rectangle, 1, DashStyle.Solid, 
									this.m_results.m_border.m_color1.Color, DashCap.Flat);
							}
						} else if (this.m_bShowColorIndicator) {
							regionRasterLocation_LT.Y += sizeRD.Height;
						}
					}
				}
			}
		}
// --- moved members end ---
}
}
