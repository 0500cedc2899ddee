using Autofac;
using Lorsavo.MultiAdapter.MultiAdapterClientLibrary;
using Lorsavo.MultiAdapter.Simulation;
using Ralrarex.Common.Devices;
using Xunit;

namespace Ralrarex.Plugins.Devices.MultiAdapter.Tests;

public class RuleTests
{
    [Theory]
    [InlineData("v01.14.10-165bcad8", "1.14.10")]
    [InlineData("V2.03.004-rc-7", "2.3.4")]
    [InlineData("01.02.03.", "1.2.3")]
    [InlineData("build", "")]
    [InlineData(null, null)]
    public void Firmware_versions_are_cleaned_to_dotted_numbers(string raw, string expected)
    {
        using var host = new Host();
        host.Adapter.SoftwareVersion = raw;
        using var client = host.Container.Resolve<IMultiAdapterClientFactory>().GetMultiAdapterClient("COM4");
        Assert.Equal(expected, client.ReadSoftwareVersion());
    }

    [Fact]
    public void Current_check_arms_after_three_readings_above_200_mA_and_fires_once_below()
    {
        var readings = new Queue<int?>(new int?[] { 250, 260, 240, 100, 50, 10 });
        var timer = new ManualTimer();
        using var handler = new CurrentMonitoringAliveCheckHandler(() => readings.Dequeue(), () => timer);
        var fired = 0;
        handler.SensorDisconnected += (_, _) => fired++;
        handler.StartSensorCheck();
        for (var i = 0; i < 4; i++) timer.Tick();
        Assert.Equal(0, fired);
        timer.Tick();
        timer.Tick();
        Assert.Equal((1, 100.0), (fired, timer.IntervalMs));
    }

    [Fact]
    public void Current_check_ignores_a_sensor_that_never_drew_current_or_no_check_and_stops_on_a_lost_adapter()
    {
        var readings = new Queue<int?>(new int?[] { 100, 100, 100, 0, 300, 300, 300, 0, null });
        var timer = new ManualTimer();
        using var handler = new CurrentMonitoringAliveCheckHandler(() => readings.Dequeue(), () => timer);
        int sensorLost = 0, adapterLost = 0;
        handler.SensorDisconnected += (_, _) => sensorLost++;
        handler.MultiAdapterDisconnected += (_, _) => adapterLost++;
        handler.StartSensorCheck();
        for (var i = 0; i < 4; i++) timer.Tick();
        handler.StopSensorCheck();
        for (var i = 0; i < 5; i++) timer.Tick();
        timer.Tick();
        Assert.Equal((0, 1, false), (sensorLost, adapterLost, timer.Running));
    }

    [Fact]
    public void Serial_number_check_fires_once_and_survives_a_failing_read()
    {
        var answers = new Queue<Func<bool>>(new Func<bool>[] { () => true, () => throw new IOException(), () => false, () => false });
        var timer = new ManualTimer();
        using var handler = new MultiAdapterSerialNumberAliveCheckHandler(() => answers.Dequeue()(), () => timer);
        var fired = 0;
        handler.MultiAdapterDisconnected += (_, _) => fired++;
        for (var i = 0; i < 4; i++) timer.Tick();
        Assert.Equal((1, 1, 1000.0), (fired, answers.Count, timer.IntervalMs));
    }

    [Fact]
    public void Ports_are_paired_per_adapter_of_vendor_and_product_and_bootloaders_found_apart()
    {
        using var host = new Host();
        SimulatedAdapter.Plugged.Add(new SimulatedAdapter("COM5", "COM6", "other") { VendorId = "1234" });
        SimulatedAdapter.Plugged.Add(new SimulatedAdapter("COM7", "COM8", "flex") { ProductId = "0323" });
        SimulatedAdapter.Plugged.Add(new SimulatedAdapter("COM9", "COM10", "boot") { InBootloader = true });

        var adapter = Assert.Single(DeviceFactoryHelpers.FindCompositeUsbComPorts("0324"));
        Assert.Equal(("COM3", "COM4"), (adapter.ComPort1, adapter.ComPort2));
        var bootloader = Assert.Single(DeviceFactoryHelpers.FindDevicesInBootloader("0324"));
        Assert.Equal(("COM9", null), (bootloader.ComPort1, bootloader.ComPort2));

        var completed = DeviceFactoryHelpers.CompleteConnectionParameterOfDeviceInBootloader("COM4");
        Assert.Equal(("COM3", "COM4"), (completed.ComPort1, completed.ComPort2));
        Assert.Throws<InvalidOperationException>(() => DeviceFactoryHelpers.CompleteConnectionParameterOfDeviceInBootloader("COM9"));
        Assert.Throws<ArgumentException>(() => DeviceFactoryHelpers.CompleteConnectionParameterOfDeviceInBootloader("com3"));
    }

    [Theory]
    [InlineData(DeviceTypeTag.None, CommunicationMode.Off, null, typeof(IoLinkConnection))]
    [InlineData(DeviceTypeTag.None, CommunicationMode.RS485, null, typeof(IoLinkConnection))]
    [InlineData(DeviceTypeTag.None, CommunicationMode.Flex, null, typeof(FlexConnection))]
    [InlineData(DeviceTypeTag.None, CommunicationMode.Flex, InitialProtocol.IoLink, typeof(IoLinkConnection))]
    [InlineData(DeviceTypeTag.IoLink, CommunicationMode.Flex, null, typeof(IoLinkConnection))]
    [InlineData(DeviceTypeTag.IoLink, CommunicationMode.Off, InitialProtocol.Flex, typeof(FlexConnection))]
    [InlineData(DeviceTypeTag.Flex, CommunicationMode.Off, null, typeof(FlexConnection))]
    public void Protocol_comes_from_the_parameters_then_the_factory_then_the_adapters_mode(
        DeviceTypeTag factoryTag, CommunicationMode mode, InitialProtocol? carried, Type expected)
    {
        using var host = new Host();
        host.Adapter.Mode = mode;
        IDeviceConnectionParameters parameters = carried == null
            ? Host.Ports
            : new MultiAdapterDeviceConnectionParameters { ComPort1 = "COM3", ComPort2 = "COM4", Protocol = (int)carried };
        var connection = host.Factory(factoryTag).CreateConnection(parameters);
        Assert.IsType(expected, connection);
        var fixedProtocol = expected == typeof(FlexConnection) ? InitialProtocol.Flex : InitialProtocol.IoLink;
        Assert.Equal(fixedProtocol, (InitialProtocol)((MultiAdapterDeviceConnectionParameters)connection.ConnectionParameters).Protocol);
        Assert.Equal(Host.Ports, connection.ConnectionParameters);
    }

    [Fact]
    public void Protocol_choice_rejects_swio_and_ignores_other_parameters()
    {
        using var host = new Host();
        var factory = host.Container.Resolve<DeviceFactoryPro>();
        var swio = new MultiAdapterDeviceConnectionParameters { ComPort1 = "COM3", ComPort2 = "COM4", Protocol = (int)InitialProtocol.Swio };
        Assert.Throws<ArgumentOutOfRangeException>(() => factory.CreateConnection(swio));
        Assert.Null(factory.CreateConnection(new OtherParameters()));
    }

    private class OtherParameters : IDeviceConnectionParameters
    {
        public object Clone() => new OtherParameters();
    }
}
