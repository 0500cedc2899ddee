/*
 * Lays out horizontal bar groups for the chart control, and handles multi-touch pan and zoom,
 * rendering-engine setup and output streaming. For bars, a fill step
 * (m_ChartPolarTypeMappingLocalDataFill or m_ChartPolarTypeMappingLocalDataFill1) builds one
 * Dot_Local_Data per distinct location or array index. m_ChartPolarTypeMappingBaseLocation then
 * gives each group its vertical centre y and returns the pixel space per group.
 * m_ChartPolarTypeMappingBefore reads those fields and appends rectangles, plotted values and
 * source indices to each BarSeries' renderingData. Every bar step reads the grouping and stacking
 * settings in m_viewXY.m_barViewOptions. The remaining members route touch gestures to the XY, 3D,
 * polar or Smith view, query or recreate the renderer m_rd, and build the MapperInit for the
 * mapper.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.Text;
using System.IO;
using System.Linq;
using ElvaRo.WinForms.Charting.Views.View3D;
using LC = ElvaRo.WinForms.Charting;
using ElvaRo.RenderingKeys;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.RenderingEngine.DirectXHardware;
using ElvaRo.WinForms.Charting.Views.ViewPolar.Markings;
using ElvaRo.WinForms.Charting.Markings;
using SharpDX;
using SharpDX.Mathematics.Interop;
using ElvaRo.LicenseKey;
using RectangleF = System.Drawing.RectangleF;
using ElvaRo.RenderingEngine.Utils;
using ElvaRo.WinForms.Charting.Views.View3D.Charting3D;
using ElvaRo.WinForms.Charting.Views.View3D.Charting3D.ModelModel;
using SharpDX.Mathematics;
using ElvaRo.WinForms.Charting.Markings.Texture;
using ElvaRo.WinForms.Charting.Views.View3D.SeriesBar3D;
using ElvaRo.WinForms.Charting.Markings.Label.GroupLabel;
using ElvaRo.WinForms.Charting.Views.ViewPolar;
using ElvaRo.WinForms.Charting.Views.View3D.CooperativePlayerData;
using ElvaRo.RenderingEngine.FontBitmapping;
using ElvaRo.WinForms.Charting.Views.View3D.SeriesController.SelectionController;
using ElvaRo.WinForms.Charting.Views.ViewPolar.Series;
using ElvaRo.WinForms.Charting.SeriesXY.Version2;
using ElvaRo.RenderingEngine.Resources;
using ElvaRo.WinForms.Charting.Views.View3D.SeriesController;
using ElvaRo.WinForms.Charting.Markings.Label.Box;
using ElvaRo.WinForms.Charting.Views.View3D.SeriesController.DynamicDiscreteView;
using ElvaRo.WinForms.Charting.Views.View3D.SeriesController.DataController;
using ElvaRo.WinForms.Charting.Markings.Label.ValueAxis;
using ElvaRo.RenderingEngine.Utils.Basics;
using ElvaRo.WinForms.Charting.Markings.Label;
using ElvaRo.WinForms.Charting.Markings.Label.Serialization;
using ElvaRo.WinForms.Charting.Axes.TimeSeries;
using ElvaRo.WinForms.Charting.Views.View3D.Charting3D.Model;
using ElvaRo.WinForms.Charting.Palettes;
using ElvaRo.WinForms.Charting.SeriesXY.Times;
using ElvaRo.WinForms.Charting.SeriesXY.Version2.Flat;
using ElvaRo.WinForms.Charting.Views.View3D.Charting3D.ModelModel.ModelUniquePart;
using ElvaRo.WinForms.Charting.Views.View3D.SeriesController.ContinuesView;
using ElvaRo.WinForms.Charting.Axes.Version2;
using ElvaRo.WinForms.Charting.Views.View3D.SeriesController.DynamicDiscreteView.Common;
using ElvaRo.WinForms.Charting.Views.View3D.SeriesController.DynamicDiscreteView.DataController;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Annotations.TargetedText;
using ElvaRo.WinForms.Charting.Markings.Legends;
using ElvaRo.WinForms.Charting.Polar.Axes.Circular;
using ElvaRo.RenderingEngine.DirectXHardware.ModelRendering;
using ElvaRo.WinForms.Charting.Polar.Axes.MagnitudeAxis;
using ElvaRo.WinForms.Charting.Markings.PaletteAndColor;
using ElvaRo.WinForms.Charting.Polar.Axes.Radial;
using ElvaRo.WinForms.Charting.Smith;
using ElvaRo.WinForms.Charting.Smith.Axes.Circular;
using ElvaRo.WinForms.Charting.Smith.Axes.Linear;

namespace ElvaRo.WinForms.Charting
{
    public sealed partial class LanneRen : System.Windows.Forms.UserControl, IChartNode, IChartNodeInt
	{
		/// <summary>
		/// Turns every group in localDataArray into bar rectangles that run along axisX and are
		/// placed vertically around local_data.y. Each bar appends one rectangle, one plotted value
		/// and one source index to its series' renderingData, so the three lists stay parallel.
		/// spaceForGroup is the per-group pixel span returned by
		/// m_ChartPolarTypeMappingBaseLocation. When segmentConversion is given, its min replaces
		/// the axis minimum as the base. Its mapped operating area also supplies positions wherever
		/// the axis mapping yields NaN.
		/// </summary>
		private void m_ChartPolarTypeMappingBefore(ElvaRo.WinForms.Charting.Axes.AxisX axisX, ElvaRo.WinForms.Charting.Axes.AxisY axisY, int xAxisLength, float xAxisWidthInPixels, List<Dot_Local_Data> localDataArray, int spaceForGroup, LC.Version2.SegmentMappingDefinition segmentConversion = null)
		{
            // k is 0 only for the first group, so the fit-width bar thickness is computed once
            // from that group's series count and reused for all later groups.
            int k = 0;
            int gourpWidth = 0;
            float barThickness = 0;
            float barPosY = 0;
            float yyLocation = 0;
            float yyLocation1 = 0;
            // In stretch-to-sum mode nothing reassigns xxLocation, so every stack there starts
            // from xAxisWidthInPixels; cluster mode overwrites it per group or per bar.
            float xxLocation = xAxisWidthInPixels;
            float xEnd = 0;
            // The xAxisLength argument is replaced here; the loop always covers the whole list.
            xAxisLength = localDataArray.Count;
			for (int i = 0; i < xAxisLength; i++)
			{
				Dot_Local_Data local_data = localDataArray[i];
				int valuesCount = local_data.listOfbarSeries.Count;
				if(m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth && k == 0)
				{
					// Example: spaceForGroup 100, three series and spacing 5 give (100 - 2*5) / 3
					// = 30 pixels per bar in integer division, and the group height becomes 90.
					gourpWidth = (spaceForGroup - (valuesCount - 1) * m_viewXY.m_barViewOptions.m_iBarSpacing) / valuesCount;
					local_data.height = gourpWidth * valuesCount;
				}

                // basicValue is the start value for bars when the base is pinned to the axis
                // minimum, and the base passed to ctlmk under a segment mapping.
                double basicValue = axisX.m_dMinimum;

                if (segmentConversion != null)
                {
                    basicValue = segmentConversion.min;
                }

                // Cluster mode places the bars of a group side by side in vertical slots, each bar
                // with its own length along X.
                if (m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.Cluster)
				{
					if(m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth)
					{
						// With a reversed Y axis the first bar takes the lowest slot and barPosY
						// decreases after each bar; the start is the centre plus half the cluster
						// minus one bar, e.g. 200 + 50 - 30 = 220 for the example below.
						if(axisY.m_bReversed)
						{
							barPosY = (local_data.y + (valuesCount * gourpWidth + (valuesCount - 1) * m_viewXY.m_barViewOptions.m_iBarSpacing) / 2 - gourpWidth);
						}
						else
						{
							// barPosY is the start of the first slot, half the cluster span before
							// the centre. Example: y 200, three 30-pixel bars and spacing 5 span
							// 90 + 10 = 100, so the first bar starts at 150.
							barPosY = local_data.y - (valuesCount * gourpWidth + (valuesCount - 1) * m_viewXY.m_barViewOptions.m_iBarSpacing) / 2;
						}
					}
					else
					{
						if(axisY.m_bReversed)
						{
							// Same centring, but using the summed series thicknesses from the fill
							// step; the reversed start subtracts the average thickness (height
							// divided by the series count).
							barPosY = (local_data.y + (local_data.height + (valuesCount - 1) * m_viewXY.m_barViewOptions.m_iBarSpacing) / 2 - local_data.height / local_data.listOfbarSeries.Count);
						}
						else
						{ 
							barPosY = (local_data.y - (local_data.height + (valuesCount - 1) * m_viewXY.m_barViewOptions.m_iBarSpacing) / 2);
						}
					}
					if(m_viewXY.m_barViewOptions.m_bBaseLevelKeepAxisAtMinimum)
					{
						xxLocation =  axisX.ctlmj(basicValue, false,null);
					}
					
					float baseXx = xxLocation;
					for(int j=0; j < valuesCount; j++)
					{
						if(m_viewXY.m_barViewOptions.m_bBaseLevelKeepAxisAtMinimum) xxLocation = baseXx;
						else xxLocation = axisX.ctlmj(local_data.listOfbarSeries[j].m_dBaseLevel, false, null);
						if(m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth)
						{
							barThickness = gourpWidth;
						}
						else barThickness = local_data.listOfbarSeries[j].m_iBarThickness;

                        // The plotted end is the value shifted up by the series base level; value
                        // 5 with base level 2 ends at 7.
                        double yyValue = local_data.series[j].Value + local_data.listOfbarSeries[j].m_dBaseLevel;
						float yyPoistion = 0;
						// With a segment mapping, the end pixel comes from ctlmk using the
						// segment's value and pixel ranges and the axis's last pre-mapping width;
						// otherwise it comes from ctlmj.
						if(segmentConversion != null)
						{
                            yyPoistion = (float)axisX.ctlmk(basicValue, segmentConversion.mappingMin, segmentConversion.mappingMax, yyValue, axisX.m_lastMappingBeforeAbsolutePoints.Width, segmentConversion.mappingBeforeOperatingArea.Width, segmentConversion.mappingBeforeOperatingArea.Left, segmentConversion.mappingBeforeOperatingArea.Right);
						}
						else
						{
                            yyPoistion = axisX.ctlmj(yyValue, false, null);
						}

						// Both sign branches build the same geometry: the rectangle starts half a
						// pixel before the smaller of base and end pixel. It is one pixel longer
						// than their distance, or 1.5 pixels longer when the end lies left of the
						// base. Example: base 100 and end 160 give start 99.5 and length 61.
						if (0 <= yyValue)
						{
                            if (yyPoistion > xxLocation)
                            {
                                xEnd = xxLocation - 0.5f;
                                yyLocation = yyPoistion - xxLocation + 1 ;
                            }
                            else
                            {
                                xEnd = yyPoistion - 0.5f;
                                yyLocation = xxLocation - yyPoistion + 1 + 0.5f;
                            }

							// A zero value gets zero length unless the base is pinned to the
							// minimum; otherwise the +1 above would give it a visible width.
							if(local_data.series[j].Value == 0 && m_viewXY.m_barViewOptions.m_bBaseLevelKeepAxisAtMinimum == false)yyLocation = 0;
							local_data.listOfbarSeries[j].renderingData.barRectangles.Add(new  ElvaRo.RenderingDefinitions.RectangleRD(xEnd, barPosY, yyLocation, barThickness));
						
							// The next slot moves by one bar thickness plus the bar spacing,
							// toward smaller Y when the axis is reversed; fit-width grouping uses
							// the shared gourpWidth.
							if(axisY.m_bReversed)
							{
								if(m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth)
								{
									barPosY -= (gourpWidth + m_viewXY.m_barViewOptions.m_iBarSpacing);
								}
								else barPosY -= ( barThickness + m_viewXY.m_barViewOptions.m_iBarSpacing); 
							}
							else barPosY += (barThickness + m_viewXY.m_barViewOptions.m_iBarSpacing);
						}
						else
						{
							if (yyPoistion > xxLocation)
							{
								yyLocation = xxLocation - 0.5f;
								yyLocation1 = yyPoistion - xxLocation + 1 ;
							}
							else
							{
								yyLocation = yyPoistion - 0.5f;
								yyLocation1 = xxLocation - yyPoistion + 1 + 0.5f;
							}
							if(local_data.series[j].Value == 0 && m_viewXY.m_barViewOptions.m_bBaseLevelKeepAxisAtMinimum == false)  yyLocation1 = 0;
							local_data.listOfbarSeries[j].renderingData.barRectangles.Add(new  ElvaRo.RenderingDefinitions.RectangleRD(yyLocation, barPosY, yyLocation1, barThickness));
							
							if(axisY.m_bReversed)
							{
								if(m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth)
								{
									barPosY -= (gourpWidth + m_viewXY.m_barViewOptions.m_iBarSpacing); 
								}
								else barPosY -= (barThickness + m_viewXY.m_barViewOptions.m_iBarSpacing);
							}
							else barPosY += (barThickness + m_viewXY.m_barViewOptions.m_iBarSpacing);
				        }
				        // renderingPoints receives the base-shifted value and renderingIndex the
				        // bar's index in its series array, one entry per rectangle added above.
				        local_data.listOfbarSeries[j].renderingData.renderingPoints.Add(yyValue);
				        local_data.listOfbarSeries[j].renderingData.renderingIndex.Add(local_data.index[j]);
			        }
		        }
				else if(m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.Stack)
				{
					double yyValue = 0;
					double yyValue1 = 0;
					yyLocation = 0;
					yyLocation1 = 0;
					// Stacks start at the pixel of value 0. If that is NaN under a segment
					// mapping, the segment bound with the smaller magnitude is used instead; for a
					// segment 10..50 the stacks start at the pixel of 10.
					xEnd =  xxLocation = axisX.ctlmj(0d, false,null);
					if (segmentConversion != null && float.IsNaN(xEnd))
					{
						if (Math.Abs(segmentConversion.min) < Math.Abs(segmentConversion.max))
						{
							xEnd = xxLocation = axisX.ctlmj(segmentConversion.min, false, null);
						}
						else
						{
							xEnd = xxLocation = axisX.ctlmj(segmentConversion.max, false, null);
						}
					}

					// In fit-width grouping the whole group space forms one row centred on y;
					// otherwise each bar's own thickness sets its row, centred on y.
					if(m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth)
					{
						barPosY = local_data.y - spaceForGroup / 2f;
						barThickness = spaceForGroup;
					}

					for(int j=0; j < valuesCount; j++)
					{
						if(m_viewXY.m_barViewOptions.m_enumGrouping != BarsGrouping.ByIndexFitWidth)
						{
							barPosY = local_data.y - local_data.listOfbarSeries[j].m_iBarThickness / 2f;
							barThickness = local_data.listOfbarSeries[j].m_iBarThickness;
						}

						// Stacked parts use the value minus the base level, so value 8 on base
						// level 3 adds 5 to the stack.
						double yyValue2 = local_data.series[j].Value - local_data.listOfbarSeries[j].m_dBaseLevel;
						if (0 <= yyValue2)
						{
							yyValue += yyValue2;
							// Example: xEnd at 100 and parts 5 and 3, whose running sums 5 and 8
							// map to 150 and 180. They give rectangles of length 50 from 100 and
							// length 30 from 150.
							if(!axisX.m_bReversed)
							{
								yyLocation = axisX.ctlmj(yyValue, false,null) - xEnd;
								// If the running end cannot be mapped under a segment, a sum at or
								// below the segment minimum gives a zero-length bar at the area's
								// left pixel. A larger sum runs to the area's right pixel.
								if (segmentConversion != null && float.IsNaN(yyLocation))
								{
									if (yyValue <= segmentConversion.min)
									{
										yyLocation = 0;
										xEnd = (int)segmentConversion.mappingBeforeOperatingArea.Left;
									}
									else
									{
										yyLocation = segmentConversion.mappingBeforeOperatingArea.Right - xEnd;
									}
								}
								// Lengths are truncated to whole pixels before the edge advances,
								// so the next part starts exactly where this rectangle ends.
								yyLocation = (int)yyLocation;
								local_data.listOfbarSeries[j].renderingData.barRectangles.Add(new  ElvaRo.RenderingDefinitions.RectangleRD(xEnd, barPosY, yyLocation, barThickness));
								xEnd += yyLocation;
							}
							else
							{
								// With X reversed the stack grows toward smaller pixels: the edge
								// moves back by the length first, and the rectangle starts at the
								// new edge.
								yyLocation = xEnd - axisX.ctlmj(yyValue, false,null);
								if (segmentConversion != null && float.IsNaN(yyLocation))
								{
									if (yyValue <= segmentConversion.min)
									{
										yyLocation = 0;
										xEnd = segmentConversion.mappingBeforeOperatingArea.Right;
									}
									else
									{
										yyLocation = xEnd - segmentConversion.mappingBeforeOperatingArea.Left;
									}
								}
								yyLocation = (int)yyLocation;
								xEnd -= yyLocation;
								local_data.listOfbarSeries[j].renderingData.barRectangles.Add(new  ElvaRo.RenderingDefinitions.RectangleRD(xEnd, barPosY, yyLocation, barThickness));
							}
						}
						else
						{
							// Negative parts accumulate separately in yyValue1 and extend from
							// xxLocation, which started at the same zero pixel as xEnd.
							yyValue1 += yyValue2;
							if(!axisX.m_bReversed)
							{
								yyLocation1 = xxLocation - axisX.ctlmj(yyValue1, false,null);
								// Under a segment mapping, a NaN end at or below the segment
								// minimum gives zero length at the area's right pixel. A running
								// sum at or above the segment maximum also gives zero length.
								if (segmentConversion != null)
								{
									if (float.IsNaN(yyLocation1))
									{
										if (yyValue1 <= segmentConversion.min)
										{
											yyLocation1 = 0;
											xxLocation = segmentConversion.mappingBeforeOperatingArea.Right;
										}
										else
										{
											yyLocation1 = xxLocation - segmentConversion.mappingBeforeOperatingArea.Right;
										}
									}
									else if (segmentConversion.max <= yyValue1)
									{
										yyLocation1 = 0;
									}
								}
								yyLocation1 = (int)yyLocation1;
								xxLocation -= yyLocation1;
								// If this series has no renderingData, the method returns at once,
								// so the remaining bars and groups get no rectangles.
								if (local_data.listOfbarSeries[j].renderingData==null)
									{return;}
								else
									{
								local_data.listOfbarSeries[j].renderingData.barRectangles.Add(new  ElvaRo.RenderingDefinitions.RectangleRD(xxLocation, barPosY, yyLocation1, barThickness));
									}
							}
							else
							{
								yyLocation1 = axisX.ctlmj(yyValue1, false,null) - xxLocation;
								if (segmentConversion != null)
								{
									if (float.IsNaN(yyLocation1))
									{
										if (yyValue1 <= segmentConversion.min)
										{
											yyLocation1 = 0;
											xxLocation = (int)segmentConversion.mappingBeforeOperatingArea.Left;
										}
										else
										{
											yyLocation1 = segmentConversion.mappingBeforeOperatingArea.Right - xxLocation;
										}
									}
									else if (segmentConversion.max <= yyValue1)
									{
										yyLocation1 = 0;
									}
								}
								yyLocation1 = (int)yyLocation1;
								// The start is truncated to a whole pixel here, and the edge then
								// moves right by the length for the next negative part.
								xxLocation = (int)xxLocation;
								local_data.listOfbarSeries[j].renderingData.barRectangles.Add(new  ElvaRo.RenderingDefinitions.RectangleRD(xxLocation, barPosY, yyLocation1, barThickness));
								xxLocation +=  yyLocation1;
							}
						}
						// Stack mode records the base-shifted part value, not the running sum, as
						// the rendering point.
						local_data.listOfbarSeries[j].renderingData.renderingIndex.Add(local_data.index[j]);
						local_data.listOfbarSeries[j].renderingData.renderingPoints.Add(yyValue2);
					}
				}
				else if(m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.StackStretchToSum)
				{
                    // The stack starts at xxLocation plus one, truncated; with X reversed it
                    // starts one pixel less.
                    xEnd = (int)(xxLocation + 1);
					if(axisX.m_bReversed) xEnd--;
					double stackLocation = 0;
					double totalValue = 0;
					if(m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth)
					{
						barPosY = local_data.y - spaceForGroup / 2f;
						barThickness = spaceForGroup;
					}
					
					for(int j=0; j < valuesCount; j++)
					{
						if(m_viewXY.m_barViewOptions.m_enumGrouping != BarsGrouping.ByIndexFitWidth)
						{
							barPosY = local_data.y - local_data.listOfbarSeries[j].m_iBarThickness / 2f;
							barThickness = local_data.listOfbarSeries[j].m_iBarThickness;
						}
						double yyValue = local_data.series[j].Value - local_data.listOfbarSeries[j].m_dBaseLevel;
						// Negative parts are counted by magnitude, matching how the fill step
						// built sumOfbarValue.
						if(yyValue < 0) yyValue = -yyValue;
						totalValue += yyValue;
						// A group whose absolute sum is not above double.Epsilon maps every part
						// to 0 instead of dividing by zero.
						if(local_data.sumOfbarValue > double.Epsilon) 
						{
							stackLocation = totalValue * m_viewXY.m_barViewOptions.m_dStackSum / local_data.sumOfbarValue;
						}
						else stackLocation = 0;
						if(!axisX.m_bReversed)
						{
							yyLocation = axisX.ctlmj(stackLocation, false,null) - xEnd;
							// Under a segment mapping, a NaN length below the segment minimum
							// becomes a zero-length bar at the area's left pixel. Otherwise the
							// bar runs to the area's right pixel.
							if (segmentConversion != null && float.IsNaN(yyLocation))
							{
								if (stackLocation < segmentConversion.min)
								{
									yyLocation = 0;
									xEnd = segmentConversion.mappingBeforeOperatingArea.Left;
								}
								else
								{
									yyLocation = (int)(segmentConversion.mappingBeforeOperatingArea.Right - xEnd);
								}
							}
							local_data.listOfbarSeries[j].renderingData.barRectangles.Add(new  ElvaRo.RenderingDefinitions.RectangleRD(xEnd, barPosY, yyLocation, barThickness));
							xEnd += yyLocation;
						}
						else
						{
							// With X reversed the previous edge is kept in yyLocation1, and the
							// rectangle runs from the new mapped edge up to it.
							yyLocation1 = xEnd;
							xEnd = axisX.ctlmj(stackLocation, false,null);
							yyLocation = yyLocation1 - xEnd;
							// If the new edge cannot be mapped, it falls back to the area's right
							// pixel (zero length) at or below the segment minimum, and to the left
							// pixel otherwise.
							if (segmentConversion != null && float.IsNaN(xEnd))
							{
								if (stackLocation <= segmentConversion.min)
								{
									xEnd = segmentConversion.mappingBeforeOperatingArea.Right;
									yyLocation = 0;
								}
								else
								{
									xEnd = segmentConversion.mappingBeforeOperatingArea.Left;
									yyLocation = (int)(yyLocation1 - xEnd);
								}
							}
							local_data.listOfbarSeries[j].renderingData.barRectangles.Add(new  ElvaRo.RenderingDefinitions.RectangleRD(xEnd, barPosY, yyLocation, barThickness));
						}
						// Stretch mode stores the absolute base-shifted value as the rendering
						// point.
						local_data.listOfbarSeries[j].renderingData.renderingPoints.Add(yyValue);
						local_data.listOfbarSeries[j].renderingData.renderingIndex.Add(local_data.index[j]);
					}
				}

				k++;
			}
		}


		/// <summary>
		/// Computes the vertical position of each bar group.
		/// </summary>
		/// <param name="axisY"> axis </param>
		/// <param name="axisYLength"> number of groups</param>
		/// <param name="localDataArray"> data array</param>
		/// <param name="spaceForGroupInPixcel"> space for group bar</param>
		/// <returns> space for one group</returns>
		private int m_ChartPolarTypeMappingBaseLocation(ElvaRo.WinForms.Charting.Axes.AxisY axisY, int axisYLength, List<Dot_Local_Data> localDataArray, int spaceForGroupInPixcel)
		{
			// -1 is returned for location grouping and for an empty index grouping, where no fixed
			// group space exists.
			int spaceForGroup = -1;
			if(m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByLocation)
			{
				// Location grouping sorts the groups with CompareDotLocalData and puts each centre
				// at axisY.umqef of its location, rounded to an integer. The list must hold at
				// least axisYLength entries.
				Comparison<Dot_Local_Data> comparer = new Comparison<Dot_Local_Data>(CompareDotLocalData);
				localDataArray.Sort(comparer);
				for(int i = 0; i < axisYLength; i++)
				{
					localDataArray[i].y = MathRoutines.RoundToInt(axisY.umqef(localDataArray[i].location));
				}
			}
			else if(m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndex)
			{
				if(axisYLength > 0)
				{
					// Index grouping splits the height between the margins evenly. Example: oapch
					// 400, top 20, bottom 30 and 5 groups give 350 / 5 = 70 pixels, with centres
					// at 55, 125, 195 and so on.
					spaceForGroup = (oapch - m_viewXY.m_iMarginTop - m_viewXY.m_iMarginBottom) / axisYLength;
					for(int i = 0; i < axisYLength; i++)
					{
						localDataArray[i].y = m_viewXY.m_iMarginTop + i * spaceForGroup + spaceForGroup / 2;
					}
				}
			}
			else if(m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth)
			{
				if(axisYLength > 0)
				{
					int temp = m_viewXY.m_iMarginTop + m_viewXY.m_barViewOptions.m_iIndexGroupFitSideMargins;
					// Example: oapch 400, margins 20 and 30, group distance 10, side margins 5 and
					// 4 groups give (350 - 30 - 10) / 4 - 1 = 76 pixels. The first group starts at
					// 25 with centre 63, and each later start moves by 76 + 10 + 1 = 87.
					spaceForGroup = ((oapch - m_viewXY.m_iMarginTop - m_viewXY.m_iMarginBottom - m_viewXY.m_barViewOptions.m_iIndexGroupingFitGroupDistance * (axisYLength - 1) - m_viewXY.m_barViewOptions.m_iIndexGroupFitSideMargins * 2) / (axisYLength)) - 1;
					// With a reversed Y axis, the first group starts at spaceForGroupInPixcel
					// minus the side margin, and later groups move toward smaller Y.
					if(axisY.m_bReversed) temp = spaceForGroupInPixcel - m_viewXY.m_barViewOptions.m_iIndexGroupFitSideMargins; 
					for(int i = 0; i < axisYLength; i++)
					{
						if(axisY.m_bReversed) 
						{
							localDataArray[i].y = temp - spaceForGroup / 2;
							temp -= (spaceForGroup + m_viewXY.m_barViewOptions.m_iIndexGroupingFitGroupDistance + 1);
						}
						else 
						{
							localDataArray[i].y = temp + spaceForGroup / 2;
							temp += (spaceForGroup + m_viewXY.m_barViewOptions.m_iIndexGroupingFitGroupDistance + 1);
						}
					}
				}
			}

			return spaceForGroup;
		}

		/// <summary>
		/// Collects the bar values into groups by location or by index.
		/// </summary>
		/// <param name="seriesCollection"> series container</param>
		/// <param name="axisYLength"> number of indexes</param>
		/// <param name="localDataArray"> data array</param>
		/// <returns> group count</returns>
		private int m_ChartPolarTypeMappingLocalDataFill1(List<ElvaRo.WinForms.Charting.SeriesXY.BarSeries> seriesCollection, int axisYLength, ref List<Dot_Local_Data> localDataArray)
		{
			if(m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByLocation)
			{
				// Distinct locations from all series are gathered, skipping repeats through a
				// linear IndexOf, then sorted so groups come in ascending location order.
				List<double> localSeries_X = new List<double>();
				int a = 0;
				foreach(ElvaRo.WinForms.Charting.SeriesXY.BarSeries d in seriesCollection)
				{
					int lengthD = 0;
					if(d.m_aValues != null)
					{
						lengthD = d.m_aValues.Length;
						for(a = 0; a < lengthD; a++)
						{
							double value = d.m_aValues[a].Location;
							if(localSeries_X.IndexOf(value) < 0)
							{
								localSeries_X.Add(value);
							}
						}
					}
				}
				localSeries_X.Sort();
				int b =localSeries_X.Count;
				for(int i=0; i < b; i++)
				{
					Dot_Local_Data localData = new Dot_Local_Data();
					localData.location = localSeries_X[i];
					// For each location, each series contributes at most its first value there, in
					// series order; series with null values are skipped.
					foreach(ElvaRo.WinForms.Charting.SeriesXY.BarSeries series in seriesCollection)
					{
						if(series.m_aValues != null)
						{
							int seriesCount = series.m_aValues.Length;
							for(int j = 0; j < seriesCount; j++)
							{
								if(series.m_aValues[j].Location == localData.location)
								{
									// sumOfbarValue adds the absolute base-shifted value, which is
									// the total used by stretch-to-sum stacking.
									double stackValue =  series.m_aValues[j].Value - series.m_dBaseLevel;
									localData.series.Add(series.m_aValues[j]);
									localData.index.Add(j);
									localData.listOfbarSeries.Add(series);
									// The group height sums thicknesses, as in the other fill method.
									localData.height += series.m_iBarThickness;
									if(stackValue < 0) localData.sumOfbarValue += -stackValue;
									else localData.sumOfbarValue += stackValue;
									break;
								}
							}
						}
					}
					localDataArray.Add(localData);
				}
			}
			else  // group by index.
			{
				// Groups are keyed by array index i. Series with fewer than i+1 values are
				// skipped. An entry already in the list with location i is extended; otherwise a
				// new entry is appended.
				int seriesCount = seriesCollection.Count;
				for(int i = 0; i < axisYLength; i++)
				{
					bool isLocation = false;
					for(int j=0; j<seriesCount ; j++)
					{
						ElvaRo.WinForms.Charting.SeriesXY.BarSeries series = seriesCollection[j];
						if(i<series.m_aValues.Length)
						{
							double num2 = (double)i;
							isLocation = false;
							int localDataArrayCount = localDataArray.Count;
							double wrdValue = series.m_aValues[i].Value - series.m_dBaseLevel;
							// The search covers entries already present in localDataArray when the
							// method was called, because the list is passed in and only appended
							// to.
							for(int k = 0; k < localDataArrayCount; k++)
							{
								Dot_Local_Data thirdData = localDataArray[k];
								if(thirdData.location == num2)
								{
									isLocation = true;
									thirdData.series.Add(series.m_aValues[i]);
									thirdData.index.Add(i);
									thirdData.listOfbarSeries.Add(series);
									thirdData.height += series.m_iBarThickness;
									if(wrdValue < 0)
									{
										thirdData.sumOfbarValue += -wrdValue;
									}
									else thirdData.sumOfbarValue += wrdValue;
									break;
								}
							}

							if(!isLocation)
							{
								Dot_Local_Data wrdData = new Dot_Local_Data();
								wrdData.location = num2;
								wrdData.series.Add(series.m_aValues[i]);
								wrdData.index.Add(i);
								wrdData.listOfbarSeries.Add(series);
								wrdData.height += series.m_iBarThickness;
								if(wrdValue < 0)
								{
									wrdData.sumOfbarValue += -wrdValue;
								}
								else wrdData.sumOfbarValue += wrdValue;
								localDataArray.Add(wrdData);
							}
						}
					}
				}
            }
            // The count includes any entries the caller's list held before this call.
            return localDataArray.Count;
        }

        /// <summary>
        /// Returns the DX11 engine's mapping speed measurements as objects, or an empty array when
        /// the renderer is missing or of another type.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public object[] GetAndResetMappingSpeedResults()
        {
            if (m_rd is RenderingEngineDX11 dxEngine)
            {
                return dxEngine.GetMappingSpeedMeasurement().ToArray<object>();
            }

            return new object[0];
        }


        /// <summary>
        /// Groups values like m_ChartPolarTypeMappingLocalDataFill1, but location grouping keeps
        /// only locations inside minX..maxX inclusive. Index grouping ignores the range and covers
        /// indices below axisLength.
        /// </summary>
        private int m_ChartPolarTypeMappingLocalDataFill(List<ElvaRo.WinForms.Charting.SeriesXY.BarSeries> seriesCollection, int axisLength, ref List<Dot_Local_Data> localDataArray, double minX, double maxX)
		{
			if(m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByLocation)
			{
				List<double> localSeries_X = new List<double>();
				foreach(ElvaRo.WinForms.Charting.SeriesXY.BarSeries series in seriesCollection)
				{
					if(series.m_aValues != null)
					{
						int length = series.m_aValues.Length;
						for(int i = 0; i < length; i++)
						{
							double location_value = series.m_aValues[i].Location;
							// Locations outside the inclusive range are dropped here, so groups
							// only exist for visible locations.
							if(location_value >= minX && location_value <= maxX && localSeries_X.IndexOf(location_value) < 0) localSeries_X.Add(location_value);
						}
					}
				}
				localSeries_X.Sort();
				int count2 = localSeries_X.Count;
				for(int i=0; i < count2; i++)
				{
					Dot_Local_Data localData = new Dot_Local_Data();
					localData.location = localSeries_X[i];
					foreach(ElvaRo.WinForms.Charting.SeriesXY.BarSeries series in seriesCollection)
					{
						if(series.m_aValues != null)
						{
							int count4 = series.m_aValues.Length;
							for(int j=0; j < count4; j++)
							{
								// Exact double equality is enough because every group location was
								// copied from one of these same values.
								if(series.m_aValues[j].Location == localData.location)
								{
									localData.series.Add(series.m_aValues[j]);
									localData.index.Add(j);
									localData.listOfbarSeries.Add(series);
									localData.height += series.m_iBarThickness;
									double stackValue = series.m_aValues[j].Value - series.m_dBaseLevel;
									if (stackValue < 0)
									{
										localData.sumOfbarValue += -stackValue;
										break;
									}
									else localData.sumOfbarValue += stackValue;
									break;
								}
							}
						}
					}
					localDataArray.Add(localData);
				}
			}
			else  // group by array index.
			{
				// In index grouping, each index present in a series forms or extends the group
				// whose location equals that index.
				int axisYArrayLength = axisLength;
				for(int i = 0; i < axisYArrayLength; i++)
				{
					bool isLocation = false;
					int seriesCount = seriesCollection.Count;
					for(int j=0; j<seriesCount ; j++)
					{
						ElvaRo.WinForms.Charting.SeriesXY.BarSeries series = seriesCollection[j];
						if(i<series.m_aValues.Length)
						{
							double indexValue = i;
							if(m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByLocation)
							{
								indexValue = series.m_aValues[i].Location;
							}
							int localDataArrayCount = localDataArray.Count;
							double seriesValue = series.m_aValues[i].Value - series.m_dBaseLevel;
							for(int k = 0; k < localDataArrayCount; k++)
							{
								Dot_Local_Data localData = localDataArray[k];
								if(localData.location == indexValue)
								{
									isLocation = true;
									localData.series.Add(series.m_aValues[i]);
									localData.index.Add(i);
									localData.listOfbarSeries.Add(series);
									localData.height += series.m_iBarThickness;
									if(seriesValue < 0)
									{
										localData.sumOfbarValue += -seriesValue;
										break;
									}
									localData.sumOfbarValue += seriesValue;
									break;
								}
							}
							if(!isLocation)
							{
								Dot_Local_Data localData = new Dot_Local_Data();
								localData.location = indexValue;
								localData.series.Add(series.m_aValues[i]);
								localData.index.Add(i);
								localData.listOfbarSeries.Add(series);
								localData.height += series.m_iBarThickness;
								if(seriesValue < 0)
								{
									localData.sumOfbarValue += -seriesValue;
								}
								else localData.sumOfbarValue += seriesValue;
								localDataArray.Add(localData);
							}
						}
					}
				}
			}
			return localDataArray.Count;
        }

		/// <summary>
		/// Begins user interaction once per gesture through the ref flag, then pans the XY view
		/// only if multi-touch panning is enabled.
		/// </summary>
		private void PanXYWithMultiTouch(int touchCount, ref bool interactionStarted, float deltaX, float deltaY)
		{
			if (!interactionStarted)
			{
				BeginUserInteraction();
				interactionStarted = true;
			}

			if (m_viewXY.m_zoomPanOptions.m_bMultiTouchPanEnabled)
			{
				List<ElvaRo.WinForms.Charting.Axes.AxisX> xAxes = new List<ElvaRo.WinForms.Charting.Axes.AxisX>(1);
				List<ElvaRo.WinForms.Charting.Axes.AxisY> yAxes = new List<ElvaRo.WinForms.Charting.Axes.AxisY>(1);
				// On the first pan step after oaphb is set, the stored point oapgk/oapgl becomes
				// oapgi/oapgj, rovnu receives it and oapgn is cleared. Later steps call rovnu
				// without a point.
				if (oaphb)
				{
					oaphb = false;
					oapgi = oapgk;
					oapgj = oapgl;
					m_viewXY.rovnu(xAxes, yAxes, true, (int)oapgi, (int)oapgj);
					oapgn.X = 0f;
					oapgn.Y = 0f;
				}
				else
				{
					m_viewXY.rovnu(xAxes, yAxes, false, 0, 0);
				}

				// rovnt is called only for a nonzero delta, with origin and deltas truncated to
				// int.
				if (deltaX != 0f || deltaY != 0f)
				{
					m_viewXY.rovnt((int)oapgi, (int)oapgj, (int)deltaX, (int)deltaY, false, xAxes, yAxes);
				}
			}
		}

		/// <summary>
		/// On the first step the counter oapfx is incremented under the lock oapen. While oaphd is
		/// set, the position goes to oapbh.urszz with the Pan action and that step makes no move.
		/// Later changed positions go to oapbh.kispe.
		/// </summary>
		private void Pan3DWithMultiTouch(ref bool interactionStarted, PointInt position, bool positionChanged)
		{
			if (!interactionStarted)
			{
				lock (oapen)
				{
					oapfx++;
				}
				interactionStarted = true;
			}

			if (oaphd)
			{
				oapbh.urszz(position.X, position.Y, UserInteractiveDeviceButtonAction3D.Pan);
				oaphd = false;
				return;
			}

			if (positionChanged)
			{
				oapbh.kispe(position.X, position.Y);
			}
		}

		/// <summary>
		/// Uses the Smith view for ViewSmith and the polar view for every other chart type.
		/// </summary>
		private void PanRoundViewWithMultiTouch(ref bool interactionStarted, float deltaX, float deltaY)
		{
			ElvaRo.WinForms.Charting.Views.ViewRound.ViewRoundBase view = null;
			switch (m_chartType)
			{
				case ElvaRo.WinForms.Charting.ActiveView.ViewPolar:
					view = m_viewPolar;
					break;
				case ElvaRo.WinForms.Charting.ActiveView.ViewSmith:
					view = m_viewSmith;
					break;
				default:
					view = m_viewPolar;
					break;
			}

			if (!interactionStarted)
			{
				BeginUserInteraction();
				interactionStarted = true;
			}

			// When oaphd is set, the stored point oapgk/oapgl is passed to eaclx once before the
			// delta is applied.
			if (oaphd)
			{
				view.eaclx(oapgk, oapgl);
				oaphd = false;
			}

			view.eacly(deltaX, deltaY);
		}

		private void ZoomXYWithMultiTouch(ref bool zoomed, double zoomFactor, ref bool zoomStarted)
		{
			if (!zoomStarted)
			{
				// Before a zoom has started, zoom is applied only when, on both axes, the two
				// touches moved with different signs from their previous positions (oapgz holds
				// the earlier oapgy values). A zero movement counts as its own sign.
				int signX0 = Math.Sign(oapgy[0].X - oapgz[0].X);
				int signX1 = Math.Sign(oapgy[1].X - oapgz[1].X);
				int signY0 = Math.Sign(oapgy[0].Y - oapgz[0].Y);
				int signY1 = Math.Sign(oapgy[1].Y - oapgz[1].Y);
				if (signX0 != signX1 && signY0 != signY1)
				{
					m_viewXY.rovoh(oapgy[0], oapgy[1], zoomFactor);
					zoomed = m_viewXY.nvjlt;
				}
			}
			else
			{
				m_viewXY.rovoh(oapgy[0], oapgy[1], zoomFactor);
				zoomed = m_viewXY.nvjlt;
			}

			// The current touch points become the reference for the next call's sign test.
			oapgz[0] = oapgy[0];
			oapgz[1] = oapgy[1];
			// zoomStarted is never set here, only cleared when nvjlf or nvjle is not null.
			zoomStarted = zoomStarted & (m_viewXY.nvjlf == null && m_viewXY.nvjle == null);
			m_viewXY.rovmz();
		}

		/// <summary>
		/// Returns false only when the active XY, 3D or pie view or its zoom-pan options is null.
		/// Polar and Smith enable both gestures. Other chart types return true with the flags left
		/// as passed in.
		/// </summary>
		private bool GetMultiTouchOptions(ref bool zoomEnabled, ref bool panEnabled)
		{
			switch (m_chartType)
			{
				case ElvaRo.WinForms.Charting.ActiveView.ViewXY:
					if (m_viewXY == null || m_viewXY.m_zoomPanOptions == null)
					{
						return false;
					}
					ElvaRo.WinForms.Charting.Views.ViewXY.ZoomPanOptions options = m_viewXY.ZoomPanOptions;
					zoomEnabled = options.m_bMultiTouchZoomEnabled;
					panEnabled = options.m_bMultiTouchPanEnabled;
					break;
				case ElvaRo.WinForms.Charting.ActiveView.View3D:
					if (m_view3D == null || m_view3D.m_zoomPanOptions == null)
					{
						return false;
					}
					zoomEnabled = m_view3D.m_zoomPanOptions.m_bMultiTouchZoomEnabled;
					panEnabled = m_view3D.m_zoomPanOptions.m_bMultiTouchPanEnabled;
					break;
				case ElvaRo.WinForms.Charting.ActiveView.ViewPie3D:
					if (m_viewPie3D == null || m_viewPie3D.m_zoomPanOptions == null)
					{
						return false;
					}
					zoomEnabled = m_viewPie3D.m_zoomPanOptions.m_bMultiTouchZoomEnabled;
					panEnabled = m_viewPie3D.m_zoomPanOptions.m_bMultiTouchPanEnabled;
					break;
				case ElvaRo.WinForms.Charting.ActiveView.ViewPolar:
				case ElvaRo.WinForms.Charting.ActiveView.ViewSmith:
					zoomEnabled = true;
					panEnabled = true;
					break;
			}
			return true;
		}

		public ulong FrameCount
		{
			get
			{
				// Without a renderer the frame count is 0.
				if(m_rd == null)
				{
					return 0;
				}

				return m_rd.FrameCount;
			}
		}

		public bool IsUsingHardwareRendering()
		{
			return m_rd != null && m_rd.IsHardwareAccelerated;
		}

		/// <summary>
		/// Returns false when no rendering options exist.
		/// </summary>
		public bool InitializeRenderingDevice(bool force = false)
		{
            if (m_renderOptions == null)
            {
                return false;
            }

			ElvaRo.RenderingEngine.IRenderingEngine oldRenderer = m_rd;
			// The renderer is rebuilt when forced or when the requested device type differs from
			// oapfr. The result is true only if a renderer exists afterward and it is a different
			// instance than before.
			if(force || !m_renderOptions.m_deviceType.Equals(oapfr))
			{
				SetupRenderer();
			}

			return m_rd != null && oldRenderer != m_rd;
		}

		internal void SetHeadLessMode(bool headless)
		{
			// Repeating the current value does nothing; otherwise the value is stored and passed
			// to the renderer if one exists.
			if (oapfc == headless)
			{
				return;
			}

			oapfc = headless;
			if (m_rd != null)
			{
				m_rd.HeadlessMode = headless;
			}
		}

		private void SendOutputStream()
		{
			int width = 0;
			int height = 0;
			PixelFormat outFormat = PixelFormat.None;
			
			// Bytes are written only when the output stream is allowed, a renderer exists, and the
			// stream is set and writable.
			if (CanWriteOutputStream() && m_rd != null && m_streamOutput != null && m_streamOutput.CanWrite)
			{
				byte[] outImage = m_rd.GetOutputBytes(out width, out height, out outFormat);
				m_streamOutput.Write(outImage, 0, outImage.Length);
			}

			// Size and format are recorded in every case, so a skipped write leaves them at 0x0
			// and PixelFormat.None.
			m_lastOutputStreamSize = new SizeInt(width, height);
			m_lastOutputStreamFormat = outFormat;
		}

		internal static bool UseSharedInstancingType()
		{
		    return false;
		}

        /// <summary>
        /// Probes DX11 and then DX9, setting a flag for each engine that initialises; returns true
        /// if at least one did.
        /// </summary>
        public static bool IsHardwareRenderingSupported(out DeviceTypeFlags isHardwareAvailableByAdapterInfo)
        {
            isHardwareAvailableByAdapterInfo = DeviceTypeFlags.None;
            if (RenderingEngineDX11.Initialize(false))
            {
                isHardwareAvailableByAdapterInfo |= DeviceTypeFlags.DX11;
            }

            if (RenderingEngineDX9Native.Initialize(false))
            {
                isHardwareAvailableByAdapterInfo |= DeviceTypeFlags.DX9;
            }

            return isHardwareAvailableByAdapterInfo != DeviceTypeFlags.None;
        }

        public static bool IsHardwareRenderingSupported()
        {
            return IsHardwareRenderingSupported(out _);
        }

		private void SetApplicationOutputStream(Stream output)
		{
			// Setting the same stream again does nothing; a different stream, or null, triggers an
			// immediate SendOutputStream.
			if (m_streamOutput != output)
			{
				m_streamOutput = output;
				SendOutputStream();
			}
		}

		internal static void ComputeHalfLoop(int value = 1, bool check = true)
		{
		}

		public System.Collections.Generic.List<EngineInitResult> GetLastEngineInitResults()
		{
			// Returns a new list, so changes by the caller do not reach oapgo.
			return new System.Collections.Generic.List<EngineInitResult>(oapgo);
		}

		public static string EngineInitResultsToString(List<EngineInitResult> results)
		{
			StringBuilder stringBuilder = new StringBuilder();
			foreach(EngineInitResult result in results)
			{
				// Results are concatenated with no separator between them.
				stringBuilder.Append(result.ToString());
			}
			return stringBuilder.ToString();
		}

        private MapperInit GetMapperInit()
        {
            // MapperInit cannot be built without rendering options, so an ArgumentException is
            // thrown instead.
            if (m_renderOptions == null)
            {
                throw new ArgumentException("No rendering options defined.");
            }

            MapperInit mi = new MapperInit(m_renderOptions);

            // Server flag, headless flag oapfp, DPI factors from DpiHelper and the handle from
            // GetImaginarySharedHandle are added on top of the options.
            mi.m_onServer = oapey;
            mi.m_headLessMode = oapfp;
            mi.m_dpi = new ElvaRo.RenderingDefinitions.SizeFloat(DpiHelper.DpiXFactor, DpiHelper.DpiYFactor);
            mi.reservedSoftwareSharedMemioId = GetImaginarySharedHandle();
            return mi;
        }
	}
}
