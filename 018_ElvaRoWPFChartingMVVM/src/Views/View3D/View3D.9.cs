using System;
using System.Collections.Generic;
using System.Windows;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Series3D;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;
using ElvaRo.WPF.ChartingMVVM.DataCursor;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.RenderingDefinitions;
using System.Linq;
using ElvaRo.WPF.ChartingMVVM.Titles;

namespace ElvaRo.WPF.ChartingMVVM.Views.View3D
{
	/// <summary>
	/// 3D view.
	/// </summary>		
	public partial class View3D : View3DBase
	{
		/// <summary>
		/// Works out every size and margin the 3D legend box needs for this view. The data is
		/// created first so that callers always get a usable object. If the chart is not a
		/// LanneRen, the data is returned with only its initial values and no series are measured.
		/// </summary>
		internal LegendBoxSizeData m_dLegendBox3DMarginSize5(float fDpiScale, LightningChart.RenderContext currencyCtrl)
		{
			LegendBoxSizeData legendBoxSizeData = new LegendBoxSizeData(this.m_legendBox3D, currencyCtrl, fDpiScale);
			LightningChart chart = this.m_chart5 as LightningChart;
			if (chart == null)
				return legendBoxSizeData;
			List<SeriesBase3D> listSeries3D = this.GetAll3DSeries();
			// Any non-surface series shown in the legend turns off bDrawLineAndBarColor. One such
			// series is enough, so the loop stops at the first match. The flag is read again by
			// the surface scale and series margin calculations below, so it must be settled before
			// them.
			foreach (SeriesBase3D series3D in listSeries3D)
			{
				if (!(series3D is SurfaceSeries3DBase) && series3D.m_bShowInLegendBox)
				{
					legendBoxSizeData.bDrawLineAndBarColor = false;
					break;
				}
			}
			LegendBox3D legendBoxMarginSizeMethodAbstract = this.m_legendBox3D;
			int iLargestLineWidth = 0;
			int iLargestLineHeight = 0;
			int iMarkingHeight = 0;
			int iMarkingHeight2 = 0;
			int legendBoxIdealRowCount = 0;
			int iLegendBoxLongestRow = 0;
			// The border is counted twice, once for each side of the scale. For example, a border
			// of 2 gives 4.
			int iScaleBorderWidth = this.m_legendBox3D.m_legendBoxSurfaceScale.m_iScaleBorderWidth * 2;
			bool bHasGradientPalette = false;
			{
				List<SurfaceSeries3DBase> allSurfaceSeries3D = this.GetAll3DSurfaceSeries();
				// Surface scales are shown only when at least one surface series exists and the
				// scale is visible. Everything in the surface branch below depends on this flag.
				legendBoxSizeData.bShowSurfaceScales = allSurfaceSeries3D.Count > 0 && legendBoxMarginSizeMethodAbstract.m_legendBoxSurfaceScale.m_bVisible;
				foreach (SurfaceSeries3DBase surfaceSeries3D in allSurfaceSeries3D)
				{
					// Surface series hidden from the legend, or without a mesh, add nothing to the
					// scale or title measurements.
					if (surfaceSeries3D.m_bShowInLegendBox && surfaceSeries3D.m_mesh != null)
					{
						BorderedFilledTitle seriesTitle = null;
						ValueRangePalette palette = null;
						// This stays empty when the mesh has no units, and the scale is then
						// measured without a unit label.
						string sScaleUnitString = "";
						if (surfaceSeries3D is WaterfallSeries3D)
						{
							WaterfallSeries3D waterfallSeries = surfaceSeries3D as WaterfallSeries3D;
							seriesTitle = waterfallSeries.m_title;
							palette = waterfallSeries.m_palette;
							if (waterfallSeries.m_mesh.m_units != null)
								sScaleUnitString = waterfallSeries.m_mesh.m_units.m_strTitleText;
						}
						else if (surfaceSeries3D is SurfaceGridSeries3D)
						{
							SurfaceGridSeries3D sfSeries = surfaceSeries3D as SurfaceGridSeries3D;
							seriesTitle = sfSeries.m_title;
							palette = sfSeries.m_palette;
							if (sfSeries.m_mesh.m_units != null)
								sScaleUnitString = sfSeries.m_mesh.m_units.m_strTitleText;
						}
						else if (surfaceSeries3D is SurfaceMeshSeries3D)
						{
							SurfaceMeshSeries3D sfSeries = surfaceSeries3D as SurfaceMeshSeries3D;
							seriesTitle = sfSeries.m_title;
							palette = sfSeries.m_palette;
							if (sfSeries.m_mesh.m_units != null)
								sScaleUnitString = sfSeries.m_mesh.m_units.m_strTitleText;
						}

						// The ref arguments are running maxima and totals across all surface
						// series. CalcSurfaceScaleMarginSize2 reads their final values after the
						// loop, so it must not be moved inside it.
						if (legendBoxSizeData.bShowSurfaceScales)
						{
							LegendBoxMarginCalculator.CalcSurfaceScaleMarginSize(legendBoxMarginSizeMethodAbstract, legendBoxMarginSizeMethodAbstract.m_legendBoxSurfaceScale, legendBoxSizeData.bDrawLineAndBarColor, legendBoxMarginSizeMethodAbstract.m_layout, 4, legendBoxSizeData.iTitleLeftMargin, legendBoxSizeData.iTitleTopMargin, legendBoxSizeData.iTitleRightMargin, iScaleBorderWidth, surfaceSeries3D, palette, seriesTitle, sScaleUnitString, currencyCtrl,
								ref legendBoxSizeData.iTitleMarginRight, ref legendBoxSizeData.iSeriesTitleMarginRight, ref legendBoxSizeData.iSeriesTitleMarginBottom, ref legendBoxSizeData.iSeriesTitleMarginLeft,
								ref iMarkingHeight2, ref iMarkingHeight, ref iLargestLineWidth, ref iLargestLineHeight, ref legendBoxIdealRowCount, ref iLegendBoxLongestRow,
								ref legendBoxSizeData.iUnitValueColumnSpan, ref legendBoxSizeData.iUnitValueRowSpan, ref legendBoxSizeData.iVerticalValueLinesInTitle);

							// Uses OR so that one gradient palette among the series is enough to
							// set the flag.
							bHasGradientPalette |= LegendBoxMarginCalculator.IsGradientPalette(palette);
						}
						else
						{
							// With scales hidden, only the number of title lines matters. The
							// largest line count over all series is kept. For example, "A\nB\nC"
							// gives 3.
							string[] sSeriesTitleRows = seriesTitle.m_strTitleText.Split('\n');
							if (legendBoxSizeData.iVerticalValueLinesInTitle < sSeriesTitleRows.Length)
								legendBoxSizeData.iVerticalValueLinesInTitle = sSeriesTitleRows.Length;
						}
					}
				}

				// Turns the values gathered per series into the final tick length, text distance
				// and text decrease. This runs once, after all surface series have been visited.
				if (legendBoxSizeData.bShowSurfaceScales)
				{
					LegendBoxMarginCalculator.CalcSurfaceScaleMarginSize2(legendBoxMarginSizeMethodAbstract, legendBoxMarginSizeMethodAbstract.m_legendBoxSurfaceScale, legendBoxSizeData.iTitleMarginRight, legendBoxSizeData.iSeriesTitleMarginRight, legendBoxSizeData.iSeriesTitleMarginBottom, legendBoxSizeData.iSeriesTitleMarginLeft,
						iMarkingHeight2, iMarkingHeight, iLargestLineWidth, iLargestLineHeight, legendBoxIdealRowCount, iLegendBoxLongestRow,
						legendBoxSizeData.iUnitValueColumnSpan, legendBoxSizeData.iUnitValueRowSpan, bHasGradientPalette, legendBoxSizeData.iTitleTopMargin, iScaleBorderWidth, currencyCtrl,
						ref legendBoxSizeData.fSubTicLineLength, ref legendBoxSizeData.fTextDistanceFromSubTicLine, ref legendBoxSizeData.fSurfaceScaleTextDecreasing);
				}

				// With no series at all, the row and column fields keep the values set when the
				// data was created, and only the final margins are computed.
				if (listSeries3D.Count > 0)
				{
					// The view coordinates and effective depths are refreshed only when
					// ViewCoordsUpToDate returns true.
					if (this.ViewCoordsUpToDate())
					{
						this.ViewCoordinatesToRDSix();
						this.GetEffectiveViewDepthsThree();
					}
					legendBoxSizeData.iColumnSpan = 1;
					// A column is at least as wide as the effective view width plus the text
					// margin on both sides, and at least as wide as the unit value row span.
					legendBoxSizeData.iMaxColumnWidth = Math.Max(legendBoxSizeData.iMaxColumnWidth, legendBoxSizeData.iEffectiveViewWidth + legendBoxSizeData.iTextRightMargin * 2);
					legendBoxSizeData.iMaxColumnWidth = Math.Max(legendBoxSizeData.iMaxColumnWidth, legendBoxSizeData.iUnitValueRowSpan);
					legendBoxSizeData.iMaxRowHeight = (int)legendBoxSizeData.iUnitValueColumnSpan;

					float fTempScaleWidth2 = legendBoxSizeData.iUnitValueColumnSpan;
					int iMaxTitleWidth = 0;
					int iMaxTitleWidthRows = 0;
					int iMaxTitleHeight = 0;
					int iMaxTitleHeightRows = 0;
					int iRowCount = 0;
					// In SeriesType mode each series type gets one category row, placed before its
					// entries. A type counts only if at least one of its series is shown, and the
					// break makes sure it is counted once.
					if (legendBoxMarginSizeMethodAbstract.m_enumCategorization == LegendBox3DCategorization.SeriesType)
					{
						// The point line and bar lists are checked for null here. The waterfall,
						// grid and mesh lists below are used without that check.
						if (this.m_listPointLineSeries3D != null)
						{
							foreach (PointLineSeries3D pointLineSeriesThree in this.m_listPointLineSeries3D)
							{
								if (pointLineSeriesThree.m_bShowInLegendBox)
								{
									Views.ViewBase.CalcSeriesRowCountAndLegendLen(currencyCtrl, legendBoxMarginSizeMethodAbstract.m_itemSeparatorPointLineSeriesCategory, legendBoxSizeData, ref legendBoxSizeData.bLineSeriesExists, ref iRowCount);
									break;
								}
							}
						}
						if (this.m_listBarSeries3D != null)
						{
							foreach (BarSeries3D barSeriesThree in this.m_listBarSeries3D)
							{
								if (barSeriesThree.m_bShowInLegendBox)
								{
									Views.ViewBase.CalcSeriesRowCountAndLegendLen(currencyCtrl, legendBoxMarginSizeMethodAbstract.m_itemSeparatorBarSeriesCategory, legendBoxSizeData, ref legendBoxSizeData.bBarSeriesExists, ref iRowCount);
									break;
								}
							}
						}
						foreach (WaterfallSeries3D waterfallSeriesThree in this.m_listWaterfallSeries3D)
						{
							if (waterfallSeriesThree.m_bShowInLegendBox)
							{
								Views.ViewBase.CalcSeriesRowCountAndLegendLen(currencyCtrl, legendBoxMarginSizeMethodAbstract.m_itemSeparatorWaterfallSeriesCategory, legendBoxSizeData, ref legendBoxSizeData.bWaterfallSeriesExists, ref iRowCount);
								break;
							}
						}
						foreach (SurfaceGridSeries3D surfaceGridSeriesThree in this.m_listSurfaceGridSeries3D)
						{
							if (surfaceGridSeriesThree.m_bShowInLegendBox)
							{
								Views.ViewBase.CalcSeriesRowCountAndLegendLen(currencyCtrl, legendBoxMarginSizeMethodAbstract.m_itemSeparatorSurfaceGridSeriesCategory, legendBoxSizeData, ref legendBoxSizeData.bGridSeriesExists, ref iRowCount);
								break;
							}
						}
						foreach (SurfaceMeshSeries3D surfaceMeshSeriesThree in this.m_listSurfaceMeshSeries3D)
						{
							if (surfaceMeshSeriesThree.m_bShowInLegendBox)
							{
								Views.ViewBase.CalcSeriesRowCountAndLegendLen(currencyCtrl, legendBoxMarginSizeMethodAbstract.m_itemSeparatorSurfaceMeshSeriesCategory, legendBoxSizeData, ref legendBoxSizeData.bMeshSeriesExists, ref iRowCount);
								break;
							}
						}
						if (0 < iMaxTitleHeightRows)
							iMaxTitleHeightRows += 8;
					}

					// Vertical and HorizontalRowSpan stack entries in rows. Every visible series
					// adds one row on top of any category rows counted above.
					if (legendBoxMarginSizeMethodAbstract.m_layout == LegendBoxLayout.Vertical
						|| legendBoxMarginSizeMethodAbstract.m_layout == LegendBoxLayout.HorizontalRowSpan)
					{
						foreach (SeriesBase3D series3D in listSeries3D)
						{
							SeriesTitle3DBase title = null;
							if (series3D is SurfaceSeries3DBase)
								title = (series3D as SurfaceSeries3DBase).m_title;
							else if (series3D is BarSeries3D)
								title = (series3D as BarSeries3D).m_title;
							else if (series3D is PointLineSeries3D)
								title = (series3D as PointLineSeries3D).m_title;
							if (series3D.m_bShowInLegendBox)
							{
								iRowCount++;
								RectangleRD bounds = ViewBase.CalculateLegendBoxSymbolBoundsUsingThree(currencyCtrl, legendBoxMarginSizeMethodAbstract, legendBoxSizeData, title.m_strTitleText);
								// The scale width is reset before each series, so fTempScaleWidth2
								// ends up holding the value from the last visible series only.
								fTempScaleWidth2 = (int)legendBoxSizeData.iUnitValueColumnSpan;
								LightningChart.CalcSeriesMarginSize(legendBoxMarginSizeMethodAbstract, currencyCtrl, legendBoxSizeData.bDrawLineAndBarColor, ref fTempScaleWidth2, ref iMaxTitleWidth, ref iMaxTitleHeight, ref iMaxTitleWidthRows, ref iLargestLineWidth, ref iLargestLineHeight, ref legendBoxIdealRowCount, ref iMarkingHeight, series3D, ref bounds);
							}
						}
						// The row height used later is the larger of that scale width and the
						// title height rows.
						legendBoxSizeData.iMaxRowHeight = Math.Max((int)fTempScaleWidth2, iMaxTitleHeightRows);
						legendBoxSizeData.iBoundingColumnCount = iRowCount;
						legendBoxSizeData.iColumnSpan = 1;
						// Only HorizontalRowSpan wraps. It does so when the total height would
						// exceed the texture height limit. For example, a row height of 100 with 7
						// rows gives 700. With a limit of 256, that gives a span of ceil(700/256)
						// = 3.
						if (legendBoxSizeData.iMaxRowHeight * iRowCount > chart.maxTextureHeight && legendBoxMarginSizeMethodAbstract.m_layout == LegendBoxLayout.HorizontalRowSpan)
						{
							legendBoxSizeData.iColumnSpan = (int)Math.Ceiling((float)legendBoxSizeData.iMaxRowHeight * iRowCount / chart.maxTextureHeight);
							// The span is capped at the row count, so no column is left empty.
							if (legendBoxSizeData.iColumnSpan > iRowCount)
								legendBoxSizeData.iColumnSpan = iRowCount;
							// Rows per column use floor. The loop below then widens the span until
							// span times rows covers every row. In the example, floor(7/3) = 2 and
							// 2*3 = 6 < 7, so the span grows to 4.
							legendBoxSizeData.iBoundingColumnCount = (int)Math.Floor((float)iRowCount / legendBoxSizeData.iColumnSpan);
							// This guard stops the loop from running when there are zero rows per
							// column, because the product could then never reach iRowCount.
							if (0 < legendBoxSizeData.iBoundingColumnCount)
							{
								while (legendBoxSizeData.iBoundingColumnCount * legendBoxSizeData.iColumnSpan < iRowCount)
									legendBoxSizeData.iColumnSpan++;
							}
						}
					}
					else
					{
						// In the other layouts entries run side by side, so the total width is
						// built up per visible series.
						int symbolMaxWidth = 0;
						foreach (SeriesBase3D series3D in listSeries3D)
						{
							SeriesTitle3DBase title = null;
							if (series3D is SurfaceSeries3DBase)
								title = (series3D as SurfaceSeries3DBase).m_title;
							else if (series3D is BarSeries3D)
								title = (series3D as BarSeries3D).m_title;
							else if (series3D is PointLineSeries3D)
								title = (series3D as PointLineSeries3D).m_title;

							if (series3D.m_bShowInLegendBox)
							{
								RectangleRD bounds = ViewBase.CalculateLegendBoxSymbolBoundsUsingThree(currencyCtrl, legendBoxMarginSizeMethodAbstract, legendBoxSizeData, title.m_strTitleText);
								fTempScaleWidth2 = (int)legendBoxSizeData.iUnitValueColumnSpan;
								// The same variable is passed twice here, so both ref outputs
								// write into legendBoxIdealRowCount.
								LightningChart.CalcSeriesMarginSize(legendBoxMarginSizeMethodAbstract, currencyCtrl, legendBoxSizeData.bDrawLineAndBarColor, ref fTempScaleWidth2, ref iMaxTitleWidth, ref iMaxTitleHeight, ref iMaxTitleWidthRows, ref iLargestLineWidth, ref iLargestLineHeight, ref legendBoxIdealRowCount, ref legendBoxIdealRowCount, series3D, ref bounds);

								// Each entry takes the wider of its title width and the column
								// width.
								if (iMaxTitleWidth < legendBoxSizeData.iMaxColumnWidth)
									symbolMaxWidth += legendBoxSizeData.iMaxColumnWidth;
								else
									symbolMaxWidth += iMaxTitleWidth;
							}
						}

						// In SeriesType mode each category header that is present adds one column
						// width.
						int iMaxColumnWidth = 0;
						if (legendBoxMarginSizeMethodAbstract.m_enumCategorization == LegendBox3DCategorization.SeriesType)
						{
							if (this.m_listPointLineSeries3D != null && 0 < this.m_listPointLineSeries3D.Count && legendBoxSizeData.bLineSeriesExists)
								iMaxColumnWidth += legendBoxSizeData.iMaxColumnWidth;
							if (this.m_listBarSeries3D != null && 0 < this.m_listBarSeries3D.Count && legendBoxSizeData.bBarSeriesExists)
								iMaxColumnWidth += legendBoxSizeData.iMaxColumnWidth;
							if (0 < this.m_listWaterfallSeries3D.Count && legendBoxSizeData.bWaterfallSeriesExists)
								iMaxColumnWidth += legendBoxSizeData.iMaxColumnWidth;
							if (0 < this.m_listSurfaceGridSeries3D.Count && legendBoxSizeData.bGridSeriesExists)
								iMaxColumnWidth += legendBoxSizeData.iMaxColumnWidth;
							if (0 < this.m_listSurfaceMeshSeries3D.Count && legendBoxSizeData.bMeshSeriesExists)
								iMaxColumnWidth += legendBoxSizeData.iMaxColumnWidth;
						}
						int fWidthUpdate = (int)iMaxColumnWidth + symbolMaxWidth;
						legendBoxSizeData.iMaxRowHeight = Math.Max((int)fTempScaleWidth2, iMaxTitleHeightRows);
						// The span is the total width divided by the column width, with the
						// fraction cut off. For example, 1000 / 300 gives 3.
						legendBoxSizeData.iColumnSpan = (int)((float)fWidthUpdate / legendBoxSizeData.iMaxColumnWidth);
						// Only VerticalColumnSpan wraps, and only past the texture width limit.
						if (fWidthUpdate > chart.maxTextureWidth && legendBoxMarginSizeMethodAbstract.m_layout == LegendBoxLayout.VerticalColumnSpan)
						{
							// For example, a width of 5000 with a limit of 2048 gives ceil = 3
							// bounding columns. With a column width of 200, the span is 5000/3/200
							// = 8.
							legendBoxSizeData.iBoundingColumnCount = (int)Math.Ceiling((float)fWidthUpdate / chart.maxTextureWidth);
							legendBoxSizeData.iColumnSpan = (int)((float)fWidthUpdate / legendBoxSizeData.iBoundingColumnCount / legendBoxSizeData.iMaxColumnWidth);
							if (0 < legendBoxSizeData.iColumnSpan)
							{
								// The right side uses integer division, 5000/200 = 25. Since 3*8 =
								// 24 < 25, the count grows to 4 so that every column fits. The
								// guard prevents a loop with no end when the span is 0.
								while (legendBoxSizeData.iBoundingColumnCount * legendBoxSizeData.iColumnSpan < fWidthUpdate / legendBoxSizeData.iMaxColumnWidth)
									legendBoxSizeData.iBoundingColumnCount++;
							}
						}
					}
				}
			}

			// The final margins come from the row, column and span values settled above. This runs
			// even when there are no series.
			LegendBoxMarginCalculator.CalcLegendBoxMarginSize2(this.m_chart5 as LightningChart, legendBoxMarginSizeMethodAbstract, legendBoxSizeData.iBoundingColumnCount, legendBoxSizeData.iMaxRowHeight, legendBoxSizeData.iColumnSpan, legendBoxSizeData.iMaxColumnWidth, out legendBoxSizeData.iLegendBoxLeftMargin, out legendBoxSizeData.iLegendBoxTopMargin, out legendBoxSizeData.iLegendBoxRightMargin, out legendBoxSizeData.iLegendBoxBottomMargin, legendBoxSizeData.iTextRightMargin);

			return legendBoxSizeData;
		}

