/*
 * Holds the two serial ports of one composite USB device, the communication port and the SDL port;
 * either may be null.
 */
using Lorsavo.Common.Utils.SerialPort;

namespace Ralrarex.Plugins.Devices.MultiAdapter
{
    public class CompositeDevicePort
    {
        public CompositeDevicePort(SerialPortInfo communicationPort, SerialPortInfo sdlPort)
        {
            CommunicationPort = communicationPort;
            SdlPort = sdlPort;
        }

        public SerialPortInfo CommunicationPort { get; }

        public SerialPortInfo SdlPort { get; }
    }
}
