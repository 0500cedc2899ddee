// Stand-in for the CoolMuscle motor library's Connections (a device): the search for motors on the serial
// and network ports. This machine has no motor bus, so a search finds none.
using System.Collections.Generic;
using System.ComponentModel;

namespace CoolMuscle.Communication
{
    public class Connections : INotifyPropertyChanged
    {
        private static readonly Connections instance = new Connections();
        private string searchStatus = string.Empty;

        private Connections()
        {
        }

        public static Connections Instance => instance;

        public event PropertyChangedEventHandler PropertyChanged;

        public string SearchStatus
        {
            get => searchStatus;
            private set
            {
                searchStatus = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SearchStatus)));
            }
        }

        /// <summary>Blocks while the ports are searched and returns the motors that answered.</summary>
        public List<ConnectionInformation> SearchForConnections()
        {
            SearchStatus = "Searching for motors";
            var found = new List<ConnectionInformation>();
            SearchStatus = string.Format("{0} motor(s) found", found.Count);
            return found;
        }
    }
}