		public override string ToString()
		{
			return GetType().Name;
		}
		#region Methods

		internal override void CreateDataCursor()
		{
			// Every view starts with its own data cursor, created after construction.
			m_dataCursor = new DataCursor3D(this);
		}

		internal void m_dataCursorSet(DataCursor3D parameters)
		{
			// The old cursor is disposed only when it is replaced by a different object. Setting
			// the same cursor again keeps it alive. Passing null disposes the current cursor and
			// leaves none.
			if (m_dataCursor != null && m_dataCursor != parameters)
				m_dataCursor.Dispose();
			m_dataCursor = parameters;
			// The new cursor is told its owner so that it can follow this view.
			if (m_dataCursor != null)
				m_dataCursor.SetSubNodeOwners(this);
		}

		internal override DataCursor.DataCursor GetDataCursor()
		{
			return m_dataCursor;
		}

		private void ViewOptionsChanged(bool parameters)
		{
			// Forwards view changes to the cursor, if there is one.
			if (m_dataCursor != null)
				m_dataCursor.ViewChanged(parameters);
		}
		#endregion Methods



		#region Properties

		static void OnXAxisPrimaryChanged(DependencyObject parameters, DependencyPropertyChangedEventArgs e)
		{
			// Setting the same axis again is ignored and causes no redraw. Otherwise the axis is
			// swapped and a redraw is requested.
			View3D instance = (View3D)parameters;
			AxisX3D axis = (AxisX3D)e.NewValue;
			if (instance.m_XAxisPrimary3D == axis)
				return;
			instance.m_XAxisPrimaryThreeChanged(axis);
			instance.InvalidateChart(0u, null);

		}

