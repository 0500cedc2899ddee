// Stand-in for the host program's UI library: dialog models, the settings-group base and the item selector.
// WPF does not run here, so nothing is drawn: Caliburn.Micro's window manager stand-in answers dialogs.
using Caliburn.Micro;
using Ralrarex.Common.Devices;
using Ralrarex.Common.PluginInterfaces;
using Ralrarex.Common.PluginInterfaces.AddOn;

namespace Ralrarex.Visuals.Dialogs
{
    public enum DialogSize { Small, Medium, Large }
    public enum DefaultButtons { Ok, OkCancel }

    public class DialogButtonDefinition
    {
        public DialogButtonDefinition(string content, object icon = null, bool? result = true)
        {
            Content = content;
            Icon = icon;
            Result = result;
        }

        public string Content { get; }
        public object Icon { get; }
        public bool? Result { get; }
    }

    public class DialogViewModel : Screen
    {
        public DialogViewModel(string title, string message, DialogSize size = DialogSize.Medium, DefaultButtons buttons = DefaultButtons.Ok)
        {
            DisplayName = title;
            Message = message;
            Size = size;
            Buttons = buttons;
        }

        public string Message { get; }
        public DialogSize Size { get; }
        public DefaultButtons Buttons { get; }
        public List<DialogButtonDefinition> DialogButtonDefinitions { get; } = new();
    }

    /// <summary>The host's open/save file dialog. There is no desktop here: the dialog is cancelled.</summary>
    public class FileSystemDialog
    {
        public FileSystemDialog(string initialDirectory) => InitialDirectory = initialDirectory;

        public string InitialDirectory { get; }
        public string Result { get; private set; }

        public bool OpenSelectFile(bool overwritePrompt, string filter) => false;
    }
}

namespace Ralrarex.Visuals.UserControls.ViewModels
{
    /// <summary>A settings group of the host's property pane.</summary>
    public abstract class GroupContentViewModelBase : Screen, IGroupContentViewModel
    {
        public abstract int SortingIndex { get; }
        public IItemModelContainer CurrentItem { get; private set; }

        public abstract bool IsGroupAssociatedWith(IItemModelContainer item, IDocViewModel doc);

        public virtual void UpdateCurrentItem(IItemModelContainer item) => CurrentItem = item;
    }

    public interface IItemSelectorNavigator
    {
        /// <summary>Selects the first item that matches; false when none does.</summary>
        Task<bool> NavigateTo(Func<IItemModelContainer, bool> predicate);
    }

    public class ItemSelectorNavigator : IItemSelectorNavigator
    {
        private readonly DeviceManager _deviceManager;

        public ItemSelectorNavigator(DeviceManager deviceManager) => _deviceManager = deviceManager;

        public IItemModelContainer SelectedItem { get; private set; }

        public Task<bool> NavigateTo(Func<IItemModelContainer, bool> predicate)
        {
            var item = _deviceManager.Devices.FirstOrDefault(predicate);
            if (item != null)
            {
                SelectedItem = item;
            }

            return Task.FromResult(item != null);
        }
    }
}
