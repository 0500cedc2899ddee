/*
 * Adapts port 0 of an Smi connection to the host's port contract: parameter reads and writes,
 * process data output, IO-Link events and input process data. How input arrives depends on the
 * process data mode, read from PortsConfiguration under this type's full name. In Polling, Update
 * fetches input each cycle; in Streaming, a subscribe request makes Smi push it through
 * PdInValuesReceived, timestamped via TimeStampAlignment. Update also maps port status to
 * OperationalState and exchanges process data only in Operate. Device calls from the public
 * methods hold a lock on the Smi instance, and Smi failures become exceptions through
 * CommunicationErrorHandler.
 */
using System.Diagnostics.CodeAnalysis;
using Lorsavo.Smi.SmiClientLibrary.Application;
using Ralrarex.Common.Devices.IoLink;
using Ralrarex.Common.Devices.IoLink.ErrorHandling;
using Ralrarex.Common.IoLink.Configuration;
using Ralrarex.Common.PluginInterfaces.IoLinkMaster;
using Ralrarex.Common.Utils;
using Event = Ralrarex.Common.Devices.IoLink.Event;
using EventMode = Ralrarex.Common.Devices.IoLink.EventMode;
using SmiException = Lorsavo.Smi.SmiClientLibrary.Application.SmiException;
using SmiIolEvent = Lorsavo.Smi.SmiClientLibrary.Application.SmiIolEvent;

namespace Ralrarex.Plugins.Devices.MultiAdapter
{
    public class PortApi : PortApiBase, ISupportEvents, IHavePortConfiguration, IDisposable
    {
        /// <summary>
        /// Port index passed to SMI_PortStatus, SMI_PDInOut and SMI_Subscribe; the read, write and
        /// PD-out calls pass the literal 0, the same value.
        /// </summary>
        private const int InternalPortIndex = 0;
        private readonly Smi _api;
        private readonly PortsConfiguration _portsConfiguration;
        /// <summary>
        /// Copy of the last PDO sent, null until the first write; used to skip writes of unchanged
        /// data.
        /// </summary>
        private byte[] _lastWrittenPdo;

        /// <summary>
        /// Until the first poll or streamed update, GetProcessDataIn returns this 32-byte zero
        /// buffer with validity true.
        /// </summary>
        private byte[] _processData = new byte[32];
        private Enum _processDataMode = ProcessDataMode.Polling;
        private byte[] _processDataOut = new byte[32];
        private bool _processDataValid = true;
        /// <summary>
        /// Null until SetDeviceOperational receives device info; streamed input is ignored while it
        /// is null.
        /// </summary>
        private TimeStampAlignment _timeStampAlignment;

        public PortApi(Smi api, PortsConfiguration portsConfiguration)
        {
            Mode = Mode.Master;
            _api = api;
            _portsConfiguration = portsConfiguration;

            // Runs before the event handlers are attached. If the configured mode differs from the
            // Polling default, the setter sends the subscribe request right here; a configured
            // Polling sends nothing.
            InitializeProcessDataMode();
            _api.IolEventReceived += Api_IolEventReceived;
            _api.PdInValuesReceived += Api_PdInValuesReceived;
        }

        public Enum SelectedPortConfiguration
        {
            get => _processDataMode;
            set
            {
                // Compares with Equals, so assigning the current mode sends nothing to the device.
                if (!_processDataMode.Equals(value))
                {
                    _processDataMode = value;
                    SetProcessDataMode(_processDataMode);
                }
            }
        }

        public event EventHandler<EventOccuredEventArgs>? EventsOccured;

        protected override object LockObject => _api;

        public override OperationalState OperationalState { get; protected set; }

        public void Dispose()
        {
            // Only detaches from Smi events; the Smi instance is not disposed here.
            _api.IolEventReceived -= Api_IolEventReceived;
            _api.PdInValuesReceived -= Api_PdInValuesReceived;
        }
        public IEnumerable<Event> GetEvents()
        {
            // Always empty; device events reach callers only through EventsOccured.
            return new List<Event>();
        }

