/*
 * Builds the XY view's default axis and legend collections and releases the bitmap-fill textures
 * held by its axes, bands, annotations, markers and series. It lays out the cached top and height
 * of each Y axis, either overlaid or stacked, and hands Segmented layout to the axis layout
 * object. It measures X axis heights and Y axis widths and manages the data cursor instance.
 * Dependency property callbacks copy new values into the view's m_ fields, mostly through
 * HandleCollectionChange. After axis, border or layout changes they also re-check dependents and
 * invalidate the chart.
 */
using ElvaRo.Common.InternalExtensions;
using ElvaRo.WPF.BindableCharting.Annotations;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.DataCursor;
using ElvaRo.WPF.BindableCharting.EventMarkers;
using ElvaRo.WPF.BindableCharting.SeriesXY;
using ElvaRo.WPF.BindableCharting.TypeConverters;
using System;
using System.ComponentModel;
using System.Windows;

namespace ElvaRo.WPF.BindableCharting.Views.ViewXY
{
	/// <summary>
	/// View class, that allows displaying series in XY Axis (that also can be called "XoY" or "(x,y)").
	/// This view supports multiple X and Y axes. Use the <see cref="View2D.SeriesID"/> properties to chose which axes your series will be attached to.
	/// The series will display data on its associated axes.
	/// </summary>
	public partial class ViewXY : View2D
	{
		#region Events

		/// <summary>
		/// Occurs when zooming is about to start inside the viewport area.
		/// </summary>
		[field: NonSerialized]
		[Category("Chart")]
		[Description("Zooming is about to start.")]
		public event BeforeZoomingEventHandler BeforeZooming;

		/// <summary>
		/// Occurs when panning is about to start.
		/// </summary>
		[field: NonSerialized]
		[Category("Chart")]
		[Description("Panning is about to start.")]
		public event BeforePanningEventHandler BeforePanning;

		/// <summary>
		/// Occurs when zooming is done inside the viewport area.
		/// Can be useful to keep several charts in sync, or load new data.
		/// </summary>
		/// <example>
		/// When viewXY1 is Zoomed -> update chart viewXY2
		/// <code>
		/// viewXY1.Zoomed += viewXY1_Zoomed;
		/// public void viewXY1_Zoomed(object sender, ZoomedEventArgs e)
		/// {
		///		viewXY2.YAxes[0].SetRange(viewXY1.YAxes[0].Minimum, viewXY1.YAxes[0].Maximum);
		///		viewXY2.XAxes[0].SetRange(viewXY1.XAxes[0].Minimum, viewXY1.XAxes[0].Maximum);
		///	}
		/// </code>
		/// </example>
		[field: NonSerialized]
		[Category("Chart")]
		[Description("Zooming has ended.")]
		public event ZoomedEventHandler Zoomed;

		/// <summary>
		/// Occurs when panning is done inside the viewport area.
		/// </summary>
		[field: NonSerialized]
		[Category("Chart")]
		[Description("Panning has ended.")]
		public event PannedEventHandler Panned;		

		/// <summary>
		/// Occurs when the y-axis gap is reduced to zero, if y-axes do not fit with applied gap to graph area.
		/// Y-axis gap is zeroed to fit them if stacked y-axes do not fit to graph area, before applying minimum height.
		/// </summary>
		[field: NonSerialized]
		[Category("Chart")]
		[Description("Occurs when the y-axis gap is reduced to zero, if y-axes do not fit with applied gap to graph area.")]
		public event YAxisGapChangedEventHandler YAxisGapChanged;

		#endregion

		/// <summary>
		/// Creates a default x-axis collection which only contains a single default <see cref="ElvaRo.WPF.BindableCharting.Axes.AxisX"/>.
		/// </summary>
		/// <returns>The default axis set.</returns>
		/// <example>
		/// Create a default x-axis collection and modify the <see cref="ElvaRo.WPF.BindableCharting.Axes.AxisX.Visible"/> property.
		/// <code>
		/// v.XAxes = ViewXY.CreateDefaultXAxes();
		/// v.XAxes[0].Visible = false;
		/// </code>
		/// </example>
		public static AxisXCollection CreateDefaultXAxes()
		{
			// Each call builds a fresh collection holding one new axis, so views never share a
			// default axis instance.
			return new AxisXCollection() {new AxisX()};
		}

		/// <summary>
		/// Creates a default y-axis collection which only contains a single default <see cref="ElvaRo.WPF.BindableCharting.Axes.AxisY"/>.
		/// </summary>
		/// <returns>The created y-axis collection.</returns>
		public static AxisYCollection CreateDefaultYAxes()
		{
			return new AxisYCollection() { new AxisY()};
		}

