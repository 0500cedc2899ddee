/*
 * Draws the Smith view's line series, axis shapes, event markers, annotations and legend box, and
 * runs the per-frame XY view rendering pass, all through the shared render device m_rd. Each Smith
 * routine follows the same pattern: muegn attaches an item to its owner, visible items are
 * gathered into jjkoa shape lists, and a list goes to m_rd.mttdr in a single call. Clipping is
 * state held on m_rd. Routines set a clip rectangle or path before drawing and restore or clear it
 * afterwards, so a later step starts from a known clip. mtvnj fixes the XY order: layout, axis
 * preparation, maps and image layers, grids, series, overlays, then resetting the per-frame flags
 * that the next pass reads.
 */
namespace ElvaRo.WPF.ChartingMVVM
{
    using System;
    using System.Linq;
    using System.Collections.Generic;

    using System.Windows;
    using System.Windows.Controls;

    using ElvaRo.WPF.ChartingMVVM.Axes;
    using ElvaRo.WPF.ChartingMVVM.Views;
    using ElvaRo.WPF.ChartingMVVM.Titles;
    using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
    using ElvaRo.WPF.ChartingMVVM.Views.ViewRound;
    using ElvaRo.WPF.ChartingMVVM.Views.View3D;
    using ElvaRo.WPF.ChartingMVVM.Views.ViewSmith;
    using ElvaRo.WPF.ChartingMVVM.EventMarkers;
    using ElvaRo.WPF.ChartingMVVM.Annotations;
    using ElvaRo.WPF.ChartingMVVM.SeriesRound;
    using ElvaRo.WPF.ChartingMVVM.SeriesXY;
    using ElvaRo.RenderingDefinitions;
    
