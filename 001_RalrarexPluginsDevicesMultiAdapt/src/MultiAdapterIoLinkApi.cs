/*
 * Drives the adapter in IO-Link mode. Initialize gets a client for the configuration port and
 * reads identity data into DeviceInfo. It then powers the adapter down and back up in IO-Link
 * communication mode, and finally opens a transport on the communication port and builds an Smi
 * instance and a single PortApi on it. The owner then calls CyclicTask so PortApi can poll state
 * and process data, and reaches that PortApi through PortApis. DisposeAsync releases port, Smi,
 * transport and client in the reverse of the order they were built.
 */
using System.Reflection;
using Ralrarex.Common.Flex.Devices;
using Ralrarex.Common.Interfaces;
using Ralrarex.Common.IoLink.Configuration;
using Ralrarex.Common.Logging;
using Ralrarex.Common.MultiAdapter;
using Ralrarex.Common.PluginInterfaces.IoLinkMaster;
using Lorsavo.Common.Utils.Endianness;
using Lorsavo.MultiAdapter.MultiAdapterClientLibrary;
using Lorsavo.Smi.SmiClientLibrary.Transport;

namespace Ralrarex.Plugins.Devices.MultiAdapter
{
    public class MultiAdapterIoLinkApi : IIoLinkMasterApi, IIoLinkApiExtensions
    {
        /// <summary>
        /// Pack URI prefix pointing at the Resources folder of the executing assembly; the image
        /// URIs for DeviceInfo and MasterInfo are built from it.
        /// </summary>
        private static readonly string BaseResourcePath =
            "pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Resources/";

        private readonly IMultiAdapterClientFactory _clientFactory;
        private readonly string _communicationPortName;
        private readonly string _configurationPortName;
        private readonly PortsConfiguration _portsConfiguration;
        private readonly List<IDisposable> _disposables = new();
        /// <summary>
        /// Backs the Extensions property; the constructor adds the only entry it ever holds.
        /// </summary>
        private readonly List<IApiExtension> _extension = new();
        private readonly ILogger _logger = Logger<MultiAdapterFlexApi>.Create();

        private Task? _aliveCheckTask;

#pragma warning disable CA2213
        /// <summary>
        /// These stay null until Initialize runs; CyclicTask and DisposeAsync guard with
        /// null-conditional calls, but PortApis yields _portApi even while it is null.
        /// </summary>
        private IMultiAdapterClient? _client;
        private Lorsavo.Smi.SmiClientLibrary.Application.Smi? _iolinkApi;
        private PortApi? _portApi;
        private ITransport? _transport;
#pragma warning restore CA2213

        public MultiAdapterIoLinkApi(string configurationPort, string communicationPort,
            IMultiAdapterClientFactory clientFactory, PortsConfiguration portsConfiguration)
        {
            _configurationPortName = configurationPort;
            _communicationPortName = communicationPort;
            _clientFactory = clientFactory;
            _portsConfiguration = portsConfiguration;
            // Fixed as a USB connection; its address part is read later in Initialize to form the
            // instance name.
            ConnectionInfo = new ConnectionInfo(ConnectionType.Usb, "");
            // The extension holds a delegate to SwitchToFlex, so invoking it acts on this
            // instance's configuration port.
            _extension.Add(new SwitchToFlexModeExtension(SwitchToFlex));
        }

        public string? PluginUniqueName { get; }

        /// <summary>
        /// Meant to be called repeatedly by the owner; each call lets PortApi read port status and
        /// process data, and it does nothing before Initialize has built the PortApi.
        /// </summary>
        public void CyclicTask()
        {
            _portApi?.Update();
        }

        public async ValueTask DisposeAsync()
        {
            // Any alive-check task is awaited before teardown. PortApi is disposed first so it
            // detaches from Smi events before Smi itself is disposed; then the transport is closed
            // and the client released.
            if (_aliveCheckTask != null)
            {
                await _aliveCheckTask;
                _aliveCheckTask = null;
            }

            _portApi?.Dispose();
            _iolinkApi?.Dispose();
            _transport?.Close();
            _client?.Dispose();
        }

