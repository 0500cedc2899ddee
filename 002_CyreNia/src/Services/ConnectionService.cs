using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using CoolMuscle.Communication;
using GalaSoft.MvvmLight.Messaging;
using log4net;
using CommonServiceLocator;
using CyreNia.Localization;
using CyreNia.Model;
using CyreNia.Properties;

namespace CyreNia.Services
{
	/// <summary>
	/// Keeps the motors found by the last search, ties each to at most one axis of the selected
	/// project by serial number, and owns the motor objects it puts on axes.
	/// </summary>
	public class ConnectionService : ObservableObject, IConnectionService, IDisposable
	{
		private const int ConnectAttempts = 3;
		private const int ConnectRetryPauseMs = 750;

		// This class manages our list of found connections,
		// and acts as a good finder and wrangler of all
		// connections for CyreNia to work with.
		//
		// Works with DataService for fetching \
		// creating \
		// saving \
		// updating the db Connection string key-value pair
		// Also updates db Axis row with SerialNo if it's assigned

		private static readonly ILog Log = LogManager.GetLogger(typeof(ConnectionService));

		#region Init
		public ConnectionService()
		{
			// Every member reads this singleton, so construction stops here when it is null.
			if (CoolMuscle.Communication.Connections.Instance == null)
			{
				const string message = "ConnectionService: CoolMuscle.Communication.Connections.Instance: null";

				Log.Fatal(message); 
				throw new ArgumentNullException("CoolMuscle.Communication.Connections.Instance", "Cool Muscle connections instance is null");
			}

			connections = new ObservableCollection<Connection>();

			// Note: CoolMuscle binding works, but it's UI activity needs to run on a foreground thread
		    // So have to piggy back event to pass on to this class .... more code but good to know
			CoolMuscle.Communication.Connections.Instance.PropertyChanged += CoolMuscle_Communication_PropertyChanged;

			// The refresh flag is set here, so the first search's results are also matched to
			// axes.
			Refresh();
		}
		#endregion
		#region Properties

		public ObservableCollection<Connection> Connections
		{
			get => connections;
		    set => Set(ref connections, value);
		}

	    public string SearchStatus => CoolMuscle.Communication.Connections.Instance.SearchStatus; // relay from CoolMuscle wrapper class for UI

