// Stand-in for dmslib (outside DMS code, not in the repo): the dialog that adds an event to the job at a
// given time: its kind and text, saved through EventLogger.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using dct;

namespace dmslib
{
  public class EventLogger_AddEvent : Window
  {
    private readonly EventLogger eventLogger;
    private readonly DateTime dateTime;
    private readonly ComboBox cbType = new ComboBox { Width = 160 };
    private readonly TextBox tbText = new TextBox { Width = 260, Height = 60, AcceptsReturn = true, TextWrapping = TextWrapping.Wrap };

    public EventLogger_AddEvent(LngDictionary dictionary, MainData mainData, string identifier, DateTime dateTime, string serverIp)
    {
      eventLogger = new EventLogger(identifier, mainData, serverIp);
      this.dateTime = dateTime;
      DialogParts.NewDialog(this, dictionary.Translate("AddEvent") + " " + dateTime.ToString(CultureInfo.CurrentCulture));
      foreach (EventLogger.EventType.Types t in Enum.GetValues(typeof(EventLogger.EventType.Types))) cbType.Items.Add(t);
      cbType.SelectedItem = EventLogger.EventType.Types.Info;
      StackPanel panel = new StackPanel { Margin = new Thickness(6) };
      panel.Children.Add(DialogParts.Row(dictionary.Translate("Type"), cbType));
      panel.Children.Add(DialogParts.Row(dictionary.Translate("Text"), tbText));
      panel.Children.Add(DialogParts.OkCancel(this, Accept));
      Content = panel;
    }

    private bool Accept()
    {
      return eventLogger.UpdateEvent(new EventLogger.EventType { Datetime = dateTime, TypeOfEvent = (EventLogger.EventType.Types)cbType.SelectedItem, Text = tbText.Text });
    }

    /// <summary>Shows the dialog; true when the event was saved.</summary>
    public bool AddEvent()
    {
      return ShowDialog() == true;
    }
  }
}
