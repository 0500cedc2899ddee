// Stand-in for dmslib (outside DMS code, not in the repo): the dialog of the channels' alarm limits. Each
// row is a channel (tag unit connection + channel name) with its low and high limit.
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using dct;

namespace dmslib
{
  public class AlarmSettings : Window
  {
    private readonly LDData ldData;
    private readonly List<(string tag, CheckBox min, TextBox vmin, CheckBox max, TextBox vmax)> rows = new List<(string, CheckBox, TextBox, CheckBox, TextBox)>();

    public AlarmSettings(LDData ldData, LngDictionary dictionary)
    {
      this.ldData = ldData;
      if (ldData.alarms == null) ldData.alarms = new List<AlarmSettingsType>();
      DialogParts.NewDialog(this, dictionary.Translate("Alarms"));
      StackPanel panel = new StackPanel { Margin = new Thickness(6) };
      foreach (ChannelViewType ch in ldData.channelList)
      {
        string tag = ch.unitConnection + ch.channelName;
        AlarmSettingsType a = ldData.alarms.FirstOrDefault(x => x.tag == tag) ?? new AlarmSettingsType { tag = tag };
        var row = (tag, new CheckBox { IsChecked = a.minAlarmEnabled, Content = "min" }, new TextBox { Width = 70, Text = a.valueMin.ToString() },
          new CheckBox { IsChecked = a.maxAlarmEnabled, Content = "max" }, new TextBox { Width = 70, Text = a.valueMax.ToString() });
        rows.Add(row);
        StackPanel line = new StackPanel { Orientation = Orientation.Horizontal };
        line.Children.Add(row.Item2);
        line.Children.Add(row.Item3);
        line.Children.Add(row.Item4);
        line.Children.Add(row.Item5);
        panel.Children.Add(DialogParts.Row(ch.channelNameUser, line));
      }
      panel.Children.Add(DialogParts.OkCancel(this, Accept));
      Content = panel;
    }

    private bool Accept()
    {
      List<AlarmSettingsType> alarms = new List<AlarmSettingsType>();
      foreach (var row in rows)
      {
        if (!ConvertDouble.TryConvertToDouble(row.vmin.Text, out double min) || !ConvertDouble.TryConvertToDouble(row.vmax.Text, out double max)) return false;
        AlarmSettingsType old = ldData.alarms.FirstOrDefault(x => x.tag == row.tag);
        alarms.Add(new AlarmSettingsType
        {
          tag = row.tag, minAlarmEnabled = row.min.IsChecked == true, maxAlarmEnabled = row.max.IsChecked == true, valueMin = min, valueMax = max,
          minSoundEnabled = old?.minSoundEnabled ?? false, maxSoundEnabled = old?.maxSoundEnabled ?? false
        });
      }
      ldData.alarms = alarms;
      return true;
    }
  }
}
