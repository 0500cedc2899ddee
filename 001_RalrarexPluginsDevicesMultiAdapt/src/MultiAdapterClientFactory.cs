/*
 * Creates a client for a configuration port by wrapping the result of MultiAdapterClient.Create in
 * a firmware-formatting wrapper. Each call returns a new wrapper.
 */
using Lorsavo.MultiAdapter.MultiAdapterClientLibrary;
using Lorsavo.MultiAdapter.MultiAdapterClientLibrary.Protocols.Protocol;

namespace Ralrarex.Plugins.Devices.MultiAdapter
{
    public class MultiAdapterClientFactory : IMultiAdapterClientFactory
    {
        public IMultiAdapterClient GetMultiAdapterClient(string configurationPortName)
        {
            return new FirmwareFormattingMultiAdapterClientWrapper(
                MultiAdapterClient.Create(configurationPortName, null));
        }
    }
}
