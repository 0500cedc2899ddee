// DefaultFonts (with AxisXUnits); the titles and TitleBase use it.
using System.ComponentModel;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.ChartingMVVM
{
	/// <summary>
	/// Default fonts. Each call gives a new font, so the caller owns it.
	/// </summary>
	[Description("Default fonts.")]
	internal static class DefaultFonts
	{
		/// <summary>
		/// The family is always Tahoma; any value without a case gets 10 pt regular.
		/// </summary>
		internal static SharedFont Create(FontUsage usage)
		{
			switch (usage)
			{
				case FontUsage.AxisXTitle:
				case FontUsage.AxisYTitle:
				case FontUsage.Axis3DTitle:
				case FontUsage.LegendBoxXYCategory:
				case FontUsage.LegendBoxPolarCategory:
				case FontUsage.LegendBox3DCategory:
				case FontUsage.DataCursorResultTableTitle:
					return new SharedFont("Tahoma", 10f, true, false);
				case FontUsage.AxisXUnits:
				case FontUsage.AxisYUnits:
				case FontUsage.Axis3DUnits:
					return new SharedFont("Tahoma", 10f, false, true);
				case FontUsage.ChartTitle:
					return new SharedFont("Tahoma", 13f, true, false);
				case FontUsage.EvaluationNag:
				case FontUsage.SubscriptionEndedNag:
					return new SharedFont("Tahoma", 14f, true, false);
				case FontUsage.ChartHint:
				case FontUsage.RenderingDebugInfo:
				case FontUsage.AnnotationMapPowered:
				case FontUsage.ContourLineTextStyle:
					return new SharedFont("Tahoma", 9f, false, false);
				default:
					return new SharedFont("Tahoma", 10f, false, false);
			}
		}
	}
}
