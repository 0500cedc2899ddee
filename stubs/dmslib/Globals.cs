// Stand-in for dmslib.Globals (outside DMS code, not in the repo): names shared by the DMS programs.
namespace dmslib
{
  public static class Globals
  {
    public const string configFolder = "config";
    /// <summary>Process name of the DMS data server that the viewers look for.</summary>
    public const string serverProcessName = "DMSServer";
  }
}
