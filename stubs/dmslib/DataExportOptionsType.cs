// Stand-in for dmslib (outside DMS code, not in the repo): the export options of DMS, kept as XML in
// exportoptions.xml of the config folder; a missing file gives the defaults.
using System.IO;
using System.Xml.Serialization;

namespace dmslib
{
  public class DataExportOptionsType
  {
    public enum SettingsType
    {
      Main,
      Job
    }

    /// <summary>Significant digits of the values that the programs show.</summary>
    public int DigitsPrograms = 4;
    /// <summary>Significant digits of exported values.</summary>
    public int DigitsExport = 6;
    public string Separator = ";";
    public string DecimalSeparator = ".";
    public string DateTimeFormat = "yyyy-MM-dd HH:mm:ss.fff";
    /// <summary>Rows read into the data table are also written out as they come.</summary>
    public bool exportCSV = false;
    public bool exportTXT = false;
    public bool copyClipboard = false;

    public DataExportOptionsType() { }

    public DataExportOptionsType(MainData mainData) : this(mainData, SettingsType.Main) { }

    public DataExportOptionsType(MainData mainData, SettingsType type)
    {
      string file = Filepath(mainData);
      if (!File.Exists(file)) return;
      using (FileStream fs = File.OpenRead(file))
      {
        DataExportOptionsType saved = (DataExportOptionsType)new XmlSerializer(typeof(DataExportOptionsType)).Deserialize(fs);
        DigitsPrograms = saved.DigitsPrograms;
        DigitsExport = saved.DigitsExport;
        Separator = saved.Separator;
        DecimalSeparator = saved.DecimalSeparator;
        DateTimeFormat = saved.DateTimeFormat;
        exportCSV = saved.exportCSV;
        exportTXT = saved.exportTXT;
        copyClipboard = saved.copyClipboard;
      }
    }

    public static string Filepath(MainData mainData)
    {
      return Path.Combine(mainData.mainDirectoryPath, mainData.configFolder, "exportoptions.xml");
    }
  }
}
