// The host's part for the MultiAdapter plug-in: builds the container with the plug-in's Installer, resolves
// the factories, and runs the plug-in's jobs as the host would call them, on the adapter stand-in.
using Autofac;
using Caliburn.Micro;
using Lorsavo.MultiAdapter.Simulation;
using Ralrarex.Common.Configuration;
using Ralrarex.Common.Devices;
using Ralrarex.Common.Flex.DeviceDescription;
using Ralrarex.Common.Flex.Devices;
using Ralrarex.Common.Flex.Protocol;
using Ralrarex.Common.Notifications;
using Ralrarex.Common.PluginInterfaces;
using Ralrarex.Common.PluginInterfaces.IoLinkMaster;
using Ralrarex.Common.Resources;
using Ralrarex.Plugins.Devices.MultiAdapter;
using Ralrarex.Plugins.Devices.MultiAdapter.Groups;
using Ralrarex.Visuals.UserControls.ViewModels;

var builder = new ContainerBuilder();
builder.RegisterType<EventAggregator>().As<IEventAggregator>().SingleInstance();
builder.RegisterType<WindowManager>().AsSelf().As<IWindowManager>().SingleInstance();
builder.RegisterType<DeviceManager>().AsSelf().As<IDeviceManager>().SingleInstance();
builder.RegisterType<ItemSelectorNavigator>().As<IItemSelectorNavigator>().SingleInstance();
builder.RegisterType<FlexProtocolFactory>().As<IFlexProtocolFactory>();
builder.RegisterType<ResourceManager>().As<IResourceManager>();
builder.RegisterType<NotificationService>().As<INotificationService>();
builder.RegisterType<ConfigurationService>().As<IConfigurationService>();
builder.RegisterModule(new Installer());
var container = builder.Build();

var plugin = container.Resolve<IPlugin>();
var factories = container.Resolve<IEnumerable<IDeviceFactory>>().ToList();
Console.WriteLine($"Plug-in {plugin.PluginUniqueName} {plugin.PluginMajorVersion}.{plugin.PluginMinorVersion}, factories: "
    + string.Join(", ", factories.Select(f => f.Description.DisplayName)));
container.Resolve<IFirmwareUpdateHandler>();
var devices = container.Resolve<DeviceManager>();
var windows = container.Resolve<WindowManager>();
var navigator = (ItemSelectorNavigator)container.Resolve<IItemSelectorNavigator>();

// Discover adapters.
var found = (await container.Resolve<DeviceFactoryPro>().Discover()).Cast<CompositeUsbComPortParameters>().ToList();
Console.WriteLine("Discovered: " + string.Join(", ", found));

// IO-Link mode: device info, parameters and process data through the port.
var ioLinkFactory = factories.Single(f => f.Description.Tags.Contains(DeviceTypeTag.IoLink));
await devices.ConnectDevice(ioLinkFactory.CreateConnection(found[0]), ioLinkFactory);
var ioLinkApi = (IIoLinkMasterApi)devices.Devices[0].Api;
Console.WriteLine($"IO-Link master: {ioLinkApi.MasterInfo.Name}, firmware {ioLinkApi.DeviceInfo.FirmwareVersion}, serial {ioLinkApi.DeviceInfo.SerialNumber}");
var port = (PortApiBase)ioLinkApi.PortApis.Single();
port.PdiByteCount = 2;
port.PdoByteCount = 1;
ioLinkApi.CyclicTask();
port.WriteParameter(0x18, 0, System.Text.Encoding.ASCII.GetBytes("line 4"));
port.SetProcessDataOut(new byte[] { 0x01 });
ioLinkApi.CyclicTask();
Console.WriteLine($"Port {port.OperationalState}: product '{System.Text.Encoding.ASCII.GetString(port.ReadParameter(0x12, 0, 0))}', "
    + $"tag '{System.Text.Encoding.ASCII.GetString(port.ReadParameter(0x18, 0, 0))}', PD in {BitConverter.ToString(port.GetProcessDataIn().Data)}, "
    + $"PD out {BitConverter.ToString(port.GetProcessDataOut().Data)}");

