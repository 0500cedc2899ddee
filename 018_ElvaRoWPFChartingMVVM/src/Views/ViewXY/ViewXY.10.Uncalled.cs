// Out of the build: first-commit members of ViewXY.10.cs, kept verbatim. Uncalled (their names occur in no other line of 014-018/021-023), written on members declared nowhere.
using System;
using System.Windows;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.DataCursor;
using ElvaRo.WPF.ChartingMVVM.Maps;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
	public partial class ViewXY
	{
	private sealed partial class luxvs
	{
			/// <summary>
			/// Mirror of anasn: the same proportion is measured back from anash + anasj - 1.
			/// </summary>
			internal void anaso(int row)
			{
				if (anasb[row] == null || anasb[row].Length != amuuf)
				{
					anasb[row] = new global::taskb[amuuf];
				}
				for (int i = 0; i < amuuf; i++)
				{
					double val = amuuz[row, i].Y;
					// Example: with the numbers above, the result is anash + 200 - 100 = anash +
					// 100 for the midpoint. A value equal to anexn lands on anash + 200.
					anasb[row][i].amsza = anash + anasj - 1f - (float)((anasi.LogClamp(val) - anasi.m_dLogMinimum) * (anasj - 1f) / (anasi.m_dLogMaximum - anasi.m_dLogMinimum));
					if (anasd)
					{
						anasb[row][i].amsyu = ExtensionsClass.ToArgb(anase.m_data[row, i].Color);
					}
					else if (amuun)
					{
						anasb[row][i].amsyu = anasf;
					}
				}
			}
	}
	}
}