		static void OnXAxisSecondaryInstance1Changed(DependencyObject parameters, DependencyPropertyChangedEventArgs e)
		{
			View3D instance = (View3D)parameters;
			AxisX3D axis = (AxisX3D)e.NewValue;
			if (instance.m_XAxisSecondary3D == axis)
				return;
			instance.m_XAxisSecondary3DChanged(axis);
			instance.InvalidateChart(0u, null);
		}

		static void OnYAxisPrimaryInstance1Changed(DependencyObject parameters, DependencyPropertyChangedEventArgs e)
		{
			View3D instance = (View3D)parameters;
			AxisY3D axis = (AxisY3D)e.NewValue;
			if (instance.m_YAxisPrimary3D == axis)
				return;
			instance.m_YAxisPrimary3DChanged(axis);
			instance.InvalidateChart(0u, null);

		}

		static void OnYAxisSecondaryInstance1Changed(DependencyObject parameters, DependencyPropertyChangedEventArgs e)
		{
			View3D instance = (View3D)parameters;
			AxisY3D axis = (AxisY3D)e.NewValue;
			if (instance.m_YAxisSecondary3D == axis)
				return;
			instance.m_YAxisSecondary3DChanged(axis);
			instance.InvalidateChart(0u, null);
		}

		static void OnZAxisPrimaryInstance1Changed(DependencyObject parameters, DependencyPropertyChangedEventArgs e)
		{
			View3D instance = (View3D)parameters;
			AxisZ3D axis = (AxisZ3D)e.NewValue;
			if (instance.m_ZAxisPrimary3D == axis)
				return;
			instance.m_ZAxisPrimary3DChanged(axis);
			instance.InvalidateChart(0u, null);

		}

