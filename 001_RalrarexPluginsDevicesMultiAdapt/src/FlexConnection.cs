/*
 * Device connection for the Flex protocol over a pair of adapter serial ports. ConnectAsync builds
 * and initializes a MultiAdapterFlexApi on them, and DisconnectAsync takes it down again.
 */
using System;
using System.Threading.Tasks;
using Ralrarex.Common.Devices;
using Ralrarex.Common.Flex.Devices;
using Ralrarex.Common.Flex.Protocol;

namespace Ralrarex.Plugins.Devices.MultiAdapter
{
    public sealed class FlexConnection : IFlexConnection
    {
        private readonly CompositeUsbComPortParameters _parameters;
        private readonly IFlexProtocolFactory _protocolFactory;
        private readonly InitialProtocol _initialProtocol;
        private readonly IMultiAdapterClientFactory _clientFactory;
        private IFlexApi _api;

        public FlexConnection(IDeviceConnectionParameters connectionParameters, IFlexProtocolFactory protocolFactory, InitialProtocol initialProtocol, IMultiAdapterClientFactory clientFactory, Func<Task> connectFailedAction = null)
        {
            _protocolFactory = protocolFactory;
            _initialProtocol = initialProtocol;
            _clientFactory = clientFactory;

            if (connectionParameters is CompositeUsbComPortParameters parameters)
            {
                _parameters = parameters;
            }
            else
            {
                // Any other parameter type, including null, is rejected at construction.
                throw new ArgumentException("connectionParameters");
            }
        }

        public IDeviceConnectionParameters ConnectionParameters => _parameters;

        public async Task<IDeviceApi> ConnectAsync()
        {
            // ComPort2 is passed before ComPort1. Each call builds a new api, and it replaces the
            // held one only after Initialize completes.
            var api = new MultiAdapterFlexApi(_parameters.ComPort2, _parameters.ComPort1, _protocolFactory, _initialProtocol, _clientFactory);
            await api.Initialize();
            _api = api;
            return _api;
        }
        
        public async Task DisconnectAsync()
        {
            // Does nothing if ConnectAsync never completed; otherwise the device is disconnected
            // before the api is disposed.
            if (_api == null)
            {
                return;
            }

            await _api.DisconnectFlexDevice();
            await _api.DisposeAsync();
        }
    }
}
