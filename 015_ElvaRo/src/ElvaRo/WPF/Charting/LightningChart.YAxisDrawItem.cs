// YAxisDrawItem, the per-axis label state of the Y-axis pass DrawYAxesGDI (LightningChart.DrawYAxesGDI.cs), which
// declares it, fills its fields and calls DrawEndLabel for the axis minimum and maximum: the 4-argument end-label
// form with a 2-argument overlap delegate, a ref layout and a ref label list. The pixel comes from
// ValueToCoordNonDPI, the text from DoFormatLabelValue or the end-point format, and the label is made as
// DrawYAxesGDI makes its major tick labels.
using System;
using System.Collections.Generic;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.Axes;

namespace ElvaRo.WPF.Charting
{
    public sealed partial class LightningChart
    {
        private struct YAxisDrawItem
        {
            internal AxisY axisY;
            internal ColorRD colorLabels;
            internal SharedFont font;
            internal ElvaRo.RenderingDefinitions.PointFloat labelLocation;
            internal RectangleRD rectUnknownDim;
            internal int iHeightOfLastLabelInPixels;

            /// <summary>
            /// Adds a label at an axis end value (labelLocation.X is the axis' label X) and settles a clash
            /// with the nearest major tick label: on overlap the end label replaces it when the axis prefers
            /// end-point labels, else it is dropped; without overlap it goes to the front of the list.
            /// </summary>
            internal void DrawEndLabel(double endPointValue, BatchTextDrawItem nearestVisibleMajorTick, int iNearestVisibleMajorTickIndex, Func<double, double, bool> doValuesOverlap, ref YAxisDrawItem layout, ref List<BatchTextDrawItem> listBatchAxisLabels)
            {
                int tickPixel = MathRoutines.RoundToInt(this.axisY.ValueToCoordNonDPI(endPointValue));
                if (this.axisY.m_bLabelsVisible)
                {
                    string strValue = this.axisY.DoFormatLabelValue(endPointValue);
                    if (string.IsNullOrEmpty(strValue))
                    {
                        string formatString = this.axisY.GetAxisEndPointLabelFormat(endPointValue);
                        strValue = this.axisY.FormatAxisValue(endPointValue, this.axisY.m_strLabelsTimeFormat, formatString, true);
                    }
                    if (!string.IsNullOrEmpty(strValue))
                    {
                        ElvaRo.RenderingDefinitions.Alignment tickTextAlignment = ElvaRo.RenderingDefinitions.Alignment.Near;
                        if (this.axisY.m_majorTickStyle != null)
                            tickTextAlignment = (ElvaRo.RenderingDefinitions.Alignment)this.axisY.m_majorTickStyle.m_enumAlignment;

                        this.labelLocation.Y = tickPixel;
                        BatchTextDrawItem label = new BatchTextDrawItem(this.labelLocation, null, strValue, this.labelLocation, this.font, this.colorLabels, tickTextAlignment, ElvaRo.RenderingDefinitions.Alignment.Center, this.axisY.m_dLabelsAngle, ref this.rectUnknownDim);
                        if (nearestVisibleMajorTick == null)
                        {
                            listBatchAxisLabels.Add(label);
                        }
                        else if (doValuesOverlap(tickPixel, nearestVisibleMajorTick.m_pnLocation.Y))
                        {
                            if (this.axisY.m_bPreferEndPointLabelsOverNearbyMajorTick)
                                listBatchAxisLabels[iNearestVisibleMajorTickIndex] = label;
                        }
                        else
                        {
                            listBatchAxisLabels.Insert(0, label);
                        }
                    }
                }
            }
        }
    }
}
