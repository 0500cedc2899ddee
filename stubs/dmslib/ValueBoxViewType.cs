// Stand-in for dmslib (outside DMS code, not in the repo): the look of one value box.
namespace dmslib
{
  public class ValueBoxViewType
  {
    public string tag = "";
    public SerializedColor backgroundColor;
  }
}
