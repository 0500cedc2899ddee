// Stand-in for dct.MyStyles (outside DMS code, not in the repo): the members that the DMS programs call.
using System;
using System.Collections.Generic;

namespace dct
{
  public class MyStyles
  {
  }
}
