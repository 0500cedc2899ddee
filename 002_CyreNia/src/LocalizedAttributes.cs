using System;
using System.ComponentModel;
using CyreNia.Localization;

namespace CyreNia
{
    /// <summary>
    /// Properties for forms fields must be public if we want to use them in Xaml using binding
    /// Classes, types and properties dont need to localized, but variables usually do.
    /// Use atrributes to look up variables in a localized resource file
    /// </summary>
    /// <example title="In the Xaml, specifying the Atrributes used to determine the name and description">
    /// Header="Label.FrequencyPropertyName" 
    /// ToolTip="Tip.FrequencyPropertyDescription" />
    /// </example>
    /// <example title="The variable lookup is done by the parameter in the attribute definition">
    /// [LocalizedDescription("SplineTable.Shape.PropertyDescription")]
    /// public double Shape {
    /// </example>
    [AttributeUsage(AttributeTargets.All)]
    internal class LocalizedDescriptionAttribute : DescriptionAttribute
    {
        /// <summary>
        /// Runs once per attribute instance while the constructor runs, so a missing key must not
        /// throw; it yields an empty description instead.
        /// </summary>
        private static string Localize(string key)
        {
            string localizedString = string.Empty;
            try
            {
                localizedString = UIStrings.ResourceManager.GetString(key);
            }
            catch
            {
                //no translation available
            }
            // A null or whitespace-only resource value is normalised to an empty string, so
            // callers never see null.
            return string.IsNullOrWhiteSpace(localizedString) == false ? localizedString : string.Empty;

        }

        public LocalizedDescriptionAttribute(string key)
            : base(Localize(key))
        {

        }
    }

    [AttributeUsage(AttributeTargets.All)]
    internal class LocalizedDisplayAttribute : DisplayNameAttribute
    {
        /// <summary>
        /// Same lookup as the description attribute; a missing or blank key gives an empty display
        /// name rather than the key itself.
        /// </summary>
        private static string Localize(string key)
        {
            string localizedString = string.Empty;
            try
            {
                localizedString = UIStrings.ResourceManager.GetString(key);
            }
            catch
            {
                //no translation available
            }
            return string.IsNullOrWhiteSpace(localizedString) == false ? localizedString : string.Empty;

        }
        public LocalizedDisplayAttribute(string key)
            : base(Localize(key))
        {

        }
    }
}
