// Stand-in for dmslib (outside DMS code, not in the repo): a unit of a job and its channels.
using System.Collections.Generic;

namespace dmslib
{
  public class UnitType
  {
    public string connection = "";
    public string name = "";
    public string nameUser = "";
    public List<ChannelType> channelList = new List<ChannelType>();
  }
}
