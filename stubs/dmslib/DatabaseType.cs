// Stand-in for dmslib (outside DMS code, not in the repo): a database server and its jobs.
using System.Collections.Generic;

namespace dmslib
{
  public class DatabaseType
  {
    public string ip = "";
    public string port = "";
    public List<JobType> jobList = new List<JobType>();
  }
}
