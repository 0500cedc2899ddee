// Stand-in for the host program's firmware-update bases: finding the newest firmware file, and the update
// run (confirm, disconnect, update, reconnect) around the plug-in's overrides.
using System.Text.RegularExpressions;
using Caliburn.Micro;
using Ralrarex.Common.Configuration;
using Ralrarex.Common.Devices;
using Ralrarex.Common.Logging;
using Ralrarex.Common.Notifications;
using Ralrarex.Common.PluginInterfaces.IoLinkMaster;
using Ralrarex.Common.Services.BackgroundTasks;
using Ralrarex.Visuals.Dialogs;
using Ralrarex.Visuals.UserControls.ViewModels;

namespace Ralrarex.Visuals.Utils
{
    public static class FirmwareHelper
    {
        /// <summary>The file of the highest version that its name carries, or (null, null).</summary>
        public static (Version Version, FileInfo File) GetLatestUpdate(string searchPath, string fileFormat, string versionPattern)
        {
            return new DirectoryInfo(searchPath).GetFiles(fileFormat)
                .Select(file => (Match: Regex.Match(file.Name, versionPattern), File: file))
                .Where(x => x.Match.Success && Version.TryParse(x.Match.Value, out _))
                .Select(x => (Version.Parse(x.Match.Value), x.File))
                .OrderByDescending(x => x.Item1)
                .FirstOrDefault();
        }
    }

    public abstract class FirmwareUpdateCheckerBase : IFirmwareUpdateChecker
    {
        protected string _firmwarePattern;
        protected string _firmwareFileFormat;

        public string FirmwareSearchPath { get; protected set; }

        public abstract bool CanUpdate(IDevice device);
        public abstract Task<FirmwareUpdateInfo> IsUpdateAvailable(IDevice device);

        /// <summary>An update is available when a file is newer than the master's version, or that version does not parse.</summary>
        protected FirmwareUpdateInfo CheckUpdateAvailability(IMasterInfo masterInfo)
        {
            var (version, file) = Directory.Exists(FirmwareSearchPath)
                ? FirmwareHelper.GetLatestUpdate(FirmwareSearchPath, _firmwareFileFormat, _firmwarePattern)
                : (null, null);
            if (file == null)
            {
                return new FirmwareUpdateInfo { UpdateAvailable = false };
            }

            var newer = !Version.TryParse(masterInfo?.FirmwareVersion, out var current) || version > current;
            return new FirmwareUpdateInfo { UpdateAvailable = newer, Version = version, FirmwareFile = file.FullName };
        }
    }

    public abstract class FirmwareUpdateHandlerBase : IFirmwareUpdateHandler,
        IHandle<CheckForFailedFirmwareUpdateDeviceEvent>, IHandle<IDeviceFirmwareUpdateEvent>
    {
        protected static readonly ILogger Logger = Logger<FirmwareUpdateHandlerBase>.Create();

        protected readonly IWindowManager _windowManager;
        protected string _factoryDeviceName;
        protected string _staticPluginUniqueName;
        private readonly INotificationService _notificationService;
        private readonly IDeviceManager _deviceManager;
        private readonly IEnumerable<IDeviceFactory> _deviceFactories;
        private readonly IItemSelectorNavigator _navigator;

        protected FirmwareUpdateHandlerBase(IEventAggregator eventAggregator, IConfigurationService configurationService,
            INotificationService notificationService, IDeviceManager deviceManager, IEnumerable<IDeviceFactory> deviceFactories,
            IWindowManager windowManager, IItemSelectorNavigator navigator)
        {
            _notificationService = notificationService;
            _deviceManager = deviceManager;
            _deviceFactories = deviceFactories;
            _windowManager = windowManager;
            _navigator = navigator;
        }

        public IUpdateFileRequester UpdateFileRequester { get; protected set; }

        public abstract bool CanUpdate(IDevice device);

        public virtual Task HandleAsync(CheckForFailedFirmwareUpdateDeviceEvent message, CancellationToken cancellationToken) => Task.CompletedTask;

        /// <summary>Confirms with the user, disconnects the device, updates it and connects it again.</summary>
        public async Task HandleAsync(IDeviceFirmwareUpdateEvent message, CancellationToken cancellationToken)
        {
            if (!CanUpdate(message.Device) || !CheckPrerequisites(message.Device))
            {
                return;
            }

            var connectable = (IConnectable)message.Device;
            var firmwareFile = message.FirmwareFile ?? UpdateFileRequester.RequestFile()?.FullName;
            if (firmwareFile == null)
            {
                return;
            }

            var dialog = new DialogViewModel("Firmware Update", GetConfirmationDialogText(connectable), DialogSize.Medium, DefaultButtons.OkCancel);
            if (await _windowManager.ShowDialogAsync(dialog) != true)
            {
                return;
            }

            await _deviceManager.Disconnect(connectable);
            await PrepareAndStartUpdate(firmwareFile, connectable.ConnectionParameters, true);
        }

        protected virtual IDeviceConnectionParameters ValidateParameters(IDeviceConnectionParameters creationParameters) => creationParameters;

        protected abstract bool CheckPrerequisites(IDevice device);
        protected abstract string GetConfirmationDialogText(IConnectable connectable);
        protected abstract void RemoveUnfinishedUpdateInfo();
        protected abstract void SetUnfinishedUpdateInfo(string firmwareFile, IDeviceConnectionParameters creationParameters);
        protected abstract Task<bool> UpdateFirmwareInternal(IDeviceConnectionParameters creationParameters, string updateFilePath, StringProgress progress);

        /// <summary>
        /// Runs the update on a disconnected device, then connects it through the plug-in's own factory (the one
        /// named like the plug-in) once its ports are back; selectAfterwards selects it in the item selector.
        /// </summary>
        protected async Task PrepareAndStartUpdate(string firmwareFile, IDeviceConnectionParameters creationParameters, bool selectAfterwards)
        {
            SetUnfinishedUpdateInfo(firmwareFile, creationParameters);
            if (!await UpdateFirmwareInternal(creationParameters, firmwareFile, new StringProgress()))
            {
                _notificationService.Notify("Firmware update", $"The update of {_factoryDeviceName} with {Path.GetFileName(firmwareFile)} failed.");
                return;
            }

            RemoveUnfinishedUpdateInfo();
            IDeviceConnectionParameters parameters = null;
            for (var attempt = 0; parameters == null; attempt++)
            {
                try
                {
                    parameters = ValidateParameters(creationParameters);
                }
                catch (InvalidOperationException) when (attempt < 10)
                {
                    await Task.Delay(500);
                }
            }

            var factory = _deviceFactories.First(f => f.Description.DisplayName == _staticPluginUniqueName);
            await _deviceManager.ConnectDevice(factory.CreateConnection(parameters), factory);
            _notificationService.Notify("Firmware update", $"{_factoryDeviceName} was updated with {Path.GetFileName(firmwareFile)}.");
            if (selectAfterwards)
            {
                await _navigator.NavigateTo(item => item.ItemModel is IConnectable c && c.ConnectionParameters.Equals(parameters));
            }
        }
    }
}