		static void OnZAxisSecondaryInstance1Changed(DependencyObject parameters, DependencyPropertyChangedEventArgs e)
		{
			View3D instance = (View3D)parameters;
			AxisZ3D axis = (AxisZ3D)e.NewValue;
			if (instance.m_ZAxisSecondary3D == axis)
				return;
			instance.m_ZAxisSecondary3DChanged(axis);
			instance.InvalidateChart(0u, null);

		}

		static void OnWallYZInstanceOneChanged(DependencyObject parameters, DependencyPropertyChangedEventArgs e)
		{
			View3D instance = (View3D)parameters;
			WallYZ wall = (WallYZ)e.NewValue;
			// A null wall is always processed, even when the stored wall is also null. Only an
			// identical non-null wall is skipped.
			if (instance.m_wallLeft == wall && wall != null)
				return;
			instance.m_wallLeftChanged(wall);
			instance.InvalidateChart(0u, null);
		}

		static void s_OnWallYZRightChanged(DependencyObject parameters, DependencyPropertyChangedEventArgs e)
		{
			View3D instance = (View3D)parameters;
			WallYZ wall = (WallYZ)e.NewValue;
			if (instance.m_wallRight == wall && wall != null)
				return;
			instance.m_wallRightChanged(wall);
			instance.InvalidateChart(0u, null);

		}