		/// <summary>
		/// Creates a default <see cref="LegendBoxXYCollection"/> which only contains a single default <see cref="LegendBoxXY"/>.
		/// </summary>
		/// <returns>The created legend box collection.</returns>
		public static LegendBoxXYCollection CreateDefaultLegendBoxes()
		{
			return new LegendBoxXYCollection() { new LegendBoxXY()};
		}

		/// <inheritdoc />
		internal override void FreeAllBitmapFillTextures()
		{
			// The base class releases its own textures first; the rest of this method walks every
			// owner of a bitmap fill that this view keeps.
			base.FreeAllBitmapFillTextures();

			// A non-negative m_surfaceGeometry marks a texture held by the map. It is passed by
			// ref so the chart's disposer can update the stored handle.
			if (m_chart != null && m_map != null && 0 <= m_map.m_surfaceGeometry)
			{
				m_chart.DisposeTexture(ref m_map.m_surfaceGeometry);
			}

			// Intensity grid series hold two pixel-map draw-data objects in addition to their
			// title fill, which is handled in a later loop.
			if (m_listIntensityGridSeries != null && 0 < m_listIntensityGridSeries.Count)
			{
				foreach (IntensityGridSeries series in m_listIntensityGridSeries)
				{
					if (series != null)
					{
						// Dispose textures.
                        RenderingEngine.DrawData.DisposeAndNull(ref series.m_ddPixelMap0);
                        RenderingEngine.DrawData.DisposeAndNull(ref series.m_ddPixelMap1);

						// Setting -1 clears the record of the last pixel map used, since both
						// pixel maps have just been released.
						series.m_iLastTexture = -1;
					}
				}
			}
			
			// Each fill or title may or may not carry a bitmap fill, so every link in the chain is
			// null-checked and items without one are skipped.
			if (m_listAnnotations != null)
			{
				foreach (AnnotationXY annotation in m_listAnnotations)
				{
					if (annotation.m_fill != null && annotation.m_fill.m_bitmapFill != null)
					{
						annotation.m_fill.m_bitmapFill.DisposeTexture();
					}
				}
			}

			if (m_listXAxes != null)
			{
				foreach (AxisX axis in m_listXAxes)
				{
					// Axis titles are the only bitmap fill an axis holds here; the same check
					// repeats for Y axes below.
					if (axis.m_title != null && axis.m_title.m_fill != null && axis.m_title.m_fill.m_bitmapFill != null)
					{
						axis.m_title.m_fill.m_bitmapFill.DisposeTexture();
					}
				}
			}

			if (m_listYAxes != null)
			{
				foreach (AxisY axis in m_listYAxes)
				{
					if (axis.m_title != null && axis.m_title.m_fill != null && axis.m_title.m_fill.m_bitmapFill != null)
					{
						axis.m_title.m_fill.m_bitmapFill.DisposeTexture();
					}
				}
			}

			if (m_listBands != null)
			{
				foreach (Band band in m_listBands)
				{
					// Bands carry two independent fills, the band body and its title, and each is
					// released separately.
					if (band.m_fill != null && band.m_fill.m_bitmapFill != null)
					{
						band.m_fill.m_bitmapFill.DisposeTexture();
					}
					if (band.m_title != null && band.m_title.m_fill != null && band.m_title.m_fill.m_bitmapFill != null)
					{
						band.m_title.m_fill.m_bitmapFill.DisposeTexture();
					}
				}
			}

			if (m_listChartEventMarkers != null)
			{
				foreach (ChartEventMarker eventMarker in m_listChartEventMarkers)
				{
					// Event markers release textures through their symbol rather than through a
					// fill object.
					if (eventMarker.m_symbol != null)
					{
						eventMarker.m_symbol.DisposeTextures();
					}
				}
			}

			if (m_listAreaSeries != null)
			{
				foreach (AreaSeries areaSeries in m_listAreaSeries)
				{
					if (areaSeries.m_title != null && areaSeries.m_title.m_fill != null && areaSeries.m_title.m_fill.m_bitmapFill != null)
					{
						areaSeries.m_title.m_fill.m_bitmapFill.DisposeTexture();
					}
				}
			}

			if (m_listBarSeries != null)
			{
				foreach (BarSeries barSeries in m_listBarSeries)
				{
					// Bar series, like bands and polygons, have a body fill besides the title
					// fill.
					if (barSeries.m_fill != null && barSeries.m_fill.m_bitmapFill != null)
					{
						barSeries.m_fill.m_bitmapFill.DisposeTexture();
					}
					if (barSeries.m_title != null && barSeries.m_title.m_fill != null && barSeries.m_title.m_fill.m_bitmapFill != null)
					{
						barSeries.m_title.m_fill.m_bitmapFill.DisposeTexture();
					}
				}
			}

			if (m_listConstantLineSeries != null)
			{
				foreach (ConstantLine constantLineSeries in m_listConstantLineSeries)
				{
					if (constantLineSeries.m_title != null && constantLineSeries.m_title.m_fill != null && constantLineSeries.m_title.m_fill.m_bitmapFill != null)
					{
						constantLineSeries.m_title.m_fill.m_bitmapFill.DisposeTexture();
					}
				}
			}

			if (m_listFreeformPointLineSeries != null)
			{
				foreach (FreeformPointLineSeries fplSeries in m_listFreeformPointLineSeries)
				{
					if (fplSeries.m_title != null && fplSeries.m_title.m_fill != null && fplSeries.m_title.m_fill.m_bitmapFill != null)
					{
						fplSeries.m_title.m_fill.m_bitmapFill.DisposeTexture();
					}
				}
			}

			if (m_listHighLowSeries != null)
			{
				foreach (HighLowSeries hlSeries in m_listHighLowSeries)
				{
					if (hlSeries.m_title != null && hlSeries.m_title.m_fill != null && hlSeries.m_title.m_fill.m_bitmapFill != null)
					{
						hlSeries.m_title.m_fill.m_bitmapFill.DisposeTexture();
					}
				}
			}

			if (m_listIntensityGridSeries != null)
			{
				// This second pass over intensity grids releases title fills; the earlier pass
				// released only the pixel maps.
				foreach (IntensityGridSeries intensityGridSeries in m_listIntensityGridSeries)
				{
					if (intensityGridSeries.m_title != null && intensityGridSeries.m_title.m_fill != null && intensityGridSeries.m_title.m_fill.m_bitmapFill != null)
					{
						intensityGridSeries.m_title.m_fill.m_bitmapFill.DisposeTexture();
					}
				}
			}

			if (m_listIntensityMeshSeries != null)
			{
				foreach (IntensityMeshSeries ims in m_listIntensityMeshSeries)
				{
					if (ims.m_title != null && ims.m_title.m_fill != null && ims.m_title.m_fill.m_bitmapFill != null)
					{
						ims.m_title.m_fill.m_bitmapFill.DisposeTexture();
					}
				}
			}

			if (m_listLineCollections != null)
			{
				foreach (LineCollection lc in m_listLineCollections)
				{
				  if (lc.m_title != null && lc.m_title.m_fill != null && lc.m_title.m_fill.m_bitmapFill != null)
				  {
				    lc.m_title.m_fill.m_bitmapFill.DisposeTexture();
				  }
				}
			}
			
			if (m_listPointLineSeries != null)
			{
				foreach (PointLineSeries plSeries in m_listPointLineSeries)
				{
					if (plSeries.m_title != null && plSeries.m_title.m_fill != null && plSeries.m_title.m_fill.m_bitmapFill != null)
					{
						plSeries.m_title.m_fill.m_bitmapFill.DisposeTexture();
					}
				}
			}

			if (m_listPolygonSeries != null)
			{
				foreach (PolygonSeries polySeries in m_listPolygonSeries)
				{
					// Polygon series release both the area fill and the title fill.
					if (polySeries.m_fill != null && polySeries.m_fill.m_bitmapFill != null)
					{
						polySeries.m_fill.m_bitmapFill.DisposeTexture();
					}
					if (polySeries.m_title != null && polySeries.m_title.m_fill != null && polySeries.m_title.m_fill.m_bitmapFill != null)
					{
						polySeries.m_title.m_fill.m_bitmapFill.DisposeTexture();
					}
				}
			}
			
			if (m_listSampleDataSeries != null)
			{
				foreach (SampleDataSeries sampleDataSeries in m_listSampleDataSeries)
				{
					if (sampleDataSeries.m_title != null && sampleDataSeries.m_title.m_fill != null && sampleDataSeries.m_title.m_fill.m_bitmapFill != null)
					{
						sampleDataSeries.m_title.m_fill.m_bitmapFill.DisposeTexture();
					}
				}
			}
			
			if (m_listStockStickSeries != null)
			{
				foreach (StockSeries ssSeries in m_listStockStickSeries)
				{
					if (ssSeries.m_title != null && ssSeries.m_title.m_fill != null && ssSeries.m_title.m_fill.m_bitmapFill != null)
					{
						ssSeries.m_title.m_fill.m_bitmapFill.DisposeTexture();
					}
				}
			}
		}

