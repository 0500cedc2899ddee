using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Triggering series type.
    /// </summary>
    [Description("Triggering series type.")]
    public enum TriggeringSeriesType : int
    {
        /// <summary>
        /// Names the series kinds that SeekTriggerPos is expected to be used with for triggering.
        /// </summary>
        [Description("A PointLineSeries is used for triggering.")]
        PointLineSeries = 0,
        [Description("A SampleDataSeries is used for triggering.")]
        SampleDataSeries = 1,
        [Description("A SampleDataBlockSeries is used for triggering.")]
        SampleDataBlockSeries = 2,
        [Description("A LiteLineSeries is used for triggering.")]
        LiteLineSeries = 3,
        [Description("A DigitalLineSeries is used for triggering.")]
        DigitalLineSeries = 4
    }
}
