/*
 * Draws the 3D view's legend box and measures its entries. The render routine builds one text box
 * per legend entry, with optional category title boxes between series groups. It then walks a grid
 * of rows and columns taken from legendState, placing each box through amxld or amxle. Each box is
 * drawn as a category title, as a point-line or bar entry through DrawSeriesIconAndTitle, or as a
 * surface scale entry. Title texts are collected in listToolTipAreas and drawn in one clipped
 * batch at the end. amxsf and CalculateValueTextSizes raise shared maximum text and value sizes by
 * ref, and CreateScaleCellFill builds the fill for one scale cell.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Series3D;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.WPF.ChartingMVVM.Views;
using ElvaRo.WPF.ChartingMVVM.Views.View3D;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using BoxData = ElvaRo.RenderingDefinitions.TextWithDimensions;

namespace ElvaRo.WPF.ChartingMVVM
{
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable, IComponentConnector
    {
        /// <summary>
        /// Draws the 3D legend box with the renderer set up for it: anti-aliasing off and, under
        /// flat shading, Gouraud shading. Both are put back at the end, and the clip rect is
        /// cleared. legendState supplies the grid size, fonts and category flags that MakeLegendBox
        /// and the placement routines use. Several of its fields are passed by ref, so the
        /// placement and surface routines can change them, and those changes carry over to later
        /// cells.
        /// </summary>
        private void _3dRenderInternal_Delegate_LegendBox3D(global::tasqk legendState)
        {
            // Returning here leaves anti-aliasing, shading and the clip rect exactly as the caller
            // set them, because none of them has been touched yet.
            if (m_rd == null || m_view3D.m_legendBox3D == null || !m_view3D.m_legendBox3D.m_bVisible)
            {
                return;
            }
            m_rd.EnableAntiAlias(false);
            // Flat shading is swapped for Gouraud while the legend is drawn. The matching switch
            // back to Flat comes at the end of this method, so any return added after this point
            // must restore it as well.
            if (m_view3D.m_bUseFlatShading)
            {
                m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.ShadeMode, ElvaRo.Common.InternalExtensions.InternalExtensions.ToEngineShadeMode(ShadeMode.Gouraud));
            }
            // all3DSeries gates the whole layout: with no 3D series nothing is placed or drawn,
            // and only the render state is restored. any3DSurfaceSeries is used only by amxld in
            // the horizontal layouts.
            List<SurfaceSeries3DBase> all3DSurfaceSeries = m_view3D.GetAll3DSurfaceSeries();
            List<SeriesBase3D> all3DSeries = m_view3D.GetAll3DSeries();
            LegendBox3D m_legendBox3D = m_view3D.m_legendBox3D;
            m_legendBox3D?.SetSubNodeOwners(m_view3D);
            bool any3DSurfaceSeries = 0 < all3DSurfaceSeries.Count;
            if (all3DSeries.Count > 0)
            {
                // MakeLegendBox runs before any entry is placed, so the box it prepares is in
                // place when the placement routines compute cell positions.
                MakeLegendBox(m_legendBox3D, legendState.amvmf, legendState.amzlc, legendState.amzld, legendState.amzle, legendState.amzlf, false);
                // iSeries indexes listLegendBoxSeries and nBox indexes listBoxData. Category title
                // boxes exist only in listBoxData, so nBox pulls ahead of iSeries by one for each
                // category box that is consumed as a non-series cell.
                int iSeries = 0;
                List<BoxData> listBoxData = new List<BoxData>();
                List<SeriesBase3D> listLegendBoxSeries = new List<SeriesBase3D>();
                List<Tuple<BoxData, object>> listLegendBoxSeriesBoxes = new List<Tuple<BoxData, object>>();

                #region Title boxes
                // In SeriesType mode the order is fixed: point-line, bar, waterfall, surface grid,
                // then surface mesh. Each group is preceded by its category title when the
                // matching legendState flag is set, even if the group has no series. Example: two
                // point-line series and one bar series, with only amzmy and amzmn set, give
                // listBoxData [categoryText3, PL1, PL2, categoryText2, Bar1] and
                // listLegendBoxSeries [PL1, PL2, Bar1].
                if (m_legendBox3D.m_enumCategorization == LegendBox3DCategorization.SeriesType)
                {
                    #region Point line series

                    if (legendState.amzmy)
                    {
                        // A category title box is marked by passing true as its last argument. The
                        // grid loops read this back as m_bCategoryTitle and route the box to
                        // DrawLegendEntryText.
                        listBoxData.Add(new BoxData(m_legendBox3D.m_categoryText3, RectangleRD.Empty, true));
                    }
                    if (m_view3D.m_listPointLineSeries3D != null && m_view3D.m_listPointLineSeries3D.Count > 0)
                    {
                        if (m_view3D.m_listPointLineSeries3D != null)
                        {
                            foreach (PointLineSeries3D item in m_view3D.m_listPointLineSeries3D ?? global::tasph<PointLineSeries3D>.amsyy)
                            {
                                // A series with m_bShowInLegendBox false gets neither a box nor a
                                // slot in listLegendBoxSeries, so it leaves no gap in the grid.
                                if (item.m_bShowInLegendBox)
                                {
                                    listBoxData.Add(new BoxData(item.m_title.m_strTitleText, RectangleRD.Empty, false));
                                    listLegendBoxSeries.Add(item);
                                    //Remember BoxData with it's parent Series3D
                                    listLegendBoxSeriesBoxes.Add(new Tuple<BoxData, object>(new BoxData(item.m_title.m_strTitleText, RectangleRD.Empty, false), item));
                                }
                            }
                        }
                    }
                    #endregion

                    if (legendState.amzmn)
                    {
                        listBoxData.Add(new BoxData(m_legendBox3D.m_categoryText2, RectangleRD.Empty, true));
                    }

                    #region Bar series
                    // Bar series follow the same rule as point-line series: one text box and one
                    // series slot each, in list order.
                    if (m_view3D.m_listBarSeries3D != null)
                    {
                        foreach (BarSeries3D item in m_view3D.m_listBarSeries3D ?? global::tasph<BarSeries3D>.amsyy)
                        {
                            if (item.m_bShowInLegendBox)
                            {
                                listBoxData.Add(new BoxData(item.m_title.m_strTitleText, RectangleRD.Empty, false));
                                listLegendBoxSeries.Add(item);
                            }
                        }
                    }
                    #endregion
                    
                    if (legendState.amzmz)
                    {
                        listBoxData.Add(new BoxData(m_legendBox3D.m_categoryText1, RectangleRD.Empty, true));
                    }

                    #region WaterfallSeries

                    // Waterfall, surface grid and surface mesh series are added the same way, so
                    // every series box has its series at the same position among the series slots.
                    foreach (WaterfallSeries3D item in m_view3D.m_listWaterfallSeries3D)
                    {
                        if (item.m_bShowInLegendBox)
                        {
                            listBoxData.Add(new BoxData(item.m_title.m_strTitleText, RectangleRD.Empty, false));
                            listLegendBoxSeries.Add(item);
                        }
                    }
                    #endregion

                    if (legendState.amzna)
                    {
                        listBoxData.Add(new BoxData(m_legendBox3D.m_categoryText4, RectangleRD.Empty, true));
                    }
                    #region SurfaceGridSeries
                    foreach (SurfaceGridSeries3D item in m_view3D.m_listSurfaceGridSeries3D)
                    {
                        if (item.m_bShowInLegendBox)
                        {
                            listBoxData.Add(new BoxData(item.m_title.m_strTitleText, RectangleRD.Empty, false));
                            listLegendBoxSeries.Add(item);
                        }
                    }
                    #endregion

                    if (legendState.amznb)
                    {
                        listBoxData.Add(new BoxData(m_legendBox3D.m_categoryText5, RectangleRD.Empty, true));
                    }
                    #region SurfaceMeshSeries
                    foreach (SurfaceMeshSeries3D item in m_view3D.m_listSurfaceMeshSeries3D)
                    {
                        if (item.m_bShowInLegendBox)
                        {
                            listBoxData.Add(new BoxData(item.m_title.m_strTitleText, RectangleRD.Empty, false));
                            listLegendBoxSeries.Add(item);
                        }
                    }
                    #endregion
                }
                else
                {
                    // Other categorizations list the series in the order GetAll3DSeries returns
                    // them, with no category titles. The title is taken from whichever surface,
                    // bar or point-line type the series has.
                    foreach (SeriesBase3D series in all3DSeries)
                    {
                        SeriesTitle3DBase title = null;
                        if (series is SurfaceSeries3DBase)
                        {
                            title = (series as SurfaceSeries3DBase).m_title;
                        }
                        else if (series is BarSeries3D)
                        {
                            title = (series as BarSeries3D).m_title;
                        }
                        else if (series is PointLineSeries3D)
                        {
                            title = (series as PointLineSeries3D).m_title;
                        }

                        if (series.m_bShowInLegendBox)
                        {
                            listBoxData.Add(new BoxData(title.m_strTitleText, RectangleRD.Empty, false));
                            listLegendBoxSeries.Add(series);
                        }
                    }
                }
                #endregion

                // listToolTipAreas collects the title text draw items produced while entries are
                // placed. Nothing from it reaches the screen until the batch draw after the grid
                // loops.
                List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> listToolTipAreas = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();

                //update positions and values of boxes, evaluate box bounds
                int nBox = 0;
                // Horizontal and HorizontalRowSpan fill the grid row by row, columns inner. Every other
                // layout, below, fills it column by column. The entry order stays the same, and
                // only its placement in the grid changes.
                if (m_legendBox3D.m_layout == LegendBoxLayout.Horizontal || m_legendBox3D.m_layout == LegendBoxLayout.HorizontalRowSpan)
                {
                    // The scroll offsets are read once and passed to every placement call. x
                    // defaults to 0 and iStartFromIndex to -2 when the matching scroll bar does
                    // not exist.
                    int x = (m_legendBox3D.m_horizontalScrollBar != null) ? ((int)m_legendBox3D.m_horizontalScrollBar.Value) : (0);
                    int iStartFromIndex = (m_legendBox3D.m_verticalScrollBar != null) ? ((int)m_legendBox3D.m_verticalScrollBar.Value) : (-2);

                    // amzlg bounds the rows and amzli the columns. With 2 rows and 3 columns,
                    // boxes 0, 1 and 2 land in row 0 and boxes 3 and 4 in row 1.
                    for (int row = 0; row < legendState.amzlg; row++)
                    {
                        for (int column = 0; column < legendState.amzli; column++)
                        {
                            // The break ends only the column loop. Once either list runs out, each
                            // later row breaks on its first column, so no further boxes are drawn.
                            // A category title left at the end of listBoxData is not reached,
                            // because iSeries already equals the series count.
                            if (nBox >= listBoxData.Count || iSeries >= listLegendBoxSeries.Count)
                            {
                                break;
                            }

                            bool bActualSeries;

                            // For category boxes, DrawLegendEntryText sets bActualSeries. When it
                            // comes back false, the box uses up a grid cell but not a series
                            // index.
                            if (listBoxData[nBox].m_bCategoryTitle)
                            {
                                DrawLegendEntryText(m_legendBox3D, legendState.amvmf, legendState.amzlc, column, row, legendState.amzlj, legendState.amzlh, x, iStartFromIndex, legendState.amzlf, legendState.amzlw, m_legendBox3D.m_colorCategory, listBoxData, nBox, out bActualSeries, listToolTipAreas);
                            }
                            else
                            {
                                // A series box always uses up one series, which keeps
                                // listLegendBoxSeries[iSeries] matched with the title in
                                // listBoxData[nBox].
                                bActualSeries = true;

                                object currentSeries = listLegendBoxSeries[iSeries];

                                ElvaRo.RenderingDefinitions.ColorRD colorSeriesTitle = m_legendBox3D.m_colorSeriesTitle;

                                // In the horizontal layouts, with m_bUseSeriesTitlesColors set,
                                // each series type gets its color from GetTitleTextColor.
                                // Otherwise m_colorSeriesTitle is used.
                                if (m_legendBox3D.m_bUseSeriesTitlesColors && currentSeries is SeriesBase3D)
                                {
                                    colorSeriesTitle = (currentSeries as SeriesBase3D).GetTitleTextColor();
                                }

                                int textX;
                                int textY;
                                int checkBoxX;
                                int checkBoxY;
                                // amxld returns the text, checkbox, icon and surface positions for
                                // this row and column. It works from the scroll offsets, the cell
                                // indices and several legendState values, also receives
                                // any3DSurfaceSeries, and can update legendState.amzma by ref.
                                amxld(m_legendBox3D, legendState.amvmf, legendState.amzlc, legendState.amzlf, x, iStartFromIndex, row, column, legendState.amzlh, legendState.amzlj, legendState.amzlk, legendState.amznc, any3DSurfaceSeries,
                                    out textX, out textY, out checkBoxX, out checkBoxY, out int iconX, out int iconY,
                                    out int surfaceX, out int surfaceY, ref legendState.amzma);
                                ElvaRo.WPF.ChartingMVVM.Series3D.PointLineSeries3D plSeries = listLegendBoxSeries[iSeries] as ElvaRo.WPF.ChartingMVVM.Series3D.PointLineSeries3D;
                                ElvaRo.WPF.ChartingMVVM.Series3D.BarSeries3D bSeries = listLegendBoxSeries[iSeries] as ElvaRo.WPF.ChartingMVVM.Series3D.BarSeries3D;

                                // Only point line and bar series get an icon, title and checkbox
                                // here. Every other entry whose m_axisY is set is handed to the
                                // surface routine DrawScaleLegendEntryRowSpan.
                                if (plSeries != null || bSeries != null)
                                {
                                    DrawSeriesIconAndTitle(m_legendBox3D,
                                    listLegendBoxSeries[iSeries], listBoxData[nBox].m_strText,
                                    colorSeriesTitle,
                                    legendState.amzlx, checkBoxX, checkBoxY, m_legendBox3D.m_iLegendBoxCheckBoxSize, iconX, iconY,
                                    legendState.amzmd, legendState.amzme,
                                    textX, textY, m_legendBox3D.m_bShowCheckboxes,
                                    ref listToolTipAreas);
                                }
                                else if (listLegendBoxSeries[iSeries].m_axisY != null) //Must be surface series then
                                {
                                    SurfaceSeries3DBase surfaceSeries = listLegendBoxSeries[iSeries] as SurfaceSeries3DBase;
                                    // Surface entries pass the Y axis unit title text, or null
                                    // when the axis has no units, together with the series'
                                    // visibility, fill style, tone color, palette and contour line
                                    // width. The three legendState fields passed by ref can be
                                    // changed by this call and keep their new values for the
                                    // following cells.
                                    DrawScaleLegendEntryRowSpan(surfaceX, surfaceY, checkBoxX, checkBoxY, surfaceSeries, legendState.amzlx,
                                        surfaceSeries.m_bVisible, surfaceSeries.m_bShowInLegendBox, surfaceSeries.m_dContourLineWidth, surfaceSeries.m_toneColor,
                                        surfaceSeries.m_fillStyle, surfaceSeries.m_title, surfaceSeries.m_palette,
                                        (((surfaceSeries.m_axisY.m_units != null) ? (surfaceSeries.m_axisY.m_units.m_strTitleText) : null)),
                                        4, legendState.amzll, ref legendState.amzma, ref legendState.amzmb, ref legendState.amzmc, listBoxData, listToolTipAreas, m_legendBox3D);
                                }

                            }
                            // Both counters advance after the cell is handled, so the next cell
                            // reads the next box. iSeries stays put only for category boxes that
                            // DrawLegendEntryText reports as not being a series.
                            if (bActualSeries)
                            {
                                iSeries++;
                            }
                            nBox++;
                        }
                    }

                    //draw LBSurfaceScale
                    RectangleRD rect = GetLegendBoxContentRect(m_legendBox3D, false);
                    // The queued title texts are drawn in one batch, clipped to the legend content
                    // rect. A zero or negative width or height skips the draw entirely. The
                    // previous clip rect is put back afterwards.
                    if (rect.Height > 0 && rect.Width > 0)
                    {
                        RectangleRD oldRect = m_rd.GetClipRect();
                        m_rd.SetClipRect(rect);
                        m_rd.DrawRotatedStringBatch(listToolTipAreas, false);
                        m_rd.SetClipRect(oldRect);
                    }
                }
                else
                {
                    // Same scroll offsets and defaults as in the horizontal branch.
                    int x = (m_legendBox3D.m_horizontalScrollBar != null) ? ((int)m_legendBox3D.m_horizontalScrollBar.Value) : (0);
                    int iStartFromIndex = (m_legendBox3D.m_verticalScrollBar != null) ? ((int)m_legendBox3D.m_verticalScrollBar.Value) : (-2);

                    // This layout fills column by column. With 2 rows and 3 columns, boxes 0 and 1
                    // fill column 0, boxes 2 and 3 column 1, and box 4 column 2.
                    for (int column = 0; column < legendState.amzli; column++)
                    {
                        for (int row = 0; row < legendState.amzlg; row++)
                        {
                            if (nBox >= listBoxData.Count || iSeries >= listLegendBoxSeries.Count)
                            {
                                break;
                            }

                            bool bActualSeries;

                            if (listBoxData[nBox].m_bCategoryTitle)
                            {
                                DrawLegendEntryText(m_legendBox3D, legendState.amvmf, legendState.amzlc, column, row, legendState.amzlj, legendState.amzlh, x, iStartFromIndex, legendState.amzlf, legendState.amzlw, m_legendBox3D.m_colorCategory, listBoxData, nBox, out bActualSeries, listToolTipAreas);
                            }
                            else
                            {
                                bActualSeries = true;

                                ElvaRo.RenderingDefinitions.ColorRD colorSeriesTitle = m_legendBox3D.m_colorSeriesTitle;
                                // In these layouts only point-line and bar series take their own
                                // title color, read directly from m_title.m_color. Surface entries
                                // keep m_colorSeriesTitle.
                                if (m_legendBox3D.m_bUseSeriesTitlesColors)
                                {
                                    ElvaRo.WPF.ChartingMVVM.Series3D.PointLineSeries3D plSeries = listLegendBoxSeries[iSeries] as ElvaRo.WPF.ChartingMVVM.Series3D.PointLineSeries3D;
                                    ElvaRo.WPF.ChartingMVVM.Series3D.BarSeries3D bSeries = listLegendBoxSeries[iSeries] as ElvaRo.WPF.ChartingMVVM.Series3D.BarSeries3D;
                                    if (plSeries != null)
                                    {
                                        colorSeriesTitle = plSeries.m_title.m_color;
                                    }
                                    else if (bSeries != null)
                                    {
                                        colorSeriesTitle = bSeries.m_title.m_color;
                                    }
                                }

                                int textX;
                                int textY;
                                int checkBoxX;
                                int checkBoxY;
                                // amxle takes the same arguments as amxld, except that
                                // legendState.amzmw replaces any3DSurfaceSeries. Its results place
                                // the cell the same way.
                                amxle(m_legendBox3D, legendState.amvmf, legendState.amzlc, legendState.amzlf, x, iStartFromIndex, row, column, legendState.amzlh, legendState.amzlj, legendState.amzlk, legendState.amznc, legendState.amzmw,
                                    out textX, out textY, out checkBoxX, out checkBoxY, out int iconX, out int iconY,
                                    out int surfaceX, out int surfaceY, ref legendState.amzma);

                                if (listLegendBoxSeries[iSeries] is PointLineSeries3D || listLegendBoxSeries[iSeries] is BarSeries3D)
                                {
                                    DrawSeriesIconAndTitle(m_legendBox3D,
                                    listLegendBoxSeries[iSeries], listBoxData[nBox].m_strText,
                                    colorSeriesTitle,
                                    legendState.amzlx, checkBoxX, checkBoxY, m_legendBox3D.m_iLegendBoxCheckBoxSize, iconX, iconY,
                                    legendState.amzmd, legendState.amzme,
                                    textX, textY, m_legendBox3D.m_bShowCheckboxes,
                                    ref listToolTipAreas);
                                }
                                else if (listLegendBoxSeries[iSeries].m_axisY != null)
                                {
                                    SurfaceSeries3DBase surfaceSeries = listLegendBoxSeries[iSeries] as SurfaceSeries3DBase;
                                    // In the non-horizontal layouts, surface entries go to
                                    // DrawScaleLegendEntry instead of the row-span routine. It
                                    // also receives legendState.amzln and whether the series' Y
                                    // axis is reversed.
                                    DrawScaleLegendEntry(surfaceX, surfaceY, surfaceSeries, legendState.amzlx, legendState.amzln, surfaceSeries.m_axisY.m_bReversed, checkBoxX, checkBoxY,
                                        surfaceSeries.m_bVisible, surfaceSeries.m_bShowInLegendBox, surfaceSeries.m_dContourLineWidth, surfaceSeries.m_toneColor,
                                        surfaceSeries.m_fillStyle, surfaceSeries.m_title, surfaceSeries.m_palette, (((surfaceSeries.m_axisY.m_units != null) ? (surfaceSeries.m_axisY.m_units.m_strTitleText) : null))
                                        , 4, legendState.amzll, ref legendState.amzma, ref legendState.amzmb, ref legendState.amzmc, listBoxData, listToolTipAreas, m_legendBox3D);
                                }
                            }
                            if (bActualSeries)
                            {
                                iSeries++;
                            }
                            nBox++;
                        }
                    }

                    //draw LBSurfaceScale
                    RectangleRD rect = GetLegendBoxContentRect(m_legendBox3D, false);
                    if (rect.Height > 0 && rect.Width > 0)
                    {
                        RectangleRD oldRect = m_rd.GetClipRect();
                        m_rd.SetClipRect(rect);
                        m_rd.DrawRotatedStringBatch(listToolTipAreas, false);
                        m_rd.SetClipRect(oldRect);
                    }
                }
            }
            // This undoes the setup at the top. It runs whether or not any 3D series existed, so
            // the renderer always leaves this method with flat shading restored when it is
            // enabled.
            if (m_view3D.m_bUseFlatShading)
            {
                m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.ShadeMode, ElvaRo.Common.InternalExtensions.InternalExtensions.ToEngineShadeMode(ShadeMode.Flat));
            }
            // The clip rect is reset to RectangleRD.Empty, not to whatever it was before the
            // legend was drawn, and anti-aliasing is switched back on.
            m_rd.SetClipRect(RectangleRD.Empty);
            m_rd.EnableAntiAlias(true);
        }

        #region AnalyzingLegendBox_CommonMethods

        /// <summary>
        /// Measures one series for the legend box and raises the shared maxima passed by ref, so
        /// calling it for each series in turn leaves the largest widths and heights. Rect_textWidth
        /// holds the measured title rect and is also handed to UpdateIntensityItemWidth by ref. For
        /// entries without a surface scale, max_TextY is assigned the text height rather than
        /// raised. For entries with one, it is only ever raised.
        /// </summary>
        internal static void amxsf(LegendBox3D m_legendBox3D, LightningChart.TextMeasureHandler Delegate_GetRectOfString, bool IsFlatShadingEnabled,
            ref float max_TextX, ref int max_TextY, ref int max_textWidth, ref int max_textSpan, ref int max_valuePartWidth, ref int max_valuePartX, ref int max_stepValueWidth, ref int max_valuePartY,
            SeriesBase3D series, ref RectangleRD Rect_textWidth)
        {
            string title = "";
            int sidesMargin = 4;
            bool bSurfaceScale;
            // bSurfaceScale is true for the two horizontal layouts. It selects which scale
            // dimension feeds the height, and whether the icon width still counts under flat
            // shading.
            if (m_legendBox3D.m_layout == LegendBoxLayout.Horizontal || m_legendBox3D.m_layout == LegendBoxLayout.HorizontalRowSpan)
            {
                bSurfaceScale = true;
            }
            else
            {
                bSurfaceScale = false;
            }

            SeriesTitle3DBase series_title = null;
            bool useDefaultText = true;
            LegendBoxSurfaces legendBoxSurfaceScale = null;
            ValueRangePalette palette = null;
            // Point-line and bar series contribute only a title. Surface series also supply the
            // palette, and the surface scale when it is visible, which sends them down the
            // intensity and scale-height paths below.
            if (series is PointLineSeries3D)
            {
                series_title = (series as PointLineSeries3D).m_title;
            }
            else if (series is BarSeries3D)
            {
                series_title = (series as BarSeries3D).m_title;
            }
            else if (series is SurfaceSeries3DBase)
            {
                SurfaceSeries3DBase s3D = series as SurfaceSeries3DBase;
                series_title = s3D.m_title;
                if (m_legendBox3D.m_legendBoxSurfaceScale.m_bVisible)
                {
                    legendBoxSurfaceScale = m_legendBox3D.m_legendBoxSurfaceScale;
                }
                palette = s3D.m_palette;
                // useDefaultText stays true for series other than surface series. It decides
                // whether the value text height is added to the scale height.
                useDefaultText = LegendBoxLayoutUtils.HaveDimColorPaletteLegendBoxTextOrValues(palette);
            }


            #region Calculate text and value position and size, and maximum size for the box

            if (series_title != null)
            {
                if (legendBoxSurfaceScale != null)
                {
                    // With the title on top, the measured width and height are used as they are.
                    // Otherwise the two swap roles, so a title measured 80 by 14 counts as
                    // max_textWidth 14 and max_textSpan 80.
                    if (m_legendBox3D.m_legendBoxSurfaceScale.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top)
                    {
                        if (max_textWidth < Rect_textWidth.Width)
                        {
                            max_textWidth = (int)Rect_textWidth.Width;
                        }
                        if (max_textSpan < Rect_textWidth.Height)
                        {
                            max_textSpan = (int)Rect_textWidth.Height;
                        }
                    }
                    else
                    {
                        if (max_textWidth < Rect_textWidth.Height)
                        {
                            max_textWidth = (int)Rect_textWidth.Height;
                        }
                        if (max_textSpan < Rect_textWidth.Width)
                        {
                            max_textSpan = (int)Rect_textWidth.Width;
                        }
                    }
                }
                else
                {
                    if (max_textWidth < Rect_textWidth.Width)
                    {
                        max_textWidth = (int)Rect_textWidth.Width;
                    }
                    if (max_textSpan < Rect_textWidth.Height)
                    {
                        max_textSpan = (int)Rect_textWidth.Height;
                    }
                }

            }
            #endregion

            // Value text sizes are measured for every series, but CalculateValueTextSizes does
            // nothing when palette is null, so only surface series raise them.
            CalculateValueTextSizes(palette, series, Delegate_GetRectOfString, m_legendBox3D.m_fontValueText, ref max_valuePartWidth, ref max_valuePartX, ref max_stepValueWidth,
                ref max_valuePartY);

            if (bSurfaceScale)
            {
                if (legendBoxSurfaceScale != null)
                {
                    LegendBoxLayoutUtils.UpdateIntensityItemWidth(m_legendBox3D, legendBoxSurfaceScale, IsFlatShadingEnabled, sidesMargin, Delegate_GetRectOfString, ref max_TextX, series, palette, title, ref Rect_textWidth);
                }
                else
                {
                    // Without a surface scale, the width is a 4-pixel base margin, plus checkbox
                    // size + 4 and icon width + 4 when each is shown, plus the widest title.
                    // Checkbox 12, icon 16 and widest title 60 give 4 + 16 + 20 + 60 = 100.
                    if (m_legendBox3D.m_bShowCheckboxes)
                    {
                        sidesMargin += m_legendBox3D.m_iLegendBoxCheckBoxSize + 4;
                    }
                    if (m_legendBox3D.m_bShowIcons)
                    {
                        sidesMargin += m_legendBox3D.m_iIconSizeWidth + 4;
                    }
                    sidesMargin += max_textWidth;
                    if (max_TextX < sidesMargin)
                    {
                        max_TextX = sidesMargin;
                    }
                    max_TextY = (int)Rect_textWidth.Height;
                }
            }
            else
            {
                if (legendBoxSurfaceScale != null)
                {
                    LegendBoxLayoutUtils.UpdateIntensityItemWidth(m_legendBox3D, legendBoxSurfaceScale, IsFlatShadingEnabled, sidesMargin, Delegate_GetRectOfString, ref max_TextX, series, palette, title, ref Rect_textWidth);
                }
                else
                {
                    if (m_legendBox3D.m_bShowCheckboxes)
                    {
                        sidesMargin += m_legendBox3D.m_iLegendBoxCheckBoxSize + 4;
                    }
                    // Unlike the horizontal branch, here the icon width counts only when flat
                    // shading is off.
                    if (m_legendBox3D.m_bShowIcons && !IsFlatShadingEnabled)
                    {
                        sidesMargin += m_legendBox3D.m_iIconSizeWidth + 4;
                    }
                    sidesMargin += max_textWidth;
                    if (max_TextX < sidesMargin)
                    {
                        max_TextX = sidesMargin;
                    }
                    max_TextY = (int)Rect_textWidth.Height;
                }
            }
            // Height for entries with a surface scale. With the title on top it is 4 + span + 4 +
            // scale dimension + 4, plus the value text height when useDefaultText is set. Span 14,
            // dimension 20 and value height 12 give 4 + 14 + 4 + 20 + 4 + 12 = 58.
            if (legendBoxSurfaceScale != null)
            {
                int iMaxText = 4;
                if (m_legendBox3D.m_legendBoxSurfaceScale.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top)
                {
                    iMaxText += max_textSpan + 4;
                    //paletted surface legendbox (scale on top)
                    if (m_legendBox3D.m_legendBoxSurfaceScale.m_bVisible)
                    {
                        if (bSurfaceScale)
                        {
                            // The horizontal layouts use m_iScaleSizeDim2 and the others
                            // m_iScaleSizeDim1.
                            iMaxText += legendBoxSurfaceScale.m_iScaleSizeDim2 + 4;
                        }
                        else
                        {
                            iMaxText += legendBoxSurfaceScale.m_iScaleSizeDim1 + 4;
                        }
                        //textbox's max height accepts y range
                        if (useDefaultText)
                        {
                            iMaxText += max_valuePartY;
                        }
                    }
                }
                else
                {
                    // With the scale on the right, wrh is the scale dimension. The height is the
                    // base 4, plus value height + 4 when useDefaultText is set, plus the larger of
                    // wrh and the current title width, plus 4. Dimension 20, title width 30 and
                    // value height 12 give 4 + 16 + 34 = 54.
                    int wrh = 0;
                    //paletted surface legendbox (scale on right)
                    if (m_legendBox3D.m_legendBoxSurfaceScale.m_bVisible)
                    {
                        if (bSurfaceScale)
                        {
                            wrh = legendBoxSurfaceScale.m_iScaleSizeDim2;
                        }
                        else
                        {
                            wrh = legendBoxSurfaceScale.m_iScaleSizeDim1;
                        }
                        //textbox's max height accepts y range
                        if (useDefaultText)
                        {
                            iMaxText += max_valuePartY + 4;
                        }
                    }
                    if (wrh < Rect_textWidth.Width)
                    {
                        iMaxText += (int)Rect_textWidth.Width + 4;
                    }
                    else
                    {
                        iMaxText += wrh + 4;
                    }
                }

                // Add the height of the color checkboxes.
                // This takes into account the height of the checkboxes even
                // without scales or values.
                if (iMaxText < m_legendBox3D.m_iLegendBoxCheckBoxSize + 4 + 4)
                {
                    // With checkbox size 12 the floor is 12 + 4 + 4 = 20, so a computed height of
                    // 18 is raised to 20.
                    iMaxText = m_legendBox3D.m_iLegendBoxCheckBoxSize + 4 + 4;
                }

                // max_TextY only grows here, so the tallest entry measured so far is kept.
                if (max_TextY < iMaxText)
                {
                    max_TextY = iMaxText;
                }
            }
        }

        /// <summary>
        /// Does nothing for a null palette or an empty rblhf. Otherwise it measures the string for
        /// index -1 into max_valuePartWidth, the last step's string into max_valuePartX, and every
        /// step's string into max_stepValueWidth. Each height raises max_valuePartY. Widths and
        /// heights are truncated to int when stored. A 3-step palette measures indices -1 and 2,
        /// then 0, 1 and 2: five measurements in all.
        /// </summary>
        private static void CalculateValueTextSizes(ValueRangePalette ValueRangePalette, object series, LightningChart.TextMeasureHandler Delegate_GetRectOfString, global::ElvaRo.RenderingDefinitions.SharedFont Font,
            ref int max_valuePartWidth, ref int max_valuePartX, ref int max_stepValueWidth, ref int max_valuePartY)
        {
            if (ValueRangePalette != null)
            {
                if (ValueRangePalette.rblhf.Count > 0)
                {
                    string text;
                    #region Calculate min and max value text and size

                    text = LegendBoxLayoutUtils.DimColorPaletteValueToLegendBoxString(series, ValueRangePalette, -1);

                    RectangleRD rect_minWidth = Delegate_GetRectOfString(text, Font);

                    if (max_valuePartWidth < rect_minWidth.Width)
                    {
                        max_valuePartWidth = (int)rect_minWidth.Width;
                    }
                    if (max_valuePartY < rect_minWidth.Height)
                    {
                        max_valuePartY = (int)rect_minWidth.Height;
                    }

                    #endregion
                    int iStepCount = ValueRangePalette.rblhf.Count;

                    if (0 < iStepCount)
                    {
                        // The last step's text width is kept apart from the per-step maximum, so
                        // max_valuePartX reflects only that one string.
                        text = LegendBoxLayoutUtils.DimColorPaletteValueToLegendBoxString(series, ValueRangePalette, iStepCount - 1);
                        rect_minWidth = Delegate_GetRectOfString(text, Font);
                        if (max_valuePartX < rect_minWidth.Width)
                        {
                            max_valuePartX = (int)rect_minWidth.Width;
                        }
                        if (max_valuePartY < rect_minWidth.Height)
                        {
                            max_valuePartY = (int)rect_minWidth.Height;
                        }

                        // Every step string is measured, so max_stepValueWidth ends as the widest
                        // step label. The cost grows linearly with the step count.
                        for (int i = 0; i < iStepCount; ++i)
                        {
                            text = LegendBoxLayoutUtils.DimColorPaletteValueToLegendBoxString(series, ValueRangePalette, i);
                            rect_minWidth = Delegate_GetRectOfString(text, Font);

                            if (max_stepValueWidth < rect_minWidth.Width)
                            {
                                max_stepValueWidth = (int)rect_minWidth.Width;
                            }

                            if (max_valuePartY < rect_minWidth.Height)
                            {
                                max_valuePartY = (int)rect_minWidth.Height;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the fill for scale cell i from the surface fill style. When a paletted style has
        /// a non-empty step list, i must be a valid index into step_palette. Any fill style that no
        /// branch handles returns the Fill exactly as new Fill(null) made it.
        /// </summary>
        private static Fill CreateScaleCellFill(SurfaceFillStyle surfaceFillStyle, ValueRangePalette palette, System.Collections.Generic.List<PaletteStep> step_palette, ElvaRo.RenderingDefinitions.ColorRD colorSurface,
            int i, bool IsViewInterpolated, bool reversePalette)
        {
            Fill fill = new Fill(null);

            if (surfaceFillStyle == SurfaceFillStyle.PalettedByY
                ||
                surfaceFillStyle == SurfaceFillStyle.PalettedByValue)
            {
                // A paletted style with no steps gives a transparent solid fill rather than
                // reading step_palette.
                if (step_palette == null || step_palette.Count < 1)
                {
                    fill.m_color = ElvaRo.RenderingDefinitions.ColorRD.Transparent;
                    fill.m_colorGradient = fill.m_color;
                    fill.m_enumGradientFillType = GradientFill.Solid;
                }
                else
                {
                    // A gradient palette with at least two steps blends from step i-1 to step i
                    // for every cell but the first, so cell 2 runs from step 1's color to step
                    // 2's. Cell 0, and every cell of a non-gradient palette, gets the solid color
                    // of step i. The gradient direction is 0 when interpolated, otherwise 90, or
                    // 270 when reversePalette is set.
                    if (palette.m_type == PaletteType.Gradient
                    && 1 < step_palette.Count
                    && 0 != i)
                    {
                        fill.m_color = step_palette[i - 1].m_color;
                        fill.m_colorGradient = step_palette[i].m_color;

                        if (IsViewInterpolated)
                        {
                            fill.m_dGradientDirection = 0;
                        }
                        else
                        {
                            fill.m_dGradientDirection = (reversePalette) ? (270) : (90);
                        }

                        fill.m_enumGradientFillType = GradientFill.Linear;
                    }
                    else
                    {
                        fill.m_color = step_palette[i].m_color;
                        fill.m_colorGradient = step_palette[i].m_color;
                        fill.m_enumGradientFillType = GradientFill.Solid;
                    }
                }

                // Both paletted cases end with the ColorOnly style, including the transparent fill
                // used for an empty step list.
                fill.m_enumStyle = RectFillStyle.ColorOnly;
            }
            else if (surfaceFillStyle == SurfaceFillStyle.Toned)
            {
                // colorSurface
                fill.m_color = colorSurface;
                fill.m_colorGradient = colorSurface;
                fill.m_enumStyle = RectFillStyle.ColorOnly;

                fill.m_enumGradientFillType = GradientFill.Solid;
            }
            else if (surfaceFillStyle == SurfaceFillStyle.FromSurfacePoints)
            {
                // FromSurfacePoints uses a fixed red-to-violet linear gradient. Its direction is
                // 90 when interpolated and 0 otherwise, the opposite of the paletted choice.
                // m_enumStyle is left as new Fill(null) set it.
                fill.m_color = ElvaRo.RenderingDefinitions.ColorRD.Red;
                fill.m_colorGradient = ElvaRo.RenderingDefinitions.ColorRD.Violet;

                if (IsViewInterpolated)
                {
                    fill.m_dGradientDirection = 90;
                }
                else
                {
                    fill.m_dGradientDirection = 0;
                }

                fill.m_enumGradientFillType = GradientFill.Linear;
            }
            else if (surfaceFillStyle == SurfaceFillStyle.None)
            {
                // None sets only the style and leaves the colors as constructed.
                fill.m_enumStyle = RectFillStyle.None;
            }
            return fill;
        }

        /// <summary>
        /// Draws an icon and a label for a series in given place
        /// </summary>
        private void DrawSeriesIconAndTitle(LegendBoxBase m_legendBox3D, object series3D, string text, ElvaRo.RenderingDefinitions.ColorRD colorSeriesTitle, global::ElvaRo.RenderingDefinitions.SharedFont fontSeriesTitle,
            int x, int y, int iCheckBoxSize,
            int x_rect, int y_rect, int iRectWidth, int iRectHeight,
            int x_text, int linesY_Value, bool IsLegendBoxUsingCheckBoxes,
            ref List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> listToolTipAreas)
        {
            // The positions come in three pairs: x and y place the checkbox, x_rect and y_rect the
            // icon, whose vertical middle is y_rect, and x_text with linesY_Value the title.
            // fontSeriesTitle is used both to measure and to draw the title. Icon draw data is
            // cached on the series and reused until one of the rebuild conditions below holds.
            ElvaRo.WPF.ChartingMVVM.Series3D.SeriesBase3D series;

            #region Draw icon if enabled

            if (m_legendBox3D.m_bShowIcons)
            {
                // A user change on either scroll bar, or a drag of the legend box, forces the
                // cached icons to be rebuilt, because the draw data is built with fixed screen
                // positions.
                bool scaleChanged = false;
                if (m_legendBox3D.m_horizontalScrollBar != null && m_legendBox3D.m_horizontalScrollBar.m_changedByUser != ScrollBarBase.ChangedByUser.none)
                {
                    scaleChanged = true;
                }
                if (m_legendBox3D.m_verticalScrollBar != null && m_legendBox3D.m_verticalScrollBar.m_changedByUser != ScrollBarBase.ChangedByUser.none)
                {
                    scaleChanged = true;
                }

                if (series3D is ElvaRo.WPF.ChartingMVVM.Series3D.SeriesBase3D)
                {
                    ElvaRo.WPF.ChartingMVVM.Series3D.SeriesBase3D seriesForDrawingIcon = series3D as ElvaRo.WPF.ChartingMVVM.Series3D.SeriesBase3D;

                    if (series3D is ElvaRo.WPF.ChartingMVVM.Series3D.BarSeries3D)
                    {
                        // The old bar icon is disposed and nulled before the new one is built from
                        // the series shape and material diffuse color. The new one is centred
                        // horizontally at x_rect + iRectWidth / 2f.
                        if (seriesForDrawingIcon.m_ddLegendIcon == null || m_legendBox3D.m_bDraggedByUser || scaleChanged)
                        {
                            global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref seriesForDrawingIcon.m_ddLegendIcon);
                            seriesForDrawingIcon.m_ddLegendIcon = m_rd.Make3DBarShape2DDrawData(new ElvaRo.RenderingDefinitions.PointFloat(x_rect + iRectWidth / 2f, y_rect),
                                new ElvaRo.RenderingDefinitions.SizeFloat(iRectWidth, iRectHeight),
                                (global::ElvaRo.RenderingDefinitions.BarShape3D)(series3D as ElvaRo.WPF.ChartingMVVM.Series3D.BarSeries3D).m_shape,
                                seriesForDrawingIcon.m_material.m_material.m_diffuseColor);
                        }

                        // The icon rect is treated as square. Its top is y_rect minus half the
                        // width, so width 16 at y_rect 100 gives top 92. Drawing happens only when
                        // AltLegendBoxXY_CalcIntersectedRect accepts the rect, which is then used as the renderer rectangle and
                        // restored afterwards.
                        RectangleRD rect = new RectangleRD(x_rect, y_rect - iRectWidth / 2, iRectWidth, iRectHeight);
                        if (AltLegendBoxXY_CalcIntersectedRect(m_legendBox3D, ref rect, false))
                        {
                            RectangleRD oldRect = m_rd.GetClipRect();
                            m_rd.SetClipRect(rect);
                            m_rd.DrawWithDrawData(seriesForDrawingIcon.m_ddLegendIcon);
                            m_rd.SetClipRect(oldRect);
                        }
                    }
                    else if (series3D is ElvaRo.WPF.ChartingMVVM.Series3D.PointLineSeries3D)
                    {
                        // A point-line series can show a point icon, a line icon, both or neither.
                        // Each has its own cached draw data and its own clipped draw.
                        ElvaRo.WPF.ChartingMVVM.Series3D.PointLineSeries3D ser3d = series3D as ElvaRo.WPF.ChartingMVVM.Series3D.PointLineSeries3D;
                        //point
                        if (ser3d.m_bPointsVisible)
                        {
                            if (ser3d.m_pcbPointInstance == null || m_legendBox3D.m_bDraggedByUser || scaleChanged)
                            {
                                // The old point icon goes through global::ElvaRo.RenderingEngine.DrawData.Dispose before being
                                // replaced. The line icon below goes through amwon by ref in the
                                // same way.
                                global::ElvaRo.RenderingEngine.DrawData.Dispose(ser3d.m_pcbPointInstance);
                                // Integer division is used here, so a width of 15 centres the
                                // point at x_rect + 7.
                                ser3d.m_pcbPointInstance = m_rd.MakeShapeDrawData(new ElvaRo.RenderingDefinitions.PointFloat(x_rect + iRectWidth / 2, y_rect), iRectWidth, iRectHeight, (global::ElvaRo.RenderingDefinitions.PointShape3D)ser3d.m_pointStyle.m_shape, ser3d.m_material.m_material.m_diffuseColor);
                            }

                            RectangleRD rect = new RectangleRD(x_rect, y_rect - iRectWidth / 2, iRectWidth, iRectHeight);
                            if (AltLegendBoxXY_CalcIntersectedRect(m_legendBox3D, ref rect, false))
                            {
                                RectangleRD oldRect = m_rd.GetClipRect();
                                m_rd.SetClipRect(rect);
                                m_rd.DrawWithDrawData(ser3d.m_pcbPointInstance);
                                m_rd.SetClipRect(oldRect);
                            }
                        }

                        //line
                        if (ser3d.m_bLineVisible)
                        {
                            if (ser3d.m_pscbGraphics == null || m_legendBox3D.m_bDraggedByUser || scaleChanged)
                            {
                                global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref ser3d.m_pscbGraphics);
                                // The line icon is a horizontal segment from x_rect to x_rect +
                                // iRectWidth at y_rect. It uses the series line width, pattern,
                                // anti-aliasing and color, with mitered joints.
                                ser3d.m_pscbGraphics = m_rd.MakeLegendIconLineDrawData(iRectWidth, new PointFloat[] { new PointFloat(x_rect, y_rect), new PointFloat(x_rect + iRectWidth, y_rect) }.ToRenderingType(), false, (float)ser3d.m_lineStyle.m_dWidth,
                                    (global::ElvaRo.RenderingDefinitions.LinePattern)ser3d.m_lineStyle.m_enumPattern, (global::ElvaRo.RenderingDefinitions.LineAntialias)ser3d.m_lineStyle.m_enumAntiAliasing, ser3d.m_lineStyle.m_iColor, global::ElvaRo.RenderingDefinitions.LineJointMitering.Mitered, true, false);
                            }

                            RectangleRD rect = new RectangleRD(x_rect, y_rect - iRectWidth / 2, iRectWidth, iRectHeight);
                            if (AltLegendBoxXY_CalcIntersectedRect(m_legendBox3D, ref rect, false))
                            {
                                RectangleRD oldRect = m_rd.GetClipRect();
                                m_rd.SetClipRect(rect);
                                m_rd.DrawWithDrawData(ser3d.m_pscbGraphics);
                                m_rd.SetClipRect(oldRect);
                            }
                        }
                    }
                }
            }

            #endregion

            #region Draw series title text and add rect to listToolTipAreas

            // The series is read back as SeriesBase3D to reach its legend box object, where the
            // title and checkbox rects are stored.
            series = (series3D as ElvaRo.WPF.ChartingMVVM.Series3D.SeriesBase3D);
            // The stored title rect is sized from amxcp only while it is empty, and is then moved
            // to x_text and linesY_Value. Later in this method it is overwritten again either way.
            if (series.m_legendBoxObject.m_rectLegendBoxTitleText == RectangleRD.Empty)
            {
                series.m_legendBoxObject.m_rectLegendBoxTitleText = amxcp(text, fontSeriesTitle);
            }
            series.m_legendBoxObject.m_rectLegendBoxTitleText.X = x_text;
            series.m_legendBoxObject.m_rectLegendBoxTitleText.Y = linesY_Value;

            RectangleRD emptyToolTip = RectangleRD.Empty;

            // && binds tighter than ||. The highlight color therefore applies when the series is
            // highlighted, or when the mouse idles over it and
            // m_bHighlightSeriesWhenMouseOverTitle is set.
            if (series.m_interactionState == UserInteractiveObject.InteractionState.IdleOver &&
            m_legendBox3D.m_bHighlightSeriesWhenMouseOverTitle ||
                series.IsHighlighted())
            {
                colorSeriesTitle = m_legendBox3D.m_colorHighlightSeriesTitle;
            }

            // The title is measured on every call, and the resulting rect is what
            // AltLegendBoxXY_CalcIntersectedRect trims against the legend box.
            RectangleRD titleSize = amxcp(text, fontSeriesTitle);
            RectangleRD checkBoxRect = new RectangleRD(x_text, linesY_Value, titleSize.Width, titleSize.Height);

            // When the rect is accepted, the text is queued rather than drawn; the caller's batch
            // draws it later. The stored title rect becomes the trimmed rect, or RectangleRD.Empty
            // when AltLegendBoxXY_CalcIntersectedRect rejects it.
            if (AltLegendBoxXY_CalcIntersectedRect(m_legendBox3D, ref checkBoxRect, false))
            {
                // When AltLegendBoxXY_CalcIntersectedRect narrows the title rect, amxzr shortens the text by ref to fit the
                // remaining width from x_text.
                if (checkBoxRect.Width < titleSize.Width)
                {
                    AppendCategIfTextLength(ref text, fontSeriesTitle, amxcp, ref checkBoxRect, x_text);
                }

                // The text item is anchored at x_text and linesY_Value, with Alignment.Far for
                // both alignment arguments.
                listToolTipAreas.Add(new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(m_legendBox3D, null, text, new global::ElvaRo.RenderingDefinitions.PointFloat(x_text, linesY_Value), fontSeriesTitle, colorSeriesTitle, global::ElvaRo.RenderingDefinitions.Alignment.Far, global::ElvaRo.RenderingDefinitions.Alignment.Far, 0, ref emptyToolTip));
                series.m_legendBoxObject.m_rectLegendBoxTitleText = new RectangleRD((int)checkBoxRect.X, (int)checkBoxRect.Y, (int)checkBoxRect.Width, (int)checkBoxRect.Height);
            }
            else
            {
                series.m_legendBoxObject.m_rectLegendBoxTitleText = RectangleRD.Empty;
            }
            #endregion

            #region Draw checkbox if enabled

            // The checkbox shows the series' m_bVisible as its checked state. Its colors come from
            // m_view3D.m_legendBox3D rather than from the box passed in.
            if (IsLegendBoxUsingCheckBoxes)
            {
                bool seriesVisible = false;

                ElvaRo.WPF.ChartingMVVM.Series3D.SeriesBase3D seriesState = series3D as ElvaRo.WPF.ChartingMVVM.Series3D.SeriesBase3D;

                RectangleRD rect = new RectangleRD(x, y, iCheckBoxSize, iCheckBoxSize);

                if (AltLegendBoxXY_CalcIntersectedRect(m_legendBox3D, ref rect, false))
                {
                    if (seriesState != null)
                    {
                        seriesVisible = seriesState.m_bVisible;
                        seriesState.m_legendBoxObject.m_rectLegendCheckBox = new RectangleRD((int)rect.X, (int)rect.Y, (int)rect.Width, (int)rect.Height);
                    }
                    RectangleRD oldRect = m_rd.GetClipRect();
                    m_rd.SetClipRect(rect);
                    // The checkbox is drawn at the untrimmed x and y inside a clip set to the
                    // trimmed rect, so a partly hidden checkbox is cut off at the legend box edge.
                    m_rd.DrawCheckBox(x, y, iCheckBoxSize, m_legendBox3D.m_iLegendBoxCheckBoxBorderWidth, seriesVisible, m_view3D.m_legendBox3D.m_colorCheckBox, m_view3D.m_legendBox3D.m_colorCheckMark);
                    m_rd.SetClipRect(oldRect);
                }
                else
                {
                    // When the checkbox falls outside, its stored rect is cleared to
                    // RectangleRD.Empty and nothing is drawn.
                    if (seriesState != null)
                    {
                        seriesVisible = seriesState.m_bVisible;
                        seriesState.m_legendBoxObject.m_rectLegendCheckBox = RectangleRD.Empty;
                    }
                }
            }
            #endregion
        }

        #endregion
    }
}
