// Stand-in for dct.LngDictionary (outside DMS code, not in the repo): the members that the DMS programs call.
using System;
using System.Collections.Generic;

namespace dct
{
  public class LngDictionary
  {
  }
}
