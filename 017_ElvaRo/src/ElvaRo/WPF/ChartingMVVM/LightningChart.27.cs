/*
 * Draws the XY view's constant lines, annotations, X axis major grid and X axis scale-break gaps,
 * with all drawing going through mtuzw. RenderConstantLines walks m_viewXY's constant lines and
 * keeps those bound to the given X axis and drawing pass. For each one it works out a pixel row
 * and a horizontal span, trimmed at scale breaks, then strokes the line inside a clip rectangle.
 * RenderAnnotation refreshes an annotation's layout for one segment, picks its destination and
 * source rectangles and an optional segmentation clip, then draws shadow, geometry, fill, border
 * and text, passing border and text to the helpers below. Clip layers opened with mttdh/mttdi are
 * closed with mttdk, and RenderAnnotation and the diagonal gap path save the mttdu rectangle first
 * and hand it back to mttdv at the end.
 */
using ElvaRo.WPF.ChartingMVVM.Primitives;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Views;

namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode
    {
    #region Private Methods.

		#region Render

		#region AnnotationXY

		/// <summary>
		/// Called once per X axis, pass (sectionId) and segment, so only the constant lines that
		/// match all three are drawn here; rectGraph supplies the vertical extent of the
		/// destination rectangle.
		/// </summary>
		private void RenderConstantLines(ElvaRo.WPF.ChartingMVVM.Axes.AxisX axisX, AxisSectionId sectionId, int segmentIndex, ElvaRo.RenderingDefinitions.RectangleRD rectGraph)
		{
			// A null or empty list leaves nothing to draw, so the method returns before any layout
			// work.
			if (m_viewXY.m_listConstantLineSeries == null || m_viewXY.m_listConstantLineSeries.Count < 1)
			  return;

			// These are overwritten per line by the line's Y axis before use, so the zero start
			// values are never drawn with.
			float graphSegmentTop = 0, graphSegmentHeight = 0;
			float yCoordinate;
			// muaob can set this by ref, and a line is drawn only while it is false.
			bool bApplyMargin = false;
			// Layered is the default when the view has no m_axisLayout, which means
			// m_bLimitYToStackSegment then has no effect further down.
			YAxesLayout yAxesLayout = YAxesLayout.Layered;
			if (m_viewXY.m_axisLayout != null)
			  yAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;

			// With m_bApplyZIndex set, OrderBy sorts lines by ascending m_iZIndex so higher values
			// are drawn later and end up on top; OrderBy is stable, so equal z-indexes keep list
			// order.
			foreach (SeriesXY.ConstantLine constantLine in m_viewXY.m_bApplyZIndex ? m_viewXY.m_listConstantLineSeries.OrderBy(x => x.m_iZIndex) : (IEnumerable<SeriesXY.ConstantLine>)m_viewXY.m_listConstantLineSeries)
			{
			  // Lines with a negative X or Y axis index, or that are hidden, are skipped silently
			  // rather than reported.
			  if (constantLine.m_iAssignXAxisIndex >= 0 && constantLine.m_iAssignYAxisIndex >= 0 && constantLine.m_bVisible)
			  {
			    if (!constantLine.muant(m_viewXY))
			      constantLine.muegn(m_viewXY);

			    // A failed check throws rather than skipping, so one badly assigned line stops the
			    // whole render call.
			    if (!m_viewXY.mtybr(constantLine))
			      throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "constantLine m_iAssignYAxisIndex", false);

			    // Only lines whose resolved mtwmv is this very axisX object are drawn in this
			    // call; other X axes draw theirs in their own calls.
			    if (constantLine.mtwmv == axisX)
			    {
			      if (!m_viewXY.mtybs(constantLine))
			        throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "constantLine m_iAssignYAxisIndex", false);

			      // Behind lines are drawn only in the L0 pass and the rest only in the Grid pass,
			      // so each line is drawn in just one of the two passes.
			      if ((constantLine.m_bIsBehind && sectionId == AxisSectionId.L0) || (!constantLine.m_bIsBehind && sectionId == AxisSectionId.Grid))
			      {
			        // The top and height come from the line's Y axis (mtwmw), so in stacked
			        // layouts the y position is computed within that axis's band.
			        constantLine.mtwmw.GetGraphSegmentTopAndHeight(out graphSegmentTop, out graphSegmentHeight);
			        constantLine.muaob(ref bApplyMargin);
			        if (!bApplyMargin)
			        {
			          float gap = -1;
			          bool bAxisReversed = axisX.m_bReversed;

			          // gap stays -1 when mtwyn is negative; the scale-break adjustments below
			          // then pull the edge 1 pixel inward instead of pushing it outward.
			          if (0 <= axisX.mudcy.mtwyn)
			            gap = (float)axisX.muddg[axisX.mudcy.mtwyn].m_dGap;

			          float left, right;
			          // Segment 0 takes its horizontal span from mudcp and later segments from
			          // mudcq.
			          if (segmentIndex == 0)
			          {
			            left = constantLine.mtwmv.mudcp.Left;
			            right = constantLine.mtwmv.mudcp.Right;
			          }
			          else
			          {
			            left = constantLine.mtwmv.mudcq.Left;
			            right = constantLine.mtwmv.mudcq.Right;
			          }
			          bool bScaleBreakExists = axisX.mudds(segmentIndex);

			          // The value is mapped to a pixel row by the Y axis and rounded to the
			          // nearest whole pixel, which keeps thin lines crisp.
			          yCoordinate = (float)MathRoutines.RoundTowardsNearest(constantLine.mtwmw.mucxg(constantLine.m_dValue, graphSegmentTop, graphSegmentHeight));
			          if (axisX.mudcy != null)
			          {
			            // At a scale break the span is cut at the break and the cut edge is stored
			            // in mtzon. Example, not reversed: mtwyo.Right 300, gap 10 gives right =
			            // 310 and mtzon = 310. When mtzom is false, a later segment starts its
			            // left edge at 310.
			            if (bScaleBreakExists)
			            {
			              if (bAxisReversed)
			              {
			                if (!constantLine.mtzom)
			                  right = constantLine.mtzon;

			                left = (int)(axisX.mudcy.mtwyo.Left - gap);
			                constantLine.mtzon = left;
			              }
			              else
			              {
			                if (!constantLine.mtzom)
			                  left = constantLine.mtzon;

			                right = axisX.mudcy.mtwyo.Right + gap;
			                constantLine.mtzon = (int)right;
			              }
			            }
			          }

			          // Height is the truncated line width, and the top sits half a width above
			          // the row. Example: yCoordinate 120, width 3 gives top (int)118.5 = 118 and
			          // height 3.
			          if (segmentIndex == 0)
			            constantLine.mtznt = new RectangleRD((float)mturn, (float)(int)(yCoordinate - constantLine.m_lineStyle.m_dWidth / 2.0d), mturc - mturn - mturo, (float)(int)constantLine.m_lineStyle.m_dWidth);
			          else
			            constantLine.mtznt = new RectangleRD((float)mturn, (float)(int)(yCoordinate - constantLine.m_lineStyle.m_dWidth / 2.0d), mturc - mturn - mturo, (float)(int)constantLine.m_lineStyle.m_dWidth);

			          DirectXPath dxLineOriginal;
			          // A highlighted line is drawn 2 pixels wider and sets mtups; blinking uses
			          // the mtuqh colour and advances the mtuqz counter on every blinking line
			          // drawn.
			          if (constantLine.IsHighlighted())
			          {
			            ColorRD color = DefaultColors.Highlight.ExtractColorFromDefault();
			            float widthAdd = 0;
			            if (constantLine.m_mouseHighlight == Highlight.Blink)
			            {
			              constantLine.mtups = true;
			              color = mtuqh;
			              mtuqz++;
			              widthAdd = 2;
			            }
			            else
			            {
			              constantLine.mtups = true;
			              color = DefaultColors.Highlight.ExtractColorFromDefault();
			              widthAdd = 2;
			            }

			            // The path runs the full drawable width from mtuyw to mturc - mtuyy; the
			            // left-right cut is applied afterwards by the mttdv rectangle, not by the
			            // path ends.
			            dxLineOriginal = mtuzw.mttdo(new PointFloat[] { new PointFloat(mtuyw, yCoordinate), new PointFloat(mturc - mtuyy, yCoordinate) }, false, (float)(constantLine.m_lineStyle.m_dWidth + widthAdd), constantLine.m_lineStyle.m_enumPattern.ExtractPatternFromEnum(), constantLine.m_lineStyle.m_iPatternScale, (LineAntialiasingDX)constantLine.m_lineStyle.m_enumAntiAliasing, constantLine.m_lineStyle.mtsnw.mtssg(color, 50d).mtssf(), constantLine.m_lineStyle.mtwja, true, false);
			          }
			          else
			          {
			            constantLine.mtups = false;
			            dxLineOriginal = mtuzw.mttdo(new PointFloat[] { new PointFloat(mtuyw, yCoordinate), new PointFloat(mturc - mtuyy, yCoordinate) }, false, (float)(constantLine.m_lineStyle.m_dWidth), constantLine.m_lineStyle.m_enumPattern.ExtractPatternFromEnum(), constantLine.m_lineStyle.m_iPatternScale, (LineAntialiasingDX)constantLine.m_lineStyle.m_enumAntiAliasing, constantLine.m_lineStyle.mtsnw.mtssf(), constantLine.m_lineStyle.mtwja, true, false);
			          }

			          // The destination keeps rectGraph's vertical extent but uses the span
			          // computed above.
			          RectangleRD rectDest = rectGraph;
			          rectDest.X = left;
			          rectDest.Width = right - left;

			          // Cleared after the first drawing so that later segments in this frame pick
			          // up the stored mtzon edge.
			          constantLine.mtzom = false;

			          RectangleRD rectSrc;
			          // In Stacked or Segmented layouts the line can be limited to its own Y axis
			          // band; mtsnm then combines that band with rectGraph.
			          if (constantLine.m_bLimitYToStackSegment)
			          {
			            if (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented)
			            {
			              RectangleRD rectSrcFinal = new RectangleRD(rectDest.Left, graphSegmentTop, rectDest.Width, graphSegmentHeight);
			              rectSrcFinal.mtsnm(rectGraph);
			              rectSrc = rectSrcFinal;
			            }
			            else
			            {
			              rectSrc = rectDest;
			            }
			          }
			          else
			            rectSrc = rectDest;

			          if (constantLine.m_aClipAreas != null)
			          {
			            mtuzw.mttdh();

			            mtuzw.mttdg(rectDest);

			            DirectXPath path = mtvvh(constantLine, axisX.m_dMinimum, axisX.m_dMaximum, graphSegmentTop, graphSegmentHeight);
			            mtuzw.mttdj(path);
			            mtuzw.mttdi();

			            DirectXPrimitive.mtsbk(path);
			          }

			          mtuzw.mttdv(rectSrc);
			          mtuzw.mttde(dxLineOriginal, true);

			          if (constantLine.m_aClipAreas != null)
			          {
			            mtuzw.mttdk();
			          }

			          // The stroke path is created anew on every call, so it is disposed here
			          // after drawing.
			          dxLineOriginal.Dispose();

			          DirectXPrimitive.mttrk(ref constantLine.mtzsx);
			        }
			      }
			    }
			  }
			}
		}

		/// <summary>
		/// Returns rectGraph unchanged after drawing, or RectangleRD.Empty when mudsk rejects this
		/// segment and part, in which case the draw data is freed and nothing is drawn.
		/// </summary>
		private RectangleRD RenderAnnotation(double minimum, double maximum, int segmentIndex, int partIndex, RectangleRD rectGraph, ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationXY annotation, AlignmentSegmentation alignment = null)
		{
			if (!annotation.mudpe(m_viewXY))
			  annotation.muegn(m_viewXY);

			if (annotation.m_textStyle != null)
			  annotation.m_textStyle.muegn(annotation);

			// Axis bindings are resolved lazily from the assign indexes when they have not been
			// set yet.
			if (annotation.mtwmv == null)
			  annotation.muanv(annotation.m_iAssignXAxisIndex);

			if (annotation.mtwmw == null)
			  annotation.muanu(annotation.m_iAssignYAxisIndex);

			if (!annotation.mudsk(segmentIndex, partIndex, alignment))
			{
			  annotation.FreeDrawData(MeasurementType.Age);
			  return RectangleRD.Empty;
			}

			// With an alignment, AxisValuesBoundaries sizing uses mtyqa; other sizing uses the
			// alignment's mtsha/mtshb range in place of minimum/maximum.
			if (alignment != null)
			{
			  if (annotation.m_sizing == AnnotationXYSizing.AxisValuesBoundaries)
			    annotation.mtyqa(alignment, segmentIndex, true);
			  else
			    annotation.muagh(alignment.mtsha, alignment.mtshb, segmentIndex);
			}
			else
			  annotation.muagh(minimum, maximum, segmentIndex);

			annotation.mudmg[segmentIndex] = true;

			Axes.AxisX axisX = null;
			bool bClipOnBreaks = false;
			XAxisScrollMode enumScrollMode = XAxisScrollMode.None;
			if (annotation.mtwmv != null)
			{
			  axisX = annotation.mtwmv;
			  enumScrollMode = axisX.m_enumScrollMode;
			  // Clipping on breaks only applies to segment 0, and only when the axis has a scale
			  // break there, the annotation opts in and the axis does not scroll.
			  bClipOnBreaks = axisX.mudds(segmentIndex) && annotation.m_bClipOnScaleBreak && segmentIndex == 0 && annotation.mtwmv.m_enumScrollMode == XAxisScrollMode.None;
			}
			// By default the whole chart area (mturc by mturb) is both destination and source.
			RectangleRD rectDest = new RectangleRD(0, 0, mturc, mturb);
			RectangleRD rectSrc = rectDest;
			DirectXPrimitive alignmentSegmentation = null;
			bool bLimitedToAxisArea = false;

			if (axisX != null)
			{
			  // For None and Scrolling modes, an annotation limited to the graph margins is
			  // confined to the axis area mudcp. In that case mtvsk is skipped and
			  // alignmentSegmentation stays null.
			  if (enumScrollMode == XAxisScrollMode.None || enumScrollMode == XAxisScrollMode.Scrolling)
			  {
			    if (!bClipOnBreaks && annotation.m_bLimitInsideGraphMargins)
			    {
			      rectDest = axisX.mudcp;
			      rectSrc = rectDest;
			      bLimitedToAxisArea = true;
			    }
			  }
			}

			if (!bLimitedToAxisArea)
			  alignmentSegmentation = mtvsk(segmentIndex, partIndex, annotation, alignment, bClipOnBreaks, ref rectDest, ref rectSrc, false);

			PointFloat dockPoint;
			SizeFloat boundingBoxSize;
			PointFloat textPosition, textAnchor;
			// Saved here and restored at the end, so the mttdv calls below do not leak into later
			// drawing.
			RectangleRD rectDestBackUp = mtuzw.mttdu();
			// Segment 0 and later segments keep separate cached geometry, so the same annotation
			// can sit in both halves of a broken axis.
			if (segmentIndex == 0)
			{
			  dockPoint = annotation.mudnh;
			  boundingBoxSize = annotation.mudnj;
			  textPosition = annotation.mudmw;
			  textAnchor = annotation.mudmy;
			}
			else
			{
			  dockPoint = annotation.mudni;
			  boundingBoxSize = annotation.mudnk;
			  textPosition = annotation.mudmx;
			  textAnchor = annotation.mudmz;
			}

			// Arrow annotations get no box shadow. The shadow box is centred on the dock point and
			// moved by the offset. Example: dock (100,50), size 40x20, offset (3,3) gives
			// (83,43,40,20).
			if (annotation.m_style != AnnotationStyle.Arrow && annotation.m_shadow.m_bVisible && annotation.mudme != null)
			{
			  RectangleRD rectDestShadow = new RectangleRD(dockPoint.X - boundingBoxSize.Width / 2f + annotation.m_shadow.m_offset.m_iX, dockPoint.Y - boundingBoxSize.Height / 2f + annotation.m_shadow.m_offset.m_iY, boundingBoxSize.Width, boundingBoxSize.Height);

			  mtuzw.mttdv(rectDest);
			  mtuzw.mttdh();
			  mtvut(annotation.mudme);
			  mtuzw.mtteq(alignmentSegmentation);
			  mtuzw.mttdi();

			  // A throwaway solid fill in the shadow colour; it is disposed once the shadow is
			  // painted.
			  Fill fill = new Fill((IChartNode)null);
			  fill.mtsnw = annotation.m_shadow.mtsnw;
			  fill.m_enumGradientFillType = GradientFill.Solid;

			  mtvvq(rectDestShadow, annotation.mudnl, fill, false, RectangleRD.Empty, annotation.m_dAngle, BorderType.None, 0f, ColorRD.Transparent, ColorRD.Transparent);

			  mtuzw.mttdk();
			  fill.Dispose();
			}

			if (annotation.mudlz != null)
			{
			  // mudlz is drawn together with mudma and mudmb inside one clip. When mudpl() holds
			  // and mudmd exists, mudmd plus mtuzy or mtuzz (chosen by m_bLimitInsideGraphMargins)
			  // forms the clip. Otherwise BeginAnnotationClip is used.
			  mtuzw.mttdv(rectSrc);

			  if (annotation.mudpl() && annotation.mudmd != null)
			  {
			    mtuzw.mttdh(mtuuc);

			    if (annotation.m_bLimitInsideGraphMargins)
			      mtuzw.mttdg(mtuzy);
			    else
			      mtuzw.mttdg(mtuzz);

			    mtuzw.mtteq(annotation.mudmd);
			    mtuzw.mtteq(alignmentSegmentation);
			    mtuzw.mttdi();
			  }
			  else
			  {
			    BeginAnnotationClip(annotation, alignmentSegmentation);
			  }

			  mtuzw.mttde(annotation.mudlz);

			  if (annotation.mudma != null)
			    mtuzw.mttde(annotation.mudma);

			  if (annotation.mudmb != null)
			    mtuzw.mttde(annotation.mudmb);

			  // Closes the layer when mudmd or the segmentation clip exists.
			  EndAnnotationClip(annotation.mudmd, alignmentSegmentation);
			}

			mtuzw.mttdv(rectDest);

			// When clipping on breaks, fill, border and text are drawn only if mudsc is set.
			if (!bClipOnBreaks || annotation.mudsc)
			{
			  if (annotation.mudmd != null && annotation.m_fill.m_enumStyle != GradientFill.None && annotation.mudpl())
			  {
			    mtuzw.mttdh();
			    mtvut(annotation.mudmd);
			    mtuzw.mtteq(alignmentSegmentation);
			    mtuzw.mttdi();

			    // The fill box is centred on the dock point, the same as the shadow box but with
			    // no offset.
			    RectangleRD rectDestFill = new RectangleRD(dockPoint.X - boundingBoxSize.Width / 2f, dockPoint.Y - boundingBoxSize.Height / 2f, boundingBoxSize.Width, boundingBoxSize.Height);
			    mtvvq(rectDestFill, annotation.mudnl, annotation.m_fill, false, rectDest, annotation.m_dAngle, BorderType.None, 0f, ColorRD.Transparent, ColorRD.Transparent);
			    mtuzw.mttdk();
			  }

			  if (annotation.m_bBorderVisible && annotation.m_style != AnnotationStyle.Arrow && annotation.mudmc != null)
			  {
			    RenderAnnotationBorder(segmentIndex, annotation, annotation.mudmc, alignmentSegmentation);
			  }

			  // The text gets its own clip; the layer is closed only if BeginAnnotationClip
			  // reports that it opened one.
			  if (annotation.m_textStyle.m_bVisible)
			  {
			    bool bClipCondition;
			    bClipCondition = BeginAnnotationClip(annotation, alignmentSegmentation);
			    RenderAnnotationText(annotation, textPosition, textAnchor);
			    if (bClipCondition)
			      mtuzw.mttdk();
			  }
			}
			// mtsnr is read as the text bounding box by RenderAnnotationText, so it is cleared
			// once the text is drawn.
			annotation.mtsnr = RectangleRD.Empty;

			if (alignmentSegmentation != null)
			  alignmentSegmentation.Dispose();
			mtuzw.mttdv(rectDestBackUp);
			return rectGraph;
		}

		/// <summary>
		/// An opaque border colour (alpha 255) is stroked directly along borderPath, clipped only
		/// when clipPrimitive exists. Any other alpha uses borderPath as a clip and paints the
		/// segment's mudnc or mudnd rectangle with m_fillBorder, which first takes the border
		/// colour.
		/// </summary>
		private void RenderAnnotationBorder(int segmentIndex, ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationXY annotation, DirectXPath borderPath, DirectXPrimitive clipPrimitive)
		{
			if (annotation.m_lineStyleBorder.mtsnw.A == 255)
			{
			  if (clipPrimitive != null)
			  {
			    mtuzw.mttdh(mtuuc);
			    mtuzw.mttdg(borderPath);
			    mtuzw.mtteq(clipPrimitive);
			    mtuzw.mttdi();
			  }

			  mtuzw.mttde(borderPath, true);

			  if (clipPrimitive != null)
			    mtuzw.mttdk();
			}
			else
			{
			  mtuzw.mttdh(mtuuc);
			  mtuzw.mttdg(borderPath);
			  if (clipPrimitive != null)
			    mtuzw.mtteq(clipPrimitive);
			  mtuzw.mttdi();

			  RectangleRD rectDest;
			  if (segmentIndex == 0)
			    rectDest = annotation.mudnc;
			  else
			    rectDest = annotation.mudnd;

			  annotation.m_fillBorder.mtsnw = annotation.m_lineStyleBorder.mtsnw;
			  mtvvq(rectDest, new PointFloat(0.5f, 0.5f), annotation.m_fillBorder, false, RectangleRD.Empty, 0d, BorderType.None, 0f, ColorRD.Transparent, ColorRD.Transparent);
			  mtuzw.mttdk();
			}
		}

		/// <summary>
		/// Closes a layer whenever either primitive is non-null, matching the layer opened by the
		/// fill-based branch or by BeginAnnotationClip in RenderAnnotation.
		/// </summary>
		private void EndAnnotationClip(DirectXPrimitive fillPrimitive, DirectXPrimitive clipPrimitive)
		{
			if (fillPrimitive != null || clipPrimitive != null)
			  mtuzw.mttdk();
		}

		/// <summary>
		/// Returns true only when it opened a layer; the caller must then close it with mttdk.
		/// </summary>
		private bool BeginAnnotationClip(ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationXY annotation, DirectXPrimitive clipPrimitive)
		{
			if (clipPrimitive != null)
			{
			  mtuzw.mttdh(mtuuc);
			  if (annotation.m_bLimitInsideGraphMargins)
			    mtuzw.mttdg(mtuzy);
			  else
			    mtuzw.mttdg(mtuzz);
			  mtuzw.mtteq(clipPrimitive);
			  mtuzw.mttdi();
			  return true;
			}
			return false;
		}

		private void RenderAnnotationText(ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationXY annotation, PointFloat position, PointFloat anchor)
		{
			// The dock point is truncated to whole pixels, and rows are rotated around it when the
			// angle is not a multiple of 360.
			PointFloat dockPoint = new PointFloat((int)position.X, (int)position.Y);
			DirectXFont cachedFont = annotation.m_textStyle.mtsaa;
			annotation.mudpg(true);

			PointFloat point;
			DirectXText txt;
			RectangleRD boundingBox = annotation.mtsnr;

			// Moves from the anchor to the box centre. Example: a box of 80x30 with anchor (0,0)
			// gives (40,15); anchor (0.5,0.5) gives (0,0).
			PointFloat originToCenter = new PointFloat(boundingBox.Width * (0.5f - anchor.X), boundingBox.Height * (0.5f - anchor.Y));
			float x = dockPoint.X + MathRoutines.RoundToInt(originToCenter.X);
			float y = dockPoint.Y + MathRoutines.RoundToInt(originToCenter.Y);

			float halfWidth = boundingBox.Width / 2;
			float leftBorder = x - halfWidth;
			float rightBorder = x + halfWidth;

			PointFloat anchorPoint = new PointFloat(0.5f, 0.5f);
			float angle = SharpDX.MathUtil.DegreesToRadians((float)annotation.m_dAngle);

			RectangleRD rectText = new RectangleRD();
			float topY = y - boundingBox.Height / 2;

			// With zero rows nothing is drawn; rows are stacked downward from the top of the
			// bounding box, each one row height tall.
			if (0 < annotation.m_iRowCount)
			{
			  rectText.Height = annotation.m_fRowHeight;

			  if (annotation.m_textStyle.m_shadow.m_style != TextShadowStyle.None)
			  {
			    for (int i = 0; i < annotation.m_iRowCount; ++i)
			    {
			      string row = annotation.m_sRowStrings[i];
			      rectText.Width = annotation.m_fRowWidths[i];

			      // The first row moves down by half a row height so that each point is a row
			      // centre.
			      if (i == 0)
			        topY += rectText.Height / 2;

			      float leftRight;
			      // For Left alignment, rows hug leftBorder. Example: x 200 and box width 100 give
			      // leftBorder 150, so a row 40 wide is centred at 170.
			      if (annotation.m_textStyle.m_textAlignmentMultiLine == AlignmentHorizontal.Left)
			        leftRight = leftBorder + rectText.Width / 2;
			      else if (annotation.m_textStyle.m_textAlignmentMultiLine == AlignmentHorizontal.Right)
			        leftRight = rightBorder - rectText.Width / 2;
			      else
			        leftRight = x;

			      point = new PointFloat(leftRight, topY);
			      topY += rectText.Height;

			      if (annotation.m_dAngle % 360 != 0)
			        Axes.AxisRoundBase.mucyq(dockPoint, ref point, angle);

			      TextShadow shadow = annotation.m_textStyle.m_shadow;

			      if (annotation.m_textStyle.m_shadow.m_style == TextShadowStyle.DropShadow)
			      {
			        PointFloat point2 = new PointFloat(point.X + shadow.m_offset.m_iX, point.Y + shadow.m_offset.m_iY);
			        // A copy is passed by ref so the shadow calls cannot change rectText, which
			        // the main pass uses.
			        RectangleRD boundingBoxRet = new RectangleRD(rectText.Location, rectText.Size);

			        // With layer grouping the text is queued in mudns as DirectXText objects
			        // instead of being drawn right away.
			        if (annotation.m_bLayerGrouping)
			        {
			          txt = new DirectXText(annotation, null, row, point2, cachedFont, annotation.m_textStyle.m_shadow.mtsnw, AlignmentDX.Near, AlignmentDX.Near, annotation.m_dAngle, ref boundingBoxRet);
			          txt.mtsod = anchorPoint;
			          annotation.mudns.Add(txt);
			        }
			        else
			          mtuzw.mttds(row, point2, anchorPoint, AlignmentDX.Near, AlignmentDX.Near, cachedFont, annotation.m_textStyle.m_shadow.mtsnw, annotation.m_dAngle, ref boundingBoxRet);
			      }
			      else if (annotation.m_textStyle.m_shadow.m_style == TextShadowStyle.HighContrast)
			      {
			        // The eight one-pixel neighbour offsets around the row, drawn in the contrast
			        // colour mtxcl to outline the glyphs.
			        int[] xOffset = new int[] { 1, 1, 1, 0, -1, -1, -1, 0 };
			        int[] yOffset = new int[] { -1, 0, 1, 1, 1, 0, -1, -1 };

			        for (int j = 0; j < 8; j++)
			        {
			          RectangleRD boundingBoxRet = new RectangleRD(rectText.Location, rectText.Size);
			          PointFloat textLocation = new PointFloat(point.X + xOffset[j], point.Y + yOffset[j]);

			          if (annotation.m_bLayerGrouping)
			          {
			            txt = new DirectXText(annotation, null, row, textLocation, cachedFont, annotation.m_textStyle.m_shadow.mtxcl, AlignmentDX.Near, AlignmentDX.Near, annotation.m_dAngle, ref boundingBoxRet);
			            txt.mtsod = anchorPoint;
			            annotation.mudns.Add(txt);
			          }
			          else
			            mtuzw.mttds(row, textLocation, anchorPoint, AlignmentDX.Near, AlignmentDX.Near, cachedFont, annotation.m_textStyle.m_shadow.mtxcl, annotation.m_dAngle, ref boundingBoxRet);
			        }
			      }
			    }
			    topY = y - boundingBox.Height / 2;
			  }

			  for (int i = 0; i < annotation.m_iRowCount; ++i)
			  {
			    string row = annotation.m_sRowStrings[i];
			    rectText.Width = annotation.m_fRowWidths[i];

			    if (i == 0)
			      topY += rectText.Height / 2;

			    float leftRight;
			    if (annotation.m_textStyle.m_textAlignmentMultiLine == AlignmentHorizontal.Left)
			      leftRight = leftBorder + rectText.Width / 2;
			    else if (annotation.m_textStyle.m_textAlignmentMultiLine == AlignmentHorizontal.Right)
			      leftRight = rightBorder - rectText.Width / 2;
			    else
			      leftRight = x;

			    point = new PointFloat(leftRight, topY);
			    topY += rectText.Height;

			    // Blank rows are not drawn but still move topY down, so row spacing is kept; the
			    // shadow pass draws them.
			    if (!String.IsNullOrWhiteSpace(row))
			    {
			      if (annotation.m_dAngle % 360 != 0)
			        Axes.AxisRoundBase.mucyq(dockPoint, ref point, angle);

			      if (annotation.m_bLayerGrouping)
			      {
			        txt = new DirectXText(annotation, null, row, point, cachedFont, annotation.m_textStyle.mtsnw, AlignmentDX.Near, AlignmentDX.Near, annotation.m_dAngle, ref rectText);
			        txt.mtsod = anchorPoint;
			        annotation.mudns.Add(txt);
			      }
			      else
			        mtuzw.mttds(row, point, anchorPoint, AlignmentDX.Near, AlignmentDX.Near, cachedFont, annotation.m_textStyle.mtsnw, annotation.m_dAngle, ref rectText);
			    }
			  }
			}
		}

			#endregion
		#region AxisXY

		/// <summary>
		/// Only the major grid lines are drawn, through mtvqp. The three lists are empty
		/// placeholders passed by ref to satisfy its signature, and whatever it puts in them is
		/// discarded.
		/// </summary>
		private void RenderXAxisMajorGrid(ElvaRo.WPF.ChartingMVVM.Axes.AxisX axisX, int segmentIndex, int partIndex, double minimum, double maximum, int layer, AlignmentSegmentation alignment)
		{
			if (axisX.m_majorGrid == null || !axisX.m_majorGrid.m_bVisible)
				return;

			List<DirectXText> nullMinorTicksText = new List<DirectXText>() { };
			List<DirectXText> nullMinorTexts = new List<DirectXText>() { };
			List<DirectXText> nullMajorTexts = new List<DirectXText>() { };

			mtvqp(axisX, segmentIndex, partIndex, m_viewXY.m_iMarginTop, m_viewXY.mtxxm.Height, 0, minimum, maximum, false, false, false, true, false, ref nullMinorTicksText, ref nullMajorTexts, ref nullMinorTexts, false, alignment);
		}

		private void RenderXAxisScaleBreakGap(ElvaRo.WPF.ChartingMVVM.Axes.AxisX axisX, AlignmentSegmentation alignment, ElvaRo.WPF.ChartingMVVM.Axes.ScaleBreak scaleBreak)
		{
			float gridTop = m_viewXY.mtxxm.Y;
			float gridBottom = m_viewXY.mtxxm.Bottom;

			float x = 0;
			float rightCoord = 0;
			float gap = (float)scaleBreak.m_dGap;
			// Without alignment, the gap runs from the graph edge to the pixel of the break's
			// m_dEnd, measured from Right - 1 when the axis is reversed. With alignment, it sits
			// just after mtwyo.Right (gap one pixel narrower) or just before mtwyo.Left when
			// reversed.
			if (alignment == null)
			{
				if (axisX.m_bReversed)
				{
					rightCoord = m_viewXY.mtxxm.Right - 1;
					gap = (float)(rightCoord - axisX.mtyav(scaleBreak.m_dEnd, false, null));
					x = rightCoord - gap;
				}
				else
				{
					x = m_viewXY.mtxxm.X;
					gap = (float)(axisX.mtyav(scaleBreak.m_dEnd, false, null) - x);
					rightCoord = x + gap;
				}
			}
			else
			{
				if (axisX.m_bReversed)
				{
					x = alignment.mtwyo.Left - gap;
					rightCoord = alignment.mtwyo.Left;
				}
				else
				{
					x = alignment.mtwyo.Right;
					--gap;
					rightCoord = x + gap;
				}
			}

			if (scaleBreak.m_style == AxisRangeGapStyle.Fill)
			{
				RectangleRD gapSquare = new RectangleRD();
				gapSquare.X = x;
				gapSquare.Width = gap;
				gapSquare.Y = m_viewXY.mtxxm.Y;
				gapSquare.Height = m_viewXY.mtxxm.Height - 1;
				// A zero or negative width is not filled.
				if (0 < gapSquare.Width)
					mtvvw(gapSquare, scaleBreak.m_fill, true);
			}
			else if (scaleBreak.m_style == AxisRangeGapStyle.DiagonalLineDown || scaleBreak.m_style == AxisRangeGapStyle.DiagonalLineUp)
			{
				float diagonalSpacing = (float)scaleBreak.m_dDiagonalLineSpacing;
				// Hatching starts m_dGap above the grid top so that the first slanted segments
				// already cover the top edge.
				float bottomCoord = (float)(gridTop - scaleBreak.m_dGap);

				// Example: gridTop 50, gridBottom 250, m_dGap 10, spacing 20 gives a start of 40
				// and (int)(210/20 + 1) = 11 segments, so 22 points.
				PointFloat[] pointsDiagonal = new PointFloat[(int)((gridBottom - bottomCoord) / diagonalSpacing + 1) * 2];

				// Up lines start one gap lower and rise to the right; Down lines fall to the
				// right.
				if (scaleBreak.m_style == AxisRangeGapStyle.DiagonalLineUp)
					bottomCoord += gap;

				for (int i = 0; i < pointsDiagonal.Length / 2; ++i)
				{
					pointsDiagonal[i * 2].X = x;
					pointsDiagonal[i * 2].Y = bottomCoord;
					pointsDiagonal[i * 2 + 1].X = rightCoord;
					if (scaleBreak.m_style == AxisRangeGapStyle.DiagonalLineDown)
						pointsDiagonal[i * 2 + 1].Y = bottomCoord + gap;
					else
						pointsDiagonal[i * 2 + 1].Y = bottomCoord - gap;
					bottomCoord += diagonalSpacing;
				}

				DirectXPath lineDiagonal = mtuzw.mttdo(pointsDiagonal, true, (float)scaleBreak.m_lineStyle.m_dWidth, scaleBreak.m_lineStyle.m_enumPattern.ExtractPatternFromEnum(), scaleBreak.m_lineStyle.m_iPatternScale, (LineAntialiasingDX)scaleBreak.m_lineStyle.m_enumAntiAliasing, scaleBreak.m_lineStyle.mtwiz, scaleBreak.m_lineStyle.mtwja, false, false);

				// The ends are clamped to the grid, and drawing happens only if some width is left
				// after clamping.
				if (m_viewXY.mtxxm.Right < rightCoord)
					rightCoord = m_viewXY.mtxxm.Right;
				if (x < m_viewXY.mtxxm.Left)
					x = m_viewXY.mtxxm.Left;

				if (x < rightCoord)
				{
					RectangleRD rectDestBackUp = mtuzw.mttdu();
					mtuzw.mttdv(new RectangleRD(x, gridTop, (rightCoord - x), (gridBottom - gridTop - 1)));
					mtuzw.mttde(lineDiagonal, true);
					mtuzw.mttdv(rectDestBackUp);
				}
				// lineDiagonal is disposed whether or not it was drawn.
				lineDiagonal.Dispose();
			}
			else
				if (scaleBreak.m_style != AxisRangeGapStyle.None)
					mtucv(MessageSeverity.Information, MessageType.InvalidPropertySetting, this, string.Format("[{0}]", scaleBreak.m_style), "", false, null);
		}

			#endregion

		#endregion
		#endregion
  }
}