	public sealed partial class LightningChart : 
		ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
	{
		#region Rendering

		#region Smith

        /// <summary>
        /// Renders every visible Smith line series bound to the view's axis. A highlighted series
        /// is drawn with a temporarily changed line color, which is put back after drawing, and
        /// mtyin carries the highlight state to the next pass. Example: a series highlighted in one
        /// pass and not in the next still has mtyin true from the first pass. So mtyqa(0.0) runs
        /// once more, and mtyin is then set to false, which stops further calls.
        /// </summary>
        private void mtvnd()
		{
            // a becomes non-null only when mtxni.mtsbb is a round series, and then each series
            // drawn below reruns mtyqa.
            SeriesBaseRound a = null;
			if (this.m_viewSmith.mtxni.mtsbb is SeriesBaseRound)
				a = (SeriesBaseRound) this.m_viewSmith.mtxni.mtsbb;
			
			AxisSmith axisSmith = this.m_viewSmith.Axis;
			
			// With the axis hidden its muday shapes are emptied, so mtvne draws nothing from that
			// list.
			if (!axisSmith.Visible)
				axisSmith.muday.Clear();

			foreach (SeriesSmith.SeriesBaseSmith seriesBaseSmith in this.m_viewSmith.m_listSmithLineSeries)
			{
				if (seriesBaseSmith.m_bVisible && seriesBaseSmith.mtwmy == axisSmith)
				{
					if (seriesBaseSmith != null)
						seriesBaseSmith.muegn(this.m_viewSmith);
					bool b1 = false;
					// colorRD1 keeps the series' own line color so it can be restored after
					// drawing. Violet is only a starting value that is replaced whenever b2 is
					// true.
					ElvaRo.RenderingDefinitions.ColorRD colorRD1 = ElvaRo.RenderingDefinitions.ColorRD.Violet;
					bool b2 = seriesBaseSmith.IsHighlighted();
					if (b2)
					{
						b1 = true;
						colorRD1 = seriesBaseSmith.m_lineStyle.mtsnw;
						ElvaRo.RenderingDefinitions.ColorRD color;
						// Blink mode counts a step on mtuqz and uses mtuqh, while other highlight
						// modes use a fixed default color. Either way mtups marks the series as
						// highlighted.
						if (seriesBaseSmith.m_mouseHighlight == Highlight.Blink)
						{
							this.mtuqz += 1;
							seriesBaseSmith.mtups = true;
							color = this.mtuqh;
						}
						else
						{
							seriesBaseSmith.mtups = true;
							color = jjkrh.mttis(DefaultColors.mtujj);
						}
						// The highlight color is combined with the original color through mtssg
						// with 50.0. The original is written back once the lines and title are
						// drawn.
						seriesBaseSmith.m_lineStyle.mtsnw = colorRD1.mtssg(color, 50.0);
					}
					else
						seriesBaseSmith.mtups = false;
					if (seriesBaseSmith.mtyin || a != null || b2)
						seriesBaseSmith.mtyqa(0.0);
					// The clip path comes from the axis. The mttdh/mttdg calls that install it are
					// paired with mttdk after the title, so the clip covers the lines and the
					// title together.
					if (seriesBaseSmith.ClipInsideGraph)
					{
						jjksk oClippingPath = this.ViewSmith.mtyjy(axisSmith, true, false);
						this.m_rd.mttdh(this.mtuuc, 0);
						this.m_rd.mttdg(oClippingPath);
					}
					// Antialiasing is on only for LineAntialias.Normal. It is switched off again
					// right after the two shape sets are drawn, so the title is drawn without it.
					this.m_rd.mtten(seriesBaseSmith.m_lineStyle.m_enumAntiAliasing == LineAntialias.Normal);
					if (seriesBaseSmith.muaro != null)
						this.m_rd.mttde(seriesBaseSmith.muaro);
					if (seriesBaseSmith.muarp != null)
						this.m_rd.mttde(seriesBaseSmith.muarp);
					this.m_rd.mtten(false);
					if (seriesBaseSmith.m_title.m_bVisible)
					{
						if (seriesBaseSmith.m_title != null)
							seriesBaseSmith.m_title.muegn(seriesBaseSmith);
						this.mtvmv(axisSmith, seriesBaseSmith);
					}
					if (b2)
						seriesBaseSmith.m_lineStyle.mtsnw = colorRD1;
					if (seriesBaseSmith.ClipInsideGraph)
						this.m_rd.mttdk();
					// mtyin is written after drawing so the next pass can see whether this one
					// drew highlighted.
					seriesBaseSmith.mtyin = b1;
				}
			}
		}

        /// <summary>
        /// Draws the Smith axis's two prepared shape lists, skipping either one that is null.
        /// </summary>
        private void mtvne()
		{
			AxisSmith axisSmith = this.m_viewSmith.Axis;
			
			if (axisSmith.muday != null)
				this.m_rd.mttdr(axisSmith.muday, false);
			if (axisSmith.mudaz != null)
				this.m_rd.mttdr(axisSmith.mudaz, false);
		}

        /// <summary>
        /// Gathers shapes for every visible Smith event marker into one list and sends them to the
        /// render device in a single mttdr call. The call is skipped when no marker adds shapes.
        /// </summary>
        private void mtvnf()
		{
			List<jjkoa> listShapeStyle = new List<jjkoa>();

			PointFloat pointFloat1 = new PointFloat(0.5f, 0.5f);
			
			// When mtyki is set, mueho runs before any marker is placed.
			if (this.m_viewSmith.mtyki)
				m_viewSmith.mueho();
			
			foreach (RoundEventMarkerBase roundEventMarkerBase in this.m_viewSmith.m_listEventMarkers)
			{
				if (roundEventMarkerBase != null)
					roundEventMarkerBase.muegn(this.m_viewSmith);
				if (roundEventMarkerBase.m_bVisible)
				{
					// Each marker fills its own list, which is then appended, so mtvng only ever
					// sees that marker's shapes.
					List<jjkoa> listShapeStyle2 = new List<jjkoa>();
					mtvng((roundEventMarkerBase as SmithEventMarker), listShapeStyle2, pointFloat1);
					listShapeStyle.AddRange(listShapeStyle2);
				}
			}

			if (listShapeStyle.Count > 0)
				this.m_rd.mttdr(listShapeStyle, false);
		}

        /// <summary>
        /// Adds the point shape for one marker and records its screen position. Markers flagged
        /// mtqxf are skipped. With ClipInsideGraph set, the position is converted by mtyjr and the
        /// result of mtsmv is compared with 1.0. Anything above 1.0 leaves the marker out and keeps
        /// its stored position unchanged.
        /// </summary>
        private void mtvng(SmithEventMarker marker, List<jjkoa> shapes, PointFloat point)
		{
			if (marker.mtqxf)
				return;
			// The offset is converted by jjkrh.mttkk and added to the marker's base position
			// mucdz.
			ElvaRo.RenderingDefinitions.PointFloat position = marker.mucdz + jjkrh.mttkk(marker.m_offset);
			if (marker.ClipInsideGraph)
			{
				if (this.ViewSmith.mtyjr(position, false).mttkk().mtsmv() > 1.0)
					return;
			}
			mtvsv<PointShapeStyle>(position.X, position.Y, marker, 0, ref shapes, false, true, null);

			// mucda and mucdb take muccy truncated toward zero, e.g. 120.8 becomes 120.
			marker.mucda = (int) marker.muccy.X;
			marker.mucdb = (int) marker.muccy.Y;
		}

        /// <summary>
        /// Collects shapes of visible annotations that have an mtwmy owner through mtvmw and draws
        /// them with one mttdr call. A null annotation list means nothing is drawn.
        /// </summary>
        private void mtvnh()
		{
			if (this.m_viewSmith.m_listAnnotations == null)
				return;
			List<jjkoa> listShapeStyle = new List<jjkoa>();
			foreach (AnnotationBase annotationBase in this.m_viewSmith.m_listAnnotations)
			{
				if (annotationBase != null)
					annotationBase.muegn(this.m_viewSmith);
				if (annotationBase.m_bVisible && annotationBase.mtwmy != null)
					mtvmw(annotationBase, ref listShapeStyle);
			}
			this.m_rd.mttdr(listShapeStyle, false);
		}

        /// <summary>
        /// Draws the Smith legend box and its entries. Entries come from mueht, filtered to items
        /// not flagged mtqxf, marked Visible and enabled, then ordered by mtwgj. list holds one
        /// jjktx per entry with its title text, and list2 holds the matching series object at the
        /// same index. num2 walks the cells of list. num advances only when a cell reports
        /// itemDrawn, and list2[num] supplies the series for color and symbol.
        /// </summary>
        private void mtvni(jjkul layoutInfo)
		{
			if (m_rd == null || m_viewSmith.m_legendBox == null)
				return;
			if (!m_viewSmith.m_legendBox.m_bVisible)
				return;
			// Antialiasing is turned off for the whole legend.
			m_rd.mtten(false);
			LegendBoxRound round = m_viewSmith.m_legendBox;
			if (round != null)
				round.muegn(m_viewSmith);

			mtved(round, layoutInfo.mtwgg, layoutInfo.mtwvj, layoutInfo.mtwvk, layoutInfo.mtwvl, layoutInfo.mtwvm, false);
			int num = 0;
			List<jjktx> list = new List<jjktx>();
			List<Object> list2 = new List<Object>();
			int num2 = 0;
			var roundItemBaseList = m_viewSmith.mueht();
			if (roundItemBaseList.Count > 0)
			{
				foreach (SeriesBaseRound seriesBaseRound in
					from  item in roundItemBaseList
					where item.mtqxf == false && item.mtwgi == LegendItemVisibility.Visible && item.m_legendItemEnabled == LegendItemEnabled.Enabled
					orderby item.mtwgj
					select item)
				{
					if (seriesBaseRound.mtqxf)
						return;
					list.Add(new jjktx(seriesBaseRound.m_title.m_strTitleText, RectangleRD.Empty, false));
					list2.Add(seriesBaseRound);
				}
				PointInt cellPosition = default(PointInt);
				// Horizontal layouts use mtwvn for the outer loop and mtwvp for the inner loop.
				// The vertical branch swaps the two counts and the i/j arguments.
				if (round.m_layout == LegendBoxLayout.Horizontal || round.m_layout == LegendBoxLayout.HorizontalRowSpan)
				{
					// Scroll offsets are the scroll bars' values truncated to int, or 0 when a bar
					// does not exist.
					int horizontalScroll = (round.m_horizontalScrollBar != null) ? ((int) round.m_horizontalScrollBar.Value) : 0;
					int verticalScroll = (round.m_verticalScrollBar != null) ? ((int) round.m_verticalScrollBar.Value) : 0;
					List<jjkoa> shapes = new List<jjkoa>();
					
					bool itemDrawn;
					for (int i = 0; i < layoutInfo.mtwvn; i++)
					{
						for (int j = 0; j < layoutInfo.mtwvp; j++)
						{
							// Once every entry is placed, each inner loop breaks at once, so cells
							// after the last entry stay empty.
							if (num2 >= list.Count)
								break;
							// Entries flagged mtwtm are laid out by mtvds, which reports through
							// itemDrawn whether the entry counts as drawn. Other entries are
							// always counted as drawn.
							if (list[num2].mtwtm)
							{
								mtvds(round, layoutInfo.mtwgg, layoutInfo.mtwvj, j, i, layoutInfo.mtwvq, layoutInfo.mtwvo, horizontalScroll, verticalScroll, layoutInfo.mtwvm, layoutInfo.mtwwe, round.mtxtd, list, num2, out itemDrawn, shapes);
							}
							else
							{
								itemDrawn = true;
								ElvaRo.RenderingDefinitions.ColorRD color = round.mtxfu;
								// With m_bUseSeriesTitlesColors the text takes the series title
								// color. Otherwise, or when list2[num] is not a SeriesBaseRound,
								// it uses mtxfu.
								if (round.m_bUseSeriesTitlesColors)
								{
									SeriesBaseRound series = list2[num] as SeriesBaseRound;
									if (series != null)
										color = series.m_title.mtsnw;
								}
								int textLeft;
								int textTop;
								int symbolLeft;
								int symbolTop;
								int symbolWidth;
								int symbolHeight;
								int cellWidth;
								int cellHeight;
								mtvdg(round, layoutInfo.mtwgg, layoutInfo.mtwvj, layoutInfo.mtwvm, horizontalScroll, verticalScroll, i, j, layoutInfo.mtwvo, layoutInfo.mtwvq, layoutInfo.mtwvr, false, false, out textLeft, out textTop, out symbolLeft, out symbolTop, out symbolWidth, out symbolHeight, out cellWidth, out cellHeight, ref cellPosition);
								mtvmu(this.m_viewSmith.m_legendBox, list2[num], list[num2].mtsnq, color, layoutInfo.mtwwe, symbolLeft, symbolTop, round.mtxgo, symbolWidth, symbolHeight, round.mtxfz, round.mtxga, textLeft, textTop, round.m_bShowCheckboxes, ref shapes);
							}
							if (itemDrawn)
								++num;
							++num2;
						}
					}
					// Shapes are drawn only inside the legend rectangle from mtvtc. If its width
					// or height is zero or negative, nothing is drawn. The clip read by mttdu
					// beforehand is reinstated afterwards.
					ElvaRo.RenderingDefinitions.RectangleRD clipRect = mtvtc(round, false);
					if (clipRect.Height > 0.0 && clipRect.Width > 0.0)
					{
						ElvaRo.RenderingDefinitions.RectangleRD oClippingRectangle = m_rd.mttdu();
						m_rd.mttdv(clipRect);
						m_rd.mttdr(shapes, false);
						m_rd.mttdv(oClippingRectangle);
					}
				}
				else if (round.m_layout == LegendBoxLayout.Vertical || round.m_layout == LegendBoxLayout.VerticalColumnSpan)
				{
					int horizontalScroll = (round.m_horizontalScrollBar != null) ? ((int) round.m_horizontalScrollBar.Value) : 0;
					int verticalScroll = (round.m_verticalScrollBar != null) ? ((int) round.m_verticalScrollBar.Value) : 0;
					List<jjkoa> shapes = new List<jjkoa>();
					bool itemDrawn;
					for (int i = 0; i < layoutInfo.mtwvp; i++)
					{
						for (int j = 0; j < layoutInfo.mtwvn; j++)
						{
							if (num2 >= list.Count)
								break;
							if (list[num2].mtwtm)
							{
								mtvds(round, layoutInfo.mtwgg, layoutInfo.mtwvj, i, j, layoutInfo.mtwvq, layoutInfo.mtwvo, horizontalScroll, verticalScroll, layoutInfo.mtwvm, layoutInfo.mtwwe, round.mtxtd, list, num2, out itemDrawn, shapes);
							}
							else
							{
								itemDrawn = true;
								ElvaRo.RenderingDefinitions.ColorRD color = round.mtxfu;
								if (round.m_bUseSeriesTitlesColors)
								{
									SeriesBaseRound series = list2[num] as SeriesBaseRound;
									if (series != null)
										color = series.m_title.mtsnw;
								}
								int textLeft;
								int textTop;
								int symbolLeft;
								int symbolTop;
								int symbolWidth;
								int symbolHeight;
								int cellWidth;
								int cellHeight;
								mtvdh(round, layoutInfo.mtwgg, layoutInfo.mtwvj, layoutInfo.mtwvm, horizontalScroll, verticalScroll, j, i, layoutInfo.mtwvo, layoutInfo.mtwvq, layoutInfo.mtwvr, false, false, out textLeft, out textTop, out symbolLeft, out symbolTop, out symbolWidth, out symbolHeight, out cellWidth, out cellHeight, ref cellPosition);
								// Vertical layouts move the text down 3 pixels, move the symbol
								// down 1 and make it 1 taller, on top of what mtvdh returned.
								textTop += 3;
								symbolTop++;
								symbolHeight++;
								mtvmu(this.m_viewSmith.m_legendBox, list2[num], list[num2].mtsnq, color, layoutInfo.mtwwe, symbolLeft, symbolTop, round.mtxgo, symbolWidth, symbolHeight, round.mtxfz, round.mtxga, textLeft, textTop, round.m_bShowCheckboxes, ref shapes);
							}
							if (itemDrawn)
								++num;
							++num2;
						}
					}
					ElvaRo.RenderingDefinitions.RectangleRD clipRect = mtvtc(round, false);
					if (clipRect.Height > 0.0 && clipRect.Width > 0.0)
					{
						ElvaRo.RenderingDefinitions.RectangleRD oClippingRectangle = m_rd.mttdu();
						m_rd.mttdv(clipRect);
						m_rd.mttdr(shapes, false);
						m_rd.mttdv(oClippingRectangle);
					}
				}
			}
			// Clearing the clip leaves m_rd unclipped for whatever renders next, also on the path
			// where no entries exist.
			m_rd.mttdv(RectangleRD.Empty);
		}

		#endregion
		#region Shared between 2D and 3D

		/// <summary>
		/// Runs one rendering pass of the XY view. It returns without drawing when there is no
		/// view, no X axis or no Y axis. When the graph area from mtxmp lacks a positive width or
		/// height, or mtvor or the X axes report nothing, it ends with mtvns instead of drawing
		/// series. Otherwise it draws in a fixed order so that later layers sit on top: image
		/// layers, maps, behind-series grids, series per X axis, front grids, overlays, zoom
		/// rectangles, a second mtvnq pass and the data cursor. It then clears the per-frame flags.
		/// </summary>
		private void mtvnj()
		{
			m_rd.mudzp();
			mtvez();
			if (m_viewXY == null)
				return;
			// The view is re-bound with muegn if it reports a different owner chart.
			if ((object)m_viewXY.OwnerChart != (object)this)
				m_viewXY.muegn(this);
			if ((object)m_viewXY.m_listXAxes == null || m_viewXY.m_listXAxes.Count < 1 || ((object)m_viewXY.m_listYAxes == null || m_viewXY.m_listYAxes.Count < 1))
				return;
			// mtuzi and mtuzo are captured before mtvnl so both mtvnl and mtvnm receive the values
			// from before this pass.
			int previousStateA = this.mtuzi;
			int previousStateB = this.mtuzo;
			bool flag1 = false;
			bool flag2 = false;
			YAxesLayout enumYAxis;
			ElvaRo.WPF.ChartingMVVM.Views.ViewXY.AxisLayout axisLayout;
			bool flag3;
			bool flag4;
			mtvnl(ref flag1, ref flag2, previousStateA, previousStateB, out enumYAxis, out axisLayout, out flag3, out flag4);
			this.mtuws.mtxjl(m_viewXY, this.mtuvd, this.mturc, this.mturb, 5, this.mtuui);
			// A full layout through mtvnm runs in three cases: flag2 and flag3 are both set, flag4
			// differs from flag3, or mtxxa or mtxxb is set. Otherwise only the Y axes in mtuzm are
			// refreshed by mtvnk.
			if (flag2 && flag3 || flag4 != flag3 || (m_viewXY.mtxxa || m_viewXY.mtxxb))
			{
				mtvnm(previousStateA, previousStateB, enumYAxis, axisLayout, flag3, true);
			}
			else
			{
				int num = this.mtuyw;
				mtvnk(this.mtuzm, axisLayout);
				// mtvnk is expected to leave mtuyw unchanged. If it does not, Debugger.Break stops
				// an attached debugger.
				if (num != this.mtuyw)
					System.Diagnostics.Debugger.Break();
			}
			this.m_rd.muefu(this.m_viewXY.m_iMarginLeft, this.m_viewXY.m_iMarginTop, this.m_viewXY.m_iMarginRight, this.m_viewXY.m_iMarginBottom);
			this.m_viewXY.mtxxm = m_viewXY.mtxmp();
			// Example: margins wider than the control give a width of 0 or less. The area is then
			// recomputed, and an information message about GraphMargins is raised when margins are
			// not auto-adjusted and both mturc and mturb exceed 1. The pass ends after mtvns.
			if (m_viewXY.mtxxm.Width <= 0f || m_viewXY.mtxxm.Height <= 0f)
			{
				if (_featureNumbers[8] > 0)
					mtvsx();
				this.m_viewXY.mtxxm = m_viewXY.mtxmp();
				if (!this.m_viewXY.m_axisLayout.m_bAutoAdjustMargins && 1 < this.mturc && 1 < this.mturb)
					mtucv(MessageSeverity.Information, MessageType.InvalidPropertySetting, this, "GraphMargins", "", false, null);
				this.mtvns();
				return;
			}
			this.m_viewXY.mtxxk = m_viewXY.GetGraphSegmentInfo();
			this.m_viewXY.m_iPreviousTimerRoundYAxisCount = this.m_viewXY.m_listYAxes != null ? this.m_viewXY.m_listYAxes.Count : 0;
			this.m_viewXY.m_iPreviousTimerRoundXAxisCount = this.m_viewXY.m_listXAxes != null ? this.m_viewXY.m_listXAxes.Count : 0;
			this.m_viewXY.mtxxn = m_viewXY.mtxxm;
			this.mtvps();
			// The graph rectangle is saved here and written back to mtxxm near the end of the
			// pass, after the steps in between.
			ElvaRo.RenderingDefinitions.RectangleRD oClippingRectangle = this.m_viewXY.mtxxm;
			this.m_viewXY.mtxnc = oClippingRectangle;
			// mtxnq is called with true before series are drawn and with false after them.
			this.m_viewXY.mtxnq(this.m_rd, true);
			if (this.mtvor())
			{
				this.mtvns();
			}
			else
			{
				bool flag7 = false;
				if (m_viewXY.m_listXAxes != null)
				{
					foreach (AxisX axis in m_viewXY.m_listXAxes)
					{
						// Each X axis receives the chart size and the current mtuyw, mtuyx, mtuyy
						// and mtuyz values. flag7 becomes true if at least one axis then has
						// entries in mudcu.mtwxz. If none does, the pass draws no series.
						axis.mudec(m_viewXY, mturc, mturb, mtuyw, mtuyx, mtuyy, mtuyz);
						if (axis.mudcu.mtwxz != null && 0 < axis.mudcu.mtwxz.Count)
							flag7 = true;
					}
				}
				if (!flag7)
				{
					this.mtvns();
				}
				else
				{
					if (this.m_viewXY.m_listImageLayers != null && 0 < (int) this._featureNumbers[8])
						this.mtvno(ImageLayerRenderingOrder.BeforeAxisGrid);
					bool flag8 = true;
					// This block runs only when feature 9 is enabled. A negative
					// m_iRenderIntensitySeriesBeforeLayerIndex calls mtvpi and keeps flag8 true.
					// Any other index calls mtvpj(true) and sets flag8 false, which makes mtvpq
					// run for each X axis in the grid loop below.
					if (this.m_viewXY.m_map != null && 0 < (int) this._featureNumbers[9])
					{
						if (this.m_viewXY.m_map.m_mapType != MapType.None)
						{
							this.m_viewXY.m_map.mublj |= this.mtvor();
							this.m_viewXY.m_map.muboa();
							this.mtvpa();
							this.mtvpb();
						}
						this.m_viewXY.m_map.mubny(this.mturc, this.mturb);
						this.mtvos(false);
						if (0 > this.m_viewXY.m_map.m_iRenderIntensitySeriesBeforeLayerIndex)
							this.mtvpi();
						else
						{
							flag8 = false;
							this.mtvpj(true);
						}
						this.mtvos(true);
						this.mtvot(true);
					}
					if (0 < this.mtuzm.Count)
					{
						// The Y axes are refreshed again unless every one of them already has
						// mtyin set. mtyin is cleared for all axes at the end of the pass.
						if (!this.mtuzm.TrueForAll(axis => axis.mtyin))
							mtvnk(this.mtuzm, axisLayout);
					}
					this.m_viewXY.m_autoLabelLocator.mtxpv();
					this.m_rd.mttdv(this.m_viewXY.mtxxn);
					if (m_viewXY.m_listXAxes != null)
					{
						foreach (AxisX axisX in m_viewXY.m_listXAxes)
						{
							// Static triggering grids marked behind are drawn here, before any
							// series. The others are drawn in the per-axis series loop. Minor
							// lines are drawn only when the major grid is visible.
							if (axisX.m_enumScrollMode == XAxisScrollMode.Triggering && axisX.m_triggering.m_staticXGridMajorOptions.m_bVisible)
							{
								if (axisX.m_triggering.m_staticXGridMinorOptions.m_bVisible && axisX.m_triggering.m_staticXGridMinorOptions.m_bBehind)
									this.mtvql(axisX);
								if (axisX.m_triggering.m_staticXGridMajorOptions.m_bBehind)
									this.mtvqm(axisX);
							}
							if (!flag8 && 0 < (int) this._featureNumbers[9])
								mtvpq(axisX);
						}
					}
					// b1 becomes false when any X axis is in Sweeping mode, and then mtvoa is
					// skipped in both grid-order branches.
					bool b1 = true;
					int count = m_viewXY.m_listXAxes != null ? m_viewXY.m_listXAxes.Count : 0;
					for (int index = 0; index < count; ++index)
					{
						if (m_viewXY.m_listXAxes[index].m_enumScrollMode == XAxisScrollMode.Sweeping)
							b1 = false;
					}
					if (m_viewXY.m_axisLayout.m_gridVisibilityOrder == GridVisibilityOrder.BehindSeries)
					{
						if (b1)
							mtvoa(count);
						mtvqd(false, true, true);
					}
					var lineSeriesBases = m_viewXY.GetAllLineSeries();
					var highLowSeriesBases = m_viewXY.GetAllHighLowSeries();
					foreach (PointLineSeriesBase lineSeriesBase in lineSeriesBases)
					{
						if (lineSeriesBase.m_mouseHighlight == Highlight.Blink && (lineSeriesBase.mtwlw != 0 || lineSeriesBase.IsHighlighted()))
							lineSeriesBase.FreeDrawData(false);
					}
					foreach (HighLowSeriesBase highLowSeriesBase in highLowSeriesBases)
					{
						if (highLowSeriesBase.m_mouseHighlight == Highlight.Blink && highLowSeriesBase.mtwlw != 0 || highLowSeriesBase.IsHighlighted())
							highLowSeriesBase.FreeDrawData(false);
					}
					// Per-pass state is reset before series drawing. mtxxg is emptied, bands and
					// constant lines get mtzom set, band lists mtzoe and mtzof are cleared, and
					// cursor rectangles are set to (-1, -1) with zero size.
					this.m_viewXY.mtxxg.Clear();
					if (m_viewXY.m_listBands != null)
					{
						foreach (Band band in m_viewXY.m_listBands)
						{
							band.mtzom = true;
							if (band.mtzoe != null)
								band.mtzoe.Clear();
							if (band.mtzof != null)
								band.mtzof.Clear();
						}
					}
					if (m_viewXY.m_listConstantLineSeries != null)
					{
						foreach (ConstantLine constantLine in m_viewXY.m_listConstantLineSeries)
							constantLine.mtzom = true;
					}
					if (m_viewXY.m_listCursors != null)
					{
						foreach (LineSeriesCursor lineSeriesCursor in m_viewXY.m_listCursors)
							lineSeriesCursor.mtxtu = new ElvaRo.RenderingDefinitions.RectangleRD(-1f, -1f, 0.0f, 0.0f);
					}
					this.mtvjj();
					// mtuyl is created from the graph area only while it is null and is reused by
					// later passes.
					if (this.mtuyl == null)
						this.m_rd.mttdq(this.m_viewXY.mtxxn, 0.0, ElvaRo.RenderingDefinitions.ColorRD.White, ElvaRo.RenderingDefinitions.ColorRD.White, ref mtuyl);
					bool b2 = false;
					this.mturn = this.mtuyw;
					this.mturo = this.mtuyy;
					if (this.m_viewXY.m_listImageLayers != null && 0 < (int) this._featureNumbers[8])
						this.mtvno(ImageLayerRenderingOrder.AfterAxisGrid);
					for (int iAxisIndex = 0; iAxisIndex < count; ++iAxisIndex)
					{
						AxisX axisX = m_viewXY.m_listXAxes[iAxisIndex];
						bool b3 = axisX.m_enumScrollMode == XAxisScrollMode.Sweeping;
						// b2 records whether any X axis scrolls, and is passed to mtvpz later.
						b2 |= axisX.m_enumScrollMode != XAxisScrollMode.None;
						// The last argument false marks the first mtvnq pass over the X axes. The
						// second pass, with true, runs after the overlays and zoom rectangles.
						mtvnq(flag8, b1, iAxisIndex, axisX, b3, false);
						if (axisX.m_triggering != null && axisX.m_triggering.m_staticXGridMajorOptions != null && axisX.m_triggering.m_staticXGridMajorOptions.m_bVisible)
						{
							if (axisX.m_triggering.m_staticXGridMinorOptions.m_bVisible && !axisX.m_triggering.m_staticXGridMinorOptions.m_bBehind)
								this.mtvql(axisX);
							if (!axisX.m_triggering.m_staticXGridMajorOptions.m_bBehind)
								this.mtvqm(axisX);
						}
					}
					m_viewXY.mtxnq(this.m_rd, false);
					if (m_viewXY.m_axisLayout.m_gridVisibilityOrder == GridVisibilityOrder.FrontOfSeries)
					{
						if (b1)
							mtvoa(count);
						mtvqd(false, true, true);
					}

					mtvqn(true);
					mtvqd(true, false, true);
					m_rd.mttdv(RectangleRD.Empty);
					mtvns();
					if (m_viewXY.m_listXAxes != null)
					{
						foreach (AxisX axisX in m_viewXY.m_listXAxes)
							axisX.mudct = false;
					}
					// The current clip is read back and set again unchanged.
					ElvaRo.RenderingDefinitions.RectangleRD oClippingRectangle2 = this.m_rd.mttdu();
					this.m_rd.mttdv(oClippingRectangle2);
					if (_featureNumbers[8] > 0)
					{
						mtvpw();
						this.mtvpz(b2);
					}
					// Zoom rectangles are drawn only when mtxmr equals ngahh.mtxmt. A non-empty
					// mtxmk draws mtxmm, with a fill first when its fill style is nonzero. mtxml
					// is shown only when right-to-left zooming is set to Out, and it draws both
					// mtxmm and mtxmn.
					if (this.m_viewXY.mtxmr == ElvaRo.WPF.ChartingMVVM.Views.View2D.ngahh.mtxmt)
					{
						if (this.m_viewXY.mtxmk != ElvaRo.RenderingDefinitions.RectangleRD.Empty)
						{
							if (this.m_viewXY.m_zoomPanOptions.m_zoomRectFill.m_enumStyle != 0)
								this.mtvpt(this.m_viewXY.mtxmk, this.m_viewXY.m_zoomPanOptions.m_zoomRectFill, true, this.m_viewXY.mtxxm);
							this.m_rd.mttde(this.m_viewXY.mtxmm);
						}
						if (this.m_viewXY.mtxml != ElvaRo.RenderingDefinitions.RectangleRD.Empty && this.m_viewXY.m_zoomPanOptions.m_rightToLeftZoomAction == RightToLeftZoomAction.Out)
						{
							if (this.m_viewXY.m_zoomPanOptions.m_zoomOutRectFill.m_enumStyle != 0)
								this.mtvpt(this.m_viewXY.mtxml, this.m_viewXY.m_zoomPanOptions.m_zoomOutRectFill, true, this.m_viewXY.mtxxm);
							this.m_rd.mttde(this.m_viewXY.mtxmm);
							this.m_rd.mttde(this.m_viewXY.mtxmn);
						}
					}
					this.m_viewXY.mtxxm = oClippingRectangle;
					// When the device reports muduv and the map has mtywy, mtywz and mubla all
					// set, mtuyc and the map's mublj are cleared.
					if (m_rd != null && m_rd.muduv() && (m_viewXY != null && m_viewXY.m_listYAxes != null && m_viewXY.m_listXAxes != null) && (m_viewXY.m_map != null && m_viewXY.m_map.mtywy != null && m_viewXY.m_map.mtywz != null && m_viewXY.m_map.mubla != null))
					{
						mtuyc = false;
						m_viewXY.m_map.mublj = false;
					}
					if (m_viewXY.m_listXAxes != null)
					{
						for (int iAxisIndex = 0; iAxisIndex < count; ++iAxisIndex)
						{
							AxisX axisX = m_viewXY.m_listXAxes[iAxisIndex];
							mtvnq(flag8, b1, iAxisIndex, axisX, axisX.m_enumScrollMode == XAxisScrollMode.Sweeping, true);
						}
					}
					if (0 < (int) this._featureNumbers[8])
						this.mtvsx();
					// The data cursor is placed at the position held in mtutn, and only while
					// mtuxi is set.
					if (m_rd != null && m_rd.muduv() && (m_viewXY != null && m_viewXY.m_dataCursor != null) && (m_viewXY.m_dataCursor.m_bVisible && this.mtuxi))
					{
						ElvaRo.RenderingDefinitions.PointFloat point = new ElvaRo.RenderingDefinitions.PointFloat((float) this.mtutn.X, (float) this.mtutn.Y);
						m_viewXY.m_dataCursor.muegn(m_viewXY);
						mtvjo(m_viewXY.m_dataCursor, point, true);
					}
					mtvhd(m_viewXY);
					this.m_viewXY.m_bResizing = false;
					this.m_viewXY.mtxnn();
					this.mtuqg = false;
					if (m_viewXY.m_listXAxes != null)
					{
						foreach (AxisX axisX in m_viewXY.m_listXAxes)
						{
							axisX.mucsv();
							axisX.mtyin = false;
						}
					}
					if (m_viewXY.m_listYAxes != null)
					{
						foreach (AxisY axisY in m_viewXY.m_listYAxes)
						{
							axisY.mucsv();
							axisY.mtyin = false;
						}
					}
					// With mtxxa and mtxxb cleared, the next pass takes the full-layout branch
					// only if they are set again or its other conditions hold. mtxyi and mtxyh
					// take the current mtxyg and mtxyf, and axisLayout.mtxrq keeps flag3.
					this.m_viewXY.mtxxa = false;
					this.m_viewXY.mtxxb = false;
					this.m_viewXY.mtxyi = this.m_viewXY.mtxyg;
					this.m_viewXY.mtxyh = this.m_viewXY.mtxyf;
					if (axisLayout != null)
						axisLayout.mtxrq = flag3;
				}
			}
		}

        /// <summary>
        /// Refreshes each Y axis in the list. mudjb runs first, and mudir(true) runs when mucrn is
        /// null or mucsg is negative. mudii is then cleared, and mtvon receives the height of the
        /// axis's graph segment.
        /// </summary>
        private void mtvnk(AxisYList axes, ElvaRo.WPF.ChartingMVVM.Views.ViewXY.AxisLayout axisLayout)
		{
			foreach (AxisY axisY in axes)
			{
				axisY.mudjb();
				if (null == axisY.mucrn || (double) axisY.mucsg < 0.0)
					axisY.mudir(true);
				axisY.mudii = false;
				float top;
				float height;
				axisY.GetGraphSegmentTopAndHeight(out top, out height);
				axisY.mtvon(height);
			}
		}

		#endregion

		#endregion
	}
}
