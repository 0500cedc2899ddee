using ElvaRo.WinForms.Charting.Titles;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System;

namespace ElvaRo.WinForms.Charting.TypeConverters
{
    class WpfFontTypeConverter : TypeConverter
    {     
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            // Sorting with an empty name list orders the properties alphabetically. Throws if
            // value is null.
            return System.ComponentModel.TypeDescriptor.GetProperties(value.GetType(), attributes).Sort(new string[] { });
        }

        public override bool GetPropertiesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        /// <summary>
        /// Checks if can convert to wanted type.
        /// </summary>
        public bool CanConvertTo(Type destinationType)
        {
            if (destinationType == typeof(WpfFont) || destinationType == typeof(string))
                return true;
            return base.CanConvertTo(null, destinationType);
        }

        /// <summary>
        /// Checks if can convert to wanted type.
        /// </summary>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return CanConvertTo(destinationType);
        }

        /// <summary>
        /// Checks if can convert from wanted type.
        /// </summary>
        public bool CanConvertFrom(Type destinationType)
        {
            if (destinationType == typeof(WpfFont) || destinationType == typeof(string))
                return true;
            return base.CanConvertFrom(null, destinationType);
        }

        /// <summary>
        /// Checks if can convert from wanted type.
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return CanConvertFrom(sourceType);
        }

        /// <summary>
        /// Convertion.
        /// </summary>
        public object ConvertTo(object value, Type destinationType)
        {
            if (value is WpfFont && destinationType == typeof(string))
            {
                return (value as WpfFont).ToString();
            }
            if (value is string && destinationType == typeof(WpfFont))
            {
                return CreateWpfFont(value as string, CultureInfo.InvariantCulture);
            }
            return base.ConvertTo(value, destinationType);
        }

        /// <summary>
        /// Convertion.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value is WpfFont && destinationType == typeof(string))
            {
                WpfFont wpfFont = (value as WpfFont);
                // Family, bold and size are read through the properties, italic from its field; the
                // size is formatted with the invariant culture.
                return wpfFont.Family.ToString() + (wpfFont.Bold ? ", Bold" : "") + (wpfFont.m_bItalic ? ", Italic" : "") + ", " + wpfFont.Size.ToString(CultureInfo.InvariantCulture);
            }
            if (value is string && destinationType == typeof(WpfFont))
            {
                return CreateWpfFont(value as string, CultureInfo.InvariantCulture);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// Convertion.
        /// </summary>
        public object ConvertFrom(object value)
        {
            if (value is string)
            {
                return CreateWpfFont(value as string, CultureInfo.InvariantCulture);
            }
            return base.ConvertFrom(value);
        }

        /// <summary>
        /// Convertion.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
            {
                return CreateWpfFont(value as string, culture);
            }
            return base.ConvertFrom(context, culture, value);
        }

        static object CreateWpfFont(string fontString, CultureInfo culture)
        {
            // Text is split on ';'. A string without a semicolon goes whole to the single-argument
            // WpfFont constructor.
            string[] parts = fontString.Split(';');
            if (1 < parts.Length)
            {
                int partsCount = parts.Length;
                bool italic = false;
                bool bold = false;
                string sizeCandidate = null;
                for (int i = 1; i < partsCount; i++)
                {
                    string part = parts[i].Trim();
                    // Any part containing a digit is treated as the size, so if several parts
                    // contain digits the last one wins.
                    if (
                        part.Contains('0') || part.Contains('1') || part.Contains('2') || part.Contains('3') || part.Contains('4') || part.Contains('5') || part.Contains('6') || part.Contains('7') || part.Contains('8') || part.Contains('9')
                        )
                    {
                        sizeCandidate = part;
                    }
                    else if (2 <= part.Length)
                    {
                        // Only the first two letters are matched, so "Bold", "BOLD" and "Bo" all
                        // set bold; parts shorter than two characters are ignored.
                        string prefix = part.Substring(0, 2);
                        if (prefix.Equals("Bo", StringComparison.InvariantCultureIgnoreCase))
                        {
                            bold = true;
                        }
                        else if (prefix.Equals("It", StringComparison.InvariantCultureIgnoreCase))
                        {
                            italic = true;
                        }
                        else
                        {
                            // Any other style word with no digits stops the whole conversion with
                            // an exception.
                            throw new NotSupportedException("WpfFont style \"" + prefix + "\" not supported.");
                        }
                    }
                }
                // With no digit part the size defaults to 12, for example "Arial; Bold" gives
                // Arial, bold, size 12.
                double size = 12;
                if (sizeCandidate != null)
                    size = (double)new System.Windows.FontSizeConverter().ConvertFrom(null, culture, sizeCandidate);
                return new WpfFont(parts[0], size, sizeCandidate, bold, italic);
            }
            return new WpfFont(fontString);
        }
    }
}
