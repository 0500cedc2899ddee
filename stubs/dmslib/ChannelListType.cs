// Stand-in for dmslib (outside DMS code, not in the repo): a channel to be written into a channel table.
namespace dmslib
{
  public class ChannelListType
  {
    public string name = "";
    public string nameUser = "";
    public string unit = "";
  }
}
