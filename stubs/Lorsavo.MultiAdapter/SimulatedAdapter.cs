// Stand-in for the USB-C adapter hardware, which is not here: an adapter with one IO-Link port and one
// sensor on it. The client, serial-port, SMI and firmware stand-ins in this folder all talk to it.
using Lorsavo.Common.Utils.SerialPort;
using Lorsavo.MultiAdapter.MultiAdapterClientLibrary;

namespace Lorsavo.MultiAdapter.Simulation;

public class SimulatedAdapter
{
    /// <summary>The adapters plugged into this machine's USB; one by default.</summary>
    public static List<SimulatedAdapter> Plugged { get; } = new() { new SimulatedAdapter("COM3", "COM4", "USB\\VID_2825&PID_0324\\1") };

    public SimulatedAdapter(string dataPort, string sdlPort, string compositeId)
    {
        DataPort = dataPort;
        SdlPort = sdlPort;
        CompositeId = compositeId;
        // The sensor: vendor name, product name and serial number (IO-Link indices 0x10, 0x12, 0x15).
        SensorParameters[(0x10, 0)] = System.Text.Encoding.ASCII.GetBytes("Lorsavo");
        SensorParameters[(0x12, 0)] = System.Text.Encoding.ASCII.GetBytes("Distance sensor");
        SensorParameters[(0x15, 0)] = System.Text.Encoding.ASCII.GetBytes("S0001");
    }

    public string DataPort { get; }
    public string SdlPort { get; }
    public string CompositeId { get; }
    public string VendorId { get; set; } = "2825";
    public string ProductId { get; set; } = "0324";
    public string ProductName { get; set; } = "USB-C Flex Adapter";
    public string SerialNumber { get; set; } = "MA000123";
    public string SoftwareVersion { get; set; } = "v01.14.10-165bcad8";
    public int ProductConfig { get; set; } = 0x324;
    public bool InBootloader { get; set; }
    /// <summary>Firmware older than current readout answers the current request with a negative response.</summary>
    public bool CurrentReadoutAvailable { get; set; } = true;
    public bool SensorConnected { get; set; } = true;
    public int SensorCurrentMa { get; set; } = 250;

    public CommunicationMode Mode { get; set; } = CommunicationMode.Off;
    public bool PowerEnabled { get; set; }
    public bool CommunicationEnabled { get; set; }
    public int PowerSupplyLevelMv { get; set; } = 24000;
    public ushort FlexSupplyMv { get; set; }
    public UartBaudrate Baudrate { get; set; } = UartBaudrate.B38400;
    public UartParity Parity { get; set; }
    public UartStopbits Stopbits { get; set; }
    public bool DataPortOpen { get; set; }

    public Dictionary<(ushort Index, byte SubIndex), byte[]> SensorParameters { get; } = new();
    public byte[] ProcessDataOut { get; set; } = new byte[0];
    public ushort ProcessDataCounter { get; set; }

    /// <summary>The IO-Link port is in Operate when the master runs and powers a connected sensor.</summary>
    public bool PortOperational => Mode == CommunicationMode.IOLink && PowerEnabled && CommunicationEnabled && SensorConnected;

    public int SensorCurrent => PowerEnabled && SensorConnected ? SensorCurrentMa : 0;

    public IEnumerable<SerialPortInfo> Ports => InBootloader
        ? new[] { Port(DataPort, "Multiadapter Bl") }
        : new[] { Port(DataPort, "Sensor_Data"), Port(SdlPort, "SDL_Conf") };

    /// <summary>The adapter that shows the named port, or an IOException as for a port that does not exist.</summary>
    public static SimulatedAdapter Find(string portName)
    {
        return Plugged.FirstOrDefault(a => a.Ports.Any(p => p.Name == portName))
            ?? throw new IOException($"The port '{portName}' does not exist.");
    }

    private SerialPortInfo Port(string name, string busDescription) =>
        new() { Name = name, VendorId = VendorId, ProductId = ProductId, CompositeId = CompositeId, BusDescription = busDescription };
}
