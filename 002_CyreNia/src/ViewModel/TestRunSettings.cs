/*
 * Two values, Stream and Motor, for how a test run is set.
 */
namespace CyreNia.ViewModel
{
    public enum TestRunSettings { Stream, Motor };
}
