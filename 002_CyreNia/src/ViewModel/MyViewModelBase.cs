namespace CyreNia.ViewModel
{
    using GalaSoft.MvvmLight;
    using log4net;
    using Services;
    using System;
    using System.ComponentModel;

    /// <summary>
    /// Layout for View Models
    /// </summary>
    public abstract class MyViewModelBase : ViewModelBase
    {
        /// <summary>
        /// Logger
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(MyViewModelBase));

        /// <summary>
        /// Data Service instance for Data View Model
        /// </summary>
        protected readonly IDataService dataService;

        /// <summary>
        /// Dialog Service instance for Data View Model
        /// </summary>
        protected readonly IDialogService dialogService;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dataService">
        /// Data Service instance for Data View Model
        /// </param>
        /// <param name="dialogService">
        /// Dialog Service instance for Data View Model
        /// </param>
        protected MyViewModelBase(IDataService dataService, IDialogService dialogService)
        {
            // Both services are required; a null one fails at construction so no derived view
            // model exists without them.
            if (dataService == null)
            {
                throw new ArgumentNullException("dataService", "Data Service is null");
            }

            if (dialogService == null)
            {
                Log.Fatal("Dialog Service null");
                throw new ArgumentNullException("dialogService", "Dialog Service is null");
            }
            this.dataService = dataService;
            this.dialogService = dialogService;
            // Subscribing to the data service means the service holds a reference to this view
            // model until Cleanup removes the handler.
            this.dataService.PropertyChanged += dataService_PropertyChanged;
        }

        /// <summary>
        /// Called when a property in the data server changes, used for the observer patter to update the view
        /// </summary>
        private void dataService_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Property names from the data service are turned into virtual hooks; names that are
            // not listed in Props are ignored.
            switch (e.PropertyName)
            {
                case Props.Mode:
                    ModeChanged();
                    break;
                case Props.Project:
                    SelectedProjectChanged();
                    break;
                case Props.Show:
                    SelectedShowChanged();
                    break;
                case Props.Axis:
                    SelectedAxisChanged();
                    break;
                case Props.Profile:
                    SelectedProfileChanged();
                    break;
                case Props.TestMode:
                    TestModeChanged();
                    break;
            }
        }

        /// <summary>
        /// Names of the data service properties the view models observe
        /// </summary>
        protected class Props
        {
            /// <summary>
            /// Name of the Mode property
            /// </summary>
            public const string Mode = "Mode";

            /// <summary>
            /// Name of the SelectedProject property
            /// </summary>
            public const string Project = "SelectedProject";

            /// <summary>
            /// Name of the SelectedShow property
            /// </summary>
            public const string Show = "SelectedShow";

            /// <summary>
            /// Name of the SelectedProfileAxis property
            /// </summary>
            public const string Axis = "SelectedProfileAxis";

            /// <summary>
            /// Name of the SelectedProfile property
            /// </summary>
            public const string Profile = "SelectedProfile";

            /// <summary>
            /// Name of the TestMode property
            /// </summary>
            public const string TestMode = "TestMode";
        }


        /// <summary>
        /// Called when the Mode changes
        /// </summary>
        protected virtual void ModeChanged() { }

        /// <summary>
        /// Called when the selected project changes
        /// </summary>
        protected virtual void SelectedProjectChanged() { }

        /// <summary>
        /// Called when the selected show changes
        /// </summary>
        protected virtual void SelectedShowChanged() { }

        /// <summary>
        /// Called when the selected profile axis change
        /// </summary>
        protected virtual void SelectedAxisChanged() { }

        /// <summary>
        /// Called when the selected profile changes
        /// </summary>
        protected virtual void SelectedProfileChanged() { }

        /// <summary>
        /// Called when the test mode changes
        /// </summary>
        protected virtual void TestModeChanged() { }
        #region Cleanup
        /// <summary>
        /// Called when the object ios no longer in use
        /// </summary>
        public override void Cleanup()
        {
            // Unsubscribing here releases the data service's reference; a derived class that
            // overrides Cleanup has to call this base method.
            this.dataService.PropertyChanged -= dataService_PropertyChanged;
            base.Cleanup();
        }
        #endregion
    }
}
