// Stand-in for dmslib.MainData (outside DMS code, not in the repo): the DMS configuration that the
// programs read. SaveLoadMainData reads and writes it as XML (the file DMS passes with -dmsconfig).
using System;

namespace dmslib
{
  public class MainData
  {
    public string mainDirectoryPath = "";
    public string configFolder = Globals.configFolder;
    public string logFolder = "log";
    public string licenseFilename = "license.lic";
    public string language = "en";
    public string LSTempFolder = "temp";
    public string myIp = "127.0.0.1";
    public string roleInSystem = RoleInSystem.PrimaryServer;
    public int ChartRenderOption = 0;

    // Database server: host name or address, then the port (the slot where DMS kept its SQL
    // Server instance name), the login and the database.
    public string SQLServerName = "5432";
    public string SQLAdminName = "dmsdesktop";
    public string SQLAdminPassword = "dmsdesktop";
    public string SQLDatabaseName = "dmsdesktop";
  }
}
