// Stand-in for dmslib (outside DMS code, not in the repo): the line of one channel in the chart.
using System.Windows.Media;

namespace dmslib
{
  public class LineViewSettingsType
  {
    public string tag = "";
    public Color lineColor = Colors.Blue;
    public double lineThickness = 1;
  }
}
