// Stand-in for dmslib (outside DMS code, not in the repo): the dialog that lists the jobs of the known servers
// and lets the user pick one, placed at (x, y).
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using dct;

namespace dmslib
{
  public class ReadDatabases : Window
  {
    private readonly List<DatabaseType> databases;
    private readonly ListBox lbJobs = new ListBox { Width = 420, Height = 260 };

    public ReadDatabases(List<DatabaseType> databases, List<ServerIpAndPortType> servers, MainData mainData, LngDictionary dictionary, double x, double y)
    {
      this.databases = databases;
      DialogParts.NewDialog(this, dictionary.Translate("SelectJob"));
      WindowStartupLocation = WindowStartupLocation.Manual;
      Left = x;
      Top = y;
      foreach (ServerIpAndPortType server in servers)
      {
        DB db = new DB(DB.CreateConnectionString(server.ip, server.port, mainData.SQLAdminName, mainData.SQLAdminPassword), mainData);
        DatabaseType database = new DatabaseType { ip = server.ip, port = server.port, jobList = db.ReadJobList() };
        databases.Add(database);
        for (int j = 0; j < database.jobList.Count; j++)
          lbJobs.Items.Add(new ListBoxItem { Content = server.ip + ": " + database.jobList[j].name + " (" + database.jobList[j].startJob + ")", Tag = new[] { databases.Count - 1, j } });
      }
      StackPanel panel = new StackPanel { Margin = new Thickness(6) };
      panel.Children.Add(lbJobs);
      panel.Children.Add(DialogParts.OkCancel(this, () => lbJobs.SelectedItem != null));
      Content = panel;
    }

    /// <summary>The servers read; the indexes point at the job chosen, or are -1.</summary>
    public List<DatabaseType> ShowWindow(Window owner, ref int dbIndex, ref int jobIndex)
    {
      Owner = owner;
      dbIndex = -1;
      jobIndex = -1;
      if (ShowDialog() == true && lbJobs.SelectedItem is ListBoxItem item)
      {
        int[] index = (int[])item.Tag;
        dbIndex = index[0];
        jobIndex = index[1];
      }
      return databases;
    }
  }
}
