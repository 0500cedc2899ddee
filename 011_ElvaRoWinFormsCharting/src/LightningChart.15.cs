using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Xml.XPath;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Auxiliary;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.LabelLocation;
using ElvaRo.WinForms.Charting.Maps;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.Views.View2D;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using System.Diagnostics;
using System.IO;
using System.Collections.Generic;
using ElvaRo.RenderingEngine;


namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Main control of LightningChart for .NET
	/// </summary>
	public sealed partial class LightningChart : System.Windows.Forms.UserControl, IChartNode, IChartNodeInt, System.IDisposable
	{
		/// <summary>
		/// Sets the tick, position and title alignment of a Y axis on a 2D map; reversed alignment
		/// puts it at Far instead of Near when auto placement is on.
		/// </summary>
		private void Adjust2DMapVertAxisPlacement(AxisY yAxis, AxisLayout parentAxisLayout, bool bReverseAlignment)
		{
			// Stays Center when auto placement is off and no major tick style exists; in that case
			// the title step below is skipped, because bAxisPlacementDefined is false.
			Alignment enumAlignment = Alignment.Center;
			// A defined major tick style counts as an already chosen placement, and its alignment
			// is reused in the else branch below.
			bool bAxisPlacementDefined = yAxis.m_majorTickStyle != null;

			if (parentAxisLayout.m_YAxisAutoPlacement != YAxisAutoPlacementMode.Disabled)
			{
				enumAlignment = bReverseAlignment ? Alignment.Far : Alignment.Near;
				if (bAxisPlacementDefined)
					yAxis.m_majorTickStyle.m_enumAlignment = enumAlignment;
				if (yAxis.m_minorTickStyle != null)
					yAxis.m_minorTickStyle.m_enumAlignment = enumAlignment;
				// The position is the complement of the alignment factor, scaled to a percentage
				// of the axis span.
				yAxis.m_dPositionInPercents = (1.0 - ChartHelpers.GetAlignmentFactor(enumAlignment)) * 100.00;
				// This cast relies on Alignment and AlignmentHorizontal sharing numeric values.
				yAxis.m_enumAlignment = (AlignmentHorizontal)(enumAlignment);
				bAxisPlacementDefined = true;
			}
			else
				if (bAxisPlacementDefined)
					enumAlignment = yAxis.m_majorTickStyle.m_enumAlignment;

			// Title and units follow the tick alignment only when the layout asks for title auto
			// placement; otherwise their own alignment is left as it is.
			if ((bAxisPlacementDefined) && (parentAxisLayout.m_bYAxisTitleAutoplacement))
			{
				if (yAxis.m_title != null)
					yAxis.m_title.m_enumHorizAlign = ChartHelpers.ToHorizontalAlignment(enumAlignment);
				if (yAxis.m_units != null)
					yAxis.m_units.m_enumHorizAlign = ChartHelpers.ToHorizontalAlignment(enumAlignment);
			}
		}

		/// <summary>
		/// Clamps index into the range of Y axis segments. For example, with 3 segments, 5 becomes
		/// 2 and -1 becomes 0; with no segments the result is 0, not -1, because the lower bound is
		/// checked last.
		/// </summary>
		private static int ShiftYAxisIndex(AxisLayout parentAxisLayout, int index)
		{
			if (parentAxisLayout.m_listYAxisSegments.Count <= index)
				index = parentAxisLayout.m_listYAxisSegments.Count - 1;
			if (index < 0)
				index = 0;
			return index;
		}

		/// <summary>
		/// Resizes the ranges of the configured X/Y axis pair so that units per pixel keep the
		/// requested aspect ratio, and returns true when either axis reports an adjustment after
		/// invalidation.
		/// </summary>
		private bool forceAspectRatio()
		{
			// Returns false, changing nothing, when the view, zoom options or aspect-ratio options
			// are missing.
			if (m_viewXY == null || m_viewXY.m_zoomPanOptions == null ||
				m_viewXY.m_zoomPanOptions.m_aspectRatio == null)
				return false;

			AspectRatioOptions aspectRatio = m_viewXY.m_zoomPanOptions.m_aspectRatio;

			// Also returns false when the mode is Disabled or either axis index falls outside its
			// axis list; a null list counts as an empty one.
			if (aspectRatio.m_aspectRatio == ViewAspectRatio.Disabled ||
				aspectRatio.m_iXAxisIndex < 0 ||
				(m_viewXY.m_listXAxes != null ? m_viewXY.m_listXAxes.Count : 0) <= aspectRatio.m_iXAxisIndex ||
				aspectRatio.m_iYAxisIndex < 0 ||
				(m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes.Count : 0) <= aspectRatio.m_iYAxisIndex)
				return false;

			AxisX xAxis = m_viewXY.m_listXAxes[aspectRatio.m_iXAxisIndex];
			AxisY yAxis = m_viewXY.m_listYAxes[aspectRatio.m_iYAxisIndex];

			// The Y midpoint is the centre around which the new Y range is built, and it is also
			// the latitude that AutoLatitude mode uses.
			double originLat = (yAxis.m_dMaximum + yAxis.m_dMinimum) / 2;
			// Ratio of oapci minus the left and right margins to oapch minus the top and bottom
			// margins, with 2 subtracted from each. Manual mode multiplies this by the user ratio;
			// for example, a base of 2.0 with a manual ratio of 0.5 gives 1.0.
			double unitAspectRatio = (oapci - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight - 2.0) /
				(oapch - m_viewXY.m_iMarginTop - m_viewXY.m_iMarginBottom - 2.0);

			ViewAspectRatio mode = aspectRatio.m_aspectRatio;
			if (mode == ViewAspectRatio.Manual)
				unitAspectRatio = aspectRatio.m_dManualAspectRatioWH * unitAspectRatio;
			else if (mode == ViewAspectRatio.AutoLatitude)
				unitAspectRatio = Map.AdjustAspectRatioByLatitude(unitAspectRatio, originLat);

			// The current X and Y spans are the starting sizes; each branch below replaces at most
			// one of them.
			double valueAspectRatio = xAxis.m_dMaximum - xAxis.m_dMinimum;
			double valueAspectRatioY = yAxis.m_dMaximum - yAxis.m_dMinimum;
			double xMid = (xAxis.m_dMaximum + xAxis.m_dMinimum) / 2;

			Map map = m_viewXY.m_map;
			// Custom map types never take the Mercator branch, even when the flag is set.
			bool bMercator = map != null && map.m_mapType != MapTypes.Custom && map.bMercator;
			
			double dX = valueAspectRatio, dY = valueAspectRatioY;

			// Horizontal-only zoom, Y bounds taken from the map, or a pending Mercator request all
			// use the map rules, which require a map to be present.
			if ((m_viewXY.m_useZoom == Views.View2D.UseZoom.Horizontal ||
				yAxis.m_autoWorldMapBounds == AxisXYBase.AutoWorldMapBounds.Map) || bMercator)
			{
				if (map != null)
				{
					if (bMercator)
					{
						dX = valueAspectRatio;
						dY = valueAspectRatioY;
						// In the Mercator case both spans stay unchanged and the flag is cleared,
						// so the next call takes one of the other branches.
						map.bMercator = false;
					}
					else
					{
						// The smaller span is derived from the larger one. For example, with an X
						// span of 360 and a ratio of 0.5, the Y span becomes 720; with a ratio of
						// 2, the X span becomes twice the Y span.
						if (unitAspectRatio < 1)
							dY = valueAspectRatio / unitAspectRatio;
						else
							dX = valueAspectRatioY * unitAspectRatio;
					}
				}
			}
			else
			{
				// oapcl and oapcm still hold the values oapci and oapch had on the previous call,
				// so this compares how much each dimension changed. The dimension that changed
				// less keeps its span and the other is derived from it; for example, an X span of
				// 100 with a ratio of 2 gives a Y span of 50.
				if (Math.Abs(oapcl - oapci) < Math.Abs(oapcm - oapch))
					// Width is fit.
					dY = valueAspectRatio / unitAspectRatio;
				else
					// Height is fit.
					dX = valueAspectRatioY * unitAspectRatio;
			}

			// Records the current size so the next call can tell which dimension changed.
			oapcl = oapci;
			oapcm = oapch;

			// Exact comparison with the target bounds avoids freeing draw data and invalidating an
			// axis whose range is already correct.
			bool bUpdateX = !((xAxis.m_dMaximum == xMid + dX / 2) & (xAxis.m_dMinimum == xMid - dX / 2));
			bool bUpdateY = !((yAxis.m_dMaximum == originLat + dY / 2) & (yAxis.m_dMinimum == originLat - dY / 2));

			if (bUpdateX)
			{
				// Cached draw data is freed before the range changes, so it is rebuilt from the
				// new bounds.
				xAxis.FreeDrawData();
				xAxis.m_dMaximum = xMid + dX / 2;
				xAxis.m_dMinimum = xMid - dX / 2;
			}
			if (bUpdateY)
			{
				yAxis.FreeDrawData();
				yAxis.m_dMaximum = originLat + dY / 2;
				yAxis.m_dMinimum = originLat - dY / 2;
			}

			bool bAdjusted = false;

			// Each axis reports its own adjustment flag, and the two flags are combined in the
			// result.
			if (bUpdateX)
				xAxis.ForwardInvalidateEffect(ref bAdjusted);

			bool bAdjustedY = false;

			if (bUpdateY)
				yAxis.ForwardInvalidateEffect(ref bAdjustedY);

			return bAdjusted | bAdjustedY;
		}

		/// <summary>
		/// Draws the visible tile layers whose above-vector-map flag equals aboveVectorMap, clipped
		/// to the graph area, so each call handles one side of the vector map.
		/// </summary>
		private void drawMapLayers(bool aboveVectorMap)
		{
			// Map layers that are above vector map layers.
			if (m_viewXY != null && m_viewXY.m_map != null &&
				m_viewXY.m_map.m_listTileLayers != null && m_viewXY.m_map.m_listTileLayers.Count > 0)
			{
				// Update universal parameters.
				TextureAddress addrU = TextureAddress.Wrap;
				TextureAddress addrV = TextureAddress.Wrap;
				bool bSamplerStateSaved = false;
				// The address modes of sampler 0 are saved only when the renderer exposes sampler
				// state, and only saved modes are restored afterwards.
				if (m_rd.hasTextureSamplingState())
				{
					addrU = (TextureAddress)m_rd.getSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.AddressU);
					addrV = (TextureAddress)m_rd.getSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.AddressV);
					bSamplerStateSaved = true;
				}
				// Clamp addressing keeps tile textures from wrapping at their edges.
				m_rd.setSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.AddressU, TextureAddress.Clamp);
				m_rd.setSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.AddressV, TextureAddress.Clamp);

				// Limits all tile drawing to the graph area.
				m_rd.setScissorRect(m_viewXY.m_RectGraphArea);

				// Initialize blur channel
				m_rd.setEffect(m_rd.getEffect(EffectFlags.BlurEffect, null));
				// The technique name comes from the string table by its id.
				m_rd.setTechnique(StringTable.Get(16597));
				
				foreach (TileLayer layer in m_viewXY.m_map.m_listTileLayers)
				{
					// Layers that are hidden, belong to the other pass, or have no texture data
					// are skipped.
					if (layer.m_bVisible && layer.m_bAboveVectorMap == aboveVectorMap && layer.hasTextureData())
					{
						// Map layer transparency support
						bool tr = (layer.m_iAlphaLevel < 255);
						// A layer with an alpha below 255 is drawn through a blend target, with
						// alpha scaled to 0..1; for example, 128 gives about 0.502. The blend
						// target is finished and released after the layer is drawn.
						if (tr)
						{
							m_rd.beginBlendTarget();
							m_rd.setEffectParameter(StringTable.Get(16583), layer.m_iAlphaLevel / 255.0f);
							m_rd.drawBlendTarget();
							m_rd.setBlendTargetSource(0);
						}

						// Draw the map layer.
						layer.drawLayer(true);

						if (tr)
						{
							m_rd.finishBlendTarget();
							m_rd.releaseBlendTarget();
						}
					}
				}

				// Reset universal parameters.
				if (bSamplerStateSaved)
				{
					// Puts back the address modes saved above so later drawing keeps its previous
					// sampling.
					m_rd.setSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.AddressU, addrU);
					m_rd.setSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.AddressV, addrV);
				}
			}
		}

		private void manageSatOverlayText()
		{
			// Check if there is a map layer that is a satellite layer.
			bool hasSat = false, hasBasic = false;
			// Any other layer type and any hidden or empty layer leaves both flags false, and then
			// nothing is drawn.
			if (m_viewXY != null && m_viewXY.m_map != null && 0 < m_viewXY.m_map.m_listTileLayers.Count)
			{
				foreach (TileLayer layer in m_viewXY.m_map.m_listTileLayers)
				{
					if (layer.m_bVisible && layer.hasTextureData())
					{
						if (layer.m_layerType == TileLayer.LayerType.Satellite)
							hasSat = true;
						else if (layer.m_layerType == TileLayer.LayerType.Basic)
							hasBasic = true;
					}
				}
			}

			// Only then show it.
			if (hasSat | hasBasic)
			{

				string text = "";
				Tuple<string /*source*/, string /*remarks*/, string /*url*/> msg = m_viewXY.m_map.GetCopyrightText();

				// Satellite layers alone give the satellite wording; any basic layer overrides it
				// with the combined or base-map wording.
				if (hasSat && !hasBasic) // Only satellite (streets are included in the image)
					text = "Satellite Image by " + msg.Item1;
				if (hasBasic) // Satellite and basic
				{
					if (hasSat)
						// Both satellite and basic
						text = "Map data by " + msg.Item1;
					else
						// Only basic
						text = "Base map by " + msg.Item1;
				}

				// Update URLs.
				oapkk.Clear();
				// Several URLs arrive in one string separated by newlines; each one becomes an
				// entry that onMapCopyrightTextClick opens.
				if (!string.IsNullOrEmpty(msg.Item3)) // URL(s)? 
					// Exists.
					oapkk.AddRange(msg.Item3.Split('\n'));

				oapjm.m_strText = text;

				// Init style.
				if (oapjm != null)
				{
					if (oapjm.m_textStyle.m_font != null)
					{
						oapjm.m_textStyle.m_font.Dispose();
					}
					oapjm.m_textStyle.m_fontRD = FontFactory.Create(FontPreset.MapCopyright);
					oapjm.m_textStyle.m_font = ChartHelpers.CreateFont(oapjm.m_textStyle.m_fontRD, null);
					oapjm.m_locationCoordSystem = CoordinateSystem.ScreenCoordinates;
					oapjm.m_sizing = AnnotationXYSizing.ScreenCoordinates;
					oapjm.m_shadow.m_bVisible = false;
					oapjm.m_textStyle.m_color = ColorRD.Black;
					oapjm.m_textStyle.m_shadow.m_style = TextShadowStyle.HighContrast;
					oapjm.m_textStyle.m_shadow.m_color2 = ColorRD.FromArgb(100, 255, 255, 255);
					oapjm.m_bAllowDragging = false;
					oapjm.m_bUserInteraction = false;
					oapjm.m_fill.m_enumStyle = RectFillStyle.None;
					oapjm.m_bBorderVisible = false;
					oapjm.m_lineStyleArrow.m_color = ColorRD.Transparent;
					// Finish style.
					oapjm.repaint(m_viewXY); // Because the text has been changed.
				}

				// Measures the text so the annotation box can fit it.
				RectangleRD rect = oapfv(oapjm.m_strText, oapjm.m_textStyle.m_fontRD);

				// Text position, equals to bottom right corner, with a bit of padding.
				oapjm.m_sizeScreenCoords = new SizeDoubleXY(oapjm, rect.Width + 5, rect.Height + 5);
				// The box is 5 pixels larger than the text, and its centre sits 5 pixels inside
				// the right margin. For example, with oapci 800, a right margin of 20 and a text
				// width of 95, the box is 100 wide and x = 800 - 20 - 50 - 5 = 725.
				float x = (float)(oapci - m_viewXY.m_iMarginRight - oapjm.m_sizeScreenCoords.m_dWidth / 2 - 5);
				// Vertically, half the text height (without the padding) plus 5 is kept above the
				// bottom margin.
				float y = oapch - m_viewXY.m_iMarginBottom - rect.Height / 2 - 5;
				oapjm.m_pnLocationScreenCoords = new PointDoubleXY(oapjm, x, y);

				// m_bGunked[0] is set before the annotation is drawn directly with its own X axis
				// range.
				oapjm.m_bGunked[0] = true;
				drawAnnotationXY(oapjm.m_axisX.m_dMinimum, oapjm.m_axisX.m_dMaximum, 0, 1, RectangleRD.Empty, oapjm, null);
			}
		}

		internal void onMapCopyrightTextClick(object sender, UserInteractiveDeviceEventArgs e)
		{
			foreach (string url in oapkk)
			{
				if (!string.IsNullOrEmpty(url))
					openPage(url);
			}
		}

		/// <summary>
		/// Opens the page with the shell, so the system handler for the URL or file is used.
		/// </summary>
		private static void openPage(string page)
		{
			try
			{
				// UseShellExecute is required for Process.Start to hand a URL to the default
				// handler.
				Process.Start(new ProcessStartInfo{FileName = page, UseShellExecute = true});
			}
			catch (System.ComponentModel.Win32Exception winErr)
			{
				// A Win32Exception is shown only for this error code; other Win32 errors are
				// ignored without a message.
				if (winErr.ErrorCode == -2147467259)
					MessageBox.Show(winErr.Message);
			}
			catch (Exception generalErr)
			{
				MessageBox.Show(generalErr.Message);
			}
		}

		/// <summary>
		/// Draws the fill, highlight and outline of each polygon series bound to xAxis, and places
		/// its title. Titles go either to the auto label locator or to m_listPolygonTitleItems,
		/// which drawPolygonSeriesTitlePass2 draws later.
		/// </summary>
		private void drawPolygonSeriesTitle(AxisX xAxis, TitlePlacementPass am, double dMinX, double dMaxX, int iSegmentIndex, RectangleRD rectRD, bool bLimitSeriesToXRange)
		{
			// The New pass starts a fresh title list, so titles from the previous frame are not
			// drawn twice.
			if (am == TitlePlacementPass.New)
				m_viewXY.m_listPolygonTitleItems.Clear();

			// With no polygon series the method returns before changing the scissor or
			// anti-aliasing state.
			int count = m_viewXY.m_listPolygonSeries != null ? m_viewXY.m_listPolygonSeries.Count : 0;
			if (count < 1)
				return;

			m_rd.setScissorRect(rectRD);
			// The anti-aliasing state is saved so the per-series settings can be undone at the
			// end.
			bool aaStateBeforePolygonSeriesTitleDraw = m_rd.getAntiAliasing();
			RectangleRD rectBack = new RectangleRD(rectRD.X, rectRD.Y, rectRD.Width, rectRD.Height);

			YAxesLayout lYAxesLayout = YAxesLayout.Layered;
			if (m_viewXY.m_axisLayout != null)
				lYAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;

			for (int i = 0; i < count; i++)
			{
				PolygonSeries series = m_viewXY.m_listPolygonSeries[i];
				if (series.m_iPointCount != 0 &&
					series.m_iAssignXAxisIndex >= 0 && series.m_iAssignYAxisIndex >= 0)
				{
					if (!series.wasCreateDrawObjectsPerformed(m_viewXY))
						series.forceCreateDrawObjects(m_viewXY);

					if (!m_viewXY.getXAxisFor(series))
						throw new ChartException(this, MessageType.InvalidAxisIndexForSeries,
							"Polygon series is assigned for invalid X axis.", false);
					if (!m_viewXY.getYAxisFor(series))
						throw new ChartException(this, MessageType.InvalidAxisIndexForSeries,
							"Polygon series is assigned for invalid Y axis.", false);

					if (series.m_axisX != null && series.m_axisY != null)
					{
						// The New pass draws only series marked behind and the other pass draws
						// only the rest, so each series is drawn once per frame.
						if (am == TitlePlacementPass.New)
						{
							if (!series.m_bBehind)
								continue;
						}
						else
						{
							if (series.m_bBehind)
								continue;
						}

						// A hidden series also drops its title from the label locator, so no stale
						// label remains.
						if (!series.m_bVisible)
						{
							m_viewXY.m_autoLabelLocator.removeLabel(series.m_title);
							continue;
						}

						bool bAxisRangeEmpty = false;

						// Series whose axis range is reported empty are skipped.
						series.isEmpty(ref bAxisRangeEmpty);

						if (series.m_axisX == xAxis & !bAxisRangeEmpty)
						{
							AxisY yAxis = series.m_axisY;
							rectRD = rectBack;

							float seriesSegmentTop, seriesSegmentHeight;

							// Adjust drawing rectangle for separated segment series.
							yAxis.GetGraphSegmentTopAndHeight(out seriesSegmentTop, out seriesSegmentHeight);
							// Segment clipping applies only to stacked or segmented layouts; in a
							// layered layout the full rectangle is used even when the flag is set.
							if (series.m_bLimitYToStackSegment)
							{
								if (lYAxesLayout == YAxesLayout.Stacked ||
									lYAxesLayout == YAxesLayout.Segmented)
								{
									rectRD = new RectangleRD(rectRD.Left, seriesSegmentTop, rectRD.Width, seriesSegmentHeight);
									rectRD.Constrain(rectBack);
								}
							}
							m_rd.setScissorRect(rectRD);

							m_rd.setAntiAliasing(series.m_bAntialias);

							// In Blink mode the highlight color is set from oapbs and oapcf is
							// incremented on each draw; other highlight modes use the series
							// highlight color.
							bool bOnMouseHighlight = false;
							// Paint separated on mouse highlight.
							if (series.IsHighlighted() && oapcd != null)
							{
								// The blink path also forces the separation update below.
								if (series.m_mouseHighlight == Highlight.Blink)
								{
									series.m_bOnMouseHighlight = true;
									oapcd.m_color = oapbs;
									oapcf++;
									bOnMouseHighlight = true;
								}
								else
								{
									series.m_bOnMouseHighlight = true;
									oapcd.m_color = series.m_highlightRenderColor;
								}
							}
							else
								series.m_bOnMouseHighlight = false;

							bool bUpdateSeparation;
							// Separation is recomputed for highlights, separate mode, scrolling X
							// axes, a body pass with no triangle lists yet, or a second pass with
							// no lightning triangles yet.
							if (bOnMouseHighlight || series.m_bSeparateMode ||
								series.m_axisX.m_enumScrollMode != XAxisScrollMode.None ||
								(iSegmentIndex == 0 && series.m_listTriangleLists.Count < 1))
								bUpdateSeparation = true;
							else if (iSegmentIndex == 1)
								bUpdateSeparation = series.m_triangleListLightning == null;
							else
								bUpdateSeparation = false;

							// When series are limited to the X range and the axis has a large data
							// set start index, the body pass also forces an update.
							if (!bUpdateSeparation && bLimitSeriesToXRange && iSegmentIndex == 0 && 0 <= xAxis.m_iLargeDataSetStartIndex)
								bUpdateSeparation = true;

							if (bUpdateSeparation)
								series.updateSeparation(seriesSegmentTop, seriesSegmentHeight, dMinX, dMaxX, iSegmentIndex, rectRD);

							if (series.m_bDrawPossible)
							{
								int separatedIndex = series.getSeparatedIndex();

								m_rd.setColor(oapeu, 0);
								bool bHighlighted = series.IsHighlighted();
								DrawRegion clipRegion = null;
								// A clip region exists only while the series has a clip shape;
								// otherwise the cached region is cleared. The region applies to
								// the fills and is released right after them.
								if (series.m_clipShape != null)
									clipRegion = createClipRegion(series, dMinX, dMaxX, seriesSegmentTop, seriesSegmentHeight);
								else
									series.m_clipRegionCache = null;

								// Segment 0 draws the separated body pieces at separatedIndex; any
								// other segment draws the lightning triangle lists.
								if (iSegmentIndex == 0)
								{
									if (0 <= separatedIndex)
									{
										// Each list is checked for being non-empty before the item
										// at separatedIndex is indexed.
										if (series.m_listTriangleLists != null && series.m_listTriangleLists.Count > 0 && series.m_listTriangleLists[separatedIndex].m_listRegions.Count > 0)
											m_rd.drawFilledRegion(series.m_listTriangleLists[separatedIndex].m_listRegions[0]);
										if (series.m_listTriangleListsBorder != null && series.m_listTriangleListsBorder.Count > 0 && series.m_listTriangleListsBorder[separatedIndex].m_listRegions.Count > 0)
											m_rd.drawFilledRegion(series.m_listTriangleListsBorder[separatedIndex].m_listRegions[0]);
										if (clipRegion != null)
											m_rd.setClipRegion(clipRegion);

										fillRectangle(series.m_listSeparatedSegments[separatedIndex], series.m_fill, false, rectRD);
										if (bHighlighted)
											fillRectangle(series.m_listSeparatedSegments[separatedIndex], oapcd, false, rectRD);
									}
								}
								else if (series.m_triangleListLightning != null)
								{
									// Fill and border triangles are drawn before the clip region
									// is set, so only the rectangle fills below are clipped.
									m_rd.drawFilledRegion(series.m_triangleListLightning);
									m_rd.drawFilledRegion(series.m_triangleListLightningBorder);
									if (clipRegion != null)
										m_rd.setClipRegion(clipRegion);

									fillRectangle(series.m_rectLightningSegment, series.m_fill, false, rectRD);
									if (bHighlighted)
										fillRectangle(series.m_rectLightningSegment, oapcd, false, rectRD);
								}

								// The region is released before the outline, so the outline is
								// drawn unclipped.
								DrawRegion.Release(ref clipRegion);
								series.m_bOnMouseHighlight = bHighlighted;

								// Draw the outline.
								DrawRegion outline = null;
								// The outline follows the same choice between segment 0 and
								// segment 1 as the fill.
								if (iSegmentIndex == 0 && series.m_listOutlineSegments != null && series.m_listOutlineSegments.Count > 0 && series.m_listOutlineSegments[separatedIndex].m_listRegions.Count > 0)
									outline = series.m_listOutlineSegments[separatedIndex].m_listRegions[0];
								else if (iSegmentIndex == 1 && series.m_outlineLightning != null)
									outline = series.m_outlineLightning;

								if (outline != null)
								{
									m_rd.setAntiAliasing((uint)series.m_lineStyle.m_enumAntiAliasing != 0);
									m_rd.drawRegion(outline);
								}
								m_rd.resetClipRegion();

								// A title is placed only when the series is drawable, its title is
								// visible, and either this is segment 1 or a valid separated index
								// exists.
								if (series.m_bDrawPossible && series.m_title.m_bVisible && (iSegmentIndex == 1 || 0 <= separatedIndex))
								{
									// Auto placement requires both the title setting and the
									// locator-wide switch.
									bool bAutoPlacement = series.m_title.m_bAutoPlacement && m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement;
									PolygonSeriesTitle title = series.m_title;

									Alignment avAutoplacementVert = Alignment.Center;
									Alignment ahAutoplacementHoriz = Alignment.Center;
									PointFloat titlePoint = new PointFloat();

									bool bUseOutline = title.m_border.m_style == BorderType.Outer;
									float fOutlineWidth = (float)title.m_border.m_dWidth;
									FontRD useFont = title.m_fontRD;
									// The text size is measured once and then kept until the
									// rectangle is reset to Empty.
									if (title.m_rectText == RectangleRD.Empty)
										title.m_rectText = oapfv(title.m_strTitleText, useFont);
									
									float anchorPointX = 0, anchorPointY = 0;
									RectangleRD rect = series.m_rectLightningSegment;
									if (iSegmentIndex != 1)
										rect = series.m_listSeparatedSegments[separatedIndex];

									// Left and Right anchors move inward by the outer border
									// width, so the border stays inside the polygon rectangle.
									if (title.m_enumHorizAlign == PolygonTitleAlignmentHorizontal.Left)
									{
										anchorPointX = rect.Left;
										if (bUseOutline)
											anchorPointX += fOutlineWidth;
									}
									else if (title.m_enumHorizAlign == PolygonTitleAlignmentHorizontal.Right)
									{
										anchorPointX = rect.Left + rect.Width;
										if (bUseOutline)
											anchorPointX -= fOutlineWidth;
									}
									else if (title.m_enumHorizAlign == PolygonTitleAlignmentHorizontal.Center)
									{
										anchorPointX = rect.Left + rect.Width / 2;
										ahAutoplacementHoriz = Alignment.Center;
									}
									else if (title.m_enumHorizAlign == PolygonTitleAlignmentHorizontal.CenterOfGravity)
									{
										anchorPointX = series.m_centerOfGravity.X;
										ahAutoplacementHoriz = Alignment.Center;
									}

									// Top and Bottom anchors are pulled back inside the Y segment,
									// by half the text height, when the series is limited to its
									// segment.
									if (series.m_title.m_enumVertAlign == PolygonTitleAlignmentVertical.Top)
									{
										anchorPointY = rect.Top;
										if (bUseOutline)
											anchorPointY += fOutlineWidth;
										if ((series.m_bLimitYToStackSegment) && (anchorPointY < seriesSegmentTop))
											anchorPointY = seriesSegmentTop + title.m_rectText.Height / 2;

										avAutoplacementVert = Alignment.Far;
									}
									else if (series.m_title.m_enumVertAlign == PolygonTitleAlignmentVertical.Bottom)
									{
										anchorPointY = rect.Top + rect.Height;
										if (bUseOutline)
											anchorPointY -= fOutlineWidth;
										if ((series.m_bLimitYToStackSegment) && ((seriesSegmentTop + seriesSegmentHeight) < anchorPointY))
											anchorPointY = seriesSegmentTop + seriesSegmentHeight - title.m_rectText.Height / 2;
										avAutoplacementVert = Alignment.Near;
									}
									else if (series.m_title.m_enumVertAlign == PolygonTitleAlignmentVertical.Center)
									{
										// A centered title is clamped into the segment. For
										// example, with segment top 100, segment height 200, text
										// height 20 and rectangle centre 95, the anchor becomes
										// 110; a centre at 305 becomes 290.
										anchorPointY = rect.Top + rect.Height / 2;
										if (series.m_bLimitYToStackSegment)
										{
											float halfHeight = title.m_rectText.Height / 2;
											if (anchorPointY < seriesSegmentTop + halfHeight)
												anchorPointY = seriesSegmentTop + halfHeight;
											else
											{
												if ((seriesSegmentTop + seriesSegmentHeight - halfHeight) < anchorPointY)
													anchorPointY = seriesSegmentTop + seriesSegmentHeight - halfHeight;
											}
										}
										avAutoplacementVert = Alignment.Center;
									}
									else if (series.m_title.m_enumVertAlign == PolygonTitleAlignmentVertical.CenterOfGravity)
									{
										anchorPointY = series.m_centerOfGravity.Y;
										avAutoplacementVert = Alignment.Center;
									}

									// The user offset is applied after alignment and clamping, so
									// an offset can move the title outside the segment.
									anchorPointX += title.m_offset.m_iX;
									anchorPointY += title.m_offset.m_iY;

									titlePoint = new PointFloat(anchorPointX, anchorPointY);

									// Lightning adjustment replaces the computed point and may
									// change both alignments.
									if (title.m_bAdjustForLightning)
										titlePoint = adjustPolygonTitlePlacement(title, ref avAutoplacementVert, ref ahAutoplacementHoriz);

									TitleDrawItem pytPlace = new TitleDrawItem(series, title, title.m_strTitleText, new PointFloat(titlePoint.X, titlePoint.Y),
										useFont, title.m_color, (TitleAlignment)ahAutoplacementHoriz, (TitleAlignment)avAutoplacementVert, title.m_dAngle, ref title.m_rectText);

									// The glyph rectangle is centred on the translated point and
									// its coordinates are truncated to integers for the background
									// and hit area.
									PointFloat pt = translateTitlePosition(pytPlace, oapfv);
									RectangleRD rectGlyph = new RectangleRD(pt.X - title.m_rectText.Width / 2,
										pt.Y - title.m_rectText.Height / 2, title.m_rectText.Width, title.m_rectText.Height);
									title.m_rectGlyph = title.m_rectBack = 
										new RectangleRD((int)rectGlyph.Left, (int) rectGlyph.Top, (int)(rectGlyph.Width), (int)(rectGlyph.Height));

									// Auto-placed titles are left to the label locator; all other
									// titles, including lightning-adjusted ones, are queued for
									// the second pass.
									if (bAutoPlacement && !title.m_bAdjustForLightning)
										m_viewXY.m_autoLabelLocator.addLabel(new LabelLocatorItem(pytPlace));
									else
										m_viewXY.m_listPolygonTitleItems.Add(pytPlace);
								}
								else
									m_viewXY.m_autoLabelLocator.removeLabel(series.m_title);
							}
							else
								m_viewXY.m_autoLabelLocator.removeLabel(series.m_title);
						}
					}
				}
			}

			// Restores the anti-aliasing state saved at the start; the last scissor rectangle
			// stays in place.
			m_rd.setAntiAliasing(aaStateBeforePolygonSeriesTitleDraw);
		}

		/// <summary>
		/// Draws one queued polygon title: its background box, then any shadow copies, then the
		/// text, and registers the drawn items with the label locator.
		/// </summary>
		private void drawPolygonSeriesTitlePass2(RectangleRD rectBounds, TitleDrawItem item)
		{
			List<TitleDrawItem> list = new List<TitleDrawItem>(9);

			PolygonSeries series = item.m_chartData as PolygonSeries;
			PointFloat pnt = item.m_pnMidDrawCenter;
			PolygonSeriesTitle title = series.m_title;
			TitleAlignment horizontalAlignment = item.m_enumHorizAlignment;
			TitleAlignment verticalAlignment = item.m_enumVertAlignment;

			RectangleRD rect = title.m_rectGlyph;

			float px = pnt.X, py = pnt.Y;
			RectangleRD backup = m_rd.getScissorRect();
			// A segment-limited series clips to its Y axis segment. The default is the area
			// between the margins, which is used only when the series has no Y axis.
			if (series.m_bLimitYToStackSegment)
			{
				RectangleRD seriesScissorRect = new RectangleRD(); // Series chart draw region.
				float yAxisTop = m_viewXY.m_iMarginTop;
				float yAxisHeight = oapch - yAxisTop - m_viewXY.m_iMarginBottom;
				if (series.m_axisY != null)
					series.m_axisY.GetGraphSegmentTopAndHeight(out yAxisTop, out yAxisHeight);
				seriesScissorRect.X = rectBounds.X;
				seriesScissorRect.Y = yAxisTop;
				seriesScissorRect.Width = rectBounds.Width;
				seriesScissorRect.Height = yAxisHeight;
				m_rd.setScissorRect(seriesScissorRect);
			}
			else
				m_rd.setScissorRect(rectBounds);
			// The background box rotates about its centre (0.5, 0.5) by the title angle and uses
			// the title border settings.
			fillRectangle(rect, new PointFloat(0.5f, 0.5f), title.m_fill, false, rectBounds,
				title.m_dAngle, title.m_border.m_style, (float)title.m_border.m_dWidth,
				title.m_border.m_color, title.m_border.m_fill, false);
			FontRD wutFont = title.m_fontRD;
			// DropShadow adds one copy at the shadow offset; HighContrast adds eight copies one
			// pixel away in every direction, using m_color2.
			if (title.m_shadow.m_style == TextShadowStyle.DropShadow)
			{
				PointFloat shadowPoint = new PointFloat(px + title.m_shadow.m_offset.m_iX, py + title.m_shadow.m_offset.m_iY);
				RectangleRD rectDummy = new RectangleRD();
				list.Add(new TitleDrawItem(series, title, title.m_strTitleText, shadowPoint,
					wutFont,
					title.m_shadow.m_color, horizontalAlignment, verticalAlignment,
					title.m_dAngle, ref rectDummy));
			}
			else if (title.m_shadow.m_style == TextShadowStyle.HighContrast)
			{
				RectangleRD rectDummy = new RectangleRD();
				// Together the two arrays list the eight neighbouring pixel offsets around the
				// text position.
				int[] iXA = {  1,  1, 1,  0, -1, -1, -1,  0 };
				int[] iYA = { -1,  0, 1,  1,  1,  0, -1, -1 };
				for (int i = 0; i < 8; i++)
				{
					PointFloat shadowPoint = new PointFloat(px + iXA[i], py + iYA[i]);
					list.Add(new TitleDrawItem(series, title, title.m_strTitleText, shadowPoint,
						wutFont,
						title.m_shadow.m_color2, horizontalAlignment, verticalAlignment,
						title.m_dAngle, ref rectDummy));
				}
			}
			// The highlight background color is used only while this title is the mouse-tracked
			// object and its highlight mode is not None.
			if ((m_viewXY.m_mouseTracking.m_highlightObject == (object)title) && (title.m_mouseHighlight != Highlight.None))
				item.m_colorBack = onPolyTitleHighlightItemColorPick(title);
			// The real text is added after its shadows, so it comes last in the draw list.
			list.Add(item);

			// Draw the polygon series title.
			m_rd.drawTexts(list, false);

			// The previous scissor is restored only in the segment-limited case; otherwise
			// rectBounds stays set.
			if (series.m_bLimitYToStackSegment)
				m_rd.setScissorRect(backup);

			// All copies, shadows included, are registered with the label locator.
			m_viewXY.m_autoLabelLocator.registerLabels(list);
		}



		/// <summary>
		/// Draws the line collections on the given side (behind or in front) whose X axis is xAxis,
		/// for the body segment (0) or the lightning segment (1), with optional Y segment clipping
		/// and clip shapes.
		/// </summary>
		private void drawLineCollection(AxisX xAxis, double xbegin, double xend, int iSegmentIndex, RectangleRD rectRD, bool bDrawBehind, bool bLimitSeriesToXRange)
		{
			int count = m_viewXY.m_listLineCollections != null ? m_viewXY.m_listLineCollections.Count : 0;
			if (count < 1)
				return;

			bool bUnvisible = false;
			RectangleRD rectBack = new RectangleRD(rectRD.X, rectRD.Y, rectRD.Width, rectRD.Height);

			YAxesLayout lYAxesLayout = YAxesLayout.Layered;
			if (m_viewXY.m_axisLayout != null)
				lYAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;

			for (int i = 0; i < count; i++)
			{
				LineCollection collect = m_viewXY.m_listLineCollections[i];
				// Null, hidden and other-side collections are skipped without touching their draw
				// objects.
				if (collect != null && collect.m_bBehind == bDrawBehind && collect.m_bVisible)
				{
					// Draw objects are created before the axis checks so that m_axisX and m_axisY
					// can be resolved.
					collect.forceCreateDrawObjects(m_viewXY);

					if (collect.m_iAssignXAxisIndex >= 0 && collect.m_iAssignYAxisIndex >= 0)
					{
						if (!m_viewXY.getXAxisFor(collect))
							throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "LineCollection is assigned for invalid X axis.", false);
						if (!m_viewXY.getYAxisFor(collect))
							throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "LineCollection is assigned for invalid Y axis.", false);

						// Runs the creation again when an axis reference is still missing after
						// the checks passed.
						if (collect.m_axisX == null || collect.m_axisY == null)
							collect.forceCreateDrawObjects(m_viewXY);

						if (collect.m_axisX == xAxis & !bUnvisible)
						{
							AxisY yAxis = collect.m_axisY;
							if (yAxis != null)
							{
								collect.isEmptyLines(ref bUnvisible); // FALSE if visible!
								rectRD = rectBack;

								float seriesSegmentTop, seriesSegmentHeight;

								// Adjust drawing rectangle for separated segment series.
								yAxis.GetGraphSegmentTopAndHeight(out seriesSegmentTop, out seriesSegmentHeight);
								// As with polygon series, segment clipping applies only in stacked
								// or segmented layouts.
								if (collect.m_bLimitYToStackSegment)
								{
									if (lYAxesLayout == YAxesLayout.Stacked ||
										lYAxesLayout == YAxesLayout.Segmented)
									{
										rectRD = new RectangleRD(rectRD.Left, seriesSegmentTop, rectRD.Width, seriesSegmentHeight);
										rectRD.Constrain(rectBack);
									}
								}
								m_rd.setScissorRect(rectRD);

								// Blink highlighting sets render parameters for this segment and
								// increments oapcf; any highlight sets m_bOnMouseHighlight.
								if (collect.IsHighlighted())
								{
									if (collect.m_mouseHighlight == Highlight.Blink)
									{
										collect.setRenderParamsForMouseHighlightRender(iSegmentIndex, false);
										oapcf++;
									}
									collect.m_bOnMouseHighlight = true;
								}
								else
									collect.m_bOnMouseHighlight = false;

								bool bForceUpdate = false;
								// Large data sets with X-range limiting force the body update even
								// when the body is not marked drawable.
								if (bLimitSeriesToXRange && iSegmentIndex == 0 && 0 <= xAxis.m_iLargeDataSetStartIndex)
									bForceUpdate = true;

								if ((iSegmentIndex == 0 && collect.m_bDrawPossibleBody) || bForceUpdate)
									collect.updateDrawData(xbegin, xend, iSegmentIndex);
								else if (iSegmentIndex == 1 && collect.m_bDrawPossibleLightning)
									collect.updateDrawData(xbegin, xend, iSegmentIndex);

								bool isVisible = false;
								// When valid statistics show the data lies entirely outside
								// xbegin..xend, or outside the Y axis range for a segment-limited
								// collection, the flag is set and nothing is drawn.
								if (collect.m_stat.StatDataValid)
								{
									if (collect.m_stat.VisibleXMax < xbegin || collect.m_stat.VisibleXMin > xend ||
										(collect.m_bLimitYToStackSegment && (collect.m_stat.VisibleYMax < yAxis.m_dMinimum || collect.m_stat.VisibleYMin > yAxis.m_dMaximum)))
										isVisible = true;
								}

								if (!isVisible)
								{
									DrawRegion curSeg = null;
									// When limited to the X range, segment 0 draws the first
									// region segment that overlaps the X axis viewport; otherwise
									// it draws the first segment. Segment 1 draws the outline.
									if (iSegmentIndex == 0 && collect.m_fpbSegments != null)
									{
										foreach (RegionSegment seg in collect.m_fpbSegments)
											if (!bLimitSeriesToXRange || seg.isInViewPort(collect.m_axisX.m_dataViewPortXAxis))
											{
												curSeg = seg.m_listRegions[0];
												break;
											}
									}
									else if (iSegmentIndex == 1 && collect.m_fpbOutline != null)
										curSeg = collect.m_fpbOutline;
									if (curSeg != null)
									{
										m_rd.setAntiAliasing((uint)collect.m_lineStyle.m_enumAntiAliasing != 0);
										// With a clip shape, oapjc is first filled using oapeu;
										// then the region built from the shape becomes the clip
										// for the line drawing.
										if (collect.m_clipShape != null)
										{
											m_rd.setColor(oapeu, 0);
											m_rd.drawFilledRegion(oapjc);
											DrawRegion clipRegion = createClipRegion(collect, xbegin, xend, seriesSegmentTop, seriesSegmentHeight);
											m_rd.setClipRegion(clipRegion);
											// The clip region is freed right after it is set, and
											// the clip is reset once the lines are drawn.
											DrawRegion.Free(clipRegion);
										}
										else
											collect.m_clipRegionCache = null;

										m_rd.drawRegion(curSeg);

										if (collect.m_clipShape != null)
											m_rd.resetClipRegion();
									}
								}
							}
						}
					}
				}
			}
		}

	}
}
