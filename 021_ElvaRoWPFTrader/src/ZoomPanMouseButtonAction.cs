/*
 * Action for a mouse button: None as the zero value, or Pan or Zoom.
 */
namespace ElvaRo.WPF.Trader
{
	public enum ZoomPanMouseButtonAction
	{
		None,
		Pan,
		Zoom
	}
}
