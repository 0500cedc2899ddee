// Stand-in for dmslib (outside DMS code, not in the repo): the settings of one Y axis.
namespace dmslib
{
  public class AxisSettingsType
  {
    public string name = "";
    public bool isAutoScalingEnabled = true;
    public bool isMajorDivManual = false;
    public bool logarithmicScale = false;
    public double majorDiv = 10;
    public double scaleRangeMin = 0;
    public double scaleRangeMax = 100;
    public bool lockRescaling = false;
  }
}
