using Autofac;
using Caliburn.Micro;
using Lorsavo.MultiAdapter.MultiAdapterClientLibrary;
using Lorsavo.MultiAdapter.Simulation;
using Ralrarex.Common.Devices;
using Ralrarex.Common.Devices.IoLink;
using Ralrarex.Common.Devices.IoLink.ErrorHandling;
using Ralrarex.Common.Flex.DeviceDescription;
using Ralrarex.Common.Flex.Devices;
using Ralrarex.Common.Flex.Protocol;
using Ralrarex.Common.IoLink.Configuration;
using Ralrarex.Common.PluginInterfaces;
using Ralrarex.Common.PluginInterfaces.IoLinkMaster;
using Ralrarex.Plugins.Devices.MultiAdapter.Groups;
using Ralrarex.Visuals.UserControls.ViewModels;
using Xunit;

namespace Ralrarex.Plugins.Devices.MultiAdapter.Tests;

public class JobTests
{
    private static readonly FlexDeviceDescription Product = new() { Name = "Flex sensor", DeviceSupplyMv = 12000, DelayAfterPowerOnMs = 50 };

    [Fact]
    public async Task Discover_pairs_the_adapters_data_and_sdl_ports()
    {
        using var host = new Host();
        var found = (await host.Container.Resolve<DeviceFactoryPro>().Discover()).Cast<CompositeUsbComPortParameters>().Single();
        Assert.Equal(("COM3", "COM4"), (found.ComPort1, found.ComPort2));
    }

    [Fact]
    public async Task IoLink_mode_gives_device_info_parameters_and_process_data()
    {
        using var host = new Host();
        var connection = host.Factory(DeviceTypeTag.IoLink).CreateConnection(Host.Ports);
        var api = (IIoLinkMasterApi)await connection.ConnectAsync();
        Assert.Equal(("USB-C Flex Adapter - IO-Link", "1.14.10", "1.14.10"), (api.MasterInfo.Name, api.MasterInfo.FirmwareVersion, api.DeviceInfo.FirmwareVersion));
        Assert.Equal((CommunicationMode.IOLink, true, 24000), (host.Adapter.Mode, host.Adapter.CommunicationEnabled, host.Adapter.PowerSupplyLevelMv));

        var port = (PortApiBase)api.PortApis.Single();
        port.PdiByteCount = 2;
        port.PdoByteCount = 1;
        api.CyclicTask();
        Assert.Equal(OperationalState.Operate, port.OperationalState);
        port.WriteParameter(0x18, 0, new byte[] { 1, 2 });
        Assert.Equal(new byte[] { 1, 2 }, port.ReadParameter(0x18, 0, 2));
        port.SetProcessDataOut(new byte[] { 7 });
        api.CyclicTask();
        Assert.Equal(new byte[] { 7 }, host.Adapter.ProcessDataOut);
        Assert.Equal(new byte[] { 7 }, port.GetProcessDataOut().Data);
        Assert.Equal((true, 2), (port.GetProcessDataIn().Valid, port.GetProcessDataIn().Data.Length));

        await connection.DisconnectAsync();
        Assert.False(host.Adapter.DataPortOpen);
    }

    [Fact]
    public async Task IoLink_port_without_sensor_goes_to_error_and_maps_master_errors()
    {
        using var host = new Host();
        var connection = host.Factory(DeviceTypeTag.IoLink).CreateConnection(Host.Ports);
        var api = (IIoLinkMasterApi)await connection.ConnectAsync();
        var port = api.PortApis.Single();
        api.CyclicTask();
        host.Adapter.SensorConnected = false;
        api.CyclicTask();
        Assert.Equal(OperationalState.Error, port.OperationalState);
        Assert.Equal(0x1000, Assert.IsType<CommunicationException>(Assert.ThrowsAny<Exception>(() => port.ReadParameter(0x10, 0, 0))).ErrorCode);
        await connection.DisconnectAsync();
    }

