// LegendBoxXY: a member that nothing in any part calls, on a name declared nowhere, moved verbatim from LegendBoxXY.cs (kept out of the build; the README lists this file).
// GetDXInitChartCategorization reads LegendBoxCategorization.COMMonitorConvertChartCategorizationToDirectXInited(), declared in no part; 016 has no such method. (LegendBoxXY is not partial: this file is a record, not a build piece.)
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Serialization;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.WinForms.Charting.SeriesXY;
using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;

namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
	public class LegendBoxXY : LegendBoxBase
    {
		internal DX.ChartCategorization GetDXInitChartCategorization()
		{
			return this.m_enumCategorization.COMMonitorConvertChartCategorizationToDirectXInited();
		}

    }
}
