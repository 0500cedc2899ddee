// Stand-in for dmslib (outside DMS code, not in the repo): a horizontal line that the user put on a Y axis.
namespace dmslib
{
  public class HorizontalLine
  {
    public string Tag = "";
    public string AxisUnit = "";
    public string Text = "";
    public double YValue = 0;
  }
}
