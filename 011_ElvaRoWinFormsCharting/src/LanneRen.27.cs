/*
 * Draws XY-chart annotations through the renderer `m_rd`, and lays out annotation text and filled
 * rectangles. RenderAnnotationXY prepares the annotation and picks one of two parallel geometry
 * sets by xyIndex. It then settles a scissor rectangle and an optional clip mask (from
 * CreateAnnotationClipMask) and draws, in order, the shadow, arrow, fill with optional centered
 * bitmap and highlight, border, text (via RenderAnnotationText) and edit handles.
 * CreateAnnotationClipMask gathers rectangles to mask out and may narrow the fill and annotation
 * rectangles by reference; the caller disposes the mask it returns. RenderFillRectangles draws a
 * list of rectangles with a parallel list of fills, culling unrotated rectangles that lie fully
 * outside the viewport.
 */
using SharpDX;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Axes;
namespace ElvaRo.WinForms.Charting
{
	public sealed partial class LanneRen : global::System.Windows.Forms.UserControl, IChartNode, IChartNodeInt, global::System.IDisposable
	{
		/// <summary>
		/// Returns RectangleRD.Empty when the annotation is rejected before drawing; otherwise it
		/// draws and returns the incoming rect unchanged. xyIndex 0 or 1 selects which of the
		/// annotation's paired cached fields are read. A non-null valueBounds switches positioning
		/// from xValue/yValue to the bounds' esqoj/esqok values.
		/// </summary>
		private ElvaRo.RenderingDefinitions.RectangleRD RenderAnnotationXY(double xValue, double yValue, int xyIndex, int axisIndex, ElvaRo.RenderingDefinitions.RectangleRD rect, ElvaRo.WinForms.Charting.Annotations.AnnotationXY annotation, global::tcxab valueBounds = default(global::tcxab))
		{
			// Each of these four preparation steps runs only when its precondition is unmet (false
			// or null), so repeated renders skip work that has already been done.
			if (!annotation.cprrf(m_viewXY))
			{
				annotation.ysrit(m_viewXY);
			}
			if (annotation.m_textStyle != null)
			{
				annotation.m_textStyle.ysrit(annotation);
			}
			if (annotation.nvjfz == null)
			{
				annotation.hvnbw(annotation.m_iAssignXAxisIndex);
			}
			if (annotation.nvjga == null)
			{
				annotation.hvnbv(annotation.m_iAssignYAxisIndex);
			}
			// A false result ends the call here, before any renderer state is set, so nothing
			// needs undoing.
			if (!annotation.hvncb(xyIndex, axisIndex, valueBounds))
			{
				return ElvaRo.RenderingDefinitions.RectangleRD.Empty;
			}
			ElvaRo.WinForms.Charting.Axes.AxisX axisX = null;
			bool clipOnScaleBreak = false;
			XAxisScrollMode scrollMode = XAxisScrollMode.None;
			if (valueBounds != null)
			{
				// A negative rect width marks a special case. Annotations limited inside graph
				// margins are dropped outright. Others are tested as a rectangle centered on
				// xqmdc's point with uxbwy's size against this pass's axis rectangle (nvktx for
				// pass 0, nvkty for pass 1). For example, center (100,50) and size 40x20 give the
				// test rectangle (80,40,40,20).
				if (rect.Width < 0f)
				{
					if (annotation.m_bLimitInsideGraphMargins)
					{
						return ElvaRo.RenderingDefinitions.RectangleRD.Empty;
					}
					ElvaRo.RenderingDefinitions.PointFloat center = annotation.xqmdc(valueBounds.esqoj, valueBounds.esqok, 0);
					ElvaRo.RenderingDefinitions.SizeFloat boundsSize = annotation.uxbwy(valueBounds.esqoj, valueBounds.esqok, 0);
					ElvaRo.RenderingDefinitions.RectangleRD testRect = new ElvaRo.RenderingDefinitions.RectangleRD(center.X - boundsSize.Width / 2f, center.Y - boundsSize.Height / 2f, boundsSize.Width, boundsSize.Height);
					if (annotation.nvjfz != null)
					{
						if (xyIndex == 0 && !MathRoutines.kjlde(testRect, annotation.m_dAngle, annotation.nvjfz.nvktx, 0d))
						{
							return ElvaRo.RenderingDefinitions.RectangleRD.Empty;
						}
						if (xyIndex == 1 && !MathRoutines.kjlde(testRect, annotation.m_dAngle, annotation.nvjfz.nvkty, 0d))
						{
							return ElvaRo.RenderingDefinitions.RectangleRD.Empty;
						}
					}
				}
				// AxisValuesBoundaries sizing hands over the whole bounds object; every other
				// sizing positions from the two bound values only.
				if (annotation.m_sizing == AnnotationXYSizing.AxisValuesBoundaries)
				{
					annotation.hvncc(valueBounds, xyIndex, false);
				}
				else
				{
					annotation.cprri(valueBounds.esqoj, valueBounds.esqok, xyIndex);
				}
			}
			else if (annotation.nvkxq[xyIndex])
			{
				annotation.cprri(xValue, yValue, xyIndex);
			}
			if (annotation.nvjfz != null)
			{
				axisX = annotation.nvjfz;
				scrollMode = axisX.m_enumScrollMode;
				// Scale-break clipping can only be true in pass 0 with no X scroll mode, and only
				// when both the axis and the annotation allow it.
				clipOnScaleBreak = axisX.ctlmg(xyIndex) && annotation.m_bClipOnScaleBreak && xyIndex == 0 && scrollMode == XAxisScrollMode.None;
			}
			// The default scissor is the whole control, width oapci by height oapch; for example,
			// 800 and 600 give (0,0,800,600).
			ElvaRo.RenderingDefinitions.RectangleRD fillRect = new ElvaRo.RenderingDefinitions.RectangleRD(0f, 0f, oapci, oapch);
			ElvaRo.RenderingDefinitions.RectangleRD annotationRect = fillRect;
			global::tcwpc clipMask = null;
			// Fast path: a None or Scrolling X axis with margin limiting and no scale-break
			// clipping uses the axis rectangle nvktx as the scissor and builds no mask. Every
			// other case goes through CreateAnnotationClipMask, which may shrink fillRect and
			// annotationRect and may return null.
			if (axisX != null && (scrollMode == XAxisScrollMode.None || scrollMode == XAxisScrollMode.Scrolling) && !clipOnScaleBreak && annotation.m_bLimitInsideGraphMargins)
			{
				fillRect = axisX.nvktx;
				annotationRect = fillRect;
			}
			else
			{
				clipMask = this.CreateAnnotationClipMask(xyIndex, axisIndex, annotation, valueBounds, clipOnScaleBreak, ref fillRect, ref annotationRect, true);
			}
			ElvaRo.RenderingDefinitions.PointFloat position;
			ElvaRo.RenderingDefinitions.SizeFloat size;
			ElvaRo.RenderingDefinitions.PointFloat textPosition;
			ElvaRo.RenderingDefinitions.PointFloat textAnchor;
			global::tcwpc shadowShape = null;
			global::tcwpc arrowShape = null;
			global::tcwpc arrowHeadStart = null;
			global::tcwpc arrowHeadEnd = null;
			global::tcwpc fillShape = null;
			global::tcwpc borderShape = null;
			global::tcwpc roundedShape = null;
			global::tcwpc resizeHandles = null;
			global::tcwpc moveHandle = null;
			global::tcwpc[] moveHandleParts = null;
			global::tcwpc[] rotateHandles = null;
			// Pass 0 and pass 1 read separate cached shapes and positions, so both passes can
			// render the same annotation independently.
			if (xyIndex == 0)
			{
				position = annotation.nvkyr;
				size = annotation.nvkyt;
				textPosition = annotation.nvkyg;
				textAnchor = annotation.nvkyi;
				shadowShape = annotation.nvkwz;
				arrowShape = annotation.nvkwr;
				arrowHeadStart = annotation.nvkwt;
				arrowHeadEnd = annotation.nvkwv;
				fillShape = annotation.nvkdm;
				borderShape = annotation.nvkdo;
				roundedShape = annotation.nvkwx;
				resizeHandles = annotation.nvkxh;
				moveHandle = annotation.nvkxd;
				moveHandleParts = annotation.nvkxb;
				rotateHandles = annotation.nvkxf;
			}
			else
			{
				position = annotation.nvkys;
				size = annotation.nvkyu;
				textPosition = annotation.nvkyh;
				textAnchor = annotation.nvkyj;
				shadowShape = annotation.nvkxa;
				arrowShape = annotation.nvkws;
				arrowHeadStart = annotation.nvkwu;
				arrowHeadEnd = annotation.nvkww;
				fillShape = annotation.nvkdn;
				borderShape = annotation.nvkdp;
				roundedShape = annotation.nvkwy;
				resizeHandles = annotation.nvkxi;
				moveHandle = annotation.nvkxe;
				moveHandleParts = annotation.nvkxc;
				rotateHandles = annotation.nvkxg;
			}
			// The shadow is drawn first so the fill covers it, and Arrow style never gets one. Its
			// box is the annotation box moved by the shadow offset. For example, position
			// (100,50), size 40x20 and offset (3,3) give (83,43,40,20).
			if (annotation.m_style != AnnotationStyle.Arrow && annotation.m_shadow.m_bVisible && shadowShape != null)
			{
				ElvaRo.RenderingDefinitions.RectangleRD shadowRect = new ElvaRo.RenderingDefinitions.RectangleRD(position.X - size.Width / 2f + annotation.m_shadow.m_offset.m_iX, position.Y - size.Height / 2f + annotation.m_shadow.m_offset.m_iY, size.Width, size.Height);
				m_rd.mcroc(fillRect);
				// mcrjl(true) here is matched by mcrjl(false) after the draw; every mcrjl(true) in
				// this method has such a matching reset.
				m_rd.mcrjl(true);
				m_rd.mcrgk(oapeu, 0);
				m_rd.mcrim(shadowShape);
				m_rd.mcrgj(clipMask);
				// A temporary owner-less Fill carries only the shadow color as a solid gradient
				// and is disposed immediately after use.
				ElvaRo.WinForms.Charting.Fill shadowFill = new Fill((IChartNode)null);
				shadowFill.nvjes = annotation.m_shadow.nvjes;
				shadowFill.m_enumGradientFillType = ElvaRo.WinForms.Charting.GradientFill.Solid;
				qbuej(shadowRect, annotation.nvkyv, shadowFill, false, ElvaRo.RenderingDefinitions.RectangleRD.Empty, annotation.m_dAngle, ElvaRo.WinForms.Charting.BorderType.None, 0f, ElvaRo.RenderingDefinitions.ColorRD.Transparent, ElvaRo.RenderingDefinitions.ColorRD.Transparent, true);
				m_rd.mcrid();
				m_rd.mcrjl(false);
				shadowFill.Dispose();
			}
			if (arrowShape != null)
			{
				// The arrow uses annotationRect as its scissor rather than fillRect, because
				// CreateAnnotationClipMask can set the two differently.
				m_rd.mcroc(annotationRect);
				bool antialiasArrow = annotation.m_lineStyleArrow.m_enumAntiAliasing != LineAntialias.None;
				if (antialiasArrow)
				{
					m_rd.mcrjl(true);
				}
				// When cprrn holds and a fill shape exists, the arrow is drawn with a mask built
				// from oapjc or oapjd (chosen by margin limiting), the fill shape and any clip
				// mask. Otherwise only the clip mask is applied through qbugu. qbugv runs
				// afterwards in both cases.
				if (annotation.cprrn() && (fillShape != null))
				{
					m_rd.mcrgk(oapeu, 0);
					if (annotation.m_bLimitInsideGraphMargins)
					{
						m_rd.mcrim(oapjc);
					}
					else
					{
						m_rd.mcrim(oapjd);
					}
					m_rd.mcrgj(fillShape);
					if (clipMask != null)
					{
						m_rd.mcrgj(clipMask);
					}
				}
				else if (clipMask != null)
				{
					qbugu(annotation, clipMask);
				}
				m_rd.mcrje(arrowShape);
				if (arrowHeadStart != null)
				{
					m_rd.mcrje(arrowHeadStart);
				}
				if (arrowHeadEnd != null)
				{
					m_rd.mcrje(arrowHeadEnd);
				}
				qbugv(fillShape, clipMask);
				if (antialiasArrow)
				{
					m_rd.mcrjl(false);
				}
			}
			// The scissor is set back to fillRect here because the arrow may have changed it to
			// annotationRect.
			m_rd.mcroc(fillRect);
			// With scale-break clipping active, the fill, border, text and handles are all skipped
			// unless nvkzv is set.
			if (!clipOnScaleBreak || annotation.nvkzv)
			{
				if (fillShape != null)
				{
					// Arrow style never shows a border, even when m_bBorderVisible is set.
					bool borderVisible = annotation.m_bBorderVisible && !(annotation.m_style == AnnotationStyle.Arrow);
					if (!borderVisible)
					{
						m_rd.mcrjl(true);
					}
					m_rd.mcrgk(oapeu, 0);
					m_rd.mcrim(fillShape);
					// The rounded outline is added only for the three rounded styles, and only
					// when a border shows.
					if (borderVisible && (roundedShape != null))
					{
						if (annotation.m_style == AnnotationStyle.RoundedCallout || annotation.m_style == AnnotationStyle.RoundedRectangle || annotation.m_style == AnnotationStyle.RoundedRectangleArrow)
						{
							m_rd.mcrim(roundedShape);
						}
					}
					if (!borderVisible)
					{
						m_rd.mcrjl(false);
					}
					ElvaRo.WinForms.Charting.Fill fill = annotation.m_fill;
					ElvaRo.WinForms.Charting.RectFillStyle fillStyle = fill.m_enumStyle;
					// The fill is painted only for a non-None style and when cprrn holds. Both
					// branches write back the saved style, so the annotation's fill ends
					// unchanged.
					if (fillStyle != ElvaRo.WinForms.Charting.RectFillStyle.None && annotation.cprrn())
					{
						if (fillStyle == ElvaRo.WinForms.Charting.RectFillStyle.Bitmap)
						{
							m_rd.mcrop(0, ElvaRo.RenderingDefinitions.SamplerState.MinFilter, ElvaRo.RenderingDefinitions.TextureFilter.Linear);
							m_rd.mcrop(0, ElvaRo.RenderingDefinitions.SamplerState.MagFilter, ElvaRo.RenderingDefinitions.TextureFilter.Linear);
						}
						ElvaRo.RenderingDefinitions.RectangleRD boxRect = new ElvaRo.RenderingDefinitions.RectangleRD(position.X - size.Width / 2f, position.Y - size.Height / 2f, size.Width, size.Height);
						// For a centered bitmap, the style is switched to ColorOnly so qbuej
						// paints only the color. The bitmap is then drawn separately into the
						// nvkza or nvkzb area, and the original style is restored afterwards.
						// Dropping that restore would leave the annotation's fill permanently
						// changed.
						bool centeredBitmap = fillStyle == ElvaRo.WinForms.Charting.RectFillStyle.Bitmap && fill.m_bitmapFill != null && fill.m_bitmapFill.m_enumLayout == ElvaRo.WinForms.Charting.BitmapFillLayout.Center;
						if (centeredBitmap)
						{
							fill.m_enumStyle = ElvaRo.WinForms.Charting.RectFillStyle.ColorOnly;
						}
						m_rd.mcrgj(clipMask);
						qbuej(boxRect, annotation.nvkyv, fill, true, fillRect, annotation.m_dAngle, ElvaRo.WinForms.Charting.BorderType.None, 0f, ElvaRo.RenderingDefinitions.ColorRD.Transparent, ElvaRo.RenderingDefinitions.ColorRD.Transparent, true);
						if (centeredBitmap)
						{
							ElvaRo.RenderingDefinitions.RectangleRD bitmapArea;
							if (xyIndex == 0)
							{
								bitmapArea = annotation.nvkza;
							}
							else
							{
								bitmapArea = annotation.nvkzb;
							}
							// The casts truncate toward zero, so an area of (10.7, 20.2, 30.9,
							// 40.5) becomes (10, 20, 30, 40).
							ElvaRo.RenderingDefinitions.RectangleRD bitmapRect = new ElvaRo.RenderingDefinitions.RectangleRD((int)bitmapArea.Left, (int)bitmapArea.Top, (int)bitmapArea.Width, (int)bitmapArea.Height);
							// A negative nvjej means the texture has not been created yet. It is
							// created once through mcrhi and cached on the bitmap fill for later
							// renders.
							if (fill.m_bitmapFill.nvjej < 0)
							{
								fill.m_bitmapFill.nvjej = m_rd.mcrhi(fill.m_bitmapFill.nvjek, fill.m_bitmapFill.m_iImageAlpha);
							}
							oapej = m_rd.mcriy(bitmapRect, bitmapArea, fill.m_bitmapFill.nvjej, (global::tcwth)fill.m_bitmapFill.m_enumLayout, fill.m_bitmapFill.nvjeg, fill.m_bitmapFill.nvjeh, fill.m_bitmapFill.nvjef, annotation.m_dAngle, 0f);
						}
						fill.m_enumStyle = fillStyle;
						// The highlight shows when mouse events are enabled and nvjfi is set, or
						// when nvjfb is set, and only for Blink or Simple highlighting. Blink
						// takes its color from oapbn and increments oapcf on each draw. The
						// overlay uses alpha 100 out of 255 over the annotation box.
						if (((int)annotation.nvjff != (int)ElvaRo.WinForms.Charting.MouseEvents.None && annotation.nvjfi || annotation.nvjfb) && (annotation.m_mouseHighlight == ElvaRo.WinForms.Charting.Highlight.Blink || annotation.m_mouseHighlight == ElvaRo.WinForms.Charting.Highlight.Simple))
						{
							ElvaRo.RenderingDefinitions.ColorRD highlightColor = global::tcwxo.hqdsx(ElvaRo.WinForms.Charting.DefaultColors.SimpleHighlightGradient);
							if (annotation.m_mouseHighlight == ElvaRo.WinForms.Charting.Highlight.Blink)
							{
								highlightColor = oapbn;
								oapcf++;
							}
							else if (annotation.m_mouseHighlight == ElvaRo.WinForms.Charting.Highlight.Simple)
							{
								highlightColor = global::tcwxo.hqdsx(ElvaRo.WinForms.Charting.DefaultColors.SimpleHighlightGradient);
							}
							ElvaRo.WinForms.Charting.Fill highlightFill = new Fill((IChartNode)null);
							highlightFill.nvjes = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(100, highlightColor);
							highlightFill.m_enumStyle = ElvaRo.WinForms.Charting.RectFillStyle.ColorOnly;
							highlightFill.m_enumGradientFillType = ElvaRo.WinForms.Charting.GradientFill.Solid;
							qbuej(boxRect, annotation.nvkyv, highlightFill, true, fillRect, annotation.m_dAngle, ElvaRo.WinForms.Charting.BorderType.None, 0f, ElvaRo.RenderingDefinitions.ColorRD.Transparent, ElvaRo.RenderingDefinitions.ColorRD.Transparent, true);
							highlightFill.Dispose();
						}
					}
					else
					{
						fill.m_enumStyle = fillStyle;
					}
					m_rd.mcrid();
				}
				if (annotation.m_bBorderVisible && annotation.m_style != AnnotationStyle.Arrow && (borderShape != null))
				{
					bool antialiasBorder = annotation.m_lineStyleBorder.m_enumAntiAliasing != LineAntialias.None;
					// Antialiasing is set to match the border line style and reset only if it was
					// turned on.
					m_rd.mcrjl(antialiasBorder);
					qbtus(xyIndex, annotation, borderShape, clipMask);
					if (antialiasBorder)
					{
						m_rd.mcrjl(false);
					}
				}
				if (!clipOnScaleBreak || annotation.nvkzv)
				{
					if (annotation.m_textStyle.m_bVisible)
					{
						// qbugu reports whether it applied clipping, and the matching mcrid is
						// issued only in that case.
						bool textClipped = qbugu(annotation, clipMask);
						RenderAnnotationText(annotation, textPosition, textAnchor);
						if (textClipped)
						{
							m_rd.mcrid();
						}
					}
				}
				// Handles are drawn when nvjfi is set or nvkxv is nonzero, always with
				// antialiasing and a size argument of 50. The scissor is reset to fillRect before
				// the resize handles and again before the move handle.
				if (annotation.nvjfi || (int)annotation.nvkxv != 0)
				{
					m_rd.mcrjl(true);
					bool handlesClipped = qbugu(annotation, clipMask);
					m_rd.mcroc(fillRect);
					if (resizeHandles != null)
					{
						qbtuu(annotation, ref resizeHandles, 50d);
					}
					m_rd.mcroc(fillRect);
					qbtut(annotation, ref moveHandle, moveHandleParts, 50d);
					if (rotateHandles != null)
					{
						qbtuv(annotation, ref rotateHandles, 50d);
					}
					if (handlesClipped)
					{
						m_rd.mcrid();
					}
					m_rd.mcrjl(false);
				}
			}
			// The scissor is cleared only for margin-limited annotations.
			if (annotation.m_bLimitInsideGraphMargins)
			{
				m_rd.mcroc(ElvaRo.RenderingDefinitions.RectangleRD.Empty);
			}
			// The clip mask is owned by this call, whichever path created it, and is disposed
			// here.
			if (clipMask != null)
			{
				clipMask.Dispose();
			}
			return rect;
		}

