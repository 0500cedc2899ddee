/*
 * Holds drawing state for several series as parallel arrays, where index i of each array belongs
 * to the same series. It also has a few single values that all series share.
 */
namespace ElvaRo.RenderingDefinitions
{
	internal class MultiSeriesCommonProperties
	{
		public ColorRD[] Color;

		public float[] LineWidth;

		public double[,] YAxisMinMax;

		public double[,] AxisMin;

		public double[,] AxisFactor;

		public int[] PointCount;

		public int[] VbStartIndex;

		public int[] VbDataCount;

		public int[] VbSpace;

		public int[] AllStartIndex;

		public int[] NewStartIndex;

		public int[] NewEndIndex;

		public int[] BlockCount;

		public bool[] IsSingleFloat;

		public RectangleRD[] ClipRects;

		public object[] ClipAreas;

		public int[] RenderCount;

		public int[] RenderIndex;

		public bool RequireRefresh;

		public object Fill;

		public ColorRD StencilClearColor;

		public bool Multithreading;

		public bool[] SetupState;

		/// <summary>
		/// Allocates each array with count entries, so count must not be negative, since new arrays
		/// of negative length throw OverflowException; count 0 gives empty arrays. The
		/// two-dimensional arrays get two columns per series, so count 3 gives 3 x 2 = 6 doubles
		/// each. Elements start at their default values, and RequireRefresh starts true.
		/// </summary>
		public MultiSeriesCommonProperties(int count)
		{
			Color = new ColorRD[count];
			LineWidth = new float[count];
			YAxisMinMax = new double[count, 2];
			AxisMin = new double[count, 2];
			AxisFactor = new double[count, 2];
			PointCount = new int[count];
			VbStartIndex = new int[count];
			VbDataCount = new int[count];
			VbSpace = new int[count];
			AllStartIndex = new int[count];
			NewStartIndex = new int[count];
			NewEndIndex = new int[count];
			BlockCount = new int[count];
			IsSingleFloat = new bool[count];
			ClipRects = new RectangleRD[count];
			ClipAreas = new object[count];
			RenderCount = new int[count];
			RenderIndex = new int[count];
			RequireRefresh = true;
			Multithreading = false;
			SetupState = new bool[count];
		}
	}
}
