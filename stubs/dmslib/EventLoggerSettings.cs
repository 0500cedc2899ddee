// Stand-in for dmslib (outside DMS code, not in the repo): which events a view shows.
namespace dmslib
{
  public class EventLoggerSettings
  {
    public bool ShowEvents = true;
    public bool ShowOnlyActive = false;
    public bool ShowDetails = true;
    public bool HideEvents = false;
    public bool HideAlarms = false;
    public bool HideWarnings = false;
    public bool HideInfo = false;

    public bool IsHidden(EventLogger.EventType ev)
    {
      switch (ev.TypeOfEvent)
      {
        case EventLogger.EventType.Types.Alarm: return HideAlarms;
        case EventLogger.EventType.Types.Warning: return HideWarnings;
        case EventLogger.EventType.Types.Info: return HideInfo;
        default: return HideEvents;
      }
    }
  }
}
