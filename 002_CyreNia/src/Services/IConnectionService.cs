/*
 * Contract for managing connections that pair an Axis with a serial number. It covers connecting
 * and disconnecting one or all axes, with progress variants and an optional broadcast switch.
 * Connections is an ObservableCollection, so bound views follow changes. SearchStatus and
 * IsSearching report on a search under way.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using CyreNia.Model;
using System.Collections.Generic;

namespace CyreNia.Services
{
    public interface IConnectionService
    {
        ObservableCollection<Connection> Connections { get; set; }
        string SearchStatus { get; }
        bool IsSearching { get; }
        void GetConnections();
        void AddConnectionInfo(Axis axis, string serialNo);
        void RemoveConnectionInfo(Axis axis);
        void RemoveConnectionInfo(Connection connection);
        Task ConnectAsync(Axis axis, bool broadcast = true);
        Task ConnectWithProgressAsync(Axis axis);
        Task ConnectAllWithProgressAsync();
        void Disconnect(Axis axis, bool broadcast = true);
        void DisconnectAll();
        void Refresh();
        void ResetAll(List<Axis> axes);
    }
}
