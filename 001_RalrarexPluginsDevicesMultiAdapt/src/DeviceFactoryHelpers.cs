/*
 * Finds adapter serial ports by filtering the ports SerialPortHelper reports by the fixed VendorId
 * and a caller-given product id, then grouping them by CompositeId into composite devices. Within
 * a group, the port role is told apart by its bus description, compared ignoring case. A running
 * device needs both a Sensor_Data and an SDL_Conf port, while a device in bootloader needs only
 * the bootloader port. CompleteConnectionParameterOfDeviceInBootloader rebuilds the full port pair
 * from one known port name.
 */
using System.Collections.Generic;
using System.Linq;
using Lorsavo.Common.Utils.SerialPort;
using Ralrarex.Common.Devices;

namespace Ralrarex.Plugins.Devices.MultiAdapter
{
    internal class DeviceFactoryHelpers
    {
        private const string VendorId = "2825";
        private const string PortTypeMain = "Sensor_Data";
        private const string PortTypeSdl = "SDL_Conf";
        private const string PortTypeMainBootloader = "Multiadapter Bl";

        /// <summary>
        /// Returns one entry per composite device, with ComPort1 set to its Sensor_Data port and
        /// ComPort2 to its SDL_Conf port. Devices missing either port are skipped, so an empty list
        /// means none matched.
        /// </summary>
        internal static List<CompositeUsbComPortParameters> FindCompositeUsbComPorts(string usbProductId)
        {
            var parameters = new List<CompositeUsbComPortParameters>();

            var helper = new SerialPortHelper();
            var compositePorts = FindCompositePorts(helper.GetCompositePorts(), VendorId, usbProductId);

            foreach (var compositePort in compositePorts)
            {
                var param = new CompositeUsbComPortParameters();
                param.ComPort1 = compositePort.CommunicationPort.Name;
                param.ComPort2 = compositePort.SdlPort.Name;
                parameters.Add(param);
            }

            return parameters;
        }

        /// <summary>
        /// Looks the port up by exact name among all composite ports, with no vendor or product
        /// filter. It then pairs the Sensor_Data and SDL_Conf ports that share its CompositeId.
        /// </summary>
        internal static CompositeUsbComPortParameters CompleteConnectionParameterOfDeviceInBootloader(string comPort)
        {
            var helper = new SerialPortHelper();
            var updatedPort = FindPortToComplete(helper.GetCompositePorts(), comPort);
            return new CompositeUsbComPortParameters
            {
                ComPort1 = updatedPort.CommunicationPort.Name,
                ComPort2 = updatedPort.SdlPort.Name,
            };
        }

        /// <summary>
        /// ComPort2 stays unset in each entry, since only the bootloader port is looked for.
        /// </summary>
        internal static List<CompositeUsbComPortParameters> FindDevicesInBootloader(string usbProductId)
        {
            var parameters = new List<CompositeUsbComPortParameters>();

            var helper = new SerialPortHelper();
            var compositePorts = FindBootloaderPorts(helper.GetCompositePorts(), VendorId, usbProductId);

            foreach (var compositePort in compositePorts)
            {
                var param = new CompositeUsbComPortParameters
                {
                    ComPort1 = compositePort.CommunicationPort.Name
                };
                parameters.Add(param);
            }

            return parameters;
        }

        private static IEnumerable<IGrouping<string, SerialPortInfo>> FindPortsByVendorAndProduct(IEnumerable<SerialPortInfo> ports, string vendorId, string productId)
        {
            // Vendor and product ids must match exactly and case-sensitively; each resulting group
            // holds the ports of one composite device.
            return ports
                .Where(p => p.VendorId.Equals(vendorId) && p.ProductId.Equals(productId))
                .GroupBy(p => p.CompositeId);
        }

        private static IEnumerable<CompositeDevicePort> FindCompositePorts(IEnumerable<SerialPortInfo> ports, string vendorId, string productId)
        {
            return FindPortsByVendorAndProduct(ports, vendorId, productId)
                    .Select(c =>
                    {
                        // If a group holds several ports of one type, the first one listed wins.
                        var communicationPort = c.FirstOrDefault(p => p.BusDescription.Equals(PortTypeMain, System.StringComparison.OrdinalIgnoreCase));
                        var sdlPort = c.FirstOrDefault(p => p.BusDescription.Equals(PortTypeSdl, System.StringComparison.OrdinalIgnoreCase));
                        return new CompositeDevicePort(communicationPort, sdlPort);
                    })
                    .Where(cp => cp.CommunicationPort != null && cp.SdlPort != null);
        }

        private static IEnumerable<CompositeDevicePort> FindBootloaderPorts(IEnumerable<SerialPortInfo> ports, string vendorId, string productId)
        {
            return FindPortsByVendorAndProduct(ports, vendorId, productId)
                .Select(c => new CompositeDevicePort(c.FirstOrDefault(p => p.BusDescription.Equals(PortTypeMainBootloader, System.StringComparison.OrdinalIgnoreCase)), null))
                .Where(cp => cp.CommunicationPort != null && cp.SdlPort == null);
        }

        private static CompositeDevicePort FindPortToComplete(IEnumerable<SerialPortInfo> ports, string portName)
        {
            // Materialized because the sequence is walked twice, once to find the named port and
            // once for the ports that share its CompositeId.
            var portList = ports.ToList();

            var matchedPort = portList.FirstOrDefault(x => x.Name.Equals(portName));
            if (matchedPort == null)
            {
                // An unknown name throws here. A known device lacking either port type makes the
                // final First throw InvalidOperationException instead of returning null.
                throw new System.ArgumentException("No matching port found for previously connected device.");
            }

            return portList
                .Where(p => p.CompositeId.Equals(matchedPort.CompositeId))
                .GroupBy(p => p.CompositeId)
                .Select(c =>
                {
                    var communicationPort = c.FirstOrDefault(p => p.BusDescription.Equals(PortTypeMain, System.StringComparison.OrdinalIgnoreCase));
                    var sdlPort = c.FirstOrDefault(p => p.BusDescription.Equals(PortTypeSdl, System.StringComparison.OrdinalIgnoreCase));
                    return new CompositeDevicePort(communicationPort, sdlPort);
                })
                .First(cp => cp.CommunicationPort != null && cp.SdlPort != null);
        }
    }
}
