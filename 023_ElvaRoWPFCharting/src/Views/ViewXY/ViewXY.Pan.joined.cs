// Joined from 016_ElvaRo/src/WPF/BindableCharting/Views/ViewXY/ViewXY.3.cs (UpdatePanStartAxisMinMax): declared in no 015/023
// file; ViewXY.5 Pan calls it (016 ViewXY.6 Pan, same order). Namespace ElvaRo.WPF.BindableCharting -> ElvaRo.WPF.Charting.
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
	}
}
