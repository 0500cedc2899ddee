/*
 * Draws an XY view's map layers, intensity series and chart title, plus series titles placed by
 * automatic layout, through the GDI renderer held in m_rdGDI. DrawMapsGDI draws the map layers in
 * two passes, with the intensity series of each X axis drawn between them. The index at which the
 * map splits its layers decides which layers fall below the series and which fall above. For each
 * pass the renderer's clip rectangle is set to the inner graph area and afterwards reset to empty.
 */
namespace ElvaRo.WPF.ChartingMVVM
{
public sealed partial class LightningChart : System.Windows.Controls.ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, System.IDisposable, System.Windows.Markup.IComponentConnector
{
	/// <summary>
	/// Each missing prerequisite sets m_bMapDataDirty and returns, so the map data is rebuilt on a
	/// later call; MapType.Off returns without marking anything dirty.
	/// </summary>
	private void DrawMapsGDI(bool renderOption)
	{
		if (m_viewXY == null)
		{
			m_bMapDataDirty = true;
			return;
		}
		if (m_rdGDI == null || m_rdGDI.m_graphics == null)
		{
			m_bMapDataDirty = true;
			return;
		}
		if (m_viewXY.m_listXAxes == null)
		{
			m_bMapDataDirty = true;
			return;
		}
		if (m_viewXY.m_listYAxes == null)
		{
			m_bMapDataDirty = true;
			return;
		}
		Maps.Map map = m_viewXY.m_map;
		if (map == null)
		{
			m_bMapDataDirty = true;
			return;
		}
		if (map.m_mapType == ElvaRo.WPF.ChartingMVVM.Maps.Map.MapType.Off)
		{
			return;
		}
		bool mapsRefreshed = false;
		// If the layers are not built yet, one update is tried here and then checked again;
		// mapsRefreshed stops a second update further down.
		if (map.m_aLayers == null)
		{
			m_bMapDataDirty = true;
			mapsRefreshed = true;
			UpdateMapRenderingData();
		}
		if (map.m_aLayers == null)
		{
			m_bMapDataDirty = true;
			return;
		}
		if (map.m_axisX == null)
		{
			m_bMapDataDirty = true;
			return;
		}
		if (map.m_axisY == null)
		{
			m_bMapDataDirty = true;
			return;
		}
		if (!mapsRefreshed)
		{
			m_bMapDataDirty = true;
			UpdateMapRenderingData();
		}
		int m_iRenderIntensitySeriesBeforeLayerIndex = map.m_iRenderIntensitySeriesBeforeLayerIndex;
		bool renderMap = map.m_mapType != ElvaRo.WPF.ChartingMVVM.Maps.Map.MapType.Off && map.m_aLayers != null;
		if (renderMap)
		{
			m_rdGDI.SetClipRect(m_viewXY.m_drawRoundGraphRectInside);
			// First pass: layers 0 up to the split index minus one go below the intensity series.
			// A split index of 0 or less draws nothing here.
			WriteMapLayers(map, 0, m_iRenderIntensitySeriesBeforeLayerIndex - 1);
			m_rdGDI.SetClipRect(m_viewXY.m_drawRoundGraphRectInside);
			// The client size is saved and then restored, and the graph rectangle and segment info
			// are computed before and after UpdateMapRenderingData. The update therefore sees the
			// current layout and leaves the sizes unchanged.
			int savedWidth = m_iClientSizeW;
			int savedHeight = m_iClientSizeH;
			m_iResizeWidth = m_iClientSizeW;
			m_iResizeHeight = m_iClientSizeH;
			m_viewXY.m_drawRoundGraphRect = m_viewXY.anabg();
			m_viewXY.m_drawRoundGsdi = m_viewXY.GetGraphSegmentInfo();
			m_bMapDataDirty = true;
			UpdateMapRenderingData();
			m_iClientSizeW = savedWidth;
			m_iClientSizeH = savedHeight;
			m_iResizeWidth = m_iClientSizeW;
			m_iResizeHeight = m_iClientSizeH;
			m_viewXY.m_drawRoundGraphRect = m_viewXY.anabg();
			m_viewXY.m_drawRoundGsdi = m_viewXY.GetGraphSegmentInfo();
		}
		if (m_viewXY.m_listXAxes != null)
		{
			System.Collections.Generic.IList<Axes.AxisX> m_listXAxes = m_viewXY.m_listXAxes;
			foreach (ElvaRo.WPF.ChartingMVVM.Axes.AxisX axis in m_listXAxes ?? tasph<ElvaRo.WPF.ChartingMVVM.Axes.AxisX>.amsyy)
			{
				if (axis.m_enumScrollMode == XAxisScrollMode.Sweeping)
				{
					// With min 0, max 100 and a 10% gap, gap is 10. A scroll position of 95
					// exceeds 90, so the sweep splits in two and sweepStart becomes 95 - 100 + 10
					// = 5.
					int sweepPart = 1;
					double range = axis.m_dMaximum - axis.m_dMinimum;
					double gap = axis.m_dSweepingGapPercents * range / 100.0;
					if (axis.m_dScrollPos > axis.m_dMaximum - gap)
					{
						sweepPart = 2;
					}
					if (sweepPart == 1)
					{
						axis.mudcp = m_viewXY.m_drawRoundGraphRectInside;
						m_rdGDI.SetClipRect(axis.mudcp);
						RenderIntensitySeriesOfAxisX(axis, axis.m_dMinimum, axis.m_dMaximum, 0, axis.m_dMinimum, sweepPart, renderOption);
						m_rdGDI.SetClipRect(GDIRectFEmpty);
						continue;
					}
					double sweepStart = axis.m_dScrollPos - range + gap;
					axis.mudcp.X = MathRoutines.RoundToInt(axis.ValueToCoord(sweepStart, true));
					axis.mudcp.Y = m_viewXY.m_drawRoundGraphRectInside.Y;
					axis.mudcp.Height = m_viewXY.m_drawRoundGraphRectInside.Height;
					// The old page is clipped from the coordinate of sweepStart to one pixel short
					// of the right plot edge. It is skipped when that width is not positive.
					axis.mudcp.Width = m_iClientSizeW - m_viewXY.m_iMarginRight - axis.mudcp.X - 1f;
					if (axis.mudcp.Width > 0f)
					{
						m_rdGDI.SetClipRect(axis.mudcp);
						RenderIntensitySeriesOfAxisX(axis, axis.m_dMinimum, axis.m_dMaximum, 0, sweepStart, sweepPart, renderOption);
						// After rendering, the rectangle kept on the axis is widened to the full
						// client height and to the right client edge.
						axis.mudcp.Y = 0f;
						axis.mudcp.Height = m_iClientSizeH;
						axis.mudcp.Width = m_iClientSizeW - axis.mudcp.X;
						m_rdGDI.SetClipRect(GDIRectFEmpty);
					}
					ElvaRo.RenderingDefinitions.RectangleRD graphArea = m_viewXY.m_drawRoundGraphRectInside;
					axis.mudcq.X = graphArea.X;
					axis.mudcq.Y = graphArea.Y;
					axis.mudcq.Height = graphArea.Height;
					int sweepCoord = MathRoutines.RoundToInt(axis.ValueToCoord(axis.m_dScrollPos - range, true));
					// The gap in pixels is a share of the plot width. A client width of 1000 with
					// 50-pixel margins and a 10% gap gives 90.
					int gapPixels = MathRoutines.RoundToInt((m_iClientSizeW - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight) * axis.m_dSweepingGapPercents / 100.0);
					// If the new sweep plus the gap would run past the right plot edge, the left
					// edge of the new-page clip moves right by that overflow.
					if (sweepCoord + gapPixels > m_iClientSizeW - m_viewXY.m_iMarginRight)
					{
						axis.mudcq.X += sweepCoord + gapPixels - (m_iClientSizeW - m_viewXY.m_iMarginRight);
					}
					axis.mudcq.Width = sweepCoord - axis.mudcq.X;
					if (axis.mudcq.Width > 0f)
					{
						m_rdGDI.SetClipRect(axis.mudcq);
						// The new page is drawn with the axis range shifted by one full range,
						// clipped left of the sweep coordinate, and only when that width is
						// positive.
						RenderIntensitySeriesOfAxisX(axis, axis.m_dMinimum + range, axis.m_dMaximum + range, 1, axis.m_dMinimum + range, sweepPart, renderOption);
						axis.mudcq.Height = m_iClientSizeH;
						m_rdGDI.SetClipRect(GDIRectFEmpty);
					}
				}
				else
				{
					axis.mudcp = m_viewXY.m_drawRoundGraphRectInside;
					m_rdGDI.SetClipRect(axis.mudcp);
					RenderIntensitySeriesOfAxisX(axis, axis.m_dMinimum, axis.m_dMaximum, 0, axis.m_dMinimum, 1, renderOption);
					m_rdGDI.SetClipRect(GDIRectFEmpty);
				}
			}
		}
		if (renderMap)
		{
			m_rdGDI.SetClipRect(m_viewXY.m_drawRoundGraphRectInside);
			m_bMapDataDirty = true;
			UpdateMapRenderingData();
			// Second pass: layers from the split index, or from 0 if it is negative, through the
			// last layer go above the series. The map data is refreshed again before this pass.
			WriteMapLayers(map, System.Math.Max(0, m_iRenderIntensitySeriesBeforeLayerIndex), map.m_aLayers.Length - 1);
		}
	}

