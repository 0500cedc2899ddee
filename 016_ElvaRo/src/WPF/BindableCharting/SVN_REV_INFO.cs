/*
 * Holds a single internal static string describing the revision state.
 */
namespace ElvaRo.WPF.BindableCharting
{
    static class SVN_REV_INFO
    {
        internal static string SVN_REV = "Unversioned";
    }
}
