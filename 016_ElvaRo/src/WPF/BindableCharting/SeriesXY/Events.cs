namespace ElvaRo.WPF.BindableCharting.SeriesXY;

/// <summary>
/// Event arguments raised when old points are dropped from a point line series. Series is a public
/// field, not a property, so it cannot take part in WPF data binding.
/// </summary>
public class OldDataDroppedPointLineSeriesEventArgs : OldDataDroppedEventArgs
{
    /// <summary>
    /// Series where points where dropped.
    /// </summary>
    public PointLineSeries Series;
}

/// <summary>
/// Event arguments for points dropped from a sample data series.
/// </summary>
public class OldDataDroppedSampleDataSeriesEventArgs : OldDataDroppedEventArgs
{
    /// <summary>
    /// Series where points where dropped.
    /// </summary>
    public SampleDataSeries Series;
}

/// <summary>
/// Event arguments for data points dropped from a stock series.
/// </summary>
public class OldDataDroppedStockSeriesEventArgs : OldDataDroppedEventArgs
{
    /// <summary>
    /// Series where data points where dropped.
    /// </summary>
    public StockSeries Series;
}

/// <summary>
/// Event arguments for data points dropped from a sample data block series.
/// </summary>
public class OldDataDroppedSampleDataBlockSeriesEventArgs : OldDataDroppedEventArgs
{
    /// <summary>
    /// Series where data points where dropped.
    /// </summary>
    public SampleDataBlockSeries Series;
}

public class OldDataDroppedLiteLineSeriesEventArgs: OldDataDroppedEventArgs
{
    /// <summary>
    /// Series where data points where dropped.
    /// </summary>
    public LiteLineSeries Series;
}

/// <summary>
/// Event argument, which tells which series points were dropped.
/// </summary>
public class OldDataDroppedLiteFreeFormLineSeriesEventArgs : OldDataDroppedEventArgs
{
    /// <summary>
    /// Series where data points where dropped.
    /// </summary>
    public LiteFreeformLineSeries Series;
}

/// <summary>
/// Event arguments for data points dropped from a digital line series.
/// </summary>
public class OldDataDroppedDigitalLineSeriesEventArgs : OldDataDroppedEventArgs
{
    /// <summary>
    /// Series where data points where dropped.
    /// </summary>
    public DigitalLineSeries Series;
}
