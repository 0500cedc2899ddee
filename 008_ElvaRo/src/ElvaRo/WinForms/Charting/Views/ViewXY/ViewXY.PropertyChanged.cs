/*
 * Handles change notifications from a view's children. It picks a branch by the type of the
 * changed child and then by the type of the sender, and most branches free or invalidate cached
 * draw data. Other branches turn off mouse zoom actions, run automatic Y fitting, or update
 * automatic placement of series titles. childParamID is a bit mask of ChangeNotifyParam flags, and
 * each flag is tested by masking and comparing for equality, so one notification can trigger
 * several blocks. The base handler is called last, with the view as sender.
 */
using System;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Linq;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.Common.InternalEnums;

namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
    public partial class ViewXY: View2D
    {
		#region Changed()
		/// <summary>
		/// Child property has changed.
		/// </summary>
		[Description("Child property has changed.")]
		internal override void ExecPropertyChanged(
			object sender, 
			Object child, 
			UInt32 childParamID, 
			string childParamName)
		{
			// This if/else chain is exclusive on the child's type, so at most one of its branches
			// runs. The sender-based chain further down runs independently of it.
			if(child is AxisX)
			{
				// X axis
				if(
					(childParamID & (UInt32)ChangeNotifyParam.PROPERTY) 
					== 
					(UInt32)ChangeNotifyParam.PROPERTY)
				{
					// A PROPERTY change on an X axis maps any mouse button set to Zoom to None.
					// Buttons set to any other action keep that action.
					if(m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction.Zoom)
						m_zoomPanOptions.m_mouseButtonActionLeft = UserInteractiveDeviceButtonAction.None;
					if(m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction.Zoom)
						m_zoomPanOptions.m_mouseButtonActionMiddle = UserInteractiveDeviceButtonAction.None;
					if(m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction.Zoom)
						m_zoomPanOptions.m_mouseButtonActionRight = UserInteractiveDeviceButtonAction.None;
				}
				// With auto-adjusted margins, a change to one X axis frees the draw data of every
				// X axis, not only the changed one. If the layout or the list is null, nothing is
				// freed here.
				if(this.m_axisLayout != null && m_axisLayout.m_bAutoAdjustMargins && this.m_listXAxes != null)
				{
					foreach(AxisX axis in this.m_listXAxes)
					{
						axis.FreeDrawData();
					}
				}
			}
            else if(child is AxisY)
			{
				// Y axis
				if(this.m_axisLayout != null && m_axisLayout.m_bAutoAdjustMargins && this.m_listYAxes != null)
				{
					// Each Y axis has its draw data freed before its series draw data is freed.
					foreach(AxisY axis in this.m_listYAxes)
					{
						axis.FreeDrawData();
						// The X segmentation draw data is freed per Y axis, right after that
						// axis's own draw data.
						this.FreeDrawDataSegmentationAxisX(axis);
					}
				}
			}
			else if(child is AutoYFit)
			{
				// AutoYFit
				if(
					(childParamID & (UInt32)ChangeNotifyParam.VALUES) 
					== 
					(UInt32)ChangeNotifyParam.VALUES
					&& 
					this.m_zoomPanOptions.m_autoYFit.m_bEnabled
					&&
					ChartExtensions.IsValid(m_Chart, false))
				{
					// The paint recursion counter is raised under the draw lock for the whole Y
					// fit loop and lowered again afterwards. An exception inside
					// FittingXaxis would leave it raised.
					lock(this.m_Chart.m_renderingStateLock)
					{
						this.m_Chart.lmtgx++;
					}
					
					if(this.m_listYAxes != null)
					{
						foreach(AxisY axis in this.m_listYAxes)
						{
							// An axis is fitted when the fit targets all Y axes or when the axis
							// allows it through its own flag. With neither set, the axis is
							// skipped.
							if(m_zoomPanOptions.m_autoYFit.m_bTargetAllYAxes || axis.m_bAllowAutoYFit)
							{
								bool retLimitsChange;
								// The margin percentage, the thorough flag and the
								// ignore-zeros-in-log flag all come from the zoom/pan options. The
								// retLimitsChange result is not read afterwards.
								axis.FittingXaxis(
									false, 
									m_zoomPanOptions.m_autoYFit.m_dMarginPercent, 
									0, 
									out retLimitsChange,
									m_zoomPanOptions.m_autoYFit.m_bThorough,
									this.m_zoomPanOptions.m_bIgnoreZerosInLogFit,
									false,
                                    0,
                                    0
									);
							}
						}
					}
					
					// The counter is lowered under the same lock that raised it, so a normal
					// return leaves it at its starting value.
					lock(this.m_Chart.m_renderingStateLock)
					{
						this.m_Chart.lmtgx--;
					}
				}

			}
			else if(child is YAxisSegment)
			{
				// In the Segmented layout the axes' and the series' draw data are freed, in that order,
				// so they are rebuilt for the new segments.
				if(m_axisLayout != null && m_axisLayout.m_YAxesLayout == YAxesLayout.Segmented)
				{
					ClearAllPersistencyAreas();
					this.InvalidateDrawData(false);
				}
				// The title position is reset whenever the chart is valid, whatever the Y axes
				// layout is.
				if(ChartExtensions.IsValid(m_Chart, false))
				{
					m_Chart.m_titlePosition = null;
				}
			}

			
			// An appearance change (a font property) of any child asks for all legend box icons to be
			// rebuilt (the chart's render pass reads the flag).
			if((childParamID & (UInt32)ChangeNotifyParam.APPEARANCE) == (UInt32)ChangeNotifyParam.APPEARANCE)
			{
				// The |= keeps any targets that are already pending and adds LegendBoxIcon to
				// them.
				m_enumFreeDrawDataTypeTarget |= ElvaRo.Common.InternalEnums.FreeDrawDataTypeTarget.LegendBoxIcon;
			}

			#region Series
			// This second chain is exclusive on the sender's type: series, then Y axis, X axis,
			// bar view options, legend box and annotation.
			if(sender is SeriesBaseXY)
			{
				// Invalidate LegendBox data
				if(
					(childParamID & (UInt32)ChangeNotifyParam.PLACEMENT) 
					== 
					(UInt32)ChangeNotifyParam.PLACEMENT)
				{
					SeriesBaseXY series = sender as SeriesBaseXY;
					// Legend samples are freed only when the series' legend box index is below the
					// list count and that box exists and is visible.
					if(
						this.m_listLegendBoxes != null
						&& 
						series.m_iLegendBoxIndex < m_listLegendBoxes.Count)
					{
                        LegendBoxXY legendBox = this.m_listLegendBoxes[series.m_iLegendBoxIndex];
						if(legendBox != null && legendBox.m_bVisible)
						{
							series.FreeLegendSamples();
						}
					}
				}
				#region AutoPlacement
				if(child is SeriesTitle)
				{
					SeriesTitle title = child as SeriesTitle;
					// A title whose auto placement is turned off is passed to the locator's
					// handler for bordered and filled titles.
					if(!title.m_bAutoPlacement)
					{
						this.m_autoLabelLocator.HandleBorderedFilledTitleRemove(title);
					}
				}
                #endregion
				#region Draw data changed
				if(
					(childParamID & (UInt32)ChangeNotifyParam.DRAWDATA) 
					== 
					(UInt32)ChangeNotifyParam.DRAWDATA)
				{
					// Only a DRAWDATA change frees series data. Each series type frees its own
					// data, except bar series, which free the view's bar portions instead. The
					// first matching type wins.
					if(sender is PointLineSeriesBase)
					{
						((PointLineSeriesBase)sender).FreeDrawData(false);
					}
					else if(sender is ConstantLine)
					{
						((ConstantLine)sender).FreeDrawData(false);
					}
                    else if(sender is ElvaRo.WinForms.Charting.SeriesXY.BarSeries)
                    {
                        this.FreeDrawDataBarViewPortionsX();
                    }
					else if(sender is Band)
					{
						((Band)sender).FreeDrawData(false);
					}
					else if(sender is IntensitySeriesBase)
					{
						((IntensitySeriesBase)sender).FreeDrawData(false);
					}
					else if(sender is ElvaRo.WinForms.Charting.SeriesXY.PolygonSeries)
					{
						((ElvaRo.WinForms.Charting.SeriesXY.PolygonSeries)sender).FreeDrawData(false);
					}
					else if(sender is ElvaRo.WinForms.Charting.SeriesXY.StockSeries)
					{
						((ElvaRo.WinForms.Charting.SeriesXY.StockSeries)sender).FreeDrawData(false);
					}
					else if(sender is LineCollection)
					{
						((LineCollection)sender).FreeDrawData(false);
					}
				}
				#endregion
			}
			#endregion
			#region Axes
			else if(sender is AxisY)
			{
				// On a Y axis, a RANGE change frees the X segmentation data for that axis. A
				// MARKERTEXT change frees the draw data of annotations bound to that axis;
				// annotations bound to other axes keep theirs.
				if(
					(childParamID & (UInt32)ChangeNotifyParam.RANGE) 
					== 
					(UInt32)ChangeNotifyParam.RANGE)
				{
					this.FreeDrawDataSegmentationAxisX((AxisY)sender);
				}
				if(
					(childParamID & (UInt32)ChangeNotifyParam.MARKERTEXT) 
					== 
					(UInt32)ChangeNotifyParam.MARKERTEXT
					&& this.m_listAnnotations != null)
				{
					foreach(AnnotationXY notation in this.m_listAnnotations)
					{
						if(notation.m_axisY == sender)
						{
							notation.FreeDrawData(ElvaRo.Common.InternalEnums.FreeDrawDataReason.AxisPropertyChanged);
						}
					}
				}
				// With auto margins, a Y axis change clears the persistency areas, invalidates the
				// view's draw data and nulls the chart's title position.
				if(m_axisLayout != null && this.m_axisLayout.m_bAutoAdjustMargins)
				{
					this.ClearAllPersistencyAreas();
					this.InvalidateDrawData(false);
					if(ChartExtensions.IsValid(m_Chart, false))
					{
						m_Chart.m_titlePosition = null;
					}
				}
			}
            else if(sender is AxisX)
			{
				// RANGE and MARKERLAYOUT both call FreeDrawDataSegmentationAxisY and differ only
				// in the flag, false or true. If both bits are set, it is called twice.
				if(
                    (childParamID & (UInt32)ChangeNotifyParam.RANGE) 
                    == 
                    (UInt32)ChangeNotifyParam.RANGE)
				{
					this.FreeDrawDataSegmentationAxisY((AxisX) sender, false);
				}
				if(
                    (childParamID & (UInt32)ChangeNotifyParam.MARKERLAYOUT) 
                    == 
                    (UInt32)ChangeNotifyParam.MARKERLAYOUT)
				{
					this.FreeDrawDataSegmentationAxisY((AxisX) sender, true);
				}
				if(
                    (childParamID & (UInt32)ChangeNotifyParam.MARKERTEXT) 
                    == 
                    (UInt32)ChangeNotifyParam.MARKERTEXT
					&& this.m_listAnnotations != null)
				{
					foreach(AnnotationXY notation in this.m_listAnnotations)
					{
						if(notation.m_axisX == sender)
						{
							notation.FreeDrawData(ElvaRo.Common.InternalEnums.FreeDrawDataReason.AxisPropertyChanged);
						}
					}
				}
				// Unlike the Y axis branch above, this branch does not call InvalidateDrawData.
				if(m_axisLayout != null && this.m_axisLayout.m_bAutoAdjustMargins)
				{
					this.ClearAllPersistencyAreas();
					if(ChartExtensions.IsValid(m_Chart, false))
					{
						m_Chart.m_titlePosition = null;
					}
				}
			}
			#endregion
			#region BarViewOptions
			else if(sender is BarViewOptions)
            {
                this.FreeDrawDataBarViewPortionsX();
			}
			#endregion BarViewOptions
			#region LegendBox
			else if(sender is LegendBoxBase)
			{
				// Any legend box change frees all legend icon data. Only a LegendBoxXY with
				// auto-sized margins also sets natqo.
				this.FreeAllLegendBoxIconData();

				if(sender is LegendBoxXY && m_bAutoSizeMargins)
				{
					natqo = true;
				}
			}
			#endregion
			#region Annotations
			else if(sender is AnnotationXY)
			{
				AnnotationXY notation = (AnnotationXY) sender;
				// A MOVEDFROMATOB change reorders the annotations and passes childParamName
				// through. Any other change only frees this annotation's draw data.
				if(
					(childParamID & (UInt32)ChangeNotifyParam.MOVEDFROMATOB) 
					== 
					(UInt32)ChangeNotifyParam.MOVEDFROMATOB)
				{
					this.RecalculateAnnotationsOrder(notation, childParamName, this);
				}
				else
				{
					notation.FreeDrawData(FreeDrawDataReason.PropertyChanged);
				}
			}
			#endregion

			// These are reference comparisons: segment info is refreshed only when the child is
			// the Y axes list itself or the segments list itself.
			if(child == (object)this.m_listYAxes
                || (m_axisLayout != null
                    && child == (object)this.m_axisLayout.m_listYAxisSegments))
			{
				this.UpdateGraphSegmentInfo();
			}


            // This runs whatever sender branch ran above. With auto margins, the persistency areas
            // and title position are cleared. Otherwise only the changed axis frees its draw data.
            if (child is AxisBase)
			{
                if (m_axisLayout != null && m_axisLayout.m_bAutoAdjustMargins)
				{
					this.ClearAllPersistencyAreas();
					if(ChartExtensions.IsValid(m_Chart, false))
					{
						m_Chart.m_titlePosition = null;
					}
				}
                else
                {
                    ((AxisBase)child).FreeDrawData();
                }
            }
			else if (child is AxisLayout)
			{
				// When the layout is not null, exactly one of natqo and natqp is set, depending on
				// auto margins.
				this.ClearAllPersistencyAreas();
				if (m_axisLayout != null)
				{
					this.InvalidateDrawData(false);
					if (m_axisLayout.m_bAutoAdjustMargins)
					{
						natqo = true;
					}
					else
					{
						natqp = true;
					}
				}
				if(ChartExtensions.IsValid(m_Chart, false))
				{
					m_Chart.m_titlePosition = null;
				}
			}

			// A notification whose sender is the graph fill sets lmtjv on a valid chart.
			if(sender == m_fillGraph)
			{
                if(ChartExtensions.IsValid(m_Chart, false))
                {
                    m_Chart.lmtjv = true;
                }
			}


            if (m_autoLabelLocator != null
                 && m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
			{
				// The visible series count is compared with the count stored by the previous call.
				int countVisibleSeries = this.CalculateVisibleSeriesCount();
				
				bool forceRefresh = false;

				if(
					(childParamID & (UInt32)ChangeNotifyParam.CHANGEOVERRIDE) 
					== 
					(UInt32)ChangeNotifyParam.CHANGEOVERRIDE)
				{
					// CHANGEOVERRIDE asks for the global titles to be cleared at the end, but a
					// change in the visible count cancels that. For example, stored 3, now 2, with
					// CHANGEOVERRIDE set: AddGlobalSeriesTitles runs, forceRefresh becomes false,
					// and nothing is cleared.
					forceRefresh = true;
				}

				if(child is SeriesTitle
					|| m_iCountVisibleSeries != countVisibleSeries)
				{
					if(m_iCountVisibleSeries != countVisibleSeries)
					{
						m_autoLabelLocator.AddGlobalSeriesTitles();
						forceRefresh = false;
					}

					SeriesTitle title = child as SeriesTitle;
					if(title != null)
					{
						// Title needs to be in Array, make sure it its added.
						m_autoLabelLocator.HandleSeriesOrTitleRemove(title);
					}
				}

				// The count is stored on every call while auto placement is enabled, so the next
				// call compares against it.
				m_iCountVisibleSeries = countVisibleSeries;

                if (forceRefresh)
                {
                    m_autoLabelLocator.ClearGlobalSeriesTitles();
                }
			}

            // natqj keeps the last seen segment count. For example, with natqj at 2 and 3
            // segments, natqj becomes 3 and the chart frees all draw data once; a later call with
            // 3 segments does nothing here.
            if (m_axisLayout != null && m_axisLayout.m_listYAxisSegments != null
                && natqj != m_axisLayout.m_listYAxisSegments.Count)
			{
                natqj = m_axisLayout.m_listYAxisSegments.Count;
                if (ChartExtensions.IsValid(m_Chart, false))
				{
                    m_Chart.FreeAllDrawData(false);
				}
			}

			// A FULLREDRAW flag sets lmtjv on a valid chart, whatever the child or sender was.
			if(
				(childParamID & (UInt32)ChangeNotifyParam.FULLREDRAW) 
				== 
				(UInt32)ChangeNotifyParam.FULLREDRAW
                && ChartExtensions.IsValid(m_Chart, false)
                )
			{
				m_Chart.lmtjv = true;
			}

			// The base handler is passed this view as sender rather than the original sender.
			base.ExecPropertyChanged(this, child, childParamID, childParamName);
		}
		#endregion


        internal void UpdateGraphSegmentInfo()
        {
            // The result of GetGraphSegmentInfo is cached in natqy.
            natqy = this.GetGraphSegmentInfo();
        }

        internal int CalculateVisibleSeriesCount()
        {
            int count = 0;
            // Every 2D series with m_bVisible set counts once, so an empty collection gives 0.
            var allSeries = this.GetAll2DSeries();

            foreach (SeriesBaseXY item in allSeries)
            {
                if (item.m_bVisible)
                    count++;
            }
            return count;
        }
    }
}