        public override ProcessData GetProcessDataIn() => new(_processData, _processDataValid);

        /// <summary>
        /// Trims the stored output to PdoByteCount, so with PdoByteCount 2 only the first two bytes
        /// of the 32-byte buffer are returned.
        /// </summary>
        public override ProcessData GetProcessDataOut() => new(_processDataOut.Take(PdoByteCount).ToArray(), true);

        public override void SetProcessDataOut(byte[] data)
        {
            lock (_api)
            {
                try
                {
                    //Check if PDO has changed to avoid unneccessary writes
                    if (_lastWrittenPdo == null || !data.SequenceEqual(_lastWrittenPdo))
                    {
                        _api.SMI_PDOut(0, true, data);
                        // A copy is stored, so if the caller later changes the same array, the
                        // next call still sees a change.
                        _lastWrittenPdo = data.ToArray();
                    }
                }
                catch (SmiException ex)
                {
                    // Smi errors become exceptions chosen by their error code, while other
                    // exceptions are wrapped with the method name. The SmiException clause has to
                    // come first because the general clause would also match it.
                    throw CommunicationErrorHandler.CreateException(ex.ErrorCode);
                }
                catch (Exception ex)
                {
                    throw CommunicationErrorHandler.CreateExceptionForMethod(nameof(SetProcessDataOut), ex);
                }
            }
        }

        public override byte[] ReadParameter(int index, int subIndex, int size)
        {
            SmiOnRequestData res;
            lock (_api)
            {
                try
                {
                    // Index and subIndex are narrowed to ushort and byte; in an unchecked context
                    // out-of-range values keep only their low bits, so subIndex 257 reads subindex
                    // 1.
                    res = _api.SMI_DeviceRead(0, (ushort) index, (byte) subIndex);
                }
                catch (SmiException ex)
                {
                    throw CommunicationErrorHandler.CreateException(ex.ErrorCode);
                }
                catch (Exception ex)
                {
                    throw CommunicationErrorHandler.CreateExceptionForMethod(nameof(ReadParameter), ex);
                }
            }
            // Read outside the lock; res is always assigned by now because every failure path
            // throws.
            return res.OnRequestData;
        }

        public override void WriteParameter(int index, int subIndex, byte[] value)
        {
            lock (_api)
            {
                try
                {
                    _api.SMI_DeviceWrite(0, (ushort) index, (byte) subIndex, value);
                }
                catch (SmiException ex)
                {
                    throw CommunicationErrorHandler.CreateException(ex.ErrorCode);
                }
                catch (Exception ex)
                {
                    throw CommunicationErrorHandler.CreateExceptionForMethod(nameof(WriteParameter), ex);
                }
            }
        }

        /// <summary>
        /// Port status is read and mapped under the lock, while the state change goes through
        /// UpdateState outside it. Process data is exchanged only when the resulting state is
        /// Operate.
        /// </summary>
        public void Update()
        {
            try
            {
                OperationalState state;

                lock (_api)
                {
                    var portStatus = GetPortStatus();
                    state = MapState(portStatus.PortStatusInfo);
                }

                if (state != OperationalState)
                {
                    OperationalState = UpdateState(state);
                }

                if (OperationalState == OperationalState.Operate)
                {
                    try
                    {
                        lock (_api)
                        {
                            var pdInOut = _api.SMI_PDInOut(InternalPortIndex);
                            // Output data is refreshed from the device on every Operate cycle,
                            // whatever the mode. Input is taken here only in Polling, because
                            // streamed input arrives through Api_PdInValuesReceived.
                            _processDataOut = pdInOut.OutputProcessData.Take(PdoByteCount).ToArray();
                            if (_processDataMode.Equals(ProcessDataMode.Polling))
                            {
                                _processData = pdInOut.InputProcessData.Take(PdiByteCount).ToArray();
                                // Input counts as valid only when the PortQualifier bit is set in
                                // Pqi; otherwise the data is kept but marked invalid.
                                _processDataValid = (pdInOut.Pqi & SmiPdInOut.PortQualifier) != 0;
                            }
                        }

                        if (_processDataMode.Equals(ProcessDataMode.Polling))
                        {
                            // Pushed to the base class outside the lock.
                            UpdateProcessData(_processData, _processDataValid);
                        }
                    }
                    catch (SmiException ex)
                    {
                        // Error codes 0x4005 and 0x1000 end this cycle's exchange silently and
                        // leave the previous data in place. Any other code is rethrown and
                        // converted by the outer SmiException handler.
                        if (ex.ErrorCode != 0x4005 && ex.ErrorCode != 0x1000)
                        {
                            throw;
                        }
                    }
                }
            }
            catch (SmiException ex)
            {
                throw CommunicationErrorHandler.CreateException(ex.ErrorCode);
            }
            catch (Exception ex)
            {
                throw CommunicationErrorHandler.CreateExceptionForMethod(nameof(Update), ex);
            }
        }

