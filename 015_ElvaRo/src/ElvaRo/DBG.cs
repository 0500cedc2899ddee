/*
 * Holds one mutable global flag, StopAtBrakepoints, which starts as true.
 */
namespace ElvaRo
{
    internal static class DBG
    {
        public static bool StopAtBrakepoints = true;
    }
}
