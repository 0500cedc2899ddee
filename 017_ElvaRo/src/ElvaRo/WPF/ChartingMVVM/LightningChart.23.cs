/*
 * Draws one XY series entry of a legend box: the series' runtime type is tested in a fixed order
 * to choose how its icon is drawn, then the title text is queued and the optional check box is
 * drawn. Most icon shapes are kept as drawing objects stored on the series and are rebuilt only
 * when the stored object is null, when legendBox.mtwmu is true or, for several types, when either
 * scroll bar has a non-zero mtwpx. Every draw on m_rd is wrapped so that the rectangle from mttdu
 * and the flag from mttem are set back afterwards, leaving the renderer as the caller left it. The
 * title is not drawn here but appended to textItems. The rectangles where the title and check box
 * ended up are written to series.mtyio, or set to Empty when they are not shown.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Views;
using ElvaRo.WPF.ChartingMVVM.Views.ViewPie;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.ChartingMVVM {
    public sealed partial class LightningChart : ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, IDisposable {

        /// <summary>
        /// Draws the icon, the title and the optional check box of a series entry in a legend box.
        /// </summary>
        private void mtvtd(global::ElvaRo.WPF.ChartingMVVM.Views.LegendBoxBase legendBox, global::ElvaRo.WPF.ChartingMVVM.SeriesXY.SeriesBaseXY series, string title, global::ElvaRo.RenderingDefinitions.ColorRD titleColor, global::jjkol font, int checkBoxX, int checkBoxY, int checkBoxSize, int iconX, int iconY, int iconWidth, int iconHeight, int titleX, int titleY, int titleHeight, bool showCheckBox, ref global::System.Collections.Generic.List<global::jjkoa> textItems) {
            RectangleRD textBounds;
            LegendBoxXY legendBoxXY;
            RectangleRD titleSize;
            RectangleRD titleRect;
            // When m_bShowIcons is false the whole icon section is skipped, and only the title and
            // the check box below are handled.
            if ((legendBox.m_bShowIcons == true)) {
                // The cached icon objects are built with the absolute iconX and iconY given at
                // build time. A non-zero mtwpx on either scroll bar sets this flag, which forces
                // those objects to be rebuilt, because stored coordinates from an earlier layout
                // would no longer match.
                bool scrolled = false;
                if (((legendBox.m_horizontalScrollBar != null) 
                            && (legendBox.m_horizontalScrollBar.mtwpx != 0))) {
                    scrolled = true;
                }
                if (((legendBox.m_verticalScrollBar != null) 
                            && (legendBox.m_verticalScrollBar.mtwpx != 0))) {
                    scrolled = true;
                }
                // Branches are tried from top to bottom and the first match wins. AreaSeries and
                // HighLowSeries are excluded here even when they are PointLineSeriesBase, so they
                // fall through to the later type tests.
                if ((((series is PointLineSeriesBase) 
                            && ((series is AreaSeries) == false)) 
                            && ((series is HighLowSeries) == false))) {
                    PointLineSeriesBase lineSeries;
                    lineSeries = (series as PointLineSeriesBase);
                    // The line part and the point part are independent: either, both or neither
                    // can be drawn, depending on m_bLineVisible and m_bPointsVisible.
                    if ((lineSeries.m_bLineVisible == true)) {
                        // Same rebuild rule as for the other cached icons: build when nothing is
                        // stored yet, when legendBox.mtwmu is true, or when the legend is
                        // scrolled. Otherwise the stored mtzrq is drawn again as it is.
                        if ((((lineSeries.mtzrq == null) 
                                    || (legendBox.mtwmu == true)) 
                                    || (scrolled == true))) {
                            // The previous mtzrq is passed by reference to jjksk.mttrk before the
                            // field is given the newly built object.
                            global::jjksk.mttrk(ref lineSeries.mtzrq);
                            // The icon line is a horizontal segment at iconY, from iconX to iconX
                            // + iconWidth. It uses the series' own width, pattern, anti-aliasing
                            // and colour, so the legend line looks like the plotted line. For
                            // example, iconX 10, iconY 40 and iconWidth 30 give a segment from
                            // (10,40) to (40,40).
                            lineSeries.mtzrq = m_rd.mttel(iconWidth, new PointFloat[] {
                                            new PointFloat(iconX, iconY), 
                                            new PointFloat((iconX + iconWidth), iconY)}, false, ((float)(lineSeries.m_lineStyle.m_dWidth)), global::jjkrh.mttmf(lineSeries.m_lineStyle.m_enumPattern), ((global::jjkmx)(lineSeries.m_lineStyle.m_enumAntiAliasing)), lineSeries.m_lineStyle.mtsnw.mtssf(), global::jjkna.mtskj, true, false);
                        }
                        // mtvtc gives the clip area for the legend. A width or height of zero or
                        // less means nothing could show, so the draw is skipped but the cached
                        // object is kept.
                        RectangleRD clipRect = mtvtc(legendBox, false);
                        if (((clipRect.Width > 0) 
                                    && (clipRect.Height > 0))) {
                            // The clip rectangle from mttdu is set back with mttdv right after the
                            // draw. Without this, the legend clip would remain active for whatever
                            // m_rd draws next.
                            RectangleRD oldClip = m_rd.mttdu();
                            m_rd.mttdv(clipRect);
                            m_rd.mttde(lineSeries.mtzrq);
                            m_rd.mttdv(oldClip);
                        }
                    }
                    // Point markers are built in a separate object, muakd, so they can be rebuilt
                    // without touching the line object.
                    if ((lineSeries.m_bPointsVisible == true)) {
                        // For bitmap markers, mtwoe is recomputed through mtqig when it is
                        // negative or when m_rd.mtrqc returns true for the stored value.
                        if ((lineSeries.m_pointStyle.m_enumShape == Shape.Bitmap)) {
                            if (((lineSeries.m_pointStyle.mtwoe < 0) 
                                        || m_rd.mtrqc(lineSeries.m_pointStyle.mtwoe))) {
                                lineSeries.m_pointStyle.mtwoe = m_rd.mtqig(lineSeries.m_pointStyle.mtubm, lineSeries.m_pointStyle.m_iBitmapAlphaLevel);
                            }
                        }
                        RectangleRD clipRect;
                        // The point marker object follows the same rebuild condition as the line:
                        // null, mtwmu, or scrolled.
                        if ((((lineSeries.muakd == null) 
                                    || (legendBox.mtwmu == true)) 
                                    || (scrolled == true))) {
                            // The series' real marker width, height and border width are saved
                            // here. They are overwritten below only long enough to build the
                            // legend marker, then written back at the end of this block, so the
                            // plot's own markers keep their size.
                            float pointWidth = ((float)(lineSeries.m_pointStyle.m_dWidth));
                            float pointHeight = ((float)(lineSeries.m_pointStyle.m_dHeight));
                            float borderWidth = ((float)(lineSeries.m_pointStyle.m_dBorderWidth));
                            // The marker is scaled to half the icon while keeping its aspect
                            // ratio. With iconWidth 30, iconHeight 12 and a 6×12 marker, aspect is
                            // 0.5, so the width becomes 0.5·30·0.5 = 7.5 and the height 6. A 12×6
                            // marker (aspect 2) becomes 15 wide and 6/2 = 3 high.
                            float aspect = (pointWidth / pointHeight);
                            if ((aspect < 1)) {
                                lineSeries.m_pointStyle.m_dWidth = ((0.5f * iconWidth) * aspect);
                                lineSeries.m_pointStyle.m_dHeight = (0.5f * iconHeight);
                            }
                            else {
                                lineSeries.m_pointStyle.m_dWidth = (0.5f * iconWidth);
                                lineSeries.m_pointStyle.m_dHeight = ((0.5f * iconHeight) 
                                            / aspect);
                            }
                            // Any positive border is set to 2 for the legend marker. A zero or
                            // negative border is left as it is.
                            if ((0 < lineSeries.m_pointStyle.m_dBorderWidth)) {
                                lineSeries.m_pointStyle.m_dBorderWidth = 2;
                            }
                            int pointX = iconX;
                            int pointY = iconY;
                            // Flag shapes are moved so that the drawn flag lands inside the icon.
                            // The offset is a quarter of the vector (0, iconHeight) rotated by the
                            // marker angle. At angle 0 it stays (0, iconHeight/4), so with
                            // iconHeight 12 the point moves 3 down and not sideways.
                            if (((lineSeries.m_pointStyle.m_enumShape == Shape.Flag) 
                                        || (lineSeries.m_pointStyle.m_enumShape == Shape.FlagLightning))) {
                                // m_dAngle is in degrees, and RotationZ needs radians.
                                float angle = ((float)(MathRoutines.DegreesAsRadians(lineSeries.m_pointStyle.m_dAngle)));
                                global::SharpDX.Vector2 offset = new global::SharpDX.Vector2(0, iconHeight);
                                global::SharpDX.Vector4 rotated = global::SharpDX.Vector2.Transform(offset, global::SharpDX.Matrix.RotationZ(angle));
                                offset.X = (rotated.X 
                                            / 4);
                                offset.Y = (rotated.Y 
                                            / 4);
                                pointX -= (int)(offset.X);
                                pointY += (int)(offset.Y);
                            }
                            // This second check only covers a still-negative mtwoe right before
                            // the build. The rebuild that depends on mtrqc was already done above,
                            // outside the cache condition.
                            if (((lineSeries.m_pointStyle.m_enumShape == Shape.Bitmap) 
                                        && (lineSeries.m_pointStyle.mtwoe < 0))) {
                                lineSeries.m_pointStyle.mtwoe = m_rd.mtqig(lineSeries.m_pointStyle.mtubm, lineSeries.m_pointStyle.m_iBitmapAlphaLevel);
                            }
                            // A single marker is placed horizontally at the middle of the icon
                            // (integer iconWidth / 2) and vertically at pointY. pointY is iconY
                            // unless a flag offset moved it.
                            m_rd.mttdy(ref lineSeries.muakd, new PointFloat[] {
                                            new PointFloat((pointX + (iconWidth / 2)), pointY)}, global::jjkrh.mttlf(lineSeries.m_pointStyle), true, false, default(PointColorCallback), PointColoringTarget.Off);
                            // The saved style values are written back so that the series' plotted
                            // markers use their real size again.
                            lineSeries.m_pointStyle.m_dWidth = pointWidth;
                            lineSeries.m_pointStyle.m_dHeight = pointHeight;
                            lineSeries.m_pointStyle.m_dBorderWidth = borderWidth;
                        }
                        clipRect = mtvtc(legendBox, false);
                        if (((clipRect.Width > 0) 
                                    && (clipRect.Height > 0))) {
                            RectangleRD oldClip = m_rd.mttdu();
                            // The anti-aliasing flag from mttem is saved and forced on while the
                            // marker is drawn, then set back after the clip rectangle is restored.
                            bool oldAntiAliasing = m_rd.mttem();
                            m_rd.mtten(true);
                            m_rd.mttdv(clipRect);
                            m_rd.mttde(lineSeries.muakd);
                            m_rd.mttdv(oldClip);
                            m_rd.mtten(oldAntiAliasing);
                        }
                    }
                }
                else {
                    // Block series get a plain horizontal line icon. Its pattern, anti-aliasing
                    // and line option are fixed values, not taken from the series, and the width
                    // comes from m_dLineWidth.
                    if ((series is BlockSeriesBase)) {
                        BlockSeriesBase blockSeries;
                        blockSeries = (series as BlockSeriesBase);
                        if ((blockSeries.m_bVisible == true)) {
                            // The block series' line is rebuilt under the same three conditions as
                            // the point-line icon. It is drawn only while m_bVisible is true.
                            if ((((blockSeries.mtzrq == null) 
                                        || (legendBox.mtwmu == true)) 
                                        || (scrolled == true))) {
                                global::jjksk.mttrk(ref blockSeries.mtzrq);
                                blockSeries.mtzrq = m_rd.mttel(iconWidth, new PointFloat[] {
                                                new PointFloat(iconX, iconY), 
                                                new PointFloat((iconX + iconWidth), iconY)}, false, ((float)(blockSeries.m_dLineWidth)), global::jjkmw.mtsiy, global::jjkmx.mtpzm, blockSeries.mtsnw.mtssf(), global::jjkna.mtskj, true, false);
                            }
                            RectangleRD clipRect = mtvtc(legendBox, false);
                            if (((clipRect.Width > 0) 
                                        && (clipRect.Height > 0))) {
                                RectangleRD oldClip = m_rd.mttdu();
                                m_rd.mttdv(clipRect);
                                m_rd.mttde(blockSeries.mtzrq);
                                m_rd.mttdv(oldClip);
                            }
                        }
                    }
                    else {
                        // Line collections get a line icon. There is no visibility test here,
                        // unlike the block and point-line branches.
                        if ((series is LineCollection)) {
                            LineCollection lineCollection;
                            lineCollection = (series as LineCollection);
                            RectangleRD clipRect;
                            if ((((lineCollection.mtztl == null) 
                                        || (legendBox.mtwmu == true)) 
                                        || (scrolled == true))) {
                                // mtwja is forced to jjkna.mtskj only while the icon line is built
                                // and is restored right after. The series' own setting therefore
                                // still applies when the collection itself is plotted.
                                global::jjkna savedLineOption = lineCollection.m_lineStyle.mtwja;
                                lineCollection.m_lineStyle.mtwja = global::jjkna.mtskj;
                                // The stored mtztl is passed to jjksk.mtsbk before being replaced.
                                // Unlike the other line branches, this one does not use mttrk by
                                // reference.
                                global::jjksk.mtsbk(lineCollection.mtztl);
                                lineCollection.mtztl = m_rd.mttel(iconWidth, new PointFloat[] {
                                                new PointFloat(iconX, iconY), 
                                                new PointFloat((iconX + iconWidth), iconY)}, false, ((float)(lineCollection.m_lineStyle.m_dWidth)), global::jjkrh.mttmf(lineCollection.m_lineStyle.m_enumPattern), ((global::jjkmx)(lineCollection.m_lineStyle.m_enumAntiAliasing)), lineCollection.m_lineStyle.mtsnw.mtssf(), lineCollection.m_lineStyle.mtwja, true, false);
                                lineCollection.m_lineStyle.mtwja = savedLineOption;
                            }
                            // As in the other branches, a non-positive clip width or height skips
                            // only the draw, not the rebuild.
                            clipRect = mtvtc(legendBox, false);
                            if (((clipRect.Width > 0) 
                                        && (clipRect.Height > 0))) {
                                RectangleRD oldClip = m_rd.mttdu();
                                m_rd.mttdv(clipRect);
                                m_rd.mttde(lineCollection.mtztl);
                                m_rd.mttdv(oldClip);
                            }
                        }
                        else {
                            // Constant lines get a horizontal icon line whose thickness depends on
                            // the icon height rather than on the line's own width.
                            if ((series is ConstantLine)) {
                                ConstantLine constantLine;
                                constantLine = (series as ConstantLine);
                                RectangleRD clipRect;
                                if ((((constantLine.mtzrq == null) 
                                            || (legendBox.mtwmu == true)) 
                                            || (scrolled == true))) {
                                    global::jjkna savedLineOption = constantLine.m_lineStyle.mtwja;
                                    float lineWidth = ((float)(constantLine.m_lineStyle.m_dWidth));
                                    // The width is set to iconHeight / 4 using integer division
                                    // before converting: iconHeight 10 gives 2, and iconHeight 3
                                    // gives 0. The real width is saved in lineWidth and restored
                                    // after the build.
                                    constantLine.m_lineStyle.m_dWidth = (iconHeight / 4);
                                    constantLine.m_lineStyle.mtwja = global::jjkna.mtskj;
                                    global::jjksk.mttrk(ref constantLine.mtzrq);
                                    constantLine.mtzrq = m_rd.mttel(iconWidth, new PointFloat[] {
                                                    new PointFloat(iconX, iconY), 
                                                    new PointFloat((iconX + iconWidth), iconY)}, false, ((float)(constantLine.m_lineStyle.m_dWidth)), global::jjkrh.mttmf(constantLine.m_lineStyle.m_enumPattern), ((global::jjkmx)(constantLine.m_lineStyle.m_enumAntiAliasing)), constantLine.m_lineStyle.mtsnw.mtssf(), constantLine.m_lineStyle.mtwja, true, false);
                                    // Both the line option and the width are restored, so the
                                    // plotted constant line is unaffected by the icon build.
                                    constantLine.m_lineStyle.mtwja = savedLineOption;
                                    constantLine.m_lineStyle.m_dWidth = lineWidth;
                                }
                                clipRect = mtvtc(legendBox, false);
                                if (((clipRect.Width > 0) 
                                            && (clipRect.Height > 0))) {
                                    RectangleRD oldClip = m_rd.mttdu();
                                    m_rd.mttdv(clipRect);
                                    m_rd.mttde(constantLine.mtzrq);
                                    m_rd.mttdv(oldClip);
                                }
                            }
                            else {
                                // Bar series draw a filled rectangle using a separate Fill object
                                // kept on the series, so that the icon can change the bitmap
                                // layout without changing the bars' own fill.
                                if ((series is BarSeries)) {
                                    BarSeries barSeries;
                                    barSeries = (series as BarSeries);
                                    // Unlike the line icons, this fill is rebuilt only when it is
                                    // null or legendBox.mtwmu is true. Scrolling does not rebuild
                                    // it, because it holds no coordinates: the rectangle is passed
                                    // in at draw time.
                                    if (((barSeries.m_fillLegendIcon == null) 
                                                || (legendBox.mtwmu == true))) {
                                        // The old icon fill is disposed before a new one is made,
                                        // and the new Fill's bitmap fill is disposed before it is
                                        // replaced. This keeps each Fill owning exactly one bitmap
                                        // fill.
                                        if ((barSeries.m_fillLegendIcon != null)) {
                                            barSeries.m_fillLegendIcon.Dispose();
                                        }
                                        // The new Fill has the bar series as its owner node. Its
                                        // bitmap fill comes from BitmapFill.mtubs applied to the
                                        // bars' bitmap fill, and the remaining fields are copied
                                        // one by one from barSeries.m_fill.
                                        barSeries.m_fillLegendIcon = new Fill((IChartNode)barSeries);
                                        if ((barSeries.m_fillLegendIcon.m_bitmapFill != null)) {
                                            barSeries.m_fillLegendIcon.m_bitmapFill.Dispose();
                                        }
                                        barSeries.m_fillLegendIcon.m_bitmapFill = BitmapFill.mtubs(barSeries.m_fill.m_bitmapFill, true);
                                        barSeries.m_fillLegendIcon.m_bitmapSmoothingFilter = barSeries.m_fill.m_bitmapSmoothingFilter;
                                        barSeries.m_fillLegendIcon.mtsnw = barSeries.m_fill.mtsnw;
                                        barSeries.m_fillLegendIcon.mtuot = barSeries.m_fill.mtuot;
                                        barSeries.m_fillLegendIcon.m_dGradientDirection = barSeries.m_fill.m_dGradientDirection;
                                        barSeries.m_fillLegendIcon.m_enumGradientFillType = barSeries.m_fill.m_enumGradientFillType;
                                        barSeries.m_fillLegendIcon.m_enumStyle = barSeries.m_fill.m_enumStyle;
                                        // For bitmap fills the icon's layout is forced to Stretch,
                                        // so the bitmap is scaled into the small icon rectangle
                                        // whatever layout the bars themselves use.
                                        if ((barSeries.m_fillLegendIcon.m_enumStyle == RectFillStyle.Bitmap)) {
                                            barSeries.m_fillLegendIcon.m_bitmapFill.m_enumLayout = BitmapFillLayout.Stretch;
                                        }
                                    }
                                    // The icon area is centred vertically on iconY: with iconY 40
                                    // and iconHeight 12 the rectangle starts at y 34 and is 12
                                    // high.
                                    RectangleRD iconRect = new RectangleRD(iconX, (iconY - (iconHeight / 2)), iconWidth, iconHeight);
                                    // mtvtb takes the rectangle by reference and returns a bool.
                                    // Nothing is drawn on false, and the possibly adjusted
                                    // rectangle is what mtvpt receives as its last argument.
                                    if ((mtvtb(legendBox, ref iconRect, false) == true)) {
                                        // The fill is drawn 3 pixels in from each side
                                        // horizontally (width iconWidth − 6), and spans checkBoxY
                                        // to checkBoxY + checkBoxSize vertically, level with the
                                        // check box.
                                        this.mtvpt(new RectangleRD((iconX + 3), checkBoxY, (iconWidth - 6), checkBoxSize), barSeries.m_fillLegendIcon, true, iconRect);
                                        // A 2-pixel black bar is added along the base of the
                                        // filled rectangle. Its direction follows the chart's bar
                                        // orientation, and it is drawn under the legend clip from
                                        // mtvtc.
                                        if ((this.m_viewXY.BarViewOptions.Orientation == BarsOrientation.Vertical)) {
                                            RectangleRD oldClip = m_rd.mttdu();
                                            RectangleRD clipRect = this.mtvtc(legendBox, false);
                                            m_rd.mttdv(clipRect);
                                            // For vertical bars, the base is a horizontal strip
                                            // the full icon width, covering the last 2 rows of the
                                            // check box height.
                                            m_rd.mttdw(new RectangleRD(iconX, ((checkBoxY + checkBoxSize) 
                                                                - 2), iconWidth, 2), ColorRD.Black);
                                            m_rd.mttdv(oldClip);
                                        }
                                        else {
                                            RectangleRD oldClip = m_rd.mttdu();
                                            RectangleRD clipRect = this.mtvtc(legendBox, false);
                                            m_rd.mttdv(clipRect);
                                            // For horizontal bars, the base is a vertical strip 2
                                            // wide at iconX + 1, iconWidth tall, centred on the
                                            // check box. With checkBoxY 10, checkBoxSize 12 and
                                            // iconWidth 20 it starts at 10 − 4 = 6 and ends at 26,
                                            // centred on 16.
                                            m_rd.mttdw(new RectangleRD((iconX + 1), (checkBoxY 
                                                                - ((iconWidth - checkBoxSize) 
                                                                / 2)), 2, iconWidth), ColorRD.Black);
                                            m_rd.mttdv(oldClip);
                                        }
                                    }
                                }
                                else {
                                    // Band icons work like bar icons but take the fill from
                                    // Fill.mtubs. The fill is created once, when null: neither
                                    // mtwmu nor scrolling rebuilds it.
                                    if ((series is Band)) {
                                        Band band;
                                        band = (series as Band);
                                        if ((band.m_fillLegendIcon == null)) {
                                            band.m_fillLegendIcon = Fill.mtubs(band.m_fill, true);
                                            if ((band.m_fillLegendIcon.m_enumStyle == RectFillStyle.Bitmap)) {
                                                band.m_fillLegendIcon.m_bitmapFill.m_enumLayout = BitmapFillLayout.Stretch;
                                            }
                                        }
                                        // The band fill uses the same rectangle layout as the bar
                                        // icon: 3-pixel side insets and the check box's vertical
                                        // span.
                                        RectangleRD iconRect = new RectangleRD(iconX, (iconY - (iconHeight / 2)), iconWidth, iconHeight);
                                        if ((mtvtb(legendBox, ref iconRect, false) == true)) {
                                            this.mtvpt(new RectangleRD((iconX + 3), checkBoxY, (iconWidth - 6), checkBoxSize), band.m_fillLegendIcon, true, iconRect);
                                        }
                                    }
                                    else {
                                        // Stock series show two small sticks with bodies, or two
                                        // sticks with tick marks, built from two fills made once
                                        // from m_fillUp and m_fillDown.
                                        if ((series is StockSeries)) {
                                            StockSeries stockSeries;
                                            stockSeries = (series as StockSeries);
                                            // muape is filled from m_fillUp and muapf from
                                            // m_fillDown. Each is created only while null, with
                                            // bitmap layout forced to Stretch.
                                            if ((stockSeries.muape == null)) {
                                                stockSeries.muape = Fill.mtubs(stockSeries.m_fillUp, true);
                                                if ((stockSeries.muape.m_enumStyle == RectFillStyle.Bitmap)) {
                                                    stockSeries.muape.m_bitmapFill.m_enumLayout = BitmapFillLayout.Stretch;
                                                }
                                            }
                                            if ((stockSeries.muapf == null)) {
                                                stockSeries.muapf = Fill.mtubs(stockSeries.m_fillDown, true);
                                                if ((stockSeries.muapf.m_enumStyle == RectFillStyle.Bitmap)) {
                                                    stockSeries.muapf.m_bitmapFill.m_enumLayout = BitmapFillLayout.Stretch;
                                                }
                                            }
                                            RectangleRD iconRect = new RectangleRD(iconX, (iconY - (iconHeight / 2)), iconWidth, iconHeight);
                                            if ((mtvtb(legendBox, ref iconRect, false) == true)) {
                                                // Each of the two candles is given just under half
                                                // the icon width: iconWidth 20 gives (20 − 2) / 2 =
                                                // 9.
                                                int halfWidth = ((iconWidth - 2) 
                                                            / 2);
                                                // Both candle-stick styles share this drawing. Each
                                                // candle is a stick drawn first, then a body filled
                                                // over it, on the left and right quarter of the
                                                // icon.
                                                if (((stockSeries.m_style == StockStyle.CandleStick) 
                                                            || (stockSeries.m_style == StockStyle.OptimizedCandleStick))) {
                                                    // The left stick is centred on the first quarter of
                                                    // the icon, shifted one more pixel left. With iconX
                                                    // 0, iconWidth 20 and m_iStickWidth 3 it starts at 5
                                                    // − 1 − 1 = 3. It runs from checkBoxY − 2 for
                                                    // iconHeight − 1 pixels.
                                                    RectangleRD stickRect = new RectangleRD((((iconX + (iconWidth / 4)) 
                                                                    - (stockSeries.m_iStickWidth / 2)) 
                                                                    - 1), (checkBoxY - 2), stockSeries.m_iStickWidth, (iconHeight - 1));
                                                    // Each stick passes through mtvtb on its own, so a
                                                    // stick outside the visible legend area is skipped
                                                    // while the other parts may still draw.
                                                    if ((mtvtb(legendBox, ref stickRect, false) == true)) {
                                                        m_rd.mttdw(stickRect, stockSeries.muapa);
                                                    }
                                                    // The left body starts at iconX, a third of the icon
                                                    // height above iconY less one pixel, and is three
                                                    // quarters of iconHeight tall. It is clipped to
                                                    // iconRect by mtvpt.
                                                    this.mtvpt(new RectangleRD(iconX, ((iconY - (iconHeight / 3)) 
                                                                        - 1), halfWidth, ((3 * iconHeight) 
                                                                        / 4)), stockSeries.muape, true, iconRect);
                                                    // The right stick mirrors the left one around the
                                                    // icon centre: it is centred on iconX + iconWidth −
                                                    // iconWidth/4, and drawn with the colour muapb
                                                    // instead of muapa.
                                                    stickRect = new RectangleRD(((((iconX + iconWidth) 
                                                                    - (iconWidth / 4)) 
                                                                    - (stockSeries.m_iStickWidth / 2)) 
                                                                    - 1), (checkBoxY - 2), stockSeries.m_iStickWidth, (iconHeight - 1));
                                                    if ((mtvtb(legendBox, ref stickRect, false) == true)) {
                                                        m_rd.mttdw(stickRect, stockSeries.muapb);
                                                    }
                                                    // The right body starts at the icon midpoint and
                                                    // uses the down fill muapf.
                                                    this.mtvpt(new RectangleRD((iconX + (iconWidth / 2)), ((iconY - (iconHeight / 3)) 
                                                                        - 1), halfWidth, ((3 * iconHeight) 
                                                                        / 4)), stockSeries.muapf, true, iconRect);
                                                }
                                                else {
                                                    // Any other stock style draws two 2-pixel sticks,
                                                    // each with two short tick marks. The stick x is one
                                                    // quarter in from the left, minus 2.
                                                    int stickX = ((iconX + (iconWidth / 4)) 
                                                                - 2);
                                                    RectangleRD stickRect = new RectangleRD(stickX, (checkBoxY - 2), 2, (iconHeight - 1));
                                                    if ((mtvtb(legendBox, ref stickRect, false) == true)) {
                                                        m_rd.mttdw(stickRect, stockSeries.muapa);
                                                    }
                                                    // The four points give a mark to the left of the
                                                    // stick at checkBoxY + iconHeight − 6 and a mark to
                                                    // the right at checkBoxY + 9. These tick lines are
                                                    // built on every call, not kept on the series.
                                                    global::jjksk tickLines = m_rd.mudwd(new PointFloat[] {
                                                            new PointFloat((stickX - 3), ((checkBoxY + iconHeight) 
                                                                    - 6)), 
                                                            new PointFloat(stickX, ((checkBoxY + iconHeight) 
                                                                    - 6)), 
                                                            new PointFloat((stickX + 1), (checkBoxY + 9)), 
                                                            new PointFloat((stickX + 5), (checkBoxY + 9))}, true, 2f, global::jjkmw.mtsiy, 1, global::jjkmx.mtrbe, stockSeries.muapa.mtssf(), global::jjkna.mtski, false, false, true);
                                                    // The ticks are clipped to iconRect itself rather
                                                    // than to the legend clip area.
                                                    RectangleRD oldClip = m_rd.mttdu();
                                                    m_rd.mttdv(iconRect);
                                                    m_rd.mttde(tickLines);
                                                    // The temporary tick object is passed to jjksk.mtsbk
                                                    // right after it is drawn, since nothing keeps it.
                                                    global::jjksk.mtsbk(tickLines);
                                                    m_rd.mttdv(oldClip);
                                                    // The second stick sits one quarter in from the
                                                    // right edge. Its ticks are mirrored: the left mark
                                                    // is near the top at checkBoxY + 3, and the right
                                                    // mark is near the bottom.
                                                    stickX = (((iconX + iconWidth) 
                                                                - (iconWidth / 4)) 
                                                                - 2);
                                                    stickRect = new RectangleRD(stickX, (checkBoxY - 2), 2, (iconHeight - 1));
                                                    if ((mtvtb(legendBox, ref stickRect, false) == true)) {
                                                        m_rd.mttdw(stickRect, stockSeries.muapb);
                                                    }
                                                    tickLines = m_rd.mudwd(new PointFloat[] {
                                                            new PointFloat((stickX - 3), (checkBoxY + 3)), 
                                                            new PointFloat(stickX, (checkBoxY + 3)), 
                                                            new PointFloat((stickX + 1), ((checkBoxY + iconHeight) 
                                                                    - 6)), 
                                                            new PointFloat((stickX + 5), ((checkBoxY + iconHeight) 
                                                                    - 6))}, true, 2f, global::jjkmw.mtsiy, 1, global::jjkmx.mtrbe, stockSeries.muapb.mtssf(), global::jjkna.mtski, false, false, true);
                                                    oldClip = m_rd.mttdu();
                                                    m_rd.mttdv(iconRect);
                                                    m_rd.mttde(tickLines);
                                                    global::jjksk.mtsbk(tickLines);
                                                    m_rd.mttdv(oldClip);
                                                }
                                            }
                                        }
                                        else {
                                            // High-low series, and any HighLowSeriesBase left over
                                            // by the earlier tests, are drawn as a shaded shape
                                            // with optional lines and end markers, all clipped to
                                            // the icon.
                                            if ((series is HighLowSeriesBase)) {
                                                HighLowSeriesBase highLowSeries;
                                                highLowSeries = (series as HighLowSeriesBase);
                                                // Shared coordinates for the shape. With iconX 0,
                                                // iconWidth 20, iconY 20 and iconHeight 16: middle
                                                // 10, right 20, top 12, upperQuarter 16, center 20,
                                                // lowerQuarter 24, bottom 28.
                                                int left = iconX;
                                                int middle = (left + (iconWidth / 2));
                                                int right = (left + iconWidth);
                                                int top = (iconY - (iconHeight / 2));
                                                int upperQuarter = (top + (iconHeight / 4));
                                                int center = (top + (iconHeight / 2));
                                                int bottom = (top + iconHeight);
                                                int lowerQuarter = (bottom - (iconHeight / 4));
                                                // The clip rectangle is 2 pixels larger than the
                                                // icon in each direction, so lines and markers drawn
                                                // exactly on the right and bottom edges stay inside
                                                // it.
                                                RectangleRD iconRect = new RectangleRD(left, top, (iconWidth + 2), (iconHeight + 2));
                                                if ((mtvtb(legendBox, ref iconRect, false) == true)) {
                                                    RectangleRD oldClip = m_rd.mttdu();
                                                    m_rd.mttdv(iconRect);
                                                    // The empty array is always replaced by one of the
                                                    // two twelve-point shapes below.
                                                    PointFloat[] points = new PointFloat[0];
                                                    // For HighLowSeries, the lower edge of the shape
                                                    // runs from (left,bottom) through
                                                    // (middle,lowerQuarter) to (right,lowerQuarter),
                                                    // matching the low line drawn later. Other high-low
                                                    // types use a shape whose lower edge lies flat on
                                                    // bottom.
                                                    if ((series is HighLowSeries)) {
                                                        points = new PointFloat[] {
                                                                new PointFloat(left, upperQuarter), 
                                                                new PointFloat(left, bottom), 
                                                                new PointFloat(middle, lowerQuarter), 
                                                                new PointFloat(left, upperQuarter), 
                                                                new PointFloat(middle, lowerQuarter), 
                                                                new PointFloat(middle, top), 
                                                                new PointFloat(middle, lowerQuarter), 
                                                                new PointFloat(right, center), 
                                                                new PointFloat(middle, top), 
                                                                new PointFloat(middle, lowerQuarter), 
                                                                new PointFloat(right, lowerQuarter), 
                                                                new PointFloat(right, center)};
                                                    }
                                                    else {
                                                        points = new PointFloat[] {
                                                                new PointFloat(left, upperQuarter), 
                                                                new PointFloat(left, bottom), 
                                                                new PointFloat(middle, bottom), 
                                                                new PointFloat(left, upperQuarter), 
                                                                new PointFloat(middle, bottom), 
                                                                new PointFloat(middle, top), 
                                                                new PointFloat(middle, bottom), 
                                                                new PointFloat(right, bottom), 
                                                                new PointFloat(middle, top), 
                                                                new PointFloat(middle, top), 
                                                                new PointFloat(right, bottom), 
                                                                new PointFloat(right, center)};
                                                    }
                                                    // Each point gets a colour from the fill according
                                                    // to its height in the icon, so the shape is shaded
                                                    // bottom to top in the same way as the series fill.
                                                    int pointCount = points.Length;
                                                    ColorRD[] colors = new ColorRD[pointCount];
                                                    for (int index = 0; (index < pointCount); index++) {
                                                        // The height is measured as a percentage upward from
                                                        // the icon's bottom edge: a point on bottom gives 0
                                                        // and a point on top gives 100.
                                                        double percent = (100f * ((bottom - points[index].Y) 
                                                                    / iconHeight));
                                                        colors[index] = highLowSeries.m_fill.mtsnw.mtssg(highLowSeries.m_fill.mtuot, percent);
                                                    }
                                                    // Anti-aliasing is turned on for the whole high-low
                                                    // icon and is only restored, together with the clip,
                                                    // after every part has been drawn.
                                                    bool oldAntiAliasing = m_rd.mttem();
                                                    m_rd.mtten(true);
                                                    global::jjksk areaFill = null;
                                                    // The area object starts null, is built by mtteb
                                                    // from the points and colours, drawn, and passed to
                                                    // jjksk.mtsbk. It is rebuilt on every call.
                                                    m_rd.mtteb(ref areaFill, points, colors, false);
                                                    m_rd.mttde(areaFill);
                                                    global::jjksk.mtsbk(areaFill);
                                                    // The low line is drawn only for HighLowSeries, and
                                                    // only when m_bLineVisibleLow is set.
                                                    if (((highLowSeries.m_bLineVisibleLow == true) 
                                                                && (series is HighLowSeries))) {
                                                        if ((((highLowSeries.mtzyq == null) 
                                                                    || (legendBox.mtwmu == true)) 
                                                                    || (scrolled == true))) {
                                                            // While the icon line is built, mtwja is forced to
                                                            // jjkna.mtskj and the width is capped at 2. Both are
                                                            // restored right after, so the plotted low line
                                                            // keeps its own style.
                                                            global::jjkna savedLineOption = highLowSeries.m_lineStyleLow.mtwja;
                                                            highLowSeries.m_lineStyleLow.mtwja = global::jjkna.mtskj;
                                                            float lineWidth = ((float)(highLowSeries.m_lineStyleLow.m_dWidth));
                                                            // Capping at 2 keeps a thick series line from
                                                            // covering the small icon shape: a width of 5
                                                            // becomes 2, while 1.5 stays 1.5.
                                                            if ((lineWidth > 2)) {
                                                                highLowSeries.m_lineStyleLow.m_dWidth = 2;
                                                            }
                                                            // The cached low line mtzyq is passed to jjksk.mtsbk
                                                            // before the new one is assigned.
                                                            global::jjksk.mtsbk(highLowSeries.mtzyq);
                                                            // The low line follows the lower edge of the
                                                            // HighLowSeries shape: (left,bottom), then
                                                            // (middle,lowerQuarter), then (right,lowerQuarter).
                                                            highLowSeries.mtzyq = m_rd.mudwd(new PointFloat[] {
                                                                            new PointFloat(left, bottom), 
                                                                            new PointFloat(middle, lowerQuarter), 
                                                                            new PointFloat(right, lowerQuarter)}, false, ((float)(highLowSeries.m_lineStyleLow.m_dWidth)), global::jjkrh.mttmf(highLowSeries.m_lineStyleLow.m_enumPattern), highLowSeries.m_lineStyleLow.m_iPatternScale, ((global::jjkmx)(highLowSeries.m_lineStyleLow.m_enumAntiAliasing)), highLowSeries.m_lineStyleLow.mtsnw.mtssf(), highLowSeries.m_lineStyleLow.mtwja, true, false, true);
                                                            highLowSeries.m_lineStyleLow.mtwja = savedLineOption;
                                                            highLowSeries.m_lineStyleLow.m_dWidth = lineWidth;
                                                        }
                                                        // The stored low line is drawn whenever the low line
                                                        // is shown, whether it was just rebuilt or reused.
                                                        m_rd.mttde(highLowSeries.mtzyq);
                                                    }
                                                    // The high line follows the upper edge of the shape,
                                                    // from (left,upperQuarter) to (middle,top) to
                                                    // (right,center). It has the same temporary width
                                                    // cap and line-option override as the low line.
                                                    if ((highLowSeries.m_bLineVisible == true)) {
                                                        if ((((highLowSeries.mtzrq == null) 
                                                                    || (legendBox.mtwmu == true)) 
                                                                    || (scrolled == true))) {
                                                            global::jjkna savedLineOption = highLowSeries.m_lineStyle.mtwja;
                                                            float lineWidth = ((float)(highLowSeries.m_lineStyle.m_dWidth));
                                                            if ((2 < lineWidth)) {
                                                                highLowSeries.m_lineStyle.m_dWidth = 2;
                                                            }
                                                            highLowSeries.m_lineStyle.mtwja = global::jjkna.mtskj;
                                                            global::jjksk.mtsbk(highLowSeries.mtzrq);
                                                            highLowSeries.mtzrq = m_rd.mudwd(new PointFloat[] {
                                                                            new PointFloat(left, upperQuarter), 
                                                                            new PointFloat(middle, top), 
                                                                            new PointFloat(right, center)}, false, ((float)(highLowSeries.m_lineStyle.m_dWidth)), global::jjkrh.mttmf(highLowSeries.m_lineStyle.m_enumPattern), highLowSeries.m_lineStyle.m_iPatternScale, ((global::jjkmx)(highLowSeries.m_lineStyle.m_enumAntiAliasing)), highLowSeries.m_lineStyle.mtsnw.mtssf(), highLowSeries.m_lineStyle.mtwja, true, false, true);
                                                            highLowSeries.m_lineStyle.mtwja = savedLineOption;
                                                            highLowSeries.m_lineStyle.m_dWidth = lineWidth;
                                                        }
                                                        m_rd.mttde(highLowSeries.mtzrq);
                                                    }
                                                    // Markers are sized against half the icon width, so
                                                    // with the 0.5 factor below they end up a quarter of
                                                    // iconWidth: iconWidth 20 gives pointSize 10 and a
                                                    // 5×5 marker for a square style.
                                                    float pointSize = (iconWidth / 2f);
                                                    // The low marker uses mtqro as its bitmap value,
                                                    // recomputed through mtqig when it is negative or
                                                    // when mtrqc reports true for it.
                                                    if ((highLowSeries.m_bPointsVisibleLow == true)) {
                                                        if ((highLowSeries.m_pointStyleLow.m_enumShape == Shape.Bitmap)) {
                                                            if (((highLowSeries.m_pointStyleLow.mtqro < 0) 
                                                                        || m_rd.mtrqc(highLowSeries.m_pointStyleLow.mtqro))) {
                                                                highLowSeries.m_pointStyleLow.mtqro = m_rd.mtqig(highLowSeries.m_pointStyleLow.mtubm, highLowSeries.m_pointStyleLow.m_iBitmapAlphaLevel);
                                                            }
                                                        }
                                                        // The low marker is stored in mtzyr and rebuilt
                                                        // under the null, mtwmu or scrolled condition.
                                                        if ((((highLowSeries.mtzyr == null) 
                                                                    || (legendBox.mtwmu == true)) 
                                                                    || (scrolled == true))) {
                                                            float pointWidth = ((float)(highLowSeries.m_pointStyleLow.m_dWidth));
                                                            float pointHeight = ((float)(highLowSeries.m_pointStyleLow.m_dHeight));
                                                            // The border width saved, tested, overwritten and
                                                            // restored in this block is the one in m_pointStyle,
                                                            // while width and height come from m_pointStyleLow.
                                                            float borderWidth = ((float)(highLowSeries.m_pointStyle.m_dBorderWidth));
                                                            // Aspect scaling works as for the point-line icon
                                                            // but against pointSize. A 4×8 low marker with
                                                            // pointSize 10 becomes 2.5 wide and 5 high.
                                                            float aspect = (pointWidth / pointHeight);
                                                            if ((aspect < 1)) {
                                                                highLowSeries.m_pointStyleLow.m_dWidth = ((0.5f * pointSize) * aspect);
                                                                highLowSeries.m_pointStyleLow.m_dHeight = (0.5f * pointSize);
                                                            }
                                                            else {
                                                                highLowSeries.m_pointStyleLow.m_dWidth = (0.5f * pointSize);
                                                                highLowSeries.m_pointStyleLow.m_dHeight = ((0.5f * pointSize) 
                                                                            / aspect);
                                                            }
                                                            if ((0 < borderWidth)) {
                                                                highLowSeries.m_pointStyle.m_dBorderWidth = 2;
                                                            }
                                                            // For flag shapes the marker is moved by a quarter
                                                            // of the rotated (0, iconHeight) vector and then
                                                            // raised 4 more pixels. At angle 0 with iconHeight
                                                            // 16, pointY changes by 4 − 4 = 0.
                                                            int pointX = iconX;
                                                            int pointY = iconY;
                                                            if (((highLowSeries.m_pointStyleLow.m_enumShape == Shape.Flag) 
                                                                        || (highLowSeries.m_pointStyleLow.m_enumShape == Shape.FlagLightning))) {
                                                                float angle = ((float)(MathRoutines.DegreesAsRadians(highLowSeries.m_pointStyleLow.m_dAngle)));
                                                                global::SharpDX.Vector2 offset = new global::SharpDX.Vector2(0, iconHeight);
                                                                global::SharpDX.Vector4 rotated = global::SharpDX.Vector2.Transform(offset, global::SharpDX.Matrix.RotationZ(angle));
                                                                offset.X = (rotated.X 
                                                                            / 4);
                                                                offset.Y = (rotated.Y 
                                                                            / 4);
                                                                pointX -= (int)(offset.X);
                                                                pointY += ((int)(offset.Y) - 4);
                                                            }
                                                            if (((highLowSeries.m_pointStyleLow.m_enumShape == Shape.Bitmap) 
                                                                        && (highLowSeries.m_pointStyleLow.mtqro < 0))) {
                                                                highLowSeries.m_pointStyleLow.mtqro = m_rd.mtqig(highLowSeries.m_pointStyleLow.mtubm, highLowSeries.m_pointStyleLow.m_iBitmapAlphaLevel);
                                                            }
                                                            // The low marker is placed at the icon's horizontal
                                                            // middle and half an icon height below iconY, which
                                                            // for an even iconHeight is the bottom edge.
                                                            m_rd.mttdy(ref highLowSeries.mtzyr, new PointFloat[] {
                                                                            new PointFloat((pointX + (iconWidth / 2)), (pointY + (iconHeight / 2)))}, global::jjkrh.mttlf(highLowSeries.m_pointStyleLow), true, false, default(PointColorCallback), PointColoringTarget.Off);
                                                            highLowSeries.m_pointStyleLow.m_dWidth = pointWidth;
                                                            highLowSeries.m_pointStyleLow.m_dHeight = pointHeight;
                                                            highLowSeries.m_pointStyle.m_dBorderWidth = borderWidth;
                                                        }
                                                        m_rd.mttde(highLowSeries.mtzyr);
                                                    }
                                                    // The high marker repeats the low marker steps using
                                                    // m_pointStyleHigh and muakd, including its own
                                                    // border width. It has no extra 4-pixel shift for
                                                    // flags.
                                                    if ((highLowSeries.m_bPointsVisibleHigh == true)) {
                                                        if ((highLowSeries.m_pointStyleHigh.m_enumShape == Shape.Bitmap)) {
                                                            if (((highLowSeries.m_pointStyleHigh.mtqro < 0) 
                                                                        || m_rd.mtrqc(highLowSeries.m_pointStyleHigh.mtqro))) {
                                                                highLowSeries.m_pointStyleHigh.mtqro = m_rd.mtqig(highLowSeries.m_pointStyleHigh.mtubm, highLowSeries.m_pointStyleHigh.m_iBitmapAlphaLevel);
                                                            }
                                                        }
                                                        // muakd holds the high marker and is rebuilt under
                                                        // the same null, mtwmu or scrolled condition.
                                                        if ((((highLowSeries.muakd == null) 
                                                                    || (legendBox.mtwmu == true)) 
                                                                    || (scrolled == true))) {
                                                            float pointWidth = ((float)(highLowSeries.m_pointStyleHigh.m_dWidth));
                                                            float pointHeight = ((float)(highLowSeries.m_pointStyleHigh.m_dHeight));
                                                            float borderWidth = ((float)(highLowSeries.m_pointStyleHigh.m_dBorderWidth));
                                                            float aspect = (pointWidth / pointHeight);
                                                            if ((aspect < 1)) {
                                                                highLowSeries.m_pointStyleHigh.m_dWidth = ((0.5f * pointSize) * aspect);
                                                                highLowSeries.m_pointStyleHigh.m_dHeight = (0.5f * pointSize);
                                                            }
                                                            else {
                                                                highLowSeries.m_pointStyleHigh.m_dWidth = (0.5f * pointSize);
                                                                highLowSeries.m_pointStyleHigh.m_dHeight = ((0.5f * pointSize) 
                                                                            / aspect);
                                                            }
                                                            if ((0 < borderWidth)) {
                                                                highLowSeries.m_pointStyleHigh.m_dBorderWidth = 2;
                                                            }
                                                            int pointX = iconX;
                                                            int pointY = iconY;
                                                            if (((highLowSeries.m_pointStyleHigh.m_enumShape == Shape.Flag) 
                                                                        || (highLowSeries.m_pointStyleHigh.m_enumShape == Shape.FlagLightning))) {
                                                                float angle = ((float)(MathRoutines.DegreesAsRadians(highLowSeries.m_pointStyleHigh.m_dAngle)));
                                                                global::SharpDX.Vector2 offset = new global::SharpDX.Vector2(0, iconHeight);
                                                                global::SharpDX.Vector4 rotated = global::SharpDX.Vector2.Transform(offset, global::SharpDX.Matrix.RotationZ(angle));
                                                                offset.X = (rotated.X 
                                                                            / 4);
                                                                offset.Y = (rotated.Y 
                                                                            / 4);
                                                                pointX -= (int)(offset.X);
                                                                pointY += (int)(offset.Y);
                                                            }
                                                            if (((highLowSeries.m_pointStyleHigh.m_enumShape == Shape.Bitmap) 
                                                                        && (highLowSeries.m_pointStyleHigh.mtqro < 0))) {
                                                                highLowSeries.m_pointStyleHigh.mtqro = m_rd.mtqig(highLowSeries.m_pointStyleHigh.mtubm, highLowSeries.m_pointStyleHigh.m_iBitmapAlphaLevel);
                                                            }
                                                            // The high marker is placed half an icon height
                                                            // above iconY, which for an even iconHeight is the
                                                            // top edge of the shape.
                                                            m_rd.mttdy(ref highLowSeries.muakd, new PointFloat[] {
                                                                            new PointFloat((pointX + (iconWidth / 2)), (pointY 
                                                                                        - (iconHeight / 2)))}, global::jjkrh.mttlf(highLowSeries.m_pointStyleHigh), true, false, default(PointColorCallback), PointColoringTarget.Off);
                                                            highLowSeries.m_pointStyleHigh.m_dWidth = pointWidth;
                                                            highLowSeries.m_pointStyleHigh.m_dHeight = pointHeight;
                                                            highLowSeries.m_pointStyleHigh.m_dBorderWidth = borderWidth;
                                                        }
                                                        m_rd.mttde(highLowSeries.muakd);
                                                    }
                                                    // Anti-aliasing is restored before the clip, the
                                                    // reverse of the order in which they were changed at
                                                    // the start of this branch.
                                                    m_rd.mtten(oldAntiAliasing);
                                                    m_rd.mttdv(oldClip);
                                                }
                                            }
                                            else {
                                                // Polygon series get the same geometry as the
                                                // high-low icon: a shaded twelve-point shape plus an
                                                // optional outline.
                                                if ((series is PolygonSeries)) {
                                                    PolygonSeries polygonSeries;
                                                    polygonSeries = (series as PolygonSeries);
                                                    int left = iconX;
                                                    int middle = (left + (iconWidth / 2));
                                                    int right = (left + iconWidth);
                                                    int top = (iconY - (iconHeight / 2));
                                                    int upperQuarter = (top + (iconHeight / 4));
                                                    int center = (top + (iconHeight / 2));
                                                    int bottom = (top + iconHeight);
                                                    int lowerQuarter = (bottom - (iconHeight / 4));
                                                    // As for high-low icons, the clip area is 2 pixels
                                                    // larger than the icon so edge lines are not cut
                                                    // off.
                                                    RectangleRD iconRect = new RectangleRD(left, top, (iconWidth + 2), (iconHeight + 2));
                                                    if ((mtvtb(legendBox, ref iconRect, false) == true)) {
                                                        RectangleRD oldClip = m_rd.mttdu();
                                                        m_rd.mttdv(iconRect);
                                                        // The shape has a sloped upper edge rising to the
                                                        // middle, and a flat lower edge on bottom.
                                                        PointFloat[] points = new PointFloat[] {
                                                                new PointFloat(left, upperQuarter), 
                                                                new PointFloat(left, bottom), 
                                                                new PointFloat(middle, bottom), 
                                                                new PointFloat(left, upperQuarter), 
                                                                new PointFloat(middle, bottom), 
                                                                new PointFloat(middle, top), 
                                                                new PointFloat(middle, bottom), 
                                                                new PointFloat(right, center), 
                                                                new PointFloat(middle, top), 
                                                                new PointFloat(middle, bottom), 
                                                                new PointFloat(right, lowerQuarter), 
                                                                new PointFloat(right, center)};
                                                        int pointCount = points.Length;
                                                        ColorRD[] colors = new ColorRD[pointCount];
                                                        for (int index = 0; (index < pointCount); index++) {
                                                            // Colours are computed as in the high-low branch: 0
                                                            // percent at bottom and 100 at top.
                                                            double percent = (100f * ((bottom - points[index].Y) 
                                                                        / iconHeight));
                                                            colors[index] = polygonSeries.m_fill.mtsnw.mtssg(polygonSeries.m_fill.mtuot, percent);
                                                        }
                                                        bool oldAntiAliasing = m_rd.mttem();
                                                        m_rd.mtten(true);
                                                        global::jjksk areaFill = null;
                                                        m_rd.mtteb(ref areaFill, points, colors, false);
                                                        m_rd.mttde(areaFill);
                                                        global::jjksk.mtsbk(areaFill);
                                                        // The border is an outline through seven points that
                                                        // ends where it starts at (left,bottom), tracing the
                                                        // edge of the shaded shape.
                                                        if ((polygonSeries.m_bBorderVisible == true)) {
                                                            // The outline is rebuilt only when null or
                                                            // legendBox.mtwmu is true. The scroll flag is not
                                                            // part of this condition.
                                                            if (((polygonSeries.muafz == null) 
                                                                        || (legendBox.mtwmu == true))) {
                                                                global::jjksk.mtsbk(polygonSeries.muafz);
                                                                global::jjkna savedLineOption = polygonSeries.m_lineStyle.mtwja;
                                                                polygonSeries.m_lineStyle.mtwja = global::jjkna.mtskj;
                                                                float lineWidth = ((float)(polygonSeries.m_lineStyle.m_dWidth));
                                                                if ((lineWidth > 2)) {
                                                                    polygonSeries.m_lineStyle.m_dWidth = 2;
                                                                }
                                                                // Width is capped at 2 and the line option is forced
                                                                // to mtskj just for this build. Both are written
                                                                // back afterwards.
                                                                polygonSeries.muafz = m_rd.mudwd(new PointFloat[] {
                                                                                new PointFloat(left, bottom), 
                                                                                new PointFloat(left, upperQuarter), 
                                                                                new PointFloat(middle, top), 
                                                                                new PointFloat(right, center), 
                                                                                new PointFloat(right, lowerQuarter), 
                                                                                new PointFloat(middle, bottom), 
                                                                                new PointFloat(left, bottom)}, false, ((float)(polygonSeries.m_lineStyle.m_dWidth)), global::jjkrh.mttmf(polygonSeries.m_lineStyle.m_enumPattern), polygonSeries.m_lineStyle.m_iPatternScale, ((global::jjkmx)(polygonSeries.m_lineStyle.m_enumAntiAliasing)), polygonSeries.m_lineStyle.mtsnw.mtssf(), polygonSeries.m_lineStyle.mtwja, true, false, true);
                                                                polygonSeries.m_lineStyle.mtwja = savedLineOption;
                                                                polygonSeries.m_lineStyle.m_dWidth = lineWidth;
                                                            }
                                                            if ((polygonSeries.m_lineStyle.m_enumAntiAliasing == LineAntialias.None)) {
                                                                m_rd.mttde(polygonSeries.muafz);
                                                            }
                                                            else {
                                                                m_rd.mtten(true);
                                                                m_rd.mttde(polygonSeries.muafz);
                                                            }
                                                        }
                                                        // The anti-aliasing flag saved before the fill is
                                                        // restored here, whichever outline path was taken.
                                                        m_rd.mtten(oldAntiAliasing);
                                                        m_rd.mttdv(oldClip);
                                                    }
                                                }
                                                else {
                                                    // Image layers build their icon from points and
                                                    // colours that the layer itself produces for the
                                                    // given icon box through mtztv.
                                                    if ((series is ImageLayer)) {
                                                        ImageLayer imageLayer;
                                                        imageLayer = (series as ImageLayer);
                                                        RectangleRD iconRect;
                                                        // The image icon in mtztl is rebuilt only when null
                                                        // or legendBox.mtwmu is true. Because mtteb takes
                                                        // the field by reference, it can fill or replace it.
                                                        if (((imageLayer.mtztl == null) 
                                                                    || (legendBox.mtwmu == true))) {
                                                            PointFloat[] points;
                                                            ColorRD[] colors;
                                                            imageLayer.mtztv(iconX, iconY, iconWidth, iconHeight, out points, out colors);
                                                            m_rd.mtteb(ref imageLayer.mtztl, points, colors, false);
                                                        }
                                                        // The clip area is centred on iconY with a 2-pixel
                                                        // margin on the right and bottom. The icon is drawn
                                                        // only if mtvtb accepts the area.
                                                        iconRect = new RectangleRD(iconX, (iconY - (iconHeight / 2)), (iconWidth + 2), (iconHeight + 2));
                                                        if ((mtvtb(legendBox, ref iconRect, false) == true)) {
                                                            RectangleRD oldClip = m_rd.mttdu();
                                                            m_rd.mttdv(iconRect);
                                                            bool oldAntiAliasing = m_rd.mttem();
                                                            m_rd.mtten(true);
                                                            m_rd.mttde(imageLayer.mtztl);
                                                            m_rd.mtten(oldAntiAliasing);
                                                            m_rd.mttdv(oldClip);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Title handling runs for every series, whether or not an icon was drawn. textBounds
            // is passed by reference to the text item and starts out empty.
            textBounds = RectangleRD.Empty;
            // The as-cast gives null for a legend box that is not a LegendBoxXY. The highlight
            // test below reads legendBoxXY when the series is IdleOver and when it is highlighted,
            // so those paths need an XY legend box.
            legendBoxXY = (legendBox as LegendBoxXY);
            // The title colour is replaced by the legend box's mtxfr when the series reports
            // IsHighlighted, or when the mouse is over it (IdleOver) and
            // m_bHighlightSeriesWhenMouseOverTitle is set.
            if ((((series.mtwlw == UserInteractiveObject.InteractionState.IdleOver) 
                        && (legendBoxXY.m_bHighlightSeriesWhenMouseOverTitle == true)) 
                        || (series.IsHighlighted() == true))) {
                titleColor = legendBoxXY.mtxfr;
            }
            // mtuvd gives the title's size in the given font. That size sets the title rectangle
            // and is compared below with what mtvtb leaves visible.
            titleSize = mtuvd(title, font);
            titleRect = new RectangleRD(titleX, titleY, titleSize.Width, titleSize.Height);
            // When mtvtb returns false, the title is neither queued nor given a screen rectangle.
            if ((mtvtb(legendBox, ref titleRect, false) == true)) {
                // If mtvtb narrowed the rectangle below the measured width, mtvsz gets the title,
                // the font, the measuring method and the rectangle by reference, so the queued
                // text fits the narrower area.
                if ((titleRect.Width < titleSize.Width)) {
                    mtvsz(ref title, font, mtuvd, ref titleRect, titleX);
                }
                // The title is not drawn here. It is added to the caller's textItems list,
                // anchored at titleX and at titleY plus half of titleSize.Y.
                textItems.Add(new global::jjkoa(legendBox, null, title, new PointFloat(titleX, (titleY 
                                            + (titleSize.Y / 2f))), font, titleColor, global::jjkmq.mtrvx, global::jjkmq.mtsix, 0d, ref textBounds));
                // The stored title rectangle is moved up by half the measured height. Its other
                // values are truncated to whole pixels: a visible rect at (12.7, 30) with a
                // measured height of 10 is stored with x 12 and y 25.
                series.mtyio.mtxki = new RectangleRD((int)(titleRect.X), (((int)(titleRect.Y)) 
                                - (titleSize.Height / 2f)), (int)(titleRect.Width), (int)(titleRect.Height));
            }
            else {
                // A hidden title stores an empty rectangle, so no rectangle from an earlier layout
                // stays on the series.
                series.mtyio.mtxki = RectangleRD.Empty;
            }
            // When showCheckBox is false, nothing is drawn for the check box and mtxkh is left as
            // it was.
            if ((showCheckBox == true)) {
                RectangleRD checkBoxRect = new RectangleRD(checkBoxX, checkBoxY, checkBoxSize, checkBoxSize);
                if ((mtvtb(legendBox, ref checkBoxRect, false) == true)) {
                    RectangleRD oldClip = m_rd.mttdu();
                    m_rd.mttdv(checkBoxRect);
                    // The check box is drawn clipped to its own rectangle. series.m_bVisible is
                    // passed as its state, together with the legend box's mtxfy, mtxfs, mtxft and
                    // check-mark style.
                    m_rd.mttec(checkBoxX, checkBoxY, checkBoxSize, legendBox.mtxfy, series.m_bVisible, legendBox.mtxfs, legendBox.mtxft, legendBox.m_checkMarkStyle);
                    m_rd.mttdv(oldClip);
                    // The visible check-box rectangle is stored on series.mtyio as whole pixels.
                    series.mtyio.mtxkh = new RectangleRD((int)(checkBoxRect.X), (int)(checkBoxRect.Y), (int)(checkBoxRect.Width), (int)(checkBoxRect.Height));
                }
                else {
                    // A check box outside the visible legend area stores an empty rectangle.
                    series.mtyio.mtxkh = RectangleRD.Empty;
                }
            }
        }
    }
}
