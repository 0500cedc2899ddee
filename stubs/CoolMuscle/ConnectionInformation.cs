// Stand-in for the CoolMuscle motor library's ConnectionInformation: where a motor was found.
namespace CoolMuscle.Communication
{
    public class ConnectionInformation
    {
        public string MotorSerialNo { get; set; }

        public string COMPortNo { get; set; }

        public string IPAddr { get; set; }

        public ConnectionType Type { get; set; }
    }
}