// Switch mode from the settings group: IO-Link to Flex.
var group = container.Resolve<IEnumerable<IGroupContentViewModel>>().OfType<CommunicationModeViewModel>().Single();
group.UpdateCurrentItem(devices.Devices[0]);
Console.WriteLine($"Group '{group.DisplayName}': {group.ActiveProtocol}, button '{group.SwitchButtonContent}'");
await group.SwitchCommunicationMode();
var flexApi = (IFlexApi)devices.Devices.Single().Api;
Console.WriteLine($"Now {devices.Devices.Single().GetType().Name}: {flexApi.DeviceInfo.Name}, firmware {flexApi.DeviceInfo.FirmwareVersion}");

// Flex mode: a protocol stack for a FlexCom product, and the sensor alive check by current.
var product = new FlexDeviceDescription { Name = "Flex sensor", DeviceSupplyMv = 12000, TransientPeriodMs = 20, DelayAfterPowerOnMs = 200 };
Console.WriteLine("Protocol stack: " + await flexApi.ConnectFlexComDevice(product));
var sensorGone = new TaskCompletionSource<bool>();
((IFlexApiWithAliveCheck)flexApi).SensorDisconnected += (_, _) => sensorGone.TrySetResult(true);
((IFlexApiWithAliveCheck)flexApi).StartSensorCheck();
await Task.Delay(500);
SimulatedAdapter.Plugged[0].SensorConnected = false;
Console.WriteLine("Sensor unplugged, current alive check: " + (await Task.WhenAny(sensorGone.Task, Task.Delay(3000)) == sensorGone.Task ? "SensorDisconnected" : "nothing"));
SimulatedAdapter.Plugged[0].SensorConnected = true;

// Switch back to IO-Link; the user confirms the warning for Flex sensors.
group.UpdateCurrentItem(devices.Devices[0]);
windows.DialogResult = true;
await group.SwitchCommunicationMode();
group.UpdateCurrentItem(navigator.SelectedItem);
Console.WriteLine($"Now {devices.Devices.Single().GetType().Name}, group: {group.ActiveProtocol}");

// Firmware update from the plug-in's Firmware folder.
var firmwareFolder = Path.Combine(Path.GetDirectoryName(typeof(Installer).Assembly.Location), "Firmware");
Directory.CreateDirectory(firmwareFolder);
File.WriteAllBytes(Path.Combine(firmwareFolder, "MultiAdapter_1.15.2.buc"), new byte[] { 0x42, 0x55, 0x43, 0x01 });
var master = (IDevice)devices.Devices.Single();
var update = await container.Resolve<IFirmwareUpdateChecker>().IsUpdateAvailable(master);
Console.WriteLine($"Update available: {update.UpdateAvailable} ({update.Version})");
await container.Resolve<IEventAggregator>().PublishOnCurrentThreadAsync(new DeviceFirmwareUpdateEvent(master, update.FirmwareFile));
for (var i = 0; i < 100 && devices.Devices.Count == 0; i++) await Task.Delay(100);
Console.WriteLine("After update: firmware " + ((IIoLinkMasterApi)devices.Devices.Single().Api).DeviceInfo.FirmwareVersion);

// Adapter alive check by serial number (firmware without current readout), in Flex mode.
await devices.Disconnect(devices.Devices.Single());
SimulatedAdapter.Plugged[0].CurrentReadoutAvailable = false;
var flexFactory = factories.Single(f => f.Description.Tags.Contains(DeviceTypeTag.Flex));
await devices.ConnectDevice(flexFactory.CreateConnection(found[0]), flexFactory);
var adapterGone = new TaskCompletionSource<bool>();
((IFlexApi)devices.Devices.Single().Api).Disconnected += (_, _) => adapterGone.TrySetResult(true);
SimulatedAdapter.Plugged.Clear();
Console.WriteLine("Adapter unplugged, serial-number alive check: " + (await Task.WhenAny(adapterGone.Task, Task.Delay(3000)) == adapterGone.Task ? "Disconnected" : "nothing"));