		/// <inheritdoc />
		internal override void SizeChanged(int width, int height)
		{
			// The base size handling runs before this view compares the new width with the stored
			// one.
			base.SizeChanged(width, height);

			// Clear caches if width is changed.
			if (m_rectSize.Width != width)
			{
				// A value of -1 marks that no earlier update exists. Each of these series then
				// rebuilds its line rather than continuing from a sample index placed for the old
				// pixel width. A change of height alone leaves these indexes as they are.
				if (m_listLiteFreeformLineSeries != null)
				{
					foreach (LiteFreeformLineSeries series in m_listLiteFreeformLineSeries)
					{
						series.m_iLinePreviousUpdateLastSampleIndex = -1;
					}
				}

				if (m_listLiteLineSeries != null)
				{
					foreach (LiteLineSeries series in m_listLiteLineSeries)
					{
						series.m_iLinePreviousUpdateLastSampleIndex = -1;
					}
				}

				if (m_listSampleDataBlockSeries != null)
				{
					foreach (SampleDataBlockSeries series in m_listSampleDataBlockSeries)
					{
						series.m_iLinePreviousUpdateLastSampleIndex = -1;
					}
				}
			}

			// The size is stored only after the comparison above. Storing it first would make the
			// width check always false.
			m_rectSize.Width = width;
			m_rectSize.Height = height;			
		}

