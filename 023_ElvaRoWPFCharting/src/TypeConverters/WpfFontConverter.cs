/*
 * Converts WpfFont values to and from text such as "MyFamily; BOLD; ITALIC; 12", and lets property
 * grids expand a font into its properties sorted by name. The public helper methods mirror the
 * overrides but take no context. Every string-to-font path goes through ParseFont with the
 * invariant culture, so the culture argument of the overrides plays no part in parsing.
 */
using System;
using System.Linq;
using System.Windows;
using System.ComponentModel;
using System.Globalization;
using ElvaRo.WPF.Charting.TypeConverters;

using System;
using System.Linq;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

using ElvaRo.WPF.Charting;

namespace ElvaRo.WPF.Charting.TypeConverters
{
  class WpfFontConverter : TypeConverter
  {
    public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
    {
      // An empty sort order makes Sort arrange the properties alphabetically by name.
      return TypeDescriptor.GetProperties(value.GetType(), attributes).Sort(new string[0]);
    }

    public override bool GetPropertiesSupported(ITypeDescriptorContext context)
    {
      return true;
    }

    public bool CanConvertToType(Type destinationType)
    {
      // WpfFont and string both count as convertible, in either direction.
      if ((destinationType == typeof(ElvaRo.WPF.Charting.WpfFont)) ||
        (destinationType == typeof(string)))
      {
        return true;
      }
      // Other types fall back to the base converter with no context.
      return base.CanConvertTo(null, destinationType);
    }

    public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
    {
      return CanConvertToType(destinationType);
    }

    public bool CanConvertFromType(Type sourceType)
    {
      if ((sourceType == typeof(ElvaRo.WPF.Charting.WpfFont)) ||
        (sourceType == typeof(string)))
      {
        return true;
      }
      return base.CanConvertFrom(null, sourceType);
    }

    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
    {
      return CanConvertFromType(sourceType);
    }

    public object ConvertToType(object value, Type destinationType)
    {
      if ((value is ElvaRo.WPF.Charting.WpfFont) && (destinationType == typeof(string)))
      {
        return (value as ElvaRo.WPF.Charting.WpfFont).ToString();
      }
      if ((value is string) && (destinationType == typeof(ElvaRo.WPF.Charting.WpfFont)))
      {
        // This path always parses with the invariant culture, as ConvertFrom does.
        return ParseFont((value as string), System.Globalization.CultureInfo.InvariantCulture);
      }
      // Any other pairing is handled by the base ConvertTo without a context.
      return base.ConvertTo(value, destinationType);
    }

    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
      if ((value is ElvaRo.WPF.Charting.WpfFont) && (destinationType == typeof(string)))
      {
        ElvaRo.WPF.Charting.WpfFont wpffont = value as ElvaRo.WPF.Charting.WpfFont;
        // Bold is read through its property but italic through its field and size through SizeInternal (the m_dFontSize field), and the size uses
        // the invariant culture so the text parses back with ParseFont under any culture.
        return wpffont.m_ffWpfFontFamily.ToString() + (wpffont.Bold ? "; BOLD" : "") + (wpffont.m_bItalic ? "; ITALIC" : "") + "; " + wpffont.SizeInternal.ToString(CultureInfo.InvariantCulture);
      }
      if ((value is string) && (destinationType == typeof(ElvaRo.WPF.Charting.WpfFont)))
      {
        return ParseFont((value as string), System.Globalization.CultureInfo.InvariantCulture);
      }
      return base.ConvertTo(context, culture, value, destinationType);
    }

    /// <summary>
    /// Strings are parsed; other values go to the base ConvertFrom, which has no context.
    /// </summary>
    public object ConvertFromObject(object value)
    {
      if (value is string)
      {
        return ParseFont((value as string), System.Globalization.CultureInfo.InvariantCulture);
      }
      return base.ConvertFrom(value);
    }

    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
      if (value is string)
      {
        // The size is read with the invariant culture, matching the text written by ConvertTo.
        return ParseFont((value as string), System.Globalization.CultureInfo.InvariantCulture);
      }
      return base.ConvertFrom(context, culture, value);
    }

    private static object ParseFont(string text, CultureInfo culture)
    {
      // Part 0 is the family name and is passed on untrimmed.
      string[] array = text.Split(new char[]
      {
        ';'
      });
      // Text without a semicolon is passed whole to the single-argument WpfFont constructor.
      if (1 < array.Length)
      {
        int partCount = array.Length;
        bool isBold = false;
        bool isItalic = false;
        string sizeText = null;
        for (int i = 1; i < partCount; i++)
        {
          string fontPart = array[i].Trim();
          // Later parts are trimmed, and a part containing any digit becomes the size text, with
          // the last such part winning.
          if (fontPart.Contains('0') || fontPart.Contains('1') || fontPart.Contains('2') ||
            fontPart.Contains('3') || fontPart.Contains('4') || fontPart.Contains('5') ||
            fontPart.Contains('6') || fontPart.Contains('7') || fontPart.Contains('8') ||
            fontPart.Contains('9'))
            sizeText = fontPart;
          else if (2 <= fontPart.Length)
          {
            // Only the first two letters matter, case-insensitively, so "Bo" or "BOLDER" both set
            // bold. Any other option throws NotSupportedException, while parts shorter than two
            // characters, like the empty part after a trailing semicolon, are skipped.
            string prefix = fontPart.Substring(0, 2);
            if (prefix.Equals("IT", StringComparison.InvariantCultureIgnoreCase))
              isItalic = true;
            else if (prefix.Equals("BO", StringComparison.InvariantCultureIgnoreCase))
              isBold = true;
            else
              throw new NotSupportedException("unknown wpf font options: " + prefix + "; only 'ITALIC' and 'BOLD' options are currently supported.");
          }
        }
        // Without a size part the font gets 12; otherwise FontSizeConverter reads the size text,
        // so "MyFamily; BOLD; 14" yields size 14, bold and not italic.
        double fontSize = 12.0;
        if (sizeText != null)
          fontSize = (double)new FontSizeConverter().ConvertFrom(null, culture, sizeText);
        // The raw size text is passed along with the parsed size.
        return new ElvaRo.WPF.Charting.WpfFont(array[0], fontSize, sizeText, isItalic, isBold);
      }
      else
        return new ElvaRo.WPF.Charting.WpfFont(text);
    }
  }
}
