/// <summary>
/// Three tuning choices ranked by how much of the data changes: DynamicData for positions, colors
/// and values, DynamicValuesOnly for values alone, and StaticData for rarely changed data.
/// DynamicData is 0 and the default.
/// </summary>
[System.ComponentModel.Description("Intensity series performance optimization.")]
internal enum IntensitySeriesOptimization
{
    [System.ComponentModel.Description("Optimize series to give better performance with data changing frequently (node positions, colors and intensity values)")]
    DynamicData = 0,
    [System.ComponentModel.Description("Optimize series to give better performance with data changing frequently (intensity values only)")]
    DynamicValuesOnly = 1,
    [System.ComponentModel.Description("Optimize series to give better performance with data that is not changed frequently")]
    StaticData = 2,
}
