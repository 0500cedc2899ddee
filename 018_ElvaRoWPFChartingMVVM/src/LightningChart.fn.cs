// The X-axis label pass's end-point label step (fnDrawAxisX's ApplyMinMaxTickValues runs it): the nested class
// LightningChart.fn, with its state and the methods AddEndPointLabel and EstimateLabelWidth.
using System;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Axes;

namespace ElvaRo.WPF.ChartingMVVM
{
    public sealed partial class LightningChart
    {
        private sealed class fn
        {
            internal AxisX axisX;
            internal double xAxisMin;
            internal double xAxisMax;
            internal double dXFactor;
            internal int iGraphWidth;
            internal float fLeftEdge;
            internal float fRightEdge;
            internal float fX;
            internal int iX;
            internal bool drawTicksAndAxis;
            internal string strValue;
            internal string strTimeFormat;
            internal int iTextW;
            internal int iLenOfLastLabelInChars;
            internal int iLenOfLastLabelInPixels;
            internal float fLabelBaseY;
            internal ElvaRo.RenderingDefinitions.PointFloat labelLocation;
            internal SharedFont font;
            internal ColorRD colorLabels;
            internal RectangleRD rectUnknownDim;

            /// <summary>
            /// Places a label at an axis end value on the X axis and settles clashes with the
            /// closest visible major tick label. It reads and overwrites shared fields (fX, iX,
            /// strValue, iTextW, labelLocation), so it must not interleave with other label
            /// placement on this instance.
            /// </summary>
            internal void AddEndPointLabel(double endPointValue, ElvaRo.RenderingDefinitions.BatchTextDrawItem nearestVisibleMajorTick, int iNearestVisibleMajorTickIndex, Func<double, double, double, double, bool> doValuesOverlap, ref System.Collections.Generic.List<ElvaRo.RenderingDefinitions.BatchTextDrawItem> listBatchAxisLabels)
            {
                // fX keeps the unrounded pixel position. iX, the nearest whole pixel, is where the
                // label is placed and what the edge and overlap tests use.
                this.fX = (float)this.axisX.muddv(this.xAxisMin, this.axisX.LogClamp(this.xAxisMin), this.axisX.LogClamp(this.xAxisMax), endPointValue, this.dXFactor, this.iGraphWidth, this.fLeftEdge, this.fRightEdge);
                this.iX = MathRoutines.RoundToInt(this.fX);
                // When ticks/axis are hidden or labels are off, the list is left exactly as it
                // was.
                if (this.drawTicksAndAxis && this.axisX.m_bLabelsVisible)
                {
                    this.strValue = this.axisX.DoFormatLabelValue(endPointValue);
                    // A custom formatter result takes precedence. A null or empty result falls
                    // back to the axis end-point format.
                    if (string.IsNullOrEmpty(this.strValue))
                    {
                        string formatString = this.axisX.GetAxisEndPointLabelFormat(endPointValue);
                        this.strValue = this.axisX.FormatAxisValue(endPointValue, this.strTimeFormat, formatString, true);
                    }
                    // If both formatting attempts give null or empty, the end point gets no label.
                    if (!string.IsNullOrEmpty(this.strValue))
                    {
                        // Width is estimated, not measured: the pixels-per-character ratio of the
                        // last measured label is scaled to this text's length. Example: a 6-char
                        // label over 48 px gives 8 px per char, so a 4-char value gets 32 px. With
                        // no measured label (0 chars) the width stays 0 and the label is skipped
                        // below.
                        if (0 < this.iLenOfLastLabelInChars)
                        {
                            this.iTextW = (int)((float)this.strValue.Length * (float)this.iLenOfLastLabelInPixels / (float)this.iLenOfLastLabelInChars);
                        }
                        else
                        {
                            this.iTextW = 0;
                        }
                        // The 1 px slack on each side keeps labels whose rounded position lands
                        // just past a plot edge, e.g. iX = fRightEdge + 1.
                        if (0 < this.iTextW && this.fLeftEdge <= ((float)this.iX + 1f) && ((float)this.iX - 1f) <= this.fRightEdge)
                        {
                            this.labelLocation.X = (float)this.iX;
                            this.labelLocation.Y = MathRoutines.RoundToInt(this.fLabelBaseY);
                            ElvaRo.RenderingDefinitions.BatchTextDrawItem batchTextDrawItem = new ElvaRo.RenderingDefinitions.BatchTextDrawItem(this.axisX.m_majorTickStyle, this.axisX.m_title, this.strValue, this.labelLocation, this.font, this.colorLabels, ElvaRo.RenderingDefinitions.Alignment.Center, (ElvaRo.RenderingDefinitions.Alignment)this.axisX.m_enumLabelsPos, this.axisX.m_dLabelsAngle, ref this.rectUnknownDim);
                            // With no neighbouring tick label there is nothing to collide with, so
                            // the end label is appended.
                            if (nearestVisibleMajorTick == null)
                            {
                                listBatchAxisLabels.Add(batchTextDrawItem);
                            }
                            else
                            {
                                // The neighbour's width uses the same estimate, so both sides of
                                // the overlap test share one pixels-per-character scale.
                                int num = EstimateLabelWidth(nearestVisibleMajorTick.m_strText);
                                // The overlap test takes each label's X position and estimated
                                // width. The end label is centred on iX.
                                if (doValuesOverlap((double)this.iX, (double)this.iTextW, (double)nearestVisibleMajorTick.m_pnLocation.X, (double)num))
                                {
                                    // On overlap only one label survives. When end labels are
                                    // preferred, the end label replaces the tick label at its
                                    // index; otherwise the end label is dropped.
                                    if (this.axisX.m_bPreferEndPointLabelsOverNearbyMajorTick)
                                    {
                                        listBatchAxisLabels[iNearestVisibleMajorTickIndex] = batchTextDrawItem;
                                    }
                                }
                                else
                                {
                                    // Inserting at the front shifts every existing entry by one.
                                    // iNearestVisibleMajorTickIndex, and any other index taken
                                    // before this call, then points one slot too low.
                                    listBatchAxisLabels.Insert(0, batchTextDrawItem);
                                }
                            }
                        }
                    }
                }
            }
            /// <summary>
            /// Uses the same ratio as AddEndPointLabel. Precondition: iLenOfLastLabelInChars is
            /// above 0.
            /// </summary>
            internal int EstimateLabelWidth(string label)
            {
                return (int)((float)label.Length * (float)this.iLenOfLastLabelInPixels / (float)this.iLenOfLastLabelInChars);
            }
        }
    }
}
