// Stand-in for dmslib (outside DMS code, not in the repo): the dialog that enters values of the job's
// virtual channels (unit DC, filled by hand) at a given time. OK writes them as a new record of
// the DC data table and asks the open views to reload.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace dmslib
{
  public class SetVirtualChannels : Window
  {
    public const string VirtualUnit = "DC";

    private readonly JobType job;
    private readonly DateTime dateTime;
    private readonly List<ChannelViewType> channels;
    private readonly List<TextBox> boxes = new List<TextBox>();

    public SetVirtualChannels(JobType job, DateTime dateTime, List<ChannelViewType> channelList)
    {
      this.job = job;
      this.dateTime = dateTime;
      channels = channelList.Where(c => c.unitConnection == VirtualUnit).ToList();
      DialogParts.NewDialog(this, job.name + " " + dateTime.ToString(CultureInfo.CurrentCulture));
      StackPanel panel = new StackPanel { Margin = new Thickness(6) };
      foreach (ChannelViewType ch in channels)
      {
        TextBox tb = new TextBox { Width = 100 };
        boxes.Add(tb);
        panel.Children.Add(DialogParts.Row(ch.channelNameUser, tb));
      }
      panel.Children.Add(DialogParts.OkCancel(this, Accept));
      Content = panel;
    }

    private bool Accept()
    {
      if (channels.Count == 0) return true;
      float[] values = new float[channels.Count];
      for (int i = 0; i < values.Length; i++)
      {
        if (!ConvertDouble.TryConvertToDouble(boxes[i].Text, out double v)) return false;
        values[i] = (float)v;
      }
      MainData mainData = DialogParts.OwnerField<MainData>(Owner, "mainData") ?? new MainData();
      DB db = new DB(DB.GetConnectionString(channels[0].serverIp, mainData), mainData);
      int id = db.ReadTheHighestId(channels) + 1;
      string columns = db.PrepareChannelNamesString(channels.Select(c => c.channelName).ToList(), true);
      if (!db.AddOrUpdatePointInDatabase(id, columns, dateTime, values, DB.GetDataTableName(job.identifier, VirtualUnit))) return false;
      RefreshChartViews();
      return true;
    }

    /// <summary>Asks DMS to have every open view read its data again.</summary>
    public static void RefreshChartViews()
    {
      new NamedPipes().Send(Constants.NP_RELOAD, "DMS", 1000);
    }
  }
}
