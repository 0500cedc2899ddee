// Stand-in for dmslib (outside DMS code, not in the repo): the settings of the X (time) axis.
namespace dmslib
{
  public class AxisSettingsType2
  {
    public bool axisXAutoScaling = true;
    public bool axisXShowLastEnable = false;
    /// <summary>Seconds shown when only the last part of the job is shown.</summary>
    public double axisXShowLast = 3600;
    public bool durationMode = false;
    public double durationModeOffset = 0;
    public bool startPoint = false;
    public double startPointOffset = 0;
    public bool logarithmicScale = false;
    public double scaleRangeMin = 0;
    public double scaleRangeMax = 0;
  }
}
