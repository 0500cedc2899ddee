// The Y-axis label passes' state types: LanneRen.YAxesDrawing amxwz uses dcner/dcnes/dcnet and LanneRen.YAxesDrawingGdi amycj the same three
// shapes as dcnej/dcnek/dcnel: a draw flag (amyjr), the label state (text amyjs, time format amyjt, colour amyka, label
// X amykg, label list amykh) and the per-axis builder (label location amyjx, font amyjz, measured rectangle amykb,
// label gap amyki, axis amykj) with its two overlap tests and its end-label step, which the passes hand the other two
// by ref. The pixel comes from ValueToCoordNonDPI, the text from DoFormatLabelValue, else GetAxisEndPointLabelFormat +
// FormatAxisValue, and the label is made as the passes make their major tick labels.
using System;
using System.Collections.Generic;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Axes;

namespace ElvaRo.WPF.ChartingMVVM
{
    public sealed partial class LightningChart
    {
        internal struct dcner
        {
            internal bool amyjr;
        }

        internal struct dcnes
        {
            internal string amyjs;
            internal string amyjt;
            internal ColorRD amyka;
            internal int amykg;
            internal List<BatchTextDrawItem> amykh;
        }

        internal struct dcnet
        {
            internal ElvaRo.RenderingDefinitions.PointFloat amyjx;
            internal SharedFont amyjz;
            internal RectangleRD amykb;
            internal int amyki;
            internal AxisY amykj;

            internal bool amyku(double position, double otherPosition)
            {
                return Math.Abs(position - otherPosition) < amyki;
            }

            internal bool amykv(double position, double otherPosition)
            {
                return Math.Abs(position - otherPosition) < amyki;
            }

            internal void amykw(double value, BatchTextDrawItem endLabel, int endLabelIndex, Func<double, double, bool> overlaps, ref dcner layout, ref dcnes state)
            {
                YAxisEndLabel(ref amyjx, amyjz, ref amykb, amykj, value, endLabel, endLabelIndex, overlaps, layout.amyjr, ref state.amyjs, state.amyjt, state.amyka, state.amykg, state.amykh);
            }
        }

        internal struct dcnej
        {
            internal bool amyjr;
        }

        internal struct dcnek
        {
            internal string amyjs;
            internal string amyjt;
            internal ColorRD amyka;
            internal int amykg;
            internal List<BatchTextDrawItem> amykh;
        }

        internal struct dcnel
        {
            internal ElvaRo.RenderingDefinitions.PointFloat amyjx;
            internal SharedFont amyjz;
            internal RectangleRD amykb;
            internal int amyki;
            internal AxisY amykj;

            internal bool amykk(double position, double otherPosition)
            {
                return Math.Abs(position - otherPosition) < amyki;
            }

            internal bool amykl(double position, double otherPosition)
            {
                return Math.Abs(position - otherPosition) < amyki;
            }

            internal void amykm(double value, BatchTextDrawItem endLabel, int endLabelIndex, Func<double, double, bool> overlaps, ref dcnej layout, ref dcnek state)
            {
                YAxisEndLabel(ref amyjx, amyjz, ref amykb, amykj, value, endLabel, endLabelIndex, overlaps, layout.amyjr, ref state.amyjs, state.amyjt, state.amyka, state.amykg, state.amykh);
            }
        }

        // The end-label step both builders share.
        private static void YAxisEndLabel(ref ElvaRo.RenderingDefinitions.PointFloat labelLocation, SharedFont font, ref RectangleRD labelRect, AxisY axis, double value, BatchTextDrawItem endLabel, int endLabelIndex, Func<double, double, bool> overlaps, bool draw, ref string text, string timeFormat, ColorRD color, int labelX, List<BatchTextDrawItem> labels)
        {
            int tickPixel = MathRoutines.RoundToInt(axis.ValueToCoordNonDPI(value));
            if (draw && axis.m_bLabelsVisible)
            {
                text = axis.DoFormatLabelValue(value);
                if (string.IsNullOrEmpty(text))
                {
                    text = axis.FormatAxisValue(value, timeFormat, axis.GetAxisEndPointLabelFormat(value), true);
                }
                if (!string.IsNullOrEmpty(text))
                {
                    ElvaRo.RenderingDefinitions.Alignment alignment = ElvaRo.RenderingDefinitions.Alignment.Near;
                    if (axis.m_majorTickStyle != null)
                        alignment = (ElvaRo.RenderingDefinitions.Alignment)axis.m_majorTickStyle.m_enumAlignment;
                    labelLocation.X = labelX;
                    labelLocation.Y = tickPixel;
                    BatchTextDrawItem label = new BatchTextDrawItem(labelLocation, null, text, labelLocation, font, color, alignment, ElvaRo.RenderingDefinitions.Alignment.Center, axis.m_dLabelsAngle, ref labelRect);
                    if (endLabel == null)
                    {
                        labels.Add(label);
                    }
                    else if (overlaps(tickPixel, endLabel.m_pnLocation.Y))
                    {
                        if (axis.m_bPreferEndPointLabelsOverNearbyMajorTick)
                            labels[endLabelIndex] = label;
                    }
                    else
                    {
                        labels.Insert(0, label);
                    }
                }
            }
        }
    }
}
