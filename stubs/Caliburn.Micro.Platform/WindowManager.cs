// Stand-in for Caliburn.Micro's WPF window manager (not served; WPF does not run here): a dialog is written
// to the console and answered with the result that the caller set, as the user would click it.
namespace Caliburn.Micro;

public interface IWindowManager
{
    Task<bool?> ShowDialogAsync(object rootModel, object context = null, IDictionary<string, object> settings = null);
}

public class WindowManager : IWindowManager
{
    /// <summary>The answer to the next dialogs; null is a dialog closed without an answer.</summary>
    public bool? DialogResult { get; set; }

    public Task<bool?> ShowDialogAsync(object rootModel, object context = null, IDictionary<string, object> settings = null)
    {
        Console.WriteLine($"[dialog] {(rootModel as IHaveDisplayName)?.DisplayName ?? rootModel.ToString()} -> {DialogResult?.ToString() ?? "closed"}");
        return Task.FromResult(DialogResult);
    }
}
