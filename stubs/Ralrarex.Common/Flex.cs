// Stand-in for the host program's Flex contracts: the Flex API, device descriptions and the protocol
// stack. The host's protocol stacks are not rebuilt: FlexProtocolFactory gives plain layers over the port.
using Lorsavo.Common.IO.SerialPorts;
using Ralrarex.Common.Devices;
using Ralrarex.Common.Flex.DeviceDescription;
using Ralrarex.Common.Flex.Protocol.Application.ConfigBus;
using Ralrarex.Common.Flex.Protocol.Application.FlexCom;
using Ralrarex.Common.Flex.Protocol.Application.ModBus;
using Ralrarex.Common.Flex.Protocol.DataLink.Cpx;
using Ralrarex.Common.Flex.Protocol.DataLink.Slim;
using Ralrarex.Common.Interfaces;

namespace Ralrarex.Common.Flex.DeviceDescription
{
    public enum Baudrate { B9600, B38400, B230400 }
    public enum Parity { None, Even, Odd, Mark }
    public enum StopBits { One, Two }
    public enum TxAmplitude { Full, Half }
    public enum FlexProtocolType { FlexCom, ConfigBus, Slim, Cpx, ModBus }

    public class UartConfig
    {
        public Baudrate Baudrate { get; set; } = Baudrate.B38400;
        public Parity Parity { get; set; }
        public StopBits StopBits { get; set; }
    }

    public class PhyConfig
    {
        public bool RxInvert { get; set; }
        public bool TxInvert { get; set; }
        public TxAmplitude TxAmplitude { get; set; }
        public bool GndOnPin2 { get; set; }
        public int RxThreshold { get; set; }
        public bool RxIdleReferenceHigh { get; set; }
        public ushort RxSuppressionUs { get; set; }
    }

    /// <summary>How a Flex product is powered and talked to.</summary>
    public class FlexDeviceDescription
    {
        public string Name { get; set; }
        public FlexProtocolType ProtocolType { get; set; }
        public UartConfig UartConfig { get; set; } = new();
        public PhyConfig PhyConfig { get; set; } = new();
        public ushort DeviceSupplyMv { get; set; }
        public ushort TransientPeriodMs { get; set; }
        public int DelayAfterPowerOnMs { get; set; }
    }
}

namespace Ralrarex.Common.Flex.Protocol.Application.FlexCom
{
    public interface IFlexComDataLink : IDisposable { }
    public interface IFlexComApplicationLayer : IDisposable { }
}

namespace Ralrarex.Common.Flex.Protocol.Application.ConfigBus
{
    public interface IConfigBusDataLink : IDisposable { }
    public interface IConfigBusApplicationLayer : IDisposable { }
}

namespace Ralrarex.Common.Flex.Protocol.Application.ModBus
{
    public interface IModBusDataLink : IDisposable { }
    public interface IModBusApplicationLayer : IDisposable { }
}

namespace Ralrarex.Common.Flex.Protocol.DataLink.Cpx
{
    public interface ICpxProtocol : IDisposable { }
}

namespace Ralrarex.Common.Flex.Protocol.DataLink.Slim
{
    public interface ISlimProtocol : IDisposable { }
}

namespace Ralrarex.Common.Flex.Protocol
{
    public interface IFlexProtocolFactory
    {
        IFlexComDataLink CreateFlexComDataLink(ISerialPort port);
        IFlexComApplicationLayer CreateFlexComApplicationLayer(IFlexComDataLink dataLink);
        IConfigBusDataLink CreateConfigBusDataLink(ISerialPort port);
        IConfigBusApplicationLayer CreateConfigBusApplicationLayer(IConfigBusDataLink dataLink, int retries);
        ISlimProtocol CreateSlimProtocol(ISerialPort port);
        ICpxProtocol CreateCpxProtocol(ISerialPort port);
        IModBusDataLink CreateModBusDataLink(ISerialPort port);
        IModBusApplicationLayer CreateModBusApplicationLayer(IModBusDataLink dataLink);
    }

