// The colour strings of the dynamic themes (LanneRen.cs reads AxesTheme.<Theme>.<Colour> for each
// ThemeBasics field). The values match the WinForms chart's ThemeBasics initializers, same properties in the same order.
namespace ElvaRo.WPF.ChartingMVVM
{
	internal static class AxesTheme
	{
		internal static class RedMagma
		{
			internal const string BackgroundColor = "22486E";
			internal const string BackgroundGradientColor = "22486E";
			internal const string GraphBackgroundColor = "98ABC5";
			internal const string GraphBackgroundGradientColor = "8a05a5";
			internal const string AxisTitleColor = "5d52d5";
			internal const string ChartTitleColor = "5d52d5";
			internal const string Wall3DDiffuse = "1614cc";
			internal const string Wall3DEmissive = "16147E";
			internal const string Wall3DSpecular = "a614cc";
			internal const string Wall3DGridStrip1 = "521425";
			internal const string Wall3DGridStrip2 = "52142e";
			internal const string CustomPaletteStep3point25 = "1614cc";
			internal const string CustomPaletteStep20 = "8614cc";
			internal const string CustomPaletteStep35 = "74148a";
			internal const string CustomPaletteStep50 = "910099";
			internal const string CustomPaletteStep80 = "c4149e";
			internal const string CustomPaletteStep95 = "cc1447";
		}

		internal static class WorldCyberSpace
		{
			internal const string DataCursorResultTableTextColor = "5d52d5";
			internal const string ChartTitleColor = "5d00cc";
			internal const string BackgroundColor = "5d00dc";
			internal const string BackgroundGradientColor = "22486E";
			internal const string GraphBackgroundColor = "5d00ee";
			internal const string GraphBackgroundGradientColor = "5d0079";
			internal const string Wall3DDiffuse = "0075b9";
			internal const string Wall3DEmissive = "5d00cc";
			internal const string CustomPaletteStep3point25 = "5d00ca";
			internal const string CustomPaletteStep20 = "5d00cc";
			internal const string CustomPaletteStep35 = "5d00da";
			internal const string CustomPaletteStep50 = "5d00d0";
			internal const string CustomPaletteStep65 = "5d00ce";
			internal const string CustomPaletteStep80 = "5d00c4";
		}

		internal static class TurquoiseHexagon
		{
			internal const string GridColor = "005b7f";
			internal const string ZoomRectColor = "005b7f";
			internal const string ColorToGradient = "005b7f";
			internal const string BackgroundColor = "005b9f";
			internal const string BackgroundGradientColor = "005b8f";
			internal const string GraphBackgroundColor = "005b8e";
			internal const string GraphBackgroundGradientColor = "008abf";
			internal const string LegendFillColor = "005b7f";
			internal const string LegendFillGradientColor = "008abf";
			internal const string AxisTitleColor = "008abf";
			internal const string AxisColor = "005b7f";
			internal const string ChartTitleColor = "008abf";
			internal const string LegendTextColor = "5d52d5";
			internal const string AnnotationTextColor = "00edff";
			internal const string AnnotationBorderColor = "005b7f";
			internal const string View3DWall1Diffuse = "0075b9";
		}

		internal static class Auroras
		{
			internal const string BorderColor = "009abf";
			internal const string BackgroundColor = "008abf";
			internal const string BackgroundGradientColor = "0075b9";
			internal const string GraphBackgroundColor = "004587";
			internal const string GraphBackgroundGradientColor = "5d0079";
			internal const string AxisTitleColor = "6d008a";
			internal const string ChartTitleColor = "6d007a";
			internal const string AnnotationTextColor = "6d00ca";
			internal const string AnnotationBorderColor = "6d00aa";
			internal const string Wall3DGridStrip1 = "6d00ae";
			internal const string Wall3DGridStrip2 = "6d00be";
			internal const string Wall3DAmbient = "6d00ea";
			internal const string Wall3DDiffuse = "6d00ca";
			internal const string Wall3DSpecular = "6d00cc";
			internal const string Wall3DEmissive = "6d00e4";
			internal const string CustomPaletteStep3point25 = "6d00da";
			internal const string CustomPaletteStep20 = "6d00d0";
			internal const string CustomPaletteStep35 = "6d00ee";
			internal const string CustomPaletteStep50 = "6d00e4";
			internal const string CustomPaletteStep65 = "6d00d2";
			internal const string CustomPaletteStep80 = "6d00cc";
			internal const string CustomPaletteStep95 = "6d00ca";
			internal const string CustomPaletteStep110 = "6d00c4";
			internal const string CustomPaletteStep125 = "6d00fa";
		}

