/*
 * Adds one extra axis label at a tick chosen by dividing the tick arrays' lengths, and keeps it
 * only if its box clears every label already listed. The caller's label list is changed in place.
 */
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;

namespace ElvaRo.WinForms.Charting
{
	#region LanneRen
	
	/// <summary>
	/// Chart control.
	/// </summary>
	public sealed partial class LanneRen : System.Windows.Forms.UserControl, IChartNode, IChartNodeInt, System.IDisposable
	{
		#region Fields

		#region Internals

		/// <summary>
		/// Rendering engine, used here only to measure text when a label reports empty bounds.
		/// </summary>
		internal RenderingEngine.IRenderingEngine m_rd;
		#endregion

#region Other
		#region End point labels
		private void AddEndPointLabel(string valueFormat, ElvaRo.RenderingDefinitions.PointFloat labelPosition, LabelFont font, ElvaRo.RenderingDefinitions.ColorRD color, ElvaRo.RenderingDefinitions.RectangleRD clipRect, int divisor, ElvaRo.RenderingDefinitions.PointFloat[] screenPoints, ElvaRo.RenderingDefinitions.PointFloat[] tickPoints, double[] tickValues, System.Collections.Generic.List<AxisTickLabel> labels, ElvaRo.WinForms.Charting.Axes.AxisBase axis, ElvaRo.WinForms.Charting.Titles.AxisTitle axisTitle, LabelStyle labelStyle1, LabelStyle labelStyle2)
		{
			// Nothing is added once the list holds three or more labels, when end-point labels are
			// off, or when either tick array is null or empty.
			if (labels != null && labels.Count < 3 && axis.m_bEndPointLabelsVisible && tickPoints != null && tickPoints.Length != 0 && tickValues != null && tickValues.Length != 0)
			{
				// Each array is indexed by its own length, so with six tick points and divisor 2
				// the label goes at index 3.
				int pointIndex = tickPoints.Length / divisor;
				int valueIndex = tickValues.Length / divisor;
				float labelX = tickPoints[pointIndex].X;
				if (axis is AxisY)
				{
					// Y-axis labels keep the caller's X instead of the tick's X.
					labelX = labelPosition.X;
				}
				double value = tickValues[valueIndex];
				string defaultText = axis.GetDefaultValueText(value);
				string text = axis.FormatAxisValue(value, valueFormat, defaultText, true);
				var newLabel = new AxisTickLabel(axis.m_majorTickStyle, axisTitle, text, labelPosition, font, color, labelStyle1, labelStyle2, axis.m_dLabelsAngle, ref clipRect);
				ElvaRo.RenderingDefinitions.RectangleRD newBounds = newLabel.Bounds;
				if (newBounds.IsEmpty)
				{
					newBounds = this.m_rd.MeasureText(text, font);
				}
				newLabel.Position.X = labelX;
				// The box is centred on the label's X and top-aligned at its Y, the same way
				// existing labels are placed below, so the overlap test compares like with like.
				newBounds.X = newLabel.Position.X - newBounds.Width / 2f;
				newBounds.Y = newLabel.Position.Y;
				bool overlaps = false;
				foreach (AxisTickLabel existingLabel in labels)
				{
					ElvaRo.RenderingDefinitions.RectangleRD existingBounds = existingLabel.Bounds;
					if (existingBounds.IsEmpty)
					{
						existingBounds = this.m_rd.MeasureText(existingLabel.Text, font);
					}
					existingBounds.X = existingLabel.Position.X - existingBounds.Width / 2f;
					existingBounds.Y = existingLabel.Position.Y;
					if (newBounds.IntersectsWith(existingBounds))
					{
						overlaps = true;
						break;
					}
				}
				if (!overlaps)
				{
					// A label that clears all the others goes in at index 0, ahead of the existing
					// labels.
					labels.Insert(0, newLabel);
				}
			}
		}
		#endregion
		#endregion

		#endregion

	}
	#endregion
}
