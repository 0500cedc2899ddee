// IntensitySeriesCursorData: DataCursorXY's result-table rows of intensity series test its flags. Internal:
// no public member carries it.
using System;

namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// Intensity series data shown by cursor.
    /// </summary>
    [Flags]
    internal enum IntensitySeriesCursorData
    {
        /// <summary>
        /// No data.
        /// </summary>
        None = 0,

        /// <summary>
        /// X value.
        /// </summary>
        X = 1,

        /// <summary>
        /// Y value.
        /// </summary>
        Y = 2,

        /// <summary>
        /// Intensity value.
        /// </summary>
        Value = 4,

        /// <summary>
        /// Color.
        /// </summary>
        Color = 8,

        /// <summary>
        /// X, Y, value and color.
        /// </summary>
        Default = 15
    }
}
