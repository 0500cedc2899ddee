// UpdatePanStartAxisMinMax and StartPanning: ViewXY.WheelAndPan Pan calls the first, ViewXY.WheelAndPan PanStart the second.
// StartPanning's chart fields: touch-down = m_fTouchPanStartX/Y, pointer-down = rjpec.
using System.Collections.Generic;
using ElvaRo.WPF.Charting.Axes;

namespace ElvaRo.WPF.Charting.Views.ViewXY
{
	public partial class ViewXY
	{
		/// <summary>
		/// Updates axis min ja max values with current values.
		/// </summary>
		internal void UpdatePanStartAxisMinMax() {
			// Update pan start min & max.
			foreach (var axCur in m_listXAxes ?? new List<AxisX>()) {
				// The current range of each axis becomes the new pan reference. Later pan offsets
				// are then measured from here and not from the original press.
				axCur.m_dPanStartMin = axCur.m_dMinimum;
				axCur.m_dPanStartMax = axCur.m_dMaximum;
			}
			foreach (var axCur in m_listYAxes ?? new List<AxisY>()) {
				axCur.m_dPanStartMin = axCur.m_dMinimum;
				axCur.m_dPanStartMax = axCur.m_dMaximum;
			}
		}

		/// <summary>
		/// Records the pan start point: on the chart (touch-down or pointer-down pair) and on every axis.
		/// </summary>
		internal void StartPanning(int startX, int startY, bool touch = false) {
			// A touch start is stored in the touch-down fields. A pointer start goes to the device
			// down coordinate, and the other pair of fields is left unchanged.
			if (m_Chart != null) {
				if (touch) {
					m_Chart.m_fTouchPanStartX = startX;
					m_Chart.m_fTouchPanStartY = startY;
				}
				else {
					m_Chart.rjpec = new ElvaRo.RenderingDefinitions.Double2(startX, startY);
				}
			}
			// Every X axis and then every Y axis receives the same start point. A null axis list is treated as empty.
			foreach (var axCur in m_listXAxes ?? new List<AxisX>()) {
				axCur.StartPanning(this, startX, startY);
			}
			foreach (var axCur in m_listYAxes ?? new List<AxisY>()) {
				axCur.StartPanning(this, startX, startY);
			}
		}
	}
}
