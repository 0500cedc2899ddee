// ViewXY2: members that nothing in any part calls, on names declared nowhere, moved verbatim from ViewXY2.cs
// (nothing calls them by their names or by the nih** names that 008's callers use for ViewXY's methods in declaration order; they read members declared nowhere). Kept out of the build; the README lists this file.
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Maps;
using System.Linq;
namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
public partial class ViewXY : View2D
{
		internal void ZoomInrollIfNotCancelled(int mouseUpX, int mouseUpY, int mouseDownX, int mouseDownY, bool leftSideDrag, bool rightSideDrag, bool bottomDrag, bool topDrag)
		{
			lock (m_Chart.m_propertyModifierLockObject)
			{
				m_Chart.m_iPanningDepththisCount++;
			}

			// Holding Escape when the drag ends drops the zoom, but the depth counter is still
			// lowered.
			if (!System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.Escape))
			{
				ZoomInroll(mouseUpX, mouseUpY, mouseDownX, mouseDownY, leftSideDrag, rightSideDrag, bottomDrag, topDrag);
			}

			lock (m_Chart.m_propertyModifierLockObject)
			{
				m_Chart.m_iPanningDepththisCount--;
			}
		}
// --- moved members end ---
}
}
