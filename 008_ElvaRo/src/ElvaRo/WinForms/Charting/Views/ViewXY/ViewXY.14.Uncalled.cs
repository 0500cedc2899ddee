// ViewXY.14: members that nothing in any part calls, on names declared nowhere, moved verbatim from ViewXY.14.cs
// (nothing calls them by their names or by the nih** names that 008's callers use for ViewXY's methods in declaration order; they read members declared nowhere). Kept out of the build; the README lists this file.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.EventMarkers;
using ElvaRo.WinForms.Charting.SeriesXY;
namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
public partial class ViewXY : View2D
{
        /// <summary>
        /// Inspect a change in scale breaks and exit as true if found.
        /// </summary>
        /// <returns></returns>
        internal bool AxisXlistItemAdded()
        {
            if (m_listXAxes != null)
            {
                for (int i = 0; i < m_listXAxes.Count; i++)
                {
                    // Only the first axis whose user scale break count changed is synced per call.
                    // Any other changed axes are picked up on later calls.
                    if (m_listXAxes[i].m_listScaleBreaksFromUser != null && (m_listXAxes[i].m_listScaleBreaksFromUser.Count != m_listXAxes[i].m_iScaleBreaksCount))
                    {
                        m_listXAxes[i].m_iScaleBreaksCount = m_listXAxes[i].m_listScaleBreaksFromUser.Count;
                        return true;
                    }
                }
            }

            return false;
        }
// --- moved members end ---
}
}
