namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Chart update types. Sync is 0, so it is the default value.
    /// </summary>
    public enum ChartUpdateTypes
    {
        Sync,
        Async,
        LimitedFrameRate,
    }
}
