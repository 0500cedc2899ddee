// Stand-in for dmslib.EventLogger (outside DMS code, not in the repo): the members that the DMS programs call.
using System;
using System.Collections.Generic;

namespace dmslib
{
  public class EventLogger
  {
    public class EventType
    {
    }
  }
}
