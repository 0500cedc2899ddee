/*
 * Draws the chart's own title and the titles of the series in an XY view, building PaintedTitle
 * entries and handing them to mtuzw for output. mtvug handles the single chart title: it
 * remeasures the title for the duration of the call, centres a rectangle on the point mtvij
 * returns, passes that rectangle to mtvvq and sends the shadow entries plus the title to mttdr as
 * one list. mtvuh walks each Y axis and its series, picks a placement mode for each series title,
 * and computes an anchor for aligned titles. It then records a rectangle on the title and sorts
 * drawable titles into three lists, which are drawn at the end under different rectangles set
 * through mttdv. Both methods replace a title's mtsnr with a fresh measurement and put the saved
 * value back afterwards. mtvuh also reports titles to m_viewXY.m_autoLabelLocator as auto-located
 * items, as fixed painted titles, or through mtxqz and mtxpx.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.WPF.ChartingMVVM.Views;

namespace ElvaRo.WPF.ChartingMVVM
{
    public sealed partial class LanneRen : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Draws the chart title only when m_title exists and is visible; otherwise nothing is sent
        /// to mtuzw and mtusf is left untouched.
        /// </summary>
        private void mtvug(ViewBase view)
        {
            if (m_title != null && m_title.m_bVisible)
            {
                // The rectangle in mtvaa is set on mtuzw before anything is built, so the title's
                // drawing below happens with that rectangle in effect.
                mtuzw.mttdv(mtvaa);
                // mtusf holds the result of mtvww for this view only while the title is built; its
                // mttnd supplies the anchor point and its mtwum and mtwul supply the two
                // alignments passed to PaintedTitle.
                mtusf = mtvww(view);
                List<PaintedTitle> shapes = new List<PaintedTitle>();
                // mtsnr is overwritten with a fresh measurement of the current text and font, so
                // the stored value is kept here and put back once drawing is done.
                RectangleRD savedRect = m_title.mtsnr;
                m_title.mtsnr = mtuvd(m_title.m_strTitleText, m_title.mtsaa);
                // The constructor receives mtsnr by ref, so it works on the measurement just made
                // rather than the saved value; the casts turn mtusf's alignment values into
                // TitleAlignment.
                PaintedTitle paintedTitle = new PaintedTitle((IPropertyIconSource)m_title, (TitleBase)m_title, m_title.m_strTitleText, mtusf.mttnd, m_title.mtsaa, m_title.mtsnw, (TitleAlignment)mtusf.mtwum, (TitleAlignment)mtusf.mtwul, m_title.m_dAngle, ref m_title.mtsnr);
                // mtsoa gets the same measured rectangle, so the painted entry and the title agree
                // before mtvij computes the centre.
                paintedTitle.mtsoa = m_title.mtsnr;
                // mtvij receives mtuvd itself as a delegate, so it can measure text on its own
                // while working out the centre of the painted title.
                RenderingDefinitions.PointFloat center = mtvij(paintedTitle, mtuvd);
                // The rectangle is centred on that point: for a centre of (400, 30) and a measured
                // size of 120 by 20 it spans 340 to 460 horizontally and 20 to 40 vertically.
                RectangleRD titleRect = new RectangleRD(center.X - ((float)m_title.mtsnr.Width / 2), center.Y - ((float)m_title.mtsnr.Height / 2), m_title.mtsnr.Width, m_title.mtsnr.Height);
                // mtvvq gets the rectangle with a (0.5, 0.5) pivot plus the fill, angle and border
                // settings; false and RectangleRD.Empty stand where mtvuh passes its margin flag
                // and the view's mtxxn rectangle.
                mtvvq(titleRect, new RenderingDefinitions.PointFloat(0.5f, 0.5f), m_title.m_fill, false, RectangleRD.Empty, m_title.m_dAngle, m_title.m_border.m_style, (float)m_title.m_border.m_dWidth, m_title.m_border.mtubx, m_title.m_border.mtuby);
                // Shadow entries from mtxcn are added before the title, so they come first in the
                // list given to mttdr.
                shapes.AddRange(m_title.m_shadow.mtxcn(paintedTitle));
                shapes.Add(paintedTitle);
                mtuzw.mttdr(shapes);
                // Putting back the saved rectangle keeps the remeasurement local to this drawing
                // pass.
                m_title.mtsnr = savedRect;
                // Clearing mtusf means it is only non-null while this block runs.
                mtusf = null;
            }
        }

        /// <summary>
        /// Processes the series titles of the XY view axis by axis; the position and alignment
        /// variables are declared once outside the loops, so a series that does not set them sees
        /// the values left by the previous series.
        /// </summary>
        private void mtvuh()
        {
            float posX = 0;
            float posY = 0;
            Alignment vertAlign = Alignment.Center;
            Alignment horizAlign = Alignment.Center;
            RenderingDefinitions.PointFloat position = new RenderingDefinitions.PointFloat(0, 0);
            List<PaintedTitle> shapes = new List<PaintedTitle>();
            // Titles go into one of three lists: shapes is drawn in one call with no rectangle
            // change, shapesInsideMargins under m_viewXY.mtxxm, and shapesInStackSegment one title
            // at a time under its own axis segment.
            List<PaintedTitle> shapesInsideMargins = new List<PaintedTitle>();
            List<PaintedTitle> shapesInStackSegment = new List<PaintedTitle>();
            // targetShapes points at the list chosen for the current series; it is only reassigned
            // for the first group of series types and for constant lines.
            List<PaintedTitle> targetShapes = shapes;
            // If m_listYAxes is null, no series title is handled and the three lists stay empty,
            // so nothing is sent to mtuzw.
            if (m_viewXY.m_listYAxes != null)
            {
                foreach (AxisY axisY in m_viewXY.m_listYAxes)
                {
                    // Series are handled in axis order and, within an axis, in the order
                    // GetSeriesOfAxisY returns them; that is the order titles enter the lists.
                    IList<SeriesBaseXY> seriesList = m_viewXY.GetSeriesOfAxisY(axisY);
                    float segmentTop, segmentHeight;
                    // segmentTop and segmentHeight bound the vertical band of this axis; aligned
                    // titles are placed against it and stack-limited titles are cut to it.
                    axisY.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);

                    foreach (SeriesBaseXY series in seriesList)
                    {
                        // title stays null for series types not matched below, which skips the
                        // shared drawing block.
                        BorderedFilledTitle title = null;
                        // limitInsideMargins defaults to true and is overwritten only for aligned
                        // titles of the first group and for constant lines.
                        bool limitInsideMargins = true;
                        if (series.m_bVisible)
                        {
                            // When muant reports false for this view, muegn is called first, so
                            // the series is prepared before its axes are checked.
                            if (!series.muant(m_viewXY))
                            {
                                series.muegn(m_viewXY);
                            }
                            // A visible series whose X or Y axis check fails stops the whole pass
                            // with a ChartException, so none of the title lists is drawn for that
                            // call.
                            if (!m_viewXY.mtybr(series))
                            {
                                throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "Bad Axis X Index", false);
                            }
                            if (!m_viewXY.mtybs(series))
                            {
                                throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "Bad Axis Y Index", false);
                            }
                            // notDrawnHere marks polygon and band titles: they still get a
                            // rectangle in mtznt and go through the locator steps, but are never
                            // added to a drawing list.
                            bool notDrawnHere = false;
                            TitlePlacement placement = TitlePlacement.Undefined;
                            LabelTransformation font;
                            RectangleRD savedRect;
                            PaintedTitle paintedTitle;
                            RenderingDefinitions.PointFloat center;
                            RectangleRD titleRect;
                            // The first group: all six types keep their title in an m_title of
                            // type SeriesTitle and share the same list selection and alignment
                            // rules.
                            if (series is PointLineSeriesBase || series is BarSeries || series is StockSeries || series is IntensitySeriesBase || series is LineCollection || series is BlockSeriesBase)
                            {
                                SeriesTitle seriesTitle = null;
                                if (series is PointLineSeriesBase)
                                {
                                    seriesTitle = ((PointLineSeriesBase)series).m_title;
                                }
                                else if (series is BarSeries)
                                {
                                    seriesTitle = ((BarSeries)series).m_title;
                                }
                                else if (series is StockSeries)
                                {
                                    seriesTitle = ((StockSeries)series).m_title;
                                }
                                else if (series is IntensitySeriesBase)
                                {
                                    seriesTitle = ((IntensitySeriesBase)series).m_title;
                                }
                                else if (series is LineCollection)
                                {
                                    seriesTitle = ((LineCollection)series).m_title;
                                }
                                else if (series is BlockSeriesBase)
                                {
                                    seriesTitle = ((BlockSeriesBase)series).m_title;
                                }
                                // Limiting Y to the stack segment takes precedence over limiting
                                // inside the graph margins; a series with both flags goes to the
                                // stack segment list.
                                if (series.m_bLimitYToStackSegment)
                                {
                                    targetShapes = shapesInStackSegment;
                                }
                                else if (seriesTitle.m_bLimitInsideGraphMargins)
                                {
                                    targetShapes = shapesInsideMargins;
                                }
                                else
                                {
                                    targetShapes = shapes;
                                }
                                // A hidden title is skipped, but when auto placement is on,
                                // point-line, line-collection and block series are still passed to
                                // mtxpx; bar, stock and intensity series are not.
                                if (!seriesTitle.m_bVisible)
                                {
                                    if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
                                    {
                                        if (series is PointLineSeriesBase)
                                        {
                                            m_viewXY.m_autoLabelLocator.mtxpx(series as PointLineSeriesBase);
                                        }
                                        else if (series is LineCollection)
                                        {
                                            m_viewXY.m_autoLabelLocator.mtxpx(series as LineCollection);
                                        }
                                        else if (series is BlockSeriesBase)
                                        {
                                            m_viewXY.m_autoLabelLocator.mtxpx(series as BlockSeriesBase);
                                        }
                                    }
                                    continue;
                                }
                                title = seriesTitle;
                                // mtwmu wins and gives UserPositioned; otherwise, with the
                                // locator's auto placement on, a title with m_bAutoPlacement
                                // becomes AutoLocked if its position is locked and Auto if not;
                                // any other case is Aligned.
                                if (seriesTitle.mtwmu)
                                {
                                    placement = TitlePlacement.UserPositioned;
                                }
                                else
                                {
                                    if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
                                    {
                                        if (seriesTitle.m_bAutoPlacement)
                                        {
                                            if (seriesTitle.m_bLockAutoPosition)
                                            {
                                                placement = TitlePlacement.AutoLocked;
                                            }
                                            else
                                            {
                                                placement = TitlePlacement.Auto;
                                            }
                                        }
                                        else
                                        {
                                            placement = TitlePlacement.Aligned;
                                        }
                                    }
                                    else
                                    {
                                        placement = TitlePlacement.Aligned;
                                    }
                                }
                                // Only aligned titles get an anchor computed here; the other modes
                                // get theirs later from mtvvn, from the locked data, or not at all
                                // in this method.
                                if (placement == TitlePlacement.Aligned)
                                {
                                    // An outer border moves the anchor inward from the edge by the
                                    // border width; a centred axis gets no such shift.
                                    bool outerBorder = seriesTitle.m_border.m_style == BorderType.Outer;
                                    float borderWidth = (float)seriesTitle.m_border.m_dWidth;
                                    limitInsideMargins = seriesTitle.m_bLimitInsideGraphMargins;
                                    posX = 0;
                                    posY = 0;
                                    // The horizontal setting maps to the opposite Alignment at the
                                    // anchor: Left puts the anchor just inside the left margin
                                    // with Alignment.Far, Right just inside the right edge with
                                    // Alignment.Near.
                                    if (seriesTitle.m_enumHorizAlign == AlignmentHorizontal.Left)
                                    {
                                        posX = m_viewXY.m_iMarginLeft + 1;
                                        if (outerBorder)
                                        {
                                            posX += borderWidth;
                                        }
                                        horizAlign = Alignment.Far;
                                    }
                                    else if (seriesTitle.m_enumHorizAlign == AlignmentHorizontal.Center)
                                    {
                                        // Centre X is the midpoint between the left margin and
                                        // mturc minus the right margin; with margins 60 and 20 and
                                        // mturc 800 it gives (60 + 800 - 20) / 2 = 420.
                                        posX = (m_viewXY.m_iMarginLeft + mturc - m_viewXY.m_iMarginRight) / 2;
                                        horizAlign = Alignment.Center;
                                    }
                                    else
                                    {
                                        // With mturc 800, a right margin of 20 and an outer
                                        // 2-pixel border, posX = 800 - 20 - 1 - 2 = 777.
                                        posX = mturc - m_viewXY.m_iMarginRight - 1;
                                        if (outerBorder)
                                        {
                                            posX -= borderWidth;
                                        }
                                        horizAlign = Alignment.Near;
                                    }
                                    // Vertical placement uses this axis's segment rather than the
                                    // whole graph, so each stacked axis has its titles within its
                                    // own band; Top maps to Far and Bottom to Near.
                                    if (seriesTitle.m_enumVertAlign == AlignmentVertical.Top)
                                    {
                                        posY = segmentTop;
                                        if (outerBorder)
                                        {
                                            posY += borderWidth;
                                        }
                                        vertAlign = Alignment.Far;
                                    }
                                    else if (seriesTitle.m_enumVertAlign == AlignmentVertical.Center)
                                    {
                                        // The midpoint is skipped only for a PolygonSeries with
                                        // centred horizontal alignment, in which case posY keeps
                                        // the 0 set above.
                                        if (!(series is PolygonSeries) || seriesTitle.m_enumHorizAlign != AlignmentHorizontal.Center)
                                        {
                                            // For a segment starting at 50 with height 300 the
                                            // midpoint is (50 + 50 + 300) / 2 = 200.
                                            posY = (segmentTop + segmentTop + segmentHeight) / 2;
                                        }
                                        vertAlign = Alignment.Center;
                                    }
                                    else
                                    {
                                        posY = segmentTop + segmentHeight;
                                        if (outerBorder)
                                        {
                                            posY -= borderWidth;
                                        }
                                        vertAlign = Alignment.Near;
                                    }
                                    // The user offset is added after the alignment and border
                                    // steps, so it shifts the final anchor in pixels.
                                    posX += seriesTitle.m_offset.m_iX;
                                    posY += seriesTitle.m_offset.m_iY;
                                    position = new RenderingDefinitions.PointFloat(posX, posY);
                                }
                            }
                            else if (series is PolygonSeries)
                            {
                                // Polygon titles get a placement mode but no anchor here;
                                // targetShapes is not changed for them.
                                notDrawnHere = true;
                                placement = TitlePlacement.Undefined;
                                PolygonSeriesTitle polygonTitle = ((PolygonSeries)series).m_title;
                                if (!polygonTitle.m_bVisible)
                                {
                                    continue;
                                }
                                title = polygonTitle;
                                if (polygonTitle.mtwmu)
                                {
                                    placement = TitlePlacement.UserPositioned;
                                }
                                else
                                {
                                    if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
                                    {
                                        if (polygonTitle.m_bAutoPlacement)
                                        {
                                            if (polygonTitle.m_bLockAutoPosition)
                                            {
                                                placement = TitlePlacement.AutoLocked;
                                            }
                                            else
                                            {
                                                placement = TitlePlacement.Auto;
                                            }
                                        }
                                        else
                                        {
                                            placement = TitlePlacement.Aligned;
                                        }
                                    }
                                    else
                                    {
                                        placement = TitlePlacement.Aligned;
                                    }
                                }
                            }
                            else if (series is ConstantLine)
                            {
                                ConstantLine constantLine = (ConstantLine)series;
                                SeriesTitle lineTitle = constantLine.m_title;
                                if (!lineTitle.m_bVisible)
                                {
                                    continue;
                                }

                                // Constant lines use the same list selection as the first group,
                                // with stack segment limiting taking precedence.
                                if (series.m_bLimitYToStackSegment)
                                {
                                    targetShapes = shapesInStackSegment;
                                }
                                else if (lineTitle.m_bLimitInsideGraphMargins)
                                {
                                    targetShapes = shapesInsideMargins;
                                }
                                else
                                {
                                    targetShapes = shapes;
                                }
                                title = lineTitle;
                                // Unlike the first group, limitInsideMargins is taken from the
                                // title for every placement mode, not only Aligned.
                                limitInsideMargins = lineTitle.m_bLimitInsideGraphMargins;
                                if (lineTitle.mtwmu)
                                {
                                    placement = TitlePlacement.UserPositioned;
                                }
                                else
                                {
                                    if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
                                    {
                                        if (lineTitle.m_bAutoPlacement)
                                        {
                                            if (lineTitle.m_bLockAutoPosition)
                                            {
                                                placement = TitlePlacement.AutoLocked;
                                            }
                                            else
                                            {
                                                placement = TitlePlacement.Auto;
                                            }
                                        }
                                        else
                                        {
                                            placement = TitlePlacement.Aligned;
                                        }
                                    }
                                    else
                                    {
                                        placement = TitlePlacement.Aligned;
                                    }
                                }
                                if (placement == TitlePlacement.Aligned)
                                {
                                    if (lineTitle.m_enumHorizAlign == AlignmentHorizontal.Left)
                                    {
                                        posX = m_viewXY.m_iMarginLeft + 1;
                                        if(lineTitle.m_border.m_style==BorderType.Outer)
                                        {
                                            posX += (float)lineTitle.m_border.m_dWidth;
                                        }
                                        horizAlign = Alignment.Far;
                                    }
                                    else if (lineTitle.m_enumHorizAlign == AlignmentHorizontal.Center)
                                    {
                                        posX = (m_viewXY.m_iMarginLeft + mturc - m_viewXY.m_iMarginRight) / 2;
                                        horizAlign = Alignment.Center;
                                    }
                                    else
                                    {
                                        posX = mturc - m_viewXY.m_iMarginRight - 1;
                                        if (lineTitle.m_border.m_style == BorderType.Outer)
                                        {
                                            posX -= (float)lineTitle.m_border.m_dWidth;
                                        }
                                        horizAlign = Alignment.Near;
                                    }
                                    // The Y anchor is the line's own value mapped through
                                    // mtwmw.mucxg within this segment and passed through
                                    // MathRoutines.mtwlg, so the title follows the line rather
                                    // than the segment edges.
                                    posY = (float)MathRoutines.mtwlg(constantLine.mtwmw.mucxg(constantLine.m_dValue, segmentTop, segmentHeight));
                                    // The vertical mapping is the reverse of the first group's:
                                    // Top gives Alignment.Near and Bottom gives Alignment.Far at
                                    // the line's Y, with an outer border shifting the anchor down
                                    // for Top and up for Bottom.
                                    if (lineTitle.m_enumVertAlign == AlignmentVertical.Top)
                                    {
                                        vertAlign = Alignment.Near;
                                        if (lineTitle.m_border.m_style == BorderType.Outer)
                                        {
                                            posY += (float)lineTitle.m_border.m_dWidth;
                                        }
                                    }
                                    else if (lineTitle.m_enumVertAlign == AlignmentVertical.Center)
                                    {
                                        vertAlign = Alignment.Center;
                                    }
                                    else
                                    {
                                        vertAlign = Alignment.Far;
                                        if (lineTitle.m_border.m_style == BorderType.Outer)
                                        {
                                            posY -= (float)lineTitle.m_border.m_dWidth;
                                        }
                                    }
                                    // For a stack-limited line, a title whose anchor lies more
                                    // than half its height outside the segment is skipped; for
                                    // segment 100 to 300 and height 20, anchors from 90 to 310 are
                                    // kept and 320 is dropped.
                                    if (constantLine.m_bLimitYToStackSegment)
                                    {
                                        LabelTransformation titleFont = title.mtsaa;
                                        // The half-height test needs a size, so an empty mtsnr is
                                        // filled with a measurement in the title's own font; that
                                        // value stays on the title and is what gets saved and
                                        // restored below.
                                        if (title.mtsnr == RectangleRD.Empty)
                                        {
                                            title.mtsnr = mtuvd(title.m_strTitleText, titleFont);
                                        }
                                        float halfHeight = (float)title.mtsnr.Height / 2.0f;
                                        // The test uses posY before the user offset is added.
                                        if (posY < segmentTop - halfHeight || segmentTop + segmentHeight + halfHeight < posY)
                                        {
                                            continue;
                                        }
                                    }
                                    posX += lineTitle.m_offset.m_iX;
                                    posY += lineTitle.m_offset.m_iY;
                                    position = new RenderingDefinitions.PointFloat(posX, posY);
                                }
                            }
                            else if (series is Band)
                            {
                                // Band titles, like polygon titles, only get a placement mode here
                                // and are never added to a drawing list.
                                notDrawnHere = true;
                                SeriesTitle bandTitle = ((Band)series).m_title;
                                if (!bandTitle.m_bVisible)
                                {
                                    continue;
                                }
                                title = bandTitle;
                                if (bandTitle.mtwmu)
                                {
                                    placement = TitlePlacement.UserPositioned;
                                }
                                else
                                {
                                    if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
                                    {
                                        if (bandTitle.m_bAutoPlacement)
                                        {
                                            if (bandTitle.m_bLockAutoPosition)
                                            {
                                                placement = TitlePlacement.AutoLocked;
                                            }
                                            else
                                            {
                                                placement = TitlePlacement.Auto;
                                            }
                                        }
                                        else
                                        {
                                            placement = TitlePlacement.Aligned;
                                        }
                                    }
                                    else
                                    {
                                        placement = TitlePlacement.Aligned;
                                    }
                                }
                            }
                            // Every branch that sets title has already skipped hidden titles, so
                            // this block runs for each visible title of a handled type.
                            if (title != null && title.m_bVisible)
                            {
                                // User-positioned titles are reported with mtxqz and, for
                                // point-line, line-collection and block series, with mtxpx, but
                                // only while auto placement is on.
                                if (placement == TitlePlacement.UserPositioned && m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
                                {
                                    m_viewXY.m_autoLabelLocator.mtxqz(title);
                                    if (series is PointLineSeriesBase)
                                    {
                                        m_viewXY.m_autoLabelLocator.mtxpx(series as PointLineSeriesBase);
                                    }
                                    else if (series is LineCollection)
                                    {
                                        m_viewXY.m_autoLabelLocator.mtxpx(series as LineCollection);
                                    }
                                    else if (series is BlockSeriesBase)
                                    {
                                        m_viewXY.m_autoLabelLocator.mtxpx(series as BlockSeriesBase);
                                    }
                                }
                                // Series titles are measured and drawn with a new
                                // LabelTransformation built from the title's font with mtpwr
                                // scaled by 0.9; a value of 10 becomes 9.
                                font = new LabelTransformation(title.mtsaa, title.mtsaa.mtpwr * 0.9f);
                                // As in mtvug, mtsnr holds the measurement in this font for the
                                // rest of the block and is restored after the painted title is
                                // built.
                                savedRect = title.mtsnr;
                                title.mtsnr = mtuvd(title.m_strTitleText, font);
                                if (placement == TitlePlacement.UserPositioned)
                                {
                                    // mtvvn returns the user position and may change both
                                    // alignment variables through the refs.
                                    position = mtvvn(title, ref vertAlign, ref horizAlign);
                                }
                                else if (placement == TitlePlacement.AutoLocked)
                                {
                                    // A locked auto position is converted from the stored mtznc
                                    // values through mtwmv.mtyav and mtwmw.mucxg, truncated to
                                    // whole pixels, and the title is centred on that point.
                                    position.X = (int)series.mtwmv.mtyav(title.mtznc.mtpzo, false, null);
                                    position.Y = (int)series.mtwmw.mucxg(title.mtznc.mtpzp, segmentTop, segmentHeight);
                                    horizAlign = Alignment.Center;
                                    vertAlign = Alignment.Center;
                                }

                                // Auto titles get no position in this method; position holds
                                // whatever the variable last had, and such titles are not drawn
                                // here but handed to mttqv.
                                paintedTitle = new PaintedTitle(series, title, title.m_strTitleText, position, font, title.mtsnw, (TitleAlignment)horizAlign, (TitleAlignment)vertAlign, title.m_dAngle, ref title.mtsnr);
                                paintedTitle.mtsoa = mtuvd(title.m_strTitleText, font);
                                center = mtvij(paintedTitle, mtuvd);
                                // The centre from mtvij and the measured size give the title's
                                // rectangle, built the same way as in mtvug.
                                titleRect = new RectangleRD(center.X - ((float)title.mtsnr.Width / 2), center.Y - ((float)title.mtsnr.Height / 2), title.mtsnr.Width, title.mtsnr.Height);
                                // mtznt keeps the rectangle with each part truncated, e.g. left
                                // 12.7 and width 40.9 become 12 and 40; it is read below as the
                                // rectangle for auto-located items.
                                title.mtznt = new RectangleRD((float)(int)titleRect.Left, (float)(int)titleRect.Top, (float)(int)titleRect.Width, (float)(int)titleRect.Height);
                                // Only Aligned, AutoLocked and UserPositioned titles of the first
                                // group and of constant lines reach the drawing lists.
                                if (!notDrawnHere && placement != TitlePlacement.Auto)
                                {
                                    // The rectangle read with mttdu is narrowed vertically to the
                                    // segment for stack-limited series while mtvvq runs, and set
                                    // back right after.
                                    RectangleRD clipRect = mtuzw.mttdu();
                                    if (series.m_bLimitYToStackSegment)
                                    {
                                        mtuzw.mttdv(new RectangleRD(clipRect.X, segmentTop, clipRect.Width, segmentHeight));
                                    }
                                    // Unlike in mtvug, the limitInsideMargins flag and the view's
                                    // mtxxn rectangle are passed to mtvvq.
                                    mtvvq(titleRect, new RenderingDefinitions.PointFloat(0.5f, 0.5f), title.m_fill, limitInsideMargins, m_viewXY.mtxxn, title.m_dAngle, title.m_border.m_style, (float)title.m_border.m_dWidth, title.m_border.mtubx, title.m_border.mtuby);
                                    // When this title is the one held in m_viewXY.mtxni.mtsbb and
                                    // highlighting is not None, the painted entry's mtsnw is
                                    // replaced by mtvpy's result; the title's own mtsnw is not
                                    // changed.
                                    if (title == m_viewXY.mtxni.mtsbb && title.m_mouseHighlight != PointHighlightStyle.None)
                                    {
                                        paintedTitle.mtsnw = mtvpy(title);
                                    }
                                    if (series.m_bLimitYToStackSegment)
                                    {
                                        mtuzw.mttdv(clipRect);
                                    }
                                    // Shadow entries go before the title, so within the chosen
                                    // list they come first.
                                    targetShapes.AddRange(title.m_shadow.mtxcn(paintedTitle));
                                    targetShapes.Add(paintedTitle);
                                }
                                else
                                {
                                    // A null paintedTitle keeps this title from being passed to
                                    // mtxpw below.
                                    paintedTitle = null;
                                }
                                // Restoring mtsnr keeps the remeasurement local; mtznt, set above,
                                // still holds the rectangle computed in this pass.
                                title.mtsnr = savedRect;
                                BorderedTitleOnChartAutoLocated autoLocated = null;
                                // locatedRect is a new rectangle built from mtznt so it can be
                                // passed by ref to a new PaintedTitle without passing the title's
                                // field itself.
                                RectangleRD locatedRect = new RectangleRD(title.mtznt.Location, title.mtznt.Size);
                                if (series is PointLineSeriesBase || series is BarSeries || series is StockSeries || series is IntensitySeriesBase || series is LineCollection || series is BlockSeriesBase)
                                {
                                    SeriesTitle autoTitle = null;
                                    if (series is PointLineSeriesBase)
                                    {
                                        autoTitle = ((PointLineSeriesBase)series).m_title;
                                    }
                                    else if (series is BarSeries)
                                    {
                                        autoTitle = ((BarSeries)series).m_title;
                                    }
                                    else if (series is StockSeries)
                                    {
                                        autoTitle = ((StockSeries)series).m_title;
                                    }
                                    else if (series is IntensitySeriesBase)
                                    {
                                        autoTitle = ((IntensitySeriesBase)series).m_title;
                                    }
                                    else if (series is LineCollection)
                                    {
                                        autoTitle = ((LineCollection)series).m_title;
                                    }
                                    else if (series is BlockSeriesBase)
                                    {
                                        autoTitle = ((BlockSeriesBase)series).m_title;
                                    }
                                    // Only auto-placed titles get a
                                    // BorderedTitleOnChartAutoLocated stored in mtzni; it is
                                    // created once and refreshed on later passes.
                                    if (placement == TitlePlacement.Auto || placement == TitlePlacement.AutoLocked)
                                    {
                                        if (autoTitle.mtzni == null)
                                        {
                                            // The new item's PaintedTitle has a default point and
                                            // Undefined alignments; its rectangle comes from
                                            // locatedRect.
                                            autoTitle.mtzni = new BorderedTitleOnChartAutoLocated(new PaintedTitle(series, autoTitle, autoTitle.m_strTitleText, new RenderingDefinitions.PointFloat(), font, autoTitle.mtsnw, TitleAlignment.Undefined, TitleAlignment.Undefined, autoTitle.m_dAngle, ref locatedRect));
                                        }
                                        else
                                        {
                                            // On later passes mtsnw, angle, font, series, text and
                                            // title are refreshed on the stored item; its
                                            // rectangle is not updated here.
                                            autoTitle.mtzni.mtzmf.mtsnw = autoTitle.mtsnw;
                                            autoTitle.mtzni.mtzmf.mtsnz = autoTitle.m_dAngle;
                                            autoTitle.mtzni.mtzmf.mtsaa = font;
                                            autoTitle.mtzni.mtzmf.mtsob = series;
                                            autoTitle.mtzni.mtzmf.mtsnq = autoTitle.m_strTitleText;
                                            autoTitle.mtzni.mtzmf.mtsoc = autoTitle;
                                            // For an unlocked title, mtzmi is reset to NaN and
                                            // mtzmk cleared each time this branch runs; a locked
                                            // title keeps both.
                                            if (!autoTitle.m_bLockAutoPosition)
                                            {
                                                autoTitle.mtzni.mtzmi = new PointDouble2D(double.NaN, double.NaN);
                                                autoTitle.mtzni.mtzmk = null;
                                            }
                                        }
                                        autoLocated = autoTitle.mtzni;
                                    }
                                }
                                else if (series is ConstantLine)
                                {
                                    // Constant lines follow the same create-or-refresh steps as
                                    // the first group.
                                    ConstantLine autoLine = (ConstantLine)series;
                                    SeriesTitle lineAutoTitle = autoLine.m_title;
                                    if (placement == TitlePlacement.Auto || placement == TitlePlacement.AutoLocked)
                                    {
                                        if (lineAutoTitle.mtzni == null)
                                        {
                                            lineAutoTitle.mtzni = new BorderedTitleOnChartAutoLocated(new PaintedTitle(series, lineAutoTitle, lineAutoTitle.m_strTitleText, new RenderingDefinitions.PointFloat(), font, lineAutoTitle.mtsnw, TitleAlignment.Undefined, TitleAlignment.Undefined, lineAutoTitle.m_dAngle, ref locatedRect));
                                        }
                                        else
                                        {
                                            lineAutoTitle.mtzni.mtzmf.mtsnw = lineAutoTitle.mtsnw;
                                            lineAutoTitle.mtzni.mtzmf.mtsnz = lineAutoTitle.m_dAngle;
                                            lineAutoTitle.mtzni.mtzmf.mtsaa = font;
                                            lineAutoTitle.mtzni.mtzmf.mtsob = series;
                                            lineAutoTitle.mtzni.mtzmf.mtsnq = lineAutoTitle.m_strTitleText;
                                            lineAutoTitle.mtzni.mtzmf.mtsoc = lineAutoTitle;
                                            if (!lineAutoTitle.m_bLockAutoPosition)
                                            {
                                                lineAutoTitle.mtzni.mtzmi = new PointDouble2D(double.NaN, double.NaN);
                                                lineAutoTitle.mtzni.mtzmk = null;
                                            }
                                        }
                                        autoLocated = lineAutoTitle.mtzni;
                                    }
                                }
                                // Auto titles go to mttqv; band and polygon titles never get an
                                // item, so nothing is passed for them. Titles that were added to a
                                // list go to mtxpw instead, and notDrawnHere titles go to neither.
                                if (placement == TitlePlacement.Auto)
                                {
                                    if (autoLocated != null)
                                    {
                                        m_viewXY.m_autoLabelLocator.mttqv(autoLocated);
                                    }
                                }
                                else if (paintedTitle != null)
                                {
                                    m_viewXY.m_autoLabelLocator.mtxpw(paintedTitle);
                                }

                            }
                        }
                        else
                        {
                            // For a hidden series, the title of any handled type, including
                            // constant lines, bands and polygons, is reported through mtxqz;
                            // series of other types report nothing.
                            BorderedFilledTitle hiddenTitle = null;
                            if (series is PointLineSeriesBase)
                            {
                                hiddenTitle = ((PointLineSeriesBase)series).m_title;
                            }
                            else if (series is BarSeries)
                            {
                                hiddenTitle = ((BarSeries)series).m_title;
                            }
                            else if (series is StockSeries)
                            {
                                hiddenTitle = ((StockSeries)series).m_title;
                            }
                            else if (series is IntensitySeriesBase)
                            {
                                hiddenTitle = ((IntensitySeriesBase)series).m_title;
                            }
                            else if (series is ConstantLine)
                            {
                                hiddenTitle = ((ConstantLine)series).m_title;
                            }
                            else if (series is Band)
                            {
                                hiddenTitle = ((Band)series).m_title;
                            }
                            else if (series is PolygonSeries)
                            {
                                hiddenTitle = ((PolygonSeries)series).m_title;
                            }
                            else if (series is LineCollection)
                            {
                                hiddenTitle = ((LineCollection)series).m_title;
                            }
                            else if (series is BlockSeriesBase)
                            {
                                hiddenTitle = ((BlockSeriesBase)series).m_title;
                            }
                            if (hiddenTitle != null)
                            {
                                m_viewXY.m_autoLabelLocator.mtxqz(hiddenTitle);
                            }
                        }
                    }
                }
            }
            // Unrestricted titles are drawn first in one mttdr call, then stack-segment titles,
            // then titles inside the margins, so later groups are drawn after earlier ones.
            if (shapes.Count > 0)
            {
                mtuzw.mttdr(shapes);
            }
            if (shapesInStackSegment.Count > 0)
            {
                // The rectangle read here is set back once the stack-segment titles are drawn.
                RectangleRD previousClip = mtuzw.mttdu();
                foreach (PaintedTitle stackTitle in shapesInStackSegment)
                {
                    // Entries whose mtsob is not a SeriesBaseXY are not drawn at all.
                    SeriesBaseXY stackSeries = stackTitle.mtsob as SeriesBaseXY;
                    if (stackSeries != null)
                    {
                        // When mtwmw is null the band defaults to the area between the top and
                        // bottom margins; with mturb 600, top 40 and bottom 60 the height is 600 -
                        // 40 - 60 = 500.
                        float clipTop = m_viewXY.m_iMarginTop;
                        float clipHeight = mturb - clipTop - m_viewXY.m_iMarginBottom;
                        if (stackSeries.mtwmw != null)
                        {
                            stackSeries.mtwmw.GetGraphSegmentTopAndHeight(out clipTop, out clipHeight);
                        }

                        // Each title gets its own rectangle spanning mtxxn horizontally and its
                        // segment vertically, which is why these titles are drawn one call at a
                        // time through mttds rather than as a list.
                        mtuzw.mttdv(new RectangleRD(m_viewXY.mtxxn.X, clipTop, m_viewXY.mtxxn.Width, clipHeight));
                        // mttds receives the painted title's fields one by one, with mtsoa passed
                        // by ref.
                        mtuzw.mttds(stackTitle.mtsnq, stackTitle.mtsnv, stackTitle.mtsod, stackTitle.mtsnx, stackTitle.mtsny, stackTitle.mtsaa, stackTitle.mtsnw, stackTitle.mtsnz, ref stackTitle.mtsoa);
                    }
                }
                mtuzw.mttdv(previousClip);
            }
            if (shapesInsideMargins.Count > 0)
            {
                RectangleRD previousClip = mtuzw.mttdu();
                // Titles limited inside the margins are drawn together with m_viewXY.mtxxm set,
                // and the rectangle read just before is put back afterwards.
                mtuzw.mttdv(m_viewXY.mtxxm);
                mtuzw.mttdr(shapesInsideMargins);
                mtuzw.mttdv(previousClip);

            }
        }
    }

}
