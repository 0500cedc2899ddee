namespace ElvaRo.WPF.BindableCharting.Views
{
	/// <summary>
	/// The views call the legend entry's mouse handlers on the series or slice itself (ViewXY, View3D,
	/// ViewPie3D); ViewRoundBase and View3D.MouseButtons write the same calls through the LegendBoxObject cast.
	/// These forward to the entry that the container hands out.
	/// </summary>
	internal static class LegendBoxObjectContainerExtensions
	{
		internal static bool HandleButtonDownOrClickCheckBoxAndTitle(this ILegendBoxObjectContainer item, int xMouse, int yMouse, LegendBoxBase parElement, ViewBase view)
		{
			return item.GetLegendBoxObject().HandleButtonDownOrClickCheckBoxAndTitle(xMouse, yMouse, parElement, view);
		}

		internal static bool HandleButtonDownOrClickTitleText(this ILegendBoxObjectContainer item, int xMouse, int yMouse, LegendBoxBase parElement, ViewBase view)
		{
			return item.GetLegendBoxObject().HandleButtonDownOrClickTitleText(xMouse, yMouse, parElement, view);
		}

		internal static bool HandleButtonUpCheckBoxAndTitle(this ILegendBoxObjectContainer item, int xMouse, int yMouse, LegendBoxBase parElement, ViewBase view)
		{
			return item.GetLegendBoxObject().HandleButtonUpCheckBoxAndTitle(xMouse, yMouse, parElement, view);
		}

		internal static bool HandleButtonUpTitle(this ILegendBoxObjectContainer item, int xMouse, int yMouse, LegendBoxBase parElement, ViewBase view)
		{
			return item.GetLegendBoxObject().HandleButtonUpTitle(xMouse, yMouse, parElement, view);
		}
	}
}
