// Stand-in for dmslib (outside DMS code, not in the repo): the text format of exported data: separators,
// date format and header line, from the export options.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace dmslib
{
  public class ExportData
  {
    private readonly DataExportOptionsType options;

    public ExportData(MainData mainData, DataExportOptionsType options)
    {
      this.options = options ?? new DataExportOptionsType(mainData);
    }

    public string DataSeparator() { return options.Separator; }

    public string DecimalSeparator() { return options.DecimalSeparator; }

    /// <summary>The format in which the views write times into their tables (the culture's general format).</summary>
    public string DateTimeFormatDefault()
    {
      DateTimeFormatInfo f = CultureInfo.CurrentCulture.DateTimeFormat;
      return f.ShortDatePattern + " " + f.LongTimePattern;
    }

    public string ConvertDateTimeFormat(DateTime dateTime)
    {
      return dateTime.ToString(options.DateTimeFormat, CultureInfo.InvariantCulture);
    }

    public string GetChannelNamesString(List<string> names)
    {
      return string.Join(options.Separator, names) + options.Separator;
    }
  }
}
