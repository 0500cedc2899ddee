/*
 * Returns an adapter client for a given configuration port name.
 */
using Lorsavo.MultiAdapter.MultiAdapterClientLibrary;

namespace Ralrarex.Plugins.Devices.MultiAdapter;

public interface IMultiAdapterClientFactory
{
	IMultiAdapterClient GetMultiAdapterClient(string configurationPortName);
}
