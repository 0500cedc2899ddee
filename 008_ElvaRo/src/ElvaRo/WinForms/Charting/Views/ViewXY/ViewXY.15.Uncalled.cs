// ViewXY.15: members that nothing in any part calls, on names declared nowhere, moved verbatim from ViewXY.15.cs
// (nothing calls them by their names or by the nih** names that 008's callers use for ViewXY's methods in declaration order; they read members declared nowhere). Kept out of the build; the README lists this file.

namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
public partial class ViewXY : View2D
{
        /// <summary>
        /// Resets the y-axis and x-axis gaps and the current graph row and column counters.
        /// </summary>
        internal void RefreshYAxisGaps()
        {
            // initialize y-axis gap values
            if (null != m_listYAxes)
            {
                // Gaps are cleared to zero before a fresh layout pass. The graph row and column
                // counters are reset alongside them so the placement of axes starts again from the
                // first slot.
                for (int i = 0, iCount = m_listYAxes.Count; i < iCount; ++i)
                {
                    m_listYAxes[i].m_fGap = 0.0f;
                }
            }

            m_uCurrGraphColumn = 0;
            m_uCurrGraphRow = 0;

            if (null != m_listXAxes)
            {
                for (int i = 0, iCount = m_listXAxes.Count; i < iCount; ++i)
                {
                    m_listXAxes[i].m_fXAxisGap = 0.0f;
                }
            }

            m_uCurrGraphColumnReverse = 0;
            m_uCurrGraphRowReverse = 0;
        }
// --- moved members end ---
}
}
