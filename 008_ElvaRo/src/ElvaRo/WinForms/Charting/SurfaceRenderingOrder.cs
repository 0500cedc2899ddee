using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// No explicit values: BeforePointLineSeries is 0 and is the default.
    /// </summary>
    public enum SurfaceRenderingOrder
    {
        BeforePointLineSeries,
        AfterPointLineSeries
    }
}
