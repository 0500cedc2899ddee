// Stand-in for the chart's hidden resource strings (Resources): it decodes nothing and returns a token
// made from the resource name, unique per name, wherever the code asks for one of its texts.
namespace ElvaRo.WinForms.Charting
{
	internal static class Resources
	{
		internal static string PTFW93 { get { return "Resources#PTFW93"; } }
		internal static string PTFW149 { get { return "Resources#PTFW149"; } }
		internal static string PTFW150 { get { return "Resources#PTFW150"; } }
		internal static string FOR { get { return "Resources#FOR"; } }
		internal static string COMMA { get { return "Resources#COMMA"; } }
		internal static string StringPolarView { get { return "Resources#StringPolarView"; } }
		internal static string ExceptionPolarPointlineSeriesExpected { get { return "Resources#ExceptionPolarPointlineSeriesExpected"; } }
	}
}