		static void OnWallXYBackChanged(DependencyObject parameters, DependencyPropertyChangedEventArgs e)
		{
			View3D instance = (View3D)parameters;
			WallXY wall = (WallXY)e.NewValue;
			if (instance.m_wallBack == wall && wall != null)
				return;
			instance.m_wallBackChanged(wall);
			instance.InvalidateChart(0u, null);

		}

		static void OnWallXYFrontChanged(DependencyObject parameters, DependencyPropertyChangedEventArgs e)
		{
			View3D instance = (View3D)parameters;
			WallXY wall = (WallXY)e.NewValue;
			if (instance.m_wallFront == wall && wall != null)
				return;
			instance.m_wallFrontChanged(wall);
			instance.InvalidateChart(0u, null);

		}

		static void OnWallXZTopChanged(DependencyObject parameters, DependencyPropertyChangedEventArgs e)
		{
			View3D instance = (View3D)parameters;
			WallXZ wall = (WallXZ)e.NewValue;
			if (instance.m_wallTop == wall && wall != null)
				return;
			instance.m_wallTopChanged(wall);
			instance.InvalidateChart(0u, null);

		}

		static void s_OnWallXZBottomChanged(DependencyObject parameters, DependencyPropertyChangedEventArgs e)
		{
			View3D instance = (View3D)parameters;
			WallXZ wall = (WallXZ)e.NewValue;
			if (instance.m_wallBottom == wall && wall != null)
				return;
			instance.m_wallBottomChanged(wall);
			instance.InvalidateChart(0u, null);

		}

