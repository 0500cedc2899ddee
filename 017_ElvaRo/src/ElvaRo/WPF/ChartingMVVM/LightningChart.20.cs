/*
 * Draws the band rectangles and XY annotations of a chart view. Each band method turns the band's
 * begin and end values into pixel edges along one axis and clamps them. It then builds one
 * rectangle padded by the border width. Optionally it masks that rectangle with the band's clip
 * areas, fills it, and draws or hides the title. Band drawing uses either the direct renderer m_rd
 * or the second path mtuzw. DrawAnnotation takes the cached meshes and positions of view 0 or of
 * the other view. It draws them in a fixed order (shadow, arrow, fill, highlight, border, text,
 * markers) and closes each masked section it opens with mttdk.
 */
namespace ElvaRo.WPF.ChartingMVVM
{
	public sealed partial class LightningChart
		: System.Windows.Controls.ContentControl,
			System.Windows.IWeakEventListener,
			ElvaRo.WPF.ChartingMVVM.Titles.IChartNode,
			ElvaRo.WPF.ChartingMVVM.Titles.IChartNodeInt,
			System.IDisposable
	{
		/// <summary>
		/// Draws one band spanning a Y value range across the plot width. renderDirect chooses
		/// between the m_rd calls and the mtuzw calls. On the direct path the method ends by
		/// setting graphClip on m_rd; otherwise it sets it on mtuzw.
		/// </summary>
		private void DrawHorizontalBand(ChartingMVVM.SeriesXY.Band band, bool renderDirect, ChartingMVVM.Axes.AxisX xAxis, jjkrn segment, double xMin, double xMax, int viewIndex, ElvaRo.RenderingDefinitions.RectangleRD graphClip, jjkut scaleBreakSegment, bool clipBeforeDraw, ChartingMVVM.Axes.AxisY yAxis, ElvaRo.RenderingDefinitions.RectangleRD bandClip)
		{
			float segmentTop;
			float segmentHeight;
			// The segment top and height come from the band's Y axis mtwmw. They are used both for
			// value-to-pixel mapping and for the stack-segment limit below.
			band.mtwmw.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
			float bottom;
			float top;
			// The XOR swaps the mapping when exactly one of two things holds: the axis is
			// reversed, or the band was given with End below Begin. If both hold, they cancel.
			// Example: Begin 10, End 20, axis not reversed takes the else branch, so End (20)
			// gives top.
			if (yAxis.m_bReversed ^ band.m_dValueEnd < band.m_dValueBegin)
			{
				top = yAxis.mucxg(band.m_dValueBegin, segmentTop, segmentHeight);
				bottom = yAxis.mucxg(band.m_dValueEnd, segmentTop, segmentHeight);
			}
			else
			{
				top = yAxis.mucxg(band.m_dValueEnd, segmentTop, segmentHeight);
				bottom = yAxis.mucxg(band.m_dValueBegin, segmentTop, segmentHeight);
			}
			// Clamps the pixel edges to the range around mturb. An inverted span or a negative
			// bottom collapses bottom to 0. A top past mturb becomes a one-pixel band at mturb,
			// and bottom never exceeds mturb + 1.
			if (top < -this.mturb)
			{
				top = -this.mturb;
			}
			if (bottom < top)
			{
				bottom = 0f;
			}
			else if (bottom < 0f)
			{
				bottom = 0f;
			}
			if ((float)this.mturb < top)
			{
				top = (float)this.mturb;
				bottom = top + 1f;
			}
			if ((float)this.mturb < bottom)
			{
				bottom = (float)(this.mturb + 1);
			}
			// With m_bLimitYToStackSegment the edges are clamped into the Y axis segment.
			// Otherwise both edges go through MathRoutines.mtwlg instead.
			if (band.m_bLimitYToStackSegment)
			{
				if (top < segmentTop)
				{
					top = segmentTop;
				}
				if (segmentTop + segmentHeight < bottom)
				{
					bottom = segmentTop + segmentHeight;
				}
			}
			else
			{
				top = (float)MathRoutines.mtwlg((double)top);
				bottom = (float)MathRoutines.mtwlg((double)bottom);
			}
			// The +1 makes the height inclusive of both edge pixels. For example, top 10 and
			// bottom 20 give a height of 11.
			float height = bottom - top + 1f;
			float left = ((viewIndex == 0) ? xAxis.mudcp.Left : xAxis.mudcq.Left);
			float right = ((viewIndex == 0) ? xAxis.mudcp.Right : xAxis.mudcq.Right);
			bool reversed = xAxis.m_bReversed;
			float borderWidth = (float)((int)band.m_dBorderWidth);
			// With a scale-break segment, gap is read from muddg only when the segment index mtwyn
			// is zero or more. band.mtzon carries an x edge from one call to the next. While mtzom
			// is false, the span runs from that stored edge to the mudcy segment edge plus the
			// gap. The outer edge is then stored back: left when the axis is reversed, right
			// otherwise.
			if (scaleBreakSegment != null)
			{
				float gap = 0f;
				bool hasScaleBreaks = xAxis.mudds(viewIndex);
				if (0 <= scaleBreakSegment.mtwyn)
				{
					gap = (float)xAxis.muddg[scaleBreakSegment.mtwyn].m_dGap;
				}
				if (!band.mtzom & hasScaleBreaks)
				{
					if (reversed)
					{
						left = xAxis.mudcy.mtwyo.Left - gap - 0.5f;
						right = band.mtzon;
					}
					else
					{
						left = band.mtzon;
						right = xAxis.mudcy.mtwyo.Right + gap;
					}
				}
				else if (hasScaleBreaks)
				{
					if (reversed)
					{
						left = scaleBreakSegment.mtwyo.Left - gap - 0.5f;
						right = scaleBreakSegment.mtwyo.Right;
					}
					else
					{
						left = scaleBreakSegment.mtwyo.Left;
						right = scaleBreakSegment.mtwyo.Right + gap;
					}
				}
				else if (viewIndex == 0)
				{
					left = xAxis.mudcp.Left;
					right = xAxis.mudcp.Right;
				}
				else
				{
					left = xAxis.mudcq.Left;
					right = xAxis.mudcq.Right;
				}
				if (reversed)
				{
					band.mtzon = (int)left;
				}
				else
				{
					band.mtzon = (int)right;
				}
			}
			// mtzom is cleared after every call, so later calls with scale breaks take the branch
			// that uses the stored mtzon edge.
			band.mtzom = false;
			// The stored band rectangle starts at mturn + 1 and is mturc - mturo - mturn - 2 wide.
			// For example, mturc 800, mturo 10 and mturn 50 give x 51 and width 738.
			band.mtzog = new ElvaRo.RenderingDefinitions.RectangleRD((float)(this.mturn + 1), top, (float)(this.mturc - this.mturo - this.mturn - 2), height);
			if (this.m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement && band.m_title.m_bAutoPlacement)
			{
				band.mtzog.mtsnm(this.m_viewXY.mtxxn);
			}
			// bandRect is extended by borderWidth above and below. Example: top 100, height 11 and
			// border 2 give Y 98 and Height 15. titleRect keeps this vertically padded but
			// horizontally unpadded copy for the title.
			ElvaRo.RenderingDefinitions.RectangleRD bandRect = default(ElvaRo.RenderingDefinitions.RectangleRD);
			bandRect.X = band.mtzog.X;
			bandRect.Y = top - borderWidth;
			bandRect.Width = band.mtzog.Width;
			bandRect.Height = height + borderWidth * 2f;
			ElvaRo.RenderingDefinitions.RectangleRD titleRect = bandRect;
			ElvaRo.RenderingDefinitions.RectangleRD.mtsnm(bandRect, this.m_viewXY.mtxxn);
			// Y and Height are restored from titleRect, and only then is the rectangle widened by
			// the border on both sides.
			bandRect.Y = titleRect.Y;
			bandRect.Height = titleRect.Height;
			bandRect.X -= borderWidth;
			bandRect.Width += borderWidth * 2f;
			System.Collections.Generic.List<ElvaRo.RenderingDefinitions.RectangleRD> rects = new System.Collections.Generic.List<ElvaRo.RenderingDefinitions.RectangleRD>();
			rects.Add(bandRect);
			System.Collections.Generic.List<ElvaRo.WPF.ChartingMVVM.Styles.Fill> fills = new System.Collections.Generic.List<ElvaRo.WPF.ChartingMVVM.Styles.Fill>();
			fills.Add(band.m_fill);
			// With clipBeforeDraw, bandClip is set on mtuzw before the clip-area mask. Without it,
			// the non-direct path sets bandClip after the mask.
			if (clipBeforeDraw)
			{
				this.mtuzw.mttdv(bandClip);
			}
			// A null or empty clip-area list counts as no clip areas, and band.muanm is then reset
			// to null.
			bool hasClipAreas = band.m_aClipAreas != null && 0 < band.m_aClipAreas.Count;
			if (hasClipAreas)
			{
				if (renderDirect)
				{
					// The mask rectangle is a copy of the band rectangle grown so the title stays
					// inside the mask. Example: mask height 10 and title height 12 give extra 14.
					// Y moves up by 14 and Height becomes 10 + 28 + 4 = 42.
					ElvaRo.RenderingDefinitions.RectangleRD[] maskRects = rects.ToArray();
					if (band.m_title != null && band.m_title.m_bVisible && !string.IsNullOrEmpty(band.m_title.m_strTitleText))
					{
						// The title size is measured through mttee only when the cached mtsnr
						// height is below one pixel.
						if (band.m_title.mtsnr.Height < 1f)
						{
							band.m_title.mtsnr = this.m_rd.mttee(band.m_title.m_strTitleText, band.m_title.mtsaa);
						}
						if (maskRects[0].Height < band.m_title.mtsnr.Height * 2f)
						{
							float extra = band.m_title.mtsnr.Height * 2f - maskRects[0].Height;
							maskRects[0].Y -= extra;
							maskRects[0].Height += extra * 2f + 4f;
						}
					}
					// Direct path: the white mesh built from maskRects is applied with mttdg, then
					// the mesh built by mtvoc is applied with mtteq. Both meshes are passed to
					// jjksk.mtsbk after use. The section stays open until the mttdk call near the
					// end of the method.
					this.m_rd.mttdh(this.mtuuc, 0);
					jjksk maskMesh = this.m_rd.mudxp(maskRects, ElvaRo.RenderingDefinitions.ColorRD.White, ElvaRo.RenderingDefinitions.ColorRD.White, jjkmp.mtrbe, 0f, ElvaRo.RenderingDefinitions.ColorRD.White);
					this.m_rd.mttdg(maskMesh);
					jjksk.mtsbk(maskMesh);
					jjksk clipMesh = this.mtvoc(band, xMin, xMax, segmentTop, segmentHeight);
					this.m_rd.mtteq(clipMesh);
					jjksk.mtsbk(clipMesh);
				}
				else
				{
					// Non-direct path: the geometry from mtvvh is applied to mtuzw between mttdh
					// and mttdi, then passed to jjksk.mtsbk.
					jjkqy clipGeometry = this.mtvvh(band, xMin, xMax, segmentTop, segmentHeight);
					this.mtuzw.mttdh();
					this.mtuzw.mttdf(this.mtuzy);
					this.mtuzw.mttdj(clipGeometry);
					this.mtuzw.mttdi();
					jjksk.mtsbk(clipGeometry);
				}
			}
			else
			{
				band.muanm = null;
			}
			if (!renderDirect && !clipBeforeDraw)
			{
				this.mtuzw.mttdv(bandClip);
			}
			// The border width has already been truncated to whole pixels. Only the direct path
			// passes hasClipAreas on to the fill call.
			if (renderDirect)
			{
				this.mtvsm(rects, fills, 0.0, (float)((int)borderWidth), band.mtwny, hasClipAreas);
			}
			else
			{
				this.mtvux(rects, fills, 0, (float)((int)borderWidth), band.mtwny, false);
			}
			// A hidden title is handed to the auto label locator's mtxqz instead of being drawn.
			if (band.m_title.m_bVisible)
			{
				this.mtvsn(band, viewIndex, graphClip, titleRect, renderDirect);
			}
			else
			{
				this.m_viewXY.m_autoLabelLocator.mtxqz(band.m_title);
			}
			// The masked section is closed on the same renderer that opened it.
			if (hasClipAreas)
			{
				if (renderDirect)
				{
					this.m_rd.mttdh(this.mtuuc, 0);
					this.m_rd.mttdk();
				}
				else
				{
					this.mtuzw.mttdh();
					this.mtuzw.mttdk();
				}
			}
			if (renderDirect)
			{
				this.m_rd.mttdv(graphClip);
				return;
			}
			this.mtuzw.mttdv(graphClip);
		}

		/// <summary>
		/// Draws one band spanning an X value range over the full graph height, or over the stack
		/// segment height. Unlike the horizontal version, it records the drawn rectangle in mtzoe
		/// or mtzof and may return before drawing anything. It does not reset the graph clip on
		/// exit.
		/// </summary>
		private void DrawVerticalBand(ChartingMVVM.SeriesXY.Band band, bool renderDirect, ChartingMVVM.Axes.AxisX xAxis, jjkrn segment, double xMin, double xMax, int viewIndex, ElvaRo.RenderingDefinitions.RectangleRD graphClip, jjkut scaleBreakSegment, bool clipBeforeDraw, ElvaRo.RenderingDefinitions.RectangleRD bandClip)
		{
			double m_dStackDataZeroPos = xAxis.mudcu.mtwyb.mtwyk;
			// By default the x range is mtuyw to mturc - mtuyy. A scale-break segment narrows it
			// to that segment. right becomes the smaller of its old value and the segment Right +
			// 0.5, truncated. Example: right 780 and a segment from 200 to 500.3 give right 500,
			// left 200 and width 300.
			int width = this.mtvnn();
			float left = (float)this.mtuyw;
			float right = (float)(this.mturc - this.mtuyy);
			if (scaleBreakSegment != null)
			{
				left = (float)((int)scaleBreakSegment.mtwyo.Left);
				right = (int)((float)right < scaleBreakSegment.mtwyo.Right ? ((float)right) : (scaleBreakSegment.mtwyo.Right + 0.5f));
				width = (int)(right - left);
			}
			float top = this.m_viewXY.mtxxn.Top;
			float height = this.m_viewXY.mtxxn.Height;
			// The vertical extent is the mtxxn rectangle. It is narrowed by mtvyp only when the
			// band is limited to its stack segment, the Y axes layout is not Layered, and at least
			// one Y axis exists.
			if (band.m_bLimitYToStackSegment && this.m_viewXY.AxisLayout.YAxesLayout != YAxesLayout.Layered && this.m_viewXY.YAxes != null && this.m_viewXY.YAxes.Count > 0)
			{
				this.mtvyp(band, ref top, ref height);
			}
			float bandRight;
			float bandLeft;
			// The same XOR swap as in the horizontal band, deciding which value maps to the left
			// edge. All four mapped values share the same xMin, xMax, zero position and pixel
			// range.
			if (xAxis.m_bReversed ^ band.m_dValueEnd < band.m_dValueBegin)
			{
				bandLeft = (float)xAxis.muddv(xMin, xAxis.muctq(xMin), xAxis.muctq(xMax), band.m_dValueEnd, m_dStackDataZeroPos, width, left, right);
				bandRight = (float)xAxis.muddv(xMin, xAxis.muctq(xMin), xAxis.muctq(xMax), band.m_dValueBegin, m_dStackDataZeroPos, width, left, right);
			}
			else
			{
				bandLeft = (float)xAxis.muddv(xMin, xAxis.muctq(xMin), xAxis.muctq(xMax), band.m_dValueBegin, m_dStackDataZeroPos, width, left, right);
				bandRight = (float)xAxis.muddv(xMin, xAxis.muctq(xMin), xAxis.muctq(xMax), band.m_dValueEnd, m_dStackDataZeroPos, width, left, right);
			}
			// The edges are clamped as in the horizontal band, here to -1 and mturc. A left edge
			// past mturc becomes a one-pixel band.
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
			if ((float)this.mturc < bandLeft)
			{
				bandLeft = (float)this.mturc;
				bandRight = bandLeft + 1f;
			}
			if ((float)this.mturc < bandRight)
			{
				bandRight = (float)(this.mturc + 1);
			}
			// A band lying wholly outside the left and right margins only hides its title and
			// returns. No clip or mask state has been changed at that point.
			if (bandRight < (float)this.m_viewXY.m_iMarginLeft || (float)this.mturc - (float)this.m_viewXY.m_iMarginRight < bandLeft)
			{
				this.m_viewXY.m_autoLabelLocator.mtxqz(band.m_title);
				return;
			}
			float borderWidth = (float)band.m_dBorderWidth;
			// The +1 makes the width inclusive, and the border pads each side. For example, left
			// 100, right 120 and border 1 give X 99 and Width 23.
			ElvaRo.RenderingDefinitions.RectangleRD bandRect = new ElvaRo.RenderingDefinitions.RectangleRD(bandLeft - borderWidth, top - borderWidth, bandRight - bandLeft + 1f + borderWidth * 2f, height + borderWidth * 2f);
			// The emptiness test runs after mtsnm with graphClip when auto placement is on. The
			// rectangle is then rebuilt from the unadjusted values, so the drawn band does not use
			// that adjustment.
			if (this.m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement && band.m_title.m_bAutoPlacement)
			{
				bandRect.mtsnm(graphClip);
			}
			if (bandRect.Width <= 0f || bandRect.Height <= 0f)
			{
				this.m_viewXY.m_autoLabelLocator.mtxqz(band.m_title);
				return;
			}
			bandRect = new ElvaRo.RenderingDefinitions.RectangleRD(bandLeft - borderWidth, top - borderWidth, bandRight - bandLeft + 1f + borderWidth * 2f, height + borderWidth * 2f);
			System.Collections.Generic.List<ElvaRo.RenderingDefinitions.RectangleRD> rects = new System.Collections.Generic.List<ElvaRo.RenderingDefinitions.RectangleRD>();
			rects.Add(bandRect);
			System.Collections.Generic.List<ElvaRo.WPF.ChartingMVVM.Styles.Fill> fills = new System.Collections.Generic.List<ElvaRo.WPF.ChartingMVVM.Styles.Fill>();
			fills.Add(band.m_fill);
			if (clipBeforeDraw)
			{
				this.mtuzw.mttdv(bandClip);
			}
			bool hasClipAreas = band.m_aClipAreas != null && 0 < band.m_aClipAreas.Count;
			if (hasClipAreas)
			{
				if (renderDirect)
				{
					// The mask grows sideways, comparing the title height with the mask width.
					// Example: width 10 and title height 12 give extra 14. X moves left by 18 and
					// Width becomes 10 + 28 = 38.
					ElvaRo.RenderingDefinitions.RectangleRD[] maskRects = rects.ToArray();
					if (band.m_title != null && band.m_title.m_bVisible && !string.IsNullOrEmpty(band.m_title.m_strTitleText))
					{
						if (band.m_title.mtsnr.Width < 1f)
						{
							band.m_title.mtsnr = this.m_rd.mttee(band.m_title.m_strTitleText, band.m_title.mtsaa);
						}
						if (maskRects[0].Width < band.m_title.mtsnr.Height * 2f)
						{
							float extra = band.m_title.mtsnr.Height * 2f - maskRects[0].Width;
							maskRects[0].X -= extra + 4f;
							maskRects[0].Width += extra * 2f;
						}
					}
					this.m_rd.mttdh(this.mtuuc, 0);
					jjksk maskMesh = this.m_rd.mudxp(maskRects, ElvaRo.RenderingDefinitions.ColorRD.White, ElvaRo.RenderingDefinitions.ColorRD.White, jjkmp.mtrbe, 0f, ElvaRo.RenderingDefinitions.ColorRD.White);
					this.m_rd.mttdg(maskMesh);
					jjksk.mtsbk(maskMesh);
					// mtvyp narrows top and height here whatever m_bLimitYToStackSegment is. Only
					// the clip mesh or geometry uses these narrowed values; bandRect was built
					// earlier.
					this.mtvyp(band, ref top, ref height);
					jjksk clipMesh = this.mtvoc(band, xMin, xMax, top, height);
					this.m_rd.mtteq(clipMesh);
					jjksk.mtsbk(clipMesh);
				}
				else
				{
					this.mtvyp(band, ref top, ref height);
					jjkqy clipGeometry = this.mtvvh(band, xMin, xMax, top, height);
					this.mtuzw.mttdh();
					this.mtuzw.mttdf(this.mtuzy);
					this.mtuzw.mttdj(clipGeometry);
					this.mtuzw.mttdi();
					jjksk.mtsbk(clipGeometry);
				}
			}
			else
			{
				band.muanm = null;
			}
			if (!renderDirect && !clipBeforeDraw)
			{
				this.mtuzw.mttdv(bandClip);
			}
			if (renderDirect)
			{
				// Unlike the horizontal band, the border width is passed without truncation.
				this.mtvsm(rects, fills, 0.0, (float)band.m_dBorderWidth, band.mtwny, hasClipAreas);
			}
			else
			{
				this.mtvux(rects, fills, 0, (float)band.m_dBorderWidth, band.mtwny, false);
			}
			// titleRect keeps the unclipped rectangle. The copy clipped to graphClip is appended
			// to the list for the current view.
			ElvaRo.RenderingDefinitions.RectangleRD titleRect = bandRect;
			bandRect.mtsnm(graphClip);
			if (viewIndex == 0)
			{
				band.mtzoe.Add(bandRect);
			}
			else
			{
				band.mtzof.Add(bandRect);
			}
			if (band.m_title.m_bVisible)
			{
				this.mtvsn(band, viewIndex, graphClip, titleRect, renderDirect);
			}
			else
			{
				this.m_viewXY.m_autoLabelLocator.mtxqz(band.m_title);
			}
			// Closes the clip-area masked section on the renderer that opened it. On the direct
			// path the method returns here.
			if (hasClipAreas)
			{
				if (renderDirect)
				{
					this.m_rd.mttdh(this.mtuuc, 0);
					this.m_rd.mttdk();
					return;
				}
				this.mtuzw.mttdh();
				this.mtuzw.mttdk();
			}
		}

		/// <summary>
		/// Opens a masked section on m_rd only when a mask exists and reports whether it did.
		/// Annotations limited inside the graph margins use mtuyl as the base mesh, and all others
		/// use mtuym. A caller that receives true must later call mttdk.
		/// </summary>
		private bool BeginAnnotationMask(ChartingMVVM.Annotations.AnnotationXY annotation, jjksk mask)
		{
			if (mask != null)
			{
				this.m_rd.mttdh(this.mtuuc, 0);
				if (annotation.m_bLimitInsideGraphMargins)
				{
					this.m_rd.mttdg(this.mtuyl);
				}
				else
				{
					this.m_rd.mttdg(this.mtuym);
				}
				this.m_rd.mtteq(mask);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Closes the section when either the fill mesh or the mask is non-null. This matches the
		/// two ways the arrow drawing can open one.
		/// </summary>
		private void EndAnnotationMask(jjksk fillMesh, jjksk mask)
		{
			if (fillMesh != null || mask != null)
			{
				this.m_rd.mttdk();
			}
		}

		/// <summary>
		/// Draws one annotation for the given view and optional scale-break segment. It returns
		/// bounds unchanged, or RectangleRD.Empty when the annotation is not drawn.
		/// </summary>
		private ElvaRo.RenderingDefinitions.RectangleRD DrawAnnotation(double xMin, double xMax, int viewIndex, int segmentIndex, ElvaRo.RenderingDefinitions.RectangleRD bounds, ChartingMVVM.Annotations.AnnotationXY annotation, jjkut scaleBreakSegment = null)
		{
			// First prepares the annotation for this view when mudpe reports it is needed. The
			// text style and any missing X or Y axis are also set up by their assigned indexes
			// before any geometry is used.
			if (!annotation.mudpe(this.m_viewXY))
			{
				annotation.muegn(this.m_viewXY);
			}
			if (annotation.m_textStyle != null)
			{
				annotation.m_textStyle.muegn(annotation);
			}
			if (annotation.mtwmv == null)
			{
				annotation.muanv(annotation.m_iAssignXAxisIndex);
			}
			if (annotation.mtwmw == null)
			{
				annotation.muanu(annotation.m_iAssignYAxisIndex);
			}
			// When mudsk rejects this view and segment, the draw data is freed and nothing is
			// drawn.
			if (!annotation.mudsk(viewIndex, segmentIndex, scaleBreakSegment))
			{
				annotation.FreeDrawData(jjkru.mttnq);
				return ElvaRo.RenderingDefinitions.RectangleRD.Empty;
			}
			if (scaleBreakSegment != null)
			{
				// A negative bounds width with a scale break returns Empty for annotations limited
				// inside the margins. Other annotations build a rectangle centred on the anchor
				// point. If it fails mtwkk against the X axis rectangle of view 0 (mudcp) or view
				// 1 (mudcq), the result is also Empty.
				if (bounds.Width < 0f)
				{
					if (annotation.m_bLimitInsideGraphMargins)
					{
						return ElvaRo.RenderingDefinitions.RectangleRD.Empty;
					}
					ElvaRo.RenderingDefinitions.PointFloat anchor = annotation.mueli(scaleBreakSegment.mtsha, scaleBreakSegment.mtshb, 0);
					ElvaRo.RenderingDefinitions.SizeFloat anchorSize = annotation.muelk(scaleBreakSegment.mtsha, scaleBreakSegment.mtshb, 0);
					ElvaRo.RenderingDefinitions.RectangleRD anchorRect = new ElvaRo.RenderingDefinitions.RectangleRD(anchor.X - anchorSize.Width / 2f, anchor.Y - anchorSize.Height / 2f, anchorSize.Width, anchorSize.Height);
					if (annotation.mtwmv != null)
					{
						if (viewIndex == 0 && !MathRoutines.mtwkk(anchorRect, (double)annotation.m_dAngle, annotation.mtwmv.mudcp, 0.0))
						{
							return ElvaRo.RenderingDefinitions.RectangleRD.Empty;
						}
						if (viewIndex == 1 && !MathRoutines.mtwkk(anchorRect, (double)annotation.m_dAngle, annotation.mtwmv.mudcq, 0.0))
						{
							return ElvaRo.RenderingDefinitions.RectangleRD.Empty;
						}
					}
				}
				// Positions are recomputed by mtyqa from the segment itself, or from its mtsha and
				// mtshb range. Without a scale break they are recomputed from xMin and xMax only
				// when the mudmg flag for this view is set.
				if (annotation.m_sizing == AnnotationXYSizing.AxisValuesBoundaries)
				{
					annotation.mtyqa(scaleBreakSegment, viewIndex, false);
				}
				else
				{
					annotation.mtyqa(scaleBreakSegment.mtsha, scaleBreakSegment.mtshb, viewIndex);
				}
			}
			else if (annotation.mudmg[viewIndex])
			{
				annotation.mtyqa(xMin, xMax, viewIndex);
			}
			ChartingMVVM.Axes.AxisX axisX = null;
			bool clipOnBreak = false;
			XAxisScrollMode scrollMode = XAxisScrollMode.None;
			if (annotation.mtwmv != null)
			{
				axisX = annotation.mtwmv;
				scrollMode = axisX.m_enumScrollMode;
				// Clipping on a scale break applies only in view 0, with no X scroll mode, when
				// the axis has breaks for the view and the annotation opts in.
				clipOnBreak = axisX.mudds(viewIndex) && annotation.m_bClipOnScaleBreak && viewIndex == 0 && scrollMode == XAxisScrollMode.None;
			}
			// The default clip covers mturc by mturb. Limited annotations on a non-scrolling or
			// Scrolling axis use the axis rectangle mudcp. In all other cases mtvsk sets both
			// clips by reference and may return a mask, which is disposed at the end.
			ElvaRo.RenderingDefinitions.RectangleRD clipRect = new ElvaRo.RenderingDefinitions.RectangleRD(0f, 0f, (float)this.mturc, (float)this.mturb);
			ElvaRo.RenderingDefinitions.RectangleRD arrowClipRect = clipRect;
			jjksk scaleBreakMask = null;
			if (axisX != null && (scrollMode == XAxisScrollMode.None || scrollMode == XAxisScrollMode.Scrolling) && !clipOnBreak && annotation.m_bLimitInsideGraphMargins)
			{
				clipRect = axisX.mudcp;
				arrowClipRect = clipRect;
			}
			else
			{
				scaleBreakMask = this.mtvsk(viewIndex, segmentIndex, annotation, scaleBreakSegment, clipOnBreak, ref clipRect, ref arrowClipRect, true);
			}
			jjksk shadowMesh = null;
			jjksk arrowMesh = null;
			jjksk arrowStartMesh = null;
			jjksk arrowEndMesh = null;
			jjksk fillMesh = null;
			jjksk borderMesh = null;
			jjksk roundedMask = null;
			jjksk targetMarker = null;
			jjksk resizeMarker = null;
			jjksk[] resizeMarkers = null;
			jjksk rotateMarker = null;
			ElvaRo.RenderingDefinitions.PointFloat center;
			ElvaRo.RenderingDefinitions.SizeFloat size;
			ElvaRo.RenderingDefinitions.PointFloat textPosition;
			ElvaRo.RenderingDefinitions.PointFloat textOffsetPosition;
			// View 0 reads the first set of cached meshes and positions. Any other view index
			// reads the second set.
			if (viewIndex == 0)
			{
				center = annotation.mudnh;
				size = annotation.mudnj;
				textPosition = annotation.mudmw;
				textOffsetPosition = annotation.mudmy;
				shadowMesh = annotation.mudlp;
				arrowMesh = annotation.mudlh;
				arrowStartMesh = annotation.mudlj;
				arrowEndMesh = annotation.mudll;
				fillMesh = annotation.muamf;
				borderMesh = annotation.muamh;
				roundedMask = annotation.mudln;
				targetMarker = annotation.mudlx;
				resizeMarker = annotation.mudlt;
				resizeMarkers = annotation.mudlr;
				rotateMarker = annotation.mudlv;
			}
			else
			{
				center = annotation.mudni;
				size = annotation.mudnk;
				textPosition = annotation.mudmx;
				textOffsetPosition = annotation.mudmz;
				shadowMesh = annotation.mudlq;
				arrowMesh = annotation.mudli;
				arrowStartMesh = annotation.mudlk;
				arrowEndMesh = annotation.mudlm;
				fillMesh = annotation.muamg;
				borderMesh = annotation.muami;
				roundedMask = annotation.mudlo;
				targetMarker = annotation.mudly;
				resizeMarker = annotation.mudlu;
				resizeMarkers = annotation.mudls;
				rotateMarker = annotation.mudlw;
			}
			// The shadow is skipped for the Arrow style. It is the annotation rectangle shifted by
			// the shadow offset and painted with a temporary solid fill. That fill is disposed
			// afterwards, and the mtten call is reset to false.
			if (annotation.m_style != AnnotationStyle.Arrow && annotation.m_shadow.m_bVisible && shadowMesh != null)
			{
				ElvaRo.RenderingDefinitions.RectangleRD shadowRect = new ElvaRo.RenderingDefinitions.RectangleRD(center.X - size.Width / 2f + (float)annotation.m_shadow.m_offset.m_iX, center.Y - size.Height / 2f + (float)annotation.m_shadow.m_offset.m_iY, size.Width, size.Height);
				this.m_rd.mttdv(clipRect);
				this.m_rd.mtten(true);
				this.m_rd.mttdh(this.mtuuc, 0);
				this.m_rd.mttdg(shadowMesh);
				this.m_rd.mtteq(scaleBreakMask);
				ElvaRo.WPF.ChartingMVVM.Styles.Fill shadowFill = new ElvaRo.WPF.ChartingMVVM.Styles.Fill((ElvaRo.WPF.ChartingMVVM.Titles.IChartNode)null);
				shadowFill.mtsnw = annotation.m_shadow.mtsnw;
				shadowFill.m_enumGradientFillType = ElvaRo.WPF.ChartingMVVM.Styles.GradientFill.Solid;
				this.mtvpu(shadowRect, annotation.mudnl, shadowFill, false, ElvaRo.RenderingDefinitions.RectangleRD.Empty, annotation.m_dAngle, ElvaRo.WPF.ChartingMVVM.Styles.BorderType.None, 0f, ElvaRo.RenderingDefinitions.ColorRD.Transparent, ElvaRo.RenderingDefinitions.ColorRD.Transparent, true);
				this.m_rd.mttdk();
				this.m_rd.mtten(false);
				shadowFill.Dispose();
			}
			// The arrow is drawn under arrowClipRect. When mudpl is true and a fill mesh exists,
			// the fill mesh plus any break mask forms the mask. Otherwise only the break mask is
			// applied through BeginAnnotationMask.
			if (arrowMesh != null)
			{
				this.m_rd.mttdv(arrowClipRect);
				bool arrowAntialias = annotation.m_lineStyleArrow.m_enumAntiAliasing != AntiAliasingType.None;
				if (arrowAntialias)
				{
					this.m_rd.mtten(true);
				}
				if (annotation.mudpl() && fillMesh != null)
				{
					this.m_rd.mttdh(this.mtuuc, 0);
					if (annotation.m_bLimitInsideGraphMargins)
					{
						this.m_rd.mttdg(this.mtuyl);
					}
					else
					{
						this.m_rd.mttdg(this.mtuym);
					}
					this.m_rd.mtteq(fillMesh);
					if (scaleBreakMask != null)
					{
						this.m_rd.mtteq(scaleBreakMask);
					}
				}
				else if (scaleBreakMask != null)
				{
					this.BeginAnnotationMask(annotation, scaleBreakMask);
				}
				this.m_rd.mttde(arrowMesh);
				if (arrowStartMesh != null)
				{
					this.m_rd.mttde(arrowStartMesh);
				}
				if (arrowEndMesh != null)
				{
					this.m_rd.mttde(arrowEndMesh);
				}
				this.EndAnnotationMask(fillMesh, scaleBreakMask);
				if (arrowAntialias)
				{
					this.m_rd.mtten(false);
				}
			}
			// clipRect is set again after the arrow, because the arrow may have used a different
			// clip.
			this.m_rd.mttdv(clipRect);
			// The body, border, text and markers are skipped when clipping on a break unless mudsc
			// is set.
			if (!clipOnBreak || annotation.mudsc)
			{
				if (fillMesh != null)
				{
					bool drawBorder = annotation.m_bBorderVisible && annotation.m_style != AnnotationStyle.Arrow;
					if (!drawBorder)
					{
						this.m_rd.mtten(true);
					}
					this.m_rd.mttdh(this.mtuuc, 0);
					this.m_rd.mttdg(fillMesh);
					if (drawBorder && roundedMask != null && (annotation.m_style == AnnotationStyle.RoundedCallout || annotation.m_style == AnnotationStyle.RoundedRectangle || annotation.m_style == AnnotationStyle.RoundedRectangleArrow))
					{
						this.m_rd.mttdg(roundedMask);
					}
					if (!drawBorder)
					{
						this.m_rd.mtten(!drawBorder);
					}
					ElvaRo.WPF.ChartingMVVM.Styles.Fill fill = annotation.m_fill;
					ElvaRo.WPF.ChartingMVVM.Styles.RectFillStyle fillStyle = fill.m_enumStyle;
					// Bitmap fills get linear min and mag filtering on sampler 0 before the fill
					// call.
					if (fillStyle != ElvaRo.WPF.ChartingMVVM.Styles.RectFillStyle.None && annotation.mudpl())
					{
						if (fillStyle == ElvaRo.WPF.ChartingMVVM.Styles.RectFillStyle.Bitmap)
						{
							this.m_rd.mudvb(0, ElvaRo.RenderingDefinitions.SamplerState.MinFilter, ElvaRo.RenderingDefinitions.TextureFilter.Linear);
							this.m_rd.mudvb(0, ElvaRo.RenderingDefinitions.SamplerState.MagFilter, ElvaRo.RenderingDefinitions.TextureFilter.Linear);
						}
						ElvaRo.RenderingDefinitions.RectangleRD fillRect = new ElvaRo.RenderingDefinitions.RectangleRD(center.X - size.Width / 2f, center.Y - size.Height / 2f, size.Width, size.Height);
						// A centred bitmap fill is painted as ColorOnly by mtvpu, then the bitmap
						// is drawn separately with mtteh into its rectangle truncated to whole
						// pixels. The texture handle is created only while mtqro is negative. The
						// original style is put back on the shared fill in both branches.
						bool centeredBitmap = fillStyle == ElvaRo.WPF.ChartingMVVM.Styles.RectFillStyle.Bitmap && fill.m_bitmapFill != null && fill.m_bitmapFill.m_enumLayout == ElvaRo.WPF.ChartingMVVM.Styles.BitmapFillLayout.Center;
						if (centeredBitmap)
						{
							fill.m_enumStyle = ElvaRo.WPF.ChartingMVVM.Styles.RectFillStyle.ColorOnly;
						}
						this.m_rd.mtteq(scaleBreakMask);
						this.mtvpu(fillRect, annotation.mudnl, fill, true, clipRect, (double)annotation.m_dAngle, ElvaRo.WPF.ChartingMVVM.Styles.BorderType.None, 0f, ElvaRo.RenderingDefinitions.ColorRD.Transparent, ElvaRo.RenderingDefinitions.ColorRD.Transparent, true);
						if (centeredBitmap)
						{
							ElvaRo.RenderingDefinitions.RectangleRD bitmapRect;
							if (viewIndex == 0)
							{
								bitmapRect = annotation.mudnq;
							}
							else
							{
								bitmapRect = annotation.mudnr;
							}
							ElvaRo.RenderingDefinitions.RectangleRD bitmapTarget = new ElvaRo.RenderingDefinitions.RectangleRD((float)((int)bitmapRect.Left), (float)((int)bitmapRect.Top), (float)((int)bitmapRect.Width), (float)((int)bitmapRect.Height));
							if (fill.m_bitmapFill.mtqro < 0)
							{
								fill.m_bitmapFill.mtqro = this.m_rd.mtqig(fill.m_bitmapFill.mtubm, fill.m_bitmapFill.m_iImageAlpha);
							}
							this.mtutr = this.m_rd.mtteh(bitmapTarget, bitmapRect, fill.m_bitmapFill.mtqro, (jjkmz)fill.m_bitmapFill.m_enumLayout, fill.m_bitmapFill.mtubj, fill.m_bitmapFill.mtubk, fill.m_bitmapFill.mtubi, (double)annotation.m_dAngle, 0f);
						}
						fill.m_enumStyle = fillStyle;
						// The highlight overlay is the fill rectangle painted again in the
						// highlight colour at alpha 100. Blink uses mtuqh and advances the mtuqz
						// counter on each draw. Simple uses the fixed default colour.
						if ((annotation.mtwlw != jjkmx.mtrfx && annotation.mtwlz || annotation.mtupt) && (annotation.m_mouseHighlight == Highlight.Blink || annotation.m_mouseHighlight == Highlight.Simple))
						{
							ElvaRo.RenderingDefinitions.ColorRD highlightColor = jjkrh.mttis(DefaultColors.mtujj);
							if (annotation.m_mouseHighlight == Highlight.Blink)
							{
								highlightColor = this.mtuqh;
								this.mtuqz++;
							}
							else if (annotation.m_mouseHighlight == Highlight.Simple)
							{
								highlightColor = jjkrh.mttis(DefaultColors.mtujj);
							}
							ElvaRo.WPF.ChartingMVVM.Styles.Fill highlightFill = new ElvaRo.WPF.ChartingMVVM.Styles.Fill((ElvaRo.WPF.ChartingMVVM.Titles.IChartNode)null);
							highlightFill.mtsnw = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(100, highlightColor);
							highlightFill.m_enumStyle = ElvaRo.WPF.ChartingMVVM.Styles.RectFillStyle.ColorOnly;
							highlightFill.m_enumGradientFillType = ElvaRo.WPF.ChartingMVVM.Styles.GradientFill.Solid;
							this.mtvpu(fillRect, annotation.mudnl, highlightFill, true, clipRect, (double)annotation.m_dAngle, ElvaRo.WPF.ChartingMVVM.Styles.BorderType.None, 0f, ElvaRo.RenderingDefinitions.ColorRD.Transparent, ElvaRo.RenderingDefinitions.ColorRD.Transparent, true);
							highlightFill.Dispose();
						}
					}
					else
					{
						fill.m_enumStyle = fillStyle;
					}
					// Closes the fill section opened by the mttdh call above.
					this.m_rd.mttdk();
				}
				// The border mesh is drawn by mtvfb with antialiasing taken from the border line
				// style, and antialiasing is turned off again afterwards.
				if (annotation.m_bBorderVisible && annotation.m_style != AnnotationStyle.Arrow && borderMesh != null)
				{
					bool borderAntialias = annotation.m_lineStyleBorder.m_enumAntiAliasing != AntiAliasingType.None;
					this.m_rd.mtten(borderAntialias);
					this.mtvfb(viewIndex, annotation, borderMesh, scaleBreakMask);
					if (borderAntialias)
					{
						this.m_rd.mtten(false);
					}
				}
				if (!clipOnBreak || annotation.mudsc)
				{
					if (annotation.m_textStyle.m_bVisible)
					{
						// The text is drawn under the break mask when one exists, and that mask is
						// closed right after.
						bool textMasked = this.BeginAnnotationMask(annotation, scaleBreakMask);
						this.mtvsl(annotation, textPosition, textOffsetPosition);
						if (textMasked)
						{
							this.m_rd.mttdk();
						}
					}
				}
				// Markers are drawn when mtwlz is set or any marker kind is requested. The clip is
				// set again before the resize markers because the target marker call may change
				// it. Each marker call passes 50.0.
				if (annotation.mtwlz || annotation.mudml != ChartingMVVM.Annotations.AnnotationXY.Markers.None)
				{
					this.m_rd.mtten(true);
					bool markersMasked = this.BeginAnnotationMask(annotation, scaleBreakMask);
					this.m_rd.mttdv(clipRect);
					if (targetMarker != null)
					{
						this.mtvfd(annotation, ref targetMarker, 50.0);
					}
					this.m_rd.mttdv(clipRect);
					this.mtvfc(annotation, ref resizeMarker, resizeMarkers, 50.0);
					if (rotateMarker != null)
					{
						this.mtvfe(annotation, ref rotateMarker, 50.0);
					}
					if (markersMasked)
					{
						this.m_rd.mttdk();
					}
					this.m_rd.mtten(false);
				}
			}
			// Limited annotations leave the renderer clip at Empty. The break mask from mtvsk is
			// disposed here, after its last use.
			if (annotation.m_bLimitInsideGraphMargins)
			{
				this.m_rd.mttdv(ElvaRo.RenderingDefinitions.RectangleRD.Empty);
			}
			if (scaleBreakMask != null)
			{
				scaleBreakMask.Dispose();
			}
			return bounds;
		}
	}
}
