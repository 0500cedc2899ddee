/*
 * Holds the names, USB IDs, interface names and firmware file conventions the plugin matches
 * adapters and firmware files against, plus enums for the protocol to start in and how process
 * data is fetched.
 */
using System.ComponentModel;

namespace Ralrarex.Plugins.Devices.MultiAdapter;

/// <summary>
///     Values used through out the plugin
/// </summary>
internal static class Constants
{
    internal const string FactoryDeviceVendor = "Baumer";
    internal const string FactoryDeviceType = "MultiAdapter";
    /// <summary>
    /// Firmware checks and updates accept a device only when its identity name contains this text.
    /// </summary>
    internal const string FactoryDeviceNamePro = "USB-C Flex Adapter";
    internal const string DefaultDeviceName = "USB-C Flex Adapter";
    /// <summary>
    /// x.y.z full version format
    /// </summary>
    internal const string FirmwarePattern = @"\d?\d.\d?\d.\d?\d";
    internal const string FirmwareFileFormat = "*.buc";
    internal const string UsbVendorId = "2825";
    internal const string UsbProductIdFlex = "0323";
    /// <summary>
    /// The failed-update check searches for devices in bootloader under this product ID.
    /// </summary>
    internal const string UsbProductIdPro = "0324";
    public const string MasterType = "MULTIADAPTER_BAUMER_USB_C";
    internal const string CommunicationInterfaceName = "Sensor_Data";
    internal const string BootloaderName = "Multiadapter Bl";
    internal const string SdlInterfaceName = "SDL_Conf";
}

public enum InitialProtocol
{
    Unchanged,
    IoLink,
    Flex,
    Swio
}

public enum ProcessDataMode
{
    /// <summary>
    /// The Description text from System.ComponentModel gives each mode a readable label.
    /// </summary>
    [Description("Data polling (efficient)")]
    Polling,

    [Description("Data streaming (fast)")]
    Streaming
}
