// Stand-in for the adapter vendor's firmware update library: the "flash" goes to the SimulatedAdapter behind
// the port. It reboots the adapter into its bootloader, takes the image, and comes back with the version
// that the file's name carries (x.y.z); an empty or unnamed image leaves the adapter in the bootloader.
using System.Text.RegularExpressions;
using Lorsavo.FirmwareUpdate.FirmwareUpdateLibrary.Adapters;
using Lorsavo.MultiAdapter.Simulation;

namespace Lorsavo.FirmwareUpdate.FirmwareUpdateLibrary
{
    public class UpdateResult
    {
        public bool Success { get; set; }
        public Exception Exception { get; set; }
    }
}

namespace Lorsavo.FirmwareUpdate.FirmwareUpdateLibrary.Adapters
{
    /// <summary>The device that an update runs on, reached through one of its ports.</summary>
    public interface IAdapter
    {
        string PortName { get; }
    }

    public static class AdapterHelpers
    {
        private class SerialAdapter : IAdapter
        {
            public string PortName { get; set; }
        }

        public static IAdapter BuildAdapter(string portName) => new SerialAdapter { PortName = portName };
    }
}

namespace Lorsavo.FirmwareUpdate.FirmwareUpdateLibrary.UpdateProcess
{
    public static class Update
    {
        public static Task<UpdateResult> Run(string updateFilePath, IAdapter adapter)
        {
            return Task.Run(() =>
            {
                try
                {
                    var device = SimulatedAdapter.Find(adapter.PortName);
                    var image = File.ReadAllBytes(updateFilePath);
                    device.InBootloader = true;
                    var version = Regex.Match(Path.GetFileName(updateFilePath), @"(\d+)\.(\d+)\.(\d+)");
                    if (image.Length == 0 || !version.Success)
                    {
                        throw new InvalidDataException("The image holds no firmware.");
                    }

                    var checksum = image.Aggregate(0u, (sum, b) => sum * 31 + b);
                    device.SoftwareVersion = string.Format("v{0:D2}.{1:D2}.{2:D2}-{3:x8}", int.Parse(version.Groups[1].Value),
                        int.Parse(version.Groups[2].Value), int.Parse(version.Groups[3].Value), checksum);
                    device.InBootloader = false;
                    device.Mode = MultiAdapter.MultiAdapterClientLibrary.CommunicationMode.Off;
                    return new UpdateResult { Success = true };
                }
                catch (Exception e)
                {
                    return new UpdateResult { Success = false, Exception = e };
                }
            });
        }
    }
}
