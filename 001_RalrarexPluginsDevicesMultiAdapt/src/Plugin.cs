/*
 * Describes the plugin to the host. The display name and unique name share one constant, and the
 * version is 1.0; Dispose and OnLoaded do nothing.
 */
using Ralrarex.Common.MultiAdapter;
using Ralrarex.Common.PluginInterfaces;
using Ralrarex.Common.PluginInterfaces.IoLinkMaster;

#nullable enable
namespace Ralrarex.Plugins.Devices.MultiAdapter
{
    public class Plugin : IPlugin
    {
        /// <summary>
        /// Being internal, it is visible to other classes in this assembly as well.
        /// </summary>
        internal const string StaticPluginUniqueName = "USB-C Flex Adapter";

        public string PluginDisplayName
        {
            get => StaticPluginUniqueName;
        }

        public string PluginUniqueName
        {
            get => StaticPluginUniqueName;
        }

        public int PluginMajorVersion
        {
            get => 1;
        }

        public int PluginMinorVersion
        {
            get => 0;
        }

        public void Dispose()
        {
        }

        public void OnLoaded()
        {
        }
    }
}
