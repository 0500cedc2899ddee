// The chart's IChartNodeInt members: joined from 011_ElvaRoWinFormsCharting/src/LanneRen.5.cs, the
// 011 twin of LightningChart.3.cs, whose 008 copy ends before them; the interface members carry
// 008's names (ExecPropertyChanged, ChangeParentChartNode).
using System;
using System.Windows.Forms;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting.Views.ViewXY;

namespace ElvaRo.WinForms.Charting
{
	public sealed partial class LightningChart
	{
		/// <summary> The chart's own pieces call the change relay by its member name. </summary>
		internal void ExecPropertyChanged(object sender, object changedItem, uint transactionCode, string details)
		{
			((IChartNodeInt)this).ExecPropertyChanged(sender, changedItem, transactionCode, details);
		}

		// The body follows 016 LightningChart.ChartNodeInt.cs ChildPropertyChanged (016's own adaptation of the same 011 handler): the title
		// reset is ibigv (016 ResetTitlePosition), the draw-data free FreeAllDrawData, the repaint the control's Invalidate (016
		// RequestRenderingWpf) or, while exporting (lmtfo, set by Export as 016's m_bExporting), the draw OnPaint runs, CheckNonActivatedHandling
		// (016 DrawChart/DoDrawChart; first commit ibiha). The 011 handler's other steps (effect-timer gate, scroll bar and auto-label refreshes, queued-effect check) name
		// members no 008/011 piece declares and are not taken, as in 016; so is 016's automatic-margin flag, which has no twin found here.
		void IChartNodeInt.ExecPropertyChanged(object sender, object changedItem, uint transactionCode, string details)
		{
			if (m_bDisposing || m_bDisposed)
				return;
			if (sender is ElvaRo.WinForms.Charting.Titles.ChartTitle)
			{
				ibigv();
			}
			else if (changedItem != null && changedItem == (object)m_fillBackground)
			{
				m_iColorRenderDeviceClear = m_fillBackground.m_color.ToArgb();
				((Control)this).BackColor = ChartExtensions.ToDrawingColor(m_fillBackground.m_color);
				HighqualityFontConflictCheck();
			}
			else if (changedItem is ElvaRo.WinForms.Charting.Axes.AxisX)
			{
				// For the X axis, only notices with bit 2 set reset the title position.
				if ((transactionCode & 2u) == 2u)
				{
					ibigv();
				}
			}

			// Bit 1024 releases the frame draw data.
			if ((transactionCode & 1024u) == 1024u)
			{
				FreeAllDrawData(false);
			}

			// Bit 32768 suppresses the repaint for this notice.
			if ((transactionCode & 32768u) != 32768u)
			{
				if (lmtfo)
					CheckNonActivatedHandling();
				else
					Invalidate();
			}
		}

		bool IChartNodeInt.ChangeParentChartNode(IChartNodeInt node)
		{
			return false;
		}

		LightningChart IChartNodeInt.Chart => this;

		/// <summary>
		/// The chart is the root node, so it returns itself as both its own chart and its own
		/// parent.
		/// </summary>
		IChartNodeInt IChartNodeInt.Parent => this;
	}
}
