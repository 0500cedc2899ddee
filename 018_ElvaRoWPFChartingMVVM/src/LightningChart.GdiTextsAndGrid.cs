/*
 * Draws chart text and grid through the GDI renderer m_rdGDI: multi-row annotation text with
 * optional drop or high-contrast shadows, band titles placed by their alignment settings and drawn
 * under a chosen clip rectangle, and the X axis major grid. Annotation rows are either drawn at
 * once or, when m_bLayerGrouping is set, queued as BatchTextDrawItem objects in the annotation's
 * own m_listBatchTexts. Band title drawing briefly swaps both the title's measured rectangle and
 * the renderer's clip rectangle, and puts both back before it returns. The grid method only checks
 * visibility and then hands its work to DrawXAxis.
 */
namespace ElvaRo.WPF.ChartingMVVM
{
    public sealed partial class LightningChart:System.Windows.Controls.ContentControl
    {
        /// <summary>
        /// Lays out the annotation's measured rows around the anchor. It runs a shadow pass first,
        /// if shadows are on, and then the main text pass, so the text comes after its shadow. Each
        /// row is centred on its own point and rotated about the truncated anchor by the annotation
        /// angle.
        /// </summary>
        private void DrawAnnotationTextGDI(ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationXY annotation, ElvaRo.RenderingDefinitions.PointFloat location, ElvaRo.RenderingDefinitions.PointFloat alignment)
        {
            // The (int) casts truncate toward zero, so the rotation origin and all row positions
            // start from whole-pixel coordinates.
            ElvaRo.RenderingDefinitions.PointFloat origin = new ElvaRo.RenderingDefinitions.PointFloat((int) location.X, (int) location.Y);
            global::ElvaRo.RenderingDefinitions.SharedFont font = annotation.m_textStyle.m_fontIndexer;
            // Measurement happens here, before the text rectangle, row count, row strings and row
            // widths are read below.
            annotation.MeasureAnnotation(true);
            ElvaRo.RenderingDefinitions.PointFloat rowPoint;
            global::ElvaRo.RenderingDefinitions.BatchTextDrawItem textItem;
            ElvaRo.RenderingDefinitions.RectangleRD textRect = annotation.m_rectText;
            // Alignment picks which point of the text block sits on the anchor. For width 100:
            // alignment.X 0 gives offset +50, so the anchor is the left edge; 0.5 gives 0, so it
            // is the centre; 1 gives -50, so it is the right edge.
            PointFloat offset = new PointFloat(((float) textRect.Width) * (0.5f - alignment.X), ((float) textRect.Height) * (0.5f - alignment.Y));
            float centerX = origin.X + MathRoutines.RoundToInt(offset.X);
            float centerY = origin.Y + MathRoutines.RoundToInt(offset.Y);
            // The left and right edges of the whole block are used only for Left and Right
            // multi-line alignment of narrower rows.
            float halfWidth = textRect.Width / 2;
            float left = centerX - halfWidth;
            float right = centerX + halfWidth;
            // Each DrawText call and each batch item is anchored at the centre of its row text.
            ElvaRo.RenderingDefinitions.PointFloat pivot = new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f);
            // Radians are needed for PointToOriginalRotation, while DrawText and BatchTextDrawItem
            // take the angle in degrees as m_dAngle.
            float angleRadians = SharpDX.MathUtil.DegreesToRadians((float) annotation.m_dAngle);

