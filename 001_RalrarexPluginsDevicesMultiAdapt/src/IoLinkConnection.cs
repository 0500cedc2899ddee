/*
 * Opens and closes an IO-Link master connection over a pair of USB COM ports. The constructor
 * accepts only CompositeUsbComPortParameters. ConnectAsync builds and initializes a
 * MultiAdapterIoLinkApi and keeps it so that DisconnectAsync can dispose it. DisconnectAsync does
 * nothing if no connection was ever made.
 */
using System;
using System.Threading.Tasks;
using Ralrarex.Common.IoLink;
using Ralrarex.Common.IoLink.Configuration;
using Caliburn.Micro;
using Lorsavo.MultiAdapter.MultiAdapterClientLibrary;
using Ralrarex.Common.Devices;
using Ralrarex.Common.Devices.IoLink;

namespace Ralrarex.Plugins.Devices.MultiAdapter
{
    public sealed class IoLinkConnection : IIoLinkMasterConnection
    {
        private readonly IMultiAdapterClientFactory _clientFactory;
        private readonly CompositeUsbComPortParameters _parameters;
        private readonly PortsConfiguration _portsConfiguration;
        private MultiAdapterIoLinkApi? _api;

        public IoLinkConnection(
            IDeviceConnectionParameters connectionParameters,
            IMultiAdapterClientFactory clientFactory,
            PortsConfiguration portsConfiguration)
        {
            _clientFactory = clientFactory;
            _portsConfiguration = portsConfiguration;

            if (connectionParameters is CompositeUsbComPortParameters parameters)
            {
                _parameters = parameters;
            }
            else
            {
                // Any other parameter type is rejected here, and the exception message is the
                // parameter name.
                throw new ArgumentException(nameof(connectionParameters));
            }
        }

        public IDeviceConnectionParameters ConnectionParameters => _parameters;

        public async Task<IDeviceApi> ConnectAsync()
        {
            // The ports are passed as ComPort2 first, then ComPort1.
            var api = new MultiAdapterIoLinkApi(
                _parameters.ComPort2, _parameters.ComPort1, _clientFactory, _portsConfiguration);
            await api.Initialize();

            // The field is set only after Initialize completes, so if initialization throws, the
            // earlier value stays in place.
            _api = api;
            return _api;
        }

        public async Task DisconnectAsync()
        {
            if (_api == null)
            {
                return;
            }

            await _api.DisposeAsync();
        }
    }
}
