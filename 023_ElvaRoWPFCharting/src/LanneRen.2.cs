/*
 * Paints parts of round chart views and prepares text for them. It covers the polar legend box,
 * the zoom-in and zoom-out rectangles shown while zooming, the filled graph background, and the
 * rotated title of a round axis. The legend routine first builds two lists in step: one of texts
 * for every legend cell, including group headers, and one of the series or sectors behind the
 * non-header entries. It then walks a grid of cells, gathers render objects into a single list,
 * and draws them together under a clip. All drawing goes through the shared renderer m_rd, whose
 * clip rectangle these methods set, restore and clear. The axis title method draws nothing itself;
 * it appends a text object and its shadow items to a list supplied by the caller.
 */
using System.Windows;
using System.Windows.Controls;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.Markers;
using System.Windows.Media.Media3D;
using ElvaRo.WPF.Charting.SeriesPolar;
using ElvaRo.WPF.Charting.SeriesSmith;
using ElvaRo.WPF.Charting.Views;
using System.Windows.Markup;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Windows.Shapes;
using ElvaRo.WPF.Charting.Views.View3D;
using ElvaRo.WPF.Charting.Views.ViewSmith;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Views.ViewRound;
using ElvaRo.WPF.Charting.Views.ViewXY;
using ElvaRo.WPF.Charting.Axes;
using System.Windows.Input.StylusPlugIns;
using System.Windows.Media.Effects;
using static ElvaRo.WPF.Charting.Views.View2D;
using ElvaRo.WPF.Charting.Titles;
using ElvaRo.WPF.Charting.EventMarkers;
using ElvaRo.WPF.Charting.Views.ViewPolar;
using ElvaRo.WPF.Charting.Annotations;
using System.Windows.Media.Animation;
using System.Windows.Shell;
using System.Windows.Automation.Peers;
using System.Windows.Documents.DocumentStructures;

