// Stand-in for the chart's hidden effect parameter names (Strings): it decodes nothing and returns a token
// made from the name, unique per name, wherever DataCursor3D asks for one of them.
namespace ElvaRo.WinForms.Charting.DataCursor
{
	internal static class Strings
	{
		internal static string csLSE_INTERFACE_ID_BASIC_EFFECT_DLL { get { return "Strings#csLSE_INTERFACE_ID_BASIC_EFFECT_DLL"; } }
		internal static string csLA_VIEW { get { return "Strings#csLA_VIEW"; } }
		internal static string csLA_PROJ { get { return "Strings#csLA_PROJ"; } }
		internal static string csLA_SELECTION_STATE { get { return "Strings#csLA_SELECTION_STATE"; } }
		internal static string csLA_VISIBLE_FACE { get { return "Strings#csLA_VISIBLE_FACE"; } }
		internal static string csLA_INDIVIDUAL_COLOR { get { return "Strings#csLA_INDIVIDUAL_COLOR"; } }
		internal static string csLA_POINT_OFFSET_X { get { return "Strings#csLA_POINT_OFFSET_X"; } }
		internal static string csLA_POINT_OFFSET_Y { get { return "Strings#csLA_POINT_OFFSET_Y"; } }
		internal static string csLA_POINT_OFFSET_Z { get { return "Strings#csLA_POINT_OFFSET_Z"; } }
		internal static string csLA_HQ_LINES { get { return "Strings#csLA_HQ_LINES"; } }
		internal static string csLA_INVERSE_CHART_SIZE { get { return "Strings#csLA_INVERSE_CHART_SIZE"; } }
		internal static string csLA_COLOR_OFFSET { get { return "Strings#csLA_COLOR_OFFSET"; } }
	}
}
