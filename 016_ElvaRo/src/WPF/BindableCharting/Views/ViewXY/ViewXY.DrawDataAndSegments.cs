/*
 * Converts series values to pixel coordinates and pixel distances to axis value distances,
 * computes the vertical segment layout of the Y axes, fits the axes to the data, and releases
 * cached rendering data. ZoomToFit frees all series draw data, fits the axes, then recalculates
 * labels, all inside one BeginUpdateInternal/EndUpdateInternal pair. The Free methods call one
 * another: FreeDrawData(reason) stores the reason, and the parameterless FreeDrawData reads it to
 * decide whether resources tied to the rendering engine are also released. GetSeriesOfAxisX/Y find
 * the series affected by an axis change, and the per-axis Free methods use them.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System;

using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.Maps;
using ElvaRo.WPF.BindableCharting.SeriesXY;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.BindableCharting.Annotations;
using ElvaRo.WPF.BindableCharting.EventMarkers;
using ElvaRo.WPF.BindableCharting.DataCursor;
using ElvaRo.RenderingDefinitions;
using ElvaRo.Common;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.WPF.BindableCharting.TypeConverters;
using InternalEnums = ElvaRo.Common.InternalEnums;
using PointDouble2D = ElvaRo.WPF.BindableCharting.SeriesXY.PointDouble2D;

namespace ElvaRo.WPF.BindableCharting.Views.ViewXY
{
/// <summary>
/// XY graph view. Allows super-fast data visualization in XY graph.
/// </summary>
public partial class ViewXY : View2D
{
	/// <summary>
	/// Each axis is mapped on its own scale, linear or logarithmic. Screen Y is subtracted from
	/// yEdge because pixel rows grow downward. coords must hold at least values.Count entries.
	/// Example for linear X: xAxisMin 0, xFactor 2, xEdge 10 and a value of 5 give X = 10 + 5*2 =
	/// 20.
	/// </summary>
	private void ValuesToCoordsForMixedScaleAxis(IList<PointDouble2D> values, float graphSegmentHeight_1, double xAxisMin, double xAxisMax, AxisX xAxis, AxisY yAxis, PointFloat[] coords, double xFactor, double yFactor, float xEdge, float yEdge, bool roundToInt=true)
	{
		// The log X mapping needs a pixel width: the active axis range's rectangle if there is
		// one, otherwise the client width minus both margins and one pixel.
		float axisRange_X = 0;
		if(xAxis.m_activeAxisRange!=null)
		{
			axisRange_X = xAxis.m_activeAxisRange.DrawRectangle.Width;
		}
		else
		{
			axisRange_X = m_chart.m_iClientSizeW-1-m_iMarginLeft-m_iMarginRight;
		}
		double logMin_X = xAxis.LogClamp(xAxisMin);
		// Despite its name, this holds the span between the clamped logs of max and min. Negating
		// it for a reversed axis flips the direction in which pixels advance from xEdge.
		double logMax_X = xAxis.LogClamp(xAxisMax) - logMin_X;
		if(xAxis.m_bReversed)
		{
			logMax_X = -logMax_X;
		}
		double yAxisMin = yAxis.m_dMinimum;
		// Y takes its log bounds from the axis's cached values, while X computes them from the
		// xAxisMin/xAxisMax arguments, so the caller can pass an X range that differs from the
		// axis.
		double logMin_Y = yAxis.m_dLogMinimum;

		double logMax_Y = yAxis.m_dLogMaximum - logMin_Y;
		if(yAxis.m_bReversed)
		{
			logMax_Y = -logMax_Y;
		}

		bool isAxisTypeLin_X = (xAxis.m_scaleType == ScaleType.Linear);
		bool isAxisTypeLin_Y = (yAxis.m_scaleType == ScaleType.Linear);
		int iCount = values.Count;
		for (int i = 0; i < iCount; i++)
		{
			if(isAxisTypeLin_X)
			{
				coords[i].X = xEdge + (float)( (values[i].m_X - xAxisMin) * xFactor );
			}
			else
			{
				// A value whose clamped log lies halfway between the clamped logs of min and max
				// lands at xEdge plus half of axisRange_X.
				coords[i].X = xEdge + (float)((xAxis.LogClamp(values[i].m_X) - logMin_X) * axisRange_X / logMax_X);
			}
			if(isAxisTypeLin_Y)
			{
				coords[i].Y = yEdge - (float)((values[i].m_Y - yAxisMin) * yFactor);
			}
			else
			{
				coords[i].Y = yEdge - (float)((yAxis.LogClamp(values[i].m_Y) - logMin_Y) * graphSegmentHeight_1 / logMax_Y);
			}

			// Rounding snaps the points to whole pixels; pass false to keep sub-pixel positions.
			if(roundToInt)
			{
				coords[i].X = MathRoutines.RoundToInt(coords[i].X);
				coords[i].Y = MathRoutines.RoundToInt(coords[i].Y);
			}
		}
	}

	/// <summary>
	/// naive accurate linear conversion method between pixel range and value range
	/// </summary>
	internal double PixelRangeToValueRange(AxisXYBase axis, int rangeX, int rangeY, int width = (-1), double axisRange = (-1) )
	{
		// Converts a pixel distance into the matching distance in axis values. Example for Y: min
		// 0, max 100 and segment height 101 give a divisor of 100, so 10 pixels map to 10 units. A
		// zero divisor leaves the multiplier at 0, so the result is 0. An axis that is neither X
		// nor Y also returns 0.
		double valueRange = 0;
		if(axis is AxisY)
		{
			double multiplier = 0;
			float graphSegmentTop_1, graphSegmentHeight_1;
			(axis as AxisY).GetGraphSegmentTopAndHeight(out graphSegmentTop_1, out graphSegmentHeight_1);

			// The segment height minus one is the pixel distance from the first row to the last
			// row, which spans the axis from minimum to maximum.
			double yAxisRange_1 = graphSegmentHeight_1 - 1;
			if(yAxisRange_1!=0)
			{
				multiplier = (axis.m_dMaximum-axis.m_dMinimum) / yAxisRange_1;
			}
			valueRange = rangeY * multiplier;
			if(axis.m_bReversed)
			{
				valueRange = -valueRange;
			}
		}
		else if(axis is AxisX)
		{
			if(m_chart==null)
				return 0d;

			double multiplier = 0d;
			// Always use the fixed AxisRange-object's width if it is available.
			double xAxisRange_1d = 0d;
			// A width of 0 or less, including the default -1, falls back to the client width minus
			// the margins and one pixel.
			if(0 < width)
			{
				xAxisRange_1d = width;
			}
			else
			{
				xAxisRange_1d = m_chart.m_iClientSizeW-1-m_iMarginLeft-m_iMarginRight;
			}
			
			if(xAxisRange_1d!=0d)
			{
				// An axisRange of zero or more replaces the axis's own span. The default -1 uses
				// max minus min.
				if(0 <= axisRange)
				{
					multiplier = axisRange / xAxisRange_1d;
				}
				else
					multiplier = (axis.m_dMaximum-axis.m_dMinimum) / xAxisRange_1d;
			}
			
			valueRange = rangeX * multiplier;

			if(axis.m_bReversed)
			{
				valueRange = -valueRange;
			}
		}
		return valueRange;
	}

	/// <summary>
	/// Gets graph segment info.
	/// </summary>
	[Description("Gets graph segment info.")]
	public GraphSegmentInfo GetGraphSegmentInfo()
	{
		// If there is no chart or no Y axis, the default info is returned without any segment
		// arrays filled.
		GraphSegmentInfo gsi = new GraphSegmentInfo();

		if( m_chart==null || m_listYAxes==null || m_listYAxes.Count<1 )
			return gsi;

		// These defaults apply when no axis layout object exists: a 20 pixel gap, layered layout,
		// and auto-shrink on.
		int iSegmentGap = 20;
		YAxesLayout layout = YAxesLayout.Layered;
		bool bAutoShrinkSegmentsGap = true;
		int iCount = 0;

		if(m_axisLayout!=null)
		{
			iSegmentGap = m_axisLayout.m_iSegmentsGap;
			layout = m_axisLayout.m_YAxesLayout;
			bAutoShrinkSegmentsGap = m_axisLayout.m_bAutoShrinkSegmentsGap;
			if(m_axisLayout.m_listYAxisSegments!=null)
				iCount = m_axisLayout.m_listYAxisSegments.Count;
		}

		// Stacked layout has one segment per Y axis and layered layout has one shared segment.
		// Segmented layout keeps the count of the layout's segment list.
		if(layout == YAxesLayout.Stacked)
		{
			iCount = m_listYAxes.Count;
		}
			else if(layout == YAxesLayout.Layered)
		{
			iCount = 1;
		}
		
		// Until the inner graph rectangle has a height, the height is estimated as the client
		// height minus the top and bottom margins and 2 pixels.
		if(m_drawRoundGraphRectInside.Height==0)
		{
			gsi.GraphHeight = m_chart.m_iClientSizeH - m_iMarginBottom - m_iMarginTop - 2;
		}
		else
		{
			gsi.GraphHeight = m_drawRoundGraphRectInside.Height;
		}
			
		// A visible margin border takes one pixel at the top, so the first segment starts below
		// it.
		float fTopMarginBorderPixels = m_tbMarginBorder.m_Visible==true?1:0;
			
		gsi.FirstSegmentTop = m_iMarginTop + fTopMarginBorderPixels;
		
		float yAxisCount = 0;
		foreach(AxisY yAxis in m_listYAxes ?? EmptyList<AxisY>.Value)
		{
			yAxisCount++;
		}
		gsi.SegmentCount = 1;
		// Layered layout still reports one top/bottom pair per Y axis, each taken from that axis's
		// cached top and height.
		if(layout == YAxesLayout.Layered)
		{
			gsi.SegmentCount = (int)yAxisCount;
			gsi.SegmentTops = new float[gsi.SegmentCount];
			gsi.SegmentBottoms = new float[gsi.SegmentCount];
			for(int i=0; i<gsi.SegmentCount; i++ )
			{
				gsi.SegmentTops[i] = m_listYAxes[i].m_fCachedTop;
				gsi.SegmentBottoms[i] = gsi.SegmentTops[i] + m_listYAxes[i].m_fCachedHeight;
			}
		}
		else if((layout == YAxesLayout.Segmented && iCount<=1) ||
			    (layout == YAxesLayout.Stacked && yAxisCount<=1) )
		{
			// With no segments defined, the top comes from the margin. Otherwise it comes from the
			// first axis. The bottom is measured from FirstSegmentTop in both cases.
			if(iCount==0)
				gsi.SegmentTops = new float[] {m_iMarginTop + fTopMarginBorderPixels};
			else
				gsi.SegmentTops = new float[] {m_listYAxes[0].m_fCachedTop};
			gsi.SegmentBottoms = new float[] {gsi.FirstSegmentTop + m_listYAxes[0].m_fCachedHeight};
		}
		else if(layout == YAxesLayout.Stacked)
		{
			float fGraphHeight = gsi.GraphHeight;

			if(yAxisCount>1)
			{
				// check whether gap needs to be shrunk
				float fNewHeight = (yAxisCount - 1) * iSegmentGap;
				// If the gaps would leave one pixel or less per segment, smaller gaps are tried.
				// Example: height 100, 3 axes, gap 50 leaves (100-100)/3 = 0. Gap 49 leaves 0.67
				// and gap 48 leaves 1.33, which is more than 1, so the loop stops at 48.
				if(MathRoutines.RoundToInt((fGraphHeight-fNewHeight)/yAxisCount)<=1 && bAutoShrinkSegmentsGap==true )
				{
					for( int i=iSegmentGap-1; i>=0; i-- )
					{
						fNewHeight = (yAxisCount-1) * i;
						float fHeight = (fGraphHeight-fNewHeight)/yAxisCount;
						if(fHeight>1)
							break;
					}
				}
			}

			gsi.SegmentCount = (int)yAxisCount;
			gsi.SegmentTops = new float[gsi.SegmentCount];
			gsi.SegmentBottoms = new float[gsi.SegmentCount];
			int iCount_1 = gsi.SegmentCount - 1;
			for(int il=0;il<=iCount_1; il++ )
			{
				gsi.SegmentTops[il] = m_listYAxes[il].m_fCachedTop;
				gsi.SegmentBottoms[il] = gsi.SegmentTops[il] + m_listYAxes[il].m_fCachedHeight;
			}
		}
		else if(layout == YAxesLayout.Segmented)
		{
			// This branch only runs with more than one segment, because one segment or none took
			// the earlier branch. Tops and heights come from the layout's segment objects.
			gsi.SegmentCount = iCount;
			gsi.SegmentTops = new float[iCount];
			gsi.SegmentBottoms = new float[iCount];
			for(int i=0; i<iCount; i++ )
			{
				gsi.SegmentTops[i] = m_axisLayout.m_listYAxisSegments[i].m_iTop;
				gsi.SegmentBottoms[i] = gsi.SegmentTops[i] + m_axisLayout.m_listYAxisSegments[i].m_iPixelHeight;
				
			}
			gsi.FirstSegmentTop = m_axisLayout.m_listYAxisSegments[0].m_iTop;
		}
		// When any segment exists, the first segment's top overrides the provisional value set
		// earlier.
		if(gsi.SegmentTops.Length!=0)
		{
			gsi.FirstSegmentTop = gsi.SegmentTops[0];
		}
		return gsi;
	}

	/// <summary>
	/// View autoscale. Fits all axes so that all series data is shown.
	/// </summary>
	[Description("View autoscale. Fits all axes so that all series data is shown.")]
	public void ZoomToFit()
	{
		if(m_chart==null)
			return;		
		
		// Every exit after this point must call EndUpdateInternal(true), including the early
		// return when the aspect-ratio axes are invalid.
		m_chart.BeginUpdateInternal();
		
		// Series draw data is freed before fitting, so that nothing drawn at the old axis ranges
		// is reused.
		FreeAllSeriesDrawData();

		// With a map shown, the view is fitted to the map's longitude and latitude bounds instead
		// of to the series data. m_bZoomOut is set before Fit is called.
		if(m_map!=null && m_map.m_mapType != Map.MapType.Off)
		{
			double minLon = m_map.m_dMinLongitude ;
			double maxLon = m_map.m_dMaxLongitude ;
			double minLat = m_map.m_dMinLatitude ;
			double maxLat = m_map.m_dMaxLatitude ;

			m_map.m_bZoomOut = true; //force zoom out
			m_map.Fit(minLon, minLat, maxLon, maxLat);

		}
		else
		{
			if(m_zoomPanOptions.m_aspectRatio.m_aspectRatio == ViewAspectRatio.Off )
			{		
				
				// An axis without an owner gets its owners assigned first, so that Fit can reach
				// this view's series.
				foreach(AxisX itemX in m_listXAxes ?? EmptyList<AxisX>.Value)
				{
					if(itemX.m_owner==null)
						itemX.SetSubNodeOwners(this);
					bool bFitOK;
					itemX.Fit(out bFitOK, false);
				}
				
				
				foreach (AxisY itemY in m_listYAxes ?? EmptyList<AxisY>.Value)
				{
					bool bFitOK;
					bool bIgnoreZerosInLogFit = m_zoomPanOptions.m_bIgnoreZerosInLogFit;
					if(itemY.m_owner==null)
						itemY.SetSubNodeOwners(this);
					itemY.DoFit(true, 0, m_zoomPanOptions.m_iViewFitYMarginPixels, out bFitOK, false, bIgnoreZerosInLogFit, false, 0, 0);
				}
				
			}
			else
			{
				// With an aspect ratio locked, only the X and Y axes chosen by index are fitted.
				// Their ranges are then widened to match the ratio.
				AspectRatioOptions aro = m_zoomPanOptions.m_aspectRatio;
				// validate selected axes
				if( aro.m_iXAxisIndex < 0 || (((m_listXAxes!=null)?m_listXAxes.Count:0)<=aro.m_iXAxisIndex) ||
				 aro.m_iYAxisIndex < 0 || (((m_listYAxes!=null)?m_listYAxes.Count:0)<=aro.m_iYAxisIndex) )
				{
					m_chart.EndUpdateInternal(true);
					return;
				}

				AxisX axisX = (m_listXAxes!=null)?m_listXAxes[aro.m_iXAxisIndex]:null;
				AxisY axisY = (m_listYAxes!=null)?m_listYAxes[aro.m_iYAxisIndex]:null;
				bool bFitOK;
				
				bool bIgnoreZerosInLogFit = m_zoomPanOptions.m_bIgnoreZerosInLogFit;
				axisX.Fit(out bFitOK, true);
				axisY.DoFit(true, 0, m_zoomPanOptions.m_iViewFitYMarginPixels, out bFitOK, true, bIgnoreZerosInLogFit, false, 0, 0);
				
				// limit aspect ratio to view's width/height ratio
				double yCenter = (axisY.m_dMaximum+axisY.m_dMinimum) / 2;
				double fullWidth = (double)m_chart.m_iClientSizeW - m_iMarginLeft - m_iMarginRight;
				double fullHeight = (double)m_chart.m_iClientSizeH - m_iMarginTop - m_iMarginBottom;
				double viewAspectRatio = fullWidth / fullHeight;
				ViewAspectRatio eAspectRatio = aro.m_aspectRatio;
				// Manual mode scales the pixel ratio by the user's width/height factor.
				// AutoLatitude adjusts it for the Y center, which is treated as a latitude.
				if( eAspectRatio == ViewAspectRatio.Manual )
					viewAspectRatio = aro.m_dManualAspectRatioWH * viewAspectRatio;
				else if( eAspectRatio == ViewAspectRatio.AutoLatitude )
					viewAspectRatio = Map.CalcAutolatitudeAspectRatio(viewAspectRatio, yCenter);	// uses center point
				
				// maintain axes center
				double w = axisX.m_dMaximum-axisX.m_dMinimum;
				double h = axisY.m_dMaximum-axisY.m_dMinimum;
				double xCenter = (axisX.m_dMaximum+axisX.m_dMinimum) / 2;
				double newWidth = w;
				double newHeight = h;
				// Example: an 800x400 plot gives a ratio of 2. With w = h = 10, newWidth becomes
				// 20, so X spans xCenter±10 while Y stays 10. A ratio of 0.5 would instead give
				// newHeight = 20.
				if (viewAspectRatio < 1)
					newHeight = w/viewAspectRatio;
				else
					newWidth = h*viewAspectRatio;
				
				// clamp upwards to fit within current view
				if(newHeight < h )
				{
					newHeight = h;
					newWidth = newHeight*viewAspectRatio;
				}
				if(newWidth < w )
				{
					newWidth = w;
					newHeight = newWidth/viewAspectRatio;
				}
				
				// apply new values
				axisX.m_dMinimum = xCenter-newWidth/2;
				axisX.m_dMaximum = xCenter+newWidth/2;
				// SetCurrentValue updates the WPF dependency properties without replacing any
				// binding on them.
				axisX.SetCurrentValue(AxisBase.MinimumProperty, axisX.m_dMinimum);
				axisX.SetCurrentValue(AxisBase.MaximumProperty, axisX.m_dMaximum);

				axisY.m_dMinimum = yCenter-newHeight/2;
				axisY.m_dMaximum = yCenter+newHeight/2;
				axisY.SetCurrentValue(AxisBase.MinimumProperty, axisY.m_dMinimum);
				axisY.SetCurrentValue(AxisBase.MaximumProperty, axisY.m_dMaximum);

			}
		}
		// must recalculate axis labels after Fit because they'll be left uncalculated
		if( m_autoLabelLocator!=null )
			m_autoLabelLocator.FullRecalculatePositions();
		
		m_chart.EndUpdateInternal(true);
	}

	/// <summary>
	/// Gets list of Y axis having the given segment index.
	/// </summary>
	public IList<AxisY> GetYAxesInSegment(int segmentIndex)
	{
		// With no layout object, or with layered layout, the view's own Y axis list is returned
		// directly rather than as a copy.
		if(m_axisLayout==null)
			return m_listYAxes;
		if(m_axisLayout.m_YAxesLayout == YAxesLayout.Layered)
		{
			return m_listYAxes;
		}
		if(m_axisLayout.m_YAxesLayout == YAxesLayout.Stacked)
		{
			List<AxisY> l = new List<AxisY>();
			// In stacked layout the segment index is the axis index. An index out of range gives
			// an empty list.
			if(0<=segmentIndex && segmentIndex < ((m_listYAxes!=null)?m_listYAxes.Count:0))
			{
				l.Add( m_listYAxes[segmentIndex] );
			}
			return l;
		}
		if(m_axisLayout.m_YAxesLayout == YAxesLayout.Segmented)
		{
			List<AxisY> l2 = new List<AxisY>();
			foreach(AxisY axisY in m_listYAxes ?? EmptyList<AxisY>.Value)
			{
				// In segmented layout, axes are matched by their segment index. A negative index
				// gives an empty list.
				if(0<=segmentIndex && axisY.m_iSegmentIndex==segmentIndex)
					l2.Add(axisY);
			}
			return l2;
		}
		// Any other layout value returns null.
		return null;
	}

	internal void FreeStaticXGridDrawData()
	{
		foreach(AxisX itemX in m_listXAxes ?? EmptyList<AxisX>.Value)
		{
			if(itemX.m_triggering!=null)
			{
				// Both grid draw data objects of the triggering object are disposed and set to
				// null, so that they are rebuilt on the next draw.
				DrawData.Dispose(itemX.m_triggering.m_ddMajorGrid);
				DrawData.Dispose(itemX.m_triggering.m_ddMinorGrid);
				itemX.m_triggering.m_ddMajorGrid = null;
				itemX.m_triggering.m_ddMinorGrid = null;
			}
		}
	}

	/// <summary> Gets back series persistent rendering layers
	/// </summary> 
	public List<PersistentSeriesRenderingLayerBase> GetPersistentSeriesRenderingLayers()
	{
		// The view's own list is returned, so changes made to it by the caller affect this view.
		return m_listPersistentRenderingLayers;
	}

	internal override void PendingFreeLegendBoxIconData()
	{
		base.PendingFreeLegendBoxIconData();
		foreach(SeriesBaseXY s in GetAll2DSeries())
		{
			s.FreeLegendBoxIconData();
		}
	}
	
	/// <summary>
	/// X and Y axes are treated the same way. An axis of any other type is left untouched.
	/// </summary>
	internal void FreeAxisDrawData(AxisBase axis)
	{
		if(axis is AxisY)
		{
			axis.FreeDrawData();
		}
		else if(axis is AxisX)
		{
			axis.FreeDrawData();
		}
	}
	
	internal override void FreeAxesDrawData()
	{
		if(m_listYAxes!=null)
		{
			foreach(AxisY itemY in m_listYAxes)
			{
				itemY.FreeDrawData();
			}
		}
		if(m_listXAxes!=null)
		{
			foreach(AxisX itemX in m_listXAxes)
			{
				itemX.FreeDrawData();
			}		
		}
		// Map data is flagged dirty so that the map is rebuilt against the axes' new draw data.
		if(m_chart.IsValidRef()) m_chart.m_bMapDataDirty = true;
	}

	internal void FreeDrawData(InternalEnums.FreeDrawDataReason reason)
	{
		// The reason must be stored before FreeDrawData() runs, because that method reads
		// m_freeDrawDataReason.
		m_freeDrawDataReason = reason;
		FreeDrawData();
		// see if there is/are persistent layers to free draw data from
		if(m_chart!=null && m_chart.m_rd is RenderingEngineBase && m_listPersistentRenderingLayers!=null)
		{
			RenderingEngineBase rendEngineBase = m_chart.m_rd as RenderingEngineBase;
			foreach(PersistentSeriesRenderingLayerBase persLayer in m_listPersistentRenderingLayers)
			{
				// A value of -1 marks an absent texture. The back buffer is always released, but
				// the layer texture is released only when the rendering engine changed.
				if(persLayer.m_backBufferSurface>=0)
				{
					rendEngineBase.DisposeTexture(persLayer.m_backBufferSurface);
					persLayer.m_backBufferSurface = -1;
				}
				if(reason==InternalEnums.FreeDrawDataReason.EngineChanged && persLayer.m_texture>=0)
				{
					rendEngineBase.DisposeTexture(persLayer.m_texture);
					persLayer.m_texture = -1;
				}
			}
		}
	}

	internal override void FreeDrawData()
	{
		FreeAllBarSeriesDrawData();
		// Only an engine change makes series and data cursor items drop their engine-bound
		// resources as well. The base class is cleared last.
		FreeAllSeriesDrawData(m_freeDrawDataReason==InternalEnums.FreeDrawDataReason.EngineChanged);

		FreeAnnotationsDrawData(m_freeDrawDataReason);

		foreach(LegendBoxXY itemX in m_listLegendBoxes ?? EmptyList<LegendBoxXY>.Value)
		{
			if(itemX!=null)
				itemX.FreeDrawData();
		}
		
		if(m_zoomPanOptions!=null)
			m_zoomPanOptions.FreeDrawData();
		
		foreach(LineSeriesCursor cursorItem in m_listCursors ?? EmptyList<LineSeriesCursor>.Value)
		{
			if(cursorItem.m_dd!=null)
			{
				cursorItem.m_dd.Dispose();
				cursorItem.m_dd = null;
			}
		}

		if(m_dataCursor!=null)
		{
			m_dataCursor.FreeDrawData(m_freeDrawDataReason);
		}
		DisposeDataCursorItemsDD(m_freeDrawDataReason==InternalEnums.FreeDrawDataReason.EngineChanged);
		
		base.FreeDrawData();
	}
	
	protected override void FreeZoomDrawData()
	{
		if(m_zoomPanOptions!=null)
		{
			if(m_zoomPanOptions.ZoomOutRectFill!=null)
			{
				m_zoomPanOptions.ZoomOutRectFill.FreeDrawData();
			}
			
			if(m_zoomPanOptions.ZoomRectFill!=null)
			{
				m_zoomPanOptions.ZoomRectFill.FreeDrawData();
			}
		}
		
		base.FreeZoomDrawData();
	}
	
	internal void FreeAllBarSeriesDrawData()
	{
		// Freeing bar draw data changes label positions, so the label locator is flagged to
		// recalculate.
		foreach(BarSeries itemX in m_listBarSeries ?? EmptyList<BarSeries>.Value)
		{
			itemX.FreeDrawData(false);
		}

		if(m_autoLabelLocator!=null)
		{
			m_autoLabelLocator.m_bRecalculate = true;
		}
	}

	/// <summary>
	/// free draw data of all XY series
	/// </summary>
	internal override void FreeAllSeriesDrawData(bool engineChanged=false)
	{
		foreach(SeriesBaseXY itemX in GetAll2DSeries() )
		{
			if( itemX!=null )
				itemX.FreeDrawData(engineChanged);
		}
		
		if(m_autoLabelLocator!=null)
		{
			if(m_autoLabelLocator.m_listItems!=null)
				m_autoLabelLocator.ClearItems();
		}
		
		if(m_listMousedXAxisTitles!=null)
		{
			// The moused axis title items are disposed before their lists are cleared, so that no
			// undisposed item is dropped.
			foreach(BatchTextDrawItem item in m_listMousedXAxisTitles)
			{
				item.Dispose();
			}
		}
		
		if(m_listMousedYAxisTitles!=null)
		{
			foreach(BatchTextDrawItem item in m_listMousedYAxisTitles)
			{
				item.Dispose();
			}
		}
		
		if(m_listMousedXAxisTitles!=null)
			m_listMousedXAxisTitles.Clear();
		if(m_listMousedYAxisTitles!=null)
			m_listMousedYAxisTitles.Clear();

		if(m_chart!=null)
			m_chart.m_bMapDataDirty = true;

		if(m_autoLabelLocator!=null)
		{
			m_autoLabelLocator.m_bRecalculate = true;
		}

		foreach(ChartEventMarker itemX in m_listChartEventMarkers ?? EmptyList<ChartEventMarker>.Value)
		{
			itemX.FreeDrawData(false);
		}

		// The draw data shared by multiple series is released only on an engine change. Otherwise
		// it is kept for reuse.
		if(engineChanged==true)
		{
			DrawData.DisposeAndNull(ref m_ddMultiSeriesSampleDataBlockSeries);
			DrawData.DisposeAndNull(ref m_ddMultiSeriesLiteLineSeries);
			DrawData.DisposeAndNull(ref m_ddMultiSeriesFreeformLiteLineSeries);
			DrawData.DisposeAndNull(ref m_ddLiteDigitalLineSeries);
		}
	}

	internal void FreeAnnotationsDrawData(InternalEnums.FreeDrawDataReason reason)
	{
		foreach(AnnotationXY itemX in m_listAnnotations ?? EmptyList<AnnotationXY>.Value)
		{
			itemX.FreeDrawData(reason);
		}
	}
	
	private void FreeSeriesDrawDataOfAxisY(AxisY axisY)
	{
		foreach(SeriesBaseXY itemX in GetSeriesOfAxisY(axisY) )
		{
			itemX.FreeDrawData(false);
		}
		
		if(m_chart.IsValidRef()) m_chart.m_bMapDataDirty = true;

		if(m_autoLabelLocator!=null)
		{
			m_autoLabelLocator.m_bRecalculate = true;
		}
	}
	
	private void FreeSeriesDrawDataOfAxisX(AxisX axisX, bool bKeepRealtimeShiftable)
	{
		foreach(SeriesBaseXY itemX in GetSeriesOfAxisX(axisX))
		{
			// When bKeepRealtimeShiftable is set, series implementing IRealtimeShiftable keep
			// their draw data. All other series on the axis lose theirs.
			if( !(itemX is IRealtimeShiftable && bKeepRealtimeShiftable))
				itemX.FreeDrawData(false);
		}
		
		if(m_chart.IsValidRef()) m_chart.m_bMapDataDirty = true;	

		if(m_autoLabelLocator!=null)
		{
			m_autoLabelLocator.m_bRecalculate = true;
		}
	}
	
	protected RectangleZoomMode GetValidZoomDirection()
	{
		RectangleZoomMode retval = m_zoomPanOptions.m_rectangleZoomMode;
		if(m_zoomPanOptions.m_aspectRatio.m_aspectRatio != ViewAspectRatio.Off && retval != RectangleZoomMode.HorizontalAndVertical)
		{
			// A locked aspect ratio needs both axes to zoom together, so any single-direction
			// rectangle zoom mode is widened to both directions.
			retval = RectangleZoomMode.HorizontalAndVertical;
		}
		
		return retval;
	}

	/// <summary>
	/// get list of series having the given Y-axis assigned.
	/// </summary>
	[Description("Get list of series having the given Y-axis assigned.")]
	public IList<SeriesBaseXY> GetSeriesOfAxisY(AxisY axisY)
	{
		// The capacity is only a size hint, taken from the previous series count plus 4.
		List<SeriesBaseXY> resultList = new List<SeriesBaseXY>(m_iPreviousSeriesCount+4);

		foreach(SeriesBaseXY sBase in GetAll2DSeries())
		{
			if( sBase!=null )
			{
				// A series with no Y axis gets its owners assigned first, so that its axis can be
				// resolved before the comparison. Axes are compared by reference.
				if(sBase.m_axisY==null)
					sBase.SetSubNodeOwners(this);
				if(sBase.m_axisY == axisY)
					resultList.Add(sBase);
			}
		}
		return resultList;
	}

	/// <summary>
	/// get list of series having the given X-axis assigned.
	/// </summary>
	[Description("Get list of series having the given X-axis assigned.")]
	public IList<SeriesBaseXY> GetSeriesOfAxisX(AxisX axisX)
	{
		List<SeriesBaseXY> resultList = new List<SeriesBaseXY>();
		
		foreach(SeriesBaseXY sBase in GetAll2DSeries())
		{
			if( sBase!= null )
			{
				// The X version works the same way, resolving a missing X axis before the
				// reference comparison.
				if(sBase.m_axisX==null)
					sBase.SetSubNodeOwners(this);
				if(sBase.m_axisX == axisX)
					resultList.Add(sBase);
			}
		}
		return resultList;
	}
}
}
