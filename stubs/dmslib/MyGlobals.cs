// Stand-in for dmslib.MyGlobals (outside DMS code, not in the repo): defaults shared by the DMS view
// programs. Colour arrays hold one colour per colour theme (0 dark, 1 light gray, 2 blue, 3 print
// view: black on white).
using System.Windows.Media;

namespace dmslib
{
  public static class MyGlobals
  {
    /// <summary>How events are drawn on the chart (ChartViewSettingsType.EventAnnotationStyle).</summary>
    public static class EventAnnotationStyle
    {
      public const int Short = 0;
      public const int ShortWithList = 1;
      public const int Horizontal = 2;
      public const int Vertical = 3;
    }

    public const int ColorThemeCount = 4;
    public const int DefaultColorTheme = 0;
    public const string defaultSettingsFile = "DataViewerDefault.xml";
    public const int defaultWindowFrameStyle = 0;

    public const bool defaultShowTitle = true;
    public const int defaultTitleFontSize = 14;
    public const int defaultAnnotationFontSize = (int)AnnotationFontSize.NORMAL;

    public const int defaultDigitalViewStyle = 0;
    public const int DefaultAxesStyle = 0;
    public const int DefaultAxesAutoPlacementMode = 0;
    public const int defaultAxisXFormat = 0;
    public const int defaultAxisXTitleFontSize = 11;
    public const int defaultAxisXLabelsFontSize = 10;
    public const int defaultAxesYTitleFontSize = 11;
    public const int defaultAxesYLabelsFontSize = 10;
    public const int defaultLegendLabelsFontSize = 10;
    public const int defaultLegendNumberOfColumn = 1;
    public const int defaultLegendPosition = 0;
    public const bool defaultShowLegend = true;
    public const bool defaultShowEvents = true;
    public const int defaultEventAnnotationStyle = EventAnnotationStyle.Short;
    public const bool defaultShowAxisXName = true;
    public const bool defaultShowXGrid = true;
    public const bool defaultShowYGrid = true;
    public const bool defaultShowGritStrips = false;
    public const bool defaultAxisXAutoScaling = true;
    public const double defaultAxisXShowLast = 3600;

    public const double DefaultLineThickness = 1;
    public const bool DefaultIsAutoScalingEnabled = true;
    public const double DefaultAxisYScaleRangeMin = 0;
    public const double DefaultAxisYScaleRangeMax = 100;
    public const bool DefaultIsMajorDivManual = false;
    public const double DefaultMajorDiv = 10;

    public const bool defaultShowLabels = true;
    public const int defaultLabelsFontSize = 12;
    public const int defaultRecordPeriodFilterIndex = 0;
    public const int defaultNrOfRecordsFilterIndex = 0;

    public static readonly SerializedColor defaultValueBoxBackgroundColor = (SerializedColor)Colors.WhiteSmoke;

    public static readonly Color[] defaultLineColors = { Colors.Blue, Colors.Red, Colors.Green, Colors.Orange, Colors.Purple, Colors.Brown, Colors.Teal, Colors.Magenta };
    public static readonly Color[] defaultAxisXTitleColor = { Colors.White, Colors.Black, Colors.White, Colors.Black };
    public static readonly Color[] defaultAxisXLabelsColor = { Colors.White, Colors.Black, Colors.White, Colors.Black };
    public static readonly Color[] defaultAxesYTitleColor = { Colors.White, Colors.Black, Colors.White, Colors.Black };
    public static readonly Color[] defaultAxesYLabelsColor = { Colors.White, Colors.Black, Colors.White, Colors.Black };
    public static readonly Color[] defaultLegendLabelsColor = { Colors.White, Colors.Black, Colors.White, Colors.Black };
    public static readonly Color[] defaultLabelsColor = { Colors.White, Colors.Black, Colors.White, Colors.Black };
    public static readonly Color[] defaultGridsColor = { Colors.DimGray, Colors.DarkGray, Colors.LightSteelBlue, Colors.LightGray };
    public static readonly Color[] defaultdGrapfBorderColor = { Colors.Silver, Colors.Gray, Colors.SteelBlue, Colors.Black };
    public static readonly Color[] defaultZoomRectColor = { Colors.LightGray, Colors.DimGray, Colors.White, Colors.DimGray };
  }
}
