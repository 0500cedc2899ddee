// Stand-in for dmslib (outside DMS code, not in the repo): a channel of a unit as the channel table
// holds it; channelTranslations is the "lang:text," list of its names.
namespace dmslib
{
  public class ChannelType
  {
    public string name = "";
    public string nameUser = "";
    public string unitOrigin = "";
    public string channelTranslations = "";
    public bool isSelected = false;
  }
}
