namespace ElvaRo.WPF.Trader
{
    /// <summary>
    /// Text rendering depth of an indicator, which the chart's appearance pass
    /// (AddIndicatorsAndCommitChanges) reads and writes back. No indicator implements it.
    /// </summary>
    internal interface ITextRenderingOptions
    {
        float GetTextRenderingOptions();

        void SetTextRenderingOptions(float depth);
    }
}