        protected override void SetDeviceOperational(DeviceInfo? deviceInfo)
        {
            if (deviceInfo == null)
            {
                return;
            }

            // Builds the timestamp aligner from the master cycle time; until this runs with
            // non-null info, streaming updates are dropped.
            _timeStampAlignment = new TimeStampAlignment(deviceInfo.MasterCycleTime, new StopwatchWrapper());
        }

        /// <summary>
        /// Retries once after 500 ms, and a second failure propagates to Update. Because this runs
        /// inside Update's lock, the wait also holds up other port calls.
        /// </summary>
        private SmiPortStatus GetPortStatus()
        {
            try
            {
                return _api.SMI_PortStatus(InternalPortIndex);
            }
            catch (Exception)
            {
                Logger.Debug("Failed to get port status. Performing one retry.");
                Thread.Sleep(500);
                return _api.SMI_PortStatus(InternalPortIndex);
            }
        }

        private void InitializeProcessDataMode()
        {
            // A null configuration is tolerated. The lookup key is this type's full name and
            // parsing is case-sensitive; a missing entry or unparsable value leaves Polling in
            // place.
            if (_portsConfiguration != null)
            {
                var name = GetType().FullName;
                if (name != null && _portsConfiguration.Modes.TryGetValue(name, out string processMode)
                    && Enum.TryParse(processMode, false, out ProcessDataMode enumChoice))
                {
                    SelectedPortConfiguration = enumChoice;
                }
            }
        }

        private void SetProcessDataMode(Enum processDataMode)
        {
            // Passes true only for Streaming and false for any other mode. A failed call is
            // retried once immediately, and a second failure propagates to the caller, which can
            // be the constructor.
            bool streamingEnabled = processDataMode.Equals(ProcessDataMode.Streaming);

            try
            {
                _api.SMI_Subscribe(InternalPortIndex, streamingEnabled, 1u);
            }
            catch (Exception)
            {
                Logger.Debug("Failed to set process data mode. Performing one retry.");
                _api.SMI_Subscribe(InternalPortIndex, streamingEnabled, 1u);
            }
        }

        private void Api_IolEventReceived(object? sender, SmiIolEvent e)
        {
            EventsOccured?.Invoke(this, new EventOccuredEventArgs(MapEvent(e)));
        }

        private void Api_PdInValuesReceived(object? sender, SmiPdIn e)
        {
            // Only in Streaming and once the aligner exists: the pushed input is stored, then
            // handed to the base with a timestamp aligned to the master cycle.
            if (_processDataMode.Equals(ProcessDataMode.Streaming) && _timeStampAlignment != null)
            {
                ReadProcessData(e);
                var timeStamp = _timeStampAlignment.UpdateTimeStamp(DateTime.Now);
                UpdateProcessData(_processData, _processDataValid, timeStamp);
            }
        }

        private void ReadProcessData(SmiPdIn e)
        {
            _processData = e.InputProcessData.Take(PdiByteCount).ToArray();
            _processDataValid = (e.Pqi & SmiPdInOut.PortQualifier) != 0;
        }

