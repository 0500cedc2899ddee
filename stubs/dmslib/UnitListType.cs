// Stand-in for dmslib (outside DMS code, not in the repo): a row of the unitlist table.
namespace dmslib
{
  public class UnitListType
  {
    public string id = "";
    public string name = "";
    public string nameUser = "";
    public string channelListFilename = "";
    public string manufacturer = "";
  }
}
