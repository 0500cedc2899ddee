// Stand-in for dmslib (outside DMS code, not in the repo): a job (a row of the joblist table) and its
// units. A running job has stopJob DateTime.MinValue.
using System;
using System.Collections.Generic;

namespace dmslib
{
  public class JobType
  {
    public string identifier = "";
    public string name = "";
    public DateTime startJob = DateTime.MinValue;
    public DateTime stopJob = DateTime.MinValue;
    public List<UnitType> unitList = new List<UnitType>();
  }
}
