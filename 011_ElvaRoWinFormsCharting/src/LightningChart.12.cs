/*
 * Draws and sizes the legend box of the chart's 3D view. DrawLegendBox3D turns the 3D series into
 * an ordered list of legend items and places each one on a column/row grid through position
 * helpers. It lets DrawSeriesLegendBoxRow3D or the surface row drawers draw icons and checkboxes
 * at once while they queue text rows, then draws the queued rows in one call inside the contents
 * rectangle. MeasureLegendBox3DItem and MeasurePaletteLabels are called per series and mostly
 * raise running maxima passed by reference, so callers seed those values before the first call.
 * CreateLegendScaleFill builds the fill of one palette scale segment, and the drawing code sets
 * and restores the renderer viewport around each piece while caching icon metafiles and screen
 * rectangles on the series objects.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ElvaRo.DataAnalysis;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.Interaction;
using ElvaRo.WinForms.Charting.Plots;
using ElvaRo.WinForms.Charting.Series;
using ElvaRo.WinForms.Charting.PageSetup;
using ElvaRo.WinForms.Charting.Series3D;
using ElvaRo.WinForms.Charting.Views.View3D;
using ElvaRo.WinForms.Charting.Cursors;
using ElvaRo.WinForms.Charting.Instruments;
using System.Drawing;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;

using System.Drawing.Drawing2D;
using System.Drawing.Imaging;


using PointMouse = System.Drawing.Point;
using RectMouse = System.Drawing.Rectangle;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : global::System.Windows.Forms.UserControl, IChartNode, IChartNodeInt, System.IDisposable
    {
		/// <summary>
		/// This method draws the LegendBox3D and its contents calling others internal functions.
		/// </summary>
		private void DrawLegendBox3D(LegendBox3DLayout layout)
		{
			// Nothing is drawn without a renderer or a visible 3D legend box; the early return
			// comes before any renderer state is changed, so nothing needs restoring.
			if(m_rd == null || m_view3D.m_legendBox3D == null || !m_view3D.m_legendBox3D.m_bVisible)
				return;
			
			// The legend pass runs with the renderer transformation disabled and re-enables it as
			// the very last step, so any new return added after this point must restore it as
			// well.
			m_rd.TransformationEnable(false);
			// With flat shading on, the shade mode is switched to Gouraud for the legend and set
			// back to Flat near the end; the two switches must stay paired.
			if(m_view3D.m_bUseFlatShading)
				m_rd.TransformationSetMaterial<ShadeModeRD>(TransformationParameterMaterial.ShadeMode, RenderingTypeConverter.ToShadeModeRD(ShadeMode.Gouraud));

			List<SurfaceSeries3DBase>surfaceSerieslist = m_view3D.GetAll3DSurfaceSeries();
			List<SeriesBase3D>serieslist = m_view3D.GetAll3DSeries();
			LegendBox3D legendBox3D = m_view3D.m_legendBox3D;

			if(legendBox3D != null) 
				legendBox3D.PrepareItems(m_view3D);

			// hasSurfaces only feeds the column-first position calculation; the row-first branch
			// passes layout.ShowScales instead.
			bool hasSurfaces = surfaceSerieslist.Count > 0;
			// An empty series list skips layout and drawing but still falls through to the
			// shading, viewport and transformation restore below.
			if(serieslist.Count > 0)
			{
				// The legend rectangle is resized from the precomputed layout maxima before any
				// row is placed.
				AdjustLegendBoxRectangleSize(legendBox3D, layout.MaxItemWidth, layout.MaxItemHeight, layout.ContentWidth, layout.ContentHeight, layout.ItemSpacing, false);

				// Two parallel cursors: index walks legendBoxItemList, which holds category
				// headers as well as series titles, while seriesIndex walks seriesBase3DList,
				// which holds only series. A regular item always advances both; for a header the
				// special-item drawer reports through consumesSeries whether seriesIndex moves.
				int seriesIndex = 0;
				List<LegendBoxItem3D>legendBoxItemList = new List<LegendBoxItem3D>();
				List<SeriesBase3D>seriesBase3DList = new List<SeriesBase3D>();

				// Grouped by series type, each category may get a header item (m_bSpecialItem
				// true) followed by its series that have m_bShowInLegendBox set, in the fixed
				// order point-line, bar, waterfall, surface grid, surface mesh. With one
				// point-line series A, one bar series B and both headers enabled, the items are
				// [point-line header, A, bar header, B] and the series list is [A, B].
				if(legendBox3D.m_enumCategorization == LegendBox3DCategorization.SeriesType)
				{
					if(layout.ShowPointLineCategory)
						legendBoxItemList.Add(new LegendBoxItem3D(legendBox3D.CustomPointLines, RectangleRD.Empty, true));

					if(m_view3D.m_listPointLineSeries3D != null && 0 < m_view3D.m_listPointLineSeries3D.Count)
					{
						if(m_view3D.m_listPointLineSeries3D != null)
						{
							foreach(PointLineSeries3D pointLineSeries3D in m_view3D.m_listPointLineSeries3D ?? Array.Empty<PointLineSeries3D>())
							{
								if(pointLineSeries3D.m_bShowInLegendBox)
								{
									legendBoxItemList.Add(new LegendBoxItem3D(pointLineSeries3D.m_title.m_strTitleText, RectangleRD.Empty, false));
									seriesBase3DList.Add(pointLineSeries3D);
								}
							}
						}
					}
					// Each header depends only on its layout flag, not on whether any series of
					// that kind exists.
					if(layout.ShowBarCategory)
							legendBoxItemList.Add(new LegendBoxItem3D(legendBox3D.CustomBars, RectangleRD.Empty, true));

						if(m_view3D.m_listBarSeries3D != null)
						{
							foreach(BarSeries3D barSeries3D in m_view3D.m_listBarSeries3D ?? Array.Empty<BarSeries3D>())
							{
								if(barSeries3D.m_bShowInLegendBox)
								{
									legendBoxItemList.Add(new LegendBoxItem3D(barSeries3D.m_title.m_strTitleText, RectangleRD.Empty, false));
									seriesBase3DList.Add(barSeries3D);
								}
							}
						}
						if(layout.ShowWaterfallCategory)
							legendBoxItemList.Add(new LegendBoxItem3D(legendBox3D.CustomWaterfall, RectangleRD.Empty, true));

						foreach(WaterfallSeries3D waterfallSeries3D in m_view3D.m_listWaterfallSeries3D)
						{
							if (waterfallSeries3D.m_bShowInLegendBox)
							{
								legendBoxItemList.Add(new LegendBoxItem3D(waterfallSeries3D.m_title.m_strTitleText, RectangleRD.Empty, false));
								seriesBase3DList.Add(waterfallSeries3D);
							}
						}
						if(layout.ShowSurfaceGridCategory)
							legendBoxItemList.Add(new LegendBoxItem3D(legendBox3D.CustomSurfaceGrid, RectangleRD.Empty, true)); // surfaceGridSeries3D
						
						foreach(SurfaceGridSeries3D surfaceGridSeries3D in m_view3D.m_listSurfaceGridSeries3D)
						{
							if (surfaceGridSeries3D.m_bShowInLegendBox)
							{
								legendBoxItemList.Add(new LegendBoxItem3D(surfaceGridSeries3D.m_title.m_strTitleText, RectangleRD.Empty, false));
								seriesBase3DList.Add(surfaceGridSeries3D);
							}
						}

						if(layout.ShowSurfaceMeshCategory)
							legendBoxItemList.Add(new LegendBoxItem3D(legendBox3D.CustomSurfaceMesh, RectangleRD.Empty, true));
						
						foreach(SurfaceMeshSeries3D surfaceMeshSeries3D in m_view3D.m_listSurfaceMeshSeries3D)
						{
							if (surfaceMeshSeries3D.m_bShowInLegendBox)
							{
								legendBoxItemList.Add(new LegendBoxItem3D(surfaceMeshSeries3D.m_title.m_strTitleText, RectangleRD.Empty, false));
								seriesBase3DList.Add(surfaceMeshSeries3D);
							}
						}
				}
				else
				{
					// Without type grouping, each series from GetAll3DSeries that is shown in the
					// legend gets one item in that list's order and no headers are added; its
					// title comes from whichever of the three series kinds matches.
					foreach(SeriesBase3D series in serieslist)
					{
						SeriesTitle3DBase title = null;
						if (series is SurfaceSeries3DBase)
							title = (series as SurfaceSeries3DBase).m_title;
						else if (series is BarSeries3D)
							title = (series as BarSeries3D).m_title;
						else if (series is PointLineSeries3D)
							title = (series as PointLineSeries3D).m_title;

						if(series.m_bShowInLegendBox)
						{
							legendBoxItemList.Add(new LegendBoxItem3D(title.m_strTitleText, RectangleRD.Empty, false));
							seriesBase3DList.Add(series);
						}
					}
				}	
				
				// Rows are not drawn here one by one: text rows are collected in this list and
				// painted together after the grid loop.
				List<PaintLegendBoxRowArgument> paintLegendBoxRowArgumentList = new List<PaintLegendBoxRowArgument>();
				int index = 0;
				// Vertical and HorizontalRowSpan fill the grid column by column (outer loop over
				// columns i, inner over rows j); the other layouts in the else branch fill row by
				// row with the loops swapped.
				if(legendBox3D.m_layout == LegendBoxLayout.Vertical || legendBox3D.m_layout == LegendBoxLayout.HorizontalRowSpan)
				{
					// Scroll positions offset every row; without a scroll bar the horizontal
					// offset is 0 and the vertical one -2, passed on as is.
					int horizontalScrollBarScrollPos = legendBox3D.m_horizontalScrollBar != null ? (int)legendBox3D.m_horizontalScrollBar.Value : 0;
					int verticalScrollBarScrollPos = legendBox3D.m_verticalScrollBar != null ? (int)legendBox3D.m_verticalScrollBar.Value : -2;

					for (int i = 0; i < layout.ColumnCount; i++)
					{
						for (int j = 0; j < layout.RowCount; j++)
						{
							// Stops once either list is used up. The break only leaves the inner
							// loop, but every later outer iteration breaks at once, so no further
							// rows are placed.
							if (index >= legendBoxItemList.Count || seriesIndex >= seriesBase3DList.Count)
								break;

							bool consumesSeries;
							if (legendBoxItemList[index].m_bSpecialItem)
							{
								DrawSpecialLegendBoxItem3D(legendBox3D, layout.MaxItemWidth, layout.MaxItemHeight, j, i, layout.OffsetY, layout.OffsetX, horizontalScrollBarScrollPos, verticalScrollBarScrollPos, layout.ItemSpacing, layout.CategoryTextStyle, legendBox3D.m_iCategoryBoxSize, legendBoxItemList, index, out consumesSeries, paintLegendBoxRowArgumentList);
							}
							else
							{
								consumesSeries = true;
								object s = seriesBase3DList[seriesIndex];
								ColorRD textColor = legendBox3D.m_colorTitleText;
								// In this branch the title color comes from GetTitleColor for any
								// 3D series; the row-first branch reads m_title.m_color of
								// point-line and bar series only.
								if (legendBox3D.m_bUseSeriesTitlesColors && s is SeriesBase3D)
									textColor = (s as SeriesBase3D).GetTitleColor();
									
								int textX, textY, checkboxX, checkboxY, iconX, iconY, scaleX, scaleY;
								// The helper turns grid cell (column i, row j) into screen
								// positions for text, checkbox, icon and scale, and may update
								// layout.MaxRowWidth by reference.
								CalculateVerticalLegendBoxRowPositions(legendBox3D, layout.MaxItemWidth, layout.MaxItemHeight, layout.ItemSpacing, horizontalScrollBarScrollPos, verticalScrollBarScrollPos, i, j, layout.OffsetX, layout.OffsetY, layout.TitleHeight, layout.TitleVisible, hasSurfaces, out textX, out textY, out checkboxX, out checkboxY, out iconX, out iconY, out scaleX, out scaleY, ref layout.MaxRowWidth);

								// Point-line and bar series get an icon row; every other series is
								// treated as a surface and drawn with its palette scale.
								if(seriesBase3DList[seriesIndex] is PointLineSeries3D || seriesBase3DList[seriesIndex] is BarSeries3D)
								{
									DrawSeriesLegendBoxRow3D(legendBox3D, seriesBase3DList[seriesIndex], legendBoxItemList[index].m_strText, textColor, layout.ItemTextStyle, checkboxX, checkboxY, legendBox3D.m_iCheckboxSize, iconX, iconY, layout.IconWidth, layout.IconHeight, textX, textY, legendBox3D.m_bShowCheckboxes, ref paintLegendBoxRowArgumentList);
								}
								else
								{
									SurfaceSeries3DBase surfaceSeries3DBase = seriesBase3DList[seriesIndex] as SurfaceSeries3DBase;
									DrawSurfaceLegendBoxRowVertical3D(scaleX, scaleY, checkboxX, checkboxY, surfaceSeries3DBase, layout.ItemTextStyle, surfaceSeries3DBase.m_bVisible, surfaceSeries3DBase.m_bShowInLegendBox, surfaceSeries3DBase.m_dContourLineWidth, surfaceSeries3DBase.m_legendBoxMultipleRowItemsMaxWidth, surfaceSeries3DBase.m_fillStyle, surfaceSeries3DBase.m_title, surfaceSeries3DBase.m_palette, surfaceSeries3DBase.m_valueAxis.m_units != null ? surfaceSeries3DBase.m_valueAxis.m_units.m_strTitleText : null, 4, layout.ScaleTextStyle, ref layout.MaxRowWidth, ref layout.ScaleLabelWidth, ref layout.ScaleLabelHeight, legendBoxItemList, paintLegendBoxRowArgumentList, legendBox3D);
								}
							}

							if(consumesSeries)
								seriesIndex++;

							index++;
						}
					}
				
					// AdjustToColumns yields the contents rectangle; the queued rows are drawn
					// only when it has positive width and height, with the viewport narrowed to it
					// and the previous viewport restored right after.
					RectangleRD contentsRect = AdjustToColumns(legendBox3D, false);
					if(0 < contentsRect.Height && 0 < contentsRect.Width)
					{
						RectangleRD cRect = m_rd.ViewportGet();
						m_rd.ViewportSet(contentsRect);
						m_rd.DrawLegendBoxRows(paintLegendBoxRowArgumentList, false);
						m_rd.ViewportSet(cRect);
					}
				}
				else
				{
					int horizontalScrollBarScrollPos = legendBox3D.m_horizontalScrollBar != null ? (int)legendBox3D.m_horizontalScrollBar.Value : 0;
					int verticalScrollBarScrollPos = legendBox3D.m_verticalScrollBar != null ? (int)legendBox3D.m_verticalScrollBar.Value : -2;

					for (int j = 0; j < layout.RowCount; j++)
					{
						for (int i = 0; i < layout.ColumnCount; i++)
						{
							// Same exhaustion test as the column-first branch; here the break
							// leaves the column loop of the current row.
							if (index >= legendBoxItemList.Count || seriesIndex >= seriesBase3DList.Count)
								break;

							bool consumesSeries;
							if (legendBoxItemList[index].m_bSpecialItem)
							{
								DrawSpecialLegendBoxItem3D(legendBox3D, layout.MaxItemWidth, layout.MaxItemHeight, j, i, layout.OffsetY, layout.OffsetX, horizontalScrollBarScrollPos, verticalScrollBarScrollPos, layout.ItemSpacing, layout.CategoryTextStyle, legendBox3D.m_iCategoryBoxSize, legendBoxItemList, index, out consumesSeries, paintLegendBoxRowArgumentList);
							}
							else
							{
								consumesSeries = true;
								ColorRD textColor = legendBox3D.m_colorTitleText;
								if (legendBox3D.m_bUseSeriesTitlesColors)
								{
									PointLineSeries3D pointLineSeries3D = seriesBase3DList[seriesIndex] as PointLineSeries3D;
									BarSeries3D barSeries3D = seriesBase3DList[seriesIndex] as BarSeries3D;
									if (pointLineSeries3D != null)
									{
										textColor = pointLineSeries3D.m_title.m_color;
									}
									else if (barSeries3D != null)
									{
										textColor = barSeries3D.m_title.m_color;
									}
								}

								int textX, textY, checkboxX, checkboxY, iconX, iconY, scaleX, scaleY;
								CalculateHorizontalLegendBoxRowPositions(legendBox3D, layout.MaxItemWidth, layout.MaxItemHeight, layout.ItemSpacing, horizontalScrollBarScrollPos, verticalScrollBarScrollPos, i, j, layout.OffsetX, layout.OffsetY, layout.TitleHeight, layout.TitleVisible, layout.ShowScales, out textX, out textY, out checkboxX, out checkboxY, out iconX, out iconY, out scaleX, out scaleY, ref layout.MaxRowWidth);

								if(seriesBase3DList[seriesIndex] is PointLineSeries3D || seriesBase3DList[seriesIndex] is BarSeries3D)
								{	
									DrawSeriesLegendBoxRow3D(legendBox3D, seriesBase3DList[seriesIndex], legendBoxItemList[index].m_strText, textColor, layout.ItemTextStyle, checkboxX, checkboxY, legendBox3D.m_iCheckboxSize, iconX, iconY, layout.IconWidth, layout.IconHeight, textX, textY, legendBox3D.m_bShowCheckboxes, ref paintLegendBoxRowArgumentList);
								}
								else if(seriesBase3DList[seriesIndex].m_valueAxis != null)
								{
									SurfaceSeries3DBase surfaceSeries3DBase = seriesBase3DList[seriesIndex] as SurfaceSeries3DBase;
									DrawSurfaceLegendBoxRowHorizontal3D(scaleX, scaleY, surfaceSeries3DBase, layout.ItemTextStyle, layout.UnitsTextStyle, surfaceSeries3DBase.m_valueAxis.m_bReversed, checkboxX, checkboxY, surfaceSeries3DBase.m_bVisible, surfaceSeries3DBase.m_bShowInLegendBox, surfaceSeries3DBase.m_dContourLineWidth, surfaceSeries3DBase.m_legendBoxMultipleRowItemsMaxWidth, surfaceSeries3DBase.m_fillStyle, surfaceSeries3DBase.m_title, surfaceSeries3DBase.m_palette, surfaceSeries3DBase.m_valueAxis.m_units != null ? surfaceSeries3DBase.m_valueAxis.m_units.m_strTitleText : null, 4, layout.ScaleTextStyle, ref layout.MaxRowWidth, ref layout.ScaleLabelWidth, ref layout.ScaleLabelHeight, legendBoxItemList, paintLegendBoxRowArgumentList, legendBox3D);
								}
							}

							if(consumesSeries)
								seriesIndex++;
							index++;
						}
					}
					
					// Same batch draw as the column-first branch, clipped to the rectangle
					// AdjustToColumns returns.
					RectangleRD contentsRect = AdjustToColumns(legendBox3D, false);
					if(0 < contentsRect.Height && 0 < contentsRect.Width)
					{
						RectangleRD cRect = m_rd.ViewportGet();
						m_rd.ViewportSet(contentsRect);
						m_rd.DrawLegendBoxRows(paintLegendBoxRowArgumentList, false);
						m_rd.ViewportSet(cRect);
					}
				}
			}
            
			// Puts back the flat shade mode that was swapped for Gouraud at the start.
			if(m_view3D.m_bUseFlatShading)
				m_rd.TransformationSetMaterial<ShadeModeRD>(TransformationParameterMaterial.ShadeMode, RenderingTypeConverter.ToShadeModeRD(ShadeMode.Flat));
			
			// The viewport is reset to empty before the transformation is turned back on.
			m_rd.ViewportSet(RectangleRD.Empty);

			m_rd.TransformationEnable(true);
		}


		/// <summary>
		/// Measures one series' legend row and folds it into running maxima. rectangleRD carries
		/// the measured title size in and may be replaced through MeasureSurfaceScale; titleWidth,
		/// titleHeight, label sizes and maxWidth only grow, while rowHeight is assigned from
		/// rectangleRD for rows without a scale and only raised for scale rows.
		/// </summary>
		internal static void MeasureLegendBox3DItem(ElvaRo.WinForms.Charting.Views.View3D.LegendBox3D legendBox3D, MeasureTextDelegate measureText, bool skipIcon, ref float maxWidth, ref int rowHeight, ref int titleWidth, ref int titleHeight, ref int firstLabelWidth, ref int lastLabelWidth, ref int maxLabelWidth, ref int labelHeight, ElvaRo.WinForms.Charting.Series3D.SeriesBase3D series, ref RectangleRD rectangleRD)
		{
			// Row width starts at a padding of 4 and adds each shown part plus 4 of spacing: with
			// a 12 px checkbox, a 16 px color box and a 60 px title the row is 4 + 16 + 20 + 60 =
			// 100.
			int width = 4;
			bool isVertical = legendBox3D.m_layout == LegendBoxLayout.Vertical || legendBox3D.m_layout == LegendBoxLayout.HorizontalRowSpan;
			ElvaRo.WinForms.Charting.Titles.SeriesTitle3DBase seriesTitle3DBase = null;
			bool showScaleLabels = true;
			// customSurfaces stays null unless the series is a surface and the legend's surface
			// scale is visible; that null decides every scale-specific branch below.
			ElvaRo.WinForms.Charting.Views.LegendBoxSurfaces customSurfaces = null;
			ValueRangePalette palette = null;
			string strFormat = "";
			if(series is PointLineSeries3D)
			{
				seriesTitle3DBase = (series as PointLineSeries3D).m_title;
			}
			else if(series is BarSeries3D)
			{
				seriesTitle3DBase = (series as BarSeries3D).m_title;
			}
			else if(series is SurfaceSeries3DBase)
			{
				SurfaceSeries3DBase surfaceSeries = series as SurfaceSeries3DBase;
				seriesTitle3DBase = surfaceSeries.m_title;
				if(legendBox3D.m_legendBoxSurfaceScale.m_bVisible)
					customSurfaces = legendBox3D.m_legendBoxSurfaceScale;
				palette = surfaceSeries.m_palette;
				showScaleLabels = SurfaceScaleUtils.HasScaleLabels(palette);
			}

			if(seriesTitle3DBase != null)
			{
				if(customSurfaces != null)
				{
                    // When the scale title is not on top, the title's width and height are swapped
                    // before comparing, so an 80 by 14 title counts as 14 wide and 80 tall.
                    if (legendBox3D.m_legendBoxSurfaceScale.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top)
                    {
                        if (titleWidth < rectangleRD.Width)
                            titleWidth = (int)rectangleRD.Width;

                        if (titleHeight < rectangleRD.Height)
                            titleHeight = (int)rectangleRD.Height;
                    }
                    else
                    {
                        if (titleWidth < rectangleRD.Height)
                            titleWidth = (int)rectangleRD.Height;

                        if (titleHeight < rectangleRD.Width)
                            titleHeight = (int)rectangleRD.Width;
                    }
				}
				else
				{
					if(titleWidth < rectangleRD.Width)
						titleWidth = (int)rectangleRD.Width;

					if(titleHeight < rectangleRD.Height)
						titleHeight = (int)rectangleRD.Height;
				}
			}

			// Palette labels are measured for every series; for non-surface series palette is null
			// and the call changes nothing.
			MeasurePaletteLabels(palette, series, measureText, legendBox3D.m_textStyle, ref firstLabelWidth, ref lastLabelWidth, ref maxLabelWidth, ref labelHeight);

			// The two branches differ only in that the row-first one leaves out the color box when
			// skipIcon is set; for scale rows skipIcon goes to MeasureSurfaceScale in both.
			if(isVertical)
			{
				if(customSurfaces != null)
					SurfaceScaleUtils.MeasureSurfaceScale(legendBox3D, customSurfaces, skipIcon, 4, measureText, ref maxWidth, series, palette, strFormat, ref rectangleRD);
				else
				{
					if(legendBox3D.m_bShowCheckboxes)
						width += legendBox3D.m_iCheckboxSize + 4;

					if(legendBox3D.m_bShowIcons)
						width += legendBox3D.m_iColorBoxSize + 4;

					width += titleWidth;
					
					if(maxWidth < width)
						maxWidth = width;

					// rowHeight is assigned rather than maximized here, so it holds the height of
					// the latest row without a scale unless a scale row raises it later.
					rowHeight = (int)rectangleRD.Height;
				}
			}
			else
			{
				if(customSurfaces != null)
					SurfaceScaleUtils.MeasureSurfaceScale(legendBox3D, customSurfaces, skipIcon, 4, measureText, ref maxWidth, series, palette, strFormat, ref rectangleRD);
				else
				{
					if(legendBox3D.m_bShowCheckboxes)
						width += legendBox3D.m_iCheckboxSize + 4;

					if(legendBox3D.m_bShowIcons && !skipIcon)
						width += legendBox3D.m_iColorBoxSize + 4;

					width += titleWidth;

					if(maxWidth < width)
						maxWidth = width;

					rowHeight = (int)rectangleRD.Height;
				}
			}

			if(customSurfaces != null)
			{
				// With the title on top, height stacks padding 4, title plus 4, scale thickness
				// plus 4 and label height: a 14 px title, a 20 px scale and 12 px labels give 4 +
				// 18 + 24 + 12 = 58.
				int height = 4;

				if(legendBox3D.m_legendBoxSurfaceScale.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top)
				{
					height += titleHeight + 4;
					if(legendBox3D.m_legendBoxSurfaceScale.m_bVisible)
					{
						// Column-first layouts use m_iScaleSizeDim2 as the scale thickness and the
						// other layouts m_iScaleSizeDim1.
						if(isVertical)
							height += customSurfaces.m_iScaleSizeDim2 + 4;
						else
							height += customSurfaces.m_iScaleSizeDim1 + 4;
						
						if(showScaleLabels)
							height += labelHeight;
					}
				}
				else
				{
					// With the title beside the scale, height takes the larger of the scale
					// thickness and rectangleRD.Width, plus labels: scale 20, labels 12 and width
					// 80 give 4 + 16 + 84 = 104.
					int scaleSize = 0;
					if(legendBox3D.m_legendBoxSurfaceScale.m_bVisible)
					{
						if(isVertical)
							scaleSize = customSurfaces.m_iScaleSizeDim2;
						else
							scaleSize = customSurfaces.m_iScaleSizeDim1;

						if(showScaleLabels)
							height += labelHeight + 4;
					}

					if(scaleSize < rectangleRD.Width)
						height += (int)rectangleRD.Width + 4;
					else
						height += scaleSize + 4;
				}

				// A scale row is never shorter than the checkbox size plus 8.
				if(height < legendBox3D.m_iCheckboxSize + 8)
					height = legendBox3D.m_iCheckboxSize + 8;

				if(rowHeight < height)
					rowHeight = height;
			}
		}
		/// <summary>
		/// Measures the palette step labels into running maxima: the label for index -1 sets
		/// firstLabelWidth, the label of the last step sets lastLabelWidth, every step label 0 to
		/// Count - 1 feeds maxLabelWidth, and all of them raise labelHeight. With no palette or no
		/// steps nothing changes, and measured sizes are truncated to int when stored.
		/// </summary>
		private static void MeasurePaletteLabels(ValueRangePalette palette, object series, MeasureTextDelegate measureText, TextStyleRDEx textStyle, ref int firstLabelWidth, ref int lastLabelWidth, ref int maxLabelWidth, ref int labelHeight)
		{
			if (palette == null || palette.m_steps.Count <= 0) return;

			string stepLabelText = SurfaceScaleUtils.GetStepLabelText(series, palette, -1);
			RectangleRD preferredSize = measureText.Invoke(stepLabelText, textStyle);
			
			if (firstLabelWidth < preferredSize.Width)
				firstLabelWidth = (int)preferredSize.Width;

			if (labelHeight < preferredSize.Height)
				labelHeight = (int)preferredSize.Height;
			
			int max = palette.m_steps.Count;
			if (0 < max)
			{
				stepLabelText = SurfaceScaleUtils.GetStepLabelText(series, palette, max - 1);
				preferredSize = measureText.Invoke(stepLabelText, textStyle);

				if(lastLabelWidth < preferredSize.Width)
					lastLabelWidth = (int)preferredSize.Width;

				if(labelHeight < preferredSize.Height)
					labelHeight = (int)preferredSize.Height;
				
				for(int i = 0;i<max;i++)
				{
					stepLabelText = SurfaceScaleUtils.GetStepLabelText(series, palette, i);
					preferredSize = measureText.Invoke(stepLabelText, textStyle);


					if(maxLabelWidth < preferredSize.Width)
						maxLabelWidth = (int)preferredSize.Width;

					if(labelHeight < preferredSize.Height)
						labelHeight = (int)preferredSize.Height;
				}
			}
		}
		/// <summary>
		/// Builds the fill of one scale segment, with threshold indexing steps. Paletted styles
		/// with no steps give a transparent solid fill; a uniform palette, a single step or
		/// threshold 0 give a solid fill in steps[threshold]; otherwise a linear gradient runs from
		/// steps[threshold - 1] to steps[threshold], so threshold 2 of three steps blends step 1
		/// into step 2.
		/// </summary>
		private static Fill CreateLegendScaleFill(SurfaceFillStyle fillStyle, ValueRangePalette palette, List<PaletteStep> steps, ColorRD defaultColor, int threshold, bool bisHorizontal, bool reversed)
		{
			Fill fill = new Fill(null);
			if(fillStyle == SurfaceFillStyle.PalettedByY || fillStyle == SurfaceFillStyle.PalettedByValue)
			{
				if(steps == null || steps.Count < 1)
				{
					fill.m_color = ColorRD.Transparent;
					fill.m_gradientColor = fill.m_color;
					fill.m_enumGradientFillType = GradientFill.Solid;
				}
				else if(palette.m_type == PaletteType.Uniform || steps.Count < 2 || threshold == 0)
				{
					fill.m_color = steps[threshold].m_color;
					fill.m_gradientColor = steps[threshold].m_color;
					fill.m_enumGradientFillType = GradientFill.Solid;
				}
				else
				{
					fill.m_color = steps[threshold - 1].m_color;
					fill.m_gradientColor = steps[threshold].m_color;
					// Gradient direction is 0 for horizontal scales; vertical ones use 90, or 270
					// when reversed is set.
					if (bisHorizontal)
					{
						fill.m_dGradientDirection = 0;
					}
					else
					{
						fill.m_dGradientDirection = reversed ? 270 : 90;
					}
					fill.m_enumGradientFillType = GradientFill.Linear;
				}
				fill.m_enumStyle = RectFillStyle.ColorOnly;
			}
			else if (fillStyle == SurfaceFillStyle.Toned)
			{
				fill.m_color = defaultColor;
				fill.m_gradientColor = defaultColor;
				fill.m_enumStyle = RectFillStyle.ColorOnly;
				fill.m_enumGradientFillType = GradientFill.Solid;
			}
			else if(fillStyle == SurfaceFillStyle.FromSurfacePoints)
			{
				fill.m_color = ElvaRo.RenderingDefinitions.ColorRD.Red;
				fill.m_gradientColor = ElvaRo.RenderingDefinitions.ColorRD.Violet;
				if (bisHorizontal)
				{
					fill.m_dGradientDirection = 90;
				}
				else
				{
					fill.m_dGradientDirection = 0;
				}
				fill.m_enumGradientFillType = GradientFill.Linear;
			}
			else if (fillStyle == SurfaceFillStyle.None)
			{
				fill.m_enumStyle = RectFillStyle.None;
			}
			return fill;
		}


		/// <summary>
		/// Draws one point-line or bar row: icons and the checkbox are drawn at once, each inside a
		/// viewport narrowed to its clipped rectangle, while the text is only queued in
		/// paintLegendBoxRowArgumentList for the batch draw in DrawLegendBox3D. Rectangles that
		/// survive clipping are stored in the series' bounds cache, and pieces clipped away leave
		/// Empty there.
		/// </summary>
		private void DrawSeriesLegendBoxRow3D(ElvaRo.WinForms.Charting.Views.LegendBoxBase legendBoxBase, object series, string text, ElvaRo.RenderingDefinitions.ColorRD color, TextStyleRDEx textStyle, int checkboxX, int checkboxY, int checkboxSize, int iconX, int iconY, int iconWidth, int iconHeight, int textX, int textY, bool showCheckbox, ref List<PaintLegendBoxRowArgument>paintLegendBoxRowArgumentList)
		{
			ElvaRo.WinForms.Charting.Series3D.SeriesBase3D seriesBase3D;
			RectangleRD allowedAreaForText, textMaxSize, finalTextRectangle;

			if (legendBoxBase.m_bShowIcons)
			{
				// The icon metafiles embed the icon position given at creation, so the cached ones
				// are rebuilt when missing, when the legend sets m_bNeedsToUpdateShapes, or when
				// either scroll bar's show mode is anything but Never.
				bool hasScrollbars = false;
				if (legendBoxBase.m_horizontalScrollBar != null
					&& legendBoxBase.m_horizontalScrollBar.m_enumShow != ScrollBarShow.Never)
					hasScrollbars = true;

				if (legendBoxBase.m_verticalScrollBar != null
					&& legendBoxBase.m_verticalScrollBar.m_enumShow != ScrollBarShow.Never)
					hasScrollbars = true;

				if (series is ElvaRo.WinForms.Charting.Series3D.SeriesBase3D)
				{
					ElvaRo.WinForms.Charting.Series3D.SeriesBase3D isSeries3D = series as ElvaRo.WinForms.Charting.Series3D.SeriesBase3D;

					if (series is ElvaRo.WinForms.Charting.Series3D.BarSeries3D)
					{
						if (isSeries3D.m_metaFileShape == null || legendBoxBase.m_bNeedsToUpdateShapes || hasScrollbars)
						{
							DisposeHelper.DisposeObject(isSeries3D.m_metaFileShape);

							isSeries3D.m_metaFileShape = m_rd.MetaFileCreateQuad(new PointFloat(iconX + iconWidth / 2f, iconY), new SizeFloat(iconWidth, iconHeight), (BarShapeRD)(series as ElvaRo.WinForms.Charting.Series3D.BarSeries3D).m_shape, isSeries3D.m_material.m_diffuse.Color);
						}

						// The clip rectangle is centered on iconY using half of iconWidth: a 16 by
						// 10 icon at iconY 50 spans y 42 to 52.
						RectangleRD contentRect = new RectangleRD(iconX, iconY - iconWidth / 2, iconWidth, iconHeight);

						// The icon is drawn only when ClipToLegendBoxContents returns true, inside
						// the adjusted rectangle, and the previous viewport is restored right
						// after.
						if (ClipToLegendBoxContents(legendBoxBase, ref contentRect, false))
						{
							RectangleRD rectH = m_rd.ViewportGet();
							
							m_rd.ViewportSet(contentRect);
							m_rd.MetaFileUse(isSeries3D.m_metaFileShape);
							m_rd.ViewportSet(rectH);
						}
					}
					else if (series is ElvaRo.WinForms.Charting.Series3D.PointLineSeries3D)
					{
						ElvaRo.WinForms.Charting.Series3D.PointLineSeries3D pointLineSeries3D = series as ElvaRo.WinForms.Charting.Series3D.PointLineSeries3D;

						if (pointLineSeries3D.m_bPointsVisible)
						{
							if (pointLineSeries3D.m_metaFilePoints == null || legendBoxBase.m_bNeedsToUpdateShapes || hasScrollbars)
							{
								DisposeHelper.DisposeObject(pointLineSeries3D.m_metaFilePoints);

								pointLineSeries3D.m_metaFilePoints = m_rd.MetaFileCreatePoint(new PointFloat(iconX + iconWidth / 2, iconY), iconWidth, iconHeight, (PointShapeRD)pointLineSeries3D.m_pointStyle.m_shape, pointLineSeries3D.m_material.m_diffuse.Color);
							}

							RectangleRD contentRect = new RectangleRD(iconX, iconY - iconWidth / 2, iconWidth, iconHeight);

							if (ClipToLegendBoxContents(legendBoxBase, ref contentRect, false))
							{
								RectangleRD rectH = m_rd.ViewportGet();
								
								m_rd.ViewportSet(contentRect);
								m_rd.MetaFileUse(pointLineSeries3D.m_metaFilePoints);
								m_rd.ViewportSet(rectH);
							}
						}

						// Points and line are independent: a series showing both gets its marker
						// and then a horizontal line from iconX to iconX + iconWidth in the same
						// cell.
						if (pointLineSeries3D.m_bLineVisible)
						{
							if (pointLineSeries3D.m_metaFileLine == null || legendBoxBase.m_bNeedsToUpdateShapes || hasScrollbars)
							{
								DisposeHelper.DisposeAndClear(ref pointLineSeries3D.m_metaFileLine);

								pointLineSeries3D.m_metaFileLine = m_rd.MetaFileCreateLine(iconWidth, new PointFloat[] { new PointFloat(iconX, iconY), new PointFloat(iconX + iconWidth, iconY) }, false, (float)pointLineSeries3D.m_lineStyle.m_dWidth, (LinePatternRD)pointLineSeries3D.m_lineStyle.m_enumPattern, (LineAntialiasingRD)pointLineSeries3D.m_lineStyle.m_enumAntiAliasing, pointLineSeries3D.m_lineStyle.m_solidColor, LineCapRD.Default, true, false);
							}

							RectangleRD contentRect = new RectangleRD(iconX, iconY - iconWidth / 2, iconWidth, iconHeight);

							if (ClipToLegendBoxContents(legendBoxBase, ref contentRect, false))
							{
								RectangleRD rectH = m_rd.ViewportGet();
								
								m_rd.ViewportSet(contentRect);
								m_rd.MetaFileUse(pointLineSeries3D.m_metaFileLine);
								m_rd.ViewportSet(rectH);
							}
						}
					}
				}
			}

			// The text part treats series as a SeriesBase3D; an empty cached rectangle is first
			// filled with the measured size, then moved to the text origin.
			seriesBase3D = series as ElvaRo.WinForms.Charting.Series3D.SeriesBase3D;
			if(seriesBase3D.m_boundsCache.m_rectArea == RectangleRD.Empty)
				seriesBase3D.m_boundsCache.m_rectArea = oapfv.Invoke(text, textStyle);

			seriesBase3D.m_boundsCache.m_rectArea.X = textX;
			seriesBase3D.m_boundsCache.m_rectArea.Y = textY;

			allowedAreaForText = RectangleRD.Empty;
			// Since && binds before ||, the highlight color applies when the mouse is over the
			// series and the legend highlights on hover, or whenever the series reports itself
			// highlighted.
			if (seriesBase3D.m_interactionState == UserInteractiveObject.InteractionState.IdleOver && legendBoxBase.m_bHighlightSeriesWhenMouseOverTitle || seriesBase3D.IsHighlighted())
			{
				color = legendBoxBase.m_colorTextHighlighted;
			}
			// oapfv is invoked with the text and style and its result is used as the full text
			// size; when clipping narrows the rectangle below that width, the text is truncated to
			// it before queueing.
			textMaxSize = oapfv.Invoke(text, textStyle);
			finalTextRectangle = new RectangleRD(textX, textY, textMaxSize.Width, textMaxSize.Height);
			if (ClipToLegendBoxContents(legendBoxBase, ref finalTextRectangle, false))
			{
				if (finalTextRectangle.Width < textMaxSize.Width)
					TruncateTextToFit(ref text, textStyle, oapfv, ref finalTextRectangle, textX);
				// The row is queued, not drawn; DrawLegendBox3D paints the list after its grid
				// loop.
				paintLegendBoxRowArgumentList.Add(new PaintLegendBoxRowArgument(legendBoxBase, null, text, new PointFloat(textX, textY), textStyle, color, TextAlignmentRD.Near, TextAlignmentRD.Near, 0, ref allowedAreaForText));
				// The cache keeps the clipped text area in whole numbers, or Empty when the text
				// is clipped out entirely.
				seriesBase3D.m_boundsCache.m_rectArea = new RectangleRD((int)finalTextRectangle.X, (int)finalTextRectangle.Y, (int)finalTextRectangle.Width, (int)finalTextRectangle.Height);
			}
			else
			{
				seriesBase3D.m_boundsCache.m_rectArea = RectangleRD.Empty;
			}

			// The check state shown comes from the series' m_bVisible; when the checkbox is
			// clipped away, its cached rectangle is cleared to Empty.
			if(showCheckbox)
			{
				bool visible = false;

				SeriesBase3D series3D = series as SeriesBase3D;
				RectangleRD checkboxRect = new RectangleRD(checkboxX, checkboxY, checkboxSize, checkboxSize);
				if (ClipToLegendBoxContents(legendBoxBase, ref checkboxRect, false))
				{
					if(series3D != null)
					{
						visible = series3D.m_bVisible;
						series3D.m_boundsCache.m_rectCheckbox = new RectangleRD((int)checkboxRect.X, (int)checkboxRect.Y, (int)checkboxRect.Width, (int)checkboxRect.Height);
					}

					RectangleRD rectH = m_rd.ViewportGet();

					m_rd.ViewportSet(checkboxRect);
					// Border color comes from the legendBoxBase argument, while fill and check
					// mark colors are read from the 3D legend box itself.
					m_rd.DrawLegendBoxCheckbox(checkboxX, checkboxY, checkboxSize, legendBoxBase.m_colorCheckboxBorder, visible, m_view3D.m_legendBox3D.m_colorCheckboxFill, m_view3D.m_legendBox3D.m_colorCheckMark);
					m_rd.ViewportSet(rectH);
				}
				else if(series3D != null)
				{
					visible = series3D.m_bVisible;
					series3D.m_boundsCache.m_rectCheckbox = RectangleRD.Empty;
				}
			}
		}

    }
}
