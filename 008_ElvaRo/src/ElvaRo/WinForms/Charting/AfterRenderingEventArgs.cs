namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Arguments for event raised after the <see cref="LightningChart"/> has been rendered.
    /// </summary>
    public class AfterRenderingEventArgs : ChartEventArgs
    {
        /// <summary>
        /// Public field with no initializer; null until the raiser assigns it.
        /// </summary>
        public LightningChart Chart;
    }
}
