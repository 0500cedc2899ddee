// IDataCursor, with the member names the chart calls.
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.SeriesXY;
using System.ComponentModel;
using System.Linq;
using System;

namespace ElvaRo.WinForms.Charting.DataCursor
{
    /// <summary>
    /// Interface for reading data for DataCursor from series.
    /// </summary>
    /// <typeparam name="POINTTYPE">Type of the source point; must be struct with Y component.</typeparam>
    [Description("Interface for reading data for DataCursor from series.")]
    interface IDataCursor<POINTTYPE>
    {
        /// <summary>
        /// Find nearest source point to the <paramref name="pointPos"/> position.
        /// </summary>
        /// <param name="pointPos">Position right most cursor point for source point search needs to be close to.</param>
        /// <param name="cursor">Parent items to optionally use data for.</param>
        /// <param name="foundPosition">If a candidate source point was found in the parameter.
        /// If not, parameter's coordinates are intact</param>
        POINTTYPE ycqvk(PointFloat pointPos, DataCursor cursor, out PointFloat foundPosition,
            out float score);
    }
}
