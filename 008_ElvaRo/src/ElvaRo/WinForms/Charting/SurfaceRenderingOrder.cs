// SurfaceRenderingOrder: joined from 018_ElvaRoWPFChartingMVVM/src/Enums.2.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 008 and 011 hold none.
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
