/*
 * Runs firmware updates for the adapter over a serial port and offers to retry updates that left a
 * device in its bootloader. The constructor subscribes the handler to the event aggregator on a
 * background thread. A failed-update check event then runs CheckAndNotifyFailedUpdates, which
 * finds the newest firmware file, looks for devices in bootloader, asks the user and starts the
 * update on the first such device. The other overrides supply the base class's update steps:
 * parameter completion, a prerequisite check, the confirmation text and the transfer itself.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Autofac.Features.OwnedInstances;
using Lorsavo.FirmwareUpdate.FirmwareUpdateLibrary;
using Lorsavo.FirmwareUpdate.FirmwareUpdateLibrary.Adapters;
using Lorsavo.FirmwareUpdate.FirmwareUpdateLibrary.UpdateProcess;
using Ralrarex.Common.Configuration;
using Ralrarex.Common.Devices;
using Ralrarex.Common.Notifications;
using Ralrarex.Common.Services.BackgroundTasks;
using Ralrarex.Common.Utils;
using Ralrarex.Visuals.Dialogs;
using Ralrarex.Visuals.UserControls.ViewModels;
using Ralrarex.Visuals.Utils;
using Caliburn.Micro;

namespace Ralrarex.Plugins.Devices.MultiAdapter.FirmwareUpdate;

/// <summary>
///     Handles <see cref="IDeviceFirmwareUpdateEvent" />.
/// </summary>
public class FirmwareUpdateHandler : FirmwareUpdateHandlerBase
{
    /// <summary>
    /// The {0} placeholder receives the second COM port, so "COM7" yields "connected to COM7".
    /// </summary>
    private const string BaseDialogMessage =
        "The MultiAdapter connected to {0} will be disconnected to run the firmware update. Please make sure that" +
        "\n • no device is connected to the master and" +
        "\n • the master is not physically disconnected during the update process." +
        "\nAfter the update process, the connection will be re-established.";

    /// <summary>
    /// The failed-update search in CheckAndNotifyFailedUpdates uses this mask and version pattern.
    /// </summary>
    private const string FirmwareFileFormat = "*.buc";
    private const string FirmwarePattern = @"\d?\d.\d?\d.\d?\d";

    private readonly string _firmwareSearchPath;

    public FirmwareUpdateHandler(IEventAggregator eventAggregator, IConfigurationService configurationService,
        INotificationService notificationService, IDeviceManager deviceManager,
        IEnumerable<IDeviceFactory> deviceFactories, IWindowManager windowManager, IItemSelectorNavigator navigator,
        string firmwareSearchPath) : base(eventAggregator, configurationService,
        notificationService, deviceManager, deviceFactories, windowManager, navigator)
    {
        _firmwareSearchPath = Path.Combine(firmwareSearchPath, "Firmware");
        // Gives the base class a dialog-based picker for firmware files.
        UpdateFileRequester = new UpdateFileRequester();
        // Events arrive on a background thread, so any dialog shown from a handler has to be
        // marshalled to the UI thread.
        eventAggregator.SubscribeOnBackgroundThread(this);
        _factoryDeviceName = Constants.FactoryDeviceNamePro;
        _staticPluginUniqueName = Constants.DefaultDeviceName; // Needed for failed update check.
    }

    /// <inheritdoc />
    public override bool CanUpdate(IDevice device)
    {
        return device.Identity.Name.Contains(_factoryDeviceName);
    }

    /// <inheritdoc />
    public override async Task HandleAsync(CheckForFailedFirmwareUpdateDeviceEvent message,
        CancellationToken cancellationToken)
    {
        await CheckAndNotifyFailedUpdates();
    }


    /// <inheritdoc />
    protected override IDeviceConnectionParameters ValidateParameters(
        IDeviceConnectionParameters creationParameters)
    {
        // Parameters of any other type go to the base validation unchanged.
        if (creationParameters is not CompositeUsbComPortParameters uart)
        {
            return base.ValidateParameters(creationParameters);
        }

        if (uart.ComPort2 != null)
        {
            return base.ValidateParameters(creationParameters);
        }

        // Only ComPort1 is known here, so the full parameters are completed from the device found
        // in bootloader on that port.
        return DeviceFactoryHelpers.CompleteConnectionParameterOfDeviceInBootloader(uart.ComPort1);
    }

    protected override bool CheckPrerequisites(IDevice device)
    {
        // A device passes only if it is connectable and uses composite USB COM-port parameters.
        if (device is not IConnectable connectable)
        {
            return false;
        }

        if (connectable.ConnectionParameters is not CompositeUsbComPortParameters)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    ///     Gets the confirmation message for the device to update.
    /// </summary>
    /// <param name="connectable">The <see cref="IConnectable" />.</param>
    protected override string GetConfirmationDialogText(IConnectable connectable)
    {
        var parameters = (MultiAdapterDeviceConnectionParameters) connectable.ConnectionParameters;
        return string.Format(BaseDialogMessage, parameters.ComPort2);
    }


    protected override void RemoveUnfinishedUpdateInfo()
    {
    }

    /// <inheritdoc />
    protected override void SetUnfinishedUpdateInfo(string firmwareFile, IDeviceConnectionParameters creationParameters)
    {
    }

    /// <inheritdoc />
    protected override async Task<bool> UpdateFirmwareInternal(IDeviceConnectionParameters creationParameters,
        string updateFilePath, StringProgress progress)
    {
        var parameters = (CompositeUsbComPortParameters) creationParameters;
        string comPortForUpdate;

        // ComPort2 is preferred. A null or empty ComPort2, as with parameters completed for a
        // bootloader device, falls back to ComPort1.
        comPortForUpdate = parameters.ComPort2;
        if (comPortForUpdate.IsNullOrEmpty())
        {
            comPortForUpdate = parameters.ComPort1;
        }

        var adapter = AdapterHelpers.BuildAdapter(comPortForUpdate);

        progress.Report("Update for device in progress...");
        // An exception in the result is only logged, and a null result counts as failure.
        var result = await Update.Run(updateFilePath, adapter);
        if (result?.Exception != null)
        {
            FirmwareUpdateHandlerBase.Logger.Error(result.Exception, "Firmware update failed with exception.");
        }

        return result?.Success ?? false;
    }

    private async Task CheckAndNotifyFailedUpdates()
    {
        var firmwareSearchDir = new DirectoryInfo(_firmwareSearchPath);
        // A missing folder yields (null, null), so the method returns before looking for devices.
        var (version, firmwareFile) = firmwareSearchDir.Exists
            ? FirmwareHelper.GetLatestUpdate(_firmwareSearchPath, FirmwareFileFormat,
                FirmwarePattern)
            : (null, null);

        if (firmwareFile == null)
        {
            // Nothing to do when there is no update available.
            return;
        }

        // Only devices enumerated in bootloader under the product ID of this variant are
        // considered.
        var bootloaderDevices = DeviceFactoryHelpers.FindDevicesInBootloader(Constants.UsbProductIdPro);

        if (bootloaderDevices.None())
        {
            return;
        }

        var messageDialog = new DialogViewModel("Failed Firmware Update",
            $"A previous firmware update on \"{Constants.DefaultDeviceName}\" wasn't finished successfully and left the device in a non-functional state.\nTry again?");

        // Starts as false, so if the dialog never sets a value the retry is skipped.
        bool? result = false;

        // The dialog runs on the UI thread because this handler runs on a background thread.
        await Execute.OnUIThreadAsync(async () =>
        {
            result = await _windowManager.ShowDialogAsync(messageDialog);
        });

        // Only an explicit true continues, so both false and null end the check.
        if (result is not true)
        {
            return;
        }

        // Only the first device found in bootloader is updated, even when several are present.
        await PrepareAndStartUpdate(firmwareFile.FullName, bootloaderDevices.First(), false);
    }
}
