// The chart's IChartNodeInt members (ExecPropertyChanged, ChangeParentChartNode).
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
		/// <summary> The chart's own code calls the change relay by its member name. </summary>
		internal void ExecPropertyChanged(object sender, object changedItem, uint transactionCode, string details)
		{
			((IChartNodeInt)this).ExecPropertyChanged(sender, changedItem, transactionCode, details);
		}

		// ChildPropertyChanged: the title reset is ibigv (ResetTitlePosition), the draw-data free FreeAllDrawData, the repaint the control's Invalidate or, while exporting
		// (lmtfo, set by Export), the draw OnPaint runs, CheckNonActivatedHandling (ibiha).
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
