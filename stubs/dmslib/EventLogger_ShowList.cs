// Stand-in for dmslib (outside DMS code, not in the repo): the list of the job's events; the selected one
// can be deleted unless it is read-only.
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using dct;

namespace dmslib
{
  public class EventLogger_ShowList : Window
  {
    private readonly EventLogger eventLogger;
    private readonly ListBox lbEvents = new ListBox { Width = 480, Height = 300 };
    private List<EventLogger.EventType> events = new List<EventLogger.EventType>();

    public EventLogger_ShowList(LngDictionary dictionary, MainData mainData, string identifier, string serverIp)
    {
      eventLogger = new EventLogger(identifier, mainData, serverIp);
      DialogParts.NewDialog(this, dictionary.Translate("Events"));
      Button delete = new Button { Content = dictionary.Translate("Delete"), Width = 90, Margin = new Thickness(4) };
      Button close = new Button { Content = dictionary.Translate("Close"), Width = 90, Margin = new Thickness(4), IsCancel = true };
      delete.Click += (s, e) =>
      {
        if (lbEvents.SelectedIndex < 0 || events[lbEvents.SelectedIndex].IsReadOnly) return;
        eventLogger.DeleteEvent(events[lbEvents.SelectedIndex]);
        Refresh();
      };
      StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
      buttons.Children.Add(delete);
      buttons.Children.Add(close);
      StackPanel panel = new StackPanel { Margin = new Thickness(6) };
      panel.Children.Add(lbEvents);
      panel.Children.Add(buttons);
      Content = panel;
      Refresh();
    }

    private void Refresh()
    {
      lbEvents.Items.Clear();
      if (!eventLogger.TryGetSavedEvents(out List<EventLogger.EventType> read, new System.DateTime())) return;
      events = read.Where(e => !e.Deleted).OrderBy(e => e.Datetime).ToList();
      EventLogger.AssignEventIDs(events);
      foreach (EventLogger.EventType ev in events) lbEvents.Items.Add(ev.eventID + "  " + ev.Datetime + "  " + ev.TypeOfEvent + "  " + ev.Text);
    }
  }
}
