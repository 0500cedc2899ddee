/*
 * Draws the 3D view's legend box and measures its entries. mtvks builds an ordered list of
 * entries, with optional group headings plus one entry per series shown in the legend. It then
 * walks a grid of layout.mtwvn rows by layout.mtwvp columns, placing headings through mtvds,
 * point-line and bar series through mtvkw, and surface series with their palette scales through
 * mtvdj or mtvdi. Those helpers all receive one shared primitive list, which is handed to
 * m_rd.mttdr once after the grid walk. mtvkt and mtvku mostly raise the ref maxima they are given,
 * so a caller can run them once per series and read the largest sizes afterwards. mtvkv turns a
 * surface fill style and palette step into a Fill.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Serialization;
using RenderingEngine = ElvaRo.RenderingEngine;
using ElvaRo.Licensing;

namespace ElvaRo.WPF.ChartingMVVM
{
    public sealed partial class LightningChart : System.Windows.Controls.ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        #region *** properties ***
        /// <summary>
        /// Creates and shows 3D chart legend box.
        /// </summary>
        /// <param name="layout">legend box layout state</param>
        private void mtvks(LegendBoxDrawContext layout)
        {
            // Nothing is drawn when m_rd or the legend box is missing or the box is hidden;
            // returning here, before mtten(false), keeps the mtten(false) and mtten(true) calls at
            // the start and end paired.
            if (m_rd == null || m_view3D.m_legendBox3D == null ||
                m_view3D.m_legendBox3D.m_bVisible == false)
            {
                return;
            }
            // Paired with mtten(true) at the end of the method; no statement between the two
            // returns early.
            m_rd.mtten(false); // stop smoothing 
            // When the view uses flat shading, the shading mode is switched to the Gouraud setting
            // while the legend is drawn; the matching block near the end switches it back to Flat.
            if (m_view3D.m_bUseFlatShading)
            {
                m_rd.mtter<ElvaRo.RenderingEngine.ShadingMethod>(ElvaRo.RenderingDefinitions.RenderingProperty.ShadingMode, RenderingConversions.mttky(ShadeMode.Gouraud));
            }

            // 3D surface series
            List<ElvaRo.WPF.ChartingMVVM.Series3D.SurfaceSeries3DBase> listSurfaceSeries
            = m_view3D.GetAll3DSurfaceSeries();

            // 3D series
            List<ElvaRo.WPF.ChartingMVVM.Series3D.SeriesBase3D> list3DSeries
                = m_view3D.GetAll3DSeries();

            ElvaRo.WPF.ChartingMVVM.Views.View3D.LegendBox3D box3D = m_view3D.m_legendBox3D;
            // The checkbox size is the base size multiplied by mtuui and truncated to int, e.g. a
            // base of 12 and mtuui of 1.5 give 18; mtvkw and mtvkt read this mtxgo value for their
            // checkbox offsets.
            box3D.mtxgo = (int)(box3D.m_iLegendBoxCheckBoxSizeBase * mtuui);
            if (box3D != null)
            {
                box3D.muegn(m_view3D);
            }
            // True whenever GetAll3DSurfaceSeries returned any series at all; only the row-by-row
            // placement helper mtvdg receives it.
            bool bUseSurfaceSeriesTitles = listSurfaceSeries.Count > 0;

            // With no 3D series, no entries are built or drawn, but the shading restore, the
            // rectangle reset and mtten(true) at the end still run.
            if (list3DSeries.Count > 0)
            {
                mtved(box3D, layout.mtwgg, layout.mtwvj, layout.mtwvk, layout.mtwvl, layout.mtwvm, false);
                // generate titles and get values of maximun caption sizes
                int iCounter = 0;

                // Every entry goes into listTitles, but listSeries only gets entries that stand
                // for a series, so headings make listTitles longer and the two lists need separate
                // indexes during drawing.
                List<TempTitles> listTitles = new List<TempTitles>();
                List<ElvaRo.WPF.ChartingMVVM.Series3D.SeriesBase3D> listSeries = new List<ElvaRo.WPF.ChartingMVVM.Series3D.SeriesBase3D>();
                List<Tuple<TempTitles, Object>> listTitlesAndSeries = new List<Tuple<TempTitles, object>>();

                // With SeriesType categorization the entries are grouped by kind in a fixed order:
                // point-line, bar, waterfall, surface grid, surface mesh. A heading entry, created
                // with true as its third argument, precedes each group whose layout flag is set.
                if (box3D.m_enumCategorization == LegendBox3DCategorization.SeriesType)
                {
                    // SECTION : Determine legend box

                    // add surfaces
                    if (layout.mtwxj)
                    {
                        // Heading for the point-line group; headings carry an empty rectangle and
                        // add nothing to listSeries.
                        listTitles.Add(new TempTitles(box3D.mtyvh, ElvaRo.RenderingDefinitions.RectangleRD.Empty, true));
                    }

                    // add point line series; the view's constructor creates this list, so bar,
                    // waterfall and surface series below are listed with or without point line series
                    if (m_view3D.m_listPointLineSeries3D != null)
                    {
                        if (m_view3D.m_listPointLineSeries3D != null)
                        {
                            // Only series with m_bShowInLegendBox set are listed, sorted by
                            // m_iLegendBoxIndex; LINQ OrderBy is stable, so series sharing an
                            // index keep their order in the view's list. The same filter and sort
                            // apply to each group below.
                            foreach (Series3D.PointLineSeries3D pls in m_view3D.m_listPointLineSeries3D.Where(x => x.m_bShowInLegendBox == true).OrderBy(x => x.m_iLegendBoxIndex))
                            {
                                listTitles.Add(new TempTitles(pls.m_title.m_strTitleText, ElvaRo.RenderingDefinitions.RectangleRD.Empty, false));
                                listSeries.Add(pls);
                                listTitlesAndSeries.Add(new Tuple<TempTitles, Object>(
                                    new TempTitles(pls.m_title.m_strTitleText, ElvaRo.RenderingDefinitions.RectangleRD.Empty, false), pls));

                            }
                        }

                        // Heading for the bar group; it is added whenever mtwwu is set, whether or
                        // not a bar series follows it.
                        if (layout.mtwwu)
                        {
                            listTitles.Add(new TempTitles(box3D.mtyvg, ElvaRo.RenderingDefinitions.RectangleRD.Empty, true));
                        }

                        //add bar series
                        if (m_view3D.m_listBarSeries3D != null)
                        {
                            foreach (Series3D.BarSeries3D pls in m_view3D.m_listBarSeries3D
                                .Where(x => x.m_bShowInLegendBox == true)
                                .OrderBy(x => x.m_iLegendBoxIndex))
                            {
                                listTitles.Add(new TempTitles(pls.m_title.m_strTitleText, ElvaRo.RenderingDefinitions.RectangleRD.Empty, false));
                                listSeries.Add(pls);
                            }
                        }
                        // add waterfall xvalue  series
                        if (layout.mtwxk)
                        {
                            listTitles.Add(new TempTitles(box3D.mtyvf, ElvaRo.RenderingDefinitions.RectangleRD.Empty, true));
                        }
                        // Unlike the bar list, the waterfall, surface grid and surface mesh lists
                        // are enumerated without a null check, so each must exist when this block
                        // runs.
                        foreach (Series3D.WaterfallSeries3D w3dSeries3D in m_view3D.m_listWaterfallSeries3D
                            .Where(x => x.m_bShowInLegendBox == true)
                            .OrderBy(x => x.m_iLegendBoxIndex))
                        {
                            listTitles.Add(new TempTitles(w3dSeries3D.m_title.m_strTitleText, ElvaRo.RenderingDefinitions.RectangleRD.Empty, false));
                            listSeries.Add(w3dSeries3D);
                        }
                        // add surface grid series
                        if (layout.mtwxl)
                        {
                            listTitles.Add(new TempTitles(box3D.mtyvi, ElvaRo.RenderingDefinitions.RectangleRD.Empty, true));
                        }
                        foreach (Series3D.SurfaceGridSeries3D sds3D in m_view3D.m_listSurfaceGridSeries3D
                            .Where(x => x.m_bShowInLegendBox == true)
                            .OrderBy(x => x.m_iLegendBoxIndex))
                        {
                            listTitles.Add(new TempTitles(sds3D.m_title.m_strTitleText, ElvaRo.RenderingDefinitions.RectangleRD.Empty, false));
                            listSeries.Add(sds3D);
                        }
                        // add surface mesh series
                        if (layout.mtwxm)
                        {
                            listTitles.Add(new TempTitles(box3D.mtyvj, ElvaRo.RenderingDefinitions.RectangleRD.Empty, true));
                        }
                        foreach (Series3D.SurfaceMeshSeries3D smm3D in m_view3D.m_listSurfaceMeshSeries3D
                            .Where(x => x.m_bShowInLegendBox == true)
                            .OrderBy(x => x.m_iLegendBoxIndex))
                        {
                            listTitles.Add(new TempTitles(smm3D.m_title.m_strTitleText, ElvaRo.RenderingDefinitions.RectangleRD.Empty, false));
                            listSeries.Add(smm3D);
                        }
                    }
                }
                else
                {
                    // Without SeriesType categorization there are no headings: each 3D series
                    // shown in the legend becomes one entry in m_iLegendBoxIndex order, titled by
                    // mueig() rather than by its title text.
                    foreach (ElvaRo.WPF.ChartingMVVM.Series3D.SeriesBase3D serie in list3DSeries.Where(x => x.m_bShowInLegendBox == true).OrderBy(x => x.m_iLegendBoxIndex))
                    {
                        listTitles.Add(new TempTitles(serie.mueig(), ElvaRo.RenderingDefinitions.RectangleRD.Empty, false));
                        listSeries.Add(serie);
                    }
                }


                // Shared output list: the heading, label and scale helpers below all receive it,
                // and it is drawn as a whole after the grid loop.
                List<LegendBoxPrimitive> listSurfaceScales = new List<LegendBoxPrimitive>();
                // Index into listSeries; it advances only for cells handled as a series, while
                // iCounter advances for every cell. Example: entries [heading, A, B] with series
                // [A, B]; if mtvds reports the heading as not handled, cell 0 leaves this at 0,
                // cell 1 draws A and moves it to 1, cell 2 draws B.
                int countMissingSurfaces = 0;
                bool bSeriesHandled = false;
                // Vertical and HorizontalRowSpan fill the grid row by row (columns inner); the
                // else branch fills column by column (rows inner). With 2 rows and 2 columns the
                // order here is (0,0),(0,1),(1,0),(1,1), and there it is (0,0),(1,0),(0,1),(1,1).
                if (box3D.m_layout == LegendBoxLayout.Vertical || box3D.m_layout == LegendBoxLayout.HorizontalRowSpan)
                {
                    #region drawing
                    // Scroll offsets are read once, truncated to int, and passed to every
                    // placement call; a missing scroll bar gives the fixed default shown.
                    int iHorizontalScrollBarValue = box3D.m_horizontalScrollBar != null ? (int)box3D.m_horizontalScrollBar.Value : 0;
                    int iVerticalScrollBarValue = box3D.m_verticalScrollBar != null ? (int)box3D.m_verticalScrollBar.Value : -2;

                    // If the grid has more cells than entries the walk stops early; if it has
                    // fewer, the remaining entries are not placed.
                    for (int row = 0; row < layout.mtwvn; row++)
                    {
                        for (int iCol = 0; iCol < layout.mtwvp; iCol++)
                        {

                            // The loop stops once either list runs out. break leaves only the
                            // inner loop, but the condition stays true, so every later cell breaks
                            // at once. After the last series is placed, any trailing heading is
                            // not drawn, and with no listed series (e.g. all hidden from the
                            // legend) nothing is placed, not even headings.
                            if (iCounter >= listTitles.Count || countMissingSurfaces >= listSeries.Count)
                            {
                                break;
                            }
                            // Heading entries go to mtvds, which reports through bSeriesHandled
                            // whether the series index also advances for this cell.
                            if (listTitles[iCounter].mtwtm == true)
                            {
                                mtvds(box3D, layout.mtwgg, layout.mtwvj, iCol, row, layout.mtwvq, layout.mtwvo, iHorizontalScrollBarValue, iVerticalScrollBarValue, layout.mtwvm,
                                    layout.mtwwd, box3D.mtxtd, listTitles, iCounter, out bSeriesHandled, listSurfaceScales);
                            }
                            else
                            {
                                // A non-heading cell always consumes the next listSeries entry.
                                bSeriesHandled = true;
                                Object ar = listSeries[countMissingSurfaces];
                                // The box color mtxfu is the default; with series title colors
                                // enabled, mueie() of the series supplies the color instead.
                                ElvaRo.RenderingDefinitions.ColorRD cr = box3D.mtxfu;
                                if (box3D.m_bUseSeriesTitlesColors && ar is ElvaRo.WPF.ChartingMVVM.Series3D.SeriesBase3D)
                                {
                                    cr = (ar as ElvaRo.WPF.ChartingMVVM.Series3D.SeriesBase3D).mueie();
                                }
                                // mtvdg fills these offsets for this cell from its row, column and
                                // the scroll offsets, and updates layout.mtwwh through ref.
                                int TofSeriesItemLeft, TofSeriesItemTop, TofSeriesBoxLeft, TofSeriesBoxTop, TofSeriesTitleLeft, TofSeriesTitletop,
                                    TofSeriesSurfaceScaleLeft, TofSeriesSurfaceScaleTop;
                                // calculate top, left and width of series title
                                mtvdg(box3D, layout.mtwgg, layout.mtwvj, layout.mtwvm, iHorizontalScrollBarValue,
                                    iVerticalScrollBarValue, row, iCol, layout.mtwvo, layout.mtwvq, layout.mtwvr, layout.mtwxn, bUseSurfaceSeriesTitles,
                                    out TofSeriesItemLeft, out TofSeriesItemTop, out TofSeriesBoxLeft, out TofSeriesBoxTop,
                                    out TofSeriesTitleLeft, out TofSeriesTitletop, out TofSeriesSurfaceScaleLeft, out TofSeriesSurfaceScaleTop, ref layout.mtwwh);
                                #region adding labelsi
                                // Point-line and bar series go to mtvkw; every other entry in
                                // listSeries is handled as a surface series.
                                if (listSeries[countMissingSurfaces] is ElvaRo.WPF.ChartingMVVM.Series3D.PointLineSeries3D ||
                                    listSeries[countMissingSurfaces] is ElvaRo.WPF.ChartingMVVM.Series3D.BarSeries3D)
                                {
                                    mtvkw(box3D,
                                       listSeries[countMissingSurfaces],
                                       listTitles[iCounter].mtsnq,
                                       cr, layout.mtwwe,
                                       TofSeriesBoxLeft, TofSeriesBoxTop, box3D.mtxgo, TofSeriesTitleLeft, TofSeriesTitletop,
                                       layout.mtwwk, layout.mtwwl,
                                       TofSeriesItemLeft, TofSeriesItemTop,
                                       box3D.m_bShowCheckboxes, ref listSurfaceScales);
                                }
                                #endregion
                                // add Surface scale 
                                // additional action, surface scale must be drawn. By default - drawn to right side of labels,
                                else
                                {
                                    // This branch relies on each entry that is neither point-line
                                    // nor bar being a SurfaceSeries3DBase, and on its mtywz being
                                    // non-null, since both are dereferenced in the call below.
                                    ElvaRo.WPF.ChartingMVVM.Series3D.SurfaceSeries3DBase serie3d
                                        = listSeries[countMissingSurfaces] as ElvaRo.WPF.ChartingMVVM.Series3D.SurfaceSeries3DBase;

                                    // The units title text is passed only when mtywz.m_units
                                    // exists, otherwise null; layout.mtwwh, mtwwi and mtwwj are
                                    // updated through ref.
                                    mtvdj(TofSeriesSurfaceScaleLeft, TofSeriesSurfaceScaleTop, TofSeriesBoxLeft, TofSeriesBoxTop,
                                        serie3d, layout.mtwwe,
                                        serie3d.m_bVisible, serie3d.m_bShowInLegendBox, serie3d.m_dContourLineWidth, serie3d.muacd, serie3d.m_fillStyle,
                                        serie3d.m_title,
                                        serie3d.m_palette, serie3d.mtywz.m_units != null ? serie3d.mtywz.m_units.m_strTitleText : null,
                                        4, layout.mtwvs, ref layout.mtwwh, ref layout.mtwwi, ref layout.mtwwj, listTitles, listSurfaceScales, box3D, true);
                                }
                            }
                            // bSeriesHandled is assigned on both paths of this iteration, so it
                            // never carries over from a previous cell.
                            if (bSeriesHandled == true)
                            {
                                countMissingSurfaces++;
                            }
                            iCounter++;
                        }
                    }
                    // The rectangle from mtvtc bounds the final draw; if it has zero or negative
                    // width or height, the collected primitives are not drawn at all.
                    ElvaRo.RenderingDefinitions.RectangleRD tr = mtvtc(box3D, false);
                    // clear area behind legend box 
                    if (tr.Height > 0 && tr.Width > 0)
                    {
                        // The current rectangle is saved, tr is applied only for the mttdr call,
                        // and the saved value is put back afterwards.
                        ElvaRo.RenderingDefinitions.RectangleRD origRect = m_rd.mttdu();
                        m_rd.mttdv(tr);
                        m_rd.mttdr(listSurfaceScales, false);
                        m_rd.mttdv(origRect);
                    }
                    #endregion
                }
                else
                {
                    // labels
                    int iHorizontalScrollBarValue = box3D.m_horizontalScrollBar != null ? (int)box3D.m_horizontalScrollBar.Value : 0;
                    // Unlike the row-by-row branch, a missing vertical scroll bar gives 0 here.
                    int iVerticalScrollBarValue = box3D.m_verticalScrollBar != null ? (int)box3D.m_verticalScrollBar.Value : 0;



                    for (int col = 0; col < layout.mtwvp; col++)
                    {
                        // Rows are the inner loop here, so entries run down each column before
                        // moving to the next.
                        for (int row = 0; row < layout.mtwvn; row++)
                        {

                            if (iCounter >= listTitles.Count || countMissingSurfaces >= listSeries.Count)
                            {
                                break;
                            }
                            if (listTitles[iCounter].mtwtm == true)
                            {
                                mtvds(box3D, layout.mtwgg, layout.mtwvj, col, row, layout.mtwvq, layout.mtwvo, iHorizontalScrollBarValue, iVerticalScrollBarValue, layout.mtwvm,
                                   layout.mtwwd, box3D.mtxtd, listTitles, iCounter, out bSeriesHandled, listSurfaceScales);
                            }
                            else
                            {
                                bSeriesHandled = true;
                                ElvaRo.RenderingDefinitions.ColorRD cr = box3D.mtxfu;
                                if (box3D.m_bUseSeriesTitlesColors)
                                {
                                    // No type check is needed: listSeries only holds SeriesBase3D
                                    // items, and mueie() gives the color.
                                    cr = listSeries[countMissingSurfaces].mueie();
                                }

                                // calculate top, left and width of series title
                                int TofSeriesItemLeft, TofSeriesItemTop, TofSeriesBoxLeft, TofSeriesBoxTop, TofSeriesTitleLeft, TofSeriesTitletop,
                                    TofSeriesSurfaceScaleLeft, TofSeriesSurfaceScaleTop;
                                // mtvdh is the column-by-column counterpart of mtvdg and takes
                                // layout.mtwxd where mtvdg takes bUseSurfaceSeriesTitles.
                                mtvdh(box3D, layout.mtwgg, layout.mtwvj, layout.mtwvm, iHorizontalScrollBarValue,
                                    iVerticalScrollBarValue, row, col, layout.mtwvo, layout.mtwvq, layout.mtwvr, layout.mtwxn, layout.mtwxd,
                                    out TofSeriesItemLeft, out TofSeriesItemTop, out TofSeriesBoxLeft, out TofSeriesBoxTop,
                                    out TofSeriesTitleLeft, out TofSeriesTitletop, out TofSeriesSurfaceScaleLeft, out TofSeriesSurfaceScaleTop, ref layout.mtwwh);



                                // legend box supports now only point and line series and surface series. 
                                #region Adding legend labels
                                if (listSeries[countMissingSurfaces] is ElvaRo.WPF.ChartingMVVM.Series3D.PointLineSeries3D ||
                                    listSeries[countMissingSurfaces] is ElvaRo.WPF.ChartingMVVM.Series3D.BarSeries3D)
                                {
                                    mtvkw(box3D,
                                        listSeries[countMissingSurfaces],
                                       listTitles[iCounter].mtsnq,
                                       cr, layout.mtwwe,
                                       TofSeriesBoxLeft, TofSeriesBoxTop,
                                       box3D.mtxgo,
                                       TofSeriesTitleLeft, TofSeriesTitletop,
                                       layout.mtwwk, layout.mtwwl,
                                       TofSeriesItemLeft, TofSeriesItemTop,
                                       box3D.m_bShowCheckboxes, ref listSurfaceScales);
                                }

                                #endregion
                                else if (listSeries[countMissingSurfaces].mtywz != null)
                                {
                                    // additional action, surface scale must be drawn. By default - drawn to right side of labels,
                                    ElvaRo.WPF.ChartingMVVM.Series3D.SurfaceSeries3DBase serie3d
                                            = listSeries[countMissingSurfaces] as ElvaRo.WPF.ChartingMVVM.Series3D.SurfaceSeries3DBase;
                                    // Unlike the row-by-row branch, a surface series whose mtywz
                                    // is null is skipped here without drawing, yet it still counts
                                    // as handled, so the series index moves past it. mtvdi also
                                    // receives layout.mtwvu and the mtywz reversal flag.
                                    mtvdi(TofSeriesSurfaceScaleLeft, TofSeriesSurfaceScaleTop, serie3d, layout.mtwwe,
                                        layout.mtwvu, serie3d.mtywz.m_bReversed,
                                        TofSeriesBoxLeft, TofSeriesBoxTop,
                                        serie3d.m_bVisible, serie3d.m_bShowInLegendBox, serie3d.m_dContourLineWidth, serie3d.muacd, serie3d.m_fillStyle,
                                        serie3d.m_title,
                                        serie3d.m_palette, serie3d.mtywz.m_units != null ? serie3d.mtywz.m_units.m_strTitleText : null,
                                        4, layout.mtwvs, ref layout.mtwwh,
                                        ref layout.mtwwi, ref layout.mtwwj, listTitles, listSurfaceScales, box3D);
                                }
                            }
                            if (bSeriesHandled == true)
                            {
                                countMissingSurfaces++;
                            }
                            iCounter++;
                        }
                    }
                    ElvaRo.RenderingDefinitions.RectangleRD tr = mtvtc(box3D, false);
                    // clear area behind legend box 
                    if (tr.Height > 0 && tr.Width > 0)
                    {
                        ElvaRo.RenderingDefinitions.RectangleRD origRect = m_rd.mttdu();
                        m_rd.mttdv(tr);
                        m_rd.mttdr(listSurfaceScales, false);
                        m_rd.mttdv(origRect);
                    }
                }
            }
            // Restores the Flat mode switched to Gouraud at the start; this runs even when no
            // series were drawn.
            if (m_view3D.m_bUseFlatShading)
            {
                m_rd.mtter<ElvaRo.RenderingEngine.ShadingMethod>(ElvaRo.RenderingDefinitions.RenderingProperty.ShadingMode, RenderingConversions.mttky(ShadeMode.Flat));
            }
            // Resets the rectangle to Empty and then undoes mtten(false); both run whether or not
            // any entry was placed.
            m_rd.mttdv(ElvaRo.RenderingDefinitions.RectangleRD.Empty);
            m_rd.mtten(true);
        }
        #endregion


        #region Private  Methods



        /// <summary>
        /// Determines the sizes of a series item in the 3D legend box.
        /// </summary>
        /// <param name="box">legend box instance</param>
        /// <param name="measureText">text measuring function</param>
        /// <param name="vertical">vertical placement</param>
        /// <param name="maxWidth">max width</param>
        /// <param name="maxHeight">max height</param>
        /// <param name="maxTitleWidth">max title width</param>
        /// <param name="maxTitleHeight">max title height</param>
        /// <param name="maxFirstValueWidth">first palette value width</param>
        /// <param name="maxLastValueWidth">last palette value width</param>
        /// <param name="maxValueWidth">max palette value width</param>
        /// <param name="maxValueHeight">max value height</param>
        /// <param name="series">series 3d instance</param>
        /// <param name="titleArea">title rectangle</param>
        internal static void mtvkt(ElvaRo.WPF.ChartingMVVM.Views.View3D.LegendBox3D box,
            MeasureTextHandler measureText,
            bool vertical,
            ref float maxWidth, ref int maxHeight, ref int maxTitleWidth, ref int maxTitleHeight, ref int maxFirstValueWidth, ref int maxLastValueWidth, ref int maxValueWidth, ref int maxValueHeight,
            ElvaRo.WPF.ChartingMVVM.Series3D.SeriesBase3D series, ref ElvaRo.RenderingDefinitions.RectangleRD titleArea)
        {
            // Measures one series and mostly only raises the ref maxima, so callers can pass the
            // same variables for each series; maxHeight is the exception, as the path without a
            // scale overwrites it. The starting 4 is base padding added to the checkbox, icon and
            // title widths below.
            int staticHorizontalOffset = 4;
            // calculate max vertical and horizontal surface titles                

            bool bVerticalLayout = box.m_layout == LegendBoxLayout.Vertical || box.m_layout == LegendBoxLayout.HorizontalRowSpan;

            // calculate max surface name height
            ElvaRo.WPF.ChartingMVVM.Titles.SeriesTitle3DBase titles3D = null;

            // Stays true for point-line and bar series, which have no palette; for surface series
            // mtxjw decides from the palette whether value label height is added below.
            bool clearPaletteArea = true;
            // scale stays null unless the series is a surface series and the box's surface scale
            // is visible; a null scale selects the plain title branches below.
            ElvaRo.WPF.ChartingMVVM.Views.LegendBoxSurfaces scale = null;
            ValueRangePalette palette = null;
            // strUnits stays empty here and is passed to mtxju as-is.
            string strUnits = "";

            if (series is ElvaRo.WPF.ChartingMVVM.Series3D.PointLineSeries3D)
            {
                titles3D = (series as ElvaRo.WPF.ChartingMVVM.Series3D.PointLineSeries3D).m_title;
            }
            else if (series is ElvaRo.WPF.ChartingMVVM.Series3D.BarSeries3D)
            {
                titles3D = (series as ElvaRo.WPF.ChartingMVVM.Series3D.BarSeries3D).m_title;
            }
            else if (series is ElvaRo.WPF.ChartingMVVM.Series3D.SurfaceSeries3DBase)
            {
                ElvaRo.WPF.ChartingMVVM.Series3D.SurfaceSeries3DBase serie3d = series as ElvaRo.WPF.ChartingMVVM.Series3D.SurfaceSeries3DBase;
                titles3D = serie3d.m_title;
                if (box.m_legendBoxSurfaceScale.m_bVisible)
                {
                    scale = box.m_legendBoxSurfaceScale;
                }
                palette = serie3d.m_palette;
                clearPaletteArea = LegendBoxHelper.mtxjw(palette);
            }

            // Series of any type not checked above leave titles3D null, so the title maxima are
            // left untouched for them.
            if (titles3D != null)
            {
                if (scale != null)
                {
                    // With the scale title on top, the title rectangle keeps its orientation;
                    // otherwise width and height swap. Example: an 80 by 14 title area raises
                    // maxTitleWidth to at least 14 and maxTitleHeight to at least 80.
                    if (box.m_legendBoxSurfaceScale.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top)
                    {
                        if (maxTitleWidth < titleArea.Width)
                        {
                            maxTitleWidth = (int)titleArea.Width;
                        }
                        if (maxTitleHeight < titleArea.Height)
                        {
                            maxTitleHeight = (int)titleArea.Height;
                        }
                    }
                    else
                    {
                        if (maxTitleWidth < titleArea.Height)
                        {
                            maxTitleWidth = (int)titleArea.Height;
                        }
                        if (maxTitleHeight < titleArea.Width)
                        {
                            maxTitleHeight = (int)titleArea.Width;
                        }
                    }

                }
                else
                {
                    if (maxTitleWidth < titleArea.Width)
                    {
                        maxTitleWidth = (int)titleArea.Width;
                    }
                    if (maxTitleHeight < titleArea.Height)
                    {
                        maxTitleHeight = (int)titleArea.Height;
                    }

                }


            }

            #region determine palette width

            // Called for every series; mtvku does nothing when palette is null, as it is for
            // point-line and bar series.
            mtvku(palette, series, measureText, box.m_fontValueText, ref maxFirstValueWidth, ref maxLastValueWidth, ref maxValueWidth, ref maxValueHeight);
            #endregion

            // bVerticalLayout comes from the box layout, while the vertical parameter is a
            // separate input; both affect the sizes below.
            if (bVerticalLayout == true)
            {
                if (scale != null)
                    LegendBoxHelper.mtxju(box, scale, vertical, 4, measureText, ref maxWidth, series, palette, strUnits, ref titleArea);
                else
                {
                    // surface scales definitions 
                    if (box.m_bShowCheckboxes) staticHorizontalOffset += box.mtxgo + 4;
                    if (box.m_bShowIcons) staticHorizontalOffset += box.mtxfz + 4;

                    // Example: checkbox size 18 and icon size 16, both shown, with maxTitleWidth
                    // 60 give 4 + 22 + 20 + 60 = 106, which raises maxWidth if it is smaller.
                    staticHorizontalOffset += maxTitleWidth;
                    // max calculate right side

                    if (maxWidth < staticHorizontalOffset) maxWidth = staticHorizontalOffset;
                    // Assigned, not compared, so this series' title height replaces any earlier
                    // value.
                    maxHeight = (int)titleArea.Height;
                }
            }
            else
            {
                if (scale != null)
                    LegendBoxHelper.mtxju(box, scale, vertical, 4, measureText, ref maxWidth, series, palette, strUnits, ref titleArea);
                else
                {
                    // surface scales definitions 
                    if (box.m_bShowCheckboxes) staticHorizontalOffset += box.mtxgo + 4;
                    // In the other layouts the icon width is added only when vertical is false.
                    if (box.m_bShowIcons) if (vertical == false) staticHorizontalOffset += box.mtxfz + 4;


                    staticHorizontalOffset += maxTitleWidth;
                    // max calculate right side

                    if (maxWidth < staticHorizontalOffset) maxWidth = staticHorizontalOffset;
                    maxHeight = (int)titleArea.Height;
                    // Here an entry is at least as tall as the checkbox, even when its title is
                    // shorter.
                    if (maxHeight < box.mtxgo) maxHeight = box.mtxgo;
                }
            }

            if (scale != null)
            {
                int iTopSpan = 4;
                if (box.m_legendBoxSurfaceScale.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top)
                {
                    // Title on top stacks: gap, title height, gap, scale thickness
                    // (m_iScaleSizeDim2 in row layouts, m_iScaleSizeDim1 otherwise), gap and, when
                    // clearPaletteArea, the value label height. Example: title 14, Dim2 20 and
                    // value height 12 give 4 + 18 + 24 + 12 = 58.
                    iTopSpan += maxTitleHeight + 4;
                    if (scale.m_bVisible == true)
                    {
                        if (bVerticalLayout)
                        {
                            iTopSpan += scale.m_iScaleSizeDim2 + 4;
                        }
                        else
                        {
                            iTopSpan += scale.m_iScaleSizeDim1 + 4;
                        }
                        if (clearPaletteArea)
                            iTopSpan += maxValueHeight;
                    }

                }
                else
                {
                    // Side title: value label height plus 4 is added when clearPaletteArea, then
                    // the larger of the scale thickness and the title area width, plus 4. Example:
                    // Dim1 20, title width 80 and value height 12 give 4 + 16 + 84 = 104.
                    int iRightSpan = 0;
                    if (scale.m_bVisible == true)
                    {
                        if (bVerticalLayout)
                        {
                            iRightSpan = scale.m_iScaleSizeDim2;
                        }
                        else
                        {
                            iRightSpan = scale.m_iScaleSizeDim1;
                        }
                        if (clearPaletteArea)
                            iTopSpan += maxValueHeight + 4;
                    }
                    if (iRightSpan < titleArea.Width)
                    {
                        iTopSpan += (int)titleArea.Width + 4;
                    }
                    else
                    {
                        iTopSpan += iRightSpan + 4;
                    }


                }
                // The scale stack only raises maxHeight; it never lowers a value set earlier for
                // the same series.
                if (maxHeight < iTopSpan)
                {
                    maxHeight = iTopSpan;
                }
            }

        }



        /// <summary>
        /// Determine max label size for palette
        /// </summary>
        /// <param name="palette">ValueRangePalette instance</param>
        /// <param name="value">value</param>
        /// <param name="measureText">text measuring function</param>
        /// <param name="font">font</param>
        /// <param name="maxFirstValueWidth">first value width</param>
        /// <param name="maxLastValueWidth">last value width</param>
        /// <param name="maxValueWidth">palette max width</param>
        /// <param name="maxValueHeight">palette max height</param>
        private static void mtvku(ValueRangePalette palette, Object value, MeasureTextHandler measureText, ElvaRo.RenderingDefinitions.FontSettings font,
    ref int maxFirstValueWidth, ref int maxLastValueWidth, ref int maxValueWidth, ref int maxValueHeight)
        {
            // Nothing is measured for a null palette or one with no steps. Otherwise the mtxjx
            // label at index -1 sets maxFirstValueWidth, the label at the last index sets
            // maxLastValueWidth, and each index 0 to count-1 is measured for maxValueWidth; all of
            // them feed maxValueHeight. A 3-step palette costs up to five measureText calls.
            if (palette != null && palette.mtxed.Count > 0)
            {
                string str = LegendBoxHelper.mtxjx(value, palette, -1);
                ElvaRo.RenderingDefinitions.RectangleRD tLblSize = ElvaRo.RenderingDefinitions.RectangleRD.Empty;
                // An empty label at index -1 is skipped and leaves maxFirstValueWidth unchanged;
                // the labels at the other indexes are measured without this check.
                if (!String.IsNullOrEmpty(str))
                {
                    tLblSize = measureText(str, font);
                    if (maxFirstValueWidth < tLblSize.Width)
                    {
                        // Widths are stored truncated to int while comparisons use the unrounded
                        // size, so a width of 40.7 is stored as 40.
                        maxFirstValueWidth = (int)tLblSize.Width;
                    }
                    if (maxValueHeight < tLblSize.Height)
                    {
                        maxValueHeight = (int)tLblSize.Height;
                    }
                }
                int count = palette.mtxed.Count;
                if (0 < count)
                {
                    str = LegendBoxHelper.mtxjx(value, palette, count - 1);
                    tLblSize = measureText(str, font);
                    if (maxLastValueWidth < tLblSize.Width)
                    {
                        maxLastValueWidth = (int)tLblSize.Width;
                    }
                    if (maxValueHeight < tLblSize.Height)
                    {
                        maxValueHeight = (int)tLblSize.Height;
                    }

                    for (int i = 0; i < count; i++)
                    {
                        str = LegendBoxHelper.mtxjx(value, palette, i);
                        tLblSize = measureText(str, font);
                        if (maxValueWidth < tLblSize.Width)
                        {
                            maxValueWidth = (int)tLblSize.Width;
                        }
                        if (maxValueHeight < tLblSize.Height)
                        {
                            maxValueHeight = (int)tLblSize.Height;
                        }
                    }
                }
            }
        }



        /// <summary>
        /// Gets fill
        /// </summary>
        /// <param name="fillStyle">SurfaceFillStyle instance</param>
        /// <param name="palette">ValueRangePalette instance</param>
        /// <param name="paletteSteps">list palette</param>
        /// <param name="toneColor">Color</param>
        /// <param name="stepIndex">step index</param>
        /// <param name="bColumnsReversed">Is column reversed </param>
        /// <param name="bRowsReversed">Are rows reversed</param>
        /// <returns></returns>
        private static Fill mtvkv(SurfaceFillStyle fillStyle, ValueRangePalette palette,
            System.Collections.Generic.List<PaletteStep> paletteSteps,
            ElvaRo.RenderingDefinitions.ColorRD toneColor,
            int stepIndex, bool bColumnsReversed, bool bRowsReversed)
        {
            // Starts from Fill(null) and sets only what each fill style needs; a style not matched
            // below returns this fill unchanged.
            Fill rv = new Fill(null);
            // gradient fills
            if (fillStyle == SurfaceFillStyle.PalettedByY || fillStyle == SurfaceFillStyle.PalettedByValue)
            {
                if (paletteSteps == null || paletteSteps.Count < 1)
                {
                    // A paletted style with no steps gives a transparent solid fill.
                    rv.mtsnw = ElvaRo.RenderingDefinitions.ColorRD.Transparent;
                    rv.mtuot = rv.mtsnw;
                    rv.m_enumGradientFillType = GradientFill.Solid;
                }
                else if (palette.m_type == PaletteType.Uniform || paletteSteps.Count < 2 || stepIndex == 0)
                {

                    // Uniform palettes, a single step or step 0 use that step's color alone, since
                    // index 0 has no previous step to blend from. stepIndex must lie within
                    // paletteSteps, and palette must be non-null here because its m_type is read
                    // first.
                    rv.mtsnw = paletteSteps[stepIndex].mtsnw;
                    rv.mtuot = paletteSteps[stepIndex].mtsnw;
                    rv.m_enumGradientFillType = GradientFill.Solid;
                }
                else
                {
                    // Other steps get a linear gradient from the previous step's color to this
                    // one's, e.g. stepIndex 2 blends step 1 into step 2.
                    rv.mtsnw = paletteSteps[stepIndex - 1].mtsnw;
                    rv.mtuot = paletteSteps[stepIndex].mtsnw;
                    // Column reversal takes precedence: direction 0 with reversed columns,
                    // otherwise 270 for reversed rows and 90 for normal ones.
                    if (bColumnsReversed)
                    {
                        rv.m_dGradientDirection = 0;
                    }
                    else
                    {
                        rv.m_dGradientDirection = bRowsReversed ? 270 : 90;
                    }

                    rv.m_enumGradientFillType = GradientFill.Linear;
                }
                rv.m_enumStyle = RectFillStyle.ColorOnly;
            }
            else if (fillStyle == SurfaceFillStyle.Toned)
            {
                // Toned fills put the given tone color into both color fields as a solid fill.
                rv.mtsnw = toneColor;
                rv.mtuot = toneColor;
                rv.m_enumStyle = RectFillStyle.ColorOnly;
                rv.m_enumGradientFillType = GradientFill.Solid;
            }
            else if (fillStyle == SurfaceFillStyle.FromSurfacePoints)
            {
                // FromSurfacePoints uses a fixed Red to Violet linear gradient, not the palette;
                // its direction is 90 with reversed columns and 0 otherwise, and m_enumStyle is
                // left as Fill(null) set it.
                rv.mtsnw = ElvaRo.RenderingDefinitions.ColorRD.Red;
                rv.mtuot = ElvaRo.RenderingDefinitions.ColorRD.Violet;
                if (bColumnsReversed)
                {
                    rv.m_dGradientDirection = 90;
                }
                else
                {
                    rv.m_dGradientDirection = 0;
                }
                rv.m_enumGradientFillType = GradientFill.Linear;
            }
            else if (fillStyle == SurfaceFillStyle.None)
            {
                // None sets only the style; the colors stay as constructed.
                rv.m_enumStyle = RectFillStyle.None;
            }
            return rv;
        }
        #endregion
    }

}
