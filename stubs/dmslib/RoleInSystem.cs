// Stand-in for dmslib.RoleInSystem (outside DMS code, not in the repo): the part a DMS computer
// plays, as MainData.roleInSystem holds it.
namespace dmslib
{
  public static class RoleInSystem
  {
    public const string PrimaryServer = "PrimaryServer";
    public const string SecondaryServer = "SecondaryServer";
    public const string Client = "Client";
  }
}
