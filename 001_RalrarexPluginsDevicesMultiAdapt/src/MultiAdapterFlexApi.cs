/*
 * Drives a multi-adapter device through a client on the configuration port and builds flex
 * protocol stacks over a separate serial communication port. Initialize must run first: it creates
 * the client, powers the output down, selects Sio mode, reads identity data, creates the port and
 * starts an alive check. Each Connect method then calls InitializeForProduct, which disposes the
 * previous stack, reprograms the adapter for the product's UART and physical settings, and opens
 * the port before a new stack is built on it. The alive check is either current monitoring or
 * serial-number polling, and its failures are forwarded as Disconnected or SensorDisconnected.
 * Power cycling and current remeasurement reuse delegates captured from the last configured
 * product.
 */
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Reflection;
using Lorsavo.Common.IO.SerialPorts;
using Lorsavo.MultiAdapter.MultiAdapterClientLibrary;
using Ralrarex.Common.Devices;
using Ralrarex.Common.Flex.DeviceDescription;
using Ralrarex.Common.Flex.Devices;
using Ralrarex.Common.Flex.Protocol;
using Ralrarex.Common.Flex.Protocol.Application.ConfigBus;
using Ralrarex.Common.Flex.Protocol.Application.FlexCom;
using Ralrarex.Common.Flex.Protocol.Application.ModBus;
using Ralrarex.Common.Flex.Protocol.DataLink.Cpx;
using Ralrarex.Common.Flex.Protocol.DataLink.Slim;
using Ralrarex.Common.Interfaces;
using Ralrarex.Common.Logging;
using Ralrarex.Common.Utils;
using Timer = Ralrarex.Common.Utils.Timer;

namespace Ralrarex.Plugins.Devices.MultiAdapter;

