/*
 * Holds source-control revision and description text as internal static string fields that any
 * code in the assembly can read or reassign.
 */
namespace ElvaRo.WPF.BindableCharting
{
    static class GIT_REV_INFO
    {
        internal static string GIT_REV = "9.1.1.1-freeze-2436-g77f0bd42d-dirty";
        internal static string GIT_COMMITDATE = "Wed Dec 13 11:57:10 2023 +0000";
        internal static string GIT_DESCRIBEALL = @"heads/LC100_NET6_EmbedEnctyptedShaders-0-g77f0bd42d-dirty";
        internal static string GIT_DESCRIBESHORT = @"heads/LC100_NET6_EmbedEnctyptedShaders";
    }
}
