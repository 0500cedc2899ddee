// Stand-in for dmslib.WellParameters (outside DMS code, not in the repo): the members that the DMS programs call.
using System;
using System.Collections.Generic;

namespace dmslib
{
  public class WellParameters
  {
  }
}
