/*
 * Supplies default font settings for chart text elements, all in Tahoma. GetDefaultFontTemplate
 * reports face, size and bold and italic flags for a Types value through out parameters, while
 * Create builds a new SharedFont for a FontUsage value. Neither method keeps state, so they can be
 * called in any order, and each result depends only on the argument. A value not matched by any
 * case falls back to 10 point text with both flags off.
 */
using System.ComponentModel;
using ElvaRo.WinForms.Charting;
using System.Drawing;

namespace ElvaRo.WinForms.Charting {
	/// <summary>
	/// Default fonts.
	/// </summary>
	[Description("Default fonts.")]
	internal static partial class DefaultFonts {
		/// <summary>
		/// Fills all four outputs for the given Types value. Bold and italic start false and the
		/// face is fixed to Tahoma before the switch, so each case only sets the size and any flag
		/// that differs. For example, Types.Title yields Tahoma, 13, bold, not italic, and
		/// Types.AxisUnitsInteger yields Tahoma, 10, italic, not bold.
		/// </summary>
		internal static void GetDefaultFontTemplate(Types types, out string sFont, out float fSize, out bool bBold, out bool bItalic) {
			// C# requires every out parameter to be assigned on all paths. Setting both flags here
			// covers the many cases that leave them untouched, while fSize is assigned in every
			// case, including the default.
			bBold = false;
			bItalic = false;
			sFont = "Tahoma";
			switch (types) {
			case Types.Title:
				fSize = 13;
				bBold = true;
				break;
			case Types.SubTitle:
				fSize = 12;
				break;
			case Types.AxisTitle:
				fSize = 10;
				bBold = false;
				break;
			case Types.Axis1stLvlInteger:
				fSize = 14;
				bBold = true;
				break;
			case Types.PolarMajorUnits:
				fSize = 14;
				bBold = true;
				break;
			case Types.AxisUnitsInteger:
				fSize = 10;
				bBold = false;
				bItalic = true;
				break;
			case Types.AxisUnitsDecimal:
				fSize = 10;
				bBold = false;
				bItalic = true;
				break;
			case Types.Axis2ndLvlInteger:
				fSize = 12;
				break;
			case Types.Axis2ndLvlDecimal:
				fSize = 10;
				break;
			case Types.AxisSecondaryUnitsInteger:
				fSize = 10;
				bBold = true;
				break;
			case Types.AxisSecondaryUnitsDecimal:
				fSize = 10;
				bBold = true;
				break;
			case Types.AxisIcons:
				fSize = 12;
				break;
			case Types.AxisScrollView:
				fSize = 10;
				bBold = true;
				break;
			case Types.AnnotationTexts:
				fSize = 12;
				break;
			case Types.AnnotationLabel:
				fSize = 10;
				break;
			case Types.AnnotationPointInfo3rdLvl:
				fSize = 9;
				break;
			case Types.AnnotationPointInfo2ndLvl:
				fSize = 9;
				break;
			case Types.AnnotationPointInfo1stLvl:
				fSize = 10;
				break;
			case Types.Extra01:
				fSize = 10;
				bBold = true;
				break;
			case Types.Extra02:
				fSize = 12;
				break;
			case Types.BarSeriesLabels:
				fSize = 9;
				break;
			case Types.Extra03:
				fSize = 12;
				break;
			case Types.LegendBoxNames:
				fSize = 10;
				break;
			case Types.LegendBoxValues:
				fSize = 10;
				break;
			case Types.Extra04:
				fSize = 10;
				break;
			case Types.FormulaBoxTexts:
				fSize = 10;
				break;
			case Types.Extra05:
				fSize = 10;
				break;
			case Types.Extra06:
				fSize = 10;
				break;
			case Types.Extra07:
				fSize = 10;
				break;
			case Types.DataCursor:
				fSize = 12;
				break;
			case Types.Extra08:
				fSize = 12;
				bBold = true;
				break;
			case Types.AxisLabelCustom:
				fSize = 10;
				bItalic = true;
				break;
			case Types.Extra09:
				fSize = 9;
				bItalic = true;
				break;
			case Types.Extra10:
				fSize = 9;
				bItalic = true;
				break;
			case Types.Extra11:
				fSize = 9;
				break;
			case Types.Extra12:
				fSize = 10;
				break;
            case Types.LicenseNagTextValidation:
                fSize = 9;
                bBold = true;
                break;
            case Types.LCLogo:
                fSize = 9;
                bBold = true;
                break;
			case Types.Extra13:
				fSize = 9;
				bBold = true;
				break;
			case Types.Extra14:
				fSize = 10;
				bBold = true;
				break;
			case Types.Extra15:
				fSize = 11;
				bBold = true;
				break;
			case Types.Extra16:
				fSize = 12;
				bBold = true;
				break;
			case Types.Axis3rdLvlDecimal:
				fSize = 9;
				break;
			case Types.Axis3rdLvlInteger:
				fSize = 10;
				break;
			case Types.Axis4thLvlInteger:
				fSize = 9;
				break;
			case Types.Axis4thLvlDecimal:
				fSize = 9;
				break;
			case Types.Extra17:
				fSize = 9;
				break;
			case Types.Extra18:
				fSize = 12;
				break;
			case Types.Extra19:
				fSize = 10;
				break;
			case Types.Extra20:
				fSize = 9;
				break;
			case Types.Extra21:
				fSize = 10;
				break;
			case Types.LineSeriesLabels:
				fSize = 9;
				break;
			case Types.LineSeriesLabelsX:
				fSize = 9;
				break;
			case Types.LineSeriesLabelsY:
				fSize = 9;
				break;
			case Types.Extra22:
				fSize = 12;
				break;
			case Types.Extra23:
				fSize = 10;
				break;
			case Types.Extra24:
				fSize = 12;
				break;
			case Types.Extra25:
				fSize = 10;
				break;
			case Types.Extra26:
				fSize = 9;
				break;
			case Types.ChartWatermark:
				fSize = 12;
				break;
            case Types.LicenseNagText:
                fSize = 14;
                break;
			case Types.Extra27:
				fSize = 12;
				break;
            // Reached by any Types value without its own case, including integers cast to Types
            // outside the declared members. It gives 10 point text with both flags still false
            // from the preset above.
            default:
				fSize = 10;
				break;
			}
		}

