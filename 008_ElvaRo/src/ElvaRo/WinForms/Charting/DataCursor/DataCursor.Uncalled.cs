// DataCursor: members that nothing in any part calls, on names declared nowhere, moved verbatim from DataCursor.cs
// (nothing in any part calls them by these names or by a scrambled name in their declaration-order slot; they read names declared nowhere). Kept out of the build; the README lists this file.
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using IRenderingCompatibleImage = ElvaRo.RenderingEngine.DrawData;
using IRenderingCompatibleFont = ElvaRo.RenderingDefinitions.SharedFont;
using PointColoringTarget = ElvaRo.WPF.BindableCharting.PointColoringTarget;
namespace ElvaRo.WinForms.Charting.DataCursor
{
public partial class DataCursor : ChartNode
{
		internal void ClearTextResults(){
			// The text result list is created lazily, so callers can always clear and fill it.
			if (this.m_results.m_textResults == null) {
				this.m_results.m_textResults = new List<Tuple<ChartNode, string>>();
			}
			this.m_results.m_textResults.Clear();
		}
// --- moved members end ---
}
}
