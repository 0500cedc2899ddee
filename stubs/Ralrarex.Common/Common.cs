// Stand-in for the host program's common library: plug-in installer, interfaces, logging, timers and helpers
// that the device plug-ins call, each as plain as the plug-in's use of it needs.
using Autofac;
using Autofac.Core.Registration;
using Ralrarex.Common.Logging;

namespace Ralrarex.Common.App
{
    /// <summary>The Autofac module that each plug-in's Installer derives from.</summary>
    public abstract class PluginInstaller : Module
    {
        /// <summary>The host's plug-in settings: here every plug-in is active.</summary>
        protected bool IsActive<T>(IComponentRegistryBuilder registry) => true;
    }
}

namespace Ralrarex.Common.PluginInterfaces
{
    public interface IPlugin : IDisposable
    {
        string PluginDisplayName { get; }
        string PluginUniqueName { get; }
        int PluginMajorVersion { get; }
        int PluginMinorVersion { get; }
        void OnLoaded();
    }

    /// <summary>An item of the host's item selector (a device, a port...).</summary>
    public interface IItemModelContainer
    {
        object ItemModel { get; }
    }

    /// <summary>A settings group that the host shows for the selected item.</summary>
    public interface IGroupContentViewModel
    {
        string DisplayName { get; }
        int SortingIndex { get; }
        bool IsGroupAssociatedWith(IItemModelContainer item, AddOn.IDocViewModel doc);
        void UpdateCurrentItem(IItemModelContainer item);
    }
}

namespace Ralrarex.Common.PluginInterfaces.AddOn
{
    /// <summary>The host's open document.</summary>
    public interface IDocViewModel
    {
    }
}

namespace Ralrarex.Common.Interfaces
{
    /// <summary>A command that a device API offers the host.</summary>
    public interface IApiExtension
    {
    }

    public enum ConnectionType { Usb, Ethernet }

    public class ConnectionInfo
    {
        public ConnectionInfo(ConnectionType type, string ipAddress)
        {
            Type = type;
            IpAddress = ipAddress;
        }

        public ConnectionType Type { get; }
        public string IpAddress { get; }
    }

    /// <summary>What the host shows of a master (adapter).</summary>
    public class DeviceInfo
    {
        public string Name { get; set; }
        public string SerialNumber { get; set; }
        public string FirmwareVersion { get; set; }
        public string HardwareVersion { get; set; }
        public string ProductName { get; set; }
        public string ImageResourceUri { get; set; }
    }
}

namespace Ralrarex.Common.Logging
{
    public interface ILogger
    {
        void Debug(string message);
        void Warning(string message);
        void Warning(Exception exception, string message);
        void Error(string message);
        void Error(Exception exception, string message);
    }

    /// <summary>Writes to standard error.</summary>
    public static class Logger<T>
    {
        public static ILogger Create() => new ConsoleLogger(typeof(T).Name);

        private class ConsoleLogger : ILogger
        {
            private readonly string _name;

            public ConsoleLogger(string name) => _name = name;

            public void Debug(string message) => Write("DEBUG", message, null);
            public void Warning(string message) => Write("WARN", message, null);
            public void Warning(Exception exception, string message) => Write("WARN", message, exception);
            public void Error(string message) => Write("ERROR", message, null);
            public void Error(Exception exception, string message) => Write("ERROR", message, exception);

            private void Write(string level, string message, Exception exception) =>
                Console.Error.WriteLine($"{level} {_name}: {message}{(exception == null ? "" : " " + exception.Message)}");
        }
    }
}

namespace Ralrarex.Common.Utils
{
    public class ElapsedEventArgs : EventArgs
    {
        public ElapsedEventArgs(DateTime signalTime) => SignalTime = signalTime;

        public DateTime SignalTime { get; }
    }

    public interface ITimer : IDisposable
    {
        double IntervalMs { get; set; }
        event EventHandler<ElapsedEventArgs> Elapsed;
        void Start();
        void Stop();
    }

    /// <summary>A repeating timer that raises Elapsed on the thread pool.</summary>
    public class Timer : ITimer
    {
        private readonly System.Timers.Timer _timer = new() { AutoReset = true };

        public Timer() => _timer.Elapsed += (_, e) => Elapsed?.Invoke(this, new ElapsedEventArgs(e.SignalTime));

        public double IntervalMs
        {
            get => _timer.Interval;
            set => _timer.Interval = value;
        }

        public event EventHandler<ElapsedEventArgs> Elapsed;

        public void Start() => _timer.Start();
        public void Stop() => _timer.Stop();
        public void Dispose() => _timer.Dispose();
    }

    public class StopwatchWrapper
    {
        private readonly System.Diagnostics.Stopwatch _stopwatch = System.Diagnostics.Stopwatch.StartNew();

        public TimeSpan Elapsed => _stopwatch.Elapsed;
    }

    /// <summary>
    /// Puts streamed samples on the master's cycle grid: the first sample is the anchor, later ones get the
    /// anchor plus the elapsed time, rounded down to whole master cycles.
    /// </summary>
    public class TimeStampAlignment
    {
        private readonly TimeSpan _masterCycleTime;
        private readonly StopwatchWrapper _stopwatch;
        private DateTime? _anchor;

        public TimeStampAlignment(TimeSpan masterCycleTime, StopwatchWrapper stopwatch)
        {
            _masterCycleTime = masterCycleTime;
            _stopwatch = stopwatch;
        }

        public DateTime UpdateTimeStamp(DateTime received)
        {
            _anchor ??= received - _stopwatch.Elapsed;
            var ticks = _stopwatch.Elapsed.Ticks;
            return _anchor.Value + TimeSpan.FromTicks(_masterCycleTime.Ticks > 0 ? ticks - ticks % _masterCycleTime.Ticks : ticks);
        }
    }

    public static class Extensions
    {
        public static bool IsNullOrEmpty(this string value) => string.IsNullOrEmpty(value);
        public static bool None<T>(this IEnumerable<T> source) => !source.Any();
    }
}

namespace Ralrarex.Common.Services.BackgroundTasks
{
    /// <summary>Progress text of a background task; the host shows it, here it goes to the console.</summary>
    public class StringProgress : IProgress<string>
    {
        public void Report(string value) => Console.WriteLine("[progress] " + value);
    }
}

namespace Ralrarex.Common.Configuration
{
    public interface IConfigurationService
    {
    }

    public class ConfigurationService : IConfigurationService
    {
    }
}

namespace Ralrarex.Common.Notifications
{
    public interface INotificationService
    {
        void Notify(string title, string message);
    }

    /// <summary>The host's toast notifications, written to the console.</summary>
    public class NotificationService : INotificationService
    {
        public void Notify(string title, string message) => Console.WriteLine($"[notification] {title}: {message}");
    }
}

namespace Ralrarex.Common.Resources
{
    public interface IResourceManager
    {
        object GetResource(string key);
    }

    /// <summary>The host's WPF resources (icons) are not here: a resource is its key.</summary>
    public class ResourceManager : IResourceManager
    {
        public object GetResource(string key) => key;
    }
}
