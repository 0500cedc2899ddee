using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using log4net;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO.Ports;
using System.Linq;
using System.Windows;

namespace CyreNia.ViewModel
{
    /// <summary>
    /// This class contains properties that a View can data bind to.
    /// <para>
    /// Use the <strong>mvvminpc</strong> snippet to add bindable properties to this ViewModel.
    /// </para>
    /// <para>
    /// You can also use Blend to data bind with the tool's support.
    /// </para>
    /// <para>
    /// See http://www.galasoft.ch/mvvm
    /// </para>
    /// </summary>
    public class ConnectionsViewModel : MyViewModelBase
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(ConnectionsViewModel));

        private readonly Services.IConnectionService connectionService;
        private RelayCommand _connectAllCommand;
        private RelayCommand<Object> _connectCommand;
        private RelayCommand _disconnectAllCommand;
        private RelayCommand<Object> _disconnectCommand;
        private RelayCommand<Object> _removeConnectionInfoCommand;
        private RelayCommand<Object> _removeConnectionInfoConnectionCommand;
        private Model.Axis selectedAxis;
        private Model.Connection selectedConnection;
        /// <summary>
        /// Initializes a new instance of the ConnectionsViewModel class.
        /// </summary>
        public ConnectionsViewModel(Services.IDataService dataService, Services.IDialogService dialogService, Services.IConnectionService connectionService)
            : base(dataService, dialogService)
        {

            // create the connection service, that will be used to create connections
            // the motion controller monitor uses the same service to verify connectivity
            if (connectionService == null)
            {
               
                Log.Fatal("ConnectionsViewModel: Connecton Service is Null");
                throw new ArgumentNullException("connectionService", "Connection service is null");
            }
            // we have to be able to signal the connections view model when the connections have changed
            // the platform version of the ConnectionService.cs provides this service
            this.connectionService = connectionService;
            // event that provides the notification for changes
            this.connectionService.Connections.CollectionChanged += Connections_CollectionChanged;
            // clear the selection
            SelectedConnection = null;
            SelectedAxis = null;
            // add command to re-scan for connections
            RefreshCommand = new RelayCommand(() => { this.connectionService.Refresh(); });

            // we need to choose connection a or b MenuItems in the connection menu on Connect/Disconnect
            Messenger.Default.Register<ConnectionsSelectedAxisChangedMessage>(this,
              (m) =>
              {
                  SelectedAxis = m.Content;
              });
            // we need to choose which COM port the DragAndDropListBox should get backgrounded
            Messenger.Default.Register<ConnectionsSelectedConnectionChangedMessage>(this,
              (m) =>
              {
                  SelectedConnection = m.Content;
              });
        }


        #region Methods

        /// <summary>
        /// async void, so a failure inside ConnectWithProgressAsync is not observed by the caller;
        /// the method returns at the first await.
        /// </summary>
        public async void Connect(Model.Axis axis)
        {
           await connectionService.ConnectWithProgressAsync(axis);
        }

        public void Disconnect(Model.Axis axis)
        {
            connectionService.Disconnect(axis, true);
        }

        #endregion
        #region Commands

        ///<summary>
        ///Command used by connectParameter to determine Enabled on context menu of the FoundConnections listboxitem
        ///</summary>
        public RelayCommand<Object> ConnectCommand
        {
            // Connect is offered only for an axis that has connection info and whose motor is
            // absent or not connected, so a connected axis cannot be connected twice.
            get { return _connectCommand ?? (_connectCommand = new RelayCommand<Object>(async o => { await connectionService.ConnectWithProgressAsync(o as Model.Axis); }, o => o is Model.Axis c && c.HasConnectionInfo && (c.Motor == null || !c.Motor.isConnected))); }
        }

        ///<summary>
        ///Command used by ConnectAll Button
        ///</summary>
        public RelayCommand ConnectAllCommand
        {
            // Enabled when at least one axis in the selected project has connection info; this
            // reads dataService.SelectedProject, so it is evaluated against whatever project is
            // current when the command is requeried.
            get { return _connectAllCommand ?? (_connectAllCommand = new RelayCommand(async () => { await connectionService.ConnectAllWithProgressAsync(); }, () => dataService.SelectedProject.Axes.Any(a => a.HasConnectionInfo))); }
        }

        ///<summary>
        ///Command used by disconnectParameter to determine Enabled on context menu of the FoundConnections listboxitem
        ///</summary>
        public RelayCommand<Object> DisconnectCommand
        {
            // Disconnect is offered only when the axis has a motor and that motor reports
            // connected.
            get { return _disconnectCommand ?? (_disconnectCommand = new RelayCommand<Object>(o => connectionService.Disconnect(o as Model.Axis, true), o => o is Model.Axis c && c.Motor != null && c.Motor.isConnected)); }
        }

        ///<summary>
        ///Command used by DisconnectAll Button
        ///</summary>
        public RelayCommand DisconnectAllCommand
        {
            // Enabled while any axis of the selected project has a connected motor.
            get { return _disconnectAllCommand ?? (_disconnectAllCommand = new RelayCommand(() => connectionService.DisconnectAll(), () => dataService.SelectedProject.Axes.Any(a => a.Motor != null && a.Motor.isConnected))); }
        }

        ///<summary>
        ///Command used by removeconnectioninfo to determine Enabled on context menu of the FoundConnections listboxitem
        ///</summary>
        public RelayCommand<Object> RemoveConnectionInfoCommand
        {
            // Unlinking from the axis side needs the axis to still hold connection info.
            get { return _removeConnectionInfoCommand ?? (_removeConnectionInfoCommand = new RelayCommand<Object>(o => connectionService.RemoveConnectionInfo(o as Model.Axis), o => o is Model.Axis c && c.HasConnectionInfo)); }
        }

        ///<summary>
        ///Command used by removeconnectioninfo to determine Enabled on context menu of the DragAndDrop Connections listboxitem
        ///</summary>
        public RelayCommand<Object> RemoveConnectionInfoConnectionCommand
        {
            // Unlinking from the connection side needs the connection to still be linked to an
            // axis.
            get { return _removeConnectionInfoConnectionCommand ?? (_removeConnectionInfoConnectionCommand = new RelayCommand<Object>(o => connectionService.RemoveConnectionInfo(o as Model.Connection), o => o is Model.Connection c && c.HasAxis)); }
        }

        ///<summary>
        ///Command used by the Refresh Button
        ///</summary>
        public RelayCommand RefreshCommand { get; private set; }

        #endregion

        #region Properties

        /// <summary>
        /// Exposes the service's own collection rather than a copy, so the view sees additions and
        /// removals made by the service directly.
        /// </summary>
        public ObservableCollection<Model.Connection> FoundConnections
        {
            get { return connectionService.Connections; }
        }

        public Model.Axis SelectedAxis
        {
            get
            {
                return selectedAxis;
            }
            set
            {
                Set(ref selectedAxis, value);
            }
        }

        public Model.Connection SelectedConnection
        {
            get
            {
                return selectedConnection;
            }
            set
            {
                Set(ref selectedConnection, value);
            }
        }
        /// <summary>
        /// Returns whether dropping a connection is possible
        /// </summary>
        public bool ConnectionAllowDrop
        {
            // Dropping onto the connection list is allowed only while at least one connection has
            // been found; Connections_CollectionChanged re-raises this whenever the list changes.
            get { return connectionService.Connections.Count > 0; }
        }

        /// <summary>
        /// Detaches from the service collection so the service no longer keeps this view model
        /// alive; exceptions here, including from base.Cleanup, are swallowed.
        /// </summary>
        public override void Cleanup()
        {
            try
            {

                if (connectionService != null && connectionService.Connections != null)
                {
                    connectionService.Connections.CollectionChanged -= Connections_CollectionChanged;
                }
                base.Cleanup();
            }
            catch(Exception)
            {

            }
        }

        #endregion

        #region Event Handlers

        private void Connections_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Both properties derive from the service collection, so every add, remove or reset
            // must re-notify them.
            RaisePropertyChanged("ConnectionAllowDrop");
            RaisePropertyChanged("FoundConnections");
        }
        #endregion
    }
}
