// Stand-in for print.PrintDialog1 (outside DMS code, not in the repo): the members that the DMS programs call.
using System;
using System.Collections.Generic;

namespace print
{
  public class PrintDialog1
  {
  }
}