		/// <summary>
		/// Returns null when no mask rectangle was collected. With cache true the mask is built
		/// through m_rd.mcrmy; otherwise it is built through oapkn.atqeu. fillRect and
		/// annotationRect are changed only in the sweeping and value-bounds branches.
		/// </summary>
		private global::tcwpc CreateAnnotationClipMask(int xyIndex, int axisIndex, ElvaRo.WinForms.Charting.Annotations.AnnotationXY annotation, global::tcxab valueBounds, bool clipOnScaleBreak, ref ElvaRo.RenderingDefinitions.RectangleRD fillRect, ref ElvaRo.RenderingDefinitions.RectangleRD annotationRect, bool cache)
		{
			// The list's starting capacity is taken from WM_ENABLE.
			System.Collections.Generic.List<ElvaRo.RenderingDefinitions.RectangleRD> masks = new System.Collections.Generic.List<ElvaRo.RenderingDefinitions.RectangleRD>(WM_ENABLE);
			// Four strips around the graph area nvjlz mask everything outside it. For example, a
			// control of 800x600 and a graph area of (50,30,700,500) give left (0,0,50,600), top
			// (50,0,700,30), right (750,0,50,600) and bottom (50,530,700,70).
			if (annotation.m_bLimitInsideGraphMargins)
			{
				ElvaRo.RenderingDefinitions.RectangleRD leftMargin = new ElvaRo.RenderingDefinitions.RectangleRD(0f, 0f, m_viewXY.nvjlz.Left, oapch);
				ElvaRo.RenderingDefinitions.RectangleRD topMargin = new ElvaRo.RenderingDefinitions.RectangleRD(m_viewXY.nvjlz.Left, 0f, m_viewXY.nvjlz.Width, m_viewXY.nvjlz.Top);
				ElvaRo.RenderingDefinitions.RectangleRD rightMargin = new ElvaRo.RenderingDefinitions.RectangleRD(m_viewXY.nvjlz.Right, 0f, oapci - m_viewXY.nvjlz.Right, leftMargin.Height);
				ElvaRo.RenderingDefinitions.RectangleRD bottomMargin = new ElvaRo.RenderingDefinitions.RectangleRD(m_viewXY.nvjlz.Left, m_viewXY.nvjlz.Bottom, topMargin.Width, oapch - m_viewXY.nvjlz.Bottom);
				masks.AddRange(new ElvaRo.RenderingDefinitions.RectangleRD[]
				{
					leftMargin,
					topMargin,
					rightMargin,
					bottomMargin
				});
			}
			if (annotation.nvjfz != null && annotation.nvjfz.m_enumScrollMode == XAxisScrollMode.Sweeping)
			{
				// Pass 0 with axisIndex 1 only widens fillRect to the full control width and adds
				// no sweep masks.
				if (xyIndex == 0 && axisIndex == 1)
				{
					fillRect.X = 0f;
					fillRect.Width = oapci;
				}
				else if (annotation.m_bClipWhenXAxisSweeping)
				{
					// nvktx and nvkty are the two sweep segments. If one has no width, the areas
					// before and after the other segment are masked. If both have width, only the
					// gap between them is masked, and its side order depends on m_bReversed.
					if (annotation.nvjfz.nvktx.Width <= 0f)
					{
						ElvaRo.RenderingDefinitions.RectangleRD beforeRange = new ElvaRo.RenderingDefinitions.RectangleRD(m_viewXY.nvjlz.Left, m_viewXY.nvjlz.Top, annotation.nvjfz.nvkty.Left - m_viewXY.nvjlz.Left, m_viewXY.nvjlz.Height);
						ElvaRo.RenderingDefinitions.RectangleRD afterRange = new ElvaRo.RenderingDefinitions.RectangleRD(annotation.nvjfz.nvkty.Right, beforeRange.Top, m_viewXY.nvjlz.Right - annotation.nvjfz.nvkty.Right, beforeRange.Height);
						masks.Add(beforeRange);
						masks.Add(afterRange);
					}
					else if (annotation.nvjfz.nvkty.Width <= 0f)
					{
						ElvaRo.RenderingDefinitions.RectangleRD beforeRange = new ElvaRo.RenderingDefinitions.RectangleRD(m_viewXY.nvjlz.Left, m_viewXY.nvjlz.Top, annotation.nvjfz.nvktx.Left - m_viewXY.nvjlz.Left, m_viewXY.nvjlz.Height);
						ElvaRo.RenderingDefinitions.RectangleRD afterRange = new ElvaRo.RenderingDefinitions.RectangleRD(annotation.nvjfz.nvktx.Right, beforeRange.Top, m_viewXY.nvjlz.Right - annotation.nvjfz.nvktx.Right, beforeRange.Height);
						masks.Add(beforeRange);
						masks.Add(afterRange);
					}
					else if (annotation.nvjfz.m_bReversed)
					{
						ElvaRo.RenderingDefinitions.RectangleRD gap = new ElvaRo.RenderingDefinitions.RectangleRD(annotation.nvjfz.nvktx.Right, m_viewXY.nvjlz.Top, annotation.nvjfz.nvkty.Left - annotation.nvjfz.nvktx.Right, m_viewXY.nvjlz.Height);
						masks.Add(gap);
					}
					else
					{
						// For example, in the non-reversed case, nvkty.Right of 300 and nvktx.Left
						// of 320 mask a 20-wide strip starting at 300.
						ElvaRo.RenderingDefinitions.RectangleRD gap = new ElvaRo.RenderingDefinitions.RectangleRD(annotation.nvjfz.nvkty.Right, m_viewXY.nvjlz.Top, annotation.nvjfz.nvktx.Left - annotation.nvjfz.nvkty.Right, m_viewXY.nvjlz.Height);
						masks.Add(gap);
					}
				}
				// For axisIndex 2, fillRect is cut to one side of the sweep according to pass and
				// reversal, with full control height, and annotationRect copies it.
				if (axisIndex == 2)
				{
					bool reversed = annotation.nvjfz.m_bReversed;
					if (xyIndex == 0)
					{
						if (reversed)
						{
							if (0f < annotation.nvjfz.nvktx.Width)
							{
								fillRect.X = 0f;
								fillRect.Width = annotation.nvjfz.nvkty.Left;
							}
							else
							{
								fillRect = new ElvaRo.RenderingDefinitions.RectangleRD(0f, 0f, oapci, oapch);
							}
						}
						else if (0f < annotation.nvjfz.nvktx.Width && 0f < annotation.nvjfz.nvkty.Width)
						{
							// For example, with nvkty.Right of 300 and oapci of 800, fillRect
							// spans x 300 to 800.
							fillRect.X = annotation.nvjfz.nvkty.Right;
							fillRect.Width = oapci - fillRect.X;
						}
						else
						{
							fillRect = new ElvaRo.RenderingDefinitions.RectangleRD(0f, 0f, oapci, oapch);
						}
					}
					else if (reversed)
					{
						fillRect.X = annotation.nvjfz.nvkty.Left;
						fillRect.Width = oapci - fillRect.X;
					}
					else
					{
						fillRect.X = 0f;
						fillRect.Width = annotation.nvjfz.nvkty.Right;
					}
					fillRect.Y = 0f;
					fillRect.Height = oapch;
					annotationRect = fillRect;
				}
			}
			else if (valueBounds != null)
			{
				if (annotation.m_bLimitInsideGraphMargins)
				{
					// Outside sweeping mode, margin limiting takes the scissor from
					// valueBounds.esqoo, and the arrow scissor follows it.
					fillRect = valueBounds.esqoo;
				}
				annotationRect = fillRect;
				// Scale-break clipping masks the strip left of esqoo and everything from its right
				// edge onwards.
				if (clipOnScaleBreak)
				{
					masks.Add(new ElvaRo.RenderingDefinitions.RectangleRD(0f, 0f, valueBounds.esqoo.X, oapch));
					masks.Add(new ElvaRo.RenderingDefinitions.RectangleRD(valueBounds.esqoo.Right, 0f, oapci, oapch));
				}
			}
			if (0 < masks.Count)
			{
				if (cache)
				{
					return m_rd.mcrmy(masks.ToArray(), ElvaRo.RenderingDefinitions.ColorRD.White, ElvaRo.RenderingDefinitions.ColorRD.White, global::tcwsx.kvung, 0f, ElvaRo.RenderingDefinitions.ColorRD.White);
				}
				return oapkn.atqeu(masks.ToArray(), ElvaRo.RenderingDefinitions.ColorRD.White, ElvaRo.RenderingDefinitions.ColorRD.White, global::tcwsx.kvung, 0f, ElvaRo.RenderingDefinitions.ColorRD.White);
			}
			return null;
		}

