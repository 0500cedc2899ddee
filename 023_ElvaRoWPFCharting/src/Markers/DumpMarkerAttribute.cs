/*
 * Attribute that tags an object with a dump session id and a repeat count.
 */
using System;

namespace ElvaRo.WPF.Charting.Markers
{
  internal class DumpMarkerAttribute : System.Attribute
  {
    public int SessionId;
    public int DuplicateCount = 1;

    public DumpMarkerAttribute(int SessionID)
    {
      this.SessionId = SessionID;
    }  
  }
}
