// Stand-in for the adapter vendor's serial-port utilities: the port list and the serial port come from the
// SimulatedAdapter instances plugged in, as there is no USB adapter on this machine.
using Lorsavo.MultiAdapter.Simulation;

namespace Lorsavo.Common.Utils.SerialPort
{
    public class SerialPortInfo
    {
        public string Name { get; set; }
        public string VendorId { get; set; }
        public string ProductId { get; set; }
        /// <summary>The USB device id that the ports of one composite device share.</summary>
        public string CompositeId { get; set; }
        /// <summary>The USB interface name of the port.</summary>
        public string BusDescription { get; set; }
    }

    public class SerialPortHelper
    {
        public IEnumerable<SerialPortInfo> GetCompositePorts()
        {
            return SimulatedAdapter.Plugged.SelectMany(a => a.Ports).ToList();
        }
    }
}

namespace Lorsavo.Common.Utils.Endianness
{
    /// <summary>Byte order of the SMI frames: most significant byte first.</summary>
    public class BigEndianConverter
    {
    }
}

namespace Lorsavo.Common.IO.SerialPorts
{
    public interface ISerialPort : IDisposable
    {
        string PortName { get; }
        bool IsOpen { get; }
        void Open();
        void Close();
    }

    /// <summary>The adapter's data port; opening a port that no adapter shows throws IOException.</summary>
    public class SerialPort : ISerialPort
    {
        private SimulatedAdapter _adapter;

        public SerialPort(string portName)
        {
            PortName = portName;
        }

        public string PortName { get; }
        public bool IsOpen => _adapter != null;

        public void Open()
        {
            if (_adapter != null)
            {
                throw new InvalidOperationException("The port is already open.");
            }

            _adapter = SimulatedAdapter.Find(PortName);
            _adapter.DataPortOpen = true;
        }

        public void Close()
        {
            if (_adapter != null)
            {
                _adapter.DataPortOpen = false;
            }

            _adapter = null;
        }

        public void Dispose() => Close();
    }
}
