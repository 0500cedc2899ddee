/*
 * Draws every bar series of an XY view, one Y-axis segment at a time. For each Y axis, qbujo
 * collects the visible bar series bound to the given X axis and to that Y axis. It passes them to
 * qbtyc, qbtxy and qbtxx to build and place bar groups, then draws in three passes: shadows of all
 * series first, then bar fills with their labels, then the labels whose drawing was queued.
 * Temporary clip, transform, fill-colour and gradient-direction changes are undone after each draw
 * step. qbujp draws a list of rectangles, each with the fill at the same index, through qbukn.
 */
using SharpDX.Direct3D11;
using SharpDX.DXGI;
using SharpDX;
using System.Collections.Generic;
using Font = SharpDX.DirectWrite.TextFormat;
using System.Drawing;
using System;

namespace ElvaRo.WinForms.Charting
{
	public sealed partial class LightningChart
	{
		#region Bar series drawing
		/// <summary>
		/// Renders all bar series against axisX, segment by segment. The X range used for grouping
		/// comes from axisX unless rangeOverride is given, but the per-series transforms built by
		/// qbukd always use axisX's own minimum and maximum. A visible series that fails the rovpr
		/// check, or the rovps check when bound to axisX, aborts the whole draw with a
		/// ChartException instead of being skipped.
		/// </summary>
		private void qbujo(ElvaRo.WinForms.Charting.Axes.AxisX axisX, ElvaRo.RenderingDefinitions.RectangleRD graphRect, global::tcxab rangeOverride = null)
		{
			float segmentTop = 0;
			float segmentHeight = 0;

			double minimum = axisX.m_dMinimum;
			double maximum = axisX.m_dMaximum;

			// An override replaces both ends of the grouping range together, never just one of
			// them.
			if (rangeOverride != null)
			{
				minimum = rangeOverride.esqoj;
				maximum = rangeOverride.esqok;
			}

			// A null Y-axis list counts as zero axes, so nothing is drawn and no bar group state
			// on any axis is touched.
			int yAxisCount = (m_viewXY.m_listYAxes != null) ? m_viewXY.m_listYAxes.Count : 0;
			// clipFirst decides whether the clip rectangle is set before or after the series
			// transform is applied; every clip-and-transform block below repeats the same two
			// orderings.
			bool clipFirst = (oapkm.hxyts != global::tcwxy.fofgy);
			for (int yAxisIndex = 0; yAxisIndex < yAxisCount; yAxisIndex++)
			{
				// ####################################
				// ---- Draw one barseries segment ----
				// ####################################

				ElvaRo.WinForms.Charting.Axes.AxisY axisY = m_viewXY.m_listYAxes[yAxisIndex];

				// segmentTop and segmentHeight are the pixel band of this axis; they feed the zero
				// level, segment clipping and the StackSegment label positions.
				axisY.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);

				// Get bar series in this segment.
				List<ElvaRo.WinForms.Charting.SeriesXY.BarSeries> segmentSeries = new List<ElvaRo.WinForms.Charting.SeriesXY.BarSeries>();
				// Ends as the longest m_aValues length among the collected series; series with 3
				// and 5 values give 5.
				int maxBarCount = 0; // Amount of bars

				// Pixel coordinate of value 0 on this axis within the segment, passed to qbtxx as
				// the bar baseline.
				float zeroLevel = axisY.umqea(0, segmentTop, segmentHeight);

				// Declared once per segment, not per candidate; after each fofqd call its value
				// decides whether that candidate is collected.
				bool skipSeries = false;
				int barSeriesCount = (m_viewXY.m_listBarSeries != null) ? m_viewXY.m_listBarSeries.Count : 0;
				for (int candidateIndex = 0; candidateIndex < barSeriesCount; candidateIndex++)
				{
					ElvaRo.WinForms.Charting.SeriesXY.BarSeries candidate = m_viewXY.m_listBarSeries[candidateIndex];

					if (candidate.m_bVisible)
					{
						// fofpu is tested first, so ysrit runs only for series where it returns
						// false.
						if (!candidate.fofpu(m_viewXY))
							candidate.ysrit(m_viewXY);
						if (!m_viewXY.rovpr(candidate))
							throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, global::tcxcn.pwimw(37147), false);

						// Reference comparison: only series bound to this exact axisX instance are
						// drawn in this call.
						if (candidate.nvjfz == axisX)
						{
							if (!m_viewXY.rovps(candidate))
								throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, global::tcxcn.pwimw(37222), false);

							// Series on other Y axes are picked up when the outer loop reaches
							// their axis.
							if (candidate.nvjga == axisY)
							{
								candidate.fofqd(ref skipSeries);
								if (!skipSeries)
								{
									segmentSeries.Add(candidate);
									int valueCount = candidate.m_aValues.Length;
									if (valueCount > maxBarCount)
										maxBarCount = valueCount;
								}
							}
						}
					}
				}

				// Filled by qbtyc through the ref parameter.
				List<global::tcwzk> barGroups = new List<global::tcwzk>();

				// The groups are stored on axisY through nvkvm so code working per axis can reach
				// them after drawing.
				int groupCount = qbtyc(segmentSeries, maxBarCount, ref barGroups, minimum, maximum);
				axisY.nvkvm = barGroups;

