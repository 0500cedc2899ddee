/*
 * Polls a device current reading on a 100 ms timer and turns it into two events.
 * MultiAdapterDisconnected fires when no reading is available, and polling then stops.
 * SensorDisconnected fires when the average of the last three readings drops below 200 mA, but
 * only after a full buffer of readings above that level has been seen. The timer runs from
 * construction until Dispose or adapter loss. StartSensorCheck arms the sensor check and
 * StopSensorCheck disarms it, while every tick keeps feeding the rolling buffer either way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ralrarex.Common.Logging;
using Ralrarex.Common.Utils;

namespace Ralrarex.Plugins.Devices.MultiAdapter
{
    public class CurrentMonitoringAliveCheckHandler : IDisposable
    {
        /// <summary>
        /// Number of recent readings that are averaged, and also how many must all exceed the
        /// threshold before a later drop is trusted.
        /// </summary>
        private const int AverageBufferSize = 3;

        /// <summary>
        /// Limit to detect that an sensor is connected to the multiadapter.
        /// Values:
        /// * &lt; 200mA: No sensor
        /// </summary>
        private const int DeviceDisconnectCurrentThreshold = 200;
        private const int ReadCurrentConsumptionInterval = 100;
        private static readonly ILogger Logger = Ralrarex.Common.Logging.Logger<CurrentMonitoringAliveCheckHandler>.Create();

        private readonly List<double> _currentBuffer = new List<double>(AverageBufferSize);
       
        private readonly ITimer _checkTimer;
        private readonly Func<int?> _tryGetDeviceCurrent;
        private bool _checkSensor;
        /// <summary>
        /// Set once a full buffer of readings all above the threshold has been seen, and cleared
        /// only by StartSensorCheck, so a sensor never seen drawing current cannot be reported as
        /// disconnected.
        /// </summary>
        private bool _validDataReceived;

        public CurrentMonitoringAliveCheckHandler(Func<int?> tryGetDeviceCurrent, Func<ITimer> generateTimerFunc)
        {
            _tryGetDeviceCurrent = tryGetDeviceCurrent;

            // Polling starts here, so MultiAdapterDisconnected can fire before StartSensorCheck is
            // ever called.
            _checkTimer = generateTimerFunc();
            _checkTimer.IntervalMs = ReadCurrentConsumptionInterval;
            _checkTimer.Elapsed += CheckTimer_Elapsed;
            _checkTimer.Start();
        }
        
        public event EventHandler SensorDisconnected;
        public event EventHandler MultiAdapterDisconnected;

        public void Dispose()
        {
            StopTimer();
            _checkTimer.Dispose();
        }
        
        /// <summary>
        /// Clears the buffer and the validity flag so readings from before this call cannot trigger
        /// a disconnect; at least three more ticks are needed before the event can fire.
        /// </summary>
        public void StartSensorCheck()
        {
            _currentBuffer.Clear();
            _validDataReceived = false;
            _checkSensor = true;
        }

        public void StopSensorCheck()
        {
            _checkSensor = false;
            _currentBuffer.Clear();
        }

        private void CheckTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Detached while this tick runs so a raise during it finds no handler; the early
            // return below leaves it detached for good.
            _checkTimer.Elapsed -= CheckTimer_Elapsed;

            try
            {
                var getCurrent = _tryGetDeviceCurrent();

                // A null reading is treated as adapter loss: the timer stops and the handler is
                // not reattached.
                if (!getCurrent.HasValue)
                {
                    StopTimer();
                    MultiAdapterDisconnected?.Invoke(this, EventArgs.Empty);
                    return;
                }

                // Example: buffer 250, 260, 90 averages 200, which is not below the threshold. A
                // further 90 gives 260, 90, 90, averaging about 147, which is below it.
                var current = GetAverageValue(getCurrent.Value);
                var isLowerThanThreshold = current < DeviceDisconnectCurrentThreshold;

                if (!_validDataReceived)
                {
                    // Checked after the new reading is added, so it needs three consecutive
                    // readings strictly above 200; a reading of exactly 200 keeps it false.
                    _validDataReceived = _currentBuffer.Count == AverageBufferSize && _currentBuffer.All(currentValue => currentValue > DeviceDisconnectCurrentThreshold);
                }

                // Fires at most once per StartSensorCheck, because _checkSensor is cleared right
                // after the event.
                if (_checkSensor && isLowerThanThreshold && _validDataReceived)
                {
                    SensorDisconnected?.Invoke(this, EventArgs.Empty);
                    _checkSensor = false;
                }
            }
            catch (Exception exception)
            {
                Logger.Error(exception, "Error in CurrentMonitoringAliveCheckHandler");
            }

            // Reached after success or after a logged exception, so an exception does not stop
            // polling.
            _checkTimer.Elapsed += CheckTimer_Elapsed;
        }

        private double GetAverageValue(int current)
        {
            // Drops the oldest reading once full, so the average covers at most the last three
            // readings; the first ticks average fewer.
            if (_currentBuffer.Count == AverageBufferSize)
            {
                _currentBuffer.RemoveAt(0);
            }

            _currentBuffer.Add(current);
            return _currentBuffer.Average();
        }

        private void StopTimer()
        {
            _checkTimer.Elapsed -= CheckTimer_Elapsed;
            _checkTimer.Stop();
        }
    }
}
