// gtayc: a legend box text entry, used by the chart's legend drawing (LanneRen.Series3DAndLegend, .14, .15, LightningChart.LegendBoxLayout): the text, its
// rectangle (filled in through a ref once the text is laid out; Empty until then), and whether the entry is a group
// title rather than an item's name.
using ElvaRo.RenderingDefinitions;

internal class gtayc
{
	/// <summary>Text of the entry.</summary>
	internal string vflji;

	/// <summary>Rectangle of the text; Empty until it is laid out.</summary>
	internal RectangleRD vfljj;

	/// <summary>The entry is a group title.</summary>
	internal bool vfljk;

	internal gtayc(string text, RectangleRD rect, bool groupTitle)
	{
		vflji = text;
		vfljj = rect;
		vfljk = groupTitle;
	}
}