				int groupLayout = qbtxy(axisX, groupCount, barGroups, rangeOverride);

				qbtxx(axisX, segmentTop, segmentHeight, axisY, groupLayout, groupCount, zeroLevel, barGroups);

				// Both ends are cleared first, so a segment with no groups leaves null rather than
				// groups from an earlier draw.
				axisY.nvktv = null;
				axisY.nvktw = null;
				if (groupCount > 0)
				{
					axisY.nvktv = barGroups[0];
					axisY.nvktw = barGroups[barGroups.Count - 1];
				}

				// View bounds used only for culling shadow rectangles and labels that fall wholly
				// outside.
				float viewLeft = graphRect.Left;
				float viewRight = graphRect.Right;
				float viewTop = graphRect.Top;
				float viewBottom = graphRect.Bottom;

				// Base transform built once per segment from graphRect and applied ahead of every
				// series transform in the first two passes.
				global::tcwxg baseTransform = oapkn.atqel(graphRect, 0, ElvaRo.RenderingDefinitions.ColorRD.White, ElvaRo.RenderingDefinitions.ColorRD.White, 0);

				// Layered is the default when the view has no axis layout object.
				YAxesLayout yAxesLayout = YAxesLayout.Layered;
				if (m_viewXY.m_axisLayout != null)
					yAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;

				int seriesCount = segmentSeries.Count;
				// First pass: shadows of all series are drawn before any bar, so a shadow never
				// covers a bar of another series in this segment.
				for (int shadowSeriesIndex = 0; shadowSeriesIndex < seriesCount; shadowSeriesIndex++)
				{
					ElvaRo.WinForms.Charting.SeriesXY.BarSeries shadowSeries = segmentSeries[shadowSeriesIndex];

					global::tcwxg shadowTransform = null;
					// A non-null nvkdy is what triggers a per-series transform from qbukd; without
					// it bars are drawn untransformed.
					bool hasShadowTransform = (shadowSeries.nvkdy != null);
					if (hasShadowTransform)
						shadowTransform = qbukd(shadowSeries, axisX.m_dMinimum, axisX.m_dMaximum, segmentTop, segmentHeight);

					// Draw shadow shapes
					if (shadowSeries.m_shadow.m_bVisible)
					{
						// Current clip saved so the shadow's clip change can be undone after
						// drawing.
						ElvaRo.RenderingDefinitions.RectangleRD clipBeforeShadow = oapkn.atqeo();

						// One shadow rectangle per bar rectangle in nvjuu.phitv, same order.
						ElvaRo.RenderingDefinitions.RectangleRD[] shadowRects = new ElvaRo.RenderingDefinitions.RectangleRD[shadowSeries.nvjuu.phitv.Count];
						for (int shadowBarIndex = 0; shadowBarIndex < shadowSeries.nvjuu.phitv.Count; shadowBarIndex++)
						{
							ElvaRo.RenderingDefinitions.RectangleRD barRect = shadowSeries.nvjuu.phitv[shadowBarIndex];
							// Culls on the union of the bar and its offset copy. Example: bar Left
							// 10, Right 20, offset X -15, viewLeft 12: max(5, 20) = 20 is not
							// below 12, so the shadow is kept.
							if (!(Math.Max(barRect.Right + shadowSeries.m_shadow.m_offset.m_iX, barRect.Right) < viewLeft || viewRight < Math.Min(barRect.Left, barRect.Left + shadowSeries.m_shadow.m_offset.m_iX) ||
								Math.Max(barRect.Bottom, barRect.Bottom + shadowSeries.m_shadow.m_offset.m_iY) < viewTop || viewBottom < Math.Min(barRect.Top, barRect.Top + shadowSeries.m_shadow.m_offset.m_iY)))
							{
								shadowRects[shadowBarIndex].X = barRect.X + shadowSeries.m_shadow.m_offset.m_iX;
								shadowRects[shadowBarIndex].Y = barRect.Y + shadowSeries.m_shadow.m_offset.m_iY;
								shadowRects[shadowBarIndex].Width = barRect.Width;
								shadowRects[shadowBarIndex].Height = barRect.Height;
							}
							else
								shadowRects[shadowBarIndex].Width = 0;
						}

						// All shadow rectangles go into one shape, using the shadow colour nvjes
						// for each colour argument.
						global::tcwxg shadowShape = oapkn.atqeu(shadowRects, shadowSeries.m_shadow.nvjes, shadowSeries.m_shadow.nvjes, global::tcwsx.kvung, 0, shadowSeries.m_shadow.nvjes);
						// Stack-segment limiting applies only in Stacked or Segmented layout;
						// otherwise, and when the series is not limited, the clip is graphRect.
						if (shadowSeries.m_bLimitYToStackSegment)
						{
							if ((yAxesLayout == YAxesLayout.Stacked) || (yAxesLayout == YAxesLayout.Segmented))
							{
								// Band of this axis across the full graph width, combined through
								// jowis with graphRect.
								ElvaRo.RenderingDefinitions.RectangleRD shadowSegmentClip = new ElvaRo.RenderingDefinitions.RectangleRD(graphRect.Left, segmentTop, graphRect.Width, segmentHeight);
								shadowSegmentClip.jowis(graphRect);
								if (clipFirst)
									oapkn.atqep(shadowSegmentClip);
								if (hasShadowTransform)
								{
									// This atqdv, atqds, atqdx, atqdw sequence applies
									// baseTransform and then the series transform; it is undone by
									// atqdy after drawing.
									oapkn.atqdv();
									oapkn.atqds(baseTransform);
									oapkn.atqdx(shadowTransform);
									oapkn.atqdw();
								}
								if (!clipFirst)
									oapkn.atqep(shadowSegmentClip);
							}
							else
							{
								if (clipFirst)
									oapkn.atqep(graphRect);
								if (hasShadowTransform)
								{
									oapkn.atqdv();
									oapkn.atqds(baseTransform);
									oapkn.atqdx(shadowTransform);
									oapkn.atqdw();
								}
								if (!clipFirst)
									oapkn.atqep(graphRect);
							}
						}
						else
						{
							if (clipFirst)
								oapkn.atqep(graphRect);
							if (hasShadowTransform)
							{
								oapkn.atqdv();
								oapkn.atqds(baseTransform);
								oapkn.atqdx(shadowTransform);
								oapkn.atqdw();
							}
							if (!clipFirst)
								oapkn.atqep(graphRect);
						}
						// Shape drawn, then the clip saved before the shadow is restored.
						oapkn.atqeb(shadowShape, true);
						oapkn.atqep(clipBeforeShadow);
					}
					else
					{
						// With the shadow hidden, nvjut is cleared instead.
						shadowSeries.nvjut = null;
					}

					// atqdy runs only when the transform sequence above ran, which needs both a
					// transform and a visible shadow.
					if (hasShadowTransform && shadowSeries.m_shadow.m_bVisible)
						oapkn.atqdy();
					// The series transform is disposed each iteration whether or not it was
					// applied.
					if (shadowTransform != null)
						shadowTransform.Dispose();
				}


