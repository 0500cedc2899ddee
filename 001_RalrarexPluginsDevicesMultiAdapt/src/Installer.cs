/*
 * Registers the multi-adapter plugin's services with an Autofac container and adds this assembly
 * to Caliburn.Micro's assembly source. Three singleton device factories are registered, all of the
 * same class. They differ only in tags, initial protocol and display name. The firmware update
 * handler and checker both search for firmware in the directory of the executing assembly.
 */
using System.Reflection;
using Autofac;
using Ralrarex.Common.App;
using Ralrarex.Common.Devices;
using Ralrarex.Common.PluginInterfaces;
using Ralrarex.Plugins.Devices.MultiAdapter.Groups;
using Caliburn.Micro;
using Path = System.IO.Path;

namespace Ralrarex.Plugins.Devices.MultiAdapter;

public class Installer : PluginInstaller
{
    protected override void Load(ContainerBuilder builder)
    {
        // Caliburn.Micro locates views for view models only in assemblies listed in
        // AssemblySource, so the plugin's own views need this entry.
        AssemblySource.Instance.Add(Assembly.GetAssembly(typeof(Installer)));

        builder
            .RegisterType<Plugin>()
            .AsImplementedInterfaces()
            .OnlyIf(IsActive<Plugin>)
            .SingleInstance();

        builder
            .RegisterType<DeviceFactoryPro>()
                .As<IDeviceFactory>()
                .As<DeviceFactoryPro>()
                .WithParameter("tags", new DeviceTypeTag[1])
                .WithParameter("initialProtocol", InitialProtocol.Unchanged)
                .WithParameter("displayName", "USB-C Flex Adapter")
            .SingleInstance();

        builder
            .RegisterType<DeviceFactoryPro>()
                .As<IDeviceFactory>()
                .WithParameter("tags", new[] { DeviceTypeTag.IoLink })
                .WithParameter("initialProtocol", InitialProtocol.IoLink)
                .WithParameter("displayName", "USB-C Flex Adapter - IO-Link")
            .SingleInstance();

        builder
            .RegisterType<DeviceFactoryPro>()
                .As<IDeviceFactory>()
                .WithParameter("tags", new[] { DeviceTypeTag.Flex })
                .WithParameter("initialProtocol", InitialProtocol.Flex)
                .WithParameter("displayName", "USB-C Flex Adapter - Flex")
            .SingleInstance();


        builder
            .RegisterType<MultiAdapterClientFactory>()
            .As<IMultiAdapterClientFactory>()
            .SingleInstance();

        builder
            .RegisterType<CommunicationModeViewModel>()
            .As<IGroupContentViewModel>()
            .SingleInstance();

        // GetDirectoryName returns null for a root path, and the empty-string fallback is then
        // passed to both firmware services.
        var firmwareSearchPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? string.Empty;
        // Handler and checker are not marked SingleInstance, so Autofac creates a new one for each
        // resolution.
        builder.RegisterType<FirmwareUpdate.FirmwareUpdateHandler>()
            .As<IFirmwareUpdateHandler>()
            .WithParameter("firmwareSearchPath", firmwareSearchPath);
        builder.RegisterType<FirmwareUpdate.FirmwareUpdateChecker>()
            .As<IFirmwareUpdateChecker>()
            .WithParameter("firmwareSearchPath", firmwareSearchPath);
    }
}
