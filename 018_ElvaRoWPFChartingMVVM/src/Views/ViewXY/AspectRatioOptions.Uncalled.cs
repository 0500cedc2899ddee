// Out of the build: first-commit members of AspectRatioOptions.cs, kept verbatim. Uncalled (no caller in 015-018 under this or any name found); written on members declared nowhere.
using System;
using System.Linq;
using System.Windows;
using System.ComponentModel;
using ElvaRo.WPF.ChartingMVVM;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;
using ElvaRo.WPF.ChartingMVVM.Axes;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
	public partial class AspectRatioOptions
	{
        internal void ViewManualARToCurrentARWH()
        {
            ViewXY ownview = null;
            if (m_owner != null)
                ownview = m_owner.m_owner as ViewXY;

            // The setter flag is cleared only when AspectRatio goes Off, so a user-set manual
            // ratio is never overwritten here until then.
            if (!m_bUpdatedAspectRatioByPropertySetter)
            {
                if (m_aspectRatio == ViewAspectRatio.Off)
                {
                    if(ownview != null)
                    {
                        if (ChartAccess.EnsureBase(m_baseaccess, false))
                        {
                            if (0 < m_baseaccess.m_iUserWidthPix && 0 < m_baseaccess.m_iUserHeightPix)
                            {
                                // This runs only while the mode is Off and ManualAspectRatioWH has
                                // not been set through its setter. It derives the manual ratio
                                // from the current pixel size and axis spans. For example, 800x400
                                // pixels gives arWH 2; an x span of 100 and a y span of 50 then
                                // give 2 * 100 / 50 = 4.
                                double arWH = (double)m_baseaccess.m_iUserWidthPix / m_baseaccess.m_iUserHeightPix;
                                int xcnt = (ownview.m_listXAxes != null) ? ownview.m_listXAxes.Count : 0;
                                int ycnt = (ownview.m_listYAxes != null) ? ownview.m_listYAxes.Count : 0;
                                // Empty axis lists and out-of-range or negative indexes leave the
                                // stored ratio unchanged. Coercion can store -1 when the axis list
                                // is empty.
                                if (xcnt < 1 || ycnt < 1 || xcnt <= m_iXAxisIndex || ycnt <= m_iYAxisIndex || m_iXAxisIndex < 0 || m_iYAxisIndex < 0)
                                    return;
                                AxisX axisx = ownview.m_listXAxes[m_iXAxisIndex];
                                AxisY axisy = ownview.m_listYAxes[m_iYAxisIndex];
                                double spanx = axisx.m_dMaximum - axisx.m_dMinimum;
                                double spany = axisy.m_dMaximum - axisy.m_dMinimum;
                                // A zero y span keeps the previous manual ratio rather than
                                // dividing by zero.
                                if (spany != 0)
                                    m_dManualAspectRatioWH = arWH * spanx / spany;
                            }
                        }
                    }
                }
            }
        }
	}
}
