// DMS.Example -dmsconfig=<DMS config file> [-service=<dmsCloudService address>]
// Opens the DMS main window as the dialogs need it, shows the licence request dialog, then exports
// the finished (offline) jobs that the local dmsCloudService knows.
using System;
using System.Linq;
using System.Windows;
using CloudService;
using dmslib;

namespace DMS.Example
{
  public static class Program
  {
    [STAThread]
    public static void Main(string[] args)
    {
      string config = Arg(args, "-dmsconfig=", null);
      string service = Arg(args, "-service=", "http://localhost:7001/");
      MainData mainData = config != null ? new SaveLoadMainData().Load(config) : new MainData { mainDirectoryPath = AppDomain.CurrentDomain.BaseDirectory };

      Application app = new Application { ShutdownMode = ShutdownMode.OnExplicitShutdown };
      app.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("pack://application:,,,/DMS;component/DMSButtonStyles.xaml") });
      app.Startup += async (s, e) =>
      {
        MainWindow main = new MainWindow(mainData);
        main.Show();
        new BuyLicense(mainData.mainDirectoryPath).ShowDialog();

        CloudExport cloudExport = new CloudExport(service);
        var offlineJobs = (await cloudExport.GetJobsAsync()).Where(j => j.StartTime.HasValue && j.StopTime.HasValue).ToList();
        new ExportOfflineJobs(cloudExport, mainData, offlineJobs, new dct.LngDictionary(app.Resources)).ShowDialog();
        app.Shutdown();
      };
      app.Run();
    }

    private static string Arg(string[] args, string prefix, string fallback)
    {
      string arg = args.FirstOrDefault(a => a.StartsWith(prefix));
      return arg != null ? arg.Substring(prefix.Length) : fallback;
    }
  }
}