    [Fact]
    public async Task IoLink_ports_configuration_selects_streamed_process_data()
    {
        using var host = new Host();
        var factory = host.Factory(DeviceTypeTag.IoLink);
        var configuration = new PortsConfiguration();
        configuration.Modes[typeof(PortApi).FullName] = "Streaming";
        ((IRequirePortsConfiguration)factory).SetPortsConfiguration(configuration);
        var connection = factory.CreateConnection(Host.Ports);
        var api = (IIoLinkMasterApi)await connection.ConnectAsync();
        var port = (PortApi)api.PortApis.Single();
        port.PdiByteCount = 2;
        var updates = new List<ProcessData>();
        port.ProcessDataUpdated += (_, data) => updates.Add(data);
        api.CyclicTask();
        api.CyclicTask();
        Assert.Equal(ProcessDataMode.Streaming, port.SelectedPortConfiguration);
        Assert.Equal(2, updates.Count);
        await connection.DisconnectAsync();
    }

    [Fact]
    public async Task Flex_mode_opens_a_protocol_stack_on_the_configured_adapter()
    {
        using var host = new Host();
        var connection = host.Factory(DeviceTypeTag.Flex).CreateConnection(Host.Ports);
        var api = (IFlexApi)await connection.ConnectAsync();
        Assert.Equal(("USB-C Flex Adapter - Flex", "1.14.10"), (api.DeviceInfo.Name, api.DeviceInfo.FirmwareVersion));
        var product = new FlexDeviceDescription
        {
            Name = "ConfigBus sensor", DeviceSupplyMv = 12000, DelayAfterPowerOnMs = 50,
            UartConfig = { Baudrate = Baudrate.B230400, Parity = Parity.Even, StopBits = StopBits.Two }
        };
        var stack = (ProtocolLayer)await api.ConnectConfigBusDevice(product);
        Assert.Equal("ConfigBus application over ConfigBus data link over COM3 (open)", stack.ToString());
        Assert.Equal((CommunicationMode.Sio, UartBaudrate.B230400, UartParity.Even, UartStopbits.Two, (ushort)12000, true),
            (host.Adapter.Mode, host.Adapter.Baudrate, host.Adapter.Parity, host.Adapter.Stopbits, host.Adapter.FlexSupplyMv, host.Adapter.CommunicationEnabled));

        product.UartConfig.Baudrate = Baudrate.B9600;
        await Assert.ThrowsAsync<ArgumentOutOfRangeException>(() => api.ConnectSlimDevice(product));
        Assert.True(stack.Disposed);

        await connection.DisconnectAsync();
        Assert.Equal((false, false), (host.Adapter.DataPortOpen, host.Adapter.PowerEnabled));
    }

    [Fact]
    public async Task Current_alive_check_reports_an_unplugged_sensor()
    {
        using var host = new Host();
        var api = (MultiAdapterFlexApi)await host.Factory(DeviceTypeTag.Flex).CreateConnection(Host.Ports).ConnectAsync();
        var sensorGone = false;
        api.SensorDisconnected += (_, _) => sensorGone = true;
        await api.ConnectFlexComDevice(Product);
        api.StartSensorCheck();
        await Task.Delay(800);
        host.Adapter.SensorConnected = false;
        Assert.True(await Host.Eventually(() => sensorGone));
        await api.DisposeAsync();
    }

    [Fact]
    public async Task Serial_number_alive_check_reports_an_unplugged_adapter_when_current_cannot_be_read()
    {
        using var host = new Host();
        host.Adapter.CurrentReadoutAvailable = false;
        var api = (MultiAdapterFlexApi)await host.Factory(DeviceTypeTag.Flex).CreateConnection(Host.Ports).ConnectAsync();
        bool adapterGone = false, sensorGone = false;
        api.Disconnected += (_, _) => adapterGone = true;
        api.SensorDisconnected += (_, _) => sensorGone = true;
        await api.ConnectFlexComDevice(Product);
        api.StartSensorCheck();
        host.Adapter.SensorConnected = false;
        await Task.Delay(1200);
        Assert.False(adapterGone);
        SimulatedAdapter.Plugged.Clear();
        Assert.True(await Host.Eventually(() => adapterGone, 3000));
        Assert.False(sensorGone);
        await api.DisposeAsync();
    }

