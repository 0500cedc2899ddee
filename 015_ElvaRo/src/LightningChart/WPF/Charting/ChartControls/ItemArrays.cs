/*
 * Holds parallel per-item arrays: colors, widths, raw, scaled and screen coordinate pairs, ten
 * integer arrays, three flag arrays, bounds and tags. It also keeps an owner, a default color and
 * two single flags.
 */
using Microsoft.Win32;
using ElvaRo;
using ElvaRo.RenderingDefinitions;
namespace LightningChart.WPF.Charting.ChartControls
{
	internal class ItemArrays
	{
		public ColorRD[] Color;

		public float[] Widths;

		public double[,] Values = null;

		public double[,] ScaledValues;

		public double[,] ScreenValues;

		public int[] Ints1;

		public int[] Ints2;

		public int[] Ints3;

		public int[] Ints4;

		public int[] Ints5;

		public int[] Ints6;

		public int[] Ints7;

		public int[] Ints8;

		public bool[] Flags1 = null;

		public bool[] Flags2 = null;

		public RectangleRD[] Bounds = null;

		public object[] Tags = null;

		public int[] Ints9;

		public int[] Ints10;

		public bool IsValid = true;

		public object Owner;

		public ColorRD DefaultColor;

		public bool Flag;

		public bool[] Flags3;

		/// <summary>
		/// Every array gets length count, so index i in any of them refers to the same item. The
		/// three value arrays are count by 2, so count 3 gives Values[3,2] and an Ints1 of length
		/// 3. Count 0 yields empty arrays, and a negative count throws OverflowException.
		/// </summary>
		public ItemArrays(int count)
		{
			Color = new ColorRD[count];
			Widths = new float[count];
			Values = new double[count, 2];
			ScaledValues = new double[count, 2];
			ScreenValues = new double[count, 2];
			Ints1 = new int[count];
			Ints2 = new int[count];
			Ints3 = new int[count];
			Ints4 = new int[count];
			Ints5 = new int[count];
			Ints6 = new int[count];
			Ints7 = new int[count];
			Ints8 = new int[count];
			Flags1 = new bool[count];
			Flags2 = new bool[count];
			Bounds = new RectangleRD[count];
			Tags = new object[count];
			Ints9 = new int[count];
			Ints10 = new int[count];
			IsValid = true;
			Flag = false;
			Flags3 = new bool[count];
		}
	}
}
