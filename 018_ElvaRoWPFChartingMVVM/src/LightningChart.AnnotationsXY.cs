/*
 * Renders XY chart annotations for one side and pass: DrawAnnotationXY refreshes the annotation's
 * owners, axes and draw data, works out a clip rectangle and an optional exclusion region, and
 * then paints the layers in a fixed order: shadow, arrow line, background fill with highlight,
 * border, text and drag handles. CreateAnnotationClipRegion supplies that region and may narrow
 * the clip rectangles, which are passed by reference, for sweeping X axes and for pasting.
 * DrawAnnotationText lays out the measured text rows and either draws them at once or queues them
 * on the annotation for later batch drawing. The renderer's clip rectangle, stencil and anti-alias
 * switches are shared state, so each layer sets them up and resets them before the next layer
 * runs. DrawRectangleFills paints a list of rectangles against whatever clip rectangle is active
 * when it is called.
 */
using System;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.Common.InternalExtensions;

namespace ElvaRo.WPF.ChartingMVVM
{
    public sealed partial class LightningChart : System.Windows.Controls.ContentControl, System.Windows.IWeakEventListener {

        /// <summary>
        /// Returns RectangleRD.Empty when the annotation is skipped for this side and pass, or when
        /// pasting finds it outside the pasted area; otherwise it returns rectResult unchanged.
        /// iSideIndex 0 or 1 selects which of the annotation's two sets of render fields (the ...0
        /// or ...1 fields) is read, so every side-dependent value below must come from the same
        /// set.
        /// </summary>
        private RectangleRD DrawAnnotationXY(double dXValue, double dYValue, int iSideIndex, int iPassIndex, RectangleRD rectResult, AnnotationXY annotation, tasqq pasting = null) {
            // Owners are re-linked before any axis or style data is read, so the steps below see
            // an annotation attached to the current view.
            if (!annotation.OwnerAndChartValid(m_viewXY)) {
                annotation.SetSubNodeOwners(m_viewXY);
            }

            if (annotation.m_textStyle != null) {
                annotation.m_textStyle.SetSubNodeOwners(annotation);
            }

            // An axis that is not yet resolved is looked up from the stored assignment index
            // before any clip math needs m_axisX or m_axisY.
            if (annotation.m_axisX == null) {
                annotation.ancwu(annotation.m_iAssignXAxisIndex);
            }

            if (annotation.m_axisY == null) {
                annotation.ancwt(annotation.m_iAssignYAxisIndex);
            }

            // anfxm decides, from the side, the pass and the pasting argument, whether anything is
            // drawn. No rendering state has been changed yet, so an early return here leaves
            // nothing to undo.
            if (!annotation.anfxm(iSideIndex, iPassIndex, pasting)) {
                return RectangleRD.Empty;
            }

            // Pasting: skip annotations that fall outside the pasted area.
            if (pasting != null) {
                // A negative width in rectResult switches on an overlap test: the annotation's
                // screen box is centred on its location coordinate and checked against axis
                // rectangle mudcp on side 0 or mudcq on side 1. For example, a location of
                // (200,100) with size 80x40 gives the box (160,80,80,40).
                if (rectResult.Width < 0f) {
                    // With margin limiting on, the annotation is dropped at once in this mode and
                    // no overlap test is run.
                    if (annotation.m_bLimitInsideGraphMargins) {
                        return RectangleRD.Empty;
                    }
                    PointFloat ptPasted = annotation.GetLocationCoordinate(pasting.Minimum, pasting.Maximum, 0);
                    SizeFloat sizePasted = annotation.GetSizeInScreenCoordinates(pasting.Minimum, pasting.Maximum, 0);
                    RectangleRD rectPasted = new RectangleRD(ptPasted.X - sizePasted.Width / 2f, ptPasted.Y - sizePasted.Height / 2f, sizePasted.Width, sizePasted.Height);
                    if (annotation.m_axisX != null) {
                        if (iSideIndex == 0 && !MathRoutines.RectangleIntersect(rectPasted, annotation.m_dAngle, annotation.m_axisX.mudcp, 0d)) {
                            return RectangleRD.Empty;
                        }
                        if (iSideIndex == 1 && !MathRoutines.RectangleIntersect(rectPasted, annotation.m_dAngle, annotation.m_axisX.mudcq, 0d)) {
                            return RectangleRD.Empty;
                        }
                    }
                }
                // During pasting the draw data is always rebuilt against the pasting range. The
                // AxisValuesBoundaries sizing uses the pasting object itself; the other sizings
                // use only its Minimum and Maximum.
                if (annotation.m_sizing == AnnotationXYSizing.AxisValuesBoundaries) {
                    annotation.RebuildDrawData(pasting, iSideIndex, false);
                } else {
                    annotation.RebuildDrawData(pasting.Minimum, pasting.Maximum, iSideIndex);
                }
            } else if (annotation.m_aIsDrawDataDirty[iSideIndex]) {
                // Outside pasting, draw data is rebuilt only when the dirty flag for this side is
                // set.
                annotation.RebuildDrawData(dXValue, dYValue, iSideIndex);
            }

            AxisX axisX = null;
            bool bClipRegion = false;
            XAxisScrollMode enumScrollMode = XAxisScrollMode.None;
            if (annotation.m_axisX != null) {
                axisX = annotation.m_axisX;
                enumScrollMode = axisX.m_enumScrollMode;
                // Scale-break clipping needs all four conditions: mudds returns true for this
                // side, m_bClipOnScaleBreak is on, the side is 0 and the axis does not scroll. On
                // side 1, or in Sweeping or Scrolling mode, it stays false.
                bClipRegion = axisX.mudds(iSideIndex) && annotation.m_bClipOnScaleBreak && (iSideIndex == 0) && enumScrollMode == XAxisScrollMode.None;
            }

            // Rectangle region with chart client area width and height.
            RectangleRD areaXGraphMargins = new RectangleRD(0f, 0f, m_iClientSizeW, m_iClientSizeH);
            RectangleRD areaGraphMargin = areaXGraphMargins;
            global::ElvaRo.RenderingEngine.DrawData rgnBase = null;

            // Fast path: with a None or Scrolling axis, no scale-break clip and margin limiting
            // on, clipping to the axis rectangle mudcp is enough and no region is built. Every
            // other case asks CreateAnnotationClipRegion, which may also narrow the two clip
            // rectangles and may still return null.
            if (axisX != null && (enumScrollMode == XAxisScrollMode.None || enumScrollMode == XAxisScrollMode.Scrolling) && !bClipRegion && annotation.m_bLimitInsideGraphMargins) {
                areaXGraphMargins = axisX.mudcp;
                areaGraphMargin = areaXGraphMargins;
            } else {
                rgnBase = CreateAnnotationClipRegion(iSideIndex, iPassIndex, annotation, pasting, bClipRegion, ref areaXGraphMargins, ref areaGraphMargin, true);
            }

            global::ElvaRo.RenderingEngine.DrawData rgnShadow = null;
            global::ElvaRo.RenderingEngine.DrawData rgnLine = null;
            global::ElvaRo.RenderingEngine.DrawData rgnArea_OLD = null;
            global::ElvaRo.RenderingEngine.DrawData rgnLineBorder = null;
            global::ElvaRo.RenderingEngine.DrawData rgnBorder_OLD = null;
            global::ElvaRo.RenderingEngine.DrawData rgnLineMouseHighlight = null;
            global::ElvaRo.RenderingEngine.DrawData rgnMouseHighlight = null;
            global::ElvaRo.RenderingEngine.DrawData rgnArea = null;
            global::ElvaRo.RenderingEngine.DrawData rgnBorder = null;

            global::ElvaRo.RenderingEngine.DrawData[] auxiliaryLineArrows = null;
            global::ElvaRo.RenderingEngine.DrawData auxiliaryCricleMarker = null;

            PointFloat pointPosition;
            SizeFloat sizeRectText;
            PointFloat coordinateText, coordinateTextAlignment;
            // These locals take the side's stored render data. Some local names do not match the
            // fields they hold (rgnBorder_OLD holds the fill stencil, rgnLineMouseHighlight holds
            // the border), so the field names are the guide to what each one draws.
            if (iSideIndex == 0) {
                pointPosition = annotation.m_pnRenderLocationCoord0;
                sizeRectText = annotation.m_renderFillSize0;
                coordinateText = annotation.m_pnTextLocation0;
                coordinateTextAlignment = annotation.m_pnTextAnchor0;
                rgnShadow = annotation.m_ddShadowFillStencil0;
                rgnLine = annotation.m_ddArrowLineDrawData0;
                rgnArea_OLD = annotation.m_ddArrowBeginTip0;
                rgnLineBorder = annotation.m_ddArrowEndTip0;
                rgnBorder_OLD = annotation.m_ddFillStencil0;
                rgnLineMouseHighlight = annotation.m_ddBorder0;
                rgnMouseHighlight = annotation.m_ddBorderFill0;
                rgnArea = annotation.m_ddSelectedStateTargetNib0;
                rgnBorder = annotation.m_ddSelectedStateRotationNib0;
                auxiliaryLineArrows = annotation.m_aSelectedStateResizeNibsDD0;
                auxiliaryCricleMarker = annotation.m_ddSelectedStateAnchorNib0;
            } else {
                pointPosition = annotation.m_pnRenderLocationCoord1;
                sizeRectText = annotation.m_renderFillSize1;
                coordinateText = annotation.m_pnTextLocation1;
                coordinateTextAlignment = annotation.m_pnTextAnchor1;
                rgnShadow = annotation.m_ddShadowFillStencil1;
                rgnLine = annotation.m_ddArrowLineDrawData1;
                rgnArea_OLD = annotation.m_ddArrowBeginTip1;
                rgnLineBorder = annotation.m_ddArrowEndTip1;
                rgnBorder_OLD = annotation.m_ddFillStencil1;
                rgnLineMouseHighlight = annotation.m_ddBorder1;
                rgnMouseHighlight = annotation.m_ddBorderFill1;
                rgnArea = annotation.m_ddSelectedStateTargetNib1;
                rgnBorder = annotation.m_ddSelectedStateRotationNib1;
                auxiliaryLineArrows = annotation.m_aSelectedStateResizeNibsDD1;
                auxiliaryCricleMarker = annotation.m_ddSelectedStateAnchorNib1;
            }

            // Draw: shadow.
            if (annotation.m_style != AnnotationStyle.Arrow && annotation.m_shadow.m_bVisible) { // Shadow isn't shown for arrows
                // The shadow is a solid rectangle moved by the shadow offset. It is masked by the
                // fill stencil, and the clip region rgnBase is cleared out of that stencil so the
                // shadow follows the same exclusions as the annotation.
                if (rgnShadow != null) {
                    RectangleRD rectangle = new RectangleRD(pointPosition.X - sizeRectText.Width / 2 + annotation.m_shadow.m_offset.m_iX, pointPosition.Y - sizeRectText.Height / 2 + annotation.m_shadow.m_offset.m_iY, sizeRectText.Width, sizeRectText.Height);
                    m_rd.SetClipRect(areaXGraphMargins);
                    m_rd.EnableAntiAlias(true);
                    m_rd.ClearStencil(m_colorStencilClear, 0);
                    m_rd.DrawDataAsStencil(rgnShadow);
                    m_rd.ClearDataFromStencil(rgnBase);

                    // A temporary Fill carries the shadow colour and is disposed once painted, so
                    // the annotation's own fill is never changed for the shadow.
                    Fill aFillGeneratedForShadow = new Fill(null);
                    aFillGeneratedForShadow.m_color = annotation.m_shadow.m_color;
                    aFillGeneratedForShadow.m_enumGradientFillType = GradientFill.Solid;

                    this.m_PaintRectangle(rectangle, annotation.m_pnRenderFillAnchor, aFillGeneratedForShadow, false, RectangleRD.Empty, annotation.m_dAngle, BorderType.None, 0f, ColorRD.Transparent, ColorRD.Transparent, true);
                    // The stencil and anti-aliasing are switched off again so the line pass that
                    // follows starts from a known state.
                    m_rd.DisableStencil();
                    m_rd.EnableAntiAlias(false);
                    aFillGeneratedForShadow.Dispose();
                }
            }

            // Draw: line, auxiliary lines, arrows.
            if (rgnLine != null) {
                // The line pass clips to areaGraphMargin. For pass 2 of a sweeping axis or for
                // pasting, this can differ from the rectangle used for the other layers.
                m_rd.SetClipRect(areaGraphMargin);
                bool bUseAntiAliasing = (annotation.m_lineStyleArrow.m_enumAntiAliasing != LineAntialias.None);
                if (bUseAntiAliasing) {
                    m_rd.EnableAntiAlias(true);
                }

                // For filled styles the stencil is first filled with either the chart client area
                // or the whole area, and then the fill shape and any clip region are cut out of
                // it. The arrow line is therefore not drawn under the box or in excluded zones.
                // Non-filled styles use only the clip region.
                if (annotation.IsFilledStyle() && rgnBorder_OLD != null) {
                    m_rd.ClearStencil(m_colorStencilClear, 0);
                    if (annotation.m_bLimitInsideGraphMargins) {
                        m_rd.DrawDataAsStencil(m_ddFillChartStencil); // Client area.
                    } else {
                        m_rd.DrawDataAsStencil(m_ddFillWholeArea);
                    }

                    m_rd.ClearDataFromStencil(rgnBorder_OLD);
                    if (rgnBase != null) {
                        m_rd.ClearDataFromStencil(rgnBase);
                    }
                } else if (rgnBase != null) {
                    this.BeginAnnotationClipping(annotation, rgnBase);
                }
                // The line is drawn first, then the begin and end tips when present;
                // EndAnnotationClipping then runs for both stencil set-ups above.
                m_rd.DrawWithDrawData(rgnLine);
                if (rgnArea_OLD != null) m_rd.DrawWithDrawData(rgnArea_OLD);
                if (rgnLineBorder != null) m_rd.DrawWithDrawData(rgnLineBorder);
                EndAnnotationClipping(rgnBorder_OLD, rgnBase);

                if (bUseAntiAliasing) {
                    m_rd.EnableAntiAlias(false);
                }
            }

            // Draw: background rectangle.
            m_rd.SetClipRect(areaXGraphMargins);
            // With scale-break clipping active, the box, border, text and handles are drawn only
            // when the location lies inside the X range.
            if (!bClipRegion || annotation.m_bLocationInsideXRange) { // Annotations are displayed also when using Chart scale break clip feature
                if (rgnBorder_OLD != null) {
                    // When the predefined border is used, anti-aliasing is left unchanged while
                    // the stencil is built; otherwise it is switched on only for the stencil
                    // drawing.
                    bool bUsePredefinedBorder = annotation.m_bBorderVisible && !(annotation.m_style == AnnotationStyle.Arrow);
                    if (!bUsePredefinedBorder) {
                        m_rd.EnableAntiAlias(true);
                    }
                    m_rd.ClearStencil(m_colorStencilClear, 0);
                    m_rd.DrawDataAsStencil(rgnBorder_OLD);

                    // For the three rounded styles the border fill is added to the stencil, so the
                    // fill also covers the area under a visible rounded border.
                    if (bUsePredefinedBorder && rgnMouseHighlight != null) {
                        if (annotation.m_style == AnnotationStyle.RoundedCallout || annotation.m_style == AnnotationStyle.RoundedRectangle || annotation.m_style == AnnotationStyle.RoundedRectangleArrow) {
                            m_rd.DrawDataAsStencil(rgnMouseHighlight); // Specified border
                        }
                    }

                    if (!bUsePredefinedBorder) {
                        m_rd.EnableAntiAlias(false);
                    }

                    // Rectangle area fill specification.
                    Fill fillArea = annotation.m_fill;
                    RectFillStyle styleFillOriginal = fillArea.m_enumStyle;
                    if (styleFillOriginal != RectFillStyle.None && annotation.IsFilledStyle()) {
                        if (styleFillOriginal == RectFillStyle.Bitmap) {
                            m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MinFilter, ElvaRo.RenderingDefinitions.TextureFilter.Linear);
                            m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MagFilter, ElvaRo.RenderingDefinitions.TextureFilter.Linear);
                        }
                        RectangleRD rectangle = new RectangleRD(pointPosition.X - sizeRectText.Width / 2f, pointPosition.Y - sizeRectText.Height / 2f, sizeRectText.Width, sizeRectText.Height);
                        // A Center-layout bitmap is painted in two steps: the rectangle is filled
                        // with colour only, and then the bitmap is drawn as a rotated texture
                        // inside the main box of this side.
                        bool bFillBackgroundBorderArea = (styleFillOriginal == RectFillStyle.Bitmap) && fillArea.m_bitmapFill != null && fillArea.m_bitmapFill.m_enumLayout == BitmapFillLayout.Center;
                        if (bFillBackgroundBorderArea) { // Annotation 'borderArea' is enough for the bitmaps in Center layout
                            fillArea.m_enumStyle = RectFillStyle.ColorOnly;
                        }

                        // The clip region is cleared from the stencil just before painting, so
                        // excluded areas keep their background under the fill.
                        m_rd.ClearDataFromStencil(rgnBase);
                        this.m_PaintRectangle(rectangle, annotation.m_pnRenderFillAnchor, fillArea, true, areaXGraphMargins, annotation.m_dAngle, BorderType.None, 0f, ColorRD.Transparent, ColorRD.Transparent, true);
                        if (bFillBackgroundBorderArea) { // Annotation 'borderArea' is enough for the bitmaps in Center layout
                            RectangleRD oBBAABBpx;

                            if (iSideIndex == 0) {
                                oBBAABBpx = annotation.m_rectMainBox0;
                            } else {
                                oBBAABBpx = annotation.m_rectMainBox1;
                            }
                            // The main box is truncated to whole pixels for the target rectangle,
                            // while the unrounded box is passed as the second argument.
                            RectangleRD oBBAABBpxRD = new RectangleRD((int)oBBAABBpx.Left, (int)oBBAABBpx.Top, (int)oBBAABBpx.Width, (int)oBBAABBpx.Height);
                            // A negative resource id means no texture exists yet. The texture is
                            // made from the image once, and its id is kept on the bitmap fill for
                            // later frames.
                            if (fillArea.m_bitmapFill.m_iResourceId < 0) {
                                fillArea.m_bitmapFill.m_iResourceId = m_rd.CreateTexture(fillArea.m_bitmapFill.m_imageSource, fillArea.m_bitmapFill.m_iImageAlpha);
                            }
                            // The return value of DrawRotatedTexturedRect is written to
                            // m_bContainsBitmaps on every Center-bitmap draw.
                            m_bContainsBitmaps = m_rd.DrawRotatedTexturedRect(oBBAABBpxRD, oBBAABBpx, fillArea.m_bitmapFill.m_iResourceId, (global::ElvaRo.RenderingDefinitions.BitmapFillLayout)(fillArea.m_bitmapFill.m_enumLayout), fillArea.m_bitmapFill.m_iImageWidth,
                                fillArea.m_bitmapFill.m_iImageHeight, fillArea.m_bitmapFill.m_imageTintColor, annotation.m_dAngle, 0f);
                        }
                        fillArea.m_enumStyle = styleFillOriginal; // Restore enumStyle after changing it.

                        // Rectangle area mouse hightlight effect overlay.
                        if ((annotation.m_interactionState != UserInteractiveObject.InteractionState.Idle && annotation.m_bKeepCurrentState || annotation.m_bUserSetHighlight) && (annotation.m_mouseHighlight == Highlight.Blink || annotation.m_mouseHighlight == Highlight.Simple)) {
                            ColorRD aColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient);
                            if (annotation.m_mouseHighlight == Highlight.Blink) {
                                aColor = m_colorBlinkGradient;
                                // The effect counter is raised on each blinking draw; the
                                // alternating colour itself comes from m_colorBlinkGradient.
                                m_iActiveEffectCount++; // Cycles between two different colors.
                            } else if (annotation.m_mouseHighlight == Highlight.Simple) {
                                aColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient);
                            }
                            Fill aFillGenerated = new Fill(null);
                            // An alpha of 100 out of 255 lets the fill show through the highlight
                            // colour.
                            aFillGenerated.m_color = ColorRD.FromArgb(100, aColor); // Semi-transparent.
                            aFillGenerated.m_enumStyle = RectFillStyle.ColorOnly;
                            aFillGenerated.m_enumGradientFillType = GradientFill.Solid;

                            this.m_PaintRectangle(rectangle, annotation.m_pnRenderFillAnchor, aFillGenerated, true, areaXGraphMargins, annotation.m_dAngle, BorderType.None, 0f, ColorRD.Transparent, ColorRD.Transparent, true); // No borders.
                            aFillGenerated.Dispose();
                        }
                    } else {
                        // This restores the same value that was read, so both branches leave the
                        // fill style as it was found.
                        fillArea.m_enumStyle = styleFillOriginal;
                    }

