// Stand-in for the CoolMuscle motor library's MotorConnection (a device): one motor. It takes the commands
// the program sends and keeps the state the program reads back (enabled, streaming, K parameters, EEP
// transfer); no motor moves and no stream samples come back.
using System;
using System.ComponentModel;

namespace CoolMuscle.Communication
{
    public class MotorConnection : INotifyPropertyChanged
    {
        public delegate void StreamReceived(int time, int position, int speed, int torque, int id);

        private readonly ConnectionInformation info;
        private bool connected;
        private bool isEnabled;
        private bool splineStreaming;
        private int transmitPercent;
        private int status = -1;
        private double position;

        public MotorConnection(ConnectionInformation info)
        {
            this.info = info ?? new ConnectionInformation();
            K = new short[100];
            CML = new CMLCommands(this);
            Spline = new SplineCommands(this);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Raised for each sample the motor streams back while capturing.</summary>
        public event StreamReceived receivedStream;

        public string MotorSerialNo => info.MotorSerialNo;

        public ConnectionType Type => info.Type;

        public string IPAddr => info.IPAddr;

        public string COMPortNo => info.COMPortNo;

        public bool isConnected => connected;

        /// <summary>The motor's K parameters by number.</summary>
        public short[] K { get; }

        public CMLCommands CML { get; }

        public SplineCommands Spline { get; }

        public int Status
        {
            get => status;
            internal set { status = value; Raise(nameof(Status)); }
        }

        public double Position
        {
            get => position;
            internal set { position = value; Raise(nameof(Position)); }
        }

        public bool IsEnabled
        {
            get => isEnabled;
            set { isEnabled = value; Raise(nameof(IsEnabled)); }
        }

        public bool SplineStreaming
        {
            get => splineStreaming;
            internal set { splineStreaming = value; Raise(nameof(SplineStreaming)); }
        }

        /// <summary>Percent of the EEP transfer done.</summary>
        public int TransmitPercent
        {
            get => transmitPercent;
            internal set { transmitPercent = value; Raise(nameof(TransmitPercent)); }
        }

        public void Connect(string serialNo)
        {
            if (string.IsNullOrWhiteSpace(serialNo))
            {
                throw new ArgumentException("A motor serial number is needed.", nameof(serialNo));
            }
            info.MotorSerialNo = serialNo;
            connected = true;
            Status = CoolMuscle.Constants.MotorStatus.InPosition;
        }

        public void Disconnect()
        {
            connected = false;
            SplineStreaming = false;
            IsEnabled = false;
        }

        /// <summary>Sends command text to the motor.</summary>
        public void Write(string commands)
        {
            if (!connected) throw new InvalidOperationException("The motor is not connected.");
        }

        /// <summary>Cancels a running transfer.</summary>
        public void WriteCancel(string commands)
        {
            TransmitPercent = 0;
        }

        internal void Raise(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
