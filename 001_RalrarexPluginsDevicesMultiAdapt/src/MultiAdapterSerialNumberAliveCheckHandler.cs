/*
 * Runs an injected connection check every 1000 ms on an injected timer and raises
 * MultiAdapterDisconnected when the check returns false. The timer starts in the constructor, and
 * Dispose stops and disposes it.
 */
using Ralrarex.Common.Logging;
using Ralrarex.Common.Utils;

namespace Ralrarex.Plugins.Devices.MultiAdapter
{
    public class MultiAdapterSerialNumberAliveCheckHandler : IDisposable
    {
        private static readonly ILogger Logger = Logger<MultiAdapterSerialNumberAliveCheckHandler>.Create();

        private const int ReadSerialNumberInterval = 1000; //milli-seconds

        private readonly Func<bool> _checkFlexMasterConnection;
        private readonly ITimer _checkTimer;

        public MultiAdapterSerialNumberAliveCheckHandler(Func<bool> checkFlexMasterConnection, Func<ITimer> generateTimerFunc)
        {
            _checkFlexMasterConnection = checkFlexMasterConnection;
            _checkTimer = generateTimerFunc();
            _checkTimer.IntervalMs = ReadSerialNumberInterval;
            _checkTimer.Elapsed += CheckTimer_Elapsed;
            _checkTimer.Start();
        }

        public event EventHandler? MultiAdapterDisconnected;

        public void Dispose()
        {
            StopTimer();
            _checkTimer.Dispose();
        }

        private void CheckTimer_Elapsed(object? sender, ElapsedEventArgs e)
        {
            // The handler detaches itself while the check runs, so a slow check cannot overlap the
            // next tick. After a false result it stays detached and the event fires only once,
            // though the timer keeps ticking. After true, or after an exception that is only
            // logged, it is reattached.
            _checkTimer.Elapsed -= CheckTimer_Elapsed;
            try
            {
                bool result = _checkFlexMasterConnection();
                if (!result)
                {
                    MultiAdapterDisconnected?.Invoke(this, EventArgs.Empty);
                    return;
                }
            }
            catch (Exception exception)
            {
                Logger.Error(exception, "Error in MultiAdapterSerialNumberAliveCheckHandler");
            }
            _checkTimer.Elapsed += CheckTimer_Elapsed;
        }

        private void StopTimer()
        {
            // Detaching before stopping means any tick raised after this point runs no check.
            _checkTimer.Elapsed -= CheckTimer_Elapsed;
            _checkTimer.Stop();
        }
    }
}
