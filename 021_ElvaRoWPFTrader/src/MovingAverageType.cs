/*
 * Ten moving average kinds. None has the value one, not zero, so a default-initialized field means
 * ExponentialMovingAverage.
 */
namespace ElvaRo.WPF.Trader
{
	public enum MovingAverageType
	{
		ExponentialMovingAverage,
		None,
		SimpleMovingAverage,
		TimeSeriesMovingAverage,
		TriangularMovingAverage,
		VariableMovingAverage,
		VIDYA,
		VolumeWeightedMovingAverage,
		WeightedMovingAverage,
		WellesWilderSmoothing
	}
}
