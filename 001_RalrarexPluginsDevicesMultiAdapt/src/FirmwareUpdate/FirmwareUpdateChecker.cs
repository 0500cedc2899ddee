/*
 * Decides whether a newer firmware file exists for a connected adapter. The constructor gives the
 * base class the version pattern, the file mask and a name fragment, and points the search at a
 * Firmware subfolder. IsUpdateAvailable first filters devices by that name fragment. It then
 * passes the master info of a Flex or IO-Link master identity to the base class's
 * CheckUpdateAvailability and reports no update for anything else.
 */
using System.IO;
using System.Threading.Tasks;
using Ralrarex.Common.Devices;
using Ralrarex.Common.Devices.IoLink;
using Ralrarex.Common.Flex.Devices;
using Ralrarex.Visuals.Utils;

namespace Ralrarex.Plugins.Devices.MultiAdapter.FirmwareUpdate;

/// <summary>
///     Determines applicable firmware updates for a <see cref="Constants.FactoryDeviceNamePro" />.
/// </summary>
public class FirmwareUpdateChecker : FirmwareUpdateCheckerBase
{
    private readonly string _factoryDeviceName;

    public FirmwareUpdateChecker(string firmwareSearchPath)
    {
        _firmwarePattern = Constants.FirmwarePattern;
        _firmwareFileFormat = Constants.FirmwareFileFormat;
        _factoryDeviceName = Constants.FactoryDeviceNamePro;

        // For example, "Plugins" becomes "Plugins\Firmware".
        FirmwareSearchPath = Path.Combine(firmwareSearchPath, "Firmware");
    }

    /// <inheritdoc />
    public override bool CanUpdate(IDevice device)
    {
        // This is an ordinal, case-sensitive substring match on the identity name.
        return device.Identity.Name.Contains(_factoryDeviceName);
    }

    /// <inheritdoc />
    public override Task<FirmwareUpdateInfo> IsUpdateAvailable(IDevice device)
    {
        if (!CanUpdate(device))
        {
            return Task.FromResult(new FirmwareUpdateInfo {UpdateAvailable = false});
        }

        // Both the identity type and the device interface must match before the Flex master info
        // is used.
        if (device?.Identity is FlexMasterIdentity flexMasterIdentity && device is IFlexMaster)
        {
            return Task.FromResult(CheckUpdateAvailability(flexMasterIdentity.MasterInfo));
        }

        if (device?.Identity is IoLinkMasterIdentity ioLinkMasterIdentity && device is IIoLinkMaster)
        {
            return Task.FromResult(CheckUpdateAvailability(ioLinkMasterIdentity.MasterInfo));
        }

        return Task.FromResult(new FirmwareUpdateInfo {UpdateAvailable = false});
    }
}
