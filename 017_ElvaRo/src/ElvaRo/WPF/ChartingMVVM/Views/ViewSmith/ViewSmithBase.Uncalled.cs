// Out of the build: first-commit members of ViewSmithBase.cs, kept verbatim. An override of a method that no part declares and that nothing calls (no caller in 014-018/021-023 under this or any matched name).
using System;
using System.ComponentModel;
using System.Windows.Resources;
using System.Windows.Threading;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Diagnostics;
using System.Xml.Linq;
using System.Runtime.Serialization.Json;
using Microsoft.Win32;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.SeriesRound;
using ElvaRo.WPF.ChartingMVVM.EventMarkers;
using ElvaRo.WPF.ChartingMVVM.Views;
using System.Reflection.Emit;
using ElvaRo.WPF.ChartingMVVM.SeriesSmith;
using ElvaRo.WPF.ChartingMVVM.Views.ViewRound;
using ElvaRo.WPF.ChartingMVVM.Views.ViewSmith;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewSmith
{
	public abstract partial class ViewSmithBase
	{
		internal override void MoveCoordinateSystem()
		{
			if (m_listEventMarkers != null)
			{
				int count = m_listEventMarkers.Count;
				// StoringToImage.Count is raised while the markers are recalculated and lowered
				// afterwards. Code that reads this counter can tell the recalculation is running.
				if (m_chart != null) m_chart.m_iBeginEndUpdateCount++;
				for (int i = 0; i < count; i++)
				{
					m_listEventMarkers[i].ValidRecalc(true);
				}
				if (m_chart != null) m_chart.m_iBeginEndUpdateCount--;
			}
			base.MoveCoordinateSystem();
		}
	}
}
