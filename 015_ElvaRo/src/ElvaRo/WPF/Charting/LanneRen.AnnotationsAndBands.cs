/*
 * Builds the clip masks and draws the text for chart annotations, places and draws band titles,
 * and sends bar series drawing to the routine for the view's orientation. Annotation clipping
 * collects mask rectangles for the graph margins, for the gaps of a sweeping X axis or for the
 * area outside a stacked segment. It turns them into draw data for either the render device m_rd
 * or m_rdGDI. Annotation text and band titles either go straight to a renderer or become
 * BatchTextDrawItem objects, which are queued in a list or handed to the auto label locator when
 * layer grouping or auto placement applies. Band title drawing saves the renderer's clip
 * rectangle, sets its own, draws the text batch and then puts the saved clip back.
 */
namespace ElvaRo.WPF.Charting {
    public sealed partial class LightningChart : System.Windows.Controls.ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, System.IDisposable {
        /// <summary>
        /// Collects the rectangles where the annotation must not draw and returns them as one
        /// rectangle-list draw data in white, or null when none were collected. clipRect and
        /// textClipRect are changed in place only for sweeping X axes and stack segments; in every
        /// other case the caller keeps the values it passed in. passIndex and passCount say which
        /// of the one or two sweeping passes is being drawn.
        /// </summary>
        private global::ElvaRo.RenderingEngine.DrawData CreateAnnotationClipMask(int passIndex, int passCount, ElvaRo.WPF.Charting.Annotations.AnnotationXY annotation, AxisRange segment, bool clipOutsideSegment, ref ElvaRo.RenderingDefinitions.RectangleRD clipRect, ref ElvaRo.RenderingDefinitions.RectangleRD textClipRect, bool useRenderDevice) {
            // The capacity of 10 is above the most one call can add: four margin strips plus two
            // sweep or two segment masks.
            System.Collections.Generic.List<ElvaRo.RenderingDefinitions.RectangleRD> masks = new System.Collections.Generic.List<ElvaRo.RenderingDefinitions.RectangleRD>(10);
            // The four margin strips frame rblup. The left and right strips run the full height
            // from 0 to rbixc, and the top and bottom strips span only rblup's width. Together
            // they cover everything outside rblup within the 0..rbixd by 0..rbixc area.
            if (annotation.m_bLimitInsideGraphMargins) {
                ElvaRo.RenderingDefinitions.RectangleRD leftMargin = new ElvaRo.RenderingDefinitions.RectangleRD(0f, 0f, m_viewXY.rblup.Left, rbixc);
                ElvaRo.RenderingDefinitions.RectangleRD topMargin = new ElvaRo.RenderingDefinitions.RectangleRD(m_viewXY.rblup.Left, 0f, m_viewXY.rblup.Width, m_viewXY.rblup.Top);
                ElvaRo.RenderingDefinitions.RectangleRD rightMargin = new ElvaRo.RenderingDefinitions.RectangleRD(m_viewXY.rblup.Right, 0f, rbixd - m_viewXY.rblup.Right, leftMargin.Height);
                ElvaRo.RenderingDefinitions.RectangleRD bottomMargin = new ElvaRo.RenderingDefinitions.RectangleRD(m_viewXY.rblup.Left, m_viewXY.rblup.Bottom, topMargin.Width, rbixc - m_viewXY.rblup.Bottom);
                masks.AddRange(new ElvaRo.RenderingDefinitions.RectangleRD[]{leftMargin, topMargin, rightMargin, bottomMargin});
            }
            // A sweeping X axis draws its data in a primary range and a secondary range. An
            // annotation with no X axis falls through to the segment branch.
            if (annotation.m_axisX != null && annotation.m_axisX.m_enumScrollMode == XAxisScrollMode.Sweeping) {
                // A single first pass widens the clip to the whole width 0..rbixd and keeps its Y
                // and height; no gap mask is added in this case.
                if (passIndex == 0 && passCount == 1) {
                    clipRect.X = 0f;
                    clipRect.Width = rbixd;
                } else if (annotation.m_bClipWhenXAxisSweeping) {
                    // An empty primary range leaves only the secondary range visible, so the graph
                    // area to its left and right is masked. Example: rblup from 50 to 550 and a
                    // secondary range from 200 to 400 give masks 50..200 and 400..550, both with
                    // rblup's top and height.
                    if (annotation.m_axisX.m_rectPrimaryRange.Width <= 0f) {
                        ElvaRo.RenderingDefinitions.RectangleRD leftPart = new ElvaRo.RenderingDefinitions.RectangleRD(m_viewXY.rblup.Left, m_viewXY.rblup.Top, annotation.m_axisX.m_rectSecondaryRange.Left - m_viewXY.rblup.Left, m_viewXY.rblup.Height);
                        ElvaRo.RenderingDefinitions.RectangleRD rightPart = new ElvaRo.RenderingDefinitions.RectangleRD(annotation.m_axisX.m_rectSecondaryRange.Right, leftPart.Top, m_viewXY.rblup.Right - annotation.m_axisX.m_rectSecondaryRange.Right, leftPart.Height);
                        masks.Add(leftPart);
                        masks.Add(rightPart);
                    } else if (annotation.m_axisX.m_rectSecondaryRange.Width <= 0f) {
                        ElvaRo.RenderingDefinitions.RectangleRD leftPart = new ElvaRo.RenderingDefinitions.RectangleRD(m_viewXY.rblup.Left, m_viewXY.rblup.Top, annotation.m_axisX.m_rectPrimaryRange.Left - m_viewXY.rblup.Left, m_viewXY.rblup.Height);
                        ElvaRo.RenderingDefinitions.RectangleRD rightPart = new ElvaRo.RenderingDefinitions.RectangleRD(annotation.m_axisX.m_rectPrimaryRange.Right, leftPart.Top, m_viewXY.rblup.Right - annotation.m_axisX.m_rectPrimaryRange.Right, leftPart.Height);
                        masks.Add(leftPart);
                        masks.Add(rightPart);
                    } else if (annotation.m_axisX.m_bReversed) {
                        ElvaRo.RenderingDefinitions.RectangleRD gap = new ElvaRo.RenderingDefinitions.RectangleRD(annotation.m_axisX.m_rectPrimaryRange.Right, m_viewXY.rblup.Top, annotation.m_axisX.m_rectSecondaryRange.Left - annotation.m_axisX.m_rectPrimaryRange.Right, m_viewXY.rblup.Height);
                        masks.Add(gap);
                    } else {
                        ElvaRo.RenderingDefinitions.RectangleRD gap = new ElvaRo.RenderingDefinitions.RectangleRD(annotation.m_axisX.m_rectSecondaryRange.Right, m_viewXY.rblup.Top, annotation.m_axisX.m_rectPrimaryRange.Left - annotation.m_axisX.m_rectSecondaryRange.Right, m_viewXY.rblup.Height);
                        masks.Add(gap);
                    }
                }
                // With two passes, each pass replaces the clip rect so that it draws only on its
                // own side of the sweep boundary. The branches set X and width, and Y and height
                // are set after them.
                if (passCount == 2) {
                    bool reversed = annotation.m_axisX.m_bReversed;
                    // Pass 0 on a reversed axis with a non-empty primary range clips to
                    // 0..secondary.Left. On a normal axis with both ranges present it clips from
                    // secondary.Right to rbixd. Example: rbixd 600 and secondary.Right 300 give X
                    // 300 and width 300. The remaining cases get the full 0..rbixd by 0..rbixc
                    // area.
                    if (passIndex == 0) {
                        if (reversed) {
                            if (0f < annotation.m_axisX.m_rectPrimaryRange.Width) {
                                clipRect.X = 0f;
                                clipRect.Width = annotation.m_axisX.m_rectSecondaryRange.Left;
                            } else {
                                clipRect = new ElvaRo.RenderingDefinitions.RectangleRD(0f, 0f, rbixd, rbixc);
                            }
                        } else if (0f < annotation.m_axisX.m_rectPrimaryRange.Width && 0f < annotation.m_axisX.m_rectSecondaryRange.Width) {
                            clipRect.X = annotation.m_axisX.m_rectSecondaryRange.Right;
                            clipRect.Width = rbixd - clipRect.X;
                        } else {
                            clipRect = new ElvaRo.RenderingDefinitions.RectangleRD(0f, 0f, rbixd, rbixc);
                        }
                    } else if (reversed) {
                        clipRect.X = annotation.m_axisX.m_rectSecondaryRange.Left;
                        clipRect.Width = rbixd - clipRect.X;
                    } else {
                        clipRect.X = 0f;
                        clipRect.Width = annotation.m_axisX.m_rectSecondaryRange.Right;
                    }
                    // Every two-pass clip covers the full height, and textClipRect copies it so
                    // that annotation text is cut at the same boundary as the shape.
                    clipRect.Y = 0f;
                    clipRect.Height = rbixc;
                    textClipRect = clipRect;
                }
            } else if (segment != null) {
                if (annotation.m_bLimitInsideGraphMargins) {
                    clipRect = segment.DrawRectangle;
                }
                textClipRect = clipRect;
                // clipOutsideSegment masks the strip to the left of the segment and the area from
                // the segment's right edge rightward, both over the full height rbixc.
                if (clipOutsideSegment) {
                    masks.Add(new ElvaRo.RenderingDefinitions.RectangleRD(0f, 0f, segment.DrawRectangle.X, (float)rbixc));
                    masks.Add(new ElvaRo.RenderingDefinitions.RectangleRD(segment.DrawRectangle.Right, 0f, (float)rbixd, (float)rbixc));
                }
            }
            // The same mask rectangles go either to the render device m_rd or to m_rdGDI, depending
            // on useRenderDevice.
            if (0 < masks.Count) {
                if (useRenderDevice) {
                    return m_rd.MakeRectListDrawData(masks.ToArray(), ElvaRo.RenderingDefinitions.ColorRD.White, ElvaRo.RenderingDefinitions.ColorRD.White, global::ElvaRo.RenderingDefinitions.Direction.None, 0f, ElvaRo.RenderingDefinitions.ColorRD.White);
                }
                return m_rdGDI.MakeRectListDrawData(masks.ToArray(), ElvaRo.RenderingDefinitions.ColorRD.White, ElvaRo.RenderingDefinitions.ColorRD.White, global::ElvaRo.RenderingDefinitions.Direction.None, 0f, ElvaRo.RenderingDefinitions.ColorRD.White);
            }
            // A null result tells the caller that no mask applies.
            return null;
        }
        /// <summary>
        /// Draws the annotation's measured text rows around location. It draws shadows or outlines
        /// first, then the text, and turns each row position about the truncated location by
        /// m_dAngle. anchor sets which point of the text box lands on location: (0.5, 0.5) centres
        /// the box and (0, 0) puts its top-left corner there. Each row is queued into
        /// m_listBatchTexts when m_bLayerGrouping is set, or drawn at once on m_rd otherwise.
        /// </summary>
        private void RenderAnnotationText(ElvaRo.WPF.Charting.Annotations.AnnotationBase annotation, ElvaRo.RenderingDefinitions.PointFloat location, ElvaRo.RenderingDefinitions.PointFloat anchor) {
            global::ElvaRo.RenderingDefinitions.SharedFont font = annotation.m_textStyle.m_font;
            // The location is truncated to whole pixels, and this origin is also the pivot for
            // rotation.
            ElvaRo.RenderingDefinitions.PointFloat origin = new ElvaRo.RenderingDefinitions.PointFloat((int)location.X, (int)location.Y);
            ElvaRo.RenderingDefinitions.PointFloat rowPosition;
            global::ElvaRo.RenderingDefinitions.BatchTextDrawItem textItem;
            ElvaRo.WPF.Charting.Annotations.AnnotationBase target = annotation;
            if (target == null) {
                throw new System.ArgumentException(global::tawgm.rbqwg(79386));
            }
            // The text is measured before m_rectTextMeasured and the row fields are read.
            target.MeasureAnnotation(false);
            ElvaRo.RenderingDefinitions.RectangleRD textRect = annotation.m_rectTextMeasured;
            // This is the offset from location to the text centre. Example: width 80, height 20
            // and anchor (0, 1) give an offset of (40, -10), so the box's left edge sits at
            // location.X and its bottom edge at location.Y.
            ElvaRo.RenderingDefinitions.PointFloat offset = new ElvaRo.RenderingDefinitions.PointFloat(textRect.Width * (0.5f - anchor.X), textRect.Height * (0.5f - anchor.Y));
            float centerX = origin.X + MathRoutines.RoundToInt(offset.X);
            float centerY = origin.Y + MathRoutines.RoundToInt(offset.Y);
            // left and right are the text box's horizontal edges; they are used to align rows of
            // different widths.
            float halfWidth = textRect.Width / 2f;
            float left = centerX - halfWidth;
            float right = centerX + halfWidth;
            // Each row is drawn centred on its own position, and center is the relative anchor
            // passed to the renderer and to batch items.
            ElvaRo.RenderingDefinitions.PointFloat center = new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f);
            float angleRadians = SharpDX.MathUtil.DegreesToRadians((float)annotation.m_dAngle);
            ElvaRo.RenderingDefinitions.RectangleRD rowRect;
            rowRect = default(ElvaRo.RenderingDefinitions.RectangleRD);
            // rowY starts at the top edge of the text box and moves down one row height per row;
            // the first row adds half a height, so the positions are row centres. Example: centre
            // 100, height 60 and three rows of 20 give centres at 80, 100 and 120.
            float rowY = centerY - textRect.Height / 2f;
            if (0 < target.m_iRowCount) {
                rowRect.Height = target.m_fRowHeight;
                // The shadow pass runs before the text pass, so the text is drawn or queued after
                // its shadow.
                if (annotation.m_textStyle.m_shadow.m_style != TextShadowStyle.Off) {
                    for (int row = 0; row < target.m_iRowCount; row++) {
                        string rowText = target.m_sRowStrings[row];
                        rowRect.Width = target.m_fRowWidths[row];
                        if (row == 0) {
                            rowY += rowRect.Height / 2f;
                        }
                        float rowX;
                        // For multi-line alignment, a left-aligned row centres half its width
                        // right of the box's left edge and a right-aligned row half its width left
                        // of the right edge; any other alignment uses the box centre. Example: a
                        // box from 40 to 120 and a row 30 wide give 55 when left-aligned and 105
                        // when right-aligned.
                        if (annotation.m_textStyle.m_textAlignmentMultiLine == AlignmentHorizontal.Left) {
                            rowX = left + rowRect.Width / 2f;
                        } else if (annotation.m_textStyle.m_textAlignmentMultiLine == AlignmentHorizontal.Right) {
                            rowX = right - rowRect.Width / 2f;
                        } else {
                            rowX = centerX;
                        }
                        rowPosition = new ElvaRo.RenderingDefinitions.PointFloat(rowX, rowY);
                        rowY += rowRect.Height;
                        // A blank row still moves rowY down but produces no draw call or item.
                        if (!string.IsNullOrWhiteSpace(rowText)) {
                            // Rotation is skipped for angles that are whole multiples of 360.
                            // Otherwise the row centre is turned about origin, so the rows keep
                            // their layout inside the rotated box.
                            if (annotation.m_dAngle % 360d != 0d) {
                                ElvaRo.WPF.Charting.Axes.AxisRoundBase.RotatePoint(origin, ref rowPosition, (double)angleRadians);
                            }
                            if (annotation.m_textStyle.m_shadow.m_style != TextShadowStyle.Off) {
                                TextShadow shadow = annotation.m_textStyle.m_shadow;
                                if (annotation.m_textStyle.m_shadow.m_style == TextShadowStyle.DropShadow) {
                                    // DropShadow draws the row once in the shadow colour, moved by
                                    // the shadow's X and Y offset.
                                    ElvaRo.RenderingDefinitions.PointFloat shadowPosition = new ElvaRo.RenderingDefinitions.PointFloat(rowPosition.X + shadow.m_offset.m_iX, rowPosition.Y + shadow.m_offset.m_iY);
                                    ElvaRo.RenderingDefinitions.RectangleRD shadowRect = new ElvaRo.RenderingDefinitions.RectangleRD(rowRect.X, rowRect.Y, rowRect.Width, rowRect.Height);
                                    if (annotation.m_bLayerGrouping) {
                                        // The queued shadow item carries the shadow colour, as
                                        // direct drawing does.
                                        textItem = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(annotation, null, rowText, shadowPosition, font, annotation.m_textStyle.m_shadow.m_color, global::ElvaRo.RenderingDefinitions.Alignment.Center, global::ElvaRo.RenderingDefinitions.Alignment.Center, annotation.m_dAngle, ref shadowRect);
                                        textItem.m_pnAnchor = center;
                                        annotation.m_listBatchTexts.Add(textItem);
                                    } else {
                                        m_rd.DrawRotatedString(rowText, shadowPosition, center, font, annotation.m_textStyle.m_shadow.m_color, annotation.m_dAngle, ref shadowRect);
                                    }
                                } else if (annotation.m_textStyle.m_shadow.m_style == TextShadowStyle.HighContrast) {
                                    // HighContrast draws the row eight times in the contrast
                                    // colour, each copy shifted one pixel toward one of the eight
                                    // neighbouring pixels; the two arrays pair up index by index.
                                    // Together the copies form an outline around the glyphs.
                                    int[] offsetsX = new int[]{1, 1, 1, 0, -1, -1, -1, 0};
                                    int[] offsetsY = new int[]{-1, 0, 1, 1, 1, 0, -1, -1};
                                    for (int k = 0; k < 8; k++) {
                                        ElvaRo.RenderingDefinitions.RectangleRD contrastRect = new ElvaRo.RenderingDefinitions.RectangleRD(rowRect.X, rowRect.Y, rowRect.Width, rowRect.Height);
                                        ElvaRo.RenderingDefinitions.PointFloat contrastPosition = new ElvaRo.RenderingDefinitions.PointFloat(rowPosition.X + offsetsX[k], rowPosition.Y + offsetsY[k]);
                                        if (annotation.m_bLayerGrouping) {
                                            // The queued outline items carry the contrast colour,
                                            // as direct drawing does.
                                            textItem = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(annotation, null, rowText, contrastPosition, font, annotation.m_textStyle.m_shadow.m_contrastColor, global::ElvaRo.RenderingDefinitions.Alignment.Center, global::ElvaRo.RenderingDefinitions.Alignment.Center, annotation.m_dAngle, ref contrastRect);
                                            textItem.m_pnAnchor = center;
                                            annotation.m_listBatchTexts.Add(textItem);
                                        } else {
                                            m_rd.DrawRotatedString(rowText, contrastPosition, center, font, annotation.m_textStyle.m_shadow.m_contrastColor, annotation.m_dAngle, ref contrastRect);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // rowY goes back to the box top so that the text pass below lays out its rows
                    // at the same positions as the shadow pass.
                    rowY = centerY - textRect.Height / 2f;
                }
                // The text pass uses the same row layout and rotation as the shadow pass, but
                // draws in the text colour.
                for (int row = 0; row < target.m_iRowCount; row++) {
                    string rowText = target.m_sRowStrings[row];
                    rowRect.Width = target.m_fRowWidths[row];
                    if (row == 0) {
                        rowY += rowRect.Height / 2f;
                    }
                    float rowX;
                    if (annotation.m_textStyle.m_textAlignmentMultiLine == AlignmentHorizontal.Left) {
                        rowX = left + rowRect.Width / 2f;
                    } else if (annotation.m_textStyle.m_textAlignmentMultiLine == AlignmentHorizontal.Right) {
                        rowX = right - rowRect.Width / 2f;
                    } else {
                        rowX = centerX;
                    }
                    rowPosition = new ElvaRo.RenderingDefinitions.PointFloat(rowX, rowY);
                    rowY += rowRect.Height;
                    if (!string.IsNullOrWhiteSpace(rowText)) {
                        if (annotation.m_dAngle % 360d != 0d) {
                            ElvaRo.WPF.Charting.Axes.AxisRoundBase.RotatePoint(origin, ref rowPosition, (double)angleRadians);
                        }
                        if (annotation.m_bLayerGrouping) {
                            textItem = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(annotation, null, rowText, rowPosition, font, annotation.m_textStyle.m_color, global::ElvaRo.RenderingDefinitions.Alignment.Center, global::ElvaRo.RenderingDefinitions.Alignment.Center, annotation.m_dAngle, ref rowRect);
                            textItem.m_pnAnchor = center;
                            annotation.m_listBatchTexts.Add(textItem);
                        } else {
                            m_rd.DrawRotatedString(rowText, rowPosition, center, font, annotation.m_textStyle.m_color, annotation.m_dAngle, ref rowRect);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Fills each rectangle with the fill at the same index in fills, so fills needs at least
        /// as many entries as rects. A rectangle wholly outside the current m_rd clip is skipped,
        /// but only when angle is 0, because a rotated rectangle can still reach into the clip.
        /// layered is passed to FillShape both as is and negated.
        /// </summary>
        private void RenderFillRectangles(System.Collections.Generic.List<ElvaRo.RenderingDefinitions.RectangleRD> rects, System.Collections.Generic.List<Fill> fills, double angle, float borderWidth, ElvaRo.RenderingDefinitions.ColorRD borderColor, bool layered) {
            int count = rects.Count;
            ElvaRo.RenderingDefinitions.RectangleRD clip = m_rd.GetClipRect();
            float clipLeft = clip.Left;
            float clipTop = clip.Top;
            float clipRight = clip.Right;
            float clipBottom = clip.Bottom;
            for (int index = 0; index < count; index++) {
                ElvaRo.RenderingDefinitions.RectangleRD rect = rects[index];
                // The tests are strict, so a rectangle whose edge just touches the clip still
                // counts as inside and is filled.
                bool outside = (rect.Right < clipLeft || clipRight < rect.Left || rect.Bottom < clipTop || clipBottom < rect.Top) && angle == 0d;
                if (!outside) {
                    Fill fill = fills[index];
                    ElvaRo.RenderingDefinitions.PointFloat center = new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f);
                    FillShape(rect, center.ToChartType(), fill, !layered, clip, angle, BorderType.Inner, borderWidth, borderColor, borderColor, layered);
                }
            }
        }
        /// <summary>
        /// Works out where a band's title goes and records its drawn rectangle on the title. It
        /// then either hands the title to the auto label locator or draws its fill, border, shadow
        /// and text. side 0 picks the band's rectangles in the active range, and any other value
        /// the ones out of it; only X-axis bands use them. useRenderDevice picks m_rd or m_rdGDI.
        /// </summary>
        private void RenderBandTitle(ElvaRo.WPF.Charting.SeriesXY.Band band, int side, ElvaRo.RenderingDefinitions.RectangleRD graphRect, ElvaRo.RenderingDefinitions.RectangleRD bandRect, bool useRenderDevice) {
            ElvaRo.WPF.Charting.Titles.SeriesTitle title = band.m_title;
            // Auto placement needs both the title's own flag and the view-wide switch on the auto
            // label locator.
            bool autoPlace = title.m_bAutoPlacement && m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement;
            int x = 0;
            int y = 0;
            Alignment horizAlign = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToAlign(AlignmentHorizontal.Right);
            Alignment vertAlign = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToAlign(AlignmentVertical.Top);
            ElvaRo.RenderingDefinitions.PointFloat position;
            ElvaRo.RenderingDefinitions.RectangleRD bounds = ElvaRo.RenderingDefinitions.RectangleRD.Empty;
            ElvaRo.WPF.Charting.Axes.AxisY axisY = band.m_axisY;
            float segmentTop = 0f;
            float segmentHeight = -1f;
            // borderOffset keeps the title clear of the band's border. It also includes the
            // title's own border width when that border is drawn outside.
            double borderOffset = band.m_dBorderWidth + (title.m_border.m_style == BorderType.Outer ? title.m_border.m_dWidth : 0d);
            global::ElvaRo.RenderingDefinitions.SharedFont font;
            System.Collections.Generic.List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> items;
            global::ElvaRo.RenderingDefinitions.BatchTextDrawItem textItem;
            ElvaRo.RenderingDefinitions.PointFloat textCenter;
            ElvaRo.RenderingDefinitions.RectangleRD titleRect;
            int axisCount;
            // For a band limited to a stack segment, the segment top and height come from the
            // band's Y axis, or from the axis at m_iAssignYAxisIndex when that index is within the
            // list. Without an axis, the area between the view's top and bottom margins is used.
            if (band.m_bLimitYToStackSegment) {
                if (axisY == null) {
                    axisCount = m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes.Count : 0;
                    if (band.m_iAssignYAxisIndex >= 0 && band.m_iAssignYAxisIndex < axisCount) {
                        axisY = m_viewXY.m_listYAxes[band.m_iAssignYAxisIndex];
                    }
                }
                if (axisY != null) {
                    axisY.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
                } else {
                    segmentTop = m_viewXY.m_iMarginTop;
                    segmentHeight = rbixc - segmentTop - m_viewXY.m_iMarginBottom;
                }
            }
            System.Collections.Generic.List<ElvaRo.RenderingDefinitions.RectangleRD> rects;
            int index;
            ElvaRo.RenderingDefinitions.RectangleRD rect;
            // An X-axis band can be split into several rectangles, and the widest one becomes the
            // bounds. On a tie the earlier rectangle is kept, because only a strictly wider one
            // replaces it.
            if (band.m_enumBinding == AxisBinding.XAxis) {
                rects = side == 0 ? band.m_rectsInActiveRange : band.m_rectsOutOfActiveRange;
                for (index = 0; index < rects.Count; index++) {
                    rect = rects[index];
                    if (bounds.Width < rect.Width) {
                        bounds = rect;
                    }
                }
            } else {
                // A Y-axis band uses rbnbm. When the title must stay inside the graph margins,
                // rbnbm is cut to the vertical range rbjey..rbixc-rbjfa, and when the band is
                // limited to a stack segment it is also cut to the segment.
                bounds = band.rbnbm;
                if (band.m_title.m_bLimitInsideGraphMargins) {
                    bounds.Intersect(new ElvaRo.RenderingDefinitions.RectangleRD(0f, (float)rbjey, (float)rbixd, (float)(rbixc - rbjfa - rbjey)));
                }
                if (band.m_bLimitYToStackSegment) {
                    if (segmentHeight == -1f && axisY != null) {
                        axisY.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
                    }
                    bounds.Intersect(new ElvaRo.RenderingDefinitions.RectangleRD(0f, segmentTop, rbixd, segmentHeight));
                }
            }
            // Horizontal alignment is mapped to renderer alignment as Left to Far, Center to
            // Center and Right to Near. For X-axis bands, the left and right positions measure
            // from bandRect, moved inward by borderOffset and held inside graphRect when limited;
            // other bands use bounds. A left-aligned title then moves one pixel inward.
            switch (title.m_enumHorizAlign) {
            case AlignmentHorizontal.Left:
                x = MathRoutines.RoundToInt(bandRect.X);
                if (band.m_enumBinding == AxisBinding.XAxis) {
                    x += (int)borderOffset;
                    if (band.m_title.m_bLimitInsideGraphMargins && x < graphRect.Left) {
                        x = (int)graphRect.Left;
                    }
                }
                x++;
                horizAlign = Alignment.Far;
                break;
            case AlignmentHorizontal.Center:
                x = MathRoutines.RoundToInt(bounds.X + bounds.Width / 2f);
                horizAlign = Alignment.Center;
                break;
            case AlignmentHorizontal.Right:
                // Example: bounds X 100 and width 200 give x 299, the last pixel inside the
                // bounds. X-axis bands then replace this with the bandRect-based position.
                x = MathRoutines.RoundToInt(bounds.X + bounds.Width) - 1;
                if (band.m_enumBinding == AxisBinding.XAxis) {
                    x = (int)(bandRect.Right - borderOffset);
                    if (band.m_title.m_bLimitInsideGraphMargins && graphRect.Right < x) {
                        x = (int)graphRect.Right;
                    }
                }
                horizAlign = Alignment.Near;
                break;
            }
            AlignmentVertical vertAlignment = title.m_enumVertAlign;
            // Vertical alignment is mapped as Top to Far, Center to Center and Bottom to Near. Top
            // and Bottom start from the segment edge moved inward by borderOffset but not past
            // bounds, or from the band's value range for Y-axis bands, or from bounds otherwise.
            // They then step one pixel inward.
            switch (vertAlignment) {
            case AlignmentVertical.Top:
                vertAlign = Alignment.Far;
                int boundsTop = MathRoutines.RoundToInt(bounds.Y);
                if (band.m_bLimitYToStackSegment) {
                    y = MathRoutines.RoundToInt(segmentTop + borderOffset);
                    if (y < boundsTop) {
                        y = boundsTop;
                    }
                } else if (band.m_enumBinding == AxisBinding.YAxis) {
                    // Either value may map higher on screen, so the smaller coordinate is taken as
                    // the top. It is clamped to rbjey..rbixc-rbjfa when the title must stay inside
                    // the margins.
                    int beginY = MathRoutines.RoundToInt(band.m_axisY.ValueToCoordNonDPI(band.m_dValueBegin));
                    int endY = MathRoutines.RoundToInt(band.m_axisY.ValueToCoordNonDPI(band.m_dValueEnd));
                    y = System.Math.Min(beginY, endY);
                    if (band.m_title.m_bLimitInsideGraphMargins) {
                        if (y < rbjey) {
                            y = rbjey;
                        }
                        if (rbixc - rbjfa < y) {
                            y = rbixc - rbjfa;
                        }
                    }
                } else {
                    y = boundsTop;
                }
                y++;
                break;
            case AlignmentVertical.Center:
                vertAlign = Alignment.Center;
                if (band.m_bLimitYToStackSegment) {
                    // The segment centre is truncated, while the bounds centre is rounded.
                    y = (int)(segmentTop + segmentHeight / 2f);
                } else {
                    y = MathRoutines.RoundToInt(bounds.Y + bounds.Height / 2f);
                }
                break;
            case AlignmentVertical.Bottom:
                {
                    vertAlign = Alignment.Near;
                    int boundsBottom = MathRoutines.RoundToInt(bounds.Y + bounds.Height);
                    if (band.m_bLimitYToStackSegment) {
                        y = MathRoutines.RoundToInt(segmentTop + segmentHeight - borderOffset);
                        if (boundsBottom < y) {
                            y = boundsBottom;
                        }
                    } else if (band.m_enumBinding == AxisBinding.YAxis) {
                        // The larger coordinate is the bottom edge, clamped the same way as the
                        // top case.
                        int beginY = MathRoutines.RoundToInt(band.m_axisY.ValueToCoordNonDPI(band.m_dValueBegin));
                        int endY = MathRoutines.RoundToInt(band.m_axisY.ValueToCoordNonDPI(band.m_dValueEnd));
                        y = System.Math.Max(beginY, endY);
                        if (band.m_title.m_bLimitInsideGraphMargins) {
                            if (y < rbjey) {
                                y = rbjey;
                            }
                            if (rbixc - rbjfa < y) {
                                y = rbixc - rbjfa;
                            }
                        }
                    } else {
                        y = boundsBottom;
                    }
                    y--;
                    break;
                }
            }
            // The title's own offset is added after alignment and clamping, so it can move the
            // title past those limits.
            x += title.m_offset.m_iX;
            y += title.m_offset.m_iY;
            position = new ElvaRo.RenderingDefinitions.PointFloat(x, y);
            font = title.m_font;
            // The title text is measured with rbjbe only while the cached m_rectTextMeasured
            // equals Empty, and the result is cached on the title.
            if (title.m_rectTextMeasured == ElvaRo.RenderingDefinitions.RectangleRD.Empty) {
                title.m_rectTextMeasured = rbjbe.Invoke(title.m_strTitleText, font);
            }
            // A title dragged by the user takes its position from GetPropagatedTitlePosition,
            // which can also change both alignments.
            if (title.m_bDraggedByUser) {
                ElvaRo.RenderingDefinitions.PointFloat manualPosition = GetPropagatedTitlePosition(title, ref vertAlign, ref horizAlign).ToRenderingType();
                position.X = manualPosition.X;
                position.Y = manualPosition.Y;
            }
            items = new System.Collections.Generic.List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
            textItem = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(band, title, title.m_strTitleText, position, font, title.m_color, (global::ElvaRo.RenderingDefinitions.Alignment)horizAlign, (global::ElvaRo.RenderingDefinitions.Alignment)vertAlign, title.m_dAngle, ref title.m_rectTextMeasured);
            // A highlighted title under the mouse gets its colour from rbjwa instead of its normal
            // colour.
            if (title == m_viewXY.mibMouseOn.Item && title.m_mouseHighlight != Highlight.None) {
                textItem.m_color = rbjwa(title);
            }
            // titleRect is a box of the measured size centred on the point rbjol returns.
            // m_rectDraw stores it with each component truncated, and m_rectDrawDX gets the same
            // values.
            textCenter = rbjol(textItem, rbjbe);
            titleRect = new ElvaRo.RenderingDefinitions.RectangleRD(textCenter.X - title.m_rectTextMeasured.Width / 2f, textCenter.Y - title.m_rectTextMeasured.Height / 2f, title.m_rectTextMeasured.Width, title.m_rectTextMeasured.Height);
            title.m_rectDraw = new ElvaRo.RenderingDefinitions.RectangleRD((float)(int)titleRect.Location.X, (float)(int)titleRect.Location.Y, (float)(int)titleRect.Size.Width, (float)(int)titleRect.Size.Height);
            title.m_rectDrawDX = title.m_rectDraw;
            // With auto placement, the render-device path only registers the item with the locator
            // and returns, so nothing is drawn here.
            if (autoPlace && !title.m_bDraggedByUser) {
                if (useRenderDevice) {
                    m_viewXY.m_autoLabelLocator.AddItem(new ElvaRo.WPF.Charting.Titles.AutoLabelItem(textItem));
                    return;
                }
            } else {
                // With manual placement, the render-device path removes the title from the
                // locator. Shadow items are added before the text item, and the fill and border
                // are drawn before the text batch.
                if (useRenderDevice) {
                    m_viewXY.m_autoLabelLocator.RemoveTitle(title);
                }
                items.AddRange(title.m_shadow.MakeShadowBatchTextDrawItems(textItem));
                items.Add(textItem);
                if (useRenderDevice) {
                    FillShape(titleRect, new ElvaRo.WPF.Charting.PointFloat(0.5f, 0.5f), title.m_fill, title.m_bLimitInsideGraphMargins, m_viewXY.rblup, title.m_dAngle, title.m_border.m_style, (float)title.m_border.m_dWidth, title.m_border.m_color1, title.m_border.m_color2, false);
                    // The clip is saved, replaced for the text, and restored after the batch. A
                    // title limited to the margins clips to rbluo, narrowed to graphRect's
                    // horizontal span for X-axis bands. An unlimited X-axis title clips to
                    // graphRect's span over the full height, and an unlimited Y-axis title gets an
                    // Empty clip.
                    ElvaRo.RenderingDefinitions.RectangleRD previousClip = m_rd.GetClipRect();
                    if (title.m_bLimitInsideGraphMargins) {
                        ElvaRo.RenderingDefinitions.RectangleRD graphArea = m_viewXY.rbluo;
                        if (band.m_enumBinding == AxisBinding.YAxis) {
                            m_rd.SetClipRect(graphArea);
                        } else {
                            m_rd.SetClipRect(new ElvaRo.RenderingDefinitions.RectangleRD(graphRect.X, graphArea.Y, graphRect.Width, graphArea.Height));
                        }
                    } else if (band.m_enumBinding == AxisBinding.XAxis) {
                        m_rd.SetClipRect(new ElvaRo.RenderingDefinitions.RectangleRD(graphRect.X, 0f, graphRect.Width, rbixc));
                    } else {
                        m_rd.SetClipRect(ElvaRo.RenderingDefinitions.RectangleRD.Empty);
                    }
                    m_rd.DrawRotatedStringBatch(items, false);
                    // The drawn items are also appended to the view's m_listBandTitles.
                    m_viewXY.m_listBandTitles.AddRange(items);
                    m_rd.SetClipRect(previousClip);
                } else {
                    // This path mirrors the one above on m_rdGDI, using RenderBorderedFill for the
                    // fill and border.
                    RenderBorderedFill(titleRect, new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f).ToChartType(), title.m_fill, title.m_bLimitInsideGraphMargins, m_viewXY.rblup, title.m_dAngle, title.m_border.m_style, (float)title.m_border.m_dWidth, title.m_border.m_color1, title.m_border.m_color2);
                    ElvaRo.RenderingDefinitions.RectangleRD previousClip = m_rdGDI.GetClipRect();
                    if (title.m_bLimitInsideGraphMargins) {
                        ElvaRo.RenderingDefinitions.RectangleRD graphArea = m_viewXY.rbluo;
                        if (band.m_enumBinding == AxisBinding.YAxis) {
                            m_rdGDI.SetClipRect(graphArea);
                        } else {
                            m_rdGDI.SetClipRect(new ElvaRo.RenderingDefinitions.RectangleRD(graphRect.X, graphArea.Y, graphRect.Width, graphArea.Height));
                        }
                    } else if (band.m_enumBinding == AxisBinding.XAxis) {
                        m_rdGDI.SetClipRect(new ElvaRo.RenderingDefinitions.RectangleRD(graphRect.X, 0f, graphRect.Width, rbixc));
                    } else {
                        m_rdGDI.SetClipRect(ElvaRo.RenderingDefinitions.RectangleRD.Empty);
                    }
                    m_rdGDI.DrawRotatedStringBatch(items);
                    m_viewXY.m_listBandTitles.AddRange(items);
                    m_rdGDI.SetClipRect(previousClip);
                }
                global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeAllAndClear<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>(items);
            }
        }
        /// <summary>
        /// Comparison for sorting bar groups by Location from smallest to largest; equal locations
        /// compare as 0.
        /// </summary>
        private static int CompareAscending(global::BarGroup first, global::BarGroup second) {
            if (first.Location < second.Location) {
                return -1;
            }
            if (first.Location == second.Location) {
                return 0;
            }
            return 1;
        }
        /// <summary>
        /// This is the reverse order of CompareAscending: the larger Location sorts first, and
        /// equal locations still compare as 0.
        /// </summary>
        private static int CompareDescending(global::BarGroup first, global::BarGroup second) {
            if (first.Location > second.Location) {
                return -1;
            }
            if (first.Location == second.Location) {
                return 0;
            }
            return 1;
        }
        /// <summary>
        /// Does nothing when the view has no bar series. Otherwise the bar orientation picks the
        /// horizontal or the vertical drawing routine, and any other orientation value draws
        /// nothing.
        /// </summary>
        private void RenderBarSeries(ElvaRo.WPF.Charting.Axes.AxisX axisX, ElvaRo.RenderingDefinitions.RectangleRD graphRect, bool render, AxisRange segment = null) {
            if (m_viewXY.m_listBarSeries == null || m_viewXY.m_listBarSeries.Count < 1) {
                return;
            }
            if (m_viewXY.BarViewOptions.m_orientation == BarsOrientation.Horizontal) {
                DrawBarSeriesHorizontal(axisX, graphRect, render, segment);
                return;
            }
            if (m_viewXY.BarViewOptions.m_orientation == BarsOrientation.Vertical) {
                DrawBarSeriesVertical(axisX, graphRect, render, segment);
            }
        }
    }
}
