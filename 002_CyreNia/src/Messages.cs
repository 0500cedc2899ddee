using GalaSoft.MvvmLight.Messaging;

namespace CyreNia
{
    /// <summary>
    /// Posted when an axis is connected, disconnected, or tied to or untied from a motor.
    /// </summary>
    public class ConnectionsChangedMessage : MessageBase
    {
    }

    /// <summary>
    /// Asks for the connections panel to be opened.
    /// </summary>
    public class ShowConnectionsMessage : MessageBase
    {
    }

    /// <summary>
    /// Posted once when a running show starts to stream, so the media can start with it.
    /// </summary>
    public class ShowStartedMessage : MessageBase
    {
    }

    /// <summary>
    /// Posted when a recording has ended and its take is kept or dropped.
    /// </summary>
    public class RecordingCompleteMessage : MessageBase
    {
    }

    /// <summary>
    /// Posted when an edit of a recording has been saved or cancelled.
    /// </summary>
    public class RecordEditCompleteMessage : MessageBase
    {
    }

    /// <summary>
    /// Carries a new maximum speed for the axis of the selected profile.
    /// </summary>
    public class AxisMaxSpeedChangedMessage : GenericMessage<double>
    {
        public AxisMaxSpeedChangedMessage(double maxSpeed)
            : base(maxSpeed)
        {
        }
    }

    /// <summary>
    /// Carries a new maximum torque for the axis of the selected profile.
    /// </summary>
    public class AxisMaxTorqueChangedMessage : GenericMessage<double>
    {
        public AxisMaxTorqueChangedMessage(double maxTorque)
            : base(maxTorque)
        {
        }
    }
}