		/// <summary>
		/// Updates y axis heights and positions.
		/// </summary>
		internal bool UpdateYAxisTopAndHeight()
		{
			// Not loaded or deserialized, shouldn't update yet.
			if (m_chart == null)
			{
				// SetSubNodeOwners is tried when no chart is attached yet. m_chart is then checked
				// again, and if it is still null no layout is done and false reports that nothing
				// changed.
				SetSubNodeOwners(this);
			}
			if (m_chart == null)
			{
				return false;
			}

			// Without an axis layout object, axes overlay each other with no gap between segments.
			YAxesLayout eYAxesLayout = YAxesLayout.Layered;
			int segmentGap = 0;
			if (m_axisLayout != null)
			{
				eYAxesLayout = m_axisLayout.m_YAxesLayout;
				segmentGap = m_axisLayout.m_iSegmentsGap;
			    if (eYAxesLayout == YAxesLayout.Segmented)
			    {
			      // Segmented layout is computed entirely by the axis layout object, and its
			      // result is returned without running the code below.
			      return m_axisLayout.PrepareSegmentDimensions(this);
			    }				    
			}
			
			// An empty Y axis list gives an index of -1, and there is nothing to lay out.
			int iLastAxisIndex = m_listYAxes.Count - 1;
			if (iLastAxisIndex < 0)
			{
				return false;
			}
			// Automatic legend spacing needs the per-axis gap arrays from the legend layout
			// calculator. Until those exist the layout is skipped.
			if (m_bAutoSpaceLegendBoxes && m_chart.m_legendBoxLayoutCalculator.m_aGapsTop == null)
			{
			  return false;
			}
			
			// Example: a client height of 400 with margins of 30 and 20 gives 350. The result is
			// clamped to at least 1 pixel so later divisions stay positive.
			float fPlotAreaHeight = m_chart.m_iClientSizeH - m_iMarginTop - m_iMarginBottom;
			if (fPlotAreaHeight < 1)
			{
				fPlotAreaHeight = 1;
			}
			// The unreduced height is kept for the fallback used when stacked segments do not fit.
			float fPlotAreaHeightTemp = fPlotAreaHeight;

			int iMTemp = m_iMarginTop;
			// bAnyChanged collects whether any cached top or height differs from its new value,
			// and it becomes the return value.
			bool bAnyChanged = false;

			// In Layered layout every Y axis gets the same top and height. Only the legend gaps at
			// index 0 are taken from the plot height.
			if (eYAxesLayout == YAxesLayout.Layered) // Value means YAxesOverlay
			{				
				// Apply Banner heights to Y Axes in Layered layout.
				if (m_bAutoSpaceLegendBoxes)
				{
				  fPlotAreaHeight -= m_chart.m_legendBoxLayoutCalculator.m_aGapsTop[0];
				  fPlotAreaHeight -= m_chart.m_legendBoxLayoutCalculator.m_aGapsBottom[0];
				  iMTemp += (int)m_chart.m_legendBoxLayoutCalculator.m_aGapsTop[0];
				}

				for (int i = 0; i < m_listYAxes.Count; i++)
				{
					AxisY axisY = m_listYAxes[i];
					if (axisY != null)
					{
						// Each value is compared before it is overwritten, so the return value
						// reflects real changes.
						bAnyChanged |= axisY.m_fCachedTop != (float)(iMTemp);
						bAnyChanged |= axisY.m_fCachedHeight != fPlotAreaHeight;

						axisY.m_fCachedTop = (float)(iMTemp);
						axisY.m_fCachedHeight = fPlotAreaHeight;
						axisY.m_bCachedTopAndHeight = true;
					}
				}
			}
			else if (eYAxesLayout == YAxesLayout.Stacked) // Value means YAxesStack
			{
				// All segments except last one has segment gap.
				fPlotAreaHeight -= iLastAxisIndex * segmentGap;
				
				// Apply Banner heights to Y Axes in YAxesStack layout.
				if (m_bAutoSpaceLegendBoxes)
				{
				  // Each stacked axis gives up its own top and bottom legend gap before the
				  // remaining height is split evenly.
				  for (int i = 0; i <= iLastAxisIndex; i++)
				  {
				    fPlotAreaHeight -= m_chart.m_legendBoxLayoutCalculator.m_aGapsTop[i];
				    fPlotAreaHeight -= m_chart.m_legendBoxLayoutCalculator.m_aGapsBottom[i];
				  }
				}
				
				// Example: 350 pixels, 3 axes and a gap of 10 leave 350 - 20 = 330, so each axis
				// gets 110.
				fPlotAreaHeight = fPlotAreaHeight / m_listYAxes.Count;


        if (fPlotAreaHeight < 1)
			  {
			    // If gaps and legend space leave less than 1 pixel per axis, the unreduced height
			    // is split evenly with no gap and no legend space. Subscribers then receive the
			    // averaged height.
			    fPlotAreaHeight = fPlotAreaHeightTemp / m_listYAxes.Count;
			    segmentGap = 0;
			    if (YAxisGapChanged != null)
			    {
			      YAxisGapChanged(this, new YAxisGapChangedEventArgs() { AveragedHeight = fPlotAreaHeight });
			    }
			  }
				
				// The fractional pitch of one segment plus its gap is kept before the height is
				// truncated to whole pixels. It is the ideal spacing that rounding is checked
				// against.
				float fSegmentCombinedHeight = fPlotAreaHeight + segmentGap;
				fPlotAreaHeight = (int)fPlotAreaHeight;
				
				
				// fPlotAreaHeightNow is the truncated base height, and fTotalPixels counts the
				// segment and gap pixels used so far.
				float fPlotAreaHeightNow = fPlotAreaHeight;
				float fTotalPixels = 0;
				
				for (int i = 0; i < iLastAxisIndex; i++)
			    {
					if (m_bAutoSpaceLegendBoxes)
					{
						iMTemp += (int)m_chart.m_legendBoxLayoutCalculator.m_aGapsTop[i];
					}
					
				  // When the ideal start (pitch * i) runs more than one pixel ahead of the pixels
				  // used, this axis gets one extra pixel. Example: pitch 120.6 and base 110 give
				  // 110 for axes 0 and 1. At i = 2 the ideal 241.2 is 1.2 ahead of 240, so axis 2
				  // gets 111.
				  if (1 < fSegmentCombinedHeight * i - fTotalPixels)
				  {
					fPlotAreaHeight = fPlotAreaHeightNow + 1;
				  }
				  else
				  {
					fPlotAreaHeight = fPlotAreaHeightNow;
				  }
				
				  bAnyChanged |= m_listYAxes[i].m_fCachedTop != (float)(iMTemp);
				  bAnyChanged |= m_listYAxes[i].m_fCachedHeight != fPlotAreaHeight;
				  
				  // bAnyChanged accumulates, so once any earlier axis has differed every later
				  // axis is written too. While nothing differs, the skipped writes would have
				  // stored equal values.
				  if (bAnyChanged)
				  {
					m_listYAxes[i].m_fCachedTop = (float)(iMTemp);
					m_listYAxes[i].m_fCachedHeight = fPlotAreaHeight;
				  }

					// Next axis Y will hop over if segment gap is set.
					iMTemp += (int)fPlotAreaHeight + segmentGap;
					// fTotalPixels advances like iMTemp but without margin and legend offsets, so
					// the rounding check compares only segment and gap pixels.
					fTotalPixels += fPlotAreaHeight + segmentGap;
				
					if (m_bAutoSpaceLegendBoxes)
					{
						// The bottom legend gap of this axis is placed after its segment, before
						// the next axis's top gap.
						iMTemp += (int)m_chart.m_legendBoxLayoutCalculator.m_aGapsBottom[i];
					}
			    }
				
				if (m_bAutoSpaceLegendBoxes)
				{
				  // The last axis starts below its own top legend gap.
				  iMTemp += (int)m_chart.m_legendBoxLayoutCalculator.m_aGapsTop[iLastAxisIndex];
				}
				
				// The last axis takes everything left down to the bottom margin, which absorbs the
				// truncation leftovers of the axes above. Example: client 400, bottom margin 20
				// and top 361 give 19. The result cannot go below 0.
				float fAxis0Height = m_chart.m_iClientSizeH - m_iMarginBottom - iMTemp;
				if (fAxis0Height < 0)
				{
					fAxis0Height = 0;
				}
				bAnyChanged |= m_listYAxes[iLastAxisIndex].m_fCachedTop != (float)(iMTemp);
				bAnyChanged |= m_listYAxes[iLastAxisIndex].m_fCachedHeight != fAxis0Height;

				if (bAnyChanged)
				{
				  m_listYAxes[iLastAxisIndex].m_fCachedTop = (float)(iMTemp);
				  m_listYAxes[iLastAxisIndex].m_fCachedHeight = fAxis0Height;
				  m_listYAxes[iLastAxisIndex].m_bCachedTopAndHeight = true;
				}
				
				if (m_bAutoSpaceLegendBoxes)
				{
				  // The last axis's bottom legend gap is removed after its height is stored, so
				  // the legend sits below that axis.
				  m_listYAxes[iLastAxisIndex].m_fCachedHeight -= (int)m_chart.m_legendBoxLayoutCalculator.m_aGapsBottom[iLastAxisIndex];
				}
			}

			// Don't let last axis have a negative height.
			if (m_listYAxes[iLastAxisIndex].m_fCachedHeight < 0)
			{
				// Both the Layered and Stacked paths reach this clamp, which keeps the last axis
				// from having a negative height.
				m_listYAxes[iLastAxisIndex].m_fCachedHeight = 0;
			}
			// The last axis is always flagged as having a cached top and height once either layout
			// path has run.
			m_listYAxes[iLastAxisIndex].m_bCachedTopAndHeight = true;

			// True means at least one Y axis moved or changed height during this pass.
			return bAnyChanged;
		}

