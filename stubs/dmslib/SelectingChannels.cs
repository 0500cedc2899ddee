// Stand-in for dmslib (outside DMS code, not in the repo): the channel choice of the DataViewer views: a
// server, one of its jobs and the job's channels. The channels ticked, in the order ticked, replace
// ldData.channelList; with yAxisChoice the channels of one measure unit share a Y axis. Cancel on
// an empty channel list asks the view to close (exit).
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using dct;

namespace dmslib
{
  public class SelectingChannels : Window
  {
    private readonly List<DatabaseType> databases;
    private readonly LDData ldData;
    private readonly MainData mainData;
    private readonly LngDictionary dictionary;
    private readonly MyLog myLog;
    private readonly bool yAxisChoice;
    private readonly string previousJobName;
    private readonly ComboBox cbServer = new ComboBox { Width = 200 };
    private readonly ComboBox cbJob = new ComboBox { Width = 300 };
    private readonly ListBox lbChannels = new ListBox { Height = 240, Width = 300 };
    private readonly CheckBox chkModified = new CheckBox();
    private readonly CheckBox chkSave = new CheckBox();
    private readonly List<ChannelViewType> ticked = new List<ChannelViewType>();
    private int dbIndex, jobIndex;

    public SelectingChannels(List<DatabaseType> databases, bool modifiedDataChoice, bool showModifiedData, bool serverChoice, bool yAxisChoice, LDData ldData, MainData mainData,
      int dbIndex, int jobIndex, string primaryServer, List<ServerIpAndPortType> servers, string previousJobName, LngDictionary dictionary, MyLog myLog)
    {
      this.databases = databases ?? new List<DatabaseType>();
      this.ldData = ldData;
      this.mainData = mainData;
      this.dictionary = dictionary;
      this.myLog = myLog;
      this.yAxisChoice = yAxisChoice;
      this.previousJobName = previousJobName;
      this.dbIndex = dbIndex;
      this.jobIndex = jobIndex;
      DialogParts.NewDialog(this, dictionary.Translate("SelectChannels"));
      foreach (string ip in new[] { primaryServer }.Concat((servers ?? new List<ServerIpAndPortType>()).Select(s => s.ip)).Concat(this.databases.Select(d => d.ip))
        .Where(s => !string.IsNullOrEmpty(s)).Distinct())
        cbServer.Items.Add(ip);
      cbServer.IsEnabled = serverChoice;
      cbServer.SelectedItem = dbIndex >= 0 && dbIndex < this.databases.Count ? this.databases[dbIndex].ip : primaryServer;
      if (cbServer.SelectedIndex < 0 && cbServer.Items.Count > 0) cbServer.SelectedIndex = 0;
      chkModified.IsChecked = showModifiedData;
      chkModified.IsEnabled = modifiedDataChoice;
      cbServer.SelectionChanged += (s, e) => ReadJobs(null);
      cbJob.SelectionChanged += (s, e) => ShowChannels();
      StackPanel panel = new StackPanel { Margin = new Thickness(6) };
      panel.Children.Add(DialogParts.Row(dictionary.Translate("Server"), cbServer));
      panel.Children.Add(DialogParts.Row(dictionary.Translate("Job"), cbJob));
      panel.Children.Add(DialogParts.Row(dictionary.Translate("Channels"), lbChannels));
      panel.Children.Add(DialogParts.Row(dictionary.Translate("ShowModifiedData"), chkModified));
      panel.Children.Add(DialogParts.Row(dictionary.Translate("SaveAsDefault"), chkSave));
      panel.Children.Add(DialogParts.OkCancel(this, Accept));
      Content = panel;
      ticked.AddRange(ldData.channelList);
      Loaded += (s, e) => ReadJobs(jobIndex >= 0 && dbIndex >= 0 && dbIndex < this.databases.Count && jobIndex < this.databases[dbIndex].jobList.Count
        ? this.databases[dbIndex].jobList[jobIndex].identifier : null);
    }

    /// <summary>Points a saved channel at the job of its server in the databases read now (the job whose identifier it has, else the server's last job).</summary>
    public static void ChangeIdInChannel(ChannelViewType channel, int index, List<DatabaseType> databases)
    {
      DatabaseType database = databases?.FirstOrDefault(d => d.ip == channel.serverIp);
      if (database == null || database.jobList.Count == 0) return;
      JobType job = database.jobList.FirstOrDefault(j => j.identifier == channel.identifier) ?? database.jobList.Last();
      channel.identifier = job.identifier;
      channel.jobName = job.name;
      channel.orderIndex = index;
    }

    private void ReadJobs(string identifier)
    {
      string ip = cbServer.SelectedItem as string;
      if (string.IsNullOrEmpty(ip)) return;
      dbIndex = databases.FindIndex(d => d.ip == ip);
      if (dbIndex == -1)
      {
        databases.Add(new DatabaseType { ip = ip, port = mainData.SQLServerName });
        dbIndex = databases.Count - 1;
      }
      databases[dbIndex].jobList = new DB(DB.GetConnectionString(ip, mainData), mainData).ReadJobList();
      cbJob.Items.Clear();
      foreach (JobType job in databases[dbIndex].jobList) cbJob.Items.Add(job.name + " (" + job.startJob + ")");
      int index = databases[dbIndex].jobList.FindIndex(j => j.identifier == identifier);
      if (index == -1) index = databases[dbIndex].jobList.FindLastIndex(j => j.name == previousJobName);
      if (index == -1) index = databases[dbIndex].jobList.Count - 1;
      cbJob.SelectedIndex = index;
    }

    private void ShowChannels()
    {
      lbChannels.Items.Clear();
      jobIndex = cbJob.SelectedIndex;
      if (dbIndex < 0 || jobIndex < 0) return;
      DatabaseType database = databases[dbIndex];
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
      JobType job = databases[dbIndex].jobList[jobIndex];
      List<ChannelViewType> chosen = ticked.Where(t => t.identifier == job.identifier).ToList();
      if (chosen.Count == 0) return false;
      List<string> units = chosen.Select(c => c.channelUnitName).Distinct().ToList();
      for (int i = 0; i < chosen.Count; i++)
      {
        chosen[i].orderIndex = i;
        chosen[i].yAxisId = yAxisChoice ? units.IndexOf(chosen[i].channelUnitName) : i;
      }
      ldData.channelList = chosen;
      myLog?.Save("SelectingChannels: " + chosen.Count + " channel(s) of job " + job.name);
      return true;
    }

    public bool ShowWindow(Window owner, ref int dbIndex, ref int jobIndex, ref bool showModifiedData, ref bool saveSettings, ref bool exit)
    {
      Owner = owner;
      bool ok = ShowDialog() == true;
      if (ok)
      {
        dbIndex = this.dbIndex;
        jobIndex = this.jobIndex;
        showModifiedData = chkModified.IsChecked == true;
        saveSettings = chkSave.IsChecked == true;
      }
      exit = !ok && ldData.channelList.Count == 0;
      return ok;
    }
  }
}
