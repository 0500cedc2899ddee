// Out of the build: first-commit members of ViewXY.DependencyProperties.cs, kept verbatim. Uncalled (their names occur in no other line of 014-018/021-023), written on members declared nowhere.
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
	        // The rest of ViewXY.DependencyProperties.cs's row-state classes (luxvs, luxvt), used only by the uncalled anape
        // (ViewXY.CoordinateConversion.Uncalled.cs); on taskb, declared nowhere.
        /// <summary>
        /// Holds the inputs shared by the row methods below. Each method touches only its own row
        /// of anasb, so rows can be filled independently.
        /// </summary>
        private sealed class luxvs
        {
            public global::taskb[][] anasb;
			public int amuuf;
			public IntensityPoint[,] amuuz;
			public double amyjl;
			public double amyjn;
			public double anasc;
			public int amuue;
			public bool anasd;
			public ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensitySeriesBase anase;
			public bool amuun;
			public int anasf;
			public ElvaRo.WPF.ChartingMVVM.Axes.AxisX anasg;
			public ViewXY amtlc;
			public float anash;
			public ElvaRo.WPF.ChartingMVVM.Axes.AxisY anasi;
			public float anasj;
			/// <summary>
			/// Fills row `row` of anasb with X screen positions for the grid points. amuuz must
			/// have at least row + 1 rows and amuuf columns, and anasb at least row + 1 entries.
			/// Example: m_iMarginLeft 50, amyjl 10, amyjn 2 and a point X of 15 give 50 + (15 - 10)
			/// * 2 = 60.
			/// </summary>
			internal void anask(int row)
			{
				// The row buffer is kept and reused across calls. It is replaced only when it is
				// missing or its length no longer matches amuuf, so an unchanged column count
				// costs no allocation.
				if (anasb[row] == null || anasb[row].Length != amuuf)
				{
					anasb[row] = new global::taskb[amuuf];
				}
				for (int i = 0; i < amuuf; i++)
				{
					IntensityPoint intensityPoint = amuuz[row, i];
					// Only amsyz and amsyy are written here. The Y screen position amsza is filled
					// by the other row methods, so a full point needs this method and one of those
					// on the same row.
					anasb[row][i].amsyz = amtlc.m_iMarginLeft + (float)((intensityPoint.X - amyjl) * amyjn);
					anasb[row][i].amsyy = (float)intensityPoint.Value;
					// Per-point colour from the series data wins over the single colour anasf.
					// When neither flag is set, amsyu is left alone, so a reused buffer keeps its
					// old colour and a new one keeps the default of zero.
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
			/// <summary>
			/// Fills the Y screen positions of row `row` by linear scaling from the axis minimum,
			/// using the same buffer rules as anask.
			/// </summary>
			internal void anasl(int row)
			{
				if (anasb[row] == null || anasb[row].Length != amuuf)
				{
					anasb[row] = new global::taskb[amuuf];
				}
				for (int i = 0; i < amuuf; i++)
				{
					// Multiplying by -anasc and subtracting makes the offset grow downward from
					// anash. Adding 0.5 before Floor rounds to the nearest whole pixel. Example:
					// anash 100, Y - m_dMinimum 3, anasc 4 gives Floor(100 + 12 + 0.5) = 112.
					anasb[row][i].amsza = (float)System.Math.Floor((double)(anash - (float)((amuuz[row, i].Y - anasi.m_dMinimum) * -anasc) + 0.5f));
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
			/// <summary>
			/// Same as anasl, but the offset is taken from the far edge anash + anasj - 1 and runs
			/// the other way.
			/// </summary>
			internal void anasm(int row)
			{
				if (anasb[row] == null || anasb[row].Length != amuuf)
				{
					anasb[row] = new global::taskb[amuuf];
				}
				for (int i = 0; i < amuuf; i++)
				{
					// Example: anash 100, anasj 200, Y - m_dMinimum 3, anasc 4 gives Floor(100 +
					// 200 - 1 - 12 + 0.5) = 287. The - 1 keeps the axis minimum on the last pixel
					// inside the span rather than one past it.
					anasb[row][i].amsza = (float)System.Math.Floor((double)(anash + (float)anasj - 1f - (float)((amuuz[row, i].Y - anasi.m_dMinimum) * anasc) + 0.5f));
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
			/// <summary>
			/// Fills Y positions through the axis method anezd, mapping the range from anexn to
			/// anexm onto anasj - 1 pixels starting at anash. The result is not rounded, unlike
			/// anasl and anasm.
			/// </summary>
			internal void anasn(int row)
			{
				if (anasb[row] == null || anasb[row].Length != amuuf)
				{
					anasb[row] = new global::taskb[amuuf];
				}
				for (int i = 0; i < amuuf; i++)
				{
					double val = amuuz[row, i].Y;
					// Example: anezd(val) 5, anexn 0, anexm 10, anasj 201 gives anash + 5 * 200 /
					// 10 = anash + 100.
					anasb[row][i].amsza = anash + (float)((anasi.LogClamp(val) - anasi.m_dLogMinimum) * (anasj - 1f) / (anasi.m_dLogMaximum - anasi.m_dLogMinimum));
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

        private sealed partial class luxvt
        {
            public float anasp;
			public float anasq;
			public double anasr;
			public float anass;
			public luxvs amtlg;
        }
}
}
