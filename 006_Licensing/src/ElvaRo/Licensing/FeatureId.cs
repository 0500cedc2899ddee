namespace ElvaRo.Licensing
{
    /// <summary>
    /// A product code, which ResultFactory.MapProductCode splits into a Feature and a Platform.
    /// </summary>
    public enum FeatureId
    {
        TrialRegular,
        WPFViewXY,
        WPFViewMaps,
        WPFView3D,
        WPFViewPie3D,
        WPFViewSmith,
        WPFViewPolar,
        WPFSignalTools,
        WPFVolumeRendering,
        WinFViewXY,
        WinFViewMaps,
        WinFView3D,
        WinFViewPie3D,
        WinFViewSmith,
        WinFViewPolar,
        WinFSignalTools,
        WinFVolumeRendering,
        WinFTraderBasic,
        WinFTraderPro,
        WinFStockSeries,
        UWPViewXY,
        UWPViewMaps,
        UWPView3D,
        UWPViewPie3D,
        UWPViewSmith,
        UWPViewPolar,
        UWPSignalTools,
        UWPVolumeRendering
    }
}
