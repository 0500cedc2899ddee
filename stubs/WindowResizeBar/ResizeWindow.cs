// Stand-in for WindowResizeBar.ResizeWindow (outside DMS code, not in the repo): the members that the DMS programs call.
using System;
using System.Collections.Generic;

namespace WindowResizeBar
{
  public class ResizeWindow
  {
  }
}
