// Stand-in for the host program's device contracts (Ralrarex.Common.Devices): factories, connections,
// parameters and the firmware-update contracts that device plug-ins implement.
using Ralrarex.Common.IoLink.Configuration;

namespace Ralrarex.Common.Devices
{
    public interface IDeviceConnectionParameters : ICloneable
    {
    }

    /// <summary>The two serial ports of a composite USB device. Equal when both port names are equal.</summary>
    [Serializable]
    public class CompositeUsbComPortParameters : IDeviceConnectionParameters
    {
        public string ComPort1 { get; set; }
        public string ComPort2 { get; set; }

        public virtual object Clone() => new CompositeUsbComPortParameters { ComPort1 = ComPort1, ComPort2 = ComPort2 };

        public override bool Equals(object obj) =>
            obj is CompositeUsbComPortParameters other && other.ComPort1 == ComPort1 && other.ComPort2 == ComPort2;

        public override int GetHashCode() => (ComPort1 ?? "").GetHashCode() ^ (ComPort2 ?? "").GetHashCode();

        public override string ToString() => $"{ComPort1}+{ComPort2}";
    }

    public enum DeviceTypeTag { None, IoLink, Flex }

    public class DeviceDescription
    {
        public string Vendor { get; set; }
        public string Type { get; set; }
        public string DisplayName { get; set; }
        public Uri LogoUri { get; set; }
        public string MasterType { get; set; }
        public DeviceTypeTag[] Tags { get; set; }
    }

    public interface IDeviceFactory
    {
        DeviceDescription Description { get; }
        IDeviceConnectionParameters GetDefaultParameters();
        IDeviceConnection CreateConnection(IDeviceConnectionParameters connectionParameters);
    }

    public interface IDiscoverableDevice
    {
        Task<IEnumerable<IDeviceConnectionParameters>> Discover();
        Task<IEnumerable<IDeviceConnection>> DiscoverConnections();
    }

    public interface IRequirePortsConfiguration
    {
        void SetPortsConfiguration(PortsConfiguration configuration);
    }

    public interface IDeviceConnection
    {
        IDeviceConnectionParameters ConnectionParameters { get; }
        Task<IDeviceApi> ConnectAsync();
        Task DisconnectAsync();
    }

    public interface IDeviceApi : IAsyncDisposable
    {
        string PluginUniqueName { get; }
    }

    public interface IConnectable
    {
        bool Connected { get; }
        IDeviceConnectionParameters ConnectionParameters { get; }
    }

    public class DeviceIdentity
    {
        public string Name { get; set; }
    }

    public interface IDevice
    {
        DeviceIdentity Identity { get; }
    }

    public interface IDeviceManager
    {
        Task ConnectDevice(IDeviceConnection connection, IDeviceFactory factory);
        Task Disconnect(IConnectable device);
    }

    public class FirmwareUpdateInfo
    {
        public bool UpdateAvailable { get; set; }
        public Version Version { get; set; }
        public string FirmwareFile { get; set; }
    }

    public interface IFirmwareUpdateChecker
    {
        bool CanUpdate(IDevice device);
        Task<FirmwareUpdateInfo> IsUpdateAvailable(IDevice device);
    }

    public interface IFirmwareUpdateHandler
    {
        bool CanUpdate(IDevice device);
    }

    public interface IUpdateFileRequester
    {
        FileInfo RequestFile();
    }

    /// <summary>Asks the firmware handlers to look for devices that a failed update left in the bootloader.</summary>
    public class CheckForFailedFirmwareUpdateDeviceEvent
    {
        public CheckForFailedFirmwareUpdateDeviceEvent(string deviceName) => DeviceName = deviceName;

        public string DeviceName { get; }
    }

    /// <summary>The user asked to update a device, with a file, or with none to pick one.</summary>
    public interface IDeviceFirmwareUpdateEvent
    {
        IDevice Device { get; }
        string FirmwareFile { get; }
    }

    public class DeviceFirmwareUpdateEvent : IDeviceFirmwareUpdateEvent
    {
        public DeviceFirmwareUpdateEvent(IDevice device, string firmwareFile)
        {
            Device = device;
            FirmwareFile = firmwareFile;
        }

        public IDevice Device { get; }
        public string FirmwareFile { get; }
    }
}
