// ViewXYInvalidationFlags: SampleDataBlockSeries' SamplingFrequency, FirstSampleTimeStamp and Samples callbacks pass
// it to SetProperty. The value is the change flag with which ViewXY frees a series' draw data (ViewXY.PropertyChanged.cs:158
// `(uCode & 32u) == 32u`, the flag SeriesBaseXY.OnPropertyChanged adds for style changes).
namespace ElvaRo.WPF.Charting.SeriesXY
{
	/// <summary>
	/// Change flags a sample data block series hands to the chart.
	/// </summary>
	internal static class ViewXYInvalidationFlags
	{
		/// <summary>The samples or their X mapping changed: the series' drawing is built again.</summary>
		internal const uint DetailLevel = 32;
	}
}
