// Stand-in for dmslib (outside DMS code, not in the repo): the alarm limits of one channel.
namespace dmslib
{
  public class AlarmSettingsType
  {
    public string tag = "";
    public bool minAlarmEnabled = false;
    public bool maxAlarmEnabled = false;
    public bool minSoundEnabled = false;
    public bool maxSoundEnabled = false;
    public double valueMin = 0;
    public double valueMax = 0;
  }
}
