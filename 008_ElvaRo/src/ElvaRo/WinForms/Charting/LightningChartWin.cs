/*
 * Draws a chart's horizontal bands, vertical bands and XY annotations, using either the direct
 * renderer m_rd or the lmtlq path (taken when renderDirect is false). Each band method converts
 * its begin and end values to pixels through an axis, then rounds and clamps them. It builds a
 * list holding one rectangle, optionally masks out clip areas, and draws the fill and border, then
 * the title. Last, it releases the mask. The annotation method selects cached geometry for the
 * pass, then draws the shadow, arrow, body fill, highlight, border, text and handles in that
 * order. Each step sets and resets the shared stencil, anti-alias and clip-rectangle state of
 * m_rd.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.RenderingEngines.Gdi;
using ElvaRo.Common.InternalEnums;

namespace ElvaRo.WinForms.Charting;

public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt, IDisposable
{
	/// <summary>
	/// Maps the band's value range to rows on axisY's segment and spans the band horizontally
	/// across the graph area. The rectangle is stored in band.m_rectBand. The caller's clip
	/// rectangle is restored on exit, because the clip-area and title steps change it.
	/// </summary>
	private void DrawHorizontalBand(Band band, bool renderDirect, AxisX axisX, ElvaRo.Common.InternalEnums.SeriesDrawingOrderFilter axisData, double minimum, double maximum, int pass, RectangleRD clipRect, Lcal scaleBreak, bool clipFirst, AxisY axisY, RectangleRD graphRect)
	{
		band.natkq.GetGraphSegmentTopAndHeight(out var top, out var height);
		float bandBottom;
		float bandTop;
		// The XOR picks the top edge. For a non-reversed axis with Begin=10 and End=20, the
		// condition is false and End gives the top. With Begin=20 and End=10, it is true and Begin
		// gives the top. So the order in which the values were set does not matter; only axis
		// reversal flips the choice.
		if (axisY.m_bReversed ^ (band.m_dValueEnd < band.m_dValueBegin))
		{
			bandTop = axisY.GetValueToCoordinatesConversionResult(band.m_dValueBegin, top, height);
			bandBottom = axisY.GetValueToCoordinatesConversionResult(band.m_dValueEnd, top, height);
		}
		else
		{
			bandTop = axisY.GetValueToCoordinatesConversionResult(band.m_dValueEnd, top, height);
			bandBottom = axisY.GetValueToCoordinatesConversionResult(band.m_dValueBegin, top, height);
		}
		// Rounding to whole pixels keeps the band's edges on pixel rows before the clamps below
		// compare them.
		bandTop = MathRoutines.RoundToInt(bandTop);
		bandBottom = MathRoutines.RoundToInt(bandBottom);
		// Clamps the rows to the range -lmtcs through lmtcs+1. Example with lmtcs=500 and a
		// computed top of 600: top becomes 500 and bottom 501, so the band shrinks to a two-row
		// strip at the edge instead of vanishing.
		if (bandTop < -lmtcs)
		{
			bandTop = -lmtcs;
		}
		if (bandBottom < bandTop)
		{
			bandBottom = 0f;
		}
		else if (bandBottom < 0f)
		{
			bandBottom = 0f;
		}
		if (lmtcs < bandTop)
		{
			bandTop = lmtcs;
			bandBottom = bandTop + 1f;
		}
		if (lmtcs < bandBottom)
		{
			bandBottom = lmtcs + 1;
		}
		// With this flag set, the band cannot spill outside its own Y segment, which runs from top
		// to top+height.
		if (band.m_bLimitYToStackSegment)
		{
			if (bandTop < top)
			{
				bandTop = top;
			}
			if (top + height < bandBottom)
			{
				bandBottom = top + height;
			}
		}
		// The +1 counts both edge rows. Top 100 and bottom 120 give a height of 21.
		float bandHeight = bandBottom - bandTop + 1f;
		// Pass 0 uses the navbl rectangle of the X axis; any other pass uses navbm.
		float left = ((pass == 0) ? axisX.navbl.Left : axisX.navbm.Left);
		float right = ((pass == 0) ? axisX.navbl.Right : axisX.navbm.Right);
		bool reversed = axisX.m_bReversed;
		int borderWidth = (int)band.m_dBorderWidth;
		// With a scale break, this block finds the horizontal extent of the current break segment.
		// It stores the reached edge, truncated to int, in band.nauah, so the next call for the
		// same band can start from that edge while band.nauag is false.
		if (scaleBreak != null)
		{
			float gap = 0f;
			bool hasScaleBreak = axisX.IsBrokenScale(pass);
			if (0 <= scaleBreak.oqois)
			{
				gap = (float)axisX.navcc[scaleBreak.oqois].m_dGap;
			}
			if (!band.nauag && hasScaleBreak)
			{
				if (reversed)
				{
					left = axisX.navbu.oqoit.Left - gap - 0.5f;
					right = band.nauah;
				}
				else
				{
					left = band.nauah;
					right = axisX.navbu.oqoit.Right + gap;
				}
			}
			else if (hasScaleBreak)
			{
				if (reversed)
				{
					left = scaleBreak.oqoit.Left - gap - 0.5f;
					right = scaleBreak.oqoit.Right;
				}
				else
				{
					left = scaleBreak.oqoit.Left;
					right = scaleBreak.oqoit.Right + gap;
				}
			}
			else if (pass == 0)
			{
				left = axisX.navbl.Left;
				right = axisX.navbl.Right;
			}
			else
			{
				left = axisX.navbm.Left;
				right = axisX.navbm.Right;
			}
			if (reversed)
			{
				band.nauah = (int)left;
			}
			else
			{
				band.nauah = (int)right;
			}
		}
		// nauag is cleared after every call, so any later call in the same frame takes the branch
		// that continues from band.nauah.
		band.nauag = false;
		// Horizontally the band always spans from lmtde+1 with width lmtct-lmtdf-lmtde-2. With
		// lmtct=800, lmtde=50 and lmtdf=20, that is X=51 and Width=728.
		band.m_rectBand = new RectangleRD(lmtde + 1, bandTop, lmtct - lmtdf - lmtde - 2, bandHeight);
		// Under automatic title placement, the stored rectangle is trimmed to m_viewXY.natrc, so
		// titles are placed only within the visible part.
		if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement && band.m_title.m_bAutoPlacement)
		{
			band.m_rectBand.Intersect(m_viewXY.natrc);
		}
		RectangleRD bandRect = default(RectangleRD);
		bandRect.X = band.m_rectBand.X;
		bandRect.Width = band.m_rectBand.Width;
		bandRect.Y = bandTop;
		bandRect.Height = bandHeight;
		// fullBandRect keeps the untrimmed vertical extent, which DrawBandTitle later uses to
		// position the title.
		RectangleRD fullBandRect = bandRect;
		RectangleRD.Intersect(bandRect, m_viewXY.natrc);
		bandRect.Y = fullBandRect.Y;
		bandRect.Height = fullBandRect.Height;
		// Widens the drawn rectangle by the border width on each side. A width of 2 moves X left
		// by 2 and adds 4 to Width.
		bandRect.X -= borderWidth;
		bandRect.Width += borderWidth * 2;
		// An outer border lies outside the fill, so the stored rectangle grows by the border width
		// above and below.
		if (band.m_borderType == BorderType.Outer)
		{
			band.m_rectBand.Y -= (float)band.m_dBorderWidth;
			band.m_rectBand.Height += (float)band.m_dBorderWidth * 2f;
		}
		List<RectangleRD> rects = new List<RectangleRD>();
		rects.Add(bandRect);
		List<Fill> fills = new List<Fill>();
		fills.Add(band.m_fill);
		// clipFirst decides whether the lmtlq clip is set to graphRect before the clip-area mask
		// is built or only after it (see below). The order must match what the caller set up.
		if (clipFirst)
		{
			lmtlq.dycla(graphRect);
		}
		bool hasClipAreas = band.m_aClipAreas != null && 0 < band.m_aClipAreas.Count;
		// When clip areas exist, a mask limits drawing to the band region minus those areas. The
		// mask is torn down after the title is drawn.
		if (hasClipAreas)
		{
			if (renderDirect)
			{
				RectangleRD[] regionRects = rects.ToArray();
				if (band.m_title != null && band.m_title.m_bVisible && !string.IsNullOrEmpty(band.m_title.m_strTitleText))
				{
					// A height under 1 means the title text has not been measured yet, so it is
					// measured now.
					if (band.m_title.m_rectText.Height < 1f)
					{
						band.m_title.m_rectText = lmtgt(band.m_title.m_strTitleText, band.m_title.m_font);
					}
					// Enlarges the stencil region so the title stays visible in a thin band. With
					// a height of 10 and a text height of 12, extra=14, Y moves up by 14 and
					// Height becomes 42.
					if (regionRects[0].Height < band.m_title.m_rectText.Height * 2f)
					{
						float extra = band.m_title.m_rectText.Height * 2f - regionRects[0].Height;
						regionRects[0].Y -= extra;
						regionRects[0].Height += extra * 2f + 4f;
					}
				}
				// The stencil is cleared, filled with the band region, and then the clip-area
				// geometry for minimum..maximum is removed from it. Each temporary DrawData is
				// disposed right after use.
				m_rd.ClearStencil(lmtfs, 0);
				DrawData regionContext = m_rd.MakeRectListDrawData(regionRects, ColorRD.White, ColorRD.White, ElvaRo.RenderingDefinitions.Direction.None, 0f, ColorRD.White);
				m_rd.DrawDataAsStencil(regionContext);
				DrawData.Dispose(regionContext);
				DrawData regionContext2 = GetClipAreaForSeriesCache(band, minimum, maximum, top, height);
				m_rd.ClearDataFromStencil(regionContext2);
				DrawData.Dispose(regionContext2);
			}
			else
			{
				// On the lmtlq path, the clip-area path is applied through the dyckd, dyckc, dyckf
				// and dycke calls in this order. The dyckd and dyckg pair after drawing closes the
				// sequence.
				DrawDataGdi clipPath = MakeClipAreasDrawDataGdi(band, minimum, maximum, top, height);
				lmtlq.dyckd();
				lmtlq.dyckc(m_ddFillChartStencilGDI);
				lmtlq.dyckf(clipPath);
				lmtlq.dycke();
				DrawData.Dispose(clipPath);
			}
		}
		else
		{
			// Without clip areas, band.naukf is reset to null.
			band.naukf = null;
		}
		if (!renderDirect && !clipFirst)
		{
			lmtlq.dycla(graphRect);
		}
		// Only the direct renderer receives hasClipAreas. The lmtlq path always passes false,
		// because its mask is already set up through lmtlq.
		if (renderDirect)
		{
			DrawRectListColorFilled(rects, fills, 0.0, borderWidth, band.m_colorBorder, hasClipAreas, band.m_borderType);
		}
		else
		{
			DrawStacks(rects, fills, 0, borderWidth, band.m_colorBorder, false, band.m_borderType);
		}
		if (band.m_title.m_bVisible)
		{
			// A hidden title is removed from the auto label locator, so it no longer takes part in
			// title placement.
			DrawBandTitle(band, pass, clipRect, fullBandRect, renderDirect);
		}
		else
		{
			m_viewXY.m_autoLabelLocator.HandleBorderedFilledTitleRemove(band.m_title);
		}
		if (hasClipAreas)
		{
			if (renderDirect)
			{
				m_rd.ClearStencil(lmtfs, 0);
				m_rd.DisableStencil();
			}
			else
			{
				lmtlq.dyckd();
				lmtlq.dyckg();
			}
		}
		if (renderDirect)
		{
			m_rd.SetClipRect(clipRect);
		}
		else
		{
			lmtlq.dycla(clipRect);
		}
	}

	/// <summary>
	/// Maps the band's values to columns on axisX and draws a full-height band within the graph's
	/// vertical extent. The rectangle clipped for each pass is appended to band.natzy (pass 0) or
	/// band.natzz (other passes).
	/// </summary>
	private void DrawVerticalBand(Band band, bool renderDirect, AxisX axisX, ElvaRo.Common.InternalEnums.SeriesDrawingOrderFilter axisData, double minimum, double maximum, int pass, RectangleRD clipRect, Lcal scaleBreak, bool clipFirst, RectangleRD graphRect)
	{
		double axisScale = axisX.navbq.yxkhp.vuomg;
		int width = ibitf();
		float left = lmtkp;
		float right = lmtct - lmtkr;
		// A scale break narrows the conversion range to the break segment. The right edge is the
		// smaller of the graph's right edge and the segment's Right+0.5. For example, a right edge
		// of 700 with a segment Right of 400 gives 400.5, truncated to 400.
		if (scaleBreak != null)
		{
			left = (int)scaleBreak.oqoit.Left;
			right = (int)((right < scaleBreak.oqoit.Right) ? right : (scaleBreak.oqoit.Right + 0.5f));
			width = (int)(right - left);
		}
		float top = m_viewXY.natrc.Top;
		float height = m_viewXY.natrc.Height;
		// The vertical extent is limited to the band's Y segment only when Y axes exist and the
		// layout is not Layered; otherwise the band covers all of natrc.
		if (band.m_bLimitYToStackSegment && !(m_viewXY.AxisLayout.YAxesLayout == YAxesLayout.Layered) && m_viewXY.YAxes != null && m_viewXY.YAxes.Count > 0)
		{
			GetBandVerticalExtent(band, ref top, ref height);
		}
		float bandRight;
		float bandLeft;
		// Same XOR rule as for horizontal bands. On a non-reversed X axis, the left edge comes
		// from the smaller value, whichever of Begin or End holds it.
		if (axisX.m_bReversed ^ (band.m_dValueEnd < band.m_dValueBegin))
		{
			bandLeft = (float)axisX.ValueToCoordConversion(minimum, axisX.nnmeo(minimum), axisX.nnmeo(maximum), band.m_dValueEnd, axisScale, width, left, right);
			bandRight = (float)axisX.ValueToCoordConversion(minimum, axisX.nnmeo(minimum), axisX.nnmeo(maximum), band.m_dValueBegin, axisScale, width, left, right);
		}
		else
		{
			bandLeft = (float)axisX.ValueToCoordConversion(minimum, axisX.nnmeo(minimum), axisX.nnmeo(maximum), band.m_dValueBegin, axisScale, width, left, right);
			bandRight = (float)axisX.ValueToCoordConversion(minimum, axisX.nnmeo(minimum), axisX.nnmeo(maximum), band.m_dValueEnd, axisScale, width, left, right);
		}
		bandLeft = MathRoutines.RoundToInt(bandLeft);
		bandRight = MathRoutines.RoundToInt(bandRight);
		// Clamps the columns to the range -1 through lmtct+1. A left edge past lmtct gives a
		// one-column-wide strip at lmtct.
		if (bandLeft < -1f)
		{
			bandLeft = -1f;
		}
		if (bandRight < bandLeft)
		{
			bandRight = 0f;
		}
		else if (bandRight < 0f)
		{
			bandRight = 0f;
		}
		if (lmtct < bandLeft)
		{
			bandLeft = lmtct;
			bandRight = bandLeft + 1f;
		}
		if (lmtct < bandRight)
		{
			bandRight = lmtct + 1;
		}
		// A band lying entirely left of the left margin or right of the right margin draws
		// nothing. Its title is still removed from the locator, so a stale title is not left
		// behind.
		if (bandRight < m_viewXY.m_iMarginLeft || lmtct - m_viewXY.m_iMarginRight < bandLeft)
		{
			m_viewXY.m_autoLabelLocator.HandleBorderedFilledTitleRemove(band.m_title);
			return;
		}
		float borderWidth = (float)band.m_dBorderWidth;
		// The rectangle reaches one border width above and below the extent, so horizontal border
		// lines fall outside the plot.
		RectangleRD bandRect = new RectangleRD(bandLeft, top - borderWidth, bandRight - bandLeft + 1f, height + borderWidth * 2f);
		if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement && band.m_title.m_bAutoPlacement)
		{
			bandRect.Intersect(clipRect);
		}
		// Trimming to clipRect can leave nothing, which is handled like an off-screen band.
		if (bandRect.Width <= 0f || bandRect.Height <= 0f)
		{
			m_viewXY.m_autoLabelLocator.HandleBorderedFilledTitleRemove(band.m_title);
			return;
		}
		List<RectangleRD> rects = new List<RectangleRD>();
		rects.Add(bandRect);
		List<Fill> fills = new List<Fill>();
		fills.Add(band.m_fill);
		if (clipFirst)
		{
			lmtlq.dycla(graphRect);
		}
		bool hasClipAreas = band.m_aClipAreas != null && 0 < band.m_aClipAreas.Count;
		if (hasClipAreas)
		{
			if (renderDirect)
			{
				RectangleRD[] regionRects = rects.ToArray();
				if (band.m_title != null && band.m_title.m_bVisible && !string.IsNullOrEmpty(band.m_title.m_strTitleText))
				{
					if (band.m_title.m_rectText.Width < 1f)
					{
						band.m_title.m_rectText = lmtgt(band.m_title.m_strTitleText, band.m_title.m_font);
					}
					// The width is compared with twice the text height. With a width of 6 and a
					// text height of 12, extra=18, X moves left by 22 and Width grows by 36 to 42.
					if (regionRects[0].Width < band.m_title.m_rectText.Height * 2f)
					{
						float extra = band.m_title.m_rectText.Height * 2f - regionRects[0].Width;
						regionRects[0].X -= extra + 4f;
						regionRects[0].Width += extra * 2f;
					}
				}
				m_rd.ClearStencil(lmtfs, 0);
				DrawData regionContext = m_rd.MakeRectListDrawData(regionRects, ColorRD.White, ColorRD.White, ElvaRo.RenderingDefinitions.Direction.None, 0f, ColorRD.White);
				m_rd.DrawDataAsStencil(regionContext);
				DrawData.Dispose(regionContext);
				// The extent is recomputed through GetBandVerticalExtent here even when the
				// condition above skipped it, so the clip-area geometry always uses the band's own
				// segment.
				GetBandVerticalExtent(band, ref top, ref height);
				DrawData regionContext2 = GetClipAreaForSeriesCache(band, minimum, maximum, top, height);
				m_rd.ClearDataFromStencil(regionContext2);
				DrawData.Dispose(regionContext2);
			}
			else
			{
				GetBandVerticalExtent(band, ref top, ref height);
				DrawDataGdi clipPath = MakeClipAreasDrawDataGdi(band, minimum, maximum, top, height);
				lmtlq.dyckd();
				lmtlq.dyckc(m_ddFillChartStencilGDI);
				lmtlq.dyckf(clipPath);
				lmtlq.dycke();
				DrawData.Dispose(clipPath);
			}
		}
		else
		{
			band.naukf = null;
		}
		if (!renderDirect && !clipFirst)
		{
			lmtlq.dycla(graphRect);
		}
		if (renderDirect)
		{
			DrawRectListColorFilled(rects, fills, 0.0, (float)band.m_dBorderWidth, band.m_colorBorder, hasClipAreas, band.m_borderType);
		}
		else
		{
			DrawStacks(rects, fills, 0, (float)band.m_dBorderWidth, band.m_colorBorder, false, band.m_borderType);
		}
		// The outer-border widening comes after drawing, so it affects only the stored and title
		// rectangles, not the rectangle passed to the fill.
		if (band.m_borderType == BorderType.Outer)
		{
			bandRect.X -= (float)band.m_dBorderWidth;
			bandRect.Width += (float)band.m_dBorderWidth * 2f;
		}
		// titleRect is copied before the clip, so the title is placed against the band's full
		// extent.
		RectangleRD titleRect = bandRect;
		bandRect.Intersect(clipRect);
		if (pass == 0)
		{
			band.natzy.Add(bandRect);
		}
		else
		{
			band.natzz.Add(bandRect);
		}
		if (band.m_title.m_bVisible)
		{
			DrawBandTitle(band, pass, clipRect, titleRect, renderDirect);
		}
		else
		{
			m_viewXY.m_autoLabelLocator.HandleBorderedFilledTitleRemove(band.m_title);
		}
		// Without clip areas, no mask was set up and there is nothing to release.
		if (!hasClipAreas)
		{
			return;
		}
		if (renderDirect)
		{
			m_rd.ClearStencil(lmtfs, 0);
			m_rd.DisableStencil();
		}
		else
		{
			lmtlq.dyckd();
			lmtlq.dyckg();
		}
	}

	/// <summary>
	/// Returns true only when it has enabled a stencil mask. Callers use that result to decide
	/// whether to call DisableStencil. The mask is lmtke or lmtkf, depending on
	/// m_bLimitInsideGraphMargins, minus clipRegion.
	/// </summary>
	private bool ApplyAnnotationClip(AnnotationXY annotation, DrawData clipRegion)
	{
		if (clipRegion != null)
		{
			m_rd.ClearStencil(lmtfs, 0);
			if (annotation.m_bLimitInsideGraphMargins)
			{
				m_rd.DrawDataAsStencil(lmtke);
			}
			else
			{
				m_rd.DrawDataAsStencil(lmtkf);
			}
			m_rd.ClearDataFromStencil(clipRegion);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Disables the stencil if either the body region or the scale-break region exists. This
	/// matches the two ways the arrow drawing can set up a mask.
	/// </summary>
	private void ReleaseAnnotationClip(DrawData bodyRegion, DrawData clipRegion)
	{
		if (bodyRegion != null || clipRegion != null)
		{
			m_rd.DisableStencil();
		}
	}

	/// <summary>
	/// Returns bounds unchanged after drawing, or RectangleRD.Empty when the annotation is skipped.
	/// The parent chart node and axis assignments are repaired lazily before anything is computed.
	/// </summary>
	private RectangleRD DrawAnnotationXY(double x, double y, int pass, int segmentIndex, RectangleRD bounds, AnnotationXY annotation, Lcal segment = null)
	{
		if (!annotation.pabli(m_viewXY))
		{
			annotation.ChangeParentChartNode(m_viewXY);
		}
		if (annotation.m_textStyle != null)
		{
			annotation.m_textStyle.ChangeParentChartNode(annotation);
		}
		if (annotation.natkp == null)
		{
			annotation.ancwu(annotation.m_iAssignXAxisIndex);
		}
		if (annotation.natkq == null)
		{
			annotation.ancwt(annotation.m_iAssignYAxisIndex);
		}
		// When anfxm reports false, the cached draw data is freed and nothing is drawn for this
		// pass.
		if (!annotation.anfxm(pass, segmentIndex, segment))
		{
			annotation.FreeDrawData(FreeDrawDataReason.EngineChanged);
			return RectangleRD.Empty;
		}
		if (segment != null)
		{
			// A negative bounds width triggers a visibility pre-check. An annotation limited
			// inside the graph margins is skipped at once. Otherwise its rectangle, centred on
			// ywnjw with size svdgl and rotated by m_dAngle, must intersect navbl (pass 0) or
			// navbm (pass 1).
			if (bounds.Width < 0f)
			{
				if (annotation.m_bLimitInsideGraphMargins)
				{
					return RectangleRD.Empty;
				}
				RenderingDefinitions.PointFloat pointFloat = annotation.ywnjw(segment.oqoio, segment.oqoip, 0);
				RenderingDefinitions.SizeFloat sizeFloat = annotation.svdgl(segment.oqoio, segment.oqoip, 0);
				RectangleRD annotationRect = new RectangleRD(pointFloat.X - sizeFloat.Width / 2f, pointFloat.Y - sizeFloat.Height / 2f, sizeFloat.Width, sizeFloat.Height);
				if (annotation.natkp != null)
				{
					if (pass == 0 && !MathRoutines.RectangleIntersect(annotationRect, annotation.m_dAngle, annotation.natkp.navbl, 0.0))
					{
						return RectangleRD.Empty;
					}
					if (pass == 1 && !MathRoutines.RectangleIntersect(annotationRect, annotation.m_dAngle, annotation.natkp.navbm, 0.0))
					{
						return RectangleRD.Empty;
					}
				}
			}
			// AxisValuesBoundaries sizing lays the annotation out from the segment through anbbk.
			// Other sizings position it at the segment's oqoio and oqoip coordinates.
			if (annotation.m_sizing == AnnotationXYSizing.AxisValuesBoundaries)
			{
				annotation.anbbk(segment, pass, false);
			}
			else
			{
				annotation.pabll(segment.oqoio, segment.oqoip, pass);
			}
		}
		else if (annotation.navfi[pass])
		{
			annotation.pabll(x, y, pass);
		}
		AxisX xAxis = null;
		bool clipOnScaleBreak = false;
		XAxisScrollMode xAxisScrollMode = XAxisScrollMode.None;
		if (annotation.natkp != null)
		{
			xAxis = annotation.natkp;
			xAxisScrollMode = xAxis.m_enumScrollMode;
			// Clipping on a scale break applies only to pass 0 of a broken-scale X axis with
			// m_bClipOnScaleBreak set and scroll mode None.
			clipOnScaleBreak = xAxis.IsBrokenScale(pass) && annotation.m_bClipOnScaleBreak && pass == 0 && xAxisScrollMode == XAxisScrollMode.None;
		}
		// The default clip is the whole lmtct×lmtcs area. It is narrowed to navbl only on the
		// simple path. Otherwise PrepareAnnotationXYClipping adjusts both rectangles by ref and
		// may return a scale-break mask.
		RectangleRD clipRect = new RectangleRD(0f, 0f, lmtct, lmtcs);
		RectangleRD arrowClipRect = clipRect;
		DrawData scaleBreakClip = null;
		if (xAxis != null && (xAxisScrollMode == XAxisScrollMode.None || xAxisScrollMode == XAxisScrollMode.Scrolling) && !clipOnScaleBreak && annotation.m_bLimitInsideGraphMargins)
		{
			clipRect = xAxis.navbl;
			arrowClipRect = clipRect;
		}
		else
		{
			scaleBreakClip = PrepareAnnotationXYClipping(pass, segmentIndex, annotation, segment, clipOnScaleBreak, ref clipRect, ref arrowClipRect, true);
		}
		DrawData shadowRegion = null;
		DrawData arrowLine = null;
		DrawData arrowHeadBegin = null;
		DrawData arrowHeadEnd = null;
		DrawData bodyRegion = null;
		DrawData borderGeometry = null;
		DrawData roundedRegion = null;
		DrawData moveHandle = null;
		DrawData resizeHandle = null;
		DrawData[] resizeHandles = null;
		DrawData rotateHandle = null;
		RenderingDefinitions.PointFloat center;
		RenderingDefinitions.SizeFloat size;
		RenderingDefinitions.PointFloat textStart;
		RenderingDefinitions.PointFloat textEnd;
		// Pass 0 and other passes keep separate cached geometry. Any of these values may be null,
		// so each drawing step below checks its own value.
		if (pass == 0)
		{
			center = annotation.navgj;
			size = annotation.navgl;
			textStart = annotation.navfy;
			textEnd = annotation.navga;
			shadowRegion = annotation.naver;
			arrowLine = annotation.navej;
			arrowHeadBegin = annotation.navel;
			arrowHeadEnd = annotation.naven;
			bodyRegion = annotation.naujr;
			borderGeometry = annotation.naujt;
			roundedRegion = annotation.navep;
			moveHandle = annotation.navez;
			resizeHandle = annotation.navev;
			resizeHandles = annotation.navet;
			rotateHandle = annotation.navex;
		}
		else
		{
			center = annotation.navgk;
			size = annotation.navgm;
			textStart = annotation.navfz;
			textEnd = annotation.navgb;
			shadowRegion = annotation.naves;
			arrowLine = annotation.navek;
			arrowHeadBegin = annotation.navem;
			arrowHeadEnd = annotation.naveo;
			bodyRegion = annotation.naujs;
			borderGeometry = annotation.nauju;
			roundedRegion = annotation.naveq;
			moveHandle = annotation.navfa;
			resizeHandle = annotation.navew;
			resizeHandles = annotation.naveu;
			rotateHandle = annotation.navey;
		}
		// The shadow is the body rectangle shifted by the shadow offset, drawn as a solid fill
		// through the shadowRegion stencil minus scaleBreakClip. Arrow-style annotations get no
		// shadow.
		if (annotation.m_style != AnnotationStyle.Arrow && annotation.m_shadow.m_bVisible && shadowRegion != null)
		{
			RectangleRD shadowRect = new RectangleRD(center.X - size.Width / 2f + annotation.m_shadow.m_offset.m_iX, center.Y - size.Height / 2f + annotation.m_shadow.m_offset.m_iY, size.Width, size.Height);
			m_rd.SetClipRect(clipRect);
			m_rd.EnableAntiAlias(true);
			m_rd.ClearStencil(lmtfs, 0);
			m_rd.DrawDataAsStencil(shadowRegion);
			m_rd.ClearDataFromStencil(scaleBreakClip);
			Fill fill = new Fill(null);
			fill.m_color = annotation.m_shadow.color;
			fill.m_enumGradientFillType = GradientFill.Solid;
			DrawRect(shadowRect, annotation.navgn, fill, false, RectangleRD.Empty, annotation.m_dAngle, BorderType.None, 0f, ColorRD.Transparent, ColorRD.Transparent, true, false);
			m_rd.DisableStencil();
			m_rd.EnableAntiAlias(false);
			fill.Dispose();
		}
		if (arrowLine != null)
		{
			m_rd.SetClipRect(arrowClipRect);
			bool arrowAntialiased = annotation.m_lineStyleArrow.m_enumAntiAliasing != LineAntialias.None;
			if (arrowAntialiased)
			{
				m_rd.EnableAntiAlias(true);
			}
			// When pablr() holds and a body exists, the body region is cleared from the margin
			// mask before the arrow is drawn. The scale-break region is cleared too when present.
			if (annotation.pablr() && bodyRegion != null)
			{
				m_rd.ClearStencil(lmtfs, 0);
				if (annotation.m_bLimitInsideGraphMargins)
				{
					m_rd.DrawDataAsStencil(lmtke);
				}
				else
				{
					m_rd.DrawDataAsStencil(lmtkf);
				}
				m_rd.ClearDataFromStencil(bodyRegion);
				if (scaleBreakClip != null)
				{
					m_rd.ClearDataFromStencil(scaleBreakClip);
				}
			}
			else if (scaleBreakClip != null)
			{
				ApplyAnnotationClip(annotation, scaleBreakClip);
			}
			m_rd.DrawWithDrawData(arrowLine);
			if (arrowHeadBegin != null)
			{
				m_rd.DrawWithDrawData(arrowHeadBegin);
			}
			if (arrowHeadEnd != null)
			{
				m_rd.DrawWithDrawData(arrowHeadEnd);
			}
			ReleaseAnnotationClip(bodyRegion, scaleBreakClip);
			if (arrowAntialiased)
			{
				m_rd.EnableAntiAlias(false);
			}
		}
		m_rd.SetClipRect(clipRect);
		// With clipOnScaleBreak set, the body, border, text and handles are drawn only when anfxe
		// holds.
		if (!clipOnScaleBreak || annotation.anfxe)
		{
			if (bodyRegion != null)
			{
				bool drawBorder = annotation.m_bBorderVisible && !(annotation.m_style == AnnotationStyle.Arrow);
				if (!drawBorder)
				{
					m_rd.EnableAntiAlias(true);
				}
				m_rd.ClearStencil(lmtfs, 0);
				m_rd.DrawDataAsStencil(bodyRegion);
				// Rounded styles with a visible border also add roundedRegion to the stencil.
				if (drawBorder && roundedRegion != null && (annotation.m_style == AnnotationStyle.RoundedCallout || annotation.m_style == AnnotationStyle.RoundedRectangle || annotation.m_style == AnnotationStyle.RoundedRectangleArrow))
				{
					m_rd.DrawDataAsStencil(roundedRegion);
				}
				// The anti-aliasing turned on for the stencil above is turned off again.
				if (!drawBorder)
				{
					m_rd.EnableAntiAlias(false);
				}
				Fill m_fill = annotation.m_fill;
				RectFillStyle enumStyle = m_fill.m_enumStyle;
				if (enumStyle != RectFillStyle.None && annotation.pablr())
				{
					// Linear filtering on sampler 0 smooths scaled bitmap fills.
					if (enumStyle == RectFillStyle.Bitmap)
					{
						m_rd.SetSamplerState(0, SamplerState.MinFilter, TextureFilter.Linear);
						m_rd.SetSamplerState(0, SamplerState.MagFilter, TextureFilter.Linear);
					}
					RectangleRD fillRect = new RectangleRD(center.X - size.Width / 2f, center.Y - size.Height / 2f, size.Width, size.Height);
					// For a centred bitmap, the style is switched to ColorOnly for the DrawRect
					// call. The bitmap is then drawn separately at pixel-aligned coordinates (for
					// example 10.7 becomes 10), and the original style is restored afterwards.
					bool centeredBitmap = enumStyle == RectFillStyle.Bitmap && m_fill.m_bitmapFill != null && m_fill.m_bitmapFill.m_enumLayout == BitmapFillLayout.Center;
					if (centeredBitmap)
					{
						m_fill.m_enumStyle = RectFillStyle.ColorOnly;
					}
					m_rd.ClearDataFromStencil(scaleBreakClip);
					DrawRect(fillRect, annotation.navgn, m_fill, true, clipRect, annotation.m_dAngle, BorderType.None, 0f, ColorRD.Transparent, ColorRD.Transparent, true, false);
					if (centeredBitmap)
					{
						RectangleRD bitmapRect = ((pass != 0) ? annotation.navgt : annotation.navgs);
						RectangleRD pixelAlignedRect = new RectangleRD((int)bitmapRect.Left, (int)bitmapRect.Top, (int)bitmapRect.Width, (int)bitmapRect.Height);
						// The texture is created on first use and its index cached in
						// m_iImageSurfaceIx. A negative index means none exists yet.
						if (m_fill.m_bitmapFill.m_iImageSurfaceIx < 0)
						{
							m_fill.m_bitmapFill.m_iImageSurfaceIx = m_rd.CreateTexture(m_fill.m_bitmapFill.m_IImageFileRef, m_fill.m_bitmapFill.m_iImageAlpha);
						}
						lmtfh = m_rd.DrawRotatedTexturedRect(pixelAlignedRect, bitmapRect, m_fill.m_bitmapFill.m_iImageSurfaceIx, (ElvaRo.RenderingDefinitions.BitmapFillLayout)m_fill.m_bitmapFill.m_enumLayout, m_fill.m_bitmapFill.m_iImageWidth, m_fill.m_bitmapFill.m_iImageHeight, m_fill.m_bitmapFill.m_imageTintColor, annotation.m_dAngle, 0f);
					}
					m_fill.m_enumStyle = enumStyle;
					// Highlight is a translucent overlay with alpha 100 of 255. Blink uses lmtby
					// and increments lmtcq on each draw.
					if ((annotation.m_eInteraction != UserInteractiveObject.InteractionState.Idle && annotation.m_bSelected) || annotation.m_functionHighlightBool)
					{
						if (annotation.m_mouseHighlight == Highlight.Blink || annotation.m_mouseHighlight == Highlight.Simple)
						{
							ColorRD highlightColor = ChartExtensions.ColorToRD(DefaultColors.SimpleHighlightGradient);
							if (annotation.m_mouseHighlight == Highlight.Blink)
							{
								highlightColor = lmtby;
								lmtcq++;
							}
							else if (annotation.m_mouseHighlight == Highlight.Simple)
							{
								highlightColor = ChartExtensions.ColorToRD(DefaultColors.SimpleHighlightGradient);
							}
							Fill fill2 = new Fill(null);
							fill2.m_color = ColorRD.FromArgb(100, highlightColor);
							fill2.m_enumStyle = RectFillStyle.ColorOnly;
							fill2.m_enumGradientFillType = GradientFill.Solid;
							DrawRect(fillRect, annotation.navgn, fill2, true, clipRect, annotation.m_dAngle, BorderType.None, 0f, ColorRD.Transparent, ColorRD.Transparent, true, false);
							fill2.Dispose();
						}
					}
				}
				else
				{
					m_fill.m_enumStyle = enumStyle;
				}
				m_rd.DisableStencil();
			}
			// The border is drawn outside the body's stencil, with its own anti-alias setting.
			if (annotation.m_bBorderVisible && annotation.m_style != AnnotationStyle.Arrow && borderGeometry != null)
			{
				bool borderAntialiased = annotation.m_lineStyleBorder.m_enumAntiAliasing != LineAntialias.None;
				m_rd.EnableAntiAlias(borderAntialiased);
				DrawAnnotationBorder(pass, annotation, borderGeometry, scaleBreakClip);
				if (borderAntialiased)
				{
					m_rd.EnableAntiAlias(false);
				}
			}
			if (annotation.m_textStyle.m_bVisible)
			{
				// Text is masked only when a scale-break region exists. The stencil is disabled
				// only if ApplyAnnotationClip enabled it.
				bool textClipped = ApplyAnnotationClip(annotation, scaleBreakClip);
				DrawAnnotationText(annotation, textStart, textEnd);
				if (textClipped)
				{
					m_rd.DisableStencil();
				}
			}
			// Handles are drawn when the annotation is selected or navfn differs from ludnk. The
			// clip rectangle is set again before each handle group.
			if (annotation.m_bSelected || annotation.navfn != AnnotationBase.shtrr.ludnk)
			{
				m_rd.EnableAntiAlias(true);
				bool handlesClipped = ApplyAnnotationClip(annotation, scaleBreakClip);
				m_rd.SetClipRect(clipRect);
				if (moveHandle != null)
				{
					DrawFirstHandle(annotation, ref moveHandle, 50.0);
				}
				m_rd.SetClipRect(clipRect);
				DrawCenterHandles(annotation, ref resizeHandle, resizeHandles, 50.0);
				if (rotateHandle != null)
				{
					DrawLastHandle(annotation, ref rotateHandle, 50.0);
				}
				if (handlesClipped)
				{
					m_rd.DisableStencil();
				}
				m_rd.EnableAntiAlias(false);
			}
		}
		// An annotation limited inside the graph margins resets the renderer's clip rectangle to
		// Empty.
		if (annotation.m_bLimitInsideGraphMargins)
		{
			m_rd.SetClipRect(RectangleRD.Empty);
		}
		// scaleBreakClip is created for each call, so it is disposed here.
		scaleBreakClip?.Dispose();
		return bounds;
	}
}