namespace ElvaRo.WPF.Charting
{
    public sealed partial class LightningChart
        : ContentControl, IWeakEventListener, IChartNode
    {
        /// <summary>
        /// Draws the polar legend box. It returns without drawing when there is no renderer, no
        /// legend box, or the box is hidden. Otherwise it lays the box out, collects its entries
        /// according to m_enumCategorization, and paints them cell by cell in the order set by the
        /// layout.
        /// </summary>
        private void paintLegendBoxPolar(GraphicsPackage a_gp)
        {
            if (m_rd == null || m_viewPolar.m_legendBox == null || !m_viewPolar.m_legendBox.m_bVisible) return;
            // Anti-aliasing is switched off before any legend drawing, and nothing in this method
            // switches it back on.
            m_rd.EnableAntiAlias(false);

            LegendBoxPolar _legendBox = m_viewPolar.m_legendBox as LegendBoxPolar;

            // The checkbox size is recomputed on every paint from the base size scaled by rjpey
            // and truncated to int. For example, base 12 with rjpey 1.25 gives 15.
            _legendBox.m_iLegendBoxCheckBoxSize = 
                (int)(_legendBox.m_iLegendBoxCheckBoxSizeBase * rjpey);
            if (_legendBox != null)
            {
                // Scroll bars are set up before layout. Their Value is read further down as the
                // horizontal and vertical scroll offsets of the cells.
                _legendBox.initScrollBars(m_viewPolar);
            }
            // A fixed 5 pixel slider width, passed to the layout and to every title and item
            // painter below.
            int iSlider = 5; // pixels
            // Ungrouped list of round items. It is used for the test of whether any entries exist
            // and as the source of the default categorization.
            List<RoundItemBase> _roundRibbonItems = m_viewPolar.getRoundItemsList();

            // Layout runs before the item lists are built. The row and column counts, cell sizes
            // and fit flags read later are all taken from a_gp. The final false is passed as is.
            arrangeLegendBoxPolar(
                _legendBox,
                a_gp.m_rectRuler,
                a_gp.m_rectLegendBoxArea,
                a_gp.m_legendBoxRoundCols,
                a_gp.m_legendBoxRoundRows,
                iSlider,
                false
            );

            //legend box items exist
            if (_roundRibbonItems.Count > 0 ||
                (m_viewPolar.m_listSectors != null && m_viewPolar.m_listSectors.Count > 0))
            {
                // Nothing is collected or painted when there are no round items and no sectors,
                // but the clip is still cleared at the end. _items holds the text of every cell,
                // with group headers marked by a third constructor argument of true.
                // _itemsInitiators holds only the objects behind non-header entries, so the two
                // lists differ in length by the number of headers. Example: area header, area A,
                // lines header, line L gives four texts and two initiators, A and L.
                List<LegendBoxItem> _items = new List<LegendBoxItem>();
                List<object> _itemsInitiators = new List<object>();

                // Groups entries by series kind in a fixed order: areas, point-line series,
                // sectors, intensity grids. Each header is added only when the graphics package
                // flags that kind as existing. Each entry is added only when its
                // m_bShowInLegendBox is set, and its object is pushed to the initiator list at the
                // same time.
                if (_legendBox.m_enumCategorization
                    == PolarLegendBoxCategorization.SeriesType)
                {
                    //Area series section
                    if (a_gp.m_bAreaSeriesExist)
                    {
                        _items.Add(
                            new LegendBoxItem(
                                _legendBox.m_strLegendBoxAreasHeader,
                                RectangleRD.Empty,
                                true
                            )
                        );
                    }
                    //add Area series
                    foreach (var _areaSeries in m_viewPolar.m_listAreaSeriesPolar)
                    {
                        if (_areaSeries.m_bShowInLegendBox)
                        {
                            _items.Add(
                                new LegendBoxItem(
                                    _areaSeries.m_title.m_strTitleText,
                                    RectangleRD.Empty,
                                    false
                                )
                            );
                            _itemsInitiators.Add(_areaSeries);
                        }
                    }

                    //Point-Line series section
                    if (a_gp.m_bLineSeriesExist)
                    {
                        _items.Add(
                            new LegendBoxItem(
                                _legendBox.m_strLegendBoxLinesHeader,
                                RectangleRD.Empty,
                                true
                            )
                        );
                    }
                    //add point-line series
                    foreach (var _polarLinesSeries in m_viewPolar.m_listPolarLineSeries)
                    {
                        if (_polarLinesSeries.m_bShowInLegendBox)
                        {
                            _items.Add(
                                new LegendBoxItem(
                                    _polarLinesSeries.m_title.m_strTitleText,
                                    RectangleRD.Empty,
                                    false
                                )
                            );
                            _itemsInitiators.Add(_polarLinesSeries);
                        }
                    }

                    //Sectors section
                    if (a_gp.m_bSectorExist)
                    {
                        _items.Add(
                            new LegendBoxItem(
                                _legendBox.m_strLegendBoxSectorsHeader,
                                RectangleRD.Empty,
                                true
                            )
                        );
                    }
                    // m_listSectors may be null. The ?? falls back to an empty sequence, so the
                    // loop then does nothing.
                    IList<Sector> sectors = m_viewPolar.m_listSectors;
                    foreach (Sector sector in sectors ?? Enumerable.Empty<Sector>())
                    {
                        if (sector.m_bShowInLegendBox)
                        {
                            _items.Add(
                                new LegendBoxItem(
                                    sector.m_title.m_strTitleText,
                                    RectangleRD.Empty,
                                    false
                                )
                            );
                            _itemsInitiators.Add(sector);
                        }
                    }

                    //Intensity Grid series section
                    if (a_gp.m_bIntensityGridExist)
                    {
                        _items.Add(
                            new LegendBoxItem(
                                _legendBox.m_strLegendIntensityGridHeader,
                                RectangleRD.Empty,
                                true
                            )
                        );
                    }
                    //add intensity grid series
                    if (m_viewPolar.m_listIntensityGridSeries != null)
                    {
                        // The intensity grid list is checked for null explicitly before it is
                        // enumerated.
                        foreach (var _intensityGridSeries in m_viewPolar.m_listIntensityGridSeries)
                        {
                            if (_intensityGridSeries.m_bShowInLegendBox)
                            {
                                _items.Add(
                                    new LegendBoxItem(
                                        _intensityGridSeries.m_title.m_strTitleText,
                                        RectangleRD.Empty,
                                        false
                                    )
                                );
                                _itemsInitiators.Add(_intensityGridSeries);
                            }
                        }
                    }
                }
                else if (_legendBox.m_enumCategorization
                    == PolarLegendBoxCategorization.Axes)
                {
                    // Axes categorization adds one header per polar axis, even when that axis has
                    // no listed entries. The header is followed by the axis's round items that are
                    // shown in the legend, and then by its sectors.
                    foreach (var _axis in m_viewPolar.m_listAxesPolar)
                    {
                        _items.Add
                        (
                            new LegendBoxItem(
                                _axis.m_title.m_strTitleText,
                                RectangleRD.Empty,
                                true
                            )
                        );
                        foreach (var _series in m_viewPolar.getRoundItemsList(_axis))
                        {
                            if (_series.m_bShowInLegendBox)
                            {
                                _items.Add(
                                    new LegendBoxItem(
                                        _series.m_title.m_strTitleText,
                                        RectangleRD.Empty,
                                        false
                                    )
                                );
                                _itemsInitiators.Add(_series);
                            }
                        }
                        //add sectors per axis
                        if (m_viewPolar.m_listSectors != null)
                        {
                            // Sectors are matched here by their radial axis only;
                            // m_bShowInLegendBox is not consulted for them in this mode.
                            IList<Sector> sectors = m_viewPolar.m_listSectors;
                            foreach (Sector sector in sectors ?? Enumerable.Empty<Sector>())
                            {
                                if (sector.m_axisRadial == _axis)
                                {
                                    _items.Add(
                                        new LegendBoxItem(
                                            sector.m_title.m_strTitleText,
                                            RectangleRD.Empty,
                                            false
                                        )
                                    );
                                    _itemsInitiators.Add(sector);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Any other categorization gives a flat list with no headers: every round item
                    // shown in the legend, followed by every shown sector.
                    foreach (RoundItemBase _item in _roundRibbonItems)
                    {
                        if (_item.m_bShowInLegendBox)
                        {
                            _items.Add(
                                new LegendBoxItem(
                                    _item.m_title.m_strTitleText,
                                    RectangleRD.Empty,
                                    false
                                )
                            );
                            _itemsInitiators.Add(_item);
                        }
                    }
                    IList<Sector> sectors = m_viewPolar.m_listSectors;
                    foreach (Sector sector in sectors ?? Enumerable.Empty<Sector>())
                    {
                        if (sector.m_bShowInLegendBox)
                        {
                            _items.Add(
                                new LegendBoxItem(
                                    sector.m_title.m_strTitleText,
                                    RectangleRD.Empty,
                                    false
                                )
                            );
                            _itemsInitiators.Add(sector);
                        }
                    }
                }

                // iRealItemsIndex walks _items and advances once per cell. iItemIndex walks
                // _itemsInitiators and advances only when the cell's flag is set. For [header, A,
                // header, L], if the title painter reports false for headers, the cells read
                // initiators none, 0, none, 1.
                int iItemIndex = 0; //Needed when paintin real items
                int iRealItemsIndex = 0; //Needed when paintin real items

                // Horizontal layouts fill cells row by row, with rows outer and columns inner.
                // With 3 columns, the fourth entry lands in row 1, column 0.
                if ((_legendBox.m_layout == LegendBoxLayout.Horizontal) ||
                        (_legendBox.m_layout == LegendBoxLayout.HorizontalRowSpan))
                {
                    // Scroll offsets are zero when the matching scroll bar does not exist. The
                    // double Value is truncated to int.
                    int horValue = (_legendBox.m_horizontalScrollBar != null) ? (int)_legendBox.m_horizontalScrollBar.Value : 0;
                    int verValue = (_legendBox.m_verticalScrollBar != null) ? (int)_legendBox.m_verticalScrollBar.Value : 0;
                    // Render objects are collected here and drawn together after the grid walk,
                    // not one at a time.
                    List<ObjectToRender> _items2Draw = new List<ObjectToRender>();

                    for (int i2 = 0; i2 < a_gp.m_iLegendBoxRows; i2++)
                    {
                        for (int i1 = 0; i1 < a_gp.m_iLegendBoxCols; i1++)
                        {
                            // This only leaves the column loop once every entry is placed. The
                            // outer row loop keeps running, but each later inner loop exits at
                            // once.
                            if (iRealItemsIndex >= _items.Count) break;

                            //Needed when painting actual items
                            bool bRedIstributeItem = false;

                            //if group title
                            if (_items[iRealItemsIndex].m_bIsTitle)
                            {
                                // Headers are painted by the title painter, which also decides
                                // through its out flag whether the initiator index moves.
                                paintLegendBoxTitle(
                                    _legendBox,
                                    a_gp.m_rectRuler,
                                    a_gp.m_rectLegendBoxArea,
                                    i1,
                                    i2,
                                    a_gp.m_iLegendBoxCellWidth,
                                    a_gp.m_iLegendBoxCellHeigth,
                                    horValue,
                                    verValue,
                                    iSlider,
                                    a_gp.m_uiLegendBoxItemWidth,
                                    _legendBox.m_iLegendBoxTitleIndent,
                                    _items,
                                    iRealItemsIndex,
                                    out bRedIstributeItem,
                                    _items2Draw
                                );
                            }
                            //otherwise regular item
                            else
                            {
                                // A real entry always consumes one initiator.
                                bRedIstributeItem = true;
                                // Text color defaults to the legend box style color. It is
                                // replaced by the item's title color when m_bUseSeriesTitlesColors
                                // is on. An initiator that is neither a RoundItemBase nor a Sector
                                // keeps the default.
                                ColorRD _crTextColor = _legendBox.m_colorStyleRule;
                                object _seriesOrSectorOrSec = _itemsInitiators[iItemIndex];

                                if (_legendBox.m_bUseSeriesTitlesColors)
                                {
                                    if (_seriesOrSectorOrSec is RoundItemBase)
                                        _crTextColor
                                            = (_seriesOrSectorOrSec as RoundItemBase).m_title.m_color;
                                    else if (_seriesOrSectorOrSec is Sector)
                                        _crTextColor
                                            = (_seriesOrSectorOrSec as Sector).m_title.m_color;
                                }

                                Boolean bUsePalette = false;

                                // The palette badge is used for a point-line series whose color
                                // style is not SingleColor, or for an intensity grid series. In
                                // both cases a palette with at least one step must exist. Area
                                // series and sectors always take the plain path.
                                PointLineSeriesPolar PLS = _seriesOrSectorOrSec as PointLineSeriesPolar;
                                if (PLS != null)
                                {
                                    bUsePalette = (PLS.m_ColorStyle != PointLineColorStyle.SingleColor &&
                                        PLS.m_palette != null && 0 < PLS.m_palette.m_listSteps.Count);
                                }
                                else
                                {
                                    bUsePalette = (_seriesOrSectorOrSec is IntensityGridSeriesPolar &&
                                        (_seriesOrSectorOrSec as RoundItemBase).m_palette != null &&
                                        0 < (_seriesOrSectorOrSec as RoundItemBase).m_palette.m_listSteps.Count);
                                }

                                int _iColorRectX, _iColorRectY, _iColorRectWidth, _iColorRectHeight;
                                int _iTextX, _iTextY;
                                int _iDrawCriteriumX, _iDrawCriteriumY;
                                // Computes the cell geometry from row, column, cell size and
                                // scroll offsets. The results come back through the out values:
                                // draw criterium point, color rectangle and text position.
                                paintLegendBoxItem(
                                    _legendBox,
                                    a_gp.m_rectRuler,
                                    a_gp.m_rectLegendBoxArea,
                                    iSlider,
                                    horValue,
                                    verValue,
                                    i2,
                                    i1,
                                    a_gp.m_iLegendBoxCellHeigth,
                                    a_gp.m_iLegendBoxCellWidth,
                                    a_gp.m_iLegendBoxColorRectSize,
                                    a_gp.m_bLegendBoxFitsHorizontally,
                                    false,
                                    out _iDrawCriteriumX,
                                    out _iDrawCriteriumY,
                                    out _iColorRectX,
                                    out _iColorRectY,
                                    out _iColorRectWidth,
                                    out _iColorRectHeight,
                                    out _iTextX,
                                    out _iTextY,
                                    ref a_gp.m_uiLRectAddOns
                                );
                                if (bUsePalette)
                                {
                                    // Palette path: builds a badge from the series palette with
                                    // PalettedByValue fill, a transparent base color and the
                                    // series units text. Its render objects go into _items2Draw.
                                    // The a_gp add-on counters are passed by ref and may be
                                    // updated; the literal 4 is passed unchanged.
                                    paintLegendBoxItemWithPaletteColoring(
                                        _iTextX,
                                        _iTextY,
                                        _iColorRectX,
                                        _iColorRectY,
                                        _seriesOrSectorOrSec as RoundItemBase,
                                        a_gp.m_bLegendBoxBackgroundGrdOn,
                                        (_seriesOrSectorOrSec as RoundItemBase).m_bVisible,
                                        (_seriesOrSectorOrSec as RoundItemBase).m_bShowInLegendBox,
                                        0,
                                        ColorRD.Transparent,
                                        SurfaceFillStyle.PalettedByValue,
                                        (_seriesOrSectorOrSec as RoundItemBase).m_title,
                                        (_seriesOrSectorOrSec as RoundItemBase).m_palette,
                                        (_seriesOrSectorOrSec as RoundItemBase).m_strUnitsText,
                                        4,
                                        a_gp.m_bItemTextCheckBoxOn,
                                        ref a_gp.m_uiLRectAddOns,
                                        ref a_gp.m_uiDAddOns,
                                        ref a_gp.m_uiUpAddOns,
                                        _items,
                                        _items2Draw,
                                        _legendBox
                                    );
                                }
                                else
                                {
                                    // Plain path: the color rectangle, the optional checkbox and
                                    // the text in the chosen color are appended to _items2Draw by
                                    // ref.
                                    paintLegendBoxItemNoneOrSurfaceMode(
                                        m_viewPolar.m_legendBox,
                                        _itemsInitiators[iItemIndex],
                                        _items[iRealItemsIndex].m_strText,
                                        _crTextColor,
                                        a_gp.m_bLegendBoxBackgroundGrdOn,
                                        _iColorRectX,
                                        _iColorRectY,
                                        _legendBox.m_iLegendBoxCheckBoxSize,
                                        _iColorRectWidth,
                                        _iColorRectHeight,
                                        _legendBox.m_iLegendBoxRECTShadowOffsetX,
                                        _legendBox.m_iLegendBoxRECTShadowOffsetY,
                                        _iDrawCriteriumX,
                                        _iDrawCriteriumY,
                                        _legendBox.m_bShowCheckboxes,
                                        ref _items2Draw
                                    );
                                }
                            }
                            // Every cell advances iRealItemsIndex. Headers advance iItemIndex only
                            // when the title painter set the flag.
                            if (bRedIstributeItem)
                                ++iItemIndex;
                            ++iRealItemsIndex;
                        }
                    }
                    //Draw the legendbox border
                    RectangleRD _rectangle
                        = getLegendBoxPosAndDimRD(_legendBox, false);

                    // Everything gathered is drawn clipped to the legend box rectangle, so cells
                    // shifted by scrolling are cut at its edge. A box of zero width or height
                    // draws nothing. The previous clip is saved and restored around the draw.
                    if (_rectangle.Height > 0 && _rectangle.Width > 0)
                    {
                        RectangleRD _rdClippBef = m_rd.GetClipRect();
                        m_rd.SetClipRect(_rectangle);
                        m_rd.DrawItems(_items2Draw, false);
                        m_rd.SetClipRect(_rdClippBef);
                    }
                }
                else if ((_legendBox.m_layout == LegendBoxLayout.Vertical) ||
                    (_legendBox.m_layout == LegendBoxLayout.VerticalColumnSpan))
                {
                    // Vertical layouts fill column by column, with columns outer and rows inner.
                    // With 4 rows, the fifth entry goes to column 1, row 0. Apart from that order
                    // and the painters called, this branch mirrors the horizontal one.
                    int horValue = (_legendBox.m_horizontalScrollBar != null)
                        ? (int)_legendBox.m_horizontalScrollBar.Value : 0;
                    int verValue = (_legendBox.m_verticalScrollBar != null)
                        ? (int)_legendBox.m_verticalScrollBar.Value : 0;
                    List<ObjectToRender> _items2Draw = new List<ObjectToRender>();

                    for (int i1 = 0; i1 < a_gp.m_iLegendBoxCols; i1++)
                    {
                        for (int i2 = 0; i2 < a_gp.m_iLegendBoxRows; i2++)
                        {
                            //optimalize painting when there are items enough painted
                            if (iRealItemsIndex >= _items.Count) break;

                            //Needed when painting actual items
                            Boolean bRedIstributeItem = false;

                            //if group title
                            if (_items[iRealItemsIndex].m_bIsTitle)
                            {
                                paintLegendBoxTitle(
                                    _legendBox,
                                    a_gp.m_rectRuler,
                                    a_gp.m_rectLegendBoxArea,
                                    i1,
                                    i2,
                                    a_gp.m_iLegendBoxCellWidth,
                                    a_gp.m_iLegendBoxCellHeigth,
                                    horValue,
                                    verValue,
                                    iSlider,
                                    a_gp.m_uiLegendBoxItemWidth,
                                    _legendBox.m_iLegendBoxTitleIndent,
                                    _items,
                                    iRealItemsIndex,
                                    out bRedIstributeItem,
                                    _items2Draw
                                );
                            }
                            else
                            {
                                bRedIstributeItem = true;
                                ColorRD _crTextColor = _legendBox.m_colorStyleRule;
                                object _seriesOrSectorOrSec = _itemsInitiators[iItemIndex];

                                if (_legendBox.m_bUseSeriesTitlesColors)
                                {
                                    if (_seriesOrSectorOrSec is RoundItemBase)
                                        _crTextColor
                                            = (_seriesOrSectorOrSec as RoundItemBase).m_title.m_color;
                                    else if (_seriesOrSectorOrSec is Sector)
                                        _crTextColor
                                            = (_seriesOrSectorOrSec as Sector).m_title.m_color;
                                }

                                Boolean bUsePalette = false;

                                PointLineSeriesPolar PLS = _seriesOrSectorOrSec as PointLineSeriesPolar;
                                if (PLS != null)
                                {
                                    bUsePalette = (PLS.m_ColorStyle != PointLineColorStyle.SingleColor &&
                                        PLS.m_palette != null && 0 < PLS.m_palette.m_listSteps.Count);
                                }
                                else
                                {
                                    bUsePalette = (_seriesOrSectorOrSec is IntensityGridSeriesPolar &&
                                        (_seriesOrSectorOrSec as RoundItemBase).m_palette != null &&
                                        0 < (_seriesOrSectorOrSec as RoundItemBase).m_palette.m_listSteps.Count);
                                }


                                int _iColorRectX, _iColorRectY, _iColorRectWidth, _iColorRectHeight;
                                int _iTextX, _iTextY;
                                int _iDrawCriteriumX, _iDrawCriteriumY;
                                // The vertical geometry routine receives both the horizontal and
                                // the vertical fit flags from a_gp.
                                paintLegendBoxItemVertical(
                                    _legendBox,
                                    a_gp.m_rectRuler,
                                    a_gp.m_rectLegendBoxArea,
                                    iSlider,
                                    horValue,
                                    verValue,
                                    i2,
                                    i1,
                                    a_gp.m_iLegendBoxCellHeigth,
                                    a_gp.m_iLegendBoxCellWidth,
                                    a_gp.m_iLegendBoxColorRectSize,
                                    a_gp.m_bLegendBoxFitsHorizontally,
                                    a_gp.m_bLegendBoxFitsVertically,
                                    out _iDrawCriteriumX,
                                    out _iDrawCriteriumY,
                                    out _iColorRectX,
                                    out _iColorRectY,
                                    out _iColorRectWidth,
                                    out _iColorRectHeight,
                                    out _iTextX,
                                    out _iTextY,
                                    ref a_gp.m_uiLRectAddOns
                                );
                                //this part of code is called, when there is set Coloring style to show some legendbox item badge
                                if (bUsePalette)
                                {
                                    // Vertical palette variant. Besides the same palette, title
                                    // and units arguments, it also receives the legend item text
                                    // flag and a literal false.
                                    paintLegendBoxItemWithPaletteColoringVertical(
                                        _iTextX,
                                        _iTextY,
                                        _seriesOrSectorOrSec as RoundItemBase,
                                        a_gp.m_bLegendBoxBackgroundGrdOn,
                                        a_gp.m_bLegendBoxItemTextOn,
                                        false,
                                        _iColorRectX,
                                        _iColorRectY,
                                        (_seriesOrSectorOrSec as RoundItemBase).m_bVisible,
                                        (_seriesOrSectorOrSec as RoundItemBase).m_bShowInLegendBox,
                                        0,
                                        ColorRD.Transparent,
                                        SurfaceFillStyle.PalettedByValue,
                                        (_seriesOrSectorOrSec as RoundItemBase).m_title,
                                        (_seriesOrSectorOrSec as RoundItemBase).m_palette,
                                        (_seriesOrSectorOrSec as RoundItemBase).m_strUnitsText,
                                        4,
                                        a_gp.m_bItemTextCheckBoxOn,
                                        ref a_gp.m_uiLRectAddOns,
                                        ref a_gp.m_uiDAddOns,
                                        ref a_gp.m_uiUpAddOns,
                                        _items,
                                        _items2Draw,
                                        _legendBox
                                    );
                                }
                                else
                                {
                                    paintLegendBoxItemNoneOrSurfaceMode(
                                        m_viewPolar.m_legendBox,
                                        _itemsInitiators[iItemIndex],
                                        _items[iRealItemsIndex].m_strText,
                                        _crTextColor,
                                        a_gp.m_bLegendBoxBackgroundGrdOn,
                                        _iColorRectX,
                                        _iColorRectY,
                                        _legendBox.m_iLegendBoxCheckBoxSize,
                                        _iColorRectWidth,
                                        _iColorRectHeight,
                                        _legendBox.m_iLegendBoxRECTShadowOffsetX,
                                        _legendBox.m_iLegendBoxRECTShadowOffsetY,
                                        _iDrawCriteriumX,
                                        _iDrawCriteriumY,
                                        _legendBox.m_bShowCheckboxes,
                                        ref _items2Draw
                                    );
                                }
                            }
                            // Index bookkeeping is identical to the horizontal branch, so both
                            // layouts read _items and _itemsInitiators in the same way.
                            if (bRedIstributeItem)
                                ++iItemIndex;
                            ++iRealItemsIndex;
                        }
                    }
                    //Draw the legendbox border
                    RectangleRD _rectangle
                        = getLegendBoxPosAndDimRD(_legendBox, false);
                    if (_rectangle.Height > 0 && _rectangle.Width > 0)
                    {
                        RectangleRD _rdClippBef = m_rd.GetClipRect();
                        m_rd.SetClipRect(_rectangle);
                        m_rd.DrawItems(_items2Draw, false);
                        m_rd.SetClipRect(_rdClippBef);
                    }
                }
            }
            // Resets the clip rectangle to RectangleRD.Empty after the legend, whichever branch
            // ran, including when no entries existed.
            m_rd.SetClipRect(RectangleRD.Empty);
        }

        /// <summary>
        /// Draws zoom feedback for a round view, but only while its mouse interaction mode is
        /// Zooming. The zoom-in and zoom-out rectangles are handled independently, and each is
        /// skipped while it equals RectangleRD.Empty.
        /// </summary>
        private void paintZoomRectanglesRound(
            ViewRoundBase a_viewRound)
        {
            if (a_viewRound.m_mouseInteraction != MouseInteractionMode.Zooming)
            {
                return;
            }

            ZoomPanOptionsRound _zoomPanOptions = a_viewRound.getZoomPanOptions();

            //zoom-in rectangle
            if (a_viewRound.m_rectZoom != RectangleRD.Empty)
            {
                // The fill is optional and skipped for style None. The outline object
                // m_zoomRectOutline is drawn whenever the rectangle is set.
                if (_zoomPanOptions.m_zoomRectFill.m_enumStyle != SurfaceFillStyle.None)
                {
                    paintSurface(a_viewRound.m_rectZoom,
                    _zoomPanOptions.m_zoomRectFill,
                    false,
                    RectangleRD.Empty);
                }
                m_rd.DrawItem(a_viewRound.m_zoomRectOutline);
            }

            //zoom-out rectangle
            if (_zoomPanOptions.m_rightToLeftZoomAction != RightToLeftZoomActionRound.None &&
                a_viewRound.m_rectZoomOut != RectangleRD.Empty)
            {
                // The zoom-out rectangle appears only when a right-to-left zoom action is
                // configured. It reuses the same outline object as the zoom-in rectangle, and the
                // zoom-out marker is drawn after it.
                if (_zoomPanOptions.m_zoomOutRectFill.m_enumStyle != SurfaceFillStyle.None)
                {
                    paintSurface(a_viewRound.m_rectZoomOut,
                    _zoomPanOptions.m_zoomOutRectFill,
                    false,
                    RectangleRD.Empty);
                }
                m_rd.DrawItem(a_viewRound.m_zoomRectOutline);
                m_rd.DrawItem(a_viewRound.m_zoomOutMarker);
            }
        }

        /// <summary>
        /// Paints the round view's graph fill as a square centered on the view center with side
        /// m_iLongestDistance, clipped to a circle in some cases. Returns at once if there is no
        /// fill or its style is None.
        /// </summary>
        private void paintFillGraph(
            ViewRoundBase a_viewRound)
        {
            //check the input parameters
            if (a_viewRound.m_fillGraph == null ||
                a_viewRound.m_fillGraph.m_enumStyle == SurfaceFillStyle.None)
            {
                return;
            }

            //set up the parameters
            PointFloat _rectCenter = a_viewRound.m_rectCenter;
            // The round graph's radius is half this distance. Example: center (300, 200) with
            // distance 400 gives the square from (100, 0) with side 400, and a radius of 200.
            float _iLongestDistance = a_viewRound.m_iLongestDistance;

            // bMustBeCircle is the negation of MathRoutines.PointOrthogonalOn2DPolyline. That call
            // tests the center against the closed rectangle from the origin to (rbixd, rbixc),
            // with the radius as the distance argument.
            Boolean bMustBeCircle
                = !MathRoutines.PointOrthogonalOn2DPolyline(
                    new PointFloat[]
                    {
                        new PointFloat(0, 0),
                        new PointFloat((float)rbixd, 0),
                        new PointFloat((float)rbixd, (float)rbixc),
                        new PointFloat(0, (float)rbixc)
                    },
                    _rectCenter,
                    _iLongestDistance / 2);
            if (bMustBeCircle)
            {
                // Clips to a full 0 to 2π sector of that radius, so the square fill below shows as
                // a disc.
                clipRoundView(
                    new PointFloat(_rectCenter.X, _rectCenter.Y),
                    _iLongestDistance / 2,
                    0.0,
                    2.0 * Math.PI);
            }
            RectangleRD _rectBack = new RectangleRD
            (
                _rectCenter.X - _iLongestDistance / 2,
                _rectCenter.Y - _iLongestDistance / 2,
                _iLongestDistance,
                _iLongestDistance
            );
            // The square is the painted rectangle, and the view's background area is passed as the
            // last argument.
            paintSurface(_rectBack,
            a_viewRound.m_fillGraph,
            false,
            a_viewRound.m_rectBackgroundArea);
            // Clipping is removed only on the path that set it.
            if (bMustBeCircle)
            {
                m_rd.RemoveClipping();
            }
        }

        /// <summary>
        /// Builds the text object for a round axis title and appends it, preceded by its shadow
        /// items, to a_items; the same object is also returned. The position starts at the view
        /// center, is shifted by vertical alignment and radial offset, and is then rotated to the
        /// axis angle.
        /// </summary>
        private ObjectToRender prepareAxisTitleText(
            ViewRoundBase a_view,
            AxisRoundBase a_axis,
            RoundAxisTitle a_titleRound,
            PointFloat a_rectCenterLocal,
            double a_dLongestDistance,
            double a_dAngleRad,
            double a_dInnerRadius,
            ref List<ObjectToRender> a_items)
        {
            // Text is centered both ways, so the computed location is the middle of the text.
            RenderTextAlignment _enumAxisTextVertAlign = RenderTextAlignment.Center;
            RenderTextAlignment _enumAxisTextAlign = RenderTextAlignment.Center;

            // _iTitleOffsetY stays 0, so vertical alignment shifts the title by
            // m_iDistanceFromAxis alone. Center alignment leaves it on the center line.
            int _iTitleOffsetY = 0;

            int _iRadialOffsetPixels = 0;

            float _fAxisTitleX = a_rectCenterLocal.X;
            float _fAxisTitleY = a_rectCenterLocal.Y;
            switch (a_titleRound.m_enumVertAlign)
            {
                case AlignmentVertical.Top:
                    // Screen y grows downward, so Top subtracts and Bottom adds.
                    _fAxisTitleY -= _iTitleOffsetY + a_titleRound.m_iDistanceFromAxis;
                    break;
                case AlignmentVertical.Bottom:
                    _fAxisTitleY += _iTitleOffsetY + a_titleRound.m_iDistanceFromAxis;
                    break;
            }

            // a_dInnerRadius is read as a percentage of the radius, which is half of
            // a_dLongestDistance. Example: distance 400 and inner radius 25 give 25 * 400 / 200 =
            // 50 pixels. The ceiling is then 200 - 50 = 150, so a 20 percent radial offset plus 4
            // pixels yields 20 * 150 / 100 + 4 = 34.
            int _iAxisTitlePolarRadiusPix = (int)(a_dInnerRadius
                                              * a_dLongestDistance / 200.0);
            int _iMaxPolarCeiling = (int)(a_dLongestDistance / 2.0
                                      - _iAxisTitlePolarRadiusPix);
            // This is integer arithmetic, so percentage times ceiling is truncated when divided by
            // 100, before the pixel offset is added.
            _iRadialOffsetPixels = a_titleRound.m_iRadialOffsetPercentage
                                   * _iMaxPolarCeiling / 100 + a_titleRound.m_iRadialOffsetPixels;
            // The title is first placed on the horizontal ray to the right of the center, at the
            // inner radius plus the radial offset. It is then rotated about the center.
            _fAxisTitleX += _iAxisTitlePolarRadiusPix + _iRadialOffsetPixels;

            double _dAngleRad = a_dAngleRad;

            PointFloat _pointFloat = new PointFloat(_fAxisTitleX, _fAxisTitleY);
            // The point is rotated using the angle in radians. Only afterwards is the angle
            // converted to degrees for the text itself.
            AxisRoundBase.rotatePointFloat(a_rectCenterLocal, ref _pointFloat, _dAngleRad);
            _dAngleRad = MathRoutines.RadiansAsDegrees(_dAngleRad);
            // The title's own angle m_dAngle is subtracted on a reversed axis and added otherwise.
            if (a_axis.m_bReversed)
            {
                _dAngleRad -= a_titleRound.m_dAngle;
            }
            else
            {
                _dAngleRad += a_titleRound.m_dAngle;
            }
            // Adding 1800 before % 360 keeps the result non-negative for any angle above -1800.
            // For example, -30 becomes 1770 % 360 = 330.
            _dAngleRad = (_dAngleRad + 1800) % 360;
            // Angles strictly between 90 and 270 are turned by 180 degrees, so the text is not
            // drawn upside down. For example, 120 becomes 300, while 90 and 270 themselves are
            // left as they are.
            if (_dAngleRad > 90 && _dAngleRad < 270)
            {
                _dAngleRad = (_dAngleRad + 180) % 360;
            }
            // The rotated position is truncated to whole pixels.
            _fAxisTitleX = (int)_pointFloat.X;
            _fAxisTitleY = (int)_pointFloat.Y;
            PointFloat _locationPoint
                = new PointFloat(_fAxisTitleX, _fAxisTitleY);
            // A custom location replaces the computed point entirely, but the text angle remains
            // the computed one.
            if (a_titleRound.m_bUseCustomLocation)
            {
                _locationPoint = a_axis.getCustomLocation(a_titleRound);
            }
            // a_titleRound.m_rd is passed by ref, so the constructor can replace the title's own
            // reference.
            ObjectToRender _title = new ObjectToRender(
                a_titleRound,
                a_titleRound,
                a_titleRound.m_strTitleText,
                _locationPoint,
                a_titleRound.m_mySize,
                a_titleRound.m_color,
                _enumAxisTextAlign,
                _enumAxisTextVertAlign,
                _dAngleRad,
                ref a_titleRound.m_rd);

            // When a_view.m_rtgh.m_currentAxis refers to this title and m_mouseHighlight is not
            // None, the text color is replaced by the result of brightenColor.
            if (a_view.m_rtgh.m_currentAxis == a_titleRound &&
                a_titleRound.m_mouseHighlight != MouseHighlight.None)

            {
                _title.m_color = brightenColor(a_titleRound);
            }
            // Shadow items are added to the list ahead of the title so they precede it. The
            // returned object is the same one already added to a_items.
            a_items.AddRange(a_titleRound.m_shadow.getItems(_title));
            a_items.Add(_title);
            return _title;
        }
    }
}
