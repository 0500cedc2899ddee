// Stand-in for dmslib (outside DMS code, not in the repo): the numbering of chart settings.
namespace dmslib
{
  public static class ChartViewSettings
  {
    /// <summary>Event annotation styles, in the numbering of MyGlobals.EventAnnotationStyle (FULL is the one with the list).</summary>
    public enum AnnotationStyle { SHORT = 0, FULL = 1, HORIZONTAL = 2, VERTICAL = 3 }

    /// <summary>X axis label formats; up to SECONDS_DATETIME the axis shows time.</summary>
    public enum AxisFormat { MINUTES = 0, SECONDS = 1, SECONDS_DATETIME = 2, NUMBER = 3 }
  }
}
