// Stand-in for dmslib (outside DMS code, not in the repo): asks where to export; a .txt file gets tab
// separated fields, a .csv file the separator of the export options.
using System.IO;
using Microsoft.Win32;
using dct;

namespace dmslib
{
  public class DMSSafeFileDialog
  {
    private readonly LngDictionary dictionary;
    private readonly MainData mainData;

    public DMSSafeFileDialog(LngDictionary dictionary, MainData mainData)
    {
      this.dictionary = dictionary;
      this.mainData = mainData;
    }

    public bool ShowWindow(string defaultName, out string fileName, out DataExportOptionsType options)
    {
      options = new DataExportOptionsType(mainData);
      SaveFileDialog dlg = new SaveFileDialog { FileName = defaultName, DefaultExt = ".csv", Filter = "CSV (*.csv)|*.csv|Text (*.txt)|*.txt", Title = dictionary.Translate("Export") };
      if (dlg.ShowDialog() != true)
      {
        fileName = "";
        return false;
      }
      fileName = dlg.FileName;
      if (Path.GetExtension(fileName).ToLowerInvariant() == ".txt") options.Separator = "\t";
      return true;
    }
  }
}
