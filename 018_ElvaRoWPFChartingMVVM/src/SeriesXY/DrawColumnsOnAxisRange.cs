// DrawColumnsOnAxisRange: HighLowSeriesBase and ProgressiveSingleLineSeriesBase use it.
namespace ElvaRo.WPF.ChartingMVVM.SeriesXY
{
    /// <summary>
    /// The draw columns of one X axis range of a sweep page, with the pixel span that they cover.
    /// </summary>
    /// <typeparam name="T">Column type.</typeparam>
    internal class DrawColumnsOnAxisRange<T>
    {
        /// <summary>Columns in X order.</summary>
        public T[] DrawColumns;

        /// <summary>Left pixel of the range.</summary>
        public float MinX;

        /// <summary>Right pixel of the range.</summary>
        public float MaxX;
    }
}
