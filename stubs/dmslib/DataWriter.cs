// Stand-in for dmslib (outside DMS code, not in the repo): the running export of table rows as they are
// read: CSV and TXT append each row to DataViewer_<date>.csv/.txt in the user's documents; the
// clipboard writer gathers the fields of a record and puts the record on the clipboard at its end.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows;

namespace dmslib
{
  public class DataWriter
  {
    public enum Kind { CSV, TXT, Clipboard }

    private readonly Kind kind;
    private readonly List<string> record = new List<string>();
    private readonly StringBuilder clipboard = new StringBuilder();

    public DataWriter(Kind kind)
    {
      this.kind = kind;
    }

    public string Filepath
    {
      get
      {
        string ext = kind == Kind.CSV ? ".csv" : ".txt";
        return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "DataViewer_" + DateTime.Now.ToString("yyyyMMdd") + ext);
      }
    }

    private string Separator { get { return kind == Kind.CSV ? ";" : "\t"; } }

    /// <summary>A whole row at once (CSV, TXT).</summary>
    public void WriteDataRow(string[] values)
    {
      File.AppendAllText(Filepath, string.Join(Separator, values) + Environment.NewLine, Encoding.UTF8);
    }

    /// <summary>Starts a record.</summary>
    public void WriteDataRow(bool start)
    {
      record.Clear();
    }

    public void WriteDataRow(int id) { record.Add(id.ToString(CultureInfo.InvariantCulture)); }

    public void WriteDataRow(DateTime dateTime) { record.Add(dateTime.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)); }

    public void WriteDataRow(bool isValue, string value) { record.Add(value); }

    /// <summary>Ends the record: the records so far go to the clipboard, one line each.</summary>
    public void WriteDataRow()
    {
      clipboard.AppendLine(string.Join("\t", record));
      record.Clear();
      string text = clipboard.ToString();
      if (Application.Current != null) Application.Current.Dispatcher.Invoke(() => Clipboard.SetText(text));
    }
  }
}
