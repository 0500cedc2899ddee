/*
 * Device factory for the USB-C multiadapter. Discover scans for composite ports of product id
 * 0324, and CreateConnection turns each parameter set into an IO-Link or Flex connection. The
 * protocol comes from the parameters when they carry one and otherwise from the factory default;
 * Unchanged asks the adapter for its current communication mode. Each scan is preceded by an
 * awaited failed-firmware-update event. The configuration given through SetPortsConfiguration goes
 * to every IO-Link connection created afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Lorsavo.MultiAdapter.MultiAdapterClientLibrary;
using Ralrarex.Common.Devices;
using Ralrarex.Common.Flex.Protocol;
using Ralrarex.Common.IoLink.Configuration;
using Caliburn.Micro;

namespace Ralrarex.Plugins.Devices.MultiAdapter
{
    public class DeviceFactoryPro : IDeviceFactory, IDiscoverableDevice, IRequirePortsConfiguration
    {
        private const string UsbProductId = "0324";

        private readonly IMultiAdapterClientFactory _clientFactory;
        private readonly string _displayName;
        private readonly IEventAggregator _eventAggregator;
        private readonly InitialProtocol _initialProtocol;
        private readonly IFlexProtocolFactory _protocolFactory;
        private readonly DeviceTypeTag[] _tags;
        private PortsConfiguration _portConfiguration;

        public DeviceFactoryPro(IFlexProtocolFactory protocolFactory, DeviceTypeTag[] tags, InitialProtocol initialProtocol, IMultiAdapterClientFactory clientFactory, IEventAggregator eventAggregator, string displayName)
        {
            _protocolFactory = protocolFactory;
            _tags = tags;
            _initialProtocol = initialProtocol;
            _clientFactory = clientFactory;
            _eventAggregator = eventAggregator;
            _displayName = displayName;
        }

        /// <summary>
        /// A new description object is built on each read.
        /// </summary>
        public DeviceDescription Description => new DeviceDescription
        {
            Vendor = "Lorsavo",
            Type = "MultiAdapter",
            DisplayName = _displayName,
            LogoUri = null,
            MasterType = "MULTIADAPTER_LORSAVO_USB_C",
            Tags = _tags,
        };

        /// <summary>
        /// Returns null; parameters come from Discover or from the caller instead.
        /// </summary>
        public IDeviceConnectionParameters GetDefaultParameters()
        {
            return null;
        }

        public IDeviceConnection CreateConnection(IDeviceConnectionParameters connectionParameters)
        {
            // Parameters of any other type yield null rather than an exception.
            if (connectionParameters is CompositeUsbComPortParameters composite)
            {
                var protocol = _initialProtocol;

                // Parameters that carry a protocol override the factory default. The int is cast
                // without a range check, so an undefined value reaches the throwing default
                // branch.
                if (connectionParameters is MultiAdapterDeviceConnectionParameters multiAdapterParams)
                {
                    protocol = (InitialProtocol)multiAdapterParams.Protocol;
                }

                switch (protocol)
                {
                    case InitialProtocol.Unchanged:
                        // A short-lived client on ComPort2 reads the mode the adapter is in now
                        // and is disposed before the connection is built.
                        var multiAdapterClient = _clientFactory.GetMultiAdapterClient(composite.ComPort2);
                        var currentMode = multiAdapterClient.GetCommunicationMode();
                        multiAdapterClient.Dispose();

                        // Off and the RS485, SingleWire and Serial modes map to IO-Link, Flex maps
                        // to Flex, and any other value throws.
                        switch (currentMode)
                        {
                            case CommunicationMode.Off:
                            case CommunicationMode.RS485:
                            case CommunicationMode.SingleWire:
                            case CommunicationMode.Serial:
                                return new IoLinkConnection(CreateIoLinkConnectionParameters(composite), _clientFactory, _portConfiguration);

                            case CommunicationMode.Flex:
                                return new FlexConnection(CreateFlexConnectionParameters(composite), _protocolFactory, _initialProtocol, _clientFactory);

                            default:
                                throw new System.ArgumentOutOfRangeException();
                        }

                    case InitialProtocol.IoLink:
                        return new IoLinkConnection(CreateIoLinkConnectionParameters(composite), _clientFactory, _portConfiguration);

                    case InitialProtocol.Flex:
                        return new FlexConnection(CreateFlexConnectionParameters(composite), _protocolFactory, _initialProtocol, _clientFactory);

                    // Swio throws just like an unknown value.
                    case InitialProtocol.Swio:
                    default:
                        throw new System.ArgumentOutOfRangeException();
                }
            }

            return null;
        }

        public async Task<IEnumerable<IDeviceConnectionParameters>> Discover()
        {
            // Awaited first, so handlers of the failed-update event run before any port scan.
            await CheckForFailedUpdates();

            var ports = await Task.Run(() =>
            {
                // Any scan failure is swallowed and reported as an empty result.
                try
                {
                    return DeviceFactoryHelpers.FindCompositeUsbComPorts(UsbProductId);
                }
                catch
                {
                    // ignore
                }

                return new List<CompositeUsbComPortParameters>();
            });

            return ports;
        }

        public async Task<IEnumerable<IDeviceConnection>> DiscoverConnections()
        {
            var parameters = await Discover();
            // Select is lazy, so CreateConnection runs on each enumeration of the result;
            // enumerating twice builds new connections and, for Unchanged, queries the adapters
            // again. Discover yields only CompositeUsbComPortParameters, so no null entries arise
            // here.
            return parameters.Select(CreateConnection);
        }

        public void SetPortsConfiguration(PortsConfiguration configuration)
        {
            // Only connections created after this call receive this configuration; earlier ones
            // were given the previous value, which is null before the first call.
            _portConfiguration = configuration;
        }

        private Task CheckForFailedUpdates()
        {
            return _eventAggregator.PublishOnCurrentThreadAsync(new CheckForFailedFirmwareUpdateDeviceEvent("USB-C Flex Adapter"));
        }

        private MultiAdapterDeviceConnectionParameters CreateIoLinkConnectionParameters(CompositeUsbComPortParameters composite)
        {
            // Recording the protocol means a later CreateConnection with these parameters takes
            // the explicit IoLink branch instead of querying the adapter.
            return new MultiAdapterDeviceConnectionParameters()
            {
                Protocol = (int)InitialProtocol.IoLink,
                ComPort1 = composite.ComPort1,
                ComPort2 = composite.ComPort2
            };
        }

        /// <summary>
        /// Same as above, with Flex recorded as the protocol.
        /// </summary>
        private MultiAdapterDeviceConnectionParameters CreateFlexConnectionParameters(CompositeUsbComPortParameters composite)
        {
            return new MultiAdapterDeviceConnectionParameters()
            {
                Protocol = (int)InitialProtocol.Flex,
                ComPort1 = composite.ComPort1,
                ComPort2 = composite.ComPort2
            };
        }
    }
}
