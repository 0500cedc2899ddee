// Stand-in for dmslib (outside DMS code, not in the repo): date and time as SQL text.
using System;
using System.Globalization;

namespace dmslib
{
  public static class DateTimeFunction
  {
    private const string SqlFormat = "yyyy-MM-dd HH:mm:ss.fff";

    public static string ConvertToSqlFormat(DateTime dateTime)
    {
      return dateTime.ToString(SqlFormat, CultureInfo.InvariantCulture);
    }

    public static bool ParseFromSQLFormat(string text, out DateTime dateTime)
    {
      return DateTime.TryParseExact(text, new[] { SqlFormat, "yyyy-MM-dd HH:mm:ss", "yyyy-MM-ddTHH:mm:ss.fff", "yyyy-MM-ddTHH:mm:ss" },
        CultureInfo.InvariantCulture, DateTimeStyles.None, out dateTime);
    }
  }
}