        public async Task Initialize()
        {
            // The client must exist before the next three steps, which all use it. The Smi
            // transport is opened last, only after the adapter has been switched to IO-Link mode.
            _client = _clientFactory.GetMultiAdapterClient(_configurationPortName);
            await InitDeviceInfo();
            await ConfigureProtocol();
            await SetupSmi();

            // Firmware version and serial number are read again here and passed as the second and
            // third MasterInfo arguments.
            string firmwareVersion = _client.ReadSoftwareVersion();
            string? serialNumber = _client.ReadSerialNumber();
            string name = "USB-C Flex Adapter - IO-Link";

            var cpMultiAdapterName = firmwareVersion;
            var cpMultiAdapterPort = serialNumber;
            string instanceName = name + "_" + ConnectionInfo!.IpAddress;
            MasterInfo = new MasterInfo(name, cpMultiAdapterName, cpMultiAdapterPort, instanceName,
                "MULTIADAPTER_LORSAVO_USB_C", BaseResourcePath + "USB_C_Flex_Adapter_Rendering_right_cropped.png");
        }

        public DeviceInfo? DeviceInfo { get; private set; }
        public IMasterInfo? MasterInfo { get; private set; }
        public IEnumerable<IPortApi> PortApis
        {
            get
            {
#pragma warning disable CA1416
                yield return _portApi;
#pragma warning restore CA1416
            }
        }

        public ConnectionInfo? ConnectionInfo { get; }
        public IEnumerable<IApiExtension> Extensions => _extension;

        /// <summary>
        /// Gets a separate client from the factory for the configuration port and turns
        /// communication off before setting Flex mode. That client is disposed afterwards.
        /// </summary>
        private void SwitchToFlex()
        {
            var client = _clientFactory.GetMultiAdapterClient(_configurationPortName);
            client.DisableCommunication();
            client.SetCommunicationMode(CommunicationMode.Flex);
            client.Dispose();
        }

        private async Task SetupSmi()
        {
            // Runs on a thread-pool thread. The transport is opened before Smi is built on it, and
            // PortApi comes last because its constructor attaches to Smi events and may send a
            // subscribe request. Any failure is rethrown to Initialize.
            await Task.Run(async Task () =>
            {
                try
                {
                    _transport = new Transport(_communicationPortName, new BigEndianConverter(), null);
                    _transport.Open();
                    _iolinkApi = new Lorsavo.Smi.SmiClientLibrary.Application.Smi(_transport, false, null);
                    _portApi = new PortApi(_iolinkApi, _portsConfiguration);
                }
                catch (Exception)
                {
                    Console.WriteLine();
                    throw;
                }
            });
        }

        /// <summary>
        /// Setup and activate the protocol via the multiadapter
        /// </summary>
        private async Task ConfigureProtocol()
        {
            // Supply and communication are turned off and held off for one second. Only then are
            // level 24000 and IO-Link mode set, and the supply is enabled before communication.
            _client.DisablePowerSupply();
            _client.DisableCommunication();
            await Task.Delay(1000);
            _client.SetPowerSupplyLevel(24000);
            _client.SetCommunicationMode(CommunicationMode.IOLink);
            _client.EnablePowerSupply();
            _client.EnableCommunication();
        }

        private async Task InitDeviceInfo()
        {
            // Reads product name, serial number, firmware version and product config on a
            // thread-pool thread, then stores them in DeviceInfo along with a fixed hardware
            // version and image URI.
            await Task.Run(() =>
            {
                string productName = _client.ReadProductName();
                string serialNumber = _client.ReadSerialNumber();
                string firmwareVersion = _client.ReadSoftwareVersion();
                int productConfig = _client.GetProductConfig();
                DeviceInfo = new DeviceInfo
                {
                    Name = productConfig == 0x324 ? "USB-C Flex Adapter" : "USB-C Flex Adapter",
                    SerialNumber = serialNumber,
                    FirmwareVersion = firmwareVersion,
                    HardwareVersion = "N/A",
                    ProductName = productName,
                    ImageResourceUri = BaseResourcePath + "USB_C_Flex_Adapter_Rendering_right_cropped.png"
                };
            });
        }
    }
}
