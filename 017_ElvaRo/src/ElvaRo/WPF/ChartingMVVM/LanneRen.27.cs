/*
 * Draws one XY legend box and shortens labels that do not fit. drawLegendBox lets mtvdd fill the
 * box's layout, calls mtved with the resulting origin and sizes, then builds two parallel lists
 * according to the box's categorization: text entries, and the series or intensity layers behind
 * them. It then walks the layout grid row-first or column-first and sends each cell to a header,
 * series or intensity drawing routine. Intensity entries gathered during the walk are drawn in one
 * pass inside the legend box's own view on m_rd. After that the previous view is restored and
 * those entries are disposed. simplifyText trims a string one character at a time, adding a fixed
 * suffix, until its measured width fits the space left in a rectangle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;


using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingLogic;

using ElvaRo.RenderingEngineTypes;

using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Charting3D;
using ElvaRo.WPF.ChartingMVVM.Helpers;

using ElvaRo.WPF.ChartingMVVM.RenderLogicXY;
using ElvaRo.WPF.ChartingMVVM.RenderLogicXYGeometric;
using ElvaRo.WPF.ChartingMVVM.RenderLogicXYGeometric.Axes;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.WPF.ChartingMVVM.Views;
using System.Windows.Threading;
using System.Runtime.Versioning;
using ElvaRo.Licensing;
using ElvaRo.WPF.ChartingMVVM.Helpers.OpenStreetMaps;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;

namespace ElvaRo.WPF.ChartingMVVM
{
    public sealed partial class LanneRen : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Draws the legend box at legendBoxIndex in m_viewXY.m_listLegendBoxes. The entry lists
        /// are built fresh on each call, while layout values such as mtxte, the scroll bar
        /// positions and mtxgo come from the box itself. An index outside the list throws from the
        /// list indexer.
        /// </summary>
        void
            drawLegendBox(int legendBoxIndex)
        {
            LegendBoxXY _lBox = m_viewXY.m_listLegendBoxes[legendBoxIndex];
            // Scales the base checkbox size by mtuui and truncates to int; e.g. a base of 14 with
            // a factor of 1.25 gives 17.5, stored as 17. This runs before the visibility test, so
            // even a hidden box has mtxgo refreshed.
            _lBox.mtxgo = (int)(_lBox.m_iLegendBoxCheckBoxSizeBase * this.mtuui);

            // A hidden box returns here, before any layout, frame or text work.
            if (_lBox.m_bVisible == false)
                return;

            mtvdd(_lBox);//Sets VLegendBoxLayout.
            // The start point is read from mtxte only after mtvdd has filled it, so that call must
            // stay first.
            int iBoxStartX = _lBox.mtxte.mtwgg;
            int iBoxStartY = _lBox.mtxte.mtwvj;

            // The offset is added only when mtwmu is false and an offset exists; e.g. a start of
            // (200, 40) with offset (10, -5) becomes (210, 35).
            if (_lBox.mtwmu == false &&
                _lBox.m_offset != null)
            {
                iBoxStartX += _lBox.m_offset.X;
                iBoxStartY += _lBox.m_offset.Y;
            }

            // Vertical reference passed to the frame call and to every cell call: border width
            // plus mtwvm, e.g. border 2 and mtwvm 18 give 20.
            int
                iBoxY2 = _lBox.m_iBorderWidth + _lBox.mtxte.mtwvm;

            // Called with the final start point, so an offset moves the frame and the cells by the
            // same amount.
            mtved(_lBox, iBoxStartX, iBoxStartY,
                _lBox.mtxte.mtwvk, _lBox.mtxte.mtwvl, iBoxY2, false);

		    #region Draw texts
		    // Entries are built only when the box has at least one series in mtwwn or one
		    // intensity layer in mtwwo; otherwise only the frame call above has run.
		    if ((_lBox.mtxte.mtwwn != null && _lBox.mtxte.mtwwn.Count > 0) || (_lBox.mtxte.mtwwo != null && _lBox.mtxte.mtwwo.Count > 0))
		    {
                // Starts true and turns false at the first series in mtwwn that is not an
                // intensity series, is shown in legend boxes and is assigned to this box. A null
                // mtwwn, or one whose series for this box are all intensity series, leaves it
                // true. Only the column-first branch reads it.
                bool _bContainsIntensity = true;
                if (_lBox.mtxte.mtwwn != null)
                {
                    foreach (SeriesBaseXY ser in _lBox.mtxte.mtwwn)
                    {
                        if ((ser is IntensitySeriesBase) == false && ser.m_bShowInLegendBox && ser.m_iLegendBoxIndex == legendBoxIndex) {
                            _bContainsIntensity = false;
                            break;
                        }
                    }

                }

                // These two lists drive the cell walk. _lTextDrawStructs holds every text entry,
                // including the per-axis title entries, while _lMDObjs holds only the objects
                // behind item entries, so separate counters index them below.
                List<jjktx> _lTextDrawStructs = new List<jjktx>();
                List<object> _lMDObjs = new List<object>();
                string strResult;
                if (_lBox.m_enumCategorization == LegendBoxCategorization.SeriesType)
                {
                    // Grouping by series type is handed entirely to mtvta, which fills both lists
                    // and receives mtxte by reference.
                    mtvta(ref _lBox.mtxte, _lTextDrawStructs, _lMDObjs, legendBoxIndex);
                }
                else if (_lBox.m_enumCategorization == LegendBoxCategorization.YAxes)
                {

                    if (m_viewXY.m_listYAxes != null)
                    {
                        // The view's z-index flag is switched off while the per-axis series
                        // queries run and is put back after the loop, so the view leaves this
                        // method with its setting unchanged.
                        bool
                            _bViewApplyZIndex = m_viewXY.m_bApplyZIndex;

                        m_viewXY.m_bApplyZIndex = false;
                        int
                            iYAxisIndex = 0;

                        foreach (AxisY _axisYI in m_viewXY.m_listYAxes)
                        {
                            // Adds one title entry per y axis, using the axis title text, as soon
                            // as any series of this box in mtwwn is assigned to that axis index;
                            // the break keeps it to one even when several series match. It is
                            // built with a true third argument, and nothing is added to _lMDObjs
                            // for it.
                            foreach (SeriesBaseXY _serI in

                                from _sixI
                                    in _lBox.mtxte.mtwwn
                                where
                                    _sixI.m_iLegendBoxIndex == legendBoxIndex &&
                                    iYAxisIndex == _sixI.m_iAssignYAxisIndex
                                orderby _sixI.m_iLegendBoxItemIndex
                                select _sixI
                                )
                            {
                                _lTextDrawStructs.Add(new jjktx(_axisYI.m_title.m_strTitleText,
                                                RectangleRD.Empty, true));
                                break;
                            }



                            // Series of the axis from GetSeriesOfAxisY are listed only if visible,
                            // shown in legend boxes, assigned to this box and with a shown legend
                            // title, ordered by m_iLegendBoxItemIndex.
                            foreach (SeriesBaseXY _sericlI in

                                from _serselI

                                    in
                            m_viewXY.GetSeriesOfAxisY(_axisYI)

                                where (

                                    (

                                    _serselI.m_bVisible == true &&
                                    _serselI.m_bShowInLegendBox == true &&
                                    _serselI.m_iLegendBoxIndex == legendBoxIndex &&
                                    _serselI.m_legendBoxTitle.m_bShow == true
                                    )

                                    )

                                orderby _serselI.m_iLegendBoxItemIndex

                                select _serselI

                                )
                            {
                                // muehn decides whether the series yields a text. Only then are
                                // the text and its series appended together, so each item text
                                // stays paired with its object in order.
                                if (_sericlI.muehn(out strResult))
                                {
                                    _lTextDrawStructs.Add(new jjktx(strResult,
                                            RectangleRD.Empty, false));
                                    _lMDObjs.Add(_sericlI);
                                }
                            }

                            // The axis position in m_listYAxes is the index compared against
                            // m_iAssignYAxisIndex above, so both must follow the same order.
                            iYAxisIndex++;
                        }



                        m_viewXY.m_bApplyZIndex = _bViewApplyZIndex;


                    }



                    //Intensity series.
                                    foreach (PersistentSeriesRenderingLayerBase _persStdSeries in m_viewXY.mtxxp)
                                    {

                                        // Intensity layers in mtxxp are appended after all axis
                                        // groups, each only when m_bShowTextInLegendBox is set,
                                        // labelled with its title item text.
                                        if (_persStdSeries is PersistentSeriesRenderingIntensityLayer)
                                        {

                                    PersistentSeriesRenderingIntensityLayer _refPlot =
                                        _persStdSeries as PersistentSeriesRenderingIntensityLayer;

                                            if (_refPlot.m_bShowTextInLegendBox == true) {
                                                _lTextDrawStructs.Add(new jjktx(_refPlot.m_titleItem.m_strTitleText,
                                                    RectangleRD.Empty, false));
                                                _lMDObjs.Add(_persStdSeries);
                                            }
                                        }
                                    }


                                }
                                else
                                {
                                    // Any other categorization lists every series in mtwwn by item
                                    // index, without the axis, visibility or box filters of the
                                    // y-axis branch, still keeping only those for which muehn
                                    // yields a text.
                                    foreach (SeriesBaseXY _sericlI
                                        in
                                        from _serI in _lBox.mtxte.mtwwn
                                        orderby _serI.m_iLegendBoxItemIndex
                                        select _serI
                                        )
                                    {
                                        if (_sericlI.muehn(out strResult))
                                        {
                                            _lTextDrawStructs.Add(new jjktx(strResult,
                                                        RectangleRD.Empty, false));
                                            _lMDObjs.Add(_sericlI);
                                        }
                                    }



                                    //Intensity series.
                                    foreach (PersistentSeriesRenderingLayerBase _persStdSeries in m_viewXY.mtxxp)
                                    {

                                        // Same intensity layer rule as in the y-axis branch, so in
                                        // this branch the layers follow all series entries.
                                        if (_persStdSeries is PersistentSeriesRenderingIntensityLayer)
                                        {

                                            PersistentSeriesRenderingIntensityLayer _refPlot =
                                                _persStdSeries as PersistentSeriesRenderingIntensityLayer;

                                            if (_refPlot.m_bShowTextInLegendBox == true)
                                            {
                                                _lTextDrawStructs.Add(new jjktx(_refPlot.m_titleItem.m_strTitleText,
                                                    RectangleRD.Empty, false));
                                                _lMDObjs.Add(_persStdSeries);

                                            }
                                        }

                                    }


                                }







                // iJ indexes _lTextDrawStructs and advances on every cell. _iCounterItemCount
                // indexes _lMDObjs and advances only when a cell reports a checkbox, so entries
                // that report none do not consume an object.
                int iJ = 0,
                    _iCounterItemCount = 0;
                bool _bPrintCheckBox;

                // _bHasIntensityLayers depends only on mtwwo being non-empty. The intensity scale
                // is shown only when that holds and the box's intensity scale is visible.
                bool _bHasIntensityLayers = _lBox.mtxte.mtwwo != null && _lBox.mtxte.mtwwo.Count > 0;
                bool _bShowIntensityScale = _bHasIntensityLayers && _lBox.m_legendBoxIntensityScale.m_bVisible;


                // Vertical and HorizontalRowSpan fill the grid row by row; every other layout, in
                // the else branch, fills it column by column.
                if (
                    _lBox.m_layout == LegendBoxLayout.Vertical ||
                    _lBox.m_layout == LegendBoxLayout.HorizontalRowSpan
                    )
                {

                    // Scroll bar values become integer shifts for the cells, with 0 when the box
                    // has no such bar.
                    int iHSmoothRatioLegend = _lBox.m_horizontalScrollBar != null ?
                        (int)_lBox.m_horizontalScrollBar.Value : 0;
                int iVSmoothRatioLegend = _lBox.m_verticalScrollBar != null ?
                    (int)_lBox.m_verticalScrollBar.Value : 0;

                    // Collects the jjkoa entries produced while cells are drawn; they are drawn
                    // together after the walk and disposed at the end.
                    var _refIntensityValueColor = new List<jjkoa>();
		    // With mtwvn rows and mtwvp columns, e.g. 2 by 3, entries go to (x0,y0), (x1,y0),
		    // (x2,y0), then (x0,y1) and so on.
		    for (int y = 0; y < _lBox.mtxte.mtwvn;
						    y++)
				    {
					    for (int x = 0; x < _lBox.mtxte.mtwvp;
							    x++) {

                            // Stops the current row once either list is used up, and each later
                            // row meets the same test at once, so spare cells stay empty. E.g. a
                            // final axis title entry with no item after it leaves iJ valid but the
                            // object counter at the end, so it is not drawn.
                            if (iJ >= _lTextDrawStructs.Count
                                || _iCounterItemCount >= _lMDObjs.Count)
                                break;



                            // Entries whose mtwtm is set go to mtvds, which sets _bPrintCheckBox
                            // itself instead of having it forced true.
                            if (_lTextDrawStructs[iJ].mtwtm == true)
                            {
                                mtvds(_lBox, iBoxStartX, iBoxStartY,
                                        x, y,
                                        _lBox.mtxte.mtwvq,
                                        _lBox.mtxte.mtwvo,
                                        iHSmoothRatioLegend, iVSmoothRatioLegend, iBoxY2,
                                        _lBox.mtxte.mtwwd, _lBox.mtxtd,
                                        _lTextDrawStructs, iJ,
                                        out _bPrintCheckBox, _refIntensityValueColor);
                            }
                            else
                            {

                                // Item cells always count as a checkbox entry, so the object
                                // counter moves on after each one.
                                _bPrintCheckBox = true;

                                object l_oMDObj = _lMDObjs[_iCounterItemCount];
                                // The box's default colour mtxfu is used unless
                                // m_bUseSeriesTitlesColors is set. In that case a series supplies
                                // mueie() and an intensity layer supplies its title item's mtsnw.
                                var color = _lBox.mtxfu;
						        SeriesBaseXY
                                    _ser = null;

                                if (_lBox.m_bUseSeriesTitlesColors == true)
                                {
                                    if (l_oMDObj is SeriesBaseXY)
                                    {
                                        _ser = l_oMDObj as SeriesBaseXY;
                                        color = _ser.mueie();
                                    }
                                    else if (l_oMDObj is PersistentSeriesRenderingIntensityLayer)
                                    {
                                        color = (l_oMDObj as PersistentSeriesRenderingIntensityLayer).m_titleItem.mtsnw;
                                    }
                                }

                                // mtvdg works out this cell's shifts and text offsets from its
                                // grid position and the scroll values, returns them through out
                                // parameters used by the drawing calls below, and updates mtwwh by
                                // reference.
                                mtvdg(_lBox, iBoxStartX, iBoxStartY, iBoxY2,
                                        iHSmoothRatioLegend, iVSmoothRatioLegend,
                                        y, x,
                                        _lBox.mtxte.mtwvo,
                                        _lBox.mtxte.mtwvq,
                                        _lBox.mtxte.mtwvr,
                                        _bShowIntensityScale, _bHasIntensityLayers,
                                        out int _iVShiftOffset, out int _iHShiftOffset,
                                        out int _iTopShiftCheckBox, out int _iBottomShiftCheckBox,
                                        out int _iTextOffsetX, out int _iTextOffsetY,
                                        out int _iLeftShiftInColorStrip, out int _iRightShiftInColorStrip,
                                        ref _lBox.mtxte.mtwwh);

                                // Grid and mesh intensity series go to mtvdj with their own
                                // visibility, contour width, palette, title and units.
                                if (
                                    (l_oMDObj is IntensityGridSeries) ||
                                    (l_oMDObj is IntensityMeshSeries))
                                {

IntensitySeriesBase
    _tmpCachedGSeries = l_oMDObj as IntensitySeriesBase;

                                    //Intensity series.


                                    mtvdj(
                                        _iLeftShiftInColorStrip, _iRightShiftInColorStrip,
                                        _iTopShiftCheckBox, _iBottomShiftCheckBox,
                                        _tmpCachedGSeries,
                                        _lBox.mtxte.mtwwe,
                                        _tmpCachedGSeries.m_bVisible,
                                        _tmpCachedGSeries.m_bShowInLegendBox,
                                    _tmpCachedGSeries.m_contourLineStyle.m_dWidth,
                                        _tmpCachedGSeries.muacd,
                                        IntensityMeshSeries.muabc(_tmpCachedGSeries),
                                        _tmpCachedGSeries.m_title,
                                    _tmpCachedGSeries.m_palette,
                                        _tmpCachedGSeries.m_strUnitsText,
                                        4,
                                        _lBox.mtxte.mtwvs,
                                        ref _lBox.mtxte.mtwwh,
                                        ref _lBox.mtxte.mtwwi, ref _lBox.mtxte.mtwwj,
                                        _lTextDrawStructs, _refIntensityValueColor, _lBox, true
                                        );
                                }
                                else if (l_oMDObj is PersistentSeriesRenderingIntensityLayer)
                                {

// A persistent intensity layer is passed as visible, with contour width 0, white, PalettedByY fill
// and its title item's mtzne in place of the series settings.
PersistentSeriesRenderingIntensityLayer
    _tmpCachedGSeries = l_oMDObj as PersistentSeriesRenderingIntensityLayer;

                                    mtvdj(
                                        _iLeftShiftInColorStrip, _iRightShiftInColorStrip,
                                        _iTopShiftCheckBox, _iBottomShiftCheckBox,
                                        _tmpCachedGSeries,
                                        _lBox.mtxte.mtwwe,
                                        true,
                                        _tmpCachedGSeries.m_bShowTextInLegendBox,
                                    0,
                                    ColorRD.White,
                                        SurfaceFillStyle.PalettedByY,
                                        _tmpCachedGSeries.m_titleItem.mtzne,
                                    _tmpCachedGSeries.m_palette,
                                        _tmpCachedGSeries.m_strUnitsText,
                                        4,
                                        _lBox.mtxte.mtwvs,
                                        ref _lBox.mtxte.mtwwh,
                                        ref _lBox.mtxte.mtwwi, ref _lBox.mtxte.mtwwj,
                                        _lTextDrawStructs, _refIntensityValueColor, _lBox, true
                                        );
                                }
                                else
                                {
                                    // Other series go to mtvtd with the entry's mtsnq, the chosen
                                    // colour, the offsets from mtvdg and mtxgo as the checkbox
                                    // width.
                                    mtvtd(
                                        _lBox, l_oMDObj as SeriesBaseXY, _lTextDrawStructs[iJ].mtsnq, color,
                                        _lBox.mtxte.mtwwe,
                                        _iTopShiftCheckBox, _iBottomShiftCheckBox,
                                        _lBox.mtxgo, //Width.
                                        _iTextOffsetX, _iTextOffsetY,
                                        _lBox.mtxfz, _lBox.mtxga,
                                        _iVShiftOffset, _iHShiftOffset,
                                        _lBox.mtxte.mtwvo,
                                        _lBox.m_bShowCheckboxes,
                                        ref _refIntensityValueColor);
                                }
                            }


                            if (_bPrintCheckBox)
                            {
                                _iCounterItemCount++;
                            }

                            iJ++;
						}
					}
					

				
				


				// Draw intensity series value ranges and legend box itself.

				RectangleRD
						_rdNewViewLegendBox = mtvtc(_lBox,false);

				// mtvtc returns the legend box rectangle, and the collected entries are drawn only
				// when it has positive width and height; a zero-height rectangle skips the pass.
				if (_rdNewViewLegendBox.Height > 0.0f && _rdNewViewLegendBox.Width > 0.0f) 
				{
					// The current view of m_rd is saved first and set back after mttdr, so drawing
					// after this point is not confined to the legend box rectangle.
					RectangleRD
						_rdOldView = m_rd.mttdu();

					//Set new view for legend box element
					m_rd.mttdv(_rdNewViewLegendBox);

					//Draw Legend Box element
					m_rd.mttdr(_refIntensityValueColor, false);

					//Restore old view
					m_rd.mttdv(_rdOldView);
				}

                // The list belongs to this call, so its entries are disposed here whether or not
                // the rectangle allowed them to be drawn.
                foreach (jjkoa
                    _refIntColor in
                    _refIntensityValueColor)
                    _refIntColor.Dispose();




                }
                else {

                    // Draw texts

                    int iHSmoothRatioLegend = _lBox.m_horizontalScrollBar != null ?
                        (int)_lBox.m_horizontalScrollBar.Value : 0;
                // Same scroll handling as the row-first branch.
                int iVSmoothRatioLegend = _lBox.m_verticalScrollBar != null ?
                    (int)_lBox.m_verticalScrollBar.Value : 0;

                    // Collected and disposed exactly as in the row-first branch.
                    var _refIntensityValueColor = new List<jjkoa>();

                    // Column-first walk: with 2 rows and 3 columns, entries go to (x0,y0),
                    // (x0,y1), (x1,y0), (x1,y1) and so on.
                    for (int x = 0; x < _lBox.mtxte.mtwvp;
						    x++) {
					    for (int y = 0; y < _lBox.mtxte.mtwvn;
							    y++) {

                            // Same stop rule as in the row-first walk, applied per column.
                            if (iJ >= _lTextDrawStructs.Count
                                || _iCounterItemCount >= _lMDObjs.Count)
                                break;


                            if (_lTextDrawStructs[iJ].mtwtm == true)
                            {

                                mtvds(_lBox, iBoxStartX, iBoxStartY,
                                        x, y,
                                        _lBox.mtxte.mtwvq,
                                        _lBox.mtxte.mtwvo,
                                        iHSmoothRatioLegend, iVSmoothRatioLegend, iBoxY2,
                                        _lBox.mtxte.mtwwd, _lBox.mtxtd,
                                        _lTextDrawStructs, iJ,
                                        out _bPrintCheckBox, _refIntensityValueColor);

                            }
                            else
                            {
                                // Unlike the row-first branch, only series take their title colour
                                // here; intensity layers keep mtxfu.
                                object l_oMDObj = _lMDObjs[_iCounterItemCount];
                                _bPrintCheckBox = true;

                                var color = _lBox.mtxfu;
						        SeriesBaseXY
                                    _ser = null;

                                if (_lBox.m_bUseSeriesTitlesColors == true
                                    && l_oMDObj is SeriesBaseXY)
                                {
                                    _ser = l_oMDObj as SeriesBaseXY;
                                    color = _ser.mueie();
                                }

                                // mtvdh takes the place of mtvdg in this layout and receives
                                // _bContainsIntensity where mtvdg receives _bHasIntensityLayers.
                                mtvdh(_lBox, iBoxStartX, iBoxStartY, iBoxY2,
                                        iHSmoothRatioLegend, iVSmoothRatioLegend,
                                        y, x,
                                        _lBox.mtxte.mtwvo,
                                        _lBox.mtxte.mtwvq,
                                        _lBox.mtxte.mtwvr,
                                        _bShowIntensityScale,
                                        _bContainsIntensity,
                                        out int _iVShiftOffset, out int _iHShiftOffset,
                                        out int _iTopShiftCheckBox, out int _iBottomShiftCheckBox,
                                        out int _iTextOffsetX, out int _iTextOffsetY,
                                        out int _iLeftShiftInColorStrip, out int _iRightShiftInColorStrip,
                                        ref _lBox.mtxte.mtwwh);


                                if (
                                    (l_oMDObj is IntensityGridSeries) ||
                                    (l_oMDObj is IntensityMeshSeries)
                                    )
                                {
IntensitySeriesBase
	_tmpCachedGSeries = l_oMDObj as IntensitySeriesBase;



                                    // mtvdi takes the place of mtvdj here: it also receives mtwvu
                                    // and a false flag, and it gets no trailing true argument.
                                    mtvdi(
                                        _iLeftShiftInColorStrip, _iRightShiftInColorStrip,
                                        _tmpCachedGSeries,
                                        _lBox.mtxte.mtwwe,
                                        _lBox.mtxte.mtwvu, false,
                                        _iTopShiftCheckBox, _iBottomShiftCheckBox,
                                        _tmpCachedGSeries.m_bVisible,
                                        _tmpCachedGSeries.m_bShowInLegendBox,
                                    _tmpCachedGSeries.m_contourLineStyle.m_dWidth,
                                        _tmpCachedGSeries.muacd,
                                        IntensityMeshSeries.muabc(_tmpCachedGSeries),
                                        _tmpCachedGSeries.m_title,
                                    _tmpCachedGSeries.m_palette,
                                        _tmpCachedGSeries.m_strUnitsText,
                                        4,
                                        _lBox.mtxte.mtwvs,
                                        ref _lBox.mtxte.mtwwh,
                                        ref _lBox.mtxte.mtwwi, ref _lBox.mtxte.mtwwj,
                                        _lTextDrawStructs, _refIntensityValueColor, _lBox
                                        );
                                }
                                else if (l_oMDObj is PersistentSeriesRenderingIntensityLayer)
                                {

PersistentSeriesRenderingIntensityLayer
    _tmpCachedGSeries = l_oMDObj as PersistentSeriesRenderingIntensityLayer;



                                    // Same fixed layer values as in the row-first branch.
                                    mtvdi(
                                        _iLeftShiftInColorStrip, _iRightShiftInColorStrip,
                                        _tmpCachedGSeries,
                                        _lBox.mtxte.mtwwe,
                                        _lBox.mtxte.mtwvu, false,
                                        _iTopShiftCheckBox, _iBottomShiftCheckBox,
                                        true,
                                        _tmpCachedGSeries.m_bShowTextInLegendBox,
                                    0,
                                    ColorRD.White,
                                        SurfaceFillStyle.PalettedByY,
                                        _tmpCachedGSeries.m_titleItem.mtzne,
                                    _tmpCachedGSeries.m_palette,
                                        _tmpCachedGSeries.m_strUnitsText,
                                        4,
                                        _lBox.mtxte.mtwvs,
                                        ref _lBox.mtxte.mtwwh,
                                        ref _lBox.mtxte.mtwwi, ref _lBox.mtxte.mtwwj,
                                        _lTextDrawStructs, _refIntensityValueColor, _lBox
                                        );
                                }
                                else
                                {
                                    // Same series call as in the row-first branch.
                                    mtvtd(_lBox,
                                        l_oMDObj as SeriesBaseXY,
                                        _lTextDrawStructs[iJ].mtsnq, color,
                                        _lBox.mtxte.mtwwe,
                                        _iTopShiftCheckBox, _iBottomShiftCheckBox,
                                        _lBox.mtxgo, //Width.
                                        _iTextOffsetX, _iTextOffsetY,
                                        _lBox.mtxfz, _lBox.mtxga,
                                        _iVShiftOffset, _iHShiftOffset,
                                        _lBox.mtxte.mtwvo,
                                        _lBox.m_bShowCheckboxes,
                                        ref _refIntensityValueColor);
                                }

                            }


                            // Entries that report no checkbox leave the object counter where it
                            // is.
                            if (_bPrintCheckBox)
                            {
                                _iCounterItemCount++;
                            }

                            iJ++;
						}
					}



                // Draw intensity series value ranges and legend box itself.

                RectangleRD
                        _rdNewViewLegendBox = mtvtc(_lBox,false);


				// Same size test, view swap and restore as in the row-first branch.
				if (_rdNewViewLegendBox.Height > 0.0f && _rdNewViewLegendBox.Width > 0.0f) {
					RectangleRD
						_rdOldView = m_rd.mttdu();

					//Set new view for legend box element
					m_rd.mttdv(_rdNewViewLegendBox);

					//Draw Legend Box element
					m_rd.mttdr(_refIntensityValueColor, false);

					//Restore old view
					m_rd.mttdv(_rdOldView);
				}

                // Disposed whether or not the entries were drawn.
                foreach (jjkoa
                    _refIntColor in
                    _refIntensityValueColor)
                    _refIntColor.Dispose();



                }







            }

            #endregion
        }



        /// <summary>
        /// Simplify a string to fit in the given rectangle.
        /// </summary>
        /// <param name="text">The text to simplify.</param>
        /// <param name="rect">The rectangle.</param>
        void
            simplifyText(ref string text, IndexRange range, MeasureCharsHorz measure,
            ref RectangleRD rect, int iRectWidth)
        {
            // A null text is left untouched.
            if (text != null)
            {
                // One less than the length, so the first trimmed candidate keeps Length - 2
                // characters; e.g. "Temperature" (11 characters) first becomes "Temperatu" plus
                // the suffix.
                int iStrLen = text.Length - 1;

                // Texts of zero or one character are not measured and are replaced by the suffix
                // string alone.
                if (0 < iStrLen)
                {
                    string tempStr = text;
                    // Only the Width of the measured rectangle is used, and every candidate is
                    // measured with the same range.
                    RectangleRD tempRectBounds = measure(tempStr, range);
                    // Available width is rect.X + rect.Width - iRectWidth; e.g. X 100, Width 80
                    // and iRectWidth 120 leave 60. Trimming goes on while the measured width
                    // exceeds that and characters remain. A text that already fits skips the loop
                    // and is kept as is.
                    while (rect.X + rect.Width - iRectWidth < tempRectBounds.Width && 0 < iStrLen)
                    {
                        iStrLen--;
                        if (iStrLen > 0)
                        {
                            // Each candidate takes one character fewer from the start of the
                            // original text, adds the suffix returned by jjkxj.mudtt(95111), and
                            // is measured again.
                            tempStr = text.Substring(0, iStrLen) + global::jjkxj.mudtt(95111);
                            tempRectBounds = measure(tempStr, range);
                        }
                        else
                        {
                            // When no characters remain, the suffix alone becomes the result
                            // without another measurement, even if it is still wider than the
                            // space.
                            tempStr = global::jjkxj.mudtt(95111);
                            break;
                        }

                    }
                    // rect is passed by reference but is not changed here; only text is written
                    // back.
                    text = tempStr;
                }
                else
                {
                    text = global::jjkxj.mudtt(95111);
                }
            }
        }
    }
}