                    // The stencil is switched off only inside this block, where the fill stencil
                    // was set up.
                    m_rd.DisableStencil();
                }

                // Draw: annotation border.
                if (annotation.m_bBorderVisible && annotation.m_style != AnnotationStyle.Arrow) {
                    // The border is skipped for arrows. Anti-aliasing follows the border line
                    // style, and the border uses the same clip region as the other layers.
                    if (rgnLineMouseHighlight != null) {
                        bool bUseAntiAliasing = (annotation.m_lineStyleBorder.m_enumAntiAliasing != LineAntialias.None);
                        m_rd.EnableAntiAlias(bUseAntiAliasing);
                        this.DrawAnnotationBorder(iSideIndex, annotation, rgnLineMouseHighlight, rgnBase);
                        if (bUseAntiAliasing) {
                            m_rd.EnableAntiAlias(false);
                        }
                    }
                }

                // Draw: text.
                if (!bClipRegion || annotation.m_bLocationInsideXRange) { // Annotations are displayed also when using Chart scale break clip feature
                    if (annotation.m_textStyle.m_bVisible) {
                        // BeginAnnotationClipping reports whether it changed state that amwbl must undo once the
                        // text is drawn.
                        bool bDirectAntiAliasingSwitch = this.BeginAnnotationClipping(annotation, rgnBase);
                        this.DrawAnnotationText(annotation, coordinateText, coordinateTextAlignment);
                        if (bDirectAntiAliasingSwitch) {
                            m_rd.DisableStencil();
                        }
                    }
                }

                // Drag helper lines.
                if (annotation.m_bKeepCurrentState || annotation.m_eMouseOverState != 0) {
                    m_rd.EnableAntiAlias(true);
                    bool bDirectAntiAliasingSwitch = this.BeginAnnotationClipping(annotation, rgnBase);
                    // The clip rectangle is set again before each handle group, so changes made by
                    // the helper calls do not carry over into the next group.
                    m_rd.SetClipRect(areaXGraphMargins);
                    if (rgnArea != null) {
                        DrawEndDragHighlight(annotation, ref rgnArea, 50d);
                    }
                    m_rd.SetClipRect(areaXGraphMargins);
                    DrawHandlesDragHighlight(annotation, ref rgnBorder, auxiliaryLineArrows, 50d);
                    if (auxiliaryCricleMarker != null) DrawStartDragHighlight(annotation, ref auxiliaryCricleMarker, 50d);
                    if (bDirectAntiAliasingSwitch) {
                        m_rd.DisableStencil();
                    }
                    m_rd.EnableAntiAlias(false);
                }
            }

            // Restore...can become even a null rectangle.
            if (annotation.m_bLimitInsideGraphMargins) {
                m_rd.SetClipRect(RectangleRD.Empty);
            }

            // rgnBase is made new on each call by CreateAnnotationClipRegion, so it is disposed
            // here after its last use.
            if (rgnBase != null) {
                rgnBase.Dispose();
            }

            return rectResult;
        }

        /// <summary>
        /// Builds a list of rectangles to exclude from drawing and returns them as one draw-data
        /// region, or null if the list is empty. bRendererRegion selects the main renderer m_rd or
        /// m_rdGDI. It may also rewrite areaXGraphMargins and areaGraphMargin, which the caller
        /// then uses as clip rectangles.
        /// </summary>
        private global::ElvaRo.RenderingEngine.DrawData CreateAnnotationClipRegion(int iSideIndex, int iPassIndex, AnnotationXY annotation, tasqq pasting, bool bClipRegion, ref RectangleRD areaXGraphMargins, ref RectangleRD areaGraphMargin, bool bRendererRegion) {
            System.Collections.Generic.List<RectangleRD> listRegions = new System.Collections.Generic.List<RectangleRD>(10);
            // Margin limiting adds four bands that surround the inner graph rectangle. For a
            // client area of 800x600 and an inner graph from (50,20) to (750,550), the bands are
            // left (0,0,50,600), top (50,0,700,20), right (750,0,50,600) and bottom
            // (50,550,700,50).
            if (annotation.m_bLimitInsideGraphMargins) {
                // Create helper area rectangles from ChartXY margins: screen space pixel dimensions.
                RectangleRD areaLeft = new RectangleRD(0, 0, m_viewXY.m_drawRoundGraphRectInside.Left, m_iClientSizeH);
                RectangleRD areaTop = new RectangleRD(m_viewXY.m_drawRoundGraphRectInside.Left, 0, m_viewXY.m_drawRoundGraphRectInside.Width, m_viewXY.m_drawRoundGraphRectInside.Top);
                RectangleRD areaRight = new RectangleRD(m_viewXY.m_drawRoundGraphRectInside.Right, 0, m_iClientSizeW - m_viewXY.m_drawRoundGraphRectInside.Right, areaLeft.Height);
                RectangleRD areaBottom = new RectangleRD(m_viewXY.m_drawRoundGraphRectInside.Left, m_viewXY.m_drawRoundGraphRectInside.Bottom, areaTop.Width, m_iClientSizeH - m_viewXY.m_drawRoundGraphRectInside.Bottom);
                listRegions.AddRange(new RectangleRD[] { areaLeft, areaTop, areaRight, areaBottom }
                );
            }

            // Clip: x axis sweeping.
            if (annotation.m_axisX != null && annotation.m_axisX.m_enumScrollMode == XAxisScrollMode.Sweeping) {
                // On side 0 of pass 1 the clip rectangle is widened to the full client width and
                // no sweep bands are added.
                if (iSideIndex == 0 && iPassIndex == 1) {
                    areaXGraphMargins.X = 0;
                    areaXGraphMargins.Width = m_iClientSizeW;
                } else if (annotation.m_bClipWhenXAxisSweeping) {
                    // Left
                    if (annotation.m_axisX.mudcp.Width <= 0) {
                        RectangleRD clipAreaLeft = new RectangleRD(m_viewXY.m_drawRoundGraphRectInside.Left, m_viewXY.m_drawRoundGraphRectInside.Top, annotation.m_axisX.mudcq.Left - m_viewXY.m_drawRoundGraphRectInside.Left, m_viewXY.m_drawRoundGraphRectInside.Height);
                        RectangleRD clipAreaRight = new RectangleRD(annotation.m_axisX.mudcq.Right, clipAreaLeft.Top, m_viewXY.m_drawRoundGraphRectInside.Right - annotation.m_axisX.mudcq.Right, clipAreaLeft.Height);
                        listRegions.Add(clipAreaLeft);
                        listRegions.Add(clipAreaRight);
                    }
                    // Right
                    else if (annotation.m_axisX.mudcq.Width <= 0) {
                        RectangleRD clipAreaLeft = new RectangleRD(m_viewXY.m_drawRoundGraphRectInside.Left, m_viewXY.m_drawRoundGraphRectInside.Top, annotation.m_axisX.mudcp.Left - m_viewXY.m_drawRoundGraphRectInside.Left, m_viewXY.m_drawRoundGraphRectInside.Height);
                        RectangleRD clipAreaRight = new RectangleRD(annotation.m_axisX.mudcp.Right, clipAreaLeft.Top, m_viewXY.m_drawRoundGraphRectInside.Right - annotation.m_axisX.mudcp.Right, clipAreaLeft.Height);
                        listRegions.Add(clipAreaLeft);
                        listRegions.Add(clipAreaRight);
                    } else { // Both.
                        // When both rectangles have width, only one band between them is excluded.
                        // Its edges come from mudcp.Right and mudcq.Left on a reversed axis, and
                        // from mudcq.Right and mudcp.Left otherwise.
                        if (annotation.m_axisX.m_bReversed) { // Remove area in the middle.
                            RectangleRD clipAreaMiddle = new RectangleRD(annotation.m_axisX.mudcp.Right, m_viewXY.m_drawRoundGraphRectInside.Top, annotation.m_axisX.mudcq.Left - annotation.m_axisX.mudcp.Right, m_viewXY.m_drawRoundGraphRectInside.Height);
                            listRegions.Add(clipAreaMiddle);
                        } else { // Keep area in the middle.
                            RectangleRD clipAreaMiddle = new RectangleRD(annotation.m_axisX.mudcq.Right, m_viewXY.m_drawRoundGraphRectInside.Top, annotation.m_axisX.mudcp.Left - annotation.m_axisX.mudcq.Right, m_viewXY.m_drawRoundGraphRectInside.Height);
                            listRegions.Add(clipAreaMiddle);
                        }
                    }
                }

                // Pass 2 limits the clip rectangle horizontally and keeps the full client height.
                // For example, on side 0 of a reversed axis with a non-empty mudcp and mudcq.Left
                // at 300, the clip becomes (0,0,300,client height). Both clip rectangles end up
                // equal.
                if (iPassIndex == 2) {
                    bool bReversed = annotation.m_axisX.m_bReversed;
                    if (iSideIndex == 0) {
                        if (bReversed) { // Left to Right.
                            if (0 < annotation.m_axisX.mudcp.Width) {
                                areaXGraphMargins.X = 0;
                                areaXGraphMargins.Width = annotation.m_axisX.mudcq.Left; // From left to the break starting point.
                            } else { // Not breaked
                                areaXGraphMargins = new RectangleRD(0, 0, m_iClientSizeW, m_iClientSizeH);
                            }
                        } else { // Right to Left.
                            // A non-reversed axis needs both rectangles to have width before
                            // clipping from mudcq.Right to the right edge; otherwise the whole
                            // client area is used.
                            if (0 < annotation.m_axisX.mudcp.Width && 0 < annotation.m_axisX.mudcq.Width) {
                                areaXGraphMargins.X = annotation.m_axisX.mudcq.Right; // From break to the right.
                                areaXGraphMargins.Width = m_iClientSizeW - areaXGraphMargins.X;

                            } else { // Not breaked
                                areaXGraphMargins = new RectangleRD(0, 0, m_iClientSizeW, m_iClientSizeH);
                            }
                        }
                    } else {
                        // Side 1 uses mudcq alone: from its left edge to the right edge of the
                        // client area on a reversed axis, or from 0 to its right edge otherwise.
                        if (bReversed) { // Left to Right.
                            areaXGraphMargins.X = annotation.m_axisX.mudcq.Left; // From the page start to the right.
                            areaXGraphMargins.Width = m_iClientSizeW - areaXGraphMargins.X;
                        } else {// Right to Left.
                            areaXGraphMargins.X = 0; // From left to the break starting point.
                            areaXGraphMargins.Width = annotation.m_axisX.mudcq.Right; // From left to the break starting point.
                        }
                    }
                    areaXGraphMargins.Y = 0;
                    areaXGraphMargins.Height = m_iClientSizeH;
                    areaGraphMargin = areaXGraphMargins;
                }
            }

            // Clip: Pasting.
            else if (pasting != null) {
                if (annotation.m_bLimitInsideGraphMargins) {
                    // With margin limiting on, the pasted draw rectangle replaces the margins.
                    // Without it, the incoming clip rectangle is kept and copied to
                    // areaGraphMargin.
                    areaXGraphMargins = pasting.DrawRectangle; // Pasting area instead of margins by default.
                }
                areaGraphMargin = areaXGraphMargins;

                // Add Viewport clip.
                if (bClipRegion) {
                    listRegions.Add(new RectangleRD(0, 0, pasting.DrawRectangle.X, m_iClientSizeH));
                    listRegions.Add(new RectangleRD(pasting.DrawRectangle.Right, 0, m_iClientSizeW, m_iClientSizeH));
                }
            }

            // Create a region.
            if (0 < listRegions.Count) {
                if (bRendererRegion) {
                    return m_rd.MakeRectListDrawData(listRegions.ToArray(), ColorRD.White, ColorRD.White, ElvaRo.RenderingDefinitions.Direction.None, 0f, ColorRD.White);
                }
                return m_rdGDI.CreateRectangles(listRegions.ToArray(), ColorRD.White, ColorRD.White, ElvaRo.RenderingDefinitions.Direction.None, 0f, ColorRD.White);
            }
            return null;
        }

        /// <summary>
        /// Draws the annotation's measured text rows, with the text shadow first when one is set.
        /// Rows are either drawn at once or, with layer grouping on, added to m_listBatchTexts to
        /// be drawn later.
        /// </summary>
        private void DrawAnnotationText(AnnotationBase annotation, PointFloat ptText, PointFloat ptTextAlignment) {
            global::ElvaRo.RenderingDefinitions.SharedFont oFS = annotation.m_textStyle.m_fontIndexer;
            // The text location is truncated to whole pixels. This pixel point is both the base
            // for alignment and the pivot for rotation.
            PointFloat aBBAABBPixelCoordStatic = new PointFloat((int)ptText.X, (int)ptText.Y);
            PointFloat oPtTextOriginAdjusted;

            AnnotationBase anchor = annotation;
            if (anchor == null) {
                throw new ArgumentException(global::tastd.anfys(76562));
            }

            // Measuring must run first, because m_rectText, m_iRowCount, m_sRowStrings,
            // m_fRowWidths and m_fRowHeight are read straight after it.
            anchor.MeasureAnnotation(false);

            RectangleRD oBaseBB = annotation.m_rectText;

            // The alignment anchor moves the block centre by half the block size per unit away
            // from 0.5. For a block 100 wide, an anchor X of 0 gives +50, 0.5 gives 0 and 1 gives
            // -50.
            PointFloat originOffsetWithAlignment = new PointFloat(oBaseBB.Width * (0.5f - ptTextAlignment.X),
                oBaseBB.Height * (0.5f - ptTextAlignment.Y));

            // Get alignment adjusted origin coordinates.
            float fXMiddleAlign = aBBAABBPixelCoordStatic.X + MathRoutines.RoundToInt(originOffsetWithAlignment.X);
            float fYMiddleAlign = aBBAABBPixelCoordStatic.Y + MathRoutines.RoundToInt(originOffsetWithAlignment.Y);

            // Left and right alignment measure from the block's edges. With a centre at 200 and a
            // block width of 100, they are 150 and 250, so a 40-wide row starts its centre at 170
            // when left-aligned and at 230 when right-aligned.
            float fHalfWidth = oBaseBB.Width / 2f;
            float fXLeftAlign = fXMiddleAlign - fHalfWidth;
            float fXRightAlign = fXMiddleAlign + fHalfWidth;

            PointFloat ptAlignmentCenter = new PointFloat(0.5f, 0.5f);
            float fAngleRadianValue = SharpDX.MathUtil.DegreesToRadians((float)annotation.m_dAngle);

            RectangleRD oRectText;

            // Adjust y-coordinate to the top edge.
            float fY = fYMiddleAlign - oBaseBB.Height / 2f;

            // Draw enumerated text.
            if (0 < anchor.m_iRowCount) { // Draw, only if there is text
                oRectText = new RectangleRD(0, 0, 0, anchor.m_fRowHeight);

                // Shadow drawing in a loop
                if (annotation.m_textStyle.m_shadow.m_style != TextShadowStyle.Off) {
                    for (int ii = 0; ii < anchor.m_iRowCount; ii++) {
                        string sText = anchor.m_sRowStrings[ii];
                        oRectText.Width = anchor.m_fRowWidths[ii];
                        // The first row also adds half a row height, moving from the top edge to
                        // the first row's centre.
                        if (ii == 0) {
                            fY += oRectText.Height / 2f;
                        }

                        float fX;
                        if (annotation.m_textStyle.m_textAlignmentMultiLine == AlignmentHorizontal.Left) {
                            fX = fXLeftAlign + oRectText.Width / 2f;
                        } else if (annotation.m_textStyle.m_textAlignmentMultiLine == AlignmentHorizontal.Right) {
                            fX = fXRightAlign - oRectText.Width / 2f;
                        } else {
                            fX = fXMiddleAlign;
                        }
                        oPtTextOriginAdjusted = new PointFloat(fX, fY);
                        fY += oRectText.Height;

                        // Draw: text shadow, if not an empty string.
                        if (!string.IsNullOrWhiteSpace(sText)) {
                            // Rotation is applied only when the angle is not a whole number of
                            // turns, and each row origin is rotated about the truncated text
                            // point. The string itself is then drawn with the same angle, centred
                            // on that origin.
                            if (annotation.m_dAngle % 360 != 0d) {
                                AxisRoundBase.PointToOriginalRotation(aBBAABBPixelCoordStatic, ref oPtTextOriginAdjusted, fAngleRadianValue);
                            }

                            // Draw: shadow.
                            if (annotation.m_textStyle.m_shadow.m_style != TextShadowStyle.Off) {
                                TextShadow oShadow = annotation.m_textStyle.m_shadow;

                                // A drop shadow is one copy of the row moved by the shadow offset
                                // and drawn in the shadow colour.
                                if (annotation.m_textStyle.m_shadow.m_style == TextShadowStyle.DropShadow) {
                                    PointFloat fptDSOriginAdjusted = new PointFloat(oPtTextOriginAdjusted.X + oShadow.m_offset.m_iX, oPtTextOriginAdjusted.Y + oShadow.m_offset.m_iY);
                                    RectangleRD oRectTextDS = new RectangleRD(oRectText.X, oRectText.Y, oRectText.Width, oRectText.Height);
                                    if (annotation.m_bLayerGrouping) {
                                        global::ElvaRo.RenderingDefinitions.BatchTextDrawItem oTDO = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(annotation, null, sText, fptDSOriginAdjusted.RDConv(), oFS, annotation.m_textStyle.m_shadow.m_color, global::ElvaRo.RenderingDefinitions.Alignment.Center, global::ElvaRo.RenderingDefinitions.Alignment.Center, annotation.m_dAngle, ref oRectTextDS);
                                        oTDO.m_pnAnchor = ptAlignmentCenter.RDConv();
                                        annotation.m_listBatchTexts.Add(oTDO); // Delayed drawing to save time
                                    } else {
                                        m_rd.DrawRotatedString(sText, fptDSOriginAdjusted.RDConv(), ptAlignmentCenter.RDConv(), oFS, annotation.m_textStyle.m_shadow.m_color, annotation.m_dAngle, ref oRectTextDS);
                                    }
                                } else if (annotation.m_textStyle.m_shadow.m_style == TextShadowStyle.HighContrast) {
                                    // The two arrays pair up index by index into the eight pixel
                                    // offsets around the origin, and a copy of the row is drawn at
                                    // each in the contrast colour.
                                    int[] iaOffsetX = new int[]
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
                                    int[] iaOffsetY = new int[]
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

                                    // Draw on 8 neighbouring pixels.
                                    for (int iii = 0; iii < 8; iii++) {
                                        // A new rectangle is made for each copy because the
                                        // drawing and batching calls take it by ref.
                                        RectangleRD oRectTextHCS = new RectangleRD(oRectText.X, oRectText.Y, oRectText.Width, oRectText.Height);
                                        PointFloat fptHCSOriginStatic = new PointFloat(oPtTextOriginAdjusted.X + iaOffsetX[iii], oPtTextOriginAdjusted.Y + iaOffsetY[iii]);
                                        if (annotation.m_bLayerGrouping) {
                                            global::ElvaRo.RenderingDefinitions.BatchTextDrawItem oTDO = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(annotation, null, sText, fptHCSOriginStatic.RDConv(), oFS, annotation.m_textStyle.m_shadow.m_contrastColor, global::ElvaRo.RenderingDefinitions.Alignment.Center, global::ElvaRo.RenderingDefinitions.Alignment.Center, annotation.m_dAngle, ref oRectTextHCS);
                                            oTDO.m_pnAnchor = ptAlignmentCenter.RDConv();
                                            annotation.m_listBatchTexts.Add(oTDO); // Delayed drawing to save time
                                        } else {
                                            m_rd.DrawRotatedString(sText, fptHCSOriginStatic.RDConv(), ptAlignmentCenter.RDConv(), oFS, annotation.m_textStyle.m_shadow.m_contrastColor, annotation.m_dAngle, ref oRectTextHCS);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // fY is reset to the top edge so the main text pass lays out the rows at the
                    // same positions as the shadow pass.
                    fY = fYMiddleAlign - oBaseBB.Height / 2f;
                }

                for (int ii = 0; ii < anchor.m_iRowCount; ii++) {
                    string sText = anchor.m_sRowStrings[ii];
                    oRectText.Width = anchor.m_fRowWidths[ii];
                    if (ii == 0) {
                        fY += oRectText.Height / 2f;
                    }

                    float fX;
                    if (annotation.m_textStyle.m_textAlignmentMultiLine == AlignmentHorizontal.Left) {
                        fX = fXLeftAlign + oRectText.Width / 2f;
                    } else if (annotation.m_textStyle.m_textAlignmentMultiLine == AlignmentHorizontal.Right) {
                        fX = fXRightAlign - oRectText.Width / 2f;
                    } else {
                        fX = fXMiddleAlign;
                    }
                    oPtTextOriginAdjusted = new PointFloat(fX, fY);
                    fY += oRectText.Height;

                    // Draw: text.
                    if (!string.IsNullOrWhiteSpace(sText)) { // Draw, only if not an empty string
                        if (annotation.m_dAngle % 360 != 0d) {
                            AxisRoundBase.PointToOriginalRotation(aBBAABBPixelCoordStatic, ref oPtTextOriginAdjusted, fAngleRadianValue);
                        }

                        // Batched items keep the same origin, font, colour, angle and centre
                        // anchor that the direct call would use.
                        if (annotation.m_bLayerGrouping) {
                            global::ElvaRo.RenderingDefinitions.BatchTextDrawItem oTDO = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(annotation, null, sText, oPtTextOriginAdjusted.RDConv(), oFS, annotation.m_textStyle.m_colorRD, global::ElvaRo.RenderingDefinitions.Alignment.Center, global::ElvaRo.RenderingDefinitions.Alignment.Center, annotation.m_dAngle, ref oRectText);
                            oTDO.m_pnAnchor = ptAlignmentCenter.RDConv();
                            annotation.m_listBatchTexts.Add(oTDO); // Delayed drawing to save time
                        } else {
                            m_rd.DrawRotatedString(sText, oPtTextOriginAdjusted.RDConv(), ptAlignmentCenter.RDConv(), oFS, annotation.m_textStyle.m_colorRD, annotation.m_dAngle, ref oRectText);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// listRects and listFills are parallel: each rectangle is painted with the fill at the
        /// same index, so listFills needs at least as many entries as listRects. The clip rectangle
        /// that is current at call time serves as the margin for culling and painting.
        /// </summary>
        private void DrawRectangleFills(System.Collections.Generic.List<RectangleRD> listRects, System.Collections.Generic.List<Fill> listFills, double dAngle, float fBorderWidth, ColorRD colorBorder, bool bSimpleMode) {
            int iIndex, iMax = listRects.Count;

            RectangleRD oGraphMarginRect = m_rd.GetClipRect();
            float fLeft = oGraphMarginRect.Left, fTop = oGraphMarginRect.Top, fRight = oGraphMarginRect.Right, fBottom = oGraphMarginRect.Bottom;
            for (iIndex = 0; iIndex < iMax; iIndex++) {
                RectangleRD rect = listRects[iIndex];

                // Skip unrotated rectangles that lie fully outside graph margins.
                bool bOutsideMargins = (rect.Right < fLeft || fRight < rect.Left || rect.Bottom < fTop || fBottom < rect.Top) && dAngle == 0;
                if (!bOutsideMargins) {
                    Fill aFill = listFills[iIndex];
                    PointFloat origin = new PointFloat(0.5f, 0.5f);
                    // Each rectangle is centred on its middle (0.5,0.5) and gets an inner border
                    // of the given width and colour. The inverse of bSimpleMode is passed as the
                    // fourth argument.
                    this.m_PaintRectangle(rect, origin, aFill, !bSimpleMode, oGraphMarginRect, dAngle, BorderType.Inner, fBorderWidth, colorBorder, colorBorder, bSimpleMode);
                }
            }
        }
    }
}