    /// <summary>A layer of the stack: its name and what it sits on, the port at the bottom.</summary>
    public class ProtocolLayer : IFlexComDataLink, IFlexComApplicationLayer, IConfigBusDataLink, IConfigBusApplicationLayer,
        IModBusDataLink, IModBusApplicationLayer, ICpxProtocol, ISlimProtocol
    {
        public ProtocolLayer(string name, ISerialPort port, ProtocolLayer lower = null)
        {
            Name = name;
            Port = port;
            Lower = lower;
        }

        public string Name { get; }
        public ISerialPort Port { get; }
        public ProtocolLayer Lower { get; }
        public bool Disposed { get; private set; }

        public void Dispose() => Disposed = true;

        public override string ToString() =>
            Name + " over " + (Lower?.ToString() ?? $"{Port.PortName} ({(Port.IsOpen ? "open" : "closed")})");
    }

    public class FlexProtocolFactory : IFlexProtocolFactory
    {
        public IFlexComDataLink CreateFlexComDataLink(ISerialPort port) => new ProtocolLayer("FlexCom data link", port);
        public IFlexComApplicationLayer CreateFlexComApplicationLayer(IFlexComDataLink dataLink) => Over("FlexCom application", dataLink);
        public IConfigBusDataLink CreateConfigBusDataLink(ISerialPort port) => new ProtocolLayer("ConfigBus data link", port);
        public IConfigBusApplicationLayer CreateConfigBusApplicationLayer(IConfigBusDataLink dataLink, int retries) => Over("ConfigBus application", dataLink);
        public ISlimProtocol CreateSlimProtocol(ISerialPort port) => new ProtocolLayer("Slim", port);
        public ICpxProtocol CreateCpxProtocol(ISerialPort port) => new ProtocolLayer("Cpx", port);
        public IModBusDataLink CreateModBusDataLink(ISerialPort port) => new ProtocolLayer("ModBus data link", port);
        public IModBusApplicationLayer CreateModBusApplicationLayer(IModBusDataLink dataLink) => Over("ModBus application", dataLink);

        private static ProtocolLayer Over(string name, object lower) => new(name, ((ProtocolLayer)lower).Port, (ProtocolLayer)lower);
    }
}

namespace Ralrarex.Common.Flex.Devices
{
    public interface IFlexConnection : IDeviceConnection
    {
    }

    public interface IFlexApi : IDeviceApi
    {
        Interfaces.DeviceInfo DeviceInfo { get; }
        IEnumerable<IApiExtension> Extensions { get; }
        event EventHandler Disconnected;
        Task<IFlexComApplicationLayer> ConnectFlexComDevice(FlexDeviceDescription product);
        Task<IConfigBusApplicationLayer> ConnectConfigBusDevice(FlexDeviceDescription product);
        Task<ISlimProtocol> ConnectSlimDevice(FlexDeviceDescription product);
        Task<ICpxProtocol> ConnectCpxDevice(FlexDeviceDescription product);
        Task<IModBusApplicationLayer> ConnectModBusDevice(FlexDeviceDescription product);
        Task DisconnectFlexDevice();
    }

    public interface IFlexApiWithAliveCheck
    {
        event EventHandler SensorDisconnected;
        void StartSensorCheck();
        void StopSensorCheck();
    }

    public interface ICanPowerCycleDevice
    {
        Task DoPowerCycle();
    }

    public interface ICanRecoverDeviceCommunication
    {
        void RecoverDeviceCommunication();
    }

    public interface IFlexMaster : IDevice
    {
        IEnumerable<IApiExtension> Extensions { get; }
    }

    public class FlexMasterIdentity : DeviceIdentity
    {
        public PluginInterfaces.IoLinkMaster.IMasterInfo MasterInfo { get; set; }
    }
}
