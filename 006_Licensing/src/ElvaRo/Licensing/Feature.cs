namespace ElvaRo.Licensing
{
    /// <summary>
    /// A licensed feature, as ResultFactory.MapProductCode and the FeatureList of a LicenseInfo
    /// name it.
    /// </summary>
    public enum Feature
    {
        ViewXY,
        Maps,
        View3D,
        ViewPie3D,
        ViewSmith,
        ViewPolar,
        VolumeRendering,
        SignalTools,
        StockSeries,
        TraderPro,
        TraderBasic,

        // The names the WPF trader uses for the same features.
        TradingPro = TraderPro,
        Trading = TraderBasic
    }
}