		static void OnClipDrawingOnAxesRangeChanged(DependencyObject parameters, DependencyPropertyChangedEventArgs e)
		{
			View3D instance = (View3D)parameters;
			bool clipOutsideRange = (bool)e.NewValue;
			// The clip flag is stored before m_clipOutsideRangeModified runs, so that method sees
			// the new value.
			if (instance.m_bClipDrawingOnAxesRange == clipOutsideRange)
				return;
			instance.m_bClipDrawingOnAxesRange = clipOutsideRange;
			instance.m_clipOutsideRangeModified();
			instance.InvalidateChart(0u, null);
		}



		static void OnSeriesChanged2(DependencyObject parameters, DependencyPropertyChangedEventArgs e)
		{
			View3D instance = (View3D)parameters;
			FrameBox seriesCollection = (FrameBox)e.NewValue;
			// Objects are compared by reference. Replacing the frame box stores it without
			// requesting a redraw.
			if ((object)instance.m_frameBox5 == (object)seriesCollection)
				return;
			instance.m_frameBox5 = seriesCollection;
		}

		static void s_OnSurfaceMesh3DSeriesChanged(DependencyObject parameters, DependencyPropertyChangedEventArgs e)
		{
			View3D instance = parameters as View3D;
			Series3D.SurfaceMeshSeries3DCollection newSeriesCollection = e.NewValue as Series3D.SurfaceMeshSeries3DCollection;
			Series3D.SurfaceMeshSeries3DCollection oldSeriesCollection = e.OldValue as Series3D.SurfaceMeshSeries3DCollection;
			// The replaced collection loses its owner and stops listening first, so its later
			// changes no longer reach this view. The new collection then takes this view as owner,
			// starts listening, and each of its items is given this owner. If old and new are the
			// same object, nothing happens.
			if ((object)oldSeriesCollection != (object)newSeriesCollection)
			{
				instance.m_listSurfaceMeshSeries3D = newSeriesCollection;
				if ((object)oldSeriesCollection != null)
				{
					oldSeriesCollection.m_wrOwner.Target = null;

					oldSeriesCollection.StopListeningForChanges();

				}
				if ((object)newSeriesCollection != null)
				{
					newSeriesCollection.m_wrOwner.Target = instance;

					newSeriesCollection.StartListeningForChanges();

					foreach (SurfaceMeshSeries3D series in newSeriesCollection)
						series.SetSubNodeOwners(instance);
				}
				instance.InvalidateChart(0u, null);
			}
		}

		static void s_OnSurfaceGrid3DSeriesChanged(DependencyObject parameters, DependencyPropertyChangedEventArgs e)
		{
			View3D instance = parameters as View3D;
			Series3D.SurfaceGridSeries3DCollection newSeriesCollection = e.NewValue as Series3D.SurfaceGridSeries3DCollection;
			Series3D.SurfaceGridSeries3DCollection oldSeriesCollection = e.OldValue as Series3D.SurfaceGridSeries3DCollection;
			if ((object)oldSeriesCollection != (object)newSeriesCollection)
			{
				instance.m_listSurfaceGridSeries3D = newSeriesCollection;
				if ((object)oldSeriesCollection != null)
				{
					oldSeriesCollection.m_wrOwner.Target = null;

					oldSeriesCollection.StopListeningForChanges();

				}
				if ((object)newSeriesCollection != null)
				{
					newSeriesCollection.m_wrOwner.Target = instance;

					newSeriesCollection.StartListeningForChanges();

					foreach (SurfaceGridSeries3D series in newSeriesCollection)
						series.SetSubNodeOwners(instance);
				}
				instance.InvalidateChart(0u, null);
			}
		}

