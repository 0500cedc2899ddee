/*
 * Draws two kinds of chart view through the shared renderer m_rd: the legend box of the 3D pie
 * view and the complete polar view. For the legend, mtvme lays each legend-visible slice into a
 * row-and-column grid and hands it to mtvkw. mtvkw draws the slice's checkbox and icon at once,
 * queues its title text and records hit rectangles on the slice. For the polar view, mtvmf runs a
 * fixed sequence of passes, with the grid pass mtvmi called once before and once after mtvmk and
 * mtvmr, and mtvmj drawing axis titles, lines and nibs. Each pass switches the renderer's
 * antialiasing and clip rectangle, so later passes depend on earlier ones restoring them.
 */
using ElvaRo.WPF.ChartingMVVM.Extensions;
using System;
using System.Collections.Generic;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.WPF.ChartingMVVM.Views;
using ElvaRo.WPF.ChartingMVVM.Views.ViewRound;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.ChartingMVVM
{
    public sealed partial class LanneRen : System.Windows.Controls.ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Renders the 3D pie legend box. Antialiasing is turned off while the box is drawn, and
        /// only legend-visible slices become items. Checkboxes and icons are drawn as each item is
        /// placed, but all title texts are collected and drawn together under the box's clip
        /// rectangle. On exit the clip is cleared and antialiasing is switched back on, whatever it
        /// was before the call.
        /// </summary>
        private void mtvme(global::jjkuo legendLayout)
        {
            // Nothing is drawn, and the renderer state is left untouched, when there is no
            // renderer or the legend box is missing or hidden.
            if (this.m_rd == null || this.m_viewPie3D.m_legendBox3DPie == null || !this.m_viewPie3D.m_legendBox3DPie.m_bVisible)
            {
                return;
            }
            this.m_rd.mtten(false);
            LegendBoxBase legendBox = this.m_viewPie3D.m_legendBox3DPie;
            if (legendBox != null)
            {
                legendBox.muegn(this.m_viewPie3D);
            }
            // Passes the box and the layout's position and size values to mtved before any item is
            // placed.
            this.mtved(legendBox, legendLayout.mtwgg, legendLayout.mtwvj, legendLayout.mtwvk, legendLayout.mtwvl, legendLayout.mtwvm, false);
            int itemCount = ((this.m_viewPie3D.m_listPieItems != null) ? this.m_viewPie3D.m_listPieItems.Count : 0);
            for (int i = 0; i < itemCount; i++)
            {
                // sliceIndex and lineCount rise together, so both index the same entry of
                // listPieSlices and listLines.
                int sliceIndex = 0;
                // listLines is used only for its count. It sets how many grid cells get filled,
                // and that count equals the number of slices with m_bShowInLegendBox set.
                List<global::jjktx> listLines = new List<global::jjktx>();
                List<Views.ViewPie3D.PieSlice> listPieSlices = new List<Views.ViewPie3D.PieSlice>();
                int lineCount = 0;
                if (this.m_viewPie3D.m_listPieItems != null)
                {
                    foreach (Views.ViewPie3D.PieSlice pieSlice in this.m_viewPie3D.m_listPieItems)
                    {
                        SeriesTitle3DBase seriesTitle3DBase = pieSlice.m_title;
                        if (pieSlice.m_bShowInLegendBox)
                        {
                            listLines.Add(new global::jjktx(seriesTitle3DBase.m_strTitleText, RectangleRD.Empty, false));
                            listPieSlices.Add(pieSlice);
                        }
                    }
                }

                // Collects the text items of all slices so they can be drawn in one call under the
                // legend clip. pointInt is passed by reference to every placement call, so its
                // value carries from one cell to the next.
                List<global::jjkoa> list = new List<global::jjkoa>();
                PointInt pointInt = default(PointInt);
                // The horizontal layouts fill rows first. With 5 slices and a layout of 2 rows
                // (mtwvn) by 3 columns (mtwvp), slices 0, 1 and 2 go in row 0 and slices 3 and 4
                // in row 1.
                if (legendBox.m_layout == LegendBoxLayout.Horizontal || legendBox.m_layout == LegendBoxLayout.HorizontalRowSpan)
                {
                    // Scroll bar positions are truncated to whole pixels, and a missing scroll bar
                    // counts as 0.
                    int horizontalScroll = (legendBox.m_horizontalScrollBar != null) ? ((int)legendBox.m_horizontalScrollBar.Value) : 0;
                    int verticalScroll = (legendBox.m_verticalScrollBar != null) ? ((int)legendBox.m_verticalScrollBar.Value) : 0;
                    for (int row = 0; row < legendLayout.mtwvn; row++)
                    {
                        for (int column = 0; column < legendLayout.mtwvp; column++)
                        {
                            // This break leaves only the inner loop. Every later outer pass hits
                            // it again at once, so cells past the last slice stay empty.
                            if (lineCount >= listLines.Count)
                            {
                                break;
                            }
                            ColorRD textColor = legendBox.mtxfu;
                            // With series title colors on, each title takes its slice title's
                            // colour instead of the box's common text colour.
                            if (legendBox.m_bUseSeriesTitlesColors)
                            {
                                textColor = listPieSlices[sliceIndex].m_title.mtsnw;
                            }
                            int textX;
                            int textY;
                            int checkBoxX;
                            int checkBoxY;
                            int iconX;
                            int iconY;
                            int reserved1;
                            int reserved2;
                            // mtvdg computes the text, checkbox and icon positions for this row
                            // and column. The last two out values are not used here.
                            this.mtvdg(legendBox, legendLayout.mtwgg, legendLayout.mtwvj, legendLayout.mtwvm, horizontalScroll, verticalScroll, row, column, legendLayout.mtwvo, legendLayout.mtwvq, legendLayout.mtwvr, false, false, out textX, out textY, out checkBoxX, out checkBoxY, out iconX, out iconY, out reserved1, out reserved2, ref pointInt);
                            this.mtvkw(listPieSlices[sliceIndex], iconX, iconY, legendLayout.mtwwk, legendLayout.mtwwl, checkBoxX, checkBoxY, legendBox.mtxgo, legendBox.m_fontSeriesTitle, textX, textY, textColor, ref list);
                            sliceIndex++;
                            lineCount++;
                        }
                    }
                    // The texts are drawn only when the legend clip area is non-empty in both
                    // directions. The previous clip is saved first and restored afterwards, so the
                    // clip of the surrounding drawing is kept.
                    RectangleRD clipRect = this.mtvtc(legendBox, false);
                    if (clipRect.Height > 0f && clipRect.Width > 0f)
                    {
                        RectangleRD clipping = this.m_rd.mttdu();
                        this.m_rd.mttdv(clipRect);
                        this.m_rd.mttdr(list, false);
                        this.m_rd.mttdv(clipping);
                    }
                }
                else if (legendBox.m_layout == LegendBoxLayout.Vertical || legendBox.m_layout == LegendBoxLayout.VerticalColumnSpan)
                {
                    int horizontalScroll = (legendBox.m_horizontalScrollBar != null) ? ((int)legendBox.m_horizontalScrollBar.Value) : 0;
                    int verticalScroll = (legendBox.m_verticalScrollBar != null) ? ((int)legendBox.m_verticalScrollBar.Value) : 0;
                    for (int column = 0; column < legendLayout.mtwvp; column++)
                    {
                        for (int row = 0; row < legendLayout.mtwvn; row++)
                        {
                            if (lineCount >= listLines.Count)
                            {
                                break;
                            }
                            ColorRD textColor = legendBox.mtxfu;
                            if (legendBox.m_bUseSeriesTitlesColors)
                            {
                                textColor = listPieSlices[sliceIndex].m_title.mtsnw;
                            }
                            int textX;
                            int textY;
                            int checkBoxX;
                            int checkBoxY;
                            int iconX;
                            int iconY;
                            int reserved1;
                            int reserved2;
                            // mtvdh is the column-first counterpart of mtvdg and takes the same
                            // arguments.
                            this.mtvdh(legendBox, legendLayout.mtwgg, legendLayout.mtwvj, legendLayout.mtwvm, horizontalScroll, verticalScroll, row, column, legendLayout.mtwvo, legendLayout.mtwvq, legendLayout.mtwvr, false, false, out textX, out textY, out checkBoxX, out checkBoxY, out iconX, out iconY, out reserved1, out reserved2, ref pointInt);
                            this.mtvkw(listPieSlices[sliceIndex], iconX, iconY, legendLayout.mtwwk, legendLayout.mtwwl, checkBoxX, checkBoxY, legendBox.mtxgo, legendBox.m_fontSeriesTitle, textX, textY, textColor, ref list);
                            sliceIndex++;
                            lineCount++;
                        }
                    }
                    RectangleRD clipRect = this.mtvtc(legendBox, false);
                    if (clipRect.Height > 0f && clipRect.Width > 0f)
                    {
                        RectangleRD clipping = this.m_rd.mttdu();
                        this.m_rd.mttdv(clipRect);
                        this.m_rd.mttdr(list, false);
                        this.m_rd.mttdv(clipping);
                    }
                }
            }
            // Setting an empty clip clears clipping for whatever is drawn after the legend.
            this.m_rd.mttdv(RectangleRD.Empty);
            this.m_rd.mtten(true);
        }

        /// <summary>
        /// Draws one legend item. The checkbox and icon are drawn directly, and the title text is
        /// appended to textItems for the caller to draw. The item's clipped checkbox and text
        /// rectangles are stored in slice.mtyio, as mtxkh and mtxki, or Empty when the part lies
        /// outside the box.
        /// </summary>
        private void mtvkw(Views.ViewPie3D.PieSlice slice, int iconX, int iconY, int iconWidth, int iconHeight, int checkBoxX, int checkBoxY, int checkBoxSize, global::jjkol font, int textX, int textY, ColorRD textColor, ref List<global::jjkoa> textItems)
        {
            if (this.m_viewPie3D.m_legendBox3DPie.m_bShowCheckboxes)
            {
                // The checkbox is a square of side checkBoxSize whose top-left corner is at
                // checkBoxX, checkBoxY.
                RectangleRD checkBoxRect = new RectangleRD((float)checkBoxX, (float)checkBoxY, (float)checkBoxSize, (float)checkBoxSize);
                // mtvtb trims the rectangle to the legend box through the ref argument. A false
                // result means no part is visible, and then the stored rectangle becomes Empty.
                if (this.mtvtb(this.m_viewPie3D.m_legendBox3DPie, ref checkBoxRect, false))
                {
                    slice.mtyio.mtxkh = checkBoxRect;
                    RectangleRD clipping = this.m_rd.mttdu();
                    this.m_rd.mttdv(checkBoxRect);
                    // The mark inside the checkbox follows the slice's m_bExplode flag. The clip
                    // is narrowed to the trimmed square for this draw only and then restored.
                    this.m_rd.mttec(checkBoxX, checkBoxY, checkBoxSize, this.m_viewPie3D.m_legendBox3DPie.mtxfy, slice.m_bExplode, this.m_viewPie3D.m_legendBox3DPie.mtxfs, this.m_viewPie3D.m_legendBox3DPie.mtxft, this.m_viewPie3D.m_legendBox3DPie.m_checkMarkStyle);
                    this.m_rd.mttdv(clipping);
                }
                else
                {
                    slice.mtyio.mtxkh = RectangleRD.Empty;
                }
            }
            if (this.m_viewPie3D.m_legendBox3DPie.m_bShowIcons)
            {
                // The icon object is built only while the slice has none yet; later calls reuse
                // slice.mtypq. Its origin (0.5, 0.5) anchors it at its centre, so iconY is the
                // vertical middle of the icon.
                if (slice.mtypq == null && this.m_viewPie3D.m_legendBox3DPie.m_bShowIcons)
                {
                    this.m_rd.mttdq(new PointFloat(0.5f, 0.5f), new PointFloat((float)(iconX + iconWidth / 2), (float)iconY), (float)iconWidth, (float)iconHeight, 0f, slice.mtypn, slice.mtypn, ref slice.mtypq);
                }
                // The icon's box is centred on iconY. For example, iconX 10, iconY 40, width 16
                // and height 12 give a centre of (18, 40) and a box of (10, 34, 16, 12).
                RectangleRD iconRect = new RectangleRD((float)iconX, (float)(iconY - iconHeight / 2), (float)iconWidth, (float)iconHeight);
                if (this.mtvtb(this.m_viewPie3D.m_legendBox3DPie, ref iconRect, false))
                {
                    this.m_rd.mttde(slice.mtypq);
                }
            }
            RectangleRD textBounds = RectangleRD.Empty;
            // The highlight text colour replaces the given colour while the mouse is over the
            // slice and the box highlights on mouse-over, or whenever the slice reports itself
            // highlighted.
            if ((slice.mtwlw == UserInteractiveObject.InteractionState.IdleOver && this.m_viewPie3D.m_legendBox3DPie.m_bHighlightSeriesWhenMouseOverTitle) || slice.IsHighlighted())
            {
                textColor = this.m_viewPie3D.m_legendBox3DPie.mtxfr;
            }
            string titleText = slice.m_title.m_strTitleText;
            // textSize is the measured size of the title in the given font. The rectangle starts
            // at textX, textY with that size and is then trimmed to the box.
            RectangleRD textSize = this.mtuvd(titleText, font);
            RectangleRD textRect = new RectangleRD((float)textX, (float)textY, textSize.Width, textSize.Height);
            if (this.mtvtb(this.m_viewPie3D.m_legendBox3DPie, ref textRect, false))
            {
                // If trimming made the rectangle narrower than the text, mtvsz shortens titleText
                // and adjusts textRect through its ref arguments.
                if (textRect.Width < textSize.Width)
                {
                    this.mtvsz(ref titleText, font, this.mtuvd, ref textRect, textX);
                }
                // The text is anchored at textY plus half of the measured rectangle's Y.
                textItems.Add(new global::jjkoa(slice.m_title, slice.m_title, titleText, new PointFloat((float)textX, (float)textY + textSize.Y / 2f), font, textColor, global::jjkmq.mtrvx, global::jjkmq.mtsix, 0.0, ref textBounds));
                slice.mtyio.mtxki = textRect;
                // The stored text hit rectangle is shifted up by half the text height, so it is
                // centred vertically on textY.
                slice.mtyio.mtxki.Y = slice.mtyio.mtxki.Y - textSize.Height / 2f;
                return;
            }
            slice.mtyio.mtxki = RectangleRD.Empty;
        }


        /// <summary>
        /// Renders the polar view. The passes run in a fixed order inside a try block, and a
        /// failure is reported as a warning rather than thrown, so the cleanup after the block
        /// still runs. mudzp is called on the renderer even when there is no polar view.
        /// </summary>
        private void mtvmf()
        {
            this.m_rd.mudzp();
            if (this.m_viewPolar == null)
            {
                return;
            }
            this.m_viewPolar.muegn(this);
            this.m_viewPolar.mtyju();
            if (this.m_viewPolar.mtxng.HasFlag(global::jjkrt.mttnp))
            {
                this.m_viewPolar.muehg();
            }
            // Antialiasing is on only when the configured anti-alias level is 2 or more. The same
            // test is repeated after the grid pass because mtvmi leaves the last axis's setting in
            // place.
            this.m_rd.mtten(1u < this.m_renderOptions.m_uiAntiAliasLevel);
            if (this.m_viewPolar.mtzeg())
            {
                this.m_viewPolar.muehf();
            }
            try
            {
                this.m_viewPolar.mtyjh.Clear();
                this.mtvez();
                // mtynz receives the two measuring methods mtuui and mtuvd and returns the layout
                // that is later passed to mtvmq.
                global::jjkup layout = this.m_viewPolar.mtynz(this.mtuui, this.mtuvd);
                this.m_rd.muefu(this.m_viewPolar.m_iMarginLeft, this.m_viewPolar.m_iMarginTop, this.m_viewPolar.m_iMarginRight, this.m_viewPolar.m_iMarginBottom);
                this.mtvmg();
                // The graph rectangle read here is written back by mtyjz(graphRect) after the axes
                // are drawn, so any change made to it during the passes is undone.
                RectangleRD graphRect = this.m_viewPolar.mtyjz();
                this.mtvms(this.m_viewPolar);
                // First grid pass, for axes whose grid order is not FrontOfSeries. The second pass
                // after mtvmr handles the FrontOfSeries grids.
                this.mtvmi(true);
                this.m_rd.mtten(1u < this.m_renderOptions.m_uiAntiAliasLevel);
                this.mtvmm(true);
                this.mtvmk();
                this.mtvmr(this.m_viewPolar);
                this.mtvmm(false);
                this.mtvmi(false);
                this.mtvmj();
                this.mtvmn();
                this.m_viewPolar.mtyjz(graphRect);
                this.m_viewPolar.mtxnq(this.m_rd, false);
                this.mtvmp();
                this.mtvmq(layout);
                // The data cursor is drawn only when the renderer reports true from muduv, the
                // cursor exists and is visible, and mtuxi is set. Its position comes from mtutn,
                // converted to float.
                if (this.m_rd != null && this.m_rd.muduv() && this.m_viewPolar != null && this.m_viewPolar.m_dataCursor != null && this.m_viewPolar.m_dataCursor.m_bVisible && this.mtuxi)
                {
                    PointFloat pointFloat = new PointFloat((float)this.mtutn.X, (float)this.mtutn.Y);
                    this.m_viewPolar.m_dataCursor.muegn(this.m_viewPolar);
                    this.mtvjo(this.m_viewPolar.m_dataCursor, pointFloat, false);
                }
                this.m_viewPolar.mtqyw();
            }
            catch (Exception ex)
            {
                // The exception text and stack trace are reported with Warning severity. Execution
                // then continues, so antialiasing is turned off and mtxnn and mtvhd still run.
                this.mtucv(MessageSeverity.Warning, MessageType.DrawingOfImageFailed, this, ex.ToString(), ex.StackTrace, false, ex);
            }
            this.m_rd.mtten(false);
            this.m_viewPolar.mtxnn();
            this.mtvhd(this.m_viewPolar);
        }



        /// <summary>
        /// Copies the polar view's mtykh into mtuxv, but only when mtuqc is a ViewRoundBase.
        /// </summary>
        private void mtvmg()
        {
            if (!(this.mtuqc is ViewRoundBase))
            {
                return;
            }
            this.mtuxv = this.m_viewPolar.mtykh;
        }


        /// <summary>
        /// Draws a geometry that mudxx builds from a center, two radii and a line width. It is
        /// cached in mtuxw together with the four inputs and rebuilt only when the cache is empty
        /// or any input differs exactly from the cached one. If the build leaves mtuxw null,
        /// nothing is drawn.
        /// </summary>
        private void mtvmh(PointFloat center, float lineWidth, double radius1, double radius2)
        {
            if (this.mtuxw == null || this.mtuxx != center || this.mtuxy != lineWidth || this.mtuxz != radius1 || this.mtuya != radius2)
            {
                PointFloat[] points = null;
                RectangleRD rectangleRD = default(RectangleRD);
                // Both colours passed are white, and the two angle arguments are zero.
                this.m_rd.mudxx(center, radius1, radius2, 0.0, 0.0, lineWidth, ColorRD.White, ColorRD.White, lineWidth, ref points, ref rectangleRD, ref this.mtuxw);
                this.mtuxx = center;
                this.mtuxy = lineWidth;
                this.mtuxz = radius1;
                this.mtuya = radius2;
            }
            if (this.mtuxw == null)
            {
                return;
            }
            this.m_rd.mttdh(this.mtuuc, 0);
            this.m_rd.mttdg(this.mtuxw);
        }


        /// <summary>
        /// Draws the grid parts of every visible polar axis in one of two passes. With behindSeries
        /// true, the axes whose GridVisibilityOrder is not FrontOfSeries are drawn; with false,
        /// only the FrontOfSeries ones. Each axis sets the renderer's antialiasing to its own flag,
        /// and the last one's setting stays in force after the loop.
        /// </summary>
        private void mtvmi(bool behindSeries)
        {
            if (this.m_viewPolar == null || this.m_viewPolar.m_listAxesPolar == null)
            {
                return;
            }
            for (int i = 0; i < this.m_viewPolar.m_listAxesPolar.Count; i++)
            {
                AxisPolar axisPolar = this.m_viewPolar.m_listAxesPolar[i];
                if (axisPolar.m_bVisible && (axisPolar.GridVisibilityOrder == GridVisibilityOrder.FrontOfSeries) != behindSeries)
                {
                    // When mucyb is set, mucwl runs before the parts are drawn.
                    if (axisPolar.mucyb)
                    {
                        axisPolar.mucwl();
                    }
                    axisPolar.mucyx(false);
                    this.m_rd.mtten(axisPolar.m_bAntialiasing);
                    if (axisPolar.m_gridOptionsAngular != null && axisPolar.m_gridOptionsAngular.m_bVisible && axisPolar.mucyd != null)
                    {
                        // Each part is drawn only if its object exists. The angular grid also
                        // needs its grid options to be present and visible, and the axis circle
                        // needs m_bAngularAxisCircleVisible.
                        this.m_rd.mttde(axisPolar.mucyd);
                    }
                    if (axisPolar.m_bAngularAxisCircleVisible && axisPolar.mucyf != null)
                    {
                        this.m_rd.mttde(axisPolar.mucyf);
                    }
                    if (axisPolar.mtxdh != null)
                    {
                        foreach (global::jjksk value in axisPolar.mtxdh)
                        {
                            this.m_rd.mttde(value);
                        }
                    }
                    if (axisPolar.mtxdg != null)
                    {
                        foreach (global::jjksk value2 in axisPolar.mtxdg)
                        {
                            this.m_rd.mttde(value2);
                        }
                    }
                    if (axisPolar.mucye != null)
                    {
                        this.m_rd.mttde(axisPolar.mucye);
                    }
                    if (axisPolar.mucyi != null)
                    {
                        // The axis's text list mucyi is drawn last, on top of the grid lines.
                        this.m_rd.mttdr(axisPolar.mucyi, false);
                    }
                }
            }
        }


        /// <summary>
        /// Draws each visible polar axis's title, units, diameter axis line and mouse nibs, and
        /// rebuilds viewPolar.mtyjg from the queued texts. Titles and units are drawn at once with
        /// rotation, while their text items are collected in list and drawn at the end of each
        /// axis. The method does nothing when there are no axes.
        /// </summary>
        private void mtvmj()
        {
            if (this.m_viewPolar.m_listAxesPolar == null || this.m_viewPolar.m_listAxesPolar.Count < 1)
            {
                return;
            }
            Views.ViewPolar.ViewPolar viewPolar = this.m_viewPolar;
            PointFloat center = viewPolar.mtykg;
            viewPolar.mtyjg.Clear();
            foreach (AxisPolar axisPolar in viewPolar.m_listAxesPolar)
            {
                if (axisPolar.m_bVisible)
                {
                    if (axisPolar != null)
                    {
                        axisPolar.muegn(viewPolar);
                    }
                    List<global::jjkoa> list = new List<global::jjkoa>();
                    double amplitudeAngle = axisPolar.m_dAmplitudeAxisRenderedAngleRad;
                    double angularAngle = axisPolar.m_dAngularAxisRenderedAngleRad;
                    if (axisPolar.m_title != null && axisPolar.m_title.m_bVisible)
                    {
                        // The measured title size is cached in mtsnr and measured again only while
                        // it is still Empty.
                        if (axisPolar.m_title.mtsnr == RectangleRD.Empty)
                        {
                            axisPolar.m_title.mtsnr = this.mtuvd(axisPolar.m_title.m_strTitleText, axisPolar.m_title.mtsaa);
                        }
                        // mtvmt places the title along the amplitude axis angle from the view
                        // center, appends text items to list and returns the title item. mtvij
                        // then gives that item's center point.
                        global::jjkoa titleItem = this.mtvmt(viewPolar, axisPolar, axisPolar.m_title, center, axisPolar.mucyh, amplitudeAngle, axisPolar.m_innerCircleRadiusPercentage, ref list);
                        viewPolar.mtyjg.AddRange(list);
                        PointFloat titleCenter = this.mtvij(titleItem, this.mtuvd);
                        // r is centred on that point and uses the cached measured size.
                        RectangleRD r = new RectangleRD(titleCenter.X - axisPolar.m_title.mtsnr.Width / 2f, titleCenter.Y - axisPolar.m_title.mtsnr.Height / 2f, axisPolar.m_title.mtsnr.Width, axisPolar.m_title.mtsnr.Height);
                        // mtznt keeps a whole-number copy of r. The int casts truncate toward
                        // zero, so a Left of 12.7 becomes 12 and -3.4 becomes -3.
                        axisPolar.m_title.mtznt = new RectangleRD((float)((int)r.Left), (float)((int)r.Top), (float)((int)r.Width), (float)((int)r.Height));
                        axisPolar.m_title.mtzny();
                        double titleAngle = axisPolar.m_title.m_dAngle;
                        // On a reversed axis the title's own angle is negated. The axis angle, in
                        // degrees, is then added for drawing. For example, a title angle of 10 on
                        // a reversed axis at π/2 radians is drawn at -10 + 90 = 80 degrees.
                        if (axisPolar.m_bReversed)
                        {
                            titleAngle = -axisPolar.m_title.m_dAngle;
                        }
                        this.mtvpu(r, new PointFloat(0.5f, 0.5f), axisPolar.m_title.m_fill, false, RectangleRD.Empty, titleAngle + amplitudeAngle.RadToDeg(), axisPolar.m_title.m_border.m_style, (float)axisPolar.m_title.m_border.m_dWidth, axisPolar.m_title.m_border.mtubx, axisPolar.m_title.m_border.mtuby, false);
                        // m_dDrawAngle keeps only the signed title angle, without the axis angle.
                        axisPolar.m_title.m_dDrawAngle = titleAngle;
                    }
                    // Units follow the same steps as the title, but use the angular axis angle.
                    if (axisPolar.m_units != null && axisPolar.m_units.m_bVisible)
                    {
                        if (axisPolar.m_units.mtsnr == RectangleRD.Empty)
                        {
                            axisPolar.m_units.mtsnr = this.mtuvd(axisPolar.m_units.m_strTitleText, axisPolar.m_units.mtsaa);
                        }
                        global::jjkoa unitsItem = this.mtvmt(viewPolar, axisPolar, axisPolar.m_units, center, axisPolar.mucyh, angularAngle, axisPolar.m_innerCircleRadiusPercentage, ref list);
                        // list also still holds the title's items at this point, and all of its
                        // contents are added to mtyjg again.
                        viewPolar.mtyjg.AddRange(list);
                        PointFloat unitsCenter = this.mtvij(unitsItem, this.mtuvd);
                        RectangleRD r2 = new RectangleRD(unitsCenter.X - axisPolar.m_units.mtsnr.Width / 2f, unitsCenter.Y - axisPolar.m_units.mtsnr.Height / 2f, axisPolar.m_units.mtsnr.Width, axisPolar.m_units.mtsnr.Height);
                        axisPolar.m_units.mtznt = new RectangleRD((float)((int)r2.Left), (float)((int)r2.Top), (float)((int)r2.Width), (float)((int)r2.Height));
                        axisPolar.m_units.mtzny();
                        double unitsAngle = axisPolar.m_units.m_dAngle;
                        if (axisPolar.m_bReversed)
                        {
                            unitsAngle = -axisPolar.m_units.m_dAngle;
                        }
                        this.mtvpu(r2, new PointFloat(0.5f, 0.5f), axisPolar.m_units.m_fill, false, RectangleRD.Empty, unitsAngle + angularAngle.RadToDeg(), axisPolar.m_units.m_border.m_style, (float)axisPolar.m_units.m_border.m_dWidth, axisPolar.m_units.m_border.mtubx, axisPolar.m_units.m_border.mtuby, false);
                        axisPolar.m_units.m_dDrawAngle = unitsAngle;
                    }
                    if (axisPolar.mucya || axisPolar.m_bAllowMouseScaling)
                    {
                        axisPolar.muela();
                    }
                    // The diameter axis line and its nibs use the axis's own antialiasing setting.
                    if (axisPolar.m_bDiamAxisLineVisible)
                    {
                        this.m_rd.mtten(axisPolar.m_bAntialiasing);
                        if (axisPolar.mucwr != null)
                        {
                            this.m_rd.mttde(axisPolar.mucwr);
                        }
                        if (axisPolar.mucwq != null)
                        {
                            this.m_rd.mttde(axisPolar.mucwq);
                        }
                        if (axisPolar.mucyg != null)
                        {
                            this.m_rd.mttde(axisPolar.mucyg);
                        }
                        PointFloat orientationOrigo = new PointFloat(0.5f, 0.5f);
                        PointFloat randomLocationOrign = new PointFloat(axisPolar.mucyj.X, axisPolar.mucyj.Y);
                        SizeFloat size = new SizeFloat(axisPolar.mucyj.Width, axisPolar.mucyj.Height);
                        ColorRD color;
                        // The axis shape is shown highlighted when interaction and highlighting
                        // are on and either mtxcg equals muczt or, with mtxcg at its default, the
                        // mouse state is mucqy and scrolling is allowed. Simple highlighting
                        // derives the colour via mtssg from white. Otherwise mtuqz is incremented
                        // on every such draw and the colour is derived with mtuqh. When not
                        // highlighted, the colour is derived with black.
                        if (axisPolar.m_bUserInteraction && axisPolar.m_mouseHighlight != Highlight.Off && (axisPolar.mtxcg == AxisRoundBase.conas.muczt || (axisPolar.m_mouseOverState == AxisRoundBase.conat.mucqy && axisPolar.mtxcg == default(AxisRoundBase.conas) && axisPolar.m_bAllowMouseScrolling)))
                        {
                            if (axisPolar.m_mouseHighlight == Highlight.Simple)
                            {
                                color = axisPolar.mucsd.mtssg(ColorRD.White, 50.0);
                            }
                            else
                            {
                                this.mtuqz++;
                                color = axisPolar.mucsd.mtssg(this.mtuqh, 50.0);
                            }
                        }
                        else
                        {
                            color = axisPolar.mucsd.mtssg(ColorRD.Black, 50.0);
                        }
                        // The shape is drawn at mucyj's corner with mucyj's size, anchored at its
                        // centre and rotated by the amplitude axis angle.
                        this.m_rd.mudyq(orientationOrigo, randomLocationOrign, size, color, color, global::jjkmp.mtrbe, axisPolar.AmplitudeAxisRenderedAngle, global::jjknb.mtskl, 0f, axisPolar.mucsd, axisPolar.mucsd);
                        // Two scale nibs are drawn only when mouse scaling is allowed. Each is
                        // lightened with white while its own state matches, that is muczv or muczy
                        // for the first and muczw or muczz for the second, and darkened with black
                        // otherwise.
                        if (axisPolar.m_bAllowMouseScaling)
                        {
                            orientationOrigo = new PointFloat(0.5f, 0.5f);
                            randomLocationOrign = new PointFloat(axisPolar.mucyk.Left, axisPolar.mucyk.Top);
                            size = new SizeFloat(axisPolar.mucyk.Size.Width, axisPolar.mucyk.Size.Height);
                            if (axisPolar.m_bUserInteraction && (axisPolar.mtxcg == AxisRoundBase.conas.muczv || (axisPolar.m_mouseOverState == AxisRoundBase.conat.muczy && axisPolar.mtxcg == default(AxisRoundBase.conas))))
                            {
                                color = axisPolar.m_scaleNib.mtsnw.mtssg(ColorRD.White, 50.0);
                            }
                            else
                            {
                                color = axisPolar.m_scaleNib.mtsnw.mtssg(ColorRD.Black, 50.0);
                            }
                            // Both nibs use m_dAngleScaleNib for rotation and pass 1 where the
                            // axis shape passes 0.
                            this.m_rd.mudyq(orientationOrigo, randomLocationOrign, size, color, color, global::jjkmp.mtrbe, axisPolar.m_dAngleScaleNib, global::jjknb.mtskl, 1f, axisPolar.m_scaleNib.mtsnw, axisPolar.m_scaleNib.mtsnw);
                            randomLocationOrign = new PointFloat(axisPolar.mucyl.Left, axisPolar.mucyl.Top);
                            if (axisPolar.m_bUserInteraction && (axisPolar.mtxcg == AxisRoundBase.conas.muczw || (axisPolar.m_mouseOverState == AxisRoundBase.conat.muczz && axisPolar.mtxcg == default(AxisRoundBase.conas))))
                            {
                                color = axisPolar.m_scaleNib.mtsnw.mtssg(ColorRD.White, 50.0);
                            }
                            else
                            {
                                color = axisPolar.m_scaleNib.mtsnw.mtssg(ColorRD.Black, 50.0);
                            }
                            // The second nib reuses the centre anchor from the first and takes its
                            // own corner and size from mucyl.
                            size = new SizeFloat(axisPolar.mucyl.Size.Width, axisPolar.mucyl.Size.Height);
                            this.m_rd.mudyq(orientationOrigo, randomLocationOrign, size, color, color, global::jjkmp.mtrbe, axisPolar.m_dAngleScaleNib, global::jjknb.mtskl, 1f, axisPolar.m_scaleNib.mtsnw, axisPolar.m_scaleNib.mtsnw);
                        }
                    }
                    if (axisPolar.mucws != null && 0 < axisPolar.mucws.Count)
                    {
                        // The axis's text list mucws is drawn after the line and nibs.
                        this.m_rd.mttdr(axisPolar.mucws, false);
                    }
                    // The title and units texts collected in list are drawn last, on top of
                    // everything else for this axis.
                    if (0 < list.Count)
                    {
                        this.m_rd.mttdr(list, false);
                    }
                }
            }
        }
    }
}
