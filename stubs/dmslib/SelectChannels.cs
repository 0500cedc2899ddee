// Stand-in for dmslib (outside DMS code, not in the repo): the dialog that picks a server, one of its jobs
// and the job's channels for a view. The chosen channels replace ldData.channelList in the order
// ticked; dbList receives the server with its jobs, units and channels.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using dct;

namespace dmslib
{
  public class SelectChannels : Window
  {
    private readonly List<DatabaseType> dbList;
    private readonly LDData ldData;
    private readonly MainData mainData;
    private readonly LngDictionary dictionary;
    private readonly ComboBox cbServer = new ComboBox { Width = 200, IsEditable = true };
    private readonly ComboBox cbJob = new ComboBox { Width = 300 };
    private readonly ListBox lbChannels = new ListBox { Height = 240, Width = 300 };
    private readonly CheckBox chkModified = new CheckBox();
    private readonly CheckBox chkCreate = new CheckBox();
    private readonly List<ChannelViewType> ticked = new List<ChannelViewType>();
    private int dbIndex = -1, jobIndex = -1;

    public SelectChannels(List<DatabaseType> dbList, LDData ldData, MainData mainData, List<string> serverIpList, string primaryServer, string secondaryServer,
      int selectedDbIndex, int selectedJobIndex, bool useModifiedData, bool creatingChannelsAllowed, bool createNewChannels, LngDictionary dictionary)
    {
      this.dbList = dbList;
      this.ldData = ldData;
      this.mainData = mainData;
      this.dictionary = dictionary;
      DialogParts.NewDialog(this, dictionary.Translate("Channels"));
      foreach (string ip in new[] { primaryServer, secondaryServer }.Concat(serverIpList ?? new List<string>()).Concat(dbList.Select(d => d.ip))
        .Where(s => !string.IsNullOrEmpty(s)).Distinct())
        cbServer.Items.Add(ip);
      if (selectedDbIndex >= 0 && selectedDbIndex < dbList.Count) cbServer.Text = dbList[selectedDbIndex].ip;
      else if (cbServer.Items.Count > 0) cbServer.SelectedIndex = 0;
      else cbServer.Text = mainData.myIp;
      chkModified.IsChecked = useModifiedData;
      chkCreate.IsChecked = createNewChannels && creatingChannelsAllowed;
      chkCreate.IsEnabled = creatingChannelsAllowed;
      Button btnRead = new Button { Content = dictionary.Translate("Connect"), Margin = new Thickness(4, 0, 0, 0) };
      btnRead.Click += (s, e) => ReadJobs();
      cbJob.SelectionChanged += (s, e) => ShowChannels();
      StackPanel server = new StackPanel { Orientation = Orientation.Horizontal };
      server.Children.Add(cbServer);
      server.Children.Add(btnRead);
      StackPanel panel = new StackPanel { Margin = new Thickness(6) };
      panel.Children.Add(DialogParts.Row(dictionary.Translate("Server"), server));
      panel.Children.Add(DialogParts.Row(dictionary.Translate("Job"), cbJob));
      panel.Children.Add(DialogParts.Row(dictionary.Translate("Channels"), lbChannels));
      panel.Children.Add(DialogParts.Row(dictionary.Translate("UseModifiedData"), chkModified));
      panel.Children.Add(DialogParts.Row(dictionary.Translate("CreateNewChannels"), chkCreate));
      panel.Children.Add(DialogParts.OkCancel(this, Accept));
      Content = panel;
      ticked.AddRange(ldData.channelList);
      Loaded += (s, e) =>
      {
        ReadJobs();
        if (dbIndex >= 0 && selectedJobIndex >= 0 && selectedJobIndex < cbJob.Items.Count) cbJob.SelectedIndex = selectedJobIndex;
      };
    }

    private void ReadJobs()
    {
      string ip = cbServer.Text;
      if (string.IsNullOrEmpty(ip)) return;
      DB db = new DB(DB.GetConnectionString(ip, mainData), mainData);
      dbIndex = dbList.FindIndex(d => d.ip == ip);
      if (dbIndex == -1)
      {
        dbList.Add(new DatabaseType { ip = ip, port = mainData.SQLServerName });
        dbIndex = dbList.Count - 1;
      }
      dbList[dbIndex].jobList = db.ReadJobList();
      cbJob.Items.Clear();
      foreach (JobType job in dbList[dbIndex].jobList) cbJob.Items.Add(job.name + " (" + job.startJob + ")");
    }

    private void ShowChannels()
    {
      lbChannels.Items.Clear();
      jobIndex = cbJob.SelectedIndex;
      if (dbIndex < 0 || jobIndex < 0) return;
      DatabaseType database = dbList[dbIndex];
      JobType job = database.jobList[jobIndex];
      DB db = new DB(DB.GetConnectionString(database.ip, mainData), mainData);
      job.unitList = db.ReadUnitList(job.identifier, dictionary);
      foreach (UnitType unit in job.unitList)
      {
        unit.channelList = db.ReadChannelList(job.identifier, unit.connection, dictionary) ?? new List<ChannelType>();
        foreach (ChannelType channel in unit.channelList)
        {
          ChannelViewType view = new ChannelViewType
          {
            serverIp = database.ip, serverPort = database.port, jobName = job.name, identifier = job.identifier,
            unitConnection = unit.connection, unitName = unit.name, unitNameUser = unit.nameUser,
            channelName = channel.name, channelNameUser = channel.nameUser,
            channelUnitName = channel.unitOrigin, channelUnitNameUser = channel.unitOrigin
          };
          CheckBox item = new CheckBox { Content = unit.nameUser + " / " + channel.nameUser, Tag = view };
          item.IsChecked = ticked.Any(t => t.unitConnection == view.unitConnection && t.channelName == view.channelName);
          item.Checked += (s, e) => { ticked.RemoveAll(t => t.unitConnection == view.unitConnection && t.channelName == view.channelName); ticked.Add(view); };
          item.Unchecked += (s, e) => ticked.RemoveAll(t => t.unitConnection == view.unitConnection && t.channelName == view.channelName);
          lbChannels.Items.Add(item);
        }
      }
    }

    private bool Accept()
    {
      if (dbIndex < 0 || jobIndex < 0) return false;
      JobType job = dbList[dbIndex].jobList[jobIndex];
      List<ChannelViewType> chosen = ticked.Where(t => t.identifier == job.identifier).ToList();
      if (chosen.Count == 0) return false;
      foreach (UnitType unit in job.unitList)
        foreach (ChannelType channel in unit.channelList)
          channel.isSelected = chosen.Any(c => c.unitConnection == unit.connection && c.channelName == channel.name);
      ldData.channelList = chosen;
      return true;
    }

    public bool ShowWindow(out int selectedDbIndex, out int selectedJobIndex, out bool useModifiedData, out bool createNewChannels)
    {
      bool ok = ShowDialog() == true;
      selectedDbIndex = ok ? dbIndex : -1;
      selectedJobIndex = ok ? jobIndex : -1;
      useModifiedData = chkModified.IsChecked == true;
      createNewChannels = chkCreate.IsChecked == true;
      return ok;
    }
  }
}
