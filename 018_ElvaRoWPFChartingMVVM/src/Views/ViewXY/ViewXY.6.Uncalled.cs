// Out of the build: first-commit members of ViewXY.6.cs, kept verbatim. Uncalled (no caller in 015-018 under this or any name found); written on members declared nowhere.
using System;
using ElvaRo.Common.InternalExtensions;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Axes;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
	public partial class ViewXY
	{
        /// <summary>
        /// Pan the view.
        /// </summary>
        [Description("Pan the view.")]
        internal void PanAxesByPixels(int panX, int panY, List<AxisX> xAxes, List<AxisY> yAxes, bool useDirectAdjust = false) {
            // With no render host there are no pixel extents to pan against, so the call is a
            // no-op and the counter below is never touched.
            if (this.m_chart == null) {
                return;
            }
			// Every increment here is paired with the decrement at the end of the method under the
			// same lock; an early return between them would leave the counter raised.
			lock(this.m_chart.amxbh) {
                this.m_chart.m_iBeginEndUpdateCount += 1;
            }
                // Despite its name this flag is true for Horizontal or Both, so it gates only
                // X-axis panning.
                bool horizontalAndVertical = m_zoomPanOptions.m_panDirection == PanDirection.Both || m_zoomPanOptions.m_panDirection == PanDirection.Horizontal;
            bool panVertical = this.m_zoomPanOptions.m_panDirection == PanDirection.Both || this.m_zoomPanOptions.m_panDirection == PanDirection.Vertical;
            if(horizontalAndVertical && panX != 0) 
            {
                // -------- X-axis ---------
                foreach(AxisX x_axis in xAxes)
                {
                    if(x_axis.m_bPanningEnabled)
                    {
                        // The rounding flag is cleared before each pan and set again only when the
                        // minimum is pinned to the zero-log clamp below.
                        x_axis.aneyg = false;
                        //Minimum and Maximum values to be displayed...
                        Double min = x_axis.m_dMinimum;
                        Double max = x_axis.m_dMaximum;
                        //Get the axis' displayed range...
                        Double range_dXAxis = max - min;
                        // Linear axes are shifted by a pixel offset carried across calls; other
                        // scale types are mapped through screen coordinates because equal pixel
                        // steps are not equal value steps.
                        if( x_axis.m_scaleType == ScaleType.Linear)
                        {
                            // Both branches pass the accumulated width adjustment by ref and write
                            // it back, so sub-pixel rounding left over from one pan step carries
                            // into the next.
                            if (useDirectAdjust)
                            {
                                int widthadjust = (int)this.m_chart.amxdc;
                                x_axis.angpp(this, panX, ref widthadjust, (int)this.m_chart.m_fTouchMoveX, (int)this.m_chart.m_fTouchMoveX, ref min, ref max, range_dXAxis);
                                this.m_chart.amxdc = widthadjust;
                            }
                            else
                            {
                                // The stored adjustment is a Double2 in pixels; only its X part is
                                // updated here and Y is written back unchanged.
                                Double2 panAdjust = this.m_chart.amxay;
                                // Pan adjust is in pixel.
                                int widthadjust = (int)panAdjust.X;
                                Double2 centerapt = this.m_chart.m_d2UserInteractiveDeviceEventCoord;
                                int graphinnerrightpixel = (int)centerapt.X;
                                int topapt = (int)centerapt.Y;
                                x_axis.angpp(this, panX, ref widthadjust, graphinnerrightpixel, topapt, ref min, ref max, range_dXAxis);
                                this.m_chart.amxay = new Double2(widthadjust, panAdjust.Y);
                            }
                        }
                        else
                        {
                            // The current range ends are converted to pixels, shifted by panX and
                            // converted back, so the whole visible span moves by the same pixel
                            // distance.
                            float leftclamp = x_axis.ValueToCoord(x_axis.m_dPanStartMin, true);
                            float rightclamp = x_axis.ValueToCoord(x_axis.m_dPanStartMax, true);
                            min = 0;
                            max = 0;
                            x_axis.CoordToValue((int)leftclamp + panX, out min, false, true);
                            x_axis.CoordToValue((int)rightclamp + panX, out max, false, true);
                            // An infinite result means a shifted edge mapped outside what the
                            // scale can represent; the last pixel offset that worked is retried
                            // instead.
                            if(double.IsInfinity(max) || double.IsInfinity(min))
                            {
                                x_axis.CoordToValue((int)leftclamp + x_axis.anflp, out min, false, true);
                                x_axis.CoordToValue((int)rightclamp + x_axis.anflp, out max, false, true);
                                // If the retry also fails, the previously stored target range is
                                // kept, so the axis does not move this step.
                                if(double.IsInfinity(min) || double.IsInfinity(max))
                                {
                                    min = x_axis.m_dBeforePanMin;
                                    max = x_axis.m_dBeforePanMax;
                                }
                            }
                            else
                            {
                                // Only a pan that produced finite values is recorded as the
                                // fallback offset for later failing steps.
                                x_axis.anflp = panX;
                            }
                            // The minimum may not go below the zero-log clamp; when it is pinned,
                            // the maximum is recomputed one plot width to the right so the visible
                            // span in pixels stays the same.
                            if (min < x_axis.m_dZeroLogClamp)
                            {
                                min = x_axis.m_dZeroLogClamp;
                                float coordzero = x_axis.ValueToCoord(min, true);
                                // Plot width is the render width minus both side margins; for
                                // example 800 - 40 - 20 gives 740 pixels.
                                int graphWidth = this.m_chart.m_iClientSizeW - this.m_iMarginRight - this.m_iMarginLeft;
                                x_axis.CoordToValue((int)(coordzero + graphWidth), out max, false, true);
                                if (x_axis.m_dMinimum <= x_axis.m_dZeroLogClamp)
                                    x_axis.aneyg = true;

                            }
                        }
                        // Only the target range is written here; the axis minimum and maximum are
                        // left unchanged by this method.
                        x_axis.m_dBeforePanMin = min;
                        x_axis.m_dBeforePanMax = max;
                    }
                }
            }
            else if (panX == 0)
            {
                // With no horizontal movement every X-axis target is reset to its current range,
                // including axes with panning disabled, so stale targets are not applied later.
                foreach (AxisX x_axis in xAxes)
                {
                    x_axis.m_dBeforePanMin = x_axis.m_dMinimum;
                    x_axis.m_dBeforePanMax = x_axis.m_dMaximum;
                }
            }
            if (panVertical && panY != 0)
            {
                // A null Y-axis list is treated as empty.
                foreach (AxisY y_axis in yAxes ?? new List<AxisY>())
                {
                    if (y_axis.m_bPanningEnabled)
                    {
                        // The shown code resets this Y-axis field to zero on every pan step.
                        y_axis.m_fValueLabelMaxSize = 0;
                        //-------- Y-axis ---------
                        y_axis.aneyg = false;
                        if (y_axis.m_scaleType == ScaleType.Linear)
                        {
                            // The linear shift keeps the current span exactly; for example min 10,
                            // span 20 and an adjustment of 5 give the target 15 to 35.
                            Double adjust = this.anapi(y_axis, 0, panY, -1, -1d);
                            Double min = y_axis.m_dPanStartMin;
                            Double dif = y_axis.m_dMaximum - y_axis.m_dMinimum;
                            y_axis.m_dBeforePanMin = min + adjust;
                            y_axis.m_dBeforePanMax = min + adjust + dif;
                        }
                        else
                        {
                            //The graph (=screen) size of the y_axis...
                            float graphtopcoord, graphsize;
                            y_axis.GetGraphSegmentTopAndHeight(out graphtopcoord, out graphsize);
                            //The displayed logminimum and max (screen coordinates) may not be the same value as the appropriate zero lines so the clamp is calculated separately...
                            //Logarithmic scales are very different from linear scales and special actions are needed...
                            //Note1!. The pixels are not handled as infinitesimally small units and there can be rounding problems. To alleviate these problems all the logminimum pixel values
                            //are floored in the CoordWindowToValueWindow code (= there are known issues with the value range proportions and view location)...
                            //Note 2! the 'view location' issues are resolved by using the stored previous pixel diff between the original
                            //recorded coord and the current pixel coord, see rounding below...
                            float mincoord = y_axis.ValueToCoord(y_axis.m_dPanStartMin, graphtopcoord, graphsize);
                            float maxcoord = y_axis.ValueToCoord(y_axis.m_dPanStartMax, graphtopcoord, graphsize);
                            //...first move upwards...
                            Double min = y_axis.CoordToValueInternal(mincoord - panY, graphtopcoord, graphsize);
                            Double max = y_axis.CoordToValueInternal(maxcoord - panY, graphtopcoord, graphsize);
                            // As on the X side, an infinite mapping falls back to the last offset
                            // that produced finite values.
                            if (double.IsInfinity(max) || double.IsInfinity(min))
                            {
                                //...don't return the value to its original position in case the difference between this pixel value and the original is known...
                                min = y_axis.CoordToValue((int)mincoord - y_axis.anflp, graphtopcoord, graphsize);
                                max = y_axis.CoordToValue((int)maxcoord - y_axis.anflp, graphtopcoord, graphsize);
                            }
                            else
                            {
                                y_axis.anflp = panY;
                            }
                            //If the min value is now out of boundary...
                            if (min < y_axis.m_dZeroLogClamp)
                            {
                                min = y_axis.m_dZeroLogClamp;
                                float yy = y_axis.ValueToCoordNonDPI(min);
                                // Plot height is the render height minus the top and bottom
                                // margins.
                                int graphHeight = this.m_chart.m_iClientSizeH - this.m_iMarginBottom - this.m_iMarginTop;
                                // On a reversed axis higher values lie further down the screen, so
                                // the pinned maximum is found one plot height below the clamp
                                // coordinate rather than above it.
                                if (y_axis.m_bReversed)
                                {
                                    max = y_axis.CoordToValueInternal(yy + graphHeight, graphtopcoord, graphsize);
                                }
                                else
                                {
                                    max = y_axis.CoordToValueInternal(yy - graphHeight, graphtopcoord, graphsize);
                                }
                                //Fix for rounding...
                                if (y_axis.m_dMinimum <= y_axis.m_dZeroLogClamp)
                                    y_axis.aneyg = true;
                            }
                            // When the axis already sits at the clamp, the target range is left as
                            // it was so rounding does not creep it upwards.
                            if (!y_axis.aneyg)
                            {
                                y_axis.m_dBeforePanMin = min;
                                y_axis.m_dBeforePanMax = max;
                            }
                        }
                    }
                }
            }
            else if (panY == 0)
            {
                // With no vertical movement every Y-axis target is reset to its current range, as
                // done for the X-axes.
                foreach (AxisY y_axis in yAxes ?? new List<AxisY>())
                {
                    y_axis.m_dBeforePanMin = y_axis.m_dMinimum;
                    y_axis.m_dBeforePanMax = y_axis.m_dMaximum;
                }
            }
            // The view is refreshed only after all axis targets have been updated.
            FreeAllSeriesDrawData(false);
            // smart resolution
            if (m_autoLabelLocator != null)
            {
                // The flag is turned off only for this relabel call and then restored, so the
                // caller's setting survives the pan.
                bool useseriestitlelocation = m_autoLabelLocator.m_bUseSeriesTitleLocationsFromForm;
                m_autoLabelLocator.m_bUseSeriesTitleLocationsFromForm = false;
                m_autoLabelLocator.anaei();
                m_autoLabelLocator.m_bUseSeriesTitleLocationsFromForm = useseriestitlelocation;
            }
                // Releases the counter taken at the start of the method.
                lock(this.m_chart.amxbh) {
                this.m_chart.m_iBeginEndUpdateCount -= 1;
            }
        }
}
}