		internal static class BrushedMetal
		{
			internal const string BackgroundColor = "6d00e0";
			internal const string BackgroundGradientColor = "6d00de";
			internal const string GraphBackgroundColor = "6d00d4";
			internal const string GraphBackgroundGradientColor = "6d00c2";
			internal const string AnnotationTextColor = "6d00b8";
			internal const string AnnotationBorderColor = "6d00b6";
			internal const string ChartTitleColor = "5d52d5";
			internal const string ZoomRectColor = "00b1ee";
			internal const string CustomPaletteStep3point25 = "6d00b6";
			internal const string CustomPaletteStep20 = "6d00b0";
			internal const string CustomPaletteStep35 = "6d00be";
			internal const string CustomPaletteStep50 = "6d00b4";
			internal const string CustomPaletteStep65 = "6d00a2";
			internal const string CustomPaletteStep80 = "6d00ca";
			internal const string CustomPaletteStep95 = "6d00c8";
			internal const string CustomPaletteStep110 = "6d00c4";
			internal const string CustomPaletteStep125 = "6d00aa";
			internal const string CustomPaletteStep140 = "6d00a6";
		}

		internal static class Paper
		{
			internal const string BackgroundColor = "9d009e";
			internal const string BackgroundGradientColor = "9d008e";
			internal const string GraphBackgroundColor = "008abf";
			internal const string GraphBackgroundGradientColor = "9d00ac";
			internal const string AnnotationTextColor = "6d00b8";
			internal const string AnnotationBorderColor = "6d00b6";
			internal const string ChartTitleColor = "9d00a6";
			internal const string ZoomRectColor = "00b1ee";
			internal const string Wall3DGridStrip1 = "9d00a4";
			internal const string Wall3DGridStrip2 = "9d0094";
			internal const string Wall3DDiffuse = "5d52d5";
			internal const string CustomPaletteStep3point25 = "9d0092";
			internal const string CustomPaletteStep20 = "9d0090";
			internal const string CustomPaletteStep35 = "9d00a6";
			internal const string CustomPaletteStep50 = "9d009c";
			internal const string CustomPaletteStep65 = "9d008a";
			internal const string CustomPaletteStep80 = "9d0084";
			internal const string CustomPaletteStep95 = "9d007e";
		}

		internal static class RedCarbon
		{
			internal const string BackgroundColor = "9d0074";
			internal const string BackgroundGradientColor = "9d0064";
			internal const string GraphBackgroundColor = "6d0066";
			internal const string GraphBackgroundGradientColor = "5d0079";
			internal const string GridColor = "6d00e6";
			internal const string ZoomRectColor = "00d1ee";
			internal const string ColorToGradient = "00d1ee";
			internal const string BorderColor = "6d0052";
			internal const string ChartTitleColor = "d00052";
			internal const string Wall3DSpecular = "6d00ec";
			internal const string CustomPaletteStep3point25 = "b0003a";
			internal const string CustomPaletteStep20 = "b00040";
			internal const string CustomPaletteStep35 = "b0003e";
			internal const string CustomPaletteStep50 = "b00034";
			internal const string CustomPaletteStep65 = "b00022";
			internal const string CustomPaletteStep80 = "b00048";
		}
	}
}
