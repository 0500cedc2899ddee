// Stand-in for dmslib (outside DMS code, not in the repo): a database server the programs can read from.
namespace dmslib
{
  public class ServerIpAndPortType
  {
    public string ip = "";
    public string port = "";
  }
}
