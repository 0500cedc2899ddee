// AddMinorTickText, a 14-parameter label helper that the X-axis passes LightningChart.XAxis/XAxisGdi and the Y-axis pass
// LightningChart.YAxesGdi call: on a sparse logarithmic axis it labels the middle minor tick (labelPositions.Length / divisor)
// with the axis end-point format (GetAxisEndPointLabelFormat), unless the label would overlap one already batched.
using System.Collections.Generic;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.Titles;

namespace ElvaRo.WPF.BindableCharting
{
    public sealed partial class LightningChart
    {
        private void AddMinorTickText(string valueFormat, ElvaRo.RenderingDefinitions.PointFloat labelPosition, SharedFont font, ColorRD color, RectangleRD bounds, int divisor, ElvaRo.RenderingDefinitions.PointFloat[] tickPositions, ElvaRo.RenderingDefinitions.PointFloat[] labelPositions, double[] labelValues, List<BatchTextDrawItem> labels, AxisBase axis, AxisTitle axisTitle, ElvaRo.RenderingDefinitions.Alignment firstLayout, ElvaRo.RenderingDefinitions.Alignment secondLayout)
        {
            // Nothing is added once three labels exist, when end-point labels are turned off on
            // the axis, or when either array is null or empty.
            if (labels != null && labels.Count < 3 && axis.m_bEndPointLabelsVisible && labelPositions != null && labelPositions.Length != 0 && labelValues != null && labelValues.Length != 0)
            {
                // Divisor must be nonzero. With 10 positions and divisor 2, the label takes the x
                // of position 5.
                int positionIndex = labelPositions.Length / divisor;
                int valueIndex = labelValues.Length / divisor;
                float x = labelPositions[positionIndex].X;
                // On a Y axis the x comes from labelPosition, not from the position arrays.
                if (axis is AxisY)
                {
                    x = labelPosition.X;
                }
                double value = labelValues[valueIndex];
                string valueText = axis.GetAxisEndPointLabelFormat(value);
                string labelText = axis.FormatAxisValue(value, valueFormat, valueText, true);
                BatchTextDrawItem label = new BatchTextDrawItem(axis.m_majorTickStyle, axisTitle, labelText, labelPosition, font, color, firstLayout, secondLayout, axis.m_dLabelsAngle, ref bounds);
                RectangleRD labelRect = label.m_rectFTextMeasured;
                // A label without a size of its own is measured from its text and font instead.
                if (labelRect.IsEmpty)
                {
                    labelRect = m_rd.MeasureString(labelText, font);
                }
                label.m_pnLocation.X = x;
                // The box is centred on x. For example, x = 100 and width = 40 give X = 80.
                labelRect.X = label.m_pnLocation.X - labelRect.Width / 2f;
                labelRect.Y = label.m_pnLocation.Y;
                bool overlaps = false;
                foreach (BatchTextDrawItem existing in labels)
                {
                    RectangleRD existingRect = existing.m_rectFTextMeasured;
                    if (existingRect.IsEmpty)
                    {
                        existingRect = m_rd.MeasureString(existing.m_strText, font);
                    }
                    // Existing labels are placed the same way, so both boxes are compared on one
                    // basis.
                    existingRect.X = existing.m_pnLocation.X - existingRect.Width / 2f;
                    existingRect.Y = existing.m_pnLocation.Y;
                    if (labelRect.IntersectsWith(existingRect))
                    {
                        overlaps = true;
                        break;
                    }
                }
                if (!overlaps)
                {
                    // A colliding label is dropped. A new label goes ahead of the existing ones.
                    labels.Insert(0, label);
                }
            }
        }
    }
}
