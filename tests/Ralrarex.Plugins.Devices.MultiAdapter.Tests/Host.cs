using Autofac;
using Caliburn.Micro;
using Lorsavo.MultiAdapter.Simulation;
using Ralrarex.Common.Configuration;
using Ralrarex.Common.Devices;
using Ralrarex.Common.Flex.Protocol;
using Ralrarex.Common.Notifications;
using Ralrarex.Common.Resources;
using Ralrarex.Common.Utils;
using Ralrarex.Visuals.UserControls.ViewModels;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Ralrarex.Plugins.Devices.MultiAdapter.Tests;

/// <summary>The host's container with the plug-in's Installer, on a fresh adapter stand-in.</summary>
public sealed class Host : IDisposable
{
    public Host()
    {
        SimulatedAdapter.Plugged.Clear();
        SimulatedAdapter.Plugged.Add(Adapter);
        var builder = new ContainerBuilder();
        builder.RegisterType<EventAggregator>().As<IEventAggregator>().SingleInstance();
        builder.RegisterInstance(Windows).As<IWindowManager>();
        builder.RegisterType<DeviceManager>().AsSelf().As<IDeviceManager>().SingleInstance();
        builder.RegisterType<ItemSelectorNavigator>().AsSelf().As<IItemSelectorNavigator>().SingleInstance();
        builder.RegisterType<FlexProtocolFactory>().As<IFlexProtocolFactory>();
        builder.RegisterType<ResourceManager>().As<IResourceManager>();
        builder.RegisterType<NotificationService>().As<INotificationService>();
        builder.RegisterType<ConfigurationService>().As<IConfigurationService>();
        builder.RegisterModule(new Installer());
        Container = builder.Build();
        Devices = Container.Resolve<DeviceManager>();
    }

    public SimulatedAdapter Adapter { get; } = new("COM3", "COM4", "USB\\VID_2825&PID_0324\\1");
    public WindowManager Windows { get; } = new();
    public IContainer Container { get; }
    public DeviceManager Devices { get; }
    public static CompositeUsbComPortParameters Ports => new() { ComPort1 = "COM3", ComPort2 = "COM4" };

    public IDeviceFactory Factory(DeviceTypeTag tag) =>
        Container.Resolve<IEnumerable<IDeviceFactory>>().Single(f => f.Description.Tags.Contains(tag));

    public static async Task<bool> Eventually(Func<bool> condition, int timeoutMs = 5000)
    {
        for (var waited = 0; !condition() && waited < timeoutMs; waited += 50) await Task.Delay(50);
        return condition();
    }

    public void Dispose()
    {
        foreach (var device in Devices.Devices.ToList()) Devices.Disconnect(device).Wait();
        Container.Dispose();
    }
}

/// <summary>A timer that ticks when the test says so.</summary>
public class ManualTimer : ITimer
{
    public double IntervalMs { get; set; }
    public bool Running { get; private set; }
    public event EventHandler<ElapsedEventArgs> Elapsed;
    public void Start() => Running = true;
    public void Stop() => Running = false;
    public void Dispose() => Running = false;
    public void Tick() => Elapsed?.Invoke(this, new ElapsedEventArgs(DateTime.Now));
}
