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

		void IChartNodeInt.ExecPropertyChanged(object sender, object changedItem, uint transactionCode, string details)
		{
			// With no effect intensity the change always repaints. Otherwise it repaints only when
			// the effect timer check passes.
			bool shouldDoRepaint = m_effectControllerIntensity == 0 || (m_effectControllerIntensity != 0 && ChartTools.cyjfo(m_effectControllerTimer));
			// The branches for the sender or changed item run first. The generic bit handling
			// below then runs for every notice.
			if (sender is ElvaRo.WinForms.Charting.Titles.ChartTitle)
			{
				qbtrr();
				if (m_chartType == ChartType.XY)
				{
					qbttw();
				}
			}
			else if (changedItem == (object)m_fillBackground)
			{
				m_iColorRenderDeviceClear = m_fillBackground.m_color.vhurj();
				((Control)this).BackColor = ChartExtensions.ToDrawingColor(m_fillBackground.m_color);
				HighqualityFontConflictCheck();
			}
			else if (changedItem is ElvaRo.WinForms.Charting.Axes.AxisX)
			{
				// For the X axis, only notices with bit 2 set trigger qbtrr.
				if ((transactionCode & 2u) == 2u)
				{
					qbtrr();
				}
			}
			else if (sender is HorizontalScrollBar)
			{
				// Bit 512 is handled for a scroll bar sender here and again below by qbtws.
				if ((transactionCode & 512u) == 512u)
				{
					((HorizontalScrollBar)sender).enlvp();
				}
			}
			else if (sender is VerticalScrollBar && (transactionCode & 512u) == 512u)
			{
				((VerticalScrollBar)sender).enlvp();
			}

			if ((transactionCode & 1u) == 1u)
			{
				qbttx();
			}

			// Bit 1024 releases the frame draw data but keeps the bitmaps and Dynamic data.
			if ((transactionCode & 1024u) == 1024u)
			{
				ReleaseDrawData(false);
			}

			if ((transactionCode & 512u) == 512u)
			{
				qbtws();
			}

			if (changedItem is ElvaRo.WinForms.Charting.Views.ViewXY.AutoLabelLocator)
			{
				m_viewXY.m_autoLabelLocator.ontfy();
			}

			// Bit 32768 suppresses the repaint for this notice. Without it, a repaint follows when
			// allowed by the effect check or while queued effects are being checked.
			if ((transactionCode & 32768u) != 32768u && (shouldDoRepaint || m_checkingQueuedEffectsBeforeRepaint))
			{
				RequestRepaint(sender);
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
