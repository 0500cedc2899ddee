// First-commit HandleKey of ScrollBarBase.cs, moved here verbatim (kept out of the build): nothing calls it; its callers (the chart's OnKeyDown/OnKeyUp,
// first-commit name bwkkc) pass the core's CommonKey/ModKeys/KeyEventType, not VirtualKey/KeyCode/VirtualKeyModifiers. ScrollBarBase.cs now holds
// 016's KeyStateChanged, the same steps on the callers' types.
using System;
using System.Drawing;
using System.Windows.Forms;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.WinForms.Charting;
using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
{
	public partial class ScrollBarBase
    {

        internal void HandleKey(VirtualKey vk, KeyCode k, VirtualKeyModifiers mod)
        {
            if (!m_bKeyControlEnabled || !m_bVisible || !m_bEnabled) return;
            // Keys act only after the bar has been clicked, which turns on the focus border.
            // Clicking elsewhere turns it off again.
            if (!m_bDrawKeyControlBorder) return;

            bool bTriggered = false;
            if (mod == VirtualKeyModifiers.None)
            {
                if (vk == VirtualKey.vkPageUp)
                {
                    double dScrollValue = m_dValue - m_dLargeChange;
                    if (dScrollValue < m_dMinimum) dScrollValue = m_dMinimum;
                    if (dScrollValue > m_dMaximum) dScrollValue = m_dMaximum;
                    if (dScrollValue > m_dValue) dScrollValue = m_dMinimum;
                    if (ChartExtensions.IsValid(m_Chart, false) == true)
                    {
                        ScrollEventArgs e = new ScrollEventArgs();
                        e.NewValue = dScrollValue;
                        e.OldValue = m_dValue;
                        e.Type = ScrollBarScrollType.LargeDecrement;
                        RaiseScroll(e);
                        if (m_dValue != e.OldValue) dScrollValue = m_dValue;
                    }
                    SetValue(dScrollValue);
                    bTriggered = true;
                }
                else if (vk == VirtualKey.vkPageDown)
                {
                    double dScrollValue = m_dValue + m_dLargeChange;
                    if (dScrollValue < m_dMinimum) dScrollValue = m_dMinimum;
                    if (dScrollValue > m_dMaximum) dScrollValue = m_dMaximum;
                    if (dScrollValue < m_dValue) dScrollValue = m_dMaximum;
                    if (dScrollValue > m_dMaximum - m_dLargeChange + 1) dScrollValue = m_dMaximum - m_dLargeChange + 1;
                    // Check if event is cancelled
                    if (ChartExtensions.IsValid(m_Chart, false) == true)
                    {
                        ScrollEventArgs e = new ScrollEventArgs();
                        e.NewValue = dScrollValue;
                        e.OldValue = m_dValue;
                        e.Type = ScrollBarScrollType.LargeIncrement;
                        RaiseScroll(e);
                        if (m_dValue != e.OldValue) dScrollValue = m_dValue;
                    }
                    SetValue(dScrollValue);
                    bTriggered = true;
                }
                else if (vk == VirtualKey.vkUp || vk == VirtualKey.vkLeft)
                {
                    double dScrollValue = m_dValue - m_dSmallChange;
                    if (dScrollValue < m_dMinimum) dScrollValue = m_dMinimum;
                    if (dScrollValue > m_dMaximum) dScrollValue = m_dMaximum;
                    if (dScrollValue > m_dValue) dScrollValue = m_dMinimum;
                    // Stepping backward is also capped to the last full page, so a value that lies
                    // above that cap moves down to it.
                    if (dScrollValue > m_dMaximum - m_dLargeChange + 1) dScrollValue = m_dMaximum - m_dLargeChange + 1;
                    // Check if event is cancelled
                    if (ChartExtensions.IsValid(m_Chart, false) == true)
                    {
                        ScrollEventArgs e = new ScrollEventArgs();
                        e.NewValue = dScrollValue;
                        e.OldValue = m_dValue;
                        e.Type = ScrollBarScrollType.SmallDecrement;
                        RaiseScroll(e);
                        if (m_dValue != e.OldValue) dScrollValue = m_dValue;
                    }
                    SetValue(dScrollValue);
                    bTriggered = true;
                }
                else if (vk == VirtualKey.vkDown || vk == VirtualKey.vkRight)
                {
                    double dScrollValue = m_dValue + m_dSmallChange;
                    if (dScrollValue < m_dMinimum) dScrollValue = m_dMinimum;
                    if (dScrollValue > m_dMaximum) dScrollValue = m_dMaximum;
                    if (dScrollValue < m_dValue) dScrollValue = m_dMaximum;
                    if (dScrollValue > m_dMaximum - m_dLargeChange + 1) dScrollValue = m_dMaximum - m_dLargeChange + 1;
                    // Check if event is cancelled
                    if (ChartExtensions.IsValid(m_Chart, false) == true)
                    {
                        ScrollEventArgs e = new ScrollEventArgs();
                        e.NewValue = dScrollValue;
                        e.OldValue = m_dValue;
                        e.Type = ScrollBarScrollType.SmallIncrement;
                        RaiseScroll(e);
                        if (m_dValue != e.OldValue) dScrollValue = m_dValue;
                    }
                    SetValue(dScrollValue);
                    bTriggered = true;
                }
            }
            if (bTriggered) ExecPropertyChanged(this, this, 512u, "");
        }
    }
}