	private void DrawAutoPlacedLabelsGDI()
	{
		if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement && m_viewXY.m_autoLabelLocator.m_listItems.Count > 0)
		{
			// A failed location calculation is ignored. The labels are still drawn with whatever
			// locations they already hold.
			try
			{
				m_viewXY.m_autoLabelLocator.CalculateLocations();
			}
			catch (System.Exception)
			{
			}
			// The caller's clip is saved and restored, so labels are cut to the graph area without
			// changing later drawing.
			RenderingDefinitions.RectangleRD savedClip = m_rdGDI.GetClipRect();
			m_rdGDI.SetClipRect(m_viewXY.m_drawRoundGraphRectInside);
			m_viewXY.m_autoLabelLocator.DrawLabelsGDI();
			m_rdGDI.SetClipRect(savedClip);
		}
	}

	private void DrawChartTitleGDI(Views.ViewBase view)
	{
		if (m_title != null && m_title.m_bVisible)
		{
			m_rdGDI.SetClipRect(GDIRectFEmpty);
			ChartTitlePosition nextPlacement = new ChartTitlePosition();
			// The title position is calculated only when none is cached. After drawing, a copy of
			// it is stored, so later calls reuse it until it is reset to null.
			if (m_titlePosition == null)
			{
				m_titlePosition = CalculateTitlePosition(view);
			}
			nextPlacement.Location = new RenderingDefinitions.PointFloat(m_titlePosition.Location.X, m_titlePosition.Location.Y);
			nextPlacement.TextHorizAlign = m_titlePosition.TextHorizAlign;
			nextPlacement.TextVertAlign = m_titlePosition.TextVertAlign;
			System.Collections.Generic.List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> textItems = new System.Collections.Generic.List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
			// The title is drawn at 90% of its font size. m_rectTextMeasured is temporarily
			// replaced by the measurement in that font and restored at the end.
			global::ElvaRo.RenderingDefinitions.SharedFont font = new global::ElvaRo.RenderingDefinitions.SharedFont(m_title.m_font, m_title.m_font.Size * 0.9f);
			RenderingDefinitions.RectangleRD savedRect = m_title.m_rectTextMeasured;
			m_title.m_rectTextMeasured = amxcp.Invoke(m_title.m_strTitleText, font);
			global::ElvaRo.RenderingDefinitions.BatchTextDrawItem titleText = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(m_title, m_title, m_title.m_strTitleText, m_titlePosition.Location, font, m_title.m_color, (global::ElvaRo.RenderingDefinitions.Alignment)m_titlePosition.TextHorizAlign, (global::ElvaRo.RenderingDefinitions.Alignment)m_titlePosition.TextVertAlign, m_title.m_dAngle, ref m_title.m_rectTextMeasured);
			titleText.m_rectFTextMeasured = amxcp.Invoke(m_title.m_strTitleText, font);
			RenderingDefinitions.PointFloat center = GetLabelPosition(titleText, amxcp);
			// The background box is centred on the label position. A centre of (200, 30) with a
			// measured size of 80 by 20 gives a box at (160, 20) that is 80 by 20, rotated by the
			// title angle.
			RenderingDefinitions.RectangleRD titleRect = new RenderingDefinitions.RectangleRD(center.X - m_title.m_rectTextMeasured.Width / 2f, center.Y - m_title.m_rectTextMeasured.Height / 2f, m_title.m_rectTextMeasured.Width, m_title.m_rectTextMeasured.Height);
			DrawRectangle(titleRect, new PointFloat(0.5f, 0.5f), m_title.m_fill, useClip: false, RenderingDefinitions.RectangleRD.Empty, m_title.m_dAngle, m_title.m_border.m_style, (float)m_title.m_border.m_dWidth, m_title.m_border.m_color1, m_title.m_border.m_color2);
			// Shadow texts go into the batch ahead of the title text itself.
			textItems.AddRange(m_title.m_shadow.CreateShadowTexts(titleText));
			textItems.Add(titleText);
			m_rdGDI.DrawTexts(textItems);
			m_title.m_rectTextMeasured = savedRect;
			m_titlePosition = nextPlacement;
		}
	}
}
}
