/*
 * Converts WpfFont values to and from a semicolon-separated text form for TypeConverter users.
 * ConvertTo builds the text from the family, the invariant-culture size and optional style tokens.
 * Every string-to-font path goes through ParseWpfFont with the invariant culture, whatever culture
 * is passed in. The Base methods offer the same checks and conversions without a descriptor
 * context, and properties are listed from the value's runtime type.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Globalization;
using System.Linq;

namespace ElvaRo.WPF.Charting
{
  class WpfFontTypeConverter : TypeConverter
  {
    public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, System.Attribute[] attributes)
    {
      return TypeDescriptor.GetProperties(value.GetType(), attributes).Sort(new string[0]);
    }

    public override bool GetPropertiesSupported(ITypeDescriptorContext context)
    {
      return true;
    }

    public bool BaseCanConvertTo(Type destinationType)
    {
      // WpfFont and string are accepted directly; other types fall back to the base converter with
      // no context.
      if ((destinationType == typeof(WpfFont)) || (destinationType == typeof(string))) return true;

      return base.CanConvertTo(null, destinationType);
    }

    public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
    {
      return BaseCanConvertTo(destinationType);
    }

    public bool BaseCanConvertFrom(Type destinationType)
    {
      if ((destinationType == typeof(WpfFont)) || (destinationType == typeof(string))) return true;

      return base.CanConvertFrom(null, destinationType);
    }

    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
    {
      return BaseCanConvertFrom(sourceType);
    }

    public object BaseConvertTo(object value, Type destinationType)
    {
      // Unlike ConvertTo, this path takes the font text from WpfFont.ToString.
      if ((value as WpfFont) != null && destinationType == typeof(string))
      {
        return (value as WpfFont).ToString();
      }
      else if ((value as string) != null && destinationType == typeof(WpfFont))
      {
        return ParseWpfFont(value as string, CultureInfo.InvariantCulture);
      }

      return base.ConvertTo(value, destinationType);
    }

    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
      if ((value as WpfFont) != null && destinationType == typeof(string))
      {
        WpfFont font = (value as WpfFont);
        double Size = font.SizeInternal;
        // Text form is the family, then ";" and the invariant size, then a ";" style token for bold and/or italic.
        // Example: a regular 12 font in Arial gives "Arial;12".
        return font.m_ffWpfFontFamily.ToString() + ";" + Size.ToString(CultureInfo.InvariantCulture) +
          (font.Bold ? ";" + global::tawgm.rbqwg(58398) : "") +
          (font.m_bItalic ? ";" + global::tawgm.rbqwg(58371) : "");
      }
      else if ((value as string) != null && destinationType == typeof(WpfFont))
      {
        return ParseWpfFont(value as string, CultureInfo.InvariantCulture);
      }

      return base.ConvertTo(context, culture, value, destinationType);
    }

    public object BaseConvertFrom(object value)
    {
      if ((value as string) != null)
      {
        return ParseWpfFont(value as string, CultureInfo.InvariantCulture);
      }

      return base.ConvertFrom(value);
    }

    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
      if ((value as string) != null)
      {
        // The size is read with the invariant culture, matching the text written by ConvertTo.
        return ParseWpfFont(value as string, CultureInfo.InvariantCulture);
      }

      return base.ConvertFrom(context, culture, value);
    }

    /// <summary>
    /// The first segment is always the family. A later segment containing any digit is taken as the
    /// size, segments shorter than two characters without digits are skipped, and the rest must
    /// start with one of the two style tokens that ConvertTo writes, compared case-insensitively on
    /// their first two characters, or NotSupportedException is thrown.
    /// </summary>
    private static object ParseWpfFont(string src, CultureInfo culture)
    {
      string[] aStr = src.Split(new[] { ';' });

      // A string without ';' is passed whole to the single-argument WpfFont constructor.
      if (1 < aStr.Length)
      {
        int nCount = aStr.Length;
        bool bItalic = false;
        bool bBold = false;
        string sSize = null;
        double dSize;

        for (int i = 1; i < nCount; i++)
        {
          string sTrimmedStr = aStr[i].Trim();

          // Any digit marks the size segment; when several segments contain digits, the last one
          // wins.
          if (sTrimmedStr.Contains('0') || sTrimmedStr.Contains('1') ||
           sTrimmedStr.Contains('2') || sTrimmedStr.Contains('3') ||
            sTrimmedStr.Contains('4') || sTrimmedStr.Contains('5') ||
             sTrimmedStr.Contains('6') || sTrimmedStr.Contains('7') ||
              sTrimmedStr.Contains('8') || sTrimmedStr.Contains('9'))
            sSize = sTrimmedStr;
          else if (2 <= sTrimmedStr.Length)
          {
            string sTrimmedStr2 = sTrimmedStr.Substring(0, 2);
            if (sTrimmedStr2.Equals(global::tawgm.rbqwg(58398), StringComparison.InvariantCultureIgnoreCase))
              bBold = true;
            else if (sTrimmedStr2.Equals(global::tawgm.rbqwg(58371), StringComparison.InvariantCultureIgnoreCase))
              bItalic = true;
            else throw new NotSupportedException(global::tawgm.rbqwg(58368) + sTrimmedStr2 + global::tawgm.rbqwg(58483));
          }
        }

        // Without a size segment the size is 12; otherwise FontSizeConverter parses the text, so
        // "X;14.5" yields family "X" and size 14.5, and the raw size text is passed along too.
        dSize = 12;
        if (sSize != null)
          dSize = (double)new FontSizeConverter().ConvertFrom(null, culture, sSize);

        return new WpfFont(aStr[0], dSize, sSize, bBold, bItalic);
      }

      return new WpfFont(src);
    }
  }
}
