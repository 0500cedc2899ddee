// Test fakes for the few WPF members that 003's ExportOfflineJobs and dmslib's DB name; WPF does
// not run under Mono. The dispatcher runs each action at once on the calling thread.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace System.Windows
{
    public class RoutedEventArgs : EventArgs { }

    public class Window
    {
        public Threading.Dispatcher Dispatcher { get; } = new Threading.Dispatcher();
        public bool Closed;

        public void Close() => Closed = true;
    }
}

namespace System.Windows.Threading
{
    public class Dispatcher
    {
        public Task BeginInvoke(Action action)
        {
            lock (this) action();
            return Task.CompletedTask;
        }
    }
}

namespace System.Windows.Documents { }

namespace System.Windows.Controls
{
    public class ContentControl { public object Content; }

    public class Label : ContentControl { }

    public class Button : ContentControl { }

    public class ProgressBar { public double Value; }

    public class ListView
    {
        public List<object> Items { get; } = new List<object>();

        public void ScrollIntoView(object item) { }
    }
}

namespace dct
{
    /// <summary>Gives back the key, so the messages show which text the window asked for.</summary>
    public class LngDictionary
    {
        public string Translate(string key) => key;

        public string ExcludeTranslation(string translations, string defaultText) => defaultText;
    }
}

namespace dmslib
{
    /// <summary>Says no to the question of dmslib's DB.</summary>
    public static class MyMessageBox
    {
        public static bool ShowWindow(System.Windows.Window owner, string text, string title) => false;
    }
}

namespace DMS
{
    public partial class ExportOfflineJobs
    {
        internal System.Windows.Controls.ListView lvLog;
        internal System.Windows.Controls.Label LblJobsCounter;
        internal System.Windows.Controls.ProgressBar pbProgress;
        internal System.Windows.Controls.Button btnClose;

        private void InitializeComponent()
        {
            lvLog = new System.Windows.Controls.ListView();
            LblJobsCounter = new System.Windows.Controls.Label();
            pbProgress = new System.Windows.Controls.ProgressBar();
            btnClose = new System.Windows.Controls.Button();
        }
    }
}