				// ---- Draw the actual bar shapes in a second step ----
				// Bar titles are also drawn already (title drawn inside the loop below)
				// Bar titles are drawn here to make sure that bar title are on top of all the bars.
				// Bar titles will then overlap other series too

				// Variables for title drawings postponed to be inside segment clipping.
				// Collections are setup before the loop so that cleanup is easy.
				// Variables and collections are cleaned up before next iteration of the Y segments.
				List<List<global::tcwui>> queuedTexts = new List<List<global::tcwui>>();
				// queuedSeries, queuedLabelRects, queuedPreviousClips, queuedClipChanged and
				// queuedTexts are parallel lists; entries are added together under the same
				// queueDrawing condition, so one index describes one label.
				List<ElvaRo.WinForms.Charting.SeriesXY.BarSeries> queuedSeries = new List<ElvaRo.WinForms.Charting.SeriesXY.BarSeries>();
				List<ElvaRo.RenderingDefinitions.RectangleRD> queuedLabelRects = new List<ElvaRo.RenderingDefinitions.RectangleRD>();
				List<ElvaRo.RenderingDefinitions.RectangleRD> queuedPreviousClips = new List<ElvaRo.RenderingDefinitions.RectangleRD>();
				List<bool> queuedClipChanged = new List<bool>(); // Determines if a segment clipping rectangle is in use or not. We can't use the ElvaRo.RenderingDefinitions.RectangleRD.Empty
																 // because the segment could be positioned in such a way that the Rectangle would really be empty.

