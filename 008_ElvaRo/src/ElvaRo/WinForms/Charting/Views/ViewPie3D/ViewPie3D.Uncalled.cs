// Uncalled members of ViewPie3D.cs, moved here verbatim (kept out of the build): nothing in any part calls them, and
// GetLegendBoxItemGroups is written on LegendBoxItemGroupKind, declared nowhere. The README lists this file.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Views.View3D;
using ElvaRo.WinForms.Charting.Views.ViewPie3D;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Titles;

namespace ElvaRo.WinForms.Charting.Views.ViewPie3D
{
	public class ViewPie3D : View3DBase
    {
		internal List<LegendBoxItemGroup> GetLegendBoxItemGroups(int index = 0)
		{
			if (m_legendBox3DPie != null)
			{
				List<ILegendBoxItem> items = new List<ILegendBoxItem>();
				// Only slices flagged to show in the legend are listed, under one untitled group.
				foreach (PieSlice pieSlice in m_listPieItems.Where(slice => slice.m_bShowInLegendBox))
				{
					items.Add(pieSlice);
				}

				LegendBoxItemGroup group = new LegendBoxItemGroup();
				group.Items = items;
				group.Kind = LegendBoxItemGroupKind.PieSlices;
				group.Title = string.Empty;
				return new List<LegendBoxItemGroup>() { group };
			}

			// Without a legend box there are no groups, and the result is null.
			return null;
		}

    }
}