    [Fact]
    public async Task Switch_mode_reconnects_in_the_other_mode_and_asks_before_leaving_flex()
    {
        using var host = new Host();
        var factory = host.Factory(DeviceTypeTag.IoLink);
        await host.Devices.ConnectDevice(factory.CreateConnection(Host.Ports), factory);
        var group = host.Container.Resolve<IEnumerable<IGroupContentViewModel>>().OfType<CommunicationModeViewModel>().Single();
        Assert.True(group.IsGroupAssociatedWith(host.Devices.Devices[0], null));
        group.UpdateCurrentItem(host.Devices.Devices[0]);
        Assert.Equal(("IO-Link", "Switch to Flex", "GFlex"), (group.ActiveProtocol, group.SwitchButtonContent, group.SwitchButtonIcon));

        await group.SwitchCommunicationMode();
        var flex = Assert.IsType<FlexMasterDevice>(host.Devices.Devices.Single());
        Assert.Same(flex, host.Container.Resolve<ItemSelectorNavigator>().SelectedItem);

        group.UpdateCurrentItem(flex);
        Assert.Equal(("Flex", "Switch to IO-Link"), (group.ActiveProtocol, group.SwitchButtonContent));
        host.Windows.DialogResult = null;
        await group.SwitchCommunicationMode();
        Assert.Same(flex, host.Devices.Devices.Single());
        host.Windows.DialogResult = true;
        await group.SwitchCommunicationMode();
        Assert.IsType<IoLinkMasterDevice>(host.Devices.Devices.Single());
    }

    [Fact]
    public async Task Firmware_update_from_the_firmware_folder_reconnects_with_the_new_version()
    {
        using var host = new Host();
        using var folder = new FirmwareFolder();
        var factory = host.Factory(DeviceTypeTag.IoLink);
        await host.Devices.ConnectDevice(factory.CreateConnection(Host.Ports), factory);
        var master = (IDevice)host.Devices.Devices.Single();
        var checker = host.Container.Resolve<IFirmwareUpdateChecker>();
        var handler = (IHandle<IDeviceFirmwareUpdateEvent>)host.Container.Resolve<IFirmwareUpdateHandler>();
        folder.Add("MultiAdapter_1.9.0.buc", 1);
        Assert.False((await checker.IsUpdateAvailable(master)).UpdateAvailable);
        var file = folder.Add("MultiAdapter_1.15.2.buc", 1, 2, 3);
        var update = await checker.IsUpdateAvailable(master);
        Assert.Equal((true, file), (update.UpdateAvailable, update.FirmwareFile));

        host.Windows.DialogResult = true;
        await handler.HandleAsync(new DeviceFirmwareUpdateEvent(master, update.FirmwareFile), default);
        var updated = (IIoLinkMasterApi)host.Devices.Devices.Single().Api;
        Assert.Equal("1.15.2", updated.DeviceInfo.FirmwareVersion);
        Assert.False((await checker.IsUpdateAvailable((IDevice)host.Devices.Devices.Single())).UpdateAvailable);
    }

    [Fact]
    public async Task Failed_firmware_update_is_offered_again_at_discovery_and_completed_from_the_bootloader()
    {
        using var host = new Host();
        using var folder = new FirmwareFolder();
        var factory = host.Factory(DeviceTypeTag.IoLink);
        await host.Devices.ConnectDevice(factory.CreateConnection(Host.Ports), factory);
        var handler = (IHandle<IDeviceFirmwareUpdateEvent>)host.Container.Resolve<IFirmwareUpdateHandler>();
        host.Windows.DialogResult = true;
        await handler.HandleAsync(new DeviceFirmwareUpdateEvent((IDevice)host.Devices.Devices.Single(), folder.Add("MultiAdapter_1.15.0.buc")), default);
        Assert.Equal((true, 0), (host.Adapter.InBootloader, host.Devices.Devices.Count));

        folder.Add("MultiAdapter_1.16.0.buc", 9);
        await host.Container.Resolve<DeviceFactoryPro>().Discover();
        Assert.True(await Host.Eventually(() => host.Devices.Devices.Count == 1));
        Assert.Equal("1.16.0", ((IIoLinkMasterApi)host.Devices.Devices.Single().Api).DeviceInfo.FirmwareVersion);
    }

    private sealed class FirmwareFolder : IDisposable
    {
        private readonly string _path = Path.Combine(Path.GetDirectoryName(typeof(Installer).Assembly.Location), "Firmware");

        public FirmwareFolder() => Directory.CreateDirectory(_path);

        public string Add(string name, params byte[] image)
        {
            var file = Path.Combine(_path, name);
            File.WriteAllBytes(file, image);
            return file;
        }

        public void Dispose() => Directory.Delete(_path, true);
    }
}
