// Stand-in for dmslib (outside DMS code, not in the repo): number rounding and parsing for display.
using System;
using System.Globalization;

namespace dmslib
{
  public static class ConvertDouble
  {
    /// <summary>value rounded to the given number of significant digits.</summary>
    public static double ToDouble(double value, int importantDigits)
    {
      if (value == 0 || double.IsNaN(value) || double.IsInfinity(value)) return value;
      int digits = Math.Max(1, importantDigits);
      double scale = Math.Pow(10, Math.Floor(Math.Log10(Math.Abs(value))) + 1 - digits);
      return Math.Round(value / scale) * scale;
    }

    public static string ToString(double value, int importantDigits)
    {
      return ToDouble(value, importantDigits).ToString("G" + Math.Max(1, importantDigits), CultureInfo.CurrentCulture);
    }

    /// <summary>Parses text written with either a point or a comma as decimal separator.</summary>
    public static bool TryConvertToDouble(string text, out double value)
    {
      return double.TryParse((text ?? "").Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
    }
  }
}
