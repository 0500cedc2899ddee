// Stand-in for the host program's IO-Link contracts: connections, port API base, process data, events.
using Ralrarex.Common.Devices;
using Ralrarex.Common.Devices.IoLink;
using Ralrarex.Common.Interfaces;
using Ralrarex.Common.Logging;

namespace Ralrarex.Common.IoLink
{
    public interface IIoLinkMasterConnection : IDeviceConnection
    {
    }
}

namespace Ralrarex.Common.IoLink.Configuration
{
    /// <summary>The user's port settings: mode names keyed by the port API's type name.</summary>
    public class PortsConfiguration
    {
        public Dictionary<string, string> Modes { get; } = new();
    }
}

namespace Ralrarex.Common.MultiAdapter
{
    public interface IIoLinkApiExtensions
    {
        IEnumerable<IApiExtension> Extensions { get; }
    }
}

namespace Ralrarex.Common.Devices.IoLink
{
    public enum OperationalState { Unknown, Operate, Error }

    public enum Mode { Inactive, Master }

    public class ProcessData
    {
        public ProcessData(byte[] data, bool valid)
        {
            Data = data;
            Valid = valid;
        }

        public byte[] Data { get; }
        public bool Valid { get; }
        public DateTime TimeStamp { get; set; } = DateTime.Now;
    }

    public enum EventMode { Single, Disappears, Appears, Alert }
    public enum EventInstance { InstanceUnknown, Remote, Local }
    public enum EventType { Notification, Warning, Error, Undefined }

    public class Event
    {
        public Event(EventMode mode, EventInstance instance, EventType type, int code, DateTime timeStamp)
        {
            Mode = mode;
            Instance = instance;
            Type = type;
            Code = code;
            TimeStamp = timeStamp;
        }

        public EventMode Mode { get; }
        public EventInstance Instance { get; }
        public EventType Type { get; }
        public int Code { get; }
        public DateTime TimeStamp { get; }
    }

    public class EventOccuredEventArgs : EventArgs
    {
        public EventOccuredEventArgs(Event ioLinkEvent) => Event = ioLinkEvent;

        public Event Event { get; }
    }

    public interface ISupportEvents
    {
        event EventHandler<EventOccuredEventArgs> EventsOccured;
        IEnumerable<Event> GetEvents();
    }

    /// <summary>What the host knows of the IO-Link device on a port.</summary>
    public class DeviceInfo
    {
        public TimeSpan MasterCycleTime { get; set; }
    }

    public interface IIoLinkMaster : IDevice
    {
        IEnumerable<IApiExtension> Extensions { get; }
    }

    public class IoLinkMasterIdentity : DeviceIdentity
    {
        public PluginInterfaces.IoLinkMaster.IMasterInfo MasterInfo { get; set; }
    }
}

namespace Ralrarex.Common.Devices.IoLink.ErrorHandling
{
    public class CommunicationException : Exception
    {
        public CommunicationException(string message, int errorCode, Exception inner = null) : base(message, inner) => ErrorCode = errorCode;

        public int ErrorCode { get; }
    }

    /// <summary>Turns master errors into the host's communication exceptions.</summary>
    public static class CommunicationErrorHandler
    {
        public static Exception CreateException(int errorCode) =>
            new CommunicationException($"IO-Link communication error 0x{errorCode:X4}", errorCode);

        public static Exception CreateExceptionForMethod(string method, Exception exception) =>
            new CommunicationException($"IO-Link communication failed in {method}: {exception.Message}", 0, exception);
    }
}

namespace Ralrarex.Common.PluginInterfaces.IoLinkMaster
{
    public interface IMasterInfo
    {
        string Name { get; }
        string FirmwareVersion { get; }
        string SerialNumber { get; }
        string InstanceName { get; }
        string MasterType { get; }
        string ImageUri { get; }
    }

    public class MasterInfo : IMasterInfo
    {
        public MasterInfo(string name, string firmwareVersion, string serialNumber, string instanceName, string masterType, string imageUri)
        {
            Name = name;
            FirmwareVersion = firmwareVersion;
            SerialNumber = serialNumber;
            InstanceName = instanceName;
            MasterType = masterType;
            ImageUri = imageUri;
        }

        public string Name { get; }
        public string FirmwareVersion { get; }
        public string SerialNumber { get; }
        public string InstanceName { get; }
        public string MasterType { get; }
        public string ImageUri { get; }
    }

    public interface IIoLinkMasterApi : IDeviceApi
    {
        Interfaces.DeviceInfo DeviceInfo { get; }
        IMasterInfo MasterInfo { get; }
        IEnumerable<IPortApi> PortApis { get; }
        ConnectionInfo ConnectionInfo { get; }
        /// <summary>Called by the host's scheduler once a cycle.</summary>
        void CyclicTask();
    }

    public interface IPortApi
    {
        OperationalState OperationalState { get; }
        event EventHandler<ProcessData> ProcessDataUpdated;
        ProcessData GetProcessDataIn();
        ProcessData GetProcessDataOut();
        void SetProcessDataOut(byte[] data);
        byte[] ReadParameter(int index, int subIndex, int size);
        void WriteParameter(int index, int subIndex, byte[] value);
    }

    public interface IHavePortConfiguration
    {
        Enum SelectedPortConfiguration { get; set; }
    }

    public abstract class PortApiBase : IPortApi
    {
        protected static readonly ILogger Logger = Logger<PortApiBase>.Create();

        public Mode Mode { get; protected set; }
        /// <summary>Set by the host from the device's description.</summary>
        public int PdiByteCount { get; set; }
        public int PdoByteCount { get; set; }
        public abstract OperationalState OperationalState { get; protected set; }
        protected abstract object LockObject { get; }

        public event EventHandler<ProcessData> ProcessDataUpdated;

        public abstract ProcessData GetProcessDataIn();
        public abstract ProcessData GetProcessDataOut();
        public abstract void SetProcessDataOut(byte[] data);
        public abstract byte[] ReadParameter(int index, int subIndex, int size);
        public abstract void WriteParameter(int index, int subIndex, byte[] value);

        protected abstract void SetDeviceOperational(Devices.IoLink.DeviceInfo deviceInfo);

        /// <summary>No device description here: a device in Operate runs at a 2 ms master cycle.</summary>
        protected OperationalState UpdateState(OperationalState state)
        {
            SetDeviceOperational(state == OperationalState.Operate ? new Devices.IoLink.DeviceInfo { MasterCycleTime = TimeSpan.FromMilliseconds(2) } : null);
            return state;
        }

        protected void UpdateProcessData(byte[] data, bool valid, DateTime? timeStamp = null) =>
            ProcessDataUpdated?.Invoke(this, new ProcessData(data, valid) { TimeStamp = timeStamp ?? DateTime.Now });
    }
}
