namespace ElvaRo.RenderingEngine11
{
    /// <summary>
    /// One measured mapping duration, as GetAndResetMappingMeasData hands them out.
    /// </summary>
    internal struct DurationMeasData
    {
    }
}
