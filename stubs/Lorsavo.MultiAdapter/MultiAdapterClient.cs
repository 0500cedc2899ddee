// Stand-in for the adapter vendor's MultiAdapterClientLibrary: the client that configures the adapter over
// its SDL port. It drives the SimulatedAdapter behind the port instead of hardware.
using Lorsavo.MultiAdapter.MultiAdapterClientLibrary.Protocols.Protocol;
using Lorsavo.MultiAdapter.Simulation;
using Lorsavo.Sdl.SdlClientLibrary.Uds;

namespace Lorsavo.MultiAdapter.MultiAdapterClientLibrary
{
    /// <summary>
    /// The plug-in's factory opens IO-Link for Off, RS485, SingleWire and Serial and Flex for Flex, and
    /// itself sets IOLink, Ui10 and Sio: here IOLink and Ui10 are names of Serial, Sio a name of Flex.
    /// </summary>
    public enum CommunicationMode { Off = 0, Serial = 1, IOLink = Serial, Ui10 = Serial, Flex = 2, Sio = Flex, RS485 = 3, SingleWire = 4 }
    public enum FlexTxAmplitude { Full, Half }
    public enum FlexGndPin { Pin1, Pin2 }
    public enum SingleWireOutputPin { Pin2, Pin4 }
    public enum SingleWirePullResistor { None, PullUp, PullDown }
    public enum UartBaudrate { B9600, B38400, B115200, B230400 }
    public enum UartParity { None, Even, Odd }
    public enum UartStopbits { One, Two }
    public enum Error { None, Failure }

    public class ErrorEvent
    {
        public int ErrorCode { get; set; }
        public int EventTime { get; set; }
        public int ErrorsLeft { get; set; }
    }

    public interface IMultiAdapterClient : IDisposable
    {
        string ReadProductName();
        string ReadSoftwareVersion();
        string ReadSerialNumber();
        string ReadUniqueIdentifier();
        void SetCommunicationMode(CommunicationMode communicationMode);
        CommunicationMode GetCommunicationMode();
        void ConfigureFlex(bool rxInvert, bool txInvert, FlexTxAmplitude txAmplitude, byte rxThreshold, FlexGndPin gndPin, ushort transientPeriodMs, ushort rxSuppressionUs, bool idleCurrentRefHigh = false);
        void SetFlexSupply(ushort txIdleMv);
        void ConfigureSingleWire(SingleWireOutputPin outputPin, SingleWirePullResistor pullResistor, bool invertCommunicationLine);
        void ConfigureRS485(bool rxInvert, bool txInvert);
        void ConfigureSerialPort(UartBaudrate baudrate, UartParity parity, UartStopbits stopbits);
        void EnableCommunication();
        void DisableCommunication();
        void EnablePowerSupply();
        void DisablePowerSupply();
        void SetPowerSupplyLevel(int voltageInMv);
        void ConfigureInterByteGap(int delay, int gapCount);
        int GetPowerSupplyLevel();
        int GetPowerSupplyOutputVoltage();
        int GetSensorSupplyVoltage();
        int GetUsbVoltage();
        int GetSensorCurrent();
        int GetProductConfig();
        int GetInterByteDelay();
        int GetInterByteGapCount();
        Error GetErrorState();
        void ResetErrorState();
        ErrorEvent GetErrorEvent();
        void EnableDebugMode();
        void DisableDebugMode();
        bool IsDebugModeEnabled();
        void Reset();
    }

    public class MultiAdapterClient : IMultiAdapterClient
    {
        private readonly string _portName;
        private int _interByteDelay, _interByteGapCount;
        private bool _debugMode, _disposed;

        private MultiAdapterClient(string portName)
        {
            _portName = portName;
            _ = Adapter;
        }

        /// <summary>Opens the configuration port; a port that does not exist throws IOException.</summary>
        public static IMultiAdapterClient Create(string portName, IProtocol protocol)
        {
            return new MultiAdapterClient(portName);
        }

        /// <summary>Each call goes to the adapter again, so an unplugged adapter throws IOException.</summary>
        private SimulatedAdapter Adapter => _disposed
            ? throw new ObjectDisposedException(nameof(MultiAdapterClient))
            : SimulatedAdapter.Find(_portName);

