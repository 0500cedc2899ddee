// Stand-in for dmslib.Cryptor (outside DMS code, not in the repo). DataViewer keeps one in a field
// and calls none of its members, so it is empty.
namespace dmslib
{
  public class Cryptor
  {
  }
}