		private void RenderAnnotationText(ElvaRo.WinForms.Charting.Annotations.AnnotationBase annotation, ElvaRo.RenderingDefinitions.PointFloat position, ElvaRo.RenderingDefinitions.PointFloat anchor)
		{
			global::tcwut font = annotation.m_textStyle.nvjet;
			// The origin is truncated to whole pixels. Rotation pivots on it and all row positions
			// derive from it.
			ElvaRo.RenderingDefinitions.PointFloat origin = new ElvaRo.RenderingDefinitions.PointFloat((int)position.X, (int)position.Y);
			ElvaRo.RenderingDefinitions.PointFloat rowPosition;
			ElvaRo.WinForms.Charting.Annotations.AnnotationBase textSource = annotation;
			if (textSource == null)
			{
				throw new System.ArgumentException(global::tcxcn.pwimw(46158));
			}
			// cprrh(false) runs before nvjtv and the row arrays are read.
			textSource.cprrh(false);
			ElvaRo.RenderingDefinitions.RectangleRD textRect = annotation.nvjtv;
			// The anchor moves the text block's center away from the origin. For example, anchor
			// (0,0) with an 80x20 block gives offset (40,10), and anchor (0.5,0.5) gives (0,0).
			ElvaRo.RenderingDefinitions.PointFloat offset = new ElvaRo.RenderingDefinitions.PointFloat((float)textRect.Width * (0.5f - anchor.X), (float)textRect.Height * (0.5f - anchor.Y));
			float centerX = origin.X + MathRoutines.RoundToInt(offset.X);
			float centerY = origin.Y + MathRoutines.RoundToInt(offset.Y);
			float halfWidth = textRect.Width / 2f;
			float left = centerX - halfWidth;
			float right = centerX + halfWidth;
			ElvaRo.RenderingDefinitions.PointFloat rowAnchor = new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f);
			float angleRad = SharpDX.MathUtil.DegreesToRadians((float)annotation.m_dAngle);
			ElvaRo.RenderingDefinitions.RectangleRD rowRect = default(ElvaRo.RenderingDefinitions.RectangleRD);
			// rowY starts at the top of the block. The first row adds half a row height so each
			// row is placed by its center. For example, centerY 100, block height 40 and row
			// height 20 give row centers 90 and 110.
			float rowY = centerY - textRect.Height / 2f;
			if (0 < textSource.m_iRowCount)
			{
				rowRect.Height = textSource.m_fRowHeight;
				// Shadows or outlines are drawn in a full first pass so the text in the second
				// pass lands on top. rowY is reset afterwards so both passes use the same layout.
				if ((int)annotation.m_textStyle.m_shadow.m_style != 0)
				{
					for (int row = 0; row < textSource.m_iRowCount; row++)
					{
						string rowText = textSource.m_sRowStrings[row];
						rowRect.Width = textSource.m_fRowWidths[row];
						if (row == 0)
						{
							rowY += (rowRect.Height / 2f);
						}
						float rowX;
						if (annotation.m_textStyle.m_textAlignmentMultiLine == AlignmentHorizontal.Left)
						{
							// Left alignment puts each row's left edge at the block's left. For
							// example, left 60 and row width 30 give a row center of 75.
							rowX = left + (rowRect.Width / 2f);
						}
						else if (annotation.m_textStyle.m_textAlignmentMultiLine == AlignmentHorizontal.Right)
						{
							rowX = right - (rowRect.Width / 2f);
						}
						else
						{
							rowX = centerX;
						}
						rowPosition = new ElvaRo.RenderingDefinitions.PointFloat(rowX, rowY);
						rowY += rowRect.Height;
						if (!string.IsNullOrWhiteSpace(rowText))
						{
							// Rotation about the origin is skipped when the angle is a multiple of
							// 360.
							if (annotation.m_dAngle % 360d != 0d)
							{
								ElvaRo.WinForms.Charting.Axes.AxisRoundBase.petrn(origin, ref rowPosition, angleRad);
							}
							if ((int)annotation.m_textStyle.m_shadow.m_style != 0)
							{
								ElvaRo.WinForms.Charting.TextShadow shadow = annotation.m_textStyle.m_shadow;
								if (annotation.m_textStyle.m_shadow.m_style == TextShadowStyle.DropShadow)
								{
									ElvaRo.RenderingDefinitions.PointFloat shadowPosition = new ElvaRo.RenderingDefinitions.PointFloat(rowPosition.X + shadow.m_offset.m_iX, rowPosition.Y + shadow.m_offset.m_iY);
									ElvaRo.RenderingDefinitions.RectangleRD shadowRect = new ElvaRo.RenderingDefinitions.RectangleRD(rowRect.X, rowRect.Y, rowRect.Width, rowRect.Height);
									// With layer grouping, text items are queued into nvkzc
									// instead of drawn immediately.
									if (annotation.m_bLayerGrouping)
									{
										global::tcwui shadowItem = new global::tcwui(annotation, null, rowText, shadowPosition, font, annotation.m_textStyle.nvjes, global::tcwsy.ucyji, global::tcwsy.ucyji, annotation.m_dAngle, ref shadowRect);
										shadowItem.fppvz = rowAnchor;
										annotation.nvkzc.Add(shadowItem);
									}
									else
									{
										m_rd.mcriu(rowText, shadowPosition, rowAnchor, font, annotation.m_textStyle.m_shadow.nvjes, annotation.m_dAngle, ref shadowRect);
									}
								}
								else if (annotation.m_textStyle.m_shadow.m_style == TextShadowStyle.HighContrast)
								{
									// HighContrast draws the row eight times, shifted one pixel
									// toward each neighbouring cell, to form an outline.
									int[] offsetsX = 
									{
										1,
										1,
										1,
										0,
										-1,
										-1,
										-1,
										0
									};
									int[] offsetsY = 
									{
										-1,
										0,
										1,
										1,
										1,
										0,
										-1,
										-1
									};
									for (int k = 0; k < 8; k++)
									{
										ElvaRo.RenderingDefinitions.RectangleRD outlineRect = new ElvaRo.RenderingDefinitions.RectangleRD(rowRect.X, rowRect.Y, rowRect.Width, rowRect.Height);
										ElvaRo.RenderingDefinitions.PointFloat outlinePosition = new ElvaRo.RenderingDefinitions.PointFloat(rowPosition.X + offsetsX[k], rowPosition.Y + offsetsY[k]);
										if (annotation.m_bLayerGrouping)
										{
											global::tcwui outlineItem = new global::tcwui(annotation, null, rowText, outlinePosition, font, annotation.m_textStyle.nvjes, global::tcwsy.ucyji, global::tcwsy.ucyji, annotation.m_dAngle, ref outlineRect);
											outlineItem.fppvz = rowAnchor;
											annotation.nvkzc.Add(outlineItem);
										}
										else
										{
											// Directly drawn outlines use the shadow's nvjhe
											// color, while queued outline items carry the text
											// style's nvjes color.
											m_rd.mcriu(rowText, outlinePosition, rowAnchor, font, annotation.m_textStyle.m_shadow.nvjhe, annotation.m_dAngle, ref outlineRect);
										}
									}
								}
							}
						}
					}
					rowY = centerY - textRect.Height / 2f;
				}
				for (int row = 0; row < textSource.m_iRowCount; row++)
				{
					string rowText = textSource.m_sRowStrings[row];
					rowRect.Width = textSource.m_fRowWidths[row];
					if (row == 0)
					{
						rowY += (rowRect.Height / 2f);
					}
					float rowX;
					if (annotation.m_textStyle.m_textAlignmentMultiLine == AlignmentHorizontal.Left)
					{
						rowX = left + (rowRect.Width / 2f);
					}
					else if (annotation.m_textStyle.m_textAlignmentMultiLine == AlignmentHorizontal.Right)
					{
						rowX = right - (rowRect.Width / 2f);
					}
					else
					{
						rowX = centerX;
					}
					rowPosition = new ElvaRo.RenderingDefinitions.PointFloat(rowX, rowY);
					rowY += rowRect.Height;
					if (!string.IsNullOrWhiteSpace(rowText))
					{
						if (annotation.m_dAngle % 360d != 0d)
						{
							ElvaRo.WinForms.Charting.Axes.AxisRoundBase.petrn(origin, ref rowPosition, angleRad);
						}
						if (annotation.m_bLayerGrouping)
						{
							global::tcwui textItem = new global::tcwui(annotation, null, rowText, rowPosition, font, annotation.m_textStyle.nvjes, global::tcwsy.ucyji, global::tcwsy.ucyji, annotation.m_dAngle, ref rowRect);
							textItem.fppvz = rowAnchor;
							annotation.nvkzc.Add(textItem);
						}
						else
						{
							m_rd.mcriu(rowText, rowPosition, rowAnchor, font, annotation.m_textStyle.nvjes, annotation.m_dAngle, ref rowRect);
						}
					}
				}
			}
		}

