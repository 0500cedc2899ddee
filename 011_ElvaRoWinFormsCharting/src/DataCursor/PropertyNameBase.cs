// Stand-in for the chart's hidden texts (PropertyNameBase): it decodes nothing and returns a token
// made from the name, unique per name, wherever DataCursor3D asks for one of them.
namespace ElvaRo.WinForms.Charting.DataCursor
{
	internal static class PropertyNameBase
	{
		internal static string csLANG_ID_JAR_3D_POLYGONOBJECT_TXTPOLYGON { get { return "PropertyNameBase#csLANG_ID_JAR_3D_POLYGONOBJECT_TXTPOLYGON"; } }
		internal static string csLANG_ID_JAR_3D_MESHMODELOBJECT_TXTMODEL { get { return "PropertyNameBase#csLANG_ID_JAR_3D_MESHMODELOBJECT_TXTMODEL"; } }
		internal static string csLANG_ID_CHARTS_3D_DATA_CURSOR_X_VALUE { get { return "PropertyNameBase#csLANG_ID_CHARTS_3D_DATA_CURSOR_X_VALUE"; } }
		internal static string csLANG_ID_CHARTS_3D_DATA_CURSOR_Y_VALUE { get { return "PropertyNameBase#csLANG_ID_CHARTS_3D_DATA_CURSOR_Y_VALUE"; } }
		internal static string csLANG_ID_CHARTS_3D_DATA_CURSOR_Z_VALUE { get { return "PropertyNameBase#csLANG_ID_CHARTS_3D_DATA_CURSOR_Z_VALUE"; } }
	}
}
