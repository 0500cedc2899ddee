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
        TraderBasic
    }
}
