using System.Globalization;
using System.Resources;

namespace CyreNia.Properties
{
    /// <summary>
    /// The file extension and file dialog filters of projects and profiles.
    /// </summary>
    internal static class Resources
    {
        private static ResourceManager resourceManager;

        internal static ResourceManager ResourceManager =>
            resourceManager ?? (resourceManager = new ResourceManager("CyreNia.Properties.Resources", typeof(Resources).Assembly));

        internal static CultureInfo Culture { get; set; }

        /// <summary>The extension of a project file, with its dot.</summary>
        internal static string Application_Ext => ResourceManager.GetString(nameof(Application_Ext), Culture);

        internal static string ProjectFileDialog_Ext_Filter => ResourceManager.GetString(nameof(ProjectFileDialog_Ext_Filter), Culture);

        internal static string ProfileFileDialog_Ext_Filter => ResourceManager.GetString(nameof(ProfileFileDialog_Ext_Filter), Culture);
    }
}
