// Stand-in for dmslib (outside DMS code, not in the repo): the event log of a job, kept in the events table of
// the job's server. An event marks a moment of the job (its beginning or end, an alarm, a
// warning, a note); changes and deletions stamp ModificationDateTimeUTC so that readers can fetch
// only what changed since their last read.
using System;
using System.Collections.Generic;
using System.Linq;
using Npgsql;

namespace dmslib
{
  public class EventLogger
  {
    public class EventType
    {
      public enum Types { ToBeDetermined, Beginning, End, Info, Warning, Alarm }
      public enum States { Started, Paused, Stopped }

      public int databaseID = 0;
      /// <summary>The label shown on the chart, given by AssignEventIDs.</summary>
      public string eventID = "";
      public int eventNumber = 0;
      public DateTime Datetime;
      public Types TypeOfEvent = Types.ToBeDetermined;
      public States EventState = States.Started;
      public string Text = "";
      public string SenderName = "";
      public DateTime ModificationDateTimeUTC;
      public bool IsReadOnly = false;
      public bool Deleted = false;
    }

    private readonly string identifier;
    private readonly MainData mainData;
    private readonly string connectionString;

    public EventLogger(string identifier, MainData mainData, string serverIp)
    {
      this.identifier = identifier;
      this.mainData = mainData;
      connectionString = DB.GetConnectionString(serverIp, mainData);
    }

    /// <summary>The events of the job changed after sinceUtc (all of them for a default DateTime), by rising databaseID.</summary>
    public bool TryGetSavedEvents(out List<EventType> events, DateTime sinceUtc)
    {
      events = new List<EventType>();
      try
      {
        using (NpgsqlConnection conn = new NpgsqlConnection(connectionString))
        {
          conn.Open();
          using (NpgsqlCommand cmd = new NpgsqlCommand("SELECT id, datetime, typeofevent, eventstate, text, sendername, modificationdatetimeutc, isreadonly, deleted "
            + "FROM events WHERE identifier = @identifier AND modificationdatetimeutc > @since ORDER BY id", conn))
          {
            cmd.Parameters.AddWithValue("identifier", identifier);
            cmd.Parameters.AddWithValue("since", sinceUtc);
            using (NpgsqlDataReader r = cmd.ExecuteReader())
              while (r.Read())
                events.Add(new EventType
                {
                  databaseID = r.GetInt32(0),
                  Datetime = r.GetDateTime(1),
                  TypeOfEvent = (EventType.Types)r.GetInt32(2),
                  EventState = (EventType.States)r.GetInt32(3),
                  Text = r.GetString(4),
                  SenderName = r.GetString(5),
                  ModificationDateTimeUTC = r.GetDateTime(6),
                  IsReadOnly = r.GetBoolean(7),
                  Deleted = r.GetBoolean(8)
                });
          }
        }
        return true;
      }
      catch (Exception ex) when (ex is NpgsqlException || ex is InvalidOperationException || ex is TimeoutException)
      {
        MyLog.Write(mainData, "EventLogger.TryGetSavedEvents: " + ex.Message);
        return false;
      }
    }

    /// <summary>Writes a new event (databaseID 0), or the changes of a saved one.</summary>
    public bool UpdateEvent(EventType ev)
    {
      string sql = ev.databaseID == 0
        ? "INSERT INTO events (identifier, datetime, typeofevent, eventstate, text, sendername, modificationdatetimeutc, isreadonly, deleted) "
          + "VALUES (@identifier, @datetime, @type, @state, @text, @sender, @modified, @readonly, @deleted) RETURNING id"
        : "UPDATE events SET datetime = @datetime, typeofevent = @type, eventstate = @state, text = @text, sendername = @sender, "
          + "modificationdatetimeutc = @modified, isreadonly = @readonly, deleted = @deleted WHERE id = @id AND identifier = @identifier RETURNING id";
      try
      {
        using (NpgsqlConnection conn = new NpgsqlConnection(connectionString))
        {
          conn.Open();
          using (NpgsqlCommand cmd = new NpgsqlCommand(sql, conn))
          {
            ev.ModificationDateTimeUTC = DateTime.UtcNow;
            cmd.Parameters.AddWithValue("identifier", identifier);
            cmd.Parameters.AddWithValue("id", ev.databaseID);
            cmd.Parameters.AddWithValue("datetime", ev.Datetime);
            cmd.Parameters.AddWithValue("type", (int)ev.TypeOfEvent);
            cmd.Parameters.AddWithValue("state", (int)ev.EventState);
            cmd.Parameters.AddWithValue("text", ev.Text ?? "");
            cmd.Parameters.AddWithValue("sender", string.IsNullOrEmpty(ev.SenderName) ? Environment.MachineName : ev.SenderName);
            cmd.Parameters.AddWithValue("modified", ev.ModificationDateTimeUTC);
            cmd.Parameters.AddWithValue("readonly", ev.IsReadOnly);
            cmd.Parameters.AddWithValue("deleted", ev.Deleted);
            object id = cmd.ExecuteScalar();
            if (id == null) return false;
            ev.databaseID = Convert.ToInt32(id);
          }
        }
        return true;
      }
      catch (Exception ex) when (ex is NpgsqlException || ex is InvalidOperationException || ex is TimeoutException)
      {
        MyLog.Write(mainData, "EventLogger.UpdateEvent: " + ex.Message);
        return false;
      }
    }

    /// <summary>Marks the event deleted, so readers drop it too.</summary>
    public bool DeleteEvent(EventType ev)
    {
      ev.Deleted = true;
      return UpdateEvent(ev);
    }

    /// <summary>Numbers the events in time order and labels them E1, E2, ...</summary>
    public static void AssignEventIDs(List<EventType> events)
    {
      int n = 0;
      foreach (EventType ev in events.OrderBy(e => e.Datetime).ThenBy(e => e.databaseID))
      {
        ev.eventNumber = ++n;
        ev.eventID = "E" + n;
      }
    }

    /// <summary>
    /// The events still going on: a Beginning whose state is not Stopped and that no later End
    /// closes, and every event that is neither a Beginning nor an End. Deleted events drop out.
    /// </summary>
    public static List<EventType> GetActiveEvents(List<EventType> events)
    {
      List<EventType> active = new List<EventType>();
      foreach (EventType ev in events.Where(e => !e.Deleted).OrderBy(e => e.Datetime))
      {
        if (ev.TypeOfEvent == EventType.Types.End)
        {
          EventType open = active.LastOrDefault(a => a.TypeOfEvent == EventType.Types.Beginning);
          if (open != null) active.Remove(open);
        }
        else if (ev.TypeOfEvent != EventType.Types.Beginning || ev.EventState != EventType.States.Stopped) active.Add(ev);
      }
      return active;
    }
  }
}
