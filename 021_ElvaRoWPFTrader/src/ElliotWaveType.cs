/*
 * Six Elliot wave kinds, with ElliotWave as the default zero value.
 */
namespace ElvaRo.WPF.Trader
{
	public enum ElliotWaveType
	{
		ElliotWave,
		ImpulseWave,
		TriangleWave,
		TripleComboWave,
		CorrectionWave,
		DoubleComboWave
	}
}