        public void Dispose() => _disposed = true;
        public string ReadProductName() => Adapter.ProductName;
        public string ReadSoftwareVersion() => Adapter.SoftwareVersion;
        public string ReadSerialNumber() => Adapter.SerialNumber;
        public string ReadUniqueIdentifier() => Adapter.CompositeId;
        public void SetCommunicationMode(CommunicationMode communicationMode) => Adapter.Mode = communicationMode;
        public CommunicationMode GetCommunicationMode() => Adapter.Mode;

        public void ConfigureFlex(bool rxInvert, bool txInvert, FlexTxAmplitude txAmplitude, byte rxThreshold, FlexGndPin gndPin, ushort transientPeriodMs, ushort rxSuppressionUs, bool idleCurrentRefHigh = false)
        {
            _ = Adapter;
        }

        public void SetFlexSupply(ushort txIdleMv) => Adapter.FlexSupplyMv = txIdleMv;
        public void ConfigureSingleWire(SingleWireOutputPin outputPin, SingleWirePullResistor pullResistor, bool invertCommunicationLine) => _ = Adapter;
        public void ConfigureRS485(bool rxInvert, bool txInvert) => _ = Adapter;

        public void ConfigureSerialPort(UartBaudrate baudrate, UartParity parity, UartStopbits stopbits)
        {
            var adapter = Adapter;
            adapter.Baudrate = baudrate;
            adapter.Parity = parity;
            adapter.Stopbits = stopbits;
        }

        public void EnableCommunication() => Adapter.CommunicationEnabled = true;
        public void DisableCommunication() => Adapter.CommunicationEnabled = false;
        public void EnablePowerSupply() => Adapter.PowerEnabled = true;
        public void DisablePowerSupply() => Adapter.PowerEnabled = false;
        public void SetPowerSupplyLevel(int voltageInMv) => Adapter.PowerSupplyLevelMv = voltageInMv;

        public void ConfigureInterByteGap(int delay, int gapCount)
        {
            _ = Adapter;
            _interByteDelay = delay;
            _interByteGapCount = gapCount;
        }

        public int GetPowerSupplyLevel() => Adapter.PowerSupplyLevelMv;
        public int GetPowerSupplyOutputVoltage() => Adapter.PowerEnabled ? Adapter.PowerSupplyLevelMv : 0;
        public int GetSensorSupplyVoltage() => Adapter.PowerEnabled ? Adapter.FlexSupplyMv : 0;
        public int GetUsbVoltage() => Adapter == null ? 0 : 5000;

        /// <summary>Firmware without current readout answers with a negative response.</summary>
        public int GetSensorCurrent() => Adapter.CurrentReadoutAvailable
            ? Adapter.SensorCurrent
            : throw new ServiceException(NegativeResponseCode.RequestOutOfRange);

        public int GetProductConfig() => Adapter.ProductConfig;
        public int GetInterByteDelay() => _interByteDelay;
        public int GetInterByteGapCount() => _interByteGapCount;
        public Error GetErrorState() => Adapter == null ? Error.Failure : Error.None;
        public void ResetErrorState() => _ = Adapter;
        public ErrorEvent GetErrorEvent() => new ErrorEvent();
        public void EnableDebugMode() => _debugMode = true;
        public void DisableDebugMode() => _debugMode = false;
        public bool IsDebugModeEnabled() => _debugMode;

        public void Reset()
        {
            var adapter = Adapter;
            adapter.PowerEnabled = false;
            adapter.CommunicationEnabled = false;
            adapter.Mode = CommunicationMode.Off;
        }
    }
}

namespace Lorsavo.MultiAdapter.MultiAdapterClientLibrary.Protocols.Protocol
{
    /// <summary>A transport protocol for the client; null takes the default.</summary>
    public interface IProtocol
    {
    }
}

namespace Lorsavo.Sdl.SdlClientLibrary.Uds
{
    public enum NegativeResponseCode : byte { RequestOutOfRange = 0x31, GeneralProgrammingFailure = 0x72 }

    /// <summary>A negative response of the adapter to a UDS request.</summary>
    public class ServiceException : Exception
    {
        public ServiceException(NegativeResponseCode nrc) : base($"Negative response 0x{(byte)nrc:X2}")
        {
            Nrc = nrc;
        }

        public NegativeResponseCode Nrc { get; }
    }
}