            ElvaRo.RenderingDefinitions.RectangleRD rowRect;
            rowRect = new ElvaRo.RenderingDefinitions.RectangleRD();
            // Row layout starts at the top edge of the text block.
            float rowY = centerY - (textRect.Height / 2);
            // With zero rows nothing is drawn or queued, not even shadows.
            if (0 < annotation.m_iRowCount)
            {
                rowRect.Height = annotation.m_fRowHeight;
                // The shadow pass repeats the main pass's row layout, so each shadow lines up with
                // its row before the shadow offset is added.
                if (annotation.m_textStyle.m_shadow.m_style != TextShadowStyle.Off) for (int row = 0; row < annotation.m_iRowCount; row++)
                    {
                        string rowText = annotation.m_sRowStrings[row];
                        rowRect.Width = annotation.m_fRowWidths[row];
                        if (row == 0)
                        {
                            // Only the first row moves by half a row height, and every row then
                            // advances by a full height. With top 100 and height 20, rows are
                            // centred at 110, 130, 150.
                            rowY += rowRect.Height / 2;
                        }
                        float rowX;
                        if (annotation.m_textStyle.m_textAlignmentMultiLine == AlignmentHorizontal.Left)
                        {
                            // A left-aligned row has its centre half its own width inside the left
                            // edge. With left 50 and row width 30, rowX is 65.
                            rowX = left + (rowRect.Width / 2);
                        }
                        else if (annotation.m_textStyle.m_textAlignmentMultiLine == AlignmentHorizontal.Right)
                        {
                            rowX = right - (rowRect.Width / 2);
                        }
                        else
                        {
                            rowX = centerX;

                        }

                        rowPoint = new ElvaRo.RenderingDefinitions.PointFloat(rowX, rowY);
                        // The next row's Y is advanced before rotation, so the layout runs in
                        // unrotated space and only each finished point is rotated.
                        rowY += rowRect.Height;
                        // Rotation is skipped for any whole multiple of 360 degrees, positive or
                        // negative.
                        if (annotation.m_dAngle % 360.0 != 0.0)
                        {
                            Axes.AxisRoundBase.PointToOriginalRotation(origin, ref rowPoint, ((double) angleRadians));
                        }
                        TextShadow shadow = annotation.m_textStyle.m_shadow;
                        if (annotation.m_textStyle.m_shadow.m_style == TextShadowStyle.DropShadow)
                        {
                            ElvaRo.RenderingDefinitions.PointFloat shadowPoint = new ElvaRo.RenderingDefinitions.PointFloat(rowPoint.X + shadow.m_offset.m_iX, rowPoint.Y + shadow.m_offset.m_iY);
                            // A copy goes by ref, so whatever the call writes back cannot change
                            // rowRect, which is reused for later rows.
                            ElvaRo.RenderingDefinitions.RectangleRD shadowRect = new ElvaRo.RenderingDefinitions.RectangleRD(rowRect.Location, rowRect.Size);
                            if (annotation.m_bLayerGrouping)
                            {
                                textItem = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(annotation, null, rowText, shadowPoint, font, annotation.m_textStyle.m_shadow.m_color, global::ElvaRo.RenderingDefinitions.Alignment.Center, global::ElvaRo.RenderingDefinitions.Alignment.Center, annotation.m_dAngle, ref shadowRect);
                                textItem.m_pnAnchor = pivot;
                                annotation.m_listBatchTexts.Add(textItem);
                            }
                            else
                            {
                                m_rdGDI.DrawText(rowText, shadowPoint, pivot, font, annotation.m_textStyle.m_shadow.m_color, annotation.m_dAngle, ref shadowRect);
                            }

                        }
                        else if (annotation.m_textStyle.m_shadow.m_style == TextShadowStyle.HighContrast)
                        {
                            // These are the eight neighbours at one pixel around the row point,
                            // clockwise from top-right. Drawing the row in the contrast colour at
                            // each one gives the text a one-pixel outline.
                            int[] offsetsX = new int[] {1, 1, 1, 0, -1, -1, -1, 0};
                            int[] offsetsY = new int[] {-1, 0, 1, 1, 1, 0, -1, -1};
                            for (int k = 0; k < 8; k++)
                            {
                                ElvaRo.RenderingDefinitions.RectangleRD contrastRect = new ElvaRo.RenderingDefinitions.RectangleRD(rowRect.Location, rowRect.Size);
                                ElvaRo.RenderingDefinitions.PointFloat contrastPoint = new ElvaRo.RenderingDefinitions.PointFloat(rowPoint.X + offsetsX[k], rowPoint.Y + offsetsY[k]);
                                if (annotation.m_bLayerGrouping)
                                {
                                    textItem = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(annotation, null, rowText, contrastPoint, font, annotation.m_textStyle.m_shadow.m_contrastColor, global::ElvaRo.RenderingDefinitions.Alignment.Center, global::ElvaRo.RenderingDefinitions.Alignment.Center, annotation.m_dAngle, ref contrastRect);
                                    textItem.m_pnAnchor = pivot;
                                    annotation.m_listBatchTexts.Add(textItem);
                                }
                                else
                                {
                                    m_rdGDI.DrawText(rowText, contrastPoint, pivot, font, annotation.m_textStyle.m_shadow.m_contrastColor, annotation.m_dAngle, ref contrastRect);
                                }

                            }
                        }
                    }
                // Resets to the block's top edge for the main text pass, so its rows land on the
                // same spots as the shadow pass.
                rowY = centerY - (textRect.Height / 2);
                for (int row = 0; row < annotation.m_iRowCount; row++)
                {
                    string rowText = annotation.m_sRowStrings[row];
                    rowRect.Width = annotation.m_fRowWidths[row];
                    if (row == 0)
                    {
                        rowY += rowRect.Height / 2;
                    }
                    float rowX;
                    if (annotation.m_textStyle.m_textAlignmentMultiLine == AlignmentHorizontal.Left)
                    {
                        rowX = left + (rowRect.Width / 2);
                    }
                    else if (annotation.m_textStyle.m_textAlignmentMultiLine == AlignmentHorizontal.Right)
                    {
                        rowX = right - (rowRect.Width / 2);
                    }
                    else
                    {
                        rowX = centerX;

                    }

                    rowPoint = new ElvaRo.RenderingDefinitions.PointFloat(rowX, rowY);
                    rowY += rowRect.Height;
                    // Blank or whitespace-only rows are not drawn, but rowY has already moved, so
                    // they still take up vertical space.
                    if (!string.IsNullOrWhiteSpace(rowText))
                    {
                        if (annotation.m_dAngle % 360.0 != 0.0)
                        {
                            Axes.AxisRoundBase.PointToOriginalRotation(origin, ref rowPoint, ((double) angleRadians));
                        }
                        if (annotation.m_bLayerGrouping)
                        {
                            textItem = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(annotation, null, rowText, rowPoint, font, annotation.m_textStyle.m_colorRD, global::ElvaRo.RenderingDefinitions.Alignment.Center, global::ElvaRo.RenderingDefinitions.Alignment.Center, annotation.m_dAngle, ref rowRect);
                            textItem.m_pnAnchor = pivot;
                            annotation.m_listBatchTexts.Add(textItem);
                        }
                        else
                        {
                            m_rdGDI.DrawText(rowText, rowPoint, pivot, font, annotation.m_textStyle.m_colorRD, annotation.m_dAngle, ref rowRect);
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Finds the band's rectangle, works out an anchor inside it from the title's alignment and
        /// border width, and builds the title text item plus its shadow items. It then draws the
        /// title background and border, sets a clip that depends on the axis binding and
        /// m_bLimitInsideGraphMargins, draws the texts, and restores the previous clip.
        /// </summary>
        private void DrawBandTitleGDI(ElvaRo.WPF.ChartingMVVM.SeriesXY.Band band, ElvaRo.RenderingDefinitions.RectangleRD bounds)
        {
            int x = 0;
            int y = 0;
            Alignment horizontalAlignment, verticalAlignment;
            ElvaRo.RenderingDefinitions.PointFloat titlePosition;
            ElvaRo.RenderingDefinitions.RectangleRD bandRect = GDIRectFEmpty;
            global::ElvaRo.RenderingDefinitions.SharedFont font;
            System.Collections.Generic.List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> items;
            ElvaRo.RenderingDefinitions.RectangleRD savedRect;
            global::ElvaRo.RenderingDefinitions.BatchTextDrawItem titleItem;
            ElvaRo.RenderingDefinitions.PointFloat titleCenter;
            ElvaRo.RenderingDefinitions.RectangleRD titleRect, savedClip;

            // For an X-bound band the widest border segment is used. Ties keep the earlier one,
            // and if no segment is wider than the empty start value, bandRect stays GDIRectFEmpty.
            if (band.m_enumBinding == AxisBinding.XAxis)
            {
                foreach (ElvaRo.RenderingDefinitions.RectangleRD segment in band.m_rectBorderPage0)
                {
                    if (bandRect.Width < segment.Width)
                    {
                        bandRect = segment;
                    }
                }
            }
            else
            {
                bandRect = band.m_rectDrawWhenBindToYAxis;
            }

            // Left and Top anchors sit one pixel inside the border, Right and Bottom one pixel
            // inside from the far side, and Center uses the midpoint. With X 10 and border width
            // 2, a left title gets x = 13.
            if (band.m_title.m_enumHorizAlign == AlignmentHorizontal.Left)
            {
                x = MathRoutines.RoundToInt(bandRect.X + band.m_dBorderWidth) + 1;
                horizontalAlignment = Alignment.Far;
            }
            else if (band.m_title.m_enumHorizAlign == AlignmentHorizontal.Center)
            {
                x = MathRoutines.RoundToInt(bandRect.X + (bandRect.Width / 2));
                horizontalAlignment = Alignment.Center;
            }
            else
            {
                x = MathRoutines.RoundToInt(bandRect.X + bandRect.Width - band.m_dBorderWidth) - 1;
                horizontalAlignment = Alignment.Near;

            }

            if (band.m_title.m_enumVertAlign == AlignmentVertical.Top)
            {
                y = MathRoutines.RoundToInt(bandRect.Y + band.m_dBorderWidth) + 1;
                verticalAlignment = Alignment.Far;
            }
            else if (band.m_title.m_enumVertAlign == AlignmentVertical.Center)
            {
                y = MathRoutines.RoundToInt(bandRect.Y + (bandRect.Height / 2));
                verticalAlignment = Alignment.Center;
            }
            else
            {
                y = MathRoutines.RoundToInt(bandRect.Y + bandRect.Height - band.m_dBorderWidth) - 1;
                verticalAlignment = Alignment.Near;
            }

            // The user offset is added after the alignment anchor has been rounded to whole
            // pixels.
            x += band.m_title.m_offset.m_iX;
            y += band.m_title.m_offset.m_iY;
            titlePosition = new ElvaRo.RenderingDefinitions.PointFloat(x, y);
            // A title the user has dragged ignores the computed anchor and offset, and the call
            // may also change both alignments through ref.
            if (band.m_title.m_bDraggedByUser)
            {
                titlePosition = CalculateTitlePosition(band.m_title, ref verticalAlignment, ref horizontalAlignment).ToRenderingType();
            }

            // Titles are drawn at 90% of the configured font size.
            font = new global::ElvaRo.RenderingDefinitions.SharedFont(band.m_title.m_font, (band.m_title.m_font.Size * 0.9f));
            items = new System.Collections.Generic.List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
            // The stored measurement is kept here and put back just before drawing. Meanwhile the
            // field holds a measurement made with the scaled font, which the text item and
            // background rectangle use.
            savedRect = band.m_title.m_rectTextMeasured;
            band.m_title.m_rectTextMeasured = amxcp(band.m_title.m_strTitleText, font);
            titleItem = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(band.m_title, band.m_title, band.m_title.m_strTitleText, titlePosition, font, band.m_title.m_color, (global::ElvaRo.RenderingDefinitions.Alignment) horizontalAlignment, (global::ElvaRo.RenderingDefinitions.Alignment) verticalAlignment, band.m_title.m_dAngle, ref band.m_title.m_rectTextMeasured);
            titleItem.m_rectFTextMeasured = amxcp(band.m_title.m_strTitleText, font);
            // Shadow items go into the list ahead of the title item, so they come first when the
            // list is drawn.
            items.AddRange(band.m_title.m_shadow.CreateShadowTexts(titleItem));
            items.Add(titleItem);
            titleCenter = GetLabelPosition(titleItem, amxcp);
            // The background rectangle is centred on the label position returned above and sized
            // to the measured text.
            titleRect = new ElvaRo.RenderingDefinitions.RectangleRD(((float) (titleCenter.X - (band.m_title.m_rectTextMeasured.Width / 2))), ((float) (titleCenter.Y - (band.m_title.m_rectTextMeasured.Height / 2))), band.m_title.m_rectTextMeasured.Width, band.m_title.m_rectTextMeasured.Height);
            // The background and border are drawn before the clip is changed, so the title
            // clipping below does not apply to them.
            DrawRectangle(titleRect, new PointFloat(0.5f, 0.5f),
                band.m_title.m_fill, band.m_title.m_bLimitInsideGraphMargins, m_viewXY.m_drawRoundGraphRectInside,
                 band.m_title.m_dAngle, band.m_title.m_border.m_style, ((float) band.m_title.m_border.m_dWidth), band.m_title.m_border.m_color1, band.m_title.m_border.m_color2);
            // The current clip is kept so it can be restored after the title texts are drawn.
            savedClip = m_rdGDI.GetClipRect();
            // With margin limiting, a Y-bound title is clipped to the graph area, and an X-bound
            // title to the band bounds' horizontal extent over the graph's height. Without it, an
            // X-bound title gets the bounds' horizontal extent over the full client height, and a
            // Y-bound title gets GDIRectFEmpty as its clip.
            if (band.m_title.m_bLimitInsideGraphMargins)
            {
                ElvaRo.RenderingDefinitions.RectangleRD graphRect = m_viewXY.m_drawRoundGraphRect;
                if (band.m_enumBinding == AxisBinding.YAxis)
                {
                    m_rdGDI.SetClipRect(graphRect);
                }
                else
                {
                    m_rdGDI.SetClipRect(new ElvaRo.RenderingDefinitions.RectangleRD(bounds.X, graphRect.Y, bounds.Width, graphRect.Height));
                }
            }
            else if (band.m_enumBinding == AxisBinding.XAxis)
            {
                m_rdGDI.SetClipRect(new ElvaRo.RenderingDefinitions.RectangleRD(bounds.X, 0, bounds.Width, this.m_iClientSizeH));

            }
            else
            {
                m_rdGDI.SetClipRect(GDIRectFEmpty);

            }

            // The saved measurement goes back after the title item has been built and before its
            // text is drawn.
            band.m_title.m_rectTextMeasured = savedRect;
            m_rdGDI.DrawTexts(items);
            m_rdGDI.SetClipRect(savedClip);
        }

        /// <summary>
        /// Draws only the major grid lines of an X axis. It spans xStart to xEnd horizontally and
        /// from the top margin over the graph rectangle's height.
        /// </summary>
        private void DrawXMajorGridGDI(ElvaRo.WPF.ChartingMVVM.Axes.AxisX axis, int xStart, int xEnd, double minValue, double maxValue, int axisIndex, tasqq renderContext)
        {
            // A missing or hidden major grid returns at once, with nothing drawn.
            if (axis.m_majorGrid == null || !axis.m_majorGrid.m_bVisible)
            {
                return;
            }

            // The three lists start empty and are passed to DrawXAxis by ref.
            System.Collections.Generic.List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> gridItems = new System.Collections.Generic.List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
            System.Collections.Generic.List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> tickItems = new System.Collections.Generic.List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
            System.Collections.Generic.List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> labelItems = new System.Collections.Generic.List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
            DrawXAxis(axis, xStart, xEnd, m_viewXY.m_iMarginTop, m_viewXY.m_drawRoundGraphRect.Height, 0, minValue, maxValue, false, false, false, true, false, ref gridItems, ref tickItems, ref labelItems, renderContext);
        }
    }
}
