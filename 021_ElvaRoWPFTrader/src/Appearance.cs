/*
 * Lists eighteen appearance choices, numbered zero to seventeen in declaration order, so
 * reordering changes each member's integer value.
 */
namespace ElvaRo.WPF.Trader
{
	public enum Appearance
	{
		TurquoiseHexagon,
		Magma,
		Auroras,
		BrushedMetal,
		RedCarbon,
		Paper,
		CyberSpace,
		Wall,
		Dark,
		White,
		Turquoise,
		AcidGreen,
		Red,
		DeepYellow,
		Blue,
		Silver,
		Emerald,
		Purple
	}
}
