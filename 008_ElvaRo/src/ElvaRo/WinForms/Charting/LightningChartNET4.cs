/*
 * Part of the chart control that handles clipping, text and title placement for XY annotations,
 * bands and bars. PrepareAnnotationXYClipping works out the bounds, clip bounds and a list of
 * rectangles to exclude for one annotation, and returns them as DrawData. DrawAnnotationText lays
 * out an annotation's rows of text, draws any shadow copies first, and then draws the text itself.
 * DrawBandTitle finds a band's title anchor from its alignment, border, margins and stack segment.
 * It then hands the title to the auto label locator or draws it with its fill, border and shadows.
 * Most methods read the shared m_viewXY state and the control sizes lmtct and lmtcs, and can draw
 * through either the m_rd renderer or lmtlq.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.RenderingEngine;

namespace ElvaRo.WinForms.Charting {
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt {
        /// <summary>
        /// Builds exclusion rectangles for one annotation, and in some cases rewrites the caller's
        /// bounds and clipBounds through ref. It handles three cases in turn: graph margins, a
        /// sweeping X axis on natkp, and a segment when the axis is not sweeping. If no rectangle
        /// is collected it returns null. Otherwise the rectangles become one rect-list DrawData
        /// with every colour set to white. That DrawData comes from m_rd when useRenderer is true,
        /// and from lmtlq.dyclj when it is false.
        /// </summary>
        private DrawData PrepareAnnotationXYClipping(int pass, int stage, AnnotationXY annotation, Lcal segment, bool clipSides, ref RectangleRD bounds, ref RectangleRD clipBounds, bool useRenderer) {
            List<RectangleRD> clipRects = new List<RectangleRD>(WM_ENABLE);

            // When the annotation is kept inside the graph margins, four rectangles cover
            // everything outside m_viewXY.natrc. The left and right strips run the full control
            // height lmtcs. The top and bottom strips span only natrc's width, so the corners are
            // not covered twice.
            if (annotation.m_bLimitInsideGraphMargins) {
                RectangleRD leftRect = new RectangleRD(0f, 0f, this.m_viewXY.natrc.Left, (float)this.lmtcs);
                RectangleRD topRect = new RectangleRD(this.m_viewXY.natrc.Left, 0f, this.m_viewXY.natrc.Width, this.m_viewXY.natrc.Top);
                // The right strip's width is whatever lies between natrc.Right and the control
                // width lmtct. For example, with lmtct 800 and natrc.Right 760 the strip is 40
                // wide.
                RectangleRD rightRect = new RectangleRD(this.m_viewXY.natrc.Right, 0f, (float)this.lmtct - this.m_viewXY.natrc.Right, leftRect.Height);
                RectangleRD bottomRect = new RectangleRD(this.m_viewXY.natrc.Left, this.m_viewXY.natrc.Bottom, topRect.Width, (float)this.lmtcs - this.m_viewXY.natrc.Bottom);

                clipRects.AddRange(new RectangleRD[] {
                    leftRect,
                    topRect,
                    rightRect,
                    bottomRect });
            }

            // Sweeping mode only applies when the annotation is assigned an X axis (natkp
            // non-null) and that axis sweeps. The segment branch below is skipped entirely in this
            // case.
            if (annotation.natkp != null && annotation.natkp.m_enumScrollMode == XAxisScrollMode.Sweeping) {
                // On pass 0, stage 1, the bounds are widened to the full control width, and no
                // sweep gap is clipped on this combination.
                if (pass == 0 && stage == 1) {
                    bounds.X = 0f;
                    bounds.Width = (float)this.lmtct;
                } else if (annotation.m_bClipWhenXAxisSweeping) {
                    // When navbl has no width, only navbm is present, so everything in natrc to
                    // its left and right is excluded. The next branch is the same with the two
                    // rectangles swapped.
                    if (annotation.natkp.navbl.Width <= 0f) {
                        RectangleRD beforeRect = new RectangleRD(this.m_viewXY.natrc.Left, this.m_viewXY.natrc.Top, annotation.natkp.navbm.Left - this.m_viewXY.natrc.Left, this.m_viewXY.natrc.Height);
                        RectangleRD afterRect = new RectangleRD(annotation.natkp.navbm.Right, beforeRect.Top, this.m_viewXY.natrc.Right - annotation.natkp.navbm.Right, beforeRect.Height);
                        clipRects.Add(beforeRect);
                        clipRects.Add(afterRect);
                    } else if (annotation.natkp.navbm.Width <= 0f) {
                        RectangleRD beforeRect2 = new RectangleRD(this.m_viewXY.natrc.Left, this.m_viewXY.natrc.Top, annotation.natkp.navbl.Left - this.m_viewXY.natrc.Left, this.m_viewXY.natrc.Height);
                        RectangleRD afterRect2 = new RectangleRD(annotation.natkp.navbl.Right, beforeRect2.Top, this.m_viewXY.natrc.Right - annotation.natkp.navbl.Right, beforeRect2.Height);
                        clipRects.Add(beforeRect2);
                        clipRects.Add(afterRect2);
                    } else if (annotation.natkp.m_bReversed) {
                        RectangleRD gapRect = new RectangleRD(annotation.natkp.navbl.Right, this.m_viewXY.natrc.Top, annotation.natkp.navbm.Left - annotation.natkp.navbl.Right, this.m_viewXY.natrc.Height);
                        clipRects.Add(gapRect);
                    } else {
                        RectangleRD gapRect2 = new RectangleRD(annotation.natkp.navbm.Right, this.m_viewXY.natrc.Top, annotation.natkp.navbl.Left - annotation.natkp.navbm.Right, this.m_viewXY.natrc.Height);
                        clipRects.Add(gapRect2);
                    }
                }

                // Stage 2 rewrites the horizontal extent of bounds for each pass. Pass 0 uses the
                // area after navbm, or before navbm.Left when reversed. The other passes use the
                // complementary side. Every result is then forced to full height, and clipBounds
                // is set to match.
                if (stage == 2) {
                    bool reversed = annotation.natkp.m_bReversed;
                    if (pass == 0) {
                        if (reversed) {
                            if (0 < annotation.natkp.navbl.Width) {
                                bounds.X = 0f;
                                bounds.Width = annotation.natkp.navbm.Left;
                            } else {
                                // If navbl has no width while reversed, nothing splits the view,
                                // so pass 0 gets the whole control.
                                bounds = new RectangleRD(0f, 0f, (float)this.lmtct, (float)this.lmtcs);
                            }
                        } else if (0 < annotation.natkp.navbl.Width && 0 < annotation.natkp.navbm.Width) {
                            bounds.X = annotation.natkp.navbm.Right;
                            bounds.Width = (float)this.lmtct - bounds.X;
                        } else {
                            bounds = new RectangleRD(0f, 0f, (float)this.lmtct, (float)this.lmtcs);
                        }
                    } else if (reversed) {
                        bounds.X = annotation.natkp.navbm.Left;
                        bounds.Width = (float)this.lmtct - bounds.X;
                    } else {
                        bounds.X = 0f;
                        bounds.Width = annotation.natkp.navbm.Right;
                    }

                    bounds.Y = 0f;
                    bounds.Height = (float)this.lmtcs;
                    clipBounds = bounds;
                }
            } else if (segment != null) {
                if (annotation.m_bLimitInsideGraphMargins) {
                    bounds = segment.oqoit;
                }
                clipBounds = bounds;

                // clipSides adds two full-height rectangles: one from 0 up to the segment's left
                // edge, and one starting at its right edge.
                if (clipSides) {
                    clipRects.Add(new RectangleRD(0f, 0f, segment.oqoit.X, (float)this.lmtcs));
                    clipRects.Add(new RectangleRD(segment.oqoit.Right, 0f, (float)this.lmtct, (float)this.lmtcs));
                }
            }

            if (clipRects.Count > 0) {
                {
                    if (useRenderer) {
                        return this.m_rd.MakeRectListDrawData(clipRects.ToArray(), ColorRD.White, ColorRD.White, ElvaRo.RenderingDefinitions.Direction.None, 0f, ColorRD.White);
                    }

                    return this.lmtlq.dyclj(clipRects.ToArray(), ColorRD.White, ColorRD.White, Direction.None, 0f, ColorRD.White);
                }
            }

            return null;
        }
        private void DrawAnnotationText(AnnotationBase annotation, RenderingDefinitions.PointFloat location, RenderingDefinitions.PointFloat anchor) {
            SharedFont textFormat = annotation.m_textStyle.m_font;

            // The anchor location is truncated to whole pixels. The rotation below also pivots on
            // this truncated point, not on the text centre.
            RenderingDefinitions.PointFloat origin = new RenderingDefinitions.PointFloat((int)location.X, (int)location.Y);
            if (annotation == null) {
                throw new ArgumentException(global::gtbbp.ljpln(87122));
            }
            // pablk(false) is called before natzp is read, so the size used below comes after that
            // call.
            annotation.pablk(false);

            RectangleRD bounds = annotation.natzp;
            // The anchor fraction moves the text centre away from the location. For example, with
            // a 100×40 box and anchor (0, 0) the offset is (50, 20), so the box's top-left corner
            // sits at the location. An anchor of (0.5, 0.5) centres the box on it.
            RenderingDefinitions.PointFloat offset = new RenderingDefinitions.PointFloat((float)bounds.Width * (0.5f - anchor.X), (float)bounds.Height * (0.5f - anchor.Y));
            float centerX = origin.X + MathRoutines.RoundToInt(offset.X);
            float centerY = origin.Y + MathRoutines.RoundToInt(offset.Y);
            float halfWidth = bounds.Width / 2f;
            float left = centerX - halfWidth;
            float right = centerX + halfWidth;
            RenderingDefinitions.PointFloat textOrigin = new RenderingDefinitions.PointFloat(0.5f, 0.5f);
            float angleRad = (float)SharpDX.MathUtil.DegreesToRadians((float)annotation.m_dAngle);
            RectangleRD rect;
            rect = default;
            // Rows stack from the top of the box, and each row point is that row's vertical
            // centre. For example, with centerY 100, a box height of 40 and a row height of 20,
            // rowY starts at 80, becomes 90 for row 0 and 110 for row 1.
            float rowY = centerY - bounds.Height / 2f;
            rect.Height = annotation.m_fRowHeight;
            // Shadows use a separate full pass over the rows before the main text. This way every
            // shadow is queued or drawn ahead of, and so beneath, all rows of the actual text.
            if (annotation.m_textStyle.m_shadow.m_style != 0) {
                for (int i = 0; i < annotation.m_iRowCount; i++) {
                    string text = annotation.m_sRowStrings[i];
                    rect.Width = annotation.m_fRowWidths[i];
                    if (i == 0) {
                        rowY += rect.Height / 2f;
                    }

                    float x;
                    // With Left alignment each row's centre sits half its own width from the box's
                    // left edge, so the rows line up on that edge. Right alignment mirrors this,
                    // and any other value centres each row.
                    if (annotation.m_textStyle.m_textAlignmentMultiLine == AlignmentHorizontal.Left) {
                        x = left + rect.Width / 2f;
                    } else if (annotation.m_textStyle.m_textAlignmentMultiLine == AlignmentHorizontal.Right) {
                        x = right - rect.Width / 2f;
                    } else {
                        x = centerX;
                    }

                    RenderingDefinitions.PointFloat rowPoint = new RenderingDefinitions.PointFloat(x, rowY);
                    rowY += rect.Height;
                    // Blank rows still advance rowY, so they keep their vertical space even though
                    // nothing is drawn for them.
                    if (!string.IsNullOrWhiteSpace(text)) {
                        // A row point is rotated about the truncated origin only for angles that
                        // are not a multiple of 360. The angle is still passed on to the text
                        // draw, so each row is both moved and turned.
                        if (annotation.m_dAngle % 360.0 != 0.0) {
                            AxisRoundBase.RotatePoint(origin, ref rowPoint, angleRad);
                        }

                        if (annotation.m_textStyle.m_shadow.m_style != 0) {
                            TextShadow shadow = annotation.m_textStyle.m_shadow;
                            // A drop shadow is one copy of the row in the shadow colour, moved by
                            // the shadow's integer offset.
                            if (annotation.m_textStyle.m_shadow.m_style == TextShadowStyle.DropShadow) {
                                RenderingDefinitions.PointFloat shadowPoint = new RenderingDefinitions.PointFloat(rowPoint.X + shadow.m_offset.m_iX, rowPoint.Y + shadow.m_offset.m_iY);
                                RectangleRD shadowRect = new RectangleRD(rect.X, rect.Y, rect.Width, rect.Height);
                                // With layer grouping the text is queued in navgu as a
                                // BatchTextDrawItem with a centred anchor, not drawn at once. The
                                // same choice is made for every text copy in this method.
                                if (annotation.m_bLayerGrouping) {
                                    BatchTextDrawItem shadowText = new BatchTextDrawItem(annotation, null, text, shadowPoint, textFormat, annotation.m_textStyle.m_shadow.m_color, ElvaRo.RenderingDefinitions.Alignment.Center, ElvaRo.RenderingDefinitions.Alignment.Center, annotation.m_dAngle, ref shadowRect);
                                    shadowText.m_pnAnchor = textOrigin;
                                    annotation.navgu.Add(shadowText);
                                } else {
                                    m_rd.DrawRotatedString(text, shadowPoint, textOrigin, textFormat, annotation.m_textStyle.m_shadow.m_color, annotation.m_dAngle, ref shadowRect);
                                }
                            } else if (annotation.m_textStyle.m_shadow.m_style == TextShadowStyle.HighContrast) {
                                // High contrast draws eight copies in the contrast colour, one
                                // pixel away in each direction around the row point. Paired by
                                // index, offsetsX and offsetsY give (1,-1), (1,0), (1,1), (0,1),
                                // (-1,1), (-1,0), (-1,-1), (0,-1).
                                int[] offsetsX = new int[8] {
                                    1,
                                    1,
                                    1,
                                    0,
                                    -1,
                                    -1,
                                    -1,
                                    0 };
                                int[] offsetsY = new int[8] {
                                    -1,
                                    0,
                                    1,
                                    1,
                                    1,
                                    0,
                                    -1,
                                    -1 };
                                for (int j = 0; j < 8; j++) {
                                    RectangleRD contrastRect = new RectangleRD(rect.X, rect.Y, rect.Width, rect.Height);
                                    RenderingDefinitions.PointFloat contrastPoint = new RenderingDefinitions.PointFloat(rowPoint.X + offsetsX[j], rowPoint.Y + offsetsY[j]);
                                    if (annotation.m_bLayerGrouping) {
                                        BatchTextDrawItem contrastText = new BatchTextDrawItem(annotation, null, text, contrastPoint, textFormat, annotation.m_textStyle.m_shadow.m_contrastColor, ElvaRo.RenderingDefinitions.Alignment.Center, ElvaRo.RenderingDefinitions.Alignment.Center, annotation.m_dAngle, ref contrastRect);
                                        contrastText.m_pnAnchor = textOrigin;
                                        annotation.navgu.Add(contrastText);
                                    } else {
                                        m_rd.DrawRotatedString(text, contrastPoint, textOrigin, textFormat, annotation.m_textStyle.m_shadow.m_contrastColor, annotation.m_dAngle, ref contrastRect);
                                    }
                                }
                            }
                        }
                    }
                }

                // The shadow pass moved rowY down by every row. It is reset to the box top so the
                // main text lands exactly on the shadow positions.
                rowY = centerY - bounds.Height / 2f;
            }

            // Main text pass. It uses the same row layout and rotation as the shadow pass, in the
            // text colour m_colorRD. rect keeps X and Y at zero from its default value, and only
            // its width and height vary per row.
            for (int k = 0; k < annotation.m_iRowCount; k++) {
                string text2 = annotation.m_sRowStrings[k];
                rect.Width = annotation.m_fRowWidths[k];
                if (k == 0) {
                    rowY += rect.Height / 2f;
                }

                float x2;
                if (annotation.m_textStyle.m_textAlignmentMultiLine == AlignmentHorizontal.Left) {
                    x2 = left + rect.Width / 2f;
                } else if (annotation.m_textStyle.m_textAlignmentMultiLine == AlignmentHorizontal.Right) {
                    x2 = right - rect.Width / 2f;
                } else {
                    x2 = centerX;
                }

                RenderingDefinitions.PointFloat point = new RenderingDefinitions.PointFloat(x2, rowY);
                rowY += rect.Height;
                if (!string.IsNullOrWhiteSpace(text2)) {
                    if (annotation.m_dAngle % 360.0 != 0.0) {
                        AxisRoundBase.RotatePoint(origin, ref point, angleRad);
                    }

                    if (annotation.m_bLayerGrouping) {
                        BatchTextDrawItem rowText = new BatchTextDrawItem(annotation, null, text2, point, textFormat, annotation.m_textStyle.m_colorRD, ElvaRo.RenderingDefinitions.Alignment.Center, ElvaRo.RenderingDefinitions.Alignment.Center, annotation.m_dAngle, ref rect);
                        rowText.m_pnAnchor = textOrigin;
                        annotation.navgu.Add(rowText);
                    } else {
                        m_rd.DrawRotatedString(text2, point, textOrigin, textFormat, annotation.m_textStyle.m_colorRD, annotation.m_dAngle, ref rect);
                    }
                }
            }
        }
        /// <summary>
        /// Draws each rectangle with the fill of the same index, so fills must have at least as
        /// many entries as rects. Rectangles are culled against the renderer's current clip
        /// rectangle.
        /// </summary>
        private void DrawRectListColorFilled(List<RectangleRD> rects, List<Fill> fills, double angle, float borderWidth, ColorRD borderColor, bool bFillRect, BorderType borderType = BorderType.Inner) {
            int count = rects.Count;
            RectangleRD clip = this.m_rd.GetClipRect();
            float left = clip.Left;
            float top = clip.Top;
            float right = clip.Right;
            float bottom = clip.Bottom;
            for (int i = 0; i < count; i++) {
                RectangleRD rect = rects[i];
                // A rectangle is skipped only when it lies wholly outside the clip and the angle
                // is zero. Rotation can bring an outside rectangle into view, so rotated ones are
                // never culled.
                bool outside = rect.Right < left || right < rect.Left || rect.Bottom < top || bottom < rect.Top;
                if (!outside || angle != 0.0) {
                    Fill fill = fills[i];
                    RenderingDefinitions.PointFloat origin = new RenderingDefinitions.PointFloat(0.5f, 0.5f);
                    this.DrawRect(rect, origin, fill, !bFillRect, clip, angle, borderType, borderWidth, borderColor, borderColor, bFillRect, false);
                }
            }
        }
        /// <summary>
        /// Places one band title and records its draw rectangle. If auto placement applies, the
        /// title is handed to the auto label locator. Otherwise its fill, border, shadows and text
        /// are drawn, either with the renderer when bDraw is true or through lmtlq and the GDI
        /// helper when it is false. n selects which of the band's rectangle lists is used for a
        /// Y-axis-bound band.
        /// </summary>
        private void DrawBandTitle(Band band, int n, RectangleRD clipArea, RectangleRD bandArea, bool bDraw) {
            SeriesTitle m_title = band.m_title;
            bool autoPlace = m_title.m_bAutoPlacement && this.m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement;
            int titleX = 0;
            int titleY = 0;
            Alignment horizAlign = ChartExtensions.HorizontalToAlignment(AlignmentHorizontal.Right);
            Alignment vertAlign = ChartExtensions.VerticalToAlignment(AlignmentVertical.Top);
            RectangleRD rect = RectangleRD.Empty;
            AxisY yAxis = band.natkq;
            float segmentTop = 0f;
            float segmentHeight = -1f;
            // The title's inset is the band border width (when a border type is set) plus the
            // title border width (only for an Outer border). For example, a 2 band border and a 3
            // outer title border give 5.
            double borderWidth = ((band.m_borderType != 0) ? band.m_dBorderWidth : 0.0) + (m_title.m_border.m_style == BorderType.Outer ? m_title.m_border.m_dWidth : 0.0);
            int axisCount;
            // The stack segment limits the title vertically. The band's own Y axis is used, or
            // failing that the axis at m_iAssignYAxisIndex when that index is in range. With no
            // axis, the segment falls back to the area between the top and bottom margins. For
            // example, lmtcs 500, top 40 and bottom 60 give top 40 and height 400.
            if (band.m_bLimitYToStackSegment) {
                if (yAxis == null) {
                    axisCount = ((this.m_viewXY.m_listYAxes != null) ? this.m_viewXY.m_listYAxes.Count : 0);
                    if (band.m_iAssignYAxisIndex >= 0 && band.m_iAssignYAxisIndex < axisCount) {
                        yAxis = this.m_viewXY.m_listYAxes[band.m_iAssignYAxisIndex];
                    }
                }

                if (yAxis != null) {
                    yAxis.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
                } else {
                    segmentTop = this.m_viewXY.m_iMarginTop;
                    segmentHeight = (float)this.lmtcs - segmentTop - this.m_viewXY.m_iMarginBottom;
                }
            }

            // For a band bound to the Y axis, the widest rectangle in the selected list is used.
            // Ties keep the earlier one, and an empty list leaves rect Empty.
            if (band.m_enumBinding == AxisBinding.YAxis) {
                var bandRects = n == 0 ? band.natzy : band.natzz;
                for (int index = 0; index < bandRects.Count; index++) {
                    RectangleRD candidate = bandRects[index];
                    if (rect.Width < candidate.Width) {
                        rect = candidate;
                    }
                }
            } else {
                rect = band.m_rectBand;
                // Keeps the band rectangle within the vertical range from lmtkq to lmtcs minus
                // lmtks, across the full width.
                if (band.m_title.m_bLimitInsideGraphMargins) {
                    rect.Intersect(new RectangleRD(0f, (float)this.lmtkq, (float)this.lmtct, (float)((float)(this.lmtcs - this.lmtks) - (float)this.lmtkq)));
                }

                if (band.m_bLimitYToStackSegment) {
                    if (segmentHeight == -1f && yAxis != null) {
                        yAxis.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
                    }

                    rect.Intersect(new RectangleRD(0f, segmentTop, (float)this.lmtct, segmentHeight));
                }
            }

            // The title's horizontal alignment maps to the text alignment as Left to Far, Center
            // to Center and Right to Near. Y-axis bands measure Left and Right from bandArea,
            // inset by borderWidth, and clamp to clipArea when margins are limited.
            switch (m_title.m_enumHorizAlign) {
                case AlignmentHorizontal.Left:
                    titleX = MathRoutines.RoundToInt(bandArea.X);
                    if (band.m_enumBinding == AxisBinding.YAxis) {
                        titleX += (int)borderWidth;
                        if (band.m_title.m_bLimitInsideGraphMargins && titleX < clipArea.Left) {
                            titleX = (int)clipArea.Left;
                        }
                    }
                    // Left alignment adds one pixel after any clamping, and Top and Bottom below
                    // add or subtract one in the same way.
                    titleX++;
                    horizAlign = Alignment.Far;
                    break;
                case AlignmentHorizontal.Center:
                    titleX = MathRoutines.RoundToInt(rect.X + rect.Width / 2f);
                    horizAlign = Alignment.Center;
                    break;
                case AlignmentHorizontal.Right:
                    titleX = MathRoutines.RoundToInt(rect.X + rect.Width) - 1;
                    if (band.m_enumBinding == AxisBinding.YAxis) {
                        // For a Y-axis band this replaces the rect-based value. For example,
                        // bandArea.Right 400 with borderWidth 5 gives 395, pulled back to
                        // clipArea.Right if that is smaller.
                        titleX = (int)(bandArea.Right - borderWidth);
                        if (band.m_title.m_bLimitInsideGraphMargins && clipArea.Right < titleX) {
                            titleX = (int)clipArea.Right;
                        }
                    }
                    horizAlign = Alignment.Near;
                    break;
            }
            switch (m_title.m_enumVertAlign) {
                case AlignmentVertical.Top:
                    vertAlign = Alignment.Far;
                    int rectTop = MathRoutines.RoundToInt(rect.Top);
                    // With a stack segment, the top anchor is the segment top plus the inset, but
                    // never above rect's rounded top. Without one, Y-axis bands are inset from
                    // rect's top and then clamped between lmtkq and lmtcs minus lmtks.
                    if (band.m_bLimitYToStackSegment) {
                        titleY = MathRoutines.RoundToInt(segmentTop + borderWidth);
                        if (titleY < rectTop) {
                            titleY = rectTop;
                        }
                    } else {
                        titleY = rectTop;
                        if (band.m_enumBinding == AxisBinding.YAxis) {
                            titleY += (int)borderWidth;
                            if (band.m_title.m_bLimitInsideGraphMargins) {
                                if (titleY < lmtkq) {
                                    titleY = lmtkq;
                                }

                                if (lmtcs - lmtks < titleY) {
                                    titleY = lmtcs - lmtks;
                                }
                            }
                        }
                    }

                    titleY++;
                    break;
                case AlignmentVertical.Center:
                    vertAlign = Alignment.Center;
                    if (band.m_bLimitYToStackSegment) {
                        // The segment centre is truncated here, while the rect centre below is
                        // rounded, so the two can differ by one pixel.
                        titleY = (int)(segmentTop + segmentHeight / 2f);
                    } else {
                        titleY = MathRoutines.RoundToInt(rect.Y + rect.Height / 2f);
                    }
                    break;
                case AlignmentVertical.Bottom:
                    vertAlign = Alignment.Near;
                    int rectBottom = MathRoutines.RoundToInt(rect.Bottom);
                    // Mirrors the Top case. The segment bottom minus the inset may not fall below
                    // rect's rounded bottom, and Y-axis bands are clamped to the same vertical
                    // range.
                    if (band.m_bLimitYToStackSegment) {
                        titleY = MathRoutines.RoundToInt(segmentTop + segmentHeight - borderWidth);
                        if (rectBottom < titleY) {
                            titleY = rectBottom;
                        }
                    } else {
                        titleY = rectBottom;
                        if (band.m_enumBinding == AxisBinding.YAxis) {
                            titleY -= (int)borderWidth;
                            if (band.m_title.m_bLimitInsideGraphMargins) {
                                if (titleY < lmtkq) {
                                    titleY = lmtkq;
                                }

                                if (lmtcs - lmtks < titleY) {
                                    titleY = lmtcs - lmtks;
                                }
                            }
                        }
                    }
                    titleY--;
                    break;
            }

            // The user offset is applied last, after alignment, clamping and the one-pixel nudges.
            titleX += m_title.m_offset.m_iX;
            titleY += m_title.m_offset.m_iY;
            RenderingDefinitions.PointFloat point = new RenderingDefinitions.PointFloat(titleX, titleY);
            SharedFont textStyle = m_title.m_font;
            // The measured text size is cached in m_rectText and measured with lmtgt only while it
            // is still Empty.
            if (m_title.m_rectText == RectangleRD.Empty) {
                m_title.m_rectText = this.lmtgt(m_title.m_strTitleText, textStyle);
            }

            // A title the user has dragged takes its point from GetDataPositionedTitleLocation.
            // That call may also change both alignments through ref, so the new values are used
            // when the text item is built.
            if (m_title.m_bDraggedByUser) {
                PointFloat manualPoint = this.GetDataPositionedTitleLocation(m_title, ref vertAlign, ref horizAlign);
                point.X = manualPoint.X;
                point.Y = manualPoint.Y;
            }

            List<BatchTextDrawItem> texts = new List<BatchTextDrawItem>();
            BatchTextDrawItem titleText = new BatchTextDrawItem(band, m_title, m_title.m_strTitleText, point, textStyle, m_title.m_color, (ElvaRo.RenderingDefinitions.Alignment)horizAlign, (ElvaRo.RenderingDefinitions.Alignment)vertAlign, m_title.m_dAngle, ref m_title.m_rectText);
            // The highlight colour from ibivs replaces the title colour only when this title is
            // the view's highlighted item and its mouse highlight setting is nonzero.
            if (object.ReferenceEquals(m_title, this.m_viewXY.m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem) && m_title.m_mouseHighlight != 0) {
                titleText.m_color = this.ibivs(m_title);
            }

            // The title box is centred on the point returned by ibimb and sized from m_rectText.
            // The stored draw rectangle truncates each value to whole pixels.
            RenderingDefinitions.PointFloat center = this.ibimb(titleText, this.lmtgt);
            RectangleRD titleRect = new RectangleRD(center.X - m_title.m_rectText.Width / 2f, center.Y - m_title.m_rectText.Height / 2f, m_title.m_rectText.Width, m_title.m_rectText.Height);
            m_title.m_rectDraw = new RectangleRD((float)(int)titleRect.Location.X, (float)(int)titleRect.Location.Y, (float)(int)titleRect.Size.Width, (float)(int)titleRect.Size.Height);
            m_title.m_rectDrawDX = m_title.m_rectDraw;
            // An auto-placed title that the user has not dragged is only registered with the
            // locator when bDraw is true. Nothing is drawn or disposed here in that case.
            if (autoPlace && !m_title.m_bDraggedByUser) {
                if (bDraw) {
                    this.m_viewXY.m_autoLabelLocator.AddSeriesTitle(new Views.ViewXY.SeriesTitleLocation(titleText));
                }
            } else {
                if (bDraw) {
                    this.m_viewXY.m_autoLabelLocator.HandleBorderedFilledTitleRemove(m_title);
                }

                // Shadow items are added before the title text so the batch draws them underneath
                // it.
                BatchTextDrawItem[] shadowTexts = m_title.m_shadow.CreateShadowStackItems(titleText);
                texts.AddRange(shadowTexts);
                texts.Add(titleText);
                if (bDraw) {
                    this.DrawRect(titleRect, new RenderingDefinitions.PointFloat(0.5f, 0.5f), m_title.m_fill, m_title.m_bLimitInsideGraphMargins, this.m_viewXY.natrc, m_title.m_dAngle, m_title.m_border.m_style, (float)m_title.m_border.m_dWidth, m_title.m_border.m_color1, m_title.m_border.m_color2, false, false);
                    // The current clip is saved, replaced for the text batch, and restored
                    // afterwards. The replacement depends on the binding: a limited Y-axis band
                    // clips to natrb, and a limited band on the other binding clips to clipArea's
                    // horizontal span with natrb's vertical span. An unlimited Y-axis band clips
                    // to clipArea's span at full height, and an unlimited band on the other
                    // binding gets RectangleRD.Empty.
                    RectangleRD previousClip = this.m_rd.GetClipRect();
                    if (m_title.m_bLimitInsideGraphMargins) {
                        RectangleRD graphArea = this.m_viewXY.natrb;
                        if (band.m_enumBinding == AxisBinding.YAxis) {
                            this.m_rd.SetClipRect(graphArea);
                        } else {
                            this.m_rd.SetClipRect(new RectangleRD(clipArea.X, graphArea.Y, clipArea.Width, graphArea.Height));
                        }
                    } else if (band.m_enumBinding == AxisBinding.YAxis) {
                        this.m_rd.SetClipRect(new RectangleRD(clipArea.X, 0f, clipArea.Width, (float)this.lmtcs));
                    } else {
                        this.m_rd.SetClipRect(RectangleRD.Empty);
                    }

                    this.m_rd.DrawRotatedStringBatch(texts, false);
                    this.m_viewXY.m_listBandTitles.AddRange(texts);
                    this.m_rd.SetClipRect(previousClip);
                } else {
                    // The path without the renderer mirrors the one above, but through the GDI
                    // helper and lmtlq, with the border style converted by ToBorderKind.
                    this.DrawRectFillRotatedBorderedGDI(titleRect, new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f), m_title.m_fill, m_title.m_bLimitInsideGraphMargins, this.m_viewXY.natrc, m_title.m_dAngle, ChartExtensions.ToBorderKind(m_title.m_border.m_style), (float)m_title.m_border.m_dWidth, m_title.m_border.m_color1, m_title.m_border.m_color2);
                    RectangleRD previousClip2 = this.lmtlq.dyckz();
                    if (m_title.m_bLimitInsideGraphMargins) {
                        RectangleRD graphArea2 = this.m_viewXY.natrb;
                        if (band.m_enumBinding == AxisBinding.YAxis) {
                            this.lmtlq.dycla(graphArea2);
                        } else {
                            this.lmtlq.dycla(new RectangleRD(clipArea.X, graphArea2.Y, clipArea.Width, graphArea2.Height));
                        }
                    } else if (band.m_enumBinding == AxisBinding.YAxis) {
                        this.lmtlq.dycla(new RectangleRD(clipArea.X, 0f, clipArea.Width, (float)this.lmtcs));
                    } else {
                        this.lmtlq.dycla(RectangleRD.Empty);
                    }

                    this.lmtlq.dyckv(texts);
                    this.m_viewXY.m_listBandTitles.AddRange(texts);
                    this.lmtlq.dycla(previousClip2);
                }

                // The text objects are disposed after they are drawn; m_listBandTitles still holds references
                // to them, so they must not be used through it once disposed.
                ExtensionsClass.DisposeAllAndClear(texts);
            }
        }
        /// <summary>
        /// Sorts ascending by Position; CompareBarGroupsByPositionDescending is the same with the order reversed.
        /// </summary>
        private static int CompareBarGroupsByPosition(BarGroup first, BarGroup second) {
            // Returns -1, 0 or 1. Both values are compared directly, so when neither is less than
            // nor equal to the other the result is 1.
            if (first.Position < second.Position) {
                return -1;
            }
            if (first.Position == second.Position) {
                return 0;
            }
            return 1;
        }
        private static int CompareBarGroupsByPositionDescending(BarGroup first, BarGroup second) {
            if (first.Position > second.Position) {
                return -1;
            }
            if (first.Position == second.Position) {
                return 0;
            }
            return 1;
        }
        /// <summary>
        /// Does nothing when the view has no bar series. Otherwise it dispatches on the bar
        /// orientation, passing the axis, area, draw flag and optional segment through unchanged.
        /// Orientations other than Horizontal and Vertical draw nothing.
        /// </summary>
        private void DrawBarSeriesOfAxis(AxisX xAxis, RectangleRD area, bool draw, Lcal segment = null) {
            if (this.m_viewXY.m_listBarSeries == null || this.m_viewXY.m_listBarSeries.Count < 1) {
                return;
            }

            switch (this.m_viewXY.BarViewOptions.m_orientation) {
                // Horizontal orientation goes to DrawBars, and vertical orientation goes to
                // DrawBarSeriesVertical.
                case BarsOrientation.Horizontal:
                    this.DrawBars(xAxis, area, draw, segment);
                    return;
                case BarsOrientation.Vertical:
                    this.DrawBarSeriesVertical(xAxis, area, draw, segment);
                    return;
            }
        }
    }
}
