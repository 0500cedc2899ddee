/*
 * Declares a generic contract by which a series finds the data point of type POINTTYPE nearest to
 * a screen position for a cursor.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.BindableCharting.Views;
using ElvaRo.WPF.BindableCharting.SeriesXY;
using System.ComponentModel;

namespace ElvaRo.WPF.BindableCharting.DataCursor
{
    /// <summary>
    /// Interface for reading data for DataCursor from series.
    /// </summary>
    [Description("Interface for reading data for DataCursor from series.")]
    internal interface IDataCursor<POINTTYPE>
	{
        /// <summary>
        /// Along with the point, the out parameters report its screen coordinates and its distance
        /// from pos.
        /// </summary>
        POINTTYPE GetNearestDataPoint(PointFloat pos, DataCursor cursor, out PointFloat screenCoordinates, out float distance);
	};
}