		static void s_OnWaterfallSeriesChanged(DependencyObject parameters, DependencyPropertyChangedEventArgs e)
		{
			View3D instance = parameters as View3D;
			Series3D.WaterfallSeries3DCollection newSeriesCollection = e.NewValue as Series3D.WaterfallSeries3DCollection;
			Series3D.WaterfallSeries3DCollection oldSeriesCollection = e.OldValue as Series3D.WaterfallSeries3DCollection;
			if ((object)oldSeriesCollection != (object)newSeriesCollection)
			{
				instance.m_listWaterfallSeries3D = newSeriesCollection;
				if ((object)oldSeriesCollection != null)
				{
					oldSeriesCollection.m_wrOwner.Target = null;
					oldSeriesCollection.StopListeningForChanges();

				}
				if ((object)newSeriesCollection != null)
				{
					newSeriesCollection.m_wrOwner.Target = instance;
					newSeriesCollection.StartListeningForChanges();
					foreach (WaterfallSeries3D series in newSeriesCollection)
						series.SetSubNodeOwners(instance);
				}
				instance.InvalidateChart(0u, null);
			}
		}


		static void s_OnPointLineSeriesChanged(DependencyObject parameters, DependencyPropertyChangedEventArgs e)
		{
			View3D instance = parameters as View3D;
			Series3D.PointLineSeries3DCollection newSeriesCollection = e.NewValue as Series3D.PointLineSeries3DCollection;
			Series3D.PointLineSeries3DCollection oldSeriesCollection = e.OldValue as Series3D.PointLineSeries3DCollection;
			// Unlike the other collection handlers, this one also checks that the instance is not
			// null.
			if ((object)oldSeriesCollection != (object)newSeriesCollection && instance != null)
			{
				instance.m_listPointLineSeries3D = newSeriesCollection;
				if ((object)oldSeriesCollection != null)
				{
					oldSeriesCollection.m_wrOwner.Target = null;
					oldSeriesCollection.StopListeningForChanges();
				}
				if ((object)newSeriesCollection != null)
				{
					newSeriesCollection.m_wrOwner.Target = instance;
					newSeriesCollection.StartListeningForChanges();
					foreach (PointLineSeries3D series in newSeriesCollection)
						series.SetSubNodeOwners(instance);
				}
				instance.InvalidateChart(0u, null);
			}
		}

		static void s_OnBarSeriesChanged(DependencyObject parameters, DependencyPropertyChangedEventArgs e)
		{
			View3D instance = parameters as View3D;
			Series3D.BarSeries3DCollection newSeriesCollection = e.NewValue as Series3D.BarSeries3DCollection;
			Series3D.BarSeries3DCollection oldSeriesCollection = e.OldValue as Series3D.BarSeries3DCollection;
			if ((object)oldSeriesCollection != (object)newSeriesCollection)
			{
				instance.m_listBarSeries3D = newSeriesCollection;
				if ((object)oldSeriesCollection != null)
				{
					oldSeriesCollection.m_wrOwner.Target = null;
					oldSeriesCollection.StopListeningForChanges();

				}
				if ((object)newSeriesCollection != null)
				{
					newSeriesCollection.m_wrOwner.Target = instance;
					newSeriesCollection.StartListeningForChanges();
					foreach (BarSeries3D series in newSeriesCollection)
						series.SetSubNodeOwners(instance);
				}
				instance.InvalidateChart(0u, null);
			}
		}

		static void OnModelsChanged(DependencyObject parameters, DependencyPropertyChangedEventArgs e)
		{
			View3D instance = parameters as View3D;
			MeshModelCollection newModelCollection = e.NewValue as MeshModelCollection;
			MeshModelCollection oldModelCollection = e.OldValue as MeshModelCollection;
			if ((object)oldModelCollection != (object)newModelCollection)
			{
				instance.m_listMeshModels = newModelCollection;
				if ((object)oldModelCollection != null)
				{
					oldModelCollection.m_wrOwner.Target = null;
					oldModelCollection.StopListeningForChanges();

				}
				if ((object)newModelCollection != null)
				{
					newModelCollection.m_wrOwner.Target = instance;
					newModelCollection.StartListeningForChanges();
					foreach (MeshModel model in newModelCollection)
						model.SetSubNodeOwners(instance);
				}
				instance.InvalidateChart(0u, null);
			}
		}

		static void s_OnRectanglesChanged(DependencyObject parameters, DependencyPropertyChangedEventArgs e)
		{
			View3D instance = parameters as View3D;
			Rectangle3DCollection newRectangleCollection = e.NewValue as Rectangle3DCollection;
			Rectangle3DCollection oldRectangleCollection = e.OldValue as Rectangle3DCollection;
			if ((object)oldRectangleCollection != (object)newRectangleCollection)
			{
				instance.m_listRectangles = newRectangleCollection;
				if ((object)oldRectangleCollection != null)
				{
					oldRectangleCollection.m_wrOwner.Target = null;
					oldRectangleCollection.StopListeningForChanges();

				}
				if ((object)newRectangleCollection != null)
				{
					newRectangleCollection.m_wrOwner.Target = instance;
					newRectangleCollection.StartListeningForChanges();
					foreach (Rectangle3D rectangle in newRectangleCollection)
						rectangle.SetSubNodeOwners(instance);
				}
				instance.InvalidateChart(0u, null);
			}
		}

