// Stand-in for the host program's device manager: connects a plug-in's connection, wraps the API that it
// returns as the host's master item (IO-Link or Flex), and lists the items for the item selector.
using Ralrarex.Common.Devices.IoLink;
using Ralrarex.Common.Flex.Devices;
using Ralrarex.Common.Interfaces;
using Ralrarex.Common.MultiAdapter;
using Ralrarex.Common.PluginInterfaces;
using Ralrarex.Common.PluginInterfaces.IoLinkMaster;

namespace Ralrarex.Common.Devices
{
    public class MasterDevice : IConnectable, IDevice, IItemModelContainer
    {
        public MasterDevice(IDeviceConnection connection, IDeviceApi api, DeviceIdentity identity, IEnumerable<IApiExtension> extensions)
        {
            Connection = connection;
            Api = api;
            Identity = identity;
            Extensions = extensions;
        }

        public IDeviceConnection Connection { get; }
        public IDeviceApi Api { get; }
        public DeviceIdentity Identity { get; }
        public IEnumerable<IApiExtension> Extensions { get; }
        public bool Connected { get; internal set; } = true;
        public IDeviceConnectionParameters ConnectionParameters => Connection.ConnectionParameters;
        public object ItemModel => this;
    }

    public class IoLinkMasterDevice : MasterDevice, IIoLinkMaster
    {
        public IoLinkMasterDevice(IDeviceConnection connection, IIoLinkMasterApi api)
            : base(connection, api, new IoLinkMasterIdentity { Name = api.MasterInfo.Name, MasterInfo = api.MasterInfo },
                (api as IIoLinkApiExtensions)?.Extensions ?? Enumerable.Empty<IApiExtension>())
        {
        }
    }

    public class FlexMasterDevice : MasterDevice, IFlexMaster
    {
        public FlexMasterDevice(IDeviceConnection connection, IFlexApi api)
            : base(connection, api, new FlexMasterIdentity
            {
                Name = api.DeviceInfo.Name,
                MasterInfo = new MasterInfo(api.DeviceInfo.Name, api.DeviceInfo.FirmwareVersion, api.DeviceInfo.SerialNumber,
                    api.DeviceInfo.Name, "", api.DeviceInfo.ImageResourceUri)
            }, api.Extensions)
        {
        }
    }

    public class DeviceManager : IDeviceManager
    {
        private readonly List<MasterDevice> _devices = new();

        public IReadOnlyList<MasterDevice> Devices => _devices;

        public async Task ConnectDevice(IDeviceConnection connection, IDeviceFactory factory)
        {
            var api = await connection.ConnectAsync();
            MasterDevice device;
            switch (api)
            {
                case IIoLinkMasterApi ioLink:
                    device = new IoLinkMasterDevice(connection, ioLink);
                    break;
                case IFlexApi flex:
                    device = new FlexMasterDevice(connection, flex);
                    break;
                default:
                    throw new NotSupportedException($"{api?.GetType().Name} is neither an IO-Link nor a Flex master.");
            }

            _devices.Add(device);
        }

        public async Task Disconnect(IConnectable device)
        {
            var master = (MasterDevice)device;
            await master.Connection.DisconnectAsync();
            master.Connected = false;
            _devices.Remove(master);
        }
    }
}
