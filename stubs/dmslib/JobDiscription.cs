// Stand-in for dmslib.JobDiscription (outside DMS code, not in the repo). DataViewer imports its
// static members and uses none of them, so it is empty.
namespace dmslib
{
  public static class JobDiscription
  {
  }
}
