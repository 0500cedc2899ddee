using GalaSoft.MvvmLight.Messaging;
using CyreNia.Model;

namespace CyreNia
{
    /// <summary>
    /// Class used to post a message when the selected axis changed
    /// </summary>
    public class ConnectionsSelectedAxisChangedMessage : NotificationMessage<Axis>
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="axis">Axis - the newly selected axis</param>
        public ConnectionsSelectedAxisChangedMessage(Axis axis)
            : base(axis, null)
        {
        }

    }

    /// <summary>
    /// Posted so listeners can follow the newly selected connection; the notification text is
    /// always null, only the content is carried.
    /// </summary>
    public class ConnectionsSelectedConnectionChangedMessage : NotificationMessage<Connection>
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="connection">Connection - the newly selected connection</param>
        public ConnectionsSelectedConnectionChangedMessage(Connection connection)
            : base(connection, null)
        {
        }

    }

    /// <summary>
    /// Carries only the on/off state of the recorded edit mode as its content; the notification
    /// text is always null.
    /// </summary>
    public class RecordedEditModeMessage : NotificationMessage<bool>
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="inMode">true when the recorded edit mode is active</param>
        public RecordedEditModeMessage(bool inMode)
            : base(inMode, null)
        {
        }
    }
}
