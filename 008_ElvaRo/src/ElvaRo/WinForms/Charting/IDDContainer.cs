// IDDContainer: the chart objects' own draw-data container interface (the core's interface of that
// name releases draw data and textures separately), as its implementers' FreeDrawData use it.
namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Holds draw data that can be released.
	/// </summary>
	internal interface IDDContainer
	{
		void FreeDrawData();
	}
}