		/// <summary>
		/// The default font for where it is used (the axes, polar axes and the map notice ask for theirs
		/// by FontUsage).
		/// </summary>
		internal static ElvaRo.RenderingDefinitions.SharedFont Create(FontUsage usage)
		{
			// Each call returns a new SharedFont, so no two callers receive the same instance.
			// Every branch uses Tahoma, and the two boolean arguments follow the same pattern as
			// bBold and bItalic in GetDefaultFontTemplate. For example, ChartTitle gets 13f with
			// true, false, just as Types.Title gets 13 bold.
			switch (usage)
			{
				// Stacked labels fall through to one return, so the axis titles, the legend
				// category headers and the data cursor result table title all share the same 10f
				// font with the first flag set.
				case FontUsage.AxisXTitle:
				case FontUsage.AxisYTitle:
				case FontUsage.Axis3DTitle:
				case FontUsage.LegendBoxXYCategory:
				case FontUsage.LegendBoxPolarCategory:
				case FontUsage.LegendBox3DCategory:
				case FontUsage.DataCursorResultTableTitle:
					return new ElvaRo.RenderingDefinitions.SharedFont("Tahoma", 10f, true, false);
				case FontUsage.AxisYUnits:
				case FontUsage.Axis3DUnits:
					return new ElvaRo.RenderingDefinitions.SharedFont("Tahoma", 10f, false, true);
				case FontUsage.ChartTitle:
					return new ElvaRo.RenderingDefinitions.SharedFont("Tahoma", 13f, true, false);
				case FontUsage.EvaluationNag:
				case FontUsage.SubscriptionEndedNag:
					// Both nag usages get 14f, the largest size in this switch, with the first
					// flag set.
					return new ElvaRo.RenderingDefinitions.SharedFont("Tahoma", 14f, true, false);
				case FontUsage.ChartHint:
				case FontUsage.RenderingDebugInfo:
				case FontUsage.AnnotationMapPowered:
				case FontUsage.ContourLineTextStyle:
					return new ElvaRo.RenderingDefinitions.SharedFont("Tahoma", 9f, false, false);
				// Any FontUsage without a case gets 10f with both flags false, the same values as
				// the default branch of GetDefaultFontTemplate.
				default:
					return new ElvaRo.RenderingDefinitions.SharedFont("Tahoma", 10f, false, false);
			}
		}
	}
}