        /// <summary>
        /// Events are stamped with the local receive time. A mode, instance or type value with no
        /// mapping throws out of the event handler.
        /// </summary>
        private Event MapEvent(SmiIolEvent smiEvent)
        {
            return new Event(MapMode(smiEvent.IolEventMode()), MapInstance(smiEvent.IolEventInstance()),
                MapType(smiEvent.IolEventType()), smiEvent.EventCode, DateTime.Now);
        }

        private Ralrarex.Common.Devices.IoLink.EventType MapType(SmiIolEvent.EvType iolEventType)
        {
            return iolEventType switch
            {
                SmiIolEvent.EvType.Notification => Ralrarex.Common.Devices.IoLink.EventType.Notification,
                SmiIolEvent.EvType.Warning => Ralrarex.Common.Devices.IoLink.EventType.Warning,
                SmiIolEvent.EvType.Error => Ralrarex.Common.Devices.IoLink.EventType.Error,
                SmiIolEvent.EvType.Undefined => Ralrarex.Common.Devices.IoLink.EventType.Undefined,
                _ => throw new ArgumentOutOfRangeException(nameof(iolEventType), iolEventType, null)
            };
        }

        /// <summary>
        /// Application, Runtime and Master all collapse to InstanceUnknown; only Remote and Local
        /// keep their meaning.
        /// </summary>
        private EventInstance MapInstance(SmiIolEvent.EvInstance iolEventInstance)
        {
            return iolEventInstance switch
            {
                SmiIolEvent.EvInstance.InstanceUnknown => EventInstance.InstanceUnknown,
                SmiIolEvent.EvInstance.Application => EventInstance.InstanceUnknown,
                SmiIolEvent.EvInstance.Runtime => EventInstance.InstanceUnknown,
                SmiIolEvent.EvInstance.Master => EventInstance.InstanceUnknown,
                SmiIolEvent.EvInstance.Remote => EventInstance.Remote,
                SmiIolEvent.EvInstance.Local => EventInstance.Local,
                _ => throw new ArgumentOutOfRangeException(nameof(iolEventInstance), iolEventInstance, null)
            };
        }

        private EventMode MapMode(SmiIolEvent.EvMode iolEventMode)
        {
            return iolEventMode switch
            {
                SmiIolEvent.EvMode.Single => EventMode.Single,
                SmiIolEvent.EvMode.Disappears => EventMode.Disappears,
                SmiIolEvent.EvMode.Appears => EventMode.Appears,
                SmiIolEvent.EvMode.Alert => EventMode.Alert,
                _ => throw new ArgumentOutOfRangeException(nameof(iolEventMode), iolEventMode, null)
            };
        }

        /// <summary>
        /// Only Operate maps to Operate; PreOp, NoDevice and all port-down, unused or unknown
        /// states report Error, so process data flows only in full operation. An undefined value
        /// throws, and Update wraps it through CreateExceptionForMethod.
        /// </summary>
        private OperationalState MapState(SmiPortStatus.StatusInfo portStatus)
        {
            return portStatus switch
            {
                SmiPortStatus.StatusInfo.NoDevice => OperationalState.Error,
                SmiPortStatus.StatusInfo.PortDownLimitcheck => OperationalState.Error,
                SmiPortStatus.StatusInfo.PortDownVoltage => OperationalState.Error,
                SmiPortStatus.StatusInfo.PortDownInitError => OperationalState.Error,
                SmiPortStatus.StatusInfo.Operate => OperationalState.Operate,
                SmiPortStatus.StatusInfo.PreOp => OperationalState.Error,
                SmiPortStatus.StatusInfo.PortDownGeneric => OperationalState.Error,
                SmiPortStatus.StatusInfo.NeverUsed => OperationalState.Error,
                SmiPortStatus.StatusInfo.Unknown => OperationalState.Error,
                _ => throw new ArgumentOutOfRangeException(nameof(portStatus), portStatus, null)
            };
        }
    }
}
