// Stand-in for the adapter vendor's SMI client library (the IO-Link master's standardized master interface):
// the transport opens the adapter's data port and the SMI calls are answered by the SimulatedAdapter's
// single IO-Link port and its sensor.
using Lorsavo.Common.Utils.Endianness;
using Lorsavo.MultiAdapter.Simulation;
using Lorsavo.Smi.SmiClientLibrary.Transport;

namespace Lorsavo.Smi.SmiClientLibrary.Transport
{
    public interface ITransport
    {
        void Open();
        void Close();
    }

    public class Transport : ITransport
    {
        private readonly string _portName;

        public Transport(string portName, BigEndianConverter converter, object logger)
        {
            _portName = portName;
        }

        internal SimulatedAdapter Adapter { get; private set; }

        public void Open()
        {
            Adapter = SimulatedAdapter.Find(_portName);
            Adapter.DataPortOpen = true;
        }

        public void Close()
        {
            if (Adapter != null)
            {
                Adapter.DataPortOpen = false;
            }

            Adapter = null;
        }
    }
}

namespace Lorsavo.Smi.SmiClientLibrary.Application
{
    public class SmiException : Exception
    {
        public SmiException(ushort errorCode, string message) : base(message)
        {
            ErrorCode = errorCode;
        }

        public ushort ErrorCode { get; }
    }

    public class SmiOnRequestData
    {
        public byte[] OnRequestData { get; set; }
    }

    public class SmiPdIn
    {
        public byte[] InputProcessData { get; set; }
        public byte Pqi { get; set; }
    }

    public class SmiPdInOut : SmiPdIn
    {
        /// <summary>PQI bit: the input data are valid.</summary>
        public const byte PortQualifier = 0x80;

        public byte[] OutputProcessData { get; set; }
    }

    public class SmiPortStatus
    {
        public enum StatusInfo { NoDevice, PortDownLimitcheck, PortDownVoltage, PortDownInitError, Operate, PreOp, PortDownGeneric, NeverUsed, Unknown }

        public StatusInfo PortStatusInfo { get; set; }
    }

    public class SmiIolEvent
    {
        public enum EvMode { Single, Disappears, Appears, Alert }
        public enum EvInstance { InstanceUnknown, Application, Runtime, Master, Remote, Local }
        public enum EvType { Notification, Warning, Error, Undefined }

        public ushort EventCode { get; set; }
        public EvMode Mode { get; set; }
        public EvInstance Instance { get; set; }
        public EvType Type { get; set; }

        public EvMode IolEventMode() => Mode;
        public EvInstance IolEventInstance() => Instance;
        public EvType IolEventType() => Type;
    }

    /// <summary>
    /// Master on one port (index 0). Error codes of this stand-in: 0x1000 no device in Operate, 0x4002 no
    /// such port, 0x8011 index not available (the IO-Link ISDU error).
    /// </summary>
    public class Smi : IDisposable
    {
        private readonly Transport.Transport _transport;
        private bool _streaming;

        public Smi(ITransport transport, bool unused, object logger)
        {
            _transport = (Transport.Transport)transport;
        }

        public event EventHandler<SmiIolEvent> IolEventReceived;
        public event EventHandler<SmiPdIn> PdInValuesReceived;

        public void Dispose()
        {
        }

        public SmiPortStatus SMI_PortStatus(byte port)
        {
            var adapter = Adapter(port);
            var status = adapter.PortOperational ? SmiPortStatus.StatusInfo.Operate
                : !adapter.PowerEnabled ? SmiPortStatus.StatusInfo.PortDownVoltage
                : SmiPortStatus.StatusInfo.NoDevice;
            return new SmiPortStatus { PortStatusInfo = status };
        }

        public SmiOnRequestData SMI_DeviceRead(byte port, ushort index, byte subIndex)
        {
            var adapter = Operational(port);
            if (!adapter.SensorParameters.TryGetValue((index, subIndex), out var value))
            {
                throw new SmiException(0x8011, "Index not available");
            }

            return new SmiOnRequestData { OnRequestData = value };
        }

        public void SMI_DeviceWrite(byte port, ushort index, byte subIndex, byte[] data)
        {
            Operational(port).SensorParameters[(index, subIndex)] = data;
        }

        public void SMI_PDOut(byte port, bool valid, byte[] data)
        {
            Operational(port).ProcessDataOut = data;
        }

        /// <summary>The sensor's input is a 16-bit count, one step a cycle, with the PQI valid bit set.</summary>
        public SmiPdInOut SMI_PDInOut(byte port)
        {
            var adapter = Operational(port);
            var pdIn = NextInput(adapter);
            return new SmiPdInOut { InputProcessData = pdIn.InputProcessData, Pqi = pdIn.Pqi, OutputProcessData = adapter.ProcessDataOut };
        }

        /// <summary>While streaming, each cycle's input is also sent as an event.</summary>
        public void SMI_Subscribe(byte port, bool enable, uint cycles)
        {
            Adapter(port);
            _streaming = enable;
        }

        private SmiPdIn NextInput(SimulatedAdapter adapter)
        {
            var count = ++adapter.ProcessDataCounter;
            var pdIn = new SmiPdIn { InputProcessData = new[] { (byte)(count >> 8), (byte)count }, Pqi = SmiPdInOut.PortQualifier };
            if (_streaming)
            {
                PdInValuesReceived?.Invoke(this, pdIn);
            }

            return pdIn;
        }

        private SimulatedAdapter Adapter(byte port)
        {
            var adapter = _transport.Adapter ?? throw new InvalidOperationException("The transport is not open.");
            if (port != 0)
            {
                throw new SmiException(0x4002, "No such port");
            }

            return adapter;
        }

        private SimulatedAdapter Operational(byte port)
        {
            var adapter = Adapter(port);
            return adapter.PortOperational ? adapter : throw new SmiException(0x1000, "No device in Operate");
        }
    }
}