		/// <summary>
		/// Computes the X axes' GeometricHeights for geometric speed.
		/// </summary>
		internal void CalculateXAxisHeights(int graphWidth, LightningChart.delegateMeasureString measureString)
		{
			// The total is rebuilt from visible axes only. Hidden axes add nothing and keep
			// whatever height they last had.
			m_fTotalXAxisHeight = 0;
			if (m_listXAxes != null && 0 < m_listXAxes.Count)
			{
				for (int i = 0; i < m_listXAxes.Count; ++i)
				{
					AxisX axis = m_listXAxes[i];
					if (axis.m_bVisible)
					{
						// The cached height and label size are set to -1 before the axis is
						// measured with its current minimum, maximum and the graph width. Only the
						// height is reassigned here.
						axis.m_fAxisHeight = -1;
						axis.m_fValueLabelMaxSize = -1f;
						axis.m_fAxisHeight = axis.CalculateAxisHeight(m_axisLayout, i, axis.m_dMinimum, axis.m_dMaximum, measureString, graphWidth, false);
						m_fTotalXAxisHeight += axis.m_fAxisHeight;
					}
				}
			}
		}
		
		/// <summary>
		/// Computes the Y axes' GeometricWidth for geometric speed.
		/// </summary>
		internal void CalculateYAxisWidths(int graphWidth, LightningChart.delegateMeasureString measureString)
		{
			if (m_listYAxes != null && 0 < m_listYAxes.Count)
			{
				for (int i = 0; i < m_listYAxes.Count; ++i)
				{
					AxisY axis = m_listYAxes[i];
					if (axis.m_bVisible)
					{
						// Only the width is stored on the axis. The label size reported through
						// the out parameter stays in this local.
						double fValueLabelMaxSize = 0;
						axis.m_fAxisWidth = axis.CalculateAxisWidth(m_axisLayout, measureString, out fValueLabelMaxSize);
					}
				}
			}
		}