				// For each barseries on this segment
				for (int barSeriesIndex = 0; barSeriesIndex < seriesCount; barSeriesIndex++)
				{
					ElvaRo.WinForms.Charting.SeriesXY.BarSeries series = segmentSeries[barSeriesIndex];

					global::tcwxg seriesTransform = null;
					bool hasSeriesTransform = (series.nvkdy != null);
					if (hasSeriesTransform)
						seriesTransform = qbukd(series, axisX.m_dMinimum, axisX.m_dMaximum, segmentTop, segmentHeight);

					// With no bar rectangles the fill block is skipped and the label loop does
					// nothing, but the clip restore and FreeDrawData still run.
					int barCount = series.nvjuu.phitv.Count;
					// Restored after this series' bars and labels are drawn.
					ElvaRo.RenderingDefinitions.RectangleRD clipBeforeBars = oapkn.atqeo();

					if (0 < barCount)
					{
						#region Highlighted bars
						// Check that can the bars be highlighted
						bool highlighted = series.IsHighlighted();

						if (highlighted)
						{
							// Highlight bar border
							series.nvjge.vhurk(ElvaRo.RenderingDefinitions.ColorRD.Black, 50);
						}

						// Save state
						series.nvjfa = highlighted;

						// Check that collection of fills is long enough,
						// because Gradient fill case values don't copy from one index to another (it is not in CopyFrom-function either)
						// and so if there is less Fills than bars, high indexes in the list return null, and causes error.
						while (series.nvjuu.phitx.Count < barCount)
						{
							// Each added fill comes from Fill.twyms applied to m_fill, so every
							// bar index has a non-null fill.
							series.nvjuu.phitx.Add(Fill.twyms(series.m_fill, true));
						}

						if (series.nvjuu.phitx.Count > series.nvjuu.phitv.Count)
						{
							for (int fillIndex = series.nvjuu.phitv.Count; fillIndex < series.nvjuu.phitx.Count; fillIndex++)
							{
								series.dmxue(series.nvjuu.phitv.Count, series.nvjuu.phitx.Count - series.nvjuu.phitv.Count);
							}
						}

						// Highlight
						int fillCount = series.nvjuu.phitx.Count;
						// Original colours and gradient settings captured here are written back
						// after drawing.
						ElvaRo.RenderingDefinitions.ColorRD fillColor = series.m_fill.nvjes;
						ElvaRo.RenderingDefinitions.ColorRD fillGradientColor = series.m_fill.nvjew;
						ElvaRo.RenderingDefinitions.ColorRD bitmapTint = series.m_fill.m_bitmapFill.nvjef;
						double gradientDirection = series.m_fill.m_dGradientDirection;
						GradientFill gradientFillType = series.m_fill.m_enumGradientFillType;

						if (highlighted)
						{
							// Blink advances the oapcf counter on every draw and blends each fill
							// colour, gradient colour and bitmap tint with oapbn at 50.
							if (series.m_mouseHighlight == Highlight.Blink)
							{
								// Time pulse
								oapcf++;
								// Change the fill color
								for (int blinkIndex = 0; blinkIndex < fillCount; blinkIndex++)
								{
									series.nvjuu.phitx[blinkIndex].nvjes = fillColor.vhurk(oapbn, 50);
									series.nvjuu.phitx[blinkIndex].nvjew = fillGradientColor.vhurk(oapbn, 50);
									series.nvjuu.phitx[blinkIndex].m_bitmapFill.nvjef = bitmapTint.vhurk(oapbn, 50);
									series.nvjuu.phitx[blinkIndex].m_enumGradientFillType = gradientFillType;
								}//for
							}
							else if (series.m_mouseHighlight == Highlight.Simple)
							{
								// Change the fill color
								for (int simpleIndex = 0; simpleIndex < fillCount; simpleIndex++)
								{
									// Simple blends the same three colours with the
									// SimpleHighlightGradient default colour at 50.
									series.nvjuu.phitx[simpleIndex].nvjes = fillColor.vhurk(global::tcwxo.hqdsx(DefaultColors.SimpleHighlightGradient), 50);
									series.nvjuu.phitx[simpleIndex].nvjew = fillGradientColor.vhurk(global::tcwxo.hqdsx(DefaultColors.SimpleHighlightGradient), 50);
									series.nvjuu.phitx[simpleIndex].m_bitmapFill.nvjef = bitmapTint.vhurk(global::tcwxo.hqdsx(DefaultColors.SimpleHighlightGradient), 50);
									series.nvjuu.phitx[simpleIndex].m_enumGradientFillType = gradientFillType;
								}//for
							}
						}//if

						#endregion

						//Fill
						int directionCount = series.nvjuu.phitx.Count;
						// Gradient directions are saved, flipped for bars whose phitw value is
						// negative, and restored after drawing, so the flip affects only this
						// draw.
						List<double> savedDirections = null;
						if (0 < directionCount)
						{
							savedDirections = new List<double>(directionCount);
							for (int saveIndex = 0; saveIndex < directionCount; saveIndex++)
							{
								savedDirections.Add(series.nvjuu.phitx[saveIndex].m_dGradientDirection);
							}
							for (int flipIndex = 0; flipIndex < directionCount; flipIndex++)
							{
								if (series.nvjuu.phitw[flipIndex] < 0.0)
								{
									// The flip uses the series' m_fill direction: 90 gives 270,
									// and 450 gives 360 - 90 = 270 as well.
									series.nvjuu.phitx[flipIndex].m_dGradientDirection = 360 - gradientDirection % 360;
								}
							}
						}

						// Same clip and transform ordering as in the shadow pass.
						if (series.m_bLimitYToStackSegment)
						{
							if ((yAxesLayout == YAxesLayout.Stacked) || (yAxesLayout == YAxesLayout.Segmented))
							{
								ElvaRo.RenderingDefinitions.RectangleRD segmentClip = new ElvaRo.RenderingDefinitions.RectangleRD(graphRect.Left, segmentTop, graphRect.Width, segmentHeight);
								segmentClip.jowis(graphRect);
								if (clipFirst)
									oapkn.atqep(segmentClip);
								if (hasSeriesTransform)
								{
									oapkn.atqdv();
									oapkn.atqds(baseTransform);
									oapkn.atqdx(seriesTransform);
									oapkn.atqdw();
								}
								if (!clipFirst)
									oapkn.atqep(segmentClip);
							}
							else
							{
								if (clipFirst)
									oapkn.atqep(graphRect);
								if (hasSeriesTransform)
								{
									oapkn.atqdv();
									oapkn.atqds(baseTransform);
									oapkn.atqdx(seriesTransform);
									oapkn.atqdw();
								}
								if (!clipFirst)
									oapkn.atqep(graphRect);
							}
						}
						else
						{
							if (clipFirst)
								oapkn.atqep(graphRect);
							if (hasSeriesTransform)
							{
								oapkn.atqdv();
								oapkn.atqds(baseTransform);
								oapkn.atqdx(seriesTransform);
								oapkn.atqdw();
							}
							if (!clipFirst)
								oapkn.atqep(graphRect);
						}
						// Draws every bar with angle 0, the series border width and border colour
						// nvjge, and insideClip false.
						qbujp(series.nvjuu.phitv, series.nvjuu.phitx, 0, (float)series.m_dBorderWidth, series.nvjge, false);
						// Undoes the transform sequence, which ran only when a series transform
						// exists.
						if (hasSeriesTransform)
							oapkn.atqdy();

						if (savedDirections != null)
						{
							for (int restoreIndex = 0; restoreIndex < directionCount; restoreIndex++)
							{
								series.nvjuu.phitx[restoreIndex].m_dGradientDirection = savedDirections[restoreIndex];
							}
						}

						//Return highlight changes to original
						if (highlighted)
						{
							// Restores m_fill colours and every per-bar fill; bitmap tint is reset
							// on the per-bar fills only.
							series.m_fill.nvjes = fillColor;
							series.m_fill.nvjew = fillGradientColor;

							for (int resetIndex = 0; resetIndex < fillCount; resetIndex++)
							{
								series.nvjuu.phitx[resetIndex].nvjes = fillColor;
								series.nvjuu.phitx[resetIndex].nvjew = fillGradientColor;
								series.nvjuu.phitx[resetIndex].m_bitmapFill.nvjef = bitmapTint;
							}
						}
					}

					// Disposed before the labels, which take their position from the bar
					// rectangles and not from this transform.
					if (seriesTransform != null)
						seriesTransform.Dispose();

					// Draw bar titles
					for (int labelIndex = 0; labelIndex < barCount; labelIndex++)
					{
						// Draw bar labels

						ElvaRo.RenderingDefinitions.RectangleRD barRectangle = series.nvjuu.phitv[labelIndex];
						// phity maps a bar to its value index; a negative entry falls back to the
						// bar's own index.
						int valueIndex = series.nvjuu.phity[labelIndex];
						if (valueIndex < 0)
						{
							valueIndex = labelIndex;
						}

						// A label is drawn only when label style is visible and the value's text
						// is non-null and non-empty.
						if (series.m_labelStyle.m_bVisible && series.m_aValues[valueIndex].Text != null && series.m_aValues[valueIndex].Text.Length > 0)
						{
							global::tcwut labelFont = series.m_labelStyle.nvjet;
							// The measured text size is cached in jxhbc with the font's lckit in
							// jxhbd; it is measured again only when the cache is empty or the font
							// differs.
							if (series.m_aValues[valueIndex].jxhbc == ElvaRo.RenderingDefinitions.RectangleRD.Empty || series.m_aValues[valueIndex].jxhbd != labelFont.lckit)
							{
								series.m_aValues[valueIndex].jxhbc = oapfv(series.m_aValues[valueIndex].Text, labelFont);
								series.m_aValues[valueIndex].jxhbd = labelFont.lckit;
							}

							ElvaRo.RenderingDefinitions.RectangleRD labelSize = series.m_aValues[valueIndex].jxhbc;

							// Angles that are multiples of 360, such as 720, skip rotation; others
							// use the bounding box of the rotated text.
							if (series.m_labelStyle.m_dAngle % 360 != 0)
							{
								float rotatedMaxX, rotatedMinX, rotatedMaxY, rotatedMinY;
								float angleRadians = MathUtil.DegreesToRadians((float)series.m_labelStyle.m_dAngle);
								ElvaRo.RenderingEngine.RenderingEngineBase.mcrds(labelSize.Width, labelSize.Height, angleRadians, out rotatedMaxX, out rotatedMinX, out rotatedMaxY, out rotatedMinY);
								labelSize.Width = rotatedMaxX - rotatedMinX;
								labelSize.Height = rotatedMaxY - rotatedMinY;
							}

							double barValue = series.m_aValues[valueIndex].Value;

							Alignment horizontalAlignment = Alignment.Center;
							Alignment verticalAlignment = Alignment.Center;
							int labelX = 0;
							float labelY = 0;
							bool segmentAligned = false;
							bool queueDrawing = false;

							if (series.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarCenter)
							{
								// Bar centre: labelY is the vertical midpoint of the bar
								// rectangle, rounded.
								labelY = MathRoutines.RoundToInt(barRectangle.Y + barRectangle.Height / 2);
								verticalAlignment = Alignment.Center;
							}
							else if (series.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarTop || series.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarBottom)
							{
								bool alignToTop = false;
								int distance = series.m_labelStyle.m_iDistance;
								float borderOffset = (float)series.m_labelStyle.m_border.m_dWidth;
								// With Above or Stack stacking, the side depends on the value's
								// sign and axis reversal: BarTop on a non-reversed axis with value
								// -3 gives alignToTop false, so the label goes to the rectangle's
								// lower edge.
								if ((m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.Above) ||
									m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.Stack)
								{
									alignToTop = (series.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarTop && !series.nvjga.m_bReversed && 0 <= barValue) ||
										(series.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarTop && series.nvjga.m_bReversed && barValue < 0) ||
										(series.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarBottom && series.nvjga.m_bReversed && 0 <= barValue) ||
										(series.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarBottom && !series.nvjga.m_bReversed && barValue < 0);
								}
								else
								{
									alignToTop = ((series.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarTop && !series.nvjga.m_bReversed) ||
										(series.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarBottom && series.nvjga.m_bReversed));
								}

								// Labels are queued for the third pass unless stacking is Above.
								queueDrawing = (m_viewXY.m_barViewOptions.m_enumStacking != BarsStacking.Above);
								if (alignToTop)
								{
									labelY = MathRoutines.RoundToInt(barRectangle.Y);
								}
								else
								{
									// Lower edge: inside labels move up by the label height,
									// outside ones move down by it, and distance and border offset
									// are negated so the shared code below pushes away from the
									// bar. Example: bottom 200, height 20, outside, distance 5
									// gives 220, then 225.
									labelY = MathRoutines.RoundToInt(barRectangle.Y + barRectangle.Height);
									if (!series.m_labelStyle.m_bOutside)
									{
										labelY -= labelSize.Height;
									}
									else
									{
										labelY += labelSize.Height;
									}
									distance = -distance;
									borderOffset = -borderOffset;
								}
								// Outside labels move away from the bar by distance plus the
								// border width when the border is Outer; inside labels move
								// inward.
								if (series.m_labelStyle.m_bOutside)
								{
									verticalAlignment = Alignment.Near;
									labelY -= distance;
									if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
									{
										labelY -= borderOffset;
									}
								}
								else
								{
									verticalAlignment = Alignment.Far;
									labelY += distance;
									if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
										labelY += borderOffset;
								}
							}
							else if (series.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.StackSegmentTop)
							{
								// Segment-aligned labels use the axis band, not the bar, and later
								// switch the clip to oapkr.
								segmentAligned = true;
								labelY = segmentTop;
								if (series.m_labelStyle.m_bOutside)
								{
									verticalAlignment = Alignment.Near;
									labelY -= series.m_labelStyle.m_iDistance;
									if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
									{
										labelY -= (float)series.m_labelStyle.m_border.m_dWidth;
									}
								}
								else
								{
									verticalAlignment = Alignment.Far;
									labelY += series.m_labelStyle.m_iDistance;
									if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
									{
										labelY += (float)series.m_labelStyle.m_border.m_dWidth;
									}
								}
							}
							else if (series.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.StackSegmentBottom)
							{
								// Bottom of the band: outside moves further down, inside moves up.
								segmentAligned = true;
								labelY = segmentTop + segmentHeight;
								if (series.m_labelStyle.m_bOutside)
								{
									verticalAlignment = Alignment.Far;
									labelY += series.m_labelStyle.m_iDistance;
									if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
									{
										labelY += (float)series.m_labelStyle.m_border.m_dWidth;
									}
								}
								else
								{
									verticalAlignment = Alignment.Near;
									labelY -= series.m_labelStyle.m_iDistance;
									if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
									{
										labelY -= (float)series.m_labelStyle.m_border.m_dWidth;
									}
								}
							}
							// labelX is an int, so the border width is truncated before it is
							// applied.
							if (series.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarLeft)
							{
								labelX = MathRoutines.RoundToInt(barRectangle.X);
								if (series.m_labelStyle.m_bOutside)
								{
									horizontalAlignment = Alignment.Near;
									labelX -= series.m_labelStyle.m_iDistance;
									if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
									{
										labelX -= (int)series.m_labelStyle.m_border.m_dWidth;
									}
								}
								else
								{
									horizontalAlignment = Alignment.Far;
									labelX += series.m_labelStyle.m_iDistance;
									if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
									{
										labelX += (int)series.m_labelStyle.m_border.m_dWidth;
									}
								}
							}
							else if (series.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarCenter)
							{
								labelX = MathRoutines.RoundToInt(barRectangle.X + barRectangle.Width / 2);
								horizontalAlignment = Alignment.Center;
							}
							else if (series.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarRight)
							{
								labelX = MathRoutines.RoundToInt(barRectangle.X + barRectangle.Width);
								if (series.m_labelStyle.m_bOutside)
								{
									horizontalAlignment = Alignment.Far;
									labelX += series.m_labelStyle.m_iDistance;
									if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
									{
										labelX += (int)series.m_labelStyle.m_border.m_dWidth;
									}
								}
								else
								{
									horizontalAlignment = Alignment.Near;
									labelX -= series.m_labelStyle.m_iDistance;
									if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
									{
										labelX -= (int)series.m_labelStyle.m_border.m_dWidth;
									}
								}
							}
							// Add Barchart's label offset
							labelX += series.m_labelStyle.m_offset.m_iX;
							// The style offset is added last, after alignment, distance and border
							// adjustments.
							labelY += series.m_labelStyle.m_offset.m_iY;

							// previousClip keeps oapkr unless the label is segment-aligned, in
							// which case it holds the clip in use before switching to oapkr.
							ElvaRo.RenderingDefinitions.RectangleRD previousClip = oapkr;
							if (segmentAligned)
							{
								previousClip = oapkn.atqeo();
								oapkn.atqep(oapkr);
							}
							else
							{
								oapkn.atqep(graphRect);
							}

							List<global::tcwui> textObjects = new List<global::tcwui>();
							ElvaRo.RenderingDefinitions.RectangleRD textSize = series.m_aValues[valueIndex].jxhbc;
							// nvjtv is replaced for the text object's construction, which takes it
							// by ref, and restored after the label is handled.
							ElvaRo.RenderingDefinitions.RectangleRD savedTextRect = series.m_labelStyle.nvjtv;
							series.m_labelStyle.nvjtv = oapfv(series.m_aValues[valueIndex].Text, labelFont);
							global::tcwui labelText = new global::tcwui(series, null, series.m_aValues[valueIndex].Text, new ElvaRo.RenderingDefinitions.PointFloat(labelX, labelY), labelFont, series.m_labelStyle.nvjes, (global::tcwsy)horizontalAlignment,
								(global::tcwsy)verticalAlignment, series.m_labelStyle.m_dAngle, ref series.m_labelStyle.nvjtv);
							labelText.fppvw = oapfv(series.m_aValues[valueIndex].Text, labelFont);
							// The label box is centred on qbtxw's result and sized from the cached
							// unrotated text size, not from the rotated labelSize.
							ElvaRo.RenderingDefinitions.PointFloat labelCenter = qbtxw(labelText, oapfv);
							ElvaRo.RenderingDefinitions.RectangleRD labelRect = new ElvaRo.RenderingDefinitions.RectangleRD(
								labelCenter.X - textSize.Width / 2,
								labelCenter.Y - textSize.Height / 2,
								textSize.Width,
								textSize.Height);

							// Horizontal culling uses the graph bounds, vertical culling uses 0
							// and oapch.
							if (labelRect.Right < viewLeft || viewRight < labelRect.Left ||
								labelRect.Bottom < 0 || oapch < labelRect.Top)
							{
								// Text is not visible
							}
							else
							{
								// Queued labels store their box and clip state here and their text
								// objects after the text list is built.
								if (queueDrawing)
								{
									// Queue drawing for later
									// Add objects to the collection to be drawn within this loop
									queuedSeries.Add(series);
									queuedLabelRects.Add(labelRect);
									queuedPreviousClips.Add(previousClip);
									queuedClipChanged.Add(segmentAligned);
								}
								else
								{
									// Clip to segment region and draw
									if (series.m_bLimitYToStackSegment)
									{
										if ((yAxesLayout == YAxesLayout.Stacked) || (yAxesLayout == YAxesLayout.Segmented))
										{
											ElvaRo.RenderingDefinitions.RectangleRD labelSegmentClip = new ElvaRo.RenderingDefinitions.RectangleRD(graphRect.Left, segmentTop, graphRect.Width, segmentHeight);
											labelSegmentClip.jowis(labelRect);
											oapkn.atqep(labelSegmentClip);
										}
										else
										{
											oapkn.atqep(labelRect); // Segment
										}
									}
									else
									{
										oapkn.atqep(labelRect); // Segment
									}

									// Draws the label background and border through qbukn, with
									// the clip from m_viewXY.nvjlz.
									qbukn(labelRect,
										new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f),
										series.m_labelStyle.m_fill,
										!series.m_labelStyle.m_bOutside,
										m_viewXY.nvjlz,
										series.m_labelStyle.m_dAngle,
										series.m_labelStyle.m_border.m_style,
										(float)series.m_labelStyle.m_border.m_dWidth,
										series.m_labelStyle.m_border.nvjel,
										series.m_labelStyle.m_border.nvjem);
								}

								// Shadow text objects are added before the label text so the label
								// is drawn above them.
								if (series.m_labelStyle.m_shadow != null)
								{
									textObjects.AddRange(series.m_labelStyle.m_shadow.ufraw(labelText));
								}
								textObjects.Add(labelText);

								if (queueDrawing)
								{
									// Queue drawing for later
									// Add objects to the collection to be drawn within this loop
									queuedTexts.Add(textObjects);
								}
								else
								{
									// Clip to segment region and draw
									if (series.m_bLimitYToStackSegment)
									{
										// Text clip differs from the background clip: segment band
										// with graphRect, or oapkr for outside labels and
										// graphRect for inside ones.
										if ((yAxesLayout == YAxesLayout.Stacked) || (yAxesLayout == YAxesLayout.Segmented))
										{
											ElvaRo.RenderingDefinitions.RectangleRD textSegmentClip = new ElvaRo.RenderingDefinitions.RectangleRD(graphRect.Left, segmentTop, graphRect.Width, segmentHeight);
											textSegmentClip.jowis(graphRect);
											oapkn.atqep(textSegmentClip);
										}
										else
										{
											// Clip to rectangle depending if the label is drawn outside the graph panel
											if (series.m_labelStyle.m_bOutside)
											{
												oapkn.atqep(oapkr);
											}
											else
											{
												oapkn.atqep(graphRect);
											}
										}
									}
									else
									{
										// Clip to rectangle depending if the label is drawn outside the graph panel
										if (series.m_labelStyle.m_bOutside)
										{
											oapkn.atqep(oapkr);
										}
										else
										{
											oapkn.atqep(graphRect);
										}
									}

									// Draws the label text objects immediately for labels that are
									// not queued.
									oapkn.atqen(textObjects);
								}
							}

							series.m_labelStyle.nvjtv = savedTextRect;

							// Only segment-aligned labels changed the clip to oapkr, so only they
							// restore it here.
							if (segmentAligned)
							{
								oapkn.atqep(previousClip);
							}
						}
					}//labels

