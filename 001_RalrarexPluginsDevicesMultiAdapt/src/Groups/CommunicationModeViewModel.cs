/*
 * Backs the "Sensor Interface" group, which appears for masters that carry an
 * ISwitchCommunicationModeExtension. UpdateCurrentItem records the selected item, labels the
 * active protocol as IO-Link or Flex, and takes the switch button's text and icon from the first
 * such extension. SwitchCommunicationMode first shows a warning for Flex masters. It then
 * disconnects the device, tells the extension to switch, and reconnects through the factory with a
 * fresh copy of the same COM ports. Finally it moves the item selector back to the device whose
 * parameters equal that copy.
 */
using System.Linq;
using System.Threading.Tasks;
using Ralrarex.Common.Devices;
using Ralrarex.Common.Devices.IoLink;
using Ralrarex.Common.Flex.Devices;
using Ralrarex.Common.PluginInterfaces;
using Ralrarex.Common.PluginInterfaces.AddOn;
using Ralrarex.Common.Resources;
using Ralrarex.Visuals.Dialogs;
using Ralrarex.Visuals.UserControls.ViewModels;
using Caliburn.Micro;

namespace Ralrarex.Plugins.Devices.MultiAdapter.Groups;

public class CommunicationModeViewModel : GroupContentViewModelBase
{
    private readonly DeviceFactoryPro _deviceFactory;
    private readonly IDeviceManager _deviceManager;
    private readonly IItemSelectorNavigator _itemSelectorNavigator;
    private readonly IResourceManager _resourceManager;
    private readonly IWindowManager _windowManager;

    /// <summary>
    /// These backing fields are updated through Set, which raises change notifications for the
    /// bound view.
    /// </summary>
    private string? _activeProtocol;
    private IItemModelContainer? _currentItem;
    private string? _switchButtonContent;
    private object? _switchButtonIcon;

    public CommunicationModeViewModel(
        IDeviceManager deviceManager,
        DeviceFactoryPro deviceFactory,
        IItemSelectorNavigator itemSelectorNavigator,
        IResourceManager resourceManager,
        IWindowManager windowManager)
    {
        _deviceManager = deviceManager;
        _deviceFactory = deviceFactory;
        _itemSelectorNavigator = itemSelectorNavigator;
        _resourceManager = resourceManager;
        _windowManager = windowManager;
    }

    /// <summary>
    /// Controls where this group sorts among the other groups.
    /// </summary>
    public override int SortingIndex => 3;
    public override string DisplayName => "Sensor Interface";

    public string? ActiveProtocol
    {
        get => _activeProtocol;
        private set => Set(ref _activeProtocol, value);
    }

    public string? SwitchButtonContent
    {
        get => _switchButtonContent;
        set => Set(ref _switchButtonContent, value);
    }

    public object? SwitchButtonIcon
    {
        get => _switchButtonIcon;
        private set => Set(ref _switchButtonIcon, value);
    }

    public override bool IsGroupAssociatedWith(IItemModelContainer item, IDocViewModel doc)
    {
        // The group is shown only if an IO-Link or Flex master has at least one switch extension.
        if (item.ItemModel is IIoLinkMaster ioLinkMaster
            && ioLinkMaster.Extensions.OfType<ISwitchCommunicationModeExtension>().Any())
        {
            return true;
        }

        if (item.ItemModel is IFlexMaster flexMaster
            && flexMaster.Extensions.OfType<ISwitchCommunicationModeExtension>().Any())
        {
            return true;
        }

        return false;
    }

    public override void UpdateCurrentItem(IItemModelContainer item)
    {
        base.UpdateCurrentItem(item);
        // SwitchCommunicationMode later reads this stored item.
        _currentItem = item;

        ISwitchCommunicationModeExtension? extension = null;
        // IO-Link is checked first, so a model implementing both interfaces is reported as
        // IO-Link.
        if (item.ItemModel is IIoLinkMaster ioLinkMaster)
        {
            ActiveProtocol = "IO-Link";
            extension = ioLinkMaster.Extensions.OfType<ISwitchCommunicationModeExtension>()
                .FirstOrDefault();
        }
        else if (item.ItemModel is IFlexMaster flexMaster)
        {
            ActiveProtocol = "Flex";
            extension = flexMaster.Extensions.OfType<ISwitchCommunicationModeExtension>()
                .FirstOrDefault();
        }

        // Without an extension, the button text and icon keep their previous values.
        if (extension == null)
        {
            return;
        }

        SwitchButtonContent = extension.DisplayName;
        SwitchButtonIcon = _resourceManager.GetResource(extension.IconResourceKey);
    }

    public async Task SwitchCommunicationMode()
    {
        // In flex mode, switching to io-link mode may damage flex sensors, so warn the user
        if (_currentItem!.ItemModel is IFlexMaster)
        {
            // A declined warning returns before anything is disconnected.
            if (!await GetUserConfirmation())
            {
                return;
            }
        }

        // Nothing happens unless the item is an IConnectable that is currently connected.
        if (CurrentItem!.ItemModel is not IConnectable { Connected: true } connectable)
        {
            return;
        }

        ISwitchCommunicationModeExtension? extension = null;
        if (connectable is IIoLinkMaster ioLinkMaster)
        {
            extension = ioLinkMaster.Extensions
                .OfType<ISwitchCommunicationModeExtension>()
                .FirstOrDefault();
        }
        else if (connectable is IFlexMaster flexMaster)
        {
            extension = flexMaster.Extensions
                .OfType<ISwitchCommunicationModeExtension>()
                .FirstOrDefault();
        }

        if (extension == null)
        {
            return;
        }

        // The order is disconnect, switch mode, then build and connect a new connection.
        await _deviceManager.Disconnect(connectable);
        extension.SwitchMode();
        // Both ports are copied into a new object, and that object becomes the key used to find
        // the reconnected item below.
        var newConnectionParameters = new CompositeUsbComPortParameters
        {
            ComPort1 = ((CompositeUsbComPortParameters) connectable.ConnectionParameters).ComPort1,
            ComPort2 = ((CompositeUsbComPortParameters) connectable.ConnectionParameters).ComPort2
        };
        var deviceConnection = _deviceFactory.CreateConnection(newConnectionParameters);
        await _deviceManager.ConnectDevice(deviceConnection, _deviceFactory);

        // Selects the item whose connection parameters equal the new ones and skips models that
        // are not IConnectable.
        await _itemSelectorNavigator.NavigateTo(model =>
        {
            var deviceConnection =
                model.ItemModel as IConnectable;
            return deviceConnection != null && deviceConnection.ConnectionParameters.Equals(newConnectionParameters);
        });
    }

    private async Task<bool> GetUserConfirmation()
    {
        var messageDialog = new DialogViewModel("Switch communication mode",
            "Switching to IO-Link mode may damage connected Flex sensors.\nDisconnect all Flex sensors from the USB-C Flex Adapter.",
            DialogSize.Medium,
            DefaultButtons.OkCancel);
        // Two labelled buttons are added on top of the default OK/Cancel set.
        messageDialog.DialogButtonDefinitions.Add(new DialogButtonDefinition("Switch to IO-Link mode"));
        messageDialog.DialogButtonDefinitions.Add(new DialogButtonDefinition("Stay in Flex mode", null, false));

        var result = await _windowManager.ShowDialogAsync(messageDialog);
        // Only an explicit true confirms, so closing the dialog counts as staying in Flex mode.
        return result.HasValue && result.Value;
    }
}