		/// <summary>
		/// Returns a thickness structure with zero values.
		/// </summary>
		protected override Thickness GetZoomPadding()
		{
			// Zooming in this view adds no padding on any side of the zoom area.
			return new Thickness();
		}

		/// <summary>
		/// Checks if any X axis has been changed in ScaleBreaks list.
		/// </summary>
		internal bool XAxisScaleBreakCountChanged()
		{
			if (m_listXAxes != null)
			{
				// Returns at the first axis whose user scale-break count differs from the last
				// recorded count. That count is updated first, so the same change is reported only
				// once. Axes after it are compared on a later call.
				for (int i = 0; i < m_listXAxes.Count; ++i)
				{
					if (m_listXAxes[i].m_listScaleBreaksFromUser != null)
					{
						if (m_listXAxes[i].m_listScaleBreaksFromUser.Count != m_listXAxes[i].m_iLastScaleBreakCount)
						{
							m_listXAxes[i].m_iLastScaleBreakCount = m_listXAxes[i].m_listScaleBreaksFromUser.Count;

							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Any existing cursor is disposed before a new one bound to this view replaces it.
		/// SetCurrentValue updates the dependency property without removing a binding set on it.
		/// </summary>
		internal override void CreateDataCursor()
		{
			if (m_dataCursor != null)
			{
				m_dataCursor.Dispose();
			}

			m_dataCursor = new DataCursorXY(this);
			SetCurrentValue(DataCursorProperty, m_dataCursor);
		}

		/// <summary>
		/// The old cursor is disposed only when a different instance arrives, so assigning the
		/// current cursor again keeps it alive. Null is accepted and clears the cursor.
		/// </summary>
		internal void SetDataCursor(DataCursorXY value)
		{
			if (m_dataCursor != null && m_dataCursor != value)
			{
				m_dataCursor.Dispose();
			}

			m_dataCursor = value;

			if (m_dataCursor != null)
			{
				// The new cursor and its sub-items get this view as their owner.
				m_dataCursor.SetSubNodeOwners(this);
			}
		}

		internal override DataCursor.DataCursor GetDataCursor()
		{
			return m_dataCursor;
		}

		/// <summary>
		/// The disposing flag is passed through unchanged, and nothing is done when no cursor
		/// exists.
		/// </summary>
		private void DisposeDataCursorItemsDD(bool disposing)
		{
			if (m_dataCursor != null)
			{
				m_dataCursor.DisposeDataCursorItems(disposing);
			}
		}
		
		#region Property callbacks

		/// <summary>
		/// Assigning the same border object again changes nothing and triggers no redraw.
		/// </summary>
		internal static void BorderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ViewXY view = (ViewXY)d;
			if (view.m_tbMarginBorder == e.NewValue)
			{
				return;
			}
			view.m_tbMarginBorder = (ThinBorderXY)e.NewValue;
			view.InvalidateChart();
		}

		internal static void BarViewOptionsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ViewXY view = (ViewXY)d;
			// The options are applied through the view's setter rather than assigned to the field
			// directly.
			view.SetBarViewOptions((BarViewOptions)e.NewValue);
		}

		internal static void ZoomPanOptionsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ViewXY view = (ViewXY)d;
			view.SetZoomPanOptions((ZoomPanOptions)e.NewValue);
		}
		
		/// <summary>
		/// HandleCollectionChange syncs m_listYAxes with the new collection by ref. Only when the
		/// collection instance itself is replaced does the view refresh the hint text, re-check
		/// series and annotation Y axis assignments, and invalidate.
		/// </summary>
		internal static void YAxesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ViewXY view = d as ViewXY;
			AxisYCollection newCollection = e.NewValue as AxisYCollection;
			AxisYCollection oldCollection = e.OldValue as AxisYCollection;
			HandleCollectionChange<AxisYCollection, AxisY>(view, newCollection, oldCollection, ref view.m_listYAxes);
			
			if (oldCollection != newCollection)
			{
				if (newCollection != null && view.m_chart != null)
				{
					view.m_chart.UpdateHintText();
				}
				
				view.CheckAndUpdateSeriesYAxis();
				view.CheckAnnotationsYAxes();
				view.InvalidateChart();
			}
		}
		
		/// <summary>
		/// This mirrors the Y axis callback, but only series X axis assignments are re-checked;
		/// annotations are not.
		/// </summary>
		internal static void XAxesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ViewXY view = d as ViewXY;
			AxisXCollection newCollection = e.NewValue as AxisXCollection;
			AxisXCollection oldCollection = e.OldValue as AxisXCollection;
			HandleCollectionChange<AxisXCollection, AxisX>(view, newCollection, oldCollection, ref view.m_listXAxes);
			
			if (oldCollection != newCollection)
			{
				if (newCollection != null && view.m_chart != null)
				{
					view.m_chart.UpdateHintText();
				}
				
				view.CheckAndUpdateSeriesXAxis();
				view.InvalidateChart();
			}
		}
		
