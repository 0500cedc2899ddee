// Stand-in for dmslib.DataFiltering (outside DMS code, not in the repo): the dialog that filters the
// data of a time band marked on the chart. For the channels ticked it sets the modified values
// (<channel>_1) of the records in the band: to a value, to a straight line between the values
// just before and after the band, or back to the recorded values. Open views then reload.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using dct;
using ElvaRo.WPF.Charting;
using Npgsql;

namespace dmslib
{
  public class DataFiltering : Window
  {
    private readonly MainData mainData;
    private readonly DateTime from, to;
    private readonly List<(ChannelViewType channel, CheckBox box)> rows = new List<(ChannelViewType, CheckBox)>();
    private readonly RadioButton rbValue = new RadioButton { Content = "Value", IsChecked = true };
    private readonly RadioButton rbInterpolate = new RadioButton { Content = "Interpolate" };
    private readonly RadioButton rbRestore = new RadioButton { Content = "Restore" };
    private readonly TextBox tbValue = new TextBox { Width = 100, Text = "0" };

    public DataFiltering(LightningChart chart, List<RangeChangeInfo> rangesX, List<RangeChangeInfo> rangesY, List<ChannelViewType> channels, LngDictionary dictionary, MainData mainData)
    {
      this.mainData = mainData;
      double a = rangesX[0].NewMin, b = rangesX[0].NewMax;
      from = chart.ViewXY.XAxes[0].AxisValueToDateTime(Math.Min(a, b));
      to = chart.ViewXY.XAxes[0].AxisValueToDateTime(Math.Max(a, b));
      Title = dictionary.Translate("DataFiltering") + " " + from + " - " + to;
      SizeToContent = SizeToContent.WidthAndHeight;
      ResizeMode = ResizeMode.NoResize;
      WindowStartupLocation = WindowStartupLocation.CenterOwner;
      StackPanel panel = new StackPanel { Margin = new Thickness(6) };
      foreach (ChannelViewType ch in channels)
      {
        CheckBox box = new CheckBox { Content = ch.channelNameUser, Margin = new Thickness(2) };
        rows.Add((ch, box));
        panel.Children.Add(box);
      }
      StackPanel value = new StackPanel { Orientation = Orientation.Horizontal };
      value.Children.Add(rbValue);
      value.Children.Add(tbValue);
      panel.Children.Add(value);
      panel.Children.Add(rbInterpolate);
      panel.Children.Add(rbRestore);
      Button ok = new Button { Content = "OK", Width = 90, Margin = new Thickness(4), IsDefault = true };
      Button cancel = new Button { Content = "Cancel", Width = 90, Margin = new Thickness(4), IsCancel = true };
      ok.Click += (s, e) => { if (Apply()) Close(); };
      cancel.Click += (s, e) => Close();
      StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
      buttons.Children.Add(ok);
      buttons.Children.Add(cancel);
      panel.Children.Add(buttons);
      Content = panel;
    }

    private bool Apply()
    {
      double value = 0;
      if (rbValue.IsChecked == true && !ConvertDouble.TryConvertToDouble(tbValue.Text, out value)) return false;
      foreach (var row in rows.Where(r => r.box.IsChecked == true))
      {
        ChannelViewType ch = row.channel;
        string table = DB.Quote(DB.GetDataTableName(ch.identifier, ch.unitConnection));
        string column = DB.Quote(ch.channelName + "_1");
        string recorded = DB.Quote(ch.channelName);
        using (NpgsqlConnection conn = new NpgsqlConnection(DB.GetConnectionString(ch.serverIp, mainData)))
        {
          conn.Open();
          string sql;
          if (rbRestore.IsChecked == true) sql = "UPDATE " + table + " SET " + column + " = NULL WHERE datetime >= @from AND datetime <= @to";
          else if (rbValue.IsChecked == true) sql = "UPDATE " + table + " SET " + column + " = @value WHERE datetime >= @from AND datetime <= @to";
          else sql = "WITH b AS (SELECT (SELECT " + recorded + " FROM " + table + " WHERE datetime < @from ORDER BY datetime DESC LIMIT 1) AS v0, "
              + "(SELECT " + recorded + " FROM " + table + " WHERE datetime > @to ORDER BY datetime LIMIT 1) AS v1) "
              + "UPDATE " + table + " SET " + column + " = COALESCE(b.v0 + (b.v1 - b.v0) * extract(epoch FROM datetime - @from) / GREATEST(extract(epoch FROM @to - @from), 1), b.v0, b.v1) "
              + "FROM b WHERE datetime >= @from AND datetime <= @to";
          using (NpgsqlCommand cmd = new NpgsqlCommand(sql, conn))
          {
            cmd.Parameters.AddWithValue("from", from);
            cmd.Parameters.AddWithValue("to", to);
            cmd.Parameters.AddWithValue("value", (float)value);
            cmd.ExecuteNonQuery();
          }
        }
      }
      SetVirtualChannels.RefreshChartViews();
      return true;
    }
  }
}
