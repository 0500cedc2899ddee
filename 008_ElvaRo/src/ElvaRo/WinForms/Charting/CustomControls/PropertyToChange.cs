// PropertyToChange: joined from 018_ElvaRoWPFChartingMVVM/src/CustomControls/LegendBox_Enums.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 008 and 011 hold none.


namespace ElvaRo.WinForms.Charting.CustomControls
{
    /// <summary>
    /// Implicit numbering from 0: Lines 0 up to AutoFit 4.
    /// </summary>
    public enum PropertyToChange
    {
        Lines,
        Points,
        Fill,
        ShowYAxisRange,
        AutoFit
    }
}
