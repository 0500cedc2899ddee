// Stand-in for print.ExportDialog (outside DMS code, not in the repo): the members that the DMS programs call.
using System;
using System.Collections.Generic;

namespace print
{
  public class ExportDialog
  {
  }
}
