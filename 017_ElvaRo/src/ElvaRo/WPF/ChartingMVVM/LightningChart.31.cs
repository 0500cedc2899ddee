/*
 * Part of the LightningChart control. It draws overlay labels and renders the intensity series of
 * one X axis off-screen, then copies that image into the chart's own output surface. It also works
 * out where the chart title sits and reacts to changes of the chart's dependency properties. The
 * drawing methods share the renderer m_rd, the output target mtuzw and the chart size fields mturc
 * and mturb. They change clipping, size and margins for a while, so they save the old values first
 * and put them back before returning. The property callbacks store the new value in a field, hook
 * or unhook objects the chart holds, and then ask for a redraw through mtvhe or mtvhi.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;

using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.OverlayElements;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.WPF.ChartingMVVM.Views;
using ElvaRo.WPF.ChartingMVVM.Views.View3D;
using ElvaRo.WPF.ChartingMVVM.Views.ViewPie3D;
using ElvaRo.WPF.ChartingMVVM.Views.ViewPolar;
using ElvaRo.WPF.ChartingMVVM.Views.ViewSmith;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;

using ElvaRo.RenderingDefinitions;
using System.IO.MemoryMappedFiles;

namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {

        
        #region Methods

        /// <summary>
        /// Draws one overlay label in three layers, each over the previous one: the optional box
        /// shadow, the filled and bordered background box, then the text with its optional text
        /// shadow. The box is centred on m_pnLocation and rotated by m_dAngle around m_pnAnchor. An
        /// invisible label draws nothing, and any clipping changed here is put back at the end.
        /// </summary>
        private void mtvwu(ElvaRo.WPF.ChartingMVVM.OverlayElements.OverlayLabel label)
        {
            if (label.m_bVisible)
            {   
                // The measured text size becomes both the stored label size and the box size, so
                // the background box is exactly as large as the text. For example, text measured
                // as 80 by 16 gives a box from the location minus (40, 8) to the location plus
                // (40, 8).
                ElvaRo.RenderingDefinitions.RectangleRD rdLabelText = mtuvd(label.m_strText, label.m_textStyle.mtsaa);

                label.m_size.m_dWidth = rdLabelText.Width;
                label.m_size.m_dHeight = rdLabelText.Height;
                float fWidth = rdLabelText.Width;
                float fHeight = rdLabelText.Height;

                ElvaRo.RenderingDefinitions.RectangleRD rectLimits = ElvaRo.RenderingDefinitions.RectangleRD.Empty;
                // When the label is kept inside the graph margins, the current clip is saved in
                // rectLimits so it can be restored at the end, and the clip is narrowed to the
                // view's mtxxm area. Otherwise rectLimits stays RectangleRD.Empty.
                if (label.m_bLimitInsideGraphMargins)
                {
                    rectLimits = mtuzw.mttdu();
                    mtuzw.mttdv(this.m_viewXY.mtxxm);
                }

                // The anchor is the point the box, its shadow and the text are all rotated about,
                // so every rotated call below receives this same point.
                PointFloat ptAnchor = new PointFloat((float)label.m_pnAnchor.m_dX, (float)label.m_pnAnchor.m_dY);
                RectangleRD rectBoundsLabel;

                // The shadow box has the same size as the main box, shifted by the integer shadow
                // offset, and gets a solid fill in the shadow colour. It is drawn first so the
                // main box covers all of it except the offset strip. The temporary Fill is
                // disposed right after this single use.
                if (label.m_shadow.m_bVisible)
                {
                    Fill fillShadow = new Fill(null);
                    fillShadow.mtsnw = label.m_shadow.mtsnw;
                    fillShadow.m_enumGradientFillType = GradientFill.Solid;

                    rectBoundsLabel = new RectangleRD((float)(label.m_pnLocation.m_dX - fWidth / 2.0 + label.m_shadow.m_offset.m_iX),
                                                      (float)(label.m_pnLocation.m_dY - fHeight / 2.0 + label.m_shadow.m_offset.m_iY),
                                                       fWidth, fHeight);

                    mtvvx(rectBoundsLabel, ptAnchor, label.m_dAngle, fillShadow, true);
                    fillShadow.Dispose();
                }

                //Main background with border
                rectBoundsLabel = new RectangleRD((float)(label.m_pnLocation.m_dX - fWidth / 2.0),
                                                  (float)(label.m_pnLocation.m_dY - fHeight / 2.0),
                                                   fWidth, fHeight);

                // mtvvq receives the fill, the border style, width and colours, the limit flag and
                // the view's mtxxn rectangle. Background and border are therefore drawn in one
                // call with the same rotation as the shadow.
                mtvvq(rectBoundsLabel, ptAnchor, label.m_fill, label.m_bLimitInsideGraphMargins,
                                                        this.m_viewXY.mtxxn, label.m_dAngle, label.m_border.m_style,
                                                  (float)label.m_border.m_dWidth, label.m_border.mtubx, label.m_border.mtuby);


                //Text drawing
                PointFloat ptLocation;
                PointFloat ptGrfx, ptGrfxT;

                // mtxct turns the label size, centre, anchor, text alignment, rotation and text
                // distance into two points. ptGrfx is the base position the text is drawn from;
                // ptGrfxT is passed to every text call below as their second point.
                jjkve.mtxct(new SizeFloat((float)label.m_size.m_dWidth, (float)label.m_size.m_dHeight),
                                         new PointFloat((float)label.m_pnLocation.m_dX, (float)label.m_pnLocation.m_dY),
                                          ptAnchor,
                                         label.m_textStyle.m_enumHorizAlign,
                                         label.m_textStyle.m_enumVertAlign,
                                         label.m_dAngle, 
                                         label.m_textStyle.m_iDistance,
                                         out ptGrfx,
                                         out ptGrfxT);


                ptLocation = new PointFloat(ptGrfxT.X, ptGrfxT.Y);

                // Edge cutting applies only when it is requested and the label angle is a whole
                // multiple of 90 degrees, tested with a floating remainder. Angles of 0, 90 or
                // -180 qualify; 45 or 90.5 do not.
                bool bCutToAxisRange = label.m_textStyle.m_bCutOnEdges && (label.m_dAngle % 90.0 == 0.0);

                // Everything from here up to the clip restore depends on the text being visible;
                // the box layers above are drawn either way. Each text call uses the text style
                // angle plus the label angle. The last, main call writes its drawn bounds into
                // label.m_textStyle.mtsnr through its ref argument.
                if (label.m_textStyle.m_bVisible)
                {
                    //Overlay Labels Occupied region
                    if (bCutToAxisRange)
                    {
                        // The rotated label rectangle from muefg becomes the clip. If the label is
                        // also limited to the graph margins, the clip is instead built by mtsnm
                        // from the margin clip set earlier and this rectangle.
                        RectangleRD rect = m_rd.muefg(new SizeFloat(fWidth, fHeight), label.m_dAngle,
                                                      new PointFloat(ptAnchor.X, ptAnchor.Y),
                                                      new PointFloat((float)label.m_pnLocation.m_dX,(float)label.m_pnLocation.m_dY));

                        if(label.m_bLimitInsideGraphMargins)
                            mtuzw.mttdv(RectangleRD.mtsnm(mtuzw.mttdu(), rect));
                        else
                            mtuzw.mttdv(rect);                        
                    }

                    // DropShadow draws the text once in the shadow colour, moved by the sum of the
                    // text offset and the shadow offset. For example, a text offset of (2, 0) and
                    // a shadow offset of (1, 1) put the shadow at ptGrfx plus (3, 1). rdText only
                    // receives the measured bounds and is then dropped.
                    if (label.m_textStyle.m_shadow.m_style == TextShadowStyle.DropShadow)
                    {
                        RectangleRD rdText = new RectangleRD();
                        PointFloat ptShadow = new PointFloat(ptGrfx.X + label.m_textStyle.m_offset.m_iX + label.m_textStyle.m_shadow.m_offset.m_iX,
                                                             ptGrfx.Y + label.m_textStyle.m_offset.m_iY + label.m_textStyle.m_shadow.m_offset.m_iY);

                        mtuzw.mttdt(label.m_strText,
                                    ptShadow, ptLocation,                        
                                    label.m_textStyle.mtsaa,
                                    label.m_textStyle.m_shadow.mtsnw,
                                    label.m_textStyle.m_dAngle + label.m_dAngle, ref rdText);

                    }
                    else if(label.m_textStyle.m_shadow.m_style == TextShadowStyle.HighContrast)
                    {
                        RectangleRD rdText = new RectangleRD();
                        // The two arrays pair up into the eight neighbour offsets one pixel away:
                        // (1,-1), (1,0), (1,1), (0,1), (-1,1), (-1,0), (-1,-1) and (0,-1). The
                        // text is drawn eight times in the mtxcl colour, forming an outline around
                        // the glyphs, and the main text drawn afterwards covers the centre.
                        int[] deltaPosX = { 1, 1, 1, 0, -1, -1, -1, 0 };
                        int[] deltaPosY = { -1, 0, 1, 1, 1, 0, -1, -1 };

                        for (int i = 0; i < 8; ++i)
                        {
                            PointFloat ptShadow = new PointFloat(ptGrfx.X + label.m_textStyle.m_offset.m_iX + deltaPosX[i],
                                                                 ptGrfx.Y + label.m_textStyle.m_offset.m_iY + deltaPosY[i]);

                            mtuzw.mttdt(label.m_strText, ptShadow, 
                                        ptLocation,
                                        label.m_textStyle.mtsaa,
                                        label.m_textStyle.m_shadow.mtxcl,
                                        label.m_textStyle.m_dAngle + label.m_dAngle,
                                        ref rdText);
                        }
                    }

                    //Actual Drawing
                    mtuzw.mttdt(label.m_strText,
                                new PointFloat(ptGrfx.X + label.m_textStyle.m_offset.m_iX,
                                               ptGrfx.Y + label.m_textStyle.m_offset.m_iY),
                                               ptLocation,
                                               label.m_textStyle.mtsaa,
                                               label.m_textStyle.mtsnw,
                                               label.m_textStyle.m_dAngle + label.m_dAngle, ref label.m_textStyle.mtsnr);
                }

                //Restore clipping
                if (label.m_bLimitInsideGraphMargins | bCutToAxisRange)
                {
                    // The clip is restored whenever either the margin limit or the edge cut
                    // changed it. The non-short-circuit | on two bools gives the same result as
                    // ||.
                    mtuzw.mttdv(rectLimits);
                }
            }
        }

        /// <summary>
        /// Renders the intensity series bound to one X axis into the renderer m_rd at a separate
        /// screen size. It then copies the plot area of that image into the chart's output, scaled
        /// to the chart's own size. Chart size, margins and mouse highlights are swapped out for
        /// the render and put back afterwards. The remaining parameters pass unchanged to mtvqy,
        /// with true added as its last argument.
        /// </summary>
        private void mtvwv(ElvaRo.WPF.ChartingMVVM.Axes.AxisX axis,
                                    double first,
                                    double second,
                                    int layer,
                                    double third,                        
                                    int parameter,
                                    bool flag)
        {
            // Returns without drawing in four cases: there is no renderer or XY view, layer is
            // outside 0 to 1, the axis has no intensity series, or none of those series is
            // visible.
            if (this.m_rd == null || this.m_viewXY == null)
                return;

            if (layer < 0 || layer > 1)
                return;
            IList<ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensitySeriesBase> iseries = this.m_viewXY.GetIntensitySeriesOfAxisX(axis);
            if (iseries.Count < 1)
                return;

            bool bSeriesVisiblePresent = false;
            foreach (ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensitySeriesBase ii in iseries)
            {
                if (ii.m_bVisible)
                {
                    bSeriesVisiblePresent = true;
                    break;
                }
            }

            if (!bSeriesVisiblePresent)
                return;

            //API Accelerator re-allocation
            int iAccelError = this.m_rd.mudzi();

            // The render size comes from m_rd.mueak, using the code returned by mudzi. When the
            // DPI factor is not 1 and mtuqp equals jjkrr.mttnl, the chart's own size, mturc by
            // mturb, is used instead.
            PointInt scScreenDim = this.m_rd.mueak((object)iAccelError);

            if (DpiHelper.DpiXFactor != 1.0f && mtuqp == jjkrr.mttnl)
            {
                scScreenDim.X = mturc;
                scScreenDim.Y = mturb;
            }

            // mudyl receives the chart's current size. It returns the code used later both to
            // start the render with mtrqk and to fetch the finished image with mudzb.
            int iDEBUGErrorCheck1 = this.m_rd.mudyl(mturc, mturb);
            // Extra setup and finishing calls run only when m_rd is a jjklj: mudvc and mudye
            // before rendering, mudyg and mudve after it.
            bool bLCULightning2D = m_rd is jjklj;

            if(bLCULightning2D)
            {

                this.m_rd.mudvc(scScreenDim.X, scScreenDim.Y);
                this.m_rd.mudye(false);
            }

            this.m_rd.mtrqk(0, ref iDEBUGErrorCheck1, true); //fresh start

            ColorRD rdAreaToFill = new ColorRD(0, 0, 0, 0);
            this.m_rd.mtsre(rdAreaToFill, 0, 0);

            //Special clipping - not with labels - just with chart margins
            this.m_rd.mttdv(this.m_viewXY.mtxxn);

            // FreeDrawData(false) runs on every series of the axis, visible or not, before the
            // size fields below change.
            foreach (ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensitySeriesBase ii in iseries)
                ii.FreeDrawData(false);
            
            //Alter the dimensions of the chart
            int iChartWidthOriginal = mturc;
            int iChartHeightOriginal = mturb;
            // mturc and mturb hold the render size while mtvqy runs, so all layout done there uses
            // that size. The original values are kept to size the copy target and to be restored
            // at the end.
            mturc = scScreenDim.X;
            mturb = scScreenDim.Y;

            //Alter the margins
            int iMarginLeftOriginal = this.m_viewXY.m_iMarginLeft;
            int iMarginTopOriginal = this.m_viewXY.m_iMarginTop;
            int iMarginRightOriginal = this.m_viewXY.m_iMarginRight;
            int iMarginBottomOriginal = this.m_viewXY.m_iMarginBottom;

            // The margins passed to muefu here are the current ones, unchanged. They are saved so
            // the same values can be passed back after rendering.
            this.m_rd.muefu(
                this.m_viewXY.m_iMarginLeft, 
                this.m_viewXY.m_iMarginTop, 
                this.m_viewXY.m_iMarginRight, 
                this.m_viewXY.m_iMarginBottom);

            int iSeriesCount = iseries.Count;
            Highlight[] highLightsBckp = new Highlight[iSeriesCount];
            // Each series' mouse highlight is saved and set to None, and mtwmw.mudii is cleared,
            // so the off-screen image is drawn without highlight. The saved highlights are put
            // back right after mtvqy, in the same index order.
            for(int i=0; i < iSeriesCount; i++)
            {
                ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensitySeriesBase sI = iseries[i];
                highLightsBckp[i] = sI.m_mouseHighlight;
                sI.m_mouseHighlight = Highlight.None;
                sI.mtwmw.mudii = false;
            }

            global::jjksk.mttrk(ref this.mtuyl);
            // mtvqy does the series drawing into m_rd with the caller's arguments. It runs after
            // jjksk.mttrk has updated mtuyl.
            mtvqy(axis, first, second, layer, third, parameter, flag, true);

            for (int i = 0; i < iSeriesCount; i++)
                iseries[i].m_mouseHighlight = highLightsBckp[i];

            if (bLCULightning2D)
            {
                this.m_rd.mudyg(true, false);
              
                //should be called when presenting backbuffer
                double dDummy1, dDummy2, dDummy3;
                this.m_rd.mudve(out dDummy1, out dDummy2, out dDummy3);
            }

            // The finished frame is fetched from m_rd with the code from mudyl and converted by
            // jjkse.mttpu into a GDI+ Bitmap. That Bitmap is disposed once it has been copied.
            Bitmap bmImage = jjkse.mttpu(this.m_rd.mudzb(iDEBUGErrorCheck1));

            //Fix for Near border line vanishing issue
            RectangleRD rdIntensityAreaSource = new RectangleRD(m_viewXY.m_iMarginLeft + 1,
                                                            m_viewXY.m_iMarginTop + 1,
                                                            mturc - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight - 2,
                                                            mturb - m_viewXY.m_iMarginTop - m_viewXY.m_iMarginBottom - 2);

            // Source and target are both the plot area inside the margins, inset by one pixel on
            // every side. The source is measured in the render size and the target in the original
            // chart size, so the copy scales between them. For example, margins of 50 left and 20
            // right, a render width of 1000 and a chart width of 800 give a source from x 51 with
            // width 928, and a target from x 51 with width 728.
            RectangleRD rdIntensityAreaTarget = new RectangleRD(m_viewXY.m_iMarginLeft + 1,
                                                            m_viewXY.m_iMarginTop + 1,
                                                            iChartWidthOriginal - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight - 2,
                                                            iChartHeightOriginal - m_viewXY.m_iMarginTop - m_viewXY.m_iMarginBottom - 2);

            // When mtuzv.mttbd is jjkrr.mttnh, both rectangles are widened instead. The source
            // starts one pixel outside the margins and is one pixel larger than the plot area. The
            // target starts one pixel left of the left margin but exactly at the top margin, with
            // the plot area's own size. With the numbers above, the source becomes x 49 with width
            // 931 and the target x 49 with width 730.
            if(mtuzv.mttbd == jjkrr.mttnh)
            {
                rdIntensityAreaSource = new RectangleRD(m_viewXY.m_iMarginLeft - 1,
                                                        m_viewXY.m_iMarginTop - 1,
                                                        mturc - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight + 1,
                                                        mturb - m_viewXY.m_iMarginTop - m_viewXY.m_iMarginBottom + 1);

                rdIntensityAreaTarget = new RectangleRD(m_viewXY.m_iMarginLeft - 1,
                                                    m_viewXY.m_iMarginTop ,
                                                    iChartWidthOriginal - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight,
                                                    iChartHeightOriginal - m_viewXY.m_iMarginTop - m_viewXY.m_iMarginBottom);
            }

            // When mttbd equals jjkrr.mttnl, the image goes through mttck.mtsyg. Otherwise
            // System.Drawing's Graphics.DrawImage draws it in pixel units, target rectangle first
            // and source second, which stretches the source onto the target. Both paths get the
            // rectangles converted by jjkrh.mttlu.
            if(mtuzv.mttbd == jjkrr.mttnl)
            {
                mtuzw.mttck.mtsyg(bmImage, jjkrh.mttlu(rdIntensityAreaTarget), jjkrh.mttlu(rdIntensityAreaSource));
            }
            else
            {
                mtuzw.mttcj.DrawImage(bmImage, jjkrh.mttlu(rdIntensityAreaTarget), jjkrh.mttlu(rdIntensityAreaSource), GraphicsUnit.Pixel);
            }
            

            bmImage.Dispose();


            //Restore dimensions and margins
            mturc = iChartWidthOriginal;
            mturb = iChartHeightOriginal;
            // Size and margins are restored before the final mtrqk. That call uses the code from
            // mudzi and passes the jjklj flag.
            this.m_rd.muefu(
                iMarginLeftOriginal,
                iMarginTopOriginal,
                iMarginRightOriginal,
                iMarginBottomOriginal);

            this.m_rd.mtrqk(0, ref iAccelError, bLCULightning2D);
        }

        /// <summary>
        /// Works out where the chart title is drawn and how it is aligned, and returns both in a
        /// jjkue: mttnd holds the point, mtwul and mtwum the alignments. If m_title.mtwmu is set,
        /// mtvvn does the whole job. Otherwise the point comes from the title alignment, the XY
        /// view's margins and X axes, legend box positions, the border and the offset. It is then
        /// clamped so the title stays inside the chart height.
        /// </summary>
        private jjkue mtvww(ElvaRo.WPF.ChartingMVVM.Views.ViewBase view)
        {
            jjkue dtuvTemp = new jjkue();
            

            if(m_title.mtwmu)
            {
                m_title.mtsnr = mtuvd(m_title.m_strTitleText, m_title.mtsaa);

                dtuvTemp.mttnd = mtvvn(m_title, ref dtuvTemp.mtwul, ref dtuvTemp.mtwum);

                return dtuvTemp;
            }

            // In this path mtwul is always Center. Only mtwum varies, set in the switch below: Far
            // for left placements, Center for centre ones and Near for right ones.
            dtuvTemp.mtwul = Alignment.Center;
            
            float fWarningControl = 0.0F;
            float fWarningControlRight = 0.0F;
            float fWarningControlTopLeft = 0.0F;

            float fWarningControlTopRight = 0.0F;

            // Margins are used only for the XY view. The top margin is reduced by mtuzl; the
            // bottom, left and right margins are used as they are. For other views all four stay
            // 0.
            bool b2DConcept = false;
            if (m_chartType == ActiveView.ViewXY)
            {
                b2DConcept = true;

                fWarningControl = this.m_viewXY.m_iMarginTop;
                fWarningControlRight = this.m_viewXY.m_iMarginBottom;
                fWarningControlTopLeft = this.m_viewXY.m_iMarginLeft;
                fWarningControlTopRight = this.m_viewXY.m_iMarginRight;

                fWarningControl -= mtuzl;

            }

            float fTmpPosY = 0;
            int iBotAxisRange = 0;
            int iBotAxisRangePart = 0;
            float fFontAjust = 0.0F;

            m_title.mtsnr = mtuvd(m_title.m_strTitleText, m_title.mtsaa);
            // Half the measured title height. The final Y is clamped to at least this value and at
            // most mturb minus it.
            fFontAjust = m_title.mtsnr.Height / 2.0F;

            // Enum values 0 to 4 take the rule that measures Y from the top edge. Values 7 to
            // FeatureNumberViewPie3D take the rule that measures from mturb. Any other value
            // centres the title vertically at mturb / 2.
            if ((int)m_title.m_enumAlign >= 0 && (int)m_title.m_enumAlign <= 4)
            {
                if (b2DConcept)
                {
                    if (view is ViewXY)
                    {
                        ViewXY vvx = view as ViewXY;

                        if (vvx != null && vvx.m_listXAxes != null)
                        {
                            // Only the first visible X axis at 0 percent position counts, because
                            // the loop breaks after it. Its thickness, plus the major tick length
                            // when ticks are visible and aligned Near or Center, gives
                            // iBotAxisRange. Near labels then add the label gap and the height of
                            // a measured sample string.
                            foreach (AxisX ax in vvx.m_listXAxes)
                            {
                                if (ax.m_bVisible && ax.m_dPositionInPercents == 0.0)
                                {
                                    RectangleRD rX = mtuvd(jjkxj.mudtt(97106), ax.m_labelsFont);

                                    int iCompH = (int)rX.Height;
                                    iBotAxisRangePart += (int)ax.m_dAxisThickness;

                                    //axis ticks
                                    if (ax.m_majorTickStyle.m_bVisible && ax.m_majorTickStyle.m_enumAlignment == Alignment.Near)
                                        iBotAxisRangePart += ax.m_majorTickStyle.m_iLineLength;
                                    else if (ax.m_majorTickStyle.m_bVisible && ax.m_majorTickStyle.m_enumAlignment == Alignment.Center)
                                        iBotAxisRangePart += ax.m_majorTickStyle.m_iLineLength;

                                    iBotAxisRange = iBotAxisRangePart;
                                    // Worked example: thickness 2 and visible Near ticks of length
                                    // 6 give iBotAxisRange 8. Near labels with a gap of 3 and text
                                    // height 14 then make iBotAxisRangePart 25. With Center labels
                                    // and mucri / 2 above 8, iCompH / 2 - 8 is added instead,
                                    // giving 8 + 7 - 8 = 7.
                                    if (ax.m_enumLabelsPos == Alignment.Near) //labels
                                    {
                                        iBotAxisRangePart += (int)ax.m_dLabelTickGap + iCompH;                                        
                                    }
                                    else if (ax.m_enumLabelsPos == Alignment.Center && ax.mucri / 2 > iBotAxisRange)
                                    {
                                        iBotAxisRangePart += iCompH / 2 - iBotAxisRange;
                                    }
                                    
                                    break;
                                }
                            }
                        }

                        // A visible legend box positioned from TopLeft to TopCenter sets Y to half
                        // the height of m_title.mtznu. Without one, Y is half the reduced top
                        // margin minus the axis space. For example, a top margin of 60, mtuzl 10
                        // and axis space 25 give 50 / 2 - 25 = 0, which the final clamp raises to
                        // half the title height.
                        if (vvx.m_listLegendBoxes != null && 0 < vvx.m_listLegendBoxes.Count)
                        {
                            bool bFoundL = false;
                            if (vvx.m_listLegendBoxes != null)
                            {
                                foreach (LegendBoxXY lex in vvx.m_listLegendBoxes)
                                {
                                    if (lex.m_bVisible && (int)lex.m_position >= (int)ChartLegendPosition.TopLeft
                                                      && (int)lex.m_position <= (int)ChartLegendPosition.TopCenter)
                                    {
                                        fTmpPosY = m_title.mtznu.Height / 2.0F;
                                        bFoundL = true;
                                        break;
                                    }
                                }
                            }

                            if (!bFoundL)
                                fTmpPosY = fWarningControl / 2.0F - iBotAxisRangePart;
                        }
                        else
                        {
                            fTmpPosY = fWarningControl / 2.0F - iBotAxisRangePart;
                        }
                    }
                    else
                    {
                        fTmpPosY = fWarningControl / 2.0F - iBotAxisRangePart;
                    }
                }
                else
                {
                    // For views other than XY, Y is half the title's measured height.
                    fTmpPosY = m_title.mtsnr.Height / 2.0F;
                }
            }
            else if ((int)m_title.m_enumAlign >= 7 && (int)m_title.m_enumAlign <= FeatureNumberViewPie3D)
            {
                // Mirrors the branch above for the bottom side. It uses the first visible X axis
                // at 100 percent, Far instead of Near for ticks and labels, and legend positions
                // BottomLeft to BottomCenter. Y is taken from mturb, and the axis space is added
                // rather than subtracted.
                if (b2DConcept)
                {
                    if (view is ViewXY)
                    {
                        ViewXY vvx = view as ViewXY;

                        if (vvx != null && vvx.m_listXAxes != null)
                        {
                            foreach (AxisX ax in vvx.m_listXAxes)
                            {
                                if (ax.m_bVisible && ax.m_dPositionInPercents == 100.0)
                                {
                                    RectangleRD rX = mtuvd(jjkxj.mudtt(97106), ax.m_labelsFont);

                                    int iCompH = (int)rX.Height;
                                    iBotAxisRangePart += (int)ax.m_dAxisThickness;

                                    //axis ticks
                                    if (ax.m_majorTickStyle.m_bVisible && ax.m_majorTickStyle.m_enumAlignment == Alignment.Far)
                                        iBotAxisRangePart += ax.m_majorTickStyle.m_iLineLength;
                                    else if (ax.m_majorTickStyle.m_bVisible && ax.m_majorTickStyle.m_enumAlignment == Alignment.Center)
                                        iBotAxisRangePart += ax.m_majorTickStyle.m_iLineLength;

                                    iBotAxisRange = iBotAxisRangePart;
                                    if (ax.m_enumLabelsPos == Alignment.Far) //labels
                                    {
                                        iBotAxisRangePart += (int)ax.m_dLabelTickGap + iCompH;                                        
                                    }
                                    else if (ax.m_enumLabelsPos == Alignment.Center && ax.mucri / 2 > iBotAxisRange)
                                    {
                                        iBotAxisRangePart += iCompH / 2 - iBotAxisRange;
                                    }
                                    
                                    break;
                                }
                            }
                        }

                        if (vvx.m_listLegendBoxes != null && 0 < vvx.m_listLegendBoxes.Count)
                        {
                            bool bFoundL = false;
                            if (vvx.m_listLegendBoxes != null)
                            {
                                foreach (LegendBoxXY lex in vvx.m_listLegendBoxes)
                                {
                                    if (lex.m_bVisible && (int)lex.m_position >= (int)ChartLegendPosition.BottomLeft
                                                      && (int)lex.m_position <= (int)ChartLegendPosition.BottomCenter)
                                    {
                                        fTmpPosY = mturb - m_title.mtznu.Height / 2.0F;
                                        bFoundL = true;
                                        break;
                                    }
                                }
                            }

                            // Without a bottom legend, for example mturb 400, bottom margin 60 and
                            // axis space 25 give 400 - 30 + 25 = 395. The clamp at the end then
                            // lowers this to 390 for a title 20 pixels high.
                            if (!bFoundL)
                                fTmpPosY = mturb - fWarningControlRight / 2.0F + iBotAxisRangePart;
                        }
                        else
                        {
                            fTmpPosY = mturb - fWarningControlRight / 2.0F + iBotAxisRangePart;
                        }
                    }
                    else
                    {
                        fTmpPosY = mturb - fWarningControlRight / 2.0F + iBotAxisRangePart;
                    }
                }
                else
                {
                    // For views other than XY, Y is mturb minus half the title height.
                    fTmpPosY = mturb - m_title.mtsnr.Height / 2.0F;
                }
            }
            else
                fTmpPosY = mturb / 2.0F;


            float fTmpPosX = 0.0F;
            float fBorderWidth = 0.0F;
            BorderType eBType = m_title.m_border.m_style;
           
            // Border width counts only when there is a border. Top placements add it once, and
            // Outer borders add it once more, so a 2 pixel outer border moves a top title down by
            // 4. Bottom placements move up by it only for Outer borders.
            if(eBType != BorderType.None)
                fBorderWidth = (float)m_title.m_border.m_dWidth;

            // X starts at 0 for the left cases, at the left margin for the left-margin cases, at
            // mturc / 2 for the centre cases, at mturc minus the right margin for the right-margin
            // cases, and at mturc for the right cases. The title's X offset is added in every
            // case. Outer borders push X inward by the border width at the left and right edges.
            // An alignment not listed leaves X at 0 and mtwum unchanged.
            switch (m_title.m_enumAlign)
            {
                case ChartTitleAlignment.TopLeft:
                    fTmpPosX = m_title.m_offset.m_iX + (eBType == BorderType.Outer ? fBorderWidth : 0);
                    fTmpPosY += fBorderWidth + m_title.m_offset.m_iY + (eBType == BorderType.Outer ? fBorderWidth : 0);
                    dtuvTemp.mtwum = Alignment.Far;
                    break;
                case ChartTitleAlignment.BottomLeft:
                    fTmpPosX = m_title.m_offset.m_iX + (eBType == BorderType.Outer ? fBorderWidth : 0);
                    fTmpPosY += m_title.m_offset.m_iY - (eBType == BorderType.Outer ? fBorderWidth : 0);
                    dtuvTemp.mtwum = Alignment.Far;
                    break;
                case ChartTitleAlignment.TopLeftMargin:
                    fTmpPosX = fWarningControlTopLeft + m_title.m_offset.m_iX + (eBType == BorderType.Outer ? fBorderWidth : 0);
                    fTmpPosY += fBorderWidth + m_title.m_offset.m_iY + (eBType == BorderType.Outer ? fBorderWidth : 0);
                    dtuvTemp.mtwum = Alignment.Far;
                    break;
                case ChartTitleAlignment.BottomLeftMargin:
                    fTmpPosX = fWarningControlTopLeft + m_title.m_offset.m_iX + (eBType == BorderType.Outer ? fBorderWidth : 0);
                    fTmpPosY += m_title.m_offset.m_iY - (eBType == BorderType.Outer ? fBorderWidth : 0);
                    dtuvTemp.mtwum = Alignment.Far;
                    break;
                case ChartTitleAlignment.TopCenter:
                    fTmpPosX = (mturc / 2.0F) + m_title.m_offset.m_iX;
                    fTmpPosY += fBorderWidth + m_title.m_offset.m_iY + (eBType == BorderType.Outer ? fBorderWidth : 0);
                    dtuvTemp.mtwum = Alignment.Center;
                    break;
                case ChartTitleAlignment.BottomCenter:
                    fTmpPosX = (mturc / 2.0F) + m_title.m_offset.m_iX;
                    fTmpPosY += m_title.m_offset.m_iY - (eBType == BorderType.Outer ? fBorderWidth : 0);
                    dtuvTemp.mtwum = Alignment.Center;
                    break;
                case ChartTitleAlignment.TopRightMargin:
                    fTmpPosX = mturc - fWarningControlTopRight + m_title.m_offset.m_iX - (eBType == BorderType.Outer ? fBorderWidth : 0);
                    fTmpPosY += fBorderWidth + m_title.m_offset.m_iY + (eBType == BorderType.Outer ? fBorderWidth : 0);
                    dtuvTemp.mtwum = Alignment.Near;
                    break;
                case ChartTitleAlignment.BottomRightMargin:
                    fTmpPosX = mturc - fWarningControlTopRight  + m_title.m_offset.m_iX - (eBType == BorderType.Outer ? fBorderWidth : 0);
                    fTmpPosY += m_title.m_offset.m_iY - (eBType == BorderType.Outer ? fBorderWidth : 0);
                    dtuvTemp.mtwum = Alignment.Near;
                    break;
                case ChartTitleAlignment.TopRight:
                    fTmpPosX = mturc + m_title.m_offset.m_iX - (eBType == BorderType.Outer ? fBorderWidth : 0);
                    fTmpPosY += fBorderWidth + m_title.m_offset.m_iY + (eBType == BorderType.Outer ? fBorderWidth : 0);
                    dtuvTemp.mtwum = Alignment.Near;
                    break;
                case ChartTitleAlignment.BottomRight:
                    fTmpPosX = mturc + m_title.m_offset.m_iX - (eBType == BorderType.Outer ? fBorderWidth : 0);
                    fTmpPosY += m_title.m_offset.m_iY - (eBType == BorderType.Outer ? fBorderWidth : 0);
                    dtuvTemp.mtwum = Alignment.Near;
                    break;
                // LeftCenter and RightCenter add only the Y offset, without any border term.
                case ChartTitleAlignment.LeftCenter:
                    fTmpPosX = m_title.m_offset.m_iX + (eBType == BorderType.Outer ? fBorderWidth : 0);
                    fTmpPosY += m_title.m_offset.m_iY;
                    dtuvTemp.mtwum = Alignment.Far;
                    break;
                case ChartTitleAlignment.RightCenter:
                    fTmpPosX = mturc + m_title.m_offset.m_iX - (eBType == BorderType.Outer ? fBorderWidth : 0);
                    fTmpPosY += m_title.m_offset.m_iY;
                    dtuvTemp.mtwum = Alignment.Near;
                    break;
            }

            // With mturb 400 and a title 20 high, Y is held within 10 to 390. If the chart is
            // shorter than the title, the second test wins, and Y ends at mturb minus half the
            // title height.
            if (fTmpPosY < fFontAjust)
                fTmpPosY = fFontAjust;

            if (mturb - fFontAjust < fTmpPosY)
                fTmpPosY = mturb - fFontAjust;

            // Both coordinates are truncated toward zero when stored in mttnd.
            dtuvTemp.mttnd.X = (int)fTmpPosX;
            dtuvTemp.mttnd.Y = (int)fTmpPosY;
            return dtuvTemp;
        }

        private void mtvwx()
        {
        }

        /// <summary>
        /// Because of the Conditional attribute, calls to this method are left out of any build
        /// that does not define DEBUG_LOG_PIX_ALIGN_OPERATIONS at the call site. The body is empty
        /// either way.
        /// </summary>
        [Conditional("DEBUG_LOG_PIX_ALIGN_OPERATIONS")]
        private void mtvwy(string message)
        {
        }

        /// <summary>
        /// Change callback for the colour theme. An unchanged theme is ignored. Otherwise the field
        /// is stored first, mtvie applies the theme, and mtvhi is called with the chart as both
        /// first arguments, 1024u and an empty string.
        /// </summary>
        internal static void mtvwz(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LightningChart chart = (LightningChart)d;
            ColorTheme theme = (ColorTheme)e.NewValue;
            if (chart.m_colorTheme == theme)
                return;

            chart.m_colorTheme = theme;
            chart.mtvie(theme);
            chart.mtvhi(chart, chart, 1024u, "");
        }

        /// <summary>
        /// Same pattern for the message options, using reference comparison, so a different
        /// instance with equal contents still stores the value and calls mtvhi.
        /// </summary>
        internal static void mtvxa(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LightningChart chart = (LightningChart)d;
            CustomMessageOptions options = (CustomMessageOptions)e.NewValue;
            if ((object)chart.mtuvf == (object)options)
                return;

            chart.mtuvf = options;
            chart.mtvhi(chart, chart, 1024u, "");
        }

        /// <summary>
        /// DependencyPropertyChangedEventArgs values are typed object, so == here compares
        /// references. A new string with the same text as the old one but held in another instance
        /// is still stored.
        /// </summary>
        internal static void mtvxb(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue)
                return;

            ((LightningChart)d).m_strChartName = (string)e.NewValue;
        }

        /// <summary>
        /// The brush is kept in m_backgroundBrush and is also copied to mtvac.Background when mtvac
        /// is not null.
        /// </summary>
        internal static void mtvxc(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue)
                return;

            LightningChart chart = (LightningChart)d;
            chart.m_backgroundBrush = (System.Windows.Media.Brush)e.NewValue;
            if (chart.mtvac != null)
                chart.mtvac.Background = chart.m_backgroundBrush;
        }

        /// <summary>
        /// Swaps the horizontal scroll bar collection. The old collection has its mtugn target
        /// cleared and muegp called. The new one points mtugn at this chart, gets muego, and each
        /// bar in it receives the chart through muegn. Either side may be null, and a redraw is
        /// requested only when the collection actually changed.
        /// </summary>
        private static void mtvxd(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LightningChart chart = d as LightningChart;
            HorizontalScrollBarCollection newBars = e.NewValue as HorizontalScrollBarCollection;
            HorizontalScrollBarCollection oldBars = e.OldValue as HorizontalScrollBarCollection;
            if (oldBars != newBars)
            {
                chart.m_listHorizontalScrollBars = newBars;
                if (oldBars != null)
                {
                    oldBars.mtugn.Target = null;
                    oldBars.muegp();
                }
                if (newBars != null)
                {
                    newBars.mtugn.Target = chart;
                    newBars.muego();
                    foreach (HorizontalScrollBar scrollBar in newBars)
                        scrollBar.muegn(chart);
                }
                chart.mtvhe(chart);
            }
        }

        /// <summary>
        /// Same steps as the horizontal handler, applied to the vertical scroll bar collection.
        /// </summary>
        private static void mtvxe(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LightningChart chart = d as LightningChart;
            VerticalScrollBarCollection newBars = e.NewValue as VerticalScrollBarCollection;
            VerticalScrollBarCollection oldBars = e.OldValue as VerticalScrollBarCollection;
            if (oldBars != newBars)
            {
                chart.m_listVerticalScrollBars = newBars;
                if (oldBars != null)
                {
                    oldBars.mtugn.Target = null;
                    oldBars.muegp();
                }
                if (newBars != null)
                {
                    newBars.mtugn.Target = chart;
                    newBars.muego();
                    foreach (VerticalScrollBar scrollBar in newBars)
                        scrollBar.muegn(chart);
                }
                chart.mtvhe(chart);
            }
        }

        /// <summary>
        /// A non-null manager is stored and gets mucor(chart). Setting null calls mucos(chart) on
        /// the stored manager before the field is cleared. Replacing one manager with another goes
        /// through the first branch only.
        /// </summary>
        internal static void mtvxf(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue)
                return;

            LightningChart chart = (LightningChart)d;
            ElvaRo.WPF.ChartingMVVM.ChartManager.ChartManager manager = (ElvaRo.WPF.ChartingMVVM.ChartManager.ChartManager)e.NewValue;
            if (manager != null)
            {
                chart.m_chartManager = manager;
                if (chart.m_chartManager != null)
                    chart.m_chartManager.mucor(chart);
            }
            else
            {
                if (chart.m_chartManager != null)
                    chart.m_chartManager.mucos(chart);
                chart.m_chartManager = null;
            }
        }

        /// <summary>
        /// Returns early when the new fill is the same non-null object already held; a null fill
        /// still goes to mtvbq. mtvhe then asks for a redraw.
        /// </summary>
        internal static void mtvxg(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue)
                return;

            LightningChart chart = (LightningChart)d;
            Fill fill = (Fill)e.NewValue;
            if ((object)chart.m_fillBackground == (object)fill && fill != null)
                return;

            chart.mtvbq(fill);
            chart.mtvhe(chart);
        }

        /// <summary>
        /// On a title change, mtvbr takes the new title. When the XY view is active, mtvef runs
        /// before the redraw request.
        /// </summary>
        internal static void mtvxh(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue)
                return;

            LightningChart chart = (LightningChart)d;
            ChartTitle title = (ChartTitle)e.NewValue;
            if ((object)chart.m_title == (object)title && title != null)
                return;

            chart.mtvbr(title);
            if (chart.m_chartType == ActiveView.ViewXY)
                chart.mtvef();
            chart.mtvhe(chart);
        }

        /// <summary>
        /// The 3D, XY and Polar view handlers compare after an as cast, so a value of another type
        /// counts as null. The matching setter then takes the new view before mtvhe asks for a
        /// redraw.
        /// </summary>
        internal static void mtvxi(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LightningChart chart = d as LightningChart;
            View3D oldView = e.OldValue as View3D;
            View3D newView = e.NewValue as View3D;
            if (newView == oldView)
                return;

            chart.mtvbv(newView);
            chart.mtvhe(chart);
        }

        internal static void mtvxj(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LightningChart chart = d as LightningChart;
            ViewXY oldView = e.OldValue as ViewXY;
            ViewXY newView = e.NewValue as ViewXY;
            if (newView == oldView)
                return;

            chart.mtvbs(newView);
            chart.mtvhe(chart);
        }

        internal static void mtvxk(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LightningChart chart = d as LightningChart;
            ViewPolar oldView = e.OldValue as ViewPolar;
            ViewPolar newView = e.NewValue as ViewPolar;
            if (newView == oldView)
                return;

            chart.mtvbt(newView);
            chart.mtvhe(chart);
        }

        /// <summary>
        /// The Smith and Pie3D handlers use a direct cast and return early when the same non-null
        /// view is already held. A null view still reaches the setter.
        /// </summary>
        internal static void mtvxl(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue)
                return;

            LightningChart chart = (LightningChart)d;
            ViewSmith view = (ViewSmith)e.NewValue;
            if ((object)chart.m_viewSmith == (object)view && view != null)
                return;

            chart.mtvbu(view);
            chart.mtvhe(chart);
        }

        internal static void mtvxm(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue)
                return;

            LightningChart chart = (LightningChart)d;
            ViewPie3D view = (ViewPie3D)e.NewValue;
            if ((object)chart.m_viewPie3D == (object)view && view != null)
                return;

            chart.mtvbw(view);
            chart.mtvhe(chart);
        }

        /// <summary>
        /// The values are boxed enums, so the first test compares the boxes by reference. The
        /// comparison with m_chartType compares the enum values themselves. mtvbx then switches the
        /// view, and mtvhe requests a redraw.
        /// </summary>
        internal static void mtvxn(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue)
                return;

            LightningChart chart = (LightningChart)d;
            ActiveView activeView = (ActiveView)e.NewValue;
            if (chart.m_chartType == activeView)
                return;

            chart.mtvbx(activeView);
            chart.mtvhe(chart);
        }

        #endregion
    }
}
