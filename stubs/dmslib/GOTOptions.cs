// Stand-in for dmslib (outside DMS code, not in the repo):
using System;
using System.Collections.Generic;

namespace dmslib
{
  public class GOTOptions
  {
  }
}