        private void CoolMuscle_Communication_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(SearchStatus):
                    RaisePropertyChanged(nameof(SearchStatus));
                    break;
            }
        }

        public bool IsSearching 
		{
			get => isSearching;
		    private set => Set(ref isSearching, value);
		}
        #endregion
        #region Methods
        /// <summary>
        /// Search for motors connected over serial.
        /// </summary>
        /// <remarks>IsSearching and SearchStatus are on, and bind to UI items, so pop up
        /// a message and lock the motor drop-down.
        /// </remarks>
        public void GetConnections()
		{
			FindConnections findConnections = new FindConnections(CoolMuscle.Communication.Connections.Instance.SearchForConnections);

	        IsSearching = true;

            // The old Connection objects go, and with them every axis tie until results are
            // matched again.
            Connections.Clear();

            // The search runs on a pool thread, and ConnectionsFound is called there when it ends.
            findConnections.BeginInvoke(ConnectionsFound, "Searching for connections");
        }

		public void Refresh()
		{
			// Ignores a second Refresh while one is still waiting for results.
			if (refresh)
			{
				return;
			}

			refresh = true;

			GetConnections();
		}

		public void AddConnectionInfo(Axis axis, string serialNo)
		{
			// Nothing to do when the axis already holds this serial number.
			if (axis == null || String.IsNullOrWhiteSpace(serialNo) || axis.SerialNo is String && axis.SerialNo.Equals(serialNo))
			{
				return;
			}

			var connection = GetConnection(serialNo);

			if (connection != null)
			{
				// An axis moving to another motor lets go of its old motor and connection first.
				if (axis.HasConnectionInfo)
				{
					Disconnect(axis, broadcast: false);
					GetConnection(axis.SerialNo)?.RemoveAxis();
				}

				connection.AddAxis(axis);
				axis.SerialNo = serialNo;

				Messenger.Default.Send(new ConnectionsChangedMessage());
			}
		}

		public void RemoveConnectionInfo(Axis axis)
		{
			if (axis == null || !axis.HasConnectionInfo)
			{
				return;
			}

			// SerialNo is still needed to find the connection, so it is cleared last.
			Disconnect(axis, broadcast: true);

			var connection = GetConnection(axis.SerialNo);

			if (connection != null)
			{
				connection.RemoveAxis();
			}

			axis.SerialNo = null;

			Messenger.Default.Send(new ConnectionsChangedMessage());
		}
		public void RemoveConnectionInfo(Connection connection)
		{
			if (connection == null || !connection.AxisId.HasValue)
			{
				return;
			}

			// The axis id is read before RemoveAxis unties the connection.
			Axis axis = ServiceLocator.Current.GetInstance<IDataService>().GetAxis(connection.AxisId.Value);

			connection.RemoveAxis();

			// The connection is untied even when no axis is found.
			if (axis == null)
			{
				return;
			}

			Disconnect(axis, broadcast: true);

			axis.SerialNo = null;

			Messenger.Default.Send(new ConnectionsChangedMessage());
		}

		// Open a connection to the hardware motor controller equipped on the given axis.
		// The connection is made on a worker thread, so a slow connect does not block the caller.
		public async Task ConnectAsync(Axis axis, bool broadcast = true)
		{
			if (axis == null || !axis.HasConnectionInfo)
			{
				return;
			}

			var current = axis.Motor;
			if (current != null && current.isConnected)
			{
				return; // already connected
			}

			// A motor that is present but not connected is closed and unhooked before a new one is
			// built.
			if (current != null)
			{
				DropMotor(axis);
			}

			Log.Info($"Connect: axis {axis.Name}, serial {axis.SerialNo}");
			LogWhoCalled($"Connect {axis.Name}");

			// capture what we need now, while still on the caller's thread
			string serialNo = axis.SerialNo;

			// build the motor fresh on each pass
			for (int attempt = 1; attempt <= ConnectAttempts; attempt++)
			{
				// Pauses only come between attempts: three attempts give at most two 750 ms
				// pauses.
				if (attempt > 1)
				{
					await Task.Delay(ConnectRetryPauseMs);
				}

				// A fresh motor on each attempt, so a failed one is never reused.
				var motor = new MotorConnection(new ConnectionInformation { MotorSerialNo = serialNo });
				// Set before connecting so DropMotor can close it when this attempt fails.
				axis.Motor = motor;

				Exception failure = null;
				// The blocking connect runs on the thread pool. Its exception is kept, not thrown,
				// so the retry loop carries on, and the code after the await runs back in the
				// caller's context.
				await Task.Run(() =>
				{
					try
					{
						motor.Connect(serialNo);
					}
					catch (Exception connectException)
					{
						failure = connectException;
					}
				});

				if (failure == null && motor.isConnected)
				{
					// binding results back need ui (foreground) thread
					motor.PropertyChanged += Motor_PropertyChanged;

					// start the axis off with a real status
					axis.Status = motor.Status;

					Log.Info($"Connect: axis {axis.Name} connected over {motor.Type} at " +
								 (string.IsNullOrEmpty(motor.IPAddr) ? motor.COMPortNo : motor.IPAddr) +
								 $" on attempt {attempt}");

					if (broadcast)
					{
						Messenger.Default.Send(new ConnectionsChangedMessage());
					}

					return;
				}

				Log.Warn($"Connect: axis {axis.Name}, serial {serialNo} attempt {attempt} failed: " +
							 (failure == null ? "the motor did not connect" : failure.Message));

				DropMotor(axis);
			}

			// Every attempt has failed by now, and DropMotor has left axis.Motor null.
			Log.Error($"Connect: axis {axis.Name}, serial {serialNo} failed after {ConnectAttempts} attempts");

			// a failure is reported here
			ServiceLocator.Current.GetInstance<IDialogService>().MessageDialog(
				string.Format(ErrorStrings.ConnectionErrorAxis, axis.Name),
				MessageKind.Error);
		}

		// Connect with a dialog saying which axis is being reached, so a slow connection is
		// something the user is told about.
		public Task ConnectWithProgressAsync(Axis axis)
		{
			if (axis == null || !axis.HasConnectionInfo)
			{
				return Task.FromResult(false);
			}

			var current = axis.Motor;
			if (current != null && current.isConnected)
			{
				return Task.FromResult(false);
			}

			return ServiceLocator.Current.GetInstance<IDialogService>().RunWithProgress(
				string.Format(UIStrings.ConnectingToAxis, axis.Name),
				progress => ConnectAsync(axis));
		}

		// Review all axes, attempt connection to serial port for each.
		public Task ConnectAllWithProgressAsync()
		{
			var dialogs = ServiceLocator.Current.GetInstance<IDialogService>();

			return dialogs.RunWithProgress(UIStrings.ConnectingAxes, ConnectAllAsync);
		}

		private void DropMotor(Axis axis)
		{
			var motor = axis.Motor;
			if (motor == null)
			{
				return;
			}

			// Unhooked before closing, so events raised during the close are not relayed to the
			// axis.
			motor.PropertyChanged -= Motor_PropertyChanged;

			// A failed close is logged and swallowed, so axis.Motor is still cleared.
			try
			{
				motor.Disconnect();
			}
			catch (Exception closeException)
			{
				Log.Error($"DropMotor: axis {axis.Name} did not close cleanly", closeException);
			}

			axis.Motor = null;
		}
		// Motors tell us when they have things to tell us
		private void Motor_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			var motor = sender as MotorConnection;
			if (motor == null)
			{
				return;
			}

			var dataService = ServiceLocator.Current.GetInstance<IDataService>();
			var connection = GetConnection(motor.MotorSerialNo);

			// Found through the connection's axis tie, or else by motor reference among the
			// selected project's axes.
			var axis = connection?.AxisId is Guid axisId
				? dataService.GetAxis(axisId)
				: dataService.SelectedProject.Axes.FirstOrDefault(a => ReferenceEquals(a.Motor, motor));

			if (axis == null)
			{
				return;
			}

			// Events from a motor that has since been replaced on its axis are ignored.
			if (!ReferenceEquals(axis.Motor, motor))
			{
				Log.Warn($"Motor {motor.MotorSerialNo}: '{e.PropertyName}' resolved to axis {axis.Name}, " +
							 "which owns a different motor");
				return;
			}

			switch (e.PropertyName)
			{
				case nameof(MotorConnection.Status):
					// A status change also refreshes the enabled flag.
					axis.Status = axis.Motor.Status;
					axis.MotorEnabled = axis.Motor.IsEnabled;
					return;

				case nameof(MotorConnection.Position):
					axis.Position = axis.Motor.Position;
					return;

				case nameof(MotorConnection.IsEnabled):
					axis.MotorEnabled = axis.Motor.IsEnabled;
					return;
			}
		}

		private async Task ConnectAllAsync(IProgress<string> progress)
		{
			var dataService = ServiceLocator.Current.GetInstance<IDataService>();

			LogWhoCalled("ConnectAll");

			// A snapshot, so the loop is not broken if the axes change during the awaits.
			var axes = dataService.SelectedProject.Axes.ToList();

			for (int i = 0; i < axes.Count; i++)
			{
				progress?.Report(string.Format(UIStrings.ConnectingToAxisOf, axes[i].Name, i + 1, axes.Count));

				// Axes are connected one after another, never in parallel.
				await ConnectAsync(axes[i], broadcast: false);
			}

			// one broadcast at the end, so the ui is not told one axis at a time
			Messenger.Default.Send(new ConnectionsChangedMessage());
		}
		/// <summary>
		/// Disconnect from serial port and detach the motor events
		/// </summary>
		/// <param name="axis"></param>
		public void Disconnect(Axis axis, bool broadcast = true)
		{
			if (axis == null || axis.Motor == null)
			{
				return;
			}

			Log.Info($"Disconnect: axis {axis.Name}, serial {axis.SerialNo}, connected {axis.Motor.isConnected}");
			LogWhoCalled($"Disconnect {axis.Name}");

			DropMotor(axis);

			if (broadcast)
			{
				Messenger.Default.Send(new ConnectionsChangedMessage());
			}
		}
		// Close every port
		public void DisconnectAll()
		{
			var dataService = ServiceLocator.Current.GetInstance<IDataService>();

			LogWhoCalled("DisconnectAll");

			foreach (var axis in dataService.SelectedProject.Axes)
			{
				Disconnect(axis, broadcast: false);
			}

			Messenger.Default.Send(new ConnectionsChangedMessage());
		}

		// who is calling a connection open/close, and from where, when that diagnostic is switched on
		private static void LogWhoCalled(string method)
		{
			Log.Info($"{method}: called");

			// Taking the stack is costly, so it is done only when the setting and debug logging
			// are both on.
			if (!Settings.Default.LogConnectionCallers || !Log.IsDebugEnabled)
			{
				return; // the stack is too costly to take when the answer is not going to be written down
			}

			Log.Debug($"{method} called from{Environment.NewLine}{new System.Diagnostics.StackTrace(fNeedFileInfo: true)}");
		}

		// we remove all connections to zero except those that have been referenced to an axis (motor)
		public void ResetAll(List<Axis> axes)
		{
			// Untie every connection first, then tie back only the axes whose serial number was
			// found.
			foreach (var connection in Connections)
			{
				connection.RemoveAxis();
			}

			foreach (var axis in axes)
			{
				Connection connection =
					Connections.FirstOrDefault(x =>
						x.SerialNo is String && Equals(x.SerialNo, axis.SerialNo));

				// we can assume that the tied axis has a serial number when its Connection is not null
				if (axis.HasConnectionInfo && connection != null)
				{
					connection.AddAxis(axis);
				}
			}
		}

		private delegate List<ConnectionInformation> FindConnections();

		// Check network or serial port and collect the available motors.
		// If one or more motors are found attempt to match them up with
		// each Axis that has previously recorded motor (requires SerialNo recorded)
		private void ConnectionsFound(IAsyncResult ar)
		{
			AsyncResult ansyncResult = (AsyncResult)ar;

			if (ansyncResult == null)
			{
				return;
			}

			var method = (FindConnections)ansyncResult.AsyncDelegate;

			List<ConnectionInformation> res = null;

			try
			{
				// EndInvoke rethrows anything the search threw; it is logged and res stays null.
				res = method.EndInvoke(ar);
			}
			catch (Exception e)
			{
				Log.Error("ConnectionService: search for motors failed", e);
			}

            var dispatcher = Application.Current?.Dispatcher;

		    // This callback runs on a pool thread. Connections and IsSearching are bound to the
		    // UI, so the work is queued to the dispatcher thread.
		    if (dispatcher != null && !dispatcher.CheckAccess())
		    {
		        dispatcher.BeginInvoke(() => AddFoundConnections(res));
                return;
            }

            // no dispatcher, or already on its thread: handle the result here
            AddFoundConnections(res);
        }

	    private void AddFoundConnections(IEnumerable<ConnectionInformation> res)
	    {
            IsSearching = false;

            // A failed search leaves the list empty and clears refresh, so a later Refresh can
            // search again.
            if (res == null)
            {
                refresh = false;
                return;
            }

            // keep the found connections as plain serial numbers
	        foreach (var item in res)
	        {
	            Connections.Add(new Connection { Info = item });
	        }

            // True only for a search started by Refresh. GetConnections on its own adds motors
            // without tying them to axes.
            if (refresh) // we've only just arrived, so match connection information to our Axis list and add DAL ids
            {
                foreach (var axis in ServiceLocator.Current.GetInstance<IDataService>().SelectedProject.Axes)
                {
                    Connection connection =
                        Connections.Where(c => c.SerialNo is String && c.SerialNo.Equals(axis.SerialNo))
                            .DefaultIfEmpty(null).FirstOrDefault();

                    if (axis.HasConnectionInfo && connection != null)
                    {
                        connection.AddAxis(axis);
                    }
                }

                refresh = false;
            }
        }

		private Connection GetConnection(string serialNo)
		{
			Connection ret = null;

			// A blank serial number gives null without searching.
			if (!String.IsNullOrWhiteSpace(serialNo))
			{
				ret = Connections.Where(c => c.SerialNo is String && c.SerialNo.Equals(serialNo))
								 .DefaultIfEmpty(null).FirstOrDefault();
			}

			return ret;
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		private void Dispose(bool disposing)
	    {
	        if (!disposing) return;

            // Unhooking stops the singleton from calling into a disposed service.
            CoolMuscle.Communication.Connections.Instance.PropertyChanged -= CoolMuscle_Communication_PropertyChanged;
	    }
		#endregion

		#region Fields

		private ObservableCollection<Connection> connections;

		private bool refresh;
		private bool isSearching;

        #endregion
    }
}
