// Stand-in for the CoolMuscle motor library's UDPListener (a device): the socket on which the library
// hears motors on the network. This stand-in opens none, so there is nothing to close.
namespace CoolMuscle.Communication
{
    public static class UDPListener
    {
        public static bool IsListening { get; private set; }

        /// <summary>Stops listening for network motors.</summary>
        public static void Disconnect()
        {
            IsListening = false;
        }
    }
}