		private void RenderFillRectangles(System.Collections.Generic.List<ElvaRo.RenderingDefinitions.RectangleRD> rects, System.Collections.Generic.List<ElvaRo.WinForms.Charting.Fill> fills, double angle, float borderWidth, ElvaRo.RenderingDefinitions.ColorRD borderColor, bool batched)
		{
			// rects and fills are parallel lists, so fills needs at least as many entries as
			// rects.
			int count = rects.Count;
			ElvaRo.RenderingDefinitions.RectangleRD viewport = m_rd.mcrjw();
			float left = viewport.Left;
			float top = viewport.Top;
			float right = viewport.Right;
			float bottom = viewport.Bottom;
			for (int index = 0; index < count; index++)
			{
				ElvaRo.RenderingDefinitions.RectangleRD rect = rects[index];
				// Culling applies only to unrotated rectangles, since a rotated one may still
				// reach the viewport. For example, with viewport (0,0,800,600), a rectangle whose
				// Left is 810 is skipped.
				bool outside = (rect.Right < left || right < rect.Left || rect.Bottom < top || bottom < rect.Top) && angle == 0d;
				if (!outside)
				{
					ElvaRo.WinForms.Charting.Fill fill = fills[index];
					ElvaRo.RenderingDefinitions.PointFloat anchor = new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f);
					// The fourth argument is the inverse of the last, so a batched draw passes
					// false, then true.
					qbuej(rect, anchor, fill, !batched, viewport, angle, ElvaRo.WinForms.Charting.BorderType.Inner, borderWidth, borderColor, borderColor, batched);
				}
			}
		}
	}
}