		static void s_OnCollectionChanged(DependencyObject parameters, DependencyPropertyChangedEventArgs e)
		{
			View3D instance = parameters as View3D;
			Annotation3DCollection newAnnotationCollection = e.NewValue as Annotation3DCollection;
			Annotation3DCollection oldAnnotationCollection = e.OldValue as Annotation3DCollection;
			if ((object)oldAnnotationCollection != (object)newAnnotationCollection)
			{
				instance.m_listAnnotations = newAnnotationCollection;
				if ((object)oldAnnotationCollection != null)
				{
					oldAnnotationCollection.m_wrOwner.Target = null;
					oldAnnotationCollection.StopListeningForChanges();

				}
				if ((object)newAnnotationCollection != null)
				{
					newAnnotationCollection.m_wrOwner.Target = instance;
					newAnnotationCollection.StartListeningForChanges();
					foreach (ElvaRo.WPF.ChartingMVVM.Annotations.Annotation3D annotationThreeD in newAnnotationCollection)
						annotationThreeD.SetSubNodeOwners(instance);
				}
				instance.InvalidateChart(0u, null);
			}
		}

		static void OnPolygonsChanged(DependencyObject parameters, DependencyPropertyChangedEventArgs e)
		{
			View3D instance = parameters as View3D;
			Polygon3DCollection newcollection = e.NewValue as Polygon3DCollection;
			Polygon3DCollection oldParticipants = e.OldValue as Polygon3DCollection;
			if ((object)oldParticipants != (object)newcollection)
			{
				instance.m_listPolygons = newcollection;
				if ((object)oldParticipants != null)
				{
					oldParticipants.m_wrOwner.Target = null;
					oldParticipants.StopListeningForChanges();

				}
				if ((object)newcollection != null)
				{
					newcollection.m_wrOwner.Target = instance;
					newcollection.StartListeningForChanges();
					foreach (Polygon3D polygonThree in newcollection)
						polygonThree.SetSubNodeOwners(instance);
				}
				instance.InvalidateChart(0u, null);
			}
		}

		internal static void OnLightsChanged(DependencyObject parameters, DependencyPropertyChangedEventArgs e)
		{
			View3D instance = parameters as View3D;
			Light3DCollection newCollection = e.NewValue as Light3DCollection;
			Light3DCollection oldCollection = e.OldValue as Light3DCollection;
			if ((object)oldCollection != (object)newCollection)
			{
				instance.m_listLights = newCollection;
				if ((object)oldCollection != null)
				{
					oldCollection.m_wrOwner.Target = null;
					oldCollection.StopListeningForChanges();

				}
				if ((object)newCollection != null)
				{
					newCollection.m_wrOwner.Target = instance;
					newCollection.StartListeningForChanges();
					foreach (Light3D polygonThree in newCollection)
						polygonThree.SetSubNodeOwners(instance);
				}
				// Lights are the only collection whose change sets m_frameBox11UpToDate, and it is
				// set before the redraw request.
				instance.m_frameBox11UpToDate = true;
				instance.InvalidateChart(0u, null);
			}
		}

		static void s_OnDisplayOptionsTwoChanged(DependencyObject parameters, DependencyPropertyChangedEventArgs e)
		{
			View3D instance = (View3D)parameters;
			BarViewOptions3D displayOptions = (BarViewOptions3D)e.NewValue;
			if (instance.m_barViewOptions == displayOptions)
				return;
			// Display option changes also notify the view options change handler with false,
			// before the redraw.
			instance.m_barViewOptionChanged(displayOptions);
			instance.m_viewOptionsChanged(false);
			instance.InvalidateChart(0u, null);
		}
		static void s_OnDisplayOptionsThreeChanged(DependencyObject parameters, DependencyPropertyChangedEventArgs e)
		{
			View3D instance = (View3D)parameters;
			OrientationArrowsOptions3D displayOptions = (OrientationArrowsOptions3D)e.NewValue;
			if (instance.m_orientationArrowsOptions == displayOptions)
				return;
			instance.m_orientationArrowsOptionChanged(displayOptions);
			instance.m_viewOptionsChanged(false);
			instance.InvalidateChart(0u, null);
		}

		static void OnLegendBoxChanged(DependencyObject parameters, DependencyPropertyChangedEventArgs e)
		{
			View3D instance = (View3D)parameters;
			LegendBox3D legendBox = (LegendBox3D)e.NewValue;
			// The legend box is processed even when both the new and the stored value are null.
			// Only setting the same non-null box again is skipped.
			if (instance.m_legendBox3D == legendBox && legendBox != null)
				return;
			instance.m_legendBox3DChanged(legendBox);
			instance.InvalidateChart(0u, null);
		}

		internal static void s_OnZoomPanOptionsChanged(DependencyObject parameters, DependencyPropertyChangedEventArgs e)
		{
			View3D instance = (View3D)parameters;
			ZoomPanOptions3D zoomBand = (ZoomPanOptions3D)e.NewValue;
			// Zoom and pan options follow the same rule: null is always processed, and only the
			// same non-null object is skipped.
			if (instance.m_zoomPanOptions == zoomBand && zoomBand != null)
				return;
			instance.m_zoomPanOptions3DChanged(zoomBand);
			instance.InvalidateChart(0u, null);

		}
		#endregion Properties
	}
}