		/// <summary>
		/// Unlike the axis callbacks, this passes true as the final argument and does no further
		/// checking or invalidation here. The series callbacks below follow the same pattern.
		/// </summary>
		internal static void AnnotationsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ViewXY view = d as ViewXY;
			AnnotationXYCollection newCollection = e.NewValue as AnnotationXYCollection;
			AnnotationXYCollection oldCollection = e.OldValue as AnnotationXYCollection;
			HandleCollectionChange<AnnotationXYCollection, AnnotationXY>(view, newCollection, oldCollection, ref view.m_listAnnotations, true);
		}
		
		internal static void PointLineSeriesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ViewXY view = d as ViewXY;
			PointLineSeriesCollection newCollection = e.NewValue as PointLineSeriesCollection;
			PointLineSeriesCollection oldCollection = e.OldValue as PointLineSeriesCollection;
			HandleCollectionChange<PointLineSeriesCollection, PointLineSeries>(view, newCollection, oldCollection, ref view.m_listPointLineSeries, true);
		}
		
		internal static void FreeformPointLineSeriesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ViewXY view = d as ViewXY;
			FreeformPointLineSeriesCollection newCollection = e.NewValue as FreeformPointLineSeriesCollection;
			FreeformPointLineSeriesCollection oldCollection = e.OldValue as FreeformPointLineSeriesCollection;
			HandleCollectionChange<FreeformPointLineSeriesCollection, FreeformPointLineSeries>(view, newCollection, oldCollection, ref view.m_listFreeformPointLineSeries, true);
		}

		/// <summary>
		/// A layout object identical to the current one is ignored. Otherwise it is applied through
		/// SetAxisLayout and the chart is redrawn.
		/// </summary>
		internal static void AxisLayoutChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ViewXY view = (ViewXY)d;
			AxisLayout axisLayout = (AxisLayout)e.NewValue;

			if (view.m_axisLayout == axisLayout)
			{
				return;
			}
			
			view.SetAxisLayout(axisLayout);
			view.InvalidateChart();
		}

		/// <summary>
		/// Only the flag is stored; no redraw is requested when it changes.
		/// </summary>
		internal static void DropOldSeriesDataChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ViewXY view = (ViewXY)d;
			view.m_bDropOldSeriesData = (bool)e.NewValue;
		}

		/// <summary>
		/// As with the series flag, the value is stored without invalidating the chart.
		/// </summary>
		internal static void DropOldEventMarkersChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ViewXY view = (ViewXY)d;
			view.m_bDropOldEventMarkers = (bool)e.NewValue;
		}
		
		internal static void SampleDataSeriesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ViewXY view = d as ViewXY;
			SampleDataSeriesCollection newCollection = e.NewValue as SampleDataSeriesCollection;
			SampleDataSeriesCollection oldCollection = e.OldValue as SampleDataSeriesCollection;
			HandleCollectionChange<SampleDataSeriesCollection, SampleDataSeries>(view, newCollection, oldCollection, ref view.m_listSampleDataSeries, true);
		}
		
		internal static void SampleDataBlockSeriesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ViewXY view = d as ViewXY;
			SampleDataBlockSeriesCollection newCollection = e.NewValue as SampleDataBlockSeriesCollection;
			SampleDataBlockSeriesCollection oldCollection = e.OldValue as SampleDataBlockSeriesCollection;
			HandleCollectionChange<SampleDataBlockSeriesCollection, SampleDataBlockSeries>(view, newCollection, oldCollection, ref view.m_listSampleDataBlockSeries, true);
		}
		
		internal static void LiteLineSeriesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ViewXY view = d as ViewXY;
			LiteLineSeriesCollection newCollection = e.NewValue as LiteLineSeriesCollection;
			LiteLineSeriesCollection oldCollection = e.OldValue as LiteLineSeriesCollection;
			HandleCollectionChange<LiteLineSeriesCollection, LiteLineSeries>(view, newCollection, oldCollection, ref view.m_listLiteLineSeries, true);
		}
		
		internal static void LiteFreeformLineSeriesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ViewXY view = d as ViewXY;
			LiteFreeformLineSeriesCollection newCollection = e.NewValue as LiteFreeformLineSeriesCollection;
			LiteFreeformLineSeriesCollection oldCollection = e.OldValue as LiteFreeformLineSeriesCollection;
			HandleCollectionChange<LiteFreeformLineSeriesCollection, LiteFreeformLineSeries>(view, newCollection, oldCollection, ref view.m_listLiteFreeformLineSeries, true);
		}
		
		internal static void DigitalLineSeriesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ViewXY view = d as ViewXY;
			DigitalLineSeriesCollection newCollection = e.NewValue as DigitalLineSeriesCollection;
			DigitalLineSeriesCollection oldCollection = e.OldValue as DigitalLineSeriesCollection;
			// The digital line series list is synced like the other series lists, with no axis
			// re-check.
			HandleCollectionChange<DigitalLineSeriesCollection, DigitalLineSeries>(view, newCollection, oldCollection, ref view.m_listDigitalLineSeries, true);
		}

		#endregion
	}
}
