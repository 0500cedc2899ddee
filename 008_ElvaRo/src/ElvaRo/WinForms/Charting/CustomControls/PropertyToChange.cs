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
