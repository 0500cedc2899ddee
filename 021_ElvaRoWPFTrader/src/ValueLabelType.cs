/*
 * Four value label styles, from LabelAndLine at zero to Hidden at three.
 */
namespace ElvaRo.WPF.Trader
{
	public enum ValueLabelType
	{
		LabelAndLine,
		Label,
		Line,
		Hidden
	}
}
