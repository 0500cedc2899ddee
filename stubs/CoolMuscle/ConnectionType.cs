// Stand-in for the CoolMuscle motor library's ConnectionType: how a motor is reached.
namespace CoolMuscle.Communication
{
    public enum ConnectionType
    {
        Serial,
        Network
    }
}
