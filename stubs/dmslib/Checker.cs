// Stand-in for dmslib (outside DMS code, not in the repo): the DMS licence check. It stands for a licence
// that this repository does not hold, so Access always refuses: each program then runs its own
// unlicensed (demo) path.
using System;

namespace dmslib
{
  public static class Checker
  {
    public enum Options
    {
      BottomHole,
      digitalView,
      chartView,
      dataTableView,
      eventLogger
    }

    public class Statuses
    {
      public bool valid = false;
      public bool warning1 = false;
      public bool warning2 = false;
      public DateTime expDate = DateTime.MinValue;
    }

    public static bool Access(MainData mainData, string licensePath, Options option, out Statuses status)
    {
      status = new Statuses();
      return false;
    }
  }
}
