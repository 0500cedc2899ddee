// Stand-in for dmslib (outside DMS code, not in the repo): a channel chosen for a view: where it is
// (server, job, unit) and how it is named, scaled (value * A + B) and drawn.
using System.Collections.Generic;

namespace dmslib
{
  public class ChannelViewType
  {
    public string serverIp = "";
    public string serverPort = "";
    public string jobName = "";
    public string identifier = "";
    public string unitConnection = "";
    public string unitName = "";
    public string unitNameUser = "";
    public string channelName = "";
    public string channelNameUser = "";
    public string channelUnitName = "";
    public string channelUnitNameUser = "";
    public float A0 = 1;
    public float B0 = 0;
    public float A1 = 1;
    public float B1 = 0;
    public bool show = true;
    public bool isBinary = false;
    public int yAxisId = 0;
    public int orderIndex = 0;
    public int unitNumber = 0;
    /// <summary>Extra settings of the channel as "key=value;" pairs, for instance its colour.</summary>
    public string Parameters = "";

    /// <summary>Runs of neighbouring channels that share a unit connection.</summary>
    public static int GetNumberOfUnits(List<ChannelViewType> channels)
    {
      int n = 0;
      for (int i = 0; i < channels.Count; i++)
        if (i == 0 || channels[i].unitConnection != channels[i - 1].unitConnection) n++;
      return n;
    }
  }
}
