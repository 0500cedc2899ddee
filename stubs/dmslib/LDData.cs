// Stand-in for dmslib (outside DMS code, not in the repo): the settings of one view window, saved as XML
// by Serialization.
using System.Collections.Generic;

namespace dmslib
{
  public class LDData
  {
    public List<ChannelViewType> channelList = new List<ChannelViewType>();
    public BottomHoleSettings bottomHoleSettings = new BottomHoleSettings();
    public string WindowTitle = "";
    public bool showTitle = true;
    public int colorTheme = 0;
    public int WindowFrameStyle = 0;
    public double WindowX = 0;
    public double WindowY = 0;
    public double WindowWidth = 0;
    public double WindowHeight = 0;
  }
}