					// Restores the clip saved before this series' bars.
					oapkn.atqep(clipBeforeBars);

					// Drawing data of the series is released after each series is drawn.
					series.FreeDrawData(false);
				}

				// Drawing of the titles separate from the bars to make the segment clipping work properly

				if (0 < queuedSeries.Count)
				{
					int queuedCount = queuedSeries.Count;
					for (int queuedIndex = 0; queuedIndex < queuedCount; queuedIndex++)
					{
						ElvaRo.WinForms.Charting.SeriesXY.BarSeries queuedBarSeries = queuedSeries[queuedIndex];
						ElvaRo.RenderingDefinitions.RectangleRD labelBox = queuedLabelRects[queuedIndex];
						List<global::tcwui> texts = queuedTexts[queuedIndex];
						bool clipChanged = queuedClipChanged[queuedIndex];
						ElvaRo.RenderingDefinitions.RectangleRD savedClip = queuedPreviousClips[queuedIndex];

						global::tcwxg queuedTransform = null;
						bool hasQueuedTransform = (queuedBarSeries.nvkdy != null);
						if (hasQueuedTransform)
						{
							// The transform is rebuilt with qbukd here because the one from the
							// bar pass was already disposed; oapkp is applied as the base.
							queuedTransform = qbukd(queuedBarSeries, axisX.m_dMinimum, axisX.m_dMaximum, segmentTop, segmentHeight);

							oapkn.atqdv();
							oapkn.atqds(oapkp);
							oapkn.atqdx(queuedTransform);
							oapkn.atqdw();
						}

						if (queuedBarSeries.m_bLimitYToStackSegment)
						{
							if ((yAxesLayout == YAxesLayout.Stacked) || (yAxesLayout == YAxesLayout.Segmented))
							{
								ElvaRo.RenderingDefinitions.RectangleRD boxSegmentClip = new ElvaRo.RenderingDefinitions.RectangleRD(graphRect.Left, segmentTop, graphRect.Width, segmentHeight);
								boxSegmentClip.jowis(labelBox);
								oapkn.atqep(boxSegmentClip);
							}
							else
							{
								oapkn.atqep(labelBox); // Segment
							}
						}
						else
						{
							oapkn.atqep(labelBox); // Segment
						}

						// fdmrp receives the queued transform, which is null when the series has
						// none.
						global::tcwpc.fdmrp(queuedTransform);
						// Background box and border drawn with the same arguments as in the
						// unqueued path.
						qbukn(labelBox,
							new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f),
							queuedBarSeries.m_labelStyle.m_fill,
							!queuedBarSeries.m_labelStyle.m_bOutside,
							m_viewXY.nvjlz,
							queuedBarSeries.m_labelStyle.m_dAngle,
							queuedBarSeries.m_labelStyle.m_border.m_style,
							(float)queuedBarSeries.m_labelStyle.m_border.m_dWidth,
							queuedBarSeries.m_labelStyle.m_border.nvjel,
							queuedBarSeries.m_labelStyle.m_border.nvjem);

						// Text clip chosen as in the unqueued path, except that graphRect is used
						// for every case outside the segment band.
						if (queuedBarSeries.m_bLimitYToStackSegment)
						{
							if ((yAxesLayout == YAxesLayout.Stacked) || (yAxesLayout == YAxesLayout.Segmented))
							{
								ElvaRo.RenderingDefinitions.RectangleRD textClip = new ElvaRo.RenderingDefinitions.RectangleRD(graphRect.Left, segmentTop, graphRect.Width, segmentHeight);
								textClip.jowis(graphRect);
								oapkn.atqep(textClip);
							}
							else
							{
								oapkn.atqep(graphRect);
							}
						}
						else
						{
							oapkn.atqep(graphRect);
						}
						oapkn.atqen(texts);
						// Restores the clip saved when the label was segment-aligned.
						if (clipChanged)
						{
							oapkn.atqep(savedClip);
						}

						// Undoes the transform sequence applied for this label.
						if (hasQueuedTransform)
						{
							oapkn.atqdy();
						}
					}
				}
			}
		}

		/// <summary>
		/// Draws rectangles[i] with fills[i] through qbukn, so fills must hold at least as many
		/// entries as rectangles. The clip is read once and passed to every call; the border type
		/// is always Inner and both border colours are borderColor.
		/// </summary>
		private void qbujp(List<ElvaRo.RenderingDefinitions.RectangleRD> rectangles, List<Fill> fills, int angle, float borderWidth, ElvaRo.RenderingDefinitions.ColorRD borderColor, bool insideClip)
		{
			int count = rectangles.Count;
			ElvaRo.RenderingDefinitions.RectangleRD currentClip = oapkn.atqeo();
			ElvaRo.RenderingDefinitions.PointFloat center = new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f);
			for (int index = 0; index < count; index++)
			{
				ElvaRo.RenderingDefinitions.RectangleRD rectangle = rectangles[index];
				Fill fill = fills[index];
				qbukn(
					rectangle,
					center,
					fill,
					insideClip,
					currentClip,
					angle,
					BorderType.Inner,
					borderWidth,
					borderColor,
					borderColor);
			}
		}
		#endregion
	}
}