public class MultiAdapterFlexApi : IFlexApi, ICanPowerCycleDevice, ICanRecoverDeviceCommunication,
    IFlexApiWithAliveCheck
{
    /// <summary>
    /// WPF pack URI pointing at this assembly's Resources folder; InitDeviceInfo appends an image
    /// file name to it.
    /// </summary>
    private static readonly string BaseResourcePath =
        "pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Resources/";

    /// <summary>
    /// Protocol objects from the latest Connect call; InitializeForProduct disposes and clears them
    /// before the next setup, so only one stack uses the shared port at a time.
    /// </summary>
    private readonly List<IDisposable> _disposables = new();
    /// <summary>
    /// The constructor adds one entry, which switches the adapter to Ui10 mode.
    /// </summary>
    private readonly List<IApiExtension> _extension = new();
    private readonly string _communicationPortName;
    private readonly string _configurationPortName;
    private readonly IMultiAdapterClientFactory _clientFactory;
    /// <summary>
    /// Assigned in Initialize; members that use it without a null check need Initialize to have
    /// run.
    /// </summary>
    private IMultiAdapterClient _client;
    /// <summary>
    /// Created in Initialize but opened only at the end of InitializeForProduct, and closed again
    /// before each reconfiguration.
    /// </summary>
    private ISerialPort _communicationPort;
    private readonly ILogger _logger = Logger<MultiAdapterFlexApi>.Create();
    private readonly IFlexProtocolFactory _protocolFactory;
    /// <summary>
    /// StartAliveCheck creates either this handler or _multiAdapterSerialNumberAliveCheckHandler,
    /// never both.
    /// </summary>
    private CurrentMonitoringAliveCheckHandler? _currentMonitoringAliveCheckHandler;
    private bool _deviceCurrentReadoutAvailable;
    /// <summary>
    /// Set per product in InitializeForProduct so later power cycles use that product's supply and
    /// delay; null until a product has been connected.
    /// </summary>
    private Func<Task>? _powerCycleFunction;
    private Action? _remeasureDeviceCurrentFunction;
    private MultiAdapterSerialNumberAliveCheckHandler? _multiAdapterSerialNumberAliveCheckHandler;

    public MultiAdapterFlexApi(string configurationPort, string communicationPort, IFlexProtocolFactory protocolFactory,
        InitialProtocol initialProtocol, IMultiAdapterClientFactory clientFactory)
    {
        _configurationPortName = configurationPort;
        _communicationPortName = communicationPort;
        _protocolFactory = protocolFactory;
        _clientFactory = clientFactory;
        // The extension receives SwitchToIoLink, which opens its own client from the factory
        // instead of using _client.
        _extension.Add(new SwitchToIoLinkModeExtension(SwitchToIoLink));
    }

    public string PluginUniqueName { get; }

    public DeviceInfo DeviceInfo { get; private set; }
    public IEnumerable<IApiExtension> Extensions => _extension;
    public event EventHandler? Disconnected;
    public event EventHandler? SensorDisconnected;

    public Task DoPowerCycle()
    {
        // Yields a completed task when no product has been configured or after DisposeAsync
        // cleared the function.
        return _powerCycleFunction?.Invoke() ?? Task.CompletedTask;
    }

    public void RecoverDeviceCommunication()
    {
        // Does nothing until a product has been configured.
        _remeasureDeviceCurrentFunction?.Invoke();
    }

    public async ValueTask DisposeAsync()
    {
        // Each handler is unsubscribed before disposal so it raises no disconnect event into this
        // instance during teardown.
        if (_multiAdapterSerialNumberAliveCheckHandler != null)
        {
            _multiAdapterSerialNumberAliveCheckHandler.MultiAdapterDisconnected -= AliveCheckHandlerHandlerOnMultiAdapterDisconnected;
            _multiAdapterSerialNumberAliveCheckHandler.Dispose();
        }

        if (_currentMonitoringAliveCheckHandler != null)
        {
            _currentMonitoringAliveCheckHandler.SensorDisconnected -= AliveCheckHandlerHandlerOnSensorDisconnected;
            _currentMonitoringAliveCheckHandler.MultiAdapterDisconnected -=
                AliveCheckHandlerHandlerOnMultiAdapterDisconnected;
            _currentMonitoringAliveCheckHandler.Dispose();
        }

        _communicationPort?.Close();
        _communicationPort?.Dispose();
        _client?.Dispose();
        _powerCycleFunction = null;
    }

    public async Task Initialize()
    {
        // The client works over the configuration port; the communication port is used only for
        // protocol traffic.
        _client = _clientFactory.GetMultiAdapterClient(_configurationPortName);

        // Output is powered down and communication disabled, then one second passes before Sio
        // mode is selected.
        _client.DisablePowerSupply();
        _client.DisableCommunication();
        await Task.Delay(1000);

        _client.SetCommunicationMode(CommunicationMode.Sio);

        await InitDeviceInfo();

        // Only constructed here; it stays closed until a product configures the adapter.
        _communicationPort = new SerialPort(_communicationPortName);

        // Runs after _client exists, because choosing the check type calls GetDeviceCurrent on the
        // client.
        StartAliveCheck();
    }

    public async Task<IFlexComApplicationLayer> ConnectFlexComDevice(FlexDeviceDescription product)
    {
        // Each Connect method follows the same pattern: reconfigure the adapter, build the stack
        // over the shared port, and register its objects so the next connect disposes them.
        await InitializeForProduct(product);

        var dataLink = _protocolFactory.CreateFlexComDataLink(_communicationPort);
        var appLayer = _protocolFactory.CreateFlexComApplicationLayer(dataLink);

        _disposables.Add(dataLink);
        _disposables.Add(appLayer);

        return appLayer;
    }

    public async Task<IConfigBusApplicationLayer> ConnectConfigBusDevice(FlexDeviceDescription product)
    {
        await InitializeForProduct(product);

        var dataLink = _protocolFactory.CreateConfigBusDataLink(_communicationPort);
        var appLayer = _protocolFactory.CreateConfigBusApplicationLayer(dataLink, 5);

        _disposables.Add(dataLink);
        _disposables.Add(appLayer);

        return appLayer;
    }

    public async Task<ISlimProtocol> ConnectSlimDevice(FlexDeviceDescription product)
    {
        await InitializeForProduct(product);

        var slim = _protocolFactory.CreateSlimProtocol(_communicationPort);
        _disposables.Add(slim);

        return slim;
    }

    public async Task<ICpxProtocol> ConnectCpxDevice(FlexDeviceDescription product)
    {
        await InitializeForProduct(product);

        var protocol = _protocolFactory.CreateCpxProtocol(_communicationPort);
        _disposables.Add(protocol);

        return protocol;
    }

    public async Task<IModBusApplicationLayer> ConnectModBusDevice(FlexDeviceDescription product)
    {
        await InitializeForProduct(product);

        var dataLink = _protocolFactory.CreateModBusDataLink(_communicationPort);
        var appLayer = _protocolFactory.CreateModBusApplicationLayer(dataLink);

        _disposables.Add(dataLink);
        _disposables.Add(appLayer);

        return appLayer;
    }

    public async Task DisconnectFlexDevice()
    {
        // Runs on a pool thread. InvalidOperationException is logged as a warning; a
        // ServiceException with GeneralProgrammingFailure leads to error readout and reset, which
        // rethrows the service exception if recovery fails; other codes end the call without
        // further action.
        await Task.Run(() =>
        {
            try
            {
                _communicationPort?.Close();
                _client?.DisablePowerSupply();
            }
            catch (InvalidOperationException e)
            {
                _logger.Warning(e, "InvalidOperationException during disconnect, could be because device already offline.");
            }
            catch (Lorsavo.Sdl.SdlClientLibrary.Uds.ServiceException e)
            {
                if (e.Nrc == Lorsavo.Sdl.SdlClientLibrary.Uds.NegativeResponseCode.GeneralProgrammingFailure)
                    RecoverErrorState(e);
            }
        }).ConfigureAwait(false);
    }

    public void StartSensorCheck()
    {
        _currentMonitoringAliveCheckHandler?.StartSensorCheck();
    }

    public void StopSensorCheck()
    {
        _currentMonitoringAliveCheckHandler?.StopSensorCheck();
    }

    public int? GetDeviceCurrent()
    {
        try
        {
            // Any exception yields null, which StartAliveCheck reads as current readout being
            // unavailable.
            return _client.GetSensorCurrent();
        }
        catch
        {
            return null;
        }
    }

    public bool CheckFlexMasterConnection()
    {
        try
        {
            // A successful serial number read counts as the adapter still answering; any exception
            // gives false.
            _client.ReadSerialNumber();
        }
        catch
        {
            return false;
        }

        return true;
    }

    private void SwitchToIoLink()
    {
        // A short-lived separate client disables communication before the mode change and is
        // disposed right after.
        var client = _clientFactory.GetMultiAdapterClient(_configurationPortName);
        client.DisableCommunication();
        client.SetCommunicationMode(CommunicationMode.Ui10);
        client.Dispose();
    }

    private void StartAliveCheck()
    {
        // Probed once; a null reading selects serial-number polling instead of current monitoring
        // for this instance's lifetime.
        _deviceCurrentReadoutAvailable = GetDeviceCurrent() != null;

        if (_deviceCurrentReadoutAvailable)
        {
            // Both handlers get a probe delegate and a timer factory; the current handler can
            // report sensor loss and adapter loss, the serial-number handler only adapter loss.
            _currentMonitoringAliveCheckHandler =
                new CurrentMonitoringAliveCheckHandler(GetDeviceCurrent, () => new Timer());
            _currentMonitoringAliveCheckHandler.SensorDisconnected += AliveCheckHandlerHandlerOnSensorDisconnected;
            _currentMonitoringAliveCheckHandler.MultiAdapterDisconnected +=
                AliveCheckHandlerHandlerOnMultiAdapterDisconnected;
        }
        else
        {
            _multiAdapterSerialNumberAliveCheckHandler =
                new MultiAdapterSerialNumberAliveCheckHandler(CheckFlexMasterConnection, () => new Timer());
            _multiAdapterSerialNumberAliveCheckHandler.MultiAdapterDisconnected +=
                AliveCheckHandlerHandlerOnMultiAdapterDisconnected;
        }
    }

    private void AliveCheckHandlerHandlerOnSensorDisconnected(object? sender, EventArgs e)
    {
        SensorDisconnected?.Invoke(this, EventArgs.Empty);
    }

    private void AliveCheckHandlerHandlerOnMultiAdapterDisconnected(object? sender, EventArgs e)
    {
        HandleMultiAdapterAliveCheckFail();
    }

    private void HandleMultiAdapterAliveCheckFail()
    {
        // Both alive check variants end here; Disconnected is raised with null event args.
        _logger.Warning(
            "Failed alive check for multi adapter with configuration port: " + _configurationPortName +
            " and communicationPort: " + _communicationPortName);
        Disconnected?.Invoke(this, null);
    }

    private async Task InitializeForProduct(FlexDeviceDescription product)
    {
        // The old port is closed and the old stack disposed before anything else. The UART
        // mappings below throw ArgumentOutOfRangeException for unsupported settings before any
        // adapter call is made.
        _communicationPort?.Close();
        foreach (var disposable in _disposables) disposable.Dispose();
        _disposables.Clear();

        var baudrate = MapBaudrate(product.UartConfig.Baudrate);
        var parity = MapParity(product.UartConfig);
        var stopbits = MapStopbits(product.UartConfig);
        var rxInvert = product.PhyConfig.RxInvert;
        var txInvert = product.PhyConfig.TxInvert;
        var txAmplitude = product.PhyConfig.TxAmplitude == TxAmplitude.Full
            ? FlexTxAmplitude.Full
            : FlexTxAmplitude.Half;
        var gndPin = product.PhyConfig.GndOnPin2 ? FlexGndPin.Pin2 : FlexGndPin.Pin1;
        var rxThreshold = (byte)product.PhyConfig.RxThreshold;
        var rxIdleReferenceHigh = product.PhyConfig.RxIdleReferenceHigh;
        var rxSuppressionUs = product.PhyConfig.RxSuppressionUs;
        
        await Task.Run(async () => 
        {
            try
            {
                // Output off and a one second pause, then full configuration while powered down;
                // power and device supply come back only after UART and physical settings are in
                // place.
                _client.DisablePowerSupply();
                _client.DisableCommunication();

                await Task.Delay(1000);

                _client.SetPowerSupplyLevel(24000);
                _client.SetCommunicationMode(CommunicationMode.Sio);
                // CPX products get different inter-byte gap parameters from every other protocol
                // type.
                if (product.ProtocolType == FlexProtocolType.Cpx)
                    _client.ConfigureInterByteGap(50, 2);
                else
                    _client.ConfigureInterByteGap(10, 16);
                _client.ConfigureSerialPort(baudrate, parity, stopbits);
                _client.ConfigureFlex(rxInvert, txInvert, txAmplitude, rxThreshold, gndPin, product.TransientPeriodMs, rxSuppressionUs, rxIdleReferenceHigh);

                _client.EnablePowerSupply();

                _client.SetFlexSupply(product.DeviceSupplyMv);

                // Time spent in EnableCommunication counts toward the power-on delay: with
                // DelayAfterPowerOnMs 500 and the call taking 120 ms, d is 380 and the task waits
                // 380 ms more; at 500 ms or longer there is no extra wait.
                var sw = Stopwatch.StartNew();
                _client.EnableCommunication();
                var executionTime = (int)sw.ElapsedMilliseconds;
                var d = product.DelayAfterPowerOnMs - executionTime;
                if (d > 0)
                {
                    Console.WriteLine(d);
                    await Task.Delay(d);
                }

                // These closures capture this product's values, so later remeasurements and power
                // cycles use them until another product is configured.
                _remeasureDeviceCurrentFunction = () => RemeasureDeviceCurrent(product.DeviceSupplyMv, product.TransientPeriodMs);
                _powerCycleFunction = () => DoPowerCycleForDevice(product.DeviceSupplyMv, product.DelayAfterPowerOnMs);

                // The port is opened only after the remaining power-on delay has passed.
                _communicationPort.Open();
            }
            catch (Lorsavo.Sdl.SdlClientLibrary.Uds.ServiceException e)
            {
                // Only GeneralProgrammingFailure triggers recovery, disconnect and full disposal,
                // reported as InvalidOperationException naming the product; any other service
                // error is rethrown unchanged.
                if (e.Nrc == Lorsavo.Sdl.SdlClientLibrary.Uds.NegativeResponseCode.GeneralProgrammingFailure)
                {
                    RecoverErrorState(e);
                    await DisconnectFlexDevice();
                    await DisposeAsync();
                    throw new InvalidOperationException("Error during initialization of " + product.Name);
                }

                throw;
            }
        });
    }

    /// <summary>
    /// Reapplies the device supply with communication briefly off, then blocks the calling thread
    /// for the transient period in milliseconds.
    /// </summary>
    private void RemeasureDeviceCurrent(ushort deviceSupplyMv, int transientPeriod)
    {
        _client.DisableCommunication();
        _client.SetFlexSupply(deviceSupplyMv);
        _client.EnableCommunication();
        Thread.Sleep(transientPeriod);
    }

    /// <summary>
    /// Same timing as InitializeForProduct: one second with power off, then power and supply on,
    /// then the remaining power-on delay after subtracting the time EnableCommunication took.
    /// </summary>
    private async Task DoPowerCycleForDevice(ushort deviceSupplyMv, int delayAfterPowerOnMs)
    {
        _client.DisableCommunication();
        _client.DisablePowerSupply();
        await Task.Delay(1000);
        _client.EnablePowerSupply();
        _client.SetFlexSupply(deviceSupplyMv);

        var sw = Stopwatch.StartNew();
        _client.EnableCommunication();
        var executionTime = (int)sw.ElapsedMilliseconds;
        var d = delayAfterPowerOnMs - executionTime;
        if (d > 0)
            await Task.Delay(d);
    }

    private void RecoverErrorState(Lorsavo.Sdl.SdlClientLibrary.Uds.ServiceException serviceException)
    {
        // Logs the error state and drains the adapter's error event queue: one event is read, then
        // more while ErrorsLeft is above zero, and the error state is reset last.
        try
        {
            var error = _client.GetErrorState();
            _logger.Error($"Error in MultiAdapterApi ErrorState: {error}");
            var errorEvent = _client.GetErrorEvent();
            _logger.Error(
                $"Error in MultiAdapterApi after receiving NRC 0x72: Code {errorEvent.ErrorCode} at {errorEvent.EventTime} ms");
            while (errorEvent.ErrorsLeft > 0)
            {
                errorEvent = _client.GetErrorEvent();
                _logger.Error(
                    $"Error in MultiAdapterApi after receiving NRC 0x72: Code {errorEvent.ErrorCode} at {errorEvent.EventTime} ms");
            }

            _client.ResetErrorState();
        }
        catch (Exception e)
        {
            _logger.Error(e, "Error during multi adapter error recovery. Continuing without recovery process");
            // A failure during recovery is logged and the original service exception is rethrown
            // instead of the recovery error.
            throw serviceException;
        }
    }

    private UartStopbits MapStopbits(UartConfig uartSetup)
    {
        // Any stop bit setting other than One maps to Two.
        if (uartSetup.StopBits != StopBits.One)
            return UartStopbits.Two;
        return UartStopbits.One;
    }

    private UartParity MapParity(UartConfig uartSetup)
    {
        if (uartSetup.Parity == Parity.Even)
            return UartParity.Even;

        if (uartSetup.Parity == Parity.Odd)
            return UartParity.Odd;

        if (uartSetup.Parity == Parity.None)
            return UartParity.None;

        // Parity values other than Even, Odd or None are rejected.
        throw new ArgumentOutOfRangeException(nameof(uartSetup));
    }

    private UartBaudrate MapBaudrate(Baudrate baudrate)
    {
        // Only two baud rates are supported; any other throws before the adapter is touched.
        return baudrate switch
        {
            Baudrate.B38400 => UartBaudrate.B38400,
            Baudrate.B230400 => UartBaudrate.B230400,
            _ => throw new ArgumentOutOfRangeException(nameof(baudrate), baudrate, null)
        };
    }

    private async Task InitDeviceInfo()
    {
        // Reads identity data on a pool thread; the displayed name depends on the product
        // configuration value the adapter returns, and the hardware version is fixed text.
        await Task.Run(() =>
        {
            var productName = _client.ReadProductName();
            var serialNumber = _client.ReadSerialNumber();
            var firmwareVersion = _client.ReadSoftwareVersion();
            var productConfig = _client.GetProductConfig();

 
            DeviceInfo = new DeviceInfo
            {
                Name = productConfig == 0x324 ? "USB-C Flex Adapter - Flex" : "USB-C Flex Adapter",
                SerialNumber = serialNumber,
                FirmwareVersion = firmwareVersion,
                HardwareVersion = "N/A",
                ProductName = productName,
                ImageResourceUri = BaseResourcePath + "USB_C_Flex_Adapter_Rendering_right_cropped.png"
            };
        });
    }
}
