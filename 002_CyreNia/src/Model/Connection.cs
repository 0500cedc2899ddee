using System;
using CoolMuscle.Communication;

namespace CyreNia.Model
{
    /// <summary>
    /// A motor found by the last search, and the axis it is tied to, if any. A motor is tied to at
    /// most one axis.
    /// </summary>
    public class Connection : ObservableObject
    {
        private ConnectionInformation info;
        private Guid? axisId;
        private string axisName;

        public ConnectionInformation Info
        {
            get { return info; }
            set { Set(ref info, value, new[] { nameof(SerialNo), nameof(Address) }); }
        }

        public string SerialNo => info?.MotorSerialNo;

        /// <summary>
        /// Where the motor answered: its network address, or else its serial port.
        /// </summary>
        public string Address => info == null ? null : (string.IsNullOrWhiteSpace(info.IPAddr) ? info.COMPortNo : info.IPAddr);

        public Guid? AxisId
        {
            get { return axisId; }
            private set { Set(ref axisId, value, new[] { nameof(HasAxis) }); }
        }

        public string AxisName
        {
            get { return axisName; }
            private set { Set(ref axisName, value); }
        }

        public bool HasAxis => axisId.HasValue;

        public void AddAxis(Axis axis)
        {
            AxisId = axis.Id;
            AxisName = axis.Name;
        }

        public void RemoveAxis()
        {
            AxisId = null;
            AxisName = null;
        }
    }
}
