using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using CommonServiceLocator;
using CyreNia.Model;
using CyreNia.Services;
using GalaSoft.MvvmLight.Ioc;

namespace CyreNia.Tests
{
    /// <summary>
    /// Registers the program's services as the ViewModelLocator does, with a dialog service that
    /// answers file choosers from a queue and records the messages shown. Each test gets a fresh
    /// set and a folder of its own.
    /// </summary>
    public class TestServices : IDisposable
    {
        public TestServices()
        {
            SimpleIoc.Default.Reset();
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);
            SimpleIoc.Default.Register<IDialogService>(() => Dialogs);
            SimpleIoc.Default.Register<ISerializerService, DataContractSerializationService>();
            SimpleIoc.Default.Register<IDataService, DataService>();
            Folder = Path.Combine(Path.GetTempPath(), "CyreNia.Tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
        }

        public RecordingDialogs Dialogs { get; } = new RecordingDialogs();

        public IDataService Data => SimpleIoc.Default.GetInstance<IDataService>();

        public string Folder { get; }

        public string PathOf(string name) => Path.Combine(Folder, name);

        public void Dispose()
        {
            SimpleIoc.Default.Reset();
            Directory.Delete(Folder, true);
        }
    }

    public class RecordingDialogs : IDialogService
    {
        public Queue<string> Files { get; } = new Queue<string>();
        public List<string> Messages { get; } = new List<string>();
        public List<List<Axis>> MotorLoads { get; } = new List<List<Axis>>();

        public string ShowSaveFileDialog(string defaultDir, string ext) => Files.Count > 0 ? Files.Dequeue() : null;
        public string ShowOpenFileDialog(string defaultDir, string ext) => Files.Count > 0 ? Files.Dequeue() : null;
        public SaveChangesResult SaveChangesDialog(string message) => SaveChangesResult.Cancel;
        public bool ConfirmDialog(string message, string confirmText, string cancelText, MessageKind kind = MessageKind.Warning) => false;
        public bool ConfirmDialog(string message, string confirmText, string cancelText, string dontAskText, out bool dontAskAgain, MessageKind kind = MessageKind.Warning)
        {
            dontAskAgain = false;
            return false;
        }
        public void MessageDialog(string message, MessageKind kind = MessageKind.Information) => Messages.Add(message);
        public void Notify(string message) => Messages.Add(message);
        public Task RunWithProgress(string message, Func<IProgress<string>, Task> work) => work(new Progress<string>());
        public bool? ShowUserSettings() => false;
        public void LoadMotorDialog(List<Axis> axes) => MotorLoads.Add(axes);
        public void AboutDialog() { }
    }
}
