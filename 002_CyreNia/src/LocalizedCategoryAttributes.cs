using System;
using System.ComponentModel;
using CyreNia.Localization;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

namespace CyreNia
{
    /// <summary>
    /// A property grid category named by a UIStrings key; an unknown key shows the key itself.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    internal class LocalizedCategoryAttribute : CategoryAttribute
    {
        public LocalizedCategoryAttribute(string key)
            : base(key)
        {
        }

        protected override string GetLocalizedString(string value)
        {
            return LocalizedCategoryOrderAttribute.Localize(value);
        }
    }

    /// <summary>
    /// The place of a category, named by a UIStrings key, among a class's categories in a property
    /// grid.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    internal class LocalizedCategoryOrderAttribute : CategoryOrderAttribute
    {
        public LocalizedCategoryOrderAttribute(string key, int order)
            : base(Localize(key), order)
        {
        }

        internal static string Localize(string key)
        {
            string localizedString = null;
            try
            {
                localizedString = UIStrings.ResourceManager.GetString(key);
            }
            catch
            {
            }
            return string.IsNullOrWhiteSpace(localizedString) ? key : localizedString;
        }
    }
}
