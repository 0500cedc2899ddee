// Stand-in for dmslib.Checker (outside DMS code, not in the repo): the members that the DMS programs call.
using System;
using System.Collections.Generic;

namespace dmslib
{
  public class Checker
  {
  }
}
