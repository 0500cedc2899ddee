/*
 * Lays out and emits text for three parts of the chart control: multi-row text annotations, band
 * titles and the X-axis major grid. For annotations, each row is placed around an anchor point
 * shifted by a fractional offset and, when the angle is not a multiple of 360, moved using that
 * anchor. Shadow copies of every row are emitted before the main text, either into the
 * annotation's segment list (layer grouping) or straight through oapkn.atqev. For bands, a title
 * point is derived from the band rectangle and title alignment, the title's surround goes to
 * qbukn, and the shadow and title segments are sent under a temporary clip that is then restored.
 * The axis method stops when the major grid is missing or hidden and otherwise forwards to qbujz.
 */
using System.Collections.Generic;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : System.Windows.Forms.UserControl, IChartNode, IChartNodeInt
    {
        #region TextAnnotations handling

        /// <summary>
        /// Emits the annotation's rows twice when a shadow style is set, first as shadows and then
        /// as text, so the text follows its shadows in both the segment list and the direct drawing
        /// order. With no rows nothing is emitted.
        /// </summary>
        void qbujw(ElvaRo.WinForms.Charting.Annotations.AnnotationXY textAnnotation, ElvaRo.RenderingDefinitions.PointFloat pt, ElvaRo.RenderingDefinitions.PointFloat offsetPosition)
        {
            // The int casts truncate the anchor to whole pixels, and the rounded offset below
            // keeps the box centre on whole pixels too.
            ElvaRo.RenderingDefinitions.PointFloat anchor = new ElvaRo.RenderingDefinitions.PointFloat((int)pt.X, (int)pt.Y);
            ElvaRo.RenderingDefinitions.PointFloat rowPosition;
            global::tcwut textFormat = textAnnotation.m_textStyle.nvjet;
            textAnnotation.cprrh(true);
            global::tcwui textSegment;
            ElvaRo.RenderingDefinitions.RectangleRD normalisedBounds = textAnnotation.nvjtv;
            // offsetPosition gives which point of the box sits on the anchor. Example with bounds
            // 100 x 40: (0, 0) gives offset (50, 20), so the top-left corner lands on the anchor;
            // (0.5, 0.5) gives (0, 0), a centred box; (1, 1) gives (-50, -20), the bottom-right
            // corner.
            PointFloat offset = new PointFloat(normalisedBounds.Width * (0.5f - offsetPosition.X), normalisedBounds.Height * (0.5f - offsetPosition.Y));
            float centerX = (float)(anchor.X + MathRoutines.RoundToInt(offset.X));
            float centerY = (float)(anchor.Y + MathRoutines.RoundToInt(offset.Y));
            // left and right are the box edges used to line up rows under Left and Right
            // multi-line alignment.
            float halfWidth = (float)(normalisedBounds.Width / 2f);
            float left = centerX - halfWidth;
            float right = centerX + halfWidth;
            // Row positions worked out below are row centres, which matches this half-and-half
            // pivot given to every segment.
            ElvaRo.RenderingDefinitions.PointFloat pivotPosition = new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f);
            float angleRadians = SharpDX.MathUtil.DegreesToRadians((float)textAnnotation.m_dAngle);
            ElvaRo.RenderingDefinitions.RectangleRD rowBounds;
            rowBounds = new ElvaRo.RenderingDefinitions.RectangleRD();
            // rowY starts at the top edge of the box and walks down one row height per row.
            float rowY = centerY - normalisedBounds.Height / 2f;
            if (0 < textAnnotation.m_iRowCount)
            {
                rowBounds.Height = textAnnotation.m_fRowHeight;

                // Shadow pass, which runs only when a shadow style other than None is set.
                if (textAnnotation.m_textStyle.m_shadow.m_style != TextShadowStyle.None)
                {
                    for (int i = 0; i < textAnnotation.m_iRowCount; i++)
                    {
                        string text = textAnnotation.m_sRowStrings[i];
                        rowBounds.Width = textAnnotation.m_fRowWidths[i];
                        // The first row adds half a row height so rowY becomes a row centre.
                        // Example: top 0 and row height 20 give centres 10, 30 and 50 for three
                        // rows.
                        if (i == 0) { rowY += rowBounds.Height / 2f; }
                        if (textAnnotation.m_textStyle.m_textAlignmentMultiLine == AlignmentHorizontal.Left)
                        {
                            // Left alignment puts the row's left edge on the box's left edge;
                            // Right, below, puts its right edge on the box's right edge.
                            rowPosition = new ElvaRo.RenderingDefinitions.PointFloat(left + rowBounds.Width / 2f, rowY);
                        }
                        else if (textAnnotation.m_textStyle.m_textAlignmentMultiLine == AlignmentHorizontal.Right)
                        {
                            rowPosition = new ElvaRo.RenderingDefinitions.PointFloat(right - rowBounds.Width / 2f, rowY);
                        }
                        else
                        {
                            rowPosition = new ElvaRo.RenderingDefinitions.PointFloat(centerX, rowY);
                        }
                        rowY += rowBounds.Height;

                        // Skipped for multiples of 360 (720 % 360 is 0). Otherwise rowPosition is
                        // passed by ref with the annotation anchor and the angle, so it is moved
                        // about the anchor rather than about the box centre.
                        if (textAnnotation.m_dAngle % 360.0 != 0.0)
                        {
                            ElvaRo.WinForms.Charting.Axes.AxisRoundBase.petrn(anchor, ref rowPosition, angleRadians);
                        }

                        TextShadow textShadow = textAnnotation.m_textStyle.m_shadow;

                        if (textAnnotation.m_textStyle.m_shadow.m_style == TextShadowStyle.DropShadow)
                        {
                            // A drop shadow is a single copy shifted by the shadow's X and Y
                            // offset.
                            ElvaRo.RenderingDefinitions.PointFloat position = new ElvaRo.RenderingDefinitions.PointFloat(rowPosition.X + textShadow.m_offset.m_iX, rowPosition.Y + textShadow.m_offset.m_iY);
                            // A fresh copy goes by ref, so whatever the callee writes into it
                            // leaves rowBounds unchanged for the main text pass.
                            ElvaRo.RenderingDefinitions.RectangleRD shadowBounds = new ElvaRo.RenderingDefinitions.RectangleRD(rowBounds.Location, rowBounds.Size);

                            if (textAnnotation.m_bLayerGrouping)
                            {
                                textSegment = new global::tcwui(textAnnotation, null, text, position, textFormat, textAnnotation.m_textStyle.m_shadow.nvjes, global::tcwsy.ucyji, global::tcwsy.ucyji, textAnnotation.m_dAngle, ref shadowBounds);
                                textSegment.fppvz = pivotPosition;
                                textAnnotation.nvkzc.Add(textSegment);
                            }
                            else
                            {
                                oapkn.atqev(text, position, pivotPosition, textFormat, textAnnotation.m_textStyle.m_shadow.nvjes, textAnnotation.m_dAngle, ref shadowBounds);
                            }
                        }
                        else if (textAnnotation.m_textStyle.m_shadow.m_style == TextShadowStyle.HighContrast)
                        {
                            // Paired with offsetsY, these give the eight one-pixel neighbours
                            // (1,-1), (1,0), (1,1), (0,1), (-1,1), (-1,0), (-1,-1), (0,-1), so the
                            // shadow colour rings the row text.
                            int[] offsetsX = new int[]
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
                            int[] offsetsY = new int[]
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

                            // One shadow copy per neighbour, eight per row, each with its own
                            // bounds copy.
                            for (int j = 0; j < 8; j++)
                            {
                                ElvaRo.RenderingDefinitions.RectangleRD shadowBounds = new ElvaRo.RenderingDefinitions.RectangleRD(rowBounds.Location, rowBounds.Size);
                                ElvaRo.RenderingDefinitions.PointFloat position = new ElvaRo.RenderingDefinitions.PointFloat(rowPosition.X + offsetsX[j], rowPosition.Y + offsetsY[j]);

                                if (textAnnotation.m_bLayerGrouping)
                                {
                                    textSegment = new global::tcwui(textAnnotation, null, text, position, textFormat, textAnnotation.m_textStyle.m_shadow.nvjhe, global::tcwsy.ucyji, global::tcwsy.ucyji, textAnnotation.m_dAngle, ref shadowBounds);
                                    textSegment.fppvz = pivotPosition;
                                    textAnnotation.nvkzc.Add(textSegment);
                                }
                                else
                                {
                                    oapkn.atqev(text, position, pivotPosition, textFormat, textAnnotation.m_textStyle.m_shadow.nvjhe, textAnnotation.m_dAngle, ref shadowBounds);
                                }
                            }
                        }
                    }

                    // Resets rowY to the box top so the main pass lays out rows at the same places
                    // as the shadow pass.
                    rowY = (float)(centerY - normalisedBounds.Height / 2f);
                }

                // Main text pass, using the text style's own colour value instead of the shadow's.
                for (int i = 0; i < textAnnotation.m_iRowCount; i++)
                {
                    string text = textAnnotation.m_sRowStrings[i];
                    rowBounds.Width = textAnnotation.m_fRowWidths[i];
                    if (i == 0) { rowY += rowBounds.Height / 2f; }

                    if (textAnnotation.m_textStyle.m_textAlignmentMultiLine == AlignmentHorizontal.Left)
                    {
                        rowPosition = new ElvaRo.RenderingDefinitions.PointFloat(left + rowBounds.Width / 2f, rowY);
                    }
                    else if (textAnnotation.m_textStyle.m_textAlignmentMultiLine == AlignmentHorizontal.Right)
                    {
                        rowPosition = new ElvaRo.RenderingDefinitions.PointFloat(right - rowBounds.Width / 2f, rowY);
                    }
                    else
                    {
                        rowPosition = new ElvaRo.RenderingDefinitions.PointFloat(centerX, rowY);
                    }
                    // rowY moves on before the blank check, so blank or whitespace rows still take
                    // up a row height and later rows keep their places.
                    rowY += rowBounds.Height;

                    // Whitespace-only rows get no segment and no drawing call.
                    if (!string.IsNullOrWhiteSpace(text))
                    {
                        if (textAnnotation.m_dAngle % 360.0 != 0.0)
                        {
                            ElvaRo.WinForms.Charting.Axes.AxisRoundBase.petrn(anchor, ref rowPosition, angleRadians);
                        }

                        if (textAnnotation.m_bLayerGrouping)
                        {
                            // Unlike the shadow passes, rowBounds itself goes by ref here.
                            textSegment = new global::tcwui(textAnnotation, null, text, rowPosition, textFormat, textAnnotation.m_textStyle.nvjes, global::tcwsy.ucyji, global::tcwsy.ucyji, textAnnotation.m_dAngle, ref rowBounds);
                            textSegment.fppvz = pivotPosition;
                            textAnnotation.nvkzc.Add(textSegment);
                        }
                        else
                        {
                            oapkn.atqev(text, rowPosition, pivotPosition, textFormat, textAnnotation.m_textStyle.nvjes, textAnnotation.m_dAngle, ref rowBounds);
                        }
                    }
                }
            }
        }
        #endregion TextAnnotation handling

        #region Bands handling

        /// <summary>
        /// Draws a band's title. For X-bound bands, bandBounds starts as oapkr and is replaced only
        /// by a wider nvjuf rectangle, so it ends as the widest of them and the earliest wins on
        /// ties. Other bands use nvjuh.
        /// </summary>
        void qbujx(ElvaRo.WinForms.Charting.SeriesXY.Band band, ElvaRo.RenderingDefinitions.RectangleRD clippingBounds)
        {
            int x = 0;
            int y = 0;
            Alignment horizontalAlignment;
            Alignment verticalAlignment;
            ElvaRo.RenderingDefinitions.PointFloat position;
            ElvaRo.RenderingDefinitions.RectangleRD bandBounds = oapkr;
            
            if (band.m_enumBinding == AxisBinding.XAxis)
            {
                foreach (ElvaRo.RenderingDefinitions.RectangleRD bandPosition in band.nvjuf)
                {
                    if (bandBounds.Width < bandPosition.Width)
                    {
                        bandBounds = bandPosition;
                    }
                }
            }
            else
            {
                bandBounds = band.nvjuh;
            }

            // Left puts the title just inside the left border and passes Alignment.Far; Right
            // mirrors this with Near. Example: X 100, border 2 gives x = 102 + 1 = 103.
            if (band.m_title.m_enumHorizAlign == AlignmentHorizontal.Left)
            {
                x = MathRoutines.RoundToInt(bandBounds.X + band.m_dBorderWidth) + 1;
                horizontalAlignment = Alignment.Far;
            }
            else if (band.m_title.m_enumHorizAlign == AlignmentHorizontal.Center)
            {
                x = MathRoutines.RoundToInt(bandBounds.X + bandBounds.Width / 2f);
                horizontalAlignment = Alignment.Center;
            }
            else
            {
                // Example: X 100, width 50, border 2 gives x = 148 - 1 = 147.
                x = MathRoutines.RoundToInt(bandBounds.X + bandBounds.Width - band.m_dBorderWidth) - 1;
                horizontalAlignment = Alignment.Near;
            }

            // The same rule applies vertically: Top uses Far at the inner top edge, Bottom uses
            // Near at the inner bottom edge, and Center uses the middle.
            if (band.m_title.m_enumVertAlign == AlignmentVertical.Top)
            {
                y = MathRoutines.RoundToInt(bandBounds.Y + band.m_dBorderWidth) + 1;
                verticalAlignment = Alignment.Far;
            }
            else if (band.m_title.m_enumVertAlign == AlignmentVertical.Center)
            {
                y = MathRoutines.RoundToInt(bandBounds.Y + bandBounds.Height / 2f);
                verticalAlignment = Alignment.Center;
            }
            else
            {
                y = MathRoutines.RoundToInt(bandBounds.Y + bandBounds.Height - band.m_dBorderWidth) - 1;
                verticalAlignment = Alignment.Near;
            }

            // The title's own offset is added after the edge placement.
            x += band.m_title.m_offset.m_iX;
            y += band.m_title.m_offset.m_iY;
            position = new ElvaRo.RenderingDefinitions.PointFloat(x, y);

            // When nvjfy is set, qbukk supplies the position instead and may change both
            // alignments through ref.
            if (band.m_title.nvjfy)
            {
                position = qbukk(band.m_title, ref verticalAlignment, ref horizontalAlignment);
            }

            // The title's text format is copied with its lckit value scaled by 0.9, so 10 becomes
            // 9.
            global::tcwut textFormat = new global::tcwut(band.m_title.nvjet, band.m_title.nvjet.lckit * 0.9f);
            List<global::tcwui> segments = new List<global::tcwui>();
            // nvjtv is swapped for the size measured with the scaled format while segments are
            // built. The original is restored before the segments are sent.
            ElvaRo.RenderingDefinitions.RectangleRD tmpRect = band.m_title.nvjtv;
            band.m_title.nvjtv = oapfv.Invoke(band.m_title.m_strTitleText, textFormat);
            global::tcwui textSegment = new global::tcwui(band.m_title, band.m_title, band.m_title.m_strTitleText, position, textFormat, band.m_title.nvjes, (global::tcwsy)((int)horizontalAlignment), (global::tcwsy)((int)verticalAlignment), band.m_title.m_dAngle, ref band.m_title.nvjtv);
            textSegment.fppvw = oapfv.Invoke(band.m_title.m_strTitleText, textFormat);
            // Shadow segments go into the list ahead of the title segment, so they are sent first.
            segments.AddRange(band.m_title.m_shadow.ufraw(textSegment));
            segments.Add(textSegment);
            ElvaRo.RenderingDefinitions.PointFloat titleCenter = qbtxw(textSegment, oapfv);
            // The title rectangle is centred on the point qbtxw returns for the built segment,
            // using the measured size.
            ElvaRo.RenderingDefinitions.RectangleRD titleBounds = new ElvaRo.RenderingDefinitions.RectangleRD(titleCenter.X - band.m_title.nvjtv.Width / 2f, titleCenter.Y - band.m_title.nvjtv.Height / 2f, band.m_title.nvjtv.Width, band.m_title.nvjtv.Height);
            // qbukn is given the centred title rectangle, a centre pivot and the title's fill,
            // limiting flag, angle and border settings before any text is sent.
            qbukn(titleBounds, new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f), band.m_title.m_fill, band.m_title.m_bLimitInsideGraphMargins, m_viewXY.nvjlz, band.m_title.m_dAngle, band.m_title.m_border.m_style, (float)band.m_title.m_border.m_dWidth, band.m_title.m_border.nvjel, band.m_title.m_border.nvjem);
            // The current clip is saved here and put back after the segments are sent, so later
            // drawing does not inherit the band clip.
            ElvaRo.RenderingDefinitions.RectangleRD previousClip = oapkn.atqeo();
            
            // Limited titles use the plotting area's vertical extent. Y-bound bands get the whole
            // plotting area, and X-bound bands take their horizontal extent from clippingBounds.
            if (band.m_title.m_bLimitInsideGraphMargins)
            {
                ElvaRo.RenderingDefinitions.RectangleRD plottingBounds = m_viewXY.nvjly;

                if (band.m_enumBinding == AxisBinding.YAxis)
                {
                    oapkn.atqep(plottingBounds);
                }
                else
                {
                    oapkn.atqep(new ElvaRo.RenderingDefinitions.RectangleRD(clippingBounds.X, plottingBounds.Y, clippingBounds.Width, plottingBounds.Height));
                }
            }
            else if (band.m_enumBinding == AxisBinding.XAxis)
            {
                // Unlimited X-band titles are clipped horizontally to clippingBounds and
                // vertically from 0 to oapch. Other unlimited titles use oapkr.
                oapkn.atqep(new ElvaRo.RenderingDefinitions.RectangleRD(clippingBounds.X, 0f, clippingBounds.Width, oapch));
            }
            else
            {
                oapkn.atqep(oapkr);
            }
            
            band.m_title.nvjtv = tmpRect;
            oapkn.atqen(segments);
            oapkn.atqep(previousClip);
        }
        #endregion Bands handling

        #region Axis

        /// <summary>
        /// Only does anything when the major grid exists and is visible. It then passes the top
        /// margin and plotting height as the vertical span to qbujz.
        /// </summary>
        void qbujy(ElvaRo.WinForms.Charting.Axes.AxisX axisX, int axisXDimension, int xAxisTickTransformData, double minValAxis, double maxAxisValue, int plottingDirection, global::tcxab ignoredArea)
        {
            if (axisX.m_majorGrid == null || !axisX.m_majorGrid.m_bVisible)
            {
                return;
            }

            List<global::tcwui> textSegmentsBG = new List<global::tcwui>();
            List<global::tcwui> textSegments = new List<global::tcwui>();
            List<global::tcwui> textSegmentsAxisRect = new List<global::tcwui>();

            // The three lists are created empty for this call and are not read afterwards here.
            qbujz(axisX, axisXDimension, xAxisTickTransformData, m_viewXY.m_iMarginTop, m_viewXY.nvjly.Height, 0, minValAxis, maxAxisValue, false, false, false, true, false, ref textSegmentsBG, ref textSegments, ref textSegmentsAxisRect, ignoredArea);
        }
        #endregion Axis
    }
}
